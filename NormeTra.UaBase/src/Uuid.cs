using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A wrapper for a GUID used as the OPC UA Guid built-in type.
    /// </summary>
    [DataContract(Name = "Guid", Namespace = Namespaces.OpcUaXsd)]
    public struct Uuid : IComparable, IFormattable
    {
        #region Constructors
        /// <summary>
        /// Initializes the object with a string (any format that <see cref="System.Guid"/> parses).
        /// </summary>
        public Uuid(string text)
        {
            m_guid = new Guid(text);
        }

        /// <summary>
        /// Initializes the object with a Guid.
        /// </summary>
        public Uuid(Guid guid)
        {
            m_guid = guid;
        }
        #endregion

        #region Public Members
        /// <summary>
        /// A constant containing an empty GUID.
        /// </summary>
        public static readonly Uuid Empty = new Uuid();

        /// <summary>
        /// The GUID serialized as a string.
        /// </summary>
        [DataMember(Name = "String", Order = 1)]
        public string GuidString
        {
            get { return m_guid.ToString(); }
            set { m_guid = new Guid(value); }
        }

        /// <summary>
        /// Converts a Uuid to a Guid.
        /// </summary>
        public static implicit operator Guid(Uuid guid)
        {
            return guid.m_guid;
        }

        /// <summary>
        /// Converts a Guid to a Uuid.
        /// </summary>
        public static implicit operator Uuid(Guid guid)
        {
            return new Uuid(guid);
        }

        /// <summary>
        /// Returns true if the two values are equal.
        /// </summary>
        public static bool operator ==(Uuid a, object b)
        {
            return a.CompareTo(b) == 0;
        }

        /// <summary>
        /// Returns true if the two values are not equal.
        /// </summary>
        public static bool operator !=(Uuid a, object b)
        {
            return a.CompareTo(b) != 0;
        }

        /// <summary>
        /// Returns the 16 bytes of the GUID.
        /// </summary>
        public byte[] ToByteArray()
        {
            return m_guid.ToByteArray();
        }
        #endregion

        #region Overridden Methods
        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            return CompareTo(obj) == 0;
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            return m_guid.GetHashCode();
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            return m_guid.ToString();
        }
        #endregion

        #region IComparable Members
        /// <summary>
        /// Compares with a Uuid or a Guid; any other object sorts after the GUID.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is Uuid uuid)
            {
                return m_guid.CompareTo(uuid.m_guid);
            }

            if (obj is Guid guid)
            {
                return m_guid.CompareTo(guid);
            }

            return -1;
        }
        #endregion

        #region IFormattable Members
        /// <inheritdoc/>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            if (format == null)
            {
                return m_guid.ToString();
            }

            return m_guid.ToString(format, formatProvider);
        }
        #endregion

        #region Private Fields
        private Guid m_guid;
        #endregion
    }
}
