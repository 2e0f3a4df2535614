using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region DataSetWriterDataType Class
	/// <summary>
	/// The DataSetWriterDataType structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class DataSetWriterDataType : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public DataSetWriterDataType()
		{
			// The constructor runs Initialize so that DataSetWriterProperties and both extension
			// objects start non-null.
			Initialize();
		}

		/// <summary>
		/// Called by the .NET framework during deserialization.
		/// </summary>
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			// DataContractSerializer skips the constructor. This callback restores the same
			// defaults, and members missing from the XML keep them.
			Initialize();
		}

		/// <summary>
		/// Sets private members to default values.
		/// </summary>
		private void Initialize()
		{
			m_name = null;
			m_enabled = false;
			m_dataSetWriterId = (ushort)0;
			m_dataSetFieldContentMask = (DataSetFieldContentMask)0;
			m_keyFrameCount = (uint)0;
			m_dataSetName = null;
			m_dataSetWriterProperties = new KeyValuePairCollection();
			m_transportSettings = new ExtensionObject();
			m_messageSettings = new ExtensionObject();
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The Name.
		/// </summary>
		[DataMember(Name = "Name", IsRequired = false, Order = 1)]
		public string Name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		/// <summary>
		/// The Enabled.
		/// </summary>
		[DataMember(Name = "Enabled", IsRequired = false, Order = 2)]
		public bool Enabled
		{
			get { return m_enabled; }
			set { m_enabled = value; }
		}

		/// <summary>
		/// The DataSetWriterId.
		/// </summary>
		[DataMember(Name = "DataSetWriterId", IsRequired = false, Order = 3)]
		public ushort DataSetWriterId
		{
			get { return m_dataSetWriterId; }
			set { m_dataSetWriterId = value; }
		}

		/// <summary>
		/// The DataSetFieldContentMask.
		/// </summary>
		[DataMember(Name = "DataSetFieldContentMask", IsRequired = false, Order = 4)]
		public DataSetFieldContentMask DataSetFieldContentMask
		{
			get { return m_dataSetFieldContentMask; }
			set { m_dataSetFieldContentMask = value; }
		}

		/// <summary>
		/// The KeyFrameCount.
		/// </summary>
		[DataMember(Name = "KeyFrameCount", IsRequired = false, Order = 5)]
		public uint KeyFrameCount
		{
			get { return m_keyFrameCount; }
			set { m_keyFrameCount = value; }
		}

		/// <summary>
		/// The DataSetName.
		/// </summary>
		[DataMember(Name = "DataSetName", IsRequired = false, Order = 6)]
		public string DataSetName
		{
			get { return m_dataSetName; }
			set { m_dataSetName = value; }
		}

		/// <summary>
		/// The DataSetWriterProperties.
		/// </summary>
		[DataMember(Name = "DataSetWriterProperties", IsRequired = false, Order = 7)]
		public KeyValuePairCollection DataSetWriterProperties
		{
			get { return m_dataSetWriterProperties; }

			set
			{
				// A null value is replaced with an empty collection, so the getter never returns
				// null and Encode can call ToArray directly.
				m_dataSetWriterProperties = value;

				if (value == null)
				{
					m_dataSetWriterProperties = new KeyValuePairCollection();
				}
			}
		}

		/// <summary>
		/// The TransportSettings, as the extension object that is encoded.
		/// </summary>
		[DataMember(Name = "TransportSettings", IsRequired = false, Order = 8)]
		public ExtensionObject TransportSettings_ExtensionObject
		{
			get { return m_transportSettings; }
			// The private setter is used by Decode and DataContractSerializer. This wrapper is
			// what gets encoded and serialized; the typed TransportSettings is not.
			private set { m_transportSettings = value; }
		}

		/// <summary>
		/// The TransportSettings.
		/// </summary>
		public DataSetWriterTransportDataType TransportSettings
		{
			get
			{
				return ExtensionObject.GetObject<DataSetWriterTransportDataType>(m_transportSettings);
			}

			set
			{
				// Each set builds a new wrapper around the value instead of changing the existing
				// one.
				m_transportSettings = new ExtensionObject(value);
			}
		}

		/// <summary>
		/// The MessageSettings, as the extension object that is encoded.
		/// </summary>
		[DataMember(Name = "MessageSettings", IsRequired = false, Order = 9)]
		public ExtensionObject MessageSettings_ExtensionObject
		{
			get { return m_messageSettings; }
			private set { m_messageSettings = value; }
		}

		/// <summary>
		/// The MessageSettings.
		/// </summary>
		public DataSetWriterMessageDataType MessageSettings
		{
			get
			{
				return ExtensionObject.GetObject<DataSetWriterMessageDataType>(m_messageSettings);
			}

			set
			{
				m_messageSettings = new ExtensionObject(value);
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for DataSetWriterDataType.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.DataSetWriterDataType; } }

		/// <summary>
		/// The BinaryEncodingId for DataSetWriterDataType.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.DataSetWriterDataType_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for DataSetWriterDataType.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.DataSetWriterDataType_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			// The write order must match the read order in Decode, because the binary encoding has
			// no field tags.
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteString("Name", Name);
			encoder.WriteBoolean("Enabled", Enabled);
			encoder.WriteUInt16("DataSetWriterId", DataSetWriterId);
			// The flag enum is written as a raw UInt32, and Decode casts any value back unchecked.
			encoder.WriteUInt32("DataSetFieldContentMask", (uint)DataSetFieldContentMask);
			encoder.WriteUInt32("KeyFrameCount", KeyFrameCount);
			encoder.WriteString("DataSetName", DataSetName);
			encoder.WriteEncodeableArray("DataSetWriterProperties", DataSetWriterProperties.ToArray(), typeof(KeyValuePair));
			encoder.WriteExtensionObject("TransportSettings", TransportSettings_ExtensionObject);
			encoder.WriteExtensionObject("MessageSettings", MessageSettings_ExtensionObject);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			Name = decoder.ReadString("Name");
			Enabled = decoder.ReadBoolean("Enabled");
			DataSetWriterId = decoder.ReadUInt16("DataSetWriterId");
			DataSetFieldContentMask = (DataSetFieldContentMask)decoder.ReadUInt32("DataSetFieldContentMask");
			KeyFrameCount = decoder.ReadUInt32("KeyFrameCount");
			DataSetName = decoder.ReadString("DataSetName");
			// Assignment goes through the setter, so a null array still leaves an empty
			// collection.
			DataSetWriterProperties = (KeyValuePairCollection)(KeyValuePair[])decoder.ReadEncodeableArray("DataSetWriterProperties", typeof(KeyValuePair));
			TransportSettings_ExtensionObject = decoder.ReadExtensionObject("TransportSettings");
			MessageSettings_ExtensionObject = decoder.ReadExtensionObject("MessageSettings");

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

			// A null argument or an unrelated type makes `as` return null, and the result is
			// unequal.
			DataSetWriterDataType value = encodeable as DataSetWriterDataType;

			if (value == null)
			{
				return false;
			}

			// Any field added to the class has to be compared here too, or differences in it go
			// unnoticed.
			if (!TypeUtils.IsEqual(m_name, value.m_name)) return false;
			if (!TypeUtils.IsEqual(m_enabled, value.m_enabled)) return false;
			if (!TypeUtils.IsEqual(m_dataSetWriterId, value.m_dataSetWriterId)) return false;
			if (!TypeUtils.IsEqual(m_dataSetFieldContentMask, value.m_dataSetFieldContentMask)) return false;
			if (!TypeUtils.IsEqual(m_keyFrameCount, value.m_keyFrameCount)) return false;
			if (!TypeUtils.IsEqual(m_dataSetName, value.m_dataSetName)) return false;
			if (!TypeUtils.IsEqual(m_dataSetWriterProperties, value.m_dataSetWriterProperties)) return false;
			if (!TypeUtils.IsEqual(m_transportSettings, value.m_transportSettings)) return false;
			if (!TypeUtils.IsEqual(m_messageSettings, value.m_messageSettings)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			// MemberwiseClone keeps the runtime type. Each reference field is then replaced with a
			// TypeUtils.Clone result so the clone does not share the collection or the extension
			// objects.
			DataSetWriterDataType clone = (DataSetWriterDataType)this.MemberwiseClone();

			clone.m_name = (string)TypeUtils.Clone(m_name);
			clone.m_enabled = (bool)TypeUtils.Clone(m_enabled);
			clone.m_dataSetWriterId = (ushort)TypeUtils.Clone(m_dataSetWriterId);
			clone.m_dataSetFieldContentMask = (DataSetFieldContentMask)TypeUtils.Clone(m_dataSetFieldContentMask);
			clone.m_keyFrameCount = (uint)TypeUtils.Clone(m_keyFrameCount);
			clone.m_dataSetName = (string)TypeUtils.Clone(m_dataSetName);
			clone.m_dataSetWriterProperties = (KeyValuePairCollection)TypeUtils.Clone(m_dataSetWriterProperties);
			clone.m_transportSettings = (ExtensionObject)TypeUtils.Clone(m_transportSettings);
			clone.m_messageSettings = (ExtensionObject)TypeUtils.Clone(m_messageSettings);

			return clone;
		}
		#endregion

		#region Private Fields
		private string m_name;
		private bool m_enabled;
		private ushort m_dataSetWriterId;
		private DataSetFieldContentMask m_dataSetFieldContentMask;
		private uint m_keyFrameCount;
		private string m_dataSetName;
		private KeyValuePairCollection m_dataSetWriterProperties;
		private ExtensionObject m_transportSettings;
		private ExtensionObject m_messageSettings;
		#endregion
	}
	#endregion
}
