#region Using Directives
using System;
using System.IO;
using System.Collections;
using System.Threading;
using System.Collections.Generic;
using System.Security.Cryptography;
using NormeTra.UaBase;
#endregion

namespace NormeTra.UaClient
{
    /// <summary>
    /// Manages the session between the client and the Server.
    /// </summary>
    public partial class Session : IDisposable, IMapperContext
    {
        #region SessionAsyncResult Class
        /// <summary>
        /// A base class for the results of an asynchronous call.
        /// </summary>
        protected class SessionAsyncResult : AsyncResultBase
        {
            /// <summary>
            /// Initializes the object with default values.
            /// </summary>
            /// <param name="callback">The callback.</param>
            /// <param name="userData">The user data.</param>
            /// <param name="timeout">The timeout.</param>
            public SessionAsyncResult(AsyncCallback callback, object userData, int timeout)
                : base(callback, userData, timeout)
            {
            }

            /// <summary>
            /// The session object.
            /// </summary>
            public SessionClient Session { get; set; }

            /// <summary>
            /// The settings used for the request.
            /// </summary>
            public RequestSettings RequestSettings { get; set; }
        }
        #endregion

        #region AsyncResult Classes

        /// <summary>
        /// The result of an asynchronous Connect call.
        /// </summary>
        private class ConnectAsyncResult : SessionAsyncResult
        {
            /// <summary>
            /// Initializes the object with default values.
            /// </summary>
            /// <param name="callback">The callback.</param>
            /// <param name="userData">The user data.</param>
            /// <param name="timeout">The timeout.</param>
            public ConnectAsyncResult(AsyncCallback callback, object userData, int timeout)
                : base(callback, userData, timeout)
            {
            }

            public int ConnectCounter { get; set; }
            public Uri EndpointUrl { get; set; }
            public EndpointDescription Endpoint { get; set; }
            public string ServerUri { get; set; }
            public bool UseSecurity { get; set; }
            public string TransportProfileUri { get; set; }
            public bool RetryInitialConnect { get; set; }
            public DiscoveryClient Discovery { get; set; }
            public byte[] ClientNonce { get; set; }
            public NodeId SessionId { get; set; }
            public NodeId AuthenticationToken { get; set; }
            public double RevisedSessionTimeout { get; set; }
            public byte[] ServerNonce { get; set; }
            public ICertificate ServerCertificate { get; set; }
            public ICertificate[] ServerCertificateChain { get; set; }
            public EndpointDescriptionCollection ServerEndpoints { get; set; }
            public SignedSoftwareCertificateCollection ServerSoftwareCertificates { get; set; }
            public uint MaxRequestMessageSize { get; set; }
            public List<Subscription> Subscriptions { get; set; }
        }

        /// <summary>
        /// The result of an asynchronous Reconnect call.
        /// </summary>
        private class ReconnectAsyncResult : ConnectAsyncResult
        {
            /// <summary>
            /// Initializes the object with default values.
            /// </summary>
            /// <param name="callback">The callback.</param>
            /// <param name="userData">The user data.</param>
            /// <param name="timeout">The timeout.</param>
            public ReconnectAsyncResult(AsyncCallback callback, object userData, int timeout)
                : base(callback, userData, timeout)
            {
            }

            public NamespaceTable NamespaceUris { get; set; }
            public bool ServerCertificateUpdateRequired { get; set; }
        }

        /// <summary>
        /// The result of an asynchronous Disconnect call.
        /// </summary>
        private class DisconnectAsyncResult : SessionAsyncResult
        {
            /// <summary>
            /// Initializes the object with default values.
            /// </summary>
            /// <param name="callback">The callback.</param>
            /// <param name="userData">The user data.</param>
            /// <param name="timeout">The timeout.</param>
            public DisconnectAsyncResult(AsyncCallback callback, object userData, int timeout)
                : base(callback, userData, timeout)
            {
            }

            public int ConnectCounter { get; set; }
        }

        /// <summary>
        /// The result of an asynchronous Cancel call.
        /// </summary>
        private class CancelAsyncResult : SessionAsyncResult
        {
            /// <summary>
            /// Initializes the object with default values.
            /// </summary>
            /// <param name="callback">The callback.</param>
            /// <param name="userData">The user data.</param>
            /// <param name="timeout">The timeout.</param>
            public CancelAsyncResult(AsyncCallback callback, object userData, int timeout)
                : base(callback, userData, timeout)
            {
            }

