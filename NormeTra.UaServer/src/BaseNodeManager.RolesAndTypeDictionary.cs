/*
 * Sets up role-based security and data type dictionaries for the namespaces this node manager
 * owns. EvaluateNamespaceMetaDataAndRoles first grants fixed permissions and access restrictions
 * to this manager's role nodes under the server RoleSet. It then reads each owned
 * NamespaceMetadata node through EvaluateNamespaceMetaDataOfModel into per-namespace-index default
 * dictionaries, and finishes with EvaluateRolePermissions, which resolves each node's permission
 * collection against the server's role configuration. On the type side, CreateTypeDictionary must
 * run before CreateGenericDataType for a schema URI: it creates the binary and XML dictionary
 * variables and keeps a SchemaBuilder in m_dictionaries. CreateGenericDataType adds a type to that
 * builder, creates its DataType, EnumValues and encoding nodes (via AddEncoding), and re-uploads
 * both dictionaries, all while holding InMemoryNodeLock.
 */
namespace NormeTra.UaServer
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Linq;

    using NormeTra.UaBase;
    #endregion

    /// <summary>
    /// The base class for all memory based node managers.
    /// </summary>
    public partial class BaseNodeManager : IDisposable, IObjectMappingManager, IUserAccessManager, IAdvancedNodeManager, IEventManagerEx, IEventManager, INotifierManagerCallback, IConditionMethods, IAlarmConditionMethods, IAcknowledgeableConditionMethods, IShelvedStateMachineMethods, IHistoryReadDataManager, IHistoryUpdateDataManager, IHistoryReadEventManager, IHistoryUpdateEventManager, IIOManager, IMethodManager, IModelManager, INodeAccessInfoFactory, INodeManagementManager, IDefinitionHelper, INodeManagerEx, INodeManager
    {
        /// <summary>
        /// Reads the DefaultAccessRestrictions and DefaultRolePermissions properties of one
        /// NamespaceMetadata node and stores them under that node's namespace index. It then links
        /// a NamespaceMetadataModel to the node. It writes into m_defaultAccessRestrictions and
        /// m_defaultRolePermissions without allocating them, so the caller must create both
        /// dictionaries first, as EvaluateNamespaceMetaDataAndRoles does.
        /// </summary>
        private void EvaluateNamespaceMetaDataOfModel(NodeId namespaceMataDataId)
        {
            //Find a Property by Browsename
            NodeId getPropertyid(NormeTra.UaBase.NodeId parentId, string browseName)
            {
                // Translates a one-hop forward HasProperty browse path from parentId to the
                // property with the given browse name, using the server's internal client.
                NormeTra.UaBase.BrowsePathResult browsePathReslult = new BrowsePathResult();
                NormeTra.UaBase.StatusCode status = Server.InternalClient.Translate(Server.DefaultRequestContext, parentId, new RelativePath()
                {
                    Elements = new RelativePathElementCollection{
                               new RelativePathElement(){ IsInverse = false, ReferenceTypeId = ReferenceTypeIds.HasProperty, TargetName = new QualifiedName( browseName ) }}
                }, 0, browsePathReslult);

                // A property counts as found only when the call, the path result and the target
                // count all agree. Zero matches or several matches both yield null, so the
                // property is treated as absent.
                if (status.IsGood() && browsePathReslult.StatusCode.IsGood() && browsePathReslult.Targets.Count == 1)
                {
                    return (NodeId)browsePathReslult.Targets[0].TargetId;
                }
                return null;
            }

            if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall) TraceBase<TraceServerModuleInfo>.InterfaceCall($"=> BaseNodeManager.EvaluateNamespaceMetaDataOfModel({namespaceMataDataId})");

            try
            {
                //Evaluate Access Rights
                var accessRestrictionIds = getPropertyid(namespaceMataDataId, "DefaultAccessRestrictions");
                var rolePermissionIds = getPropertyid(namespaceMataDataId, "DefaultRolePermissions");

                // With neither property present, the method leaves here, so no
                // NamespaceMetadataModel is linked for this namespace either; the finally block
                // still writes the exit trace.
                if (accessRestrictionIds == null && rolePermissionIds == null)
                {
                    return;
                }

                if (accessRestrictionIds != null)
                {
                    if (TraceBase<TraceServerModuleInfo>.IncludeData) TraceBase<TraceServerModuleInfo>.Data($"DefaultAccessRestrictions found for {namespaceMataDataId}");
                    // The value is read by a separate read call. An earlier Translate success does
                    // not guarantee this read is good, which is why the status is checked below.
                    var values = Server.InternalClient.Read(Server.DefaultRequestContext, TimestampsToReturn.Neither,
                        new ReadValueIdCollection{
                                                            new ReadValueId(){ AttributeId = Attributes.Value, NodeId = accessRestrictionIds }});
                    // A bad or null value stores nothing. The caller decides whether to evaluate a
                    // namespace by checking for this dictionary key, so such a namespace is
                    // evaluated again on a later call.
                    if (values[0].StatusCode.IsGood() && values[0].WrappedValue.IsNull == false)
                    {
                        // The value may arrive already typed as the enum or as a plain number. In
                        // the number case it is converted with ToUInt16 and cast to
                        // AccessRestrictionType, so the numeric flags carry over unchanged.
                        if (values[0].Value is AccessRestrictionType)
                        {
                            var arType = (AccessRestrictionType)values[0].Value;
                            // Keyed by namespace index, so a second metadata node in the same
                            // namespace would overwrite the earlier entry.
                            m_defaultAccessRestrictions[namespaceMataDataId.NamespaceIndex] = arType;
                        }
                        else
                        {
                            m_defaultAccessRestrictions[namespaceMataDataId.NamespaceIndex] = (AccessRestrictionType)values[0].WrappedValue.ToUInt16();
                        }
                        if (TraceBase<TraceServerModuleInfo>.IncludeData) TraceBase<TraceServerModuleInfo>.Data("DefaultAccessRestrictions set");
                    }
                }
                if (rolePermissionIds != null)
                {
                    if (TraceBase<TraceServerModuleInfo>.IncludeData) TraceBase<TraceServerModuleInfo>.Data($"DefaultRolePermissions found for {namespaceMataDataId}");
                    var values = Server.InternalClient.Read(Server.DefaultRequestContext, TimestampsToReturn.Neither,
                                     new ReadValueIdCollection
                                     {
                                         new ReadValueId
                                         {
                                             AttributeId = Attributes.Value,
                                             NodeId = rolePermissionIds
                                         }
                                     });
                    if (values[0].StatusCode.IsGood() && values[0].WrappedValue.IsNull == false)
                    {
                        // The value may be a typed RolePermissionTypeCollection or a raw
                        // ExtensionObject array. The array is unwrapped through GetArray, and both
                        // paths are evaluated against Server.EffectiveRoleConfigurations into an
                        // IRolePermissions.
                        RolePermissionTypeCollection col = values[0].Value as RolePermissionTypeCollection;
                        if (col != null)
                        {
                            m_defaultRolePermissions[namespaceMataDataId.NamespaceIndex] = RolePermissions.Evaluate(col, Server.EffectiveRoleConfigurations);
                        }
                        else
                        {
                            // If the value is neither shape, no entry is stored for this
                            // namespace, although the trace below still reports it as set.
                            var exObjects = values[0].Value as ExtensionObject[];
                            if (exObjects != null)
                                m_defaultRolePermissions[namespaceMataDataId.NamespaceIndex] =
                                    RolePermissions.Evaluate(ExtensionObject.GetArray<RolePermissionType>(exObjects),
                                        Server.EffectiveRoleConfigurations);
                        }

                        if (TraceBase<TraceServerModuleInfo>.IncludeData) TraceBase<TraceServerModuleInfo>.Data("DefaultRolePermissions set");
                    }
                }

                // These traces repeat the two conditions tested below, only to log why the model
                // would be skipped.
                if (TraceBase<TraceServerModuleInfo>.IncludeInfo)
                {
                    if (DisableMappingNamespaceMetadata)
                    {
                        TraceBase<TraceServerModuleInfo>.Info("NamespaceMetadataModel not created. DisableMappingNamespaceMetadata is 'true'");
                    }
                    if (GetNodeUserData(namespaceMataDataId) != null)
                    {
                        TraceBase<TraceServerModuleInfo>.Info($"NamespaceMetadataModel not created. UserData at {namespaceMataDataId} was set before.");
                    }
                }
                // A model is linked only when mapping is enabled and no user data is attached to
                // the metadata node yet, so a node already linked elsewhere is left alone. The
                // model dictionary is created on first use.
                if (!DisableMappingNamespaceMetadata && GetNodeUserData(namespaceMataDataId) == null)
                {
                    if (m_namespaceMetaData == null)
                    {
                        m_namespaceMetaData = new Dictionary<ushort, NamespaceMetadataModel>();
                    }
                    try
                    {
                        NamespaceMetadataModel meta = new NamespaceMetadataModel(Server);
                        // Linking is done before the model is recorded, so a failed link leaves no
                        // entry in m_namespaceMetaData.
                        LinkModelToNode(namespaceMataDataId, meta, null, null, 1000.0, true);
                        m_namespaceMetaData[namespaceMataDataId.NamespaceIndex] = meta;
                        // This return still runs the finally block, so the exit trace is written
                        // on this path as well.
                        return;
                    }
                    catch (Exception ex)
                    {
                        // Linking failures are only traced, not rethrown, so the caller goes on
                        // with the next namespace.
                        if (TraceBase<TraceServerModuleInfo>.IncludeError)
                            TraceBase<TraceServerModuleInfo>.Error(ex, "Unexpected error on Linking NamespaceMetaData");
                    }
                }
            }
            finally
            {
                if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall) TraceBase<TraceServerModuleInfo>.InterfaceCall("<= BaseNodeManager.EvaluateNamespaceMetaDataOfModel");
            }
        }

        /// <summary>
        /// Evaluates the roles.
        /// </summary>
        protected void EvaluateNamespaceMetaDataAndRoles()
        {
            //Set the Access Rights for every root-node in the role-set
            List<ReferenceDescription> roleNodes = Server.InternalClient.Browse(
                Server.DefaultRequestContext,
                null,
                new BrowseDescription
                {
                    NodeId = ObjectIds.Server_ServerCapabilities_RoleSet,
                    ReferenceTypeId = ReferenceTypeIds.HierarchicalReferences,
                    IncludeSubtypes = true,
                    NodeClassMask = (uint)NodeClass.Object,
                    ResultMask = (uint)BrowseResultMask.All
                });
            // Permission set for the role nodes: SecurityAdmin may browse, read, read role
            // permissions and call methods.
            var SecurityAdminPermissions = new RolePermissionTypeCollection { new RolePermissionType {
                RoleId = ObjectIds.WellKnownRole_SecurityAdmin,
                Permissions = PermissionTypeDataType.Browse |
                PermissionTypeDataType.ReadRolePermissions |
                PermissionTypeDataType.Read |
                PermissionTypeDataType.Call
            } };

            // Same SecurityAdmin grant plus browse-only access for Anonymous. It is also applied
            // to each metadata node's DefaultRolePermissions property further down.
            var ConfigureAccessAdminPermissions = new RolePermissionTypeCollection { new RolePermissionType {
                RoleId = ObjectIds.WellKnownRole_SecurityAdmin,
                Permissions = PermissionTypeDataType.Browse |
                PermissionTypeDataType.ReadRolePermissions |
                PermissionTypeDataType.Read |
                PermissionTypeDataType.Call
                },

            new RolePermissionType{
                RoleId = ObjectIds.WellKnownRole_Anonymous,
                Permissions = PermissionTypeDataType.Browse
                }
            };

            // Records whether at least one role node of this manager was found, which decides the
            // LinkUnconfiguredRoles call below.
            bool RoleRecolvedAnyNode = false;
            //build list of Nodes with SecurityAdmin-Permission grant
            foreach (ReferenceDescription description in roleNodes)
            {
                // Only role nodes outside namespace 0, typed RoleType and owned by this manager
                // are touched, so the standard roles and other managers' roles keep their
                // settings.
                if (description.NodeId.NamespaceIndex != 0 && description.TypeDefinition == ObjectTypeIds.RoleType && NamespaceIndexes.Contains(description.NodeId.NamespaceIndex))
                {
                    RoleRecolvedAnyNode = true;
                    // Each role node receives two permission sets and two access restrictions,
                    // each pair told apart only by the boolean argument passed to the setter.
                    SetNodePermissions((NodeId)description.NodeId, SecurityAdminPermissions, true);
                    SetNodePermissions((NodeId)description.NodeId, ConfigureAccessAdminPermissions, false);

                    SetNodeAccessRestriction((NodeId)description.NodeId, AccessRestrictionType.EncryptionRequired, true);
                    SetNodeAccessRestriction((NodeId)description.NodeId, AccessRestrictionType.None, false);
                }
            }

            if (RoleRecolvedAnyNode)
            {
                // Called only when this manager contributed a role node, so managers without roles
                // do not trigger it.
                Server.LinkUnconfiguredRoles();
            }


            //default behavior, declare namespace default RolePermissions
            //browse for every Namespace Root node (via Server->Namespaces), that hat an associated NamespaceMatadata node
            //process DefaultAccessRestrictions and DefaultRolePermissions of NamespaceMetadata

            // first, map default RolePermissions of the namespaceMetaData
            var browseNamespaces = Server.InternalClient.Browse(Server.DefaultRequestContext, null,
                new BrowseDescription()
                {
                    BrowseDirection = BrowseDirection.Forward,
                    IncludeSubtypes = true,
                    NodeId = NormeTra.UaBase.ObjectIds.Server_Namespaces,
                    ReferenceTypeId = ReferenceTypeIds.HierarchicalReferences,
                    ResultMask = (uint)BrowseResultMask.All
                });

            // Children of Server_Namespaces typed NamespaceMetadataType whose own node id lies in
            // a namespace owned by this manager; metadata nodes of other managers are ignored.
            List<NodeId> namespaceNodeMetaDataIds = new List<NodeId>();

            foreach (var referenceDescription in browseNamespaces)
            {
                if (referenceDescription.TypeDefinition == ObjectTypeIds.NamespaceMetadataType
                    && m_namespaceIndexes.Contains(referenceDescription.NodeId.NamespaceIndex))
                {
                    namespaceNodeMetaDataIds.Add((NodeId)referenceDescription.NodeId);
                }
            }

            // Both default dictionaries are created together, keyed off the access-restriction
            // one, because EvaluateNamespaceMetaDataOfModel writes into both without checking.
            if (m_defaultAccessRestrictions == null)
            {
                m_defaultAccessRestrictions = new Dictionary<ushort, AccessRestrictionType>();
                m_defaultRolePermissions = new Dictionary<ushort, IRolePermissions>();
            }
            foreach (var namespaceMataDataId in namespaceNodeMetaDataIds)
            {
                // Namespaces already holding an access-restriction entry are skipped on repeated
                // calls. One whose metadata has only DefaultRolePermissions never gets such an
                // entry and is evaluated again each time.
                if (!m_defaultAccessRestrictions.ContainsKey(namespaceMataDataId.NamespaceIndex))
                {
                    // Also restricts the metadata node's DefaultRolePermissions property to the
                    // SecurityAdmin and Anonymous permission set built above.
                    EvaluateNamespaceMetaDataOfModel(namespaceMataDataId);
                    //set permissions of the DefaultRolePermissions property
                    SetNodePermissions(namespaceMataDataId, "DefaultRolePermissions",
                        ConfigureAccessAdminPermissions, false);
                }
            }
            // Runs last, after all the permission changes above, so nodes whose permissions are
            // not yet resolved get their evaluated form.
            EvaluateRolePermissions();
        }

        /// <summary>
        /// Evaluates the role permissions.
        /// </summary>
        public virtual void EvaluateRolePermissions()
        {
            // Resolves each node's RolePermissions collection into an IRolePermissions against
            // Server.EffectiveRoleConfigurations and stores it on the node.
            if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall) TraceBase<TraceServerModuleInfo>.InterfaceCall("=> BaseNodeManager.EvaluateRolePermissions");

            try
            {
                // Cache keyed by collection, so nodes whose collections match as dictionary keys
                // share one evaluated result instead of each calling Evaluate.
                Dictionary<RolePermissionTypeCollection, IRolePermissions> shortHands = new Dictionary<RolePermissionTypeCollection, IRolePermissions>();

                foreach (KeyValuePair<NodeId, Node> pair in m_nodes)
                {
                    Node node = pair.Value;

                    // Nodes without role permissions, and nodes already resolved, are skipped. A
                    // node whose permissions change is evaluated again only after its
                    // IRolePermissions is cleared.
                    if (!node.IsRolePermissionsSet || node.IRolePermissions != null)
                    {
                        continue;
                    }

                    IRolePermissions iRolePermissions;

                    if (!shortHands.TryGetValue(node.RolePermissions, out iRolePermissions))
                    {
                        iRolePermissions = RolePermissions.Evaluate(node.RolePermissions,
                            Server.EffectiveRoleConfigurations);

                        shortHands.Add(node.RolePermissions, iRolePermissions);
                    }

                    node.IRolePermissions = iRolePermissions;
                }
                // Set only after every node was processed. If Evaluate throws, the flag stays
                // unchanged while the finally block still traces the exit.
                RolePermissionsEvaluated = true;
            }
            finally
            {
                if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall) TraceBase<TraceServerModuleInfo>.InterfaceCall("<= BaseNodeManager.EvaluateRolePermissions");
            }
        }

        /// <summary>
        /// Creates a dictionary for data types.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="settings">The settings.</param>
        /// <returns>The SchemaBuilder for the namespace.</returns>
        public SchemaBuilder CreateTypeDictionary(RequestContext context, CreateTypeDictionarySettings settings)
        {
            // Creates the binary and XML DataTypeDictionary variables for one schema namespace URI
            // and registers a SchemaBuilder for it. CreateGenericDataType can then find the
            // builder by that URI.
            if (settings == null) throw new ArgumentNullException("settings");

            // The lock also guards m_dictionaries, which CreateGenericDataType reads under the
            // same lock.
            lock (InMemoryNodeLock)
            {
                // allocate mapping.
                if (m_dictionaries == null)
                {
                    m_dictionaries = new Dictionary<string, SchemaBuilder>();
                }

                // check if a dictionary with the same Namespace URI already exists.
                if (m_dictionaries.ContainsKey(settings.NamespaceUriForSchema))
                {
                    // Each schema namespace URI may have only one dictionary, so a second call
                    // with the same NamespaceUriForSchema fails instead of replacing the builder.
                    throw new ArgumentException("A dictionary with the same Namespace URI already exists.", "settings");
                }

                // determine the namespace index
                string uri = (String.IsNullOrEmpty(settings.NamespaceUriForNodes)) ? NamespaceUris[0] : settings.NamespaceUriForNodes;
                // The node namespace defaults to this manager's first namespace URI. If the URI is
                // already in the server table, its index must belong to this manager; if it is not
                // there, it is added.
                int nsIndex = Server.NamespaceUris.IndexOf(uri);

                if (nsIndex >= 0)
                {
                    if (!NamespaceIndexes.Contains((ushort)nsIndex))
                    {
                        // The URI is known to the server but its index is not in this manager's
                        // NamespaceIndexes, so nodes cannot be created there.
                        throw new ArgumentException("The NamespaceUri already belongs to another NodeManager.", "settings");
                    }
                }

                else
                {
                    // add a new namespace
                    nsIndex = AddNamespaceUri(uri);
                }

                // initialize the schema builder.
                SchemaBuilder builder = new SchemaBuilder(uri, settings.NamespaceUriForSchema);

                // create dictionary description for the binary schema.
                CreateVariableSettings variable = new CreateVariableSettings
                {
                    ParentNodeId = ObjectIds.OPCBinarySchema_TypeSystem,
                    ReferenceTypeId = ReferenceTypeIds.HasComponent,
                    RequestedNodeId = new NodeId(settings.BinaryDictionaryNodeId.IdType, settings.BinaryDictionaryNodeId.Identifier, (ushort)nsIndex),
                    BrowseName = settings.BrowseName,
                    AccessLevel = AccessLevels.CurrentRead,
                    DataType = DataTypeIds.ByteString,
                    ValueRank = ValueRanks.Scalar,
                    MinimumSamplingInterval = 0,
                    Historizing = false,
                    TypeDefinitionId = VariableTypeIds.DataTypeDictionaryType,
                    OptionalBrowsePaths = new string[] { "NamespaceUri" }
                };

                // The binary dictionary goes under OPCBinarySchema_TypeSystem. Its requested id
                // keeps the identifier type and identifier from settings but takes the resolved
                // index; for example, identifier 7 with index 3 becomes a node id 7 in namespace
                // 3.
                VariableNode node = CreateVariable(context, variable);

                // set namespace uri.
                SetVariableDefaultValue(node.NodeId, "NamespaceUri", settings.NamespaceUriForSchema);
                
                // update builder.
                builder.BinaryDictionaryId = node.NodeId;

                // create dictionary description for the xml schema.
                variable = new CreateVariableSettings
                {
                    ParentNodeId = ObjectIds.XmlSchema_TypeSystem,
                    ReferenceTypeId = ReferenceTypeIds.HasComponent,
                    RequestedNodeId = new NodeId(settings.XmlDictionaryNodeId.IdType, settings.XmlDictionaryNodeId.Identifier, (ushort)nsIndex),
                    BrowseName = settings.BrowseName,
                    AccessLevel = AccessLevels.CurrentRead,
                    DataType = DataTypeIds.ByteString,
                    ValueRank = ValueRanks.Scalar,
                    MinimumSamplingInterval = 0,
                    Historizing = false,
                    TypeDefinitionId = VariableTypeIds.DataTypeDictionaryType,
                    OptionalBrowsePaths = new string[] { "NamespaceUri" }
                };

                // The XML dictionary is created the same way, under XmlSchema_TypeSystem, from
                // XmlDictionaryNodeId.
                node = CreateVariable(context, variable);

                // set namespace uri.
                SetVariableDefaultValue(node.NodeId, "NamespaceUri", settings.NamespaceUriForSchema);
                // update builder.
                builder.XmlDictionaryId = node.NodeId;
                // save builder in map.
                m_dictionaries.Add(settings.NamespaceUriForSchema, builder);

                // The builder is stored only after both dictionary nodes exist and carry their
                // ids, so later type additions can upload into both.
                return builder;
            }
        }

        /// <summary>
        /// Creates a generic data type node.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="dataType">Type of the data.</param>
        /// <param name="namespaceIndex">Index of the namespace.</param>
        public void CreateGenericDataType(RequestContext context, GenericDataType dataType, ushort namespaceIndex)
        {
            // validate parameters.
            if (dataType == null) throw new ArgumentNullException("dataType");
            // Adds one structure or enumeration type to the dictionaries and creates its DataType
            // node, EnumValues property and encodings. The dictionary for dataType.Name.Namespace
            // must have been created beforehand.
            if (dataType.Name == null) throw new ArgumentException("A data type name must be provided.", "dataType");
            // The index must address an entry of the context's namespace table; with 3 URIs only
            // indexes 0 to 2 pass.
            if (context.NamespaceUris.Count <= namespaceIndex) throw new ArgumentOutOfRangeException("A valid namespace index must be provided.", "namespaceIndex");

            // The type's own ids are rebuilt with this URI, so whatever namespace they carried
            // before is replaced.
            string namespaceUri = context.NamespaceUris[namespaceIndex];

            // normalize the type ids.
            ExpandedNodeId dataTypeId = null;
            ExpandedNodeId binaryEncodingId = null;
            ExpandedNodeId xmlEncodingId = null;

            List<IEncodeable> enumValues = null;

            var structureType = dataType as GenericStructureDataType;

            if (structureType != null)
            {
                // Each id keeps its identifier type and identifier, gains this namespace URI, and
                // is written back into the passed-in type object as well as into the local copy. A
                // null id stays null.
                dataTypeId = structureType.DataTypeId = (structureType.DataTypeId != null) ? new ExpandedNodeId(structureType.DataTypeId.IdType, structureType.DataTypeId.Identifier, namespaceUri) : null;
                binaryEncodingId = structureType.BinaryEncodingNodeId = (structureType.BinaryEncodingNodeId != null) ? new ExpandedNodeId(structureType.BinaryEncodingNodeId.IdType, structureType.BinaryEncodingNodeId.Identifier, namespaceUri) : null;
                xmlEncodingId = structureType.XmlEncodingNodeId = (structureType.XmlEncodingNodeId != null) ? new ExpandedNodeId(structureType.XmlEncodingNodeId.IdType, structureType.XmlEncodingNodeId.Identifier, namespaceUri) : null;
            }
            else
            {
                // For enumerations, each member's name and value become an EnumValueType entry for
                // the EnumValues property created below.
                var enumeratedType = dataType as GenericEnumeratedDataType;

                if (enumeratedType != null)
                {
                    dataTypeId = enumeratedType.DataTypeId = (enumeratedType.DataTypeId != null) ? new ExpandedNodeId(enumeratedType.DataTypeId.IdType, enumeratedType.DataTypeId.Identifier, namespaceUri) : null;
                    enumValues = new List<IEncodeable>();

                    foreach (var value in enumeratedType)
                    {
                        enumValues.Add(new EnumValueType { DisplayName = value.Name, Value = value.Value });
                    }
                }
            }

            // Types that are neither structures nor enumerations, or that lack a DataTypeId, end
            // here.
            if (dataTypeId == null)
            {
                throw new ArgumentException("A data type id must be provided.", "dataType");
            }

            // find schema builder.
            SchemaBuilder builder = null;
            lock (InMemoryNodeLock)
            {
                // The builder is found by the namespace of the type's name, which must equal a
                // NamespaceUriForSchema passed to CreateTypeDictionary earlier.
                if (m_dictionaries == null || !m_dictionaries.TryGetValue(dataType.Name.Namespace, out builder))
                {
                    throw new ArgumentException("A dictionary for the Namespace URI must be created first.", "settings");
                }

                // add the type to the builder.
                builder.Add(dataType);

                // find existing node.
                NodeId nodeId = dataTypeId.ToNodeId(context.NamespaceUris);
                // The browse name uses the type name without its namespace. It gets a namespace
                // index from the server's table further down.
                string browseName = dataType.Name.Name;
                // An existing node with this id is reused, so the create, register and mapping
                // steps below run only for new types, while the builder and dictionaries are still
                // updated.
                Node node = FindInMemoryNode(nodeId);

                if (node == null)
                {
                    // determine the parent type id.
                    NodeId parentId = DataTypeIds.Structure;

                    // Structure is the default parent; Enumeration and Union classes override it,
                    // and any other class stays under Structure.
                    switch (dataType.TypeClass)
                    {
                        case GenericDataTypeClass.Enumeration:
                        {
                            parentId = DataTypeIds.Enumeration;
                            break;
                        }
                        case GenericDataTypeClass.Union:
                        {
                            parentId = DataTypeIds.Union;
                            break;
                        }
                    }
                    
                    // create the data type.
                    CreateDataTypeSettings dataTypeSettings = new CreateDataTypeSettings
                    {
                        ParentNodeId = parentId,
                        ReferenceTypeId = ReferenceTypeIds.HasSubtype,
                        RequestedNodeId = nodeId,
                        BrowseName = new QualifiedName(browseName, dataTypeId.ToNodeId(Server.NamespaceUris).NamespaceIndex),
                        DataTypeDefinition = dataType.DataTypeDefinition(context.NamespaceUris),
                        IsAbstract = false
                    };

                    // The new DataType is registered with the type manager under its parent, so
                    // subtype lookups can find it.
                    node = CreateDataTypeNode(context, dataTypeSettings);
                    
                    // register mappings.
                    Server.TypeManager.RegisterType(node.NodeId, dataTypeSettings.ParentNodeId);

                    // add mappings to the server wrapper.
                    if (structureType != null)
                    {
                        // Only structures are added to the message context's factory; enumerations
                        // get just the EnumValues property.
                        Server.MessageContext.Factory.AddGenericDataTypeMapping(structureType);
                    }

                    // The EnumValues property holds the collected entries as a one-dimensional
                    // array of EnumValueType, and the server picks its node id.
                    if (enumValues != null)
                    {
                        // add enum values.
                        CreateVariableSettings variable = new CreateVariableSettings
                        {
                            ParentNodeId = node.NodeId,
                            ReferenceTypeId = ReferenceTypeIds.HasProperty,
                            RequestedNodeId = null,
                            BrowseName = "EnumValues",
                            AccessLevel = AccessLevels.CurrentRead,
                            DataType = DataTypeIds.EnumValueType,
                            ValueRank = ValueRanks.OneDimension,
                            MinimumSamplingInterval = 0,
                            Historizing = false,
                            TypeDefinitionId = VariableTypeIds.PropertyType,
                            Value = new Variant(enumValues)
                        };

                        CreateVariable(context, variable);
                    }
                }

                // encodings are optional.
                if (structureType != null)
                {
                    // A missing encoding id converts to a null node id, which AddEncoding skips.
                    AddEncoding(context, node.NodeId, browseName, "Default Binary", ExpandedNodeId.ToNodeId(binaryEncodingId, context.NamespaceUris), builder.BinaryDictionaryId);
                    // Each encoding is linked to its own dictionary: binary to the binary
                    // dictionary and XML to the XML dictionary.
                    AddEncoding(context, node.NodeId, browseName, "Default XML", ExpandedNodeId.ToNodeId(xmlEncodingId, context.NamespaceUris), builder.XmlDictionaryId);
                }

                // upload the dictionaries.
                SetVariableDefaultValue(builder.BinaryDictionaryId, builder.GetBinaryDictionary());
                // Both dictionaries are regenerated from the builder after every added type, so
                // each call uploads the full content gathered so far.
                SetVariableDefaultValue(builder.XmlDictionaryId, builder.GetXmlDictionary());
            }
        }

        /// <summary>
        /// Adds the encoding.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="dataTypeId">The data type id.</param>
        /// <param name="dataTypeName">Name of the data type.</param>
        /// <param name="encodingName">Name of the encoding.</param>
        /// <param name="encodingId">The encoding id.</param>
        /// <param name="dictionaryId">The dictionary id.</param>
        private void AddEncoding(RequestContext context, NodeId dataTypeId, string dataTypeName, QualifiedName encodingName, NodeId encodingId, NodeId dictionaryId)
        {
            // Creates, if absent, the encoding object under a data type and a description variable
            // in the dictionary. A null dictionary or encoding id means the encoding is not
            // wanted, so nothing is created.
            if (NodeId.IsNull(dictionaryId) || NodeId.IsNull(encodingId))
            {
                return;
            }

            // find existing encoding node by node id
            Node encodingNode = FindInMemoryNode(encodingId);

            // An existing encoding node is reused, and only a newly created one is registered with
            // the type manager.
            if (encodingNode == null)
            {
                // create the encoding node.
                CreateObjectSettings encoding = new CreateObjectSettings
                {
                    ParentNodeId = dataTypeId,
                    ReferenceTypeId = ReferenceTypeIds.HasEncoding,
                    RequestedNodeId = encodingId,
                    BrowseName = encodingName,
                    TypeDefinitionId = ObjectTypeIds.DataTypeEncodingType
                };

                encodingNode = CreateObject(context, encoding);

                // register mappings.
                Server.TypeManager.RegisterEncoding(encodingNode.NodeId, dataTypeId);
            }


            // find existing description node by node id
            NodeId descriptionId = new NodeId(dictionaryId.Identifier + "." + dataTypeName, dictionaryId.NamespaceIndex);

            // The description id joins the dictionary identifier, a dot and the type name in the
            // dictionary's namespace; for example, dictionary identifier "Dict" and type "Point"
            // give "Dict.Point".
            Node descriptionNode = FindInMemoryNode(descriptionId);

            // create the description node if not already exists
            if (descriptionNode == null)
            {
                // create the description node.
                CreateVariableSettings description = new CreateVariableSettings
                {
                    ParentNodeId = dictionaryId,
                    ReferenceTypeId = ReferenceTypeIds.HasComponent,
                    RequestedNodeId = descriptionId,
                    BrowseName = new QualifiedName(dataTypeName, dictionaryId.NamespaceIndex),
                    AccessLevel = AccessLevels.CurrentRead,
                    DataType = DataTypeIds.String,
                    ValueRank = ValueRanks.Scalar,
                    MinimumSamplingInterval = 0,
                    Historizing = false,
                    TypeDefinitionId = VariableTypeIds.DataTypeDescriptionType,
                    Value = dataTypeName
                };

                // The HasDescription reference from the encoding is added only when the
                // description node is created here; an existing description node gets no new
                // reference.
                descriptionNode = CreateVariable(context, description);

                // update encoding node
                AddReference(context, encodingNode.NodeId, ReferenceTypeIds.HasDescription, false, descriptionNode.NodeId, true);
            }
        }


    }
}
