using System;
using System.Collections.Generic;
using System.Threading;

using NormeTra.UaBase;

namespace NormeTra.UaClient
{
    /// <summary>
    /// A Subscription.
    /// </summary>
    public class Subscription
    {
        #region Enum FormatVersion

        /// <summary>
        /// The possible states a subscription can have.
        /// </summary>
        private enum State
        {
            /// <summary>
            /// Subscription is deleted on the client and the server.
            /// </summary>
            Deleted = 0,

            /// <summary>
            /// Subscription is created on the client and the server.
            /// </summary>
            Created = 1,

            /// <summary>
            /// There was an error creating the subscription in the server.
            /// </summary>
            Error = 2,
        }

        /// <summary>
        /// The binary format version for saving subscription state.
        /// </summary>
        private enum SubscritionBinaryFormatVersion
        {
            /// <summary>
            /// The format released with version 2.5.1 of this product.
            /// </summary>
            Version_2_5_1 = 0,

            /// <summary>
            /// The format released with version 2.5.3 of this product.
            /// </summary>
            Version_2_5_3 = 1,

            /// <summary>
            /// Pending format version.
            /// </summary>
            NotReleased = 2
        }
        #endregion

        #region Private Members

        /// <summary>
        /// Arguments for asynchronous modify operation.
        /// </summary>
        private class ModifyAsyncResult : AsyncResultBase
        {
            #region Public Methods

            /// <summary>
            /// Creates an object to store the results of a modify operation.
            /// </summary>
            /// <param name="callback">The callback to use when the operation completes.</param>
            /// <param name="userData">The arbitrary data object to associate with the operation.</param>
            /// <param name="timeout">The operatio timeout.</param>
            public ModifyAsyncResult(
                AsyncCallback callback,
                object userData,
                int timeout)
                : base(callback, userData, timeout)
            { }
            #endregion

            #region Public Properties

            /// <summary>
            /// Gets or sets the request settings.
            /// </summary>
            public RequestSettings RequestSettings { get; set; }

            /// <summary>
            /// Gets or sets a flag indicating whether publishing should be updated.
            /// </summary>
            public bool UpdatePublishingEnabled { get; set; }

            /// <summary>
            /// Gets or sets the new publishing enabled value to use.
            /// </summary>
            public bool PublishingEnabled { get; set; }
            #endregion
        }

        /// <summary>
        /// Arguments for the republish operations after a transfer.
        /// </summary>
        private class TransferCallbackData : AsyncResultBase
        {
            #region Public Methods

            /// <summary>
            /// Creates an object to store the state of a transfer operation.
            /// </summary>
            /// <param name="callback">The callback to use when the operation completes.</param>
            /// <param name="userData">The arbitrary data object to associate with the operation.</param>
            /// <param name="timeout">The operatio timeout.</param>
            public TransferCallbackData(
                AsyncCallback callback,
                object userData,
                int timeout)
                : base(callback, userData, timeout)
            { }
            #endregion

            #region Public Properties

            /// <summary>
            /// Gets or sets the session used for the transfer.
            /// </summary>
            public Session Session { get; set; }

            /// <summary>
            /// Gets or sets the request settings.
            /// </summary>
            public RequestSettings RequestSettings { get; set; }

            /// <summary>
            /// Gets or sets the available sequence numbers.
            /// </summary>
            public List<uint> AvailableSequenceNumbers { get; set; }

            /// <summary>
            /// Gets or sets the index.
            /// </summary>
            public int Index { get; set; }

            #endregion
        }

        /// <summary>
        /// Arguments for asynchronous create, modify, set monitoring mode, and delete operations.
        /// </summary>
        private class CreateMonitoredItemsAsyncResult : AsyncResultBase
        {
            #region Public Methods

            /// <summary>
            /// Creates an object to store the results of a publish operation.
            /// </summary>
            /// <param name="callback">The callback to use when the operation completes.</param>
            /// <param name="userData">The arbitrary data object to associate with the operation.</param>
            /// <param name="timeout">The Subscription's timeout</param>
            public CreateMonitoredItemsAsyncResult(
                AsyncCallback callback,
                object userData,
                int timeout)
                : base(callback, userData, timeout)
            { }
            #endregion

            #region Public Properties

            /// <summary>
            /// Gets or sets the session.
            /// </summary>
            public Session Session { get; set; }

            /// <summary>
            /// Gets or sets the timestamps to return.
            /// </summary>
            public TimestampsToReturn TimestampsToReturn { get; set; }

            /// <summary>
            /// Gets or sets the request settings.
            /// </summary>
            public RequestSettings RequestSettings { get; set; }

            /// <summary>
            /// Gets or sets the monitored items.
            /// </summary>
            public IList<MonitoredItem> MonitoredItems { get; set; }

            /// <summary>
            /// Gets or sets the results.
            /// </summary>
            public List<StatusCode> Results { get; set; }
            internal int CurrentCreateMonitoredItemsCall { get; set; }
            internal List<List<StatusCode>> CreateMonitoredItemsResults { get; set; }
            internal int ExpectedCreateMonitoredItemsCalls { get; set; }
            internal int CreateMonitoredItemsCalls { get; set; }
            #endregion
        }

        /// <summary>
        /// Arguments for asynchronous create, modify, set monitoring mode, and delete operations.
        /// </summary>
        private class SetTriggeringAsyncResult : AsyncResultBase
        {
            #region Public Methods

            /// <summary>
            /// Creates an object to store the results of a publish operation.
            /// </summary>
            /// <param name="callback">The callback to use when the operation completes.</param>
            /// <param name="userData">The arbitrary data object to associate with the operation.</param>
            /// <param name="timeout">The Subscription's timeout</param>
            public SetTriggeringAsyncResult(
                AsyncCallback callback,
                object userData,
                int timeout)
                : base(callback, userData, timeout)
            { }
            #endregion

            #region Public Properties

            /// <summary>
            /// Gets or sets the session.
            /// </summary>
            public Session Session { get; set; }

            /// <summary>
            /// Gets or sets the request settings.
            /// </summary>
            public RequestSettings RequestSettings { get; set; }

            /// <summary>
            /// Gets or sets the triggering item.
            /// </summary>
            public MonitoredItem TriggeringItem { get; set; }

            /// <summary>
            /// Gets or sets the links to add.
            /// </summary>
            public IList<MonitoredItem> LinksToAdd { get; set; }

            /// <summary>
            /// Gets or sets the links to remove.
            /// </summary>
            public IList<MonitoredItem> LinksToRemove { get; set; }

            /// <summary>
            /// Gets or sets the result.
            /// </summary>
            public SetTriggeringResult Result { get; set; }
            #endregion
        }

        /// <summary>
        /// Arguments for asynchronous publish operation.
        /// </summary>
        private class RepublishAsyncResult : AsyncResultBase
        {
            #region Public Methods

            /// <summary>
            /// Creates an object to store the results of a publish operation.
            /// </summary>
            /// <param name="callback">The callback to use when the operation completes.</param>
            /// <param name="userData">The arbitrary data object to associate with the operation.</param>
            /// <param name="timeout">The Subscription's timeout</param>
            public RepublishAsyncResult(
                AsyncCallback callback,
                object userData,
                int timeout)
                : base(callback, userData, timeout)
            { }
            #endregion

            #region Public Properties

            /// <summary>
            /// Gets or sets the session.
            /// </summary>
            public Session Session { get; set; }

            /// <summary>
            /// Gets or sets the request settings.
            /// </summary>
            public RequestSettings RequestSettings { get; set; }

            /// <summary>
            /// Gets or sets the retransmit sequence number.
            /// </summary>
            public uint RetransmitSequenceNumber { get; set; }

            /// <summary>
            /// Gets or sets the message republished.
            /// </summary>
            public NotificationMessage Message { get; set; }
            #endregion
        }

        private Session m_session;
        private uint m_subscriptionId;
        private Subscription.State m_state;
        private Dictionary<uint, MonitoredItem> m_monitoredItemsByClientHandle;
        private MonitoredItem[] m_monitoredItems;
        private Dictionary<MonitoredItem, List<MonitoredItem>> m_links;
        private Timer m_watchdogTimer;
        private long m_lastPublishReceived;
        private uint m_lastNumberInSequence;
        private bool m_lastNotificationWasKeepAlive;
        private uint m_largestSequenceNumber;
        private List<uint> m_availableSequenceNumbers;
        private List<uint> m_confirmedSequenceNumbers;
        private int m_itemCounter;
        private object m_lock = new object();
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of a default subscription for the session.
        /// </summary>
        /// <param name="session">The session</param>
        public Subscription(Session session)
        {
            m_session = session;
            m_monitoredItemsByClientHandle = new Dictionary<uint, MonitoredItem>();
            m_monitoredItems = new MonitoredItem[0];
            ConnectionStatus = SubscriptionConnectionStatus.NotCreated;

            PublishingEnabled = true;
            PublishingInterval = 500;
            // The lifetime and keep-alive defaults come from the session. Keep-alive is half the
            // session watchdog timeout so a missing publish is noticed before the session watchdog
            // fires.
            Lifetime = session.RevicedSessionTimeout;
            MaxKeepAliveTime = session.WatchdogTimeout / 2.0;
            DefaultRequestSettings = session.DefaultRequestSettings;

            m_lastNotificationWasKeepAlive = false;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the session the subscription is associated with.
        /// </summary>
        public Session Session
        {
            get
            {
                return m_session;
            }
        }

        /// <summary>
        /// Gets the connection status.
        /// </summary>
        public SubscriptionConnectionStatus ConnectionStatus { get; private set; }

        /// <summary>
        /// Gets and sets the subscription identifier.
        /// </summary>
        public uint SubscriptionId
        {
            get { return m_subscriptionId; }
            set { m_subscriptionId = value; }
        }

        /// <summary>
        /// Gets and sets the user data.
        /// </summary>
        public object UserData { get; set; }

        /// <summary>
        /// Gets and sets the default timestamps to return.
        /// </summary>
        public TimestampsToReturn DefaultTimestampsToReturn { get; set; }

        /// <summary>
        /// Gets or sets the default settings used for operations.
        /// </summary>
        public RequestSettings DefaultRequestSettings { get; set; }

        /// <summary>
        /// Gets or sets the requested publishing interval.
        /// </summary>
        public double PublishingInterval { get; set; }

        /// <summary>
        /// Gets the actual publishing interval.
        /// </summary>
        public double CurrentPublishingInterval { get; internal set; }

        /// <summary>
        /// Gets or sets the requested lifetime count.
        /// </summary>
        public double Lifetime { get; set; }

        /// <summary>
        /// Gets the actual lifetime count.
        /// </summary>
        public double CurrentLifetime { get; internal set; }

        /// <summary>
        /// Gets or sets the maximum keep alive count used by the subscription.
        /// </summary>
        public double MaxKeepAliveTime { get; set; }

        /// <summary>
        /// Gets the actual maximum keep alive count.
        /// </summary>
        public double CurrentMaxKeepAliveTime { get; internal set; }

        /// <summary>
        /// Gets or sets the maximum number of notifications per publish.
        /// </summary>
        public uint MaxNotificationsPerPublish { get; set; }

        /// <summary>
        /// Gets the actual maximum number of notifications per publish.
        /// </summary>
        public uint CurrentMaxNotificationsPerPublish { get; internal set; }

        /// <summary>
        /// Gets or sets whether publishing is enabled.
        /// </summary>
        public bool PublishingEnabled { get; set; }

        /// <summary>
        /// Gets the actual publishing enable state.
        /// </summary>
        public bool CurrentPublishingEnabled { get; internal set; }

        /// <summary>
        /// Gets or sets the subscription priority.
        /// </summary>
        public byte Priority { get; set; }

        /// <summary>
        /// Gets the actual subscription priority.
        /// </summary>
        public byte CurrentPriority { get; internal set; }

        /// <summary>
        /// Gets the monitored items.
        /// </summary>
        public MonitoredItem[] MonitoredItems
        {
            get { return m_monitoredItems; }
        }
        #endregion

        #region Persist & Restore

        /// <summary>
        /// Saves the subscription.
        /// </summary>
        /// <param name="encoder">The encoder.</param>
        public virtual void Save(IEncoder encoder)
        {
            lock (m_lock)
            {
                encoder.PushNamespace(Namespaces.OpcUa);
                encoder.WriteInt32("DefaultTimestampsToReturn", (int)DefaultTimestampsToReturn);
                encoder.WriteDouble("PublishingInterval", PublishingInterval);
                encoder.WriteDouble("Lifetime", Lifetime);
                encoder.WriteDouble("MaxKeepAliveTime", MaxKeepAliveTime);
                encoder.WriteUInt32("MaxNotificationsPerPublish", MaxNotificationsPerPublish);
                encoder.WriteByte("Priority", Priority);
                encoder.WriteBoolean("PublishingEnabled", PublishingEnabled);
                encoder.PopNamespace();
            }
        }

        /// <summary>
        /// Loads the subscription.
        /// </summary>
        /// <param name="decoder">The decoder.</param>
        public virtual void Load(IDecoder decoder)
        {
            lock (m_lock)
            {
                decoder.PushNamespace(Namespaces.OpcUa);
                DefaultTimestampsToReturn = (TimestampsToReturn)decoder.ReadInt32("DefaultTimestampsToReturn");
                PublishingInterval = decoder.ReadDouble("PublishingInterval");
                Lifetime = decoder.ReadDouble("Lifetime");
                MaxKeepAliveTime = decoder.ReadDouble("MaxKeepAliveTime");
                MaxNotificationsPerPublish = decoder.ReadUInt32("MaxNotificationsPerPublish");
                Priority = decoder.ReadByte("Priority");
                PublishingEnabled = decoder.ReadBoolean("PublishingEnabled");
                decoder.PopNamespace();
            }
        }

        /// <summary>
        /// Saves the subscription including all monitored items into the encoder
        /// </summary>
        /// <remarks>
        /// Calling <see cref="Recreate(NamespaceTable,RequestSettings)"/> afterwards
        /// recreates this subscription on a server with its monitored items.
        /// </remarks>
        /// <param name="encoder">The encoder.</param>
        public virtual void SaveAll(BinaryEncoder encoder)
        {
            // The format version is written first. LoadAll reads it before anything else and
            // rejects unknown versions.
            encoder.WriteInt32("FormatVersion", (int)SubscritionBinaryFormatVersion.Version_2_5_3);

            Save(encoder);

            encoder.PushNamespace(Namespaces.OpcUa);
            encoder.WriteUInt32("SubscriptionId", this.SubscriptionId);
            encoder.WriteDouble("CurrentPublishingInterval", this.CurrentPublishingInterval);
            encoder.WriteDouble("CurrentLifetime", this.CurrentLifetime);
            encoder.WriteDouble("CurrentMaxKeepAliveTime", this.CurrentMaxKeepAliveTime);
            encoder.WriteUInt32("CurrentMaxNotificationsPerPublish", this.CurrentMaxNotificationsPerPublish);
            encoder.WriteByte("CurrentPriority", this.CurrentPriority);
            encoder.WriteBoolean("CurrentPublishingEnabled", this.CurrentPublishingEnabled);
            encoder.WriteInt32("ItemCounter", m_itemCounter);
            encoder.WriteInt32("Count", this.MonitoredItems.Length);
            encoder.PopNamespace();

            foreach (MonitoredItem item in this.MonitoredItems)
            {
                // This flag precedes each item, so the loader knows which item type to construct
                // before reading its fields.
                encoder.WriteBoolean("IsDataMonotiredItem", item is DataMonitoredItem);
                item.SaveAll(encoder);
            }
        }

        /// <summary>
        /// Loads the subscription from a decoder.
        /// </summary>
        /// <remarks>
        /// Afterwards calling Recreate will recreate subscriptions on a server with its monitored items.
        /// </remarks>
        /// <param name="decoder">The decoder.</param>
        public virtual void LoadAll(BinaryDecoder decoder)
        {
            // Loading replaces the local items and handles, so it is allowed only while the
            // subscription does not exist on the server.
            this.CheckInState(State.Deleted);

            int formatVersion = decoder.ReadInt32("FormatVersion");
            // Only the format written by SaveAll is accepted. Older and newer values are both
            // rejected before any state changes.
            if (formatVersion < (int)SubscritionBinaryFormatVersion.Version_2_5_3)
            {
                throw new ArgumentException("The format version of the saved subscription is outdated and is not backward compatible.");
            }

            if (formatVersion >= (int)SubscritionBinaryFormatVersion.NotReleased)
            {
                throw new ArgumentException("The format version of the saved subscription is not supported.");
            }

            Load(decoder);

            decoder.PushNamespace(Namespaces.OpcUa);
            this.SubscriptionId = decoder.ReadUInt32("SubscriptionId");
            this.CurrentPublishingInterval = decoder.ReadDouble("CurrentPublishingInterval");
            this.CurrentLifetime = decoder.ReadDouble("CurrentLifetime");
            this.CurrentMaxKeepAliveTime = decoder.ReadDouble("CurrentMaxKeepAliveTime");
            this.CurrentMaxNotificationsPerPublish = decoder.ReadUInt32("CurrentMaxNotificationsPerPublish");
            this.CurrentPriority = decoder.ReadByte("CurrentPriority");
            this.CurrentPublishingEnabled = decoder.ReadBoolean("CurrentPublishingEnabled");
            // The counter is restored so that later items do not reuse handles of the loaded
            // items.
            m_itemCounter = decoder.ReadInt32("ItemCounter");
            int count = decoder.ReadInt32("Count");
            m_monitoredItems = new MonitoredItem[count];
            decoder.PopNamespace();

            for (int i = 0; i < count; i++)
            {
                MonitoredItem monitoredItem;
                if (decoder.ReadBoolean("IsDataMonotiredItem"))
                {
                    monitoredItem = new DataMonitoredItem((NodeId)null);
                }
                else
                {
                    monitoredItem = new EventMonitoredItem(null);
                }
                // Placeholder items are created and then filled from the stream. The subscription
                // link and dictionary entry are set after LoadAll, because the handle is known
                // only then.
                m_monitoredItems[i] = monitoredItem;
                monitoredItem.LoadAll(decoder);
                monitoredItem.Subscription = this;
                m_monitoredItemsByClientHandle[monitoredItem.ClientHandle] = monitoredItem;
            }
        }
        #endregion

        #region Events

        /// <summary>
        /// See <see cref="DataChangedEventHandler"/> for details.
        /// </summary>
        public event DataChangedEventHandler DataChanged;

        /// <summary>
        /// See <see cref="NewEventsEventHandler"/> for details.
        /// </summary>
        public event NewEventsEventHandler NewEvents;

        /// <summary>
        /// See <see cref="SubscriptionStatusChangedEventHandler"/> for details.
        /// </summary>
        public event SubscriptionStatusChangedEventHandler StatusChanged;

        /// <summary>
        /// See <see cref="NotificationMessageReceivedEventHandler"/> for details.
        /// </summary>
        public event NotificationMessageReceivedEventHandler NotificationMessageReceived;

        /// <summary>
        /// See <see cref="MissingSequenceNumberEventHandler"/> for details.
        /// </summary>
        public event MissingSequenceNumberEventHandler MissingSequenceNumber;

        /// <summary>
        /// See <see cref="SubscriptionRecreatedEventHandler"/> for details.
        /// </summary>
        public event SubscriptionRecreatedEventHandler Recreated;
        #endregion

        #region Subscription Services

        /// <summary>
        /// Creates the subscription on the server.
        /// </summary>
        public void Create()
        {
            IAsyncResult result = BeginCreate(null, null, null);
            EndCreate(result);
        }

        /// <summary>
        /// Creates the subscription on the server with the specified settings.
        /// </summary>
        /// <param name="settings">The settings.</param>
        public void Create(RequestSettings settings)
        {
            IAsyncResult result = BeginCreate(settings, null, null);
            EndCreate(result);
        }

        /// <summary>
        /// Begins an asynchronous operation to create a subscription.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="userData">The arbitrary data object to associate with the operation.</param>
        /// <returns>The asynchronous invocation.</returns>
        public IAsyncResult BeginCreate(
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Subscription.BeginCreate(SessionId={0})", m_session?.SessionId);
            }

            try
            {
                CheckInState(State.Deleted);

                // trace calling parameters.
                if (TraceBase<TraceClientModuleInfo>.IncludeData)
                {
                    TraceBlock block = TraceBase<TraceClientModuleInfo>.StartDataBlock();
                    TraceBase<TraceClientModuleInfo>.Data(block, "Subscription {");
                    TraceBase<TraceClientModuleInfo>.Data(block, "   PublishingInterval = {0}", PublishingInterval);
                    TraceBase<TraceClientModuleInfo>.Data(block, "   Lifetime = {0}", Lifetime);
                    TraceBase<TraceClientModuleInfo>.Data(block, "   MaxKeepAliveTime = {0}", MaxKeepAliveTime);
                    TraceBase<TraceClientModuleInfo>.Data(block, "   MaxNotificationsPerPublish = {0}", MaxNotificationsPerPublish);
                    TraceBase<TraceClientModuleInfo>.Data(block, "   Priority = {0}", Priority);
                    TraceBase<TraceClientModuleInfo>.Data(block, "   PublishingEnabled = {0}", PublishingEnabled);
                    TraceBase<TraceClientModuleInfo>.Data(block, "   UserData = {0}", UserData);
                    TraceBase<TraceClientModuleInfo>.Data(block, "}");
                    TraceBase<TraceClientModuleInfo>.EndDataBlock(block);
                }

                // need to reset monitored items.
                List<MonitoredItem> errors = new List<MonitoredItem>();

                // The existing items are detached so they can be sent again after the subscription
                // exists. They are added back to the dictionary as they are recreated.
                lock (m_lock)
                {
                    errors.AddRange(m_monitoredItemsByClientHandle.Values);
                    m_monitoredItemsByClientHandle.Clear();
                    m_monitoredItems = new MonitoredItem[0];
                }

                // send the monitored items automatically.
                CreateMonitoredItemsAsyncResult args = new CreateMonitoredItemsAsyncResult(callback, userData, 0)
                {
                    Session = m_session,
                    RequestSettings = (settings == null) ? DefaultRequestSettings : settings,
                    MonitoredItems = errors,
                    AsyncState = userData
                };

                // OnCreateComplete casts AsyncState back to CreateMonitoredItemsAsyncResult, so
                // args must be the state object passed here.
                m_session.BeginCreateSubscription(this, args.RequestSettings, OnCreateComplete, args);

                return args;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Subscription.BeginCreate");
                }
            }
        }

