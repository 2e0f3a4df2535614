using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Encapsulates an array of bytes that is passed as a unit through methods.
    /// </summary>
    public class ByteString : IList<byte>, IComparable, IFormattable, ICloneable
    {
        #region Public Fields
        /// <summary>
        /// A ByteString that has a null value.
        /// </summary>
        public static readonly ByteString Null = new ByteString();
        #endregion

        #region Constructors
        /// <summary>
        /// Used only for the shared Null instance. An empty array rather than null keeps Count,
        /// IndexOf and enumeration from throwing.
        /// </summary>
        internal ByteString() 
        {
            m_values = new byte[0];
        }

        /// <summary>
        /// Initializes the byte string with an array of bytes.
        /// </summary>
        public ByteString(IEnumerable<byte> bytes)
        {
            if (bytes != null)
            {
                // The input is copied, so later changes to the source sequence do not show
                // through.
                var array = new List<byte>(bytes);
                m_values = array.ToArray();
            }
            else
            {
                m_values = new byte[0];
            }
        }

        /// <summary>
        /// Initializes the byte string with an array of bytes.
        /// </summary>
        public ByteString(ArraySegment<byte> bytes)
        {
            if (bytes.Count > 0)
            {
                m_values = new byte[bytes.Count];
                // Copies only the segment's window, starting at Offset in the underlying array.
                Buffer.BlockCopy(bytes.Array, bytes.Offset, m_values, 0, bytes.Count);
            }
            else
            {
                m_values = new byte[0];
            }
        }

        /// <summary>
        /// Initializes the byte string with an array of bytes.
        /// </summary>
        public ByteString(byte[] bytes)
        {
            // The caller's array is kept without copying. Changes the caller makes to it
            // afterwards are visible through this instance.
            m_values = bytes;
            if (m_values == null)
            {
                m_values = new byte[0];
            }
        }
        #endregion

        /// <summary>
        /// Returns the index of item in the byte string.
        /// </summary>
        public int IndexOf(byte item)
        {
            for (int ii = 0; ii < m_values.Length; ii++)
            {
                if (m_values[ii] == item)
                {
                    return ii;
                }
            }

            return -1;
        }

        /// <summary>
        /// NotSupportedException is thrown.
        /// </summary>
        public void Insert(int index, byte item)
        { 
            throw new NotSupportedException();
        }

        /// <summary>
        /// NotSupportedException is thrown.
        /// </summary>
        public void RemoveAt(int index)
        { 
            throw new NotSupportedException();
        }

        /// <summary>
        /// Gets or sets the byte at the specified index.
        /// </summary>
        public byte this[int index]
        {
            get { return m_values[index]; }
            // The string is read-only. Every mutating IList member throws instead of changing the
            // bytes.
            set { throw new NotSupportedException(); }
        }

        /// <summary>
        /// NotSupportedException is thrown.
        /// </summary>
        public void Add(byte item)
        { 
            throw new NotSupportedException();
        }

        /// <summary>
        /// NotSupportedException is thrown.
        /// </summary>
        public void Clear()
        { 
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns true if the specified item is in the collection.
        /// </summary>
        public bool Contains(byte item)
        {
            return m_values.Contains(item);
        }

        /// <summary>
        /// Copies the contents of the collection to the specified array.
        /// </summary>
        public void CopyTo(byte[] array, int arrayIndex)
        {
            m_values.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// The number of bytes in the collection.
        /// </summary>
        public int Count
        {
            get { return m_values.Length; }
        }

        /// <summary>
        /// IsReadOnly is always true.
        /// </summary>
        public bool IsReadOnly
        {
            get { return true; }
        }

        /// <summary>
        /// NotSupportedException is thrown.
        /// </summary>
        public bool Remove(byte item)
        { 
            throw new NotSupportedException();
        }

        /// <summary>
        /// Gets an enumerator for the collection.
        /// </summary>
        public IEnumerator<byte> GetEnumerator()
        {
            return ((IEnumerable<byte>)m_values).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        { 
            return m_values.GetEnumerator();
        }

        #region ICloneable Methods

        /// <summary>
        /// Since ByteString is immutable, the byte string is returned without deep copying.
        /// </summary>
        public object Clone()
        {
            // Returns the same instance. This relies on the bytes never being changed through this
            // object.
            return this;
        }

        #endregion
        
        #region Overridden Methods
        /// <summary>
        /// Returns true if the byte strings are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (Object.ReferenceEquals(this, obj)) return true;

            // Compares by content against either a raw byte array or another ByteString.
            byte[] array = obj as byte[];

            if (array == null)
            {
                var value = obj as ByteString;

                if (ReferenceEquals(value, null) || value.m_values == null) return false;
                array = value.m_values;
            }

            if (m_values == null) return false;
            if (array.Length != m_values.Length) return false;

            for (int ii = 0; ii < array.Length; ii++)
            {
                if (array[ii] != m_values[ii])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns a hashcode for the object.
        /// </summary>
        public override int GetHashCode()
        {
            return GetHashCode(m_values);
        }

        #region Public Static Methods
        /// <summary>
        /// Returns a hashcode for the array.
        /// </summary>
        public static int GetHashCode(byte[] array)
        {
            // Null and empty both hash to 0, which matches Equals treating them alike.
            if (array == null || array.Length == 0) return 0;
            int hash = 17;
            // Only the first (Length & 31) bytes are hashed. For example, a 32-byte array hashes
            // no bytes and returns 17, and a 33-byte array hashes just one byte. Hashes can
            // therefore collide heavily, but equal arrays still get equal hashes.
            int length = array.Length & 31;
            for (int ii = 0; ii < length; ii++)
            {
                hash = hash * 23 + array[ii].GetHashCode();
            }
            return hash;
        }
        #endregion Public Static Methods

        /// <summary>
        /// Compares two objects.
        /// </summary>
        public int CompareTo(object obj)
        {
            // A null argument compares equal to an empty string and lower than a non-empty one.
            if (obj == null)
            {
                if (m_values.Length == 0)
                {
                    return 0;
                }

                return 1;
            }

            if (Object.ReferenceEquals(this, obj))
            {
                return 0;
            }

            byte[] array = obj as byte[];

            if (array == null)
            {
                var value = obj as ByteString;

                if (!ReferenceEquals(value, null))
                {
                    array = value.m_values;
                }
            }

            if (array == null)
            {
                return 1;
            }

            // Orders by length first, then by the first differing byte. For example, {1,9} comes
            // before {2,0,0} because it is shorter.
            if (m_values.Length != array.Length)
            {
                return m_values.Length - array.Length;
            }

            for (int ii = 0; ii < m_values.Length; ii++)
            {
                if (m_values[ii] != array[ii])
                {
                    return m_values[ii]-array[ii];
                }
            }

            return 0;
        }

        /// <summary>
        /// Returns a string representation of the byte string.
        /// </summary>
        public override string ToString()
        {
            return ToString(null, null);
        }

        /// <summary>
        /// Returns a string representation of the byte string.
        /// </summary>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            if (!string.IsNullOrEmpty(format)) 
            {
                // No format specifiers are supported. Any non-empty format string throws.
                throw new FormatException();
            }

            return Format();
        }

        /// <summary>
        /// Formats the value as a string.
        /// </summary>
        public string Format()
        {
            StringBuilder buffer = new StringBuilder();
            Format(buffer);
            return buffer.ToString();
        }

        /// <summary>
        /// Formats the value into the specified buffer.
        /// </summary>
        public void Format(StringBuilder buffer)
        {
            if (m_values != null)
            {
                for (int ii = 0; ii < m_values.Length; ii++)
                {
                    // Two uppercase hex digits per byte with no separator, for example {0x0A,
                    // 0xFF} becomes "0AFF". Parse accepts this output.
                    buffer.AppendFormat(CultureInfo.InvariantCulture, "{0:X2}", m_values[ii]);
                }
            }
        }

        /// <summary>
        /// Parses the string and returns the resulting byte string.
        /// </summary>
        public static ByteString Parse(string buffer)
        {
            if (buffer == null) return null;
            // An empty string maps to the shared Null instance, while a null string maps to null.
            if (buffer.Length == 0) return ByteString.Null;

            // Upper-casing lets lowercase hex digits and a "0x" prefix both be accepted.
            string buffer2 = buffer.ToUpperInvariant();

            if (buffer2.StartsWith("0X")) buffer2 = buffer2.Substring(2);

            // An odd digit count rounds up. The last digit then becomes the high nibble of the
            // final byte, so "ABC" gives {0xAB, 0xC0}.
            byte[] values = new byte[buffer2.Length/2+buffer2.Length%2];

            for (int ii = 0; ii < values.Length*2; ii+=2)
            {
                int pos = "0123456789ABCDEF".IndexOf(buffer2[ii]);

                if (pos == -1)
                {
                    throw new FormatException(buffer + " is not a valid ByteString");
                }

                byte value = (byte)pos;
                value <<= 4;

                // Skipped for the lone trailing digit of an odd-length input, which would
                // otherwise read past the end.
                if (ii < buffer2.Length-1)
                {
                    pos = "0123456789ABCDEF".IndexOf(buffer2[ii+1]);

                    if (pos == -1)
                    {
                        throw new FormatException(buffer + " is not a valid ByteString");
                    }

                    value += (byte)pos;
                }

                values[ii/2] = value;
            }

            return (ByteString)values;
        }

        /// <summary>
        /// Returns true if value is a null byte string (null or empty).
        /// </summary>
        public static bool IsNull(ByteString value)
        {
            if (value == null || value.m_values == null || value.m_values.Length == 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true if value is a null byte string (null or empty).
        /// </summary>
        public static bool IsNull(byte[] value)
        {
            if (value == null || value.Length == 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Implicitly converts a ByteString to a byte[].
        /// </summary>
        public static implicit operator byte[] (ByteString value)
        {
            // Returns the internal array itself rather than a copy. Writes to the result change
            // this ByteString.
            if (ReferenceEquals(value, null)) return null;
            return value.m_values;
        }

        /// <summary>
        /// Explicitly converts a byte[] to a ByteString.
        /// </summary>
        public static explicit operator ByteString(byte[] value)
        {
            return new ByteString(value);
        }

        /// <summary>
        /// Returns true if two instance have the same value.
        /// </summary>
        public static bool operator ==(ByteString value1, byte[] value2)
        {
            if (ReferenceEquals(value1, null))
            {
                return ReferenceEquals(value2, null);
            }

            // Goes through CompareTo, so a null array equals an empty ByteString.
            return value1.CompareTo(value2) == 0;
        }

        /// <summary>
        /// Returns false if two instance have the same value.
        /// </summary>
        public static bool operator !=(ByteString value1, byte[] value2)
        {
            return !(value1 == value2);
        }
        #endregion

        #region Private Members
        private readonly byte[] m_values;
        #endregion
    }
}
