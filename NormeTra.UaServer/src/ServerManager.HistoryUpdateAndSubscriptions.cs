/*
 * Handles two groups of server requests: history updates that change or delete stored events, and
 * the subscription services (create, modify, set publishing mode, delete, transfer and republish).
 * A history event update makes two passes over the request. The first pass resolves each node to a
 * history event handle and opens one transaction per update manager; the second hands each
 * operation to its manager, and then every opened transaction is finished. Each operation's result
 * goes into a shared HistoryUpdateAsyncRequestData, either at once when it fails or later through
 * the completion callbacks, and EndHistoryUpdate builds the response once a completion call
 * returns true. The subscription handlers pass the request to SubscriptionManager, wrap its
 * outputs in a response and complete the request through OnAsyncRequestComplete.
 */
using NormeTra.UaBase;
using System;
using System.Runtime;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Security;
using System.Security.Principal;
using NormeTra.UaServer.Model;

namespace NormeTra.UaServer
{
    #region ServerManager Class
    /// <summary>
    /// Provides access to server services.
    /// </summary>
    public partial class ServerManager : SessionServerBase, IServerMethods, IServerConfigurationMethods, ITraceObjectMethods
    {
        #region Private Methods


        /// <summary>
        /// Updates or deletes history events for the nodes in a history update request.
        /// </summary>
        void BeginHistoryUpdateEvent(
            RequestContext context,
            IEndpointIncomingRequest incoming,
            HistoryUpdateRequest request,
            TransactionType transactionType)
        {
            // The whole request is rejected before any node is touched when it names more nodes
            // than the session limit allows, so no per-node results exist in that case.
            if (request.HistoryUpdateDetails.Count > m_sessionLimits.MaxNodesPerHistoryEventUpdate)
            {
                throw new StatusException(StatusCodes.BadTooManyOperations);
            }

            // Each pass of the first loop adds exactly one entry on every path (a failure result
            // or a null placeholder), so results[i] always belongs to HistoryUpdateDetails[i] and
            // later writers can address slots by request index.
            var results = new HistoryUpdateResultCollection(request.HistoryUpdateDetails.Count);
            var operationHandle = new List<HistoryEventOperationHandle>(request.HistoryUpdateDetails.Count);
            // Nodes served by the same update manager share the transaction opened for the first
            // of them, so each distinct manager gets at most one stored transaction.
            var transactionHandles = new Dictionary<IHistoryUpdateEventManager, HistoryEventTransactionHandle>();
            // The same object is handed to every manager as callback data and is locked whenever a
            // result is written. OperationCount starts at the total node count, and every finished
            // operation, failed or successful, is reported through OperationComplete.
            var callbackData = new HistoryUpdateAsyncRequestData {
                Context = context,
                Incoming = incoming,
                Request = request,
                Results = results,
                OperationCount = request.HistoryUpdateDetails.Count
            };
            // OperationComplete is written first in each OR below, so it is always called and its
            // count stays right even after the flag is already true.
            bool atLeastOneCompleteOperation = false;

            for (int i = 0; i < request.HistoryUpdateDetails.Count; ++i)
            {
                // The cast in the switch below depends on transactionType: update requests must
                // carry UpdateEventDetails and delete requests DeleteEventDetails.
                var parameters = ExtensionObject.GetObject<HistoryUpdateDetails>(request.HistoryUpdateDetails[i]);
                HistoryEventHandle eventHandle = null;
                NodeId historyEventsNodeId = null;
                StatusCode status = StatusCodes.Good;

                // Get the nodeId of the events history node from the parameters
                switch (transactionType)
                {
                    case TransactionType.HistoryUpdateEvents:
                        historyEventsNodeId = ((UpdateEventDetails)parameters).NodeId;
                        break;

                    case TransactionType.HistoryDeleteEvents:
                        historyEventsNodeId = ((DeleteEventDetails)parameters).NodeId;
                        break;

                    // Any other transaction type has no node id to resolve, so the node gets
                    // BadNotSupported and the handle lookup below is skipped.
                    default:
                        status = StatusCodes.BadNotSupported;

                        break;
                }

                if (status.IsGood())
                {
                    // The root node manager resolves the node to its history event handle; a bad
                    // status here becomes this node's result just below.
                    status = RootNodeManager.GetHistoryEventHandle(context, historyEventsNodeId, out eventHandle);
                }

                if (StatusCode.IsBad(status))
                {
                    results.Add(new HistoryUpdateResult { StatusCode = status });
                    // A node that never reaches a manager still counts as a complete operation at
                    // once, so the total can be reached even when no callback ever runs.
                    atLeastOneCompleteOperation = callbackData.OperationComplete() || atLeastOneCompleteOperation;
                    continue;
                }
                else if (eventHandle.UpdateManager == null)
                {
                    // The node resolved to a handle, but no manager is able to change its events,
                    // so it is answered without opening a transaction.
                    results.Add(new HistoryUpdateResult { StatusCode = StatusCodes.BadNotSupported });
                    atLeastOneCompleteOperation = callbackData.OperationComplete() || atLeastOneCompleteOperation;
                    continue;
                }

                HistoryEventTransactionHandle transactionHandle = null;

                if (!transactionHandles.TryGetValue(eventHandle.UpdateManager, out transactionHandle))
                {
                    // The transaction is sized with the request's total node count, not the number
                    // routed to this manager. Completions come back through
                    // OnHistoryUpdateEventComplete carrying callbackData.
                    status = eventHandle.UpdateManager.BeginHistoryUpdateEventTransaction(
                        context,
                        (uint)request.HistoryUpdateDetails.Count,
                        transactionType,
                        new HistoryUpdateEventCompleteEventHandler(OnHistoryUpdateEventComplete),
                        callbackData,
                        out transactionHandle);

                    // A failed transaction is not stored, so a later node with the same manager
                    // tries to open a transaction again.
                    if (StatusCode.IsBad(status))
                    {
                        results.Add(new HistoryUpdateResult { StatusCode = status });
                        atLeastOneCompleteOperation = callbackData.OperationComplete() || atLeastOneCompleteOperation;
                        continue;
                    }
                    transactionHandles.Add(eventHandle.UpdateManager, transactionHandle);
                }

                // Index keeps the node's position in the request, so a result can be stored in its
                // slot whatever order the managers finish in.
                operationHandle.Add(new HistoryEventOperationHandle(eventHandle) { Index = i, Transaction = transactionHandle });
                // The null stays until the manager reports; a slot still null when
                // EndHistoryUpdate runs is answered with BadTimeout.
                results.Add(null); // just reserve space
            }

            // Update the history events
            if (operationHandle.Count > 0)
            {
                // Only nodes that got a handle and a transaction in the first pass are visited
                // here, in request order.
                for (int i = 0; i < operationHandle.Count; i++)
                {
                    var operationHandleForUpdate = operationHandle[i];
                    var parameters = ExtensionObject.GetObject<HistoryUpdateDetails>(request.HistoryUpdateDetails[operationHandleForUpdate.Index]);

                    // The default is never used in practice, because other transaction types
                    // produce no operation handles in the first pass.
                    StatusCode status = StatusCodes.BadNotSupported;

                    switch (transactionType)
                    {
                        case TransactionType.HistoryUpdateEvents:
                            status = operationHandleForUpdate.UpdateManager.BeginHistoryUpdateEvent(operationHandle[i], (UpdateEventDetails)parameters);
                            break;

                        case TransactionType.HistoryDeleteEvents:
                            status = operationHandleForUpdate.UpdateManager.BeginHistoryDeleteEvent(operationHandle[i], (DeleteEventDetails)parameters);
                            break;
                    }

                    // A Good status means the manager took the operation and will report its
                    // result later through the callback; only a failure to start is recorded here.
                    if (StatusCode.IsBad(status))
                    {
                        // The callbacks lock the same object to write results and count
                        // completions, so this lock keeps a late start failure from interleaving
                        // with a completion reported by another thread.
                        lock (callbackData)
                        {
                            results[operationHandleForUpdate.Index] = new HistoryUpdateResult { StatusCode = status };
                            atLeastOneCompleteOperation = callbackData.OperationComplete() || atLeastOneCompleteOperation;
                        }
                    }
                }
            }

            // Finish the transaction on the different handlers
            foreach (var transactionForUpdate in transactionHandles)
            {
                // Every opened transaction is finished, including those whose operations all
                // failed to start, and only after all operations have been handed over.
                transactionForUpdate.Key.FinishHistoryUpdateEventTransaction(transactionForUpdate.Value);
            }

            // do not wait until all operations are finished...
            if (atLeastOneCompleteOperation)
            {
                // The response is built here only if some completion call in this method returned
                // true; otherwise a later callback ends the request.
                EndHistoryUpdate(callbackData, false);
            }
        }


