using System;
using System.Collections.Generic;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    #region EventMonitoredItem Class
    /// <summary>
    /// An event monitored item as a node manager sees it: the notifier it watches and where its events go.
    /// </summary>
    public class EventMonitoredItem
    {
        /// <summary>
        /// Initializes the object.
        /// </summary>
        public EventMonitoredItem(
            RequestContext context,
            NodeId notifierId,
            MonitoredItemHandle itemHandle,
            MonitoringMode monitoringMode,
            MonitoringParameters parameters,
            EventNotificationEventHandler callback)
        {
            Context = context;
            NotifierId = notifierId;
            ItemHandle = itemHandle;
            MonitoringMode = monitoringMode;
            Parameters = parameters;
            Callback = callback;
        }

        /// <summary>
        /// The context of the request that created the item.
        /// </summary>
        public RequestContext Context { get; }

        /// <summary>
        /// The notifier the item watches.
        /// </summary>
        public NodeId NotifierId { get; }

        /// <summary>
        /// The handle of the item in its subscription.
        /// </summary>
        public MonitoredItemHandle ItemHandle { get; }

        /// <summary>
        /// The monitoring mode; a disabled item gets no events.
        /// </summary>
        public MonitoringMode MonitoringMode { get; set; }

        /// <summary>
        /// The monitoring parameters (with the event filter).
        /// </summary>
        public MonitoringParameters Parameters { get; set; }

        /// <summary>
        /// Where the events of the notifier are delivered.
        /// </summary>
        public EventNotificationEventHandler Callback { get; }
    }
    #endregion

    #region NotifierManager Class
    /// <summary>
    /// Keeps the event notifiers of a node manager: their parents (events go up the notifier tree),
    /// the other managers reporting events for them, and the monitored items watching them.
    /// </summary>
    public class NotifierManager
    {
        #region Constructors
        /// <summary>
        /// Initializes the object.
        /// </summary>
        public NotifierManager(ServerManager server, IEventManager owner, INotifierManagerCallback callback)
        {
            m_server = server;
            m_owner = owner;
            m_callback = callback;
            m_parents = new Dictionary<NodeId, List<NodeId>>();
            m_sources = new Dictionary<NodeId, List<IEventManager>>();
            m_items = new Dictionary<NodeId, List<EventMonitoredItem>>();
        }
        #endregion

        #region Notifiers
        /// <summary>
        /// Declares a notifier and the notifiers its events also go to.
        /// </summary>
        public void AddNotifier(NodeId notifierId, params NodeId[] parents)
        {
            if (NodeId.IsNull(notifierId)) throw new ArgumentNullException(nameof(notifierId));

            lock (m_lock)
            {
                List<NodeId> existing = null;

                if (!m_parents.TryGetValue(notifierId, out existing))
                {
                    m_parents[notifierId] = existing = new List<NodeId>();
                }

                if (parents != null)
                {
                    foreach (NodeId parent in parents)
                    {
                        if (!NodeId.IsNull(parent) && parent != notifierId && !existing.Contains(parent))
                        {
                            existing.Add(parent);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Registers another event manager as a source of events for a notifier; the monitored items
        /// of the notifier are passed on to it.
        /// </summary>
        public void AddNotifier(NodeId notifierId, IEventManager manager)
        {
            if (NodeId.IsNull(notifierId)) throw new ArgumentNullException(nameof(notifierId));
            if (manager == null) throw new ArgumentNullException(nameof(manager));

            List<EventMonitoredItem> items = null;

            lock (m_lock)
            {
                List<IEventManager> sources = null;

                if (!m_sources.TryGetValue(notifierId, out sources))
                {
                    m_sources[notifierId] = sources = new List<IEventManager>();
                }

                if (sources.Contains(manager))
                {
                    return;
                }

                sources.Add(manager);

                if (!m_parents.ContainsKey(notifierId))
                {
                    m_parents[notifierId] = new List<NodeId>();
                }

                if (m_items.TryGetValue(notifierId, out items))
                {
                    items = new List<EventMonitoredItem>(items);
                }
            }

            // items that already watch the notifier start watching the new source.
            if (items != null)
            {
                foreach (EventMonitoredItem item in items)
                {
                    manager.EventMonitoringStarted(item.Context, notifierId, item.ItemHandle, item.Parameters, item.Callback);
                }
            }
        }

        /// <summary>
        /// Removes an event manager as a source of events for a notifier.
        /// </summary>
        public void RemoveNotifier(NodeId notifierId, IEventManager manager)
        {
            List<EventMonitoredItem> items = null;

            lock (m_lock)
            {
                List<IEventManager> sources = null;

                if (!m_sources.TryGetValue(notifierId, out sources) || !sources.Remove(manager))
                {
                    return;
                }

                if (m_items.TryGetValue(notifierId, out items))
                {
                    items = new List<EventMonitoredItem>(items);
                }
            }

            if (items != null)
            {
                foreach (EventMonitoredItem item in items)
                {
                    manager.EventMonitoringStopped(item.Context, notifierId, item.ItemHandle);
                }
            }
        }

        /// <summary>
        /// Returns true if events of the source reach the notifier (the source is the notifier or
        /// lies below it in the notifier tree).
        /// </summary>
        public bool IsNotifierForSource(NotifierHandle notifierHandle, NodeId sourceId)
        {
            if (notifierHandle == null || NodeId.IsNull(sourceId))
            {
                return false;
            }

            NodeId notifierId = notifierHandle.NodeId;

            if (notifierId == sourceId || notifierId == ObjectIds.Server)
            {
                return true;
            }

            lock (m_lock)
            {
                foreach (NodeId ancestor in GetNotifierChain(sourceId))
                {
                    if (ancestor == notifierId)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
        #endregion

        #region Monitored Items
        /// <summary>
        /// Starts delivering the events of a notifier to a monitored item.
        /// </summary>
        public void AddMonitoredItem(
            RequestContext context,
            NodeId notifierId,
            MonitoredItemHandle itemHandle,
            MonitoringMode monitoringMode,
            MonitoringParameters parameters,
            EventNotificationEventHandler callback)
        {
            EventMonitoredItem item = new EventMonitoredItem(context, notifierId, itemHandle, monitoringMode, parameters, callback);
            List<IEventManager> sources = null;

            lock (m_lock)
            {
                List<EventMonitoredItem> items = null;

                if (!m_items.TryGetValue(notifierId, out items))
                {
                    m_items[notifierId] = items = new List<EventMonitoredItem>();
                }

                items.Add(item);
                sources = GetSources(notifierId);
            }

            if (m_callback != null)
            {
                m_callback.OnMonitoringStarted(notifierId, item);
            }

            foreach (IEventManager source in sources)
            {
                source.EventMonitoringStarted(context, notifierId, itemHandle, parameters, callback);
            }
        }

        /// <summary>
        /// Changes the parameters (filter) of a monitored item.
        /// </summary>
        public void ModifyMonitoredItem(
            RequestContext context,
            NodeId notifierId,
            MonitoredItemHandle itemHandle,
            MonitoringParameters parameters)
        {
            EventMonitoredItem item = null;
            List<IEventManager> sources = null;

            lock (m_lock)
            {
                item = Find(notifierId, itemHandle);

                if (item == null)
                {
                    return;
                }

                item.Parameters = parameters;
                sources = GetSources(notifierId);
            }

            if (m_callback != null)
            {
                m_callback.OnMonitoringModified(notifierId, item);
            }

            foreach (IEventManager source in sources)
            {
                source.EventMonitoringModified(context, notifierId, itemHandle, parameters);
            }
        }

        /// <summary>
        /// Stops delivering events to a monitored item.
        /// </summary>
        public void RemoveMonitoredItem(
            RequestContext context,
            NodeId notifierId,
            MonitoredItemHandle itemHandle)
        {
            EventMonitoredItem item = null;
            List<IEventManager> sources = null;

            lock (m_lock)
            {
                item = Find(notifierId, itemHandle);

                if (item == null)
                {
                    return;
                }

                m_items[notifierId].Remove(item);

                if (m_items[notifierId].Count == 0)
                {
                    m_items.Remove(notifierId);
                }

                sources = GetSources(notifierId);
            }

            if (m_callback != null)
            {
                m_callback.OnMonitoringStopped(notifierId, item);
            }

            foreach (IEventManager source in sources)
            {
                source.EventMonitoringStopped(context, notifierId, itemHandle);
            }
        }

        /// <summary>
        /// Changes the monitoring mode of a monitored item.
        /// </summary>
        public void SetMonitoringMode(
            RequestContext context,
            NodeId notifierId,
            MonitoredItemHandle itemHandle,
            MonitoringMode monitoringMode)
        {
            lock (m_lock)
            {
                EventMonitoredItem item = Find(notifierId, itemHandle);

                if (item != null)
                {
                    item.MonitoringMode = monitoringMode;
                }
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Delivers an event to the items watching the notifier and every notifier above it.
        /// </summary>
        public void ReportEvent(NodeId notifierId, GenericEvent e)
        {
            if (e == null) throw new ArgumentNullException(nameof(e));

            List<EventMonitoredItem> targets = new List<EventMonitoredItem>();

            lock (m_lock)
            {
                foreach (NodeId id in GetNotifierChain(notifierId))
                {
                    List<EventMonitoredItem> items = null;

                    if (m_items.TryGetValue(id, out items))
                    {
                        foreach (EventMonitoredItem item in items)
                        {
                            if (item.MonitoringMode != MonitoringMode.Disabled && !targets.Contains(item))
                            {
                                targets.Add(item);
                            }
                        }
                    }
                }
            }

            foreach (EventMonitoredItem item in targets)
            {
                try
                {
                    item.Callback(item.Context, item.ItemHandle, e, false);
                }
                catch (Exception exception)
                {
                    TraceBase<TraceServerModuleInfo>.Error(exception, "Unexpected error delivering an event to a monitored item.");
                }
            }
        }

        /// <summary>
        /// Passes a condition refresh on to the node manager and to the other managers reporting
        /// events for the notifier.
        /// </summary>
        public void ConditionRefresh(
            RequestContext context,
            NodeId notifierId,
            MonitoredItemHandle itemHandle,
            EventNotificationEventHandler callback)
        {
            List<IEventManager> sources = null;

            lock (m_lock)
            {
                sources = GetSources(notifierId);
            }

            if (m_callback != null)
            {
                m_callback.OnConditionRefresh(notifierId, itemHandle, callback);
            }

            foreach (IEventManager source in sources)
            {
                source.ConditionRefresh(context, notifierId, itemHandle, callback);
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// The notifier followed by all notifiers above it (call under m_lock).
        /// </summary>
        private List<NodeId> GetNotifierChain(NodeId notifierId)
        {
            List<NodeId> chain = new List<NodeId>();

            if (NodeId.IsNull(notifierId))
            {
                return chain;
            }

            Queue<NodeId> pending = new Queue<NodeId>();
            pending.Enqueue(notifierId);

            while (pending.Count > 0)
            {
                NodeId current = pending.Dequeue();

                if (chain.Contains(current))
                {
                    continue;
                }

                chain.Add(current);

                List<NodeId> parents = null;

                if (m_parents.TryGetValue(current, out parents))
                {
                    foreach (NodeId parent in parents)
                    {
                        pending.Enqueue(parent);
                    }
                }
            }

            return chain;
        }

        /// <summary>
        /// The other event managers reporting events for a notifier (call under m_lock).
        /// </summary>
        private List<IEventManager> GetSources(NodeId notifierId)
        {
            List<IEventManager> sources = null;

            if (m_sources.TryGetValue(notifierId, out sources))
            {
                sources = new List<IEventManager>(sources);
                sources.Remove(m_owner);
                return sources;
            }

            return new List<IEventManager>();
        }

        /// <summary>
        /// The item registered for a notifier with a handle (call under m_lock).
        /// </summary>
        private EventMonitoredItem Find(NodeId notifierId, MonitoredItemHandle itemHandle)
        {
            List<EventMonitoredItem> items = null;

            if (notifierId == null || !m_items.TryGetValue(notifierId, out items))
            {
                return null;
            }

            foreach (EventMonitoredItem item in items)
            {
                // monitored item ids are unique in the server.
                if (ReferenceEquals(item.ItemHandle, itemHandle) || (itemHandle != null && item.ItemHandle.MonitoredItemId == itemHandle.MonitoredItemId))
                {
                    return item;
                }
            }

            return null;
        }
        #endregion

        #region Private Fields
        private readonly object m_lock = new object();
        private readonly ServerManager m_server;
        private readonly IEventManager m_owner;
        private readonly INotifierManagerCallback m_callback;
        private readonly Dictionary<NodeId, List<NodeId>> m_parents;
        private readonly Dictionary<NodeId, List<IEventManager>> m_sources;
        private readonly Dictionary<NodeId, List<EventMonitoredItem>> m_items;
        #endregion
    }
    #endregion
}
