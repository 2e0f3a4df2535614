using System;
using System.Collections.Generic;
using System.Xml.Schema;
using System.Runtime.Serialization;
using NormeTra.UaBase;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A collection of ByteStrings.
    /// </summary>
    [CollectionDataContract(
        Name = "ListOfByteString",
        Namespace = Namespaces.OpcUa,
        ItemName = "ByteString")]
    public class ByteStringCollection : List<byte[]>, ICloneable
    {
        #region Constructors

        /// <summary>
        /// Serializable list of byte arrays. Null elements are allowed and are kept by Clone.
        /// </summary>
        public ByteStringCollection()
        {
            // no other initialization required.
        }

        public ByteStringCollection(IEnumerable<byte[]> values) : base(values)
        {
            // no other initialization required.
        }

        public ByteStringCollection(int capacity) : base(capacity)
        {
            // no other initialization required.
        }
        #endregion Constructors

        /// <summary>
        /// Implicitly converts a byte[][] parameter to a ByteStringCollection.
        /// </summary>
        public static implicit operator ByteStringCollection(byte[][] values)
        {
            // A null array becomes an empty collection rather than null.
            if (values != null)
            {
                return new ByteStringCollection(values);
            }

            return new ByteStringCollection();
        }

        /// <summary>
        /// Explicitly converts a ByteStringCollection to a byte[][].
        /// </summary>
        public static explicit operator byte[][](ByteStringCollection values)
        {
            if (values != null)
            {
                // The element arrays are shared with the collection, not copied.
                return values.ToArray();
            }

            return new byte[0][];
        }
        
        #region ICloneable Members

        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            // Each inner array is copied, so changing a clone's bytes leaves the original
            // untouched.
            ByteStringCollection clone = new ByteStringCollection(this.Count);

            foreach (byte[] element in this)
            {
                if (element == null)
                {
                    clone.Add(null);
                    continue;
                }

                byte[] newElement = new byte[element.Length];
                element.CopyTo(newElement, 0);

                clone.Add(newElement);
            }

            return clone;
        }
        #endregion
    }
}
