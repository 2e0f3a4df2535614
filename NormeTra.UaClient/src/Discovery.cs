#region Using Directives

using System;
using System.Collections.Generic;
using System.Threading;
using System.Net;

using NormeTra.UaBase;
using NormeTra.UaSchema;

#endregion

namespace NormeTra.UaClient
{
    /// <summary>
    /// Provides access to the discovery services of servers and discovery servers.
    /// </summary>
    public class Discovery : IDisposable, IIncomingReverseConnectionEvent
    {
        #region Private Fields

        private string m_clientListeningUrl;
        private IncomingReverseConnectionGroup m_connectionGroup;
        private ApplicationThreadPool m_threadPool;

        #endregion

        #region Class method declarations

        /// <summary>
        /// Initializes a new instance of the <see cref="Discovery"/> class using the default application.
        /// </summary>
        public Discovery()
        {
            Application = ApplicationInstanceBase.Default;

            if (!Application.IsStarted)
            {
                Application.Start(null, null);
            }

            Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Discovery"/> class.
        /// </summary>
        /// <param name="application">The application.</param>
        public Discovery(ApplicationInstanceBase application)
        {
            Application = application;

            // A null application falls back to the process default, and that default is started
            // when needed.
            if (Application == null)
            {
                Application = ApplicationInstanceBase.Default;
            }

            if (!Application.IsStarted)
            {
                Application.Start(null, null);
            }

            Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Discovery"/> class with reverse connect support.
        /// </summary>
        /// <param name="application">The application.</param>
        /// <param name="clientListeningUrl">The URL the client listens on for reverse connections.</param>
        public Discovery(ApplicationInstanceBase application, string clientListeningUrl)
        {
            if (application == null)
            {
                throw new ArgumentNullException("application");
            }

            if (string.IsNullOrEmpty(clientListeningUrl))
            {
                throw new ArgumentException("clientUrl must not be null or empty");
            }

            // A relative URL also passes this check; only null, empty or malformed strings are
            // rejected.
            if (!Uri.IsWellFormedUriString(clientListeningUrl, UriKind.RelativeOrAbsolute))
            {
                throw new ArgumentException("Invalid client url " + clientListeningUrl, "clientUrl");
            }

            Application = application;

            // Application was checked for null above, so this fallback never runs in this
            // constructor.
            if (Application == null)
            {
                Application = ApplicationInstanceBase.Default;
            }

            if (!Application.IsStarted)
            {
                Application.Start(null, null);
            }

            // The listening URL has to be set before Initialize, because Initialize reads it
            // through IsReverseConnectEnabled to decide whether to start the transport listener.
            m_clientListeningUrl = clientListeningUrl;

            Initialize();
        }

        /// <summary>
        /// Sets the default settings and the thread pool.
        /// </summary>
        private void Initialize()
        {
            // The secure channel timeout (120 s) also acts as the upper bound for each request's
            // timeout hint in GetRequestHeader.
            SecureChannelTimeout = 120000;

            DefaultRequestSettings = new RequestSettings();
            DefaultRequestSettings.DiagnosticsMasks = DiagnosticsMasks.ServiceAll;
            DefaultRequestSettings.OperationTimeout = 30000;
            DefaultRequestSettings.RequestId = 0;

            // The application's shared pool is used when it exists. Only a pool created here is
            // owned by this instance, and Dispose checks the same condition so a shared pool is
            // never disposed.
            m_threadPool = Application.ThreadPool;

            if (m_threadPool == null)
            {
                uint minThreadCount = 10;
                uint maxRequestCount = 100;

                ThreadPoolSettings threadPoolSettings = Application.GetConfigurationExtension<ThreadPoolSettings>(true, null);

                if (threadPoolSettings != null)
                {
                    // A configured nonzero value is raised to at least the built-in minimum:
                    // MinThreadCount 4 becomes 10 and MaxRequestCount 50 becomes 100. Zero keeps
                    // the default.
                    minThreadCount = threadPoolSettings.MinThreadCount != 0 ? Math.Max(threadPoolSettings.MinThreadCount, 10u) : minThreadCount;
                    maxRequestCount = threadPoolSettings.MaxRequestCount != 0 ? Math.Max(threadPoolSettings.MaxRequestCount, 100u) : maxRequestCount;
                }

                // Keeps maxRequestCount at least 10. After the lines above it is already at least
                // 100, so this has no effect on the result.
                maxRequestCount = Math.Max(maxRequestCount, 10u);

                m_threadPool = new ApplicationThreadPool((int)minThreadCount, (int)maxRequestCount);
                m_threadPool.PoolName = Application.ApplicationName;
            }

            // The listener starts only when a client listening URL was given, which only the
            // three-argument constructor sets.
            if (IsReverseConnectEnabled)
            {
                ReverseConnectManager.InitializeTransportListener(m_clientListeningUrl);
            }
        }

        /// <summary>
        /// Creates a discovery client for the specified URL.
        /// </summary>
        private DiscoveryClient CreateClient(string discoveryUrl, string transportProfileUri, RequestSettings settings)
        {
            if (!Uri.IsWellFormedUriString(discoveryUrl, UriKind.Absolute))
            {
                throw new ArgumentException("URL does not appear to be valid.", "discoveryUrl");
            }

            Uri discoveryUri = GetDiscoveryUrlFromUrl(new Uri(discoveryUrl), transportProfileUri);

            // The timeout is passed only when positive; otherwise -1 is passed.
            return DiscoveryClient.Create(
                Application,
                GetEndpointConfiguration(settings),
                discoveryUri,
                transportProfileUri,
                m_threadPool,
                null,
                settings != null && settings.OperationTimeout > 0 ? settings.OperationTimeout : -1);
        }

        /// <summary>
        /// Creates a discovery client that uses a reverse connection.
        /// </summary>
        private DiscoveryClient CreateReverseClient(string discoveryUrl, string transportProfileUri, RequestSettings settings)
        {
            if (!IsReverseConnectEnabled)
            {
                throw new NotSupportedException();
            }

            if (!Uri.IsWellFormedUriString(discoveryUrl, UriKind.Absolute))
            {
                throw new ArgumentException("URL does not appear to be valid.", "discoveryUrl");
            }

            // Reverse connections accept only the binary TCP profile or null; any other profile is
            // rejected before a connection group is looked up.
            if (transportProfileUri != null && transportProfileUri != "http://opcfoundation.org/UA-Profile/Transport/uatcp-uasc-uabinary")
            {
                throw new NotSupportedException("Transport Profile is not supported: " + transportProfileUri);
            }

            Uri discoveryUri = GetDiscoveryUrlFromUrl(new Uri(discoveryUrl), transportProfileUri);

            UriBuilder builder = new UriBuilder(discoveryUri);

            // A localhost discovery URL is rewritten to the machine's DNS host name and the query
            // is removed, so this key is used to find the incoming connection group.
            if (SecurityUtils.AreDomainsEqual(discoveryUri.Host, "localhost"))
            {
                builder.Host = Dns.GetHostName();
            }

            builder.Query = null;

            // The group is held in a local for this request; the shared field only records the
            // most recent lookup.
            IncomingReverseConnectionGroup connectionGroup = ReverseConnectManager.GetConnectionGroup(builder.ToString());
            m_connectionGroup = connectionGroup;

            return DiscoveryClient.Create(
                Application,
                GetEndpointConfiguration(settings),
                discoveryUri,
                transportProfileUri,
                m_threadPool,
                connectionGroup,
                settings != null && settings.OperationTimeout > 0 ? settings.OperationTimeout : -1);
        }

        /// <summary>
        /// Releases the resources used by the object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the resources used by the object.
        /// </summary>
        /// <param name="disposing">True if called from Dispose.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Ownership is judged again through Application.ThreadPool. If the application gains a
            // pool after construction, the private pool created here is not disposed.
            if (disposing && Application.ThreadPool == null && m_threadPool != null)
            {
                m_threadPool.Dispose();
                m_threadPool = null;
            }
        }

        #endregion

        #region Public Class Properties

        /// <summary>
        /// Gets the application.
        /// </summary>
        public ApplicationInstanceBase Application { get; private set; }

        /// <summary>
        /// Gets or sets the default request settings.
        /// </summary>
        public RequestSettings DefaultRequestSettings { get; set; }

        /// <summary>
        /// Gets or sets the secure channel timeout.
        /// </summary>
        public int SecureChannelTimeout { get; set; }

        /// <summary>
        /// Gets a value indicating whether reverse connect is enabled.
        /// </summary>
        public bool IsReverseConnectEnabled
        {
            get { return !string.IsNullOrEmpty(m_clientListeningUrl); }
        }

        /// <summary>
        /// Gets or sets the URL the client listens on for reverse connections.
        /// </summary>
        public string ClientListeningUrl
        {
            get
            {
                return m_clientListeningUrl;
            }

            set
            {
                // Null is allowed and disables reverse connect, but a transport listener already
                // started stays running. Any other value starts a listener at once.
                if (value != null && !Uri.IsWellFormedUriString(value, UriKind.RelativeOrAbsolute))
                {
                    throw new ArgumentException("Invalid client url " + value, "ClientUrl");
                }

                m_clientListeningUrl = value;

                if (value != null)
                {
                    ReverseConnectManager.InitializeTransportListener(value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the user data.
        /// </summary>
        public object UserData { get; set; }

        /// <summary>
        /// Gets the reverse connect manager of the application.
        /// </summary>
        private ReverseConnectManager ReverseConnectManager
        {
            get { return Application.ReverseConnectManager; }
        }

        /// <summary>
        /// Raised when an incoming reverse connection is opened.
        /// </summary>
        public event EventHandler<IncomingReverseConnectionGroupUpdateEventArgs> IncomingConnectionOpened
        {
            // The event is forwarded to the application's reverse connect manager, so handlers are
            // shared with every user of that manager and are not tied to this instance.
            add
            {
                ((IIncomingReverseConnectionEvent)ReverseConnectManager).IncomingConnectionOpened += value;
            }
            remove
            {
                ((IIncomingReverseConnectionEvent)ReverseConnectManager).IncomingConnectionOpened -= value;
            }
        }

        /// <summary>
        /// Gets the incoming reverse connections.
        /// </summary>
        public IEnumerable<IncomingReverseConnectionGroup> IncomingReverseConnections
        {
            get { return ((IIncomingReverseConnectionEvent)ReverseConnectManager).IncomingReverseConnections; }
        }

        #endregion

        #region FindServers Methods

        /// <summary>
        /// Invokes the FindServers service.
        /// </summary>
        /// <param name="discoveryUrl">The discovery URL of the server to connect to.</param>
        /// <returns>The list of servers.</returns>
        public List<ApplicationDescription> FindServers(string discoveryUrl)
        {
            IAsyncResult result = BeginFindServers(discoveryUrl, null, null, null, null, null, null);
            return EndFindServers(result);
        }

        /// <summary>
        /// Invokes the FindServers service.
        /// </summary>
        /// <param name="discoveryUrl">The discovery URL of the server to connect to.</param>
        /// <param name="localeIds">The locale ids to make available with the list of servers.</param>
        /// <param name="applicationUris">The application URIs.</param>
        /// <param name="settings">The settings used for the request.</param>
        /// <returns></returns>
        public List<ApplicationDescription> FindServers(string discoveryUrl, List<string> localeIds, List<string> applicationUris, RequestSettings settings)
        {
            IAsyncResult result = BeginFindServers(discoveryUrl, null, localeIds, applicationUris, settings, null, null);
            return EndFindServers(result);
        }

        /// <summary>
        /// Invokes the FindServers service.
        /// </summary>
        /// <param name="discoveryUrl">The discovery URL of the server to connect to.</param>
        /// <param name="transportProfileUri">transport profile to use</param>
        /// <param name="localeIds">The locale ids to make available with the list of servers.</param>
        /// <param name="applicationUris">The application URIs.</param>
        /// <param name="settings">The settings used for the request.</param>
        /// <returns></returns>
        public List<ApplicationDescription> FindServers(string discoveryUrl, string transportProfileUri, List<string> localeIds, List<string> applicationUris, RequestSettings settings)
        {
            IAsyncResult result = BeginFindServers(discoveryUrl, transportProfileUri, localeIds, applicationUris, settings, null, null);
            return EndFindServers(result);
        }

        /// <summary>
        /// Begins an asynchronous operation to call the FindServers service.
        /// </summary>
        /// <param name="discoveryUrl">The discovery URL of the server to connect to.</param>
        /// <param name="localeIds">The locale ids to make available with the list of servers.</param>
        /// <param name="applicationUris">The application URIs.</param>
        /// <param name="settings">The settings used for the request.</param>
        /// <param name="callback">The callback to call when the server returns a response or a timeout occurs.</param>
        /// <param name="userData">User data to store with the async result.</param>
        /// <returns>An async result that must be passed to the async complete method.</returns>
        public IAsyncResult BeginFindServers(
            string discoveryUrl,
            List<string> localeIds,
            List<string> applicationUris,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            return BeginFindServers(discoveryUrl, null, localeIds, applicationUris, settings, callback, userData);
        }

        /// <summary>
        /// Begins an asynchronous operation to call the FindServers service.
        /// </summary>
        /// <param name="discoveryUrl">The discovery URL of the server to connect to.</param>
        /// <param name="transportProfileUri">The transport profile URI</param>
        /// <param name="localeIds">The locale ids to make available with the list of servers.</param>
        /// <param name="applicationUris">The application URIs.</param>
        /// <param name="settings">The settings used for the request.</param>
        /// <param name="callback">The callback to call when the server returns a response or a timeout occurs.</param>
        /// <param name="userData">User data to store with the async result.</param>
        /// <returns>An async result that must be passed to the async complete method.</returns>
        public IAsyncResult BeginFindServers(
            string discoveryUrl,
            string transportProfileUri,
            List<string> localeIds,
            List<string> applicationUris,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Discovery.BeginFindServers(DiscoveryUrl={0})", discoveryUrl);
            }

            try
            {
                RequestHeader header = GetRequestHeader(settings);

                DiscoveryClient client = CreateClient(discoveryUrl, transportProfileUri, settings);

                // The async result timeout comes from the capped header hint, so the wait on this
                // result never exceeds SecureChannelTimeout for a non-negative setting.
                FindServersAsyncResult result = new FindServersAsyncResult(callback, userData, (int)header.TimeoutHint)
                {
                    Client = client, 
                    RequestSettings = settings == null ? DefaultRequestSettings : settings
                };

                result.Client.BeginFindServers(
                    header,
                    discoveryUrl,
                    localeIds != null ? new StringCollection(localeIds) : new StringCollection(),
                    applicationUris != null ? new StringCollection(applicationUris) : new StringCollection(),
                    OnFindServersComplete,
                    result);

                return result;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Discovery.BeginFindServers");
                }
            }
        }

        /// <summary>
        /// Begins an asynchronous operation to call the FindServers service.
        /// </summary>
        /// <param name="discoveryUrl">The discovery URL of the server to connect to.</param>
        /// <param name="callback">The callback to call when the server returns a response or a timeout occurs.</param>
        /// <param name="userData">User data to store with the async result.</param>
        /// <returns>An async result that must be passed to the async complete method.</returns>
        public IAsyncResult BeginFindServers(string discoveryUrl, AsyncCallback callback, object userData)
        {
            return BeginFindServers(discoveryUrl, null, null, null, callback, userData);
        }

        /// <summary>
        /// Completes an asynchronous operation to fetch endpoints from the server.
        /// </summary>
        /// <param name="result">The result returned from a previous BeginFindServers call.</param>
        /// <returns>The list of servers that is returned by the server</returns>
        public List<ApplicationDescription> EndFindServers(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Discovery.EndFindServers()");
            }

            try
            {
                // wait for the operation to complete.
                AsyncResultBase.WaitForComplete(result);

                // Disposing the async result also closes and disposes the per-call client; the
                // client is closed before the results are returned.
                using (FindServersAsyncResult asyncResult = (FindServersAsyncResult)result)
                {
                    // close the connection.
                    asyncResult.Client.Close();
                    asyncResult.Client.Dispose();

                    return asyncResult.Results;
                }
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Discovery.EndFindServers");
                }
            }
        }

        /// <summary>
        /// Handles a complete response to the FindServers operation.
        /// </summary>
        /// <param name="result">The result.</param>
        private void OnFindServersComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Discovery.OnFindServersComplete()");
            }

