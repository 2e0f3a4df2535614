#region Using Directives

using System;
using System.Collections.Generic;
using System.Threading;
using NormeTra.UaBase;
#endregion

namespace NormeTra.UaClient
{
    #region Session Class
    public partial class Session : IDisposable, IMapperContext
    {
        #region CreateMonitoredItemsAsyncResult Class
        /// <summary>
        /// Stores the state of an asynchronous request to create monitored items.
        /// </summary>
        private class CreateMonitoredItemsAsyncResult : Session.SessionAsyncResult
        {
            public CreateMonitoredItemsAsyncResult(AsyncCallback callback, object userData, int timeout) : base(callback, userData, timeout)
            {
            }

            public Subscription Subscription { get; set; }
            public IList<MonitoredItem> MonitoredItems { get; set; }
            public TimestampsToReturn TimestampsToReturn { get; set; }
            public MonitoredItemCreateRequestCollection CreateRequests { get; set; }
            public MonitoredItemCreateRequestCollection CurrentCreateRequests { get; set; }
            public int CurrentIndex { get; set; }
            public List<MonitoredItemCreateResult> Results { get; set; }
        }
        #endregion

        #region ModifyMonitoredItemsAsyncResult Class
        /// <summary>
        /// Stores the state of an asynchronous request to modify monitored items.
        /// </summary>
        private class ModifyMonitoredItemsAsyncResult : Session.SessionAsyncResult
        {
            public ModifyMonitoredItemsAsyncResult(AsyncCallback callback, object userData, int timeout) : base(callback, userData, timeout)
            {
            }

            public Subscription Subscription { get; set; }
            public IList<MonitoredItem> MonitoredItems { get; set; }
            public TimestampsToReturn TimestampsToReturn { get; set; }
            public List<MonitoredItemModifyRequest> ModifyRequests { get; set; }
            public MonitoredItemModifyRequestCollection CurrentModifyRequests { get; set; }
            public int CurrentIndex { get; set; }
            public List<MonitoredItemModifyResult> Results { get; set; }
        }
        #endregion

        #region DeleteMonitoredItemsAsyncResult Class
        /// <summary>
        /// Stores the state of an asynchronous request to delete monitored items.
        /// </summary>
        private class DeleteMonitoredItemsAsyncResult : Session.SessionAsyncResult
        {
            public DeleteMonitoredItemsAsyncResult(AsyncCallback callback, object userData, int timeout) : base(callback, userData, timeout)
            {
            }

            public Subscription Subscription { get; set; }
            public IList<MonitoredItem> MonitoredItems { get; set; }
            public List<uint> DeleteRequests { get; set; }
            public UInt32Collection CurrentDeleteRequests { get; set; }
            public int CurrentIndex { get; set; }
            public List<StatusCode> Results { get; set; }
        }
        #endregion

        #region SetMonitoringModeAsyncResult Class
        /// <summary>
        /// Stores the state of an asynchronous request to set the monitoring mode.
        /// </summary>
        private class SetMonitoringModeAsyncResult : Session.SessionAsyncResult
        {
            public SetMonitoringModeAsyncResult(AsyncCallback callback, object userData, int timeout) : base(callback, userData, timeout)
            {
            }

            public Subscription Subscription { get; set; }
            public MonitoringMode MonitoringMode { get; set; }
            public IList<MonitoredItem> MonitoredItems { get; set; }
            public List<uint> ModifyRequests { get; set; }
            public UInt32Collection CurrentModifyRequests { get; set; }
            public int CurrentIndex { get; set; }
            public List<StatusCode> Results { get; set; }
        }
        #endregion

        #region SetTriggeringAsyncResult Class
        /// <summary>
        /// Stores the state of an asynchronous request to modify triggers.
        /// </summary>
        private class SetTriggeringAsyncResult : Session.SessionAsyncResult
        {
            public SetTriggeringAsyncResult(AsyncCallback callback, object userData, int timeout) : base(callback, userData, timeout)
            {
            }

            public Subscription Subscription { get; set; }
            public UInt32Collection AddRequests { get; set; }
            public UInt32Collection RemoveRequests { get; set; }
            public SetTriggeringResult Result { get; set; }
        }
        #endregion

