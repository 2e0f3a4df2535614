using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace NormeTra.OpcBinary
{
    /// <remarks/>
    [System.Serializable()]
    [GeneratedCode("xsd", "4.0.30319.18020")]
    [XmlType(Namespace = "http://opcfoundation.org/BinarySchema/")]
    public enum SwitchOperand
    {
        /// <remarks/>
        Equals,

        /// <remarks/>
        GreaterThan,

        /// <remarks/>
        LessThan,

        /// <remarks/>
        GreaterThanOrEqual,

        /// <remarks/>
        LessThanOrEqual,

        /// <remarks/>
        NotEqual,
    }
}
