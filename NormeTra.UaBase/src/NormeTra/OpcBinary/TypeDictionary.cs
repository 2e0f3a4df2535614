// The element and attribute types of the OPC Binary type system schema (http://opcfoundation.org/BinarySchema/),
// written for the XmlSerializer like ByteOrder.cs and SwitchOperand.cs beside them.
using System;
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;

namespace NormeTra.OpcBinary
{
    /// <summary>
    /// Text and XML that document a type or a field.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://opcfoundation.org/BinarySchema/")]
    public class Documentation
    {
        /// <remarks/>
        [XmlText]
        public string[] Text { get; set; }

        /// <remarks/>
        [XmlAnyElement]
        public XmlElement[] Any { get; set; }

        /// <remarks/>
        [XmlAnyAttribute]
        public XmlAttribute[] AnyAttr { get; set; }
    }

    /// <summary>
    /// A dictionary whose types this dictionary uses.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://opcfoundation.org/BinarySchema/")]
    public class ImportDirective
    {
        /// <remarks/>
        [XmlAttribute]
        public string Namespace { get; set; }

        /// <remarks/>
        [XmlAttribute]
        public string Location { get; set; }
    }

    /// <summary>
    /// A set of type descriptions in one target namespace.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = "http://opcfoundation.org/BinarySchema/")]
    [XmlRoot(Namespace = "http://opcfoundation.org/BinarySchema/", IsNullable = false)]
    public class TypeDictionary
    {
        /// <remarks/>
        public Documentation Documentation { get; set; }

        /// <remarks/>
        [XmlElement("Import")]
        public ImportDirective[] Import { get; set; }

        /// <remarks/>
        [XmlElement("EnumeratedType", typeof(EnumeratedType))]
        [XmlElement("OpaqueType", typeof(OpaqueType))]
        [XmlElement("StructuredType", typeof(StructuredType))]
        public TypeDescription[] Items { get; set; }

        /// <remarks/>
        [XmlAttribute]
        public string TargetNamespace { get; set; }

        /// <remarks/>
        [XmlAttribute]
        public ByteOrder DefaultByteOrder { get; set; }

        /// <remarks/>
        [XmlIgnore]
        public bool DefaultByteOrderSpecified { get; set; }
    }

    /// <summary>
    /// The base of the type descriptions.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(StructuredType))]
    [XmlInclude(typeof(OpaqueType))]
    [XmlInclude(typeof(EnumeratedType))]
    [XmlType(Namespace = "http://opcfoundation.org/BinarySchema/")]
    public class TypeDescription
    {
        /// <remarks/>
        public Documentation Documentation { get; set; }

        /// <remarks/>
        [XmlAttribute(DataType = "NCName")]
        public string Name { get; set; }

        /// <remarks/>
        [XmlAttribute]
        public ByteOrder DefaultByteOrder { get; set; }

        /// <remarks/>
        [XmlIgnore]
        public bool DefaultByteOrderSpecified { get; set; }

        /// <remarks/>
        [XmlAnyAttribute]
        public XmlAttribute[] AnyAttr { get; set; }
    }

    /// <summary>
    /// A type with a fixed length in bits and no described structure.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(EnumeratedType))]
    [XmlType(Namespace = "http://opcfoundation.org/BinarySchema/")]
    public class OpaqueType : TypeDescription
    {
        /// <remarks/>
        [XmlAttribute]
        public int LengthInBits { get; set; }

        /// <remarks/>
        [XmlIgnore]
        public bool LengthInBitsSpecified { get; set; }

        /// <remarks/>
        [XmlAttribute]
        [DefaultValue(false)]
        public bool ByteOrderSignificant { get; set; }
    }

    /// <summary>
    /// An enumeration (or option set) with its named values.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://opcfoundation.org/BinarySchema/")]
    public class EnumeratedType : OpaqueType
    {
        /// <remarks/>
        [XmlElement("EnumeratedValue")]
        public EnumeratedValue[] EnumeratedValue { get; set; }

        /// <remarks/>
        [XmlAttribute]
        [DefaultValue(false)]
        public bool IsOptionSet { get; set; }
    }

    /// <summary>
    /// A named value of an enumeration.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://opcfoundation.org/BinarySchema/")]
    public class EnumeratedValue
    {
        /// <remarks/>
        public Documentation Documentation { get; set; }

        /// <remarks/>
        [XmlAttribute]
        public string Name { get; set; }

        /// <remarks/>
        [XmlAttribute]
        public int Value { get; set; }

        /// <remarks/>
        [XmlIgnore]
        public bool ValueSpecified { get; set; }
    }

    /// <summary>
    /// A structure as a sequence of fields.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://opcfoundation.org/BinarySchema/")]
    public class StructuredType : TypeDescription
    {
        /// <remarks/>
        [XmlElement("Field")]
        public FieldType[] Field { get; set; }

        /// <remarks/>
        [XmlAttribute]
        public XmlQualifiedName BaseType { get; set; }
    }

    /// <summary>
    /// A field of a structure: its type, its length (fixed or from another field) and the switch
    /// that decides whether it is present.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://opcfoundation.org/BinarySchema/")]
    public class FieldType
    {
        /// <remarks/>
        public Documentation Documentation { get; set; }

        /// <remarks/>
        [XmlAttribute]
        public string Name { get; set; }

        /// <remarks/>
        [XmlAttribute]
        public XmlQualifiedName TypeName { get; set; }

        /// <remarks/>
        [XmlAttribute]
        public uint Length { get; set; }

        /// <remarks/>
        [XmlIgnore]
        public bool LengthSpecified { get; set; }

        /// <remarks/>
        [XmlAttribute]
        public string LengthField { get; set; }

        /// <remarks/>
        [XmlAttribute]
        [DefaultValue(false)]
        public bool IsLengthInBytes { get; set; }

        /// <remarks/>
        [XmlAttribute]
        public string SwitchField { get; set; }

        /// <remarks/>
        [XmlAttribute]
        public uint SwitchValue { get; set; }

        /// <remarks/>
        [XmlIgnore]
        public bool SwitchValueSpecified { get; set; }

        /// <remarks/>
        [XmlAttribute]
        public SwitchOperand SwitchOperand { get; set; }

        /// <remarks/>
        [XmlIgnore]
        public bool SwitchOperandSpecified { get; set; }

        /// <remarks/>
        [XmlAttribute(DataType = "hexBinary")]
        public byte[] Terminator { get; set; }

        /// <remarks/>
        [XmlAnyAttribute]
        public XmlAttribute[] AnyAttr { get; set; }
    }
}
