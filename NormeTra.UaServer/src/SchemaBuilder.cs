using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    /// <summary>
    /// Builds the type dictionaries of a namespace's own data types: the OPC Binary dictionary
    /// (opc:TypeDictionary) and the XML schema, as the values of the dictionary variables.
    /// </summary>
    public class SchemaBuilder
    {
        #region Constructors
        /// <summary>
        /// Initializes an empty dictionary for a schema namespace.
        /// </summary>
        public SchemaBuilder(string nodesNamespaceUri, string schemaNamespaceUri)
        {
            // An empty URI is rejected too, with the same exception type as null.
            if (String.IsNullOrEmpty(schemaNamespaceUri)) throw new ArgumentNullException(nameof(schemaNamespaceUri));

            m_nodesNamespaceUri = nodesNamespaceUri;
            m_schemaNamespaceUri = schemaNamespaceUri;
            m_dataTypes = new List<GenericDataType>();
        }
        #endregion

        #region Public Members
        /// <summary>
        /// The node of the binary dictionary variable.
        /// </summary>
        public NodeId BinaryDictionaryId { get; set; }

        /// <summary>
        /// The node of the XML schema variable.
        /// </summary>
        public NodeId XmlDictionaryId { get; set; }

        /// <summary>
        /// Adds a data type (a type with the same name is replaced).
        /// </summary>
        public void Add(GenericDataType dataType)
        {
            if (dataType == null) throw new ArgumentNullException(nameof(dataType));

            lock (m_dataTypes)
            {
                // Replaces any type whose Name compares equal, so each name has at most one entry.
                // A replaced type moves to the end and is written last.
                m_dataTypes.RemoveAll(t => t.Name == dataType.Name);
                m_dataTypes.Add(dataType);
            }
        }

        /// <summary>
        /// Returns the OPC Binary type dictionary (UTF-8 XML).
        /// </summary>
        public byte[] GetBinaryDictionary()
        {
            return Write(writer =>
            {
                // The root element holds the ua and tns prefix declarations that the type names
                // below rely on.
                writer.WriteStartElement("opc", "TypeDictionary", OpcBinary);
                writer.WriteAttributeString("xmlns", "ua", null, Namespaces.OpcUa);
                writer.WriteAttributeString("xmlns", "tns", null, m_schemaNamespaceUri);
                writer.WriteAttributeString("DefaultByteOrder", "LittleEndian");
                writer.WriteAttributeString("TargetNamespace", m_schemaNamespaceUri);

                // Imports the standard namespace so that the ua-prefixed type names resolve.
                writer.WriteStartElement("Import", OpcBinary);
                writer.WriteAttributeString("Namespace", Namespaces.OpcUa);
                writer.WriteEndElement();

                foreach (GenericDataType dataType in GetDataTypes())
                {
                    GenericEnumeratedDataType enumerated = dataType as GenericEnumeratedDataType;

                    if (enumerated != null)
                    {
                        writer.WriteStartElement("EnumeratedType", OpcBinary);
                        writer.WriteAttributeString("Name", dataType.Name.Name);
                        // An option set uses its own LengthInBits. Any other enumeration is
                        // written as 32 bits.
                        writer.WriteAttributeString("LengthInBits", ((enumerated as GenericOptionSetDataType)?.LengthInBits ?? 32).ToString(CultureInfo.InvariantCulture));

                        foreach (GenericEnumeratedValue value in enumerated)
                        {
                            writer.WriteStartElement("EnumeratedValue", OpcBinary);
                            writer.WriteAttributeString("Name", value.Name);
                            writer.WriteAttributeString("Value", value.Value.ToString(CultureInfo.InvariantCulture));
                            writer.WriteEndElement();
                        }

                        writer.WriteEndElement();
                        // Enumerated types are finished here and never reach the structure branch.
                        continue;
                    }

                    GenericStructureDataType structure = dataType as GenericStructureDataType;

                    if (structure != null)
                    {
                        WriteBinaryStructure(writer, structure);
                    }
                }

                writer.WriteEndElement();
            });
        }

        /// <summary>
        /// Returns the XML schema of the data types (UTF-8 XML).
        /// </summary>
        public byte[] GetXmlDictionary()
        {
            return Write(writer =>
            {
                writer.WriteStartElement("xs", "schema", XmlSchema);
                writer.WriteAttributeString("xmlns", "ua", null, OpcUaTypes);
                writer.WriteAttributeString("xmlns", "tns", null, m_schemaNamespaceUri);
                writer.WriteAttributeString("targetNamespace", m_schemaNamespaceUri);
                // Elements declared locally, such as structure fields, are qualified by the target
                // namespace.
                writer.WriteAttributeString("elementFormDefault", "qualified");

                writer.WriteStartElement("import", XmlSchema);
                writer.WriteAttributeString("namespace", OpcUaTypes);
                writer.WriteEndElement();

                foreach (GenericDataType dataType in GetDataTypes())
                {
                    string name = dataType.Name.Name;
                    GenericEnumeratedDataType enumerated = dataType as GenericEnumeratedDataType;

                    if (enumerated != null)
                    {
                        writer.WriteStartElement("simpleType", XmlSchema);
                        writer.WriteAttributeString("name", name);
                        writer.WriteStartElement("restriction", XmlSchema);
                        writer.WriteAttributeString("base", "xs:string");

                        foreach (GenericEnumeratedValue value in enumerated)
                        {
                            writer.WriteStartElement("enumeration", XmlSchema);
                            // Each enumeration value combines name and number, for example "Red_0"
                            // for Red = 0.
                            writer.WriteAttributeString("value", value.Name + "_" + value.Value.ToString(CultureInfo.InvariantCulture));
                            writer.WriteEndElement();
                        }

                        writer.WriteEndElement();
                        writer.WriteEndElement();
                    }
                    else if (dataType is GenericStructureDataType)
                    {
                        writer.WriteStartElement("complexType", XmlSchema);
                        writer.WriteAttributeString("name", name);
                        writer.WriteStartElement("sequence", XmlSchema);

                        foreach (KeyValuePair<string, GenericStructureDataTypeField> entry in (GenericStructureDataType)dataType)
                        {
                            GenericStructureDataTypeField field = entry.Value;
                            writer.WriteStartElement("element", XmlSchema);
                            writer.WriteAttributeString("name", field.Name);
                            writer.WriteAttributeString("type", GetXmlTypeName(field.TypeDescription, field.ValueRank >= 0));
                            // Every structure field may be left out of an instance.
                            writer.WriteAttributeString("minOccurs", "0");

                            // Arrays, non-simple types, strings and byte strings may be nil. Other
                            // simple values may only be left out through minOccurs.
                            if (field.ValueRank >= 0 || !(field.TypeDescription is GenericSimpleDataType) || IsNullable(field.TypeDescription))
                            {
                                writer.WriteAttributeString("nillable", "true");
                            }

                            writer.WriteEndElement();
                        }

                        writer.WriteEndElement();
                        writer.WriteEndElement();
                    }
                    else
                    {
                        // Types that are neither enumerations nor structures get no element and no
                        // ListOf type.
                        continue;
                    }

                    // Each enumeration or structure also gets a top-level element of the same
                    // name.
                    writer.WriteStartElement("element", XmlSchema);
                    writer.WriteAttributeString("name", name);
                    writer.WriteAttributeString("type", "tns:" + name);
                    writer.WriteEndElement();

                    // the ListOf type used for arrays of the type.
                    writer.WriteStartElement("complexType", XmlSchema);
                    writer.WriteAttributeString("name", "ListOf" + name);
                    writer.WriteStartElement("sequence", XmlSchema);
                    writer.WriteStartElement("element", XmlSchema);
                    writer.WriteAttributeString("name", name);
                    writer.WriteAttributeString("type", "tns:" + name);
                    writer.WriteAttributeString("minOccurs", "0");
                    writer.WriteAttributeString("maxOccurs", "unbounded");

                    // Enumeration list items are never nillable. Items of every other type are.
                    if (!(dataType is GenericEnumeratedDataType))
                    {
                        writer.WriteAttributeString("nillable", "true");
                    }

                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
            });
        }
        #endregion

        #region Private Methods
        private void WriteBinaryStructure(XmlWriter writer, GenericStructureDataType structure)
        {
            GenericUnionDataType union = structure as GenericUnionDataType;
            List<GenericStructureDataTypeField> fields = new List<GenericStructureDataTypeField>();

            foreach (KeyValuePair<string, GenericStructureDataTypeField> entry in structure)
            {
                fields.Add(entry.Value);
            }

            writer.WriteStartElement("StructuredType", OpcBinary);
            writer.WriteAttributeString("Name", structure.Name.Name);
            // Every structure is declared with ExtensionObject as its base type.
            writer.WriteAttributeString("BaseType", "ua:ExtensionObject");

            if (union != null)
            {
                writer.WriteStartElement("Field", OpcBinary);
                writer.WriteAttributeString("Name", "SwitchField");
                // A union encodes one UInt32 selector in place of the optional-field mask. Each
                // member then carries its SwitchValue from WriteSwitch.
                writer.WriteAttributeString("TypeName", "opc:UInt32");
                writer.WriteEndElement();
            }
            else
            {
                // one switch bit per optional field, padded to 32 bits.
                int optional = fields.FindAll(f => f.IsOptional).Count;

                if (optional > 0)
                {
                    // Bits follow field order, and each field's SwitchField below names its own
                    // Specified bit. Renaming the bit here without doing the same in WriteSwitch
                    // breaks the link between them.
                    foreach (GenericStructureDataTypeField field in fields.FindAll(f => f.IsOptional))
                    {
                        writer.WriteStartElement("Field", OpcBinary);
                        writer.WriteAttributeString("Name", field.Name + "Specified");
                        writer.WriteAttributeString("TypeName", "opc:Bit");
                        writer.WriteEndElement();
                    }

                    writer.WriteStartElement("Field", OpcBinary);
                    writer.WriteAttributeString("Name", "Reserved1");
                    writer.WriteAttributeString("TypeName", "opc:Bit");
                    // Pads the switch bits to one 32-bit mask. For example, 3 optional fields give
                    // 3 Specified bits plus a Reserved1 of 29 bits.
                    writer.WriteAttributeString("Length", (32 - optional).ToString(CultureInfo.InvariantCulture));
                    writer.WriteEndElement();
                }
            }

            foreach (GenericStructureDataTypeField field in fields)
            {
                // A ValueRank of 0 or above is written as an array. Negative ranks are written as
                // a single value.
                bool isArray = field.ValueRank >= 0;

                if (isArray)
                {
                    writer.WriteStartElement("Field", OpcBinary);
                    writer.WriteAttributeString("Name", "NoOf" + field.Name);
                    writer.WriteAttributeString("TypeName", "opc:Int32");
                    // The NoOf length field takes the same switch as its array, so both are
                    // present or absent together.
                    WriteSwitch(writer, field, union);
                    writer.WriteEndElement();
                }

                writer.WriteStartElement("Field", OpcBinary);
                writer.WriteAttributeString("Name", field.Name);
                writer.WriteAttributeString("TypeName", GetBinaryTypeName(field.TypeDescription));

                if (isArray)
                {
                    // LengthField must match the NoOf field name written just above.
                    writer.WriteAttributeString("LengthField", "NoOf" + field.Name);
                }

                WriteSwitch(writer, field, union);
                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }

        private static void WriteSwitch(XmlWriter writer, GenericStructureDataTypeField field, GenericUnionDataType union)
        {
            uint switchValue = 0;

            // A union member with no switch value, or a mandatory field of a plain structure, gets
            // no switch attributes.
            if (union != null && union.TryGetSwitchValue(field.Name, out switchValue))
            {
                writer.WriteAttributeString("SwitchField", "SwitchField");
                writer.WriteAttributeString("SwitchValue", switchValue.ToString(CultureInfo.InvariantCulture));
            }
            else if (union == null && field.IsOptional)
            {
                writer.WriteAttributeString("SwitchField", field.Name + "Specified");
            }
        }

        private string GetBinaryTypeName(GenericDataType type)
        {
            GenericSimpleDataType simple = type as GenericSimpleDataType;

            if (simple != null)
            {
                switch (simple.BuiltInType)
                {
                    case BuiltInType.Boolean: return "opc:Boolean";
                    case BuiltInType.SByte: return "opc:SByte";
                    case BuiltInType.Byte: return "opc:Byte";
                    case BuiltInType.Int16: return "opc:Int16";
                    case BuiltInType.UInt16: return "opc:UInt16";
                    case BuiltInType.Int32: return "opc:Int32";
                    case BuiltInType.UInt32: return "opc:UInt32";
                    case BuiltInType.Int64: return "opc:Int64";
                    case BuiltInType.UInt64: return "opc:UInt64";
                    case BuiltInType.Float: return "opc:Float";
                    case BuiltInType.Double: return "opc:Double";
                    // Strings are encoded as opc:CharArray in the binary dictionary.
                    case BuiltInType.String: return "opc:CharArray";
                    case BuiltInType.DateTime: return "opc:DateTime";
                    case BuiltInType.Guid: return "opc:Guid";
                    case BuiltInType.ByteString: return "opc:ByteString";
                    case BuiltInType.XmlElement: return "ua:XmlElement";
                    case BuiltInType.NodeId: return "ua:NodeId";
                    case BuiltInType.ExpandedNodeId: return "ua:ExpandedNodeId";
                    case BuiltInType.StatusCode: return "ua:StatusCode";
                    case BuiltInType.QualifiedName: return "ua:QualifiedName";
                    case BuiltInType.LocalizedText: return "ua:LocalizedText";
                    case BuiltInType.ExtensionObject: return "ua:ExtensionObject";
                    case BuiltInType.DataValue: return "ua:DataValue";
                    case BuiltInType.DiagnosticInfo: return "ua:DiagnosticInfo";
                    // Enumeration values are encoded as a 32-bit integer.
                    case BuiltInType.Enumeration: return "opc:Int32";
                    default: return "ua:Variant";
                }
            }

            // A non-simple type without a name falls back to Variant.
            if (type == null || type.Name == null)
            {
                return "ua:Variant";
            }

            // Types in the schema namespace are referenced through the tns prefix. All others are
            // assumed to be in the ua namespace.
            return ((type.Name.Namespace == m_schemaNamespaceUri) ? "tns:" : "ua:") + type.Name.Name;
        }

        private string GetXmlTypeName(GenericDataType type, bool isArray)
        {
            string name = null;
            GenericSimpleDataType simple = type as GenericSimpleDataType;

            if (simple != null)
            {
                switch (simple.BuiltInType)
                {
                    case BuiltInType.Boolean: name = isArray ? "ua:ListOfBoolean" : "xs:boolean"; break;
                    case BuiltInType.SByte: name = isArray ? "ua:ListOfSByte" : "xs:byte"; break;
                    case BuiltInType.Byte: name = isArray ? "ua:ListOfByte" : "xs:unsignedByte"; break;
                    case BuiltInType.Int16: name = isArray ? "ua:ListOfInt16" : "xs:short"; break;
                    case BuiltInType.UInt16: name = isArray ? "ua:ListOfUInt16" : "xs:unsignedShort"; break;
                    case BuiltInType.Int32: name = isArray ? "ua:ListOfInt32" : "xs:int"; break;
                    case BuiltInType.UInt32: name = isArray ? "ua:ListOfUInt32" : "xs:unsignedInt"; break;
                    case BuiltInType.Int64: name = isArray ? "ua:ListOfInt64" : "xs:long"; break;
                    case BuiltInType.UInt64: name = isArray ? "ua:ListOfUInt64" : "xs:unsignedLong"; break;
                    case BuiltInType.Float: name = isArray ? "ua:ListOfFloat" : "xs:float"; break;
                    case BuiltInType.Double: name = isArray ? "ua:ListOfDouble" : "xs:double"; break;
                    case BuiltInType.String: name = isArray ? "ua:ListOfString" : "xs:string"; break;
                    case BuiltInType.DateTime: name = isArray ? "ua:ListOfDateTime" : "xs:dateTime"; break;
                    case BuiltInType.ByteString: name = isArray ? "ua:ListOfByteString" : "xs:base64Binary"; break;
                    // Built-in types not listed are named after the enum member, for example Guid
                    // gives "ua:Guid" or "ua:ListOfGuid".
                    default: return (isArray ? "ua:ListOf" : "ua:") + simple.BuiltInType.ToString();
                }

                return name;
            }

            if (type == null || type.Name == null)
            {
                return isArray ? "ua:ListOfVariant" : "ua:Variant";
            }

            // For example, a type "Point" in the schema namespace gives "tns:ListOfPoint" for an
            // array field and "tns:Point" otherwise.
            return ((type.Name.Namespace == m_schemaNamespaceUri) ? "tns:" : "ua:") + (isArray ? "ListOf" : String.Empty) + type.Name.Name;
        }

        private static bool IsNullable(GenericDataType type)
        {
            GenericSimpleDataType simple = type as GenericSimpleDataType;
            return simple != null && (simple.BuiltInType == BuiltInType.String || simple.BuiltInType == BuiltInType.ByteString);
        }

        private List<GenericDataType> GetDataTypes()
        {
            lock (m_dataTypes)
            {
                // Writers iterate over a copy. This keeps the lock short, and an Add during
                // generation cannot change the list being written.
                return new List<GenericDataType>(m_dataTypes);
            }
        }

        private static byte[] Write(Action<XmlWriter> write)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                // The encoding is UTF-8 without a byte order mark, so the bytes start with the XML
                // declaration.
                XmlWriterSettings settings = new XmlWriterSettings() { Encoding = new UTF8Encoding(false), Indent = true };

                using (XmlWriter writer = XmlWriter.Create(stream, settings))
                {
                    writer.WriteStartDocument();
                    write(writer);
                    writer.WriteEndDocument();
                }

                // The writer is disposed first so that all output is flushed into the stream
                // before it is copied.
                return stream.ToArray();
            }
        }
        #endregion

        #region Private Fields
        private const string OpcBinary = "http://opcfoundation.org/BinarySchema/";
        private const string XmlSchema = "http://www.w3.org/2001/XMLSchema";
        private const string OpcUaTypes = "http://opcfoundation.org/UA/2008/02/Types.xsd";
        private readonly string m_nodesNamespaceUri;
        private readonly string m_schemaNamespaceUri;
        private readonly List<GenericDataType> m_dataTypes;
        #endregion
    }
}
