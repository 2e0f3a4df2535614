using System;

namespace NormeTra.UaBase
{
    /// <summary>
    /// The GenericStructureWithSubtypedValuesDataType is a subtype of the GenericStructureDataType. It can be used for 
    /// subtypes of StructureWithSubtypedValues. It contains data and encoding rules which are used by a
    /// GenericBinaryDecoder or GenericBinaryEncoder.
    /// It is used on server side for decoding and encoding user defined StructureWithSubtypedValues,
    /// but it can also be used by a client.
    /// </summary>
    public class GenericStructureWithSubtypedValuesDataType : GenericStructureDataType
    {
        #region Public Properties
        /// <summary>
        /// Gets the type class.
        /// </summary>
        /// <value>The type class property is always GenericDataTypeClass.StructureWithSubtypedValues for this structure.</value>
        public override GenericDataTypeClass TypeClass
        {
            // Encoders and decoders use this class to treat field values as possibly subtyped.
            get { return GenericDataTypeClass.StructureWithSubtypedValues; }
        }

        #endregion

        #region Overridden Methods
        /// <summary>
        /// Gets an XmlDataTypeDefinition for the data type description
        /// </summary>
        public override IDataTypeDefinitionSettings DataTypeDefinition(NamespaceTable namespaceUris)
        {
            // The field list from the base class is kept unchanged; only the structure kind is
            // changed so the metadata marks the fields as allowing subtypes.
            StructureDefinitionSettings structureDefinition = base.DataTypeDefinition(namespaceUris) as StructureDefinitionSettings;
            structureDefinition.Type = StructureType.StructureWithSubtypedValues;
            return structureDefinition;
        }
        #endregion
    }
}
