using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A node that represents a view in the address space of a server.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class ViewNode : InstanceNode
    {
        /// <summary>
        /// Initializes the object with default values.
        /// </summary>
        public ViewNode()
        {
            Initialize();
        }

        /// <summary>
        /// The default initialization.
        /// </summary>
        [OnDeserializing]
        private void Initialize(StreamingContext context)
        {
            // Data contract deserialization does not run the constructor, so this hook restores
            // the same defaults before members are read; an absent optional member then stays true
            // or 0 instead of false.
            Initialize();
        }

        /// <summary>
        /// Initializes the node.
        /// </summary>
        private void Initialize()
        {
            // A new view defaults to claiming no loops; EventNotifier 0 means no event bits are
            // set.
            m_containsNoLoops = true;
            m_eventNotifier = (byte)0;
        }

        /// <summary>
        /// An indicator that the view contains no loops. 
        /// </summary>
        [DataMember(Name = "ContainsNoLoops", IsRequired = false, Order = 1)]
        public bool ContainsNoLoops
        {
            get { return m_containsNoLoops; }
            set { m_containsNoLoops = value; }
        }

        /// <summary>
        /// Indicates whether the view can be used to subscribe to events.
        /// </summary>
        [DataMember(Name = "EventNotifier", IsRequired = false, Order = 2)]
        public byte EventNotifier
        {
            get { return m_eventNotifier; }
            set { m_eventNotifier = value; }
        }

        #region Overridden Methods
        /// <summary>
        /// Gets the id of the object.
        /// </summary>
        public override ExpandedNodeId TypeId
        {
            get { return DataTypeIds.ViewNode; }
        }

        /// <summary>
        /// Gets the id of the default binary encoding for the type.
        /// </summary>
        public override ExpandedNodeId BinaryEncodingId
        {
            get { return ObjectIds.ViewNode_Encoding_DefaultBinary; }
        }

        /// <summary>
        /// Gets the id of the default XML encoding for the type.
        /// </summary>
        public override ExpandedNodeId XmlEncodingId
        {
            get { return ObjectIds.ViewNode_Encoding_DefaultXml; }
        }

        /// <summary>
        /// Encodes the object in a data encoder.
        /// </summary>
        public override void Encode(IEncoder encoder)
        {
            // encode parent.
            base.Encode(encoder);

            // Fields are written after the parent's fields and in the order shown, which must
            // match Decode exactly for binary streams to round-trip.
            encoder.PushNamespace(Namespaces.OpcUaXsd);

            encoder.WriteBoolean("ContainsNoLoops", ContainsNoLoops);
            encoder.WriteByte("EventNotifier", EventNotifier);

            encoder.PopNamespace();
        }

        /// <summary>
        /// Decodes the object from a data decoder.
        /// </summary>
        public override void Decode(IDecoder decoder)
        {
            // decode parent.
            base.Decode(decoder);

            // Reads must mirror Encode: parent first, then ContainsNoLoops, then EventNotifier.
            decoder.PushNamespace(Namespaces.OpcUaXsd);

            ContainsNoLoops = decoder.ReadBoolean("ContainsNoLoops");
            EventNotifier = decoder.ReadByte("EventNotifier");

            decoder.PopNamespace();
        }

        /// <summary>
        /// Checks whether the object is equal to another object.
        /// </summary>
        public override bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            // A null or non-ViewNode argument yields false; a subclass instance passes this cast
            // and is compared on the ViewNode fields only.
            ViewNode value = encodeable as ViewNode;

            if (value == null)
            {
                return false;
            }

            // check parent.
            if (!base.IsEqual(encodeable))
            {
                return false;
            }

            if (!TypeUtils.IsEqual(m_containsNoLoops, value.m_containsNoLoops))
            {
                return false;
            }

            if (!TypeUtils.IsEqual(m_eventNotifier, value.m_eventNotifier))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Deep clones the object.
        /// </summary>
        public override object Clone()
        {
            // The parent clone must already be a ViewNode instance, so the cast relies on the base
            // Clone creating the runtime type of this object.
            ViewNode clone = (ViewNode)base.Clone();

            clone.m_containsNoLoops = (bool)TypeUtils.Clone(m_containsNoLoops);
            clone.m_eventNotifier = (byte)TypeUtils.Clone(m_eventNotifier);

            return clone;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Returns true if the node has the specified attribute.
        /// </summary>
        public override bool HasAttribute(uint attributeId)
        {
            // Only the two view attributes are answered here; every other id is delegated to the
            // parent.
            switch (attributeId)
            {
                case Attributes.ContainsNoLoops: { return true; }
                case Attributes.EventNotifier: { return true; }
            }

            return base.HasAttribute(attributeId);
        }

        /// <summary>
        /// Reads the value for the specified attribute.
        /// </summary>
        public override StatusCode Read(IList<string> locales, uint attributeId, RequestEncoding messageEncoding, out Variant value)
        {
            value = Variant.Null;

            // Unknown attributes go to the parent, which also sets the out value and the status.
            switch (attributeId)
            {
                case Attributes.ContainsNoLoops: { value = new Variant(ContainsNoLoops, TypeInfo.Scalars.Boolean); break; }
                case Attributes.EventNotifier: { value = new Variant(EventNotifier, TypeInfo.Scalars.Byte); break; }
                default: { return base.Read(locales, attributeId, messageEncoding, out value); }
            }

            return StatusCodes.Good;
        }

        /// <summary>
        /// Writes the value for the specified attribute.
        /// </summary>
        public override StatusCode Write(uint attributeId, object value)
        {
            switch (attributeId)
            {
                case Attributes.ContainsNoLoops:
                {
                    // An exact boxed bool is required; an int 1 or a string "true" is rejected
                    // without conversion and nothing is changed.
                    if (!(typeof(bool).IsInstanceOfType(value)))
                    {
                        return StatusCodes.BadTypeMismatch;
                    }
                    ContainsNoLoops = (bool)value;
                    break;
                }

                case Attributes.EventNotifier:
                {
                    // An exact boxed byte is required; a boxed int such as 5 fails here even
                    // though it fits in a byte.
                    if (!(typeof(byte).IsInstanceOfType(value)))
                    {
                        return StatusCodes.BadTypeMismatch;
                    }
                    EventNotifier = (byte)value;
                    break;
                }
            }

            // Reached for every attribute, including the two set above, so the parent's result
            // becomes the returned status; an id no switch handles is left to the parent.
            return base.Write(attributeId, value);
        }
        #endregion

        #region Private Fields
        private bool m_containsNoLoops;
        private byte m_eventNotifier;
        #endregion
    }

    /// <summary>
    /// A collection of ViewNode objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfViewNode", Namespace = Namespaces.OpcUaXsd, ItemName = "ViewNode")]
    public class ViewNodeCollection : List<ViewNode>, ICloneable
    {
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public ViewNodeCollection() { }

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public ViewNodeCollection(int capacity) : base(capacity) { }

        /// <summary>
        /// Initializes the collection with the specified values.
        /// </summary>
        /// <param name="collection">A collection whose elements are copied to the new list.</param>
        public ViewNodeCollection(IEnumerable<ViewNode> collection) : base(collection) { }

        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The values to covert to a collection.</param>
        /// <returns>The collection created from the array.</returns>
        public static implicit operator ViewNodeCollection(ViewNode[] values)
        {
            // A null array becomes an empty collection rather than null, so callers can iterate
            // the result directly.
            if (values != null)
            {
                return new ViewNodeCollection(values);
            }

            return new ViewNodeCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">The values to covert to an array.</param>
        /// <returns>The array created from the collection.</returns>
        public static explicit operator ViewNode[](ViewNodeCollection values)
        {
            // Unlike the implicit conversion, a null collection maps back to null rather than to
            // an empty array.
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            ViewNodeCollection clone = new ViewNodeCollection(this.Count);
            foreach (ViewNode element in this)
            {
                // Each element is cloned on its own, so edits to the copy do not reach the
                // original nodes; null elements go through TypeUtils.Clone as they are.
                clone.Add((ViewNode)TypeUtils.Clone(element));
            }
            return clone;
        }
    }
}
