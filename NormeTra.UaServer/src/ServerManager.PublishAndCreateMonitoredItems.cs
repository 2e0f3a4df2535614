/*
 * Serves the Publish and CreateMonitoredItems requests of ServerManager, both of which may finish
 * after the call that starts them returns. BeginPublish counts the request as queued in the
 * session diagnostics and passes it to the SubscriptionManager. A non-null result answers it at
 * once; otherwise EndPublish answers it later, once CompletePublish returns non-null.
 * BeginCreateMonitoredItems validates the request, sorts each item into a data or an event
 * operation, opens one transaction per IO or event manager, creates the items on the subscription
 * and finishes the transactions. Synchronous errors and the two completion callbacks write into
 * one shared result list under a lock on the request data, and a call that sees OperationComplete
 * return true sends the response through EndCreateMonitoredItems.
 */
#region Using Directives
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using NormeTra.UaBase;
using NormeTra.UaServer;
using NormeTra.UaServer.Model;
#endregion

namespace NormeTra.UaServer
{
    /// <summary>
    /// The object that manages all sessions and subscriptions.
    /// </summary>
    public partial class ServerManager : NormeTra.UaBase.SessionServerBase, IServerMethods, IServerConfigurationMethods, ITraceObjectMethods
    {
        #region IServerMethods Members

        /// <summary>
        /// Returns the answer for the Publish service request.
        /// </summary>
        /// <param name="context">The request context.</param>
        private void BeginPublish(RequestContext context)
        {
            // Entry and exit trace lines are written only when interface call tracing is on; the
            // exit line sits in the finally block, so it is written on every path, including
            // errors.
            if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall) TraceBase<TraceServerModuleInfo>.InterfaceCall("=> ServerManager.BeginPublish");
            
            // The incoming request is kept because it is handed to SubscriptionManager.Publish and
            // to the completion or error handler that sends the answer.
            var incoming = context.Incoming;
            PublishRequest request = (PublishRequest)incoming.Request;