        #region RepublishAsyncResult Class
        /// <summary>
        /// Stores the state of an asynchronous republish request.
        /// </summary>
        private class RepublishAsyncResult : Session.SessionAsyncResult
        {
            public RepublishAsyncResult(AsyncCallback callback, object userData, int timeout) : base(callback, userData, timeout)
            {
            }

            public Subscription Subscription { get; set; }
            public NotificationMessage NotificationMessage { get; set; }
        }
        #endregion

        #region TransferFromSessionAsyncResult Class
        /// <summary>
        /// Stores the state of an asynchronous request to transfer subscriptions from another session.
        /// </summary>
        private class TransferFromSessionAsyncResult : Session.SessionAsyncResult
        {
            public Session SourceSession;
            public List<TransferFromSessionResult> Results;

            public TransferFromSessionAsyncResult(AsyncCallback callback, object userData, int timeout) : base(callback, userData, timeout)
            {
            }
        }
        #endregion

        #region TransferSubscriptionsAsyncResult Class
        /// <summary>
        /// Stores the state of an asynchronous request to transfer subscriptions by id.
        /// </summary>
        private class TransferSubscriptionsAsyncResult : Session.SessionAsyncResult
        {
            public TransferSubscriptionsAsyncResult(AsyncCallback callback, object userData, int timeout) : base(callback, userData, timeout)
            {
            }

            public IList<uint> SubscriptionsToTransfer { get; set; }
            public bool SendInitialValues { get; set; }
            public UInt32Collection CurrentSubscriptionsToTransfer { get; set; }
            public int CurrentIndex { get; set; }
            public List<TransferResult> Results { get; set; }
        }
        #endregion

        #region TransferSubscriptionAsyncResult Class
        /// <summary>
        /// Stores the state of an asynchronous request to transfer subscription objects.
        /// </summary>
        private class TransferSubscriptionAsyncResult : Session.SessionAsyncResult
        {
            public TransferSubscriptionAsyncResult(AsyncCallback callback, object userData, int timeout) : base(callback, userData, timeout)
            {
            }

            public IList<Subscription> Subscriptions { get; set; }
            public TransferResultCollection Results { get; set; }
        }
        #endregion

        #region TransferSubscriptionData Class
        /// <summary>
        /// Stores the data needed to transfer a single subscription.
        /// </summary>
        private class TransferSubscriptionData
        {
            public Subscription Subscription { get; set; }
            public NamespaceTable NamespaceTable { get; set; }
            public RequestSettings RequestSettings { get; set; }
        }
        #endregion

        #region QueryAsyncResult Class
        /// <summary>
        /// Stores the state of an asynchronous query request.
        /// </summary>
        private class QueryAsyncResult : Session.SessionAsyncResult
        {
            public QueryAsyncResult(AsyncCallback callback, object userData, int timeout) : base(callback, userData, timeout)
            {
            }

            public ViewDescription View { get; set; }
            public NodeTypeDescriptionCollection NodesToQuery { get; set; }
            public ContentFilter ContentFilter { get; set; }
            public byte[] ContinuationPoint { get; set; }
            public List<QueryDataSet> DataSets { get; set; }
            public QueryValidationResult ValidationResult { get; set; }
        }
        #endregion

        #region State Enumeration
        /// <summary>
        /// The internal state of the session.
        /// </summary>
        protected enum State
        {
            /// <summary>
            /// The numeric values are fixed explicitly, so reordering the members does not change a
            /// stored or compared value.
            /// </summary>
            Disconnected = 0,
            Disconnecting = 1,
            Connecting = 2,
            Reconnecting = 3,
            Connected = 4,
            Reactivating = 5,
            Disposed = 6,
            Closed = 7,
            Disposing = 8
        }
        #endregion
    }
    #endregion

    #region ServerConnectionStatusUpdateEventArgs Class
    /// <summary>
    /// The current status of the connection to the Server.
    /// </summary>
    public class ServerConnectionStatusUpdateEventArgs : EventArgs
    {
        #region Constructors
        /// <summary> 
        /// Initializes the object with the current and previous status and the error.
        /// </summary>
        internal ServerConnectionStatusUpdateEventArgs(ServerConnectionStatus status, ServerConnectionStatus previousStatus, StatusCode error)
        {
            Status = status;
            PreviousStatus = previousStatus;
            Error = error;
        }
        #endregion

