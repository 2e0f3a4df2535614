/*
 * Accepts OPC UA reverse connections, in which servers open the TCP link and send a ReverseHello,
 * and sorts them into groups keyed by the normalized endpoint URL from that hello. Start must run
 * first because it stores the application, which CreateReverseListener reads. After that,
 * InitializeTransportListener opens one reverse-only listener per URL string. Listener events add
 * each connection to its group and to a connection-to-group index, or remove it from both, and
 * then notify subscribers on the thread pool. m_lock guards the listener table, while the
 * m_connectionGroups lock guards both group dictionaries. RemoveTransportListener takes them in
 * that order.
 */
using System;
using System.Collections.Generic;
using TraceBase = NormeTra.UaBase.TraceBase<NormeTra.UaBase.TraceStackModuleInfo>;

namespace NormeTra.UaBase
{
    /// <summary>
    ///  Allows to manage ReverseConnects to a client.
    ///  See https://reference.opcfoundation.org/Core/Part6/v105/docs/7.1.7.
    ///  It has the ability to add a listener for url, which can listen for
    ///  calls to the hostname and use those contained in the ReverseHello message.
    /// </summary>
    /// <seealso cref="System.IDisposable" />
    public class ReverseConnectManager : ServerBase, IIncomingReverseConnectionManager, IIncomingReverseConnectionEvent
    {
        #region Private Members
        /// <summary>
        ///  A collection of ConnectionGroups by Endpointurl.
        /// </summary>
        private readonly Dictionary<string, IncomingReverseConnectionGroup> m_connectionGroups = new Dictionary<string, IncomingReverseConnectionGroup>();

        /// <summary>
        ///  A collection of ConnectionGroups by IProtocolConnection.
        /// </summary>
        private readonly Dictionary<IProtocolConnection, IncomingReverseConnectionGroup> m_connections = new Dictionary<IProtocolConnection, IncomingReverseConnectionGroup>();

        /// <summary>
        ///  A collection of TransportListeners by URL.
        /// </summary>
        private readonly Dictionary<string, ITransportListener> m_transportListeners;

