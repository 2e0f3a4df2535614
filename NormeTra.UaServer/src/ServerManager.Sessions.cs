/*
 * Implements the session and browse services of the server: creating sessions after server URI,
 * certificate and nonce checks and signing the client's certificate and nonce, activating them,
 * closing them on request or expiry, and browsing nodes. CreateSession and CloseSession return a
 * ResponseHeader directly, while activation and browse run as Begin/End pairs that fill an async
 * request data object and hand the finished response to OnAsyncRequestComplete. SessionOpened,
 * SessionActivated and SessionClosed pass each lifecycle step on to RootNodeManager and
 * SubscriptionManager, and every close, requested or expired, is queued to OnCloseSession on the
 * thread pool. The shared counters in m_diagnostics are changed only under a lock on that object.
 * Browse results are written under a lock on the per-request data object, because node managers
 * report results through a callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using NormeTra.UaBase;
using NormeTra.UaSchema;
using EndpointConfiguration = NormeTra.UaSchema.EndpointConfiguration;
using NormeTra.UaServer.Model;
using TraceObject = NormeTra.UaBase.TraceBase<NormeTra.UaServer.TraceServerModuleInfo>;

namespace NormeTra.UaServer
{
    /// <summary>
    /// Manages the sessions controlled by the server.
    /// </summary>
    /// <exclude/>
    public partial class ServerManager : SessionServerBase, IServerMethods, IServerConfigurationMethods, ITraceObjectMethods
    {
        #region Server Method Implementations

        #region Create Session

        /// <summary>
        /// Creates a new session.
        /// </summary>
        /// <param name="channelContext">The secure channel used for requested.</param>
        /// <param name="requestHeader">The request header to use.</param>
        /// <param name="clientDescription">The client description.</param>
        /// <param name="serverUri">The server URI.</param>
        /// <param name="endpointUrl">The endpoint URL.</param>
        /// <param name="sessionName">The session name.</param>
        /// <param name="clientNonce">The client nonce.</param>
        /// <param name="clientCertificate">The client certificate.</param>
        /// <param name="requestedSessionTimeout">The requested timeout.</param>
        /// <param name="maxResponseMessageSize">The maximum size of the response message.</param>
        /// <param name="sessionId">The new session identifier.</param>
        /// <param name="authenticationToken">The authentication token.</param>
        /// <param name="revisedSessionTimeout">The actual session timeout.</param>
        /// <param name="serverNonce">The server nonce.</param>
        /// <param name="serverCertificate">The server certificate.</param>
        /// <param name="serverEndpoints">The server endpoints.</param>
        /// <param name="serverSoftwareCertificates">The server software certificates. Not supported.</param>
        /// <param name="serverSignature">The server signature.</param>
        /// <param name="maxRequestMessageSize">The maximum size of the request message.</param>
        public override ResponseHeader CreateSession(
            SecureChannelContext channelContext,
            RequestHeader requestHeader,
            ApplicationDescription clientDescription,
            string serverUri,
            string endpointUrl,
            string sessionName,
            byte[] clientNonce,
            byte[] clientCertificate,
            double requestedSessionTimeout,
            uint maxResponseMessageSize,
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
            // Guarded so the argument formatting, including the application name lookup, is
            // skipped when interface-call tracing is off.
            if (TraceObject.IncludeInterfaceCall)
            {
                TraceObject.InterfaceCall("=> ServerManager.CreateSession");
                TraceObject.InterfaceCall("ClientDescription={0}", (clientDescription != null)?clientDescription.ApplicationName:null);
                TraceObject.InterfaceCall("SessionName={0}", sessionName);
            }

            // Every out parameter is assigned before any check, as C# requires, so the error path
            // through the catch block still returns nulls and zeros; maxRequestMessageSize is the
            // message context limit whatever the outcome.
            sessionId = NodeId.Null;
            authenticationToken = null;
            revisedSessionTimeout = 0;
            serverNonce = null;
            serverCertificate = null;
            serverEndpoints = null;
            serverSoftwareCertificates = null;
            serverSignature = null;
            maxRequestMessageSize = (uint)MessageContext.MaxMessageSize;

            // create a server OPC UA context.
            var context = CreateRequestContext(requestHeader, null, ServiceType.CreateSession, channelContext);

            // endpointUri stays null when endpointUrl is null, relative or malformed, so a bad URL
            // cannot throw here, and GetEndpointDescriptions later receives that null.
            Uri endpointUri = null;

            if (Uri.IsWellFormedUriString(endpointUrl, UriKind.Absolute))
            {
                endpointUri = new Uri(endpointUrl);
            }

            try
            {
                // check if the server uri.
                if (!string.IsNullOrEmpty(serverUri))
                {
                    // A null or empty serverUri skips the check. Any other value must equal the
                    // application URI exactly, or the request fails with BadServerUriInvalid.
                    if (serverUri != Application.ApplicationUri)
                    {
                        throw new StatusException(StatusCodes.BadServerUriInvalid);
                    }
                }

                // process the client certificate.
                // certificate check of the client and the compare with secure channel.
                EndpointConfiguration endpointConfiguration = null;

                // The channel's endpoint description may carry an EndpointConfiguration in
                // UserData. When it does, that configuration's certificate and certificate
                // validator replace the application-wide ones below.
                if (context.ChannelContext.EndpointDescription != null)
                {
                    endpointConfiguration = context.ChannelContext.EndpointDescription.UserData as EndpointConfiguration;
                }

                ICertificate serverCertificateObject = Application.ApplicationCertificate;

                if (endpointConfiguration != null)
                {
                    serverCertificateObject = endpointConfiguration.Certificate;
                }

                ICertificate clientCertificateObject = null;

                // An absent or zero-length client certificate leaves clientCertificateObject null,
                // and that null also means no server signature is produced later.
                if (clientCertificate != null && clientCertificate.Length > 0)
                {
                    clientCertificateObject = SecurityUtils.LoadCertificate(clientCertificate, true);

                    // Under security policy None the certificate is only loaded. It is neither
                    // compared with the channel nor validated.
                    if (context.SecurityPolicyUri != SecurityPolicies.None)
                    {
                        // The certificate in the request must match, byte for byte, the
                        // certificate used to open the secure channel; otherwise the request fails
                        // with BadCertificateUseNotAllowed.
                        if (!TypeUtils.IsEqual(context.ChannelContext.ClientCertificate.GetRawData(false), clientCertificateObject.GetRawData(false)))
                        {
                            throw new StatusException(StatusCodes.BadCertificateUseNotAllowed);
                        }

                        ICertificateValidator certificateValidator = Application.CertificateValidator;

                        if (endpointConfiguration != null)
                        {
                            certificateValidator = endpointConfiguration.CertificateValidator;
                        }

                        try
                        {
                            // The client's application URI, or an empty string when the
                            // description or its URI is null, is passed to the validator together
                            // with the certificate.
                            certificateValidator.Validate(
                                clientCertificateObject,
                                (clientDescription != null) ? clientDescription.ApplicationUri ?? "" : "",
                                null);
                        }
                        catch (StatusException e)
                        {
                            // Untrusted and policy-rejected certificates reach the client only as
                            // the generic BadSecurityChecksFailed. Every other StatusException is
                            // rethrown with its original code.
                            switch (e.StatusCode.Code)
                            {
                                case StatusCodes.BadCertificateUntrusted:
                                case StatusCodes.BadSecurityPolicyRejected:
                                {
                                    throw new StatusException(StatusCodes.BadSecurityChecksFailed);
                                }
                                default:
                                {
                                    throw;
                                }
                            }
                        }
                    }
                }

                // A null nonce skips the length check, and DisableNonceLengthCheck turns it off.
                // For example, with MinNonceLength 32 a 16-byte nonce fails with BadNonceInvalid,
                // while a 32-byte nonce passes.
                if (clientNonce != null && !m_sessionLimits.DisableNonceLengthCheck)
                {
                    if (clientNonce.Length < m_sessionLimits.MinNonceLength)
                    {
                        throw new StatusException(StatusCodes.BadNonceInvalid);
                    }
                }

                // create the session.
                var session = SessionManager.CreateSession(
                    context,
                    serverCertificateObject,
                    sessionName,
                    clientNonce,
                    clientDescription,
                    endpointUrl,
                    clientCertificateObject,
                    requestedSessionTimeout,
                    maxResponseMessageSize,
                    out sessionId,
                    out authenticationToken,
                    out serverNonce,
                    out revisedSessionTimeout);

                // lock must be taken to ensure the response always matches the request that triggered the SessionCreated event.
                lock (m_lock)
                {
                    // serverCertificate stays null only when there is no certificate object. When
                    // the channel has an endpoint description, its ServerCertificate bytes take
                    // precedence over the certificate object's raw data.
                    if (serverCertificateObject != null)
                    {
                        if (context.ChannelContext.EndpointDescription != null)
                        {
                            serverCertificate = context.ChannelContext.EndpointDescription.ServerCertificate;
                        }
                        else
                        {
                            serverCertificate = serverCertificateObject.GetRawData(false);
                        }
                    }

                    // Endpoint descriptions are filtered by the parsed request URL, or by null
                    // when the URL could not be parsed.
                    serverEndpoints = GetEndpointDescriptions(endpointUri, null);

                    // no certificate chains supported yet.
                    serverSoftwareCertificates = new SignedSoftwareCertificateCollection();

                    serverSignature = null;

                    // construct the signature.
                    if (Application.ApplicationCertificate != null && clientCertificateObject != null && clientNonce != null)
                    {
                        // Reached only when the application certificate, a client certificate and
                        // a client nonce all exist; otherwise serverSignature stays null.
                        byte[] dataToSign;

                        // By default the signed data is the loaded certificate's raw bytes
                        // followed by the client nonce. Setting
                        // DisableUseLeafCertificateOnlyForSignature signs the client certificate
                        // bytes exactly as the request sent them.
                        if (!m_settings.DisableUseLeafCertificateOnlyForSignature)
                        {
                            dataToSign = SecurityUtils.Concat(
                            clientCertificateObject.GetRawData(false),
                            clientNonce);
                        }
                        else
                        {
                            // use the client certificate chain for legacy clients.
                            dataToSign = SecurityUtils.Concat(
                            clientCertificate,
                            clientNonce);
                        }

                        // Signs with serverCertificateObject, which is the endpoint
                        // configuration's certificate when one exists, using the channel's
                        // security policy.
                        serverSignature = SecurityUtils.Sign(
                            SecurityProvider,
                            context.SecurityPolicyUri,
                            serverCertificateObject,
                            dataToSign);
                    }
                }

                // Runs after the lock is released. SessionOpened logs failures instead of throwing
                // them, so an error in a notification does not reject a session that was already
                // created.
                SessionOpened(session);

                // Set only after SessionOpened has notified the managers and assigned the scope
                // id.
                session.SetDisgnosticNodesPermissions();

                // complete operation.
                return OnRequestComplete(context);
            }
            catch (Exception e)
            {
                // Any failure counts as a rejected session, and errors that IsSecurityError
                // recognizes are also counted in SecurityRejectedSessionCount.
                lock (m_diagnostics)
                {
                    m_diagnostics.ServerDiagnosticsSummary.RejectedSessionCount++;
                    if (IsSecurityError(e))
                    {
                        m_diagnostics.ServerDiagnosticsSummary.SecurityRejectedSessionCount++;
                    }
                }

                // OnRequestError turns the exception into the response header that is returned, so
                // rejected requests do not make CreateSession throw.
                ResponseHeader result = OnRequestError(context, e);
                TraceObject.Warning("CREATE SESSION: {0}", result.ServiceResult.ToString(true));
                return result;
            }
            finally
            {
                if (TraceObject.IncludeInterfaceCall)
                {
                    TraceObject.InterfaceCall("<= ServerManager.CreateSession");
                }
            }
        }

        /// <summary>
        /// Starts the asynchronous request to activate a session.
        /// </summary>
        /// <param name="context">The context which describes the active request.</param>
        private void BeginActivateSession(RequestContext context)
        {
            // The context's incoming request is expected to be an ActivateSessionRequest; the cast
            // throws otherwise.
            var request = (ActivateSessionRequest)context.Incoming.Request;

            if (TraceObject.IncludeInterfaceCall)
            {
                TraceObject.InterfaceCall("=> ServerManager.BeginActivateSession");
                TraceObject.InterfaceCall("UserIdentityToken={0}", new Variant(request.UserIdentityToken));
            }

            // results stays null under security policy None, so the response then carries no
            // per-certificate results.
            StatusCodeCollection results = null;

            try
            {
                var clientSoftwareCertificates = new List<SignedSoftwareCertificate>();

                // Adds one Good entry per software certificate in the request; for example, three
                // certificates yield [Good, Good, Good]. The list passed to SessionManager stays
                // empty.
                if (context.SecurityPolicyUri != SecurityPolicies.None)
                {
                    results = new StatusCodeCollection();

                    foreach (var softwareCertificate in request.ClientSoftwareCertificates)
                    {
                        // check validity set all entries good.
                        results.Add(StatusCodes.Good);
                    }
                }

                // activate the session.
                bool identityChanged = SessionManager.ActivateSession(
                    context,
                    request.RequestHeader.AuthenticationToken,
                    request.ClientSignature,
                    clientSoftwareCertificates,
                    request.UserIdentityToken,
                    request.UserTokenSignature,
                    request.LocaleIds,
                    out byte[] serverNonce);

                // The notifications run only after SessionManager accepted the activation.
                // identityChanged lets the subscription manager react to a new user identity.
                SessionActivated(context.Session, identityChanged);

                // construct response.
                var data = new ActivateSessionAsyncRequestData()
                {
                    Context = context,
                    Incoming = context.Incoming,
                    Request = request,
                    Results = results,
                    ServerNonce = serverNonce
                };

                // Activation finishes synchronously, so the response is built at once with
                // doNotBlockThread false.
                EndActivateSession(data, false);
            }
            catch (Exception e)
            {
                // As in CreateSession, failures are counted as rejected sessions, but here the
                // exception is rethrown for the caller to handle.
                lock (m_diagnostics)
                {
                    m_diagnostics.ServerDiagnosticsSummary.RejectedSessionCount++;
                    if (IsSecurityError(e))
                    {
                        m_diagnostics.ServerDiagnosticsSummary.SecurityRejectedSessionCount++;
                    }
                }

                throw;
            }
            finally
            {
                if (TraceObject.IncludeInterfaceCall)
                {
                    TraceObject.InterfaceCall("<= ServerManager.BeginActivateSession");
                }
            }
        }

        /// <summary>
        /// Called when a session is opened.
        /// </summary>
        /// <param name="session">The session.</param>
        private void SessionOpened(Session session)
        {
            try
            {
                // sessionScopeId is taken from the new cumulated count while the lock is held, so
                // each opened session gets a distinct value; for example, the fifth session ever
                // opened gets 5 + 1000000 = 1000005.
                uint sessionScopeId;

                lock (m_diagnostics)
                {
                    m_diagnostics.ServerDiagnosticsSummary.CurrentSessionCount++;
                    m_diagnostics.ServerDiagnosticsSummary.CumulatedSessionCount++;

                    sessionScopeId = m_diagnostics.ServerDiagnosticsSummary.CumulatedSessionCount;
                    sessionScopeId = sessionScopeId + 1000000;
                }

                // The node and subscription managers are notified before SessionScopeId is
                // assigned, so the id is not yet set while they run.
                RootNodeManager.SessionOpened(session);
                SubscriptionManager.SessionOpened(session);

                session.SessionScopeId = sessionScopeId;
            }
            catch (Exception e)
            {
                // An exception here, from any step, is logged and does not reach CreateSession.
                TraceStack.Error(e, "Unexpected error raising SessionOpened event.");
            }
        }

        /// <summary>
        /// Called when a session is activated.
        /// </summary>
        /// <param name="session">The session.</param>
        /// <param name="identityChanged">if set to <c>true</c> the identity has been updated.</param>
        private void SessionActivated(Session session, bool identityChanged)
        {
            try
            {
                // Node managers are notified before subscriptions. An exception from either is
                // only logged, so activation still succeeds.
                RootNodeManager.SessionActivated(session);
                SubscriptionManager.SessionActivated(session, identityChanged);
            }
            catch (Exception e)
            {
                TraceStack.Error(e, "Unexpected error raising SessionActivated event.");
            }
        }

        /// <summary>
        /// Called when an asynchronous request to activate a session completes.
        /// </summary>
        /// <param name="data">The data needed to construct a response.</param>
        /// <param name="doNotBlockThread">True the method should return even through there are asynchronous requests outstanding.</param>
        private void EndActivateSession(ActivateSessionAsyncRequestData data, bool doNotBlockThread)
        {
            // Builds the ActivateSession response from the data prepared in BeginActivateSession.
            if (TraceObject.IncludeInterfaceCall)
            {
                TraceObject.InterfaceCall("=> ServerManager.EndActivateSession");
            }

            try
            {
                // check if the request was cancelled.
                if (data.Context.OperationStatus == StatusCodes.BadRequestCancelledByClient)
                {
                    // A request cancelled by the client returns without setting a response, so
                    // nothing is sent for it.
                    return;
                }

                // prepare response.
                var activateSessionResponse = new ActivateSessionResponse()
                {
                    Results = data.Results,
                    DiagnosticInfos = data.DiagnosticInfos,
                    ServerNonce = data.ServerNonce
                };

                // A session whose effective identity must change its password is still activated,
                // but the service result becomes GoodPasswordChangeRequired.
                if (data.Context.Session.EffectiveIdentity.MustChangePassword)
                {
                    activateSessionResponse.ResponseHeader.ServiceResult = StatusCodes.GoodPasswordChangeRequired;
                }

                // return response.
                data.Incoming.Response = activateSessionResponse;
                // Passes the finished response on for sending; doNotBlockThread is handed through
                // unchanged.
                OnAsyncRequestComplete(data.Context, data.Incoming, doNotBlockThread);
            }
            finally
            {
                if (TraceObject.IncludeInterfaceCall)
                {
                    TraceObject.InterfaceCall("<= ServerManager.EndActivateSession");
                }
            }
        }

        /// <summary>
        /// Called when a session is closed and updates the server diagnostics.
        /// </summary>
        /// <param name="session">The session.</param>
        /// <param name="deleteSubscriptions">if set to <c>true</c> if the subscriptions should be deleted.</param>
        private void SessionClosed(Session session, bool deleteSubscriptions)
        {
            try
            {
                // Steps run in order: node managers, then subscriptions, then SessionManager
                // removes the session. An exception stops the later steps and is only logged.
                RootNodeManager.SessionClosed(session);
                SubscriptionManager.SessionClosed(session, deleteSubscriptions);
                SessionManager.CloseSession(session.Id);
            }
            catch (Exception e)
            {
                TraceStack.Error(e, "Unexpected error raising SessionClosed event.");
            }
        }

        #endregion

        #region Close Session

        /// <summary>
        /// Closes an active session.
        /// </summary>
        /// <param name="channelContext">The secure channel used for the request.</param>
        /// <param name="requestHeader">The request header for the active request.</param>
        /// <param name="deleteSubscriptions">PerSS=True: Delete all subscriptions belonging to the session. PerSS=False: Leave all subscription outstanding.</param>
        public override ResponseHeader CloseSession(
            SecureChannelContext channelContext,
            RequestHeader requestHeader,
            bool deleteSubscriptions)
        {
            if (TraceObject.IncludeInterfaceCall)
            {
                TraceObject.InterfaceCall("=> ServerManager.CloseSession");
            }

            // Creating the context resolves the session that the request header refers to, and
            // that session is the one closed below.
            var context = CreateRequestContext(requestHeader, null, ServiceType.CloseSession, channelContext);

            try
            {
                // The session is captured now, so the background close works on the session the
                // request referred to.
                var data = new CloseSessionAsyncRequestData()
                {
                    Context = context,
                    Session = context.Session,
                    DeleteSubscriptions = deleteSubscriptions
                };

                // Closing runs on the thread pool, and success is returned as soon as the work is
                // queued, before subscriptions and node managers have been told.
                RunInThreadPool(OnCloseSession, data);

                return OnRequestComplete(context);
            }
            catch (Exception e)
            {
                return OnRequestError(context, e);
            }
            finally
            {
                if (TraceObject.IncludeInterfaceCall)
                {
                    TraceObject.InterfaceCall("<= ServerManager.CloseSession");
                }
            }
        }

        /// <summary>
        /// Closes a session that has timed out.
        /// </summary>
        /// <param name="session">The session.</param>
        /// <param name="error">The error code.</param>
        public void SessionExpired(Session session, uint error = StatusCodes.BadTimeout)
        {
            // An expiry carries no request context and keeps subscriptions (DeleteSubscriptions
            // false).
            var data = new CloseSessionAsyncRequestData()
            {
                Context = null,
                Session = session,
                DeleteSubscriptions = false
            };

            // Only BadTimeout increments SessionTimeoutCount; sessions closed with other codes are
            // closed without being counted.
            if (error == StatusCodes.BadTimeout)
            {
                lock (m_diagnostics)
                {
                    m_diagnostics.ServerDiagnosticsSummary.SessionTimeoutCount++;
                }
            }

            RunInThreadPool(OnCloseSession, data);
        }

        /// <summary>
        /// Thread-pool callback shared by CloseSession and SessionExpired. data is always a
        /// CloseSessionAsyncRequestData.
        /// </summary>
        private void OnCloseSession(object data, StatusCode error)
        {
            if (TraceObject.IncludeInterfaceCall)
            {
                TraceObject.InterfaceCall("=> ServerManager.OnCloseSession");
            }

            // A bad error means the queued work was aborted. The method then returns without
            // decrementing the counter or closing the session.
            if (StatusCode.IsBad(error))
            {
                if (TraceStack.IncludeProgramFlow)
                {
                    TraceStack.ProgramFlow("ServerManager: OnCloseSession Aborted.");
                }

                return;
            }

            CloseSessionAsyncRequestData closeData = (CloseSessionAsyncRequestData)data;

            try
            {
                lock (m_diagnostics)
                {
                    // Undoes the increment made in SessionOpened.
                    m_diagnostics.ServerDiagnosticsSummary.CurrentSessionCount--;
                }

                // first notify the subscription manager the session was closed and remove any subscriptions.
                SessionClosed(closeData.Session, closeData.DeleteSubscriptions);
            }
            catch (Exception e)
            {
                // Failures are logged with the exception message and not rethrown on the pool
                // thread.
                TraceObject.Error(e, "Unexpected error closing session. " + e.Message);
            }
            finally
            {
                if (TraceObject.IncludeInterfaceCall)
                {
                    TraceObject.InterfaceCall("<= ServerManager.OnCloseSession");
                }
            }
        }

        #endregion

        #region Browse

        /// <summary>
        /// Starts the asynchronous request to browse a set of nodes.
        /// </summary>
        /// <param name="context">The context which describes the active request.</param>
        private void BeginBrowse(RequestContext context)
        {
            // Browse requests are rejected as a whole by the checks below, in which case the
            // exception propagates to the caller.
            if (TraceObject.IncludeInterfaceCall)
            {
                TraceObject.InterfaceCall("=> ServerManager.BeginBrowse");
            }

            try
            {
                var incoming = context.Incoming;

                var request = (BrowseRequest)incoming.Request;

                // A null or empty list fails with BadNothingToDo. A list longer than
                // MaxNodesPerBrowse fails with BadTooManyOperations; for example, with a limit of
                // 1000, 1001 nodes are rejected together.
                if (request.NodesToBrowse == null || request.NodesToBrowse.Count == 0)
                {
                    throw new StatusException(StatusCodes.BadNothingToDo);
                }

                if (request.NodesToBrowse.Count > m_sessionLimits.MaxNodesPerBrowse)
                {
                    throw new StatusException(StatusCodes.BadTooManyOperations);
                }

                if (TraceObject.IncludeInterfaceCall)
                {
                    TraceObject.InterfaceCall("NodesToBrowse.Count={0}", request.NodesToBrowse.Count);
                    // Distinct removes repeated node ids from the trace only; the request is not
                    // changed.
                    TraceObject.InterfaceCall("NodeIds={0}", new Variant(new List<NodeId>(request.NodesToBrowse.Select(i => { return i.NodeId; }).Distinct())));
                }

                // Each loop pass adds exactly one entry, either an error result or a null
                // placeholder, so results[ii] always belongs to NodesToBrowse[ii], and later
                // completions can write by Index.
                var results = new BrowseResultCollection(request.NodesToBrowse.Count);

                var operations = new List<BrowseOperationHandle>(request.NodesToBrowse.Count);

                ViewHandle viewHandle = null;

                // A single view handle is resolved for the whole request, so an invalid view fails
                // every node.
                var error = RootNodeManager.GetViewHandle(context, request.View, out viewHandle);

                if (StatusCode.IsBad(error))
                {
                    throw new StatusException(error);
                }

                // prepare async request.
                var data = new BrowseAsyncRequestData()
                {
                    Context = context,
                    Incoming = incoming,
                    Request = request,
                    Results = results,
                    OperationCount = request.NodesToBrowse.Count
                };

                // Records whether any OperationComplete call returned true; OR-ing keeps an
                // earlier true value.
                bool completed = false;

                // identify the node to browse for each entry.
                for (int ii = 0; ii < request.NodesToBrowse.Count; ii++)
                {
                    // check the browse direction.
                    if (request.NodesToBrowse[ii].BrowseDirection < BrowseDirection.Forward ||
                        request.NodesToBrowse[ii].BrowseDirection > BrowseDirection.Both)
                    {
                        // add a null result.
                        lock (data)
                        {
                            // Directions outside the range Forward to Both get an error result
                            // immediately and count as completed, without reaching any node
                            // manager.
                            results.Add(new BrowseResult() { StatusCode = StatusCodes.BadBrowseDirectionInvalid });
                            completed = data.OperationComplete() || completed;
                        }

                        continue;
                    }

                    // get identify the node to browse.
                    BrowseHandle nodeToBrowse = null;

                    // An unknown or inaccessible node gets the returned error as its result and is
                    // counted as completed.
                    error = RootNodeManager.GetBrowseHandle(context, viewHandle, request.NodesToBrowse[ii].NodeId, out nodeToBrowse);

                    if (StatusCode.IsBad(error))
                    {
                        // add a null result.
                        lock (data)
                        {
                            results.Add(new BrowseResult() { StatusCode = error });
                            completed = data.OperationComplete() || completed;
                        }

                        continue;
                    }

                    // Index records the node's position in the request, so asynchronous results
                    // land in the right slot.
                    operations.Add(new BrowseOperationHandle(nodeToBrowse, viewHandle) { Index = ii });
                    results.Add(null);
                }

                // go async.
                if (operations.Count > 0)
                {
                    for (int ii = 0; ii < operations.Count; ii++)
                    {
                        var operation = operations[ii];

                        // create the continuation point.
                        var continuationPoint = new ContinuationPoint()
                        {
                            NodeManager = operation.NodeManager,
                            NodeToBrowse = operation.BrowseHandle,
                            Settings = request.NodesToBrowse[operation.Index],
                            MaxReferencesPerNode = request.RequestedMaxReferencesPerNode
                        };            

                        // Each node manager receives OnBrowseComplete as the callback and data as
                        // the callback state, so its completion path updates the shared result
                        // list.
                        error = continuationPoint.NodeManager.BeginBrowse(context, operation, continuationPoint, false, new BrowseCompletedEventHandler(OnBrowseComplete), data);

                        // check for error in the begin call.
                        if (StatusCode.IsBad(error))
                        {
                            // A failed begin replaces the null placeholder and counts the
                            // operation as done here, because no callback is expected for it.
                            lock (data)
                            {
                                results[operation.Index] = new BrowseResult()
                                {
                                    StatusCode = error
                                };

                                completed = data.OperationComplete() || completed;
                            }
                        }
                    }
                }

                // finish the request if all operations are complete.
                if (completed)
                {
                    // EndBrowse runs here only if the last completion was counted on this thread;
                    // otherwise OnBrowseComplete calls it.
                    EndBrowse(data, false);
                }
            }
            finally
            {
                if (TraceObject.IncludeInterfaceCall)
                {
                    TraceObject.InterfaceCall("<= ServerManager.BeginBrowse");
                }
            }
        }

        /// <summary>
        /// Called when a request to browse a node completes.
        /// </summary>
        /// <param name="operationHandle">The operation handle.</param>
        /// <param name="callbackData">The callback data.</param>
        /// <param name="browseResult">The result.</param>
        /// <param name="continuationPoint">The continuation point.</param>
        /// <param name="doNotBlockThread">True the method should return even through there are asynchronous requests outstanding.</param>
        private void OnBrowseComplete(
            BrowseOperationHandle operationHandle,
            object callbackData,
            BrowseResult browseResult,
            ContinuationPoint continuationPoint,
            bool doNotBlockThread)
        {
            try
            {
                // callbackData is the BrowseAsyncRequestData passed to BeginBrowse.
                BrowseAsyncRequestData data = callbackData as BrowseAsyncRequestData;

                bool completed = false;

                // Serializes completions that may arrive concurrently for the same request, both
                // for the result list and for the continuation point count.
                lock (data)
                {
                    // save the intermediate result.
                    data.Results[operationHandle.Index] = browseResult;

                    // ApplyResultMask applies the node's requested result mask to each returned
                    // reference.
                    for (int ii = 0; ii < browseResult.References.Count; ii++)
                    {
                        // remove the fields not of interest.
                        data.Request.NodesToBrowse[operationHandle.Index].ApplyResultMask(browseResult.References[ii]);
                    }

                    // need to save continuation point if client indicated it wanted more references.
                    if (continuationPoint != null)
                    {
                        // check if the limit has been exceeded.
                        if (data.ContinuationPointCount < m_sessionLimits.MaxBrowseContinuationPoints)
                        {
                            // ContinuationPointCount is kept per request. For example, with a
                            // limit of 2, the first two continuation points are saved in the
                            // session, and the third replaces that node's result with
                            // BadNoContinuationPoints and is disposed.
                            data.ContinuationPointCount++;
                            data.Context.Session.SaveContinuationPoint(continuationPoint);
                        }
                        else
                        {
                            // let the operation timeout and recover the resources.
                            data.Results[operationHandle.Index] = new BrowseResult()
                            {
                                StatusCode = StatusCodes.BadNoContinuationPoints
                            };

                            continuationPoint.Dispose();
                        }
                    }

                    // Every completion is counted, whether or not a continuation point was saved.
                    completed = data.OperationComplete() || completed;
                }

                // check if all operations complete.
                if (completed)
                {
                    // Only the completion that finishes the last operation builds the response,
                    // and it passes doNotBlockThread on from the node manager.
                    EndBrowse(data, doNotBlockThread);
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged and not passed back to the node manager that made the
                // callback.
                TraceObject.Error(e, "Unexpected error processing OnBrowseComplete.");
            }
        }

        #endregion
        #endregion
    }
}