            public uint CancelCount { get; set; }
        }

        /// <summary>
        /// The result of an asynchronous Read call.
        /// </summary>
        private class ReadAsyncResult : SessionAsyncResult
        {
            /// <summary>
            /// Initializes the object with default values.
            /// </summary>
            /// <param name="callback">The callback.</param>
            /// <param name="userData">The user data.</param>
            /// <param name="timeout">The timeout.</param>
            public ReadAsyncResult(AsyncCallback callback, object userData, int timeout)
                : base(callback, userData, timeout)
            {
            }

            public IList<ReadValueId> NodesToRead { get; set; }
            public uint MaxAge { get; set; }
            public TimestampsToReturn TimestampsToReturn { get; set; }
            public ReadValueIdCollection CurrentNodesToRead { get; set; }
            public int CurrentIndex { get; set; }
            public List<DataValue> Results { get; set; }
        }

        /// <summary>
        /// The result of an asynchronous Write call.
        /// </summary>
        private class WriteAsyncResult : SessionAsyncResult
        {
            /// <summary>
            /// Initializes the object with default values.
            /// </summary>
            /// <param name="callback">The callback.</param>
            /// <param name="userData">The user data.</param>
            /// <param name="timeout">The timeout.</param>
            public WriteAsyncResult(AsyncCallback callback, object userData, int timeout)
                : base(callback, userData, timeout)
            {
            }

            public IList<WriteValue> NodesToWrite { get; set; }
            public WriteValueCollection CurrentNodesToWrite { get; set; }
            public int CurrentIndex { get; set; }
            public List<StatusCode> Results { get; set; }
        }

        /// <summary>
        /// The result of an asynchronous ChangeUser call.
        /// </summary>
        private class ChangeUserAsyncResult : SessionAsyncResult
        {
            /// <summary>
            /// Initializes the object with default values.
            /// </summary>
            /// <param name="callback">The callback.</param>
            /// <param name="userData">The user data.</param>
            /// <param name="timeout">The timeout.</param>
            public ChangeUserAsyncResult(AsyncCallback callback, object userData, int timeout)
                : base(callback, userData, timeout)
            {
            }

            public UserIdentity UserIdentity { get; set; }
            public byte[] ServerNonce { get; set; }
        }

        /// <summary>
        /// The result of an asynchronous Browse call.
        /// </summary>
        private class BrowseAsyncResult : SessionAsyncResult
        {
            /// <summary>
            /// Initializes the object with default values.
            /// </summary>
            /// <param name="callback">The callback.</param>
            /// <param name="userData">The user data.</param>
            /// <param name="timeout">The timeout.</param>
            public BrowseAsyncResult(AsyncCallback callback, object userData, int timeout)
                : base(callback, userData, timeout)
            {
            }

            public BrowseDescriptionCollection NodesToBrowse { get; set; }
            public ByteStringCollection ContinuationPoints { get; set; }
            public byte[] ContinuationPoint { get; set; }
            public List<ReferenceDescription> Results { get; set; }
        }

        /// <summary>
        /// The result of an asynchronous Browse call.
        /// </summary>
        private class BrowseListAsyncResult : SessionAsyncResult
        {
            /// <summary>
            /// Initializes the object with default values.
            /// </summary>
            /// <param name="callback">The callback.</param>
            /// <param name="userData">The user data.</param>
            /// <param name="timeout">The timeout.</param>
            public BrowseListAsyncResult(AsyncCallback callback, object userData, int timeout)
                : base(callback, userData, timeout)
            {
            }

            public ViewDescription View { get; set; }
            public List<BrowseDescription> NodesToBrowse { get; set; }
            public uint MaxReferencesPerBrowse { get; set; }
            public int MaxBrowsesPerRequest { get; set; }
            public int CurrentIndex { get; set; }
            public BrowseDescriptionCollection NodesToReBrowse { get; set; }
            public List<int> NodesToReBrowseIndex { get; set; }
            public BrowseDescriptionCollection CurrentNodesToBrowse { get; set; }
            public List<int> CurrentNodesToBrowseIndex { get; set; }
            public ByteStringCollection ContinuationPoints { get; set; }
            public List<List<ReferenceDescription>> References { get; set; }
        }

