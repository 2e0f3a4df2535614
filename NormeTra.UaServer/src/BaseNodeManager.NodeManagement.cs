#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;

using NormeTra.UaBase;
using NormeTra.UaServer;

#endregion Using Directives

namespace NormeTra.UaServer
{
    /// <summary>
    /// A base class for a node manager that stores its address space in memory.
    /// </summary>
    public partial class BaseNodeManager : 
        IDisposable,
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
        #region AddNode Services

        /// <summary>
        /// Creates a new node.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="settings">The AddNode service request settings.</param>
        /// <param name="assignedNodeId">The id assigned to the new node.</param>
        /// <returns>A StatusCode.</returns>
        public StatusCode AddNode(
            RequestContext context,
            AddNodeSettings settings,
            out NodeId assignedNodeId)
        {
            assignedNodeId = null;

            if (context == null) { throw new ArgumentNullException(nameof(context)); }
            if (settings == null) { throw new ArgumentNullException(nameof(settings)); }

            NodeAttributes attributes = settings.Attributes;

            // determine the node class from the attributes.
            NodeClass nodeClass = NodeClassFromAttributes(attributes);

            // validate that the attributes provided are consistent with the reference type
            // and parent id.
            if ((nodeClass & (NodeClass.ObjectType | NodeClass.VariableType | NodeClass.DataType | NodeClass.ReferenceType)) != 0)
            {
                // types must have a parent.
                if (NodeId.IsNull(settings.ParentNodeId))
                {
                    return StatusCodes.BadParentNodeIdInvalid;
                }

                // types must be added with a HasSubtype reference.
                if (settings.ReferenceTypeId != ReferenceTypeIds.HasSubtype)
                {
                    return StatusCodes.BadReferenceTypeIdInvalid;
                }
            }
            else
            {
                // only types can use HasSubType
                if (settings.ReferenceTypeId == ReferenceTypeIds.HasSubtype)
                {
                    return StatusCodes.BadReferenceNotAllowed;
                }
            }

            BrowseHandle handle = null;

            // find the parent.
            if (!NodeId.IsNull(settings.ParentNodeId))
            {
                if (StatusCode.IsBad(
                    m_server.RootNodeManager.GetBrowseHandle(context, (ViewHandle)null, settings.ParentNodeId, out handle)))
                {
                    return StatusCodes.BadParentNodeIdInvalid;
                }

                // A parent needs a reference type to link the new node to it, so a parent without
                // one is rejected.
                if (NodeId.IsNull(settings.ReferenceTypeId))
                {
                    return StatusCodes.BadReferenceTypeIdInvalid;
                }
            }

            // validate that the reference type exists.
            if (!NodeId.IsNull(settings.ReferenceTypeId))
            {
                NodeMetadata metadata = Server.InternalClient.GetNodeMetadata(context, settings.ReferenceTypeId, NodeMetadataMask.NodeClass, NodeClass.ReferenceType);

                if (metadata == null || metadata.NodeClass != NodeClass.ReferenceType)
                {
                    return StatusCodes.BadReferenceTypeIdInvalid;
                }

                // Likewise, a reference type without a parent has nothing to link from, so it is
                // rejected.
                if (NodeId.IsNull(settings.ParentNodeId))
                {
                    // must specify a parent reference type is specified.
                    return StatusCodes.BadParentNodeIdInvalid;
                }
            }

            // validate that the type definition exists.
            if (!NodeId.IsNull(settings.TypeDefinitionId))
            {
                NodeMetadata metadata = Server.InternalClient.GetNodeMetadata(context, settings.TypeDefinitionId, NodeMetadataMask.NodeClass, NodeClass.ObjectType | NodeClass.VariableType);
                
                if (metadata == null || (metadata.NodeClass & (NodeClass.ObjectType | NodeClass.VariableType)) == 0)
                {
                    return StatusCodes.BadTypeDefinitionInvalid;
                }

                if (metadata.NodeClass == NodeClass.ObjectType && (nodeClass != NodeClass.Object))
                {
                    return StatusCodes.BadTypeDefinitionInvalid;
                }

                if (metadata.NodeClass == NodeClass.VariableType && (nodeClass != NodeClass.Variable))
                {
                    return StatusCodes.BadTypeDefinitionInvalid;
                }
            }

            NodeId requestedId = settings.RequestedNodeId;

            // check for null id.
            if (!NodeId.IsNull(requestedId))
            {
                // check for duplicate.
                lock (m_lock)
                {
                    if (m_nodes.ContainsKey(requestedId))
                    {
                        return StatusCodes.BadNodeIdExists;
                    }

                    // check namespace.
                    if (!NamespaceIndexes.Contains(requestedId.NamespaceIndex))
                    {
                        return StatusCodes.BadNodeIdInvalid;
                    }
                }

                // create a new unique id in the same namespace if null.
                if (requestedId.IdType == IdType.Numeric && (uint)requestedId.Identifier == 0)
                {
                    requestedId = CreateNodeId(
                        settings.ParentNodeId,
                        settings.BrowseName,
                        nodeClass,
                        requestedId.NamespaceIndex);
                }
            }

            // validate that the new node does not fall outside an allowed access restrictions.
            if (TryGetDefaultAccessRestrictions(requestedId != null ? requestedId.NamespaceIndex : DefaultNamespaceIndex, out AccessRestrictionType accessRestrictions))
            {
                if (!context.EvaluateAccessRestriction(accessRestrictions))
                {
                    return StatusCodes.BadSecurityModeInsufficient;
                }
            }

            // validate that the new node allowed by the user.
            if (!HasAccessToAddNode(context, handle, settings.ReferenceTypeId, settings.TypeDefinitionId))
            {
                return StatusCodes.BadUserAccessDenied;
            }

            IList<Node> nodes = null;

            // NodeClassFromAttributes returns Unspecified for an unknown attributes type. No case
            // matches that, so nodes stays null.
            switch (nodeClass)
            {
                case NodeClass.Object:
                {
                    nodes = CreateObjectNode(
                        context,
                        handle,
                        settings.ReferenceTypeId,
                        settings.TypeDefinitionId,
                        requestedId,
                        settings.BrowseName,
                        (ObjectAttributes)attributes,
                        settings.OptionalBrowsePaths,
                        settings.SubtypeOverrides);
                    
                    break;
                }

                case NodeClass.Variable:
                {
                    nodes = CreateVariableNode(
                        context,
                        handle,
                        settings.ReferenceTypeId,
                        settings.TypeDefinitionId,
                        requestedId,
                        settings.BrowseName,
                        (VariableAttributes)attributes,
                        settings.OptionalBrowsePaths,
                        settings.SubtypeOverrides);
                    break;
                }

                case NodeClass.Method:
                {
                    nodes = CreateMethodNode(
                        context,
                        handle,
                        settings.ReferenceTypeId,
                        requestedId,
                        settings.BrowseName,
                        (MethodAttributes)attributes);
                    break;
                }

                case NodeClass.View:
                {
                    nodes = CreateViewNode(
                        context,
                        handle,
                        settings.ReferenceTypeId,
                        requestedId,
                        settings.BrowseName,
                        (ViewAttributes)attributes);
                    break;
                }

                case NodeClass.ObjectType:
                {
                    nodes = CreateObjectTypeNode(
                        context,
                        handle,
                        requestedId,
                        settings.BrowseName,
                        (ObjectTypeAttributes)attributes);
                    break;
                }

                case NodeClass.VariableType:
                {
                    nodes = CreateVariableTypeNode(
                        context,
                        handle,
                        requestedId,
                        settings.BrowseName,
                        (VariableTypeAttributes)attributes);
                    break;
                }

                case NodeClass.DataType:
                {
                    nodes = CreateDataTypeNode(
                        context,
                        handle,
                        requestedId,
                        settings.BrowseName,
                        (DataTypeAttributes)attributes);
                    break;
                }

                case NodeClass.ReferenceType:
                {
                    nodes = CreateReferenceTypeNode(
                        context,
                        handle,
                        requestedId,
                        settings.BrowseName,
                        (ReferenceTypeAttributes)attributes);
                    break;
                }
            }

            // check for notification before adding the node to the address space.
            BeforeNodesAdded(context, nodes);

            // add new nodes to storage.
            lock (m_lock)
            {
                foreach (Node node in nodes)
                {
                    m_nodes[node.NodeId] = node;
                }
            }

            // Inverse references on the target nodes are added only after every new node is
            // stored, so targets inside this same batch can already be found.
            AddReverseReferences(context, nodes);

            // notify that the nodes have been added to the address space.
            AfterNodesAdded(context, nodes);

            // return the node id of the new node.
            assignedNodeId = nodes[0].NodeId;

            // check if persistence is requested.
            if (settings.Persistent)
            {
                foreach (Node node in nodes)
                {
                    PersistAddedNode(context, node);
                }
            }

            return StatusCodes.Good;
        }

