using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region DatagramDataSetReaderTransportDataType Class
	/// <summary>
	/// The DatagramDataSetReaderTransportDataType structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class DatagramDataSetReaderTransportDataType : DataSetReaderTransportDataType
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public DatagramDataSetReaderTransportDataType()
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
			m_address = new ExtensionObject();
			m_qosCategory = null;
			m_datagramQos = new ExtensionObjectCollection();
			m_topic = null;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The Address, as the extension object that is encoded.
		/// </summary>
		[DataMember(Name = "Address", IsRequired = false, Order = 1)]
		public ExtensionObject Address_ExtensionObject
		{
			get { return m_address; }
			private set { m_address = value; }
		}

		/// <summary>
		/// The Address.
		/// </summary>
		public NetworkAddressDataType Address
		{
			get
			{
				return ExtensionObject.GetObject<NetworkAddressDataType>(m_address);
			}

			set
			{
				m_address = new ExtensionObject(value);
			}
		}

		/// <summary>
		/// The QosCategory.
		/// </summary>
		[DataMember(Name = "QosCategory", IsRequired = false, Order = 2)]
		public string QosCategory
		{
			get { return m_qosCategory; }
			set { m_qosCategory = value; }
		}

		/// <summary>
		/// The DatagramQos, as the extension objects that are encoded.
		/// </summary>
		[DataMember(Name = "DatagramQos", IsRequired = false, Order = 3)]
		public ExtensionObjectCollection DatagramQos_ExtensionObjects
		{
			get { return m_datagramQos; }
			private set { m_datagramQos = value; }
		}

		/// <summary>
		/// The DatagramQos.
		/// </summary>
		public ReceiveQosDataTypeCollection DatagramQos
		{
			get
			{
				return (ReceiveQosDataTypeCollection)ExtensionObject.GetArray<ReceiveQosDataType>(m_datagramQos);
			}

			set
			{
				m_datagramQos = new ExtensionObjectCollection();

				if (value != null)
				{
					foreach (ReceiveQosDataType item in value)
					{
						m_datagramQos.Add(new ExtensionObject(item));
					}
				}
			}
		}

		/// <summary>
		/// The Topic.
		/// </summary>
		[DataMember(Name = "Topic", IsRequired = false, Order = 4)]
		public string Topic
		{
			get { return m_topic; }
			set { m_topic = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for DatagramDataSetReaderTransportDataType.
		/// </summary>
		public override ExpandedNodeId TypeId { get { return DataTypeIds.DatagramDataSetReaderTransportDataType; } }

		/// <summary>
		/// The BinaryEncodingId for DatagramDataSetReaderTransportDataType.
		/// </summary>
		public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.DatagramDataSetReaderTransportDataType_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for DatagramDataSetReaderTransportDataType.
		/// </summary>
		public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.DatagramDataSetReaderTransportDataType_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteExtensionObject("Address", Address_ExtensionObject);
			encoder.WriteString("QosCategory", QosCategory);
			encoder.WriteExtensionObjectArray("DatagramQos", DatagramQos_ExtensionObjects);
			encoder.WriteString("Topic", Topic);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			Address_ExtensionObject = decoder.ReadExtensionObject("Address");
			QosCategory = decoder.ReadString("QosCategory");
			DatagramQos_ExtensionObjects = decoder.ReadExtensionObjectArray("DatagramQos");
			Topic = decoder.ReadString("Topic");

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

			DatagramDataSetReaderTransportDataType value = encodeable as DatagramDataSetReaderTransportDataType;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable))
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_address, value.m_address)) return false;
			if (!TypeUtils.IsEqual(m_qosCategory, value.m_qosCategory)) return false;
			if (!TypeUtils.IsEqual(m_datagramQos, value.m_datagramQos)) return false;
			if (!TypeUtils.IsEqual(m_topic, value.m_topic)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			DatagramDataSetReaderTransportDataType clone = (DatagramDataSetReaderTransportDataType)base.Clone();

			clone.m_address = (ExtensionObject)TypeUtils.Clone(m_address);
			clone.m_qosCategory = (string)TypeUtils.Clone(m_qosCategory);
			clone.m_datagramQos = (ExtensionObjectCollection)TypeUtils.Clone(m_datagramQos);
			clone.m_topic = (string)TypeUtils.Clone(m_topic);

			return clone;
		}
		#endregion

		#region Private Fields
		private ExtensionObject m_address;
		private string m_qosCategory;
		private ExtensionObjectCollection m_datagramQos;
		private string m_topic;
		#endregion
	}
	#endregion
}
