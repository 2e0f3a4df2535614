#nullable disable

namespace NormeTra.UaBase;




/// <summary>
/// Base class for settings that build a DataTypeDefinition value on demand; subclasses choose the
/// encoding-specific content.
/// </summary>
public abstract class DataTypeDefinitionSettings : IDataTypeDefinitionSettings
{
    protected DataTypeDefinitionSettings() { }
    public abstract ExtensionObject ToExtensionObject(RequestEncoding messageEncoding);
}

/// <summary>
/// Class to build an new EnumDefinitionDataType.
/// </summary>
public class EnumDefinitionSettings : IEnumDefinitionSettings, IDataTypeDefinitionSettings
{
    /// <summary>
    /// Gets or sets the fields.
    /// </summary>
    /// <value>The field.</value>
    public EnumFieldCollection Fields { get; set; }

    /// <summary>
    /// This method converts the settings to a new EnumDefinitionDataType. 
    /// </summary>
    /// <param name="messageEncoding">The message encoding.</param>
    /// <returns>The new ExtensionObject.</returns>
    public virtual ExtensionObject ToExtensionObject(RequestEncoding messageEncoding)
    {
        // The Fields collection is passed by reference, so changes made to it after this call may
        // show in the returned definition.
        return new ExtensionObject(new EnumDefinitionDataType() { Fields = this.Fields });
    }
}