        /// <summary>
        ///  A lock around adding or removing ReverseConnects.
        /// </summary>
        private readonly object m_lock;
        #endregion
        #region Public Members
        /// <summary>
        ///  Initializes a new instance of the <see cref="ReverseConnectManager" /> class.
        ///  ReverseConnect Server Code.
        /// </summary>
        public ReverseConnectManager()
        {
            // m_listeners is an inherited field. It collects every listener that
            // CreateReverseListener opens, so that Dispose can detach and dispose them.
            m_listeners = new List<ITransportListener>();
            m_transportListeners = new Dictionary<string, ITransportListener>();
            m_lock = new object();
        }
        #endregion
        #region Internal Methods
        /// <summary>
        /// Tries to load the license of the .NET Client SDK
        /// </summary>
        internal override void FindSdkLicense()
        {
            // FindLicense is given a fixed embedded license blob. A null result skips both checks
            // below, so a missing license raises no error here.
            m_license = ApplicationLicenseManager.FindLicense(
"MIIEgjCCA+ugAwIBAgIEALs7njANBgkqhkiG9w0BAQUFADCBlDELMAkGA1UEBhMCREUxDzANBgNVBAgMBkJheWVybjESMBAGA1UE" +
"BwwJU2Nod2FiYWNoMSAwHgYDVQQKDBdVbmlmaWVkIEF1dG9tYXRpb24gR21iSDEOMAwGA1UECwwFU2FsZXMxLjAsBgNVBAMMJVVh" +
"U2RrTmV0QnVuZGxlUHViU3ViLTQuMC4wLUFsbC1CaW5hcnkwHhcNMjMxMjA2MTA0NTE0WhcNMjQxMjA1MTA0NTE0WjCBlDELMAkG" +
"A1UEBhMCREUxDzANBgNVBAgMBkJheWVybjESMBAGA1UEBwwJU2Nod2FiYWNoMSAwHgYDVQQKDBdVbmlmaWVkIEF1dG9tYXRpb24g" +
"R21iSDEOMAwGA1UECwwFU2FsZXMxLjAsBgNVBAMMJVVhU2RrTmV0QnVuZGxlUHViU3ViLTQuMC4wLUFsbC1CaW5hcnkwgZ8wDQYJ" +
"KoZIhvcNAQEBBQADgY0AMIGJAoGBAKpjU4SWIRKOlXcYUaDK3ip04Yie/trgH5PaP4raV1HQTWbXSFATz6UDf86uoT6l1/g4vRbD" +
"3GpzhbeQpaDdORSoVZEmQl3u8K8Pn7hSlbii6j4GaUt9VcdLbfpRczS2knj2SxBXz+scC9iz2HfArBzEmj7YsukawH18jr1SfZ5v" +
"AgMBAAGjggHdMIIB2TASBgNVHRMBAf8ECDAGAQH/AgEAMFAGCWCGSAGG+EIBDQRDFkEiR2VuZXJhdGVkIHdpdGggVW5pZmllZCBB" +
"dXRvbWF0aW9uIFVBIEJhc2UgTGlicmFyeSB1c2luZyBPcGVuU1NMIjAdBgNVHQ4EFgQUMm6Bn+d1wPQmykbd9ANMg4fYP1kwgcQG" +
"A1UdIwSBvDCBuYAUMm6Bn+d1wPQmykbd9ANMg4fYP1mhgZqkgZcwgZQxCzAJBgNVBAYTAkRFMQ8wDQYDVQQIDAZCYXllcm4xEjAQ" +
"BgNVBAcMCVNjaHdhYmFjaDEgMB4GA1UECgwXVW5pZmllZCBBdXRvbWF0aW9uIEdtYkgxDjAMBgNVBAsMBVNhbGVzMS4wLAYDVQQD" +
"DCVVYVNka05ldEJ1bmRsZVB1YlN1Yi00LjAuMC1BbGwtQmluYXJ5ggQAuzueMA4GA1UdDwEB/wQEAwIC9DAgBgNVHSUBAf8EFjAU" +
"BggrBgEFBQcDAQYIKwYBBQUHAwIwWQYDVR0RBFIwUIYld3d3LnVuaWZpZWRhdXRvbWF0aW9uLmNvbS9zYWxlcy91YWNybYIIc2Fs" +
"ZXMtcGOBHXN1cHBvcnRAdW5pZmllZGF1dG9tYXRpb24uY29tMA0GCSqGSIb3DQEBBQUAA4GBAGtZ6eUQ7Bf86lAO2OdGCjI1ru2B" +
"B1Y/9xbs6uP9Z1LHyYT2SW1P/r0VELLozOIC5bu5JfSgEL18mNHX3enPlOP2TrZ20LcxCavSI4+nxQ6xJsJYsX/AGUoG1gc8EmQe" +
"75Tl7F7bKoA5MAsMUXWpD0wj/+uTY/Be0iHT/7gBx+u9");

            // A license that is present but does not enable the client SDK fails immediately,
            // before the product URI is checked.
            if (m_license != null && !m_license.ClientSDK)
            {
                throw new ApplicationLicenseException("License is not enabled for client SDK.");
            }

            // The product URI check runs only when the license names a non-empty client product
            // URI and an application is already attached.
            if (m_license      != null &&
                m_license.ProductUriClient  != null &&
                m_license.ProductUriClient.Length  > 0 &&
                Application         != null)
            {
                // This is an exact string comparison, so URIs that differ only in letter case or a
                // trailing slash are rejected.
                if (m_license.ProductUriClient != Application.ProductUri)
                {
                    throw new ApplicationLicenseException("License is restricted to the Product URI '" + m_license.ProductUriClient + "'.");
                }
            }
        }
        #endregion
        #region ServerBase Methods

