namespace NormeTra.UaSchema
{
    #region InternetProtocolVersion Enumeration
    /// <summary>
    /// The IP versions an endpoint listens on.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://normetra.com/schemas/2011/12/Application.xsd")]
    public enum InternetProtocolVersion {
        
        /// <remarks>IPv4 and IPv6.</remarks>
        Any,
        
        /// <remarks/>
        IPv4Only,
        
        /// <remarks/>
        IPv6Only,
    }
    #endregion

    #region ServiceStartMode Enumeration
    /// <summary>
    /// How an installed service starts.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://normetra.com/schemas/2011/12/Application.xsd")]
    public enum ServiceStartMode {
        
        /// <remarks/>
        Manual,
        
        /// <remarks/>
        AutoStart,
        
        /// <remarks/>
        Disabled,
    }
    #endregion

    #region RedundancySupport Enumeration
    /// <summary>
    /// The redundancy a server supports.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://normetra.com/schemas/2011/12/Application.xsd")]
    public enum RedundancySupport {
        
        /// <remarks/>
        None,
        
        /// <remarks/>
        Cold,
        
        /// <remarks/>
        Warm,
        
        /// <remarks/>
        Hot,
        
        /// <remarks/>
        Transparent,
        
        /// <remarks/>
        HotAndMirrored,
    }
    #endregion

    #region HashingAlgorithm Enumeration
    /// <summary>
    /// The hash algorithm of the stored user passwords.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://normetra.com/schemas/2011/12/Application.xsd")]
    public enum HashingAlgorithm {
        
        /// <remarks/>
        SHA256,
        
        /// <remarks/>
        SHA384,
        
        /// <remarks/>
        SHA512,
    }
    #endregion

    #region Mode Enumeration
    /// <summary>
    /// How the application or endpoint list of a role is applied.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://normetra.com/schemas/RoleConfigurations.xsd")]
    public enum Mode
    {
        /// <remarks>The list is not configured.</remarks>
        None,

        /// <remarks>The list is ignored.</remarks>
        Ignore,

        /// <remarks>Only the listed entries pass.</remarks>
        Include,

        /// <remarks>The listed entries do not pass.</remarks>
        Exclude,

        /// <remarks>The list replaces the one of the configuration file.</remarks>
        Replace,
    }
    #endregion

    #region SecurityMode Enumeration
    /// <summary>
    /// The message security mode of an endpoint of a role.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://normetra.com/schemas/RoleConfigurations.xsd")]
    public enum SecurityMode
    {
        /// <remarks>Not specified: any mode.</remarks>
        Invalid,

        /// <remarks/>
        None,

        /// <remarks/>
        Sign,

        /// <remarks/>
        SignAndEncrypt,
    }
    #endregion

    #region CriteriaType Enumeration
    /// <summary>
    /// The criteria of an identity of a role.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://normetra.com/schemas/RoleConfigurations.xsd")]
    public enum CriteriaType
    {
        /// <remarks/>
        UserName,

        /// <remarks/>
        Thumbprint,

        /// <remarks/>
        Role,

        /// <remarks/>
        GroupId,

        /// <remarks/>
        Anonymous,

        /// <remarks/>
        AuthenticatedUser,
    }
    #endregion
}
