using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A collection of DeleteReferencesResponse objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfDeleteReferencesResponse", 
        Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", 
        ItemName = "DeleteReferencesResponse")]
    public class DeleteReferencesResponseCollection : List<DeleteReferencesResponse>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="DeleteReferencesResponseCollection"/> class.
        /// </summary>
        public DeleteReferencesResponseCollection()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeleteReferencesResponseCollection"/> class.
        /// </summary>
        /// <param name="capacity">The minimum initial capacity of the list.</param>
        public DeleteReferencesResponseCollection(int capacity) : base(capacity)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeleteReferencesResponseCollection"/> class.
        /// </summary>
        /// <param name="collection">The collection to copy.</param>
        public DeleteReferencesResponseCollection(IEnumerable<DeleteReferencesResponse> collection) : base(collection)
        {
        }
        #endregion

        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The values to convert.</param>
        public static implicit operator DeleteReferencesResponseCollection(DeleteReferencesResponse[] values)
        {
            // A null array gives an empty collection rather than null, so an implicit conversion
            // always produces something that can be enumerated.
            if (values != null)
            {
                // The array's element references are copied into new list storage; later writes to
                // array slots are not seen here.
                return new DeleteReferencesResponseCollection(values);
            }

            return new DeleteReferencesResponseCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">The values to convert.</param>
        public static explicit operator DeleteReferencesResponse[](DeleteReferencesResponseCollection values)
        {
            // A null collection maps to a null array. The implicit conversion instead maps a null
            // array to an empty collection, so the two are not symmetric.
            if (values != null)
            {
                // ToArray gives a new array over the same item objects; changing an item through
                // either one shows in both.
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
            // Presetting the capacity to Count avoids any reallocation while the loop adds items.
            DeleteReferencesResponseCollection clone = new DeleteReferencesResponseCollection(Count);

            for (int ii = 0; ii < Count; ii++)
            {
                // Items are copied through TypeUtils.Clone so the clone keeps no item references
                // of its own. The cast throws InvalidCastException if another type is returned.
                clone.Add((DeleteReferencesResponse)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
}
