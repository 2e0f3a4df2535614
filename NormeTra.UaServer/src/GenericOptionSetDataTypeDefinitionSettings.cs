using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    /// <summary>
    /// A set of named bits which can be combined into a unsigned integer.
    /// </summary>
    public class GenericOptionSetDataTypeDefinitionSettings : GenericOptionSetDataTypeDefinition, IEnumDefinitionSettings, IDataTypeDefinitionSettings
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GenericOptionSetDataTypeDefinitionSettings"/> class.
        /// </summary>
        /// <param name="length">The length.</param>
        public GenericOptionSetDataTypeDefinitionSettings(GenericOptionSetDataTypeDefinition.Length length) :
            base(length)
        {
        }

        /// <summary>
        /// The list of enumeration fields.
        /// </summary>
        EnumFieldCollection IEnumDefinitionSettings.Fields
        {
            // A fresh copy is returned each time, so callers may change the returned list without
            // affecting the option set's own fields.
            get
            {
                var fields = new EnumFieldCollection();
                foreach(var field in base.Fields)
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
        public ExtensionObject ToExtensionObject(RequestEncoding messageEncoding)
        {
            // The option set is published as an EnumDefinitionDataType built from its named bits.
            // The messageEncoding argument has no effect on the result.
            return new ExtensionObject(new EnumDefinitionDataType() { Fields = ((IEnumDefinitionSettings)this).Fields });
        }
    }
}
