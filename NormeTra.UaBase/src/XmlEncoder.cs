using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Writes values in the OPC UA XML encoding (Part 6): each field is an element named after the
    /// field in the namespace in force, built-in values are element text (ByteStrings in base64,
    /// NodeIds in their text form) and variants hold an element named after their type.
    /// </summary>
    public class XmlEncoder : IEncoder
    {
        #region Constructors
        /// <summary>
        /// Creates an encoder that writes a root element with the name to the writer (or, without
        /// a writer, to a string that <see cref="Close"/> returns).
        /// </summary>
        public XmlEncoder(XmlQualifiedName root, XmlWriter writer, MessageContext context)
        {
            // Without a context, the global context's limits and tables apply.
            m_context = context ?? MessageContext.GlobalContext;
            m_namespaces = new Stack<string>();
            m_nestingLevel = 0;

            // Without a writer, output goes to a string builder with no XML declaration. Close
            // returns that text.
            if (writer == null)
            {
                m_destination = new StringBuilder();

                XmlWriterSettings settings = new XmlWriterSettings();
                settings.OmitXmlDeclaration = true;
                settings.ConformanceLevel = ConformanceLevel.Document;
                settings.Encoding = Encoding.UTF8;

                m_writer = XmlWriter.Create(m_destination, settings);
            }
            else
            {
                m_writer = writer;
            }

            if (root == null)
            {
                root = new XmlQualifiedName("Value", Namespaces.OpcUaXsd);
            }

            // The root namespace sits at the bottom of the stack, and PopNamespace never removes
            // it. That way Peek always has a value for field elements.
            m_namespaces.Push(root.Namespace);
            m_writer.WriteStartElement(root.Name, root.Namespace);
        }
        #endregion

        #region Public Members
        /// <summary>
        /// Ends the root element and returns the XML written (empty when writing to a caller's
        /// writer).
        /// </summary>
        public string Close()
        {
            // Repeated calls, including the one made by Dispose, do not end the root twice. They
            // keep returning the same text.
            if (!m_closed)
            {
                m_writer.WriteEndElement();
                m_writer.Flush();
                m_closed = true;

                // Only the writer this encoder created is disposed. A caller's writer is flushed
                // but left open.
                if (m_destination != null)
                {
                    m_writer.Dispose();
                }
            }

            return (m_destination != null) ? m_destination.ToString() : String.Empty;
        }

        /// <summary>
        /// Writes a value as the contents of a variant: an element named after its type (ListOf...
        /// for arrays, Matrix for multi-dimensional arrays).
        /// </summary>
        public void WriteVariantContents(object value, TypeInfo typeInfo)
        {
            if (value == null || typeInfo == null || typeInfo.BuiltInType == BuiltInType.Null)
            {
                return;
            }

            BuiltInType builtInType = typeInfo.BuiltInType;

            // Enumerations are written as their Int32 value. The abstract Number, Integer and
            // UInteger types cannot name an element, so the built-in type is taken from the value
            // itself.
            if (builtInType == BuiltInType.Enumeration)
            {
                builtInType = BuiltInType.Int32;
            }
            else if (builtInType == BuiltInType.Number || builtInType == BuiltInType.Integer || builtInType == BuiltInType.UInteger)
            {
                builtInType = TypeInfo.Construct(value).BuiltInType;
            }

            // A negative ValueRank means a scalar. A byte[] of type ByteString is one ByteString,
            // not an array of Byte, whatever the rank says.
            if (typeInfo.ValueRank < 0 || (builtInType == BuiltInType.ByteString && value is byte[]))
            {
                WriteScalar(builtInType.ToString(), builtInType, value);
                return;
            }

            Array elements;
            int[] dimensions = null;

            // Multi-dimensional values become a flat element list plus their dimensions. For an
            // int[2,3] that gives Dimensions 2 and 3 and six Int32 elements.
            if (value is Matrix matrix)
            {
                elements = matrix.Elements;
                dimensions = matrix.Dimensions;
            }
            else if (value is Array array && array.Rank > 1)
            {
                Matrix flat = new Matrix(array, builtInType);
                elements = flat.Elements;
                dimensions = flat.Dimensions;
            }
            else if (value is Array list)
            {
                elements = list;
            }
            else if (value is System.Collections.ICollection collection)
            {
                // A non-array collection is copied out as objects so it can be enumerated like an
                // Array. Each item is still converted through WriteScalar.
                object[] copy = new object[collection.Count];
                collection.CopyTo(copy, 0);
                elements = copy;
            }
            else
            {
                throw new StatusException(StatusCodes.BadEncodingError, "The array value of a variant is a {0}.", value.GetType().Name);
            }

            if (dimensions != null)
            {
                m_writer.WriteStartElement("Matrix", Namespaces.OpcUaXsd);
                m_writer.WriteStartElement("Dimensions", Namespaces.OpcUaXsd);

                foreach (int dimension in dimensions)
                {
                    WriteText("Int32", XmlConvert.ToString(dimension));
                }

                m_writer.WriteEndElement();
                m_writer.WriteStartElement("Elements", Namespaces.OpcUaXsd);
            }
            else
            {
                // The list element is named after the type, e.g. ListOfInt32, and each item
                // becomes a child named after the type, e.g. Int32.
                m_writer.WriteStartElement("ListOf" + builtInType, Namespaces.OpcUaXsd);
            }

            foreach (object element in elements)
            {
                WriteScalar(builtInType.ToString(), builtInType, element);
            }

            // This closes Elements for a matrix or ListOf for a list. The Matrix element itself is
            // closed below.
            m_writer.WriteEndElement();

            if (dimensions != null)
            {
                m_writer.WriteEndElement();
            }
        }
        #endregion

        #region IDisposable Members
        /// <summary>
        /// Closes the encoder.
        /// </summary>
        public void Dispose()
        {
            Close();
        }
        #endregion

        #region IEncoder Members
        /// <inheritdoc/>
        public EncodingType EncodingType => EncodingType.Xml;

        /// <inheritdoc/>
        public MessageContext Context => m_context;

        /// <summary>
        /// Sets the tables that the namespace and server indexes of the context are translated to.
        /// </summary>
        public void SetMappingTables(NamespaceTable namespaceUris, StringTable serverUris)
        {
            // Both tables are cleared first, so passing nulls switches mapping off.
            m_namespaceMappings = null;
            m_serverMappings = null;

            if (namespaceUris != null && m_context.NamespaceUris != null)
            {
                m_namespaceMappings = namespaceUris.CreateMapping(m_context.NamespaceUris, false);
            }

            if (serverUris != null && m_context.ServerUris != null)
            {
                m_serverMappings = serverUris.CreateMapping(m_context.ServerUris, false);
            }
        }

        /// <inheritdoc/>
        public void PushNamespace(string namespaceUri)
        {
            m_namespaces.Push(namespaceUri);
        }

        /// <inheritdoc/>
        public void PopNamespace()
        {
            // The bottom entry is the root namespace. Keeping it means an unbalanced pop cannot
            // empty the stack.
            if (m_namespaces.Count > 1)
            {
                m_namespaces.Pop();
            }
        }

        /// <inheritdoc/>
        public void WriteBoolean(string fieldName, bool value) { WriteText(fieldName, XmlConvert.ToString(value)); }

        /// <inheritdoc/>
        public void WriteSByte(string fieldName, sbyte value) { WriteText(fieldName, XmlConvert.ToString(value)); }

        /// <inheritdoc/>
        public void WriteByte(string fieldName, byte value) { WriteText(fieldName, XmlConvert.ToString(value)); }

        /// <inheritdoc/>
        public void WriteInt16(string fieldName, short value) { WriteText(fieldName, XmlConvert.ToString(value)); }

        /// <inheritdoc/>
        public void WriteUInt16(string fieldName, ushort value) { WriteText(fieldName, XmlConvert.ToString(value)); }

        /// <inheritdoc/>
        public void WriteInt32(string fieldName, int value) { WriteText(fieldName, XmlConvert.ToString(value)); }

        /// <inheritdoc/>
        public void WriteUInt32(string fieldName, uint value) { WriteText(fieldName, XmlConvert.ToString(value)); }

        /// <inheritdoc/>
        public void WriteInt64(string fieldName, long value) { WriteText(fieldName, XmlConvert.ToString(value)); }

        /// <inheritdoc/>
        public void WriteUInt64(string fieldName, ulong value) { WriteText(fieldName, XmlConvert.ToString(value)); }

        /// <inheritdoc/>
        public void WriteFloat(string fieldName, float value) { WriteText(fieldName, XmlConvert.ToString(value)); }

        /// <inheritdoc/>
        public void WriteDouble(string fieldName, double value) { WriteText(fieldName, XmlConvert.ToString(value)); }

        /// <summary>
        /// Writes a string; a null string is not written.
        /// </summary>
        public void WriteString(string fieldName, string value)
        {
            // A null string writes no element at all. An empty string writes an empty element.
            if (value != null)
            {
                // A limit of 0 means no limit. The check counts UTF-16 chars, not encoded bytes.
                if (m_context.MaxStringLength > 0 && m_context.MaxStringLength < value.Length)
                {
                    throw new StatusException(StatusCodes.BadEncodingLimitsExceeded, "MaxStringLength {0} < {1}", m_context.MaxStringLength, value.Length);
                }

                WriteText(fieldName, value);
            }
        }

        /// <inheritdoc/>
        public void WriteDateTime(string fieldName, DateTime value)
        {
            // Local times are converted to UTC. Unspecified times are taken as UTC without
            // shifting, so the text always carries the UTC marker.
            if (value.Kind == DateTimeKind.Local)
            {
                value = value.ToUniversalTime();
            }
            else if (value.Kind == DateTimeKind.Unspecified)
            {
                value = DateTime.SpecifyKind(value, DateTimeKind.Utc);
            }

            WriteText(fieldName, XmlConvert.ToString(value, XmlDateTimeSerializationMode.RoundtripKind));
        }

        /// <inheritdoc/>
        public void WriteGuid(string fieldName, Uuid value)
        {
            BeginField(fieldName);
            WriteText("String", value.ToString());
            EndField(fieldName);
        }

        /// <inheritdoc/>
        public void WriteByteString(string fieldName, byte[] value)
        {
            if (value == null)
            {
                return;
            }

            // A limit of 0 means no limit. An empty array passes and becomes an empty element.
            if (m_context.MaxByteStringLength > 0 && m_context.MaxByteStringLength < value.Length)
            {
                throw new StatusException(StatusCodes.BadEncodingLimitsExceeded, "MaxByteStringLength {0} < {1}", m_context.MaxByteStringLength, value.Length);
            }

            WriteText(fieldName, Convert.ToBase64String(value));
        }

        /// <summary>
        /// Writes an XML element as the child of the field element.
        /// </summary>
        public void WriteXmlElement(string fieldName, XmlString value)
        {
            if (XmlString.IsNull(value))
            {
                return;
            }

            BeginField(fieldName);
            // The string goes out as-is, without escaping, so it must already be well-formed XML.
            m_writer.WriteRaw(value.ToString());
            EndField(fieldName);
        }

        /// <inheritdoc/>
        public void WriteNodeId(string fieldName, NodeId value)
        {
            if (value == null)
            {
                return;
            }

            BeginField(fieldName);
            // Only the namespace index is translated; the identifier and its type are kept.
            NodeId mapped = new NodeId(value.IdType, value.Identifier, MapNamespaceIndex(value.NamespaceIndex));
            WriteText("Identifier", mapped.ToString());
            EndField(fieldName);
        }

        /// <inheritdoc/>
        public void WriteExpandedNodeId(string fieldName, ExpandedNodeId value)
        {
            if (value == null)
            {
                return;
            }

            BeginField(fieldName);

            ExpandedNodeId mapped = value;

            if (String.IsNullOrEmpty(value.NamespaceUri))
            {
                uint serverIndex = value.ServerIndex;

                // Server index 0 is never remapped, and neither is an index outside the table.
                // Mapping happens only when the value carries no namespace URI; with a URI set,
                // the value is written as given and its namespace index is not mapped either.
                if (serverIndex > 0 && m_serverMappings != null && serverIndex < m_serverMappings.Length)
                {
                    serverIndex = m_serverMappings[serverIndex];
                }

                mapped = new ExpandedNodeId(value.IdType, value.Identifier, MapNamespaceIndex(value.NamespaceIndex), serverIndex);
            }

            WriteText("Identifier", mapped.ToString());
            EndField(fieldName);
        }

        /// <inheritdoc/>
        public void WriteStatusCode(string fieldName, StatusCode value)
        {
            BeginField(fieldName);
            WriteText("Code", XmlConvert.ToString(value.Code));
            EndField(fieldName);
        }

        /// <inheritdoc/>
        public void WriteDiagnosticInfo(string fieldName, DiagnosticInfo value)
        {
            if (value == null)
            {
                return;
            }

            CheckNestingLevel();

            try
            {
                BeginField(fieldName);
                PushNamespace(Namespaces.OpcUaXsd);

                // Negative indexes mean absent, and the element is skipped. A Good inner status is
                // also left out.
                if (value.SymbolicId >= 0) WriteInt32("SymbolicId", value.SymbolicId);
                if (value.NamespaceUri >= 0) WriteInt32("NamespaceUri", value.NamespaceUri);
                if (value.Locale >= 0) WriteInt32("Locale", value.Locale);
                if (value.LocalizedText >= 0) WriteInt32("LocalizedText", value.LocalizedText);
                WriteString("AdditionalInfo", value.AdditionalInfo);
                if (value.InnerStatusCode != StatusCodes.Good) WriteStatusCode("InnerStatusCode", value.InnerStatusCode);
                // Nested diagnostics recurse through this method, and each level counts against
                // the nesting limit.
                WriteDiagnosticInfo("InnerDiagnosticInfo", value.InnerDiagnosticInfo);

                PopNamespace();
                EndField(fieldName);
            }
            finally
            {
                // This balances the increment made by CheckNestingLevel on every exit path.
                m_nestingLevel--;
            }
        }

        /// <inheritdoc/>
        public void WriteQualifiedName(string fieldName, QualifiedName value)
        {
            if (value == null)
            {
                return;
            }

            BeginField(fieldName);
            PushNamespace(Namespaces.OpcUaXsd);
            WriteUInt16("NamespaceIndex", MapNamespaceIndex(value.NamespaceIndex));
            WriteString("Name", value.Name);
            PopNamespace();
            EndField(fieldName);
        }

        /// <inheritdoc/>
        public void WriteLocalizedText(string fieldName, LocalizedText value)
        {
            if (value == null)
            {
                return;
            }

            BeginField(fieldName);
            PushNamespace(Namespaces.OpcUaXsd);
            WriteString("Locale", value.Locale);
            WriteString("Text", value.Text);
            PopNamespace();
            EndField(fieldName);
        }

        /// <inheritdoc/>
        public void WriteVariant(string fieldName, Variant value)
        {
            // Variants can hold variants, extension objects and data values, so every level is
            // counted.
            CheckNestingLevel();

            try
            {
                BeginField(fieldName);
                // The Value wrapper is written even for a null variant, which gives an empty Value
                // element.
                m_writer.WriteStartElement("Value", Namespaces.OpcUaXsd);
                WriteVariantContents(value.Value, value.TypeInfo);
                m_writer.WriteEndElement();
                EndField(fieldName);
            }
            finally
            {
                m_nestingLevel--;
            }
        }

        /// <inheritdoc/>
        public void WriteDataValue(string fieldName, DataValue value)
        {
            if (value == null)
            {
                return;
            }

            BeginField(fieldName);
            PushNamespace(Namespaces.OpcUaXsd);

            // Fields at their defaults are omitted: a null value, Good status, DateTime.MinValue
            // timestamps and zero picoseconds.
            if (value.Value != null) WriteVariant("Value", value.WrappedValue);
            if (value.StatusCode != StatusCodes.Good) WriteStatusCode("StatusCode", value.StatusCode);
            if (value.SourceTimestamp != DateTime.MinValue) WriteDateTime("SourceTimestamp", value.SourceTimestamp);
            if (value.SourcePicoseconds != 0) WriteUInt16("SourcePicoseconds", value.SourcePicoseconds);
            if (value.ServerTimestamp != DateTime.MinValue) WriteDateTime("ServerTimestamp", value.ServerTimestamp);
            if (value.ServerPicoseconds != 0) WriteUInt16("ServerPicoseconds", value.ServerPicoseconds);

            PopNamespace();
            EndField(fieldName);
        }

        /// <summary>
        /// Writes an extension object: the type id and the body (the encodeable's element, a
        /// base64 ByteString or the XML element).
        /// </summary>
        public void WriteExtensionObject(string fieldName, ExtensionObject value)
        {
            if (value == null)
            {
                return;
            }

            CheckNestingLevel();

            try
            {
                BeginField(fieldName);
                PushNamespace(Namespaces.OpcUaXsd);

                object body = value.Body;
                IEncodeable encodeable = body as IEncodeable;

                // An encodeable body's own XML encoding id takes precedence over the stored
                // TypeId.
                WriteExpandedNodeId("TypeId", (encodeable != null) ? encodeable.XmlEncodingId : value.TypeId);

                // A null body writes the TypeId only, with no Body element.
                if (body != null)
                {
                    m_writer.WriteStartElement("Body", Namespaces.OpcUaXsd);

                    if (encodeable != null)
                    {
                        // The encodeable's fields are nested inside an element named by its XML
                        // type name.
                        XmlQualifiedName name = EncodeableFactory.GetXmlName(encodeable.GetType());
                        m_writer.WriteStartElement(name.Name, name.Namespace);
                        encodeable.Encode(this);
                        m_writer.WriteEndElement();
                    }
                    else if (body is byte[] bytes)
                    {
                        WriteText("ByteString", Convert.ToBase64String(bytes));
                    }
                    else if (body is ByteString byteString)
                    {
                        WriteText("ByteString", Convert.ToBase64String((byte[])byteString));
                    }
                    else if (body is XmlString xml)
                    {
                        m_writer.WriteRaw(xml.ToString());
                    }
                    else if (body is XmlElement element)
                    {
                        m_writer.WriteRaw(element.OuterXml);
                    }
                    else
                    {
                        throw new StatusException(StatusCodes.BadEncodingError, "Cannot encode an extension object body of type {0}.", body.GetType().FullName);
                    }

                    m_writer.WriteEndElement();
                }

                PopNamespace();
                EndField(fieldName);
            }
            finally
            {
                m_nestingLevel--;
            }
        }

        /// <inheritdoc/>
        public void WriteEncodeable(string fieldName, IEncodeable value, Type systemType)
        {
            CheckNestingLevel();

            try
            {
                // A null value with a concrete IEncodeable type is written as a default instance,
                // so the field element is still present. With no usable type nothing is written.
                if (value == null && systemType != null && typeof(IEncodeable).IsAssignableFrom(systemType) && !systemType.IsAbstract)
                {
                    value = Activator.CreateInstance(systemType) as IEncodeable;
                }

                if (value == null)
                {
                    return;
                }

                BeginField(fieldName);
                value.Encode(this);
                EndField(fieldName);
            }
            finally
            {
                // This also runs on the early return, balancing the increment made above.
                m_nestingLevel--;
            }
        }

        /// <summary>
        /// Writes an enumerated value as Name_Value.
        /// </summary>
        public void WriteEnumerated(string fieldName, Enum value)
        {
            if (value == null)
            {
                return;
            }

            // An enum member named Running with value 2 is written as Running_2. An undefined
            // value 5 becomes 5_5. Values outside the Int32 range throw OverflowException.
            WriteText(fieldName, String.Format(CultureInfo.InvariantCulture, "{0}_{1}", value, Convert.ToInt32(value, CultureInfo.InvariantCulture)));
        }

        /// <inheritdoc/>
        public void WriteEncodingMask(uint encodingMask)
        {
            WriteUInt32("EncodingMask", encodingMask);
        }

        /// <inheritdoc/>
        public void WriteGenericEncodeable(string fieldName, BaseGenericEncodeableObject value, GenericStructuredDataTypeDefinition dataType)
        {
            // A null value with a data type is written as an empty instance of that type.
            if (value == null && dataType != null)
            {
                value = BinaryEncoder.CreateGenericEncodeable(dataType);
            }

            WriteEncodeable(fieldName, value, null);
        }

        /// <inheritdoc/>
        public void WriteGenericEncodeable(string fieldName, GenericEncodeableObject value, GenericStructureDataType dataType)
        {
            if (value == null && dataType != null)
            {
                value = new GenericEncodeableObject(dataType);
            }

            WriteEncodeable(fieldName, value, null);
        }

        /// <inheritdoc/>
        public void WriteGenericEnumerated(string fieldName, int value, GenericEnumerationDataTypeDefinition dataType)
        {
            // Generic enumerations are written as the bare Int32, not in Name_Value form.
            WriteInt32(fieldName, value);
        }
        #endregion

        #region Arrays
        /// <inheritdoc/>
        public void WriteBooleanArray(string fieldName, IList<bool> values) { WriteArray(fieldName, values, "Boolean", v => WriteBoolean("Boolean", v)); }

        /// <inheritdoc/>
        public void WriteSByteArray(string fieldName, IList<sbyte> values) { WriteArray(fieldName, values, "SByte", v => WriteSByte("SByte", v)); }

        /// <inheritdoc/>
        public void WriteByteArray(string fieldName, IList<byte> values) { WriteArray(fieldName, values, "Byte", v => WriteByte("Byte", v)); }

        /// <inheritdoc/>
        public void WriteInt16Array(string fieldName, IList<short> values) { WriteArray(fieldName, values, "Int16", v => WriteInt16("Int16", v)); }

        /// <inheritdoc/>
        public void WriteUInt16Array(string fieldName, IList<ushort> values) { WriteArray(fieldName, values, "UInt16", v => WriteUInt16("UInt16", v)); }

        /// <inheritdoc/>
        public void WriteInt32Array(string fieldName, IList<int> values) { WriteArray(fieldName, values, "Int32", v => WriteInt32("Int32", v)); }

        /// <inheritdoc/>
        public void WriteUInt32Array(string fieldName, IList<uint> values) { WriteArray(fieldName, values, "UInt32", v => WriteUInt32("UInt32", v)); }

        /// <inheritdoc/>
        public void WriteInt64Array(string fieldName, IList<long> values) { WriteArray(fieldName, values, "Int64", v => WriteInt64("Int64", v)); }

        /// <inheritdoc/>
        public void WriteUInt64Array(string fieldName, IList<ulong> values) { WriteArray(fieldName, values, "UInt64", v => WriteUInt64("UInt64", v)); }

        /// <inheritdoc/>
        public void WriteFloatArray(string fieldName, IList<float> values) { WriteArray(fieldName, values, "Float", v => WriteFloat("Float", v)); }

        /// <inheritdoc/>
        public void WriteDoubleArray(string fieldName, IList<double> values) { WriteArray(fieldName, values, "Double", v => WriteDouble("Double", v)); }

        /// <inheritdoc/>
        public void WriteStringArray(string fieldName, IList<string> values) { WriteArray(fieldName, values, "String", v => WriteString("String", v)); }

        /// <inheritdoc/>
        public void WriteDateTimeArray(string fieldName, IList<DateTime> values) { WriteArray(fieldName, values, "DateTime", v => WriteDateTime("DateTime", v)); }

        /// <inheritdoc/>
        public void WriteGuidArray(string fieldName, IList<Uuid> values) { WriteArray(fieldName, values, "Guid", v => WriteGuid("Guid", v)); }

        /// <inheritdoc/>
        public void WriteByteStringArray(string fieldName, IList<byte[]> values) { WriteArray(fieldName, values, "ByteString", v => WriteByteString("ByteString", v)); }

        /// <inheritdoc/>
        public void WriteXmlElementArray(string fieldName, IList<XmlString> values) { WriteArray(fieldName, values, "XmlElement", v => WriteXmlElement("XmlElement", v)); }

        /// <inheritdoc/>
        public void WriteNodeIdArray(string fieldName, IList<NodeId> values) { WriteArray(fieldName, values, "NodeId", v => WriteNodeId("NodeId", v)); }

        /// <inheritdoc/>
        public void WriteExpandedNodeIdArray(string fieldName, IList<ExpandedNodeId> values) { WriteArray(fieldName, values, "ExpandedNodeId", v => WriteExpandedNodeId("ExpandedNodeId", v)); }

        /// <inheritdoc/>
        public void WriteStatusCodeArray(string fieldName, IList<StatusCode> values) { WriteArray(fieldName, values, "StatusCode", v => WriteStatusCode("StatusCode", v)); }

        /// <inheritdoc/>
        public void WriteDiagnosticInfoArray(string fieldName, IList<DiagnosticInfo> values) { WriteArray(fieldName, values, "DiagnosticInfo", v => WriteDiagnosticInfo("DiagnosticInfo", v ?? new DiagnosticInfo())); }

        /// <inheritdoc/>
        public void WriteQualifiedNameArray(string fieldName, IList<QualifiedName> values) { WriteArray(fieldName, values, "QualifiedName", v => WriteQualifiedName("QualifiedName", v ?? QualifiedName.Null)); }

        /// <inheritdoc/>
        public void WriteLocalizedTextArray(string fieldName, IList<LocalizedText> values) { WriteArray(fieldName, values, "LocalizedText", v => WriteLocalizedText("LocalizedText", v ?? LocalizedText.Null)); }

        /// <inheritdoc/>
        public void WriteVariantArray(string fieldName, IList<Variant> values) { WriteArray(fieldName, values, "Variant", v => WriteVariant("Variant", v)); }

        /// <inheritdoc/>
        public void WriteDataValueArray(string fieldName, IList<DataValue> values) { WriteArray(fieldName, values, "DataValue", v => WriteDataValue("DataValue", v ?? new DataValue())); }

        /// <inheritdoc/>
        public void WriteExtensionObjectArray(string fieldName, IList<ExtensionObject> values) { WriteArray(fieldName, values, "ExtensionObject", v => WriteExtensionObject("ExtensionObject", v ?? new ExtensionObject())); }

        /// <inheritdoc/>
        public void WriteEncodeableArray(string fieldName, IList<IEncodeable> values, Type systemType)
        {
            // Items take the XML name of the system type. Without one, they are named
            // ExtensionObject.
            string elementName = (systemType != null) ? EncodeableFactory.GetXmlName(systemType).Name : "ExtensionObject";
            WriteArray(fieldName, values, elementName, v => WriteEncodeable(elementName, v, systemType));
        }

        /// <inheritdoc/>
        public void WriteGenericEncodeableArray(string fieldName, IList<BaseGenericEncodeableObject> values, GenericStructuredDataTypeDefinition dataType)
        {
            WriteArray(fieldName, values, "Structure", v => WriteGenericEncodeable("Structure", v, dataType));
        }

        /// <inheritdoc/>
        public void WriteGenericEncodeableArray(string fieldName, IList<GenericEncodeableObject> values, GenericStructureDataType dataType)
        {
            WriteArray(fieldName, values, "Structure", v => WriteGenericEncodeable("Structure", v, dataType));
        }

        /// <inheritdoc/>
        public void WriteGenericEnumeratedArray(string fieldName, IList<int> values, GenericEnumerationDataTypeDefinition dataType)
        {
            WriteInt32Array(fieldName, values);
        }
        #endregion

        #region Private Methods
        private void WriteArray<T>(string fieldName, IList<T> values, string elementName, Action<T> writeElement)
        {
            // A null list writes nothing. An empty list writes an empty field element, so the two
            // stay distinguishable.
            if (values == null)
            {
                return;
            }

            // A limit of 0 means no limit.
            if (m_context.MaxArrayLength > 0 && m_context.MaxArrayLength < values.Count)
            {
                throw new StatusException(StatusCodes.BadEncodingLimitsExceeded, "MaxArrayLength {0} < {1}", m_context.MaxArrayLength, values.Count);
            }

            BeginField(fieldName);
            // Item elements are always in the UA types namespace, whatever the field's namespace
            // is.
            PushNamespace(Namespaces.OpcUaXsd);

            foreach (T value in values)
            {
                writeElement(value);
            }

            PopNamespace();
            EndField(fieldName);
        }

        private void BeginField(string fieldName)
        {
            // An empty field name writes no wrapper, so the content goes straight into the current
            // element.
            if (!String.IsNullOrEmpty(fieldName))
            {
                m_writer.WriteStartElement(fieldName, m_namespaces.Peek());
            }
        }

        private void EndField(string fieldName)
        {
            if (!String.IsNullOrEmpty(fieldName))
            {
                m_writer.WriteEndElement();
            }
        }

        private void WriteText(string fieldName, string text)
        {
            // With no field name the text goes straight into the open element.
            if (String.IsNullOrEmpty(fieldName))
            {
                m_writer.WriteString(text);
                return;
            }

            m_writer.WriteStartElement(fieldName, m_namespaces.Peek());

            // an empty text is an empty element, which an indenting writer leaves empty.
            if (!String.IsNullOrEmpty(text))
            {
                m_writer.WriteString(text);
            }

            m_writer.WriteEndElement();
        }

        private void CheckNestingLevel()
        {
            // The counter goes up before the test. On failure this undoes its own increment,
            // because callers invoke it before their try block, so their finally does not run when
            // it throws and the count would otherwise stay one too high.
            if (++m_nestingLevel > BinaryEncoder.MaxNestingLevel)
            {
                m_nestingLevel--;
                throw new StatusException(StatusCodes.BadEncodingLimitsExceeded, "Maximum nesting level of {0} was exceeded.", BinaryEncoder.MaxNestingLevel);
            }
        }

        /// <summary>
        /// A null table, an index past its end, or an entry of UInt16.MaxValue leaves the index
        /// unchanged. With a table of [0, 3], index 1 is written as 3 and index 5 stays 5.
        /// </summary>
        private ushort MapNamespaceIndex(ushort namespaceIndex)
        {
            if (m_namespaceMappings != null && namespaceIndex < m_namespaceMappings.Length && m_namespaceMappings[namespaceIndex] != UInt16.MaxValue)
            {
                return m_namespaceMappings[namespaceIndex];
            }

            return namespaceIndex;
        }

        /// <summary>
        /// Writes one value of a built-in type as an element with the name.
        /// </summary>
        private void WriteScalar(string elementName, BuiltInType builtInType, object value)
        {
            // Type-named elements such as Int32 belong to the UA types namespace. The finally pops
            // it again on every return and on a throw.
            PushNamespace(Namespaces.OpcUaXsd);

            try
            {
                CultureInfo invariant = CultureInfo.InvariantCulture;

                switch (builtInType)
                {
                    // Conversions use the invariant culture, so string values parse the same
                    // everywhere. Out-of-range numbers throw, e.g. an Int32 of 300 given as Byte.
                    case BuiltInType.Boolean: WriteBoolean(elementName, Convert.ToBoolean(value, invariant)); return;
                    case BuiltInType.SByte: WriteSByte(elementName, Convert.ToSByte(value, invariant)); return;
                    case BuiltInType.Byte: WriteByte(elementName, Convert.ToByte(value, invariant)); return;
                    case BuiltInType.Int16: WriteInt16(elementName, Convert.ToInt16(value, invariant)); return;
                    case BuiltInType.UInt16: WriteUInt16(elementName, Convert.ToUInt16(value, invariant)); return;
                    case BuiltInType.Int32: WriteInt32(elementName, Convert.ToInt32(value, invariant)); return;
                    case BuiltInType.UInt32: WriteUInt32(elementName, Convert.ToUInt32(value, invariant)); return;
                    case BuiltInType.Int64: WriteInt64(elementName, Convert.ToInt64(value, invariant)); return;
                    case BuiltInType.UInt64: WriteUInt64(elementName, Convert.ToUInt64(value, invariant)); return;
                    case BuiltInType.Float: WriteFloat(elementName, Convert.ToSingle(value, invariant)); return;
                    case BuiltInType.Double: WriteDouble(elementName, Convert.ToDouble(value, invariant)); return;
                    // Unlike WriteString, a null string here becomes an empty element, so the item
                    // keeps its position.
                    case BuiltInType.String: WriteText(elementName, (string)value ?? String.Empty); return;
                    case BuiltInType.DateTime: WriteDateTime(elementName, (DateTime)value); return;
                    case BuiltInType.Guid: WriteGuid(elementName, (value is Uuid uuid) ? uuid : new Uuid((Guid)value)); return;
                    case BuiltInType.ByteString: WriteText(elementName, Convert.ToBase64String(BinaryEncoder.ToBytes(value) ?? new byte[0])); return;
                    case BuiltInType.XmlElement: WriteXmlElement(elementName, (value is XmlElement element) ? new XmlString(element) : (XmlString)value); return;
                    case BuiltInType.NodeId: WriteNodeId(elementName, (NodeId)value ?? NodeId.Null); return;
                    case BuiltInType.ExpandedNodeId: WriteExpandedNodeId(elementName, (ExpandedNodeId)value ?? ExpandedNodeId.Null); return;
                    case BuiltInType.StatusCode: WriteStatusCode(elementName, (value is StatusCode code) ? code : new StatusCode(Convert.ToUInt32(value, invariant))); return;
                    case BuiltInType.QualifiedName: WriteQualifiedName(elementName, (QualifiedName)value ?? QualifiedName.Null); return;
                    case BuiltInType.LocalizedText: WriteLocalizedText(elementName, (LocalizedText)value ?? LocalizedText.Null); return;
                    // A bare encodeable is wrapped in an extension object. A null becomes an empty
                    // one.
                    case BuiltInType.ExtensionObject: WriteExtensionObject(elementName, (value is IEncodeable encodeable) ? new ExtensionObject(encodeable) : ((ExtensionObject)value ?? new ExtensionObject())); return;
                    case BuiltInType.DataValue: WriteDataValue(elementName, (DataValue)value ?? new DataValue()); return;
                    case BuiltInType.DiagnosticInfo: WriteDiagnosticInfo(elementName, (DiagnosticInfo)value ?? new DiagnosticInfo()); return;
                    // A value that is not already a Variant is wrapped with no type info.
                    case BuiltInType.Variant: WriteVariant(elementName, (value is Variant variant) ? variant : new Variant(value, (TypeInfo)null)); return;
                }

                // Only the types listed above can be written. Anything else, such as Null, is an
                // error.
                throw new StatusException(StatusCodes.BadEncodingError, "Cannot encode a value of type {0}.", builtInType);
            }
            finally
            {
                PopNamespace();
            }
        }
        #endregion

        #region Private Fields
        private readonly MessageContext m_context;
        private readonly XmlWriter m_writer;
        /// <summary>
        /// This is non-null exactly when the encoder created its own writer.
        /// </summary>
        private readonly StringBuilder m_destination;
        private readonly Stack<string> m_namespaces;
        private bool m_closed;
        /// <summary>
        /// This counts the open variants, extension objects, encodeables and diagnostic infos,
        /// against BinaryEncoder.MaxNestingLevel.
        /// </summary>
        private int m_nestingLevel;
        private ushort[] m_namespaceMappings;
        private ushort[] m_serverMappings;
        #endregion
    }
}
