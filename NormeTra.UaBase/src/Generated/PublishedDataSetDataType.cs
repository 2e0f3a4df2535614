using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region PublishedDataSetDataType Class
	/// <summary>
	/// The PublishedDataSetDataType structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class PublishedDataSetDataType : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public PublishedDataSetDataType()
		{
			// Every construction path ends in Initialize, so the collection fields and the source
			// wrapper start non-null.
			Initialize();
		}

		/// <summary>
		/// Called by the .NET framework during deserialization.
		/// </summary>
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			// DataContractSerializer skips constructors. This hook restores the defaults before
			// members are applied.
			Initialize();
		}

		/// <summary>
		/// Sets private members to default values.
		/// </summary>
		private void Initialize()
		{
			m_name = null;
			m_dataSetFolder = new StringCollection();
			m_dataSetMetaData = new DataSetMetaDataType();
			m_extensionFields = new KeyValuePairCollection();
			// DataSetSource is stored only as an ExtensionObject. The typed DataSetSource property
			// is a view over this wrapper.
			m_dataSetSource = new ExtensionObject();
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
		/// The DataSetFolder.
		/// </summary>
		[DataMember(Name = "DataSetFolder", IsRequired = false, Order = 2)]
		public StringCollection DataSetFolder
		{
			get { return m_dataSetFolder; }

			set
			{
				// A null assignment becomes an empty collection, so WriteStringArray never
				// receives null from this property.
				m_dataSetFolder = value;

				if (value == null)
				{
					m_dataSetFolder = new StringCollection();
				}
			}
		}

		/// <summary>
		/// The DataSetMetaData.
		/// </summary>
		[DataMember(Name = "DataSetMetaData", IsRequired = false, Order = 3)]
		public DataSetMetaDataType DataSetMetaData
		{
			get { return m_dataSetMetaData; }
			set { m_dataSetMetaData = value; }
		}

		/// <summary>
		/// The ExtensionFields.
		/// </summary>
		[DataMember(Name = "ExtensionFields", IsRequired = false, Order = 4)]
		public KeyValuePairCollection ExtensionFields
		{
			get { return m_extensionFields; }

			set
			{
				m_extensionFields = value;

				if (value == null)
				{
					m_extensionFields = new KeyValuePairCollection();
				}
			}
		}

		/// <summary>
		/// The DataSetSource, as the extension object that is encoded.
		/// </summary>
		[DataMember(Name = "DataSetSource", IsRequired = false, Order = 5)]
		public ExtensionObject DataSetSource_ExtensionObject
		{
			get { return m_dataSetSource; }
			// The setter is private, so outside this class the wrapper can be replaced only
			// through the typed DataSetSource property.
			private set { m_dataSetSource = value; }
		}

		/// <summary>
		/// The DataSetSource.
		/// </summary>
		public PublishedDataSetSourceDataType DataSetSource
		{
			get
			{
				// The typed value is extracted from the wrapper on every read. There is no
				// separate typed field to keep in sync.
				return ExtensionObject.GetObject<PublishedDataSetSourceDataType>(m_dataSetSource);
			}

			set
			{
				// Each write builds a new wrapper. An ExtensionObject read earlier from
				// DataSetSource_ExtensionObject no longer reflects the stored value.
				m_dataSetSource = new ExtensionObject(value);
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for PublishedDataSetDataType.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.PublishedDataSetDataType; } }

		/// <summary>
		/// The BinaryEncodingId for PublishedDataSetDataType.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.PublishedDataSetDataType_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for PublishedDataSetDataType.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.PublishedDataSetDataType_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			// The namespace push and pop must stay paired. The fields are positional in binary
			// form, so Decode must read them in this same order.
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteString("Name", Name);
			encoder.WriteStringArray("DataSetFolder", DataSetFolder);
			encoder.WriteEncodeable("DataSetMetaData", DataSetMetaData, typeof(DataSetMetaDataType));
			encoder.WriteEncodeableArray("ExtensionFields", ExtensionFields.ToArray(), typeof(KeyValuePair));
			// The wrapper, not the typed view, is written. The encoded source is therefore exactly
			// the ExtensionObject last decoded or assigned.
			encoder.WriteExtensionObject("DataSetSource", DataSetSource_ExtensionObject);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			Name = decoder.ReadString("Name");
			DataSetFolder = decoder.ReadStringArray("DataSetFolder");
			DataSetMetaData = (DataSetMetaDataType)decoder.ReadEncodeable("DataSetMetaData", typeof(DataSetMetaDataType));
			ExtensionFields = (KeyValuePairCollection)(KeyValuePair[])decoder.ReadEncodeableArray("ExtensionFields", typeof(KeyValuePair));
			// Decode stores the wrapper through the private setter without converting it to the
			// typed view.
			DataSetSource_ExtensionObject = decoder.ReadExtensionObject("DataSetSource");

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

			PublishedDataSetDataType value = encodeable as PublishedDataSetDataType;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_name, value.m_name)) return false;
			if (!TypeUtils.IsEqual(m_dataSetFolder, value.m_dataSetFolder)) return false;
			if (!TypeUtils.IsEqual(m_dataSetMetaData, value.m_dataSetMetaData)) return false;
			if (!TypeUtils.IsEqual(m_extensionFields, value.m_extensionFields)) return false;
			// The source is compared as ExtensionObject wrappers, not through the typed
			// DataSetSource view.
			if (!TypeUtils.IsEqual(m_dataSetSource, value.m_dataSetSource)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			// MemberwiseClone would leave the collections, metadata and source wrapper shared with
			// the original, so each is reassigned from TypeUtils.Clone.
			PublishedDataSetDataType clone = (PublishedDataSetDataType)this.MemberwiseClone();

			clone.m_name = (string)TypeUtils.Clone(m_name);
			clone.m_dataSetFolder = (StringCollection)TypeUtils.Clone(m_dataSetFolder);
			clone.m_dataSetMetaData = (DataSetMetaDataType)TypeUtils.Clone(m_dataSetMetaData);
			clone.m_extensionFields = (KeyValuePairCollection)TypeUtils.Clone(m_extensionFields);
			clone.m_dataSetSource = (ExtensionObject)TypeUtils.Clone(m_dataSetSource);

			return clone;
		}
		#endregion

		#region Private Fields
		private string m_name;
		private StringCollection m_dataSetFolder;
		private DataSetMetaDataType m_dataSetMetaData;
		private KeyValuePairCollection m_extensionFields;
		private ExtensionObject m_dataSetSource;
		#endregion
	}
	#endregion
}
