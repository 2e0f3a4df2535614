using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Writes values in the OPC UA binary encoding (Part 6): little-endian scalars, strings and
    /// byte strings as an Int32 length followed by the bytes (-1 for null), arrays as an Int32
    /// length followed by the elements, and the structured built-in types with their encoding
    /// masks. Field names are not written.
    /// </summary>
    public class BinaryEncoder : IEncoder
    {
        #region Constructors
        /// <summary>
        /// Creates an encoder that writes to a buffer it owns (see <see cref="CloseAndReturnBuffer"/>).
        /// </summary>
        public BinaryEncoder(MessageContext context) : this(new MemoryStream(), context, false)
        {
        }

        /// <summary>
        /// Creates an encoder that writes into a part of a fixed buffer.
        /// </summary>
        public BinaryEncoder(byte[] buffer, int start, int count, MessageContext context) : this(new MemoryStream(buffer, start, count, true), context, false)
        {
        }

        /// <summary>
        /// Creates an encoder that writes to a stream, which is closed with the encoder.
        /// </summary>
        public BinaryEncoder(Stream stream, MessageContext context) : this(stream, context, false)
        {
        }

        /// <summary>
        /// Creates an encoder that writes to a stream.
        /// </summary>
        /// <param name="stream">The stream.</param>
        /// <param name="context">The context.</param>
        /// <param name="leaveOpen">If true the stream stays open when the encoder is closed.</param>
        public BinaryEncoder(Stream stream, MessageContext context, bool leaveOpen)
        {
            if (stream == null)
            {
                throw new ArgumentNullException(nameof(stream));
            }

            m_ostrm = stream;
            // A null context falls back to the global one, whose limits and tables then apply.
            m_context = context ?? MessageContext.GlobalContext;
            m_leaveOpen = leaveOpen;
            m_nestingLevel = 0;
        }
        #endregion

        #region Public Members
        /// <summary>
        /// The position in the stream (from the start of the encoder's buffer).
        /// </summary>
        public int Position
        {
            // For the fixed-buffer constructor, positions count from start, not from the start of
            // the array. Setting a position makes the next writes overwrite from there.
            get { return (int)m_ostrm.Position; }
            set { m_ostrm.Position = value; }
        }

        /// <summary>
        /// The stream written to.
        /// </summary>
        public Stream BaseStream => m_ostrm;

        /// <summary>
        /// Completes writing and returns the bytes written (for an encoder that owns a memory
        /// buffer) or null.
        /// </summary>
        public byte[] CloseAndReturnBuffer()
        {
            m_ostrm.Flush();

            byte[] buffer = null;

            // ToArray runs before Close disposes an owned stream. For an encoder over a fixed
            // buffer, MemoryStream.ToArray returns the whole given region (count bytes), not just
            // what was written; Close gives the written count.
            if (m_ostrm is MemoryStream memory)
            {
                buffer = memory.ToArray();
            }

            Close();
            return buffer;
        }

        /// <summary>
        /// Completes writing and returns the number of bytes written.
        /// </summary>
        public int Close()
        {
            m_ostrm.Flush();
            // The result is the current position, so after Position has been moved back it is less
            // than the bytes in the stream.
            int length = (int)m_ostrm.Position;

            if (!m_leaveOpen)
            {
                m_ostrm.Dispose();
            }

            return length;
        }

        /// <summary>
        /// Writes a message: the id of its binary encoding followed by its fields.
        /// </summary>
        public static void EncodeMessage(IEncodeable message, Stream stream, MessageContext context)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }

            // The encoder leaves the stream open, so the caller's stream survives the using block.
            using (BinaryEncoder encoder = new BinaryEncoder(stream, context, true))
            {
                encoder.EncodeMessage(message);
            }
        }

        /// <summary>
        /// Returns the bytes of a message: the id of its binary encoding followed by its fields.
        /// </summary>
        public static byte[] EncodeMessage(IEncodeable message, MessageContext context)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                EncodeMessage(message, stream, context);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Returns the bytes of the fields of an encodeable object.
        /// </summary>
        public static byte[] EncodeObject(IEncodeable encodeable, MessageContext context)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                using (BinaryEncoder encoder = new BinaryEncoder(stream, context, true))
                {
                    // Only the fields are written, with no encoding id in front.
                    encoder.WriteEncodeable(null, encodeable, null);
                }

                return stream.ToArray();
            }
        }

        /// <summary>
        /// Writes a message: the id of its binary encoding followed by its fields.
        /// </summary>
        public void EncodeMessage(IEncodeable message)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }

            long start = m_ostrm.CanSeek ? m_ostrm.Position : 0;

            // The encoding id comes first so a reader knows which type the fields belong to. Its
            // URI must be in the context's namespace table, or ToNodeId throws.
            WriteNodeId(null, ToNodeId(message.BinaryEncodingId));
            WriteEncodeable(null, message, null);

            // The size is measured from where this message started, so bytes already in the stream
            // do not count. The check runs only after the whole message is written, so when it
            // throws the stream already holds those bytes. On a stream that cannot seek, no size
            // is checked.
            if (m_context.MaxMessageSize > 0 && m_ostrm.CanSeek && m_ostrm.Position - start > m_context.MaxMessageSize)
            {
                throw new StatusException(StatusCodes.BadEncodingLimitsExceeded, "MaxMessageSize {0} < {1}", m_context.MaxMessageSize, m_ostrm.Position - start);
            }
        }
        #endregion

        #region IDisposable Members
        /// <summary>
        /// Closes the encoder (and the stream unless it is left open).
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Closes the stream unless it is left open.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing && m_ostrm != null)
            {
                m_ostrm.Flush();

                if (!m_leaveOpen)
                {
                    m_ostrm.Dispose();
                }
            }
        }
        #endregion

        #region IEncoder Members
        /// <inheritdoc/>
        public EncodingType EncodingType => EncodingType.Binary;

        /// <inheritdoc/>
        public MessageContext Context => m_context;

        /// <summary>
        /// Sets the tables that the indexes of the context are translated to while writing.
        /// </summary>
        public void SetMappingTables(NamespaceTable namespaceUris, StringTable serverUris)
        {
            // Both tables are cleared first, so a call with null arguments removes earlier
            // mappings.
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

        /// <inheritdoc/>
        public void WriteBoolean(string fieldName, bool value)
        {
            m_ostrm.WriteByte(value ? (byte)1 : (byte)0);
        }

        /// <inheritdoc/>
        public void WriteSByte(string fieldName, sbyte value)
        {
            m_ostrm.WriteByte((byte)value);
        }

        /// <inheritdoc/>
        public void WriteByte(string fieldName, byte value)
        {
            m_ostrm.WriteByte(value);
        }

        /// <inheritdoc/>
        public void WriteInt16(string fieldName, short value)
        {
            BinaryPrimitives.WriteInt16LittleEndian(m_scratch, value);
            m_ostrm.Write(m_scratch, 0, 2);
        }

        /// <inheritdoc/>
        public void WriteUInt16(string fieldName, ushort value)
        {
            BinaryPrimitives.WriteUInt16LittleEndian(m_scratch, value);
            m_ostrm.Write(m_scratch, 0, 2);
        }

        /// <inheritdoc/>
        public void WriteInt32(string fieldName, int value)
        {
            BinaryPrimitives.WriteInt32LittleEndian(m_scratch, value);
            m_ostrm.Write(m_scratch, 0, 4);
        }

        /// <inheritdoc/>
        public void WriteUInt32(string fieldName, uint value)
        {
            BinaryPrimitives.WriteUInt32LittleEndian(m_scratch, value);
            m_ostrm.Write(m_scratch, 0, 4);
        }

        /// <inheritdoc/>
        public void WriteInt64(string fieldName, long value)
        {
            BinaryPrimitives.WriteInt64LittleEndian(m_scratch, value);
            m_ostrm.Write(m_scratch, 0, 8);
        }

        /// <inheritdoc/>
        public void WriteUInt64(string fieldName, ulong value)
        {
            BinaryPrimitives.WriteUInt64LittleEndian(m_scratch, value);
            m_ostrm.Write(m_scratch, 0, 8);
        }

        /// <inheritdoc/>
        public void WriteFloat(string fieldName, float value)
        {
            // GetBytes and ToInt32 both use the host byte order, so together they yield the IEEE
            // 754 bit pattern on any host, which is then written little-endian. For 1.0f the bits
            // are 0x3F800000 and the bytes are 00 00 80 3F.
            BinaryPrimitives.WriteInt32LittleEndian(m_scratch, BitConverter.ToInt32(BitConverter.GetBytes(value), 0));
            m_ostrm.Write(m_scratch, 0, 4);
        }

        /// <inheritdoc/>
        public void WriteDouble(string fieldName, double value)
        {
            // For 1.0 the bits are 0x3FF0000000000000, written as 00 00 00 00 00 00 F0 3F.
            BinaryPrimitives.WriteInt64LittleEndian(m_scratch, BitConverter.DoubleToInt64Bits(value));
            m_ostrm.Write(m_scratch, 0, 8);
        }

        /// <summary>
        /// Writes a string as its UTF8 bytes with an Int32 length (-1 for null).
        /// </summary>
        public void WriteString(string fieldName, string value)
        {
            // Null is -1 while an empty string is length 0, so the two stay distinct on the wire.
            if (value == null)
            {
                WriteInt32(null, -1);
                return;
            }

            // The limit counts UTF-16 characters, while the length prefix counts UTF-8 bytes. "é"
            // passes as one character and is written with length 2.
            if (m_context.MaxStringLength > 0 && m_context.MaxStringLength < value.Length)
            {
                throw new StatusException(StatusCodes.BadEncodingLimitsExceeded, "MaxStringLength {0} < {1}", m_context.MaxStringLength, value.Length);
            }

            byte[] bytes = TypeUtils.UTF8.GetBytes(value);
            WriteInt32(null, bytes.Length);
            m_ostrm.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Writes a date as the number of 100 ns intervals since 1601-01-01 UTC; MinValue and
        /// earlier dates are 0 and MaxValue is Int64.MaxValue.
        /// </summary>
        public void WriteDateTime(string fieldName, DateTime value)
        {
            // Only Local values are converted. Utc and Unspecified ticks are written as they are,
            // so an Unspecified time is taken as UTC.
            if (value.Kind == DateTimeKind.Local)
            {
                value = value.ToUniversalTime();
            }

            // MaxValue is sent as Int64.MaxValue rather than as the smaller number the subtraction
            // below would give.
            if (value == DateTime.MaxValue || value.Ticks == DateTime.MaxValue.Ticks)
            {
                WriteInt64(null, Int64.MaxValue);
                return;
            }

            // Ticks count from 1601-01-01 UTC, so 1601-01-02 UTC encodes as 864,000,000,000 (one
            // day of 100 ns ticks). Dates before 1601, DateTime.MinValue among them, encode as 0.
            long ticks = value.Ticks - s_timeBase;
            WriteInt64(null, ticks < 0 ? 0 : ticks);
        }

        /// <inheritdoc/>
        public void WriteGuid(string fieldName, Uuid value)
        {
            WriteGuidBytes((Guid)value);
        }

        private void WriteGuidBytes(Guid value)
        {
            // ToByteArray gives 16 bytes: the first three fields little-endian, then the last
            // eight bytes.
            byte[] bytes = value.ToByteArray();
            m_ostrm.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Writes a byte string with an Int32 length (-1 for null).
        /// </summary>
        public void WriteByteString(string fieldName, byte[] value)
        {
            if (value == null)
            {
                WriteInt32(null, -1);
                return;
            }

            if (m_context.MaxByteStringLength > 0 && m_context.MaxByteStringLength < value.Length)
            {
                throw new StatusException(StatusCodes.BadEncodingLimitsExceeded, "MaxByteStringLength {0} < {1}", m_context.MaxByteStringLength, value.Length);
            }

            WriteInt32(null, value.Length);
            m_ostrm.Write(value, 0, value.Length);
        }

        /// <summary>
        /// Writes an XML element as the byte string of its UTF8 text.
        /// </summary>
        public void WriteXmlElement(string fieldName, XmlString value)
        {
            if (XmlString.IsNull(value))
            {
                WriteInt32(null, -1);
                return;
            }

            // The text goes through WriteByteString, so MaxByteStringLength applies to it.
            WriteByteString(null, (byte[])value);
        }

        /// <summary>
        /// Writes a node id in the smallest of the two-byte, four-byte, numeric, string, guid or
        /// opaque forms.
        /// </summary>
        public void WriteNodeId(string fieldName, NodeId value)
        {
            WriteNodeIdBody(value, 0);
        }

        /// <summary>
        /// Writes an expanded node id: a node id with the namespace URI (0x80) and server index
        /// (0x40) flags. A URI that the namespace table knows is written as its index.
        /// </summary>
        public void WriteExpandedNodeId(string fieldName, ExpandedNodeId value)
        {
            if (value == null)
            {
                WriteNodeIdBody(null, 0);
                return;
            }

            string namespaceUri = value.NamespaceUri;
            ushort namespaceIndex = value.NamespaceIndex;

            if (!String.IsNullOrEmpty(namespaceUri))
            {
                int index = (m_context.NamespaceUris != null) ? m_context.NamespaceUris.IndexOf(namespaceUri) : -1;

                // A URI the context knows is replaced by its index and dropped, so only the index
                // is written, mapped like a plain node id's. An unknown URI is written in full,
                // with index 0 and the 0x80 flag.
                if (index >= 0)
                {
                    namespaceIndex = (ushort)index;
                    namespaceUri = null;
                }
                else
                {
                    namespaceIndex = 0;
                }
            }

            byte flags = 0;

            if (!String.IsNullOrEmpty(namespaceUri))
            {
                flags |= 0x80;
            }

            uint serverIndex = value.ServerIndex;

            // Server index 0 means the local server and is never mapped, and an index past the end
            // of the table is written unchanged. If mapping yields 0, neither the flag nor the
            // index is written.
            if (serverIndex > 0 && m_serverMappings != null && serverIndex < m_serverMappings.Length)
            {
                serverIndex = m_serverMappings[serverIndex];
            }

            if (serverIndex > 0)
            {
                flags |= 0x40;
            }

            // Order on the wire: the node id with its flags, then the URI string, then the UInt32
            // server index.
            WriteNodeIdBody(value.IdType, value.Identifier, namespaceIndex, flags, !String.IsNullOrEmpty(namespaceUri));

            if (!String.IsNullOrEmpty(namespaceUri))
            {
                WriteString(null, namespaceUri);
            }

            if (serverIndex > 0)
            {
                WriteUInt32(null, serverIndex);
            }
        }

        /// <inheritdoc/>
        public void WriteStatusCode(string fieldName, StatusCode value)
        {
            WriteUInt32(null, value.Code);
        }

        /// <summary>
        /// Writes a diagnostic info: an encoding mask followed by the fields that are set.
        /// </summary>
        public void WriteDiagnosticInfo(string fieldName, DiagnosticInfo value)
        {
            CheckNestingLevel();

            try
            {
                if (value == null)
                {
                    // A null diagnostic info is the single mask byte 0.
                    WriteByte(null, 0);
                    return;
                }

                byte mask = 0;

                if (value.SymbolicId >= 0) mask |= 0x01;
                if (value.NamespaceUri >= 0) mask |= 0x02;
                if (value.LocalizedText >= 0) mask |= 0x04;
                if (value.Locale >= 0) mask |= 0x08;
                if (value.AdditionalInfo != null) mask |= 0x10;
                if (value.InnerStatusCode != StatusCodes.Good) mask |= 0x20;
                if (value.InnerDiagnosticInfo != null) mask |= 0x40;

                WriteByte(null, mask);

                if ((mask & 0x01) != 0) WriteInt32(null, value.SymbolicId);
                if ((mask & 0x02) != 0) WriteInt32(null, value.NamespaceUri);
                // Locale (bit 0x08) is written before LocalizedText (bit 0x04), so the field order
                // differs from the bit order. Readers expect fields in this order, so keep it when
                // editing the list.
                if ((mask & 0x08) != 0) WriteInt32(null, value.Locale);
                if ((mask & 0x04) != 0) WriteInt32(null, value.LocalizedText);
                if ((mask & 0x10) != 0) WriteString(null, value.AdditionalInfo);
                if ((mask & 0x20) != 0) WriteStatusCode(null, value.InnerStatusCode);
                if ((mask & 0x40) != 0) WriteDiagnosticInfo(null, value.InnerDiagnosticInfo);
            }
            finally
            {
                m_nestingLevel--;
            }
        }

        /// <inheritdoc/>
        public void WriteQualifiedName(string fieldName, QualifiedName value)
        {
            if (value == null)
            {
                // A null qualified name is namespace 0 plus a null name: 00 00 FF FF FF FF.
                WriteUInt16(null, 0);
                WriteString(null, null);
                return;
            }

            WriteUInt16(null, MapNamespaceIndex(value.NamespaceIndex));
            WriteString(null, value.Name);
        }

        /// <summary>
        /// Writes a localized text: an encoding mask (0x01 locale, 0x02 text) and the parts set.
        /// </summary>
        public void WriteLocalizedText(string fieldName, LocalizedText value)
        {
            if (value == null)
            {
                WriteByte(null, 0);
                return;
            }

            byte mask = 0;

            // An empty string is not null, so it sets its bit and is written with length 0.
            if (value.Locale != null) mask |= 0x01;
            if (value.Text != null) mask |= 0x02;

            WriteByte(null, mask);

            if ((mask & 0x01) != 0) WriteString(null, value.Locale);
            if ((mask & 0x02) != 0) WriteString(null, value.Text);
        }

        /// <summary>
        /// Writes a variant: an encoding byte with the built-in type id, 0x80 for an array and
        /// 0x40 for array dimensions, followed by the value, the elements and the dimensions.
        /// </summary>
        public void WriteVariant(string fieldName, Variant value)
        {
            CheckNestingLevel();

            try
            {
                WriteVariantValue(value.Value, value.TypeInfo);
            }
            finally
            {
                m_nestingLevel--;
            }
        }

        /// <summary>
        /// Writes a data value: an encoding mask followed by the fields that are set.
        /// </summary>
        public void WriteDataValue(string fieldName, DataValue value)
        {
            if (value == null)
            {
                WriteByte(null, 0);
                return;
            }

            byte mask = 0;

            if (value.Value != null) mask |= (byte)DataValueEncodingBits.Value;
            if (value.StatusCode != StatusCodes.Good) mask |= (byte)DataValueEncodingBits.StatusCode;
            // A timestamp equal to DateTime.MinValue is left out. Picoseconds are written whenever
            // they are non-zero, even when their timestamp is left out.
            if (value.SourceTimestamp != DateTime.MinValue) mask |= (byte)DataValueEncodingBits.SourceTimestamp;
            if (value.SourcePicoseconds != 0) mask |= (byte)DataValueEncodingBits.SourcePicoseconds;
            if (value.ServerTimestamp != DateTime.MinValue) mask |= (byte)DataValueEncodingBits.ServerTimestamp;
            if (value.ServerPicoseconds != 0) mask |= (byte)DataValueEncodingBits.ServerPicoseconds;

            WriteByte(null, mask);

            if ((mask & (byte)DataValueEncodingBits.Value) != 0) WriteVariant(null, value.WrappedValue);
            if ((mask & (byte)DataValueEncodingBits.StatusCode) != 0) WriteStatusCode(null, value.StatusCode);
            if ((mask & (byte)DataValueEncodingBits.SourceTimestamp) != 0) WriteDateTime(null, value.SourceTimestamp);
            if ((mask & (byte)DataValueEncodingBits.SourcePicoseconds) != 0) WriteUInt16(null, value.SourcePicoseconds);
            if ((mask & (byte)DataValueEncodingBits.ServerTimestamp) != 0) WriteDateTime(null, value.ServerTimestamp);
            if ((mask & (byte)DataValueEncodingBits.ServerPicoseconds) != 0) WriteUInt16(null, value.ServerPicoseconds);
        }

        /// <summary>
        /// Writes an extension object: the node id of the body's encoding, an encoding byte
        /// (0 none, 1 binary, 2 XML) and the body as a byte string.
        /// </summary>
        public void WriteExtensionObject(string fieldName, ExtensionObject value)
        {
            CheckNestingLevel();

            try
            {
                // A null object, or one with neither body nor type id, is the null node id and
                // encoding byte 0: the three bytes 00 00 00.
                if (value == null || (value.Body == null && NodeId.IsNull(value.TypeId)))
                {
                    WriteNodeId(null, NodeId.Null);
                    WriteByte(null, 0);
                    return;
                }

                object body = value.Body;

                if (body is IEncodeable encodeable)
                {
                    // The type id comes from the body's BinaryEncodingId, not from value.TypeId.
                    WriteNodeId(null, ToNodeId(encodeable.BinaryEncodingId));
                    WriteByte(null, 1);

                    // the body is encoded first so that its length can be written before it.
                    using (MemoryStream stream = new MemoryStream())
                    {
                        using (BinaryEncoder encoder = new BinaryEncoder(stream, m_context, true))
                        {
                            // The nested encoder starts at the current depth so that structures
                            // inside the body still count toward MaxNestingLevel. It shares the
                            // mapping tables so that indexes inside the body are translated like
                            // those outside it.
                            encoder.m_nestingLevel = m_nestingLevel;
                            encoder.m_namespaceMappings = m_namespaceMappings;
                            encoder.m_serverMappings = m_serverMappings;
                            encodeable.Encode(encoder);
                        }

                        // The body goes out as a byte string, so MaxByteStringLength also caps the
                        // encoded size of an encodeable body.
                        WriteByteString(null, stream.ToArray());
                    }

                    return;
                }

                // A body that is not encodeable keeps the object's own TypeId. A null body with a
                // type id gets encoding byte 0 and no body.
                WriteNodeId(null, ToNodeId(value.TypeId));

                if (body == null)
                {
                    WriteByte(null, 0);
                    return;
                }

                if (body is byte[] bytes)
                {
                    WriteByte(null, 1);
                    WriteByteString(null, bytes);
                    return;
                }

                if (body is ByteString byteString)
                {
                    WriteByte(null, 1);
                    WriteByteString(null, (byte[])byteString);
                    return;
                }

                if (body is XmlString xmlString)
                {
                    WriteByte(null, 2);
                    WriteXmlElement(null, xmlString);
                    return;
                }

                if (body is XmlElement element)
                {
                    WriteByte(null, 2);
                    WriteXmlElement(null, new XmlString(element));
                    return;
                }

                throw new StatusException(StatusCodes.BadEncodingError, "Cannot encode an extension object body of type {0}.", body.GetType().FullName);
            }
            finally
            {
                m_nestingLevel--;
            }
        }

        /// <summary>
        /// Writes the fields of an encodeable object; a null object is written as a new instance
        /// of the system type.
        /// </summary>
        public void WriteEncodeable(string fieldName, IEncodeable value, Type systemType)
        {
            CheckNestingLevel();

            try
            {
                // A null value with a concrete encodeable type is written as that type's default
                // fields. With no type, or an abstract one, nothing at all is written.
                if (value == null && systemType != null && typeof(IEncodeable).IsAssignableFrom(systemType) && !systemType.IsAbstract)
                {
                    value = Activator.CreateInstance(systemType) as IEncodeable;
                }

                if (value != null)
                {
                    value.Encode(this);
                }
            }
            finally
            {
                m_nestingLevel--;
            }
        }

        /// <summary>
        /// Writes an enumerated value as an Int32.
        /// </summary>
        public void WriteEnumerated(string fieldName, Enum value)
        {
            // A null enum is written as 0. An enum value outside the Int32 range makes Convert
            // throw OverflowException.
            WriteInt32(null, (value == null) ? 0 : Convert.ToInt32(value, System.Globalization.CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Writes the encoding mask of a structure with optional fields as a UInt32.
        /// </summary>
        public void WriteEncodingMask(uint encodingMask)
        {
            WriteUInt32(null, encodingMask);
        }

        /// <summary>
        /// Writes the fields of a generic structure (a null value as a new, default structure).
        /// </summary>
        public void WriteGenericEncodeable(string fieldName, BaseGenericEncodeableObject value, GenericStructuredDataTypeDefinition dataType)
        {
            if (value == null && dataType != null)
            {
                value = CreateGenericEncodeable(dataType);
            }

            WriteEncodeable(fieldName, value, null);
        }

        /// <summary>
        /// Writes the fields of a generic structure (a null value as a new, default structure).
        /// </summary>
        public void WriteGenericEncodeable(string fieldName, GenericEncodeableObject value, GenericStructureDataType dataType)
        {
            if (value == null && dataType != null)
            {
                value = new GenericEncodeableObject(dataType);
            }

            WriteEncodeable(fieldName, value, null);
        }

        /// <summary>
        /// Writes an enumerated value of a runtime enumeration as an Int32.
        /// </summary>
        public void WriteGenericEnumerated(string fieldName, int value, GenericEnumerationDataTypeDefinition dataType)
        {
            WriteInt32(null, value);
        }
        #endregion

        #region Arrays
        /// <inheritdoc/>
        public void WriteBooleanArray(string fieldName, IList<bool> values)
        {
            if (WriteArrayLength(values)) foreach (bool value in values) WriteBoolean(null, value);
        }

        /// <inheritdoc/>
        public void WriteSByteArray(string fieldName, IList<sbyte> values)
        {
            if (WriteArrayLength(values)) foreach (sbyte value in values) WriteSByte(null, value);
        }

        /// <inheritdoc/>
        public void WriteByteArray(string fieldName, IList<byte> values)
        {
            if (WriteArrayLength(values)) foreach (byte value in values) WriteByte(null, value);
        }

        /// <inheritdoc/>
        public void WriteInt16Array(string fieldName, IList<short> values)
        {
            if (WriteArrayLength(values)) foreach (short value in values) WriteInt16(null, value);
        }

        /// <inheritdoc/>
        public void WriteUInt16Array(string fieldName, IList<ushort> values)
        {
            if (WriteArrayLength(values)) foreach (ushort value in values) WriteUInt16(null, value);
        }

        /// <inheritdoc/>
        public void WriteInt32Array(string fieldName, IList<int> values)
        {
            if (WriteArrayLength(values)) foreach (int value in values) WriteInt32(null, value);
        }

        /// <inheritdoc/>
        public void WriteUInt32Array(string fieldName, IList<uint> values)
        {
            if (WriteArrayLength(values)) foreach (uint value in values) WriteUInt32(null, value);
        }

        /// <inheritdoc/>
        public void WriteInt64Array(string fieldName, IList<long> values)
        {
            if (WriteArrayLength(values)) foreach (long value in values) WriteInt64(null, value);
        }

        /// <inheritdoc/>
        public void WriteUInt64Array(string fieldName, IList<ulong> values)
        {
            if (WriteArrayLength(values)) foreach (ulong value in values) WriteUInt64(null, value);
        }

        /// <inheritdoc/>
        public void WriteFloatArray(string fieldName, IList<float> values)
        {
            if (WriteArrayLength(values)) foreach (float value in values) WriteFloat(null, value);
        }

        /// <inheritdoc/>
        public void WriteDoubleArray(string fieldName, IList<double> values)
        {
            if (WriteArrayLength(values)) foreach (double value in values) WriteDouble(null, value);
        }

        /// <inheritdoc/>
        public void WriteStringArray(string fieldName, IList<string> values)
        {
            if (WriteArrayLength(values)) foreach (string value in values) WriteString(null, value);
        }

        /// <inheritdoc/>
        public void WriteDateTimeArray(string fieldName, IList<DateTime> values)
        {
            if (WriteArrayLength(values)) foreach (DateTime value in values) WriteDateTime(null, value);
        }

        /// <inheritdoc/>
        public void WriteGuidArray(string fieldName, IList<Uuid> values)
        {
            if (WriteArrayLength(values)) foreach (Uuid value in values) WriteGuid(null, value);
        }

        /// <inheritdoc/>
        public void WriteByteStringArray(string fieldName, IList<byte[]> values)
        {
            if (WriteArrayLength(values)) foreach (byte[] value in values) WriteByteString(null, value);
        }

        /// <inheritdoc/>
        public void WriteXmlElementArray(string fieldName, IList<XmlString> values)
        {
            if (WriteArrayLength(values)) foreach (XmlString value in values) WriteXmlElement(null, value);
        }

        /// <inheritdoc/>
        public void WriteNodeIdArray(string fieldName, IList<NodeId> values)
        {
            if (WriteArrayLength(values)) foreach (NodeId value in values) WriteNodeId(null, value);
        }

        /// <inheritdoc/>
        public void WriteExpandedNodeIdArray(string fieldName, IList<ExpandedNodeId> values)
        {
            if (WriteArrayLength(values)) foreach (ExpandedNodeId value in values) WriteExpandedNodeId(null, value);
        }

        /// <inheritdoc/>
        public void WriteStatusCodeArray(string fieldName, IList<StatusCode> values)
        {
            if (WriteArrayLength(values)) foreach (StatusCode value in values) WriteStatusCode(null, value);
        }

        /// <inheritdoc/>
        public void WriteDiagnosticInfoArray(string fieldName, IList<DiagnosticInfo> values)
        {
            if (WriteArrayLength(values)) foreach (DiagnosticInfo value in values) WriteDiagnosticInfo(null, value);
        }

        /// <inheritdoc/>
        public void WriteQualifiedNameArray(string fieldName, IList<QualifiedName> values)
        {
            if (WriteArrayLength(values)) foreach (QualifiedName value in values) WriteQualifiedName(null, value);
        }

        /// <inheritdoc/>
        public void WriteLocalizedTextArray(string fieldName, IList<LocalizedText> values)
        {
            if (WriteArrayLength(values)) foreach (LocalizedText value in values) WriteLocalizedText(null, value);
        }

        /// <inheritdoc/>
        public void WriteVariantArray(string fieldName, IList<Variant> values)
        {
            if (WriteArrayLength(values)) foreach (Variant value in values) WriteVariant(null, value);
        }

        /// <inheritdoc/>
        public void WriteDataValueArray(string fieldName, IList<DataValue> values)
        {
            if (WriteArrayLength(values)) foreach (DataValue value in values) WriteDataValue(null, value);
        }

        /// <inheritdoc/>
        public void WriteExtensionObjectArray(string fieldName, IList<ExtensionObject> values)
        {
            if (WriteArrayLength(values)) foreach (ExtensionObject value in values) WriteExtensionObject(null, value);
        }

        /// <inheritdoc/>
        public void WriteEncodeableArray(string fieldName, IList<IEncodeable> values, Type systemType)
        {
            if (WriteArrayLength(values)) foreach (IEncodeable value in values) WriteEncodeable(null, value, systemType);
        }

        /// <inheritdoc/>
        public void WriteGenericEncodeableArray(string fieldName, IList<BaseGenericEncodeableObject> values, GenericStructuredDataTypeDefinition dataType)
        {
            if (WriteArrayLength(values)) foreach (BaseGenericEncodeableObject value in values) WriteGenericEncodeable(null, value, dataType);
        }

        /// <inheritdoc/>
        public void WriteGenericEncodeableArray(string fieldName, IList<GenericEncodeableObject> values, GenericStructureDataType dataType)
        {
            if (WriteArrayLength(values)) foreach (GenericEncodeableObject value in values) WriteGenericEncodeable(null, value, dataType);
        }

        /// <inheritdoc/>
        public void WriteGenericEnumeratedArray(string fieldName, IList<int> values, GenericEnumerationDataTypeDefinition dataType)
        {
            if (WriteArrayLength(values)) foreach (int value in values) WriteInt32(null, value);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Writes the length of an array (-1 for null); returns true if elements follow.
        /// </summary>
        private bool WriteArrayLength<T>(ICollection<T> values)
        {
            if (values == null)
            {
                WriteInt32(null, -1);
                return false;
            }

            // A null list writes -1 and an empty one writes 0; both return false, so no elements
            // follow.
            if (m_context.MaxArrayLength > 0 && m_context.MaxArrayLength < values.Count)
            {
                throw new StatusException(StatusCodes.BadEncodingLimitsExceeded, "MaxArrayLength {0} < {1}", m_context.MaxArrayLength, values.Count);
            }

            WriteInt32(null, values.Count);
            return values.Count > 0;
        }

        private void CheckNestingLevel()
        {
            // The level is raised before the check and lowered again if the check fails. Callers
            // call this before their try block, so their finally runs only after the increment has
            // stuck. Each successful call is therefore matched by exactly one decrement.
            if (++m_nestingLevel > MaxNestingLevel)
            {
                m_nestingLevel--;
                throw new StatusException(StatusCodes.BadEncodingLimitsExceeded, "Maximum nesting level of {0} was exceeded.", MaxNestingLevel);
            }
        }

        private ushort MapNamespaceIndex(ushort namespaceIndex)
        {
            // Indexes beyond the end of the mapping table pass through unchanged.
            if (m_namespaceMappings != null && namespaceIndex < m_namespaceMappings.Length)
            {
                return m_namespaceMappings[namespaceIndex];
            }

            return namespaceIndex;
        }

        /// <summary>
        /// Converts an expanded node id to a node id of the context's namespace table.
        /// </summary>
        private NodeId ToNodeId(ExpandedNodeId id)
        {
            if (NodeId.IsNull(id))
            {
                return NodeId.Null;
            }

            if (String.IsNullOrEmpty(id.NamespaceUri))
            {
                return new NodeId(id.IdType, id.Identifier, id.NamespaceIndex);
            }

            int index = (m_context.NamespaceUris != null) ? m_context.NamespaceUris.IndexOf(id.NamespaceUri) : -1;

            if (index < 0)
            {
                // Here the URI cannot be carried on the wire as WriteExpandedNodeId does, so a URI
                // the table lacks is an error.
                throw new StatusException(StatusCodes.BadEncodingError, "The namespace '{0}' of the type id is not in the namespace table.", id.NamespaceUri);
            }

            return new NodeId(id.IdType, id.Identifier, (ushort)index);
        }

        private void WriteNodeIdBody(NodeId value, byte flags)
        {
            if (value == null)
            {
                // A null node id takes two bytes, the flags and a zero id in the two-byte form. A
                // null expanded node id without flags is therefore 00 00.
                WriteByte(null, flags);
                WriteByte(null, 0);
                return;
            }

            WriteNodeIdBody(value.IdType, value.Identifier, value.NamespaceIndex, flags, false);
        }

        private void WriteNodeIdBody(IdType idType, object identifier, ushort namespaceIndex, byte flags, bool hasUri)
        {
            // An index that stands beside a namespace URI is 0 and is left untouched; any other
            // index is translated through the mapping table.
            if (!hasUri)
            {
                namespaceIndex = MapNamespaceIndex(namespaceIndex);
            }

            switch (idType)
            {
                case IdType.Numeric:
                {
                    // A null numeric identifier is written as id 0.
                    uint id = (identifier == null) ? 0 : (uint)identifier;

                    // The smallest numeric form that fits is chosen. Two-byte when namespace is 0
                    // and id ≤ 255 (ns 0, id 85 → 00 55). Four-byte when namespace ≤ 255 and id ≤
                    // 65535 (ns 2, id 1000 → 01 02 E8 03). Otherwise the full form (ns 0, id 70000
                    // → 02 00 00 70 11 01 00). The flags only set high bits of the first byte.
                    if (namespaceIndex == 0 && id <= Byte.MaxValue)
                    {
                        WriteByte(null, (byte)(0x00 | flags));
                        WriteByte(null, (byte)id);
                    }
                    else if (namespaceIndex <= Byte.MaxValue && id <= UInt16.MaxValue)
                    {
                        WriteByte(null, (byte)(0x01 | flags));
                        WriteByte(null, (byte)namespaceIndex);
                        WriteUInt16(null, (ushort)id);
                    }
                    else
                    {
                        WriteByte(null, (byte)(0x02 | flags));
                        WriteUInt16(null, namespaceIndex);
                        WriteUInt32(null, id);
                    }

                    break;
                }

                case IdType.String:
                {
                    WriteByte(null, (byte)(0x03 | flags));
                    WriteUInt16(null, namespaceIndex);
                    WriteString(null, (string)identifier);
                    break;
                }

                case IdType.Guid:
                {
                    WriteByte(null, (byte)(0x04 | flags));
                    WriteUInt16(null, namespaceIndex);

                    Guid guid = Guid.Empty;

                    // Any other identifier, null included, is written as Guid.Empty.
                    if (identifier is Guid g) guid = g;
                    else if (identifier is Uuid u) guid = (Guid)u;

                    WriteGuidBytes(guid);
                    break;
                }

                case IdType.Opaque:
                {
                    WriteByte(null, (byte)(0x05 | flags));
                    WriteUInt16(null, namespaceIndex);
                    WriteByteString(null, (byte[])identifier);
                    break;
                }

                default:
                {
                    throw new StatusException(StatusCodes.BadEncodingError, "Invalid node id type: {0}.", idType);
                }
            }
        }

        /// <summary>
        /// Writes the contents of a variant.
        /// </summary>
        private void WriteVariantValue(object value, TypeInfo typeInfo)
        {
            // A missing value or type is written as the single byte 0.
            if (value == null || typeInfo == null || typeInfo.BuiltInType == BuiltInType.Null)
            {
                WriteByte(null, 0);
                return;
            }

            BuiltInType builtInType = typeInfo.BuiltInType;

            // abstract and enumerated types are written as the type of the value.
            if (builtInType == BuiltInType.Enumeration)
            {
                // Enumeration values go out as Int32. The abstract Number, Integer and UInteger
                // types take the built-in type of the actual value.
                builtInType = BuiltInType.Int32;
            }
            else if (builtInType == BuiltInType.Number || builtInType == BuiltInType.Integer || builtInType == BuiltInType.UInteger)
            {
                builtInType = TypeInfo.Construct(value).BuiltInType;
            }

            // This runs after the abstract types are resolved, so it rejects the resolved type;
            // the message still names the declared one.
            if (builtInType > BuiltInType.DiagnosticInfo || builtInType == BuiltInType.Null)
            {
                throw new StatusException(StatusCodes.BadEncodingError, "Cannot encode a variant of type {0}.", typeInfo.BuiltInType);
            }

            // The low bits carry the built-in type id, and 0x80 and 0x40 are added below. An Int32
            // array (type id 6) gets 0x86, or 0xC6 with dimensions.
            byte encodingByte = (byte)builtInType;

            // a scalar byte string is not an array of bytes.
            if (typeInfo.ValueRank < 0 || (builtInType == BuiltInType.ByteString && value is byte[]))
            {
                WriteByte(null, encodingByte);
                WriteScalar(builtInType, value);
                return;
            }

            Array elements;
            int[] dimensions = null;

            if (value is Matrix matrix)
            {
                elements = matrix.Elements;
                dimensions = matrix.Dimensions;
            }
            else if (value is Array array)
            {
                // A multi-dimensional array is flattened through Matrix into its elements plus its
                // dimensions. A 2×3 array writes six elements, then the dimension count 2, then
                // the two dimensions.
                if (array.Rank > 1)
                {
                    Matrix flat = new Matrix(array, builtInType);
                    elements = flat.Elements;
                    dimensions = flat.Dimensions;
                }
                else
                {
                    elements = array;
                }
            }
            else if (value is System.Collections.ICollection collection)
            {
                // Any other collection is copied once, so its length and elements are fixed before
                // writing starts.
                object[] copy = new object[collection.Count];
                collection.CopyTo(copy, 0);
                elements = copy;
            }
            else
            {
                throw new StatusException(StatusCodes.BadEncodingError, "The array value of a variant is a {0}.", value.GetType().Name);
            }

            encodingByte |= 0x80;

            if (dimensions != null)
            {
                encodingByte |= 0x40;
            }

            // The limit applies to the flattened element count, so a 2×3 array counts as 6.
            if (m_context.MaxArrayLength > 0 && m_context.MaxArrayLength < elements.Length)
            {
                throw new StatusException(StatusCodes.BadEncodingLimitsExceeded, "MaxArrayLength {0} < {1}", m_context.MaxArrayLength, elements.Length);
            }

            WriteByte(null, encodingByte);
            // Example: the Int32 array [1, 2] with rank 1 is 86 02 00 00 00 01 00 00 00 02 00 00
            // 00.
            WriteInt32(null, elements.Length);

            foreach (object element in elements)
            {
                if (builtInType == BuiltInType.Variant)
                {
                    // Every element of a Variant array goes through WriteVariant, so each one adds
                    // a nesting level while it is written.
                    WriteVariant(null, (element is Variant variant) ? variant : new Variant(element, (TypeInfo)null));
                }
                else
                {
                    WriteScalar(builtInType, element);
                }
            }

            if (dimensions != null)
            {
                WriteInt32(null, dimensions.Length);

                foreach (int dimension in dimensions)
                {
                    WriteInt32(null, dimension);
                }
            }
        }

        /// <summary>
        /// Writes one value of a built-in type.
        /// </summary>
        private void WriteScalar(BuiltInType builtInType, object value)
        {
            System.Globalization.CultureInfo invariant = System.Globalization.CultureInfo.InvariantCulture;

            switch (builtInType)
            {
                // Values are converted, not cast, so an Int32 given for a Double slot is widened.
                // A value out of range, such as 300 for Byte, makes Convert throw
                // OverflowException.
                case BuiltInType.Boolean: WriteBoolean(null, Convert.ToBoolean(value, invariant)); return;
                case BuiltInType.SByte: WriteSByte(null, Convert.ToSByte(value, invariant)); return;
                case BuiltInType.Byte: WriteByte(null, Convert.ToByte(value, invariant)); return;
                case BuiltInType.Int16: WriteInt16(null, Convert.ToInt16(value, invariant)); return;
                case BuiltInType.UInt16: WriteUInt16(null, Convert.ToUInt16(value, invariant)); return;
                case BuiltInType.Int32: WriteInt32(null, Convert.ToInt32(value, invariant)); return;
                case BuiltInType.UInt32: WriteUInt32(null, Convert.ToUInt32(value, invariant)); return;
                case BuiltInType.Int64: WriteInt64(null, Convert.ToInt64(value, invariant)); return;
                case BuiltInType.UInt64: WriteUInt64(null, Convert.ToUInt64(value, invariant)); return;
                case BuiltInType.Float: WriteFloat(null, Convert.ToSingle(value, invariant)); return;
                case BuiltInType.Double: WriteDouble(null, Convert.ToDouble(value, invariant)); return;
                case BuiltInType.String: WriteString(null, (string)value); return;
                case BuiltInType.DateTime: WriteDateTime(null, (DateTime)value); return;
                case BuiltInType.Guid: WriteGuidBytes((value is Uuid uuid) ? (Guid)uuid : (value == null ? Guid.Empty : (Guid)value)); return;
                case BuiltInType.ByteString: WriteByteString(null, ToBytes(value)); return;
                case BuiltInType.XmlElement: WriteXmlElement(null, (value is XmlElement element) ? new XmlString(element) : (XmlString)value); return;
                case BuiltInType.NodeId: WriteNodeId(null, (NodeId)value); return;
                case BuiltInType.ExpandedNodeId: WriteExpandedNodeId(null, (ExpandedNodeId)value); return;
                case BuiltInType.StatusCode: WriteStatusCode(null, (value is StatusCode code) ? code : new StatusCode(Convert.ToUInt32(value, invariant))); return;
                case BuiltInType.QualifiedName: WriteQualifiedName(null, (QualifiedName)value); return;
                case BuiltInType.LocalizedText: WriteLocalizedText(null, (LocalizedText)value); return;
                case BuiltInType.ExtensionObject: WriteExtensionObject(null, (value is IEncodeable encodeable) ? new ExtensionObject(encodeable) : (ExtensionObject)value); return;
                case BuiltInType.DataValue: WriteDataValue(null, (DataValue)value); return;
                case BuiltInType.DiagnosticInfo: WriteDiagnosticInfo(null, (DiagnosticInfo)value); return;
                case BuiltInType.Variant: WriteVariant(null, (value is Variant variant) ? variant : new Variant(value, (TypeInfo)null)); return;
            }

            throw new StatusException(StatusCodes.BadEncodingError, "Cannot encode a value of type {0}.", builtInType);
        }

        /// <summary>
        /// Returns the bytes of a byte string held as byte[], ByteString or another sequence of
        /// bytes.
        /// </summary>
        internal static byte[] ToBytes(object value)
        {
            switch (value)
            {
                case null: return null;
                case byte[] bytes: return bytes;
                case ByteString byteString: return (byte[])byteString;
                // Any other byte sequence is copied into a new array before writing.
                case IEnumerable<byte> sequence: return new List<byte>(sequence).ToArray();
            }

            throw new StatusException(StatusCodes.BadEncodingError, "A {0} is not a byte string.", value.GetType().Name);
        }

        /// <summary>
        /// Creates the default instance of a runtime structure definition.
        /// </summary>
        internal static BaseGenericEncodeableObject CreateGenericEncodeable(GenericStructuredDataTypeDefinition dataType)
        {
            // Both union kinds get a union default; every other structure type gets a structure
            // default.
            if (dataType.StructureType == StructureType.Union || dataType.StructureType == StructureType.UnionWithSubtypedValues)
            {
                return new GenericEncodeableUnion(dataType);
            }

            return new GenericEncodeableStructure(dataType);
        }
        #endregion

        #region Private Fields
        /// <summary>
        /// The deepest nesting of variants, diagnostic infos, extension objects and structures.
        /// </summary>
        internal const int MaxNestingLevel = 100;

        /// <summary>
        /// The ticks of 1601-01-01 00:00 UTC, the origin of the encoded DateTime.
        /// </summary>
        internal static readonly long s_timeBase = new DateTime(1601, 1, 1, 0, 0, 0, DateTimeKind.Utc).Ticks;

        private readonly Stream m_ostrm;
        private readonly MessageContext m_context;
        private readonly bool m_leaveOpen;
        /// <summary>
        /// Every scalar write reuses this one scratch buffer, so an encoder must not be used from
        /// two threads at once.
        /// </summary>
        private readonly byte[] m_scratch = new byte[8];
        private int m_nestingLevel;
        private ushort[] m_namespaceMappings;
        private ushort[] m_serverMappings;
        #endregion
    }
}
