using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    #region CallMethodResultCollection Class
    /// <summary>
    /// A collection of CallMethodResult objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfCallMethodResult", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "CallMethodResult")]
    public class CallMethodResultCollection : System.Collections.Generic.List<CallMethodResult>, ICloneable
    {
        #region Public Methods
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public CallMethodResultCollection() { }

        /// <summary>
        /// Initializes an empty collection with the specified capacity.
        /// </summary>
        /// <param name="capacity">The initial capacity of the collection.</param>
        public CallMethodResultCollection(int capacity) : base(capacity) { }

        /// <summary>
        /// Initializes the collection from another collection.
        /// </summary>
        /// <param name="collection">The collection to copy into this collection.</param>
        public CallMethodResultCollection(System.Collections.Generic.IEnumerable<CallMethodResult> collection) : base(collection) { }

        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The array to convert.</param>
        /// <returns>The collection.</returns>
        public static implicit operator CallMethodResultCollection(CallMethodResult[] values)
        {
            // A null array produces an empty collection, which the Results setter and decoding of
            // CallResponse depend on to avoid null lists.
            if (values != null)
            {
                // The constructor copies references only, so the array and the collection hold the
                // same result objects.
                return new CallMethodResultCollection(values);
            }

            return new CallMethodResultCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">The collection to convert.</param>
        /// <returns>The array.</returns>
        public static explicit operator CallMethodResult[](CallMethodResultCollection values)
        {
            // Null stays null in this direction, unlike the array-to-collection conversion, so a
            // null array round-tripped comes back empty.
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
            // Capacity equals Count so no regrowth happens while the copies are appended in the
            // original order.
            CallMethodResultCollection clone = new CallMethodResultCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {                
                clone.Add((CallMethodResult)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endregion
}
