using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    #region ObjectNode Class
    /// <summary>
    /// An object node in the address space.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class ObjectNode : InstanceNode
    {
        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public ObjectNode()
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
            // NodeClass is fixed here, so every ObjectNode reports Object whether it was
            // constructed or deserialized.
            NodeClass = NodeClass.Object;
            // EventNotifier is optional in the contract, so a payload without it leaves 0.
            m_eventNotifier = 0;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Whether the object can be used to subscribe to events.
        /// </summary>
        [DataMember(Name = "EventNotifier", IsRequired = false, Order = 1)]
        public byte EventNotifier
        {
            get { return m_eventNotifier; }
            set { m_eventNotifier = value; }
        }

        /// <summary cref="IEncodeable.TypeId" />
        public override ExpandedNodeId TypeId => DataTypeIds.ObjectNode;

        /// <summary cref="IEncodeable.BinaryEncodingId" />
        public override ExpandedNodeId BinaryEncodingId => ObjectIds.ObjectNode_Encoding_DefaultBinary;

        /// <summary cref="IEncodeable.XmlEncodingId" />
        public override ExpandedNodeId XmlEncodingId => ObjectIds.ObjectNode_Encoding_DefaultXml;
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

            encoder.WriteByte("EventNotifier", EventNotifier);

            encoder.PopNamespace();
        }

        /// <summary cref="IEncodeable.Decode" />
        public override void Decode(IDecoder decoder)
        {
            base.Decode(decoder);

            decoder.PushNamespace(Namespaces.OpcUaXsd);

            EventNotifier = decoder.ReadByte("EventNotifier");

            decoder.PopNamespace();
        }

        /// <summary cref="IEncodeable.IsEqual" />
        public override bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            // A null argument or one that is not an ObjectNode gives null here and so false. An
            // instance of a subclass still passes.
            ObjectNode value = encodeable as ObjectNode;

            if (value == null || !base.IsEqual(encodeable))
            {
                return false;
            }

            if (!TypeUtils.IsEqual(m_eventNotifier, value.m_eventNotifier)) return false;

            return true;
        }

        /// <summary cref="ICloneable.Clone" />
        public override object Clone()
        {
            // The only field added at this level is a byte, so nothing further is copied here.
            ObjectNode clone = (ObjectNode)base.Clone();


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
                case Attributes.EventNotifier:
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
                // Returned as a Byte scalar. Any other id is answered by the base class with its
                // own status.
                case Attributes.EventNotifier: { value = new Variant(EventNotifier, TypeInfo.Scalars.Byte); break; }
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
                case Attributes.EventNotifier:
                {
                    // The check is on the exact boxed type, so an int 5 is refused with
                    // BadTypeMismatch rather than converted.
                    if (!(value is byte)) return StatusCodes.BadTypeMismatch;
                    EventNotifier = (byte)value;
                    break;
                }

            }

            return base.Write(attributeId, value);
        }
        #endregion

        #region Private Fields
        private byte m_eventNotifier;
        #endregion
    }
    #endregion
}
