/*
 * Starts the server's managers and address space in a fixed order, publishes the server's status,
 * capabilities and configuration objects, and releases the managers again on disposal.
 * OnServerStarting reads settings and limits and creates the translation, aggregate, session,
 * subscription, root node, type and filter managers. It starts the root node manager before role
 * and redundancy setup, then starts sessions and subscriptions and links the Server, diagnostics,
 * configuration, certificate group and trust list models onto their nodes. Capability limits are
 * written through the internal client only after m_running is set, and the queue for
 * pre-authenticated requests is created last. Configure checks, saves and applies trace settings,
 * and AddNodePermissions accepts only nodes in namespaces 0 and 1.
 */
#region Using Directives

using System;
using System.Threading;
using System.Collections.Generic;
using System.Security.Cryptography;
using NormeTra.UaBase;
using NormeTra.UaSchema;
using LocalizedText = NormeTra.UaBase.LocalizedText;
using NormeTra.UaServer;
using NormeTra.UaServer.Model;
using MethodIds = NormeTra.UaBase.MethodIds;
using ObjectIds = NormeTra.UaBase.ObjectIds;
using VariableIds = NormeTra.UaBase.VariableIds;

#endregion

namespace NormeTra.UaServer
{
    /// <summary>
    /// Manages the state information available in the server namespace.
    /// </summary>
    public partial class ServerManager : SessionServerBase, IServerMethods, IServerConfigurationMethods, ITraceObjectMethods
    {
        #region Private Fields
        /// <summary>
        /// Set to true near the end of OnServerStarting, once every manager and model is in place
        /// and before the capability variables are written.
        /// </summary>
        private bool m_running;
        private ITranslationManager m_translationManager;
        private SessionManager m_sessionManager;
        private SubscriptionManager m_subscriptionManager;
        private AggregateManager m_aggregateManager;
        private RootNodeManager m_rootNodeManager;
        private TypeManager m_typeManager;
        private FilterManager m_filterManager;
        private IScopeMapper m_scopeMapper;
        private ICertificateValidator m_userCertificateValidator;
        private ServerModel m_serverObject;
        private ServerDiagnosticsModel m_diagnostics;
        /// <summary>
        /// Maps the NodeId of each certificate group object to its model. The default group is
        /// stored under the standard DefaultApplicationGroup id, and each additional group under
        /// the id requested for it, such as the string CertificateGroup1 in namespace 1.
        /// </summary>
        private Dictionary<NodeId, CertificateGroupModel> m_certificateGroups;
        private RequestContext m_defaultRequestContext;
        private long m_nextId;
        private ServerSettings m_settings;
        private SessionLimits m_sessionLimits;
        /// <summary>
        /// Created only when registration is enabled. It calls OnRegisterServer once, 1000 ms after
        /// startup, because its period is Timeout.Infinite.
        /// </summary>
        private Timer m_registrationTimer;
        private Timer m_shutdownTimer;
        private Timer m_secondsTillShutDownTimer;
        private ServerInternalClient m_internalClient;
        private ServerConfigurationModel m_configuration;
        private ICertificate m_newCertificate;
        private IUserManager m_userManager;
        private UserManagementModel m_userManagementModel;
        /// <summary>
        /// Created as the last step of OnServerStarting, with its capacity tied to the session
        /// limit. Dispose clears this queue instead of disposing it.
        /// </summary>
        private JobQueue<IEndpointIncomingRequest> m_preAuthenticatedRequestsQueue;
        private string m_pubSubConfigurationFile;
        private IDisposable m_publishSubscribeModel;
        private IDisposable m_publishSubscribeBinding;
        /// <summary>
        /// Kept if a context was already assigned before startup; otherwise OnServerStarting
        /// creates one over the server's thread pool.
        /// </summary>
        private SynchronizationContext m_synchronizationContext;
        #endregion

        #region public Event<CreateEventMonitoredItemEventArgs> EventMonitoringStarted
        /// <summary>
        /// Raised when an event monitored item is started.
        /// </summary>
        public event EventHandler<CreateEventMonitoredItemEventArgs> EventMonitoringStarted;
        #endregion

        #region public Event<ModifyEventMonitoredItemEventArgs> EventMonitoringModified
        /// <summary>
        /// Raised when an event monitored items is modified.
        /// </summary>
        public event EventHandler<ModifyEventMonitoredItemEventArgs> EventMonitoringModified;
        #endregion

        #region public Event<SetEventMonitoringModeEventArgs> EventMonitoringModeSet
        /// <summary>
        /// Raised when the monitoring mode is changed.
        /// </summary>
        public event EventHandler<SetEventMonitoringModeEventArgs> EventMonitoringModeSet;
        #endregion

        #region public Event<DeleteEventMonitoredItemEventArgs> EventMonitoringStopped
        /// <summary>
        /// Raised when an event monitored item is stopped.
        /// </summary>
        public event EventHandler<DeleteEventMonitoredItemEventArgs> EventMonitoringStopped;
        #endregion

