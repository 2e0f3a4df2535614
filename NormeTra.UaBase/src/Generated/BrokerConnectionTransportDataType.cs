using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region BrokerConnectionTransportDataType Class
	/// <summary>
	/// The BrokerConnectionTransportDataType structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class BrokerConnectionTransportDataType : ConnectionTransportDataType
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public BrokerConnectionTransportDataType()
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
			m_resourceUri = null;
			m_authenticationProfileUri = null;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The ResourceUri.
		/// </summary>
		[DataMember(Name = "ResourceUri", IsRequired = false, Order = 1)]
		public string ResourceUri
		{
			get { return m_resourceUri; }
			set { m_resourceUri = value; }
		}

		/// <summary>
		/// The AuthenticationProfileUri.
		/// </summary>
		[DataMember(Name = "AuthenticationProfileUri", IsRequired = false, Order = 2)]
		public string AuthenticationProfileUri
		{
			get { return m_authenticationProfileUri; }
			set { m_authenticationProfileUri = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for BrokerConnectionTransportDataType.
		/// </summary>
		public override ExpandedNodeId TypeId { get { return DataTypeIds.BrokerConnectionTransportDataType; } }

		/// <summary>
		/// The BinaryEncodingId for BrokerConnectionTransportDataType.
		/// </summary>
		public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.BrokerConnectionTransportDataType_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for BrokerConnectionTransportDataType.
		/// </summary>
		public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.BrokerConnectionTransportDataType_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteString("ResourceUri", ResourceUri);
			encoder.WriteString("AuthenticationProfileUri", AuthenticationProfileUri);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			ResourceUri = decoder.ReadString("ResourceUri");
			AuthenticationProfileUri = decoder.ReadString("AuthenticationProfileUri");

			decoder.PopNamespace();
		}

		/// <summary>
		/// Checks if the object is equal to the specified encodeable.
		/// </summary>
		public override bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			BrokerConnectionTransportDataType value = encodeable as BrokerConnectionTransportDataType;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable))
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_resourceUri, value.m_resourceUri)) return false;
			if (!TypeUtils.IsEqual(m_authenticationProfileUri, value.m_authenticationProfileUri)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			BrokerConnectionTransportDataType clone = (BrokerConnectionTransportDataType)base.Clone();

			clone.m_resourceUri = (string)TypeUtils.Clone(m_resourceUri);
			clone.m_authenticationProfileUri = (string)TypeUtils.Clone(m_authenticationProfileUri);

			return clone;
		}
		#endregion

		#region Private Fields
		private string m_resourceUri;
		private string m_authenticationProfileUri;
		#endregion
	}
	#endregion
}
