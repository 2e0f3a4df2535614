using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region PubSubConnectionDataType Class
	/// <summary>
	/// The PubSubConnectionDataType structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class PubSubConnectionDataType : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public PubSubConnectionDataType()
		{
			// Both extension-object fields start as empty wrappers, not null, and all collections
			// start empty.
			Initialize();
		}

		/// <summary>
		/// Called by the .NET framework during deserialization.
		/// </summary>
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			// DataContractSerializer skips the constructor, so this hook is what sets the defaults
			// on that path.
			Initialize();
		}

		/// <summary>
		/// Sets private members to default values.
		/// </summary>
		private void Initialize()
		{
			m_name = null;
			m_enabled = false;
			// Variant.Null is the default PublisherId.
			m_publisherId = Variant.Null;
			m_transportProfileUri = null;
			m_address = new ExtensionObject();
			m_connectionProperties = new KeyValuePairCollection();
			m_transportSettings = new ExtensionObject();
			m_writerGroups = new WriterGroupDataTypeCollection();
			m_readerGroups = new ReaderGroupDataTypeCollection();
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
		/// The TransportProfileUri.
		/// </summary>
		[DataMember(Name = "TransportProfileUri", IsRequired = false, Order = 4)]
		public string TransportProfileUri
		{
			get { return m_transportProfileUri; }
			set { m_transportProfileUri = value; }
		}

		/// <summary>
		/// The Address, as the extension object that is encoded.
		/// </summary>
		[DataMember(Name = "Address", IsRequired = false, Order = 5)]
		public ExtensionObject Address_ExtensionObject
		{
			get { return m_address; }
			// The private setter means only this class and the serializer replace the raw wrapper;
			// other code sets the value through Address.
			private set { m_address = value; }
		}

		/// <summary>
		/// The Address.
		/// </summary>
		public NetworkAddressDataType Address
		{
			get
			{
				// This typed view has no DataMember; only Address_ExtensionObject is serialized,
				// and this getter reads the body of that wrapper.
				return ExtensionObject.GetObject<NetworkAddressDataType>(m_address);
			}

			set
			{
				// Each assignment replaces the whole wrapper, so a wrapper taken earlier from
				// Address_ExtensionObject no longer matches this property.
				m_address = new ExtensionObject(value);
			}
		}

		/// <summary>
		/// The ConnectionProperties.
		/// </summary>
		[DataMember(Name = "ConnectionProperties", IsRequired = false, Order = 6)]
		public KeyValuePairCollection ConnectionProperties
		{
			get { return m_connectionProperties; }

			set
			{
				m_connectionProperties = value;

				// A null is stored as an empty collection so Encode can call ToArray directly.
				if (value == null)
				{
					m_connectionProperties = new KeyValuePairCollection();
				}
			}
		}

		/// <summary>
		/// The TransportSettings, as the extension object that is encoded.
		/// </summary>
		[DataMember(Name = "TransportSettings", IsRequired = false, Order = 7)]
		public ExtensionObject TransportSettings_ExtensionObject
		{
			get { return m_transportSettings; }
			private set { m_transportSettings = value; }
		}

		/// <summary>
		/// The TransportSettings.
		/// </summary>
		public ConnectionTransportDataType TransportSettings
		{
			get
			{
				// Reads the body of the stored TransportSettings wrapper; like Address, it is not
				// serialized itself.
				return ExtensionObject.GetObject<ConnectionTransportDataType>(m_transportSettings);
			}

			set
			{
				// Replaces the wrapper rather than changing its body.
				m_transportSettings = new ExtensionObject(value);
			}
		}

		/// <summary>
		/// The WriterGroups.
		/// </summary>
		[DataMember(Name = "WriterGroups", IsRequired = false, Order = 8)]
		public WriterGroupDataTypeCollection WriterGroups
		{
			get { return m_writerGroups; }

			set
			{
				m_writerGroups = value;

				if (value == null)
				{
					m_writerGroups = new WriterGroupDataTypeCollection();
				}
			}
		}

		/// <summary>
		/// The ReaderGroups.
		/// </summary>
		[DataMember(Name = "ReaderGroups", IsRequired = false, Order = 9)]
		public ReaderGroupDataTypeCollection ReaderGroups
		{
			get { return m_readerGroups; }

			set
			{
				m_readerGroups = value;

				if (value == null)
				{
					m_readerGroups = new ReaderGroupDataTypeCollection();
				}
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for PubSubConnectionDataType.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.PubSubConnectionDataType; } }

		/// <summary>
		/// The BinaryEncodingId for PubSubConnectionDataType.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.PubSubConnectionDataType_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for PubSubConnectionDataType.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.PubSubConnectionDataType_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			// Write order must match Decode and the DataMember Order values, since the binary form
			// is read by position.
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteString("Name", Name);
			encoder.WriteBoolean("Enabled", Enabled);
			encoder.WriteVariant("PublisherId", PublisherId);
			encoder.WriteString("TransportProfileUri", TransportProfileUri);
			// The stored wrapper is written as it is, whatever body it holds, rather than the
			// typed Address value.
			encoder.WriteExtensionObject("Address", Address_ExtensionObject);
			encoder.WriteEncodeableArray("ConnectionProperties", ConnectionProperties.ToArray(), typeof(KeyValuePair));
			encoder.WriteExtensionObject("TransportSettings", TransportSettings_ExtensionObject);
			encoder.WriteEncodeableArray("WriterGroups", WriterGroups.ToArray(), typeof(WriterGroupDataType));
			encoder.WriteEncodeableArray("ReaderGroups", ReaderGroups.ToArray(), typeof(ReaderGroupDataType));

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
			PublisherId = decoder.ReadVariant("PublisherId");
			TransportProfileUri = decoder.ReadString("TransportProfileUri");
			// The wrapper is assigned directly, so its body is not checked against
			// NetworkAddressDataType here.
			Address_ExtensionObject = decoder.ReadExtensionObject("Address");
			// Assigning through the property turns a null array into an empty collection.
			ConnectionProperties = (KeyValuePairCollection)(KeyValuePair[])decoder.ReadEncodeableArray("ConnectionProperties", typeof(KeyValuePair));
			TransportSettings_ExtensionObject = decoder.ReadExtensionObject("TransportSettings");
			WriterGroups = (WriterGroupDataTypeCollection)(WriterGroupDataType[])decoder.ReadEncodeableArray("WriterGroups", typeof(WriterGroupDataType));
			ReaderGroups = (ReaderGroupDataTypeCollection)(ReaderGroupDataType[])decoder.ReadEncodeableArray("ReaderGroups", typeof(ReaderGroupDataType));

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

			// A null argument or another type gives null and returns false; a derived instance is
			// compared on these fields only.
			PubSubConnectionDataType value = encodeable as PubSubConnectionDataType;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_name, value.m_name)) return false;
			if (!TypeUtils.IsEqual(m_enabled, value.m_enabled)) return false;
			if (!TypeUtils.IsEqual(m_publisherId, value.m_publisherId)) return false;
			if (!TypeUtils.IsEqual(m_transportProfileUri, value.m_transportProfileUri)) return false;
			// Compares the wrappers, not the typed Address values.
			if (!TypeUtils.IsEqual(m_address, value.m_address)) return false;
			if (!TypeUtils.IsEqual(m_connectionProperties, value.m_connectionProperties)) return false;
			if (!TypeUtils.IsEqual(m_transportSettings, value.m_transportSettings)) return false;
			if (!TypeUtils.IsEqual(m_writerGroups, value.m_writerGroups)) return false;
			if (!TypeUtils.IsEqual(m_readerGroups, value.m_readerGroups)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			// Each reference field, including both extension-object wrappers, is replaced by its
			// own clone after MemberwiseClone so the copy shares none of them.
			PubSubConnectionDataType clone = (PubSubConnectionDataType)this.MemberwiseClone();

			clone.m_name = (string)TypeUtils.Clone(m_name);
			clone.m_enabled = (bool)TypeUtils.Clone(m_enabled);
			clone.m_publisherId = (Variant)TypeUtils.Clone(m_publisherId);
			clone.m_transportProfileUri = (string)TypeUtils.Clone(m_transportProfileUri);
			clone.m_address = (ExtensionObject)TypeUtils.Clone(m_address);
			clone.m_connectionProperties = (KeyValuePairCollection)TypeUtils.Clone(m_connectionProperties);
			clone.m_transportSettings = (ExtensionObject)TypeUtils.Clone(m_transportSettings);
			clone.m_writerGroups = (WriterGroupDataTypeCollection)TypeUtils.Clone(m_writerGroups);
			clone.m_readerGroups = (ReaderGroupDataTypeCollection)TypeUtils.Clone(m_readerGroups);

			return clone;
		}
		#endregion

		#region Private Fields
		private string m_name;
		private bool m_enabled;
		private Variant m_publisherId;
		private string m_transportProfileUri;
		private ExtensionObject m_address;
		private KeyValuePairCollection m_connectionProperties;
		private ExtensionObject m_transportSettings;
		private WriterGroupDataTypeCollection m_writerGroups;
		private ReaderGroupDataTypeCollection m_readerGroups;
		#endregion
	}
	#endregion
}