        /// <summary>
        /// Maps the runtime attributes type to its node class. Returns Unspecified when attributes
        /// is null or matches none of the listed types.
        /// </summary>
        private static NodeClass NodeClassFromAttributes(NodeAttributes attributes)
        {
            NodeClass nodeClass = NodeClass.Unspecified;

            // This is an if/else chain, so only the first matching type wins. A type deriving from
            // two listed classes would take the earlier branch.
            if (typeof(ObjectAttributes).IsInstanceOfType(attributes))
            {
                nodeClass = NodeClass.Object;
            }
            else if (typeof(VariableAttributes).IsInstanceOfType(attributes))
            {
                nodeClass = NodeClass.Variable;
            }
            else if (typeof(MethodAttributes).IsInstanceOfType(attributes))
            {
                nodeClass = NodeClass.Method;
            }
            else if (typeof(ViewAttributes).IsInstanceOfType(attributes))
            {
                nodeClass = NodeClass.View;
            }
            else if (typeof(ObjectTypeAttributes).IsInstanceOfType(attributes))
            {
                nodeClass = NodeClass.ObjectType;
            }
            else if (typeof(VariableTypeAttributes).IsInstanceOfType(attributes))
            {
                nodeClass = NodeClass.VariableType;
            }
            else if (typeof(ReferenceTypeAttributes).IsInstanceOfType(attributes))
            {
                nodeClass = NodeClass.ReferenceType;
            }
            else if (typeof(DataTypeAttributes).IsInstanceOfType(attributes))
            {
                nodeClass = NodeClass.DataType;
            }

            return nodeClass;
        }

