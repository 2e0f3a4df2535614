/*
 * Handles the server's lifecycle and several runtime services: starting and stopping, live changes
 * to trace settings, PubSub startup, registering aggregate functions, and audit events for secure
 * channels. Start runs the base start first, then attaches secure-channel handlers to the
 * transport listeners when auditing is on, and then raises ServerStarted. Those handlers build
 * audit event models and report them with admin-only role permissions. Stop runs the base stop and
 * then raises ServerStopped. OnServerStopping tears state down in a fixed order: the PubSub
 * binding and model on the stored synchronization context, then timers, subscriptions, sessions
 * and finally the root node manager. The fields m_running, m_publishSubscribeBinding,
 * m_publishSubscribeModel and m_synchronizationContext are shared between these paths.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using NormeTra.UaBase;
using NormeTra.UaSchema;
using LocalizedText = NormeTra.UaBase.LocalizedText;
using NormeTra.UaServer.Model;

namespace NormeTra.UaServer
{
    /// <summary>
    /// Manages the global server resources.
    /// </summary>
    public partial class ServerManager :
        SessionServerBase,
        IServerMethods,
        IServerConfigurationMethods,
        ITraceObjectMethods
    {
        #region Private Members

        /// <summary>
        /// Raised by the parameterless Stop only after base.Stop returns normally. An exception
        /// thrown by a handler is traced and swallowed, so Stop still completes.
        /// </summary>
        public event EventHandler ServerStopped;
        /// <summary>
        /// Raised by Start after base.Start and the audit listener hookup have succeeded. If
        /// base.Start throws, it is not raised. Handler exceptions are traced and swallowed.
        /// </summary>
        public event EventHandler ServerStarted;
        public event UntrustedUserCertificateEventHandler UntrustedUserCertificate;

        #endregion

        #region ITraceObjectMethods Members

        /// <summary>
        /// Changes the trace settings.
        /// </summary>
        /// <param name="context">The request context.</param>
        /// <param name="model">The trace settings object.</param>
        /// <param name="masterTraceEnabled">True if the master trace is enabled.</param>
        /// <param name="defaultTraceLevel">The trace level currently used by default.</param>
        /// <returns>Good unless an unexpected error occurs.</returns>
        public virtual UaBase.StatusCode SetTraceLevel(
            RequestContext context,
            TraceObjectModel model,
            bool masterTraceEnabled,
            Model.TraceLevel defaultTraceLevel)
        {
            // Every change below is made on this settings object, which is then saved, pushed to
            // the core node manager and applied globally. The caller's values therefore replace
            // what the application currently holds.
            UaSchema.TraceSettings settings = Application.ApplicationSettings.TraceSettings;

            // Makes sure OnlineConfiguration is non-null before the settings are saved and
            // applied. An existing configuration is kept as it is.
            if (settings.OnlineConfiguration == null)
            {
                settings.OnlineConfiguration = new OnlineTraceConfiguration();
            }

            // MasterTraceEnabled is always updated, even when the level below matches no case.
            settings.MasterTraceEnabled = masterTraceEnabled;

            // Maps each model trace level to the schema level of the same name, one for one. A
            // value outside the listed cases leaves DefaultTraceLevel at its previous value, while
            // the master flag change is still saved and applied.
            switch (defaultTraceLevel)
            {
                case Model.TraceLevel.None: { settings.DefaultTraceLevel = UaSchema.TraceLevel.None; break; }
                case Model.TraceLevel.Error: { settings.DefaultTraceLevel = UaSchema.TraceLevel.Error; break; }
                case Model.TraceLevel.Warning: { settings.DefaultTraceLevel = UaSchema.TraceLevel.Warning; break; }
                case Model.TraceLevel.System: { settings.DefaultTraceLevel = UaSchema.TraceLevel.System; break; }
                case Model.TraceLevel.Info: { settings.DefaultTraceLevel = UaSchema.TraceLevel.Info; break; }
                case Model.TraceLevel.InterfaceCall: { settings.DefaultTraceLevel = UaSchema.TraceLevel.InterfaceCall; break; }
                case Model.TraceLevel.Constructor: { settings.DefaultTraceLevel = UaSchema.TraceLevel.Constructor; break; }
                case Model.TraceLevel.ProgramFlow: { settings.DefaultTraceLevel = UaSchema.TraceLevel.ProgramFlow; break; }
                case Model.TraceLevel.Data: { settings.DefaultTraceLevel = UaSchema.TraceLevel.Data; break; }
            }

            // The steps run in order: persist the configuration, update the trace nodes owned by
            // the core node manager, then apply the settings to the tracing system. An exception
            // from any step propagates, so Good is returned only when all three complete.
            Application.SaveConfiguration(true);
            ((CoreNodeManager)CoreNodeManager).UpdateTraceSettings(context, settings);
            TraceBase.ApplyGlobalSettings(settings, false);

            return StatusCodes.Good;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the namespace uris.
        /// </summary>
        /// <value>The namespace uris.</value>
        public NamespaceTable NamespaceUris => MessageContext.NamespaceUris;

        /// <summary>
        /// Gets the type manager.
        /// </summary>
        /// <value>The type manager.</value>
        public TypeManager TypeManager => m_typeManager;

        /// <summary>
        /// Gets the filter manager.
        /// </summary>
        /// <value>The filter manager.</value>
        public FilterManager FilterManager => m_filterManager;

        /// <summary>
        /// Gets the scope mapper.
        /// </summary>
        /// <value>The scope mapper.</value>
        public IScopeMapper ScopeMapper => m_scopeMapper;

        /// <summary>
        /// Gets the certificate validator used to validate the user certificates.
        /// </summary>
        /// <value>The certificate validator.</value>
        public ICertificateValidator UserCertificateValidator => m_userCertificateValidator;

        /// <summary>
        /// Gets the aggregate manager.
        /// </summary>
        /// <value>The aggregate manager.</value>
        public AggregateManager AggregateManager => m_aggregateManager;

        /// <summary>
        /// Gets the subscription manager.
        /// </summary>
        /// <value>The subscription manager.</value>
        public SubscriptionManager SubscriptionManager => m_subscriptionManager;

        /// <summary>
        /// Gets a value indicating whether the server is running.
        /// </summary>
        /// <value>True if the server is running.</value>
        public bool IsRunning => m_running;

        /// <summary>
        /// Gets a value indicating whether a restart is in progress.
        /// </summary>
        /// <value>True if the restart is in progress.</value>
        public bool IsRestartInProgress { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the server is auditing.
        /// </summary>
        /// <value>True if the server is auditing.</value>
        public bool IsAuditEnabled => m_serverObject.Auditing;

        /// <summary>
        /// Gets the default request context.
        /// </summary>
        /// <value>The default requests context.</value>
        public RequestContext DefaultRequestContext => m_defaultRequestContext;

        /// <summary>
        /// Gets the diagnostics lock.
        /// </summary>
        /// <value>The diagnostics lock.</value>
        public object DiagnosticsLock => m_diagnostics;

        /// <summary>
        /// Gets the server diagnostics.
        /// </summary>
        /// <value>The server diagnostics.</value>
        public ServerDiagnosticsModel ServerDiagnostics => m_diagnostics;

        #endregion

        #region Private Methods

        /// <summary>
        /// Initializes PubSub
        /// </summary>
        /// <param name="provider">The connection provider that will be used by the PubSub stack.</param>
        private bool StartPubSub(IPubSubConnectionProvider provider)
        {
            // Validate license for PubSub
            ApplicationLicense license = GetProductLicense();
            // A null license skips both checks and lets PubSub start. A license without the PubSub
            // flag stops here, before any node is deleted or any model is created, and the caller
            // gets false.
            if (license != null && !license.PubSubSDK)
            {
                TraceBase<TraceServerModuleInfo>.Warning("License is not enabled for the PubSub SDK.");
                return false;
            }

            // The executable-name restriction applies only when the license names a PubSub
            // executable. The comparison is exact and case-sensitive, so "Server.exe" against
            // "server.exe" returns false.
            if (license != null && !string.IsNullOrEmpty(license.ProductExecutablePubSub))
            {
                string executableName = PlatformUtils.GetExecutableName();

                if (license.ProductExecutablePubSub != executableName)
                {
                    TraceBase<TraceServerModuleInfo>.Warning($"License is restricted to the Product Executable Name '{m_license.ProductExecutablePubSub}' but the current name is {executableName}.");
                    return false;
                }
            }

            // remove old PubSub nodes
            // method arguments
            m_rootNodeManager.DeleteNode(DefaultRequestContext, UaBase.MethodIds.PublishSubscribe_AddConnection, true);
            // These deletions run before BindModel further down. Each status is discarded, so a
            // node that is already missing does not stop startup. The true argument is passed the
            // same way on every call.
            m_rootNodeManager.DeleteNode(DefaultRequestContext, UaBase.MethodIds.PublishSubscribe_GetSecurityGroup, true);
            m_rootNodeManager.DeleteNode(DefaultRequestContext, UaBase.MethodIds.PublishSubscribe_GetSecurityKeys, true);
            m_rootNodeManager.DeleteNode(DefaultRequestContext, UaBase.MethodIds.PublishSubscribe_RemoveConnection, true);
            m_rootNodeManager.DeleteNode(DefaultRequestContext, UaBase.MethodIds.PublishSubscribe_SetSecurityKeys, true);

            // variables
            m_rootNodeManager.DeleteNode(DefaultRequestContext, UaBase.VariableIds.PublishSubscribe_ConfigurationProperties, true);
            m_rootNodeManager.DeleteNode(DefaultRequestContext, UaBase.VariableIds.PublishSubscribe_DefaultDatagramPublisherId, true);
            m_rootNodeManager.DeleteNode(DefaultRequestContext, UaBase.VariableIds.PublishSubscribe_DefaultSecurityKeyServices, true);

            // objects
            m_rootNodeManager.DeleteNode(DefaultRequestContext, UaBase.ObjectIds.PublishSubscribe_DataSetClasses, true);
            m_rootNodeManager.DeleteNode(DefaultRequestContext, UaBase.ObjectIds.PublishSubscribe_Diagnostics, true);
            m_rootNodeManager.DeleteNode(DefaultRequestContext, UaBase.ObjectIds.PublishSubscribe_KeyPushTargets, true);
            m_rootNodeManager.DeleteNode(DefaultRequestContext, UaBase.ObjectIds.PublishSubscribe_PubSubCapablities, true);
            m_rootNodeManager.DeleteNode(DefaultRequestContext, UaBase.ObjectIds.PublishSubscribe_SecurityGroups, true);

            // resolve config file
            string filePath = Application?.ApplicationSettings?.ServerSettings?.PublishSubscribe?.ConfigurationFile;

            if (filePath != null)
            {
                // Resolves the configured path to an absolute path with exceptions suppressed.
                // Because ReturnValidButMissing is set, a well-formed path to a file that does not
                // exist yet still gives a path rather than nothing.
                m_pubSubConfigurationFile = UaBase.FilePathUtils.GetAbsoluteFilePath(
                    filePath,
                    new UaBase.FilePathSettings() { SuppressExceptions = true, ReturnValidButMissing = true });
            }
            else
            {
                // Clears any path left over from an earlier start, so a removed setting does not
                // keep an old file in use.
                m_pubSubConfigurationFile = null;
            }

            // create PubSub variable service
            PubSubVariableService pubSubVariableService = new(this);

            // The model receives the message context, the variable service, the caller's
            // connection provider, and the two configuration methods of this class as delegates.
            // Loading and saving of the configuration file go through those delegates.
            PublishSubscribeModel model = new(
                MessageContext,
                pubSubVariableService,
                provider,
                LoadPubSubConfiguration,
                PersistPubSubConfiguration);

            // Stored before binding. If BindModel throws, or no binding exists, OnServerStopping
            // still disposes the model through its else branch.
            m_publishSubscribeModel = model;

            // expose PubSub model
            m_publishSubscribeBinding = CoreNodeManager.BindModel(
                UaBase.ObjectIds.PublishSubscribe,
                model,
                CreatePubSubInstances,
                m_synchronizationContext);

            // True is returned only after the model is bound under the PublishSubscribe object.
            // The two license checks are the only paths that return false.
            return true;
        }

        /// <summary>
        /// A callback used by the NodeManager to construct variables for instances.
        /// </summary>
        private CreateInstanceSettings CreatePubSubInstances(object arg)
        {
            // Every browse name and requested NodeId built below uses the last namespace index of
            // the core node manager. LINQ Last throws if that collection is empty.
            ushort namespaceIndex = CoreNodeManager.NamespaceIndexes.Last();

            // Chooses the node settings by the runtime type of the bound model object. The first
            // matching case wins, and each case returns at once.
            switch (arg)
            {
                case PubSubConnectionModel model:
                    {
                        // Connections get a predictable string NodeId. For example, a connection
                        // named "Udp1" requests "Server.PublishSubscribe.Udp1" in the chosen
                        // namespace, so two connections with the same Name request the same
                        // NodeId.
                        return new CreateObjectSettings()
                        {
                            BrowseName = new QualifiedName(model.Name, namespaceIndex),
                            RequestedNodeId = new NodeId("Server.PublishSubscribe." + model.Name, namespaceIndex),
                            ReferenceTypeId = UaBase.ReferenceTypeIds.HasPubSubConnection
                        };
                    }

                // Writer groups set no RequestedNodeId, so the node manager decides the
                // identifier. The same holds for reader groups, dataset writers, dataset readers
                // and diagnostics counters below. Only the browse name and the reference from the
                // parent are fixed.
                case WriterGroupModel model:
                    {
                        return new CreateObjectSettings()
                        {
                            BrowseName = new QualifiedName(model.Name, namespaceIndex),
                            ReferenceTypeId = UaBase.ReferenceTypeIds.HasWriterGroup
                        };
                    }

                case ReaderGroupModel model:
                    {
                        return new CreateObjectSettings()
                        {
                            BrowseName = new QualifiedName(model.Name, namespaceIndex),
                            ReferenceTypeId = UaBase.ReferenceTypeIds.HasReaderGroup
                        };
                    }

                case DataSetWriterModel model:
                    {
                        return new CreateObjectSettings()
                        {
                            BrowseName = new QualifiedName(model.Name, namespaceIndex),
                            ReferenceTypeId = UaBase.ReferenceTypeIds.HasDataSetWriter
                        };
                    }

                case DataSetReaderModel model:
                    {
                        return new CreateObjectSettings()
                        {
                            BrowseName = new QualifiedName(model.Name, namespaceIndex),
                            ReferenceTypeId = UaBase.ReferenceTypeIds.HasDataSetReader
                        };
                    }

                case PublishedDataSetModel model:
                    {
                        // The NodeId is built from the full folder path joined with dots. FullPath
                        // {"Plant", "DS1"} gives
                        // "Server.PublishSubscribe.PublishedDataSets.Plant.DS1". Folders use the
                        // same scheme, so a folder and a dataset with equal full paths request the
                        // same NodeId.
                        return new CreateObjectSettings()
                        {
                            RequestedNodeId = new NodeId("Server.PublishSubscribe.PublishedDataSets." + string.Join(".", model.FullPath), namespaceIndex),
                            BrowseName = new QualifiedName(model.Name, namespaceIndex),
                            ReferenceTypeId = UaBase.ReferenceTypeIds.HasComponent
                        };
                    }

                case DataSetFolderModel model:
                    {
                        // Folders are linked with Organizes, while published datasets use
                        // HasComponent. The NodeId scheme is otherwise the same as for published
                        // datasets.
                        return new CreateObjectSettings()
                        {
                            RequestedNodeId = new NodeId("Server.PublishSubscribe.PublishedDataSets." + string.Join(".", model.FullPath), namespaceIndex),
                            BrowseName = new QualifiedName(model.Name, namespaceIndex),
                            ReferenceTypeId = UaBase.ReferenceTypeIds.Organizes
                        };
                    }

                case SubscribedDataSetMirrorVariablesModel model:
                    {
                        // Unlike the other objects, the mirror container copies its Name into
                        // DisplayName and passes the model's role permissions on to the node.
                        return new CreateObjectSettings()
                        {
                            BrowseName = new QualifiedName(model.Name, namespaceIndex),
                            DisplayName = model.Name,
                            ReferenceTypeId = UaBase.ReferenceTypeIds.HasComponent,
                            RolePermissions = model.RolePermissions
                        };
                    }

                case SubscribedDataSetMirrorVariableModel model:
                    {
                        // A mirror variable takes its name, description, data type, value rank and
                        // array dimensions from the field metadata. AccessLevel is CurrentRead
                        // only, so clients can read the current value but the node grants no write
                        // access.
                        return new CreateVariableSettings()
                        {
                            BrowseName = new QualifiedName(model.FieldMetaData.Name, namespaceIndex),
                            DisplayName = model.FieldMetaData.Name,
                            Description = model.FieldMetaData.Description,
                            ReferenceTypeId = UaBase.ReferenceTypeIds.HasComponent,
                            AccessLevel = AccessLevels.CurrentRead,
                            RolePermissions = model.RolePermissions,
                            DataType = model.FieldMetaData.DataType,
                            ValueRank = model.FieldMetaData.ValueRank,
                            ArrayDimensions = model.FieldMetaData.ArrayDimensions
                        };
                    }

                case PubSubDiagnosticsCounterModel model:
                    {
                        // A counter is created as a variable with only a browse name and a
                        // HasComponent reference. Everything else is left to the node manager.
                        return new CreateVariableSettings()
                        {
                            BrowseName = new QualifiedName(model.Name, namespaceIndex),
                            ReferenceTypeId = UaBase.ReferenceTypeIds.HasComponent
                        };
                    }

                // Any other object type falls through to the null result below.
                default:
                    {
                        break;
                    }
            }


            // Null is returned for every argument not matched above, including null itself.
            return null;
        }
        #endregion

        #region Protected Members

        /// <summary>
        /// Registers an aggregator.
        /// </summary>
        /// <param name="aggregateId">The nodeid for the aggregation.</param>
        /// <param name="aggregateName">Name of the aggregate.</param>
        /// <param name="factory">The factory for the aggregator.</param>
        protected virtual void RegisterAggregate(
            NodeId aggregateId,
            QualifiedName aggregateName,
            AggregatorFactory factory)
        {
            // Requests a node with the caller's NodeId and browse name, of type
            // AggregateFunctionType, under the ServerCapabilities AggregateFunctions folder.
            AddNodeSettings settings = new()
            {
                ParentNodeId = UaBase.ObjectIds.Server_ServerCapabilities_AggregateFunctions,
                ReferenceTypeId = UaBase.ReferenceTypeIds.HasComponent,
                RequestedNodeId = aggregateId,
                BrowseName = aggregateName,
                TypeDefinitionId = UaBase.ObjectTypeIds.AggregateFunctionType,
                Attributes = new ObjectAttributes()
            };

            NodeId typeId = null;
            // On success, typeId receives the NodeId of the node that was created. That value
            // becomes the target of the history capabilities reference below.
            UaBase.StatusCode error = RootNodeManager.AddNode(DefaultRequestContext, settings, out typeId);

            // If the NodeId already exists, for example because the node was predefined or the
            // aggregate was registered before, only a HasComponent reference from the capabilities
            // folder to that node is added. The caller's id is then used as the target.
            if (error == StatusCodes.BadNodeIdExists)
            {
                error = RootNodeManager.AddReference(
                    DefaultRequestContext,
                    UaBase.ObjectIds.Server_ServerCapabilities_AggregateFunctions,
                    UaBase.ReferenceTypeIds.HasComponent,
                    false,
                    aggregateId,
                    true);

                typeId = aggregateId;
            }

            // When either path succeeded, the same node is also referenced from the
            // HistoryServerCapabilities AggregateFunctions folder, so one node appears under both
            // folders.
            if (error.IsGood())
            {
                error = RootNodeManager.AddReference(
                    DefaultRequestContext,
                    UaBase.ObjectIds.HistoryServerCapabilities_AggregateFunctions,
                    UaBase.ReferenceTypeIds.HasComponent,
                    false,
                    typeId,
                    true);
            }

            // A failure at any step is only traced. No exception is thrown and the method carries
            // on.
            if (error.IsBad())
            {
                TraceBase<TraceServerModuleInfo>.Error(error);
            }

            // The factory is registered whatever the address-space result, so the aggregate
            // manager can create the calculator even when node creation or linking failed.
            m_aggregateManager.RegisterFactory(aggregateId, factory);
        }

        /// <summary>
        /// Registers the aggregators.
        /// </summary>
        protected virtual void OnRegisterAggregates()
        {
            // Registers 37 standard aggregates, each with Aggregators.CreateStandardCalculator as
            // its factory. The method is virtual, so a subclass can replace this list or add to
            // it.
            RegisterAggregate(UaBase.ObjectIds.AggregateFunction_AnnotationCount, "AnnotationCount", Aggregators.CreateStandardCalculator);
            RegisterAggregate(UaBase.ObjectIds.AggregateFunction_Average, "Average", Aggregators.CreateStandardCalculator);
            RegisterAggregate(UaBase.ObjectIds.AggregateFunction_Count, "Count", Aggregators.CreateStandardCalculator);
            RegisterAggregate(UaBase.ObjectIds.AggregateFunction_Delta, "Delta", Aggregators.CreateStandardCalculator);
            RegisterAggregate(UaBase.ObjectIds.AggregateFunction_DeltaBounds, "DeltaBounds", Aggregators.CreateStandardCalculator);
            RegisterAggregate(UaBase.ObjectIds.AggregateFunction_DurationBad, "DurationBad", Aggregators.CreateStandardCalculator);
            RegisterAggregate(UaBase.ObjectIds.AggregateFunction_DurationGood, "DurationGood", Aggregators.CreateStandardCalculator);
            RegisterAggregate(UaBase.ObjectIds.AggregateFunction_DurationInStateNonZero, "DurationInStateNonZero", Aggregators.CreateStandardCalculator);
            RegisterAggregate(UaBase.ObjectIds.AggregateFunction_DurationInStateZero, "DurationInStateZero", Aggregators.CreateStandardCalculator);
            RegisterAggregate(UaBase.ObjectIds.AggregateFunction_End, "End", Aggregators.CreateStandardCalculator);
            RegisterAggregate(UaBase.ObjectIds.AggregateFunction_EndBound, "EndBound", Aggregators.CreateStandardCalculator);
            RegisterAggregate(UaBase.ObjectIds.AggregateFunction_Interpolative, "Interpolative", Aggregators.CreateStandardCalculator);
            RegisterAggregate(UaBase.ObjectIds.AggregateFunction_Maximum, "Maximum", Aggregators.CreateStandardCalculator);
            RegisterAggregate(UaBase.ObjectIds.AggregateFunction_Maximum2, "Maximum2", Aggregators.CreateStandardCalculator);
            RegisterAggregate(UaBase.ObjectIds.AggregateFunction_MaximumActualTime, "MaximumActualTime", Aggregators.CreateStandardCalculator);
            RegisterAggregate(UaBase.ObjectIds.AggregateFunction_MaximumActualTime2, "MaximumActualTime2", Aggregators.CreateStandardCalculator);
            RegisterAggregate(UaBase.ObjectIds.AggregateFunction_Minimum, "Minimum", Aggregators.CreateStandardCalculator);
            RegisterAggregate(UaBase.ObjectIds.AggregateFunction_Minimum2, "Minimum2", Aggregators.CreateStandardCalculator);
            RegisterAggregate(UaBase.ObjectIds.AggregateFunction_MinimumActualTime, "MinimumActualTime", Aggregators.CreateStandardCalculator);
            RegisterAggregate(UaBase.ObjectIds.AggregateFunction_MinimumActualTime2, "MinimumActualTime2", Aggregators.CreateStandardCalculator);
            RegisterAggregate(UaBase.ObjectIds.AggregateFunction_NumberOfTransitions, "NumberOfTransitions", Aggregators.CreateStandardCalculator);
            RegisterAggregate(UaBase.ObjectIds.AggregateFunction_PercentBad, "PercentBad", Aggregators.CreateStandardCalculator);
            RegisterAggregate(UaBase.ObjectIds.AggregateFunction_PercentGood, "PercentGood", Aggregators.CreateStandardCalculator);
            RegisterAggregate(UaBase.ObjectIds.AggregateFunction_Range, "Range", Aggregators.CreateStandardCalculator);
            RegisterAggregate(UaBase.ObjectIds.AggregateFunction_Range2, "Range2", Aggregators.CreateStandardCalculator);
            RegisterAggregate(UaBase.ObjectIds.AggregateFunction_StandardDeviationPopulation, "StandardDeviationPopulation", Aggregators.CreateStandardCalculator);
            RegisterAggregate(UaBase.ObjectIds.AggregateFunction_StandardDeviationSample, "StandardDeviationSample", Aggregators.CreateStandardCalculator);
            RegisterAggregate(UaBase.ObjectIds.AggregateFunction_Start, "Start", Aggregators.CreateStandardCalculator);
            RegisterAggregate(UaBase.ObjectIds.AggregateFunction_StartBound, "StartBound", Aggregators.CreateStandardCalculator);
            RegisterAggregate(UaBase.ObjectIds.AggregateFunction_TimeAverage, "TimeAverage", Aggregators.CreateStandardCalculator);
            RegisterAggregate(UaBase.ObjectIds.AggregateFunction_TimeAverage2, "TimeAverage2", Aggregators.CreateStandardCalculator);
            RegisterAggregate(UaBase.ObjectIds.AggregateFunction_Total, "Total", Aggregators.CreateStandardCalculator);
            RegisterAggregate(UaBase.ObjectIds.AggregateFunction_Total2, "Total2", Aggregators.CreateStandardCalculator);
            RegisterAggregate(UaBase.ObjectIds.AggregateFunction_VariancePopulation, "VariancePopulation", Aggregators.CreateStandardCalculator);
            RegisterAggregate(UaBase.ObjectIds.AggregateFunction_VarianceSample, "VarianceSample", Aggregators.CreateStandardCalculator);
            RegisterAggregate(UaBase.ObjectIds.AggregateFunction_WorstQuality, "WorstQuality", Aggregators.CreateStandardCalculator);
            RegisterAggregate(UaBase.ObjectIds.AggregateFunction_WorstQuality2, "WorstQuality2", Aggregators.CreateStandardCalculator);
        }

        #endregion

        #region SessionServerBase Members

        /// <summary>
        /// Called when the server is stopping.
        /// </summary>
        protected override void OnServerStopping()
        {
            // Cleared first, so IsRunning already reports false while the rest of the teardown
            // runs.
            m_running = false;

            // shutdown pub sub
            if (m_publishSubscribeBinding != null)
            {
                // Send runs the delegate on the synchronization context that was passed to
                // BindModel and waits for it to finish. The binding is therefore disposed before
                // the model, on that context, before teardown continues.
                m_synchronizationContext.Send(
                    _ =>
                    {
                        m_publishSubscribeBinding.Dispose();
                        m_publishSubscribeBinding = null;

                        m_publishSubscribeModel?.Dispose();
                        m_publishSubscribeModel = null;
                    },
                    null);
            }
            else if (m_publishSubscribeModel != null)
            {
                // With no binding there is nothing to marshal, so the model is disposed directly
                // on the calling thread.
                m_publishSubscribeModel.Dispose();
                m_publishSubscribeModel = null;
            }

            // Dropped only after the PubSub disposal above has used it. Code that runs later
            // cannot marshal through it.
            m_synchronizationContext = null;

            // cancel any timers.
            if (m_shutdownTimer != null)
            {
                // Each timer is disposed and its field set to null, so a second stop skips it.
                m_shutdownTimer.Dispose();
                m_shutdownTimer = null;
            }

            // The countdown timer is disposed while holding the lock on m_serverObject, so its
            // disposal cannot interleave with other code that holds the same lock.
            lock (m_serverObject)
            {
                if (m_secondsTillShutDownTimer != null)
                {
                    m_secondsTillShutDownTimer.Dispose();
                    m_secondsTillShutDownTimer = null;
                }
            }

            // cancel registration.
            if (m_registrationTimer != null)
            {
                // Stopping this timer ends further registration attempts driven by it.
                m_registrationTimer.Dispose();
                m_registrationTimer = null;
            }

            // stop all subscriptions.
            m_subscriptionManager.Shutdown();

            // close all sessions and cancel any pending requests.
            m_sessionManager.Shutdown();

            //shutdown the node managers.
            m_rootNodeManager.Shutdown();
            // The order is subscriptions, then sessions, then the root node manager, which is shut
            // down before it is disposed.
            m_rootNodeManager.Dispose();
        }
        #endregion

        #region IServerMethods Members

        /// <summary>
        /// Requests that the server shutdown.
        /// </summary>
        /// <param name="secondsTillShutdown">The seconds till shutdown.</param>
        /// <param name="shutdownReason">The shutdown reason.</param>
        /// <param name="restart">if set to <c>true</c> restart the server. </param>
        public virtual void Stop(uint secondsTillShutdown, LocalizedText shutdownReason, bool restart)
        {
            // Asks for a change to the Shutdown state through the default request context. The
            // delay in seconds, the reason and the restart flag are passed through, with
            // DateTime.MinValue as the time argument.
            RequestServerStateChange(
                DefaultRequestContext,
                m_serverObject,
                ServerState.Shutdown,
                DateTime.MinValue,
                secondsTillShutdown,
                shutdownReason,
                restart);
        }

        #endregion

        #region BaseServer Members

        /// <summary>
        /// Starts the server.
        /// </summary>
        /// <param name = "application" > The application.</param>
        /// <exception cref = "ServiceResultException" > Thrown if an error occurs. </exception>
        public override void Start(ApplicationInstanceBase application)
        {
            // Entry and exit traces are written only when interface-call tracing is on. The exit
            // trace sits in finally, so it is written even when Start throws.
            if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceServerModuleInfo>.InterfaceCall("=> ServerManager.Start");
            }

            // Exceptions from base.Start or from the listener hookup reach the caller. Only
            // exceptions from ServerStarted handlers are caught.
            try
            {
                // start.
                base.Start(application);

                // add additional listeners
                if (IsAuditEnabled)
                {
                    // Channel audit handlers are attached only when auditing is on at this point.
                    // Turning auditing on later does not attach them in this code.
                    foreach (ITransportListener listener in m_listeners)
                    {
                        listener.SecureChannelOpened += Listener_SecureChannelOpened;
                        listener.SecureChannelClosed += Listener_SecureChannelClosed;
                    }
                }

                // raise an event.
                EventHandler server_ServerStarted = ServerStarted;

                // The handler is copied to a local first, so a handler removed between the null
                // check and the call does not cause a null invocation. The event arguments are
                // passed as null.
                if (server_ServerStarted != null)
                {
                    try
                    {
                        server_ServerStarted(this, null);
                    }
                    catch (Exception e)
                    {
                        TraceBase<TraceServerModuleInfo>.Error(e, "Unexpected error raising ServerStarted event.");
                    }
                }
            }
            finally
            {
                if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceServerModuleInfo>.InterfaceCall("<= ServerManager.Start");
                }
            }
        }

        private void InitializeAuditEventModel(AuditChannelEventModel model, SecureChannelData e)
        {
            // Fills the fields that open and close audit events share from the channel data.
            // ServerId comes from the application URI, and Severity is fixed at 100.
            model.ActionTimeStamp = e.ActionTimeStamp;
            model.ClientAuditEntryId = e.ClientAuditEntryId;
            model.SecureChannelId = e.SecureChannelId;
            model.StatusCodeId = e.StatusCodeId;
            model.ServerId = Application.ApplicationSettings.ApplicationUri;
            model.Severity = 100;
            model.Status = e.Status;
        }

        private void Listener_SecureChannelClosed(object sender, CloseSecureChannelData e)
        {
            // Close events have fixed message, user and source strings and the
            // AuditChannelEventType. Only the shared fields are copied from the channel data.
            AuditChannelEventModel ev = new()
            {
                Message = "SecureChannel/CloseSecureChannel",
                ClientUserId = "System/CloseSecureChannel",
                SourceName = "SecureChannel/CloseSecureChannel",
                EventType = UaBase.ObjectTypeIds.AuditChannelEventType
            };
            InitializeAuditEventModel(ev, e);
            var evtInstance = ev.CreateEvent(FilterManager, true);
            ReportChannelAuditEvent(evtInstance);
        }

        private void Listener_SecureChannelOpened(object sender, OpenSecureChannelData e)
        {
            // Open events also carry the client certificate, its thumbprint, the request type, the
            // requested lifetime and the security mode. SecurityPolicyUri is taken from
            // SecurityProfileUri.
            AuditOpenSecureChannelEventModel ev = new()
            {
                Message = "SecureChannel/OpenSecureChannel",
                ClientUserId = "System/OpenSecureChannel",
                SourceName = "SecureChannel/OpenSecureChannel",
                EventType = UaBase.ObjectTypeIds.AuditOpenSecureChannelEventType,
                ClientCertificate = e.ClientCertificate,
                ClientCertificateThumbprint = e.ClientThumbprint,
                RequestType = e.RequestType,
                RequestedLifetime = e.RequestedLifetime,
                SecurityMode = e.SecurityMode,
                SecurityPolicyUri = e.SecurityProfileUri
            };

            InitializeAuditEventModel(ev, e);

            // The model is turned into an event instance through the filter manager before
            // reporting, the same way as for close events.
            var evtInstance = ev.CreateEvent(FilterManager, true);
            ReportChannelAuditEvent(evtInstance);
        }

        private void ReportChannelAuditEvent(GenericEvent e)
        {
            // Evaluates the admin role configuration against the effective role configurations.
            // The resulting permissions limit which roles can receive the event.
            var configs = GetAdminRoleConfiguration();
            var perms = RolePermissions.Evaluate(configs, EffectiveRoleConfigurations);
            e.RolePermissions = perms;
            // EncryptionRequired restricts the event to encrypted connections, on top of the role
            // permissions.
            e.AccessRestriction = AccessRestrictionType.EncryptionRequired;
            ReportEvent(e);
        }

        /// <summary>
        /// Stops the server.
        /// </summary>
        public override void Stop()
        {
            // Uses the same trace pattern as Start. If base.Stop throws, ServerStopped is not
            // raised, but the exit trace is still written.
            if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceServerModuleInfo>.InterfaceCall("=> ServerManager.Stop");
            }

            try
            {
                base.Stop();

                // raise an event.
                EventHandler onServerStopped = ServerStopped;

                if (onServerStopped != null)
                {
                    try
                    {
                        onServerStopped(this, null);
                    }
                    catch (Exception e)
                    {
                        TraceBase<TraceServerModuleInfo>.Error(e, "Unexpected error raising ServerStopped event.");
                    }
                }
            }
            finally
            {
                if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceServerModuleInfo>.InterfaceCall("<= ServerManager.Stop");
                }
            }
        }

        #endregion
    }
}
