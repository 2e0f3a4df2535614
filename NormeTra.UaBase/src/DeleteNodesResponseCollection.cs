using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A collection of DeleteNodesResponse objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfDeleteNodesResponse", 
        Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", 
        ItemName = "DeleteNodesResponse")]
    public class DeleteNodesResponseCollection : List<DeleteNodesResponse>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="DeleteNodesResponseCollection"/> class.
        /// </summary>
        public DeleteNodesResponseCollection()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeleteNodesResponseCollection"/> class.
        /// </summary>
        /// <param name="capacity">The minimum initial capacity of the list.</param>
        public DeleteNodesResponseCollection(int capacity) : base(capacity)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeleteNodesResponseCollection"/> class.
        /// </summary>
        /// <param name="collection">The collection to copy.</param>
        public DeleteNodesResponseCollection(IEnumerable<DeleteNodesResponse> collection) : base(collection)
        {
        }
        #endregion

        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The values to convert.</param>
        public static implicit operator DeleteNodesResponseCollection(DeleteNodesResponse[] values)
        {
            // A null array becomes an empty collection, never null, so the result can be
            // enumerated without a check.
            if (values != null)
            {
                // The list constructor copies element references into new storage, so replacing a
                // slot in the array afterwards leaves the collection unchanged.
                return new DeleteNodesResponseCollection(values);
            }

            return new DeleteNodesResponseCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">The values to convert.</param>
        public static explicit operator DeleteNodesResponse[](DeleteNodesResponseCollection values)
        {
            // A null collection gives a null array. This differs from the implicit conversion,
            // which turns a null array into an empty collection.
            if (values != null)
            {
                // ToArray allocates a new array, but the items in it are the same objects as those
                // in the collection.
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
            // Capacity is set to Count up front, so the loop below fills the list without it
            // growing.
            DeleteNodesResponseCollection clone = new DeleteNodesResponseCollection(Count);

            for (int ii = 0; ii < Count; ii++)
            {
                // Items are copied one by one through TypeUtils.Clone instead of sharing
                // references. The cast throws if that call returns a different type.
                clone.Add((DeleteNodesResponse)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
}
