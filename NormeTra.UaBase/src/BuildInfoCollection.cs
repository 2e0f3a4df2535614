using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    #region BuildInfoCollection Class
    /// <summary>
    /// A collection of BuildInfo objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfBuildInfo", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "BuildInfo")]
    public class BuildInfoCollection : System.Collections.Generic.List<BuildInfo>, ICloneable
    {
        #region Public Methods
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public BuildInfoCollection() { }

        /// <summary>
        /// Initializes an empty collection with the specified capacity.
        /// </summary>
        /// <param name="capacity">The initial capacity of the collection.</param>
        public BuildInfoCollection(int capacity) : base(capacity) { }

        /// <summary>
        /// Initializes the collection from another collection.
        /// </summary>
        /// <param name="collection">The collection to copy into this collection.</param>
        public BuildInfoCollection(System.Collections.Generic.IEnumerable<BuildInfo> collection) : base(collection) { }

        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The array to convert.</param>
        /// <returns>The collection.</returns>
        public static implicit operator BuildInfoCollection(BuildInfo[] values)
        {
            // A null array becomes an empty collection rather than null, so code receiving this
            // implicit conversion never has to check for null.
            if (values != null)
            {
                // The list constructor copies the element references, so later changes to the
                // array's slots do not reach the collection.
                return new BuildInfoCollection(values);
            }

            return new BuildInfoCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">The collection to convert.</param>
        /// <returns>The array.</returns>
        public static explicit operator BuildInfo[](BuildInfoCollection values)
        {
            // Unlike the conversion from an array, a null collection stays null here; a null array
            // passed through both operators comes back empty.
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
            // Capacity is preset to Count so adding the copies never regrows the list, and the
            // clone keeps the original order.
            BuildInfoCollection clone = new BuildInfoCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {                
                clone.Add((BuildInfo)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endregion
}
