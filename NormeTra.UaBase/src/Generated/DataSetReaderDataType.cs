using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region DataSetReaderDataType Class
	/// <summary>
	/// The DataSetReaderDataType structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class DataSetReaderDataType : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public DataSetReaderDataType()
		{
			// The constructor runs Initialize so every collection and extension object field
			// starts non-null. Encode later calls ToArray on the collections with no null check.
			Initialize();
		}

		/// <summary>
		/// Called by the .NET framework during deserialization.
		/// </summary>
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			// DataContractSerializer builds the object without running the constructor, so this
			// callback applies the same defaults. Every member is IsRequired = false, so any
			// member missing from the XML keeps these defaults instead of being null.
			Initialize();
		}

		/// <summary>
		/// Sets private members to default values.
		/// </summary>
		private void Initialize()
		{
			m_name = null;
			m_enabled = false;
			m_publisherId = Variant.Null;
			m_writerGroupId = (ushort)0;
			m_dataSetWriterId = (ushort)0;
			// DataSetMetaData starts as an empty instance, but its setter accepts null, so it
			// stays non-null only until something assigns it.
			m_dataSetMetaData = new DataSetMetaDataType();
			m_dataSetFieldContentMask = (DataSetFieldContentMask)0;
			m_messageReceiveTimeout = (double)0;
			m_keyFrameCount = (uint)0;
			m_headerLayoutUri = null;
			m_securityMode = (MessageSecurityMode)0;
			m_securityGroupId = null;
			m_securityKeyServices = new EndpointDescriptionCollection();
			m_dataSetReaderProperties = new KeyValuePairCollection();
			m_transportSettings = new ExtensionObject();
			m_messageSettings = new ExtensionObject();
			m_subscribedDataSet = new ExtensionObject();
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
		/// The PublisherId.
		/// </summary>
		[DataMember(Name = "PublisherId", IsRequired = false, Order = 3)]
		public Variant PublisherId
		{
			get { return m_publisherId; }
			set { m_publisherId = value; }
		}

		/// <summary>
		/// The WriterGroupId.
		/// </summary>
		[DataMember(Name = "WriterGroupId", IsRequired = false, Order = 4)]
		public ushort WriterGroupId
		{
			get { return m_writerGroupId; }
			set { m_writerGroupId = value; }
		}

		/// <summary>
		/// The DataSetWriterId.
		/// </summary>
		[DataMember(Name = "DataSetWriterId", IsRequired = false, Order = 5)]
		public ushort DataSetWriterId
		{
			get { return m_dataSetWriterId; }
			set { m_dataSetWriterId = value; }
		}

		/// <summary>
		/// The DataSetMetaData.
		/// </summary>
		[DataMember(Name = "DataSetMetaData", IsRequired = false, Order = 6)]
		public DataSetMetaDataType DataSetMetaData
		{
			get { return m_dataSetMetaData; }
			set { m_dataSetMetaData = value; }
		}

		/// <summary>
		/// The DataSetFieldContentMask.
		/// </summary>
		[DataMember(Name = "DataSetFieldContentMask", IsRequired = false, Order = 7)]
		public DataSetFieldContentMask DataSetFieldContentMask
		{
			get { return m_dataSetFieldContentMask; }
			set { m_dataSetFieldContentMask = value; }
		}

		/// <summary>
		/// The MessageReceiveTimeout.
		/// </summary>
		[DataMember(Name = "MessageReceiveTimeout", IsRequired = false, Order = 8)]
		public double MessageReceiveTimeout
		{
			get { return m_messageReceiveTimeout; }
			set { m_messageReceiveTimeout = value; }
		}

		/// <summary>
		/// The KeyFrameCount.
		/// </summary>
		[DataMember(Name = "KeyFrameCount", IsRequired = false, Order = 9)]
		public uint KeyFrameCount
		{
			get { return m_keyFrameCount; }
			set { m_keyFrameCount = value; }
		}

		/// <summary>
		/// The HeaderLayoutUri.
		/// </summary>
		[DataMember(Name = "HeaderLayoutUri", IsRequired = false, Order = 10)]
		public string HeaderLayoutUri
		{
			get { return m_headerLayoutUri; }
			set { m_headerLayoutUri = value; }
		}

		/// <summary>
		/// The SecurityMode.
		/// </summary>
		[DataMember(Name = "SecurityMode", IsRequired = false, Order = 11)]
		public MessageSecurityMode SecurityMode
		{
			get { return m_securityMode; }
			set { m_securityMode = value; }
		}

		/// <summary>
		/// The SecurityGroupId.
		/// </summary>
		[DataMember(Name = "SecurityGroupId", IsRequired = false, Order = 12)]
		public string SecurityGroupId
		{
			get { return m_securityGroupId; }
			set { m_securityGroupId = value; }
		}

		/// <summary>
		/// The SecurityKeyServices.
		/// </summary>
		[DataMember(Name = "SecurityKeyServices", IsRequired = false, Order = 13)]
		public EndpointDescriptionCollection SecurityKeyServices
		{
			get { return m_securityKeyServices; }

			set
			{
				// A null value is replaced with an empty collection, so the getter never returns
				// null. Decode also assigns through this setter, so a null read ends up as an
				// empty collection too.
				m_securityKeyServices = value;

				if (value == null)
				{
					m_securityKeyServices = new EndpointDescriptionCollection();
				}
			}
		}

		/// <summary>
		/// The DataSetReaderProperties.
		/// </summary>
		[DataMember(Name = "DataSetReaderProperties", IsRequired = false, Order = 14)]
		public KeyValuePairCollection DataSetReaderProperties
		{
			get { return m_dataSetReaderProperties; }

			set
			{
				// Same rule as SecurityKeyServices: null becomes an empty collection so that
				// Encode can call ToArray.
				m_dataSetReaderProperties = value;

				if (value == null)
				{
					m_dataSetReaderProperties = new KeyValuePairCollection();
				}
			}
		}

		/// <summary>
		/// The TransportSettings, as the extension object that is encoded.
		/// </summary>
		[DataMember(Name = "TransportSettings", IsRequired = false, Order = 15)]
		public ExtensionObject TransportSettings_ExtensionObject
		{
			get { return m_transportSettings; }
			// The private setter is for Decode and DataContractSerializer. This wrapper, not the
			// typed TransportSettings property, is what gets encoded and serialized.
			private set { m_transportSettings = value; }
		}

		/// <summary>
		/// The TransportSettings.
		/// </summary>
		public DataSetReaderTransportDataType TransportSettings
		{
			get
			{
				// The typed body is read out of the wrapper on every get. This class caches
				// nothing.
				return ExtensionObject.GetObject<DataSetReaderTransportDataType>(m_transportSettings);
			}

			set
			{
				// Each set replaces the whole wrapper, so a wrapper obtained earlier from
				// TransportSettings_ExtensionObject no longer reflects this object.
				m_transportSettings = new ExtensionObject(value);
			}
		}

		/// <summary>
		/// The MessageSettings, as the extension object that is encoded.
		/// </summary>
		[DataMember(Name = "MessageSettings", IsRequired = false, Order = 16)]
		public ExtensionObject MessageSettings_ExtensionObject
		{
			get { return m_messageSettings; }
			private set { m_messageSettings = value; }
		}

		/// <summary>
		/// The MessageSettings.
		/// </summary>
		public DataSetReaderMessageDataType MessageSettings
		{
			get
			{
				return ExtensionObject.GetObject<DataSetReaderMessageDataType>(m_messageSettings);
			}

			set
			{
				// As with TransportSettings, a set swaps in a new wrapper rather than changing the
				// old one.
				m_messageSettings = new ExtensionObject(value);
			}
		}

		/// <summary>
		/// The SubscribedDataSet, as the extension object that is encoded.
		/// </summary>
		[DataMember(Name = "SubscribedDataSet", IsRequired = false, Order = 17)]
		public ExtensionObject SubscribedDataSet_ExtensionObject
		{
			get { return m_subscribedDataSet; }
			private set { m_subscribedDataSet = value; }
		}

		/// <summary>
		/// The SubscribedDataSet.
		/// </summary>
		public SubscribedDataSetDataType SubscribedDataSet
		{
			get
			{
				return ExtensionObject.GetObject<SubscribedDataSetDataType>(m_subscribedDataSet);
			}

			set
			{
				m_subscribedDataSet = new ExtensionObject(value);
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for DataSetReaderDataType.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.DataSetReaderDataType; } }

		/// <summary>
		/// The BinaryEncodingId for DataSetReaderDataType.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.DataSetReaderDataType_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for DataSetReaderDataType.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.DataSetReaderDataType_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			// The field order and names here must match Decode exactly. The binary encoding is
			// positional, so reordering, inserting or removing a write breaks reading data from
			// the other side.
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteString("Name", Name);
			encoder.WriteBoolean("Enabled", Enabled);
			encoder.WriteVariant("PublisherId", PublisherId);
			encoder.WriteUInt16("WriterGroupId", WriterGroupId);
			encoder.WriteUInt16("DataSetWriterId", DataSetWriterId);
			encoder.WriteEncodeable("DataSetMetaData", DataSetMetaData, typeof(DataSetMetaDataType));
			// The flag enum goes on the wire as a plain UInt32. Decode casts it back without
			// checking for undefined bits.
			encoder.WriteUInt32("DataSetFieldContentMask", (uint)DataSetFieldContentMask);
			encoder.WriteDouble("MessageReceiveTimeout", MessageReceiveTimeout);
			encoder.WriteUInt32("KeyFrameCount", KeyFrameCount);
			encoder.WriteString("HeaderLayoutUri", HeaderLayoutUri);
			encoder.WriteEnumerated("SecurityMode", SecurityMode);
			encoder.WriteString("SecurityGroupId", SecurityGroupId);
			// ToArray needs no null check here because the collection setters never leave these
			// fields null.
			encoder.WriteEncodeableArray("SecurityKeyServices", SecurityKeyServices.ToArray(), typeof(EndpointDescription));
			encoder.WriteEncodeableArray("DataSetReaderProperties", DataSetReaderProperties.ToArray(), typeof(KeyValuePair));
			// The raw wrappers are written, not the typed properties, so the body goes out exactly
			// as stored.
			encoder.WriteExtensionObject("TransportSettings", TransportSettings_ExtensionObject);
			encoder.WriteExtensionObject("MessageSettings", MessageSettings_ExtensionObject);
			encoder.WriteExtensionObject("SubscribedDataSet", SubscribedDataSet_ExtensionObject);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			// This must read the same fields in the same order that Encode writes them.
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			Name = decoder.ReadString("Name");
			Enabled = decoder.ReadBoolean("Enabled");
			PublisherId = decoder.ReadVariant("PublisherId");
			WriterGroupId = decoder.ReadUInt16("WriterGroupId");
			DataSetWriterId = decoder.ReadUInt16("DataSetWriterId");
			DataSetMetaData = (DataSetMetaDataType)decoder.ReadEncodeable("DataSetMetaData", typeof(DataSetMetaDataType));
			DataSetFieldContentMask = (DataSetFieldContentMask)decoder.ReadUInt32("DataSetFieldContentMask");
			MessageReceiveTimeout = decoder.ReadDouble("MessageReceiveTimeout");
			KeyFrameCount = decoder.ReadUInt32("KeyFrameCount");
			HeaderLayoutUri = decoder.ReadString("HeaderLayoutUri");
			SecurityMode = (MessageSecurityMode)decoder.ReadEnumerated("SecurityMode", typeof(MessageSecurityMode));
			SecurityGroupId = decoder.ReadString("SecurityGroupId");
			// The array is assigned through the property setter, so a null result becomes an empty
			// collection.
			SecurityKeyServices = (EndpointDescriptionCollection)(EndpointDescription[])decoder.ReadEncodeableArray("SecurityKeyServices", typeof(EndpointDescription));
			DataSetReaderProperties = (KeyValuePairCollection)(KeyValuePair[])decoder.ReadEncodeableArray("DataSetReaderProperties", typeof(KeyValuePair));
			// The wrapper is stored as read through the private setter. Its body is interpreted
			// only when the typed property is read.
			TransportSettings_ExtensionObject = decoder.ReadExtensionObject("TransportSettings");
			MessageSettings_ExtensionObject = decoder.ReadExtensionObject("MessageSettings");
			SubscribedDataSet_ExtensionObject = decoder.ReadExtensionObject("SubscribedDataSet");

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

			// `as` yields null both for a null argument and for an unrelated type, and both count
			// as unequal. An instance of a derived class passes this check and is compared on
			// these fields only.
			DataSetReaderDataType value = encodeable as DataSetReaderDataType;

			if (value == null)
			{
				return false;
			}

			// Every field takes part in the comparison. A field added to the class must also be
			// added here, or two instances that differ only in it compare equal.
			if (!TypeUtils.IsEqual(m_name, value.m_name)) return false;
			if (!TypeUtils.IsEqual(m_enabled, value.m_enabled)) return false;
			if (!TypeUtils.IsEqual(m_publisherId, value.m_publisherId)) return false;
			if (!TypeUtils.IsEqual(m_writerGroupId, value.m_writerGroupId)) return false;
			if (!TypeUtils.IsEqual(m_dataSetWriterId, value.m_dataSetWriterId)) return false;
			if (!TypeUtils.IsEqual(m_dataSetMetaData, value.m_dataSetMetaData)) return false;
			if (!TypeUtils.IsEqual(m_dataSetFieldContentMask, value.m_dataSetFieldContentMask)) return false;
			if (!TypeUtils.IsEqual(m_messageReceiveTimeout, value.m_messageReceiveTimeout)) return false;
			if (!TypeUtils.IsEqual(m_keyFrameCount, value.m_keyFrameCount)) return false;
			if (!TypeUtils.IsEqual(m_headerLayoutUri, value.m_headerLayoutUri)) return false;
			if (!TypeUtils.IsEqual(m_securityMode, value.m_securityMode)) return false;
			if (!TypeUtils.IsEqual(m_securityGroupId, value.m_securityGroupId)) return false;
			if (!TypeUtils.IsEqual(m_securityKeyServices, value.m_securityKeyServices)) return false;
			if (!TypeUtils.IsEqual(m_dataSetReaderProperties, value.m_dataSetReaderProperties)) return false;
			if (!TypeUtils.IsEqual(m_transportSettings, value.m_transportSettings)) return false;
			if (!TypeUtils.IsEqual(m_messageSettings, value.m_messageSettings)) return false;
			if (!TypeUtils.IsEqual(m_subscribedDataSet, value.m_subscribedDataSet)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			// MemberwiseClone keeps the runtime type and copies reference fields as shared
			// references. Each field is then replaced with the result of TypeUtils.Clone so that
			// the collections and nested structures are not shared. A reference field left out of
			// this list would be shared between the original and the clone.
			DataSetReaderDataType clone = (DataSetReaderDataType)this.MemberwiseClone();

			clone.m_name = (string)TypeUtils.Clone(m_name);
			clone.m_enabled = (bool)TypeUtils.Clone(m_enabled);
			clone.m_publisherId = (Variant)TypeUtils.Clone(m_publisherId);
			clone.m_writerGroupId = (ushort)TypeUtils.Clone(m_writerGroupId);
			clone.m_dataSetWriterId = (ushort)TypeUtils.Clone(m_dataSetWriterId);
			clone.m_dataSetMetaData = (DataSetMetaDataType)TypeUtils.Clone(m_dataSetMetaData);
			clone.m_dataSetFieldContentMask = (DataSetFieldContentMask)TypeUtils.Clone(m_dataSetFieldContentMask);
			clone.m_messageReceiveTimeout = (double)TypeUtils.Clone(m_messageReceiveTimeout);
			clone.m_keyFrameCount = (uint)TypeUtils.Clone(m_keyFrameCount);
			clone.m_headerLayoutUri = (string)TypeUtils.Clone(m_headerLayoutUri);
			clone.m_securityMode = (MessageSecurityMode)TypeUtils.Clone(m_securityMode);
			clone.m_securityGroupId = (string)TypeUtils.Clone(m_securityGroupId);
			clone.m_securityKeyServices = (EndpointDescriptionCollection)TypeUtils.Clone(m_securityKeyServices);
			clone.m_dataSetReaderProperties = (KeyValuePairCollection)TypeUtils.Clone(m_dataSetReaderProperties);
			clone.m_transportSettings = (ExtensionObject)TypeUtils.Clone(m_transportSettings);
			clone.m_messageSettings = (ExtensionObject)TypeUtils.Clone(m_messageSettings);
			clone.m_subscribedDataSet = (ExtensionObject)TypeUtils.Clone(m_subscribedDataSet);

			return clone;
		}
		#endregion

		#region Private Fields
		private string m_name;
		private bool m_enabled;
		private Variant m_publisherId;
		private ushort m_writerGroupId;
		private ushort m_dataSetWriterId;
		private DataSetMetaDataType m_dataSetMetaData;
		private DataSetFieldContentMask m_dataSetFieldContentMask;
		private double m_messageReceiveTimeout;
		private uint m_keyFrameCount;
		private string m_headerLayoutUri;
		private MessageSecurityMode m_securityMode;
		private string m_securityGroupId;
		private EndpointDescriptionCollection m_securityKeyServices;
		private KeyValuePairCollection m_dataSetReaderProperties;
		private ExtensionObject m_transportSettings;
		private ExtensionObject m_messageSettings;
		private ExtensionObject m_subscribedDataSet;
		#endregion
	}
	#endregion
}
