/*
 * Handles three kinds of service request for the server: it builds the Write response from
 * finished results, runs Call requests, and starts HistoryRead requests. BeginCall and
 * BeginHistoryReadData share one pattern. They validate the request, then look up a handle for
 * each operation through RootNodeManager, and open one transaction per manager that owns a handle.
 * They start every operation, then finish each transaction. Results are collected in a shared
 * request-data object whose OperationComplete() reports when the last operation is done. Whichever
 * path gets that report, the Begin method or a completion callback such as OnCallComplete, calls
 * the matching End method, which fills in gaps, adds diagnostics, attaches the response and
 * reports completion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeTra.UaBase;
using NormeTra.UaServer;
using NormeTra.UaServer.Model;
using ObjectIds = NormeTra.UaBase.ObjectIds;
using DataTypes = NormeTra.UaBase.DataTypes;
using Objects = NormeTra.UaBase.Objects;

namespace NormeTra.UaServer
{
    public partial class ServerManager
    {
        #region Private Methods

        /// <summary>
        /// Processes the response to a write request.
        /// </summary>
        /// <param name="data">Asynchronous request that is being processed.</param>
        /// <param name="doNotBlockThread">If true, tells the thread to not block or wait for the operation.</param>
        private void EndWrite(WriteAsyncRequestData data, bool doNotBlockThread)
        {
            // Trace output is written only when interface-call tracing is enabled, so the tracing
            // has no cost when it is off.
            if (TraceServerModuleInfo.IncludeInterfaceCall)
            {
                TraceServerModuleInfo.InterfaceCall("=> ServerManager.EndWrite");
            }

            try
            {
                // dump results.
                if (TraceServerModuleInfo.IncludeInterfaceCall)
                {
                    // The results are wrapped in a Variant only so the tracer can format the whole
                    // collection as one value.
                    TraceServerModuleInfo.InterfaceCall("TranslateResults={0}", new Variant(data.Results));
                }

                // send partial results if service call is being aborted.
                if (data.Context.OperationStatus == StatusCodes.BadRequestCancelledByClient)
                {
                    // A cancelled request returns here without attaching a response and without
                    // calling OnAsyncRequestComplete. The finally block still writes the exit
                    // trace.
                    return;
                }

                // create diagnostics if requested.
                bool hasDiagnostics = false;

                // Any single non-Good status is enough to consider diagnostics. The loop does not
                // stop early, but the outcome is the same.
                for (int ii = 0; ii < data.Results.Count; ii++)
                {
                    if (data.Results[ii] != StatusCodes.Good)
                    {
                        hasDiagnostics = true;
                    }
                }

                // Diagnostics are built only when a result failed and the context's
                // DiagnosticsMasks has at least one bit in OperationAll. If either condition
                // fails, data.DiagnosticInfos is left as it was.
                if (hasDiagnostics && (((int)data.Context.DiagnosticsMasks & ((int)DiagnosticsMasks.OperationAll))) != 0)
                {
                    // The diagnostics list is index-aligned with Results. For example, results
                    // [Good, Bad, Good] give [null, info, null].
                    data.DiagnosticInfos = new DiagnosticInfoCollection();

                    for (int ii = 0; ii < data.Results.Count; ii++)
                    {
                        data.DiagnosticInfos.Add(null);

                        if (data.Results[ii] != StatusCodes.Good)
                        {
                            // CreateDiagnostics builds each entry from the request context and
                            // that result's status code.
                            data.DiagnosticInfos[ii] = CreateDiagnostics(data.Context, data.Results[ii]);
                        }
                    }
                }

                // return response.
                WriteResponse response = new WriteResponse()
                {
                    Results = data.Results,
                    DiagnosticInfos = data.DiagnosticInfos
                };

                // The response is attached to the incoming request before completion is reported,
                // so the completion step can send it.
                data.Incoming.Response = response;

                // report that the request has been completed.
                OnAsyncRequestComplete(data.Context, data.Incoming, doNotBlockThread);
            }
            catch (Exception ex)
            {
                // Any exception while building the response is turned into an error for this
                // request instead of escaping to the caller.
                OnAsyncRequestError(data.Context, data.Incoming, doNotBlockThread, ex);
            }
            finally
            {
                if (TraceServerModuleInfo.IncludeInterfaceCall)
                {
                    TraceServerModuleInfo.InterfaceCall("<= ServerManager.EndWrite");
                }
            }
        }
        /// <summary>
        /// Handles a Call request.
        /// </summary>
        /// <param name="context">The context.</param>
        private void BeginCall(RequestContext context)
        {
            // Trace output is written only when interface-call tracing is enabled.
            if (TraceServerModuleInfo.IncludeInterfaceCall)
            {
                TraceServerModuleInfo.InterfaceCall("=> ServerManager.BeginCall");
            }

            // This try has no catch, so the StatusExceptions thrown below pass to the caller,
            // which turns them into a failed response for the whole request.
            try
            {
                // get incoming request from the context.
                IEndpointIncomingRequest incoming = context.Incoming;

                // validate the incoming request parameters.
                CallRequest request = (CallRequest)incoming.Request;

                // A null or empty MethodsToCall fails the whole request with BadNothingToDo before
                // any lookup runs.
                if (request.MethodsToCall == null || request.MethodsToCall.Count == 0)
                {
                    throw new StatusException(StatusCodes.BadNothingToDo);
                }

                // check if the request has exceeded the maximum method calls.
                if (request.MethodsToCall.Count > m_sessionLimits.MaxNodesPerMethodCall)
                {
                    throw new StatusException(StatusCodes.BadTooManyOperations);
                }

                if (TraceServerModuleInfo.IncludeInterfaceCall)
                {
                    // Only distinct object and method ids are traced, so repeated targets appear
                    // once.
                    TraceServerModuleInfo.InterfaceCall("MethodsToCall.Count={0}", request.MethodsToCall.Count);
                    TraceServerModuleInfo.InterfaceCall("ObjectIds={0}", new Variant(new List<NodeId>((from i in request.MethodsToCall select i.ObjectId).Distinct())));
                    TraceServerModuleInfo.InterfaceCall("MethodIds={0}", new Variant(new List<NodeId>((from i in request.MethodsToCall select i.MethodId).Distinct())));
                }

                // prepare results.
                List<MethodOperationHandle> handles = new List<MethodOperationHandle>(request.MethodsToCall.Count);
                // The capacity matches the request size. The loop below adds exactly one entry per
                // method, so index ii of results lines up with MethodsToCall[ii].
                CallMethodResultCollection results = new CallMethodResultCollection(request.MethodsToCall.Count);

                // keep a list of the transactions.
                Dictionary<IMethodManager, TransactionHandle> transactions = new Dictionary<IMethodManager, TransactionHandle>();

                // create a helper to track the number of pending operations.
                CallAsyncRequestData data = new CallAsyncRequestData() { Context = context, Incoming = incoming, Request = request, Results = results, OperationCount = request.MethodsToCall.Count };

                // initialize the results. This step looks up the method handles.
                bool operationComplete = false;

                // The first pass only looks up handles and opens transactions. No method is run
                // until every operation has a handle or a failed result.
                for (int ii = 0; ii < request.MethodsToCall.Count; ii++)
                {
                    // look up the node.
                    MethodHandle handle = null;
                    // A bad lookup status becomes that method's final result, and the method
                    // counts as finished at once.
                    StatusCode error = RootNodeManager.GetMethodHandle(context, request.MethodsToCall[ii].ObjectId, request.MethodsToCall[ii].MethodId, out handle);

                    if (StatusCode.IsBad(error))
                    {
                        lock (data)
                        {
                            results.Add(new CallMethodResult()
                            {
                                StatusCode = error
                            });

                            // OR-ing with the earlier value keeps a true from a previous step, so
                            // a later call cannot clear it. Only a true from OperationComplete()
                            // ends the request early.
                            operationComplete = (data.OperationComplete() || operationComplete);
                            continue;
                        }
                    }

                    // prepare transaction.
                    TransactionHandle transaction = null;

                    // Methods owned by the same manager share one transaction. For example, five
                    // methods spread over two managers open two transactions.
                    if (!transactions.TryGetValue(handle.MethodManager, out transaction))
                    {
                        // The transaction receives the total method count, OnCallComplete as its
                        // completion handler, and data as user data. The callback uses that user
                        // data to find this request's results.
                        error = handle.MethodManager.BeginCallTransaction(context, (uint)request.MethodsToCall.Count, new CallCompleteEventHandler(OnCallComplete), data, out transaction);

                        if (StatusCode.IsBad(error))
                        {
                            lock (data)
                            {
                                results.Add(new CallMethodResult()
                                {
                                    StatusCode = error
                                });

                                operationComplete = (data.OperationComplete() || operationComplete);
                                continue;
                            }
                        }

                        // The transaction is cached only if it opened successfully. A later method
                        // on the same manager then tries to open it again.
                        transactions.Add(handle.MethodManager, transaction);
                    }

                    // add operation.
                    handles.Add(new MethodOperationHandle(handle)
                    {
                        Index = ii,
                        Transaction = transaction
                    });

                    // The null placeholder keeps indexes aligned. It is later replaced by a start
                    // failure, by OnCallComplete, or by BadTimeout in EndCall.
                    results.Add(null);
                }

                // call the nodes.
                if (handles.Count > 0)
                {
                    // Each operation carries its original index, so its input arguments and result
                    // slot are found by that index, not by ii.
                    for (int ii = 0; ii < handles.Count; ii++)
                    {
                        // call the node manager.
                        MethodOperationHandle operation = handles[ii];
                        // A successful start means the manager will report the outcome later
                        // through OnCallComplete. Only a bad status is handled here.
                        StatusCode error = operation.MethodManager.BeginCall(operation, request.MethodsToCall[operation.Index].InputArguments);

                        if (StatusCode.IsBad(error))
                        {
                            // The lock is on the same data object that OnCallComplete locks, so
                            // results written here and results written by callbacks do not
                            // interleave.
                            lock (data)
                            {
                                results[operation.Index] = new CallMethodResult()
                                {
                                    StatusCode = error
                                };

                                operationComplete = (data.OperationComplete() || operationComplete);
                            }
                        }
                    }
                }

                // complete transactions.
                foreach (KeyValuePair<IMethodManager, TransactionHandle> entry in transactions)
                {
                    // Each manager's transaction is finished only after all of its operations were
                    // started.
                    entry.Key.FinishCallTransaction(entry.Value);
                }

                // end the request early if all validations failed or the request is empty.
                if (operationComplete)
                {
                    // EndCall runs on the request thread here, so doNotBlockThread is false. When
                    // operations finish later, OnCallComplete calls EndCall instead.
                    EndCall(data, false);
                }
            }
            finally
            {
                if (TraceServerModuleInfo.IncludeInterfaceCall)
                {
                    TraceServerModuleInfo.InterfaceCall("<= ServerManager.BeginCall");
                }
            }
        }
        /// <summary>
        /// Completion callback registered in BeginCall. It stores one method's result in its slot
        /// and calls EndCall when OperationComplete() reports that the last operation has finished.
        /// </summary>
        private void OnCallComplete(MethodOperationHandle handle, object userData, CallMethodResult result, bool doNotBlockThread)
        {
            if (TraceServerModuleInfo.IncludeProgramFlow)
            {
                TraceServerModuleInfo.ProgramFlow("=> ServerManager.OnCallComplete");
            }

            // process result.
            try
            {
                // userData is the CallAsyncRequestData passed in when the transaction was opened
                // in BeginCall.
                CallAsyncRequestData data = userData as CallAsyncRequestData;

                bool operationComplete = false;

                // Storing the result and counting it happen under one lock, so only the callback
                // that finishes the last operation sees a true value.
                lock (data)
                {
                    data.Results[handle.Index] = result;
                    operationComplete = (data.OperationComplete() || operationComplete);
                }

                // complete request if all operations have returned.
                if (operationComplete)
                {
                    // The manager's doNotBlockThread flag is passed on, so the response path
                    // follows the caller's threading request.
                    EndCall(data, doNotBlockThread);
                }
            }
            catch (Exception exception)
            {
                // Exceptions are logged and absorbed, so they never reach the method manager that
                // invoked the callback.
                TraceServerModuleInfo.Error(exception, "Unexpected error processing OnCallComplete.");
            }
            finally
            {
                if (TraceServerModuleInfo.IncludeProgramFlow)
                {
                    TraceServerModuleInfo.ProgramFlow("<= ServerManager.OnCallComplete");
                }
            }
        }
        /// <summary>
        /// Completes the call.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="doNotBlockThread">If true, tells the thread to not block or wait for the operation.</param>
        private void EndCall(CallAsyncRequestData data, bool doNotBlockThread)
        {
            // Trace output is written only when interface-call tracing is enabled.
            if (TraceServerModuleInfo.IncludeInterfaceCall)
            {
                TraceServerModuleInfo.InterfaceCall("=> ServerManager.EndCall");
            }

            try
            {
                if (TraceServerModuleInfo.IncludeInterfaceCall)
                {
                    TraceServerModuleInfo.InterfaceCall("CallResults={0}", new Variant(new List<StatusCode>(from i in data.Results select i.StatusCode)));
                    TraceServerModuleInfo.InterfaceCall("OutputArguments.Count={0}", new Variant(new List<int>(from i in data.Results select i.OutputArguments.Count)));
                }

                // abort if the request has been cancelled.
                if (data.Context.OperationStatus == StatusCodes.BadRequestCancelledByClient)
                {
                    // A cancelled request returns without attaching a response or reporting
                    // completion.
                    return;
                }

                // fill in missing results and check for diagnostics.
                bool hasDiagnostics = false;

                for (int ii = 0; ii < data.Results.Count; ii++)
                {
                    // A slot that is still null never received an outcome, so it is reported as
                    // BadTimeout instead of being sent empty.
                    if (data.Results[ii] == null)
                    {
                        data.Results[ii] = new CallMethodResult()
                        {
                            StatusCode = StatusCodes.BadTimeout
                        };
                    }

                    if (data.Results[ii].InputArgumentResults != null)
                    {
                        // When per-argument results exist, matching diagnostics are built for each
                        // input argument of that method.
                        data.Results[ii].InputArgumentDiagnosticInfos = CreateDiagnostics(data.Context, data.Results[ii].InputArgumentResults);
                    }

                    // Unlike EndWrite, the trigger here is a status code that already carries
                    // Diagnostics, not a bad status.
                    if (data.Results[ii].StatusCode.Diagnostics != null)
                    {
                        hasDiagnostics = true;
                    }
                }

                // create diagnostics.
                if (hasDiagnostics)
                {
                    // One diagnostics entry is built per result from its status code, so the list
                    // lines up with Results.
                    data.DiagnosticInfos = CreateDiagnostics(data.Context, from c in data.Results select c.StatusCode);
                }

                // return response.
                CallResponse response = new CallResponse()
                {
                    Results = data.Results,
                    DiagnosticInfos = data.DiagnosticInfos
                };

                // The response is attached before completion is reported, so the completion step
                // can send it.
                data.Incoming.Response = response;

                // report that the request has been completed.
                OnAsyncRequestComplete(data.Context, data.Incoming, doNotBlockThread);
            }
            catch (Exception ex)
            {
                // Any exception while building the response becomes an error for this request.
                OnAsyncRequestError(data.Context, data.Incoming, doNotBlockThread, ex);
            }
            finally
            {
                if (TraceServerModuleInfo.IncludeInterfaceCall)
                {
                    TraceServerModuleInfo.InterfaceCall("<= ServerManager.EndCall");
                }
            }
        }

        /// <summary>
        /// Handles a HistoryRead request.
        /// </summary>
        /// <param name="context">The context.</param>
        private void BeginHistoryRead(RequestContext context)
        {
            // Trace output is written only when interface-call tracing is enabled.
            if (TraceServerModuleInfo.IncludeInterfaceCall)
            {
                TraceServerModuleInfo.InterfaceCall("=> ServerManager.BeginHistoryRead");
            }

            // This try has no catch, so the StatusExceptions thrown below fail the whole request
            // in the caller.
            try
            {
                // get incoming request from the context.
                IEndpointIncomingRequest incoming = context.Incoming;

                // validate the incoming request parameters.
                HistoryReadRequest request = (HistoryReadRequest)incoming.Request;

                // A null or empty NodesToRead fails the whole request with BadNothingToDo.
                if (request.NodesToRead == null || request.NodesToRead.Count == 0)
                {
                    throw new StatusException(StatusCodes.BadNothingToDo);
                }

                if (TraceServerModuleInfo.IncludeInterfaceCall)
                {
                    TraceServerModuleInfo.InterfaceCall("NodesToRead.Count={0}", request.NodesToRead.Count);
                    // Only distinct node ids are traced.
                    TraceServerModuleInfo.InterfaceCall("NodeIds={0}", new Variant(new List<NodeId>((from i in request.NodesToRead select i.NodeId).Distinct())));
                }

                // validate HistoryReadDetails.
                HistoryReadDetails historyReadDetails = ExtensionObject.GetObject<HistoryReadDetails>(request.HistoryReadDetails);

                // Requests that only release continuation points skip details validation.
                if (!request.ReleaseContinuationPoints)
                {
                    // Details are optional only when every node resumes from a continuation point.
                    // Otherwise they must be present and IsValid() must accept them, or the
                    // request fails with BadHistoryOperationInvalid.
                    if (!AllNodesToReadHaveContinuationPoint(request.NodesToRead)
                        && (historyReadDetails == null || !historyReadDetails.IsValid()))
                    {
                        throw new StatusException(StatusCodes.BadHistoryOperationInvalid);
                    }
                }

                // determine transaction type.
                TransactionType transactionType = TransactionType.Unknown;

                // The details' type id is used as a uint, so the data type id and both default
                // encoding ids all select the same kind of read. Null details, or an identifier
                // that is not a uint, give 0.
                switch ((historyReadDetails?.TypeId.Identifier as uint?).GetValueOrDefault())
                {
                    case DataTypes.ReadRawModifiedDetails:
                    case Objects.ReadRawModifiedDetails_Encoding_DefaultBinary:
                    case Objects.ReadRawModifiedDetails_Encoding_DefaultXml:
                        {
                            transactionType = TransactionType.HistoryReadRaw;
                            break;
                        }

                    case DataTypes.ReadProcessedDetails:
                    case Objects.ReadProcessedDetails_Encoding_DefaultBinary:
                    case Objects.ReadProcessedDetails_Encoding_DefaultXml:
                        {
                            transactionType = TransactionType.HistoryReadProcessed;
                            break;
                        }

                    case DataTypes.ReadAtTimeDetails:
                    case Objects.ReadAtTimeDetails_Encoding_DefaultBinary:
                    case Objects.ReadAtTimeDetails_Encoding_DefaultXml:
                        {
                            transactionType = TransactionType.HistoryReadAtTime;
                            break;
                        }

                    case DataTypes.ReadEventDetails:
                    case Objects.ReadEventDetails_Encoding_DefaultBinary:
                    case Objects.ReadEventDetails_Encoding_DefaultXml:
                        {
                            transactionType = TransactionType.HistoryReadEvents;
                            break;
                        }
                }

                // Details of an unrecognized type are rejected. Null details stay Unknown and
                // continue.
                if (transactionType == TransactionType.Unknown && historyReadDetails != null)
                {
                    throw new StatusException(StatusCodes.BadHistoryOperationUnsupported);
                }

                // pass the request off to the appropriate handler.
                if (transactionType != TransactionType.HistoryReadEvents)
                {
                    BeginHistoryReadData(context, incoming, request, historyReadDetails, transactionType);
                }
                else
                {
                    BeginHistoryReadEvent(context, incoming, request, historyReadDetails, transactionType);
                }
            }
            finally
            {
                if (TraceServerModuleInfo.IncludeInterfaceCall)
                {
                    TraceServerModuleInfo.InterfaceCall("<= ServerManager.BeginHistoryRead");
                }
            }
        }
        /// <summary>
        /// Handles a HistoryRead request to read raw, processed or at time data.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="incoming">The incoming request.</param>
        /// <param name="request">The request.</param>
        /// <param name="details">The details.</param>
        /// <param name="transactionType">The transaction type.</param>
        private void BeginHistoryReadData(
            RequestContext context,
            IEndpointIncomingRequest incoming,
            HistoryReadRequest request,
            HistoryReadDetails details,
            TransactionType transactionType)
        {
            // check timestamps.
            if (request.TimestampsToReturn < TimestampsToReturn.Source || request.TimestampsToReturn > TimestampsToReturn.Both)
            {
                // An out-of-range TimestampsToReturn is tolerated only when every node resumes
                // from a continuation point.
                if (!AllNodesToReadHaveContinuationPoint(request.NodesToRead))
                {
                    throw new StatusException(StatusCodes.BadTimestampsToReturnInvalid);
                }
            }

            // check if the request has exceeded the maximum reads.
            if (request.NodesToRead.Count > m_sessionLimits.MaxNodesPerHistoryDataRead)
            {
                // The history data limit is checked against the total node count before any
                // lookup.
                throw new StatusException(StatusCodes.BadTooManyOperations);
            }

            // validate some parameters.
            if (transactionType == TransactionType.HistoryReadProcessed)
            {
                if (details is ReadProcessedDetails processedDetails)
                {
                    // A processed read needs exactly one aggregate per node. For example, three
                    // nodes with two aggregates fail with BadInvalidArgument.
                    if (request.NodesToRead.Count != processedDetails.AggregateType.Count)
                    {
                        throw new StatusException(StatusCodes.BadInvalidArgument);
                    }
                }
            }

            // prepare results.
            HistoryReadResultCollection results = new HistoryReadResultCollection(request.NodesToRead.Count);
            // Results stay index-aligned with NodesToRead because each loop pass below adds
            // exactly one entry.
            List<HistoryDataOperationHandle> handles = new List<HistoryDataOperationHandle>(request.NodesToRead.Count);

            // keep a list of the transactions.
            Dictionary<IHistoryReadDataManager, HistoryDataTransactionHandle> transactions = new Dictionary<IHistoryReadDataManager, HistoryDataTransactionHandle>();

            // create a helper to track the number of pending operations.
            HistoryReadAsyncRequestData data = new HistoryReadAsyncRequestData() { Context = context, Incoming = incoming, Request = request, Results = results, OperationCount = request.NodesToRead.Count };

            // initialize the results. This step looks up the history data handles.
            bool operationComplete = false;

            // Each node produces one result entry here. It is either final, or a null placeholder
            // for a read that still has to start.
            for (int ii = 0; ii < request.NodesToRead.Count; ii++)
            {
                // check if the old continuation point should be released.
                if (request.ReleaseContinuationPoints)
                {
                    // In release mode no read happens. Each continuation point is looked up in the
                    // session and disposed, and the node counts as finished.
                    HistoryContinuationPoint continuationPoint = context.Session.RestoreHistoryContinuationPoint(request.NodesToRead[ii].ContinuationPoint);

                    if (continuationPoint == null)
                    {
                        // A continuation point the session does not recognize gives
                        // BadContinuationPointInvalid for that node only. The other nodes are
                        // still processed.
                        results.Add(new HistoryReadResult() { StatusCode = StatusCodes.BadContinuationPointInvalid });
                    }
                    // release.
                    else
                    {
                        continuationPoint.Dispose();
                        results.Add(new HistoryReadResult() { StatusCode = StatusCodes.Good });
                    }

                    // Every node in release mode counts as finished right away, so the request can
                    // end at the early-completion step without any manager call.
                    operationComplete = (data.OperationComplete() || operationComplete);
                    continue;
                }

                // look up the node.
                HistoryDataHandle handle = null;
                // A bad lookup status becomes that node's final result, and the node counts as
                // finished.
                StatusCode error = RootNodeManager.GetHistoryDataHandle(context, request.NodesToRead[ii].NodeId, out handle);

                if (StatusCode.IsBad(error))
                {
                    results.Add(new HistoryReadResult()
                    {
                        StatusCode = error
                    });

                    operationComplete = (data.OperationComplete() || operationComplete);
                    continue;
                }

                // prepare transaction.
                HistoryDataTransactionHandle transaction = null;

                if (!transactions.TryGetValue(handle.ReadManager, out transaction))
                {
                    // One transaction is opened per read manager. It receives the total node
                    // count, the timestamps choice, the read kind, the details,
                    // OnHistoryReadDataComplete as its completion handler, and data as user data.
                    error = handle.ReadManager.BeginHistoryReadDataTransaction(context, (uint)request.NodesToRead.Count, request.TimestampsToReturn, transactionType, details, new HistoryReadDataCompleteEventHandler(OnHistoryReadDataComplete), data, out transaction);

                    if (StatusCode.IsBad(error))
                    {
                        results.Add(new HistoryReadResult()
                        {
                            StatusCode = error
                        });

                        operationComplete = (data.OperationComplete() || operationComplete);
                        continue;
                    }

                    // The transaction is cached only if it opened successfully. A later node on
                    // the same manager then tries to open it again.
                    transactions.Add(handle.ReadManager, transaction);
                }

                // add operation.
                handles.Add(new HistoryDataOperationHandle(handle)
                {
                    Index = ii,
                    Transaction = transaction
                });

                // The null placeholder is replaced later by a start failure or by the manager's
                // completion callback.
                results.Add(null);
            }

            // call the nodes.
            if (handles.Count > 0)
            {
                for (int ii = 0; ii < handles.Count; ii++)
                {
                    HistoryDataOperationHandle operation = handles[ii];

                    // call the node manager.
                    StatusCode error = StatusCodes.BadNotSupported;

                    // A transaction type with no case here, such as Unknown, leaves error as
                    // BadNotSupported, so that node fails with BadNotSupported.
                    switch (transactionType)
                    {
                        case TransactionType.HistoryReadRaw:
                            {
                                error = handles[ii].ReadManager.BeginHistoryReadRaw(handles[ii], request.NodesToRead[operation.Index]);
                                break;
                            }

                        case TransactionType.HistoryReadProcessed:
                            {
                                error = handles[ii].ReadManager.BeginHistoryReadProcessed(handles[ii], request.NodesToRead[operation.Index]);
                                break;
                            }

                        case TransactionType.HistoryReadAtTime:
                            {
                                error = handles[ii].ReadManager.BeginHistoryReadAtTime(handles[ii], request.NodesToRead[operation.Index]);
                                break;
                            }
                    }

                    // A successful start means the outcome arrives later through the callback.
                    // Only a bad status is written here.
                    if (StatusCode.IsBad(error))
                    {
                        // The lock protects against completion callbacks that may already be
                        // writing other slots of the same results.
                        lock (data)
                        {
                            results[operation.Index] = new HistoryReadResult()
                            {
                                StatusCode = error
                            };

                            operationComplete = (data.OperationComplete() || operationComplete);
                        }
                    }
                }
            }

            // complete transactions.
            foreach (KeyValuePair<IHistoryReadDataManager, HistoryDataTransactionHandle> entry in transactions)
            {
                // Each manager's transaction is finished only after all of its reads were started.
                entry.Key.FinishHistoryReadDataTransaction(entry.Value);
            }

            // end the request early if all validations failed or the request is empty.
            if (operationComplete)
            {
                // EndHistoryRead runs on the request thread here. When reads finish later, the
                // request is completed through the registered callback instead.
                EndHistoryRead(data, false);
            }
        }
        #endregion
    }
}
