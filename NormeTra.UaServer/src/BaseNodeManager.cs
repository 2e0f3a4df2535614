using System;
using System.IO;
using System.Threading;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using NormeTra.UaBase;
using NormeTra.UaSchema;
using NormeTra.UaServer;

namespace NormeTra.UaServer
{
    /// <summary>
    /// A base class for an optimized complete memory-based address space.
    /// </summary>
    /// <remarks>
    /// This node manager implements the functionality for memory-based address spaces which is as optimized as possible.
    /// It stores all nodes in memory and uses fine grained locks to ensure the highest possible parallelism.
    /// </remarks>
    public partial class BaseNodeManager : IDisposable,
        IObjectMappingManager,
        IUserAccessManager,
        IAdvancedNodeManager,
        IEventManagerEx,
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
        INodeManagerEx
    {
        #region Constructors, Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseNodeManager"/> class.
        /// </summary>
        /// <param name="server">The server.</param>
        /// <param name="namespaceUris">The namespace uris.</param>
        public BaseNodeManager(ServerManager server, params string[] namespaceUris)
        {
            if (server == null) throw new ArgumentNullException("server");
            m_server = server;
            m_nodes = new Dictionary<NodeId, Node>();
            m_crossReferences = new CrossReferenceManager(server, this);
            m_samplingManager = new DataSamplingManager(server);
            m_configuredNodes = new Dictionary<NodeAttributeId, NodeAttributeConfiguration>();
            m_dataMonitoredItems = new Dictionary<NodeAttributeId, List<DataMonitoredItem>>();
            m_sampledDataMonitoredItems = new Dictionary<NodeAttributeId, List<DataMonitoredItem>>();
            m_eventMonitoredItems = new Dictionary<NodeId, List<EventMonitoredItem>>();
            m_notifiers = new NotifierManager(server, this, new NotifierCallback(this));
            m_methodDispatchers = new Dictionary<NodeId, SynchronizableMethodDispatcher>();

            m_namespaceUris = namespaceUris;

            if (namespaceUris != null)
            {
                m_namespaceIndexes = new ushort[namespaceUris.Length];

                for (int ii = 0; ii < namespaceUris.Length; ii++)
                {
                    // Each uri is registered with the root node manager, and the returned server
                    // index is stored at the same position. NamespaceIndexes[i] therefore always
                    // belongs to NamespaceUris[i].
                    m_namespaceIndexes[ii] = server.RootNodeManager.AddNodeManager(namespaceUris[ii], this);
                }
            }

            m_modelWriteInterceptor = new Dictionary<NodeAttributeId, ModelWriteInterceptor>();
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
        /// An overrideable version of the Dispose.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Only the sampling manager is released. The node tables and notifiers are left for
            // the garbage collector.
            if (disposing)
            {
                if (m_samplingManager != null)
                {
                    m_samplingManager.Dispose();
                    m_samplingManager = null;
                }
            }
        }

        #endregion

        #region NodeManager Members

        /// <summary>
        /// The default permissions assigned to each user.
        /// </summary>
        public INodeAccessInfo DefaultPermissions { get; set; }

        /// <summary>
        /// Gets the assigned namespace indexes.
        /// </summary>
        /// <value>The assigned namespace indexes.</value>
        public ushort[] NamespaceIndexes
        {
            get { return m_namespaceIndexes; }
        }

        /// <summary>
        /// Gets the namespaces uris.
        /// </summary>
        /// <value>The namespaces uris.</value>
        public string[] NamespaceUris
        {
            get { return m_namespaceUris; }
        }

        /// <summary>
        /// Gets or sets the index of the default namespace for imports.
        /// </summary>
        /// <value>The index of the default namespace.</value>
        public ushort DefaultNamespaceIndex
        {
            get
            {
                // m_defaultNamespaceIndex is a position in m_namespaceIndexes, not a namespace
                // index itself. If that position is out of range, 0 is returned.
                if (m_namespaceIndexes != null &&
                    m_namespaceIndexes.Length > m_defaultNamespaceIndex)
                {
                    return m_namespaceIndexes[m_defaultNamespaceIndex];
                }

                return 0;
            }

            set
            {
                // Setting a value that is not one of this manager's namespace indexes silently
                // resets the default to the first namespace owned.
                if (m_namespaceIndexes != null)
                {
                    for (int ii = 0; ii < m_namespaceIndexes.Length; ii++)
                    {
                        if (m_namespaceIndexes[ii] == value)
                        {
                            m_defaultNamespaceIndex = ii;
                            return;
                        }
                    }
                }

                m_defaultNamespaceIndex = 0;
            }
        }

        /// <summary>
        /// Gets or sets the DisableMappingNamespaceMetadata property.
        /// </summary>
        /// <value>
        /// Indicates whether writing to NamespaceMetadata is disabled via NodeManager.
        /// </value>
        public bool DisableMappingNamespaceMetadata { get; set; }

        /// <summary>
        /// Adds a namespace uri to the namespace uri table and registers a node manager for it.
        /// </summary>
        /// <param name="namespaceUri">The namespace uri.</param>
        /// <returns>Returns the index assigned to the namespace uri.</returns>
        public ushort AddNamespaceUri(string namespaceUri)
        {
            if (string.IsNullOrEmpty(namespaceUri)) throw new ArgumentNullException("namespaceUri");

            lock (m_lock)
            {
                // Fast path for a uri already owned. Note that the server-wide index is returned
                // here, while the loop below returns the local array position.
                if (NamespaceUris != null && NamespaceUris.Contains(namespaceUri))
                {
                    return (ushort)Server.NamespaceUris.IndexOf(namespaceUri);
                }
            }

            Server.RootNodeManager.AddNodeManager(namespaceUri, this);

            // check if an index is already assigned.
            List<string> uris = new List<string>();

            lock (m_lock)
            {
                if (m_namespaceUris != null)
                {
                    for (int ii = 0; ii < m_namespaceUris.Length; ii++)
                    {
                        if (m_namespaceUris[ii] == namespaceUri)
                        {
                            // This returns the position in m_namespaceUris, not the server
                            // namespace index. The two values can differ.
                            return (ushort)ii;
                        }
                    }

                    uris.AddRange(m_namespaceUris);
                }
            }

            uris.Add(namespaceUri);

            // The last slot is reserved for the new uri, and the existing indexes are copied in
            // front of it. Example: with 2 existing uris the new array has length 3 and index 2
            // receives the new value.
            ushort[] indexes = new ushort[uris.Count];

            // copy existing indexes.
            lock (m_lock)
            {
                if (m_namespaceIndexes != null)
                {
                    for (int ii = 0; ii < m_namespaceIndexes.Length; ii++)
                    {
                        indexes[ii] = m_namespaceIndexes[ii];
                    }
                }
            }

            // AddNodeManager is called a second time for the same uri here. Only this second
            // result is kept as the new index, and the result of the earlier call is discarded.
            indexes[indexes.Length - 1] = Server.RootNodeManager.AddNodeManager(namespaceUri, this);

            // Both arrays are swapped under one lock so that readers never see uris and indexes of
            // different lengths. The steps before it took the lock separately, so concurrent
            // callers may interleave between them.
            lock (m_lock)
            {
                m_namespaceIndexes = indexes;
                m_namespaceUris = uris.ToArray();
            }

            return indexes[indexes.Length - 1];
        }

        /// <summary>
        /// Checks whether a node id is invalid and does not need to be searched for.
        /// </summary>
        /// <param name="nodeId">The node id.</param>
        /// <returns>Returns true if the node id is invalid; otherwise false.</returns>
        protected virtual bool IsNodeIdInvalid(NodeId nodeId)
        {
            bool invalid = false;

            // Id types not listed here leave the result false. Numeric 0, a null or empty string,
            // Guid.Empty and a null or empty byte array count as invalid.
            switch (nodeId.IdType)
            {
                case IdType.Numeric:
                {
                    invalid = (uint)nodeId.Identifier == 0;
                    break;
                }

                case IdType.String:
                {
                    invalid = String.IsNullOrEmpty((string)nodeId.Identifier);
                    break;
                }

                case IdType.Guid:
                {
                    invalid = ((Guid)nodeId.Identifier == Guid.Empty);
                    break;
                }

                case IdType.Opaque:
                {
                    invalid = nodeId.Identifier == null || ((byte[])nodeId.Identifier).Length == 0;
                    break;
                }
            }

            return invalid;
        }

        /// <summary>
        /// Checks whether a node id is invalid and does not need to be searched for.
        /// </summary>
        /// <param name="nodeId">The node id.</param>
        /// <returns>Returns true if the node id is invalid; otherwise false.</returns>
        protected virtual bool IsNodeIdInvalid(ExpandedNodeId nodeId)
        {
            bool invalid = false;

            switch (nodeId.IdType)
            {
                case IdType.Numeric:
                {
                    invalid = (uint)nodeId.Identifier == 0;
                    break;
                }

                case IdType.String:
                {
                    invalid = String.IsNullOrEmpty((string)nodeId.Identifier);
                    break;
                }

                case IdType.Guid:
                {
                    invalid = ((Guid)nodeId.Identifier == Guid.Empty);
                    break;
                }

                case IdType.Opaque:
                {
                    invalid = nodeId.Identifier == null || ((byte[])nodeId.Identifier).Length == 0;
                    break;
                }
            }

            return invalid;
        }
        #endregion

        #region IObjectMappingManager Implementation

        private readonly ServerManager m_server;

        /// <summary>
        /// Gets the server.
        /// </summary>
        /// <value>The server.</value>
        public ServerManager Server
        {
            get { return m_server; }
        }

        /// <summary>
        /// Gets the lock to use when accessing the collection returned by InMemoryNodes.
        /// </summary>
        /// <value>The lock to use when accessing the collection returned by InMemoryNodes.</value>
        public object InMemoryNodeLock
        {
            get { return m_lock; }
        }

        /// <summary>
        /// The nodemanagers local metadata.
        /// </summary>
        private Dictionary<ushort, NamespaceMetadataModel> m_namespaceMetaData;

        /// <summary>
        /// Gets the in memory nodes.
        /// </summary>
        /// <value>The in memory nodes.</value>
        /// <remarks>
        /// The Node Manager needs to use the InMemoryNodeLock to protect this collection when used.
        /// </remarks>
        protected IEnumerable<Node> InMemoryNodes
        {
            get { return m_nodes.Values; }
        }

        #region IObjectMappingManager Members

        /// <summary>
        /// Links the instance to a node.
        /// </summary>
        /// <param name="rootId">The root id.</param>
        /// <param name="instance">The instance.</param>
        /// <param name="syncLock">The sync lock.</param>
        /// <param name="mapper">The mapper.</param>
        /// <param name="minimumSamplingInterval">The minimum sampling interval that should be stored in the AddressSpace for the mapping.</param>
        /// <param name="useValuesFromAddressspace">Indicates whether the value from Addressspace should be used.</param>
        /// <returns></returns>
        public ModelHandle LinkModelToNode(NodeId rootId, object instance, object syncLock, IModelMapper mapper, double minimumSamplingInterval, bool useValuesFromAddressspace = false)
        {
            if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("=> BaseNodeManager.LinkModelToNode(NodeId={0})", rootId);
            }

            try
            {
                // find the model mapper.
                if (mapper == null)
                {
                    mapper = instance as IModelMapper;

                    if (mapper == null)
                    {
                        mapper = new ModelMapper();
                    }
                }

                // create a new handle using the mapper.
                ModelHandle handle = mapper.GetModelHandle(m_server.NamespaceUris, instance);

                // build an ordered list of nodes to write initial values to later.
                List<MappedNode> mappedNodes = new List<MappedNode>(handle.Mappings.Count);

                // process each mapping.
                foreach (ModelMapping mapping in handle.Mappings)
                {
                    NodeId nodeId = rootId;

                    // if the mapping has a browse path relative to the root node.
                    if (mapping.BrowsePath != null && mapping.BrowsePath.Length > 0)
                    {
                        RelativePath path = new RelativePath();

                        foreach (QualifiedName browseName in mapping.BrowsePath)
                        {
                            path.Elements.Add(new RelativePathElement()
                            {
                                ReferenceTypeId = ReferenceTypeIds.HierarchicalReferences,
                                IsInverse = false,
                                IncludeSubtypes = true,
                                TargetName = browseName,
                            });
                        }

                        BrowsePathResult result = new BrowsePathResult();
                        StatusCode status = Translate(m_server.DefaultRequestContext, rootId, path, (uint)BrowseResultMask.None, result);

                        // When a browse path is given and translation fails, or finds only a
                        // target on another server, nodeId becomes null and the mapping is
                        // skipped. It is then left out of the handle's mapped nodes.
                        nodeId = null;

                        // Only the first target is used when the path resolves to several nodes.
                        if (StatusCode.IsGood(status) && StatusCode.IsGood(result.StatusCode) && result.Targets.Count > 0 && !result.Targets[0].TargetId.IsAbsolute)
                        {
                            nodeId = (NodeId)result.Targets[0].TargetId;
                        }
                    }

                    if (nodeId != null)
                    {
                        // update the target node id.
                        mapping.NodeId = nodeId;
                        mapping.StatusCode = StatusCodes.Good;

                        // if the Value is mapped then set the writemask to indicate that sampling is required.
                        if (mapping.AttributeId == Attributes.Value)
                        {
                            // update the MinimumSamplingInterval attribute.
                            NodeAttributeHandle node = null;
                            RequestContext context = new RequestContext(m_server, null, null, ServiceType.Write, null);
                     
                            // The MinimumSamplingInterval is written only when the node exposes
                            // that attribute. A failed lookup is ignored.
                            if (StatusCode.IsGood(GetNodeHandle(context, nodeId, Attributes.MinimumSamplingInterval, out node)))
                            {
                                Write(context, node, null, new DataValue() { WrappedValue = new Variant(minimumSamplingInterval) });
                            }

                            // if the internal node should the already exists then use the value for the model.
                            if (useValuesFromAddressspace)
                            {
                                Node innode = FindInMemoryNode(nodeId);

                                if (innode != null)
                                {
                                    VariableNode vn = innode as VariableNode;

                                    if (vn != null)
                                    {
                                        // With useValuesFromAddressspace, the model takes the
                                        // node's current value only if one is set. A null Value
                                        // leaves the model's own value unchanged.
                                        if (!vn.Value.IsNull)
                                        {
                                            mapper.SetValue(
                                                Server.DefaultRequestContext,
                                                mapping,
                                                new DataValue()
                                                {
                                                    WrappedValue = vn.Value
                                                });
                                        }
                                    }
                                }
                            }
                        }

                        MappedNode mappedNode = new MappedNode()
                        {
                            Lock = (syncLock == null) ? instance : syncLock,
                            Mapper = mapper,
                            Mapping = mapping
                        };

                        lock (m_lock)
                        {
                            // the HandleData is the mapping.
                            NodeAttributeConfiguration configuration = new NodeAttributeConfiguration()
                            {
                                HandleType = 1u,
                                HandleData = mappedNode
                            };

                            // update node if it already exists.
                            Node node = null;

                            // The configuration is linked to the node only when the node is
                            // already in memory. A node imported later is not attached here.
                            if (m_nodes.TryGetValue(nodeId, out node))
                            {
                                configuration.Node = node;
                            }

                            // save the configuration.
                            m_configuredNodes[new NodeAttributeId(nodeId, mapping.AttributeId)] = configuration;

                            // check if model instance supports condition.
                            ConditionModel condition = mapping.Instance as ConditionModel;

                            if (condition != null)
                            {
                                // init NodeId element if unset (may be unset by mistake when having different dimension in the instance model.
                                if (condition.NodeId == null)
                                {
                                    condition.NodeId = mapping.NodeId;
                                }

                                // set IConditionMethods element if unset (Waiting for complete set of ReadOnly flags in the model file).
                                if (condition.ConditionMethods == null)
                                {
                                    condition.ConditionMethods = this;
                                }

                                AcknowledgeableConditionModel ackCondition = mapping.Instance as AcknowledgeableConditionModel;

                                if (ackCondition != null)
                                {
                                    // init IAcknowledgeableConditionMethods element if unset (may be unset by mistake when having different dimension in the instance model.
                                    if (ackCondition.ConditionMethods == null)
                                    {
                                        ackCondition.ConditionMethods = this;
                                    }
                                }

                                // set IShelvedStateMachineMethods element and udata if unset
                                AlarmConditionModel alarmModel = mapping.Instance as AlarmConditionModel;

                                if (alarmModel != null && alarmModel.ShelvingState != null)
                                {
                                    // The callbacks and UserData are set together and only when no
                                    // callbacks exist yet, so a handler set earlier keeps its own
                                    // UserData.
                                    if (alarmModel.ShelvingState.ShelvedStateMachineMethods == null)
                                    {
                                        alarmModel.ShelvingState.ShelvedStateMachineMethods = this;
                                        alarmModel.ShelvingState.UserData = alarmModel;
                                    }
                                }

                                // setup synchronizable object mapping
                                if (m_conditions == null) m_conditions = new Dictionary<NodeId, SynchronizableCondition>();

                                // This is keyed by node id only, so a second condition mapped to
                                // the same node replaces the first.
                                m_conditions[mappedNode.Mapping.NodeId] = new SynchronizableCondition()
                                {
                                    SyncObject = mappedNode.Lock,
                                    Condition = condition,
                                };
                            }
                        }
                        // add to list of mapped nodes.
                        mappedNodes.Add(mappedNode);
                    }
                }

                // save the list of nodes.
                handle.UserData = mappedNodes;

                // store a reference to the root object in case the NodeManager needs to expose more of the model.
                SetNodeUserData(rootId, instance);

                return handle;
            }
            finally
            {
                if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("<= BaseNodeManager.LinkModelToNode()");
                }
            }
        }

        /// <summary>
        /// Unlinks the instance from a node.
        /// </summary>
        /// <param name="rootId">The root id.</param>
        /// <param name="handle">The handle.</param>
        public void UnlinkModelFromNode(NodeId rootId, ModelHandle handle)
        {
            if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("=> BaseNodeManager.UnlinkModelFromNode(NodeId={0})", rootId);
            }

            try
            {
                List<MappedNode> mappedNodes = handle.UserData as List<MappedNode>;

                // This relies on UserData still holding the list set by LinkModelToNode. A handle
                // from any other source makes mappedNodes null here.
                foreach (MappedNode mappedNode in mappedNodes)
                {
                    lock (m_lock)
                    {
                        // remove configuration data.
                        m_configuredNodes.Remove(new NodeAttributeId(mappedNode.Mapping.NodeId, mappedNode.Mapping.AttributeId));

                        // remove synchronizable condition mapping
                        if (m_conditions != null) m_conditions.Remove(mappedNode.Mapping.NodeId);
                    }
                }
            }
            finally
            {
                if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("<= BaseNodeManager.UnlinkModelFromNode()");
                }
            }
        }
        #endregion

        #endregion

        #region IUserAccessManager Members

        /// <summary>
        /// Determines whether a reference should be included in one or more views.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="view">Handle to the view with restricted scope.</param>
        /// <param name="sourceHandle">Browse handle for the source node.</param>
        /// <param name="referenceTypeId">Null or the reference type used to apply additional browse path.</param>
        /// <param name="isInverse">true if the reference is an inverse reference; otherwise false.</param>
        /// <param name="targetId">The target node id.</param>
        /// <returns>Returns true if it has.</returns>
        public bool IsReferenceInView(
            RequestContext context,
            ViewHandle view,
            BrowseHandle sourceHandle,
            NodeId referenceTypeId,
            bool isInverse,
            ExpandedNodeId targetId)
        {
            return true;
        }

        /// <summary>
        /// Checks if the user has the required permission on the node.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="node">The node.</param>
        /// <param name="types">The types.</param>
        /// <returns></returns>
        private bool HasAccess(RequestContext context, Node node, PermissionTypeDataType types)
        {
            // all access for trusted server calls.
            if (context.IsDefaultServerContext)
            {
                return true;
            }

            // check for admin access.
            if (context.UserIdentity != null && context.UserIdentity.IsAdministrator)
            {
                return true;
            }

            // permissions on the node itself.
            if (node != null)
            {
                // access depends on roles.
                if (node.IRolePermissions != null)
                {
                    // Node-level role permissions take precedence over every namespace default and
                    // legacy permission.
                    return node.IRolePermissions.HasAccess(context.RoleIds, types);
                }
                else
                {
                    IRolePermissions rolePermissions;

                    // Nodes that carry no RolePermissions of their own fall back to the
                    // per-namespace defaults. When a namespace has those defaults, the node's own
                    // Permissions and DefaultPermissions are never consulted.
                    if (TryGetDefaultRolePermissions(node.NodeId.NamespaceIndex, out rolePermissions))
                    {
                        return rolePermissions.HasAccess(context.RoleIds, types);
                    }
                    else
                    {
                        // just use default permissions if no role based rolesPermissions table is available.
                        if (node.Permissions == null)
                        {
                            // When the node has no permissions and DefaultPermissions is null,
                            // control falls through to the final mask test below.
                            if (DefaultPermissions != null)
                            {
                                return DefaultPermissions.HasAccess(
                                    NodeAccessInfoUtils.PermissionTypeFromPermissionTypeDataType(types),
                                    context.ScopeIds,
                                    context.SecurityMode);
                            }
                        }
                        else
                        {
                            return node.Permissions.HasAccess(
                                NodeAccessInfoUtils.PermissionTypeFromPermissionTypeDataType(types),
                                context.ScopeIds,
                                context.SecurityMode);
                        }
                    }
                }
            }

            // With no node, or no permission source for it, the answer depends only on the
            // requested types: every right is granted except the delete rights. Example: Browse
            // alone gives true, and Browse together with DeleteNode gives false.
            return (types & (PermissionTypeDataType.DeleteHistory | PermissionTypeDataType.RemoveReference | PermissionTypeDataType.DeleteNode)) == 0;
        }

        /// <summary>
        /// Determines if the context has the required permission.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="browseHandle">The browse handle.</param>
        /// <returns>
        /// Returns true if the context has the permissions.
        /// </returns>
        public virtual bool HasAccess(RequestContext context, BrowseHandle browseHandle)
        {
            Node node = browseHandle.UserData as Node;

            // check permissions on the node itself.
            if (!HasAccess(context, node, PermissionTypeDataType.Browse))
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// Determines if the context has the required permission.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="methodHandle">The method handle.</param>
        /// <returns>
        /// Returns true if the context has the permissions.
        /// </returns>
        public virtual bool HasAccess(RequestContext context, MethodHandle methodHandle)
        {
            Node methodNode = methodHandle.UserData as Node;
            Node objectNode = null;

            BrowseHandle browseHandle = methodHandle.BrowseHandle;

            if (browseHandle != null)
            {
                objectNode = browseHandle.UserData as Node;
            }

            // check permissions on the node itself.
            if (!HasAccess(context, methodNode, PermissionTypeDataType.Call))
            {
                return false;
            }

            // check default instance access
            if (!HasAccess(context, objectNode, PermissionTypeDataType.Call))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Determines if the context has the required permission.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="nodeHandle">The node handle.</param>
        /// <param name="accessMasks">The access masks.</param>
        /// <returns>
        /// Returns true if the context has the permissions.
        /// </returns>
        public virtual bool HasAccess(RequestContext context, NodeAttributeHandle nodeHandle, UserAccessMask accessMasks)
        {
            // the browse handle is only null when using standard profile functions to read properties.
            Node node = (nodeHandle.BrowseHandle != null)
                ? nodeHandle.BrowseHandle.UserData as Node
                : nodeHandle.UserData as Node;

            return HasAccess(context, node, (PermissionTypeDataType)accessMasks);
        }

        /// <summary>
        /// Determines if the context has the required permission.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="nodeHandle">The node handle.</param>
        /// <param name="accessMasks">The access masks.</param>
        /// <returns>
        /// Returns true if the context has the permissions.
        /// </returns>
        public virtual bool HasAccess(RequestContext context, HistoryDataHandle nodeHandle, UserAccessMask accessMasks)
        {
            Node node = nodeHandle.UserData as Node;

            // check node level access based on mask.
            return HasAccess(context, node, (PermissionTypeDataType)accessMasks);
        }


        /// <summary>
        /// Determines if the context has the required permission.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="nodeHandle">The node handle.</param>
        /// <param name="accessMasks">The access masks.</param>
        /// <returns>
        /// Returns true if the context has the permissions.
        /// </returns>
        public virtual bool HasAccess(RequestContext context, HistoryEventHandle nodeHandle, UserAccessMask accessMasks)
        {
            Node node = nodeHandle.UserData as Node;

            // check node level access based on mask.
            return HasAccess(context, node, (PermissionTypeDataType)accessMasks);
        }

        /// <summary>
        /// Evaluates RolePermissions for all nodes with in the the address space
        /// </summary>
        internal protected bool RolePermissionsEvaluated;

        /// <summary>
        /// Cached default role permissions.
        /// </summary>
        private Dictionary<ushort, AccessRestrictionType> m_defaultAccessRestrictions;
        private Dictionary<ushort, IRolePermissions> m_defaultRolePermissions;

        #endregion

        #region INodeManager Overrides

        /// <summary>
        /// Imports in UA Nodeset XML file format from a resource.
        /// </summary>
        /// <param name="assembly">The assembly. If the value is null the entry assembly is used.</param>
        /// <param name="resourcePath">The resource path. Should end with ".nodeset2.xml".</param>
        public void ImportUaNodeset(Assembly assembly, string resourcePath)
        {
            // Check params
            if (string.IsNullOrEmpty(resourcePath))
            {
                throw new ArgumentNullException("resourcePath");
            }

            // If no assembly is specified, the entry assembly is used.
            if (assembly == null)
            {
                assembly = Assembly.GetEntryAssembly();
            }

            // Try to get the stream
            Stream istream = assembly.GetManifestResourceStream(resourcePath);
            if (istream == null)
            {
                // This is also ok if the resource name doesn't exactly match the resource path.
                // Try to find an assembly resource that ends with the requested name.
                // This allow the users to omit the assembly name, folder structure etc when specifying the nodeset file.
                foreach (string name in assembly.GetManifestResourceNames())
                {
                    if (name.EndsWith(resourcePath, StringComparison.OrdinalIgnoreCase))
                    {
                        istream = assembly.GetManifestResourceStream(name);
                        break;
                    }
                }

                // Check, if requested nodeset file is in resources of assembly.
                if (istream == null)
                {
                    throw new ArgumentException("Path to resource does not exist: " + resourcePath, "resourcePath");
                }
            }

            // Process nodeset and then close the stream.
            using (istream)
            {
                ImportUaNodeset(istream);
            }
        }


        /// <summary>
        /// Imports in UA Nodeset XML file format from a file.
        /// </summary>
        /// <param name="file">The file information object pointing to the nodeset file.</param>
        public void ImportUaNodeset(FileInfo file)
        {
            if (file == null)
            {
                throw new ArgumentNullException("file");
            }

            // Read file
            using (Stream istream = file.Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                ImportUaNodeset(istream);
            }
        }

        /// <summary>
        /// Imports in UA Nodeset XML file format from a stream.
        /// </summary>
        /// <param name="istrm">The XML stream holding the nodeset data.</param>
        public void ImportUaNodeset(Stream istrm)
        {
            // Load nodeset from file
            if (istrm == null)
            {
                throw new ArgumentNullException("istrm");
            }

            // Load nodeset
            UANodeSet nodeset = UANodeSet.Read(istrm);
            ImportUaNodeset(nodeset);
        }

        /// <summary>
        /// Imports a UA nodeset.
        /// </summary>
        /// <param name="nodeset">The nodeset.</param>
        public void ImportUaNodeset(UANodeSet nodeset)
        {
            // sanity check.
            if (nodeset == null)
            {
                throw new ArgumentNullException("nodeset");
            }

            // create a new context.
            MessageContext context = new MessageContext();
            context.NamespaceUris = m_server.NamespaceUris;
            context.ServerUris = Server.MessageContext.ServerUris;
            context.Factory = Server.MessageContext.Factory;
            // Import limits are raised to at least these floors but never lowered below the
            // server's own settings. Example: a server MaxArrayLength of 1000 becomes 65536 for
            // the import.
            context.MaxArrayLength = Math.Max(Server.MessageContext.MaxArrayLength, 65536);
            context.MaxByteStringLength = Math.Max(Server.MessageContext.MaxByteStringLength, 1024 * 1024 * 16);
            context.MaxMessageSize = Math.Max(Server.MessageContext.MaxMessageSize, 1024 * 1024 * 16);
            context.MaxStringLength = Math.Max(Server.MessageContext.MaxStringLength, 1024 * 1024 * 16);

            // save the current uris.
            int count = context.NamespaceUris.Count;

            // import the nodes.
            List<Node> imports = new List<Node>();
            INodeAccessInfo defaultPermissions;
            nodeset.Import(context, imports, this, this, out defaultPermissions);
            // Each import replaces DefaultPermissions with whatever the nodeset supplies, which
            // may be null.
            DefaultPermissions = defaultPermissions;

            // add any new namespaces.
            for (int ii = count; ii < m_server.NamespaceUris.Count; ii++)
            {
                AddNamespaceUri(m_server.NamespaceUris[ii]);
            }

            Import(imports);
        }

        /// <summary>
        /// Imports in memory nodes.
        /// </summary>
        /// <param name="nodes">Nodes.</param>
        public void Import(List<Node> nodes)
        {
            lock (m_lock)
            {
                // save new nodes.
                foreach (Node node in nodes)
                {
                    // Nodes that are null or have a null id are skipped. A duplicate id overwrites
                    // the node stored earlier.
                    if (node == null || NodeId.IsNull(node.NodeId))
                    {
                        continue;
                    }

                    m_nodes[node.NodeId] = node;
                }
            }

            // This runs outside the lock and only after all nodes are stored, so that reverse
            // references between nodes in the same batch can find their targets.
            AddReverseReferences(Server.DefaultRequestContext, nodes);

            lock (m_lock)
            {
                // complete the import.
                foreach (Node n in nodes)
                {
                    // do nothing of the node is null or has no nodeid.
                    if (n == null || NodeId.IsNull(n.NodeId))
                    {
                        continue;
                    }

                    // handle type node import.
                    if (n.NodeClass == NodeClass.DataType)
                    {
                        DataTypeNode dataType = n as DataTypeNode;

                        // determine if an DataTypeDefinition property should be assigned.
                        if (dataType.DataTypeDefinitionSettings == null && Server.TypeManager.IsTypeOf(n.NodeId, DataTypeIds.Structure))
                        {
                            if (n.NodeId != DataTypeIds.Structure && n.NodeId != DataTypeIds.Union)
                            {
                                dataType.DataTypeDefinitionSettings = new StructureDefinitionSettings()
                                {
                                    DataTypeNode = n as DataTypeNode,
                                    SuperTypeId = (n as DataTypeNode).SuperTypeId,
                                    DefinitionHelper = this
                                };
                            }
                        }
                    }
                }
            }


        }

        #endregion



        #region Private Methods

        /// <summary>
        /// Adds the reverse references.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="nodes">The nodes.</param>
        private void AddReverseReferences(RequestContext context, IList<Node> nodes)
        {
            foreach (Node node in nodes)
            {
                TypeNode type = node as TypeNode;

                if (type != null)
                {
                    NodeId superTypeId = type.SuperTypeId;

                    // Every type is registered, even with a null supertype. A HasSubtype reverse
                    // reference is added only when the supertype is known.
                    Server.TypeManager.RegisterType(type.NodeId, superTypeId);

                    if (!NodeId.IsNull(superTypeId))
                    {
                        ReferenceNode reference = new ReferenceNode()
                        {
                            ReferenceTypeId = ReferenceTypeIds.HasSubtype,
                            IsInverse = true,
                            TargetId = superTypeId
                        };

                        AddReverseReference(context, node, reference);
                    }
                }

                ReferenceTypeNode referenceType = node as ReferenceTypeNode;

                if (referenceType != null)
                {
                    Server.TypeManager.RegisterReferenceType(referenceType.NodeId, referenceType.BrowseName);
                }

                ObjectNode obj = node as ObjectNode;

                if (obj != null)
                {
                    lock (m_lock)
                    {
                        // An encoding object is registered against the data type it encodes, which
                        // is found through the inverse HasEncoding reference.
                        if (obj.TypeDefinitionId == ObjectTypeIds.DataTypeEncodingType)
                        {
                            ReferenceNode reference = obj.FindSingleReference(ReferenceTypeIds.HasEncoding, true, 0);

                            if (reference != null)
                            {
                                Server.TypeManager.RegisterEncoding(obj.NodeId, (NodeId)reference.TargetId);
                            }
                        }
                    }
                }

                List<ReferenceNode> references = null;

                lock (m_lock)
                {
                    // The references are copied under the lock, and the reverse references are
                    // then added without holding m_lock.
                    references = node.FindAllReferences();
                }

                foreach (ReferenceNode reference in references)
                {
                    AddReverseReference(context, node, reference);
                }
            }
        }
        #endregion

        #region Local Variables

        private readonly object m_lock = new object();
        private readonly Dictionary<NodeId, Node> m_nodes;
        private Dictionary<string, SchemaBuilder> m_dictionaries;
        private readonly CrossReferenceManager m_crossReferences;
        private IDataSamplingManager m_samplingManager;
        private readonly NotifierManager m_notifiers;
        private readonly Dictionary<NodeAttributeId, NodeAttributeConfiguration> m_configuredNodes;
        private readonly Dictionary<NodeAttributeId, List<DataMonitoredItem>> m_dataMonitoredItems;
        private readonly Dictionary<NodeAttributeId, List<DataMonitoredItem>> m_sampledDataMonitoredItems;
        private readonly Dictionary<NodeId, List<EventMonitoredItem>> m_eventMonitoredItems;
        private string[] m_namespaceUris;
        private ushort[] m_namespaceIndexes;
        private int m_defaultNamespaceIndex;
        private Dictionary<NodeId, SynchronizableCondition> m_conditions;
        private Dictionary<NodeId, SynchronizableMethodDispatcher> m_methodDispatchers;
        private Dictionary<NodeAttributeId, ModelWriteInterceptor> m_modelWriteInterceptor;
        private Dictionary<NodeId, GenericDataTypeDefinition> m_genericDataTypeDefinitions = new Dictionary<NodeId, GenericDataTypeDefinition>();

        /// <summary>
        /// If set to true the node mananger never checks if the user has read access to change the SuppressReadAccessCheck flag
        /// </summary>
        public bool DisableAttributeReadAccessCheck;


        #endregion

        #region NodeIdSettings class
        /// <summary>
        /// NodeId settings
        /// </summary>
        private NodeIdGenerationSettings m_nodeIdGenerationSettings;
        #endregion
    }
}
