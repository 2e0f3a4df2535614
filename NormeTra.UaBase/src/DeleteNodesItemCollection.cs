using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    #region DeleteNodesItemCollection Class
    #if (!OPCUA_EXCLUDE_DeleteNodesItemCollection)
    /// <summary>
    /// A collection of DeleteNodesItem objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfDeleteNodesItem", Namespace = Namespaces.OpcUaXsd, ItemName = "DeleteNodesItem")]
    public class DeleteNodesItemCollection : List<DeleteNodesItem>, ICloneable
    {
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public DeleteNodesItemCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public DeleteNodesItemCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        public DeleteNodesItemCollection(IEnumerable<DeleteNodesItem> collection) : base(collection) {}

        public static implicit operator DeleteNodesItemCollection(DeleteNodesItem[] values)
        {
            if (values != null)
            {
                return new DeleteNodesItemCollection(values);
            }

            return new DeleteNodesItemCollection();
        }

        public static explicit operator DeleteNodesItem[](DeleteNodesItemCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        public object Clone()
        {
            DeleteNodesItemCollection clone = new DeleteNodesItemCollection(Count);

            for (int ii = 0; ii < Count; ii++)
            {
                clone.Add((DeleteNodesItem)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
    }
    #endif
    #endregion
}
