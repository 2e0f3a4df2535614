/*
 * Runs the asynchronous chain that connects a client session, with each completion callback
 * starting the next request. The chain is: endpoint discovery, endpoint selection and certificate
 * validation, CreateSession, server signature checks, ActivateSession, and finally a read of the
 * server's namespace and server arrays. All steps share one ConnectAsyncResult. It carries the
 * nonces, certificates and tokens from step to step and copies them into the session fields only
 * after activation succeeds. Each callback drops stale attempts by checking m_state, IsCompleted
 * and ConnectCounter against m_connectCounter. On failure it clears m_currentReconnectRequest,
 * then either faults the operation or starts a reconnect cycle, as ReconnectRequired decides.
 * EndConnect waits for the chain, and TransportChannel_Closed handles the loss of the live
 * channel.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using NormeTra.UaBase;
namespace NormeTra.UaClient
{
    public partial class Session : IDisposable, IMapperContext
    {
        #region Internal Methods
        /// <summary>
        /// Completes the connect operation
        /// </summary>
        /// <param name="result"></param>
        public void EndConnect(IAsyncResult result)
        {
            if (TraceClientModuleInfo.IncludeInterfaceCall)
            {
                TraceClientModuleInfo.InterfaceCall("=> Session.EndConnect(SessionId={0})", m_sessionId);
            }
            // The cast happens outside the try block, so passing a result that is not a
            // ConnectAsyncResult throws InvalidCastException without touching session state.
            var asyncResult = (ConnectAsyncResult)result;
            try
            {
                // Any failure recorded on the operation comes out here as an exception and is
                // handled by the catch blocks below.
                AsyncResultBase.WaitForComplete(result);
            }
            catch (TimeoutException)
            {
                // During a first connect that retries, a timeout returns to the caller without an
                // error and without changing state, so the retry attempts can keep running. Once a
                // connection has succeeded, or when retry is off, the timeout disconnects and is
                // rethrown.
                if (!m_connectedOnce && asyncResult.RetryInitialConnect)
                {
                    return;
                }
                // The state changes before listeners are told, so handlers of the status event
                // already see Disconnected. The status is Good because a timeout carries no server
                // status code.
                ChangeSessionState(State.Disconnected);
                RaiseConnectionStatusUpdateEvent(ServerConnectionStatus.Disconnected, StatusCodes.Good);
                TraceClientModuleInfo.Info("CONNECTION STATUS CHANGED: Disconnected (Timeout) {0}", asyncResult.EndpointUrl);
                // A bare throw keeps the original TimeoutException and its stack trace for the
                // caller.
                throw;
            }
            catch (Exception e)
            {
                TraceClientModuleInfo.Error(e, "Error during EndConnect.");
                ChangeSessionState(State.Disconnected);
                // Unwraps a StatusException whose inner exception is an AggregateException
                // wrapping another StatusException. For example, BadCommunicationError →
                // AggregateException → BadCertificateInvalid gives BadCertificateInvalid, which is
                // both reported and thrown.
                var exception = e as StatusException;
                if (exception != null && exception.InnerException != null && exception.InnerException is AggregateException && exception.InnerException.InnerException is StatusException)
                {
                    exception = exception.InnerException.InnerException as StatusException;
                }
                // Errors that are not StatusExceptions are reported as BadCommunicationError.
                RaiseConnectionStatusUpdateEvent(ServerConnectionStatus.Disconnected, (exception?.StatusCode) ?? StatusCodes.BadCommunicationError);
                TraceClientModuleInfo.Info("CONNECTION STATUS CHANGED: Disconnected {0}", asyncResult?.EndpointUrl);
                // The caller gets the unwrapped StatusException when there is one, otherwise the
                // original exception.
                throw exception ?? e;
            }
            finally
            {
                if (TraceClientModuleInfo.IncludeInterfaceCall)
                {
                    TraceClientModuleInfo.InterfaceCall("<= Session.EndConnect");
                }
            }
        }
        /// <summary>
        /// Selects the endpoint and starts creating the session
        /// </summary>
        /// <param name="result"></param>
        private void OnGetEndpointsComplete(IAsyncResult result)
        {
            if (TraceClientModuleInfo.IncludeProgramFlow)
            {
                TraceClientModuleInfo.ProgramFlow("=> Session.OnGetEndpointsComplete");
            }
            // The connect operation is carried as the AsyncState of the discovery call, not as the
            // result itself.
            var asyncResult = (ConnectAsyncResult)result.AsyncState;
            try
            {
                EndpointDescriptionCollection endpoints = null;
                // ReconnectRequired nulls Discovery when it abandons an attempt, so a late
                // discovery callback ends here quietly.
                if (asyncResult.Discovery == null)
                {
                    return;
                }
                asyncResult.Discovery.EndGetEndpoints(result, out endpoints);
                // Stale-attempt guard, repeated in every callback of the chain. It fires when the
                // session left Connecting/Reconnecting, the operation is already finished, or a
                // newer connect raised m_connectCounter. The catch block then faults the old
                // attempt without logging or reconnecting.
                if ((m_state != State.Connecting && m_state != State.Reconnecting) || asyncResult.IsCompleted ||
                    asyncResult.ConnectCounter < m_connectCounter)
                {
                    throw new StatusException(StatusCodes.BadOperationAbandoned);
                }
                // Discovery is only needed for the endpoint list. Nulling it after disposal stops
                // ReconnectRequired from disposing it a second time.
                asyncResult.Discovery.Close();
                asyncResult.Discovery.Dispose();
                asyncResult.Discovery = null;
                EndpointDescription endpoint = null;
                // With no preset endpoint, one is chosen from the server's list by URL, security
                // flag and transport profile. The selected mode must match the request:
                // UseSecurity=true with a None endpoint fails, and so does UseSecurity=false with
                // only secured endpoints, both as BadSecurityChecksFailed.
                if (asyncResult.Endpoint == null)
                {
                    endpoint = Discovery.SelectEndpoint(Application, asyncResult.EndpointUrl,
                        asyncResult.UseSecurity, asyncResult.TransportProfileUri, endpoints);
                    if (asyncResult.UseSecurity && endpoint.SecurityMode == MessageSecurityMode.None)
                    {
                        throw new StatusException(StatusCodes.BadSecurityChecksFailed,
                            "Security was requested but the server does not have any secure endpoints.");
                    }
                    if (!asyncResult.UseSecurity && endpoint.SecurityMode != MessageSecurityMode.None)
                    {
                        throw new StatusException(StatusCodes.BadSecurityChecksFailed,
                            "Security was NOT requested but the server does not have any endpoints without security.");
                    }
                }
                else
                {
                    // A preset endpoint is matched against the list the server returns now. If
                    // none matches, the connect fails with BadConfigurationError instead of using
                    // stale settings.
                    endpoint = Discovery.SelectEndpoint(Application, asyncResult.Endpoint, endpoints);
                    if (endpoint == null)
                    {
                        throw new StatusException(StatusCodes.BadConfigurationError, "Endpoint could not be found");
                    }
                }
                if (TraceClientModuleInfo.IncludeData)
                {
                    TraceBlock block = TraceClientModuleInfo.StartDataBlock();
                    TraceEndpoint(block, endpoint, "Endpoint");
                    TraceClientModuleInfo.EndDataBlock(block);
                }
                asyncResult.ServerCertificate = SecurityUtils.LoadCertificate(endpoint.ServerCertificate, true);
                // A fresh 32-byte client nonce for each attempt. OnCreateSessionComplete checks
                // that the server signed it together with the client certificate.
                asyncResult.ClientNonce = SecurityUtils.GetNonce(32);
                asyncResult.Endpoint = endpoint;
                // Validation runs for secured endpoints and also for user-name identities on
                // unsecured ones. A null server certificate skips validation only when insecure
                // credentials are allowed or InsecureCredentials is set. The last argument is true
                // only for secured endpoints.
                if (endpoint.SecurityMode != MessageSecurityMode.None || (this.UserIdentity != null && this.UserIdentity.IdentityType == UserIdentityType.UserName))
                {
                    // The server certificate can only be null if we allow insecure credentials
                    if (asyncResult.ServerCertificate != null || (!AllowInsecureCredentials && InsecureCredentials == null))
                    {
                        ValidateCertificate(asyncResult.ServerCertificate, asyncResult.ServerCertificateChain,
                            endpoint.Server.ApplicationUri ?? "", asyncResult.EndpointUrl.ToString(),
                            (endpoint.SecurityMode != MessageSecurityMode.None));
                    }
                }
                // EndpointDescription is set before the UpdateEndpoint event, so handlers can read
                // the automatically chosen endpoint.
                EndpointDescription = endpoint;
                byte[] clientCertificateChain = null;
                if (Application.ApplicationCertificate != null)
                {
                    // The client's raw certificate goes into CreateSession and stays null when the
                    // application has no certificate.
                    clientCertificateChain = Application.ApplicationCertificate.GetRawData(false);
                }
                // Local copies of the handler and flag, because the event may override both the
                // endpoint and the URL-rewrite choice.
                var updateEndpoint = UpdateEndpoint;
                var useDnsNameAndPortFromDiscoveryUrl = UseDnsNameAndPortFromDiscoveryUrl;
                if (updateEndpoint != null)
                {
                    var args = new UpdateEndpointEventArgs(asyncResult.EndpointUrl, endpoint, endpoints);

                    // Exceptions from the handler are logged and ignored, and the connect
                    // continues with whatever the args hold.
                    try
                    {
                        TraceClientModuleInfo.ProgramFlow("Calling UpdateEndpoint EventHandler");
                        updateEndpoint(this, args);
                    }
                    catch (Exception e)
                    {
                        TraceClientModuleInfo.Error(e, "Unexpected error raising UpdateEndpoint event.");
                    }

                    // A handler that clears SelectedEndpoint cancels the connect. It is faulted
                    // directly with BadOperationAbandoned, so no reconnect is tried.
                    if (args.SelectedEndpoint == null)
                    {
                        asyncResult.Fault(new StatusCode(StatusCodes.BadOperationAbandoned,
                            "Connect canceled by application."));
                        return;
                    }

                    useDnsNameAndPortFromDiscoveryUrl = args.UseDnsNameAndPortFromDiscoveryUrl;
                    EndpointDescription = endpoint = args.SelectedEndpoint;
                    if (TraceClientModuleInfo.IncludeData)
                    {
                        TraceBlock block = TraceClientModuleInfo.StartDataBlock();
                        TraceClientModuleInfo.Data(block, "UpdateEndpoint result {");
                        TraceEndpoint(block, args.SelectedEndpoint, "SelectedEndpoint");
                        TraceClientModuleInfo.Data(block, "   UseDnsNameAndPortFromDiscoveryUrl = {0}", args.UseDnsNameAndPortFromDiscoveryUrl);
                        TraceClientModuleInfo.Data(block, "}");
                        TraceClientModuleInfo.EndDataBlock(block);
                    }
                }
                if (useDnsNameAndPortFromDiscoveryUrl)
                {
                    var uriBuilder = new UriBuilder(endpoint.EndpointUrl);
                    if (String.Compare(asyncResult.EndpointUrl.DnsSafeHost, uriBuilder.Host, StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        TraceStackModuleInfo.Warning("Server returned URLs with the Domain='{0}'. Replacing with Domain={1}",
                            uriBuilder.Host, asyncResult.EndpointUrl.DnsSafeHost);
                    }
                    uriBuilder.Host = asyncResult.EndpointUrl.DnsSafeHost;
                    uriBuilder.Port = asyncResult.EndpointUrl.Port;
                    endpoint.EndpointUrl = uriBuilder.ToString();
                }
                var header = GetRequestHeader(asyncResult.RequestSettings);
                // The SessionClient is stored on the operation before any request, so the later
                // callbacks and ReconnectRequired can reach and dispose it. The header's timeout
                // hint also becomes the client's timeout.
                var session = asyncResult.Session = SessionClient.Create(Application, endpoint, GetEndpointConfiguration(asyncResult.RequestSettings), m_threadPool, m_connectionGroup, (int)header.TimeoutHint);
                var applicationDescription = GetApplicationDescription();
                // An exception from this check reaches the catch below, where an
                // ApplicationLicenseException never leads to a reconnect.
                ApplicationLicenseManager.CheckProductUri(applicationDescription);
                // When SessionTimeout is 0, a 300000 ms (five-minute) session timeout is
                // requested. The endpoint configuration's maximum message size is sent as the
                // maximum response size.
                session.BeginCreateSession(
                    header, 
                    applicationDescription,
                    endpoint.Server.ApplicationUri, 
                    endpoint.EndpointUrl, 
                    SessionName,
                    asyncResult.ClientNonce, 
                    clientCertificateChain, 
                    SessionTimeout != 0 ? SessionTimeout : 300000, 
                    (uint)session.EndpointConfiguration.MaxMessageSize,
                    OnCreateSessionComplete, 
                    asyncResult);
            }
            catch (Exception ex)
            {
                // An attempt overtaken by a newer connect is only faulted, and the newer attempt
                // owns logging and reconnects.
                if (asyncResult.ConnectCounter < m_connectCounter)
                {
                    asyncResult.Fault(ex);
                    return;
                }
                TraceClientModuleInfo.Error(ex, "Error during OnGetEndpointsComplete.");
                // Under m_lock, this attempt is released as the current reconnect request so a new
                // cycle can register its own.
                lock (m_lock)
                {
                    if (m_currentReconnectRequest == asyncResult)
                    {
                        m_currentReconnectRequest = null;
                    }
                }
                // If no reconnect is wanted, ReconnectRequired has already disposed this attempt's
                // clients and the operation is faulted. Otherwise the operation is closed out
                // normally and handed to a new reconnect cycle.
                if (!ReconnectRequired(ex, asyncResult))
                {
                    asyncResult.Fault(ex);
                }
                else
                {
                    asyncResult.OperationCompleted();
                    BeginReconnectCycle(asyncResult, false);
                }
            }
            finally
            {
                if (TraceClientModuleInfo.IncludeProgramFlow)
                {
                    TraceClientModuleInfo.ProgramFlow("<= Session.OnGetEndpointsComplete");
                }
            }
        }

        private void OnCreateSessionComplete(IAsyncResult result)
        {
            if (TraceClientModuleInfo.IncludeProgramFlow)
            {
                TraceClientModuleInfo.ProgramFlow("=> Session.OnCreateSessionComplete");
            }
            var asyncResult = (ConnectAsyncResult)result.AsyncState;
            // Declared outside the try block so the catch can tell whether the server already
            // created a session that must be closed.
            NodeId authenticationToken = null;
            try
            {
                NodeId sessionId;
                double revisedSessionTimeout;
                byte[] serverNonce, clientCertificateChain;
                EndpointDescriptionCollection serverEndpoints;
                SignedSoftwareCertificateCollection serverSoftwareCertificates;
                SignatureData serverSignature;
                uint maxRequestMessageSize;

                asyncResult.Session.EndCreateSession(result, out sessionId, out authenticationToken,
                    out revisedSessionTimeout, out serverNonce, out clientCertificateChain, out serverEndpoints,
                    out serverSoftwareCertificates, out serverSignature, out maxRequestMessageSize);

                // Stale-attempt guard. By this point the server may have created a session, so the
                // catch closes it through the token received above.
                if ((m_state != State.Connecting && m_state != State.Reconnecting) || asyncResult.IsCompleted ||
                    asyncResult.ConnectCounter < m_connectCounter)
                {
                    throw new StatusException(StatusCodes.BadOperationAbandoned);
                }

                // Results stay on the operation and reach the session fields only after
                // ActivateSession succeeds, so a failed attempt leaves the live session state
                // untouched.
                asyncResult.SessionId = sessionId;
                asyncResult.AuthenticationToken = authenticationToken;
                asyncResult.RevisedSessionTimeout = revisedSessionTimeout;
                asyncResult.ServerNonce = serverNonce;
                asyncResult.ServerEndpoints = serverEndpoints;
                asyncResult.ServerSoftwareCertificates = serverSoftwareCertificates;
                asyncResult.MaxRequestMessageSize = maxRequestMessageSize;

                var securityPolicyUri = asyncResult.Session.EndpointDescription.SecurityPolicyUri;

                // On secured policies, the certificate returned in the CreateSession response
                // (received into clientCertificateChain) must have the same thumbprint as the
                // endpoint certificate used for the channel. Otherwise the connect fails with
                // BadCertificateInvalid.
                if (securityPolicyUri != SecurityPolicies.None &&                          
                    !ByteString.IsNull(asyncResult.Session.EndpointDescription.ServerCertificate) &&
                    !ByteString.IsNull(clientCertificateChain))
                {
                    var receivedCertificate = SecurityUtils.LoadCertificate(clientCertificateChain, false);
                    var serverCertificate = SecurityUtils.LoadCertificate(asyncResult.Session.EndpointDescription.ServerCertificate, false);

                    if (receivedCertificate.Thumbprint != serverCertificate.Thumbprint)
                    {
                        throw new StatusException(StatusCodes.BadCertificateInvalid,
                            "The certificate returned in the CreateSession response does not match the certificate used to create the secure channel.");
                    }
                }

                // verify the server signature.
                if (Application.ApplicationCertificate != null &&
                    asyncResult.ServerCertificate != null &&
                    securityPolicyUri != SecurityPolicies.None)
                {
                    // The server must have signed the client certificate bytes followed by the
                    // client nonce from OnGetEndpointsComplete. Verify checks this against the
                    // server certificate and policy, and a mismatch fails with
                    // BadApplicationSignatureInvalid.
                    var dataToSign = SecurityUtils.Concat(
                        Application.ApplicationCertificate.GetRawData(false),
                        asyncResult.ClientNonce);

                    if (!SecurityUtils.Verify(Application.SecurityProvider, 
                        securityPolicyUri, 
                        asyncResult.ServerCertificate, 
                        dataToSign, serverSignature))
                    {
                        throw new StatusException(StatusCodes.BadApplicationSignatureInvalid,
                            "Server did not provide a correct signature for the nonce data provided by the client.");
                    }
                }
                SignatureData clientSignature = null;
                UserIdentityToken userIdentityToken = null;
                SignatureData userTokenSignature = null;
                // The client signature and identity token are built from the server certificate
                // and the new server nonce under m_lock. userTokenSignature comes back as an out
                // value from token creation.
                lock (m_lock)
                {
                    clientSignature = GetClientSignature(securityPolicyUri, asyncResult.ServerCertificate,
                        serverNonce);
                    userIdentityToken = GetUserIdentityToken(UserIdentity, asyncResult.Endpoint,
                        asyncResult.ServerCertificate, serverNonce, out userTokenSignature);
                }
                var header = GetRequestHeader(asyncResult.RequestSettings);
                // From here on, requests for this session carry the authentication token issued by
                // CreateSession.
                header.AuthenticationToken = authenticationToken;
                // PreferredLocales are copied into a new collection, or an empty one is sent. No
                // software certificates are sent.
                asyncResult.Session.BeginActivateSession(
                    header, clientSignature,
                    new SignedSoftwareCertificateCollection(),
                    (PreferredLocales != null) ? new StringCollection(PreferredLocales) : new StringCollection(),
                    new ExtensionObject(userIdentityToken), 
                    userTokenSignature,
                    OnActivateSessionComplete, 
                    asyncResult);
            }
            catch (Exception ex)
            {
                if (asyncResult.ConnectCounter < m_connectCounter)
                {
                    asyncResult.Fault(ex);
                    return;
                }
                TraceClientModuleInfo.Error(ex, "Error during OnCreateSessionComplete.");
                // A non-null token means the server created a session. It is closed on a
                // best-effort basis, and the token and nonce are cleared on both the operation and
                // the session fields.
                if (authenticationToken != null)
                {
                    CloseSessionOnFailedActivate(asyncResult.Session, authenticationToken);
                    m_authenticationToken = asyncResult.AuthenticationToken = null;
                    m_serverNonce = asyncResult.ServerNonce = null;
                }
                lock (m_lock)
                {
                    if (m_currentReconnectRequest == asyncResult)
                    {
                        m_currentReconnectRequest = null;
                    }
                }
                if (!ReconnectRequired(ex, asyncResult))
                {
                    asyncResult.Fault(ex);
                }
                else
                {
                    asyncResult.OperationCompleted();
                    BeginReconnectCycle(asyncResult, false);
                }
            }
            finally
            {
                if (TraceClientModuleInfo.IncludeProgramFlow)
                {
                    TraceClientModuleInfo.ProgramFlow("<= Session.OnCreateSessionComplete");
                }
            }
        }
        /// <summary>
        /// Flags the session as connected and update namespace array
        /// </summary>
        /// <param name="result"></param>
        private void OnActivateSessionComplete(IAsyncResult result)
        {
            if (TraceClientModuleInfo.IncludeProgramFlow)
            {
                TraceClientModuleInfo.ProgramFlow("=> Session.OnActivateSessionComplete");
            }
            var asyncResult = (ConnectAsyncResult)result.AsyncState;
            // Starts as true and turns false only once activation passed the stale check. If a
            // later step fails, the catch then leaves the activated session open.
            var newAuthenticationToken = true;
            try
            {
                byte[] serverNonce;
                StatusCodeCollection results;
                DiagnosticInfoCollection diagnosticInfos;
                asyncResult.Session.EndActivateSession(result, out serverNonce, out results, out diagnosticInfos);
                if ((m_state != State.Connecting && m_state != State.Reconnecting) || asyncResult.IsCompleted ||
                    asyncResult.ConnectCounter < m_connectCounter)
                {
                    throw new StatusException(StatusCodes.BadOperationAbandoned);
                }
                newAuthenticationToken = false;
                // After the first success, ReconnectRequired follows AutomaticReconnect instead of
                // RetryInitialConnect, and EndConnect timeouts are no longer silent.
                m_connectedOnce = true;
                asyncResult.ServerNonce = serverNonce;
                bool statusChanged = false;
                lock (m_lock)
                {
                    // Session fields are replaced as one set under m_lock, and only when a
                    // SessionId exists. The state change to Connected happens outside the lock.
                    statusChanged = !NodeId.IsNull(asyncResult.SessionId);
                    if (statusChanged)
                    {
                        m_authenticationToken = asyncResult.AuthenticationToken;
                        m_sessionId = asyncResult.SessionId;
                        m_revisedSessionTimeout = asyncResult.RevisedSessionTimeout;
                        m_serverNonce = asyncResult.ServerNonce;
                        m_serverCertificate = asyncResult.ServerCertificate;
                        m_serverCertificateChain = asyncResult.ServerCertificateChain;
                        m_serverEndpoints = asyncResult.ServerEndpoints;
                        m_serverSoftwareCertificates = asyncResult.ServerSoftwareCertificates;
                        m_maxRequestMessageSize = asyncResult.MaxRequestMessageSize;
                        m_session = asyncResult.Session;
                        if (TraceClientModuleInfo.IncludeData)
                        {
                            TraceBlock block = TraceClientModuleInfo.StartDataBlock();
                            TraceClientModuleInfo.Data(block, "Session.Connected {");
                            TraceClientModuleInfo.Data(block, "   SessionId = {0}", m_sessionId);
                            TraceClientModuleInfo.Data(block, "   AuthenticationToken = {0}", m_authenticationToken);
                            TraceClientModuleInfo.Data(block, "   ServerNonce = {0}", m_serverNonce);
                            TraceClientModuleInfo.Data(block, "   ServerCertificate = {0}", m_serverCertificate);
                            TraceClientModuleInfo.Data(block, "}");
                            TraceClientModuleInfo.EndDataBlock(block);
                        }
                        if (m_session != null)
                        {
                            // The close handler is attached to each newly activated channel.
                            // TransportChannel_Closed ignores events from any channel other than
                            // the current one.
                            m_session.TransportChannel.Closed += TransportChannel_Closed;
                        }
                    }
                }
                if (statusChanged)
                {
                    ChangeSessionState(State.Connected);
                }
                // The order matters: OnReadNamespaceArrayComplete reads values[0] as the namespace
                // array and values[1] as the server array.
                var nodesToRead = new ReadValueIdCollection();
                nodesToRead.Add(new ReadValueId
                {
                    NodeId = VariableIds.Server_NamespaceArray,
                    AttributeId = Attributes.Value
                });
                nodesToRead.Add(new ReadValueId
                {
                    NodeId = VariableIds.Server_ServerArray,
                    AttributeId = Attributes.Value
                });
                // A max age of 0 with no timestamps. The connect operation travels as AsyncState
                // so the read callback can finish it.
                BeginRead(
                    nodesToRead,
                    0,
                    TimestampsToReturn.Neither,
                    null,
                    OnReadNamespaceArrayComplete,
                    asyncResult);
            }
            catch (Exception ex)
            {
                if (asyncResult.ConnectCounter < m_connectCounter)
                {
                    asyncResult.Fault(ex);
                    return;
                }
                TraceClientModuleInfo.Error(ex, "Error during OnActivateSessionComplete.");
                // The server session is closed only when activation itself failed. After a
                // successful activation the token stays in use.
                if (newAuthenticationToken)
                {
                    CloseSessionOnFailedActivate(asyncResult.Session, asyncResult.AuthenticationToken);
                    m_authenticationToken = asyncResult.AuthenticationToken = null;
                    m_serverNonce = asyncResult.ServerNonce = null;
                }
                lock (m_lock)
                {
                    if (m_currentReconnectRequest == asyncResult)
                    {
                        m_currentReconnectRequest = null;
                    }
                }
                var reconnectAsyncResult = asyncResult as ReconnectAsyncResult;
                if (reconnectAsyncResult != null)
                {
                    var statusException = ex as StatusException;
                    if (statusException != null)
                    {
                        // Retry once with a server certificate update when a reconnect fails with
                        // BadIdentityTokenInvalid for a user-name identity on an unsecured
                        // endpoint. Setting ServerCertificateUpdateRequired limits this path to
                        // one retry per ReconnectAsyncResult. The comparison uses CodeBits so flag
                        // bits in the status do not block the match.
                        if (statusException.StatusCode.CodeBits == StatusCodes.BadIdentityTokenInvalid &&
                            UserIdentity != null &&
                            UserIdentity.IdentityType == UserIdentityType.UserName &&
                            reconnectAsyncResult.Endpoint.SecurityMode == MessageSecurityMode.None &&
                            (!reconnectAsyncResult.ServerCertificateUpdateRequired))
                        {
                            reconnectAsyncResult.ServerCertificateUpdateRequired = true;
                            asyncResult.OperationCompleted();
                            BeginReconnectCycle(asyncResult, true);
                            return;
                        }
                    }
                }
                // This runs only when the certificate retry branch above was not taken.
                if (!ReconnectRequired(ex, asyncResult))
                {
                    asyncResult.Fault(ex);
                }
                else
                {
                    asyncResult.OperationCompleted();
                    BeginReconnectCycle(asyncResult, false);
                }
            }
            finally
            {
                if (TraceClientModuleInfo.IncludeProgramFlow)
                {
                    TraceClientModuleInfo.ProgramFlow("<= Session.OnActivateSessionComplete");
                }
            }
        }

        /// <summary>
        /// Handles closed event of the TransportChannel
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TransportChannel_Closed(object sender, ConnectionStateChangeEventArgs e)
        {
            if (TraceStackModuleInfo.IncludeProgramFlow)
            {
                TraceStackModuleInfo.ProgramFlow("=> Session.TransportChannel_Closed");
            }
            try
            {
                // Channel closes while connecting, reconnecting or disconnecting are ignored,
                // because those flows handle failures themselves.
                if (m_state != State.Connected)
                {
                    return;
                }
                // Only the channel of the current m_session counts. Close events from the channels
                // of earlier sessions are dropped.
                if (!ReferenceEquals(sender, m_session.TransportChannel))
                {
                    return;
                }
                // With AutomaticReconnect, a close status not listed as a stop code reports
                // ConnectionErrorClientReconnect and starts a cycle with no connect operation
                // attached.
                if (AutomaticReconnect && !StopReconnectOnStatusCode(e.Error))
                {
                    RaiseConnectionStatusUpdateEvent(ServerConnectionStatus.ConnectionErrorClientReconnect, e.Error);
                    if (TraceClientModuleInfo.IncludeWarning)
                    {
                        TraceClientModuleInfo.Warning("TransportChannel closed for Session {0}. Start Reconnect.", m_sessionId);
                    }
                    BeginReconnectCycle(null, true);
                    return;
                }
                // Otherwise the session becomes Disconnected and its subscriptions are cleaned up
                // with the Delete policy.
                RaiseConnectionStatusUpdateEvent(ServerConnectionStatus.Disconnected, e.Error);
                if (TraceClientModuleInfo.IncludeWarning)
                {
                    TraceClientModuleInfo.Warning("TransportChannel closed for Session {0}. Disconnected.", m_sessionId);
                }
                ChangeSessionState(State.Disconnected);
                ChangeSubscriptionStatusAfterDisconnect(SubscriptionCleanupPolicy.Delete);
            }
            finally
            {
                if (TraceStackModuleInfo.IncludeProgramFlow)
                {
                    TraceStackModuleInfo.ProgramFlow("<= Session.TransportChannel_Closed");
                }
            }
        }



        /// <summary>
        /// Tries to close a session when it could not be activated.
        /// </summary>
        /// <param name="session"></param>
        /// <param name="authenticationToken"></param>
        private void CloseSessionOnFailedActivate(SessionClient session, NodeId authenticationToken)
        {
            try
            {
                // The log line checks each link for null, so an incomplete session still logs
                // "(unknown)" instead of failing.
                TraceClientModuleInfo.Info("CLOSE SESSION ON FAIL [{0}]", (session != null && session.TransportChannel != null && session.TransportChannel.EndpointDescription != null) ? session.TransportChannel.EndpointDescription.EndpointUrl : "(unknown)");
                // activate session failed so close session anyway
                var header = GetRequestHeader(DefaultRequestSettings);
                // A short 5000 ms hint keeps this cleanup from blocking for long on a server that
                // no longer responds.
                header.TimeoutHint = 5000;
                header.AuthenticationToken = authenticationToken;
                // Any exception, including a null session, is swallowed so that cleanup never
                // hides the error that caused it.
                session.CloseSession(header, true);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Updates the namespace table
        /// </summary>
        /// <param name="result"></param>
        private void OnReadNamespaceArrayComplete(IAsyncResult result)
        {
            if (TraceClientModuleInfo.IncludeProgramFlow)
            {
                TraceClientModuleInfo.ProgramFlow("=> Session.OnReadNamespaceArrayComplete(SessionId={0})", m_sessionId);
            }
            // The read result carries either a connect operation or a reactivation as its state.
            // Each cast yields null for the other type.
            var asyncResult = (ReadAsyncResult)result;
            var connectResult = asyncResult.AsyncState as ConnectAsyncResult;
            var reactivateResult = asyncResult.AsyncState as ReactivateAsyncResult;
            try
            {
                var values = EndRead(result);
                // If the session was replaced while the read was in flight, no tables are
                // installed. The finally block still runs on these early returns.
                if (connectResult != null)
                {
                    if (m_session != connectResult.Session)
                    {
                        return;
                    } 
                }
                else if (reactivateResult != null && m_session != reactivateResult.Session)
                {
                    return;
                }

                // A null array leaves the existing table in place, but m_currentNamespaceTable is
                // refreshed from NamespaceUris either way.
                var namespaceUris = values[0].GetValue<string[]>(null);
                if (namespaceUris != null)
                {
                    m_session.MessageContext.NamespaceUris = new NamespaceTable(namespaceUris);
                }
                m_currentNamespaceTable = NamespaceUris;

                var serverUris = values[1].GetValue<string[]>(null);

                if (serverUris != null)
                {
                    m_session.MessageContext.ServerUris = new StringTable(serverUris);
                }
            }
            catch (Exception ex)
            {
                // A read failure for a replaced session faults the read result. For the current
                // session the failure is only logged, and the connect still completes in finally.
                if (asyncResult.Session != m_session)
                {
                    asyncResult.Fault(ex);
                    return;
                }
                TraceClientModuleInfo.Error(ex, "Could not fetch namespace array from the server.");
            }
            finally
            {
                // The previous status is captured so the event can report both the old and the new
                // value.
                var oldStatus = ConnectionStatus;
                ConnectionStatus = ServerConnectionStatus.Connected;
                // Completing the connect operation here is what releases a caller waiting in
                // EndConnect, so the namespace read always ends the chain, successful or not.
                if (connectResult != null)
                {
                    // the session is now connected
                    connectResult.OperationCompleted();
                }

                RaiseConnectionStatusUpdateEvent(ServerConnectionStatus.Connected, oldStatus, StatusCodes.Good);

                if (TraceClientModuleInfo.IncludeProgramFlow)
                {
                    TraceClientModuleInfo.ProgramFlow("<= Session.OnReadNamespaceArrayComplete");
                }
            }
        }

        #region Reconnection handling
        /// <summary>
        /// Checks if the client should automatically reconnect when a session throws an error
        /// </summary>
        /// <param name="e"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        private bool ReconnectRequired(Exception e, ConnectAsyncResult result)
        {
            // A license failure never leads to a reconnect, whatever the other settings.
            if (e is ApplicationLicenseException)
            {
                // Client License is invalid
                return false;
            }

            // Once a disconnect or dispose has started, no reconnect is attempted.
            if (m_state == State.Disconnected || m_state == State.Disconnecting || m_state == State.Disposed)
            {
                return false;
            }
            bool reconnectRequired = false;

            // Before the first success, RetryInitialConnect decides, and a null operation counts
            // as a retry. For example, a first connect with RetryInitialConnect=true and
            // AutomaticReconnect=false returns true, and stop codes are not consulted.
            if (m_connectedOnce)
            {
                reconnectRequired = AutomaticReconnect;
            }
            else
            {
                reconnectRequired = (result != null) ? result.RetryInitialConnect : true;
            }
            
            // Stop status codes are consulted only when AutomaticReconnect is on, and only for
            // StatusExceptions.
            if (AutomaticReconnect)
            {
                StatusException se = e as StatusException;
                if (se != null && StopReconnectOnException(se))
                {
                    reconnectRequired = false;
                }
            }
            // close all tcp connections that might still be connected
            if (!reconnectRequired && result != null)
            {
                if (result.Discovery != null)
                {
                    result.Discovery.Dispose();
                    result.Discovery = null;
                }
                if (result.Session != null)
                {
                    result.Session.Dispose();
                    result.Session = null;
                }
            }
            return reconnectRequired;
        }
        
        /// <summary>
        /// Determines if the automatic reconnect loop should be stopped after a status exception 
        /// (not only for the initial connect but also for a reconnection loop).
        /// This method can be overridden to insert application specific logic.
        /// </summary>
        protected virtual bool StopReconnectOnException(StatusException se)
        {
            // The default defers to StopReconnectOnStatusCode, the same test
            // TransportChannel_Closed applies to the close status.
            return StopReconnectOnStatusCode(se.StatusCode);
        }
        #endregion

        #endregion
    }
}
