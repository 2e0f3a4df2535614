namespace NormeTra.UaBase;

using System;
using System.Runtime.Serialization;

/// <summary>
/// Binary and XML encoding for The management data for one user.
/// </summary>
[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
public class UserManagementDataType : IEncodeable, ICloneable
{
    #region Constructors
    /// <summary>
    /// The default constructor.
    /// </summary>
    public UserManagementDataType() : base()
    {
        Initialize();
    }
    /// <summary>
    /// DataContractSerializer does not run constructors, so this hook resets the fields before
    /// members are read. A member absent from the XML keeps null or None.
    /// </summary>
    [OnDeserializing()]
    private void Initialize(StreamingContext context)
    {
        Initialize();
    }
    private void Initialize()
    {
        UserName = null;
        UserConfiguration = UserConfigurationMask.None;
        Description = null;
    }
    #endregion
    #region Public Properties
    /// <summary>
    /// The name of the user for which the management data applies.
    /// </summary>
    [DataMember(Name="UserName", IsRequired=false, Order=1)]
    public string UserName { get; set; }

    /// <summary>
    /// The configuration state of the user.
    /// </summary>
    [DataMember(Name="UserConfiguration", IsRequired=false, Order=2)]
    public UserConfigurationMask UserConfiguration { get; set; }

    /// <summary>
    /// A human readable description for the user.
    /// </summary>
    [DataMember(Name="Description", IsRequired=false, Order=3)]
    public string Description { get; set; }
    #endregion
    #region IEncodeable Members
    /// <summary>
    /// Gets the id used to identify the type in an XML or Json document.
    /// </summary>
    public virtual ExpandedNodeId TypeId => DataTypeIds.UserManagementDataType;

    /// <summary>
    /// Gets the id used to identify the type in a UA binary encoded object.
    /// </summary>
    public virtual ExpandedNodeId BinaryEncodingId => ObjectIds.UserManagementDataType_Encoding_DefaultBinary;

    /// <summary>
    /// Gets the id used to identify the type in a UA XML encoded object.
    /// </summary>
    public virtual ExpandedNodeId XmlEncodingId => ObjectIds.UserManagementDataType_Encoding_DefaultXml;

    /// <summary>
    /// Encodes the object.
    /// </summary>
    public virtual void Encode(IEncoder encoder)
    {
        // Binary decoding reads fields by position, so the write order here must match the read
        // order in Decode and the DataMember Order values 1 to 3.
        encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");
        encoder.WriteString("UserName", UserName);
        // The mask is written as its raw UInt32 value. Decode casts it back without checking, so
        // bits outside the defined flags pass through unchanged.
        encoder.WriteUInt32("UserConfiguration", (uint)UserConfiguration);
        encoder.WriteString("Description", Description);
        encoder.PopNamespace();
    }

    /// <summary>
    /// Decodes the object.
    /// </summary>
    public virtual void Decode(IDecoder decoder)
    {
        decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");
        UserName = decoder.ReadString("UserName");
        UserConfiguration = (UserConfigurationMask)decoder.ReadUInt32("UserConfiguration");
        Description = decoder.ReadString("Description");
        decoder.PopNamespace();
    }

    /// <summary>
    /// Whether the encodeable object is equal to this one.
    /// </summary>
    public virtual bool IsEqual(IEncodeable encodeable)
    {
        // The same reference is equal without comparing fields. A null argument or another type
        // fails the cast below and returns false.
        if (Object.ReferenceEquals(this, encodeable))
        {
            return true;
        }
        UserManagementDataType value = encodeable as UserManagementDataType;
        if (value == null)
        {
            return false;
        }
        if (!TypeUtils.IsEqual(UserName, value.UserName)) return false;
        if (!TypeUtils.IsEqual(UserConfiguration, value.UserConfiguration)) return false;
        if (!TypeUtils.IsEqual(Description, value.Description)) return false;
        return true;
    }

    /// <summary>
    /// Creates a deep copy of the object.
    /// </summary>
    public virtual object Clone()
    {
        // MemberwiseClone keeps the runtime type, so cloning a subclass gives that subclass. Its
        // fields are then replaced with cloned values.
        var clone = (UserManagementDataType)this.MemberwiseClone();
        clone.UserName = (string)TypeUtils.Clone(this.UserName);
        clone.UserConfiguration = (UserConfigurationMask)TypeUtils.Clone(this.UserConfiguration);
        clone.Description = (string)TypeUtils.Clone(this.Description);
        return clone;
    }
    #endregion
}
