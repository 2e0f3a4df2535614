/*
 * Extends NodeAttributes with five fields: a value, a data type, a value rank, array dimensions
 * and an abstract flag. Encode, Decode, IsEqual and Clone each handle the inherited part first and
 * then this type's fields. ArrayDimensions is never null, because Initialize creates an empty
 * collection and the setter turns null into an empty one. Code that writes or iterates it can
 * therefore skip null checks.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region VariableTypeAttributes Class
	/// <summary>
	/// The VariableTypeAttributes structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class VariableTypeAttributes : NodeAttributes
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public VariableTypeAttributes()
		{
			// Uses the same defaults as the deserialization hook below.
			Initialize();
		}

		/// <summary>
		/// Called by the .NET framework during deserialization.
		/// </summary>
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			// Runs before DataContractSerializer fills in members, because that serializer does
			// not call the constructor.
			Initialize();
		}

		/// <summary>
		/// Sets private members to default values.
		/// </summary>
		private void Initialize()
		{
			// Value defaults to Variant.Null rather than a null reference, while DataType is left
			// null.
			m_value = Variant.Null;
			m_dataType = null;
			m_valueRank = (int)0;
			// Starting with an empty collection matches the non-null rule that the ArrayDimensions
			// setter enforces.
			m_arrayDimensions = new UInt32Collection();
			m_isAbstract = false;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The Value.
		/// </summary>
		[DataMember(Name = "Value", IsRequired = false, Order = 1)]
		public Variant Value
		{
			get { return m_value; }
			set { m_value = value; }
		}

		/// <summary>
		/// The DataType.
		/// </summary>
		[DataMember(Name = "DataType", IsRequired = false, Order = 2)]
		public NodeId DataType
		{
			get { return m_dataType; }
			set { m_dataType = value; }
		}

		/// <summary>
		/// The ValueRank.
		/// </summary>
		[DataMember(Name = "ValueRank", IsRequired = false, Order = 3)]
		public int ValueRank
		{
			get { return m_valueRank; }
			set { m_valueRank = value; }
		}

		/// <summary>
		/// The ArrayDimensions.
		/// </summary>
		[DataMember(Name = "ArrayDimensions", IsRequired = false, Order = 4)]
		public UInt32Collection ArrayDimensions
		{
			get { return m_arrayDimensions; }

			set
			{
				m_arrayDimensions = value;

				// Assigning null, for example from a decoder that returns no array, leaves an
				// empty collection with Count 0. The getter therefore never returns null.
				if (value == null)
				{
					m_arrayDimensions = new UInt32Collection();
				}
			}
		}

		/// <summary>
		/// The IsAbstract.
		/// </summary>
		[DataMember(Name = "IsAbstract", IsRequired = false, Order = 5)]
		public bool IsAbstract
		{
			get { return m_isAbstract; }
			set { m_isAbstract = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for VariableTypeAttributes.
		/// </summary>
		public override ExpandedNodeId TypeId { get { return DataTypeIds.VariableTypeAttributes; } }

		/// <summary>
		/// The BinaryEncodingId for VariableTypeAttributes.
		/// </summary>
		public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.VariableTypeAttributes_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for VariableTypeAttributes.
		/// </summary>
		public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.VariableTypeAttributes_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			// The inherited fields are written before this type's fields, and Decode calls
			// base.Decode first for the same reason. The two sequences must stay aligned.
			base.Encode(encoder);

			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			// The field order here, Value, DataType, ValueRank, ArrayDimensions and IsAbstract,
			// must match the reads in Decode.
			encoder.WriteVariant("Value", Value);
			encoder.WriteNodeId("DataType", DataType);
			encoder.WriteInt32("ValueRank", ValueRank);
			encoder.WriteUInt32Array("ArrayDimensions", ArrayDimensions);
			encoder.WriteBoolean("IsAbstract", IsAbstract);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			Value = decoder.ReadVariant("Value");
			DataType = decoder.ReadNodeId("DataType");
			ValueRank = decoder.ReadInt32("ValueRank");
			// This goes through the property setter, so a null result from the decoder becomes an
			// empty collection.
			ArrayDimensions = decoder.ReadUInt32Array("ArrayDimensions");
			IsAbstract = decoder.ReadBoolean("IsAbstract");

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

			VariableTypeAttributes value = encodeable as VariableTypeAttributes;

			if (value == null)
			{
				return false;
			}

			// The base comparison runs only after the type check. Two objects are equal only when
			// both the inherited fields and these five fields match.
			if (!base.IsEqual(encodeable))
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_value, value.m_value)) return false;
			if (!TypeUtils.IsEqual(m_dataType, value.m_dataType)) return false;
			if (!TypeUtils.IsEqual(m_valueRank, value.m_valueRank)) return false;
			if (!TypeUtils.IsEqual(m_arrayDimensions, value.m_arrayDimensions)) return false;
			if (!TypeUtils.IsEqual(m_isAbstract, value.m_isAbstract)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			// The cast succeeds only if base.Clone returns an object of this runtime type. The
			// five fields are then replaced on that copy.
			VariableTypeAttributes clone = (VariableTypeAttributes)base.Clone();

			clone.m_value = (Variant)TypeUtils.Clone(m_value);
			clone.m_dataType = (NodeId)TypeUtils.Clone(m_dataType);
			clone.m_valueRank = (int)TypeUtils.Clone(m_valueRank);
			clone.m_arrayDimensions = (UInt32Collection)TypeUtils.Clone(m_arrayDimensions);
			clone.m_isAbstract = (bool)TypeUtils.Clone(m_isAbstract);

			return clone;
		}
		#endregion

		#region Private Fields
		/// <summary>
		/// Backing fields for the properties above. Only m_arrayDimensions carries a non-null rule.
		/// </summary>
		private Variant m_value;
		private NodeId m_dataType;
		private int m_valueRank;
		private UInt32Collection m_arrayDimensions;
		private bool m_isAbstract;
		#endregion
	}
	#endregion
}
