using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A collection OpenSecureChannelResponse objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfOpenSecureChannelResponse", Namespace = Namespaces.OpcUaXsd, ItemName = "OpenSecureChannelResponse")]
    public class OpenSecureChannelResponseCollection : List<OpenSecureChannelResponse>, ICloneable
    {
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public OpenSecureChannelResponseCollection()
        {
        }

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public OpenSecureChannelResponseCollection(int capacity) : base(capacity)
        {
        }

        /// <summary>
        /// Initializes the collection with the specified set of OpenSecureChannelResponse objects.
        /// </summary>
        public OpenSecureChannelResponseCollection(IEnumerable<OpenSecureChannelResponse> collection) : base(collection)
        {
        }

        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The array to convert.</param>
        /// <returns>The list of objects stored in the collection.</returns>
        public static implicit operator OpenSecureChannelResponseCollection(OpenSecureChannelResponse[] values)
        {
            // A null array yields an empty collection, never null, so callers can enumerate the
            // result without a check.
            if (values != null)
            {
                // The elements are copied, so later changes to the array do not reach the
                // collection.
                return new OpenSecureChannelResponseCollection(values);
            }

            return new OpenSecureChannelResponseCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">The collection to convert.</param>
        /// <returns>The list of objects stored in the collection.</returns>
        public static explicit operator OpenSecureChannelResponse[](OpenSecureChannelResponseCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            // Unlike the implicit conversion, a null collection stays null here.
            return null;
        }
        
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            // Sized to Count up front so the adds below never regrow the list.
            OpenSecureChannelResponseCollection clone = new OpenSecureChannelResponseCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                // Each element goes through TypeUtils.Clone rather than being added as is, so the
                // copy is filled from that method's results, not this list's references.
                clone.Add((OpenSecureChannelResponse)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
    }
}//namespace NormeTra.UaBase
