namespace NormeTra.UaBase
{
    #region ViewDescriptionCollection Class
    /// <summary>
    /// A collection of ViewDescription objects.
    /// </summary>
    [System.Runtime.Serialization.CollectionDataContract(Name = "ListOfViewDescription", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="ViewDescription")]
    public class ViewDescriptionCollection : System.Collections.Generic.List<ViewDescription>, System.ICloneable
    {
        #region Constructors

        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public ViewDescriptionCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public ViewDescriptionCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        public ViewDescriptionCollection(System.Collections.Generic.IEnumerable<ViewDescription> collection) : base(collection) {}
        #endregion
        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The values.</param>
        public static implicit operator ViewDescriptionCollection(ViewDescription[] values)
        {
            // A null array yields an empty collection rather than null, so callers that assign
            // from a null array always get a usable list.
            if (values != null)
            {
                // The cast selects the enumerable constructor, which copies the elements; later
                // changes to the source array do not reach the collection.
                return new ViewDescriptionCollection((System.Collections.Generic.IEnumerable<ViewDescription>)values);
            }

            return new ViewDescriptionCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">The values.</param>
        public static explicit operator ViewDescription[](ViewDescriptionCollection values)
        {
            // The reverse conversion is not symmetric: a null collection stays null instead of
            // becoming an empty array.
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }
        #endregion

        #region ICloneable Members

        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            // Presizing to Count avoids regrowth while the items are added.
            ViewDescriptionCollection clone = new ViewDescriptionCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                // Each item is copied through TypeUtils.Clone, so the clone shares no item
                // references with this collection; the cast assumes the copy keeps the
                // ViewDescription type.
                clone.Add((ViewDescription)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endregion
}
