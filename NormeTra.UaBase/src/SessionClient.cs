using System;
using System.Collections.Generic;

namespace NormeTra.UaBase
{
    /// <summary>
    /// The client proxy of the session services (session, node management, view, query,
    /// attribute, method, monitored item and subscription service sets): each Begin method fills
    /// the request, each End method returns the response fields and throws a StatusException for
    /// a bad service result.
    /// </summary>
    public partial class SessionClient : ClientBase
    {
        #region Constructors
        /// <summary>
        /// Creates a client on an open channel.
        /// </summary>
        /// <param name="channel">The channel.</param>
        public SessionClient(ITransportChannel channel) : base(channel)
        {
        }

        /// <summary>
        /// Connects to an endpoint (opens the secure channel) and creates the client.
        /// </summary>
        /// <param name="application">The application; its certificate, factories and encodeable types are used.</param>
        /// <param name="endpoint">The endpoint of the server.</param>
        /// <param name="configuration">The limits and timeouts; null takes the application's defaults.</param>
        /// <param name="threadPool">The pool that runs the callbacks of the Begin methods.</param>
        /// <param name="connectionGroup">The reverse connections of the server, or null to connect to the endpoint URL.</param>
        /// <param name="timeout">The timeout of the connect in milliseconds; zero or less takes the operation timeout.</param>
        public static SessionClient Create(
            ApplicationInstanceBase application,
            EndpointDescription endpoint,
            EndpointConfiguration configuration,
            ApplicationThreadPool threadPool,
            IncomingReverseConnectionGroup connectionGroup = null,
            int timeout = -1)
        {
            UaTcpTransportChannel channel = UaTcpTransportChannel.Create(application, endpoint, configuration, threadPool, connectionGroup, timeout);

            try
            {
                return new SessionClient(channel);
            }
            catch
            {
                // the licence check of the constructor refused the client.
                channel.Close();
                throw;
            }
        }
        #endregion

        #region Private Members
        /// <summary>
        /// The opc.tcp channel that carries the requests.
        /// </summary>
        private UaTcpTransportChannel Channel
        {
            get
            {
                // The TransportChannel getter throws after Dispose and gives null after Close.
                UaTcpTransportChannel channel = TransportChannel as UaTcpTransportChannel;

                if (channel == null)
                {
                    throw new StatusException(StatusCodes.BadSecureChannelClosed, "The session client has no open channel.");
                }

                return channel;
            }
        }
        #endregion

        #region ActivateSession Methods
        /// <summary>
        /// Begins an asynchronous invocation of the ActivateSession service.
        /// </summary>
        /// <param name="requestHeader">The request header; null creates one.</param>
        /// <param name="clientSignature">The ClientSignature of the request.</param>
        /// <param name="clientSoftwareCertificates">The ClientSoftwareCertificates of the request.</param>
        /// <param name="localeIds">The LocaleIds of the request.</param>
        /// <param name="userIdentityToken">The UserIdentityToken of the request.</param>
        /// <param name="userTokenSignature">The UserTokenSignature of the request.</param>
        /// <param name="callback">Called when the response arrives or the request fails.</param>
        /// <param name="asyncState">The state handed to the callback.</param>
        /// <returns>The result to pass to EndActivateSession.</returns>
        public virtual IAsyncResult BeginActivateSession(
            RequestHeader requestHeader,
            SignatureData clientSignature,
            SignedSoftwareCertificateCollection clientSoftwareCertificates,
            StringCollection localeIds,
            ExtensionObject userIdentityToken,
            SignatureData userTokenSignature,
            AsyncCallback callback,
            object asyncState)
        {
            ActivateSessionRequest request = new ActivateSessionRequest();

            request.RequestHeader = requestHeader;
            request.ClientSignature = clientSignature;
            request.ClientSoftwareCertificates = clientSoftwareCertificates;
            request.LocaleIds = localeIds;
            request.UserIdentityToken = userIdentityToken;
            request.UserTokenSignature = userTokenSignature;

            UpdateRequestHeader(request, requestHeader == null, "ActivateSession");

            return Channel.BeginSendRequest(request, callback, asyncState);
        }

        /// <summary>
        /// Finishes an asynchronous invocation of the ActivateSession service.
        /// </summary>
        /// <param name="result">The result that BeginActivateSession returned.</param>
        /// <param name="serverNonce">The ServerNonce of the response.</param>
        /// <param name="results">The Results of the response.</param>
        /// <param name="diagnosticInfos">The DiagnosticInfos of the response.</param>
        /// <returns>The response header.</returns>
        public virtual ResponseHeader EndActivateSession(
            IAsyncResult result,
            out byte[] serverNonce,
            out StatusCodeCollection results,
            out DiagnosticInfoCollection diagnosticInfos)
        {
            ActivateSessionResponse response = null;

            try
            {
                response = (ActivateSessionResponse)Channel.EndSendRequest(result);
                ValidateResponse(response.ResponseHeader);
            serverNonce = response.ServerNonce;
            results = response.Results;
            diagnosticInfos = response.DiagnosticInfos;
            }
            finally
            {
                RequestCompleted(null, response, "ActivateSession");
            }

            return response.ResponseHeader;
        }
        #endregion

        #region AddNodes Methods
        /// <summary>
        /// Begins an asynchronous invocation of the AddNodes service.
        /// </summary>
        /// <param name="requestHeader">The request header; null creates one.</param>
        /// <param name="nodesToAdd">The NodesToAdd of the request.</param>
        /// <param name="callback">Called when the response arrives or the request fails.</param>
        /// <param name="asyncState">The state handed to the callback.</param>
        /// <returns>The result to pass to EndAddNodes.</returns>
        public virtual IAsyncResult BeginAddNodes(
            RequestHeader requestHeader,
            AddNodesItemCollection nodesToAdd,
            AsyncCallback callback,
            object asyncState)
        {
            AddNodesRequest request = new AddNodesRequest();

            request.RequestHeader = requestHeader;
            request.NodesToAdd = nodesToAdd;

            UpdateRequestHeader(request, requestHeader == null, "AddNodes");

            return Channel.BeginSendRequest(request, callback, asyncState);
        }

        /// <summary>
        /// Finishes an asynchronous invocation of the AddNodes service.
        /// </summary>
        /// <param name="result">The result that BeginAddNodes returned.</param>
        /// <param name="results">The Results of the response.</param>
        /// <param name="diagnosticInfos">The DiagnosticInfos of the response.</param>
        /// <returns>The response header.</returns>
        public virtual ResponseHeader EndAddNodes(
            IAsyncResult result,
            out AddNodesResultCollection results,
            out DiagnosticInfoCollection diagnosticInfos)
        {
            AddNodesResponse response = null;

            try
            {
                response = (AddNodesResponse)Channel.EndSendRequest(result);
                ValidateResponse(response.ResponseHeader);
            results = response.Results;
            diagnosticInfos = response.DiagnosticInfos;
            }
            finally
            {
                RequestCompleted(null, response, "AddNodes");
            }

            return response.ResponseHeader;
        }
        #endregion

        #region AddReferences Methods
        /// <summary>
        /// Begins an asynchronous invocation of the AddReferences service.
        /// </summary>
        /// <param name="requestHeader">The request header; null creates one.</param>
        /// <param name="referencesToAdd">The ReferencesToAdd of the request.</param>
        /// <param name="callback">Called when the response arrives or the request fails.</param>
        /// <param name="asyncState">The state handed to the callback.</param>
        /// <returns>The result to pass to EndAddReferences.</returns>
        public virtual IAsyncResult BeginAddReferences(
            RequestHeader requestHeader,
            AddReferencesItemCollection referencesToAdd,
            AsyncCallback callback,
            object asyncState)
        {
            AddReferencesRequest request = new AddReferencesRequest();

            request.RequestHeader = requestHeader;
            request.ReferencesToAdd = referencesToAdd;

            UpdateRequestHeader(request, requestHeader == null, "AddReferences");

            return Channel.BeginSendRequest(request, callback, asyncState);
        }

        /// <summary>
        /// Finishes an asynchronous invocation of the AddReferences service.
        /// </summary>
        /// <param name="result">The result that BeginAddReferences returned.</param>
        /// <param name="results">The Results of the response.</param>
        /// <param name="diagnosticInfos">The DiagnosticInfos of the response.</param>
        /// <returns>The response header.</returns>
        public virtual ResponseHeader EndAddReferences(
            IAsyncResult result,
            out StatusCodeCollection results,
            out DiagnosticInfoCollection diagnosticInfos)
        {
            AddReferencesResponse response = null;

            try
            {
                response = (AddReferencesResponse)Channel.EndSendRequest(result);
                ValidateResponse(response.ResponseHeader);
            results = response.Results;
            diagnosticInfos = response.DiagnosticInfos;
            }
            finally
            {
                RequestCompleted(null, response, "AddReferences");
            }

            return response.ResponseHeader;
        }
        #endregion

        #region Browse Methods
        /// <summary>
        /// Begins an asynchronous invocation of the Browse service.
        /// </summary>
        /// <param name="requestHeader">The request header; null creates one.</param>
        /// <param name="view">The View of the request.</param>
        /// <param name="requestedMaxReferencesPerNode">The RequestedMaxReferencesPerNode of the request.</param>
        /// <param name="nodesToBrowse">The NodesToBrowse of the request.</param>
        /// <param name="callback">Called when the response arrives or the request fails.</param>
        /// <param name="asyncState">The state handed to the callback.</param>
        /// <returns>The result to pass to EndBrowse.</returns>
        public virtual IAsyncResult BeginBrowse(
            RequestHeader requestHeader,
            ViewDescription view,
            uint requestedMaxReferencesPerNode,
            BrowseDescriptionCollection nodesToBrowse,
            AsyncCallback callback,
            object asyncState)
        {
            BrowseRequest request = new BrowseRequest();

