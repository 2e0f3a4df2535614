/*
 * Wraps a list of HistoryData entries that serializes as ListOfHistoryData, each item named
 * HistoryData, in the data contract namespace given on the class. It converts from arrays
 * implicitly and to arrays explicitly, and Clone produces a separate list of the same length.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    ///<summary>
    /// A collection of HistoryData.
    ///</summary>
    [CollectionDataContract(Name = "ListOfHistoryData", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "HistoryData")]
    public class HistoryDataCollection : List<HistoryData>, ICloneable
    {
        #region Public Constructors
        public HistoryDataCollection() : base()
        {}

        public HistoryDataCollection(int capacity) : base(capacity)
        {}

        public HistoryDataCollection(IEnumerable<HistoryData> collection) : base(collection)
        {}
        #endregion

        #region Public Members
        /// <summary>
        /// Null input is turned into an empty collection, so this conversion never hands back null.
        /// </summary>
        public static implicit operator HistoryDataCollection(HistoryData[] values)
        {
            if (values != null)
            {
                return new HistoryDataCollection(values);
            }
            
            return new HistoryDataCollection();
        }
        
        public static explicit operator HistoryData[](HistoryDataCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }
            
            return null;
        }

        public object Clone()
        {
            var clone = new HistoryDataCollection(Count);
            
            for (int ii = 0; ii < Count; ii++)
            {
                // Elements are copied by index in the original order; the cast throws if
                // TypeUtils.Clone returns an object of another type.
                clone.Add((HistoryData)TypeUtils.Clone(this[ii]));
            }
            
            return clone;
        }
        #endregion
    }
}
