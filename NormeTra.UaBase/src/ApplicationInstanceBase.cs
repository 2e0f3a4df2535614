/*
 * Builds and holds the runtime state of one UA application, client or server: its configuration,
 * application certificate, certificate stores, validators and, for a server, the endpoint
 * descriptions it offers. Start sets up that state in order. It creates the default protocol and
 * security providers, loads settings from a file, app.config, an embedded resource or built-in
 * defaults, and then runs CheckConfiguration, which fills in names and URIs, opens stores, loads
 * or creates certificates and builds endpoints. Only after that come the licence check and the
 * server start. Most helpers read state set by this sequence, so ApplicationSettings and
 * SecurityProvider must exist before they are used. ChangeCertificate later swaps a certificate
 * into the same state, and validation errors are passed to the UntrustedCertificate event, whose
 * answer can add a certificate to the trusted store.
 */
namespace NormeTra.UaBase
{
    #region Using Directives
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Reflection;
    using System.Security.Cryptography.X509Certificates;
    using System.Threading;   
    using NormeTra.UaSchema;
    #endregion

    /// <summary>
    /// Holds one application's configuration and security state. The public constructor allows
    /// several instances, and Default offers one shared instance. Most members depend on
    /// ApplicationSettings, which is set by Start, LoadConfiguration or SetApplicationSettings.
    /// </summary>
    public class ApplicationInstanceBase
    {
        //################################################################################
        #region Ctor and default Instance

        private static readonly ApplicationInstanceBase s_Default = new ApplicationInstanceBase();

        public ApplicationInstanceBase()
        {
            // Runs on every construction, including the static Default, so creating extra
            // instances calls the licence manager's initialisation again.
            ApplicationLicenseManager.Initialize();
        }

        /// <summary>
        /// Always returns the one instance built by the static initialiser; it is never replaced.
        /// </summary>
        public static ApplicationInstanceBase Default
        {
            get { return s_Default; }
        }
        
        #endregion       

        //################################################################################
        #region Non-serial properties

        private List<StatusCode> m_endpointStatus;
        /// <summary>
        /// Guards m_endpointStatus. That list is allocated lazily by SetEndpointStatus and indexed
        /// in step with Endpoints, so both status methods read and write it only inside this lock.
        /// </summary>
        private readonly object m_lock = new object();

        /// <summary>
        /// CheckConfiguration copies the application name, URI and type from ApplicationSettings on
        /// every run, so values set here before Start are overwritten. ProductUri changes only when
        /// the client or server settings carry a non-empty one.
        /// </summary>
        public string ApplicationName { get; set; }
        public string ApplicationUri { get; set; }
        public ApplicationType ApplicationType { get; set; }
        public string ProductUri { get; set; }
        public string ProductVersion { get; set; }
        
        /// <summary>
        /// Start creates DefaultProtocolFactory and DefaultSecurityProvider only while these are
        /// null, so assigning them before Start replaces the defaults. SecurityProvider is the
        /// factory for every store, validator and crypto provider created below.
        /// </summary>
        public IProtocolFactory ProtocolFactory { get; set; }
        public ISecurityProvider SecurityProvider { get; set; }
        public IPubSubConnectionProvider PubSubConnectionProvider { get; set; }
        
        /// <summary>
        /// CheckConfiguration loads or creates this only while it is null, so a certificate
        /// assigned before Start is kept. ChangeCertificate replaces it at run time.
        /// </summary>
        public ICertificate ApplicationCertificate { get; set; }
        
        /// <summary>
        /// Each CheckConfiguration run disposes these stores and creates them again from the
        /// settings, so instances set by a caller do not survive Start. Endpoints without their own
        /// store paths share these exact instances.
        /// </summary>
        public ICertificateStore TrustedStore { get; set; }
        public ICertificateStore IssuerStore { get; set; }
        public ICertificateStore RejectedStore { get; set; }
        /// <summary>
        /// Application-wide validator. It is created lazily by ValidateCertificate, or in
        /// CheckConfiguration when both trusted and issuer stores exist. Endpoint configurations
        /// without their own stores receive this same reference.
        /// </summary>
        public ICertificateValidator CertificateValidator { get; set; }
        
        /// <summary>
        /// CheckConfiguration falls back to the global encodeable factory when this is unset, and
        /// rebuilds DefaultEndpointConfiguration on every run from defaults plus any transport
        /// settings. GetServerMessageContext combines the two.
        /// </summary>
        public EncodeableFactory KnownTypeFactory { get; set; }
        public EndpointConfiguration DefaultEndpointConfiguration { get; set; }
        public ApplicationThreadPool ThreadPool { get; set; }
        /// <summary>
        /// Replaced with a new list by each CreateCertificateGroups call. The default application
        /// group is always the first entry.
        /// </summary>
        public IList<CertificateGroup> CertificateGroups { get; private set; }        
        
        private ReverseConnectManager m_reverseConnect;
        /// <summary>
        /// The first read creates a manager and starts it with this instance. Later reads return
        /// the stored object without starting it again, including one assigned through the private
        /// setter.
        /// </summary>
        public ReverseConnectManager ReverseConnectManager {
            get
            {
                if (m_reverseConnect == null)
                {
                    m_reverseConnect = new ReverseConnectManager();
                    m_reverseConnect.Start(this);
                }

                return m_reverseConnect;
            }
            private set
            {
                m_reverseConnect = value;
            }
        }
        
        /// <summary>
        /// Started by Start only after IsStarted is set, and only when a GdsSettings extension is
        /// present in the configuration.
        /// </summary>
        public IGlobalDiscoveryService GdsHandler { get; set; }

        /// <summary>
        /// Returns the validator of the first endpoint whose configuration URL matches, or the
        /// application-wide validator when none matches.
        /// </summary>
        public ICertificateValidator FindCertificateValidator(string endpointUrl)
        {
            // Endpoints is null until server endpoints are built, and descriptions whose UserData
            // is not an endpoint configuration are skipped. Clients and unconfigured URLs
            // therefore get the shared validator.
            if (Endpoints != null)
            {
                foreach (EndpointDescription endpoint in Endpoints)
                {
                    UaSchema.EndpointConfiguration configuration = endpoint.UserData as UaSchema.EndpointConfiguration;

                    if (configuration != null)
                    {
                        // The comparison ignores case. Sign and SignAndEncrypt descriptions of one
                        // URL share one configuration object, so the first match already gives the
                        // validator for all of them.
                        if (String.Compare(configuration.EndpointUrl, endpointUrl, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            return configuration.CertificateValidator;
                        }
                    }
                }
            }

            // May be null if no validator has been created yet.
            return CertificateValidator;
        }

        /// <summary>
        /// Sets the validator for one endpoint URL, or the application-wide validator when the URL
        /// is null or empty. A null validator is rejected before anything changes.
        /// </summary>
        public void UpdateCertificateValidator(string endpointUrl, ICertificateValidator validator)
        {
            if (validator == null)
            {
                throw new ArgumentNullException("validator");
            }

            // Only the property is replaced. Endpoint configurations that were earlier given the
            // previous shared validator keep their own reference to it.
            if (String.IsNullOrEmpty(endpointUrl))
            {
                CertificateValidator = validator;
                return;
            }

            if (Endpoints != null)
            {
                foreach (EndpointDescription description in Endpoints)
                {
                    UaSchema.EndpointConfiguration configuration = description.UserData as UaSchema.EndpointConfiguration;

                    if (configuration != null)
                    {
                        // Case-insensitive like FindCertificateValidator. Only the first matching
                        // configuration is changed, and it is the object shared by all
                        // descriptions of that URL.
                        if (String.Compare(configuration.EndpointUrl, endpointUrl, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            configuration.CertificateValidator = validator;
                            return;
                        }
                    }
                }
            }

            // Also thrown when Endpoints is null, for example on a client, or when no description
            // carries a configuration for the URL.
            throw new ArgumentException("No validator has been configured for the specified endpoint.", "endpointUrl");
        }
        
        /// <summary>
        /// Called by Start only when ProtocolFactory is null. Overrides can install a different
        /// factory, and the trace calls bracket the work even if construction throws.
        /// </summary>
        protected virtual void CreateDefaultProtocolFactory()
        {
            if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceStackModuleInfo>.ProgramFlow("=> ApplicationInstanceBase.ProtocolFactory");
            }

            try
            {
                ProtocolFactory = new DefaultProtocolFactory();                
            }
            finally
            {
                if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceStackModuleInfo>.ProgramFlow("<= ApplicationInstanceBase.ProtocolFactory");
                }
            }
        }

        /// <summary>
        /// Called by Start only when SecurityProvider is null, and before the configuration is
        /// loaded, because CheckConfiguration needs the provider to open stores and load
        /// certificates.
        /// </summary>
        protected virtual void CreateDefaultSecurityProvider()
        {
            if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceStackModuleInfo>.ProgramFlow("=> ApplicationInstanceBase.CreateSecurityProvider");
            }

