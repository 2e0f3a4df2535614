using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region DataSetMetaDataType Class
	/// <summary>
	/// The DataSetMetaDataType structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class DataSetMetaDataType : DataTypeSchemaHeader
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public DataSetMetaDataType()
		{
			Initialize();
		}

		/// <summary>
		/// Called by the .NET framework during deserialization.
		/// </summary>
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			// DataContract deserialization skips the constructor; this hook applies the defaults
			// for the fields declared in this class.
			Initialize();
		}

		/// <summary>
		/// Sets private members to default values.
		/// </summary>
		private void Initialize()
		{
			// Name and Description start as null, Fields and ConfigurationVersion as empty
			// objects, and DataSetClassId as Uuid.Empty.
			m_name = null;
			m_description = null;
			m_fields = new FieldMetaDataCollection();
			m_dataSetClassId = Uuid.Empty;
			m_configurationVersion = new ConfigurationVersionDataType();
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
		/// The Description.
		/// </summary>
		[DataMember(Name = "Description", IsRequired = false, Order = 2)]
		public LocalizedText Description
		{
			get { return m_description; }
			set { m_description = value; }
		}

		/// <summary>
		/// The Fields.
		/// </summary>
		[DataMember(Name = "Fields", IsRequired = false, Order = 3)]
		public FieldMetaDataCollection Fields
		{
			get { return m_fields; }

			set
			{
				// Null is replaced by an empty collection, so Fields.ToArray in Encode never sees
				// null.
				m_fields = value;

				if (value == null)
				{
					m_fields = new FieldMetaDataCollection();
				}
			}
		}

		/// <summary>
		/// The DataSetClassId.
		/// </summary>
		[DataMember(Name = "DataSetClassId", IsRequired = false, Order = 4)]
		public Uuid DataSetClassId
		{
			get { return m_dataSetClassId; }
			set { m_dataSetClassId = value; }
		}

		/// <summary>
		/// The ConfigurationVersion.
		/// </summary>
		[DataMember(Name = "ConfigurationVersion", IsRequired = false, Order = 5)]
		public ConfigurationVersionDataType ConfigurationVersion
		{
			get { return m_configurationVersion; }
			set { m_configurationVersion = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for DataSetMetaDataType.
		/// </summary>
		public override ExpandedNodeId TypeId { get { return DataTypeIds.DataSetMetaDataType; } }

		/// <summary>
		/// The BinaryEncodingId for DataSetMetaDataType.
		/// </summary>
		public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.DataSetMetaDataType_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for DataSetMetaDataType.
		/// </summary>
		public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.DataSetMetaDataType_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			// The base members come first in the encoded form, and Decode reads them first as
			// well; moving either base call breaks the pairing.
			base.Encode(encoder);

			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteString("Name", Name);
			encoder.WriteLocalizedText("Description", Description);
			encoder.WriteEncodeableArray("Fields", Fields.ToArray(), typeof(FieldMetaData));
			encoder.WriteGuid("DataSetClassId", DataSetClassId);
			encoder.WriteEncodeable("ConfigurationVersion", ConfigurationVersion, typeof(ConfigurationVersionDataType));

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
			Description = decoder.ReadLocalizedText("Description");
			// If the converted array is null, the setter stores an empty collection instead.
			Fields = (FieldMetaDataCollection)(FieldMetaData[])decoder.ReadEncodeableArray("Fields", typeof(FieldMetaData));
			DataSetClassId = decoder.ReadGuid("DataSetClassId");
			ConfigurationVersion = (ConfigurationVersionDataType)decoder.ReadEncodeable("ConfigurationVersion", typeof(ConfigurationVersionDataType));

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

			// The type check comes before base.IsEqual, so the base comparison runs only when both
			// objects are of this type.
			DataSetMetaDataType value = encodeable as DataSetMetaDataType;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable))
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_name, value.m_name)) return false;
			if (!TypeUtils.IsEqual(m_description, value.m_description)) return false;
			if (!TypeUtils.IsEqual(m_fields, value.m_fields)) return false;
			if (!TypeUtils.IsEqual(m_dataSetClassId, value.m_dataSetClassId)) return false;
			if (!TypeUtils.IsEqual(m_configurationVersion, value.m_configurationVersion)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			// base.Clone is used instead of MemberwiseClone so that the base class copies its own
			// fields; the cast relies on base.Clone returning an instance of this runtime type.
			DataSetMetaDataType clone = (DataSetMetaDataType)base.Clone();

			clone.m_name = (string)TypeUtils.Clone(m_name);
			clone.m_description = (LocalizedText)TypeUtils.Clone(m_description);
			clone.m_fields = (FieldMetaDataCollection)TypeUtils.Clone(m_fields);
			// Uuid goes through the same object round-trip as the other fields and is unboxed by
			// this cast.
			clone.m_dataSetClassId = (Uuid)TypeUtils.Clone(m_dataSetClassId);
			clone.m_configurationVersion = (ConfigurationVersionDataType)TypeUtils.Clone(m_configurationVersion);

			return clone;
		}
		#endregion

		#region Private Fields
		private string m_name;
		private LocalizedText m_description;
		private FieldMetaDataCollection m_fields;
		private Uuid m_dataSetClassId;
		private ConfigurationVersionDataType m_configurationVersion;
		#endregion
	}
	#endregion
}
