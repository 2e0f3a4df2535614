using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region RegisterServer2Request Class
	/// <summary>
	/// The RegisterServer2Request structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class RegisterServer2Request : IEncodeable, ICloneable, IServiceRequest
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public RegisterServer2Request()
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
			m_server = new RegisteredServer();
			m_discoveryConfiguration = new ExtensionObjectCollection();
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
		/// The Server.
		/// </summary>
		[DataMember(Name = "Server", IsRequired = false, Order = 2)]
		public RegisteredServer Server
		{
			get { return m_server; }
			set { m_server = value; }
		}

		/// <summary>
		/// The DiscoveryConfiguration.
		/// </summary>
		[DataMember(Name = "DiscoveryConfiguration", IsRequired = false, Order = 3)]
		public ExtensionObjectCollection DiscoveryConfiguration
		{
			get { return m_discoveryConfiguration; }

			set
			{
				m_discoveryConfiguration = value;

				if (value == null)
				{
					m_discoveryConfiguration = new ExtensionObjectCollection();
				}
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for RegisterServer2Request.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.RegisterServer2Request; } }

		/// <summary>
		/// The BinaryEncodingId for RegisterServer2Request.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.RegisterServer2Request_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for RegisterServer2Request.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.RegisterServer2Request_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
			encoder.WriteEncodeable("Server", Server, typeof(RegisteredServer));
			encoder.WriteExtensionObjectArray("DiscoveryConfiguration", DiscoveryConfiguration);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			RequestHeader = DecodeHelpers.DecodeRequestHeader(decoder, true);
			Server = (RegisteredServer)decoder.ReadEncodeable("Server", typeof(RegisteredServer));
			DiscoveryConfiguration = decoder.ReadExtensionObjectArray("DiscoveryConfiguration");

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

			RegisterServer2Request value = encodeable as RegisterServer2Request;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_requestHeader, value.m_requestHeader)) return false;
			if (!TypeUtils.IsEqual(m_server, value.m_server)) return false;
			if (!TypeUtils.IsEqual(m_discoveryConfiguration, value.m_discoveryConfiguration)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			RegisterServer2Request clone = (RegisterServer2Request)this.MemberwiseClone();

			clone.m_requestHeader = (RequestHeader)TypeUtils.Clone(m_requestHeader);
			clone.m_server = (RegisteredServer)TypeUtils.Clone(m_server);
			clone.m_discoveryConfiguration = (ExtensionObjectCollection)TypeUtils.Clone(m_discoveryConfiguration);

			return clone;
		}
		#endregion

		#region Private Fields
		private RequestHeader m_requestHeader;
		private RegisteredServer m_server;
		private ExtensionObjectCollection m_discoveryConfiguration;
		#endregion
	}
	#endregion
}