            // The session may be null, so every diagnostics update below is guarded; the queue
            // counter is changed under the session's DiagnosticsLock because EndPublish changes
            // the same counter.
            Session session = context.Session;
            try
            {
                // update diagnostics.
                if (session != null)
                {
                    lock (session.DiagnosticsLock)
                    {
                        // The request is counted as queued before it is handed on, so a request
                        // the SubscriptionManager keeps pending stays counted until EndPublish
                        // lowers the count.
                        session.SessionDiagnostics.SessionDiagnostics.CurrentPublishRequestsInQueue++;
                    }
                }
                
                // A non-null result means the publish was answered at once; a null result leaves
                // the request with the SubscriptionManager, to be answered later through
                // EndPublish, so nothing more is done here.
                if(this.SubscriptionManager.Publish(context, request.SubscriptionAcknowledgements, incoming) != null)
                {
                    // update diagnostics.
                    if (session != null)
                    {
                        lock (session.DiagnosticsLock)
                        {
                            // The request leaves the queue count as soon as its answer is ready,
                            // keeping the increment above paired with a decrement.
                            session.SessionDiagnostics.SessionDiagnostics.CurrentPublishRequestsInQueue--;
                        }
                    }

                    // Completes the request on the thread that received it, so doNotBlockThread is
                    // passed as false.
                    OnAsyncRequestComplete(context, incoming, false);
                }
            }
            catch (Exception e)
            {
                // update diagnostics.
                if (session != null)
                {
                    lock (session.DiagnosticsLock)
                    {
                        // A failed request is removed from the queue count just like an answered
                        // one before the error is reported.
                        session.SessionDiagnostics.SessionDiagnostics.CurrentPublishRequestsInQueue--;
                    }
                }
                
                // The exception becomes the request's error response instead of propagating to the
                // caller.
                OnAsyncRequestError(context, incoming, false, e);
            }
            finally
            {
                if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall) TraceBase<TraceServerModuleInfo>.InterfaceCall("<= ServerManager.BeginPublish");
            }
        }
        
        /// <summary>
        /// Finishes an publish request.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="incoming">The request.</param>
        /// <param name="error">The error code.</param>
        /// <param name="callbackData">The callback data for the operation.</param>
        /// <param name="doNotBlockThread">if set to <c>true</c> the thread should not block.</param>
        public void EndPublish(RequestContext context, IEndpointIncomingRequest incoming, StatusCode error, object callbackData, bool doNotBlockThread)
        {
            if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall) TraceBase<TraceServerModuleInfo>.InterfaceCall("=> Server.EndPublish");

            // EndPublish finishes a publish that BeginPublish left pending; callbackData is passed
            // unchanged to CompletePublish.
            Session session = context.Session;
            try
            {   
                // check if request was cancelled.
                if (context.OperationStatus == StatusCodes.BadRequestCancelledByClient)
                {
                    // A request the client cancelled is dropped here without a response and
                    // without lowering the queue count.
                    return;
                }
                
                // Only a non-null result from CompletePublish leads to the response being sent and
                // the queue count being lowered; a null result leaves the request pending.
                if(this.SubscriptionManager.CompletePublish(context, incoming, error, callbackData) != null)
                {
                    // update diagnostics.
                    if (session != null)
                    {
                        lock (session.DiagnosticsLock)
                        {
                            session.SessionDiagnostics.SessionDiagnostics.CurrentPublishRequestsInQueue--;
                        }
                    }

                    // The caller's doNotBlockThread flag is forwarded so completion respects the
                    // thread this runs on.
                    OnAsyncRequestComplete(context, incoming, doNotBlockThread);
                }
            }
            catch (Exception e)
            {
                // update diagnostics.
                if (session != null)
                {
                    lock (session.DiagnosticsLock)
                    {
                        // On failure the queue count is lowered before the error response is sent,
                        // matching the success path.
                        session.SessionDiagnostics.SessionDiagnostics.CurrentPublishRequestsInQueue--;
                    }
                }

                OnAsyncRequestError(context, incoming, doNotBlockThread, e);
            }
            finally
            {
                if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall) TraceBase<TraceServerModuleInfo>.InterfaceCall("<= ServerManager.EndPublish");
            }
        }
        
        /// <summary>
        /// Returns the answer for the CreateMonitoredItems service request.
        /// </summary>
        /// <param name="context">The request context.</param>
        /// <exception cref="StatusException">Something went wrong.</exception>
        private void BeginCreateMonitoredItems(RequestContext context)
        {
            if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall) TraceBase<TraceServerModuleInfo>.InterfaceCall("=> ServerManager.BeginCreateMonitoredItems");

            // There is no catch here: the StatusExceptions thrown by the validation below, and any
            // other exception, leave the method to its caller, while the finally block only writes
            // the exit trace.
            try
            {
                IEndpointIncomingRequest incoming         = context.Incoming;
                CreateMonitoredItemsRequest request = (CreateMonitoredItemsRequest)incoming.Request;

                // validate parameters.
                if (request.ItemsToCreate == null || request.ItemsToCreate.Count == 0)
                {
                    // An absent or empty item list is rejected before any work is done.
                    throw new StatusException(StatusCodes.BadNothingToDo);
                }

                // Rejects values outside the Source through Neither range of the
                // TimestampsToReturn enumeration.
                if (request.TimestampsToReturn < TimestampsToReturn.Source || request.TimestampsToReturn > TimestampsToReturn.Neither)
                {
                    throw new StatusException(StatusCodes.BadTimestampsToReturnInvalid);
                }

                // The item count is capped by the session limit MaxMonitoredItemsPerCall; a
                // request of exactly that many items is accepted.
                if (request.ItemsToCreate.Count > m_sessionLimits.MaxMonitoredItemsPerCall)
                {
                    throw new StatusException(StatusCodes.BadTooManyOperations);
                }

                if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceServerModuleInfo>.InterfaceCall("SubscriptionId={0}", request.SubscriptionId);
                    TraceBase<TraceServerModuleInfo>.InterfaceCall("ItemsToCreate.Count={0}", request.ItemsToCreate.Count);
                    // Distinct is applied only for the trace, so three items on the same node log
                    // that node id once.
                    TraceBase<TraceServerModuleInfo>.InterfaceCall("NodeIds={0}", 
                        new Variant(new List<NodeId>(request.ItemsToCreate.Select(i => i.ItemToMonitor.NodeId).Distinct())));
                }

                // create the async data.
                MonitoredItemCreateResultCollection results = new MonitoredItemCreateResultCollection(request.ItemsToCreate.Count);

                // The data list is pre-sized to the full request because every item could be a
                // data item; the event list starts empty.
                List<NodeAttributeOperationHandle> dataItemsToSetup = new List<NodeAttributeOperationHandle>(request.ItemsToCreate.Count);
                List<NotifierOperationHandle> eventItemsToSetup = new List<NotifierOperationHandle>();
                // Items that resolve to the same manager share one transaction from these maps,
                // and that transaction is finished once after all of its items are created.
                Dictionary<IIOManager,TransactionHandle> dataTransactions = new Dictionary<IIOManager,TransactionHandle>();
                Dictionary<IEventManager,TransactionHandle> eventTransactions = new Dictionary<IEventManager,TransactionHandle>();

                // find subscription.
                var subscription = this.SubscriptionManager.GetSubscription(context, request.SubscriptionId, true);

                // Holds the shared state of the whole request: the completion callbacks receive
                // this object as callbackData, and it is also the lock that guards results and the
                // completion check. OperationCount is set to the number of items, one operation
                // per item.
                var asyncRequestData = new CreateMonitoredItemsAsyncRequestData
                {
                    Context = context,
                    Incoming = incoming,
                    Request = request,
                    Subscription = subscription,
                    Results = results,
                    OperationCount = request.ItemsToCreate.Count
                };

                // check for complete operations.
                bool completeOperation = false;
                
                // process each item.
                for (int ii = 0; ii < request.ItemsToCreate.Count; ii++)
                {
                    // check for event requests.
                    EventFilter eventFilter = null;

                    // An item counts as an event item only if its filter body is an EventFilter; a
                    // null filter or any other filter type makes it a data item.
                    if(!ExtensionObject.IsNull(request.ItemsToCreate[ii].RequestedParameters.Filter))
                    {
                        eventFilter = request.ItemsToCreate[ii].RequestedParameters.Filter.Body as EventFilter;
                    }

                    // add a data item.
                    if (eventFilter == null)
                    {
                        // find node.
                        NodeAttributeHandle nodeHandle = null;

                        // Resolves the node and attribute to a handle whose IOManager decides
                        // which data transaction the item joins.
                        StatusCode error = RootNodeManager.GetNodeHandle(context, request.ItemsToCreate[ii].ItemToMonitor.NodeId, request.ItemsToCreate[ii].ItemToMonitor.AttributeId, out nodeHandle);

                        if (StatusCode.IsBad(error))
                        {
                            // save error for independent monitored items.
                            lock (asyncRequestData)
                            {
                                // Each loop pass appends exactly one entry to results, either an
                                // error here or the null placeholder at the loop's end, so
                                // results[ii] always belongs to item ii. For example, with item 0
                                // valid, item 1 unknown and item 2 valid, results holds null, the
                                // error and null.
                                results.Add(new MonitoredItemCreateResult { StatusCode = error });

                                // A failed item counts as a finished operation right away; if
                                // OperationComplete reports true, completeOperation makes this
                                // method send the response itself after the loops.
                                completeOperation |= asyncRequestData.OperationComplete();
                                // Leaving the lock block through continue releases the lock before
                                // the next item is processed.
                                continue;
                            }
                        }

                        // initialize a data transaction.
                        TransactionHandle dataTransaction = null;

                        // The first item for a given IOManager opens its transaction; later items
                        // for that manager reuse it from dataTransactions.
                        if (!dataTransactions.TryGetValue(nodeHandle.IOManager, out dataTransaction))
                        {   
                            // The total item count is passed because any number of the items may
                            // fall to this one manager; OnCreateDataMonitoredItemComplete is
                            // registered as the callback, with asyncRequestData as its
                            // callbackData.
                            error = nodeHandle.IOManager.BeginDataTransaction(context, (uint)request.ItemsToCreate.Count,
                                0, request.TimestampsToReturn, TransactionType.CreateMonitoredItems, new StartDataMonitoringCompleteEventHandler(OnCreateDataMonitoredItemComplete),
                                asyncRequestData, out dataTransaction);

                            if (StatusCode.IsBad(error))
                            {
                                // save error for independent monitored items.
                                lock (asyncRequestData)
                                {
                                    // If the transaction cannot be opened, only this item fails;
                                    // the manager is not added to dataTransactions, so the next
                                    // item for it tries again.
                                    results.Add(new MonitoredItemCreateResult { StatusCode = error });

                                    completeOperation |= asyncRequestData.OperationComplete();
                                    continue;
                                }
                            }

                            dataTransactions.Add(nodeHandle.IOManager, dataTransaction);
                        }

                        // Index records the item's position in the request, which is how later
                        // steps and the callbacks find its slot in results and its entry in
                        // ItemsToCreate.
                        NodeAttributeOperationHandle operation = new NodeAttributeOperationHandle(nodeHandle)
                        {
                            Index = ii,
                            Transaction = dataTransaction
                        };

                        dataItemsToSetup.Add(operation);
                    }

                    // add a event item.
                    else
                    {
                        // find notifier.
                        NotifierHandle notifierHandle = null;

                        // Event items are resolved to a notifier by node id alone; the requested
                        // attribute id is not used for them.
                        StatusCode error = RootNodeManager.GetNotifierHandle(context, request.ItemsToCreate[ii].ItemToMonitor.NodeId, out notifierHandle);

                        if (StatusCode.IsBad(error))
                        {
                            // save error for independent monitored items.
                            lock (asyncRequestData)
                            {
                                results.Add(new MonitoredItemCreateResult { StatusCode = error });

                                completeOperation |= asyncRequestData.OperationComplete();
                                continue;
                            }
                        }

                        // initialize  an event transaction.
                        TransactionHandle eventTransaction = null;

                        // Uses the same per-manager reuse as data transactions, keyed by the
                        // notifier's EventManager.
                        if (!eventTransactions.TryGetValue(notifierHandle.EventManager, out eventTransaction))
                        {   
                            error = notifierHandle.EventManager.BeginEventTransaction(context, (uint)request.ItemsToCreate.Count,
                                TransactionType.CreateMonitoredItems, new StartEventMonitoringCompleteEventHandler(OnCreateEventMonitoredItemComplete),
                                asyncRequestData, out eventTransaction);

                            if (StatusCode.IsBad(error))
                            {
                                // save error for independent monitored items.
                                lock (asyncRequestData)
                                {
                                    // A failure to open the event transaction fails only this
                                    // item, and the next item for the same manager tries again.
                                    results.Add(new MonitoredItemCreateResult { StatusCode = error });

                                    completeOperation |= asyncRequestData.OperationComplete();
                                    continue;
                                }
                            }

                            eventTransactions.Add(notifierHandle.EventManager, eventTransaction);
                        }

                        NotifierOperationHandle operation = new NotifierOperationHandle(notifierHandle)
                        {
                            Index = ii,
                            Transaction = eventTransaction
                        };

                        eventItemsToSetup.Add(operation);
                    }

                    // Placeholder for an item whose result comes later, from a synchronous
                    // creation failure or from a completion callback.
                    results.Add(null);
                }

                // finished data items.
                if (dataItemsToSetup.Count > 0)
                {
                    // Data items are created only after the whole request has been sorted, so
                    // every transaction they use is already open.
                    for (int ii = 0; ii < dataItemsToSetup.Count; ii++)
                    {
                        var operation = dataItemsToSetup[ii];

                        // Each item gets a new identifier from the shared counter m_nextId, passed
                        // by reference to Utils.IncrementIdentifier, and is created from the
                        // request entry at operation.Index.
                        StatusCode error = subscription.CreateDataMonitoredItem(
                            context,
                            request.TimestampsToReturn,
                            operation,
                            Utils.IncrementIdentifier(ref m_nextId),
                            request.ItemsToCreate[operation.Index]);

                        if (StatusCode.IsBad(error))
                        {
                            lock (asyncRequestData)
                            {
                                // A synchronous failure replaces the item's null placeholder and
                                // counts the operation as done, under the same lock the callbacks
                                // use.
                                results[operation.Index] = new MonitoredItemCreateResult { StatusCode = error };
                                completeOperation |= asyncRequestData.OperationComplete();
                            }
                        }
                    }
                }

                // end data transactions.
                foreach (KeyValuePair<IIOManager, TransactionHandle> ii in dataTransactions)
                {
                    // Each data transaction is finished once, after all of its items were created;
                    // results for successfully created items are written by
                    // OnCreateDataMonitoredItemComplete, not here.
                    ii.Key.FinishDataTransaction(ii.Value);
                }

                // finished event items.
                if (eventItemsToSetup.Count > 0)
                {
                    for (int ii = 0; ii < eventItemsToSetup.Count; ii++)
                    {
                        var operation = eventItemsToSetup[ii];

                        // Event items are created the same way as data items but without
                        // TimestampsToReturn.
                        StatusCode error = subscription.CreateEventMonitoredItem(
                            context,
                            operation,
                            Utils.IncrementIdentifier(ref m_nextId),
                            request.ItemsToCreate[operation.Index]);

                        if (StatusCode.IsBad(error))
                        {
                            lock (asyncRequestData)
                            {
                                results[operation.Index] = new MonitoredItemCreateResult { StatusCode = error };
                                completeOperation |= asyncRequestData.OperationComplete();
                            }
                        }
                    }
                }

                // end event transactions.
                foreach (KeyValuePair<IEventManager, TransactionHandle> ii in eventTransactions)
                {
                    // Event transactions are finished only after all data transactions are
                    // finished.
                    ii.Key.FinishEventTransaction(ii.Value);
                }
                    
                // check if the operation completed synchronously.
                if (completeOperation)
                {
                    // The response is sent here only when a synchronous failure made
                    // OperationComplete report true; otherwise it is left to a callback that sees
                    // OperationComplete return true.
                    EndCreateMonitoredItems(asyncRequestData, false);
                }
            }
            finally
            {
                if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall) TraceBase<TraceServerModuleInfo>.InterfaceCall("<= ServerManager.BeginCreateMonitoredItems");
            }
        }

        /// <summary>
        /// Called when an data monitored items are created.
        /// </summary>
        /// <param name="nodeHandle">The node handle.</param>
        /// <param name="callbackData">The callback data.</param>
        /// <param name="itemHandle">The item handle.</param>
        /// <param name="result">The result.</param>
        /// <param name="doNotBlockThread">if set to <c>true</c> the callback should not block the thread.</param>
        private void OnCreateDataMonitoredItemComplete(NodeAttributeOperationHandle nodeHandle, object callbackData, MonitoredItemHandle itemHandle, DataMonitoringResult result, bool doNotBlockThread)
        {
            if (TraceBase<TraceServerModuleInfo>.IncludeProgramFlow) TraceBase<TraceServerModuleInfo>.ProgramFlow("=> ServerManager.OnCreateDataMonitoredItemComplete");

            try
            {
                // save result in collection.
                CreateMonitoredItemsAsyncRequestData asyncRequestData = callbackData as CreateMonitoredItemsAsyncRequestData;

                // check for operation complete.
                bool operationComplete = false;

                // The subscription turns the manager's DataMonitoringResult into the create result
                // for the client before it is stored.
                MonitoredItemCreateResult createResult = asyncRequestData.Subscription.CreateDataMonitoredItemComplete(
                    asyncRequestData.Context,
                    itemHandle,
                    result);

                // The lock on the shared request data makes storing the result and the
                // OperationComplete check a single step with respect to the other writers of
                // results.
                lock (asyncRequestData)
                {
                    // nodeHandle.Index is the item's position in the request, so this result
                    // replaces that item's null placeholder.
                    asyncRequestData.Results[nodeHandle.Index] = createResult;
                    operationComplete |= asyncRequestData.OperationComplete();
                }

                // check if the operation completed synchronously.
                if (operationComplete)
                {
                    // The doNotBlockThread flag received from the manager is passed on to the
                    // response handling.
                    EndCreateMonitoredItems(asyncRequestData, doNotBlockThread);
                }
            }
            catch (Exception e)
            {
                // Exceptions are traced and not rethrown to the manager that made the callback.
                TraceBase<TraceServerModuleInfo>.Error(e, "Unexpected error processing OnCreateDataMonitoredItemComplete.");
            }
            finally
            {
                if (TraceBase<TraceServerModuleInfo>.IncludeProgramFlow) TraceBase<TraceServerModuleInfo>.ProgramFlow("<= ServerManager.OnCreateDataMonitoredItemComplete");
            }
        }

        /// <summary>
        /// Called when an event monitored items are created.
        /// </summary>
        /// <param name="nodeHandle">The node handle.</param>
        /// <param name="callbackData">The callback data.</param>
        /// <param name="itemHandle">The item handle.</param>
        /// <param name="result">The result.</param>
        /// <param name="doNotBlockThread">if set to <c>true</c> the callback should not block the thread.</param>
        private void OnCreateEventMonitoredItemComplete(NotifierOperationHandle nodeHandle, object callbackData, MonitoredItemHandle itemHandle, EventMonitoringResult result, bool doNotBlockThread)
        {
            if (TraceBase<TraceServerModuleInfo>.IncludeProgramFlow) TraceBase<TraceServerModuleInfo>.ProgramFlow("=> ServerManager.OnCreateEventMonitoredItemComplete");

            try
            {
                // save result in collection.
                CreateMonitoredItemsAsyncRequestData asyncRequestData = callbackData as CreateMonitoredItemsAsyncRequestData;

                // check for operation complete.
                bool operationComplete = false;
                
                // As for data items, the subscription builds the create result from the
                // EventMonitoringResult.
                MonitoredItemCreateResult createResult = asyncRequestData.Subscription.CreateEventMonitoredItemComplete(
                    asyncRequestData.Context,
                    itemHandle,
                    result);

                lock (asyncRequestData)
                {
                    // Uses the same index-based write under the shared lock as the data callback.
                    asyncRequestData.Results[nodeHandle.Index] = createResult;
                    operationComplete |= asyncRequestData.OperationComplete();
                }
                
                // check if the operation completed synchronously.
                if (operationComplete)
                {
                    EndCreateMonitoredItems(asyncRequestData, doNotBlockThread);
                }
            }
            catch (Exception e)
            {
                TraceBase<TraceServerModuleInfo>.Error(e, "Unexpected error processing OnCreateEventMonitoredItemComplete.");
            }
            finally
            {
                if (TraceBase<TraceServerModuleInfo>.IncludeProgramFlow) TraceBase<TraceServerModuleInfo>.ProgramFlow("<= ServerManager.OnCreateEventMonitoredItemComplete");
            }
        }

        /// <summary>
        /// Sends the response for a CreateMonitoredItems service request.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="doNotBlockThread">if set to <c>true</c> the callback should not block the thread.</param>
        private void EndCreateMonitoredItems(CreateMonitoredItemsAsyncRequestData data, bool doNotBlockThread)
        {
            if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall) TraceBase<TraceServerModuleInfo>.InterfaceCall("=> ServerManager.EndCreateMonitoredItems");

            try
            {
                // log results.
                if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceServerModuleInfo>.InterfaceCall(
                        "CreateMonitoredItemsResults={0}", 
                        new Variant(new List<StatusCode>(data.Results.Select(i => i.StatusCode))));

                    TraceBase<TraceServerModuleInfo>.InterfaceCall(
                        "MonitoredItemIds={0}", 
                        new Variant(new List<UInt32>(data.Results.Select(i => i.MonitoredItemId))));
                }

                // check if the request was cancelled.
                if (data.Context.OperationStatus == StatusCodes.BadRequestCancelledByClient)
                {
                    // A cancelled request gets no response from here, and the results gathered so
                    // far are dropped.
                    return; 
                }

                // add default result for uninitialized outputs.
                bool anyDiagnostics = false;

                // A slot that is still null received neither a synchronous error nor a callback
                // result, and is answered with BadTimeout so the response has one entry per
                // requested item.
                for (int ii = 0; ii < data.Results.Count; ii++)
                {
                    if (data.Results[ii] == null)
                    {
                        data.Results[ii] = new MonitoredItemCreateResult { StatusCode = StatusCodes.BadTimeout };
                    }

                    // Diagnostics are built only if at least one status code carries them;
                    // otherwise data.DiagnosticInfos is sent as it is.
                    if (data.Results[ii].StatusCode.Diagnostics != null)
                    {
                        anyDiagnostics = true;
                    }
                }

                if (anyDiagnostics)
                {
                    // CreateDiagnostics receives the status codes of all results in request order,
                    // not only those that carry diagnostics.
                    data.DiagnosticInfos = CreateDiagnostics(data.Context, data.Results.Select(c => c.StatusCode));
                }

                // build response.
                CreateMonitoredItemsResponse response = new CreateMonitoredItemsResponse
                {
                    Results = data.Results,
                    DiagnosticInfos = data.DiagnosticInfos
                };

                // process request complete.
                data.Incoming.Response = response;

                // Sends the response built above; an exception on the way is turned into an error
                // response by the catch block.
                OnAsyncRequestComplete(data.Context, data.Incoming, doNotBlockThread);
            }
            catch (Exception e)
            {
                OnAsyncRequestError(data.Context, data.Incoming, doNotBlockThread, e);
            }
            finally
            {
                if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall) TraceBase<TraceServerModuleInfo>.InterfaceCall("<= ServerManager.EndCreateMonitoredItems");
            }
        }
        #endregion

        #region Public Events
        /// <summary>
        /// Called when event monitoring is started.
        /// </summary>
        public virtual void StartEventMonitoring(
            EventMonitoringResult result,
            uint monitoredItemId,
            MonitoredItemCreateRequest settings)
        {
            // The delegate is copied to a local first so that a handler removed between the null
            // check and the call cannot cause a NullReferenceException.
            var callback = this.EventMonitoringStarted;

            if (callback != null)
            {
                if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall) TraceBase<TraceServerModuleInfo>.InterfaceCall("=> ServerManager.EventMonitoringStarted(NodeId={0}, MonitoredItemId={1}, StatusCode={2})", 
                    settings.ItemToMonitor,
                    monitoredItemId,
                    result.StatusCode);
                
                // Handlers run synchronously on the calling thread and receive the monitored item
                // id, the original create request and the monitoring result.
                callback(this, new CreateEventMonitoredItemEventArgs
                {
                    MonitoredItemId = monitoredItemId,
                    Request = settings,
                    Result = result
                });

                if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall) TraceBase<TraceServerModuleInfo>.InterfaceCall("<= ServerManager.EventMonitoringStarted");
            }
        }
        #endregion
    }
}