        /// <summary>
        /// Finishes an asynchronous operation to create a subscription.
        /// </summary>
        /// <param name="result">The result of an asynchronous invocation.</param>
        public void EndCreate(
            IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall(
                    "=> Subscription.EndCreate(SubscriptionId={0}, SessionId={1})", m_subscriptionId, m_session?.SessionId);
            }

            try
            {
                AsyncResultBase.WaitForComplete(result);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Subscription.EndCreate");
                }
            }
        }

        /// <summary>
        /// Handles the results of a create request.
        /// </summary>
        /// <param name="result">The result.</param>
        private void OnCreateComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow(
                    "=> Subscription.OnCreateComplete(SubscriptionId={0}, SessionId={1})", m_subscriptionId, m_session?.SessionId);
            }

            CreateMonitoredItemsAsyncResult args = (CreateMonitoredItemsAsyncResult)result.AsyncState;

            try
            {
                // read results.
                m_session.EndCreateSubscription(result);

                if (TraceBase<TraceClientModuleInfo>.IncludeData)
                {
                    TraceBlock block = TraceBase<TraceClientModuleInfo>.StartDataBlock();
                    TraceBase<TraceClientModuleInfo>.Data(block, "Subscription {");
                    TraceBase<TraceClientModuleInfo>.Data(block, "   SubscriptionId = {0}", SubscriptionId);
                    TraceBase<TraceClientModuleInfo>.Data(block, "   CurrentPublishingInterval = {0}", CurrentPublishingInterval);
                    TraceBase<TraceClientModuleInfo>.Data(block, "   CurrentLifetime = {0}", CurrentLifetime);
                    TraceBase<TraceClientModuleInfo>.Data(block, "   CurrentMaxKeepAliveTime = {0}", CurrentMaxKeepAliveTime);
                    TraceBase<TraceClientModuleInfo>.Data(block, "   CurrentMaxNotificationsPerPublish = {0}", MaxNotificationsPerPublish);
                    TraceBase<TraceClientModuleInfo>.Data(block, "   CurrentPriority = {0}", Priority);
                    TraceBase<TraceClientModuleInfo>.Data(block, "   CurrentPublishingEnabled = {0}", PublishingEnabled);
                    TraceBase<TraceClientModuleInfo>.Data(block, "}");
                    TraceBase<TraceClientModuleInfo>.EndDataBlock(block);
                }

                // subscription is saved - but not created because the monitored items are not saved yet.
                UpdateStatus(SubscriptionConnectionStatus.Created, StatusCodes.Good);

                // start publishing.
                m_session.StartPublishing();

                // send the monitored items automatically.
                if (args.MonitoredItems.Count > 0)
                {
                    // Each CreateMonitoredItems request carries one TimestampsToReturn for all of
                    // its items. Saved items are therefore grouped by their own setting and sent
                    // as up to five separate calls.
                    List<MonitoredItem> noSourceTimestampList = new List<MonitoredItem>();
                    List<MonitoredItem> bothTimestampList = new List<MonitoredItem>();
                    List<MonitoredItem> serverTimestampList = new List<MonitoredItem>();
                    List<MonitoredItem> sourceTimestampList = new List<MonitoredItem>();
                    List<MonitoredItem> errorList = new List<MonitoredItem>();

                    foreach (MonitoredItem monitoredItem in args.MonitoredItems)
                    {
                        switch (monitoredItem.TimestampsToReturn)
                        {
                            case TimestampsToReturn.Neither:
                                {
                                    noSourceTimestampList.Add(monitoredItem);
                                    break;
                                }
                            case TimestampsToReturn.Both:
                                {
                                    bothTimestampList.Add(monitoredItem);
                                    break;
                                }
                            case TimestampsToReturn.Server:
                                {
                                    serverTimestampList.Add(monitoredItem);
                                    break;
                                }
                            case TimestampsToReturn.Source:
                                {
                                    sourceTimestampList.Add(monitoredItem);
                                    break;
                                }
                            case TimestampsToReturn.Invalid:
                                {
                                    // should never happen
                                    errorList.Add(monitoredItem);
                                    break;
                                }
                        }
                    }
                    // Results are concatenated in slot order, so the items are kept in that same order.
                    List<MonitoredItem> orderedItems = new List<MonitoredItem>(noSourceTimestampList);
                    orderedItems.AddRange(bothTimestampList);
                    orderedItems.AddRange(serverTimestampList);
                    orderedItems.AddRange(sourceTimestampList);
                    orderedItems.AddRange(errorList);
                    args.MonitoredItems = orderedItems;
                    // Every group must be counted before any call starts. The completion handler
                    // knows all calls are done only when the number of filled slots equals this
                    // count.
                    if (noSourceTimestampList.Count > 0)
                    {
                        args.ExpectedCreateMonitoredItemsCalls++;
                    }
                    if (bothTimestampList.Count > 0)
                    {
                        args.ExpectedCreateMonitoredItemsCalls++;
                    }
                    if (serverTimestampList.Count > 0)
                    {
                        args.ExpectedCreateMonitoredItemsCalls++;
                    }
                    if (sourceTimestampList.Count > 0)
                    {
                        args.ExpectedCreateMonitoredItemsCalls++;
                    }
                    if (errorList.Count > 0)
                    {
                        args.ExpectedCreateMonitoredItemsCalls++;
                    }
                    // initialize a list containing the result list for each call to CreateMonitoredItems
                    args.CreateMonitoredItemsResults = new List<List<StatusCode>>();
                    // One null placeholder per expected call. For example, items with Both and
                    // Source give 2 slots, and completion waits until both are non-null.
                    for (int i = 0; i < args.ExpectedCreateMonitoredItemsCalls; i++)
                    {
                        args.CreateMonitoredItemsResults.Add(null);
                    }

                    // Numbering starts at 1 because the completion handler subtracts 1 to get the
                    // slot index.
                    int currentCreateMonitoredItemsCall = 1;
                    if (noSourceTimestampList.Count > 0)
                    {
                        args.CurrentCreateMonitoredItemsCall = currentCreateMonitoredItemsCall++;
                        BeginCreateMonitoredItems(noSourceTimestampList, TimestampsToReturn.Neither, args.RequestSettings,
                            CreateSlotCallback(args.CurrentCreateMonitoredItemsCall), args);
                    }
                    if (bothTimestampList.Count > 0)
                    {
                        args.CurrentCreateMonitoredItemsCall = currentCreateMonitoredItemsCall++;
                        BeginCreateMonitoredItems(bothTimestampList, TimestampsToReturn.Both, args.RequestSettings,
                            CreateSlotCallback(args.CurrentCreateMonitoredItemsCall), args);
                    }
                    if (serverTimestampList.Count > 0)
                    {
                        args.CurrentCreateMonitoredItemsCall = currentCreateMonitoredItemsCall++;
                        BeginCreateMonitoredItems(serverTimestampList, TimestampsToReturn.Server, args.RequestSettings,
                            CreateSlotCallback(args.CurrentCreateMonitoredItemsCall), args);
                    }
                    if (sourceTimestampList.Count > 0)
                    {
                        args.CurrentCreateMonitoredItemsCall = currentCreateMonitoredItemsCall++;
                        BeginCreateMonitoredItems(sourceTimestampList, TimestampsToReturn.Source, args.RequestSettings,
                            CreateSlotCallback(args.CurrentCreateMonitoredItemsCall), args);
                    }
                    if (errorList.Count > 0)
                    {
                        args.CurrentCreateMonitoredItemsCall = currentCreateMonitoredItemsCall++;
                        // Items with an Invalid setting are sent with args.TimestampsToReturn.
                        // BeginCreate never sets that property, so it keeps its default value.
                        BeginCreateMonitoredItems(errorList, args.TimestampsToReturn, args.RequestSettings,
                            CreateSlotCallback(args.CurrentCreateMonitoredItemsCall), args);
                    }
                }
                else
                {
                    // With no saved items the create completes right away, and Results stays null.
                    args.OperationCompleted();
                }
            }
            catch (Exception e)
            {
                args.Fault(e);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Subscription.OnCreateComplete");
                }
            }
        }

        /// <summary>
        /// Returns a callback that records the slot of one create-monitored-items call.
        /// </summary>
        /// <param name="slot">The 1-based slot number of the call.</param>
        private AsyncCallback CreateSlotCallback(int slot)
        {
            return r =>
            {
                ((CreateMonitoredItemsAsyncResult)r).CurrentCreateMonitoredItemsCall = slot;
                OnCreateMonitoredItemsAfterCreateComplete(r);
            };
        }

        /// <summary>
        /// Handles the results of a create-monitored-items request.
        /// </summary>
        /// <param name="result">The result.</param>
        private void OnCreateMonitoredItemsAfterCreateComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow(
                    "=> Subscription.OnCreateMonitoredItemsAfterCreateComplete(SubscriptionId={0}, SessionId={1})", m_subscriptionId, m_session?.SessionId);
            }

            CreateMonitoredItemsAsyncResult args = (CreateMonitoredItemsAsyncResult)result.AsyncState;

            try
            {
                List<StatusCode> monitoredItemResults = EndCreateMonitoredItems(result);

                // With a single timestamp group there is only one call, so its results go straight
                // to the caller with no merging.
                if (args.ExpectedCreateMonitoredItemsCalls == 1)
                {
                    args.Results = monitoredItemResults;

                    args.OperationCompleted();
                }
                else
                {
                    lock (m_lock)
                    {
                        // The slot number is captured when each call is issued and carried on
                        // that call's own result, so each group fills its own slot.
                        args.CreateMonitoredItemsResults[((CreateMonitoredItemsAsyncResult)result).CurrentCreateMonitoredItemsCall - 1] = monitoredItemResults;
                        bool allCreateMonitoredItemsCallsCompleted = true;
                        //check if all calls have been completed
                        foreach (var result2 in args.CreateMonitoredItemsResults)
                        {
                            if (result2 == null)
                            {
                                allCreateMonitoredItemsCallsCompleted = false;
                            }
                        }
                        if (allCreateMonitoredItemsCallsCompleted)
                        {
                            // build return result accross all calls
                            args.Results = new List<StatusCode>();
                            // Results are concatenated in slot order (Neither, Both, Server,
                            // Source, Invalid), which is the order args.MonitoredItems was put
                            // in before the calls were issued.
                            foreach (var result2 in args.CreateMonitoredItemsResults)
                            {
                                args.Results.AddRange(result2);
                            }
                            args.OperationCompleted();
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                args.Fault(exception);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Subscription.OnCreateMonitoredItemsAfterCreateComplete");
                }
            }
        }

        /// <summary>
        /// Modifies the subscription on the server.
        /// </summary>
        public void Modify()
        {
            IAsyncResult result = BeginModify(null, null, null);
            EndModify(result);
        }

        /// <summary>
        /// Modifies the subscription on the server using the specified settings.
        /// </summary>
        /// <param name="settings">The settings.</param>
        public void Modify(RequestSettings settings)
        {
            IAsyncResult result = BeginModify(settings, null, null);
            EndModify(result);
        }

        /// <summary>
        /// Begins an asynchronous operation to modify a subscription.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="userData">The arbitrary data object to associate with the operation.</param>
        /// <returns>The asynchronous invocation.</returns>
        public IAsyncResult BeginModify(
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Subscription.BeginModify(SubscriptionId={0}, SessionId={1})", SubscriptionId, m_session?.SessionId);
            }

            try
            {
                CheckInState(State.Created);

                // trace calling parameters.
                if (TraceBase<TraceClientModuleInfo>.IncludeData)
                {
                    TraceBlock block = TraceBase<TraceClientModuleInfo>.StartDataBlock();
                    TraceBase<TraceClientModuleInfo>.Data(block, "Subscription {");
                    TraceBase<TraceClientModuleInfo>.Data(block, "   PublishingInterval = {0}", PublishingInterval);
                    TraceBase<TraceClientModuleInfo>.Data(block, "   Lifetime = {0}", Lifetime);
                    TraceBase<TraceClientModuleInfo>.Data(block, "   MaxKeepAliveTime = {0}", MaxKeepAliveTime);
                    TraceBase<TraceClientModuleInfo>.Data(block, "   MaxNotificationsPerPublish = {0}", MaxNotificationsPerPublish);
                    TraceBase<TraceClientModuleInfo>.Data(block, "   Priority = {0}", Priority);
                    TraceBase<TraceClientModuleInfo>.Data(block, "   PublishingEnabled = {0}", PublishingEnabled);
                    TraceBase<TraceClientModuleInfo>.Data(block, "   UserData = {0}", UserData);
                    TraceBase<TraceClientModuleInfo>.Data(block, "}");
                    TraceBase<TraceClientModuleInfo>.EndDataBlock(block);
                }

                // send the request.
                ModifyAsyncResult args = new ModifyAsyncResult(callback, userData, 0)
                {
                    RequestSettings = (settings == null) ? DefaultRequestSettings : settings,
                    UpdatePublishingEnabled = !(PublishingEnabled == CurrentPublishingEnabled),
                    PublishingEnabled = PublishingEnabled
                };

                m_session.BeginModifySubscription(this, args.RequestSettings, OnModifyComplete, args);

                return args;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Subscription.BeginModify");
                }
            }
        }

        /// <summary>
        /// Finishes an asynchronous operation to modify a subscription.
        /// </summary>
        /// <param name="result">The result of an asynchronous invocation.</param>
        public void EndModify(
            IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall(
                    "=> Subscription.EndModify(SubscriptionId={0}, SessionId={1})", m_subscriptionId, m_session?.SessionId);
            }

            try
            {
                AsyncResultBase.WaitForComplete(result);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Subscription.EndModify");
                }
            }
        }

        /// <summary>
        /// Handles the results of a modify request.
        /// </summary>
        /// <param name="result">The result.</param>
        private void OnModifyComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow(
                    "=> Subscription.OnModifyComplete(SubscriptionId={0}, SessionId={1})", m_subscriptionId, m_session?.SessionId);
            }

            ModifyAsyncResult args = (ModifyAsyncResult)result.AsyncState;

            try
            {
                // read results.
                m_session.EndModifySubscription(result);

                if (TraceBase<TraceClientModuleInfo>.IncludeData)
                {
                    TraceBlock block = TraceBase<TraceClientModuleInfo>.StartDataBlock();
                    TraceBase<TraceClientModuleInfo>.Data(block, "Subscription {");
                    TraceBase<TraceClientModuleInfo>.Data(block, "   CurrentPublishingInterval = {0}", PublishingInterval);
                    TraceBase<TraceClientModuleInfo>.Data(block, "   CurrentLifetime = {0}", Lifetime);
                    TraceBase<TraceClientModuleInfo>.Data(block, "   CurrentMaxKeepAliveTime = {0}", MaxKeepAliveTime);
                    TraceBase<TraceClientModuleInfo>.Data(block, "   CurrentMaxNotificationsPerPublish = {0}", MaxNotificationsPerPublish);
                    TraceBase<TraceClientModuleInfo>.Data(block, "   CurrentPriority = {0}", Priority);
                    TraceBase<TraceClientModuleInfo>.Data(block, "}");
                    TraceBase<TraceClientModuleInfo>.EndDataBlock(block);
                }

                // check if publishing mode must be changed.
                if (PublishingEnabled != CurrentPublishingEnabled)
                {
                    m_session.BeginSetPublishingMode(this, args.PublishingEnabled, args.RequestSettings, OnSetPublishingModeComplete, args);
                }
                else
                {
                    args.OperationCompleted();
                }
            }
            catch (Exception exception)
            {
                args.Fault(exception);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Subscription.OnModifyComplete");
                }
            }
        }

        /// <summary>
        /// Handles the results of a set publishing mode request.
        /// </summary>
        /// <param name="result">The result.</param>
        private void OnSetPublishingModeComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Subscription.OnSetPublishingModeComplete(SubscriptionId={0}, SessionId={1})", m_subscriptionId, m_session?.SessionId);
            }

            ModifyAsyncResult args = (ModifyAsyncResult)result.AsyncState;

            try
            {
                m_session.EndSetPublishingMode(result);

                if (TraceBase<TraceClientModuleInfo>.IncludeData)
                {
                    TraceBase<TraceClientModuleInfo>.Data("Subscription {{ CurrentPublishingEnabled={0} }}", PublishingEnabled);
                }

                args.OperationCompleted();
            }
            catch (Exception exception)
            {
                args.Fault(exception);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Subscription.OnSetPublishingModeComplete");
                }
            }
        }

        /// <summary>
        /// Deletes the subscription from the server.
        /// </summary>
        public void Delete()
        {
            IAsyncResult result = BeginDelete(null, null, null);
            EndDelete(result);
        }

        /// <summary>
        /// Deletes the subscription on the server using the specified settings.
        /// </summary>
        /// <param name="settings">The settings.</param>
        public void Delete(RequestSettings settings)
        {
            IAsyncResult result = BeginDelete(settings, null, null);
            EndDelete(result);
        }

        /// <summary>
        /// Begins an asynchronous operation to delete a subscription.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="userData">The arbitrary data object to associate with the operation.</param>
        /// <returns>The asynchronous invocation.</returns>
        public IAsyncResult BeginDelete(
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Subscription.BeginDelete(SubscriptionId={0}, SessionId={1})", m_subscriptionId, m_session?.SessionId);
            }

            try
            {
                CheckNotInState(State.Deleted);

                // copy operation timeout from callers settings if set.
                int operationTimeout = (settings != null) ? settings.OperationTimeout : Session.DefaultRequestSettings.OperationTimeout;

                AsyncResultBase args = new AsyncResultBase(callback, userData, operationTimeout);

                m_session.BeginDeleteSubscription(m_subscriptionId, DefaultRequestSettings, OnDeleteComplete, args);

                return args;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Subscription.BeginDelete");
                }
            }
        }

        /// <summary>
        /// Finishes an asynchronous operation to delete a subscription.
        /// </summary>
        /// <param name="result">The result of an asynchronous invocation.</param>
        public void EndDelete(
            IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall(
                    "=> Subscription.EndDelete(SubscriptionId={0}, SessionId={1})", m_subscriptionId, m_session?.SessionId);
            }

            try
            {
                AsyncResultBase.WaitForComplete(result);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Subscription.EndDelete");
                }
            }
        }

        /// <summary>
        /// Handles the results of a delete request.
        /// </summary>
        /// <param name="result">The result.</param>
        private void OnDeleteComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow(
                    "=> Subscription.OnDeleteComplete(SubscriptionId={0}, SessionId={1})", m_subscriptionId, m_session?.SessionId);
            }

            AsyncResultBase args = (AsyncResultBase)result.AsyncState;

            try
            {
                // read results.
                m_session.EndDeleteSubscription(result);

                // notify application of status change.
                UpdateStatus(SubscriptionConnectionStatus.Deleted, StatusCodes.Good);

                args.OperationCompleted();
            }
            catch (Exception exception)
            {
                args.Fault(exception);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Subscription.OnDeleteComplete");
                }
            }
        }
        #endregion

        #region Internal Methods

        /// <summary>
        /// Transfers the subscription to a new session.
        /// </summary>
        /// <param name="session">The session.</param>
        internal void ChangeSession(Session session)
        {
            if (session == null)
            {
                throw new ArgumentNullException(nameof(session));
            }

            m_session = session;
        }

        /// <summary>
        /// Adds the subscription to a new session after it transfers.
        /// </summary>
        /// <param name="subscriptionId">The new subscription id.</param>
        /// <param name="availableSequenceNumbers">The sequence numbers available for republish.</param>
        /// <param name="settings">The settings.</param>
        public void Transfer(
            uint subscriptionId,
            List<uint> availableSequenceNumbers,
            RequestSettings settings)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall(
                    "=> Subscription.Transfer(SubscriptionId={0}, SessionId={1})", subscriptionId, m_session?.SessionId);
            }

            try
            {
                // trace calling parameters.
                if (TraceBase<TraceClientModuleInfo>.IncludeData)
                {
                    TraceBlock block = TraceBase<TraceClientModuleInfo>.StartDataBlock();
                    TraceBase<TraceClientModuleInfo>.Data(block, "Subscription {");
                    TraceBase<TraceClientModuleInfo>.Data(block, "   SubscriptionId = {0}", subscriptionId);
                    TraceBase<TraceClientModuleInfo>.Data(block, "   PublishingInterval = {0}", PublishingInterval);
                    TraceBase<TraceClientModuleInfo>.Data(block, "   Lifetime = {0}", Lifetime);
                    TraceBase<TraceClientModuleInfo>.Data(block, "   MaxKeepAliveTime = {0}", MaxKeepAliveTime);
                    TraceBase<TraceClientModuleInfo>.Data(block, "   MaxNotificationsPerPublish = {0}", MaxNotificationsPerPublish);
                    TraceBase<TraceClientModuleInfo>.Data(block, "   PublishingEnabled = {0}", PublishingEnabled);
                    TraceBase<TraceClientModuleInfo>.Data(block, "   Priority = {0}", Priority);
                    TraceBase<TraceClientModuleInfo>.Data(block, "   UserData = {0}", UserData);
                    TraceBase<TraceClientModuleInfo>.Data(block, "}");
                    TraceBase<TraceClientModuleInfo>.EndDataBlock(block);
                }

                // update status.
                m_subscriptionId = subscriptionId;
                UpdateStatus(SubscriptionConnectionStatus.Transferred, StatusCodes.Good);

                // determine if there is an outstanding publish acknowledgement to send.
                if ((availableSequenceNumbers != null) && (availableSequenceNumbers.Count > 0))
                {
                    // Created without a callback, so nobody waits on it. Errors from the chain
                    // surface only in the log.
                    TransferCallbackData args = new TransferCallbackData(null, null, 0)
                    {
                        RequestSettings = (settings == null) ? DefaultRequestSettings : settings,
                        AvailableSequenceNumbers = availableSequenceNumbers
                    };

                    BeginRepublish(
                        args.AvailableSequenceNumbers[0],
                        args.RequestSettings,
                        OnRepublishAfterTransferComplete,
                        args);
                }
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Subscription.Transfer");
                }
            }
        }

        /// <summary>
        /// Updates the attributes of a subscription.
        /// </summary>
        /// <param name="settings">The settings.</param>
        public void Recreate(RequestSettings settings)
        {
            Recreate(null, settings);
        }

        /// <summary>
        /// Updates the attributes of a subscription.
        /// </summary>
        /// <param name="oldNamespaceUris">The string table containing the namespace used by the subscription.</param>
        /// <param name="settings">The settings.</param>
        public void Recreate(NamespaceTable oldNamespaceUris, RequestSettings settings)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Subscription.Recreate(SessionId={0})", m_session?.SessionId);
            }
            SubscriptionRecreatedEventArgs args = new SubscriptionRecreatedEventArgs();
            args.OldNamespaceUris = oldNamespaceUris;

            try
            {
                // Node ids are remapped only when a saved namespace table is given and differs
                // from the session's table.
                if (oldNamespaceUris != null && !oldNamespaceUris.Equals(Session.NamespaceUris))
                {
                    MapNamespacesForMonitoredItems(oldNamespaceUris, args);
                }

                // remove the subscription from the SDK/server.
                m_session.RemoveSubscription(SubscriptionId);

                // update status.
                UpdateStatus(SubscriptionConnectionStatus.Deleted, StatusCodes.Good);

                // add the subscription back into the server.
                BeginCreate(settings, OnRecreateComplete, args);
            }
            catch (Exception e)
            {
                TraceBase<TraceClientModuleInfo>.Error(e, "Unexpected error re-creating a subscription.");

                args.Exception = e;
                // On failure every current monitored item is reported as removed.
                args.RemovedMonitoredItems.AddRange(MonitoredItems);

                // notify the application of a recreate failure.
                m_session.AddSubscription(this);
                RaiseRecreatedEvent(args);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Subscription.Recreate");
                }
            }
        }

        /// <summary>
        /// Updates the namespace indexes for monitored items from one string table to another.
        /// </summary>
        /// <param name="namespaceUris">The new namespace uris.</param>
        /// <param name="args">The event arguments.</param>
        private void MapNamespacesForMonitoredItems(NamespaceTable namespaceUris, SubscriptionRecreatedEventArgs args)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Subscription.MapNamespacesForMonitoredItems(SubscriptionId={0})", SubscriptionId);
            }

            try
            {
                var mapping = Session.NamespaceUris.CreateMapping(namespaceUris, false);

                // check if identity mapping.
                List<ushort> changes = new List<ushort>();

                // Only indexes that map to a different position need work. An identity mapping
                // returns early and leaves every node id unchanged.
                for (int ii = 0; ii < mapping.Length; ii++)
                {
                    if (ii != mapping[ii])
                    {
                        changes.Add((ushort)ii);
                    }
                }

                if (changes.Count == 0)
                {
                    return;
                }

                // show the changes in the mapping.
                if (TraceBase<TraceClientModuleInfo>.IncludeData)
                {
                    TraceBlock block = TraceBase<TraceClientModuleInfo>.StartDataBlock();
                    TraceBase<TraceClientModuleInfo>.Data(block, "Mapping of Namespaces of MonitoredItems required {");

                    foreach (ushort ii in changes)
                    {
                        TraceBase<TraceClientModuleInfo>.Data(block, "   {0} -> {1}", ii, mapping[ii]);
                    }

                    TraceBase<TraceClientModuleInfo>.Data(block, "}");
                    TraceBase<TraceClientModuleInfo>.EndDataBlock(block);
                }

                // update the monitored items and dictionary.
                foreach (MonitoredItem monitoredItem in MonitoredItems)
                {
                    if (changes.Contains(monitoredItem.NodeId.NamespaceIndex))
                    {
                        ushort namespaceIndex = mapping[monitoredItem.NodeId.NamespaceIndex];

                        // ushort.MaxValue marks a namespace missing from the new table. Such items
                        // are dropped from the handle dictionary and reported instead of being
                        // rewritten.
                        if (namespaceIndex == ushort.MaxValue)
                        {
                            args.NotMappedMonitoredItems.Add(monitoredItem);
                            m_monitoredItemsByClientHandle.Remove(monitoredItem.ClientHandle);
                            continue;
                        }

                        monitoredItem.NodeId = new NodeId(monitoredItem.NodeId.IdType, monitoredItem.NodeId.Identifier, namespaceIndex);
                    }
                }
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Subscription.MapNamespacesForMonitoredItems(SubscriptionId={0})", SubscriptionId);
                }
            }
        }

        /// <summary>
        /// Called after a reconnect.
        /// </summary>
        internal void Reactivate(RequestSettings settings)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Subscription.Reactivate(SessionId={0})", m_session?.SessionId);
            }

            try
            {
                // After a keep-alive the last sequence number has not yet been received as data,
                // so republish asks for that number again. Otherwise it asks for the next one.
                BeginRepublish(
                    (m_lastNotificationWasKeepAlive) ? m_lastNumberInSequence : (m_lastNumberInSequence + 1),
                    settings,
                    OnRepublishAfterReactivateComplete,
                    settings);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Subscription.Reactivate");
                }
            }
        }

        /// <summary>
        /// Handles the results of a republish request.
        /// </summary>
        /// <param name="result">The result.</param>
        private void OnRepublishAfterReactivateComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow(
                    "=> Subscription.OnRepublishAfterReactivateComplete(SubscriptionId={0}, SessionId={1})", m_subscriptionId, m_session?.SessionId);
            }

            try
            {
                // Republish continues one number at a time until the server reports an error, and
                // then normal publishing restarts.
                bool start = true;

                try
                {
                    EndRepublish(result);
                }
                catch (StatusException svc)
                {
                    // An invalid subscription id means the server no longer has the subscription.
                    // Recreate replaces the whole republish loop, so publishing is not started
                    // from here.
                    if (svc.StatusCode == StatusCodes.BadSubscriptionIdInvalid)
                    {
                        TraceBase<TraceClientModuleInfo>.Error(svc, "Recreating subscription on republish error.");

                        // must recreate subscription - this will call republish automatically.
                        Recreate(null);
                        return;
                    }

                    // ignore errors caused by missing sequence numbers and keep alive messages.
                    if (svc.StatusCode != StatusCodes.BadMessageNotAvailable &&
                        svc.StatusCode != StatusCodes.BadSequenceNumberInvalid)
                    {
                        TraceBase<TraceClientModuleInfo>.Error(svc, "Unexpected error during republish.");
                    }

                    start = false;
                }

                if (start)
                {
                    // The next number is computed from m_lastNumberInSequence, which the previous
                    // republish advanced through CheckSequenceNumber.
                    BeginRepublish(
                        m_lastNumberInSequence + 1,
                        (RequestSettings)result.AsyncState,
                        OnRepublishAfterReactivateComplete,
                        result.AsyncState);
                }
                else
                {
                    m_session.StartPublishing();
                }
            }
            catch (Exception e)
            {
                TraceBase<TraceClientModuleInfo>.Error(e, "Unexpected error sending next request to republish.");
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Subscription.OnRepublishAfterTransferComplete");
                }
            }
        }

        /// <summary>
        /// Handles the results of a republish request.
        /// </summary>
        /// <param name="result">The result of the async call.</param>
        private void OnRepublishAfterTransferComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow(
                    "=> Subscription.OnRepublishAfterTransferComplete(SubscriptionId={0}, SessionId={1})", m_subscriptionId, m_session?.SessionId);
            }

            TransferCallbackData args = (TransferCallbackData)result.AsyncState;

            try
            {
                try
                {
                    EndRepublish(result);
                }
                catch (StatusException svc)
                {
                    // ignore messages that are no longer available.
                    if (svc.StatusCode != StatusCodes.BadMessageNotAvailable)
                    {
                        throw new StatusException(svc, StatusCodes.BadUnexpectedError);
                    }
                }

                // initiate the next acknowlege.
                args.Index++;

                if (args.Index < args.AvailableSequenceNumbers.Count)
                {
                    BeginRepublish(
                        args.AvailableSequenceNumbers[args.Index],
                        args.RequestSettings,
                        OnRepublishAfterTransferComplete,
                        args);
                }
                else
                {
                    // start publishing.
                    m_session.StartPublishing();
                }
            }
            catch (Exception e)
            {
                TraceBase<TraceClientModuleInfo>.Error(e, "Unexpected error sending next request to republish.");
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Subscription.OnRepublishAfterTransferComplete");
                }
            }
        }

        /// <summary>
        /// Handles the results of a regenerate request
        /// </summary>
        /// <param name="result">The result of the async call.</param>
        private void OnRecreateComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow(
                    "=> Subscription.OnRecreateComplete(SubscriptionId={0}, SessionId={1})", m_subscriptionId, m_session?.SessionId);
            }

            // OnRecreateComplete is the callback passed to BeginCreate, and BeginCreate stores the
            // recreate event args as AsyncState. The result itself is the
            // CreateMonitoredItemsAsyncResult.
            SubscriptionRecreatedEventArgs args = result.AsyncState as SubscriptionRecreatedEventArgs;
            CreateMonitoredItemsAsyncResult monitoredItemsResult = result as CreateMonitoredItemsAsyncResult;

            try
            {
                // read the result.
                EndCreate(result);

                // update subscription.
                for (int ii = 0; ii < monitoredItemsResult.MonitoredItems.Count; ii++)
                {
                    if (monitoredItemsResult.Results[ii].IsBad())
                    {
                        args.RemovedMonitoredItems.Add(monitoredItemsResult.MonitoredItems[ii]);
                        args.StatusCodes.Add(monitoredItemsResult.Results[ii]);
                    }
                }

                // restore the links between monitored items.
                if (m_links != null)
                {
                    RecreateLinks(args);
                }

                // notify the application.
                RaiseRecreatedEvent(args);
            }
            catch (Exception e)
            {
                TraceBase<TraceClientModuleInfo>.Error(e, "Unexpected error re-creating a subscription.");

                // int he event of a fault the result of the re-create is finalized
                // and we need to restore the subscription back so it gets republished
                // when the session is reconnected.
                if (m_session.MessageContext == null)
                {
                    m_session.AddSubscription(this);

                    // update the list of monitored items.
                    lock (m_lock)
                    {
                        foreach (MonitoredItem monitoredItem in monitoredItemsResult.MonitoredItems)
                        {
                            m_monitoredItemsByClientHandle[monitoredItem.ClientHandle] = monitoredItem;
                        }

                        // The array is rebuilt from the dictionary, so its order is the
                        // dictionary's enumeration order.
                        m_monitoredItems = new List<MonitoredItem>(m_monitoredItemsByClientHandle.Values).ToArray();
                    }

                    return;
                }

                args.RemovedMonitoredItems.AddRange(monitoredItemsResult.MonitoredItems);
                args.Exception = e;

                // notify the application a fault occured.
                m_session.AddSubscription(this);
                RaiseRecreatedEvent(args);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Subscription.OnRecreateComplete");
                }
            }
        }

        /// <summary>
        /// Restores the links between monitored items after a recreate.
        /// </summary>
        /// <param name="args">The event arguments.</param>
        private void RecreateLinks(SubscriptionRecreatedEventArgs args)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Subscription.RecreateLinks(SubscriptionId={0}, SessionId={1})", m_subscriptionId, m_session?.SessionId);
            }

            try
            {
                // save the links - cannot use the local dictionary since it was cleared.
                Dictionary<MonitoredItem, List<MonitoredItem>> links;

                // m_links is taken and cleared before SetTriggering is called again. Every
                // successful link is added back into m_links by OnSetTriggeringComplete.
                lock (m_lock)
                {
                    links = m_links;
                    m_links = null;
                }

                if (links != null)
                {
                    Dictionary<MonitoredItem, List<MonitoredItem>> errors = new Dictionary<MonitoredItem, List<MonitoredItem>>();

                    // attempt to reset links - need to wait here because the subscription IDs may
                    // have changed and linksMay be moved to a new Subscription object.
                    foreach (KeyValuePair<MonitoredItem, List<MonitoredItem>> link in links)
                    {
                        try
                        {
                            // The calls are synchronous and run one triggering item at a time. A
                            // failure for one item is recorded and the loop moves on to the next.
                            SetTriggeringResult results = SetTriggering(link.Key, link.Value, null, null);

                            List<MonitoredItem> errorsForTriggeringItem = new List<MonitoredItem>();

                            for (int ii = 0; ii < results.AddResults.Count; ii++)
                            {
                                if (results.AddResults[ii].IsBad())
                                {
                                    // AddResults is matched to link.Value by index.
                                    errorsForTriggeringItem.Add(link.Value[ii]);
                                }
                            }

                            if (errorsForTriggeringItem.Count > 0)
                            {
                                errors.Add(link.Key, errorsForTriggeringItem);
                            }
                        }
                        catch (Exception)
                        {
                            errors.Add(link.Key, link.Value);
                        }
                    }

                    if (errors.Count > 0)
                    {
                        args.RemovedLinks = errors;
                    }
                }
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Subscription.RecreateLinks(SubscriptionId={0}, SessionId={1})", m_subscriptionId, m_session?.SessionId);
                }
            }
        }

        /// <summary>
        /// Handles the results of a set triggering request.
        /// </summary>
        /// <param name="result">The result.</param>
        private void OnSetTriggeringAfterRecreateComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow(
                    "=> Subscription.OnSetTriggeringAfterRecreateComplete(SubscriptionId={0}, SessionId={1})", m_subscriptionId, m_session?.SessionId);
            }

            try
            {
                EndSetTriggering(result);
            }
            catch (Exception e)
            {
                TraceBase<TraceClientModuleInfo>.Error(e, "Unexpected error when calling SetTriggering after Recreate");
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Subscription.OnSetTriggeringAfterRecreateComplete");
                }
            }
        }
        #endregion

        #region MonitoredItemService Methods

        /// <summary>
        /// Create monitored items.
        /// </summary>
        /// <param name="monitoredItems">The monitored items.</param>
        /// <returns>The list of result codes for the create operation.</returns>
        public List<StatusCode> CreateMonitoredItems(
            IList<MonitoredItem> monitoredItems)
        {
            // create the monitored items.
            IAsyncResult asyncResult = BeginCreateMonitoredItems(
                monitoredItems,
                DefaultTimestampsToReturn,
                null,
                null,
                null);

            // wait for results.
            return EndCreateMonitoredItems(asyncResult);
        }

        /// <summary>
        /// Create monitored items with the specified settings.
        /// </summary>
        /// <param name="monitoredItems">The monitored items.</param>
        /// <param name="settings">The settings.</param>
        /// <returns>The list of result codes for the create operation.</returns>
        public List<StatusCode> CreateMonitoredItems(
            IList<MonitoredItem> monitoredItems,
            RequestSettings settings)
        {
            // create the monitored items.
            IAsyncResult asyncResult = BeginCreateMonitoredItems(
                monitoredItems,
                DefaultTimestampsToReturn,
                settings,
                null,
                null);

            // wait for results.
            return EndCreateMonitoredItems(asyncResult);
        }

        /// <summary>
        /// Create monitored items with the specified settings.
        /// </summary>
        /// <param name="monitoredItems">The monitored items.</param>
        /// <param name="timestampsToReturn">The timestampsToReturn to use for all monitoredItems.</param>
        /// <param name="settings">The settings.</param>
        /// <returns>The list of result codes for the create operation.</returns>
        public List<StatusCode> CreateMonitoredItems(
            IList<MonitoredItem> monitoredItems,
            TimestampsToReturn timestampsToReturn,
            RequestSettings settings)
        {
            // create the monitored items.
            IAsyncResult asyncResult = BeginCreateMonitoredItems(
                monitoredItems,
                timestampsToReturn,
                settings,
                null,
                null);

            // wait for results.
            return EndCreateMonitoredItems(asyncResult);
        }

        /// <summary>
        /// Begins an asynchronous invocation.
        /// </summary>
        /// <param name="monitoredItems">The monitored items.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="userData">The arbitrary data object to associate with the operation.</param>
        /// <returns>The asynchronous invocation.</returns>
        public IAsyncResult BeginCreateMonitoredItems(
            IList<MonitoredItem> monitoredItems,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            return BeginCreateMonitoredItems(monitoredItems, DefaultTimestampsToReturn, settings, callback, userData);
        }

        /// <summary>
        /// Begins an asynchronous invocation.
        /// </summary>
        /// <param name="monitoredItems">The monitored items.</param>
        /// <param name="timestampsToReturn">The timestamps to return.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="userData">The arbitrary data object to associate with the operation.</param>
        /// <returns>The asynchronous invocation.</returns>
        public IAsyncResult BeginCreateMonitoredItems(
            IList<MonitoredItem> monitoredItems,
            TimestampsToReturn timestampsToReturn,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Subscription.BeginCreateMonitoredItems(SubscriptionId={0}, SessionId={1})", m_subscriptionId, m_session?.SessionId);
            }

            try
            {
                // check for nulls.
                if (monitoredItems == null || monitoredItems.Count == 0)
                {
                    throw new ArgumentException("At least one monitored item must be specified.", "monitoredItems");
                }

                // apply default values.
                foreach (MonitoredItem monitoredItem in monitoredItems)
                {
                    monitoredItem.TimestampsToReturn = timestampsToReturn;
                    // Each item gets a fresh handle from the shared counter, so a handle is not
                    // reused within one counter sequence.
                    monitoredItem.ClientHandle = (uint)Utils.IncrementIdentifier(ref m_itemCounter);

                    lock (m_lock)
                    {
                        m_monitoredItemsByClientHandle[monitoredItem.ClientHandle] = monitoredItem;
                    }

                    // trace calling parameters.
                    if (TraceBase<TraceClientModuleInfo>.IncludeData)
                    {
                        DataMonitoredItem dmi = monitoredItem as DataMonitoredItem;
                        EventMonitoredItem emi = monitoredItem as EventMonitoredItem;

                        TraceBlock block = TraceBase<TraceClientModuleInfo>.StartDataBlock();
                        TraceBase<TraceClientModuleInfo>.Data(block, "MonitoredItem {");
                        TraceBase<TraceClientModuleInfo>.Data(block, "   ClientHandle = {0}", monitoredItem.ClientHandle);
                        TraceBase<TraceClientModuleInfo>.Data(block, "   NodeId = {0}", monitoredItem.NodeId);
                        TraceBase<TraceClientModuleInfo>.Data(block, "   AttributeId = {0}", monitoredItem.AttributeId);
                        if (dmi != null)
                        {
                            TraceBase<TraceClientModuleInfo>.Data(block, "   IndexRange = {0}", dmi.IndexRange);
                            TraceBase<TraceClientModuleInfo>.Data(block, "   DataEncoding = {0}", dmi.DataEncoding);
                        }
                        TraceBase<TraceClientModuleInfo>.Data(block, "   SamplingInterval = {0}", monitoredItem.SamplingInterval);
                        TraceBase<TraceClientModuleInfo>.Data(block, "   QueueSize = {0}", monitoredItem.QueueSize);
                        TraceBase<TraceClientModuleInfo>.Data(block, "   DiscardOldest = {0}", monitoredItem.DiscardOldest);
                        TraceBase<TraceClientModuleInfo>.Data(block, "   MonitoringMode = {0}", monitoredItem.MonitoringMode);
                        if (dmi != null)
                        {
                            TraceBase<TraceClientModuleInfo>.Data(block, "   DeadbandType = {0}", dmi.DeadbandType);
                            TraceBase<TraceClientModuleInfo>.Data(block, "   Deadband = {0}", dmi.Deadband);
                            TraceBase<TraceClientModuleInfo>.Data(block, "   DataChangeTrigger = {0}", dmi.DataChangeTrigger);
                        }

                        if (emi != null)
                        {
                            TraceBase<TraceClientModuleInfo>.Data(block, "   EventFilter = {0}", emi.Filter);
                        }
                        TraceBase<TraceClientModuleInfo>.Data(block, "   UserData = {0}", monitoredItem.UserData);
                        TraceBase<TraceClientModuleInfo>.Data(block, "}");
                        TraceBase<TraceClientModuleInfo>.EndDataBlock(block);
                    }
                }

                CreateMonitoredItemsAsyncResult args = new CreateMonitoredItemsAsyncResult(callback, userData, 0)
                {
                    Session = m_session,
                    TimestampsToReturn = timestampsToReturn,
                    RequestSettings = (settings == null) ? DefaultRequestSettings : settings,
                    MonitoredItems = monitoredItems
                };

                // ensure subscription is created.
                if (m_state == State.Deleted)
                {
                    lock (m_lock)
                    {
                        args.Results = new List<StatusCode>();

                        foreach (MonitoredItem monitoredItem in monitoredItems)
                        {
                            monitoredItem.Subscription = this;
                            m_monitoredItemsByClientHandle[monitoredItem.ClientHandle] = monitoredItem;
                            args.Results.Add(StatusCodes.GoodCallAgain);
                        }

                        m_monitoredItems = new List<MonitoredItem>(m_monitoredItemsByClientHandle.Values).ToArray();
                    }

                    args.OperationCompleted();
                    return args;
                }

                CheckInState(State.Created);

                // send the request.
                args.Session.BeginCreateMonitoredItems(this, monitoredItems, timestampsToReturn, args.RequestSettings, OnCreateMonitoredItemsComplete, args);

                return args;
            }
            catch (Exception)
            {
                // If the request cannot be sent, the handles registered above are removed again,
                // so a failed call leaves no dictionary entries behind.
                lock (m_lock)
                {
                    foreach (MonitoredItem monitoredItem in monitoredItems)
                    {
                        m_monitoredItemsByClientHandle.Remove(monitoredItem.ClientHandle);
                    }
                }

                throw;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Subscription.BeginCreateMonitoredItems");
                }
            }
        }

        /// <summary>
        /// Finishes an asynchronous operation to create a monitored item.
        /// </summary>
        /// <param name="result">The result of an asynchronous invocation.</param>
        public List<StatusCode> EndCreateMonitoredItems(
            IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall(
                    "=> Subscription.EndCreateMonitoredItems(SubscriptionId={0}, SessionId={1})", m_subscriptionId, m_session?.SessionId);
            }

            CreateMonitoredItemsAsyncResult args = (CreateMonitoredItemsAsyncResult)result;

            try
            {
                AsyncResultBase.WaitForComplete(result);

                return args.Results;
            }
            catch (Exception)
            {
                // Removes the handles of items in a failed create, so their notifications are no
                // longer dispatched.
                lock (m_lock)
                {
                    foreach (MonitoredItem monitoredItem in args.MonitoredItems)
                    {
                        m_monitoredItemsByClientHandle.Remove(monitoredItem.ClientHandle);
                    }
                }

                throw;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Subscription.EndCreateMonitoredItems");
                }
            }
        }

        /// <summary>
        /// Handles the results of a create request.
        /// </summary>
        /// <param name="result">The result.</param>
        private void OnCreateMonitoredItemsComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow(
                    "=> Subscription.OnCreateMonitoredItemsComplete(SubscriptionId={0}, SessionId={1})", m_subscriptionId, m_session?.SessionId);
            }

            CreateMonitoredItemsAsyncResult args = (CreateMonitoredItemsAsyncResult)result.AsyncState;

            try
            {
                // read results.
                List<StatusCode> results = args.Session.EndCreateMonitoredItems(result);

                // save results and add to dictionary.
                lock (m_lock)
                {
                    for (int ii = 0; ii < args.MonitoredItems.Count; ii++)
                    {
                        MonitoredItem monitoredItem = args.MonitoredItems[ii];

                        monitoredItem.Subscription = this;

                        if (TraceBase<TraceClientModuleInfo>.IncludeData)
                        {
                            TraceBlock block = TraceBase<TraceClientModuleInfo>.StartDataBlock();
                            TraceBase<TraceClientModuleInfo>.Data(block, "MonitoredItem {");
                            TraceBase<TraceClientModuleInfo>.Data(block, "   ServerHandle = {0}", monitoredItem.ServerHandle);
                            TraceBase<TraceClientModuleInfo>.Data(block, "   ClientHandle = {0}", monitoredItem.ClientHandle);
                            TraceBase<TraceClientModuleInfo>.Data(block, "   CurrentSamplingInterval = {0}", monitoredItem.CurrentSamplingInterval);
                            TraceBase<TraceClientModuleInfo>.Data(block, "   CurrentQueueSize = {0}", monitoredItem.CurrentQueueSize);
                            TraceBase<TraceClientModuleInfo>.Data(block, "   CurrentDiscardOldest = {0}", monitoredItem.CurrentDiscardOldest);
                            TraceBase<TraceClientModuleInfo>.Data(block, "   CurrentMonitoringMode = {0}", monitoredItem.CurrentMonitoringMode);
                            TraceBase<TraceClientModuleInfo>.Data(block, "   Result = {0}", results[ii]);
                            TraceBase<TraceClientModuleInfo>.Data(block, "}");
                            TraceBase<TraceClientModuleInfo>.EndDataBlock(block);
                        }

                        // Items the server rejected are dropped from the dictionary. The caller
                        // can still find them through the returned results.
                        if (results[ii].IsBad())
                        {
                            m_monitoredItemsByClientHandle.Remove(monitoredItem.ClientHandle);
                        }
                    }

                    m_monitoredItems = new List<MonitoredItem>(m_monitoredItemsByClientHandle.Values).ToArray();
                }

                args.Results = results;

                args.OperationCompleted();
            }
            catch (Exception exception)
            {
                lock (m_lock)
                {
                    foreach (MonitoredItem monitoredItem in args.MonitoredItems)
                    {
                        m_monitoredItemsByClientHandle.Remove(monitoredItem.ClientHandle);
                    }
                }

                args.Fault(exception);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Subscription.OnCreateMonitoredItemsComplete");
                }
            }
        }

        /// <summary>
        /// Modify monitored items
        /// </summary>
        /// <param name="monitoredItems">The monitored items.</param>
        /// <returns>The list of result codes for the modify operation.</returns>
        public List<StatusCode> ModifyMonitoredItems(
            IList<MonitoredItem> monitoredItems)
        {
            // modify the monitored items.
            IAsyncResult asyncResult = BeginModifyMonitoredItems(
                monitoredItems,
                DefaultTimestampsToReturn,
                null,
                null,
                null);

            // wait for results.
            return EndModifyMonitoredItems(asyncResult);
        }

        /// <summary>
        /// Modify monitored items with the specified settings.
        /// </summary>
        /// <param name="monitoredItems">The monitored items.</param>
        /// <param name="settings">The settings.</param>
        /// <returns>The list of result codes for the modify operation.</returns>
        public List<StatusCode> ModifyMonitoredItems(
            IList<MonitoredItem> monitoredItems,
            RequestSettings settings)
        {
            // modify the monitored items.
            IAsyncResult asyncResult = BeginModifyMonitoredItems(
                monitoredItems,
                DefaultTimestampsToReturn,
                settings,
                null,
                null);

            // wait for results.
            return EndModifyMonitoredItems(asyncResult);
        }

        /// <summary>
        /// Modify monitored items with the specified settings.
        /// </summary>
        /// <param name="monitoredItems">The monitored items.</param>
        /// <param name="timestampsToReturn">The timestampsToReturn to use for all monitoredItems.</param>
        /// <param name="settings">The settings.</param>
        /// <returns>The list of result codes for the modify operation.</returns>
        public List<StatusCode> ModifyMonitoredItems(
            IList<MonitoredItem> monitoredItems,
            TimestampsToReturn timestampsToReturn,
            RequestSettings settings)
        {
            // modify the monitored items.
            IAsyncResult asyncResult = BeginModifyMonitoredItems(
                monitoredItems,
                timestampsToReturn,
                settings,
                null,
                null);

            // wait for results.
            return EndModifyMonitoredItems(asyncResult);
        }

        /// <summary>
        /// Begins an asynchronous operation to modify a monitored item.
        /// </summary>
        /// <param name="monitoredItems">The monitored items.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="userData">The arbitrary data object to associate with the operation.</param>
        /// <returns>The asynchronous invocation.</returns>
        public IAsyncResult BeginModifyMonitoredItems(
            IList<MonitoredItem> monitoredItems,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            return BeginModifyMonitoredItems(monitoredItems, DefaultTimestampsToReturn, settings, callback, userData);
        }

        /// <summary>
        /// Begins an asynchronous operation to modify a monitored item.
        /// </summary>
        /// <param name="monitoredItems">The monitored items.</param>
        /// <param name="timestampsToReturn">The timestamps to return.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="userData">The arbitrary data object to associate with the operation.</param>
        /// <returns>The asynchronous invocation.</returns>
        public IAsyncResult BeginModifyMonitoredItems(
            IList<MonitoredItem> monitoredItems,
            TimestampsToReturn timestampsToReturn,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Subscription.BeginModifyMonitoredItems(SubscriptionId={0}, SessionId={1})", m_subscriptionId, m_session?.SessionId);
            }

            try
            {
                // check for nulls.
                if (monitoredItems == null || monitoredItems.Count == 0)
                {
                    throw new ArgumentException("At least one monitored item must be specified.", "monitoredItems");
                }

                // check subscription.
                foreach (MonitoredItem monitoredItem in monitoredItems)
                {
                    if (!ReferenceEquals(this, monitoredItem.Subscription))
                    {
                        throw new ArgumentException("One or more of the monitored items does not belong to this subscription.", "monitoredItems");
                    }

                    // trace calling parameters.
                    if (TraceBase<TraceClientModuleInfo>.IncludeData)
                    {
                        DataMonitoredItem dmi = monitoredItem as DataMonitoredItem;

                        TraceBlock block = TraceBase<TraceClientModuleInfo>.StartDataBlock();
                        TraceBase<TraceClientModuleInfo>.Data(block, "MonitoredItem {");
                        TraceBase<TraceClientModuleInfo>.Data(block, "   ServerHandle = {0}", monitoredItem.ServerHandle);
                        TraceBase<TraceClientModuleInfo>.Data(block, "   ClientHandle = {0}", monitoredItem.ClientHandle);
                        TraceBase<TraceClientModuleInfo>.Data(block, "   SamplingInterval = {0}", monitoredItem.SamplingInterval);
                        TraceBase<TraceClientModuleInfo>.Data(block, "   QueueSize = {0}", monitoredItem.QueueSize);
                        TraceBase<TraceClientModuleInfo>.Data(block, "   DiscardOldest = {0}", monitoredItem.DiscardOldest);
                        TraceBase<TraceClientModuleInfo>.Data(block, "   MonitoringMode = {0}", monitoredItem.MonitoringMode);
                        if (dmi != null)
                        {
                            TraceBase<TraceClientModuleInfo>.Data(block, "   DeadbandType = {0}", dmi.DeadbandType);
                            TraceBase<TraceClientModuleInfo>.Data(block, "   Deadband = {0}", dmi.Deadband);
                            TraceBase<TraceClientModuleInfo>.Data(block, "   DataChangeTrigger = {0}", dmi.DataChangeTrigger);
                        }
                        TraceBase<TraceClientModuleInfo>.Data(block, "   UserData = {0}", monitoredItem.UserData);
                        TraceBase<TraceClientModuleInfo>.Data(block, "}");
                        TraceBase<TraceClientModuleInfo>.EndDataBlock(block);
                    }
                }

                CheckInState(State.Created);

                CreateMonitoredItemsAsyncResult args = new CreateMonitoredItemsAsyncResult(callback, userData, 0)
                {
                    Session = m_session,
                    TimestampsToReturn = timestampsToReturn,
                    RequestSettings = (settings == null) ? DefaultRequestSettings : settings,
                    MonitoredItems = monitoredItems
                };

                // send the request.
                args.Session.BeginModifyMonitoredItems(this, monitoredItems, timestampsToReturn, args.RequestSettings, OnModifyMonitoredItemsComplete, args);

                return args;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Subscription.BeginModifyMonitoredItems");
                }
            }
        }

        /// <summary>
        /// Finishes an asynchronous operation to modify a monitored item.
        /// </summary>
        /// <param name="result">The result of an asynchronous invocation.</param>
        public List<StatusCode> EndModifyMonitoredItems(
            IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall(
                    "=> Subscription.EndModifyMonitoredItems(SubscriptionId={0}, SessionId={1})", m_subscriptionId, m_session?.SessionId);
            }

            CreateMonitoredItemsAsyncResult args = (CreateMonitoredItemsAsyncResult)result;

            try
            {
                AsyncResultBase.WaitForComplete(result);

                return args.Results;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Subscription.EndModifyMonitoredItems");
                }
            }
        }

        /// <summary>
        /// Handles the results of a modify request.
        /// </summary>
        /// <param name="result">The result.</param>
        private void OnModifyMonitoredItemsComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow(
                    "=> Subscription.OnModifyMonitoredItemsComplete(SubscriptionId={0}, SessionId={1})", m_subscriptionId, m_session?.SessionId);
            }

            CreateMonitoredItemsAsyncResult args = (CreateMonitoredItemsAsyncResult)result.AsyncState;

            try
            {
                // read results.
                List<StatusCode> results = args.Session.EndModifyMonitoredItems(result);

                if (TraceBase<TraceClientModuleInfo>.IncludeData)
                {
                    for (int i = 0; i < args.MonitoredItems.Count; i++)
                    {
                        MonitoredItem monitoredItem = args.MonitoredItems[i];

                        if (TraceBase<TraceClientModuleInfo>.IncludeData)
                        {
                            TraceBlock block = TraceBase<TraceClientModuleInfo>.StartDataBlock();
                            TraceBase<TraceClientModuleInfo>.Data(block, "MonitoredItem {");
                            TraceBase<TraceClientModuleInfo>.Data(block, "   ServerHandle = {0}", monitoredItem.ServerHandle);
                            TraceBase<TraceClientModuleInfo>.Data(block, "   ClientHandle = {0}", monitoredItem.ClientHandle);
                            TraceBase<TraceClientModuleInfo>.Data(block, "   CurrentSamplingInterval = {0}", monitoredItem.CurrentSamplingInterval);
                            TraceBase<TraceClientModuleInfo>.Data(block, "   CurrentQueueSize = {0}", monitoredItem.CurrentQueueSize);
                            TraceBase<TraceClientModuleInfo>.Data(block, "   CurrentDiscardOldest = {0}", monitoredItem.CurrentDiscardOldest);
                            TraceBase<TraceClientModuleInfo>.Data(block, "   CurrentMonitoringMode = {0}", monitoredItem.CurrentMonitoringMode);
                            TraceBase<TraceClientModuleInfo>.Data(block, "   Result = {0}", results[i]);
                            TraceBase<TraceClientModuleInfo>.Data(block, "}");
                            TraceBase<TraceClientModuleInfo>.EndDataBlock(block);
                        }
                    }
                }

                args.Results = results;

                args.OperationCompleted();
            }
            catch (Exception exception)
            {
                args.Fault(exception);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Subscription.OnModifyMonitoredItemsComplete");
                }
            }
        }

        /// <summary>
        /// Deletes the monitored items.
        /// </summary>
        /// <param name="monitoredItems">The monitored items.</param>
        /// <returns>The results of the operation for each monitored item.</returns>
        public List<StatusCode> DeleteMonitoredItems(
            IList<MonitoredItem> monitoredItems)
        {
            // delete the monitored items.
            IAsyncResult asyncResult = BeginDeleteMonitoredItems(
                monitoredItems,
                null,
                null,
                null);

            // wait for results.
            return EndModifyMonitoredItems(asyncResult);
        }

        /// <summary>
        /// Deletes the monitored items.
        /// </summary>
        /// <param name="monitoredItems">The monitored items.</param>
        /// <param name="settings">The settings.</param>
        /// <returns>The results of the operation for each monitored item.</returns>
        public List<StatusCode> DeleteMonitoredItems(
            IList<MonitoredItem> monitoredItems,
            RequestSettings settings)
        {
            // delete the monitored items.
            IAsyncResult asyncResult = BeginDeleteMonitoredItems(
                monitoredItems,
                settings,
                null,
                null);

            // wait for results.
            return EndDeleteMonitoredItems(asyncResult);
        }

        /// <summary>
        /// Begins an asynchronous operation to delete monitored items.
        /// </summary>
        /// <param name="monitoredItems">The monitored items.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="userData">The arbitrary data object to associate with the operation.</param>
        /// <returns>The asynchronous invocation.</returns>
        public IAsyncResult BeginDeleteMonitoredItems(
            IList<MonitoredItem> monitoredItems,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Subscription.BeginDeleteMonitoredItems(SubscriptionId={0}, SessionId={1})", m_subscriptionId, m_session?.SessionId);
            }

            try
            {
                // check for nulls.
                if (monitoredItems == null || monitoredItems.Count == 0)
                {
                    throw new ArgumentException("At least one monitored item must be specified.", "monitoredItems");
                }

                // check subscription.
                foreach (MonitoredItem monitoredItem in monitoredItems)
                {
                    if (!ReferenceEquals(this, monitoredItem.Subscription))
                    {
                        throw new ArgumentException("One or more of the monitored items does not belong to this subscription.", "monitoredItems");
                    }
                }

                CheckInState(State.Created);

                CreateMonitoredItemsAsyncResult args = new CreateMonitoredItemsAsyncResult(callback, userData, 0)
                {
                    Session = m_session,
                    RequestSettings = (settings == null) ? DefaultRequestSettings : settings,
                    MonitoredItems = monitoredItems
                };

                lock (m_lock)
                {
                    // Items leave the local dictionary before the server is asked. Notifications
                    // already in flight for them are then dropped, whatever the server's result.
                    foreach (MonitoredItem monitoredItem in monitoredItems)
                    {
                        m_monitoredItemsByClientHandle.Remove(monitoredItem.ClientHandle);

                        if (TraceBase<TraceClientModuleInfo>.IncludeData)
                        {
                            TraceBlock block = TraceBase<TraceClientModuleInfo>.StartDataBlock();
                            TraceBase<TraceClientModuleInfo>.Data(block, "MonitoredItem {");
                            TraceBase<TraceClientModuleInfo>.Data(block, "   ServerHandle = {0}", monitoredItem.ServerHandle);
                            TraceBase<TraceClientModuleInfo>.Data(block, "   ClientHandle = {0}", monitoredItem.ClientHandle);
                            TraceBase<TraceClientModuleInfo>.Data(block, "   UserData = {0}", monitoredItem.UserData);
                            TraceBase<TraceClientModuleInfo>.Data(block, "}");
                            TraceBase<TraceClientModuleInfo>.EndDataBlock(block);
                        }
                    }

                    m_monitoredItems = new List<MonitoredItem>(m_monitoredItemsByClientHandle.Values).ToArray();
                }

                // send the request.
                args.Session.BeginDeleteMonitoredItems(this, monitoredItems, args.RequestSettings, OnDeleteMonitoredItemsComplete, args);

                return args;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Subscription.BeginDeleteMonitoredItems");
                }
            }
        }

        /// <summary>
        /// Finishes an asynchronous operation to delete a monitored item.
        /// </summary>
        /// <param name="result">The result of an asynchronous invocation.</param>
        public List<StatusCode> EndDeleteMonitoredItems(
            IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall(
                    "=> Subscription.EndDeleteMonitoredItems(SubscriptionId={0}, SessionId={1})", m_subscriptionId, m_session?.SessionId);
            }

            CreateMonitoredItemsAsyncResult args = (CreateMonitoredItemsAsyncResult)result;

            try
            {
                AsyncResultBase.WaitForComplete(result);

                return args.Results;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Subscription.EndDeleteMonitoredItems");
                }
            }
        }

        /// <summary>
        /// Handles the results of a delete request.
        /// </summary>
        /// <param name="result">The result.</param>
        private void OnDeleteMonitoredItemsComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow(
                    "=> Subscription.OnDeleteMonitoredItemsComplete(SubscriptionId={0}, SessionId={1})", m_subscriptionId, m_session?.SessionId);
            }

            CreateMonitoredItemsAsyncResult args = (CreateMonitoredItemsAsyncResult)result.AsyncState;

            try
            {
                // read results.
                List<StatusCode> results = args.Session.EndDeleteMonitoredItems(result);

                // save the result for each monitored item.
                for (int i = 0; i < args.MonitoredItems.Count; i++)
                {
                    MonitoredItem monitoredItem = args.MonitoredItems[i];
                    monitoredItem.LastError = results[i];

                    if (TraceBase<TraceClientModuleInfo>.IncludeData)
                    {
                        TraceBlock block = TraceBase<TraceClientModuleInfo>.StartDataBlock();
                        TraceBase<TraceClientModuleInfo>.Data(block, "MonitoredItem {");
                        TraceBase<TraceClientModuleInfo>.Data(block, "   ServerHandle = {0}", monitoredItem.ServerHandle);
                        TraceBase<TraceClientModuleInfo>.Data(block, "   ClientHandle = {0}", monitoredItem.ClientHandle);
                        TraceBase<TraceClientModuleInfo>.Data(block, "   Result = {0}", results[i]);
                        TraceBase<TraceClientModuleInfo>.Data(block, "}");
                        TraceBase<TraceClientModuleInfo>.EndDataBlock(block);
                    }
                }

                args.Results = results;

                args.OperationCompleted();
            }
            catch (Exception exception)
            {
                args.Fault(exception);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Subscription.OnDeleteMonitoredItemsComplete");
                }
            }
        }

        /// <summary>
        /// Changes the client handle of a monitored item already added to the subscription.
        /// </summary>
        /// <remarks>
        /// Provide a method to re-key the client handle on a monitored item. This allows the
        /// client reuse of the client handle after a monitored item is removed from the subscription
        /// without losing the connection to the data stored for the monitored item.
        /// This method is not intended to be used in conjunction with the SetClientHandles
        /// method.
        /// </remarks>
        /// <param name="monitoredItem">The monitored item to update.</param>
        /// <param name="clientHandle">The new client handle to use.</param>
        private void SetClientHandle(
            MonitoredItem monitoredItem,
            uint clientHandle)
        {
            CheckInState(State.Deleted);

            if (monitoredItem == null)
            {
                throw new ArgumentNullException("monitoredItem");
            }

            lock (m_lock)
            {
                MonitoredItem item;
                // The item must be registered under its current handle as this exact instance, not
                // as an equal one.
                if (!m_monitoredItemsByClientHandle.TryGetValue(monitoredItem.ClientHandle, out item) || !ReferenceEquals(monitoredItem, item))
                {
                    throw new ArgumentException("monitoredItem has not been added to the Subscription.");
                }

                if (m_monitoredItemsByClientHandle.ContainsKey(clientHandle))
                {
                    throw new ArgumentException("clientHandle is already used by another MonitoredItem of the Subscription.");
                }

                m_monitoredItemsByClientHandle.Remove(monitoredItem.ClientHandle);

                monitoredItem.ClientHandle = clientHandle;

                m_monitoredItemsByClientHandle.Add(clientHandle, monitoredItem);

                // The counter is raised to the largest handle assigned, so handles drawn from it
                // later do not start below that handle.
                if (m_itemCounter < (int)clientHandle)
                {
                    m_itemCounter = (int)clientHandle;
                }
            }
        }

        /// <summary>
        /// Changes the client handles of a set of monitored items already added to the subscription.
        /// If either of the input lists are empty or not all client handles are unique it does
        /// not change client handles.
        /// </summary>
        /// <remarks>
        /// Provide a method to re-key the client handles on a set of monitored items. This allows the
        /// client reuse of the client handles after a monitored item is removed from the subscription
        /// without losing the connection to the data stored for the monitored item.
        /// This method is not intended to be used in conjunction with the SetClientHandle
        /// method.
        /// </remarks>
        /// <param name="monitoredItems">The monitored items to update.</param>
        /// <param name="clientHandles">The new client handles to use.</param>
        private void SetClientHandles(
            IList<MonitoredItem> monitoredItems,
            IList<uint> clientHandles)
        {
            CheckInState(State.Deleted);

            if (monitoredItems == null)
            {
                throw new ArgumentNullException("monitoredItems");
            }

            if (clientHandles == null)
            {
                throw new ArgumentNullException("clientHandles");
            }

            if (monitoredItems.Count != clientHandles.Count)
            {
                throw new ArgumentException("monitoredItems and clientHandles do not have an equal count");
            }

            // Duplicates are checked before the lock and before any change, so a duplicate handle
            // leaves the dictionary untouched.
            List<uint> clientHandles2 = new List<uint>();
            foreach (uint clientHandle in clientHandles)
            {
                if (clientHandles2.Contains(clientHandle))
                {
                    throw new ArgumentException("Entry " + clientHandle + " in clientHandles is used multiple times");
                }

                clientHandles2.Add(clientHandle);
            }

            lock (m_lock)
            {
                List<uint> inputClientHandles = new List<uint>();
                foreach (MonitoredItem monitoredItem in monitoredItems)
                {
                    uint oldclientHandle = monitoredItem.ClientHandle;
                    MonitoredItem item;
                    if (!m_monitoredItemsByClientHandle.TryGetValue(oldclientHandle, out item) || !ReferenceEquals(monitoredItem, item))
                    {
                        throw new ArgumentException("monitoredItem has not been added to the Subscription.");
                    }

                    inputClientHandles.Add(oldclientHandle);
                }

                // All old handles are removed first, so two items can swap handles without Add
                // hitting a duplicate key.
                foreach (MonitoredItem monitoredItem in monitoredItems)
                {
                    m_monitoredItemsByClientHandle.Remove(monitoredItem.ClientHandle);
                }

                for (int i = 0; i < clientHandles.Count; i++)
                {
                    MonitoredItem monitoredItem = monitoredItems[i];

                    monitoredItem.ClientHandle = clientHandles[i];

                    m_monitoredItemsByClientHandle.Add(monitoredItem.ClientHandle, monitoredItem);

                    if (m_itemCounter < (int)clientHandles[i])
                    {
                        m_itemCounter = (int)clientHandles[i];
                    }
                }
            }
        }

        /// <summary>
        /// Changes the server handle of a monitored item already added to the subscription.
        /// </summary>
        /// <remarks>
        /// Provide a method to set the server handle on a monitored item. This allows the
        /// client reuse of the server handle after a monitored item is recreated.
        /// </remarks>
        /// <param name="monitoredItem">The monitored item to update.</param>
        /// <param name="serverHandle">The new server handle to use.</param>
        private void SetServerHandle(
            MonitoredItem monitoredItem,
            uint serverHandle)
        {
            CheckInState(State.Deleted);

            lock (m_lock)
            {
                MonitoredItem item;
                if (!m_monitoredItemsByClientHandle.TryGetValue(monitoredItem.ClientHandle, out item) || !ReferenceEquals(monitoredItem, item))
                {
                    throw new ArgumentException("monitoredItem has not been added to the Subscription.");
                }

                item.ServerHandle = serverHandle;
            }
        }
        #endregion

        #region SetMonitoringMode Method

        /// <summary>
        /// Set the monitoring mode for the monitored items.
        /// </summary>
        /// <param name="monitoringMode">The new monitoring mode.</param>
        /// <param name="monitoredItems">The monitored items.</param>
        /// <returns>The results for the operation on each monitored item.</returns>
        public List<StatusCode> SetMonitoringMode(
            MonitoringMode monitoringMode,
            IList<MonitoredItem> monitoredItems)
        {
            IAsyncResult asyncResult = BeginSetMonitoringMode(
                monitoringMode,
                monitoredItems,
                null,
                null,
                null);

            // wait for results.
            return EndSetMonitoringMode(asyncResult);
        }

        /// <summary>
        /// Set the monitoring mode for the monitored items with the specified settings.
        /// </summary>
        /// <param name="monitoringMode">The new monitoring mode.</param>
        /// <param name="monitoredItems">The monitored items.</param>
        /// <param name="settings">The settings.</param>
        /// <returns>The results for the operation on each monitored item.</returns>
        public List<StatusCode> SetMonitoringMode(
            MonitoringMode monitoringMode,
            IList<MonitoredItem> monitoredItems,
            RequestSettings settings)
        {
            IAsyncResult asyncResult = BeginSetMonitoringMode(
                monitoringMode,
                monitoredItems,
                settings,
                null,
                null);

            // wait for results.
            return EndSetMonitoringMode(asyncResult);
        }

        /// <summary>
        /// Begins an asynchronous operation to set the monitoring mode of a monitored item.
        /// </summary>
        /// <param name="monitoringMode">The monitoring mode.</param>
        /// <param name="monitoredItems">The monitored item.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="userData">The arbitrary data object to associate with the operation.</param>
        /// <returns>The asynchronous invocation.</returns>
        public IAsyncResult BeginSetMonitoringMode(
            MonitoringMode monitoringMode,
            IList<MonitoredItem> monitoredItems,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Subscription.BeginSetMonitoringMode(SubscriptionId={0}, SessionId={1})", m_subscriptionId, m_session?.SessionId);
            }

            try
            {
                // check for nulls.
                if (monitoredItems == null || monitoredItems.Count == 0)
                {
                    throw new ArgumentException("At least one monitored item must be specified.", "monitoredItems");
                }

                CheckInState(State.Created);

                // check subscription.
                foreach (MonitoredItem monitoredItem in monitoredItems)
                {
                    if (!ReferenceEquals(this, monitoredItem.Subscription))
                    {
                        throw new ArgumentException("One or more of the monitored items does not belong to this subscription.", "monitoredItems");
                    }

                    // apply the value to the monitored item first.
                    monitoredItem.MonitoringMode = monitoringMode;

                    // trace calling parameters.
                    if (TraceBase<TraceClientModuleInfo>.IncludeData)
                    {
                        TraceBlock block = TraceBase<TraceClientModuleInfo>.StartDataBlock();
                        TraceBase<TraceClientModuleInfo>.Data(block, "MonitoredItem {");
                        TraceBase<TraceClientModuleInfo>.Data(block, "   ServerHandle = {0}", monitoredItem.ServerHandle);
                        TraceBase<TraceClientModuleInfo>.Data(block, "   ClientHandle = {0}", monitoredItem.ClientHandle);
                        TraceBase<TraceClientModuleInfo>.Data(block, "   MonitoringMode = {0}", monitoredItem.MonitoringMode);
                        TraceBase<TraceClientModuleInfo>.Data(block, "   UserData = {0}", monitoredItem.UserData);
                        TraceBase<TraceClientModuleInfo>.Data(block, "}");
                        TraceBase<TraceClientModuleInfo>.EndDataBlock(block);
                    }
                }

                CreateMonitoredItemsAsyncResult args = new CreateMonitoredItemsAsyncResult(callback, userData, 0)
                {
                    Session = m_session,
                    RequestSettings = (settings == null) ? DefaultRequestSettings : settings,
                    MonitoredItems = monitoredItems
                };

                // send the request.
                args.Session.BeginSetMonitoringMode(this, monitoringMode, monitoredItems, args.RequestSettings, OnSetMonitoringModeComplete, args);

                return args;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Subscription.BeginSetMonitoringMode");
                }
            }
        }

        /// <summary>
        /// Finishes an asynchronous operation to set the monitoring mode a monitored item.
        /// </summary>
        /// <param name="result">The result of an asynchronous invocation.</param>
        public List<StatusCode> EndSetMonitoringMode(
            IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall(
                    "=> Subscription.EndSetMonitoringMode(SubscriptionId={0}, SessionId={1})", m_subscriptionId, m_session?.SessionId);
            }

            CreateMonitoredItemsAsyncResult args = (CreateMonitoredItemsAsyncResult)result;

            try
            {
                AsyncResultBase.WaitForComplete(result);

                return args.Results;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Subscription.EndSetMonitoringMode");
                }
            }
        }

        /// <summary>
        /// Handles the results of a set monitoring mode request.
        /// </summary>
        /// <param name="result">The result.</param>
        private void OnSetMonitoringModeComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow(
                    "=> Subscription.OnSetMonitoringModeComplete(SubscriptionId={0}, SessionId={1})", m_subscriptionId, m_session?.SessionId);
            }

            CreateMonitoredItemsAsyncResult args = (CreateMonitoredItemsAsyncResult)result.AsyncState;

            try
            {
                List<StatusCode> results = args.Session.EndSetMonitoringMode(result);

                for (int i = 0; i < args.MonitoredItems.Count; i++)
                {
                    MonitoredItem monitoredItem = args.MonitoredItems[i];
                    monitoredItem.LastError = results[i];

                    if (TraceBase<TraceClientModuleInfo>.IncludeData)
                    {
                        TraceBlock block = TraceBase<TraceClientModuleInfo>.StartDataBlock();
                        TraceBase<TraceClientModuleInfo>.Data(block, "MonitoredItem {");
                        TraceBase<TraceClientModuleInfo>.Data(block, "   ServerHandle = {0}", monitoredItem.ServerHandle);
                        TraceBase<TraceClientModuleInfo>.Data(block, "   ClientHandle = {0}", monitoredItem.ClientHandle);
                        TraceBase<TraceClientModuleInfo>.Data(block, "   CurrentMonitoringMode = {0}", monitoredItem.CurrentMonitoringMode);
                        TraceBase<TraceClientModuleInfo>.Data(block, "   Result = {0}", results[i]);
                        TraceBase<TraceClientModuleInfo>.Data(block, "}");
                        TraceBase<TraceClientModuleInfo>.EndDataBlock(block);
                    }
                }

                args.Results = results;

                args.OperationCompleted();
            }
            catch (Exception exception)
            {
                args.Fault(exception);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Subscription.OnSetMonitoringModeComplete");
                }
            }
        }
        #endregion

        #region SetTriggering Method

        /// <summary>
        /// Change the triggering or reporting links in a monitored item.
        /// </summary>
        /// <param name="triggeringItem">The triggering item.</param>
        /// <param name="linksToAdd">The items to monitor.</param>
        /// <param name="linksToRemove">The items not longer to monitor.</param>
        /// <param name="settings">The settings.</param>
        /// <returns>The results for the operation.</returns>
        public SetTriggeringResult SetTriggering(
            MonitoredItem triggeringItem,
            IList<MonitoredItem> linksToAdd,
            IList<MonitoredItem> linksToRemove,
            RequestSettings settings)
        {
            IAsyncResult asyncResult = BeginSetTriggering(
                triggeringItem,
                linksToAdd,
                linksToRemove,
                settings,
                null,
                null);

            // wait for results.
            return EndSetTriggering(asyncResult);
        }

        /// <summary>
        /// Begins an asynchronous invocation.
        /// </summary>
        /// <param name="triggeringItem">The triggering item.</param>
        /// <param name="linksToAdd">The links to add.</param>
        /// <param name="linksToRemove">The links to remove.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="userData">The arbitrary data object to associate with the operation.</param>
        /// <returns>The asynchronous invocation.</returns>
        public IAsyncResult BeginSetTriggering(
            MonitoredItem triggeringItem,
            IList<MonitoredItem> linksToAdd,
            IList<MonitoredItem> linksToRemove,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Subscription.BeginSetTriggering(SubscriptionId={0}, SessionId={1})", m_subscriptionId, m_session?.SessionId);
            }

            try
            {
                // check for nulls.
                if (triggeringItem == null)
                {
                    throw new ArgumentNullException("A triggering monitored item must be specified.", "triggeringItem");
                }

                if ((linksToAdd == null || linksToAdd.Count == 0) &&
                    (linksToRemove == null || linksToRemove.Count == 0))
                {
                    throw new ArgumentException("At least one link monitored item must be added or removed.", "linksToAdd");
                }

                CheckInState(State.Created);

                SetTriggeringAsyncResult args = new SetTriggeringAsyncResult(callback, userData, 0)
                {
                    Session = m_session,
                    RequestSettings = (settings == null) ? DefaultRequestSettings : settings,
                    TriggeringItem = triggeringItem,
                    LinksToAdd = linksToAdd,
                    LinksToRemove = linksToRemove
                };

                // send the request.
                args.Session.BeginSetTriggering(this, triggeringItem, linksToAdd, linksToRemove, args.RequestSettings, OnSetTriggeringComplete, args);

                return args;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Subscription.BeginSetTriggering");
                }
            }
        }

        /// <summary>
        /// Finishes an asynchronous operation to set monitored item triggering.
        /// </summary>
        /// <param name="result">The result of an asynchronous invocation.</param>
        public SetTriggeringResult EndSetTriggering(
            IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall(
                    "=> Subscription.EndSetTriggering(SubscriptionId={0}, SessionId={1})", m_subscriptionId, m_session?.SessionId);
            }

            SetTriggeringAsyncResult args = (SetTriggeringAsyncResult)result;

            try
            {
                AsyncResultBase.WaitForComplete(result);

                return args.Result;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Subscription.EndSetTriggering");
                }
            }
        }

        /// <summary>
        /// Handles the results of a set triggering request.
        /// </summary>
        /// <param name="result">The result.</param>
        private void OnSetTriggeringComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow(
                    "=> Subscription.OnSetTriggeringComplete(SubscriptionId={0}, SessionId={1})", m_subscriptionId, m_session?.SessionId);
            }

            SetTriggeringAsyncResult args = (SetTriggeringAsyncResult)result.AsyncState;

            try
            {
                SetTriggeringResult results = args.Session.EndSetTriggering(result);

                if (TraceBase<TraceClientModuleInfo>.IncludeData)
                {
                    TraceBlock block = TraceBase<TraceClientModuleInfo>.StartDataBlock();
                    TraceBase<TraceClientModuleInfo>.Data(block, "SetTriggeringAsyncResult {");
                    TraceBase<TraceClientModuleInfo>.Data(block, "   TriggeringItem {");
                    TraceBase<TraceClientModuleInfo>.Data(block, "      ServerHandle = {0}", args.TriggeringItem.ServerHandle);
                    TraceBase<TraceClientModuleInfo>.Data(block, "      ClientHandle = {0}", args.TriggeringItem.ClientHandle);
                    TraceBase<TraceClientModuleInfo>.Data(block, "   }");

                    if (args.LinksToAdd != null)
                    {
                        for (int ii = 0; ii < args.LinksToAdd.Count; ii++)
                        {
                            MonitoredItem monitoredItem = args.LinksToAdd[ii];

                            TraceBase<TraceClientModuleInfo>.Data(block, "   LinkToAdd {");
                            TraceBase<TraceClientModuleInfo>.Data(block, "      ServerHandle = {0}", monitoredItem.ServerHandle);
                            TraceBase<TraceClientModuleInfo>.Data(block, "      ClientHandle = {0}", monitoredItem.ClientHandle);
                            TraceBase<TraceClientModuleInfo>.Data(block, "      Result = {0}", results.AddResults[ii]);
                            TraceBase<TraceClientModuleInfo>.Data(block, "   }");
                        }
                    }

                    if (args.LinksToRemove != null)
                    {
                        for (int ii = 0; ii < args.LinksToRemove.Count; ii++)
                        {
                            MonitoredItem monitoredItem = args.LinksToRemove[ii];

                            TraceBase<TraceClientModuleInfo>.Data(block, "   LinkToRemove {");
                            TraceBase<TraceClientModuleInfo>.Data(block, "      ServerHandle = {0}", monitoredItem.ServerHandle);
                            TraceBase<TraceClientModuleInfo>.Data(block, "      ClientHandle = {0}", monitoredItem.ClientHandle);
                            TraceBase<TraceClientModuleInfo>.Data(block, "      Result = {0}", results.RemoveResults[ii]);
                            TraceBase<TraceClientModuleInfo>.Data(block, "   }");
                        }
                    }

                    TraceBase<TraceClientModuleInfo>.Data(block, "}");
                    TraceBase<TraceClientModuleInfo>.EndDataBlock(block);
                }

                // update triggering links dictionary if links to add succeeded.
                lock (m_lock)
                {
                    // Links are stored locally only when the server accepted them. This is the
                    // list RecreateLinks sends again after a recreate.
                    for (int ii = 0; ii < results.AddResults.Count; ii++)
                    {
                        if (results.AddResults[ii].IsGood())
                        {
                            if (m_links == null)
                            {
                                m_links = new Dictionary<MonitoredItem, List<MonitoredItem>>();
                            }

                            List<MonitoredItem> links;

                            if (!m_links.TryGetValue(args.TriggeringItem, out links))
                            {
                                links = new List<MonitoredItem>();
                                m_links.Add(args.TriggeringItem, links);
                            }

                            // LinksToAdd is indexed by the position in AddResults. A non-empty
                            // AddResults with a null LinksToAdd would throw here.
                            links.Add(args.LinksToAdd[ii]);
                        }
                    }

                    // update triggering links dictionary if links to remove succeeded.
                    for (int ii = 0; ii < results.RemoveResults.Count; ii++)
                    {
                        if (results.RemoveResults[ii].IsGood())
                        {
                            List<MonitoredItem> links;

                            if (m_links == null || !m_links.TryGetValue(args.TriggeringItem, out links))
                            {
                                TraceBase<TraceClientModuleInfo>.Error("Internal error when removing link. TriggeringItem {0} not found.", args.TriggeringItem);
                                continue;
                            }

                            MonitoredItem link = args.LinksToRemove[ii];

                            if (!links.Remove(link))
                            {
                                TraceBase<TraceClientModuleInfo>.Error("Internal error when removing link. Linked item {0} not found.", link.NodeId);
                            }

                            // A triggering item with no links left is removed, so RecreateLinks
                            // never sends an empty add list.
                            if (links.Count == 0)
                            {
                                m_links.Remove(args.TriggeringItem);
                            }
                        }
                    }
                }

                // save the results.
                args.Result = results;

                args.OperationCompleted();
            }
            catch (Exception exception)
            {
                args.Fault(exception);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Subscription.OnSetTriggeringComplete");
                }
            }
        }
        #endregion

        #region Republish Methods

        /// <summary>
        /// Republishes a notification message.
        /// </summary>
        /// <param name="retransmitSequenceNumber">The retransmit sequence number.</param>
        /// <returns>The republished message.</returns>
        public NotificationMessage Republish(uint retransmitSequenceNumber)
        {
            IAsyncResult result = BeginRepublish(retransmitSequenceNumber, null, null, null);
            return EndRepublish(result);
        }

        /// <summary>
        /// Republishes a notification message with the specified settings.
        /// </summary>
        /// <param name="retransmitSequenceNumber">The retransmit sequence number.</param>
        /// <param name="settings">The settings.</param>
        /// <returns>The republished message.</returns>
        public NotificationMessage Republish(
            uint retransmitSequenceNumber,
            RequestSettings settings)
        {
            IAsyncResult result = BeginRepublish(retransmitSequenceNumber, settings, null, null);
            return EndRepublish(result);
        }

        /// <summary>
        /// Begins an asynchronous operation to republish notifications messages.
        /// </summary>
        /// <param name="retransmitSequenceNumber">The retransmit sequence number.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="userData">The arbitrary data object to associate with the operation.</param>
        /// <returns>The asynchronous invocation.</returns>
        public IAsyncResult BeginRepublish(
            uint retransmitSequenceNumber,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Subscription.BeginRepublish(SubscriptionId={0}, SessionId={1})", m_subscriptionId, m_session?.SessionId);
            }

            try
            {
                // trace calling parameters.
                if (TraceBase<TraceClientModuleInfo>.IncludeData)
                {
                    TraceBase<TraceClientModuleInfo>.Data("Subscription.Republish {{ RetransmitSequenceNumber={0} }}", retransmitSequenceNumber);
                }

                RepublishAsyncResult args = new RepublishAsyncResult(callback, userData, 0)
                {
                    Session = m_session,
                    RequestSettings = (settings == null) ? DefaultRequestSettings : settings,
                    RetransmitSequenceNumber = retransmitSequenceNumber
                };

                // send the request.
                args.Session.BeginRepublish(this, retransmitSequenceNumber, args.RequestSettings, OnRepublishComplete, args);

                return args;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Subscription.BeginRepublish");
                }
            }
        }

        /// <summary>
        /// Finishes an asynchronous operation to republish a notification message.
        /// </summary>
        /// <param name="result">The result of an asynchronous invocation.</param>
        public NotificationMessage EndRepublish(
            IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall(
                    "=> Subscription.EndRepublish(SubscriptionId={0}, SessionId={1})", m_subscriptionId, m_session?.SessionId);
            }

            RepublishAsyncResult args = (RepublishAsyncResult)result;

            try
            {
                AsyncResultBase.WaitForComplete(result);

                return args.Message;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Subscription.EndRepublish");
                }
            }
        }

        /// <summary>
        /// Handles the results of a republish request.
        /// </summary>
        /// <param name="result">The result.</param>
        private void OnRepublishComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Subscription.OnRepublishComplete(SubscriptionId={0}, SessionId={1})", m_subscriptionId, m_session?.SessionId);
            }

            RepublishAsyncResult args = (RepublishAsyncResult)result.AsyncState;

            try
            {
                // read results.
                args.Session.EndRepublish(result, out NotificationMessage message);

                // trace calling parameters.
                if (TraceBase<TraceClientModuleInfo>.IncludeData)
                {
                    TraceBlock block = TraceBase<TraceClientModuleInfo>.StartDataBlock();
                    TraceBase<TraceClientModuleInfo>.Data(block, "Subscription.Republish {");
                    TraceBase<TraceClientModuleInfo>.Data(block, "   SequenceNumber = {0}", message.SequenceNumber);
                    TraceBase<TraceClientModuleInfo>.Data(block, "   PublishTime = {0:HH:mm:ss.fff}", message.PublishTime.ToLocalTime());
                    TraceBase<TraceClientModuleInfo>.Data(block, "   SequenceNumber = {0}", message.NotificationData);
                    TraceBase<TraceClientModuleInfo>.Data(block, "}");
                    TraceBase<TraceClientModuleInfo>.EndDataBlock(block);
                }

                // Republished messages go through the same sequence tracking, which is what
                // advances the Reactivate loop.
                CheckSequenceNumber(message.SequenceNumber, null);

                RaiseNotificationMessageReceivedEvent(message, true);
                RaiseDataChangedEvent(message, true);
                RaiseNewEventsEvent(message, true);

                args.Message = message;

                args.OperationCompleted();
            }
            catch (Exception exception)
            {
                args.Fault(exception);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Subscription.OnRepublishComplete");
                }
            }
        }
        #endregion

        #region Internal Methods

        /// <summary>
        /// Called after a publish response is received.
        /// </summary>
        /// <param name="availableSequenceNumbers">The available sequence numbers.</param>
        /// <param name="moreNotifications">if set to <c>true</c> there are more notifications in other publishes.</param>
        /// <param name="notificationMessage">The notification message.</param>
        internal void PublishReceived(
            List<uint> availableSequenceNumbers,
            bool moreNotifications,
            NotificationMessage notificationMessage)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                // trace the start of the operation.
                TraceBase<TraceClientModuleInfo>.ProgramFlow(
                    $"=> Subscription.PublishReceived (SessionId={this.Session.SessionId}, SubscriptionId={this.SubscriptionId}");
            }

            try
            {
                // process the sequence number.
                CheckSequenceNumber(notificationMessage.SequenceNumber, availableSequenceNumbers);

                // update distribution list.
                if (!RaiseNotificationMessageReceivedEvent(notificationMessage, false))
                {
                    lock (m_lock)
                    {
                        m_lastNotificationWasKeepAlive = true;
                    }

                    return;
                }

                lock (m_lock)
                {
                    m_lastNotificationWasKeepAlive = false;
                }

                // notify the client about the data change.
                RaiseDataChangedEvent(notificationMessage, false);

                // notify the client about new events.
                RaiseNewEventsEvent(notificationMessage, false);

                // check for status change notifications.
                CheckStatusChangeNotification(notificationMessage);
            }
            finally
            {
                // trace the end of the operation.
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Subscription.PublishReceived");
                }
            }
        }

        /// <summary>
        /// Gets any pending acknowledgements.
        /// </summary>
        /// <param name="acknowledgements">The acknowledgements.</param>
        internal void GetAcknowledgements(SubscriptionAcknowledgementCollection acknowledgements)
        {
            lock (m_lock)
            {
                // Confirmed numbers are handed out once and then cleared, so each acknowledgement
                // is sent a single time.
                if (m_confirmedSequenceNumbers != null)
                {
                    foreach (uint sequenceNumber in m_confirmedSequenceNumbers)
                    {
                        acknowledgements.Add(new SubscriptionAcknowledgement
                        {
                            SubscriptionId = SubscriptionId,
                            SequenceNumber = sequenceNumber
                        });
                    }

                    m_confirmedSequenceNumbers.Clear();
                }
            }
        }

        /// <summary>
        /// Updates the internal status.
        /// </summary>
        /// <param name="newStatus">The new status.</param>
        /// <param name="error">The error.</param>
        internal void UpdateStatus(SubscriptionConnectionStatus newStatus, StatusCode error)
        {
            SubscriptionStatusChangedEventArgs args = null;

            lock (m_lock)
            {
                // save old status.
                SubscriptionConnectionStatus oldStatus = ConnectionStatus;

                // update status.
                ConnectionStatus = newStatus;

                // transition to a new internal state.
                State oldState = m_state;

                // Any status not listed here changes ConnectionStatus but leaves the internal
                // state unchanged.
                switch (newStatus)
                {
                    case SubscriptionConnectionStatus.Created:
                        m_state = State.Created;
                        break;
                    case SubscriptionConnectionStatus.Transferred:
                        m_state = State.Created;
                        break;
                    case SubscriptionConnectionStatus.WarningKeepAliveLate:
                        m_state = State.Created;
                        break;
                    case SubscriptionConnectionStatus.Error:
                        m_state = State.Error;
                        break;
                    case SubscriptionConnectionStatus.Deleted:
                        m_state = State.Deleted;
                        break;
                }

                // (re)start the watchdog timer. 
                if (oldState != m_state)
                {
                    // stop the watchdog timer.
                    if (m_state != State.Error && m_watchdogTimer != null)
                    {
                        m_watchdogTimer.Dispose();
                        m_watchdogTimer = null;
                    }

                    // start timer for the first time.
                    if (m_state == State.Created)
                    {
                        m_lastPublishReceived = Utils.GetTickCount();
                        // The period is the server-revised keep-alive time in milliseconds. The
                        // timer starts only when the state changes to Created, not on repeated
                        // Created updates.
                        m_watchdogTimer = new Timer(OnWatchdogCycle, null, (int)CurrentMaxKeepAliveTime, (int)CurrentMaxKeepAliveTime);
                    }
                }

                // check if status changed.
                if (oldStatus != newStatus)
                {
                    if (TraceBase<TraceClientModuleInfo>.IncludeInfo)
                    {
                        TraceBase<TraceClientModuleInfo>.Info("Subscription.StatusChanged {");
                        TraceBase<TraceClientModuleInfo>.Info("   OldStatus = {0}", oldStatus);
                        TraceBase<TraceClientModuleInfo>.Info("   NewStatus = {0}", newStatus);
                        TraceBase<TraceClientModuleInfo>.Info("   Error = {0}", error);
                        TraceBase<TraceClientModuleInfo>.Info("}");
                    }

                    // create arguments.
                    args = new SubscriptionStatusChangedEventArgs(newStatus, oldStatus, error);
                }
            }

            // notify the subscriber that status has changed.
            if (args != null && StatusChanged != null)
            {
                try
                {
                    if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                    {
                        TraceBase<TraceClientModuleInfo>.InterfaceCall("Calling StatusChanged EventHandler");
                    }

                    StatusChanged(this, args);

                    if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                    {
                        TraceBase<TraceClientModuleInfo>.InterfaceCall("StatusChanged EventHandler returned");
                    }
                }
                catch (Exception e)
                {
                    TraceBase<TraceClientModuleInfo>.Error(e, "Unexpected error reporting subscription status change.");
                }
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Called when the watchdog timer expires.
        /// </summary>
        /// <param name="state">The state.</param>
        private void OnWatchdogCycle(object state)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Subscription.OnWatchdogCycle");
            }

            try
            {
                // get the status.
                long lastPublishReceived;
                SubscriptionConnectionStatus status;
                lock (m_lock)
                {
                    lastPublishReceived = m_lastPublishReceived;
                    status = ConnectionStatus;
                }

                // After deletion the watchdog stays quiet even if a timer callback is still
                // queued.
                if (status == SubscriptionConnectionStatus.Deleted)
                {
                    return;
                }

                // check if watchdog has been triggered.
                bool watchdogError = lastPublishReceived + (CurrentMaxKeepAliveTime * 1.5) < Utils.GetTickCount();

                // trace calling parameters.
                if (TraceBase<TraceStackModuleInfo>.IncludeData)
                {
                    TraceBase<TraceStackModuleInfo>.Data("Subscription.Watchdog {{ LastPublishReceived={0} CurrentMaxKeepAliveTime={1} WatchdogError={2} }}", lastPublishReceived, CurrentMaxKeepAliveTime, watchdogError);
                }

                if (watchdogError)
                {
                    UpdateStatus(
                        SubscriptionConnectionStatus.WarningKeepAliveLate,
                        new StatusCode(StatusCodes.BadCommunicationError, "Subscription is not receiving publishes."));
                }
                else
                {
                    // Once publishes arrive again, the warning status returns to Created.
                    UpdateStatus(
                        SubscriptionConnectionStatus.Created,
                        StatusCodes.Good);
                }
            }
            catch (Exception e)
            {
                TraceBase<TraceClientModuleInfo>.Error(e, "Unexpected handling subscription watchdog timer.");
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Subscription.OnWatchdogCycle");
                }
            }
        }

        /// <summary>
        /// Populates the distribution lists with the notifications.
        /// </summary>
        /// <remarks>
        /// Sends notifications to the callbacks registered for the data changes and
        /// events in the subscription.
        /// </remarks>
        /// <param name="message">The incoming notifications.</param>
        /// <param name="republish">if set to <c>true</c> [is republish].</param>
        private bool RaiseNotificationMessageReceivedEvent(NotificationMessage message, bool republish)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeData)
            {
                TraceBlock block = TraceBase<TraceClientModuleInfo>.StartDataBlock();
                TraceBase<TraceClientModuleInfo>.Data(block, "NotificationMessage {");
                TraceBase<TraceClientModuleInfo>.Data(block, "   SequenceNumber = {0}", message.SequenceNumber);
                TraceBase<TraceClientModuleInfo>.Data(block, "   PublishTime = {0:HH:mm:ss.fff}", message.PublishTime.ToLocalTime());

                if (message.NotificationData != null)
                {
                    foreach (ExtensionObject extension in message.NotificationData)
                    {
                        TraceBase<TraceClientModuleInfo>.Data(block, "   NotificationData = {0}", extension);
                    }
                }

                TraceBase<TraceClientModuleInfo>.Data(block, "}");
                TraceBase<TraceClientModuleInfo>.EndDataBlock(block);
            }

            NotificationMessageReceivedEventArgs args = new NotificationMessageReceivedEventArgs(
                message,
                republish);

            // The delegate is copied to a local first, so an unsubscribe on another thread between
            // the null check and the call cannot leave it null.
            NotificationMessageReceivedEventHandler callback = NotificationMessageReceived;
            if (callback != null)
            {
                try
                {
                    if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                    {
                        TraceBase<TraceClientModuleInfo>.ProgramFlow("Calling NotificationMessageReceived EventHandler");
                    }

                    callback(this, args);
                }
                catch (Exception e)
                {
                    TraceBase<TraceClientModuleInfo>.Error(e, "Unexpected error raising NotificationMessageReceived event.");
                }
            }

            // The handler is called even for keep-alives. Only messages that carry data can be
            // confirmed, and they make the method return true.
            if (message.NotificationData == null || message.NotificationData.Count == 0)
            {
                return false;
            }

            // A handler confirms a message by setting Confirmed. Confirmed numbers are sent back
            // with the next publish through GetAcknowledgements.
            if (args.Confirmed)
            {
                lock (m_lock)
                {
                    if (m_confirmedSequenceNumbers == null)
                    {
                        m_confirmedSequenceNumbers = new List<uint>();
                    }

                    if (!m_confirmedSequenceNumbers.Contains(message.SequenceNumber))
                    {
                        m_confirmedSequenceNumbers.Add(message.SequenceNumber);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Raises a data changed event.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="republish">if set to <c>true</c> [republish].</param>
        private void RaiseDataChangedEvent(NotificationMessage message, bool republish)
        {
            // gather the data changes.
            List<DataChange> dataChanges = new List<DataChange>();

            lock (m_lock)
            {
                foreach (ExtensionObject extension in message.NotificationData)
                {
                    DataChangeNotification notification = extension.Body as DataChangeNotification;

                    if (notification == null)
                    {
                        continue;
                    }

                    foreach (MonitoredItemNotification dataNotification in notification.MonitoredItems)
                    {
                        // find the monitored item.
                        MonitoredItem monitoredItem = null;
                        // Notifications for handles not in the dictionary, such as items being
                        // deleted or rejected ones, are skipped.
                        if (!m_monitoredItemsByClientHandle.TryGetValue(dataNotification.ClientHandle, out monitoredItem))
                        {
                            continue;
                        }

                        // check if the last value should be saved.
                        DataMonitoredItem dmi = monitoredItem as DataMonitoredItem;

                        if (dmi != null)
                        {
                            // LastValue is replaced only by a newer source timestamp, or by a
                            // value with no source timestamp. An older value that arrives late
                            // still goes to the handlers but does not replace LastValue.
                            if (dmi.LastValue == null || dataNotification.Value.SourceTimestamp == DateTime.MinValue || dmi.LastValue.SourceTimestamp < dataNotification.Value.SourceTimestamp)
                            {
                                dmi.LastValue = dataNotification.Value;
                            }
                        }

                        dataChanges.Add(new DataChange
                        {
                            MonitoredItem = monitoredItem as DataMonitoredItem,
                            Value = dataNotification.Value,
                            Republish = republish
                        });
                    }
                }
            }

            DataChangedEventHandler callback = DataChanged;
            if (dataChanges.Count > 0 && callback != null)
            {
                try
                {
                    if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                    {
                        TraceBase<TraceClientModuleInfo>.ProgramFlow("Calling DataChanged EventHandler");
                    }

                    callback(this, new DataChangedEventArgs(dataChanges));
                }
                catch (Exception e)
                {
                    TraceBase<TraceClientModuleInfo>.Error(e, "Unexpected error raising data change event.");
                }
            }
        }

        /// <summary>
        /// Raises the new events event.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="republish">if set to <c>true</c> [republish].</param>
        private void RaiseNewEventsEvent(NotificationMessage message, bool republish)
        {
            // gather the events.
            List<NewEvent> events = new List<NewEvent>();

            lock (m_lock)
            {
                foreach (ExtensionObject extension in message.NotificationData)
                {
                    EventNotificationList notification = extension.Body as EventNotificationList;

                    if (notification == null)
                    {
                        continue;
                    }

                    foreach (EventFieldList row in notification.Events)
                    {
                        // find the monitored item.
                        MonitoredItem monitoredItem = null;
                        if (!m_monitoredItemsByClientHandle.TryGetValue(row.ClientHandle, out monitoredItem))
                        {
                            continue;
                        }

                        events.Add(new NewEvent
                        {
                            MonitoredItem = monitoredItem as EventMonitoredItem,
                            Event = row,
                            Republish = republish
                        });
                    }
                }
            }

            NewEventsEventHandler callback = NewEvents;
            if (events.Count > 0 && callback != null)
            {
                try
                {
                    if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                    {
                        TraceBase<TraceClientModuleInfo>.ProgramFlow("Calling NewEvents EventHandler");
                    }

                    callback(this, new NewEventsEventArgs(events));
                }
                catch (Exception e)
                {
                    TraceBase<TraceClientModuleInfo>.Error(e, "Unexpected error raising events event.");
                }
            }
        }

        /// <summary>
        /// Executes the recreated event.
        /// </summary>
        /// <param name="args">The arguments.</param>
        private void RaiseRecreatedEvent(SubscriptionRecreatedEventArgs args)
        {
            SubscriptionRecreatedEventHandler callback = Recreated;
            if (callback != null)
            {
                try
                {
                    if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                    {
                        TraceBase<TraceClientModuleInfo>.ProgramFlow("Calling Recreated EventHandler");
                    }

                    callback(this, args);
                }
                catch (Exception e)
                {
                    if (TraceBase<TraceClientModuleInfo>.IncludeError)
                    {
                        TraceBase<TraceClientModuleInfo>.Error(e, "Unexpected error raising Recreated event");
                    }
                }
            }
        }

        /// <summary>
        /// Checks if a notification arrived out of order.
        /// </summary>
        /// <param name="sequenceNumber">The sequence number.</param>
        /// <param name="availableSequenceNumbers">The available sequence numbers.</param>
        private void CheckSequenceNumber(uint sequenceNumber, List<uint> availableSequenceNumbers)
        {
            // check if a gap was detected.
            MissingSequenceNumberEventArgs args = null;

            // Holds the largest sequence number seen when a gap is reported. If a handler sets
            // Reset, the in-sequence counter jumps forward to this value.
            uint reset = 0;

            lock (m_lock)
            {
                m_lastPublishReceived = Utils.GetTickCount();

                // sequence number is expected.
                if (m_lastNumberInSequence + 1 == sequenceNumber)
                {
                    m_lastNumberInSequence = sequenceNumber;
                }

                if (m_largestSequenceNumber < sequenceNumber)
                {
                    m_largestSequenceNumber = sequenceNumber;
                }

                // update the available acknowledgements.
                if (availableSequenceNumbers != null)
                {
                    m_availableSequenceNumbers = availableSequenceNumbers;

                    // Every available number below the last in-sequence number is queued for
                    // acknowledgement, and duplicates are skipped. For example, with the last
                    // in-sequence number at 7 and available {5,6,8}, the numbers 5 and 6 are
                    // queued.
                    for (int ii = 0; ii < m_availableSequenceNumbers.Count; ii++)
                    {
                        if (m_lastNumberInSequence > m_availableSequenceNumbers[ii])
                        {
                            if (m_confirmedSequenceNumbers == null)
                            {
                                m_confirmedSequenceNumbers = new List<uint>();
                            }

                            if (!m_confirmedSequenceNumbers.Contains(m_availableSequenceNumbers[ii]))
                            {
                                m_confirmedSequenceNumbers.Add(m_availableSequenceNumbers[ii]);
                            }
                        }
                    }

                    // A gap is reported only when the largest number seen is more than 2 ahead of
                    // the in-sequence number. For example, in-sequence 4 and largest 7 triggers
                    // the report, while largest 6 does not.
                    if (m_largestSequenceNumber > m_lastNumberInSequence + 2)
                    {
                        // The event is raised only while the subscription is Created. In other
                        // states reset is still recorded but has no effect, because args stays
                        // null.
                        if (m_state == State.Created)
                        {
                            args = new MissingSequenceNumberEventArgs(sequenceNumber, m_lastNumberInSequence, m_largestSequenceNumber, availableSequenceNumbers);
                        }

                        reset = m_largestSequenceNumber;
                    }
                }
            }

            // trace calling parameters.
            if (TraceBase<TraceClientModuleInfo>.IncludeData)
            {
                TraceBlock block = TraceBase<TraceClientModuleInfo>.StartDataBlock();
                TraceBase<TraceClientModuleInfo>.Data(block, "SequenceNumbers {");
                TraceBase<TraceClientModuleInfo>.Data(block, "   SubscriptionId = {0}", m_subscriptionId);
                TraceBase<TraceClientModuleInfo>.Data(block, "   CurrentSequenceNumber = {0}", sequenceNumber);
                TraceBase<TraceClientModuleInfo>.Data(block, "   LastNumberInSequence = {0}", m_lastNumberInSequence);
                TraceBase<TraceClientModuleInfo>.Data(block, "   LargestSequenceNumber = {0}", m_largestSequenceNumber);
                TraceBase<TraceClientModuleInfo>.Data(block, "   AvailableSequenceNumbers = {0}", new Variant(availableSequenceNumbers));
                TraceBase<TraceClientModuleInfo>.Data(block, "}");
                TraceBase<TraceClientModuleInfo>.EndDataBlock(block);
            }

            // notify the application of missing number.
            MissingSequenceNumberEventHandler callback = MissingSequenceNumber;
            if (args != null && callback != null)
            {
                try
                {
                    if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                    {
                        TraceBase<TraceClientModuleInfo>.ProgramFlow("Calling MissingSequenceNumber EventHandler");
                    }

                    callback(this, args);

                    // Reset is applied after the handler returns and only moves the counter
                    // forward, never backward.
                    if (args.Reset)
                    {
                        lock (m_lock)
                        {
                            if (m_lastNumberInSequence < reset)
                            {
                                m_lastNumberInSequence = reset;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    TraceBase<TraceClientModuleInfo>.Error(e, "Unexpected error raising RepublishError event.");
                }
            }
        }

        /// <summary>
        /// Checks if the subscription has been deleted.
        /// </summary>
        /// <param name="message">The message.</param>
        private void CheckStatusChangeNotification(NotificationMessage message)
        {
            lock (m_lock)
            {
                foreach (ExtensionObject extension in message.NotificationData)
                {
                    StatusChangeNotification notification = extension.Body as StatusChangeNotification;

                    if (notification != null)
                    {
                        uint code = notification.Status.Code;

                        // A transfer away from this session or a lifetime timeout reported by the
                        // server makes this subscription Deleted on the client.
                        if (code == StatusCodes.GoodSubscriptionTransferred || code == StatusCodes.BadTimeout)
                        {
                            UpdateStatus(SubscriptionConnectionStatus.Deleted, notification.Status);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks if the subscription is in the expected state.
        /// </summary>
        /// <param name="state">The state.</param>
        private void CheckInState(State state)
        {
            if (m_state != state)
            {
                throw new InvalidOperationException("The operation is not available because the subscription is in the '" + m_state.ToString() + "' state.");
            }
        }

        /// <summary>
        /// Checks if the subscription is not in the specified state.
        /// </summary>
        /// <param name="state">The state.</param>
        private void CheckNotInState(State state)
        {
            if (m_state == state)
            {
                throw new InvalidOperationException("The operation is not available because the subscription is in the '" + m_state.ToString() + "' state.");
            }
        }
        #endregion
    }
}
