using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Reads values in the OPC UA XML encoding (Part 6) from an element: each field is read from
    /// the next child element with the field's name; a missing field gives the default value.
    /// Malformed values are refused with a <see cref="StatusException"/> with BadDecodingError.
    /// </summary>
    public class XmlDecoder : IDecoder
    {
        #region Constructors
        /// <summary>
        /// Creates a decoder that reads the element (a null element reads as empty).
        /// </summary>
        public XmlDecoder(XmlElement element, MessageContext context)
        {
            // A null context falls back to the global one, so m_context is never null.
            m_context = context ?? MessageContext.GlobalContext;
            m_namespaces = new Stack<string>();
            // The base namespace stays at the bottom of the stack; PopNamespace never removes it.
            m_namespaces.Push(Namespaces.OpcUaXsd);
            m_stack = new Stack<Cursor>();

            if (element == null)
            {
                XmlDocument document = new XmlDocument();
                element = document.CreateElement("Value", Namespaces.OpcUaXsd);
            }

            m_current = new Cursor(element);
        }
        #endregion

        #region Public Members
        /// <summary>
        /// Reads the element the decoder was created with as the contents of a variant: its name
        /// gives the type (ListOf... for arrays, Matrix for multi-dimensional arrays).
        /// </summary>
        public object ReadVariantContents(out TypeInfo typeInfo)
        {
            // Reads the constructor's element, not a child of it.
            return ReadVariantElement(m_current.Element, out typeInfo);
        }

        /// <summary>
        /// Ends decoding.
        /// </summary>
        public void Close()
        {
            // Drops any cursors left by an element that was refused.
            m_stack.Clear();
        }
        #endregion

        #region IDisposable Members
        /// <summary>
        /// Ends decoding.
        /// </summary>
        public void Dispose()
        {
            Close();
        }
        #endregion

        #region IDecoder Members
        /// <inheritdoc/>
        public EncodingType EncodingType => EncodingType.Xml;

        /// <inheritdoc/>
        public MessageContext Context => m_context;

        /// <summary>
        /// Sets the tables that the namespace and server indexes in the XML refer to; they are
        /// translated to the indexes of the context's tables.
        /// </summary>
        public void SetMappingTables(NamespaceTable namespaceUris, StringTable serverUris)
        {
            // Old mappings are dropped first. If either side has no table, the indexes of that
            // kind pass through unchanged.
            m_namespaceMappings = null;
            m_serverMappings = null;

            if (namespaceUris != null && m_context.NamespaceUris != null)
            {
                m_namespaceMappings = m_context.NamespaceUris.CreateMapping(namespaceUris, false);
            }

            if (serverUris != null && m_context.ServerUris != null)
            {
                m_serverMappings = m_context.ServerUris.CreateMapping(serverUris, false);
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
            // A pop that has no matching push leaves the base namespace in place.
            if (m_namespaces.Count > 1)
            {
                m_namespaces.Pop();
            }
        }

        /// <inheritdoc/>
        public bool ReadBoolean(string fieldName) { string text = ReadText(fieldName); return (text == null) ? false : Parse(text, XmlConvert.ToBoolean); }

        /// <inheritdoc/>
        public sbyte ReadSByte(string fieldName) { string text = ReadText(fieldName); return (text == null) ? (sbyte)0 : Parse(text, XmlConvert.ToSByte); }

        /// <inheritdoc/>
        public byte ReadByte(string fieldName) { string text = ReadText(fieldName); return (text == null) ? (byte)0 : Parse(text, XmlConvert.ToByte); }

        /// <inheritdoc/>
        public short ReadInt16(string fieldName) { string text = ReadText(fieldName); return (text == null) ? (short)0 : Parse(text, XmlConvert.ToInt16); }

        /// <inheritdoc/>
        public ushort ReadUInt16(string fieldName) { string text = ReadText(fieldName); return (text == null) ? (ushort)0 : Parse(text, XmlConvert.ToUInt16); }

        /// <inheritdoc/>
        public int ReadInt32(string fieldName) { string text = ReadText(fieldName); return (text == null) ? 0 : Parse(text, XmlConvert.ToInt32); }

        /// <inheritdoc/>
        public uint ReadUInt32(string fieldName) { string text = ReadText(fieldName); return (text == null) ? 0u : Parse(text, XmlConvert.ToUInt32); }

        /// <inheritdoc/>
        public long ReadInt64(string fieldName) { string text = ReadText(fieldName); return (text == null) ? 0L : Parse(text, XmlConvert.ToInt64); }

        /// <inheritdoc/>
        public ulong ReadUInt64(string fieldName) { string text = ReadText(fieldName); return (text == null) ? 0UL : Parse(text, XmlConvert.ToUInt64); }

        /// <inheritdoc/>
        public float ReadFloat(string fieldName) { string text = ReadText(fieldName); return (text == null) ? 0f : Parse(text, XmlConvert.ToSingle); }

        /// <inheritdoc/>
        public double ReadDouble(string fieldName) { string text = ReadText(fieldName); return (text == null) ? 0d : Parse(text, XmlConvert.ToDouble); }

        /// <inheritdoc/>
        public string ReadString(string fieldName)
        {
            string text = ReadText(fieldName);

            // A MaxStringLength of 0 or less means no limit. The length is that of the text as
            // read, whitespace included.
            if (text != null && m_context.MaxStringLength > 0 && m_context.MaxStringLength < text.Length)
            {
                throw new StatusException(StatusCodes.BadEncodingLimitsExceeded, "MaxStringLength {0} < {1}", m_context.MaxStringLength, text.Length);
            }

            return text;
        }

        /// <inheritdoc/>
        public DateTime ReadDateTime(string fieldName)
        {
            string text = ReadText(fieldName);

            // Both a missing and an empty field give DateTime.MinValue.
            if (String.IsNullOrEmpty(text))
            {
                return DateTime.MinValue;
            }

            // The result is always in UTC, whatever offset the text carries.
            return Parse(text, t => XmlConvert.ToDateTime(t, XmlDateTimeSerializationMode.Utc));
        }

        /// <inheritdoc/>
        public Uuid ReadGuid(string fieldName)
        {
            XmlElement element = FindField(fieldName);

            if (element == null)
            {
                return Uuid.Empty;
            }

            XmlElement text = FindChild(element, "String");
            // The value may be wrapped in a String child or be the element's own text.
            string value = (text != null) ? text.InnerText : element.InnerText;
            return Parse(value.Trim(), t => new Uuid(t));
        }

        /// <inheritdoc/>
        public byte[] ReadByteString(string fieldName)
        {
            XmlElement element = FindField(fieldName);

            // Missing and xsi:nil both give null. An empty element decodes to an empty array.
            if (element == null || IsNil(element))
            {
                return null;
            }

            byte[] bytes = Parse(element.InnerText.Trim(), Convert.FromBase64String);

            // The limit applies to the decoded bytes, not to the Base64 text. For example, "AAAA"
            // is 4 characters but counts as 3 bytes.
            if (m_context.MaxByteStringLength > 0 && m_context.MaxByteStringLength < bytes.Length)
            {
                throw new StatusException(StatusCodes.BadEncodingLimitsExceeded, "MaxByteStringLength {0} < {1}", m_context.MaxByteStringLength, bytes.Length);
            }

            return bytes;
        }

        /// <inheritdoc/>
        public XmlString ReadXmlElement(string fieldName)
        {
            XmlElement element = FindField(fieldName);

            if (element == null)
            {
                return XmlString.Null;
            }

            // Only the first child element is kept. An element holding only text reads as
            // XmlString.Null.
            foreach (XmlNode child in element.ChildNodes)
            {
                if (child is XmlElement inner)
                {
                    return new XmlString(inner);
                }
            }

            return XmlString.Null;
        }

        /// <inheritdoc/>
        public NodeId ReadNodeId(string fieldName)
        {
            XmlElement element = FindField(fieldName);

            if (element == null)
            {
                return NodeId.Null;
            }

            XmlElement identifier = FindChild(element, "Identifier");
            string text = ((identifier != null) ? identifier.InnerText : element.InnerText).Trim();
            NodeId nodeId = Parse(text, NodeId.Parse);

            // Namespace 0 is not translated.
            if (nodeId.NamespaceIndex != 0)
            {
                nodeId = new NodeId(nodeId.IdType, nodeId.Identifier, MapNamespaceIndex(nodeId.NamespaceIndex));
            }

            return nodeId;
        }

        /// <inheritdoc/>
        public ExpandedNodeId ReadExpandedNodeId(string fieldName)
        {
            XmlElement element = FindField(fieldName);

            if (element == null)
            {
                return ExpandedNodeId.Null;
            }

            XmlElement identifier = FindChild(element, "Identifier");
            string text = ((identifier != null) ? identifier.InnerText : element.InnerText).Trim();
            ExpandedNodeId nodeId = Parse(text, ExpandedNodeId.Parse);

            // Only index-based ids are translated. An id that carries a namespace URI is kept as
            // written, because its index is not an index into the XML's tables.
            if (String.IsNullOrEmpty(nodeId.NamespaceUri) && (nodeId.NamespaceIndex != 0 || nodeId.ServerIndex != 0))
            {
                uint serverIndex = nodeId.ServerIndex;

                // Server index 0 is the local server and is kept as it is. Other indexes are
                // translated only when the table has an entry for them.
                if (serverIndex > 0 && m_serverMappings != null && serverIndex < m_serverMappings.Length && m_serverMappings[serverIndex] != UInt16.MaxValue)
                {
                    serverIndex = m_serverMappings[serverIndex];
                }

                nodeId = new ExpandedNodeId(nodeId.IdType, nodeId.Identifier, MapNamespaceIndex(nodeId.NamespaceIndex), serverIndex);
            }

            return nodeId;
        }

        /// <inheritdoc/>
        public StatusCode ReadStatusCode(string fieldName)
        {
            XmlElement element = FindField(fieldName);

            if (element == null)
            {
                // A missing status code reads as Good.
                return new StatusCode(StatusCodes.Good);
            }

            XmlElement code = FindChild(element, "Code");
            string text = ((code != null) ? code.InnerText : element.InnerText).Trim();
            return new StatusCode(Parse(text, XmlConvert.ToUInt32));
        }

        /// <inheritdoc/>
        public DiagnosticInfo ReadDiagnosticInfo(string fieldName)
        {
            XmlElement element = FindField(fieldName);

            // An element with no children reads as null, like a missing one.
            if (element == null || !element.HasChildNodes)
            {
                return null;
            }

            CheckNestingLevel();

            try
            {
                DiagnosticInfo value = new DiagnosticInfo();

                Enter(element);
                PushNamespace(Namespaces.OpcUaXsd);

                // These four are set only when present, so an absent one keeps the value the new
                // DiagnosticInfo already holds and does not become 0.
                if (HasField("SymbolicId")) value.SymbolicId = ReadInt32("SymbolicId");
                if (HasField("NamespaceUri")) value.NamespaceUri = ReadInt32("NamespaceUri");
                if (HasField("Locale")) value.Locale = ReadInt32("Locale");
                if (HasField("LocalizedText")) value.LocalizedText = ReadInt32("LocalizedText");
                value.AdditionalInfo = ReadString("AdditionalInfo");
                value.InnerStatusCode = ReadStatusCode("InnerStatusCode");
                value.InnerDiagnosticInfo = ReadDiagnosticInfo("InnerDiagnosticInfo");

                PopNamespace();
                Leave();

                return value;
            }
            finally
            {
                m_nestingLevel--;
            }
        }

        /// <inheritdoc/>
        public QualifiedName ReadQualifiedName(string fieldName)
        {
            XmlElement element = FindField(fieldName);

            if (element == null)
            {
                return QualifiedName.Null;
            }

            Enter(element);
            PushNamespace(Namespaces.OpcUaXsd);
            ushort namespaceIndex = ReadUInt16("NamespaceIndex");
            string name = ReadString("Name");
            PopNamespace();
            Leave();

            return new QualifiedName(name, MapNamespaceIndex(namespaceIndex));
        }

        /// <inheritdoc/>
        public LocalizedText ReadLocalizedText(string fieldName)
        {
            XmlElement element = FindField(fieldName);

            if (element == null)
            {
                return LocalizedText.Null;
            }

            Enter(element);
            PushNamespace(Namespaces.OpcUaXsd);
            string locale = ReadString("Locale");
            string text = ReadString("Text");
            PopNamespace();
            Leave();

            return new LocalizedText(locale, text);
        }

        /// <inheritdoc/>
        public Variant ReadVariant(string fieldName)
        {
            XmlElement element = FindField(fieldName);

            if (element == null)
            {
                return Variant.Null;
            }

            CheckNestingLevel();

            try
            {
                // Accepts both a wrapper holding a Value element and an element that holds the
                // typed contents directly. The contents' element name gives the type.
                XmlElement valueElement = FindChild(element, "Value") ?? element;
                XmlElement contents = FirstChildElement(valueElement);

                if (contents == null)
                {
                    return Variant.Null;
                }

                object value = ReadVariantElement(contents, out TypeInfo typeInfo);
                return new Variant(value, typeInfo);
            }
            finally
            {
                m_nestingLevel--;
            }
        }

        /// <inheritdoc/>
        public DataValue ReadDataValue(string fieldName)
        {
            XmlElement element = FindField(fieldName);
            DataValue value = new DataValue();

            if (element == null)
            {
                return value;
            }

            Enter(element);
            PushNamespace(Namespaces.OpcUaXsd);

            // These fields must appear in this order (see FindField). A missing one keeps its
            // default.
            value.WrappedValue = ReadVariant("Value");
            value.StatusCode = ReadStatusCode("StatusCode");
            value.SourceTimestamp = ReadDateTime("SourceTimestamp");
            value.SourcePicoseconds = ReadUInt16("SourcePicoseconds");
            value.ServerTimestamp = ReadDateTime("ServerTimestamp");
            value.ServerPicoseconds = ReadUInt16("ServerPicoseconds");

            PopNamespace();
            Leave();

            return value;
        }

        /// <summary>
        /// Reads an extension object; a body whose type the factory knows is decoded into it.
        /// </summary>
        public ExtensionObject ReadExtensionObject(string fieldName)
        {
            XmlElement element = FindField(fieldName);

            if (element == null)
            {
                return null;
            }

            CheckNestingLevel();

            try
            {
                Enter(element);
                PushNamespace(Namespaces.OpcUaXsd);
                ExpandedNodeId typeId = ReadExpandedNodeId("TypeId");
                XmlElement body = FindField("Body");
                // The body element is only located inside the extension object. It is decoded
                // after leaving, because DecodeFrom enters it with a cursor of its own.
                PopNamespace();
                Leave();

                // With no Body, or a Body without an element, only the type id is kept.
                XmlElement contents = (body != null) ? FirstChildElement(body) : null;

                if (contents == null)
                {
                    return new ExtensionObject(typeId);
                }

                // A ByteString body holds an opaque binary encoding and is kept as bytes, without
                // looking up the type.
                if (contents.LocalName == "ByteString" && contents.NamespaceURI == Namespaces.OpcUaXsd)
                {
                    return new ExtensionObject(typeId, Parse(contents.InnerText.Trim(), Convert.FromBase64String));
                }

                // The type id has already been translated to the context's namespace indexes by
                // ReadExpandedNodeId, so it is looked up in the context's table.
                Type systemType = (m_context.Factory != null) ? m_context.Factory.GetSystemType(typeId, m_context.NamespaceUris) : null;

                if (systemType != null)
                {
                    IEncodeable encodeable = (IEncodeable)Activator.CreateInstance(systemType);
                    DecodeFrom(contents, encodeable);
                    return new ExtensionObject(encodeable);
                }

                GenericStructureDataType genericType = (m_context.Factory != null) ? m_context.Factory.GetGenericDataType(typeId, m_context.NamespaceUris) : null;

                if (genericType != null)
                {
                    GenericEncodeableObject generic = new GenericEncodeableObject(genericType);
                    DecodeFrom(contents, generic);
                    return new ExtensionObject(generic);
                }

                // A body of an unknown type is kept as its XML, so it can be handed on without
                // being decoded.
                return new ExtensionObject(typeId, new XmlString(contents));
            }
            finally
            {
                m_nestingLevel--;
            }
        }

        /// <summary>
        /// Reads over an extension object.
        /// </summary>
        public void SkipExtensionObject(string fieldName)
        {
            // Moves the cursor past the field without decoding it.
            FindField(fieldName);
        }

        /// <inheritdoc/>
        public IEncodeable ReadEncodeable(string fieldName, Type systemType)
        {
            // Refused before the field is searched, so a refused type does not move the cursor.
            if (systemType == null || !typeof(IEncodeable).IsAssignableFrom(systemType))
            {
                throw new StatusException(StatusCodes.BadDecodingError, "Cannot decode a value of type {0}.", systemType);
            }

            // The instance is created even when the field is missing, so a missing field gives an
            // object with its constructor's values, not null.
            IEncodeable value = (IEncodeable)Activator.CreateInstance(systemType);
            XmlElement element = FindField(fieldName);

            if (element != null)
            {
                DecodeFrom(element, value);
            }

            return value;
        }

        /// <summary>
        /// Reads an enumerated value written as Name_Value, as the name or as the number.
        /// </summary>
        public Enum ReadEnumerated(string fieldName, Type enumType)
        {
            string text = ReadText(fieldName);

            if (String.IsNullOrEmpty(text))
            {
                return (Enum)Enum.ToObject(enumType, 0);
            }

            text = text.Trim();
            int index = text.LastIndexOf('_');

            // The number after the last underscore wins. For example, "Running_2" reads as 2, "2"
            // reads as 2, and "Running" is looked up by name, case-sensitively. Enum.ToObject does
            // not check that the number is a defined member.
            if (index >= 0 && Int32.TryParse(text.Substring(index + 1), NumberStyles.Integer, CultureInfo.InvariantCulture, out int number))
            {
                return (Enum)Enum.ToObject(enumType, number);
            }

            if (Int32.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
            {
                return (Enum)Enum.ToObject(enumType, number);
            }

            return Parse(text, t => (Enum)Enum.Parse(enumType, t));
        }

        /// <inheritdoc/>
        public BaseGenericEncodeableObject ReadGenericEncodeable(string fieldName, GenericStructuredDataTypeDefinition dataType)
        {
            BaseGenericEncodeableObject value = BinaryEncoder.CreateGenericEncodeable(dataType);
            XmlElement element = FindField(fieldName);

            if (element != null)
            {
                DecodeFrom(element, value);
            }

            return value;
        }

        /// <inheritdoc/>
        public GenericEncodeableObject ReadGenericEncodeable(string fieldName, GenericStructureDataType dataType)
        {
            GenericEncodeableObject value = new GenericEncodeableObject(dataType);
            XmlElement element = FindField(fieldName);

            if (element != null)
            {
                DecodeFrom(element, value);
            }

            return value;
        }

        /// <inheritdoc/>
        public int ReadGenericEnumerated(string fieldName, GenericEnumerationDataTypeDefinition dataType)
        {
            // Read as a plain integer. Unlike ReadEnumerated, the Name_Value form is refused here.
            return ReadInt32(fieldName);
        }
        #endregion

        #region Arrays
        /// <inheritdoc/>
        public BooleanCollection ReadBooleanArray(string fieldName) { return ReadArray(fieldName, new BooleanCollection(), "Boolean", ReadBoolean); }

        /// <inheritdoc/>
        public SByteCollection ReadSByteArray(string fieldName) { return ReadArray(fieldName, new SByteCollection(), "SByte", ReadSByte); }

        /// <inheritdoc/>
        public ByteCollection ReadByteArray(string fieldName) { return ReadArray(fieldName, new ByteCollection(), "Byte", ReadByte); }

        /// <inheritdoc/>
        public Int16Collection ReadInt16Array(string fieldName) { return ReadArray(fieldName, new Int16Collection(), "Int16", ReadInt16); }

        /// <inheritdoc/>
        public UInt16Collection ReadUInt16Array(string fieldName) { return ReadArray(fieldName, new UInt16Collection(), "UInt16", ReadUInt16); }

        /// <inheritdoc/>
        public Int32Collection ReadInt32Array(string fieldName) { return ReadArray(fieldName, new Int32Collection(), "Int32", ReadInt32); }

        /// <inheritdoc/>
        public UInt32Collection ReadUInt32Array(string fieldName) { return ReadArray(fieldName, new UInt32Collection(), "UInt32", ReadUInt32); }

        /// <inheritdoc/>
        public Int64Collection ReadInt64Array(string fieldName) { return ReadArray(fieldName, new Int64Collection(), "Int64", ReadInt64); }

        /// <inheritdoc/>
        public UInt64Collection ReadUInt64Array(string fieldName) { return ReadArray(fieldName, new UInt64Collection(), "UInt64", ReadUInt64); }

        /// <inheritdoc/>
        public FloatCollection ReadFloatArray(string fieldName) { return ReadArray(fieldName, new FloatCollection(), "Float", ReadFloat); }

        /// <inheritdoc/>
        public DoubleCollection ReadDoubleArray(string fieldName) { return ReadArray(fieldName, new DoubleCollection(), "Double", ReadDouble); }

        /// <inheritdoc/>
        public StringCollection ReadStringArray(string fieldName) { return ReadArray(fieldName, new StringCollection(), "String", ReadString); }

        /// <inheritdoc/>
        public DateTimeCollection ReadDateTimeArray(string fieldName) { return ReadArray(fieldName, new DateTimeCollection(), "DateTime", ReadDateTime); }

        /// <inheritdoc/>
        public UuidCollection ReadGuidArray(string fieldName) { return ReadArray(fieldName, new UuidCollection(), "Guid", ReadGuid); }

        /// <inheritdoc/>
        public ByteStringCollection ReadByteStringArray(string fieldName) { return ReadArray(fieldName, new ByteStringCollection(), "ByteString", ReadByteString); }

        /// <inheritdoc/>
        public XmlElementCollection ReadXmlElementArray(string fieldName) { return ReadArray(fieldName, new XmlElementCollection(), "XmlElement", ReadXmlElement); }

        /// <inheritdoc/>
        public NodeIdCollection ReadNodeIdArray(string fieldName) { return ReadArray(fieldName, new NodeIdCollection(), "NodeId", ReadNodeId); }

        /// <inheritdoc/>
        public ExpandedNodeIdCollection ReadExpandedNodeIdArray(string fieldName) { return ReadArray(fieldName, new ExpandedNodeIdCollection(), "ExpandedNodeId", ReadExpandedNodeId); }

        /// <inheritdoc/>
        public StatusCodeCollection ReadStatusCodeArray(string fieldName) { return ReadArray(fieldName, new StatusCodeCollection(), "StatusCode", ReadStatusCode); }

        /// <inheritdoc/>
        public DiagnosticInfoCollection ReadDiagnosticInfoArray(string fieldName) { return ReadArray(fieldName, new DiagnosticInfoCollection(), "DiagnosticInfo", ReadDiagnosticInfo); }

        /// <inheritdoc/>
        public QualifiedNameCollection ReadQualifiedNameArray(string fieldName) { return ReadArray(fieldName, new QualifiedNameCollection(), "QualifiedName", ReadQualifiedName); }

        /// <inheritdoc/>
        public LocalizedTextCollection ReadLocalizedTextArray(string fieldName) { return ReadArray(fieldName, new LocalizedTextCollection(), "LocalizedText", ReadLocalizedText); }

        /// <inheritdoc/>
        public VariantCollection ReadVariantArray(string fieldName) { return ReadArray(fieldName, new VariantCollection(), "Variant", ReadVariant); }

        /// <inheritdoc/>
        public DataValueCollection ReadDataValueArray(string fieldName) { return ReadArray(fieldName, new DataValueCollection(), "DataValue", ReadDataValue); }

        /// <inheritdoc/>
        public ExtensionObjectCollection ReadExtensionObjectArray(string fieldName) { return ReadArray(fieldName, new ExtensionObjectCollection(), "ExtensionObject", ReadExtensionObject); }

        /// <inheritdoc/>
        public Array ReadEncodeableArray(string fieldName, Type systemType)
        {
            if (systemType == null || !typeof(IEncodeable).IsAssignableFrom(systemType))
            {
                throw new StatusException(StatusCodes.BadDecodingError, "Cannot decode an array of type {0}.", systemType);
            }

            List<IEncodeable> values = ReadArray(fieldName, new List<IEncodeable>(), null, name => ReadEncodeable(name, systemType));
            // Copied into an array of the requested element type, so callers can cast the result
            // to that type's array.
            Array result = Array.CreateInstance(systemType, values.Count);

            for (int ii = 0; ii < values.Count; ii++)
            {
                result.SetValue(values[ii], ii);
            }

            return result;
        }

        /// <inheritdoc/>
        public Array ReadGenericEncodeableArray(string fieldName, GenericStructuredDataTypeDefinition dataType)
        {
            return ReadArray(fieldName, new List<BaseGenericEncodeableObject>(), null, name => ReadGenericEncodeable(name, dataType)).ToArray();
        }

        /// <inheritdoc/>
        public Array ReadGenericEncodeableArray(string fieldName, GenericStructureDataType dataType)
        {
            return ReadArray(fieldName, new List<GenericEncodeableObject>(), null, name => ReadGenericEncodeable(name, dataType)).ToArray();
        }

        /// <inheritdoc/>
        public Int32Collection ReadGenericEnumeratedArray(string fieldName, GenericEnumerationDataTypeDefinition dataType)
        {
            return ReadInt32Array(fieldName);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// The position in an element: the element and the index of its next child to read.
        /// </summary>
        private sealed class Cursor
        {
            /// <summary>
            /// Each entered element gets its own cursor. The parent's cursor waits on m_stack and
            /// resumes where it stopped.
            /// </summary>
            public Cursor(XmlElement element)
            {
                Element = element;
                Next = 0;
            }

            public XmlElement Element { get; }

            public int Next { get; set; }
        }

        /// <summary>
        /// Returns the element of a field: the next child with the name (in the namespace in
        /// force or without one), or the current element itself for a null name.
        /// </summary>
        private XmlElement FindField(string fieldName)
        {
            // A null or empty name stands for the current element itself. ReadScalarElement relies
            // on this after entering a value element, so that the plain readers can parse that
            // element's own text.
            if (String.IsNullOrEmpty(fieldName))
            {
                return m_current.Element;
            }

            XmlNodeList children = m_current.Element.ChildNodes;

            // Fields are read forward only. The search starts after the last field found and moves
            // the cursor past the match, so fields must be read in document order. A field read
            // out of order is passed over and later reads of it give the default. Elements with
            // other names in between are skipped.
            for (int ii = m_current.Next; ii < children.Count; ii++)
            {
                // the local name decides; writers differ in the namespaces they put on fields.
                if (children[ii] is XmlElement child && child.LocalName == fieldName)
                {
                    m_current.Next = ii + 1;
                    return child;
                }
            }

            return null;
        }

        private bool HasField(string fieldName)
        {
            // Peeks without consuming: the cursor is put back, so the following Read call still
            // finds the field.
            int next = m_current.Next;
            bool found = FindField(fieldName) != null;
            m_current.Next = next;
            return found;
        }

        private static XmlElement FindChild(XmlElement element, string name)
        {
            foreach (XmlNode child in element.ChildNodes)
            {
                if (child is XmlElement inner && inner.LocalName == name)
                {
                    return inner;
                }
            }

            return null;
        }

        private static XmlElement FirstChildElement(XmlElement element)
        {
            foreach (XmlNode child in element.ChildNodes)
            {
                if (child is XmlElement inner)
                {
                    return inner;
                }
            }

            return null;
        }

        private static bool IsNil(XmlElement element)
        {
            string nil = element.GetAttribute("nil", "http://www.w3.org/2001/XMLSchema-instance");
            return nil == "true" || nil == "1";
        }

        private void Enter(XmlElement element)
        {
            m_stack.Push(m_current);
            m_current = new Cursor(element);
        }

        private void Leave()
        {
            m_current = m_stack.Pop();
        }

        private void DecodeFrom(XmlElement element, IEncodeable value)
        {
            CheckNestingLevel();

            try
            {
                Enter(element);

                try
                {
                    value.Decode(this);
                }
                finally
                {
                    Leave();
                }
            }
            finally
            {
                m_nestingLevel--;
            }
        }

        /// <summary>
        /// A missing or xsi:nil field gives null, so callers return their default. An element
        /// present but empty gives an empty string, which numeric readers refuse as
        /// BadDecodingError; ReadDateTime and ReadEnumerated treat it as the default instead.
        /// </summary>
        private string ReadText(string fieldName)
        {
            XmlElement element = FindField(fieldName);

            if (element == null || IsNil(element))
            {
                return null;
            }

            // an element that only holds layout whitespace (an indenting writer may put it into an
            // empty element) has an empty text.
            foreach (XmlNode child in element.ChildNodes)
            {
                if (child.NodeType == XmlNodeType.Text || child.NodeType == XmlNodeType.CDATA || child.NodeType == XmlNodeType.Element)
                {
                    return element.InnerText;
                }
            }

            return (element.InnerText.Trim().Length == 0) ? String.Empty : element.InnerText;
        }

        private static T Parse<T>(string text, Func<string, T> parse)
        {
            // Format, overflow and argument errors become BadDecodingError. Any other exception
            // reaches the caller as it is.
            try
            {
                return parse(text.Trim());
            }
            catch (Exception e) when (e is FormatException || e is OverflowException || e is ArgumentException)
            {
                throw new StatusException(e, StatusCodes.BadDecodingError, "Cannot decode '{0}': {1}", text, e.Message);
            }
        }

        private T ReadArray<T, TElement>(string fieldName, T values, string elementName, Func<string, TElement> readElement) where T : List<TElement>
        {
            XmlElement element = FindField(fieldName);

            // A missing array reads as an empty collection, not null.
            if (element == null)
            {
                return values;
            }

            Enter(element);
            PushNamespace(Namespaces.OpcUaXsd);

            try
            {
                XmlNodeList children = element.ChildNodes;

                for (int ii = 0; ii < children.Count; ii++)
                {
                    // A null element name takes every child element, for encodeable arrays whose
                    // element names depend on the type. Text and comment nodes are skipped.
                    if (!(children[ii] is XmlElement child) || (elementName != null && child.LocalName != elementName))
                    {
                        continue;
                    }

                    // The check comes before the add. With MaxArrayLength 3, the fourth element is
                    // refused and the message reports 4. A limit of 0 means no limit.
                    if (m_context.MaxArrayLength > 0 && m_context.MaxArrayLength <= values.Count)
                    {
                        throw new StatusException(StatusCodes.BadEncodingLimitsExceeded, "MaxArrayLength {0} < {1}", m_context.MaxArrayLength, values.Count + 1);
                    }

                    // Pointing the cursor at this child makes readElement's FindField, called with
                    // the child's own name, land on exactly this element and not an earlier one
                    // with the same name. Moving past it afterwards keeps a reader that found
                    // nothing from leaving the cursor behind.
                    m_current.Next = ii;
                    values.Add(readElement(child.LocalName));
                    m_current.Next = ii + 1;
                }
            }
            finally
            {
                // Runs even when an element is refused, so the namespace stack and the cursor
                // stack stay balanced.
                PopNamespace();
                Leave();
            }

            return values;
        }

        private void CheckNestingLevel()
        {
            // Callers increment here before their try block, so their finally blocks don't run
            // when this throws. The increment is undone here so that a refused value leaves the
            // level unchanged. The limit is the one the binary encoding uses.
            if (++m_nestingLevel > BinaryEncoder.MaxNestingLevel)
            {
                m_nestingLevel--;
                throw new StatusException(StatusCodes.BadEncodingLimitsExceeded, "Maximum nesting level of {0} was exceeded.", BinaryEncoder.MaxNestingLevel);
            }
        }

        private ushort MapNamespaceIndex(ushort namespaceIndex)
        {
            // UInt16.MaxValue in the table marks an index with no counterpart in the context's
            // table. Such an index, an index past the end of the table, or no table at all all
            // leave the index unchanged.
            if (m_namespaceMappings != null && namespaceIndex < m_namespaceMappings.Length && m_namespaceMappings[namespaceIndex] != UInt16.MaxValue)
            {
                return m_namespaceMappings[namespaceIndex];
            }

            return namespaceIndex;
        }

        /// <summary>
        /// Reads the contents of a variant from an element named after the type.
        /// </summary>
        private object ReadVariantElement(XmlElement element, out TypeInfo typeInfo)
        {
            typeInfo = TypeInfo.Unknown;

            if (element == null)
            {
                return null;
            }

            string name = element.LocalName;

            // The element type is taken from the name of the first element under Elements. The
            // value rank is the number of Dimensions entries; for example, two entries give a
            // two-dimensional matrix.
            if (name == "Matrix")
            {
                XmlElement dimensionsElement = FindChild(element, "Dimensions");
                XmlElement elementsElement = FindChild(element, "Elements");

                if (dimensionsElement == null || elementsElement == null)
                {
                    throw new StatusException(StatusCodes.BadDecodingError, "A Matrix needs Dimensions and Elements.");
                }

                List<int> dimensions = new List<int>();

                foreach (XmlNode child in dimensionsElement.ChildNodes)
                {
                    if (child is XmlElement dimension)
                    {
                        dimensions.Add(Parse(dimension.InnerText, XmlConvert.ToInt32));
                    }
                }

                XmlElement first = FirstChildElement(elementsElement);

                // A matrix without dimensions or elements reads as null, and its type stays
                // Unknown.
                if (first == null || dimensions.Count == 0)
                {
                    return null;
                }

                BuiltInType matrixType = ParseBuiltInType(first.LocalName);
                Array elements = ReadElements(elementsElement, matrixType);
                typeInfo = new TypeInfo(matrixType, dimensions.Count);
                return new Matrix(elements, matrixType, dimensions.ToArray());
            }

            if (name.StartsWith("ListOf", StringComparison.Ordinal))
            {
                // "ListOf" is 6 characters. For example, "ListOfInt32" gives Int32.
                BuiltInType arrayType = ParseBuiltInType(name.Substring(6));
                typeInfo = new TypeInfo(arrayType, ValueRanks.OneDimension);
                return ReadElements(element, arrayType);
            }

            BuiltInType builtInType = ParseBuiltInType(name);
            typeInfo = new TypeInfo(builtInType, ValueRanks.Scalar);
            return ReadScalarElement(element, builtInType);
        }

        private static BuiltInType ParseBuiltInType(string name)
        {
            // Names are matched case-sensitively. Null and anything past DiagnosticInfo are
            // refused, because only built-in types can appear in a variant.
            if (Enum.TryParse(name, false, out BuiltInType builtInType) && builtInType > BuiltInType.Null && builtInType <= BuiltInType.DiagnosticInfo)
            {
                return builtInType;
            }

            throw new StatusException(StatusCodes.BadDecodingError, "'{0}' is not the name of a built-in type.", name);
        }

        private Array ReadElements(XmlElement parent, BuiltInType builtInType)
        {
            List<object> values = new List<object>();

            foreach (XmlNode child in parent.ChildNodes)
            {
                if (child is XmlElement element)
                {
                    if (m_context.MaxArrayLength > 0 && m_context.MaxArrayLength <= values.Count)
                    {
                        throw new StatusException(StatusCodes.BadEncodingLimitsExceeded, "MaxArrayLength {0} < {1}", m_context.MaxArrayLength, values.Count + 1);
                    }

                    values.Add(ReadScalarElement(element, builtInType));
                }
            }

            // The array is created with the built-in type's own element type, not object.
            Array array = TypeUtils.CreateArray(builtInType, new int[] { values.Count });

            for (int ii = 0; ii < values.Count; ii++)
            {
                array.SetValue(values[ii], ii);
            }

            return array;
        }

        private object ReadScalarElement(XmlElement element, BuiltInType builtInType)
        {
            // After entering, each reader gets a null name and so reads the element itself (see
            // FindField).
            Enter(element);
            PushNamespace(Namespaces.OpcUaXsd);

            try
            {
                switch (builtInType)
                {
                    case BuiltInType.Boolean: return ReadBoolean(null);
                    case BuiltInType.SByte: return ReadSByte(null);
                    case BuiltInType.Byte: return ReadByte(null);
                    case BuiltInType.Int16: return ReadInt16(null);
                    case BuiltInType.UInt16: return ReadUInt16(null);
                    case BuiltInType.Int32: return ReadInt32(null);
                    case BuiltInType.UInt32: return ReadUInt32(null);
                    case BuiltInType.Int64: return ReadInt64(null);
                    case BuiltInType.UInt64: return ReadUInt64(null);
                    case BuiltInType.Float: return ReadFloat(null);
                    case BuiltInType.Double: return ReadDouble(null);
                    // A nil String element gives an empty string here, so a string inside a
                    // variant or array is never null.
                    case BuiltInType.String: return ReadString(null) ?? String.Empty;
                    case BuiltInType.DateTime: return ReadDateTime(null);
                    case BuiltInType.Guid: return ReadGuid(null);
                    case BuiltInType.ByteString: return ReadByteString(null);
                    case BuiltInType.XmlElement: return ReadXmlElement(null);
                    case BuiltInType.NodeId: return ReadNodeId(null);
                    case BuiltInType.ExpandedNodeId: return ReadExpandedNodeId(null);
                    case BuiltInType.StatusCode: return ReadStatusCode(null);
                    case BuiltInType.QualifiedName: return ReadQualifiedName(null);
                    case BuiltInType.LocalizedText: return ReadLocalizedText(null);
                    case BuiltInType.ExtensionObject: return ReadExtensionObject(null);
                    case BuiltInType.DataValue: return ReadDataValue(null);
                    case BuiltInType.Variant: return ReadVariant(null);
                    case BuiltInType.DiagnosticInfo: return ReadDiagnosticInfo(null);
                }

                // Reached only for Null, which ParseBuiltInType already refuses.
                throw new StatusException(StatusCodes.BadDecodingError, "Cannot decode a value of type {0}.", builtInType);
            }
            finally
            {
                PopNamespace();
                Leave();
            }
        }
        #endregion

        #region Private Fields
        private readonly MessageContext m_context;
        private readonly Stack<string> m_namespaces;
        private readonly Stack<Cursor> m_stack;
        private Cursor m_current;
        private int m_nestingLevel;
        private ushort[] m_namespaceMappings;
        private ushort[] m_serverMappings;
        #endregion
    }
}