        /// <summary>
        /// The result of an asynchronous TranslateBrowsePath call.
        /// </summary>
        private class TranslateBrowsePathAsyncResult : SessionAsyncResult
        {
            /// <summary>
            /// Initializes the object with default values.
            /// </summary>
            /// <param name="callback">The callback.</param>
            /// <param name="userData">The user data.</param>
            /// <param name="timeout">The timeout.</param>
            public TranslateBrowsePathAsyncResult(AsyncCallback callback, object userData, int timeout)
                : base(callback, userData, timeout)
            {
            }

            public List<BrowsePath> PathsToTranslate { get; set; }
            public BrowsePathCollection CurrentPathsToTranslate { get; set; }
            public int CurrentIndex { get; set; }
            public List<BrowsePathResult> Results { get; set; }
        }

        /// <summary>
        /// The result of an asynchronous Call call.
        /// </summary>
        private class CallListAsyncResult : SessionAsyncResult
        {
            /// <summary>
            /// Initializes the object with default values.
            /// </summary>
            /// <param name="callback">The callback.</param>
            /// <param name="userData">The user data.</param>
            /// <param name="timeout">The timeout.</param>
            public CallListAsyncResult(AsyncCallback callback, object userData, int timeout)
                : base(callback, userData, timeout)
            {
            }

            public IList<CallMethodRequest> MethodsToCall { get; set; }
            public CallMethodRequestCollection CurrentMethodsToCall { get; set; }
            public int CurrentIndex { get; set; }
            public List<CallMethodResult> Results { get; set; }
        }    

        /// <summary>
        /// The result of an asynchronous HistoryReadData call.
        /// </summary>
        private class HistoryReadDataAsyncResult : SessionAsyncResult
        {
            /// <summary>
            /// Initializes the object with default values.
            /// </summary>
            /// <param name="callback">The callback.</param>
            /// <param name="userData">The user data.</param>
            /// <param name="timeout">The timeout.</param>
            public HistoryReadDataAsyncResult(AsyncCallback callback, object userData, int timeout)
                : base(callback, userData, timeout)
            {
            }

            public TimestampsToReturn TimestampsToReturn { get; set; }
            public bool ReleaseContinuationPoints { get; set; }
            public HistoryReadDetails Details { get; set; }
            public IList<HistoryReadValueId> NodesToRead { get; set; }
            public HistoryReadValueIdCollection CurrentNodesToRead { get; set; }
            public int CurrentIndex { get; set; }
            public List<HistoryDataReadResult> Results { get; set; }
        }

        /// <summary>
        /// The result of an asynchronous HistoryUpdateData call.
        /// </summary>
        private class HistoryUpdateDataAsyncResult : SessionAsyncResult
        {
            /// <summary>
            /// Initializes the object with default values.
            /// </summary>
            /// <param name="callback">The callback.</param>
            /// <param name="userData">The user data.</param>
            /// <param name="timeout">The timeout.</param>
            public HistoryUpdateDataAsyncResult(AsyncCallback callback, object userData, int timeout)
                : base(callback, userData, timeout)
            {
            }

            public IList<ExtensionObject> NodesToUpdate { get; set; }
            public ExtensionObjectCollection CurrentNodesToUpdate { get; set; }
            public int CurrentIndex { get; set; }
            public List<HistoryDataUpdateResult> Results { get; set; }
        }

        /// <summary>
        /// The result of an asynchronous HistoryReadEvent call.
        /// </summary>
        private class HistoryReadEventAsyncResult : SessionAsyncResult
        {
            /// <summary>
            /// Initializes the object with default values.
            /// </summary>
            /// <param name="callback">The callback.</param>
            /// <param name="userData">The user data.</param>
            /// <param name="timeout">The timeout.</param>
            public HistoryReadEventAsyncResult(AsyncCallback callback, object userData, int timeout)
                : base(callback, userData, timeout)
            {
            }

            public bool ReleaseContinuationPoints { get; set; }
            public ReadEventDetails Details { get; set; }
            public IList<HistoryReadValueId> NodesToRead { get; set; }
            public HistoryReadValueIdCollection CurrentNodesToRead { get; set; }
            public int CurrentIndex { get; set; }
            public List<HistoryEventReadResult> Results { get; set; }
        }

        /// <summary>
        /// The result of an asynchronous HistoryUpdateEvent call.
        /// </summary>
        private class HistoryUpdateEventAsyncResult : SessionAsyncResult
        {
            /// <summary>
            /// Initializes the object with default values.
            /// </summary>
            /// <param name="callback">The callback.</param>
            /// <param name="userData">The user data.</param>
            /// <param name="timeout">The timeout.</param>
            public HistoryUpdateEventAsyncResult(AsyncCallback callback, object userData, int timeout)
                : base(callback, userData, timeout)
            {
            }

