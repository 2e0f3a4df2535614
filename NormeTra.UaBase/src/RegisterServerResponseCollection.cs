using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A collection of RegisterServerResponse objects.
    /// </summary>
    [CollectionDataContract(Name="ListOfRegisterServerResponse", Namespace=Namespaces.OpcUaTypes, ItemName="RegisterServerResponse")]
    public class RegisterServerResponseCollection : List<RegisterServerResponse>, ICloneable
    {
        #region Public Methods
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public RegisterServerResponseCollection() {}

        /// <summary>
        /// Initializes an empty collection with a specified initial capacity.
        /// </summary>
        public RegisterServerResponseCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with a list of objects.
        /// </summary>
        public RegisterServerResponseCollection(IEnumerable<RegisterServerResponse> collection) : base(collection) {}
        #endregion

        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator RegisterServerResponseCollection(RegisterServerResponse[] values)
        {
            // A null array becomes an empty collection, so the implicit conversion never yields
            // null and callers can add to or iterate the result directly.
            if (values != null)
            {
                // The list constructor copies the element references from the array. Later changes
                // to the array do not show up in the collection.
                return new RegisterServerResponseCollection(values);
            }

            return new RegisterServerResponseCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator RegisterServerResponse[](RegisterServerResponseCollection values)
        {
            // Round trip is not symmetric: a null array turns into an empty collection, which
            // turns back into an empty array, never null.
            if (values != null)
            {
                // ToArray returns a new array that shares the same element objects, so it is a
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
            RegisterServerResponseCollection clone = new RegisterServerResponseCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                // Each element is cloned on its own, so the copy shares no response objects or
                // their headers with the source. The cast throws if the clone comes back as a
                // different type.
                clone.Add((RegisterServerResponse)TypeUtils.Clone(this[ii]));
            }

            // The clone keeps the source order because elements are added by ascending index.
            return clone;
        }
        #endregion
    }
}
