/*
 * Implements batched reads and writes, user changes and browsing on the client session. Each has a
 * synchronous method that calls its Begin method and then its End method, and End blocks in
 * AsyncResultBase.WaitForComplete. Read and write split their node list into batches of at most
 * MaxOperationsPerRequest, using a position stored in the async result. The private BeginRead or
 * BeginWrite sends one batch, and the matching completion handler stores the results and then
 * either completes or sends the next batch. Completion handlers abandon the operation when
 * m_session is no longer the object the operation started on. m_lock guards the server nonce and
 * identity that ChangeUser reads and updates.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

using NormeTra.UaBase;

#endregion

namespace NormeTra.UaClient
{
    public partial class Session
    {
        #region Read Methods

        /// <summary>
        /// Invokes the read function at the specified index.
        /// </summary>
        private void BeginRead(ReadAsyncResult ar)
        {
            // Every trace call is wrapped in its Include flag check, so the format arguments are
            // only built when that trace level is on.
            if (TraceBase <TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow(
                    "=> Session.BeginRead(SessionId={0})",
                    new object[] {
                        this.m_sessionId
                    });
            }

            try
            {
                // The same collection is reused for every batch, so it must be emptied first or
                // the previous batch would be sent again.
                ar.CurrentNodesToRead.Clear();

                // CurrentIndex is kept in the async result between calls, so each call continues
                // right after the last node already sent.
                for (int ii = ar.CurrentIndex; ii < ar.NodesToRead.Count; ii++)
                {
                    // A limit of zero means no limit, so every remaining node goes into one
                    // request. The check runs before each add, so a batch holds at most the limit:
                    // with a limit of 2 and 5 nodes, the batches are 0-1, 2-3 and 4.
                    if (ar.RequestSettings.MaxOperationsPerRequest != 0 &&
                        ar.RequestSettings.MaxOperationsPerRequest <= ar.CurrentNodesToRead.Count)
                    {
                        break;
                    }

                    ar.CurrentNodesToRead.Add(ar.NodesToRead[ii]);
                    // CurrentIndex moves once per node added, so it already points past this batch
                    // before the request is sent.
                    ar.CurrentIndex++;
                }

                // The header is built again for each batch from the settings stored on the async
                // result.
                RequestHeader requestHeader = GetRequestHeader(ar.RequestSettings);

                // This runs after the batch was taken and CurrentIndex advanced. It faults with
                // BadOperationAbandoned and returns before anything is sent.
                if (ar.Session == null)
                {
                    ar.Fault(new StatusException(StatusCodes.BadOperationAbandoned));
                    return;
                }

                // The range is worked back from the index. With CurrentIndex 4 and a batch of 2,
                // it logs "[2 - 3]".
                if (TraceBase<TraceClientModuleInfo>.IncludeData)
                {
                    TraceBase<TraceClientModuleInfo>.Data(
                        "-- Read {0} nodes [{1} - {2}]",
                        ar.CurrentNodesToRead.Count,
                        ar.CurrentIndex - ar.CurrentNodesToRead.Count,
                        ar.CurrentIndex - 1);
                }

                // OnReadComplete gets the same async result back through AsyncState, which carries
                // the batching position and the results collected so far.
                ar.Session.BeginRead(
                    requestHeader,
                    ar.MaxAge,
                    ar.TimestampsToReturn,
                    ar.CurrentNodesToRead,
                    OnReadComplete,
                    ar);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.BeginRead");
                }
            }
        }

        /// <summary>
        /// Handles a notification that the read has completed.
        /// Immediately starts a new operation as required.
        /// </summary>
        private void OnReadComplete(IAsyncResult result)
        {
            if (TraceBase <TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow(
                    "=> Session.OnReadComplete(SessionId={0})",
                    new object[] {
                        this.m_sessionId
                    });
            }

            // Taken before the try block so the catch below can fault the same operation.
            ReadAsyncResult ar = (ReadAsyncResult)result.AsyncState;

            try
            {
                DataValueCollection results = null;
                DiagnosticInfoCollection diagnosticInfos = null;
                // EndRead finishes the service call before the session check. An exception from it
                // goes to the catch and faults the whole read.
                ResponseHeader responseHeader = ar.Session.EndRead(result, out results, out diagnosticInfos);

                // check that the session is still valid.
                if (!Object.ReferenceEquals(ar.Session, m_session))
                {
                    // A response from a session object other than the current m_session is
                    // dropped, and the whole operation fails, including results from earlier
                    // batches.
                    ar.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // The response is checked against the current batch only, because each response
                // covers just the nodes sent in that request.
                ClientBase.ValidateResponse(results, ar.CurrentNodesToRead);
                ClientBase.ValidateDiagnosticInfos(diagnosticInfos, ar.CurrentNodesToRead);

                // replace results with error codes with clones that contain additional diagnostic information.
                for (int ii = 0; ii < results.Count; ii++)
                {
                    // ii is the position within this batch, which matches the diagnostic infos and
                    // string table of this response.
                    if (results[ii].StatusCode != StatusCodes.Good)
                    {
                        // The status code is replaced in place, so the stored value carries the
                        // diagnostics of its own node.
                        results[ii].StatusCode = new StatusCode(
                            results[ii].StatusCode,
                            ii,
                            diagnosticInfos,
                            responseHeader.StringTable);
                    }

                    // Batches go out in order and results are appended in order, so position k in
                    // Results belongs to node k of NodesToRead.
                    ar.Results.Add(results[ii]);
                }

                // check if the operation completed.
                if (ar.Results.Count >= ar.NodesToRead.Count)
                {
                    // Completes once every node has a result: with 5 nodes and a limit of 2, this
                    // happens after the third response (2+2+1). Until then, control falls through
                    // to BeginRead, which sends the next batch from inside this callback.
                    ar.OperationCompleted();
                    return;
                }

                // start another asynchronous to read the next block of values.
                BeginRead(ar);
            }
            catch (Exception e)
            {
                // Any exception, including one thrown while sending the next batch, faults the
                // whole operation.
                ar.Fault(e);
            }
            finally
            {
                if (TraceBase <TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnReadComplete");
                }
            }
        }
        #endregion

        #region Write Methods

        /// <summary>
        /// Writes the specified value to one or more nodes.
        /// Overwrites the default RequestSettings.
        /// </summary>
        public List<StatusCode> Write(
            IList<WriteValue> nodesToWrite,
            RequestSettings settings)
        {
            // Without a callback the work is driven only by the completion handlers. EndWrite
            // blocks until they finish, and exceptions thrown directly by BeginWrite reach the
            // caller.
            IAsyncResult result = BeginWrite(
                nodesToWrite,
                settings,
                null,
                null);

            return EndWrite(result);
        }
        #endregion
        #region Write Async Methods

        /// <summary>
        /// Uses the default RequestSettings to write the value of one or more nodes.
        /// </summary>
        public List<StatusCode> Write(
            IList<WriteValue> nodesToWrite)
        {
            // Null settings are replaced by DefaultRequestSettings inside BeginWrite.
            return Write(
                nodesToWrite,
                null);
        }

        /// <summary>
        /// Begins an asynchronous operation to write the value of one or more nodes.
        /// Overwrites the default RequestSettings.
        /// </summary>
        public IAsyncResult BeginWrite(
            IList<WriteValue> nodesToWrite,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            if (TraceBase <TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall(
                    "=> Session.BeginWrite(Count={0}, SessionId={1})",
                    nodesToWrite.Count,
                    this.m_sessionId);
            }

            try
            {
                // The state check runs first, so nothing is built or sent unless it passes.
                CheckSessionState(State.Connected);

                // This header only supplies TimeoutHint for the async result. Each batch gets its
                // own header in the private BeginWrite.
                RequestHeader requestHeader = GetRequestHeader(settings);

                // Session records which m_session the operation started on, for the reference
                // check in OnWriteComplete. Null settings are resolved here, so the batching loop
                // always reads MaxOperationsPerRequest from a settings object.
                WriteAsyncResult ar = new WriteAsyncResult(callback, userData, (int)requestHeader.TimeoutHint)
                {
                    Session = m_session,
                    RequestSettings = settings == null?DefaultRequestSettings: settings,
                    NodesToWrite = nodesToWrite,
                    CurrentNodesToWrite = new WriteValueCollection(),
                    Results = new List<StatusCode>()
                };

                // Only the first batch is sent here. Later batches are sent from OnWriteComplete.
                BeginWrite(ar);

                return ar;
            }
            finally
            {
                if (TraceBase <TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.BeginWrite");
                }
            }
        }

        /// <summary>
        /// Begins an asynchronous operation to write the value of one or more nodes.
        /// Uses the default RequestSettings.
        /// </summary>
        public IAsyncResult BeginWrite(
            IList<WriteValue> nodesToWrite,
            AsyncCallback callback,
            object userData)
        {
            // Passes null settings, which BeginWrite replaces with DefaultRequestSettings.
            return BeginWrite(
                nodesToWrite,
                null,
                callback,
                userData);
        }

        /// <summary>
        /// Finishes an asynchronous operation to write the value of one or more nodes.
        /// </summary>
        /// <param name="result">The result object that was returnd from BeginWrite.</param>
        public List<StatusCode> EndWrite(IAsyncResult result)
        {
            // The argument must be the object returned by BeginWrite, because it is cast to
            // WriteAsyncResult after the wait.
            if (TraceBase <TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall(
                    "=> Session.EndWrite(SessionId={0})",
                        this.m_sessionId);
            }

            // Results is read only after the wait, when OnWriteComplete has added an entry for
            // every node or the operation has faulted.
            try
            {
                // wait for completion if they is an result object.
                AsyncResultBase.WaitForComplete(result);

                // the final result is assinged to the result object as it exits.
                return ((WriteAsyncResult)result).Results;
            }
            finally
            {
                if (TraceBase <TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.EndWrite");
                }
            }
        }
        #endregion
        #region Private Methods

        /// <summary>
        /// Invokes the write function with the specified nodes to write.
        /// </summary>
        private void BeginWrite(WriteAsyncResult ar)
        {
            // Same batching as BeginRead, applied to NodesToWrite and CurrentNodesToWrite.
            if (TraceBase <TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow(
                    "=> Session.BeginWrite(SessionId={0})",
                    new object[] {
                        this.m_sessionId
                    });
            }

            try
            {
                // Cleared because the collection is reused for every batch.
                ar.CurrentNodesToWrite.Clear();

                // Resumes at CurrentIndex, which earlier batches have already moved forward.
                for (int ii = ar.CurrentIndex; ii < ar.NodesToWrite.Count; ii++)
                {
                    // A limit of zero means unlimited. Otherwise the batch stops when it holds the
                    // limit: with a limit of 3 and 7 nodes, the batches are 0-2, 3-5 and 6.
                    if (ar.RequestSettings.MaxOperationsPerRequest != 0 &&
                        ar.RequestSettings.MaxOperationsPerRequest <= ar.CurrentNodesToWrite.Count)
                    {
                        break;
                    }

                    ar.CurrentNodesToWrite.Add(ar.NodesToWrite[ii]);
                    ar.CurrentIndex++;
                }

                // Built from ar.RequestSettings, which BeginWrite has already resolved from null
                // to the defaults.
                RequestHeader requestHeader = GetRequestHeader(ar.RequestSettings);

                if (TraceBase <TraceClientModuleInfo>.IncludeData)
                {
                    TraceBase<TraceClientModuleInfo>.Data(
                        "-- Write {0} nodes [{1} - {2}]",
                        ar.CurrentNodesToWrite.Count,
                        ar.CurrentIndex - ar.CurrentNodesToWrite.Count,
                        ar.CurrentIndex - 1);
                }

                // OnWriteComplete receives ar back as AsyncState and continues from its
                // CurrentIndex.
                ar.Session.BeginWrite(
                    requestHeader,
                    ar.CurrentNodesToWrite,
                    OnWriteComplete,
                    ar);
            }
            finally
            {
                if (TraceBase <TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.BeginWrite");
                }
            }
        }

        /// <summary>
        /// Handles a notification that the write has completed.
        /// Immediately starts a new operation as required.
        /// </summary>
        private void OnWriteComplete(IAsyncResult result)
        {
            if (TraceBase <TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow(
                    "=> Session.OnWriteComplete(SessionId={0})",
                    new object[] {
                        this.m_sessionId
                    });
            }

            // Taken before the try block so the catch can fault this operation.
            WriteAsyncResult ar = (WriteAsyncResult)result.AsyncState;

            try
            {
                StatusCodeCollection results = null;
                DiagnosticInfoCollection diagnosticInfos = null;
                // The service call is ended before the session check, so exceptions from it also
                // fault ar.
                ResponseHeader responseHeader = ar.Session.EndWrite(result, out results, out diagnosticInfos);

                // check that the session is still valid.
                if (!Object.ReferenceEquals(ar.Session, m_session))
                {
                    // If m_session is no longer the object captured in BeginWrite, the whole write
                    // fails with BadOperationAbandoned, and results from earlier batches are not
                    // returned.
                    ar.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // The response is checked against the batch just sent, not the full list.
                ClientBase.ValidateResponse(results, ar.CurrentNodesToWrite);
                ClientBase.ValidateDiagnosticInfos(diagnosticInfos, ar.CurrentNodesToWrite);

                // replace results with error codes with clones that contain additional diagnostic information.
                for (int ii = 0; ii < results.Count; ii++)
                {
                    // Good codes are kept as they are. Other codes are rebuilt with the batch
                    // index ii, so they pick up this response's diagnostic info and string table.
                    if (results[ii] != StatusCodes.Good)
                    {
                        // The element is replaced in the response collection before it is copied
                        // to ar.Results.
                        results[ii] = new StatusCode(results[ii], ii, diagnosticInfos, responseHeader.StringTable);
                    }

                    // Appended in batch order, so result k matches NodesToWrite[k].
                    ar.Results.Add(results[ii]);
                }

                // check if the operation completed.
                if (ar.Results.Count >= ar.NodesToWrite.Count)
                {
                    // The >= test ends the operation once all nodes are answered. Otherwise
                    // BeginWrite is called again from this callback for the next batch.
                    ar.OperationCompleted();
                    return;
                }

                // start another asynchronous to write the next block of values.
                BeginWrite(ar);
            }
            catch (Exception e)
            {
                // Faults the operation for any exception, including one raised while starting the
                // next batch.
                ar.Fault(e);
            }
            finally
            {
                if (TraceBase <TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnWriteComplete");
                }
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Uses the user identity from the existing session.
        /// </summary>
        public void ChangeUser()
        {
            // Sends the current UserIdentity again, which produces a new signature and token
            // against the current server nonce.
            ChangeUser(UserIdentity, null);
        }

        /// <summary>
        /// Impersonates the specified user.
        /// Uses the default RequestSettings.
        /// </summary>
        public void ChangeUser(UserIdentity userIdentity)
        {
            // Null settings mean DefaultRequestSettings are used.
            ChangeUser(userIdentity, null);
        }

        /// <summary>
        /// Impersonates the specified user.
        /// Overwrites the default RequestSettings.
        /// </summary>
        public void ChangeUser(UserIdentity userIdentity, RequestSettings settings)
        {
            // Blocks in EndChangeUser until OnChangeUserComplete has applied the identity or
            // faulted.
            IAsyncResult result = BeginChangeUser(
                userIdentity,
                settings,
                null,
                null);

            EndChangeUser(result);
        }

        /// <summary>
        /// Begins an asynchronous operation to reimpersonate using the current user identity.
        /// </summary>
        public IAsyncResult BeginChangeUser(
            AsyncCallback callback,
            object userData)
        {
            // Uses the session's current UserIdentity and DefaultRequestSettings.
            return BeginChangeUser(
                UserIdentity,
                null,
                callback,
                userData);
        }

        /// <summary>
        /// Begins an asynchronous operation to reimpersonate using the specified user identity.
        /// Overwrites the default RequestSettings.
        /// </summary>
        public IAsyncResult BeginChangeUser(
            UserIdentity userIdentity,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            if (TraceBase <TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall(
                    "=> Session.BeginChangeUser(UserIdentity={0}, SessionId={1})",
                    userIdentity,
                    this.m_sessionId);
            }

            try
            {
                // Runs first, so nothing is signed or sent unless the state check passes.
                CheckSessionState(State.Connected);

                // The header's TimeoutHint sets the async result timeout, and the same header goes
                // with the activate request.
                RequestHeader requestHeader = GetRequestHeader(settings);

                // The requested identity is kept on the async result and copied to
                // this.UserIdentity only when activation succeeds.
                ChangeUserAsyncResult result = new ChangeUserAsyncResult(callback, userData, (int)requestHeader.TimeoutHint)
                {
                    Session = m_session,
                    RequestSettings = settings == null?DefaultRequestSettings: settings,
                    UserIdentity = userIdentity
                };

                SignatureData clientSignature = null;
                UserIdentityToken identityToken = null;
                SignatureData userTokenSignature = null;

                // Only a user name identity on an endpoint with security mode None gets the server
                // certificate check below.
                if (EndpointDescription.SecurityMode == MessageSecurityMode.None)
                {
                    // The test looks at the userIdentity argument, which is the identity about to
                    // be sent.
                    if (userIdentity != null && userIdentity.IdentityType == UserIdentityType.UserName)
                    {
                        // The same endpoint certificate bytes are loaded both as a single
                        // certificate and as a chain for validation.
                        ICertificate serverInstance = SecurityUtils.LoadCertificate(EndpointDescription.ServerCertificate, false);
                        ICertificate[] serverChain = SecurityUtils.LoadCertificateChain(EndpointDescription.ServerCertificate);

                        // Stays null when the endpoint has no Server description, and is passed to
                        // ValidateCertificate as null in that case.
                        string applicationUri = null;

                        if (EndpointDescription.Server != null)
                        {
                            applicationUri = EndpointDescription.Server.ApplicationUri;

                            // should throw exception if not defined.
                            if (string.IsNullOrEmpty(applicationUri) && !string.IsNullOrEmpty(EndpointDescription.Server.GatewayServerUri))
                            {
                                throw new System.ArgumentException(
                                    "The Server.ApplicationUri must not be null when Server.GatewayServerUri is specified.",
                                    nameof(EndpointDescription));
                            }
                        }

                        // With a certificate, it is validated against the application URI and the
                        // endpoint URL. Without one, the call is refused unless
                        // AllowInsecureCredentials is set or InsecureCredentials is not null.
                        if (serverInstance != null)
                        {
                            ValidateCertificate(
                                serverInstance,
                                serverChain,
                                applicationUri,
                                EndpointDescription.EndpointUrl,
                                false);
                        }
                        else if (!AllowInsecureCredentials && InsecureCredentials == null)
                        {
                            throw new StatusException(
                                StatusCodes.BadConfigurationError,
                                "Server endpoint does not have a certificate assigned. Password would be insecure.");
                        }
                    }
                }

                // The server certificate and nonce are read under m_lock, the same lock
                // OnChangeUserComplete uses to write the nonce. This way the signature and the
                // identity token are built from one consistent pair.
                lock (m_lock)
                {
                    // get the client signature - create with the current secure channel info.
                    clientSignature = GetClientSignature(
                        EndpointDescription.SecurityPolicyUri,
                        m_serverCertificate,
                        m_serverNonce);

                    // create the identity token with the current secure channel info.
                    identityToken = GetUserIdentityToken(
                        userIdentity,
                        EndpointDescription,
                        m_serverCertificate,
                        m_serverNonce,
                        out userTokenSignature);
                }

                // begin the activate call.
                result.Session.BeginActivateSession(
                    requestHeader,
                    clientSignature,
                    new SignedSoftwareCertificateCollection(),
                    PreferredLocales != null ? new StringCollection(PreferredLocales) : new StringCollection(),
                    new ExtensionObject(identityToken),
                    userTokenSignature,
                    OnChangeUserComplete,
                    result);

                // The activate request is already in flight, so the caller must pass this object
                // to EndChangeUser or rely on the callback.
                return result;
            }
            finally
            {
                if (TraceBase <TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.BeginChangeUser");
                }
            }
        }

        /// <summary>
        /// Finishes an asynchronous operation to reimpersonate the user.
        /// </summary>
        /// <param name="result">The result object that was returnd from BeginChangeUser.</param>
        public void EndChangeUser(IAsyncResult result)
        {
            if (TraceBase <TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall(
                    "=> Session.EndChangeUser(SessionId={0})",
                        this.m_sessionId);
            }

            try
            {
                // Nothing is returned. The new identity and nonce were already stored by
                // OnChangeUserComplete before the result completed.
                AsyncResultBase.WaitForComplete(result);
                return;
            }
            finally
            {
                if (TraceBase <TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.EndChangeUser");
                }
            }
        }
        #endregion

        #region Change User Private Methods

        /// <summary>
        /// Handles a notification that the change user operation has completed.
        /// </summary>
        private void OnChangeUserComplete(IAsyncResult result)
        {
            if (TraceBase <TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow(
                    "=> Session.OnChangeUserComplete(SessionId={0})",
                        this.m_sessionId);
            }

            // Taken before the try block so the catch can fault it.
            ChangeUserAsyncResult ar = (ChangeUserAsyncResult)result.AsyncState;

            try
            {
                byte[] serverNonce;
                StatusCodeCollection results;
                DiagnosticInfoCollection diagnosticInfos;
                // The call is ended first, so a failed activation throws here and reaches the
                // catch without changing the identity or nonce.
                ar.Session.EndActivateSession(result, out serverNonce, out results, out diagnosticInfos);

                // check if disconnected while waiting for response.
                if (m_state != State.Connected || ar.IsCompleted)
                {
                    // If the session left the Connected state while waiting, or this result was
                    // already completed, the response is discarded and the stored identity and
                    // nonce stay unchanged.
                    ar.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // update nonce.
                lock (m_lock)
                {
                    // Identity and nonce are updated together under m_lock, so a concurrent
                    // BeginChangeUser never pairs the new identity with the old nonce.
                    this.UserIdentity = ar.UserIdentity;
                    // The new nonce is saved for the next signature and also exposed on the async
                    // result.
                    m_serverNonce = ar.ServerNonce = serverNonce;
                }

                // Completion comes after the update, so EndChangeUser returns only once the new
                // identity is in place.
                ar.OperationCompleted();
                return;
            }
            catch (Exception e)
            {
                ar.Fault(e);
            }
            finally
            {
                if (TraceBase <TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnChangeUserComplete");
                }
            }
        }
        #endregion

        #region Browse Methods

        /// <summary>
        /// Browses the references from the specified node.
        /// Overwrites the default RequestSettings.
        /// </summary>
        public List<ReferenceDescription> Browse(
            NodeId nodeToBrowse,
            BrowseContext browseContext,
            RequestSettings settings,
            out byte[] continuationPoint)
        {
            // Blocks until OnBrowseComplete finishes. The continuation point returned can be
            // passed to BrowseNext for more references.
            IAsyncResult result = BeginBrowse(
                nodeToBrowse,
                browseContext,
                settings,
                null,
                null);

            // Copies the continuation point from the completed result into the out parameter.
            return EndBrowse(result, out continuationPoint);
        }
        #endregion
        #region Browse Async Methods

        /// <summary>
        /// Browses the references from the specified node using the default RequestSettings.
        /// </summary>
        public List<ReferenceDescription> Browse(
            NodeId nodeToBrowse,
            BrowseContext browseContext,
            out byte[] continuationPoint)
        {
            // Null settings mean DefaultRequestSettings are used in BeginBrowse.
            IAsyncResult result = BeginBrowse(
                nodeToBrowse,
                browseContext,
                null,
                null,
                null);

            return EndBrowse(result, out continuationPoint);
        }

        /// <summary>
        /// Browses the references from the specified node using the default RequestSettings and default BrowseContext.
        /// </summary>
        public List<ReferenceDescription> Browse(
            NodeId nodeToBrowse,
            out byte[] continuationPoint)
        {
            // Default context: forward hierarchical references including subtypes, no reference
            // limit (0), an Unspecified node class mask, and six result fields. The same defaults
            // are built again in BeginBrowse(NodeId, callback, userData), so both places must
            // change together.
            BrowseContext browseContext = new BrowseContext
            {
                ReferenceTypeId = ReferenceTypeIds.HierarchicalReferences,
                BrowseDirection = BrowseDirection.Forward,
                IncludeSubtypes = true,
                MaxReferencesToReturn = 0,
                NodeClassMask = (uint)NormeTra.UaBase.NodeClass.Unspecified,
                ResultMask = (uint)(BrowseResultMask.ReferenceTypeId | BrowseResultMask.IsForward |
                    BrowseResultMask.NodeClass | BrowseResultMask.TypeDefinition | BrowseResultMask.DisplayName |
                    BrowseResultMask.BrowseName)
            };

            // Null settings select DefaultRequestSettings.
            IAsyncResult result = BeginBrowse(
                nodeToBrowse,
                browseContext,
                null,
                null,
                null);

            // The continuation point from the response is passed back to the caller.
            return EndBrowse(result, out continuationPoint);
        }

        /// <summary>
        /// Begins an asynchronous operation to to browse the references from the specified node using the default RequestSettings.
        /// </summary>
        public IAsyncResult BeginBrowse(
            NodeId nodeToBrowse,
            AsyncCallback callback,
            object userData)
        {
            // Same default context as the synchronous Browse(NodeId, out continuationPoint).
            BrowseContext browseContext = new BrowseContext
            {
                ReferenceTypeId = ReferenceTypeIds.HierarchicalReferences,
                BrowseDirection = BrowseDirection.Forward,
                IncludeSubtypes = true,
                MaxReferencesToReturn = 0,
                NodeClassMask = (uint)NormeTra.UaBase.NodeClass.Unspecified,
                ResultMask = (uint)(BrowseResultMask.ReferenceTypeId | BrowseResultMask.IsForward |
                    BrowseResultMask.NodeClass | BrowseResultMask.TypeDefinition | BrowseResultMask.DisplayName |
                    BrowseResultMask.BrowseName)
            };

            // Null settings are resolved to DefaultRequestSettings in the full overload.
            return BeginBrowse(
                nodeToBrowse,
                browseContext,
                null,
                callback,
                userData);
        }

        /// <summary>
        /// Begins an asynchronous operation to to browse the references from the specified node using the default RequestSettings.
        /// </summary>
        public IAsyncResult BeginBrowse(
            NodeId nodeToBrowse,
            BrowseContext browseContext,
            AsyncCallback callback,
            object userData)
        {
            // Passes null settings, so DefaultRequestSettings apply.
            return BeginBrowse(
                nodeToBrowse,
                browseContext,
                null,
                callback,
                userData);
        }

        /// <summary>
        /// Begins an asynchronous operation to to browse the references from the specified node.
        /// Overwrites the default RequestSettings.
        /// </summary>
        public IAsyncResult BeginBrowse(
            NodeId nodeToBrowse,
            BrowseContext browseContext,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            if (TraceBase <TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall(
                    "=> Session.BeginBrowse(SessionId={0})",
                        this.m_sessionId);
            }

            try
            {
                // Checked before anything is built, so nothing is sent unless the state check
                // passes.
                CheckSessionState(State.Connected);

                // TimeoutHint from this header sets the async result timeout, and the same header
                // goes with the browse request.
                RequestHeader requestHeader = GetRequestHeader(settings);

                // A null context becomes a fresh BrowseContext with its own default values, which
                // are not the hierarchical defaults that the shorter overloads build.
                if (browseContext == null)
                {
                    browseContext = new BrowseContext();
                }

                // Session records m_session at start, for the reference check in OnBrowseComplete.
                BrowseAsyncResult ar = new BrowseAsyncResult(callback, userData, (int)requestHeader.TimeoutHint)
                {
                    Session = m_session,
                    RequestSettings = settings == null?DefaultRequestSettings: settings
                };

                // The single-node request list is kept on ar so OnBrowseComplete can check the
                // response against it.
                BrowseDescriptionCollection nodesToBrowse = ar.NodesToBrowse = new BrowseDescriptionCollection();

                // Per-node settings come from the context. View and MaxReferencesToReturn are sent
                // as request-level arguments below.
                nodesToBrowse.Add(new BrowseDescription
                {
                    NodeId = nodeToBrowse,
                    BrowseDirection = browseContext.BrowseDirection,
                    ReferenceTypeId = browseContext.ReferenceTypeId,
                    IncludeSubtypes = browseContext.IncludeSubtypes,
                    NodeClassMask = browseContext.NodeClassMask,
                    ResultMask = browseContext.ResultMask
                });

                // OnBrowseComplete receives ar back through AsyncState.
                ar.Session.BeginBrowse(
                    requestHeader,
                    browseContext.View,
                    browseContext.MaxReferencesToReturn,
                    nodesToBrowse,
                    OnBrowseComplete,
                    ar);

                return ar;
            }
            finally
            {
                if (TraceBase <TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.BeginBrowse");
                }
            }
        }

        /// <summary>
        /// Finishes an asynchronous operation to to browse the references from the specified node.
        /// </summary>
        /// <param name="result">The result object that was returnd from BeginBrowse.</param>
        /// <param name="continuationPoint">The continuation point for the remaining references.</param>
        public List<ReferenceDescription> EndBrowse(
            IAsyncResult result,
            out byte[] continuationPoint)
        {
            if (TraceBase <TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall(
                    "=> Session.EndBrowse(SessionId={0})",
                        this.m_sessionId);
            }

            try
            {
                // wait for completion if they is an result object.
                AsyncResultBase.WaitForComplete(result);
                // Both BeginBrowse and BeginBrowseNext return a BrowseAsyncResult, so this method
                // ends either one. Any other object fails this cast.
                BrowseAsyncResult ar = (BrowseAsyncResult)result;
                // Read after the wait, when OnBrowseComplete has set both the continuation point
                // and Results.
                continuationPoint = ar.ContinuationPoint;
                return ar.Results;
            }
            finally
            {
                if (TraceBase <TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.EndBrowse");
                }
            }
        }

        /// <summary>
        /// Handles a notification that the browse operation has completed.
        /// </summary>
        private void OnBrowseComplete(IAsyncResult result)
        {
            if (TraceBase <TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow(
                    "=> Session.OnBrowseComplete(SessionId={0})",
                        this.m_sessionId);
            }

            // Taken before the try block so the catch can fault it.
            BrowseAsyncResult ar = (BrowseAsyncResult)result.AsyncState;

            try
            {
                BrowseResultCollection results;
                DiagnosticInfoCollection diagnosticInfos;
                // Exceptions from ending the service call are caught below and fault ar.
                ResponseHeader responseHeader = ar.Session.EndBrowse(result, out results, out diagnosticInfos);

                // check that the session is still valid.
                if (!Object.ReferenceEquals(ar.Session, m_session))
                {
                    // A response arriving after m_session has changed is discarded as abandoned.
                    ar.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // The response is checked against the one-element request list stored in
                // BeginBrowse.
                ClientBase.ValidateResponse(results, ar.NodesToBrowse);
                ClientBase.ValidateDiagnosticInfos(diagnosticInfos, ar.NodesToBrowse);

                for (int ii = 0; ii < results.Count; ii++)
                {
                    // Any non-good status becomes an exception carrying that node's diagnostics,
                    // and the catch below turns it into a fault.
                    if (!results[ii].StatusCode.IsGood())
                    {
                        throw new StatusException(
                            new StatusCode(
                                results[ii].StatusCode,
                                ii,
                                diagnosticInfos,
                                responseHeader.StringTable));
                    }
                }

                // Index 0 is used because BeginBrowse sends exactly one node.
                ar.ContinuationPoint = results[0].ContinuationPoint;
                // The references are copied into a new list for the caller.
                ar.Results = new List<ReferenceDescription>(results[0].References);
                // Completion is signalled after ContinuationPoint and Results are set, so
                // EndBrowse reads both.
                ar.OperationCompleted();
                return;
            }
            catch (Exception e)
            {
                // Faults the browse for any exception, including the status exception thrown
                // above.
                ar.Fault(e);
            }
            finally
            {
                if (TraceBase <TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnBrowseComplete");
                }
            }
        }
        #endregion

        #region BrowseNext Methods

        /// <summary>
        /// Continues a browse operation, with the default RequestSettings.
        /// </summary>
        public List<ReferenceDescription> BrowseNext(
            ref byte[] continuationPoint)
        {
            // The ref parameter goes in as the point to continue from and comes back as the next
            // point from EndBrowse, so a loop can keep calling until no more references come back.
            IAsyncResult result = BeginBrowseNext(
                continuationPoint,
                null,
                null,
                null);

            // EndBrowse works here because BeginBrowseNext also returns a BrowseAsyncResult.
            return EndBrowse(result, out continuationPoint);
        }

        /// <summary>
        /// Continues a browse operation, overwriting the default RequestSettings.
        /// </summary>
        public List<ReferenceDescription> BrowseNext(
            RequestSettings settings,
            ref byte[] continuationPoint)
        {
            // Same as the overload above, with the given settings instead of the defaults.
            IAsyncResult result = BeginBrowseNext(
                continuationPoint,
                settings,
                null,
                null);

            // Overwrites the caller's continuation point with the one from this response.
            return EndBrowse(result, out continuationPoint);
        }

        /// <summary>
        /// Begins an asynchronous operation to continue a browse operation, with the default RequestSettings.
        /// </summary>
        public IAsyncResult BeginBrowseNext(
            byte[] continuationPoint,
            AsyncCallback callback,
            object userData)
        {
            // Null settings select DefaultRequestSettings.
            return BeginBrowseNext(
                continuationPoint,
                null,
                callback,
                userData);
        }

        /// <summary>
        /// Begins an asynchronous operation to continue a browse operation, overwriting the default RequestSettings.
        /// </summary>
        public IAsyncResult BeginBrowseNext(
            byte[] continuationPoint,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            if (TraceBase <TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall(
                    "=> Session.BeginBrowseNext(SessionId={0})",
                        this.m_sessionId);
            }

            try
            {
                // Runs first, so nothing is sent unless the state check passes.
                CheckSessionState(State.Connected);

                // TimeoutHint from this header sets the async result timeout, and the header also
                // goes with the request.
                RequestHeader requestHeader = GetRequestHeader(settings);

                // Uses the same BrowseAsyncResult type as BeginBrowse, so EndBrowse can finish
                // either call.
                BrowseAsyncResult ar = new BrowseAsyncResult(callback, userData, (int)requestHeader.TimeoutHint)
                {
                    Session = m_session,
                    RequestSettings = settings == null?DefaultRequestSettings: settings
                };

                // The collection is stored on ar so the completion handler can match the response
                // against it.
                ByteStringCollection continuationPoints = ar.ContinuationPoints = new ByteStringCollection();

                // One continuation point is sent, and the request passes false as the release
                // flag, so the server continues the browse rather than releasing the point.
                continuationPoints.Add(continuationPoint);

                // invoke the call
                ar.Session.BeginBrowseNext(
                    requestHeader,
                    false,
                    continuationPoints,
                    OnBrowseNextComplete,
                    ar);

                // The request is already sent. The caller passes this object to EndBrowse to get
                // the references and the next continuation point.
                return ar;
            }
            finally
            {
                if (TraceBase <TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.BeginBrowseNext");
                }
            }
        }
        #endregion
    }
}
