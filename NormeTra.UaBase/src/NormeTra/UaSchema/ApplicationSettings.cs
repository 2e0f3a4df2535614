#pragma warning disable 1591

namespace NormeTra.UaSchema
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Xml.Serialization;

    [GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://normetra.com/schemas/2011/12/Application.xsd")]
    [XmlRootAttribute(Namespace = "http://normetra.com/schemas/2011/12/Application.xsd", IsNullable = false)]
    public class ClientSettings
    {
        public string ProductUri { get; set; }

        [DefaultValue(0U)]
        public uint DiagnosticsMasks { get; set; }

        [DefaultValue(0U)]
        public uint RequestTimeout { get; set; }

        [DefaultValue(0U)]
        public uint MaxOperationsPerRequest { get; set; }

        [DefaultValue(0U)]
        public uint SessionTimeout { get; set; }

        [DefaultValue(0U)]
        public uint WatchdogCycleTime { get; set; }

        [DefaultValue(0U)]
        public uint WatchdogTimeout { get; set; }

        [DefaultValue(true)]
        public bool AutomaticReconnect { get; set; }

        [DefaultValue(false)]
        public bool RetryInitialConnect { get; set; }

        [DefaultValue(0U)]
        public uint ReconnectDelay { get; set; }

        [DefaultValue(0U)]
        public uint ReconnectTimeout { get; set; }

        [DefaultValue(0U)]
        public uint ReconnectCreateSubscriptionsDelay { get; set; }

        public ThreadPoolSettings ThreadPool { get; set; }

        [DefaultValue(false)]
        public bool DisableIncludeChains { get; set; }
        
        /// <summary>
        /// Initializes a new instance of the ClientSettings class.
        /// </summary>
        public ClientSettings()
        {
            this.DiagnosticsMasks = 0;
            this.RequestTimeout = 0;
            this.MaxOperationsPerRequest = 0;
            this.SessionTimeout = 0;
            this.WatchdogCycleTime = 0;
            this.WatchdogTimeout = 0;
            this.AutomaticReconnect = true;
            this.RetryInitialConnect = false;
            this.ReconnectDelay = 0;
            this.ReconnectTimeout = 0;
            this.ReconnectCreateSubscriptionsDelay = 0;
            this.DisableIncludeChains = false;
        }
    }

    [GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://normetra.com/schemas/2011/12/Application.xsd")]
    [XmlRootAttribute(Namespace = "http://normetra.com/schemas/2011/12/Application.xsd", IsNullable = false)]
    public class ThreadPoolSettings
    {
        [DefaultValue(0U)]
        public uint MinThreadCount { get; set; }

        [DefaultValue(0U)]
        public uint MaxThreadCount { get; set; }

        [DefaultValue(0U)]
        public uint MaxRequestCount { get; set; }

        /// <summary>
        /// Initializes a new instance of the ThreadPoolSettings class.
        /// </summary>
        public ThreadPoolSettings()
        {
            this.MinThreadCount = 0;
            this.MaxThreadCount = 0;
            this.MaxRequestCount = 0;
        }
    }

    [GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://normetra.com/schemas/2011/12/Application.xsd")]
    [XmlRootAttribute(Namespace = "http://normetra.com/schemas/2011/12/Application.xsd", IsNullable = false)]
    public class ServerSettings
    {
        public string ProductUri { get; set; }
        public string ProductName { get; set; }
        public string ManufacturerName { get; set; }
        public string SoftwareVersion { get; set; }
        public string BuildNumber { get; set; }
        public System.DateTime BuildDate { get; set; }

        [XmlIgnore()]
        public bool BuildDateSpecified { get; set; }

        [DefaultValue(false)]
        public bool IsAuditActivated { get; set; }

        [XmlArrayItem("String", IsNullable = false)]
        public string[] AvailableLocaleIds { get; set; }

        [XmlArrayItem("String", IsNullable = false)]
        public string[] AvailableServerProfiles { get; set; }

        public UserIdentitySettings UserIdentity { get; set; }

        public DiscoveryRegistrationSettings DiscoveryRegistration { get; set; }

        [XmlArrayItem("String", IsNullable = false)]
        public string[] Capabilities { get; set; }

        public bool DisableUseLeafCertificateOnlyForSignature { get; set; }

        [XmlIgnore()]
        public bool DisableUseLeafCertificateOnlyForSignatureSpecified { get; set; }

        [DefaultValue(false)]
        public bool AllowDepreciatedPolicies { get; set; }

        [XmlArrayItem("UInt32", IsNullable = false)]
        public uint[] SupportedPollingIntervals { get; set; }

        public string RoleConfigurationsFilePath { get; set; }

        public RedundancyCapabilities RedundancyCapabilities { get; set; }
        
        public PubSubSettings PublishSubscribe { get; set; }

        /// <summary>
        /// Initializes a new instance of the ServerSettings class.
        /// </summary>
        public ServerSettings()
        {
            this.IsAuditActivated = false;
            this.AllowDepreciatedPolicies = false;
        }
    }

    [GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://normetra.com/schemas/2011/12/Application.xsd")]
    [XmlRootAttribute(Namespace = "http://normetra.com/schemas/2011/12/Application.xsd", IsNullable = false)]
    public class UserIdentitySettings
    {
        [DefaultValue(false)]
        public bool EnableAnonymous { get; set; }

        [DefaultValue(false)]
        public bool EnableUserName { get; set; }

        [DefaultValue(false)]
        public bool EnableCertificate { get; set; }

        [XmlElement("IssuedToken")]
        public IssuedTokenSettings[] IssuedToken { get; set; }

        public string UserTrustedCertificateStore { get; set; }

        public string UserIssuerCertificateStore { get; set; }

        public string UserRejectedCertificateStore { get; set; }

        public CertificateCheckSettings UserCertificateCheckSettings { get; set; }

        public UserManagementSettings UserManagement { get; set; }

        /// <summary>
        /// Initializes a new instance of the UserIdentitySettings class.
        /// </summary>
        public UserIdentitySettings()
        {
            this.EnableAnonymous = false;
            this.EnableUserName = false;
            this.EnableCertificate = false;
        }
    }

    [GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://normetra.com/schemas/2011/12/Application.xsd")]
    [XmlRootAttribute(Namespace = "http://normetra.com/schemas/2011/12/Application.xsd", IsNullable = false)]
    public class CertificateCheckSettings
    {
        public SingleCertificateCheckSettings Default { get; set; }

        [XmlElement("Certificate")]
        public SingleCertificateCheckSettings[] Certificate { get; set; }

        /// <summary>
        /// Builds the index of the per certificate settings.
        /// </summary>
        public void BuildIndex()
        {
            // create index if first instance call.
            if (this.PerCertificateSettings == null)
            {
                this.PerCertificateSettings = new System.Collections.Generic.Dictionary<string, SingleCertificateCheckSettings>();
                this.PerCertificateSettings[string.Empty] = (Default != null)?Default:new SingleCertificateCheckSettings() ;

                // add certificate to index.
                if (Certificate!= null && Certificate.Length > 0) 
                {
                    foreach (var setting in Certificate)
                    {
                        if (!string.IsNullOrEmpty(setting.Thumbprint))
                        {
                            this.PerCertificateSettings[setting.Thumbprint] = setting;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the certificate settings for the specified thumbprint.
        /// </summary>
        /// <returns>The certificte setting</returns>
        public SingleCertificateCheckSettings Find(string thumbprint)
        {
            if (string.IsNullOrEmpty(thumbprint))
            {
                return Default;
            }

            if (PerCertificateSettings == null)
            {
                BuildIndex();
            }

            SingleCertificateCheckSettings setting = null;

            if (!PerCertificateSettings.TryGetValue(thumbprint, out setting))
            {
                return Default;
            }

            return setting;
        }
        
        /// <summary>
        /// Gets the per certificate settings.
        /// </summary>
        /// <value>The per certificate settings.</value>
        [XmlIgnore]
        public System.Collections.Generic.Dictionary<string,SingleCertificateCheckSettings> PerCertificateSettings {get; internal set;}
    }

    [GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://normetra.com/schemas/2011/12/Application.xsd")]
    [XmlRootAttribute(Namespace = "http://normetra.com/schemas/2011/12/Application.xsd", IsNullable = false)]
    public class UserManagementSettings
    {
        [DefaultValue(false)]
        public bool DisableOnlineConfiguration { get; set; }

        [DefaultValue(8U)]
        public uint MinPasswordLength { get; set; }

        [DefaultValue(0U)]
        public uint MaxPasswordLength { get; set; }

        [DefaultValue(0U)]
        public uint PasswordOptions { get; set; }

        [XmlElement("PasswordRestrictions")]
        public LocalizedDescriptionText[] PasswordRestrictions { get; set; }

        [DefaultValue(HashingAlgorithm.SHA512)]
        public HashingAlgorithm HashingAlgorithm { get; set; }

        [DefaultValue(5000u)]
        public uint HashingLoops { get; set; }

        [DefaultValue(1000U)]
        public uint MaxUsers { get; set; }

        [DefaultValue(100U)]
        public uint MaxUserNameLength { get; set; }

        [DefaultValue(1000U)]
        public uint MaxDescriptionLength { get; set; }

        [XmlAttribute]
        public string FilePath { get; set; }

        /// <summary>
        /// Initializes a new instance of the UserManagementSettings class.
        /// </summary>
        public UserManagementSettings()
        {
            this.DisableOnlineConfiguration = false;
            this.MinPasswordLength = 8;
            this.MaxPasswordLength = 0;
            this.PasswordOptions = 0;
            this.HashingAlgorithm = HashingAlgorithm.SHA512;
            this.HashingLoops = 5000;
            this.MaxUsers = 1000;
            this.MaxUserNameLength = 100;
            this.MaxDescriptionLength = 1000;
        }
    }
    
    [GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://normetra.com/schemas/2011/12/Application.xsd")]
    [XmlRootAttribute(Namespace = "http://normetra.com/schemas/2011/12/Application.xsd", IsNullable = false)]
    public class DiscoveryRegistrationSettings
    {
        public string Url { get; set; }

        [DefaultValue(true)]
        public bool Enabled { get; set; }

        [DefaultValue(typeof(ushort), "0")]
        public ushort RegistrationInterval { get; set; }

        [DefaultValue(false)]
        public bool DisableRegisterServer2 { get; set; }

        /// <summary>
        /// Initializes a new instance of the DiscoveryRegistrationSettings class.
        /// </summary>
        public DiscoveryRegistrationSettings()
        {
            this.Enabled = true;
            this.RegistrationInterval = 0;
            this.DisableRegisterServer2 = false;
        }
    }

    [GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://normetra.com/schemas/2011/12/Application.xsd")]
    [XmlRootAttribute(Namespace = "http://normetra.com/schemas/2011/12/Application.xsd", IsNullable = false)]
    public class RedundancyCapabilities
    {
        [DefaultValue(RedundancySupport.None)]
        public RedundancySupport RedundancySupport { get; set; }

        [XmlArrayItem("String", IsNullable = false)]
        public string[] AlternativeServerList { get; set; }

        /// <summary>
        /// Initializes a new instance of the RedundancyCapabilities class.
        /// </summary>
        public RedundancyCapabilities()
        {
            this.RedundancySupport = RedundancySupport.None;
        }
    }
    
    [GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://normetra.com/schemas/2011/12/Application.xsd")]
    [XmlRootAttribute(Namespace = "http://normetra.com/schemas/2011/12/Application.xsd", IsNullable = false)]
    public class PubSubSettings
    {
        public string ConfigurationFile { get; set; }
    }

    [GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://normetra.com/schemas/2011/12/Application.xsd")]
    [XmlRootAttribute(Namespace = "http://normetra.com/schemas/2011/12/Application.xsd", IsNullable = false)]
    public class EndpointSettings
    {
        [XmlElement("Endpoint")]
        public EndpointConfiguration[] Endpoint { get; set; }
    }

    [GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://normetra.com/schemas/2011/12/Application.xsd")]
    [XmlRootAttribute(Namespace = "http://normetra.com/schemas/2011/12/Application.xsd", IsNullable = false)]
    public class EndpointConfiguration
    {
        [XmlIgnore()]
        public NormeTra.UaBase.ICertificate Certificate;

        [XmlIgnore()]
        public NormeTra.UaBase.ICertificateStore TrustedStore;

        [XmlIgnore()]
        public NormeTra.UaBase.ICertificateStore IssuerStore;

        [XmlIgnore()]
        public NormeTra.UaBase.ICertificateValidator CertificateValidator;

        public string NetworkInterface { get; set; }

        [DefaultValue(InternetProtocolVersion.Any)]
        public InternetProtocolVersion InternetProtocolVersion { get; set; }

        [DefaultValue(false)]
        public bool DisableNoSecurity { get; set; }

        [DefaultValue(false)]
        public bool EnableSignOnly { get; set; }

        [DefaultValue(false)]
        public bool DisableSignAndEncrypt { get; set; }

        public string NoSecurityUserSecurityPolicy { get; set; }
        
        public string ApplicationCertificateStore { get; set; }

        public string ApplicationCertificateSubjectName { get; set; }

        public string ApplicationCertificateThumbprint { get; set; }

        public string TrustedCertificateStore { get; set; }
        
        public string IssuerCertificateStore { get; set; }

        [DefaultValue(false)]
        public bool DisableIncludeChains { get; set; }

        [DefaultValue(0U)]
        public uint MaxSecureChannelCount { get; set; }

        public CertificateConfiguration CertificateConfiguration { get; set; }

        [XmlArrayItem(IsNullable = false)]
        public OutgoingReverseConnectionConfiguration[] OutgoingReverseConnections { get; set; }
        
        [XmlAttribute()]
        public string EndpointUrl { get; set; }

        /// <summary>
        /// Initializes a new instance of the EndpointConfiguration class.
        /// </summary>
        public EndpointConfiguration()
        {
            this.InternetProtocolVersion = InternetProtocolVersion.Any;
            this.DisableNoSecurity = false;
            this.EnableSignOnly = false;
            this.DisableSignAndEncrypt = false;
            this.DisableIncludeChains = false;
            this.MaxSecureChannelCount = 0;
        }
    }

    [GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://normetra.com/schemas/2011/12/Application.xsd")]
    [XmlRootAttribute(Namespace = "http://normetra.com/schemas/2011/12/Application.xsd", IsNullable = false)]
    public class OutgoingReverseConnectionConfiguration
    {
        public string RemoteClientUrl { get; set; }

        [DefaultValue(10u)]
        public uint ConnectRetryInterval { get; set; }

        [DefaultValue(2u)]
        public uint ConnectCount { get; set; }

        /// <summary>
        /// Initializes a new instance of the OutgoingReverseConnectionConfiguration class.
        /// </summary>
        public OutgoingReverseConnectionConfiguration()
        {
            this.ConnectRetryInterval = 10;
            this.ConnectCount = 2;
        }
    }
    
    [GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://normetra.com/schemas/2011/12/Application.xsd")]
    [XmlRootAttribute(Namespace = "http://normetra.com/schemas/2011/12/Application.xsd", IsNullable = false)]
    public class ListOfOutgoingReverseConnectionConfiguration
    {
        [XmlElement("OutgoingReverseConnectionConfiguration")]
        public OutgoingReverseConnectionConfiguration[] OutgoingReverseConnectionConfiguration { get; set; }
    }
}

#pragma warning restore 1591