            request.RequestHeader = requestHeader;
            request.View = view;
            request.RequestedMaxReferencesPerNode = requestedMaxReferencesPerNode;
            request.NodesToBrowse = nodesToBrowse;

            UpdateRequestHeader(request, requestHeader == null, "Browse");

            return Channel.BeginSendRequest(request, callback, asyncState);
        }

        /// <summary>
        /// Finishes an asynchronous invocation of the Browse service.
        /// </summary>
        /// <param name="result">The result that BeginBrowse returned.</param>
        /// <param name="results">The Results of the response.</param>
        /// <param name="diagnosticInfos">The DiagnosticInfos of the response.</param>
        /// <returns>The response header.</returns>
        public virtual ResponseHeader EndBrowse(
            IAsyncResult result,
            out BrowseResultCollection results,
            out DiagnosticInfoCollection diagnosticInfos)
        {
            BrowseResponse response = null;

            try
            {
                response = (BrowseResponse)Channel.EndSendRequest(result);
                ValidateResponse(response.ResponseHeader);
            results = response.Results;
            diagnosticInfos = response.DiagnosticInfos;
            }
            finally
            {
                RequestCompleted(null, response, "Browse");
            }

            return response.ResponseHeader;
        }
        #endregion

        #region BrowseNext Methods
        /// <summary>
        /// Begins an asynchronous invocation of the BrowseNext service.
        /// </summary>
        /// <param name="requestHeader">The request header; null creates one.</param>
        /// <param name="releaseContinuationPoints">The ReleaseContinuationPoints of the request.</param>
        /// <param name="continuationPoints">The ContinuationPoints of the request.</param>
        /// <param name="callback">Called when the response arrives or the request fails.</param>
        /// <param name="asyncState">The state handed to the callback.</param>
        /// <returns>The result to pass to EndBrowseNext.</returns>
        public virtual IAsyncResult BeginBrowseNext(
            RequestHeader requestHeader,
            bool releaseContinuationPoints,
            ByteStringCollection continuationPoints,
            AsyncCallback callback,
            object asyncState)
        {
            BrowseNextRequest request = new BrowseNextRequest();

            request.RequestHeader = requestHeader;
            request.ReleaseContinuationPoints = releaseContinuationPoints;
            request.ContinuationPoints = continuationPoints;

            UpdateRequestHeader(request, requestHeader == null, "BrowseNext");

            return Channel.BeginSendRequest(request, callback, asyncState);
        }

        /// <summary>
        /// Finishes an asynchronous invocation of the BrowseNext service.
        /// </summary>
        /// <param name="result">The result that BeginBrowseNext returned.</param>
        /// <param name="results">The Results of the response.</param>
        /// <param name="diagnosticInfos">The DiagnosticInfos of the response.</param>
        /// <returns>The response header.</returns>
        public virtual ResponseHeader EndBrowseNext(
            IAsyncResult result,
            out BrowseResultCollection results,
            out DiagnosticInfoCollection diagnosticInfos)
        {
            BrowseNextResponse response = null;

            try
            {
                response = (BrowseNextResponse)Channel.EndSendRequest(result);
                ValidateResponse(response.ResponseHeader);
            results = response.Results;
            diagnosticInfos = response.DiagnosticInfos;
            }
            finally
            {
                RequestCompleted(null, response, "BrowseNext");
            }

            return response.ResponseHeader;
        }
        #endregion

        #region Call Methods
        /// <summary>
        /// Begins an asynchronous invocation of the Call service.
        /// </summary>
        /// <param name="requestHeader">The request header; null creates one.</param>
        /// <param name="methodsToCall">The MethodsToCall of the request.</param>
        /// <param name="callback">Called when the response arrives or the request fails.</param>
        /// <param name="asyncState">The state handed to the callback.</param>
        /// <returns>The result to pass to EndCall.</returns>
        public virtual IAsyncResult BeginCall(
            RequestHeader requestHeader,
            CallMethodRequestCollection methodsToCall,
            AsyncCallback callback,
            object asyncState)
        {
            CallRequest request = new CallRequest();

            request.RequestHeader = requestHeader;
            request.MethodsToCall = methodsToCall;

            UpdateRequestHeader(request, requestHeader == null, "Call");

            return Channel.BeginSendRequest(request, callback, asyncState);
        }

        /// <summary>
        /// Finishes an asynchronous invocation of the Call service.
        /// </summary>
        /// <param name="result">The result that BeginCall returned.</param>
        /// <param name="results">The Results of the response.</param>
        /// <param name="diagnosticInfos">The DiagnosticInfos of the response.</param>
        /// <returns>The response header.</returns>
        public virtual ResponseHeader EndCall(
            IAsyncResult result,
            out CallMethodResultCollection results,
            out DiagnosticInfoCollection diagnosticInfos)
        {
            CallResponse response = null;

            try
            {
                response = (CallResponse)Channel.EndSendRequest(result);
                ValidateResponse(response.ResponseHeader);
            results = response.Results;
            diagnosticInfos = response.DiagnosticInfos;
            }
            finally
            {
                RequestCompleted(null, response, "Call");
            }

            return response.ResponseHeader;
        }
        #endregion

        #region Cancel Methods
        /// <summary>
        /// Begins an asynchronous invocation of the Cancel service.
        /// </summary>
        /// <param name="requestHeader">The request header; null creates one.</param>
        /// <param name="requestHandle">The RequestHandle of the request.</param>
        /// <param name="callback">Called when the response arrives or the request fails.</param>
        /// <param name="asyncState">The state handed to the callback.</param>
        /// <returns>The result to pass to EndCancel.</returns>
        public virtual IAsyncResult BeginCancel(
            RequestHeader requestHeader,
            uint requestHandle,
            AsyncCallback callback,
            object asyncState)
        {
            CancelRequest request = new CancelRequest();

            request.RequestHeader = requestHeader;
            request.RequestHandle = requestHandle;

            UpdateRequestHeader(request, requestHeader == null, "Cancel");

            return Channel.BeginSendRequest(request, callback, asyncState);
        }

        /// <summary>
        /// Finishes an asynchronous invocation of the Cancel service.
        /// </summary>
        /// <param name="result">The result that BeginCancel returned.</param>
        /// <param name="cancelCount">The CancelCount of the response.</param>
        /// <returns>The response header.</returns>
        public virtual ResponseHeader EndCancel(
            IAsyncResult result,
            out uint cancelCount)
        {
            CancelResponse response = null;

            try
            {
                response = (CancelResponse)Channel.EndSendRequest(result);
                ValidateResponse(response.ResponseHeader);
            cancelCount = response.CancelCount;
            }
            finally
            {
                RequestCompleted(null, response, "Cancel");
            }

            return response.ResponseHeader;
        }
        #endregion

        #region CloseSession Methods
        /// <summary>
        /// Invokes the CloseSession service and waits for the response.
        /// </summary>
        /// <param name="requestHeader">The request header; null creates one.</param>
        /// <param name="deleteSubscriptions">The DeleteSubscriptions of the request.</param>
        /// <returns>The response header.</returns>
        public virtual ResponseHeader CloseSession(
            RequestHeader requestHeader,
            bool deleteSubscriptions)
        {
            CloseSessionRequest request = new CloseSessionRequest();
            CloseSessionResponse response = null;

            request.RequestHeader = requestHeader;
            request.DeleteSubscriptions = deleteSubscriptions;

            UpdateRequestHeader(request, requestHeader == null, "CloseSession");

            try
            {
                response = (CloseSessionResponse)Channel.SendRequest(request);
                ValidateResponse(response.ResponseHeader);
            }
            finally
            {
                RequestCompleted(request, response, "CloseSession");
            }

            return response.ResponseHeader;
        }

        /// <summary>
        /// Begins an asynchronous invocation of the CloseSession service.
        /// </summary>
        /// <param name="requestHeader">The request header; null creates one.</param>
        /// <param name="deleteSubscriptions">The DeleteSubscriptions of the request.</param>
        /// <param name="callback">Called when the response arrives or the request fails.</param>
        /// <param name="asyncState">The state handed to the callback.</param>
        /// <returns>The result to pass to EndCloseSession.</returns>
        public virtual IAsyncResult BeginCloseSession(
            RequestHeader requestHeader,
            bool deleteSubscriptions,
            AsyncCallback callback,
            object asyncState)
        {
            CloseSessionRequest request = new CloseSessionRequest();

            request.RequestHeader = requestHeader;
            request.DeleteSubscriptions = deleteSubscriptions;

            UpdateRequestHeader(request, requestHeader == null, "CloseSession");

            return Channel.BeginSendRequest(request, callback, asyncState);
        }

        /// <summary>
        /// Finishes an asynchronous invocation of the CloseSession service.
        /// </summary>
        /// <param name="result">The result that BeginCloseSession returned.</param>
        /// <returns>The response header.</returns>
        public virtual ResponseHeader EndCloseSession(
            IAsyncResult result)
        {
            CloseSessionResponse response = null;

            try
            {
                response = (CloseSessionResponse)Channel.EndSendRequest(result);
                ValidateResponse(response.ResponseHeader);
            }
            finally
            {
                RequestCompleted(null, response, "CloseSession");
            }

            return response.ResponseHeader;
        }
        #endregion

