namespace NormeTra.UaServer
{
    #region Using Directives
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Linq;
    using NormeTra.UaBase;
    #endregion

    /// <summary>
    /// A default implementation for the node manager based on an in memory database.
    /// </summary>
    public partial class BaseNodeManager : IDisposable,
        IObjectMappingManager,
        IUserAccessManager,
        IAdvancedNodeManager,
        IEventManagerEx,
        IEventManager,
        INotifierManagerCallback,
        IConditionMethods,
        IAlarmConditionMethods,
        IAcknowledgeableConditionMethods,
        IShelvedStateMachineMethods,
        IHistoryReadDataManager,
        IHistoryUpdateDataManager,
        IHistoryReadEventManager,
        IHistoryUpdateEventManager,
        IIOManager,
        IMethodManager,
        IModelManager,
        INodeAccessInfoFactory,
        INodeManagementManager,
        IDefinitionHelper,
        INodeManagerEx,
        INodeManager
    {
        #region Private Methods

        /// <summary>
        /// Processes a reference added to the node.
        /// </summary>
        private void AddReverseReference(RequestContext context, Node source, ReferenceNode reference)
        {
            // nothing to do for references to remote server.
            if (reference.TargetId.IsAbsolute)
            {
                // An absolute (expanded) target lives on another server, and the cast to NodeId
                // below needs a local id.
                return;
            }

            NodeId destination = (NodeId)reference.TargetId;

            // A reference from a node to itself needs no reverse entry. Adding one would duplicate
            // a reference on the same node.
            if (destination == source.NodeId)
            {
                return;
            }

            // add reference to notifier set
            if (Server.TypeManager.IsTypeOf(reference.ReferenceTypeId, ReferenceTypeIds.HasNotifier))
            {
                // need a back pointer from the backref to the source.
                if (reference.IsInverse)
                {
                    // An inverse HasNotifier reference means the target is the notifier of this
                    // source. The source is registered so that events can flow from the target to
                    // it.
                    AddNotifier(source.NodeId, new NodeId[] { (NodeId)reference.TargetId });
                }
            }

            // save reference with backward references.
            Node target = null;

            try
            {
                // Only the m_nodes lookup and the reference insert are done under the lock.
                // AfterAddReference runs in the finally block, outside the lock, so its callbacks
                // do not run while m_lock is held.
                lock (m_lock)
                {
                    if (m_nodes.TryGetValue(destination, out target))
                    {
                        // add a reference to the source object to the target node.
                        target.AddReference(reference.ReferenceTypeId, !reference.IsInverse, source.NodeId, false);
                        // A local target now holds the reverse reference, so the cross-reference
                        // bookkeeping below applies only to destinations not in m_nodes.
                        return;
                    }
                }
            }
            finally
            {
                // target is non-null only when the destination was found in m_nodes. The
                // notification therefore fires only for local targets, and it runs before the
                // early return takes effect.
                if (target != null)
                {
                    AfterAddReference(context, target, reference.ReferenceTypeId, !reference.IsInverse, source.NodeId);
                }
            }

            // add an inverse reference for non-local node.

            BrowseHandle handle = null;

            // A destination that is not in memory is tracked through the cross-reference table,
            // keyed by the browse handle of the source. If no handle can be obtained, nothing is
            // recorded.
            if (StatusCode.IsGood(GetBrowseHandle(m_server.DefaultRequestContext, null, source.NodeId, out handle)))
            {
                ReferenceNode[] references = new ReferenceNode[] { new ReferenceNode() { ReferenceTypeId = reference.ReferenceTypeId, IsInverse = !reference.IsInverse, TargetId = source.NodeId } };
                m_crossReferences.AddIncomingReferences(handle, new ReferenceNode[] { reference });
            }
        }
        #endregion

        #region ISyncNodeManager Methods

        /// <summary>
        /// Assigns a method dispatcher for a method.
        /// </summary>
        public void SetMethodDispatcher(NodeId methodId, IMethodDispatcher dispatcher, SynchronizationContext synchronizationContext = null)
        {
            // A null id cannot key the dispatcher map.
            if (NodeId.IsNull(methodId))
            {
                throw new ArgumentNullException(nameof(methodId));
            }

            lock (m_lock)
            {
                // remove the dispatcher.
                if (dispatcher == null)
                {
                    m_methodDispatchers.Remove(methodId);
                    return;
                }

                // Any existing dispatcher for the method is replaced. The synchronization context,
                // which may be null, is stored with it for later calls.
                m_methodDispatchers[methodId] = new SynchronizableMethodDispatcher(dispatcher, synchronizationContext);
            }
        }
        #endregion

        #region IAsyncNodeManager Methods
        /// <summary>
        /// Assigns a method dispatcher for a method.
        /// </summary>
        public void SetAsyncMethodDispatcher(NodeId methodId, IAsyncMethodDispatcher dispatcher, SynchronizationContext synchronizationContext = null)
        {
            if (NodeId.IsNull(methodId))
            {
                throw new ArgumentNullException(nameof(methodId));
            }

            lock (m_lock)
            {
                // remove the dispatcher.
                if (dispatcher == null)
                {
                    m_methodDispatchers.Remove(methodId);
                    return;
                }

                // The async and sync dispatchers share the same map, so each one replaces the
                // other for the same method id.
                m_methodDispatchers[methodId] = new SynchronizableMethodDispatcher(dispatcher, synchronizationContext);
            }
        }
        #endregion

        #region IUserAccessManager Members
        /// <summary>
        /// Sets the permissions for the node.
        /// </summary>
        public void SetNodePermissions(NodeId nodeId, INodeAccessInfo permissions, bool recursive)
        {
            lock (m_lock)
            {
                Node node = FindInMemoryNode(nodeId);

                if (node != null)
                {
                    // The same INodeAccessInfo instance is shared by the node and every child it
                    // is set on.
                    node.Permissions = permissions;

                    // update all child nodes.
                    if (recursive)
                    {
                        var children = new Dictionary<NodeId, Node>();
                        CollectChildren(node, children);

                        foreach (Node child in children.Values)
                        {
                            child.Permissions = permissions;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the permissions for the node.
        /// </summary>
        public void SetNodePermissions(NodeId parentId, QualifiedName browseName, INodeAccessInfo permissions, bool recursive = false)
        {
            lock (m_lock)
            {
                // The node is looked up by browse name one level below the parent, through any
                // hierarchical reference.
                Node node = FindInMemoryNode(parentId, ReferenceTypeIds.HierarchicalReferences, false, browseName);

                if (node != null)
                {
                    node.Permissions = permissions;

                    // update all child nodes.
                    if (recursive)
                    {
                        var children = new Dictionary<NodeId, Node>();
                        CollectChildren(node, children);

                        foreach (Node child in children.Values)
                        {
                            child.Permissions = permissions;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the role permissions for the node.
        /// </summary>
        public void SetNodePermissions(NodeId nodeId, RolePermissionTypeCollection permissions, bool recursive)
        {
            lock (m_lock)
            {
                Node node = FindInMemoryNode(nodeId);
                SetNodePermissions(node, permissions, recursive);
            }
        }
        /// <summary>
        /// Sets the role permissions for the node.
        /// </summary>
        /// <remarks> This method handles all object types used to set the permissions of a node to avoid code repetition.</remarks>
        /// <param name="node">The node whose permissions are to be set. Permissions are not set if this is null.</param>
        /// <param name="permissions">The permissions to set.</param>
        /// <param name="recursive">The recursion flag. </param>
        private void SetNodePermissions(Node node, RolePermissionTypeCollection permissions, bool recursive)
        {
            if (node != null)
            {
                node.RolePermissions = permissions;

                IRolePermissions rolePermissions = null;
                if (RolePermissionsEvaluated)
                {
                    if (permissions != null && permissions.Count > 0)
                    {
                        // This is evaluated only for a non-empty collection. An empty or null
                        // collection leaves rolePermissions null, so a later read falls back to
                        // the namespace defaults through TryGetRolePermissions.
                        rolePermissions = RolePermissions.Evaluate(node.RolePermissions, Server.EffectiveRoleConfigurations);
                    }
                    else
                    {
                        rolePermissions = null;
                    }
                }

                // The evaluated permissions replace the cached value, and a null or empty
                // collection clears it. Nothing here is written unless RolePermissionsEvaluated is
                // true.
                if (RolePermissionsEvaluated)
                {
                    node.IRolePermissions = rolePermissions;
                }

                // update all child nodes.
                if (recursive)
                {
                    var children = new Dictionary<NodeId, Node>();
                    CollectChildren(node, children);

                    foreach (Node child in children.Values)
                    {
                        child.RolePermissions = permissions;

                        // Children follow the same rule as the root. rolePermissions is the
                        // single result evaluated for the root's collection.
                        if (RolePermissionsEvaluated)
                        {
                            child.IRolePermissions = rolePermissions;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Sets the role permissions for the node.
        /// </summary>
        public void AddNodePermissions(NodeId nodeId, RolePermissionTypeCollection permissions, bool recursive)
        {
            lock (m_lock)
            {
                Node node = FindInMemoryNode(nodeId);
                AddNodePermissions(node, permissions, recursive);
            }
        }
        /// <summary>
        /// Adds permissions for a node.
        /// </summary>
        /// <remarks> This method handles all object types used to add permissions to a node to avoid code repetition.</remarks>
        /// <param name="node">The node whose permissions are to be set. Permissions are not set if this is null.</param>
        /// <param name="permissions">The permissions to set.</param>
        /// <param name="recursive">The recursion flag. </param>
        private void AddNodePermissions(Node node, RolePermissionTypeCollection permissions, bool recursive)
        {
            RolePermissionTypeCollection MergePermissions(RolePermissionTypeCollection current, RolePermissionTypeCollection toBeAdded)
            {
                // The current collection is cloned so the merge never adds entries to the
                // collection the node holds. Matched entries are still the shared
                // RolePermissionType instances, so their Permissions field is changed in place.
                RolePermissionTypeCollection mergedPermissions = current.Clone() as RolePermissionTypeCollection;
                foreach (RolePermissionType newPermission in toBeAdded)
                {
                    // Only the first entry for a RoleId is considered. An existing entry gets its
                    // Permissions replaced, not OR-ed. Example: the current collection has {R1:
                    // Browse} and {R1: Read, R2: Write} is added, giving {R1: Read, R2: Write}.
                    RolePermissionType oldPermissions = mergedPermissions.FirstOrDefault(p => p.RoleId == newPermission.RoleId);
                    if (oldPermissions == null)
                    {
                        // not found, append
                        mergedPermissions.Add(newPermission);
                    }
                    else
                    {
                        oldPermissions.Permissions = newPermission.Permissions;
                    }
                }
                return mergedPermissions;
            }

            if (node != null)
            {
                // A node with no permissions, or an empty set, takes the given collection instance
                // as is, without a copy. Later merges on this node then work from a clone of it.
                if (node.RolePermissions == null || node.RolePermissions.Count == 0)
                {
                    node.RolePermissions = permissions;
                }
                else
                {
                    node.RolePermissions = MergePermissions(node.RolePermissions, permissions);
                }
                //Do not add inherited roles
                if (RolePermissionsEvaluated)
                {
                    // Unlike SetNodePermissions, this always re-evaluates after a merge, so the
                    // cached effective permissions match the merged attribute.
                    node.IRolePermissions = RolePermissions.Evaluate(node.RolePermissions, Server.EffectiveRoleConfigurations);
                }

                // update all child nodes.
                if (recursive)
                {
                    var children = new Dictionary<NodeId, Node>();
                    CollectChildren(node, children);

                    foreach (Node child in children.Values)
                    {
                        // Each child is merged against its own existing collection. A child with
                        // its own role entries keeps the roles that are not named in the added
                        // set.
                        if (child.RolePermissions == null || child.RolePermissions.Count == 0)
                        {
                            child.RolePermissions = permissions;
                        }
                        else
                        {
                            child.RolePermissions = MergePermissions(child.RolePermissions, permissions);
                        }
                        // do not add inherited roles
                        if (RolePermissionsEvaluated)
                        {
                            child.IRolePermissions = RolePermissions.Evaluate(child.RolePermissions, Server.EffectiveRoleConfigurations);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Sets the role permissions for the node.
        /// </summary>
        public void SetNodePermissions(NodeId parentId, QualifiedName browseName, RolePermissionTypeCollection permissions, bool recursive = false)
        {
            lock (m_lock)
            {
                Node node = FindInMemoryNode(parentId, ReferenceTypeIds.HierarchicalReferences, false, browseName);
                SetNodePermissions(node, permissions, recursive);
            }
        }

        /// <summary>
        /// Sets the effective role permissions for the node.
        /// </summary>
        public void SetNodePermissions(NodeId nodeId, IRolePermissions permissions, bool recursive)
        {
            lock (m_lock)
            {
                Node node = FindInMemoryNode(nodeId);
                SetNodePermissions(node, permissions, recursive);
            }
        }

        /// <summary>
        /// Sets the effective role permissions for the node.
        /// </summary>
        /// <remarks> This method handles all object types used to set the permissions of a node to avoid code repetition.</remarks>
        /// <param name="node">The node whose permissions are to be set. Permissions are not set if this is null.</param>
        /// <param name="permissions">The permissions to set.</param>
        /// <param name="recursive">The recursion flag. </param>
        private void SetNodePermissions(Node node, IRolePermissions permissions, bool recursive)
        {
            if (node != null)
            {
                // The effective permissions are assigned directly without evaluation, and
                // RolePermissions is left untouched.
                node.IRolePermissions = permissions;

                // update all child nodes.
                if (recursive)
                {
                    var children = new Dictionary<NodeId, Node>();
                    CollectChildren(node, children);

                    foreach (Node child in children.Values)
                    {
                        child.IRolePermissions = permissions;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the effective role permissions for the node.
        /// </summary>
        public void SetNodePermissions(NodeId parentId, QualifiedName browseName, IRolePermissions permissions, bool recursive = false)
        {
            lock (m_lock)
            {
                Node node = FindInMemoryNode(parentId, ReferenceTypeIds.HierarchicalReferences, false, browseName);
                SetNodePermissions(node, permissions, recursive);
            }
        }
        /// <summary>
        /// Sets the access restriction for a node.
        /// </summary>
        public void SetNodeAccessRestriction(NodeId nodeId, AccessRestrictionType? accessRestriction, bool recursive)
        {
            lock (m_lock)
            {
                Node node = FindInMemoryNode(nodeId);
                SetNodeAccessRestriction(node, accessRestriction, recursive);
            }
        }
        /// <summary>
        /// Sets the access restriction for a node.
        /// </summary>
        /// <remarks> This method handles all object types used to set the access restriction of a node to avoid code repetition.</remarks>
        /// <param name="node">The node whose permissions are to be set. Permissions are not set if this is null.</param>
        /// <param name="accessRestriction">The access restriction to set. </param>
        /// <param name="recursive">The recursion flag. </param>
        private void SetNodeAccessRestriction(Node node, AccessRestrictionType? accessRestriction, bool recursive)
        {
            if (node != null)
            {
                if (accessRestriction.HasValue)
                {
                    // The enum value is stored as its ushort flag bits.
                    node.AccessRestrictions = (ushort)accessRestriction.Value;
                }
                else
                {
                    // A null restriction clears the attribute instead of setting it to zero.
                    node.UnsetAccessRestriction();
                }

                // update all child nodes.
                if (recursive)
                {
                    var children = new Dictionary<NodeId, Node>();
                    CollectChildren(node, children);

                    foreach (Node child in children.Values)
                    {
                        if (accessRestriction.HasValue)
                        {
                            child.AccessRestrictions = (ushort)accessRestriction.Value;
                        }
                        else
                        {
                            child.UnsetAccessRestriction();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the access restriction for a node.
        /// </summary>
        public void SetNodeAccessRestriction(NodeId parentId, QualifiedName browseName, AccessRestrictionType? accessRestriction, bool recursive = false)
        {
            lock (m_lock)
            {
                Node node = FindInMemoryNode(parentId, ReferenceTypeIds.HierarchicalReferences, false, browseName);
                SetNodeAccessRestriction(node, accessRestriction, recursive);
            }
        }

        /// <summary>
        /// Returns the permissions assigned to a node.
        /// </summary>
        public INodeAccessInfo GetNodePermission(NodeId nodeId)
        {
            lock (m_lock)
            {
                Node node = FindInMemoryNode(nodeId);

                if (node != null)
                {
                    return node.Permissions;
                }
            }

            return null;
        }

        /// <summary>
        /// Collects all children of a node.
        /// </summary>
        private void CollectChildren(Node parent, Dictionary<NodeId, Node> children)
        {
            // process references.
            foreach (ReferenceNode reference in parent.FindReferences(ReferenceTypeIds.HierarchicalReferences, false, true, Server.TypeManager))
            {
                // reference to another server.
                if (reference.TargetId.IsAbsolute)
                {
                    continue;
                }

                NodeId nodeId = (NodeId)reference.TargetId;

                // The dictionary doubles as a visited set. It stops infinite recursion when
                // hierarchical references form a cycle, and it ensures each descendant is updated
                // only once even when it is reachable by several paths.
                if (!children.ContainsKey(nodeId))
                {
                    Node child = FindInMemoryNode(nodeId);
                    if (child == null)
                    {
                        continue;
                    }
                    children.Add(nodeId, child);
                    CollectChildren(child, children);
                }
            }
        }
        #endregion

        #region IObjectMappingManager Members
        /// <summary>
        /// Returns the user data asssocated with the node specified by the node id.
        /// </summary>
        /// <param name="nodeId">The node id.</param>
        /// <returns>The user data asssocated with the node.</returns>
        public object GetNodeUserData(NodeId nodeId)
        {
            // This does not lock m_lock itself. FindInMemoryNode takes it only for the lookup.
            Node node = FindInMemoryNode(nodeId);

            if (node != null)
            {
                return node.UserData;
            }

            return null;
        }

        /// <summary>
        /// Associates user data with a node in the address space.
        /// </summary>
        /// <param name="nodeId">The node id.</param>
        /// <param name="userData">The user data.</param>
        public void SetNodeUserData(NodeId nodeId, object userData)
        {
            Node node = FindInMemoryNode(nodeId);

            if (node != null)
            {
                node.UserData = userData;
            }
        }

        /// <summary>
        /// Associates user data with a by sourceId and browsePath.
        /// </summary>
        /// <param name="parentId">The source id.</param>
        /// <param name="browseName">The browse name.</param>
        /// <param name="userData">The user data.</param>
        public void SetChildUserData(NodeId parentId, QualifiedName browseName, object userData)
        {
            // Unlike SetVariableConfiguration, this only follows HasChild and its subtypes, so
            // Organizes links are not searched.
            Node node = FindInMemoryNode(parentId, ReferenceTypeIds.HasChild, false, browseName);

            if (node != null)
            {
                node.UserData = userData;
            }
        }

        /// <summary>
        /// Sets the variable configuration.
        /// </summary>
        /// <param name="parentId"></param>
        /// <param name="browseName">The browse name.</param>
        /// <param name="handleType">The type of access to the value to use.</param>
        /// <param name="handleData">The data required to actually get the value.</param>
        public VariableNode SetVariableConfiguration(NodeId parentId, QualifiedName browseName, uint handleType, object handleData)
        {
            VariableNode variable = FindInMemoryNode(parentId, ReferenceTypeIds.HierarchicalReferences, false, browseName) as VariableNode;

            if (variable != null)
            {
                SetNodeAttributeConfiguration(variable.NodeId, Attributes.Value, handleType, handleData);
            }

            return variable;
        }

        /// <summary>
        /// Sets the variable configuration.
        /// </summary>
        /// <param name="variableId"></param>
        /// <param name="handleType">The type of access to the value to use.</param>
        /// <param name="handleData">The data required to actually get the value.</param>
        public void SetVariableConfiguration(NodeId variableId, uint handleType, object handleData)
        {
            SetNodeAttributeConfiguration(variableId, Attributes.Value, handleType, handleData);
        }

        /// <summary>
        /// Sets the default value for a variable.
        /// </summary>
        /// <param name="parentId"></param>
        /// <param name="browseName">The browse name.</param>
        /// <param name="value"></param>
        public bool SetVariableDefaultValue(NodeId parentId, QualifiedName browseName, Variant value)
        {
            VariableNode variable = FindInMemoryNode(parentId, ReferenceTypeIds.HierarchicalReferences, false, browseName) as VariableNode;

            if (variable == null)
            {
                return false;
            }

            // The value is written under InMemoryNodeLock, not m_lock. The lookup above took and
            // released m_lock on its own.
            lock (InMemoryNodeLock)
            {
                variable.Value = value;
            }

            return true;
        }
        /// <summary>
        /// Sets the default value for a variable.
        /// </summary>
        /// <param name="variableId"></param>
        /// <param name="value"></param>
        public bool SetVariableDefaultValue(NodeId variableId, Variant value)
        {
            VariableNode variable = FindInMemoryNode(variableId) as VariableNode;

            if (variable == null)
            {
                return false;
            }

            lock (InMemoryNodeLock)
            {
                variable.Value = value;
            }

            return true;
        }

        /// <summary>
        /// Sets the configured to what is used to get the attribute value.
        /// </summary>
        /// <param name="nodeId">The node id.</param>
        /// <param name="attributeId">The attribute id.</param>
        /// <param name="handleType">The type of access to the value to use.</param>
        /// <param name="handleData">The data required to actually get the value.</param>
        public void SetNodeAttributeConfiguration(NodeId nodeId, uint attributeId, uint handleType, object handleData)
        {
            lock (m_lock)
            {
                NodeAttributeId id = new NodeAttributeId(nodeId, attributeId);

                NodeAttributeConfiguration configuration = null;

                // The configuration is stored even when the node does not exist yet. Node is
                // attached now if the node is present. The entry is keyed by node and attribute,
                // so a repeat call overwrites the handle of the earlier one.
                if (!m_configuredNodes.TryGetValue(id, out configuration))
                {
                    m_configuredNodes[id] = configuration = new NodeAttributeConfiguration();
                }

                configuration.HandleType = handleType;
                configuration.HandleData = handleData;

                // check whether the node has been created yet.
                Node node = null;

                // The node is left unset when it is created later. It is linked to its
                // configuration only through this entry.
                if (m_nodes.TryGetValue(nodeId, out node))
                {
                    configuration.Node = node;
                }
            }
        }

        /// <summary>
        /// Finds the in memory node.
        /// </summary>
        public Node FindInMemoryNode(NodeId sourceId, NodeId referenceTypeId, bool isInverse, StringTable namespaceUris, string browsePath)
        {
            // The browse path is converted to qualified names. Namespace indexes relative to
            // namespaceUris are mapped onto the indexes of the server's namespace table.
            QualifiedName[] browseNames = AbsoluteName.ToQualifiedNames(browsePath, namespaceUris, Server.NamespaceUris);
            return FindInMemoryNode(sourceId, referenceTypeId, isInverse, browseNames);
        }

        /// <summary>
        /// Finds the in memory node.
        /// </summary>
        public Node FindInMemoryNode(NodeId sourceId, NodeId referenceTypeId, bool isInverse, params AbsoluteName[] browseNames)
        {
            QualifiedName[] qualifiedNames = AbsoluteName.ToQualifiedNames(browseNames, Server.NamespaceUris);

            return FindInMemoryNode(sourceId, referenceTypeId, isInverse, qualifiedNames);
        }

        /// <summary>
        /// Finds the in memory node.
        /// </summary>
        public Node FindInMemoryNode(NodeId sourceId, NodeId referenceTypeId, bool isInverse, params QualifiedName[] browseNames)
        {
            Node target = null;

            lock (m_lock)
            {
                // Each browse name is one step down the path. The target found in one step becomes
                // the source of the next step. An empty array returns null without any lookup.
                for (int ii = 0; ii < browseNames.Length; ii++)
                {
                    Node source;

                    // If any intermediate node is missing from memory, the path is broken and null
                    // is returned.
                    if (!m_nodes.TryGetValue(sourceId, out source))
                    {
                        return null;
                    }

                    target = FindInMemoryNode(source, referenceTypeId, isInverse, browseNames[ii]);

                    if (target == null)
                    {
                        return null;
                    }

                    sourceId = target.NodeId;
                }
            }

            return target;
        }

        /// <summary>
        /// Finds the in memory node.
        /// </summary>
        private Node FindInMemoryNode(Node source, NodeId referenceTypeId, bool isInverse, QualifiedName targetName)
        {
            lock (m_lock)
            {
                // A null reference type means that any hierarchical reference is searched.
                if (referenceTypeId == null)
                {
                    referenceTypeId = ReferenceTypeIds.HierarchicalReferences;
                }

                foreach (ReferenceNode reference in source.FindReferences(referenceTypeId, isInverse, true, Server.TypeManager))
                {
                    // the node is on another server.
                    if (reference.TargetId.IsAbsolute)
                    {
                        continue;
                    }

                    Node target = null;

                    if (m_nodes.TryGetValue((NodeId)reference.TargetId, out target))
                    {
                        // The first matching target wins. If two children share a browse name, the
                        // result depends on the order of the references.
                        if (target.BrowseName == targetName)
                        {
                            return target;
                        }
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Finds a node in the InMemory database.
        /// </summary>
        public Node FindInMemoryNode(NodeId nodeId)
        {
            lock (m_lock)
            {
                Node node = null;

                if (m_nodes.TryGetValue(nodeId, out node))
                {
                    return node;
                }
            }

            return null;
        }
        #endregion

        #region IUserAccessManager Members

        private bool EvaluateAccessRestriction(AccessRestrictionType accessRestriction, RequestContext context)
        {
            return context.EvaluateAccessRestriction(accessRestriction);
        }

        internal bool TryGetRolePermissions(Node node, out IRolePermissions rolePermissions)
        {
            // Permissions set on the node itself take precedence. Otherwise the defaults for the
            // node's namespace apply, if the metadata supplied any.
            if (node.IsRolePermissionsSet)
            {
                // use the node specific role permissions
                rolePermissions = node.IRolePermissions;
                return true;
            }

            // try getting the default permissions.
            // this namespace might support default permissions through the namespace metadata,
            return TryGetDefaultRolePermissions(node.NodeId.NamespaceIndex, out rolePermissions);
        }

        internal bool TryGetDefaultRolePermissions(ushort namespaceIndex, out IRolePermissions rolePermissions)
        {
            // Before EvaluateNamespaceMetaData has run, this dictionary is null and no defaults
            // exist.
            if (m_defaultRolePermissions == null)
            {
                rolePermissions = null;
                return false;
            }
            return m_defaultRolePermissions.TryGetValue(namespaceIndex, out rolePermissions);
        }

        private bool TryGetDefaultRolePermissionsValue(ushort namespaceIndex, out RolePermissionTypeCollection rolePermissions)
        {
            // try getting the default permissions.
            // this namespace might support default permissions through the namespace metadata,
            if (m_defaultRolePermissions != null && TryGetDefaultRolePermissions(namespaceIndex, out IRolePermissions iRolePermissions))
            {
                // Only a RolePermissions instance carries the attribute-form collection. Other
                // IRolePermissions implementations report false.
                if (iRolePermissions is RolePermissions result)
                {
                    rolePermissions = result.AttributeValue;
                    return true;
                }
            }

            rolePermissions = null;

            return false;
        }

        public bool TryGetNamespaceMetadata(ushort namespaceIndex, out NamespaceMetadataModel namespaceMetadata)
        {
            if (m_namespaceMetaData == null)
            {
                namespaceMetadata = null;
                return false;
            }

            return m_namespaceMetaData.TryGetValue(namespaceIndex, out namespaceMetadata);
        }

        /// <summary>
        /// Converts the effective role permissions for a RolePermissionsCollection attribute.
        /// </summary>
        /// <param name="rolePermissionAttributeValue"></param>
        /// <returns></returns>
        public IRolePermissions ConvertRolePermissions(RolePermissionTypeCollection rolePermissionAttributeValue)
        {
            return RolePermissions.Evaluate(rolePermissionAttributeValue, Server.EffectiveRoleConfigurations);
        }

        /// <summary>
        /// DefaultImplementation: Evaluates the NamespaceMetaDataModels and sets the default permissions based on them
        /// </summary>
        public virtual void EvaluateNamespaceMetaData()
        {
            List<NodeId> GetCurrentNamespaceMetaDataTypeIds()
            {
                List<NodeId> result = new List<NodeId>();

                var client = Server.InternalClient;

                var browseContext = Server.DefaultRequestContext;
                ViewHandle currentView = null;

                var browseDescription = new BrowseDescription
                {
                    BrowseDirection = BrowseDirection.Forward,
                    IncludeSubtypes = true,
                    NodeId = ObjectIds.Server_Namespaces,
                    ReferenceTypeId = ReferenceTypeIds.HierarchicalReferences,
                    ResultMask = (uint)BrowseResultMask.All
                };

                ReferenceDescriptionCollection namespacesReferences =
                    client.Browse(browseContext, currentView, browseDescription);

                foreach (var reference in namespacesReferences)
                {
                    // Only children typed exactly NamespaceMetadataType are picked, and only those
                    // in namespaces this manager owns. Subtypes of the metadata type are not
                    // matched.
                    if ((NodeId)reference.TypeDefinition == ObjectTypeIds.NamespaceMetadataType
                        && m_namespaceIndexes.Contains(reference.NodeId.NamespaceIndex))
                    {
                        result.Add((NodeId)reference.NodeId);
                    }
                }
                return result;
            }

            // The trace entry and the exit in finally are paired, so the exit is also logged on an
            // early return or an exception.
            if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceServerModuleInfo>.InterfaceCall("=> BaseNodeManager.EvaluateNamespaceMetaData");
            }

            try
            {
                // Note: this method can be overwritten to evaluate the namespace meta data at startup only by checking if it is already done
                // once the namespace meta data changes its implementation would need updating again.
                if (m_defaultAccessRestrictions != null)
                {
                    return;
                }

                // collect values
                m_defaultAccessRestrictions = new Dictionary<ushort, AccessRestrictionType>();
                m_defaultRolePermissions = new Dictionary<ushort, IRolePermissions>();

                // There is only one NamespaceMetadataType allowed per NamespaceIndex.
                List<NodeId> namespaceMetaDataTypes = GetCurrentNamespaceMetaDataTypeIds();

                // interpret the referenced NamespaceMetaData nodes
                foreach (var typeId in namespaceMetaDataTypes)
                {
                    EvaluateNamespaceMetaDataOfModel(typeId);
                }

                return;
            }
            finally
            {
                if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceServerModuleInfo>.InterfaceCall("<= BaseNodeManager.EvaluateNamespaceMetaData");
                }
            }
        }
        #endregion
    }
}
