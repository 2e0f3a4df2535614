/*
 * Serves the node-management service calls (deleting nodes, adding and deleting references) and
 * starts the first page of a query, along with factory hooks for the scope mapper, translation
 * manager and user certificate validator. Each node-management method validates the batch size,
 * then hands each item to RootNodeManager. It collects exactly one status per item, builds
 * diagnostics from those statuses and completes the asynchronous request through
 * OnAsyncRequestComplete, or OnAsyncRequestError when the batch as a whole fails. The user
 * certificate validator is only built when both store paths are configured. Its validation errors
 * are routed to UntrustedUserCertificate subscribers, who decide whether a rejected certificate is
 * accepted and persisted.
 */
namespace NormeTra.UaServer
{
    #region Using Directives

    using System;

    using System.Linq;
    using System.Collections.Generic;

    using NormeTra.UaBase;
    using NormeTra.UaSchema;
    using NormeTra.UaServer;
    #endregion

    #region ServerManager Class
    /// <summary>
    /// Default implemenation of the SessionServerBase who is also implementing
    /// the IServerMethods interface.
    /// </summary>
    public partial class ServerManager : SessionServerBase, IServerMethods, IServerConfigurationMethods, Model.ITraceObjectMethods
    {
        #region Private Methods
        /// <summary>
        /// Reads the DeleteNodesRequest from the incoming handle and deletes each requested node
        /// through RootNodeManager. The response pairs every input item with a status in input
        /// order, so a client can match results by index.
        /// </summary>
        private void DeleteNodes(RequestContext context)
        {
            var asyncRequestHandle = context.Incoming;
            DiagnosticInfoCollection diagnosticInfos = null;
            StatusCodeCollection results = null;
            var request = (DeleteNodesRequest)asyncRequestHandle.Request;

            if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceServerModuleInfo>.InterfaceCall("=> ServerManager.DeleteNodes");
            }

            // These checks run before the try block, so the StatusException goes to the caller
            // rather than through OnAsyncRequestError, and the closing trace in the finally block
            // is not written.
            if (request.NodesToDelete == null || request.NodesToDelete.Count == 0)
            {
                throw new StatusException(StatusCodes.BadNothingToDo);
            }

            // The limit is per request: with MaxNodesPerNodeManagement at 1000, a request with
            // 1001 entries is rejected whole and no node is deleted.
            if (request.NodesToDelete.Count > m_sessionLimits.MaxNodesPerNodeManagement)
            {
                throw new StatusException(StatusCodes.BadTooManyOperations);
            }

            if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceServerModuleInfo>.InterfaceCall("NodesToDelete.Count={0}", request.NodesToDelete.Count);
                // Distinct only shortens the trace; deleting the same node twice in one request
                // logs its id once but still processes both entries.
                TraceBase<TraceServerModuleInfo>.InterfaceCall("NodeIds={0}", new Variant(new List<NodeId>(request.NodesToDelete.Select(i => i.NodeId).Distinct())));
            }