        #region IDisposable Members

        /// <summary>
        /// An overrideable version of the Dispose.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Managed members are released only when disposing is true; when it is false, only
            // base.Dispose runs.
            if (disposing)
            {
                // Each member is disposed and then set to null, so a second Dispose call finds the
                // field empty and skips it. The three timers go first, which stops them from
                // scheduling further callbacks before the managers are released.
                if (m_registrationTimer != null)
                {
                    m_registrationTimer.Dispose();
                    m_registrationTimer = null;
                }

                if (m_shutdownTimer != null)
                {
                    m_shutdownTimer.Dispose();
                    m_shutdownTimer = null;
                }

                if (m_secondsTillShutDownTimer != null)
                {
                    m_secondsTillShutDownTimer.Dispose();
                    m_secondsTillShutDownTimer = null;
                }

                if (m_subscriptionManager != null)
                {
                    m_subscriptionManager.Dispose();
                    m_subscriptionManager = null;
                }

                if (m_sessionManager != null)
                {
                    m_sessionManager.Dispose();
                    m_sessionManager = null;
                }

                if (m_rootNodeManager != null)
                {
                    m_rootNodeManager.Dispose();
                    m_rootNodeManager = null;
                }

                // The translation manager is held through the ITranslationManager interface. It is
                // therefore disposed only when the concrete object also implements IDisposable,
                // but the field is cleared in either case.
                if (m_translationManager != null)
                {
                    if (m_translationManager is IDisposable disposable)
                    {
                        disposable.Dispose();
                    }

                    m_translationManager = null;
                }

                if (m_aggregateManager != null)
                {
                    m_aggregateManager.Dispose();
                    m_aggregateManager = null;
                }

                // Any requests still waiting in the queue are dropped, and then the reference is
                // released.
                if (m_preAuthenticatedRequestsQueue != null)
                {
                    m_preAuthenticatedRequestsQueue.Clear();
                    m_preAuthenticatedRequestsQueue = null;
                }

                if (m_userManagementModel != null)
                {
                    m_userManagementModel.Dispose();
                    m_userManagementModel = null;
                }
            }

            // The base class gets its turn whatever the value of disposing.
            base.Dispose(disposing);
        }
        #endregion

