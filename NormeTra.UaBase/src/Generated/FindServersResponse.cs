using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region FindServersResponse Class
	/// <summary>
	/// The FindServersResponse structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class FindServersResponse : IEncodeable, ICloneable, IServiceResponse
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public FindServersResponse()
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
			m_responseHeader = new ResponseHeader();
			m_servers = new ApplicationDescriptionCollection();
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The ResponseHeader.
		/// </summary>
		[DataMember(Name = "ResponseHeader", IsRequired = false, Order = 1)]
		public ResponseHeader ResponseHeader
		{
			get { return m_responseHeader; }
			set { m_responseHeader = value; }
		}

		/// <summary>
		/// The Servers.
		/// </summary>
		[DataMember(Name = "Servers", IsRequired = false, Order = 2)]
		public ApplicationDescriptionCollection Servers
		{
			get { return m_servers; }

			set
			{
				m_servers = value;

				if (value == null)
				{
					m_servers = new ApplicationDescriptionCollection();
				}
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for FindServersResponse.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.FindServersResponse; } }

		/// <summary>
		/// The BinaryEncodingId for FindServersResponse.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.FindServersResponse_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for FindServersResponse.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.FindServersResponse_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));
			encoder.WriteEncodeableArray("Servers", Servers.ToArray(), typeof(ApplicationDescription));

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			ResponseHeader = DecodeHelpers.DecodeResponseHeader(decoder, true);
			Servers = (ApplicationDescriptionCollection)(ApplicationDescription[])decoder.ReadEncodeableArray("Servers", typeof(ApplicationDescription));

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

			FindServersResponse value = encodeable as FindServersResponse;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_responseHeader, value.m_responseHeader)) return false;
			if (!TypeUtils.IsEqual(m_servers, value.m_servers)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			FindServersResponse clone = (FindServersResponse)this.MemberwiseClone();

			clone.m_responseHeader = (ResponseHeader)TypeUtils.Clone(m_responseHeader);
			clone.m_servers = (ApplicationDescriptionCollection)TypeUtils.Clone(m_servers);

			return clone;
		}
		#endregion

		#region Private Fields
		private ResponseHeader m_responseHeader;
		private ApplicationDescriptionCollection m_servers;
		#endregion
	}
	#endregion
}