        #region CreateMonitoredItems Methods
        /// <summary>
        /// Begins an asynchronous invocation of the CreateMonitoredItems service.
        /// </summary>
        /// <param name="requestHeader">The request header; null creates one.</param>
        /// <param name="subscriptionId">The SubscriptionId of the request.</param>
        /// <param name="timestampsToReturn">The TimestampsToReturn of the request.</param>
        /// <param name="itemsToCreate">The ItemsToCreate of the request.</param>
        /// <param name="callback">Called when the response arrives or the request fails.</param>
        /// <param name="asyncState">The state handed to the callback.</param>
        /// <returns>The result to pass to EndCreateMonitoredItems.</returns>
        public virtual IAsyncResult BeginCreateMonitoredItems(
            RequestHeader requestHeader,
            uint subscriptionId,
            TimestampsToReturn timestampsToReturn,
            MonitoredItemCreateRequestCollection itemsToCreate,
            AsyncCallback callback,
            object asyncState)
        {
            CreateMonitoredItemsRequest request = new CreateMonitoredItemsRequest();

            request.RequestHeader = requestHeader;
            request.SubscriptionId = subscriptionId;
            request.TimestampsToReturn = timestampsToReturn;
            request.ItemsToCreate = itemsToCreate;

            UpdateRequestHeader(request, requestHeader == null, "CreateMonitoredItems");

            return Channel.BeginSendRequest(request, callback, asyncState);
        }

        /// <summary>
        /// Finishes an asynchronous invocation of the CreateMonitoredItems service.
        /// </summary>
        /// <param name="result">The result that BeginCreateMonitoredItems returned.</param>
        /// <param name="results">The Results of the response.</param>
        /// <param name="diagnosticInfos">The DiagnosticInfos of the response.</param>
        /// <returns>The response header.</returns>
        public virtual ResponseHeader EndCreateMonitoredItems(
            IAsyncResult result,
            out MonitoredItemCreateResultCollection results,
            out DiagnosticInfoCollection diagnosticInfos)
        {
            CreateMonitoredItemsResponse response = null;

            try
            {
                response = (CreateMonitoredItemsResponse)Channel.EndSendRequest(result);
                ValidateResponse(response.ResponseHeader);
            results = response.Results;
            diagnosticInfos = response.DiagnosticInfos;
            }
            finally
            {
                RequestCompleted(null, response, "CreateMonitoredItems");
            }

            return response.ResponseHeader;
        }
        #endregion

        #region CreateSession Methods
        /// <summary>
        /// Begins an asynchronous invocation of the CreateSession service.
        /// </summary>
        /// <param name="requestHeader">The request header; null creates one.</param>
        /// <param name="clientDescription">The ClientDescription of the request.</param>
        /// <param name="serverUri">The ServerUri of the request.</param>
        /// <param name="endpointUrl">The EndpointUrl of the request.</param>
        /// <param name="sessionName">The SessionName of the request.</param>
        /// <param name="clientNonce">The ClientNonce of the request.</param>
        /// <param name="clientCertificate">The ClientCertificate of the request.</param>
        /// <param name="requestedSessionTimeout">The RequestedSessionTimeout of the request.</param>
        /// <param name="maxResponseMessageSize">The MaxResponseMessageSize of the request.</param>
        /// <param name="callback">Called when the response arrives or the request fails.</param>
        /// <param name="asyncState">The state handed to the callback.</param>
        /// <returns>The result to pass to EndCreateSession.</returns>
        public virtual IAsyncResult BeginCreateSession(
            RequestHeader requestHeader,
            ApplicationDescription clientDescription,
            string serverUri,
            string endpointUrl,
            string sessionName,
            byte[] clientNonce,
            byte[] clientCertificate,
            double requestedSessionTimeout,
            uint maxResponseMessageSize,
            AsyncCallback callback,
            object asyncState)
        {
            CreateSessionRequest request = new CreateSessionRequest();

            request.RequestHeader = requestHeader;
            request.ClientDescription = clientDescription;
            request.ServerUri = serverUri;
            request.EndpointUrl = endpointUrl;
            request.SessionName = sessionName;
            request.ClientNonce = clientNonce;
            request.ClientCertificate = clientCertificate;
            request.RequestedSessionTimeout = requestedSessionTimeout;
            request.MaxResponseMessageSize = maxResponseMessageSize;

            UpdateRequestHeader(request, requestHeader == null, "CreateSession");

            return Channel.BeginSendRequest(request, callback, asyncState);
        }

        /// <summary>
        /// Finishes an asynchronous invocation of the CreateSession service.
        /// </summary>
        /// <param name="result">The result that BeginCreateSession returned.</param>
        /// <param name="sessionId">The SessionId of the response.</param>
        /// <param name="authenticationToken">The AuthenticationToken of the response.</param>
        /// <param name="revisedSessionTimeout">The RevisedSessionTimeout of the response.</param>
        /// <param name="serverNonce">The ServerNonce of the response.</param>
        /// <param name="serverCertificate">The ServerCertificate of the response.</param>
        /// <param name="serverEndpoints">The ServerEndpoints of the response.</param>
        /// <param name="serverSoftwareCertificates">The ServerSoftwareCertificates of the response.</param>
        /// <param name="serverSignature">The ServerSignature of the response.</param>
        /// <param name="maxRequestMessageSize">The MaxRequestMessageSize of the response.</param>
        /// <returns>The response header.</returns>
        public virtual ResponseHeader EndCreateSession(
            IAsyncResult result,
            out NodeId sessionId,
            out NodeId authenticationToken,
            out double revisedSessionTimeout,
            out byte[] serverNonce,
            out byte[] serverCertificate,
            out EndpointDescriptionCollection serverEndpoints,
            out SignedSoftwareCertificateCollection serverSoftwareCertificates,
            out SignatureData serverSignature,
            out uint maxRequestMessageSize)
        {
            CreateSessionResponse response = null;

            try
            {
                response = (CreateSessionResponse)Channel.EndSendRequest(result);
                ValidateResponse(response.ResponseHeader);
            sessionId = response.SessionId;
            authenticationToken = response.AuthenticationToken;
            revisedSessionTimeout = response.RevisedSessionTimeout;
            serverNonce = response.ServerNonce;
            serverCertificate = response.ServerCertificate;
            serverEndpoints = response.ServerEndpoints;
            serverSoftwareCertificates = response.ServerSoftwareCertificates;
            serverSignature = response.ServerSignature;
            maxRequestMessageSize = response.MaxRequestMessageSize;
            }
            finally
            {
                RequestCompleted(null, response, "CreateSession");
            }

            return response.ResponseHeader;
        }
        #endregion

        #region CreateSubscription Methods
        /// <summary>
        /// Begins an asynchronous invocation of the CreateSubscription service.
        /// </summary>
        /// <param name="requestHeader">The request header; null creates one.</param>
        /// <param name="requestedPublishingInterval">The RequestedPublishingInterval of the request.</param>
        /// <param name="requestedLifetimeCount">The RequestedLifetimeCount of the request.</param>
        /// <param name="requestedMaxKeepAliveCount">The RequestedMaxKeepAliveCount of the request.</param>
        /// <param name="maxNotificationsPerPublish">The MaxNotificationsPerPublish of the request.</param>
        /// <param name="publishingEnabled">The PublishingEnabled of the request.</param>
        /// <param name="priority">The Priority of the request.</param>
        /// <param name="callback">Called when the response arrives or the request fails.</param>
        /// <param name="asyncState">The state handed to the callback.</param>
        /// <returns>The result to pass to EndCreateSubscription.</returns>
        public virtual IAsyncResult BeginCreateSubscription(
            RequestHeader requestHeader,
            double requestedPublishingInterval,
            uint requestedLifetimeCount,
            uint requestedMaxKeepAliveCount,
            uint maxNotificationsPerPublish,
            bool publishingEnabled,
            byte priority,
            AsyncCallback callback,
            object asyncState)
        {
            CreateSubscriptionRequest request = new CreateSubscriptionRequest();

            request.RequestHeader = requestHeader;
            request.RequestedPublishingInterval = requestedPublishingInterval;
            request.RequestedLifetimeCount = requestedLifetimeCount;
            request.RequestedMaxKeepAliveCount = requestedMaxKeepAliveCount;
            request.MaxNotificationsPerPublish = maxNotificationsPerPublish;
            request.PublishingEnabled = publishingEnabled;
            request.Priority = priority;

            UpdateRequestHeader(request, requestHeader == null, "CreateSubscription");

            return Channel.BeginSendRequest(request, callback, asyncState);
        }

        /// <summary>
        /// Finishes an asynchronous invocation of the CreateSubscription service.
        /// </summary>
        /// <param name="result">The result that BeginCreateSubscription returned.</param>
        /// <param name="subscriptionId">The SubscriptionId of the response.</param>
        /// <param name="revisedPublishingInterval">The RevisedPublishingInterval of the response.</param>
        /// <param name="revisedLifetimeCount">The RevisedLifetimeCount of the response.</param>
        /// <param name="revisedMaxKeepAliveCount">The RevisedMaxKeepAliveCount of the response.</param>
        /// <returns>The response header.</returns>
        public virtual ResponseHeader EndCreateSubscription(
            IAsyncResult result,
            out uint subscriptionId,
            out double revisedPublishingInterval,
            out uint revisedLifetimeCount,
            out uint revisedMaxKeepAliveCount)
        {
            CreateSubscriptionResponse response = null;

            try
            {
                response = (CreateSubscriptionResponse)Channel.EndSendRequest(result);
                ValidateResponse(response.ResponseHeader);
            subscriptionId = response.SubscriptionId;
            revisedPublishingInterval = response.RevisedPublishingInterval;
            revisedLifetimeCount = response.RevisedLifetimeCount;
            revisedMaxKeepAliveCount = response.RevisedMaxKeepAliveCount;
            }
            finally
            {
                RequestCompleted(null, response, "CreateSubscription");
            }

            return response.ResponseHeader;
        }
        #endregion