        /// <summary>
        /// Determines whether the specified context has write privileges to a browse handle.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="parent">The parent.</param>
        /// <param name="referenceTypeId">The reference type id.</param>
        /// <param name="typeDefinitionId">The type definition id.</param>
        /// <returns>
        /// 	<c>true</c> if the specified context has write privileges to a browse handle; otherwise, <c>false</c>.
        /// </returns>
        protected virtual bool HasAccessToAddNode(
            RequestContext context,
            BrowseHandle parent,
            NodeId referenceTypeId,
            NodeId typeDefinitionId)
        {
            // The server's own context bypasses every permission check.
            if (context.IsDefaultServerContext)
            {
                return true;
            }

            IRolePermissions permissions;

            // Uses the parent's namespace default permissions. A node added with no parent passes
            // a null handle here, so this requires that parent is set.
            if (!TryGetDefaultRolePermissions(parent.NodeId.NamespaceIndex, out permissions))
            {
                return false;
            }

            return permissions.HasAccess(context.RoleIds, PermissionTypeDataType.AddNode);
        }

        /// <summary>
        /// Called after the node has been added to the in memory storage.
        /// </summary>
        /// <remarks>
        /// This methods is intended to be overridden by derived classes via subclassing.
        /// </remarks>
        /// <param name="context">The context.</param>
        /// <param name="node">The node.</param>
        protected virtual void PersistAddedNode(RequestContext context, Node node)
        {
        }

        #endregion

        #region DeleteNode Services

