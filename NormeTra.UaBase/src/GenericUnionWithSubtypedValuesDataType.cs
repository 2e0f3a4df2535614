using NormeTra.UaBase;

namespace NormeTra.UaBase
{
    /// <summary>
    /// The GenericUnionWithSubtypedValuesDataType is a subtype of the GenericUnionDataType. It can be used for 
    /// subtypes of UnionWithSubtypedValues. It contains data and encoding rules which are used by a
    /// GenericBinaryDecoder or GenericBinaryEncoder.
    /// It is used on server side for decoding and encoding user defined UnionWithSubtypedValues,
    /// but it can also be used by a client.
    /// </summary>
    public class GenericUnionWithSubtypedValuesDataType : GenericUnionDataType
    {
        #region Public Properties
        /// <summary>
        /// Gets the type class.
        /// </summary>
        /// <value>The type class property is always GenericDataTypeClass.UnionWithSubtypesValues for this structure.</value>
        public override GenericDataTypeClass TypeClass
        {
            // Encoders and decoders use this class to treat the selected union member as possibly
            // subtyped.
            get { return GenericDataTypeClass.UnionWithSubtypesValues; }
        }

        #endregion

        #region Overridden Methods
        /// <summary>
        /// Gets an XmlDataTypeDefinition for the data type description
        /// </summary>
        public override IDataTypeDefinitionSettings DataTypeDefinition(NamespaceTable namespaceUris)
        {
            // The member list from the base union is kept as it is; only the structure kind
            // changes, to UnionWithSubtypedValues.
            StructureDefinitionSettings structureDefinition = base.DataTypeDefinition(namespaceUris) as StructureDefinitionSettings;
            structureDefinition.Type = StructureType.UnionWithSubtypedValues;
            return structureDefinition;
        }
        #endregion 

    }
}
