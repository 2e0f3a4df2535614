using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region FieldTargetDataType Class
	/// <summary>
	/// The FieldTargetDataType structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class FieldTargetDataType : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public FieldTargetDataType()
		{
			Initialize();
		}

		/// <summary>
		/// Called by the .NET framework during deserialization.
		/// </summary>
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			// Data-contract deserialization skips constructors, so this resets every field first
			// and members missing from the input keep the defaults below.
			Initialize();
		}

		/// <summary>
		/// Sets private members to default values.
		/// </summary>
		private void Initialize()
		{
			m_dataSetFieldId = Uuid.Empty;
			m_receiverIndexRange = null;
			m_targetNodeId = null;
			m_attributeId = (uint)0;
			m_writeIndexRange = null;
			m_overrideValueHandling = (OverrideValueHandling)0;
			// OverrideValue starts as Variant.Null. The string and NodeId fields start null and
			// their setters do not guard against null, so Encode may be handed null for any of
			// them.
			m_overrideValue = Variant.Null;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The DataSetFieldId.
		/// </summary>
		[DataMember(Name = "DataSetFieldId", IsRequired = false, Order = 1)]
		public Uuid DataSetFieldId
		{
			get { return m_dataSetFieldId; }
			set { m_dataSetFieldId = value; }
		}

		/// <summary>
		/// The ReceiverIndexRange.
		/// </summary>
		[DataMember(Name = "ReceiverIndexRange", IsRequired = false, Order = 2)]
		public string ReceiverIndexRange
		{
			get { return m_receiverIndexRange; }
			set { m_receiverIndexRange = value; }
		}

		/// <summary>
		/// The TargetNodeId.
		/// </summary>
		[DataMember(Name = "TargetNodeId", IsRequired = false, Order = 3)]
		public NodeId TargetNodeId
		{
			get { return m_targetNodeId; }
			set { m_targetNodeId = value; }
		}

		/// <summary>
		/// The AttributeId.
		/// </summary>
		[DataMember(Name = "AttributeId", IsRequired = false, Order = 4)]
		public uint AttributeId
		{
			get { return m_attributeId; }
			set { m_attributeId = value; }
		}

		/// <summary>
		/// The WriteIndexRange.
		/// </summary>
		[DataMember(Name = "WriteIndexRange", IsRequired = false, Order = 5)]
		public string WriteIndexRange
		{
			get { return m_writeIndexRange; }
			set { m_writeIndexRange = value; }
		}

		/// <summary>
		/// The OverrideValueHandling.
		/// </summary>
		[DataMember(Name = "OverrideValueHandling", IsRequired = false, Order = 6)]
		public OverrideValueHandling OverrideValueHandling
		{
			get { return m_overrideValueHandling; }
			set { m_overrideValueHandling = value; }
		}

		/// <summary>
		/// The OverrideValue.
		/// </summary>
		[DataMember(Name = "OverrideValue", IsRequired = false, Order = 7)]
		public Variant OverrideValue
		{
			get { return m_overrideValue; }
			set { m_overrideValue = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for FieldTargetDataType.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.FieldTargetDataType; } }

		/// <summary>
		/// The BinaryEncodingId for FieldTargetDataType.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.FieldTargetDataType_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for FieldTargetDataType.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.FieldTargetDataType_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			// The write order must match the read order in Decode, which is also the DataMember
			// order from 1 to 7.
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteGuid("DataSetFieldId", DataSetFieldId);
			encoder.WriteString("ReceiverIndexRange", ReceiverIndexRange);
			encoder.WriteNodeId("TargetNodeId", TargetNodeId);
			encoder.WriteUInt32("AttributeId", AttributeId);
			encoder.WriteString("WriteIndexRange", WriteIndexRange);
			// OverrideValueHandling goes through WriteEnumerated, unlike the UInt16 flags in
			// FieldMetaData. Decode must use ReadEnumerated with the same enum type to stay in
			// step.
			encoder.WriteEnumerated("OverrideValueHandling", OverrideValueHandling);
			encoder.WriteVariant("OverrideValue", OverrideValue);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			DataSetFieldId = decoder.ReadGuid("DataSetFieldId");
			ReceiverIndexRange = decoder.ReadString("ReceiverIndexRange");
			TargetNodeId = decoder.ReadNodeId("TargetNodeId");
			AttributeId = decoder.ReadUInt32("AttributeId");
			WriteIndexRange = decoder.ReadString("WriteIndexRange");
			// The value from ReadEnumerated is cast to the enum here without any further range
			// check.
			OverrideValueHandling = (OverrideValueHandling)decoder.ReadEnumerated("OverrideValueHandling", typeof(OverrideValueHandling));
			OverrideValue = decoder.ReadVariant("OverrideValue");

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

			// A null argument or an object of another type fails the as cast and compares unequal.
			// A derived instance is compared only on the fields below.
			FieldTargetDataType value = encodeable as FieldTargetDataType;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_dataSetFieldId, value.m_dataSetFieldId)) return false;
			if (!TypeUtils.IsEqual(m_receiverIndexRange, value.m_receiverIndexRange)) return false;
			if (!TypeUtils.IsEqual(m_targetNodeId, value.m_targetNodeId)) return false;
			if (!TypeUtils.IsEqual(m_attributeId, value.m_attributeId)) return false;
			if (!TypeUtils.IsEqual(m_writeIndexRange, value.m_writeIndexRange)) return false;
			if (!TypeUtils.IsEqual(m_overrideValueHandling, value.m_overrideValueHandling)) return false;
			if (!TypeUtils.IsEqual(m_overrideValue, value.m_overrideValue)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			// The shallow copy is followed by per-field copies, so the clone's NodeId and Variant
			// are not the source's instances.
			FieldTargetDataType clone = (FieldTargetDataType)this.MemberwiseClone();

			clone.m_dataSetFieldId = (Uuid)TypeUtils.Clone(m_dataSetFieldId);
			clone.m_receiverIndexRange = (string)TypeUtils.Clone(m_receiverIndexRange);
			clone.m_targetNodeId = (NodeId)TypeUtils.Clone(m_targetNodeId);
			clone.m_attributeId = (uint)TypeUtils.Clone(m_attributeId);
			clone.m_writeIndexRange = (string)TypeUtils.Clone(m_writeIndexRange);
			clone.m_overrideValueHandling = (OverrideValueHandling)TypeUtils.Clone(m_overrideValueHandling);
			clone.m_overrideValue = (Variant)TypeUtils.Clone(m_overrideValue);

			return clone;
		}
		#endregion

		#region Private Fields
		private Uuid m_dataSetFieldId;
		private string m_receiverIndexRange;
		private NodeId m_targetNodeId;
		private uint m_attributeId;
		private string m_writeIndexRange;
		private OverrideValueHandling m_overrideValueHandling;
		private Variant m_overrideValue;
		#endregion
	}
	#endregion
}
