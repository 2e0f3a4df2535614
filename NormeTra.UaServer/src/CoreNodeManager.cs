/*
 * Loads the standard namespace-0 node set at startup and adds server-specific nodes on top of it.
 * The node set comes from the server's node-set assembly if one is configured; otherwise, or if
 * that import fails, it comes from a copy embedded beside NodeId. If trace settings allow it, a
 * trace model is imported into namespace index 1, and its permissions, method bindings and
 * variable values are set from the application's trace settings. At run time the class routes
 * ConditionRefresh and ConditionRefresh2 to the subscription manager and lets a registered handler
 * replace history event handle lookup. It passes event monitoring changes that the base accepted
 * on to the server.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using NormeTra.UaBase;
using NormeTra.UaSchema;
using LocalizedText = NormeTra.UaBase.LocalizedText;
using NormeTra.UaServer.Model;
using ObjectIds = NormeTra.UaBase.ObjectIds;
using MethodIds = NormeTra.UaBase.MethodIds;
using DataTypeIds = NormeTra.UaBase.DataTypeIds;

namespace NormeTra.UaServer
{
    /// <summary> 
    /// The node manager for the ns=0 namespace. 
    /// </summary>
    /// <remarks>
    /// This node manager creates and manages the common nodes defined in the ns=0 namespace.
    /// </remarks>
    internal class CoreNodeManager : BaseNodeManager
    {
        #region Private Fields

        /// <summary>
        /// Stays null until SetGetHistoryEventHandleOverride is called. While it is non-null,
        /// GetHistoryEventHandle hands the whole lookup to it and skips the base behaviour.
        /// </summary>
        private GetHistoryEventHandleEventHandler m_GetHistoryEventHandleOverride;

        #endregion

        #region Constructors
        /// <summary>
        /// Creates a node manager for a server that exposes several variables.
        /// </summary>
        /// <param name="server">The server that the node manager belongs to.</param>
        /// <param name="namespaceUris">An array of strings</param>
        public CoreNodeManager(ServerManager server, params string[] namespaceUris)
            : base(server, namespaceUris)
        {
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Does any initialization required before the address space can be used.
        /// </summary>
        public override void Startup()
        {
            // An exception from any step below is traced and swallowed, so Startup does not throw.
            // The steps after the failing one are skipped, so a failed fallback import also means
            // no notifier, modelling-rule references or vendor properties.
            try
            {
                // A null assembly here means the embedded node set is used directly.
                System.Reflection.Assembly nodeSetAssembly = Server.OpcUaNodeSetAssembly;

                if (nodeSetAssembly != null)
                {
                    try
                    {
                        ImportUaNodeset(nodeSetAssembly, "Opc.Ua.NodeSet2.xml");
                    }
                    catch (Exception e)
                    {
                        // Setting the variable to null after a failed import makes the fallback
                        // block below run, so a broken external assembly still ends with the
                        // embedded node set loaded.
                        TraceBase<TraceServerModuleInfo>.Warning(e, "Could not load NodeSet from the OpcUaNodeSetAssembly ({0})", nodeSetAssembly.GetName().Name);
                        nodeSetAssembly = null;
                    }
                }

                // This block runs in two cases: no assembly was configured, or importing from it
                // threw.
                if (nodeSetAssembly == null)
                {
                    string resourceName = "NormeTra.UaBase.Opc.Ua.NodeSet2.xml";
                    // The resource name must match the embedded resource's full manifest name in
                    // the assembly that defines NodeId.
                    ImportUaNodeset(typeof(NodeId).Assembly, resourceName);
                }

                // The trace object is built only when TraceSettings exists and OnlineConfiguration
                // is either absent or Enabled. An absent OnlineConfiguration therefore counts as
                // enabled.
                if (Server.Application.ApplicationSettings.TraceSettings != null)
                {
                    if (Server.Application.ApplicationSettings.TraceSettings.OnlineConfiguration == null
                        || Server.Application.ApplicationSettings.TraceSettings.OnlineConfiguration.Enabled)
                    {
                        InitializeTraceObject();
                    }
                }

                // declare the server object to be a notifier (required for event forwarding)
                AddNotifier(ObjectIds.Server);

                // Add the standard object that represents the Modelling rule constraints
                AddReference(Server.DefaultRequestContext, ObjectIds.Server_ServerCapabilities_ModellingRules, ReferenceTypeIds.Organizes, false, ObjectIds.ModellingRule_Mandatory, false);
                // Each of these calls adds one Organizes reference from the ModellingRules folder
                // to one rule object, and they differ only in the target rule.
                AddReference(Server.DefaultRequestContext, ObjectIds.Server_ServerCapabilities_ModellingRules, ReferenceTypeIds.Organizes, false, ObjectIds.ModellingRule_Optional, false);
                AddReference(Server.DefaultRequestContext, ObjectIds.Server_ServerCapabilities_ModellingRules, ReferenceTypeIds.Organizes, false, ObjectIds.ModellingRule_ExposesItsArray, false);
                AddReference(Server.DefaultRequestContext, ObjectIds.Server_ServerCapabilities_ModellingRules, ReferenceTypeIds.Organizes, false, ObjectIds.ModellingRule_MandatoryPlaceholder, false);
                AddReference(Server.DefaultRequestContext, ObjectIds.Server_ServerCapabilities_ModellingRules, ReferenceTypeIds.Organizes, false, ObjectIds.ModellingRule_OptionalPlaceholder, false);

                // Delete Aliases references
                DeleteReference(Server.DefaultRequestContext, ObjectIds.ObjectsFolder, ReferenceTypeIds.Organizes, false, ObjectIds.Aliases, true);

                // The vendor properties are created last, so they exist only if every earlier step
                // succeeded.
                SetExtraInfo();
            }
            catch (Exception e)
            {
                // The concrete type name is logged, and whatever the earlier steps already added
                // stays in the address space.
                TraceBase<TraceServerInternalModuleInfo>.Error(e, "Failed to start node manager: " + GetType().Name);
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Reads the embedded server model, points its namespace table at the server's namespace
        /// index 1 and imports it. It then secures the Server.Trace nodes, binds the Configure and
        /// SetTraceLevel methods, writes the current trace settings into the variables and rewrites
        /// two argument descriptions. All nodes are addressed by string ids such as
        /// "Server.Trace.Configure" in namespace index 1.
        /// </summary>
        private void InitializeTraceObject()
        {
            var doc = new XmlDocument();
            const string modelName = "NormeTra.UaServer.servermodel.xml";
            // The resource name must match the manifest resource name of servermodel.xml in this
            // class's assembly exactly.
            using (Stream input = GetType().Assembly.GetManifestResourceStream(modelName))
            {
                doc.Load(input);

                // Only the top-level children of the root element are scanned, and only the first
                // NamespaceUris element is changed. If there is no such element, the document is
                // imported as loaded.
                for (var ii = doc.DocumentElement.FirstChild; ii != null; ii = ii.NextSibling)
                {
                    if (ii.LocalName != "NamespaceUris")
                    {
                        continue;
                    }

                    // Whatever URIs the model listed are replaced by a single Uri element holding
                    // the server's namespace at index 1. This makes the model's nodes land in the
                    // namespace that the ns=1 string ids below refer to.
                    ii.InnerXml = "<Uri>" + Server.NamespaceUris[1] + "</Uri>";
                    break;
                }
            }

            // The edited document is written to memory and rewound to position 0, so the import
            // reads it from the start rather than from the end of the written data.
            using (var stream = new MemoryStream())
            {
                doc.Save(stream);
                stream.Position = 0;
                try
                {
                    // An import failure is only traced as a warning. The rest of this method still
                    // runs.
                    ImportUaNodeset(stream);
                }
                catch (Exception e)
                {
                    TraceBase<TraceServerModuleInfo>.Warning(e, "Could not load server model NodeSet");
                }
            }

            // setup static nodes
            RolePermissionTypeCollection methodPermits = new RolePermissionTypeCollection
            {
                new RolePermissionType
                {
                    // Of these three roles, only ConfigureAdmin is given Call and Write. Anonymous
                    // may only browse and read, and SecurityAdmin may additionally read role
                    // permissions.
                    RoleId = ObjectIds.WellKnownRole_ConfigureAdmin,
                    Permissions = PermissionTypeDataType.Call | PermissionTypeDataType.Write | PermissionTypeDataType.Read | PermissionTypeDataType.Browse
                },
                new RolePermissionType
                {
                    RoleId = ObjectIds.WellKnownRole_Anonymous,
                    Permissions = PermissionTypeDataType.Browse | PermissionTypeDataType.Read
                },
                new RolePermissionType
                {
                    RoleId = ObjectIds.WellKnownRole_SecurityAdmin,
                    Permissions = PermissionTypeDataType.Browse | PermissionTypeDataType.Read | PermissionTypeDataType.ReadRolePermissions
                }
            };
            // The role list is attached to the Server.Trace object node.
            SetNodePermissions(new NodeId("Server.Trace", 1), methodPermits, true);
            // Access to Server.Trace additionally requires a signed connection.
            SetNodeAccessRestriction(new NodeId("Server.Trace", 1), AccessRestrictionType.SigningRequired, true);

            // Both trace methods share this single instance, and its TraceObjectMethods is the
            // server itself, so method calls reach the server.
            TraceObjectModel methodObject = new TraceObjectModel
            {
                TraceObjectMethods = Server
            };

            SetMethodDispatcher(new NodeId("Server.Trace.Configure", 1), methodObject, null); // This function assings the instance of the  object that contains the method
            SetMethodDispatcher(new NodeId("Server.Trace.SetTraceLevel", 1), methodObject, null); // This function assings the instance of the  object that contains the method

            // Update description for OnlineConfiguration Method
            TraceSettings traceSettings = Server.Application.ApplicationSettings.TraceSettings;
            // This is the first write of the trace variables' values. It takes the same path as
            // later settings changes.
            UpdateTraceSettings(Server.DefaultRequestContext, traceSettings);

            // The argument descriptions are rewritten only when OnlineConfiguration exists,
            // because the limits quoted in them come from it.
            if (traceSettings.OnlineConfiguration != null)
            {
                // Get input arguments of the method
                VariableNode traceMethodArgs = FindInMemoryNode(new NodeId("Server.Trace.Configure.InputArguments", 1)) as VariableNode;
                // The InputArguments property holds an array of extension objects, each wrapping
                // one Argument.
                Variant variant = traceMethodArgs.Value;

                ExtensionObject[] arguments = variant.ToExtensionObjectArray();

                foreach (ExtensionObject argument in arguments)
                {
                    Argument arg = ExtensionObject.GetObject<Argument>(argument);
                    // Only the arguments named MaxEntriesPerLog and MaxLogFileBackups get new
                    // descriptions, and any other argument is left as it is. For example, with a
                    // minimum of 100 and a maximum of 5000, the text reads "MaxEntriesPerLog can
                    // be configured with a value between 100 and 5000".
                    if (arg.Name == "MaxEntriesPerLog")
                    {
                        // Update Arg description for MaxEntriesPerLog
                        arg.Description = new LocalizedText($"{arg.Name} can be configured with a value between {traceSettings.OnlineConfiguration.MaxEntriesPerLogMinimum} and {traceSettings.OnlineConfiguration.MaxEntriesPerLogMaximum}");
                    }
                    else if (arg.Name == "MaxLogFileBackups")
                    {
                        // Update Arg description for MaxLogFileBackups
                        arg.Description = new LocalizedText($"{arg.Name} can be configured with a value smaller or equal to {traceSettings.OnlineConfiguration.MaxLogFileBackupsMaximum}");
                    }
                }
            }
        }

        /// <summary>
        /// Publishes two read-only string properties, SdkLicenseOwner and SdkLicenseStatus, under
        /// the server's VendorServerInfo object. Their values are derived from the product license
        /// the server returns.
        /// </summary>
        private void SetExtraInfo()
        {
            // These defaults remain when GetProductLicense returns null.
            string owner = "None";
            string infoStr = "Evaluation - Expires After 1 Hour";

            var license = Server.GetProductLicense();
            if (license != null)
            {
                owner = license.OwnerCompanyName;

                // An ExpiryDate of DateTime.MinValue is treated as having no expiry date, and
                // IsTrial then decides between the trial text and "Licensed".
                if (license.ExpiryDate == DateTime.MinValue)
                {
                    if (license.IsTrial)
                    {
                        infoStr = "Trial - Expires After 1 Hour";
                    }
                    else
                    {
                        infoStr = "Licensed";
                    }
                }
                else
                {
                    // With a real expiry date, the status shows that date converted to the
                    // server's local time and formatted as year-month-day.
                    infoStr = string.Format("Expires on {0}", license.ExpiryDate.ToLocalTime().ToString("yyyy-MM-dd"));
                }
            }

            // AccessLevel 1 sets only the CurrentRead bit, so clients can read the value but not
            // write it. The requested string NodeId in namespace index 1 gives the property a
            // fixed, predictable id.
            CreateVariableSettings settings = new CreateVariableSettings()
            {
                ParentNodeId = ObjectIds.Server_VendorServerInfo,
                ReferenceTypeId = ReferenceTypeIds.HasProperty,
                RequestedNodeId = new NodeId("SdkLicenseOwner", 1),
                BrowseName = new QualifiedName("SdkLicenseOwner", 1),
                AccessLevel = 1,
                DataType = DataTypeIds.String,
                ValueRank = ValueRanks.Scalar,
                MinimumSamplingInterval = 0,
                Historizing = false,
                TypeDefinitionId = VariableTypeIds.PropertyType,
                Value = owner
            };

            CreateVariable(Server.DefaultRequestContext, settings);

            // The second property uses the same settings except for its id, browse name and value.
            settings = new CreateVariableSettings()
            {
                ParentNodeId = ObjectIds.Server_VendorServerInfo,
                ReferenceTypeId = ReferenceTypeIds.HasProperty,
                RequestedNodeId = new NodeId("SdkLicenseStatus", 1),
                BrowseName = new QualifiedName("SdkLicenseStatus", 1),
                AccessLevel = 1,
                DataType = DataTypeIds.String,
                ValueRank = ValueRanks.Scalar,
                MinimumSamplingInterval = 0,
                Historizing = false,
                TypeDefinitionId = VariableTypeIds.PropertyType,
                Value = infoStr
            };

            CreateVariable(Server.DefaultRequestContext, settings);
        }

        /// <summary>
        /// Updates a dynamic variable.
        /// </summary>
        private void UpdateVariable(RequestContext context, NodeId nodeId, Variant value)
        {
            // If the Value handle cannot be obtained, or its UserData is not a VariableNode, the
            // method does nothing and reports nothing.
            NodeAttributeHandle handle = null;

            if (GetNodeHandle(context, nodeId, Attributes.Value, out handle).IsGood())
            {
                VariableNode node = handle.UserData as VariableNode;

                if (node != null)
                {
                    // Value, UTC timestamp and Good status are all set before ReportDataChanges,
                    // so monitored items receive the new value with a current timestamp.
                    node.Value = value;
                    node.Timestamp = DateTime.UtcNow;
                    node.StatusCode = NormeTra.UaBase.StatusCodes.Good;
                    ReportDataChanges(context, handle);
                }
            }
        }

        /// <summary>
        /// Called when Trace properties are updated.
        /// </summary>
        public void UpdateTraceSettings(RequestContext context, TraceSettings settings)
        {
            // The whole level mapping and all six variable writes happen under InMemoryNodeLock.
            // Other holders of that lock therefore never see only some of the trace variables
            // changed.
            lock (InMemoryNodeLock)
            {
                // An enum value not listed in the switch (Default) leaves the level at 0, the same
                // as None.
                int traceLevel = 0;

                // Update TraceLevel
                switch (settings.DefaultTraceLevel)
                {
                    // These numbers follow the enum order from None = 0 to Data = 8, and
                    // the DefaultTraceLevel variable stores them as plain integers.
                    case NormeTra.UaSchema.TraceLevel.None:
                        traceLevel = 0;
                        break;
                    case NormeTra.UaSchema.TraceLevel.Error:
                        traceLevel = 1;
                        break;
                    case NormeTra.UaSchema.TraceLevel.Warning:
                        traceLevel = 2;
                        break;
                    case NormeTra.UaSchema.TraceLevel.System:
                        traceLevel = 3;
                        break;
                    case NormeTra.UaSchema.TraceLevel.Info:
                        traceLevel = 4;
                        break;
                    case NormeTra.UaSchema.TraceLevel.InterfaceCall:
                        traceLevel = 5;
                        break;
                    case NormeTra.UaSchema.TraceLevel.Constructor:
                        traceLevel = 6;
                        break;
                    case NormeTra.UaSchema.TraceLevel.ProgramFlow:
                        traceLevel = 7;
                        break;
                    case NormeTra.UaSchema.TraceLevel.Data:
                        traceLevel = 8;
                        break;
                }

                // UpdateVariables
                UpdateVariable(context, new NodeId("Server.Trace.DefaultTraceLevel", 1), traceLevel);
                // Each setting is converted to a Variant at the call. A node id that cannot be
                // resolved is skipped inside UpdateVariable and does not stop the other writes.
                UpdateVariable(context, new NodeId("Server.Trace.MasterTraceEnabled", 1), settings.MasterTraceEnabled);
                UpdateVariable(context, new NodeId("Server.Trace.TraceFilePath", 1), settings.TraceFile);
                UpdateVariable(context, new NodeId("Server.Trace.MaxLogFileBackups", 1), settings.MaxLogFileBackups);
                UpdateVariable(context, new NodeId("Server.Trace.MaxEntriesPerLog", 1), settings.MaxEntriesPerLog);
                UpdateVariable(context, new NodeId("Server.Trace.FastTrace", 1), settings.FastTrace);
            }
        }
        #endregion

        #region Overridden Methods

        /// <summary>
        /// Returns an object that provides access to a node's methods.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="methodHandle">The method handle.</param>
        protected override CallMethodEventHandler GetMethodDispatcher(RequestContext context, MethodHandle methodHandle)
        {
            // Only calls whose ObjectId is ConditionType are matched here. The standard
            // ConditionRefresh methods are invoked on the type rather than on an instance.
            if (methodHandle.ObjectId == ObjectTypeIds.ConditionType)
            {
                if (methodHandle.MethodId == MethodIds.ConditionType_ConditionRefresh)
                {
                    return OnConditionRefresh;
                }

                if (methodHandle.MethodId == MethodIds.ConditionType_ConditionRefresh2)
                {
                    return OnConditionRefresh2;
                }
            }

            // Null means this node manager supplies no dispatcher for the requested method.
            return null;
        }

        /// <summary>
        /// Creates a NodeId for a node.
        /// </summary>
        /// <param name="parentNodeId">The parent node id.</param>
        /// <param name="browseName">Name of the browse.</param>
        /// <param name="nodeClass">The node class.</param>
        /// <param name="namespaceIndex">Index of the namespace.</param>
        protected override NodeId CreateNodeId(NodeId parentNodeId, QualifiedName browseName, NodeClass nodeClass, ushort namespaceIndex)
        {
            // check if if the string nodeids should be generated on the fly.
            if (parentNodeId != null && parentNodeId.IdType == IdType.String)
            {
                // Child ids are built from the parent id when the parent has a string id in the
                // same namespace and the new node is an Object or Variable. For example, parent
                // "Server.Trace" in namespace 1 with browse name "FastTrace" gives
                // "Server.Trace.FastTrace". Any other case falls back to the base implementation.
                string parent = parentNodeId.Identifier as string;

                if (parent != null && parentNodeId.NamespaceIndex == namespaceIndex)
                {
                    if (nodeClass == NodeClass.Object || nodeClass == NodeClass.Variable)
                    {
                        // Because the id is only parent plus browse name, ids stay distinct only
                        // as long as browse names are distinct under one parent.
                        return new NodeId(parent + "." + browseName.Name, namespaceIndex);
                    }
                }
            }

            return base.CreateNodeId(parentNodeId, browseName, nodeClass, namespaceIndex);
        }

        /// <summary>
        /// The first input argument is read as a UInt32 subscription id. Any exception, including a
        /// missing argument or a failed conversion, is returned as a StatusCode instead of being
        /// thrown.
        /// </summary>
        private StatusCode OnConditionRefresh(
            RequestContext context,
            MethodHandle methodHandle,
            IList<Variant> inputArguments,
            List<StatusCode> inputArgumentResults,
            List<Variant> outputArguments)
        {
            try
            {
                Server.SubscriptionManager.ConditionRefresh(context, inputArguments[0].ToUInt32());
                return StatusCodes.Good;
            }
            catch (Exception e)
            {
                return new StatusCode(e);
            }
        }

        /// <summary>
        /// The first two input arguments are read as UInt32 values: the subscription id and the
        /// monitored item id. As in OnConditionRefresh, any exception becomes the returned
        /// StatusCode.
        /// </summary>
        private StatusCode OnConditionRefresh2(
           RequestContext context,
           MethodHandle methodHandle,
           IList<Variant> inputArguments,
           List<StatusCode> inputArgumentResults,
           List<Variant> outputArguments)
        {
            try
            {
                Server.SubscriptionManager.ConditionRefresh2(context, inputArguments[0].ToUInt32(), inputArguments[1].ToUInt32());
                return StatusCodes.Good;
            }
            catch (Exception e)
            {
                return new StatusCode(e);
            }
        }

        /// <summary>
        /// Registers the callback to override the default GetHistoryEventHandle behavior.
        /// </summary>
        /// <remarks>
        /// Called when the HistoryReadEx service is called. The default implementation allows a historical event
        /// to be read to be accessed and creates a handle to it.
        /// </remarks>
        public void SetGetHistoryEventHandleOverride(GetHistoryEventHandleEventHandler handler)
        {
            // This replaces any handler set earlier, and passing null restores the base behaviour.
            m_GetHistoryEventHandleOverride = handler;
        }

        /// <summary>
        /// Called when the HistoryReadEx service is called. The default implementation allows a historical event
        /// to be read to be accessed and creates a handle to it.
        /// </summary>
        public override StatusCode GetHistoryEventHandle(RequestContext context, NodeId notifierId, out HistoryEventHandle handle)
        {
            // While an override is set, the base lookup is never called, and the override alone
            // must assign the out handle.
            if (m_GetHistoryEventHandleOverride != null) return m_GetHistoryEventHandleOverride(context, notifierId, out handle);

            return base.GetHistoryEventHandle(context, notifierId, out handle);
        }

        /// <summary>
        /// Begins monitoring for event notifications.
        /// </summary>
        protected override EventMonitoringResult StartEventMonitoring(
            RequestContext context,
            NotifierHandle notifierHandle,
            uint monitoredItemId,
            MonitoredItemCreateRequest settings,
            EventNotificationEventHandler callback)
        {
            // The base call runs first, and the server is notified only when it returns a good
            // status. The server therefore tracks only event items that the base accepted.
            EventMonitoringResult result = base.StartEventMonitoring(context, notifierHandle, monitoredItemId, settings, callback);

            if (StatusCode.IsGood(result.StatusCode))
            {
                Server.StartEventMonitoring(result, monitoredItemId, settings);
            }

            return result;
        }

        /// <summary>
        /// Change the filter used to event notifications.
        /// </summary>
        protected override EventMonitoringResult ModifyEventMonitoring(
            RequestContext context,
            MonitoredItemOperationHandle itemHandle,
            MonitoredItemModifyRequest settings)
        {
            EventMonitoringResult result = base.ModifyEventMonitoring(context, itemHandle, settings);

            if (StatusCode.IsGood(result.StatusCode))
            {
                Server.ModifyEventMonitoring(result, itemHandle, settings);
            }

            return result;
        }

        /// <summary>
        /// Ends the monitoring for event notifications.
        /// </summary>
        protected override StatusCode? StopEventMonitoring(RequestContext context, MonitoredItemOperationHandle itemHandle)
        {
            StatusCode? result = base.StopEventMonitoring(context, itemHandle);

            // A null result from the base means there is nothing to report for this item, so the
            // server is not notified.
            if (result != null)
            {
                if (StatusCode.IsGood(result.Value.Code))
                {
                    Server.StopEventMonitoring(result.Value, itemHandle);
                }
            }

            return result;
        }

        /// <summary>
        /// Changes the monitoring mode for event notifications.
        /// </summary>
        protected override StatusCode? SetEventMonitoringMode(RequestContext context, MonitoredItemOperationHandle itemHandle, MonitoringMode monitoringMode)
        {
            StatusCode? result = base.SetEventMonitoringMode(context, itemHandle, monitoringMode);

            // As in StopEventMonitoring, the server sees the mode change only when the base
            // returns a non-null, good status.
            if (result != null)
            {
                if (StatusCode.IsGood(result.Value.Code))
                {
                    Server.SetEventMonitoringMode(result.Value, itemHandle);
                }
            }

            return result;
        }

        #endregion
    }
}
