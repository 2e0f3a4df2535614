/*
 * Finishes OPC UA requests for the server: it turns query results, service exceptions and
 * synchronous outcomes into response headers, service faults and diagnostics, and hands them back
 * to the endpoint. Query paging works through continuation points: each completion callback saves
 * the point in the session and returns its Id bytes, and BeginQueryNext restores the point from
 * those bytes and resumes the query on that point's own query manager. Every completion path
 * builds a fresh ResponseHeader from the RequestContext, updates the shared rejected-request
 * counters under a lock when an exception was raised, and calls Session.RequestComplete last.
 * Separately, a one-shot timer re-registers the server with a discovery server, doubling its retry
 * delay after each failure.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using System.Reflection;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

using NormeTra.UaBase;
using NormeTra.UaServer.Model;
using DataTypes = NormeTra.UaBase.DataTypes;

using Trace = NormeTra.UaBase.TraceBase<NormeTra.UaServer.TraceServerModuleInfo>;
using TraceStack = NormeTra.UaBase.TraceBase<NormeTra.UaBase.TraceStackModuleInfo>;

namespace NormeTra.UaServer
{
    /// <summary>
    /// Provide a basic OPC UA server implementation.
    /// </summary>
    public partial class ServerManager : SessionServerBase, IServerMethods, IServerConfigurationMethods, ITraceObjectMethods
    {
        /// <summary>
        /// Called by the server when an query first request completes asynchronously.
        /// </summary>
        private void OnQueryFirstComplete(
            QueryHandle operationHandle,
            object callbackData,
            QueryDataSetCollection queryDataSets,
            QueryContinuationPoint continuationPoint,
            ParsingResultCollection parsingResults,
            ContentFilterResult filterResult,
            bool doNotBlockThread)
        {
            // Logged through ProgramFlow rather than InterfaceCall because this runs as a callback
            // from the query manager, not as a service entry point.
            Trace.ProgramFlow("=> ServerManager.OnQueryFirstComplete");

            // check if the operation has been identified to be cancelled.
            QueryAsyncRequestData request;
            // callbackData is the QueryAsyncRequestData that the Begin method passed to the query
            // manager; it carries the context and the incoming request needed to complete the
            // response.
            request = callbackData as QueryAsyncRequestData;

            // A request the client already cancelled gets no response built here and no completion
            // call, so its session bookkeeping is left to whatever handled the cancellation.
            if (request.Context.OperationStatus == StatusCodes.BadRequestCancelledByClient)
            {
                return;
            }

            // Any failure while building the response becomes a ServiceFault via
            // OnAsyncRequestError, so the endpoint still receives exactly one answer for the
            // request.
            try
            {
                // convert the parsing results to a list of diagnostics.
                bool hasErrors = false;
                // Stays null unless at least one parsing result carries diagnostics, which keeps
                // the DiagnosticInfos array empty on the wire for clean results.
                DiagnosticInfoCollection diagnostics = null;

                if (parsingResults != null)
                {
                    // A single pass both fills gaps and detects errors, so every element is
                    // non-null before the Select below reads StatusCode from it.
                    for (int ii = 0; ii < parsingResults.Count; ii++)
                    {
                        if (parsingResults[ii] == null)
                        {
                            // A null entry is replaced with a Good result, so the Select below
                            // never dereferences null and the response keeps one entry per parsed
                            // element.
                            parsingResults[ii] = new ParsingResult() { StatusCode = StatusCodes.Good };
                        }

                        // Having diagnostics attached is what marks a result as needing a
                        // DiagnosticInfo, not simply a Bad code.
                        if (parsingResults[ii].StatusCode.Diagnostics != null)
                        {
                            hasErrors = true;
                        }
                    }

                    if (hasErrors)
                    {
                        // CreateDiagnostics returns one entry per parsing result in the same
                        // order, with nulls where none applies, so index i of DiagnosticInfos
                        // matches index i of ParsingResults.
                        diagnostics = CreateDiagnostics(
                            request.Context,
                            parsingResults.Select(c => c.StatusCode));
                    }
                }

                // save the new continuation point.
                if (continuationPoint != null)
                {
                    // The point must be stored in the session before the response goes out;
                    // otherwise a fast QueryNext could fail to restore it from the returned Id
                    // bytes.
                    request.Context.Session.SaveQueryContinuationPoint(continuationPoint);
                }

                // build the service response.
                QueryFirstResponse response = new QueryFirstResponse();

                // The Id bytes are the only handle the client gets; BeginQueryNext passes exactly
                // these bytes to RestoreQueryContinuationPoint. A null value tells the client that
                // no more data sets remain.
                response.ContinuationPoint = (continuationPoint != null)?continuationPoint.Id.ToByteArray():null;
                response.QueryDataSets = queryDataSets;
                response.ParsingResults = parsingResults;
                response.DiagnosticInfos = diagnostics;
                response.FilterResult = filterResult;

                // complete the operation.
                request.Incoming.Response = response;
                // OnAsyncRequestComplete replaces the response header but keeps its ServiceResult,
                // so the response must be attached to Incoming before this call.
                OnAsyncRequestComplete(request.Context, request.Incoming, doNotBlockThread);
            }
            catch (Exception exception)
            {
                // Passing the same context means the fault header echoes the client's request
                // handle and honours its diagnostics masks and locales.
                OnAsyncRequestError(request.Context, request.Incoming, doNotBlockThread, exception);
            }
            finally
            {
                Trace.InterfaceCall("<= ServerManager.OnQueryFirstComplete");
            }
        }

        /// <summary>
        /// Begins an asynchronous query next request.
        /// </summary>
        public virtual void BeginQueryNext(RequestContext context, IEndpointIncomingRequest incoming)
        {
            // Unlike the completion callbacks, this method has no catch: validation and start-up
            // failures propagate as StatusException to the caller, which turns them into a fault.
            Trace.InterfaceCall("=> ServerManager.BeginQueryNext");

            try
            {
                // validate and extract inputs.
                QueryNextRequest request = (QueryNextRequest)incoming.Request;

                // A null or zero-length continuation point leaves nothing to resume, so the
                // request is rejected with BadNothingToDo before any session lookup.
                if (request.ContinuationPoint == null || request.ContinuationPoint.Length == 0)
                {
                    throw new StatusException(StatusCodes.BadNothingToDo);
                }

                // create a request data structure to hold all the asynchronous methods arguments.
                QueryAsyncRequestData data = new QueryAsyncRequestData()
                {
                    Context = context,
                    Incoming = incoming
                };

                // find the continuation point.
                QueryContinuationPoint continuationPoint = context.Session.RestoreQueryContinuationPoint(request.ContinuationPoint);

                // Null means the session does not know these bytes, for example because the point
                // was already released or never issued to this session.
                if (continuationPoint == null)
                {
                    throw new StatusException(StatusCodes.BadContinuationPointInvalid);
                }

                // perform operation.
                StatusCode error = continuationPoint.QueryManager.BeginQuery(
                    context,
                    continuationPoint,
                    request.ReleaseContinuationPoint,
                    OnQueryNextComplete,
                    data);

                // check for error.
                if (StatusCode.IsBad(error))
                {
                    // BeginQuery reports a synchronous start-up failure through its return value;
                    // throwing turns it into the same fault path as the validation errors above.
                    throw new StatusException(error);
                }
            }
            finally
            {
                // The finally block only traces; the actual response arrives later through
                // OnQueryNextComplete, invoked with the data object built above.
                Trace.InterfaceCall("<= ServerManager.BeginQueryNext");
            }
        }

        /// <summary>
        /// Called by the server when an query next request completes asynchronously.
        /// </summary>
        private void OnQueryNextComplete(
            QueryHandle operationHandle,
            object callbackData,
            QueryDataSetCollection queryDataSets,
            QueryContinuationPoint continuationPoint,
            ParsingResultCollection parsingResults,
            ContentFilterResult filterResult,
            bool doNotBlockThread)
        {
            // Same callback shape as OnQueryFirstComplete, but QueryNext carries no parsing or
            // filter results, so only data sets and the revised point are returned.
            Trace.ProgramFlow("=> ServerManager.OnQueryNextComplete");

            // check if the operation has been identified to be cancelled.
            QueryAsyncRequestData request;
            request = callbackData as QueryAsyncRequestData;

            // Cancelled requests return early, exactly as in OnQueryFirstComplete.
            if (request.Context.OperationStatus == StatusCodes.BadRequestCancelledByClient)
            {
                return;
            }

            try
            {
                // save the new continuation point.
                if (continuationPoint != null)
                {
                    // A non-null point means more data remains; it is saved so the next QueryNext
                    // can restore it by its Id.
                    request.Context.Session.SaveQueryContinuationPoint(continuationPoint);
                }

                // build the service response.
                QueryNextResponse response = new QueryNextResponse();

                // Null when the query manager handed back no point, for example after the last
                // page or when the client asked to release the point.
                response.RevisedContinuationPoint = (continuationPoint != null)?continuationPoint.Id.ToByteArray():null;
                response.QueryDataSets = queryDataSets;

                // complete the operation.
                request.Incoming.Response = response;
                // Completion, fault handling and session release follow the same path as
                // QueryFirst.
                OnAsyncRequestComplete(request.Context, request.Incoming, doNotBlockThread);
            }
            catch (Exception exception)
            {
                OnAsyncRequestError(request.Context, request.Incoming, doNotBlockThread, exception);
            }
            finally
            {
                Trace.InterfaceCall("<= ServerManager.OnQueryNextComplete");
            }
        }
        /// <summary>
        /// Initializes the Namespace MetaDataType with the appropriate NodeManager.
        /// </summary>
        private void EvaluateNamespaceMetaDataType()
        {
            // The IncludeInterfaceCall check skips building the trace call when interface tracing
            // is off.
            if (Trace.IncludeInterfaceCall)
            {
                Trace.InterfaceCall("=> ServerManager.EvaluateNamespaceMetaDataType");
            }

            try
            {
                //Check NodeManagers for namespace meta
                ushort index = 0;

                // Node managers are looked up by consecutive namespace index starting at 0; the
                // first index with no manager ends the walk.
                INodeManager nodeManager = this.RootNodeManager.FindNodeManager(index);
                while (nodeManager != null)
                {
                    // Only BaseNodeManager instances support namespace metadata evaluation; other
                    // INodeManager implementations are skipped but do not stop the loop.
                    var baseNodeManager = nodeManager as BaseNodeManager;
                    if (baseNodeManager != null)
                    {
                        baseNodeManager.EvaluateNamespaceMetaData();
                    }

                    // Pre-increment moves to the next namespace index before the lookup. Because
                    // the loop stops at the first null, a namespace after a gap in the indices is
                    // never visited.
                    nodeManager = this.RootNodeManager.FindNodeManager(++index);
                }
            }
            finally
            {
                if (Trace.IncludeInterfaceCall)
                {
                    Trace.InterfaceCall("<= ServerManager.EvaluateNamespaceMetaDataType");
                }
            }
        }
        /// <summary>
        /// Evaluates the role permissions.
        /// </summary>
        private void EvaluateRolePermissions()
        {
            // Mirrors EvaluateNamespaceMetaDataType, but asks each BaseNodeManager to evaluate
            // role permissions instead.
            if (Trace.IncludeInterfaceCall)
            {
                Trace.InterfaceCall("=> ServerManager.EvaluateRolePermissions");
            }

            try
            {
                // The same index walk as above: start at namespace 0 and stop at the first index
                // that FindNodeManager cannot resolve.
                ushort index = 0;

                INodeManager nodeManager = this.RootNodeManager.FindNodeManager(index);
                while (nodeManager != null)
                {
                    var baseNodeManager = nodeManager as BaseNodeManager;
                    if (baseNodeManager != null)
                    {
                        // Managers that are not BaseNodeManager are skipped without being
                        // evaluated.
                        baseNodeManager.EvaluateRolePermissions();
                    }

                    // Advance to the next namespace index; a null result ends the loop.
                    nodeManager = this.RootNodeManager.FindNodeManager(++index);
                }
            }
            finally
            {
                if (Trace.IncludeInterfaceCall)
                {
                    Trace.InterfaceCall("<= ServerManager.EvaluateRolePermissions");
                }
            }
        }

        /// <summary>
        /// Called by the node managers to report a event.
        /// </summary>
        /// <param name="e">The e.</param>
        public void ReportEvent(GenericEvent e)
        {
            // A null notifier id is forwarded to the root node manager, which decides how to route
            // an event that has no originating notifier.
            this.RootNodeManager.ReportEvent(null, e);
        }

        /// <summary>
        /// Called by the node managers to report a event.
        /// </summary>
        /// <param name="notifierId">The node id of the notifier object that originated or is relaying the event.</param>
        /// <param name="e">The object encapsulating the event detail.</param>
        public void ReportEvent(NodeId notifierId, GenericEvent e)
        {
            // Routing is entirely delegated to RootNodeManager; this overload only forwards the
            // notifier id given by the caller.
            this.RootNodeManager.ReportEvent(notifierId, e);
        }

        /// <summary>
        /// Called when the RootNodeManager starts.
        /// </summary>
        protected virtual void OnRootNodeManagerStarted(RootNodeManager nodeManager)
        {
        }

        /// <summary>
        /// Called when the SessionManager starts.
        /// </summary>
        protected virtual void OnSessionManagerStarted(SessionManager sessionManager)
        {
        }

        /// <summary>
        /// Called when the SubscriptionManager starts.
        /// </summary>
        protected virtual void OnSubscriptionManagerStarted(SubscriptionManager subscriptionManager)
        {
        }

        /// <summary>
        /// Creates the request context.
        /// </summary>
        protected virtual RequestContext CreateRequestContext(
            RequestHeader requestHeader,
            IEndpointIncomingRequest incoming,
            ServiceType requestType,
            SecureChannelContext channelContext)
        {
            // The header is traced before validation, so a request that fails validation still
            // appears in the trace.
            if (Trace.IncludeInterfaceCall)
            {
                // Placeholder {1} is the client's request handle and {0} the service type, giving
                // lines such as "VALIDATE[7] Read".
                Trace.InterfaceCall("VALIDATE[{1}] {0}", requestType, requestHeader.RequestHandle);
            }

            // session is null for discovery and register.
            ValidateRequest(requestHeader);

            // The request header is validated before the running check, so a malformed header is
            // reported with its own error even while the server is halted.
            if (!IsRunning)
            {
                // BadServerHalted is thrown before any session lookup, so a stopped server creates
                // no request contexts.
                throw new StatusException(StatusCodes.BadServerHalted);
            }

            // create a new context.
            RequestContext context = this.SessionManager.CreateRequestContext(requestHeader, requestType, channelContext);

            // save asynchronous callback data.
            context.Incoming = incoming;

            // The context holds Incoming so that asynchronous completions can reach the endpoint
            // request from the context alone.
            return context;
        }

        /// <summary>
        /// Called when an exception has occurred.
        /// </summary>
        protected virtual StatusCode TranslateException(
            DiagnosticsMasks diagnosticsMasks,
            IList<string> preferredLocales,
            Exception e)
        {
            // A null exception yields the generic Bad code rather than throwing.
            if (e == null)
            {
                // Returned untranslated; no translation manager is consulted for the null case.
                return StatusCodes.Bad;
            }

            // check if the exception is wrapping a status code.
            StatusException status = e as StatusException;

            // A plain .NET exception is wrapped as BadUnexpectedError carrying its message, so
            // callers always get a StatusCode and never a raw exception.
            if (status == null)
            {
                // Non-status exceptions return here, before the translation manager is consulted,
                // so their text is not localized.
                return new StatusCode(e, StatusCodes.BadUnexpectedError, e.Message);
            }

            // update status with translated strings.
            ITranslationManager translator = TranslationManager;

            // Without a translation manager the status is returned as raised, including any text
            // or symbolic id it already carries.
            if (translator == null)
            {
                return status.StatusCode;
            }

            // With no text and no symbolic id of its own, the bare code is translated, for example
            // into the default strings loaded by LoadDefaultStrings.
            if (LocalizedText.IsNullOrEmpty(status.LocalizedText) && string.IsNullOrEmpty(status.SymbolicId))
            {
                return translator.Translate(preferredLocales, status.StatusCode);
            }
            else
            {
                // Stays Good unless the client's masks ask for inner status or inner diagnostics,
                // so inner errors are dropped when not requested.
                StatusCode delayedStatusCode = StatusCodes.Good;

                // Either mask bit is enough; for example, a client that requested only
                // ServiceInnerDiagnostics still gets InnerStatus copied.
                if ((diagnosticsMasks & (DiagnosticsMasks.ServiceInnerStatusCode | DiagnosticsMasks.ServiceInnerDiagnostics)) != 0)
                {
                    delayedStatusCode = status.InnerStatus;
                }

                LocalizedText localizedText = null;
                // The exception's own localized text is kept only if the client asked for
                // service-level localized text; otherwise null lets the translator supply one.
                if ((diagnosticsMasks & DiagnosticsMasks.ServiceLocalizedText) != 0)
                {
                    localizedText = status.LocalizedText;
                }

                // The status code is rebuilt from its parts so that the two mask decisions above
                // take effect before translation.
                StatusCode tmpStatusCode = new StatusCode(
                    status.StatusCode.Code,
                    status.SymbolicId,
                    status.NamespaceUri,
                    localizedText,
                    status.AdditionalInfo,
                    delayedStatusCode);

                return translator.Translate(preferredLocales, tmpStatusCode);
            }
        }

        /// <summary>
        /// Creates a DiagnosticsInfo object from a StatusCode.
        /// </summary>
        private DiagnosticInfo CreateDiagnostics(RequestContext context, StatusCode error)
        {
            // If the client requested no operation-level diagnostics, no DiagnosticInfo is built
            // at all and null is returned.
            if ((context.DiagnosticsMasks & DiagnosticsMasks.OperationAll) == 0)
            {
                return null;
            }

            // A code that already carries diagnostics is used as-is; only a bare code is passed
            // through the translation manager first.
            if (error.Diagnostics == null)
            {
                error = TranslationManager.Translate(context.PreferredLocales, error);
            }

            // The DiagnosticInfo appends its strings to context.DiagnosticsStrings, which the
            // response header later copies into its StringTable; the false flag differs from the
            // true used for the service-level diagnostics in the error handlers.
            return new DiagnosticInfo(error, context.DiagnosticsMasks, false, context.DiagnosticsStrings);
        }

        /// <summary>
        /// Creates a DiagnosticsInfoCollection object from an array of StatusCodes.
        /// </summary>
        private DiagnosticInfoCollection CreateDiagnostics(RequestContext context, IEnumerable<StatusCode> errors)
        {
            // The same mask gate as the single-code overload, so the whole collection is skipped
            // when operation diagnostics are off.
            if ((context.DiagnosticsMasks & DiagnosticsMasks.OperationAll) == 0)
            {
                return null;
            }

            DiagnosticInfoCollection diagnostics = new DiagnosticInfoCollection();
            bool hasErrors = false;

            // One entry is added per input, so output positions line up with input positions. For
            // example, [Good, Bad-with-diagnostics, Good] gives [null, info, null].
            foreach (StatusCode error in errors)
            {
                DiagnosticInfo diagnosticInfo = null;

                // Only codes with attached diagnostics produce an entry; every other position
                // receives null as a placeholder.
                if (error.Diagnostics != null)
                {
                    diagnosticInfo = CreateDiagnostics(context, error);
                    hasErrors = true;
                }

                diagnostics.Add(diagnosticInfo);
            }

            // If nothing had diagnostics, null is returned rather than a list of nulls, so the
            // response carries an empty DiagnosticInfos array.
            if (!hasErrors)
            {
                return null;
            }

            return diagnostics;
        }

        /// <summary>
        /// Loads the default strings to be used for diagnostics.
        /// </summary>
        private void LoadDefaultStrings()
        {
            // The strings come from an embedded resource in the assembly that defines NodeId, so
            // no file on disk is needed.
            Stream stream = null;

            // find file that contains the status codes.
            foreach (string resourceName in typeof(NodeId).Assembly.GetManifestResourceNames())
            {
                // The match ignores case and takes the first resource whose name ends with
                // ".StatusCodes.csv"; any later matches are ignored.
                if (resourceName.EndsWith(".StatusCodes.csv", StringComparison.OrdinalIgnoreCase))
                {
                    stream = typeof(NodeId).Assembly.GetManifestResourceStream(resourceName);
                    break;
                }
            }

            // no strings available.
            if (stream == null)
            {
                // With no such resource the resource manager is simply left without default
                // strings; this is not treated as an error.
                return;
            }

            // load strings.
            using (StreamReader reader = new StreamReader(stream))
            {
                // Each line is expected to read Name,Id,Text; the loop reads the next line on
                // every path, including each skip.
                string line = reader.ReadLine();

                while (line != null)
                {
                    if (String.IsNullOrEmpty(line))
                    {
                        line = reader.ReadLine();
                        continue;
                    }

                    // A plain comma split, so commas inside the text produce extra tokens, which
                    // are rejoined below.
                    string[] tokens = line.Split(',');

                    // Lines with fewer than three fields have no text and are skipped.
                    if (tokens.Length < 3)
                    {
                        line = reader.ReadLine();
                        continue;
                    }

                    uint id = 0;

                    try
                    {
                        // Substring(2) drops the first two characters, expected to be a hex
                        // prefix. For example, " 0x00AB0000" trims to "0x00AB0000" and parses as
                        // hex 00AB0000.
                        id = Convert.ToUInt32(tokens[1].Trim().Substring(2), 16);
                    }
                    catch (Exception)
                    {
                        // A malformed or too-short id field throws, and only that line is skipped,
                        // not the whole file.
                        line = reader.ReadLine();
                        continue;
                    }

                    StringBuilder buffer = new StringBuilder();

                    // Tokens from index 2 on are rejoined with commas. For example, "N,0x1,Text,
                    // more" splits into four tokens and yields "Text, more".
                    for (int ii = 2; ii < tokens.Length; ii++)
                    {
                        if (ii > 2)
                        {
                            buffer.Append(',');
                        }

                        buffer.Append(tokens[ii]);
                    }

                    // Every loaded string is registered under "en-US", keyed by the parsed numeric
                    // id.
                    this.ResourceManager.Add(id, "en-US", buffer.ToString());
                    line = reader.ReadLine();
                }
            }
        }

        /// <summary>
        /// Called when a async service request is completed.
        /// </summary>
        protected virtual void OnAsyncRequestComplete(
            RequestContext context,
            IEndpointIncomingRequest incoming,
            bool doNotBlockThread)
        {
            // This overload serves requests that have a RequestContext; session-less discovery
            // requests use the overload below.
            if (Trace.IncludeInterfaceCall)
            {
                Trace.InterfaceCall("COMPLETE[{1}] {0}", context.RequestType, context.ClientHandle);
            }

            // A fresh header replaces whatever the service handler set, so the timestamp, request
            // handle and string table always come from this server.
            ResponseHeader header = new ResponseHeader();
            header.Timestamp = DateTime.UtcNow;
            header.RequestHandle = context.ClientHandle;
            // The ServiceResult is the one value kept from the service handler's header, so
            // handlers report their result there.
            header.ServiceResult = incoming.Response.ResponseHeader.ServiceResult;
            // The string table is copied from the strings gathered in the context while building
            // DiagnosticInfos, so their string indices stay valid.
            header.StringTable = new StringCollection(context.DiagnosticsStrings);
            incoming.Response.ResponseHeader = header;

            // When the completion thread must not block, the response is queued through
            // ScheduleIncomingRequest instead of being sent inline.
            if (doNotBlockThread)
            {
                ScheduleIncomingRequest(incoming);
            }
            else
            {
                // Inline completion always reports Good at this level, since errors go through
                // OnAsyncRequestError.
                incoming.OperationCompleted(incoming.Response, StatusCodes.Good);
            }

            // Session-less requests have a null session; for all others the session is told the
            // request is finished after the response is handed off.
            if (context.Session != null)
            {
                context.Session.RequestComplete(context);
            }
        }

        /// <summary>
        /// Called when a async service request is completed.
        /// </summary>
        protected virtual void OnAsyncRequestComplete(
            IEndpointIncomingRequest incoming,
            bool doNotBlockThread)
        {
            // Without a context there is no request handle, so the trace shows empty brackets and
            // names only the two discovery services it recognises.
            if (Trace.IncludeInterfaceCall)
            {
                // The request's TypeId identifier is cast to UInt32 and compared with the data
                // type ids; other request types complete without a trace line.
                switch ((UInt32)incoming.Request.TypeId.Identifier)
                {
                    case DataTypes.FindServersRequest:
                        Trace.InterfaceCall("COMPLETE[] {0}", ServiceType.FindServers);
                        break;

                    case DataTypes.GetEndpointsRequest:
                        Trace.InterfaceCall("COMPLETE[] {0}", ServiceType.GetEndpoints);
                        break;
                }
            }

            // The response header is not rebuilt here; the response goes out with the header its
            // service handler set.
            if (doNotBlockThread)
            {
                ScheduleIncomingRequest(incoming);
            }
            else
            {
                // No session exists on this path, so there is no RequestComplete call.
                incoming.OperationCompleted(incoming.Response, StatusCodes.Good);
            }
        }

        /// <summary>
        /// Called when a async service request generated an error.
        /// </summary>
        protected virtual void OnAsyncRequestError(
            RequestContext context,
            IEndpointIncomingRequest incoming,
            bool doNotBlockThread,
            Exception e)
        {
            // The trace includes the exception type and message next to the service name and
            // client handle.
            if (Trace.IncludeInterfaceCall)
            {
                Trace.InterfaceCall("ERROR[{1}] {0} [{2}] {3}", context.RequestType, context.ClientHandle, e.GetType().Name, e.Message);
            }

            // The exception is mapped to a StatusCode using the client's masks and locales; see
            // TranslateException for how each case is handled.
            StatusCode error = TranslateException(context.DiagnosticsMasks, context.PreferredLocales, e);

            // The counters are shared with OnRequestError and may be updated from different
            // threads, so both handlers lock m_diagnostics.
            lock (m_diagnostics)
            {
                m_diagnostics.ServerDiagnosticsSummary.RejectedRequestsCount++;

                // A security rejection is also counted in the total above, so
                // SecurityRejectedRequestsCount is a subset of RejectedRequestsCount.
                if (IsSecurityError(e))
                {
                    m_diagnostics.ServerDiagnosticsSummary.SecurityRejectedRequestsCount++;
                }
            }

            ResponseHeader header = new ResponseHeader();
            header.Timestamp = DateTime.UtcNow;
            header.RequestHandle = context.ClientHandle;
            header.ServiceResult = error;
            // The true flag marks this as service-level diagnostics, in contrast to the false used
            // by CreateDiagnostics for operation-level entries.
            header.ServiceDiagnostics = new DiagnosticInfo(error, context.DiagnosticsMasks, true, context.DiagnosticsStrings);
            header.StringTable = new StringCollection(context.DiagnosticsStrings);

            // Any partial response the handler may have set is discarded; the client receives only
            // a ServiceFault carrying this header.
            incoming.Response = new ServiceFault() { ResponseHeader = header };

            if (doNotBlockThread)
            {
                ScheduleIncomingRequest(incoming);
            }
            else
            {
                // Inline completion passes the translated error, whereas successful completions
                // pass Good.
                incoming.OperationCompleted(incoming.Response, error);
            }

            // The session is released even on failure, so a failed request does not stay
            // registered with it.
            if (context.Session != null)
            {
                context.Session.RequestComplete(context);
            }
        }

        /// <summary>
        /// Called when a synchronous service request completes successfully.
        /// </summary>
        protected virtual ResponseHeader OnRequestComplete(RequestContext context)
        {
            // The synchronous counterpart of OnAsyncRequestComplete: it returns a header for the
            // caller to attach instead of sending the response itself.
            if (Trace.IncludeInterfaceCall)
            {
                Trace.InterfaceCall("COMPLETE[{1}] {0}", context.RequestType, context.ClientHandle);
            }

            ResponseHeader header = new ResponseHeader();
            header.Timestamp = DateTime.UtcNow;
            header.RequestHandle = context.ClientHandle;
            // Always Good here, because synchronous failures go through OnRequestError instead.
            header.ServiceResult = StatusCodes.Good;
            header.StringTable = new StringCollection(context.DiagnosticsStrings);

            // The session is released before the caller sends the response that carries this
            // header.
            if (context.Session != null)
            {
                context.Session.RequestComplete(context);
            }

            // The string table in the returned header holds the strings already gathered in the
            // context, so operation diagnostics built earlier in the request can reference them.
            return header;
        }

        /// <summary>
        /// Called when a synchronous service request generated an error.
        /// </summary>
        protected virtual ResponseHeader OnRequestError(RequestContext context, Exception e)
        {
            if (Trace.IncludeInterfaceCall)
            {
                Trace.InterfaceCall("ERROR[{1}] {0} [{2}] {3}", context.RequestType, context.ClientHandle, e.GetType().Name, e.Message);
            }

            // The same translation, counters and header as OnAsyncRequestError, except that the
            // header is returned instead of a ServiceFault being sent.
            StatusCode error = TranslateException(context.DiagnosticsMasks, context.PreferredLocales, e);

            // The same lock as the asynchronous error path protects these counters.
            lock (m_diagnostics)
            {
                m_diagnostics.ServerDiagnosticsSummary.RejectedRequestsCount++;

                if (IsSecurityError(e))
                {
                    m_diagnostics.ServerDiagnosticsSummary.SecurityRejectedRequestsCount++;
                }
            }

            ResponseHeader header = new ResponseHeader();
            header.Timestamp = DateTime.UtcNow;
            header.RequestHandle = context.ClientHandle;
            header.ServiceResult = error;
            // Service-level diagnostics are built with the true flag, as in the asynchronous error
            // path.
            header.ServiceDiagnostics = new DiagnosticInfo(error, context.DiagnosticsMasks, true, context.DiagnosticsStrings);
            header.StringTable = new StringCollection(context.DiagnosticsStrings);

            if (context.Session != null)
            {
                context.Session.RequestComplete(context);
            }

            // The caller places this header in its own fault response.
            return header;
        }

        /// <summary>
        /// Returns true if the exception indicates an authorization error.
        /// </summary>
        private bool IsSecurityError(Exception e)
        {
            // Only StatusException can be classed as a security error; any other exception type
            // counts as an ordinary rejection.
            StatusException status = e as StatusException;

            if (status == null)
            {
                return false;
            }

            // Matching on CodeBits ignores the lower bits of the code, so a listed code still
            // matches when extra info bits are set.
            switch (status.StatusCode.CodeBits)
            {
                case StatusCodes.BadSecurityChecksFailed:
                case StatusCodes.BadCertificateInvalid:
                case StatusCodes.BadCertificateTimeInvalid:
                case StatusCodes.BadCertificateIssuerTimeInvalid:
                case StatusCodes.BadCertificateHostNameInvalid:
                case StatusCodes.BadCertificateUriInvalid:
                case StatusCodes.BadSecurityPolicyRejected:
                case StatusCodes.BadSecurityModeRejected:
                case StatusCodes.BadCertificateUseNotAllowed:
                case StatusCodes.BadCertificateIssuerUseNotAllowed:
                case StatusCodes.BadCertificateUntrusted:
                case StatusCodes.BadCertificateRevoked:
                case StatusCodes.BadCertificateIssuerRevoked:
                case StatusCodes.BadNoValidCertificates:
                case StatusCodes.BadCertificateRevocationUnknown:
                case StatusCodes.BadCertificateIssuerRevocationUnknown:
                case StatusCodes.BadIdentityTokenRejected:
                case StatusCodes.BadApplicationSignatureInvalid:
                case StatusCodes.BadUserSignatureInvalid:
                case StatusCodes.BadUserAccessDenied:
                case StatusCodes.BadIdentityTokenInvalid:
                case StatusCodes.BadSecureChannelIdInvalid:
                case StatusCodes.BadSecureChannelTokenUnknown:
                case StatusCodes.BadIdentityChangeNotSupported:

                    // Every listed code covers certificate, security policy, secure channel or
                    // user identity checks; any other code falls through to false.
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Finds an endpoint for Applications to use when registering with a Discovery Server.
        /// </summary>

        private EndpointDescription SelectEndpointForRegisterServer(EndpointDescriptionCollection endpoints, Uri discoveryUrl, string transportProfileUri)
        {
            // Stays null if no endpoint passes the filters, which the caller reports as no
            // suitable endpoint.
            EndpointDescription destination = null;

            // The filters are checked in order; an endpoint must pass all three before it can
            // compete for the best match.
            foreach (EndpointDescription source in endpoints)
            {
                // check that the transport profile is the same.
                if (source.Server.ApplicationType != ApplicationType.DiscoveryServer || source.TransportProfileUri != transportProfileUri)
                {
                    continue;
                }

                // check that the secure channel is available.
                if (Application.ApplicationCertificate == null && source.SecurityMode != MessageSecurityMode.None)
                {
                    // Without an application certificate no secure channel can be opened, so only
                    // endpoints with SecurityMode None remain.
                    continue;
                }

                // ensure url is suitable.
                if (!source.EndpointUrl.StartsWith(discoveryUrl.Scheme))
                {
                    continue;
                }

                // save the best match.
                if (destination == null || destination.SecurityLevel < source.SecurityLevel || destination.SecurityLevel == source.SecurityLevel && destination.SecurityMode < source.SecurityMode)
                {
                    // A higher SecurityLevel wins; on a tie, the higher SecurityMode enum value
                    // wins. For example, level 3 beats level 1 regardless of mode. Since && binds
                    // before ||, the tie check applies only when the levels are equal.
                    destination = source;
                }
            }

            return destination;
        }

        /// <summary>
        /// Periodically register the server with the configured Discovery Servers.
        /// </summary>
        private void OnRegisterServer(object state)
        {
            if (Trace.IncludeInterfaceCall)
            {
                Trace.InterfaceCall("=> ServerManager.OnRegisterServer");
            }

            EndpointDescription destination = null;

            // The same URL is used both for endpoint discovery and, through its scheme, for
            // endpoint filtering.
            Uri url = m_settings.DiscoveryServerUrl;

            try
            {
                // cancel timer;
                if (m_registrationTimer != null)
                {
                    // The timer that fired this callback is disposed first, so at most one pending
                    // timer exists; each path below creates at most one new one-shot timer.
                    m_registrationTimer.Dispose();
                    m_registrationTimer = null;
                }

                // find a suitable endpoint of the Discovery Server.
                string transportProfileUri = TransportProfiles.ChooseProfile(url?.ToString());

                // A discovery client is used first only to list the discovery server's endpoints;
                // it is disposed before registration starts.
                using (DiscoveryClient client = DiscoveryClient.Create(Application, null, url, transportProfileUri, ThreadPool))
                {
                    RequestHeader requestHeader = new RequestHeader()
                    {
                        Timestamp = DateTime.UtcNow,
                        ReturnDiagnostics = 0,
                        TimeoutHint = 2000
                    };

                    // discover each endpoints available on the application.
                    EndpointDescriptionCollection endpoints = null;

                    // The discovery URL is passed as the endpoint URL, and the empty locale and
                    // profile lists apply no filtering, so all endpoints come back.
                    client.GetEndpoints(
                        requestHeader,
                        url.ToString(),
                        new StringCollection(),
                        new StringCollection(),
                        out endpoints);

                    // choose the best endpoint that can be used to register.
                    destination = SelectEndpointForRegisterServer(endpoints, url, transportProfileUri);

                    if (destination == null)
                    {
                        TraceStack.Warning(
                            "Cannot register with LDS because no suitable endpoint is available. Url={0}, UseSecurity={1}",
                            url,
                            Application.ApplicationCertificate != null);

                        // Returning here creates no new timer, and the old one was disposed above,
                        // so no further registration attempt is scheduled from this path.
                        return;
                    }
                }

                // Create a registration client.
                using (RegistrationClient registration = RegistrationClient.Create(Application, destination, null, ThreadPool))
                {
                    RequestHeader requestHeader = new RequestHeader()
                    {
                        Timestamp = DateTime.UtcNow,
                        ReturnDiagnostics = 0,
                        TimeoutHint = 2000
                    };

                    // choose the first endpoint available.
                    ApplicationDescription application = null;

                    // The server's own ApplicationDescription is taken from the first configured
                    // endpoint; all endpoints are expected to describe the same application.
                    foreach (EndpointDescription ii in Application.Endpoints)
                    {
                        application = ii.Server;
                        break;
                    }

                    // prepare request.
                    RegisteredServer registeredServer = new RegisteredServer()
                    {
                        ServerNames = new LocalizedTextCollection(new LocalizedText[] { application.ApplicationName }),
                        ServerType = application.ApplicationType,
                        ServerUri = application.ApplicationUri,
                        ProductUri = application.ProductUri,
                        GatewayServerUri = application.GatewayServerUri,
                        DiscoveryUrls = application.DiscoveryUrls,
                        IsOnline = true,
                        SemaphoreFilePath = null,
                    };

                    // register with server if required.
                    if (m_settings.DisableRegisterServer2)
                    {
                        // When RegisterServer2 is disabled in the settings, the plain
                        // RegisterServer call is used without the mDNS configuration.
                        registration.RegisterServer(
                            requestHeader,
                            registeredServer);

                    }
                    else
                    {
                        try
                        {
                            // register server.
                            ExtensionObjectCollection configurationInfo = new ExtensionObjectCollection();

                            // RegisterServer2 also carries an mDNS discovery configuration that
                            // advertises the server capabilities from the configuration.
                            configurationInfo.Add(new ExtensionObject(
                                new MdnsDiscoveryConfiguration()
                                {
                                    MdnsServerName = null,
                                    ServerCapabilities = m_configuration.ServerCapabilities
                                }));

                            registration.RegisterServer2(
                                requestHeader,
                                registeredServer,
                                configurationInfo,
                                out _,
                                out _);
                        }
                        catch (StatusException exception)
                        {
                            // revert to RegisterServer if RegisterServer2 is not supported.
                            if (exception.StatusCode.Code != StatusCodes.BadServiceUnsupported)
                            {
                                // Only BadServiceUnsupported falls back to RegisterServer; any
                                // other status error goes to the outer catch, which schedules a
                                // retry.
                                throw;
                            }

                            registration.RegisterServer(requestHeader, registeredServer);
                        }
                        catch (TimeoutException)
                        {
                            // After a timeout the client is rebuilt before the fallback call,
                            // instead of reusing the one whose request timed out.
                            using (RegistrationClient client = RegistrationClient.Create(Application, destination, null, ThreadPool))
                            {
                                // create the client again and revert to RegisterServer.
                                client.RegisterServer(requestHeader, registeredServer);
                            }
                        }
                        catch (AggregateException exception)
                        {
                            // only a cancelled task is handled here.
                            if (exception.InnerException == null || exception.InnerException is not TaskCanceledException)
                            {
                                // Only an AggregateException wrapping a TaskCanceledException is
                                // handled here; anything else goes to the outer catch and retry.
                                throw;
                            }

                            using (RegistrationClient client = RegistrationClient.Create(Application, destination, null, ThreadPool))
                            {
                                // create the client again and revert to RegisterServer.
                                client.RegisterServer(requestHeader, registeredServer);
                            }
                        }
                    }

                    // register again after configured interval.
                    TraceStack.Info(
                        "Registered with LDS. Re-registering in {1}s. Url={0}",
                        url,
                        m_settings.RegistrationInterval);

                    // After a success, the next attempt runs after RegistrationInterval seconds
                    // with a null state, which resets the backoff delay. The Infinite period makes
                    // the timer fire once.
                    m_registrationTimer = new Timer(OnRegisterServer, null, m_settings.RegistrationInterval * 1000, Timeout.Infinite);
                }
            }
            catch (Exception e)
            {
                // The retry delay travels as the timer state; it is null after a successful run or
                // a first attempt.
                int? delay = state as int?;

                if (delay == null)
                {
                    // The first failure retries after 1000 ms.
                    delay = 1000;
                }
                else
                {
                    // Each further failure doubles the delay: 1000, 2000, 4000 ms and so on.
                    delay *= 2;
                }

                // The delay is capped at the normal registration interval. For example, with
                // RegistrationInterval 30 it grows 1000, 2000 … 16000, then stays at 30000 ms.
                delay = Math.Min(m_settings.RegistrationInterval * 1000, delay.Value);

                TraceStack.Warning(e, "Could not register with LDS. Re-registering in {1}s. Url={0}", url, delay.Value/1000);
                // The delay is passed both as the state and as the due time, so the next failure
                // doubles it from here.
                m_registrationTimer = new Timer(OnRegisterServer, delay.Value, delay.Value, Timeout.Infinite);
            }
            finally
            {
                if (Trace.IncludeInterfaceCall)
                {
                    // The trace prefix here is "Server." rather than the "ServerManager." used on
                    // entry.
                    Trace.InterfaceCall("<= Server.OnRegisterServer");
                }
            }
        }
    }
}
