using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    public partial class BaseNodeManager
    {
        #region Private Methods
        private void CollectInstanceDeclarations(RequestContext context, NodeId startingNodeId, string browsePath, FullyInstantiatedType type, Dictionary<NodeId, string> inverseHierarchy)
        {
            // Forward hierarchical references only, subtypes included. A NodeClassMask of 0
            // returns every node class.
            BrowseDescription browseDescription = new BrowseDescription
            {
                NodeId = startingNodeId,
                ReferenceTypeId = ReferenceTypeIds.HierarchicalReferences,
                BrowseDirection = BrowseDirection.Forward,
                IncludeSubtypes = true,
                ResultMask = 15,
                NodeClassMask = 0
            };

            List<FullyInstantiatedInstance> instancesToDrillInto = new List<FullyInstantiatedInstance>();

            foreach (var referenceDescription in Server.InternalClient.Browse(context: context, view: null, nodeToBrowse: browseDescription)) // will ignore remote nodes!
            {
                // Remote (absolute) targets cannot be cast to a local NodeId. HasSubtype targets
                // are type nodes, not instance declarations, so both are skipped.
                if (referenceDescription.NodeId.IsAbsolute ||
                    referenceDescription.ReferenceTypeId == ReferenceTypeIds.HasSubtype)
                    continue; // we do not want this...

                // we do not need to resolve the browse name - for instance declarations it is the ns0 (description from the declarations in the type)
                string browsePathSoFar = browsePath + "/" + referenceDescription.BrowseName.ToString();

                NodeId referencedNodeId = (NodeId)referenceDescription.NodeId;

                // headers (for the relative browse path (e.g. how can I get from this node to the next referenced one ))
                FullyInstantiatedReference fullyInstantiatedReference;

                // A node is added only once. It is skipped when its NodeId was already reached
                // through another path, or when its browse path is already taken, for example by
                // an overriding declaration added earlier from a subtype. Either way the reference
                // to it is still recorded below.
                if (!inverseHierarchy.ContainsKey(referencedNodeId) && // the node is in the point of view of the other instance 
                    !type.Hierarchy.ContainsKey(browsePathSoFar)) //... and the path was not already added (ex. in case of overriders during subtype adding)
                {
                    // new declaration

                    // reading the node 
                    // we are reading the complete node since we need for example the mandantory, optional, ...
                    // however - maybe browsename or displayname would do it if we only buld the instance declarations...
                    InstanceNode instance = Server.InternalClient.GetNodeAttributes(context, referencedNodeId, NodeClass.Unspecified) as InstanceNode;

                    // only mandatory and optional instance declarations are taken
                    if (NodeId.IsNull(instance?.ModellingRuleId) ||
                        (instance.ModellingRuleId != ObjectIds.ModellingRule_Mandatory
                        && instance.ModellingRuleId != ObjectIds.ModellingRule_Optional))
                        continue; // ignore other modelling rules

                    FullyInstantiatedInstance newHierarchyNode = new FullyInstantiatedInstance(browsePathSoFar, instance);

                    // The forward map (browse path to instance) and the inverse map (NodeId to
                    // browse path) are filled together, so CollectInstanceReferences can map any
                    // reached NodeId back to its path.
                    type.Hierarchy[browsePathSoFar] = newHierarchyNode;
                    inverseHierarchy[referencedNodeId] = browsePathSoFar;
                    instancesToDrillInto.Add(newHierarchyNode);
                }

                // The reference runs from the parent path to the child path. A reference that was
                // browsed in the inverse direction is stored with the inverse flag set.
                fullyInstantiatedReference = new FullyInstantiatedReference(browsePath, referenceDescription.ReferenceTypeId, !referenceDescription.IsForward, browsePathSoFar);
                // type may contain multiple references between same nodes --> we have to keep all of them 
                // the server will check if we may have such references in the function ValidateReference! 
                type.References.Add(fullyInstantiatedReference);// overwrite/ignore --> never same reference twice in following code
            }

            // The tree is walked breadth first. All children at one level are registered before
            // any of them is descended into, so the shortest browse path to a shared node is the
            // one that wins.
            foreach (FullyInstantiatedInstance instance in instancesToDrillInto)
            {
                CollectInstanceDeclarations(context, instance.Node.NodeId, instance.BrowsePath, type, inverseHierarchy); // will cons. hierarchy and inner references for this type.
            }
        }

        private StatusCode CollectInstanceReferences(RequestContext context, FullyInstantiatedType type, Dictionary<NodeId, string> inverseHierarchy)
        {
            foreach (FullyInstantiatedInstance item in type.Hierarchy.Values)
            {
                // Entries with no node are left out, because their references cannot be browsed.
                if (item.Node == null)
                    continue; // catch errors on lower level

                ContinuationPoint cp;
                // A browse can return a continuation point, so the node is browsed again until cp
                // is null. A bad status stops the loop for this node only.
                do
                {
                    var descriptions = new List<ReferenceDescription>();
                    if (Server.InternalClient.Browse(
                        context: context,
                        view: null,
                        0,
                        nodeToBrowse: new BrowseDescription
                        {
                            NodeId = item.Node.NodeId,
                            ReferenceTypeId = ReferenceTypeIds.References,
                            BrowseDirection = BrowseDirection.Both,
                            IncludeSubtypes = true,
                            ResultMask = 15,
                            NodeClassMask = 0
                        }, 
                        null,
                        descriptions,
                        out cp).IsBad())
                        break; // stop enumerating this node in case of error

                    foreach (var referenceDescription in descriptions)
                    {
                        if (referenceDescription.NodeId.IsAbsolute)
                            continue; // remote nodes - ignore - we do not want this...
                        // HasTypeDefinition and HasModellingRule point at type and rule nodes,
                        // which are outside the hierarchy, so they are not copied as inner
                        // references.
                        if (referenceDescription.ReferenceTypeId == ReferenceTypeIds.HasTypeDefinition ||
                            referenceDescription.ReferenceTypeId == ReferenceTypeIds.HasModellingRule) // headers - we also have to ignore these because the type def and declaration are listed...
                            continue;

                        string startingNodeBrowsePath;

                        // we are only interested in references between the nodes of the hierarchy. We only have to do so for the complete node manager model 
                        // all references to from nodes not in hierarchy are in the soubtype definition tree elsewhere!
                        if (!inverseHierarchy.TryGetValue((NodeId)referenceDescription.NodeId, out startingNodeBrowsePath)) // references to previous (top) hierarchy nodes (inheritance, subreferences or to that really do never have to be instantiated..)
                            continue;

                        FullyInstantiatedReference newReference = new FullyInstantiatedReference(item.BrowsePath, referenceDescription.ReferenceTypeId, !referenceDescription.IsForward, startingNodeBrowsePath);
                        // type may contain multiple references between same nodes --> we have to keep all of them 
                        // the server will check if we may have such references in the function ValidateReference! 
                        type.References.Add(newReference);
                    }
                } while (cp != null);
            }

            return StatusCodes.Good;
        }

        /// <summary>
        /// Builds the merged declaration tree for a type. It starts from the supertype tree, merges
        /// in the type's own declarations, then merges in the type trees of its mandatory Object
        /// and Variable children. Results are cached in the TypeManager, so each type is built
        /// once.
        /// </summary>
        private FullyInstantiatedType CreateFullyInstantiatedType(RequestContext context, NodeClass nodeClass, NodeId typeId)
        {
            // check if type already contained in temporary dictionary (already created by another instance) - exp. of initial building instance, beginning of om section needed in startAddress space building

            FullyInstantiatedType resultType = m_server.TypeManager.FindFullyInstantiatedType(typeId);
            // A cached tree is returned as is, and callers must copy it before they change it (see
            // CreateObjectNode).
            if (resultType != null)
                return resultType;

            // get the type
            TypeNode typeNode = Server.InternalClient.GetNodeAttributes(context, typeId, nodeClass) as TypeNode;
            if (typeNode == null)
                throw new InvalidOperationException($"TypeNode for type {typeId} not found!");

            // fill it up with the subtype

            if (typeNode.SuperTypeId != null)
            {
                // Recursion follows the supertype chain up to the root. The copy constructor is
                // used so that the supertype's cached tree is not changed by the merges below.
                resultType = new FullyInstantiatedType(CreateFullyInstantiatedType(context, typeNode.NodeClass, typeNode.SuperTypeId));
            }
            if (resultType == null) // root type
            {
                resultType = new FullyInstantiatedType();
            }
            // integrate self
            FullyInstantiatedType localType = BrowseInstanceDeclarations(context, typeNode);

            resultType.IntegrateSubtype(localType);

            // if instance declarations instances are instances themselves, they have again their tree with typedefinition and declarations
            // right meant for hierarchical subnodes only!
            foreach (var instanceDeclaration in localType.Hierarchy.Where(kv => !kv.Value.IsOptional && kv.Value.Node != null).Where(kv => (kv.Value.Node.NodeClass == NodeClass.Object || kv.Value.Node.NodeClass == NodeClass.Variable)))
            {
                if (instanceDeclaration.Value.Node is InstanceNode typeOwner)
                {
                    var referencedTypedefinitionTree = CreateFullyInstantiatedType(context, NodeClass.Unspecified, typeOwner.TypeDefinitionId);
                    resultType.IntegrateChild(instanceDeclaration.Key, referencedTypedefinitionTree, false);
                }
            }

            // The tree is registered only after it is fully built. Two mutually referencing types
            // would therefore recurse without end, because neither is cached before the other is
            // built.
            m_server.TypeManager.RegisterFullyInstantiatedType(typeId, resultType);

            return resultType;
        }
        #endregion

        #region BaseNodeManager Members
        /// <summary>
		/// Creates a new Object node.
		/// </summary>
		public ObjectNode CreateObject(RequestContext context,
            CreateObjectSettings settings
            )
        {
            NodeId nodeId = null;
            // AddNode builds the node, and any failure is thrown as a StatusException. The typed
            // lookup below can still yield null when the node is not a node of the expected class,
            // and null is then returned to the caller.
            var result = AddNode(context, settings.Settings, out nodeId);
            if (result.IsBad())
            {
                throw new StatusException(result);
            }

            ObjectNode objectNode = FindInMemoryNode(nodeId) as ObjectNode;
            if (objectNode != null)
            {
                if (!NodeId.IsNull(settings.ModellingRuleId))
                {
                    ((InstanceNode)objectNode).ModellingRuleId = settings.ModellingRuleId;
                }
                else
                {
                    // mandatory is not set, the objext is in the instance hierarchy --> if mandatory set, we can delete it - the child element must take over this rule then
                    ClearModellingRulesOfChildren(objectNode);
                }

                // notifier
                if (settings.NotifierParent != null)
                {
                    // SubscribeToEvents is set together with the HasNotifier reference, so the
                    // object can act as an event source for the notifier parent.
                    objectNode.EventNotifier |= EventNotifiers.SubscribeToEvents;
                    AddReference(context, nodeId, ReferenceTypeIds.HasNotifier, true, settings.NotifierParent, true);
                }

                //rest of the handling 
                objectNode.UserData = settings.NodeData;
                if (settings.ParentAsOwner)
                {
                    ((InstanceNode)objectNode).ParentNodeId = settings.ParentNodeId;
                }
            }
            return objectNode;
        }

        /// <summary>
        /// Children of a node created without a modelling rule lose their rules, so that instance
        /// nodes do not look like instance declarations. Every collected child is expected to be an
        /// InstanceNode.
        /// </summary>
        private void ClearModellingRulesOfChildren(Node node)
        {
            Dictionary<NodeId, Node> references = new();
            CollectChildren(node, references);
            foreach (Node item in references.Values)
            {
                (item as InstanceNode).ModellingRuleId = null;
            }
        }

        /// <summary>
        /// Creates a new Variable node.
        /// </summary>
        public VariableNode CreateVariable(RequestContext context,
            CreateVariableSettings settings
            )
        {
            NodeId nodeId = null;
            var result = AddNode(context, settings.Settings, out nodeId);
            if (result.IsBad())
            {
                throw new StatusException(result);
            }

            VariableNode variableNode = FindInMemoryNode(nodeId) as VariableNode;
            if (variableNode != null)
            {
                variableNode.UserData = settings.NodeData;
                if (!NodeId.IsNull(settings.ModellingRuleId))
                {
                    ((InstanceNode)variableNode).ModellingRuleId = settings.ModellingRuleId;
                }
                else
                {
                    // mandatory is not set, the objext is in the instance hierarchy --> if mandatory set, we can delete it - the child element must take over this rule then
                    ClearModellingRulesOfChildren(variableNode);
                }

                // value 
                if (settings.ValueData != null)
                {
                    SetVariableConfiguration(nodeId, settings.ValueType, settings.ValueData);
                }

                // ParentAsOwner
                if (settings.ParentAsOwner)
                {
                    ((InstanceNode)variableNode).ParentNodeId = settings.ParentNodeId;
                }
            }
            return variableNode;
        }

        /// <summary>
        /// Creates a new Method node.
        /// </summary>
        public MethodNode CreateMethod( RequestContext context,
            CreateMethodSettings settings)
        {
            NodeId nodeId = null;
            var result = AddNode(context, settings.Settings, out nodeId);
            if (result.IsBad())
            {
                throw new StatusException(result);
            }

            MethodNode methodNode = FindInMemoryNode(nodeId) as MethodNode;
            if (methodNode != null)
            {
                methodNode.UserData = settings.NodeData;
                if (!NodeId.IsNull(settings.ModellingRuleId))
                {
                    ((InstanceNode)methodNode).ModellingRuleId = settings.ModellingRuleId;
                }

                // InputArguments are optional
                if (settings.InputArguments != null)
                {
                    // When InputArguments are given, they are published as a HasProperty child
                    // named InputArguments, holding a one dimensional array of Argument values.
                    CreateVariableSettings inputArgumentParameterSettings = new CreateVariableSettings
                    {
                        ParentNodeId = methodNode.NodeId,
                        ReferenceTypeId = ReferenceTypeIds.HasProperty,
                        BrowseName = new QualifiedName("InputArguments"),
                        TypeDefinitionId = VariableTypeIds.PropertyType,
                        DataType = DataTypeIds.Argument,
                        ValueRank = ValueRanks.OneDimension,
                        AccessLevel = AccessLevels.CurrentRead,
                        Value = new Variant((IEnumerable<IEncodeable>)settings.InputArguments),
                        AccessRestrictions = settings.AccessRestrictions,
                    };
                    VariableNode inputArgumentParameterNode = CreateVariable(context, inputArgumentParameterSettings);

                    // if modelling rule is set for outhr mother method, we also have to set for the children
                    if (!NodeId.IsNull(settings.ModellingRuleId))
                    {
                        // A child of a method that has a modelling rule is made Mandatory.
                        // CreateVariable cleared its rule, because its own settings did not carry
                        // one.
                        inputArgumentParameterNode.ModellingRuleId = ObjectIds.ModellingRule_Mandatory;
                    }
                }

                // OutputArguments are optional
                if (settings.OutputArguments != null)
                {
                    CreateVariableSettings outputArgumentParameterSettings = new CreateVariableSettings
                    {
                        ParentNodeId = methodNode.NodeId,
                        ReferenceTypeId = ReferenceTypeIds.HasProperty,
                        BrowseName = new QualifiedName("OutputArguments"),
                        TypeDefinitionId = VariableTypeIds.PropertyType,
                        DataType = DataTypeIds.Argument,
                        ValueRank = ValueRanks.OneDimension,
                        AccessLevel = AccessLevels.CurrentRead,
                        Value = new Variant((IEnumerable<IEncodeable>)settings.OutputArguments),
                    };
                    VariableNode outputArgumentParameterNode = CreateVariable(context, outputArgumentParameterSettings);

                    // if modelling rule is set for outhr mother method, we also have to set for the children
                    if (!NodeId.IsNull(settings.ModellingRuleId))
                    {
                        outputArgumentParameterNode.ModellingRuleId = ObjectIds.ModellingRule_Mandatory;
                    }
                }

                if (settings.ParentAsOwner)
                {
                    ((InstanceNode)methodNode).ParentNodeId = settings.ParentNodeId;
                }
            }
            return methodNode;
        }

        /// <summary>
        /// Creates a new View node.
        /// </summary>
        public ViewNode CreateView(RequestContext context,
            CreateViewSettings settings
            )
        {
            NodeId nodeId = null;
            var result = AddNode(context, settings.Settings, out nodeId);
            if (result.IsBad())
            {
                throw new StatusException(result);
            }

            ViewNode viewNode = FindInMemoryNode(nodeId) as ViewNode;
            if (viewNode != null)
            {
                viewNode.UserData = settings.NodeData;

                // ParentAsOwner
                if (settings.ParentAsOwner)
                {
                    ((InstanceNode)viewNode).ParentNodeId = settings.ParentNodeId;
                }
            }
            return viewNode;
        }

        /// <summary>
        /// Creates a new ObjectType node.
        /// </summary>
        public ObjectTypeNode CreateObjectTypeNode(RequestContext context,
            CreateObjectTypeSettings settings
            )
        {
            NodeId nodeId = null;
            var result = AddNode(context, settings.Settings, out nodeId);
            if (result.IsBad())
            {
                throw new StatusException(result);
            }

            ObjectTypeNode objectTypeNode = FindInMemoryNode(nodeId) as ObjectTypeNode;
            if (objectTypeNode != null)
            {
                objectTypeNode.UserData = settings.NodeData;
            }
            return objectTypeNode;
        }

        /// <summary>
        /// Creates a new VariableType node.
        /// </summary>
        public VariableTypeNode CreateVariableTypeNode(RequestContext context,
            CreateVariableTypeSettings settings
            )
        {
            NodeId nodeId = null;
            var result = AddNode(context, settings.Settings, out nodeId);
            if (result.IsBad())
            {
                throw new StatusException(result);
            }

            VariableTypeNode variableTypeNode = FindInMemoryNode(nodeId) as VariableTypeNode;
            if (variableTypeNode != null)
            {
                variableTypeNode.UserData = settings.NodeData;
            }
            return variableTypeNode;
        }

        /// <summary>
        /// Creates a new DataType node.
        /// </summary>
        public DataTypeNode CreateDataTypeNode(RequestContext context,
            CreateDataTypeSettings settings
            )
        {
            NodeId nodeId = null;
            var result = AddNode(context, settings.Settings, out nodeId);
            if (result.IsBad())
            {
                throw new StatusException(result);
            }

            DataTypeNode dataTypeNode = FindInMemoryNode(nodeId) as DataTypeNode;
            if (dataTypeNode != null)
            {
                dataTypeNode.UserData = settings.NodeData;
            }

            var definitionSettings = settings.DataTypeDefinition;

            // A Structure subtype with no definition gets an empty StructureDefinitionSettings, so
            // that StructureFields can still return a collection for it. dataTypeNode is
            // dereferenced here without a null check.
            if (definitionSettings == null && dataTypeNode.SuperTypeId != null && Server.TypeManager.IsTypeOf(dataTypeNode.SuperTypeId, DataTypeIds.Structure))
            {
                definitionSettings = new StructureDefinitionSettings();
            }

            dataTypeNode.DataTypeDefinitionSettings = definitionSettings;

            if (definitionSettings is IStructureDefinitionSettings structureDefinitionSettings)
            {
                structureDefinitionSettings.DataTypeNode = dataTypeNode;
                structureDefinitionSettings.SuperTypeId = dataTypeNode.SuperTypeId;
            }

            if (dataTypeNode.DataTypeDefinitionSettings is StructureDefinitionSettings dataTypeDefinitionSettings)
            {
                dataTypeDefinitionSettings.DefinitionHelper ??= this;

                // Only a direct subtype of Union is marked as a union. A deeper subtype keeps the
                // default type.
                if (dataTypeNode.SuperTypeId == DataTypeIds.Union)
                    dataTypeDefinitionSettings.Type = StructureType.Union;
            }

            return dataTypeNode;
        }

        /// <summary>
        /// Creates a new ReferenceType node.
        /// </summary>
        public ReferenceTypeNode CreateReferenceTypeNode(RequestContext context,
            CreateReferenceTypeSettings settings
            )
        {
            NodeId nodeId = null;
            var result = AddNode(context, settings.Settings, out nodeId);
            if (result.IsBad())
            {
                throw new StatusException(result);
            }

            ReferenceTypeNode referenceTypeNode = FindInMemoryNode(nodeId) as ReferenceTypeNode;
            if (referenceTypeNode != null)
            {
                referenceTypeNode.UserData = settings.NodeData;
            }
            return referenceTypeNode;
        }

        /// <summary>
        /// Looks up the HasEncoding target named Default Binary. The encodingName parameter is not
        /// used in the path. Returns null on any failure or when no target is found, and returns
        /// the first target when there are several.
        /// </summary>
        public NodeId EncodingId(NodeId dataTypeId, QualifiedName encodingName)
        {
            var targets = new BrowsePathResult();
            var result = Server.InternalClient.Translate(
                Server.DefaultRequestContext,
                dataTypeId,
                new RelativePath
                {
                    Elements = new RelativePathElementCollection {
                        new RelativePathElement {
                            ReferenceTypeId = ReferenceTypeIds.HasEncoding,
                            TargetName = new QualifiedName("Default Binary"),
                            IsInverse = false },
                    }
                },
                0,
                targets
            );

            if (result.IsGood() && targets.StatusCode.IsGood() && targets.Targets != null && targets.Targets.Count > 0)
            {
                return (NodeId)targets.Targets[0].TargetId;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns a clone of the in-memory field list, so callers can change it freely. For a node
        /// not held in memory, the DataTypeDefinition attribute is read instead. Every other case
        /// returns an empty collection, never null.
        /// </summary>
        public StructureFieldDataSettingsCollection StructureFields(NodeId dataTypeId)
        {
            var node = FindInMemoryNode(dataTypeId);
            if (node != null)
            {
                var dataTypeNode = node as DataTypeNode;

                if (dataTypeNode != null)
                {
                    var definitionSettings = dataTypeNode.DataTypeDefinitionSettings;

                    if (definitionSettings != null)
                    {
                        if (definitionSettings is IStructureDefinitionSettings structureDataTypeDefinition)
                        {
                            return structureDataTypeDefinition.Fields.Clone() as StructureFieldDataSettingsCollection;
                        }
                    }
                }
            }
            else
            {
                ExtensionObject structureDefinition = Server.InternalClient.ReadAttribute<ExtensionObject>(Server.DefaultRequestContext, dataTypeId, Attributes.DataTypeDefinition, null);
                if (structureDefinition != null && (NodeId)structureDefinition.TypeId == DataTypeIds.StructureDefinition)
                {
                    var structure = structureDefinition.Body as StructureDefinitionDataType;
                    var fields = new StructureFieldDataSettingsCollection();
                    foreach (StructureFieldDataType field in structure.Fields)
                    {
                        var settings = (StructureFieldDataSettings)field;
                        if (field.IsOptional)
                        {
                            // In the structure kinds with subtyped values, the IsOptional flag on
                            // a field means that subtypes are allowed, not that the field may be
                            // absent. It is therefore turned into AllowSubtypes with IsOptional
                            // false.
                            if (structure.StructureType == StructureType.StructureWithSubtypedValues
                                || structure.StructureType == StructureType.UnionWithSubtypedValues)
                            {
                                settings.IsOptional = false;
                                settings.AllowSubtypes = true;
                            }
                        }

                        fields.Add(settings);
                    }

                    return fields;
                }
            }
            return new StructureFieldDataSettingsCollection();
        }

        private void UpdateNode(Node node, NodeId nodeId, QualifiedName browseName, NodeAttributes attributes)
        {
            // A null nodeId makes a fresh id in the default namespace, derived from the browse
            // name and the node class read from the attributes.
            node.NodeId = NodeId.IsNull(nodeId) ? CreateNodeId(null, browseName, NodeClassFromAttributes(attributes), DefaultNamespaceIndex) : nodeId;
            node.BrowseName = browseName;
            // DisplayName defaults to the browse name text and is replaced only when the
            // DisplayName bit is set in SpecifiedAttributes.
            node.DisplayName = node.BrowseName.Name;
            if ((attributes.SpecifiedAttributes & (uint)NodeAttributesMask.DisplayName) != 0)
            {
                node.DisplayName = attributes.DisplayName;
            }
            if ((attributes.SpecifiedAttributes & (uint)NodeAttributesMask.Description) != 0)
            {
                node.Description = attributes.Description;
            }
            if ((attributes.SpecifiedAttributes & (uint)NodeAttributesMask.WriteMask) != 0)
            {
                node.WriteMask = attributes.WriteMask;
            }
            if ((attributes.SpecifiedAttributes & (uint)NodeAttributesMask.UserWriteMask) != 0)
            {
                // UserWriteMask, when specified, is written into WriteMask as well, so when both
                // bits are set the user mask is the one that remains.
                node.WriteMask = attributes.UserWriteMask;
            }
            if ((attributes.SpecifiedAttributes & (uint)NodeAttributesMask.AccessRestrictions) != 0)
            {
                // AccessRestrictions is narrowed to ushort, so only the low 16 bits of the
                // supplied value are kept on the node.
                node.AccessRestrictions = (ushort)attributes.AccessRestrictions.Value;
            }
            if ((attributes.SpecifiedAttributes & (uint)NodeAttributesMask.RolePermissions) != 0)
            {
                node.RolePermissions = attributes.RolePermissions;
                // raw
                if (RolePermissionsEvaluated && attributes.RolePermissions != null && attributes.RolePermissions.Count > 0)
                {
                    node.IRolePermissions = RolePermissions.Evaluate(node.RolePermissions, Server.EffectiveRoleConfigurations);
                }
            }
        }
        private List<Node> CreateObjectNode(RequestContext context, BrowseHandle parent, NodeId referenceTypeId, NodeId typeDefinitionId, NodeId nodeId, QualifiedName browseName, ObjectAttributes attributes, IList<string> optionalBrowsePaths, IList<SubtypeOverride> subtypeOverrides)
        {
            if (NodeId.IsNull(typeDefinitionId))
            {
                typeDefinitionId = ObjectTypeIds.BaseObjectType;
            }

            // This is the cached shared tree, and it is copied on the next line before the
            // optional and override edits change it.
            FullyInstantiatedType stagedTypeHierarchy = CreateFullyInstantiatedType(context, NodeClass.ObjectType, typeDefinitionId);

            // ... will only work if our hierarchy is built in time -> may not be if other server nodemanager...

            stagedTypeHierarchy = new FullyInstantiatedType(stagedTypeHierarchy);

            // refine instance - add optional nodes
            if (optionalBrowsePaths?.Count > 0)
                KeepOptionalNodes(context, optionalBrowsePaths, stagedTypeHierarchy);

            // overrides related to SubTypeInstances
            if (subtypeOverrides != null)
                AddSubtypeOverridesNodes(context, subtypeOverrides, stagedTypeHierarchy);

            // remove remaining optional nodes
            stagedTypeHierarchy.RemoveOptionals();

            // copy nodetree from description
            InstanceNode rootInstance;
            if (NodeId.IsNull(nodeId))
            {
                var parentNodeManager = parent?.NodeId;

                // choose the namespace index of the parent in case of being one of the nodemanagers 
                // otherwise the default instance namespace (maybe namespace from model.xml or from custom name space) information
                ushort instanceNamespace = parentNodeManager != null && NamespaceIndexes.Contains(parentNodeManager.NamespaceIndex) ? parentNodeManager.NamespaceIndex : DefaultNamespaceIndex;

                // create node ID for the newly created node
                nodeId = CreateNodeId(
                    parent?.NodeId,
                    browseName,
                    NodeClass.Object,
                    instanceNamespace);
            }

            // create node tree
            var newNodes = CopyNodesFromHierarchy(out rootInstance, stagedTypeHierarchy, nodeId);

            // get specific instance configuration
            var objectNode = (ObjectNode)rootInstance;

            // set the new node id
            UpdateNode(objectNode, nodeId, browseName, attributes);
            if ((attributes.SpecifiedAttributes & (uint)NodeAttributesMask.EventNotifier) != 0)
            {
                objectNode.EventNotifier = attributes.EventNotifier;
            }

            // set the owner reference
            if (parent != null)
            {
                // The parent link is stored on the new object as an inverse reference from it to
                // the parent.
                objectNode.AddReference(referenceTypeId, true, parent.NodeId, false);
            }

            return newNodes;
        }
        #endregion
    }
}
