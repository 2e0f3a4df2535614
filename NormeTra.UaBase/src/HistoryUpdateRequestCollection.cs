using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace NormeTra.UaBase
{
    #region HistoryUpdateRequestCollection Class

    /// <summary>
    /// A collection of HistoryUpdateRequest objects.
    /// </summary>
    [System.Runtime.Serialization.CollectionDataContract(Name = "ListOfHistoryUpdateRequest", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "HistoryUpdateRequest")]
    public class HistoryUpdateRequestCollection : List<HistoryUpdateRequest>, ICloneable
    {
        #region Constructors

        /// <summary>
        /// Initializes the collection with default values.
        /// </summary>
        public HistoryUpdateRequestCollection() { }

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public HistoryUpdateRequestCollection(int capacity) : base(capacity) { }

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        public HistoryUpdateRequestCollection(IEnumerable<HistoryUpdateRequest> collection) : base(collection) { }
        #endregion
        
        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator HistoryUpdateRequestCollection(HistoryUpdateRequest[] values)
        {
            // A null array yields an empty collection, never null, so the implicit conversion is
            // safe to enumerate.
            if (values != null)
            {
                return new HistoryUpdateRequestCollection(values);
            }

            return new HistoryUpdateRequestCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator HistoryUpdateRequest[](HistoryUpdateRequestCollection values)
        {
            // A null collection converts to a null array, so the round trip from a null array
            // gives an empty array, not null.
            if (values != null)
            {
                // The returned array is a new array, so adding or removing entries in it does not
                // touch the collection.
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
            // Capacity is set to Count up front because the loop adds exactly one entry per source
            // element.
            HistoryUpdateRequestCollection clone = new HistoryUpdateRequestCollection(Count);

            for (int ii = 0; ii < Count; ii++)
            {
                // Elements are cloned one by one through TypeUtils.Clone, so editing a cloned
                // request leaves the original unchanged.
                clone.Add((HistoryUpdateRequest)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endregion
}
