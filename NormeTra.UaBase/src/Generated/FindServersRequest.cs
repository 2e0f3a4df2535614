using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region FindServersRequest Class
	/// <summary>
	/// The FindServersRequest structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class FindServersRequest : IEncodeable, ICloneable, IServiceRequest
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public FindServersRequest()
		{
			Initialize();
		}

		/// <summary>
		/// Called by the .NET framework during deserialization.
		/// </summary>
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			Initialize();
		}

		/// <summary>
		/// Sets private members to default values.
		/// </summary>
		private void Initialize()
		{
			m_requestHeader = new RequestHeader();
			m_endpointUrl = null;
			m_localeIds = new StringCollection();
			m_serverUris = new StringCollection();
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The RequestHeader.
		/// </summary>
		[DataMember(Name = "RequestHeader", IsRequired = false, Order = 1)]
		public RequestHeader RequestHeader
		{
			get { return m_requestHeader; }
			set { m_requestHeader = value; }
		}

		/// <summary>
		/// The EndpointUrl.
		/// </summary>
		[DataMember(Name = "EndpointUrl", IsRequired = false, Order = 2)]
		public string EndpointUrl
		{
			get { return m_endpointUrl; }
			set { m_endpointUrl = value; }
		}

		/// <summary>
		/// The LocaleIds.
		/// </summary>
		[DataMember(Name = "LocaleIds", IsRequired = false, Order = 3)]
		public StringCollection LocaleIds
		{
			get { return m_localeIds; }

			set
			{
				m_localeIds = value;

				if (value == null)
				{
					m_localeIds = new StringCollection();
				}
			}
		}

		/// <summary>
		/// The ServerUris.
		/// </summary>
		[DataMember(Name = "ServerUris", IsRequired = false, Order = 4)]
		public StringCollection ServerUris
		{
			get { return m_serverUris; }

			set
			{
				m_serverUris = value;

				if (value == null)
				{
					m_serverUris = new StringCollection();
				}
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for FindServersRequest.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.FindServersRequest; } }

		/// <summary>
		/// The BinaryEncodingId for FindServersRequest.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.FindServersRequest_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for FindServersRequest.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.FindServersRequest_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
			encoder.WriteString("EndpointUrl", EndpointUrl);
			encoder.WriteStringArray("LocaleIds", LocaleIds);
			encoder.WriteStringArray("ServerUris", ServerUris);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			RequestHeader = DecodeHelpers.DecodeRequestHeader(decoder, true);
			EndpointUrl = decoder.ReadString("EndpointUrl");
			LocaleIds = decoder.ReadStringArray("LocaleIds");
			ServerUris = decoder.ReadStringArray("ServerUris");

			decoder.PopNamespace();
		}

		/// <summary>
		/// Checks if the object is equal to the specified encodeable.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			FindServersRequest value = encodeable as FindServersRequest;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_requestHeader, value.m_requestHeader)) return false;
			if (!TypeUtils.IsEqual(m_endpointUrl, value.m_endpointUrl)) return false;
			if (!TypeUtils.IsEqual(m_localeIds, value.m_localeIds)) return false;
			if (!TypeUtils.IsEqual(m_serverUris, value.m_serverUris)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			FindServersRequest clone = (FindServersRequest)this.MemberwiseClone();

			clone.m_requestHeader = (RequestHeader)TypeUtils.Clone(m_requestHeader);
			clone.m_endpointUrl = (string)TypeUtils.Clone(m_endpointUrl);
			clone.m_localeIds = (StringCollection)TypeUtils.Clone(m_localeIds);
			clone.m_serverUris = (StringCollection)TypeUtils.Clone(m_serverUris);

			return clone;
		}
		#endregion

		#region Private Fields
		private RequestHeader m_requestHeader;
		private string m_endpointUrl;
		private StringCollection m_localeIds;
		private StringCollection m_serverUris;
		#endregion
	}
	#endregion
}
