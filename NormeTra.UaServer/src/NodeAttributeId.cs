using NormeTra.UaBase;
using NormeTra.UaServer;

namespace NormeTra.UaServer
{
    /// <summary>
    /// An identifier for attribute on a node.
    /// </summary>
    public class NodeAttributeId
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NodeAttributeId"/> class.
        /// </summary>
        /// <param name="nodeId">The node id.</param>
        /// <param name="attributeId">The attribute id.</param>
        public NodeAttributeId(NodeId nodeId, uint attributeId)
        {
            NodeId      = nodeId;
            AttributeId = attributeId;
        }

        #region Public Properties
        /// <summary>
        /// Gets the node id.
        /// </summary>
        /// <value>The node id.</value>
        public NodeId NodeId { get; private set; }

        /// <summary>
        /// Gets the attribute id.
        /// </summary>
        /// <value>The attribute id.</value>
        public uint AttributeId { get; private set; }

        /// <inheritdoc/>
        public bool Equals(NodeAttributeId other)
        {
            if (ReferenceEquals(other, this))
            {
                return true;
            }

            // Uses the class's == operator, which has no overload here, so this is a reference
            // null check.
            if (other == null)
            {
                return false;
            }

            if (other.AttributeId != AttributeId)
            {
                return false;
            }

            // Uses NodeId's == operator; whether that compares by value depends on NodeId.
            if (other.NodeId != NodeId)
            {
                return false;
            }

            return true;
        }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            return Equals(obj as NodeAttributeId);
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            // Adding the NodeId hash keeps equal instances hashing alike; a null NodeId adds
            // nothing, so it hashes the same as the attribute id alone.
            int hashCode = AttributeId.GetHashCode();

            if (!ReferenceEquals(NodeId, null)) hashCode += NodeId.GetHashCode();
            return hashCode;
        }
        #endregion
    }
}
