using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    #region CallRequestCollection Class
    /// <summary>
    /// A collection of CallRequest objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfCallRequest", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "CallRequest")]
    public class CallRequestCollection : System.Collections.Generic.List<CallRequest>, ICloneable
    {
        #region Public Methods
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public CallRequestCollection() { }

        /// <summary>
        /// Initializes an empty collection with the specified capacity.
        /// </summary>
        /// <param name="capacity">The initial capacity of the collection.</param>
        public CallRequestCollection(int capacity) : base(capacity) { }

        /// <summary>
        /// Initializes the collection from another collection.
        /// </summary>
        /// <param name="collection">The collection to copy into this collection.</param>
        public CallRequestCollection(System.Collections.Generic.IEnumerable<CallRequest> collection) : base(collection) { }

        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The array to convert.</param>
        /// <returns>The collection.</returns>
        public static implicit operator CallRequestCollection(CallRequest[] values)
        {
            // A null array yields an empty collection instead of null, so callers of the implicit
            // conversion can enumerate without a check.
            if (values != null)
            {
                // References are copied into a new list; later slot changes in the array do not
                // affect it.
                return new CallRequestCollection(values);
            }

            return new CallRequestCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">The collection to convert.</param>
        /// <returns>The array.</returns>
        public static explicit operator CallRequest[](CallRequestCollection values)
        {
            // A null collection gives a null array here, unlike the reverse conversion, which
            // turns null into an empty collection.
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
            // Presized to Count so appending the copies never regrows the list; order is kept.
            CallRequestCollection clone = new CallRequestCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {                
                clone.Add((CallRequest)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endregion
}
