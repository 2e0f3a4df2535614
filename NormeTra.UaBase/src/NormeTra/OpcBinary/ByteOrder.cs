using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace NormeTra.OpcBinary
{
    [System.Serializable()]
    [GeneratedCode("xsd", "4.0.30319.18020")]
    [XmlType(Namespace = "http://opcfoundation.org/BinarySchema/")]
    public enum ByteOrder
    {
        /// <remarks/>
        BigEndian,

        /// <remarks/>
        LittleEndian,
    }
}
