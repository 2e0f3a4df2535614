using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A collection of DeleteReferencesRequest objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfDeleteReferencesRequest", 
        Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", 
        ItemName = "DeleteReferencesRequest")]
    public class DeleteReferencesRequestCollection : List<DeleteReferencesRequest>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="DeleteReferencesRequestCollection"/> class.
        /// </summary>
        public DeleteReferencesRequestCollection()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeleteReferencesRequestCollection"/> class.
        /// </summary>
        /// <param name="capacity">The minimum initial capacity of the list.</param>
        public DeleteReferencesRequestCollection(int capacity) : base(capacity)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeleteReferencesRequestCollection"/> class.
        /// </summary>
        /// <param name="collection">The collection to copy.</param>
        public DeleteReferencesRequestCollection(IEnumerable<DeleteReferencesRequest> collection) : base(collection)
        {
        }
        #endregion

        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The values to convert.</param>
        public static implicit operator DeleteReferencesRequestCollection(DeleteReferencesRequest[] values)
        {
            // A null array yields an empty collection, not null. Code that converts implicitly can
            // enumerate the result directly.
            if (values != null)
            {
                // The list constructor copies the element references; reassigning an array slot
                // later does not change this collection.
                return new DeleteReferencesRequestCollection(values);
            }

            return new DeleteReferencesRequestCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">The values to convert.</param>
        public static explicit operator DeleteReferencesRequest[](DeleteReferencesRequestCollection values)
        {
            // A null collection converts to a null array, unlike the implicit conversion, where a
            // null array becomes an empty collection. A null array does not survive a round trip
            // through the collection.
            if (values != null)
            {
                // ToArray returns a fresh array, but its items are the same objects that the
                // collection holds.
                return values.ToArray();
            }

            return null;
        }
        #endregion

        #region IClonable Members
        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns>
        /// copy of instance
        /// </returns>
        public object Clone()
        {
            // Capacity is set to Count ahead of the loop, so the list never has to grow while
            // items are added.
            DeleteReferencesRequestCollection clone = new DeleteReferencesRequestCollection(Count);

            for (int ii = 0; ii < Count; ii++)
            {
                // Every item is copied through TypeUtils.Clone rather than shared by reference.
                // The cast throws if that call returns an object of another type.
                clone.Add((DeleteReferencesRequest)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
}