            try
            {
                // Sized to the request, and each loop pass adds exactly one entry, so results[i]
                // always belongs to NodesToDelete[i].
                results = new StatusCodeCollection(request.NodesToDelete.Count);

                foreach (var toDelete in request.NodesToDelete)
                {
                    // A failure on one node becomes that node's status via StatusCode(Exception),
                    // and the remaining nodes are still processed.
                    try
                    {
                        // deletes the node.
                        var statusCode = RootNodeManager.DeleteNode(
                            context,
                            toDelete.NodeId,
                            toDelete.DeleteTargetReferences);

                        results.Add(statusCode);
                    }
                    catch (Exception e)
                    {
                        results.Add(new StatusCode(e));
                    }
                }

                // update the diagnostics array
                diagnosticInfos = UpdateDiagnostics(context, results);

                // return results.
                var response = new DeleteNodesResponse
                {
                    DiagnosticInfos = diagnosticInfos,
                    Results = results
                };

                // The response must be attached to the handle before OnAsyncRequestComplete is
                // called, because completion is driven from the handle.
                asyncRequestHandle.Response = response;
                OnAsyncRequestComplete(context, asyncRequestHandle, false);
            }
            catch (Exception e)
            {
                // send error results.
                OnAsyncRequestError(context, asyncRequestHandle, false, e);
            }
            finally
            {
                if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceServerModuleInfo>.InterfaceCall("<= ServerManager.DeleteNodes");
                }
            }
        }

        /// <summary>
        /// Adds references one by one through RootNodeManager.AddReference, using the same size
        /// checks, per-item status collection and completion path as DeleteNodes.
        /// </summary>
        private void AddReferences(RequestContext context)
        {
            if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceServerModuleInfo>.InterfaceCall("=> ServerManager.AddReferences");
            }

            var asyncRequestHandle = context.Incoming;

            var request = (AddReferencesRequest)asyncRequestHandle.Request;
            DiagnosticInfoCollection diagnosticInfos = null;

            // An empty or missing list throws before the try block, so it reaches the caller
            // instead of becoming a per-item result.
            if (request.ReferencesToAdd == null || request.ReferencesToAdd.Count == 0)
            {
                throw new StatusException(StatusCodes.BadNothingToDo);
            }

            if (request.ReferencesToAdd.Count > m_sessionLimits.MaxNodesPerNodeManagement)
            {
                throw new StatusException(StatusCodes.BadTooManyOperations);
            }

            if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceServerModuleInfo>.InterfaceCall("ReferencesToAdd.Count={0}", request.ReferencesToAdd.Count);
                TraceBase<TraceServerModuleInfo>.InterfaceCall("SourceNodeIds={0}", new Variant(new List<NodeId>(request.ReferencesToAdd.Select(i => i.SourceNodeId).Distinct())));
                TraceBase<TraceServerModuleInfo>.InterfaceCall("TargetNodeIds={0}", new Variant(new List<ExpandedNodeId>(request.ReferencesToAdd.Select(i => i.TargetNodeId).Distinct())));
            }

            try
            {
                var results = new StatusCodeCollection(request.ReferencesToAdd.Count);

                foreach (var toAdd in request.ReferencesToAdd)
                {
                    try
                    {
                        // The checks run in a fixed order and the first null id decides the item's
                        // status. Each branch adds its status and then continues, which keeps one
                        // result per item. For example, an item whose source and target are both
                        // null reports BadSourceNodeIdInvalid.
                        if (NodeId.IsNull(toAdd.SourceNodeId))
                        {
                            results.Add(StatusCodes.BadSourceNodeIdInvalid);
                            continue;
                        }

                        if (NodeId.IsNull(toAdd.ReferenceTypeId))
                        {
                            results.Add(StatusCodes.BadTargetNodeIdInvalid);
                            continue;
                        }

                        if (NodeId.IsNull(toAdd.TargetNodeId))
                        {
                            results.Add(StatusCodes.BadTargetNodeIdInvalid);
                            continue;
                        }

                        // The request's direction flag is passed negated, and the final argument
                        // is fixed to false for additions.
                        var statusCode = RootNodeManager.AddReference(
                            context,
                            toAdd.SourceNodeId,
                            toAdd.ReferenceTypeId,
                            !toAdd.IsForward,
                            toAdd.TargetNodeId,
                            false);

                        results.Add(statusCode);
                    }
                    catch (Exception e)
                    {
                        results.Add(new StatusCode(e));
                    }
                }

                // update the diagnostics array
                diagnosticInfos = UpdateDiagnostics(context, results);

                // Results and diagnostics are both derived from the same results collection built
                // above.
                var response = new AddReferencesResponse
                {
                    Results = results,
                    DiagnosticInfos = diagnosticInfos
                };

                asyncRequestHandle.Response = response;
                OnAsyncRequestComplete(context, asyncRequestHandle, false);
            }
            catch (Exception e)
            {
                // send error results.
                OnAsyncRequestError(context, asyncRequestHandle, false, e);
            }
            finally
            {
                if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceServerModuleInfo>.InterfaceCall("<= ServerManager.AddReferences");
                }
            }
        }

        /// <summary>
        /// Mirrors AddReferences, except that each removal goes to RootNodeManager.DeleteReference
        /// and passes on the item's DeleteBidirectional flag.
        /// </summary>
        private void DeleteReferences(RequestContext context)
        {
            if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceServerModuleInfo>.InterfaceCall("=> ServerManager.DeleteReferences");
            }

            var asyncRequestHandle = context.Incoming;

            var request = (DeleteReferencesRequest)asyncRequestHandle.Request;
            DiagnosticInfoCollection diagnosticInfos = null;

            if (request.ReferencesToDelete == null || request.ReferencesToDelete.Count == 0)
            {
                throw new StatusException(StatusCodes.BadNothingToDo);
            }

            if (request.ReferencesToDelete.Count > m_sessionLimits.MaxNodesPerNodeManagement)
            {
                throw new StatusException(StatusCodes.BadTooManyOperations);
            }

            if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceServerModuleInfo>.InterfaceCall("NodesToDelete.Count={0}", request.ReferencesToDelete.Count);
                TraceBase<TraceServerModuleInfo>.InterfaceCall("SourceNodeIds={0}", new Variant(new List<NodeId>(request.ReferencesToDelete.Select(i => i.SourceNodeId).Distinct())));
                TraceBase<TraceServerModuleInfo>.InterfaceCall("TargetNodeIds={0}", new Variant(new List<ExpandedNodeId>(request.ReferencesToDelete.Select(i => i.TargetNodeId).Distinct())));
            }

            try
            {
                var results = new StatusCodeCollection(request.ReferencesToDelete.Count);

                foreach (var toDelete in request.ReferencesToDelete)
                {
                    try
                    {
                        if (NodeId.IsNull(toDelete.SourceNodeId))
                        {
                            results.Add(StatusCodes.BadSourceNodeIdInvalid);
                            continue;
                        }

                        if (NodeId.IsNull(toDelete.ReferenceTypeId))
                        {
                            results.Add(StatusCodes.BadTargetNodeIdInvalid);
                            continue;
                        }

                        if (NodeId.IsNull(toDelete.TargetNodeId))
                        {
                            results.Add(StatusCodes.BadTargetNodeIdInvalid);
                            continue;
                        }

                        // Only items whose source, reference type and target ids are all non-null
                        // get here; the direction flag is again passed negated.
                        var statusCode = RootNodeManager.DeleteReference(
                            context,
                            toDelete.SourceNodeId,
                            toDelete.ReferenceTypeId,
                            !toDelete.IsForward,
                            toDelete.TargetNodeId,
                            toDelete.DeleteBidirectional);

                        results.Add(statusCode);
                    }
                    catch (Exception e)
                    {
                        results.Add(new StatusCode(e));
                    }
                }

                // update the diagnostics array
                diagnosticInfos = UpdateDiagnostics(context, results);

                var response = new DeleteReferencesResponse
                {
                    Results = results,
                    DiagnosticInfos = diagnosticInfos
                };

                asyncRequestHandle.Response = response;
                OnAsyncRequestComplete(context, asyncRequestHandle, false);
            }
            catch (Exception e)
            {
                // send error results.
                OnAsyncRequestError(context, asyncRequestHandle, false, e);
            }
            finally
            {
                if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceServerModuleInfo>.InterfaceCall("<= ServerManager.DeleteReferences");
                }
            }
        }

       


        /// <summary>
        /// The default implementation yields no handle and BadNotImplemented. Unless a subclass
        /// overrides it, BeginQueryFirst therefore always throws at the check after its call.
        /// </summary>
        protected virtual StatusCode GetQueryHandle(RequestContext context, ViewHandle viewHandle, out QueryHandle handle)
        {
            handle = null;
            return StatusCodes.BadNotImplemented;
        }

        /// <summary>
        /// Starts a QueryFirst request. It resolves the view, obtains a query handle, packages both
        /// with the request parameters into a continuation point, and starts the query
        /// asynchronously. This method sets no response itself. Failures are thrown as
        /// StatusException, with no catch here, so they reach the caller after the exit trace in
        /// the finally block.
        /// </summary>
        public virtual void BeginQueryFirst(RequestContext context, IEndpointIncomingRequest incoming)
        {
            TraceBase<TraceServerModuleInfo>.InterfaceCall("=> ServerManager.BeginQueryFirst");

            try
            {
                var handle = (QueryFirstRequest)incoming.Request;

                // A query naming no node types is rejected as BadNothingToDo before any view is
                // resolved.
                if (handle.NodeTypes == null || handle.NodeTypes.Count == 0)
                {
                    throw new StatusException(StatusCodes.BadNothingToDo);
                }

                if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceServerModuleInfo>.InterfaceCall("NodeTypes.Count={0}", handle.NodeTypes.Count);
                    TraceBase<TraceServerModuleInfo>.InterfaceCall("NodeIds={0}", new Variant(new List<ExpandedNodeId>(handle.NodeTypes.Select(i => i.TypeDefinitionNode).Distinct())));
                }

                ViewHandle viewToQuery = null;

                // Resolves the requested view into a handle; a bad status stops the query before a
                // query handle is requested.
                var result = RootNodeManager.GetViewHandle(context, handle.View, out viewToQuery);

                if (StatusCode.IsBad(result))
                {
                    throw new StatusException(result);
                }

                QueryHandle queryHandle = null;

                // The resolved view is passed in, so an override can build its query handle
                // against that view.
                result = GetQueryHandle(context, viewToQuery, out queryHandle);

                if (StatusCode.IsBad(result))
                {
                    throw new StatusException(result);
                }

                // The continuation point holds everything the query needs, including the client's
                // data set and reference limits, so it can be carried across the asynchronous
                // call.
                var continuationPoint = new QueryContinuationPoint
                {
                    ViewToQuery = viewToQuery,
                    QueryHandle = queryHandle,
                    NodeTypes = handle.NodeTypes,
                    Filter = handle.Filter,
                    MaxDataSetsToReturn = handle.MaxDataSetsToReturn,
                    MaxReferencesToReturn = handle.MaxReferencesToReturn
                };

                // Carries the context and incoming request into OnQueryFirstComplete, which
                // receives this object as its state.
                var state = new QueryAsyncRequestData
                {
                    Context = context,
                    Incoming = incoming
                };

                // Only a bad status returned synchronously from BeginQuery is thrown here; the
                // outcome of the running query reaches OnQueryFirstComplete instead.
                result = continuationPoint.QueryManager.BeginQuery(context, continuationPoint, false, OnQueryFirstComplete, state);

                if (StatusCode.IsBad(result))
                {
                    throw new StatusException(result);
                }
            }
            finally
            {
                TraceBase<TraceServerModuleInfo>.InterfaceCall("<= ServerManager.BeginQueryFirst");
            }
        }

        #endregion

        #region Protected Members

        /// <summary>
        /// Not virtual, and each call returns a new DefaultScopeMapper instance.
        /// </summary>
        protected IScopeMapper CreateScopeMapper()
        {
            return new DefaultScopeMapper();
        }

        /// <summary>
        /// Creates the translation manager object that is used by the server.
        /// </summary>
        protected virtual ITranslationManager CreateTranslationManager(ApplicationInstanceBase application)
        {
            if (TraceBase<TraceServerModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceServerModuleInfo>.ProgramFlow("=> ServerManager.CreateTranslationManager");
            }

            // The try/finally makes sure the exit trace is written even if the ResourceManager
            // constructor throws.
            try
            {
                // returns the resource manager.
                return new ResourceManager(application);
            }
            finally
            {
                if (TraceBase<TraceServerModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceServerModuleInfo>.ProgramFlow("<= ServerManager.CreateTranslationManager");
                }
            }
        }

        /// <summary>
        /// Initializes the user certificate verification mechanism based
        /// on the current application settings. This might be also used to
        /// validate issued client certificates when using certificate based user
        /// authentication methods.
        /// </summary>
        /// <returns>The user certificate validator or null if the server does not
        /// handle user certificates.</returns>
        protected virtual ICertificateValidator InitializeUserCertificateValidator()
        {
            if (TraceBase<TraceServerModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceServerModuleInfo>.ProgramFlow("=> ServerManager.InitializeUserCertificateValidator");
            }

            try
            {
                // Builds a validator for user certificates only when certificate user identity is
                // enabled and both the trusted and issuer store paths are set; every other path
                // returns null.
                var service = Application.SecurityProvider;

                var serverSettings = Application.ApplicationSettings.ServerSettings;

                // With missing server settings, missing user identity settings or certificate
                // authentication disabled, the method skips to the final return null.
                if (serverSettings != null &&
                    serverSettings.UserIdentity != null &&
                    serverSettings.UserIdentity.EnableCertificate)
                {
                    var userIdentity = serverSettings.UserIdentity;

                    var trustedStoreExists = !String.IsNullOrEmpty(userIdentity.UserTrustedCertificateStore);
                    var issuerStoreExists = !String.IsNullOrEmpty(userIdentity.UserIssuerCertificateStore);

                    // Both store paths empty is treated as deliberately unconfigured and only
                    // logged at info level.
                    if (!trustedStoreExists && !issuerStoreExists)
                    {
                        if (TraceBase<TraceServerModuleInfo>.IncludeInfo)
                        {
                            TraceBase<TraceServerModuleInfo>.Info("UserCertificateValidator not created");
                        }

                        return null;
                    }

                    // Reached only when at least one path is set, so XOR is true when exactly one
                    // is. For example, a trusted path with an empty issuer path gives true ^
                    // false, and the configuration error path returns null.
                    if (trustedStoreExists ^ issuerStoreExists)
                    {
                        if (TraceBase<TraceServerModuleInfo>.IncludeWarning)
                        {
                            TraceBase<TraceServerModuleInfo>.Warning("UserCertificateValidator is not created because of a configuration error");
                        }

                        if (TraceBase<TraceServerModuleInfo>.IncludeData)
                        {
                            var block = TraceBase<TraceServerModuleInfo>.StartDataBlock();
                            TraceBase<TraceServerModuleInfo>.Data(block, "UserCertificateTrustedStore = {0}", userIdentity.UserTrustedCertificateStore);
                            TraceBase<TraceServerModuleInfo>.Data(block, "UserCertificateIssuerStore = {0}", userIdentity.UserIssuerCertificateStore);
                            TraceBase<TraceServerModuleInfo>.EndDataBlock(block);
                        }

                        return null;
                    }

                    if (TraceBase<TraceServerModuleInfo>.IncludeInfo)
                    {
                        TraceBase<TraceServerModuleInfo>.Info("Creating UserCertificateStore");
                    }

                    if (TraceBase<TraceServerModuleInfo>.IncludeData)
                    {
                        var block = TraceBase<TraceServerModuleInfo>.StartDataBlock();
                        TraceBase<TraceServerModuleInfo>.Data(block, "{");
                        TraceBase<TraceServerModuleInfo>.Data(block, "   UserCertificateTrustedStore = {0}", userIdentity.UserTrustedCertificateStore);
                        TraceBase<TraceServerModuleInfo>.Data(block, "   UserCertificateIssuerStore = {0}", userIdentity.UserIssuerCertificateStore);
                        TraceBase<TraceServerModuleInfo>.Data(block, "   UserTrustedCertificateStore = {0}", userIdentity.UserTrustedCertificateStore);
                        TraceBase<TraceServerModuleInfo>.Data(block, "   UserCertificateCheckSettings = {0}", userIdentity.UserCertificateCheckSettings);
                        TraceBase<TraceServerModuleInfo>.Data(block, "}");
                        TraceBase<TraceServerModuleInfo>.EndDataBlock(block);
                    }

                    // The index is built before Default and PerCertificateSettings are read into
                    // the validator settings. A null settings object leaves both check settings
                    // null.
                    var settings = userIdentity.UserCertificateCheckSettings;
                    settings?.BuildIndex();

                    // All three stores are created from the configured paths, including the
                    // rejected store, whose path was not checked above. CacheAfterValidation is
                    // false, so results are not kept between validations.
                    var validator = new DefaultCertificateValidator(
                        Application.SecurityProvider,
                        new CertificateValidatorSettings
                        {
                            TrustedStore = service.CreateCertificateStore(userIdentity.UserTrustedCertificateStore, true, false),
                            IssuersStore = service.CreateCertificateStore(userIdentity.UserIssuerCertificateStore, true, false),
                            RejectedStore = service.CreateCertificateStore(userIdentity.UserRejectedCertificateStore, true, false),
                            CacheAfterValidation = false,
                            DefaultCheckSettings = settings?.Default,
                            PerCertificateCheckSettings = settings?.PerCertificateSettings
                        },

                        // a validator for user certificates, which need not be application certificates.
                        isUserCertificateValidator: true);

                    // Subscribing here is what routes each validation failure to
                    // UserCertificateValidator_ValidationError and from there to the application.
                    validator.ValidationError += UserCertificateValidator_ValidationError;

                    return validator;
                }

                // Reached when certificate-based user identity is not enabled.
                return null;
            }
            finally
            {
                if (TraceBase<TraceServerModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceServerModuleInfo>.ProgramFlow("<= ServerManager.InitializeUserCertificateValidator");
                }
            }
        }

        /// <summary>
        /// Lets the application decide about a user certificate that failed validation. Without
        /// subscribers, e.Accept is left as the validator set it.
        /// </summary>
        private void UserCertificateValidator_ValidationError(object sender, CertificateValidationEventArgs e)
        {
            // Copying the delegate to a local means the null check and the invocation use the same
            // subscriber list, even if handlers are removed in between.
            UntrustedUserCertificateEventHandler untrustedUserCertificateEvent = UntrustedUserCertificate;

            if (untrustedUserCertificateEvent != null)
            {
                // The wrapper carries this server and the original event arguments; the
                // application's decision is read back from it afterwards.
                var uei = new UntrustedUserCertificateEventArgs(this, e);

                if (TraceBase<NormeTra.UaBase.TraceStackModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<NormeTra.UaBase.TraceStackModuleInfo>.ProgramFlow("CALL UntrustedUserCertificate");
                }

                try
                {
                    // call the user application.
                    untrustedUserCertificateEvent(this, uei);
                }
                catch (Exception exception)
                {
                    if (TraceBase<NormeTra.UaBase.TraceStackModuleInfo>.IncludeError)
                    {
                        TraceBase<NormeTra.UaBase.TraceStackModuleInfo>.Error(exception, "Unexpected error raising UntrustedUserCertificate event");
                    }
                    // Handler exceptions are logged and rethrown, so e.Accept is not changed and
                    // nothing is persisted.
                    throw;
                }

                if (TraceBase<NormeTra.UaBase.TraceStackModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<NormeTra.UaBase.TraceStackModuleInfo>.ProgramFlow("DONE UntrustedUserCertificate");
                }

                // accept/reject the certificate based on user input.
                e.Accept = uei.Accept;

                // The application's answer always overrides e.Accept; the steps below run only on
                // acceptance.
                if (uei.Accept)
                {
                    // Only BadCertificateInvalid and BadCertificateUntrusted lead to the
                    // validator's Accept call. An accepted certificate with any other error is
                    // accepted for this validation only, through e.Accept.
                    if (uei.ValidationError == StatusCodes.BadCertificateInvalid ||
                        uei.ValidationError == StatusCodes.BadCertificateUntrusted)
                    {
                        uei.CertificateValidator.Accept(e.Certificate, e.Error);

                        // save certificates into stores
                        if (uei.Persist &&
                            e.TrustedStore != null)
                        {
                            // Persistence needs both the application's Persist flag and a trusted
                            // store on the event. Issuer certificates are added only when an
                            // issuer store and an issuer list are both present.
                            e.TrustedStore.Add(uei.Certificate, true, false, null);
                            if (e.IssuerStore != null && uei.Issuers != null)
                            {
                                foreach (var issuer in uei.Issuers)
                                {
                                    e.IssuerStore.Add(issuer, true, false, null);
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion
    }
    #endregion
}
