using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace NormeTra.UaBase
{
    #region HistoryUpdateResultCollection Class

    /// <summary>
    /// A collection of HistoryUpdateResult objects.
    /// </summary>
    [System.Runtime.Serialization.CollectionDataContract(Name = "ListOfHistoryUpdateResult", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "HistoryUpdateResult")]
    public class HistoryUpdateResultCollection : List<HistoryUpdateResult>, ICloneable
    {
        #region Constructors

        /// <summary>
        /// Initializes the collection with default values.
        /// </summary>
        public HistoryUpdateResultCollection() { }

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public HistoryUpdateResultCollection(int capacity) : base(capacity) { }

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        public HistoryUpdateResultCollection(IEnumerable<HistoryUpdateResult> collection) : base(collection) { }
        #endregion
        
        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator HistoryUpdateResultCollection(HistoryUpdateResult[] values)
        {
            // A null array produces an empty collection, so the implicit conversion never hands
            // back null.
            if (values != null)
            {
                return new HistoryUpdateResultCollection(values);
            }

            return new HistoryUpdateResultCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator HistoryUpdateResult[](HistoryUpdateResultCollection values)
        {
            // A null collection stays null as an array, so converting null one way and back does
            // not restore null.
            if (values != null)
            {
                // The new array keeps the source order, so each result stays at the same index as
                // in the collection.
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
            // Capacity equals Count because exactly one cloned entry is added per source element.
            HistoryUpdateResultCollection clone = new HistoryUpdateResultCollection(Count);

            for (int ii = 0; ii < Count; ii++)
            {
                // TypeUtils.Clone copies each result, so the clone and the source share no result
                // instances; the cast requires the returned object to be a HistoryUpdateResult.
                clone.Add((HistoryUpdateResult)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endregion
}
