using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    #region VariableTypeNode Class
    /// <summary>
    /// A variable type node in the address space.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class VariableTypeNode : TypeNode
    {
        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public VariableTypeNode()
        {
            Initialize();
        }

        /// <summary>
        /// Deserialization skips the constructor, so this callback applies the defaults before
        /// members are read. Members missing from the input keep these values.
        /// </summary>
        [OnDeserializing]
        private void Initialize(StreamingContext context)
        {
            Initialize();
        }

        /// <summary>
        /// Both construction paths come here. NodeClass is therefore VariableType, IsAbstract
        /// starts false, and ArrayDimensions is an empty collection rather than null.
        /// </summary>
        private void Initialize()
        {
            NodeClass = NodeClass.VariableType;
            m_value = Variant.Null;
            m_dataType = null;
            m_valueRank = ValueRanks.Scalar;
            m_arrayDimensions = new UInt32Collection();
            m_isAbstract = false;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The default value of instances of the type.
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
            // Null is stored as an empty collection. A non-null collection is held by reference,
            // so later changes the caller makes to it change this node.
            set { m_arrayDimensions = value ?? new UInt32Collection(); }
        }

        /// <summary>
        /// Whether the type is abstract.
        /// </summary>
        [DataMember(Name = "IsAbstract", IsRequired = false, Order = 5)]
        public bool IsAbstract
        {
            get { return m_isAbstract; }
            set { m_isAbstract = value; }
        }

        /// <summary cref="IEncodeable.TypeId" />
        public override ExpandedNodeId TypeId => DataTypeIds.VariableTypeNode;

        /// <summary cref="IEncodeable.BinaryEncodingId" />
        public override ExpandedNodeId BinaryEncodingId => ObjectIds.VariableTypeNode_Encoding_DefaultBinary;

        /// <summary cref="IEncodeable.XmlEncodingId" />
        public override ExpandedNodeId XmlEncodingId => ObjectIds.VariableTypeNode_Encoding_DefaultXml;
        #endregion

        #region IEncodeable Members
        /// <summary cref="IEncodeable.Encode" />
        public override void Encode(IEncoder encoder)
        {
            // Base fields come first, then these in the order Decode reads them. In binary form
            // fields are found only by position, so both methods must change together.
            base.Encode(encoder);

            // The names below belong to this namespace. PopNamespace restores the caller's
            // namespace, so the pair must stay balanced.
            encoder.PushNamespace(Namespaces.OpcUaXsd);

            encoder.WriteVariant("Value", Value);
            encoder.WriteNodeId("DataType", DataType);
            encoder.WriteInt32("ValueRank", ValueRank);
            encoder.WriteUInt32Array("ArrayDimensions", ArrayDimensions);
            encoder.WriteBoolean("IsAbstract", IsAbstract);

            encoder.PopNamespace();
        }

        /// <summary cref="IEncodeable.Decode" />
        public override void Decode(IDecoder decoder)
        {
            base.Decode(decoder);

            decoder.PushNamespace(Namespaces.OpcUaXsd);

            Value = decoder.ReadVariant("Value");
            DataType = decoder.ReadNodeId("DataType");
            ValueRank = decoder.ReadInt32("ValueRank");
            // A null array read here still leaves an empty collection, through the setter.
            ArrayDimensions = decoder.ReadUInt32Array("ArrayDimensions");
            IsAbstract = decoder.ReadBoolean("IsAbstract");

            decoder.PopNamespace();
        }

        /// <summary cref="IEncodeable.IsEqual" />
        public override bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            VariableTypeNode value = encodeable as VariableTypeNode;

            // Null or an object that is not a VariableTypeNode is unequal. Base fields are
            // compared before the five below.
            if (value == null || !base.IsEqual(encodeable))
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

        /// <summary cref="ICloneable.Clone" />
        public override object Clone()
        {
            // Only the three reference-typed fields are re-assigned from TypeUtils.Clone;
            // ValueRank and IsAbstract rely on base.Clone.
            VariableTypeNode clone = (VariableTypeNode)base.Clone();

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
            switch (attributeId)
            {
                case Attributes.Value:
                case Attributes.DataType:
                case Attributes.ValueRank:
                case Attributes.ArrayDimensions:
                case Attributes.IsAbstract:
                    return true;
            }

            return base.HasAttribute(attributeId);
        }

        /// <summary>
        /// Reads an attribute of the node.
        /// </summary>
        public override StatusCode Read(IList<string> locales, uint attributeId, RequestEncoding messageEncoding, out Variant value)
        {
            // The out parameter needs a value on every path; base.Read assigns it again for ids
            // not handled here.
            value = Variant.Null;

            switch (attributeId)
            {
                case Attributes.Value: { value = Value; break; }
                case Attributes.DataType: { value = new Variant(DataType, TypeInfo.Scalars.NodeId); break; }
                case Attributes.ValueRank: { value = new Variant(ValueRank, TypeInfo.Scalars.Int32); break; }
                case Attributes.ArrayDimensions: { value = new Variant((ArrayDimensions != null) ? ArrayDimensions.ToArray() : null, TypeInfo.Arrays.UInt32); break; }
                case Attributes.IsAbstract: { value = new Variant(IsAbstract, TypeInfo.Scalars.Boolean); break; }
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
            // Checks need the exact boxed type, so ValueRank given a boxed short 2 returns
            // BadTypeMismatch, and IsAbstract refuses null. Only Value, DataType and
            // ArrayDimensions accept null.
            switch (attributeId)
            {
                case Attributes.Value:
                {
                    // Value is never type-checked; a non-Variant, null included, is wrapped with
                    // no TypeInfo.
                    Value = (value is Variant variant) ? variant : new Variant(value, (TypeInfo)null);
                    break;
                }

                case Attributes.DataType:
                {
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
                    // A uint[] is wrapped in a new collection, a UInt32Collection is kept by
                    // reference, and null becomes an empty collection.
                    if (value is uint[] dimensions) { ArrayDimensions = new UInt32Collection(dimensions); }
                    else if (value is UInt32Collection collection) { ArrayDimensions = collection; }
                    else if (value == null) { ArrayDimensions = null; }
                    else { return StatusCodes.BadTypeMismatch; }
                    break;
                }

                case Attributes.IsAbstract:
                {
                    if (!(value is bool)) return StatusCodes.BadTypeMismatch;
                    IsAbstract = (bool)value;
                    break;
                }

            }

            // Ids handled above still go on to base.Write, and its status is returned. On a
            // mismatch the method returns earlier, and the field keeps its old value.
            return base.Write(attributeId, value);
        }
        #endregion

        #region Private Fields
        private Variant m_value;
        private NodeId m_dataType;
        private int m_valueRank;
        private UInt32Collection m_arrayDimensions;
        private bool m_isAbstract;
        #endregion
    }
    #endregion
}
