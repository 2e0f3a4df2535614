using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region GetEndpointsRequest Class
	/// <summary>
	/// The GetEndpointsRequest structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class GetEndpointsRequest : IEncodeable, ICloneable, IServiceRequest
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public GetEndpointsRequest()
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
			m_profileUris = new StringCollection();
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
		/// The ProfileUris.
		/// </summary>
		[DataMember(Name = "ProfileUris", IsRequired = false, Order = 4)]
		public StringCollection ProfileUris
		{
			get { return m_profileUris; }

			set
			{
				m_profileUris = value;

				if (value == null)
				{
					m_profileUris = new StringCollection();
				}
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for GetEndpointsRequest.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.GetEndpointsRequest; } }

		/// <summary>
		/// The BinaryEncodingId for GetEndpointsRequest.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.GetEndpointsRequest_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for GetEndpointsRequest.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.GetEndpointsRequest_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
			encoder.WriteString("EndpointUrl", EndpointUrl);
			encoder.WriteStringArray("LocaleIds", LocaleIds);
			encoder.WriteStringArray("ProfileUris", ProfileUris);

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
			ProfileUris = decoder.ReadStringArray("ProfileUris");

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

			GetEndpointsRequest value = encodeable as GetEndpointsRequest;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_requestHeader, value.m_requestHeader)) return false;
			if (!TypeUtils.IsEqual(m_endpointUrl, value.m_endpointUrl)) return false;
			if (!TypeUtils.IsEqual(m_localeIds, value.m_localeIds)) return false;
			if (!TypeUtils.IsEqual(m_profileUris, value.m_profileUris)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			GetEndpointsRequest clone = (GetEndpointsRequest)this.MemberwiseClone();

			clone.m_requestHeader = (RequestHeader)TypeUtils.Clone(m_requestHeader);
			clone.m_endpointUrl = (string)TypeUtils.Clone(m_endpointUrl);
			clone.m_localeIds = (StringCollection)TypeUtils.Clone(m_localeIds);
			clone.m_profileUris = (StringCollection)TypeUtils.Clone(m_profileUris);

			return clone;
		}
		#endregion

		#region Private Fields
		private RequestHeader m_requestHeader;
		private string m_endpointUrl;
		private StringCollection m_localeIds;
		private StringCollection m_profileUris;
		#endregion
	}
	#endregion
}
