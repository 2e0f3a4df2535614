/*
 * Sends batched node registration and unregistration requests, reactivates the session on a new
 * transport, and creates subscriptions, all through asynchronous begin/callback pairs on the
 * transport held in m_session. For batched operations an async result object carries the input
 * list, a cursor (CurrentIndex), the current chunk and a results list. A private Begin method
 * sends one chunk, and its completion callback either appends results and sends the next chunk or
 * completes or faults the async result. Every callback compares the transport captured in
 * ar.Session with m_session, so swapping or clearing m_session abandons requests still in flight.
 * Reactivation drops the old transport and publish state under m_lock, activates on a freshly
 * created SessionClient and, on success, installs it as m_session, reactivates every subscription
 * in m_subscriptions and rereads the namespace and server arrays. On failure it faults, starts a
 * full reconnect cycle, or only disposes the result.
 */
#region Using Directives
using System;
using System.Threading.Tasks;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Collections.Generic;

using NormeTra.UaBase;
#endregion
 
namespace NormeTra.UaClient
{
    /// <summary>
    /// Manages a session with a server.
    /// </summary>
    public partial class Session : IDisposable, IMapperContext
    {
        #region RegisterNodes Async Methods
        /// <summary>
        /// Registers the nodes for optimized repeated access.
        /// </summary>
        /// <param name="result">The result.</param>
        public List<NodeId> EndRegisterNodes(IAsyncResult result)
        {
            // Every trace call in this file is wrapped in a flag check, so the message arguments
            // are only evaluated when that trace level is enabled.
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.EndRegisterNodes(SessionId={0})", m_sessionId);
            }

