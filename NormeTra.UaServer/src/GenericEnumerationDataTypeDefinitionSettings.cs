using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    /// <summary>
    /// An enumeration data type definition that provides the settings of the data type.
    /// </summary>
    public class GenericEnumerationDataTypeDefinitionSettings : GenericEnumerationDataTypeDefinition, IEnumDefinitionSettings, IDataTypeDefinitionSettings
    {
        /// <summary>
        /// The list of enumeration fields.
        /// </summary>
        EnumFieldCollection IEnumDefinitionSettings.Fields
        {
            // A new collection is built on every read, so changes to the returned list never alter
            // the base definition's fields.
            get
            {
                var fields = new EnumFieldCollection();
                foreach (var field in base.Fields)
                {
                    fields.Add(field);
                }

                return fields;
            }
        }

        /// <summary>
        /// Creates a ExtensionObject for the enumerated type.
        /// </summary>
        /// <param name="messageEncoding">The binary or xml message encoding.</param>
        /// <returns></returns>
        public ExtensionObject ToExtensionObject(
            RequestEncoding messageEncoding)
        {
            // The messageEncoding argument is not used; the same EnumDefinitionDataType body is
            // produced for either encoding.
            return new ExtensionObject(new EnumDefinitionDataType()
            {
                Fields = ((IEnumDefinitionSettings)this).Fields
            });
        }
    }
}
