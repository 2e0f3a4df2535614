using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A collection of StatusResult.
    /// </summary>
    [CollectionDataContract(Name = "ListOfStatusResult", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "StatusResult")]
    public class StatusResultCollection : List<StatusResult>, ICloneable
    {
        #region Public Constructors
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public StatusResultCollection()
        {
        }

        /// <summary>
        /// Initializes the collection with a specified initial capacity.
        /// </summary>
        /// <param name="capacity">The initial capacity.</param>
        public StatusResultCollection(int capacity) : base(capacity)
        {
        }
        /// <summary>
        /// Initializes the collection by copying another collection.
        /// </summary>
        /// <param name="collection">The source of elements.</param>
        public StatusResultCollection(IEnumerable<StatusResult> collection) : base(collection)
        {
        }
        #endregion

        #region Public Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The values.</param>
        /// <returns>A StatusResultCollection object containing the values.</returns>
        public static implicit operator StatusResultCollection(StatusResult[] values)
        {
            // A null array becomes an empty collection, not null, so callers of the implicit
            // conversion always get a usable list.
            if (values != null) { return new StatusResultCollection(values); }
            return [];
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">The values.</param>
        /// <returns>The array of StatusResult objects containing the values.</returns>
        public static explicit operator StatusResult[](StatusResultCollection values)
        {
            // A null collection gives back null, so converting null to a collection and back
            // returns an empty array instead of the original null.
            if (values != null) { return values.ToArray(); }
            return null;
        }
        #endregion

        #region ICloneable Members
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        /// <returns>
        /// The cloned object.
        /// </returns>
        public object Clone()
        {
            // The capacity matches the final count, since exactly one element is appended per
            // source element.
            StatusResultCollection clone = new StatusResultCollection(Count);

            for (int ii = 0; ii < Count; ii++)
            {
                // Items are copied through TypeUtils.Clone instead of being added by reference,
                // keeping the clone's items separate from the source's; the cast expects a
                // StatusResult or null back.
                clone.Add((StatusResult)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }

            // Order and count match the source collection.
            return clone;
        }
        #endregion
    }
}