            public IList<ExtensionObject> NodesToUpdate { get; set; }
            public ExtensionObjectCollection CurrentNodesToUpdate { get; set; }
            public int CurrentIndex { get; set; }
            public List<HistoryEventUpdateResult> Results { get; set; }
        }

        /// <summary>
        /// The result of an asynchronous AddNodes call.
        /// </summary>
        private class AddNodesAsyncResult : SessionAsyncResult
        {
            /// <summary>
            /// Initializes the object with default values.
            /// </summary>
            /// <param name="callback">The callback.</param>
            /// <param name="userData">The user data.</param>
            /// <param name="timeout">The timeout.</param>
            public AddNodesAsyncResult(AsyncCallback callback, object userData, int timeout)
                : base(callback, userData, timeout)
            {
            }

            public IList<AddNodesItem> NodesToAdd { get; set; }
            public AddNodesItemCollection CurrentNodesToAdd { get; set; }
            public int CurrentIndex { get; set; }
            public List<AddNodesResult> Results { get; set; }
        }
        
        /// <summary>
        /// The result of an asynchronous AddReferences call.
        /// </summary>
        private class AddReferencesAsyncResult : SessionAsyncResult
        {
            /// <summary>
            /// Initializes the object with default values.
            /// </summary>
            /// <param name="callback">The callback.</param>
            /// <param name="userData">The user data.</param>
            /// <param name="timeout">The timeout.</param>
            public AddReferencesAsyncResult(AsyncCallback callback, object userData, int timeout)
                : base(callback, userData, timeout)
            {
            }

            public IList<AddReferencesItem> ReferencesToAdd { get; set; }
            public AddReferencesItemCollection CurrentReferencesToAdd { get; set; }
            public int CurrentIndex { get; set; }
            public List<StatusCode> Results { get; set; }
        }

        /// <summary>
        /// The result of an asynchronous DeleteNodes call.
        /// </summary>
        private class DeleteNodesAsyncResult : SessionAsyncResult
        {
            /// <summary>
            /// Initializes the object with default values.
            /// </summary>
            /// <param name="callback">The callback.</param>
            /// <param name="userData">The user data.</param>
            /// <param name="timeout">The timeout.</param>
            public DeleteNodesAsyncResult(AsyncCallback callback, object userData, int timeout)
                : base(callback, userData, timeout)
            {
            }

            public IList<DeleteNodesItem> NodesToDelete { get; set; }
            public DeleteNodesItemCollection CurrentNodesToDelete { get; set; }
            public int CurrentIndex { get; set; }
            public List<StatusCode> Results { get; set; }
        }

        /// <summary>
        /// The result of an asynchronous DeleteReferences call.
        /// </summary>
        private class DeleteReferencesAsyncResult : SessionAsyncResult
        {
            /// <summary>
            /// Initializes the object with default values.
            /// </summary>
            /// <param name="callback">The callback.</param>
            /// <param name="userData">The user data.</param>
            /// <param name="timeout">The timeout.</param>
            public DeleteReferencesAsyncResult(AsyncCallback callback, object userData, int timeout)
                : base(callback, userData, timeout)
            {
            }

            public IList<DeleteReferencesItem> ReferencesToDelete { get; set; }
            public DeleteReferencesItemCollection CurrentReferencesToDelete { get; set; }
            public int CurrentIndex { get; set; }
            public List<StatusCode> Results { get; set; }
        }

        /// <summary>
        /// The result of an asynchronous RegisterNodes call.
        /// </summary>
        private class RegisterNodesAsyncResult : SessionAsyncResult
        {
            /// <summary>
            /// Initializes the object with default values.
            /// </summary>
            /// <param name="callback">The callback.</param>
            /// <param name="userData">The user data.</param>
            /// <param name="timeout">The timeout.</param>
            public RegisterNodesAsyncResult(AsyncCallback callback, object userData, int timeout)
                : base(callback, userData, timeout)
            {
            }

            public IList<NodeId> NodesToRegister { get; set; }
            public NodeIdCollection CurrentNodesToAdd { get; set; }
            public int CurrentIndex { get; set; }
            public List<NodeId> Results { get; set; }
        }

