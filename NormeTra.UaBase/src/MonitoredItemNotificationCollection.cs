using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A collection of MonitoredItemNotification objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfMonitoredItemNotification", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "MonitoredItemNotification")]
    public class MonitoredItemNotificationCollection : List<MonitoredItemNotification>, ICloneable
    {
        /// <summary cref="List{MonitoredItemNotification}.List()" />
        public MonitoredItemNotificationCollection() { }

        /// <summary cref="List{MonitoredItemNotification}.List(int)" />
        public MonitoredItemNotificationCollection(int capacity) : base(capacity) { }

        /// <summary cref="List{MonitoredItemNotification}.List(IEnumerable{MonitoredItemNotification})" />
        public MonitoredItemNotificationCollection(IEnumerable<MonitoredItemNotification> collection) : base(collection) { }

        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The values.</param>
        public static implicit operator MonitoredItemNotificationCollection(MonitoredItemNotification[] values)
        {
            if (values != null)
            {
                // Only the element references are copied into the new list. The array and the
                // collection stay separate containers but share the same notification objects.
                return new MonitoredItemNotificationCollection(values);
            }

            // Converting a null array gives an empty collection, not null, so notification lists
            // built from arrays can always be enumerated.
            return new MonitoredItemNotificationCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">The values.</param>
        public static explicit operator MonitoredItemNotification[](MonitoredItemNotificationCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            // The reverse conversion keeps null as null. Because of this asymmetry, a null array
            // sent through this type comes back as an empty array.
            return null;
        }

        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            // Capacity equals Count, so filling the copy allocates its storage once.
            MonitoredItemNotificationCollection clone = new MonitoredItemNotificationCollection(Count);
            for (int ii = 0; ii < Count; ii++)
            {
	            // Every notification is copied via TypeUtils.Clone, so editing an item in the copy
	            // does not touch the original. The cast assumes the copy is still a
	            // MonitoredItemNotification.
	            clone.Add((MonitoredItemNotification)TypeUtils.Clone(this[ii]));
            }
            return clone;
        }
    }
}