        #region Properties
        /// <summary> 
        /// Gets the current connection status.
        /// </summary>
        public ServerConnectionStatus Status { get; private set; }

        /// <summary> 
        /// Gets the previous connection status.
        /// </summary>
        public ServerConnectionStatus PreviousStatus { get; private set; }

        /// <summary> 
        /// Gets the error the causes a session to abort.
        /// </summary>
        public StatusCode Error { get; private set; }
        #endregion
    }
    #endregion

    #region SessionValidationEventArgs Class
    /// <summary>
    /// A validation error detected during an attempt to activate a session.
    /// </summary>
    public class SessionValidationEventArgs : EventArgs
    {
        #region Constructors
        /// <summary> 
        /// Initializes the object with the validation error.
        /// </summary>
        internal SessionValidationEventArgs(StatusCode error)
        {
            Error = error;
        }
        #endregion
        
        #region Properties
        /// <summary> 
        /// Gets the validation error.
        /// </summary>
        public StatusCode Error { get; private set; }

        /// <summary> 
        /// Gets or sets a value indicating whether to ignore the error.
        /// </summary>
        public bool Ignore { get; set; }
        #endregion
    }
    #endregion

    #region UpdateEndpointEventArgs Class
    /// <summary>
    /// Provides information for the UpdateEndpointEvent event.
    /// </summary>
    public class UpdateEndpointEventArgs : EventArgs
    {
        #region Constructors
        /// <summary> 
        /// Initializes the object with the current discovery URL, the current endpoint and the list of available endpoints.
        /// </summary>
        internal UpdateEndpointEventArgs(Uri discoveryUrl, EndpointDescription selectedEndpoint, IList<EndpointDescription> availableEndpoints)
        {
            // UseDnsNameAndPortFromDiscoveryUrl is not set here and stays false unless a handler
            // changes it.
            DiscoveryUrl = discoveryUrl;
            SelectedEndpoint = selectedEndpoint;
            AvailableEndpoints = availableEndpoints;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Discovery URL that was used to discover the endpoints.
        /// </summary>
        public Uri DiscoveryUrl { get; set; }
        
        /// <summary>
        /// Specifies if the values of Server.Uri and Server.DiscoveryUrl should be updated from the DiscoveryUrl.
        /// </summary>
        public bool UseDnsNameAndPortFromDiscoveryUrl { get; set; }
        
        /// <summary> 
        /// Gets or sets the endpoint that will be used to connect to the server. 
        /// </summary>
        public EndpointDescription SelectedEndpoint { get; set; }
        
        /// <summary>
        /// Gets the available endpoints.
        /// </summary>
        public IList<EndpointDescription> AvailableEndpoints { get; private set; }
        #endregion
    }
    #endregion
    
    #region InsecureCredentialsEventArgs Class
    /// <summary>
    /// Provides information for the InsecureCredentials event.
    /// </summary>
    public class InsecureCredentialsEventArgs : EventArgs
    {
        #region Constructors
        /// <summary> 
        /// No default constructor.
        /// </summary>
        internal InsecureCredentialsEventArgs()
        {
        }
        #endregion

        #region Properties
        /// <summary> 
        /// Gets or sets whether insecure credentials are allowed. 
        /// </summary>
        public bool AllowInsecureCredentials { get; set; }

        /// <summary> 
        /// Gets the error
        /// </summary>
        public StatusCode StatusCode { get; internal set; }

        /// <summary>
        /// Gets the ServerNonce
        /// </summary>
        public byte[] ServerNonce { get; internal set; }

        /// <summary>
        /// Gets the uri of the encryption algorithm.
        /// </summary>
        public string EncryptionAlgorithm { get; internal set; }
        #endregion
    }
    #endregion

    #region SetTriggeringResult Class
    /// <summary>
    /// Contains the results of a request to modify the triggers of a subscription.
    /// </summary>
    public class SetTriggeringResult
    {
        /// <summary>
        /// The results for the items to add to the monitoring.
        /// </summary>
        public List<StatusCode> AddResults { get; set; }