        #region DeleteMonitoredItems Methods
        /// <summary>
        /// Begins an asynchronous invocation of the DeleteMonitoredItems service.
        /// </summary>
        /// <param name="requestHeader">The request header; null creates one.</param>
        /// <param name="subscriptionId">The SubscriptionId of the request.</param>
        /// <param name="monitoredItemIds">The MonitoredItemIds of the request.</param>
        /// <param name="callback">Called when the response arrives or the request fails.</param>
        /// <param name="asyncState">The state handed to the callback.</param>
        /// <returns>The result to pass to EndDeleteMonitoredItems.</returns>
        public virtual IAsyncResult BeginDeleteMonitoredItems(
            RequestHeader requestHeader,
            uint subscriptionId,
            UInt32Collection monitoredItemIds,
            AsyncCallback callback,
            object asyncState)
        {
            DeleteMonitoredItemsRequest request = new DeleteMonitoredItemsRequest();

            request.RequestHeader = requestHeader;
            request.SubscriptionId = subscriptionId;
            request.MonitoredItemIds = monitoredItemIds;

            UpdateRequestHeader(request, requestHeader == null, "DeleteMonitoredItems");

            return Channel.BeginSendRequest(request, callback, asyncState);
        }

        /// <summary>
        /// Finishes an asynchronous invocation of the DeleteMonitoredItems service.
        /// </summary>
        /// <param name="result">The result that BeginDeleteMonitoredItems returned.</param>
        /// <param name="results">The Results of the response.</param>
        /// <param name="diagnosticInfos">The DiagnosticInfos of the response.</param>
        /// <returns>The response header.</returns>
        public virtual ResponseHeader EndDeleteMonitoredItems(
            IAsyncResult result,
            out StatusCodeCollection results,
            out DiagnosticInfoCollection diagnosticInfos)
        {
            DeleteMonitoredItemsResponse response = null;

            try
            {
                response = (DeleteMonitoredItemsResponse)Channel.EndSendRequest(result);
                ValidateResponse(response.ResponseHeader);
            results = response.Results;
            diagnosticInfos = response.DiagnosticInfos;
            }
            finally
            {
                RequestCompleted(null, response, "DeleteMonitoredItems");
            }

            return response.ResponseHeader;
        }
        #endregion

        #region DeleteNodes Methods
        /// <summary>
        /// Begins an asynchronous invocation of the DeleteNodes service.
        /// </summary>
        /// <param name="requestHeader">The request header; null creates one.</param>
        /// <param name="nodesToDelete">The NodesToDelete of the request.</param>
        /// <param name="callback">Called when the response arrives or the request fails.</param>
        /// <param name="asyncState">The state handed to the callback.</param>
        /// <returns>The result to pass to EndDeleteNodes.</returns>
        public virtual IAsyncResult BeginDeleteNodes(
            RequestHeader requestHeader,
            DeleteNodesItemCollection nodesToDelete,
            AsyncCallback callback,
            object asyncState)
        {
            DeleteNodesRequest request = new DeleteNodesRequest();

            request.RequestHeader = requestHeader;
            request.NodesToDelete = nodesToDelete;

            UpdateRequestHeader(request, requestHeader == null, "DeleteNodes");

            return Channel.BeginSendRequest(request, callback, asyncState);
        }

        /// <summary>
        /// Finishes an asynchronous invocation of the DeleteNodes service.
        /// </summary>
        /// <param name="result">The result that BeginDeleteNodes returned.</param>
        /// <param name="results">The Results of the response.</param>
        /// <param name="diagnosticInfos">The DiagnosticInfos of the response.</param>
        /// <returns>The response header.</returns>
        public virtual ResponseHeader EndDeleteNodes(
            IAsyncResult result,
            out StatusCodeCollection results,
            out DiagnosticInfoCollection diagnosticInfos)
        {
            DeleteNodesResponse response = null;

            try
            {
                response = (DeleteNodesResponse)Channel.EndSendRequest(result);
                ValidateResponse(response.ResponseHeader);
            results = response.Results;
            diagnosticInfos = response.DiagnosticInfos;
            }
            finally
            {
                RequestCompleted(null, response, "DeleteNodes");
            }

            return response.ResponseHeader;
        }
        #endregion

        #region DeleteReferences Methods
        /// <summary>
        /// Begins an asynchronous invocation of the DeleteReferences service.
        /// </summary>
        /// <param name="requestHeader">The request header; null creates one.</param>
        /// <param name="referencesToDelete">The ReferencesToDelete of the request.</param>
        /// <param name="callback">Called when the response arrives or the request fails.</param>
        /// <param name="asyncState">The state handed to the callback.</param>
        /// <returns>The result to pass to EndDeleteReferences.</returns>
        public virtual IAsyncResult BeginDeleteReferences(
            RequestHeader requestHeader,
            DeleteReferencesItemCollection referencesToDelete,
            AsyncCallback callback,
            object asyncState)
        {
            DeleteReferencesRequest request = new DeleteReferencesRequest();

            request.RequestHeader = requestHeader;
            request.ReferencesToDelete = referencesToDelete;

            UpdateRequestHeader(request, requestHeader == null, "DeleteReferences");

            return Channel.BeginSendRequest(request, callback, asyncState);
        }

        /// <summary>
        /// Finishes an asynchronous invocation of the DeleteReferences service.
        /// </summary>
        /// <param name="result">The result that BeginDeleteReferences returned.</param>
        /// <param name="results">The Results of the response.</param>
        /// <param name="diagnosticInfos">The DiagnosticInfos of the response.</param>
        /// <returns>The response header.</returns>
        public virtual ResponseHeader EndDeleteReferences(
            IAsyncResult result,
            out StatusCodeCollection results,
            out DiagnosticInfoCollection diagnosticInfos)
        {
            DeleteReferencesResponse response = null;

            try
            {
                response = (DeleteReferencesResponse)Channel.EndSendRequest(result);
                ValidateResponse(response.ResponseHeader);
            results = response.Results;
            diagnosticInfos = response.DiagnosticInfos;
            }
            finally
            {
                RequestCompleted(null, response, "DeleteReferences");
            }

            return response.ResponseHeader;
        }
        #endregion

        #region DeleteSubscriptions Methods
        /// <summary>
        /// Begins an asynchronous invocation of the DeleteSubscriptions service.
        /// </summary>
        /// <param name="requestHeader">The request header; null creates one.</param>
        /// <param name="subscriptionIds">The SubscriptionIds of the request.</param>
        /// <param name="callback">Called when the response arrives or the request fails.</param>
        /// <param name="asyncState">The state handed to the callback.</param>
        /// <returns>The result to pass to EndDeleteSubscriptions.</returns>
        public virtual IAsyncResult BeginDeleteSubscriptions(
            RequestHeader requestHeader,
            UInt32Collection subscriptionIds,
            AsyncCallback callback,
            object asyncState)
        {
            DeleteSubscriptionsRequest request = new DeleteSubscriptionsRequest();

            request.RequestHeader = requestHeader;
            request.SubscriptionIds = subscriptionIds;

            UpdateRequestHeader(request, requestHeader == null, "DeleteSubscriptions");

            return Channel.BeginSendRequest(request, callback, asyncState);
        }

        /// <summary>
        /// Finishes an asynchronous invocation of the DeleteSubscriptions service.
        /// </summary>
        /// <param name="result">The result that BeginDeleteSubscriptions returned.</param>
        /// <param name="results">The Results of the response.</param>
        /// <param name="diagnosticInfos">The DiagnosticInfos of the response.</param>
        /// <returns>The response header.</returns>
        public virtual ResponseHeader EndDeleteSubscriptions(
            IAsyncResult result,
            out StatusCodeCollection results,
            out DiagnosticInfoCollection diagnosticInfos)
        {
            DeleteSubscriptionsResponse response = null;

            try
            {
                response = (DeleteSubscriptionsResponse)Channel.EndSendRequest(result);
                ValidateResponse(response.ResponseHeader);
            results = response.Results;
            diagnosticInfos = response.DiagnosticInfos;
            }
            finally
            {
                RequestCompleted(null, response, "DeleteSubscriptions");
            }

            return response.ResponseHeader;
        }
        #endregion

        #region HistoryRead Methods
        /// <summary>
        /// Begins an asynchronous invocation of the HistoryRead service.
        /// </summary>
        /// <param name="requestHeader">The request header; null creates one.</param>
        /// <param name="historyReadDetails">The HistoryReadDetails of the request.</param>
        /// <param name="timestampsToReturn">The TimestampsToReturn of the request.</param>
        /// <param name="releaseContinuationPoints">The ReleaseContinuationPoints of the request.</param>
        /// <param name="nodesToRead">The NodesToRead of the request.</param>
        /// <param name="callback">Called when the response arrives or the request fails.</param>
        /// <param name="asyncState">The state handed to the callback.</param>
        /// <returns>The result to pass to EndHistoryRead.</returns>
        public virtual IAsyncResult BeginHistoryRead(
            RequestHeader requestHeader,
            ExtensionObject historyReadDetails,
            TimestampsToReturn timestampsToReturn,
            bool releaseContinuationPoints,
            HistoryReadValueIdCollection nodesToRead,
            AsyncCallback callback,
            object asyncState)
        {
            HistoryReadRequest request = new HistoryReadRequest();