        /// <summary>
        ///  Start Client.
        /// </summary>
        /// <param name="application">The application.</param>
        public override void Start(ApplicationInstanceBase application)
        {
            // The exit trace is written in finally, so it appears even when the null check below
            // throws.
            if (TraceBase.IncludeInterfaceCall) TraceBase.InterfaceCall("=> ReverseConnect.Start");
            try
            {
                // With a null application nothing is stored, and the manager stays unable to
                // create listeners.
                if (application == null) throw new ArgumentNullException("application");

                // CreateReverseListener later reads DefaultEndpointConfiguration, ApplicationUri,
                // KnownTypeFactory, ProtocolFactory and SecurityProvider from this stored
                // application.
                m_application = application;
                m_messageContext = application.GetServerMessageContext();

                // The request queue is set up last, after the application and message context it
                // may depend on are in place.
                InitializeRequestQueue(application);
            }

            finally
            {
                if (TraceBase.IncludeInterfaceCall) TraceBase.InterfaceCall("<= ReverseConnect.Start");
            }
        }
        #endregion
        #region Methods
        /// <summary>
        /// Adds the listener for the endpointUrl. This method should only be called once for each endpointUrl.
        /// </summary>
        /// <param name="url">The URL.</param>
        public void InitializeTransportListener(string url)
        {
            if (TraceBase.IncludeInterfaceCall) TraceBase.InterfaceCall("=> ReverseConnect.InitializeTransportListener");
            try
            {
                lock (m_lock)
                {
                    // The key is the url string exactly as passed, without the Uri normalization
                    // used for connection groups. A repeated call with the same string does
                    // nothing, and RemoveTransportListener must be given that same string.
                    if (!m_transportListeners.TryGetValue(url, out ITransportListener transportListener))
                    {
                        // If CreateReverseListener throws, nothing is added, so a later call with
                        // the same url tries again.
                        transportListener = CreateReverseListener(url);
                        m_transportListeners.Add(url, transportListener);
                    }

                    return;
                }
            }

            finally
            {
                if (TraceBase.IncludeInterfaceCall) TraceBase.InterfaceCall("<= ReverseConnect.InitializeTransportListener");
            }
        }
        #endregion
        #region IDisposable Members
        /// <summary>
        /// An overrideable version of the Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // m_listeners is set to null below, so this check lets a second Dispose call skip
            // straight to the base class.
            if (m_listeners != null)
            {
                for (int ii = 0; ii < m_listeners.Count; ii++)
                {
                    // Handlers are detached before Dispose, so that no listener raises an open or
                    // close event into a manager that is being torn down.
                    m_listeners[ii].IncomingReverseConnectionOpened -= OnIncomingReverseConnectionOpened;
                    m_listeners[ii].IncomingReverseConnectionClosed -= OnIncomingReverseConnectionClosed;
                    m_listeners[ii].Dispose();
                }

                m_listeners.Clear();
            }

            // The list is dropped after clearing, so later code sees null instead of an empty
            // list.
            m_listeners = null;

            base.Dispose(disposing);
        }
        #endregion
        /// <summary>
        /// Removes the listener for the endpointUrl.
        /// </summary>
        /// <param name="url">The URL.</param>
        public void RemoveTransportListener(string url)
        {
            if (TraceBase.IncludeInterfaceCall) TraceBase.InterfaceCall("=> ReverseConnect.RemoveTransportListener");
            try
            {
                lock (m_lock)
                {
                    // An unknown url falls through to the return below and does nothing.
                    if (m_transportListeners.TryGetValue(url, out ITransportListener transportListener))
                    {
                        // Handlers are detached before Close, so connections dropped by this close
                        // do not reach OnIncomingReverseConnectionClosed. The sweep below prunes
                        // them instead.
                        transportListener.IncomingReverseConnectionOpened -= OnIncomingReverseConnectionOpened;
                        transportListener.IncomingReverseConnectionClosed -= OnIncomingReverseConnectionClosed;
                        transportListener.Close();
                        transportListener.Dispose();
                        // The entry is removed only after Close and Dispose have returned, so a
                        // throw there leaves the listener registered.
                        m_transportListeners.Remove(url);

                        // Remove closed connections from the connection groups
                        lock (m_connectionGroups)
                        foreach (var connectionGroup in m_connectionGroups)
                        {
                            // The sweep covers every group and does not look at which listener a
                            // connection came from, so any connection already Disposed or
                            // Disconnected is dropped.
                            List<IncomingReverseConnection> openConnections = new List<IncomingReverseConnection>();
                            foreach (var connection in connectionGroup.Value.Connections)
                            {
                                // Connection is gone, remove
                                if (connection.Connection.State == ConnectionState.Disposed ||
                                    connection.Connection.State == ConnectionState.Disconnected)
                                {
                                    continue;
                                }

                                // Connection is still open, keep it
                                openConnections.Add(connection);
                            }

                            // Each group's Connections list is replaced with a new list rather
                            // than edited in place. m_connections is not touched here.
                            connectionGroup.Value.Connections = openConnections;
                        }

                        return;
                    }

                    return;
                }
            }

            finally
            {
                if (TraceBase.IncludeInterfaceCall) TraceBase.InterfaceCall("<= ReverseConnect.RemoveTransportListener");
            }
        }

