using System;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A collection of FindServersRequest objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfFindServersRequest", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "FindServersRequest")]
    public class FindServersRequestCollection : List<FindServersRequest>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection.
        /// </summary>
        public FindServersRequestCollection() {}
        
        /// <summary>
        /// Initializes the collection with the specified size.
        /// </summary>
        public FindServersRequestCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified values.
        /// </summary>
        public FindServersRequestCollection(IEnumerable<FindServersRequest> collection) : base(collection) {}

        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator FindServersRequestCollection(FindServersRequest[] values)
        {
            // A null array turns into an empty collection, so the implicit conversion never hands
            // back null.
            if (values != null)
            {
                // The array's references are copied into a new list; the request objects
                // themselves stay shared with the array.
                return new FindServersRequestCollection(values);
            }
            
            return new FindServersRequestCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator FindServersRequest[](FindServersRequestCollection values)
        {
            // A null collection maps to a null array, unlike the opposite direction, which maps
            // null to an empty collection.
            if (values != null)
            {
                // The new array holds the same item references as this list.
                return values.ToArray();
            }
            
            return null;
        }
        #endregion
        
        #region ICloneable Methods
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            // Capacity is set to Count because the loop adds exactly that many items.
            FindServersRequestCollection clone = new FindServersRequestCollection(Count);
            
            for (int ii = 0; ii < Count; ii++) 
            {
                // Items are cloned one by one through TypeUtils.Clone rather than shared, and the
                // order is kept by walking indices from zero upward.
                clone.Add((FindServersRequest)TypeUtils.Clone(this[ii]));
            }
            
            return clone;
        }
        #endregion
    }
}
