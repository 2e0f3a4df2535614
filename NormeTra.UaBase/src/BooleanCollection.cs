using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A collection of Booleans.
    /// </summary>
    [CollectionDataContract(
        Name = "ListOfBoolean",
        Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd",
        ItemName = "Boolean")]
    public class BooleanCollection : List<bool>, ICloneable
    {
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public BooleanCollection() { }

        /// <summary>
        /// Initializes the collection from another collection.
        /// </summary>
        /// <param name="values">The values used to initialize the collection.</param>
        public BooleanCollection(IEnumerable<bool> values) : base(values) { }

        /// <summary>
        /// Initializes the collection with a specified capacity.
        /// </summary>
        /// <param name="capacity">The number of elements that the new list can initially store.</param>
        public BooleanCollection(int capacity) : base(capacity) { }

        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The values.</param>
        public static implicit operator BooleanCollection(bool[]? values)
        {
            // A null array converts to an empty collection, never to null.
            if (values != null)
            {
                return new BooleanCollection(values);
            }

            return new BooleanCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">The values.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
        public static explicit operator bool[](BooleanCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            // A null collection converts to an empty array.
            return new bool[0];
        }

        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1023:DoNotOverloadOperatorEquals")]
        public object Clone()
        {
            // Booleans are value types, so copying the list is a full deep copy.
            return new BooleanCollection(this);
        }
    }
}
