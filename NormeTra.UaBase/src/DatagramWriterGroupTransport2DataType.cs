using System;
using System.Runtime.Serialization;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using NormeTra.UaBase;

namespace NormeTra.UaBase
{
	#region DatagramWriterGroupTransport2DataType Class
	#if (!OPCUA_EXCLUDE_DatagramWriterGroupTransport2DataType)
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class DatagramWriterGroupTransport2DataType : DatagramWriterGroupTransportDataType
	{
		#region Private Fields
		private ExtensionObject m_address;
		private string m_qosCategory;
		private ExtensionObjectCollection m_datagramQos;
		private uint m_discoveryAnnounceRate;
		private string m_topic;
		#endregion

        #region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public DatagramWriterGroupTransport2DataType()
		{
            Initialize();
		}

		[OnDeserializing]
		private void Initialize(StreamingContext context) 
		{
			Initialize();
		}

		private void Initialize()
		{
			m_address = new ExtensionObject();
			m_qosCategory = null;
			m_datagramQos = new ExtensionObjectCollection();
			m_discoveryAnnounceRate = (uint)0;
			m_topic = null;
		}
        #endregion
	
		#region Public Properties
		[DataMember(Name="Address", IsRequired=false, Order=1)]
		public ExtensionObject Address_ExtensionObject
		{
			get { return m_address;  }
			private set { m_address = value; }
		}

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
		[DataMember(Name="QosCategory", IsRequired=false, Order=2)]
		public string QosCategory
		{
			get { return m_qosCategory;  }
			set { m_qosCategory = value; }
		}

		[DataMember(Name="DatagramQos", IsRequired=false, Order=3)]
		public ExtensionObjectCollection DatagramQos_ExtensionObjects
		{
			get { return m_datagramQos;  }
			private set { m_datagramQos = value; }
		}

		public TransmitQosDataTypeCollection DatagramQos
		{
			get 
			{
				return (TransmitQosDataTypeCollection)ExtensionObject.GetArray<TransmitQosDataType>(m_datagramQos);
			}

			set
			{
				m_datagramQos = new ExtensionObjectCollection();
				foreach (TransmitQosDataType qos in value)
				{
				    m_datagramQos.Add(new ExtensionObject(qos));
				}
			}
		}
		[DataMember(Name="DiscoveryAnnounceRate", IsRequired=false, Order=4)]
		public uint DiscoveryAnnounceRate
		{
			get { return m_discoveryAnnounceRate;  }
			set { m_discoveryAnnounceRate = value; }
		}

		[DataMember(Name="Topic", IsRequired=false, Order=5)]
		public string Topic
		{
			get { return m_topic;  }
			set { m_topic = value; }
		}

		#endregion

		#region Overridden Methods
		/// <summary>
		/// Gets the id used to identify the type when it is encoded.
		/// </summary>
		/// <returns>The <see cref="ExpandedNodeId"/> used to identify the type when it is encoded.</returns>
		public override ExpandedNodeId TypeId => DataTypeIds.DatagramWriterGroupTransport2DataType;

		/// <summary>
		/// Gets the id used to identify the type when it is encoded.
		/// </summary>
		public override ExpandedNodeId BinaryEncodingId => ObjectIds.DatagramWriterGroupTransport2DataType_Encoding_DefaultBinary;

		/// <summary>
		/// Gets the id used to identify the type when it is encoded as an XML element.
		/// </summary>
		public override ExpandedNodeId XmlEncodingId => ObjectIds.DatagramWriterGroupTransport2DataType_Encoding_DefaultXml;
		#endregion

		#region Public Methods

		/// <summary>
		/// Encodes this object using an <see cref="IEncoder"/>.
		/// </summary>
		/// <param name="encoder">The <see cref="IEncoder"/> to be used for encoding this object.</param>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteExtensionObject("Address", Address_ExtensionObject);
			encoder.WriteString("QosCategory", QosCategory);
			encoder.WriteExtensionObjectArray("DatagramQos", DatagramQos_ExtensionObjects);
			encoder.WriteUInt32("DiscoveryAnnounceRate", DiscoveryAnnounceRate);
			encoder.WriteString("Topic", Topic);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes this object using an <see cref="IDecoder"/>.
		/// </summary>
		/// <param name="decoder">The <see cref="IDecoder"/> to use to decode an object.</param>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			Address_ExtensionObject = decoder.ReadExtensionObject("Address");
			QosCategory = decoder.ReadString("QosCategory");
			DatagramQos_ExtensionObjects = decoder.ReadExtensionObjectArray("DatagramQos");
			DiscoveryAnnounceRate = decoder.ReadUInt32("DiscoveryAnnounceRate");
			Topic = decoder.ReadString("Topic");
			decoder.PopNamespace();
		}
		/// <summary>
		/// Returns true if the encodables are equal.
		/// </summary>
		/// <param name="encodeable">The encodable.</param>
		/// <returns>
		///   <c>true</c> if the specified object is equal; otherwise, <c>false</c>.
		/// </returns>
		public override bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			DatagramWriterGroupTransport2DataType value = encodeable as DatagramWriterGroupTransport2DataType;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable))
				return false;

			if (!TypeUtils.IsEqual(m_address, value.m_address)) return false;
			if (!TypeUtils.IsEqual(m_qosCategory, value.m_qosCategory)) return false;
			if (!TypeUtils.IsEqual(m_datagramQos, value.m_datagramQos)) return false;
			if (!TypeUtils.IsEqual(m_discoveryAnnounceRate, value.m_discoveryAnnounceRate)) return false;
			if (!TypeUtils.IsEqual(m_topic, value.m_topic)) return false;

			return true;
		}

		/// <summary>
		/// Makes a deep copy of the object.
		/// </summary>
		/// <returns>A deep copy of the object.</returns>
		public override object Clone()
		{
			DatagramWriterGroupTransport2DataType clone = (DatagramWriterGroupTransport2DataType)base.Clone();

			clone.m_address = (ExtensionObject)TypeUtils.Clone(m_address);
			clone.m_qosCategory = (string)TypeUtils.Clone(m_qosCategory);
			clone.m_datagramQos = (ExtensionObjectCollection)TypeUtils.Clone(m_datagramQos);
			clone.m_discoveryAnnounceRate = (uint)TypeUtils.Clone(m_discoveryAnnounceRate);
			clone.m_topic = (string)TypeUtils.Clone(m_topic);
			return clone;
		}
		#endregion
	}
	#endif
	#endregion

	#region WriteValueCollection Class
	/// <summary>
	/// A collection of WriteValue objects.
	/// </summary>
	[CollectionDataContract(
		Name = "ListOfWriteValue",
		ItemName = "WriteValue",
		Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd"
	)]
	public class WriteValueCollection : List<WriteValue>, ICloneable
	{
		#region Public Methods
		/// <summary>
		/// Initializes an empty collection.
		/// </summary>
		public WriteValueCollection() {}
		
		/// <summary>
		/// Initializes the collection with the specified capacity.
		/// </summary>
		public WriteValueCollection(int capacity) : base(capacity) {}
		
		/// <summary>
		/// Initializes the collection with the specified values.
		/// </summary>
		public WriteValueCollection(IEnumerable<WriteValue> collection) : base(collection) {}
		
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator WriteValueCollection(WriteValue[] values)
		{
			if (values != null)
			{
				return new WriteValueCollection(values);
			}
			
			return new WriteValueCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator WriteValue[](WriteValueCollection values)
		{
			if (values != null)
			{
				return values.ToArray();
			}
			
			return null;
		}
		#endregion
		
		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the collection.
		/// </summary>
		public object Clone()
		{
			WriteValueCollection clone = new WriteValueCollection(this.Count);
			
			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((WriteValue)TypeUtils.Clone(this[ii]));
			}
			
			return clone;
		}
		#endregion
	}
	#endregion
}

