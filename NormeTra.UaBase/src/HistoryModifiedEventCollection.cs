/*
 * Holds HistoryModifiedEvent values as a list serialized under the name
 * ListOfHistoryModifiedEvent, one HistoryModifiedEvent item per entry, in the namespace set on the
 * attribute. Arrays are converted in implicitly and out explicitly, and Clone returns a fresh list
 * whose entries come from TypeUtils.Clone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    ///<summary>
    /// A collection of HistoryModifiedEvent.
    ///</summary>
    [CollectionDataContract(Name = "ListOfHistoryModifiedEvent", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "HistoryModifiedEvent")]
    public class HistoryModifiedEventCollection : List<HistoryModifiedEvent>, ICloneable
    {
        #region Public Constructors
        public HistoryModifiedEventCollection() : base()
        {}

        public HistoryModifiedEventCollection(int capacity) : base(capacity)
        {}

        public HistoryModifiedEventCollection(IEnumerable<HistoryModifiedEvent> collection) : base(collection)
        {}
        #endregion

        #region Public Members
        /// <summary>
        /// Null in yields an empty list, so a null array and an empty array convert to equivalent
        /// collections.
        /// </summary>
        public static implicit operator HistoryModifiedEventCollection(HistoryModifiedEvent[] values)
        {
            if (values != null)
            {
                return new HistoryModifiedEventCollection(values);
            }
            
            return new HistoryModifiedEventCollection();
        }
        
        /// <summary>
        /// Null out yields null; otherwise ToArray copies the entries into a new array in list
        /// order.
        /// </summary>
        public static explicit operator HistoryModifiedEvent[](HistoryModifiedEventCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }
            
            return null;
        }

        public object Clone()
        {
            var clone = new HistoryModifiedEventCollection(Count);
            
            for (int ii = 0; ii < Count; ii++)
            {
                clone.Add((HistoryModifiedEvent)TypeUtils.Clone(this[ii]));
            }
            
            return clone;
        }
        #endregion
    }
}