            request.RequestHeader = requestHeader;
            request.HistoryReadDetails = historyReadDetails;
            request.TimestampsToReturn = timestampsToReturn;
            request.ReleaseContinuationPoints = releaseContinuationPoints;
            request.NodesToRead = nodesToRead;

            UpdateRequestHeader(request, requestHeader == null, "HistoryRead");

            return Channel.BeginSendRequest(request, callback, asyncState);
        }

        /// <summary>
        /// Finishes an asynchronous invocation of the HistoryRead service.
        /// </summary>
        /// <param name="result">The result that BeginHistoryRead returned.</param>
        /// <param name="results">The Results of the response.</param>
        /// <param name="diagnosticInfos">The DiagnosticInfos of the response.</param>
        /// <returns>The response header.</returns>
        public virtual ResponseHeader EndHistoryRead(
            IAsyncResult result,
            out HistoryReadResultCollection results,
            out DiagnosticInfoCollection diagnosticInfos)
        {
            HistoryReadResponse response = null;

            try
            {
                response = (HistoryReadResponse)Channel.EndSendRequest(result);
                ValidateResponse(response.ResponseHeader);
            results = response.Results;
            diagnosticInfos = response.DiagnosticInfos;
            }
            finally
            {
                RequestCompleted(null, response, "HistoryRead");
            }

            return response.ResponseHeader;
        }
        #endregion

        #region HistoryUpdate Methods
        /// <summary>
        /// Begins an asynchronous invocation of the HistoryUpdate service.
        /// </summary>
        /// <param name="requestHeader">The request header; null creates one.</param>
        /// <param name="historyUpdateDetails">The HistoryUpdateDetails of the request.</param>
        /// <param name="callback">Called when the response arrives or the request fails.</param>
        /// <param name="asyncState">The state handed to the callback.</param>
        /// <returns>The result to pass to EndHistoryUpdate.</returns>
        public virtual IAsyncResult BeginHistoryUpdate(
            RequestHeader requestHeader,
            ExtensionObjectCollection historyUpdateDetails,
            AsyncCallback callback,
            object asyncState)
        {
            HistoryUpdateRequest request = new HistoryUpdateRequest();

            request.RequestHeader = requestHeader;
            request.HistoryUpdateDetails = historyUpdateDetails;

            UpdateRequestHeader(request, requestHeader == null, "HistoryUpdate");

            return Channel.BeginSendRequest(request, callback, asyncState);
        }

        /// <summary>
        /// Finishes an asynchronous invocation of the HistoryUpdate service.
        /// </summary>
        /// <param name="result">The result that BeginHistoryUpdate returned.</param>
        /// <param name="results">The Results of the response.</param>
        /// <param name="diagnosticInfos">The DiagnosticInfos of the response.</param>
        /// <returns>The response header.</returns>
        public virtual ResponseHeader EndHistoryUpdate(
            IAsyncResult result,
            out HistoryUpdateResultCollection results,
            out DiagnosticInfoCollection diagnosticInfos)
        {
            HistoryUpdateResponse response = null;

            try
            {
                response = (HistoryUpdateResponse)Channel.EndSendRequest(result);
                ValidateResponse(response.ResponseHeader);
            results = response.Results;
            diagnosticInfos = response.DiagnosticInfos;
            }
            finally
            {
                RequestCompleted(null, response, "HistoryUpdate");
            }

            return response.ResponseHeader;
        }
        #endregion

        #region ModifyMonitoredItems Methods
        /// <summary>
        /// Begins an asynchronous invocation of the ModifyMonitoredItems service.
        /// </summary>
        /// <param name="requestHeader">The request header; null creates one.</param>
        /// <param name="subscriptionId">The SubscriptionId of the request.</param>
        /// <param name="timestampsToReturn">The TimestampsToReturn of the request.</param>
        /// <param name="itemsToModify">The ItemsToModify of the request.</param>
        /// <param name="callback">Called when the response arrives or the request fails.</param>
        /// <param name="asyncState">The state handed to the callback.</param>
        /// <returns>The result to pass to EndModifyMonitoredItems.</returns>
        public virtual IAsyncResult BeginModifyMonitoredItems(
            RequestHeader requestHeader,
            uint subscriptionId,
            TimestampsToReturn timestampsToReturn,
            MonitoredItemModifyRequestCollection itemsToModify,
            AsyncCallback callback,
            object asyncState)
        {
            ModifyMonitoredItemsRequest request = new ModifyMonitoredItemsRequest();

            request.RequestHeader = requestHeader;
            request.SubscriptionId = subscriptionId;
            request.TimestampsToReturn = timestampsToReturn;
            request.ItemsToModify = itemsToModify;

            UpdateRequestHeader(request, requestHeader == null, "ModifyMonitoredItems");

            return Channel.BeginSendRequest(request, callback, asyncState);
        }

        /// <summary>
        /// Finishes an asynchronous invocation of the ModifyMonitoredItems service.
        /// </summary>
        /// <param name="result">The result that BeginModifyMonitoredItems returned.</param>
        /// <param name="results">The Results of the response.</param>
        /// <param name="diagnosticInfos">The DiagnosticInfos of the response.</param>
        /// <returns>The response header.</returns>
        public virtual ResponseHeader EndModifyMonitoredItems(
            IAsyncResult result,
            out MonitoredItemModifyResultCollection results,
            out DiagnosticInfoCollection diagnosticInfos)
        {
            ModifyMonitoredItemsResponse response = null;

            try
            {
                response = (ModifyMonitoredItemsResponse)Channel.EndSendRequest(result);
                ValidateResponse(response.ResponseHeader);
            results = response.Results;
            diagnosticInfos = response.DiagnosticInfos;
            }
            finally
            {
                RequestCompleted(null, response, "ModifyMonitoredItems");
            }

            return response.ResponseHeader;
        }
        #endregion

        #region ModifySubscription Methods
        /// <summary>
        /// Begins an asynchronous invocation of the ModifySubscription service.
        /// </summary>
        /// <param name="requestHeader">The request header; null creates one.</param>
        /// <param name="subscriptionId">The SubscriptionId of the request.</param>
        /// <param name="requestedPublishingInterval">The RequestedPublishingInterval of the request.</param>
        /// <param name="requestedLifetimeCount">The RequestedLifetimeCount of the request.</param>
        /// <param name="requestedMaxKeepAliveCount">The RequestedMaxKeepAliveCount of the request.</param>
        /// <param name="maxNotificationsPerPublish">The MaxNotificationsPerPublish of the request.</param>
        /// <param name="priority">The Priority of the request.</param>
        /// <param name="callback">Called when the response arrives or the request fails.</param>
        /// <param name="asyncState">The state handed to the callback.</param>
        /// <returns>The result to pass to EndModifySubscription.</returns>
        public virtual IAsyncResult BeginModifySubscription(
            RequestHeader requestHeader,
            uint subscriptionId,
            double requestedPublishingInterval,
            uint requestedLifetimeCount,
            uint requestedMaxKeepAliveCount,
            uint maxNotificationsPerPublish,
            byte priority,
            AsyncCallback callback,
            object asyncState)
        {
            ModifySubscriptionRequest request = new ModifySubscriptionRequest();

            request.RequestHeader = requestHeader;
            request.SubscriptionId = subscriptionId;
            request.RequestedPublishingInterval = requestedPublishingInterval;
            request.RequestedLifetimeCount = requestedLifetimeCount;
            request.RequestedMaxKeepAliveCount = requestedMaxKeepAliveCount;
            request.MaxNotificationsPerPublish = maxNotificationsPerPublish;
            request.Priority = priority;

            UpdateRequestHeader(request, requestHeader == null, "ModifySubscription");

            return Channel.BeginSendRequest(request, callback, asyncState);
        }

        /// <summary>
        /// Finishes an asynchronous invocation of the ModifySubscription service.
        /// </summary>
        /// <param name="result">The result that BeginModifySubscription returned.</param>
        /// <param name="revisedPublishingInterval">The RevisedPublishingInterval of the response.</param>
        /// <param name="revisedLifetimeCount">The RevisedLifetimeCount of the response.</param>
        /// <param name="revisedMaxKeepAliveCount">The RevisedMaxKeepAliveCount of the response.</param>
        /// <returns>The response header.</returns>
        public virtual ResponseHeader EndModifySubscription(
            IAsyncResult result,
            out double revisedPublishingInterval,
            out uint revisedLifetimeCount,
            out uint revisedMaxKeepAliveCount)
        {
            ModifySubscriptionResponse response = null;

            try
            {
                response = (ModifySubscriptionResponse)Channel.EndSendRequest(result);
                ValidateResponse(response.ResponseHeader);
            revisedPublishingInterval = response.RevisedPublishingInterval;
            revisedLifetimeCount = response.RevisedLifetimeCount;
            revisedMaxKeepAliveCount = response.RevisedMaxKeepAliveCount;
            }
            finally
            {
                RequestCompleted(null, response, "ModifySubscription");
            }

            return response.ResponseHeader;
        }
        #endregion