            // The try/finally writes the exit trace even when waiting for the operation throws.
            try
            {
                // wait for completion.
                AsyncResultBase.WaitForComplete(result);
                // The cast requires a register-nodes async result. Results holds the ids appended
                // chunk by chunk in OnRegisterNodesComplete, in the same order as the requested
                // nodes.
                return ((RegisterNodesAsyncResult)result).Results;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.EndRegisterNodes");
                }
            }
        }

        /// <summary>
        /// Issues the RegisterNodes request.
        /// </summary>
        /// <param name="ar">The ar.</param>
        private void BeginRegisterNodes(RegisterNodesAsyncResult ar)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.BeginRegisterNodes(SessionId={0})", m_sessionId);
            }
            try
            {
                // The same chunk collection is reused for every request, so it is emptied before
                // the next batch is gathered.
                ar.CurrentNodesToAdd.Clear();

                // The loop resumes at CurrentIndex, the number of nodes already sent. CurrentIndex
                // is advanced together with each Add, so the next call continues exactly where
                // this chunk stopped.
                for (int ii = ar.CurrentIndex; ii < ar.NodesToRegister.Count; ii++)
                {
                    // A MaxOperationsPerRequest of zero or less means no limit, and all remaining
                    // nodes go into one request. With a limit of 100 and 250 nodes, the three
                    // requests carry nodes 0-99, 100-199 and 200-249.
                    if ((ar.RequestSettings.MaxOperationsPerRequest > 0 && ar.RequestSettings.MaxOperationsPerRequest <= ar.CurrentNodesToAdd.Count))
                    {
                        break;
                    }

                    ar.CurrentNodesToAdd.Add(ar.NodesToRegister[ii]);
                    ar.CurrentIndex++;
                }
                var requestHeader = GetRequestHeader(ar.RequestSettings);

                if (TraceBase<TraceClientModuleInfo>.IncludeData)
                {
                    // The range is derived from the cursor after the chunk was filled: with
                    // CurrentIndex at 200 and 100 nodes in the chunk, it logs [100 - 199].
                    TraceBase<TraceClientModuleInfo>.Data("-- Register {0} nodes [{1} - {2}]", ar.CurrentNodesToAdd.Count, ar.CurrentIndex - ar.CurrentNodesToAdd.Count, ar.CurrentIndex - 1);
                }

                // The request goes to the transport captured in ar.Session rather than m_session,
                // so the callback can tell whether the transport was replaced meanwhile. ar
                // travels as the state object, and the callback recovers it from AsyncState.
                ar.Session.BeginRegisterNodes(
                    requestHeader,
                    ar.CurrentNodesToAdd,
                    OnRegisterNodesComplete,
                    ar);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.BeginRegisterNodes");
                }
            }
        }

        /// <summary>
        /// Handles a response to a RegisterNodes request.
        /// </summary>
        /// <param name="result">The result.</param>
        private void OnRegisterNodesComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.OnRegisterNodesComplete(SessionId={0})", m_sessionId);
            }
            // The async result is recovered before the try block so the catch below can fault it.
            RegisterNodesAsyncResult ar = (RegisterNodesAsyncResult)result.AsyncState;

            try
            {
                // complete the request.
                NodeIdCollection registeredNodeIds;
                // Completing the call on the same transport that sent it raises any service or
                // transport error here, which the catch turns into a fault of the whole operation.
                ar.Session.EndRegisterNodes(
                    result,
                    out registeredNodeIds);

                // check if query was aborted.
                if (ar.Session != m_session)
                {
                    // m_session no longer matches when BeginReactivate has disposed and cleared it
                    // or another transport was installed. These results belong to a transport that
                    // is no longer current, so the operation is abandoned with
                    // BadOperationAbandoned instead of continuing with further chunks.
                    ar.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // validate response.
                ClientBase.ValidateResponse(registeredNodeIds, ar.CurrentNodesToAdd);

                // add the results.
                for (int ii = 0; ii < registeredNodeIds.Count; ii++)
                {
                    // Ids are appended in chunk order, so Results[i] corresponds to
                    // NodesToRegister[i] across all chunks.
                    ar.Results.Add(registeredNodeIds[ii]);
                }

                // trigger callback if complete.
                if (ar.Results.Count >= ar.NodesToRegister.Count)
                {
                    // The operation completes once as many ids as requested nodes have been
                    // collected. Otherwise the next chunk is sent from CurrentIndex. With 250
                    // nodes and a limit of 100, this happens after the third response.
                    ar.OperationCompleted();
                    return;
                }

                // begin next operation.
                BeginRegisterNodes(ar);
            }
            catch (Exception e)
            {
                // Any failure, including one from ValidateResponse or from sending the next chunk,
                // faults the whole operation rather than only the current chunk.
                ar.Fault(e);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnRegisterNodesComplete");
                }
            }
        }
        #endregion

        #region UnregisterNodes Sync Methods
        /// <summary>
        /// Unregisters a set of nodes that were previously registered.
        /// </summary>
        /// <param name="nodesToUnregister">The nodes to unregister.</param>
        /// <param name="settings">The settings.</param>
        public void UnregisterNodes(
            IList<NodeId> nodesToUnregister,
            RequestSettings settings)
        {
            IAsyncResult result = null;

            // Synchronous form: no callback or user state is passed, and EndUnregisterNodes blocks
            // until every chunk has finished or the operation has faulted.
            result = BeginUnregisterNodes(
                nodesToUnregister,
                settings,
                null,
                null);

            EndUnregisterNodes(result);
        }
        #endregion

        #region UnregisterNodes Async Methods
        /// <summary>
        /// Unregisters a set of nodes that were previously registered.
        /// </summary>
        /// <param name="nodesToUnregister">The nodes to unregister.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="callback">The method to call when the operation completes.</param>
        /// <param name="userData">The caller defined state object.</param>
        public IAsyncResult BeginUnregisterNodes(
            IList<NodeId> nodesToUnregister,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            // The count is guarded against null because this trace runs before the null argument
            // check below.
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.BeginUnregisterNodes(Count={0}, SessionId={1})", nodesToUnregister != null ? nodesToUnregister.Count : 0, m_sessionId);
            }

            try
            {
                // check the connection state.
                CheckSessionState(State.Connected);

                if (nodesToUnregister == null)
                {
                    throw new ArgumentNullException("nodesToUnregister");
                }

                // restore the default request settings.
                var requestHeader = GetRequestHeader(settings);

                // The header's TimeoutHint becomes the async result's timeout. Null settings fall
                // back to DefaultRequestSettings because the chunk loop reads
                // MaxOperationsPerRequest from them. The current transport is captured here for
                // the later abandonment check, and Results is presized to the node count.
                var ar = new UnregisterNodesAsyncResult(callback, userData, (int)requestHeader.TimeoutHint) {
                    Session = m_session,
                    RequestSettings = (settings == null)? DefaultRequestSettings : settings,
                    NodesToUnregister = nodesToUnregister,
                    CurrentNodesToUnregister = new NodeIdCollection(),
                    Results = new List<StatusCode>(nodesToUnregister.Count)
                };
                // begin processing.
                BeginUnregisterNodes(ar);
                // return result.
                return ar;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.BeginUnregisterNodes");
                }
            }
        }

        /// <summary>
        /// Unregisters a set of nodes that were previously registered.
        /// </summary>
        /// <param name="result">The result.</param>
        public void EndUnregisterNodes(IAsyncResult result)
        {
            // Nothing is returned because every successfully unregistered node is only recorded as
            // Good; a fault stored on the result surfaces from the wait.
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.EndUnregisterNodes(SessionId={0})", m_sessionId);
            }

            try
            {
                // wait for completion.
                AsyncResultBase.WaitForComplete(result);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.EndUnregisterNodes");
                }
            }
        }

        /// <summary>
        /// Issues the UnregisterNodes request.
        /// </summary>
        /// <param name="ar">The result.</param>
        private void BeginUnregisterNodes(UnregisterNodesAsyncResult ar)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.BeginUnregisterNodes(SessionId={0})", m_sessionId);
            }
            try
            {
                // The chunk collection is cleared first because it is shared by all requests of
                // this operation.
                ar.CurrentNodesToUnregister.Clear();

                // CurrentIndex is advanced with each Add, so the next call resumes after the last
                // node sent.
                for (int ii = ar.CurrentIndex; ii < ar.NodesToUnregister.Count; ii++)
                {
                    // A limit of zero or less sends everything in one request. Otherwise each
                    // request stops at MaxOperationsPerRequest nodes: a limit of 2 and 5 nodes
                    // gives the requests 0-1, 2-3 and 4.
                    if (ar.RequestSettings.MaxOperationsPerRequest > 0 && ar.RequestSettings.MaxOperationsPerRequest <= ar.CurrentNodesToUnregister.Count)
                    {
                        break;
                    }

                    ar.CurrentNodesToUnregister.Add(ar.NodesToUnregister[ii]);
                    ar.CurrentIndex++;
                }
                var requestHeader = GetRequestHeader(ar.RequestSettings);

                if (TraceBase<TraceClientModuleInfo>.IncludeData)
                {
                    // The logged range is computed back from the advanced cursor, as in the
                    // register path.
                    TraceBase<TraceClientModuleInfo>.Data("-- Unregister {0} nodes [{1} - {2}]", ar.CurrentNodesToUnregister.Count, ar.CurrentIndex - ar.CurrentNodesToUnregister.Count, ar.CurrentIndex - 1);
                }

                // Sent on the captured transport with ar as state, so OnUnregisterNodesComplete
                // can detect a swapped transport and continue with the next chunk.
                ar.Session.BeginUnregisterNodes(
                    requestHeader,
                    ar.CurrentNodesToUnregister,
                    OnUnregisterNodesComplete,
                    ar);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.BeginUnregisterNodes");
                }
            }
        }

        /// <summary>
        /// Handles a response to an UnregisterNodes request.
        /// </summary>
        /// <param name="result">The result.</param>
        private void OnUnregisterNodesComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.OnUnregisterNodesComplete(SessionId={0})", m_sessionId);
            }

            // Recovered before the try block so the catch can fault the operation.
            UnregisterNodesAsyncResult ar = (UnregisterNodesAsyncResult)result.AsyncState;

            try
            {
                // complete the request.
                ar.Session.EndUnregisterNodes(result);

                // check if query was aborted.
                if (ar.Session != m_session)
                {
                    // The transport was replaced or cleared while the request was in flight, so
                    // the remaining chunks are not sent and the operation is abandoned.
                    ar.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // get the results.
                for (int ii = 0; ii < ar.CurrentNodesToUnregister.Count; ii++)
                {
                    // The transport's EndUnregisterNodes yields no per-node codes here, so each
                    // node in the chunk is recorded as Good once the call returned without
                    // throwing. Results therefore counts the nodes sent so far.
                    ar.Results.Add(StatusCodes.Good);
                }

                // trigger callback if complete.
                if (ar.Results.Count >= ar.NodesToUnregister.Count)
                {
                    // With an empty input list, the first request carries no nodes, and if it
                    // returns without error, 0 >= 0 completes the operation at once.
                    ar.OperationCompleted();
                    return;
                }

                // begin next operation.
                BeginUnregisterNodes(ar);
            }
            catch (Exception e)
            {
                // An error in any chunk faults the whole operation, and no further chunks are
                // sent.
                ar.Fault(e);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnUnregisterNodesComplete");
                }
            }
        }
        #endregion

        #region Reactivate Async Methods
        /// <summary>
        /// Begins the reactivate.
        /// </summary>
        /// <param name="result">The result.</param>
        private void BeginReactivate(ReactivateAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                // The format string places SessionId in {0} and ConnectCounter in {1}, matching
                // the argument order rather than the order of the text.
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.BeginReactivate(ConnectCounter={1}, SessionId={0})", m_sessionId, result.ConnectCounter);
            }

            try
            {
                // cancel any existing activation.
                lock (m_lock)
                {
                    // Disposing and clearing the old transport under m_lock makes every in-flight
                    // callback see ar.Session != m_session and abandon its request.
                    if (m_session != null)
                    {
                        m_session.Dispose();
                        m_session = null;
                    }

                    // Queued publish requests and the publish flag belong to the old transport, so
                    // they are reset together under the same lock.
                    m_publishRequests.Clear();
                    m_publishQueue.Clear();
                    m_publishThreadActive = false;
                    // Recording this result marks a reconnect as in progress. It is cleared later
                    // only by this same result, because every clearing site checks ReferenceEquals
                    // and so leaves a newer attempt in place.
                    m_currentReconnectRequest = result;
                }

                // check if the session has been disposed already.
                if (m_state == State.Disposed || m_state == State.Disposing || m_state == State.Disconnecting)
                {
                    // When the session is being disposed or disconnected, the attempt stops after
                    // the old transport was dropped; this method neither completes nor faults the
                    // result in that case.
                    return;
                }

                var requestHeader = GetRequestHeader(result.RequestSettings);

                // A new SessionClient is created for each attempt. It stays in result.Session
                // until activation succeeds and it becomes m_session, or it is disposed in the
                // failure path of OnReactivateSessionComplete.
                result.Session = SessionClient.Create(
                  Application,
                  result.Endpoint,
                  GetEndpointConfiguration(result.RequestSettings),
                  m_threadPool, m_connectionGroup, (int)requestHeader.TimeoutHint);

                // The current namespace table is carried over, so the new transport encodes with
                // the same namespace indexes until the namespace array is reread after activation.
                result.Session.MessageContext.NamespaceUris = m_currentNamespaceTable;

                SignatureData clientSignature = null;
                UserIdentityToken identityToken = null;
                SignatureData userTokenSignature = null;

                // A client signature is only computed when the endpoint uses message security. It
                // is built from the server certificate and nonce held by the result.
                if (result.Endpoint.SecurityMode != MessageSecurityMode.None)
                {
                    clientSignature = GetClientSignature(result.Endpoint.SecurityPolicyUri, result.ServerCertificate, result.ServerNonce);
                }

                // The user identity token is built for every security mode; its signature comes
                // back through the out parameter and is sent alongside it.
                identityToken = GetUserIdentityToken(UserIdentity, result.Endpoint, result.ServerCertificate, result.ServerNonce, out userTokenSignature);

                // No software certificates are sent, and a null PreferredLocales becomes an empty
                // locale list rather than a null argument.
                result.Session.BeginActivateSession(
                    requestHeader,
                    clientSignature,
                    new SignedSoftwareCertificateCollection(),
                    PreferredLocales != null ? new StringCollection(PreferredLocales) : new StringCollection(),
                    new ExtensionObject(identityToken),
                    userTokenSignature,
                    OnReactivateSessionComplete,
                    result);
            }
            catch (Exception e)
            {
                // A result whose ConnectCounter is below m_connectCounter belongs to a superseded
                // attempt, for example counter 3 while m_connectCounter is 4. It is only faulted:
                // no error trace, no change to m_currentReconnectRequest and no reconnect check.
                if (result.ConnectCounter < m_connectCounter)
                {
                    result.Fault(e);
                    return;
                }

                TraceBase<TraceClientModuleInfo>.Error(e, "Error during BeginReactivate (SessionName {0}).", SessionName);

                // For the current attempt the in-progress marker is released, but only if it still
                // points at this result.
                lock (m_lock)
                {
                    // indicate that the reconnect is no longer in progress.
                    if (object.ReferenceEquals(m_currentReconnectRequest, result))
                    {
                        m_currentReconnectRequest = null;
                    }
                }

                // The result is faulted only when ReconnectRequired returns false; when it returns
                // true, the result is left pending here.
                if (!ReconnectRequired(e, null))
                {
                    result.Fault(e);
                }
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.BeginReactivate");
                }
            }
        }

        /// <summary>
        /// Called when an Reactivate completes.
        /// </summary>
        /// <param name="result">The result.</param>
        private void OnReactivateComplete(IAsyncResult result)
        {
            // Completion callback for a reactivate result. Success needs no further work here, and
            // only a failure changes state.
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.OnReactivateComplete(SessionId={0})", m_sessionId);
            }

            try
            {
                // wait for completion.
                AsyncResultBase.WaitForComplete(result);
            }
            catch (Exception e)
            {
                TraceBase<TraceClientModuleInfo>.Error(e, "Error during EndReactivate.");

                // When the failure does not lead to another reconnect, the session is marked
                // Disconnected and the status change is both raised as an event and logged.
                if (!ReconnectRequired(e, null))
                {
                    ChangeSessionState(State.Disconnected);

                    RaiseConnectionStatusUpdateEvent(ServerConnectionStatus.Disconnected, 0);
                    TraceBase<TraceClientModuleInfo>.Info("CONNECTION STATUS CHANGED: Disconnected (ReactivateComplete)");
                }
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.OnReactivateComplete");
                }
            }
        }

        /// <summary>
        /// Called when an ActivateSession completes.
        /// </summary>
        /// <param name="result">The result.</param>
        private void OnReactivateSessionComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.OnReactivateSessionComplete(SessionId={0})", m_sessionId);
            }
            // The state object is the ReactivateAsyncResult passed to BeginActivateSession in
            // BeginReactivate.
            ReactivateAsyncResult ar = (ReactivateAsyncResult)result.AsyncState;

            try
            {
                byte[] serverNonce;
                StatusCodeCollection results;
                DiagnosticInfoCollection diagnosticInfos;
                // ActivateSession is completed on the new transport. A server or transport error
                // thrown here reaches the catch while ar.Session is not yet m_session, so that
                // transport is disposed there.
                ar.Session.EndActivateSession(result, out serverNonce, out results, out diagnosticInfos);

                lock (m_lock)
                {
                    // check if aborted.
                    if (m_state != State.Reactivating || ar.IsCompleted || ar.ConnectCounter < m_connectCounter)
                    {
                        throw new StatusException(StatusCodes.BadOperationAbandoned);
                    }

                    // indicate that the reconnect is no longer in progress.
                    if (object.ReferenceEquals(m_currentReconnectRequest, ar))
                    {
                        m_currentReconnectRequest = null;
                    }

                    // save the authentication token.
                    m_authenticationToken = ar.AuthenticationToken;
                    // The session keeps the identity stored on the result: the authentication
                    // token and session id are taken from ar, not from this response.
                    m_sessionId = ar.SessionId;

                    // save the server nonce and certificate.
                    m_serverNonce = ar.ServerNonce = serverNonce;
                    // The nonce is stored on ar as well as in m_serverNonce, so the result carries
                    // the nonce returned by this activation.
                    m_serverCertificate = ar.ServerCertificate;
                    m_serverCertificateChain = ar.ServerCertificateChain;

                    // use the new communication session.
                    m_session = ar.Session;

                    if (TraceBase<TraceClientModuleInfo>.IncludeData)
                    {
                        TraceBlock block = TraceBase<TraceClientModuleInfo>.StartDataBlock();

                        TraceBase<TraceClientModuleInfo>.Data(block, "Session.Reactivated {");
                        TraceBase<TraceClientModuleInfo>.Data(block, "   SessionId = {0}", m_sessionId);
                        // Only the presence of the token is traced; its value is masked.
                        TraceBase<TraceClientModuleInfo>.Data(block, "   AuthenticationToken = {0}", m_authenticationToken != null ? "***" : "(null)");
                        TraceBase<TraceClientModuleInfo>.Data(block, "   ServerNonce = {0}", (ByteString)m_serverNonce);
                        TraceBase<TraceClientModuleInfo>.Data(block, "   ServerCertificate = {0}", m_serverCertificate);
                        TraceBase<TraceClientModuleInfo>.Data(block, "}");

                        TraceBase<TraceClientModuleInfo>.EndDataBlock(block);
                    }
                }

                // update the session state.
                ChangeSessionState(State.Connected);

                // reactivate subscriptions.
                List<Subscription> subscriptions = null;

                lock (m_lock)
                {
                    // Subscriptions are copied under the lock and reactivated outside it, so
                    // Subscription.Reactivate never runs while m_lock is held and later changes to
                    // m_subscriptions do not disturb the loop.
                    subscriptions = new List<Subscription>(m_subscriptions.Values);
                }

                for (int ii = 0; ii < subscriptions.Count; ii++)
                {
                    subscriptions[ii].Reactivate(ar.RequestSettings);
                }

                // trigger a complete event to the caller.  the caller can ignore this and wait for the Connected
                // event if they choose.
                ar.OperationCompleted();

                // Read NamespaceUris and ServerUris after Activate, because these do not need to be secured
                // and they may have been changed during a reconnect due to a server restart.
                var nodesToRead = new ReadValueIdCollection();
                // Both array values are read in one request, after the caller has been notified,
                // so a failure of this read does not affect the reactivation result.
                nodesToRead.Add(new ReadValueId() { NodeId = VariableIds.Server_NamespaceArray, AttributeId = Attributes.Value });
                nodesToRead.Add(new ReadValueId() { NodeId = VariableIds.Server_ServerArray, AttributeId = Attributes.Value });
                // An exception thrown while starting the read reaches the catch with this
                // transport already current, so it is only logged.
                BeginRead(nodesToRead, 0, TimestampsToReturn.Neither, null, OnReadNamespaceArrayComplete, ar);
            }
            catch (Exception e)
            {
                // Once this transport has become the current session, the activation succeeded and
                // the session is kept; only the completion of the request remains.
                bool isCurrentSession;

                lock (m_lock)
                {
                    // isCurrentSession is true only after m_session was set to this transport
                    // above. Errors from the state change, subscription reactivation or starting
                    // the read therefore only get logged, and ar is completed if it has not been
                    // already.
                    isCurrentSession = ar.Session != null && object.ReferenceEquals(ar.Session, m_session);
                }

                if (isCurrentSession)
                {
                    TraceBase<TraceClientModuleInfo>.Error(e, "Error after session was reactivated.");

                    if (!ar.IsCompleted)
                    {
                        ar.OperationCompleted();
                    }

                    return;
                }

                // Otherwise the transport made for this attempt is disposed, since it never
                // became the current session.
                ar.Session.Dispose();
                // The result drops its reference to the disposed transport.
                ar.Session = null;

                // A superseded attempt is faulted directly and deliberately leaves
                // m_currentReconnectRequest alone, as the trace text states.
                if (ar.ConnectCounter < m_connectCounter)
                {
                    TraceBase<TraceClientModuleInfo>.Error(e, "Error during OnReactivateSessionComplete. m_currentReconnectRequest NOT cleared.");
                    ar.Fault(e);
                    return;
                }

                TraceBase<TraceClientModuleInfo>.Error(e, "Error during OnReactivateSessionComplete.");

                lock (m_lock)
                {
                    // indicate that the reconnect is no longer in progress.
                    if (object.ReferenceEquals(m_currentReconnectRequest, ar))
                    {
                        // The marker is released only if no newer attempt replaced it.
                        m_currentReconnectRequest = null;
                    }
                }

                // the additional reconnect may not be required if the cause of the exception
                // was received while waiting for the callback.
                if(!ReconnectRequired(e, null))
                {
                    // No further reconnect is needed, so the failure is reported to the caller
                    // through the result.
                    ar.Fault(e);
                    return;
                }

                // The status code is taken either from a direct StatusException or from the single
                // inner exception of an AggregateException.
                StatusException sre = e as StatusException;

                var ae = e as AggregateException;
                if (ae != null)
                {
                    // Flatten unwraps nested aggregates so a single wrapped exception can be
                    // found. With several inner exceptions sre stays null, and the code falls
                    // through to disposing the result.
                    ae = ae.Flatten();
                    if ((ae.InnerExceptions != null) && (ae.InnerExceptions.Count == 1))
                    {
                        if (ae.InnerExceptions[0] is TaskCanceledException)
                        {
                            // A cancelled task is not treated as grounds for a new session: the
                            // result is disposed without being faulted, and only a trace is
                            // written.
                            ar.Dispose();
                            TraceBase<TraceClientModuleInfo>.Error(e, "Could not reactivate session. Consider configuring a larger ReconnectTimeout. Watchdog will try again.");
                            return;
                        }
                        sre = ae.InnerExceptions[0] as StatusException;
                    }
                }

                // CreateNewSessionOnException decides whether reactivation is abandoned in favour
                // of a new session; by default that covers invalid certificate, failed security
                // checks, invalid session id, closed session and invalid application signature.
                if ((sre != null) && CreateNewSessionOnException(sre))
                {
                    // Try to update server certificate before creating a new session
                    if (sre.StatusCode.CodeBits == StatusCodes.BadSecurityChecksFailed ||
                        sre.StatusCode.CodeBits == StatusCodes.BadCertificateInvalid)
                    {
                        // Only the certificate-related codes set this flag on the result before
                        // the reconnect cycle starts with it.
                        ar.ServerCertificateUpdateReqired = true;

                    }
                    // If reactivate failed, create a new session
                    TraceBase<TraceClientModuleInfo>.Error(e, "Could not reactivate session. Attempting to reconnect.");
                    // Clearing the session id and token before changing to Connecting means the
                    // old session identity is not reused; the same result is then handed to
                    // BeginReconnectCycle.
                    m_sessionId = null;
                    m_authenticationToken = null;
                    ChangeSessionState(State.Connecting);
                    BeginReconnectCycle(ar, true);
                    return;
                }

                // For every other failure the result is disposed rather than faulted, and no new
                // attempt is started from here.
                ar.Dispose();
                TraceBase<TraceClientModuleInfo>.Error(e, "Could not reactivate session. Watchdog will try again.");
                return;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnReactivateSessionComplete");
                }
            }
        }

        /// <summary>
        /// Returns true if a new session should be created if the session cannot be reactivated
        /// </summary>
        protected virtual bool CreateNewSessionOnException(StatusException se)
        {
            // Only the code bits are compared, so other bits set on the status code do not affect
            // the match. Derived classes can override this to widen or narrow the set of codes
            // that trigger a new session.
            switch (se.StatusCode.CodeBits)
            {
                case StatusCodes.BadCertificateInvalid:
                case StatusCodes.BadSecurityChecksFailed:
                case StatusCodes.BadSessionIdInvalid:
                case StatusCodes.BadSessionClosed:
                case StatusCodes.BadApplicationSignatureInvalid:
                    return true;
            }

            return false;
        }
        #endregion

        #region CreateSubscription Async Methods
        /// <summary>
        /// Begins the process of creating a subscription.
        /// </summary>
        /// <param name="subscription">The subscription.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="userData">The user data.</param>
        internal IAsyncResult BeginCreateSubscription(
            Subscription subscription,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.BeginCreateSubscription(SessionId={0})", m_sessionId);
            }

            try
            {
                // check the connection state.
                CheckSessionState(State.Connected);

                // The header's TimeoutHint also becomes the timeout of the async result created
                // next.
                var requestHeader = GetRequestHeader(settings);
                var ar = new CreateSubscriptionAsyncResult(callback, userData, (int)requestHeader.TimeoutHint);
                ar.Session = m_session;
                // Null settings fall back to DefaultRequestSettings, as in the other operations.
                ar.RequestSettings = (settings == null)? DefaultRequestSettings : settings;
                ar.Subscription = subscription;
                // The requested priority, notification limit and enabled flag are kept on ar
                // because the create response revises only the id, interval, lifetime and
                // keep-alive; EndCreateSubscription copies these requested values into the Current
                // properties.
                ar.Priority = subscription.Priority;
                ar.MaxNotificationsPerPublish = subscription.MaxNotificationsPerPublish;
                ar.PublishingEnabled = subscription.PublishingEnabled;

                uint revisedKeepAliveCount, revisedLifetimeCounter;
                // The subscription's interval, keep-alive time and lifetime produce the revised
                // keep-alive and lifetime counts that the request carries in place of times.
                AdjustSubscriptionIntervals(subscription.PublishingInterval, subscription.MaxKeepAliveTime, subscription.Lifetime, out revisedKeepAliveCount, out revisedLifetimeCounter);
  
                // send the create values.
                ar.Session.BeginCreateSubscription(
                    requestHeader,
                    subscription.PublishingInterval,
                    revisedLifetimeCounter,
                    revisedKeepAliveCount,
                    subscription.MaxNotificationsPerPublish,
                    subscription.PublishingEnabled,
                    subscription.Priority,
                    OnCreateSubscriptionComplete,
                    ar);

                // return result.
                return ar;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.BeginCreateSubscription");
                }
            }
        }

        /// <summary>
        /// Completes the process of creating a subscription.
        /// </summary>
        /// <param name="result">The result returned from the begin method.</param>
        internal void EndCreateSubscription(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.EndCreateSubscription(SessionId={0})", m_sessionId);
            }

            try
            {
                // wait for completion.
                AsyncResultBase.WaitForComplete(result);
                // The cast only runs after the wait returned, so it sees a completed
                // create-subscription result.
                var ar = (CreateSubscriptionAsyncResult)result;

                // update the subscription.
                ar.Subscription.SubscriptionId           = ar.SubscriptionId;
                // The server-revised interval, lifetime and keep-alive time, the latter two
                // already converted to times in OnCreateSubscriptionComplete, replace the Current
                // values; priority, notification limit and enabled flag are the requested values.
                ar.Subscription.CurrentPublishingInterval     = ar.RevisedPublishingInterval;
                ar.Subscription.CurrentLifetime               = ar.RevisedLifetime;
                ar.Subscription.CurrentMaxKeepAliveTime       = ar.RevisedMaxKeepAliveTime;
                ar.Subscription.CurrentPriority               = ar.Priority;
                ar.Subscription.CurrentMaxNotificationsPerPublish = ar.MaxNotificationsPerPublish;
                ar.Subscription.CurrentPublishingEnabled      = ar.PublishingEnabled;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.EndCreateSubscription");
                }
            }
        }

        /// <summary>
        /// Handles the response to a create subscription request.
        /// </summary>
        /// <param name="result">The result.</param>
        private void OnCreateSubscriptionComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.OnCreateSubscriptionComplete(SessionId={0})", m_sessionId);
            }

            // Recovered before the try block so any failure below can fault it.
            CreateSubscriptionAsyncResult ar = (CreateSubscriptionAsyncResult)result.AsyncState;

            try
            {
                // complete the request.
                uint subscriptionId;
                double revisedPublishingInterval;
                uint revisedLifetimeInTicks, revisedMaxKeepAliveTimeInTicks;

                // Lifetime and keep-alive come back as counts of publishing intervals, not as
                // times.
                ar.Session.EndCreateSubscription(
                    result,
                    out subscriptionId,
                    out revisedPublishingInterval,
                    out revisedLifetimeInTicks,
                    out revisedMaxKeepAliveTimeInTicks);

                // check if query was aborted.
                if (ar.Session != m_session)
                {
                    // The transport changed while the request was in flight, so the subscription
                    // is neither recorded nor reported as created.
                    ar.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                TraceBase<TraceClientModuleInfo>.Info("SUBSCRIPTION CREATED: [{0}] #{1}", m_sessionId, subscriptionId);

                ar.SubscriptionId = subscriptionId;
                ar.RevisedPublishingInterval = revisedPublishingInterval;
                // Counts are turned into times by multiplying with the revised interval: a
                // lifetime count of 30 and a keep-alive count of 10 at 500 ms give 15000 ms and
                // 5000 ms.
                ar.RevisedLifetime = revisedLifetimeInTicks * revisedPublishingInterval;
                ar.RevisedMaxKeepAliveTime = revisedMaxKeepAliveTimeInTicks * revisedPublishingInterval;

                lock (m_lock)
                {
                    // The indexer replaces any entry with the same id instead of throwing. Being
                    // in m_subscriptions is what makes OnReactivateSessionComplete reactivate this
                    // subscription after a reconnect.
                    m_subscriptions[ar.SubscriptionId] = ar.Subscription;
                }

                // Completion is signalled only after the subscription is recorded, so
                // EndCreateSubscription never sees an unregistered subscription.
                ar.OperationCompleted();
            }
            catch (Exception e)
            {
                ar.Fault(e);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnCreateSubscriptionComplete");
                }
            }
        }


        #endregion

    }
}
