using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region PublishedVariableDataType Class
	/// <summary>
	/// The PublishedVariableDataType structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class PublishedVariableDataType : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public PublishedVariableDataType()
		{
			// The constructor and the deserialization hook share one Initialize, so both paths
			// start from the same defaults.
			Initialize();
		}

		/// <summary>
		/// Called by the .NET framework during deserialization.
		/// </summary>
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			// DataContractSerializer does not run constructors, so this hook supplies the
			// defaults. Without it, MetaDataProperties would start null and every other field
			// would keep its type's zero value.
			Initialize();
		}

		/// <summary>
		/// Sets private members to default values.
		/// </summary>
		private void Initialize()
		{
			m_publishedVariable = null;
			m_attributeId = (uint)0;
			m_samplingIntervalHint = (double)0;
			m_deadbandType = (uint)0;
			m_deadbandValue = (double)0;
			m_indexRange = null;
			m_substituteValue = Variant.Null;
			// The collection starts empty, not null. The MetaDataProperties setter keeps it that
			// way, so the getter never returns null.
			m_metaDataProperties = new QualifiedNameCollection();
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The PublishedVariable.
		/// </summary>
		[DataMember(Name = "PublishedVariable", IsRequired = false, Order = 1)]
		public NodeId PublishedVariable
		{
			get { return m_publishedVariable; }
			set { m_publishedVariable = value; }
		}

		/// <summary>
		/// The AttributeId.
		/// </summary>
		[DataMember(Name = "AttributeId", IsRequired = false, Order = 2)]
		public uint AttributeId
		{
			get { return m_attributeId; }
			set { m_attributeId = value; }
		}

		/// <summary>
		/// The SamplingIntervalHint.
		/// </summary>
		[DataMember(Name = "SamplingIntervalHint", IsRequired = false, Order = 3)]
		public double SamplingIntervalHint
		{
			get { return m_samplingIntervalHint; }
			set { m_samplingIntervalHint = value; }
		}

		/// <summary>
		/// The DeadbandType.
		/// </summary>
		[DataMember(Name = "DeadbandType", IsRequired = false, Order = 4)]
		public uint DeadbandType
		{
			get { return m_deadbandType; }
			set { m_deadbandType = value; }
		}

		/// <summary>
		/// The DeadbandValue.
		/// </summary>
		[DataMember(Name = "DeadbandValue", IsRequired = false, Order = 5)]
		public double DeadbandValue
		{
			get { return m_deadbandValue; }
			set { m_deadbandValue = value; }
		}

		/// <summary>
		/// The IndexRange.
		/// </summary>
		[DataMember(Name = "IndexRange", IsRequired = false, Order = 6)]
		public string IndexRange
		{
			get { return m_indexRange; }
			set { m_indexRange = value; }
		}

		/// <summary>
		/// The SubstituteValue.
		/// </summary>
		[DataMember(Name = "SubstituteValue", IsRequired = false, Order = 7)]
		public Variant SubstituteValue
		{
			get { return m_substituteValue; }
			set { m_substituteValue = value; }
		}

		/// <summary>
		/// The MetaDataProperties.
		/// </summary>
		[DataMember(Name = "MetaDataProperties", IsRequired = false, Order = 8)]
		public QualifiedNameCollection MetaDataProperties
		{
			get { return m_metaDataProperties; }

			set
			{
				m_metaDataProperties = value;

				// A null assignment, including a null array coming back from Decode, is replaced
				// by an empty collection.
				if (value == null)
				{
					m_metaDataProperties = new QualifiedNameCollection();
				}
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for PublishedVariableDataType.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.PublishedVariableDataType; } }

		/// <summary>
		/// The BinaryEncodingId for PublishedVariableDataType.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.PublishedVariableDataType_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for PublishedVariableDataType.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.PublishedVariableDataType_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			// Every field below is written under this namespace. The PopNamespace at the end must
			// stay paired with this push.
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			// The write order follows DataMember Order 1 to 8 and must stay identical to the read
			// order in Decode. A binary stream carries values by position, not by name.
			encoder.WriteNodeId("PublishedVariable", PublishedVariable);
			encoder.WriteUInt32("AttributeId", AttributeId);
			encoder.WriteDouble("SamplingIntervalHint", SamplingIntervalHint);
			encoder.WriteUInt32("DeadbandType", DeadbandType);
			encoder.WriteDouble("DeadbandValue", DeadbandValue);
			encoder.WriteString("IndexRange", IndexRange);
			encoder.WriteVariant("SubstituteValue", SubstituteValue);
			encoder.WriteQualifiedNameArray("MetaDataProperties", MetaDataProperties);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			// Reads mirror Encode field for field. Reordering either side shifts every later
			// field.
			PublishedVariable = decoder.ReadNodeId("PublishedVariable");
			AttributeId = decoder.ReadUInt32("AttributeId");
			SamplingIntervalHint = decoder.ReadDouble("SamplingIntervalHint");
			DeadbandType = decoder.ReadUInt32("DeadbandType");
			DeadbandValue = decoder.ReadDouble("DeadbandValue");
			IndexRange = decoder.ReadString("IndexRange");
			SubstituteValue = decoder.ReadVariant("SubstituteValue");
			// This is assigned through the setter, so a null array from the decoder becomes an
			// empty collection.
			MetaDataProperties = decoder.ReadQualifiedNameArray("MetaDataProperties");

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

			// The as-cast makes a null argument or an unrelated type compare unequal. A subclass
			// instance still passes and is compared on these fields only.
			PublishedVariableDataType value = encodeable as PublishedVariableDataType;

			if (value == null)
			{
				return false;
			}

			// Comparison stops at the first field that differs.
			if (!TypeUtils.IsEqual(m_publishedVariable, value.m_publishedVariable)) return false;
			if (!TypeUtils.IsEqual(m_attributeId, value.m_attributeId)) return false;
			if (!TypeUtils.IsEqual(m_samplingIntervalHint, value.m_samplingIntervalHint)) return false;
			if (!TypeUtils.IsEqual(m_deadbandType, value.m_deadbandType)) return false;
			if (!TypeUtils.IsEqual(m_deadbandValue, value.m_deadbandValue)) return false;
			if (!TypeUtils.IsEqual(m_indexRange, value.m_indexRange)) return false;
			if (!TypeUtils.IsEqual(m_substituteValue, value.m_substituteValue)) return false;
			if (!TypeUtils.IsEqual(m_metaDataProperties, value.m_metaDataProperties)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			// MemberwiseClone copies every field first, and each one is then replaced by its own
			// clone. A field added later must also be cloned here, or the copy will share that
			// reference with the original.
			PublishedVariableDataType clone = (PublishedVariableDataType)this.MemberwiseClone();

			clone.m_publishedVariable = (NodeId)TypeUtils.Clone(m_publishedVariable);
			clone.m_attributeId = (uint)TypeUtils.Clone(m_attributeId);
			clone.m_samplingIntervalHint = (double)TypeUtils.Clone(m_samplingIntervalHint);
			clone.m_deadbandType = (uint)TypeUtils.Clone(m_deadbandType);
			clone.m_deadbandValue = (double)TypeUtils.Clone(m_deadbandValue);
			clone.m_indexRange = (string)TypeUtils.Clone(m_indexRange);
			clone.m_substituteValue = (Variant)TypeUtils.Clone(m_substituteValue);
			clone.m_metaDataProperties = (QualifiedNameCollection)TypeUtils.Clone(m_metaDataProperties);

			return clone;
		}
		#endregion

		#region Private Fields
		private NodeId m_publishedVariable;
		private uint m_attributeId;
		private double m_samplingIntervalHint;
		private uint m_deadbandType;
		private double m_deadbandValue;
		private string m_indexRange;
		private Variant m_substituteValue;
		private QualifiedNameCollection m_metaDataProperties;
		#endregion
	}
	#endregion
}
