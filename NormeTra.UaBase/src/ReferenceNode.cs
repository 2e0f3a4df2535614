using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    #region ReferenceNode Class
    /// <summary>
    /// A reference from a node to a target node.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class ReferenceNode : IEncodeable, IFormattable
    {
        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public ReferenceNode()
        {
            Initialize();
        }

        /// <summary>
        /// Initializes the reference with its type, direction and target.
        /// </summary>
        public ReferenceNode(NodeId referenceTypeId, bool isInverse, ExpandedNodeId targetId)
        {
            m_referenceTypeId = referenceTypeId;
            m_isInverse = isInverse;
            m_targetId = targetId;
        }

        [OnDeserializing]
        private void Initialize(StreamingContext context)
        {
            Initialize();
        }

        private void Initialize()
        {
            m_referenceTypeId = null;
            m_isInverse = false;
            m_targetId = null;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The type of the reference.
        /// </summary>
        [DataMember(Name = "ReferenceTypeId", IsRequired = false, Order = 1)]
        public NodeId ReferenceTypeId
        {
            get { return m_referenceTypeId; }
            set { m_referenceTypeId = value; }
        }

        /// <summary>
        /// True if the reference points from the target to the node.
        /// </summary>
        [DataMember(Name = "IsInverse", IsRequired = false, Order = 2)]
        public bool IsInverse
        {
            get { return m_isInverse; }
            set { m_isInverse = value; }
        }

        /// <summary>
        /// The target of the reference.
        /// </summary>
        [DataMember(Name = "TargetId", IsRequired = false, Order = 3)]
        public ExpandedNodeId TargetId
        {
            get { return m_targetId; }
            set { m_targetId = value; }
        }

        /// <summary>
        /// Data that the application attaches to the reference (e.g. the target node); not encoded.
        /// </summary>
        public object UserData { get; set; }
        #endregion

        #region IEncodeable Members
        /// <summary cref="IEncodeable.TypeId" />
        public virtual ExpandedNodeId TypeId => DataTypeIds.ReferenceNode;

        /// <summary cref="IEncodeable.BinaryEncodingId" />
        public virtual ExpandedNodeId BinaryEncodingId => ObjectIds.ReferenceNode_Encoding_DefaultBinary;

        /// <summary cref="IEncodeable.XmlEncodingId" />
        public virtual ExpandedNodeId XmlEncodingId => ObjectIds.ReferenceNode_Encoding_DefaultXml;

        /// <summary cref="IEncodeable.Encode" />
        public virtual void Encode(IEncoder encoder)
        {
            encoder.PushNamespace(Namespaces.OpcUaXsd);

            encoder.WriteNodeId("ReferenceTypeId", ReferenceTypeId);
            encoder.WriteBoolean("IsInverse", IsInverse);
            encoder.WriteExpandedNodeId("TargetId", TargetId);

            encoder.PopNamespace();
        }

        /// <summary cref="IEncodeable.Decode" />
        public virtual void Decode(IDecoder decoder)
        {
            decoder.PushNamespace(Namespaces.OpcUaXsd);

            ReferenceTypeId = decoder.ReadNodeId("ReferenceTypeId");
            IsInverse = decoder.ReadBoolean("IsInverse");
            TargetId = decoder.ReadExpandedNodeId("TargetId");

            decoder.PopNamespace();
        }

        /// <summary cref="IEncodeable.IsEqual" />
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            ReferenceNode value = encodeable as ReferenceNode;

            if (value == null)
            {
                return false;
            }

            if (!TypeUtils.IsEqual(m_referenceTypeId, value.m_referenceTypeId)) return false;
            if (m_isInverse != value.m_isInverse) return false;
            if (!TypeUtils.IsEqual(m_targetId, value.m_targetId)) return false;

            return true;
        }

        /// <summary cref="ICloneable.Clone" />
        public virtual object Clone()
        {
            ReferenceNode clone = (ReferenceNode)MemberwiseClone();

            clone.m_referenceTypeId = (NodeId)TypeUtils.Clone(m_referenceTypeId);
            clone.m_targetId = (ExpandedNodeId)TypeUtils.Clone(m_targetId);

            return clone;
        }
        #endregion

        #region Overridden Methods
        /// <inheritdoc/>
        public override string ToString()
        {
            return ToString(null, null);
        }

        /// <summary>
        /// Formats the reference as "type -&gt; target" (or "&lt;-" for an inverse reference).
        /// </summary>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            if (format != null)
            {
                throw new FormatException(String.Format("Invalid format string: '{0}'.", format));
            }

            return String.Format(formatProvider, "{0} {1} {2}", m_referenceTypeId, m_isInverse ? "<-" : "->", m_targetId);
        }
        #endregion

        #region Private Fields
        private NodeId m_referenceTypeId;
        private bool m_isInverse;
        private ExpandedNodeId m_targetId;
        #endregion
    }
    #endregion

    #region ReferenceNodeCollection Class
    /// <summary>
    /// A collection of ReferenceNode objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfReferenceNode", Namespace = Namespaces.OpcUaXsd, ItemName = "ReferenceNode")]
    public class ReferenceNodeCollection : List<ReferenceNode>, ICloneable
    {
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public ReferenceNodeCollection() { }

        /// <summary>
        /// Initializes the collection with a capacity.
        /// </summary>
        public ReferenceNodeCollection(int capacity) : base(capacity) { }

        /// <summary>
        /// Initializes the collection with the references.
        /// </summary>
        public ReferenceNodeCollection(IEnumerable<ReferenceNode> collection) : base(collection) { }

        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator ReferenceNodeCollection(ReferenceNode[] values)
        {
            if (values != null)
            {
                return new ReferenceNodeCollection(values);
            }

            return new ReferenceNodeCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator ReferenceNode[](ReferenceNodeCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        /// <summary>
        /// Makes a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            ReferenceNodeCollection clone = new ReferenceNodeCollection(Count);

            for (int ii = 0; ii < Count; ii++)
            {
                clone.Add((ReferenceNode)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
    }
    #endregion
}
