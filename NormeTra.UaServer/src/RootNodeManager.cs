using System;
using System.Collections.Generic;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    /// <summary>
    /// The entry point into the address space: keeps the node managers by namespace index and
    /// passes each call on to the manager that owns the node.
    /// </summary>
    public class RootNodeManager : IDisposable
    {
        #region Constructors
        /// <summary>
        /// Initializes the object.
        /// </summary>
        public RootNodeManager(ServerManager server)
        {
            if (server == null) throw new ArgumentNullException(nameof(server));

            m_server = server;
            m_namespaceManagers = new Dictionary<ushort, List<INodeManager>>();
            m_nodeManagers = new List<INodeManager>();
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
        /// Disposes the node managers.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (INodeManager manager in GetNodeManagers())
                {
                    IDisposable disposable = manager as IDisposable;

                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }

                lock (m_lock)
                {
                    m_nodeManagers.Clear();
                    m_namespaceManagers.Clear();
                }
            }
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The node manager of the standard address space (namespace 0) and the server's own namespace.
        /// </summary>
        internal CoreNodeManager CoreNodeManager => m_coreNodeManager;
        #endregion

        #region Node Manager Registry
        /// <summary>
        /// Creates and starts the core node manager.
        /// </summary>
        public void Startup()
        {
            NamespaceTable namespaceUris = m_server.NamespaceUris;

            if (namespaceUris.Count > 1)
            {
                m_coreNodeManager = new CoreNodeManager(m_server, Namespaces.OpcUa, namespaceUris[1]);

                // new nodes without a requested id go into the server's namespace.
                m_coreNodeManager.DefaultNamespaceIndex = 1;
            }
            else
            {
                m_coreNodeManager = new CoreNodeManager(m_server, Namespaces.OpcUa);
            }

            m_coreNodeManager.Startup();
        }

        /// <summary>
        /// Shuts down every node manager.
        /// </summary>
        public void Shutdown()
        {
            foreach (INodeManager manager in GetNodeManagers())
            {
                try
                {
                    manager.Shutdown();
                }
                catch (Exception e)
                {
                    TraceBase<TraceServerModuleInfo>.Error(e, "Failed to shut down node manager: " + manager.GetType().Name);
                }
            }
        }

        /// <summary>
        /// Registers a node manager for a namespace; adds the namespace to the server's table when new.
        /// </summary>
        /// <returns>The namespace index.</returns>
        public ushort AddNodeManager(string namespaceUri, INodeManager nodeManager)
        {
            if (String.IsNullOrEmpty(namespaceUri)) throw new ArgumentNullException(nameof(namespaceUri));
            if (nodeManager == null) throw new ArgumentNullException(nameof(nodeManager));

            lock (m_lock)
            {
                NamespaceTable namespaceUris = m_server.NamespaceUris;
                int index = namespaceUris.GetIndexOrAppend(namespaceUri);

                List<INodeManager> managers = null;

                if (!m_namespaceManagers.TryGetValue((ushort)index, out managers))
                {
                    m_namespaceManagers[(ushort)index] = managers = new List<INodeManager>();
                }

                if (!managers.Contains(nodeManager))
                {
                    managers.Add(nodeManager);
                }

                if (!m_nodeManagers.Contains(nodeManager))
                {
                    m_nodeManagers.Add(nodeManager);
                }

                return (ushort)index;
            }
        }

        /// <summary>
        /// Returns the first node manager registered for a namespace index; null if there is none.
        /// </summary>
        public INodeManager FindNodeManager(ushort namespaceIndex)
        {
            lock (m_lock)
            {
                List<INodeManager> managers = null;

                if (m_namespaceManagers.TryGetValue(namespaceIndex, out managers) && managers.Count > 0)
                {
                    return managers[0];
                }

                return null;
            }
        }
        #endregion

        #region Session Events
        /// <summary>
        /// Tells every node manager that a session was created.
        /// </summary>
        public void SessionOpened(Session session)
        {
            foreach (INodeManager manager in GetNodeManagers())
            {
                manager.SessionOpened(session);
            }
        }

        /// <summary>
        /// Tells every node manager that a session was activated.
        /// </summary>
        public void SessionActivated(Session session)
        {
            foreach (INodeManager manager in GetNodeManagers())
            {
                manager.SessionActivated(session);
            }
        }

        /// <summary>
        /// Tells every node manager that a session was closed.
        /// </summary>
        public void SessionClosed(Session session)
        {
            foreach (INodeManager manager in GetNodeManagers())
            {
                manager.SessionClosed(session);
            }
        }
        #endregion

        #region Handles
        /// <summary>
        /// Returns the handle of a view; a null handle (Good) when no view is given.
        /// </summary>
        public StatusCode GetViewHandle(RequestContext context, ViewDescription view, out ViewHandle handle)
        {
            handle = null;

            if (view == null || NodeId.IsNull(view.ViewId))
            {
                return StatusCodes.Good;
            }

            StatusCode error = StatusCodes.BadViewIdUnknown;

            foreach (INodeManager manager in GetNodeManagers(view.ViewId.NamespaceIndex))
            {
                error = manager.GetViewHandle(context, view, out handle);

                if (StatusCode.IsGood(error))
                {
                    return error;
                }
            }

            return (error == StatusCodes.BadNodeIdUnknown) ? StatusCodes.BadViewIdUnknown : error;
        }

        /// <summary>
        /// Returns the handle used to browse a node.
        /// </summary>
        public StatusCode GetBrowseHandle(RequestContext context, ViewHandle view, NodeId nodeId, out BrowseHandle handle)
        {
            handle = null;

            if (NodeId.IsNull(nodeId))
            {
                return StatusCodes.BadNodeIdInvalid;
            }

            StatusCode error = StatusCodes.BadNodeIdUnknown;

            foreach (INodeManager manager in GetNodeManagers(nodeId.NamespaceIndex))
            {
                error = manager.GetBrowseHandle(context, view, nodeId, out handle);

                if (StatusCode.IsGood(error))
                {
                    return error;
                }
            }

            return error;
        }

        /// <summary>
        /// Returns the handle used to read, write or monitor an attribute of a node.
        /// </summary>
        public StatusCode GetNodeHandle(RequestContext context, NodeId nodeId, uint attributeId, out NodeAttributeHandle handle)
        {
            handle = null;

            if (NodeId.IsNull(nodeId))
            {
                return StatusCodes.BadNodeIdInvalid;
            }

            StatusCode error = StatusCodes.BadNodeIdUnknown;

            foreach (INodeManager manager in GetNodeManagers(nodeId.NamespaceIndex))
            {
                error = manager.GetNodeHandle(context, nodeId, attributeId, out handle);

                if (StatusCode.IsGood(error))
                {
                    return error;
                }
            }

            return error;
        }

        /// <summary>
        /// Returns the handle used to monitor the events of a notifier.
        /// </summary>
        public StatusCode GetNotifierHandle(RequestContext context, NodeId nodeId, out NotifierHandle handle)
        {
            handle = null;

            if (NodeId.IsNull(nodeId))
            {
                return StatusCodes.BadNodeIdInvalid;
            }

            StatusCode error = StatusCodes.BadNodeIdUnknown;

            foreach (INodeManager manager in GetNodeManagers(nodeId.NamespaceIndex))
            {
                error = manager.GetNotifierHandle(context, nodeId, out handle);

                if (StatusCode.IsGood(error))
                {
                    return error;
                }
            }

            return error;
        }

        /// <summary>
        /// Returns the handle used to call a method; the object's manager is asked first, then the method's.
        /// </summary>
        public StatusCode GetMethodHandle(RequestContext context, NodeId objectId, NodeId methodId, out MethodHandle handle)
        {
            handle = null;

            if (NodeId.IsNull(objectId))
            {
                return StatusCodes.BadNodeIdInvalid;
            }

            if (NodeId.IsNull(methodId))
            {
                return StatusCodes.BadMethodInvalid;
            }

            StatusCode error = StatusCodes.BadNodeIdUnknown;
            List<INodeManager> managers = GetNodeManagers(objectId.NamespaceIndex);

            foreach (INodeManager manager in GetNodeManagers(methodId.NamespaceIndex))
            {
                if (!managers.Contains(manager))
                {
                    managers.Add(manager);
                }
            }

            foreach (INodeManager manager in managers)
            {
                error = manager.GetMethodHandle(context, objectId, methodId, out handle);

                if (StatusCode.IsGood(error))
                {
                    return error;
                }
            }

            return error;
        }

        /// <summary>
        /// Returns the handle used to read or update the history of a variable.
        /// </summary>
        public StatusCode GetHistoryDataHandle(RequestContext context, NodeId variableId, out HistoryDataHandle handle)
        {
            handle = null;

            if (NodeId.IsNull(variableId))
            {
                return StatusCodes.BadNodeIdInvalid;
            }

            StatusCode error = StatusCodes.BadNodeIdUnknown;

            foreach (INodeManager manager in GetNodeManagers(variableId.NamespaceIndex))
            {
                error = manager.GetHistoryDataHandle(context, variableId, out handle);

                if (StatusCode.IsGood(error))
                {
                    return error;
                }
            }

            return error;
        }

        /// <summary>
        /// Returns the handle used to read or update the event history of a notifier.
        /// </summary>
        public StatusCode GetHistoryEventHandle(RequestContext context, NodeId notifierId, out HistoryEventHandle handle)
        {
            handle = null;

            if (NodeId.IsNull(notifierId))
            {
                return StatusCodes.BadNodeIdInvalid;
            }

            StatusCode error = StatusCodes.BadNodeIdUnknown;

            foreach (INodeManager manager in GetNodeManagers(notifierId.NamespaceIndex))
            {
                error = manager.GetHistoryEventHandle(context, notifierId, out handle);

                if (StatusCode.IsGood(error))
                {
                    return error;
                }
            }

            return error;
        }
        #endregion

        #region Node Management
        /// <summary>
        /// Adds a node through the manager of the requested id's namespace, or of the parent's namespace.
        /// </summary>
        public StatusCode AddNode(RequestContext context, AddNodeSettings settings, out NodeId assignedNodeId)
        {
            assignedNodeId = null;

            if (settings == null) throw new ArgumentNullException(nameof(settings));

            NodeId ownerId = !NodeId.IsNull(settings.RequestedNodeId) ? settings.RequestedNodeId : settings.ParentNodeId;

            if (NodeId.IsNull(ownerId))
            {
                BaseNodeManager core = m_coreNodeManager;
                return (core != null) ? core.AddNode(context, settings, out assignedNodeId) : StatusCodes.BadParentNodeIdInvalid;
            }

            BaseNodeManager manager = FindBaseNodeManager(ownerId.NamespaceIndex);

            if (manager == null)
            {
                return NodeId.IsNull(settings.RequestedNodeId) ? StatusCodes.BadParentNodeIdInvalid : StatusCodes.BadNodeIdRejected;
            }

            return manager.AddNode(context, settings, out assignedNodeId);
        }

        /// <summary>
        /// Deletes a node through the manager that owns it.
        /// </summary>
        public StatusCode DeleteNode(RequestContext context, NodeId nodeId, bool deleteTargetReferences)
        {
            if (NodeId.IsNull(nodeId))
            {
                return StatusCodes.BadNodeIdInvalid;
            }

            BaseNodeManager manager = FindBaseNodeManager(nodeId.NamespaceIndex);

            if (manager == null)
            {
                return StatusCodes.BadNodeIdUnknown;
            }

            return manager.DeleteNode(context, nodeId, deleteTargetReferences);
        }

        /// <summary>
        /// Adds a reference through the manager that owns the source node.
        /// </summary>
        public StatusCode AddReference(
            RequestContext context,
            NodeId sourceNodeId,
            NodeId referenceTypeId,
            bool isInverse,
            ExpandedNodeId targetNodeId,
            bool addBiDirectional)
        {
            if (NodeId.IsNull(sourceNodeId))
            {
                return StatusCodes.BadSourceNodeIdInvalid;
            }

            BaseNodeManager manager = FindBaseNodeManager(sourceNodeId.NamespaceIndex);

            if (manager == null)
            {
                return StatusCodes.BadSourceNodeIdInvalid;
            }

            return manager.AddReference(context, sourceNodeId, referenceTypeId, isInverse, targetNodeId, addBiDirectional);
        }

        /// <summary>
        /// Deletes a reference through the manager that owns the source node.
        /// </summary>
        public StatusCode DeleteReference(
            RequestContext context,
            NodeId sourceNodeId,
            NodeId referenceTypeId,
            bool isInverse,
            ExpandedNodeId targetNodeId,
            bool deleteBiDirectional)
        {
            if (NodeId.IsNull(sourceNodeId))
            {
                return StatusCodes.BadSourceNodeIdInvalid;
            }

            BaseNodeManager manager = FindBaseNodeManager(sourceNodeId.NamespaceIndex);

            if (manager == null)
            {
                return StatusCodes.BadSourceNodeIdInvalid;
            }

            return manager.DeleteReference(context, sourceNodeId, referenceTypeId, isInverse, targetNodeId, deleteBiDirectional);
        }

        /// <summary>
        /// Tells the manager of a node that another manager holds references to it.
        /// </summary>
        public void AddCrossReference(NodeId nodeId, INodeManager manager)
        {
            foreach (INodeManager owner in GetNodeManagers(nodeId.NamespaceIndex))
            {
                INodeManagerEx ownerEx = owner as INodeManagerEx;

                if (ownerEx != null)
                {
                    ownerEx.AddCrossReference(nodeId, manager);
                }
            }
        }

        /// <summary>
        /// Tells the manager of a node that another manager no longer holds references to it.
        /// </summary>
        public void RemoveCrossReference(NodeId nodeId, INodeManager manager)
        {
            foreach (INodeManager owner in GetNodeManagers(nodeId.NamespaceIndex))
            {
                INodeManagerEx ownerEx = owner as INodeManagerEx;

                if (ownerEx != null)
                {
                    ownerEx.RemoveCrossReference(nodeId, manager);
                }
            }
        }
        #endregion

        #region Models
        /// <summary>
        /// Links a model object to the node that represents it.
        /// </summary>
        public ModelHandle LinkModelToNode(NodeId rootId, object instance, object syncLock, IModelMapper mapper, double minimumSamplingInterval = 1000, bool useValuesFromAddressspace = false)
        {
            if (NodeId.IsNull(rootId)) throw new ArgumentNullException(nameof(rootId));

            BaseNodeManager manager = FindBaseNodeManager(rootId.NamespaceIndex);

            if (manager == null)
            {
                throw new StatusException(StatusCodes.BadNodeIdUnknown);
            }

            return manager.LinkModelToNode(rootId, instance, syncLock, mapper, minimumSamplingInterval, useValuesFromAddressspace);
        }

        /// <summary>
        /// Removes the link between a model object and its node.
        /// </summary>
        public void UnlinkModelFromNode(NodeId rootId, ModelHandle handle)
        {
            if (NodeId.IsNull(rootId))
            {
                return;
            }

            BaseNodeManager manager = FindBaseNodeManager(rootId.NamespaceIndex);

            if (manager != null)
            {
                manager.UnlinkModelFromNode(rootId, handle);
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Registers an event manager as source of events for a notifier.
        /// </summary>
        public void AddNotifier(NodeId notifierId, IEventManager manager)
        {
            if (NodeId.IsNull(notifierId))
            {
                return;
            }

            BaseNodeManager owner = FindBaseNodeManager(notifierId.NamespaceIndex);

            if (owner != null && !ReferenceEquals(owner, manager))
            {
                owner.AddNotifier(notifierId, manager);
            }
        }

        /// <summary>
        /// Reports an event to a notifier; a null notifier stands for the Server object.
        /// </summary>
        public void ReportEvent(NodeId notifierId, GenericEvent e)
        {
            if (NodeId.IsNull(notifierId))
            {
                notifierId = ObjectIds.Server;
            }

            BaseNodeManager manager = FindBaseNodeManager(notifierId.NamespaceIndex);

            if (manager != null)
            {
                manager.ReportEvent(notifierId, e);
            }
        }

        /// <summary>
        /// Asks the manager of a notifier to send the current state of its conditions to a monitored
        /// item; that manager passes the refresh on to the managers that report events to the notifier.
        /// </summary>
        public void ConditionRefresh(
            RequestContext context,
            NodeId notifierId,
            MonitoredItemHandle itemHandle,
            EventNotificationEventHandler callback)
        {
            if (NodeId.IsNull(notifierId))
            {
                return;
            }

            BaseNodeManager manager = FindBaseNodeManager(notifierId.NamespaceIndex);

            if (manager != null)
            {
                manager.ConditionRefresh(context, notifierId, itemHandle, callback);
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// A copy of the list of all node managers (each once).
        /// </summary>
        private List<INodeManager> GetNodeManagers()
        {
            lock (m_lock)
            {
                return new List<INodeManager>(m_nodeManagers);
            }
        }

        /// <summary>
        /// A copy of the list of node managers registered for a namespace index.
        /// </summary>
        private List<INodeManager> GetNodeManagers(ushort namespaceIndex)
        {
            lock (m_lock)
            {
                List<INodeManager> managers = null;

                if (m_namespaceManagers.TryGetValue(namespaceIndex, out managers))
                {
                    return new List<INodeManager>(managers);
                }

                return new List<INodeManager>();
            }
        }

        /// <summary>
        /// The first BaseNodeManager registered for a namespace index.
        /// </summary>
        private BaseNodeManager FindBaseNodeManager(ushort namespaceIndex)
        {
            foreach (INodeManager manager in GetNodeManagers(namespaceIndex))
            {
                BaseNodeManager baseManager = manager as BaseNodeManager;

                if (baseManager != null)
                {
                    return baseManager;
                }
            }

            return null;
        }
        #endregion

        #region Private Fields
        private readonly object m_lock = new object();
        private readonly ServerManager m_server;
        private readonly Dictionary<ushort, List<INodeManager>> m_namespaceManagers;
        private readonly List<INodeManager> m_nodeManagers;
        private CoreNodeManager m_coreNodeManager;
        #endregion
    }
}