            // The client's async state is the FindServersAsyncResult passed at Begin, which
            // reverse requests also use through their derived type.
            FindServersAsyncResult asyncResult = (FindServersAsyncResult)result.AsyncState;

            try
            {
                ApplicationDescriptionCollection results = null;

                // end the operation.
                asyncResult.Client.EndFindServers(result, out results);

                // save the result.
                asyncResult.Results = results;
                
                // Set the operation complete.
                asyncResult.OperationCompleted();
            }
            catch (Exception exception)
            {
                // Set the operation fault.
                asyncResult.Fault(exception);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Discovery.OnFindServersComplete");
                }
            }
        }

        /// <summary>
        /// A helper class to keep track of active operations.
        /// </summary>
        private class FindServersAsyncResult : AsyncResultBase
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="FindServersAsyncResult"/> class.
            /// </summary>
            /// <param name="callback">The callback.</param>
            /// <param name="userData">The user data.</param>
            /// <param name="timeout">The timeout</param>
            public FindServersAsyncResult(AsyncCallback callback, object userData, int timeout) 
                : base(callback, userData, timeout)
            {}

            /// <summary>
            /// Gets or sets the client.
            /// </summary>
            /// <value>The client.</value>
            public DiscoveryClient Client { get; set; }

            /// <summary>
            /// Gets or sets the current request settings.
            /// </summary>
            /// <value>The current request settings.</value>
            public RequestSettings RequestSettings { get; set; }

            /// <summary>
            /// Gets or sets the results.
            /// </summary>
            /// <value>The results.</value>
            public List<ApplicationDescription> Results { get; set; }
        }

        #endregion

        #region ReverseFindServers Methods

        /// <summary>
        /// Invokes the ReverseFindServers service.
        /// </summary>
        /// <param name="discoveryUrl">The discovery URL.</param>
        /// <returns>The list of servers.</returns>
        public List<ApplicationDescription> ReverseFindServers(string discoveryUrl)
        {
            IAsyncResult result = BeginReverseFindServers(discoveryUrl, null, null, null, null, null, null);
            return EndReverseFindServers(result);
        }

        /// <summary>
        /// Invokes the ReverseFindServers service.
        /// </summary>
        /// <param name="discoveryUrl">The discovery URL.</param>
        /// <param name="transportProfileUri">transport profile to use</param>
        /// <param name="localeIds">The locale ids to use.</param>
        /// <param name="applicationUris">The application URIs.</param>
        /// <param name="settings">The settings used for the request.</param>
        /// <returns>The list of servers.</returns>
        public List<ApplicationDescription> ReverseFindServers(
            string discoveryUrl,
            string transportProfileUri,
            List<string> localeIds,
            List<string> applicationUris,
            RequestSettings settings)
        {
            IAsyncResult result = BeginReverseFindServers(discoveryUrl, transportProfileUri, localeIds, applicationUris, settings, null, null);
            return EndReverseFindServers(result);
        }

        /// <summary>
        /// Begins an asynchronous operation to call the ReverseFindServers service.
        /// </summary>
        /// <param name="discoveryUrl">The discovery URL.</param>
        /// <param name="transportProfileUri">The transport profile URI</param>
        /// <param name="localeIds">The locale ids to make available with the list of servers.</param>
        /// <param name="applicationUris">The application URIs.</param>
        /// <param name="settings">The settings used for the request.</param>
        /// <param name="callback">The callback to call when the server returns a response or a timeout occurs.</param>
        /// <param name="userData">User data to store with the async result.</param>
        /// <returns>An async result that must be passed to the async complete method.</returns>
        public IAsyncResult BeginReverseFindServers(
            string discoveryUrl,
            string transportProfileUri,
            List<string> localeIds,
            List<string> applicationUris,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Discovery.BeginReverseFindServers(DiscoveryUrl={0})", discoveryUrl);
            }

            try
            {
                if (!IsReverseConnectEnabled)
                {
                    throw new NotSupportedException("BeginReverseFindServers not supported if client transport listener is not initialized.");
                }

                RequestHeader header = GetRequestHeader(settings);

                ReverseFindServersAsyncResult result = new ReverseFindServersAsyncResult(callback, userData, (int)header.TimeoutHint)
                {   
                    Client = null, 
                    RequestSettings = settings == null ? DefaultRequestSettings : settings,
                    DiscoveryUrl = discoveryUrl,
                    TransportProfileUri = transportProfileUri,
                    LocaleIds = localeIds != null ? new StringCollection(localeIds) : new StringCollection(),
                    ApplicationUris = applicationUris != null ? new StringCollection(applicationUris) : new StringCollection()
                };

                // Creating the reverse client may wait for the server to connect, so it runs on
                // the pool and this call returns right away.
                m_threadPool.Queue(result, new ThreadPoolEventHandler(OnCreateClientFindServers));

                return result;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Discovery.BeginReverseFindServers");
                }
            }
        }

        /// <summary>
        /// Begins an asynchronous operation to call the ReverseFindServers service.
        /// </summary>
        /// <param name="discoveryUrl">The discovery URL.</param>
        /// <param name="callback">The callback to call when the server returns a response or a timeout occurs.</param>
        /// <param name="userData">User data to store with the async result.</param>
        /// <returns>An async result that must be passed to the async complete method.</returns>
        public IAsyncResult BeginReverseFindServers(string discoveryUrl, AsyncCallback callback, object userData)
        {
            return BeginReverseFindServers(discoveryUrl, null, null, null, null, callback, userData);
        }

        /// <summary>
        /// Completes an asynchronous operation to fetch endpoints from the server.
        /// </summary>
        /// <param name="result">The result returned from a previous BeginFindServers call.</param>
        /// <returns>The list of servers that is returned by the server</returns>
        public List<ApplicationDescription> EndReverseFindServers(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Discovery.EndReverseFindServers()");
            }

            try
            {
                // The reverse result derives from FindServersAsyncResult, so the ordinary End
                // method can complete it.
                return EndFindServers(result);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Discovery.EndReverseFindServers");
                }
            }
        }

        /// <summary>
        /// Handles a complete response to the OnCreateClientFindServers operation.
        /// </summary>
        /// <param name="state">The state of the result.</param>
        /// <param name="error">The possible error.</param>
        private void OnCreateClientFindServers(object state, StatusCode error)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Discovery.OnCreateClientFindServers");
            }

            try
            {
                // When the pool reports an error, the method returns without faulting the result,
                // so a waiting End call finishes only through the result's own timeout.
                if (error.IsBad())
                {
                    return;
                }

                ReverseFindServersAsyncResult result = state as ReverseFindServersAsyncResult;

                if (result != null)
                {
                    // Failures in creating the client or sending the request are reported as a
                    // fault on the result by the catch below.
                    result.Client = CreateReverseClient(result.DiscoveryUrl, result.TransportProfileUri, result.RequestSettings);

                    RequestHeader header = GetRequestHeader(result.RequestSettings);
                    result.Client.BeginFindServers(header, result.DiscoveryUrl, result.LocaleIds, result.ApplicationUris, OnFindServersComplete, result);
                }
            }
            catch (Exception exception)
            {
                AsyncResultBase result = state as AsyncResultBase;

                if (result != null)
                {
                    result.Fault(exception);
                }
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Discovery.OnCreateClientGetEndpoints");
                }
            }
        }

        /// <summary>
        /// A helper class to keep track of active operations.
        /// </summary>
        private class ReverseFindServersAsyncResult : FindServersAsyncResult
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="ReverseFindServersAsyncResult"/> class.
            /// </summary>
            /// <param name="callback">The callback.</param>
            /// <param name="userData">The user data.</param>
            /// <param name="timeout">The timeout.</param>
            public ReverseFindServersAsyncResult(AsyncCallback callback, object userData, int timeout)
                : base(callback, userData, timeout)
            {
            }

            /// <summary>
            /// Gets or sets the discovery URL.
            /// </summary>
            /// <value>The discovery URL.</value>
            public string DiscoveryUrl { get; set; }

            /// <summary>
            /// Gets or sets the transport profile URI.
            /// </summary>
            /// <value>The transport profile URI.</value>
            public string TransportProfileUri { get; set; }

            /// <summary>
            /// Gets or sets the locale IDs.
            /// </summary>
            /// <value>The locale IDs.</value>
            public StringCollection LocaleIds { get; set; }

            /// <summary>
            /// Gets or sets the application URIs.
            /// </summary>
            /// <value>The application URIs.</value>
            public StringCollection ApplicationUris { get; set; }
        }

        #endregion

        #region GetEndpoints Methods

        /// <summary>
        /// Invokes the GetEndpoints service.
        /// </summary>
        /// <param name="discoveryUrl">The discovery URL.</param>
        /// <returns>The endpoints.</returns>
        public List<EndpointDescription> GetEndpoints(string discoveryUrl)
        {
            IAsyncResult result = BeginGetEndpoints(discoveryUrl, null, null, null, null, null, null);
            return EndGetEndpoints(result);
        }

        /// <summary>
        /// Invokes the GetEndpoints service.
        /// </summary>
        /// <param name="discoveryUrl">The discovery URL.</param>
        /// <param name="localeIds">The locale ids to make available with the list of servers.</param>
        /// <param name="profileUris">The profile URIs to return.</param>
        /// <param name="settings">The settings used for the request.</param>
        /// <returns></returns>
        public List<EndpointDescription> GetEndpoints(string discoveryUrl, List<string> localeIds, List<string> profileUris, RequestSettings settings)
        {
            IAsyncResult result = BeginGetEndpoints(discoveryUrl, null, localeIds, profileUris, settings, null, null);
            return EndGetEndpoints(result);
        }

        /// <summary>
        /// Invokes the GetEndpoints service.
        /// </summary>
        /// <param name="discoveryUrl">The discovery URL.</param>
        /// <param name="transportProfileUri">transport profile to use</param>
        /// <param name="localeIds">The locale ids to make available with the list of servers.</param>
        /// <param name="profileUris">The profile URIs to return.</param>
        /// <param name="settings">The settings used for the request.</param>
        /// <returns></returns>
        public List<EndpointDescription> GetEndpoints(string discoveryUrl, string transportProfileUri, List<string> localeIds, List<string> profileUris, RequestSettings settings)
        {
            IAsyncResult result = BeginGetEndpoints(discoveryUrl, transportProfileUri, localeIds, profileUris, settings, null, null);
            return EndGetEndpoints(result);
        }

        /// <summary>
        /// Begins an asynchronous operation to fetch endpoints from the server.
        /// </summary>
        /// <param name="discoveryUrl">The discovry endpoint URL.</param>
        /// <param name="localeIds">The locale ids to make available with the list of servers.</param>
        /// <param name="profileUris">The profile URIs to return.</param>
        /// <param name="settings">The settings used for the request.</param>
        /// <param name="callback">The callback to call when the server returns a response or a timeout occurs.</param>
        /// <param name="userData">User data to store with the async result.</param>
        /// <returns>An async result that must be passed to the async complete method.</returns>
        public IAsyncResult BeginGetEndpoints(
                string discoveryUrl,
            List<string> localeIds, 
            List<string> profileUris, 
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            return BeginGetEndpoints(discoveryUrl, null, localeIds, profileUris, settings, callback, userData);
        }

        /// <summary>
        /// Begins an asynchronous operation to fetch endpoints from the server.
        /// </summary>
        /// <param name="discoveryUrl">The discovry endpoint URL.</param>
        /// <param name="transportProfileUri">transport profile to use</param>
        /// <param name="localeIds">The locale ids to make available with the list of servers.</param>
        /// <param name="profileUris">The profile URIs to return.</param>
        /// <param name="settings">The settings used for the request.</param>
        /// <param name="callback">The callback to call when the server returns a response or a timeout occurs.</param>
        /// <param name="userData">User data to store with the async result.</param>
        /// <returns>An async result that must be passed to the async complete method.</returns>
        public IAsyncResult BeginGetEndpoints(
            string discoveryUrl, 
            string transportProfileUri, 
            List<string> localeIds, 
            List<string> profileUris, 
            RequestSettings settings, 
            AsyncCallback callback, 
            object userData)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Discovery.BeginGetEndpoints(DiscoveryUrl={0})", discoveryUrl);
            }

            try
            {
                RequestHeader header = GetRequestHeader(settings);

                DiscoveryClient client = CreateClient(discoveryUrl, transportProfileUri, settings);

                // Dummy discoveryUrl is set in some tools
                if (string.IsNullOrEmpty(discoveryUrl))
                {
                    EndpointDescription endpoint = client.EndpointDescription;

                    if (endpoint != null)
                    {
                        discoveryUrl = endpoint.EndpointUrl;
                    }
                }

                Uri discoveryUri = GetDiscoveryUrlFromUrl(new Uri(discoveryUrl), transportProfileUri);

                GetEndpointsAsyncResult result = new GetEndpointsAsyncResult(callback, userData, (int)header.TimeoutHint) 
                {   
                    Client = client, 
                    DiscoveryUri = discoveryUri,
                    RequestSettings = settings == null ? DefaultRequestSettings : settings
                };

                result.Client.BeginGetEndpoints(
                    header,
                    discoveryUrl,
                    localeIds != null ? new StringCollection(localeIds) : new StringCollection(),
                    profileUris != null ? new StringCollection(profileUris) : new StringCollection(),
                    OnGetEndpointsComplete,
                    result);

                return result;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Discovery.BeginGetEndpoints");
                }
            }
        }

        /// <summary>
        /// Begins an asynchronous operation to fetch endpoints from the server.
        /// </summary>
        /// <param name="discoveryUrl">The discovery URL.</param>
        /// <param name="callback">The callback to call when the server returns a response or a timeout occurs.</param>
        /// <param name="userData">User data to store with the async result.</param>
        /// <returns>An async result that must be passed to the async complete method.</returns>
        public IAsyncResult BeginGetEndpoints(string discoveryUrl, AsyncCallback callback, object userData)
        {
            return BeginGetEndpoints(discoveryUrl, null, null, null, null, callback, userData);
        }

        /// <summary>
        /// Completes an asynchronous operation to fetch endpoints from the server.
        /// </summary>
        /// <param name="result">The result returned from a previous BeginGetEndpoints call.</param>
        /// <returns>An array of endpoints for the server.</returns>
        public List<EndpointDescription> EndGetEndpoints(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Discovery.EndGetEndpoints()");
            }

            try
            {
                // wait for the operation to complete.
                AsyncResultBase.WaitForComplete(result);

                GetEndpointsAsyncResult asyncResult = (GetEndpointsAsyncResult)result;

                // The timeout is lowered to 2 s before Close, so closing an unresponsive server
                // does not block for the full operation timeout.
                asyncResult.Client.DefaultOperationTimeout = 2000;
                // close the connection.
                asyncResult.Client.Close();
                asyncResult.Client.Dispose();

                return asyncResult.Results;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Discovery.EndGetEndpoints");
                }
            }
        }

        /// <summary>
        /// Handles a complete response to the GetEndpoints operation.
        /// </summary>
        /// <param name="result">The result.</param>
        private void OnGetEndpointsComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Discovery.OnGetEndpointsComplete()");
            }

            GetEndpointsAsyncResult asyncResult = (GetEndpointsAsyncResult)result.AsyncState;

            try
            {
                EndpointDescriptionCollection results = null;

                // end the operation.
                asyncResult.Client.EndGetEndpoints(result, out results);

                // Results are normalized before they are traced or stored, so callers and trace
                // output see the same profile URIs.
                foreach (EndpointDescription endpoint in results)
                {
                    endpoint.TransportProfileUri = TransportProfiles.NormalizeUri(endpoint.TransportProfileUri);
                }

                if (TraceBase<TraceClientModuleInfo>.IncludeData)
                {
                    TraceBlock block = TraceBase<TraceClientModuleInfo>.StartDataBlock();
                    TraceBase<TraceClientModuleInfo>.Data(block, "Discovery.OnGetEndpointsComplete {");
                    foreach (EndpointDescription endpoint in results)
                    {
                        TraceBase<TraceClientModuleInfo>.Data(block, "   Endpoint {");
                        TraceBase<TraceClientModuleInfo>.Data(block, "      EndpointUrl = {0}", endpoint.EndpointUrl);
                        TraceBase<TraceClientModuleInfo>.Data(block, "      SecurityLevel = {0}", endpoint.SecurityLevel);
                        TraceBase<TraceClientModuleInfo>.Data(block, "      SecurityMode = {0}", endpoint.SecurityMode);
                        TraceBase<TraceClientModuleInfo>.Data(block, "      SecurityPolicyUri = {0}", endpoint.SecurityPolicyUri);
                        TraceBase<TraceClientModuleInfo>.Data(block, "      TransportProfileUri = {0}", endpoint.TransportProfileUri);
                        TraceBase<TraceClientModuleInfo>.Data(block, "   }");
                    }
                    TraceBase<TraceClientModuleInfo>.Data(block, "}");
                    TraceBase<TraceClientModuleInfo>.EndDataBlock(block);
                }

                // save the result.
                asyncResult.Results = results;
                
                // Set the operation complete.
                asyncResult.OperationCompleted();
            }
            catch (Exception exception)
            {
                // Set the operation fault.
                asyncResult.Fault(exception);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Discovery.OnGetEndpointsComplete");
                }
            }
        }

        /// <summary>
        /// A helper class to keep track of active operations.
        /// </summary>
        private class GetEndpointsAsyncResult : AsyncResultBase
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="GetEndpointsAsyncResult"/> class.
            /// </summary>
            /// <param name="callback">The callback.</param>
            /// <param name="userData">The user data.</param>
            /// <param name="timeout">The timeout.</param>
            public GetEndpointsAsyncResult(AsyncCallback callback, object userData, int timeout) 
                : base(callback, userData, timeout)
            {}

            /// <summary>
            /// Gets or sets the client.
            /// </summary>
            /// <value>The client.</value>
            public DiscoveryClient Client { get; set; }

            /// <summary>
            /// Gets or sets the request Settings.
            /// </summary>
            /// <value>The request settings.</value>
            public RequestSettings RequestSettings { get; set; }

            /// <summary>
            /// Gets or sets the discovery URL
            /// </summary>
            /// <value>The discovery URL.</value>
            public Uri DiscoveryUri { get; set; }

            /// <summary>
            /// Gets or sets the results.
            /// </summary>
            /// <value>The results.</value>
            public List<EndpointDescription> Results { get; set; }
        }

        #endregion

        #region ReverseGetEndpoints Methods

        /// <summary>
        /// Invokes the ReverseGetEndpoints service.
        /// </summary>
        /// <param name="discoveryUrl">The discovery URL.</param>
        /// <returns>The endpoints.</returns>
        public List<EndpointDescription> ReverseGetEndpoints(string discoveryUrl)
        {
            IAsyncResult result = BeginReverseGetEndpoints(discoveryUrl, null, null, null, null, null, null);
            return EndReverseGetEndpoints(result);
        }

        /// <summary>
        /// Invokes the ReverseGetEndpoints service.
        /// </summary>
        /// <param name="discoveryUrl">The discovery URL.</param>
        /// <param name="localeIds">The locale ids to make available with the list of servers.</param>
        /// <param name="profileUris">The profile URIs to return.</param>
        /// <param name="settings">The settings used for the request.</param>
        /// <returns>The endpoints.</returns>
        public List<EndpointDescription> ReverseGetEndpoints(
            string discoveryUrl,
            List<string> localeIds,
            List<string> profileUris,
            RequestSettings settings)
        {
            IAsyncResult result = BeginReverseGetEndpoints(discoveryUrl, null, localeIds, profileUris, settings, null, null);
            return EndReverseGetEndpoints(result);
        }

        /// <summary>
        /// Invokes the ReverseGetEndpoints service.
        /// </summary>
        /// <param name="discoveryUrl">The discovery URL.</param>
        /// <param name="transportProfileUri">transport profile to use</param>
        /// <param name="localeIds">The locale ids to make available with the list of servers.</param>
        /// <param name="profileUris">The profile URIs to return.</param>
        /// <param name="settings">The settings used for the request.</param>
        /// <returns>The endpoints.</returns>
        public List<EndpointDescription> ReverseGetEndpoints(
            string discoveryUrl, 
            string transportProfileUri, 
            List<string> localeIds, 
            List<string> profileUris, 
            RequestSettings settings)
        {
            IAsyncResult result = BeginReverseGetEndpoints(discoveryUrl, transportProfileUri, localeIds, profileUris, settings, null, null);
            return EndReverseGetEndpoints(result);
        }

        /// <summary>
        /// Begins an asynchronous operation to fetch endpoints from the server.
        /// </summary>
        /// <param name="discoveryUrl">The discovery URL.</param>
        /// <param name="localeIds">The locale ids to make available with the list of servers.</param>
        /// <param name="profileUris">The profile URIs to return.</param>
        /// <param name="settings">The settings used for the request.</param>
        /// <param name="callback">The callback to call when the server returns a response or a timeout occurs.</param>
        /// <param name="userData">User data to store with the async result.</param>
        /// <returns>An async result that must be passed to the async complete method.</returns>
        public IAsyncResult BeginReverseGetEndpoints(
            string discoveryUrl, 
            List<string> localeIds, 
            List<string> profileUris, 
            RequestSettings settings, 
            AsyncCallback callback, 
            object userData)
        {
            return BeginReverseGetEndpoints(discoveryUrl, null, localeIds, profileUris, settings, callback, userData);
        }

        /// <summary>
        /// Begins an asynchronous operation to fetch endpoints from the server.
        /// </summary>
        /// <param name="discoveryUrl">The discovery URL.</param>
        /// <param name="transportProfileUri">The transport profile URI</param>
        /// <param name="localeIds">The locale ids to make available with the list of servers.</param>
        /// <param name="profileUris">The profile URIs to return.</param>
        /// <param name="settings">The settings used for the request.</param>
        /// <param name="callback">The callback to call when the server returns a response or a timeout occurs.</param>
        /// <param name="userData">User data to store with the async result.</param>
        /// <returns>An async result that must be passed to the async complete method.</returns>
        public IAsyncResult BeginReverseGetEndpoints(
            string discoveryUrl, 
            string transportProfileUri, 
            List<string> localeIds, 
            List<string> profileUris, 
            RequestSettings settings, 
            AsyncCallback callback, 
            object userData)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Discovery.BeginGetEndpoints(DiscoveryUrl={0})", discoveryUrl);
            }

            try
            {
                if (!IsReverseConnectEnabled)
                {
                    throw new NotSupportedException("ReverseGetEndpoints not supported if clientUrl is not set in the constructor");
                }

                // The URL is parsed here on the calling thread, so a malformed reverse URL throws
                // from Begin instead of faulting the async result.
                Uri discoveryUri = GetDiscoveryUrlFromUrl(new Uri(discoveryUrl), transportProfileUri);

                RequestHeader header = GetRequestHeader(settings);

                ReverseGetEndpointsAsyncResult result = new ReverseGetEndpointsAsyncResult(callback, userData, (int)header.TimeoutHint)
                {
                    Client = null,
                    DiscoveryUri = discoveryUri, 
                    DiscoveryUrl = discoveryUrl,
                    TransportProfileUri = transportProfileUri,
                    LocalIds = localeIds != null ? new StringCollection(localeIds) : new StringCollection(),
                    ProfileIds = profileUris != null ? new StringCollection(profileUris) : new StringCollection(),
                    RequestSettings = settings == null ? DefaultRequestSettings : settings
                };

                // The client is created on the pool, because a reverse connection needs the server
                // to connect first.
                m_threadPool.Queue(result, new ThreadPoolEventHandler(OnCreateClientGetEndpoints));

                return result;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Discovery.BeginGetEndpoints");
                }
            }
        }

        /// <summary>
        /// Handles a complete response to the ReverseGetEndpoints operation.
        /// </summary>
        /// <param name="state">The state of the result.</param>
        /// <param name="error">The possible error.</param>
        private void OnCreateClientGetEndpoints(object state, StatusCode error)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Discovery.OnCreateClientGetEndpoints");
            }

            try
            {
                // A bad pool status returns without faulting the result; the result then completes
                // only by its own timeout.
                if (error.IsBad())
                {
                    return;
                }

                ReverseGetEndpointsAsyncResult result = state as ReverseGetEndpointsAsyncResult;

                if (result != null )
                {
                    result.Client = CreateReverseClient(result.DiscoveryUrl, result.TransportProfileUri, result.RequestSettings);

                    RequestHeader header = GetRequestHeader(result.RequestSettings);
                    result.Client.BeginGetEndpoints(header, result.DiscoveryUrl, result.LocalIds, result.ProfileIds, OnGetEndpointsComplete, result); 
                }
            }
            catch (Exception exception)
            {
                AsyncResultBase result = state as AsyncResultBase;

                if (result != null)
                {
                    result.Fault(exception);
                }
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Discovery.OnCreateClientGetEndpoints");
                }
            }
        }

        /// <summary>
        /// Begins an asynchronous operation to fetch endpoints from the server.
        /// </summary>
        /// <param name="discoveryUrl">The discovery URL.</param>
        /// <param name="callback">The callback to call when the server returns a response or a timeout occurs.</param>
        /// <param name="userData">User data to store with the async result.</param>
        /// <returns>An async result that must be passed to the async complete method.</returns>
        public IAsyncResult BeginReverseGetEndpoints(string discoveryUrl, AsyncCallback callback, object userData)
        {
            return BeginReverseGetEndpoints(discoveryUrl, null, null, null, null, callback, userData);
        }

        /// <summary>
        /// Completes an asynchronous operation to fetch endpoints from the server.
        /// </summary>
        /// <param name="result">The result returned from a previous BeginReverseGetEndpoints call.</param>
        /// <returns>An array of endpoints for the server.</returns>
        public List<EndpointDescription> EndReverseGetEndpoints(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Discovery.EndReverseGetEndpoints()");
            }

            try
            {
                // The reverse result derives from GetEndpointsAsyncResult, so the normal End
                // method can complete it.
                return EndGetEndpoints(result);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Discovery.EndReverseGetEndpoints");
                }
            }
        }

        /// <summary>
        /// A helper class to keep track of active operations.
        /// </summary>
        private class ReverseGetEndpointsAsyncResult : GetEndpointsAsyncResult
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="ReverseGetEndpointsAsyncResult"/> class.
            /// </summary>
            /// <param name="callback">The callback.</param>
            /// <param name="userData">The user data.</param>
            /// <param name="timeout">The timeout.</param>
            public ReverseGetEndpointsAsyncResult(AsyncCallback callback, object userData, int timeout)
                : base(callback, userData, timeout)
            {
            }

            /// <summary>
            /// Gets or sets the discovery URL.
            /// </summary>
            /// <value>The discovery URL.</value>
            public string DiscoveryUrl { get; set; }

            /// <summary>
            /// Gets or sets the transport profile URI.
            /// </summary>
            /// <value>The transport profile URI.</value>
            public string TransportProfileUri { get; set; }

            /// <summary>
            /// Gets or sets the local IDs.
            /// </summary>
            /// <value>The local IDs.</value>
            public StringCollection LocalIds { get; set; }

            /// <summary>
            /// Gets or sets the profile IDs.
            /// </summary>
            /// <value>The profile IDs.</value>
            public StringCollection ProfileIds { get; set; }
        }

        #endregion

        #region FindServersOnNetwork Methods

        /// <summary>
        /// Invokes the FindServersOnNetwork service.
        /// </summary>
        /// <param name="discoveryUrl">The discovery URL of the server to connect to.</param>
        /// <returns>The list of servers.</returns>
        public List<ServerOnNetwork> FindServersOnNetwork(string discoveryUrl)
        {
            DateTime lastCounterResetTime;

            // A starting record ID of 0 and a maximum of 0 are passed on as they are; with this
            // overload the reset time is discarded.
            IAsyncResult result = BeginFindServersOnNetwork(discoveryUrl, null, 0, 0, null, null, null, null);
            return EndFindServersOnNetwork(result, out lastCounterResetTime);
        }

        /// <summary>
        /// Invokes the FindServersOnNetwork service.
        /// </summary>
        /// <param name="discoveryUrl">The discovery URL of the server to connect to.</param>
        /// <param name="startingRecordId">The starting record id.</param>
        /// <param name="maxRecordsToReturn">The maximum number of records to return.</param>
        /// <param name="serverCapabilityFilter">The server capability filter.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="lastCounterResetTime">The last counter reset time.</param>
        /// <returns></returns>
        public List<ServerOnNetwork> FindServersOnNetwork(
            string discoveryUrl, 
            uint startingRecordId, 
            uint maxRecordsToReturn,
            IList<string> serverCapabilityFilter, 
            RequestSettings settings, 
            out DateTime lastCounterResetTime)
        {
            IAsyncResult result = BeginFindServersOnNetwork(
                discoveryUrl, 
                null, 
                startingRecordId, 
                maxRecordsToReturn, 
                serverCapabilityFilter, 
                settings, 
                null, 
                null);

            return EndFindServersOnNetwork(result, out lastCounterResetTime);
        }

        /// <summary>
        /// Invokes the FindServersOnNetwork service.
        /// </summary>
        /// <param name="discoveryUrl">The discovery URL of the server to connect to.</param>
        /// <param name="transportProfileUri">The transport profile URI.</param>
        /// <param name="startingRecordId">The starting record id.</param>
        /// <param name="maxRecordsToReturn">The maximum number of records to return.</param>
        /// <param name="serverCapabilityFilter">The server capability filter.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="lastCounterResetTime">The last counter reset time.</param>
        /// <returns></returns>
        public List<ServerOnNetwork> FindServersOnNetwork(
            string discoveryUrl, 
            string transportProfileUri,
            uint startingRecordId, 
            uint maxRecordsToReturn,
            IList<string> serverCapabilityFilter,
            RequestSettings settings, 
            out DateTime lastCounterResetTime)
        {
            IAsyncResult result = BeginFindServersOnNetwork(
                discoveryUrl,
                transportProfileUri,
                startingRecordId, 
                maxRecordsToReturn, 
                serverCapabilityFilter, 
                settings, 
                null, 
                null);

            return EndFindServersOnNetwork(result, out lastCounterResetTime);
        }

        /// <summary>
        /// Begins an asynchronous operation to call the FindServersOnNetwork service.
        /// </summary>
        /// <param name="discoveryUrl">The discovery URL of the server to connect to.</param>
        /// <param name="startingRecordId">The starting record id.</param>
        /// <param name="maxRecordsToReturn">The maximum number of records to return.</param>
        /// <param name="serverCapabilityFilter">The server capability filter.</param>
        /// <param name="settings">The settings used for the request.</param>
        /// <param name="callback">The callback to call when the server returns a response or a timeout occurs.</param>
        /// <param name="userData">User data to store with the async result.</param>
        /// <returns>An async result that must be passed to the async complete method.</returns>
        public IAsyncResult BeginFindServersOnNetwork(
                string discoveryUrl,
                uint startingRecordId, 
                uint maxRecordsToReturn,
                IList<string> serverCapabilityFilter,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            return BeginFindServersOnNetwork(
                discoveryUrl,
                null,
                startingRecordId, 
                maxRecordsToReturn, 
                serverCapabilityFilter, 
                settings, 
                callback, 
                userData);
        }

        /// <summary>
        /// Begins an asynchronous operation to call the FindServersOnNetwork service.
        /// </summary>
        /// <param name="discoveryUrl">The discovery URL of the server to connect to.</param>
        /// <param name="transportProfileUri">The transport profile URI</param>
        /// <param name="startingRecordId">The starting record id.</param>
        /// <param name="maxRecordsToReturn">The maximum number of records to return.</param>
        /// <param name="serverCapabilityFilter">The server capability filter.</param>
        /// <param name="settings">The settings used for the request.</param>
        /// <param name="callback">The callback to call when the server returns a response or a timeout occurs.</param>
        /// <param name="userData">User data to store with the async result.</param>
        /// <returns>An async result that must be passed to the async complete method.</returns>
        public IAsyncResult BeginFindServersOnNetwork(
            string discoveryUrl,
            string transportProfileUri,
            uint startingRecordId,
            uint maxRecordsToReturn,
            IList<string> serverCapabilityFilter,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Discovery.BeginFindServersOnNetwork(DiscoveryUrl={0})", discoveryUrl);
            }

            try
            {
                RequestHeader header = GetRequestHeader(settings);

                DiscoveryClient client = CreateClient(discoveryUrl, transportProfileUri, settings);

                FindServersOnNetworkAsyncResult result = new FindServersOnNetworkAsyncResult(callback, userData, (int)header.TimeoutHint)
                {
                    Client = client,
                    RequestSettings = settings == null ? DefaultRequestSettings : settings
                };

                result.Client.BeginFindServersOnNetwork(
                    header,
                    startingRecordId, 
                    maxRecordsToReturn, 
                    serverCapabilityFilter != null ? new StringCollection(serverCapabilityFilter) : new StringCollection(),
                    OnFindServersOnNetworkComplete,
                    result);

                return result;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Discovery.BeginFindServersOnNetwork");
                }
            }
        }

        /// <summary>
        /// Begins an asynchronous operation to call the FindServersOnNetwork service.
        /// </summary>
        /// <param name="discoveryUrl">The discovery URL of the server to connect to.</param>
        /// <param name="callback">The callback to call when the server returns a response or a timeout occurs.</param>
        /// <param name="userData">User data to store with the async result.</param>
        /// <returns>An async result that must be passed to the async complete method.</returns>
        public IAsyncResult BeginFindServersOnNetwork(string discoveryUrl, AsyncCallback callback, object userData)
        {
            return BeginFindServersOnNetwork(discoveryUrl, 0, 0, null, null, callback, userData);
        }

        /// <summary>
        /// Completes an asynchronous operation to fetch endpoints from the server.
        /// </summary>
        /// <param name="result">The result returned from a previous BeginFindServersOnNetwork call.</param>
        /// <param name="lastCounterResetTime">The last counter reset time.</param>
        /// <returns>The list of servers that is returned by the server</returns>
        public List<ServerOnNetwork> EndFindServersOnNetwork(IAsyncResult result, out DateTime lastCounterResetTime)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Discovery.EndFindServersOnNetwork()");
            }

            try
            {
                // wait for the operation to complete.
                AsyncResultBase.WaitForComplete(result);

                FindServersOnNetworkAsyncResult findServersOnNetworkAsyncResult = (FindServersOnNetworkAsyncResult)result;

                // The timeout is reduced to 2 s before Close, so a stalled server cannot hold up
                // completion.
                findServersOnNetworkAsyncResult.Client.DefaultOperationTimeout = 2000;

                // close the connection.
                findServersOnNetworkAsyncResult.Client.Close();
                findServersOnNetworkAsyncResult.Client.Dispose();

                lastCounterResetTime = findServersOnNetworkAsyncResult.LastCounterResetTime;

                return findServersOnNetworkAsyncResult.Results;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Discovery.EndFindServersOnNetwork");
                }
            }
        }

        /// <summary>
        /// Handles a complete response to the OnFindServersOnNetworkComplete operation.
        /// </summary>
        /// <param name="result">The result.</param>
        private void OnFindServersOnNetworkComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Discovery.OnFindServersOnNetworkComplete()");
            }

            FindServersOnNetworkAsyncResult asyncResult = (FindServersOnNetworkAsyncResult)result.AsyncState;

            try
            {
                DateTime lastCounterResetTime;
                ServerOnNetworkCollection results = null;

                // end the operation.
                asyncResult.Client.EndFindServersOnNetwork(result, out lastCounterResetTime, out results);

                asyncResult.LastCounterResetTime = lastCounterResetTime;
                asyncResult.Results = results;

                // Set the operation complete.
                asyncResult.OperationCompleted();
            }
            catch (Exception exception)
            {
                // Set the operation fault.
                asyncResult.Fault(exception);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Discovery.OnFindServersOnNetworkComplete");
                }
            }
        }

        /// <summary>
        /// A helper class to keep track of active operations.
        /// </summary>
        private class FindServersOnNetworkAsyncResult : AsyncResultBase
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="FindServersOnNetworkAsyncResult"/> class.
            /// </summary>
            /// <param name="callback">The callback.</param>
            /// <param name="userData">The user data.</param>
            /// <param name="timeout">The timeout</param>
            public FindServersOnNetworkAsyncResult(AsyncCallback callback, object userData, int timeout) 
                : base(callback, userData, timeout)
            {}

            /// <summary>
            /// Gets or sets the client.
            /// </summary>
            /// <value>The client.</value>
            public DiscoveryClient Client { get; set; }

            /// <summary>
            /// Gets or sets the request Settings.
            /// </summary>
            /// <value>The request settings.</value>
            public RequestSettings RequestSettings { get; set; }

            /// <summary>
            /// Gets or sets the last counter reset time.
            /// </summary>
            /// <value>The last counter reset time.</value>
            public DateTime LastCounterResetTime { get; set; }

            /// <summary>
            /// Gets or sets the results.
            /// </summary>
            /// <value>The results.</value>
            public List<ServerOnNetwork> Results { get; set; }
        }

        #endregion

        #region ReverseFindServersOnNetwork Methods

        /// <summary>
        /// Invokes the ReverseFindServersOnNetwork service.
        /// </summary>
        /// <param name="discoveryUrl">The discovery URL of the server to connect to.</param>
        /// <returns>The list of servers.</returns>
        public List<ServerOnNetwork> ReverseFindServersOnNetwork(string discoveryUrl)
        {
            DateTime lastCounterResetTime;

            IAsyncResult result = BeginReverseFindServersOnNetwork(discoveryUrl, null, 0, 0, null, null, null, null);
            return EndReverseFindServersOnNetwork(result, out lastCounterResetTime);
        }

        /// <summary>
        /// Invokes the ReverseFindServersOnNetwork service.
        /// </summary>
        /// <param name="discoveryUrl">The discovery URL of the server to connect to.</param>
        /// <param name="transportProfileUri">The transport profile URI.</param>
        /// <param name="startingRecordId">The starting record id.</param>
        /// <param name="maxRecordsToReturn">The maximum number of records to return.</param>
        /// <param name="serverCapabilityFilter">The server capability filter.</param>
        /// <param name="settings">The settings used for the request.</param>
        /// <param name="lastCounterResetTime">The last counter reset time.</param>
        /// <returns></returns>
        public List<ServerOnNetwork> ReverseFindServersOnNetwork(
            string discoveryUrl,
            string transportProfileUri,
            uint startingRecordId, 
            uint maxRecordsToReturn,
            IList<string> serverCapabilityFilter, 
            RequestSettings settings, 
            out DateTime lastCounterResetTime)
        {
            IAsyncResult result = BeginReverseFindServersOnNetwork(
                discoveryUrl,
                transportProfileUri,
                startingRecordId, 
                maxRecordsToReturn,
                serverCapabilityFilter,
                settings, 
                null, 
                null);

            return EndReverseFindServersOnNetwork(result, out lastCounterResetTime);
        }
        
        /// <summary>
        /// Begins an asynchronous operation to call the ReverseFindServersOnNetwork service.
        /// </summary>
        /// <param name="discoveryUrl">The discovery URL of the server to connect to.</param>
        /// <param name="transportProfileUri">The transport profile URI</param>
        /// <param name="startingRecordId">The starting record id.</param>
        /// <param name="maxRecordsToReturn">The maximum number of records to return.</param>
        /// <param name="serverCapabilityFilter">The server capability filter.</param>
        /// <param name="settings">The settings used for the request.</param>
        /// <param name="callback">The callback to call when the server returns a response or a timeout occurs.</param>
        /// <param name="userData">User data to store with the async result.</param>
        /// <returns>An async result that must be passed to the async complete method.</returns>
        public IAsyncResult BeginReverseFindServersOnNetwork(
            string discoveryUrl,
            string transportProfileUri,
            uint startingRecordId,
            uint maxRecordsToReturn,
            IList<string> serverCapabilityFilter,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Discovery.BeginReverseFindServersOnNetwork(DiscoveryUrl={0})", discoveryUrl);
            }

            try
            {
                if (!IsReverseConnectEnabled)
                {
                    throw new NotSupportedException("BeginReverseFindServersOnNetwork not supported if client transport listener is not initialized.");
                }

                RequestHeader header = GetRequestHeader(settings);

                ReverseFindServersOnNetworkAsyncResult result = new ReverseFindServersOnNetworkAsyncResult(callback, userData, (int)header.TimeoutHint)
                {
                    Client = null,
                    RequestSettings = settings == null ? DefaultRequestSettings : settings,
                    DiscoveryUrl = discoveryUrl,
                    TransportProfileUri = transportProfileUri,
                    StartingRecordId = startingRecordId,
                    MaxRecordsToReturn = maxRecordsToReturn,
                    ServerCapabilityFilter = serverCapabilityFilter != null ? new StringCollection(serverCapabilityFilter) : new StringCollection()
                };

                // As with the other reverse calls, the client is created and the request sent on a
                // pool thread.
                m_threadPool.Queue(result, new ThreadPoolEventHandler(OnCreateClientFindServersOnNetwork));

                return result;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Discovery.BeginReverseFindServersOnNetwork");
                }
            }
        }

        /// <summary>
        /// Begins an asynchronous operation to call the FindServersOnNetwork service.
        /// </summary>
        /// <param name="discoveryUrl">The discovery URL of the server to connect to.</param>
        /// <param name="callback">The callback to call when the server returns a response or a timeout occurs.</param>
        /// <param name="userData">User data to store with the async result.</param>
        /// <returns>An async result that must be passed to the async complete method.</returns>
        public IAsyncResult BeginReverseFindServersOnNetwork(string discoveryUrl, AsyncCallback callback, object userData)
        {
            return BeginReverseFindServersOnNetwork(discoveryUrl, null, 0, 0, null, null, callback, userData);
        }

        /// <summary>
        /// Completes an asynchronous operation to fetch endpoints from the server.
        /// </summary>
        /// <param name="result">The result returned from a previous BeginReverseFindServersOnNetwork call.</param>
        /// <param name="lastCounterResetTime">The last counter reset time.</param>
        /// <returns>The list of servers that is returned by the server</returns>
        public List<ServerOnNetwork> EndReverseFindServersOnNetwork(IAsyncResult result, out DateTime lastCounterResetTime)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Discovery.EndReverseFindServersOnNetwork()");
            }

            try
            {
                // The derived reverse result is completed by the non-reverse End method.
                return EndFindServersOnNetwork(result, out lastCounterResetTime);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Discovery.EndReverseFindServersOnNetwork");
                }
            }
        }

        /// <summary>
        /// Handles a complete response to the OnCreateClientFindServersOnNetwork operation.
        /// </summary>
        /// <param name="state">The state of the result.</param>
        /// <param name="error">The possible error.</param>
        private void OnCreateClientFindServersOnNetwork(object state, StatusCode error)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Discovery.OnCreateClientFindServersOnNetwork");
            }

            try
            {
                // On a bad pool status no fault is reported, and the waiting End call relies on
                // the result timeout.
                if (error.IsBad())
                {
                    return;
                }

                ReverseFindServersOnNetworkAsyncResult result = state as ReverseFindServersOnNetworkAsyncResult;

                if (result != null)
                {
                    result.Client = CreateReverseClient(result.DiscoveryUrl, result.TransportProfileUri, result.RequestSettings);

                    RequestHeader header = GetRequestHeader(result.RequestSettings);
                    result.Client.BeginFindServersOnNetwork(header, result.StartingRecordId, result.MaxRecordsToReturn, result.ServerCapabilityFilter, OnFindServersOnNetworkComplete, result);
                }
            }
            catch (Exception exception)
            {
                AsyncResultBase result = state as AsyncResultBase;

                if (result != null)
                {
                    result.Fault(exception);
                }
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Discovery.OnCreateClientFindServersOnNetwork");
                }
            }
        }

        /// <summary>
        /// A helper class to keep track of active operations.
        /// </summary>
        private class ReverseFindServersOnNetworkAsyncResult : FindServersOnNetworkAsyncResult
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="ReverseFindServersOnNetworkAsyncResult"/> class.
            /// </summary>
            /// <param name="callback">The callback.</param>
            /// <param name="userData">The user data.</param>
            /// <param name="timeout">The timeout.</param>
            public ReverseFindServersOnNetworkAsyncResult(AsyncCallback callback, object userData, int timeout)
                : base(callback, userData, timeout)
            {
            }

            /// <summary>
            /// Gets or sets the discovery URL.
            /// </summary>
            /// <value>The discovery URL.</value>
            public string DiscoveryUrl { get; set; }

            /// <summary>
            /// Gets or sets the transport profile URI.
            /// </summary>
            /// <value>The transport profile URI.</value>
            public string TransportProfileUri { get; set; }

            /// <summary>
            /// Gets or sets the start record id.
            /// </summary>
            /// <value>The start record id.</value>
            public uint StartingRecordId { get; set; }

            /// <summary>
            /// Gets or sets the maximum number of records to return.
            /// </summary>
            /// <value>The maximum number of records to return.</value>
            public uint MaxRecordsToReturn { get; set; }

            /// <summary>
            /// Gets or sets the server capability filter.
            /// </summary>
            /// <value>The server capability filter.</value>
            public StringCollection ServerCapabilityFilter { get; set; }
        }

        #endregion

        #region GetMostSecureEndpoint Methods
        /// <summary>
        /// Get the most secure endpoint for the specified configuration.
        /// </summary>
        /// <param name="discoveryUrl">The discovery URL.</param>
        /// <returns>The endpoint the client should connect to.</returns>
        public EndpointDescription GetMostSecureEndpoint(string discoveryUrl)
        {
            IAsyncResult result = BeginGetMostSecureEndpoint(discoveryUrl, null, null);
            return EndGetMostSecureEndpoint(result);
        }

        /// <summary>
        /// Begins an asynchronous operation to fetch endpoints from the server.
        /// </summary>
        /// <param name="discoveryUrl">The discovry endpoint URL.</param>
        /// <param name="callback">The callback to call when the server returns a response or a timeout occurs.</param>
        /// <param name="userData">User data to store with the async result.</param>
        /// <returns>An async result that must be passed to the async complete method.</returns>
        public IAsyncResult BeginGetMostSecureEndpoint(string discoveryUrl, AsyncCallback callback, object userData)
        {
            // The cast is needed because EndGetMostSecureEndpoint reads DiscoveryUri from the
            // GetEndpoints result; any IAsyncResult passed there must come from BeginGetEndpoints
            // or this method.
            GetEndpointsAsyncResult result = (GetEndpointsAsyncResult)BeginGetEndpoints(discoveryUrl, null, null, null, null, callback, userData);
            return result;
        }

        /// <summary>
        /// Completes an asynchronous operation to fetch endpoints from the server.
        /// </summary>
        /// <param name="result">The result returned from a previous BeginGetEndpoints call.</param>
        /// <returns>An array of endpoints for the server.</returns>
        public EndpointDescription EndGetMostSecureEndpoint(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Discovery.GetMostSecureEndpoint()");
            }

            GetEndpointsAsyncResult asyncResult = (GetEndpointsAsyncResult)result;
            
            try
            {
                List<EndpointDescription> endpoints = EndGetEndpoints(result);

                // Selection needs the discovery URI stored at Begin time, because scheme and port
                // of each endpoint are compared against it; security is always required here, so
                // None endpoints are only returned by the first-endpoint fallback.
                return SelectEndpoint(Application, asyncResult.DiscoveryUri, true, null, endpoints);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Discovery.GetMostSecureEndpoint");
                }
            }
        }
        #endregion

        #region Application Calls
        // Selects the endpoint.
        internal static EndpointDescription SelectEndpoint(
            ApplicationInstanceBase application,
            Uri discoveryUrl,
            bool useSecurity,
            string transportProfileUri, 
            List<EndpointDescription> endpoints)
        {
            // Returns null only when the endpoint list is empty; otherwise the fallback below
            // always yields an endpoint.
            EndpointDescription selectedEnpoint = null;

            TraceBase<TraceStackModuleInfo>.Info("Selecting URL for DiscoveryUrl={0}/UseSecurity={1}/transportProfileUri={2}", discoveryUrl, useSecurity, transportProfileUri);

            // search for matching url in sorted endpoints.
            for (int ii = 0; ii < endpoints.Count; ii++)
            {
                EndpointDescription endpoint = endpoints[ii];

                // Ignore invalid endpoints
                bool validEndpoint = false;
                // Only the three known security modes are accepted; any other enum value is logged
                // and skipped.
                switch (endpoint.SecurityMode)
                {
                    case MessageSecurityMode.None:
                    case MessageSecurityMode.Sign:
                    case MessageSecurityMode.SignAndEncrypt:
                        validEndpoint = true;
                        break;

                    default:
                        break;
                }
                if (!validEndpoint)
                {
                    TraceBase<TraceStackModuleInfo>.Warning("Ignoring invalid endpoint returned from server with SecurityMode={0}", endpoint.SecurityMode);
                    continue;
                }

                // The application certificate must support the endpoint's policy; this runs before
                // the URL check, so a bad URL with an unsupported policy is logged as a policy
                // problem.
                validEndpoint = SecurityUtils.DoesCertificateSupportSecurityPolicy(application.ApplicationCertificate, endpoint.SecurityPolicyUri);
                if (!validEndpoint)
                {
                    TraceBase<TraceStackModuleInfo>.Warning("Ignoring invalid endpoint returned from server with SecurityPolicyUri={0}", endpoint.SecurityPolicyUri);
                    continue;
                }

                // ignore endpoints with invalid URLs.
                if (!Uri.IsWellFormedUriString(endpoint.EndpointUrl, UriKind.Absolute))
                {
                    TraceBase<TraceStackModuleInfo>.Warning("Ignoring invalid endpoint returned from server with EndpointUrl={0}", endpoint.EndpointUrl);
                    continue;
                }

                // Check if local crypto provider supports Security policy
                try
                {
                    CryptoProviderSettings cryptoProviderSettings = new CryptoProviderSettings()
                    {
                        SecurityProfileUri = endpoint.SecurityPolicyUri
                    };
                    application.SecurityProvider.CreateCryptoProvider(cryptoProviderSettings);
                }
                catch (Exception)
                {
                    // Continue on error. Search for another endpoint that want to use
                    TraceBase<TraceStackModuleInfo>.Warning("Ignoring endpoint with unsupported SecurityPolicyUri={0}", endpoint.SecurityPolicyUri);
                    continue;
                }

                Uri url = new Uri(endpoint.EndpointUrl);

                // ignore endpoints with invalid scheme or port
                if (url.Scheme != discoveryUrl.Scheme || url.Port != discoveryUrl.Port)
                {
                    continue;
                }
                
                // always use user configured settings.
                if (useSecurity)
                {
                    if (endpoint.SecurityMode == MessageSecurityMode.None)
                    {
                        continue;
                    }
                }
                else
                {
                    if (endpoint.SecurityMode != MessageSecurityMode.None)
                    {
                        continue;
                    }
                }
                
                // choose new endpoint.
                if (selectedEnpoint == null)
                {
                    selectedEnpoint = endpoint;
                }

                // override old endpoint with more secure connection.
                if (endpoint.SecurityLevel > selectedEnpoint.SecurityLevel)
                {
                    selectedEnpoint = endpoint;
                }
            }

            // use the first endpoint if there no matches.
            if (selectedEnpoint == null && endpoints.Count > 0)
            {
                selectedEnpoint = endpoints[0];
                TraceBase<TraceStackModuleInfo>.Error("No match for DiscoveryUrl. Choosing default EndpointUrl={0}", selectedEnpoint.EndpointUrl);
            }

            if (selectedEnpoint != null)
            {
                // The transport profile is normalized on the returned object itself, which changes
                // the entry inside the caller's list.
                selectedEnpoint.TransportProfileUri = TransportProfiles.NormalizeUri(selectedEnpoint.TransportProfileUri);
            }

            // return the choosen endpoint
            return selectedEnpoint;
        }

        // Selects the endpoint.
        internal static EndpointDescription SelectEndpoint(
            ApplicationInstanceBase application,
            EndpointDescription endpointTemplate,
            List<EndpointDescription> endpoints)
        {
            TraceBase<TraceStackModuleInfo>.Info("Selecting URL for DiscoveryUrl={0}/SecurityProfileUri={1}/transportProfileUri={2}", endpointTemplate.EndpointUrl, endpointTemplate.SecurityPolicyUri, endpointTemplate.TransportProfileUri);

            // search for matching url in sorted endpoints.
            for (int ii = 0; ii < endpoints.Count; ii++)
            {
                EndpointDescription endpoint = endpoints[ii];

                // Ignore invalid endpoints
                bool validEndpoint = false;
                switch (endpoint.SecurityMode)
                {
                    case MessageSecurityMode.None:
                    case MessageSecurityMode.Sign:
                    case MessageSecurityMode.SignAndEncrypt:
                        validEndpoint = true;
                        break;

                    default:
                        break;
                }
                if (!validEndpoint)
                {
                    TraceBase<TraceStackModuleInfo>.Warning("Ignoring invalid endpoint returned from server with SecurityMode={0}", endpoint.SecurityMode);
                    continue;
                }

                // ignore endpoints with mismatch security mode or security policy uri.
                if (endpoint.SecurityMode != endpointTemplate.SecurityMode || endpoint.SecurityPolicyUri != endpointTemplate.SecurityPolicyUri)
                {
                    continue;
                }

                validEndpoint = SecurityUtils.DoesCertificateSupportSecurityPolicy(application.ApplicationCertificate, endpoint.SecurityPolicyUri);
                if (!validEndpoint)
                {
                    TraceBase<TraceStackModuleInfo>.Warning("Ignoring invalid endpoint returned from server with SecurityPolicyUri={0}", endpoint.SecurityPolicyUri);
                    continue;
                }

                // ignore endpoints with invalid URLs.
                if (!Uri.IsWellFormedUriString(endpoint.EndpointUrl, UriKind.Absolute))
                {
                    TraceBase<TraceStackModuleInfo>.Warning("Ignoring invalid endpoint returned from server with EndpointUrl={0}", endpoint.EndpointUrl);
                    continue;
                }

                // Check if local crypto provider supports Security policy
                try
                {
                    CryptoProviderSettings cryptoProviderSettings = new CryptoProviderSettings()
                    {
                        SecurityProfileUri = endpoint.SecurityPolicyUri
                    };
                    application.SecurityProvider.CreateCryptoProvider(cryptoProviderSettings);
                }
                catch (Exception)
                {
                    // Continue on error. Search for another endpoint that want to use
                    TraceBase<TraceStackModuleInfo>.Warning("Ignoring endpoint with unsupported SecurityPolicyUri={0}", endpoint.SecurityPolicyUri);
                    continue;
                }

                // The template URL is parsed on every pass; a malformed template EndpointUrl
                // throws here instead of being skipped.
                Uri endpointUrl = new Uri(endpointTemplate.EndpointUrl);
                Uri url = new Uri(endpoint.EndpointUrl);

                // ignore endpoints with invalid scheme or port
                if (url.Scheme != endpointUrl.Scheme || url.Port != endpointUrl.Port)
                {
                    continue;
                }

                // Only the returned endpoint is normalized. Unlike the other overload, this one
                // returns null when nothing matches, with no fallback.
                endpoint.TransportProfileUri = TransportProfiles.NormalizeUri(endpoint.TransportProfileUri);

                // return the choosen endpoint.
                return endpoint;
            }

            // return null if there is no match
            return null;
        }
        #endregion

        #region Helper Methods

        private UaBase.EndpointConfiguration GetEndpointConfiguration(RequestSettings settings)
        {
            // The application's default configuration is copied and the operation timeout is
            // replaced by SecureChannelTimeout; the request settings argument is not used.
            return new UaBase.EndpointConfiguration(Application.DefaultEndpointConfiguration)
            {
                OperationTimeout = SecureChannelTimeout,
            };
        }
        
        /// <summary>
        /// Figures out what the discovery URL is give direct or discovery URL
        /// </summary>
        /// <param name="endpointUrl">The URL to convert into a discoveru url.</param>
        /// <param name="transportProfileUri">The transport profile uri.</param>
        /// <returns>The discovery URL.</returns>
        private Uri GetDiscoveryUrlFromUrl(Uri endpointUrl, string transportProfileUri)
        {
            // The discovery suffix is appended only when no profile is given or a SOAP/HTTP
            // profile is used; for other profiles, such as binary TCP, the URL is used unchanged.
            if (string.IsNullOrEmpty(transportProfileUri)
                || transportProfileUri == "http://opcfoundation.org/UA-Profile/Transport/soaphttp-wssc-uaxml"
                || transportProfileUri == "http://opcfoundation.org/UA-Profile/Transport/soaphttp-wssc-uaxml-uabinary")
            {
                UriBuilder builder = new UriBuilder(endpointUrl);

                switch (builder.Scheme)
                {
                    case "http": // used by all services.
                    case "net.pipe": // used by all services.
                    case "net.tcp": // used by all services.
                    {
                        if (!endpointUrl.PathAndQuery.EndsWith("/discovery"))
                        {
                            if (!endpointUrl.PathAndQuery.EndsWith("/"))
                            {
                                builder.Path += "/";
                            }

                            builder.Path += "discovery";
                        }
                        break;
                    }
                }

                return builder.Uri;
            }

            return endpointUrl;
        }

        #endregion

        /// <summary>
        /// Converts the settings to a request header.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <returns>The request header</returns>
        private RequestHeader GetRequestHeader(RequestSettings settings)
        {
            if (settings == null)
            {
                settings = DefaultRequestSettings;
            }

            // Builds the header from the given or default settings; the timeout hint is the
            // operation timeout, capped below at the secure channel timeout. Example:
            // OperationTimeout 300000 with SecureChannelTimeout 120000 gives a hint of 120000.
            RequestHeader header = new RequestHeader()
            {
                Timestamp = DateTime.UtcNow,
                ReturnDiagnostics = (uint)settings.DiagnosticsMasks,
                TimeoutHint = (uint)settings.OperationTimeout
            };

            // The comparison is done as unsigned, so a negative OperationTimeout cast to uint
            // becomes a very large value and is clamped to SecureChannelTimeout here.
            if (header.TimeoutHint > SecureChannelTimeout)
            {
                header.TimeoutHint = (uint)SecureChannelTimeout;
            }

            return header;
        }
    }
}