        /// <summary>
        /// The result of an asynchronous UnregisterNodes call.
        /// </summary>
        private class UnregisterNodesAsyncResult : SessionAsyncResult
        {
            /// <summary>
            /// Initializes the object with default values.
            /// </summary>
            /// <param name="callback">The callback.</param>
            /// <param name="userData">The user data.</param>
            /// <param name="timeout">The timeout.</param>
            public UnregisterNodesAsyncResult(AsyncCallback callback, object userData, int timeout)
                : base(callback, userData, timeout)
            {
            }

            public IList<NodeId> NodesToUnregister { get; set; }
            public NodeIdCollection CurrentNodesToUnregister { get; set; }
            public int CurrentIndex { get; set; }
            public List<StatusCode> Results { get; set; }
        }

        /// <summary>
        /// The result of an asynchronous Activate call.
        /// </summary>
        private class ReactivateAsyncResult : SessionAsyncResult
        {
            /// <summary>
            /// Initializes the object with default values.
            /// </summary>
            /// <param name="callback">The callback.</param>
            /// <param name="userData">The user data.</param>
            /// <param name="timeout">The timeout.</param>
            public ReactivateAsyncResult(AsyncCallback callback, object userData, int timeout)
                : base(callback, userData, timeout)
            {
            }

            public int ConnectCounter { get; set; }
            public EndpointDescription Endpoint { get; set; }
            public NodeId SessionId { get; set; }
            public NodeId AuthenticationToken { get; set; }
            public byte[] ServerNonce { get; set; }
            public ICertificate ServerCertificate { get; set; }
            public ICertificate[] ServerCertificateChain { get; set; }
            public bool ServerCertificateUpdateReqired { get; set; }
        }

        /// <summary>
        /// The result of an asynchronous CreateSubscription call.
        /// </summary>
        private class CreateSubscriptionAsyncResult : SessionAsyncResult
        {
            /// <summary>
            /// Initializes the object with default values.
            /// </summary>
            /// <param name="callback">The callback.</param>
            /// <param name="userData">The user data.</param>
            /// <param name="timeout">The timeout.</param>
            public CreateSubscriptionAsyncResult(AsyncCallback callback, object userData, int timeout)
                : base(callback, userData, timeout)
            {
            }

            public Subscription Subscription { get; set; }
            public uint SubscriptionId { get; set; }
            public double RevisedPublishingInterval { get; set; }
            public double RevisedLifetime { get; set; }
            public double RevisedMaxKeepAliveTime { get; set; }
            public byte Priority { get; set; }
            public uint MaxNotificationsPerPublish { get; set; }
            public bool PublishingEnabled { get; set; }
        }

        /// <summary>
        /// The result of an asynchronous ModifySubscription call.
        /// </summary>
        private class ModifySubscriptionAsyncResult : SessionAsyncResult
        {
            /// <summary>
            /// Initializes the object with default values.
            /// </summary>
            /// <param name="callback">The callback.</param>
            /// <param name="userData">The user data.</param>
            /// <param name="timeout">The timeout.</param>
            public ModifySubscriptionAsyncResult(AsyncCallback callback, object userData, int timeout)
                : base(callback, userData, timeout)
            {
            }

            public Subscription Subscription { get; set; }
            public double RevisedPublishingInterval { get; set; }
            public double RevisedLifetime { get; set; }
            public double RevisedMaxKeepAliveTime { get; set; }
            public byte Priority { get; set; }
            public uint MaxNotificationsPerPublish { get; set; }
        }

        /// <summary>
        /// The result of an asynchronous DeleteSubscription call.
        /// </summary>
        private class DeleteSubscriptionAsyncResult : SessionAsyncResult
        {
            /// <summary>
            /// Initializes the object with default values.
            /// </summary>
            /// <param name="callback">The callback.</param>
            /// <param name="userData">The user data.</param>
            /// <param name="timeout">The timeout.</param>
            public DeleteSubscriptionAsyncResult(AsyncCallback callback, object userData, int timeout)
                : base(callback, userData, timeout)
            {
            }

            public StatusCodeCollection Results { get; set; }
        }

        /// <summary>
        /// The result of an asynchronous SetPublishingMode.
        /// </summary>
        private class SetPublishingModeAsyncResult : SessionAsyncResult
        {
            /// <summary>
            /// Initializes the object with default values.
            /// </summary>
            /// <param name="callback">The callback.</param>
            /// <param name="userData">The user data.</param>
            /// <param name="timeout">The timeout.</param>
            public SetPublishingModeAsyncResult(AsyncCallback callback, object userData, int timeout)
                : base(callback, userData, timeout)
            {
            }

