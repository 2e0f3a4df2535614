using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region WriterGroupDataType Class
	/// <summary>
	/// The WriterGroupDataType structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class WriterGroupDataType : PubSubGroupDataType
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public WriterGroupDataType()
		{
			// Collections and extension objects start non-null, so Encode can use them without
			// null checks.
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
			m_writerGroupId = (ushort)0;
			m_publishingInterval = (double)0;
			m_keepAliveTime = (double)0;
			m_priority = (byte)0;
			m_localeIds = new StringCollection();
			// HeaderLayoutUri is the only reference field allowed to stay null. Its setter does no
			// substitution.
			m_headerLayoutUri = null;
			m_transportSettings = new ExtensionObject();
			m_messageSettings = new ExtensionObject();
			m_dataSetWriters = new DataSetWriterDataTypeCollection();
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The WriterGroupId.
		/// </summary>
		[DataMember(Name = "WriterGroupId", IsRequired = false, Order = 1)]
		public ushort WriterGroupId
		{
			get { return m_writerGroupId; }
			set { m_writerGroupId = value; }
		}

		/// <summary>
		/// The PublishingInterval.
		/// </summary>
		[DataMember(Name = "PublishingInterval", IsRequired = false, Order = 2)]
		public double PublishingInterval
		{
			get { return m_publishingInterval; }
			set { m_publishingInterval = value; }
		}

		/// <summary>
		/// The KeepAliveTime.
		/// </summary>
		[DataMember(Name = "KeepAliveTime", IsRequired = false, Order = 3)]
		public double KeepAliveTime
		{
			get { return m_keepAliveTime; }
			set { m_keepAliveTime = value; }
		}

		/// <summary>
		/// The Priority.
		/// </summary>
		[DataMember(Name = "Priority", IsRequired = false, Order = 4)]
		public byte Priority
		{
			get { return m_priority; }
			set { m_priority = value; }
		}

		/// <summary>
		/// The LocaleIds.
		/// </summary>
		[DataMember(Name = "LocaleIds", IsRequired = false, Order = 5)]
		public StringCollection LocaleIds
		{
			get { return m_localeIds; }

			// Null becomes an empty collection, so Encode writes an empty array and IsEqual never
			// compares against null.
			set
			{
				m_localeIds = value;

				if (value == null)
				{
					m_localeIds = new StringCollection();
				}
			}
		}

		/// <summary>
		/// The HeaderLayoutUri.
		/// </summary>
		[DataMember(Name = "HeaderLayoutUri", IsRequired = false, Order = 6)]
		public string HeaderLayoutUri
		{
			get { return m_headerLayoutUri; }
			set { m_headerLayoutUri = value; }
		}

		/// <summary>
		/// The TransportSettings, as the extension object that is encoded.
		/// </summary>
		[DataMember(Name = "TransportSettings", IsRequired = false, Order = 7)]
		public ExtensionObject TransportSettings_ExtensionObject
		{
			get { return m_transportSettings; }
			// The setter is private so that only the serializer and Decode can replace the encoded
			// form. Callers use the typed TransportSettings property instead.
			private set { m_transportSettings = value; }
		}

		/// <summary>
		/// The TransportSettings.
		/// </summary>
		public WriterGroupTransportDataType TransportSettings
		{
			get
			{
				// The typed value is unwrapped on every get, so changes to the returned object
				// affect the stored body only when GetObject hands back the stored instance.
				return ExtensionObject.GetObject<WriterGroupTransportDataType>(m_transportSettings);
			}

			set
			{
				// Every set wraps the value in a new ExtensionObject and replaces the stored one.
				m_transportSettings = new ExtensionObject(value);
			}
		}

		/// <summary>
		/// The MessageSettings, as the extension object that is encoded.
		/// </summary>
		[DataMember(Name = "MessageSettings", IsRequired = false, Order = 8)]
		public ExtensionObject MessageSettings_ExtensionObject
		{
			get { return m_messageSettings; }
			private set { m_messageSettings = value; }
		}

		/// <summary>
		/// The MessageSettings.
		/// </summary>
		public WriterGroupMessageDataType MessageSettings
		{
			get
			{
				return ExtensionObject.GetObject<WriterGroupMessageDataType>(m_messageSettings);
			}

			set
			{
				// Same pattern as TransportSettings: each set replaces the stored extension object
				// with a new wrapper.
				m_messageSettings = new ExtensionObject(value);
			}
		}

		/// <summary>
		/// The DataSetWriters.
		/// </summary>
		[DataMember(Name = "DataSetWriters", IsRequired = false, Order = 9)]
		public DataSetWriterDataTypeCollection DataSetWriters
		{
			get { return m_dataSetWriters; }

			// A null assignment becomes an empty collection. Encode calls DataSetWriters.ToArray()
			// and depends on this.
			set
			{
				m_dataSetWriters = value;

				if (value == null)
				{
					m_dataSetWriters = new DataSetWriterDataTypeCollection();
				}
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for WriterGroupDataType.
		/// </summary>
		public override ExpandedNodeId TypeId { get { return DataTypeIds.WriterGroupDataType; } }

		/// <summary>
		/// The BinaryEncodingId for WriterGroupDataType.
		/// </summary>
		public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.WriterGroupDataType_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for WriterGroupDataType.
		/// </summary>
		public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.WriterGroupDataType_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			// Base group fields come first. Decode must read fields in exactly this order.
			base.Encode(encoder);

			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteUInt16("WriterGroupId", WriterGroupId);
			encoder.WriteDouble("PublishingInterval", PublishingInterval);
			encoder.WriteDouble("KeepAliveTime", KeepAliveTime);
			encoder.WriteByte("Priority", Priority);
			encoder.WriteStringArray("LocaleIds", LocaleIds);
			encoder.WriteString("HeaderLayoutUri", HeaderLayoutUri);
			encoder.WriteExtensionObject("TransportSettings", TransportSettings_ExtensionObject);
			encoder.WriteExtensionObject("MessageSettings", MessageSettings_ExtensionObject);
			// The element type is passed so decoders can rebuild DataSetWriterDataType instances
			// from the array.
			encoder.WriteEncodeableArray("DataSetWriters", DataSetWriters.ToArray(), typeof(DataSetWriterDataType));

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			WriterGroupId = decoder.ReadUInt16("WriterGroupId");
			PublishingInterval = decoder.ReadDouble("PublishingInterval");
			KeepAliveTime = decoder.ReadDouble("KeepAliveTime");
			Priority = decoder.ReadByte("Priority");
			LocaleIds = decoder.ReadStringArray("LocaleIds");
			HeaderLayoutUri = decoder.ReadString("HeaderLayoutUri");
			// Decode assigns the raw extension objects through the private setters, without
			// unwrapping them into the typed properties.
			TransportSettings_ExtensionObject = decoder.ReadExtensionObject("TransportSettings");
			MessageSettings_ExtensionObject = decoder.ReadExtensionObject("MessageSettings");
			// The decoded array is converted to the collection type, and then the setter swaps a
			// null for an empty collection.
			DataSetWriters = (DataSetWriterDataTypeCollection)(DataSetWriterDataType[])decoder.ReadEncodeableArray("DataSetWriters", typeof(DataSetWriterDataType));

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

			// A different encodeable type is never equal, even when the base fields match.
			WriterGroupDataType value = encodeable as WriterGroupDataType;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable))
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_writerGroupId, value.m_writerGroupId)) return false;
			if (!TypeUtils.IsEqual(m_publishingInterval, value.m_publishingInterval)) return false;
			if (!TypeUtils.IsEqual(m_keepAliveTime, value.m_keepAliveTime)) return false;
			if (!TypeUtils.IsEqual(m_priority, value.m_priority)) return false;
			if (!TypeUtils.IsEqual(m_localeIds, value.m_localeIds)) return false;
			if (!TypeUtils.IsEqual(m_headerLayoutUri, value.m_headerLayoutUri)) return false;
			if (!TypeUtils.IsEqual(m_transportSettings, value.m_transportSettings)) return false;
			if (!TypeUtils.IsEqual(m_messageSettings, value.m_messageSettings)) return false;
			if (!TypeUtils.IsEqual(m_dataSetWriters, value.m_dataSetWriters)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			// The cast requires base.Clone to return a WriterGroupDataType.
			WriterGroupDataType clone = (WriterGroupDataType)base.Clone();

			clone.m_writerGroupId = (ushort)TypeUtils.Clone(m_writerGroupId);
			clone.m_publishingInterval = (double)TypeUtils.Clone(m_publishingInterval);
			clone.m_keepAliveTime = (double)TypeUtils.Clone(m_keepAliveTime);
			clone.m_priority = (byte)TypeUtils.Clone(m_priority);
			clone.m_localeIds = (StringCollection)TypeUtils.Clone(m_localeIds);
			clone.m_headerLayoutUri = (string)TypeUtils.Clone(m_headerLayoutUri);
			clone.m_transportSettings = (ExtensionObject)TypeUtils.Clone(m_transportSettings);
			clone.m_messageSettings = (ExtensionObject)TypeUtils.Clone(m_messageSettings);
			// The writer collection is cloned, not shared, so editing the clone's writers does not
			// touch this group.
			clone.m_dataSetWriters = (DataSetWriterDataTypeCollection)TypeUtils.Clone(m_dataSetWriters);

			return clone;
		}
		#endregion

		#region Private Fields
		private ushort m_writerGroupId;
		private double m_publishingInterval;
		private double m_keepAliveTime;
		private byte m_priority;
		private StringCollection m_localeIds;
		private string m_headerLayoutUri;
		private ExtensionObject m_transportSettings;
		private ExtensionObject m_messageSettings;
		private DataSetWriterDataTypeCollection m_dataSetWriters;
		#endregion
	}
	#endregion
}
