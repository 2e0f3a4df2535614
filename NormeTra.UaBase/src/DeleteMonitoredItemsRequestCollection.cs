using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    #region DeleteMonitoredItemsRequestCollection Class
    #if (!OPCUA_EXCLUDE_DeleteMonitoredItemsRequestCollection)
    /// <summary>
    /// A collection of DeleteMonitoredItemsRequest objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfDeleteMonitoredItemsRequest", Namespace = Namespaces.OpcUaXsd, ItemName = "DeleteMonitoredItemsRequest")]
    public class DeleteMonitoredItemsRequestCollection : List<DeleteMonitoredItemsRequest>, ICloneable
    {
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public DeleteMonitoredItemsRequestCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public DeleteMonitoredItemsRequestCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        public DeleteMonitoredItemsRequestCollection(IEnumerable<DeleteMonitoredItemsRequest> collection) : base(collection) {}

        public static implicit operator DeleteMonitoredItemsRequestCollection(DeleteMonitoredItemsRequest[] values)
        {
            if (values != null)
            {
                return new DeleteMonitoredItemsRequestCollection(values);
            }

            return new DeleteMonitoredItemsRequestCollection();
        }

        public static explicit operator DeleteMonitoredItemsRequest[](DeleteMonitoredItemsRequestCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        public object Clone()
        {
            DeleteMonitoredItemsRequestCollection clone = new DeleteMonitoredItemsRequestCollection(Count);

            for (int ii = 0; ii < Count; ii++)
            {
                clone.Add((DeleteMonitoredItemsRequest)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
    }
    #endif
    #endregion
}
