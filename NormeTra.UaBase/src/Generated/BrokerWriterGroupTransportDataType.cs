using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region BrokerWriterGroupTransportDataType Class
	/// <summary>
	/// The BrokerWriterGroupTransportDataType structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class BrokerWriterGroupTransportDataType : WriterGroupTransportDataType
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public BrokerWriterGroupTransportDataType()
		{
			Initialize();
		}

		/// <summary>
		/// Called by the .NET framework during deserialization.
		/// </summary>
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			// DataContract deserialization skips the constructor. This hook resets this type's
			// fields before any members are read.
			Initialize();
		}

		/// <summary>
		/// Sets private members to default values.
		/// </summary>
		private void Initialize()
		{
			m_queueName = null;
			m_resourceUri = null;
			m_authenticationProfileUri = null;
			// The cast to zero gives the zero value of BrokerTransportQualityOfService, whichever
			// member that is.
			m_requestedDeliveryGuarantee = (BrokerTransportQualityOfService)0;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The QueueName.
		/// </summary>
		[DataMember(Name = "QueueName", IsRequired = false, Order = 1)]
		public string QueueName
		{
			get { return m_queueName; }
			set { m_queueName = value; }
		}

		/// <summary>
		/// The ResourceUri.
		/// </summary>
		[DataMember(Name = "ResourceUri", IsRequired = false, Order = 2)]
		public string ResourceUri
		{
			get { return m_resourceUri; }
			set { m_resourceUri = value; }
		}

		/// <summary>
		/// The AuthenticationProfileUri.
		/// </summary>
		[DataMember(Name = "AuthenticationProfileUri", IsRequired = false, Order = 3)]
		public string AuthenticationProfileUri
		{
			get { return m_authenticationProfileUri; }
			set { m_authenticationProfileUri = value; }
		}

		/// <summary>
		/// The RequestedDeliveryGuarantee.
		/// </summary>
		[DataMember(Name = "RequestedDeliveryGuarantee", IsRequired = false, Order = 4)]
		public BrokerTransportQualityOfService RequestedDeliveryGuarantee
		{
			get { return m_requestedDeliveryGuarantee; }
			set { m_requestedDeliveryGuarantee = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for BrokerWriterGroupTransportDataType.
		/// </summary>
		public override ExpandedNodeId TypeId { get { return DataTypeIds.BrokerWriterGroupTransportDataType; } }

		/// <summary>
		/// The BinaryEncodingId for BrokerWriterGroupTransportDataType.
		/// </summary>
		public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.BrokerWriterGroupTransportDataType_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for BrokerWriterGroupTransportDataType.
		/// </summary>
		public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.BrokerWriterGroupTransportDataType_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			// Base fields go first. Decode also reads the base first, so both methods must keep
			// this order.
			base.Encode(encoder);

			// The push comes only after base.Encode returns, so this namespace covers just the
			// four fields of this type.
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteString("QueueName", QueueName);
			encoder.WriteString("ResourceUri", ResourceUri);
			encoder.WriteString("AuthenticationProfileUri", AuthenticationProfileUri);
			encoder.WriteEnumerated("RequestedDeliveryGuarantee", RequestedDeliveryGuarantee);

			// This pairs with the push above. Without it, the namespace would stay in force for
			// the caller.
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			// This must come before the reads below so that it matches the write order in Encode.
			base.Decode(decoder);

			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			QueueName = decoder.ReadString("QueueName");
			ResourceUri = decoder.ReadString("ResourceUri");
			AuthenticationProfileUri = decoder.ReadString("AuthenticationProfileUri");
			RequestedDeliveryGuarantee = (BrokerTransportQualityOfService)decoder.ReadEnumerated("RequestedDeliveryGuarantee", typeof(BrokerTransportQualityOfService));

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

			// A null argument or another type fails the cast and compares unequal before any base
			// fields are examined.
			BrokerWriterGroupTransportDataType value = encodeable as BrokerWriterGroupTransportDataType;

			if (value == null)
			{
				return false;
			}

			// The original argument is passed on, so the base compares its own fields first.
			if (!base.IsEqual(encodeable))
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_queueName, value.m_queueName)) return false;
			if (!TypeUtils.IsEqual(m_resourceUri, value.m_resourceUri)) return false;
			if (!TypeUtils.IsEqual(m_authenticationProfileUri, value.m_authenticationProfileUri)) return false;
			if (!TypeUtils.IsEqual(m_requestedDeliveryGuarantee, value.m_requestedDeliveryGuarantee)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			// The cast assumes base.Clone returns an object of this runtime type; otherwise it
			// throws InvalidCastException. Only this type's fields are reassigned below.
			BrokerWriterGroupTransportDataType clone = (BrokerWriterGroupTransportDataType)base.Clone();

			clone.m_queueName = (string)TypeUtils.Clone(m_queueName);
			clone.m_resourceUri = (string)TypeUtils.Clone(m_resourceUri);
			clone.m_authenticationProfileUri = (string)TypeUtils.Clone(m_authenticationProfileUri);
			clone.m_requestedDeliveryGuarantee = (BrokerTransportQualityOfService)TypeUtils.Clone(m_requestedDeliveryGuarantee);

			return clone;
		}
		#endregion

		#region Private Fields
		private string m_queueName;
		private string m_resourceUri;
		private string m_authenticationProfileUri;
		private BrokerTransportQualityOfService m_requestedDeliveryGuarantee;
		#endregion
	}
	#endregion
}
