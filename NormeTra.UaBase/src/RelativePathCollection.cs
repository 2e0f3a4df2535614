using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A collection of RelativePath objects.
    /// </summary>
    [CollectionDataContract(Name="ListOfRelativePath", Namespace=Namespaces.OpcUaTypes, ItemName="RelativePath")]
    public class RelativePathCollection : List<RelativePath>, ICloneable
    {
        #region Public Methods
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public RelativePathCollection() {}

        /// <summary>
        /// Initializes an empty collection with a specified initial capacity.
        /// </summary>
        public RelativePathCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with a list of objects.
        /// </summary>
        public RelativePathCollection(IEnumerable<RelativePath> collection) : base(collection) {}
        #endregion

        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator RelativePathCollection(RelativePath[] values)
        {
            // A null array becomes an empty collection, so the implicit conversion never yields
            // null.
            if (values != null)
            {
                // The list constructor copies the element references from the array. Later changes
                // to the array do not show up in the collection.
                return new RelativePathCollection(values);
            }

            return new RelativePathCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator RelativePath[](RelativePathCollection values)
        {
            // Round trip is not symmetric: a null array turns into an empty collection, which
            // turns back into an empty array, never null.
            if (values != null)
            {
                // ToArray returns a new array that shares the same path objects, so it is a
                // shallow copy.
                return values.ToArray();
            }

            // Only a null collection gives a null array.
            return null;
        }
        #endregion
        #region ICloneable Members
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            // Capacity is preset to Count so adding the copies never regrows the backing array.
            RelativePathCollection clone = new RelativePathCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                // Each path is cloned on its own, so editing a copied path leaves the source
                // untouched. The cast throws if the clone comes back as a different type.
                clone.Add((RelativePath)TypeUtils.Clone(this[ii]));
            }

            // The clone keeps the source order because elements are added by ascending index.
            return clone;
        }
        #endregion
    }
}