        /// <summary>
        /// Creates the reverse listener and adds it to list of TransportListeners
        /// </summary>
        private ITransportListener CreateReverseListener(string url)
        {
            if (TraceBase.IncludeProgramFlow) TraceBase.ProgramFlow("=> ReverseConnect.CreateReverseListener({0})", url);

            StatusCode error = StatusCodes.Good;

            try
            {
                // A fresh context is built for each listener, seeded from the application's
                // default endpoint configuration.
                MessageContext context = new MessageContext(m_application.DefaultEndpointConfiguration);

                // Namespace URIs are taken from the manager's own context set up in Start, so this
                // must run after Start.
                context.NamespaceUris = this.MessageContext.NamespaceUris;
                context.ServerUris.Add(m_application.ApplicationUri);
                context.Factory = m_application.KnownTypeFactory;

                // This is the standard OPC UA TCP binary transport profile URI, and
                // CreateListenerSettings uses it to pick the protocol settings.
                string protocolUri = "http://opcfoundation.org/UA-Profile/Transport/uatcp-uasc-uabinary";

                // open the connection.
                ITransportListener listener = new UaTcpTransportListener();
                IProtocolFactory protocolFactory = m_application.ProtocolFactory;
                // The endpoint configuration is cloned, so each listener gets its own copy. The
                // two connect flags make the listener accept reverse connections only.
                var transportListenerSettings = new TransportListenerSettings()
                {
                    ProtocolFactory = protocolFactory,
                    ProtocolSettings = protocolFactory.CreateListenerSettings(m_application, protocolUri, new Uri(url)),
                    Configuration = (EndpointConfiguration)m_application.DefaultEndpointConfiguration.Clone(),
                    SecurityProvider = m_application.SecurityProvider,
                    EnableReverseConnect = true,
                    DisableNormalConnect = true,
                    MessageContext = context
                };

                // Handlers are attached before Open, so that connections arriving right after
                // opening are not missed.
                listener.IncomingReverseConnectionOpened += OnIncomingReverseConnectionOpened;
                listener.IncomingReverseConnectionClosed += OnIncomingReverseConnectionClosed;
                listener.Open(new Uri(url), transportListenerSettings);

                if (TraceBase.IncludeInfo) TraceBase.Info("UaTcpTransportListener for reverse connections opened ({0}).", url);

                // The listener is added to m_listeners only after Open succeeds, so a failed
                // listener is never tracked for Dispose.
                m_listeners.Add(listener);

                return listener;
            }

            catch (Exception e)
            {
                // An AggregateException that wraps exactly one error is unwrapped and that inner
                // error is rethrown. With zero or several inner errors, the aggregate itself is
                // rethrown below.
                if (e is AggregateException ae && ae.InnerExceptions.Count == 1)
                {
                    error = new StatusCode(ae.InnerException);
                    if (TraceBase.IncludeError) TraceBase.Error("Could not initialize reverse listener with StatusCode {0}", error);

                    throw ae.InnerException;
                }

                // The StatusCode is built only for the trace message and is not returned to the
                // caller.
                error = new StatusCode(e);
                if (TraceBase.IncludeError) TraceBase.Error("Could not initialize reverse listener with StatusCode {0}", error);

                throw;
            }

            finally
            {
                if (TraceBase.IncludeProgramFlow) TraceBase.ProgramFlow("<= ReverseConnect.CreateReverseListener");
            }
        }

        #region Implementation of IIncomingReverseConnectionManager
        /// <summary>
        /// Gets or sets the IncomingConnectionOpened event handler. This is raised each time an incoming reverse connection was added to an IncomingConnectionGroup.
        /// </summary>
        public event EventHandler<IncomingReverseConnectionGroupUpdateEventArgs> IncomingConnectionOpened;

        /// <summary>
        /// Gets or sets the IncomingConnectionClosed event handler. This is raised each time an incoming reverse connection was removed from an IncomingConnectionGroup.
        /// </summary>
        public event EventHandler<IncomingReverseConnectionGroupUpdateEventArgs> IncomingConnectionClosed;