        #region Publish Methods
        /// <summary>
        /// Begins an asynchronous invocation of the Publish service.
        /// </summary>
        /// <param name="requestHeader">The request header; null creates one.</param>
        /// <param name="subscriptionAcknowledgements">The SubscriptionAcknowledgements of the request.</param>
        /// <param name="callback">Called when the response arrives or the request fails.</param>
        /// <param name="asyncState">The state handed to the callback.</param>
        /// <returns>The result to pass to EndPublish.</returns>
        public virtual IAsyncResult BeginPublish(
            RequestHeader requestHeader,
            SubscriptionAcknowledgementCollection subscriptionAcknowledgements,
            AsyncCallback callback,
            object asyncState)
        {
            PublishRequest request = new PublishRequest();

            request.RequestHeader = requestHeader;
            request.SubscriptionAcknowledgements = subscriptionAcknowledgements;

            UpdateRequestHeader(request, requestHeader == null, "Publish");

            return Channel.BeginSendRequest(request, callback, asyncState);
        }

        /// <summary>
        /// Finishes an asynchronous invocation of the Publish service.
        /// </summary>
        /// <param name="result">The result that BeginPublish returned.</param>
        /// <param name="subscriptionId">The SubscriptionId of the response.</param>
        /// <param name="availableSequenceNumbers">The AvailableSequenceNumbers of the response.</param>
        /// <param name="moreNotifications">The MoreNotifications of the response.</param>
        /// <param name="notificationMessage">The NotificationMessage of the response.</param>
        /// <param name="results">The Results of the response.</param>
        /// <param name="diagnosticInfos">The DiagnosticInfos of the response.</param>
        /// <returns>The response header.</returns>
        public virtual ResponseHeader EndPublish(
            IAsyncResult result,
            out uint subscriptionId,
            out UInt32Collection availableSequenceNumbers,
            out bool moreNotifications,
            out NotificationMessage notificationMessage,
            out StatusCodeCollection results,
            out DiagnosticInfoCollection diagnosticInfos)
        {
            PublishResponse response = null;

            try
            {
                response = (PublishResponse)Channel.EndSendRequest(result);
                ValidateResponse(response.ResponseHeader);
            subscriptionId = response.SubscriptionId;
            availableSequenceNumbers = response.AvailableSequenceNumbers;
            moreNotifications = response.MoreNotifications;
            notificationMessage = response.NotificationMessage;
            results = response.Results;
            diagnosticInfos = response.DiagnosticInfos;
            }
            finally
            {
                RequestCompleted(null, response, "Publish");
            }

            return response.ResponseHeader;
        }
        #endregion

        #region QueryFirst Methods
        /// <summary>
        /// Begins an asynchronous invocation of the QueryFirst service.
        /// </summary>
        /// <param name="requestHeader">The request header; null creates one.</param>
        /// <param name="view">The View of the request.</param>
        /// <param name="nodeTypes">The NodeTypes of the request.</param>
        /// <param name="filter">The Filter of the request.</param>
        /// <param name="maxDataSetsToReturn">The MaxDataSetsToReturn of the request.</param>
        /// <param name="maxReferencesToReturn">The MaxReferencesToReturn of the request.</param>
        /// <param name="callback">Called when the response arrives or the request fails.</param>
        /// <param name="asyncState">The state handed to the callback.</param>
        /// <returns>The result to pass to EndQueryFirst.</returns>
        public virtual IAsyncResult BeginQueryFirst(
            RequestHeader requestHeader,
            ViewDescription view,
            NodeTypeDescriptionCollection nodeTypes,
            ContentFilter filter,
            uint maxDataSetsToReturn,
            uint maxReferencesToReturn,
            AsyncCallback callback,
            object asyncState)
        {
            QueryFirstRequest request = new QueryFirstRequest();

            request.RequestHeader = requestHeader;
            request.View = view;
            request.NodeTypes = nodeTypes;
            request.Filter = filter;
            request.MaxDataSetsToReturn = maxDataSetsToReturn;
            request.MaxReferencesToReturn = maxReferencesToReturn;

            UpdateRequestHeader(request, requestHeader == null, "QueryFirst");

            return Channel.BeginSendRequest(request, callback, asyncState);
        }

        /// <summary>
        /// Finishes an asynchronous invocation of the QueryFirst service.
        /// </summary>
        /// <param name="result">The result that BeginQueryFirst returned.</param>
        /// <param name="queryDataSets">The QueryDataSets of the response.</param>
        /// <param name="continuationPoint">The ContinuationPoint of the response.</param>
        /// <param name="parsingResults">The ParsingResults of the response.</param>
        /// <param name="diagnosticInfos">The DiagnosticInfos of the response.</param>
        /// <param name="filterResult">The FilterResult of the response.</param>
        /// <returns>The response header.</returns>
        public virtual ResponseHeader EndQueryFirst(
            IAsyncResult result,
            out QueryDataSetCollection queryDataSets,
            out byte[] continuationPoint,
            out ParsingResultCollection parsingResults,
            out DiagnosticInfoCollection diagnosticInfos,
            out ContentFilterResult filterResult)
        {
            QueryFirstResponse response = null;

            try
            {
                response = (QueryFirstResponse)Channel.EndSendRequest(result);
                ValidateResponse(response.ResponseHeader);
            queryDataSets = response.QueryDataSets;
            continuationPoint = response.ContinuationPoint;
            parsingResults = response.ParsingResults;
            diagnosticInfos = response.DiagnosticInfos;
            filterResult = response.FilterResult;
            }
            finally
            {
                RequestCompleted(null, response, "QueryFirst");
            }

            return response.ResponseHeader;
        }
        #endregion

        #region QueryNext Methods
        /// <summary>
        /// Begins an asynchronous invocation of the QueryNext service.
        /// </summary>
        /// <param name="requestHeader">The request header; null creates one.</param>
        /// <param name="releaseContinuationPoint">The ReleaseContinuationPoint of the request.</param>
        /// <param name="continuationPoint">The ContinuationPoint of the request.</param>
        /// <param name="callback">Called when the response arrives or the request fails.</param>
        /// <param name="asyncState">The state handed to the callback.</param>
        /// <returns>The result to pass to EndQueryNext.</returns>
        public virtual IAsyncResult BeginQueryNext(
            RequestHeader requestHeader,
            bool releaseContinuationPoint,
            byte[] continuationPoint,
            AsyncCallback callback,
            object asyncState)
        {
            QueryNextRequest request = new QueryNextRequest();

            request.RequestHeader = requestHeader;
            request.ReleaseContinuationPoint = releaseContinuationPoint;
            request.ContinuationPoint = continuationPoint;

            UpdateRequestHeader(request, requestHeader == null, "QueryNext");

            return Channel.BeginSendRequest(request, callback, asyncState);
        }

        /// <summary>
        /// Finishes an asynchronous invocation of the QueryNext service.
        /// </summary>
        /// <param name="result">The result that BeginQueryNext returned.</param>
        /// <param name="queryDataSets">The QueryDataSets of the response.</param>
        /// <param name="revisedContinuationPoint">The RevisedContinuationPoint of the response.</param>
        /// <returns>The response header.</returns>
        public virtual ResponseHeader EndQueryNext(
            IAsyncResult result,
            out QueryDataSetCollection queryDataSets,
            out byte[] revisedContinuationPoint)
        {
            QueryNextResponse response = null;

            try
            {
                response = (QueryNextResponse)Channel.EndSendRequest(result);
                ValidateResponse(response.ResponseHeader);
            queryDataSets = response.QueryDataSets;
            revisedContinuationPoint = response.RevisedContinuationPoint;
            }
            finally
            {
                RequestCompleted(null, response, "QueryNext");
            }

            return response.ResponseHeader;
        }
        #endregion

        #region Read Methods
        /// <summary>
        /// Begins an asynchronous invocation of the Read service.
        /// </summary>
        /// <param name="requestHeader">The request header; null creates one.</param>
        /// <param name="maxAge">The MaxAge of the request.</param>
        /// <param name="timestampsToReturn">The TimestampsToReturn of the request.</param>
        /// <param name="nodesToRead">The NodesToRead of the request.</param>
        /// <param name="callback">Called when the response arrives or the request fails.</param>
        /// <param name="asyncState">The state handed to the callback.</param>
        /// <returns>The result to pass to EndRead.</returns>
        public virtual IAsyncResult BeginRead(
            RequestHeader requestHeader,
            double maxAge,
            TimestampsToReturn timestampsToReturn,
            ReadValueIdCollection nodesToRead,
            AsyncCallback callback,
            object asyncState)
        {
            ReadRequest request = new ReadRequest();

            request.RequestHeader = requestHeader;
            request.MaxAge = maxAge;
            request.TimestampsToReturn = timestampsToReturn;
            request.NodesToRead = nodesToRead;

            UpdateRequestHeader(request, requestHeader == null, "Read");

            return Channel.BeginSendRequest(request, callback, asyncState);
        }

        /// <summary>
        /// Finishes an asynchronous invocation of the Read service.
        /// </summary>
        /// <param name="result">The result that BeginRead returned.</param>
        /// <param name="results">The Results of the response.</param>
        /// <param name="diagnosticInfos">The DiagnosticInfos of the response.</param>
        /// <returns>The response header.</returns>
        public virtual ResponseHeader EndRead(
            IAsyncResult result,
            out DataValueCollection results,
            out DiagnosticInfoCollection diagnosticInfos)
        {
            ReadResponse response = null;

            try
            {
                response = (ReadResponse)Channel.EndSendRequest(result);
                ValidateResponse(response.ResponseHeader);
            results = response.Results;
            diagnosticInfos = response.DiagnosticInfos;
            }
            finally
            {
                RequestCompleted(null, response, "Read");
            }

            return response.ResponseHeader;
        }
        #endregion

