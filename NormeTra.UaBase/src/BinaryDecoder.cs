using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Reads values in the OPC UA binary encoding (Part 6). Input that is malformed or truncated is
    /// refused with a <see cref="StatusException"/> with BadDecodingError; strings, byte strings,
    /// arrays, messages or nesting beyond the limits of the context are refused with
    /// BadEncodingLimitsExceeded.
    /// </summary>
    public class BinaryDecoder : IDecoder
    {
        #region Constructors
        /// <summary>
        /// Creates a decoder that reads a whole buffer.
        /// </summary>
        public BinaryDecoder(byte[] buffer, MessageContext context) : this(buffer, 0, (buffer != null) ? buffer.Length : 0, context)
        {
        }

        /// <summary>
        /// Creates a decoder that reads a part of a buffer.
        /// </summary>
        public BinaryDecoder(byte[] buffer, int start, int count, MessageContext context) : this(new MemoryStream(buffer ?? throw new ArgumentNullException(nameof(buffer)), start, count, false), context)
        {
        }

        /// <summary>
        /// Creates a decoder that reads a segment of a buffer.
        /// </summary>
        public BinaryDecoder(ArraySegment<byte> buffer, MessageContext context) : this(buffer.Array, buffer.Offset, buffer.Count, context)
        {
        }

        /// <summary>
        /// Creates a decoder that reads a stream.
        /// </summary>
        public BinaryDecoder(Stream stream, MessageContext context)
        {
            if (stream == null)
            {
                throw new ArgumentNullException(nameof(stream));
            }

            m_istrm = stream;
            // A null context falls back to the global context, whose limits and factory then
            // apply.
            m_context = context ?? MessageContext.GlobalContext;
            m_nestingLevel = 0;
        }
        #endregion

        #region Public Members
        /// <summary>
        /// The position in the stream (from the start of the decoder's buffer).
        /// </summary>
        public int Position => (int)m_istrm.Position;

        /// <summary>
        /// The stream read from.
        /// </summary>
        public Stream BaseStream => m_istrm;

        /// <summary>
        /// Closes the decoder and its stream.
        /// </summary>
        public void Close()
        {
            m_istrm.Dispose();
        }

        /// <summary>
        /// Reads a message: the node id of its binary encoding followed by its fields. The type is
        /// found in the context's factory; an unknown type, or one that is not the expected type,
        /// is refused with BadDecodingError.
        /// </summary>
        public IEncodeable DecodeMessage(Type expectedType)
        {
            // A MaxMessageSize of 0 or less means no limit. Only seekable streams are checked, and
            // the whole stream length is compared, not what is left; over part of a buffer that
            // length is the part's count.
            if (m_context.MaxMessageSize > 0 && m_istrm.CanSeek && m_context.MaxMessageSize < m_istrm.Length)
            {
                throw new StatusException(StatusCodes.BadEncodingLimitsExceeded, "MaxMessageSize {0} < {1}", m_context.MaxMessageSize, m_istrm.Length);
            }

            // The type is resolved before any field is read, so an unknown or unexpected type is
            // refused without reading the body.
            NodeId typeId = ReadNodeId(null);
            Type systemType = FindSystemType(typeId);

            if (systemType == null)
            {
                throw new StatusException(StatusCodes.BadDecodingError, "Cannot decode message with type id: {0}.", typeId);
            }

            if (expectedType != null && !expectedType.IsAssignableFrom(systemType))
            {
                throw new StatusException(StatusCodes.BadDecodingError, "Cannot decode message with type id: {0}. Expected a {1}.", typeId, expectedType.Name);
            }

            return ReadEncodeable(null, systemType);
        }

        /// <summary>
        /// Reads a message of any type from a buffer.
        /// </summary>
        public static IEncodeable DecodeMessage(byte[] buffer, Type expectedType, MessageContext context)
        {
            // Disposing the decoder disposes the MemoryStream over the buffer; the array itself
            // stays usable.
            using (BinaryDecoder decoder = new BinaryDecoder(buffer, context))
            {
                return decoder.DecodeMessage(expectedType);
            }
        }
        #endregion

        #region IDisposable Members
        /// <summary>
        /// Closes the stream.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Closes the stream.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing && m_istrm != null)
            {
                m_istrm.Dispose();
            }
        }
        #endregion

        #region IDecoder Members
        /// <inheritdoc/>
        public EncodingType EncodingType => EncodingType.Binary;

        /// <inheritdoc/>
        public MessageContext Context => m_context;

        /// <summary>
        /// Sets the tables that the indexes read are translated to (the context's tables).
        /// </summary>
        public void SetMappingTables(NamespaceTable namespaceUris, StringTable serverUris)
        {
            // Both mappings are cleared first, so passing null for a table drops a mapping set by
            // an earlier call.
            m_namespaceMappings = null;
            m_serverMappings = null;

            if (namespaceUris != null && m_context.NamespaceUris != null)
            {
                // The mapping turns an index read from the input into the context's index; indexes
                // past its end are kept as read.
                m_namespaceMappings = m_context.NamespaceUris.CreateMapping(namespaceUris, false);
            }

            if (serverUris != null && m_context.ServerUris != null)
            {
                m_serverMappings = m_context.ServerUris.CreateMapping(serverUris, false);
            }
        }

        /// <summary>
        /// The binary encoding has no namespaces for field names.
        /// </summary>
        public void PushNamespace(string namespaceUri)
        {
        }

        /// <summary>
        /// The binary encoding has no namespaces for field names.
        /// </summary>
        public void PopNamespace()
        {
        }

        /// <summary>
        /// Reads a boolean (any non-zero byte is true).
        /// </summary>
        public bool ReadBoolean(string fieldName)
        {
            return ReadRawByte() != 0;
        }

        /// <inheritdoc/>
        public sbyte ReadSByte(string fieldName)
        {
            return (sbyte)ReadRawByte();
        }

        /// <inheritdoc/>
        public byte ReadByte(string fieldName)
        {
            return ReadRawByte();
        }

        /// <inheritdoc/>
        public short ReadInt16(string fieldName)
        {
            return BinaryPrimitives.ReadInt16LittleEndian(ReadBytes(2));
        }

        /// <inheritdoc/>
        public ushort ReadUInt16(string fieldName)
        {
            return BinaryPrimitives.ReadUInt16LittleEndian(ReadBytes(2));
        }

        /// <inheritdoc/>
        public int ReadInt32(string fieldName)
        {
            return BinaryPrimitives.ReadInt32LittleEndian(ReadBytes(4));
        }

        /// <inheritdoc/>
        public uint ReadUInt32(string fieldName)
        {
            return BinaryPrimitives.ReadUInt32LittleEndian(ReadBytes(4));
        }

        /// <inheritdoc/>
        public long ReadInt64(string fieldName)
        {
            return BinaryPrimitives.ReadInt64LittleEndian(ReadBytes(8));
        }

        /// <inheritdoc/>
        public ulong ReadUInt64(string fieldName)
        {
            return BinaryPrimitives.ReadUInt64LittleEndian(ReadBytes(8));
        }

        /// <inheritdoc/>
        public float ReadFloat(string fieldName)
        {
            // The Int32 bits go back to bytes in machine order and are read in that same order, so
            // the float gets the wire bits on either endianness.
            return BitConverter.ToSingle(BitConverter.GetBytes(BinaryPrimitives.ReadInt32LittleEndian(ReadBytes(4))), 0);
        }

        /// <inheritdoc/>
        public double ReadDouble(string fieldName)
        {
            return BitConverter.Int64BitsToDouble(BinaryPrimitives.ReadInt64LittleEndian(ReadBytes(8)));
        }

        /// <summary>
        /// Reads a string: an Int32 length (-1 for null) followed by UTF8 bytes.
        /// </summary>
        public string ReadString(string fieldName)
        {
            // -1 or any other negative length means null; 0 is the empty string, not null.
            int length = ReadLength(m_context.MaxStringLength, "MaxStringLength");

            if (length < 0)
            {
                return null;
            }

            byte[] bytes = ReadBytes(length);

            try
            {
                return s_utf8.GetString(bytes, 0, length);
            }
            catch (DecoderFallbackException e)
            {
                throw new StatusException(e, StatusCodes.BadDecodingError, "A string is not valid UTF8.");
            }
        }

        /// <summary>
        /// Reads a date (100 ns intervals since 1601-01-01 UTC); 0 or less is MinValue and values
        /// beyond the range of DateTime are MaxValue.
        /// </summary>
        public DateTime ReadDateTime(string fieldName)
        {
            long ticks = ReadInt64(null);

            if (ticks <= 0)
            {
                return DateTime.MinValue;
            }

            // Compared before adding s_timeBase so the sum never passes DateTime.MaxValue.Ticks,
            // which the DateTime constructor would refuse.
            if (ticks >= DateTime.MaxValue.Ticks - BinaryEncoder.s_timeBase)
            {
                return DateTime.MaxValue;
            }

            return new DateTime(ticks + BinaryEncoder.s_timeBase, DateTimeKind.Utc);
        }

        /// <inheritdoc/>
        public Uuid ReadGuid(string fieldName)
        {
            // Guid(byte[]) reads the first three fields little-endian, which matches the wire
            // order of the 16 bytes.
            return new Uuid(new Guid(ReadBytes(16)));
        }

        /// <summary>
        /// Reads a byte string: an Int32 length (-1 for null) followed by the bytes.
        /// </summary>
        public byte[] ReadByteString(string fieldName)
        {
            int length = ReadLength(m_context.MaxByteStringLength, "MaxByteStringLength");

            if (length < 0)
            {
                return null;
            }

            return ReadBytes(length);
        }

        /// <summary>
        /// Reads an XML element held as a byte string of UTF8 text.
        /// </summary>
        public XmlString ReadXmlElement(string fieldName)
        {
            byte[] bytes = ReadByteString(null);

            // An empty byte string decodes as XmlString.Null, the same as a null one.
            if (bytes == null || bytes.Length == 0)
            {
                return XmlString.Null;
            }

            return new XmlString(bytes);
        }

        /// <summary>
        /// Reads a node id in any of its forms.
        /// </summary>
        public NodeId ReadNodeId(string fieldName)
        {
            byte encodingByte = ReadRawByte();

            // Bits 0x80 and 0x40 flag a namespace URI and a server index, which only an
            // ExpandedNodeId may carry.
            if ((encodingByte & 0xC0) != 0)
            {
                throw new StatusException(StatusCodes.BadDecodingError, "Invalid encoding byte 0x{0:X2} for a NodeId.", encodingByte);
            }

            ReadNodeIdBody(encodingByte, out IdType idType, out object identifier, out ushort namespaceIndex);
            return new NodeId(idType, identifier, MapNamespaceIndex(namespaceIndex));
        }

        /// <summary>
        /// Reads an expanded node id: a node id with optional namespace URI and server index.
        /// </summary>
        public ExpandedNodeId ReadExpandedNodeId(string fieldName)
        {
            byte encodingByte = ReadRawByte();

            // Order on the wire: the node id body, then the URI if 0x80 is set, then the server
            // index if 0x40 is set.
            ReadNodeIdBody(encodingByte, out IdType idType, out object identifier, out ushort namespaceIndex);

            string namespaceUri = null;
            uint serverIndex = 0;

            if ((encodingByte & 0x80) != 0)
            {
                namespaceUri = ReadString(null);
            }

            if ((encodingByte & 0x40) != 0)
            {
                serverIndex = ReadUInt32(null);

                // A server index past the end of the mapping is kept as read.
                if (m_serverMappings != null && serverIndex < m_serverMappings.Length)
                {
                    serverIndex = m_serverMappings[serverIndex];
                }
            }

            // With a URI the namespace index is not mapped; the URI names the namespace instead.
            if (namespaceUri != null)
            {
                return new ExpandedNodeId(idType, identifier, namespaceUri, serverIndex);
            }

            return new ExpandedNodeId(idType, identifier, MapNamespaceIndex(namespaceIndex), serverIndex);
        }

        /// <inheritdoc/>
        public StatusCode ReadStatusCode(string fieldName)
        {
            return new StatusCode(ReadUInt32(null));
        }

        /// <summary>
        /// Reads a diagnostic info: an encoding mask followed by the fields it marks.
        /// </summary>
        public DiagnosticInfo ReadDiagnosticInfo(string fieldName)
        {
            // CheckNestingLevel stays outside the try. When it throws it has already undone its
            // own increment, and the finally must not undo it a second time.
            CheckNestingLevel();

            try
            {
                // A mask of 0 is an absent DiagnosticInfo and decodes as null.
                byte mask = ReadRawByte();

                if (mask == 0)
                {
                    return null;
                }

                if ((mask & 0x80) != 0)
                {
                    throw new StatusException(StatusCodes.BadDecodingError, "Invalid encoding mask 0x{0:X2} for a DiagnosticInfo.", mask);
                }

                DiagnosticInfo value = new DiagnosticInfo();

                // Fields are read in wire order, not bit order, so Locale (0x08) comes before
                // LocalizedText (0x04). Reordering these lines misreads every field after them.
                if ((mask & 0x01) != 0) value.SymbolicId = ReadInt32(null);
                if ((mask & 0x02) != 0) value.NamespaceUri = ReadInt32(null);
                if ((mask & 0x08) != 0) value.Locale = ReadInt32(null);
                if ((mask & 0x04) != 0) value.LocalizedText = ReadInt32(null);
                if ((mask & 0x10) != 0) value.AdditionalInfo = ReadString(null);
                if ((mask & 0x20) != 0) value.InnerStatusCode = ReadStatusCode(null);
                // Each inner level goes through CheckNestingLevel, which bounds the chain.
                if ((mask & 0x40) != 0) value.InnerDiagnosticInfo = ReadDiagnosticInfo(null);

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
            ushort namespaceIndex = ReadUInt16(null);
            string name = ReadString(null);

            // Only index 0 with a null name is Null; an empty name stays a real QualifiedName.
            if (namespaceIndex == 0 && name == null)
            {
                return QualifiedName.Null;
            }

            return new QualifiedName(name, MapNamespaceIndex(namespaceIndex));
        }

        /// <summary>
        /// Reads a localized text: an encoding mask (0x01 locale, 0x02 text) and the parts.
        /// </summary>
        public LocalizedText ReadLocalizedText(string fieldName)
        {
            byte mask = ReadRawByte();

            if ((mask & 0xFC) != 0)
            {
                throw new StatusException(StatusCodes.BadDecodingError, "Invalid encoding mask 0x{0:X2} for a LocalizedText.", mask);
            }

            string locale = null;
            string text = null;

            if ((mask & 0x01) != 0) locale = ReadString(null);
            if ((mask & 0x02) != 0) text = ReadString(null);

            if (mask == 0)
            {
                return LocalizedText.Null;
            }

            return new LocalizedText(locale, text);
        }

        /// <summary>
        /// Reads a variant: the encoding byte, the value or the elements, and the dimensions.
        /// </summary>
        public Variant ReadVariant(string fieldName)
        {
            CheckNestingLevel();

            try
            {
                byte encodingByte = ReadRawByte();
                // The low six bits are the built-in type; 0x80 marks an array and 0x40 array
                // dimensions.
                BuiltInType builtInType = (BuiltInType)(encodingByte & 0x3F);

                // Relies on DiagnosticInfo being the highest accepted member of BuiltInType in
                // enum order.
                if (builtInType > BuiltInType.DiagnosticInfo)
                {
                    throw new StatusException(StatusCodes.BadDecodingError, "Invalid built-in type {0} in a Variant.", (int)builtInType);
                }

                if ((encodingByte & 0x80) == 0)
                {
                    if ((encodingByte & 0x40) != 0)
                    {
                        throw new StatusException(StatusCodes.BadDecodingError, "A scalar Variant must not have array dimensions.");
                    }

                    if (builtInType == BuiltInType.Null)
                    {
                        return Variant.Null;
                    }

                    // Only a scalar Variant inside a Variant is refused; arrays of Variant are
                    // allowed and their elements are read through ReadScalar.
                    if (builtInType == BuiltInType.Variant)
                    {
                        throw new StatusException(StatusCodes.BadDecodingError, "A Variant must not hold a scalar Variant.");
                    }

                    object scalar = ReadScalar(builtInType);
                    return new Variant(scalar, new TypeInfo(builtInType, ValueRanks.Scalar));
                }

                int length = ReadArrayLength();

                // A negative length is a null array that keeps its element type.
                if (length < 0)
                {
                    return new Variant(null, new TypeInfo(builtInType, ValueRanks.OneDimension));
                }

                Array elements = TypeUtils.CreateArray(builtInType, new int[] { length });

                for (int ii = 0; ii < length; ii++)
                {
                    elements.SetValue(ReadScalar(builtInType), ii);
                }

                if ((encodingByte & 0x40) == 0)
                {
                    // A one-dimensional Byte array gets its own Variant form.
                    if (builtInType == BuiltInType.Byte)
                    {
                        return Variant.FromByteArray((byte[])elements);
                    }

                    return new Variant(elements, new TypeInfo(builtInType, ValueRanks.OneDimension));
                }

                // The dimensions follow the elements on the wire.
                int count = ReadArrayLength();

                if (count < 1)
                {
                    throw new StatusException(StatusCodes.BadDecodingError, "A Variant array has no dimensions.");
                }

                int[] dimensions = new int[count];
                long product = 1;

                for (int ii = 0; ii < count; ii++)
                {
                    dimensions[ii] = ReadInt32(null);

                    if (dimensions[ii] < 0)
                    {
                        throw new StatusException(StatusCodes.BadDecodingError, "A Variant array has a negative dimension.");
                    }

                    // Stopping once the product passes length keeps it within a long, since it is
                    // at most length times one Int32. Example: 6 elements with dimensions 2, 3
                    // give 6 and pass; 2, 4 give 8 and fail; any 0 dimension needs 0 elements.
                    product *= dimensions[ii];

                    if (product > length)
                    {
                        break;
                    }
                }

                if (product != length)
                {
                    throw new StatusException(StatusCodes.BadDecodingError, "The dimensions of a Variant array do not match its {0} elements.", length);
                }

                // A single dimension decodes as a plain one-dimensional array, not a Matrix.
                if (count == 1)
                {
                    return new Variant(elements, new TypeInfo(builtInType, ValueRanks.OneDimension));
                }

                return new Variant(new Matrix(elements, builtInType, dimensions), new TypeInfo(builtInType, count));
            }
            finally
            {
                m_nestingLevel--;
            }
        }

        /// <summary>
        /// Reads a data value: an encoding mask followed by the fields it marks.
        /// </summary>
        public DataValue ReadDataValue(string fieldName)
        {
            byte mask = ReadRawByte();
            DataValue value = new DataValue();

            // Bits 0x40 and 0x80 are not defined for a DataValue.
            if ((mask & 0xC0) != 0)
            {
                throw new StatusException(StatusCodes.BadDecodingError, "Invalid encoding mask 0x{0:X2} for a DataValue.", mask);
            }

            // Fields are read in a fixed wire order, whatever the mask bits hold.
            if ((mask & (byte)DataValueEncodingBits.Value) != 0) value.WrappedValue = ReadVariant(null);
            if ((mask & (byte)DataValueEncodingBits.StatusCode) != 0) value.StatusCode = ReadStatusCode(null);
            if ((mask & (byte)DataValueEncodingBits.SourceTimestamp) != 0) value.SourceTimestamp = ReadDateTime(null);
            if ((mask & (byte)DataValueEncodingBits.SourcePicoseconds) != 0) value.SourcePicoseconds = ReadUInt16(null);
            if ((mask & (byte)DataValueEncodingBits.ServerTimestamp) != 0) value.ServerTimestamp = ReadDateTime(null);
            if ((mask & (byte)DataValueEncodingBits.ServerPicoseconds) != 0) value.ServerPicoseconds = ReadUInt16(null);

            return value;
        }

        /// <summary>
        /// Reads an extension object. A body whose encoding id the factory knows is decoded into
        /// its type; any other body is kept as bytes or XML.
        /// </summary>
        public ExtensionObject ReadExtensionObject(string fieldName)
        {
            CheckNestingLevel();

            try
            {
                // Encoding byte 0 means no body, 1 a binary body and 2 an XML body; both kinds of
                // body are length-prefixed byte strings.
                NodeId typeId = ReadNodeId(null);
                byte encoding = ReadRawByte();

                if (encoding == 0)
                {
                    return new ExtensionObject(ToExpandedNodeId(typeId));
                }

                if (encoding == 2)
                {
                    XmlString xml = ReadXmlElement(null);
                    return DecodeXmlBody(typeId, xml);
                }

                if (encoding != 1)
                {
                    throw new StatusException(StatusCodes.BadDecodingError, "Invalid encoding byte 0x{0:X2} for an ExtensionObject.", encoding);
                }

                // The body length is checked against MaxByteStringLength and the remaining input
                // before it is read.
                byte[] body = ReadByteString(null);

                // A null body is treated like encoding 0.
                if (body == null)
                {
                    return new ExtensionObject(ToExpandedNodeId(typeId));
                }

                // Known types are decoded first, then generic data types from the factory; any
                // other body is kept as raw bytes with its type id.
                Type systemType = FindSystemType(typeId);

                if (systemType != null)
                {
                    // The body is decoded from its own bytes, so it cannot read past its length
                    // into the data that follows.
                    IEncodeable encodeable = DecodeBody(body, () => ReadEncodeableFrom(systemType));
                    return new ExtensionObject(encodeable);
                }

                GenericStructureDataType genericType = (m_context.Factory != null) ? m_context.Factory.GetGenericDataType(typeId, m_context.NamespaceUris) : null;

                if (genericType != null)
                {
                    GenericEncodeableObject generic = (GenericEncodeableObject)DecodeBody(body, () => ReadGenericEncodeable(null, genericType));
                    return new ExtensionObject(generic);
                }

                return new ExtensionObject(ToExpandedNodeId(typeId), body);
            }
            finally
            {
                m_nestingLevel--;
            }
        }

        /// <summary>
        /// Reads over an extension object without decoding its body.
        /// </summary>
        public void SkipExtensionObject(string fieldName)
        {
            // The node id is parsed rather than skipped, since its length depends on its form.
            ReadNodeId(null);
            byte encoding = ReadRawByte();

            if (encoding == 0)
            {
                return;
            }

            if (encoding != 1 && encoding != 2)
            {
                throw new StatusException(StatusCodes.BadDecodingError, "Invalid encoding byte 0x{0:X2} for an ExtensionObject.", encoding);
            }

            // Binary and XML bodies share the byte string layout, so one length skip covers both;
            // the body is not decoded and does not count towards nesting.
            int length = ReadLength(m_context.MaxByteStringLength, "MaxByteStringLength");

            if (length > 0)
            {
                ReadBytes(length);
            }
        }

        /// <summary>
        /// Reads the fields of an encodeable object of the given type.
        /// </summary>
        public IEncodeable ReadEncodeable(string fieldName, Type systemType)
        {
            // Checked here because ReadEncodeableFrom casts the new instance to IEncodeable.
            if (systemType == null || !typeof(IEncodeable).IsAssignableFrom(systemType))
            {
                throw new StatusException(StatusCodes.BadDecodingError, "Cannot decode a value of type {0}.", systemType);
            }

            return ReadEncodeableFrom(systemType);
        }

        /// <summary>
        /// Reads an enumerated value (an Int32).
        /// </summary>
        public Enum ReadEnumerated(string fieldName, Type enumType)
        {
            int value = ReadInt32(null);
            // Enum.ToObject accepts values that no member of enumType defines; such values are
            // kept as read.
            return (Enum)Enum.ToObject(enumType, value);
        }

        /// <summary>
        /// Reads a generic structure described by a runtime type definition.
        /// </summary>
        public BaseGenericEncodeableObject ReadGenericEncodeable(string fieldName, GenericStructuredDataTypeDefinition dataType)
        {
            // DecodeNested counts the structure against the nesting limit.
            BaseGenericEncodeableObject value = BinaryEncoder.CreateGenericEncodeable(dataType);
            DecodeNested(value);
            return value;
        }

        /// <summary>
        /// Reads a generic structure described by a generic data type.
        /// </summary>
        public GenericEncodeableObject ReadGenericEncodeable(string fieldName, GenericStructureDataType dataType)
        {
            GenericEncodeableObject value = new GenericEncodeableObject(dataType);
            DecodeNested(value);
            return value;
        }

        /// <summary>
        /// Reads an enumerated value of a runtime enumeration (an Int32).
        /// </summary>
        public int ReadGenericEnumerated(string fieldName, GenericEnumerationDataTypeDefinition dataType)
        {
            return ReadInt32(null);
        }
        #endregion

        #region Arrays
        /// <inheritdoc/>
        public BooleanCollection ReadBooleanArray(string fieldName) { return ReadArray(new BooleanCollection(), () => ReadBoolean(null)); }

        /// <inheritdoc/>
        public SByteCollection ReadSByteArray(string fieldName) { return ReadArray(new SByteCollection(), () => ReadSByte(null)); }

        /// <inheritdoc/>
        public ByteCollection ReadByteArray(string fieldName) { return ReadArray(new ByteCollection(), () => ReadByte(null)); }

        /// <inheritdoc/>
        public Int16Collection ReadInt16Array(string fieldName) { return ReadArray(new Int16Collection(), () => ReadInt16(null)); }

        /// <inheritdoc/>
        public UInt16Collection ReadUInt16Array(string fieldName) { return ReadArray(new UInt16Collection(), () => ReadUInt16(null)); }

        /// <inheritdoc/>
        public Int32Collection ReadInt32Array(string fieldName) { return ReadArray(new Int32Collection(), () => ReadInt32(null)); }

        /// <inheritdoc/>
        public UInt32Collection ReadUInt32Array(string fieldName) { return ReadArray(new UInt32Collection(), () => ReadUInt32(null)); }

        /// <inheritdoc/>
        public Int64Collection ReadInt64Array(string fieldName) { return ReadArray(new Int64Collection(), () => ReadInt64(null)); }

        /// <inheritdoc/>
        public UInt64Collection ReadUInt64Array(string fieldName) { return ReadArray(new UInt64Collection(), () => ReadUInt64(null)); }

        /// <inheritdoc/>
        public FloatCollection ReadFloatArray(string fieldName) { return ReadArray(new FloatCollection(), () => ReadFloat(null)); }

        /// <inheritdoc/>
        public DoubleCollection ReadDoubleArray(string fieldName) { return ReadArray(new DoubleCollection(), () => ReadDouble(null)); }

        /// <inheritdoc/>
        public StringCollection ReadStringArray(string fieldName) { return ReadArray(new StringCollection(), () => ReadString(null)); }

        /// <inheritdoc/>
        public DateTimeCollection ReadDateTimeArray(string fieldName) { return ReadArray(new DateTimeCollection(), () => ReadDateTime(null)); }

        /// <inheritdoc/>
        public UuidCollection ReadGuidArray(string fieldName) { return ReadArray(new UuidCollection(), () => ReadGuid(null)); }

        /// <inheritdoc/>
        public ByteStringCollection ReadByteStringArray(string fieldName) { return ReadArray(new ByteStringCollection(), () => ReadByteString(null)); }

        /// <inheritdoc/>
        public XmlElementCollection ReadXmlElementArray(string fieldName) { return ReadArray(new XmlElementCollection(), () => ReadXmlElement(null)); }

        /// <inheritdoc/>
        public NodeIdCollection ReadNodeIdArray(string fieldName) { return ReadArray(new NodeIdCollection(), () => ReadNodeId(null)); }

        /// <inheritdoc/>
        public ExpandedNodeIdCollection ReadExpandedNodeIdArray(string fieldName) { return ReadArray(new ExpandedNodeIdCollection(), () => ReadExpandedNodeId(null)); }

        /// <inheritdoc/>
        public StatusCodeCollection ReadStatusCodeArray(string fieldName) { return ReadArray(new StatusCodeCollection(), () => ReadStatusCode(null)); }

        /// <inheritdoc/>
        public DiagnosticInfoCollection ReadDiagnosticInfoArray(string fieldName) { return ReadArray(new DiagnosticInfoCollection(), () => ReadDiagnosticInfo(null)); }

        /// <inheritdoc/>
        public QualifiedNameCollection ReadQualifiedNameArray(string fieldName) { return ReadArray(new QualifiedNameCollection(), () => ReadQualifiedName(null)); }

        /// <inheritdoc/>
        public LocalizedTextCollection ReadLocalizedTextArray(string fieldName) { return ReadArray(new LocalizedTextCollection(), () => ReadLocalizedText(null)); }

        /// <inheritdoc/>
        public VariantCollection ReadVariantArray(string fieldName) { return ReadArray(new VariantCollection(), () => ReadVariant(null)); }

        /// <inheritdoc/>
        public DataValueCollection ReadDataValueArray(string fieldName) { return ReadArray(new DataValueCollection(), () => ReadDataValue(null)); }

        /// <inheritdoc/>
        public ExtensionObjectCollection ReadExtensionObjectArray(string fieldName) { return ReadArray(new ExtensionObjectCollection(), () => ReadExtensionObject(null)); }

        /// <summary>
        /// Reads an array of encodeable objects; the result is an array of the given type (null
        /// for a null array).
        /// </summary>
        public Array ReadEncodeableArray(string fieldName, Type systemType)
        {
            if (systemType == null || !typeof(IEncodeable).IsAssignableFrom(systemType))
            {
                throw new StatusException(StatusCodes.BadDecodingError, "Cannot decode an array of type {0}.", systemType);
            }

            int length = ReadArrayLength();

            if (length < 0)
            {
                // A null array decodes as an empty array of systemType, never as null.
                return Array.CreateInstance(systemType, 0);
            }

            Array values = Array.CreateInstance(systemType, length);

            for (int ii = 0; ii < length; ii++)
            {
                values.SetValue(ReadEncodeableFrom(systemType), ii);
            }

            return values;
        }

        /// <inheritdoc/>
        public Array ReadGenericEncodeableArray(string fieldName, GenericStructuredDataTypeDefinition dataType)
        {
            int length = ReadArrayLength();
            // A null array (-1) gives an empty array.
            BaseGenericEncodeableObject[] values = new BaseGenericEncodeableObject[Math.Max(length, 0)];

            for (int ii = 0; ii < values.Length; ii++)
            {
                values[ii] = ReadGenericEncodeable(null, dataType);
            }

            return values;
        }

        /// <inheritdoc/>
        public Array ReadGenericEncodeableArray(string fieldName, GenericStructureDataType dataType)
        {
            int length = ReadArrayLength();
            GenericEncodeableObject[] values = new GenericEncodeableObject[Math.Max(length, 0)];

            for (int ii = 0; ii < values.Length; ii++)
            {
                values[ii] = ReadGenericEncodeable(null, dataType);
            }

            return values;
        }

        /// <inheritdoc/>
        public Int32Collection ReadGenericEnumeratedArray(string fieldName, GenericEnumerationDataTypeDefinition dataType)
        {
            return ReadArray(new Int32Collection(), () => ReadInt32(null));
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Reads one byte; the end of the input is refused with BadDecodingError.
        /// </summary>
        private byte ReadRawByte()
        {
            int value = m_istrm.ReadByte();

            if (value < 0)
            {
                // The position is reported as -1 when the stream cannot seek.
                throw new StatusException(StatusCodes.BadDecodingError, "Unexpected end of the input at position {0}.", m_istrm.CanSeek ? m_istrm.Position : -1);
            }

            return (byte)value;
        }

        /// <summary>
        /// Reads a number of bytes; fewer bytes left is refused with BadDecodingError.
        /// </summary>
        private byte[] ReadBytes(int count)
        {
            // Allocates count bytes before reading any; lengths taken from the input are checked
            // against the remaining bytes before they get here.
            byte[] bytes = new byte[count];
            int offset = 0;

            // Stream.Read may return fewer bytes than asked, so this loops until count bytes are
            // in or the input ends.
            while (offset < count)
            {
                int read = m_istrm.Read(bytes, offset, count - offset);

                if (read <= 0)
                {
                    throw new StatusException(StatusCodes.BadDecodingError, "Unexpected end of the input: {0} of {1} bytes read.", offset, count);
                }

                offset += read;
            }

            return bytes;
        }

        /// <summary>
        /// Reads the Int32 length of a string or byte string: -1 (or any negative value) is null,
        /// a length over the limit is refused with BadEncodingLimitsExceeded and a length beyond
        /// the remaining input with BadDecodingError.
        /// </summary>
        private int ReadLength(int maxLength, string limitName)
        {
            int length = ReadInt32(null);

            if (length < 0)
            {
                return -1;
            }

            // A limit of 0 or less means no limit.
            if (maxLength > 0 && maxLength < length)
            {
                throw new StatusException(StatusCodes.BadEncodingLimitsExceeded, "{0} {1} < {2}", limitName, maxLength, length);
            }

            // Checked before ReadBytes allocates the buffer, so a length beyond the input is
            // refused without allocating it. Streams that cannot seek skip this check and fail in
            // ReadBytes instead.
            CheckRemaining(length);
            return length;
        }

        /// <summary>
        /// Reads the Int32 length of an array (negative is a null array).
        /// </summary>
        private int ReadArrayLength()
        {
            int length = ReadInt32(null);

            if (length < 0)
            {
                return -1;
            }

            // A limit of 0 or less means no limit.
            if (m_context.MaxArrayLength > 0 && m_context.MaxArrayLength < length)
            {
                throw new StatusException(StatusCodes.BadEncodingLimitsExceeded, "MaxArrayLength {0} < {1}", m_context.MaxArrayLength, length);
            }

            // every element takes at least one byte.
            CheckRemaining(length);
            return length;
        }

        private void CheckRemaining(int length)
        {
            // Only a seekable stream has a known length; other streams are not checked here.
            if (m_istrm.CanSeek && length > m_istrm.Length - m_istrm.Position)
            {
                throw new StatusException(StatusCodes.BadDecodingError, "A length of {0} exceeds the {1} bytes left in the input.", length, m_istrm.Length - m_istrm.Position);
            }
        }

        private T ReadArray<T, TElement>(T values, Func<TElement> readElement) where T : List<TElement>
        {
            int length = ReadArrayLength();

            // A null array returns the empty collection passed in, so null and empty arrays read
            // the same.
            if (length < 0)
            {
                return values;
            }

            // Presizing is bounded by MaxArrayLength and, for seekable input, by the remaining
            // bytes.
            values.Capacity = length;

            for (int ii = 0; ii < length; ii++)
            {
                values.Add(readElement());
            }

            return values;
        }

        private void CheckNestingLevel()
        {
            // Incremented before the check. On failure the increment is undone here, because the
            // callers' finally blocks, which decrement, have not been entered yet. Every call that
            // returns must be matched by exactly one decrement.
            if (++m_nestingLevel > BinaryEncoder.MaxNestingLevel)
            {
                m_nestingLevel--;
                throw new StatusException(StatusCodes.BadEncodingLimitsExceeded, "Maximum nesting level of {0} was exceeded.", BinaryEncoder.MaxNestingLevel);
            }
        }

        private ushort MapNamespaceIndex(ushort namespaceIndex)
        {
            // Indexes beyond the mapping are returned unchanged.
            if (m_namespaceMappings != null && namespaceIndex < m_namespaceMappings.Length)
            {
                return m_namespaceMappings[namespaceIndex];
            }

            return namespaceIndex;
        }

        private void ReadNodeIdBody(byte encodingByte, out IdType idType, out object identifier, out ushort namespaceIndex)
        {
            // Only the low six bits pick the form; the ExpandedNodeId flags are handled by the
            // caller.
            switch (encodingByte & 0x3F)
            {
                // Two-byte form: namespace 0 and a one-byte identifier.
                case 0x00:
                    idType = IdType.Numeric;
                    namespaceIndex = 0;
                    identifier = (uint)ReadRawByte();
                    return;

                // Four-byte form: a one-byte namespace index and a UInt16 identifier.
                case 0x01:
                    idType = IdType.Numeric;
                    namespaceIndex = ReadRawByte();
                    identifier = (uint)ReadUInt16(null);
                    return;

                case 0x02:
                    idType = IdType.Numeric;
                    namespaceIndex = ReadUInt16(null);
                    identifier = ReadUInt32(null);
                    return;

                case 0x03:
                    idType = IdType.String;
                    namespaceIndex = ReadUInt16(null);
                    identifier = ReadString(null);
                    return;

                case 0x04:
                    idType = IdType.Guid;
                    namespaceIndex = ReadUInt16(null);
                    identifier = new Guid(ReadBytes(16));
                    return;

                case 0x05:
                    idType = IdType.Opaque;
                    namespaceIndex = ReadUInt16(null);
                    identifier = ReadByteString(null);
                    return;
            }

            throw new StatusException(StatusCodes.BadDecodingError, "Invalid encoding byte 0x{0:X2} for a NodeId.", encodingByte);
        }

        /// <summary>
        /// Converts a node id of the context's namespace table to an expanded node id (kept with
        /// its index).
        /// </summary>
        private static ExpandedNodeId ToExpandedNodeId(NodeId id)
        {
            return id;
        }

        /// <summary>
        /// Returns the type the factory has for an encoding or data type id.
        /// </summary>
        private Type FindSystemType(NodeId typeId)
        {
            // With no factory nothing can be resolved, so bodies stay undecoded.
            if (NodeId.IsNull(typeId) || m_context.Factory == null)
            {
                return null;
            }

            return m_context.Factory.GetSystemType(typeId, m_context.NamespaceUris);
        }

        private IEncodeable ReadEncodeableFrom(Type systemType)
        {
            IEncodeable value;

            try
            {
                // The type needs a public parameterless constructor; any failure to create it
                // becomes BadDecodingError.
                value = (IEncodeable)Activator.CreateInstance(systemType);
            }
            catch (Exception e)
            {
                throw new StatusException(e, StatusCodes.BadDecodingError, "Cannot create an instance of {0}.", systemType.Name);
            }

            DecodeNested(value);
            return value;
        }

        private void DecodeNested(IEncodeable value)
        {
            CheckNestingLevel();

            try
            {
                // Decode reads through this decoder, so nested fields share its stream, limits and
                // nesting count.
                value.Decode(this);
            }
            catch (StatusException)
            {
                // StatusException passes through unchanged, so the inner status code is kept.
                throw;
            }
            catch (Exception e) when (e is InvalidCastException || e is ArgumentException || e is OverflowException || e is FormatException || e is IndexOutOfRangeException || e is NullReferenceException)
            {
                // Only these exception types become BadDecodingError; any other exception from
                // Decode propagates as it is.
                throw new StatusException(e, StatusCodes.BadDecodingError, "Cannot decode a {0}: {1}", value.GetType().Name, e.Message);
            }
            finally
            {
                m_nestingLevel--;
            }
        }

        /// <summary>
        /// Decodes the body of an extension object from its own bytes with this decoder's context
        /// and nesting level; the body must use all of its bytes or fewer.
        /// </summary>
        private IEncodeable DecodeBody(byte[] body, Func<IEncodeable> decode)
        {
            Stream outer = m_istrm;

            try
            {
                // The outer stream is restored in finally, so after the body, whether it succeeds
                // or fails, reading continues right after the byte string in the outer input.
                // Bytes left unread at the end of the body are ignored.
                m_istrm = new MemoryStream(body, false);
                return decode();
            }
            finally
            {
                m_istrm = outer;
            }
        }

        /// <summary>
        /// Decodes an XML body whose type is known; any other body is kept as XML.
        /// </summary>
        private ExtensionObject DecodeXmlBody(NodeId typeId, XmlString xml)
        {
            Type systemType = FindSystemType(typeId);

            // An unknown type or a null XML body is kept as XML with its type id.
            if (systemType == null || XmlString.IsNull(xml))
            {
                return new ExtensionObject(ToExpandedNodeId(typeId), xml);
            }

            XmlElement element = (XmlElement)xml;

            using (XmlDecoder decoder = new XmlDecoder(element, m_context))
            {
                IEncodeable encodeable = (IEncodeable)Activator.CreateInstance(systemType);
                encodeable.Decode(decoder);
                return new ExtensionObject(encodeable);
            }
        }

        /// <summary>
        /// Reads one value of a built-in type.
        /// </summary>
        private object ReadScalar(BuiltInType builtInType)
        {
            // BuiltInType.Null has no case and is refused here; ReadVariant handles a scalar Null
            // before calling this.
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
                case BuiltInType.String: return ReadString(null);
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

            throw new StatusException(StatusCodes.BadDecodingError, "Cannot decode a value of type {0}.", builtInType);
        }
        #endregion

        #region Private Fields
        /// <summary>
        /// The second argument makes invalid UTF8 throw DecoderFallbackException instead of
        /// becoming U+FFFD; ReadString relies on that.
        /// </summary>
        private static readonly UTF8Encoding s_utf8 = new UTF8Encoding(false, true);

        /// <summary>
        /// Not readonly: DecodeBody swaps it for the duration of an extension object body.
        /// </summary>
        private Stream m_istrm;
        private readonly MessageContext m_context;
        /// <summary>
        /// Raised by CheckNestingLevel and lowered in the matching finally; it is zero between
        /// top-level calls.
        /// </summary>
        private int m_nestingLevel;
        private ushort[] m_namespaceMappings;
        private ushort[] m_serverMappings;
        #endregion
    }
}
