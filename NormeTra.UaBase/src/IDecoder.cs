using System;
using System.Collections.Generic;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Reads the built-in types, encodeable objects and arrays of them from a stream in one of the
    /// OPC UA encodings. Malformed input or input beyond the context's limits is refused with a
    /// <see cref="StatusException"/> (BadDecodingError or BadEncodingLimitsExceeded).
    /// </summary>
    public interface IDecoder : IDisposable
    {
        #region Properties
        /// <summary>
        /// The encoding read by this decoder.
        /// </summary>
        EncodingType EncodingType { get; }

        /// <summary>
        /// The context (namespace and server tables, factory and limits) used while decoding.
        /// </summary>
        MessageContext Context { get; }
        #endregion

        #region Context
        /// <summary>
        /// Sets the tables that the namespace and server indexes read are mapped from.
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
        bool ReadBoolean(string fieldName);
        sbyte ReadSByte(string fieldName);
        byte ReadByte(string fieldName);
        short ReadInt16(string fieldName);
        ushort ReadUInt16(string fieldName);
        int ReadInt32(string fieldName);
        uint ReadUInt32(string fieldName);
        long ReadInt64(string fieldName);
        ulong ReadUInt64(string fieldName);
        float ReadFloat(string fieldName);
        double ReadDouble(string fieldName);
        string ReadString(string fieldName);
        DateTime ReadDateTime(string fieldName);
        Uuid ReadGuid(string fieldName);
        byte[] ReadByteString(string fieldName);
        XmlString ReadXmlElement(string fieldName);
        NodeId ReadNodeId(string fieldName);
        ExpandedNodeId ReadExpandedNodeId(string fieldName);
        StatusCode ReadStatusCode(string fieldName);
        DiagnosticInfo ReadDiagnosticInfo(string fieldName);
        QualifiedName ReadQualifiedName(string fieldName);
        LocalizedText ReadLocalizedText(string fieldName);
        Variant ReadVariant(string fieldName);
        DataValue ReadDataValue(string fieldName);
        ExtensionObject ReadExtensionObject(string fieldName);

        /// <summary>
        /// Reads over an extension object without decoding its body.
        /// </summary>
        void SkipExtensionObject(string fieldName);

        /// <summary>
        /// Reads the fields of an encodeable object of the given type.
        /// </summary>
        IEncodeable ReadEncodeable(string fieldName, Type systemType);

        /// <summary>
        /// Reads an enumerated value (an Int32) as a value of the enumeration type.
        /// </summary>
        Enum ReadEnumerated(string fieldName, Type enumType);

        /// <summary>
        /// Reads a generic structure described by a runtime type definition.
        /// </summary>
        BaseGenericEncodeableObject ReadGenericEncodeable(string fieldName, GenericStructuredDataTypeDefinition dataType);

        /// <summary>
        /// Reads a generic structure described by a generic data type.
        /// </summary>
        GenericEncodeableObject ReadGenericEncodeable(string fieldName, GenericStructureDataType dataType);

        /// <summary>
        /// Reads an enumerated value of a runtime enumeration.
        /// </summary>
        int ReadGenericEnumerated(string fieldName, GenericEnumerationDataTypeDefinition dataType);
        #endregion

        #region Arrays
        BooleanCollection ReadBooleanArray(string fieldName);
        SByteCollection ReadSByteArray(string fieldName);
        ByteCollection ReadByteArray(string fieldName);
        Int16Collection ReadInt16Array(string fieldName);
        UInt16Collection ReadUInt16Array(string fieldName);
        Int32Collection ReadInt32Array(string fieldName);
        UInt32Collection ReadUInt32Array(string fieldName);
        Int64Collection ReadInt64Array(string fieldName);
        UInt64Collection ReadUInt64Array(string fieldName);
        FloatCollection ReadFloatArray(string fieldName);
        DoubleCollection ReadDoubleArray(string fieldName);
        StringCollection ReadStringArray(string fieldName);
        DateTimeCollection ReadDateTimeArray(string fieldName);
        UuidCollection ReadGuidArray(string fieldName);
        ByteStringCollection ReadByteStringArray(string fieldName);
        XmlElementCollection ReadXmlElementArray(string fieldName);
        NodeIdCollection ReadNodeIdArray(string fieldName);
        ExpandedNodeIdCollection ReadExpandedNodeIdArray(string fieldName);
        StatusCodeCollection ReadStatusCodeArray(string fieldName);
        DiagnosticInfoCollection ReadDiagnosticInfoArray(string fieldName);
        QualifiedNameCollection ReadQualifiedNameArray(string fieldName);
        LocalizedTextCollection ReadLocalizedTextArray(string fieldName);
        VariantCollection ReadVariantArray(string fieldName);
        DataValueCollection ReadDataValueArray(string fieldName);
        ExtensionObjectCollection ReadExtensionObjectArray(string fieldName);

        /// <summary>
        /// Reads an array of encodeable objects; the result is an array of the given type.
        /// </summary>
        Array ReadEncodeableArray(string fieldName, Type systemType);

        /// <summary>
        /// Reads an array of generic structures described by a runtime type definition.
        /// </summary>
        Array ReadGenericEncodeableArray(string fieldName, GenericStructuredDataTypeDefinition dataType);

        /// <summary>
        /// Reads an array of generic structures described by a generic data type.
        /// </summary>
        Array ReadGenericEncodeableArray(string fieldName, GenericStructureDataType dataType);

        /// <summary>
        /// Reads an array of enumerated values of a runtime enumeration.
        /// </summary>
        Int32Collection ReadGenericEnumeratedArray(string fieldName, GenericEnumerationDataTypeDefinition dataType);
        #endregion
    }
}
