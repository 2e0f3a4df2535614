using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    #region CallMethodRequestCollection Class
    /// <summary>
    /// A collection of CallMethodRequest objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfCallMethodRequest", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "CallMethodRequest")]
    public class CallMethodRequestCollection : System.Collections.Generic.List<CallMethodRequest>, ICloneable
    {
        #region Public Methods
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public CallMethodRequestCollection() { }

        /// <summary>
        /// Initializes an empty collection with the specified capacity.
        /// </summary>
        /// <param name="capacity">The initial capacity of the collection.</param>
        public CallMethodRequestCollection(int capacity) : base(capacity) { }

        /// <summary>
        /// Initializes the collection from another collection.
        /// </summary>
        /// <param name="collection">The collection to copy into this collection.</param>
        public CallMethodRequestCollection(System.Collections.Generic.IEnumerable<CallMethodRequest> collection) : base(collection) { }

        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The array to convert.</param>
        /// <returns>The collection.</returns>
        public static implicit operator CallMethodRequestCollection(CallMethodRequest[] values)
        {
            // Null maps to an empty collection, not null, so the implicit conversion always yields
            // something callers can enumerate.
            if (values != null)
            {
                // Element references are copied into the new list; replacing an array slot
                // afterwards leaves the collection unchanged.
                return new CallMethodRequestCollection(values);
            }

            return new CallMethodRequestCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">The collection to convert.</param>
        /// <returns>The array.</returns>
        public static explicit operator CallMethodRequest[](CallMethodRequestCollection values)
        {
            // Asymmetric with the implicit operator: a null collection converts to a null array,
            // so null only survives in this direction.
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        /// <returns>A deep copy of the collection.</returns>
        public object Clone()
        {
            // Sized to Count up front so the loop adds every copy without a reallocation; the
            // result has the same count and order.
            CallMethodRequestCollection clone = new CallMethodRequestCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {                
                clone.Add((CallMethodRequest)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endregion
}