            public Subscription Subscription { get; set; }
            public bool PublishingEnabled { get; set; }
            public StatusCodeCollection Results { get; set; }
        }

        /// <summary>
        /// The result of an asynchronous Publish call.
        /// </summary>
        private class PublishAsyncResult : SessionAsyncResult
        {
            /// <summary>
            /// Initializes the object with default values.
            /// </summary>
            /// <param name="callback">The callback.</param>
            /// <param name="userData">The user data.</param>
            /// <param name="timeout">The timeout.</param>
            public PublishAsyncResult(AsyncCallback callback, object userData, int timeout)
                : base(callback, userData, timeout)
            {
            }

            public uint RequestId { get; set; }
            public SubscriptionAcknowledgementCollection Acknowledgements { get; set; }
        }

        /// <summary>
        /// The data structure used to queue a publish response.
        /// </summary>
        private class QueuePublishReponse
        {
            public Subscription Subscription;
            public List<uint> AvailableSequenceNumbers;
            public bool MoreNotifications;
            public NotificationMessage NotificationMessage;
            public bool SendPublish;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Updates the state.
        /// </summary>
        /// <param name="state">The state.</param>
        private void ChangeSessionState(State state)
        {
            lock (m_lock)
            {
                // report the state change.
                if (TraceBase<TraceClientModuleInfo>.IncludeData)
                {
                    var block = TraceBase<TraceClientModuleInfo>.StartDataBlock();
                    TraceBase<TraceClientModuleInfo>.Data(block, "Session.State {", Array.Empty<object>());
                    TraceBase<TraceClientModuleInfo>.Data(block, "   OldState = {0}", m_state);
                    TraceBase<TraceClientModuleInfo>.Data(block, "   NewState = {0}", state);
                    TraceBase<TraceClientModuleInfo>.Data(block, "}", Array.Empty<object>());
                    TraceBase<TraceClientModuleInfo>.EndDataBlock(block);
                }

                // do any state specific operations.
                if (state == State.Connected)
                {
                    if (m_watchdogTimer == null)
                    {
                        AdaptWatchDogTimes();

                        m_watchdogReadPending = false;
                        m_watchdogReadTime = Utils.GetTickCount() + WatchdogCycleTime;
                        m_watchdogTimer = new Timer(OnWatchdogCycle, m_connectCounter, (int)WatchdogCycleTime, (int)WatchdogCycleTime);
                    }
                }
                else
                {
                    if (m_watchdogTimer != null)
                    {
                        m_watchdogReadPending = false;
                        m_watchdogReadTime = Utils.GetTickCount();

                        m_watchdogTimer.Dispose();
                        m_watchdogTimer = null;
                    }
                }

                if (state == State.Connected || state == State.Closed || state == State.Disconnecting)
                {
                    if (m_reconnectTimer != null)
                    {
                        m_reconnectTimer.Dispose();
                        m_reconnectTimer = null;
                    }
                }

                if (state == State.Closed)
                {
                    if (m_session != null)
                    {
                        m_session.Dispose();
                        m_session = null;
                    }

                    m_publishRequests.Clear();
                    m_publishQueue.Clear();
                    m_publishThreadActive = false;
                    m_connectedOnce = false;
                }

                if (state != State.Connected)
                {
                    m_lastServerState = ServerState.Unknown;
                }
                
                m_state = state;
            }
        }

        /// <summary>
        /// Create a request header for an asynchronous request.
        /// </summary>
        /// <param name="settings">The settings to use when making the request.</param>
        protected RequestHeader GetRequestHeader(RequestSettings settings)
        {
            if (settings == null)
            {
                settings = DefaultRequestSettings;
            }

            var header = new RequestHeader();

            header.RequestHandle = settings.RequestId;
            header.Timestamp = DateTime.UtcNow;
            header.AuditEntryId = null;
            header.AuthenticationToken = m_authenticationToken;
            header.ReturnDiagnostics = (uint)settings.DiagnosticsMasks;
            header.TimeoutHint = (uint)settings.OperationTimeout;

            if (header.RequestHandle == 0)
            {
                int requestHandle = Utils.IncrementIdentifier(ref m_requestCounter);

                if (requestHandle < 1000000)
                {
                    m_requestCounter = requestHandle = 1000000;
                }

                header.RequestHandle = (uint)requestHandle;
            }

            if (header.TimeoutHint > SecureChannelTimeout)
            {
                header.TimeoutHint = (uint)SecureChannelTimeout;
            }

            return header;
        }

