/*
 * Builds new Variable, Method, View and type nodes as in-memory node lists, and answers handle
 * lookups and session lifecycle calls for the node manager. Variables are built from their type.
 * CreateFullyInstantiatedType expands the type definition, and KeepOptionalNodes and
 * AddSubtypeOverridesNodes adjust that expansion for the request. RemoveOptionals then prunes it,
 * and CopyNodesFromHierarchy turns the remaining tree into concrete nodes with ids, parent links
 * and references. The other creators build a single node and copy an attribute only where the
 * SpecifiedAttributes mask has its bit set. Handle lookups read m_nodes and m_configuredNodes
 * under m_lock, while startup and session calls create the shared m_samplingManager on demand.
 */
#region using directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using NormeTra.UaBase;
#endregion

// ReSharper disable InconsistentNaming
namespace NormeTra.UaServer
{
    /// <summary>
    /// Base class for server side node managers.
    /// </summary>
    public partial class BaseNodeManager : IDisposable, IObjectMappingManager, IUserAccessManager,
        IAdvancedNodeManager, IEventManagerEx, IEventManager, INotifierManagerCallback, IIOManager, IMethodManager, IModelManager, INodeAccessInfoFactory,
        INodeManagementManager, IDefinitionHelper, IConditionMethods, IAlarmConditionMethods,
        IAcknowledgeableConditionMethods, IShelvedStateMachineMethods, IHistoryReadDataManager,
        IHistoryUpdateDataManager, IHistoryReadEventManager, IHistoryUpdateEventManager, INodeManagerEx, INodeManager
    {
        #region Methods for Creating Nodes
        /// <summary>
        /// Returns every node produced for one new Variable: the root variable plus the children
        /// its type declares and the request keeps. The caller receives the list; this method does
        /// not add the nodes to m_nodes. If a requested DataType cannot be resolved, a
        /// StatusException is thrown before anything is built.
        /// </summary>
        private List<Node> CreateVariableNode(RequestContext context, BrowseHandle parent, NodeId referenceTypeId, NodeId typeDefinitionId, NodeId nodeId, QualifiedName browseName, VariableAttributes attributes, IList<string> optionalBrowsePaths, IList<SubtypeOverride> subtypeOverrides)
        {
            // check type id.
            if (NodeId.IsNull(typeDefinitionId))
            {
                // A missing type definition falls back to BaseDataVariableType, so there is always
                // a type to expand children from.
                typeDefinitionId = VariableTypeIds.BaseDataVariableType;
            }

            // sanity check data type id.
            if ((attributes.SpecifiedAttributes & (uint)NodeAttributesMask.DataType) != 0)
            {
                // Runs only when the DataType bit is set; a null metadata result aborts the whole
                // creation with BadDataTypeIdUnknown, otherwise the type's own DataType stays on
                // the copy.
                if (m_server.InternalClient.GetNodeMetadata(context, attributes.DataType, NodeMetadataMask.NodeClass, NodeClass.DataType) == null)
                {
                    throw new StatusException(StatusCodes.BadDataTypeIdUnknown);
                }
            }

            // apply any optional nodes.
            var fullType = CreateFullyInstantiatedType(context, NodeClass.VariableType, typeDefinitionId);
            // The Keep, IntegrateChild and RemoveOptionals calls below act on this new object
            // rather than on the instance that CreateFullyInstantiatedType returned.
            fullType = new FullyInstantiatedType(fullType);

            if (optionalBrowsePaths != null && optionalBrowsePaths.Count > 0)
            {
                // Must run before RemoveOptionals so the requested optional paths are marked with
                // Keep first; the paths are given without the leading slash, which
                // KeepOptionalNodes adds.
                KeepOptionalNodes(context, optionalBrowsePaths, fullType);
            }

            // apply any child overrides.
            if (subtypeOverrides != null)
            {
                // Overrides also call Keep on each path they match, so an optional child named
                // only in an override survives RemoveOptionals as well.
                AddSubtypeOverridesNodes(context, subtypeOverrides, fullType);
            }

            // Runs after both passes, so every Keep they made is recorded before the optionals are
            // pruned.
            fullType.RemoveOptionals();

            // copy nodes that belong to the hierarchy.
            InstanceNode root;

            if (NodeId.IsNull(nodeId))
            {
                var parentNodeId = parent?.NodeId;

                ushort namespaceIndex;
                // A generated id goes into the parent's namespace when this manager owns that
                // namespace, otherwise into DefaultNamespaceIndex; with no parent the default is
                // used.
                if (parentNodeId != null && NamespaceIndexes.Contains(parentNodeId.NamespaceIndex))
                {
                    namespaceIndex = parentNodeId.NamespaceIndex;
                }
                else
                {
                    namespaceIndex = DefaultNamespaceIndex;
                }

                // Goes through the virtual CreateNodeId, so a subclass can derive the id from the
                // parent and browse name; the base version ignores both.
                nodeId = CreateNodeId(parent?.NodeId, browseName, NodeClass.Variable, namespaceIndex);
            }

            // nodeId must be final before this call, because for string ids each child id is built
            // from the root's identifier and namespace.
            var nodes = CopyNodesFromHierarchy(out root, fullType, nodeId);
            // The hierarchy entry keyed "" is the variable type itself, so its copy is the
            // VariableNode being created.
            var variable = (VariableNode)root;

            // update node.
            UpdateNode(variable, nodeId, browseName, attributes);

            // update variable attributes.
            if ((attributes.SpecifiedAttributes & (uint)NodeAttributesMask.DataType) != 0)
            {
                variable.DataType = attributes.DataType;
            }

            // examine the ValueRank and ArrayDimensions attributes.
            if ((attributes.SpecifiedAttributes & (uint)NodeAttributesMask.ValueRank) != 0)
            {
                // ValueRank is applied before ArrayDimensions so that requested dimensions are
                // checked against the new rank rather than the type's.
                variable.ValueRank = attributes.ValueRank;

                // When ValidateArrayDimensions returns true for the new rank and the dimensions
                // inherited from the type, those inherited dimensions are cleared.
                if (TypeUtils.ValidateArrayDimensions(variable.ValueRank, variable.ArrayDimensions))
                {
                    variable.ArrayDimensions = null;
                }
            }

            if ((attributes.SpecifiedAttributes & (uint)NodeAttributesMask.ArrayDimensions) != 0)
            {
                // Requested dimensions replace the current ones only when ValidateArrayDimensions
                // accepts them for the current ValueRank; otherwise they are dropped without an
                // error.
                if (TypeUtils.ValidateArrayDimensions(variable.ValueRank, attributes.ArrayDimensions))
                {
                    variable.ArrayDimensions = attributes.ArrayDimensions;
                }
            }

            if ((attributes.SpecifiedAttributes & (uint)NodeAttributesMask.MinimumSamplingInterval) != 0)
            {
                variable.MinimumSamplingInterval = attributes.MinimumSamplingInterval;
            }

            if ((attributes.SpecifiedAttributes & (uint)NodeAttributesMask.Historizing) != 0)
            {
                variable.Historizing = attributes.Historizing;
            }

            if ((attributes.SpecifiedAttributes & (uint)NodeAttributesMask.AccessLevel) != 0)
            {
                variable.AccessLevel = attributes.AccessLevel;
            }

            if ((attributes.SpecifiedAttributes & (uint)NodeAttributesMask.Value) != 0)
            {
                variable.Value = attributes.Value;
            }

            // set extended attributes.
            if (attributes is VariableAttributesEx)
            {
                // AccessLevelEx exists only on the extended attributes class and is copied when
                // its own AccessLevelExSet flag is true, independent of the SpecifiedAttributes
                // mask.
                var attributesEx = attributes as VariableAttributesEx;

                if (attributesEx.AccessLevelExSet)
                {
                    variable.AccessLevelEx = attributesEx.AccessLevelEx;
                }
            }

            // add reference from parent.
            if (parent != null)
            {
                // Only the root gets the reference to the parent; children were linked to each
                // other by CopyNodesFromHierarchy. With a null parent the variable is returned
                // without this reference.
                variable.AddReference(referenceTypeId, true, parent.NodeId, false);
            }

            // return list of all nodes created.
            return nodes;
        }

        /// <summary>
        /// Creates the child overrides.
        /// </summary>
        private void AddSubtypeOverridesNodes(RequestContext context, IList<SubtypeOverride> subtypeOverrides, FullyInstantiatedType type)
        {
            // Each override path is looked up after prefixing '/', matching the hierarchy key
            // format where the root is "" and child A/B is "/A/B"; paths not found, or not naming
            // an instance node, are skipped without a Keep.
            foreach (var childOverride in subtypeOverrides)
            {
                string browsePath = "/" + childOverride.BrowsePath;

                FullyInstantiatedInstance instance;
                if (!type.Hierarchy.TryGetValue(browsePath, out instance))
                {
                    continue;
                }

                var localInstance = instance.Node as InstanceNode;

                if (localInstance == null)
                {
                    continue;
                }

                // Instances without a type definition skip both branches below and are only marked
                // with Keep.
                if (!NodeId.IsNull(localInstance.TypeDefinitionId))
                {
                    // check if the child is inherited from the right type.
                    if (childOverride.TypeDefinitionId == localInstance.TypeDefinitionId || NodeId.IsNull(childOverride.TypeDefinitionId))
                    {
                        // With the same type, or with no override type given, the child is
                        // expanded only if it is optional, integrating its declared type with the
                        // flag false.
                        if (localInstance.ModellingRuleId == ObjectIds.ModellingRule_Optional)
                        {
                            var childType = CreateFullyInstantiatedType(context, NodeClass.Unspecified, localInstance.TypeDefinitionId);
                            type.IntegrateChild(browsePath, childType, false);
                        }
                    }
                    // override the type definition.
                    else if (childOverride.TypeDefinitionId != null)
                    {
                        // A different type is used only if TypeManager.IsTypeOf holds with the
                        // override type first and the declared type second; that type is then
                        // expanded at this path with the flag true. Otherwise the structure at
                        // this path is left unchanged.
                        if (m_server.TypeManager.IsTypeOf(childOverride.TypeDefinitionId, localInstance.TypeDefinitionId))
                        {
                            var childType = CreateFullyInstantiatedType(context, NodeClass.Unspecified, childOverride.TypeDefinitionId);
                            type.IntegrateChild(browsePath, childType, true);
                        }
                    }
                }

                // mark optionals that are keepers.
                type.Keep(browsePath);
            }
        }

        /// <summary>
        /// Keeps the optional nodes in the type.
        /// </summary>
        private void KeepOptionalNodes(RequestContext context, IList<string> optionalBrowsePaths, FullyInstantiatedType type)
        {
            // Paths are matched as in AddSubtypeOverridesNodes, by "/" plus the path; missing
            // paths and non-instance entries are ignored.
            foreach (var optionalBrowsePath in optionalBrowsePaths)
            {
                string browsePath = "/" + optionalBrowsePath;

                FullyInstantiatedInstance instance;
                if (!type.Hierarchy.TryGetValue(browsePath, out instance))
                {
                    continue;
                }

                var localInstance = instance.Node as InstanceNode;

                if (localInstance == null)
                {
                    continue;
                }

                // Only children whose modelling rule is Optional are acted on; naming a mandatory
                // or unruled child has no effect here.
                if (localInstance.ModellingRuleId == ObjectIds.ModellingRule_Optional)
                {
                    // An optional Object or Variable with a type definition has that type expanded
                    // under its path, so the children its type declares appear beneath it. The
                    // Keep below still runs for optional nodes of any other class.
                    if (((localInstance.NodeClass & (NodeClass.Object | NodeClass.Variable)) != 0) && (localInstance.TypeDefinitionId != null))
                    {
                        var childType = CreateFullyInstantiatedType(context, NodeClass.Unspecified, localInstance.TypeDefinitionId);
                        type.IntegrateChild(browsePath, childType, false);
                    }

                    // mark optionals that are keepers.
                    type.Keep(browsePath);
                }
            }
        }

        /// <summary>
        /// Builds a single Method node with the nodeId exactly as passed in. parent must be
        /// non-null because its NodeId is read unconditionally for the reference.
        /// </summary>
        private List<Node> CreateMethodNode(RequestContext context, BrowseHandle parent, NodeId referenceTypeId, NodeId nodeId, QualifiedName browseName, MethodAttributes attributes)
        {
            MethodNode node = new MethodNode();
            node.NodeClass = NodeClass.Method;

            // update node.
            UpdateNode(node, nodeId, browseName, attributes);

            // update method attributes.
            if ((attributes.SpecifiedAttributes & (uint)NodeAttributesMask.Executable) != 0)
            {
                node.Executable = attributes.Executable;
            }

            if ((attributes.SpecifiedAttributes & (uint)NodeAttributesMask.UserExecutable) != 0)
            {
                node.UserExecutable = attributes.UserExecutable;
            }

            // add reference from parent.
            node.AddReference(referenceTypeId, true, parent.NodeId, false);

            // return list of all nodes created.
            List<Node> nodes = new List<Node>();
            nodes.Add(node);
            return nodes;
        }

        /// <summary>
        /// Follows the same pattern as CreateMethodNode for a View; only ContainsNoLoops is
        /// view-specific, and parent must be non-null.
        /// </summary>
        private List<Node> CreateViewNode(RequestContext context, BrowseHandle parent, NodeId referenceTypeId, NodeId nodeId, QualifiedName browseName, ViewAttributes attributes)
        {
            ViewNode node = new ViewNode();
            node.NodeClass = NodeClass.View;

            // update node.
            UpdateNode(node, nodeId, browseName, attributes);

            // update view attributes.
            if ((attributes.SpecifiedAttributes & (uint)NodeAttributesMask.ContainsNoLoops) != 0)
            {
                node.ContainsNoLoops = attributes.ContainsNoLoops;
            }

            // add reference from parent.
            node.AddReference(referenceTypeId, true, parent.NodeId, false);

            // return list of all nodes created.
            List<Node> nodes = new List<Node>();
            nodes.Add(node);
            return nodes;
        }

        /// <summary>
        /// Type creators take a superType handle instead of a parent and set only SuperTypeId, with
        /// no parent reference. Without a handle the new type derives from BaseObjectType, and
        /// children declared by the supertype are not copied here.
        /// </summary>
        private List<Node> CreateObjectTypeNode(RequestContext context, BrowseHandle superType, NodeId nodeId, QualifiedName browseName, ObjectTypeAttributes attributes)
        {
            ObjectTypeNode node = new ObjectTypeNode();
            node.NodeClass = NodeClass.ObjectType;

            // update node.
            UpdateNode(node, nodeId, browseName, attributes);

            // update object type attributes.
            if ((attributes.SpecifiedAttributes & (uint)NodeAttributesMask.IsAbstract) != 0)
            {
                node.IsAbstract = attributes.IsAbstract;
            }

            // update super type.
            if (superType != null)
            {
                node.SuperTypeId = superType.NodeId;
            }
            else
            {
                node.SuperTypeId = ObjectTypeIds.BaseObjectType;
            }

            // return list of all nodes created.
            List<Node> nodes = new List<Node>();
            nodes.Add(node);
            return nodes;
        }

        /// <summary>
        /// Uses the same ValueRank-then-ArrayDimensions order as CreateVariableNode; without a
        /// superType handle the supertype defaults to BaseDataVariableType.
        /// </summary>
        private List<Node> CreateVariableTypeNode(RequestContext context, BrowseHandle superType, NodeId nodeId, QualifiedName browseName, VariableTypeAttributes attributes)
        {
            VariableTypeNode node = new VariableTypeNode();
            node.NodeClass = NodeClass.VariableType;

            // update node.
            UpdateNode(node, nodeId, browseName, attributes);

            // update variable type attributes.
            if ((attributes.SpecifiedAttributes & (uint)NodeAttributesMask.DataType) != 0)
            {
                node.DataType = attributes.DataType;
            }

            // examine the ValueRank and ArrayDimensions attributes.
            if ((attributes.SpecifiedAttributes & (uint)NodeAttributesMask.ValueRank) != 0)
            {
                node.ValueRank = attributes.ValueRank;

                if (TypeUtils.ValidateArrayDimensions(node.ValueRank, node.ArrayDimensions))
                {
                    node.ArrayDimensions = null;
                }
            }

            if ((attributes.SpecifiedAttributes & (uint)NodeAttributesMask.ArrayDimensions) != 0)
            {
                if (TypeUtils.ValidateArrayDimensions(node.ValueRank, attributes.ArrayDimensions))
                {
                    node.ArrayDimensions = attributes.ArrayDimensions;
                }
            }

            if ((attributes.SpecifiedAttributes & (uint)NodeAttributesMask.IsAbstract) != 0)
            {
                node.IsAbstract = attributes.IsAbstract;
            }

            // update super type.
            if (superType != null)
            {
                node.SuperTypeId = superType.NodeId;
            }
            else
            {
                node.SuperTypeId = VariableTypeIds.BaseDataVariableType;
            }

            // return list of all nodes created.
            List<Node> nodes = new List<Node>();
            nodes.Add(node);
            return nodes;
        }

        /// <summary>
        /// Without a superType handle the new data type derives from BaseDataType; only IsAbstract
        /// is type-specific.
        /// </summary>
        private List<Node> CreateDataTypeNode(RequestContext context, BrowseHandle superType, NodeId nodeId, QualifiedName browseName, DataTypeAttributes attributes)
        {
            DataTypeNode node = new DataTypeNode();
            node.NodeClass = NodeClass.DataType;

            // update node.
            UpdateNode(node, nodeId, browseName, attributes);

            // update data type attributes.
            if ((attributes.SpecifiedAttributes & (uint)NodeAttributesMask.IsAbstract) != 0)
            {
                node.IsAbstract = attributes.IsAbstract;
            }

            // update super type.
            if (superType != null)
            {
                node.SuperTypeId = superType.NodeId;
            }
            else
            {
                node.SuperTypeId = DataTypeIds.BaseDataType;
            }

            // return list of all nodes created.
            List<Node> nodes = new List<Node>();
            nodes.Add(node);
            return nodes;
        }

        /// <summary>
        /// IsAbstract, Symmetric and InverseName are each copied only when their mask bit is set;
        /// the default supertype is NonHierarchicalReferences.
        /// </summary>
        private List<Node> CreateReferenceTypeNode(RequestContext context, BrowseHandle superType, NodeId nodeId, QualifiedName browseName, ReferenceTypeAttributes attributes)
        {
            ReferenceTypeNode node = new ReferenceTypeNode();
            node.NodeClass = NodeClass.ReferenceType;

            // update node.
            UpdateNode(node, nodeId, browseName, attributes);

            // update reference type attributes.
            if ((attributes.SpecifiedAttributes & (uint)NodeAttributesMask.IsAbstract) != 0)
            {
                node.IsAbstract = attributes.IsAbstract;
            }

            if ((attributes.SpecifiedAttributes & (uint)NodeAttributesMask.Symmetric) != 0)
            {
                node.Symmetric = attributes.Symmetric;
            }

            if ((attributes.SpecifiedAttributes & (uint)NodeAttributesMask.InverseName) != 0)
            {
                node.InverseName = attributes.InverseName;
            }

            // update super type.
            if (superType != null)
            {
                node.SuperTypeId = superType.NodeId;
            }
            else
            {
                node.SuperTypeId = ReferenceTypeIds.NonHierarchicalReferences;
            }

            // return list of all nodes created.
            List<Node> nodes = new List<Node>();
            nodes.Add(node);
            return nodes;
        }
        #endregion

        #region Helper Methods
        /// <summary>
        /// Decides which hierarchy instances become real nodes: only those whose ModellingRuleId is
        /// Mandatory, Optional or ExposesItsArray. A child with any other rule, or none, is left
        /// out of the copy.
        /// </summary>
        private bool AddNodeBecauseOfModellingRule(InstanceNode instance)
        {
            return instance.ModellingRuleId == ObjectIds.ModellingRule_Mandatory ||
                instance.ModellingRuleId == ObjectIds.ModellingRule_Optional ||
                instance.ModellingRuleId == ObjectIds.ModellingRule_ExposesItsArray;
        }

        /// <summary>
        /// Turns the pruned type tree into new nodes. The entry keyed "" becomes root with rootId,
        /// other entries get ids derived from rootId or from CreateNodeId, and each gets
        /// ParentNodeId from its copied parent. References between copied entries are then
        /// recreated. root stays null if there is no "" entry.
        /// </summary>
        private List<Node> CopyNodesFromHierarchy(out InstanceNode root, FullyInstantiatedType type, NodeId rootId)
        {
            var nodeTable = new Dictionary<string, Node>();
            root = null;

            // make dirty copy of nodes from tree sorted by level.
            foreach (var kv in type.Hierarchy.OrderBy(item => item.Key.Count(c => c == '/')))
            {
                // Sorting by slash count orders "" (0) before "/A" (1) before "/A/B" (2), so a
                // parent is copied and has its final id before its children look it up.
                var instance = kv.Value.Node as InstanceNode;

                // check for a modeling rule.
                if (instance != null && !AddNodeBecauseOfModellingRule(instance))
                {
                    // A skipped instance is absent from nodeTable, so its children get no
                    // ParentNodeId from the lookup below, and references touching it are dropped
                    // later.
                    continue;
                }

                // Entries whose node is not an InstanceNode bypass the modelling rule check and
                // are copied.
                var copy = kv.Value.CreateNode();

                if (kv.Key == "")
                {
                    // The root takes the id the caller chose, not a generated one.
                    root = copy as InstanceNode;
                    copy.NodeId = rootId;
                }
                else if (rootId.IdType == IdType.String)
                {
                    // create a new node id when using string node ids.
                    var settings = NodeIdGenerationSettings;
                    var sb = new StringBuilder();

                    // For string ids, a child id is the root identifier followed by a delimiter
                    // and name for each path component. With root "Tank", FirstComponentDelimiter
                    // '.', ComponentDelimiter '/' and components Level and Alarm, the id is
                    // "Tank.Level/Alarm". If FirstComponentDelimiter is 0, ComponentDelimiter also
                    // goes before the first name.
                    sb.Append(rootId.Identifier);

                    var components = AbsoluteName.ToQualifiedNames(kv.Key);

                    for (int ii = 0; ii < components.Length; ii++)
                    {
                        if (ii == 0 && settings.FirstComponentDelimiter != 0)
                        {
                            sb.Append(settings.FirstComponentDelimiter);
                        }
                        else
                        {
                            sb.Append(settings.ComponentDelimiter);
                        }

                        sb.Append(components[ii].Name);
                    }

                    // The child id stays in the root's namespace.
                    copy.NodeId = new NodeId(sb.ToString(), rootId.NamespaceIndex);
                }
                else
                {
                    // For non-string root ids the child id is generated further down, once
                    // ParentNodeId is known.
                    copy.NodeId = null;
                }

                var localInstance = copy as InstanceNode;

                if (localInstance != null)
                {
                    // The parent key is everything before the last '/': "/A/B" yields "/A", and
                    // "/A" yields the root key "".
                    int index = kv.Key.LastIndexOf('/');

                    if (index >= 0)
                    {
                        Node parent;

                        if (nodeTable.TryGetValue(kv.Key.Substring(0, index), out parent))
                        {
                            localInstance.ParentNodeId = parent.NodeId;
                        }
                    }
                }

                if (copy.NodeId == null)
                {
                    // Uses the parent's already assigned id and the copied browse name, in the
                    // root's namespace.
                    copy.NodeId = CreateNodeId(localInstance.ParentNodeId, localInstance.BrowseName, localInstance.NodeClass, rootId.NamespaceIndex);
                }

                // ensure method decalaration is set.
                var method = copy as MethodNode;

                if (method != null)
                {
                    // A copied method keeps any existing declaration id; otherwise it points at
                    // the method node in the type it was copied from.
                    if (NodeId.IsNull(method.MethodDeclarationId))
                    {
                        method.MethodDeclarationId = kv.Value.Node.NodeId;
                    }
                }

                // save copied nod.
                nodeTable[kv.Key] = copy;
            }

            // copy forward references.
            foreach (var reference in type.References)
            {
                // Each type reference is recreated only when both its source and target paths were
                // copied. It is added on the target node, pointing at the source, with the
                // direction flag set to the opposite of IsInverse.
                if (reference.SourcePath != null)
                {
                    Node sourceNode = null;
                    if (nodeTable.TryGetValue(reference.SourcePath, out sourceNode))
                    {
                        if (reference.TargetPath != null)
                        {
                            Node targetNode = null;
                            if (nodeTable.TryGetValue(reference.TargetPath, out targetNode))
                            {
                                // check for a modeling rule.
                                if (!AddNodeBecauseOfModellingRule(targetNode as InstanceNode))
                                {
                                    continue;
                                }

                                targetNode.AddReference(
                                    reference.ReferenceTypeId,
                                    !reference.IsInverse,
                                    sourceNode.NodeId,
                                    false);
                            }
                        }
                    }
                }
            }

            // The caller gets every copy, root included, as a new list.
            return new List<Node>(nodeTable.Values);
        }

        /// <summary>
        /// Generates a unique NodeId.
        /// </summary>
        /// <param name="persistent">if set to <c>true</c> [persistent].</param>
        /// <returns></returns>
        protected NodeId CreateNodeId(bool persistent, ushort namespaceIndex)
        {
            var settings = NodeIdGenerationSettings;

            switch (settings.AutogeneratedIdType)
            {
                case IdType.Numeric:
                    {
                        // Post-increment: with NextNumericId at 1000, the id is 1000 and the
                        // counter on settings moves to 1001.
                        return new NodeId(settings.NextNumericId++, namespaceIndex);
                    }

                case IdType.String:
                    {
                        var guid = Guid.NewGuid();
                        return new NodeId(guid.ToString(), namespaceIndex);
                    }
            }

            return new NodeId(Guid.NewGuid(), namespaceIndex);
        }

        /// <summary>
        /// Generates a unique NodeId.
        /// </summary>
        /// <param name="parentNodeId">The parent node id.</param>
        /// <param name="browseName">Name of the browse.</param>
        /// <param name="nodeClass">The node class.</param>
        /// <param name="namespaceIndex">Index of the namespace.</param>
        /// <returns></returns>
        protected virtual NodeId CreateNodeId(NodeId parentNodeId, QualifiedName browseName, NodeClass nodeClass, ushort namespaceIndex)
        {
            // The base implementation ignores the parent, browse name and node class. Overriding
            // this method lets a subclass control generated ids for both CreateVariableNode and
            // CopyNodesFromHierarchy.
            return CreateNodeId(false, namespaceIndex);
        }
        #endregion

        #region INodeManager Members

        /// <summary>
        /// Starts up the node manager.
        /// </summary>
        public virtual void Startup()
        {
            // Entry and exit traces are written only when program-flow tracing is on; the exit
            // trace sits in finally so it is written even if the body throws.
            const string callbackFuncName = "Startup()";
            if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("=> BaseNodeManager." + callbackFuncName);
            }
            try
            {
                // Creates the sampling manager only if none exists, so repeated Startup calls keep
                // the same instance.
                if (m_samplingManager == null)
                {
                    m_samplingManager = new DataSamplingManager(m_server);
                }
            }
            finally
            {
                if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("<= BaseNodeManager." + callbackFuncName);
                }
            }
        }

        /// <summary>
        /// Shuts down the node manager.
        /// </summary>
        public virtual void Shutdown()
        {
            const string callbackFuncName = "Shutdown()";
            if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("=> BaseNodeManager." + callbackFuncName);
            }
            try
            {
                if (m_samplingManager != null)
                {
                    // Disposed and cleared, so a later Startup or session call builds a fresh
                    // DataSamplingManager.
                    m_samplingManager.Dispose();
                    m_samplingManager = null;
                }
            }
            finally
            {
                if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("<= BaseNodeManager." + callbackFuncName);
                }
            }
        }

        /// <summary>
        /// Called when a new session is created.
        /// </summary>
        /// <param name="session">The session.</param>
        public virtual void SessionOpened(Session session)
        {
            // Opening a session does nothing beyond the optional trace; a subclass can add work by
            // overriding.
            const string callbackFuncName = "SessionOpened()";
            if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("=> BaseNodeManager." + callbackFuncName);
            }
            try
            {
            }
            finally
            {
                if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("<= BaseNodeManager." + callbackFuncName);
                }
            }
        }

        /// <summary>
        /// Called when a session is activated.
        /// </summary>
        /// <param name="session">The session.</param>
        public virtual void SessionActivated(Session session)
        {
            const string callbackFuncName = "SessionActivated()";
            if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("=> BaseNodeManager." + callbackFuncName);
            }
            try
            {
                // Creates the sampling manager if the session is activated before Startup or after
                // Shutdown, so the forwarded call always has a target.
                if (m_samplingManager == null)
                {
                    m_samplingManager = new DataSamplingManager(m_server);
                }

                m_samplingManager.SessionActivated(session);
            }
            finally
            {
                if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("<= BaseNodeManager." + callbackFuncName);
                }
            }
        }

        /// <summary>
        /// Called when a session is closed.
        /// </summary>
        /// <param name="session">The session.</param>
        public virtual void SessionClosed(Session session)
        {
            const string callbackFuncName = "SessionClosed()";
            if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("=> BaseNodeManager." + callbackFuncName);
            }
            try
            {
                // Creates the sampling manager in the same way as SessionActivated before
                // forwarding the closed session.
                if (m_samplingManager == null)
                {
                    m_samplingManager = new DataSamplingManager(m_server);
                }

                m_samplingManager.SessionClosed(session);
            }
            finally
            {
                if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("<= BaseNodeManager." + callbackFuncName);
                }
            }
        }

        /// <summary>
        /// Gets the handle associated with a browse path target.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="view">The browse view.</param>
        /// <param name="nodeId">The node ID.</param>
        /// <param name="handle">The handle.</param>
        /// <returns>
        /// Good if it the target was found; Bad code otherwise.
        /// </returns>
        public virtual StatusCode GetBrowseHandle(RequestContext context, ViewHandle view, NodeId nodeId, out BrowseHandle handle)
        {
            // view is not consulted; the result depends only on nodeId.
            if (context == null) throw new ArgumentNullException("context");
            handle = null;

            if (IsNodeIdInvalid(nodeId))
            {
                return StatusCodes.BadNodeIdInvalid;
            }

            Node node = null;

            // Only the dictionary lookup runs inside m_lock; the handle is built afterwards from
            // the node that was found.
            lock (m_lock)
            {
                if (!m_nodes.TryGetValue(nodeId, out node))
                {
                    return StatusCodes.BadNodeIdUnknown;
                }
            }

            // Type 0 is the value used for nodes from m_nodes, as in GetNodeHandle; UserData
            // carries the Node itself and NodeData the node's own UserData.
            handle = new BrowseHandle(this, this, node.NodeId) { Type = 0, UserData = node, NodeData = node.UserData };
            return StatusCodes.Good;
        }

        /// <summary>
        /// Gets the handle associated with a browse view.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="view">The browse view.</param>
        /// <param name="handle">The handle.</param>
        /// <returns>
        /// Good if it the target was found; Bad code otherwise.
        /// </returns>
        public StatusCode GetViewHandle(RequestContext context, ViewDescription view, out ViewHandle handle)
        {
            handle = null;

            // set null if no view description provided by client
            // otherwise the view is unknown
            if (view == null)
            {
                // A null ViewDescription means no view and succeeds with a null handle; any
                // non-null view is rejected below, so this manager accepts no views.
                return StatusCodes.Good;
            }

            return StatusCodes.BadViewIdUnknown;
        }

        /// <summary>
        /// Gets the handle for an attribute to be read or written.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="nodeId">The node ID.</param>
        /// <param name="attributeId">The attribute ID.</param>
        /// <param name="handle">The handle.</param>
        /// <returns>
        /// Good if it the target was found; Bad code otherwise.
        /// </returns>
        public virtual StatusCode GetNodeHandle(RequestContext context, NodeId nodeId, uint attributeId, out NodeAttributeHandle handle)
        {
            handle = null;

            if (context == null) throw new ArgumentNullException("context");

            if (IsNodeIdInvalid(nodeId))
            {
                return StatusCodes.BadNodeIdInvalid;
            }

            lock (m_lock)
            {
                #region I/O

                NodeAttributeConfiguration configuration = null;

                // Configured attributes are checked first, keyed by node id and attribute id
                // together, so a configuration entry takes precedence over the hierarchy node for
                // that one attribute. The handle's Type and UserData come from the configuration.
                if (m_configuredNodes.TryGetValue(new NodeAttributeId(nodeId, attributeId), out configuration))
                {
                    handle = new NodeAttributeHandle(this, this, this, nodeId, attributeId) { Type = configuration.HandleType, UserData = configuration.HandleData, NodeData = configuration.Node?.UserData };

                    // The BrowseHandle is attached only when the configuration names a Node; an
                    // entry without one yields a handle with no BrowseHandle.
                    if (configuration.Node != null)
                    {
                        handle.BrowseHandle = new BrowseHandle(this, this, nodeId) { Type = 0, UserData = configuration.Node, NodeData = configuration.Node.UserData };
                    }

                    return StatusCodes.Good;
                }

                #endregion

                #region From hierarchy

                Node node = null;

                // Falls back to the hierarchy node, which gives the same kind of handle for every
                // attributeId, and carries a BrowseHandle built as in GetBrowseHandle.
                if (m_nodes.TryGetValue(nodeId, out node))
                {
                    handle = new NodeAttributeHandle(this, this, this, nodeId, attributeId) { Type = 0, UserData = node, NodeData = node.UserData, BrowseHandle = new BrowseHandle(this, this, node.NodeId) { Type = 0, UserData = node, NodeData = node.UserData } };
                    return StatusCodes.Good;
                }

                #endregion

                // return error.
                return StatusCodes.BadNodeIdUnknown;
            }
        }
        #endregion
    }
}
