namespace NormeTra.UaServer.Model
{
    #region TraceLevelCollection Class
    #if (!OPCUA_EXCLUDE_TraceLevelCollection)

    /// <summary>
    /// A collection of TraceLevel objects.
    /// </summary>
    [System.Runtime.Serialization.CollectionDataContract]
    public class TraceLevelCollection : System.Collections.Generic.List<TraceLevel>, System.ICloneable
    {
        #region Public Properties

        /// <summary>
        /// Initializes the collection.
        /// </summary>
        public TraceLevelCollection() { }

        /// <summary>
        /// Initializes the collection with the specified capacify.
        /// </summary>
        /// <param name="capacity"> The capacity. </param>
        public TraceLevelCollection(int capacity) : base(capacity) { }

        /// <summary>
        /// Initializes the collection with the specified values.
        /// </summary>
        /// <param name="collection">The collection.</param>
        public TraceLevelCollection(System.Collections.Generic.IEnumerable<TraceLevel> collection) : base(collection) { }

        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The values to store in the collection.</param>
        /// <returns>The new collection object.</returns>
        public static implicit operator TraceLevelCollection(TraceLevel[] values)
        {
            if (values != null)
            {
                return new TraceLevelCollection(values);
            }
            return new TraceLevelCollection();
        }
        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">The values.</param>
        /// <returns>The array of values.</returns>
        public static explicit operator TraceLevel[](TraceLevelCollection values)
        {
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
            TraceLevelCollection clone = new TraceLevelCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((TraceLevel)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion

    }
    #endif
    #endregion




}
