namespace NormeTra.UaBase
{
    /// <summary>
    /// The settings from which the DataTypeDefinition attribute of a data type is built.
    /// </summary>
    public interface IDataTypeDefinitionSettings
    {
        /// <summary>
        /// Returns the DataTypeDefinition (a StructureDefinition or EnumDefinition) in an extension object.
        /// </summary>
        ExtensionObject ToExtensionObject(RequestEncoding messageEncoding);
    }

    /// <summary>
    /// The settings of an EnumDefinition.
    /// </summary>
    public interface IEnumDefinitionSettings : IDataTypeDefinitionSettings
    {
        /// <summary>The fields of the enumeration.</summary>
        EnumFieldCollection Fields { get; }
    }

    /// <summary>
    /// The settings of a StructureDefinition.
    /// </summary>
    public interface IStructureDefinitionSettings : IDataTypeDefinitionSettings
    {
        /// <summary>The kind of the structure.</summary>
        StructureType Type { get; }

        /// <summary>The fields, those of the super type first.</summary>
        StructureFieldDataSettingsCollection Fields { get; }

        /// <summary>The super type.</summary>
        NodeId SuperTypeId { get; set; }

        /// <summary>The node id of the binary encoding.</summary>
        NodeId BinaryEncodingId { get; }

        /// <summary>The node id of the XML encoding.</summary>
        NodeId XmlEncodingId { get; }

        /// <summary>The node of the data type the definition belongs to.</summary>
        DataTypeNode DataTypeNode { get; set; }
    }
}
