/*
 * Manages one session-owned subscription: it holds monitored items, decides on each timer tick
 * whether a publish is due, and turns queued notifications into sequence-numbered messages that it
 * keeps for republish and acknowledgement. Each monitored item sits in exactly one of three linked
 * lists: waiting to collect, ready to publish, or to be checked again after publishing. The map
 * from server id to list node lets callers find an item and see which list holds it. Creating,
 * modifying, changing the mode of and deleting items are two-step operations: a Begin call on an
 * IO or event manager, then a matching Complete method here. Shared state is guarded by m_lock;
 * the diagnostics model is locked separately and, in this class, only inside m_lock or on its own.
 * Delete and PublishTimeout set an expired flag, after which Publish returns null and session
 * checks throw.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    /// <summary>
    /// A subscription owned by a session.
    /// </summary>
    public class Subscription : IDisposable
    {
        #region Private Fields
        /// <summary>
        /// Guards the item lists, the counters, the sent-message queue and the session reference.
        /// Methods here take the m_diagnostics lock inside this one or on its own, and never take
        /// this lock while holding m_diagnostics.
        /// </summary>
        private readonly object m_lock = new object();
        private readonly ServerManager m_server;
        /// <summary>
        /// Not readonly because Transfer moves the subscription to the calling session.
        /// VerifySession compares the request's session against this reference.
        /// </summary>
        private Session m_session;
        private readonly SubscriptionLimits m_limits;
        private readonly uint m_id;
        private double m_publishingInterval;
        private uint m_maxLifetimeCount;
        private uint m_maxKeepAliveCount;
        private uint m_maxNotificationsPerPublish;
        private bool m_publishingEnabled;
        private byte m_priority;
        /// <summary>
        /// Tick count taken once at construction. Every later timer computation measures
        /// milliseconds from this baseline, so the baseline itself never moves.
        /// </summary>
        private readonly long m_publishTimerBaseline;
        /// <summary>
        /// Next deadline in milliseconds after the baseline. It starts at one publishing interval
        /// and moves forward only in whole intervals, in PublishTimerExpired or Modify.
        /// </summary>
        private long m_publishTimerExpiry;
        /// <summary>
        /// Number of timer expiries since the last message was returned. Publish sets it back to
        /// zero; once it reaches m_maxKeepAliveCount, a keep-alive is due.
        /// </summary>
        private uint m_keepAliveCounter;
        /// <summary>
        /// Number of expiries that passed while a publish was already owed and none arrived. When
        /// it reaches m_maxLifetimeCount, the timer reports Expired.
        /// </summary>
        private uint m_lifetimeCounter;
        /// <summary>
        /// Set when the timer reports that notifications are available, or when more messages from
        /// a burst remain. Publish clears it before building the next message.
        /// </summary>
        private bool m_waitingForPublish;
        /// <summary>
        /// Copied from the last Publish. When it is true and queued messages remain,
        /// PublishTimerExpired reports WaitingForPublish without touching any counter.
        /// </summary>
        private bool m_moreNotifications;
        /// <summary>
        /// Retransmission queue. Entries below m_lastSentMessage have been handed out and are not
        /// yet acknowledged. Entries from that index onward were built but not yet returned.
        /// Republish and Acknowledge search this list.
        /// </summary>
        private readonly List<NotificationMessage> m_sentMessages;
        /// <summary>
        /// Index of the next queued message to return. Acknowledge keeps it pointing at the same
        /// message when it removes an earlier entry.
        /// </summary>
        private int m_lastSentMessage;
        /// <summary>
        /// Next sequence number to stamp. It is held as a long and cast to uint when written into a
        /// message or into diagnostics.
        /// </summary>
        private long m_sequenceNumber;
        /// <summary>
        /// Capacity of m_sentMessages, taken from the limits at construction. InnerPublish trims
        /// new and old messages so the queue stays within it.
        /// </summary>
        private readonly uint m_maxMessageCount;
        /// <summary>
        /// Server item id mapped to the item's linked-list node. node.List shows which of the three
        /// lists currently holds the item. A null Value is reported as BadNotSupported by
        /// SetTriggering.
        /// </summary>
        private readonly Dictionary<uint, LinkedListNode<MonitoredItem>> m_monitoredItems;
        /// <summary>
        /// Items with nothing known to be ready. New items start here, and an item whose
        /// ReadyToPublishFlag is clear returns here after publishing.
        /// </summary>
        private readonly LinkedList<MonitoredItem> m_itemsToCollect;
        /// <summary>
        /// Items that reported they are ready through OnReadyToPublish, or that were requeued by
        /// ResendData or Transfer. InnerPublish drains this list first.
        /// </summary>
        private readonly LinkedList<MonitoredItem> m_itemsToPublish;
        /// <summary>
        /// Items that published but still have ReadyToPublishFlag set. They are offered again on
        /// the next publish, after m_itemsToPublish.
        /// </summary>
        private readonly LinkedList<MonitoredItem> m_itemsToCheckAndPublish;
        private NodeId m_subscriptionNodeId;
        private SubscriptionDiagnosticsModel m_diagnostics;
        /// <summary>
        /// True only while ConditionRefresh or ConditionRefresh2 is calling the node manager. The
        /// validate methods reject a second refresh while it is set.
        /// </summary>
        private bool m_refreshInProgress;
        /// <summary>
        /// Set by Delete or PublishTimeout and never cleared. It makes Publish return null and both
        /// session checks throw BadSubscriptionIdInvalid.
        /// </summary>
        private bool m_expired;
        #endregion
        #region Constructors, Destructor, Initialization
        /// <summary>
        /// Initializes the object with default values.
        /// </summary>
        public Subscription(ServerManager server, Session session, SubscriptionLimits limits, uint subscriptionId, double publishingInterval, uint maxLifetimeCount, uint maxKeepAliveCount, uint maxNotificationsPerPublish, byte priority, bool publishingEnabled)
        {
            // Server, session and limits are dereferenced later in the constructor, so a null here
            // would fail part-way through; they are checked before anything is built.
            if (server == null) throw new ArgumentNullException("server");
            if (session == null) throw new ArgumentNullException("session");
            if (limits == null) throw new ArgumentNullException("limits");
            m_server = server;
            m_session = session;
            m_limits = limits;
            m_id = subscriptionId;
            m_publishingInterval = publishingInterval;
            m_maxLifetimeCount = maxLifetimeCount;
            m_maxKeepAliveCount = maxKeepAliveCount;
            m_maxNotificationsPerPublish = maxNotificationsPerPublish;
            m_publishingEnabled = publishingEnabled;
            m_priority = priority;
            // All later expiry checks subtract this baseline from the current tick count, so
            // deadlines are small offsets rather than absolute tick values.
            m_publishTimerBaseline = Utils.GetTickCount();
            // The first deadline is one interval after the baseline. The fractional part of the
            // interval is dropped, so 250.7 ms gives a deadline of 250.
            m_publishTimerExpiry = (long)publishingInterval;
            // Starting one below the maximum makes the first timer expiry reach the keep-alive
            // threshold. With a maximum of 10, the counter starts at 9, the first expiry raises it
            // to 10, and a keep-alive message is sent straight away.
            m_keepAliveCounter = maxKeepAliveCount - 1;
            m_lifetimeCounter = 0;
            m_waitingForPublish = false;
            // The queue capacity is fixed now; later changes to the limits object do not resize an
            // existing subscription.
            m_maxMessageCount = limits.MaxMessageQueueSize;
            m_sentMessages = new List<NotificationMessage>();
            m_monitoredItems = new Dictionary<uint, LinkedListNode<MonitoredItem>>();
            m_itemsToCollect = new LinkedList<MonitoredItem>();
            m_itemsToCheckAndPublish = new LinkedList<MonitoredItem>();
            m_itemsToPublish = new LinkedList<MonitoredItem>();
            m_refreshInProgress = false;
            // Sequence numbering starts at 1. Acknowledge treats an unknown number 0 as invalid
            // rather than unknown.
            m_sequenceNumber = 1;

            // create the diagnostics object.
            m_diagnostics = new SubscriptionDiagnosticsModel(m_server);
            // The diagnostics model starts as a copy of the creation parameters with every counter
            // at zero. Later methods update it under lock(m_diagnostics).
            m_diagnostics.SessionId = m_session.Id;
            m_diagnostics.SubscriptionId = m_id;
            m_diagnostics.Priority = priority;
            m_diagnostics.PublishingInterval = publishingInterval;
            m_diagnostics.MaxKeepAliveCount = maxKeepAliveCount;
            m_diagnostics.MaxLifetimeCount = maxLifetimeCount;
            m_diagnostics.MaxNotificationsPerPublish = maxNotificationsPerPublish;
            m_diagnostics.PublishingEnabled = publishingEnabled;
            m_diagnostics.ModifyCount = 0;
            m_diagnostics.EnableCount = 0;
            m_diagnostics.DisableCount = 0;
            m_diagnostics.RepublishRequestCount = 0;
            m_diagnostics.RepublishMessageRequestCount = 0;
            m_diagnostics.RepublishMessageCount = 0;
            m_diagnostics.TransferRequestCount = 0;
            m_diagnostics.TransferredToSameClientCount = 0;
            m_diagnostics.TransferredToAltClientCount = 0;
            m_diagnostics.PublishRequestCount = 0;
            m_diagnostics.DataChangeNotificationsCount = 0;
            m_diagnostics.EventNotificationsCount = 0;
            m_diagnostics.NotificationsCount = 0;
            m_diagnostics.LatePublishRequestCount = 0;
            m_diagnostics.CurrentKeepAliveCount = 0;
            m_diagnostics.CurrentLifetimeCount = 0;
            m_diagnostics.UnacknowledgedMessageCount = 0;
            m_diagnostics.DiscardedMessageCount = 0;
            m_diagnostics.MonitoredItemCount = 0;
            m_diagnostics.DisabledMonitoredItemCount = 0;
            m_diagnostics.MonitoringQueueOverflowCount = 0;
            m_diagnostics.EventQueueOverflowCount = 0;
            // Mirrors the counter so diagnostics show the number the next message will carry.
            m_diagnostics.NextSequenceNumber = (uint)m_sequenceNumber;

            // The diagnostics node is named after the subscription id and placed under the
            // server-wide subscription diagnostics array.
            var settings = new AddNodeSettings()
            {
                BrowseName = (QualifiedName)m_id.ToString(),
                ParentNodeId = VariableIds.Server_ServerDiagnostics_SubscriptionDiagnosticsArray,
                ReferenceTypeId = ReferenceTypeIds.HasComponent,
                TypeDefinitionId = VariableTypeIds.SubscriptionDiagnosticsType,
                Attributes = new VariableAttributes()
            };

            // The new node's id is kept in m_subscriptionNodeId. Delete removes the node by this
            // id, and Transfer re-parents it.
            m_server.RootNodeManager.AddNode(server.DefaultRequestContext, settings, out m_subscriptionNodeId);
            // The returned handle is stored on the model because Delete needs it to unlink the
            // model before it deletes the node.
            m_diagnostics.ModelHandle = m_server.RootNodeManager.LinkModelToNode(m_subscriptionNodeId, m_diagnostics, null, null, 1000, false);            
            // A second reference makes the same node a component of the owning session's
            // diagnostics array. Transfer moves this reference when ownership changes.
            m_server.RootNodeManager.AddReference(server.DefaultRequestContext, m_session.SubscriptionDiagnosticsArrayNodeId, ReferenceTypeIds.HasComponent, false, m_subscriptionNodeId, true);

            // The core node manager is used to copy the session's permissions onto the
            // subscription's diagnostics node.
            CoreNodeManager coreNodeManager = m_server.RootNodeManager.CoreNodeManager;

            // Assign a role permissions to the subscrption based on the assign role permissions of the session.
            coreNodeManager.SetNodePermissions(m_subscriptionNodeId, coreNodeManager.GetNodePermission(m_session.Id), true);
        }
        #endregion

        #region IDisposable Members
        /// <summary>
        /// Frees the resources held by the subscription.
        /// </summary>
        public void Dispose()
        {
            // Dispose only clears the in-memory collections. Removing the diagnostics node and
            // stopping monitoring are done by Delete, not here.
            Dispose(true);

            // If we pass true, we don't need the finalizer, so suppress it
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// An overrideable version of the Dispose.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Only the managed lists are released, and only on an explicit Dispose. A finalizer
            // call does nothing in this class.
            if (disposing)
            {
                // The lists are cleared under m_lock so a concurrent timer tick or publish does
                // not walk a list while it is being emptied.
                lock (m_lock)
                {
                    m_monitoredItems.Clear();
                    m_sentMessages.Clear();
                    m_itemsToCollect.Clear();
                    m_itemsToCheckAndPublish.Clear();
                    m_itemsToPublish.Clear();
                }
            }
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The communication session that owns the subscription.
        /// </summary>
        public Session Session
        {
            // Read without m_lock, unlike SessionId below, so it can race with Transfer replacing
            // the session.
            get { return m_session; }
        }

        /// <summary>
        /// The identifier assigned to the subscription.
        /// </summary>
        public uint Id
        {
            get { return m_id; }
        }

        /// <summary>
        /// The identifier assigned to the session.
        /// </summary>
        public NodeId SessionId
        {
            get
            {
                // Takes the lock so the session reference cannot change between the null check and
                // reading Id.
                lock (m_lock)
                {
                    if (m_session == null)
                    {
                        return null;
                    }

                    return m_session.Id;
                }
            }
        }

        /// <summary>
        /// A lock to use when accessing the subscription diagnostics.
        /// </summary>
        public object DiagnosticsLock
        {
            // Returns the diagnostics model itself. External code that locks this object
            // synchronizes with the lock(m_diagnostics) blocks in this class.
            get { return m_diagnostics; }
        }

        /// <summary>
        /// The subscription diagnostics associated with the subscription.
        /// </summary>
        public SubscriptionDiagnosticsModel Diagnostics
        {
            get { return m_diagnostics; }
        }

        /// <summary>
        /// The publishing interval.
        /// </summary>
        public double PublishingInterval
        {
            // The interval can change in Modify, so the read is done under the lock.
            get { lock (m_lock) { return m_publishingInterval; } }
        }

        /// <summary>
        /// The number of monitored items assigned to the subscription.
        /// </summary>
        public int MonitoredItemCount
        {
            // This is the size of the id map, which includes items whose creation has not
            // completed yet. The diagnostics MonitoredItemCount counts only completed items.
            get { lock (m_lock) { return m_monitoredItems.Count; } }
        }

        /// <summary>
        /// The priority assigned to the subcription.
        /// </summary>
        public byte Priority
        {
            // Read without locking; Modify can change it.
            get { return m_priority; }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Deletes the subscription on the server.
        /// </summary>
        public void Delete(RequestContext context)
        {
            // Trace calls at entry and in the finally block bracket the whole operation, including
            // the early-exit paths.
            if (TraceServerModuleInfo.IncludeProgramFlow)
            {
                TraceServerModuleInfo.ProgramFlow("=> Subscription.Delete");
            }

            // Any exception from node removal or from the managers is logged in the catch block
            // and not rethrown, so callers see Delete as completing.
            try
            {
                // signal the publish thread to expire the subscription.
                m_expired = true;

                // delete the diagnostics object.
                m_server.RootNodeManager.UnlinkModelFromNode(m_subscriptionNodeId, m_diagnostics.ModelHandle);
                // The diagnostics node is removed before the items are stopped. It is deleted with
                // the request context owned by the server, not the caller's context.
                m_server.RootNodeManager.DeleteNode(m_server.DefaultRequestContext, m_subscriptionNodeId, true);

                // stop monitored items.
                List<MonitoredItemHandle> monitoredItems = new List<MonitoredItemHandle>();

                // Handles are gathered under the lock, but the managers are called after the lock
                // is released, so slow manager calls do not block publishing.
                lock (m_lock)
                {
                    // Each list is emptied one node at a time, and each removed item's handle is
                    // kept for the stop calls below.
                    while (m_itemsToCollect.Count > 0)
                    {
                        LinkedListNode<MonitoredItem> node = m_itemsToCollect.First;
                        m_itemsToCollect.RemoveFirst();
                        monitoredItems.Add(node.Value.ItemHandle);
                    }

                    while (m_itemsToCheckAndPublish.Count > 0)
                    {
                        LinkedListNode<MonitoredItem> node = m_itemsToCheckAndPublish.First;
                        m_itemsToCheckAndPublish.RemoveFirst();
                        monitoredItems.Add(node.Value.ItemHandle);
                    }

                    while (m_itemsToPublish.Count > 0)
                    {
                        LinkedListNode<MonitoredItem> node = m_itemsToPublish.First;
                        m_itemsToPublish.RemoveFirst();
                        monitoredItems.Add(node.Value.ItemHandle);
                    }

                    // Every mapped item is flagged as deleted. InnerPublishList then drops it from
                    // any triggering item's list of triggered items.
                    foreach (LinkedListNode<MonitoredItem> node in m_monitoredItems.Values)
                    {
                        node.Value.Deleted = true;
                    }

                    // Emptying the map makes the Complete callbacks for these items return
                    // BadUnexpectedError, because they can no longer find the items.
                    m_monitoredItems.Clear();
                }

                // stop monitoring on each item.
                List<MonitoredItemOperationHandle> operationHandles = new List<MonitoredItemOperationHandle>(monitoredItems.Count);
                // One transaction is opened per manager and shared by all of that manager's items.
                // The two dictionaries record which transaction belongs to which manager.
                Dictionary<IIOManager, TransactionHandle> ioManagerTransactions = new Dictionary<IIOManager, TransactionHandle>();
                Dictionary<IEventManager, TransactionHandle> eventManagerTransactions = new Dictionary<IEventManager, TransactionHandle>();

                // ii is the position in the handle list. It is stored as the operation's Index so
                // results can be matched back to items.
                for (int ii = 0; ii < monitoredItems.Count; ii++)
                {
                    MonitoredItemHandle monitoredItem = monitoredItems[ii];

                    // A null handle is skipped.
                    if (monitoredItem == null)
                    {
                        continue;
                    }

                    // Data variables go through the IO manager, and all other item types go
                    // through the event manager.
                    if (monitoredItem.ItemType == MonitoredItemType.DataVariable)
                    {
                        TransactionHandle transaction = default(TransactionHandle);

                        // A transaction is opened only the first time a given IO manager is seen.
                        // Later items with the same manager reuse it.
                        if (!ioManagerTransactions.TryGetValue(monitoredItem.IOManager, out transaction))
                        {
                            // The total item count is passed as the expected operation count. If
                            // the begin call fails, the item is skipped. Nothing is stored for
                            // that manager, so the next item using it tries to begin again.
                            if (StatusCode.IsBad(monitoredItem.IOManager.BeginDataTransaction(
                                context,
                                (uint)monitoredItems.Count,
                                0,
                                TimestampsToReturn.Neither,
                                TransactionType.DeleteMonitoredItems,
                                new StopMonitoringCompleteEventHandler(OnDeleteMonitoredItemsComplete),
                                null,
                                out transaction)))
                            {
                                continue;
                            }

                            ioManagerTransactions.Add(monitoredItem.IOManager, transaction);
                        }

                        // The operation handle carries the item, its index and its manager's
                        // transaction into the stop call below.
                        operationHandles.Add(new MonitoredItemOperationHandle(monitoredItem)
                        {
                            Index = ii,
                            Transaction = transaction
                        });
                    }
                    else
                    {
                        TransactionHandle transaction = default(TransactionHandle);

                        // Same per-manager transaction scheme as above, using the event manager's
                        // own begin call.
                        if (!eventManagerTransactions.TryGetValue(monitoredItem.EventManager, out transaction))
                        {
                            if (StatusCode.IsBad(monitoredItem.EventManager.BeginEventTransaction(
                                context,
                                (uint)monitoredItems.Count,
                                TransactionType.DeleteMonitoredItems,
                                new StopMonitoringCompleteEventHandler(OnDeleteMonitoredItemsComplete),
                                null,
                                out transaction)))
                            {
                                continue;
                            }

                            eventManagerTransactions.Add(monitoredItem.EventManager, transaction);
                        }

                        operationHandles.Add(new MonitoredItemOperationHandle(monitoredItem)
                        {
                            Index = ii,
                            Transaction = transaction
                        });
                    }
                }

                // All operations are begun before any transaction is finished, so each manager
                // receives its whole batch inside one transaction.
                if (operationHandles.Count > 0)
                {
                    for (int ii = 0; ii < operationHandles.Count; ii++)
                    {
                        MonitoredItemOperationHandle operationHandle = operationHandles[ii];

                        // A handle with no event manager is stopped through its IO manager;
                        // otherwise the event manager stops it.
                        if (operationHandle.EventManager == null)
                        {
                            operationHandle.IOManager.BeginStopDataMonitoring(operationHandle);
                        }
                        else
                        {
                            operationHandle.EventManager.BeginStopEventMonitoring(operationHandle);
                        }
                    }
                }

                // Finishing each transaction lets the manager complete the batch. The manager then
                // reports back through OnDeleteMonitoredItemsComplete.
                foreach (KeyValuePair<IIOManager, TransactionHandle> transaction in ioManagerTransactions)
                {
                    transaction.Key.FinishDataTransaction(transaction.Value);
                }

                foreach (KeyValuePair<IEventManager, TransactionHandle> transaction in eventManagerTransactions)
                {
                    transaction.Key.FinishEventTransaction(transaction.Value);
                }
            }
            catch (Exception e)
            {
                // The error is logged with the exception, and the program-flow trace in finally
                // still records the exit.
                TraceServerInternalModuleInfo.Error(e, "Delete subscription failed.");
            }
            finally
            {
                if (TraceServerModuleInfo.IncludeProgramFlow)
                {
                    TraceServerModuleInfo.ProgramFlow("<= Subscription.Delete");
                }
            }
        }

        /// <summary>
        /// Called when the delete monitored items operation completed.
        /// </summary>
        private void OnDeleteMonitoredItemsComplete(MonitoredItemOperationHandle operationHandle, object callbackData, StatusCode result, bool doNotBlockThread)
        {
            // This is the completion callback given to both begin-transaction calls in Delete. It
            // only traces, because Delete has already removed the items from every list and from
            // the map.
            if (TraceServerModuleInfo.IncludeProgramFlow)
            {
                TraceServerModuleInfo.ProgramFlow("=> Subscription.OnDeleteMonitoredItemsComplete");
            }

            try
            {
                // do nothing.
            }
            finally
            {
                if (TraceServerModuleInfo.IncludeProgramFlow)
                {
                    TraceServerModuleInfo.ProgramFlow("<= Subscription.OnDeleteMonitoredItemsComplete");
                }
            }
        }

        /// <summary>
        /// Called when the publishing timer expires.
        /// </summary>
        public PublishingState PublishTimerExpired()
        {
            // Called on every timer tick. It returns Idle, WaitingForPublish,
            // NotificationsAvailable or Expired, and it changes counters only when a deadline has
            // actually passed.
            lock (m_lock)
            {
                // lazy calculation needed to detect timer expiration.
                long delta = Utils.GetTickCount() - m_publishTimerBaseline;

                // check if sent messages are still waiting to be fetched.
                if (m_moreNotifications && m_lastSentMessage < m_sentMessages.Count)
                {
                    return PublishingState.WaitingForPublish;
                }

                // check if the timer has not expired yet.
                if (m_publishTimerExpiry >= delta)
                {
                    // still waiting for a publish request.
                    if (m_waitingForPublish)
                    {
                        // A publish is still owed from an earlier tick, so the caller is told to
                        // keep waiting.
                        return PublishingState.WaitingForPublish;
                    }

                    return PublishingState.Idle;
                }

                // advance the timer past the current time.
                while (m_publishTimerExpiry < delta)
                {
                    m_publishTimerExpiry += (long)m_publishingInterval;
                }

                // update the counters.
                if (m_waitingForPublish)
                {
                    m_lifetimeCounter++;

                    lock (m_diagnostics)
                    {
                        m_diagnostics.LatePublishRequestCount++;
                        m_diagnostics.CurrentLifetimeCount = m_lifetimeCounter;
                    }

                    // Example: with a maximum of 3, the third late expiry in a row without a
                    // Publish or other request returns Expired.
                    if (m_lifetimeCounter >= m_maxLifetimeCount)
                    {
                        return PublishingState.Expired;
                    }
                }

                // update the counter.
                m_keepAliveCounter++;

                lock (m_diagnostics)
                {
                    m_diagnostics.CurrentKeepAliveCount = m_keepAliveCounter;
                }

                // check if there are unpublished notifications.
                if (m_publishingEnabled && m_session != null)
                {
                    // check for ready to publish items.
                    LinkedListNode<MonitoredItem> current = m_itemsToPublish.First;
                    // useSafeMode ends up true as soon as any item in either list reports
                    // IsReadyToPublish. Scanning stops at the first such item.
                    bool useSafeMode = false;

                    while (current != null)
                    {
                        // previous holds the following node before the current one is examined.
                        // The walk only reads items and does not move them.
                        LinkedListNode<MonitoredItem> previous = current.Next;

                        if (current.Value.IsReadyToPublish)
                        {
                            useSafeMode = true;
                            break;
                        }

                        current = previous;
                    }

                    if (!useSafeMode)
                    {
                        // The check-and-publish list is scanned only if the publish list has no
                        // ready item.
                        current = m_itemsToCheckAndPublish.First;

                        while (current != null)
                        {
                            LinkedListNode<MonitoredItem> previous = current.Next;

                            if (current.Value.IsReadyToPublish)
                            {
                                useSafeMode = true;
                                break;
                            }

                            current = previous;
                        }
                    }

                    // notifications available.
                    if (useSafeMode)
                    {
                        // Marking that a publish is owed makes later expiries count against the
                        // lifetime until Publish clears the flag.
                        m_waitingForPublish = true;
                        return PublishingState.NotificationsAvailable;
                    }
                }

                // check for keep alive.
                if (m_keepAliveCounter >= m_maxKeepAliveCount)
                {
                    m_waitingForPublish = true;
                    return PublishingState.NotificationsAvailable;
                }

                // no action required.
                return PublishingState.Idle;
            }
        }

        /// <summary>
        /// Called when the session associated with the subscription is closed.
        /// </summary>
        public void SessionClosed()
        {
            // update diagnostics.
            lock (m_diagnostics)
            {
                // Only the diagnostics entry is cleared. m_session still refers to the closed
                // session until Transfer replaces it, so requests from another session keep
                // failing VerifySession.
                m_diagnostics.SessionId = null;
            }
        }

        /// <summary>
        /// Called when the server receives a call to the ResendData method.
        /// </summary>
        public void ResendData(RequestContext context)
        {
            // The ownership check is done first so a different session gets BadUserAccessDenied
            // and no item is touched.
            lock (m_lock)
            {
                VerifySession_ThrowUserAccessDenied(context);

                // Every item requeues its last value. Nodes in the collect or check lists move to
                // the publish list, and nodes already there stay where they are.
                foreach (var item in m_monitoredItems.Values)
                {
                    // The requeued value is picked up by the next InnerPublishList pass over the
                    // publish list.
                    item.Value.RequeueLastValue();

                    if (item.List == m_itemsToCollect)
                    {
                        item.List.Remove(item);
                        m_itemsToPublish.AddLast(item);
                    }

                    if (item.List == m_itemsToCheckAndPublish)
                    {
                        item.List.Remove(item);
                        m_itemsToPublish.AddLast(item);
                    }
                }
            }
        }
        /// <summary>
        /// Called when the server receives a call to the TransferSubscriptions method.
        /// </summary>
        public TransferResult Transfer(RequestContext context, bool sendInitialValues)
        {
            // target collects the sequence numbers still held for republish. It is returned with
            // its default status if every check passes.
            TransferResult target = new TransferResult();

            // A caller without a session identity cannot take over any subscription.
            if (context.Session == null || context.Session.Identity == null)
            {
                return new TransferResult() { StatusCode = StatusCodes.BadUserAccessDenied };
            }

            bool sameClient = false;
            NodeId oldParentId = null;

            lock (m_lock)
            {
                // The ownership checks run only when a current owner exists. The owner must not be
                // anonymous, and the display names must match.
                if (m_session != null)
                {
                    if (m_session.Identity == null || m_session.Identity.TokenType == UserTokenType.Anonymous)
                    {
                        return new TransferResult() { StatusCode = StatusCodes.BadUserAccessDenied };
                    }

                    if (context.Session.Identity.DisplayName != m_session.Identity.DisplayName)
                    {
                        return new TransferResult() { StatusCode = StatusCodes.BadUserAccessDenied };
                    }

                    // check for same client.
                    if (context.Session.ClientCertificate != null && m_session.ClientCertificate != null)
                    {
                        sameClient = context.Session.ClientCertificate.Thumbprint == m_session.ClientCertificate.Thumbprint;
                    }
                    else
                    {
                        sameClient = (context.Session.ClientCertificate == m_session.ClientCertificate);
                    }

                    // The old parent is remembered so the diagnostics node can be unlinked from
                    // the previous session after the lock is released.
                    oldParentId = m_session.SubscriptionDiagnosticsArrayNodeId;
                }

                // From here on, VerifySession accepts only the new session; the old one gets
                // BadSubscriptionIdInvalid.
                m_session = context.Session;

                // update available sequence numbers.
                for (int ii = 0; ii <= m_lastSentMessage && ii < m_sentMessages.Count; ii++)
                {
                    target.AvailableSequenceNumbers.Add(m_sentMessages[ii].SequenceNumber);
                }

                // queue all items for publishing.
                if (sendInitialValues)
                {
                    foreach (var item in m_monitoredItems.Values)
                    {
                        item.Value.RequeueLastValue();

                        if (item.List == m_itemsToCollect)
                        {
                            item.List.Remove(item);
                            m_itemsToPublish.AddLast(item);
                        }

                        if (item.List == m_itemsToCheckAndPublish)
                        {
                            item.List.Remove(item);
                            m_itemsToPublish.AddLast(item);
                        }
                    }

                    TraceServerModuleInfo.Error("PUBLISH TRANSFERRED {0}", this.Session.Id);
                }
            }

            // Node re-parenting happens outside m_lock. The old HasComponent link is removed
            // before the new session's array gets one.
            if (oldParentId != null)
            {
                m_server.RootNodeManager.DeleteReference(m_server.DefaultRequestContext, oldParentId, ReferenceTypeIds.HasComponent, false, m_subscriptionNodeId, true);
            }

            m_server.RootNodeManager.AddReference(m_server.DefaultRequestContext, m_session.SubscriptionDiagnosticsArrayNodeId, ReferenceTypeIds.HasComponent, false, m_subscriptionNodeId, true);

            // Counters record every transfer, split by whether the certificate check above found
            // the same client.
            lock (m_diagnostics)
            {
                m_diagnostics.SessionId = m_session.Id;
                m_diagnostics.TransferRequestCount++;

                if (sameClient)
                {
                    m_diagnostics.TransferredToSameClientCount++;
                }
                else
                {
                    m_diagnostics.TransferredToAltClientCount++;
                }
            }

            return target;
        }
        /// <summary>
        /// Called when a new publish request arrives.
        /// </summary>
        private void ResetKeepaliveCount()
        {
            // Callers hold m_lock. The diagnostics copy is updated under its own lock so readers
            // see a consistent value.
            m_keepAliveCounter = 0;

            lock (m_diagnostics)
            {
                m_diagnostics.CurrentKeepAliveCount = 0;
            }
        }

        /// <summary>
        /// Called when a valid request arrives for the subscription.
        /// </summary>
        private void ResetLifetimeCount()
        {
            // Called by every request that passes VerifySession. A client that keeps making
            // requests therefore never reaches the lifetime limit.
            m_lifetimeCounter = 0;

            lock (m_diagnostics)
            {
                m_diagnostics.CurrentLifetimeCount = 0;
            }
        }

        /// <summary>
        /// Handles an acknowledge request.
        /// </summary>
        public StatusCode Acknowledge(RequestContext context, uint sequenceNumber)
        {
            // The lifetime is reset after the session check, even if the sequence number turns out
            // to be unknown.
            lock (m_lock)
            {
                // verify the session has access to the subscription.
                VerifySession(context);

                // reset the lifetime counter.
                ResetLifetimeCount();

                // Search is linear over the retransmission queue. Only the first match is removed.
                for (int ii = 0; ii < m_sentMessages.Count; ii++)
                {
                    if (m_sentMessages[ii].SequenceNumber == sequenceNumber)
                    {
                        // Removing an entry before the cursor shifts later entries down, so the
                        // cursor moves with them. Example: queue [5, 6, 7] with the cursor at 2;
                        // acknowledging 5 moves the cursor to 1, and the queue becomes [6, 7], so
                        // the cursor still points at 7.
                        if (m_lastSentMessage > ii)
                        {
                            m_lastSentMessage--;
                        }

                        m_sentMessages.RemoveAt(ii);
                        return StatusCodes.Good;
                    }
                }

                // the sequence number was not found.
                if (sequenceNumber == 0)
                {
                    return StatusCodes.BadSequenceNumberInvalid;
                }

                return StatusCodes.BadSequenceNumberUnknown;
            }
        }

        /// <summary>
        /// Handles a publish request.
        /// </summary>
        public NotificationMessage Publish(RequestContext context, out UInt32Collection availableSequenceNumbers, out bool moreNotifications)
        {
            // Returns the next message, or null when the subscription has expired or nothing is
            // due. The out parameters report the held sequence numbers and whether more messages
            // are queued.
            if (context == null) throw new ArgumentNullException("context");

            NotificationMessage message = null;

            lock (m_lock)
            {
                moreNotifications = false;
                availableSequenceNumbers = null;

                // check if the subscription has expired.
                if (m_expired)
                {
                    return null;
                }

                try
                {
                    lock (m_diagnostics)
                    {
                        m_diagnostics.PublishRequestCount++;
                    }

                    // The owed-publish flag is cleared before building. InnerPublish sets it again
                    // when more messages of a burst remain.
                    m_waitingForPublish = false;
                    message = InnerPublish(context, out availableSequenceNumbers, out moreNotifications);

                    lock (m_diagnostics)
                    {
                        // The number of held sequence numbers reported to the client is also shown
                        // as the unacknowledged count.
                        m_diagnostics.UnacknowledgedMessageCount = (uint)availableSequenceNumbers.Count;
                    }
                }
                finally
                {
                    // Counters are reset only when a message is actually returned. If nothing is
                    // due or InnerPublish throws, message stays null and both counters keep their
                    // values.
                    if (message != null)
                    {
                        // set the keep alive count - must always send at least one notification message
                        // even if it contains not notification data.
                        ResetKeepaliveCount();
                        // Stored so PublishTimerExpired can tell that queued messages are still
                        // waiting to be fetched.
                        m_moreNotifications = moreNotifications;

                        // reset the lifetime count - must always send at least one notification message
                        // even if it contains not notification data.
                        ResetLifetimeCount();
                    }
                }
            }

            return message;
        }

        /// <summary>
        /// Called when a publish request is timed out.
        /// </summary>
        public void PublishTimeout()
        {
            // Trace of the interval and both counters against their maximums. The fields are read
            // without m_lock.
            System.Diagnostics.Trace.TraceError("PUBLISH TIMEOUT #{0} {1}ms LT={2}/{3} KA={4}/{5}", 
                m_id, m_publishingInterval, m_lifetimeCounter, m_maxLifetimeCount, m_keepAliveCounter, m_maxKeepAliveCount);

            // Only the flag is set. The next Publish returns null, and any other request fails
            // VerifySession.
            m_expired = true;
        }

        /// <summary>
        /// Creates a notification message that contains the status change event.
        /// </summary>
        public NotificationMessage NewStatusMessage(StatusCode status)
        {
            // Builds a message carrying only a status-change notification. It uses up a sequence
            // number, but the message is not added to m_sentMessages, so Republish cannot return
            // it.
            NotificationMessage message = null;

            lock (m_lock)
            {
                message = new NotificationMessage();

                message.SequenceNumber = (uint)m_sequenceNumber;
                message.PublishTime = DateTime.UtcNow;

                // The number is advanced under m_lock so no two messages get the same number.
                Utils.IncrementIdentifier(ref m_sequenceNumber);

                lock (m_diagnostics)
                {
                    m_diagnostics.NextSequenceNumber = (uint)m_sequenceNumber;
                }

                StatusChangeNotification notification = new StatusChangeNotification();

                // The status is wrapped in an ExtensionObject because notification data is a list
                // of encoded structures.
                notification.Status = status;
                message.NotificationData.Add(new ExtensionObject(notification));
            }

            return message;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Handles a publish request.
        /// </summary>
        private NotificationMessage InnerPublish(RequestContext context, out UInt32Collection availableSequenceNumbers, out bool moreNotifications)
        {
            // Throws for an expired subscription or a foreign session, before any message state
            // changes. Callers hold m_lock.
            VerifySession(context);

            // determine if a keep alive is required.
            bool requestKeepAlive = (m_keepAliveCounter >= m_maxKeepAliveCount);

            availableSequenceNumbers = new UInt32Collection();
            moreNotifications = false;

            // check if messages missed by a TransferSubscriptions
            if (m_lastSentMessage < m_sentMessages.Count)
            {
                // update available sequence numbers.
                for (int ii = 0; ii <= m_lastSentMessage && ii < m_sentMessages.Count; ii++)
                {
                    availableSequenceNumbers.Add(m_sentMessages[ii].SequenceNumber);
                }

                // More messages remain only if the returned one is not the last in the queue. The
                // same value is written to m_waitingForPublish so the timer keeps reporting
                // WaitingForPublish.
                moreNotifications = m_waitingForPublish = (m_lastSentMessage < m_sentMessages.Count - 1) ? true : false;

                return m_sentMessages[m_lastSentMessage++];
            }

            // collect the messages to send.
            List<NotificationMessage> messages = new List<NotificationMessage>();

            // insert notifications
            if (m_publishingEnabled)
            {
                // Start time for the delay trace below.
                DateTime start = DateTime.UtcNow;

                // get any pending notifications.
                Queue<EventFieldList> events = new Queue<EventFieldList>();
                Queue<MonitoredItemNotification> datachanges = new Queue<MonitoredItemNotification>();

                // collect new monitored data values.
                InnerPublishList(context, m_itemsToPublish, messages, events, datachanges);
                InnerPublishList(context, m_itemsToCheckAndPublish, messages, events, datachanges);

                // construct messages from the remaining notifications.
                while (events.Count + datachanges.Count > 0)
                {
                    int eventCount = events.Count;
                    int dataChangeCount = datachanges.Count;

                    // construct the message.
                    int notificationCount = 0;
                    // Each call takes notifications out of the queues, so the loop ends once both
                    // queues are empty.
                    NotificationMessage message = ConstructMessage(context, events, datachanges, out notificationCount);

                    // add the message to the collection being returned.
                    messages.Add(message);

                    // update diagnostics.
                    lock (m_diagnostics)
                    {
                        // Counters grow by how many entries left each queue for this message.
                        m_diagnostics.DataChangeNotificationsCount += (uint)(dataChangeCount - datachanges.Count);
                        m_diagnostics.EventNotificationsCount += (uint)(eventCount - events.Count);
                        m_diagnostics.NotificationsCount += (uint)notificationCount;
                    }
                }

                // Nothing to send and no keep-alive due: return null and leave the counters alone.
                if (!requestKeepAlive && messages.Count == 0)
                {
                    return null;
                }

                DateTime end = DateTime.UtcNow;
                // Elapsed milliseconds for the collection step. The ticks are divided by
                // TimeSpan.TicksPerMillisecond.
                double time = (end.Ticks - start.Ticks) / (double)TimeSpan.TicksPerMillisecond;

                // A trace is written only when collection took more than 200 ms.
                if (time > 200)
                {
                    TraceState(String.Format("PUBLISHING DELAY ({0}ms)", time));
                }
            }

            // send a keep alive with the latest sequence number.
            if (messages.Count == 0)
            {
                NotificationMessage message = new NotificationMessage();
                message.SequenceNumber = (uint)m_sequenceNumber;
                message.PublishTime = DateTime.UtcNow;

                // update available sequence numbers.
                for (int ii = 0; ii <= m_lastSentMessage && ii < m_sentMessages.Count; ii++)
                {
                    availableSequenceNumbers.Add(m_sentMessages[ii].SequenceNumber);
                }

                return message;
            }

            // ensure the queue does not overflow.
            if (messages.Count > m_maxMessageCount)
            {
                TraceServerModuleInfo.Error(
                    "WARNING: QUEUE OVERFLOW. Dropping {2} Messages. Increase MaxMessageQueueSize. SubId={0}, MaxMessageQueueSize={1}",
                    m_id,
                    m_maxMessageCount,
                    messages.Count - (int)m_maxMessageCount);

                messages.RemoveRange(0, messages.Count - (int)m_maxMessageCount);
            }

            // update the queue.
            if (m_sentMessages.Count >= m_maxMessageCount - messages.Count)
            {
                // update diagnostics.
                lock (m_diagnostics)
                {
                    m_diagnostics.DiscardedMessageCount += (uint)messages.Count;
                }

                // When the new messages fill the whole capacity, every held message is dropped.
                if (m_maxMessageCount <= messages.Count)
                {
                    TraceServerModuleInfo.Info("CLEARED DROPPED {0}", m_sentMessages.Count);
                    m_sentMessages.Clear();
                }
                else
                {
                    TraceServerModuleInfo.Info("CLEARED DROPPED {0}", m_sentMessages.Count);
                    // Otherwise only as many held messages as there are new ones are removed, and
                    // never more than are held.
                    m_sentMessages.RemoveRange(0, Math.Min(messages.Count, m_sentMessages.Count));
                }
            }

            // send the first message.
            m_lastSentMessage = m_sentMessages.Count;
            m_sentMessages.AddRange(messages);

            // More messages are reported when this publish produced more than one. The owed flag
            // makes the timer keep asking for publishes.
            moreNotifications = m_waitingForPublish = (messages.Count > 1) ? true : false;

            // update available sequence numbers.
            for (int ii = 0; ii <= m_lastSentMessage && ii < m_sentMessages.Count; ii++)
            {
                availableSequenceNumbers.Add(m_sentMessages[ii].SequenceNumber);
            }

            // The post-increment returns the first new message and moves the cursor to the next
            // queued one.
            return m_sentMessages[m_lastSentMessage++];
        }

        /// <summary>
        /// Collects notifications for items in the specified list.
        /// </summary>
        private void InnerPublishList(
            RequestContext context, 
            LinkedList<MonitoredItem> monitoredItemsToPublish, 
            List<NotificationMessage> messages, 
            Queue<EventFieldList> events, 
            Queue<MonitoredItemNotification> datachanges)
        {
            // Walks one list, asks each item for notifications, and moves items that produced any
            // out of the list. Queues are split into messages whenever they exceed the per-publish
            // limit.
            LinkedListNode<MonitoredItem> current = monitoredItemsToPublish.First;

            while (current != null)
            {
                // The following node is saved first because current may be moved to another list
                // below, which would change its Next.
                LinkedListNode<MonitoredItem> previous = current.Next;
                MonitoredItem monitoredItem = current.Value;

                bool found = true;

                // An item is asked for data changes first and for events only if it gave no data
                // changes. found records whether either call produced anything.
                if (!monitoredItem.Publish(context, datachanges))
                {
                    if (!monitoredItem.Publish(context, events))
                    {
                        found = false;
                    }
                }

                // An item that produced notifications leaves this list. If its ready flag is still
                // set it goes to the check list to be offered again; otherwise it goes back to the
                // collect list.
                if (found)
                {
                    monitoredItemsToPublish.Remove(current);

                    if (!current.Value.ReadyToPublishFlag)
                    {
                        m_itemsToCollect.AddLast(current);
                    }
                    else
                    {
                        m_itemsToCheckAndPublish.AddLast(current);
                    }
                }

                // check for triggered items.
                if (monitoredItem.TriggeredItems != null)
                {
                    List<MonitoredItem> itemsToRemove = null;

                    for (int ii = 0; ii < monitoredItem.TriggeredItems.Count; ii++)
                    {
                        // check for deleted items.
                        if (monitoredItem.TriggeredItems[ii].Deleted)
                        {
                            if (itemsToRemove == null)
                            {
                                itemsToRemove = new List<MonitoredItem>();
                            }

                            itemsToRemove.Add(monitoredItem.TriggeredItems[ii]);
                            continue;
                        }

                        // Same order as for the triggering item: data changes first, then events.
                        if (!monitoredItem.TriggeredItems[ii].Publish(context, datachanges))
                        {
                            monitoredItem.TriggeredItems[ii].Publish(context, events);
                        }
                    }

                    // remove
                    if (itemsToRemove != null)
                    {
                        for (int ii = 0; ii < itemsToRemove.Count; ii++)
                        {
                            // The first entry with the same reference is removed. The list is
                            // searched again for each deleted item.
                            for (int jj = 0; jj < monitoredItem.TriggeredItems.Count; jj++)
                            {
                                if (Object.ReferenceEquals(monitoredItem.TriggeredItems[jj], itemsToRemove[ii]))
                                {
                                    monitoredItem.TriggeredItems.RemoveAt(jj);
                                    break;
                                }
                            }
                        }
                    }
                }

                // Zero means no per-publish limit, so no splitting happens here.
                if (m_maxNotificationsPerPublish > 0)
                {
                    // At most one message is split off per item walked. With a limit of 100 and
                    // 130 queued notifications, one message of 100 is built and 30 stay queued.
                    if (events.Count + datachanges.Count > m_maxNotificationsPerPublish)
                    {
                        // construct the message.
                        int notificationCount = 0;

                        int eventCount = events.Count;
                        int dataChangeCount = datachanges.Count;

                        // This goes through the same builder as the remainder loop, so the message
                        // takes the next sequence number at once.
                        NotificationMessage cloneMessage = ConstructMessage(context, events, datachanges, out notificationCount);

                        // add the message to the collection being returned.
                        messages.Add(cloneMessage);

                        // update diagnostics.
                        lock (m_diagnostics)
                        {
                            m_diagnostics.DataChangeNotificationsCount += (uint)(dataChangeCount - datachanges.Count);
                            m_diagnostics.EventNotificationsCount += (uint)(eventCount - events.Count);
                            m_diagnostics.NotificationsCount += (uint)notificationCount;
                        }
                    }
                }

                current = previous;
            }
        }

        /// <summary>
        /// Creates a notification message from the notifications provided.
        /// </summary>
        private NotificationMessage ConstructMessage(RequestContext context, Queue<EventFieldList> events, Queue<MonitoredItemNotification> datachanges, out int notificationCount)
        {
            // Stamps a new sequence number and fills the message from the queues, events first,
            // until the per-publish limit is reached. notificationCount returns how many were
            // taken.
            notificationCount = 0;

            NotificationMessage message = new NotificationMessage();

            // The current number is used, then advanced, so each data message gets a distinct
            // number.
            message.SequenceNumber = (uint)m_sequenceNumber;
            message.PublishTime = DateTime.UtcNow;

            Utils.IncrementIdentifier(ref m_sequenceNumber);

            lock (m_diagnostics)
            {
                m_diagnostics.NextSequenceNumber = (uint)m_sequenceNumber;
            }

            // zero means no limit on the notifications per message.
            uint maxNotifications = (m_maxNotificationsPerPublish == 0) ? UInt32.MaxValue : m_maxNotificationsPerPublish;

            // put event notifications into message.
            if (events.Count > 0 && notificationCount < maxNotifications)
            {
                EventNotificationList message2 = new EventNotificationList();

                while (events.Count > 0 && notificationCount < maxNotifications)
                {
                    message2.Events.Add(events.Dequeue());
                    notificationCount++;
                }

                message.NotificationData.Add(new ExtensionObject(message2));
            }

            // put datachange notifications into message.
            if (datachanges.Count > 0 && notificationCount < maxNotifications)
            {
                bool diagnostics = false;

                DataChangeNotification message2 = new DataChangeNotification();
                // Both collections are sized for the whole queue, even though the limit may stop
                // the loop earlier.
                message2.MonitoredItems = new MonitoredItemNotificationCollection(datachanges.Count);
                message2.DiagnosticInfos = new DiagnosticInfoCollection(datachanges.Count);

                while (datachanges.Count > 0 && notificationCount < maxNotifications)
                {
                    MonitoredItemNotification datachange = datachanges.Dequeue();

                    message2.MonitoredItems.Add(datachange);

                    // Only a non-Good status gets a diagnostic entry. Good values get a null
                    // placeholder so the two lists stay aligned index by index.
                    if (datachange.Value.StatusCode != StatusCodes.Good)
                    {
                        DiagnosticInfo diagnosticInfo = new DiagnosticInfo(datachange.Value.StatusCode, context.DiagnosticsMasks, false, context.DiagnosticsStrings);
                        message2.DiagnosticInfos.Add(diagnosticInfo);
                        diagnostics = true;
                    }
                    else
                    {
                        message2.DiagnosticInfos.Add(null);
                    }

                    notificationCount++;
                }

                // If every value was Good, the placeholder list is emptied so no diagnostic infos
                // are sent.
                if (!diagnostics)
                {
                    message2.DiagnosticInfos.Clear();
                }

                message.NotificationData.Add(new ExtensionObject(message2));
            }

            return message;
        }

        /// <summary>
        /// Handles a republish request.
        /// </summary>
        public NotificationMessage Republish(RequestContext context, uint retransmitSequenceNumber)
        {
            // Returns a held message by sequence number, or throws BadMessageNotAvailable. The
            // message stays in the queue until it is acknowledged.
            if (context == null) throw new ArgumentNullException("context");

            // This increment happens before the session check, so it counts requests that are
            // later rejected.
            lock (m_diagnostics)
            {
                m_diagnostics.RepublishMessageRequestCount++;
            }

            lock (m_lock)
            {
                // verify the session has access to the subscription.
                VerifySession(context);

                // reset the lifetime counter.
                ResetLifetimeCount();

                // Counters are updated after the session check passes and before the search.
                lock (m_diagnostics)
                {
                    m_diagnostics.RepublishRequestCount++;
                    m_diagnostics.RepublishMessageRequestCount++;
                }

                // search for the notification message.
                foreach (NotificationMessage message in m_sentMessages)
                {
                    if (message.SequenceNumber == retransmitSequenceNumber)
                    {
                        lock (m_diagnostics)
                        {
                            m_diagnostics.RepublishMessageCount++;
                        }

                        return message;
                    }
                }

                // message not found.
                throw new StatusException(StatusCodes.BadMessageNotAvailable);
            }
        }

        /// <summary>
        /// Modifies the subscription.
        /// </summary>
        public void Modify(
            RequestContext context, 
            double publishingInterval, 
            uint maxLifetimeCount, 
            uint maxKeepAliveCount, 
            uint maxNotificationsPerPublish,
            byte priority)
        {
            // New values take effect on the next timer tick. The lifetime counter is reset like
            // any other accepted request.
            lock (m_lock)
            {
                VerifySession(context);

                // reset the lifetime counter.
                ResetLifetimeCount();

                // modify the publish interval.
                m_maxLifetimeCount = maxLifetimeCount;

                // The current deadline is moved by the difference between the new and old
                // interval. With a deadline of 1500, an old interval of 500 and a new one of 200,
                // the deadline becomes 1200. The keep-alive count also starts over.
                if (publishingInterval != m_publishingInterval)
                {
                    m_publishTimerExpiry -= (long)m_publishingInterval;
                    m_publishingInterval = publishingInterval;
                    m_publishTimerExpiry += (long)m_publishingInterval;

                    // reset the keep alive count.
                    ResetKeepaliveCount();
                }

                // modify the keep alive count.
                if (maxKeepAliveCount != m_maxKeepAliveCount)
                {
                    // Only the limit changes; the running keep-alive count is not reset here.
                    m_maxKeepAliveCount = maxKeepAliveCount;
                }

                // Zero disables splitting in InnerPublishList and ConstructMessage.
                m_maxNotificationsPerPublish = maxNotificationsPerPublish;
                m_priority = priority;

                // update diagnostics.
                lock (m_diagnostics)
                {
                    m_diagnostics.ModifyCount++;
                    m_diagnostics.PublishingInterval = m_publishingInterval;
                    m_diagnostics.MaxKeepAliveCount = m_maxKeepAliveCount;
                    m_diagnostics.MaxLifetimeCount = m_maxLifetimeCount;
                    m_diagnostics.Priority = m_priority;
                    m_diagnostics.MaxNotificationsPerPublish = m_maxNotificationsPerPublish;
                }

                // Trace of the values now in force.
                TraceState("MODIFIED LIFETIME=" + m_maxLifetimeCount + " KEEPALIVE=" + m_maxKeepAliveCount + " PUBLISH=" + m_publishingInterval);
            }
        }

        /// <summary>
        /// Enables or disables publishing on the subscription.
        /// </summary>
        public void SetPublishingMode(RequestContext context, bool publishingEnabled)
        {
            // The enable and disable counters change only on an actual transition; setting the
            // same mode again only resets the lifetime.
            lock (m_lock)
            {
                VerifySession(context);

                // reset the lifetime counter.
                ResetLifetimeCount();

                // change the publising mode.
                if (publishingEnabled != m_publishingEnabled)
                {
                    // Disabling stops collection in InnerPublish and the ready-item scan in
                    // PublishTimerExpired. Keep-alives still go out.
                    m_publishingEnabled = publishingEnabled;

                    lock (m_diagnostics)
                    {
                        m_diagnostics.PublishingEnabled = m_publishingEnabled;

                        if (m_publishingEnabled)
                        {
                            m_diagnostics.EnableCount++;
                        }
                        else
                        {
                            m_diagnostics.DisableCount++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the triggering relationships for an item.
        /// </summary>
        public void SetTriggering(
            RequestContext context, 
            uint triggeringItemId, 
            UInt32Collection linksToAdd, 
            UInt32Collection linksToRemove, 
            out StatusCodeCollection addResults, 
            out StatusCodeCollection removeResults)
        {
            // Results line up with the input lists by index. Removals are done before additions,
            // so a link in both lists ends up present.
            if (context == null) throw new ArgumentNullException("context");
            if (linksToAdd == null) throw new ArgumentNullException("linksToAdd");
            if (linksToRemove == null) throw new ArgumentNullException("linksToRemove");

            addResults = new StatusCodeCollection();
            removeResults = new StatusCodeCollection();

            lock (m_lock)
            {
                VerifySession(context);

                // reset the lifetime counter.
                ResetLifetimeCount();

                // find the triggering item.
                LinkedListNode<MonitoredItem> triggeringItemNode = null;

                // An unknown triggering item fails the whole call, not individual entries.
                if (!m_monitoredItems.TryGetValue(triggeringItemId, out triggeringItemNode))
                {
                    throw new StatusException(StatusCodes.BadMonitoredItemIdInvalid);
                }

                // get triggered items existing item.
                List<MonitoredItem> triggeredItems = triggeringItemNode.Value.TriggeredItems;

                // The triggered list is created on demand and cleared back to null below if it
                // ends up empty.
                if (triggeredItems == null)
                {
                    triggeringItemNode.Value.TriggeredItems = triggeredItems = new List<MonitoredItem>();
                }

                // remove items from list.
                for (int ii = 0; ii < linksToRemove.Count; ii++)
                {
                    // Good is added first so that removeResults[ii] exists, and then it is
                    // overwritten on failure.
                    removeResults.Add(StatusCodes.Good);
                    bool found = false;

                    for (int jj = 0; jj < triggeredItems.Count; jj++)
                    {
                        if (triggeredItems[jj].Id == linksToRemove[ii])
                        {
                            found = true;
                            triggeredItems.RemoveAt(jj);
                            break;
                        }
                    }

                    // The link is removed if found, even when the id is no longer in the map. In
                    // that case the result is still reported as bad.
                    if (!found || !m_monitoredItems.ContainsKey(linksToRemove[ii]))
                    {
                        removeResults[ii] = StatusCodes.BadMonitoredItemIdInvalid;
                    }
                }

                // check items to add.
                for (int ii = 0; ii < linksToAdd.Count; ii++)
                {
                    addResults.Add(StatusCodes.Good);

                    // check if monitored item exists.
                    LinkedListNode<MonitoredItem> node = null;

                    // Only items of this subscription can be linked.
                    if (!m_monitoredItems.TryGetValue(linksToAdd[ii], out node))
                    {
                        addResults[ii] = StatusCodes.BadMonitoredItemIdInvalid;
                        continue;
                    }

                    // check if the item is available.
                    MonitoredItem item = node.Value;

                    if (item == null)
                    {
                        addResults[ii] = StatusCodes.BadNotSupported;
                        continue;
                    }

                    // check for duplicates.
                    bool found = false;

                    // A duplicate link is skipped and still reported as Good.
                    for (int jj = 0; jj < triggeredItems.Count; jj++)
                    {
                        if (triggeredItems[jj].Id == item.Id)
                        {
                            found = true;
                            break;
                        }
                    }

                    if (!found)
                    {
                        triggeredItems.Add(item);
                    }
                }

                // clear list if empty
                if (triggeredItems.Count == 0)
                {
                    triggeringItemNode.Value.TriggeredItems = null;
                }
            }
        }

        /// <summary>
        /// Called when a monitored item is ready.
        /// </summary>
        public void OnReadyToPublish(object userData)
        {
            // Passed to CreationComplete as the item's ready callback, with the item's own node as
            // userData. Moves the node to the publish list and marks its triggered items.
            lock (m_lock)
            {
                // userData must be the node given at creation, or one of the nodes passed by
                // ConditionRefresh.
                LinkedListNode<MonitoredItem> item = userData as LinkedListNode<MonitoredItem>;

                // move to publish list.
                if (item.List == m_itemsToCollect)
                {
                    item.List.Remove(item);
                    m_itemsToPublish.AddLast(item);
                }

                if (item.List == m_itemsToCheckAndPublish)
                {
                    item.List.Remove(item);
                    m_itemsToPublish.AddLast(item);
                }

                // check for triggered items.
                if (item.Value.TriggeredItems != null)
                {
                    for (int ii = 0; ii < item.Value.TriggeredItems.Count; ii++)
                    {
                        // Each linked item is told it was triggered, so it can report values on
                        // the next publish walk.
                        item.Value.TriggeredItems[ii].SetTriggered();
                    }
                }
            }
        }

        /// <summary>
        /// Returns the monitored item with the specified id.
        /// </summary>
        public MonitoredItemHandle GetMonitoredItem(uint monitoredItemId)
        {
            // Returns null for an unknown id rather than throwing.
            lock (m_lock)
            {
                LinkedListNode<MonitoredItem> node = null;

                if (!m_monitoredItems.TryGetValue(monitoredItemId, out node))
                {
                    return null;
                }

                return node.Value.ItemHandle;
            }
        }

        /// <summary>
        /// Creates a monitored item with the specified id using the specified monitoringMode.
        /// </summary>
        public StatusCode CreateDataMonitoredItem(
            RequestContext context,
            TimestampsToReturn timestampsToReturn,
            NodeAttributeOperationHandle nodeHandle,
            uint monitoredItemId,
            MonitoredItemCreateRequest settings)
        {
            // First of two steps. The item is registered and monitoring is begun on the IO
            // manager. CreateDataMonitoredItemComplete later confirms or rolls back the item.
            if (TraceServerInternalModuleInfo.IncludeProgramFlow)
            {
                TraceServerInternalModuleInfo.ProgramFlow("=> Subscription.CreateDataMonitoredItem()");
            }

            try
            {
                // check max monitored items.
                lock (m_lock)
                {
                    VerifySession(context);

                    // reset the lifetime counter.
                    ResetLifetimeCount();

                    // Example: with a limit of 1000 and 1000 items already mapped, the request
                    // fails with BadTooManyMonitoredItems before anything is created.
                    if (m_monitoredItems.Count >= m_limits.MaxMonitoredItemsPerSubscription)
                    {
                        return new StatusCode(StatusCodes.BadTooManyMonitoredItems, "Too many monitored items for this subscription. Max is {0}", m_limits.MaxMonitoredItemsPerSubscription);
                    }
                }

                // Clamps the queue size in the request itself, so the IO manager sees the revised
                // value.
                AdjustQueueSize(settings.RequestedParameters);

                // limit sampling interval to publish interval.
                if (settings.RequestedParameters.SamplingInterval < 0)
                {
                    settings.RequestedParameters.SamplingInterval = m_publishingInterval;
                }

                // ensure sampling interval is within bounds.
                if (settings.RequestedParameters.SamplingInterval > m_limits.MaxPublishingInterval)
                {
                    settings.RequestedParameters.SamplingInterval = m_limits.MaxPublishingInterval;
                }

                // create item object.
                MonitoredItem item = new MonitoredItem(
                    context,
                    this,
                    timestampsToReturn,
                    settings.MonitoringMode,
                    settings.RequestedParameters.ClientHandle,
                    settings.RequestedParameters.QueueSize,
                    settings.RequestedParameters.DiscardOldest);

                // save item in list.
                lock (m_lock)
                {
                    // The item is mapped and placed in the collect list before monitoring begins,
                    // so the Complete call can find it by id.
                    m_monitoredItems[monitoredItemId] = m_itemsToCollect.AddLast(item);
                }

                try
                {
                    // initialize monitored node.
                    StatusCode result = nodeHandle.IOManager.BeginStartDataMonitoring(
                        nodeHandle,
                        monitoredItemId,
                        settings,
                        item.OnDataChanged);

                    // cleanup if the operation failed.
                    if (StatusCode.IsBad(result))
                    {
                        lock (m_lock)
                        {
                            LinkedListNode<MonitoredItem> itemNode = m_monitoredItems[monitoredItemId];

                            m_monitoredItems.Remove(monitoredItemId);
                            itemNode.List.Remove(itemNode);
                            itemNode.Value.Deleted = true;
                        }
                    }

                    return result;
                }
                catch (Exception e)
                {
                    // An exception gets the same rollback and is returned as a status code instead
                    // of being thrown.
                    lock (m_lock)
                    {
                        LinkedListNode<MonitoredItem> itemNode = m_monitoredItems[monitoredItemId];

                        m_monitoredItems.Remove(monitoredItemId);
                        itemNode.List.Remove(itemNode);
                        itemNode.Value.Deleted = true;
                    }
                    return new StatusCode(e);
                }
            }
            finally
            {
                if (TraceServerInternalModuleInfo.IncludeProgramFlow)
                {
                    TraceServerInternalModuleInfo.ProgramFlow("<= Subscription.CreateDataMonitoredItem()");
                }
            }
        }

        /// <summary>
        /// Adjusts the queue size for the monitored item.
        /// </summary>
        private void AdjustQueueSize(MonitoringParameters parameters)
        {
            // set downsampling queue size
            uint queueSize = parameters.QueueSize;

            // Example: a request for 5000 with a maximum of 1000 becomes 1000, and a request for 0
            // becomes 1.
            if (m_limits.MaxDataValueQueueSize < queueSize)
            {
                queueSize = m_limits.MaxDataValueQueueSize;
            }

            if (queueSize == 0)
            {
                queueSize = 1;
            }

            parameters.QueueSize = queueSize;
        }

        /// <summary>
        /// Called when the asynchronous processing of the new monitored item is complete.
        /// </summary>
        public MonitoredItemCreateResult CreateDataMonitoredItemComplete(
            RequestContext context,
            MonitoredItemHandle itemHandle,
            DataMonitoringResult result)
        {
            if (TraceServerInternalModuleInfo.IncludeProgramFlow)
            {
                TraceServerInternalModuleInfo.ProgramFlow("=> Subscription.CreateDataMonitoredItemComplete()");
            }

            try
            {
                // check if the item has already been removed.
                LinkedListNode<MonitoredItem> itemNode = null;

                // The item may have been removed in the meantime by Delete or a failed begin. In
                // that case the result is BadUnexpectedError.
                lock (m_lock)
                {
                    if (!m_monitoredItems.TryGetValue(itemHandle.MonitoredItemId, out itemNode))
                    {
                        return new MonitoredItemCreateResult() { StatusCode = StatusCodes.BadUnexpectedError };
                    }

                    // A failed result removes the item like a failed begin does, and hands the
                    // filter result back to the client.
                    if (StatusCode.IsBad(result.StatusCode))
                    {
                        itemNode.List.Remove(itemNode);
                        m_monitoredItems.Remove(itemHandle.MonitoredItemId);
                        itemNode.Value.Deleted = true;

                        return new MonitoredItemCreateResult()
                        {
                            StatusCode = result.StatusCode,
                            FilterResult = new ExtensionObject(result.FilterResult)
                        };
                    }
                }

                // update diagnostics.
                lock (m_diagnostics)
                {
                    m_diagnostics.MonitoredItemCount++;
                    if (itemNode.Value.MonitoringMode == MonitoringMode.Disabled)
                    {
                        m_diagnostics.DisabledMonitoredItemCount++;
                    }
                }

                // create the result.
                return itemNode.Value.CreationComplete(
                    itemHandle,
                    OnReadyToPublish,
                    itemNode,
                    result);
            }
            finally
            {
                if (TraceServerInternalModuleInfo.IncludeProgramFlow)
                {
                    TraceServerInternalModuleInfo.ProgramFlow("<= Subscription.CreateDataMonitoredItemComplete()");
                }
            }
        }

        /// <summary>
        /// Changes the parameters for a monitored item.
        /// </summary>
        public StatusCode ModifyDataMonitoredItem(
            RequestContext context,
            TimestampsToReturn timestampsToReturn,
            MonitoredItemOperationHandle itemHandle,
            MonitoredItemModifyRequest settings)
        {
            if (TraceServerInternalModuleInfo.IncludeProgramFlow)
            {
                TraceServerInternalModuleInfo.ProgramFlow("=> Subscription.ModifyDataMonitoredItem()");
            }

            try
            {
                lock (m_lock)
                {
                    // Only the item's existence is checked under the lock; parameter adjustment
                    // and the manager call happen outside it.
                    VerifySession(context);

                    // reset the lifetime counter.
                    ResetLifetimeCount();

                    // check if the monitored item exists.
                    if (!m_monitoredItems.ContainsKey(itemHandle.MonitoredItemId))
                    {
                        return StatusCodes.BadMonitoredItemIdInvalid;
                    }
                }

                // Sampling interval limits are applied as at creation, and the queue size is
                // clamped afterwards.
                if (settings.RequestedParameters.SamplingInterval < 0)
                {
                    settings.RequestedParameters.SamplingInterval = m_publishingInterval;
                }

                // ensure sampling interval is within bounds.
                if (settings.RequestedParameters.SamplingInterval > m_limits.MaxPublishingInterval)
                {
                    settings.RequestedParameters.SamplingInterval = m_limits.MaxPublishingInterval;
                }

                AdjustQueueSize(settings.RequestedParameters);

                // The result of the change comes later through ModifyDataMonitoredItemComplete.
                return itemHandle.IOManager.BeginModifyDataMonitoring(itemHandle, settings);
            }
            finally
            {
                if (TraceServerInternalModuleInfo.IncludeProgramFlow)
                {
                    TraceServerInternalModuleInfo.ProgramFlow("<= Subscription.ModifyDataMonitoredItem()");
                }
            }
        }

        /// <summary>
        /// Called when the asynchronous processing of the modify monitored item is complete.
        /// </summary>
        public MonitoredItemModifyResult ModifyDataMonitoredItemComplete(
            RequestContext context,
            MonitoredItemOperationHandle itemHandle,
            TimestampsToReturn timestampsToReturn,
            DataMonitoringResult result)
        {
            if (TraceServerInternalModuleInfo.IncludeProgramFlow)
            {
                TraceServerInternalModuleInfo.ProgramFlow("=> Subscription.ModifyDataMonitoredItemComplete()");
            }

            try
            {
                // find the monitored item.
                LinkedListNode<MonitoredItem> itemNode = null;

                lock (m_lock)
                {
                    // An item deleted since the modify began returns BadUnexpectedError.
                    if (!m_monitoredItems.TryGetValue(itemHandle.MonitoredItemId, out itemNode))
                    {
                        return new MonitoredItemModifyResult()
                        {
                            StatusCode = StatusCodes.BadUnexpectedError
                        };
                    }
                }

                // create the result.
                return itemNode.Value.ModificationComplete(timestampsToReturn, result);
            }
            finally
            {
                if (TraceServerInternalModuleInfo.IncludeProgramFlow)
                {
                    TraceServerInternalModuleInfo.ProgramFlow("<= Subscription.ModifyDataMonitoredItemComplete()");
                }
            }
        }

        /// <summary>
        /// Changes the monitoring mode for a monitored item.
        /// </summary>
        public StatusCode SetMonitoringMode(
            RequestContext context,
            MonitoredItemOperationHandle itemHandle,
            MonitoringMode monitoringMode)
        {
            if (TraceServerInternalModuleInfo.IncludeProgramFlow)
            {
                TraceServerInternalModuleInfo.ProgramFlow("=> Subscription.SetMonitoringMode()");
            }

            try
            {
                // find the monitored item.
                LinkedListNode<MonitoredItem> itemNode = null;

                lock (m_lock)
                {
                    VerifySession(context);

                    // reset the lifetime counter.
                    ResetLifetimeCount();

                    if (!m_monitoredItems.TryGetValue(itemHandle.MonitoredItemId, out itemNode))
                    {
                        return StatusCodes.BadMonitoredItemIdInvalid;
                    }
                }

                // save state so transaction can be cancelled.
                itemHandle.UserData = itemNode.Value.SetMonitoringMode(monitoringMode);

                // set the mode.
                StatusCode result;

                // The manager is chosen by item type: data variables use the IO manager, and all
                // other items use the event manager.
                if (itemHandle.ItemType == MonitoredItemType.DataVariable)
                {
                    MonitoringParameters parameters = itemNode.Value.GetMonitoringParameters();
                    result = itemHandle.IOManager.BeginSetDataMonitoringMode(itemHandle, monitoringMode, parameters);
                }
                else
                {
                    MonitoringParameters parameters = itemNode.Value.GetMonitoringParameters();
                    result = itemHandle.EventManager.BeginSetEventMonitoringMode(itemHandle, monitoringMode, parameters);
                }

                // cancel the transaction it was not accepted.
                MonitoringMode oldMode = (MonitoringMode)itemHandle.UserData;

                if (StatusCode.IsBad(result))
                {
                    // restore the saved mode.
                    itemNode.Value.SetMonitoringMode(oldMode);
                }

                return result;
            }
            finally
            {
                if (TraceServerInternalModuleInfo.IncludeProgramFlow)
                {
                    TraceServerInternalModuleInfo.ProgramFlow("<= Subscription.SetMonitoringMode()");
                }
            }
        }

        /// <summary>
        /// Finishes the asynchronous processing of the Set Monitoring mode operation.
        /// </summary>
        public StatusCode SetMonitoringModeComplete(
            RequestContext context,
            MonitoredItemOperationHandle itemHandle,
            StatusCode result)
        {
            if (TraceServerInternalModuleInfo.IncludeProgramFlow)
            {
                TraceServerInternalModuleInfo.ProgramFlow("=> Subscription.SetMonitoringModeComplete()");
            }

            try
            {
                // find the monitored item.
                LinkedListNode<MonitoredItem> itemNode = null;
                // Filled from the handle's UserData, where SetMonitoringMode stored the mode
                // before the change.
                MonitoringMode oldMode;

                lock (m_lock)
                {
                    if (!m_monitoredItems.TryGetValue(itemHandle.MonitoredItemId, out itemNode))
                    {
                        return StatusCodes.BadUnexpectedError;
                    }
                }

                // retrieve the old mode that was saved in the transaction
                oldMode = (MonitoringMode)itemHandle.UserData;

                // revert to the old mode if the change was not accepted.
                if (StatusCode.IsBad(result))
                {
                    // restore the saved mode.
                    itemNode.Value.SetMonitoringMode(oldMode);
                }

                // update disabled monitored item count.
                else
                {
                    // Example: a change from Disabled to Reporting adds nothing and subtracts one,
                    // so the disabled count drops by one.
                    lock (m_diagnostics)
                    {
                        if (itemNode.Value.MonitoringMode == MonitoringMode.Disabled)
                        {
                            m_diagnostics.DisabledMonitoredItemCount++;
                        }

                        if (oldMode == MonitoringMode.Disabled)
                        {
                            m_diagnostics.DisabledMonitoredItemCount--;
                        }
                    }
                }

                // return status.
                return result;
            }
            finally
            {
                if (TraceServerInternalModuleInfo.IncludeProgramFlow)
                {
                    TraceServerInternalModuleInfo.ProgramFlow("<= Subscription.SetMonitoringModeComplete()");
                }
            }
        }

        /// <summary>
        /// Deletes a monitored item.
        /// </summary>
        public StatusCode DeleteMonitoredItem(
            RequestContext context,
            MonitoredItemOperationHandle itemHandle)
        {
            if (TraceServerInternalModuleInfo.IncludeProgramFlow)
            {
                TraceServerInternalModuleInfo.ProgramFlow("=> Subscription.DeleteMonitoredItem()");
            }

            try
            {
                lock (m_lock)
                {
                    VerifySession(context);

                    // reset the lifetime counter.
                    ResetLifetimeCount();

                    // find the monitored item.
                    if (!m_monitoredItems.ContainsKey(itemHandle.MonitoredItemId))
                    {
                        return StatusCodes.BadMonitoredItemIdInvalid;
                    }
                }

                StatusCode result;

                // Deletion finishes in DeleteMonitoredItemComplete; until then the item stays
                // mapped and can still publish.
                if (itemHandle.EventManager == null)
                {
                    result = itemHandle.IOManager.BeginStopDataMonitoring(itemHandle);
                }
                else
                {
                    result = itemHandle.EventManager.BeginStopEventMonitoring(itemHandle);
                }
  
                return result;
            }
            finally
            {
                if (TraceServerInternalModuleInfo.IncludeProgramFlow)
                {
                    TraceServerInternalModuleInfo.ProgramFlow("<= Subscription.DeleteMonitoredItem()");
                }
            }
        }

        /// <summary>
        /// Finished the asynchronous process of deleting a monitored item.
        /// </summary>
        public StatusCode DeleteMonitoredItemComplete(
            RequestContext context,
            MonitoredItemOperationHandle itemHandle,
            StatusCode result)
        {
            if (TraceServerInternalModuleInfo.IncludeProgramFlow)
            {
                TraceServerInternalModuleInfo.ProgramFlow("=> Subscription.DeleteMonitoredItemComplete()");
            }

            try
            {
                // find the monitored item.
                LinkedListNode<MonitoredItem> itemNode = null;

                lock (m_lock)
                {
                    if (!m_monitoredItems.TryGetValue(itemHandle.MonitoredItemId, out itemNode))
                    {
                        return StatusCodes.BadUnexpectedError;
                    }

                    // A node may already be in no list, so removal is attempted only when it still
                    // belongs to one.
                    if (itemNode.List != null)
                    {
                        itemNode.List.Remove(itemNode);
                    }

                    // After the item leaves the map, further operations on this id get
                    // BadMonitoredItemIdInvalid, and its Complete calls get BadUnexpectedError.
                    m_monitoredItems.Remove(itemHandle.MonitoredItemId);
                    itemNode.Value.Deleted = true;
                }

                // update diagnostics.
                lock (m_diagnostics)
                {
                    // The diagnostic counts are updated outside m_lock, using the item's mode at
                    // the time of deletion.
                    m_diagnostics.MonitoredItemCount--;
                    if (itemNode.Value.MonitoringMode == MonitoringMode.Disabled)
                    {
                        m_diagnostics.DisabledMonitoredItemCount--;
                    }
                }

                // return result.
                return StatusCodes.Good;
            }
            finally
            {
                if (TraceServerInternalModuleInfo.IncludeProgramFlow)
                {
                    TraceServerInternalModuleInfo.ProgramFlow("<= Subscription.DeleteMonitoredItemComplete()");
                }
            }
        }

        /// <summary>
        /// Creates a monitored event item with the specified id using the specified monitoringMode.
        /// </summary>
        public StatusCode CreateEventMonitoredItem(
            RequestContext context,
            NotifierOperationHandle notifierHandle,
            uint monitoredItemId,
            MonitoredItemCreateRequest settings)
        {
            // First of two steps for event items, mirroring the data path but calling the
            // notifier's event manager.
            if (TraceServerInternalModuleInfo.IncludeProgramFlow)
            {
                TraceServerInternalModuleInfo.ProgramFlow("=> Subscription.CreateEventMonitoredItem()");
            }

            try
            {
                // verify session owns subscription.
                lock (m_lock)
                {
                    VerifySession(context);

                    // reset the lifetime counter.
                    ResetLifetimeCount();
                }

                // srink queue to configured limits.
                uint queueSize = settings.RequestedParameters.QueueSize;

                // The queue size is capped to the event maximum first and then raised to the
                // minimum. If the minimum exceeds the maximum, the minimum wins. Example: minimum
                // 10, maximum 1000, request 0 gives 10.
                if (m_limits.MaxEventQueueSize < queueSize)
                {
                    queueSize = m_limits.MaxEventQueueSize;

                    if (TraceServerInternalModuleInfo.IncludeInfo)
                    {
                        TraceServerInternalModuleInfo.Info("Revising QueueSize for EventMonitoredItem {0} to {1}", monitoredItemId, queueSize);
                    }
                }

                if (m_limits.MinEventQueueSize > queueSize)
                {
                    queueSize = m_limits.MinEventQueueSize;

                    if (TraceServerInternalModuleInfo.IncludeInfo)
                    {
                        TraceServerInternalModuleInfo.Info("Revising QueueSize for EventMonitoredItem {0} to {1}", monitoredItemId, queueSize);
                    }
                }

                // create item object.
                MonitoredItem item = new MonitoredItem(
                    context,
                    this,
                    TimestampsToReturn.Neither,
                    settings.MonitoringMode,
                    settings.RequestedParameters.ClientHandle,
                    queueSize,
                    settings.RequestedParameters.DiscardOldest);

                try
                {
                    // save item in list.
                    lock (m_lock)
                    {
                        // Registered before the begin call so CreateEventMonitoredItemComplete can
                        // find the item by id.
                        m_monitoredItems[monitoredItemId] = m_itemsToCollect.AddLast(item);
                    }

                    // initialize monitored node.
                    StatusCode result = notifierHandle.EventManager.BeginStartEventMonitoring(
                        notifierHandle,
                        settings,
                        monitoredItemId,
                        item.OnEvent);

                    // cleanup if the operation failed.
                    if (StatusCode.IsBad(result))
                    {
                        // A rejected begin removes the item and marks it deleted, as on the data
                        // path.
                        lock (m_lock)
                        {
                            LinkedListNode<MonitoredItem> itemNode = m_monitoredItems[monitoredItemId];

                            m_monitoredItems.Remove(monitoredItemId);
                            itemNode.List.Remove(itemNode);
                            itemNode.Value.Deleted = true;
                        }
                    }

                    return result;
                }
                catch (Exception e)
                {
                    // An exception gets the same rollback and is turned into a status code.
                    lock (m_lock)
                    {
                        LinkedListNode<MonitoredItem> itemNode = m_monitoredItems[monitoredItemId];

                        m_monitoredItems.Remove(monitoredItemId);

                        itemNode.List.Remove(itemNode);

                        itemNode.Value.Deleted = true;
                    }
                    return new StatusCode(e);
                }
            }
            finally
            {
                if (TraceServerInternalModuleInfo.IncludeProgramFlow)
                {
                    TraceServerInternalModuleInfo.ProgramFlow("<= Subscription.CreateEventMonitoredItem()");
                }
            }
        }

        /// <summary>
        /// Called when the asynchronous processing of the new monitored item is complete.
        /// </summary>
        public MonitoredItemCreateResult CreateEventMonitoredItemComplete(
            RequestContext context,
            MonitoredItemHandle itemHandle,
            EventMonitoringResult result)
        {
            if (TraceServerInternalModuleInfo.IncludeProgramFlow)
            {
                TraceServerInternalModuleInfo.ProgramFlow("=> Subscription.CreateEventMonitoredItemComplete()");
            }

            try
            {
                // check if the item has already been removed.
                LinkedListNode<MonitoredItem> itemNode = null;

                lock (m_lock)
                {
                    // An item removed since the begin call returns BadUnexpectedError.
                    if (!m_monitoredItems.TryGetValue(itemHandle.MonitoredItemId, out itemNode))
                    {
                        return new MonitoredItemCreateResult() { StatusCode = StatusCodes.BadUnexpectedError };
                    }

                    // A failed result drops the item and returns the filter result to the client.
                    if (StatusCode.IsBad(result.StatusCode))
                    {
                        m_monitoredItems.Remove(itemHandle.MonitoredItemId);

                        itemNode.List.Remove(itemNode);

                        itemNode.Value.Deleted = true;

                        return new MonitoredItemCreateResult()
                        {
                            StatusCode = result.StatusCode,
                            FilterResult = new ExtensionObject(result.FilterResult)
                        };
                    }
                }

                // update diagnostics.
                lock (m_diagnostics)
                {
                    // Event items are counted in the same diagnostic totals as data items.
                    m_diagnostics.MonitoredItemCount++;
                    if (itemNode.Value.MonitoringMode == MonitoringMode.Disabled)
                    {
                        m_diagnostics.DisabledMonitoredItemCount++;
                    }
                }

                // create the result.
                return itemNode.Value.CreationComplete(
                    itemHandle,
                    OnReadyToPublish,
                    itemNode,
                    result);
            }
            finally
            {
                if (TraceServerInternalModuleInfo.IncludeProgramFlow)
                {
                    TraceServerInternalModuleInfo.ProgramFlow("<= Subscription.CreateEventMonitoredItemComplete()");
                }
            }
        }

        /// <summary>
        /// Changes the parameters for a monitored item.
        /// </summary>
        public StatusCode ModifyEventMonitoredItem(
            RequestContext context,
            MonitoredItemOperationHandle itemHandle,
            MonitoredItemModifyRequest settings)
        {
            if (TraceServerInternalModuleInfo.IncludeProgramFlow)
            {
                TraceServerInternalModuleInfo.ProgramFlow("=> Subscription.ModifyEventMonitoredItem()");
            }

            try
            {
                lock (m_lock)
                {
                    VerifySession(context);

                    // reset the lifetime counter.
                    ResetLifetimeCount();

                    // check if the monitored item exists.
                    if (!m_monitoredItems.ContainsKey(itemHandle.MonitoredItemId))
                    {
                        return StatusCodes.BadMonitoredItemIdInvalid;
                    }
                }

                // adjust parameters.
                uint queueSize = settings.RequestedParameters.QueueSize;

                // Same min and max clamp as at creation, written back into the request for the
                // event manager.
                if (m_limits.MaxEventQueueSize < queueSize)
                {
                    queueSize = m_limits.MaxEventQueueSize;
                }

                if (m_limits.MinEventQueueSize > queueSize)
                {
                    queueSize = m_limits.MinEventQueueSize;
                }

                settings.RequestedParameters.QueueSize = queueSize;

                return itemHandle.EventManager.BeginModifyEventMonitoring(itemHandle, settings);
            }
            finally
            {
                if (TraceServerInternalModuleInfo.IncludeProgramFlow)
                {
                    TraceServerInternalModuleInfo.ProgramFlow("<= Subscription.ModifyEventMonitoredItem()");
                }
            }
        }

        /// <summary>
        /// Called when the asynchronous processing of the modify monitored item is complete.
        /// </summary>
        public MonitoredItemModifyResult ModifyEventMonitoredItemComplete(
            RequestContext context,
            MonitoredItemOperationHandle itemHandle,
            EventMonitoringResult result)
        {
            if (TraceServerInternalModuleInfo.IncludeProgramFlow)
            {
                TraceServerInternalModuleInfo.ProgramFlow("=> Subscription.ModifyEventMonitoredItemComplete()");
            }

            try
            {
                // find the monitored item.
                LinkedListNode<MonitoredItem> itemNode = null;

                lock (m_lock)
                {
                    // The result is built by the item from the event monitoring result.
                    if (!m_monitoredItems.TryGetValue(itemHandle.MonitoredItemId, out itemNode))
                    {
                        return new MonitoredItemModifyResult()
                        {
                            StatusCode = StatusCodes.BadUnexpectedError
                        };
                    }
                }

                // create the result.
                return itemNode.Value.ModificationComplete(result);
            }
            finally
            {
                if (TraceServerInternalModuleInfo.IncludeProgramFlow)
                {
                    TraceServerInternalModuleInfo.ProgramFlow("<= Subscription.ModifyEventMonitoredItemComplete()");
                }
            }
        }

        /// <summary>
        /// Called when a call to the refresh conditions methods is received.
        /// </summary>
        public void ValidateConditionRefresh(RequestContext context)
        {
            // Throws for a foreign session, for a refresh already running, or, after the lock is
            // released, when the subscription has no event items.
            lock (m_lock)
            {
                // check if session owns subscription.
                VerifySession(context);

                // check if a refresh is already in progress.
                if (m_refreshInProgress)
                {
                    throw new StatusException(StatusCodes.BadRefreshInProgress);
                }

                // ensure at least one condition item is indeed monitored.
                foreach (LinkedListNode<MonitoredItem> node in m_monitoredItems.Values)
                {
                    // One event item is enough to allow a refresh.
                    if (node.Value.IsEventItem)
                    {
                        // no error - at least one event item is monitored.
                        return;
                    }
                }
            }

            // Reached only when no mapped item is an event item.
            throw new StatusException(StatusCodes.BadNothingToDo);
        }

        /// <summary>
        /// Called when a call to the refresh conditions method is received.
        /// </summary>
        public void ValidateConditionRefresh2(RequestContext context, uint monitoredItemId)
        {
            // Same checks for a single item. The id must belong to this subscription and must be
            // an event item.
            lock (m_lock)
            {
                // check if session owns subscription.
                VerifySession(context);

                // check if a refresh is already in progress.
                if (m_refreshInProgress)
                {
                    throw new StatusException(StatusCodes.BadRefreshInProgress);
                }

                LinkedListNode<MonitoredItem> node = null;

                // ensure the monitored item id managed by this subscription.
                if (!m_monitoredItems.TryGetValue(monitoredItemId, out node))
                {
                    throw new StatusException(StatusCodes.BadMonitoredItemIdInvalid);
                }
                
                if (!node.Value.IsEventItem)
                { 
                    throw new StatusException(StatusCodes.BadMonitoredItemIdInvalid);
                }
            }
        }
        
        /// <summary>
        /// Called when the condition refresh method is called.
        /// </summary>
        public void ConditionRefresh(RequestContext context)
        {
            // copy list of condition items being monitored.
            List<LinkedListNode<MonitoredItem>> conditionItems = new List<LinkedListNode<MonitoredItem>>();

            // queue the refesh start event.
            GenericEvent startEvent = new GenericEvent(m_server.FilterManager);

            // Built from a key, a locale, a format text and the subscription id as its argument.
            LocalizedText message = new LocalizedText(
                "RefreshStartEvent",
                "en-US",
                "Condition refresh started for subscription {0}.",
                new object[] { m_id });

            startEvent.Initialize(
                null,
                ObjectTypeIds.RefreshStartEventType,
                ObjectIds.Server,
                String.Format("Subscription/{0}", m_id),
                EventSeverity.Low,
                message);

            // The start event is queued into each event item under the lock, before any condition
            // is delivered, so clients see it first.
            lock (m_lock)
            {
                // queue the refresh start event.
                foreach (LinkedListNode<MonitoredItem> node in m_monitoredItems.Values)
                {
                    MonitoredItem monitoredItem = node.Value;

                    if (!monitoredItem.IsEventItem)
                    {
                        continue;
                    }
                    
                    monitoredItem.QueueEvent(m_server.DefaultRequestContext, startEvent, true);
                    conditionItems.Add(node);
                }

                // nothing to refresh.
                if (conditionItems.Count == 0)
                {
                    // With no event items, no refresh takes place and no end event is queued.
                    return;
                }
            }
            
            try
            {
                // The flag is set and cleared outside m_lock. The validate methods read it to
                // reject overlapping refreshes.
                m_refreshInProgress = true;

                // for each condition item call the node manager to refresh its conditions.
                foreach (LinkedListNode<MonitoredItem> node in conditionItems)
                {
                    // The node manager delivers current conditions through each item's OnEvent
                    // handler, so they queue after the start event.
                    m_server.RootNodeManager.ConditionRefresh(
                        context,
                        node.Value.ItemHandle.NodeId,
                        node.Value.ItemHandle,
                        node.Value.OnEvent);
                }
            }
            finally
            {
                // Cleared in finally so that a failed refresh does not block later ones.
                m_refreshInProgress = false;
            }

            // queue the refresh end event.
            GenericEvent endEvent = new GenericEvent(m_server.FilterManager);

            message = new LocalizedText(
                "RefreshEndEvent",
                "en-US",
                "Condition refresh completed for subscription {0}.",
                new object[] { m_id });

            endEvent.Initialize(
                null,
                ObjectTypeIds.RefreshEndEventType,
                ObjectIds.Server,
                String.Format("Subscription/{0}", m_id),
                EventSeverity.Low,
                message);

            // The end event follows the conditions in each item's queue. OnReadyToPublish then
            // moves each node to the publish list and marks its triggered items.
            foreach (LinkedListNode<MonitoredItem> node in conditionItems)
            {
                node.Value.QueueEvent(m_server.DefaultRequestContext, endEvent, true);
                OnReadyToPublish(node);
            }
        }

        /// <summary>
        /// Called when the condition refresh method is called.
        /// </summary>
        public void ConditionRefresh2(RequestContext context, uint monitoredItemId)
        {
            // the condition item being monitored.
            MonitoredItem conditionItem = null;
            // Kept with the item so OnReadyToPublish can be given the list node, which it needs
            // for the move.
            LinkedListNode<MonitoredItem> conditionNode = null;

            // queue the refesh start event.
            GenericEvent startEvent = new GenericEvent(m_server.FilterManager);

            LocalizedText message = new LocalizedText(
                "RefreshStartEvent",
                "en-US",
                "Condition refresh started for subscription {0} and MonitoredItem {1}.",
                new object[] { m_id, monitoredItemId });

            startEvent.Initialize(
                null,
                ObjectTypeIds.RefreshStartEventType,
                ObjectIds.Server,
                String.Format("Subscription/{0}", m_id),
                EventSeverity.Low,
                message);

            lock (m_lock)
            {
                // queue the refresh start event.
                foreach (LinkedListNode<MonitoredItem> node in m_monitoredItems.Values)
                {
                    MonitoredItem monitoredItem = node.Value;

                    // Found by comparing each item's Id with the requested id; only the first
                    // match gets the start event.
                    if (monitoredItem.Id != monitoredItemId)
                    {
                        continue;
                    }
                    
                    monitoredItem.QueueEvent(m_server.DefaultRequestContext, startEvent, true);
                    conditionItem = monitoredItem;
                    conditionNode = node;
                    break;
                }

                // nothing to refresh.
                if (conditionItem == null)
                {
                    // An unknown id leaves without calling the node manager or queuing an end
                    // event.
                    return;
                }
            }
            
            try
            {
                // Same guard as in ConditionRefresh, cleared in finally.
                m_refreshInProgress = true;

                // call the node manager to start the refresh the condition items condition.
                m_server.RootNodeManager.ConditionRefresh(
                    context,
                    conditionItem.ItemHandle.NodeId,
                    conditionItem.ItemHandle,
                    conditionItem.OnEvent);
            }
            finally
            {
                m_refreshInProgress = false;
            }

            // queue the refresh end event.
            GenericEvent endEvent = new GenericEvent(m_server.FilterManager);

            message = new LocalizedText(
                "RefreshEndEvent",
                "en-US",
                "Condition refresh completed for subscription {0} and MonitoredItem {1}.",
                new object[] { m_id, monitoredItemId });

            endEvent.Initialize(
                null,
                ObjectTypeIds.RefreshEndEventType,
                ObjectIds.Server,
                String.Format("Subscription/{0}", m_id),
                EventSeverity.Low,
                message);

            // The end event is queued after the node manager call returns, so it follows any
            // conditions delivered during the refresh.
            conditionItem.QueueEvent(m_server.DefaultRequestContext, endEvent, true);
            // OnReadyToPublish moves the item's node to the publish list so the events go out on
            // the next publish.
            OnReadyToPublish(conditionNode);
        }
                
        /// <summary>
        /// Returns the list of monitored items.
        /// </summary>
        public void GetMonitoredItems(out uint[] serverHandles, out uint[] clientHandles)
        {
            // Both arrays are filled in the same pass, so index i of each refers to the same item.
            // The order is the dictionary's enumeration order.
            lock (m_lock)
            {
                serverHandles = new uint[m_monitoredItems.Count];
                clientHandles = new uint[m_monitoredItems.Count];
                int ii = 0;

                foreach (KeyValuePair<uint, LinkedListNode<MonitoredItem>> monitoredItem in m_monitoredItems)
                {
                    serverHandles[ii] = monitoredItem.Key;
                    clientHandles[ii] = monitoredItem.Value.Value.ClientHandle;
                    ii++;
                }
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Verifies that the session still has access to the subscription.
        /// </summary>
        private void VerifySession(RequestContext context)
        {
            // check if the session was terminated.
            if (m_expired)
            {
                // An expired subscription rejects every request with BadSubscriptionIdInvalid.
                throw new StatusException(StatusCodes.BadSubscriptionIdInvalid);
            }

            // the session may be closed and a new session created with the same client certificate.
            if (!Object.ReferenceEquals(context.Session, m_session))
            {
                throw new StatusException(StatusCodes.BadSubscriptionIdInvalid, "Session no longer owns the subscription.");
            }
        }

        /// <summary>
        /// Verifies that the session still has access to the subscription.
        /// </summary>
        private void VerifySession_ThrowUserAccessDenied(RequestContext context)
        {
            // check if the session was terminated.
            if (m_expired)
            {
                // Same check as VerifySession, but a foreign session gets BadUserAccessDenied
                // instead of BadSubscriptionIdInvalid.
                throw new StatusException(StatusCodes.BadSubscriptionIdInvalid);
            }

            // the session may be closed and a new session created with the same client certificate.
            if (!Object.ReferenceEquals(context.Session, m_session))
            {
                throw new StatusException(StatusCodes.BadUserAccessDenied, "Subscription is not owned by the Session.");
            }
        }
        #endregion
        #region Internal Methods

        /// <summary>
        /// Prefixes the text with the subscription id and writes it at info level.
        /// </summary>
        internal void TraceState(string context)
        {
            TraceServerModuleInfo.Info("SUBSCRIPTION #{0} " + context, m_id);
        }
        #endregion
    }
}
