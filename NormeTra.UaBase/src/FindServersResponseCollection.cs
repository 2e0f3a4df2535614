using System;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A collection of FindServersResponse objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfFindServersResponse", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "FindServersResponse")]
    public class FindServersResponseCollection : List<FindServersResponse>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection.
        /// </summary>
        public FindServersResponseCollection() {}
        
        /// <summary>
        /// Initializes the collection with the specified size.
        /// </summary>
        public FindServersResponseCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified values.
        /// </summary>
        public FindServersResponseCollection(IEnumerable<FindServersResponse> collection) : base(collection) {}

        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator FindServersResponseCollection(FindServersResponse[] values)
        {
            // A null array gives an empty collection, so code receiving the implicit conversion
            // need not check for null.
            if (values != null)
            {
                // Only references are copied from the array; the response objects are the same
                // instances.
                return new FindServersResponseCollection(values);
            }
            
            return new FindServersResponseCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator FindServersResponse[](FindServersResponseCollection values)
        {
            // Null maps back to null here, while the array-to-collection conversion maps null to
            // empty, so null is not preserved across a round trip.
            if (values != null)
            {
                // The returned array is new, but its elements are the list's own items.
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
            // Presizing with Count saves reallocations as the loop adds one clone per item.
            FindServersResponseCollection clone = new FindServersResponseCollection(Count);
            
            for (int ii = 0; ii < Count; ii++) 
            {
                // TypeUtils.Clone copies each response, keeping the same order; the cast assumes
                // the copy is still a FindServersResponse.
                clone.Add((FindServersResponse)TypeUtils.Clone(this[ii]));
            }
            
            return clone;
        }
        #endregion
    }
}