namespace NormeTra.UaBase
{
    /// <summary>
    /// Helper methods to deserialize codable data types.
    /// </summary>
    internal class DecodeHelpers
    {
        /// <summary>
        /// Decodes the request header.
        /// </summary>
        /// <param name="decoder">The decoder.</param>
        /// <param name="skipAdditionalHeader">When set to true, the additional header is not decoded.</param>
        public static RequestHeader DecodeRequestHeader(IDecoder decoder, bool skipAdditionalHeader = false)
        {
            if (!skipAdditionalHeader)
            {
                return (RequestHeader) decoder.ReadEncodeable("RequestHeader", typeof(RequestHeader));
            }
            else
            {
                RequestHeader header = new RequestHeader();
                decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");
                header.AuthenticationToken = decoder.ReadNodeId("AuthenticationToken");
                header.Timestamp = decoder.ReadDateTime("Timestamp");
                header.RequestHandle = decoder.ReadUInt32("RequestHandle");
                header.ReturnDiagnostics = decoder.ReadUInt32("ReturnDiagnostics");
                header.AuditEntryId = decoder.ReadString("AuditEntryId");
                header.TimeoutHint = decoder.ReadUInt32("TimeoutHint");
                decoder.SkipExtensionObject("AdditionalHeader");
                decoder.PopNamespace();
                return header;
            }
        }

        /// <summary>
        /// Decodes the response header.
        /// </summary>
        /// <param name="decoder">The decoder to be used for decoding.</param>
        /// <param name="skipAdditionalHeader">When set to true, the additional header is not decoded.</param>
        public static ResponseHeader DecodeResponseHeader(IDecoder decoder, bool skipAdditionalHeader)
        {
            if (!skipAdditionalHeader)
            {
                return (ResponseHeader)decoder.ReadEncodeable("ResponseHeader", typeof(ResponseHeader));
            }
            else
            {
                ResponseHeader header = new ResponseHeader();
                decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");
                header.Timestamp = decoder.ReadDateTime("Timestamp");
                header.RequestHandle = decoder.ReadUInt32("RequestHandle");
                header.ServiceResult = decoder.ReadStatusCode("ServiceResult");
                header.ServiceDiagnostics = decoder.ReadDiagnosticInfo("ServiceDiagnostics");
                header.StringTable = decoder.ReadStringArray("StringTable");
                decoder.SkipExtensionObject("AdditionalHeader");
                decoder.PopNamespace();
                return header;
            }
        }
    }
}
