using System;
using System.IO;
using System.Text;
using System.Xml;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Encapsulates an XmlElement that cannot be null 
    /// when the object is serialized or deserialized.
    /// </summary>
    public class XmlString : IComparable, IFormattable, ICloneable
    {
        #region Public Fields
        /// <summary>
        /// A XmlString that must be null.
        /// </summary>
        public static readonly XmlString Null = new XmlString();
        #endregion

        #region Constructors
        /// <summary>
        /// Used only for the shared Null instance, whose text stays null.
        /// </summary>
        internal XmlString()
        {
        }

        /// <summary>
        /// Initializes an XmlString with an XmlElement.
        /// </summary>
        /// <param name="element"></param>
        public XmlString(XmlElement element)
        {
           // Stores the element's markup as text. A null element throws here.
           m_xml = element.OuterXml;
        }

        /// <summary>
        /// Initializes an XmlString with a string.
        /// </summary>
        /// <param name="xml"></param>
        public XmlString(string xml)
        {
            m_xml = xml;
        }

        /// <summary>
        /// Initializes an XmlString with an array of bytes.
        /// </summary>
        public XmlString(byte[] bytes)
        {
            // A null byte array leaves the text null, so IsNull reports true.
            m_xml = null;

            if (bytes != null)
            {
                m_xml = Encoding.UTF8.GetString(bytes);
            }
        }
        #endregion

        #region ICloneable Members

        /// <summary>
        /// Since XmlString is immutable a deep copy of the string is not required. 
        /// </summary>
        public object Clone()
        {
            // Returns the same instance, because the stored text is never changed.
            return this;
        }
        #endregion

        #region Overridden Methods
        /// <summary>
        /// Returns true if the objects are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (Object.ReferenceEquals(this, obj)) return true;

            XmlString xmlString = obj as XmlString;

            if (xmlString == null) return false;

            // Null and empty text are treated as equal.
            if (string.IsNullOrEmpty(m_xml))
            {
                return string.IsNullOrEmpty(xmlString.m_xml);
            }

            return m_xml.Equals(xmlString.m_xml);
        }

        /// <summary>
        /// Returns a hashcode for the object.
        /// </summary>
        public override int GetHashCode()
        {
            // Only null text hashes to 0. Empty text uses the string hash, even though Equals
            // treats null and empty as equal.
            if (m_xml == null) return 0;
            return m_xml.GetHashCode();
        }

        /// <summary>
        /// Compares two objects.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj == null)
            {
                if (string.IsNullOrEmpty(m_xml))
                {
                    return 0;
                }

                return 1;
            }

            if (Object.ReferenceEquals(this, obj))
            {
                return 0;
            }

            XmlString value = obj as XmlString;

            if (value == null)
            {
                return 1;
            }

            if (string.IsNullOrEmpty(m_xml))
            {
                if (!string.IsNullOrEmpty(value.m_xml))
                {
                    return -1;
                }

                return 0;
            }

            // Uses the string's culture-sensitive CompareTo, so ordering can depend on the current
            // culture.
            return m_xml.CompareTo(value.m_xml);
        }

        /// <summary>
        /// Returns a string representation of the xml.
        /// </summary>
        public override string ToString()
        {
            return ToString(null, null);
        }

         /// <summary>
        /// Returns a string representation of the xml.
        /// </summary>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            if (!string.IsNullOrEmpty(format)) 
            {
                throw new FormatException();
            }

            // May return null when the value holds no text.
            return m_xml;
        }

        /// <summary>
        /// Formats the value as a string.
        /// </summary>
        public string Format()
        {
            return m_xml;
        }

        /// <summary>
        /// Returns true if value is null.
        /// </summary>
        public static bool IsNull(XmlString value)
        {
            if (value == null || value.m_xml == null || value.m_xml.Length == 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the value as a UTF8 encoded byte[].
        /// </summary>
        public static explicit operator byte[](XmlString value)
        {
            if (value != null && value.m_xml != null)
            {
                // The true flag asks the encoding for a byte-order mark, but GetBytes does not
                // write one. The output is plain UTF-8 bytes.
                UTF8Encoding encoding = new UTF8Encoding(true);
                return encoding.GetBytes(value.m_xml);
            }

            return null;
        }

        /// <summary>
        /// Returns an XML element from an XmlString.
        /// </summary>
        public static explicit operator XmlElement(XmlString value)
        {
            if (value != null && value.m_xml != null) {
                XmlDocument doc = new XmlDocument();
                // Parses through the shared reader settings from Utils rather than loading the
                // string directly. Invalid markup throws here.
                using (var sr = new StringReader(value.m_xml))
                using (var reader = XmlReader.Create(sr, Utils.DefaultXmlReaderSettings()))
                {
                    doc.Load(reader);
                }
                return doc.DocumentElement;
            }

            return null;
        }

        /// <summary>
        /// Returns an XmlString from an XML element.
        /// </summary>
        public static implicit operator XmlString(XmlElement value)
        {
            return new XmlString(value);
        }

        /// <summary>
        /// Compares two values for equality.
        /// </summary>
        public static bool operator ==(XmlString value1, XmlString value2)
        {
            // A null value is equal only to another null. It is not equal to an empty XmlString,
            // because the null check here comes before CompareTo.
            if (Object.ReferenceEquals(value1, null))
            {
                return Object.ReferenceEquals(value2, null);
            }

            return value1.CompareTo(value2) == 0;
        }

        /// <summary>
        /// Compares two values for inequality.
        /// </summary>
        public static bool operator !=(XmlString value1, XmlString value2)
        {
            return !(value1 == value2);
        }
        #endregion

        #region Private Members
        private readonly string m_xml;
        #endregion
    }
}
