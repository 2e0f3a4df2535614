using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A collection of MonitoringFilter objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfMonitoringFilter", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "MonitoringFilter")]
    public class MonitoringFilterCollection : List<MonitoringFilter>, ICloneable
    {
        /// <summary cref="List{MonitoringFilter}.List()" />
        public MonitoringFilterCollection() { }

        /// <summary cref="List{MonitoringFilter}.List(int)" />
        public MonitoringFilterCollection(int capacity) : base(capacity) { }

        /// <summary cref="List{MonitoringFilter}.List(IEnumerable{MonitoringFilter})" />
        public MonitoringFilterCollection(IEnumerable<MonitoringFilter> collection) : base(collection) { }

        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The values.</param>
        public static implicit operator MonitoringFilterCollection(MonitoringFilter[] values)
        {
            if (values != null)
            {
                // The new list copies the array's element references. The array itself can then
                // change without affecting this collection.
                return new MonitoringFilterCollection(values);
            }

            // A null array maps to an empty collection rather than null.
            return new MonitoringFilterCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">The values.</param>
        public static explicit operator MonitoringFilter[](MonitoringFilterCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            // A null collection gives a null array, so a null array converted into this type and
            // back ends up as an empty array.
            return null;
        }

        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            // Presizing the copy to Count avoids regrowing it while the elements are added.
            MonitoringFilterCollection clone = new MonitoringFilterCollection(Count);
            for (int ii = 0; ii < Count; ii++)
            {
	            // Filters are copied one by one through TypeUtils.Clone rather than shared by
	            // reference. The cast assumes each copy is still a MonitoringFilter.
	            clone.Add((MonitoringFilter)TypeUtils.Clone(this[ii]));
            }
            return clone;
        }
    }
}