        #region RegisterNodes Methods
        /// <summary>
        /// Begins an asynchronous invocation of the RegisterNodes service.
        /// </summary>
        /// <param name="requestHeader">The request header; null creates one.</param>
        /// <param name="nodesToRegister">The NodesToRegister of the request.</param>
        /// <param name="callback">Called when the response arrives or the request fails.</param>
        /// <param name="asyncState">The state handed to the callback.</param>
        /// <returns>The result to pass to EndRegisterNodes.</returns>
        public virtual IAsyncResult BeginRegisterNodes(
            RequestHeader requestHeader,
            NodeIdCollection nodesToRegister,
            AsyncCallback callback,
            object asyncState)
        {
            RegisterNodesRequest request = new RegisterNodesRequest();

            request.RequestHeader = requestHeader;
            request.NodesToRegister = nodesToRegister;

            UpdateRequestHeader(request, requestHeader == null, "RegisterNodes");

            return Channel.BeginSendRequest(request, callback, asyncState);
        }

        /// <summary>
        /// Finishes an asynchronous invocation of the RegisterNodes service.
        /// </summary>
        /// <param name="result">The result that BeginRegisterNodes returned.</param>
        /// <param name="registeredNodeIds">The RegisteredNodeIds of the response.</param>
        /// <returns>The response header.</returns>
        public virtual ResponseHeader EndRegisterNodes(
            IAsyncResult result,
            out NodeIdCollection registeredNodeIds)
        {
            RegisterNodesResponse response = null;

            try
            {
                response = (RegisterNodesResponse)Channel.EndSendRequest(result);
                ValidateResponse(response.ResponseHeader);
            registeredNodeIds = response.RegisteredNodeIds;
            }
            finally
            {
                RequestCompleted(null, response, "RegisterNodes");
            }

            return response.ResponseHeader;
        }
        #endregion

        #region Republish Methods
        /// <summary>
        /// Begins an asynchronous invocation of the Republish service.
        /// </summary>
        /// <param name="requestHeader">The request header; null creates one.</param>
        /// <param name="subscriptionId">The SubscriptionId of the request.</param>
        /// <param name="retransmitSequenceNumber">The RetransmitSequenceNumber of the request.</param>
        /// <param name="callback">Called when the response arrives or the request fails.</param>
        /// <param name="asyncState">The state handed to the callback.</param>
        /// <returns>The result to pass to EndRepublish.</returns>
        public virtual IAsyncResult BeginRepublish(
            RequestHeader requestHeader,
            uint subscriptionId,
            uint retransmitSequenceNumber,
            AsyncCallback callback,
            object asyncState)
        {
            RepublishRequest request = new RepublishRequest();

            request.RequestHeader = requestHeader;
            request.SubscriptionId = subscriptionId;
            request.RetransmitSequenceNumber = retransmitSequenceNumber;

            UpdateRequestHeader(request, requestHeader == null, "Republish");

            return Channel.BeginSendRequest(request, callback, asyncState);
        }

        /// <summary>
        /// Finishes an asynchronous invocation of the Republish service.
        /// </summary>
        /// <param name="result">The result that BeginRepublish returned.</param>
        /// <param name="notificationMessage">The NotificationMessage of the response.</param>
        /// <returns>The response header.</returns>
        public virtual ResponseHeader EndRepublish(
            IAsyncResult result,
            out NotificationMessage notificationMessage)
        {
            RepublishResponse response = null;

            try
            {
                response = (RepublishResponse)Channel.EndSendRequest(result);
                ValidateResponse(response.ResponseHeader);
            notificationMessage = response.NotificationMessage;
            }
            finally
            {
                RequestCompleted(null, response, "Republish");
            }

            return response.ResponseHeader;
        }
        #endregion

        #region SetMonitoringMode Methods
        /// <summary>
        /// Begins an asynchronous invocation of the SetMonitoringMode service.
        /// </summary>
        /// <param name="requestHeader">The request header; null creates one.</param>
        /// <param name="subscriptionId">The SubscriptionId of the request.</param>
        /// <param name="monitoringMode">The MonitoringMode of the request.</param>
        /// <param name="monitoredItemIds">The MonitoredItemIds of the request.</param>
        /// <param name="callback">Called when the response arrives or the request fails.</param>
        /// <param name="asyncState">The state handed to the callback.</param>
        /// <returns>The result to pass to EndSetMonitoringMode.</returns>
        public virtual IAsyncResult BeginSetMonitoringMode(
            RequestHeader requestHeader,
            uint subscriptionId,
            MonitoringMode monitoringMode,
            UInt32Collection monitoredItemIds,
            AsyncCallback callback,
            object asyncState)
        {
            SetMonitoringModeRequest request = new SetMonitoringModeRequest();

            request.RequestHeader = requestHeader;
            request.SubscriptionId = subscriptionId;
            request.MonitoringMode = monitoringMode;
            request.MonitoredItemIds = monitoredItemIds;

            UpdateRequestHeader(request, requestHeader == null, "SetMonitoringMode");

            return Channel.BeginSendRequest(request, callback, asyncState);
        }

        /// <summary>
        /// Finishes an asynchronous invocation of the SetMonitoringMode service.
        /// </summary>
        /// <param name="result">The result that BeginSetMonitoringMode returned.</param>
        /// <param name="results">The Results of the response.</param>
        /// <param name="diagnosticInfos">The DiagnosticInfos of the response.</param>
        /// <returns>The response header.</returns>
        public virtual ResponseHeader EndSetMonitoringMode(
            IAsyncResult result,
            out StatusCodeCollection results,
            out DiagnosticInfoCollection diagnosticInfos)
        {
            SetMonitoringModeResponse response = null;

            try
            {
                response = (SetMonitoringModeResponse)Channel.EndSendRequest(result);
                ValidateResponse(response.ResponseHeader);
            results = response.Results;
            diagnosticInfos = response.DiagnosticInfos;
            }
            finally
            {
                RequestCompleted(null, response, "SetMonitoringMode");
            }

            return response.ResponseHeader;
        }
        #endregion

        #region SetPublishingMode Methods
        /// <summary>
        /// Begins an asynchronous invocation of the SetPublishingMode service.
        /// </summary>
        /// <param name="requestHeader">The request header; null creates one.</param>
        /// <param name="publishingEnabled">The PublishingEnabled of the request.</param>
        /// <param name="subscriptionIds">The SubscriptionIds of the request.</param>
        /// <param name="callback">Called when the response arrives or the request fails.</param>
        /// <param name="asyncState">The state handed to the callback.</param>
        /// <returns>The result to pass to EndSetPublishingMode.</returns>
        public virtual IAsyncResult BeginSetPublishingMode(
            RequestHeader requestHeader,
            bool publishingEnabled,
            UInt32Collection subscriptionIds,
            AsyncCallback callback,
            object asyncState)
        {
            SetPublishingModeRequest request = new SetPublishingModeRequest();

            request.RequestHeader = requestHeader;
            request.PublishingEnabled = publishingEnabled;
            request.SubscriptionIds = subscriptionIds;

            UpdateRequestHeader(request, requestHeader == null, "SetPublishingMode");

            return Channel.BeginSendRequest(request, callback, asyncState);
        }

        /// <summary>
        /// Finishes an asynchronous invocation of the SetPublishingMode service.
        /// </summary>
        /// <param name="result">The result that BeginSetPublishingMode returned.</param>
        /// <param name="results">The Results of the response.</param>
        /// <param name="diagnosticInfos">The DiagnosticInfos of the response.</param>
        /// <returns>The response header.</returns>
        public virtual ResponseHeader EndSetPublishingMode(
            IAsyncResult result,
            out StatusCodeCollection results,
            out DiagnosticInfoCollection diagnosticInfos)
        {
            SetPublishingModeResponse response = null;

            try
            {
                response = (SetPublishingModeResponse)Channel.EndSendRequest(result);
                ValidateResponse(response.ResponseHeader);
            results = response.Results;
            diagnosticInfos = response.DiagnosticInfos;
            }
            finally
            {
                RequestCompleted(null, response, "SetPublishingMode");
            }

            return response.ResponseHeader;
        }
        #endregion

        #region SetTriggering Methods
        /// <summary>
        /// Begins an asynchronous invocation of the SetTriggering service.
        /// </summary>
        /// <param name="requestHeader">The request header; null creates one.</param>
        /// <param name="subscriptionId">The SubscriptionId of the request.</param>
        /// <param name="triggeringItemId">The TriggeringItemId of the request.</param>
        /// <param name="linksToAdd">The LinksToAdd of the request.</param>
        /// <param name="linksToRemove">The LinksToRemove of the request.</param>
        /// <param name="callback">Called when the response arrives or the request fails.</param>
        /// <param name="asyncState">The state handed to the callback.</param>
        /// <returns>The result to pass to EndSetTriggering.</returns>
        public virtual IAsyncResult BeginSetTriggering(
            RequestHeader requestHeader,
            uint subscriptionId,
            uint triggeringItemId,
            UInt32Collection linksToAdd,
            UInt32Collection linksToRemove,
            AsyncCallback callback,
            object asyncState)
        {
            SetTriggeringRequest request = new SetTriggeringRequest();

            request.RequestHeader = requestHeader;
            request.SubscriptionId = subscriptionId;
            request.TriggeringItemId = triggeringItemId;
            request.LinksToAdd = linksToAdd;
            request.LinksToRemove = linksToRemove;

