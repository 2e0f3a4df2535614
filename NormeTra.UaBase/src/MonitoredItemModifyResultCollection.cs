using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A collection of MonitoredItemModifyResult objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfMonitoredItemModifyResult", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "MonitoredItemModifyResult")]
    public class MonitoredItemModifyResultCollection : List<MonitoredItemModifyResult>, ICloneable
    {
        /// <summary cref="List{MonitoredItemModifyResult}.List()" />
        public MonitoredItemModifyResultCollection() { }

        /// <summary cref="List{MonitoredItemModifyResult}.List(int)" />
        public MonitoredItemModifyResultCollection(int capacity) : base(capacity) { }

        /// <summary cref="List{MonitoredItemModifyResult}.List(IEnumerable{MonitoredItemModifyResult})" />
        public MonitoredItemModifyResultCollection(IEnumerable<MonitoredItemModifyResult> collection) : base(collection) { }

        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The values.</param>
        public static implicit operator MonitoredItemModifyResultCollection(MonitoredItemModifyResult[] values)
        {
            if (values != null)
            {
                // Element references are copied into a new list, so resizing or reassigning the
                // source array later leaves this collection unchanged.
                return new MonitoredItemModifyResultCollection(values);
            }

            // A null array yields an empty collection rather than null, so code that converts
            // results from an array can enumerate them without a null check.
            return new MonitoredItemModifyResultCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">The values.</param>
        public static explicit operator MonitoredItemModifyResult[](MonitoredItemModifyResultCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            // A null collection converts to a null array. A null array that goes through this type
            // therefore comes back as an empty array, not as null.
            return null;
        }

        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            // The copy is sized to Count up front, so adding the elements never forces the list to
            // grow.
            MonitoredItemModifyResultCollection clone = new MonitoredItemModifyResultCollection(Count);
            for (int ii = 0; ii < Count; ii++)
            {
	            // Each result is duplicated via TypeUtils.Clone rather than shared, and the cast
	            // assumes the copy keeps the MonitoredItemModifyResult type.
	            clone.Add((MonitoredItemModifyResult)TypeUtils.Clone(this[ii]));
            }
            return clone;
        }
    }
}