        #region protected override void OnServerStarting(ApplicationInstanceBase application)
        /// <summary>
        /// Starts the server.
        /// </summary>
        /// <param name="application">The server instance.</param>
        protected override void OnServerStarting(ApplicationInstanceBase application)
        {
            if (TraceServerModuleInfo.IncludeProgramFlow)
                TraceServerModuleInfo.ProgramFlow("=> ServerManager.OnServerStarting");
            // The try/finally pairs the entry trace with an exit trace that is written even when a
            // startup step throws. Nothing is caught here, so a failure ends startup with
            // m_running not yet set to true.
            try
            {
                // Settings and limits are read first because later steps depend on them. The
                // limits are passed to the session and subscription managers, and the end of
                // startup also writes them to the capability variables.
                m_settings = new ServerSettings(application);

                // the session limits.
                m_sessionLimits = new SessionLimits(application);

                // the subscription limits.
                SubscriptionLimits subscriptionLimits = new SubscriptionLimits(application);

                // Create nodemanager for the translation of browsepaths
                m_translationManager = this.CreateTranslationManager(application);

                m_aggregateManager = new AggregateManager(this);

                // start managing sessions and subscriptions.
                m_sessionManager = new SessionManager(this, m_sessionLimits);
                // The subscription limits are held only in a local variable. Apart from this
                // manager, only the capability writes further down use them.
                m_subscriptionManager = new SubscriptionManager(this, subscriptionLimits);

                //Setup Internal Client
                m_rootNodeManager = new RootNodeManager(this);
                m_typeManager = new TypeManager(this);
                m_filterManager = new FilterManager(this);
                m_internalClient = new ServerInternalClient(this);

                if (m_synchronizationContext == null)
                {
                    m_synchronizationContext = new ThreadPoolSynchronizationContext(ThreadPool);
                }

                //Load Strings
                if (ResourceManager != null)
                {
                    this.LoadDefaultStrings();
                }

                // initialize the request context.
                m_defaultRequestContext = new RequestContext(this, new string[] { String.Empty }, new UserIdentity(), ServiceType.Unknown, null);

                m_scopeMapper = this.CreateScopeMapper();
                m_userCertificateValidator = InitializeUserCertificateValidator();

                // Startup RootNodeManager
                m_rootNodeManager.Startup();

                // This hook runs right after the root node manager has started, before role
                // configuration, redundancy setup and the session and subscription managers.
                OnRootNodeManagerStarted(m_rootNodeManager);

                // Call after RootNodeManager.Startup(), because LoadRoleConfiguration needs information about
                // referenecs etc, which are only available after RootNodeManager has been started
                CallLoadRoleConfiguration();

                // Call after Role Configuration is available, but before any inverse references to role nodes
                // are available
                AddRoleConfigurationsContentToAddressspace();

                // Call after Role content was added. Permissions can then be set for some default roles,
                // which cannot be modified via the Role configuration files.
                SetPermissionsForRoles();

                // Call after Role configuration was loaded and Role content was added, so that permissions can be set for Roles
                SetServerRedundancyCapabilities();

                EvaluateNamespaceMetaDataType();

                EvaluateRolePermissions();

                // Sessions and subscriptions start only after the address space, roles and
                // permissions exist. Each start is followed by its own hook.
                m_sessionManager.Startup();
                OnSessionManagerStarted(m_sessionManager);

                m_subscriptionManager.Startup();
                OnSubscriptionManagerStarted(m_subscriptionManager);

                // Server Capabilities
                m_serverObject = new ServerModel(this);
                // The Server model copies the audit flag and the build information from the
                // settings. Start time and current time are both taken from the UTC clock at this
                // point. Shutdown reason and seconds till shutdown stay empty because the state is
                // Running.
                m_serverObject.Auditing = m_settings.IsAuditActivated;
                m_serverObject.ServiceLevel = 255; // Level 0 is the worst and level 255 is the best.
                m_serverObject.EstimatedReturnTime = DateTime.MinValue;

                m_serverObject.ServerStatus.CurrentTime = DateTime.UtcNow;
                m_serverObject.ServerStatus.StartTime = DateTime.UtcNow;
                m_serverObject.ServerStatus.State = ServerState.Running;
                m_serverObject.ServerStatus.ShutdownReason = LocalizedText.Null;
                m_serverObject.ServerStatus.SecondsTillShutdown = 0;
                m_serverObject.ServerStatus.BuildInfo.ProductUri = m_settings.ProductUri;
                m_serverObject.ServerStatus.BuildInfo.ProductName = m_settings.ProductName;
                m_serverObject.ServerStatus.BuildInfo.ManufacturerName = m_settings.ManufacturerName;
                m_serverObject.ServerStatus.BuildInfo.SoftwareVersion = m_settings.SoftwareVersion;
                m_serverObject.ServerStatus.BuildInfo.BuildNumber = m_settings.BuildNumber;
                m_serverObject.ServerStatus.BuildInfo.BuildDate = m_settings.BuildDate;
                // An empty array, not null, is published for the software certificates.
                m_serverObject.ServerCapabilities.SoftwareCertificates = new SignedSoftwareCertificate[0];

                // The redundancy support value is converted between two enum types by a numeric
                // cast. Both enums must therefore keep matching underlying values for the
                // published value to be right.
                if (m_settings.RedundancyCapabilities != null)
                {
                    m_serverObject.ServerRedundancy.RedundancySupport = (NormeTra.UaBase.RedundancySupport)m_settings.RedundancyCapabilities.RedundancySupport;
                }

                // This instance serves the Server object's methods through its IServerMethods
                // implementation.
                m_serverObject.ServerMethods = this;
                // LinkModelToNode binds the model to the existing Server node, and the handle it
                // returns is kept on the model.
                m_serverObject.ModelHandle = m_rootNodeManager.LinkModelToNode(
                ObjectIds.Server,
                m_serverObject,
                null,
                null,
                1000,
                false);

                // Server Diagnostics
                m_diagnostics = new ServerDiagnosticsModel(this);
                // The diagnostics model is enabled here. The EnabledFlag node's value and access
                // levels are set again further down through the internal client.
                m_diagnostics.EnabledFlag = true;
                m_diagnostics.ModelHandle = m_rootNodeManager.LinkModelToNode(
                ObjectIds.Server_ServerDiagnostics,
                m_diagnostics,
                null,
                null,
                1000,
                false);

                // start thread used to register with local discovery server.
                if (m_settings.RegistrationEnabled)
                {
                    m_registrationTimer = new Timer(OnRegisterServer, null, 1000, Timeout.Infinite);
                }

                // Server Configuration API
                m_configuration = new ServerConfigurationModel();
                // The configuration object lists PFX as the only supported private key format, a
                // maximum trust list size of 0 and multicast DNS as disabled. Capabilities and
                // product URI come from the settings, and application type and URI come from the
                // application.
                m_configuration.ServerCapabilities = m_settings.Capabilities;
                m_configuration.SupportedPrivateKeyFormats = new string[] { "PFX" };
                m_configuration.MaxTrustListSize = 0;
                m_configuration.MulticastDnsEnabled = false;
                m_configuration.ApplicationType = application.ApplicationType;
                m_configuration.ProductUri = m_settings.ProductUri;
                m_configuration.ApplicationUri = application.ApplicationUri;

                m_configuration.ModelHandle = RootNodeManager.LinkModelToNode(
                ObjectIds.ServerConfiguration,
                m_configuration,
                null,
                null,
                1000,
                false);

                // Assigned after linking, so the configuration model's methods are served by this
                // instance.
                m_configuration.ServerConfigurationMethods = this;

                SetUserManagementIfConfigured();

                // a custom node manager can have one or more certificate groups. these certificates are used to improve security but restricting
                // a resource to one or more security groups.
                m_certificateGroups = new Dictionary<NodeId, CertificateGroupModel>();

                // create the default group.
                CertificateGroupModel defaultCertificateGroup = new CertificateGroupModel();
                // Application.CertificateGroups must hold at least one group, and its first entry
                // at least one certificate type. Otherwise this indexing throws and startup
                // aborts. Only the first certificate type of that group is published.
                defaultCertificateGroup.CertificateTypes = new NodeId[] { Application.CertificateGroups[0].CertificateTypes[0].Id };
                defaultCertificateGroup.Group = Application.CertificateGroups[0];

                defaultCertificateGroup.ModelHandle = RootNodeManager.LinkModelToNode(
                ObjectIds.ServerConfiguration_CertificateGroups_DefaultApplicationGroup,
                defaultCertificateGroup,
                null,
                null,
                1000,
                false);

                // Both Writable and UserWritable are set on the trust list. It serves its own file
                // methods, and its read, write, add and remove requests go to this class's
                // OnTrustList handlers. UserData holds the owning group model.
                TrustListModel defaultTrustList = defaultCertificateGroup.TrustList;
                defaultTrustList.Writable = true;
                defaultTrustList.UserWritable = true;
                defaultTrustList.FileMethods = defaultCertificateGroup.TrustList;
                defaultTrustList.ReadTrustListRequested += OnTrustListRead;
                defaultTrustList.WriteTrustListRequested += OnTrustListWrite;
                defaultTrustList.AddCertificateRequested += OnTrustListAddCertificate;
                defaultTrustList.RemoveCertificateRequested += OnTrustListRemoveCertificate;
                defaultTrustList.UserData = defaultCertificateGroup;

                // The default trust list is linked to its fixed standard node id. Additional
                // groups instead find their trust list node by browse path.
                defaultTrustList.ModelHandle = RootNodeManager.LinkModelToNode(
                ObjectIds.ServerConfiguration_CertificateGroups_DefaultApplicationGroup_TrustList,
                defaultTrustList,
                null,
                null,
                1000,
                false);

                m_certificateGroups[ObjectIds.ServerConfiguration_CertificateGroups_DefaultApplicationGroup] = defaultCertificateGroup;

                // create additonal groups.
                for (Int32 ii = 1; ii < Application.CertificateGroups.Count; ii++)
                {
                    // Every group after the first gets a new CertificateGroupType object under
                    // CertificateGroups in namespace 1. For ii = 2 the requested node id is the
                    // string CertificateGroup2, and the browse name is the group's own Name. With
                    // a single configured group this loop body never runs.
                    CertificateGroup group = Application.CertificateGroups[ii];

                    CreateObjectSettings objectSettings = new CreateObjectSettings()
                    {
                        ParentNodeId = ObjectIds.ServerConfiguration_CertificateGroups,
                        ReferenceTypeId = ReferenceTypeIds.HasComponent,
                        RequestedNodeId = new NodeId("CertificateGroup" + ii.ToString(), 1),
                        BrowseName = new QualifiedName(group.Name, 1),
                        TypeDefinitionId = ObjectTypeIds.CertificateGroupType
                    };

                    // The new object is created with the default request context. Its TrustList
                    // child is then located by browsing from the new node rather than through a
                    // fixed id.
                    ObjectNode node = CoreNodeManager.CreateObject(DefaultRequestContext, objectSettings);

                    // create the model connected to the object.
                    CertificateGroupModel certificateGroup = new CertificateGroupModel();
                    // As with the default group, only the first certificate type of each group is
                    // published, so every group needs at least one.
                    certificateGroup.CertificateTypes = new NodeId[] { group.CertificateTypes[0].Id };

                    certificateGroup.ModelHandle = RootNodeManager.LinkModelToNode(
                    node.NodeId,
                    certificateGroup,
                    null,
                    null,
                    1000,
                    false);

                    certificateGroup.Group = group;

                    // initialize the trust list model.      
                    TrustListModel certificateTrustList = certificateGroup.TrustList;
                    certificateTrustList.Writable = true;
                    certificateTrustList.UserWritable = true;
                    certificateTrustList.FileMethods = certificateGroup.TrustList;
                    certificateTrustList.ReadTrustListRequested += OnTrustListRead;
                    certificateTrustList.WriteTrustListRequested += OnTrustListWrite;
                    certificateTrustList.AddCertificateRequested += OnTrustListAddCertificate;
                    certificateTrustList.RemoveCertificateRequested += OnTrustListRemoveCertificate;
                    certificateTrustList.UserData = certificateGroup;

                    // Try linking the new trustlist to the instance node created by CreateObject above. 
                    LinkTrustlistModelToCertificateGroup(certificateTrustList, node);

                    // The key is the requested node id.
                    m_certificateGroups[objectSettings.RequestedNodeId] = certificateGroup;

                    // make the trust list visible to users with the same permissions as the default group.
                    Node defaultCertificate = CoreNodeManager.FindInMemoryNode(ObjectIds.ServerConfiguration_CertificateGroups_DefaultApplicationGroup);

                    // The new group node receives the role permissions and access restrictions of
                    // the default group node. FindInMemoryNode must return that node here, because
                    // reading its properties from null would throw and abort startup.
                    CoreNodeManager.SetNodePermissions(
                    node.NodeId,
                    defaultCertificate.RolePermissions,
                    true);

                    CoreNodeManager.SetNodeAccessRestriction(
                    node.NodeId,
                    (AccessRestrictionType?)defaultCertificate.AccessRestrictions,
                    true);
                }

                // Server PublishSubscribe
                bool pubSubStarted = false;
                // PubSub runs only when the application supplies a connection provider and
                // StartPubSub reports success.
                var pubSubConfigProvider = Application.PubSubConnectionProvider;
                if (pubSubConfigProvider != null)
                {
                    pubSubStarted = StartPubSub(pubSubConfigProvider);
                }
                // Removing the HasComponent reference from Server is what hides the
                // PublishSubscribe object. This happens both when no provider is set and when
                // StartPubSub returns false.
                if (!pubSubStarted)
                {
                    //If Pubsub isn't used, delete pubsub node.
                    CoreNodeManager.DeleteReference(DefaultRequestContext, ObjectIds.Server, ReferenceTypeIds.HasComponent, false,
                    ObjectIds.PublishSubscribe, true);
                }

                // By the SynchronizationContext contract Send dispatches synchronously. The empty
                // delegate therefore returns only after the context has run it, which happens
                // before m_running is set.
                m_synchronizationContext.Send(delegate (object _)
                {
                }, null);

                // start handling requests.
                m_running = true;

                // Change Values for all Items in server namespace of the Folder to be populate with resource values
                InternalClient.WriteAttribute(
                DefaultRequestContext, VariableIds.Server_ServerCapabilities_LocaleIdArray,
                Attributes.Value, m_settings.AvailableLocaleIds);
                InternalClient.WriteAttribute(
                DefaultRequestContext, VariableIds.Server_ServerCapabilities_ServerProfileArray,
                Attributes.Value, m_settings.AvailableServerProfiles);
                // The message size limits come from the message context and are written as UInt32.
                InternalClient.WriteAttribute(DefaultRequestContext, VariableIds.Server_ServerCapabilities_MaxArrayLength,
                Attributes.Value, (UInt32)MessageContext.MaxArrayLength);
                InternalClient.WriteAttribute(DefaultRequestContext, VariableIds.Server_ServerCapabilities_MaxStringLength,
                Attributes.Value, (UInt32)MessageContext.MaxStringLength);
                InternalClient.WriteAttribute(DefaultRequestContext, VariableIds.Server_ServerCapabilities_MaxByteStringLength,
                Attributes.Value, (UInt32)MessageContext.MaxByteStringLength);
                // The three continuation point limits are narrowed to UInt16 by casts. The other
                // session and subscription limits are written as the limit properties hold them.
                InternalClient.WriteAttribute(
                DefaultRequestContext, VariableIds.Server_ServerCapabilities_MaxBrowseContinuationPoints,
                Attributes.Value, (UInt16)m_sessionLimits.MaxBrowseContinuationPoints);
                InternalClient.WriteAttribute(
                DefaultRequestContext, VariableIds.Server_ServerCapabilities_MaxHistoryContinuationPoints,
                Attributes.Value, (UInt16)m_sessionLimits.MaxHistoryContinuationPoints);
                InternalClient.WriteAttribute(
                DefaultRequestContext, VariableIds.Server_ServerCapabilities_MaxQueryContinuationPoints,
                Attributes.Value, (UInt16)m_sessionLimits.MaxQueryContinuationPoints);
                InternalClient.WriteAttribute(DefaultRequestContext, VariableIds.Server_ServerCapabilities_MaxSessions,
                Attributes.Value, m_sessionLimits.MaxSessionCount);
                InternalClient.WriteAttribute(DefaultRequestContext, VariableIds.Server_ServerCapabilities_MaxSubscriptions,
                Attributes.Value, subscriptionLimits.MaxSubscriptionCount);
                InternalClient.WriteAttribute(
                DefaultRequestContext, VariableIds.Server_ServerCapabilities_MaxSubscriptionsPerSession,
                Attributes.Value, subscriptionLimits.MaxSubscriptionsPerSession);
                InternalClient.WriteAttribute(
                DefaultRequestContext, VariableIds.Server_ServerCapabilities_MaxMonitoredItemsPerSubscription,
                Attributes.Value, subscriptionLimits.MaxMonitoredItemsPerSubscription);
                InternalClient.WriteAttribute(
                DefaultRequestContext, VariableIds.Server_ServerCapabilities_OperationLimits_MaxMonitoredItemsPerCall,
                Attributes.Value, m_sessionLimits.MaxMonitoredItemsPerCall);
                InternalClient.WriteAttribute(
                DefaultRequestContext, VariableIds.Server_ServerCapabilities_OperationLimits_MaxNodesPerBrowse,
                Attributes.Value, m_sessionLimits.MaxNodesPerBrowse);
                InternalClient.WriteAttribute(
                DefaultRequestContext, VariableIds.Server_ServerCapabilities_OperationLimits_MaxNodesPerHistoryReadData,
                Attributes.Value, m_sessionLimits.MaxNodesPerHistoryDataRead);
                InternalClient.WriteAttribute(
                DefaultRequestContext, VariableIds.Server_ServerCapabilities_OperationLimits_MaxNodesPerHistoryReadEvents,
                Attributes.Value, m_sessionLimits.MaxNodesPerHistoryEventRead);
                InternalClient.WriteAttribute(
                DefaultRequestContext, VariableIds.Server_ServerCapabilities_OperationLimits_MaxNodesPerHistoryUpdateData,
                Attributes.Value, m_sessionLimits.MaxNodesPerHistoryDataUpdate);
                InternalClient.WriteAttribute(
                DefaultRequestContext, VariableIds.Server_ServerCapabilities_OperationLimits_MaxNodesPerHistoryUpdateEvents,
                Attributes.Value, m_sessionLimits.MaxNodesPerHistoryEventUpdate);
                InternalClient.WriteAttribute(
                DefaultRequestContext, VariableIds.Server_ServerCapabilities_OperationLimits_MaxNodesPerMethodCall,
                Attributes.Value, m_sessionLimits.MaxNodesPerMethodCall);
                InternalClient.WriteAttribute(
                DefaultRequestContext, VariableIds.Server_ServerCapabilities_OperationLimits_MaxNodesPerNodeManagement,
                Attributes.Value, m_sessionLimits.MaxNodesPerNodeManagement);
                InternalClient.WriteAttribute(DefaultRequestContext, VariableIds.Server_ServerCapabilities_OperationLimits_MaxNodesPerRead,
                Attributes.Value, m_sessionLimits.MaxNodesPerRead);
                InternalClient.WriteAttribute(
                DefaultRequestContext, VariableIds.Server_ServerCapabilities_OperationLimits_MaxNodesPerRegisterNodes,
                Attributes.Value, m_sessionLimits.MaxNodesPerRegisterNodes);
                InternalClient.WriteAttribute(
                DefaultRequestContext, VariableIds.Server_ServerCapabilities_OperationLimits_MaxNodesPerTranslateBrowsePathsToNodeIds,
                Attributes.Value, m_sessionLimits.MaxNodesPerTranslateBrowsePathsToNodeIds);
                InternalClient.WriteAttribute(
                DefaultRequestContext, VariableIds.Server_ServerCapabilities_OperationLimits_MaxNodesPerWrite,
                Attributes.Value, m_sessionLimits.MaxNodesPerWrite);
                // SetSubscriptionDurable is first marked not executable and then deleted below,
                // together with the sampling interval diagnostics array and LocalTime. All three
                // are gone from the address space once startup finishes.
                InternalClient.WriteAttribute(
                DefaultRequestContext, MethodIds.Server_SetSubscriptionDurable,
                Attributes.Executable, false);

                m_rootNodeManager.DeleteNode(
                DefaultRequestContext,
                VariableIds.Server_ServerDiagnostics_SamplingIntervalDiagnosticsArray,
                true);

                m_rootNodeManager.DeleteNode(
                DefaultRequestContext,
                VariableIds.Server_LocalTime,
                true);

                m_rootNodeManager.DeleteNode(
                DefaultRequestContext,
                MethodIds.Server_SetSubscriptionDurable,
                true);

                // Set Statistics Counters to be always enabled.
                InternalClient.WriteAttribute(
                    DefaultRequestContext,
                    VariableIds.Server_ServerDiagnostics_EnabledFlag,
                    Attributes.AccessLevel,
                    new Variant(AccessLevels.CurrentRead));

                // AccessLevel and UserAccessLevel are both reduced to CurrentRead, so clients can
                // read the flag but cannot write it. The value is then forced to true.
                InternalClient.WriteAttribute(
                    DefaultRequestContext,
                    VariableIds.Server_ServerDiagnostics_EnabledFlag,
                    Attributes.UserAccessLevel,
                    new Variant(AccessLevels.CurrentRead));

                // EnabledFlag can be changed by the UA client, if AccessLevel contains CurrentWrite; false will reset statistics counters to zero!
                InternalClient.WriteAttribute(
                    DefaultRequestContext,
                    VariableIds.Server_ServerDiagnostics_EnabledFlag,
                    Attributes.Value,
                    new Variant(true));

                // Aggregates are registered after the address space and capabilities are complete
                // and before the request queue exists.
                OnRegisterAggregates();

                // The product is computed as long so that it cannot overflow, and it is then
                // capped to fit an int. For example, 100 sessions give a MaxCount of 200, while
                // 2,000,000,000 sessions give 4,000,000,000, which is capped to Int32.MaxValue.
                m_preAuthenticatedRequestsQueue = new JobQueue<IEndpointIncomingRequest>(ThreadPool)
                {
                    MaxCount = (int)Math.Min(m_sessionLimits.MaxSessionCount * 2L, Int32.MaxValue)
                };
            }
            finally
            {
                if (TraceServerModuleInfo.IncludeProgramFlow)
                    TraceServerModuleInfo.ProgramFlow("<= ServerManager.OnServerStarting");
            }
        }
        #endregion

