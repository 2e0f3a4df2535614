using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace NormeTra.UaBase
{
    #region HistoryUpdateResponseCollection Class

    /// <summary>
    /// A collection of HistoryUpdateResponse objects.
    /// </summary>
    [System.Runtime.Serialization.CollectionDataContract(Name = "ListOfHistoryUpdateResponse", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "HistoryUpdateResponse")]
    public class HistoryUpdateResponseCollection : List<HistoryUpdateResponse>, ICloneable
    {
        #region Constructors

        /// <summary>
        /// Initializes the collection with default values.
        /// </summary>
        public HistoryUpdateResponseCollection() { }

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public HistoryUpdateResponseCollection(int capacity) : base(capacity) { }

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        public HistoryUpdateResponseCollection(IEnumerable<HistoryUpdateResponse> collection) : base(collection) { }
        #endregion
        
        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator HistoryUpdateResponseCollection(HistoryUpdateResponse[] values)
        {
            // Null becomes an empty collection, so code that holds the implicit result never
            // receives null.
            if (values != null)
            {
                return new HistoryUpdateResponseCollection(values);
            }

            return new HistoryUpdateResponseCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator HistoryUpdateResponse[](HistoryUpdateResponseCollection values)
        {
            // The reverse conversion keeps null as null; only the array-to-collection direction
            // replaces null with an empty value.
            if (values != null)
            {
                // ToArray yields a new array with the same element references, in the same order.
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
            // Presized to Count, the clone needs no reallocation while the loop fills it.
            HistoryUpdateResponseCollection clone = new HistoryUpdateResponseCollection(Count);

            for (int ii = 0; ii < Count; ii++)
            {
                // Each response is copied through TypeUtils.Clone, so the clone holds separate
                // objects; the cast requires Clone to return this same element type.
                clone.Add((HistoryUpdateResponse)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endregion
}
