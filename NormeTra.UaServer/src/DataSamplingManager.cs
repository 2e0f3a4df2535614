using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    // An implementation of the standard sampling manager.
    /// <summary>
    /// A class that implements sampling for data changes.
    /// </summary>
    public class DataSamplingManager : IDisposable, IDataSamplingManager
    {
        #region Member Variables

        private readonly object m_Lock = new object();
        private readonly ServerManager m_Server;
        private readonly List<uint> m_SupportedPollingIntervals;
        private readonly Dictionary<MonitoringGroupId, MonitoringGroup> m_Groups;
        private readonly Dictionary<uint, MonitoringGroupItem> m_Items;
        private Thread m_PollingThread;
        private readonly ManualResetEvent m_StopPollingEvent;

        // the minimum polling interval.
        private const uint MinPollingInterval = 100;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates an instance.
        /// </summary>
        public DataSamplingManager(ServerManager server)
        {
            // Settings and the supported interval list are read only here, so later changes to the
            // configuration do not affect an existing manager.
            m_Server = server;
            m_Groups = new Dictionary<MonitoringGroupId, MonitoringGroup>();
            m_Items = new Dictionary<uint, MonitoringGroupItem>();
            m_SupportedPollingIntervals = new List<uint>();
            m_StopPollingEvent = new ManualResetEvent(false);

            // Apply the polling intervals supported by the server configuration.
            if (server.Settings != null &&
                server.Settings.SupportedPollingIntervals != null &&
                server.Settings.SupportedPollingIntervals.Length > 0)
            {
                // Each configured interval is raised to at least MinPollingInterval and kept once.
                // For example {50, 100, 500} becomes {100, 500}, because 50 is raised to 100 and
                // then matches the existing 100.
                foreach (var pollingInterval in server.Settings.SupportedPollingIntervals)
                {
                    // Adjust the polling interval, if it is smaller than the minimum polling interval of the SDK.
                    var sanitizedPollingInterval = pollingInterval < MinPollingInterval ? MinPollingInterval : pollingInterval;

                    // Ignore duplicate polling intervals.
                    if (!m_SupportedPollingIntervals.Contains(sanitizedPollingInterval))
                    {
                        m_SupportedPollingIntervals.Add(sanitizedPollingInterval);
                    }
                }

                // DeterminePollingIntervall walks this list in order and stops at the first entry
                // above the request, so the list must stay sorted ascending.
                m_SupportedPollingIntervals.Sort();
            }
        }
        #endregion

        #region IDataSamplingManager Members

        /// <inheritdoc/>
        public double StartMonitoring(
            RequestContext context,
            MonitoredItemHandle handle,
            MonitoredItemCreateRequest request,
            DataChangeEventHandler callback)
        {
            // The sampling interval is cast to uint. A negative or fractional request is therefore
            // converted before it is matched against the supported intervals.
            lock (m_Lock)
            {
                // Determine the supported polling interval.
                var pollingIntervall = DeterminePollingIntervall((uint)request.RequestedParameters.SamplingInterval);

                // Find or create the monitoring group.
                var group = GetMonitoringGroup(context, handle.IOManager, pollingIntervall);

                // Create the monitoring item.
                var item = new MonitoringGroupItem(handle, callback, request, group);

                // Add it to the dictionary.
                m_Items.Add(handle.MonitoredItemId, item);

                // The first item to create a group starts the polling thread. The lock is
                // re-entrant, so the nested lock in CheckPollingThreadState is taken by the same
                // thread.
                CheckPollingThreadState();

                // The interval that is actually used is returned as the revised sampling interval,
                // and it can differ from the one requested.
                return pollingIntervall;
            }
        }

        /// <inheritdoc/>
        public double ModifyMonitoring(RequestContext context, MonitoredItemHandle handle, MonitoredItemModifyRequest request)
        {
            lock (m_Lock)
            {
                // Check if there is already a monitored Item corresponding to the provided monitored Item handle.
                if (!m_Items.TryGetValue(handle.MonitoredItemId, out var monitoredItem))
                {
                    // An unknown item id changes nothing, and the requested interval is echoed
                    // back unchanged.
                    return request.RequestedParameters.SamplingInterval;
                }

                // Determine the supported polling interval.
                var pollingIntervall = DeterminePollingIntervall((uint)request.RequestedParameters.SamplingInterval);

                // Find or create the monitoring group.
                var newGroup = GetMonitoringGroup(context, handle.IOManager, pollingIntervall);

                // The old group is captured before Modify, because Modify replaces item.Group and
                // the old group is still needed for the empty check below.
                var oldGroup = monitoredItem.Group;

                // Modify the monitored Item.
                monitoredItem.Modify(newGroup);

                // Remove group, if it is empty.
                if (oldGroup.Count == 0)
                {
                    // Empty groups are dropped so that DoPoll does not keep scheduling them. The
                    // polling thread state is not re-checked on this path.
                    m_Groups.Remove(oldGroup.Id);
                }

                // The returned interval is the revised one, even when the item stayed in the same
                // group.
                return pollingIntervall;
            }
        }

        /// <summary>
        /// Determines the polling interval for the specified requested polling interval.
        /// </summary>
        /// <param name="requestedSamplingInterval">The requested polling interval in milliseconds.</param>
        /// <returns>The polling interval that will actually be used.</returns>
        private uint DeterminePollingIntervall(uint requestedSamplingInterval)
        {
            // Zero means no supported interval is at or below the request.
            var pollingInterval = 0U;

            // The list is ascending, so this picks the largest supported interval that is not
            // above the request. For example, with {100, 500, 1000}, a request of 700 gives 500.
            foreach (var supportedPollingInterval in m_SupportedPollingIntervals)
            {
                if (requestedSamplingInterval < supportedPollingInterval)
                {
                    break;
                }

                pollingInterval = supportedPollingInterval;
            }

            // A request below every supported interval falls back to the smallest one. For
            // example, with {100, 500}, a request of 20 gives 100.
            if (pollingInterval == 0)
            {
                if (m_SupportedPollingIntervals.Count == 0)
                {
                    // With no configured intervals, the request is used as given but never below
                    // MinPollingInterval. For example, 50 gives 100 and 250 gives 250.
                    if (requestedSamplingInterval <= MinPollingInterval)
                    {
                        pollingInterval = MinPollingInterval;
                    }
                    else
                    {
                        pollingInterval = requestedSamplingInterval;
                    }
                }
                else
                {
                    pollingInterval = m_SupportedPollingIntervals[0];
                }
            }

            return pollingInterval;
        }

        /// <summary>
        /// Gets the polling group for the specified identifier (nested method).
        /// </summary>
        /// <param name="context">Information about the context in which the service is being called.</param>
        /// <param name="ioManager">Standard IO Manager providing the data.</param>
        /// <param name="pollingInterval">The polling interval.</param>
        /// <returns></returns>
        private MonitoringGroup GetMonitoringGroup(
            RequestContext context,
            IIOManager ioManager,
            uint pollingInterval)
        {
            // Groups are keyed by IO manager, polling interval, locales and user identity. Items
            // share one read transaction only when all four match.
            var groupId = new MonitoringGroupId(context, ioManager, pollingInterval);

            if (!m_Groups.TryGetValue(groupId, out var group))
            {
                group = new MonitoringGroup(groupId);
                // The caller already holds m_Lock, because this method does not lock by itself.
                m_Groups[groupId] = group;
            }

            return group;
        }

        /// <inheritdoc/>
        public void SetMonitoringMode(
            MonitoredItemHandle itemHandle,
            MonitoringMode monitoringMode)
        {
            // An unknown item id is ignored. Disabled items stay in their group, but ReadGroup
            // skips them.
            lock (m_Lock)
            {
                if (!m_Items.TryGetValue(itemHandle.MonitoredItemId, out var item))
                {
                    return;
                }

                item.MonitoringMode = monitoringMode;
            }
        }

        /// <inheritdoc/>
        public void StopMonitoring(MonitoredItemHandle itemHandle)
        {
            lock (m_Lock)
            {
                if (!m_Items.TryGetValue(itemHandle.MonitoredItemId, out var item))
                {
                    return;
                }

                // Remove item
                m_Items.Remove(itemHandle.MonitoredItemId);

                var group = item.Group;
                // The item has already been taken out of m_Items. Removing it from its group as
                // well keeps the two collections consistent.
                group.Remove(item);

                if (group.Count == 0)
                {
                    m_Groups.Remove(group.Id);
                }

                // When the last group has gone, this signals the polling thread to stop.
                CheckPollingThreadState();
            }
        }

        /// <inheritdoc/>
        public void SessionActivated(Session session)
        {
            // Nothing additional to implement
        }

        /// <inheritdoc/>
        public void SessionClosed(Session session)
        {
            // Nothing additional to implement
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Determines whether the thread for polling has to be started or stopped.
        /// </summary>
        private void CheckPollingThreadState()
        {
            lock (m_Lock)
            {
                // No thread is running, so one is started only if there is work. The stop event is
                // reset first, so that an earlier Set does not end the new thread at once.
                if (m_PollingThread == null)
                {
                    if (m_Groups.Count > 0)
                    {
                        m_StopPollingEvent.Reset();
                        // It is a background thread, so it does not keep the process alive on
                        // shutdown.
                        m_PollingThread = new Thread(DoPoll) { IsBackground = true };
                        m_PollingThread.Start();
                    }
                    return;
                }

                if (m_Groups.Count == 0)
                {
                    // The reference is cleared at once. The old thread exits at its next wait, and
                    // a new item can start a fresh thread before that happens.
                    m_StopPollingEvent.Set();
                    m_PollingThread = null;
                }
            }
        }

        /// <summary>
        /// Periodically reads values of monitored items
        /// </summary>
        private void DoPoll()
        {
            try
            {
                // The loop reads which groups are due under the lock, but performs the reads
                // outside it, so that slow IO does not block Start, Modify or Stop.
                long timeToPoll;
                int delay;

                do
                {
                    timeToPoll = Utils.GetTickCount();
                    // Groups whose NextPoll time has come are collected here. A group created just
                    // now has NextPoll equal to its creation time, so it is due on the first pass.
                    var groupsToPoll = new Stack<MonitoringGroup>();

                    lock (m_Lock)
                    {
                        foreach (var group in m_Groups.Values)
                        {
                            if (group.NextPoll <= timeToPoll)
                            {
                                groupsToPoll.Push(group);
                            }
                        }
                    }

                    while (groupsToPoll.Count > 0)
                    {
                        try
                        {
                            // One failing group is logged and does not stop the other groups from
                            // being read.
                            ReadGroup(groupsToPoll.Pop());
                        }
                        catch (Exception e)
                        {
                            Trace.Error(e, "Unexpected reading group.");
                        }
                    }

                    var now = Utils.GetTickCount();
                    // With no groups left, nextPoll stays at long.MaxValue, and the wait is then
                    // the full MinPollingInterval.
                    var nextPoll = long.MaxValue;

                    lock (m_Lock)
                    {
                        foreach (var group in m_Groups.Values)
                        {
                            if (nextPoll > group.NextPoll)
                            {
                                nextPoll = group.NextPoll;
                            }
                        }
                    }

                    // The wait is capped at MinPollingInterval, so the stop event and newly added
                    // groups are checked at least that often. For example, a next poll due in 450
                    // ms gives a 100 ms wait.
                    delay = (int)Math.Min(nextPoll - now, (long)MinPollingInterval);
                }
                while ((delay <= 0 || !m_StopPollingEvent.WaitOne(delay)) &&
                       Volatile.Read(ref m_PollingThread) == Thread.CurrentThread);
            }
            catch (Exception e)
            {
                // Any escaped exception ends the polling thread. m_PollingThread is not cleared
                // here.
                Trace.Error(e, "Unexpected error in polling thread.");
            }
        }

        /// <summary>
        /// Reads the specified group.
        /// </summary>
        /// <param name="group">The group.</param>
        private void ReadGroup(MonitoringGroup group)
        {
            try
            {
                var itemsToRead = new Stack<MonitoringGroupItem>();

                lock (m_Lock)
                {
                    // Add the monitored Items.
                    foreach (var monitoredItem in group)
                    {
                        // Only items that are not disabled are read. A group whose items are all
                        // disabled is still rescheduled by the finally block.
                        if (monitoredItem.MonitoringMode != MonitoringMode.Disabled)
                        {
                            itemsToRead.Push(monitoredItem);
                        }
                    }
                }

                if (itemsToRead.Count == 0)
                {
                    return;
                }

                // Begin the transaction.
                var ioManager = group.Id.IOManager;

                // A single transaction covers every item in the group. Its results arrive through
                // OnReadCompleteEventHandler, with the group passed along as state.
                var error = ioManager.BeginDataTransaction(
                    group.Id.Context,
                    (uint)itemsToRead.Count,
                    0,
                    TimestampsToReturn.Both,
                    TransactionType.Read,
                    new ReadCompleteEventHandler(OnReadCompleteEventHandler),
                    group,
                    out var transaction);

                // If the transaction cannot begin, every pending item is given a DataValue
                // carrying that error.
                if (error.IsBad())
                {
                    while (itemsToRead.Count > 0)
                    {
                        var item = itemsToRead.Pop();
                        ReportItem(
                            item,
                            new DataValue(error));
                    }
                    return;
                }

                // Begin each read operation
                while (itemsToRead.Count > 0)
                {
                    var item = itemsToRead.Pop();
                    // The item travels in UserData so that the completion callback can route the
                    // value back to its subscriber.
                    var handle = new NodeAttributeOperationHandle(item.ItemHandle.NodeHandle)
                    {
                        Transaction = transaction,
                        UserData = item
                    };
                    error = ioManager.BeginRead(handle, item.NodeToRead);

                    // A failed BeginRead reports only that item, and the remaining items are
                    // still read before FinishDataTransaction.
                    if (StatusCode.IsBad(error))
                    {
                        ReportItem(
                            item,
                            new DataValue(error));
                        continue;
                    }
                }

                // Finish the transaction.
                ioManager.FinishDataTransaction(transaction);
            }
            finally
            {
                // Prevent early polling for async reads
                lock (m_Lock)
                {
                    // NextPoll advances from its previous scheduled value rather than from the
                    // current time, so the schedule keeps a fixed rate. For example, NextPoll 1000
                    // with interval 500 becomes 1500, even if this read ran late.
                    var last = group.NextPoll;
                    group.NextPoll = last + group.PollingInterval;
                    group.LastPoll = last;
                }
            }
        }

        /// <summary>
        /// Notes that the specified item was changed.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="dataValue">The data value.</param>
        private void ReportItem(
            MonitoringGroupItem item,
            DataValue dataValue)
        {
            try
            {
                // The subscriber callback runs on the polling thread or the IO completion thread.
                // Any exception it throws is logged and swallowed here.
                item.Callback(
                    m_Server.DefaultRequestContext,
                    item.ItemHandle,
                    dataValue,
                    false);
            }
            catch (Exception e)
            {
                Trace.Error(e, "Unexpected error in on ReportItem.");
            }
        }

        /// <summary>
        /// Called when a an async read is completed.
        /// </summary>
        /// <param name="nodeHandle">The handle to the node containing the attribute.</param>
        /// <param name="userData">The client defined object.</param>
        /// <param name="dataValue">The data value or an error.</param>
        /// <param name="doNotBlockThread"></param>
        private void OnReadCompleteEventHandler(
            NodeAttributeOperationHandle nodeHandle,
            object userData,
            DataValue dataValue,
            bool doNotBlockThread)
        {
            // The item is taken from the handle's UserData, which ReadGroup set. The separate
            // userData argument is not used.
            ReportItem((MonitoringGroupItem)nodeHandle.UserData, dataValue);
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// An overrideable version of the Dispose.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// An overrideable version of the Dispose.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Close an active polling thread, if necessary
                m_StopPollingEvent.Dispose();
                // The reference is cleared but the thread is not joined. Because the event is
                // disposed, any later WaitOne in DoPoll throws, and that exception is caught and
                // logged.
                m_PollingThread = null;
            }
        }
        #endregion

        #region Nested Classes

        /// <summary>
        /// A group is the set of items polled together. Its equality and hash both come from Id.
        /// </summary>
        private class MonitoringGroup : IEnumerable<MonitoringGroupItem>
        {
            private readonly List<MonitoringGroupItem> m_Items;

            /// <summary>
            /// Creates an instance of group.
            /// </summary>
            /// <param name="groupId">The group identifier.</param>
            public MonitoringGroup(MonitoringGroupId groupId)
            {
                Id = groupId;
                PollingInterval = groupId.PollingInterval;
                // NextPoll starts equal to the creation tick, so a new group is read on the next
                // pass of the polling loop.
                LastPoll = Utils.GetTickCount();
                NextPoll = LastPoll;
                m_Items = new List<MonitoringGroupItem>();
            }

            /// <summary>
            /// Gets the identifier for the group.
            /// </summary>
            public MonitoringGroupId Id { get; }

            /// <summary>
            /// Gets the polling interval for all items in the group.
            /// </summary>
            public uint PollingInterval { get; }

            /// <summary>
            /// Gets or sets the time when the last poll started.
            /// </summary>
            public long LastPoll { get; set; }

            /// <summary>
            /// Gets or sets the time when the next poll starts.
            /// </summary>
            public long NextPoll { get; set; }

            /// <summary>
            /// Gets the number of items in the group.
            /// </summary>
            public int Count => m_Items.Count;

            /// <summary>
            /// Adds the item to the group.
            /// </summary>
            /// <param name="item">The item.</param>
            public void Add(MonitoringGroupItem item)
            {
                if (item == null)
                {
                    return;
                }

                // Items are unique by MonitoredItemId. Adding the same id a second time is
                // ignored.
                if (Exists(item))
                {
                    return;
                }

                m_Items.Add(item);
            }

            /// <summary>
            /// Removes the item from the group.
            /// </summary>
            /// <param name="item">The item.</param>
            public void Remove(MonitoringGroupItem item)
            {
                if (item == null)
                {
                    return;
                }

                if (TryGetItem(item.MonitoredItemId, out var existingItem))
                {
                    m_Items.Remove(existingItem);
                }
            }

            /// <summary>
            /// Determines if the item exists in the group.
            /// </summary>
            /// <param name="item">The item.</param>
            /// <returns>True if the item exists in the group.</returns>
            public bool Exists(MonitoringGroupItem item)
            {
                return TryGetItem(item.MonitoredItemId, out _);
            }

            private bool TryGetItem(uint monitoredItemId, out MonitoringGroupItem item)
            {
                // This is a linear search by id. The cost grows with the group size on every Add
                // and Remove.
                item = m_Items.Where(
                    mgi => mgi.MonitoredItemId == monitoredItemId).FirstOrDefault();

                return item != null;
            }

            #region IEnumerable<PollingGroupItem> Members

            /// <summary>
            /// Returns an enumerator that iterates through a collection of PollingGroupItems.
            /// </summary>
            /// <returns>The enumerator.</returns>
            public IEnumerator<MonitoringGroupItem> GetEnumerator()
            {
                return m_Items.GetEnumerator();
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            #endregion

            public bool Equals(MonitoringGroup other)
            {
                if (other == null)
                {
                    return false;
                }

                if ((object)this == (object)other)
                {
                    return true;
                }

                return Id.Equals(other.Id);
            }

            public override bool Equals(object obj)
            {
                return Equals(obj as MonitoringGroup);
            }

            public override int GetHashCode()
            {
                return Id.GetHashCode();
            }
        }

        /// <summary>
        /// The identifier for a polling group.
        /// </summary>
        private class MonitoringGroupId
        {
            public MonitoringGroupId(
                RequestContext context,
                IIOManager manager,
                uint pollingInterval)
            {
                Context = context;
                // The locale list is copied at creation. If PreferredLocales is null, calling
                // Clone here throws.
                PreferredLocales = context.PreferredLocales.Clone() as string[];
                UserIdentity = context.UserIdentity;
                IOManager = manager;
                PollingInterval = pollingInterval;
            }

            public RequestContext Context { get; }
            public string[] PreferredLocales { get; }

            public UserIdentity UserIdentity { get; }

            public IIOManager IOManager { get; }

            public uint PollingInterval { get; }

            public bool Equals(MonitoringGroupId other)
            {
                if (other == null)
                {
                    return false;
                }

                if ((object)this == (object)other)
                {
                    return true;
                }

                // IO managers are compared by reference.
                if ((object)other.IOManager != (object)IOManager)
                {
                    return false;
                }

                if (other.PollingInterval != PollingInterval)
                {
                    return false;
                }

                // The locales must match element by element in order, or both lists must be null.
                if (other.PreferredLocales == null || PreferredLocales == null)
                {
                    if (other.PreferredLocales != PreferredLocales)
                    {
                        return false;
                    }
                }
                else
                {
                    if (other.PreferredLocales.Length != PreferredLocales.Length)
                    {
                        return false;
                    }

                    for (var i = 0; i < other.PreferredLocales.Length; i++)
                    {
                        if (other.PreferredLocales[i] != PreferredLocales[i])
                        {
                            return false;
                        }
                    }
                }

                if (other.UserIdentity == null != (UserIdentity == null))
                {
                    return false;
                }

                if (UserIdentity != null && !UserIdentity.Equals(other.UserIdentity))
                {
                    return false;
                }

                return true;
            }

            public override bool Equals(object obj)
            {
                return Equals(obj as MonitoringGroupId);
            }

            public override int GetHashCode()
            {
                // The hash combines the IO manager, the user and the locales by adding them.
                // PollingInterval is left out, so groups that differ only in interval fall into
                // the same bucket, and Equals tells them apart.
                var hashCode = 0;

                if (IOManager != null)
                {
                    hashCode = IOManager.GetHashCode();
                }

                if (UserIdentity != null)
                {
                    hashCode += UserIdentity.GetHashCode();
                }

                if (PreferredLocales != null)
                {
                    Array.ForEach(PreferredLocales, (s) => { if (s != null) hashCode += s.GetHashCode(); });
                }

                return hashCode;
            }
        }

        /// <summary>
        /// An item added to a poll group.
        /// </summary>
        private class MonitoringGroupItem
        {
            public MonitoringGroupItem(
                MonitoredItemHandle handle,
                DataChangeEventHandler callback,
                MonitoredItemCreateRequest request,
                MonitoringGroup group)
            {
                ItemHandle = handle;
                Callback = callback;
                MonitoringMode = request.MonitoringMode;
                // This is a copy of the group's interval at creation. Modify updates it when the
                // item moves to another group.
                PollingInterval = group.PollingInterval;
                NodeToRead = new ReadValueId
                {
                    AttributeId = handle.NodeHandle.AttributeId,
                    IndexRange = request.ItemToMonitor.IndexRange,
                    DataEncoding = request.ItemToMonitor.DataEncoding
                };

                Group = group;
                // The constructor registers the item with its group itself, so callers must not
                // add it again.
                Group.Add(this);
            }

            public MonitoredItemHandle ItemHandle { get; }
            public MonitoringMode MonitoringMode { get; set; }
            public double PollingInterval { get; private set; }
            public DataChangeEventHandler Callback { get; }
            public ReadValueId NodeToRead { get; }
            public MonitoringGroup Group { get; set; }
            public uint MonitoredItemId => ItemHandle.MonitoredItemId;

            public void Modify(MonitoringGroup newGroup)
            {
                // If the groups are equal, the item stays where it is and its PollingInterval is
                // not touched.
                if (Group.Equals(newGroup))
                {
                    return;
                }

                Group.Remove(this);
                Group = newGroup;
                Group.Add(this);
                PollingInterval = newGroup.PollingInterval;
            }
        }
        #endregion
    }
}