            try
            {
                SecurityProvider = new DefaultSecurityProvider();                
            }
            finally
            {
                if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceStackModuleInfo>.ProgramFlow("<= ApplicationInstanceBase.CreateSecurityProvider");
                }
            }
        }

        /// <summary>
        /// Puts a renewed certificate into effect. It updates the application certificate if it is
        /// the one being replaced, updates the endpoint configurations that used the old
        /// certificate, rebuilds the certificate chain published in the affected endpoint
        /// descriptions, and finally recreates the certificate groups.
        /// </summary>
        public void ChangeCertificate(ICertificate oldCertificate, ICertificate newCertificate)
        {
            if (newCertificate == null)
            {
                throw new ArgumentNullException("newCertificate");
            }

            // The application certificate is replaced only when none is loaded yet or when the old
            // certificate's thumbprint equals the current one. For example, renewing an
            // endpoint-only certificate leaves the application certificate untouched. A null
            // oldCertificate with an application certificate already loaded skips this block.
            if (ApplicationCertificate == null || (oldCertificate != null && ApplicationCertificate.Thumbprint == oldCertificate.Thumbprint))
            {
                ApplicationSettings.ApplicationCertificate.SubjectName = newCertificate.SubjectName;
                ApplicationSettings.ApplicationCertificate.Thumbprint = newCertificate.Thumbprint;
                ApplicationCertificate = newCertificate;
                // In this branch CertificateValidator must already exist; the validator is told
                // about the new own certificate so its later checks use it.
                CertificateValidator.ChangeApplicationCertificate(newCertificate);            
                if (TraceBase<TraceStackModuleInfo>.IncludeInfo)
                {
                    TraceBase<TraceStackModuleInfo>.Info("New ApplicationInstanceCertificate (" + newCertificate.Thumbprint + ") assigned.");
                }
            }

            // Becomes true only when a persisted endpoint entry was matched and edited below, and
            // decides whether EndpointSettings is written back at the end.
            bool configurationDirty = false;
            EndpointSettings endpointSettings = ApplicationSettings.EndpointSettings;
            if (Endpoints != null)
            {
                List<EndpointDescription> changedEndpoints = new List<EndpointDescription>();
                List<UaSchema.EndpointConfiguration> configurationsToChange = new List<UaSchema.EndpointConfiguration>();

                foreach (EndpointDescription endpoint in Endpoints)
                {
                    UaSchema.EndpointConfiguration configuration = endpoint.UserData as UaSchema.EndpointConfiguration;

                    if (configuration == null)
                    {
                        // A description without an endpoint configuration publishes the
                        // application certificate. It is therefore always given the new
                        // certificate's chain, even when the application certificate was not
                        // replaced above.
                        changedEndpoints.Add(endpoint);
                        continue;
                    }

                    // the certificate is configured for the endpoint and changed               
                    if (configuration.Certificate != null && oldCertificate != null && configuration.Certificate.Thumbprint == oldCertificate.Thumbprint)
                    {
                        // Several descriptions share one configuration. For example, three enabled
                        // profiles on one URL give three descriptions but one configuration, so
                        // each configuration is collected once while every description is still
                        // queued.
                        if (!configurationsToChange.Contains(configuration))
                        {
                            configurationsToChange.Add(configuration);
                        }
                        changedEndpoints.Add(endpoint);
                    }
                }

                // Each collected configuration gets the new certificate, its endpoint validator
                // learns about it, and the subject and thumbprint used for later loading are
                // updated.
                foreach (UaSchema.EndpointConfiguration configuration in configurationsToChange)
                {
                    // set the new certificate in the configuration
                    configuration.Certificate = newCertificate;

                    if (configuration.CertificateValidator != null)
                    {
                        configuration.CertificateValidator.ChangeApplicationCertificate(newCertificate);
                    }
                    
                    configuration.ApplicationCertificateSubjectName = newCertificate.SubjectName;
                    configuration.ApplicationCertificateThumbprint = newCertificate.Thumbprint;

                    // find the endpoint in the collection that the settings will be aved to the configuration
                    foreach (UaSchema.EndpointConfiguration configuration2 in endpointSettings.Endpoint)
                    {
                        // Persisted entries are matched by exact, case-sensitive URL, unlike the
                        // case-insensitive lookup in FindCertificateValidator. Only the first
                        // match is updated.
                        if (configuration2.EndpointUrl == configuration.EndpointUrl)
                        {
                            configuration2.ApplicationCertificateSubjectName = newCertificate.SubjectName;
                            configuration2.ApplicationCertificateThumbprint = newCertificate.Thumbprint;
                            configurationDirty = true;
                            break;
                        }
                    }
                }

                if (changedEndpoints.Count > 0)
                {
                    // apply the new certificate
                    foreach (EndpointDescription endpoint in changedEndpoints)
                    {
                        UaSchema.EndpointConfiguration configuration = endpoint.UserData as UaSchema.EndpointConfiguration;                        
                                                
						// update the server certificate
                        List<byte[]> serverCertificateChain = new List<byte[]>();
                        // The new certificate's DER bytes always come first in the published
                        // chain.
                        serverCertificateChain.Add(newCertificate.GetRawData());

                        // Issuers are appended unless the endpoint configuration disables chains;
                        // descriptions without a configuration always include them.
                        if (configuration == null || configuration.DisableIncludeChains == false)
                        {
                            ICertificateValidator validator = CertificateValidator;

                            if (configuration != null && configuration.CertificateValidator != null)
                            {
                                // The endpoint's own validator is preferred because it reads the
                                // endpoint's issuer store. Otherwise the application validator
                                // supplies the issuers.
                                validator = configuration.CertificateValidator;
                            }

                            IList<ICertificate> issuers = validator.GetIssuers(newCertificate);

                            foreach (ICertificate issuer in issuers)
                            {
                                serverCertificateChain.Add(issuer.GetRawData());
                            }
                        }

                        // Replaces the whole published certificate field with the leaf followed by
                        // its issuers. For example, a leaf with one intermediate gives the two
                        // encodings joined in that order.
                        endpoint.ServerCertificate = SecurityUtils.Concat(serverCertificateChain.ToArray());

                        if (TraceBase<TraceStackModuleInfo>.IncludeInfo)
                        {
                            TraceBase<TraceStackModuleInfo>.Info($"New Certificate ({newCertificate.Thumbprint}) assigned to endpoint {endpoint.EndpointUrl}, {endpoint.SecurityPolicyUri}.");
                        }
                    }
                }
            }

            // save the settings that have been updated
            if (configurationDirty)
            {
                // Writes the edited endpoint settings back to ApplicationSettings only when at
                // least one persisted entry was changed.
                ApplicationSettings.EndpointSettings = endpointSettings;
            }

            // update cert groups
            CreateCertificateGroups();
        }

        /// <summary>
        /// Gets the the endpoints exposed by the application.
        /// </summary>
        public IList<EndpointDescription> Endpoints { get; set; }

        /// <summary>
        /// Whether the application instance has been started.
        /// </summary>
        public bool IsStarted { get; protected set; }

        /// <summary>
        /// Whether a certificate should be created if one cannot be found.
        /// </summary>
        public bool AutoCreateCertificate { get; set; }

        /// <summary>
        /// Whether to supress errors associated with the validation of the instance configuration.
        /// </summary>
        public bool SuppressErrorReporting { get; set; }

        /// <summary>
        /// Called when the server cannot find the certificate to use for an UA application instance.
        /// </summary>
        public event EventHandler<CreateCertificateEventArgs> CertificateNotFound;
        
        /// <summary>
        /// The path to the configuration file that the application instance uses to persist configuration information.
        /// </summary>
        public String ConfigurationFilePath { get; set; }

        /// <summary>
        /// The configuration that the application instance uses to persist configuration information.
        /// </summary>
        public IConfiguration ApplicationSettings { get; protected set; }        
        
        /// <summary>
        /// The name of the assembly that contains the application configuration xml file.
        /// </summary>
        public String EmbeddedConfigurationAssemblyName { get; set; }

        #endregion        

        //################################################################################
        #region Events
        
        /// <summary>
        /// Called when the certificate used by the application is invalid.
        /// </summary>
        public event UntrustedCertificateEventHandler UntrustedCertificate;                

        /// <summary>
        /// Called when the server completes any pending configuration changes.
        /// </summary>
        public event EventHandler ConfigurationChanged;

        /// <summary>
        /// called when the application settings are loaded
        /// </summary>
        public event EventHandler ApplicationSettingsLoaded;
                
        #endregion
        
        //################################################################################
        // additional attributes used to hold state during configuration

        protected bool ConfigurationDirty { get; set; }
        /// <summary>
        /// Set by Start after the configuration has been checked. From then on
        /// SetApplicationSettings throws. ConfigurationDirty is cleared at the start of Start and
        /// set when a certificate's store, subject or thumbprint is updated in the settings.
        /// </summary>
        protected bool ConfigurationLoaded { get; set; }

        #region X509Certificate2[] GetDefaultCertificateChain

        /// <summary>
        /// Returns the default certificate chain associated with the application instance.
        /// </summary>
        /// <returns>null if not configured to send the certificate chain.</returns>
        internal X509Certificate2[] GetDefaultCertificateChain()
        {
            // Returns null only when the client settings disable chains. Otherwise it returns the
            // issuers of the application certificate without the certificate itself, or an empty
            // array when no application certificate is loaded.
            ClientSettings clientSettings = ApplicationSettings.ClientSettings;

            if (clientSettings != null && clientSettings.DisableIncludeChains)
            {
                return null;
            }

            List<X509Certificate2> certificateChain = new List<X509Certificate2>();

            if (ApplicationCertificate != null)
            {
                // CertificateValidator must exist whenever an application certificate is loaded. A
                // null issuer list is treated like an empty one.
                IList<ICertificate> certificates = CertificateValidator.GetIssuers(ApplicationCertificate);

                if (certificates != null)
                {
                    foreach (ICertificate certificate in certificates)
                    {
                        certificateChain.Add(certificate.InternalCertificate);
                    }
                }
            }

            return certificateChain.ToArray();
        }
        
        #endregion

        #region GetServerMessageContext()

        /// <summary>
        /// Builds a new context on each call from the current default endpoint configuration and
        /// type factory, and adds ApplicationUri to both the namespace and the server URI tables.
        /// It should be called after CheckConfiguration has set those values.
        /// </summary>
        public MessageContext GetServerMessageContext()
        {
            return new MessageContext(DefaultEndpointConfiguration)
            {
                Factory = KnownTypeFactory,
                NamespaceUris = { ApplicationUri },
                ServerUris = { ApplicationUri }
            };
        }

        #endregion
        
        #region Endpoint Status Methods
        /// <summary>
        /// The the status associated with endpoint.
        /// </summary>
        /// <param name="endpoint">The endpoint.</param>
        /// <returns>The rejection reason associated with the endpoint.</returns>
        public StatusCode GetEndpointStatus(EndpointDescription endpoint)
        {
            // Looks up the stored status by the endpoint's position in Endpoints.
            lock (m_lock)
            {
                if (m_endpointStatus != null)
                {
                    // The status list was sized from Endpoints.Count at the first
                    // SetEndpointStatus call. Positions therefore match only while Endpoints keeps
                    // that length and order.
                    for (int ii = 0; ii < Endpoints.Count; ii++)
                    {
                        if (Object.ReferenceEquals(endpoint, Endpoints[ii]))
                        {
                            // The match is by reference, so a copy of the description with equal
                            // values is not found.
                            return m_endpointStatus[ii];
                        }
                    }
                }
            }

            // BadNoData covers two cases: no status has ever been set, and the endpoint is not
            // found in Endpoints.
            return StatusCodes.BadNoData;
        }

        /// <summary>
        /// Sets the rejection reason associated with the endpoint.
        /// </summary>
        /// <param name="endpoint">The endpoint.</param>
        /// <param name="status">The status of the secure channel when the client connected.</param>
        public void SetEndpointStatus(EndpointDescription endpoint, StatusCode status)
        {
            lock (m_lock)
            {
                // allocate space to hold the status code for the endpoints.
                if (m_endpointStatus == null)
                {
                    // Allocated once, with one Uncertain entry per endpoint. For example, with
                    // four endpoints, setting the third gives Uncertain, Uncertain, the given
                    // status, Uncertain.
                    m_endpointStatus = new List<StatusCode>(Endpoints.Count);

                    for (int ii = 0; ii < Endpoints.Count; ii++)
                    {
                        m_endpointStatus.Add(StatusCodes.Uncertain);
                    }
                }

                // set the status code.
                for (int ii = 0; ii < Endpoints.Count; ii++)
                {
                    // Matches by reference. An endpoint that is not in Endpoints leaves every
                    // entry unchanged and raises no error.
                    if (Object.ReferenceEquals(endpoint, Endpoints[ii]))
                    {
                        m_endpointStatus[ii] = status;
                        break;
                    }
                }
            }
        }
        #endregion        

        #region SetApplicationSettings

        /// <summary>
        /// Updates the object with updated configuration settings.
        /// </summary>
        /// <remarks>
        /// This method is called automatically by LoadXXX() if the configuration is loaded 
        /// from an external source. Applications will only need to call this method
        /// if it has loaded configuration information manually.
        /// </remarks>
        /// <exception cref="ServiceResultException">Thrown if any error occurs while processing the configuration file.</exception>
        public virtual void SetApplicationSettings(IConfiguration settings)
        {
            // Settings can only be replaced before Start has finished checking the configuration,
            // because endpoints, stores and certificates are derived from them.
            if (ConfigurationLoaded)
            {
                throw new InvalidOperationException("This method cannot be called after Start() has been called.");
            }

            ApplicationSettings = settings;
            // Trace settings take effect as soon as new settings are installed, before any
            // validation.
            ApplyTraceSettings();
        }       

        //################################################################################
        #region IConfiguration functions

        /// <summary>
        /// Returns the IssuedTokenProvider configuration extension
        /// </summary>
        public T GetConfigurationExtension<T>(bool silent, System.Xml.XmlQualifiedName elementName = null) where T : class, new()
        {
            // Delegates to the loaded configuration, so ApplicationSettings must be set first.
            // Extensions are found by type, optionally narrowed by element name, and silent is
            // passed on unchanged.
            return ApplicationSettings.Get<T>(silent, elementName);
        }

        /// <summary>
        /// Updates the configuration extension.
        /// </summary>
        public void SetConfigurationExtension<T>(T extension) where T : class
        {
            // Stores the extension in the loaded configuration; whether it is written to disk
            // depends on a later SaveConfiguration.
            ApplicationSettings.Set<T>(extension);
        }

        #endregion
        #endregion

        #region Public Methods (Validation)

        /// <summary>
        /// Validates without an application URI or endpoint URL. AddCertificateToTrustList calls
        /// this virtual overload, so an override also changes how certificates are admitted to the
        /// trust list.
        /// </summary>
        public virtual void ValidateCertificate(ICertificate certificate)
        {
            ValidateCertificate(certificate, null, null);
        }

        /// <summary>
        /// Validates the certificate and applicationUri.
        /// </summary>
        /// <param name="certificate">The certificate.</param>
        /// <param name="applicationUri">The application URI.</param>
        /// <param name="endpointUrl">The URL of the endpoint certificate must be validated for or empty.</param>
        /// <remarks>
        /// Throws an exception if the validation fails.
        /// </remarks>
        public void ValidateCertificate(ICertificate certificate, string applicationUri, string endpointUrl)
        {
            // Creates the validator on first use, which needs ApplicationSettings and
            // SecurityProvider to be set.
            if (CertificateValidator == null)
            {
                InitializeCertificateValidator();
            }

            // The application-wide validator is used, not an endpoint validator. Failures surface
            // as exceptions from Validate.
            CertificateValidator.Validate(certificate, applicationUri, endpointUrl);
        }
        #endregion        
       
        #region SecurityValidation

        /// <summary>
        /// Creates the application-wide validator from the current certificate, the three stores
        /// and the certificate check settings, and routes its validation errors to
        /// UntrustedCertificate.
        /// </summary>
        private void InitializeCertificateValidator()
        {
            if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceStackModuleInfo>.ProgramFlow("=> Application.InitializeCertificateValidator");
            }

            try
            {
                // Checked again here so that a validator created by a caller, or by an earlier
                // call, is never replaced.
                if (CertificateValidator == null)
                {
                    CertificateCheckSettings settings = ApplicationSettings.CertificateCheckSettings;

                    if (settings != null)
                    {
                        // The per-certificate settings are indexed before they are handed to the
                        // validator that reads them.
                        settings.BuildIndex();
                    }

                    // The stores are passed as they are at this moment. If they are null, for
                    // example before CheckConfiguration has opened them, the validator is built
                    // with no trust list.
                    CertificateValidatorSettings validatorSettings = new CertificateValidatorSettings
                    {
                        ApplicationCertificate = ApplicationCertificate,
                        TrustedStore = TrustedStore,
                        IssuersStore = IssuerStore,
                        RejectedStore = RejectedStore,
                        DefaultCheckSettings = settings != null ? settings.Default : null,
                        PerCertificateCheckSettings = settings != null ? settings.PerCertificateSettings : null,
                        CacheAfterValidation = true
                    };
                    CertificateValidator = SecurityProvider.CreateCertificateValidator(validatorSettings);

                    // Subscribed only for a newly created validator, so the handler is attached to
                    // it exactly once.
                    CertificateValidator.ValidationError += CertificateValidator_ValidationError;
                }
            }
            finally
            {
                if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceStackModuleInfo>.ProgramFlow("<= Application.InitializeCertificateValidator");
                }
            }
        }

        /// <summary>
        /// Validates the certificate and, if the only objection is that it is untrusted, adds it to
        /// the trusted store.
        /// </summary>
        public virtual void AddCertificateToTrustList(ICertificate certificate)
        {
            try
            {
                ValidateCertificate(certificate);
            }
            catch (StatusException e)
            {
                // An untrusted result is expected for a certificate that is not yet on the list,
                // so only other status codes stop the addition. Exceptions that are not status
                // exceptions pass straight through.
                if (e.StatusCode != StatusCodes.BadCertificateUntrusted)
                {
                    throw;
                }
            }

            // Without a trusted store there is nowhere to add the certificate, so the call fails
            // as a configuration error.
            if (TrustedStore == null)
            {
                throw new StatusException(
                    StatusCodes.BadConfigurationError,
                    "The application does not have a trust list defined.");
            }

            TrustedStore.Add(certificate, true, false, null);
        }
        #endregion

        #region Start() Methods

        /// <summary>
        /// Prepares the application instance and starts the server.
        /// </summary>
        /// <exception cref="ServiceResultException">Thrown if the applications configuration is incomplete or invalid.</exception>
        /// <exception cref="CertificateException">Thrown if the configured certificate cannot be verified.</exception>
        public void Start()
        {
            // Starts without a server, so only the configuration, certificates and client-side
            // state are prepared.
            Start(null, null, null);
        }

        /// <summary>
        /// Prepares the application instance and starts the server.
        /// </summary>
        /// <param name="callback">The callback.</param>
        /// <param name="userData">User data to pass to the <paramref name="callback"/>.</param>
        /// <exception cref="ServiceResultException">Thrown if the applications configuration is incomplete or invalid.</exception>
        /// <exception cref="CertificateException">Thrown if the configured certificate cannot be verified.</exception>
        public void Start(WaitCallback callback, object userData)
        {
            // Starts without a server and calls back with userData once startup has finished.
            Start(null, callback, userData);
        }

        /// <summary>
        /// Initializes the host to prepare for startup.
        /// </summary>
        /// <param name="server">The server to start.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="userData">User data to pass to the <paramref name="callback"/>.</param>
        /// <param name="silent">If true the configuration changes are not written back to the config file.</param>
        /// <exception cref="ServiceResultException">Thrown if the applications configuration is incomplete or invalid.</exception>
        /// <exception cref="CertificateException">Thrown if the configured certificate cannot be verified.</exception>
        public virtual void Start(
            ServerBase server,
            WaitCallback callback,
            object      userData,
            bool        silent = false)
        {
            // Everything inside the try runs in a fixed order. Each step relies on state left by
            // the earlier ones, and an exception at any step ends Start with IsStarted still
            // false.
            try
            {
                // initialize tick counting with a high precision timer.
                Utils.InitializeTickCounting();

                // Cleared so that only changes made during this run trigger ChangesCompleted.
                ConfigurationDirty = false;

                if (ProtocolFactory == null)
                {
                    // The providers are created before the configuration is loaded, because
                    // CheckConfiguration opens stores and certificates through SecurityProvider.
                    CreateDefaultProtocolFactory();
                }

                if (SecurityProvider == null)
                {
                    CreateDefaultSecurityProvider();
                }

                // load the application instance configuration with the profiles that the application will support.
                if (ApplicationSettings == null)
                {
                    // Loads only when no settings were supplied beforehand. Passing server != null
                    // picks the server or client form of the built-in default configuration.
                    LoadConfiguration(silent, server != null);
                }

                if (TraceBase<TraceStackModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceStackModuleInfo>.InterfaceCall("=> ApplicationInstanceBase.Start");
                }

                // Handlers see the loaded settings before they are checked and completed, so they
                // can still change them. An exception from a handler aborts Start.
                CallApplicationSettingsLoaded();

                // The next call, CheckConfiguration, resolves names and URIs, opens stores, gets
                // certificates and builds endpoints; with silent set, some configuration errors
                // are logged instead of thrown.
                if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceStackModuleInfo>.ProgramFlow("=> Calling CheckConfiguration");
                }


                // check for valid configuration.
                CheckConfiguration(silent);

                if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceStackModuleInfo>.ProgramFlow("<= Calling CheckConfiguration");
                }

                // check if non-persistent changes to the configuration should be saved.
                if (ConfigurationDirty)
                {         
                    if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
                    {
                        TraceBase<TraceStackModuleInfo>.ProgramFlow("=> Calling ChangesCompleted");
                    }

                    // Reached only when CheckConfiguration persisted a certificate's store,
                    // subject or thumbprint into the settings. It raises ConfigurationChanged so
                    // the host can save those changes.
                    ChangesCompleted();

                    if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
                    {
                        TraceBase<TraceStackModuleInfo>.ProgramFlow("<= Calling ChangesCompleted");
                    }
                }

                // The application is prepared
                ConfigurationLoaded = true;

                const string publicKey = "<LICENSE_PUBLIC_KEY>";
                
                // make sure the certificate is valid.
                ApplicationLicense license;

                // ConfigurationLoaded has just been set, so SetApplicationSettings now refuses.
                // The licence check gets whether a server is being started and the ProductUri
                // resolved by CheckConfiguration. Any result other than Good only calls the
                // ApplicationInDemoMode hook, and startup continues.
                if (LicenceManager.CheckLicense(publicKey, server != null, ProductUri, out license) != StatusCodes.Good)
                {
                    if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow) 
                    { 
                        TraceBase<TraceStackModuleInfo>.ProgramFlow("=> Calling ApplicationInDemoMode");
                    }

                    ApplicationInDemoMode(license);

                    if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
                    {
                        TraceBase<TraceStackModuleInfo>.ProgramFlow("<= Calling ApplicationInDemoMode");
                    }
                }

                // start the server
                if (server != null)
                {
                    // load the server or initialize the client.
                    server.Start(this);
                }

                // start GDS Handler if requested
                IsStarted = true;
                // IsStarted is set only after server.Start has returned, so a server that throws
                // leaves it false. The GDS handler starts after that, and a failure there is
                // rethrown out of Start.
                StartGdsHandlerIfConfigured();

                // notify caller application is started.
                if (callback != null)
                {
                    // The callback runs last, after the server and the GDS handler have started.
                    callback(userData);
                }
            }
            finally
            {
                if (TraceBase<TraceStackModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceStackModuleInfo>.InterfaceCall("<= ApplicationInstanceBase.Start");
                }
            }
        }

        protected void CallApplicationSettingsLoaded()
        {
            // The delegate is copied to a local first, so a handler that unsubscribes at the same
            // moment cannot cause a null call. A handler exception is logged and then rethrown to
            // Start.
            EventHandler callback = ApplicationSettingsLoaded;

            if (callback != null)
            {
                try
                {
                    if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
                    {
                        TraceBase<TraceStackModuleInfo>.ProgramFlow("CALL ApplicationSettingsLoaded {0}", callback.Method.Name);
                    }

                    callback(this, new EventArgs());
                }
                catch (Exception e)
                {
                    if (TraceBase<TraceStackModuleInfo>.IncludeError)
                    {
                        TraceBase<TraceStackModuleInfo>.Error(e, "Error on ApplicationSettingsLoaded");
                    }

                    throw;
                }
                finally
                {
                    if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
                    {
                        TraceBase<TraceStackModuleInfo>.ProgramFlow("DONE ApplicationSettingsLoaded");
                    }
                }
            }
        }

        /// <summary>
        /// Completes any pending configuration changes.
        /// </summary>
        protected virtual void ChangesCompleted()
        {
            // Raises ConfigurationChanged the same way ApplicationSettingsLoaded is raised: copied
            // delegate, error logged and rethrown. Overrides can save the configuration here
            // instead of relying on a handler.
            EventHandler callback = ConfigurationChanged;

            if (callback != null)
            {
                try
                {
                    if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
                    {
                        TraceBase<TraceStackModuleInfo>.ProgramFlow("CALL ConfigurationChanged {0}", callback.Method.Name);
                    }

                    callback(this, new EventArgs());
                }
                catch (Exception e)
                {
                    if (TraceBase<TraceStackModuleInfo>.IncludeError)
                    {
                        TraceBase<TraceStackModuleInfo>.Error(e, "Error on ConfigurationChanged");
                    }
                    throw;
                }
                finally
                {
                    if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
                    {
                        TraceBase<TraceStackModuleInfo>.ProgramFlow("DONE ConfigurationChanged");
                    }
                }
            }
        }

        /// <summary>
        /// Called by the start method if the application certificate cannot be verified.
        /// </summary>
        protected virtual void ApplicationInDemoMode(ApplicationLicense license)
        {
            // do nothing.
        }

        protected void StartGdsHandlerIfConfigured()
        {
            // Requires both a handler and a GdsSettings extension. The extension is looked up
            // silently, so a missing one simply skips the GDS start.
            if (GdsHandler != null && ApplicationSettings.Get<GdsSettings>(true) != null)
            {
                if (TraceBase<TraceStackModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceStackModuleInfo>.InterfaceCall("=> Calling GdsHandler.Start");
                }

                try
                {
                    // The settings are looked up a second time and passed to the handler. A
                    // failure is logged and rethrown to Start.
                    GdsHandler.Start(
                        ApplicationSettings.Get<GdsSettings>(true));
                }
                catch (Exception e)
                {
                    if (TraceBase<TraceStackModuleInfo>.IncludeError)
                    {
                        TraceBase<TraceStackModuleInfo>.Error(e, "Unexcepted error on GdsHandler.Start");
                    }

                    throw;
                }
                finally
                {
                    if (TraceBase<TraceStackModuleInfo>.IncludeInterfaceCall)
                    {
                        TraceBase<TraceStackModuleInfo>.InterfaceCall("<= Calling GdsHandler.Start");
                    }
                }
            }
        }
        #endregion

        //################################################################################
        #region Private Certificate validation functions

        private void CertificateValidator_ValidationError(object sender, CertificateValidationEventArgs e)
        {
            // Passes a validator's error to UntrustedCertificate and copies the handler's decision
            // back. Without a subscriber the event arguments are left as they came.
            UntrustedCertificateEventHandler callback = UntrustedCertificate;

            if (callback != null)
            {
                UntrustedCertificateEventArgs args = new UntrustedCertificateEventArgs(this, e);

                if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceStackModuleInfo>.ProgramFlow("CALL UntrustedCertificate");
                }

                // give client chance to handle rejection
                try
                {                    
                    // A handler exception is logged and rethrown into the validator that raised
                    // the error, so the decision fields are not copied back.
                    callback(this, args);
                }
                catch (Exception ex)
                {
                    if (TraceBase<TraceStackModuleInfo>.IncludeError)
                    {
                        TraceBase<TraceStackModuleInfo>.Error(ex, "Unexpected error raising UntrustedCertificate event");
                    }
                    throw;
                }
                                
                // The handler's answer is copied back whatever it is, so a handler that leaves
                // Accept false keeps the certificate rejected.
                e.Accept = args.Accept;
                e.AcceptAll = args.AcceptAll;

                if (args.Accept || args.AcceptAll)
                {
                    // A certificate is stored only for these two errors, when Persist is also
                    // requested. For example, an accepted certificate that failed for another
                    // reason is accepted this time but never added to a store.
                    if (e.Error == StatusCodes.BadSecurityChecksFailed || e.Error == StatusCodes.BadCertificateUntrusted)
                    {
                        if (args.Persist)
                        {
                            if (e.TrustedStore != null)
                            {
                                // Uses the stores carried by the event. Issuers are added only
                                // when the trusted certificate was added and an issuer store and
                                // issuer list are both present.
                                e.TrustedStore.Add(args.Certificate, true, false, null);

                                if (e.IssuerStore != null && args.Issuers != null)
                                {
                                    foreach (ICertificate issuer in args.Issuers)
                                    {
                                        e.IssuerStore.Add(issuer, true, false, null);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion

        //################################################################################
        #region Additional Configuration Verification

        private string GetDefaultApplicationName()
        {
            // Derives a name from the entry assembly's title. For example, a title of "Demo Server
            // ([FRAMEWORK])" becomes "DemoServer@localhost".
            string applicationName = null;

            // GetEntryAssembly can be null, for example when the process was not started from a
            // managed entry point; the fixed fallback name is used then.
            if (Assembly.GetEntryAssembly() != null)
            {
                foreach (object attribute in Assembly.GetEntryAssembly().GetCustomAttributes(true))
                {
                    AssemblyTitleAttribute assemblyTitle = attribute as AssemblyTitleAttribute;

                    if (assemblyTitle != null)
                    {
                        applicationName = assemblyTitle.Title;

                        //Remove the ([FRAMEWORK]) suffix as this will be appended later
                        applicationName = applicationName.Replace(" ([FRAMEWORK])", "");
                        // All spaces are removed so the name can later appear inside a URN.
                        applicationName = applicationName.Replace(" ", "");
                        break;
                    }
                }
            }

            if (String.IsNullOrEmpty(applicationName))
            {
                // Used when there is no title attribute or it is empty.
                applicationName = "InsertApplicationName";
            }
            
            // The "@localhost" suffix is replaced with the real host name in CheckConfiguration.
            applicationName += "@localhost";

            return applicationName;
        }

        private string GetDefaultProductName()
        {
            string productName = null;

            if (Assembly.GetEntryAssembly() != null)
            {
                foreach (object attribute in Assembly.GetEntryAssembly().GetCustomAttributes(true))
                {
                    AssemblyProductAttribute assemblyTitle = attribute as AssemblyProductAttribute;

                    if (assemblyTitle != null)
                    {
                        productName = assemblyTitle.Product;
                        break;
                    }
                }
            }

            if (String.IsNullOrEmpty(productName))
            {
                productName = GetDefaultApplicationName();
            }
            
            return productName;
        }

        /// <summary>
        /// Return the default OrganisationName.
        /// </summary>
        protected string GetDefaultOrganisationName()
        {
            // Uses the entry assembly's company attribute. A missing or empty value, or any
            // exception while reading attributes, gives the fixed fallback name.
            try
            {
                string company = null;

                if (Assembly.GetEntryAssembly() != null)
                {
                    foreach (object attribute in Assembly.GetEntryAssembly().GetCustomAttributes(true))
                    {
                        AssemblyCompanyAttribute assemblyCompany = attribute as AssemblyCompanyAttribute;

                        if (assemblyCompany != null)
                        {
                            company = assemblyCompany.Company;
                            break;
                        }
                    }
                }

                if (String.IsNullOrEmpty(company))
                {
                    company = "YourCompanyName";
                }

                return company;
            }
            catch (Exception)
            {
                return "YourCompanyName";
            }
        }

        /// <summary>
        /// Checks the specified configuration for errors.
        /// </summary>
        /// <returns>True if the configuration does not contained any errors that need to be persisted.</returns>
        protected virtual bool CheckConfiguration(bool silent)
        {
            // Completes and checks the loaded settings, then builds everything derived from them:
            // the application description, certificate stores, the application certificate, the
            // validator, server endpoints and certificate groups. The host name is read once and
            // reused for every substitution below.
            var hostName = Dns.GetHostName();

            if (String.IsNullOrEmpty(ApplicationSettings.ApplicationName))
            {
                // An empty name gets the assembly-derived default, which ends in "@localhost".
                ApplicationSettings.ApplicationName = GetDefaultApplicationName();
            }

            // replace localhost in the application name with the actual host name.
            if (ApplicationSettings.ApplicationName.EndsWith("@localhost"))
            {
                // Replaces every "localhost" in the name, without changing case. For example,
                // "MyApp@localhost" on host Plant01 becomes "MyApp@Plant01".
                ApplicationSettings.ApplicationName = ApplicationSettings.ApplicationName.Replace("localhost", hostName);
            }

            if (String.IsNullOrEmpty(ApplicationSettings.ProductName))
            {
                ApplicationSettings.ProductName = GetDefaultProductName();
            }

            if (String.IsNullOrEmpty(ApplicationSettings.ApplicationUri))
            {
                // For example, host Plant01 and name "MyApp@Plant01" give
                // "urn:plant01:MyApp@Plant01"; only the host part is lowercased.
                ApplicationSettings.ApplicationUri = "urn:" + hostName.ToLowerInvariant() + ":" + ApplicationSettings.ApplicationName;
                TraceBase<TraceStackModuleInfo>.Warning("Using auto-generated ApplicationUri: {0}", ApplicationSettings.ApplicationUri);
            }

            if (String.IsNullOrEmpty(ApplicationSettings.ExecutableFile))
            {
                // Fills the executable file name from the platform when the settings leave it
                // empty.
                ApplicationSettings.ExecutableFile = PlatformUtils.GetExecutableFileName();
            }

            // An ill-formed URI throws unless silent is set. In silent mode it is replaced with
            // the same generated URN as above.
            if (!Uri.IsWellFormedUriString(ApplicationSettings.ApplicationUri, UriKind.Absolute))
            {
                StatusCode error = new StatusCode(StatusCodes.BadConfigurationError, "Application URI is not a valid URI: {0}", ApplicationSettings.ApplicationUri);
                TraceBase<TraceStackModuleInfo>.Error(error);

                if (!silent)
                {
                    throw new StatusException(error);
                }

                ApplicationSettings.ApplicationUri = "urn:" + hostName.ToLowerInvariant() + ":" + ApplicationSettings.ApplicationName;
                TraceBase<TraceStackModuleInfo>.Warning("Using auto-generated ApplicationUri: {0}", ApplicationSettings.ApplicationUri);
            }

            // Only a URI with no host, or with localhost as its host, is rewritten. A tag URI
            // keeps its text, a URN has a leading localhost in its path replaced, and any other
            // scheme gets the lowercase host name as host.
            UriBuilder builder = new UriBuilder(ApplicationSettings.ApplicationUri);

            if (String.IsNullOrEmpty(builder.Host) || SecurityUtils.AreDomainsEqual("localhost", builder.Host))
            {
                if (builder.Scheme == "tag")
                {
                    // the host name in a tag URI is not changed
                }
                else if (builder.Scheme == "urn")
                {
                    if (builder.Path.StartsWith("localhost", StringComparison.OrdinalIgnoreCase))
                    {
                        var path = hostName.ToLowerInvariant();

                        // This will replace localhost in the URN with the machines hostname.
                        path += builder.Path.Substring("localhost".Length);

                        // For example, "urn:localhost:MyApp" on host Plant01 becomes
                        // "urn:plant01:MyApp"; only the leading "localhost" is swapped and the
                        // rest of the path is kept.
                        builder.Path = path;
                    }
                }
                else
                {
                    builder.Host = hostName.ToLowerInvariant();
                }

                // Written back for every hostless or localhost URI, including the tag case, where
                // the text itself is not changed.
                ApplicationSettings.ApplicationUri = builder.ToString();
            }

            // initialize application description.
            ApplicationName = ApplicationSettings.ApplicationName;
            // Copies the resolved values into the instance properties, which later code and the
            // endpoint descriptions read.
            ApplicationType = (ApplicationType)ApplicationSettings.ApplicationType;
            ApplicationUri = ApplicationSettings.ApplicationUri;

            // copy product uri from client settings.
            var clientSettings = ApplicationSettings.ClientSettings;

            if (clientSettings != null)
            {
                // A client ProductUri is taken even when it is not a well-formed URI; only a
                // warning is logged.
                if (!String.IsNullOrEmpty(clientSettings.ProductUri))
                {
                    if (!Uri.IsWellFormedUriString(clientSettings.ProductUri, UriKind.Absolute))
                    {
                        TraceBase<TraceStackModuleInfo>.Warning("ClientSettings.ProductUri is not a valid URI: " + clientSettings.ProductUri);
                    }

                    ProductUri = clientSettings.ProductUri;
                }
            }

            var serverSettings = ApplicationSettings.ServerSettings;

            // copy product uri from server settings to override client setting.            
            if (serverSettings != null && !String.IsNullOrEmpty(serverSettings.ProductUri))
            {
                // A server ProductUri wins over a client one. Both are accepted even if malformed,
                // with a warning.
                if (!Uri.IsWellFormedUriString(serverSettings.ProductUri, UriKind.Absolute))
                {
                    TraceBase<TraceStackModuleInfo>.Warning("ServerSettings.ProductUri is not a valid URI: " + serverSettings.ProductUri);
                }

                if (clientSettings != null && !String.IsNullOrEmpty(clientSettings.ProductUri))
                {
                    TraceBase<TraceStackModuleInfo>.Warning("Using ServerSettings.ProductUri to override ClientSettings.ProductUri.");
                }

                ProductUri = serverSettings.ProductUri;
            }

            // initialize description for discover and description operations
            ApplicationDescription application = null;

            // An application description is built only when base addresses exist. Otherwise
            // application stays null and no server endpoints are created.
            if (ApplicationSettings.BaseAddresses != null && ApplicationSettings.BaseAddresses.Count > 0)
            {
                // apply default security policies.
                if (ApplicationSettings.SecurityProfiles == null || ApplicationSettings.SecurityProfiles.Count == 0)
                {
                    // With no profiles configured, three enabled defaults are added and written
                    // into the settings: Aes128_Sha256_RsaOaep, Basic256Sha256 and None.
                    ApplicationSettings.SecurityProfiles = new ListOfSecurityProfiles();

                    ApplicationSettings.SecurityProfiles.Add(new SecurityProfile() { ProfileUri = "http://opcfoundation.org/UA/SecurityPolicy#Aes128_Sha256_RsaOaep", Enabled = true });
                    ApplicationSettings.SecurityProfiles.Add(new SecurityProfile() { ProfileUri = SecurityPolicies.Basic256Sha256,        Enabled = true });
                    ApplicationSettings.SecurityProfiles.Add(new SecurityProfile() { ProfileUri = SecurityPolicies.None,                  Enabled = true });
                }

                // build the list of discovery URLs
                List<string> discoveryUrls = new List<string>();

                // do not add base addresses if there are only clients in this application
                if (ApplicationType != ApplicationType.Client)
                {
                    // use configured addresses if no discovery URLs are provided.
                    foreach (string url in ApplicationSettings.BaseAddresses)
                    {
                        // Client applications get no discovery URLs. For other types, every base
                        // address must be absolute, and one bad entry throws even in silent mode.
                        if (!Uri.IsWellFormedUriString(url, UriKind.Absolute))
                        {
                            throw new StatusException(StatusCodes.BadConfigurationError, "Invalid URL in server configuration. " + url);
                        }

                        UriBuilder urlBuilder = new UriBuilder(url);

                        // replace the 'localhost' domain with the current host name.
                        if (SecurityUtils.AreDomainsEqual(urlBuilder.Host, "localhost"))
                        {
                            // The host name is inserted as returned by DNS, not lowercased as it
                            // is in the URN above.
                            urlBuilder.Host = hostName;
                        }

                        // add a discovery suffix to http addresses
                        if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
                        {
                            if (!url.EndsWith("/"))
                            {
                                urlBuilder.Path += "/";
                            }

                            // Only http addresses get a discovery path. For example, a base path
                            // "/UA" becomes "/UA/discovery"; opc.tcp addresses are kept as they
                            // are.
                            urlBuilder.Path += "discovery";
                        }
                        
                        discoveryUrls.Add(urlBuilder.ToString());
                    }
                }

                // build the application description.
                application = new ApplicationDescription();
                // The name is always published with the en-US locale.
                application.ApplicationName = new LocalizedText("en-US", ApplicationName);
                application.ApplicationType = ApplicationType;
                application.ApplicationUri = ApplicationUri;
                application.ProductUri = ProductUri;
                application.DiscoveryUrls = new StringCollection(discoveryUrls);
            }

            // initialize the trusted certificate list if it exists.
            if (TrustedStore != null)
            {
                // The old store is disposed before it is replaced, so a second run does not keep
                // the first run's handles. It stays null if the settings no longer name a store.
                TrustedStore.Dispose();
                TrustedStore = null;
            }

            if (ApplicationSettings.TrustedCertificateStore != null)
            {
                CertificateStoreSettings settings = new CertificateStoreSettings();
                settings.StorePath = ApplicationSettings.TrustedCertificateStore.StorePath;
                // The trust list is opened without private keys; it only needs public
                // certificates.
                settings.NoPrivateKeys = true;

                TrustedStore = SecurityProvider.CreateCertificateStore(settings);
            }

            // initialize the list of trusted issuers.
            if (IssuerStore != null)
            {
                IssuerStore.Dispose();
                IssuerStore = null;
            }

            if (ApplicationSettings.IssuerCertificateStore != null)
            {
                CertificateStoreSettings settings = new CertificateStoreSettings();
                settings.StorePath = ApplicationSettings.IssuerCertificateStore.StorePath;
                settings.NoPrivateKeys = true;

                IssuerStore = SecurityProvider.CreateCertificateStore(settings);
            }

            // initialize the list of rejected certificates.
            if (RejectedStore != null)
            {
                RejectedStore.Dispose();
                RejectedStore = null;
            }

            if (ApplicationSettings.RejectedCertificatesStore != null)
            {
                CertificateStoreSettings settings = new CertificateStoreSettings();
                settings.StorePath = ApplicationSettings.RejectedCertificatesStore.StorePath;
                settings.NoPrivateKeys = true;

                // The rejected store is capped by MaxRejectedCertificatesCount when certificate
                // store settings exist, and otherwise at 100.
                settings.MaxCertificates = ((ApplicationSettings.CertificateStoreSettings != null) ?
                    ApplicationSettings.CertificateStoreSettings.MaxRejectedCertificatesCount : 100);

                RejectedStore = SecurityProvider.CreateCertificateStore(settings);
            }

            // check that the application's certificate can be accessed.
            if (IsSecurityConfigured() && ApplicationCertificate == null && ApplicationSettings.ApplicationCertificate != null)
            {
                // The certificate is loaded only when security is configured, none is loaded yet,
                // and the settings name one. A certificate assigned before Start is therefore
                // kept.
                if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow) 
                {
                    TraceBase<TraceStackModuleInfo>.ProgramFlow("=> Application.GetApplicationCertificate");
                }
                
                try
                {
                    bool updateConfiguration;
                    // Passes the application identifier and no endpoint. The result may be null
                    // when nothing is found and nothing can be created.
                    ApplicationCertificate = GetCertificate(hostName, ApplicationSettings.ApplicationCertificate, null, silent, out updateConfiguration);

                    if ((ApplicationCertificate != null) && (updateConfiguration))
                    {
                        ApplicationSettings.ApplicationCertificate.StorePath = ApplicationCertificate.StorePath;
                        ApplicationSettings.ApplicationCertificate.SubjectName = ApplicationCertificate.SubjectName;
                        ApplicationSettings.ApplicationCertificate.Thumbprint = ApplicationCertificate.Thumbprint;
                        
                        // The certificate actually used differs from the stored identity, for
                        // example a newly created one, so its store, subject and thumbprint are
                        // written back and ChangesCompleted will run.
                        ConfigurationDirty = true;
                    }
                }
                finally
                {
                    if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
                    {
                        TraceBase<TraceStackModuleInfo>.ProgramFlow("<= Application.GetApplicationCertificate");
                    }
                }

            }

            // check that the certificate is from the same UA application.
            if (ApplicationCertificate != null)
            {
                // Runs before endpoints are built, so a URI taken over from the certificate
                // reaches every endpoint description through the shared application object.
                CheckCertificate(application, silent);
            }

            // initialize certificate validator.
            if (KnownTypeFactory == null)
            {
                KnownTypeFactory = EncodeableFactory.GlobalFactory;
            }

            // Rebuilt on every run: defaults first, then overlaid with the transport settings when
            // present.
            DefaultEndpointConfiguration = new EndpointConfiguration();
            DefaultEndpointConfiguration.SetDefaults();

            TransportSettings transportSettings = ApplicationSettings.TransportSettings;

            if (transportSettings != null)
            {
                DefaultEndpointConfiguration.Update(transportSettings);
            }

            // The validator is created here only when both stores exist. Without them, secured
            // endpoints below fail because no validator is available.
            if (TrustedStore != null && IssuerStore != null && CertificateValidator == null)
            {
                InitializeCertificateValidator();
            }

            // initialize endpoint addresses.
            if (ApplicationSettings.BaseAddresses != null && ApplicationSettings.BaseAddresses.Count > 0)
            {
                // Endpoint descriptions are built from the description, the server settings and
                // silent.
                InitializeServerEndpoints(application, serverSettings, silent);
            }

            // create certificate groups
            CreateCertificateGroups();

            // check for any non-persistent change that need to be saved.
            return false;
        }

        /// <summary>
        /// Decides whether certificates are needed. A client needs both a trusted and an issuer
        /// store. Every other type qualifies with both stores, or with UserName login enabled in
        /// the server settings.
        /// </summary>
        private bool IsSecurityConfigured()
        {
            switch (ApplicationSettings.ApplicationType)
            {
                case UaSchema.ApplicationType.Client_1:
                {
                    if ((TrustedStore == null) || (IssuerStore == null))
                    {
                        return false;
                    }
                    break;
                }
                
                default:
                {
                    // For example, a server with no stores but EnableUserName set still counts as
                    // secured, so it tries to load a certificate for encrypting passwords. A
                    // missing UserIdentity counts as false.
                    if ((TrustedStore == null || IssuerStore == null) && !(ApplicationSettings.ServerSettings.UserIdentity?.EnableUserName ?? false))
                    {
                        return false;
                    }
                    break;
                }
            }

            return true;
        }

        /// <summary>
        /// Creates the certificate groups.
        /// </summary>
        public virtual void CreateCertificateGroups()
        {
            // Builds a new list with the default application group first, then one group per
            // persisted endpoint whose stores, certificate or algorithms differ from the default.
            List<CertificateGroup> list = new List<CertificateGroup>();

            CertificateGroup defaultGroup = CreateDefaultGroup();
            list.Add(defaultGroup);

            EndpointSettings endpoints = ApplicationSettings.EndpointSettings;

            if (endpoints != null)
            {
                foreach (UaSchema.EndpointConfiguration endpoint in endpoints.Endpoint)
                {
                    // Each group comes from the persisted endpoint settings, not from the loaded
                    // endpoint descriptions.
                    CertificateGroup group = CreateGroupFromEndpointSettings(endpoint);
                    
                    // only add the endpoint to the list if it is unique
                    if (group.TrustedStoreLocation == defaultGroup.TrustedStoreLocation && 
                        FilePathUtils.CompareAbsoluteDirectoryPath(group.CertificateTypes[0].StorePath, defaultGroup.CertificateTypes[0].StorePath) && 
                        SecurityUtils.CompareDistinguishedName(group.CertificateTypes[0].SubjectName, CertificateHelper.ReplaceLocalhostInSubjectName(Dns.GetHostName(), defaultGroup.CertificateTypes[0].SubjectName)))
                    {
                        // update the default certificate type
                        if (defaultGroup.CertificateTypes[0].PublicKeyAlgorithm == PublicKeyAlgorithm.None && defaultGroup.CertificateTypes[0].HashAlgorithm == HashAlgorithm.None)
                        {
                            defaultGroup.CertificateTypes[0].PublicKeyAlgorithm = group.CertificateTypes[0].PublicKeyAlgorithm;
                            defaultGroup.CertificateTypes[0].HashAlgorithm = group.CertificateTypes[0].HashAlgorithm;
                        }

                        // add endpoint only if an application certificate group exist with the equal configuration
                        if (defaultGroup.CertificateTypes[0].PublicKeyAlgorithm == group.CertificateTypes[0].PublicKeyAlgorithm &&
                            defaultGroup.CertificateTypes[0].HashAlgorithm == group.CertificateTypes[0].HashAlgorithm)
                        {
                            continue;
                        }
                    }

                    // Added when any of those values differs, including a different trusted store
                    // location.
                    list.Add(group);
                }
            }

            // Replaces the previous list in one assignment.
            CertificateGroups = list;
        }

        private CertificateGroup CreateDefaultGroup()
        {
            CertificateGroup group = new CertificateGroup();

            // The default group takes its store locations from the application settings, and stays
            // without them when the settings name none.
            group.Name = "DefaultApplicationGroup";

            if (ApplicationSettings.TrustedCertificateStore != null)
            {
                group.TrustedStoreLocation = ApplicationSettings.TrustedCertificateStore.StorePath;
            }

            if (ApplicationSettings.IssuerCertificateStore != null)
            {
                group.IssuersStoreLocation = ApplicationSettings.IssuerCertificateStore.StorePath;
            }

            // The default group always declares RSA 2048 with SHA-256, whatever certificate is
            // actually loaded.
            CertificateGroup.CertificateType certificateType = new CertificateGroup.CertificateType()
            {
                Id = ObjectTypeIds.RsaSha256ApplicationCertificateType,
                PublicKeyAlgorithm = PublicKeyAlgorithm.RSA2048,
                HashAlgorithm = HashAlgorithm.SHA256
            };

            if (ApplicationSettings.ApplicationCertificate != null)
            {
                certificateType.StorePath = ApplicationSettings.ApplicationCertificate.StorePath;
                certificateType.SubjectName = ApplicationSettings.ApplicationCertificate.SubjectName;

                if (ApplicationCertificate != null)
                {
                    // The thumbprint comes from the loaded certificate, not from the settings, so
                    // after ChangeCertificate the group reflects the new certificate.
                    certificateType.Thumbprint = ApplicationCertificate.Thumbprint;
                }
            }

            group.CertificateTypes = new CertificateGroup.CertificateType[] { certificateType };

            return group;
        }

        /// <summary>
        /// Describes one persisted endpoint as a certificate group named after its URL. Store
        /// locations and certificate identity fall back to the application's values where the
        /// endpoint leaves them empty, and the key and hash sizes choose the algorithms.
        /// </summary>
        private CertificateGroup CreateGroupFromEndpointSettings(UaSchema.EndpointConfiguration endpoint)
        {
            CertificateGroup group = new CertificateGroup();

            group.Name = endpoint.EndpointUrl;
            group.TrustedStoreLocation = endpoint.TrustedCertificateStore;
            group.IssuersStoreLocation = endpoint.IssuerCertificateStore;

            // Both locations fall back only when the endpoint has no trusted store path. In that
            // case a configured application issuer store replaces even an endpoint issuer path.
            if (String.IsNullOrEmpty(endpoint.TrustedCertificateStore))
            {
                if (ApplicationSettings.TrustedCertificateStore != null)
                {
                    group.TrustedStoreLocation = ApplicationSettings.TrustedCertificateStore.StorePath;
                }

                if (ApplicationSettings.IssuerCertificateStore != null)
                {
                    group.IssuersStoreLocation = ApplicationSettings.IssuerCertificateStore.StorePath;
                }
            }

            CertificateGroup.CertificateType certificateType = new CertificateGroup.CertificateType()
            {
                StorePath = endpoint.ApplicationCertificateStore,
                SubjectName = endpoint.ApplicationCertificateSubjectName,
                PublicKeyAlgorithm = PublicKeyAlgorithm.RSA2048,
                HashAlgorithm = HashAlgorithm.SHA256
            };

            // Without its own certificate store the endpoint uses the application certificate's
            // identity.
            if (String.IsNullOrEmpty(certificateType.StorePath))
            {
                UaSchema.CertificateIdentifier applicationCertificate = ApplicationSettings.ApplicationCertificate;
                if (applicationCertificate != null)
                {
                    certificateType.StorePath = applicationCertificate.StorePath;
                    certificateType.SubjectName = applicationCertificate.SubjectName;
                    certificateType.Thumbprint = applicationCertificate.Thumbprint;

                    using (ICertificateStore store = SecurityProvider.CreateCertificateStore(new CertificateStoreSettings { StorePath = certificateType.StorePath }))
                    {
                        // Opens the application store and looks for the endpoint's own subject and
                        // thumbprint there. If found, that certificate's thumbprint replaces the
                        // one copied from the application settings.
                        ICertificate cert = CertificateHelper.LoadCertificateByThumbprint(endpoint.ApplicationCertificateStore, endpoint.ApplicationCertificateSubjectName, endpoint.ApplicationCertificateThumbprint, endpoint.CertificateConfiguration, store);

                        if (cert != null)
                        {
                            certificateType.Thumbprint = cert.Thumbprint;
                        }
                    }
                }
            }

            if (endpoint.CertificateConfiguration != null)
            {
                // A hash size of 160, 256, 384 or 512 selects SHA-1, SHA-256, SHA-384 or SHA-512;
                // any other size falls back to SHA-256.
                switch (endpoint.CertificateConfiguration.HashSize)
                {
                    case 160: certificateType.HashAlgorithm = HashAlgorithm.SHA1; break;
                    case 256: certificateType.HashAlgorithm = HashAlgorithm.SHA256; break;
                    case 384: certificateType.HashAlgorithm = HashAlgorithm.SHA384; break;
                    case 512: certificateType.HashAlgorithm = HashAlgorithm.SHA512; break;
                    default: certificateType.HashAlgorithm = HashAlgorithm.SHA256; break;
                }

                // A key size of 1024, 2048, 3072 or 4096 selects the matching RSA size; any other
                // value falls back to RSA 2048. For example, HashSize 384 with KeySize 4096 gives
                // SHA-384 with RSA 4096.
                switch ((int)endpoint.CertificateConfiguration.KeySize)
                {
                    case 1024: certificateType.PublicKeyAlgorithm = PublicKeyAlgorithm.RSA1024; break;
                    case 2048: certificateType.PublicKeyAlgorithm = PublicKeyAlgorithm.RSA2048; break;
                    case 3072: certificateType.PublicKeyAlgorithm = PublicKeyAlgorithm.RSA3072; break;
                    case 4096: certificateType.PublicKeyAlgorithm = PublicKeyAlgorithm.RSA4096; break;
                    default: certificateType.PublicKeyAlgorithm = PublicKeyAlgorithm.RSA2048; break;
                }
            }

            // assign well known type ids
            if (certificateType.HashAlgorithm == HashAlgorithm.SHA1 || certificateType.PublicKeyAlgorithm == PublicKeyAlgorithm.RSA1024)
            {
                // SHA-1 or RSA 1024 gives the minimum certificate type; every other combination
                // gives the SHA-256 type. For example, SHA-256 with RSA 1024 is still the minimum
                // type.
                certificateType.Id = ObjectTypeIds.RsaMinApplicationCertificateType;
            }
            else
            {
                certificateType.Id = ObjectTypeIds.RsaSha256ApplicationCertificateType;
            }

            group.CertificateTypes = new CertificateGroup.CertificateType[] { certificateType };

            return group;
        }
        
        /// <summary>
        /// Check, if the Profile is allowed or if SecurityProvider is able to create it.
        /// </summary>
        /// <param name="settings"></param>
        /// <param name="profileUri"></param>
        private void CheckSecurityProfile(ServerSettings settings, string profileUri)
        {
            // Basic128Rsa15 and Basic256 are rejected unless server settings exist and allow
            // deprecated policies. Null settings therefore reject them too.
            if (settings == null || !settings.AllowDepreciatedPolicies)
            {
                if (
                    profileUri == SecurityPolicies.Basic128Rsa15 ||
                    profileUri == SecurityPolicies.Basic256
                )
                {
                    TraceBase<TraceStackModuleInfo>.Info("AllowDepreciatedPolicies is FALSE and the Server is configured to use a depreciated SecurityPolicy: " + profileUri + ".");
                    throw new StatusException(StatusCodes.BadConfigurationError, "AllowDepreciatedPolicies is FALSE and the Server is configured to use a depreciated SecurityPolicy: " + profileUri + ".");
                }
            }

            try
            {
                // Probes the profile by creating a crypto provider for it and disposing it at
                // once. Any exception is turned into a configuration error naming the profile.
                using (var cryptoProvider = SecurityProvider.CreateCryptoProvider(new CryptoProviderSettings
                {
                    SecurityProfileUri = profileUri
                }))
                {
                }
            }
            catch (Exception)
            {
                throw new StatusException(StatusCodes.BadConfigurationError, $"SecurityProfile {profileUri} not supported");
            }
        }

        /// <summary>
        /// Initialize the server endpoints.
        /// </summary>
        private void InitializeServerEndpoints(ApplicationDescription application, ServerSettings settings, bool silent)
        {
            // Builds the full endpoint list. It prepares user token policies, loads a certificate
            // and validator for each persisted endpoint, then creates descriptions for every base
            // address and enabled profile. The result replaces Endpoints in one assignment.
            if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceStackModuleInfo>.ProgramFlow("=> Application.InitializeServerEndpoints");
            }

            try
            {
                // build the user token list
                UserTokenPolicyCollection userTokenPolicies = new UserTokenPolicyCollection();

                // Token policies are built only from the server's UserIdentity settings, one per
                // enabled kind and one per issued-token entry, using the kind's name as the policy
                // id.
                if (settings != null && settings.UserIdentity != null)
                {
                    if (settings.UserIdentity.EnableAnonymous)
                    {
                        userTokenPolicies.Add(
                            new UserTokenPolicy()
                            {
                                PolicyId = UserTokenType.Anonymous.ToString(),
                                TokenType = UserTokenType.Anonymous
                            });
                    }

                    if (settings.UserIdentity.EnableUserName)
                    {
                        userTokenPolicies.Add(
                            new UserTokenPolicy()
                            {
                                PolicyId = UserTokenType.UserName.ToString(),
                                TokenType = UserTokenType.UserName
                            });
                    }

                    if (settings.UserIdentity.EnableCertificate)
                    {
                        userTokenPolicies.Add(
                            new UserTokenPolicy()
                            {
                                PolicyId = UserTokenType.Certificate.ToString(),
                                TokenType = UserTokenType.Certificate
                            });
                    }

                    if ((settings.UserIdentity.IssuedToken != null) && (settings.UserIdentity.IssuedToken.Length != 0))
                    {
                        foreach (IssuedTokenSettings issuedTokenSettings in settings.UserIdentity.IssuedToken)
                        {
                            userTokenPolicies.Add(
                                new UserTokenPolicy()
                                {
                                    PolicyId = issuedTokenSettings.PolicyId,
                                    TokenType = UserTokenType.IssuedToken,
                                    IssuedTokenType = issuedTokenSettings.TokenType,
                                    IssuerEndpointUrl = issuedTokenSettings.EndpointUrl
                                });
                        }
                    }
                }

                // add default.
                if (userTokenPolicies.Count == 0)
                {
                    // When nothing is enabled, or the settings are absent, anonymous access
                    // becomes the only policy.
                    userTokenPolicies.Add(new UserTokenPolicy { PolicyId = UserTokenType.Anonymous.ToString(), TokenType = UserTokenType.Anonymous });
                }

                // create lookup table.
                Dictionary<string, UaSchema.EndpointConfiguration> lookup = new Dictionary<string, UaSchema.EndpointConfiguration>();

                // load configuration for each endpoint.
                EndpointSettings endpointSettings = ApplicationSettings.EndpointSettings;

                if (endpointSettings?.Endpoint != null)
                {
                    CertificateCheckSettings certificateCheckSettings = ApplicationSettings.CertificateCheckSettings;

                    if (certificateCheckSettings != null)
                    {
                        // The per-certificate settings are indexed before endpoint validators are
                        // created from them below.
                        certificateCheckSettings.BuildIndex();
                    }

                    // Endpoint certificates and validators are set up only when security is
                    // configured. Otherwise every base address is served with the application
                    // certificate and the shared validator.
                    if (IsSecurityConfigured())
                    {
                        foreach (UaSchema.EndpointConfiguration endpoint in endpointSettings.Endpoint)
                        {
                            // set the local cert file and store.
                            bool hasCertificate = false;

                            // Every persisted endpoint must name one of the base addresses. An
                            // entry that does not is never given a certificate and fails the check
                            // after this block.
                            if (ApplicationSettings.BaseAddresses.Contains(endpoint.EndpointUrl))
                            {
                                // The stores are set before the validator is created, because
                                // AddEndpointCertificateValidator reads the endpoint's stores.
                                InitializeEndpointStores(endpoint);

                                // check if the same application certificate can be used
                                if (ApplicationCertificate != null && CertificateHelper.AreEqual(ApplicationCertificate, endpoint))
                                {
                                    // When the endpoint matches the application certificate, its
                                    // identity fields are copied from that certificate and the
                                    // loaded object is shared instead of loading it again.
                                    SetApplicationCertificateValues(endpoint);
                                    if (TraceBase<TraceStackModuleInfo>.IncludeInfo) { TraceBase<TraceStackModuleInfo>.Info("Copy ApplicationCertificate to Endpoint, Endpoint: " + endpoint.EndpointUrl); }
                                    endpoint.Certificate = ApplicationCertificate;
                                }
                                else
                                {
                                    // Missing store, subject or thumbprint values are taken from
                                    // the application settings first, so GetCertificate looks in
                                    // the expected place.
                                    SetMissingApplicationCertificateSettings(endpoint);

                                    if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
                                    {
                                        TraceBase<TraceStackModuleInfo>.ProgramFlow("=> Application.GetEndpointCertificate, Endpoint: " + endpoint.EndpointUrl);
                                    }

                                    try
                                    {
                                        bool updateConfiguration;
                                        // Passes the endpoint, so its URL is used as a domain if a
                                        // certificate has to be created.
                                        endpoint.Certificate = GetCertificate(Dns.GetHostName(), null, endpoint, silent, out updateConfiguration);
                                        
                                        if (endpoint.Certificate != null && updateConfiguration)
                                        {
                                            endpoint.ApplicationCertificateStore = endpoint.Certificate.StorePath;
                                            endpoint.ApplicationCertificateSubjectName = endpoint.Certificate.SubjectName;
                                            endpoint.ApplicationCertificateThumbprint = endpoint.Certificate.Thumbprint;

                                            // The endpoint entry now names the certificate that
                                            // was found or created, so the settings must be saved.
                                            ConfigurationDirty = true;
                                        }
                                    }
                                    finally
                                    {
                                        if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
                                        {
                                            TraceBase<TraceStackModuleInfo>.ProgramFlow("<= Application.GetEndpointCertificate");
                                        }
                                    }
                                }

                                // Called after the certificate is set, because an
                                // endpoint-specific validator is built around
                                // endpoint.Certificate.
                                AddEndpointCertificateValidator(certificateCheckSettings, endpoint);

                                // Later entries with the same URL replace earlier ones in the
                                // lookup.
                                lookup[endpoint.EndpointUrl] = endpoint;

                                if (endpoint.Certificate != null)
                                {
                                    hasCertificate = true;
                                }
                            }

                            // With security configured, every persisted endpoint must end with a
                            // certificate, otherwise Start fails.
                            if (!hasCertificate)
                            {
                                StatusCode error = new StatusCode(StatusCodes.BadConfigurationError, "This Server has security configured but no endpoint certificate could be loaded or created.");
                                TraceBase<TraceStackModuleInfo>.Error(error);
                                throw new StatusException(error);
                            }
                        }
                    }
                }

                // create descriptions for all the endpoints.
                List<EndpointDescription> endpoints = new List<EndpointDescription>();

                // create an endpoint for each configured base address.
                foreach (string endpointUrl in ApplicationSettings.BaseAddresses)
                {
                    // find endpoint configuration.
                    UaSchema.EndpointConfiguration endpointConfiguration = null;

                    // Base addresses without a persisted entry get a null configuration. Their
                    // descriptions use the application certificate and the shared validator.
                    lookup.TryGetValue(endpointUrl, out endpointConfiguration);

                    var securityProfiles = ApplicationSettings.SecurityProfiles;

                    foreach (SecurityProfile profile in securityProfiles)
                    {
                        if (!profile.Enabled)
                        {
                            continue;
                        }

                        // A secured profile needs the application certificate or the endpoint's
                        // own certificate; None needs neither.
                        bool serverHasCertificate = ApplicationCertificate != null || endpointConfiguration?.Certificate != null;
                        bool profileIsNotNone = !string.Equals(profile.ProfileUri, SecurityPolicies.None, StringComparison.Ordinal);
                        if (!serverHasCertificate && profileIsNotNone)
                        {
                            StatusCode error = new StatusCode(StatusCodes.BadConfigurationError, $"Cannot open endpoint with SecurityProfile {profile.ProfileUri} because no certificate is available.");
                            TraceBase<TraceStackModuleInfo>.Error(error);
                            throw new StatusException(error);
                        }

                        bool serverHasCertificateValidator = CertificateValidator != null;
                        // A secured profile also needs the shared validator to exist, which
                        // requires both the trusted and the issuer store.
                        if (profile.ProfileUri != SecurityPolicies.None && !serverHasCertificateValidator)
                        {
                            StatusCode error = new StatusCode(StatusCodes.BadConfigurationError, $"Cannot open endpoint with SecurityProfile {profile.ProfileUri} because no CertificateValidator is available.Please check Trusted and Issuer Store configuration");
                            TraceBase<TraceStackModuleInfo>.Error(error);
                            throw new StatusException(error);
                        }

                        // allow depreciated policies. Parameter ServerSettings=null means allow depreciated policies for clients
                        CheckSecurityProfile(settings, profile.ProfileUri);

                        // create Endpoint for security profiles that are not None
                        EndpointDescription description = null;
                        if (!string.Equals(profile.ProfileUri, SecurityPolicies.None, StringComparison.Ordinal))
                        {
                            // The endpoint's own certificate is checked when it has one, otherwise
                            // the application certificate, for whether it can carry this policy.
                            if (SecurityUtils.DoesCertificateSupportSecurityPolicy(endpointConfiguration != null && endpointConfiguration.Certificate != null ? endpointConfiguration.Certificate : ApplicationCertificate, profile.ProfileUri))
                            {
                                // always add SignAndEncrypt if signOnly flag is false
                                if (endpointConfiguration == null || !endpointConfiguration.DisableSignAndEncrypt)
                                {
                                    // The SignAndEncrypt description gets its own copies of the
                                    // token policies, with ids that name the profile and mode.
                                    UserTokenPolicyCollection userTokenPoliciesIncludingSecurityPolicy = CreateUserTokensWithCorrectPolicyIds(userTokenPolicies, profile, MessageSecurityMode.SignAndEncrypt);
                                    description = GetEndpointDescription(endpointUrl, endpointConfiguration, profile.ProfileUri, MessageSecurityMode.SignAndEncrypt, application);
                                    description.UserIdentityTokens = userTokenPoliciesIncludingSecurityPolicy;

                                    endpoints.Add(description);
                                    
                                    TraceBase<TraceStackModuleInfo>.Info("Added Endpoint (SignAndEncrypt): {0}", description);
                                }

                                // add optional SignOnly Endpoint
                                if (endpointConfiguration != null && endpointConfiguration.EnableSignOnly)
                                {
                                    // SignOnly descriptions are added only when the endpoint
                                    // configuration asks for them; a base address without
                                    // configuration never gets one.
                                    description = GetEndpointDescription(endpointUrl, endpointConfiguration, profile.ProfileUri, MessageSecurityMode.Sign, application);

                                    UserTokenPolicyCollection userTokenPoliciesIncludingSecurityPolicy = CreateUserTokensWithCorrectPolicyIds(userTokenPolicies, profile, MessageSecurityMode.Sign);
                                    description.UserIdentityTokens = userTokenPoliciesIncludingSecurityPolicy;
                                    description.UserData = endpointConfiguration;

                                    endpoints.Add(description);

                                    TraceBase<TraceStackModuleInfo>.Info("Added Endpoint (Sign): {0}", description);
                                }
                            }
                            else
                            {
                                // An unsuitable certificate only skips this profile with an error
                                // log. Start fails later only if no endpoint at all is left.
                                TraceBase<TraceStackModuleInfo>.Error("Cannot add SecurityProfile {0} to endpoint because the ApplicationInstanceBase certificate does not support this security profile", profile.ProfileUri);
                            }
                        }
                        // create NoSecurity endpoint if SecurityPolicy None is selected
                        else if (endpointConfiguration == null || !endpointConfiguration.DisableNoSecurity)
                        {
                            // add None endpoints
                            string userSecurityPolicyUri = SecurityPolicies.Basic256Sha256;
                            // A None endpoint's user tokens use Basic256Sha256 unless the
                            // configuration names another policy, which is checked like a profile
                            // first.
                            if (endpointConfiguration != null && !string.IsNullOrEmpty(endpointConfiguration.NoSecurityUserSecurityPolicy))
                            {
                                CheckSecurityProfile(settings, endpointConfiguration.NoSecurityUserSecurityPolicy);
                                userSecurityPolicyUri = endpointConfiguration.NoSecurityUserSecurityPolicy;
                            }

                            description = GetEndpointDescription(endpointUrl, endpointConfiguration, profile.ProfileUri, MessageSecurityMode.None, application);
                            description.UserIdentityTokens = new UserTokenPolicyCollection();

                            for(int i = 0; i < userTokenPolicies.Count; i++)
                            {
                                UserTokenPolicy clone = (UserTokenPolicy) userTokenPolicies[i].Clone();
                                // For example, "UserName" becomes "UserName - None - None" and
                                // gets the user security policy, while the anonymous token gets
                                // only the suffix.
                                clone.PolicyId += " - None - None";
                                if (userTokenPolicies[i].TokenType != UserTokenType.Anonymous)
                                {
                                    clone.SecurityPolicyUri = userSecurityPolicyUri;
                                }
                                description.UserIdentityTokens.Add(clone);
                            }
                            endpoints.Add(description);

                            TraceBase<TraceStackModuleInfo>.Info("Added Endpoint (None): {0}", description);
                        }
                    }
                }

                // Two base addresses with the three default profiles and a suitable certificate
                // give six endpoints. Zero fails Start, and otherwise the list replaces Endpoints.
                if (endpoints.Count == 0)
                {
                    throw new StatusException(StatusCodes.BadConfigurationError, "Server has no endpoints available given the current configuration.");
                }

                // assign endpoints.
                Endpoints = endpoints;
            }
            finally
            {
                if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceStackModuleInfo>.ProgramFlow("<= Application.InitializeServerEndpoints.");
                }
            }
        }

        /// <summary>
        /// Gives the endpoint its own validator when it names its own trusted or issuer store path.
        /// Otherwise it receives the shared application validator, which may be null.
        /// </summary>
        private void AddEndpointCertificateValidator(
            UaSchema.CertificateCheckSettings certificateCheckSettings,
            UaSchema.EndpointConfiguration    endpoint)
        {
            if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceStackModuleInfo>.ProgramFlow("=> Application.AddEndpointCertificateValidator. Endpoint: " + endpoint.EndpointUrl);
            }

            try
            {
                // check if an endpoint specific CV must be created
                if (!string.IsNullOrEmpty(endpoint.TrustedCertificateStore) ||
                    !string.IsNullOrEmpty(endpoint.IssuerCertificateStore))
                {
                    // The endpoint validator uses the endpoint's certificate and stores but shares
                    // the application's rejected store.
                    CertificateValidatorSettings validatorSettings = new CertificateValidatorSettings
                    {
                        ApplicationCertificate = endpoint.Certificate,
                        TrustedStore = endpoint.TrustedStore,
                        IssuersStore = endpoint.IssuerStore,
                        RejectedStore = RejectedStore,
                        DefaultCheckSettings = certificateCheckSettings != null ? certificateCheckSettings.Default : null,
                        PerCertificateCheckSettings = certificateCheckSettings != null ? certificateCheckSettings.PerCertificateSettings : null,
                        CacheAfterValidation = true
                    };
                    endpoint.CertificateValidator = SecurityProvider.CreateCertificateValidator(validatorSettings);

                    // Routed to the same handler as the shared validator, so UntrustedCertificate
                    // covers every endpoint.
                    endpoint.CertificateValidator.ValidationError += CertificateValidator_ValidationError;

                    return;
                }

                // use common validator if not
                endpoint.CertificateValidator = CertificateValidator;
            }
            finally
            {
                if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceStackModuleInfo>.ProgramFlow("<= Application.AddEndpointCertificateValidator.");
                }
            }
        }

        /// <summary>
        /// Opens the endpoint's own trusted and issuer stores when paths are given, otherwise
        /// shares the application stores. A store the provider cannot create fails with a
        /// configuration error.
        /// </summary>
        private void InitializeEndpointStores(UaSchema.EndpointConfiguration endpoint)
        {
            if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceStackModuleInfo>.ProgramFlow("=> Application.InitializeEndpointStores. Endpoint: " + endpoint.EndpointUrl);
            }

            try
            {
                var endpointTrustedStorePath = endpoint.TrustedCertificateStore;
                if (!String.IsNullOrEmpty(endpointTrustedStorePath))
                {
                    endpoint.TrustedStore = SecurityProvider.CreateCertificateStore(
                        new CertificateStoreSettings { StorePath = endpointTrustedStorePath, NoPrivateKeys = true });
                    if (endpoint.TrustedStore == null)
                    {
                        throw new StatusException(StatusCodes.BadConfigurationError);
                    }
                }
                else
                {
                    endpoint.TrustedStore = TrustedStore;
                }

                var endpointIssuerStorePath = endpoint.IssuerCertificateStore;
                if (!String.IsNullOrEmpty(endpointIssuerStorePath))
                {
                    endpoint.IssuerStore = SecurityProvider.CreateCertificateStore(
                        new CertificateStoreSettings { StorePath = endpointIssuerStorePath, NoPrivateKeys = true });
                    if (endpoint.IssuerStore == null)
                    {
                        throw new StatusException(StatusCodes.BadConfigurationError);
                    }
                }
                else
                {
                    // use general issuer store
                    endpoint.IssuerStore = IssuerStore;
                }
            }
            finally
            {
                if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceStackModuleInfo>.ProgramFlow("<= Application.InitializeEndpointStores.");
                }
            }
        }

        /// <summary>
        /// Copies each token policy and makes its id unique per profile and mode. For example,
        /// "Anonymous" under a profile ending in Basic256Sha256 with SignAndEncrypt becomes
        /// "Anonymous - Basic256Sha256 - SignAndEncrypt".
        /// </summary>
        private static UserTokenPolicyCollection CreateUserTokensWithCorrectPolicyIds(UserTokenPolicyCollection userTokenPolicies, SecurityProfile securityProfile, MessageSecurityMode mode)
        {
            UserTokenPolicyCollection userTokenPoliciesIncludingSecurityPolicy = new UserTokenPolicyCollection();
            foreach (var userToken in userTokenPolicies)
            {
                var userTokenIncludingSecurityPolicy = userToken.Clone() as UserTokenPolicy;
                // Drops as many leading characters as the fixed policy prefix has, so a profile
                // URI under that prefix leaves only the policy name.
                userTokenIncludingSecurityPolicy.PolicyId = userToken.PolicyId + " - " + securityProfile.ProfileUri.Remove(0, "http://opcfoundation.org/UA/SecurityPolicy#".Length) + " - " + mode.ToString();
                userTokenPoliciesIncludingSecurityPolicy.Add(userTokenIncludingSecurityPolicy);
            }

            return userTokenPoliciesIncludingSecurityPolicy;
        }
        
        protected virtual void CreateReverseConnect()
        {
            // Assigns a new manager without starting it. The getter returns it as it is from then
            // on, because it only starts managers it creates itself.
            ReverseConnectManager = new ReverseConnectManager();
        }

        /// <summary>
        ///     Returns certificate form the configured certificate store.
        /// </summary>
        /// <remarks>
        ///     Calls the CertificateNotFound event handler if a certificate is not found.
        /// </remarks>
        /// <param name="hostName">The host name.</param>
        /// <param name="applicationCertificateConfig">application certificate configuration, required if endpoint is not set.</param>
        /// <param name="endpoint">The endpoint to which the certificate is assigned, may be null.</param>
        /// <param name="silent">if set to <c>true</c> certificate not found will not be reported to the user.</param>
        /// <param name="updateConfiguration">If true, weak types or subject name is higher to a autocreated certificate.</param>
        private ICertificate GetCertificate(string hostName, UaSchema.CertificateIdentifier applicationCertificateConfig, UaSchema.EndpointConfiguration endpoint, bool silent, out bool updateConfiguration)
        {
            // Finds the certificate for the application, when endpoint is null, or for one
            // endpoint. It tries the store first, then the CertificateNotFound handler, then
            // automatic creation. updateConfiguration reports whether the caller must write the
            // certificate's identity back.
            if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceStackModuleInfo>.ProgramFlow("=> Application.TryGetCertificate");
            }

            try
            {
                updateConfiguration = false;
                UaSchema.CertificateIdentifier cid = null;
                ICertificate certificate = null;
                CertificateConfiguration certificateConfiguration = null;

                // collect CertificateIdentifier and CertificateConfiguration from endpoint settings or applicationCertConfig
                if (endpoint != null)
                {
                    // The endpoint's own identity fields and certificate configuration are used
                    // when an endpoint is given.
                    cid = new UaSchema.CertificateIdentifier()
                    {
                        StorePath = endpoint.ApplicationCertificateStore,
                        SubjectName = endpoint.ApplicationCertificateSubjectName,
                        Thumbprint = endpoint.ApplicationCertificateThumbprint
                    };
                    certificateConfiguration = endpoint.CertificateConfiguration;
                }
                else
                {
                    // Without an endpoint, applicationCertificateConfig must be non-null, and the
                    // certificate configuration comes from the install settings.
                    cid = new UaSchema.CertificateIdentifier()
                    {
                        StorePath = applicationCertificateConfig.StorePath,
                        SubjectName = applicationCertificateConfig.SubjectName,
                        Thumbprint = applicationCertificateConfig.Thumbprint
                    };
                    certificateConfiguration = CertificateHelper.GetCertificateConfigurationFromInstallSettings(ApplicationSettings);
                }

                // replace localhost in specified subject name with local host name (e.g. CN=MyApplication, O=MyCompany, DC=localhost -> CN=MyApplication, O=MyCompany, DC=MyHostName)
                CertificateHelper.ReplaceLocalhostInSubjectName(hostName, cid);

                // load existing certificate
                if (!String.IsNullOrEmpty(cid.StorePath))
                {
                    if (TraceBase<TraceStackModuleInfo>.IncludeInfo)
                    {
                        TraceBase<TraceStackModuleInfo>.Info("Start load certificate from store: " + cid.StorePath);
                    }

                    try
                    {
                        CertificateStoreSettings certStoreSettings = new CertificateStoreSettings { StorePath = cid.StorePath, NoPrivateKeys = false };
                        using (ICertificateStore certificateStore = SecurityProvider.CreateCertificateStore(certStoreSettings))
                        {
                            // A thumbprint pins one certificate. Without it, the best certificate
                            // matching the subject name is chosen.
                            if (!String.IsNullOrEmpty(cid.Thumbprint))
                            {
                                certificate = CertificateHelper.LoadCertificateByThumbprint(
                                    cid.StorePath,
                                    cid.SubjectName,
                                    cid.Thumbprint,
                                    certificateConfiguration,
                                    certificateStore);
                            }
                            else
                            {
                                certificate = CertificateHelper.LoadBestCertificateBySubjectName(cid.SubjectName, certificateConfiguration, certificateStore);
                            }
                        }

                        if (certificate == null && TraceBase<TraceStackModuleInfo>.IncludeWarning)
                        {
                            TraceBase<TraceStackModuleInfo>.Warning($"Could not load the certificate from store. StorePath={cid.StorePath}, SubjectName={cid.SubjectName}, ThumbPrint={cid.Thumbprint}");
                        }
                    }
                    finally
                    {
                        if (TraceBase<TraceStackModuleInfo>.IncludeInfo) { TraceBase<TraceStackModuleInfo>.Info("End load certificate from store"); }
                    }
                }
                else
                {
                    if (TraceBase<TraceStackModuleInfo>.IncludeInfo)
                    {
                        TraceBase<TraceStackModuleInfo>.Info("No StorePath configured, loading certificate from store skipped.");
                    }
                }

                // no certificate found, try to create as indicated
                if (certificate == null)
                {
                    // Nothing was found and nothing may create one, so null is returned with
                    // updateConfiguration false.
                    if (CertificateNotFound == null && !AutoCreateCertificate)
                    {
                        return null;
                    }

                    // collect domain names used in the creation process
                    List<string> domains = new List<string>();
                    List<string> specialDomains = new List<string>();

                    // use endpoint domain names first
                    if (endpoint != null)
                    {
                        // The domains come from the endpoint URL, or from all base addresses. Only
                        // when neither exists is the host name given directly.
                        domains.Add(endpoint.EndpointUrl);
                    }
                    else if (ApplicationSettings.BaseAddresses != null)
                    {
                        domains.AddRange(ApplicationSettings.BaseAddresses);
                    }
                    else // use hostname
                    {
                        specialDomains.Add(hostName);
                    }

                    // sort and remove duplicates, has to be a valid name in both hostname and uri formats
                    CertificateHelper.PrepareDomains(domains, hostName, specialDomains);

                    // invoke callback to try manual creation
                    if (CertificateNotFound != null)
                    {
                        // The handler is tried before automatic creation, and its result and
                        // update flag are used when it supplies a certificate. Only specialDomains
                        // is passed on, to the handler and to creation.
                        certificate = CallCertificateNotFoundEventHandler(CertificateNotFound, cid, specialDomains, endpoint, silent, out updateConfiguration);
                    }

                    // try automatic creation
                    if (certificate == null && AutoCreateCertificate)
                    {
                        if (String.IsNullOrEmpty(cid.StorePath))
                        {
                            TraceBase<TraceStackModuleInfo>.Info("Auto create certificate not possible due to missing StorePath configuration.");
                            return null;
                        }

                        // A configured thumbprint cannot belong to a newly generated certificate,
                        // so creation is refused.
                        if (!String.IsNullOrEmpty(cid.Thumbprint))
                        {
                            TraceBase<TraceStackModuleInfo>.Error($"Auto create certificate not possible due to configured Thumbprint. Thumbprint={cid.Thumbprint} SubjectName={cid.SubjectName}, StorePath={cid.StorePath}");
                            return null;
                        }

                        certificate = CertificateHelper.CreateCertificate(cid, specialDomains, endpoint, ApplicationSettings, SecurityProvider);

                        if (certificate == null)
                        {
                            TraceBase<TraceStackModuleInfo>.Error("Auto create certificate failed. SubjectName=" + cid.SubjectName + ", StorePath=" + cid.StorePath);
                            return null;
                        }

                        if (!CertificateHelper.AreEqual(certificate, cid))
                        {
                            // The created certificate differs from the configured identity, so the
                            // caller must persist its store, subject and thumbprint.
                            updateConfiguration = true;
                        }
                    }
                }
                return certificate;
            }
            finally
            {
                if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceStackModuleInfo>.ProgramFlow("<= Application.TryGetCertificate");
                }
            }
        }
        /// <summary>
        ///     Checks the cert.
        /// </summary>
        /// <param name="application">The application.</param>
        /// <param name="silent">if set to <c>true</c> [silent].</param>
        private void CheckCertificate(ApplicationDescription application, bool silent)
        {
            // Makes the instance agree with the certificate's application URI. A certificate
            // without one is an error, thrown unless silent is set.
            if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceStackModuleInfo>.ProgramFlow("=> ApplicationInstanceBase.CheckCertificate");
            }

            try
            {
                // With silent set a certificate without an application URI is only logged, and the
                // configured ApplicationUri is kept.
                if (string.IsNullOrEmpty(ApplicationCertificate.ApplicationUri))
                {
                    StatusCode error = new StatusCode(StatusCodes.BadConfigurationError, "Application certificate does not have an application URI. SubjectName of used certificate is '"+ApplicationCertificate.SubjectName+"'");
                    TraceBase<TraceStackModuleInfo>.Error(error);

                    if (!silent)
                    {
                        throw new StatusException(error);
                    }
                }

                if (!string.IsNullOrEmpty(ApplicationCertificate.ApplicationUri) && ApplicationCertificate.ApplicationUri != ApplicationUri)
                {
                    TraceBase<TraceStackModuleInfo>.Error($"ERROR: Overriding ApplicationUri ({ApplicationUri}) with URI from ApplicationCertificate ({ApplicationCertificate.ApplicationUri}).");
                    // The certificate's URI wins. It replaces the instance value, the settings
                    // value and, when present, the description shared by all endpoint
                    // descriptions.
                    ApplicationUri = ApplicationSettings.ApplicationUri = ApplicationCertificate.ApplicationUri;

                    if (application != null)
                    {
                        application.ApplicationUri = ApplicationUri;
                    }
                }
            }
            finally
            {
                if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceStackModuleInfo>.ProgramFlow("<= ApplicationInstanceBase.CheckCertificate");
                }
            }
        }

        /// <summary>
        /// Copies the loaded application certificate's store, subject and thumbprint into the
        /// endpoint entry so that entry names the certificate it shares.
        /// </summary>
        private void SetApplicationCertificateValues(UaSchema.EndpointConfiguration endpoint)
        {
            if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceStackModuleInfo>.ProgramFlow("=> Application.SetApplicationCertificateValues, Endpoint: " + endpoint.EndpointUrl);
            }

            try
            {
                endpoint.ApplicationCertificateStore = ApplicationCertificate.StorePath;
                endpoint.ApplicationCertificateSubjectName = ApplicationCertificate.SubjectName;
                endpoint.ApplicationCertificateThumbprint = ApplicationCertificate.Thumbprint;               
            }
            finally
            {
                if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceStackModuleInfo>.ProgramFlow("<= Application.SetApplicationCertificateValues");
                }
            }
        }
        private void SetMissingApplicationCertificateSettings(UaSchema.EndpointConfiguration endpoint)
        {
            if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceStackModuleInfo>.ProgramFlow("=> Application.SetMissingApplicationCertificateSettings, Endpoint: " + endpoint.EndpointUrl);
            }

            try
            {
                // An empty store path takes the application certificate's path, or stays null when
                // the settings have no application certificate.
                if (string.IsNullOrEmpty(endpoint.ApplicationCertificateStore))
                {
                    endpoint.ApplicationCertificateStore = ApplicationSettings.ApplicationCertificate?.StorePath;
                }
                if (string.IsNullOrEmpty(endpoint.ApplicationCertificateThumbprint) && string.IsNullOrEmpty(endpoint.ApplicationCertificateSubjectName))
                {
                    if (endpoint.CertificateConfiguration != null)
                    {
                        var certificateConfigurationFromApplication = CertificateHelper.GetCertificateConfigurationFromInstallSettings(ApplicationSettings);
                        // Subject and thumbprint are borrowed only when both are empty and the
                        // endpoint asks for the same key and hash configuration as the application
                        // certificate. Otherwise they stay empty.
                        if (endpoint.CertificateConfiguration.Equals(certificateConfigurationFromApplication))
                        {
                            endpoint.ApplicationCertificateThumbprint = ApplicationSettings.ApplicationCertificate?.Thumbprint;
                            endpoint.ApplicationCertificateSubjectName = ApplicationSettings.ApplicationCertificate?.SubjectName;
                        }
                    }
                }
            }
            finally
            {
                if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceStackModuleInfo>.ProgramFlow("<= Application.SetMissingApplicationCertificateSettings");
                }
            }
        }

        private ICertificate CallCertificateNotFoundEventHandler(
            EventHandler<CreateCertificateEventArgs> handler,
            UaSchema.CertificateIdentifier           cid,
            List<string>                             domains,
            UaSchema.EndpointConfiguration           endpoint,
            bool                                     silent,
            out bool                                 updateConfiguration)
        {
            if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceStackModuleInfo>.ProgramFlow("=> Application.CallAddCertificateEventHandler");
            }

            try
            {
                CreateCertificateEventArgs args = new CreateCertificateEventArgs(this, cid, domains, silent);

                try
                {
                    if (TraceBase<TraceStackModuleInfo>.IncludeInterfaceCall) { TraceBase<TraceStackModuleInfo>.InterfaceCall("CALL AddCertificate"); }
                    // A handler exception is logged and swallowed. The arguments are then read as
                    // if the handler had supplied nothing.
                    handler(this, args);
                }
                catch (Exception e)
                {
                    TraceBase<TraceStackModuleInfo>.Error(e, "Unexpected error raising AddCertificate event.");
                }
                finally
                {
                    if (TraceBase<TraceStackModuleInfo>.IncludeInterfaceCall) { TraceBase<TraceStackModuleInfo>.InterfaceCall("DONE AddCertificate"); }
                }

                updateConfiguration = false;
                ICertificate certificate = null;

                if (args.NewCertificate != null)
                {
                    certificate = args.NewCertificate;
                    TraceBase<TraceStackModuleInfo>.Info("Certificate Assigned: {0}", certificate.SubjectName);

                    // don't update the config with the same thumbprint
                    if (args.UpdateConfiguration && !CertificateHelper.AreEqual(certificate, cid))
                    {
                        // certificate changed
                        updateConfiguration = true;
                    }
                }
                else
                {
                    TraceBase<TraceStackModuleInfo>.Info("Certificate NOT added by AddCertificate EventHandler");
                }

                return certificate;
            }
            finally
            {
                if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceStackModuleInfo>.ProgramFlow("<= Application.CallAddCertificateEventHandler");
                }
            }
        }

        /// <summary>
        /// Initializes the ApplicationDescription from the configuration.
        /// </summary>
        protected EndpointDescription GetEndpointDescription(
            string endpointUrl,
            UaSchema.EndpointConfiguration configuration,
            string securityProfileUri,
            MessageSecurityMode securityMode,
            ApplicationDescription application)
        { 
            // Builds one description for a URL, profile and mode. The security provider sets the
            // level and the protocol factory sets the transport profile.
            EndpointDescription description = new EndpointDescription();

            description.SecurityPolicyUri = securityProfileUri;
            description.Server = application;
            description.SecurityMode = securityMode;
            description.SecurityLevel = 0;

            SecurityProvider.SetSecurityLevel(this, description);

            UriBuilder uri = new UriBuilder(endpointUrl);

            // substitute 'localhost' - this is they keyword for computer host name casing.
            if (SecurityUtils.AreDomainsEqual(uri.Host, "localhost"))
            {
                // The host name replaces localhost as returned by DNS, without lowercasing.
                uri.Host = Dns.GetHostName();
            }

            // clear query string which sometimes gets set to enable host name substitutions.
            uri.Query = null;
            // The query is cleared before the URL is stored in the description.
            description.EndpointUrl = uri.ToString();

            ProtocolFactory.SetTransportProfile(this, description);

            // for sign only and none endpoints, the security configuration from the app instance is used (assumption: sign only and none are currently used for discovery endpoints only)
            ICertificate certificate = ApplicationCertificate;

            // overwrite certificate with endpoint specific certificate
            if (configuration != null)
            {
                // When a configuration is given, its certificate is used even if it is null, and
                // then no server certificate is published.
                certificate = configuration.Certificate;
            }
            
            // A URL whose host is not among the certificate's domains is only logged; the
            // description is still created.
            if (certificate != null && !SecurityUtils.DoesUrlMatchCertificate(certificate.InternalCertificate, uri.Uri))
            {
                TraceBase<TraceStackModuleInfo>.Warning(
                    "Domain ({0}) used in URL does not match certificate ({1}).",
                    uri.Host,
                    new Variant(certificate.DomainNames));
            }

            // copy configuration as user data to identify UaServer endpoints
            description.UserData = configuration;
            
            // save server certificate in the description
            if (certificate != null)
            {
                List<byte[]> serverCertificateChain = new List<byte[]>();

                serverCertificateChain.Add(certificate.GetRawData());
                
                if (configuration == null || configuration.DisableIncludeChains == false)
                {
                    // issuers are only added when the endpoint has its own validator
                    if (configuration != null && configuration.CertificateValidator != null)
                    {
                        IList<ICertificate> issuers = configuration.CertificateValidator.GetIssuers(certificate);

                        foreach (ICertificate issuer in issuers)
                        {
                            serverCertificateChain.Add(issuer.GetRawData());
                        }
                    }
                }

                // The leaf comes first, followed by any issuers from the endpoint validator.
                description.ServerCertificate = SecurityUtils.Concat(serverCertificateChain.ToArray());
            }

            return description;
        }
        #endregion

        //################################################################################
        #region Additional load/save methods

        protected void ApplyTraceSettings()
        {
            var traceSettings = ApplicationSettings.TraceSettings;
            
            if (traceSettings != null)
            {
                // Applying the settings needs an online configuration object, so an empty one is
                // created when missing. Without trace settings nothing changes.
                if (traceSettings.OnlineConfiguration == null)
                {
                    traceSettings.OnlineConfiguration = new OnlineTraceConfiguration();
                }
                TraceBase.ApplyGlobalSettings(traceSettings, false);
            }
        }

        /// <summary>
        /// Chooses the configuration source: an explicit file first. Without a path it tries
        /// app.config, then an embedded resource, and finally the built-in defaults.
        /// </summary>
        public virtual void LoadConfiguration(bool silent, bool isServer)
        {
            if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceStackModuleInfo>.ProgramFlow("=> Application.LoadConfiguration");
            }

            try
            {
                // discard existing configuration
                ApplicationSettings = null;

                // try to load from the configuration instance.
                var path = ConfigurationFilePath;

                // load from explicitly specified file.
                if (!String.IsNullOrEmpty(path) && LoadConfigurationFromFile(path, silent))
                {
                    // With a path set but loading failed in silent mode, app.config and resources
                    // are skipped and the defaults are used.
                    return;
                }

                // try to load configuration information from app.config 
                if (String.IsNullOrEmpty(path))
                {
                    ApplicationSettings = SecuredApplicationAppConfig.Load(silent);

                    if (ApplicationSettings != null)
                    {
                        ApplyTraceSettings();
                        TraceBase<TraceStackModuleInfo>.Warning("Loaded application settings from app.config.");
                        return;
                    }
                }

                // try to load configuration embedded as an assembly resource.
                if (String.IsNullOrEmpty(path))
                {
                    if (LoadConfigurationFromResource(silent))
                    {
                        return;
                    }
                }

                // apply default configuration.
                LoadDefaultConfiguration(isServer);
            }
            finally
            {
                if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceStackModuleInfo>.ProgramFlow("<= Application.LoadConfiguration");
                }
            }
        }

        protected bool LoadConfigurationFromFile(String filePath, bool silent)
        {
            if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceStackModuleInfo>.ProgramFlow("=> Application.LoadConfigurationFromFile");
            }

            try
            {
                // make the app dir absolute on first use.
                if (filePath != null)
                {
                    // Relative paths become absolute, and the absolute path is stored in
                    // ConfigurationFilePath after a successful load.
                    filePath = FilePathUtils.GetAbsoluteFilePath(
                        filePath,
                        new FilePathSettings() { SuppressExceptions = silent });
                }
                
                // load from file.
                if (filePath != null && filePath != null && File.Exists(filePath))
                {
                    try
                    {
                        if (TraceBase<TraceStackModuleInfo>.IncludeInfo)
                        {
                            TraceBase<TraceStackModuleInfo>.Info("Loading configuration from file {0}", filePath);
                        }

                        ApplicationSettings = SecuredApplicationFile.Load(filePath);
                        ConfigurationFilePath = filePath;
                        ApplyTraceSettings();

                        if (TraceBase<TraceStackModuleInfo>.IncludeInfo)
                        {
                            TraceBase<TraceStackModuleInfo>.Info("Loaded configuration from file {0}", filePath);
                        }

                        return true;
                    }
                    catch (Exception e)
                    {
                        if (TraceBase<TraceStackModuleInfo>.IncludeError)
                        {
                            TraceBase<TraceStackModuleInfo>.Error(e, "Unexpected error when loading configuration from file.");
                        }
                        // A load error is rethrown unless silent; in silent mode it is logged and
                        // false is returned.
                        if (!silent)
                        {
                            throw;
                        }
                    }
                }
                else if (filePath != null)
                {
                    // A configured file that does not exist is an error, thrown unless silent.
                    var error = new StatusCode(StatusCodes.BadConfigurationError, "Configured path for configuration file {0} does not exist", filePath);
                    if (TraceBase<TraceStackModuleInfo>.IncludeError) { TraceBase<TraceStackModuleInfo>.Error(error); }

                    if (!silent)
                    {
                        throw new StatusException(error);
                    }
                }

                return false;
            }
            finally
            {
                if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceStackModuleInfo>.ProgramFlow("<= Application.LoadConfigurationFromFile");
                }
            }
        }

        protected bool LoadConfigurationFromResource(bool silent)
        {
            if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceStackModuleInfo>.ProgramFlow("=> Application.LoadConfigurationFromResource");
            }

            try
            {
                Assembly assembly = Assembly.GetEntryAssembly();

                if (!String.IsNullOrEmpty(EmbeddedConfigurationAssemblyName))
                {
                    // A named assembly replaces the entry assembly as the place to search for the
                    // resource.
                    assembly = Assembly.Load(EmbeddedConfigurationAssemblyName);
                }

                if (assembly != null)
                {
                    string[] resourceNames = assembly.GetManifestResourceNames();

                    foreach (string resourceName in resourceNames)
                    {
                        // The first resource whose name ends with ".ApplicationSettings.xml",
                        // ignoring case, is used.
                        if (resourceName.EndsWith(".ApplicationSettings.xml", StringComparison.InvariantCultureIgnoreCase))
                        {
                            Stream resourceStream = assembly.GetManifestResourceStream(resourceName);

                            // A missing stream stops the search instead of trying the next
                            // resource.
                            if (resourceStream == null) break;

                            try
                            {
                                if (TraceBase<TraceStackModuleInfo>.IncludeInfo)
                                {
                                    TraceBase<TraceStackModuleInfo>.Info("Loading configuration from embedded resource");
                                }

                                ApplicationSettings = SecuredApplicationStream.Load(resourceStream);
                                ApplyTraceSettings();

                                if (TraceBase<TraceStackModuleInfo>.IncludeInfo)
                                {
                                    TraceBase<TraceStackModuleInfo>.Info("Loaded configuration from embedded resource");
                                }

                                return true;
                            }
                            catch (Exception e)
                            {
                                if (TraceBase<TraceStackModuleInfo>.IncludeError)
                                {
                                    TraceBase<TraceStackModuleInfo>.Error(e, "Unexpected error while loading configuration from embedded resource");
                                }
                                if (!silent)
                                {
                                    throw;
                                }
                                // In silent mode a failed resource also ends the search, and false
                                // is returned.
                                break;
                            }
                        }
                    }
                }

                return false;
            }
            finally
            {
                if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceStackModuleInfo>.ProgramFlow("<= Application.LoadConfigurationFromResource");
                }
            }
        }

        /// <summary>
        /// Load the default application configuration.
        /// </summary>
        protected virtual void LoadDefaultConfiguration(bool isServer)
        {
            // Builds settings from the assembly attributes and fixed defaults, then installs them
            // through SetApplicationSettings. That call throws if Start has already finished
            // checking the configuration.
            if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceStackModuleInfo>.ProgramFlow("=> Application.LoadDefaultConfiguration");
            }

            try
            {
                // update the default configuration object if there is reasonable information for 
                // an ApplicationInstance
                ConfigurationInMemory configuration = new ConfigurationInMemory();

                configuration.ApplicationName = GetDefaultApplicationName();
                string defaultOrganisationName = GetDefaultOrganisationName();
                configuration.ProductName = GetDefaultProductName();

                // The URN keeps "localhost" as its host part, and CheckConfiguration later
                // replaces it with the real host name.
                configuration.ApplicationUri = String.Format(
                    "urn:{0}:{1}:{2}",
                    "localhost",
                    defaultOrganisationName,
                    configuration.ApplicationName);

                // An organisation name containing a space, for example, makes the URN ill-formed,
                // so all three names switch to fixed fallback values.
                if (!Uri.IsWellFormedUriString(configuration.ApplicationUri, UriKind.Absolute))
                {
                    configuration.ApplicationName = "YourApplicationName";
                    defaultOrganisationName = "YourCompanyName";
                    configuration.ProductName = "YourProductName";

                    configuration.ApplicationUri = String.Format(
                        "urn:{0}:{1}:{2}",
                        "localhost",
                        defaultOrganisationName,
                        configuration.ApplicationName);
                }

                // Server_0 or Client_1 is chosen by the isServer flag.
                configuration.ApplicationType = (isServer) ? UaSchema.ApplicationType.Server_0 : UaSchema.ApplicationType.Client_1;

                // Certificates are kept under common application data on Windows and local
                // application data elsewhere, in a pkiserver or pkiclient folder under the
                // organisation name. The subject joins name, organisation and host.
                configuration.SetSecurity(
                    PlatformUtils.CombinePath(PlatformUtils.IsWindows() ? "%CommonApplicationData%" : "%LocalApplicationData%", defaultOrganisationName, (isServer) ? "pkiserver" : "pkiclient"),
                    String.Format("CN={0}/O={1}/DC={2}", configuration.ApplicationName, defaultOrganisationName, Dns.GetHostName()));

                if (isServer)
                {
                    configuration.BaseAddresses = new ListOfBaseAddresses();
                    // A server gets one base address for localhost on port 4840.
                    configuration.BaseAddresses.Add("opc.tcp://localhost:4840");
                }

                TraceSettings traceSettings = new TraceSettings();
                traceSettings.MasterTraceEnabled = true;
                traceSettings.DefaultTraceLevel = UaSchema.TraceLevel.Info;
                traceSettings.MaxLogFileBackups = 5;
                // Logging is on at Info level, writes to a file named after the application under
                // the logs folder, and keeps five backups.
                traceSettings.TraceFile = PlatformUtils.CombinePath(PlatformUtils.IsWindows() ? "%CommonApplicationData%" : "%LocalApplicationData%", "normetra", "logs", FilePathUtils.MakeValidFileName(configuration.ApplicationName) + ".log.txt");
                traceSettings.ModuleSettings = new ModuleTraceSettings[]
                {
                    new ModuleTraceSettings()
                    {
                        ModuleName = "NormeTra.Stack",
                    }
                };
                configuration.TraceSettings = traceSettings;

                SetApplicationSettings(configuration);

                if (TraceBase<TraceStackModuleInfo>.IncludeInfo)
                {
                    TraceBase<TraceStackModuleInfo>.Info("The application is set by default configuration. Do not use this in productive environments.");
                    TraceBase<TraceStackModuleInfo>.Info("Default Configuration {");
                    TraceBase<TraceStackModuleInfo>.Info("   Default ApplicationName/CompanyName/ProductName = {0}/{1}/{2}", configuration.ApplicationName, defaultOrganisationName, configuration.ProductName);
                    TraceBase<TraceStackModuleInfo>.Info("   Default ApplicationUri = {0}", configuration.ApplicationUri);
                    TraceBase<TraceStackModuleInfo>.Info("   Default ApplicationType = {0}", configuration.ApplicationType);
                    TraceBase<TraceStackModuleInfo>.Info("   Default CertificateSubjectName = {0}", configuration.ApplicationCertificate.SubjectName);
                    TraceBase<TraceStackModuleInfo>.Info("   Default CertificateStorePath = {0}", configuration.ApplicationCertificate.StorePath);

                    if (isServer)
                    {
                        TraceBase<TraceStackModuleInfo>.Info("   Default BaseAddresses = {0}", configuration.BaseAddresses[0]);
                    }
                    TraceBase<TraceStackModuleInfo>.Info("}");
                }
            }
            finally
            {
                if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceStackModuleInfo>.ProgramFlow("<= Application.LoadDefaultConfiguration");
                }
            }
        }

        public virtual void SaveConfiguration(bool silent)
        {
            if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceStackModuleInfo>.ProgramFlow("=> Application.SaveConfiguration");
            }
            try
            {
                // Persistence is left to the configuration object. Errors are swallowed when
                // silent and rethrown otherwise.
                ApplicationSettings.Save();
            }
            catch (Exception)
            {
                if (!silent)
                {
                    throw;
                }
            }
            finally
            {
                if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceStackModuleInfo>.ProgramFlow("<= Application.SaveConfiguration");
                }
            }
        }

        #endregion
    }
}