        /// <summary>
        /// Calculates the DiscoverEndpoint URL from the specifed Server's endpoint.
        /// </summary>
        /// <param name="endpointUrl">The Server's endpoint.</param>
        /// <param name="transportProfileUri">The transport profile URL.</param>
        private Uri GetDiscoveryUrlFromUrl(Uri endpointUrl, string transportProfileUri)
        {
            if (!string.IsNullOrEmpty(transportProfileUri))
            {
                if (transportProfileUri != "http://opcfoundation.org/UA-Profile/Transport/soaphttp-wssc-uaxml")
                {
                    if (transportProfileUri != "http://opcfoundation.org/UA-Profile/Transport/soaphttp-wssc-uaxml-uabinary")
                    {
                        return endpointUrl;
                    }
                }
            }
            
            if (endpointUrl != null)
            {
                var builder = new UriBuilder(endpointUrl);

                switch (builder.Scheme)
                {
                    case "http":
                    case "net.pipe":
                    case "net.tcp":
                    {
                        if (!endpointUrl.PathAndQuery.EndsWith("/discovery"))
                        {
                            builder.Path += "/discovery";
                        }

                        break;
                    }
                }

                return builder.Uri;
            }

            return endpointUrl;
        }

        /// <summary>
        /// Calculates values for the MaxKeepAliveCount and LifetimeCount.
        /// </summary>
        /// <param name="requestedPublishingInterval">The requested publishing interval (in milliseconds).</param>
        /// <param name="requestedMaxKeepAliveTime">The requested keep alive time.</param>
        /// <param name="requestedLifetime">The requested lifetime.</param>
        /// <param name="requestedMaxKeepAliveCount">The requested max keep alive count.</param>
        /// <param name="requestedLifetimeCount">The requested lifetime count.</param>
        private void AdjustSubscriptionIntervals(double requestedPublishingInterval, double requestedMaxKeepAliveTime, double requestedLifetime, out uint requestedMaxKeepAliveCount, out uint requestedLifetimeCount)
        {
            if (requestedPublishingInterval <= 0)
            {
                requestedPublishingInterval = 100;
            }

            requestedMaxKeepAliveCount = (uint)(requestedMaxKeepAliveTime / requestedPublishingInterval);

            if (requestedMaxKeepAliveCount == 0)
            {
                requestedMaxKeepAliveCount = 1;
            }

            requestedLifetimeCount = (uint)(requestedLifetime / requestedPublishingInterval);

            if (requestedLifetimeCount == 0)
            {
                requestedLifetimeCount = 1;
            }

            if (requestedLifetimeCount < requestedMaxKeepAliveCount*3)
            {
                requestedLifetimeCount = requestedMaxKeepAliveCount*3;
            }
        }

        /// <summary>
        /// Formats the data in an endpoint description element.
        /// </summary>
        /// <param name="block">The block.</param>
        /// <param name="endpoint">The endpoing.</param>
        /// <param name="name">The name.</param>
        private void TraceEndpoint(TraceBlock block, EndpointDescription endpoint, string name)
        {
            TraceBase<TraceClientModuleInfo>.Data(block, "   {0} [", name);
            TraceBase<TraceClientModuleInfo>.Data(block, "      EndpointUrl = {0}", endpoint.EndpointUrl);
            TraceBase<TraceClientModuleInfo>.Data(block, "      SecurityLevel = {0}", endpoint.SecurityLevel);
            TraceBase<TraceClientModuleInfo>.Data(block, "      SecurityMode = {0}", endpoint.SecurityMode);
            TraceBase<TraceClientModuleInfo>.Data(block, "      SecurityPolicyUri = {0}", endpoint.SecurityPolicyUri);
            TraceBase<TraceClientModuleInfo>.Data(block, "      TransportProfileUri = {0}", endpoint.TransportProfileUri);
            TraceBase<TraceClientModuleInfo>.Data(block, "   ]", Array.Empty<object>());           
        }

        /// <summary>
        /// Raises a status change event.
        /// </summary>
        /// <param name="status">The status.</param>
        /// <param name="error">The error.</param>
        private void RaiseConnectionStatusUpdateEvent(ServerConnectionStatus status, StatusCode error = default)
        {
            RaiseConnectionStatusUpdateEvent(status, ConnectionStatus, error);
        }