        /// <summary>
        /// The results for the items to remove from the monitoring.
        /// </summary>
        public List<StatusCode> RemoveResults { get; set; }
    }
    #endregion

    #region QueryContext Class
    /// <summary>
    /// Contains the parameters for a QueryAsync call.
    /// </summary>
    public class QueryContext
    {
        /// <summary>
        /// Gets or sets the view description to query.
        /// </summary>
        public ViewDescription View { get; set; }

        /// <summary>
        /// Gets or sets the list of node type that appear in the view.
        /// </summary>
        public List<NodeTypeDescription> NodeTypes { get; set; }

        /// <summary>
        /// Gets or sets the filter to apply to response.
        /// </summary>
        public ContentFilter ContentFilter { get; set; }

        /// <summary>
        /// Gets or sets the maximum number of data sets to return in the response.
        /// </summary>
        public uint MaxNumberOfDataSets { get; set; }

        /// <summary>
        /// Gets or sets the maximum number of references to return for each node in a data set.
        /// </summary>
        public uint MaxNumberOfReferences { get; set; }
    }
    #endregion

    #region QueryValidationResult Class
    /// <summary>
    /// Contains the results of a request to validate a query.
    /// </summary>
    public class QueryValidationResult
    {
        /// <summary>
        /// Gets the the validation results for each node type specified in the request.
        /// </summary>
        public List<ParsingResult> Results;

        /// <summary>
        /// Gets the element operand validation results for the content filter specified in the request.
        /// </summary>
        public ContentFilterResult FilterResult;
    }
    #endregion

    #region TransferFromSessionResult Class
    /// <summary>
    /// Contains the results of a request to transfer a subscription from one session to another.
    /// </summary>
    public class TransferFromSessionResult
    {
        /// <summary>
        /// The local transferred subscription.
        /// </summary>
        public Subscription Subscription;

        /// <summary>
        /// The status code returned by the server when the subscription was transferred.
        /// </summary>
        public StatusCode StatusCode;

        /// <summary>
        /// The sequence numbers waiting to ber republished.
        /// </summary>
        public List<uint> AvailableSequenceNumbers;
    }
    #endregion
    
    /// <summary>
    /// Wraps a Session object and allows it to easily be used from Administration clients.
    /// </summary>
    public class SessionMethodHelper : IDisposable
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the SessionMethodHelper class.
        /// </summary>
        /// <param name="application">An active application instance that can be used to construct client sessions.</param>
        public SessionMethodHelper(ApplicationInstanceBase application)
        {
            if (application == null)
            {
                throw new ArgumentNullException("application");
            }

            m_application = application;
            m_event = new ManualResetEvent(false);
            // A helper that creates its own sessions owns them and disconnects and disposes them
            // on Dispose.
            m_disposeSession = true;

            // initialize local session objects.
            DefaultRequestSettings = new RequestSettings
            {
                OperationTimeout = 30000,
                DiagnosticsMasks = DiagnosticsMasks.SymbolicIdAndText
            };
        }

        /// <summary>
        /// Initializes a new instance of the SessionMethodHelper class.
        /// </summary>
        /// <param name="session">An active session instance that will be reused (not disposed).</param>
        public SessionMethodHelper(Session session)
        {
            if (session == null)
            {
                throw new ArgumentNullException("session");
            }

            m_session = session;
            // The given session belongs to the caller, so the helper never disposes it.
            m_disposeSession = false;
            m_event = new ManualResetEvent(false);
            m_application = session.Application;

            // initialize local session objects.
            DefaultRequestSettings = new RequestSettings {
                OperationTimeout = m_session.DefaultRequestSettings.OperationTimeout,
                MaxOperationsPerRequest = m_session.DefaultRequestSettings.MaxOperationsPerRequest,
                DiagnosticsMasks = DiagnosticsMasks.SymbolicIdAndText
            };
        }
        #endregion
        
