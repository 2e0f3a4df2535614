using System;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A collection of FindServersOnNetworkResponse objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfFindServersOnNetworkResponse", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "FindServersOnNetworkResponse")]
    public class FindServersOnNetworkResponseCollection : List<FindServersOnNetworkResponse>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection.
        /// </summary>
        public FindServersOnNetworkResponseCollection() {}
        
        /// <summary>
        /// Initializes the collection with the specified size.
        /// </summary>
        public FindServersOnNetworkResponseCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified values.
        /// </summary>
        public FindServersOnNetworkResponseCollection(IEnumerable<FindServersOnNetworkResponse> collection) : base(collection) {}

        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator FindServersOnNetworkResponseCollection(FindServersOnNetworkResponse[] values)
        {
            // A null array becomes an empty collection rather than null, so callers can always
            // enumerate the result of the implicit conversion.
            if (values != null)
            {
                // The base constructor copies the array's references into the list; later changes
                // to the array don't show here, but the items themselves are shared.
                return new FindServersOnNetworkResponseCollection(values);
            }
            
            return new FindServersOnNetworkResponseCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator FindServersOnNetworkResponse[](FindServersOnNetworkResponseCollection values)
        {
            // The conversions are asymmetric: a null collection yields a null array, while a null
            // array yields an empty collection, so a round trip does not preserve null.
            if (values != null)
            {
                // ToArray gives a new array of the same item references, not copies.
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
            // Presizing to Count avoids regrowth while the loop adds exactly Count items.
            FindServersOnNetworkResponseCollection clone = new FindServersOnNetworkResponseCollection(Count);
            
            for (int ii = 0; ii < Count; ii++) 
            {
                // Each item goes through TypeUtils.Clone, so the copy does not share item objects
                // with this list; the cast assumes the clone keeps the item type.
                clone.Add((FindServersOnNetworkResponse)TypeUtils.Clone(this[ii]));
            }
            
            return clone;
        }
        #endregion
    }
}
