/*
 * Implements the session's continued query paging, automatic reconnection and watchdog monitoring,
 * all sharing the session's fields under m_lock. A query page starts in BeginQueryNext, completes
 * on OnQueryNextComplete, and the caller collects it with EndQueryNext. When the watchdog's status
 * read cannot be issued and AutomaticReconnect is on, BeginReconnectCycle starts a periodic timer
 * that runs OnReconnectCycle. That callback either reactivates the existing server session or
 * builds a reconnect request for BeginReconnect, which discovers endpoints or creates a new
 * session. m_connectCounter, raised with Interlocked, numbers each attempt so that stale attempts
 * and watchdog timers can be recognised and ignored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

using NormeTra.UaBase;

namespace NormeTra.UaClient
{
    #region Session Class

    /// <summary>
    /// An object that maintains the state of a session over multiple secure channels.
    /// </summary>
    public partial class Session : IDisposable, IMapperContext
    {
        #region Private Methods

        /// <summary>
        /// Starts an asynchronous Query operation to
        /// retrieve the next set of data for a query that has more.
        /// </summary>
        /// <param name="continuationPoint">The continuation point.</param>
        /// <param name="releaseContinuationPoint">if set to <c>true</c> [release continuation point].</param>
        /// <param name="settings">The request settings.</param>
        /// <param name="callback">The callback method.</param>
        /// <param name="userData">The user data.</param>
        /// <returns>The results.</returns>
        public IAsyncResult BeginQueryNext(
            byte[] continuationPoint,
            bool releaseContinuationPoint,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            TraceBase<TraceClientModuleInfo>.InterfaceCall(
                "=> Session.BeginQueryNext(SessionId={0})",
                m_sessionId);

            // The try/finally writes the exit trace even when CheckSessionState throws because the
            // session is not connected.
            try {
                // check connected state.
                CheckSessionState(State.Connected);

                // construct request.
                RequestHeader requestHeader = GetRequestHeader(settings);

                // The result captures the current m_session so that OnQueryNextComplete can tell
                // whether a reconnect replaced the channel while the request was in flight. A null
                // settings argument falls back to DefaultRequestSettings.
                QueryAsyncResult result = new QueryAsyncResult(
                    callback,
                    userData,
                    (int)requestHeader.TimeoutHint) {
                    Session = m_session,
                    RequestSettings =
                        settings == null
                            ? DefaultRequestSettings
                            : settings
                };

                // The QueryAsyncResult is passed as the async state, which is how
                // OnQueryNextComplete recovers it from the channel-level result.
                result.Session.BeginQueryNext(
                    requestHeader,
                    releaseContinuationPoint,
                    continuationPoint,
                    OnQueryNextComplete,
                    result);

                // Returns before the server replies; the caller must hand this object to
                // EndQueryNext to obtain the data sets.
                return result;
            }
            finally {
                TraceBase<TraceClientModuleInfo>.InterfaceCall(
                    "<= Session.BeginQueryNext");
            }
        }

        /// <summary>
        /// Completes the asynchronous execution of a Query service.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <param name="revisedContinuationPoint">The revised continuation point.</param>
        public List<QueryDataSet> EndQueryNext(
            IAsyncResult result,
            out byte[] revisedContinuationPoint)
        {
            TraceBase<TraceClientModuleInfo>.InterfaceCall(
                "=> Session.EndQueryNext(SessionId={0})",
                m_sessionId);

            // Blocks until OnQueryNextComplete has either stored the data or faulted the result.
            try {
                // wait for completion.
                AsyncResultBase.WaitForComplete(result);

                // get the results.
                QueryAsyncResult query = (QueryAsyncResult)result;
                // The caller passes this value to the next BeginQueryNext call to fetch the
                // following page.
                revisedContinuationPoint = query.ContinuationPoint;

                return query.DataSets;
            }
            finally {
                TraceBase<TraceClientModuleInfo>.InterfaceCall(
                    "<= Session.EndQueryNext");
            }
        }

        /// <summary>
        /// Handles a query next complete event.
        /// </summary>
        /// <param name="result">The result.</param>
        private void OnQueryNextComplete(IAsyncResult result)
        {
            TraceBase<TraceClientModuleInfo>.ProgramFlow(
                "=> Session.OnQueryNextComplete(SessionId={0})",
                m_sessionId);

            // check that the session was not reconnected while the query was in progress.
            QueryAsyncResult query = (QueryAsyncResult)result.AsyncState;

            // The finish call goes to the session stored in the result rather than to m_session,
            // because BeginReconnect may have disposed the old channel and set m_session to null
            // or to a new channel meanwhile.
            try {
                QueryDataSetCollection dataSets;
                byte[] allContinuationPoints;
                query.Session.EndQueryNext(
                    result,
                    out dataSets,
                    out allContinuationPoints);

                // Data from a replaced channel is not delivered; its continuation point belongs to
                // the old server session, so the operation is faulted with BadOperationAbandoned
                // instead.
                if (!Object.ReferenceEquals(query.Session, m_session)) {
                    query.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                query.ContinuationPoint = allContinuationPoints;
                query.DataSets = dataSets;
                // Marks the result complete, which releases the wait in EndQueryNext.
                query.OperationCompleted();
            }
            catch (Exception e) {
                // Any error from the channel is stored on the result instead of escaping the
                // callback thread, so EndQueryNext is where the caller meets it.
                query.Fault(e);
            }
            finally {
                TraceBase<TraceClientModuleInfo>.ProgramFlow(
                    "<= Session.OnQueryNextComplete");
            }
        }

        /// <summary>
        /// Starts the reconnect process.
        /// </summary>
        /// <param name="result">The result.</param>
        private void BeginReconnect(ConnectAsyncResult result)
        {
            // Checking IncludeProgramFlow first avoids formatting the trace arguments when flow
            // tracing is off.
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow) {
                TraceBase<TraceClientModuleInfo>.ProgramFlow(
                    "=> Session.BeginReconnect(ConnectCounter={0}, SessionId={1})",
                    result.ConnectCounter,
                    m_sessionId);
            }

            try {
                // Everything that belongs to the previous channel is torn down under the lock
                // before a new attempt starts, so no publish request or pending publish can run
                // against a dead session.
                lock (m_lock) {
                    // protect against incomplete FinishReconnect call.
                    if (m_session != null) {
                        // A channel may still be held if an earlier reconnect stopped before
                        // finishing; it is disposed so that two channels never coexist.
                        m_session.Dispose();
                        m_session = null;
                    }

                    // cancel all publish if present.
                    m_publishRequests.Clear();
                    m_publishQueue.Clear();
                    m_publishThreadActive = false;

                    // OnReconnectCycle reads this field to hold off new attempts while this one is
                    // pending.
                    m_currentReconnectRequest = result;
                }

                // check if the session has been closed since the last call.
                if (m_state == State.Disposed ||
                    m_state == State.Closed ||
                    m_state == State.Disconnecting) {
                    // The state is tested after the old channel has already been released, so a
                    // closed session still gives up its channel.
                    return;
                }

                // initialize the request header.
                RequestHeader requestHeader = GetRequestHeader(result.RequestSettings);

                // check if the server must be discovered first.
                if (result.Endpoint == null ||
                    String.IsNullOrEmpty(result.Endpoint.TransportProfileUri) ||
                    (result is ReconnectAsyncResult &&
                    ((ReconnectAsyncResult)result).ServerCertificateUpdateRequired)) {

                    // Discovery runs first when no endpoint is known, when the endpoint has no
                    // transport profile, or when a reconnect has flagged that the server
                    // certificate must be refreshed.
                    result.Discovery = DiscoveryClient.Create(
                        this.Application,
                        null,
                        GetDiscoveryUrlFromUrl(result.EndpointUrl, result.TransportProfileUri),
                        result.TransportProfileUri,
                        m_threadPool,
                        m_connectionGroup,
                        (int)requestHeader.TimeoutHint);

                    // OnGetEndpointsComplete receives the same result as its state and carries the
                    // reconnect on from there.
                    result.Discovery.BeginGetEndpoints(
                        requestHeader,
                        result.EndpointUrl.ToString(),
                        (PreferredLocales != null) ? new StringCollection(PreferredLocales) : new StringCollection(),
                        new StringCollection(),
                        OnGetEndpointsComplete,
                        result);

                    // Session creation below is skipped on this path, because it needs the
                    // endpoint that discovery returns.
                    return;
                }

                // create a new session.
                result.Session = SessionClient.Create(
                    this.Application,
                    result.Endpoint,
                    GetEndpointConfiguration(result.RequestSettings),
                    m_threadPool,
                    m_connectionGroup,
                    (int)requestHeader.TimeoutHint);
                // A fresh 32-byte client nonce is stored on the result so the create-session
                // completion can work with the same value that was sent.
                result.ClientNonce = SecurityUtils.GetNonce(32);

                ApplicationDescription clientDescription = GetApplicationDescription();
                // A failed product check throws, which lands in the catch below and is handled
                // like any other reconnect error.
                ApplicationLicenseManager.CheckProductUri(clientDescription);

                if (TraceBase<TraceClientModuleInfo>.IncludeData) {
                    TraceBlock block = TraceBase<TraceClientModuleInfo>.StartDataBlock();
                    TraceBase<TraceClientModuleInfo>.Data(block, "Creating new Session {");
                    TraceEndpoint(block, result.Endpoint, "Endpoint");
                    TraceBase<TraceClientModuleInfo>.Data(block, "}");
                    TraceBase<TraceClientModuleInfo>.EndDataBlock(block);
                }

                // The session's endpoint is updated before the request goes out, so a later
                // GetEndpointForReconnect clones this endpoint even if creation fails.
                this.EndpointDescription = result.Endpoint;

                // A SessionTimeout of 0 is sent as 300000 ms, which is five minutes; the maximum
                // message size comes from the new channel's endpoint configuration.
                result.Session.BeginCreateSession(
                    requestHeader,
                    clientDescription,
                    result.Endpoint.Server.ApplicationUri,
                    result.Endpoint.EndpointUrl,
                    SessionName,
                    result.ClientNonce,
                    Application.ApplicationCertificate != null ? Application.ApplicationCertificate.GetRawData(false) : null,
                    (double)(SessionTimeout != 0 ? SessionTimeout : 300000),
                    (uint)result.Session.EndpointConfiguration.MaxMessageSize,
                    OnCreateSessionComplete,
                    result);
            }
            catch (Exception e) {
                // Only this attempt's own entry is cleared, so a newer attempt that has since
                // replaced it is left registered.
                lock (m_lock) {
                    // clear current request.
                    if (m_currentReconnectRequest == result) {
                        m_currentReconnectRequest = null;
                    }
                }

                // An attempt whose counter is below the current m_connectCounter has been
                // superseded; it is faulted without the retry decision so that it cannot start
                // another reconnect.
                if (result.ConnectCounter < m_connectCounter) {
                    result.Fault(e);
                    return;
                }

                TraceBase<TraceClientModuleInfo>.Error(e, "Error during BeginReconnect.");

                // ReconnectRequired decides whether the error leads to another attempt; only when
                // it declines is the caller's result faulted.
                if (!ReconnectRequired(e, result)) {
                    result.Fault(e);
                }
            }
            finally {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow) {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow(
                        "<= Session.BeginReconnect");
                }
            }
        }

        /// <summary>
        /// Handles a reconnect complete event.
        /// </summary>
        /// <param name="result">The result.</param>
        private void OnReconnectComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow) {
                TraceBase<TraceClientModuleInfo>.ProgramFlow(
                    "=> Session.OnReconnectComplete(SessionId={0})",
                    m_sessionId);
            }

            try {
                // The callback is always handed a ConnectAsyncResult, so the cast is expected to
                // succeed; if it fails, the outer catch only logs the error.
                ConnectAsyncResult connect = (ConnectAsyncResult)result;
                TraceBase<TraceClientModuleInfo>.Info(
                    "Reconnect completed for ({0}) ConnectCounter={1}",
                    connect.EndpointUrl,
                    connect.ConnectCounter);

                try {
                    // A TimeoutException is swallowed here, so execution still reaches the state
                    // check below, which does nothing unless the session is Connected.
                    AsyncResultBase.WaitForComplete(result);
                }
                catch (TimeoutException) {
                    // trace already written. 
                }
                catch (Exception e) {
                    // Any other failure marks the session Disconnected and reports the status code
                    // from a StatusException, or BadCommunicationError for other exception types.
                    TraceBase<TraceClientModuleInfo>.Error(e, "Error during EndConnect during Reconnect.");

                    // set session state.
                    ChangeSessionState(State.Disconnected);

                    // raise event.
                    StatusException se = e as StatusException;
                    RaiseConnectionStatusUpdateEvent(
                        ServerConnectionStatus.Disconnected,
                        se != null ? se.StatusCode : StatusCodes.BadCommunicationError);
                    TraceBase<TraceClientModuleInfo>.Info("CONNECTION STATUS CHANGED: Disconnected");
                    // rethrow to notify outer catch.
                    throw;
                }

                // Success is judged by the session state that the completion chain set, not by the
                // absence of an exception.
                if (m_state == State.Connected) {
                    // clear current request.
                    lock (m_lock) {
                        // This clears the pending marker so that the next reconnect cycle is no
                        // longer held back.
                        if (m_currentReconnectRequest != null) {
                            m_currentReconnectRequest = null;
                        }
                    }

                    // raise event.
                    RaiseConnectionStatusUpdateEvent(
                        ServerConnectionStatus.SessionAutomaticallyRecreated,
                        StatusCodes.Good);
                    TraceBase<TraceClientModuleInfo>.Info("CONNECTION STATUS CHANGED: SessionAutomaticallyRecreated (ReconnectComplete)");
                    // Subscriptions are transferred only when some were carried on the attempt.
                    // For a plain ConnectAsyncResult the "as" cast yields null, so the transfer
                    // gets no reconnect context.
                    if (connect.Subscriptions != null && connect.Subscriptions.Count > 0) {
                        BeginInternalTransferSubscriptions(
                            connect.RequestSettings,
                            connect.Subscriptions,
                            // for specific case: ChangeSecureChannel, send transfer, notify session activate subscription.
                            connect as ReconnectAsyncResult);
                    }
                }
            }
            catch (Exception error) {
                // Errors, including the one rethrown above, are only logged here, because this
                // runs as a callback with no caller to receive them.
                TraceBase<TraceClientModuleInfo>.Error("{0} during Reconnect. '{1}'.", error.GetType(), error.Message);
            }
            finally {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow) {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow(
                        "<= Session.OnReconnectComplete");
                }
            }
        }

        /// <summary>
        /// Starts the reconnect cycle.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <param name="immediate">if set to <c>true</c> [immediate].</param>
        private void BeginReconnectCycle(IAsyncResult result, bool immediate)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow) {
                TraceBase<TraceClientModuleInfo>.ProgramFlow(
                    "=> Session.BeginReconnectCycle(SessionId={0})",
                    m_sessionId);
            }

            try {
                lock (m_lock) {
                    // An existing authentication token means the server-side session may still be
                    // alive, so the state becomes Reactivating; without one, a new session is
                    // needed and the state becomes Reconnecting.
                    if (!NodeId.IsNull(m_authenticationToken)) {
                        ChangeSessionState(State.Reactivating);
                    }
                    else {
                        ChangeSessionState(State.Reconnecting);
                    }

                    // check if a reconnect is already in progress.
                    if (m_onReconnectCycleInProgress) {
                        return;
                    }

                    // start the reconnect timer.
                    if (m_reconnectTimer != null) {
                        // The old timer is disposed first, so exactly one periodic reconnect timer
                        // exists.
                        m_reconnectTimer.Dispose();
                        m_reconnectTimer = null;
                    }

                    // Delays under 10 s are raised to 10 s. For example, a ReconnectDelay of 5000
                    // becomes 10000, while 15000 stays as it is.
                    int reconnectDelay = (int)ReconnectDelay;

                    if (reconnectDelay < 10000) {
                        reconnectDelay = 10000;
                    }

                    // The watchdog bookkeeping is reset so a new connection does not inherit
                    // failed reads or a pending-read flag.
                    m_watchdogsFailedCount = 0;
                    m_watchdogReadPending = false;

                    // The timer passes the same result object on every tick; it fires at once when
                    // immediate is set, otherwise after one delay, and then repeats every delay
                    // until it is disposed.
                    m_reconnectTimer = new Timer(
                        OnReconnectCycle,
                        result,
                        immediate ? 0 : reconnectDelay,
                        reconnectDelay);

                    TraceBase<TraceClientModuleInfo>.Info("SESSION ({0}) Reconnecting in {1}s",
                        SessionName,
                        (immediate ? 0 : reconnectDelay));
                }
            }
            finally {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow) {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow(
                        "<= Session.BeginReconnectCycle");
                }
            }
        }

        /// <summary>
        /// Gets the endpoint to use during a reconnect.
        /// </summary>
        /// <param name="endpointUrl">The endpoint URL.</param>
        /// <returns></returns>
        private EndpointDescription GetEndpointForReconnect(Uri endpointUrl)
        {
            // check if the known server can be rediscovered.
            EndpointDescription endpoint = null;

            if (EndpointDescription != null) {
                // A clone is edited so that the session's stored EndpointDescription does not
                // change until BeginReconnect assigns the chosen endpoint.
                endpoint = (EndpointDescription)EndpointDescription.Clone();
            }
            else {
                endpoint = new EndpointDescription();
            }

            // use the original server url if endpoint url is not explicitly provided
            if (endpointUrl != null) {
                // When no URL is given, the URL of the cloned endpoint is kept.
                endpoint.EndpointUrl = endpointUrl.ToString();
            }

            // check if appropriate alternative urls exist in the list of endpoint urls
            if (AlternativeEndpointUrls != null && AlternativeEndpointUrls.Count > 0) {
                // search for primary endpoint url in the list of alternative server urls
                bool pointChanged = false;
                string serverUrl = null;

                // The loop picks the valid alternative that follows the current URL, wrapping to
                // the first. With alternatives A, B, C and current B, the result is C. With
                // current C, the loop ends without a break and returns A. If the current URL is
                // not listed, it returns A.
                foreach (string alternativeServerUrl in AlternativeEndpointUrls) {
                    if (!Uri.IsWellFormedUriString(alternativeServerUrl, UriKind.Absolute)) {
                        TraceBase<TraceClientModuleInfo>.Warning("Ignoring invalid AlternativeEndpointUrl={0}", alternativeServerUrl);
                        continue;
                    }

                    Uri alternativeUrl = new Uri(alternativeServerUrl);
                    // The scheme filter applies only when a URL was passed in; a call with null
                    // accepts alternatives of any scheme.
                    if (endpointUrl != null && alternativeUrl.Scheme != endpointUrl.Scheme) {
                        TraceBase<TraceClientModuleInfo>.Warning("Ignoring AlternativeEndpointUrl={0} due to scheme mismatch.", alternativeServerUrl);
                        continue;
                    }

                    //take alternative server url only if it is valid
                    if (serverUrl == null) {
                        serverUrl = alternativeServerUrl;
                    }

                    //prepare for next
                    if (pointChanged) {
                        serverUrl = alternativeServerUrl;
                        break;
                    }

                    //found original endpoint in the list of alternative ones
                    if (String.Compare(alternativeServerUrl, endpoint.EndpointUrl, StringComparison.OrdinalIgnoreCase) == 0) {
                        pointChanged = true;
                    }
                }

                // alternative endpoints founds
                if (serverUrl != null) {
                    endpoint.EndpointUrl = serverUrl;
                }
            }
            return endpoint;
        }

        /// <summary>
        /// Carries out the activities for each cycle of reconnection attempts.
        /// </summary>
        /// <param name="data">The data.</param>
        private void OnReconnectCycle(Object data)
        {
            // Timer callbacks can overlap when an attempt takes longer than the period; this flag
            // lets only one cycle run at a time.
            lock (m_lock) {
                if (m_onReconnectCycleInProgress) {
                    return;
                }

                // A null timer means the reconnect cycle has been stopped, so a tick already in
                // flight does nothing.
                if (m_reconnectTimer == null) {
                    if (TraceBase<TraceClientModuleInfo>.IncludeInfo) {
                        TraceBase<TraceClientModuleInfo>.Info("ReconnectTimer disposed");
                    }
                    return;
                }

                m_onReconnectCycleInProgress = true;
            }

            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow) {
                TraceBase<TraceClientModuleInfo>.ProgramFlow(
                    "=> Session.OnReconnectCycle(SessionId={0})",
                    m_sessionId);
            }

            try {
                AsyncResultBase result = null;
                bool reactive = false;

                // The early returns inside this block still pass through the finally, which clears
                // m_onReconnectCycleInProgress.
                lock (m_lock) {
                    // check if the session has been closed since the last call.
                    if (m_state == State.Disposed ||
                        m_state == State.Closed ||
                        m_state == State.Disconnecting) {

                        return;
                    }

                    if (m_state == State.Disposed) {
                        return;
                    }

                    // check if a previous connect operation is still pending.
                    if (m_currentReconnectRequest != null &&
                        data != null &&
                        !Object.ReferenceEquals(m_currentReconnectRequest, data)) {

                        if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow) {
                            TraceBase<TraceClientModuleInfo>.ProgramFlow(
                                "Waiting for a previous Reconnect/Reactivate to complete.");
                        }

                        return;
                    }

                    // check for reactivate.
                    if (!NodeId.IsNull(m_authenticationToken)) {
                        RequestHeader requestHeader = GetRequestHeader(null);
                        requestHeader.AuthenticationToken = m_authenticationToken;

                        // create new async result to ensure only one activate attempt can be active at a time.
                        result = new ReactivateAsyncResult(
                            OnReactivateComplete,
                            null,
                            (int)requestHeader.TimeoutHint) {
                            Endpoint = EndpointDescription,
                            SessionId = m_sessionId,
                            AuthenticationToken = m_authenticationToken,
                            ServerNonce = m_serverNonce,
                            ServerCertificate = m_serverCertificate,
                            ServerCertificateChain = m_serverCertificateChain,
                            ConnectCounter = Interlocked.Increment(ref m_connectCounter),

                            RequestSettings = new RequestSettings() {
                                DiagnosticsMasks = DefaultRequestSettings.DiagnosticsMasks,
                                MaxOperationsPerRequest = DefaultRequestSettings.MaxOperationsPerRequest,
                                OperationTimeout = (int)ReconnectTimeout
                            }
                        };

                        reactive = true;
                    }
                    else {
                        // The data is the timer's state: the caller's earlier ConnectAsyncResult,
                        // or null when the watchdog started the cycle.
                        ConnectAsyncResult connect = data as ConnectAsyncResult;

                        // check if the last connect operation was successful.
                        if (connect != null) {

                            // need to create new server object due to different certificate
                            if (connect.IsCompleted) {
                                EndpointDescription endpointNew = GetEndpointForReconnect(connect.EndpointUrl);

                                data = new ReconnectAsyncResult(
                                    OnReconnectComplete,
                                    null,
                                    connect.RequestSettings.OperationTimeout) {
                                    Endpoint = endpointNew,
                                    UseSecurity = connect.UseSecurity,
                                    RetryInitialConnect = connect.RetryInitialConnect,
                                    RequestSettings = connect.RequestSettings,
                                    ServerCertificate = m_serverCertificate,
                                    ServerCertificateChain = m_serverCertificateChain,
                                    Subscriptions = connect.Subscriptions,
                                    // existing NamespaceTable required for comparison during TransferSubscriptions
                                    NamespaceUris = m_currentNamespaceTable
                                };

                                // A certificate included in the chosen endpoint replaces the
                                // certificate and chain saved from the previous connection.
                                if (endpointNew.ServerCertificate != null) {
                                    ((ReconnectAsyncResult)data).ServerCertificate = SecurityUtils.LoadCertificate(
                                        endpointNew.ServerCertificate, false);
                                    ((ReconnectAsyncResult)data).ServerCertificateChain = SecurityUtils.LoadCertificateChain(endpointNew.ServerCertificate);
                                }

                                ((ReconnectAsyncResult)data).RequestSettings = new RequestSettings() {
                                    DiagnosticsMasks = DefaultRequestSettings.DiagnosticsMasks,
                                    MaxOperationsPerRequest = DefaultRequestSettings.MaxOperationsPerRequest,
                                    OperationTimeout = (int)ReconnectTimeout
                                };

                                // A pending request to refresh the server certificate is carried
                                // forward, so BeginReconnect still takes the discovery path.
                                var reconnect = connect as ReconnectAsyncResult;
                                if (reconnect != null) {
                                    ((ReconnectAsyncResult)data).ServerCertificateUpdateRequired = reconnect.ServerCertificateUpdateRequired;
                                }

                                connect = (ReconnectAsyncResult)data;
                            }
                            // continue where the previous connect op started.
                            // try replacing original url with alternative endpoint url
                            else {
                                // An attempt that has not completed is reused and only its
                                // endpoint is rotated to the next alternative URL.
                                connect.Endpoint = GetEndpointForReconnect(connect.EndpointUrl);
                            }
                        }
                        // create a new connect operation.
                        else {
                            RequestHeader requestHeader = GetRequestHeader(DefaultRequestSettings);
                            EndpointDescription endpoint = GetEndpointForReconnect(null);

                            // Here the timer state is not a ConnectAsyncResult. The
                            // certificate-update flag is copied only when that state is a
                            // ReactivateAsyncResult; otherwise it is false.
                            data = new ReconnectAsyncResult(
                                OnReconnectComplete,
                                null,
                                (int)requestHeader.TimeoutHint) {
                                Endpoint = endpoint,
                                RequestSettings = DefaultRequestSettings,
                                ServerCertificate = m_serverCertificate,
                                ServerCertificateChain = m_serverCertificateChain,
                                NamespaceUris = m_currentNamespaceTable,
                                ServerCertificateUpdateRequired = ((data as ReactivateAsyncResult) != null) ?
                                                                  ((ReactivateAsyncResult)data).ServerCertificateUpdateReqired :
                                                                  false
                            };

                            connect = (ReconnectAsyncResult)data;

                            if (endpoint != null && endpoint.ServerCertificate != null) {
                                ((ReconnectAsyncResult)data).ServerCertificate = SecurityUtils.LoadCertificate(endpoint.ServerCertificate, false);
                                ((ReconnectAsyncResult)data).ServerCertificateChain = SecurityUtils.LoadCertificateChain(endpoint.ServerCertificate);
                            }

                            // The subscriptions are copied as a snapshot under the lock.
                            // Re-entering m_lock on the same thread is allowed by Monitor.
                            lock (m_lock) {
                                ((ReconnectAsyncResult)data).Subscriptions = new List<Subscription>(m_subscriptions.Values);
                            }

                            ((ReconnectAsyncResult)data).RequestSettings = new RequestSettings() {
                                DiagnosticsMasks = DefaultRequestSettings.DiagnosticsMasks,
                                MaxOperationsPerRequest = DefaultRequestSettings.MaxOperationsPerRequest,
                                OperationTimeout = (int)ReconnectTimeout
                            };
                        }

                        // Each attempt gets a new number; BeginReconnect's error handling compares
                        // against it to detect superseded attempts.
                        connect.ConnectCounter = Interlocked.Increment(ref m_connectCounter);

                        if (connect.Endpoint != null) {
                            // The URL is derived from the chosen endpoint; a malformed string
                            // makes Uri throw, and the outer catch only logs it.
                            connect.EndpointUrl = new Uri(connect.Endpoint.EndpointUrl);

                            // An endpoint without a security policy is dropped, which sends
                            // BeginReconnect into endpoint discovery.
                            if (connect.Endpoint.SecurityPolicyUri == null) {
                                connect.Endpoint = null;
                            }
                        }

                        result = connect;
                    }
                }

                // start async operation.
                if (reactive) {
                    TraceBase<TraceClientModuleInfo>.Info("REACTIVATE Starting: {0}",
                        ((ReactivateAsyncResult)result).Endpoint.EndpointUrl);

                    BeginReactivate((ReactivateAsyncResult)result);
                }
                else {
                    TraceBase<TraceClientModuleInfo>.Info("RECONNECT Starting: {0}",
                        ((ConnectAsyncResult)result).EndpointUrl);

                    BeginReconnect((ConnectAsyncResult)result);
                }
            }
            catch (Exception e) {
                TraceBase<TraceClientModuleInfo>.Error(e, "Unexpected error during reconnect cycle.");
            }
            finally {
                // The flag is cleared on every exit path, letting the next timer tick start a new
                // cycle.
                m_onReconnectCycleInProgress = false;

                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow) {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnReconnectCycle");
                }
            }
        }

        /// <summary>
        /// Called when the watchdog cycle is executed.
        /// </summary>
        /// <param name="data">The data.</param>
        private void OnWatchdogCycle(Object data)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow) {
                TraceBase<TraceClientModuleInfo>.ProgramFlow(
                    "=> Session.OnWatchdogCycle(SessionId={0})",
                    m_sessionId);
            }

            try {
                // need to disconnect outside the lock and after error has been reported.
                bool forceDisconnect = false;
                bool readPending = false;
                int watchdogsFailedCount = 0;
                State state = State.Disconnected;

                lock (m_lock) {
                    // check if the watchdog has been started several times.
                    // other checks do not work because the session may not be connected
                    // when it is started and may not be found as a connecing state compared 
                    // to the currently active state later.
                    if (!m_connectCounter.Equals(data)) {
                        return;
                    }

                    // check if the watchdog has been closed.
                    if (m_watchdogTimer == null) {
                        if (TraceBase<TraceClientModuleInfo>.IncludeInfo) {
                            TraceBase<TraceClientModuleInfo>.Info("WatchdogTimer disposed.");
                        }
                        return;
                    }
                    // The shared fields are copied under the lock so the decisions below work on
                    // one consistent snapshot.
                    readPending = m_watchdogReadPending;
                    watchdogsFailedCount = m_watchdogsFailedCount;
                    state = m_state;
                }

                // check state.
                if (state == State.Closed) {
                    return;
                }

                // Only a connected session is probed; in any other state the cycle does nothing.
                if (state == State.Connected) {
                    // check if there was no response from the last watchdog read.
                    if (readPending) {
                        if (TraceBase<TraceClientModuleInfo>.IncludeInfo) {
                            TraceBase<TraceClientModuleInfo>.Info("WatchdogRead pending.");
                        }
                    }
                    else {
                        // read server state.
                        ReadValueIdCollection itemsToRead = new ReadValueIdCollection();

                        // One request reads the server's current time, state, seconds until
                        // shutdown and shutdown reason.
                        itemsToRead.Add(
                            new ReadValueId() {
                                NodeId = VariableIds.Server_ServerStatus_CurrentTime,
                                AttributeId = Attributes.Value
                            });

                        itemsToRead.Add(new ReadValueId() {
                            NodeId = VariableIds.Server_ServerStatus_State,
                            AttributeId = Attributes.Value
                        });

                        itemsToRead.Add(new ReadValueId() {
                            NodeId = VariableIds.Server_ServerStatus_SecondsTillShutdown,
                            AttributeId = Attributes.Value
                        });

                        itemsToRead.Add(new ReadValueId() {
                            NodeId = VariableIds.Server_ServerStatus_ShutdownReason,
                            AttributeId = Attributes.Value
                        });

                        // execute begin. errors reported in OnWatchdogReadComplete().
                        try {
                            // The read uses WatchdogTimeout as its timeout and asks for no
                            // diagnostics.
                            var requestSettings = new RequestSettings();
                            requestSettings.OperationTimeout = (int)WatchdogTimeout;
                            requestSettings.DiagnosticsMasks = DiagnosticsMasks.None;

                            // The pending flag is set before the read is issued, so a tick that
                            // fires while the read is in flight sees it.
                            lock (m_lock) {
                                m_watchdogReadPending = true;
                            }

                            // The current m_session is passed as the async state for
                            // OnWatchdogReadComplete, which reports any errors from the read.
                            BeginRead(
                                itemsToRead,
                                0,
                                TimestampsToReturn.Neither,
                                requestSettings,
                                OnWatchdogReadComplete,
                                m_session);
                        }
                        catch (ApplicationLicenseException ale) {
                            // A license failure disconnects without reconnecting, since a new
                            // session would fail the same check.
                            RaiseConnectionStatusUpdateEvent(
                                ServerConnectionStatus.LicenseExpired,
                                new StatusCode(StatusCodes.BadSessionClosed, ale.Message));
                            TraceBase<TraceClientModuleInfo>.Info("CONNECTION STATUS CHANGED: LicenseExpired (OnWatchdogCycle)");
                            ChangeSessionState(State.Disconnected);
                            return; // do not reconnect as license is invalid
                        }
                        catch (Exception e) {
                            // With automatic reconnect, only a flag is set here; the cycle is
                            // started at the end of the method, after the status event has been
                            // raised.
                            if (this.AutomaticReconnect == true) {
                                RaiseConnectionStatusUpdateEvent(
                                ServerConnectionStatus.ConnectionErrorClientReconnect,
                                    new StatusCode(e));
                                TraceBase<TraceClientModuleInfo>.Info("CONNECTION STATUS CHANGED: ConnectionErrorClientReconnect (OnWatchdogCycle) " + e.Message);
                                forceDisconnect = true;
                            }
                            else {
                                RaiseConnectionStatusUpdateEvent(
                                    ServerConnectionStatus.Disconnected,
                                    new StatusCode(StatusCodes.BadSessionClosed, e.Message));
                                TraceBase<TraceClientModuleInfo>.Info("CONNECTION STATUS CHANGED: Disconnected (OnWatchdogCycle), WatchdogRead failed");
                                ChangeSessionState(State.Disconnected);
                                // Without automatic reconnect, the session goes to Disconnected
                                // and its subscriptions are cleaned up with the Delete policy.
                                ChangeSubscriptionStatusAfterDisconnect(SubscriptionCleanupPolicy.Delete);
                            }
                        }
                    }
                }

                // reconnect if required.
                if (forceDisconnect == true && m_state != State.Closed) {
                    // The live state is checked again instead of the snapshot, since a close may
                    // have happened meanwhile. A null result with immediate set makes
                    // OnReconnectCycle build a new attempt on its first tick.
                    BeginReconnectCycle(null, true);
                }
            }
            catch (Exception e) {
                TraceBase<TraceClientModuleInfo>.Error(e, "Unexpected error during watchdog cycle.");
            }
            finally {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow) {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow(
                        "<= Session.OnWatchdogCycle");
                }
            }
        }
        #endregion
    }
    #endregion
}