        #region IDisposable Members
        /// <summary>
        /// An implementation of Dispose.
        /// </summary>
        public void Dispose()
        {            
            // Finalization is suppressed because all cleanup is done through Dispose(true).
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// An overrideable version of the Dispose.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_session != null)
                {
                    // A session passed to the constructor is owned by the caller, so it is neither
                    // disconnected nor disposed here; only the reference is dropped.
                    if (m_disposeSession)
                    {
                        try
                        {
                            // Disconnect uses a short 5000 ms timeout and its exceptions are
                            // swallowed so that Dispose still reaches the session's own Dispose.
                            m_session.Disconnect(SubscriptionCleanupPolicy.Delete, new RequestSettings { OperationTimeout = 5000 });
                        }
                        catch (Exception) { }
                        m_session.Dispose();
                    }
                    m_session = null;
                }

                // The wait handle is closed last and cleared, so a second Dispose does nothing.
                if (m_event != null)
                {
                    m_event.Close();
                    m_event = null;
                }
            }
        }
        #endregion

        #region Private Fields
        private ApplicationInstanceBase m_application;
        private string m_endpointUrl;
        private UserIdentity m_adminCredentials;
        private Session m_session;
        private ManualResetEvent m_event;
        private bool m_disposeSession;
        #endregion

        #region Public Properties        
        /// <summary>
        /// Gets or sets the discovery URL used to discover an endpoint to connect to.
        /// </summary>
        public string EndpointUrl
        {
            get { return m_endpointUrl; }
            set { m_endpointUrl = value; }
        }
        
        /// <summary>
        /// Gets the session used by the session method helper.
        /// </summary>
        public Session Session
        {
            get { return m_session; }
            private set { m_session = value; }
        }

        /// <summary>
        /// The default service request settings.
        /// </summary>
        public RequestSettings DefaultRequestSettings
        {
            get;
            set;
        }

        /// <summary>
        /// The default request timeout.
        /// </summary>
        public int DefaultTimeout
        {
            // Returns 0 when no default settings are set, as well as when the configured timeout
            // is 0.
            get { return DefaultRequestSettings != null ? DefaultRequestSettings.OperationTimeout : 0; }
        }
        
        /// <summary>
        /// Gets or sets the credentials to use if the client is specifically requesting admin privileges.
        /// </summary>
        public UserIdentity AdminCredentials
        {
            get { return m_adminCredentials; }
            set { m_adminCredentials = value; }
        }
        
        /// <summary>
        /// True if the session is connected to the server.
        /// </summary>
        public bool IsConnected
        {
            get 
            { 
                if (m_session == null)
                {
                    return false;
                }

                // A watchdog timeout warning still counts as connected, since the session has not
                // been lost yet.
                return
                    (m_session.ConnectionStatus == ServerConnectionStatus.Connected) ||
                    (m_session.ConnectionStatus == ServerConnectionStatus.ConnectionWarningWatchdogTimeout);
            }
        }
        #endregion

        #region Public Events
        /// <summary>
        /// Raised when the status of the connection with the server changes.
        /// </summary>
        public event EventHandler ServerStatusChanged;
        /// <summary>
        /// Raised when admin credentials are required to connect.
        /// </summary>
        public event EventHandler<CredentialsRequiredEventArgs> AdminCredentialsRequired;
        #endregion
        
        #region Connect/Disconnect Methods
        /// <summary>
        /// Connects to the server and waits until the connection is established.
        /// </summary>
        public void Connect(int timeout)
        {
            // Reset before starting the connect so a signal left over from an earlier connection
            // cannot end the wait below at once.
            m_event.Reset();

            BeginConnect(null, null);

            // A timeout of zero means wait without limit; WaitOne treats -1 as an infinite wait.
            if (timeout == 0)
            {
                timeout = -1;
            }

            // The event is set on a transition into Connected or when the connect fails, so only a
            // wait that sees neither ends here; the helper is disconnected before the throw so no
            // half-open session is left behind.
            if (!m_event.WaitOne(timeout))
            {
                Disconnect();
                throw new TimeoutException();
            }

            // check for error.
            if (!IsConnected)
            {
                Disconnect();
                throw new StatusException(StatusCodes.BadNotConnected, "A fatal error occurred when trying to connect to the GDS.");
            }
        }

