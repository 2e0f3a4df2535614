/*
 * Holds a named, foldered data set with its metadata and a nested subscribed data set, and moves
 * these through the library's encoder and decoder. Both the constructor and the deserialization
 * hook reset the fields through one shared Initialize. Encode and Decode each handle the base
 * class first, then push the types namespace and process the four fields in the same order before
 * popping it. The nested data set is stored as an ExtensionObject, and a typed property wraps and
 * unwraps it on each access.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region StandaloneSubscribedDataSetDataType Class
	/// <summary>
	/// The StandaloneSubscribedDataSetDataType structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class StandaloneSubscribedDataSetDataType : SubscribedDataSetDataType
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public StandaloneSubscribedDataSetDataType()
		{
			Initialize();
		}

		/// <summary>
		/// Called by the .NET framework during deserialization.
		/// </summary>
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			// DataContract deserialization does not run constructors, so this hook sets the
			// defaults before the serialized members are assigned.
			Initialize();
		}

		/// <summary>
		/// Sets private members to default values.
		/// </summary>
		private void Initialize()
		{
			m_name = null;
			// These defaults are non-null, so a fresh object encodes an empty folder list, empty
			// metadata and an empty wrapper rather than nulls.
			m_dataSetFolder = new StringCollection();
			m_dataSetMetaData = new DataSetMetaDataType();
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
		/// The DataSetFolder.
		/// </summary>
		[DataMember(Name = "DataSetFolder", IsRequired = false, Order = 2)]
		public StringCollection DataSetFolder
		{
			get { return m_dataSetFolder; }

			set
			{
				m_dataSetFolder = value;

				// Assigning null stores a new empty collection instead. A decoded null array
				// therefore also leaves DataSetFolder empty and never null.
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
		/// The SubscribedDataSet, as the extension object that is encoded.
		/// </summary>
		[DataMember(Name = "SubscribedDataSet", IsRequired = false, Order = 4)]
		public ExtensionObject SubscribedDataSet_ExtensionObject
		{
			get { return m_subscribedDataSet; }
			// The setter is private and is used only by Decode, which stores the wrapper exactly
			// as it was read.
			private set { m_subscribedDataSet = value; }
		}

		/// <summary>
		/// The SubscribedDataSet.
		/// </summary>
		public SubscribedDataSetDataType SubscribedDataSet
		{
			get
			{
				// The body is unwrapped on every get and never cached here, so each read goes back
				// to the current m_subscribedDataSet.
				return ExtensionObject.GetObject<SubscribedDataSetDataType>(m_subscribedDataSet);
			}

			set
			{
				// Every set replaces the whole wrapper with a new one around the given value.
				m_subscribedDataSet = new ExtensionObject(value);
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for StandaloneSubscribedDataSetDataType.
		/// </summary>
		public override ExpandedNodeId TypeId { get { return DataTypeIds.StandaloneSubscribedDataSetDataType; } }

		/// <summary>
		/// The BinaryEncodingId for StandaloneSubscribedDataSetDataType.
		/// </summary>
		public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.StandaloneSubscribedDataSetDataType_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for StandaloneSubscribedDataSetDataType.
		/// </summary>
		public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.StandaloneSubscribedDataSetDataType_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			// Base fields come first. Decode reads in the same order, so the two methods must
			// change together.
			base.Encode(encoder);

			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteString("Name", Name);
			encoder.WriteStringArray("DataSetFolder", DataSetFolder);
			encoder.WriteEncodeable("DataSetMetaData", DataSetMetaData, typeof(DataSetMetaDataType));
			// The wrapper is written, not the unwrapped object, so whatever body it carries is
			// written as it stands.
			encoder.WriteExtensionObject("SubscribedDataSet", SubscribedDataSet_ExtensionObject);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			Name = decoder.ReadString("Name");
			DataSetFolder = decoder.ReadStringArray("DataSetFolder");
			// The expected type is passed so the decoder builds a DataSetMetaDataType, and the
			// result is then cast to it.
			DataSetMetaData = (DataSetMetaDataType)decoder.ReadEncodeable("DataSetMetaData", typeof(DataSetMetaDataType));
			SubscribedDataSet_ExtensionObject = decoder.ReadExtensionObject("SubscribedDataSet");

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

			StandaloneSubscribedDataSetDataType value = encodeable as StandaloneSubscribedDataSetDataType;

			if (value == null)
			{
				return false;
			}

			// The base comparison runs only after the type check, so it is always comparing two
			// objects of this class.
			if (!base.IsEqual(encodeable))
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_name, value.m_name)) return false;
			if (!TypeUtils.IsEqual(m_dataSetFolder, value.m_dataSetFolder)) return false;
			if (!TypeUtils.IsEqual(m_dataSetMetaData, value.m_dataSetMetaData)) return false;
			// The wrappers themselves are compared, not the objects unwrapped from them.
			if (!TypeUtils.IsEqual(m_subscribedDataSet, value.m_subscribedDataSet)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			// The base clone is cast to this type. Each field of this class is then overwritten
			// with TypeUtils.Clone of the original, so the copy does not reuse these references.
			StandaloneSubscribedDataSetDataType clone = (StandaloneSubscribedDataSetDataType)base.Clone();

			clone.m_name = (string)TypeUtils.Clone(m_name);
			clone.m_dataSetFolder = (StringCollection)TypeUtils.Clone(m_dataSetFolder);
			clone.m_dataSetMetaData = (DataSetMetaDataType)TypeUtils.Clone(m_dataSetMetaData);
			clone.m_subscribedDataSet = (ExtensionObject)TypeUtils.Clone(m_subscribedDataSet);

			return clone;
		}
		#endregion

		#region Private Fields
		private string m_name;
		private StringCollection m_dataSetFolder;
		private DataSetMetaDataType m_dataSetMetaData;
		private ExtensionObject m_subscribedDataSet;
		#endregion
	}
	#endregion
}
