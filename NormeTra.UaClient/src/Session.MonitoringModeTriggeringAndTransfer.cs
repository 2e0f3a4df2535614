/*
 * Implements the client session's batched and single-shot service calls for deleting monitored
 * items, setting monitoring mode, setting triggering links, republishing, and transferring
 * subscriptions. Each operation follows the same Begin/On…Complete/End pattern. A public or
 * internal Begin method checks the session and builds an async-result object that carries all
 * per-operation state. That object is passed as AsyncState to the lower-level session call, and
 * the completion handler reads it back, folds in the server's status codes, and either sends the
 * next batch or completes or faults the object. The End method blocks on WaitForComplete and reads
 * the gathered results from that same object.
 */
using System;
using System.Collections.Generic;
using NormeTra.UaBase;
namespace NormeTra.UaClient
{
    /// <summary>
    /// Async Methods for Session
    /// </summary>
    public partial class Session : IDisposable, IMapperContext
    {
        #region Internal Methods

        #region Delete Monitored Items

        /// <summary>
        /// Begins the delete monitored items.
        /// </summary>
        private void BeginDeleteMonitoredItems(DeleteMonitoredItemsAsyncResult ar)
        {
            // Trace text is built only when program-flow tracing is on, so the format arguments
            // are not evaluated otherwise; every method here uses the same guard pattern.
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.BeginDeleteMonitoredItems(SessionId={0})", m_sessionId);
            }