        #region protected void AddNodePermissions(NodeId nodeId, RolePermissionTypeCollection permissions, bool recursive)
        /// <summary>
        /// Adds node permissions to a node by overwriting existing Permissions
        /// If a RolePersmission already exists, its Permissions will be overwritten by the data from new RolePermission
        /// </summary>
        /// <param name="nodeId">The node id.</param>
        /// <param name="permissions">The permissions, which will be added to the Node. If permissions are already present, they will be overwritten.</param>
        /// <param name="recursive">If set to <c>true</c> [recursive].</param>
        protected void AddNodePermissions(NodeId nodeId, RolePermissionTypeCollection permissions, bool recursive)
        {
            if (TraceServerModuleInfo.IncludeInterfaceCall)
                TraceServerModuleInfo.InterfaceCall("=> ServerManager.AddNodePermissions");
            try
            {
                // Only the base namespace 0 and namespace 1 are accepted. A node id in namespace
                // 2, for example, first writes a warning trace and then throws
                // NotSupportedException without changing any permissions.
                if (nodeId.NamespaceIndex != 0 && nodeId.NamespaceIndex != 1)
                {
                    String message =
                    $"ServerManager.AddNodePermissions not supported for Namespace {nodeId.NamespaceIndex}";

                    if (TraceServerModuleInfo.IncludeWarning)
                        TraceServerModuleInfo.Warning(message);

                    throw new NotSupportedException(message);
                }

                // Accepted node ids go to the core node manager unchanged, together with the
                // recursive flag.
                CoreNodeManager.AddNodePermissions(nodeId, permissions, recursive);
            }
            finally
            {
                // The exit trace is written also when the NotSupportedException leaves the method.
                if (TraceServerModuleInfo.IncludeInterfaceCall)
                    TraceServerModuleInfo.InterfaceCall("<= ServerManager.AddNodePermissions");
            }
        }
        #endregion

