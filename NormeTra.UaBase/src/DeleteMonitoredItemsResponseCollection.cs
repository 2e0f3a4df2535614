using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    #region DeleteMonitoredItemsResponseCollection Class
    #if (!OPCUA_EXCLUDE_DeleteMonitoredItemsResponseCollection)
    /// <summary>
    /// A collection of DeleteMonitoredItemsResponse objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfDeleteMonitoredItemsResponse", Namespace = Namespaces.OpcUaXsd, ItemName = "DeleteMonitoredItemsResponse")]
    public class DeleteMonitoredItemsResponseCollection : List<DeleteMonitoredItemsResponse>, ICloneable
    {
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public DeleteMonitoredItemsResponseCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public DeleteMonitoredItemsResponseCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        public DeleteMonitoredItemsResponseCollection(IEnumerable<DeleteMonitoredItemsResponse> collection) : base(collection) {}

        public static implicit operator DeleteMonitoredItemsResponseCollection(DeleteMonitoredItemsResponse[] values)
        {
            if (values != null)
            {
                return new DeleteMonitoredItemsResponseCollection(values);
            }

            return new DeleteMonitoredItemsResponseCollection();
        }

        public static explicit operator DeleteMonitoredItemsResponse[](DeleteMonitoredItemsResponseCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        public object Clone()
        {
            DeleteMonitoredItemsResponseCollection clone = new DeleteMonitoredItemsResponseCollection(Count);

            for (int ii = 0; ii < Count; ii++)
            {
                clone.Add((DeleteMonitoredItemsResponse)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
    }
    #endif
    #endregion
}