        /// <summary>
        /// Begins connecting to the server.
        /// </summary>
        public void BeginConnect(AsyncCallback callback, object callbackData)
        {
            // The endpoint URL must be set before connecting; nothing is created or disconnected
            // when it is missing.
            if (m_endpointUrl == null)
            {
                throw new ArgumentNullException(
                    "An endpoint must be provided before connecting",
                    "endpoint");
            }

            // disconnect any existing session.
            Disconnect();

            // create the session.
            Session session = new Session(m_application);

            // assign a session name for diagnostics.
            session.SessionName = m_application.ApplicationUri;

            // use the admin credentials.
            if (AdminCredentials == null)
            {
                // With no stored credentials the AdminCredentialsRequired handlers are asked; if
                // there are none the session connects with a null identity.
                UserIdentity credentials = RequestAdminCredentials();
                session.UserIdentity = credentials;
            }
            else
            {
                session.UserIdentity = AdminCredentials;
            }

            // assume the any DNS aliases can be used to access the server.
            session.UseDnsNameAndPortFromDiscoveryUrl = true;

            // specify a reasonable timeout.
            session.SecureChannelTimeout = session.DefaultRequestSettings.OperationTimeout = (DefaultRequestSettings.OperationTimeout > 0)?DefaultRequestSettings.OperationTimeout:30000;
            session.DefaultRequestSettings.DiagnosticsMasks = DiagnosticsMasks.SymbolicIdAndText;

            session.ConnectionStatusUpdate += Session_ConnectionStatusUpdate;

            // The new session is stored before BeginConnect so the status handler, which compares
            // the sender with Session, accepts updates the connect raises.
            m_session = session;

            // OnConnectComplete casts AsyncState to Session, so the default callback is always
            // paired with the session as its state. A caller that passes its own callback must
            // call EndConnect itself.
            if (callback == null)
            {
                callback = OnConnectComplete;
                callbackData = session;
            }

            // connect the session.
            session.BeginConnect(
                m_endpointUrl,
                SecuritySelection.BestAvailable,
                null,
                RetryInitialConnect.No,
                DefaultRequestSettings,
                callback,
                callbackData);
        }

        /// <summary>
        /// Disconnects from the server.
        /// </summary>
        public void Disconnect()
        {
            // keep a local reference in case the callback is raised as the session is being closed.
            Session session = m_session;

            // The local copy keeps the session usable even if a callback clears m_session while
            // the disconnect runs.
            if (session != null)
            {
                session.Disconnect(SubscriptionCleanupPolicy.Delete);               
                // Clearing the field makes later status updates from this session fail the current
                // session check.
                m_session = null;
            }
        }
        #endregion

        #region Protected Properties
        /// <summary>
        /// Gets a value indicating whether the session method helper has the right to close the session.
        /// </summary>
        protected bool MustCloseSession
        {
            // True only for a helper built from an application instance, which owns the sessions
            // it creates.
            get { return m_disposeSession; }
        }
        #endregion

        #region Protected Members
        /// <summary>
        /// Called when admin credentials are required.
        /// </summary>
        protected UserIdentity RequestAdminCredentials()
        {
            // The delegate is copied once so a handler removed on another thread between the null
            // check and the call cannot cause a null reference.
            EventHandler<CredentialsRequiredEventArgs> callback = AdminCredentialsRequired;

            if (callback == null)
            {
                return null;
            }

            CredentialsRequiredEventArgs args = new CredentialsRequiredEventArgs(m_adminCredentials);

            callback(this, args);

            // Cancelling aborts the connect by throwing before any session connect is started.
            if (args.CancelConnect)
            {
                throw new StatusException(StatusCodes.BadOperationAbandoned);
            }

            // Single use credentials are not cached, so the handlers are asked again on the next
            // connect; otherwise the supplied credentials are kept for later connects.
            if (args.SingleUse)
            {
                m_adminCredentials = null;
            }
            else
            {
                m_adminCredentials = args.Credentials;
            }

            return args.Credentials;
        }