        #region SetServerRedundancyCapabilities
        /// <summary>
        /// Evaluates Server Redundancy Capabilities from the Server Settings and
        /// if a Redundant Server Set will be supported.
        /// </summary>
        private void SetServerRedundancyCapabilities()
        {
            // Without redundancy capabilities in the settings, the ServerRedundancy node keeps its
            // default type.
            if (m_settings.RedundancyCapabilities == null)
                return;

            // Only Cold, Warm, Hot and HotAndMirrored switch the node to the non-transparent type.
            // Any other value falls through the switch and leaves the node unchanged.
            switch (m_settings.RedundancyCapabilities.RedundancySupport)
            {
                case NormeTra.UaSchema.RedundancySupport.Cold:
                case NormeTra.UaSchema.RedundancySupport.Warm:
                case NormeTra.UaSchema.RedundancySupport.Hot:
                case NormeTra.UaSchema.RedundancySupport.HotAndMirrored:
                    SetNonTransparentRedundancyType();
                    break;
            }
        }
        #endregion

        #region SetNonTransparentRedundancyType
        /// <summary>
        /// Sets a NonTransparentRedundancyType for an already existing Server Redundancy Node.
        /// </summary>
        private void SetNonTransparentRedundancyType()
        {
            // The existing HasTypeDefinition reference to ServerRedundancyType is removed before
            // the new one is added, so the node ends up with exactly one type definition. The
            // ServerUriArray property is attached afterwards.
            RootNodeManager.DeleteReference(
            DefaultRequestContext,
            ObjectIds.Server_ServerRedundancy,
            ReferenceTypeIds.HasTypeDefinition,
            false,
            ObjectTypeIds.ServerRedundancyType,
            true);

            RootNodeManager.AddReference(
            DefaultRequestContext,
            ObjectIds.Server_ServerRedundancy,
            ReferenceTypeIds.HasTypeDefinition,
            false,
            ObjectTypeIds.NonTransparentRedundancyType,
            true);

            RootNodeManager.AddReference(
            DefaultRequestContext,
            ObjectIds.Server_ServerRedundancy,
            ReferenceTypeIds.HasProperty,
            false,
            VariableIds.Server_ServerRedundancy_ServerUriArray,
            true);

            //Write ServerUri Array
            if (m_settings.RedundancyCapabilities.AlternativeServerList != null)
            {
                // The value is written only when an alternative server list is configured. Without
                // one, the variable keeps whatever value it already has.
                InternalClient.WriteAttribute(
                DefaultRequestContext,
                VariableIds.Server_ServerRedundancy_ServerUriArray,
                Attributes.Value,
                m_settings.RedundancyCapabilities.AlternativeServerList);
            }
        }
        #endregion

