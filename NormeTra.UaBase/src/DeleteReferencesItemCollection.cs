using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A collection of DeleteReferencesItem objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfDeleteReferencesItem", 
        Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", 
        ItemName = "DeleteReferencesItem")]
    public class DeleteReferencesItemCollection : List<DeleteReferencesItem>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="DeleteReferencesItemCollection"/> class.
        /// </summary>
        public DeleteReferencesItemCollection()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeleteReferencesItemCollection"/> class.
        /// </summary>
        /// <param name="capacity">The minimum initial capacity of the list.</param>
        public DeleteReferencesItemCollection(int capacity) : base(capacity)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeleteReferencesItemCollection"/> class.
        /// </summary>
        /// <param name="collection">The collection to copy.</param>
        public DeleteReferencesItemCollection(IEnumerable<DeleteReferencesItem> collection) : base(collection)
        {
        }
        #endregion

        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The values to convert.</param>
        public static implicit operator DeleteReferencesItemCollection(DeleteReferencesItem[] values)
        {
            // A null array becomes an empty collection instead of null, so an implicit assignment
            // never hands back a null list.
            if (values != null)
            {
                // The new list copies the array's element references; later reassigning an array
                // slot does not affect the collection.
                return new DeleteReferencesItemCollection(values);
            }

            return new DeleteReferencesItemCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">The values to convert.</param>
        public static explicit operator DeleteReferencesItem[](DeleteReferencesItemCollection values)
        {
            // This is the reverse of the implicit conversion, but not its mirror: a null
            // collection becomes a null array, not an empty one.
            if (values != null)
            {
                // ToArray returns a new array holding references to the same items, so changing an
                // item is seen through both.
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
            // The clone is sized to Count in advance, so adding every item causes no reallocation.
            DeleteReferencesItemCollection clone = new DeleteReferencesItemCollection(Count);

            for (int ii = 0; ii < Count; ii++)
            {
                // Each item is passed through TypeUtils.Clone so the clone does not share items
                // with this list. The cast throws InvalidCastException if another type comes back.
                clone.Add((DeleteReferencesItem)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
}
