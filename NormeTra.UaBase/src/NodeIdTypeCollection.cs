using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A collection of nodeid types.
    /// </summary>
    [CollectionDataContract(
        Name = "ListOfNodeIdType",
        Namespace = Namespaces.OpcUaXsd,
        ItemName = "NodeIdType")]
    public class NodeIdTypeCollection : List<NodeIdType>, ICloneable
    {
        #region Public Methods
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public NodeIdTypeCollection()
        {
        }

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        /// <param name="capacity">The initial capacity.</param>
        public NodeIdTypeCollection(int capacity)
            : base(capacity)
        {
        }

        /// <summary>
        /// Initializes the collection from another collection.
        /// </summary>
        /// <param name="collection">The collection.</param>
        public NodeIdTypeCollection(IEnumerable<NodeIdType> collection)
            : base(collection)
        {
        }

        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The values.</param>
        public static implicit operator NodeIdTypeCollection(NodeIdType[] values)
        {
            if (values != null)
            {
                return new NodeIdTypeCollection(values);
            }

            return new NodeIdTypeCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">The values.</param>
        public static explicit operator NodeIdType[](NodeIdTypeCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            // A null collection gives null, unlike NodeIdCollection, which returns an empty array.
            return null;
        }

        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            var clone = new NodeIdTypeCollection(Count);

            for (int ii = 0; ii < Count; ii++)
            {
                // Each element is cloned through TypeUtils.Clone, so the copy does not share
                // elements with this collection.
                clone.Add((NodeIdType)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
}
