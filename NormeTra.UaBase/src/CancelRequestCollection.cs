using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    #region CancelRequestCollection Class
    /// <summary>
    /// A collection of CancelRequest objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfCancelRequest", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "CancelRequest")]
    public class CancelRequestCollection : System.Collections.Generic.List<CancelRequest>, ICloneable
    {
        #region Public Methods
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public CancelRequestCollection() { }

        /// <summary>
        /// Initializes an empty collection with the specified capacity.
        /// </summary>
        /// <param name="capacity">The initial capacity of the collection.</param>
        public CancelRequestCollection(int capacity) : base(capacity) { }

        /// <summary>
        /// Initializes the collection from another collection.
        /// </summary>
        /// <param name="collection">The collection to copy into this collection.</param>
        public CancelRequestCollection(System.Collections.Generic.IEnumerable<CancelRequest> collection) : base(collection) { }

        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The array to convert.</param>
        /// <returns>The collection.</returns>
        public static implicit operator CancelRequestCollection(CancelRequest[] values)
        {
            // Null becomes an empty collection, not null, so the implicit conversion always gives
            // an enumerable result.
            if (values != null)
            {
                // The list constructor copies element references; later changes to the array's
                // slots are not seen here.
                return new CancelRequestCollection(values);
            }

            return new CancelRequestCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">The collection to convert.</param>
        /// <returns>The array.</returns>
        public static explicit operator CancelRequest[](CancelRequestCollection values)
        {
            // A null collection stays null, unlike the reverse conversion, so a null array passed
            // through both operators comes back empty.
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
            // Sized to Count so no reallocation happens while the copies are added, and the
            // original order is kept.
            CancelRequestCollection clone = new CancelRequestCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {                
                clone.Add((CancelRequest)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endregion
}
