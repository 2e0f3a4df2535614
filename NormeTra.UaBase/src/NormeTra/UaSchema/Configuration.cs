namespace NormeTra.UaSchema
{
    #region TransportSettings Class
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://normetra.com/schemas/2011/12/Application.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://normetra.com/schemas/2011/12/Application.xsd", IsNullable=false)]
    public class TransportSettings {
        
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(typeof(uint), "65535")]
        public uint MaxBufferSize {
            get {
                return this.maxBufferSizeField;
            }
            set {
                this.maxBufferSizeField = value;
            }
        }
        
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(typeof(uint), "16777216")]
        public uint MaxStringLength {
            get {
                return this.maxStringLengthField;
            }
            set {
                this.maxStringLengthField = value;
            }
        }
        
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(typeof(uint), "16777216")]
        public uint MaxByteStringLength {
            get {
                return this.maxByteStringLengthField;
            }
            set {
                this.maxByteStringLengthField = value;
            }
        }
        
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(typeof(uint), "65535")]
        public uint MaxArrayLength {
            get {
                return this.maxArrayLengthField;
            }
            set {
                this.maxArrayLengthField = value;
            }
        }
        
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(typeof(uint), "16777216")]
        public uint MaxMessageSize {
            get {
                return this.maxMessageSizeField;
            }
            set {
                this.maxMessageSizeField = value;
            }
        }
        
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(typeof(uint), "120000")]
        public uint OperationTimeout {
            get {
                return this.operationTimeoutField;
            }
            set {
                this.operationTimeoutField = value;
            }
        }
        
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(typeof(uint), "120000")]
        public uint ChannelLifetime {
            get {
                return this.channelLifetimeField;
            }
            set {
                this.channelLifetimeField = value;
            }
        }
        
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(typeof(uint), "10000")]
        public uint InactiveChannelLifetime {
            get {
                return this.inactiveChannelLifetimeField;
            }
            set {
                this.inactiveChannelLifetimeField = value;
            }
        }
        
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(typeof(uint), "110")]
        public uint MaxChannelCount {
            get {
                return this.maxChannelCountField;
            }
            set {
                this.maxChannelCountField = value;
            }
        }
        
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(typeof(uint), "3600000")]
        public uint SecurityTokenLifetime {
            get {
                return this.securityTokenLifetimeField;
            }
            set {
                this.securityTokenLifetimeField = value;
            }
        }
        
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(typeof(uint), "100")]
        public uint MaxCallDepth {
            get {
                return this.maxCallDepthField;
            }
            set {
                this.maxCallDepthField = value;
            }
        }
        
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(typeof(uint), "256")]
        public uint MaxChunkCount {
            get {
                return this.maxChunkCountField;
            }
            set {
                this.maxChunkCountField = value;
            }
        }

        private uint maxBufferSizeField;
        private uint maxStringLengthField;
        private uint maxByteStringLengthField;
        private uint maxArrayLengthField;
        private uint maxMessageSizeField;
        private uint operationTimeoutField;
        private uint channelLifetimeField;
        private uint inactiveChannelLifetimeField;
        private uint maxChannelCountField;
        private uint securityTokenLifetimeField;
        private uint maxCallDepthField;
        private uint maxChunkCountField;

        /// <remarks/>
        public TransportSettings() {
            this.maxBufferSizeField = 65535;
            this.maxStringLengthField = 16777216;
            this.maxByteStringLengthField = 16777216;
            this.maxArrayLengthField = 65535;
            this.maxMessageSizeField = 16777216;
            this.operationTimeoutField = 120000;
            this.channelLifetimeField = 120000;
            this.inactiveChannelLifetimeField = 10000;
            this.maxChannelCountField = 110;
            this.securityTokenLifetimeField = 3600000;
            this.maxCallDepthField = 100;
            this.maxChunkCountField = 256;
        }
    }
    #endregion

    #region CertificateConfiguration Class
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://normetra.com/schemas/2011/12/Application.xsd")]
    public class CertificateConfiguration {
        
        /// <remarks/>
        public string KeyType {
            get {
                return this.keyTypeField;
            }
            set {
                this.keyTypeField = value;
            }
        }
        
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(typeof(ushort), "2048")]
        public ushort KeySize {
            get {
                return this.keySizeField;
            }
            set {
                this.keySizeField = value;
            }
        }
        
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(typeof(ushort), "256")]
        public ushort HashSize {
            get {
                return this.hashSizeField;
            }
            set {
                this.hashSizeField = value;
            }
        }

        private string keyTypeField;

        private ushort keySizeField;

        private ushort hashSizeField;

        /// <remarks/>
        public CertificateConfiguration() {
            this.keySizeField = 2048;
            this.hashSizeField = 256;
        }
    }
    #endregion

    #region LocalizedDescriptionText Class
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://normetra.com/schemas/2011/12/Application.xsd")]
    public class LocalizedDescriptionText {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Locale {
            get {
                return this.localeField;
            }
            set {
                this.localeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Text {
            get {
                return this.textField;
            }
            set {
                this.textField = value;
            }
        }

        private string localeField;

        private string textField;
    }
    #endregion

    #region SingleCertificateCheckSettings Class
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://normetra.com/schemas/2011/12/Application.xsd")]
    public class SingleCertificateCheckSettings {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute("")]
        public string Thumbprint {
            get {
                return this.thumbprintField;
            }
            set {
                this.thumbprintField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool DisableApplicationUriCheck {
            get {
                return this.disableApplicationUriCheckField;
            }
            set {
                this.disableApplicationUriCheckField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool DisableDomainCheck {
            get {
                return this.disableDomainCheckField;
            }
            set {
                this.disableDomainCheckField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool DisableCertificateTimeInvalid {
            get {
                return this.disableCertificateTimeInvalidField;
            }
            set {
                this.disableCertificateTimeInvalidField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool DisableCertificateIssuerTimeInvalid {
            get {
                return this.disableCertificateIssuerTimeInvalidField;
            }
            set {
                this.disableCertificateIssuerTimeInvalidField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool DisableCertificateRevocationUnknown {
            get {
                return this.disableCertificateRevocationUnknownField;
            }
            set {
                this.disableCertificateRevocationUnknownField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool DisableCertificateIssuerRevocationUnknown {
            get {
                return this.disableCertificateIssuerRevocationUnknownField;
            }
            set {
                this.disableCertificateIssuerRevocationUnknownField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool TreatSelfSignedCaFlagAsError {
            get {
                return this.treatSelfSignedCaFlagAsErrorField;
            }
            set {
                this.treatSelfSignedCaFlagAsErrorField = value;
            }
        }

        private string thumbprintField;

        private bool disableApplicationUriCheckField;

        private bool disableDomainCheckField;

        private bool disableCertificateTimeInvalidField;

        private bool disableCertificateIssuerTimeInvalidField;

        private bool disableCertificateRevocationUnknownField;

        private bool disableCertificateIssuerRevocationUnknownField;

        private bool treatSelfSignedCaFlagAsErrorField;

        /// <remarks/>
        public SingleCertificateCheckSettings() {
            this.thumbprintField = "";
            this.disableApplicationUriCheckField = false;
            this.disableDomainCheckField = false;
            this.disableCertificateTimeInvalidField = false;
            this.disableCertificateIssuerTimeInvalidField = false;
            this.disableCertificateRevocationUnknownField = false;
            this.disableCertificateIssuerRevocationUnknownField = false;
            this.treatSelfSignedCaFlagAsErrorField = false;
        }
    }
    #endregion

    #region IssuedTokenSettings Class
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://normetra.com/schemas/2011/12/Application.xsd")]
    public class IssuedTokenSettings {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string PolicyId {
            get {
                return this.policyIdField;
            }
            set {
                this.policyIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="anyURI")]
        public string TokenType {
            get {
                return this.tokenTypeField;
            }
            set {
                this.tokenTypeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string EndpointUrl {
            get {
                return this.endpointUrlField;
            }
            set {
                this.endpointUrlField = value;
            }
        }

        private string policyIdField;

        private string tokenTypeField;

        private string endpointUrlField;
    }
    #endregion

    #region OnlineTraceConfiguration Class
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://normetra.com/schemas/2011/12/Application.xsd")]
    public class OnlineTraceConfiguration {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool Enabled {
            get {
                return this.enabledField;
            }
            set {
                this.enabledField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(typeof(uint), "1000")]
        public uint MaxEntriesPerLogMinimum {
            get {
                return this.maxEntriesPerLogMinimumField;
            }
            set {
                this.maxEntriesPerLogMinimumField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(typeof(uint), "100000")]
        public uint MaxEntriesPerLogMaximum {
            get {
                return this.maxEntriesPerLogMaximumField;
            }
            set {
                this.maxEntriesPerLogMaximumField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(typeof(byte), "5")]
        public byte MaxLogFileBackupsMaximum {
            get {
                return this.maxLogFileBackupsMaximumField;
            }
            set {
                this.maxLogFileBackupsMaximumField = value;
            }
        }

        private bool enabledField;

        private uint maxEntriesPerLogMinimumField;

        private uint maxEntriesPerLogMaximumField;

        private byte maxLogFileBackupsMaximumField;

        /// <remarks/>
        public OnlineTraceConfiguration() {
            this.enabledField = false;
            this.maxEntriesPerLogMinimumField = 1000;
            this.maxEntriesPerLogMaximumField = 100000;
            this.maxLogFileBackupsMaximumField = 5;
        }
    }
    #endregion

    #region ModuleTraceSettings Class
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://normetra.com/schemas/2011/12/Application.xsd")]
    public class ModuleTraceSettings {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ModuleName {
            get {
                return this.moduleNameField;
            }
            set {
                this.moduleNameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(true)]
        public bool TraceEnabled {
            get {
                return this.traceEnabledField;
            }
            set {
                this.traceEnabledField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(NormeTra.UaSchema.TraceLevel.Default)]
        public TraceLevel TraceLevel {
            get {
                return this.traceLevelField;
            }
            set {
                this.traceLevelField = value;
            }
        }

        private string moduleNameField;

        private bool traceEnabledField;

        private TraceLevel traceLevelField;

        /// <remarks/>
        public ModuleTraceSettings() {
            this.traceEnabledField = true;
            this.traceLevelField = NormeTra.UaSchema.TraceLevel.Default;
        }
    }
    #endregion

    #region InstallationSettings Class
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://normetra.com/schemas/2011/12/Application.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://normetra.com/schemas/2011/12/Application.xsd", IsNullable=false)]
    public class InstallationSettings {
        
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool GenerateCertificateIfNone {
            get {
                return this.generateCertificateIfNoneField;
            }
            set {
                this.generateCertificateIfNoneField = value;
            }
        }
        
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(typeof(ushort), "0")]
        public ushort CertificateKeyLength {
            get {
                return this.certificateKeyLengthField;
            }
            set {
                this.certificateKeyLengthField = value;
            }
        }
        
        /// <remarks/>
        public string CertificateHashAlgorithm {
            get {
                return this.certificateHashAlgorithmField;
            }
            set {
                this.certificateHashAlgorithmField = value;
            }
        }
        
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(typeof(ushort), "120")]
        public ushort CertificateLifetimeInMonths {
            get {
                return this.certificateLifetimeInMonthsField;
            }
            set {
                this.certificateLifetimeInMonthsField = value;
            }
        }
        
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool DeleteCertificateOnUninstall {
            get {
                return this.deleteCertificateOnUninstallField;
            }
            set {
                this.deleteCertificateOnUninstallField = value;
            }
        }
        
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool ConfigureFirewall {
            get {
                return this.configureFirewallField;
            }
            set {
                this.configureFirewallField = value;
            }
        }
        
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool InstallAsService {
            get {
                return this.installAsServiceField;
            }
            set {
                this.installAsServiceField = value;
            }
        }
        
        /// <remarks/>
        public string ServiceName {
            get {
                return this.serviceNameField;
            }
            set {
                this.serviceNameField = value;
            }
        }
        
        /// <remarks/>
        public string ServiceDescription {
            get {
                return this.serviceDescriptionField;
            }
            set {
                this.serviceDescriptionField = value;
            }
        }
        
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(NormeTra.UaSchema.ServiceStartMode.Manual)]
        public ServiceStartMode ServiceStartMode {
            get {
                return this.serviceStartModeField;
            }
            set {
                this.serviceStartModeField = value;
            }
        }
        
        /// <remarks/>
        public string UsersGroup {
            get {
                return this.usersGroupField;
            }
            set {
                this.usersGroupField = value;
            }
        }
        
        /// <remarks/>
        public string AdministratorsGroup {
            get {
                return this.administratorsGroupField;
            }
            set {
                this.administratorsGroupField = value;
            }
        }
        
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool SetFilePermissions {
            get {
                return this.setFilePermissionsField;
            }
            set {
                this.setFilePermissionsField = value;
            }
        }
        
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool DisableLdsCertificateExchange {
            get {
                return this.disableLdsCertificateExchangeField;
            }
            set {
                this.disableLdsCertificateExchangeField = value;
            }
        }
        
        /// <remarks/>
        public string LdsTrustedCertificateStore {
            get {
                return this.ldsTrustedCertificateStoreField;
            }
            set {
                this.ldsTrustedCertificateStoreField = value;
            }
        }
        
        /// <remarks/>
        public string LdsApplicationCertificateFile {
            get {
                return this.ldsApplicationCertificateFileField;
            }
            set {
                this.ldsApplicationCertificateFileField = value;
            }
        }

        private bool generateCertificateIfNoneField;

        private ushort certificateKeyLengthField;

        private string certificateHashAlgorithmField;

        private ushort certificateLifetimeInMonthsField;

        private bool deleteCertificateOnUninstallField;

        private bool configureFirewallField;

        private bool installAsServiceField;

        private string serviceNameField;

        private string serviceDescriptionField;

        private ServiceStartMode serviceStartModeField;

        private string usersGroupField;

        private string administratorsGroupField;

        private bool setFilePermissionsField;

        private bool disableLdsCertificateExchangeField;

        private string ldsTrustedCertificateStoreField;

        private string ldsApplicationCertificateFileField;

        /// <remarks/>
        public InstallationSettings() {
            this.generateCertificateIfNoneField = false;
            this.certificateKeyLengthField = 0;
            this.certificateLifetimeInMonthsField = 120;
            this.deleteCertificateOnUninstallField = false;
            this.configureFirewallField = false;
            this.installAsServiceField = false;
            this.serviceStartModeField = NormeTra.UaSchema.ServiceStartMode.Manual;
            this.setFilePermissionsField = false;
            this.disableLdsCertificateExchangeField = false;
        }
    }
    #endregion

    #region CertificateStoreSettings Class
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://normetra.com/schemas/2011/12/Application.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://normetra.com/schemas/2011/12/Application.xsd", IsNullable=false)]
    public partial class CertificateStoreSettings {
        
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(typeof(uint), "100")]
        public uint MaxRejectedCertificatesCount {
            get {
                return this.maxRejectedCertificatesCountField;
            }
            set {
                this.maxRejectedCertificatesCountField = value;
            }
        }

        private uint maxRejectedCertificatesCountField;

        /// <remarks/>
        public CertificateStoreSettings() {
            this.maxRejectedCertificatesCountField = 100;
        }
    }
    #endregion

    #region TraceSettings Class
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://normetra.com/schemas/2011/12/Application.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://normetra.com/schemas/2011/12/Application.xsd", IsNullable=false)]
    public class TraceSettings {
        
        /// <remarks/>
        public string TraceFile {
            get {
                return this.traceFileField;
            }
            set {
                this.traceFileField = value;
            }
        }
        
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(typeof(uint), "100000")]
        public uint MaxEntriesPerLog {
            get {
                return this.maxEntriesPerLogField;
            }
            set {
                this.maxEntriesPerLogField = value;
            }
        }
        
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(typeof(byte), "5")]
        public byte MaxLogFileBackups {
            get {
                return this.maxLogFileBackupsField;
            }
            set {
                this.maxLogFileBackupsField = value;
            }
        }
        
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool FastTrace {
            get {
                return this.fastTraceField;
            }
            set {
                this.fastTraceField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public ModuleTraceSettings[] ModuleSettings {
            get {
                return this.moduleSettingsField;
            }
            set {
                this.moduleSettingsField = value;
            }
        }
        
        /// <remarks/>
        public OnlineTraceConfiguration OnlineConfiguration {
            get {
                return this.onlineConfigurationField;
            }
            set {
                this.onlineConfigurationField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool MasterTraceEnabled {
            get {
                return this.masterTraceEnabledField;
            }
            set {
                this.masterTraceEnabledField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(TraceLevel.Error)]
        public TraceLevel DefaultTraceLevel {
            get {
                return this.defaultTraceLevelField;
            }
            set {
                this.defaultTraceLevelField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool LocalTime {
            get {
                return this.localTimeField;
            }
            set {
                this.localTimeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute("HH:mm.sss")]
        public string TimestampFormat {
            get {
                return this.timestampFormatField;
            }
            set {
                this.timestampFormatField = value;
            }
        }

        private string traceFileField;

        private uint maxEntriesPerLogField;

        private byte maxLogFileBackupsField;

        private bool fastTraceField;

        private ModuleTraceSettings[] moduleSettingsField;

        private OnlineTraceConfiguration onlineConfigurationField;

        private bool masterTraceEnabledField;

        private TraceLevel defaultTraceLevelField;

        private bool localTimeField;

        private string timestampFormatField;

        /// <remarks/>
        public TraceSettings() {
            this.maxEntriesPerLogField = 100000;
            this.maxLogFileBackupsField = 5;
            this.fastTraceField = false;
            this.masterTraceEnabledField = false;
            this.defaultTraceLevelField = TraceLevel.Error;
            this.localTimeField = false;
            this.timestampFormatField = "HH:mm.sss";
        }
    }
    #endregion

    #region GdsSettings Class
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://normetra.com/schemas/2011/12/Application.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://normetra.com/schemas/2011/12/Application.xsd", IsNullable=false)]
    public class GdsSettings {
        
        /// <remarks/>
        public string GdsDiscoveryUrl {
            get {
                return this.gdsDiscoveryUrlField;
            }
            set {
                this.gdsDiscoveryUrlField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("String", IsNullable=false)]
        public string[] ServerDiscoveryUrls {
            get {
                return this.serverDiscoveryUrlsField;
            }
            set {
                this.serverDiscoveryUrlsField = value;
            }
        }
        
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(typeof(uint), "60000")]
        public uint RetryFrequency {
            get {
                return this.retryFrequencyField;
            }
            set {
                this.retryFrequencyField = value;
            }
        }
        
        /// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(typeof(long), "86400000")]
        public long DefaultUpdateFrequency {
            get {
                return this.defaultUpdateFrequencyField;
            }
            set {
                this.defaultUpdateFrequencyField = value;
            }
        }
        
        /// <remarks/>
        public bool IgnoreGdsDefinedUpdateFrequency {
            get {
                return this.ignoreGdsDefinedUpdateFrequencyField;
            }
            set {
                this.ignoreGdsDefinedUpdateFrequencyField = value;
            }
        }
        
        /// <remarks/>
        public bool IgnoreLastUpdateTime {
            get {
                return this.ignoreLastUpdateTimeField;
            }
            set {
                this.ignoreLastUpdateTimeField = value;
            }
        }

        private string gdsDiscoveryUrlField;

        private string[] serverDiscoveryUrlsField;

        private uint retryFrequencyField;

        private long defaultUpdateFrequencyField;

        private bool ignoreGdsDefinedUpdateFrequencyField;

        private bool ignoreLastUpdateTimeField;

        /// <remarks/>
        public GdsSettings() {
            this.retryFrequencyField = 60000;
            this.defaultUpdateFrequencyField = 86400000;
            this.ignoreGdsDefinedUpdateFrequencyField = false;
            this.ignoreLastUpdateTimeField = false;
        }
    }
    #endregion
}
