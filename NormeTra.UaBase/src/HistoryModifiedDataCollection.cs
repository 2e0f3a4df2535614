/*
 * Represents an ordered list of HistoryModifiedData that the data contract serializer reads and
 * writes as ListOfHistoryModifiedData with HistoryModifiedData items. An implicit conversion
 * accepts arrays, an explicit one produces arrays, and Clone builds a new list from per-element
 * TypeUtils.Clone calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    ///<summary>
    /// A collection of HistoryModifiedData.
    ///</summary>
    [CollectionDataContract(Name = "ListOfHistoryModifiedData", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "HistoryModifiedData")]
    public class HistoryModifiedDataCollection : List<HistoryModifiedData>, ICloneable
    {
        #region Public Constructors
        public HistoryModifiedDataCollection() : base()
        {}

        public HistoryModifiedDataCollection(int capacity) : base(capacity)
        {}

        public HistoryModifiedDataCollection(IEnumerable<HistoryModifiedData> collection) : base(collection)
        {}
        #endregion

        #region Public Members
        /// <summary>
        /// Null arrays become empty collections.
        /// </summary>
        public static implicit operator HistoryModifiedDataCollection(HistoryModifiedData[] values)
        {
            if (values != null)
            {
                return new HistoryModifiedDataCollection(values);
            }
            
            return new HistoryModifiedDataCollection();
        }
        
        /// <summary>
        /// For example, an empty collection yields a zero-length array, while a null reference
        /// yields null.
        /// </summary>
        public static explicit operator HistoryModifiedData[](HistoryModifiedDataCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }
            
            return null;
        }

        /// <summary>
        /// Returns object to satisfy ICloneable; the copy has the same Count and order as this
        /// list.
        /// </summary>
        public object Clone()
        {
            var clone = new HistoryModifiedDataCollection(Count);
            
            for (int ii = 0; ii < Count; ii++)
            {
                clone.Add((HistoryModifiedData)TypeUtils.Clone(this[ii]));
            }
            
            return clone;
        }
        #endregion
    }
}
