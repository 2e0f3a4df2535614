using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region EndpointType Class
	/// <summary>
	/// The EndpointType structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class EndpointType : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public EndpointType()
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
			m_endpointUrl = null;
			m_securityMode = (MessageSecurityMode)0;
			m_securityPolicyUri = null;
			m_transportProfileUri = null;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The EndpointUrl.
		/// </summary>
		[DataMember(Name = "EndpointUrl", IsRequired = false, Order = 1)]
		public string EndpointUrl
		{
			get { return m_endpointUrl; }
			set { m_endpointUrl = value; }
		}

		/// <summary>
		/// The SecurityMode.
		/// </summary>
		[DataMember(Name = "SecurityMode", IsRequired = false, Order = 2)]
		public MessageSecurityMode SecurityMode
		{
			get { return m_securityMode; }
			set { m_securityMode = value; }
		}

		/// <summary>
		/// The SecurityPolicyUri.
		/// </summary>
		[DataMember(Name = "SecurityPolicyUri", IsRequired = false, Order = 3)]
		public string SecurityPolicyUri
		{
			get { return m_securityPolicyUri; }
			set { m_securityPolicyUri = value; }
		}

		/// <summary>
		/// The TransportProfileUri.
		/// </summary>
		[DataMember(Name = "TransportProfileUri", IsRequired = false, Order = 4)]
		public string TransportProfileUri
		{
			get { return m_transportProfileUri; }
			set { m_transportProfileUri = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for EndpointType.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.EndpointType; } }

		/// <summary>
		/// The BinaryEncodingId for EndpointType.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.EndpointType_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for EndpointType.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.EndpointType_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteString("EndpointUrl", EndpointUrl);
			encoder.WriteEnumerated("SecurityMode", SecurityMode);
			encoder.WriteString("SecurityPolicyUri", SecurityPolicyUri);
			encoder.WriteString("TransportProfileUri", TransportProfileUri);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			EndpointUrl = decoder.ReadString("EndpointUrl");
			SecurityMode = (MessageSecurityMode)decoder.ReadEnumerated("SecurityMode", typeof(MessageSecurityMode));
			SecurityPolicyUri = decoder.ReadString("SecurityPolicyUri");
			TransportProfileUri = decoder.ReadString("TransportProfileUri");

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

			EndpointType value = encodeable as EndpointType;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_endpointUrl, value.m_endpointUrl)) return false;
			if (!TypeUtils.IsEqual(m_securityMode, value.m_securityMode)) return false;
			if (!TypeUtils.IsEqual(m_securityPolicyUri, value.m_securityPolicyUri)) return false;
			if (!TypeUtils.IsEqual(m_transportProfileUri, value.m_transportProfileUri)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			EndpointType clone = (EndpointType)this.MemberwiseClone();

			clone.m_endpointUrl = (string)TypeUtils.Clone(m_endpointUrl);
			clone.m_securityMode = (MessageSecurityMode)TypeUtils.Clone(m_securityMode);
			clone.m_securityPolicyUri = (string)TypeUtils.Clone(m_securityPolicyUri);
			clone.m_transportProfileUri = (string)TypeUtils.Clone(m_transportProfileUri);

			return clone;
		}
		#endregion

		#region Private Fields
		private string m_endpointUrl;
		private MessageSecurityMode m_securityMode;
		private string m_securityPolicyUri;
		private string m_transportProfileUri;
		#endregion
	}
	#endregion
}
