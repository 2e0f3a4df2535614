/*
 * List of XmlString values that serializes as the UA ListOfXmlElement contract, with array
 * conversions that map null to an empty collection or empty array.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using NormeTra.UaBase;
namespace NormeTra.UaBase
{
    [CollectionDataContract(Name="ListOfXmlElement", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="XmlElement")]
    public class XmlElementCollection : List<XmlString>, System.ICloneable
    {
        public XmlElementCollection() : base() { }
        public XmlElementCollection(IEnumerable<XmlString> values) : base(values) { }
        public XmlElementCollection(int capacity) : base(capacity) { }
        public static implicit operator XmlElementCollection(XmlString[] values)
        {
            if (values != null)
            {
                return new XmlElementCollection(values);
            }
            return new XmlElementCollection();
        }
        public static explicit operator XmlString[](XmlElementCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }
            return new XmlString[0];
        }

        /// <summary>
        /// Builds a new list holding the same items without calling Clone on them, unlike
        /// VariantCollection. Adding or removing items in the copy leaves the original unaffected.
        /// </summary>
        public object Clone()
        {
            return new XmlElementCollection(this);
        }
    }
}