        /// <summary>
        /// Returns the created ReverseGroups
        /// </summary>
        public IEnumerable<IncomingReverseConnectionGroup> IncomingReverseConnections { get { lock (m_connectionGroups) { return new List<IncomingReverseConnectionGroup>(m_connectionGroups.Values); } } }
        #endregion
        #region Event Handlers
        /// <summary>
        /// Event Handlers for incoming reverse connections. This handler adds the incoming connection to its group, creating the group if needed, and triggers an IncomingConnectionOpened event.
        /// </summary>
        private void OnIncomingReverseConnectionOpened(object sender, IncomingReverseConnectionOpenedEventArgs e)
        {
            if (TraceBase.IncludeProgramFlow) TraceBase.ProgramFlow("=> ReverseConnect.OnIncomingReverseConnectionOpened");
            try
            {
                IncomingReverseConnectionGroup connectionGroup = null;
                // The URL is normalized with a Uri round trip, which is the same one
                // TryGetConnectionGroup and GetConnectionGroup use, so groups created in advance
                // by GetConnectionGroup are found here. A malformed URL throws inside this
                // handler.
                var endpointUrl = new Uri(e.ConnectData.EndpointUrl).ToString();

                if(TraceBase.IncludeInfo && endpointUrl != e.ConnectData.EndpointUrl) TraceBase.Info("Normalizing EndpointUrl of ReverseHello to {0}", endpointUrl);
                // This lock also guards m_connections, so the two dictionaries stay consistent
                // with each other.
                lock (m_connectionGroups)
                {
                    // Check if group exists, else create one
                    if (!m_connectionGroups.TryGetValue(endpointUrl, out connectionGroup))
                    {
                        if (TraceBase.IncludeData) TraceBase.Data("Creating IncomingReverseConnectionGroup for EndpointUrl {0} and ServerUri {1}", endpointUrl, e.ConnectData.ServerUri);

                        // A group created here gets the ServerUri from the hello. A group created
                        // in advance by GetConnectionGroup has no ServerUri until the branch below
                        // fills it.
                        connectionGroup = new IncomingReverseConnectionGroup()
                        {
                            ServerUri = e.ConnectData.ServerUri,
                            Connections = new List<IncomingReverseConnection>()
                        };
                        m_connectionGroups[endpointUrl] = connectionGroup;
                    }

                    else if (connectionGroup.ServerUri == null)
                    {
                        if (TraceBase.IncludeData) TraceBase.Data("Assigning ServerUri {1} to IncomingReverseConnectionGroup with EndpointUrl {0}", endpointUrl, e.ConnectData.ServerUri);

                        // Only a null ServerUri is filled in. A group that already has one keeps
                        // it even if a later hello reports a different one.
                        connectionGroup.ServerUri = e.ConnectData.ServerUri;
                    }
                    else
                    {
                        if (TraceBase.IncludeData) TraceBase.Data("Found IncomingReverseConnectionGroup with EndpointUrl {0} and ServerUri {1}", endpointUrl, connectionGroup.ServerUri);
                    }

                    // The connection is added to its group and then indexed by connection, so the
                    // close handler can find the group without the URL.
                    connectionGroup.Add(endpointUrl, e.Connection);
                    m_connections[e.Connection] = connectionGroup;
                }

                // The handler delegate is copied into a local once, so a subscriber detaching
                // afterwards does not change which delegate is invoked.
                if (IncomingConnectionOpened is EventHandler<IncomingReverseConnectionGroupUpdateEventArgs> callbackOpened)
                {
                    // Subscribers run on the thread pool after the lock is released, so a slow or
                    // re-entrant subscriber cannot block connection bookkeeping.
                    ThreadPool.Queue(this, (object state, StatusCode error) =>
                    {
                        // If the queue reports a bad status, the event is dropped silently.
                        if (error.IsGood())
                        {
                            try
                            {
                                if (TraceBase.IncludeInterfaceCall) TraceBase.InterfaceCall("CALL IncomingConnectionOpened EventHandler");
                                callbackOpened(state, new IncomingReverseConnectionGroupUpdateEventArgs(connectionGroup));
                            }

                            catch (Exception eg)
                            {
                                // Exceptions thrown by subscribers are logged here and do not
                                // propagate back into the pool.
                                TraceBase.Error(eg, "Error raising IncomingReverseConnectionUpdate event.");
                            }

                            finally
                            {
                                if (TraceBase.IncludeInterfaceCall) TraceBase.InterfaceCall("DONE IncomingConnectionOpened EventHandler");
                            }
                        }
                    });
                }
            }
            finally
            {
                if (TraceBase.IncludeProgramFlow) TraceBase.ProgramFlow("<= ReverseConnect.OnIncomingReverseConnectionOpened");
            }
        }

