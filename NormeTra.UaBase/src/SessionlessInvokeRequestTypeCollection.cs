using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    /// <summary>
    ///   A collection of SessionlessInvokeRequestType.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1034:NestedTypesShouldNotBeVisible")]
    [CollectionDataContract(Name = "ListOfSessionlessInvokeRequestType", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "SessionlessInvokeRequestType")]
    [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
    public class SessionlessInvokeRequestTypeCollection : List<SessionlessInvokeRequestType>, ICloneable
    {
        #region Constructors
        /// <summary>
        ///   Initializes a new instance of the <see cref="SessionlessInvokeRequestTypeCollection"/> class.
        /// </summary>
        public SessionlessInvokeRequestTypeCollection() { }
        
        /// <summary>
        ///   Initializes a new instance of the <see cref="SessionlessInvokeRequestTypeCollection"/> class.
        /// </summary>
        /// <param name="capacity">The capacity of the initial list of items
        ///   inside the collection.</param>
        public SessionlessInvokeRequestTypeCollection(int capacity) : base(capacity) { }
        
        /// <summary>
        ///   Initializes a new instance of the <see cref="SessionlessInvokeRequestTypeCollection"/> class.
        /// </summary>
        /// <param name="collection">A collection of objects to add to this collection.</param>
        public SessionlessInvokeRequestTypeCollection(IEnumerable<SessionlessInvokeRequestType> collection) : base(collection) { }
        #endregion

        #region Static Operators
        /// <summary>
        ///   Converts an array to a collection.
        /// </summary>
        public static implicit operator SessionlessInvokeRequestTypeCollection(SessionlessInvokeRequestType[] values)
        {
            // Null input yields an empty collection, not null, so code receiving it through an
            // implicit conversion can enumerate it without a null check.
            if (values != null)
            {
                // Only the array slots are copied; the request objects themselves are shared with
                // the array.
                return new SessionlessInvokeRequestTypeCollection(values);
            }

            // The reverse conversion does not mirror this; it keeps null as null, so converting
            // null here and back gives an empty array.
            return new SessionlessInvokeRequestTypeCollection();
        }

        /// <summary>
        ///   Converts a collection to an array.
        /// </summary>
        public static explicit operator SessionlessInvokeRequestType[](SessionlessInvokeRequestTypeCollection values)
        {
            if (values != null)
            {
                // A fresh array is returned, so resizing it does not change this collection,
                // though its elements are shared.
                return values.ToArray();
            }

            // Null maps to null in this direction.
            return null;
        }
        #endregion

        #region ICloneable Members
        /// <summary>
        ///   Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            // Sizing the clone to Count up front means two items take one allocation instead of
            // growing the list.
            SessionlessInvokeRequestTypeCollection clone = new SessionlessInvokeRequestTypeCollection(this.Count);
            for (int ii = 0; ii < this.Count; ii++)
            {
                // Every request is cloned separately to make the copy deep, in the same order. The
                // cast fails if TypeUtils.Clone returns some other type.
                clone.Add((SessionlessInvokeRequestType)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
}
