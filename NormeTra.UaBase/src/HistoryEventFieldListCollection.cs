/*
 * Stores HistoryEventFieldList entries in order and serializes them as a
 * ListOfHistoryEventFieldList element containing HistoryEventFieldList items. Code can assign a
 * HistoryEventFieldList array directly, cast back to an array when needed, and call Clone to get a
 * new list filled with TypeUtils.Clone results.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    ///<summary>
    /// A collection of HistoryEventFieldList.
    ///</summary>
    [CollectionDataContract(Name = "ListOfHistoryEventFieldList", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "HistoryEventFieldList")]
    public class HistoryEventFieldListCollection : List<HistoryEventFieldList>, ICloneable
    {
        #region Public Constructors
        public HistoryEventFieldListCollection() : base()
        {}

        public HistoryEventFieldListCollection(int capacity) : base(capacity)
        {}

        public HistoryEventFieldListCollection(IEnumerable<HistoryEventFieldList> collection) : base(collection)
        {}
        #endregion

        #region Public Members
        /// <summary>
        /// The array constructor copies the elements into the new list, so later changes to the
        /// array's slots do not reach the collection; null gives an empty one.
        /// </summary>
        public static implicit operator HistoryEventFieldListCollection(HistoryEventFieldList[] values)
        {
            if (values != null)
            {
                return new HistoryEventFieldListCollection(values);
            }
            
            return new HistoryEventFieldListCollection();
        }
        
        public static explicit operator HistoryEventFieldList[](HistoryEventFieldListCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }
            
            return null;
        }

        public object Clone()
        {
            // Preallocating Count slots lets the loop add every element without resizing.
            var clone = new HistoryEventFieldListCollection(Count);
            
            for (int ii = 0; ii < Count; ii++)
            {
                clone.Add((HistoryEventFieldList)TypeUtils.Clone(this[ii]));
            }
            
            return clone;
        }
        #endregion
    }
}
