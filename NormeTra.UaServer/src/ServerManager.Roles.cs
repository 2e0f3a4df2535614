/*
 * Keeps the server's role configuration and the role objects under
 * Server_ServerCapabilities_RoleSet in step, and decides which roles a session receives.
 * RoleConfigurations holds configured roles whose NodeId strings use indexes into its own
 * NamespaceTable, so they are parsed against that table and the server's NamespaceUris. Each role
 * in use is a RoleModel kept in EffectiveRoleConfigurations by NodeId: GetRoleModel creates or
 * returns it, SetRoleContent fills it from a configured RoleType, and LinkRoleModel binds it to
 * the node and writes its property values. EvaluateRoles then filters every model by identities,
 * applications and endpoints and returns the Ids that pass.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using NormeTra.UaBase;
using NormeTra.UaSchema;
using NormeTra.UaServer.Model;
using ObjectIds = NormeTra.UaBase.ObjectIds;
using VariableIds = NormeTra.UaBase.VariableIds;
using System.Linq;
using System.Net;

#pragma warning disable CS0436 // Type conflicts with imported type
namespace NormeTra.UaServer
{
    public partial class ServerManager : SessionServerBase, IServerMethods, IServerConfigurationMethods, NormeTra.UaServer.Model.ITraceObjectMethods
    {
        #region Internal Members

        /// <summary>
        /// Browses the forward HasComponent children of the RoleSet and, for every child typed
        /// RoleType that has no model yet, adds its namespace and a new RoleType entry to the
        /// configuration, builds its model and trims its methods. Children without a TypeDefinition
        /// are skipped.
        /// </summary>
        internal void LinkUnconfiguredRoles()
        {
            // Grows the configuration namespace table by one entry when the URI is missing. The
            // array is resized as a local copy and assigned back, so the property ends up with the
            // enlarged array.
            void AddNamespaceUriIfRequired(string namespaceUri)
            {
                if (!RoleConfigurations.NamespaceTable.Contains(namespaceUri))
                {
                    var namespaceTable = RoleConfigurations.NamespaceTable;
                    Array.Resize(ref namespaceTable, namespaceTable.Length + 1);
                    namespaceTable[namespaceTable.Length - 1] = namespaceUri;
                    RoleConfigurations.NamespaceTable = namespaceTable;
                }
            }

            // AddRole looks up the URI in the configuration table, so AddNamespaceUriIfRequired
            // must run first for the same URI, as the loop below does.
            void AddRole(NodeId roleId, ReferenceDescription roleNode)
            {
                // The role's NodeId uses the server's namespace index, so its URI is read from the
                // server table.
                var namespaceUri = NamespaceUris[(int)roleId.NamespaceIndex];

                // The stored NodeId string keeps the identifier but swaps in the URI's index in
                // the configuration table, which is the table NodeIdOfRole later reads the string
                // against.
                var newRole = new RoleType {
                    NodeId = new NodeId(roleId.IdType, roleId.Identifier, (ushort)new NamespaceTable(RoleConfigurations.NamespaceTable).IndexOf(namespaceUri)).ToString(),
                    Name = roleNode.BrowseName.Name
                };

                // Roles is resized and reassigned like the namespace table; it is read for its
                // Length first, so it must already be an array.
                var roles = RoleConfigurations.Roles;
                Array.Resize(ref roles, roles.Length + 1);
                roles[roles.Length - 1] = newRole;
                RoleConfigurations.Roles = roles;

                // SetRoleContent creates the model and links it to the node; only after that are
                // the Add/Remove methods removed unless online configuration keeps them.
                SetRoleContent(newRole, roleId);
                RemoveRoleMethodsIfRequired(roleId, newRole);
            }

            if (TraceServerModuleInfo.IncludeInterfaceCall) TraceServerModuleInfo.InterfaceCall("=> ServerManager.LinkUnconfiguredRoles");
            try
            {
                var browseResults = this.InternalClient.Browse(
                    this.DefaultRequestContext,
                    null,
                    new BrowseDescription {
                        BrowseDirection = BrowseDirection.Forward,
                        NodeId = ObjectIds.Server_ServerCapabilities_RoleSet,
                        ReferenceTypeId = ReferenceTypeIds.HasComponent,
                        IncludeSubtypes = true,
                        ResultMask = (uint)BrowseResultMask.All
                    }
                );

                foreach (var description in browseResults)
                {
                    // Only objects whose type definition is exactly RoleType count as roles; other
                    // components of the RoleSet are ignored.
                    if ((description.TypeDefinition == null) ||
                        (description.TypeDefinition.ToNodeId(NamespaceUris) != ObjectTypeIds.RoleType))
                    {
                        continue;
                    }

                    var roleId = description.NodeId.ToNodeId(NamespaceUris);
                    // Roles that already have a model, such as configured or well-known ones, are
                    // left as they are.
                    if (!EffectiveRoleConfigurations.TryGetValue(roleId, out _))
                    {
                        var namespaceUri = NamespaceUris[(int)roleId.NamespaceIndex];
                        AddNamespaceUriIfRequired(namespaceUri);
                        AddRole(roleId, description);
                    }
                }
            }
            finally
            {
                if (TraceServerModuleInfo.IncludeInterfaceCall) TraceServerModuleInfo.InterfaceCall("<= ServerManager.LinkUnconfiguredRoles");
            }
        }
        #endregion

        #region Private Members
        /// <summary>
        /// Turns "[server]" and "&lt;server&gt;" placeholders in the configuration namespace table
        /// into the server's own URI at index 1. If no entry names that URI, nothing else happens;
        /// otherwise a RoleType object is created under the RoleSet for each configured role that
        /// resolves to namespace 1.
        /// </summary>
        private void AddRolesForServerNamespace()
        {
            if (TraceServerModuleInfo.IncludeInterfaceCall) TraceServerModuleInfo.InterfaceCall("=> ServerManager.AddRolesForServerNamespace");
            try
            {
                var serverNamespaceUsed = false;
                for (var i = 0; i < RoleConfigurations.NamespaceTable.Length; i++)
                {
                    var uri = RoleConfigurations.NamespaceTable[i];

                    // An entry already equal to NamespaceUris[1] also counts, and rewriting in
                    // place makes later parsing of role NodeIds map that entry to index 1.
                    if ((uri == "[server]") || (uri == "<server>") || (uri == NamespaceUris[1]))
                    {
                        RoleConfigurations.NamespaceTable[i] = NamespaceUris[1];
                        serverNamespaceUsed = true;
                    }
                }

                if (!serverNamespaceUsed)
                {
                    return;
                }

                foreach (var role in RoleConfigurations.Roles)
                {
                    var roldId = NodeIdOfRole(role.NodeId);
                    // Roles in any other namespace are not created here.
                    if (roldId.NamespaceIndex != 1)
                    {
                        continue;
                    }
                    // The four Applications/Endpoints properties are always instantiated; the six
                    // methods only when online configuration is enabled, and CustomConfiguration
                    // only for roles that set that flag.
                    var actCreateRoleSettings = new CreateObjectSettings {
                        RequestedNodeId = roldId,
                        BrowseName = new QualifiedName(role.Name, 1),
                        ParentNodeId = ObjectIds.Server_ServerCapabilities_RoleSet,
                        ReferenceTypeId = ReferenceTypeIds.HasComponent,
                        TypeDefinitionId = ObjectTypeIds.RoleType,
                        OptionalBrowsePaths = new List<string> {
                            "Applications", "ApplicationsExclude",
                            "Endpoints", "EndpointsExclude"
                        }
                    };
                    if (RoleConfigurations.EnableOnlineConfiguration)
                    {
                        actCreateRoleSettings.OptionalBrowsePaths.Add("AddApplication");
                        actCreateRoleSettings.OptionalBrowsePaths.Add("AddEndpoint");
                        actCreateRoleSettings.OptionalBrowsePaths.Add("AddIdentity");
                        actCreateRoleSettings.OptionalBrowsePaths.Add("RemoveApplication");
                        actCreateRoleSettings.OptionalBrowsePaths.Add("RemoveEndpoint");
                        actCreateRoleSettings.OptionalBrowsePaths.Add("RemoveIdentity");
                    }
                    if (role.CustomConfiguration)
                    {
                        actCreateRoleSettings.OptionalBrowsePaths.Add("CustomConfiguration");
                    }

                    ((BaseNodeManager)this.CoreNodeManager).CreateObject(DefaultRequestContext, actCreateRoleSettings);
                }
            }
            finally
            {
                if (TraceServerModuleInfo.IncludeInterfaceCall) TraceServerModuleInfo.InterfaceCall("<= ServerManager.AddRolesForServerNamespace");
            }
        }

        /// <summary>
        /// Parses a configured NodeId string with a NamespaceTable built from
        /// RoleConfigurations.NamespaceTable together with the server's NamespaceUris, matching how
        /// AddRole writes the index against the configuration table.
        /// </summary>
        private NodeId NodeIdOfRole(string nodeIdFromConfiguration)
        {
            return NodeId.Parse(
                nodeIdFromConfiguration,
                new NamespaceTable(RoleConfigurations.NamespaceTable),
                NamespaceUris
            );
        }

        /// <summary>
        /// Follows one forward HasProperty reference from the role to a child with the given browse
        /// name. Returns null when Translate reports a bad status or finds no target; with several
        /// targets, the first one wins.
        /// </summary>
        private NodeId GetPropertyId(NodeId roleId, string browseName)
        {
            var relativePathResult = new BrowsePathResult();

            var translateResult = InternalClient.Translate(DefaultRequestContext, roleId,
                new RelativePath {
                    Elements = new RelativePathElementCollection {
                        new RelativePathElement {
                            IsInverse = false,
                            ReferenceTypeId = ReferenceTypeIds.HasProperty,
                            TargetName = new QualifiedName(browseName)
                        }
                    }
                },
                0, relativePathResult);

            if ((translateResult.IsBad()) || (relativePathResult.Targets == null) || (relativePathResult.Targets.Count == 0))
            {
                return null;
            }

            return (NodeId)relativePathResult.Targets[0].TargetId;
        }

        /// <summary>
        /// Returns an existing property id unchanged. Otherwise it copies the attributes of the
        /// RoleType instance declaration and adds a PropertyType variable under the role through
        /// the root node manager. The declaration is dereferenced at once, so it must not be null
        /// when a property is missing.
        /// </summary>
        private NodeId CreatePropertyIfRequired(NodeId roleId, NodeId propertyId, VariableNode instanceDeclaration)
        {
            if (propertyId != null)
            {
                return propertyId;
            }

            // This settings object only serves to build Attributes for the AddNodeSettings below;
            // it is not passed anywhere itself.
            var createVariableSettings = new CreateVariableSettings {
                AccessLevel = instanceDeclaration.AccessLevel,
                ArrayDimensions = instanceDeclaration.ArrayDimensions,
                BrowseName = instanceDeclaration.BrowseName,
                DataType = instanceDeclaration.DataType,
                Description = instanceDeclaration.Description,
                DisplayName = instanceDeclaration.DisplayName,
                Historizing = instanceDeclaration.Historizing,
                MinimumSamplingInterval = instanceDeclaration.MinimumSamplingInterval,
                ParentAsOwner = true,
                ParentNodeId = roleId,
                ReferenceTypeId = ReferenceTypeIds.HasProperty,
                TypeDefinitionId = VariableTypeIds.PropertyType
            };

            this.RootNodeManager.AddNode(
                DefaultRequestContext,
                new AddNodeSettings {
                    BrowseName = instanceDeclaration.BrowseName,
                    ParentNodeId = roleId,
                    ReferenceTypeId = ReferenceTypeIds.HasProperty,
                    TypeDefinitionId = VariableTypeIds.PropertyType,
                    Attributes = createVariableSettings.Attributes
                },
                out NodeId nodeId
            );

            // The status that AddNode returns is not checked; the caller receives whatever id the
            // out parameter holds.
            return nodeId;
        }

        /// <summary>
        /// Sets up the Anonymous and AuthenticatedUser well-known roles whenever the configuration
        /// does not list them, or is missing or has no Roles. Both are marked as excluding
        /// applications and endpoints, so a null Applications or Endpoints list lets every session
        /// through CanApplicationPass and CanEndpointPass. Their methods are then always removed.
        /// </summary>
        private void SetAnonymousAndAuthenticatedUser()
        {
            if ((RoleConfigurations == null) ||
                (RoleConfigurations.Roles == null) ||
                (RoleConfigurations.Roles.FirstOrDefault(r => r.NodeId == ObjectIds.WellKnownRole_Anonymous.ToString()) == null))
            {
                var roleModel = GetRoleModel(ObjectIds.WellKnownRole_Anonymous);
                roleModel.ApplicationsExclude = true;
                roleModel.EndpointsExclude = true;
                // The Anonymous role matches both anonymous and authenticated users, so any
                // logged-in user also holds it.
                roleModel.Identities = new IdentityMappingRuleType[] { new IdentityMappingRuleType { CriteriaType = IdentityCriteriaType.Anonymous }, new IdentityMappingRuleType { CriteriaType = IdentityCriteriaType.AuthenticatedUser } };
                LinkRoleModel(ObjectIds.WellKnownRole_Anonymous, roleModel);
                RemoveRoleMethods(ObjectIds.WellKnownRole_Anonymous);
            }

            if ((RoleConfigurations == null) ||
                (RoleConfigurations.Roles == null) ||
                (RoleConfigurations.Roles.FirstOrDefault(r => r.NodeId == ObjectIds.WellKnownRole_AuthenticatedUser.ToString()) == null))
            {
                var roleModel = GetRoleModel(ObjectIds.WellKnownRole_AuthenticatedUser);
                roleModel.ApplicationsExclude = true;
                roleModel.EndpointsExclude = true;
                roleModel.Identities = new IdentityMappingRuleType[] { new IdentityMappingRuleType { CriteriaType = IdentityCriteriaType.AuthenticatedUser } };
                LinkRoleModel(ObjectIds.WellKnownRole_AuthenticatedUser, roleModel);
                RemoveRoleMethods(ObjectIds.WellKnownRole_AuthenticatedUser);
            }
        }

        /// <summary>
        /// All four property ids are looked up before anything is created. A missing pair is then
        /// added only for the side whose mode is not None, and SetRoleContent writes the values.
        /// </summary>
        private void CreateRolePropertiesIfRequiredAndSetContent(RoleType role, NodeId roleId)
        {
            var applicationsPropertyId = GetPropertyId(roleId, "Applications");
            var applicationsExcludePropertyId = GetPropertyId(roleId, "ApplicationsExclude");
            var endpointsPropertyId = GetPropertyId(roleId, "Endpoints");
            var endpointsExcludePropertyId = GetPropertyId(roleId, "EndpointsExclude");

            if (role.ApplicationsMode != Mode.None)
            {
                CreatePropertyIfRequired(roleId, applicationsPropertyId, this.CoreNodeManager.FindInMemoryNode(VariableIds.RoleType_Applications) as VariableNode);
                CreatePropertyIfRequired(roleId, applicationsExcludePropertyId, this.CoreNodeManager.FindInMemoryNode(VariableIds.RoleType_ApplicationsExclude) as VariableNode);
            }

            if (role.EndpointsMode != Mode.None)
            {
                CreatePropertyIfRequired(roleId, endpointsPropertyId, this.CoreNodeManager.FindInMemoryNode(VariableIds.RoleType_Endpoints) as VariableNode);
                CreatePropertyIfRequired(roleId, endpointsExcludePropertyId, this.CoreNodeManager.FindInMemoryNode(VariableIds.RoleType_EndpointsExclude) as VariableNode);
            }

            SetRoleContent(role, roleId);
        }

        /// <summary>
        /// Copies a configured RoleType into its model and links it. Mode None stores exclude=true
        /// with a null list, which lets everyone pass. Include stores exclude=false, and Exclude
        /// stores exclude=true, each with the configured list. Example: Include with ["urn:a"]
        /// gives ApplicationsExclude=false and Applications=["urn:a"]. Any other mode value leaves
        /// the model's fields unchanged. Identities are always replaced.
        /// </summary>
        private void SetRoleContent(RoleType role, NodeId roleId)
        {
            var roleModel = GetRoleModel(roleId, role);

            switch (role.ApplicationsMode)
            {
                case Mode.None:
                    roleModel.ApplicationsExclude = true;
                    roleModel.Applications = null;
                    break;
                case Mode.Include:
                case Mode.Exclude:
                    roleModel.ApplicationsExclude = role.ApplicationsMode == Mode.Exclude;
                    roleModel.Applications = role.Applications;
                    break;
            }

            switch (role.EndpointsMode)
            {
                case Mode.None:
                    roleModel.EndpointsExclude = true;
                    roleModel.Endpoints = null;
                    break;
                case Mode.Include:
                case Mode.Exclude:
                    roleModel.EndpointsExclude = role.EndpointsMode == Mode.Exclude;
                    roleModel.Endpoints = role.GetEndpoints();
                    // Endpoint URLs are compared as exact strings in CanEndpointPass, so localhost
                    // entries are rewritten before the model is used.
                    NormalizeRoleConfigurationEndpoints(roleModel);
                    break;
            }

            roleModel.Identities = role.GetIdentities();

            // CustomConfiguration is only ever switched on here; a model that already has it stays
            // true even if the role no longer sets the flag.
            if (role.CustomConfiguration)
            {
                var customConfigurationPropertyId = GetPropertyId(roleId, "CustomConfiguration");
                _ = CreatePropertyIfRequired(roleId, customConfigurationPropertyId, this.CoreNodeManager.FindInMemoryNode(VariableIds.RoleType_CustomConfiguration) as VariableNode);
                roleModel.CustomConfiguration = true;
            }

            LinkRoleModel(roleId, roleModel);
        }

        // the role model requires a hostname, localhost can lead to mismatch when connecting via loopback address
        private void NormalizeRoleConfigurationEndpoints(RoleModel role)
        {
            // A null endpoint list needs no rewriting.
            if (role.Endpoints == default)
            {
                return;
            }

            if (TraceServerModuleInfo.IncludeProgramFlow) TraceServerModuleInfo.ProgramFlow("=> ServerManager.NormalizeRoleConfigurationEndpoints");
            try
            {
                // The machine's host name is read once and used for every endpoint of the role.
                var hostname = Dns.GetHostName();
                foreach (var endpoint in role.Endpoints)
                {
                    // UriBuilder keeps scheme, port and path, so only the host part changes. The
                    // endpoint object is modified in place.
                    var builder = new UriBuilder(endpoint.EndpointUrl);
                    if (SecurityUtils.AreDomainsEqual(builder.Host, "localhost"))
                    {
                        builder.Host = hostname;
                        endpoint.EndpointUrl = builder.ToString();
                        if (TraceServerModuleInfo.IncludeInfo) TraceServerModuleInfo.Info("Replaced localhost in EndpointUrl for role {0} by hostname to {1}", role.RoleType.Name, endpoint.EndpointUrl);
                    }
                }
            }
            finally
            {
                if (TraceServerModuleInfo.IncludeProgramFlow) TraceServerModuleInfo.ProgramFlow("<= ServerManager.NormalizeRoleConfigurationEndpoints");
            }

        }

        /// <summary>
        /// Keeps the Add/Remove methods only when online configuration is enabled globally and the
        /// role does not disable it. Without any configuration the methods are left alone.
        /// </summary>
        private void RemoveRoleMethodsIfRequired(NodeId roleId, RoleType roleType)
        {
            if (RoleConfigurations == null)
            {
                return;
            }
            if (RoleConfigurations.EnableOnlineConfiguration && !roleType.DisableOnlineConfiguration)
            {
                return;
            }
            RemoveRoleMethods(roleId);
        }

        /// <summary>
        /// For each of the six method names, finds a HasComponent child of the role and deletes the
        /// first target. The Translate status is not checked; deletion depends only on Targets
        /// having an entry.
        /// </summary>
        private void RemoveRoleMethods(NodeId roleId)
        {
            foreach (var roleTypeMethodBrowseName in new List<string> { "AddApplication", "AddEndpoint", "AddIdentity", "RemoveApplication", "RemoveEndpoint", "RemoveIdentity" })
            {
                var relativePathResult = new BrowsePathResult();

                InternalClient.Translate(
                    DefaultRequestContext,
                    roleId,
                    new RelativePath {
                        Elements = new RelativePathElementCollection {
                            new RelativePathElement {
                                IsInverse = false,
                                ReferenceTypeId = ReferenceTypeIds.HasComponent,
                                TargetName = (QualifiedName)roleTypeMethodBrowseName
                            }
                        }
                    },
                    0, relativePathResult
                );

                if (relativePathResult.Targets.Count > 0)
                {
                    this.RootNodeManager.DeleteNode(DefaultRequestContext, (NodeId)relativePathResult.Targets[0].TargetId, true);
                }
            }
        }

        /// <summary>
        /// Factory for every new model made in GetRoleModel; overrides can supply a derived
        /// RoleModel.
        /// </summary>
        public virtual RoleModel CreateRoleModel() => new RoleModel();

        /// <summary>
        /// Returns the existing model, filling in RoleType only if it is still null; otherwise it
        /// creates, registers and returns a new one. Ids follow the dictionary size. Example: with
        /// two models stored, the next one gets Id 3. Ids stay unique only while entries are never
        /// removed.
        /// </summary>
        private RoleModel GetRoleModel(NodeId roleId, RoleType roleType = null)
        {
            if (EffectiveRoleConfigurations.TryGetValue(roleId, out var role))
            {
                role.RoleType ??= roleType;
                return role;
            }

            var roleModel = CreateRoleModel();
            roleModel.Id = (uint)(EffectiveRoleConfigurations.Count + 1); // well known roles receive the first ids ...
            roleModel.ServerManager = this;
            roleModel.RoleType = roleType;
            EffectiveRoleConfigurations.Add(roleId, roleModel);
            return roleModel;
        }

        /// <summary>
        /// LinkModelToNode returns null on success; any other result skips the value writes. The
        /// writes use .Value on both exclude flags, so these must be set before the call, as
        /// SetRoleContent and SetAnonymousAndAuthenticatedUser do. The statuses of the writes are
        /// ignored.
        /// </summary>
        private void LinkRoleModel(NodeId roleId, RoleModel roleModel)
        {
            var linkingResult = this.RootNodeManager.LinkModelToNode(roleId, roleModel, null, null, 1000.0, false);
            if (linkingResult != null)
            {
                return; // failed
            }

            // write the values to the variables of the role instance
            InternalClient.WriteValue(DefaultRequestContext, roleId, new QualifiedName("ApplicationsExclude"), new Variant(roleModel.ApplicationsExclude.Value));
            InternalClient.WriteValue(DefaultRequestContext, roleId, new QualifiedName("Applications"), new Variant((IEnumerable<string>)roleModel.Applications));
            InternalClient.WriteValue(DefaultRequestContext, roleId, new QualifiedName("EndpointsExclude"), new Variant(roleModel.EndpointsExclude.Value));
            InternalClient.WriteValue(DefaultRequestContext, roleId, new QualifiedName("Endpoints"), new Variant((IEnumerable<IEncodeable>)roleModel.Endpoints));
            InternalClient.WriteValue(DefaultRequestContext, roleId, new QualifiedName("Identities"), new Variant((IEnumerable<IEncodeable>)roleModel.Identities));
        }

        /// <summary>
        /// Builds a new collection on every call, so a caller can add entries to one copy without
        /// changing another.
        /// </summary>
        protected internal virtual RolePermissionTypeCollection GetAdminRoleConfiguration()
        {
            // SecurityAdmin, if present, manages premissions
            return new RolePermissionTypeCollection
            {
                new RolePermissionType {RoleId = ObjectIds.WellKnownRole_SecurityAdmin, Permissions = PermissionTypeDataType.Browse | PermissionTypeDataType.ReadRolePermissions | PermissionTypeDataType.Read | PermissionTypeDataType.Write | PermissionTypeDataType.Call}
            };
        }

        /// <summary>
        /// Applies permissions and access restrictions to every RoleType object under the RoleSet
        /// outside namespace 0, through the node manager of that namespace. Each node gets the
        /// admin-only list with the flag true and the list that adds Browse for Anonymous with the
        /// flag false, and likewise EncryptionRequired with true and None with false.
        /// </summary>
        protected virtual void SetPermissionsForRoles()
        {

            var configFullAccess = GetAdminRoleConfiguration();

            // A second call yields a separate collection, so adding the Anonymous entry leaves
            // configFullAccess unchanged.
            var configLimitedAccessAnonymous = GetAdminRoleConfiguration();
            configLimitedAccessAnonymous.Add(new RolePermissionType { RoleId = ObjectIds.WellKnownRole_Anonymous, Permissions = PermissionTypeDataType.Browse });

            var roleResults = this.InternalClient.Browse(
                this.DefaultRequestContext,
                null,
                new BrowseDescription {
                    NodeId = ObjectIds.Server_ServerCapabilities_RoleSet,
                    ReferenceTypeId = ReferenceTypeIds.HierarchicalReferences,
                    IncludeSubtypes = true,
                    NodeClassMask = (uint)NodeClass.Object,
                    ResultMask = (uint)BrowseResultMask.All
                }
            );

            foreach (var description in roleResults)
            {
                if (((NodeId)description.NodeId).NamespaceIndex == 0)
                {
                    continue; // well known roles have getter, setter, etc. and shall be treated differently
                }

                if ((NodeId)description.TypeDefinition != ObjectTypeIds.RoleType)
                {
                    continue;
                }

                var nodeManager = this.RootNodeManager.FindNodeManager(description.NodeId.NamespaceIndex) as BaseNodeManager;
                if (nodeManager == null)
                {
                    continue;
                }

                nodeManager.SetNodePermissions((NodeId)description.NodeId, configFullAccess, true);
                nodeManager.SetNodePermissions((NodeId)description.NodeId, configLimitedAccessAnonymous, false);

                nodeManager.SetNodeAccessRestriction((NodeId)description.NodeId, AccessRestrictionType.EncryptionRequired, true);
                nodeManager.SetNodeAccessRestriction((NodeId)description.NodeId, AccessRestrictionType.None, false);
            }
        }

        /// <summary>
        /// Returns null when no role models exist and an empty array when none match. A user who
        /// must change the password gets only the Anonymous role, whose model GetRoleModel creates
        /// if it is missing. Otherwise each model must pass the identity presence, application,
        /// endpoint and identity checks in that order. Any matching role with IgnorePermissions
        /// marks the passed identity as administrator, which is a side effect on the caller's
        /// object.
        /// </summary>
        public virtual uint[] EvaluateRoles(UserIdentityToken userToken, UserIdentity effectiveUserIdentity, Session session)
        {
            if (TraceServerModuleInfo.IncludeInterfaceCall) TraceServerModuleInfo.InterfaceCall("=> ServerManager.EvaluateRoles");
            try
            {
                if (EffectiveRoleConfigurations == null)
                {
                    return null;
                }

                // special check to force requirement to set a password, see UA Part 3, B.2.4.5
                if (effectiveUserIdentity.MustChangePassword)
                {
                    return new uint[] {
                        GetRoleModel(ObjectIds.WellKnownRole_Anonymous).Id
                    };
                }

                var ids = new List<uint>();

                foreach (var roleConfigurationPair in EffectiveRoleConfigurations)
                {
                    // if identity (user) mapping is not specified, the client MUST NOT provide any user information
                    // that means role is only enabled on custom extensions, if available
                    if (roleConfigurationPair.Value.Identities == null || roleConfigurationPair.Value.Identities.Length == 0)
                    {
                        // A null or false CustomConfiguration drops a role that has no identity
                        // rules.
                        if (roleConfigurationPair.Value.CustomConfiguration == default || !roleConfigurationPair.Value.CustomConfiguration.Value)
                        {
                            continue;
                        }
                    }

                    // if applications are configured, then SecurityMode must not be none and the given application must be include or not excluded explicitly
                    if (!CanApplicationPass(roleConfigurationPair.Value, session))
                    {
                        continue;
                    }

                    if (!CanEndpointPass(roleConfigurationPair.Value, session))
                    {
                        continue;
                    }

                    // check if user identity is allowed
                    // - if well known role Anonymous/Authenticated User, then allow if UserToken is anonymous/any token
                    // - if identities defined, evaluate criteria
                    // - no configuration means access is granted
                    if (roleConfigurationPair.Value.Identities != null && !IsIdentityConfigured(roleConfigurationPair.Value, userToken, effectiveUserIdentity, session))
                    {
                        continue;
                    }

                    // This point is reached only after all filters pass. A role with null
                    // Identities, possible here only with CustomConfiguration true, skips the
                    // identity check entirely, while an empty array still goes through
                    // IsIdentityConfigured.
                    ids.Add(roleConfigurationPair.Value.Id);

                    // if administrator is configured
                    if (roleConfigurationPair.Value.RoleType?.IgnorePermissions == true)
                    {
                        effectiveUserIdentity.IsAdministrator = true;
                    }
                }

                return ids.ToArray();
            }
            finally
            {
                if (TraceServerModuleInfo.IncludeInterfaceCall) TraceServerModuleInfo.InterfaceCall("<= ServerManager.EvaluateRoles");
            }
        }

        /// <summary>
        /// With no application list the result is just the exclude flag, so None mode passes
        /// everyone and a missing list with exclude=false passes no one. A listed application needs
        /// a secured channel, even in exclude mode. Example: with Exclude ["urn:a"], client urn:b
        /// passes and urn:a fails; with Include ["urn:a"], only urn:a passes.
        /// </summary>
        private bool CanApplicationPass(RoleModel role, Session session)
        {
            var applicationsExclude = role.ApplicationsExclude ?? false;

            if (role.Applications == null)
            {
                return applicationsExclude;
            }

            if (session.Context.SecurityMode == MessageSecurityMode.None)
            {
                return false;
            }

            var found = false;
            foreach (var app in role.Applications)
            {
                if (app == session.ClientCertificate.ApplicationUri)
                {
                    found = true;
                    break;
                }
            }
            return applicationsExclude ? !found : found;
        }

        /// <summary>
        /// A configured endpoint matches when its URL equals the channel's URL exactly and each of
        /// its optional fields agrees. The fields are SecurityMode (Invalid means any),
        /// SecurityPolicyUri and TransportProfileUri (empty means any). Despite its name, reject is
        /// true when some entry matches. Include mode passes on a match; exclude mode passes when
        /// nothing matches. A null list again returns just the exclude flag.
        /// </summary>
        private bool CanEndpointPass(RoleModel role, Session session)
        {
            var endpointsExclude = role.EndpointsExclude ?? false;

            if (role.Endpoints == null)
            {
                return endpointsExclude;
            }

            var reject = false;
            var desc = session.Context.ChannelContext.EndpointDescription;
            foreach (var endpoint in role.Endpoints)
            {
                // compare EndpointUri
                if (endpoint.EndpointUrl != desc.EndpointUrl)
                {
                    continue;
                }

                // if specified a SecurityMode should be compared
                if ((endpoint.SecurityMode != MessageSecurityMode.Invalid) &&
                    (endpoint.SecurityMode != session.Context.SecurityMode))
                {
                    continue;
                }

                // if specified a SecurityPolicyUri should be compared
                if (!string.IsNullOrEmpty(endpoint.SecurityPolicyUri) && (endpoint.SecurityPolicyUri != session.Context.SecurityPolicyUri))
                {
                    continue;
                }

                // if specified a TransportProfileUri should be compared
                if (!string.IsNullOrEmpty(endpoint.TransportProfileUri) && (endpoint.TransportProfileUri != session.Context.ChannelContext.TransportProfileUri))
                {
                    continue;
                }
                // The first matching entry ends the search; later entries are not examined.
                reject = true;
                break;
            }

            return endpointsExclude ? !reject : reject;

        }
        #endregion
    }
}
