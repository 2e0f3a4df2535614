/*
 * Tracks one client's monitoring of a node's value or of its events. It filters and buffers what
 * arrives and hands it out as notifications when the subscription publishes. After construction,
 * CreationComplete finishes the item by setting its handle, revised sampling interval, queue size
 * and filter. OnDataChanged and OnEvent then feed values and events in, and the two public Publish
 * overloads drain them. Data values pass access checks, then either an aggregate calculator or the
 * data-change filter with optional deadband; they land in m_lastValue, and also in a
 * MonitoredItemQueue when the queue size exceeds one, while events are matched, deduplicated and
 * held in a bounded list. Publish state such as ready, triggered and overflow lives in bits of
 * m_flags, and the queueing and publishing paths take m_lock.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using NormeTra.UaBase;
using Range = NormeTra.UaBase.Range;
using NormeTra.UaServer;
using System.Globalization;

namespace NormeTra.UaServer
{
    /// <summary>
    /// The same class serves data-value items and event items, told apart only by whether
    /// m_eventFilter is set, as IsEventItem shows.
    /// </summary>
    public class MonitoredItem
    {
        #region Private Fields
        /// <summary>
        /// Taken from the creating context; supplies the aggregate manager used by SetFilter and
        /// the translation manager used by GetEventFields.
        /// </summary>
        private readonly ServerManager m_server;
        /// <summary>
        /// May be null; when set, Context uses the session's current context and GetEventFields
        /// translates texts to its preferred locales.
        /// </summary>
        private readonly Session m_session;
        private readonly RequestContext m_context;
        private readonly Subscription m_subscription;
        /// <summary>
        /// Invoked with m_callbackData whenever a new value or event is queued; it is assigned only
        /// in CreationComplete, so values arriving earlier queue without a callback.
        /// </summary>
        private WaitCallback m_callback;
        private object m_callbackData;
        /// <summary>
        /// Null until CreationComplete succeeds, which is why Id reports 0 before then.
        /// </summary>
        private MonitoredItemHandle m_itemHandle;
        private MonitoringMode m_monitoringMode;
        private TimestampsToReturn m_timestampsToReturn;
        private uint m_clientHandle;
        /// <summary>
        /// Requested and later revised queue size; 0 or 1 means data items keep no
        /// MonitoredItemQueue and rely on m_lastValue alone, while for event items it caps the
        /// m_events list.
        /// </summary>
        private uint m_queueSize;
        /// <summary>
        /// Bit set of MonitoredItemFlags backing the private boolean properties below and
        /// ReadyToPublishFlag and Deleted.
        /// </summary>
        private MonitoredItemFlags m_flags;
        private DataChangeFilter m_dataChangeFilter;
        /// <summary>
        /// Engineering range of the node, needed only for percent deadbands, where High minus Low
        /// is the span the percentage applies to.
        /// </summary>
        private Range m_range;
        /// <summary>
        /// Milliseconds between samples; 0 means exception based, and -1 passed to
        /// SetSamplingInterval keeps the current value.
        /// </summary>
        private double m_samplingInterval;
        private MonitoredItemQueue m_queue;
        /// <summary>
        /// Tick count in milliseconds from Utils.GetTickCount at which the next sample is due; 0
        /// means the clock has not been started.
        /// </summary>
        private long m_nextSamplingTime;
        /// <summary>
        /// Most recent accepted value; it is what ApplyFilter compares against, what Publish sends
        /// when there is no queue, and what RequeueLastValue puts back.
        /// </summary>
        private DataValue m_lastValue;
        private AggregateFilter m_aggregateFilter;
        /// <summary>
        /// Non-null only for aggregate items; raw values go into it and processed values come out
        /// of it in place of the data-change filter.
        /// </summary>
        private IAggregateCalculator m_calculator;
        private EventFilter m_eventFilter;
        /// <summary>
        /// Pending event notifications, oldest first, bounded by m_queueSize; InitializeQueue sets
        /// it to null when the item is disabled or the queue size is 1 or less, and QueueEvent
        /// creates it again on demand.
        /// </summary>
        private List<EventFieldList> m_events;
        #endregion

        #region Public Methods

        /// <summary>
        /// Initializes the object with default values.
        /// </summary>
        // ReSharper disable once SuggestBaseTypeForParameter
        public MonitoredItem(RequestContext context, 
            Subscription subscription,
            TimestampsToReturn timestampsToReturn, 
            MonitoringMode monitoringMode,
            uint clientHandle, 
            uint queueSize, 
            bool discardOldest)
        {
            // The context is mandatory because the server and session are read from it here.
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            m_context = context;
            m_server = context.Server;
            m_session = context.Session;
            m_subscription = subscription;
            m_monitoringMode = monitoringMode;
            m_timestampsToReturn = timestampsToReturn;
            m_clientHandle = clientHandle;
            m_queueSize = queueSize;
            DiscardOldest = discardOldest;

            // Zero marks the sampling clock as unstarted, so IncrementSampleTime starts it from
            // the current tick count on the first publish.
            m_nextSamplingTime = 0;

            // No event filter or revised settings exist yet, so this can only build a data queue
            // for the requested size; CreationComplete calls InitializeQueue again once the sizes
            // are revised.
            InitializeQueue();
        }

        /// <summary>
        /// Gets the MonitoredItemId assigned to the monitored item.
        /// </summary>
        public uint Id
        {
            get
            {
                // The handle arrives in CreationComplete; before that, or after a creation that
                // returned a bad status, the id is 0.
                if (m_itemHandle != null)
                {
                    return m_itemHandle.MonitoredItemId;
                }

                return 0;
            }
        }
        /// <summary>
        /// Guards all queueing and publishing state; the lock is reentrant, so SetSamplingInterval
        /// can lock again while CreationComplete or ModificationComplete already holds it.
        /// </summary>
        private readonly object m_lock = new object();

        /// <summary>
        /// The object that represents the monitored item.
        /// </summary>
        public MonitoredItemHandle ItemHandle
        {
            get { return m_itemHandle; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is event item.
        /// </summary>
        /// <value><c>true</c> if this instance is event item; otherwise, <c>false</c>.</value>
        public bool IsEventItem
        {
            get
            {
                // Only the event overloads of CreationComplete and ModificationComplete assign the
                // event filter, so this stays false for data items.
                return m_eventFilter != null;
            }
        }

        /// <summary>
        /// Reurns the client handle assigned to the monitored item.
        /// </summary>
        public uint ClientHandle
        {
            get { return m_clientHandle; }
        }

        /// <summary>
        /// The current monitoring mode.
        /// </summary>
        public MonitoringMode MonitoringMode
        {
            get { return m_monitoringMode; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this is an initial data change.
        /// </summary>
        /// <value><c>true</c> if this instance is initial data change; otherwise, <c>false</c>.</value>
        private bool IsInitialDataChange
        {
            get
            {
                // When a MonitoredItemQueue exists it owns this state; otherwise the
                // IsInitialDataChange bit in m_flags is used.
                if (m_queue != null)
                {
                    return m_queue.IsInitialDataChange;
                }

                return ((m_flags & MonitoredItemFlags.IsInitialDataChange) != 0);
            }

            set
            {
                if (m_queue != null)
                {
                    m_queue.IsInitialDataChange = value;
                    return;
                }
                
                if (value)
                {
                    m_flags |= MonitoredItemFlags.IsInitialDataChange;
                    return;
                }

                // Clearing works on the integer form of the enum to mask out this single bit and
                // leave every other flag as it was; the properties below follow the same pattern.
                m_flags = (MonitoredItemFlags)((int)m_flags & ~(int)MonitoredItemFlags.IsInitialDataChange);
            }
        }

        /// <summary>
        /// Decides whether the oldest or the newest entry is lost when the queue is full; it is
        /// also passed to the MonitoredItemQueue.
        /// </summary>
        private bool DiscardOldest
        {
            get
            {
                return ((m_flags & MonitoredItemFlags.DiscardOldest) != 0);
            }
            set
            {
                if (value)
                {
                    m_flags |= MonitoredItemFlags.DiscardOldest;
                    return;
                }

                m_flags = (MonitoredItemFlags)((int)m_flags & ~(int)MonitoredItemFlags.DiscardOldest);
            }
        }

        /// <summary>
        /// Set through SetTriggered; when a value is pending it makes the item ready even in a mode
        /// other than Reporting, and the data Publish clears it on every call, ready or not.
        /// </summary>
        private bool Triggered
        {
            get
            {
                return ((m_flags & MonitoredItemFlags.Triggered) != 0);
            }
            set
            {
                if (value)
                {
                    m_flags |= MonitoredItemFlags.Triggered;
                    return;
                }

                m_flags = (MonitoredItemFlags)((int)m_flags & ~(int)MonitoredItemFlags.Triggered);
            }
        }

        /// <summary>
        /// Set when events were lost for lack of queue space; the event Publish then adds an
        /// EventQueueOverflowEventType notification, and both Publish overloads clear it.
        /// </summary>
        private bool Overflow
        {
            get
            {
                return ((m_flags & MonitoredItemFlags.Overflow) != 0);
            }
            set
            {
                if (value)
                {
                    m_flags |= MonitoredItemFlags.Overflow;
                    return;
                }

                m_flags = (MonitoredItemFlags)((int)m_flags & ~(int)MonitoredItemFlags.Overflow);
            }
        }

        /// <summary>
        /// Collects status bits seen by AddValueToQueue so that, without a queue, the next
        /// published m_lastValue carries them even if a later value arrived without them.
        /// </summary>
        private bool SemanticsChanged
        {
            get
            {
                return ((m_flags & MonitoredItemFlags.SemanticsChanged) != 0);
            }
            set
            {
                if (value)
                {
                    m_flags |= MonitoredItemFlags.SemanticsChanged;
                    return;
                }

                m_flags = (MonitoredItemFlags)((int)m_flags & ~(int)MonitoredItemFlags.SemanticsChanged);
            }
        }

        private bool StructureChanged
        {
            get
            {
                return ((m_flags & MonitoredItemFlags.StructureChanged) != 0);
            }
            set
            {
                if (value)
                {
                    m_flags |= MonitoredItemFlags.StructureChanged;
                    return;
                }

                m_flags = (MonitoredItemFlags)((int)m_flags & ~(int)MonitoredItemFlags.StructureChanged);
            }
        }

        /// <summary>
        /// Only Publish sets this and nothing clears it, so after the first data change is
        /// published QueueValue never marks a later value as the initial change again.
        /// </summary>
        private bool InitialDataChangeWasPublished
        {
            get
            {
                return ((m_flags & MonitoredItemFlags.InitialDataChangeWasPublished) != 0);
            }
            set
            {
                if (value)
                {
                    m_flags |= MonitoredItemFlags.InitialDataChangeWasPublished;
                    return;
                }

                m_flags = (MonitoredItemFlags)((int)m_flags & ~(int)MonitoredItemFlags.InitialDataChangeWasPublished);
            }
        }

        /// <summary>
        /// Gets the monitoring parameters.
        /// </summary>
        public MonitoringParameters GetMonitoringParameters()
        {
            // Reports the current, revised settings, not the ones the client first requested.
            MonitoringParameters parameters = new MonitoringParameters();

            parameters.SamplingInterval = m_samplingInterval;
            parameters.QueueSize = m_queueSize;
            parameters.DiscardOldest = DiscardOldest;
            parameters.ClientHandle = m_clientHandle;
            
            // Only one filter is returned, checked in the order event, data change, aggregate;
            // with none set the Filter field keeps its default.
            if (m_eventFilter != null)
            {
                parameters.Filter = new ExtensionObject(m_eventFilter);
            }
            else if (m_dataChangeFilter != null)
            {
                parameters.Filter = new ExtensionObject(m_dataChangeFilter);
            }
            else if (m_aggregateFilter != null)
            {
                parameters.Filter = new ExtensionObject(m_aggregateFilter);
            }
            
            return parameters;
        }

        /// <summary>
        /// Returns the request context associated with the monitored item.
        /// </summary>
        private RequestContext Context
        {
            get
            {
                // Prefers the session's current context for the access checks in QueueValue,
                // falling back to the creating context when there is no session.
                if (m_session != null)
                {
                    return m_session.Context;
                }

                return m_context;
            }
        }

        /// <summary>
        /// Set whenever a value or event is queued and cleared by Publish; IsReadyToPublish
        /// combines it with mode, trigger, sampling time and queue state.
        /// </summary>
        internal bool ReadyToPublishFlag {
            get { return (m_flags & MonitoredItemFlags.ReadyToPublish) != 0; }
            private set {
                if (value) {
                    m_flags |= MonitoredItemFlags.ReadyToPublish;
                }
                else {
                    m_flags &= ~MonitoredItemFlags.ReadyToPublish;
                }
            }
        }


        /// <summary>
        /// Checks run in order: a passed aggregate interval makes a non-disabled item ready at
        /// once; otherwise nothing is ready without the pending flag; a triggered non-disabled item
        /// is ready; beyond that only Reporting items qualify, and these must wait for the sampling
        /// time when there is no multi-value queue and must pass the data queue's CanPublishValue.
        /// </summary>
        public bool IsReadyToPublish
        {
            get
            {
                // A finished aggregate interval makes the item ready even without a new raw value,
                // and regardless of the pending flag, unless the item is Disabled.
                if (m_calculator != null && m_monitoringMode != MonitoringMode.Disabled && m_calculator.HasEndTimePassed(DateTime.UtcNow)) {
                    return true;
                }

                if (!ReadyToPublishFlag) {
                    return false;
                }
                if (m_monitoringMode != MonitoringMode.Disabled)
                {
                    if (Triggered)
                    {
                        return true;
                    }
                }

                if (m_monitoringMode != MonitoringMode.Reporting)
                {
                    return false;
                }

                if (m_samplingInterval > 0)
                {
                    // With a queue size of 0 or 1 the item is gated by its own m_nextSamplingTime;
                    // larger queues skip this check here.
                    if (m_queueSize < 2)
                    {
                        // Example: interval 500, next sample due at tick 10500, current tick
                        // 10200, so the item stays not ready for another 300 ms.
                        long tickCount = Utils.GetTickCount();

                        if (m_nextSamplingTime > tickCount)
                        {
                            return false;
                        }
                    }
                }

                //both DA and AE items can produce events
                if (m_queue != null && !IsEventItem)
                {
                    // Event items skip this check; for data items the queue decides whether a
                    // value is ready to leave.
                    if (!m_queue.CanPublishValue)
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="NormeTra.UaServer.MonitoredItem"/> is deleted.
        /// </summary>
        public bool Deleted
        {
            get { return (m_flags & MonitoredItemFlags.Deleted) != 0; }
            set {
                if (value) {
                    m_flags |= MonitoredItemFlags.Deleted;
                }
                else {
                    m_flags &= ~MonitoredItemFlags.Deleted;
                }
            }
        }

        /// <summary>
        /// Sets the triggered flag.
        /// </summary>
        public bool SetTriggered()
        {
            // The flag takes effect on the next IsReadyToPublish call and is cleared by the next
            // data Publish.
            Triggered = true;
            return true;
        }

        /// <summary>
        /// the items triggered by this item.
        /// </summary>
        public List<MonitoredItem> TriggeredItems { get; set; }

        /// <summary>
        /// Sets the monitoring mode.
        /// </summary>
        /// <param name="monitoringMode">The monitoring mode.</param>
        public MonitoringMode SetMonitoringMode(MonitoringMode monitoringMode)
        {
            lock (m_lock)
            {
                MonitoringMode previousMode = m_monitoringMode;

                // Returns the old mode so the caller can report it; an unchanged mode returns at
                // once and leaves queue and flags untouched.
                if (previousMode == monitoringMode)
                {
                    return previousMode;
                }

                // Leaving Disabled with a sampling interval restarts the sampling clock at the
                // current tick, so the first sample is not held back by a due time computed before
                // the item was disabled.
                if (previousMode == MonitoringMode.Disabled && m_samplingInterval > 0.0)
                {
                    m_nextSamplingTime = Utils.GetTickCount();
                }

                m_monitoringMode = monitoringMode;

                // Disabling drops the pending flag, the trigger and the last value, so nothing
                // from before is published or compared once the item is enabled again.
                if (monitoringMode == MonitoringMode.Disabled)
                {
                    ReadyToPublishFlag = false;
                    Triggered = false;
                    m_lastValue = null;
                }

                // Rebuilds or discards the queues to match the new mode; Disabled leaves both of
                // them null.
                InitializeQueue();
                return previousMode;
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Publishes the value.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="notifications">The notifications.</param>
        public bool Publish(RequestContext context, Queue<MonitoredItemNotification> notifications)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            if (notifications == null)
            {
                throw new ArgumentNullException("notifications");
            }
            // The readiness check, the draining and the flag resets run under one lock, so no
            // value can be queued between them.
            lock (m_lock)
            {
                // check if value update.
                if (m_eventFilter != null)
                {
                    // Event items are drained through the EventFieldList overload, so this
                    // overload reports nothing for them.
                    return false;
                }

                // An item that is not ready also loses its trigger, so a trigger does not carry
                // over to a later Publish call.
                if (!IsReadyToPublish)
                {
                    Triggered = false;
                    return false;
                }

                //only one value is published if we reach this here and if the item is triggered
                if (Triggered && !ReadyToPublishFlag) {
                    // Reached only when the item is ready because an aggregate interval has passed
                    // while no raw value is pending; requeueing m_lastValue gives the queue a
                    // value to send.
                    RequeueLastValue();
                }

                //aggregate values might reach the end of the interval even without new values calling QueueRawValue
                if (m_calculator != null && m_calculator.HasEndTimePassed(DateTime.UtcNow)) {
                    // The first call passes false and later ones true; every value the calculator
                    // returns is queued until it returns null.
                    DataValue val = m_calculator.GetProcessedValue(false);

                    while (val != null) {
                        AddValueToQueue(val);
                        val = m_calculator.GetProcessedValue(true);
                    }
                }

                // calculate when the next sample needs to be taken.
                IncrementSampleTime();

                // used to determine if the user allows notifications to be return with a good status even though
                // the first value was not yet published.
                bool initialDataChange = IsInitialDataChange;

                // With a queue, each value it releases becomes one notification; without one,
                // exactly m_lastValue is sent.
                if (m_queue != null)
                {
                    DataValue value = null;

                    // The loop ends when the queue's Publish returns false.
                    while (m_queue.Publish(out value))
                    {
                        Publish(context, notifications, value);
                    }
                }
                else
                {
                    if (SemanticsChanged)
                    {
                        // set semantics changed bit in DataValue.
                        StatusCode statusCode = m_lastValue.StatusCode;
                        // The status bits remembered by AddValueToQueue are written into the
                        // status of the value about to be sent and then cleared, so each is
                        // reported once.
                        statusCode = statusCode.SetSemanticsChanged(true);
                        m_lastValue.StatusCode = statusCode;
                        SemanticsChanged = false;
                    }

                    if (StructureChanged)
                    {
                        // set structure changed bit in DataValue.
                        StatusCode statusCode = m_lastValue.StatusCode;
                        statusCode = statusCode.SetStructureChanged(true);
                        m_lastValue.StatusCode = statusCode;
                        StructureChanged = false;
                    }

                    Publish(context, notifications, m_lastValue);
                }

                // no overflow.
                Overflow = false;

                // nothing more to publish.
                ReadyToPublishFlag = false;

                // check if more values ready to send.
                if (m_queue != null && m_queue.QueueSize > 1 && m_queue.IsCurrentValueSet)
                {
                    // A queue longer than one that still holds a current value keeps the item
                    // ready for a following Publish call.
                    ReadyToPublishFlag = true;   
                }

                // not triggered any more.
                Triggered = false;

                // initial data change already published with Bad status.
                if (initialDataChange)
                {
                    // After the first publication the item stops counting as an initial change
                    // and, through InitialDataChangeWasPublished, never becomes one again.
                    IsInitialDataChange = false; 
                    InitialDataChangeWasPublished = true;
                }

                // Returns true whenever the item was ready, even if the queue released no value.
                return true;
            }
        }

        /// <summary>
        /// Publishes the notification(s) for a monitored event item.
        /// </summary>    
        public virtual bool Publish(RequestContext context, Queue<EventFieldList> notifications)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            if (notifications == null)
            {
                throw new ArgumentNullException("notifications");
            }

            lock (m_lock)
            {
                // check if event.
                if (m_eventFilter == null)
                {
                    // Data items are drained through the MonitoredItemNotification overload.
                    return false;
                }

                if (!IsReadyToPublish)
                {
                    return false;
                }

                // calculate when the next sample needs to be taken.
                IncrementSampleTime();

                // m_events is null until the first event is queued, or after InitializeQueue
                // discarded it; in that case only the flags are reset.
                if (m_events != null)
                {
                    // add overflow event.
                    EventFieldList overflowEvent = null;

                    if (Overflow)
                    {
                        // The overflow notice is built as a server event and passed through this
                        // item's own select clauses, so its fields line up with the client's other
                        // events.
                        GenericEvent e = new GenericEvent(context.Server.FilterManager);

                        LocalizedText description = new LocalizedText(
                            "EventQueueOverflowEventState",
                            "en-US",
                            "Events lost due to queue overflow.");

                        e.Initialize(
                            null,
                            ObjectTypeIds.EventQueueOverflowEventType,
                            ObjectIds.Server,
                            "Internal",
                            EventSeverity.Low,
                            description);

                        overflowEvent = GetEventFields(m_eventFilter, e);
                    }

                    // With DiscardOldest the oldest events were removed, so the notice goes ahead
                    // of the remaining events; otherwise new events were refused and the notice
                    // follows them.
                    if (overflowEvent != null && DiscardOldest)
                    {
                        notifications.Enqueue(overflowEvent);
                    }

                    // return events.
                    for (int ii = 0; ii < m_events.Count; ii++)
                    {
                        // For any context other than the default server context, an event is
                        // skipped if its role permissions deny ReceiveEvents, its access
                        // restriction fails for the context, or its node access info denies
                        // Browse; events lacking that information pass.
                        EventFieldList e = m_events[ii];

                        // check for excluded events.
                        if (!context.IsDefaultServerContext)
                        {
                            if (e.RolePermissions != null)
                            {
                                if (!e.RolePermissions.HasAccess(context.RoleIds, PermissionTypeDataType.ReceiveEvents))
                                {
                                    continue;
                                }
                            }

                            if (e.AccessRestriction != null)
                            {
                                if (!context.EvaluateAccessRestriction(e.AccessRestriction.Value))
                                {
                                    continue;
                                }
                            }

                            if (e.NodeAccessInfo != null)
                            {
                                if (!e.NodeAccessInfo.HasAccess(PermissionType.Browse, context.ScopeIds, context.SecurityMode))
                                {
                                    continue;
                                }
                            }
                        }

                        notifications.Enqueue(e);
                    }

                    // clear the queue.
                    m_events.Clear();

                    if (overflowEvent != null && !DiscardOldest)
                    {
                        notifications.Enqueue(overflowEvent);
                    }
                }
                
                // The flags are reset even when there were no events to send.
                Overflow = false;

                // nothing more to publish.
                ReadyToPublishFlag = false;
                Triggered = false;

                return true;
            }
        }

        /// <summary>
        /// Called when the value of the monitored item has changed.
        /// </summary>
        // ReSharper disable once UnusedParameter.Local
        public void OnDataChanged(RequestContext context, MonitoredItemHandle itemHandle, DataValue dataValue, bool doNotBlockThread)
        {
            // The callback fires only when QueueValue reports a newly queued value; QueueValue
            // returns false for aggregate items, so their readiness shows only through
            // IsReadyToPublish.
            if (QueueValue(dataValue))
            {
                if (m_callback != null)
                {
                    m_callback(m_callbackData);
                }
            }
        }

        /// <summary>
        /// Called when an event is reported for the monitored item.
        /// </summary>
        // ReSharper disable once UnusedParameter.Local
        public void OnEvent(RequestContext context, MonitoredItemHandle itemHandle, GenericEvent e, bool doNotBlockThread)
        {
            // The where clause is always evaluated on this path, and the callback fires only for
            // an event that was actually stored.
            if (QueueEvent(context, e, false))
            {
                if (m_callback != null)
                {
                    m_callback(m_callbackData);
                }
            }
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Sends the value.
        /// </summary>
        // ReSharper disable once UnusedParameter.Local
        private bool Publish(
            RequestContext context,
            Queue<MonitoredItemNotification> notifications,
            DataValue value)
        {
            // Builds one notification with the item's client handle; timestamps the client did not
            // ask for are set to DateTime.MinValue, so Source keeps only SourceTimestamp, Server
            // keeps only ServerTimestamp, Both keeps both and any other setting clears both.
            MonitoredItemNotification notification = new MonitoredItemNotification();
            notification.ClientHandle = m_clientHandle;
            notification.Value = value;

            if (m_timestampsToReturn != TimestampsToReturn.Server && m_timestampsToReturn != TimestampsToReturn.Both)
            {
                notification.Value.ServerTimestamp = DateTime.MinValue;
            }

            if (m_timestampsToReturn != TimestampsToReturn.Source && m_timestampsToReturn != TimestampsToReturn.Both)
            {
                notification.Value.SourceTimestamp = DateTime.MinValue;
            }

            notifications.Enqueue(notification);

            return false;
        }

        /// <summary>
        /// Update NextSampleTime after a sample was taken.
        /// </summary>
        private void IncrementSampleTime()
        {
            // nothing to do for exception based monitored items.
            if (m_samplingInterval == 0.0)
            {
                return;
            }

            // The first sampled publish starts the clock at the current tick.
            if (m_nextSamplingTime == 0)
            {
                m_nextSamplingTime = Utils.GetTickCount();
            }

            // Publishing before the due time leaves the schedule untouched; otherwise it moves to
            // the first interval boundary after now. Example: interval 250, due at 1000, now 1600
            // gives 600 elapsed, 600/250 truncates to 2, plus one is 3 intervals, so the next
            // sample is due at 1750.
            long timeSinceLastSample = Utils.GetTickCount() - m_nextSamplingTime;

            // check if enough time has passed since the last sample. Adjust the next sampling time
            // to fall on the sampling interval if it has.
            if (timeSinceLastSample >= 0)
            {
                long increments = ((long)(timeSinceLastSample / m_samplingInterval)) + 1;
                long msecToAdd = (long)(increments * m_samplingInterval);
                m_nextSamplingTime += msecToAdd;
            }
        }

        /// <summary>
        /// Rexueues the value from the last sample.
        /// </summary>
        public void RequeueLastValue()
        {
            lock (m_lock)
            {
                // Puts the last value back only into a multi-value queue that is empty; without a
                // queue, m_lastValue itself is what Publish sends, so setting the flag is enough.
                if (m_lastValue != null)
                {
                    if (m_queueSize > 1 && m_queue.ItemsInQueue == 0)
                    {
                        m_queue.QueueValue(m_lastValue);
                    }

                    ReadyToPublishFlag = true;
                }
            }
        }

        /// <summary>
        /// Queues the value.
        /// </summary>
        private bool QueueValue(DataValue value)
        {                        
            if (TraceBase<TraceServerModuleInfo>.IncludeData)
            {
                TraceBase<TraceServerModuleInfo>.Data("MonitoredItem.QueueValue Id {0} Value {1}", Id, value);
            }

            lock (m_lock)
            {
                // Null values and disabled items are ignored without firing the callback.
                if (value == null)
                {
                    return false;
                }

                if (m_monitoringMode == MonitoringMode.Disabled)
                {
                    return false;
                }

                // check node access and user's access.
                DataValue filteredValue = new DataValue();
                // The value is rebuilt into a fresh DataValue: if the node manager's checks fail
                // or the user lacks read access, only the resulting bad status is kept and value
                // and timestamps stay empty; otherwise value, status and both timestamps with
                // picoseconds are copied.
                BaseNodeManager baseNodeManager = null;
                StatusCode accessResult = default(StatusCode);
                if (ItemHandle != null)
                {
                    baseNodeManager = ItemHandle.NodeHandle.NodeManager as BaseNodeManager;
                }

                // Checks from a BaseNodeManager come before the node's UserAccessManager, and only
                // the first failing check sets the status.
                if (baseNodeManager != null &&
                    baseNodeManager.CannotPassNodeAccessChecks(Context, ItemHandle.NodeHandle, UserAccessMask.Read, out accessResult))
                {
                    filteredValue.StatusCode = accessResult;
                }
                else if (ItemHandle != null &&
                    ItemHandle.NodeHandle.UserAccessManager != null &&
                    !ItemHandle.NodeHandle.UserAccessManager.HasAccess(Context, ItemHandle.NodeHandle, UserAccessMask.Read))
                {
                    filteredValue.StatusCode = StatusCodes.BadUserAccessDenied;
                }
                else
                {
                    filteredValue.WrappedValue = value.WrappedValue;
                    filteredValue.StatusCode = value.StatusCode;
                    filteredValue.SourceTimestamp = value.SourceTimestamp;
                    filteredValue.SourcePicoseconds = value.SourcePicoseconds;
                    filteredValue.ServerTimestamp = value.ServerTimestamp;
                    filteredValue.ServerPicoseconds = value.ServerPicoseconds;
                }

                value = filteredValue;

                // check if aggregate.
                if (m_calculator != null)
                {
                    // A raw value the calculator rejects as out of order is only traced; processed
                    // values are still collected below.
                    if (!m_calculator.QueueRawValue(value))
                    {
                        TraceBase<TraceServerInternalModuleInfo>.Error("Value received out of order: {1}, ServerHandle={0}", 
                            m_itemHandle.MonitoredItemId, value.SourceTimestamp.ToLocalTime().ToString("HH:mm:ss.fff"));
                    }

                    // Every processed value the calculator has ready is queued, and the method
                    // then returns false, so OnDataChanged never fires the callback for aggregate
                    // items.
                    DataValue val = m_calculator.GetProcessedValue(false);

                    while (val != null)
                    {
                        AddValueToQueue(val);
                        val = m_calculator.GetProcessedValue(false);
                    }

                    return false;
                }

                //check the filter, returns false when value don't pass it
                if (!ApplyFilter(value))
                {
                    // Values that do not differ enough from m_lastValue under the data-change
                    // filter are dropped here.
                    return false;
                }

                // The first accepted value is marked as the initial data change until Publish
                // sends it.
                if (!IsInitialDataChange && !InitialDataChangeWasPublished)
                {
                    IsInitialDataChange = true;
                }

                return AddValueToQueue(value);
            }
        }

        /// <summary>
        /// Queues the event.
        /// </summary>
        public bool QueueEvent(RequestContext context, GenericEvent e, bool bypassFilter)
        {
            if (TraceBase<TraceServerModuleInfo>.IncludeData)
            {
                TraceBase<TraceServerModuleInfo>.Data("MonitoredItem.QueueEvent Id {0} Value {1}", Id, e);
            }

            lock (m_lock)
            {
                // Only event items accept events; with bypassFilter true the where clause is not
                // evaluated.
                if (e == null || m_eventFilter == null)
                {
                    return false;
                }

                if (m_monitoringMode == MonitoringMode.Disabled)
                {
                    return false;
                }

                // evaluate event against the filter.
                if (!bypassFilter)
                {
                    if (!FilterManager.Evaluate(context, m_eventFilter.WhereClause, e))
                    {
                        return false;
                    }
                }

                // check queue size.
                if (m_events != null && m_events.Count > 0)
                {
                    // check for duplicate event.
                    for (int ii = 0; ii < m_events.Count; ii++)
                    {
                        // An event whose EventId matches one still queued is refused, so the same
                        // event is not queued twice before the next publish.
                        EventFieldList queuedEvent = m_events[ii];

                        if (queuedEvent == null)
                        {
                            continue;
                        }

                        if (queuedEvent.EventId == e.EventId)
                        {
                            return false;
                        }
                    }

                    // check for overflow.
                    if (m_events.Count >= m_queueSize && !DiscardOldest)
                    {                            
                        // When the list is full and DiscardOldest is off, the new event is refused
                        // and Overflow is recorded.
                        Overflow = true;

                        return false;
                    }
                }

                // save event.
                EventFieldList eventFields = GetEventFields(m_eventFilter, e);
                // Access information travels with the notification so the event Publish can filter
                // it for the publishing context.
                eventFields.NodeAccessInfo = e.NodeAccessInfo;
                eventFields.AccessRestriction = e.AccessRestriction;
                eventFields.RolePermissions = e.RolePermissions;

                if (m_events == null)
                {
                    m_events = new List<EventFieldList>();
                }

                m_events.Add(eventFields);

                // With DiscardOldest the list grows one past the limit and the oldest entry is
                // then dropped. Example: queue size 3 holding A, B, C; adding D gives four
                // entries, A is removed and Overflow is set.
                if (m_events.Count > m_queueSize)
                {
                    Overflow = true;
                    m_events.RemoveAt(0);
                }

                // check used to trigger publish.
                ReadyToPublishFlag = true;
                return true;
            }
        }

        /// <summary>
        /// Gets the event fields.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <param name="e">The e.</param>
        /// <returns></returns>
        private EventFieldList GetEventFields(EventFilter filter, GenericEvent e)
        {
            // One field per select clause, in the filter's order, so fields correspond to the
            // clauses by position.
            EventFieldList eventFields = new EventFieldList();
            eventFields.ClientHandle = m_clientHandle;
            eventFields.EventId = e.EventId;

            foreach (SimpleAttributeOperand select in filter.SelectClauses)
            {
                Variant value = e.Get(select);

                // With a session, localized text values, single or array, are translated to the
                // session's preferred locales; a null single text and all other values pass
                // unchanged.
                if (m_session != null)
                {
                    if (value.TypeInfo == TypeInfo.Scalars.LocalizedText)
                    {
                        LocalizedText text = (LocalizedText)value.Value;

                        if (text != null)
                        {
                            text = m_server.TranslationManager.Translate(m_session.PreferredLocales, text);
                            value = new Variant(text, TypeInfo.Scalars.LocalizedText);
                        }
                    }
                    else if (value.TypeInfo == TypeInfo.Arrays.LocalizedText)
                    {
                        LocalizedText[] texts = (LocalizedText[])value.Value;

                        if (texts != null)
                        {
                            LocalizedText[] translations = new LocalizedText[texts.Length];

                            for (int ii = 0; ii < texts.Length; ii++)
                            {
                                translations[ii] = m_server.TranslationManager.Translate(m_session.PreferredLocales, texts[ii]);
                            }

                            value = new Variant(translations);
                        }
                    }
                }

                eventFields.EventFields.Add(value);
            }

            return eventFields;
        }

        /// <summary>
        /// Queues the specified value and updates the publish status.
        /// </summary>
        private bool AddValueToQueue(DataValue value)
        {
            // Only items with a queue size above one buffer the value; every item stores it in
            // m_lastValue and becomes ready, and semantics or structure changed bits are
            // remembered in m_flags.
            if (m_queueSize > 1)
            {
                m_queue.QueueValue(value);
            }

            if (value.StatusCode.SemanticsChanged)
            {
                SemanticsChanged = true;
            }

            if (value.StatusCode.StructureChanged)
            {
                StructureChanged = true;
            }

            m_lastValue = value;

            ReadyToPublishFlag = true;
            // Always true, so QueueValue reports every value that reaches this point as queued.
            return true;
        }

        /// <summary>
        /// Applies the filter to the new value.
        /// </summary>
        // ReSharper disable once UnusedParameter.Local
        protected virtual bool ApplyFilter(DataValue value)
        {
            if (value == null)
            {
                // ReSharper disable once NotResolvedInText
                throw new ArgumentNullException("value");
            }

            // The range passed on is High minus Low of m_range, or 0 without a range; with a zero
            // range any differing value passes a percent deadband.
            return ValueChanged(value, m_lastValue, m_dataChangeFilter,
                (m_range != null) ? (m_range.High - m_range.Low) : 0);
        }

        /// <summary>
        /// Checks if the value has changed  significantly since the last value.
        /// </summary>
        // ReSharper disable once UnusedParameter.Local
        public static bool ValueChanged(DataValue value, DataValue lastValue, DataChangeFilter filter, double range)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            // Without a filter the trigger is StatusValue and no deadband applies.
            double deadband = 0;
            DeadbandType deadbandType = DeadbandType.None;
            DataChangeTrigger trigger = DataChangeTrigger.StatusValue;

            if (filter != null)
            {
                trigger = filter.Trigger;
                deadbandType = (DeadbandType)filter.DeadbandType;
                deadband = filter.DeadbandValue;
            }
            
            // Statuses are read only when a previous value exists; with none, both stay 0 and the
            // null check below reports the change.
            uint valueStatus = 0;

            if (lastValue != null)
            {
                valueStatus = value.StatusCode.Code;
            }
            
            uint lastStatus = 0;

            if (lastValue != null)
            {
                lastStatus = lastValue.StatusCode.Code;
            }

            // Any status change counts as a change, whatever the trigger.
            if (valueStatus != lastStatus)
            {
                return true;
            }

            if (lastValue == null)
            {
                return true;
            }

            // A new source timestamp counts only for StatusValueTimestamp with no deadband; with a
            // deadband a timestamp change alone is not reported.
            if (trigger == DataChangeTrigger.StatusValueTimestamp && deadbandType == DeadbandType.None)
            {
                if (lastValue.SourceTimestamp != value.SourceTimestamp)
                {
                    return true;
                }
            }

            // The Status trigger stops here, since status was already compared.
            if (trigger == DataChangeTrigger.Status)
            {
                return false;                
            }

            // Otherwise the values are compared with the deadband applied. Example: StatusValue
            // trigger, absolute deadband 0.5, last 10.0, new 10.4: the difference 0.4 is within
            // 0.5, Equals returns true, and no change is reported.
            if (!Equals(lastValue.Value, value.Value, deadbandType, deadband, range))
            {
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Compares two values.
        /// </summary>
        // ReSharper disable once UnusedParameter.Local
        protected static bool Equals(object value1, object? value2, DeadbandType deadbandType, double deadband, double range)
        {
            // Reference equality, including both being null, counts as equal.
            if (value1 == value2)
            {
                return true;
            }

            // Exactly one null is unequal.
            if (value1 == null || value2 == null)
            {
                return value1 == value2;
            }

            // Values of different runtime types are never equal, so an Int32 and an Int64 holding
            // the same number count as a change.
            if (value1.GetType().FullName != value2.GetType().FullName)
            {
                return false;
            }


            // check for extension objects.
            ExtensionObject value1AsExtensionObject = value1 as ExtensionObject;
            ExtensionObject value2AsExtensionObject = value2 as ExtensionObject;

            if (value1AsExtensionObject != null && value2AsExtensionObject != null)
            {
                // Extension objects must agree on encoding and type id; decoded bodies are
                // compared with IEncodeable.IsEqual and other bodies with TypeUtils.IsEqual.
                if (value1AsExtensionObject.Encoding != value2AsExtensionObject.Encoding)
                {
                    return false;
                }

                if (value1AsExtensionObject.TypeId != value2AsExtensionObject.TypeId)
                {
                    return false;
                }

                if (value1AsExtensionObject.Encoding == ExtensionObjectEncoding.EncodeableObject)
                {
                    IEncodeable encodeable1 = value1AsExtensionObject.Body as IEncodeable;
                    IEncodeable encodeable2 = value2AsExtensionObject.Body as IEncodeable;

                    if (encodeable1 == encodeable2)
                    {
                        return true;
                    }

                    return encodeable1.IsEqual(encodeable2);
                }

                return TypeUtils.IsEqual(value1AsExtensionObject.Body, value2AsExtensionObject.Body);
            }

            // check for equality using equals.
            if (value1.Equals(value2))
            {
                return true;
            }

            Array value1AsArray = value1 as Array;
            Array value2AsArray = value2 as Array;

            // Differing scalars are unequal unless a deadband is set, in which case they count as
            // equal while within it.
            if (value1AsArray == null || value2AsArray == null)
            {
                if (deadbandType == DeadbandType.None)
                {
                    return false;
                }

                return !ExceedsDeadband(value1, value2, deadbandType, deadband, range);
            }

            // Arrays of different lengths are unequal; otherwise each element is compared
            // recursively with the same deadband, Variant elements being unwrapped first, and one
            // element outside the deadband makes the arrays unequal.
            if (value1AsArray.Length != value2AsArray.Length)
            {
                return false;
            }

            bool isVariants = (value1AsArray.GetType().GetElementType() == typeof(Variant));

            for (int ii = 0; ii < value1AsArray.Length; ii++)
            {
                object element1 = value1AsArray.GetValue(ii);
                object element2 = value2AsArray.GetValue(ii);

                if (isVariants)
                {
                    element1 = ((Variant)element1).Value;
                    element2 = ((Variant)element2).Value;
                }

                if (!Equals(element1, element2, deadbandType, deadband, range))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Checks if the values differ by more than the deadband value.
        /// </summary>
        protected static bool ExceedsDeadband(
            object value1,
            object? value2,
            DeadbandType deadbandType,
            double deadband,
            double range)
        {
            // special case the double type.
            if (value1 is double)
            {
                // Doubles go to the double overload; this relies on value2 also being a double,
                // which holds for calls from Equals because it compares type names first.
                return ExceedsDeadband((double)value1, (double)value2!, deadbandType, deadband, range);
            }

            // handle the case where the values are some combination of numeric types.
            try
            {
                // Other numeric types are compared as decimals; anything Convert.ToDecimal rejects
                // is caught and falls through to true, so it counts as exceeding the deadband.
                decimal value1AsDecimal = Convert.ToDecimal(value1, CultureInfo.InvariantCulture);
                decimal value2AsDecimal = Convert.ToDecimal(value2, CultureInfo.InvariantCulture);

                decimal range1AsDecimal = 1;

                // For Percent the difference is divided by one percent of the range; for Absolute
                // the divisor is 1. Example: range 200, deadband 5, values 10 and 19: 9 divided by
                // 2 is 4.5, within 5, so the deadband is not exceeded.
                if (deadbandType == DeadbandType.Percent)
                {
                    range1AsDecimal = (decimal)range/100;
                }

                // A zero or negative divisor never matches, so every difference then exceeds the
                // deadband.
                if (range1AsDecimal > 0 && Math.Abs((value1AsDecimal - value2AsDecimal)/range1AsDecimal) <= (decimal)deadband)
                {
                    return false;
                }
            }
            // ignore numeric conversion errors.
            // falls through to return true.
            catch
            {
            }

            return true;
        }

        /// <summary>
        /// Checks if the values differ by more than the deadband value.
        /// </summary>
        // ReSharper disable once UnusedParameter.Local
        private static bool ExceedsDeadband(
            double value1,
            double value2,
            DeadbandType deadbandType,
            double deadband,
            double range)
        {
            // Same rule as the decimal overload, in double arithmetic.
            double range1AsDouble = 1;

            if (deadbandType == DeadbandType.Percent)
            {
                range1AsDouble = range/100;
            }

            if (range1AsDouble > 0 && Math.Abs((value1 - value2)/range1AsDouble) <= deadband)
            {
                return false;
            }
            return true;
        }

        public MonitoredItemCreateResult CreationComplete(MonitoredItemHandle itemHandle, WaitCallback callback, object callbackData, DataMonitoringResult result)
        {
            MonitoredItemCreateResult finalResult = null;

            // A bad result returns only its status without taking the lock or touching the item,
            // so the handle stays null and Id stays 0.
            if (result.StatusCode.IsBad())
            {
                finalResult = new MonitoredItemCreateResult { StatusCode = result.StatusCode};
                return finalResult;
            }

            lock (m_lock)
            {
                m_itemHandle = itemHandle;

                // The revised interval and queue size are applied and the queue rebuilt before the
                // filter step, so SetFilter's aggregate setup sees the revised sampling interval.
                SetSamplingInterval(result.RevisedSamplingInterval);
                m_queueSize = result.RevisedQueueSize;

                InitializeQueue();

                // When the node manager applies the filter itself, no data-change or aggregate
                // filter is kept, and values are then compared with the default StatusValue
                // trigger and no deadband.
                if (result.SdkMustApplyFilter)
                {
                    finalResult = SetFilter(result.Filter, result.FilterData);
                }
                else
                {
                    m_dataChangeFilter = null;
                    m_aggregateFilter = null;
                    finalResult = new MonitoredItemCreateResult();
                }

                // Id, revised settings and the node manager's filter result are filled in after
                // the filter step.
                finalResult.MonitoredItemId = itemHandle.MonitoredItemId;
                finalResult.RevisedSamplingInterval = m_samplingInterval;
                finalResult.RevisedQueueSize = m_queueSize;
                finalResult.FilterResult = new ExtensionObject(result.FilterResult);

                // The callback is installed last, under the lock, so values queued before this
                // point did not fire it.
                m_callback = callback;
                m_callbackData = callbackData;
            }

            // Values queued before the callback existed are announced now, outside the lock.
            if (ReadyToPublishFlag)
            {
                m_callback(m_callbackData);
            }

            return finalResult;
        }

        public MonitoredItemCreateResult CreationComplete(MonitoredItemHandle itemHandle, WaitCallback callback, object callbackData, EventMonitoringResult result)
        {
            MonitoredItemCreateResult finalResult = null;

            if (result.StatusCode.IsBad())
            {
                finalResult = new MonitoredItemCreateResult { StatusCode = result.StatusCode };
                return finalResult;
            }

            lock (m_lock)
            {
                m_itemHandle = itemHandle;

                // If the node manager applies the filter itself, only the select clauses are
                // copied into a fresh EventFilter, so fields can still be extracted here.
                m_eventFilter = result.Filter;
                if (!result.SdkMustApplyFilter)
                {
                    m_eventFilter = new EventFilter();
                    m_eventFilter.SelectClauses = result.Filter.SelectClauses;
                }
                
                // The queue size is not revised on this path; the one given at construction stays.
                SetSamplingInterval(result.RevisedSamplingInterval);

                // Runs after the event filter is set, so InitializeQueue prepares the event list
                // rather than a data queue.
                InitializeQueue();

                finalResult = new MonitoredItemCreateResult();

                finalResult.MonitoredItemId = itemHandle.MonitoredItemId;
                finalResult.RevisedSamplingInterval = m_samplingInterval;
                finalResult.RevisedQueueSize = m_queueSize;
                finalResult.FilterResult = new ExtensionObject(result.FilterResult);

                m_callback = callback;
                m_callbackData = callbackData;
            }

            if (ReadyToPublishFlag)
            {
                m_callback(m_callbackData);
            }

            return finalResult;
        }

        public MonitoredItemModifyResult ModificationComplete(TimestampsToReturn timestampsToReturn, DataMonitoringResult result)
        {
            MonitoredItemModifyResult finalResult = new MonitoredItemModifyResult();

            if (result.StatusCode.IsBad())
            {
                finalResult.StatusCode = result.StatusCode;
                return finalResult;
            }

            lock (m_lock)
            {
                m_timestampsToReturn = timestampsToReturn;
                m_clientHandle = result.ClientHandle;

                // Both values are assigned together when either differs; InitializeQueue below
                // applies them to the queue.
                if (m_queueSize != result.RevisedQueueSize || DiscardOldest != result.DiscardOldest)
                {
                    m_queueSize = result.RevisedQueueSize;
                    DiscardOldest = result.DiscardOldest;
                }

                SetSamplingInterval(result.RevisedSamplingInterval);
                InitializeQueue();

                // Only the status of SetFilter's result is passed on.
                if (result.SdkMustApplyFilter)
                {
                    MonitoredItemCreateResult setResult = SetFilter(result.Filter, result.FilterData);
                    finalResult.StatusCode = setResult.StatusCode;
                }
                else
                {
                    m_dataChangeFilter = null;
                    m_aggregateFilter = null;
                    finalResult = new MonitoredItemModifyResult();
                }

                finalResult.RevisedSamplingInterval = m_samplingInterval;
                finalResult.RevisedQueueSize = m_queueSize;
                finalResult.FilterResult = new ExtensionObject(result.FilterResult);
            }

            return finalResult;
        }

        public MonitoredItemModifyResult ModificationComplete(EventMonitoringResult result)
        {
            MonitoredItemModifyResult finalResult = new MonitoredItemModifyResult();

            if (result.StatusCode.IsBad())
            {
                finalResult.StatusCode = result.StatusCode;
                return finalResult;
            }

            lock (m_lock)
            {
                m_clientHandle = result.ClientHandle;
                
                m_eventFilter = result.Filter;
                if (!result.SdkMustApplyFilter)
                {
                    m_eventFilter = new EventFilter();
                    m_eventFilter.SelectClauses = result.Filter.SelectClauses;
                }

                if (m_queueSize != result.RevisedQueueSize || DiscardOldest != result.DiscardOldest)
                {
                    m_queueSize = result.RevisedQueueSize;
                    DiscardOldest = result.DiscardOldest;
                }

                // Any events still queued are discarded before the new settings take effect.
                m_events = new List<EventFieldList>();
                SetSamplingInterval(result.RevisedSamplingInterval);
                InitializeQueue();

                finalResult.RevisedSamplingInterval = m_samplingInterval;
                finalResult.RevisedQueueSize = m_queueSize;
                finalResult.FilterResult = new ExtensionObject(result.FilterResult);
            }

            return finalResult;
        }

        private MonitoredItemCreateResult SetFilter(MonitoringFilter filter, object filterData)
        {
            // A data-change filter with a percent deadband needs the node's Range in filterData;
            // without it the result is BadDeadbandFilterInvalid.
            m_dataChangeFilter = filter as DataChangeFilter;
            if (m_dataChangeFilter != null)
            {
                if (m_dataChangeFilter.DeadbandType == (uint)DeadbandType.Percent)
                {
                    m_range = filterData as Range;

                    if (m_range == null)
                    {
                        return new MonitoredItemCreateResult { StatusCode = StatusCodes.BadDeadbandFilterInvalid };
                    }
                }
                return new MonitoredItemCreateResult();
            }

            // An aggregate filter needs a supported aggregate type and a calculator from the
            // aggregate manager; otherwise BadAggregateNotSupported is returned.
            m_aggregateFilter = filter as AggregateFilter;
            if (m_aggregateFilter != null)
            {
                if (!m_server.AggregateManager.IsSupported(m_aggregateFilter.AggregateType))
                {
                    return new MonitoredItemCreateResult { StatusCode = StatusCodes.BadAggregateNotSupported };
                }

                // filterData may carry the percent-data-bad setting; when absent, true is used.
                bool? percentDataBad = filterData as bool?;

                if (!percentDataBad.HasValue)
                {
                    percentDataBad = true;
                }

                // A positive processing interval is raised first to the sampling interval and then
                // to the aggregate manager's minimum; 0 and negative values are left alone.
                // Example: sampling 500, processing 200, minimum 1000 gives 500, then 1000.
                if ((m_aggregateFilter.ProcessingInterval < m_samplingInterval) && (m_aggregateFilter.ProcessingInterval > 0))
                {
                    m_aggregateFilter.ProcessingInterval = m_samplingInterval;
                }

                if ((m_aggregateFilter.ProcessingInterval < m_server.AggregateManager.MinimumProcessingInterval) && (m_aggregateFilter.ProcessingInterval > 0))
                {
                    m_aggregateFilter.ProcessingInterval = m_server.AggregateManager.MinimumProcessingInterval;
                }

                DateTime currentTime = DateTime.UtcNow;

                //align the start time backwards to fit a round interval, then the actual calculation will start on a processing interval output time + 1 processout interval
                if (m_aggregateFilter.StartTime < currentTime)
                {
                    // A start time in the past moves to the latest boundary at or before now.
                    // Example: interval 1000, start 3500 ms ago: the remainder is 500, so the
                    // start becomes now minus 500.
                    TimeSpan timeDifference = currentTime.Subtract(m_aggregateFilter.StartTime);
                    int phaseInInterval = (int)(timeDifference.TotalMilliseconds % m_aggregateFilter.ProcessingInterval);
                    m_aggregateFilter.StartTime = currentTime.Subtract(TimeSpan.FromMilliseconds(phaseInInterval));
                }
                else if (m_aggregateFilter.StartTime > currentTime)
                {
                    // A future start time is projected back to the boundary at or before now that
                    // lines up with it. Example: interval 1000, start 2300 ms ahead: the remainder
                    // 300 becomes 700, so the start becomes now minus 700, exactly three intervals
                    // before the requested start.
                    TimeSpan timeDifference = m_aggregateFilter.StartTime.Subtract(currentTime);
                    int phaseInInterval = (int)(timeDifference.TotalMilliseconds % m_aggregateFilter.ProcessingInterval);
                    if (phaseInInterval != 0)
                    {
                        phaseInInterval = (int)m_aggregateFilter.ProcessingInterval - phaseInInterval;
                    }
                    m_aggregateFilter.StartTime = currentTime.Subtract(TimeSpan.FromMilliseconds(phaseInInterval));
                }

                // The calculator runs open-ended, with DateTime.MaxValue as its end time.
                m_calculator = m_server.AggregateManager.CreateCalculator(
                    m_aggregateFilter.AggregateType, 
                    m_aggregateFilter.StartTime,
                    DateTime.MaxValue, 
                    m_aggregateFilter.ProcessingInterval,
                    percentDataBad.Value,
                    m_aggregateFilter.AggregateConfiguration);

                if (m_calculator == null)
                {
                    return new MonitoredItemCreateResult { StatusCode = StatusCodes.BadAggregateNotSupported };
                }

                // The revised interval, start time and configuration go back to the client in an
                // AggregateFilterResult.
                AggregateFilterResult filterResult = new AggregateFilterResult();

                filterResult.RevisedProcessingInterval = m_aggregateFilter.ProcessingInterval;
                filterResult.RevisedStartTime = m_aggregateFilter.StartTime;
                filterResult.RevisedAggregateConfiguration = m_aggregateFilter.AggregateConfiguration;

                return new MonitoredItemCreateResult { FilterResult = new ExtensionObject(filterResult) };
            }

            // Any other filter type is rejected, while no filter at all succeeds.
            if (filter != null)
            {
                return new MonitoredItemCreateResult { StatusCode = StatusCodes.BadMonitoredItemFilterUnsupported };
            }

            return new MonitoredItemCreateResult();
        }

        private void SetSamplingInterval(double samplingInterval)
        {
            lock (m_lock)
            {
                // -1 keeps the current interval and schedule unchanged.
                if (samplingInterval == -1.0)
                {
                    return;
                }

                // adjust the next sampling time
                long msecSinceLastSample = (long)m_samplingInterval;

                // The old interval is taken off the pending due time and the new one added.
                // Example: old interval 500 with the next sample due at 10500 gives 10000, and a
                // new interval of 1000 moves it to 11000.
                if (msecSinceLastSample < m_nextSamplingTime)
                {
                    m_nextSamplingTime -= msecSinceLastSample;

                }

                // update the sampling interval.
                m_samplingInterval = samplingInterval;

                // set sampling time to now for exception based sampling.
                if (m_samplingInterval == 0.0)
                {
                    // Exception-based items are due at once.
                    m_nextSamplingTime = Utils.GetTickCount();
                    return;
                }
                
                // adjust the next sampling time.
                long msecToAdd = (long)m_samplingInterval;

                if (m_samplingInterval > 0.0)
                {
                    m_nextSamplingTime += msecToAdd;
                    return;
                }

                // Other negative intervals clear the schedule.
                m_nextSamplingTime = 0;
            }
        }

        /// <summary>
        /// Initializes the queue.
        /// </summary>
        protected void InitializeQueue()
        {
            // do not need a queue if monitoring disabled.
            MonitoringMode monitoringMode = m_monitoringMode;
            // Disabled, or any mode value beyond Reporting, needs no buffering, so both queues are
            // dropped.
            if (monitoringMode == MonitoringMode.Disabled || monitoringMode > MonitoringMode.Reporting)
            {
                m_queue = null;
                m_events = null;
                return;
            }

            // do not need a queue if the queue size is 1.
            if (m_queueSize <= 1)
            {
                // Dropping a data queue hands its next sample time back to the item, where
                // IsReadyToPublish uses it.
                if (m_queue != null)
                {
                    m_nextSamplingTime = m_queue.NextSampleTime;
                }

                // Event items with a queue size of 0 or 1 lose m_events here too; QueueEvent
                // creates it again for the next event.
                m_queue = null;
                m_events = null;
                return;
            }

            // create a queue for data-value items
            if (m_eventFilter == null)
            {
                // save the old sample time.
                bool newCreation = false;

                // A new queue inherits the item's sample time and, if a value is pending, is
                // seeded with m_lastValue so that value is not lost.
                if (m_queue == null)
                {
                    m_queue = new MonitoredItemQueue(m_subscription);

                    m_queue.NextSampleTime = m_nextSamplingTime;
                    newCreation = true;
                }

                // set queue size.
                m_queue.SetQueueSize(m_queueSize, DiscardOldest, (newCreation && ReadyToPublishFlag) ? m_lastValue : null);
                // Size, discard policy and sampling interval are reapplied to an existing queue as
                // well.
                m_queue.SetSamplingInterval(m_samplingInterval);
                return;
            }

            // create a queue for events.
            if (m_events == null)
            {
                m_events = new List<EventFieldList>();
            }

            // Shrinking the event list keeps the newest events with DiscardOldest and the oldest
            // ones otherwise. Example: 5 events and a new size of 3: DiscardOldest removes the
            // first 2, otherwise the last 2 go.
            if (m_events.Count > m_queueSize)
            {
                // it should not be possible to overflow when just calling QueueSize but just to be safe.
                int queueSize = (int)m_queueSize;
                if (DiscardOldest)
                {
                    m_events.RemoveRange(0, m_events.Count - queueSize);
                }
                else
                {
                    m_events.RemoveRange(queueSize, m_events.Count - queueSize);
                }
            }
        }
        #endregion
        /// <summary>
        /// Each value is a single bit, so every boolean state can be set and cleared on its own
        /// within m_flags.
        /// </summary>
        [Flags]
        private enum MonitoredItemFlags
        {
            DiscardOldest = 1,
            Triggered = 2,
            Overflow = 4,
            SemanticsChanged = 8,
            StructureChanged = 16,
            IsInitialDataChange = 32,
            InitialDataChangeWasPublished = 64,
            ReadyToPublish = 128,
            Deleted = 256
        }
    }
}
