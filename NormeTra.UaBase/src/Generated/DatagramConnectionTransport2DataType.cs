using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region DatagramConnectionTransport2DataType Class
	/// <summary>
	/// The DatagramConnectionTransport2DataType structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class DatagramConnectionTransport2DataType : DatagramConnectionTransportDataType
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public DatagramConnectionTransport2DataType()
		{
			// The base constructor has already run by this point. This private Initialize sets
			// only the fields declared in this class.
			Initialize();
		}

		/// <summary>
		/// Called by the .NET framework during deserialization.
		/// </summary>
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			// Serialization callbacks run for each class in the hierarchy, so the base fields get
			// their defaults from the base class's own callback. This one covers only these four
			// fields.
			Initialize();
		}

		/// <summary>
		/// Sets private members to default values.
		/// </summary>
		private void Initialize()
		{
			m_discoveryAnnounceRate = (uint)0;
			m_discoveryMaxMessageSize = (uint)0;
			m_qosCategory = null;
			m_datagramQos = new ExtensionObjectCollection();
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The DiscoveryAnnounceRate.
		/// </summary>
		[DataMember(Name = "DiscoveryAnnounceRate", IsRequired = false, Order = 1)]
		public uint DiscoveryAnnounceRate
		{
			get { return m_discoveryAnnounceRate; }
			set { m_discoveryAnnounceRate = value; }
		}

		/// <summary>
		/// The DiscoveryMaxMessageSize.
		/// </summary>
		[DataMember(Name = "DiscoveryMaxMessageSize", IsRequired = false, Order = 2)]
		public uint DiscoveryMaxMessageSize
		{
			get { return m_discoveryMaxMessageSize; }
			set { m_discoveryMaxMessageSize = value; }
		}

		/// <summary>
		/// The QosCategory.
		/// </summary>
		[DataMember(Name = "QosCategory", IsRequired = false, Order = 3)]
		public string QosCategory
		{
			get { return m_qosCategory; }
			set { m_qosCategory = value; }
		}

		/// <summary>
		/// The DatagramQos, as the extension objects that are encoded.
		/// </summary>
		[DataMember(Name = "DatagramQos", IsRequired = false, Order = 4)]
		public ExtensionObjectCollection DatagramQos_ExtensionObjects
		{
			get { return m_datagramQos; }
			private set { m_datagramQos = value; }
		}

		/// <summary>
		/// The DatagramQos.
		/// </summary>
		public QosDataTypeCollection DatagramQos
		{
			get
			{
				// The typed collection is rebuilt from the stored wrappers on every get.
				return (QosDataTypeCollection)ExtensionObject.GetArray<QosDataType>(m_datagramQos);
			}

			set
			{
				// The setter always starts a fresh collection, so later changes to the collection
				// passed in do not reach this object. A null value leaves DatagramQos empty.
				m_datagramQos = new ExtensionObjectCollection();

				if (value != null)
				{
					foreach (QosDataType item in value)
					{
						m_datagramQos.Add(new ExtensionObject(item));
					}
				}
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for DatagramConnectionTransport2DataType.
		/// </summary>
		public override ExpandedNodeId TypeId { get { return DataTypeIds.DatagramConnectionTransport2DataType; } }

		/// <summary>
		/// The BinaryEncodingId for DatagramConnectionTransport2DataType.
		/// </summary>
		public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.DatagramConnectionTransport2DataType_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for DatagramConnectionTransport2DataType.
		/// </summary>
		public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.DatagramConnectionTransport2DataType_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			// The base fields are written first and the fields of this class follow. Decode must
			// keep the same order.
			base.Encode(encoder);

			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteUInt32("DiscoveryAnnounceRate", DiscoveryAnnounceRate);
			encoder.WriteUInt32("DiscoveryMaxMessageSize", DiscoveryMaxMessageSize);
			encoder.WriteString("QosCategory", QosCategory);
			encoder.WriteExtensionObjectArray("DatagramQos", DatagramQos_ExtensionObjects);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			// The base fields must be read before the fields of this class, mirroring Encode.
			base.Decode(decoder);

			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			DiscoveryAnnounceRate = decoder.ReadUInt32("DiscoveryAnnounceRate");
			DiscoveryMaxMessageSize = decoder.ReadUInt32("DiscoveryMaxMessageSize");
			QosCategory = decoder.ReadString("QosCategory");
			DatagramQos_ExtensionObjects = decoder.ReadExtensionObjectArray("DatagramQos");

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

			DatagramConnectionTransport2DataType value = encodeable as DatagramConnectionTransport2DataType;

			if (value == null)
			{
				return false;
			}

			// The base comparison runs only after the type check, so the base compares against an
			// instance already known to be of this type.
			if (!base.IsEqual(encodeable))
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_discoveryAnnounceRate, value.m_discoveryAnnounceRate)) return false;
			if (!TypeUtils.IsEqual(m_discoveryMaxMessageSize, value.m_discoveryMaxMessageSize)) return false;
			if (!TypeUtils.IsEqual(m_qosCategory, value.m_qosCategory)) return false;
			if (!TypeUtils.IsEqual(m_datagramQos, value.m_datagramQos)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			// The cast holds only if base.Clone returns an object of this runtime type. The fields
			// of this class are then replaced with their own copies.
			DatagramConnectionTransport2DataType clone = (DatagramConnectionTransport2DataType)base.Clone();

			clone.m_discoveryAnnounceRate = (uint)TypeUtils.Clone(m_discoveryAnnounceRate);
			clone.m_discoveryMaxMessageSize = (uint)TypeUtils.Clone(m_discoveryMaxMessageSize);
			clone.m_qosCategory = (string)TypeUtils.Clone(m_qosCategory);
			clone.m_datagramQos = (ExtensionObjectCollection)TypeUtils.Clone(m_datagramQos);

			return clone;
		}
		#endregion

		#region Private Fields
		private uint m_discoveryAnnounceRate;
		private uint m_discoveryMaxMessageSize;
		private string m_qosCategory;
		private ExtensionObjectCollection m_datagramQos;
		#endregion
	}
	#endregion
}
