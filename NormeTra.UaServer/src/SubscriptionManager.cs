using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    /// <summary>
    /// Keeps the subscriptions of all sessions, queues the sessions' publish requests and runs the
    /// publishing timer that hands the queued requests to subscriptions with notifications to send.
    /// </summary>
    public class SubscriptionManager : ISubscriptionManager, IDisposable
    {
        #region Constructors
        /// <summary>
        /// Initializes the object.
        /// </summary>
        public SubscriptionManager(ServerManager server, SubscriptionLimits limits)
        {
            if (server == null) throw new ArgumentNullException(nameof(server));
            if (limits == null) throw new ArgumentNullException(nameof(limits));

            m_server = server;
            m_limits = limits;
            m_subscriptions = new Dictionary<uint, Subscription>();
            m_queues = new Dictionary<Session, SessionPublishQueue>();
        }

        /// <summary>
        /// Frees any unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Stops the publishing timer.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The exchange makes concurrent Dispose or Shutdown calls dispose the timer only
                // once. A later call finds null.
                Timer timer = Interlocked.Exchange(ref m_publishTimer, null);

                if (timer != null)
                {
                    timer.Dispose();
                }
            }
        }
        #endregion

        #region ISubscriptionManager Members
        /// <summary>
        /// Raised when a subscription is created.
        /// </summary>
        public event SubscriptionEventHandler SubscriptionCreated;

        /// <summary>
        /// Raised when a subscription is deleted or expires.
        /// </summary>
        public event SubscriptionEventHandler SubscriptionDeleted;
        #endregion

        #region Startup and Shutdown
        /// <summary>
        /// Starts the publishing timer.
        /// </summary>
        public void Startup()
        {
            // The period is at least 10 ms: a resolution of 0 or 5 gives 10, and 50 gives 50. The
            // cast truncates after the Max, so 12.5 becomes 12.
            int period = (int)Math.Max(m_limits.PublishingIntervalResolution, 10);
            m_publishTimer = new Timer(OnPublishTimer, null, period, period);
        }

        /// <summary>
        /// Stops the publishing timer, answers the queued publish requests with BadShutdown and
        /// deletes the subscriptions.
        /// </summary>
        public void Shutdown()
        {
            // No new ticks start after this. A tick already running may still finish.
            Dispose(true);

            List<QueuedRequest> requests = new List<QueuedRequest>();
            List<Subscription> subscriptions = null;

            // Work is collected under the lock and done after it, so m_lock is not held while
            // EndPublish, Delete or event handlers run.
            lock (m_lock)
            {
                foreach (SessionPublishQueue queue in m_queues.Values)
                {
                    requests.AddRange(queue.Requests);
                    queue.Requests.Clear();
                }

                m_queues.Clear();
                // Null values are ids reserved by a CreateSubscription in progress. Every reader
                // of m_subscriptions skips them.
                subscriptions = m_subscriptions.Values.Where(s => s != null).ToList();
                m_subscriptions.Clear();
            }

            foreach (QueuedRequest request in requests)
            {
                CompleteWithError(request, StatusCodes.BadShutdown);
            }

            foreach (Subscription subscription in subscriptions)
            {
                subscription.Delete(m_server.DefaultRequestContext);
                SubscriptionDeleted?.Invoke(subscription, true);
            }
        }
        #endregion

        #region Session Events
        /// <summary>
        /// Creates the publish queue of a new session.
        /// </summary>
        public void SessionOpened(Session session)
        {
            lock (m_lock)
            {
                GetQueue(session);
            }
        }

        /// <summary>
        /// Called when a session is activated: the session keeps its queue; when the user changed,
        /// the publish requests queued by the previous user are answered with BadUserAccessDenied.
        /// </summary>
        public void SessionActivated(Session session, bool identityChanged)
        {
            List<QueuedRequest> requests = new List<QueuedRequest>();

            lock (m_lock)
            {
                SessionPublishQueue queue = GetQueue(session);

                if (identityChanged)
                {
                    // Requests queued under the previous user are answered. The queue, its Ready
                    // list and the subscriptions stay.
                    requests.AddRange(queue.Requests);
                    queue.Requests.Clear();
                }
            }

            foreach (QueuedRequest request in requests)
            {
                CompleteWithError(request, StatusCodes.BadUserAccessDenied);
            }
        }

        /// <summary>
        /// Called when a session closes: the queued publish requests are answered with BadSessionClosed
        /// and the session's subscriptions are deleted or kept for a transfer.
        /// </summary>
        public void SessionClosed(Session session, bool deleteSubscriptions)
        {
            List<QueuedRequest> requests = new List<QueuedRequest>();
            List<Subscription> subscriptions = new List<Subscription>();

            lock (m_lock)
            {
                SessionPublishQueue queue = null;

                // A session without a queue (never opened, or closed twice) has only its
                // subscriptions handled.
                if (m_queues.TryGetValue(session, out queue))
                {
                    requests.AddRange(queue.Requests);
                    // Removing the queue makes a later CompletePublish for this session fail with
                    // BadSessionClosed instead of queueing the request again.
                    m_queues.Remove(session);
                }

                foreach (Subscription subscription in m_subscriptions.Values)
                {
                    if (subscription != null && ReferenceEquals(subscription.Session, session))
                    {
                        subscriptions.Add(subscription);
                    }
                }

                // The ids leave the table under the lock, so other threads no longer find them.
                // Kept subscriptions stay in the table, still referring to the closed session.
                if (deleteSubscriptions)
                {
                    foreach (Subscription subscription in subscriptions)
                    {
                        m_subscriptions.Remove(subscription.Id);
                    }
                }
            }

            foreach (QueuedRequest request in requests)
            {
                CompleteWithError(request, StatusCodes.BadSessionClosed);
            }

            foreach (Subscription subscription in subscriptions)
            {
                if (deleteSubscriptions)
                {
                    subscription.Delete(m_server.DefaultRequestContext);
                    m_server.UpdateSubscriptionDiagnostics(m_server.DefaultRequestContext, false, GetPublishingIntervalCount());
                    SubscriptionDeleted?.Invoke(subscription, true);
                }
                else
                {
                    subscription.SessionClosed();
                }
            }
        }
        #endregion

        #region Subscription Access
        /// <summary>
        /// Returns a subscription; with verifySession the subscription must belong to the session of the request.
        /// </summary>
        public Subscription GetSubscription(RequestContext context, uint subscriptionId, bool verifySession)
        {
            Subscription subscription = null;

            lock (m_lock)
            {
                if (!m_subscriptions.TryGetValue(subscriptionId, out subscription) || subscription == null)
                {
                    throw new StatusException(StatusCodes.BadSubscriptionIdInvalid);
                }
            }

            // A subscription of another session is reported as BadSubscriptionIdInvalid, the same
            // as an unknown id.
            if (verifySession && !ReferenceEquals(subscription.Session, context.Session))
            {
                throw new StatusException(StatusCodes.BadSubscriptionIdInvalid);
            }

            return subscription;
        }

        /// <summary>
        /// Returns the subscriptions of a session; all subscriptions for a null session id.
        /// </summary>
        public IList<Subscription> GetSubscriptions(NodeId sessionId)
        {
            lock (m_lock)
            {
                if (NodeId.IsNull(sessionId))
                {
                    return m_subscriptions.Values.Where(s => s != null).ToList();
                }

                return m_subscriptions.Values.Where(s => s != null && s.Session != null && s.Session.Id == sessionId).ToList();
            }
        }
        #endregion

        #region Subscription Services
        /// <summary>
        /// Creates a subscription with the requested settings revised to the server's limits.
        /// </summary>
        public void CreateSubscription(
            RequestContext context,
            double requestedPublishingInterval,
            uint requestedLifetimeCount,
            uint requestedMaxKeepAliveCount,
            uint maxNotificationsPerPublish,
            bool publishingEnabled,
            byte priority,
            out uint subscriptionId,
            out double revisedPublishingInterval,
            out uint revisedLifetimeCount,
            out uint revisedMaxKeepAliveCount)
        {
            if (context.Session == null)
            {
                throw new StatusException(StatusCodes.BadSessionIdInvalid);
            }

            ReviseSettings(
                requestedPublishingInterval,
                requestedLifetimeCount,
                requestedMaxKeepAliveCount,
                out revisedPublishingInterval,
                out revisedLifetimeCount,
                out revisedMaxKeepAliveCount);

            maxNotificationsPerPublish = ReviseMaxNotificationsPerPublish(maxNotificationsPerPublish);

            lock (m_lock)
            {
                // Count includes the reserved null entries, so creations in progress count against
                // MaxSubscriptionCount. The per-session count below skips them.
                if (m_subscriptions.Count >= m_limits.MaxSubscriptionCount)
                {
                    throw new StatusException(StatusCodes.BadTooManySubscriptions);
                }

                int sessionCount = m_subscriptions.Values.Count(s => s != null && ReferenceEquals(s.Session, context.Session));

                if (sessionCount >= m_limits.MaxSubscriptionsPerSession)
                {
                    throw new StatusException(StatusCodes.BadTooManySubscriptions);
                }

                // The loop skips 0 and any id still in the table, so a wrapped counter never
                // reuses a live or reserved id.
                do
                {
                    subscriptionId = Utils.IncrementIdentifier(ref m_lastSubscriptionId);
                }
                while (subscriptionId == 0 || m_subscriptions.ContainsKey(subscriptionId));

                // reserve the id while the subscription is created.
                m_subscriptions[subscriptionId] = null;
            }

            Subscription subscription = null;

            try
            {
                // The subscription is built outside m_lock, with its id held by the null
                // reservation.
                subscription = new Subscription(
                    m_server,
                    context.Session,
                    m_limits,
                    subscriptionId,
                    revisedPublishingInterval,
                    revisedLifetimeCount,
                    revisedMaxKeepAliveCount,
                    maxNotificationsPerPublish,
                    priority,
                    publishingEnabled);
            }
            finally
            {
                // On success the reserved slot gets the subscription. If the constructor throws,
                // the reservation is removed so the id can be issued again, and the exception
                // still propagates.
                lock (m_lock)
                {
                    if (subscription != null)
                    {
                        m_subscriptions[subscriptionId] = subscription;
                    }
                    else
                    {
                        m_subscriptions.Remove(subscriptionId);
                    }
                }
            }

            // Diagnostics and SubscriptionCreated run only when construction succeeded, because a
            // failure leaves the method in the finally path.
            m_server.UpdateSubscriptionDiagnostics(context, true, GetPublishingIntervalCount());
            SubscriptionCreated?.Invoke(subscription, false);
        }

        /// <summary>
        /// Changes the settings of a subscription, revised to the server's limits.
        /// </summary>
        public void ModifySubscription(
            RequestContext context,
            uint subscriptionId,
            double requestedPublishingInterval,
            uint requestedLifetimeCount,
            uint requestedMaxKeepAliveCount,
            uint maxNotificationsPerPublish,
            byte priority,
            out double revisedPublishingInterval,
            out uint revisedLifetimeCount,
            out uint revisedMaxKeepAliveCount)
        {
            Subscription subscription = GetSubscription(context, subscriptionId, true);

            ReviseSettings(
                requestedPublishingInterval,
                requestedLifetimeCount,
                requestedMaxKeepAliveCount,
                out revisedPublishingInterval,
                out revisedLifetimeCount,
                out revisedMaxKeepAliveCount);

            // The revised timing values are returned to the client. The revised notification limit
            // is applied but not returned.
            subscription.Modify(
                context,
                revisedPublishingInterval,
                revisedLifetimeCount,
                revisedMaxKeepAliveCount,
                ReviseMaxNotificationsPerPublish(maxNotificationsPerPublish),
                priority);

            // null is passed instead of the true and false used for creation and deletion.
            m_server.UpdateSubscriptionDiagnostics(context, null, GetPublishingIntervalCount());
        }

        /// <summary>
        /// Enables or disables publishing for a list of subscriptions.
        /// </summary>
        public void SetPublishingMode(
            RequestContext context,
            bool publishingEnabled,
            UInt32Collection subscriptionIds,
            out StatusCodeCollection results)
        {
            results = new StatusCodeCollection();

            // There is one result per id, in request order. A StatusException for one id becomes
            // its result, while any other exception ends the whole call.
            foreach (uint subscriptionId in subscriptionIds)
            {
                try
                {
                    GetSubscription(context, subscriptionId, true).SetPublishingMode(context, publishingEnabled);
                    results.Add(StatusCodes.Good);
                }
                catch (StatusException e)
                {
                    results.Add(e.StatusCode);
                }
            }
        }

        /// <summary>
        /// Deletes a list of subscriptions owned by the session of the request.
        /// </summary>
        public void DeleteSubscriptions(
            RequestContext context,
            UInt32Collection subscriptionIds,
            out StatusCodeCollection results)
        {
            results = new StatusCodeCollection();
            List<Subscription> deleted = new List<Subscription>();

            lock (m_lock)
            {
                foreach (uint subscriptionId in subscriptionIds)
                {
                    Subscription subscription = null;

                    // An id owned by another session gives the same code as an unknown id. A
                    // duplicate id in the list gets BadSubscriptionIdInvalid the second time,
                    // since the first occurrence removed it.
                    if (!m_subscriptions.TryGetValue(subscriptionId, out subscription) || subscription == null || !ReferenceEquals(subscription.Session, context.Session))
                    {
                        results.Add(StatusCodes.BadSubscriptionIdInvalid);
                        continue;
                    }

                    m_subscriptions.Remove(subscriptionId);
                    deleted.Add(subscription);
                    results.Add(StatusCodes.Good);
                }
            }

            // Deletion, diagnostics and events run outside m_lock.
            foreach (Subscription subscription in deleted)
            {
                subscription.Delete(context);
                m_server.UpdateSubscriptionDiagnostics(context, false, GetPublishingIntervalCount());
                SubscriptionDeleted?.Invoke(subscription, true);
            }

            // a session without subscriptions gets its waiting publish requests back.
            if (context.Session != null && GetSubscriptions(context.Session.Id).Count == 0)
            {
                List<QueuedRequest> requests = new List<QueuedRequest>();

                lock (m_lock)
                {
                    SessionPublishQueue queue = null;

                    if (m_queues.TryGetValue(context.Session, out queue))
                    {
                        requests.AddRange(queue.Requests);
                        queue.Requests.Clear();
                        // Ready is cleared too, since no subscription of the session is left to
                        // serve.
                        queue.Ready.Clear();
                    }
                }

                foreach (QueuedRequest request in requests)
                {
                    CompleteWithError(request, StatusCodes.BadNoSubscription);
                }
            }
        }

        /// <summary>
        /// Moves subscriptions to the session of the request.
        /// </summary>
        public void TransferSubscriptions(
            RequestContext context,
            UInt32Collection subscriptionIds,
            bool sendInitialValues,
            out TransferResultCollection results)
        {
            results = new TransferResultCollection();

            // A reserved id (null value) also yields BadSubscriptionIdInvalid.
            foreach (uint subscriptionId in subscriptionIds)
            {
                Subscription subscription = null;

                lock (m_lock)
                {
                    m_subscriptions.TryGetValue(subscriptionId, out subscription);
                }

                if (subscription == null)
                {
                    results.Add(new TransferResult() { StatusCode = StatusCodes.BadSubscriptionIdInvalid });
                    continue;
                }

                // Read before Transfer, so the comparison below uses the owner as it was before
                // the call.
                Session oldSession = subscription.Session;
                TransferResult result = subscription.Transfer(context, sendInitialValues);
                results.Add(result);

                // the previous owner learns that the subscription has moved.
                if (StatusCode.IsGood(result.StatusCode) && oldSession != null && !ReferenceEquals(oldSession, context.Session))
                {
                    QueuedRequest request = null;

                    lock (m_lock)
                    {
                        SessionPublishQueue queue = null;

                        if (m_queues.TryGetValue(oldSession, out queue))
                        {
                            // The subscription is dropped from the old session's Ready list. If
                            // that session has no request waiting, it gets no
                            // GoodSubscriptionTransferred message.
                            queue.Ready.Remove(subscription);
                            request = queue.TakeRequest();
                        }
                    }

                    if (request != null)
                    {
                        NotificationMessage message = subscription.NewStatusMessage(StatusCodes.GoodSubscriptionTransferred);
                        Complete(request, new PublishCallbackData(subscription, request.Results, message));
                    }
                }
            }
        }

        /// <summary>
        /// Returns a notification message the client has not acknowledged yet.
        /// </summary>
        public NotificationMessage Republish(RequestContext context, uint subscriptionId, uint retransmitSequenceNumber)
        {
            return GetSubscription(context, subscriptionId, true).Republish(context, retransmitSequenceNumber);
        }

        /// <summary>
        /// Adds and removes triggering links of a monitored item.
        /// </summary>
        public void SetTriggering(
            RequestContext context,
            uint subscriptionId,
            uint triggeringItemId,
            UInt32Collection linksToAdd,
            UInt32Collection linksToRemove,
            out StatusCodeCollection addResults,
            out StatusCodeCollection removeResults)
        {
            GetSubscription(context, subscriptionId, true).SetTriggering(context, triggeringItemId, linksToAdd, linksToRemove, out addResults, out removeResults);
        }

        /// <summary>
        /// Queues the last values of all monitored items of a subscription again (ResendData method).
        /// </summary>
        public void ResendData(RequestContext context, uint subscriptionId)
        {
            // verifySession is false here, so the subscription need not belong to the calling
            // session.
            GetSubscription(context, subscriptionId, false).ResendData(context);
        }

        /// <summary>
        /// Starts a condition refresh for all event items of a subscription (ConditionRefresh method).
        /// The method returns first; the refresh events follow.
        /// </summary>
        public void ConditionRefresh(RequestContext context, uint subscriptionId)
        {
            Subscription subscription = GetSubscription(context, subscriptionId, true);
            subscription.ValidateConditionRefresh(context);
            // Validation runs on the caller's thread so its errors reach the caller. The refresh
            // runs after this method has returned.
            m_server.RunInThreadPool(OnConditionRefresh, new ConditionRefreshData(context, subscription, null));
        }

        /// <summary>
        /// Starts a condition refresh for one event item of a subscription (ConditionRefresh2 method).
        /// </summary>
        public void ConditionRefresh2(RequestContext context, uint subscriptionId, uint monitoredItemId)
        {
            Subscription subscription = GetSubscription(context, subscriptionId, true);
            subscription.ValidateConditionRefresh2(context, monitoredItemId);
            m_server.RunInThreadPool(OnConditionRefresh, new ConditionRefreshData(context, subscription, monitoredItemId));
        }

        private void OnConditionRefresh(object data, StatusCode error)
        {
            ConditionRefreshData refresh = (ConditionRefreshData)data;

            // A bad status from the thread pool skips the refresh without logging.
            if (StatusCode.IsBad(error))
            {
                return;
            }

            try
            {
                if (refresh.MonitoredItemId != null)
                {
                    refresh.Subscription.ConditionRefresh2(refresh.Context, refresh.MonitoredItemId.Value);
                }
                else
                {
                    refresh.Subscription.ConditionRefresh(refresh.Context);
                }
            }
            catch (Exception e)
            {
                // The method call has already returned, so a failure can only be logged.
                TraceBase<TraceServerModuleInfo>.Error(e, "ConditionRefresh failed for subscription {0}.", refresh.Subscription.Id);
            }
        }
        #endregion

        #region Publish
        /// <summary>
        /// Handles a publish request: acknowledges the given messages and answers at once when a
        /// subscription of the session has notifications waiting (the response is set on the request
        /// and returned); otherwise the request is queued and null is returned.
        /// </summary>
        public PublishResponse Publish(RequestContext context, SubscriptionAcknowledgementCollection subscriptionAcknowledgements, IEndpointIncomingRequest incoming)
        {
            Session session = context.Session;

            if (session == null)
            {
                throw new StatusException(StatusCodes.BadSessionIdInvalid);
            }

            // Acknowledgements are applied before the BadNoSubscription check, so they take effect
            // even when the request is then rejected.
            StatusCodeCollection results = Acknowledge(context, subscriptionAcknowledgements);
            QueuedRequest rejected = null;

            lock (m_lock)
            {
                if (!m_subscriptions.Values.Any(s => s != null && ReferenceEquals(s.Session, session)))
                {
                    throw new StatusException(StatusCodes.BadNoSubscription);
                }

                SessionPublishQueue queue = GetQueue(session);

                // Subscription.Publish runs under m_lock here. A ready subscription with nothing
                // to send is dropped from Ready, and the next one is tried.
                while (queue.Ready.Count > 0)
                {
                    Subscription subscription = queue.Ready[0];
                    queue.Ready.RemoveAt(0);

                    PublishResponse response = CreateResponse(context, new PublishCallbackData(subscription, results, null));

                    if (response != null)
                    {
                        incoming.Response = response;
                        return response;
                    }
                }

                // the oldest request makes room when the queue is full.
                if (queue.Requests.Count >= m_limits.MaxPublishRequestCount)
                {
                    // With MaxPublishRequestCount 10 and 10 requests queued, the oldest is
                    // answered with BadTooManyPublishRequests and the new request becomes the
                    // tenth.
                    rejected = queue.Requests[0];
                    queue.Requests.RemoveAt(0);
                }

                queue.Requests.Add(new QueuedRequest(context, incoming, results));
            }

            if (rejected != null)
            {
                CompleteWithError(rejected, StatusCodes.BadTooManyPublishRequests);
            }

            // Null means the response arrives later through EndPublish, or the request is answered
            // with an error.
            return null;
        }

        /// <summary>
        /// Completes a queued publish request (called through ServerManager.EndPublish): a bad error
        /// is thrown, otherwise the response is built from the subscription in the callback data.
        /// Returns null when the subscription had nothing to send any more; the request is then queued again.
        /// </summary>
        public PublishResponse CompletePublish(RequestContext context, IEndpointIncomingRequest incoming, StatusCode error, object callbackData)
        {
            if (StatusCode.IsBad(error))
            {
                throw new StatusException(error);
            }

            PublishCallbackData data = callbackData as PublishCallbackData;

            if (data == null)
            {
                throw new StatusException(StatusCodes.BadInternalError);
            }

            PublishResponse response = CreateResponse(context, data);

            if (response == null)
            {
                lock (m_lock)
                {
                    if (context.Session != null && m_queues.ContainsKey(context.Session))
                    {
                        // Inserting at index 0 keeps the request as the oldest, so TakeRequest
                        // hands it out first. Its acknowledgement results stay with it.
                        m_queues[context.Session].Requests.Insert(0, new QueuedRequest(context, incoming, data.Results));
                        return null;
                    }
                }

                // Also reached when the request has no session or the session's queue was removed
                // by SessionClosed.
                throw new StatusException(StatusCodes.BadSessionClosed);
            }

            incoming.Response = response;
            return response;
        }

        /// <summary>
        /// Applies the acknowledgements sent with a publish request.
        /// </summary>
        private StatusCodeCollection Acknowledge(RequestContext context, SubscriptionAcknowledgementCollection acknowledgements)
        {
            StatusCodeCollection results = new StatusCodeCollection();

            // No acknowledgements give an empty result list, never null.
            if (acknowledgements == null)
            {
                return results;
            }

            foreach (SubscriptionAcknowledgement acknowledgement in acknowledgements)
            {
                Subscription subscription = null;

                lock (m_lock)
                {
                    m_subscriptions.TryGetValue(acknowledgement.SubscriptionId, out subscription);
                }

                if (subscription == null)
                {
                    results.Add(StatusCodes.BadSubscriptionIdInvalid);
                    continue;
                }

                // Only a StatusException becomes a per-item result. Any other exception leaves
                // Publish.
                try
                {
                    results.Add(subscription.Acknowledge(context, acknowledgement.SequenceNumber));
                }
                catch (StatusException e)
                {
                    results.Add(e.StatusCode);
                }
            }

            return results;
        }

        /// <summary>
        /// Builds the publish response for a subscription; null if it has no message to send.
        /// </summary>
        private PublishResponse CreateResponse(RequestContext context, PublishCallbackData data)
        {
            // A status message (transfer, timeout) skips Subscription.Publish. The response then
            // has no available sequence numbers and MoreNotifications false.
            NotificationMessage message = data.StatusMessage;
            UInt32Collection availableSequenceNumbers = null;
            bool moreNotifications = false;

            if (message == null)
            {
                message = data.Subscription.Publish(context, out availableSequenceNumbers, out moreNotifications);

                if (message == null)
                {
                    return null;
                }
            }

            return new PublishResponse()
            {
                ResponseHeader = new ResponseHeader(),
                SubscriptionId = data.Subscription.Id,
                AvailableSequenceNumbers = availableSequenceNumbers ?? new UInt32Collection(),
                MoreNotifications = moreNotifications,
                NotificationMessage = message,
                Results = data.Results ?? new StatusCodeCollection(),
                DiagnosticInfos = new DiagnosticInfoCollection()
            };
        }
        #endregion

        #region Publishing Timer
        /// <summary>
        /// Checks every subscription: subscriptions with notifications get a queued publish request
        /// (or wait for the next one), expired subscriptions send a BadTimeout status and are deleted,
        /// and publish requests past their timeout are answered with BadTimeout.
        /// </summary>
        private void OnPublishTimer(object state)
        {
            // A tick that starts while the previous pass still runs returns at once and is
            // dropped, not deferred. With a 10 ms period and a 25 ms pass, the two ticks in
            // between do nothing.
            if (Interlocked.Exchange(ref m_timerBusy, 1) != 0)
            {
                return;
            }

            try
            {
                List<KeyValuePair<QueuedRequest, PublishCallbackData>> toPublish = new List<KeyValuePair<QueuedRequest, PublishCallbackData>>();
                List<QueuedRequest> timedOut = new List<QueuedRequest>();
                List<Subscription> expired = new List<Subscription>();
                List<Subscription> subscriptions = null;

                lock (m_lock)
                {
                    subscriptions = m_subscriptions.Values.Where(s => s != null).ToList();

                    long now = Utils.GetTickCount();

                    foreach (SessionPublishQueue queue in m_queues.Values)
                    {
                        for (int ii = queue.Requests.Count - 1; ii >= 0; ii--)
                        {
                            // The loop runs backwards so that RemoveAt does not shift entries not
                            // yet checked. OperationDeadline is compared with Utils.GetTickCount,
                            // so both must use the same tick units.
                            if (queue.Requests[ii].Context.OperationDeadline < now)
                            {
                                timedOut.Add(queue.Requests[ii]);
                                queue.Requests.RemoveAt(ii);
                            }
                        }
                    }
                }

                foreach (Subscription subscription in subscriptions)
                {
                    // PublishTimerExpired runs outside m_lock, once per subscription per tick, on
                    // the snapshot taken above.
                    PublishingState publishingState = subscription.PublishTimerExpired();

                    if (publishingState == PublishingState.Idle)
                    {
                        continue;
                    }

                    Session session = subscription.Session;
                    QueuedRequest request = null;

                    lock (m_lock)
                    {
                        SessionPublishQueue queue = null;

                        if (session != null && m_queues.TryGetValue(session, out queue))
                        {
                            request = queue.TakeRequest();

                            // With no waiting request, the subscription waits in Ready for the
                            // session's next Publish. The Contains check keeps it in the list
                            // once, and an expired subscription is never added.
                            if (request == null && publishingState != PublishingState.Expired && !queue.Ready.Contains(subscription))
                            {
                                queue.Ready.Add(subscription);
                            }
                        }

                        if (publishingState == PublishingState.Expired)
                        {
                            m_subscriptions.Remove(subscription.Id);

                            if (queue != null)
                            {
                                queue.Ready.Remove(subscription);
                            }
                        }
                    }

                    if (publishingState == PublishingState.Expired)
                    {
                        subscription.PublishTimeout();
                        expired.Add(subscription);

                        // An expired subscription with a waiting request sends a BadTimeout status
                        // message. Without one, it is deleted without a message.
                        if (request != null)
                        {
                            NotificationMessage message = subscription.NewStatusMessage(StatusCodes.BadTimeout);
                            toPublish.Add(new KeyValuePair<QueuedRequest, PublishCallbackData>(request, new PublishCallbackData(subscription, request.Results, message)));
                        }

                        continue;
                    }

                    if (request != null)
                    {
                        toPublish.Add(new KeyValuePair<QueuedRequest, PublishCallbackData>(request, new PublishCallbackData(subscription, request.Results, null)));
                    }
                }

                // Requests are completed only after m_lock is released. Expired subscriptions are
                // deleted last, after their BadTimeout status message has been handed to
                // EndPublish.
                foreach (QueuedRequest request in timedOut)
                {
                    CompleteWithError(request, StatusCodes.BadTimeout);
                }

                foreach (KeyValuePair<QueuedRequest, PublishCallbackData> entry in toPublish)
                {
                    Complete(entry.Key, entry.Value);
                }

                foreach (Subscription subscription in expired)
                {
                    subscription.Delete(m_server.DefaultRequestContext);
                    m_server.UpdateSubscriptionDiagnostics(m_server.DefaultRequestContext, false, GetPublishingIntervalCount());
                    SubscriptionDeleted?.Invoke(subscription, true);
                }
            }
            catch (Exception e)
            {
                TraceBase<TraceServerModuleInfo>.Error(e, "Unexpected error in the publishing timer.");
            }
            finally
            {
                // The flag is reset in finally, so an exception in one pass cannot stop every
                // later tick.
                Interlocked.Exchange(ref m_timerBusy, 0);
            }
        }

        /// <summary>
        /// Answers a queued publish request with the message of a subscription.
        /// </summary>
        private void Complete(QueuedRequest request, PublishCallbackData data)
        {
            try
            {
                // Errors are logged because the callers (the timer, Shutdown, session events) have
                // no client to report them to.
                m_server.EndPublish(request.Context, request.Incoming, StatusCodes.Good, data, true);
            }
            catch (Exception e)
            {
                TraceBase<TraceServerModuleInfo>.Error(e, "Could not complete a publish request.");
            }
        }

        /// <summary>
        /// Answers a queued publish request with an error.
        /// </summary>
        private void CompleteWithError(QueuedRequest request, uint error)
        {
            try
            {
                m_server.EndPublish(request.Context, request.Incoming, error, null, true);
            }
            catch (Exception e)
            {
                TraceBase<TraceServerModuleInfo>.Error(e, "Could not complete a publish request.");
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Returns the publish queue of a session, created on first use (call under m_lock).
        /// </summary>
        private SessionPublishQueue GetQueue(Session session)
        {
            SessionPublishQueue queue = null;

            if (!m_queues.TryGetValue(session, out queue))
            {
                // An existing queue is returned unchanged, so repeated SessionOpened or
                // SessionActivated calls keep the queued requests.
                m_queues[session] = queue = new SessionPublishQueue();
            }

            return queue;
        }

        /// <summary>
        /// The number of different publishing intervals in use.
        /// </summary>
        private uint GetPublishingIntervalCount()
        {
            lock (m_lock)
            {
                // Intervals of 100, 100 and 500 give a count of 2.
                return (uint)m_subscriptions.Values.Where(s => s != null).Select(s => s.PublishingInterval).Distinct().Count();
            }
        }

        /// <summary>
        /// Revises the timing of a subscription to the limits: the interval to [min, max] rounded up to the
        /// resolution, the keep-alive and lifetime to their time ranges, the lifetime to at least three keep-alives.
        /// </summary>
        private void ReviseSettings(
            double requestedPublishingInterval,
            uint requestedLifetimeCount,
            uint requestedMaxKeepAliveCount,
            out double revisedPublishingInterval,
            out uint revisedLifetimeCount,
            out uint revisedMaxKeepAliveCount)
        {
            double interval = requestedPublishingInterval;

            // A NaN compares false against the minimum, so it is tested explicitly. NaN and values
            // below the minimum both become MinPublishingInterval.
            if (Double.IsNaN(interval) || interval < m_limits.MinPublishingInterval)
            {
                interval = m_limits.MinPublishingInterval;
            }

            if (interval > m_limits.MaxPublishingInterval)
            {
                interval = m_limits.MaxPublishingInterval;
            }

            double resolution = m_limits.PublishingIntervalResolution;

            if (resolution > 0)
            {
                // With min 50, max 10000 and resolution 50, a requested 120 rounds up to 150.
                interval = Math.Ceiling(interval / resolution) * resolution;
            }

            if (interval <= 0)
            {
                // This ensures the divisions below never use a zero or negative interval.
                interval = (resolution > 0) ? resolution : 1;
            }

            revisedPublishingInterval = interval;

            // A requested count of 0 is treated as 1. The product is computed in double, so it
            // cannot overflow. With 150 ms and 10 keep-alives, this gives 1500 ms, then clamped to
            // the keep-alive range.
            double keepAlive = interval * Math.Max(requestedMaxKeepAliveCount, 1u);
            keepAlive = Math.Min(Math.Max(keepAlive, m_limits.MinKeepAliveInterval), m_limits.MaxKeepAliveInterval);
            revisedMaxKeepAliveCount = (uint)Math.Max(1, Math.Ceiling(keepAlive / interval));

            double lifetime = interval * Math.Max(requestedLifetimeCount, 1u);
            lifetime = Math.Min(Math.Max(lifetime, m_limits.MinLifetime), m_limits.MaxLifetime);
            // With 150 ms, 20 requested and MinLifetime 10000, the lifetime is raised to 10000 ms,
            // giving a count of ceil(66.7) = 67.
            revisedLifetimeCount = (uint)Math.Max(1, Math.Ceiling(lifetime / interval));

            // The ulong arithmetic keeps 3 times a count near UInt32.MaxValue from overflowing,
            // and the result is capped at UInt32.MaxValue. With 10 keep-alives, a lifetime count
            // of 20 becomes 30.
            if (revisedLifetimeCount < 3 * (ulong)revisedMaxKeepAliveCount)
            {
                revisedLifetimeCount = (uint)Math.Min(UInt32.MaxValue, 3 * (ulong)revisedMaxKeepAliveCount);
            }
        }

        /// <summary>
        /// Zero (no limit) or a value above the server's limit becomes the server's limit.
        /// </summary>
        private uint ReviseMaxNotificationsPerPublish(uint maxNotificationsPerPublish)
        {
            // With a limit of 1000: 0 becomes 1000, 5000 becomes 1000, and 200 stays 200.
            if (maxNotificationsPerPublish == 0 || maxNotificationsPerPublish > m_limits.MaxNotificationsPerPublish)
            {
                return m_limits.MaxNotificationsPerPublish;
            }

            return maxNotificationsPerPublish;
        }
        #endregion

        #region Private Classes
        /// <summary>
        /// A publish request waiting for a subscription with notifications.
        /// </summary>
        private class QueuedRequest
        {
            public QueuedRequest(RequestContext context, IEndpointIncomingRequest incoming, StatusCodeCollection results)
            {
                Context = context;
                Incoming = incoming;
                Results = results;
            }

            public RequestContext Context { get; }
            public IEndpointIncomingRequest Incoming { get; }
            public StatusCodeCollection Results { get; }
        }

        /// <summary>
        /// What a queued request is completed with: the subscription, the acknowledgement results
        /// and, for status changes, the message to send.
        /// </summary>
        private class PublishCallbackData
        {
            public PublishCallbackData(Subscription subscription, StatusCodeCollection results, NotificationMessage statusMessage)
            {
                Subscription = subscription;
                Results = results;
                StatusMessage = statusMessage;
            }

            public Subscription Subscription { get; }
            public StatusCodeCollection Results { get; }
            public NotificationMessage StatusMessage { get; }
        }

        /// <summary>
        /// The publish requests of a session and its subscriptions waiting for one.
        /// </summary>
        private class SessionPublishQueue
        {
            /// <summary>
            /// Requests is ordered oldest first. Ready holds subscriptions that have notifications
            /// but found no request waiting.
            /// </summary>
            public List<QueuedRequest> Requests { get; } = new List<QueuedRequest>();
            public List<Subscription> Ready { get; } = new List<Subscription>();

            /// <summary>
            /// Takes the oldest request that the client has not cancelled.
            /// </summary>
            public QueuedRequest TakeRequest()
            {
                while (Requests.Count > 0)
                {
                    QueuedRequest request = Requests[0];
                    Requests.RemoveAt(0);

                    // Requests the client cancelled are discarded here without a response.
                    if (request.Context.OperationStatus != StatusCodes.BadRequestCancelledByClient)
                    {
                        return request;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// The arguments of a condition refresh run on the thread pool.
        /// </summary>
        private class ConditionRefreshData
        {
            public ConditionRefreshData(RequestContext context, Subscription subscription, uint? monitoredItemId)
            {
                Context = context;
                Subscription = subscription;
                MonitoredItemId = monitoredItemId;
            }

            public RequestContext Context { get; }
            public Subscription Subscription { get; }
            public uint? MonitoredItemId { get; }
        }
        #endregion

        #region Private Fields
        /// <summary>
        /// m_lock guards m_subscriptions, m_queues and the Requests and Ready lists of every queue.
        /// </summary>
        private readonly object m_lock = new object();
        private readonly ServerManager m_server;
        private readonly SubscriptionLimits m_limits;
        private readonly Dictionary<uint, Subscription> m_subscriptions;
        private readonly Dictionary<Session, SessionPublishQueue> m_queues;
        private Timer m_publishTimer;
        private int m_timerBusy;
        private long m_lastSubscriptionId;
        #endregion
    }
}
