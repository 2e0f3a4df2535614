/*
 * A serializable list of bytes, published as ListOfByte in the OpcUa data contract namespace, that
 * converts to and from byte arrays and clones by copying its elements into a new list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    [CollectionDataContract(
        Name = "ListOfByte", 
        Namespace = Namespaces.OpcUa, 
        ItemName = "Byte")]
    public class ByteCollection : List<byte>, ICloneable
    {
        #region Constructors

        public ByteCollection()
        {
            // no other initialization required.
        }

        public ByteCollection(IEnumerable<byte> values) : base(values)
        {
            // no other initialization required.
        }

        public ByteCollection(int capacity) : base(capacity)
        {
            // no other initialization required.
        }
        #endregion Constructors

        #region Static Methods
        /// <summary>
        /// A null array yields an empty collection rather than null, so callers never receive a
        /// null ByteCollection from this conversion.
        /// </summary>
        public static implicit operator ByteCollection(byte[] values)
        {
            if (values != null)
            {
                return new ByteCollection(values);
            }

            return new ByteCollection();
        }

        /// <summary>
        /// A null collection yields a zero-length array; otherwise ToArray returns a new array, so
        /// later edits to the collection do not reach it.
        /// </summary>
        public static explicit operator byte[] (ByteCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return new byte[0];
        }
        #endregion Static Methods

        #region ICloneable Methods
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            // Bytes are values, so copying them into a new list makes the clone fully independent
            // of this one.
            return new ByteCollection(this);
        }
        #endregion
    }
}
