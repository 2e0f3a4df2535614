namespace NormeTra.UaClient
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Net.Security;
    using System.Net.Sockets;
    using System.Security.Cryptography.X509Certificates;
    using System.Xml.Serialization;
    using NormeTra.UaBase;

    /// <summary>
    /// Represents a connection to a server.
    /// </summary>
    public partial class Session : System.IDisposable, IMapperContext
    {
        /// <summary>
        /// Checks whether a status code ends the reconnect attempts.
        /// </summary>
        /// <param name="status">The status code.</param>
        /// <returns>True if no further reconnect should be tried.</returns>
        private bool StopReconnectOnStatusCode(StatusCode status)
        {
            // The listed codes are matched on CodeBits, so any sub-code or info bits on a status
            // are ignored here. Every code not in the list lets the reconnect loop keep trying;
            // adding a code here turns that failure into a final one.
            switch (status.CodeBits)
            {
                case StatusCodes.BadCertificateInvalid:
                case StatusCodes.BadSecurityChecksFailed:
                case StatusCodes.BadCertificateTimeInvalid:
                case StatusCodes.BadCertificateIssuerTimeInvalid:
                case StatusCodes.BadCertificateHostNameInvalid:
                case StatusCodes.BadCertificateUriInvalid:
                case StatusCodes.BadCertificateUseNotAllowed:
                case StatusCodes.BadCertificateIssuerUseNotAllowed:
                case StatusCodes.BadCertificateUntrusted:
                case StatusCodes.BadCertificateRevocationUnknown:
                case StatusCodes.BadCertificateIssuerRevocationUnknown:
                case StatusCodes.BadCertificateRevoked:
                case StatusCodes.BadCertificateIssuerRevoked:
                case StatusCodes.BadUserAccessDenied:
                case StatusCodes.BadIdentityTokenInvalid:
                case StatusCodes.BadIdentityTokenRejected:
                case StatusCodes.BadUserSignatureInvalid:
                case StatusCodes.BadSecureChannelClosed:
                case StatusCodes.BadIdentityChangeNotSupported:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Runs once the transport channel for discovery is ready. The state must be the
        /// ConnectAsyncResult of the current connect cycle; any other state makes the method do
        /// nothing.
        /// </summary>
        private void OnCreateDiscoveryClient(object state, StatusCode error)
        {
            if (TraceClient.IncludeProgramFlow)
            {
                TraceClient.ProgramFlow(
                    "=> Session.OnCreateDiscoveryClient");
            }

            try
            {
                // check if the transport channel timed out.
                if (error.IsBad())
                {
                    // asynchronous process of transport channel creation failed.
                    // currently the application does not handle this and just exits.
                    return;
                }

                // A null state or one of another type is ignored without faulting anything, so the
                // caller waiting on the connect would never be completed by this path.
                var connectAsyncResult = state as ConnectAsyncResult;

                if (connectAsyncResult != null)
                {
                    // create the client.
                    try
                    {
                        connectAsyncResult.Discovery = DiscoveryClient.Create(
                            Application,
                            GetEndpointConfiguration(connectAsyncResult.RequestSettings),
                            connectAsyncResult.EndpointUrl,
                            connectAsyncResult.TransportProfileUri,
                            m_threadPool,
                            m_connectionGroup,
                            connectAsyncResult.RequestSettings.OperationTimeout);

                        if (TraceClient.IncludeInfo)
                        {
                            TraceClient.Info("DiscoveryClient created");
                        }

                        // request the endpoints of the server.
                        connectAsyncResult.InnerResult = connectAsyncResult.Discovery.BeginGetEndpoints(
                            GetRequestHeader(connectAsyncResult.RequestSettings),
                            connectAsyncResult.EndpointUrl.ToString(),
                            (PreferredLocales != null) ? new StringCollection(PreferredLocales) : new StringCollection(),
                            new StringCollection(),
                            OnGetEndpointsComplete,
                            connectAsyncResult);
                    }
                    catch (Exception e)
                    {
                        // Discovery is assigned only after Create returns, so a null here means
                        // creation itself failed rather than the later BeginGetEndpoints call.
                        if (connectAsyncResult.Discovery == null)
                        {
                            if (TraceClient.IncludeWarning)
                            {
                                TraceClient.Warning(e, "Could not create DiscoveryClient");
                            }
                        }

                        // throw away the exception if another connect cycle is in progress.
                        if (connectAsyncResult.ConnectCounter < m_connectCounter)
                        {
                            // An older cycle's failure is dropped so it cannot tear down or fault
                            // a newer connect attempt that has already bumped m_connectCounter.
                            return;
                        }

                        TraceClient.Error(e, "Error during OnCreateDiscoveryClient.");

                        // check if reconnect required.
                        if (ReconnectRequired(e, connectAsyncResult))
                        {
                            // start another reconnect cycle.
                            BeginReconnectCycle(connectAsyncResult, false);
                            // Returning here leaves the connectAsyncResult open; the new reconnect
                            // cycle is what completes or faults it later.
                            return;
                        }
                        else
                        {
                            // inform client that connection could not be etablished.
                            ChangeSessionState(Session.State.Disconnected);
                            RaiseConnectionStatusUpdateEvent(ServerConnectionStatus.Disconnected, StatusCode.Good);
                            TraceClient.Info("CONNECTION STATUS CHANGED: Disconnected");

                            // This check is always true at this point, since the outer block only
                            // runs for a non-null connectAsyncResult.
                            if (connectAsyncResult != null)
                            {
                                connectAsyncResult.Fault(e);
                            }

                            // The fault is set on the async result before rethrowing, so a caller
                            // waiting in EndConnect sees the error even if the rethrow is
                            // swallowed by the channel callback.
                            throw;
                        }
                    }
                }
            }
            finally
            {
                if (TraceClient.IncludeProgramFlow)
                {
                    TraceClient.ProgramFlow(
                        "<= Session.OnCreateDiscoveryClient");
                }
            }
        }

        /// <summary>
        /// Runs once the transport channel for the session is ready and starts CreateSession. Same
        /// rules as the discovery path: stale cycles are ignored, and a failure either starts a
        /// reconnect or faults the connect.
        /// </summary>
        private void OnCreateSessionClient(object state, StatusCode error)
        {



            if (TraceClient.IncludeProgramFlow)
            {
                TraceClient.ProgramFlow(
                    "=> Session.OnCreateSessionClient");
            }

            try
            {
                // check if the transport channel timed out.
                if (error.IsBad())
                {
                    // asynchronous process of transport channel creation failed.
                    // currently the application does not handle this and just exits.
                    return;
                }

                var connectAsyncResult = state as ConnectAsyncResult;

                if (connectAsyncResult != null)
                {
                    // create the client.
                    try
                    {
                        // The client is stored on the async result before BeginCreateSession, so
                        // OnCreateSessionComplete and any cleanup can reach it even if the request
                        // fails.
                        SessionClient client = connectAsyncResult.Session = SessionClient.Create(
                            Application,
                            connectAsyncResult.Endpoint,
                            GetEndpointConfiguration(connectAsyncResult.RequestSettings),
                            m_threadPool,
                            m_connectionGroup,
                            connectAsyncResult.RequestSettings.OperationTimeout);

                        if (TraceClient.IncludeInfo)
                        {
                            TraceClient.Info("SessionClient created");
                        }

                        // generate a client nonce.
                        connectAsyncResult.ClientNonce = SecurityUtils.GetNonce(32);

                        // The product URI is checked before any session request goes out, so a
                        // failed check lands in the catch below like any other connect error.
                        ApplicationDescription applicationDescription = this.GetApplicationDescription();
                        ApplicationLicenseManager.CheckProductUri(applicationDescription);

                        // A SessionTimeout of zero means no value was set, so 300000 ms (five
                        // minutes) is requested instead; the server may still revise it.
                        var requestedSessionTimeout = SessionTimeout != 0 ? SessionTimeout : 300000;
                        
                        // create the session.
                        client.BeginCreateSession(
                            GetRequestHeader(connectAsyncResult.RequestSettings),
                            applicationDescription,
                            connectAsyncResult.ServerUri,
                            connectAsyncResult.EndpointUrl.ToString(),
                            SessionName,
                            connectAsyncResult.ClientNonce,
                            (Application.ApplicationCertificate != null)
                                ? Application.ApplicationCertificate.GetRawData(false)
                                : null,
                            requestedSessionTimeout,
                            (uint)client.EndpointConfiguration.MaxMessageSize,
                            OnCreateSessionComplete,
                            connectAsyncResult);
                    }
                    catch (Exception e)
                    {
                        // throw away the exception if another connect cycle is in progress.
                        if (connectAsyncResult.ConnectCounter < m_connectCounter)
                        {
                            // Drops failures from an older connect cycle so they cannot change the
                            // state of the newer one.
                            return;
                        }

                        TraceClient.Error(e, "Error during OnCreateSessionClient.");

                        // check if reconnect required.
                        if (ReconnectRequired(e, connectAsyncResult))
                        {
                            // start another reconnect cycle.
                            connectAsyncResult.OperationCompleted();
                            // Unlike the discovery path, the current async result is completed
                            // before the new cycle starts, so the reconnect cycle runs on its own.
                            BeginReconnectCycle(connectAsyncResult, false);
                        }
                        else
                        {
                            // inform client that connection could not be etablished.
                            ChangeSessionState(Session.State.Disconnected);
                            // The status event reports Good even though the connect failed; the
                            // error itself reaches the caller only through Fault below.
                            RaiseConnectionStatusUpdateEvent(ServerConnectionStatus.Disconnected, StatusCode.Good);
                            TraceClient.Info("CONNECTION STATUS CHANGED: Disconnected {0}",
                                connectAsyncResult.Endpoint.EndpointUrl);

                            connectAsyncResult.Fault(e);
                        }
                    }
                }
            }
            finally
            {


                if (TraceClient.IncludeProgramFlow)
                {
                    TraceClient.ProgramFlow(
                        "<= Session.OnCreateSessionClient");
                }
            }
        }

        /// <summary>
        /// Connects to the server using Reverse Connect
        /// </summary>
        /// <param name="discoveryUrl">The URL of the remote endpoint. Important: The host section must match the used hostname or ipaddress exactly and the port has to match the server / port defined in the ClientConfiguration</param>
        /// <param name="securitySelection">The security selection.</param>
        public void ReverseConnect(string discoveryUrl, SecuritySelection securitySelection)
        {
            // Uses the session's RetryInitialConnect policy and no transport profile, so the
            // default profile applies.
            IAsyncResult result = BeginReverseConnect(discoveryUrl, securitySelection, null, RetryInitialConnect, null, null, null);
            EndReverseConnect(result);
        }

        public void ReverseConnect(string discoveryUrl, SecuritySelection securitySelection, RequestSettings settings)
        {
            IAsyncResult result = BeginReverseConnect(discoveryUrl, securitySelection, null, RetryInitialConnect, settings, null, null);
            EndReverseConnect(result);
        }

        /// <summary>
        /// Connects to the server using Reverse Connect
        /// </summary>
        /// <param name="discoveryUrl">The URL of the remote endpoint. Important: The host section must match the used hostname or ipaddress exactly and the port has to match the server / port defined in the ClientConfiguration</param>
        /// <param name="securitySelection">The security selection.</param>
        /// <param name="transportProfileUri">The transport profile URI.</param>
        /// <param name="retryInitialConnect">policy to retry the initial connection until it is successfull or the session is disposed</param>
        public void ReverseConnect(string discoveryUrl, SecuritySelection securitySelection, string transportProfileUri, RetryInitialConnect retryInitialConnect, RequestSettings settings)
        {
            IAsyncResult result = BeginReverseConnect(discoveryUrl, securitySelection, transportProfileUri, retryInitialConnect, settings, null, null);
            EndReverseConnect(result);
        }

        /// <summary>
        /// Begins reverse connect.
        /// </summary>
        /// <returns></returns>
        public IAsyncResult BeginReverseConnect(
            string         discoveryUrl,
            SecuritySelection    securitySelection,
            string         transportProfileUri,
            RetryInitialConnect retryInitialConnect,
            RequestSettings settings,
            AsyncCallback  callback,
            object         userData)
        {
            if (TraceClient.IncludeInterfaceCall)
            {
                TraceClient.InterfaceCall(
                    "=> Session.BeginReverseConnect(EndpointUrl={0}, SecuritySelection={1}, TransportProfileUri={2})",
                    discoveryUrl,
                    securitySelection,
                    transportProfileUri);
            }

            try
            {
                // Reverse connect needs the listener address given to the constructor; without it
                // there is no connection group to wait on.
                if (!IsReverseConnectEnabled)
                {
                    throw new System.NotSupportedException("ReverseConnect not supported if clientUrl is not set in the constructor");
                }

                // Only the host and query are changed before the URL is used as the key of the
                // connection group; scheme, port and path must match what the server announces.
                UriBuilder clientUrlBuilder = new UriBuilder(discoveryUrl);

                if (SecurityUtils.AreDomainsEqual(clientUrlBuilder.Host, "localhost"))
                {
                    // A localhost URL is rewritten to the machine name, which matches how the
                    // server's incoming connection is identified; plain localhost would look up a
                    // different group.
                    clientUrlBuilder.Host = System.Net.Dns.GetHostName();
                }

                // remove any query.
                clientUrlBuilder.Query = null;

                // The group is stored before BeginConnect, so the transport channel created during
                // connect uses the server-started connection instead of dialing out.
                m_connectionGroup = ReverseConnectManager.GetConnectionGroup(clientUrlBuilder.ToString());

                return this.BeginConnect(discoveryUrl, securitySelection, transportProfileUri, retryInitialConnect, settings, callback, userData);
            }
            finally
            {
                if (TraceClient.IncludeInterfaceCall)
                {
                    TraceClient.InterfaceCall("<= Session.BeginReverseConnect");
                }
            }
        }

        /// <summary>
        /// Call Connect with EndpointDescription as Parameter
        /// </summary>
        /// <param name="endpoint"></param>
        public void ReverseConnect(EndpointDescription endpoint, RequestSettings settings)
        {
            IAsyncResult result = BeginReverseConnect(endpoint, RetryInitialConnect, settings, null, null);
            EndReverseConnect(result);
        }

        /// <summary>
        /// Connects to the server for the endpoint using Reverse Connect
        /// </summary>
        /// <param name="endpoint"></param>
        /// <param name="retryInitialConnect">policy to retry the initial connection until it is successfull or the session is disposed</param>
        public void ReverseConnect(EndpointDescription endpoint, RetryInitialConnect retryInitialConnect, RequestSettings settings)
        {
            IAsyncResult result = BeginReverseConnect(endpoint, retryInitialConnect, settings, null, null);
            // This overload finishes with EndConnect directly; EndReverseConnect only wraps
            // EndConnect with tracing, so the result is the same.
            EndConnect(result);
        }

        /// <summary>
        /// Begins reverse connect with EndpointDescription as Parameter.
        /// </summary>
        /// <param name="endpoint"></param>
        /// <param name="retryInitialConnect">policy to retry the initial connection until it is successfull or the session is disposed</param>
        /// <param name="callback"></param>
        /// <param name="userData"></param>
        /// <returns></returns>
        public IAsyncResult BeginReverseConnect(
            EndpointDescription endpoint,
            RetryInitialConnect retryInitialConnect,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            if (TraceClient.IncludeInterfaceCall)
            {
                TraceClient.InterfaceCall(
                    "=> Session.BeginReverseConnect(EndpointUrl={0})",
                    endpoint?.EndpointUrl);
            }

            try
            {
                if (endpoint == null)
                {
                    throw new ArgumentNullException(nameof(endpoint));
                }

                if (endpoint.EndpointUrl == null)
                {
                    throw new ArgumentNullException("endpoint.EndpointUrl");
                }

                // Arguments are checked before the reverse-connect check, so a null endpoint
                // reports ArgumentNullException even when reverse connect is off.
                if (!IsReverseConnectEnabled)
                {
                    throw new System.NotSupportedException("ReverseConnect not supported if clientUrl is not set in the constructor");
                }

                // find the connection corresponding to an endpoint URL.
                m_connectionGroup = ReverseConnectManager.GetConnectionGroup(endpoint.EndpointUrl);

                return this.BeginConnect(endpoint, retryInitialConnect, settings, callback, userData);
            }
            finally
            {
                if (TraceClient.IncludeInterfaceCall)
                {
                    TraceClient.InterfaceCall("<= Session.BeginReverseConnect");
                }
            }
        }

        /// <summary>
        /// Finalizes a reverse connect operation.
        /// </summary>
        /// <param name="result"></param>
        public void EndReverseConnect(IAsyncResult result)
        {
            // SessionId is read before EndConnect finishes, so the trace can show the old or an
            // empty id.
            if (TraceClient.IncludeInterfaceCall)
            {
                TraceClient.InterfaceCall("=> Session.EndReverseConnect(SessionId={0})",
                    SessionId);
            }

            try
            {
                this.EndConnect(result);
            }
            finally
            {
                if (TraceClient.IncludeInterfaceCall)
                {
                    TraceClient.InterfaceCall("<= Session.EndReverseConnect");
                }
            }
        }

        /// <summary>
        /// Disconnects from the server.
        /// </summary>
        public void Disconnect()
        {
            // disconnect and wait for result.
            IAsyncResult result = BeginDisconnect(SubscriptionCleanupPolicy.Delete, null, null, null);
            EndDisconnect(result);
        }

        /// <summary>
        /// Disconnects from the server.
        /// </summary>
        /// <param name="cleanupPolicy">The cleanup policy.</param>
        public void Disconnect(SubscriptionCleanupPolicy cleanupPolicy)
        {
            // disconnect and wait for result.
            IAsyncResult result = BeginDisconnect(cleanupPolicy, null, null, null);
            EndDisconnect(result);
        }

        /// <summary>
        /// Disconnects from the server.
        /// </summary>
        /// <param name="cleanupPolicy">The cleanup policy.</param>
        /// <param name="settings">The settings which override the default settings.</param>
        public void Disconnect(SubscriptionCleanupPolicy cleanupPolicy, RequestSettings settings)
        {
            // disconnect and wait for result.
            IAsyncResult result = BeginDisconnect(cleanupPolicy, settings, null, null);
            EndDisconnect(result);
        }

        /// <summary>
        /// Begins an asynchronous disconnect.
        /// </summary>
        /// <param name="callback">The callback.</param>
        /// <param name="userData">The user data.</param>
        public IAsyncResult BeginDisconnect(AsyncCallback callback, object userData)
        {
            // Defaults to deleting the subscriptions on the server when the session is closed.
            return BeginDisconnect(SubscriptionCleanupPolicy.Delete, null, callback, userData);
        }

        /// <summary>
        /// Begins an asynchronous disconnect.
        /// </summary>
        /// <param name="cleanupPolicy">The cleanup policy.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="userData">The user data.</param>
        public IAsyncResult BeginDisconnect(SubscriptionCleanupPolicy cleanupPolicy, AsyncCallback callback, object userData)
        {
            return BeginDisconnect(cleanupPolicy, null, callback, userData);
        }

        /// <summary>
        /// Begins an asynchronous disconnect.
        /// </summary>
        /// <param name="cleanupPolicy">The cleanup policy.</param>
        /// <param name="settings">The request settings.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="userData">The user data.</param>
        public IAsyncResult BeginDisconnect(SubscriptionCleanupPolicy cleanupPolicy, RequestSettings settings, AsyncCallback callback, object userData)
        {
            if (TraceClient.IncludeInterfaceCall)
            {
                TraceClient.InterfaceCall(
                    "=> Session.BeginDisconnect(SessionId={0})",
                    m_sessionId);
            }

            try
            {
                // create the one time header.
                RequestHeader requestHeader = GetRequestHeader(settings);

                // create a disconnect operation.
                DisconnectAsyncResult result = new DisconnectAsyncResult(
                    callback,
                    userData,
                    (int)requestHeader.TimeoutHint) { Session = m_session, RequestSettings = settings ?? DefaultRequestSettings };

                // check if not connected to the server.
                if (m_state == State.Disconnected || m_state == State.Disconnecting || m_state == State.Disposed)
                {
                    // Disconnecting twice, or while already disconnecting, completes at once
                    // without raising a status event or touching the subscriptions.
                    result.OperationCompleted();
                    return result;
                }

                // check if no need to communicate with the server.
                if (result.Session == null)
                {
                    // With no session client there is nothing to close on the server, so only the
                    // local state and subscriptions are updated.
                    ChangeSessionState(State.Disconnected);
                    RaiseConnectionStatusUpdateEvent(ServerConnectionStatus.Disconnected, StatusCode.Good);
                    TraceClient.Info("CONNECTION STATUS CHANGED: Disconnected (BeginDisconnect)");

                    result.OperationCompleted();
                    ChangeSubscriptionStatusAfterDisconnect(cleanupPolicy);
                    return result;
                }

                bool completed = false;

                // The reconnect check and the state change share m_lock so a reconnect cycle
                // cannot start or finish between them.
                lock (m_lock)
                {
                    if (m_currentReconnectRequest != null)
                    {
                        // Faulting a running reconnect with BadDisconnect ends that cycle; the
                        // session is then left for the reconnect code to clean up rather than
                        // closed here.
                        m_currentReconnectRequest.Fault(StatusCodes.BadDisconnect);
                        completed = true;
                    }
                    else if (m_state != State.Connected)
                    {
                        ChangeSessionState(State.Disconnected);
                        RaiseConnectionStatusUpdateEvent(ServerConnectionStatus.Disconnected, StatusCode.Good);
                        TraceClient.Info("CONNECTION STATUS CHANGED: Disconnected (BeginDisconnect)");

                        completed = true;
                    }

                    // Clearing the group makes later connects use normal outgoing connections
                    // unless reverse connect sets it again.
                    m_connectionGroup = null;
                }

                if (completed)
                {
                    result.OperationCompleted();
                    return result;
                }

                // mark as disconnecting to prevent other operations from doing anything.
                ChangeSessionState(State.Disconnecting);

                // close the session.
                result.Session.BeginCloseSession(
                    requestHeader,
                    cleanupPolicy == SubscriptionCleanupPolicy.Delete,
                    OnCloseSessionComplete,
                    result);

                // Subscriptions are marked before the close reply arrives, so listeners see them
                // as deleted even if CloseSession later fails.
                ChangeSubscriptionStatusAfterDisconnect(cleanupPolicy);
                return result;
            }
            catch (Exception e)
            {
                // Any error here still leaves the session Disconnected; the status event carries
                // the StatusException code, or plain Bad for other exceptions.
                ChangeSessionState(Session.State.Disconnected);
                var se = e as StatusException;
                RaiseConnectionStatusUpdateEvent(ServerConnectionStatus.Disconnected, se != null ? se.StatusCode : StatusCodes.Bad);
                TraceClient.Info("CONNECTION STATUS CHANGED: Disconnected (BeginDisconnect)");
                throw;
            }
            finally
            {
                if (TraceClient.IncludeInterfaceCall)
                {
                    TraceClient.InterfaceCall("<= Session.BeginDisconnect");
                }
            }
        }

        /// <summary>
        /// Changes the subscription status after a disconnect.
        /// </summary>
        private void ChangeSubscriptionStatusAfterDisconnect(SubscriptionCleanupPolicy cleanupPolicy)
        {
            // The list is copied under the lock so UpdateStatus can call listener code without
            // holding m_lock.
            List<Subscription> subscriptionsToUpdate = null;

            // all outstanding publish requests are dead.
            lock (m_lock)
            {
                subscriptionsToUpdate = new List<Subscription>(m_subscriptions.Values);
                m_publishRequests.Clear();
                m_publishQueue.Clear();
                // Publish state is reset on every disconnect, whatever the cleanup policy, because
                // the server no longer has requests to answer.
                m_publishThreadActive = false;

                // remove the subscriptions if they are to be deleted.
                if (cleanupPolicy == SubscriptionCleanupPolicy.Delete)
                {
                    m_subscriptions.Clear();
                }
            }
            foreach (Subscription subscription in subscriptionsToUpdate)
            {
                // Every subscription is reported as deleted, even with a policy that keeps them in
                // m_subscriptions for a later reconnect.
                subscription.UpdateStatus(SubscriptionConnectionStatus.Deleted, StatusCodes.BadSessionClosed);
            }
        }

        /// <summary>
        /// Finalizes an asynchronous disconnect.
        /// </summary>
        /// <param name="result">The result.</param>
        public void EndDisconnect(IAsyncResult result)
        {
            if (TraceClient.IncludeInterfaceCall)
            {
                TraceClient.InterfaceCall("=> Session.EndDisconnect(SessionId={0})",
                     m_sessionId);
            }

                // The cast throws InvalidCastException for a result from another Begin method,
                // before any wait happens.
                _ = (DisconnectAsyncResult)result;

            try
            {
                AsyncResultBase.WaitForComplete(result);
            }
            finally
            {
                if (TraceClient.IncludeInterfaceCall)
                {
                    TraceClient.InterfaceCall("<= Session.EndDisconnect");
                }
            }
        }

        /// <summary>
        /// Called when the async operation that closes the session completes.
        /// </summary>
        /// <param name="result">The result.</param>
        private void OnCloseSessionComplete(IAsyncResult result)
        {
            if (TraceClient.IncludeProgramFlow)
            {
                TraceClient.ProgramFlow(
                    "=> Session.OnCloseSessionComplete(SessionId={0})",
                    m_sessionId);
            }

            Exception exception = null;

            DisconnectAsyncResult asyncResult = (DisconnectAsyncResult)result.AsyncState;

            // EndCloseSession runs before Close so the server's answer is read while the channel
            // is still open.
            try
            {
                // close the session.
                asyncResult.Session.EndCloseSession(result);

                // close the channel.
                asyncResult.Session.Close();

                ChangeSessionState(State.Disconnected);
                RaiseConnectionStatusUpdateEvent(ServerConnectionStatus.Disconnected, StatusCode.Good);
                TraceClient.Info("CONNECTION STATUS CHANGED: Disconnected (CloseSession)");
            }
            catch (Exception e)
            {
                // throw away the exception if another connect cycle is in progress.
                if (asyncResult.ConnectCounter < m_connectCounter)
                {
                    // For a stale cycle the state is not changed, but the finally block below
                    // still clears all session fields and sets State.Disconnected.
                    exception = e;
                    return;
                }

                ChangeSessionState(Session.State.Disconnected);
                var se = e as StatusException;
                RaiseConnectionStatusUpdateEvent(ServerConnectionStatus.Disconnected, se != null ? se.StatusCode : StatusCodes.Bad);
                TraceClient.Info("CONNECTION STATUS CHANGED: Disconnected (CloseSession) " + e.Message);

                exception = e;
            }
            finally
            {
                // dispose of client.
                lock (m_lock)
                {
                    // All session fields are reset under the lock whatever the outcome, so a
                    // failed close never leaves a half-valid session to be reused.
                    if (asyncResult.Session != null)
                    {
                        asyncResult.Session.Dispose();
                        asyncResult.Session = null;
                    }

                    m_session = null;
                    m_authenticationToken = null;
                    m_sessionId = null;
                    m_revisedSessionTimeout = 0;
                    m_serverNonce = null;
                    m_serverCertificate = null;
                    m_serverCertificateChain = null;
                    m_serverEndpoints = null;
                    m_serverSoftwareCertificates = null;
                    m_maxRequestMessageSize = 0;
                    m_state = State.Disconnected;
                }

                // The async result is finished only after cleanup, so EndDisconnect never returns
                // while the old session data is still set.
                if (exception != null)
                {
                    asyncResult.Fault(exception);
                }
                else
                {
                    asyncResult.OperationCompleted();
                }

                if (TraceClient.IncludeProgramFlow)
                {
                    TraceClient.ProgramFlow(
                        "<= Session.OnCloseSessionComplete");
                }
            }
        }

        /// <summary>
        /// Cancels outstanding requests.
        /// </summary>
        /// <param name="requestHandle">The request handle.</param>
        /// <param name="settings">The request settings which can override the default settings.</param>
        /// <returns>The number of cancelled requests.</returns>
        public uint Cancel(uint requestHandle, RequestSettings settings)
        {
            IAsyncResult result = BeginCancel(requestHandle, settings, null, null);
            return EndCancel(result);
        }

        /// <summary>
        /// Begins an asynchronous cancel.
        /// </summary>
        /// <param name="requestHandle">The request handle.</param>
        /// <param name="settings">The request settings which can override the default settings.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="userData">The user data.</param>
        /// <returns></returns>
        public IAsyncResult BeginCancel(uint requestHandle, RequestSettings settings, AsyncCallback callback, object userData)
        {
            if (TraceClient.IncludeInterfaceCall)
            {
                TraceClient.InterfaceCall(
                    "=> Session.BeginCancel(SessionId={0})",
                    m_sessionId);
            }

            try
            {
                // Cancel requires a connected session and throws otherwise, before any request is
                // built.
                CheckSessionState(State.Connected);

                // create the one time header.
                RequestHeader requestHeader = GetRequestHeader(settings);

                // create an async result.
                CancelAsyncResult result = new CancelAsyncResult(
                    callback,
                    userData,
                    (int)requestHeader.TimeoutHint) { Session = m_session, RequestSettings = settings ?? DefaultRequestSettings };

                // The session client is captured in the result, so the reply is checked against
                // the client that sent it.
                result.Session.BeginCancel(
                    requestHeader,
                    requestHandle,
                    OnCancelComplete,
                    result);

                return result;
            }
            finally
            {
                if (TraceClient.IncludeInterfaceCall)
                {
                    TraceClient.InterfaceCall("<= Session.BeginCancel");
                }
            }
        }

        /// <summary>
        /// Finalizes an asynchronous cancel.
        /// </summary>
        /// <param name="result">The result.</param>
        public uint EndCancel(IAsyncResult result)
        {
            if (TraceClient.IncludeInterfaceCall)
            {
                TraceClient.InterfaceCall("=> Session.EndCancel(SessionId={0})",
                    m_sessionId);
            }

            try
            {
                AsyncResultBase.WaitForComplete(result);
                // The cast fails for a result that did not come from BeginCancel.
                return ((CancelAsyncResult)result).CancelCount;
            }
            finally
            {
                if (TraceClient.IncludeInterfaceCall)
                {
                    TraceClient.InterfaceCall("<= Session.EndCancel");
                }
            }
        }

        /// <summary>
        /// Called when the async operation that cancels requests completes.
        /// </summary>
        /// <param name="result">The result.</param>
        private void OnCancelComplete(IAsyncResult result)
        {
            if (TraceClient.IncludeProgramFlow)
            {
                TraceClient.ProgramFlow(
                    "=> Session.OnCancelComplete(SessionId={0})",
                    m_sessionId);
            }

            CancelAsyncResult handshake = (CancelAsyncResult)result.AsyncState;

            try
            {
                uint cancelCount = 0;

                handshake.Session.EndCancel(result, out cancelCount);

                // A reply from a session replaced by reconnect or disconnect is discarded as
                // BadOperationAbandoned, even when the server reported a count.
                if (handshake.Session != m_session)
                {
                    handshake.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // save results.
                handshake.CancelCount = cancelCount;
                handshake.OperationCompleted();
            }
            catch (Exception exception)
            {
                handshake.Fault(exception);
            }
            finally
            {
                if (TraceClient.IncludeProgramFlow)
                {
                    TraceClient.ProgramFlow(
                        "<= Session.OnCancelComplete");
                }
            }
        }

        /// <summary>
        /// Reads the value of the nodes.
        /// </summary>
        /// <param name="nodesToRead">The nodes to read.</param>
        /// <param name="maxAge">The maximum age of the result.</param>
        /// <param name="timestampsToReturn">The timestamps to return.</param>
        /// <param name="settings">The request settings which can override the default settings.</param>
        /// <returns>A list of values.</returns>
        public List<DataValue> Read(
            IList<ReadValueId> nodesToRead,
            uint maxAge,
            TimestampsToReturn timestampsToReturn,
            RequestSettings settings)
        {
            IAsyncResult result = BeginRead(nodesToRead, maxAge, timestampsToReturn, settings, null, null);
            return EndRead(result);
        }

        /// <summary>
        /// Reads the value of the nodes with default values.
        /// </summary>
        /// <param name="nodesToRead">The nodes to read.</param>
        /// <returns>A list of values.</returns>
        public List<DataValue> Read(
            IList<ReadValueId> nodesToRead)
        {
            // A maxAge of 0 asks the server for a fresh value rather than a cached one.
            IAsyncResult result = BeginRead(nodesToRead, 0, DefaultTimestampToReturn, null, null, null);
            return EndRead(result);
        }

        /// <summary>
        /// Begins an asynchronous read.
        /// </summary>
        /// <param name="nodesToRead">The nodes to read.</param>
        /// <param name="maxAge">The maximum age of the result.</param>
        /// <param name="timestampsToReturn">The timestamps to return.</param>
        /// <param name="settings">The request settings which can override the default settings.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="userData">The user data.</param>
        /// <returns></returns>
        public IAsyncResult BeginRead(IList<ReadValueId> nodesToRead, uint maxAge, TimestampsToReturn timestampsToReturn, RequestSettings settings, AsyncCallback callback, object userData)
        {
            if (TraceClient.IncludeInterfaceCall)
            {
                TraceClient.InterfaceCall(
                    "=> Session.BeginRead(Count={0}, SessionId={1})",
                    nodesToRead.Count,
                    SessionId);
            }

            // Data tracing reads NodeId on every entry, so a null element throws here before the
            // session state is checked.
            if (TraceClient.IncludeData)
            {
                TraceBlock block = TraceClient.StartDataBlock();
                TraceClient.Data(block, "Nodes to read {");

                for (int ii = 0; ii < nodesToRead.Count; ii++)
                {
                    ReadValueId nodeToRead = nodesToRead[ii];
                    TraceClient.Data(block, "   Node[{0}]  NodeId = {1}  AtrId = {2}",
                        ii,
                        nodeToRead.NodeId.ToString(),
                        nodeToRead.AttributeId);
                }

                TraceClient.Data(block, "}");
                TraceClient.EndDataBlock(block);
            }

            try
            {
                // The state check comes after tracing, so a null nodesToRead throws
                // NullReferenceException from the trace calls rather than a state error.
                CheckSessionState(State.Connected);

                // create the one time header.
                RequestHeader requestHeader = GetRequestHeader(settings);

                // create an async result.
                ReadAsyncResult result = new ReadAsyncResult(
                    callback,
                    userData,
                    (int)requestHeader.TimeoutHint) {
                        Session = m_session,
                        RequestSettings = settings ?? DefaultRequestSettings,
                        NodesToRead = nodesToRead,
                        MaxAge = maxAge,
                        TimestampsToReturn = timestampsToReturn,
                        CurrentNodesToRead = new ReadValueIdCollection(),
                        Results = new List<DataValue>()
                    };

                // The inner BeginRead fills CurrentNodesToRead and Results on this result; both
                // start empty so results build up across one or more requests.
                BeginRead(result);
                return result;
            }
            finally
            {
                if (TraceClient.IncludeInterfaceCall)
                {
                    TraceClient.InterfaceCall("<= Session.BeginRead");
                }
            }
        }

        /// <summary>
        /// Begins an asynchronous read.
        /// </summary>
        public IAsyncResult BeginRead(IList<ReadValueId> nodesToRead, uint maxAge, TimestampsToReturn timestampsToReturn, AsyncCallback callback, object userData)
        {
            return BeginRead(nodesToRead, maxAge, timestampsToReturn, null, callback, userData);
        }

        /// <summary>
        /// Begins an asynchronous read with default timestamps to return.
        /// </summary>
        public IAsyncResult BeginRead(IList<ReadValueId> nodesToRead, uint maxAge, AsyncCallback callback, object userData)
        {
            return BeginRead(nodesToRead, maxAge, DefaultTimestampToReturn, null, callback, userData);
        }

        /// <summary>
        /// Finalizes an asynchronous read.
        /// </summary>
        /// <param name="result">The result.</param>
        public List<DataValue> EndRead(IAsyncResult result)
        {
            if (TraceClient.IncludeInterfaceCall)
            {
                TraceClient.InterfaceCall(
                    "=> Session.EndRead(SessionId={0})",
                    m_sessionId);
            }

            try
            {
                AsyncResultBase.WaitForComplete(result);
                // Returns the list stored on the result after waiting, so it is filled only once
                // the whole read has completed.
                return ((ReadAsyncResult)result).Results;
            }
            finally
            {
                if (TraceClient.IncludeInterfaceCall)
                {
                    TraceClient.InterfaceCall("<= Session.EndRead");
                }
            }
        }
    }
}
