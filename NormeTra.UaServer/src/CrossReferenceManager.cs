using System;
using System.Collections.Generic;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    /// <summary>
    /// A class that manages cross references (i.e. between address spaces) for a node manager.
    /// </summary>
    public class CrossReferenceManager
    {
        #region Private Members
        /// <summary>
        /// Used to reach RootNodeManager, which records the outgoing half of each cross reference.
        /// </summary>
        private readonly ServerManager m_server;

        // The node manager that owns the cross reference manager.
        private readonly INodeManager m_nodeManager;

        // The set of outgoing cross references. The key is the start node. The value is a list
        // of node managers that have incoming references from that node.
        private Dictionary<NodeId, List<INodeManager>> m_outgoing;

        // The set of incoming cross references. The key is the target node. 
        private Dictionary<NodeId, List<ReferenceNode>> m_incoming;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes the object.
        /// </summary>
        /// <param name="server"> The server manager.</param>
        /// <param name="nodeManager"> The node manager.</param>
        public CrossReferenceManager(ServerManager server, INodeManager nodeManager)
        {
            m_server = server;
            m_nodeManager = nodeManager;
        }
        #endregion

        #region Private Fields
        /// <summary>
        /// Both maps are created lazily and every access to them happens under this lock.
        /// </summary>
        private readonly object m_lock = new object();
        #endregion

        #region Public Methods
        /// <summary>
        /// Adds an outgoing reference.
        /// </summary>
        /// <param name="sourceNodeId"> The source node id.</param>
        /// <param name="manager"> The node manager.</param>
        public void AddCrossReference(NodeId sourceNodeId, INodeManager manager)
        {
            // The same manager can be added more than once for the same source node; each Remove
            // call takes away one entry.
            if (NodeId.IsNull(sourceNodeId))            throw new ArgumentNullException("sourceNodeId");
            if (manager == null)            throw new ArgumentNullException("manager");

            lock (m_lock)
            {
                if (m_outgoing == null)                {
                    m_outgoing = new Dictionary<NodeId, List<INodeManager>>();
                }

                List<INodeManager> nodeManagers = null;
                if (!m_outgoing.TryGetValue(sourceNodeId, out nodeManagers))
                {
                    m_outgoing[sourceNodeId] = nodeManagers = new List<INodeManager>();
                }

                nodeManagers.Add(manager);
            }
        }

        /// <summary>
        /// Removes an outgoing reference.
        /// </summary>
        /// <param name="sourceNodeId">The source node id.</param>
        /// <param name="manager">The node manager.</param>
        public void RemoveCrossReference(NodeId sourceNodeId, INodeManager manager)
        {
            if (NodeId.IsNull(sourceNodeId))                throw new ArgumentNullException("sourceNodeId");
            if (manager == null)                throw new ArgumentNullException("manager");

            lock (m_lock)
            {
                if (m_outgoing != null)
                {
                    List<INodeManager> nodeManagers = null;
                    if (m_outgoing.TryGetValue(sourceNodeId, out nodeManagers))
                    {
                        // Empty lists are removed right away, so a key in m_outgoing always has at
                        // least one manager.
                        nodeManagers.Remove(manager);

                        if (nodeManagers.Count == 0)
                        {
                            m_outgoing.Remove(sourceNodeId);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds incoming references that must be forwarded to the target node managers.
        /// </summary>
        /// <param name="target">The target.</param>
        /// <param name="references">The references.</param>
        public void AddIncomingReferences(BrowseHandle target, IList<ReferenceNode> references)
        {
            // Each reference is stored as its reverse, pointing back at target, so that browsing
            // the foreign node shows the link to this manager's node.
            foreach (ReferenceNode reference in references)
            {
                // don't support external references to non-local servers.
                NodeId targetId = (NodeId)reference.TargetId;
                    
                bool isNew = false;

                lock (m_lock)
                {
                    if (m_incoming == null)
                    {
                        m_incoming = new Dictionary<NodeId, List<ReferenceNode>>();
                    }

                    List<ReferenceNode> existing = null;
                    if (!m_incoming.TryGetValue(targetId, out existing))
                    {
                        m_incoming[targetId] = existing = new List<ReferenceNode>();
                        isNew = true;
                    }

                    existing.Add(
                        new ReferenceNode()
                        {
                            ReferenceTypeId = reference.ReferenceTypeId,
                            IsInverse = !reference.IsInverse,
                            TargetId = target.NodeId,
                            UserData = target
                        });
                }

                // The root manager is called outside the lock, and only for the first reference to
                // each foreign node, so it gets one entry per target node.
                if (isNew)
                {
                    m_server.RootNodeManager.AddCrossReference(targetId, m_nodeManager);
                }
            }
        }

        /// <summary>
        /// Removes the incoming references to the specified node.
        /// </summary>
        /// <param name="targetId">The source id. (i.e. the node that is being forwarded to)</param>
        /// <param name="sourceId">The target id. (i.e. the node that is providing the references)</param>
        public void RemoveIncomingReferences(NodeId targetId, NodeId sourceId)
        {
            bool noMoreReferences = false;

            lock (m_lock)
            {
                if (m_incoming == null)
                {
                    return;
                }

                List<ReferenceNode> existing = null;
                // The key here is the foreign node, which is passed as sourceId, and the entries
                // removed are the ones whose TargetId equals targetId.
                if (!m_incoming.TryGetValue(sourceId, out existing))
                {
                    return;
                }

                // A new list is built instead of editing the old one in place, because
                // GetIncomingReferences hands out the stored list itself.
                List<ReferenceNode> updated = new List<ReferenceNode>();

                for (int ii = 0; ii < existing.Count; ii++)
                {
                    if (existing[ii].TargetId == targetId)
                    {
                        noMoreReferences = true;
                        continue;
                    }

                    updated.Add(existing[ii]);
                }

                if (updated.Count > 0)
                {
                    m_incoming[sourceId] = updated;
                }
                else
                {
                    m_incoming.Remove(sourceId);
                }

                // The root entry is dropped only if something matched and no references are left,
                // the reverse of the registration done in AddIncomingReferences.
                noMoreReferences = noMoreReferences && updated.Count == 0;
            }

            if (noMoreReferences)
            {
                m_server.RootNodeManager.RemoveCrossReference(sourceId, m_nodeManager);
            }
        }

        /// <summary>
        /// Returns the set of outgoing references for the specified node.
        /// </summary>
        /// <param name="sourceNodeId">The source node.</param>
        public List<INodeManager> GetOutgoingReferences(NodeId sourceNodeId)
        {
            lock (m_lock)
            {
                if (m_outgoing != null)
                {
                    List<INodeManager> nodeManagers = null;
                    if (m_outgoing.TryGetValue(sourceNodeId, out nodeManagers))
                    {
                        // A copy is returned so callers can go through it outside the lock.
                        return new List<INodeManager>(nodeManagers);
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Returns the set of incoming references for the specified node.
        /// </summary>
        /// <param name="sourceNodeId">The source node.</param>
        public List<ReferenceNode> GetIncomingReferences(NodeId sourceNodeId)
        {
            lock (m_lock)
            {
                if (m_incoming != null)
                {
                    List<ReferenceNode> references = null;
                    if (m_incoming.TryGetValue(sourceNodeId, out references))
                    {
                        // This is the live stored list, not a copy; removal replaces the list
                        // rather than changing it, but a later add still appends to it.
                        return references;
                    }
                }

                return null;
            }
        }
        #endregion
    }
}
