using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    #region VariableNode Class
    /// <summary>
    /// A variable node in the address space.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class VariableNode : InstanceNode
    {
        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public VariableNode()
        {
            Initialize();
        }

        /// <summary>
        /// The serializer builds the object without running a constructor, so this callback applies
        /// the same defaults before any member is read. Any optional member missing from the input
        /// keeps the default set here.
        /// </summary>
        [OnDeserializing]
        private void Initialize(StreamingContext context)
        {
            Initialize();
        }

        /// <summary>
        /// Both construction paths go through here. NodeClass is therefore Variable, and
        /// ArrayDimensions is an empty collection rather than null, however the node was made.
        /// StatusCode and Timestamp are not set here.
        /// </summary>
        private void Initialize()
        {
            NodeClass = NodeClass.Variable;
            m_value = Variant.Null;
            m_dataType = null;
            m_valueRank = ValueRanks.Scalar;
            m_arrayDimensions = new UInt32Collection();
            m_accessLevel = 0;
            m_userAccessLevel = 0;
            m_minimumSamplingInterval = 0;
            m_historizing = false;
            m_accessLevelEx = 0;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The value of the variable.
        /// </summary>
        [DataMember(Name = "Value", IsRequired = false, Order = 1)]
        public Variant Value
        {
            get { return m_value; }
            set { m_value = value; }
        }

        /// <summary>
        /// The data type of the value.
        /// </summary>
        [DataMember(Name = "DataType", IsRequired = false, Order = 2)]
        public NodeId DataType
        {
            get { return m_dataType; }
            set { m_dataType = value; }
        }

        /// <summary>
        /// The value rank of the value.
        /// </summary>
        [DataMember(Name = "ValueRank", IsRequired = false, Order = 3)]
        public int ValueRank
        {
            get { return m_valueRank; }
            set { m_valueRank = value; }
        }

        /// <summary>
        /// The length of each dimension of an array value.
        /// </summary>
        [DataMember(Name = "ArrayDimensions", IsRequired = false, Order = 4)]
        public UInt32Collection ArrayDimensions
        {
            get { return m_arrayDimensions; }
            // Null is replaced by an empty collection, so this setter never stores null. A
            // non-null collection is stored by reference, so later changes the caller makes to it
            // show up in this node.
            set { m_arrayDimensions = value ?? new UInt32Collection(); }
        }

        /// <summary>
        /// How the value may be accessed.
        /// </summary>
        [DataMember(Name = "AccessLevel", IsRequired = false, Order = 5)]
        public byte AccessLevel
        {
            get { return m_accessLevel; }
            set { m_accessLevel = value; }
        }

        /// <summary>
        /// How the current user may access the value.
        /// </summary>
        [DataMember(Name = "UserAccessLevel", IsRequired = false, Order = 6)]
        public byte UserAccessLevel
        {
            get { return m_userAccessLevel; }
            set { m_userAccessLevel = value; }
        }

        /// <summary>
        /// The fastest rate the value can be sampled at.
        /// </summary>
        [DataMember(Name = "MinimumSamplingInterval", IsRequired = false, Order = 7)]
        public double MinimumSamplingInterval
        {
            get { return m_minimumSamplingInterval; }
            set { m_minimumSamplingInterval = value; }
        }

        /// <summary>
        /// Whether the history of the value is being recorded.
        /// </summary>
        [DataMember(Name = "Historizing", IsRequired = false, Order = 8)]
        public bool Historizing
        {
            get { return m_historizing; }
            set { m_historizing = value; }
        }

        /// <summary>
        /// The extended access level of the value.
        /// </summary>
        [DataMember(Name = "AccessLevelEx", IsRequired = false, Order = 9)]
        public uint AccessLevelEx
        {
            get { return m_accessLevelEx; }
            set { m_accessLevelEx = value; }
        }

        /// <summary cref="IEncodeable.TypeId" />
        public override ExpandedNodeId TypeId => DataTypeIds.VariableNode;

        /// <summary cref="IEncodeable.BinaryEncodingId" />
        public override ExpandedNodeId BinaryEncodingId => ObjectIds.VariableNode_Encoding_DefaultBinary;

        /// <summary cref="IEncodeable.XmlEncodingId" />
        public override ExpandedNodeId XmlEncodingId => ObjectIds.VariableNode_Encoding_DefaultXml;

        /// <summary>
        /// The status code of the stored value (not an attribute of its own; not encoded).
        /// </summary>
        public StatusCode StatusCode { get; set; }

        /// <summary>
        /// The source timestamp of the stored value; DateTime.MinValue when not set (not encoded).
        /// </summary>
        public DateTime Timestamp { get; set; }
        #endregion

        #region IEncodeable Members
        /// <summary cref="IEncodeable.Encode" />
        public override void Encode(IEncoder encoder)
        {
            // Base fields go first, then these in the same order Decode reads them. Binary form
            // carries no field names, so reordering or adding a field in only one of the two
            // methods misreads everything after it. StatusCode and Timestamp are not written and
            // do not survive a round trip.
            base.Encode(encoder);

            // The field names below belong to this namespace. PopNamespace at the end restores the
            // caller's namespace, so the two calls must stay paired when fields are added.
            encoder.PushNamespace(Namespaces.OpcUaXsd);

            encoder.WriteVariant("Value", Value);
            encoder.WriteNodeId("DataType", DataType);
            encoder.WriteInt32("ValueRank", ValueRank);
            encoder.WriteUInt32Array("ArrayDimensions", ArrayDimensions);
            encoder.WriteByte("AccessLevel", AccessLevel);
            encoder.WriteByte("UserAccessLevel", UserAccessLevel);
            encoder.WriteDouble("MinimumSamplingInterval", MinimumSamplingInterval);
            encoder.WriteBoolean("Historizing", Historizing);
            encoder.WriteUInt32("AccessLevelEx", AccessLevelEx);

            encoder.PopNamespace();
        }

        /// <summary cref="IEncodeable.Decode" />
        public override void Decode(IDecoder decoder)
        {
            // Must mirror Encode field for field, base first.
            base.Decode(decoder);

            decoder.PushNamespace(Namespaces.OpcUaXsd);

            Value = decoder.ReadVariant("Value");
            DataType = decoder.ReadNodeId("DataType");
            ValueRank = decoder.ReadInt32("ValueRank");
            // If the decoder gives back a null array, the setter still leaves an empty collection.
            ArrayDimensions = decoder.ReadUInt32Array("ArrayDimensions");
            AccessLevel = decoder.ReadByte("AccessLevel");
            UserAccessLevel = decoder.ReadByte("UserAccessLevel");
            MinimumSamplingInterval = decoder.ReadDouble("MinimumSamplingInterval");
            Historizing = decoder.ReadBoolean("Historizing");
            AccessLevelEx = decoder.ReadUInt32("AccessLevelEx");

            decoder.PopNamespace();
        }

        /// <summary cref="IEncodeable.IsEqual" />
        public override bool IsEqual(IEncodeable encodeable)
        {
            // The same instance is equal without comparing any field.
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            VariableNode value = encodeable as VariableNode;

            // Null or anything that is not a VariableNode is unequal. Base fields are compared
            // before the ones below.
            if (value == null || !base.IsEqual(encodeable))
            {
                return false;
            }

            // StatusCode and Timestamp are not compared, so two nodes that differ only in those
            // still count as equal.
            if (!TypeUtils.IsEqual(m_value, value.m_value)) return false;
            if (!TypeUtils.IsEqual(m_dataType, value.m_dataType)) return false;
            if (!TypeUtils.IsEqual(m_valueRank, value.m_valueRank)) return false;
            if (!TypeUtils.IsEqual(m_arrayDimensions, value.m_arrayDimensions)) return false;
            if (!TypeUtils.IsEqual(m_accessLevel, value.m_accessLevel)) return false;
            if (!TypeUtils.IsEqual(m_userAccessLevel, value.m_userAccessLevel)) return false;
            if (!TypeUtils.IsEqual(m_minimumSamplingInterval, value.m_minimumSamplingInterval)) return false;
            if (!TypeUtils.IsEqual(m_historizing, value.m_historizing)) return false;
            if (!TypeUtils.IsEqual(m_accessLevelEx, value.m_accessLevelEx)) return false;

            return true;
        }

        /// <summary cref="ICloneable.Clone" />
        public override object Clone()
        {
            // Only the three reference-typed fields are re-assigned from TypeUtils.Clone.
            // ValueRank, the access levels, the interval and Historizing rely on what base.Clone
            // produced.
            VariableNode clone = (VariableNode)base.Clone();

            clone.m_value = (Variant)TypeUtils.Clone(m_value);
            clone.m_dataType = (NodeId)TypeUtils.Clone(m_dataType);
            clone.m_arrayDimensions = (UInt32Collection)TypeUtils.Clone(m_arrayDimensions);

            return clone;
        }
        #endregion

        #region Attribute Access
        /// <summary>
        /// Returns true if the node has the attribute.
        /// </summary>
        public override bool HasAttribute(uint attributeId)
        {
            // These ids are answered here without asking the base class; any other id is left to
            // it.
            switch (attributeId)
            {
                case Attributes.Value:
                case Attributes.DataType:
                case Attributes.ValueRank:
                case Attributes.ArrayDimensions:
                case Attributes.AccessLevel:
                case Attributes.UserAccessLevel:
                case Attributes.MinimumSamplingInterval:
                case Attributes.Historizing:
                case Attributes.AccessLevelEx:
                    return true;
            }

            return base.HasAttribute(attributeId);
        }

        /// <summary>
        /// Reads an attribute of the node.
        /// </summary>
        public override StatusCode Read(IList<string> locales, uint attributeId, RequestEncoding messageEncoding, out Variant value)
        {
            // An out parameter must be assigned on every path; base.Read assigns it again for ids
            // not listed.
            value = Variant.Null;

            switch (attributeId)
            {
                // The stored Variant is returned as it is. The other attributes are wrapped with
                // an explicit TypeInfo, so the declared type travels with the value instead of
                // being inferred.
                case Attributes.Value: { value = Value; break; }
                case Attributes.DataType: { value = new Variant(DataType, TypeInfo.Scalars.NodeId); break; }
                case Attributes.ValueRank: { value = new Variant(ValueRank, TypeInfo.Scalars.Int32); break; }
                case Attributes.ArrayDimensions: { value = new Variant((ArrayDimensions != null) ? ArrayDimensions.ToArray() : null, TypeInfo.Arrays.UInt32); break; }
                case Attributes.AccessLevel: { value = new Variant(AccessLevel, TypeInfo.Scalars.Byte); break; }
                case Attributes.UserAccessLevel: { value = new Variant(UserAccessLevel, TypeInfo.Scalars.Byte); break; }
                case Attributes.MinimumSamplingInterval: { value = new Variant(MinimumSamplingInterval, TypeInfo.Scalars.Double); break; }
                case Attributes.Historizing: { value = new Variant(Historizing, TypeInfo.Scalars.Boolean); break; }
                case Attributes.AccessLevelEx: { value = new Variant(AccessLevelEx, TypeInfo.Scalars.UInt32); break; }
                // Unlisted ids return whatever status the base gives; every listed id returns
                // Good.
                default: { return base.Read(locales, attributeId, messageEncoding, out value); }
            }

            return StatusCodes.Good;
        }

        /// <summary>
        /// Writes an attribute of the node; a value of the wrong type is refused with
        /// BadTypeMismatch.
        /// </summary>
        public override StatusCode Write(uint attributeId, object value)
        {
            // Type checks need the exact boxed type. AccessLevel given a boxed int 3 returns
            // BadTypeMismatch even though 3 fits in a byte, and ValueRank refuses a boxed long.
            // Null is refused for every attribute except Value, DataType and ArrayDimensions.
            switch (attributeId)
            {
                case Attributes.Value:
                {
                    // Value has no type check. Anything not already a Variant, null included, is
                    // wrapped with no TypeInfo, so this case never returns BadTypeMismatch.
                    Value = (value is Variant variant) ? variant : new Variant(value, (TypeInfo)null);
                    break;
                }

                case Attributes.DataType:
                {
                    // Null passes the check and clears DataType.
                    if (value != null && !(value is NodeId)) return StatusCodes.BadTypeMismatch;
                    DataType = (NodeId)value;
                    break;
                }

                case Attributes.ValueRank:
                {
                    if (!(value is int)) return StatusCodes.BadTypeMismatch;
                    ValueRank = (int)value;
                    break;
                }

                case Attributes.ArrayDimensions:
                {
                    // A uint[] is wrapped in a new collection, a UInt32Collection is stored by
                    // reference, and null ends up as an empty collection through the setter.
                    if (value is uint[] dimensions) { ArrayDimensions = new UInt32Collection(dimensions); }
                    else if (value is UInt32Collection collection) { ArrayDimensions = collection; }
                    else if (value == null) { ArrayDimensions = null; }
                    else { return StatusCodes.BadTypeMismatch; }
                    break;
                }

                case Attributes.AccessLevel:
                {
                    if (!(value is byte)) return StatusCodes.BadTypeMismatch;
                    AccessLevel = (byte)value;
                    break;
                }

                case Attributes.UserAccessLevel:
                {
                    if (!(value is byte)) return StatusCodes.BadTypeMismatch;
                    UserAccessLevel = (byte)value;
                    break;
                }

                case Attributes.MinimumSamplingInterval:
                {
                    if (!(value is double)) return StatusCodes.BadTypeMismatch;
                    MinimumSamplingInterval = (double)value;
                    break;
                }

                case Attributes.Historizing:
                {
                    if (!(value is bool)) return StatusCodes.BadTypeMismatch;
                    Historizing = (bool)value;
                    break;
                }

                case Attributes.AccessLevelEx:
                {
                    if (!(value is uint)) return StatusCodes.BadTypeMismatch;
                    AccessLevelEx = (uint)value;
                    break;
                }

            }

            // An id handled above still reaches base.Write, and the status it returns is what the
            // caller gets. A mismatch returns before this call, and the field keeps its old value.
            return base.Write(attributeId, value);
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
        private uint m_accessLevelEx;
        #endregion
    }
    #endregion
}
