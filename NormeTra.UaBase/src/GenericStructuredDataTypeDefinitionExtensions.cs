namespace NormeTra.UaBase;

/// <summary> 
///  Provide extensions to GenericStructuredDataTypeDefinition without pull the GenericEncodeableStructure or GenericEncodeableUnion code into the structure.
///  <seealso cref="NormeTra.UaBase.GenericStructuredDataTypeDefinition" />
/// </summary> 
public static class GenericStructuredDataTypeDefinitionExtensions
{
    /// <summary>
    /// Creates and instance of the structure.
    /// </summary>
    public static BaseGenericEncodeableObject CreateInstance(this GenericStructuredDataTypeDefinition definition)
    {
        // Every structure kind maps to the structure class; all other kinds, including the union
        // kinds, map to the union class.
        switch (definition.StructureType)
        {
            case StructureType.Structure:
            case StructureType.StructureWithOptionalFields:
            case StructureType.StructureWithSubtypedValues:
                return new GenericEncodeableStructure(definition);

            default:
                return new GenericEncodeableUnion(definition);
        }
    }
}