            UpdateRequestHeader(request, requestHeader == null, "SetTriggering");

            return Channel.BeginSendRequest(request, callback, asyncState);
        }

        /// <summary>
        /// Finishes an asynchronous invocation of the SetTriggering service.
        /// </summary>
        /// <param name="result">The result that BeginSetTriggering returned.</param>
        /// <param name="addResults">The AddResults of the response.</param>
        /// <param name="addDiagnosticInfos">The AddDiagnosticInfos of the response.</param>
        /// <param name="removeResults">The RemoveResults of the response.</param>
        /// <param name="removeDiagnosticInfos">The RemoveDiagnosticInfos of the response.</param>
        /// <returns>The response header.</returns>
        public virtual ResponseHeader EndSetTriggering(
            IAsyncResult result,
            out StatusCodeCollection addResults,
            out DiagnosticInfoCollection addDiagnosticInfos,
            out StatusCodeCollection removeResults,
            out DiagnosticInfoCollection removeDiagnosticInfos)
        {
            SetTriggeringResponse response = null;

            try
            {
                response = (SetTriggeringResponse)Channel.EndSendRequest(result);
                ValidateResponse(response.ResponseHeader);
            addResults = response.AddResults;
            addDiagnosticInfos = response.AddDiagnosticInfos;
            removeResults = response.RemoveResults;
            removeDiagnosticInfos = response.RemoveDiagnosticInfos;
            }
            finally
            {
                RequestCompleted(null, response, "SetTriggering");
            }

            return response.ResponseHeader;
        }
        #endregion

        #region TransferSubscriptions Methods
        /// <summary>
        /// Begins an asynchronous invocation of the TransferSubscriptions service.
        /// </summary>
        /// <param name="requestHeader">The request header; null creates one.</param>
        /// <param name="subscriptionIds">The SubscriptionIds of the request.</param>
        /// <param name="sendInitialValues">The SendInitialValues of the request.</param>
        /// <param name="callback">Called when the response arrives or the request fails.</param>
        /// <param name="asyncState">The state handed to the callback.</param>
        /// <returns>The result to pass to EndTransferSubscriptions.</returns>
        public virtual IAsyncResult BeginTransferSubscriptions(
            RequestHeader requestHeader,
            UInt32Collection subscriptionIds,
            bool sendInitialValues,
            AsyncCallback callback,
            object asyncState)
        {
            TransferSubscriptionsRequest request = new TransferSubscriptionsRequest();

            request.RequestHeader = requestHeader;
            request.SubscriptionIds = subscriptionIds;
            request.SendInitialValues = sendInitialValues;

            UpdateRequestHeader(request, requestHeader == null, "TransferSubscriptions");

            return Channel.BeginSendRequest(request, callback, asyncState);
        }

        /// <summary>
        /// Finishes an asynchronous invocation of the TransferSubscriptions service.
        /// </summary>
        /// <param name="result">The result that BeginTransferSubscriptions returned.</param>
        /// <param name="results">The Results of the response.</param>
        /// <param name="diagnosticInfos">The DiagnosticInfos of the response.</param>
        /// <returns>The response header.</returns>
        public virtual ResponseHeader EndTransferSubscriptions(
            IAsyncResult result,
            out TransferResultCollection results,
            out DiagnosticInfoCollection diagnosticInfos)
        {
            TransferSubscriptionsResponse response = null;

            try
            {
                response = (TransferSubscriptionsResponse)Channel.EndSendRequest(result);
                ValidateResponse(response.ResponseHeader);
            results = response.Results;
            diagnosticInfos = response.DiagnosticInfos;
            }
            finally
            {
                RequestCompleted(null, response, "TransferSubscriptions");
            }

            return response.ResponseHeader;
        }
        #endregion

        #region TranslateBrowsePathsToNodeIds Methods
        /// <summary>
        /// Begins an asynchronous invocation of the TranslateBrowsePathsToNodeIds service.
        /// </summary>
        /// <param name="requestHeader">The request header; null creates one.</param>
        /// <param name="browsePaths">The BrowsePaths of the request.</param>
        /// <param name="callback">Called when the response arrives or the request fails.</param>
        /// <param name="asyncState">The state handed to the callback.</param>
        /// <returns>The result to pass to EndTranslateBrowsePathsToNodeIds.</returns>
        public virtual IAsyncResult BeginTranslateBrowsePathsToNodeIds(
            RequestHeader requestHeader,
            BrowsePathCollection browsePaths,
            AsyncCallback callback,
            object asyncState)
        {
            TranslateBrowsePathsToNodeIdsRequest request = new TranslateBrowsePathsToNodeIdsRequest();

            request.RequestHeader = requestHeader;
            request.BrowsePaths = browsePaths;

            UpdateRequestHeader(request, requestHeader == null, "TranslateBrowsePathsToNodeIds");

            return Channel.BeginSendRequest(request, callback, asyncState);
        }

        /// <summary>
        /// Finishes an asynchronous invocation of the TranslateBrowsePathsToNodeIds service.
        /// </summary>
        /// <param name="result">The result that BeginTranslateBrowsePathsToNodeIds returned.</param>
        /// <param name="results">The Results of the response.</param>
        /// <param name="diagnosticInfos">The DiagnosticInfos of the response.</param>
        /// <returns>The response header.</returns>
        public virtual ResponseHeader EndTranslateBrowsePathsToNodeIds(
            IAsyncResult result,
            out BrowsePathResultCollection results,
            out DiagnosticInfoCollection diagnosticInfos)
        {
            TranslateBrowsePathsToNodeIdsResponse response = null;

            try
            {
                response = (TranslateBrowsePathsToNodeIdsResponse)Channel.EndSendRequest(result);
                ValidateResponse(response.ResponseHeader);
            results = response.Results;
            diagnosticInfos = response.DiagnosticInfos;
            }
            finally
            {
                RequestCompleted(null, response, "TranslateBrowsePathsToNodeIds");
            }

            return response.ResponseHeader;
        }
        #endregion

        #region UnregisterNodes Methods
        /// <summary>
        /// Begins an asynchronous invocation of the UnregisterNodes service.
        /// </summary>
        /// <param name="requestHeader">The request header; null creates one.</param>
        /// <param name="nodesToUnregister">The NodesToUnregister of the request.</param>
        /// <param name="callback">Called when the response arrives or the request fails.</param>
        /// <param name="asyncState">The state handed to the callback.</param>
        /// <returns>The result to pass to EndUnregisterNodes.</returns>
        public virtual IAsyncResult BeginUnregisterNodes(
            RequestHeader requestHeader,
            NodeIdCollection nodesToUnregister,
            AsyncCallback callback,
            object asyncState)
        {
            UnregisterNodesRequest request = new UnregisterNodesRequest();

            request.RequestHeader = requestHeader;
            request.NodesToUnregister = nodesToUnregister;

            UpdateRequestHeader(request, requestHeader == null, "UnregisterNodes");

            return Channel.BeginSendRequest(request, callback, asyncState);
        }

        /// <summary>
        /// Finishes an asynchronous invocation of the UnregisterNodes service.
        /// </summary>
        /// <param name="result">The result that BeginUnregisterNodes returned.</param>
        /// <returns>The response header.</returns>
        public virtual ResponseHeader EndUnregisterNodes(
            IAsyncResult result)
        {
            UnregisterNodesResponse response = null;

            try
            {
                response = (UnregisterNodesResponse)Channel.EndSendRequest(result);
                ValidateResponse(response.ResponseHeader);
            }
            finally
            {
                RequestCompleted(null, response, "UnregisterNodes");
            }

            return response.ResponseHeader;
        }
        #endregion

        #region Write Methods
        /// <summary>
        /// Begins an asynchronous invocation of the Write service.
        /// </summary>
        /// <param name="requestHeader">The request header; null creates one.</param>
        /// <param name="nodesToWrite">The NodesToWrite of the request.</param>
        /// <param name="callback">Called when the response arrives or the request fails.</param>
        /// <param name="asyncState">The state handed to the callback.</param>
        /// <returns>The result to pass to EndWrite.</returns>
        public virtual IAsyncResult BeginWrite(
            RequestHeader requestHeader,
            WriteValueCollection nodesToWrite,
            AsyncCallback callback,
            object asyncState)
        {
            WriteRequest request = new WriteRequest();

            request.RequestHeader = requestHeader;
            request.NodesToWrite = nodesToWrite;

            UpdateRequestHeader(request, requestHeader == null, "Write");

            return Channel.BeginSendRequest(request, callback, asyncState);
        }

        /// <summary>
        /// Finishes an asynchronous invocation of the Write service.
        /// </summary>
        /// <param name="result">The result that BeginWrite returned.</param>
        /// <param name="results">The Results of the response.</param>
        /// <param name="diagnosticInfos">The DiagnosticInfos of the response.</param>
        /// <returns>The response header.</returns>
        public virtual ResponseHeader EndWrite(
            IAsyncResult result,
            out StatusCodeCollection results,
            out DiagnosticInfoCollection diagnosticInfos)
        {
            WriteResponse response = null;

            try
            {
                response = (WriteResponse)Channel.EndSendRequest(result);
                ValidateResponse(response.ResponseHeader);
            results = response.Results;
            diagnosticInfos = response.DiagnosticInfos;
            }
            finally
            {
                RequestCompleted(null, response, "Write");
            }

            return response.ResponseHeader;
        }
        #endregion
    }
}
