using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A collection of MonitoredItemModifyRequest objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfMonitoredItemModifyRequest", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "MonitoredItemModifyRequest")]
    public class MonitoredItemModifyRequestCollection : List<MonitoredItemModifyRequest>, ICloneable
    {
        /// <summary cref="List{MonitoredItemModifyRequest}.List()" />
        public MonitoredItemModifyRequestCollection() { }

        /// <summary cref="List{MonitoredItemModifyRequest}.List(int)" />
        public MonitoredItemModifyRequestCollection(int capacity) : base(capacity) { }

        /// <summary cref="List{MonitoredItemModifyRequest}.List(IEnumerable{MonitoredItemModifyRequest})" />
        public MonitoredItemModifyRequestCollection(IEnumerable<MonitoredItemModifyRequest> collection) : base(collection) { }

        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The values.</param>
        public static implicit operator MonitoredItemModifyRequestCollection(MonitoredItemModifyRequest[] values)
        {
            if (values != null)
            {
                // The list constructor copies the array's element references into a new list.
                // Later changes to the array do not show up in the collection, but the elements
                // themselves are shared.
                return new MonitoredItemModifyRequestCollection(values);
            }

            // A null array becomes an empty collection, never null, so callers converting from an
            // array can always enumerate the result.
            return new MonitoredItemModifyRequestCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">The values.</param>
        public static explicit operator MonitoredItemModifyRequest[](MonitoredItemModifyRequestCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            // A null collection stays null here, unlike the array-to-collection direction. So a
            // null array that goes through the collection type comes back as an empty array, not
            // null.
            return null;
        }

        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            // Capacity is preset to Count so the copy loop fills the list without regrowing it.
            MonitoredItemModifyRequestCollection clone = new MonitoredItemModifyRequestCollection(Count);
            for (int ii = 0; ii < Count; ii++)
            {
	            // Each element is copied through TypeUtils.Clone rather than added by reference,
	            // which makes this a deep copy. The cast expects that copy to be a
	            // MonitoredItemModifyResult...
	            clone.Add((MonitoredItemModifyRequest)TypeUtils.Clone(this[ii]));
            }
            return clone;
        }
    }
}
