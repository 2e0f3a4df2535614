using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    #region CancelResponseCollection Class
    /// <summary>
    /// A collection of CancelResponse objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfCancelResponse", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "CancelResponse")]
    public class CancelResponseCollection : System.Collections.Generic.List<CancelResponse>, ICloneable
    {
        #region Public Methods
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public CancelResponseCollection() { }

        /// <summary>
        /// Initializes an empty collection with the specified capacity.
        /// </summary>
        /// <param name="capacity">The initial capacity of the collection.</param>
        public CancelResponseCollection(int capacity) : base(capacity) { }

        /// <summary>
        /// Initializes the collection from another collection.
        /// </summary>
        /// <param name="collection">The collection to copy into this collection.</param>
        public CancelResponseCollection(System.Collections.Generic.IEnumerable<CancelResponse> collection) : base(collection) { }

        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The array to convert.</param>
        /// <returns>The collection.</returns>
        public static implicit operator CancelResponseCollection(CancelResponse[] values)
        {
            // A null array converts to an empty collection rather than null, so callers never
            // receive a null list from this operator.
            if (values != null)
            {
                // Only references are copied; replacing an array slot later leaves this collection
                // unchanged.
                return new CancelResponseCollection(values);
            }

            return new CancelResponseCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">The collection to convert.</param>
        /// <returns>The array.</returns>
        public static explicit operator CancelResponse[](CancelResponseCollection values)
        {
            // In this direction null stays null, unlike the array-to-collection conversion, so a
            // round trip turns null into empty.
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
            // Capacity is set to Count so the loop appends every copy without regrowing, keeping
            // the original order.
            CancelResponseCollection clone = new CancelResponseCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {                
                clone.Add((CancelResponse)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endregion
}
