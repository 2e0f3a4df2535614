using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region ReaderGroupDataType Class
	/// <summary>
	/// The ReaderGroupDataType structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class ReaderGroupDataType : PubSubGroupDataType
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public ReaderGroupDataType()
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
			m_transportSettings = new ExtensionObject();
			m_messageSettings = new ExtensionObject();
			m_dataSetReaders = new DataSetReaderDataTypeCollection();
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The TransportSettings, as the extension object that is encoded.
		/// </summary>
		[DataMember(Name = "TransportSettings", IsRequired = false, Order = 1)]
		public ExtensionObject TransportSettings_ExtensionObject
		{
			get { return m_transportSettings; }
			private set { m_transportSettings = value; }
		}

		/// <summary>
		/// The TransportSettings.
		/// </summary>
		public ReaderGroupTransportDataType TransportSettings
		{
			get
			{
				return ExtensionObject.GetObject<ReaderGroupTransportDataType>(m_transportSettings);
			}

			set
			{
				m_transportSettings = new ExtensionObject(value);
			}
		}

		/// <summary>
		/// The MessageSettings, as the extension object that is encoded.
		/// </summary>
		[DataMember(Name = "MessageSettings", IsRequired = false, Order = 2)]
		public ExtensionObject MessageSettings_ExtensionObject
		{
			get { return m_messageSettings; }
			private set { m_messageSettings = value; }
		}

		/// <summary>
		/// The MessageSettings.
		/// </summary>
		public ReaderGroupMessageDataType MessageSettings
		{
			get
			{
				return ExtensionObject.GetObject<ReaderGroupMessageDataType>(m_messageSettings);
			}

			set
			{
				m_messageSettings = new ExtensionObject(value);
			}
		}

		/// <summary>
		/// The DataSetReaders.
		/// </summary>
		[DataMember(Name = "DataSetReaders", IsRequired = false, Order = 3)]
		public DataSetReaderDataTypeCollection DataSetReaders
		{
			get { return m_dataSetReaders; }

			set
			{
				m_dataSetReaders = value;

				if (value == null)
				{
					m_dataSetReaders = new DataSetReaderDataTypeCollection();
				}
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for ReaderGroupDataType.
		/// </summary>
		public override ExpandedNodeId TypeId { get { return DataTypeIds.ReaderGroupDataType; } }

		/// <summary>
		/// The BinaryEncodingId for ReaderGroupDataType.
		/// </summary>
		public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.ReaderGroupDataType_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for ReaderGroupDataType.
		/// </summary>
		public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.ReaderGroupDataType_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteExtensionObject("TransportSettings", TransportSettings_ExtensionObject);
			encoder.WriteExtensionObject("MessageSettings", MessageSettings_ExtensionObject);
			encoder.WriteEncodeableArray("DataSetReaders", DataSetReaders.ToArray(), typeof(DataSetReaderDataType));

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			TransportSettings_ExtensionObject = decoder.ReadExtensionObject("TransportSettings");
			MessageSettings_ExtensionObject = decoder.ReadExtensionObject("MessageSettings");
			DataSetReaders = (DataSetReaderDataTypeCollection)(DataSetReaderDataType[])decoder.ReadEncodeableArray("DataSetReaders", typeof(DataSetReaderDataType));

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

			ReaderGroupDataType value = encodeable as ReaderGroupDataType;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable))
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_transportSettings, value.m_transportSettings)) return false;
			if (!TypeUtils.IsEqual(m_messageSettings, value.m_messageSettings)) return false;
			if (!TypeUtils.IsEqual(m_dataSetReaders, value.m_dataSetReaders)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			ReaderGroupDataType clone = (ReaderGroupDataType)base.Clone();

			clone.m_transportSettings = (ExtensionObject)TypeUtils.Clone(m_transportSettings);
			clone.m_messageSettings = (ExtensionObject)TypeUtils.Clone(m_messageSettings);
			clone.m_dataSetReaders = (DataSetReaderDataTypeCollection)TypeUtils.Clone(m_dataSetReaders);

			return clone;
		}
		#endregion

		#region Private Fields
		private ExtensionObject m_transportSettings;
		private ExtensionObject m_messageSettings;
		private DataSetReaderDataTypeCollection m_dataSetReaders;
		#endregion
	}
	#endregion
}