        #region GetTrustListNodeId
        /// <summary>
        /// Translates a one-step relative path from the group node: a forward HasComponent
        /// reference to a target named TrustList. The results are gathered in the BrowsePathResult
        /// created here.
        /// </summary>
        private NodeId GetTrustListNodeId(ObjectNode certificateGroupNode)
        {
            // go translate "TrustList" from the node to find the trust list node id.
            BrowsePathResult result = new BrowsePathResult();

            InternalClient.Translate(
            DefaultRequestContext,
            certificateGroupNode.NodeId,
            new RelativePath()
            {
                Elements = new RelativePathElementCollection()
                {
                    new RelativePathElement()
                    {
                        TargetName = "TrustList",
                        IsInverse = false,
                        ReferenceTypeId = ReferenceTypeIds.HasComponent
                    }
                }
            },
            0,
            result);

            // On a good status only the first target is used and cast to NodeId; a bad status
            // returns null.
            if (result.StatusCode.IsGood())
            {
                return (NodeId)result.Targets[0].TargetId;
            }

            return null;
        }
        #endregion

        #region LinkTrustlistModelToCertificateGroup
        /// <summary>
        /// Links a trust list model to the TrustList node found under an additional certificate
        /// group's object.
        /// </summary>
        private void LinkTrustlistModelToCertificateGroup(TrustListModel trustList, ObjectNode certificateGroupNode)
        {
            NodeId trustListNodeId = GetTrustListNodeId(certificateGroupNode);

            // If no trust list node is found, the model stays unlinked and no error is raised.
            if (trustListNodeId != null)
            {
                trustList.ModelHandle = RootNodeManager.LinkModelToNode(
                    trustListNodeId,
                    trustList,
                    null,
                    null,
                    1000,
                    false);
            }
        }
        #endregion

