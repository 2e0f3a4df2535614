using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region VariableAttributes Class
	/// <summary>
	/// The VariableAttributes structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class VariableAttributes : NodeAttributes
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public VariableAttributes()
		{
			// Fields get their defaults before any caller or serializer assigns to them.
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
			m_value = Variant.Null;
			m_dataType = null;
			m_valueRank = (int)0;
			// This starts as an empty collection, not null. The setter keeps it non-null too.
			m_arrayDimensions = new UInt32Collection();
			m_accessLevel = (byte)0;
			m_userAccessLevel = (byte)0;
			m_minimumSamplingInterval = (double)0;
			m_historizing = false;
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

			// A null assignment becomes an empty collection, so the getter never returns null and
			// Encode writes an empty array.
			set
			{
				m_arrayDimensions = value;

				if (value == null)
				{
					m_arrayDimensions = new UInt32Collection();
				}
			}
		}

		/// <summary>
		/// The AccessLevel.
		/// </summary>
		[DataMember(Name = "AccessLevel", IsRequired = false, Order = 5)]
		public byte AccessLevel
		{
			get { return m_accessLevel; }
			set { m_accessLevel = value; }
		}

		/// <summary>
		/// The UserAccessLevel.
		/// </summary>
		[DataMember(Name = "UserAccessLevel", IsRequired = false, Order = 6)]
		public byte UserAccessLevel
		{
			get { return m_userAccessLevel; }
			set { m_userAccessLevel = value; }
		}

		/// <summary>
		/// The MinimumSamplingInterval.
		/// </summary>
		[DataMember(Name = "MinimumSamplingInterval", IsRequired = false, Order = 7)]
		public double MinimumSamplingInterval
		{
			get { return m_minimumSamplingInterval; }
			set { m_minimumSamplingInterval = value; }
		}

		/// <summary>
		/// The Historizing.
		/// </summary>
		[DataMember(Name = "Historizing", IsRequired = false, Order = 8)]
		public bool Historizing
		{
			get { return m_historizing; }
			set { m_historizing = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for VariableAttributes.
		/// </summary>
		public override ExpandedNodeId TypeId { get { return DataTypeIds.VariableAttributes; } }

		/// <summary>
		/// The BinaryEncodingId for VariableAttributes.
		/// </summary>
		public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.VariableAttributes_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for VariableAttributes.
		/// </summary>
		public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.VariableAttributes_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			// Base fields come first. Decode reads in the same order, and both must stay in step
			// because the binary form has no field names to resync on.
			base.Encode(encoder);

			// Every PushNamespace needs its PopNamespace, or the fields encoded after this type
			// would get the wrong namespace.
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteVariant("Value", Value);
			encoder.WriteNodeId("DataType", DataType);
			encoder.WriteInt32("ValueRank", ValueRank);
			encoder.WriteUInt32Array("ArrayDimensions", ArrayDimensions);
			encoder.WriteByte("AccessLevel", AccessLevel);
			encoder.WriteByte("UserAccessLevel", UserAccessLevel);
			encoder.WriteDouble("MinimumSamplingInterval", MinimumSamplingInterval);
			encoder.WriteBoolean("Historizing", Historizing);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			// Values go through the property setters, so a null ArrayDimensions read here becomes
			// an empty collection.
			Value = decoder.ReadVariant("Value");
			DataType = decoder.ReadNodeId("DataType");
			ValueRank = decoder.ReadInt32("ValueRank");
			ArrayDimensions = decoder.ReadUInt32Array("ArrayDimensions");
			AccessLevel = decoder.ReadByte("AccessLevel");
			UserAccessLevel = decoder.ReadByte("UserAccessLevel");
			MinimumSamplingInterval = decoder.ReadDouble("MinimumSamplingInterval");
			Historizing = decoder.ReadBoolean("Historizing");

			decoder.PopNamespace();
		}

		/// <summary>
		/// Checks if the object is equal to the specified encodeable.
		/// </summary>
		public override bool IsEqual(IEncodeable encodeable)
		{
			// The type test comes before base.IsEqual, so a base instance with equal base fields
			// is still unequal to this type.
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			VariableAttributes value = encodeable as VariableAttributes;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable))
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_value, value.m_value)) return false;
			if (!TypeUtils.IsEqual(m_dataType, value.m_dataType)) return false;
			if (!TypeUtils.IsEqual(m_valueRank, value.m_valueRank)) return false;
			if (!TypeUtils.IsEqual(m_arrayDimensions, value.m_arrayDimensions)) return false;
			if (!TypeUtils.IsEqual(m_accessLevel, value.m_accessLevel)) return false;
			if (!TypeUtils.IsEqual(m_userAccessLevel, value.m_userAccessLevel)) return false;
			if (!TypeUtils.IsEqual(m_minimumSamplingInterval, value.m_minimumSamplingInterval)) return false;
			if (!TypeUtils.IsEqual(m_historizing, value.m_historizing)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			// The base clone is cast to this type, so base.Clone must return a VariableAttributes
			// for any VariableAttributes instance.
			VariableAttributes clone = (VariableAttributes)base.Clone();

			// Each field is copied through TypeUtils.Clone so the clone does not share the Value
			// or ArrayDimensions instance with this object.
			clone.m_value = (Variant)TypeUtils.Clone(m_value);
			clone.m_dataType = (NodeId)TypeUtils.Clone(m_dataType);
			clone.m_valueRank = (int)TypeUtils.Clone(m_valueRank);
			clone.m_arrayDimensions = (UInt32Collection)TypeUtils.Clone(m_arrayDimensions);
			clone.m_accessLevel = (byte)TypeUtils.Clone(m_accessLevel);
			clone.m_userAccessLevel = (byte)TypeUtils.Clone(m_userAccessLevel);
			clone.m_minimumSamplingInterval = (double)TypeUtils.Clone(m_minimumSamplingInterval);
			clone.m_historizing = (bool)TypeUtils.Clone(m_historizing);

			return clone;
		}
		#endregion

		#region Private Fields
		private Variant m_value;
		private NodeId m_dataType;
		private int m_valueRank;
		private UInt32Collection m_arrayDimensions;
		private byte m_accessLevel;
		private byte m_userAccessLevel;
		private double m_minimumSamplingInterval;
		private bool m_historizing;
		#endregion
	}
	#endregion
}
