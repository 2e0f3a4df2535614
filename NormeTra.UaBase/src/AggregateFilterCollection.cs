using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A collection of AggregateFilter objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfAggregateFilter", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "AggregateFilter")]
    public class AggregateFilterCollection : List<AggregateFilter>, ICloneable
    {
        /// <summary cref="List{AggregateFilter}.List()" />
        public AggregateFilterCollection() { }

        /// <summary cref="List{AggregateFilter}.List(int)" />
        public AggregateFilterCollection(int capacity) : base(capacity) { }

        /// <summary cref="List{AggregateFilter}.List(IEnumerable{AggregateFilter})" />
        public AggregateFilterCollection(IEnumerable<AggregateFilter> collection) : base(collection) { }

        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The values.</param>
        public static implicit operator AggregateFilterCollection(AggregateFilter[] values)
        {
            if (values != null)
            {
                // Element references are copied into a new list, so later changes to the array's
                // slots are not seen here.
                return new AggregateFilterCollection(values);
            }

            // A null array gives an empty collection rather than null, so callers always receive a
            // list they can enumerate.
            return new AggregateFilterCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">The values.</param>
        public static explicit operator AggregateFilter[](AggregateFilterCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            // Null stays null in this direction, so converting a null array in and back out yields
            // an empty array instead of null.
            return null;
        }

        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            // Capacity is set to Count, so adding the copies never makes the list reallocate.
            AggregateFilterCollection clone = new AggregateFilterCollection(Count);
            for (int ii = 0; ii < Count; ii++)
            {
	            // Each aggregate filter is copied via TypeUtils.Clone, which keeps the copy
	            // independent of the original items. The cast assumes the copy keeps the
	            // AggregateFilter type.
	            clone.Add((AggregateFilter)TypeUtils.Clone(this[ii]));
            }
            return clone;
        }
    }
}