        /// <summary>
        /// Called when connect operation completes.
        /// </summary>
        private void OnConnectComplete(IAsyncResult result)
        {
            Session session = (Session)result.AsyncState;

            try
            {
                session.EndConnect(result);
            }
            catch (Exception e)
            {
                // Failures are traced only for the current session; a session already replaced or
                // disconnected fails without a trace.
                if (Object.ReferenceEquals(session, m_session))
                {
                    TraceBase<TraceClientModuleInfo>.Error(e, "Unexpected error connecting to server.");
                    m_event.Set();
                }

                return;
            }
        }

        /// <summary>
        /// Called when disconnect operation completes.
        /// </summary>
        private void OnDisconnectComplete(IAsyncResult result)
        {
            Session session = (Session)result.AsyncState;

            try
            {
                // The session is disposed only when EndDisconnect succeeds.
                session.EndDisconnect(result);
                session.Dispose();
            }
            catch (Exception e)
            {
                if (Object.ReferenceEquals(session, m_session))
                {
                    TraceBase<TraceClientModuleInfo>.Error(e, "Unexpected error disconnecting from server.");
                }

                return;
            }
        }

        /// <summary>
        /// Called when delete subscriptions operation completes.
        /// </summary>
        private void OnDeleteSubscriptionComplete(IAsyncResult result)
        {
            Subscription subscription = (Subscription)result.AsyncState;

            try
            {
                subscription.EndDelete(result);
            }
            catch (Exception e)
            {
                // A failed delete is traced only while the subscription still belongs to the
                // current session.
                if (Object.ReferenceEquals(subscription.Session, m_session))
                {
                    TraceBase<TraceClientModuleInfo>.Error(e, "Unexpected error deleting subscription.");
                }
            }
        }
        
        /// <summary>
        /// Handles a validation error during connect.
        /// </summary>
        private void Session_SessionValidationError(Session sender, SessionValidationEventArgs e)
        {
            if (!Object.ReferenceEquals(sender, this.Session))
            {
                return;
            }

            TraceBase<TraceClientModuleInfo>.Warning("A validation error occurred while connecting to the server. {0}.", e.Error.ToString(true));
            
            e.Ignore = true;
        }

        /// <summary>
        /// Handles a status change update.
        /// </summary>
        private void Session_ConnectionStatusUpdate(Session sender, ServerConnectionStatusUpdateEventArgs e)
        {
            // Exceptions from ServerStatusChanged handlers are traced here and never reach the
            // session that raised the update.
            try
            {
                // ignore updates caused by a completed transfer.
                if (!Object.ReferenceEquals(sender, this.Session))
                {
                    return;
                }

                // Signal the waiting Connect only when the session first becomes Connected; a
                // repeated Connected update after an earlier one does not set the event again.
                if (e.Status == ServerConnectionStatus.Connected)
                {
                    if (e.PreviousStatus != ServerConnectionStatus.Connected)
                    {
                        m_event.Set();
                    }
                }

                EventHandler callback = ServerStatusChanged;

                if (callback != null)
                {
                    callback(this, new EventArgs());
                }
            }
            catch (Exception exception)
            {
                TraceBase<TraceClientModuleInfo>.Error(exception, "Unexpected error processing connection status update.");
            }
        }
        #endregion
    }

    #region CredentialsRequiredEventArgs Class
    /// <summary>
    /// Provides information for the AdminCredentialsRequired event.
    /// </summary>
    public class CredentialsRequiredEventArgs : EventArgs
    {
        #region Constructors
        /// <summary> 
        /// Initializes the object with the current credentials.
        /// </summary>
        /// <param name="credentials"></param>
        public CredentialsRequiredEventArgs(UserIdentity credentials)
        {
            // The current credentials are passed in so a handler can see and keep or replace them;
            // Credentials is returned as the result.
            Credentials = credentials;
        }
        #endregion

        #region Properties
        /// <summary> 
        /// Gets or sets the credentials to use when connecting to the server. 
        /// </summary>
        public UserIdentity Credentials { get; set; }

        /// <summary>
        /// If true the credentials must be provided for every connection attempt.
        /// </summary>
        public bool SingleUse { get; set; }

        /// <summary>
        /// Indicates that the connect operation should be canceled.
        /// </summary>
        public bool CancelConnect { get; set; }
        #endregion
    }
    #endregion
}