        /// <summary>
        /// Deletes the specified node.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="nodeId">The node id.</param>
        /// <param name="deleteTargetReferences">if set to <c>true</c> inverse references in node's targets will be removed.</param>
        /// <returns>A StatusCode.</returns>
        public StatusCode DeleteNode(
            RequestContext context,
            NodeId nodeId,
            bool deleteTargetReferences)
        {
            if (NodeId.IsNull(nodeId))
            {
                return StatusCodes.BadNodeIdInvalid;
            }

            // check that the user may delete the node.
            if (!HasAccessToDeleteNode(context, nodeId))
            {
                return StatusCodes.BadUserAccessDenied;
            }

            var nodes = new List<Node>();

            // get the nodes to remove.
            Node node = null;
            // The lookup and the recursive collection run under one lock, so the set of nodes to
            // delete is consistent at that moment.
            lock (m_lock)
            {
                // An unknown id leaves nodes empty. The method then still calls the hooks and
                // returns Good, so deleting a missing node counts as success.
                if (m_nodes.TryGetValue(nodeId, out node))
                {
                    if (CannotPassNodeAccessChecks(context, node, false, out StatusCode statusCode))
                    {
                        return statusCode;
                    }

                    // get the list of nodes to delete.
                    CollectNodesToDelete(node, nodes);
                }
            }

            // check for notification before removing the node from the address space.
            BeforeNodesDeleted(context, nodes);

            // remove nodes from the storage.
            // get a list of all the monitored items
            var dataMonitoredItems = new List<DataMonitoredItem>();

            foreach (Node nodeToDelete in nodes)
            {
                List<ReferenceNode> removeList = null;

                lock (m_lock)
                {
                    // remove all the attribute storage.
                    m_nodes.Remove(nodeToDelete.NodeId);

                    // Covers attribute ids from NodeId up to, but not including, AccessLevelEx.
                    // Configured entries are removed for every id, even ones not valid for the
                    // node class.
                    for (uint attributeId = Attributes.NodeId; attributeId < Attributes.AccessLevelEx; attributeId++)
                    {
                        NodeAttributeId target = new NodeAttributeId(nodeToDelete.NodeId, attributeId);

                        m_configuredNodes.Remove(target);

                        if (!Attributes.IsValid(nodeToDelete.NodeClass, attributeId))
                        {
                            continue;
                        }

                        // delete any active monitored items.
                        List<DataMonitoredItem> monitoredItems = new List<DataMonitoredItem>();

                        // An attribute is looked up in the data items first. Only if none are
                        // found there is it looked up in the sampled items, and only sampled items
                        // have their sampling stopped.
                        if (m_dataMonitoredItems.TryGetValue(target, out monitoredItems))
                        {
                            dataMonitoredItems.AddRange(monitoredItems);
                        }
                        else if (m_sampledDataMonitoredItems.TryGetValue(target, out monitoredItems))
                        {
                            dataMonitoredItems.AddRange(monitoredItems);

                            foreach (DataMonitoredItem monitoredItem in monitoredItems)
                            {
                                m_samplingManager.StopMonitoring(monitoredItem.ItemHandle);
                            }
                        }
                    }
                }

                if (deleteTargetReferences)
                {
                    // get a list of all the targets to adjust.
                    foreach (ReferenceNode reference in nodeToDelete.FindAllReferences())
                    {
                        // delete the inverse reference if the target is listed.
                        if (!NodeId.IsNull(reference.TargetId))
                        {
                            // Absolute targets belong to another server, so there is no local
                            // inverse reference to remove.
                            if (reference.TargetId.IsAbsolute)
                            {
                                continue;
                            }

                            Node referencedNode = null;

                            lock (m_lock)
                            {
                                // try to locate the target.
                                if (!m_nodes.TryGetValue((NodeId)reference.TargetId, out referencedNode))
                                {
                                    // A target not held in this manager may live in another node
                                    // manager. It is recorded here so the cross reference table
                                    // can be cleaned up after the lock is released.
                                    if (removeList == null) { removeList = new List<ReferenceNode>(); }
                                    removeList.Add(reference);
                                    continue;
                                }

                                // delete the target reference.
                                referencedNode.RemoveReference(
                                    reference.ReferenceTypeId,
                                    !reference.IsInverse,
                                    nodeToDelete.NodeId);
                            }

                            // update cross references.
                            if (referencedNode != null)
                            {
                                AfterDeleteReference(
                                    context,
                                    referencedNode,
                                    reference.ReferenceTypeId,
                                    !reference.IsInverse,
                                    nodeToDelete.NodeId);
                            }
                        }
                    }
                }

                // update all cross references.
                if (removeList != null)
                {
                    foreach (ReferenceNode reference in removeList)
                    {
                        m_crossReferences.RemoveIncomingReferences(nodeToDelete.NodeId, (NodeId)reference.TargetId);
                    }
                }
            }

            // prepare the data object.
            DataValue data = new DataValue()
            {
                StatusCode = StatusCodes.BadNodeIdUnknown,
                ServerTimestamp = DateTime.UtcNow
            };

            // send notifications for all monitored items.
            foreach (DataMonitoredItem dataMonitoredItem in dataMonitoredItems)
            {
                dataMonitoredItem.Callback(context, dataMonitoredItem.ItemHandle, data, false);
            }

            // notify that the nodes have been deleted from the address space.
            AfterNodesDeleted(context, nodes);

            // delete the nodes from persitent storage.
            foreach (Node deletedNode in nodes)
            {
                PersistDeletedNode(context, deletedNode);
            }

            return StatusCodes.Good;
        }

