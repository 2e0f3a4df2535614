/*
 * Accepts UA-TCP connections, takes each one through Hello, OpenSecureChannel, service messages
 * and CloseSecureChannel, and can also dial out for reverse connections. Open creates a protocol
 * listener from the settings' factory and subscribes to its events. Each opened transport gets a
 * Connection record, stored in the transport's UserData and tracked in m_connections, that holds
 * its secure channel, last activity time and handshake flags. Listener_MessageReceived dispatches
 * on the message type and raises decoded requests through MessageReceived inside a Message, whose
 * ProcessingComplete sends the response back. A timer evicts idle connections, and closed outgoing
 * reverse connections are redialed.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Threading;
using TraceBase = NormeTra.UaBase.TraceBase<NormeTra.UaBase.TraceStackModuleInfo>;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A transport listener for the UA-TCP protocol.
    /// </summary>
    public class UaTcpTransportListener : ITransportListener, IDisposable
    {
        #region IDisposable Members

        /// <summary>
        /// True if object already disposed.
        /// </summary>
        private bool m_disposed;

        /// <summary>
        /// Frees any unmanaged resources.
        /// </summary>
        /// <param name="disposing">A value indicating if called from Dispose.</param>
        private void Dispose(bool disposing)
        {
            // Repeated calls do nothing once m_disposed is set, so the timer and listener are
            // released at most once.
            if (!m_disposed)
            {
                if (disposing)
                {
                    if (m_cleanupThread != null)
                    {
                        m_cleanupThread.Dispose();
                        m_cleanupThread = null;
                    }

                    if (Listener != null)
                    {
                        // Handlers are detached before the protocol listener is disposed, so
                        // events raised during its shutdown no longer reach this object.
                        Listener.MessageReceived -= Listener_MessageReceived;
                        Listener.MessageProcessed -= Listener_MessageProcessed;
                        Listener.ConnectionOpened -= Listener_ConnectionOpened;
                        Listener.ConnectionClosed -= Listener_ConnectionClosed;
                        Listener.Dispose();
                        Listener = null;
                    }
                }

                // Set even when disposing is false, so OpenAsync and
                // BeginOutgoingReverseConnectAsync see the object as disposed afterwards.
                m_disposed = true;
            }
        }

        /// <summary>
        /// Frees any unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Close calls this after closing its connections; a direct call releases the listener
            // and timer without closing the tracked connections first.
            Dispose(true);
        }

        #endregion

        #region Private Members

        /// <summary>
        /// The protocol listener.
        /// </summary>
        private IProtocolListener Listener { get; set; }

        /// <summary>
        /// The object used to create and process
        /// binary encoded messages.
        /// </summary>
        private ISecurityProvider SecurityProvider { get; set; }

        /// <summary>
        /// A lock to allow only one thread at a time to send messages.
        /// </summary>
        private readonly object m_lockForSendMessage = new object();

        /// <summary>
        /// Information for the listener settings.
        /// </summary>
        private TransportListenerSettings m_settings;

        /// <summary>
        /// Listener ID
        /// </summary>
        private string m_listenerId;

        /// <summary>
        /// List of connections.
        /// </summary>
        private class Connection
        {
            /// <summary>
            /// GUID string assigned in AddConnection and used only to identify the connection in
            /// trace output.
            /// </summary>
            public string UniqueId;
            /// <summary>
            /// Created per connection by the security provider in AddConnection, and disposed
            /// together with Transport whenever the connection is dropped.
            /// </summary>
            public ISecureChannel SecureChannel;
            /// <summary>
            /// The transport whose UserData points back to this record, which is how the event
            /// handlers find the Connection for an event.
            /// </summary>
            public IProtocolConnection Transport;
            /// <summary>
            /// Tick value from Utils.GetTickCount, refreshed on every received and processed
            /// message; OnCleanupConnections and IsConnectionRemovable compare it against the
            /// channel lifetimes.
            /// </summary>
            public long LastActivityTime;
            /// <summary>
            /// Becomes true only after an OpenSecureChannel reply has been sent;
            /// IsConnectionRemovable treats connections where it is still false as short-lived.
            /// </summary>
            public bool Opened;
            /// <summary>
            /// True while a reply or further chunk is expected soon (after Hello, OpenChannel, an
            /// intermediate chunk, a discovery reply or a failed send), so the shorter
            /// InactiveChannelLifetime applies when judging idleness.
            /// </summary>
            public bool ExpectingImmediateMessage;
            /// <summary>
            /// Set once an ActivateSession response has been sent; after that ProcessingComplete
            /// stops changing ExpectingImmediateMessage for discovery services.
            /// </summary>
            public bool Activated;
            /// <summary>
            /// The endpoint description matched during OpenChannel; stays null when none matched
            /// and the channel uses security mode None.
            /// </summary>
            public EndpointDescription Endpoint;
            /// <summary>
            /// Set when a ReverseHello arrives on this connection, so that
            /// Listener_ConnectionClosed raises IncomingReverseConnectionClosed for it.
            /// </summary>
            public bool IncomingReverseConnection;
            /// <summary>
            /// Non-null only for connections this listener dialed out;
            /// BeginOutgoingReverseConnectAsync counts connections by this reference, and
            /// RestartReverseConnect uses it to report the close and redial.
            /// </summary>
            public ReverseConnectionSettings ReverseConnectionSettings;
        }

        /// <summary>
        /// Created in Open and also used as the lock guarding itself, so every enumeration or
        /// membership change happens while holding it; methods that lock it need Open to have run
        /// first.
        /// </summary>
        private HashSet<Connection> m_connections;

        /// <summary>
        /// Incoming message.
        /// </summary>
        private class Message : ITransportListenerMessage
        {
            /// <summary>
            /// Shared lock passed in by the listener, so responses sent from ProcessingComplete are
            /// serialized with the Hello and OpenChannel replies the listener sends.
            /// </summary>
            private readonly object m_lockForSendMessage;

            /// <summary>
            /// Captures the secure channel's URL, certificates and security settings when the
            /// request is reported, so the request handler can read them from the message.
            /// </summary>
            public Message(
                string transportProfileUri,
                string listenerId,
                Connection connection,
                uint requestId,
                IServiceRequest request,
                object lockForSendMessage)
            {
                Connection = connection;
                // Joins the channel id and this listener's GUID, e.g. channel 5 on listener "abc"
                // gives "5-abc", so ids from different listeners differ.
                this.SecureChannelId = string.Format("{0}-{1}", connection.SecureChannel.SecureChannelId, listenerId);
                this.EndpointUrl = connection.SecureChannel.EndpointUrl;
                this.EndpointDescription = connection.Endpoint;
                this.RemoteCertificate = connection.SecureChannel.RemoteCertificate;
                this.LocalCertificate = connection.SecureChannel.LocalCertificate;
                this.SecurityProfileUri = connection.SecureChannel.SecurityProfileUri;
                this.SecurityMode = connection.SecureChannel.SecurityMode;
                this.TransportProfileUri = transportProfileUri;
                // Requests arriving over this transport are always reported as binary encoded.
                this.Encoding = RequestEncoding.Binary;
                this.RequestId = requestId;
                this.Request = request;

                m_lockForSendMessage = lockForSendMessage;
            }

            public Connection Connection { get; private set; }
            public string SecureChannelId { get; private set; }
            public Uri EndpointUrl { get; private set; }
            public EndpointDescription EndpointDescription { get; private set; }
            public ICertificate RemoteCertificate { get; private set; }
            public ICertificate LocalCertificate { get; private set; }
            public string SecurityProfileUri { get; private set; }
            public MessageSecurityMode SecurityMode { get; private set; }
            public string TransportProfileUri { get; private set; }
            public RequestEncoding Encoding { get; private set; }
            public uint RequestId { get; private set; }
            public IServiceRequest Request { get; private set; }
            public IServiceResponse Response { get; private set; }

            /// <summary>
            /// Detects if the current request is a PreAuthenticated service like FindServers or GetEndpoints.
            /// </summary>
            /// <returns>true, if request is PreAuthenticated service.</returns>
            private bool IsPreAuthenticatedService()
            {
                // Casts the request's numeric type id and compares it with the FindServers and
                // GetEndpoints request ids.
                var serviceIdentifier = (uint)Request.TypeId.Identifier;
                return serviceIdentifier == DataTypes.FindServersRequest || serviceIdentifier == DataTypes.GetEndpointsRequest;
            }

            /// <summary>
            /// Detects if the current request is a ActivateSession request.
            /// </summary>
            /// <returns></returns>
            private bool IsActivateSessionService()
            {
                return (uint)Request.TypeId.Identifier == DataTypes.ActivateSessionRequest;
            }

            /// <summary>
            /// Called by the request handler, or by ReportMessage when the handler fails, to send
            /// the response; holding the shared send lock means only one send is in progress at a
            /// time.
            /// </summary>
            public void ProcessingComplete(IServiceResponse response)
            {
                lock (m_lockForSendMessage)
                {
                    // A response for a transport that is no longer connected is dropped without
                    // building any buffers.
                    if (Connection.Transport.State != ConnectionState.Connected)
                    {
                        return;
                    }

                    // The secure channel turns the response into outgoing buffers tied to the
                    // original request id.
                    var messageBody = Connection.SecureChannel.CreateResponse(
                        RequestId,
                        Request,
                        response);

                    try
                    {
                        Connection.Transport.SendMessage(messageBody, null);
                    }
                    catch (Exception)
                    {
                        // On a failed send the buffers go back to the transport's pool before
                        // rethrowing, and the connection is switched to the shorter inactive
                        // lifetime for cleanup.
                        Connection.Transport.BufferManager.ReturnBuffers(messageBody, null);
                        Connection.ExpectingImmediateMessage = true;
                        throw;
                    }
                    finally
                    {
                        // Runs whether or not the send succeeded, and only before activation:
                        // after a FindServers or GetEndpoints reply, idleness is judged by the
                        // shorter inactive lifetime, while an ActivateSession reply marks the
                        // connection activated and ends this tracking.
                        if (!Connection.Activated)
                        {
                            if (IsPreAuthenticatedService())
                            {
                                Connection.ExpectingImmediateMessage = true;
                            }
                            else if (IsActivateSessionService())
                            {
                                Connection.Activated = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Wait before sending the next reverse hello.
        /// </summary>
        private bool m_waitForRetryReverseHello;

        /// <summary>
        /// Cleans up expired connections.
        /// </summary>
        private Timer m_cleanupThread;

        #endregion

        #region Public Events

        /// <summary>
        /// Occurs when a message received.
        /// </summary>
        public event EventHandler<TransportMessageEventArgs> MessageReceived;

        /// <summary>
        /// Occurs when a incoming reverse connection was successfully established.
        /// </summary>
        public event EventHandler<IncomingReverseConnectionOpenedEventArgs> IncomingReverseConnectionOpened;

        /// <summary>
        /// Occurs when a incoming reverse connection was closed.
        /// </summary>
        public event EventHandler<IncomingReverseConnectionClosedEventArgs> IncomingReverseConnectionClosed;

        /// <summary>
        /// Occurs when a outgoing reverse connection was successfully established.
        /// </summary>
        public event EventHandler<OutgoingReverseConnectionUpdateEventArgs> OutgoingReverseConnectionOpened;

        /// <summary>
        /// Occurs when a outgoing reverse connection was closed.
        /// </summary>
        public event EventHandler<OutgoingReverseConnectionUpdateEventArgs> OutgoingReverseConnectionClosed;

        /// <summary>
        /// Occurs when a secure channel is opened for audit events.
        /// </summary>
        public event EventHandler<OpenSecureChannelData> SecureChannelOpened;

        /// <summary>
        /// Occurs when a secure channel is closed for audit events.
        /// </summary>
        public event EventHandler<CloseSecureChannelData> SecureChannelClosed;

        /// <summary>
        /// Records, per reverse-connection settings object, whether a
        /// BeginOutgoingReverseConnectAsync loop is running for it; RestartReverseConnect reads it
        /// to avoid starting a second loop, and entries are reset to false rather than removed.
        /// </summary>
        private readonly Dictionary<ReverseConnectionSettings, bool> m_beginOutgoingReverseConnectAsyncIsRunning =
            new Dictionary<ReverseConnectionSettings, bool>();
        #endregion

        #region Public Methods

        /// <summary>
        /// Opens the listener.
        /// </summary>
        /// <param name="endpointUrl">The endpoint URL.</param>
        /// <param name="settings">The settings.</param>
        public void Open(Uri endpointUrl, TransportListenerSettings settings)
        {
            // Open has to run before the other members, because it sets the settings, the
            // connection set and the listener id that they read.
            m_settings = settings;

            m_connections = new HashSet<Connection>();

            // A new GUID per Open, appended to every SecureChannelId reported in a Message.
            m_listenerId = Guid.NewGuid().ToString();

            SecurityProvider = settings.SecurityProvider;

            // Runs the asynchronous open on the thread pool and blocks until it finishes, so
            // failures from creating or starting the listener surface here wrapped in an
            // AggregateException.
            Task.Run(() => OpenAsync(endpointUrl, settings, CancellationToken.None)).Wait();
        }

        /// <summary>
        /// Opens for reverse connect.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <exception cref="ArgumentNullException">settings</exception>
        public void OpenReverseConnect(ReverseConnectionSettings settings)
        {
            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }

            if (TraceBase.IncludeInterfaceCall)
            {
                TraceBase.InterfaceCall("=> UaTcpTransportListener.OpenReverseConnect " + settings.RemoteEndpointUrl);
            }
            try
            {
                // The task is not awaited, so this returns at once; failures inside the connect
                // loop are traced there and never reach the caller.
                Task.Run(() =>
                    BeginOutgoingReverseConnectAsync(settings, CancellationToken.None));
            }
            finally
            {
                if (TraceBase.IncludeInterfaceCall)
                {
                    TraceBase.InterfaceCall("<= UaTcpTransportListener.OpenReverseConnect");
                }
            }
        }

        /// <summary>
        /// Sends BadConnectionClosed as an error message through a background disconnect, then
        /// disposes the channel and transport; m_connections is left unchanged.
        /// </summary>
        private void CloseConnection(Connection connection)
        {
            var errorMessage = connection.SecureChannel.CreateErrorResponse(StatusCodes.BadConnectionClosed, null);
            Disconnect(connection.Transport, errorMessage);
            connection.SecureChannel.Dispose();
            connection.Transport.Dispose();
        }

        /// <summary>
        /// Closes the listener.
        /// </summary>
        public void Close()
        {
            List<Connection> connectionsCopy = null;
            lock (m_connections)
            {
                // The set is copied under the lock so that CloseConnection runs without holding
                // it.
                connectionsCopy = new List<Connection>(m_connections);
            }

            foreach (var connection in connectionsCopy)
            {
                CloseConnection(connection);
            }

            // Dispose then detaches the handlers and releases the timer and the protocol listener.
            Dispose();
        }

        /// <summary>
        /// Opens the listener.
        /// </summary>
        /// <param name="endpointUrl">The endpoint URL.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="ct">The cancellation token.</param>
        private async Task OpenAsync(Uri endpointUrl, TransportListenerSettings settings, CancellationToken ct)
        {
            // A disposed listener cannot be reopened; through Open this surfaces as an
            // AggregateException.
            if (m_disposed)
            {
                throw new ObjectDisposedException("UaTcpTransportListener");
            }

            // Handlers are attached before ListenAsync, so events for connections accepted once
            // listening starts are handled.
            Listener = settings.ProtocolFactory.CreateListener(settings.ProtocolSettings);
            Listener.MessageReceived += Listener_MessageReceived;
            Listener.MessageProcessed += Listener_MessageProcessed;
            Listener.ConnectionOpened += Listener_ConnectionOpened;
            Listener.ConnectionClosed += Listener_ConnectionClosed;

            await Listener.ListenAsync(ct).ConfigureAwait(false);

            // Timer period is InactiveChannelLifetime with a floor of 60000, e.g. 30000 gives
            // 60000 and 120000 gives 120000; without configuration 60000 is used.
            // System.Threading.Timer reads it as milliseconds for both the first run and the
            // interval.
            var timeout = m_settings.Configuration != null
                ? Math.Max(m_settings.Configuration.InactiveChannelLifetime, 60000)
                : 60000;

            // Created only after ListenAsync completes, so if listening fails no cleanup timer
            // exists.
            m_cleanupThread = new Timer(OnCleanupConnections, null, timeout, timeout);
        }

        /// <summary>
        /// Cleans up inactive/expired connections.
        /// </summary>
        /// <param name="state">The state.</param>
        private void OnCleanupConnections(object state)
        {
            // Runs on a timer thread and holds the connection lock for the whole sweep, including
            // disposal and reverse-connect restarts.
            lock (m_connections)
            {
                // Candidates are collected first because the HashSet cannot be modified while it
                // is being enumerated.
                var connectionToRemove = new List<Connection>();

                foreach (var connection in m_connections)
                {
                    // get the effective channel lifetime (allow extra time for keep alive).
                    double channelLifetime = m_settings.Configuration.ChannelLifetime;

                    // Connections waiting for a handshake step or a further chunk are judged by
                    // InactiveChannelLifetime instead of ChannelLifetime.
                    if (connection.ExpectingImmediateMessage)
                    {
                        channelLifetime = m_settings.Configuration.InactiveChannelLifetime;
                    }

                    // Adds a 10% margin to whichever lifetime applies.
                    channelLifetime *= 1.1;

                    // Example: ChannelLifetime 600000 becomes 660000, so a connection whose
                    // LastActivityTime is 1000 is dropped once the tick count exceeds 661000.
                    if (Utils.GetTickCount() - channelLifetime > connection.LastActivityTime)
                    {
                        connectionToRemove.Add(connection);
                    }
                }

                // No error message is sent here; the channel and transport are disposed directly
                // after removal.
                foreach (var connection in connectionToRemove)
                {
                    m_connections.Remove(connection);
                    TraceBase.Info("Closing inactive connection '{0}' SCID={1}", connection.UniqueId, connection.SecureChannel.SecureChannelId);
                    connection.SecureChannel.Dispose();
                    connection.Transport.Dispose();

                    // For an outgoing reverse connection this reports the close and may start
                    // redialing.
                    RestartReverseConnect(connection);
                }
            }
        }

        /// <summary>
        /// Checks if connection is Removable e.g. not opened and not removable.
        /// </summary>
        /// <param name="connection"></param>
        /// <returns></returns>
        private bool IsConnectionRemovable(Connection connection)
        {
            // Decides whether AddConnection may evict this connection to make room: an unopened
            // connection without security is removable at once, otherwise it is removable once
            // LastActivityTime plus the applicable lifetime has passed.
            var securityEnabled = !connection.SecureChannel.SecurityDisabled;

            // get the effective channel lifetime (allow extra time for keep alive).
            var channelLifetime = m_settings.Configuration.ChannelLifetime;

            // Unopened connections and connections waiting for a reply get the inactive lifetime,
            // capped at 1000 when security is disabled: InactiveChannelLifetime 10000 gives 1000,
            // and 500 stays 500.
            if (connection.ExpectingImmediateMessage || connection.Opened == false)
            {
                if (securityEnabled)
                {
                    channelLifetime = m_settings.Configuration.InactiveChannelLifetime;
                }
                else
                {
                    channelLifetime = Math.Min(
                        1000,
                        m_settings.Configuration.InactiveChannelLifetime);
                }
            }

            if (connection.Opened == false && securityEnabled == false)
            {
                return true;
            }

            // Example: LastActivityTime 50000 and lifetime 1000 give 51000, so the connection
            // becomes removable once the tick count passes 51000; unlike OnCleanupConnections, no
            // 10% margin is added.
            var idleTime = connection.LastActivityTime + channelLifetime;

            if (idleTime < Utils.GetTickCount())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Gets the oldest connection available for removal.
        /// </summary>
        /// <returns></returns>
        private Connection GetOldestOutdatedConnection()
        {
            Connection outdatedConnection = null;

            foreach (var connection in m_connections)
            {
                // The age test comes before IsConnectionRemovable, so only connections older than
                // the current pick are checked; the result is the least recently active removable
                // connection, or null when none qualifies.
                if (outdatedConnection == null || connection.LastActivityTime < outdatedConnection.LastActivityTime)
                {
                    if (IsConnectionRemovable(connection))
                    {
                        outdatedConnection = connection;
                    }
                }
            }

            return outdatedConnection;
        }

        /// <summary>
        /// Adds a connection.
        /// </summary>
        /// <param name="transportConnection">The transport connection.</param>
        private void AddConnection(IProtocolConnection transportConnection)
        {
            if (TraceBase.IncludeProgramFlow)
            {
                TraceBase.ProgramFlow("=> UaTcpTransportListener.AddConnection");
            }
            try
            {
                lock (m_connections)
                {
                    // Collects the distinct security modes and policy URIs of all configured
                    // endpoint descriptions as the channel's allowed modes and profiles; with no
                    // descriptions both lists stay empty.
                    var securityProfileUris = new List<string>();
                    var securityModes = new List<MessageSecurityMode>();

                    if (m_settings.Descriptions != null)
                    {
                        foreach (var description in m_settings.Descriptions)
                        {
                            if (!securityModes.Contains(description.SecurityMode))
                            {
                                securityModes.Add(description.SecurityMode);
                            }

                            if (!securityProfileUris.Contains(description.SecurityPolicyUri))
                            {
                                securityProfileUris.Add(description.SecurityPolicyUri);
                            }
                        }
                    }

                    // Size and lifetime limits come from the configuration, cast to uint;
                    // MaxTokenLifetime is a fixed value, not taken from the configuration.
                    var channelSettings = new SecureChannelSettings
                    {
                        BufferManager = transportConnection.BufferManager,
                        LocalCertificates = m_settings.ServerCertificates,
                        DisableIncludeChains = m_settings.DisableIncludeChains,
                        MaxBufferSize = (uint)m_settings.Configuration.MaxBufferSize,
                        MaxMessageSize = (uint)m_settings.Configuration.MaxMessageSize,
                        MaxChunkCount = (uint)m_settings.Configuration.MaxChunkCount,
                        MinTokenLifetime = (uint)m_settings.Configuration.SecurityTokenLifetime,
                        MaxTokenLifetime = 86400000u,
                        SecureChannelLifetime = (uint)m_settings.Configuration.ChannelLifetime,
                        AllowedSecurityProfileUris = securityProfileUris,
                        AllowedSecurityModes = securityModes,
                        MessageContext = new MessageContext(m_settings.Configuration)
                        {
                            Factory = m_settings.Factory,
                            NamespaceUris = m_settings.NamespaceUris
                        }
                    };

                    // LastActivityTime starts at creation, so a connection that never sends
                    // anything still ages out.
                    var connection = new Connection
                    {
                        Transport = transportConnection,
                        SecureChannel = SecurityProvider.CreateSecureChannel(channelSettings),
                        Opened = false,
                        LastActivityTime = Utils.GetTickCount(),
                        UniqueId = Guid.NewGuid().ToString(),
                    };

                    // Back-reference that lets the transport's later events locate this record.
                    transportConnection.UserData = connection;

                    // check if the maximum connection count has been reached.
                    if (m_connections.Count == m_settings.Configuration.MaxChannelCount)
                    {
                        var connectionToRemove = GetOldestOutdatedConnection();

                        if (connectionToRemove == null)
                        {
                            if (TraceBase.IncludeInfo)
                            {
                                TraceBase.Info("Closing new connection '{0}'. No connection to remove found", connection.UniqueId);
                            }

                            try
                            {
                                // The rejected connection was never added to m_connections, so
                                // only its channel and transport are closed.
                                CloseConnection(connection);
                            }
                            catch (Exception e)
                            {
                                TraceBase.Warning(e, "Unexpected error closing unused connection. '{0}'", connection.UniqueId);
                            }

                            // The transport's UserData still points at the rejected record, but
                            // later events find it absent from m_connections and ignore it.
                            return;
                        }

                        if (TraceBase.IncludeInfo)
                        {
                            TraceBase.Info("Closing unused connection '{0}'", connectionToRemove.UniqueId);
                        }

                        // The evicted connection leaves the set before it is closed, so its later
                        // ConnectionClosed event neither disposes it again nor restarts reverse
                        // connect.
                        m_connections.Remove(connectionToRemove);

                        try
                        {
                            CloseConnection(connectionToRemove);
                        }
                        catch (Exception e)
                        {
                            TraceBase.Warning(e, "Unexpected error closing unused connection. '{0}'", connectionToRemove.UniqueId);
                        }
                    }

                    m_connections.Add(connection);

                    TraceBase.Info("Opening connection '{0}'", connection.UniqueId);
                }
            }
            finally
            {
                if (TraceBase.IncludeProgramFlow)
                {
                    TraceBase.ProgramFlow("<= UaTcpTransportListener.AddConnection");
                }
            }
        }

        /// <summary>
        /// Starts the OutgoingReverseConnectAsync until the connection count is reached.
        /// </summary>
        /// <param name="settings">The connection settings.</param>
        /// <param name="ct">The cancellation token.</param>
        private async Task BeginOutgoingReverseConnectAsync(ReverseConnectionSettings settings, CancellationToken ct)
        {
            // Checked once at entry; the loop checks m_disposed again after each attempt and after
            // each retry wait.
            if (m_disposed)
            {
                throw new ObjectDisposedException("UaTcpTransportListener");
            }

            if (TraceBase.IncludeInterfaceCall)
            {
                TraceBase.InterfaceCall("=> UaTcpTransportListener.BeginOutgoingReverseConnectAsync (" + settings.RemoteEndpointUrl + ")");
            }

            try
            {
                // Marks a loop as running for this settings object; the finally block sets it back
                // to false whatever the outcome.
                lock (m_beginOutgoingReverseConnectAsyncIsRunning)
                {
                    m_beginOutgoingReverseConnectAsyncIsRunning[settings] = true;
                }

                int count;
                do
                {
                    // count connections for the current settings
                    count = 0;
                    // Each pass recounts the connections whose ReverseConnectionSettings is this
                    // same object; e.g. ConnectionCount 2 with one live connection leads to one
                    // more attempt, then a recount.
                    lock (m_connections)
                    {
                        foreach (var connection in m_connections)
                        {
                            if (settings == connection.ReverseConnectionSettings)
                            {
                                count++;
                            }
                        }
                    }

                    if (count >= settings.ConnectionCount)
                    {
                        break;
                    }

                    var beforeReverseConnect = Utils.GetTickCount();
                    var error = await OutgoingReverseConnectAsync(settings, ct);
                    // A short pause after each attempt, before disposal is checked and the
                    // connections are recounted.
                    await Task.Delay(100);
                    if (m_disposed)
                    {
                        break;
                    }

                    // After a failure, or after a half-open reverse connection was flagged, waits
                    // so that attempts start no more often than once per RetryTimeout seconds,
                    // counted from the start of the attempt.
                    if (m_waitForRetryReverseHello || error.IsBad())
                    {
                        var beforeWait = Utils.GetTickCount();
                        // Example: RetryTimeout 5 gives 5000; if the attempt took 1200 the wait is
                        // 3800, and if it took 6000 the result is negative and no wait happens.
                        var waitTime = settings.RetryTimeout * 1000 - (int)(beforeWait - beforeReverseConnect);
                        if (waitTime > 0)
                        {
                            await Task.Delay(waitTime);
                        }

                        // Cleared after the wait, so the next attempt sends a ReverseHello again;
                        // the flag is a single field shared by all settings objects.
                        m_waitForRetryReverseHello = false;

                        if (m_disposed)
                        {
                            break;
                        }
                    }

                } while (count < settings.ConnectionCount);

                if (TraceBase.IncludeInfo)
                {
                    TraceBase.Info($"UaTcpTransportListener.BeginOutgoingReverseConnectAsync {count} connections opened for {settings.RemoteEndpointUrl}");
                }
            }
            catch (Exception e)
            {
                if (TraceBase.IncludeWarning)
                {
                    TraceBase.Warning(e, "Error on BeginOutgoingReverseConnectAsync");
                }
                // Rethrown into the task started by OpenReverseConnect or RestartReverseConnect,
                // neither of which awaits it.
                throw;
            }
            finally
            {
                lock (m_beginOutgoingReverseConnectAsyncIsRunning)
                {
                    m_beginOutgoingReverseConnectAsyncIsRunning[settings] = false;
                }

                if (TraceBase.IncludeInterfaceCall)
                {
                    TraceBase.InterfaceCall("<= UaTcpTransportListener.BeginOutgoingReverseConnectAsync (" + settings.RemoteEndpointUrl + ")");
                }
            }
        }

        /// <summary>
        /// Makes one outgoing attempt and returns its status: connects through the protocol
        /// listener, then either sends a ReverseHello or, if a half-open close was flagged, drops
        /// the new connection. Every path, failures included, raises
        /// OutgoingReverseConnectionOpened, with a null transport when the attempt did not succeed.
        /// </summary>
        private async Task<StatusCode> OutgoingReverseConnectAsync(ReverseConnectionSettings settings, CancellationToken ct)
        {
            OutgoingReverseConnectionUpdateEventArgs eventArgs = null;
            Connection connection = null;

            try
            {
                // Read into a local because Dispose can clear Listener from another thread; a null
                // listener is reported as BadConnectionClosed.
                var protocolListener = Listener;
                if (protocolListener == null)
                {
                    return StatusCodes.BadConnectionClosed;
                }
                var protocolConnection = await protocolListener.ConnectAsync(new Uri(settings.RemoteEndpointUrl), ct);
                // The new transport's UserData is read as the Connection record and tagged with
                // these settings, so the connect loop can count it and RestartReverseConnect can
                // find it.
                connection = protocolConnection.UserData as Connection;
                connection.ReverseConnectionSettings = settings;

                // shutdown (or restart) half open connections
                if (m_waitForRetryReverseHello)
                {
                    // The half-open connection is removed and disposed under the lock; the
                    // BadDisconnect status makes the connect loop wait out RetryTimeout before
                    // trying again.
                    lock (m_connections)
                    {
                        m_connections.Remove(connection);
                        connection.SecureChannel.Dispose();
                        connection.Transport.Dispose();
                    }

                    eventArgs = new OutgoingReverseConnectionUpdateEventArgs(
                        null,
                        settings,
                        new StatusCode(StatusCodes.BadDisconnect, "Could not establish reverse connection."));
                }
                else
                {
                    // The ReverseHello carries the local server URI and endpoint URL to the remote
                    // client; Good is reported once it has been handed to the transport.
                    var messageBuffer = connection.SecureChannel.CreateReverseHello(settings.LocalServerUri, settings.LocalEndpointUrl);
                    protocolConnection.SendMessage(messageBuffer, null);

                    eventArgs = new OutgoingReverseConnectionUpdateEventArgs(
                        protocolConnection,
                        settings,
                        StatusCodes.Good);
                }
            }
            catch (Exception e)
            {
                if (TraceBase.IncludeWarning)
                {
                    TraceBase.Warning(e, "Could not establish reverse connection to " + settings.RemoteEndpointUrl + ".");
                }
                // connection is null when the failure came before the record was read, so only a
                // record that was already read is removed and disposed.
                if (connection != null)
                {
                    lock (m_connections)
                    {
                        m_connections.Remove(connection);
                        connection.SecureChannel.Dispose();
                        connection.Transport.Dispose();
                    }
                }

                eventArgs = new OutgoingReverseConnectionUpdateEventArgs(
                    null,
                    settings,
                    new StatusCode(e, StatusCodes.BadUnexpectedError, "Could not establish reverse connection."));
            }

            // emit an event about the result
            try
            {
                // Handler exceptions are traced and not propagated, so the status still reaches
                // the connect loop.
                var outgoingReverseConnectionOpened = OutgoingReverseConnectionOpened;
                if (outgoingReverseConnectionOpened != null)
                {
                    outgoingReverseConnectionOpened(this, eventArgs);
                }
            }
            catch (Exception e)
            {
                TraceBase.Error(e, "Error raising OutgoingReverseConnectionOpened event.");
            }
            return eventArgs.Error;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Handles an incoming message.
        /// </summary>
        private void Listener_MessageReceived(object sender, MessageReceivedEventArgs e)
        {
            // The whole dispatch runs under the connection lock; steps that send also take the
            // send lock, always in the order m_connections first, then m_lockForSendMessage.
            lock (m_connections)
            {
                // find the correct connection.
                var connection = e.Connection.UserData as Connection;

                // Events for connections that were already removed or never admitted are ignored.
                if (!m_connections.Contains(connection))
                {
                    return;
                }

                connection.LastActivityTime = Utils.GetTickCount();

                var messageBuffer = e.Message.Body;
                // The transport is told not to release the body, so this method and the calls it
                // makes own the buffer; the error path below returns it to the pool explicitly.
                e.Message.DoNotReleaseBuffer = true;

                // The first four bytes of the body hold the UA-TCP message type, read in the
                // machine's byte order.
                var messageType = BitConverter.ToUInt32(messageBuffer.Array, messageBuffer.Offset);

                try
                {
                    switch (messageType)
                    {
                        case TcpMessageType.ReverseHello:
                            {
                                // check if we are using reverse connect
                                if (!m_settings.EnableReverseConnect)
                                {
                                    // A ReverseHello is accepted only when reverse connect is
                                    // enabled; the exception goes to the error path and
                                    // disconnects with BadTcpInternalError.
                                    throw new NotSupportedException();
                                }
                                var reverseConnectData = connection.SecureChannel.ProcessReverseHello(messageBuffer);
                                TraceBase.Info("Connection ReverseHello received '{0}'", connection.UniqueId);
                                ReportIncomingReverseConnectOpened(connection, reverseConnectData);
                                break;
                            }

                        case TcpMessageType.Hello:
                            {
                                // check if we use normal connections
                                if (m_settings.EnableReverseConnect && m_settings.DisableNormalConnect)
                                {
                                    // A plain Hello is refused only when reverse connect is on and
                                    // normal connect is disabled.
                                    throw new NotSupportedException();
                                }

                                // The acknowledge built from the Hello is sent under the send
                                // lock, and the connection then waits for OpenSecureChannel under
                                // the short inactive lifetime.
                                lock (m_lockForSendMessage)
                                {
                                    var buffer = connection.SecureChannel.ProcessHello(messageBuffer);
                                    connection.Transport.SendMessage(new BufferCollection(buffer), e.Message);
                                    connection.ExpectingImmediateMessage = true;

                                    TraceBase.Info("Connection Hello received '{0}'", connection.UniqueId);
                                }
                                break;
                            }

                        case TcpMessageType.OpenChannel:
                            {
                                OpenSecureChannelData openSecureChannelData = null;
                                var openSucceeded = false;
                                try
                                {
                                    lock (m_lockForSendMessage)
                                    {
                                        // Set before processing, so a failed open still leaves the
                                        // connection on the short inactive lifetime.
                                        connection.ExpectingImmediateMessage = true;
                                        var reply = connection.SecureChannel.ProcessOpenSecureChannelRequest(messageBuffer);
                                        TraceBase.Info(
                                            "Connection OpenChannel received '{0}' SCID={1}",
                                            connection.UniqueId,
                                            connection.SecureChannel.SecureChannelId);

                                        // find the endpoint description that matches the requested security policy.
                                        foreach (var endpoint in m_settings.Descriptions)
                                        {
                                            // Takes the first description whose security mode and
                                            // policy equal the channel's, skipping it when both it
                                            // and the channel have certificates whose thumbprints
                                            // differ.
                                            if (endpoint.SecurityMode != connection.SecureChannel.SecurityMode)
                                            {
                                                continue;
                                            }

                                            if (endpoint.SecurityPolicyUri != connection.SecureChannel.SecurityProfileUri)
                                            {
                                                continue;
                                            }

                                            // check if the certificates match, otherwise this is not a valid endpoint.
                                            if (endpoint.ServerCertificate != null && connection.SecureChannel.LocalCertificate != null)
                                            {
                                                if (new Certificate(endpoint.ServerCertificate, true).Thumbprint != connection.SecureChannel.LocalCertificate.Thumbprint)
                                                {
                                                    continue;
                                                }
                                            }

                                            // Endpoint is assigned before the client certificate
                                            // is validated, so it stays set even if validation
                                            // throws.
                                            connection.Endpoint = endpoint;

                                            // check if we need to verify client certificate
                                            var remoteCertificate = connection.SecureChannel.RemoteCertificate;

                                            // With no client certificate, or with security mode
                                            // None, validation is skipped and this endpoint is
                                            // accepted.
                                            if (remoteCertificate == null || endpoint.SecurityMode == MessageSecurityMode.None)
                                            {
                                                break;
                                            }

                                            var endpointConfiguration = endpoint.UserData as NormeTra.UaSchema.EndpointConfiguration;

                                            // check if we have an endpoint specific certificate validator or the one from the transport listener settings
                                            try
                                            {
                                                // A validator in the description's UserData takes
                                                // precedence over the listener-wide one from the
                                                // settings.
                                                if (endpointConfiguration != null && endpointConfiguration.CertificateValidator != null)
                                                {
                                                    endpointConfiguration.CertificateValidator.Validate(
                                                        remoteCertificate,
                                                        remoteCertificate.Issuers,
                                                        null,
                                                        null,
                                                        null);
                                                }
                                                else
                                                {
                                                    m_settings.CertificateValidator.Validate(
                                                        remoteCertificate,
                                                        remoteCertificate.Issuers,
                                                        null,
                                                        null,
                                                        null);
                                                }
                                            }
                                            catch (StatusException e1)
                                            {
                                                TraceBase.Error($"Certificate error {e1.StatusCode} for {remoteCertificate.SubjectName}");

                                                // Certificate failures in this list reach the client
                                                // as the generic BadSecurityChecksFailed; other
                                                // codes are rethrown unchanged.
                                                switch (e1.StatusCode.Code)
                                                {
                                                    case StatusCodes.BadCertificateInvalid:
                                                    case StatusCodes.BadCertificateUntrusted:
                                                    case StatusCodes.BadCertificateRevoked:
                                                    case StatusCodes.BadCertificateIssuerRevoked:
                                                    case StatusCodes.BadCertificateChainIncomplete:
                                                        {
                                                            throw new StatusException(StatusCodes.BadSecurityChecksFailed, e1.Message);
                                                        }
                                                }

                                                throw;
                                            }

                                            break;
                                        }

                                        // A secured channel needs a matching description; a
                                        // channel with mode None may go on with Endpoint still
                                        // null.
                                        if (connection.Endpoint == null && connection.SecureChannel.SecurityMode != MessageSecurityMode.None)
                                        {
                                            throw new StatusException(StatusCodes.BadSecurityPolicyRejected);
                                        }

                                        // The reply is sent only after the endpoint check, so a
                                        // rejected channel gets an error response from the catch
                                        // block instead.
                                        connection.Transport.SendMessage(new BufferCollection(reply), e.Message);
                                        connection.Opened = true;
                                        openSucceeded = true;

                                        TraceBase.Info(
                                            "CHANNEL ACCEPTED {1} {2} {3} {0}",
                                            connection.SecureChannel.EndpointUrl,
                                            connection.SecureChannel.RemoteCertificate != null
                                                ? connection.SecureChannel.RemoteCertificate.SubjectName
                                                : "",
                                            SecurityProfiles.GetDisplayName(connection.SecureChannel.SecurityProfileUri),
                                            connection.SecureChannel.SecurityMode);
                                    }
                                }

                                finally
                                {
                                    // The audit event runs in finally, so it fires for failed
                                    // opens as well. Status reports whether the open succeeded.
                                    openSecureChannelData = connection.SecureChannel.UserData as OpenSecureChannelData;
                                    // The event fires only when the secure channel put
                                    // OpenSecureChannelData into its UserData and someone is
                                    // subscribed.
                                    if (openSecureChannelData != null)
                                    {
                                        var handler = SecureChannelOpened;
                                        if (handler != null)
                                        {
                                            openSecureChannelData.Status = openSucceeded;
                                            handler(this, openSecureChannelData);
                                        }
                                    }
                                }

                                break;
                            }

                        case TcpMessageType.CloseChannel:
                            {
                                CloseSecureChannelData closeSecureChannelData = null;
                                // Audit data is built only when someone is subscribed, and its
                                // timestamp is taken before the close request is processed.
                                var handler = SecureChannelClosed;
                                if (handler != null)
                                {
                                    closeSecureChannelData = new CloseSecureChannelData()
                                    {
                                        ActionTimeStamp = DateTime.UtcNow,
                                        SecureChannelId = connection.SecureChannel.SecureChannelId.ToString()
                                    };
                                }

                                try
                                {
                                    connection.SecureChannel.ProcessCloseRequest(messageBuffer);
                                    TraceBase.Info("Connection CloseChannel received '{0}' SCID={1}", connection.UniqueId, connection.SecureChannel.SecureChannelId);
                                    // Disconnect runs in the background with an empty message.
                                    Disconnect(connection.Transport);
                                }
                                finally
                                {
                                    // Status is reported as true even if ProcessCloseRequest
                                    // threw, because it is set in finally.
                                    if (closeSecureChannelData != null)
                                    {
                                        closeSecureChannelData.Status = true;
                                        handler(this, closeSecureChannelData);
                                    }
                                }

                                break;
                            }

                        case TcpMessageType.Message:
                        case TcpMessageType.MessageIntermediate:
                        case TcpMessageType.MessageFinal:
                            {
                                var data = connection.SecureChannel.ProcessRequest(messageBuffer);

                                // Only a decoded request is reported; when Request is null only
                                // the activity time was updated.
                                if (data.Request != null)
                                {
                                    // An intermediate chunk means more chunks must follow, so the
                                    // short inactive lifetime applies until the final one arrives.
                                    connection.ExpectingImmediateMessage = (messageType == TcpMessageType.MessageIntermediate);
                                    // ReportMessage runs the upper-layer handler synchronously
                                    // while the connection lock is held.
                                    ReportMessage(connection, data);
                                }

                                break;
                            }
                    }
                }
                catch (Exception ex)
                {
                    // Error responses below are built from the secure channel; messageBuffer is
                    // returned to the pool once the fault path no longer reads it.
                    ArraySegment<byte> errorMessage;

                    var se = ex as StatusException;

                    var unknownErrorReceived = false;

                    // A StatusException's code and message go to the client; any other exception
                    // maps to BadTcpInternalError with the exception text.
                    if (se != null)
                    {
                        // BadServiceUnsupported is answered with a ServiceFault while the
                        // connection stays open, instead of disconnecting.
                        if (se.StatusCode.CodeBits == StatusCodes.BadServiceUnsupported)
                        {
                            unknownErrorReceived = true;
                        }

                        errorMessage = connection.SecureChannel.CreateErrorResponse(se.StatusCode.Code, se.Message);
                    }
                    else
                    {
                        errorMessage = connection.SecureChannel.CreateErrorResponse(StatusCodes.BadTcpInternalError, ex.Message);
                    }

                    // Every other error disconnects in the background after sending the error
                    // message.
                    if (!unknownErrorReceived)
                    {
                        TraceBase.Info("Connection Disconnect '{0}' SCID={1}", connection.UniqueId, connection.SecureChannel.SecureChannelId);
                        Disconnect(connection.Transport, errorMessage);
                    }
                    else
                    {
                        // spec requires sending error message back to client.
                        try
                        {
                            if (TraceBase.IncludeWarning)
                            {
                                TraceBase.Warning("TypeId of message unknown. Trying to decode RequestHeader and send ServiceFault");
                            }
                            // Decodes the request header from the original buffer to address the
                            // fault; if that or the send fails, this falls back to a blocking
                            // disconnect with the error message.
                            var buffer = connection.SecureChannel.CreateServiceFault(messageBuffer, StatusCodes.BadServiceUnsupported);
                            connection.Transport.SendMessage(buffer, null);
                        }
                        catch (Exception unexpectedException)
                        {
                            if (TraceBase.IncludeError)
                            {
                                TraceBase.Error(unexpectedException, "Error when processing message as unknown service.");
                            }
                            DisconnectSyncAndSendError(connection.Transport, errorMessage);
                        }
                    }

                    e.Connection.BufferManager.ReturnBuffer(messageBuffer.Array, "Listener_MessageReceived");

                    if (se != null)
                    {
                        // A token renewal before the channel is open is logged as a warning, not
                        // an error; the connection was still disconnected above.
                        if (se.StatusCode.Code == StatusCodes.BadRequestTypeInvalid &&
                            se.Message == "Cannot renew a token before the channel is opened.")
                        {
                            if (TraceBase.IncludeWarning)
                            {
                                TraceBase.Warning("Error processing incoming message. SecureChannelId={0}, Cannot renew a token before the channel is opened. Might be allowed and correct behavior in reconnect scenarios.", connection.SecureChannel.SecureChannelId);
                            }
                            return;
                        }
                    }

                    TraceBase.Error(ex, "Error processing incoming message. SecureChannelId={0}", connection.SecureChannel.SecureChannelId);
                }
            }
        }

        /// <summary>
        /// Handles an message processed event.
        /// </summary>
        private void Listener_MessageProcessed(object sender, MessageReceivedEventArgs e)
        {
            // Refreshes the activity time after the upper layer has finished a message, so the
            // time spent handling a request does not count as idle.
            lock (m_connections)
            {
                var connection = e.Connection.UserData as Connection;
                if (!m_connections.Contains(connection))
                {
                    return;
                }

                connection.LastActivityTime = Utils.GetTickCount();
            }
        }

        /// <summary>
        /// Reports the incoming message.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="data">The data.</param>
        private void ReportMessage(Connection connection, ProcessRequestData data)
        {
            // Wraps the decoded request together with the shared send lock, so the handler's later
            // ProcessingComplete call can send the response from any thread.
            var message = new Message(
                Listener.TransportProfileUri,
                m_listenerId,
                connection,
                data.RequestId,
                data.Request,
                m_lockForSendMessage);

            try
            {
                var handler = MessageReceived;
                if (handler == null)
                {
                    // With no subscriber the client receives a BadServiceUnsupported fault rather
                    // than no answer.
                    throw new StatusException(StatusCodes.BadServiceUnsupported);
                }

                handler(this, new TransportMessageEventArgs(message));
            }
            catch (Exception exception)
            {
                // A handler exception becomes a ServiceFault sent through ProcessingComplete; if
                // that send also throws, the exception reaches the catch in
                // Listener_MessageReceived.
                var fault = CreateFault(message.Request, exception);
                message.ProcessingComplete(fault);
            }
        }

        /// <summary>
        /// Reports an opened incoming reverse connection.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="data">The data.</param>
        private void ReportIncomingReverseConnectOpened(Connection connection, ReverseConnectData data)
        {
            // Marked before the handler is raised, so the close is still reported later if raising
            // throws.
            connection.IncomingReverseConnection = true;

            var handler = IncomingReverseConnectionOpened;
            if (handler == null)
            {
                // Without a subscriber the ReverseHello is rejected, and the caller's error path
                // disconnects the connection.
                throw new StatusException(StatusCodes.BadServiceUnsupported);
            }
            handler(this, new IncomingReverseConnectionOpenedEventArgs(connection.Transport, data));
        }

        /// <summary>
        /// Reports a closed incoming reverse connection.
        /// </summary>
        /// <param name="connection">The connection.</param>
        private void ReportIncomingReverseConnectClosed(Connection connection)
        {
            if (connection.IncomingReverseConnection)
            {
                var handler = IncomingReverseConnectionClosed;
                if (handler != null)
                {
                    handler(this, new IncomingReverseConnectionClosedEventArgs(connection.Transport));
                }
            }
        }

        /// <summary>
        /// Creates a service fault result based on the exception.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="exception">The exception.</param>
        /// <returns>The service result.</returns>
        private ServiceFault CreateFault(IServiceRequest request, Exception exception)
        {
            // Default diagnostics mask, replaced by the client's ReturnDiagnostics when a request
            // header is present.
            var diagnosticsMasks = DiagnosticsMasks.ServiceNoInnerStatus;
            var fault = new ServiceFault();

            if (request != null)
            {
                fault.ResponseHeader.Timestamp = DateTime.UtcNow;

                if (request.RequestHeader != null)
                {
                    fault.ResponseHeader.RequestHandle = request.RequestHeader.RequestHandle;
                    // The client's ReturnDiagnostics bits are used directly as the mask, so the
                    // client decides how much detail the fault carries.
                    diagnosticsMasks = (DiagnosticsMasks)request.RequestHeader.ReturnDiagnostics;
                }
            }

            StatusCode result = StatusCodes.Good;

            var se = exception as StatusException;
            // StatusExceptions are expected faults traced at interface level; any other exception
            // is logged as an error.
            if (se != null)
            {
                result = new StatusCode(se);
                if (TraceBase.IncludeInterfaceCall)
                {
                    TraceBase.InterfaceCall("Service Fault Occurred. Reason={0}", result);
                }
            }
            else
            {
                result = new StatusCode(exception);
                TraceBase.Error(exception, "SERVER - Unexpected Service Fault: {0}", exception.Message);
            }

            fault.ResponseHeader.ServiceResult = result;
            // DiagnosticInfo puts its strings into the table and refers to them by index; the
            // table is then stored in the header as a StringCollection.
            var stringTable = new StringTable();
            fault.ResponseHeader.ServiceDiagnostics = new DiagnosticInfo(result, diagnosticsMasks, true, stringTable);
            fault.ResponseHeader.StringTable = new StringCollection(stringTable);

            return fault;
        }

        /// <summary>
        /// Disconnects in the background.
        /// </summary>
        private void Disconnect(IProtocolConnection connection, ArraySegment<byte> message = new ArraySegment<byte>())
        {
            // DisconnectAsync is neither awaited nor observed, so the caller continues at once and
            // errors from it never reach the caller.
            Task.Run(() =>
            {
                connection.DisconnectAsync(message, CancellationToken.None);
            });
        }

        /// <summary>
        /// Disconnects and waits until the error message is sent.
        /// </summary>
        private void DisconnectSyncAndSendError(IProtocolConnection connection, ArraySegment<byte> message = new ArraySegment<byte>())
        {
            // Blocks until DisconnectAsync completes, so the error message has been handed off
            // before the caller goes on; failures arrive wrapped in an AggregateException.
            connection.DisconnectAsync(message, CancellationToken.None).Wait();
        }

        private void Listener_ConnectionOpened(object sender, ConnectionStateChangeEventArgs e)
        {
            try
            {
                // Failures are traced here so a failed accept does not propagate into the protocol
                // listener's event raise.
                AddConnection(e.Connection);
            }
            catch (Exception ex)
            {
                TraceBase.Warning(ex, "Unexpected error accepting a new connection.");
            }
        }

        private void RestartReverseConnect(Connection connection)
        {
            // Only outgoing reverse connections have settings, so other connections are ignored
            // here.
            if (connection.ReverseConnectionSettings != null)
            {
                try
                {
                    var handler = OutgoingReverseConnectionClosed;
                    if (handler != null)
                    {
                        var eventArgs = new OutgoingReverseConnectionUpdateEventArgs(
                           null,
                           connection.ReverseConnectionSettings,
                           StatusCodes.Good);
                        handler(this, eventArgs);
                    }
                }
                catch (Exception e)
                {
                    TraceBase.Error(e, "Error raising OutgoingReverseConnectionClosed event.");
                }

                // A RetryTimeout of 0 or less turns off redialing after a close.
                if (connection.ReverseConnectionSettings.RetryTimeout > 0)
                {
                    bool beginOutgoingReverseConnectAsyncIsRunning = false;
                    lock (m_beginOutgoingReverseConnectAsyncIsRunning)
                    {
                        m_beginOutgoingReverseConnectAsyncIsRunning.TryGetValue(
                            connection.ReverseConnectionSettings,
                            out beginOutgoingReverseConnectAsyncIsRunning);
                    }

                    // A loop already running for these settings recounts and redials on each pass,
                    // so no second loop is started.
                    if (!beginOutgoingReverseConnectAsyncIsRunning)
                    {
                        Task.Run(() =>
                            BeginOutgoingReverseConnectAsync(
                                connection.ReverseConnectionSettings,
                                CancellationToken.None));
                    }
                    else
                    {
                        if (TraceBase.IncludeInterfaceCall)
                        {
                            TraceBase.InterfaceCall("BeginOutgoingReverseConnectAsync is already running");
                        }
                    }
                }
            }
        }

        private void Listener_ConnectionClosed(object sender, ConnectionStateChangeEventArgs e)
        {
            try
            {
                var connection = (Connection)e.Connection.UserData;

                var sendErrorMessage = false;
                var removeConnection = false;

                lock (m_connections)
                {
                    if (m_connections.Contains(connection))
                    {
                        removeConnection = true;

                        // An error response is sent only while the transport is still connected or
                        // opening and the close was not a plain BadDisconnect.
                        sendErrorMessage = (connection.Transport.State == ConnectionState.Connected ||
                             connection.Transport.State == ConnectionState.Opening)
                            && e.Error.CodeBits != StatusCodes.BadDisconnect;

                        // A BadDisconnect while still opening flags a half-open reverse
                        // connection; the next outgoing attempt then drops its new connection and
                        // the loop waits out RetryTimeout.
                        if (connection.Transport.State == ConnectionState.Opening)
                        {
                            if (e.Error.CodeBits == StatusCodes.BadDisconnect)
                            {
                                m_waitForRetryReverseHello = true;
                            }
                        }

                        m_connections.Remove(connection);
                    }
                }

                // Sent outside the connection lock because DisconnectSyncAndSendError blocks until
                // the disconnect finishes.
                if (sendErrorMessage)
                {
                    var errorMessage = connection.SecureChannel.CreateErrorResponse(e.Error.Code, e.Error.Message);
                    DisconnectSyncAndSendError(connection.Transport, errorMessage);
                }

                if (removeConnection)
                {
                    TraceBase.Info("Closing connection '{0}' SCID={1}", connection.UniqueId, connection.SecureChannel.SecureChannelId);
                    connection.SecureChannel.Dispose();
                    connection.Transport.Dispose();

                    // Only records that were still tracked get here, so evicted or already-removed
                    // connections are not redialed from this path.
                    RestartReverseConnect(connection);

                }

                // Runs for every closed transport, but raises IncomingReverseConnectionClosed only
                // for connections that received a ReverseHello.
                ReportIncomingReverseConnectClosed(connection);
            }
            catch (Exception ex)
            {
                TraceBase.Warning(ex, "Unexpected error closing connection.");
            }
        }

        #endregion
    }
}
