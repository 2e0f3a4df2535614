using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    #region ObjectTypeNode Class
    /// <summary>
    /// An object type node in the address space.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class ObjectTypeNode : TypeNode
    {
        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public ObjectTypeNode()
        {
            Initialize();
        }

        /// <summary>
        /// DataContract deserialization creates the object without running a constructor. This hook
        /// sets NodeClass and the default before any member is read.
        /// </summary>
        [OnDeserializing]
        private void Initialize(StreamingContext context)
        {
            Initialize();
        }

        private void Initialize()
        {
            // NodeClass is fixed here, so every ObjectTypeNode reports ObjectType whether it was
            // constructed or deserialized.
            NodeClass = NodeClass.ObjectType;
            // IsAbstract is optional in the contract, so a payload without it leaves false.
            m_isAbstract = false;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Whether the type is abstract.
        /// </summary>
        [DataMember(Name = "IsAbstract", IsRequired = false, Order = 1)]
        public bool IsAbstract
        {
            get { return m_isAbstract; }
            set { m_isAbstract = value; }
        }

        /// <summary cref="IEncodeable.TypeId" />
        public override ExpandedNodeId TypeId => DataTypeIds.ObjectTypeNode;

        /// <summary cref="IEncodeable.BinaryEncodingId" />
        public override ExpandedNodeId BinaryEncodingId => ObjectIds.ObjectTypeNode_Encoding_DefaultBinary;

        /// <summary cref="IEncodeable.XmlEncodingId" />
        public override ExpandedNodeId XmlEncodingId => ObjectIds.ObjectTypeNode_Encoding_DefaultXml;
        #endregion

        #region IEncodeable Members
        /// <summary cref="IEncodeable.Encode" />
        public override void Encode(IEncoder encoder)
        {
            // Base fields are written first. Decode must read in the same order, because a binary
            // stream carries no field names.
            base.Encode(encoder);

            // Field names resolve in the OpcUaXsd namespace. Each push needs its matching pop so
            // the caller's namespace is restored.
            encoder.PushNamespace(Namespaces.OpcUaXsd);

            encoder.WriteBoolean("IsAbstract", IsAbstract);

            encoder.PopNamespace();
        }

        /// <summary cref="IEncodeable.Decode" />
        public override void Decode(IDecoder decoder)
        {
            base.Decode(decoder);

            decoder.PushNamespace(Namespaces.OpcUaXsd);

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

            // A null argument or one that is not an ObjectTypeNode gives null here and so false.
            // An instance of a subclass still passes.
            ObjectTypeNode value = encodeable as ObjectTypeNode;

            if (value == null || !base.IsEqual(encodeable))
            {
                return false;
            }

            if (!TypeUtils.IsEqual(m_isAbstract, value.m_isAbstract)) return false;

            return true;
        }

        /// <summary cref="ICloneable.Clone" />
        public override object Clone()
        {
            // The only field added at this level is a bool, so nothing further is copied here.
            ObjectTypeNode clone = (ObjectTypeNode)base.Clone();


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
            value = Variant.Null;

            switch (attributeId)
            {
                // Returned as a Boolean scalar. Any other id is answered by the base class with
                // its own status.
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
            switch (attributeId)
            {
                case Attributes.IsAbstract:
                {
                    // The check is on the exact boxed type, so an int 1 or the string "true" is
                    // refused with BadTypeMismatch rather than converted.
                    if (!(value is bool)) return StatusCodes.BadTypeMismatch;
                    IsAbstract = (bool)value;
                    break;
                }

            }

            return base.Write(attributeId, value);
        }
        #endregion

        #region Private Fields
        private bool m_isAbstract;
        #endregion
    }
    #endregion
}
