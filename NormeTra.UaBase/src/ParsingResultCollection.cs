using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A collection ParsingResult objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfParsingResult", Namespace = Namespaces.OpcUaXsd, ItemName = "ParsingResult")]
    public class ParsingResultCollection : List<ParsingResult>, ICloneable
    {
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public ParsingResultCollection()
        {
        }

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public ParsingResultCollection(int capacity) : base(capacity)
        {
        }

        /// <summary>
        /// Initializes the collection with the specified set of ParsingResult objects.
        /// </summary>
        public ParsingResultCollection(IEnumerable<ParsingResult> collection) : base(collection)
        {
        }

        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The array to convert.</param>
        /// <returns>The list of objects stored in the collection.</returns>
        public static implicit operator ParsingResultCollection(ParsingResult[] values)
        {
            // Null maps to an empty collection while the reverse conversion maps null to null, so
            // a round trip starting from a null array does not return null.
            if (values != null)
            {
                return new ParsingResultCollection(values);
            }

            return new ParsingResultCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">The collection to convert.</param>
        /// <returns>The list of objects stored in the collection.</returns>
        public static explicit operator ParsingResult[](ParsingResultCollection values)
        {
            if (values != null)
            {
                // ToArray builds a new array, so writes to it leave this collection unchanged.
                return values.ToArray();
            }

            return null;
        }
        
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            // Capacity equals Count, so filling the clone needs no reallocation.
            ParsingResultCollection clone = new ParsingResultCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                // Elements are cloned one by one through TypeUtils.Clone; the cast expects a
                // ParsingResult back for each item.
                clone.Add((ParsingResult)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
    }
}//namespace NormeTra.UaBase
