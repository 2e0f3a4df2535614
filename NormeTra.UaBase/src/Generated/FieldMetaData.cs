using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region FieldMetaData Class
	/// <summary>
	/// The FieldMetaData structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class FieldMetaData : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public FieldMetaData()
		{
			// Both ordinary construction and data-contract deserialization go through Initialize,
			// so every field starts from the same defaults.
			Initialize();
		}

		/// <summary>
		/// Called by the .NET framework during deserialization.
		/// </summary>
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			// DataContractSerializer does not run constructors, so this hook resets the fields
			// before members are read. Without it, members absent from the input would stay null
			// instead of becoming empty collections.
			Initialize();
		}

		/// <summary>
		/// Sets private members to default values.
		/// </summary>
		private void Initialize()
		{
			m_name = null;
			m_description = null;
			m_fieldFlags = (DataSetFieldFlags)0;
			m_builtInType = (byte)0;
			m_dataType = null;
			m_valueRank = (int)0;
			// Collections start empty rather than null, matching their setters, so Encode can call
			// Properties.ToArray on a fresh instance.
			m_arrayDimensions = new UInt32Collection();
			m_maxStringLength = (uint)0;
			m_dataSetFieldId = Uuid.Empty;
			m_properties = new KeyValuePairCollection();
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
		/// The FieldFlags.
		/// </summary>
		[DataMember(Name = "FieldFlags", IsRequired = false, Order = 3)]
		public DataSetFieldFlags FieldFlags
		{
			get { return m_fieldFlags; }
			set { m_fieldFlags = value; }
		}

		/// <summary>
		/// The BuiltInType.
		/// </summary>
		[DataMember(Name = "BuiltInType", IsRequired = false, Order = 4)]
		public byte BuiltInType
		{
			get { return m_builtInType; }
			set { m_builtInType = value; }
		}

		/// <summary>
		/// The DataType.
		/// </summary>
		[DataMember(Name = "DataType", IsRequired = false, Order = 5)]
		public NodeId DataType
		{
			get { return m_dataType; }
			set { m_dataType = value; }
		}

		/// <summary>
		/// The ValueRank.
		/// </summary>
		[DataMember(Name = "ValueRank", IsRequired = false, Order = 6)]
		public int ValueRank
		{
			get { return m_valueRank; }
			set { m_valueRank = value; }
		}

		/// <summary>
		/// The ArrayDimensions.
		/// </summary>
		[DataMember(Name = "ArrayDimensions", IsRequired = false, Order = 7)]
		public UInt32Collection ArrayDimensions
		{
			get { return m_arrayDimensions; }

			set
			{
				m_arrayDimensions = value;

				// A null assignment, including one made by Decode, becomes an empty collection, so
				// the property is never null after being set.
				if (value == null)
				{
					m_arrayDimensions = new UInt32Collection();
				}
			}
		}

		/// <summary>
		/// The MaxStringLength.
		/// </summary>
		[DataMember(Name = "MaxStringLength", IsRequired = false, Order = 8)]
		public uint MaxStringLength
		{
			get { return m_maxStringLength; }
			set { m_maxStringLength = value; }
		}

		/// <summary>
		/// The DataSetFieldId.
		/// </summary>
		[DataMember(Name = "DataSetFieldId", IsRequired = false, Order = 9)]
		public Uuid DataSetFieldId
		{
			get { return m_dataSetFieldId; }
			set { m_dataSetFieldId = value; }
		}

		/// <summary>
		/// The Properties.
		/// </summary>
		[DataMember(Name = "Properties", IsRequired = false, Order = 10)]
		public KeyValuePairCollection Properties
		{
			get { return m_properties; }

			set
			{
				m_properties = value;

				// Encode calls Properties.ToArray without a null check, and this replacement keeps
				// that call from throwing.
				if (value == null)
				{
					m_properties = new KeyValuePairCollection();
				}
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for FieldMetaData.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.FieldMetaData; } }

		/// <summary>
		/// The BinaryEncodingId for FieldMetaData.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.FieldMetaData_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for FieldMetaData.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.FieldMetaData_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			// Decode reads the fields in exactly this order under the same namespace. A field
			// added, removed or moved must be changed in both methods together.
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteString("Name", Name);
			encoder.WriteLocalizedText("Description", Description);
			// FieldFlags goes on the wire as a plain UInt16 rather than through WriteEnumerated,
			// and only the low 16 bits of the value survive the cast.
			encoder.WriteUInt16("FieldFlags", (ushort)FieldFlags);
			encoder.WriteByte("BuiltInType", BuiltInType);
			encoder.WriteNodeId("DataType", DataType);
			encoder.WriteInt32("ValueRank", ValueRank);
			encoder.WriteUInt32Array("ArrayDimensions", ArrayDimensions);
			encoder.WriteUInt32("MaxStringLength", MaxStringLength);
			encoder.WriteGuid("DataSetFieldId", DataSetFieldId);
			encoder.WriteEncodeableArray("Properties", Properties.ToArray(), typeof(KeyValuePair));

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			Name = decoder.ReadString("Name");
			Description = decoder.ReadLocalizedText("Description");
			// The raw 16-bit value is cast back without a check, so bits that match no named flag
			// are kept.
			FieldFlags = (DataSetFieldFlags)decoder.ReadUInt16("FieldFlags");
			BuiltInType = decoder.ReadByte("BuiltInType");
			DataType = decoder.ReadNodeId("DataType");
			ValueRank = decoder.ReadInt32("ValueRank");
			ArrayDimensions = decoder.ReadUInt32Array("ArrayDimensions");
			MaxStringLength = decoder.ReadUInt32("MaxStringLength");
			DataSetFieldId = decoder.ReadGuid("DataSetFieldId");
			// The decoded array is converted to the collection type, and the setter then replaces
			// a null result with an empty collection.
			Properties = (KeyValuePairCollection)(KeyValuePair[])decoder.ReadEncodeableArray("Properties", typeof(KeyValuePair));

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

			// The as cast yields null for a null argument and for an object of another type, so
			// both compare unequal. An instance of a derived type passes the cast and is compared
			// on these fields alone.
			FieldMetaData value = encodeable as FieldMetaData;

			if (value == null)
			{
				return false;
			}

			// Fields are compared in declaration order, and the first mismatch ends the check.
			if (!TypeUtils.IsEqual(m_name, value.m_name)) return false;
			if (!TypeUtils.IsEqual(m_description, value.m_description)) return false;
			if (!TypeUtils.IsEqual(m_fieldFlags, value.m_fieldFlags)) return false;
			if (!TypeUtils.IsEqual(m_builtInType, value.m_builtInType)) return false;
			if (!TypeUtils.IsEqual(m_dataType, value.m_dataType)) return false;
			if (!TypeUtils.IsEqual(m_valueRank, value.m_valueRank)) return false;
			if (!TypeUtils.IsEqual(m_arrayDimensions, value.m_arrayDimensions)) return false;
			if (!TypeUtils.IsEqual(m_maxStringLength, value.m_maxStringLength)) return false;
			if (!TypeUtils.IsEqual(m_dataSetFieldId, value.m_dataSetFieldId)) return false;
			if (!TypeUtils.IsEqual(m_properties, value.m_properties)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			// MemberwiseClone creates an object of the runtime type with every field copied by
			// reference. Each field is then replaced by its own copy, so the clone does not share
			// collections or objects with the source.
			FieldMetaData clone = (FieldMetaData)this.MemberwiseClone();

			clone.m_name = (string)TypeUtils.Clone(m_name);
			clone.m_description = (LocalizedText)TypeUtils.Clone(m_description);
			clone.m_fieldFlags = (DataSetFieldFlags)TypeUtils.Clone(m_fieldFlags);
			clone.m_builtInType = (byte)TypeUtils.Clone(m_builtInType);
			clone.m_dataType = (NodeId)TypeUtils.Clone(m_dataType);
			clone.m_valueRank = (int)TypeUtils.Clone(m_valueRank);
			clone.m_arrayDimensions = (UInt32Collection)TypeUtils.Clone(m_arrayDimensions);
			clone.m_maxStringLength = (uint)TypeUtils.Clone(m_maxStringLength);
			clone.m_dataSetFieldId = (Uuid)TypeUtils.Clone(m_dataSetFieldId);
			clone.m_properties = (KeyValuePairCollection)TypeUtils.Clone(m_properties);

			return clone;
		}
		#endregion

		#region Private Fields
		private string m_name;
		private LocalizedText m_description;
		private DataSetFieldFlags m_fieldFlags;
		private byte m_builtInType;
		private NodeId m_dataType;
		private int m_valueRank;
		private UInt32Collection m_arrayDimensions;
		private uint m_maxStringLength;
		private Uuid m_dataSetFieldId;
		private KeyValuePairCollection m_properties;
		#endregion
	}
	#endregion
}
