namespace NormeTra.UaClient
{
    #region Using Directives
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Threading;
    using UaBase = NormeTra.UaBase;
    #endregion

    /// <summary>
    /// Provides method to manage a session with an OPC UA Server.
    /// </summary>
    public partial class Session : IDisposable, UaBase.IMapperContext
    {
        #region Private Members
        private readonly object @m_lock = new object();

        private State m_state;

        private int m_requestCounter;

        private UaBase.NodeId m_sessionId;

        private UaBase.NodeId m_authenticationToken;

        private double m_revisedSessionTimeout;

        private byte[] m_serverNonce;

        private UaBase.ICertificate m_serverCertificate;

        private UaBase.ICertificate[] m_serverCertificateChain;

        private UaBase.EndpointDescriptionCollection m_serverEndpoints;

        private UaBase.SignedSoftwareCertificateCollection m_serverSoftwareCertificates;

        private UaBase.NamespaceTable m_currentNamespaceTable;

        private uint m_maxRequestMessageSize;

        private UaBase.SessionClient m_session;

        private Timer m_watchdogTimer;

        private bool m_watchdogReadPending;

        private long m_watchdogReadTime;

        private int m_watchdogsFailedCount;

        private bool m_onReconnectCycleInProgress;

        private Timer m_reconnectTimer;

        private Timer m_recreateSubscriptionsTimer;

        private Timer m_serverShutDownTimer;

        private UaBase.AsyncResultBase m_currentReconnectRequest;

        private Dictionary<uint, PublishAsyncResult> m_publishRequests;

        private Dictionary<uint, Subscription> m_subscriptions;

        private int m_connectCounter;

        private UaBase.ServerState m_lastServerState;

        private bool m_connectedOnce;

        private UaBase.ApplicationThreadPool m_threadPool;

        private bool m_publishThreadActive;

        private Queue<QueuePublishReponse> m_publishQueue;

        private int m_maxPublishCount;

        private int m_setPointPublishCount;

        private int m_maxPublishDecrement;

        /// <summary>
        /// The listenening url which is used in case of reverse connect.
        /// </summary>
        protected string m_clientListeningUrl;

        /// <summary>
        /// The connection group which is used to listen to incoming connections (e.g. in case of reverse connect).
        /// </summary>
        protected UaBase.IncomingReverseConnectionGroup m_connectionGroup;
        #endregion

