using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A collection of DataChangeFilter objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfDataChangeFilter", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "DataChangeFilter")]
    public class DataChangeFilterCollection : List<DataChangeFilter>, ICloneable
    {
        /// <summary cref="List{DataChangeFilter}.List()" />
        public DataChangeFilterCollection() { }

        /// <summary cref="List{DataChangeFilter}.List(int)" />
        public DataChangeFilterCollection(int capacity) : base(capacity) { }

        /// <summary cref="List{DataChangeFilter}.List(IEnumerable{DataChangeFilter})" />
        public DataChangeFilterCollection(IEnumerable<DataChangeFilter> collection) : base(collection) { }

        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The values.</param>
        public static implicit operator DataChangeFilterCollection(DataChangeFilter[] values)
        {
            if (values != null)
            {
                // The constructor copies the element references into a new list, leaving the
                // source array free to change without affecting this collection.
                return new DataChangeFilterCollection(values);
            }

            // A null array produces an empty collection, never a null one.
            return new DataChangeFilterCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">The values.</param>
        public static explicit operator DataChangeFilter[](DataChangeFilterCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            // A null collection converts to a null array, so a null array taken through this type
            // and back comes out empty rather than null.
            return null;
        }

        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            // The copy is preallocated to Count so the loop below never regrows it.
            DataChangeFilterCollection clone = new DataChangeFilterCollection(Count);
            for (int ii = 0; ii < Count; ii++)
            {
	            // Each filter is copied with TypeUtils.Clone rather than shared by reference. The
	            // cast assumes the copy is still a DataChangeFilter.
	            clone.Add((DataChangeFilter)TypeUtils.Clone(this[ii]));
            }
            return clone;
        }
    }
}
