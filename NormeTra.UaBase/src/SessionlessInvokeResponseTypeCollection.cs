using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    /// <summary>
    ///   A collection of SessionlessInvokeResponseType.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1034:NestedTypesShouldNotBeVisible")]
    [CollectionDataContract(Name = "ListOfSessionlessInvokeResponseType", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "SessionlessInvokeResponseType")]
    [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
    public class SessionlessInvokeResponseTypeCollection : List<SessionlessInvokeResponseType>, ICloneable
    {
        #region Constructors
        /// <summary>
        ///   Initializes a new instance of the <see cref="SessionlessInvokeResponseTypeCollection"/> class.
        /// </summary>
        public SessionlessInvokeResponseTypeCollection() { }
        
        /// <summary>
        ///   Initializes a new instance of the <see cref="SessionlessInvokeResponseTypeCollection"/> class.
        /// </summary>
        /// <param name="capacity">The capacity of the initial list of items
        ///   inside the collection.</param>
        public SessionlessInvokeResponseTypeCollection(int capacity) : base(capacity) { }
        
        /// <summary>
        ///   Initializes a new instance of the <see cref="SessionlessInvokeResponseTypeCollection"/> class.
        /// </summary>
        /// <param name="collection">A collection of objects to add to this collection.</param>
        public SessionlessInvokeResponseTypeCollection(IEnumerable<SessionlessInvokeResponseType> collection) : base(collection) { }
        #endregion

        #region Static Operators
        /// <summary>
        ///   Converts an array to a collection.
        /// </summary>
        public static implicit operator SessionlessInvokeResponseTypeCollection(SessionlessInvokeResponseType[] values)
        {
            // A null array is turned into an empty collection, never null, so an implicit
            // conversion cannot introduce a null list.
            if (values != null)
            {
                // Element references are copied, not the responses themselves; changing a response
                // through the array also changes it here.
                return new SessionlessInvokeResponseTypeCollection(values);
            }

            // This is not symmetric with the conversion to an array, which returns null for null;
            // null in, empty collection out, empty array back.
            return new SessionlessInvokeResponseTypeCollection();
        }

        /// <summary>
        ///   Converts a collection to an array.
        /// </summary>
        public static explicit operator SessionlessInvokeResponseType[](SessionlessInvokeResponseTypeCollection values)
        {
            if (values != null)
            {
                // The returned array is new, so adding to this collection afterwards does not
                // change it; its elements are the same objects.
                return values.ToArray();
            }

            // A null collection converts to null, not to an empty array.
            return null;
        }
        #endregion

        #region ICloneable Members
        /// <summary>
        ///   Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            // Capacity equals Count so the loop fills the clone without resizing, e.g. three items
            // need exactly three slots.
            SessionlessInvokeResponseTypeCollection clone = new SessionlessInvokeResponseTypeCollection(this.Count);
            for (int ii = 0; ii < this.Count; ii++)
            {
                // Each response is deep-copied through TypeUtils.Clone so the clone and this list
                // share no element objects, and the order is kept. The cast throws if the copy is
                // of another type.
                clone.Add((SessionlessInvokeResponseType)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
}