        #region Public Constructors
        /// <summary>
        /// Initializes a new instance of the Session class with default <see cref="UaBase.ApplicationInstanceBase"/>.
        /// </summary>
        public Session()
        {
            Application = UaBase.ApplicationInstanceBase.Default;

            // A session needs a started application, so it is started with default arguments if
            // the caller has not started it.
            if (!Application.IsStarted) Application.Start(null, null);
            Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the Session class with a custom <see cref="UaBase.ApplicationInstanceBase"/>.
        /// </summary>
        public Session(UaBase.ApplicationInstanceBase application)
        {
            if (application == null) throw new ArgumentNullException("application");

            Application = application;

            if (!Application.IsStarted) Application.Start(null, null);
            Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the Session class with a custom <see cref="UaBase.ApplicationInstanceBase"/>
        /// and a client url as base for the reverse connect server base uris.
        /// </summary>
        public Session(UaBase.ApplicationInstanceBase application, string clientListeningUrl)
        {
            if (application == null) throw new ArgumentNullException("application");
            // An empty url is reported as null; the parameter names in these exceptions do not
            // match the parameter name clientListeningUrl.
            if (string.IsNullOrEmpty(clientListeningUrl)) throw new ArgumentNullException("clientUrl");
            if (!Uri.IsWellFormedUriString(clientListeningUrl, UriKind.RelativeOrAbsolute))
            {
                throw new ArgumentException("Invalid client url " + clientListeningUrl, "clientUrl");
            }

            Application = application;

            if (!Application.IsStarted) Application.Start(null, null);

            // init client url
            m_clientListeningUrl = clientListeningUrl;

            Initialize();

            // initialize listening transport connection with the client listening uri
            ReverseConnectManager.InitializeTransportListener(m_clientListeningUrl);
        }

        /// <summary>
        /// Initialize member variables to default values of session config or application config or default config in that order.
        /// </summary>
        protected void Initialize()
        {
            // get the session settings from the Application configuration.
            var clientSettings = Application.GetConfigurationExtension<UaSchema.ClientSettings>(true);

            if (clientSettings == null)
            {
                clientSettings = new UaSchema.ClientSettings();
            }

            var transportSettings = Application.GetConfigurationExtension<UaSchema.TransportSettings>(true);

            if (transportSettings == null)
            {
                transportSettings = new UaSchema.TransportSettings();
            }

            // Initialize the default request settings
            DefaultRequestSettings = new RequestSettings();
            DefaultRequestSettings.DiagnosticsMasks = (UaBase.DiagnosticsMasks)clientSettings.DiagnosticsMasks;
            // A zero RequestTimeout means unset and falls back to 30000 ms; the same
            // zero-means-default rule applies to the settings below.
            DefaultRequestSettings.OperationTimeout = clientSettings.RequestTimeout != 0 ? (int)clientSettings.RequestTimeout : 30000;
            DefaultRequestSettings.RequestId = 0;
            // Falls back in order: client setting, then transport MaxArrayLength, then 65535 when
            // both are zero.
            DefaultRequestSettings.MaxOperationsPerRequest = clientSettings.MaxOperationsPerRequest != 0 ? clientSettings.MaxOperationsPerRequest : transportSettings.MaxArrayLength != 0 ? transportSettings.MaxArrayLength : 65535u;

            SecureChannelLifetime = Application.DefaultEndpointConfiguration.ChannelLifetime;
            SecureChannelTimeout = Application.DefaultEndpointConfiguration.OperationTimeout;
            SessionTimeout = clientSettings.SessionTimeout != 0 ? (int)clientSettings.SessionTimeout : 600000;
            WatchdogCycleTime = clientSettings.WatchdogCycleTime != 0 ? clientSettings.WatchdogCycleTime : 5000u;
            WatchdogTimeout = clientSettings.WatchdogTimeout != 0 ? clientSettings.WatchdogTimeout : 10000u;
            AutomaticReconnect = clientSettings.AutomaticReconnect;
            RetryInitialConnect = clientSettings.RetryInitialConnect ? RetryInitialConnect.Yes : RetryInitialConnect.No;
            ReconnectDelay = clientSettings.ReconnectDelay != 0 ? clientSettings.ReconnectDelay : 10000u;
            // When unset, the reconnect timeout is half the reconnect delay, for example 10000 / 2
            // = 5000 ms with the default delay.
            ReconnectTimeout = clientSettings.ReconnectTimeout != 0 ? clientSettings.ReconnectTimeout : ReconnectDelay/2;
            ReconnectCreateSubscriptionsDelay = clientSettings.ReconnectCreateSubscriptionsDelay;
            m_maxPublishCount = 100;
            ConnectionStatus = ServerConnectionStatus.Disconnected;
            DefaultTimestampToReturn = UaBase.TimestampsToReturn.Both;

            // initialize members
            m_publishRequests = new Dictionary<uint, PublishAsyncResult>();
            m_subscriptions = new Dictionary<uint, Subscription>();
            m_publishQueue = new Queue<QueuePublishReponse>();

            // With a debugger attached, the operation timeout becomes 600000 ms so requests do not
            // time out while stopped at breakpoints; this overrides the configured value.
            if (Debugger.IsAttached) DefaultRequestSettings.OperationTimeout = 600000;

            m_threadPool = Application.ThreadPool;

            // A private pool is built only when the application provides none; Dispose relies on
            // this to dispose only a pool the session owns.
            if (m_threadPool == null)
            {
                uint minSessionThreads = 10;
                uint maxSessionRequests = 10000;

                UaSchema.ThreadPoolSettings threadPoolSettings = Application.GetConfigurationExtension<UaSchema.ThreadPoolSettings>(true);

                if (threadPoolSettings != null)
                {
                    // Configured values are raised to at least 10 threads and 100 requests; a zero
                    // keeps the defaults of 10 and 10000.
                    minSessionThreads = threadPoolSettings.MinThreadCount != 0 ? Math.Max(threadPoolSettings.MinThreadCount, 10) : minSessionThreads;
                    maxSessionRequests = threadPoolSettings.MaxRequestCount != 0 ? Math.Max(threadPoolSettings.MaxRequestCount, 100) : maxSessionRequests;
                }

                // Keeps the request limit at 10 or more in every branch.
                maxSessionRequests = Math.Max(maxSessionRequests, 10);

                m_threadPool = new UaBase.ApplicationThreadPool((int)minSessionThreads, (int)maxSessionRequests);
                m_threadPool.PoolName = Application.ApplicationName;
            }

            // Created last because these managers take this session, whose settings and
            // collections are now set up.
            Cache = new CacheManager(this);
            Model = new ModelManager(this);
        }
        #endregion

        #region IDisposable Members
        /// <summary>
        /// Releases the resources used by the session.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Releases the managed and unmanaged resources used by the session.
        /// </summary>
        /// <param name="disposing">if set to <c>true</c> [disposing].</param>
        private void Dispose(bool disposing)
        {
            // Take no action if the connection has already been disposed.
            if (m_state != State.Disposed)
            {
                if (disposing)
                {
                    // Each field is copied to a local and cleared before disposal, so other code
                    // reading the field sees null and not an object being disposed.
                    Timer watchdogTimer = m_watchdogTimer;
                    m_watchdogTimer = null;

                    if (watchdogTimer != null)
                    {
                        watchdogTimer.Dispose();
                    }

                    Timer reconnectTimer = m_reconnectTimer;
                    m_reconnectTimer = null;

                    if (reconnectTimer != null)
                    {
                        reconnectTimer.Dispose();
                    }

                    UaBase.SessionClient session = m_session;
                    m_session = null;

                    if (session != null)
                    {
                        session.Dispose();
                    }

                    // Publish requests are disposed under m_lock, the lock used to guard the
                    // dictionary, so it is not changed while being walked.
                    lock (m_lock)
                    {
                        if (m_publishRequests != null)
                        {
                            foreach (var ar in m_publishRequests)
                            {
                                ar.Value.Dispose();
                            }
                        }
                    }

                    if (m_threadPool != null)
                    {
                        // The application's shared pool is left alone; only a pool created in
                        // Initialize is disposed.
                        if (Application == null || m_threadPool != Application.ThreadPool)
                        {
                            m_threadPool.Dispose();
                        }
                    }
                }

                // Set even when disposing is false, so later calls see the session as disposed.
                m_state = State.Disposed;
            }
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// The <see cref="UaBase.ApplicationInstanceBase"/> associated with this session.
        /// </summary>
        public UaBase.ApplicationInstanceBase Application { get; protected set; }

        /// <summary>
        /// The identifier assigned by the server to the current session.
        /// </summary>
        public UaBase.NodeId SessionId { get { return m_sessionId; } }

        /// <summary>
        /// The cache manager associated with this session.
        /// </summary>
        public CacheManager Cache { get; private set; }

        /// <summary>
        /// The model manager associated with this session.
        /// </summary>
        public ModelManager Model { get; private set; }

        /// <summary>
        /// Optional user data associated with this session that can be used by event listeners to maintain context.
        /// </summary>
        public object UserData { get; set; }

        /// <summary>
        /// The default settings for synchronous requests.
        /// </summary>
        public RequestSettings DefaultRequestSettings { get; set; }

        /// <summary>
        /// The session name.
        /// </summary>
        public string SessionName { get; set; }

        /// <summary>
        /// The user identity.
        /// </summary>
        public UserIdentity UserIdentity { get; set; }

        /// <summary>
        /// A list of preferred locales.
        /// </summary>
        public IList<string> PreferredLocales { get; set; }

        /// <summary>
        /// The secure channel lifetime.
        /// </summary>
        /// <value>The secure channel lifetime.</value>
        public int SecureChannelLifetime { get; set; }

        /// <summary>
        /// The secure channel timeout.
        /// </summary>
        /// <value>The secure channel timeout.</value>
        public int SecureChannelTimeout { get; set; }

        /// <summary>
        /// The session timeout.
        /// </summary>
        /// <value>The session timeout.</value>
        public int SessionTimeout { get; set; }

        /// <summary>
        /// The revised session timeout (set by the server during session creation).
        /// </summary>
        /// <value>The revised session timeout.</value>
        public double RevicedSessionTimeout { get { return m_revisedSessionTimeout; } }

        /// <summary>
        /// The cycle time for the watchdog thread.
        /// </summary>
        /// <value>The watchdog cycle time.</value>
        public uint WatchdogCycleTime { get; set; }

        /// <summary>
        /// The time to wait for the a watchdog operation to complete.
        /// </summary>
        /// <remarks>If the watchdog timeout expires, the session transitions to disconnected.</remarks>
        /// <value>The watchdog timeout.</value>
        public uint WatchdogTimeout { get; set; }

        /// <summary>
        /// Automatically reconnects to the server after a connection loss.
        /// </summary>
        /// <value><c>true</c> if automatic reconnect; otherwise, <c>false</c>.</value>
        public bool AutomaticReconnect { get; set; }

        /// <summary>
        /// Automatically reconnects to an alternative server endpoint url in case the client
        /// could not connect to the first endpoint url (a.k.a. RetryInitialConnect).
        /// </summary>
        /// <value><c>true</c> if retry initial connect; otherwise, <c>false</c>.</value>
        public RetryInitialConnect RetryInitialConnect { get; set; }

        /// <summary>
        /// The minimum time that waits for the reconnect after the communication error has been detected.
        /// </summary>
        /// <value>The reconnect delay.</value>
        public uint ReconnectDelay { get; set; }

        /// <summary>
        /// The timeout for a reconnect request (reconnect or recreate of session, subscriptions, output arguments, ...).
        /// </summary>
        /// <value>The reconnect timeout.</value>
        public uint ReconnectTimeout { get; set; }

        /// <summary>
        /// The additional delay to wait before recreating the subscriptions and monitored items.
        /// </summary>
        /// <value>The reconnect createsubscription delay.</value>
        public uint ReconnectCreateSubscriptionsDelay { get; set; }

        /// <summary>
        /// The maximum number of publish requests sent to the server.
        /// </summary>
        /// <value>The publish pipeline depth.</value>
        public uint PublishPipelineDepth { get; set; }

        /// <summary>
        /// The timeout for a publish request. If the server receives no publish response within
        /// the timeout the publish request is sent again.
        /// </summary>
        /// <value>The publish timeout.</value>
        public int PublishTimeout { get; set; }

        /// <summary>
        /// Use DNS name and Port number from the Discovery URL instead of the values returned
        /// by the server in the Endpoint URL or ApplicationUri.
        /// </summary>
        public bool UseDnsNameAndPortFromDiscoveryUrl { get; set; }

        /// <summary>
        /// Allow clear text passwords to be sent to unsecured endpoints.
        /// </summary>
        /// <value><c>true</c> if allow insecure password; otherwise, <c>false</c>.</value>
        public bool AllowInsecureCredentials { get; set; }

        /// <summary>
        /// The endpoint that was selected by the client.
        /// </summary>
        public UaBase.EndpointDescription EndpointDescription { get; set; }

        /// <summary>
        /// The current connection status (as announced by the server).
        /// </summary>
        /// <value>The connection status (as announced by the server).</value>
        public ServerConnectionStatus ConnectionStatus { get; private set; }

        /// <summary>
        /// Optional array of the Endpoint Urls (URL strings), which the client could use to
        /// reconnect to the server. If set then these urls are also tried during reconnect or
        /// in case <see cref="NormeTra.UaClient.Session.RetryInitialConnect"/> is <c>true</c>.
        /// </summary>
        /// <value>List of alternative endpoint urls.</value>
        public IList<string> AlternativeEndpointUrls { get; set; }

        /// <summary>
        /// The default type of timestamp info to return if no timestamps specified when calling
        /// read or write methods.
        /// </summary>
        public UaBase.TimestampsToReturn DefaultTimestampToReturn { get; set; }

        /// <summary>
        /// The session specific message context.
        /// </summary>
        public UaBase.MessageContext MessageContext
        {
            get
            {
                if (m_session != null)
                {
                    return m_session.MessageContext;
                }

                return null;
            }
        }

        /// <summary>
        /// The server namespace uris.
        /// </summary>
        public UaBase.NamespaceTable NamespaceUris
        {
            get
            {
                // Returns null while no session client exists or it has no message context, for
                // example before connecting or after Dispose.
                if (m_session != null && m_session.MessageContext != null)
                {
                    return m_session.MessageContext.NamespaceUris;
                }

                return null;
            }
        }

        /// <summary>
        /// The server uris.
        /// </summary>
        public UaBase.StringTable ServerUris
        {
            get
            {
                if (m_session != null && m_session.MessageContext != null)
                {
                    return m_session.MessageContext.ServerUris;
                }

                return null;
            }
        }

        /// <summary>
        /// The session specific encodeable factory.
        /// </summary>
        public UaBase.EncodeableFactory Factory
        {
            get
            {
                if (m_session != null && m_session.MessageContext != null)
                {
                    return m_session.MessageContext.Factory;
                }

                return null;
            }
        }

        /// <summary>
        /// The protected member variable to communicate with the server.
        /// </summary>
        protected UaBase.SessionClient InternalSession { get { return m_session; } }

        /// <summary>
        /// Returns the number of subscriptions currently associated with the session.
        /// </summary>
        public int SubscriptionCount 
        { 
            get 
            {
                // The field is read once into a local so the null check and Count use the same
                // reference.
                Dictionary<uint, Subscription> subscriptions = m_subscriptions;

                if (subscriptions != null)
                {
                    return subscriptions.Count;
                }

                return 0;
            } 
        }

        /// <summary>
        /// Returns the number of publish requests being used by the session.
        /// </summary>
        public int PublishRequestCount
        {
            get
            {
                // The field is read once into a local so the null check and Count use the same
                // reference.
                Dictionary<uint, PublishAsyncResult> subscriptions = m_publishRequests;

                if (subscriptions != null)
                {
                    return subscriptions.Count;
                }

                return 0;
            }
        }

        /// <summary>
        /// A copy of the current list of subscriptions.
        /// </summary>
        public List<Subscription> Subscriptions
        {
            get
            {
                // Returns a snapshot; later changes to the session's subscriptions do not appear
                // in the list.
                return new List<Subscription>(m_subscriptions.Values);
            }
        }

        /// <summary>
        /// Returns true if this session is using ReverseConnect to connect to the server.
        /// </summary>
        private bool IsReverseConnectEnabled
        {
            get { return !string.IsNullOrEmpty(m_clientListeningUrl); }
        }

        /// <summary>
        /// The reverse connect manager of the application.
        /// </summary>
        protected NormeTra.UaBase.ReverseConnectManager ReverseConnectManager
        {
            get { return Application.ReverseConnectManager; }
        }

        /// <summary>
        /// The listening url which is used as base for the reverse connect server base uris.
        /// </summary>
        public string ClientListeningUrl
        {
            get
            {
                return m_clientListeningUrl;
            }
            set
            {
                // Null is allowed and clears the url, which turns reverse connect off; no listener
                // is started for null.
                if (value != null && !Uri.IsWellFormedUriString(value, UriKind.RelativeOrAbsolute))
                {
                    throw new ArgumentException("Invalid client url " + value, "ClientUrl");
                }

                // set client url
                m_clientListeningUrl = value;

                // initialize listening transport connection with the client listening uri
                if (value != null) ReverseConnectManager.InitializeTransportListener(value);
            }
        }
        #endregion

        #region Public Events
        /// <summary>
        /// An event that is raised when the connection status of the server changes.
        /// </summary>
        public event ServerConnectionStatusUpdateEventHandler ConnectionStatusUpdate;

        /// <summary>
        /// An event that is raised when the server certificate or user identity is invalid.
        /// </summary>
        [Obsolete("Errors reported by this event are now reported by the Application.UntrustedCertificate event instead.")]
#pragma warning disable CS0067
        public event SessionValidationEventHandler SessionValidationError;
#pragma warning restore CS0067

        /// <summary>
        /// An event that is raised when the endpoint is updated.
        /// </summary>
        public event UpdateEndpointEventHandler UpdateEndpoint;

        /// <summary>
        /// An event that is raised when a password would be sent over insecure link.
        /// </summary>
        public event InsecureCredentialsEventHandler InsecureCredentials;

        /// <summary>
        /// An event that is raised when an incoming connection to the client is opened.
        /// The event raises only if reverse connect is registered.
        /// </summary>
        public event EventHandler<UaBase.IncomingReverseConnectionGroupUpdateEventArgs> IncomingConnectionOpened
        {
            add
            {
                // Handlers are attached to the application's shared manager, so they may also see
                // connections meant for other sessions of the same application.
                ReverseConnectManager.IncomingConnectionOpened += value;
            }

            remove
            {
                ReverseConnectManager.IncomingConnectionOpened -= value;
            }
        }

        /// <summary>
        /// Gets a list the current open incoming reverse connections.
        /// </summary>
        public IEnumerable<NormeTra.UaBase.IncomingReverseConnectionGroup> IncomingReverseConnections
        {
            get
            {
                return ReverseConnectManager.IncomingReverseConnections;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Connects to the server using the specified url and security protocol.
        /// </summary>
        /// <param name="discoveryUrl">The discovery URL.</param>
        /// <param name="securitySelection">The security selection.</param>
        public void Connect(string discoveryUrl, SecuritySelection securitySelection)
        {
            IAsyncResult result = BeginConnect(discoveryUrl, securitySelection, null, RetryInitialConnect, null, null, null);
            
            EndConnect(result);
        }

        /// <summary>
        /// Connects to the server using the specified url and security protocol.
        /// </summary>
        /// <param name="discoveryUrl">The discovery URL.</param>
        /// <param name="securitySelection">The security selection.</param>
        /// <param name="settings">The settings.</param>
        public void Connect(string discoveryUrl, SecuritySelection securitySelection, RequestSettings settings)
        {
            IAsyncResult result = BeginConnect(discoveryUrl, securitySelection, null, RetryInitialConnect, settings, null, null);

            EndConnect(result);
        }

        /// <summary>
        /// Connects to the server using the specified url and security protocol.
        /// </summary>
        /// <param name="discoveryUrl">The discovery URL.</param>
        /// <param name="securitySelection">The security selection.</param>
        /// <param name="transportProfileUri">The transport profile to be used.</param>
        /// <param name="retryInitialConnect">Automatically reconnects to an alternative server endpoint url
        /// in case the client could not connect to the first endpoint url.</param>
        /// <param name="settings">The settings.</param>
        public void Connect(string discoveryUrl, SecuritySelection securitySelection, string transportProfileUri, RetryInitialConnect retryInitialConnect, RequestSettings settings)
        {
            IAsyncResult result = BeginConnect(discoveryUrl, securitySelection, transportProfileUri, retryInitialConnect, settings, null, null);

            EndConnect(result);
        }

        /// <summary>
        /// Establishes a session with a server.
        /// </summary>
        /// <param name="discoveryUrl">The URL that can be used to fetch the endpoints for the server.</param>
        /// <param name="securitySelection">Whether the oldest or newest suitable endpoint is selected.</param>
        /// <param name="transportProfileUri">The transport profile Uri. May be <c>null</c>.</param>
        /// <param name="retryInitialConnect">Automatically reconnects to an alternative server endpoint url
        /// in case the client could not connect to the first endpoint url.</param>
        /// <param name="settings">The settings ot to use when sending a request to the server.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="userData">The result.</param>
        /// <returns>
        /// An <see cref="System.IAsyncResult"/> object that is used to track the asynchronous operation.
        /// </returns>
        public IAsyncResult BeginConnect(string discoveryUrl, SecuritySelection securitySelection, string transportProfileUri, RetryInitialConnect retryInitialConnect, RequestSettings settings, AsyncCallback callback, object userData)
        {
            if (UaBase.TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                UaBase.TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.BeginConnect(EndpointUrl={0}, SecuritySelection={1}, TransportProfileUri={2})", discoveryUrl, securitySelection, transportProfileUri);
            }
            Uri url = null;

            #region New Transport Impl Code
            // check the discovery url.
            if (discoveryUrl == null)
            {
                throw new ArgumentException("The discoveryUrl url must not be null.", "discoveryUrl");
            }

            // Only absolute urls are accepted; a relative url gives no host to discover from.
            if (!Uri.IsWellFormedUriString(discoveryUrl, UriKind.Absolute))
            {
                throw new ArgumentException("The discoveryUrl url must be a syntactically valid URL.", "discoveryUrl");
            }

            var discoveryUri = new System.Uri(discoveryUrl);

            // A well-formed uri can still lack a host, which the connect cannot use.
            if (string.IsNullOrEmpty(discoveryUri.DnsSafeHost))
            {
                throw new ArgumentException("The discoveryUrl url does not have a valid domain (syntax problem?): " + discoveryUrl, "discoveryUrl");
            }

            url = discoveryUri;

            #endregion

            if (UaBase.TraceBase<TraceClientModuleInfo>.IncludeData)
            {
                var traceBlock = UaBase.TraceBase<TraceClientModuleInfo>.StartDataBlock();
                UaBase.TraceBase<TraceClientModuleInfo>.Data("Session.BeginConnect {");
                UaBase.TraceBase<TraceClientModuleInfo>.Data(traceBlock, "   RetryInitionConnect = {0}", retryInitialConnect);
                UaBase.TraceBase<TraceClientModuleInfo>.Data(traceBlock, "   AutomaticReconnect = {0}", AutomaticReconnect);
                UaBase.TraceBase<TraceClientModuleInfo>.Data(traceBlock, "   UseDnsNameAndPortFromDiscoveryUrl = {0}", UseDnsNameAndPortFromDiscoveryUrl);
                UaBase.TraceBase<TraceClientModuleInfo>.Data(traceBlock, "   AllowInsecureCredentials = {0}", AllowInsecureCredentials);
                UaBase.TraceBase<TraceClientModuleInfo>.Data(traceBlock, "   UserIdentity = {0}", UserIdentity == null ? UserIdentityType.Anonymous : UserIdentity.IdentityType);
                UaBase.TraceBase<TraceClientModuleInfo>.Data(traceBlock, "   SessionTimeout = {0}", SessionTimeout);
                UaBase.TraceBase<TraceClientModuleInfo>.Data(traceBlock, "   SecureChannelTimeout = {0}", SecureChannelTimeout);
                UaBase.TraceBase<TraceClientModuleInfo>.Data(traceBlock, "   SecureChannelLifetime = {0}", SecureChannelLifetime);
                UaBase.TraceBase<TraceClientModuleInfo>.Data(traceBlock, "   WatchdogCycleTime = {0}", WatchdogCycleTime);
                UaBase.TraceBase<TraceClientModuleInfo>.Data(traceBlock, "   WatchdogTimeout = {0}", WatchdogTimeout);
                UaBase.TraceBase<TraceClientModuleInfo>.Data(traceBlock, "   AlternativeEndpointUrls = {0}", (AlternativeEndpointUrls == null) ? "null" : string.Join(",", AlternativeEndpointUrls.ToArray()));
                UaBase.TraceBase<TraceClientModuleInfo>.Data(traceBlock, "   DefaultTimestampToReturn = {0}", DefaultTimestampToReturn);
                UaBase.TraceBase<TraceClientModuleInfo>.Data("}");
                UaBase.TraceBase<TraceClientModuleInfo>.EndDataBlock(traceBlock);
            }

            // check if it is necessary to abort the current operation.
            CheckSessionState(State.Disconnected);
            // Listeners see Connecting before the state changes; if ChangeSessionState throws, the
            // catch block reports Disconnected.
            RaiseConnectionStatusUpdateEvent(ServerConnectionStatus.Connecting, 0);
            UaBase.TraceBase<TraceClientModuleInfo>.Info("CONNECTION STATUS CHANGED: Connecting {0}", url);

            ConnectAsyncResult connectAsyncResult = null;
            try
            {
                // refresh the state of the session.
                ChangeSessionState(State.Connecting);

                // initialize the request header.
                UaBase.RequestHeader requestHeader = GetRequestHeader(settings);

                // With reverse connect, the server opens the connection, so discovery is created
                // on a pool thread and the result is returned at once instead of dialing the
                // discovery url here.
                if (IsReverseConnectEnabled)
                {
                    // create ConnectAsyncResult with discovery client
                    connectAsyncResult = new ConnectAsyncResult(callback, userData, (int)requestHeader.TimeoutHint)
                    {
                        EndpointUrl = url,
                        UseSecurity = securitySelection == SecuritySelection.BestAvailable,
                        TransportProfileUri = transportProfileUri,
                        RetryInitialConnect = retryInitialConnect == RetryInitialConnect.Yes,
                        RequestSettings = (settings == null) ? DefaultRequestSettings : settings,
                        ConnectCounter = Interlocked.Increment(ref m_connectCounter),
                        Subscriptions = null
                    };

                    // initialize the discovery endpoint using thread pool.
                    m_threadPool.Queue(connectAsyncResult, OnCreateDiscoveryClient);

                    return connectAsyncResult;
                }

                // create a connection to the discovery endpoint.
                UaBase.DiscoveryClient discovery = UaBase.DiscoveryClient.Create(Application, GetEndpointConfiguration(settings),
                    GetDiscoveryUrlFromUrl(url, transportProfileUri), transportProfileUri, m_threadPool, null, (int)requestHeader.TimeoutHint);

                // url has already been set from discoveryUri above, so this fallback to the
                // discovered endpoint url does not run on this path.
                if (url == null)
                {
                    url = new Uri(discovery.EndpointDescription.EndpointUrl);
                }

                // initialize the async result.
                connectAsyncResult = new ConnectAsyncResult(callback, userData, (int)requestHeader.TimeoutHint)
                {
                    Discovery = discovery,
                    EndpointUrl = url,
                    UseSecurity = securitySelection == SecuritySelection.BestAvailable,
                    TransportProfileUri = transportProfileUri,
                    RetryInitialConnect = retryInitialConnect == RetryInitialConnect.Yes,
                    RequestSettings = (settings == null) ? DefaultRequestSettings : settings,
                    ConnectCounter = Interlocked.Increment(ref m_connectCounter),
                    Subscriptions = null
                };

                // begin the request.
                connectAsyncResult.InnerResult = discovery.BeginGetEndpoints(
                    requestHeader,
                    discoveryUrl,
                    (PreferredLocales != null) ? new UaBase.StringCollection(PreferredLocales) : new UaBase.StringCollection(),
                    new UaBase.StringCollection(),
                    OnGetEndpointsComplete,
                    connectAsyncResult);

                return connectAsyncResult;
            }
            catch (Exception exception)
            {
                // ignore errors if the session has been reconnected
                if (connectAsyncResult != null && connectAsyncResult.ConnectCounter < m_connectCounter)
                {
                    return connectAsyncResult;
                }

                UaBase.TraceBase<TraceClientModuleInfo>.Error(exception, "Error during BeginConnect.");

                // The exception is rethrown to the caller only when no reconnect is wanted or no
                // async result exists to carry the retry; otherwise the failure is hidden and a
                // reconnect cycle takes over.
                if (!ReconnectRequired(exception, connectAsyncResult) || connectAsyncResult == null)
                {
                    // change the session state.
                    ChangeSessionState(State.Disconnected);
                    // notify event listeners.
                    RaiseConnectionStatusUpdateEvent(ServerConnectionStatus.Disconnected, 0);
                    UaBase.TraceBase<TraceClientModuleInfo>.Info("CONNECTION STATUS CHANGED: Disconnected");

                    throw;
                }

                // schedule reconnect
                BeginReconnectCycle(connectAsyncResult, false);

                return connectAsyncResult;
            }
            finally
            {
                if (UaBase.TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    UaBase.TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.BeginConnect");
                }
            }
        }

        /// <summary>
        /// Connects to the server using the specified <see cref="UaBase.EndpointDescription"/> and configures the session. 
        /// </summary>
        /// <param name="endpoint"></param>
        /// <param name="settings">The settings.</param>
        public void Connect(UaBase.EndpointDescription endpoint, RequestSettings settings)
        {
            IAsyncResult result = BeginConnect(endpoint, RetryInitialConnect, settings, null, null);

            EndConnect(result);
        }

        /// <summary>
        /// Connects to the server using the specified <see cref="UaBase.EndpointDescription"/> and configures the session.
        /// </summary>
        /// <param name="endpoint"></param>
        /// <param name="retryInitialConnect">Automatically reconnects to an alternative server endpoint url
        /// in case the client could not connect to the first endpoint url.</param>
        /// <param name="settings">The settings.</param>
        public void Connect(UaBase.EndpointDescription endpoint, RetryInitialConnect retryInitialConnect, RequestSettings settings)
        {
            IAsyncResult result = BeginConnect(endpoint, retryInitialConnect, settings, null, null);
            
            EndConnect(result);
        }

        /// <summary>
        /// Begins an asynchronous request to connect to the server using the specified <see cref="UaBase.EndpointDescription"/> and configures the session. 
        /// </summary>
        /// <param name="endpoint">The endpoint description to connect which already includes complete endpoint, security and identity information.</param>
        /// <param name="retryInitialConnect">Automatically reconnects to an alternative server endpoint url
        /// in case the client could not connect to the first endpoint url.</param>
        /// <param name="settings">The settings ot to use when sending a request to the server.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="userData">The result.</param>
        /// <returns>
        /// An <see cref="System.IAsyncResult"/> object that is used to track the asynchronous operation.
        /// </returns>
        /// <exception cref="System.ArgumentException">
        /// The EndpointUrl must not be null.
        /// or
        /// The endpoint url must be a syntactically valid URL.
        /// or
        /// The endpoint url must be a syntactically valid URL.
        /// </exception>
        public IAsyncResult BeginConnect(UaBase.EndpointDescription endpoint, RetryInitialConnect retryInitialConnect, RequestSettings settings, AsyncCallback callback, object userData)
        {
            if (UaBase.TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                UaBase.TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.BeginConnect(EndpointUrl={0})", (endpoint != null)?endpoint.EndpointUrl:null);
            }
            #region New Transport Impl Code

            // check the discovery url.
            if (endpoint == null)
            {
                throw new ArgumentException("The endpoint must not be null.", "endpoint");
            }

            if (endpoint.EndpointUrl == null)
            {
                throw new ArgumentException("The EndpointUrl must not be null.", "endpointUrl");
            }

            if (!Uri.IsWellFormedUriString(endpoint.EndpointUrl, UriKind.Absolute))
            {
                throw new ArgumentException("The endpoint url must be a syntactically valid URL.", "endpointUrl");
            }

            var endpointUri = new Uri(endpoint.EndpointUrl);

            // A well-formed uri can still lack a host, which the connect cannot use.
            if (string.IsNullOrEmpty(endpointUri.DnsSafeHost))
            {
                throw new ArgumentException("The endpoint url does not have a valid domain (syntax problem?): " + endpoint.EndpointUrl, "endpointUrl");
            }

            // This check is skipped when the application has no certificate; otherwise an endpoint
            // whose policy the client certificate cannot serve is rejected before any network
            // traffic.
            if (Application.ApplicationCertificate != null
                && !UaBase.SecurityUtils.DoesCertificateSupportSecurityPolicy(Application.ApplicationCertificate, endpoint.SecurityPolicyUri))
            {
                throw new ArgumentException("The client does not support the SecurityPolicy provided by the selected endpoint ("
                    + endpoint.SecurityPolicyUri + ")");
            }

            // check if the server is reachable via its ApplicationUri.
            string serverUri = null;

            if (endpoint.Server != null)
            {
                serverUri = endpoint.Server.ApplicationUri;

                // A gateway server is addressed through the target server's ApplicationUri, so a
                // gateway without that uri cannot be routed and is rejected early.
                if (String.IsNullOrEmpty(serverUri) && !String.IsNullOrEmpty(endpoint.Server.GatewayServerUri))
                {
                    throw new ArgumentException("The Server.ApplicationUri must not be null when Server.GatewayServerUri is specified.", "endpointUrl");
                }
            }

            #endregion

            // check if it is necessary to abort the current operation.
            CheckSessionState(State.Disconnected);

            // load the server certificate.
            UaBase.ICertificate serverCertificate = UaBase.SecurityUtils.LoadCertificate(endpoint.ServerCertificate, true);

            // load the chain.
            UaBase.ICertificate[] serverCertificateChain = UaBase.SecurityUtils.LoadCertificateChain(endpoint.ServerCertificate);

            #region Validate CredentialDataProtectionMode and Certificate

            // Certificate checks are needed for any secured mode, and also for mode None when a
            // user name identity is used, because the password must then be protected by the
            // server certificate.
            if (endpoint.SecurityMode != UaBase.MessageSecurityMode.None || (UserIdentity != null && UserIdentity.IdentityType == UserIdentityType.UserName))
            {
                // A secured mode without a server certificate cannot sign or encrypt, so it is
                // rejected here; mode None with a user name may still get through without a
                // certificate.
                if (serverCertificate == null && endpoint.SecurityMode != UaBase.MessageSecurityMode.None)
                {
                    throw new ArgumentException("The endpoint must have a certificate if using security.", "endpoint");
                }

                // check for 'insecure' transports if InsecureCredentials are allowed.
                if (serverCertificate != null || (!(AllowInsecureCredentials || InsecureCredentials != null)))
                {
                    ValidateCertificate(serverCertificate, serverCertificateChain, serverUri, endpoint.EndpointUrl, endpoint.SecurityMode != UaBase.MessageSecurityMode.None);
                }
            }

            #endregion

            ConnectAsyncResult connectAsyncResult = null;
            try
            {
                // refresh the state of the session.
                ChangeSessionState(State.Connecting);
                RaiseConnectionStatusUpdateEvent(ServerConnectionStatus.Connecting, 0);

                UaBase.TraceBase<TraceClientModuleInfo>.Info("CONNECTION STATUS CHANGED: Connecting {0}", endpoint.EndpointUrl);

                // save the application uri.
                EndpointDescription = endpoint;

                // initialize the request header.
                var requestHeader = GetRequestHeader(settings);

                // initialize the async result.
                connectAsyncResult = new ConnectAsyncResult(callback, userData, (int)requestHeader.TimeoutHint)
                {
                    Discovery = null,
                    EndpointUrl = new Uri(endpoint.EndpointUrl),
                    Endpoint = endpoint,
                    ServerUri = serverUri,
                    UseSecurity = endpoint.SecurityMode != UaBase.MessageSecurityMode.None,
                    RetryInitialConnect = retryInitialConnect == RetryInitialConnect.Yes,
                    TransportProfileUri = null,
                    RequestSettings = (settings == null) ? DefaultRequestSettings : settings,
                    ServerCertificate = serverCertificate,
                    ConnectCounter = Interlocked.Increment(ref m_connectCounter),
                    Subscriptions = null
                };

                #region New Transport Impl

                // check for ReverseConnectManager
                if (IsReverseConnectEnabled)
                {
                    // initialize the session using thread pool.
                    m_threadPool.Queue(connectAsyncResult, OnCreateSessionClient);

                    return connectAsyncResult;
                }

                // create a temporary session object.
                var session = connectAsyncResult.Session = UaBase.SessionClient.Create(Application, endpoint,
                    GetEndpointConfiguration(settings), m_threadPool, m_connectionGroup, (int)requestHeader.TimeoutHint);

                #endregion

                // generate a client nonce.
                connectAsyncResult.ClientNonce = UaBase.SecurityUtils.GetNonce(32);

                var applicationDescription = GetApplicationDescription();

                // The product uri is checked against the license before the session is requested;
                // if this throws, the catch block decides whether to disconnect or retry.
                UaBase.ApplicationLicenseManager.CheckProductUri(applicationDescription);

                // create the session.
                session.BeginCreateSession(
                    requestHeader,
                    applicationDescription,
                    serverUri,
                    endpoint.EndpointUrl,
                    SessionName,
                    connectAsyncResult.ClientNonce,
                    (Application.ApplicationCertificate != null) ? Application.ApplicationCertificate.GetRawData(false) : null,
                    (SessionTimeout != 0) ? SessionTimeout : 300000,
                    (uint)session.EndpointConfiguration.MaxMessageSize,
                    new AsyncCallback(OnCreateSessionComplete),
                    connectAsyncResult);

                return connectAsyncResult;
            }
            catch (Exception exception)
            {
                // ignore errors if the session has been reconnected
                if (connectAsyncResult != null && connectAsyncResult.ConnectCounter < m_connectCounter)
                {
                    return connectAsyncResult;
                }

                UaBase.TraceBase<TraceClientModuleInfo>.Error(exception, "Error during BeginConnect.");

                // The exception is rethrown to the caller only when no reconnect is wanted or no
                // async result exists to carry the retry; otherwise the failure is hidden and a
                // reconnect cycle takes over.
                if (!ReconnectRequired(exception, connectAsyncResult) || connectAsyncResult == null)
                {
                    // change the session state.
                    ChangeSessionState(State.Disconnected);

                    // notify event listeners.
                    RaiseConnectionStatusUpdateEvent(ServerConnectionStatus.Disconnected, 0);

                    UaBase.TraceBase<TraceClientModuleInfo>.Info("CONNECTION STATUS CHANGED: Disconnected {0}", endpoint.EndpointUrl);

                    throw;
                }

                // The async result is completed before the reconnect cycle starts, so a caller
                // waiting in EndConnect is released rather than left blocking while retries run.
                connectAsyncResult.OperationCompleted();

                // schedule reconnect
                BeginReconnectCycle(connectAsyncResult, false);

                return connectAsyncResult;
            }
            finally
            {
                if (UaBase.TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    UaBase.TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.BeginConnect");
                }
            }
        }

        #endregion
    }
}
