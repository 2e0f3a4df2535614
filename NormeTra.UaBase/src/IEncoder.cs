using System;
using System.Collections.Generic;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Writes the built-in types, encodeable objects and arrays of them to a stream in one of the
    /// OPC UA encodings. The field name is used by the XML encoding and ignored by the binary one.
    /// </summary>
    public interface IEncoder : IDisposable
    {
        #region Properties
        /// <summary>
        /// The encoding produced by this encoder.
        /// </summary>
        EncodingType EncodingType { get; }

        /// <summary>
        /// The context (namespace and server tables, factory and limits) used while encoding.
        /// </summary>
        MessageContext Context { get; }
        #endregion

        #region Context
        /// <summary>
        /// Sets the tables that the namespace and server indexes written are mapped to.
        /// </summary>
        void SetMappingTables(NamespaceTable namespaceUris, StringTable serverUris);

        /// <summary>
        /// Makes the namespace the default for the field names that follow.
        /// </summary>
        void PushNamespace(string namespaceUri);

        /// <summary>
        /// Restores the namespace in force before the last PushNamespace.
        /// </summary>
        void PopNamespace();
        #endregion

        #region Scalars
        void WriteBoolean(string fieldName, bool value);
        void WriteSByte(string fieldName, sbyte value);
        void WriteByte(string fieldName, byte value);
        void WriteInt16(string fieldName, short value);
        void WriteUInt16(string fieldName, ushort value);
        void WriteInt32(string fieldName, int value);
        void WriteUInt32(string fieldName, uint value);
        void WriteInt64(string fieldName, long value);
        void WriteUInt64(string fieldName, ulong value);
        void WriteFloat(string fieldName, float value);
        void WriteDouble(string fieldName, double value);
        void WriteString(string fieldName, string value);
        void WriteDateTime(string fieldName, DateTime value);
        void WriteGuid(string fieldName, Uuid value);
        void WriteByteString(string fieldName, byte[] value);
        void WriteXmlElement(string fieldName, XmlString value);
        void WriteNodeId(string fieldName, NodeId value);
        void WriteExpandedNodeId(string fieldName, ExpandedNodeId value);
        void WriteStatusCode(string fieldName, StatusCode value);
        void WriteDiagnosticInfo(string fieldName, DiagnosticInfo value);
        void WriteQualifiedName(string fieldName, QualifiedName value);
        void WriteLocalizedText(string fieldName, LocalizedText value);
        void WriteVariant(string fieldName, Variant value);
        void WriteDataValue(string fieldName, DataValue value);
        void WriteExtensionObject(string fieldName, ExtensionObject value);

        /// <summary>
        /// Writes the fields of an encodeable object (without a type id).
        /// </summary>
        void WriteEncodeable(string fieldName, IEncodeable value, Type systemType);

        /// <summary>
        /// Writes an enumerated value as an Int32.
        /// </summary>
        void WriteEnumerated(string fieldName, Enum value);

        /// <summary>
        /// Writes the encoding mask of a structure with optional fields.
        /// </summary>
        void WriteEncodingMask(uint encodingMask);

        /// <summary>
        /// Writes the fields of a generic structure described by a runtime type definition.
        /// </summary>
        void WriteGenericEncodeable(string fieldName, BaseGenericEncodeableObject value, GenericStructuredDataTypeDefinition dataType);

        /// <summary>
        /// Writes the fields of a generic structure described by a generic data type.
        /// </summary>
        void WriteGenericEncodeable(string fieldName, GenericEncodeableObject value, GenericStructureDataType dataType);

        /// <summary>
        /// Writes an enumerated value of a runtime enumeration.
        /// </summary>
        void WriteGenericEnumerated(string fieldName, int value, GenericEnumerationDataTypeDefinition dataType);
        #endregion

        #region Arrays
        void WriteBooleanArray(string fieldName, IList<bool> values);
        void WriteSByteArray(string fieldName, IList<sbyte> values);
        void WriteByteArray(string fieldName, IList<byte> values);
        void WriteInt16Array(string fieldName, IList<short> values);
        void WriteUInt16Array(string fieldName, IList<ushort> values);
        void WriteInt32Array(string fieldName, IList<int> values);
        void WriteUInt32Array(string fieldName, IList<uint> values);
        void WriteInt64Array(string fieldName, IList<long> values);
        void WriteUInt64Array(string fieldName, IList<ulong> values);
        void WriteFloatArray(string fieldName, IList<float> values);
        void WriteDoubleArray(string fieldName, IList<double> values);
        void WriteStringArray(string fieldName, IList<string> values);
        void WriteDateTimeArray(string fieldName, IList<DateTime> values);
        void WriteGuidArray(string fieldName, IList<Uuid> values);
        void WriteByteStringArray(string fieldName, IList<byte[]> values);
        void WriteXmlElementArray(string fieldName, IList<XmlString> values);
        void WriteNodeIdArray(string fieldName, IList<NodeId> values);
        void WriteExpandedNodeIdArray(string fieldName, IList<ExpandedNodeId> values);
        void WriteStatusCodeArray(string fieldName, IList<StatusCode> values);
        void WriteDiagnosticInfoArray(string fieldName, IList<DiagnosticInfo> values);
        void WriteQualifiedNameArray(string fieldName, IList<QualifiedName> values);
        void WriteLocalizedTextArray(string fieldName, IList<LocalizedText> values);
        void WriteVariantArray(string fieldName, IList<Variant> values);
        void WriteDataValueArray(string fieldName, IList<DataValue> values);
        void WriteExtensionObjectArray(string fieldName, IList<ExtensionObject> values);

        /// <summary>
        /// Writes an array of encodeable objects of one type.
        /// </summary>
        void WriteEncodeableArray(string fieldName, IList<IEncodeable> values, Type systemType);

        /// <summary>
        /// Writes an array of generic structures described by a runtime type definition.
        /// </summary>
        void WriteGenericEncodeableArray(string fieldName, IList<BaseGenericEncodeableObject> values, GenericStructuredDataTypeDefinition dataType);

        /// <summary>
        /// Writes an array of generic structures described by a generic data type.
        /// </summary>
        void WriteGenericEncodeableArray(string fieldName, IList<GenericEncodeableObject> values, GenericStructureDataType dataType);

        /// <summary>
        /// Writes an array of enumerated values of a runtime enumeration.
        /// </summary>
        void WriteGenericEnumeratedArray(string fieldName, IList<int> values, GenericEnumerationDataTypeDefinition dataType);
        #endregion
    }
}
