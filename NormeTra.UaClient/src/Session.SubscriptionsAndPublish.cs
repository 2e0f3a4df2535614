/*
 * Wraps the lower-level session's modify, delete, set-publishing-mode and publish calls in this
 * client's own Begin/End pattern, and keeps the client's pool of outstanding publish requests
 * filled. Each Begin method requires the Connected state, builds a request header, records the
 * current m_session and settings in an async result, and sends the request with an On...Complete
 * callback. That callback ends the lower call, abandons the result if m_session has since changed,
 * stores the outcome and completes it. The End method waits for it, checks it and copies the
 * outcome onto the Subscription. Publish responses go onto m_publishQueue for a thread-pool
 * worker, and m_subscriptions, m_publishRequests, m_publishQueue and the publish counters are
 * shared under m_lock.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;

using NormeTra.UaBase;
using NormeTra.UaClient;

#endregion

namespace NormeTra.UaClient
{
    public partial class Session : IDisposable, IMapperContext
    {
        #region Internal Methods

        /// <summary>
        /// Begins to modify a subscription.
        /// </summary>
        /// <param name="subscription">The subscription.</param>
        /// <param name="settings">The request settings.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="userData">The user data.</param>
        /// <returns>The result.</returns>
        internal IAsyncResult BeginModifySubscription(Subscription subscription, RequestSettings settings, AsyncCallback callback, object userData)
        {
            if (TraceClientModuleInfo.IncludeInterfaceCall) TraceClientModuleInfo.InterfaceCall("=> Session.BeginModifySubscription(SessionId={0})", m_sessionId);

            // The try/finally writes the exit trace even when the state check or the send throws.
            try
            {
                // Runs before any header or async result is built, so a session that is not
                // Connected sends nothing.
                CheckSessionState(State.Connected);

                // a new async operation.
                RequestHeader requestHeader = GetRequestHeader(settings);

                // The local timeout comes from the same TimeoutHint the server receives, so both
                // sides use one timeout value.
                ModifySubscriptionAsyncResult asyncResult = new ModifySubscriptionAsyncResult(callback, userData, (int)requestHeader.TimeoutHint);

                // Records which underlying session carried the request.
                // OnModifySubscriptionComplete compares it with m_session to detect a session that
                // was replaced while the request was pending.
                asyncResult.Session = m_session;
                // A null settings argument falls back to DefaultRequestSettings, so the stored
                // settings are never null.
                asyncResult.RequestSettings = (settings == null)?DefaultRequestSettings:settings;
                asyncResult.Subscription = subscription;

                // Priority and MaxNotificationsPerPublish are kept on the async result because the
                // response revises only the interval and the two counts. EndModifySubscription
                // later copies these requested values onto the subscription.
                asyncResult.Priority = subscription.Priority;
                asyncResult.MaxNotificationsPerPublish = subscription.MaxNotificationsPerPublish;

                uint lifetimeCount = 0;
                uint maxKeepAliveCount = 0;
                // Produces the lifetime and keep-alive counts that go into the request.
                // OnModifySubscriptionComplete multiplies the revised counts by the revised
                // interval to turn them back into times.
                AdjustSubscriptionIntervals(subscription.PublishingInterval, subscription.MaxKeepAliveTime, subscription.Lifetime, out lifetimeCount, out maxKeepAliveCount);

                // The async result travels as AsyncState, so the completion callback can recover
                // it from the lower-level result.
                asyncResult.Session.BeginModifySubscription(requestHeader, subscription.SubscriptionId, subscription.PublishingInterval, maxKeepAliveCount, lifetimeCount, subscription.MaxNotificationsPerPublish, subscription.Priority, OnModifySubscriptionComplete, asyncResult);

                // Returned before the server answers. The caller must pass it to
                // EndModifySubscription to apply the revised values.
                return asyncResult;
            }
            finally
            {
                if (TraceClientModuleInfo.IncludeInterfaceCall) TraceClientModuleInfo.InterfaceCall("<= Session.BeginModifySubscription");
            }
        }

        /// <summary>
        /// Ends a call to modify a subscription.
        /// </summary>
        /// <param name="result">The result.</param>
        internal void EndModifySubscription(IAsyncResult result)
        {
            if (TraceClientModuleInfo.IncludeInterfaceCall) TraceClientModuleInfo.InterfaceCall("=> Session.EndModifySubscription(SessionId={0})", m_sessionId);

            try
            {
                // wait for completion.
                AsyncResultBase.WaitForComplete(result);

                // get the complete result.
                ModifySubscriptionAsyncResult asyncResult = (ModifySubscriptionAsyncResult)result;

                // These writes run only after WaitForComplete returns, so the subscription's
                // Current values change only once the operation has finished.
                asyncResult.Subscription.CurrentPublishingInterval = asyncResult.RevisedPublishingInterval;
                asyncResult.Subscription.CurrentLifetime = asyncResult.RevisedLifetime;
                asyncResult.Subscription.CurrentMaxKeepAliveTime = asyncResult.RevisedMaxKeepAliveTime;
                // The server does not revise priority and notification limit, so the requested
                // values become the current ones.
                asyncResult.Subscription.CurrentPriority = asyncResult.Priority;
                asyncResult.Subscription.CurrentMaxNotificationsPerPublish = asyncResult.MaxNotificationsPerPublish;
            }
            finally
            {
                if (TraceClientModuleInfo.IncludeInterfaceCall) TraceClientModuleInfo.InterfaceCall("<= Session.EndModifySubscription");
            }
        }

        /// <summary>
        /// Called when an async modify subscription operation completes.
        /// </summary>
        /// <param name="result">The result.</param>
        private void OnModifySubscriptionComplete(IAsyncResult result)
        {
            if (TraceClientModuleInfo.IncludeProgramFlow) TraceClientModuleInfo.ProgramFlow("=> Session.OnModifySubscriptionComplete(SessionId={0})", m_sessionId);

            // The lower-level result carries the client's async result as its AsyncState, set by
            // BeginModifySubscription.
            ModifySubscriptionAsyncResult asyncResult = (ModifySubscriptionAsyncResult)result.AsyncState;

            try
            {
                double revisedPublishingInterval = 0;
                uint revisedLifetimeCount = 0;
                uint revisedMaxKeepAliveCount = 0;

                // The lower call is ended before the session check, so its result is consumed even
                // when the response is about to be abandoned.
                asyncResult.Session.EndModifySubscription(result, out revisedPublishingInterval, out revisedLifetimeCount, out revisedMaxKeepAliveCount);

                // The request was sent on a session that m_session no longer refers to, so its
                // revised values are not applied and the operation is faulted instead.
                if (asyncResult.Session != m_session)
                {
                    asyncResult.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                if (TraceClientModuleInfo.IncludeData)
                {
                    TraceBlock datablock = TraceClientModuleInfo.StartDataBlock();
                    TraceClientModuleInfo.Data(datablock, "EndModifySubscription {");
                    TraceClientModuleInfo.Data(datablock, "   RevisedPublishingInterval = {0}", revisedPublishingInterval);
                    TraceClientModuleInfo.Data(datablock, "   RevisedLifetimeCount = {0}", revisedLifetimeCount);
                    TraceClientModuleInfo.Data(datablock, "   RevisedMaxKeepAliveCount = {0}", revisedMaxKeepAliveCount);
                    TraceClientModuleInfo.Data(datablock, "}");
                    TraceClientModuleInfo.EndDataBlock(datablock);
                }

                asyncResult.RevisedPublishingInterval = revisedPublishingInterval;
                // Turns counts back into times, for example 30 lifetime counts at a revised
                // interval of 500 gives a RevisedLifetime of 15000 in the interval's unit.
                asyncResult.RevisedLifetime = revisedLifetimeCount * revisedPublishingInterval;
                asyncResult.RevisedMaxKeepAliveTime = revisedMaxKeepAliveCount * revisedPublishingInterval;

                // Any exception thrown above, including one from EndModifySubscription, skips this
                // line and reaches Fault instead.
                asyncResult.OperationCompleted();
            }
            catch (Exception e)
            {
                asyncResult.Fault(e);
            }
            finally
            {
                if (TraceClientModuleInfo.IncludeProgramFlow) TraceClientModuleInfo.ProgramFlow("<= Session.OnModifySubscriptionComplete");
            }
        }

        /// <summary>
        /// Begins an asynchronous call to delete a subscription.
        /// </summary>
        /// <param name="subscriptionId">The subscription id.</param>
        /// <param name="settings">The request settings.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="userData">The user data.</param>
        /// <returns>The result.</returns>
        internal IAsyncResult BeginDeleteSubscription(uint subscriptionId, RequestSettings settings, AsyncCallback callback, object userData)
        {
            if (TraceClientModuleInfo.IncludeInterfaceCall) TraceClientModuleInfo.InterfaceCall("=> Session.BeginDeleteSubscription(SessionId={0})", m_sessionId);

            try
            {
                CheckSessionState(State.Connected);

                // a new async operation.
                RequestHeader requestHeader = GetRequestHeader(settings);

                // Unlike modify, this result keeps no Subscription, because only the id is needed.
                DeleteSubscriptionAsyncResult asyncResult = new DeleteSubscriptionAsyncResult(callback, userData, (int)requestHeader.TimeoutHint);

                asyncResult.Session = m_session;
                asyncResult.RequestSettings = (settings == null)?DefaultRequestSettings:settings;
                // The subscription leaves m_subscriptions before the request is sent, whatever the
                // server answers. Publish responses that arrive for it meanwhile find no
                // subscription in OnPublishComplete.
                TraceClientModuleInfo.Info("SUBSCRIPTION DELETED [{0}] {1}", m_sessionId, subscriptionId);
                RemoveSubscription(subscriptionId);

                // Exactly one id is sent, which is why EndDeleteSubscription insists on exactly
                // one result.
                asyncResult.Session.BeginDeleteSubscriptions(requestHeader, new uint[]{subscriptionId}, OnDeleteSubscriptionComplete, asyncResult);

                return asyncResult;
            }
            finally
            {
                if (TraceClientModuleInfo.IncludeInterfaceCall) TraceClientModuleInfo.InterfaceCall("<= Session.BeginDeleteSubscription");
            }
        }

        /// <summary>
        /// Ends an asynchronous call to delete a subscription.
        /// </summary>
        /// <param name="result">The result.</param>
        internal void EndDeleteSubscription(IAsyncResult result)
        {
            if (TraceClientModuleInfo.IncludeInterfaceCall) TraceClientModuleInfo.InterfaceCall("=> Session.EndDeleteSubscription(SessionId={0})", m_sessionId);

            try
            {
                // wait for completion.
                AsyncResultBase.WaitForComplete(result);

                // get the complete result.
                DeleteSubscriptionAsyncResult asyncResult = (DeleteSubscriptionAsyncResult)result;

                // A missing result list, or one whose length does not match the single id sent, is
                // reported as BadUnknownResponse.
                if (asyncResult.Results == null || asyncResult.Results.Count != 1)
                {
                    throw new StatusException(StatusCodes.BadUnknownResponse);
                }

                // A bad per-item status is thrown as a StatusException. By then
                // OnDeleteSubscriptionComplete has enriched it with the server's diagnostics.
                if (StatusCode.IsBad(asyncResult.Results[0]))
                {
                    throw new StatusException(asyncResult.Results[0]);
                }
            }
            finally
            {
                if (TraceClientModuleInfo.IncludeInterfaceCall) TraceClientModuleInfo.InterfaceCall("<= Session.EndDeleteSubscription");
            }
        }

        /// <summary>
        /// Removes the subscription.
        /// </summary>
        /// <param name="subscriptionId">The subscription id.</param>
        internal void RemoveSubscription(uint subscriptionId)
        {
            // m_lock serializes changes to m_subscriptions with the publish path, which reads the
            // same collection under this lock.
            lock (m_lock)
            {
                TraceClientModuleInfo.Info("REMOVE SUBSCRIPTION: #{0}", subscriptionId);
                m_subscriptions.Remove(subscriptionId);
            }
        }

        /// <summary>
        /// Registers a subscription under its SubscriptionId so that publish responses and
        /// acknowledgement gathering can find it.
        /// </summary>
        internal void AddSubscription(Subscription subscription)
        {
            lock (m_lock)
            {
                if (TraceClientModuleInfo.IncludeInfo) TraceClientModuleInfo.Info("ADD SUBSCRIPTION: #{0}", subscription.SubscriptionId);
                // Assigning through the indexer replaces any subscription already stored under the
                // same id instead of failing.
                m_subscriptions[subscription.SubscriptionId] = subscription;
            }
        }

        /// <summary>
        /// Called when an async delete subscription operation completes.
        /// </summary>
        /// <param name="result">The result.</param>
        private void OnDeleteSubscriptionComplete(IAsyncResult result)
        {
            if (TraceClientModuleInfo.IncludeProgramFlow) TraceClientModuleInfo.ProgramFlow("=> Session.OnDeleteSubscriptionComplete(SessionId={0})", m_sessionId);

            // The client's DeleteSubscriptionAsyncResult, passed as AsyncState by
            // BeginDeleteSubscription.
            DeleteSubscriptionAsyncResult asyncResult = (DeleteSubscriptionAsyncResult)result.AsyncState;

            try
            {
                StatusCodeCollection results = null;
                DiagnosticInfoCollection diagnosticInfos = null;

                // Ended before the session check so the lower-level result is always consumed.
                ResponseHeader responseHeader = asyncResult.Session.EndDeleteSubscriptions(result, out results, out diagnosticInfos);

                if (asyncResult.Session != m_session)
                {
                    asyncResult.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // Only bad codes are rebuilt, with their index, the diagnostic infos and the
                // response string table, so the status carries the server's diagnostics for that
                // item. Good codes are left as they are.
                for (int ii = 0; ii < results.Count; ii++)
                {
                    if (StatusCode.IsBad(results[ii]))
                    {
                        results[ii] = new StatusCode(results[ii], ii, diagnosticInfos, responseHeader.StringTable);
                    }
                }

                // raise completion event.
                asyncResult.Results = results;
                // Completion wakes EndDeleteSubscription, which does the result-count and status
                // checks.
                asyncResult.OperationCompleted();
            }
            catch (Exception e)
            {
                asyncResult.Fault(e);
            }
            finally
            {
                if (TraceClientModuleInfo.IncludeProgramFlow) TraceClientModuleInfo.ProgramFlow("<= Session.OnDeleteSubscriptionComplete");
            }
        }

        /// <summary>
        /// Begins an asynchronous call to enable or disable publishing.
        /// </summary>
        /// <param name="subscription">The subscription.</param>
        /// <param name="publishingEnabled">if set to <c>true</c> [publishing enabled].</param>
        /// <param name="settings">The request settings.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="userData">The user data.</param>
        /// <returns>The result.</returns>
        internal IAsyncResult BeginSetPublishingMode(Subscription subscription, bool publishingEnabled, RequestSettings settings, AsyncCallback callback, object userData)
        {
            if (TraceClientModuleInfo.IncludeInterfaceCall) TraceClientModuleInfo.InterfaceCall("=> Session.BeginSetPublishingMode(SessionId={0})", m_sessionId);

            try
            {
                CheckSessionState(State.Connected);

                // a new async operation.
                RequestHeader requestHeader = GetRequestHeader(settings);

                SetPublishingModeAsyncResult asyncResult = new SetPublishingModeAsyncResult(callback, userData, (int)requestHeader.TimeoutHint);

                asyncResult.Session = m_session;
                asyncResult.RequestSettings = (settings == null)?DefaultRequestSettings:settings;
                asyncResult.Subscription = subscription;
                asyncResult.PublishingEnabled = publishingEnabled;

                // Sends the mode change for a single subscription id, so EndSetPublishingMode
                // expects exactly one result.
                asyncResult.Session.BeginSetPublishingMode(requestHeader, asyncResult.PublishingEnabled, new uint[]{asyncResult.Subscription.SubscriptionId}, OnSetPublishingModeComplete, asyncResult);

                return asyncResult;
            }
            finally
            {
                if (TraceClientModuleInfo.IncludeInterfaceCall) TraceClientModuleInfo.InterfaceCall("<= Session.BeginSetPublishingMode");
            }
        }

        /// <summary>
        /// Ends an  asynchronous call to enable or disable publishing.
        /// </summary>
        /// <param name="result">The result.</param>
        internal void EndSetPublishingMode(IAsyncResult result)
        {
            if (TraceClientModuleInfo.IncludeInterfaceCall) TraceClientModuleInfo.InterfaceCall("=> Session.EndSetPublishingMode(SessionId={0})", m_sessionId);

            try
            {
                // wait for completion.
                AsyncResultBase.WaitForComplete(result);

                // get the complete result.
                SetPublishingModeAsyncResult asyncResult = (SetPublishingModeAsyncResult)result;

                if (asyncResult.Results == null || asyncResult.Results.Count != 1)
                {
                    throw new StatusException(StatusCodes.BadUnknownResponse);
                }

                if (StatusCode.IsBad(asyncResult.Results[0]))
                {
                    throw new StatusException(asyncResult.Results[0]);
                }

                // The enabled flag is recorded only after the single result proved good. A bad
                // result throws above and leaves the subscription unchanged.
                asyncResult.Subscription.CurrentPublishingEnabled = asyncResult.PublishingEnabled;
            }
            finally
            {
                if (TraceClientModuleInfo.IncludeInterfaceCall) TraceClientModuleInfo.InterfaceCall("<= Session.EndSetPublishingMode");
            }
        }

        /// <summary>
        /// Called when an async set publishing mode operation completes.
        /// </summary>
        /// <param name="result">The result.</param>
        private void OnSetPublishingModeComplete(IAsyncResult result)
        {
            if (TraceClientModuleInfo.IncludeProgramFlow) TraceClientModuleInfo.ProgramFlow("=> Session.OnSetPublishingModeComplete(SessionId={0})", m_sessionId);

            // The client's SetPublishingModeAsyncResult, passed as AsyncState by
            // BeginSetPublishingMode.
            SetPublishingModeAsyncResult asyncResult = (SetPublishingModeAsyncResult)result.AsyncState;

            try
            {
                StatusCodeCollection results = null;
                DiagnosticInfoCollection diagnosticInfos = null;

                ResponseHeader responseHeader = asyncResult.Session.EndSetPublishingMode(result, out results, out diagnosticInfos);

                if (asyncResult.Session != m_session)
                {
                    asyncResult.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // Same enrichment as for delete: only bad codes are rebuilt with their index,
                // diagnostics and string table.
                for (int ii = 0; ii < results.Count; ii++)
                {
                    if (StatusCode.IsBad(results[ii]))
                    {
                        results[ii] = new StatusCode(results[ii], ii, diagnosticInfos, responseHeader.StringTable);
                    }
                }
                // raise completion event.
                asyncResult.Results = results;
                // EndSetPublishingMode waits on this completion before checking the results.
                asyncResult.OperationCompleted();
            }
            catch (Exception e)
            {
                asyncResult.Fault(e);
            }
            finally
            {
                if (TraceClientModuleInfo.IncludeProgramFlow) TraceClientModuleInfo.ProgramFlow("<= Session.OnSetPublishingModeComplete");
            }
        }

        /// <summary>
        /// Starts publishing.
        /// </summary>
        internal void StartPublishing()
        {
            if (TraceClientModuleInfo.IncludeProgramFlow) TraceClientModuleInfo.ProgramFlow("=> Session.StartPublishing");

            try
            {
                // The wanted number of outstanding publish requests, computed outside the lock
                // from the subscription count.
                int publishCount = DefaultPublishCount();
                int setPointPublishCount;

                lock (m_lock)
                {
                    // m_maxPublishDecrement counts BadTooManyPublishRequests rejections. Here it
                    // lowers the ceiling once and is reset. For example, a ceiling of 100 with set
                    // point 6 and decrement 2 first becomes 6, then 4, and the set point becomes
                    // 4.
                    if (m_maxPublishDecrement > 0)
                    {
                        // While the ceiling still holds 100, the current set point is used as the
                        // base to subtract from.
                        if (m_maxPublishCount == 100)
                        {
                            m_maxPublishCount = m_setPointPublishCount;
                        }

                        m_maxPublishCount = m_maxPublishCount - m_maxPublishDecrement;
                        m_maxPublishDecrement = 0;
                        m_setPointPublishCount = m_maxPublishCount;
                    }

                    // When demand exceeds the ceiling, the ceiling grows by only one per call.
                    // With a ceiling of 4 and demand 6, both become 5.
                    if (publishCount > m_maxPublishCount)
                    {
                        m_maxPublishCount = m_maxPublishCount + 1;
                        publishCount = m_maxPublishCount;
                    }

                    // With no publish requests outstanding, the set point is reset so the whole
                    // wanted count is sent again.
                    if (PublishRequestCount == 0)
                    {
                        m_setPointPublishCount = 0;
                    }

                    // The snapshot is the number assumed already outstanding. Only the gap between
                    // it and publishCount is sent below.
                    setPointPublishCount = m_setPointPublishCount;

                    if (publishCount > m_setPointPublishCount)
                    {
                        m_setPointPublishCount = publishCount;
                    }
                }

                if (TraceClientModuleInfo.IncludeInfo)
                {
                    TraceClientModuleInfo.Info("Send {0} PublishRequests on StartPublishing (setPoint = {1}). ", (publishCount - setPointPublishCount), setPointPublishCount);
                }

                // For example, with 3 subscriptions, no pipeline depth and nothing outstanding,
                // publishCount is 6 and the set point is 0, so six requests are sent. A later call
                // with the set point already at 6 sends none.
                for (int ii = setPointPublishCount; ii < publishCount; ii++)
                {
                    BeginPublish();
                }
            }
            finally
            {
                if (TraceClientModuleInfo.IncludeProgramFlow) TraceClientModuleInfo.ProgramFlow("<= Session.StartPublishing");
            }
        }

        /// <summary>
        /// Gets the default publish count based on the number of subscriptions and the publish pipeline depth.
        /// </summary>
        internal int DefaultPublishCount()
        {
            // Starts from one request per subscription, so no subscriptions and no pipeline depth
            // gives zero.
            int publishCount = m_subscriptions.Count;

            // if a publish pipeline depth is set use it to determine the number of outstanding publish requests.
            if (PublishPipelineDepth > 0)
            {
                // With a pipeline depth of 2 and 3 subscriptions, the result is 5.
                publishCount += (int)PublishPipelineDepth;
            }

            // otherwise attempt to determine there are 10 pending publish requests but don't overflow.
            else
            {
                // Doubles small counts and caps the extra at 10. Three subscriptions give 6, and
                // 20 subscriptions give 30 rather than 40.
                publishCount = Math.Min(publishCount * 2, publishCount + 10);
            }

            return publishCount;
        }

        /// <summary>
        /// Begins an asynchronous call to publish.
        /// </summary>
        /// <returns>The result.</returns>
        internal IAsyncResult BeginPublish()
        {
            if (TraceClientModuleInfo.IncludeInterfaceCall) TraceClientModuleInfo.InterfaceCall("=> Session.BeginPublish(SessionId={0})", m_sessionId);

            try
            {
                CheckSessionState(State.Connected);

                // a new async operation.
                RequestHeader requestHeader = GetRequestHeader(DefaultRequestSettings);

                // A positive PublishTimeout overrides the header's hint. Otherwise the secure
                // channel timeout is used, and the same value becomes the local async timeout
                // below.
                requestHeader.TimeoutHint = PublishTimeout <= 0 ? (uint)SecureChannelTimeout : (uint)PublishTimeout;

                // No callback or user data is attached, because the outcome is handled entirely in
                // OnPublishComplete and nothing calls an End method for it.
                PublishAsyncResult asyncResult = new PublishAsyncResult(null, null, (int)requestHeader.TimeoutHint);

                asyncResult.Session = m_session;
                asyncResult.RequestId = requestHeader.RequestHandle;
                asyncResult.RequestSettings = DefaultRequestSettings;
                // Acknowledgements are collected when the request is built and travel with it to
                // the server.
                asyncResult.Acknowledgements = GetAcknowledgements();

                if (asyncResult.Session == null)
                {
                    throw new StatusException(StatusCodes.BadSessionClosed);
                }

                lock (m_lock)
                {
                    // Registered under the request handle before sending, so OnPublishComplete,
                    // which removes the entry first thing, always finds it.
                    m_publishRequests[asyncResult.RequestId] = asyncResult;
                }

                // make publish request.
                asyncResult.Session.BeginPublish(requestHeader, asyncResult.Acknowledgements, OnPublishComplete, asyncResult);

                return asyncResult;
            }
            finally
            {
                if (TraceClientModuleInfo.IncludeInterfaceCall) TraceClientModuleInfo.InterfaceCall("<= Session.BeginPublish");
            }
        }

        /// <summary>
        /// Gets the list of acknowledgements that need to be sent to the server.
        /// </summary>
        /// <returns>The acknowledgment list.</returns>
        private SubscriptionAcknowledgementCollection GetAcknowledgements()
        {
            // One collection is shared by all subscriptions, each appending its own pending
            // acknowledgements.
            SubscriptionAcknowledgementCollection acknowledgements = new SubscriptionAcknowledgementCollection();

            lock (m_lock)
            {
                // Enumerated under m_lock so subscriptions cannot be added or removed during the
                // walk.
                foreach (Subscription subscription in m_subscriptions.Values)
                {
                    subscription.GetAcknowledgements(acknowledgements);
                }
            }

            return acknowledgements;
        }

        /// <summary>
        /// Called when an async Publish operation completes.
        /// </summary>
        /// <param name="result">The result.</param>
        private void OnPublishComplete(IAsyncResult result)
        {
            if (TraceClientModuleInfo.IncludeProgramFlow) TraceClientModuleInfo.ProgramFlow("=> Session.OnPublishComplete(SessionId={0})", m_sessionId);

            // sendPublish starts true, so every early return and every exception path below ends
            // with a resend unless a branch clears the flag.
            PublishAsyncResult asyncResult = (PublishAsyncResult)result.AsyncState;
            bool sendPublish = true;

            try
            {
                // remove the publish request from the table.
                lock (m_lock)
                {
                    // Removed before any check, so a request leaves the table on every outcome,
                    // including the abandoned ones.
                    m_publishRequests.Remove(asyncResult.RequestId);
                }

                // check the location the operation completed on.
                if (asyncResult.Session != m_session)
                {
                    // The return still runs the finally block, where sendPublish is still true and
                    // a new publish may be sent.
                    asyncResult.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // check whether the session has been disposed.
                if (asyncResult.Session.Disposed)
                {
                    // A disposed underlying session also abandons the response. As above, the
                    // finally block may still send a replacement request.
                    asyncResult.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                uint subscriptionId = 0;
                UInt32Collection availableSequenceNumbers = null;
                bool moreNotifications = false;
                NotificationMessage notificationMessage = null;
                StatusCodeCollection results = null;
                DiagnosticInfoCollection diagnosticInfos = null;

                // process the response.
                ResponseHeader responseHeader = asyncResult.Session.EndPublish(
                    result,
                    out subscriptionId,
                    out availableSequenceNumbers,
                    out moreNotifications,
                    out notificationMessage,
                    out results,
                    out diagnosticInfos);

                // find the subscription that has a notification.
                Subscription subscription = null;

                lock (m_lock)
                {
                    // Bad per-item codes are rebuilt with the server's diagnostics and string
                    // table, as in the other completion handlers.
                    for (int ii = 0; ii < results.Count; ii++)
                    {
                        if (StatusCode.IsBad(results[ii]))
                        {
                            results[ii] = new StatusCode(results[ii], ii, diagnosticInfos, responseHeader.StringTable);
                        }
                    }

                    // An unknown subscription id drops the notification. Because sendPublish is
                    // still true, the finally block may request again.
                    if (!m_subscriptions.TryGetValue(subscriptionId, out subscription))
                    {
                        TraceClientModuleInfo.Info("SendPublish=True due to missing Subscription ('{0}') - Server out of sync with Client (may be temporary).", subscriptionId);
                        return;
                    }
                }

                QueuePublishReponse item = new QueuePublishReponse();

                item.Subscription = subscription;
                item.AvailableSequenceNumbers = availableSequenceNumbers;
                item.MoreNotifications = moreNotifications;
                item.NotificationMessage = notificationMessage;
                // The queue item carries the resend decision, which is true here, to the worker
                // that processes it.
                item.SendPublish = sendPublish;

                // add the response to the publish queue
                lock (m_lock)
                {
                    m_publishQueue.Enqueue(item);

                    // The flag is tested and set under the same lock as the enqueue, so a second
                    // worker is not queued while one is marked active.
                    if (!m_publishThreadActive && m_publishQueue.Count > 0)
                    {
                        // start the publish thread
                        m_threadPool.Queue(this, OnProcessPublishQueue);
                        m_publishThreadActive = true;
                    }
                }

                // don't automatically resend, wait for PublishResult thread.
                sendPublish = false;
            }
            catch (ObjectDisposedException)
            {
                sendPublish = false;
                TraceClientModuleInfo.Info("SendPublish=False due to ObjectDisposedException");
            }
            catch (AggregateException aggregateException)
            {
                // Flattening unwraps nested aggregates, so one inner exception can be classified
                // like a directly thrown exception.
                aggregateException = aggregateException.Flatten();

                if (aggregateException.InnerExceptions != null && aggregateException.InnerExceptions.Count == 1)
                {
                    if (aggregateException.InnerExceptions[0] is StatusException)
                    {
                        if (TraceClientModuleInfo.IncludeProgramFlow)  TraceClientModuleInfo.ProgramFlow("AggregateException containing StatusException caught on OnPublishComplete");
                        sendPublish = OnPublishComplete_StatusException(sendPublish, (aggregateException.InnerExceptions[0]) as StatusException);
                    }
                    else if (aggregateException.InnerExceptions[0] is ObjectDisposedException)
                    {
                        sendPublish = false;
                        TraceClientModuleInfo.Info("SendPublish=False due to ObjectDisposedException");
                    }
                    else
                    {
                        // Any other single inner exception leaves sendPublish true, so a resend is
                        // still attempted.
                        if (TraceClientModuleInfo.IncludeError) TraceClientModuleInfo.Error(aggregateException, "Unexpected error for EndPublish.");
                    }
                }
                else
                {
                    if (TraceClientModuleInfo.IncludeError) TraceClientModuleInfo.Error(aggregateException, "Unexpected error for EndPublish.");
                }
            }
            catch (StatusException se)
            {
                sendPublish = OnPublishComplete_StatusException(sendPublish, se);
            }
            catch (NullReferenceException)
            {
                // Treated as a disposed transport: the request is abandoned and the finally block
                // sends nothing.
                sendPublish = false;
                if (TraceClientModuleInfo.IncludeInfo) TraceClientModuleInfo.Info("SendPublish=False since TransportChannel is disposed.");
                asyncResult.Fault(StatusCodes.BadOperationAbandoned);
                return;
            }
            catch (Exception e)
            {
                // Unknown failures keep sendPublish true, so the pipeline is refilled rather than
                // shrinking.
                TraceClientModuleInfo.Error(e, "Unexpected error for EndPublish.");
            }
            finally
            {
                if (sendPublish)
                {
                    // Even after the handlers above chose to resend, SendPublishRequestRequired
                    // must also agree.
                    sendPublish = SendPublishRequestRequired();
                }

                // make another publish request if required.
                if (sendPublish)
                {
                    try
                    {
                        // A failed resend is logged and swallowed, because this runs on a
                        // completion callback with no caller to receive the exception.
                        BeginPublish();
                    }
                    catch (Exception e)
                    {
                        TraceClientModuleInfo.Error(e, "Unexpected error sending BeginPublish.");
                    }
                }

                if (TraceClientModuleInfo.IncludeInterfaceCall) TraceClientModuleInfo.InterfaceCall("<= Session.OnPublishComplete");
            }
        }


        /// <summary>
        /// Maps a publish failure's status code to the resend decision, returning the flag passed
        /// in when the code is unrecognized.
        /// </summary>
        private bool OnPublishComplete_StatusException(bool sendPublish, StatusException e)
        {
            switch (e.StatusCode.CodeBits)
            {
                case StatusCodes.BadServerHalted:
                case StatusCodes.BadSecureChannelIdInvalid:
                case StatusCodes.BadSessionIdInvalid:
                case StatusCodes.BadSessionClosed:
                case StatusCodes.BadSecureChannelClosed:
                    // These codes mean the session or channel is gone, so any further publish
                    // request would fail too.
                    sendPublish = false;
                    TraceClientModuleInfo.Info("SendPublish=False due to known error ('{0}')", e.StatusCode);
                    break;

                case StatusCodes.BadTooManyPublishRequests:
                    // Each rejection is compared before it is counted. With a set point of 6, the
                    // first five rejections raise the decrement from 0 to 5, and the sixth finds 6
                    // == 5 + 1 and resends one request.
                    lock (m_lock)
                    {
                        // only resend a PublishRequest if all PublishRequests have been rejected
                        sendPublish = (m_setPointPublishCount == m_maxPublishDecrement + 1);
                    }

                    if (!sendPublish)
                    {
                        TraceClientModuleInfo.Info("SendPublish=False due to known error ('{0}')", e.StatusCode);
                        lock (m_lock)
                        {
                            // The accumulated decrement lowers the ceiling on the next
                            // StartPublishing call.
                            m_maxPublishDecrement++;
                        }
                    }
                    else
                    {
                        if (TraceClientModuleInfo.IncludeWarning) TraceClientModuleInfo.Warning("BadTooManyPublishRequests received for all PublishRequests. Sending an additional PublishRequest.");
                    }

                    break;

                case StatusCodes.BadNoSubscription:
                    // server has no subscriptions for the session.
                    var subscriptions = new List<Subscription>();

                    // collect list to avoid potential for deadlock while enumerating over list.
                    lock (m_lock)
                    {
                        if (m_subscriptions.Count > 0)
                        {
                            // The values are copied so that Recreate runs outside m_lock.
                            subscriptions = new List<Subscription>(m_subscriptions.Values);
                        }
                    }

                    bool recreatedSubscriptions = false;
                    foreach (Subscription subscription in subscriptions)
                    {
                        // Only subscriptions already in the Error connection state are recreated,
                        // and each one with a null argument.
                        if (subscription.ConnectionStatus == SubscriptionConnectionStatus.Error)
                        {
                            subscription.Recreate(null);
                            recreatedSubscriptions = true;
                        }
                    }

                    // If nothing was recreated, another publish would only meet the same error, so
                    // none is sent.
                    if (!recreatedSubscriptions)
                    {
                        sendPublish = false;
                        TraceClientModuleInfo.Info("SendPublish=False due to known error ('{0}')", e.StatusCode);
                    }
                    else
                    {
                        TraceClientModuleInfo.Info("Recreated subscriptions that timed out.");
                    }
                   break;

                // Unrecognized codes keep the incoming flag, which is true when this is called
                // from OnPublishComplete, so publishing continues.
                default:
                    TraceClientModuleInfo.Info("SendPublish=True due to unknown error ('{0}')", e.StatusCode);
                    break;
            }

            return sendPublish;
        }
        #endregion
    }
}
