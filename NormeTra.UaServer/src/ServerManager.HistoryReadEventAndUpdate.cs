/*
 * Runs the server side of history event reads and of history updates. Each request is split into
 * one operation per entry and grouped into one transaction per node manager. Every operation's
 * slot in a shared result list is filled either at once with an error or later by a manager's
 * completion callback. HistoryReadAsyncRequestData and HistoryUpdateAsyncRequestData carry the
 * context, request, results and outstanding count between the start methods and the callbacks. The
 * order of steps is fixed: register all operations, then start them, then finish each transaction.
 * Whoever completes the last operation builds and sends the response.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Linq;

using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    public partial class ServerManager : NormeTra.UaBase.SessionServerBase, NormeTra.UaServer.IServerMethods, NormeTra.UaServer.IServerConfigurationMethods, NormeTra.UaServer.Model.ITraceObjectMethods
    {
        /// <summary>
        /// Validates an event history read, resolves each node to a read manager, opens one
        /// transaction per manager, starts every read and then finishes the transactions. Results
        /// arrive either synchronously here or through OnHistoryReadEventComplete.
        /// </summary>
        private void BeginHistoryReadEvent(
            RequestContext context,
            IEndpointIncomingRequest incoming,
            HistoryReadRequest request,
            HistoryReadDetails details,
            TransactionType transactionType)
        {
            // An out-of-range TimestampsToReturn is tolerated only when every node carries a
            // continuation point, because such calls continue or release an earlier read.
            if ((int)request.TimestampsToReturn < 0 ||
                (int)request.TimestampsToReturn > ((int)TimestampsToReturn.Neither))
            {
                // An empty NodesToRead passes this check, since
                // AllNodesToReadHaveContinuationPoint returns true for an empty sequence.
                if (!AllNodesToReadHaveContinuationPoint(request.NodesToRead))
                {
                    throw new StatusException(StatusCodes.BadTimestampsToReturnInvalid);
                }
            }

            // The whole request is rejected before any result is built, so the client gets a
            // service fault rather than per-node errors.
            if (request.NodesToRead.Count > m_sessionLimits.MaxNodesPerHistoryEventRead)
            {
                throw new StatusException(StatusCodes.BadTooManyOperations);
            }

            // Each loop iteration adds exactly one entry, either an error or a null placeholder,
            // so results[i] always belongs to NodesToRead[i], and operation.Index can address it
            // later.
            HistoryReadResultCollection results = new HistoryReadResultCollection(request.NodesToRead.Count);
            List<HistoryEventOperationHandle> operations = new List<HistoryEventOperationHandle>(request.NodesToRead.Count);
            // Keyed by manager, so nodes served by the same manager share one transaction. For
            // example, three nodes where two belong to manager A and one to B give two
            // transactions.
            Dictionary<IHistoryReadEventManager,HistoryEventTransactionHandle> transactions = new Dictionary<IHistoryReadEventManager,HistoryEventTransactionHandle>();

            // This object is the shared state handed to every manager callback. It is also the
            // lock object that guards Results and the completion count.
            HistoryReadAsyncRequestData data = new HistoryReadAsyncRequestData()
            {
                Context = context,
                Incoming = incoming,
                Request = request,
                Results = results,
                OperationCount = request.NodesToRead.Count
            };

            // This becomes true only if the final operation completes on this thread. Otherwise a
            // callback ends the request. With zero nodes nothing completes, the flag stays false
            // and EndHistoryRead is not called here.
            bool allOperationsComplete = false;

            for (int ii = 0; ii < request.NodesToRead.Count; ii++)
            {
                // In release mode no read is started. Each continuation point is looked up in the
                // session, disposed if found, and its node is answered at once.
                if (request.ReleaseContinuationPoints)
                {
                    // An unknown or already used continuation point gives null and yields
                    // BadContinuationPointInvalid for that node only.
                    HistoryContinuationPoint cp = context.Session.RestoreHistoryContinuationPoint(request.NodesToRead[ii].ContinuationPoint);

                    if (cp == null)
                    {
                        results.Add(new HistoryReadResult() { StatusCode = StatusCodes.BadContinuationPointInvalid });
                    }
                    else
                    {
                        cp.Dispose();
                        results.Add(new HistoryReadResult() { StatusCode = StatusCodes.Good });
                    }

                    // Every synchronously answered node must still be counted, or the outstanding
                    // count never reaches the total and the response is never sent.
                    allOperationsComplete |= data.OperationComplete();
                    continue; // don't need to do anymore processing
                }

                // fetch node handle.
                HistoryEventHandle eventHandle = null;

                // A bad status, for example an unknown node or one without event history, fails
                // only this node and leaves the rest of the request running.
                StatusCode error = this.RootNodeManager.GetHistoryEventHandle(
                    context,
                    request.NodesToRead[ii].NodeId,
                    out eventHandle);

                if (StatusCode.IsBad(error))
                {
                    results.Add(new HistoryReadResult() { StatusCode = error });
                    allOperationsComplete |= data.OperationComplete();
                    continue;
                }

                // register transaction.
                HistoryEventTransactionHandle transaction = null;
                // The first node of each manager opens its transaction. Later nodes of the same
                // manager reuse it.
                if (!transactions.TryGetValue(eventHandle.ReadManager, out transaction))
                {
                    // The total node count of the whole request is passed, not the count for this
                    // manager. The details are cast to ReadEventDetails, so other detail types
                    // throw here. The callback and data are bound to the transaction for later
                    // completion.
                    error = eventHandle.ReadManager.BeginHistoryReadEventTransaction(
                        context,
                        (uint)request.NodesToRead.Count,
                        transactionType,
                        (ReadEventDetails)details,
                        new HistoryReadEventCompleteEventHandler(OnHistoryReadEventComplete),
                        data,
                        out transaction);

                    if (StatusCode.IsBad(error))
                    {
                        results.Add(new HistoryReadResult() { StatusCode = error });
                        allOperationsComplete |= data.OperationComplete();
                        continue;
                    }

                    // Only successful transactions are stored, so the finish loop below never sees
                    // a failed one.
                    transactions.Add(eventHandle.ReadManager, transaction);
                }
            
                // register operation.
                HistoryEventOperationHandle operation = new HistoryEventOperationHandle(eventHandle);
                // Index ties the operation back to its slot in NodesToRead and results.
                operation.Index = ii;
                operation.Transaction = transaction;
                operations.Add(operation);

                // return a place holder.
                results.Add(null);
            }
            
            // start reads.
            if (operations.Count > 0)
            {
                // Reads start only after all operations are registered. A callback that fires
                // during this loop then finds its placeholder already present.
                for (int ii = 0; ii < operations.Count; ii++)
                {
                    HistoryEventOperationHandle operation = operations[ii];

                    StatusCode error = operation.ReadManager.BeginHistoryReadEvent(
                        operations[ii],
                        request.NodesToRead[operation.Index]);

                    if (StatusCode.IsBad(error))
                    {
                        // Managers may already be calling back on other threads, so error slots
                        // and the counter are updated under the same lock the callbacks use.
                        lock (data)
                        {
                            results[operation.Index] = new HistoryReadResult() { StatusCode = error };
                            allOperationsComplete |= data.OperationComplete();
                        }
                    }
                }
            }
            
            // finish transactions.
            foreach (KeyValuePair<IHistoryReadEventManager,HistoryEventTransactionHandle> kvp in transactions)
            {
                // Each transaction is finished after all its operations were started.
                kvp.Key.FinishHistoryReadEventTransaction(kvp.Value);
            }
            
            // This path runs when every node failed or was released synchronously. It also runs
            // when the last outstanding callback completed before this point.
            if (allOperationsComplete)
            {
                EndHistoryRead(data, false);
            }
        }

        /// <summary>
        /// Completion callback for history data reads. It stores the manager's result in the slot
        /// chosen by the operation's Index and counts the operation done. The caller whose count
        /// completes the request ends it.
        /// </summary>
        private void OnHistoryReadDataComplete(
            HistoryDataOperationHandle operationHandle,
            object callbackData,
            HistoryReadResult result,
            bool doNotBlockThread)
        {
            if (TraceBase<TraceServerModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceServerModuleInfo>.ProgramFlow("=> ServerManager.OnHistoryReadComplete");
            }

            try
            {
                // If callbackData is not HistoryReadAsyncRequestData, data is null and the lock
                // throws. The catch below then logs the error and the request is not ended here.
                HistoryReadAsyncRequestData data = callbackData as HistoryReadAsyncRequestData;

                bool allOperationsComplete = false;

                // Storing the result and counting it form one step under the lock, so two
                // callbacks cannot both see themselves as last.
                lock (data)
                {
                    data.Results[operationHandle.Index] = result;
                    allOperationsComplete |= data.OperationComplete();
                }

                // EndHistoryRead runs outside the lock, so building and sending the response does
                // not hold up other callbacks.
                if (allOperationsComplete)
                {
                    EndHistoryRead(data, doNotBlockThread);
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged and swallowed so they never propagate back into the
                // calling node manager.
                TraceBase<TraceServerModuleInfo>.Error(e, "Unexpected error processing OnHistoryReadComplete.");
            }
            finally
            {
                if (TraceBase<TraceServerModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceServerModuleInfo>.ProgramFlow("<= ServerManager.OnHistoryReadComplete");
                }
            }
        }

        /// <summary>
        /// Completion callback for event reads, matching OnHistoryReadDataComplete step for step.
        /// Only the handle type and trace text differ, and results go into the same shared Results
        /// list.
        /// </summary>
        private void OnHistoryReadEventComplete(
            HistoryEventOperationHandle operationHandle,
            object callbackData,
            HistoryReadResult result,
            bool doNotBlockThread)
        {
            if (TraceBase<TraceServerModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceServerModuleInfo>.ProgramFlow("=> ServerManager.OnHistoryReadEventComplete");
            }

            try
            {
                HistoryReadAsyncRequestData data = callbackData as HistoryReadAsyncRequestData;

                bool allOperationsComplete = false;

                // Guarded by the same lock that BeginHistoryReadEvent uses for synchronous errors
                // on this data object.
                lock (data)
                {
                    data.Results[operationHandle.Index] = result;
                    allOperationsComplete |= data.OperationComplete();
                }

                if (allOperationsComplete)
                {
                    EndHistoryRead(data, doNotBlockThread);
                }
            }
            catch (Exception e)
            {
                TraceBase<TraceServerModuleInfo>.Error(e, "Unexpected error processing OnHistoryReadEventComplete.");
            }
            finally
            {
                if (TraceBase<TraceServerModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceServerModuleInfo>.ProgramFlow("<= ServerManager.OnHistoryReadEventComplete");
                }
            }
        }

        /// <summary>
        /// Turns the collected results into a HistoryReadResponse and hands it to the async
        /// completion path. doNotBlockThread is passed through unchanged from the caller.
        /// </summary>
        private void EndHistoryRead(HistoryReadAsyncRequestData data, bool doNotBlockThread)
        {
            if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceServerModuleInfo>.InterfaceCall("=> ServerManager.EndHistoryRead");
            }

            try
            {
                if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall)
                {
                    // For tracing only, a still-null slot is shown as BadTimeout, matching what
                    // the fill-in loop below writes.
                    TraceBase<TraceServerModuleInfo>.InterfaceCall("HistoryReadResults={0}", new Variant((IEnumerable<StatusCode>)new List<StatusCode>(data.Results.Select(i => i != null ? i.StatusCode : (StatusCode)StatusCodes.BadTimeout))));
                }

                // check if call was cancelled.
                if (data.Context.OperationStatus == StatusCodes.BadRequestCancelledByClient)
                {
                    // A request cancelled by the client gets no response built here.
                    return;
                }

                // fill in any nulls.
                bool diagnosticsRequested = false;

                // Slots that no manager answered are still null. They become BadTimeout, so the
                // response never contains null entries.
                for (int ii = 0; ii < data.Results.Count; ii++)
                {
                    if (data.Results[ii] == null)
                    {
                        data.Results[ii] = new HistoryReadResult() { StatusCode = StatusCodes.BadTimeout };
                    }

                    // Diagnostics are built only if at least one status code carries them. A
                    // single entry is enough to turn them on.
                    if (data.Results[ii].StatusCode.Diagnostics != null)
                    {
                        diagnosticsRequested = true;
                    }
                }

                // fill in diagnostics.
                if (diagnosticsRequested)
                {
                    // Diagnostics are created from all status codes in result order, so
                    // DiagnosticInfos lines up index by index with Results.
                    data.DiagnosticInfos = CreateDiagnostics(data.Context, data.Results.Select(c => c.StatusCode));
                }

                // build response.
                HistoryReadResponse response = new HistoryReadResponse()
                {
                    Results = data.Results,
                    DiagnosticInfos = data.DiagnosticInfos
                };

                // The response must be attached to the incoming request before
                // OnAsyncRequestComplete is called.
                data.Incoming.Response = response;

                OnAsyncRequestComplete(data.Context, data.Incoming, doNotBlockThread);
            }
            catch (Exception e)
            {
                // Any failure while building the response is reported through OnAsyncRequestError
                // instead of being thrown to the callback thread.
                OnAsyncRequestError(data.Context, data.Incoming, doNotBlockThread, e);
            }
            finally
            {
                if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceServerModuleInfo>.InterfaceCall("<= ServerManager.EndHistoryRead");
                }
            }
        }

        /// <summary>
        /// Returns false at the first node whose ContinuationPoint is null. An empty collection, or
        /// one where every point is non-null (even empty), returns true.
        /// </summary>
        private bool AllNodesToReadHaveContinuationPoint(IEnumerable<HistoryReadValueId> nodesToRead)
        {
            foreach (HistoryReadValueId node in nodesToRead)
            {
                if (node.ContinuationPoint == null)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Parses a HistoryUpdate request, checks that all details share one encoded type, and maps
        /// that type to a TransactionType. It then routes event updates and event deletes to
        /// BeginHistoryUpdateEvent and everything else to BeginHistoryUpdateData.
        /// </summary>
        private void BeginHistoryUpdate(
            RequestContext context)
        {
            if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceServerModuleInfo>.InterfaceCall("=> ServerManager.BeginHistoryUpdate");
            }

            try
            {
                // parse request.
                IEndpointIncomingRequest incoming = context.Incoming;
                // The cast assumes this method is only reached for HistoryUpdateRequest messages.
                // Any other request type throws InvalidCastException.
                HistoryUpdateRequest request = (HistoryUpdateRequest)incoming.Request;
                
                // A null list and an empty list are treated alike as nothing to do.
                if (request.HistoryUpdateDetails == null || request.HistoryUpdateDetails.Count == 0)
                {
                    throw new StatusException(StatusCodes.BadNothingToDo);
                }

                // The data update limit is applied here to every update kind, including event
                // updates.
                if (request.HistoryUpdateDetails.Count > m_sessionLimits.MaxNodesPerHistoryDataUpdate)
                {
                    throw new StatusException(StatusCodes.BadTooManyOperations);
                }

                if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceServerModuleInfo>.InterfaceCall("HistoryUpdateDetails.Count={0}", request.HistoryUpdateDetails.Count);
                }

                // check that all elements are the same type.
                ExpandedNodeId typeId = null;

                // The first TypeId becomes the reference and each later one must equal it. For
                // example, one UpdateDataDetails mixed with one DeleteAtTimeDetails fails with
                // BadHistoryOperationInvalid.
                for (int ii = 0; ii < request.HistoryUpdateDetails.Count; ii++)
                {
                    if (typeId == null)
                    {
                        typeId = request.HistoryUpdateDetails[ii].TypeId;
                        continue;
                    }

                    if (typeId != request.HistoryUpdateDetails[ii].TypeId)
                    {
                        throw new StatusException(StatusCodes.BadHistoryOperationInvalid);
                    }
                }

                // determine transaction type based on details type.
                uint? detailsTypeId = typeId.Identifier as uint?;

                // Only numeric identifiers in namespace 0 that are not absolute are accepted. A
                // string or GUID identifier yields a null detailsTypeId and is rejected.
                if (typeId.NamespaceIndex != 0 || typeId.IsAbsolute || detailsTypeId == null)
                {
                    throw new StatusException(StatusCodes.BadHistoryOperationInvalid);
                }

                TransactionType transactionType = TransactionType.Unknown;

                // Each operation kind is matched by its data type id and by both its XML and
                // binary encoding ids. A binary-encoded UpdateDataDetails therefore maps to
                // HistoryUpdateData just like the plain type id.
                switch (detailsTypeId.Value)
                {
                    case DataTypes.UpdateDataDetails:
                    case Objects.UpdateDataDetails_Encoding_DefaultXml:
                    case Objects.UpdateDataDetails_Encoding_DefaultBinary:
                    {
                        transactionType = TransactionType.HistoryUpdateData;
                        break;
                    }

                    case DataTypes.UpdateEventDetails:
                    case Objects.UpdateEventDetails_Encoding_DefaultXml:
                    case Objects.UpdateEventDetails_Encoding_DefaultBinary:
                    {
                        transactionType = TransactionType.HistoryUpdateEvents;
                        break;
                    }

                    case DataTypes.DeleteRawModifiedDetails:
                    case Objects.DeleteRawModifiedDetails_Encoding_DefaultXml:
                    case Objects.DeleteRawModifiedDetails_Encoding_DefaultBinary:
                    {
                        transactionType = TransactionType.HistoryDeleteRaw;
                        break;
                    }

                    case DataTypes.DeleteAtTimeDetails:
                    case Objects.DeleteAtTimeDetails_Encoding_DefaultXml:
                    case Objects.DeleteAtTimeDetails_Encoding_DefaultBinary:
                    {
                        transactionType = TransactionType.HistoryDeleteAtTime;
                        break;
                    }

                    case DataTypes.UpdateStructureDataDetails:
                    case Objects.UpdateStructureDataDetails_Encoding_DefaultXml:
                    case Objects.UpdateStructureDataDetails_Encoding_DefaultBinary:
                    {
                        transactionType = TransactionType.HistoryUpdateStructured;
                        break;
                    }

                    case DataTypes.DeleteEventDetails:
                    case Objects.DeleteEventDetails_Encoding_DefaultXml:
                    case Objects.DeleteEventDetails_Encoding_DefaultBinary:
                    {
                        transactionType = TransactionType.HistoryDeleteEvents;
                        break;
                    }
                }

                // A valid namespace-0 numeric id that matches none of the cases leaves Unknown and
                // is reported as unsupported rather than invalid.
                if (transactionType == TransactionType.Unknown)
                {
                    throw new StatusException(StatusCodes.BadHistoryOperationUnsupported);
                }

                // Both event kinds go through the event path, while the four data kinds share
                // BeginHistoryUpdateData.
                if (transactionType == TransactionType.HistoryUpdateEvents || transactionType == TransactionType.HistoryDeleteEvents)
                {
                    BeginHistoryUpdateEvent(context, incoming, request, transactionType);
                }
                else
                {
                    BeginHistoryUpdateData(context, incoming, request, transactionType);
                }
            }
            finally
            {
                if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceServerModuleInfo>.InterfaceCall("<= ServerManager.BeginHistoryUpdate");
                }
            }
        }

        /// <summary>
        /// Mirrors BeginHistoryReadEvent for data updates. It resolves each detail's node to an
        /// update manager, opens one transaction per manager, starts each update by kind, finishes
        /// the transactions, and ends the request if everything completed synchronously.
        /// </summary>
        private void BeginHistoryUpdateData(
            RequestContext context,
            IEndpointIncomingRequest incoming,
            HistoryUpdateRequest request,
            TransactionType transactionType)
        {
            // This repeats the limit check from BeginHistoryUpdate, so the method also enforces
            // the limit when called on its own.
            if (request.HistoryUpdateDetails.Count > m_sessionLimits.MaxNodesPerHistoryDataUpdate)
            {
                throw new StatusException(StatusCodes.BadTooManyOperations);
            }

            // As in the read path, each iteration adds exactly one entry, so results[i] matches
            // HistoryUpdateDetails[i].
            HistoryUpdateResultCollection results = new HistoryUpdateResultCollection(request.HistoryUpdateDetails.Count);
            List<HistoryDataOperationHandle> operations = new List<HistoryDataOperationHandle>(request.HistoryUpdateDetails.Count);
            Dictionary<IHistoryUpdateDataManager,HistoryDataTransactionHandle> transactions = new Dictionary<IHistoryUpdateDataManager,HistoryDataTransactionHandle>();

            HistoryUpdateAsyncRequestData data = new HistoryUpdateAsyncRequestData()
            {
                Context = context,
                Incoming = incoming,
                Request = request,
                Results = results,
                OperationCount = request.HistoryUpdateDetails.Count
            };

            bool allOperationsComplete = false;

            for (int ii = 0; ii < request.HistoryUpdateDetails.Count; ii++)
            {
                // fetch node handle.
                HistoryUpdateDetails details = ExtensionObject.GetObject<HistoryUpdateDetails>(request.HistoryUpdateDetails[ii]);
                
                // The ExtensionObject is decoded to its concrete type, and the cast below must
                // match transactionType or it throws.
                HistoryDataHandle handle = null;

                StatusCode error = StatusCodes.Good;

                NodeId nodeId = null;
                
                // Each detail type keeps its NodeId on its own class, so the node is read through
                // a cast chosen by the transaction type.
                switch (transactionType)
                {
                    case TransactionType.HistoryUpdateData:
                    {
                        nodeId = ((UpdateDataDetails)details).NodeId;
                        break;
                    }

                    case TransactionType.HistoryUpdateStructured:
                    {
                        nodeId = ((UpdateStructureDataDetails)details).NodeId;
                        break;
                    }

                    case TransactionType.HistoryDeleteRaw:
                    {
                        nodeId = ((DeleteRawModifiedDetails)details).NodeId;
                        break;
                    }

                    case TransactionType.HistoryDeleteAtTime:
                    {
                        nodeId = ((DeleteAtTimeDetails)details).NodeId;
                        break;
                    }
                    
                    // An event transaction type reaching here gets BadNotSupported per entry and
                    // skips the node lookup.
                    default:
                    {
                        error = StatusCodes.BadNotSupported;
                        break;
                    }
                }
                
                if (error.IsGood())
                {
                    error = this.RootNodeManager.GetHistoryDataHandle(
                        context,
                        nodeId,
                        out handle);
                }

                if (StatusCode.IsBad(error))
                {
                    results.Add(new HistoryUpdateResult() { StatusCode = error });
                    allOperationsComplete |= data.OperationComplete();
                    continue;
                }

                // The node has history, but its manager offers no updates, so this entry alone
                // fails with BadNotSupported.
                if (handle.UpdateManager == null)
                {
                    results.Add(new HistoryUpdateResult() { StatusCode = StatusCodes.BadNotSupported });
                    allOperationsComplete |= data.OperationComplete();
                    continue;
                }

                // register transaction.
                HistoryDataTransactionHandle transaction = null;
            
                // Transactions are keyed by update manager, so entries for nodes of the same
                // manager share one transaction.
                if (!transactions.TryGetValue(handle.UpdateManager, out transaction))
                {
                    // As with reads, the whole request's entry count is passed, and completion
                    // reports go to OnHistoryUpdateDataComplete with the shared data.
                    error = handle.UpdateManager.BeginHistoryUpdateDataTransaction(
                        context,
                        (uint)request.HistoryUpdateDetails.Count,
                        transactionType,
                        new HistoryUpdateDataCompleteEventHandler(OnHistoryUpdateDataComplete),
                        data,
                        out transaction);

                    if (StatusCode.IsBad(error))
                    {
                        results.Add(new HistoryUpdateResult() { StatusCode = error });
                        allOperationsComplete |= data.OperationComplete();
                        continue;
                    }

                    transactions.Add(handle.UpdateManager, transaction);
                }

                // register operation.
                HistoryDataOperationHandle operation = new HistoryDataOperationHandle(handle);
                operation.Index = ii;
                operation.Transaction = transaction;
                operations.Add(operation);

                // return a place holder.
                results.Add(null);
            }
            
            // start updates.
            if (operations.Count > 0)
            {
                for (int ii = 0; ii < operations.Count; ii++)
                {
                    HistoryDataOperationHandle operation = operations[ii];

                    // Details are decoded again from the request by the operation's Index, since
                    // operations only keep the handle and the index.
                    HistoryUpdateDetails details = ExtensionObject.GetObject<HistoryUpdateDetails>(request.HistoryUpdateDetails[operation.Index]);

                    // This start value remains if no case matches, so an unexpected type fails the
                    // operation instead of leaving its placeholder null.
                    StatusCode error = StatusCodes.BadNotSupported;
                    
                    switch (transactionType)
                    {
                        case TransactionType.HistoryUpdateData:
                        {
                            error = operation.UpdateManager.BeginHistoryUpdateData(
                                operations[ii],
                                (UpdateDataDetails)details);
                        
                            break;
                        }

                        case TransactionType.HistoryUpdateStructured:
                        {
                            error = operation.UpdateManager.BeginHistoryUpdateStructureData(
                                operations[ii],
                                (UpdateStructureDataDetails)details);
                        
                            break;
                        }
                        
                        case TransactionType.HistoryDeleteRaw:
                        {
                            error = operation.UpdateManager.BeginHistoryDeleteRaw(
                                operations[ii],
                                (DeleteRawModifiedDetails)details);
                        
                            break;
                        }

                        case TransactionType.HistoryDeleteAtTime:
                        {
                            error = operation.UpdateManager.BeginHistoryDeleteAtTime(
                                operations[ii],
                                (DeleteAtTimeDetails)details);
                        
                            break;
                        }
                    }

                    if (StatusCode.IsBad(error))
                    {
                        // Uses the same lock as the update callbacks, because earlier operations
                        // may already be completing on other threads.
                        lock (data)
                        {
                            results[operation.Index] = new HistoryUpdateResult() { StatusCode = error };
                            allOperationsComplete |= data.OperationComplete();
                        }
                    }
                }
            }
            
            // finish transactions.
            foreach (KeyValuePair<IHistoryUpdateDataManager,HistoryDataTransactionHandle> kvp in transactions)
            {
                // Transactions are finished only after every operation has been started.
                kvp.Key.FinishHistoryUpdateDataTransaction(kvp.Value);
            }

            // When every entry was answered synchronously, EndHistoryUpdate is called here.
            // Otherwise the last completion callback ends the request.
            if (allOperationsComplete)
            {
                EndHistoryUpdate(data, false);
            }
        }
    }
}