        /// <summary>
        /// Callback function for custom history update data nodes.
        /// </summary>
        private void OnHistoryUpdateDataComplete(
            HistoryDataOperationHandle operationHandle,
            object callbackData,
            HistoryUpdateResult result,
            bool doNotBlockThread)
        {
            if (TraceBase<TraceServerModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceServerModuleInfo>.ProgramFlow("=> ServerManager.OnHistoryUpdateComplete");
            }

            try
            {
                // callbackData is the HistoryUpdateAsyncRequestData given when the transaction was
                // opened.
                var data = callbackData as HistoryUpdateAsyncRequestData;

                bool atLeastOneCompleteOperation = false;
                // The result write and the completion count happen under one lock, the same one
                // used by the event callback and by BeginHistoryUpdateEvent.
                lock (data)
                {
                    // Index is the node's position in the request, so the result replaces the slot
                    // reserved for it.
                    data.Results[operationHandle.Index] = result;
                    atLeastOneCompleteOperation = data.OperationComplete() || atLeastOneCompleteOperation;
                }

                // finish the update knowing all operations are complete
                if (atLeastOneCompleteOperation)
                {
                    // EndHistoryUpdate runs outside the lock, so building and sending the response
                    // does not block other completions from being recorded.
                    EndHistoryUpdate(data, doNotBlockThread);
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged and not rethrown, so the manager that invoked the callback
                // never sees them.
                TraceBase<TraceServerModuleInfo>.Error(e, "Unexpected error processing OnHistoryUpdateComplete.");
            }
            finally
            {
                if (TraceBase<TraceServerModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceServerModuleInfo>.ProgramFlow("<= ServerManager.OnHistoryUpdateComplete");
                }
            }
        }


        /// <summary>
        /// Callback function for custom history update event managers.
        /// This functions checks if additional endAsync calls are necessary.
        /// </summary>
        private void OnHistoryUpdateEventComplete(
            HistoryEventOperationHandle operationHandle,
            object callbackData,
            HistoryUpdateResult result,
            bool doNotBlockThread)
        {
            if (TraceBase<TraceServerModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceServerModuleInfo>.ProgramFlow("=> ServerManager.OnHistoryUpdateEventComplete");
            }

            try
            {
                // callbackData is the HistoryUpdateAsyncRequestData passed to
                // BeginHistoryUpdateEventTransaction in BeginHistoryUpdateEvent.
                var data = callbackData as HistoryUpdateAsyncRequestData;

                bool atLeastOneCompleteOperation = false;
                // Same lock as the start-failure path in BeginHistoryUpdateEvent, so results and
                // the completion count stay consistent when several managers finish at once.
                lock (data)
                {
                    data.Results[operationHandle.Index] = result;
                    atLeastOneCompleteOperation = data.OperationComplete() || atLeastOneCompleteOperation;
                }

                // finish the update knowing all operations are complete
                if (atLeastOneCompleteOperation)
                {
                    // The thread that gets true from OperationComplete builds the response,
                    // passing on the caller's doNotBlockThread choice.
                    EndHistoryUpdate(data, doNotBlockThread);
                }
            }
            catch (Exception e)
            {
                // Any exception ends here as a log entry; the calling manager continues
                // unaffected.
                TraceBase<TraceServerModuleInfo>.Error(e, "Unexpected error processing OnHistoryUpdateEventComplete.");
            }
            finally
            {
                if (TraceBase<TraceServerModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceServerModuleInfo>.ProgramFlow("<= ServerManager.OnHistoryUpdateEventComplete");
                }
            }
        }


        /// <summary>
        /// Builds and sends the HistoryUpdate response from the shared request data; it is reached
        /// once a completion call returns true, either from BeginHistoryUpdateEvent or from one of
        /// the callbacks.
        /// </summary>
        void EndHistoryUpdate(
                HistoryUpdateAsyncRequestData data,
                bool doNotBlockThread)
        {
            if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceServerModuleInfo>.InterfaceCall("=> ServerManager.EndHistoryUpdate");
            }

            try
            {
                if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceServerModuleInfo>.InterfaceCall(
                        "HistoryUpdateResults={0}",
                        new Variant(new List<StatusCode>(data.Results.Select(i => i.StatusCode))));
                }

                // check if the request was cancelled
                if (data.Context.OperationStatus == StatusCodes.BadRequestCancelledByClient)
                {
                    // For a request the client cancelled, no response is set and
                    // OnAsyncRequestComplete is not called.
                    return;
                }

                bool errorsOccurred = false;

                for (int i = 0; i < data.Results.Count; i++)
                {
                    if (data.Results[i] == null)
                    {
                        // Example: with three nodes where the manager never reported for the
                        // second, the results become [r0, BadTimeout, r2].
                        data.Results[i] = new HistoryUpdateResult { StatusCode = StatusCodes.BadTimeout };
                    }

                    // One status code carrying diagnostics is enough to build DiagnosticInfos for
                    // the whole list.
                    if (data.Results[i].StatusCode.Diagnostics != null)
                    {
                        errorsOccurred = true;
                    }
                }

                if (errorsOccurred)
                {
                    // The diagnostics are built from every status code in result order, so they
                    // line up position by position with Results.
                    data.DiagnosticInfos = CreateDiagnostics(data.Context, data.Results.Select(c => c.StatusCode));
                }

                var response = new HistoryUpdateResponse {
                    Results = data.Results,
                    DiagnosticInfos = data.DiagnosticInfos,
                };

                // The response is attached to the incoming request before completion, which sends
                // it.
                data.Incoming.Response = response;

                // complete request.
                OnAsyncRequestComplete(data.Context, data.Incoming, doNotBlockThread);
            }
            catch (Exception e)
            {
                // Any failure while building or sending the response is reported through
                // OnAsyncRequestError with the same doNotBlockThread value.
                OnAsyncRequestError(data.Context, data.Incoming, doNotBlockThread, e);
            }
            finally
            {
                if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceServerModuleInfo>.InterfaceCall("<= ServerManager.EndHistoryUpdate");
                }
            }
        }


        /// <summary>
        /// The service handler invoked by the create subscription request.
        /// </summary>
        private void CreateSubscription(RequestContext context)
        {
            IEndpointIncomingRequest incoming = context.Incoming;

            CreateSubscriptionRequest request = (CreateSubscriptionRequest)incoming.Request;

            if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceServerModuleInfo>.InterfaceCall("=> ServerManager.CreateSubscription");
                TraceBase<TraceServerModuleInfo>.InterfaceCall("RequestedPublishingInterval={0}", request.RequestedPublishingInterval);
                TraceBase<TraceServerModuleInfo>.InterfaceCall("RequestedLifetimeCount={0}", request.RequestedLifetimeCount);
                TraceBase<TraceServerModuleInfo>.InterfaceCall("RequestedMaxKeepAliveCount={0}", request.RequestedMaxKeepAliveCount);
                TraceBase<TraceServerModuleInfo>.InterfaceCall("PublishingEnabled={0}", request.PublishingEnabled);
            }

            // There is no catch here: an exception from SubscriptionManager leaves the method
            // after the exit trace, and no response is set.
            try
            {
                uint subscriptionId;
                double revisedPublishingInterval;
                uint revisedLifetimeCount;
                uint revisedMaxKeepAliveCount;

                // The new id and the revised publishing interval, lifetime and keep-alive counts
                // come back through out parameters and are returned to the client as they are.
                SubscriptionManager.CreateSubscription(
                    context,
                    request.RequestedPublishingInterval,
                    request.RequestedLifetimeCount,
                    request.RequestedMaxKeepAliveCount,
                    request.MaxNotificationsPerPublish,
                    request.PublishingEnabled,
                    request.Priority,
                    out subscriptionId,
                    out revisedPublishingInterval,
                    out revisedLifetimeCount,
                    out revisedMaxKeepAliveCount
                    );

                CreateSubscriptionResponse response = new CreateSubscriptionResponse
                {
                    SubscriptionId = subscriptionId,
                    RevisedPublishingInterval = revisedPublishingInterval,
                    RevisedLifetimeCount = revisedLifetimeCount,
                    RevisedMaxKeepAliveCount = revisedMaxKeepAliveCount,
                };

                incoming.Response = response;

                // complete request.
                OnAsyncRequestComplete(context, incoming, false);

            }
            finally
            {
                if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceServerModuleInfo>.InterfaceCall("<= ServerManager.CreateSubscription");
                }
            }
        }


        /// <summary>
        /// created is three-way: true counts a new subscription, false a removed one, and null
        /// leaves both counts alone and only updates PublishingIntervalCount. Example: created true
        /// raises the server's current and cumulated counts and the session's current count by one
        /// each.
        /// </summary>
        internal void UpdateSubscriptionDiagnostics(RequestContext context, bool? created, uint publishingIntervalCount)
        {
            lock (m_diagnostics)
            {
                if (created != null)
                {
                    if (created == true)
                    {
                        // The cumulated count only ever grows; removing a subscription lowers only
                        // the current count.
                        m_diagnostics.ServerDiagnosticsSummary.CurrentSubscriptionCount++;
                        m_diagnostics.ServerDiagnosticsSummary.CumulatedSubscriptionCount++;
                    }
                    else
                    {
                        m_diagnostics.ServerDiagnosticsSummary.CurrentSubscriptionCount--;
                    }
                }

                // The value is replaced on every call, whatever created is.
                m_diagnostics.ServerDiagnosticsSummary.PublishingIntervalCount = publishingIntervalCount;
            }

            // Session counters are skipped when the request has no session; their lock is taken
            // only after the server diagnostics lock has been released, so the two are never held
            // together.
            if (created != null && context.Session != null)
            {
                lock (context.Session.DiagnosticsLock)
                {
                    if (created == true)
                    {
                        context.Session.SessionDiagnostics.SessionDiagnostics.CurrentSubscriptionsCount++;
                    }
                    else
                    {
                        context.Session.SessionDiagnostics.SessionDiagnostics.CurrentSubscriptionsCount--;
                    }
                }
            }
        }

        /// <summary>
        /// The service handler invoked by the set publishing mode request.
        /// </summary>
        private void SetPublishingMode(RequestContext context)
        {
            IEndpointIncomingRequest incoming = context.Incoming;

            SetPublishingModeRequest request = (SetPublishingModeRequest)incoming.Request;

            if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceServerModuleInfo>.InterfaceCall("=> ServerManager.SetPublishingMode");
                TraceBase<TraceServerModuleInfo>.InterfaceCall("PublishingEnabled={0}", request.PublishingEnabled);
                TraceBase<TraceServerModuleInfo>.InterfaceCall("SubscriptionIds={0}", new Variant(request.SubscriptionIds));
            }

            DiagnosticInfoCollection diagnosticInfos = null;

            try
            {
                // A null or empty id list is rejected with BadNothingToDo; the exception passes
                // through the finally block to the caller.
                if (request.SubscriptionIds == null || request.SubscriptionIds.Count == 0)
                {
                    throw new StatusException(StatusCodes.BadNothingToDo);
                }

                // This initial collection is replaced by the out parameter of the call below.
                StatusCodeCollection results = new StatusCodeCollection();

                SubscriptionManager.SetPublishingMode(
                    context,
                    request.PublishingEnabled,
                    request.SubscriptionIds,
                    out results);

                // The per-subscription status codes are turned into diagnostic infos that go with
                // the results in the response.
                diagnosticInfos = UpdateDiagnostics(context, results);

                // return results.
                SetPublishingModeResponse response = new SetPublishingModeResponse
                {
                    Results = results,
                    DiagnosticInfos = diagnosticInfos,
                };

                incoming.Response = response;

                // complete request.
                OnAsyncRequestComplete(context, incoming, false);
            }
            finally
            {
                if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceServerModuleInfo>.InterfaceCall("<= ServerManager.SetPublishingMode");
                }
            }
        }

        /// <summary>
        /// The service handler invoked by the modify subscription request.
        /// </summary>
        private void ModifySubscription(RequestContext context)
        {
            IEndpointIncomingRequest incoming = context.Incoming;

            ModifySubscriptionRequest request = (ModifySubscriptionRequest)incoming.Request;

            if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceServerModuleInfo>.InterfaceCall("=> ServerManager.ModifySubscription");
                TraceBase<TraceServerModuleInfo>.InterfaceCall("SubscriptionId={0}", request.SubscriptionId);
                TraceBase<TraceServerModuleInfo>.InterfaceCall("RequestedPublishingInterval={0}", request.RequestedPublishingInterval);
                TraceBase<TraceServerModuleInfo>.InterfaceCall("RequestedLifetimeCount={0}", request.RequestedLifetimeCount);
                TraceBase<TraceServerModuleInfo>.InterfaceCall("RequestedMaxKeepAliveCount={0}", request.RequestedMaxKeepAliveCount);
            }

            try
            {
                double revisedPublishingInterval;
                uint revisedLifetimeCount;
                uint revisedMaxKeepAliveCount;

                // Only one subscription is changed; the response carries the revised values alone,
                // with no per-item results.
                SubscriptionManager.ModifySubscription(
                    context,
                    request.SubscriptionId,
                    request.RequestedPublishingInterval,
                    request.RequestedLifetimeCount,
                    request.RequestedMaxKeepAliveCount,
                    request.MaxNotificationsPerPublish,
                    request.Priority,
                    out revisedPublishingInterval,
                    out revisedLifetimeCount,
                    out revisedMaxKeepAliveCount
                );

                // return results.
                ModifySubscriptionResponse response = new ModifySubscriptionResponse
                {
                    RevisedPublishingInterval = revisedPublishingInterval,
                    RevisedLifetimeCount = revisedLifetimeCount,
                    RevisedMaxKeepAliveCount = revisedMaxKeepAliveCount,
                };

                incoming.Response = response;

                // complete request.
                OnAsyncRequestComplete(context, incoming, false);

            }
            finally
            {
                if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceServerModuleInfo>.InterfaceCall("<= ServerManager.ModifySubscription");
                }
            }
        }

        /// <summary>
        /// The service handler invoked by the delete subscription request.
        /// </summary>
        private void DeleteSubscription(RequestContext context)
        {
            IEndpointIncomingRequest incoming = context.Incoming;

            DeleteSubscriptionsRequest request = (DeleteSubscriptionsRequest)incoming.Request;

            if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceServerModuleInfo>.InterfaceCall("=> ServerManager.DeleteSubscriptions");
                TraceBase<TraceServerModuleInfo>.InterfaceCall("SubscriptionIds={0}", new Variant(request.SubscriptionIds));
            }

            // These checks run before the try block, so a rejected request throws without the exit
            // trace and without touching the diagnostics counters below.
            if (request.SubscriptionIds == null || request.SubscriptionIds.Count == 0)
            {
                throw new StatusException(StatusCodes.BadNothingToDo);
            }

            // check if the request was cancelled
            if (context.OperationStatus == StatusCodes.BadRequestCancelledByClient)
            {
                // A cancelled request deletes nothing and sets no response.
                return;
            }

            // Deletion runs before the try block, so an exception from DeleteSubscriptions
            // propagates directly and skips the counters and error reporting in the catch below.
            StatusCodeCollection results;

            // delete subscriptions.
            SubscriptionManager.DeleteSubscriptions(
                context,
                request.SubscriptionIds,
                out results);

            // The per-subscription status codes become diagnostic infos for the response.
            DiagnosticInfoCollection diagnosticInfos = UpdateDiagnostics(context, results);

            // return results.
            try
            {
                DeleteSubscriptionsResponse response = new DeleteSubscriptionsResponse
                {
                    Results = results,
                    DiagnosticInfos = diagnosticInfos,
                };

                incoming.Response = response;

                // complete request.
                OnAsyncRequestComplete(context, incoming, false);
            }
            catch (Exception e)
            {
                // A failure while building or completing the response raises the server's
                // rejected-session counter, and also the security counter when IsSecurityError
                // accepts the exception.
                lock (m_diagnostics)
                {
                    m_diagnostics.ServerDiagnosticsSummary.RejectedSessionCount++;

                    if (IsSecurityError(e))
                    {
                        m_diagnostics.ServerDiagnosticsSummary.SecurityRejectedSessionCount++;
                    }
                }

                if (context != null)
                {
                    OnAsyncRequestError(context, incoming, false, e);
                }
                // After the error has been reported, the exception is rethrown to the caller.
                throw;
            }
            finally
            {
                if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceServerModuleInfo>.InterfaceCall("<= ServerManager.DeleteSubscription");
                }
            }
        }

        /// <summary>
        /// The service handler invoked by the transfer subscriptions request.
        /// </summary>
        private void TransferSubscriptions(RequestContext context)
        {
            IEndpointIncomingRequest incoming = context.Incoming;

            TransferSubscriptionsRequest request = (TransferSubscriptionsRequest)incoming.Request;

            if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceServerModuleInfo>.InterfaceCall("=> ServerManager.TransferSubscriptions");
                TraceBase<TraceServerModuleInfo>.InterfaceCall("SubscriptionIds={0}", new Variant(request.SubscriptionIds));
            }

            DiagnosticInfoCollection diagnosticInfos = null;

            try
            {
                // A null or empty id list is rejected with BadNothingToDo before
                // SubscriptionManager is called.
                if (request.SubscriptionIds == null || request.SubscriptionIds.Count == 0)
                {
                    throw new StatusException(StatusCodes.BadNothingToDo);
                }

                // Each transfer result pairs with a requested subscription id; SendInitialValues
                // is passed through unchanged.
                TransferResultCollection results;

                // transfer subscriptions.
                SubscriptionManager.TransferSubscriptions(
                    context,
                    request.SubscriptionIds,
                    request.SendInitialValues,
                    out results);

                bool errorsOccurred = false;
                // The scan stops at the first result whose status carries diagnostics, since one
                // is enough to build the list.
                for (int ii = 0; ii < results.Count; ii++)
                {
                    if (results[ii].StatusCode.Diagnostics != null)
                    {
                        errorsOccurred = true;
                        break;
                    }
                }

                if (errorsOccurred)
                {
                    // Diagnostic infos are created for all results, not only the faulty ones, so
                    // they align with Results by position.
                    diagnosticInfos = CreateDiagnostics(context, results.Select(c => c.StatusCode));
                }

                // return results.
                TransferSubscriptionsResponse response = new TransferSubscriptionsResponse
                {
                    DiagnosticInfos = diagnosticInfos,
                    Results = results
                };

                incoming.Response =  response;

                // complete request.
                OnAsyncRequestComplete(context, incoming, false);
            }
            finally
            {
                if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceServerModuleInfo>.InterfaceCall("<= ServerManager.TransferSubscriptions");
                }
            }
        }

        /// <summary>
        /// The service handler invoked by the republish request.
        /// </summary>
        private void Republish(RequestContext context)
        {
            IEndpointIncomingRequest incoming = context.Incoming;

            RepublishRequest request = (RepublishRequest)incoming.Request;

            if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceServerModuleInfo>.InterfaceCall("=> ServerManager.Republish");
                TraceBase<TraceServerModuleInfo>.InterfaceCall("SubscriptionId={0}", request.SubscriptionId);
                TraceBase<TraceServerModuleInfo>.InterfaceCall("RetransmitSequenceNumber={0}", request.RetransmitSequenceNumber);
            }

            try
            {
                // SubscriptionManager looks up the notification message for the given subscription
                // and sequence number; any failure propagates to the caller after the exit trace.
                NotificationMessage notificationMessage = SubscriptionManager.Republish(
                    context,
                    request.SubscriptionId,
                    request.RetransmitSequenceNumber
                );

                // return results.
                RepublishResponse response = new RepublishResponse
                {
                    NotificationMessage = notificationMessage
                };

                incoming.Response = response;

                // complete request.
                OnAsyncRequestComplete(context, incoming, false);

            }
            finally
            {
                if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceServerModuleInfo>.InterfaceCall("<= ServerManager.Republish");
                }
            }
        }
        #endregion
    }
    #endregion
}