            try
            {
                // CurrentDeleteRequests is reused across passes, so it must be emptied before
                // refilling or the previous batch's handles would be sent again.
                ar.CurrentDeleteRequests.Clear();

                // determine which requests will be processed in the current pass.
                for (int i = ar.CurrentIndex; i < ar.DeleteRequests.Count; i++)
                {
                    // A MaxOperationsPerRequest of 0 means no limit, so the whole remainder goes
                    // in one batch. Otherwise the batch stops at the limit; for example, 250
                    // handles with a limit of 100 are sent as [0-99], [100-199] and [200-249] over
                    // three passes.
                    if (ar.RequestSettings.MaxOperationsPerRequest != 0 &&
                        ar.CurrentDeleteRequests.Count >= ar.RequestSettings.MaxOperationsPerRequest)
                    {
                        break;
                    }

                    ar.CurrentDeleteRequests.Add(ar.DeleteRequests[i]);
                    // CurrentIndex survives between passes on the async result, so the next call
                    // resumes exactly where this batch stopped.
                    ar.CurrentIndex++;
                }

                // send the request to the server.
                RequestHeader requestHeader = GetRequestHeader(ar.RequestSettings);

                // The range is derived from CurrentIndex after the loop; with a batch of 100
                // ending at CurrentIndex 200, it logs 100 items [100 - 199].
                if (TraceBase<TraceClientModuleInfo>.IncludeData)
                {
                    TraceBase<TraceClientModuleInfo>.Data("-- Delete {0} monitored items [{1} - {2}]",
                        ar.CurrentDeleteRequests.Count,
                        ar.CurrentIndex - ar.CurrentDeleteRequests.Count,
                        ar.CurrentIndex - 1);
                }

                // The async result is passed as the state object so OnDeleteMonitoredItemsComplete
                // can recover it and continue. An exception here propagates to whoever called this
                // method: the public Begin caller on the first pass, or the completion handler's
                // catch on later passes.
                ar.Session.BeginDeleteMonitoredItems(
                    requestHeader,
                    ar.Subscription.SubscriptionId,
                    ar.CurrentDeleteRequests,
                    OnDeleteMonitoredItemsComplete,
                    ar);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.BeginDeleteMonitoredItems");
                }
            }
        }

        /// <summary>
        /// Handles the result of an async delete.
        /// </summary>
        private void OnDeleteMonitoredItemsComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.OnDeleteMonitoredItemsComplete(SessionId={0})", m_sessionId);
            }

            // The cast happens outside the try because the catch block needs ar to report a fault.
            DeleteMonitoredItemsAsyncResult ar = (DeleteMonitoredItemsAsyncResult)result.AsyncState;

            try
            {
                StatusCodeCollection results;
                DiagnosticInfoCollection diagnosticInfos;

                // EndDeleteMonitoredItems is called on the session captured in ar, not on the
                // current m_session, because that is the object the request was issued on.
                ResponseHeader responseHeader = ar.Session.EndDeleteMonitoredItems(
                    result,
                    out results,
                    out diagnosticInfos);

                // If m_session was replaced while this call was outstanding, the response belongs
                // to the old channel, so the whole operation is abandoned rather than continued on
                // the new one.
                if (ar.Session != m_session)
                {
                    ar.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // process the results.
                for (int ii = 0; ii < results.Count; ii++)
                {
                    // prepend diagnostic info.
                    if (results[ii] != StatusCodes.Good)
                    {
                        // Only non-Good codes are rebuilt to carry the diagnostic info and string
                        // table entry at index ii. That index is the position within this batch's
                        // response, which matches the diagnosticInfos array returned with it.
                        results[ii] = new StatusCode(results[ii], ii, diagnosticInfos, responseHeader.StringTable);
                    }

                    // Results accumulate across all batches in request order, so result n
                    // corresponds to DeleteRequests[n].
                    ar.Results.Add(results[ii]);
                }

                // check if finished.
                if (ar.Results.Count >= ar.DeleteRequests.Count)
                {
                    // Completion is judged by the total result count reaching the number of
                    // handles requested, not by CurrentIndex.
                    ar.OperationCompleted();
                    return;
                }

                // begin next batch.
                BeginDeleteMonitoredItems(ar);
            }
            catch (Exception e)
            {
                // Any exception, from the End call or from sending the next batch, ends the
                // operation as a fault instead of escaping the callback.
                ar.Fault(e);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnDeleteMonitoredItemsComplete");
                }
            }
        }

        #endregion

        #region SetMonitoringMode Methods

        /// <summary>
        /// Set the monitoring mode of the subscription.
        /// </summary>
        internal IAsyncResult BeginSetMonitoringMode(
            Subscription subscription,
            MonitoringMode monitoringMode,
            IList<MonitoredItem> monitoredItems,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            // Interface-call tracing wraps the entry and exit of the methods callers use directly,
            // while program-flow tracing is used for the internal steps.
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.BeginSetMonitoringMode(SessionId={0})", m_sessionId);
            }

            try
            {
                // check the session state.
                CheckSessionState(State.Connected);

                // This header is built only to obtain TimeoutHint for the async result. Each batch
                // later builds its own header from ar.RequestSettings.
                RequestHeader header = GetRequestHeader(settings);

                // A null settings argument is replaced with DefaultRequestSettings, so later
                // batches can always read MaxOperationsPerRequest without a null check.
                SetMonitoringModeAsyncResult ar = new SetMonitoringModeAsyncResult(
                    callback,
                    userData,
                    (int)header.TimeoutHint)
                {
                    Session = m_session,
                    RequestSettings = settings == null ? DefaultRequestSettings : settings,
                    Subscription = subscription,
                    MonitoredItems = monitoredItems,
                    MonitoringMode = monitoringMode,
                    ModifyRequests = new List<uint>(),
                    CurrentModifyRequests = new UInt32Collection(),
                    Results = new List<StatusCode>()
                };

                // Server handles are collected in the same order as monitoredItems;
                // EndSetMonitoringMode depends on this order to map result n back to item n.
                foreach (MonitoredItem monitoredItem in monitoredItems)
                {
                    ar.ModifyRequests.Add(monitoredItem.ServerHandle);
                }

                // send the requests.
                BeginSetMonitoringMode(ar);

                // The first batch has already been sent, or has thrown, by the time the caller
                // receives ar. Exceptions from CheckSessionState or the first send reach the
                // caller directly, because the try has no catch.
                return ar;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.BeginSetMonitoringMode");
                }
            }
        }

        /// <summary>
        /// Handles the result of an async set monitoring mode.
        /// </summary>
        internal List<StatusCode> EndSetMonitoringMode(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.EndSetMonitoringMode(SessionId={0})", m_sessionId);
            }

            try
            {
                // Blocks until OperationCompleted or Fault has been called on the async result.
                AsyncResultBase.WaitForComplete(result);

                SetMonitoringModeAsyncResult ar = (SetMonitoringModeAsyncResult)result;

                List<StatusCode> results = new List<StatusCode>();

                for (int ii = 0; ii < ar.Results.Count; ii++)
                {
                    // Results and MonitoredItems share indices because ModifyRequests was built by
                    // walking monitoredItems in order.
                    MonitoredItem monitoredItem = ar.MonitoredItems[ii];

                    // An item's CurrentMonitoringMode changes only when the server reported
                    // success for it. Failed items keep their previous mode while their status
                    // code is still returned.
                    if (StatusCode.IsGood(ar.Results[ii]))
                    {
                        monitoredItem.CurrentMonitoringMode = ar.MonitoringMode;
                    }

                    results.Add(ar.Results[ii]);
                }

                // A new list is returned, so the caller does not hold a reference to the async
                // result's internal Results list.
                return results;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.EndSetMonitoringMode");
                }
            }
        }

        /// <summary>
        /// Begins the SetMonitoringMode.
        /// </summary>
        private void BeginSetMonitoringMode(SetMonitoringModeAsyncResult ar)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.BeginSetMonitoringMode(SessionId={0})", m_sessionId);
            }

            try
            {
                // As in the delete path, the per-batch collection is reused and must be cleared so
                // earlier handles are not resent.
                ar.CurrentModifyRequests.Clear();

                // determine which requests will be processed in the current pass.
                for (int i = ar.CurrentIndex; i < ar.ModifyRequests.Count; i++)
                {
                    // The same batching rule applies here: 0 means unlimited, and otherwise at
                    // most MaxOperationsPerRequest handles go out per pass, starting at
                    // CurrentIndex.
                    if (ar.RequestSettings.MaxOperationsPerRequest != 0 &&
                        ar.CurrentModifyRequests.Count >= ar.RequestSettings.MaxOperationsPerRequest)
                    {
                        break;
                    }

                    ar.CurrentModifyRequests.Add(ar.ModifyRequests[i]);
                    ar.CurrentIndex++;
                }

                // send the request to the server.
                RequestHeader requestHeader = GetRequestHeader(ar.RequestSettings);

                if (TraceBase<TraceClientModuleInfo>.IncludeData)
                {
                    TraceBase<TraceClientModuleInfo>.Data("-- Set MonitoringMode of {0} monitored items [{1} - {2}]",
                        ar.CurrentModifyRequests.Count,
                        ar.CurrentIndex - ar.CurrentModifyRequests.Count,
                        ar.CurrentIndex - 1);
                }

                // Every batch carries the same MonitoringMode and subscription id; only the handle
                // list differs between passes.
                ar.Session.BeginSetMonitoringMode(
                    requestHeader,
                    ar.Subscription.SubscriptionId,
                    ar.MonitoringMode,
                    ar.CurrentModifyRequests,
                    OnSetMonitoringModeComplete,
                    ar);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.BeginSetMonitoringMode");
                }
            }
        }

        /// <summary>
        /// Handles the result of an async set monitoring mode.
        /// </summary>
        private void OnSetMonitoringModeComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.OnSetMonitoringModeComplete(SessionId={0})", m_sessionId);
            }

            // The cast is kept outside the try so the fault path in the catch can use ar.
            SetMonitoringModeAsyncResult ar = (SetMonitoringModeAsyncResult)result.AsyncState;

            try
            {
                StatusCodeCollection results;
                DiagnosticInfoCollection diagnosticInfos;
                // The response is read from the session the request was sent on, which was
                // captured when the operation began.
                ResponseHeader responseHeader = ar.Session.EndSetMonitoringMode(result, out results, out diagnosticInfos);

                // A replaced m_session means the result is stale, so the operation ends with
                // BadOperationAbandoned and no further batches are sent.
                if (ar.Session != m_session)
                {
                    ar.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // process the results.
                for (int ii = 0; ii < results.Count; ii++)
                {
                    // prepend diagnostic info.
                    if (results[ii] != StatusCodes.Good)
                    {
                        // The batch-local index ii selects the matching diagnostic entry from this
                        // response.
                        results[ii] = new StatusCode(results[ii], ii, diagnosticInfos, responseHeader.StringTable);
                    }

                    ar.Results.Add(results[ii]);
                }

                // check if finished.
                if (ar.Results.Count >= ar.ModifyRequests.Count)
                {
                    // When the accumulated results cover all ModifyRequests, the waiter in
                    // EndSetMonitoringMode is released; otherwise the next batch is sent.
                    ar.OperationCompleted();
                    return;
                }

                // begin next batch.
                BeginSetMonitoringMode(ar);
            }
            catch (Exception e)
            {
                // Failures while sending a later batch surface here and fault the operation for
                // the waiter.
                ar.Fault(e);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnSetMonitoringModeComplete");
                }
            }
        }

        #endregion

        #region Set Triggering

        /// <summary>
        /// Begins setting the triggering links of a monitored item.
        /// </summary>
        internal IAsyncResult BeginSetTriggering(
            Subscription subscription,
            MonitoredItem triggeringItem,
            IList<MonitoredItem> linksToAdd,
            IList<MonitoredItem> linksToRemove,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.BeginSetTriggering(SessionId={0})", m_sessionId);
            }

            try
            {
                // check the session state.
                CheckSessionState(State.Connected);

                // Unlike the monitoring-mode path, this header is also sent with the request,
                // because set-triggering is issued as a single call with no batching.
                RequestHeader header = GetRequestHeader(settings);

                SetTriggeringAsyncResult ar = new SetTriggeringAsyncResult(
                    callback,
                    userData,
                    (int)header.TimeoutHint)
                {
                    Session = m_session,
                    RequestSettings = settings == null ? DefaultRequestSettings : settings,
                    Subscription = subscription,
                    AddRequests = new UInt32Collection(),
                    RemoveRequests = new UInt32Collection()
                };

                // Both result lists are created up front so EndSetTriggering returns non-null
                // lists even when no links were requested.
                ar.Result = new SetTriggeringResult();
                ar.Result.AddResults = new List<StatusCode>();
                ar.Result.RemoveResults = new List<StatusCode>();

                // A null linksToAdd or linksToRemove is treated as an empty list rather than an
                // error.
                if (linksToAdd != null)
                {
                    foreach (var item in linksToAdd)
                    {
                        ar.AddRequests.Add(item.ServerHandle);
                    }
                }

                if (linksToRemove != null)
                {
                    foreach (var item in linksToRemove)
                    {
                        ar.RemoveRequests.Add(item.ServerHandle);
                    }
                }

                // The triggering item and all link handles go out in one request, regardless of
                // MaxOperationsPerRequest.
                ar.Session.BeginSetTriggering(
                    header,
                    ar.Subscription.SubscriptionId,
                    triggeringItem.ServerHandle,
                    ar.AddRequests,
                    ar.RemoveRequests,
                    OnSetTriggeringComplete,
                    ar);

                // Exceptions from CheckSessionState, GetRequestHeader or the send propagate to the
                // caller, because the try has only a finally.
                return ar;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.BeginSetTriggering");
                }
            }
        }

        /// <summary>
        /// Waits for the async call to complete, gathers the results, localizes any errors and cleans up.
        /// </summary>
        internal SetTriggeringResult EndSetTriggering(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.EndSetTriggering(SessionId={0})", m_sessionId);
            }

            try
            {
                AsyncResultBase.WaitForComplete(result);
                // The same object that was handed out by BeginSetTriggering is cast back here, so
                // the argument must come from that method.
                SetTriggeringAsyncResult task = (SetTriggeringAsyncResult)result;

                // The SetTriggeringResult is returned as is, so the caller receives the lists the
                // completion handler filled in.
                return task.Result;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.EndSetTriggering");
                }
            }
        }

        /// <summary>
        /// Handles the result of an async call to the Session.SetTriggering service.
        /// </summary>
        private void OnSetTriggeringComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.OnSetTriggeringComplete(SessionId={0})", m_sessionId);
            }

            // The state object is recovered before the try so that a failure in the End call can
            // still fault it.
            SetTriggeringAsyncResult ar = (SetTriggeringAsyncResult)result.AsyncState;

            try
            {
                StatusCodeCollection addResults;
                DiagnosticInfoCollection addDiagnosticInfos;
                StatusCodeCollection removeResults;
                DiagnosticInfoCollection removeDiagnosticInfos;
                // The add and remove outcomes arrive in separate collections, each with its own
                // diagnostic info array.
                ResponseHeader responseHeader = ar.Session.EndSetTriggering(result,
                    out addResults,
                    out addDiagnosticInfos,
                    out removeResults,
                    out removeDiagnosticInfos);

                // ensure request was not cancelled.
                if (ar.Session != m_session)
                {
                    // The response is discarded if m_session changed after the request was sent.
                    ar.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // process the add results.
                for (int ii = 0; ii < addResults.Count; ii++)
                {
                    // prepend diagnostic info.
                    if (addResults[ii] != StatusCodes.Good)
                    {
                        // Index ii refers to the add arrays only, so each diagnostic entry is
                        // taken from addDiagnosticInfos.
                        addResults[ii] = new StatusCode(addResults[ii], ii, addDiagnosticInfos, responseHeader.StringTable);
                    }

                    // AddResults[n] corresponds to the n-th item of linksToAdd as passed to
                    // BeginSetTriggering.
                    ar.Result.AddResults.Add(addResults[ii]);
                }

                // process the remove results.
                for (int ii = 0; ii < removeResults.Count; ii++)
                {
                    // prepend diagnostic info.
                    if (removeResults[ii] != StatusCodes.Good)
                    {
                        // Remove results use their own index space and removeDiagnosticInfos,
                        // independent of the add loop.
                        removeResults[ii] = new StatusCode(removeResults[ii], ii, removeDiagnosticInfos, responseHeader.StringTable);
                    }

                    ar.Result.RemoveResults.Add(removeResults[ii]);
                }

                // Completion is signalled only after both lists are filled, so EndSetTriggering
                // never sees a partial result.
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
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnSetTriggeringComplete");
                }
            }
        }

        #endregion

        #region Republish

        /// <summary>
        /// Begins requesting the republishing of a notification message.
        /// </summary>
        internal IAsyncResult BeginRepublish(
            Subscription subscription,
            uint retransmitSequenceNumber,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.BeginRepublish(SessionId={0})", m_sessionId);
            }

            try
            {
                // check the session state.
                CheckSessionState(State.Connected);

                // TimeoutHint from this header bounds the async result, and the same header is
                // sent with the republish request.
                RequestHeader header = GetRequestHeader(settings);

                RepublishAsyncResult ar = new RepublishAsyncResult(
                    callback,
                    userData,
                    (int)header.TimeoutHint)
                {
                    Session = m_session,
                    RequestSettings = settings == null ? DefaultRequestSettings : settings,
                    Subscription = subscription
                };

                // One sequence number is requested per call; there is no batching for republish.
                ar.Session.BeginRepublish(
                    header,
                    ar.Subscription.SubscriptionId,
                    retransmitSequenceNumber,
                    OnRepublishComplete,
                    ar);

                // The caller gets ar before the server responds and must pass it to EndRepublish.
                return ar;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.BeginRepublish");
                }
            }
        }

        /// <summary>
        /// Waits for the async call to complete, gathers the results, localizes any errors and cleans up.
        /// </summary>
        internal void EndRepublish(IAsyncResult result, out NotificationMessage notificationMessage)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.EndRepublish(SessionId={0})", m_sessionId);
            }

            try
            {
                // Waits for the completion handler to finish; that handler sets
                // NotificationMessage only on the success path.
                AsyncResultBase.WaitForComplete(result);

                RepublishAsyncResult ar = (RepublishAsyncResult)result;

                // The out parameter is assigned only after the wait returns; if the wait throws,
                // the out value is never set.
                notificationMessage = ar.NotificationMessage;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.EndRepublish");
                }
            }
        }

        /// <summary>
        ///  Handles the result of an async call to the Session.Republish service.
        /// </summary>
        private void OnRepublishComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.OnRepublishComplete(SessionId={0})", m_sessionId);
            }

            // The state object is cast outside the try so the catch can fault it.
            RepublishAsyncResult ar = (RepublishAsyncResult)result.AsyncState;

            try
            {
                NotificationMessage notificationMessage;

                // Reads the response from the session captured when the request was sent.
                ar.Session.EndRepublish(
                    result,
                    out notificationMessage);

                // ensure request was not cancelled.
                if (ar.Session != m_session)
                {
                    // If m_session was swapped while waiting, the message is discarded and the
                    // operation faults.
                    ar.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // The message is stored before OperationCompleted so a waiter released by that
                // call can read it.
                ar.NotificationMessage = notificationMessage;
                ar.OperationCompleted();
            }
            catch (Exception e)
            {
                // Errors from the End call end the operation as a fault rather than escaping into
                // the transport callback.
                ar.Fault(e);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnRepublishComplete");
                }
            }
        }

        #endregion

        #region Transfer Methods

        /// <summary>
        /// Transfers the subscriptions from the session.
        /// </summary>
        public List<TransferFromSessionResult> TransferFromSession(
            Session sourceSession,
            bool sendInitialValues,
            RequestSettings settings)
        {
            // Passing null for the callback and user data makes this a blocking wrapper: the work
            // starts here and the End call waits for it.
            IAsyncResult ar = BeginTransferFromSession(
                sourceSession,
                sendInitialValues,
                settings,
                null,
                null);

            // Returns one entry per subscription taken from sourceSession, in the order they were
            // collected.
            return EndTransferFromSession(ar);
        }

        #region Async Methods

        /// <summary>
        /// Begins an async operation that transfers the subscriptions from the session.
        /// </summary>
        public IAsyncResult BeginTransferFromSession(
            Session sourceSession,
            bool sendInitialValues,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.BeginTransferFromSession(SessionId={0})", m_sessionId);
            }

            try
            {
                // The null check comes before the state checks, so a null source reports
                // ArgumentNullException even when this session is not connected.
                if (sourceSession == null)
                {
                    throw new ArgumentNullException("sourceSession");
                }

                // check the new session state.
                CheckSessionState(State.Connected);

                // ensure source session is disconnected.
                if (sourceSession.ConnectionStatus != ServerConnectionStatus.Disconnected)
                {
                    // Subscriptions are taken only from a source whose ConnectionStatus is
                    // Disconnected; any other status stops the transfer before any subscription is
                    // touched.
                    throw new InvalidOperationException("Cannot transfer subscriptions from sessions that have not been disconnected.");
                }

                // build list of subscriptions and change their session.
                UInt32Collection subscriptionIds = new UInt32Collection();
                // The results list and subscriptionIds are filled in lockstep, so results[n]
                // describes subscriptionIds[n]; the completion handler relies on this when it
                // matches server results by index.
                List<TransferFromSessionResult> results = new List<TransferFromSessionResult>();

                // The source session's lock is held while its subscription map is copied and
                // emptied, so other code using that lock cannot see a half-moved map.
                lock (sourceSession.m_lock)
                {
                    // The values are copied into a list first, because removing entries from
                    // m_subscriptions while enumerating it directly would invalidate the
                    // enumeration.
                    List<Subscription> subscriptions = new List<Subscription>(sourceSession.m_subscriptions.Values);

                    foreach (Subscription subscription in subscriptions)
                    {
                        subscriptionIds.Add(subscription.SubscriptionId);

                        // Each subscription is re-pointed to this session and removed from the
                        // source before the server is asked to transfer it. It is added to this
                        // session's map later, in the completion handler, and only if its transfer
                        // succeeded.
                        TransferFromSessionResult result = new TransferFromSessionResult();
                        result.Subscription = subscription;
                        results.Add(result);

                        // change the session.
                        subscription.ChangeSession(this);

                        // remove from source session.
                        sourceSession.m_subscriptions.Remove(subscription.SubscriptionId);
                    }
                }

                // build request.
                RequestHeader requestHeader = GetRequestHeader(settings);

                // start operation.
                TransferFromSessionAsyncResult ar = new TransferFromSessionAsyncResult(
                    callback,
                    userData,
                    (int)requestHeader.TimeoutHint)
                {
                    Session = m_session,
                    SourceSession = sourceSession,
                    RequestSettings = settings == null ? DefaultRequestSettings : settings,
                    Results = results
                };

                // check for empty requests.
                if (results.Count == 0)
                {
                    // With no subscriptions to move, the operation completes at once without
                    // contacting the server, and EndTransferFromSession returns an empty list.
                    ar.OperationCompleted();
                    return ar;
                }

                // send the request.
                ar.Session.BeginTransferSubscriptions(
                    requestHeader,
                    subscriptionIds,
                    sendInitialValues,
                    OnTransferFromSessionComplete,
                    ar);

                // One TransferSubscriptions request carries every collected id; there is no
                // batching by MaxOperationsPerRequest here.
                return ar;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.BeginTransferFromSession");
                }
            }
        }

        /// <summary>
        /// Finishes an async operation that transfers the subscriptions from the session.
        /// </summary>
        public List<TransferFromSessionResult> EndTransferFromSession(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.BeginTransferFromSession(SessionId={0})", m_sessionId);
            }

            try
            {
                // Waits until the completion handler or the empty-list shortcut has completed the
                // operation.
                AsyncResultBase.WaitForComplete(result);

                TransferFromSessionAsyncResult ar = (TransferFromSessionAsyncResult)result;

                // Returns the same list that was built in BeginTransferFromSession; the completion
                // handler fills in its status codes and sequence numbers in place.
                return ar.Results;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.BeginTransferFromSession");
                }
            }
        }

        /// <summary>
        /// Handles the result of an async call to the TransferSubscriptions service.
        /// </summary>
        private void OnTransferFromSessionComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.OnTransferFromSessionComplete(SessionId={0})", m_sessionId);
            }

            // The state is recovered before the try so that a failure in the End call can fault
            // it.
            TransferFromSessionAsyncResult ar = (TransferFromSessionAsyncResult)result.AsyncState;
            // Both outputs start as null because the End call may throw before it assigns them.
            TransferResultCollection transferResults = null;
            DiagnosticInfoCollection diagnosticInfos = null;
            
            try
            {
                // Reads the response from the session captured when the request was sent.
                ar.Session.EndTransferSubscriptions(
                    result,
                    out transferResults,
                    out diagnosticInfos);

                // ensure request was not cancelled.
                if (ar.Session != m_session)
                {
                    // A replaced m_session causes the response to be discarded with
                    // BadOperationAbandoned, and no subscriptions are added to this session's map.
                    ar.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // verify the response.
                ClientBase.ValidateResponse(transferResults, ar.Results);
                // The response and diagnostic infos are checked against ar.Results, which has one
                // entry per requested id. An exception from either check is caught below and
                // faults the operation.
                ClientBase.ValidateDiagnosticInfos(diagnosticInfos, ar.Results);

                // move successfully transfered subscription to this session.
                lock (m_lock)
                {
                    // This session's lock guards its own subscription map while successful
                    // transfers are inserted.
                    for (int ii = 0; ii < transferResults.Count; ii++)
                    {
                        TransferFromSessionResult result2 = ar.Results[ii];

                        // StatusCode and AvailableSequenceNumbers are copied for every entry, so
                        // the caller can see both successes and failures.
                        result2.StatusCode = transferResults[ii].StatusCode;
                        result2.AvailableSequenceNumbers = transferResults[ii].AvailableSequenceNumbers;

                        if (StatusCode.IsGood(result2.StatusCode))
                        {
                            // Only subscriptions the server accepted are registered under their
                            // SubscriptionId in this session's map.
                            m_subscriptions[result2.Subscription.SubscriptionId] = result2.Subscription;
                            // StartPublishing runs once for each successful transfer.
                            StartPublishing();
                        }
                    }
                }

                // report that the operation is complete.
                ar.OperationCompleted();
            }
            catch (Exception e)
            {
                // Any exception, including from the validation steps, ends the operation as a
                // fault for the waiter in EndTransferFromSession.
                ar.Fault(e);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnTransferFromSessionComplete");
                }
            }
        }
        #endregion

        #endregion

        /// <summary>
        /// Transfers the subscriptions from the session.
        /// </summary>
        public List<UaBase.TransferResult> InternalTransferSubscriptions(
            IList<uint> subscriptionsToTransfer,
            bool sendInitialValues,
            RequestSettings settings)
        {
            // A blocking wrapper: the null callback and user data mean the result is collected
            // only by the End call below.
            IAsyncResult ar = BeginInternalTransferSubscriptions(
                subscriptionsToTransfer,
                sendInitialValues,
                settings,
                null,
                null);

            // Blocks until the operation started above completes, then returns its
            // per-subscription transfer results.
            return EndInternalTransferSubscriptions(ar);
        }

        /// <summary>
        /// Begins the transfer subscriptions.
        /// </summary>
        public IAsyncResult BeginInternalTransferSubscriptions(
            IList<UInt32> subscriptionsToTransfer,
            bool sendInitialValues,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                // The count is computed with a null guard because the trace runs before the
                // argument check below.
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.BeginInternalTransferSubscriptions(Count={0}, SessionId={1})", (subscriptionsToTransfer != null) ? subscriptionsToTransfer.Count : 0, m_sessionId);
            }

            // The session state is checked before the argument, so a disconnected session reports
            // a state error even when the list is null.
            try
            {
                // check the session state.
                CheckSessionState(State.Connected);

                if (subscriptionsToTransfer == null)
                {
                    // A null list is rejected; an empty list is passed on to the overload below.
                    throw new ArgumentNullException(nameof(subscriptionsToTransfer));
                }

                // build request.
                RequestHeader requestHeader = GetRequestHeader(settings);

                // start operation.
                TransferSubscriptionsAsyncResult ar = new TransferSubscriptionsAsyncResult(
                    callback,
                    userData,
                    (int)requestHeader.TimeoutHint)
                {
                    Session = m_session,
                    SendInitialValues = sendInitialValues,
                    RequestSettings = settings == null ? DefaultRequestSettings : settings,
                    SubscriptionsToTransfer = subscriptionsToTransfer,
                    Results = new List<UaBase.TransferResult>(subscriptionsToTransfer.Count),
                    CurrentSubscriptionsToTransfer = new UInt32Collection()
                };

                // send requests.
                BeginInternalTransferSubscriptions(ar);

                // The overload that takes the async result has already been invoked, and any
                // exception it threw has reached the caller, by the time ar is returned.
                return ar;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.BeginInternalTransferSubscriptions");
                }
            }
        }



        #endregion
    }
}
