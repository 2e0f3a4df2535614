namespace NormeTra.UaBase
{
    #region WriteResponseCollection Class
    /// <summary>
    /// A collection of WriteResponse objects.
    /// </summary>
    [System.Runtime.Serialization.CollectionDataContract(Name = "ListOfWriteResponse", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="WriteResponse")]
    public class WriteResponseCollection : System.Collections.Generic.List<WriteResponse>, System.ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public WriteResponseCollection() {}
        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public WriteResponseCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        public WriteResponseCollection(System.Collections.Generic.IEnumerable<WriteResponse> collection) : base(collection) {}
        #endregion

        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The values.</param>
        public static implicit operator WriteResponseCollection(WriteResponse[] values)
        {
            // A null array becomes an empty collection, never null, so implicit assignment always
            // produces a list.
            if (values != null)
            {
                // The explicit cast routes to the enumerable constructor, which copies the array's
                // elements into new list storage.
                return new WriteResponseCollection((System.Collections.Generic.IEnumerable<WriteResponse>)values);
            }

            return new WriteResponseCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">The values.</param>
        public static explicit operator WriteResponse[](WriteResponseCollection values)
        {
            // A null collection converts to a null array rather than an empty one, so callers of
            // this conversion must still check for null.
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
            // Sizing the clone to Count up front keeps the additions below from reallocating.
            WriteResponseCollection clone = new WriteResponseCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                // TypeUtils.Clone copies each item so edits to the clone do not affect this
                // collection; the cast assumes the result is a WriteResponse.
                clone.Add((WriteResponse)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endregion
}