        /// <summary>
        /// Gets the nodes that need to be deleted.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="nodesToDelete">The nodes to delete.</param>
        protected void CollectNodesToDelete(Node node, List<Node> nodesToDelete)
        {
            // The lock is re-entrant for the same thread, so taking it again in the recursive
            // calls, or when the caller already holds it, is allowed.
            lock (m_lock)
            {
                // nothing more to do if the node has already been collected.
                foreach (Node nodeToDelete in nodesToDelete)
                {
                    if (nodeToDelete.NodeId == node.NodeId)
                    {
                        return;
                    }
                }

                nodesToDelete.Add(node);

                // recursively collect instances owned by the current node.
                foreach (ReferenceNode reference in node.FindAllReferences())
                {
                    // ignore references without a target.
                    if (!NodeId.IsNull(reference.TargetId))
                    {
                        // ignore any absolute references.
                        if (reference.TargetId.IsAbsolute)
                        {
                            continue;
                        }

                        // fetch the target node from storage.
                        Node target = null;

                        if (m_nodes.TryGetValue((NodeId)reference.TargetId, out target))
                        {
                            if (target is InstanceNode instance)
                            {
                                // Only owned children are followed. Instances merely referenced,
                                // whose parent is some other node, survive the delete.
                                if (instance.ParentNodeId != node.NodeId)
                                {
                                    continue;
                                }

                                CollectNodesToDelete(instance, nodesToDelete);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Determines whether the specified context has delete privileges to a node.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="nodeToDelete">The node to delete.</param>
        /// <returns>
        /// <c>true</c> if the specified context has delete privileges for the node; otherwise, <c>false</c>.
        /// </returns>
        protected virtual bool HasAccessToDeleteNode(RequestContext context, NodeId nodeToDelete)
        {
            if (context.IsDefaultServerContext)
            {
                return true;
            }

            // determine if the node is in memory.
            Node node = FindInMemoryNode(nodeToDelete);

            return node != null && HasAccess(context, node, PermissionTypeDataType.DeleteNode);
        }

        /// <summary>
        /// Called after the node has been deleted from the in memory storage.
        /// </summary>
        /// <remarks>
        /// This methods is intended to be overridden by derived classes via subclassing.
        /// </remarks>
        /// <param name="context">The context.</param>
        /// <param name="node">The node.</param>
        protected virtual void PersistDeletedNode(RequestContext context, Node node)
        {
        }

        #endregion

        #region Notifier Methods

        /// <summary>
        /// Called before the nodes are added to the address space.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="nodes">The nodes.</param>
        /// <remarks>
        /// This methods is intended to be overridden by derived classes via subclassing.
        /// </remarks>
        protected virtual void BeforeNodesAdded(RequestContext context, IList<Node> nodes)
        {
        }

        /// <summary>
        /// Called after the node has been added to the address space.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="nodes">The nodes.</param>
        /// <remarks>
        /// This methods is intended to be overridden by derived classes via subclassing.
        /// </remarks>
        protected virtual void AfterNodesAdded(RequestContext context, IList<Node> nodes)
        {
        }

        /// <summary>
        /// Called before the nodes are removed from the address space.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="nodes">The nodes.</param>
        /// <remarks>
        /// This methods is intended to be overridden by derived classes via subclassing.
        /// </remarks>
        protected virtual void BeforeNodesDeleted(RequestContext context, IList<Node> nodes)
        {
        }

        /// <summary>
        /// Called after the node has been deleted.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="nodes">The nodes.</param>
        /// <remarks>
        /// This methods is intended to be overridden by derived classes via subclassing.
        /// </remarks>
        protected virtual void AfterNodesDeleted(RequestContext context, IList<Node> nodes)
        {
        }

        /// <summary>
        /// Called after a reference is added to a node.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="node">The node.</param>
        /// <param name="referenceTypeId">The reference type id.</param>
        /// <param name="isInverse">if set to <c>true</c> if the reference is an inverse reference.</param>
        /// <param name="targetId">The target id.</param>
        /// <remarks>
        /// This methods is intended to be overridden by derived classes via subclassing.
        /// </remarks>
        protected virtual void AfterAddReference(
            RequestContext context,
            Node node,
            NodeId referenceTypeId,
            bool isInverse,
            ExpandedNodeId targetId)
        {
        }

        /// <summary>
        /// Called after a reference is deleted from a node.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="node">The node.</param>
        /// <param name="referenceTypeId">The reference type id.</param>
        /// <param name="isInverse">if set to <c>true</c> if the reference is an inverse reference.</param>
        /// <param name="targetId">The target id.</param>
        /// <remarks>
        /// This methods is intended to be overridden by derived classes via subclassing.
        /// </remarks>
        protected virtual void AfterDeleteReference(
            RequestContext context,
            Node node,
            NodeId referenceTypeId,
            bool isInverse,
            ExpandedNodeId targetId)
        {
        }

        #endregion

        #region AddReferences Services

        /// <summary>
        /// Adds a reference.
        /// </summary>
        public StatusCode AddReference(
            RequestContext context,
            NodeId sourceNodeId,
            NodeId referenceTypeId,
            bool isInverse,
            ExpandedNodeId targetNodeId,
            bool addBiDirectional)
        {
            // Permission is checked before the source node is locked. HasAccessToAddReference does
            // its own lookup through FindInMemoryNode.
            if (!HasAccessToAddReference(context, sourceNodeId, referenceTypeId, isInverse))
            {
                if (TraceBase<TraceServerModuleInfo>.IncludeInfo)
                {
                    TraceBase<TraceServerModuleInfo>.Info("AddReference failed StatusCode BadUserAccessDenied, SourceNode {0}, TargetNode {1}, ReferenceType {2}", sourceNodeId, targetNodeId, referenceTypeId);
                }

                return StatusCodes.BadUserAccessDenied;
            }

            Node sourceNode = null;

            try
            {
                lock (m_lock)
                {
                    if (!m_nodes.TryGetValue(sourceNodeId, out sourceNode))
                    {
                        if (TraceBase<TraceServerModuleInfo>.IncludeInfo)
                        {
                            TraceBase<TraceServerModuleInfo>.Info("AddReference failed StatusCode BadNodeIdInvalid, SourceNode {0}, TargetNode {1}, ReferenceType {2}", sourceNodeId, targetNodeId, referenceTypeId);
                        }

                        return StatusCodes.BadNodeIdInvalid;
                    }

                    if (CannotPassNodeAccessChecks(context, sourceNode, false, out StatusCode statusCode))
                    {
                        if (TraceBase<TraceServerModuleInfo>.IncludeInfo)
                        {
                            TraceBase<TraceServerModuleInfo>.Info($"AddReference failed with StatusCode {statusCode}, SourceNode {sourceNodeId}, TargetNode {targetNodeId}, ReferenceType {referenceTypeId}");
                        }

                        return statusCode;
                    }

                    // create reference to model rules.
                    if (!isInverse && referenceTypeId == ReferenceTypeIds.HasModellingRule)
                    {
                        // check target node.
                        if (!(sourceNode is InstanceNode targetNode))
                        {
                            return StatusCodes.BadReferenceTypeIdInvalid;
                        }

                        // ToNodeId resolves the expanded id against the server namespace table.
                        targetNode.ModellingRuleId = targetNodeId.ToNodeId(Server.NamespaceUris);
                        return StatusCodes.Good;
                    }

                    // create reference to type definition.
                    if (!isInverse && referenceTypeId == ReferenceTypeIds.HasTypeDefinition)
                    {
                        // check target node.
                        if (!(sourceNode is InstanceNode targetNode))
                        {
                            if (TraceBase<TraceServerModuleInfo>.IncludeInfo)
                            {
                                TraceBase<TraceServerModuleInfo>.Info("AddReference failed StatusCode BadReferenceTypeIdInvalid, SourceNode {0}, TargetNode {1}, ReferenceType {2}", sourceNodeId, targetNodeId, referenceTypeId);
                            }

                            return StatusCodes.BadReferenceTypeIdInvalid;
                        }

                        targetNode.TypeDefinitionId = targetNodeId.ToNodeId(Server.NamespaceUris);
                        return StatusCodes.Good;
                    }

                    // update notifiers.
                    if (!isInverse && Server.TypeManager.IsTypeOf(referenceTypeId, ReferenceTypeIds.HasNotifier))
                    {
                        // register the source as notifier of the target.
                        AddNotifier((NodeId)targetNodeId, [sourceNodeId]);
                    }

                    // add reference.
                    sourceNode.AddReference(referenceTypeId, isInverse, targetNodeId, false);
                }
            }
            finally
            {
                // Runs on every exit once the source node is found, including denial by
                // CannotPassNodeAccessChecks and the early returns. It does not run when the
                // source lookup fails.
                if (sourceNode != null)
                {
                    AfterAddReference(context, sourceNode, referenceTypeId, isInverse, targetNodeId);
                }
            }


            // add to the target's reference list.

            if (!targetNodeId.IsAbsolute & addBiDirectional)
            {
                var reference = new ReferenceNode
                {
                    ReferenceTypeId = referenceTypeId, 
                    IsInverse = isInverse, 
                    TargetId = targetNodeId
                };

                AddReverseReference(context, sourceNode, reference);
            }

            // Persistence runs even when the reverse reference was not added.
            PersistAddedReference(context, sourceNode, new ReferenceNode() { ReferenceTypeId = referenceTypeId, IsInverse = isInverse, TargetId = targetNodeId });

            return StatusCodes.Good;
        }

        /// <summary>
        /// Determines whether the context has access to add refernces to the specified browse handle.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="sourceId">Node Id of node to which the references should be inserted</param>
        /// <param name="referenceTypeId">The reference type id.</param>
        /// <param name="isInverse">if set to <c>true</c> the reference is an inverse reference.</param>
        protected virtual bool HasAccessToAddReference(
            RequestContext context,
            NodeId sourceId,
            NodeId referenceTypeId,
            bool isInverse)
        {
            if (context.IsDefaultServerContext)
            {
                return true;
            }

            Node node = FindInMemoryNode(sourceId);
            
            if (node == null)
            {
                return false;
            }

            return HasAccess(context, node, PermissionTypeDataType.AddReference);
        }
        
        /// <summary>
        /// Called after the reference is added to the in memory storage.
        /// </summary>
        /// <param name="context">The request context</param>
        /// <param name="node">The node.</param>
        /// <param name="reference">The reference node.</param>
        /// <remarks>
        /// This methods is intended to be overridden by derived classes via subclassing.
        /// </remarks>
        protected virtual void PersistAddedReference(
            RequestContext context,
            Node node,
            ReferenceNode reference)
        {
        }

        #endregion

        #region DeleteReference Service

        /// <summary>
        /// Deletes a reference.
        /// </summary>
        public StatusCode DeleteReference(
            RequestContext context,
            NodeId sourceNodeId,
            NodeId referenceTypeId,
            bool isInverse,
            ExpandedNodeId targetNodeId,
            bool deleteBiDirectional)
        {
            if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceServerInternalModuleInfo>.ProgramFlow($"=> {nameof(BaseNodeManager)}.{nameof(DeleteReference)}()");
            }

            try
            {
                if (NodeId.IsNull(sourceNodeId))
                {
                    return StatusCodes.BadNodeIdInvalid;
                }

                Node sourceNode = null;

                try
                {
                    lock (m_lock)
                    {
                        // Unlike AddReference, the permission check here runs after the lookup and
                        // inside the lock.
                        if (!m_nodes.TryGetValue(sourceNodeId, out sourceNode))
                        {
                            return StatusCodes.BadNodeIdInvalid;
                        }

                        if (!HasAccessToDeleteReference(context, sourceNodeId, referenceTypeId, isInverse))
                        {
                            return StatusCodes.BadUserAccessDenied;
                        }

                        if (CannotPassNodeAccessChecks(context, sourceNode, false, out StatusCode statusCode))
                        {
                            return statusCode;
                        }

                        // delete reference to model rules.
                        if (!isInverse && referenceTypeId == ReferenceTypeIds.HasModellingRule)
                        {
                            // check target node.
                            if (!(sourceNode is InstanceNode targetNode))
                            {
                                return StatusCodes.BadReferenceTypeIdInvalid;
                            }

                            targetNode.ModellingRuleId = null;
                            return StatusCodes.Good;
                        }

                        // set to base type when reference to type definition is deleted.
                        if (!isInverse && referenceTypeId == ReferenceTypeIds.HasTypeDefinition)
                        {
                            // check target node.
                            if (!(sourceNode is InstanceNode targetNode))
                            {
                                return StatusCodes.BadReferenceTypeIdInvalid;
                            }
                            
                            // Deleting a type definition falls back to the base type for Objects
                            // and Variables. Other instance classes keep their current value.
                            switch (targetNode.NodeClass)
                            {
                                
                                case NodeClass.Object:
                                {
                                    targetNode.TypeDefinitionId = ObjectTypeIds.BaseObjectType;
                                    break;
                                }

                                case NodeClass.Variable:
                                {
                                    targetNode.TypeDefinitionId = VariableTypeIds.BaseDataVariableType;
                                    break;
                                }
                            }

                            return StatusCodes.Good;
                        }

                        sourceNode.RemoveReference(referenceTypeId, isInverse, targetNodeId);
                    }
                }
                finally
                {
                    if (sourceNode != null)
                    {
                        AfterDeleteReference(context, sourceNode, referenceTypeId, isInverse, targetNodeId);
                    }
                }

                if (!targetNodeId.IsAbsolute & deleteBiDirectional)
                {
                    // The inverse is removed through the root node manager, because the target may
                    // belong to another manager. The last argument is false so that call does not
                    // recurse back.
                    m_server.RootNodeManager.DeleteReference(
                        context,
                        (NodeId)targetNodeId,
                        referenceTypeId,
                        !isInverse,
                        sourceNodeId,
                        false);
                }

                // Reached only for ordinary references. The HasModellingRule and HasTypeDefinition
                // branches return before this point.
                PersistDeletedReference(context, sourceNode, new ReferenceNode() { ReferenceTypeId = referenceTypeId, IsInverse = isInverse, TargetId = targetNodeId });
                return StatusCodes.Good;
            }
            finally
            {
                if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceServerInternalModuleInfo>.ProgramFlow($"<= {nameof(BaseNodeManager)}.{nameof(DeleteReference)}()");
                }
            }
        }

        /// <summary>
        /// Determines whether the context has delete privileges for refernces from the specified browse handle.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="sourceId">The node from which references should be removed.</param>
        /// <param name="referenceTypeId">The reference type id.</param>
        /// <param name="isInverse">if set to <c>true</c> the reference is an inverse reference.</param>
        protected virtual bool HasAccessToDeleteReference(
            RequestContext context,
            NodeId sourceId,
            NodeId referenceTypeId,
            bool isInverse)
        {
            if (context.IsDefaultServerContext)
            {
                return true;
            }

            Node node = FindInMemoryNode(sourceId);
            
            if (node == null)
            {
                return false;
            }

            return HasAccess(context, node, PermissionTypeDataType.RemoveReference);
        }

        /// <summary>
        /// Called after the node manager deletes a reference from the node.
        /// </summary>
        /// <param name="context">The request context</param>
        /// <param name="node">The node.</param>
        /// <param name="reference">The reference node.</param>
        /// <remarks>
        /// This methods is intended to be overridden by derived classes via subclassing.
        /// </remarks>
        protected virtual void PersistDeletedReference(
            RequestContext context,
            Node node,
            ReferenceNode reference)
        {
        }

        #endregion		

        #region IDefinitionHelper Members

        /// <summary>
        /// Returns the generation settings used by the node manager.
        /// </summary>
        /// <value>The node id generation settings.</value>
        public NodeIdGenerationSettings NodeIdGenerationSettings
        {
            get
            {
                // Created lazily on first access. This getter takes no lock.
                if (m_nodeIdGenerationSettings == null)
                {
                    m_nodeIdGenerationSettings = new NodeIdGenerationSettings();
                }

                return m_nodeIdGenerationSettings;
            }
        }

        /// <summary>
        /// Browses the instance declarations from the node tree and constructs a FullyInstantiatedType.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="typeNode">The type node.</param>
        /// <returns>A FullyInstantiatedType.</returns>
        private FullyInstantiatedType BrowseInstanceDeclarations(
            RequestContext context,
            TypeNode typeNode)
        {
            FullyInstantiatedType result = new FullyInstantiatedType();

            // root node.
            result.Hierarchy.Add(
                "",
                new FullyInstantiatedInstance("", null, false, typeNode));


            // collect the declarations.
            Dictionary<NodeId, string> mapping = new();
            // The declarations are collected first to fill mapping, because
            // CollectInstanceReferences reads mapping to resolve references between the collected
            // instances.
            CollectInstanceDeclarations(context, typeNode.NodeId, "", result, mapping);
            CollectInstanceReferences(context, result, mapping);

            // return the results.
            return result;
        }
        #endregion
    }
}
