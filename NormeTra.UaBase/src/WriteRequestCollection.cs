namespace NormeTra.UaBase
{
    #region WriteRequestCollection Class
    /// <summary>
    /// A collection of WriteRequest objects.
    /// </summary>
    [System.Runtime.Serialization.CollectionDataContract(Name = "ListOfWriteRequest", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="WriteRequest")]
    public class WriteRequestCollection : System.Collections.Generic.List<WriteRequest>, System.ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public WriteRequestCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public WriteRequestCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>
        public WriteRequestCollection(System.Collections.Generic.IEnumerable<WriteRequest> collection) : base(collection) {}
        #endregion

        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The values.</param>
        public static implicit operator WriteRequestCollection(WriteRequest[] values)
        {
            // Null maps to an empty collection, so code receiving a null array from decoding still
            // gets a list it can iterate.
            if (values != null)
            {
                // The cast picks the copying constructor; the new list holds the same item
                // references but its own storage, separate from the array.
                return new WriteRequestCollection((System.Collections.Generic.IEnumerable<WriteRequest>)values);
            }

            return new WriteRequestCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">The values.</param>
        public static explicit operator WriteRequest[](WriteRequestCollection values)
        {
            // Unlike the array-to-collection conversion, null is passed through here, so a round
            // trip from null ends as an empty array only one way.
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
            // Capacity equals the source count, so the loop never triggers a resize.
            WriteRequestCollection clone = new WriteRequestCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                // Items are copied one by one through TypeUtils.Clone to make the copy deep; the
                // cast requires the copy to remain a WriteRequest.
                clone.Add((WriteRequest)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endregion
}