        #region ITraceObjectMethods Members
        /// <summary>
        /// Configures the trace settings of the server.
        /// </summary>
        public virtual StatusCode Configure(
        RequestContext context,
        TraceObjectModel model,
        UInt32 maxEntriesPerLog,
        Byte maxLogFileBackups,
        Boolean fastTrace)
        {
            // The settings object reached through Application.ApplicationSettings is changed,
            // saved, passed to the core node manager and applied globally, in that order.
            TraceSettings settings = Application.ApplicationSettings.TraceSettings;

            // A missing online configuration is replaced by a new one before its limits are read.
            // This happens even when the call is then rejected.
            if (settings.OnlineConfiguration == null)
            {
                settings.OnlineConfiguration = new OnlineTraceConfiguration();
            }

            // The range checks run before any trace value changes. With a hypothetical minimum of
            // 1000 and maximum of 100000, a value of 500 returns BadOutOfRange "MaxEntriesPerLog
            // too small" and 200000 returns "too big", and nothing is saved. MaxLogFileBackups has
            // only an upper bound.
            if (maxEntriesPerLog < settings.OnlineConfiguration.MaxEntriesPerLogMinimum)
            {
                return new StatusCode(StatusCodes.BadOutOfRange, "MaxEntriesPerLog too small");
            }

            if (maxEntriesPerLog > settings.OnlineConfiguration.MaxEntriesPerLogMaximum)
            {
                return new StatusCode(StatusCodes.BadOutOfRange, "MaxEntriesPerLog too big");
            }

            if (maxLogFileBackups > settings.OnlineConfiguration.MaxLogFileBackupsMaximum)
            {
                return new StatusCode(StatusCodes.BadOutOfRange, "MaxLogFileBackups too big");
            }

            // The new values are stored only after all three checks have passed.
            settings.FastTrace = fastTrace;
            settings.MaxLogFileBackups = maxLogFileBackups;
            settings.MaxEntriesPerLog = maxEntriesPerLog;

            // The configuration is saved before the running trace is reconfigured, so the saved
            // change remains even if a later step throws.
            Application.SaveConfiguration(true);

            ((CoreNodeManager)CoreNodeManager).UpdateTraceSettings(context, settings);

            TraceBase.ApplyGlobalSettings(settings, false);

            // Good is returned only after saving, the core node manager update and the global
            // apply have all completed without throwing.
            return StatusCodes.Good;
        }
        #endregion

    }
}
