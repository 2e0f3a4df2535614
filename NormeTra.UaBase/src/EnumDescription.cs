/*
 * Describes an enumeration data type as an encodeable structure: an enum definition plus a byte
 * for its built-in type, added to the fields DataTypeDescription carries. Construction and data
 * contract deserialization both reset the two fields through the same Initialize helper. Encode
 * and Decode handle the base fields first, then these two inside the OPC UA XSD namespace, so both
 * sides must keep the same field order. IsEqual and Clone likewise defer to the base before
 * handling the two fields.
 */
using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    #region EnumDescription Class

    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class EnumDescription : DataTypeDescription
    {
        #region Constructors

        public EnumDescription()
        {
            Initialize();
        }

        /// <summary>
        /// Runs before data contract deserialization, which does not call the constructor, so the
        /// fields get their defaults before any members are set.
        /// </summary>
        [OnDeserializing]
        private void Initialize(StreamingContext context)
        {
            Initialize();
        }

        /// <summary>
        /// Shared by both construction paths; EnumDefinition starts as a fresh object rather than
        /// null, and BuiltInType starts at zero.
        /// </summary>
        private void Initialize()
        {
            m_enumDefinition = new EnumDefinitionDataType();
            m_builtInType = 0x00;
        }

        #endregion

        #region IEncodable Members

        /// <summary>
        /// The definition of the <see cref="EnumDescription"/> enum.
        /// </summary>
        [DataMember(Name = "EnumDefinition", IsRequired = false, Order = 1)]
        public EnumDefinitionDataType EnumDefinition
        {
            get { return m_enumDefinition; }
            set { m_enumDefinition = value; }
        }

        [DataMember(Name = "BuiltInType", IsRequired = false, Order = 2)]
        public byte BuiltInType
        {
            get { return m_builtInType; }
            set { m_builtInType = value; }
        }

        public override ExpandedNodeId TypeId
        {
            get { return DataTypeIds.EnumDescription; }
        }

        public override ExpandedNodeId BinaryEncodingId
        {
            get { return ObjectIds.EnumDescription_Encoding_DefaultBinary; }
        }

        public override ExpandedNodeId XmlEncodingId
        {
            get { return ObjectIds.EnumDescription_Encoding_DefaultXml; }
        }

        public override void Encode(IEncoder encoder)
        {
            base.Encode(encoder);
            // Push and Pop bracket these field names in the XSD namespace; each push needs its pop
            // so the encoder's namespace stack is left as the base left it.
            encoder.PushNamespace(Namespaces.OpcUaXsd);
            encoder.WriteEncodeable("EnumDefinition", EnumDefinition, typeof(EnumDefinitionDataType));
            encoder.WriteByte("BuiltInType", BuiltInType);
            encoder.PopNamespace();
        }

        public override void Decode(IDecoder decoder)
        {
            base.Decode(decoder);
            decoder.PushNamespace(Namespaces.OpcUaXsd);
            // Must read in the order Encode writes: base fields, then EnumDefinition, then
            // BuiltInType.
            EnumDefinition = (EnumDefinitionDataType)decoder.ReadEncodeable("EnumDefinition", typeof(EnumDefinitionDataType));
            BuiltInType = decoder.ReadByte("BuiltInType");
            decoder.PopNamespace();
        }

        public override bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            // A null or a different type gives false here; the reference check above already
            // returned true for the same instance.
            EnumDescription castedEncodeable = encodeable as EnumDescription;
            if (castedEncodeable == null)
            {
                return false;
            }

            if (!base.IsEqual(encodeable))
            {
                return false;
            }

            if (!TypeUtils.IsEqual(m_enumDefinition, castedEncodeable.m_enumDefinition))
            {
                return false;
            }

            if (!TypeUtils.IsEqual(m_builtInType, castedEncodeable.m_builtInType))
            {
                return false;
            }

            return true;
        }

        public override Object Clone()
        {
            // The cast needs base.Clone to return an EnumDescription; the two fields are then
            // replaced with copies made by TypeUtils.Clone.
            EnumDescription clone = (EnumDescription)base.Clone();
            clone.m_enumDefinition = (EnumDefinitionDataType)TypeUtils.Clone(m_enumDefinition);
            clone.m_builtInType = (byte)TypeUtils.Clone(m_builtInType);
            return clone;
        }

        #endregion

        #region Private Fields

        private EnumDefinitionDataType m_enumDefinition;
        private byte m_builtInType;

        #endregion
    }

    #endregion
}