        /// <summary>
        /// Raises a status change event.
        /// </summary>
        /// <param name="status">The status.</param>
        /// <param name="previousStatus">The previous status.</param>
        /// <param name="error">The error.</param>
        private void RaiseConnectionStatusUpdateEvent(ServerConnectionStatus status, ServerConnectionStatus previousStatus, StatusCode error)
        {
            if (previousStatus == status)
            {
                return;
            }

            ConnectionStatus = status;

            ServerConnectionStatusUpdateEventHandler callback = ConnectionStatusUpdate;

            if (callback != null)
            {
                var args = new ServerConnectionStatusUpdateEventArgs(status, previousStatus, error);

                try
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("Calling ConnectionStatusUpdate EventHandler");

                    callback(this, args);
                }
                catch (Exception ex)
                {
                    TraceBase<TraceClientModuleInfo>.Error(ex, "Unexpected error raising ConnectionStatusUpdate event.");
                }
            }
        }

        /// <summary>
        /// Updates the filter error 
        /// </summary>
        /// <param name="monitoredItem">The monitored item.</param>
        /// <param name="result">The result.</param>
        /// <param name="diagnosticInfos">The diagnostic infos.</param>
        /// <param name="stringTable">The string table.</param>
        private void UpdateFilterResult(MonitoredItem monitoredItem, ExtensionObject result, DiagnosticInfoCollection diagnosticInfos, IList<string> stringTable)
        {
            var eventMonitoredItem = monitoredItem as EventMonitoredItem;

            if (eventMonitoredItem != null)
            {
                EventFilterResult filterResult = null;

                if (result != null)
                {
                    filterResult = result.Body as EventFilterResult;
                }

                if (filterResult != null && !IsEventFilterResultGood(filterResult))
                {
                    eventMonitoredItem.FilterErrors = filterResult;
                }
                else
                {
                    eventMonitoredItem.FilterErrors = null;
                }

                if (eventMonitoredItem.FilterErrors != null)
                {
                    if (eventMonitoredItem.FilterErrors.SelectClauseResults != null && eventMonitoredItem.FilterErrors.SelectClauseDiagnosticInfos != null)
                    {
                        var results = eventMonitoredItem.FilterErrors.SelectClauseResults;

                        for (int ii = 0; ii < eventMonitoredItem.FilterErrors.SelectClauseResults.Count; ii++)
                        {
                            results[ii] = new StatusCode(results[ii], ii, eventMonitoredItem.FilterErrors.SelectClauseDiagnosticInfos, stringTable);
                        }

                        eventMonitoredItem.FilterErrors.SelectClauseDiagnosticInfos = null;
                    }

                    if (eventMonitoredItem.FilterErrors.WhereClauseResult != null)
                    {
                        var whereClauseResult = eventMonitoredItem.FilterErrors.WhereClauseResult;

                        if (whereClauseResult.ElementResults != null && whereClauseResult.ElementDiagnosticInfos != null)
                        {
                            for (int ii = 0; ii < whereClauseResult.ElementResults.Count; ii++)
                            {
                                whereClauseResult.ElementResults[ii].StatusCode = new StatusCode(whereClauseResult.ElementResults[ii].StatusCode, ii, whereClauseResult.ElementDiagnosticInfos, stringTable);

                                if (whereClauseResult.ElementResults[ii].OperandStatusCodes != null && whereClauseResult.ElementResults[ii].OperandDiagnosticInfos != null)
                                {
                                    for (int jj = 0; jj < whereClauseResult.ElementResults[ii].OperandStatusCodes.Count; jj++)
                                    {
                                        whereClauseResult.ElementResults[ii].OperandStatusCodes[jj] = new StatusCode(whereClauseResult.ElementResults[ii].OperandStatusCodes[jj], jj, whereClauseResult.ElementResults[ii].OperandDiagnosticInfos, stringTable);
                                    }

                                    whereClauseResult.ElementResults[ii].OperandDiagnosticInfos = null;
                                }
                            }

                            whereClauseResult.ElementDiagnosticInfos = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true if the filter result has no bad status codes.
        /// </summary>
        /// <param name="result">The result.</param>
        private bool IsEventFilterResultGood(EventFilterResult result)
        {
            foreach (StatusCode code in result.SelectClauseResults)
            {
                if (code.IsBad())
                {
                    return false;
                }
            }

            foreach (ContentFilterElementResult code in result.WhereClauseResult.ElementResults)
            {
                if (code.StatusCode.IsBad())
                {
                    return false;
                }
            }
            
            return true;
        }
        #endregion

    }
}
