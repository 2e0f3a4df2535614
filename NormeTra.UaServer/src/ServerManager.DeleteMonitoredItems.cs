/*
 * Handles the server side of several monitored-item and node-management service requests on the
 * shared ServerManager partial class. DeleteMonitoredItems runs in stages.
 * BeginDeleteMonitoredItems groups the items into one transaction per data or event manager and
 * queues each deletion. Either it or OnDeleteMonitoredItemsComplete then finishes the request once
 * every item has a result, and EndDeleteMonitoredItems builds the response. EndSetMonitoringMode
 * performs the same final stage for SetMonitoringMode. SetTriggering and AddNodes complete on the
 * calling thread, and the two public notifiers forward event-monitoring changes to subscribers of
 * EventMonitoringModeSet and EventMonitoringStopped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeTra.UaBase;
using NormeTra.UaServer;
using NormeTra.UaServer.Model;

namespace NormeTra.UaServer
{
    /// <summary>
    /// Manages all client sessions and contains all method implementations.
    /// </summary>
    public partial class ServerManager : SessionServerBase, IServerMethods, IServerConfigurationMethods, ITraceObjectMethods
    {
        #region SetMonitoringMode
        #region Async Result Class
        /// <summary>
        /// Ends an set monitoring request.
        /// </summary>
        private void EndSetMonitoringMode(SetMonitoringModeAsyncRequestData data, bool doNotBlockThread)
        {
            // Builds the SetMonitoringMode response from the results already gathered in data and
            // hands it back to the endpoint; doNotBlockThread is passed unchanged to whichever of
            // the completion or error calls runs.
            if (TraceServerModuleInfo.IncludeInterfaceCall)
                TraceServerModuleInfo.InterfaceCall("=> ServerManager.EndSetMonitoringMode");

            try
            {
                if (TraceServerModuleInfo.IncludeInterfaceCall)
                    TraceServerModuleInfo.InterfaceCall("SetMonitoringModeResults={0}", new Variant(data.Results));

                // check if request was cancelled by the client.
                if (data.Context.OperationStatus == StatusCodes.BadRequestCancelledByClient)
                    return;

                // check diagnostics.
                bool hasDiagnosticInfo = false;

                // A request cancelled by the client has already returned above without setting a
                // response or calling OnAsyncRequestComplete. From here on, any result other than
                // Good, bad or uncertain alike, marks that diagnostics may be needed.
                for (int ii = 0; ii < data.Results.Count; ii++)
                {
                    if (data.Results[ii] != StatusCodes.Good) 
                        hasDiagnosticInfo = true;
                }

                // Diagnostics are built only when some result is not Good and the client asked for
                // operation-level diagnostics through the OperationAll bits; otherwise
                // DiagnosticInfos is left as the data object already holds it.
                if (hasDiagnosticInfo && (data.Context.DiagnosticsMasks & DiagnosticsMasks.OperationAll) != 0)
                {
                    data.DiagnosticInfos = new DiagnosticInfoCollection();

                    // The collection is kept parallel to Results: one entry per result, null for
                    // Good. Example: Results [Good, Bad, Good] gives DiagnosticInfos [null,
                    // diagnostic, null].
                    for (int ii = 0; ii < data.Results.Count; ii++)
                    {
                        // Adding null first makes index ii exist, so the assignment below can
                        // replace it for a non-Good result.
                        data.DiagnosticInfos.Add(null);

                        if (data.Results[ii] != StatusCodes.Good)
                            data.DiagnosticInfos[ii] = CreateDiagnostics(data.Context, data.Results[ii]);
                    }
                }

                // send response.
                SetMonitoringModeResponse response = new SetMonitoringModeResponse()
                {
                    Results = data.Results,
                    DiagnosticInfos = data.DiagnosticInfos
                };

                data.Incoming.Response = response;

                OnAsyncRequestComplete(data.Context, data.Incoming, doNotBlockThread);
            }
            catch (Exception e)
            {
                // Any exception while building or sending the response goes to OnAsyncRequestError
                // instead of propagating to the caller.
                OnAsyncRequestError(data.Context, data.Incoming, doNotBlockThread, e);
            }
            finally
            {
                if (TraceServerModuleInfo.IncludeInterfaceCall)
                    TraceServerModuleInfo.InterfaceCall("<= ServerManager.EndSetMonitoringMode");
            }
        }
        #endregion

        #region Public Members
        /// <summary>
        /// Notifies the manager that monitoring for an event was turned on or off.
        /// </summary>
        public virtual void SetEventMonitoringMode(
            StatusCode result,
            MonitoredItemOperationHandle itemHandle)
        {
            // Copying the event delegate into a local keeps the null check and the invocation on
            // the same delegate, so a handler removed between the two cannot lead to invoking
            // null. With no subscribers nothing is traced or raised.
            EventHandler<SetEventMonitoringModeEventArgs> e = EventMonitoringModeSet;

            if (e != null)
            {
                if (TraceServerModuleInfo.IncludeInterfaceCall)
                    TraceServerModuleInfo.InterfaceCall(
                        "=> ServerManager.EventMonitoringModeSet(NodeId={0}, MonitoredItemId={1}, StatusCode={2})",
                        itemHandle.NodeId,
                        itemHandle.MonitoredItemId,
                        result);

                // Handlers run synchronously on the calling thread; the exit trace is written only
                // after every handler returns, and nothing here catches an exception a handler
                // throws.
                e(this, new SetEventMonitoringModeEventArgs { ItemHandle = itemHandle, StatusCode = result });

                if (TraceServerModuleInfo.IncludeInterfaceCall)
                    TraceServerModuleInfo.InterfaceCall(
                        "<= ServerManager.EventMonitoringModeSet");
            }
        }
        #endregion
        #endregion

        #region DeleteMonitoredItems
        /// <summary>
        /// Begins a delete monitored items request.
        /// </summary>
        /// <param name="context">The context.</param>
        private void BeginDeleteMonitoredItems(RequestContext context)
        {
            // Starts deleting the requested monitored items and fills Results with one entry per
            // id, in request order. The response is sent either here or from the completion
            // callback, whichever accounts for the last item.
            if (TraceServerModuleInfo.IncludeInterfaceCall)
                TraceServerModuleInfo.InterfaceCall("=> ServerManager.BeginDeleteMonitoredItems");

            try
            {
                IEndpointIncomingRequest requestCtx = context.Incoming;
                DeleteMonitoredItemsRequest request = (DeleteMonitoredItemsRequest)requestCtx.Request;

                // check the arguments.
                if (request.MonitoredItemIds == null || request.MonitoredItemIds.Count == 0)
                    throw new StatusException(StatusCodes.BadNothingToDo);

                // A request with more ids than the session's MaxMonitoredItemsPerCall is rejected
                // as a whole. This method has no catch, so these StatusExceptions, like any other
                // exception here, reach the caller after the exit trace in finally.
                if (request.MonitoredItemIds.Count > m_sessionLimits.MaxMonitoredItemsPerCall)
                    throw new StatusException(StatusCodes.BadTooManyOperations);

                if (TraceServerModuleInfo.IncludeInterfaceCall)
                {
                    TraceServerModuleInfo.InterfaceCall("SubscriptionId={0}", request.SubscriptionId);
                    TraceServerModuleInfo.InterfaceCall("MonitoredItemIds={0}", new Variant(request.MonitoredItemIds));
                }

                // results is filled with Add in loop order, so every iteration must add exactly
                // one entry; only then does position ii line up with MonitoredItemIds[ii] and with
                // the Index stored on each handle.
                StatusCodeCollection results = new StatusCodeCollection(request.MonitoredItemIds.Count);
                List<MonitoredItemOperationHandle> handles = new List<MonitoredItemOperationHandle>(request.MonitoredItemIds.Count);
                // One transaction per manager: all items served by the same IIOManager or
                // IEventManager share the transaction opened for the first of them.
                Dictionary<IIOManager, TransactionHandle> dataTransactions = new Dictionary<IIOManager, TransactionHandle>();
                Dictionary<IEventManager, TransactionHandle> eventTransactions = new Dictionary<IEventManager, TransactionHandle>();

                Subscription subscription = this.SubscriptionManager.GetSubscription(context, request.SubscriptionId, true);

                // OperationCount starts at the number of ids. Each call to OperationComplete
                // accounts for one item, and a true return is taken to mean every item now has its
                // final result.
                DeleteMonitoredItemsAsyncRequestData data = new DeleteMonitoredItemsAsyncRequestData()
                {
                    Context = context,
                    Incoming = requestCtx,
                    Request = request,
                    Subscription = subscription,
                    Results = results,
                    OperationCount = request.MonitoredItemIds.Count
                };

                // Records whether this thread accounted for the last item; if so, this method
                // rather than the callback ends the request.
                bool complete = false;

                // start the transactions.
                for (int ii = 0; ii < request.MonitoredItemIds.Count; ii++)
                {
                    MonitoredItemHandle itemHandle = subscription.GetMonitoredItem(request.MonitoredItemIds[ii]);

                    if (itemHandle == null)
                    {
                        // An unknown id gets BadMonitoredItemIdInvalid and counts as finished at
                        // once. The lock on data serializes this with
                        // OnDeleteMonitoredItemsComplete, which updates the same results and
                        // counter under the same lock.
                        lock (data)
                        {
                            results.Add(StatusCodes.BadMonitoredItemIdInvalid);

                            if (data.OperationComplete())
                                complete = true;
                        }

                        continue;
                    }

                    if (itemHandle.ItemType == MonitoredItemType.Data)
                    {
                        TransactionHandle transaction = null;

                        if (!dataTransactions.TryGetValue(itemHandle.IOManager, out transaction))
                        {
                            // Both transaction kinds register OnDeleteMonitoredItemsComplete with
                            // data as callback state, which is how the callback finds this
                            // request's results and counter.
                            StatusCode result = itemHandle.IOManager.BeginDataTransaction(
                                context,
                                (uint)request.MonitoredItemIds.Count,
                                0,
                                TimestampsToReturn.Neither,
                                TransactionType.DeleteMonitoredItems,
                                new StopMonitoringCompleteEventHandler(OnDeleteMonitoredItemsComplete),
                                data,
                                out transaction);

                            // If opening the transaction fails, that item gets the failure status
                            // and is finished. Nothing is stored in the dictionary, so the next
                            // item with the same manager tries to open a transaction again.
                            if (StatusCode.IsBad(result))
                            {
                                lock (data)
                                {
                                    results.Add(result);

                                    if (data.OperationComplete())
                                        complete = true;
                                }

                                continue;
                            }

                            dataTransactions.Add(itemHandle.IOManager, transaction);
                        }

                        // Index = ii lets a later result, immediate or from the callback, be
                        // written to this item's own slot in results.
                        handles.Add(new MonitoredItemOperationHandle(itemHandle) { Index = ii, Transaction = transaction });
                    }
                    else
                    {
                        TransactionHandle transaction = null;

                        if (!eventTransactions.TryGetValue(itemHandle.EventManager, out transaction))
                        {
                            StatusCode result = itemHandle.EventManager.BeginEventTransaction(
                                context,
                                (uint)request.MonitoredItemIds.Count,
                                TransactionType.DeleteMonitoredItems,
                                new StopMonitoringCompleteEventHandler(OnDeleteMonitoredItemsComplete),
                                data,
                                out transaction);

                            if (StatusCode.IsBad(result))
                            {
                                lock (data)
                                {
                                    results.Add(result);

                                    if (data.OperationComplete())
                                        complete = true;
                                }

                                continue;
                            }

                            eventTransactions.Add(itemHandle.EventManager, transaction);
                        }

                        handles.Add(new MonitoredItemOperationHandle(itemHandle) { Index = ii, Transaction = transaction });
                    }

                    // BadTimeout is a placeholder for a queued deletion. It is replaced below if
                    // DeleteMonitoredItem fails, or by the callback, and stays only if neither
                    // happens. Example: ids [5, 9, 12] with 9 unknown give results [BadTimeout,
                    // BadMonitoredItemIdInvalid, BadTimeout] and handles with Index 0 and 2.
                    results.Add(StatusCodes.BadTimeout);
                }

                // delete the items.
                for (int ii = 0; ii < handles.Count; ii++)
                {
                    MonitoredItemOperationHandle handle = handles[ii];
                    // A bad status is treated as the item's final result: it overwrites the
                    // placeholder and counts as finished. A good status leaves the item for
                    // OnDeleteMonitoredItemsComplete to settle.
                    StatusCode result = subscription.DeleteMonitoredItem(context, handle);

                    if (StatusCode.IsBad(result))
                    {
                        lock (data)
                        {
                            results[handle.Index] = result;

                            if (data.OperationComplete())
                                complete = true;
                        }
                    }
                }

                // finish the transactions.
                foreach (KeyValuePair<IIOManager, TransactionHandle> entry in dataTransactions)
                {
                    // Transactions are finished only after every item has been queued on them,
                    // with one call for each manager whose transaction opened successfully.
                    entry.Key.FinishDataTransaction(entry.Value);
                }

                foreach (KeyValuePair<IEventManager, TransactionHandle> entry in eventTransactions)
                {
                    entry.Key.FinishEventTransaction(entry.Value);
                }

                // True when the last item was accounted for on this thread, for example when every
                // id was unknown. The response is then sent synchronously with doNotBlockThread
                // false.
                if (complete)
                {
                    EndDeleteMonitoredItems(data, false);
                }
            }
            finally
            {
                if (TraceServerModuleInfo.IncludeInterfaceCall)
                    TraceServerModuleInfo.InterfaceCall("<= ServerManager.BeginDeleteMonitoredItems");
            }
        }

        /// <summary>
        /// Called when a delete monitored item operation completes.
        /// </summary>
        private void OnDeleteMonitoredItemsComplete(MonitoredItemOperationHandle operationHandle, object callbackData, StatusCode result, bool doNotBlockThread)
        {
            // Callback for one item's deletion: lets the subscription finish its side, stores the
            // returned status at the item's Index, and ends the request if this was the last
            // outstanding item.
            if (TraceServerModuleInfo.IncludeProgramFlow)
                TraceServerModuleInfo.ProgramFlow("=> ServerManager.OnDeleteMonitoredItemsComplete");

            try
            {
                // callbackData is the object passed to BeginDataTransaction or
                // BeginEventTransaction above. The as cast yields null for any other type, and
                // that null then fails on the next use and lands in the catch.
                DeleteMonitoredItemsAsyncRequestData data = callbackData as DeleteMonitoredItemsAsyncRequestData;
                bool complete = false;

                // DeleteMonitoredItemComplete runs outside the lock; only the shared results and
                // counter are touched under it. The status it returns, not the raw result, is what
                // gets stored.
                StatusCode deleteResult = data.Subscription.DeleteMonitoredItemComplete(data.Context, operationHandle, result);

                lock (data)
                {
                    data.Results[operationHandle.Index] = deleteResult;

                    if (data.OperationComplete())
                        complete = true;
                }

                // EndDeleteMonitoredItems is called after the lock is released, so sending the
                // response does not keep data locked.
                if (complete)
                {
                    EndDeleteMonitoredItems(data, doNotBlockThread);
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged and not rethrown, so the transaction that invoked the
                // callback never sees them.
                TraceServerModuleInfo.Error(e, "Unexpected error processing OnDeleteMonitoredItemsComplete.");
            }
            finally
            {
                if (TraceServerModuleInfo.IncludeProgramFlow)
                    TraceServerModuleInfo.ProgramFlow("<= ServerManager.OnDeleteMonitoredItemsComplete");
            }
        }

        #region Async Result Class
        /// <summary>
        /// Ends a delete monitored items request.
        /// </summary>
        private void EndDeleteMonitoredItems(DeleteMonitoredItemsAsyncRequestData data, bool doNotBlockThread)
        {
            // Same final step as EndSetMonitoringMode, producing a DeleteMonitoredItemsResponse
            // whose Results and DiagnosticInfos follow the order of the requested ids.
            if (TraceServerModuleInfo.IncludeInterfaceCall)
                TraceServerModuleInfo.InterfaceCall("=> ServerManager.EndDeleteMonitoredItems");

            try
            {
                if (TraceServerModuleInfo.IncludeInterfaceCall)
                    TraceServerModuleInfo.InterfaceCall("DeleteMonitoredItemsResults={0}", new Variant(data.Results));

                // check if request was cancelled by the client.
                if (data.Context.OperationStatus == StatusCodes.BadRequestCancelledByClient)
                    return;

                // check diagnostics.
                bool hasDiagnosticInfo = false;

                for (int ii = 0; ii < data.Results.Count; ii++)
                {
                    if (data.Results[ii] != StatusCodes.Good)
                        hasDiagnosticInfo = true;
                }

                // A cancelled request has already returned above without a response. With Results
                // [Good, BadMonitoredItemIdInvalid] and OperationAll set, DiagnosticInfos becomes
                // [null, diagnostic]. If every result is Good or the mask is clear, no collection
                // is created here.
                if (hasDiagnosticInfo && (data.Context.DiagnosticsMasks & DiagnosticsMasks.OperationAll) != 0)
                {
                    data.DiagnosticInfos = new DiagnosticInfoCollection();

                    for (int ii = 0; ii < data.Results.Count; ii++)
                    {
                        data.DiagnosticInfos.Add(null);

                        if (data.Results[ii] != StatusCodes.Good)
                            data.DiagnosticInfos[ii] = CreateDiagnostics(data.Context, data.Results[ii]);
                    }
                }

                // send response.
                DeleteMonitoredItemsResponse response = new DeleteMonitoredItemsResponse()
                {
                    Results = data.Results,
                    DiagnosticInfos = data.DiagnosticInfos
                };

                data.Incoming.Response = response;

                OnAsyncRequestComplete(data.Context, data.Incoming, doNotBlockThread);
            }
            catch (Exception e)
            {
                // A failure while packaging or sending the response is reported through
                // OnAsyncRequestError with the same doNotBlockThread value.
                OnAsyncRequestError(data.Context, data.Incoming, doNotBlockThread, e);
            }
            finally
            {
                if (TraceServerModuleInfo.IncludeInterfaceCall)
                    TraceServerModuleInfo.InterfaceCall("<= ServerManager.EndDeleteMonitoredItems");
            }
        }
        #endregion

        #region Public Members
        /// <summary>
        /// Notifies the manager that monitoring for an event was turned off.
        /// </summary>
        public virtual void StopEventMonitoring(
            StatusCode result,
            MonitoredItemOperationHandle itemHandle)
        {
            // Same local-copy pattern as SetEventMonitoringMode, here raising
            // EventMonitoringStopped; with no subscribers nothing is traced or raised.
            EventHandler<DeleteEventMonitoredItemEventArgs> e = EventMonitoringStopped;

            if (e != null)
            {
                if (TraceServerModuleInfo.IncludeInterfaceCall)
                    TraceServerModuleInfo.InterfaceCall(
                        "=> ServerManager.EventMonitoringStopped(NodeId={0}, MonitoredItemId={1}, StatusCode={2})",
                        itemHandle.NodeId,
                        itemHandle.MonitoredItemId,
                        result);

                e(this, new DeleteEventMonitoredItemEventArgs { ItemHandle = itemHandle, StatusCode = result });

                if (TraceServerModuleInfo.IncludeInterfaceCall)
                    TraceServerModuleInfo.InterfaceCall(
                        "<= ServerManager.EventMonitoringStopped");
            }
        }
        #endregion
        #endregion      

        #region SetTriggering
        /// <summary>
        /// SetTriggering Method 
        /// </summary>
        /// <param name="context">The context.</param>
        private void SetTriggering(RequestContext context)
        {
            // Processes SetTriggering entirely on the calling thread. It validates the request,
            // lets SubscriptionManager add and remove trigger links, and completes with
            // doNotBlockThread false.
            IEndpointIncomingRequest requestCtx = context.Incoming;
            SetTriggeringRequest request = (SetTriggeringRequest)requestCtx.Request;
            DiagnosticInfoCollection addResultDiagnosticInfos = null;
            DiagnosticInfoCollection removeResultDiagnosticInfos = null;

            // The entry trace is written before the try, so the exit trace in finally pairs with
            // it on every path that reaches the try.
            if (TraceServerModuleInfo.IncludeInterfaceCall)
            {
                TraceServerModuleInfo.InterfaceCall("=> ServerManager.SetTriggering");

                TraceServerModuleInfo.InterfaceCall("LinksToAdd={0}",new Variant(request.LinksToAdd));
                TraceServerModuleInfo.InterfaceCall("LinksToRemove={0}",new Variant(request.LinksToRemove));
            }

            try
            {
                // check the arguments.
                if (request.LinksToAdd == null || request.LinksToAdd.Count == 0)
                {
                    // BadNothingToDo is thrown only when both lists are null or empty; one
                    // non-empty list is enough to proceed. There is no catch, so this and any
                    // exception from SubscriptionManager propagate to the caller after the exit
                    // trace.
                    if (request.LinksToRemove == null || request.LinksToRemove.Count == 0)
                    {
                        throw new StatusException(StatusCodes.BadNothingToDo);
                    }
                }
         
                // process request.
                StatusCodeCollection addResults;
                StatusCodeCollection removeResults;

                this.SubscriptionManager.SetTriggering(
                    context,
                    request.SubscriptionId,
                    request.TriggeringItemId,
                    request.LinksToAdd,
                    request.LinksToRemove,
                    out addResults,
                    out removeResults);

                // Diagnostics are derived separately for the add and remove results, so each
                // diagnostic collection belongs to its own result list.
                addResultDiagnosticInfos = UpdateDiagnostics(context, addResults);
                removeResultDiagnosticInfos = UpdateDiagnostics(context, removeResults);

                // package response.
                SetTriggeringResponse response = new SetTriggeringResponse()
                {
                    AddResults = addResults,
                    AddDiagnosticInfos = addResultDiagnosticInfos,
                    RemoveResults = removeResults,
                    RemoveDiagnosticInfos = removeResultDiagnosticInfos
                };

                requestCtx.Response = response;

                OnAsyncRequestComplete(context, requestCtx, false);
            }
            finally
            {
                if (TraceServerModuleInfo.IncludeInterfaceCall)
                    TraceServerModuleInfo.InterfaceCall("<= ServerManager.SetTriggering");
            }
        }
        #endregion 

        #region AddNodes
        /// <summary>
        /// AddNodes Method 
        /// </summary>
        /// <param name="context">The context.</param>
        private void AddNodes(RequestContext context)
        {
            // Adds the nodes one request item at a time, producing exactly one AddNodesResult per
            // item in request order, and completes the request synchronously.
            IEndpointIncomingRequest requestCtx = context.Incoming;
            DiagnosticInfoCollection diagnostics = null;
            AddNodesRequest request = (AddNodesRequest)requestCtx.Request;

            if (TraceServerModuleInfo.IncludeInterfaceCall)
                TraceServerModuleInfo.InterfaceCall("=> ServerManager.AddNodes");

            // These two checks run before the try. Their StatusException therefore reaches the
            // caller instead of OnAsyncRequestError, and the exit trace in finally is not written.
            if (request.NodesToAdd == null || request.NodesToAdd.Count == 0)
                throw new StatusException(StatusCodes.BadNothingToDo);

            if (request.NodesToAdd.Count > m_sessionLimits.MaxNodesPerNodeManagement)
                throw new StatusException(StatusCodes.BadTooManyOperations);

            if (TraceServerModuleInfo.IncludeInterfaceCall)
            {
                TraceServerModuleInfo.InterfaceCall("NodesToAdd.Count={0}", request.NodesToAdd.Count);
                // Distinct makes each parent id, and on the next line each requested id, appear
                // once in the trace however many items share it.
                TraceServerModuleInfo.InterfaceCall("ParentNodeIds={0}", new Variant(new List<ExpandedNodeId>(request.NodesToAdd.Select(i => i.ParentNodeId).Distinct())));
                TraceServerModuleInfo.InterfaceCall("RequestedNewNodeIds={0}", new Variant(new List<ExpandedNodeId>(request.NodesToAdd.Select(i => i.RequestedNewNodeId).Distinct())));
            }

            try
            {
                // process nodes.
                AddNodesResultCollection results = new AddNodesResultCollection(request.NodesToAdd.Count);

                foreach(AddNodesItem item in request.NodesToAdd)
                {
                    // The per-item try turns an exception for one item into that item's status,
                    // built from the exception. The remaining items still run, and the
                    // one-result-per-item order holds.
                    try
                    {
                        // check parent node id.
                        if (NodeId.IsNull(item.ParentNodeId))
                        {
                            results.Add(new AddNodesResult() { StatusCode = StatusCodes.BadParentNodeIdInvalid });
                            continue;
                        }

                        // An absolute ExpandedNodeId carries a namespace URI. IndexOf below zero
                        // means that URI is not in the server's NamespaceUris table, so the id
                        // cannot be mapped to a local NodeId.
                        if (item.ParentNodeId.IsAbsolute && NamespaceUris.IndexOf(item.ParentNodeId.NamespaceUri) < 0)
                        {
                            results.Add(new AddNodesResult() { StatusCode = StatusCodes.BadParentNodeIdInvalid });
                            continue;
                        }

                        // check type definition.
                        if (!NodeId.IsNull(item.TypeDefinition))
                        {
                            // A null type definition skips this check; only a non-null one that
                            // names an unknown namespace rejects the item.
                            if (item.TypeDefinition.IsAbsolute && NamespaceUris.IndexOf(item.TypeDefinition.NamespaceUri) < 0)
                            {
                                results.Add(new AddNodesResult() { StatusCode = StatusCodes.BadTypeDefinitionInvalid });
                                continue;
                            }
                        }

                        NodeId requestedNodeId = null;

                        if (!NodeId.IsNull(item.RequestedNewNodeId))
                        {
                            // An unknown namespace on the requested id does not reject the item.
                            // requestedNodeId stays null, exactly as when no id was requested.
                            if (item.RequestedNewNodeId.IsAbsolute && NamespaceUris.IndexOf(item.RequestedNewNodeId.NamespaceUri) < 0)
                            {
                                requestedNodeId = null;
                            }
                            else
                            {
                                requestedNodeId = item.RequestedNewNodeId.ToNodeId(NamespaceUris);
                            }
                        }
                    
                        // create settings.
                        AddNodeSettings settings = new AddNodeSettings()
                        {
                            ParentNodeId = item.ParentNodeId.ToNodeId(NamespaceUris),
                            ReferenceTypeId = item.ReferenceTypeId,
                            RequestedNodeId = requestedNodeId,
                            BrowseName = item.BrowseName,
                            TypeDefinitionId = item.TypeDefinition.ToNodeId(NamespaceUris),
                            Attributes = ExtensionObject.GetObject<NodeAttributes>(item.NodeAttributes),
                            Persistent = true
                        };

                        // create node.
                        NodeId addedNodeId = null;
                        // RootNodeManager.AddNode receives settings with Persistent true and
                        // attributes unpacked from the ExtensionObject. Whatever status and node
                        // id it returns go into this item's result unchanged.
                        StatusCode result = RootNodeManager.AddNode(context, settings, out addedNodeId);

                        results.Add(new AddNodesResult() { StatusCode = result, AddedNodeId = addedNodeId });
                    }
                    catch (Exception e)
                    {
                        results.Add(new AddNodesResult() { StatusCode = new StatusCode(e) });
                    }
                }

                // check if diagnostics exist.
                bool diagnosticsExist = false;

                // Diagnostics are created only when at least one result's StatusCode carries a
                // Diagnostics value; the loop stops at the first such result.
                for (int ii = 0; ii < results.Count; ii++)
                {
                    if (results[ii].StatusCode.Diagnostics != null)
                    {
                        diagnosticsExist = true;
                        break;
                    }
                }

                if (diagnosticsExist)
                {
                    // CreateDiagnostics is given every status code in result order, not only those
                    // that carry diagnostics.
                    diagnostics = CreateDiagnostics(context, results.Select(c => c.StatusCode));
                }

                // return results.
                AddNodesResponse response = new AddNodesResponse()
                {
                    DiagnosticInfos = diagnostics,
                    Results = results
                };

                requestCtx.Response = response;

                OnAsyncRequestComplete(context, requestCtx, false);
            }
            catch(Exception e)
            {
                // Errors outside the per-item try, such as while building or sending the response,
                // are reported through OnAsyncRequestError.
                OnAsyncRequestError(context, requestCtx, false, e);
            }
            finally
            {
                if (TraceServerModuleInfo.IncludeInterfaceCall)
                    TraceServerModuleInfo.InterfaceCall("<= ServerManager.AddNodes");
            }
        }
        #endregion 
    }
}
