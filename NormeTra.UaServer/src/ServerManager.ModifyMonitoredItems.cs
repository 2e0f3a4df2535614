/*
 * Handles the ModifyMonitoredItems and SetMonitoringMode service requests on a session's
 * subscription, sending each batch to the I/O and event managers that own the monitored items.
 * Each Begin method validates the request, opens at most one transaction per manager, applies the
 * per-item changes, then finishes the transactions. A shared async request object holds the
 * results and a pending-operation counter. The Begin loop and the completion callbacks update both
 * under a lock on that object, and whichever caller sees the counter finish ends the request.
 * Items that fail synchronously are counted at once, while accepted ones are counted when their
 * manager's callback reports back.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

using NormeTra.UaBase;
using NormeTra.UaServer;
using NormeTra.UaServer.Model;
#endregion

namespace NormeTra.UaServer
{
    /// <exclude />
    public partial class ServerManager : SessionServerBase, IServerMethods, IServerConfigurationMethods, ITraceObjectMethods
    {
        /// <summary>
        /// Starts ModifyMonitoredItems asynchronously. An empty list, an out-of-range
        /// TimestampsToReturn or more items than MaxMonitoredItemsPerCall rejects the whole request
        /// with a StatusException. Otherwise each item is resolved and sent to its I/O or event
        /// manager. The method returns without a response unless this thread counted the last
        /// operation; in that case it calls EndModifyMonitoredItems itself. The exit trace sits in
        /// finally, so it is written on normal return and on exceptions.
        /// </summary>
        private void BeginModifyMonitoredItems(RequestContext context)
        {
            if (TraceServerModuleInfo.IncludeInterfaceCall)
            {
                TraceServerModuleInfo.InterfaceCall("=> ServerManager.BeginModifyMonitoredItems", Array.Empty<object>());
            }

            try
            {
                // get the request.
                var incoming = context.Incoming;
                // A request of another type makes this cast throw InvalidCastException, which
                // propagates out of the method.
                var request = (ModifyMonitoredItemsRequest)incoming.Request;

                // validate request state
                if (request.ItemsToModify == null || request.ItemsToModify.Count == 0)
                {
                    throw new StatusException(StatusCodes.BadNothingToDo);
                }

                // validate timestamps to return.
                if (request.TimestampsToReturn < TimestampsToReturn.Source || request.TimestampsToReturn > TimestampsToReturn.Neither)
                {
                    // Accepted values run from Source through Neither inclusive, the four choices
                    // OPC UA defines; anything outside that range fails the whole request.
                    throw new StatusException(StatusCodes.BadTimestampsToReturnInvalid);
                }

                // check the limits.
                if (request.ItemsToModify.Count > m_sessionLimits.MaxMonitoredItemsPerCall)
                {
                    // The limit is a per-session setting; a batch of exactly
                    // MaxMonitoredItemsPerCall items is still accepted.
                    throw new StatusException(StatusCodes.BadTooManyOperations);
                }

                // print out parameter information
                if (TraceServerModuleInfo.IncludeInterfaceCall)
                {
                    TraceServerModuleInfo.InterfaceCall("SubscriptionId={0}", request.SubscriptionId);
                    TraceServerModuleInfo.InterfaceCall("ItemsToModify.Count={0}", request.ItemsToModify.Count);
                    // Distinct collapses repeated ids, so the traced list can be shorter than
                    // ItemsToModify.Count.
                    TraceServerModuleInfo.InterfaceCall("MonitoredItemIds={0}", new Variant(new List<uint>(request.ItemsToModify.Select(i => i.MonitoredItemId).Distinct())));
                }

                // allocate operation lists.
                var results = new MonitoredItemModifyResultCollection(request.ItemsToModify.Count);
                // ioItems and eventItems hold only items that obtained a transaction. The Index on
                // each handle points back to the request position, so later results land in the
                // right slot.
                var ioItems = new List<MonitoredItemOperationHandle>(request.ItemsToModify.Count);
                var eventItems = new List<MonitoredItemOperationHandle>();
                // One transaction per manager: items owned by the same IIOManager or IEventManager
                // share the handle created for the first of them.
                var transactions = new Dictionary<IIOManager, TransactionHandle>();
                var eventTransactions = new Dictionary<IEventManager, TransactionHandle>();

                // validate subscription.
                var subscription = this.SubscriptionManager.GetSubscription(context, request.SubscriptionId, true);

                // create structure to track async operation.
                // the counter is initialized to the item count; each operation decrements it when it completes.
                var data = new ModifyMonitoredItemsAsyncRequestData()
                {
                    Context = context,
                    Incoming = incoming,
                    Request = request,
                    Subscription = subscription,
                    Results = results,
                    OperationCount = request.ItemsToModify.Count
                };

                // This flag turns true once OperationComplete returns true and the OR keeps it
                // true. It decides whether this thread, rather than a callback, ends the request.
                bool completedOperation = false;

                // perform operations.
                for (int index = 0; index < request.ItemsToModify.Count; index++)
                {
                    // get any event filter.
                    EventFilter eventFilter = null;

                    // A missing filter leaves eventFilter null, and so does a filter whose body is
                    // not an EventFilter, such as a data change filter; both send the item down
                    // the data path.
                    if (!ExtensionObject.IsNull(request.ItemsToModify[index].RequestedParameters.Filter))
                    {
                        eventFilter = request.ItemsToModify[index].RequestedParameters.Filter.Body as EventFilter;
                    }

                    // check that the monitored item exists.
                    var monitoredItem = subscription.GetMonitoredItem(request.ItemsToModify[index].MonitoredItemId);

                    // Unknown ids get BadMonitoredItemIdInvalid and count as finished at once.
                    // Every pass of this loop adds exactly one entry to results, so results[index]
                    // matches ItemsToModify[index]; any other order would misalign the indexed
                    // writes made later.
                    if (monitoredItem == null)
                    {
                        // Locking on data keeps the results collection and the counter consistent
                        // with the completion callbacks, which lock the same object.
                        lock (data)
                        {
                            results.Add(
                                new MonitoredItemModifyResult()
                                {
                                    StatusCode = StatusCodes.BadMonitoredItemIdInvalid
                                });

                            completedOperation = data.OperationComplete() || completedOperation;
                        }

                        continue;
                    }

                    // process the data item monitored items first.
                    if (eventFilter == null)
                    {
                        // get or start the transaction.
                        TransactionHandle transaction = null;

                        // The transaction is created lazily the first time a manager is seen;
                        // later items for that manager reuse it.
                        if (!transactions.TryGetValue(monitoredItem.IOManager, out transaction))
                        {
                            // Registers OnModifyDataMonitoredItemComplete and the tracking object
                            // with the transaction, so outcomes for its items reach that callback
                            // together with this request's data.
                            var result = monitoredItem.IOManager.BeginDataTransaction(
                                context,
                                (uint)request.ItemsToModify.Count,
                                0,
                                request.TimestampsToReturn,
                                TransactionType.ModifyMonitoredItems,
                                new ModifyDataMonitoringCompleteEventHandler(OnModifyDataMonitoredItemComplete),
                                data,
                                out transaction);

                            // If the manager refuses the transaction, only the current item fails
                            // with the returned status. Nothing is stored in transactions, so the
                            // next item for the same manager calls BeginDataTransaction again.
                            if (StatusCode.IsBad(result))
                            {
                                lock (data)
                                {
                                    results.Add(
                                        new MonitoredItemModifyResult()
                                        {
                                            StatusCode = result
                                        });

                                    completedOperation = data.OperationComplete() || completedOperation;
                                }

                                continue;
                            }

                            transactions.Add(monitoredItem.IOManager, transaction);
                        }

                        // The item is queued rather than modified now, so every item is checked
                        // and every transaction opened before any change is applied.
                        ioItems.Add(new MonitoredItemOperationHandle(monitoredItem) { Index = index, Transaction = transaction });
                    }

                    // process the event monitored items next.
                    else
                    {
                        // get or start the transaction.
                        TransactionHandle transaction = null;

                        if (!eventTransactions.TryGetValue(monitoredItem.EventManager, out transaction))
                        {
                            // Event transactions take no timestamps setting, and they register
                            // OnModifyEventMonitoredItemComplete as their callback.
                            var result = monitoredItem.EventManager.BeginEventTransaction(
                                context,
                                (uint)request.ItemsToModify.Count,
                                TransactionType.ModifyMonitoredItems,
                                new ModifyEventMonitoringCompleteEventHandler(OnModifyEventMonitoredItemComplete),
                                data,
                                out transaction);

                            if (StatusCode.IsBad(result))
                            {
                                lock (data)
                                {
                                    results.Add(
                                        new MonitoredItemModifyResult()
                                        {
                                            StatusCode = result
                                        });

                                    completedOperation = data.OperationComplete() || completedOperation;
                                }

                                continue;
                            }

                            eventTransactions.Add(monitoredItem.EventManager, transaction);
                        }

                        eventItems.Add(new MonitoredItemOperationHandle(monitoredItem) { Index = index, Transaction = transaction });
                    }

                    // A null placeholder marks a pending item. A callback or a later synchronous
                    // failure overwrites it by index, and EndModifyMonitoredItems turns any slot
                    // still null into BadTimeout.
                    results.Add((MonitoredItemModifyResult)null);
                }

                // modify the data item monitored items.
                if (ioItems.Count > 0)
                {
                    for (int ii = 0; ii < ioItems.Count; ii++)
                    {
                        var item = ioItems[ii];

                        // On a good status the item is still in flight and is left for
                        // OnModifyDataMonitoredItemComplete to record and count; only a bad status
                        // is recorded and counted here.
                        var result = subscription.ModifyDataMonitoredItem(
                            context,
                            request.TimestampsToReturn,
                            item,
                            request.ItemsToModify[item.Index]);

                        if (StatusCode.IsBad(result))
                        {
                            lock (data)
                            {
                                results[item.Index] = new MonitoredItemModifyResult()
                                {
                                    StatusCode = result
                                };

                                // Example: three items, the first with an unknown id and two data
                                // items on one manager. The counter starts at 3 and drops to 2 in
                                // the loop, and one transaction is opened. If the second item
                                // fails here, the counter drops to 1, and the third item's
                                // callback takes it to 0 and ends the request.
                                completedOperation = data.OperationComplete() || completedOperation;
                            }
                        }
                    }
                }

                // finish the transactions.
                foreach (var transaction in transactions)
                {
                    // Data transactions are finished after all data items are modified and before
                    // any event item is touched.
                    transaction.Key.FinishDataTransaction(transaction.Value);
                }

                // modify the event monitored items.
                if (eventItems.Count > 0)
                {
                    for (int ii = 0; ii < eventItems.Count; ii++)
                    {
                        var item = eventItems[ii];

                        // Event items are modified only after the data transactions are finished.
                        // A bad status is recorded here; a good one is left for
                        // OnModifyEventMonitoredItemComplete.
                        var result = subscription.ModifyEventMonitoredItem(
                            context,
                            item,
                            request.ItemsToModify[item.Index]);

                        if (StatusCode.IsBad(result))
                        {
                            lock (data)
                            {
                                results[item.Index] = new MonitoredItemModifyResult()
                                {
                                    StatusCode = result
                                };

                                completedOperation = data.OperationComplete() || completedOperation;
                            }
                        }
                    }
                }

                // finish the transactions.
                foreach (var transaction in eventTransactions)
                {
                    // Event transactions are finished only after every event item has been
                    // modified.
                    transaction.Key.FinishEventTransaction(transaction.Value);
                }

                // complete the operation.
                if (completedOperation)
                {
                    // Ends the request on this thread only when one of its own OperationComplete
                    // calls reported completion; otherwise the callback that does so ends it.
                    // False is passed for doNotBlockThread.
                    EndModifyMonitoredItems(data, false);
                    return;
                }
            }
            finally
            {
                if (TraceServerModuleInfo.IncludeInterfaceCall)
                {
                    TraceServerModuleInfo.InterfaceCall("<= ServerManager.BeginModifyMonitoredItems", Array.Empty<object>());
                }
            }
        }

        /// <summary>
        /// Receives the outcome of one data item from its I/O manager and lets the subscription
        /// apply it. The returned result is stored at the item's request index, and the operation
        /// is counted. Exceptions are logged and not rethrown.
        /// </summary>
        private void OnModifyDataMonitoredItemComplete(
            MonitoredItemOperationHandle operationHandle,
            object callbackData,
            DataMonitoringResult result,
            bool doNotBlockThread)
        {
            if (TraceServerModuleInfo.IncludeProgramFlow)
            {
                TraceServerModuleInfo.ProgramFlow("=> ServerManager.OnModifyDataMonitoredItemComplete", Array.Empty<object>());
            }

            try
            {
                // get the operation data.
                var data = callbackData as ModifyMonitoredItemsAsyncRequestData;

                bool completedOperation = false;

                // This call runs outside the lock, so only the shared result slot and the counter
                // update are serialized with other items.
                var subscriptionResult = data.Subscription.ModifyDataMonitoredItemComplete(data.Context, operationHandle, data.Request.TimestampsToReturn, result);

                lock (data)
                {
                    data.Results[operationHandle.Index] = subscriptionResult;
                    completedOperation = data.OperationComplete() || completedOperation;
                }

                if (completedOperation)
                {
                    // doNotBlockThread comes from the manager's call and is handed on through
                    // EndModifyMonitoredItems to OnAsyncRequestComplete.
                    this.EndModifyMonitoredItems(data, doNotBlockThread);
                }
            }
            catch (Exception exception)
            {
                TraceServerModuleInfo.Error(exception, "Unexpected error processing OnModifyDataMonitoredItemComplete.");
            }
            finally
            {
                if (TraceServerModuleInfo.IncludeProgramFlow)
                {
                    TraceServerModuleInfo.ProgramFlow("<= ServerManager.OnModifyDataMonitoredItemComplete", Array.Empty<object>());
                }
            }
        }

        /// <summary>
        /// Event counterpart of OnModifyDataMonitoredItemComplete. The subscription applies the
        /// event outcome, then the result slot and counter are updated under the same lock on data.
        /// </summary>
        private void OnModifyEventMonitoredItemComplete(
            MonitoredItemOperationHandle operationHandle,
            object callbackData,
            EventMonitoringResult result,
            bool doNotBlockThread)
        {
            if (TraceServerModuleInfo.IncludeProgramFlow)
            {
                TraceServerModuleInfo.ProgramFlow("=> ServerManager.OnModifyEventMonitoredItemComplete", Array.Empty<object>());
            }

            try
            {
                // get the operation data.
                var data = callbackData as ModifyMonitoredItemsAsyncRequestData;

                bool completedOperation = false;

                var subscriptionResult = data.Subscription.ModifyEventMonitoredItemComplete(
                    data.Context,
                    operationHandle,
                    result);

                lock (data)
                {
                    data.Results[operationHandle.Index] = subscriptionResult;
                    completedOperation = data.OperationComplete() || completedOperation;
                }

                if (completedOperation)
                {
                    this.EndModifyMonitoredItems(data, doNotBlockThread);
                }
            }
            catch (Exception exception)
            {
                TraceServerModuleInfo.Error(exception, "Unexpected error processing OnModifyEventMonitoredItemComplete.");
            }
            finally
            {
                if (TraceServerModuleInfo.IncludeProgramFlow)
                {
                    TraceServerModuleInfo.ProgramFlow("<= ServerManager.OnModifyEventMonitoredItemComplete", Array.Empty<object>());
                }
            }
        }

        /// <summary>
        /// Builds and sends the ModifyMonitoredItems response once all operations are counted.
        /// Results still null are reported as BadTimeout. DiagnosticInfos are built only when at
        /// least one status carries diagnostics; otherwise data.DiagnosticInfos is passed on
        /// unchanged.
        /// </summary>
        private void EndModifyMonitoredItems(ModifyMonitoredItemsAsyncRequestData data, bool doNotBlockThread)
        {
            if (TraceServerModuleInfo.IncludeInterfaceCall)
            {
                TraceServerModuleInfo.InterfaceCall("=> ServerManager.EndModifyMonitoredItems", Array.Empty<object>());
            }

            try
            {
                // print out response information
                if (TraceServerModuleInfo.IncludeInterfaceCall)
                {
                    TraceServerModuleInfo.InterfaceCall("ModifyMonitoredItemsResults={0}", new Variant(new List<StatusCode>(data.Results.Select(i => i.StatusCode))));
                }

                // check if the request was cancelled by the client.
                if (data.Context.OperationStatus == StatusCodes.BadRequestCancelledByClient)
                {
                    // A request the client cancelled gets no response from here. The method
                    // returns, and the finally block still traces the exit.
                    return;
                }

                // create response.
                bool diagnosticsExist = false;

                for (int ii = 0; ii < data.Results.Count; ii++)
                {
                    // Example: with results [Bad, null, Good], the null middle slot becomes
                    // BadTimeout before the response is built.
                    if(data.Results[ii] == null)
                    {
                        data.Results[ii] = new MonitoredItemModifyResult()
                        {
                            StatusCode = StatusCodes.BadTimeout
                        };
                    }

                    if (data.Results[ii].StatusCode.Diagnostics != null)
                    {
                        diagnosticsExist = true;
                    }
                }

                if (diagnosticsExist)
                {
                    // CreateDiagnostics receives one status per result in request order, so its
                    // output lines up with Results.
                    data.DiagnosticInfos = CreateDiagnostics(data.Context, data.Results.Select(c => c.StatusCode));
                }

                var response = new ModifyMonitoredItemsResponse()
                {
                    Results = data.Results,
                    DiagnosticInfos = data.DiagnosticInfos
                };

                // complete the async operation.
                data.Incoming.Response = response;

                // Incoming.Response is set first, so the completion step has the response to send.
                OnAsyncRequestComplete(
                    data.Context,
                    data.Incoming,
                    doNotBlockThread);
            }
            catch (Exception exception)
            {
                // Any failure while building the response goes to OnAsyncRequestError with the
                // same doNotBlockThread flag instead of propagating to the callback or the Begin
                // method.
                OnAsyncRequestError(data.Context, data.Incoming, doNotBlockThread, exception);
            }
            finally
            {
                if (TraceServerModuleInfo.IncludeInterfaceCall)
                {
                    TraceServerModuleInfo.InterfaceCall("<= ServerManager.EndModifyMonitoredItems", Array.Empty<object>());
                }
            }
        }

        /// <summary>
        /// Raises EventMonitoringModified for one event item, passing its handle, the client's
        /// modify request and the result. The delegate is copied to a local first, so a handler
        /// removed between the null check and the call cannot cause a null invocation. With no
        /// subscribers, nothing is traced or raised. Because the method is virtual, a derived class
        /// can replace this step.
        /// </summary>
        public virtual void ModifyEventMonitoring(EventMonitoringResult result, MonitoredItemOperationHandle itemHandle, MonitoredItemModifyRequest settings)
        {
            var handler = this.EventMonitoringModified;

            if (handler != null)
            {
                if (TraceServerModuleInfo.IncludeInterfaceCall)
                {
                    TraceServerModuleInfo.InterfaceCall("=> ServerManager.EventMonitoringModified(NodeId={0}, MonitoredItemId={1}, StatusCode={2})",
                        itemHandle.NodeId,
                        itemHandle.MonitoredItemId,
                        result.StatusCode);
                }

                handler(this, new ModifyEventMonitoredItemEventArgs
                {
                    ItemHandle = itemHandle,
                    Request = settings,
                    Result = result
                });

                if (TraceServerModuleInfo.IncludeInterfaceCall)
                {
                    TraceServerModuleInfo.InterfaceCall("<= ServerManager.EventMonitoringModified");
                }
            }
        }

        /// <summary>
        /// Starts SetMonitoringMode with the same pattern as BeginModifyMonitoredItems: validate,
        /// open one transaction per manager, apply the mode to each item, finish the transactions,
        /// and end the request here only if this thread counted the last operation. There is no
        /// TimestampsToReturn check because this request has none.
        /// </summary>
        private void BeginSetMonitoringMode(RequestContext context)
        {
            if (TraceServerModuleInfo.IncludeInterfaceCall)
            {
                TraceServerModuleInfo.InterfaceCall("=> ServerManager.BeginSetMonitoringMode", Array.Empty<object>());
            }

            try
            {
                // get the request.
                var incoming = context.Incoming;
                var request = (SetMonitoringModeRequest)incoming.Request;

                // validate request state
                if (request.MonitoredItemIds == null || request.MonitoredItemIds.Count == 0)
                {
                    throw new StatusException(StatusCodes.BadNothingToDo);
                }

                // check the limits.
                if (request.MonitoredItemIds.Count > m_sessionLimits.MaxMonitoredItemsPerCall)
                {
                    throw new StatusException(StatusCodes.BadTooManyOperations);
                }

                // print out parameter information
                if (TraceServerModuleInfo.IncludeInterfaceCall)
                {
                    TraceServerModuleInfo.InterfaceCall("SubscriptionId={0}", request.SubscriptionId);
                    TraceServerModuleInfo.InterfaceCall("MonitoringMode={0}", request.MonitoringMode);
                    TraceServerModuleInfo.InterfaceCall("MonitoredItemIds={0}", new Variant(request.MonitoredItemIds));
                }

                // allocate operation lists.
                var results = new StatusCodeCollection(request.MonitoredItemIds.Count);
                var monitoredItems = new List<MonitoredItemOperationHandle>(request.MonitoredItemIds.Count);
                var transactions = new Dictionary<IIOManager, TransactionHandle>();
                var eventTransactions = new Dictionary<IEventManager, TransactionHandle>();

                // validate subscription.
                Subscription subscription;

                try
                {
                    subscription = this.SubscriptionManager.GetSubscription(context, request.SubscriptionId, true);
                }
                catch (StatusException e)
                {
                    if (e.StatusCode.Code == StatusCodes.BadUserAccessDenied)
                    {
                        // An access-denied subscription is reported as BadSubscriptionIdInvalid,
                        // so the client sees the same code as for an unknown id, and the
                        // diagnostic fields of the original exception are carried over. Any other
                        // StatusException is rethrown unchanged.
                        throw new StatusException(new StatusCode(StatusCodes.BadSubscriptionIdInvalid,
                            new Diagnostics(e.SymbolicId, e.NamespaceUri, e.LocalizedText, e.AdditionalInfo, e.InnerStatus)));
                    }

                    throw;
                }

                // create structure to track async operation.
                // the counter is initialized to the item count; each operation decrements it when it completes.
                var data = new SetMonitoringModeAsyncRequestData()
                {
                    Context = context,
                    Incoming = incoming,
                    Request = request,
                    Subscription = subscription,
                    Results = results,
                    OperationCount = request.MonitoredItemIds.Count
                };

                bool completedOperation = false;

                // perform operations.
                for (int ii = 0; ii < request.MonitoredItemIds.Count; ii++)
                {
                    // check that the monitored item exists.
                    var monitoredItem = subscription.GetMonitoredItem(request.MonitoredItemIds[ii]);

                    // Every pass of the loop adds exactly one status to results, which keeps
                    // results[ii] aligned with MonitoredItemIds[ii] for the indexed writes made
                    // later.
                    if (monitoredItem == null)
                    {
                        lock (data)
                        {
                            results.Add(StatusCodes.BadMonitoredItemIdInvalid);
                            completedOperation = data.OperationComplete() || completedOperation;
                        }

                        continue;
                    }

                    // process the data item monitored items first.
                    if (monitoredItem.ItemType == MonitoredItemType.ReportDataChanges)
                    {
                        // get or start the transaction.
                        TransactionHandle transaction = null;

                        // Items are split by ItemType: ReportDataChanges goes to the I/O manager,
                        // and any other type goes to the event manager.
                        if (!transactions.TryGetValue(monitoredItem.IOManager, out transaction))
                        {
                            // TimestampsToReturn.Neither is passed because this service's response
                            // carries only status codes. The registered callback is
                            // OnSetMonitoringModeComplete, the same one used for event
                            // transactions below.
                            var result = monitoredItem.IOManager.BeginDataTransaction(
                                context,
                                (uint)request.MonitoredItemIds.Count,
                                0,
                                TimestampsToReturn.Neither,
                                TransactionType.SetMonitoringMode,
                                new SetMonitoringModeCompleteEventHandler(OnSetMonitoringModeComplete),
                                data,
                                out transaction);

                            // A refused transaction fails only this item. Nothing is cached, so
                            // the next item for that manager retries BeginDataTransaction.
                            if (StatusCode.IsBad(result))
                            {
                                lock (data)
                                {
                                    results.Add(result);
                                    completedOperation = data.OperationComplete() || completedOperation;
                                }

                                continue;
                            }

                            transactions.Add(monitoredItem.IOManager, transaction);
                        }

                        monitoredItems.Add(new MonitoredItemOperationHandle(monitoredItem) { Index = ii, Transaction = transaction });
                    }

                    // process the event monitored items next.
                    else
                    {
                        // get or start the transaction.
                        TransactionHandle transaction = null;

                        if (!eventTransactions.TryGetValue(monitoredItem.EventManager, out transaction))
                        {
                            var result = monitoredItem.EventManager.BeginEventTransaction(
                                context,
                                (uint)request.MonitoredItemIds.Count,
                                TransactionType.SetMonitoringMode,
                                new SetMonitoringModeCompleteEventHandler(OnSetMonitoringModeComplete),
                                data,
                                out transaction);

                            if (StatusCode.IsBad(result))
                            {
                                lock (data)
                                {
                                    results.Add(result);
                                    completedOperation = data.OperationComplete() || completedOperation;
                                }

                                continue;
                            }

                            eventTransactions.Add(monitoredItem.EventManager, transaction);
                        }

                        monitoredItems.Add(new MonitoredItemOperationHandle(monitoredItem) { Index = ii, Transaction = transaction });
                    }

                    // Pending items start as BadTimeout rather than null, so a slot that no
                    // failure or callback overwrites already holds the timeout status.
                    results.Add(StatusCodes.BadTimeout);
                }

                // set the monitoring mode of the monitored items.
                if (monitoredItems.Count > 0)
                {
                    for (int ii = 0; ii < monitoredItems.Count; ii++)
                    {
                        var item = monitoredItems[ii];

                        // Unlike the Modify path, data and event items share one loop. All
                        // transactions are finished afterwards, data managers before event
                        // managers.
                        var result = subscription.SetMonitoringMode(context, item, request.MonitoringMode);

                        if (StatusCode.IsBad(result))
                        {
                            lock (data)
                            {
                                results[item.Index] = result;
                                completedOperation = data.OperationComplete() || completedOperation;
                            }
                        }
                    }
                }

                // finish the transactions.
                foreach (var transaction in transactions)
                {
                    transaction.Key.FinishDataTransaction(transaction.Value);
                }

                foreach (var transaction in eventTransactions)
                {
                    transaction.Key.FinishEventTransaction(transaction.Value);
                }

                // complete the operation.
                if (completedOperation)
                {
                    // EndSetMonitoringMode is called only when this thread counted the last
                    // operation, with false for doNotBlockThread.
                    EndSetMonitoringMode(data, false);
                    return;
                }
            }
            finally
            {
                if (TraceServerModuleInfo.IncludeInterfaceCall)
                {
                    TraceServerModuleInfo.InterfaceCall("<= ServerManager.BeginSetMonitoringMode", Array.Empty<object>());
                }
            }
        }

        /// <summary>
        /// Shared completion callback for both data and event transactions of SetMonitoringMode.
        /// The subscription turns the manager's status into the item's final status, which is
        /// stored at the item's request index before the operation is counted.
        /// </summary>
        private void OnSetMonitoringModeComplete(
            MonitoredItemOperationHandle operationHandle,
            object callbackData,
            StatusCode result,
            bool doNotBlockThread)
        {
            if (TraceServerModuleInfo.IncludeProgramFlow)
            {
                TraceServerModuleInfo.ProgramFlow("=> ServerManager.OnSetMonitoringModeComplete", Array.Empty<object>());
            }

            try
            {
                // get the operation data.
                var data = callbackData as SetMonitoringModeAsyncRequestData;

                bool completedOperation = false;

                // This call runs outside the lock; only the result write and the counter update
                // are serialized with the Begin loop and other callbacks.
                var subscriptionResult = data.Subscription.SetMonitoringModeComplete(data.Context, operationHandle, result);

                lock (data)
                {
                    data.Results[operationHandle.Index] = subscriptionResult;
                    completedOperation = data.OperationComplete() || completedOperation;
                }

                if (completedOperation)
                {
                    this.EndSetMonitoringMode(data, doNotBlockThread);
                }
            }
            catch (Exception exception)
            {
                // Errors are logged and swallowed, so an exception here does not reach the manager
                // that invoked the callback.
                TraceServerModuleInfo.Error(exception, "Unexpected error processing OnSetMonitoringModeComplete.");
            }
            finally
            {
                if (TraceServerModuleInfo.IncludeProgramFlow)
                {
                    TraceServerModuleInfo.ProgramFlow("<= ServerManager.OnSetMonitoringModeComplete", Array.Empty<object>());
                }
            }
        }
    }
}