        /// <summary>
        /// Event Handlers for incoming disconnected reverse connections. This handler removes the disconnected incoming connection from its group and triggers an IncomingConnectionClosed event.
        /// </summary>
        private void OnIncomingReverseConnectionClosed(object sender, IncomingReverseConnectionClosedEventArgs e)
        {
            if (TraceBase.IncludeProgramFlow) TraceBase.ProgramFlow("=> ReverseConnect.OnIncomingReverseConnectionClosed");

            try
            {
                IncomingReverseConnectionGroup connectionGroup = null;
                // This is the same lock the open handler uses, so an open and a close for the same
                // connection cannot interleave inside the updates.
                lock (m_connectionGroups)
                {
                    // Check if group exists, or return
                    if (!m_connections.TryGetValue(e.Connection, out connectionGroup))
                    {
                        if (TraceBase.IncludeData) TraceBase.Data("IncomingReverseConnectionGroup with EndpointUrl {0} not found.");
                        return;
                    }

                    // The connection is removed from its group and from the index together. The
                    // group itself stays in m_connectionGroups even when it becomes empty.
                    connectionGroup.Remove(e.Connection);
                    m_connections.Remove(e.Connection);
                }

                // As in the open handler, the event is raised asynchronously and carries the whole
                // group, not just the connection that closed.
                if (IncomingConnectionClosed is EventHandler<IncomingReverseConnectionGroupUpdateEventArgs> callbackClosed)
                {
                    ThreadPool.Queue(this, (object state, StatusCode error) =>
                    {
                        if (error.IsGood())
                        {
                            try
                            {
                                if (TraceBase.IncludeInterfaceCall) TraceBase.InterfaceCall("CALL IncomingConnectionClosed EventHandler");
                                callbackClosed(state, new IncomingReverseConnectionGroupUpdateEventArgs(connectionGroup));
                            }

                            catch (Exception eg)
                            {
                                TraceBase.Error(eg, "Error raising IncomingReverseConnectionUpdate event.");
                            }

                            finally
                            {
                                if (TraceBase.IncludeInterfaceCall) TraceBase.InterfaceCall("DONE IncomingConnectionClosed EventHandler");
                            }
                        }
                    });
                }
            }
            finally
            {
                if (TraceBase.IncludeProgramFlow) TraceBase.ProgramFlow("<= ReverseConnect.OnIncomingReverseConnectionClosed");
            }
        }
        #endregion
        #region Public Methods
        /// <summary>
        ///  Tries to get a connection group for a url.
        /// </summary>
        /// <param name="endpointUrl">The endpoint URL.</param>
        /// <param name="connectionGroup">The connection group.</param>
        /// <returns>Returns true if the ConnectionGroup exists.</returns>
        public bool TryGetConnectionGroup(string endpointUrl, out IncomingReverseConnectionGroup connectionGroup)
        {
            // Normalize URL
            var url = new Uri(endpointUrl);

            // new Uri throws for a null or malformed URL. This lookup takes the
            // m_connectionGroups lock.
            lock (m_connectionGroups)
            return m_connectionGroups.TryGetValue(url.ToString(), out connectionGroup);
        }

        /// <summary>
        ///  Gets the connection group or creates one if not present. This allows those, 
        ///  who want to add an endpointUrl, do so even before hearing of ReverseConnect
        /// </summary>
        /// <param name="endpointUrl">The endpoint URL.</param>
        /// <returns>The connectionGroup.</returns>
        /// <exception cref="System.NotSupportedException">The Uri scheme of the endpoint URL is not opc.tcp.</exception>
        public IncomingReverseConnectionGroup GetConnectionGroup(string endpointUrl)
        {
            // A null or malformed URL throws here, before any lock is taken.
            var url = new Uri(endpointUrl);

            // Only the opc.tcp scheme is accepted. For example, an http URL throws
            // NotSupportedException.
            if (url.Scheme != "opc.tcp")
            {
                throw new NotSupportedException("Uri Scheme not supported: " + url.Scheme);
            }

            // The string form of the Uri is the dictionary key. TryGetConnectionGroup parses it
            // again, and the result is the same key.
            string eURL = url.ToString();
            IncomingReverseConnectionGroup connectionGroup;
            lock (m_connectionGroups)
            {
                // TryGetConnectionGroup takes the m_connectionGroups lock again, which works
                // because C# locks are reentrant on the same thread. Checking and adding under one
                // lock stops two callers from creating duplicate groups.
                if (!TryGetConnectionGroup(eURL, out connectionGroup))
                {
                    // The group starts with no ServerUri. The first ReverseHello for this URL
                    // fills it in through the open handler.
                    connectionGroup = new IncomingReverseConnectionGroup()
                    {
                        Connections = new List<IncomingReverseConnection>()
                    };

                    m_connectionGroups.Add(eURL, connectionGroup);
                }
            }
            // The same group instance stays in the dictionary, so connections added to it later
            // are visible through this returned reference.
            return connectionGroup;
        }
        #endregion
    }
}
