using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A collection of NodeIds.
    /// </summary>
    [CollectionDataContract(
        Name = "ListOfNodeId",
        Namespace = Namespaces.OpcUaXsd,
        ItemName = "NodeId")]
    public class NodeIdCollection : List<NodeId>, ICloneable
    {
        #region Public Methods
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public NodeIdCollection()
        { 
        }

        /// <summary>
        /// Initializes the collection from another collection.
        /// </summary>
        /// <param name="values">The values to copy.</param>
        public NodeIdCollection(IEnumerable<NodeId> values)
            : base(values)
        {
        }

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        /// <param name="capacity">The initial capacity.</param>
        public NodeIdCollection(int capacity)
            : base(capacity)
        {
        }

        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The values.</param>
        public static implicit operator NodeIdCollection(NodeId[] values)
        {
            if (values != null)
            {
                return new NodeIdCollection(values);
            }

            // A null array gives an empty collection rather than null.
            return new NodeIdCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">The values.</param>
        public static explicit operator NodeId[](NodeIdCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            // A null collection gives an empty array, whereas the NodeIdTypeCollection cast
            // returns null.
            return new NodeId[0];
        }

        /// <summary>
        /// Creates a copy of the collection that holds the same node ids.
        /// </summary>
        public object Clone()
        {
            // A shallow copy: the list is new but its elements are the same NodeId instances,
            // which NodeId.Clone also returns unchanged.
            return new NodeIdCollection(this);
        }
        #endregion
    }
}
