/*
 * Binds object models to nodes in the address space. It resolves a model's node from its browse
 * path, picks the event notifier, creates instance nodes and NodeVersion properties, and wires
 * method dispatchers with disposables that later clear them. It also fills in defaults on event
 * models before turning them into events, and limits which attributes may flow from model to node.
 * UpdateReferences diffs a collection's old and new reference targets under a caller-supplied lock
 * and applies the differences. When the collection has a NodeVersion, it writes a new random
 * version and reports a GeneralModelChangeEvent; ConvertToTargetNodeIds and BrowseTypeDefinitionId
 * serve that path. Every server call here uses Server.DefaultRequestContext.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading;
using System.Xml.Serialization;

using NormeTra.UaBase;
using NormeTra.UaSchema;
using LocalizedText = NormeTra.UaBase.LocalizedText;

using Trace = NormeTra.UaBase.TraceBase<NormeTra.UaServer.TraceServerModuleInfo>;
using TraceInternal = NormeTra.UaBase.TraceBase<NormeTra.UaServer.TraceServerInternalModuleInfo>;

#endregion

namespace NormeTra.UaServer
{
    /// <summary>
    /// A class that combines a node manager and a model manager.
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
        /// <summary>
        /// Applies the set difference between oldTargets and newTargets as reference deletions and
        /// additions, then reports the change. Example: old {A, B} and new {B, C} delete A and add
        /// C, so verb carries both the ReferenceDeleted and ReferenceAdded bits. The ref parameter
        /// is replaced with newTargets, so the next call diffs against the state just applied.
        /// </summary>
        private void UpdateReferences(
            IReferenceModelDescriptor referenceDescriptor,
            NodeId nodeId,
            bool hasNodeVersion,
            ref ExpandedNodeId[] oldTargets,
            ExpandedNodeId[] newTargets, object gate,
            NodeAttributeHandle nodeVersionHandle,
            bool onlyReportTargetChanges)
        {
            NamespaceTable namespaceUris = Server.NamespaceUris;
            RequestContext requestContext = Server.DefaultRequestContext;

            List<ExpandedNodeId> deletedReferences;
            List<ExpandedNodeId> addedReferences;
            // Accumulates ModelChangeStructureVerbMask bits for this update. It stays 0 when the
            // target sets are equal, and then neither a version write nor an event follows.
            byte verb = 0;

            // The same gate must be passed for a given collection, so that two updates cannot both
            // diff against the same oldTargets and apply overlapping changes.
            lock (gate)
            {
                // Except is a distinct set difference, so a target listed twice is deleted or
                // added only once.
                deletedReferences = oldTargets.Except(newTargets).ToList();
                addedReferences = newTargets.Except(oldTargets).ToList();

                foreach (var deletedReference in deletedReferences)
                {
                    DeleteReference(
                        Server.DefaultRequestContext,
                        nodeId,
                        referenceDescriptor.ReferenceTypeId.ToNodeId(namespaceUris),
                        referenceDescriptor.IsInverse,
                        deletedReference,
                        referenceDescriptor.IsBidirectional);

                    // indicate changed target
                    verb = (byte)ModelChangeStructureVerbMask.ReferenceDeleted;
                }

                // Additions OR their bit into verb. Deletions assign theirs, which only works
                // because the deletion loop runs first while verb is still 0.
                foreach (var addedReference in addedReferences)
                {
                    AddReference(
                        Server.DefaultRequestContext,
                        nodeId,
                        referenceDescriptor.ReferenceTypeId.ToNodeId(namespaceUris),
                        referenceDescriptor.IsInverse,
                        addedReference,
                        referenceDescriptor.IsBidirectional);

                    verb |= (byte)ModelChangeStructureVerbMask.ReferenceAdded;
                }

                // On a repeated call with an equal list, both difference sets are empty and
                // nothing is deleted or added.
                oldTargets = newTargets;
            }

            // A ModelChangeEvent is only built when something changed and the collection carries a
            // NodeVersion. Otherwise, at most an info trace is written.
            if (verb != 0 && hasNodeVersion)
            {
                var changes = new List<ModelChangeStructureDataType>();

                // With onlyReportTargetChanges set, the collection node is neither listed in the
                // changes nor has its version written. Only the targets can appear.
                if (!onlyReportTargetChanges)
                {
                    changes.Add(new ModelChangeStructureDataType()
                    {
                        Affected = nodeId,
                        AffectedType = referenceDescriptor.TypeDefinitionId.ToNodeId(namespaceUris),
                        Verb = verb
                    });
                }

                // Without a version handle, no version is written anywhere, and changes holds at
                // most the collection's own entry.
                if (nodeVersionHandle != null)
                {
                    // create new random version
                    Variant newValue = (Variant)Guid.NewGuid().ToString();

                    // update version on collection
                    if (!onlyReportTargetChanges)
                    {
                        // The new GUID string goes to the collection's NodeVersion through its
                        // attribute handle, which avoids a lookup by browse name.
                        DataValue value = new DataValue()
                        {
                            WrappedValue = newValue
                        };

                        // write back
                        Write(Server.DefaultRequestContext, nodeVersionHandle, null, value);
                    }

                    // indicate changed target(s)
                    if (referenceDescriptor.IsBidirectional)
                    {
                        // update version on deleted target(s)
                        foreach (ExpandedNodeId deletedReference in deletedReferences)
                        {
                            NodeId targetId = deletedReference.ToNodeId(namespaceUris);
                            // The same GUID is written to the target's NodeVersion child by browse
                            // name. Only targets whose write returns a good status are listed in
                            // the event.
                            StatusCode result = Server.InternalClient.WriteValue(requestContext, targetId, (QualifiedName)"NodeVersion", newValue);
                            if (result.IsGood())
                            {
                                // A target without a HasTypeDefinition reference is reported with
                                // NodeId.Null as its type.
                                NodeId targetTypeDefinitionId = BrowseTypeDefinitionId(targetId);
                                changes.Add(new ModelChangeStructureDataType()
                                {
                                    Affected = targetId,
                                    AffectedType = targetTypeDefinitionId,
                                    Verb = (byte)ModelChangeStructureVerbMask.ReferenceDeleted
                                });
                            }
                        }

                        // update version on current target(s)
                        foreach (ExpandedNodeId addedReference in newTargets)
                        {
                            NodeId targetId = addedReference.ToNodeId(namespaceUris);
                            StatusCode result = Server.InternalClient.WriteValue(requestContext, targetId, (QualifiedName)"NodeVersion", newValue);
                            if (result.IsGood())
                            {
                                NodeId targetTypeDefinitionId = BrowseTypeDefinitionId(targetId);
                                changes.Add(new ModelChangeStructureDataType()
                                {
                                    Affected = targetId,
                                    AffectedType = targetTypeDefinitionId,
                                    Verb = (byte)ModelChangeStructureVerbMask.ReferenceAdded
                                });
                            }
                        }
                    }
                }

                // The list can be empty even though verb is nonzero. For example,
                // onlyReportTargetChanges on a non-bidirectional reference adds nothing, and then
                // no event is raised.
                if (changes.Any())
                {
                    GenericEvent modelChangeEvent = new GenericEvent(Server.FilterManager);
                    modelChangeEvent.Initialize(
                        eventId: null,
                        eventType: ObjectTypeIds.GeneralModelChangeEventType,
                        sourceNode: ObjectIds.Server,
                        sourceName: "Server",
                        severity: EventSeverity.Low,
                        message: (LocalizedText)"The address space has changed.");
                    // The collected entries are set on the event's Changes field as a single
                    // array.
                    modelChangeEvent.Set("Changes", new Variant(changes.ToArray()));
                    Server.ReportEvent(modelChangeEvent);
                }
            }
            else if (verb != 0 && !hasNodeVersion && Trace.IncludeInfo)
            {
                // Only reached when something changed but the collection has no NodeVersion, and
                // only if info tracing is enabled.
                Trace.Info($"The collection ({nodeId}) changed (verb: {verb}). Since there is no NodeVersion node, no ModelChangeEvent will be emitted.");
            }
        }

        /// <summary>
        /// Browses forward along HasTypeDefinition without subtypes and takes the first result. If
        /// the browse, the result or its node id is null at any step, it returns NodeId.Null
        /// instead of null.
        /// </summary>
        private NodeId BrowseTypeDefinitionId(NodeId tid)
        {
            NodeId browsedTid = Server.InternalClient.Browse(
                Server.DefaultRequestContext,
                null,
                new BrowseDescription()
                {
                    NodeId = tid,
                    BrowseDirection = BrowseDirection.Forward,
                    ReferenceTypeId = ReferenceTypeIds.HasTypeDefinition,
                    IncludeSubtypes = false,
                    ResultMask = 0,
                    NodeClassMask = 0
                })?.FirstOrDefault()?.NodeId?.ToNodeId(Server.NamespaceUris);
            return browsedTid ?? NodeId.Null;
        }

        /// <summary>
        /// Normalizes a binding value into target ids, accepting a single NodeId or ExpandedNodeId
        /// or a sequence of either. Expanded ids are first reduced to local NodeIds through the
        /// namespace table, so equal nodes compare equal in UpdateReferences' Except calls. A null
        /// value gives an empty array. Any other type fails a debug assertion and otherwise also
        /// yields an empty array, which would delete all existing targets.
        /// </summary>
        private static ExpandedNodeId[] ConvertToTargetNodeIds(object targets, NamespaceTable namespaceUris)
        {
            if (targets is NodeId singleNodeIdValue)
            {
                return new[] { (ExpandedNodeId)singleNodeIdValue };
            }

            if (targets is ExpandedNodeId singleExpandedNodeIdValue)
            {
                return new[] { (ExpandedNodeId)singleExpandedNodeIdValue.ToNodeId(namespaceUris) };
            }

            if (targets is IEnumerable<NodeId> multipleNodeIds)
            {
                return multipleNodeIds.Select(n => (ExpandedNodeId)n).ToArray();
            }

            if (targets is IEnumerable<ExpandedNodeId> multipleExpandedNodeIds)
            {
                return multipleExpandedNodeIds.Select(e => (ExpandedNodeId)e.ToNodeId(namespaceUris)).ToArray();
            }

            if (targets != null)
            {
                Debug.Fail("Invalid type: " + targets.GetType().FullName);
            }

            return Array.Empty<ExpandedNodeId>();
        }

        /// <summary>
        /// Installs the model's async dispatcher on the node. The registered disposable, when
        /// disposed with the others, clears the node's dispatcher through SetMethodDispatcher with
        /// a null dispatcher and context.
        /// </summary>
        private void BindAsyncMethodsDescriptor(IAsyncMethodsModelDescriptor asyncMethodsDescriptor, NodeId nodeId, CompositeDisposable disposables, SynchronizationContext context)
        {
            SetAsyncMethodDispatcher(nodeId, asyncMethodsDescriptor.AsyncMethodDispatcher, context);

            IDisposable disposable = new AnonymousDisposable(() => SetMethodDispatcher(nodeId, null, null));

            disposables.Add(disposable);
        }

        /// <summary>
        /// Installs the model's synchronous dispatcher. Disposing the entry added to disposables
        /// resets the node's dispatcher to null.
        /// </summary>
        private void BindMethodsDescriptor(IMethodsModelDescriptor methodsDescriptor, NodeId nodeId, CompositeDisposable disposables, SynchronizationContext context)
        {
            SetMethodDispatcher(nodeId, methodsDescriptor.MethodDispatcher, context);

            IDisposable disposable = new AnonymousDisposable(() => SetMethodDispatcher(nodeId, null, null));

            disposables.Add(disposable);
        }

        /// <summary>
        /// Picks the notifier that events of this node are reported through, in three cases. An
        /// object that already has SubscribeToEvents is its own notifier and is not registered
        /// again. A model flagged IsNotifier makes the node a new notifier under the parent.
        /// Anything else inherits parentNotifierId unchanged.
        /// </summary>
        private NodeId GetNotifierIdFromModel(IModelDescriptor model, NodeId parentNotifierId, NodeId nodeId, Node uaNode)
        {
            var notifierId = default(NodeId);

            // named notifiers
            if (uaNode is ObjectNode objectNotifier && ((objectNotifier.EventNotifier & (byte)EventNotifiers.SubscribeToEvents) != 0))
            {
                notifierId = nodeId;
            }
            else if (model.IsNotifier)
            {
                notifierId = nodeId;

                // Registers the node below its parent notifier. The inverse HasNotifier reference
                // that follows makes the parent point to this node.
                AddNotifier(notifierId, parentNotifierId);
                AddReference(Server.DefaultRequestContext, notifierId, ReferenceTypeIds.HasNotifier, true, parentNotifierId, true);

                // The EventNotifier byte of an in-memory node is changed under InMemoryNodeLock. A
                // variable node flagged as notifier is registered, but no flag is set on it.
                lock (InMemoryNodeLock)
                {
                    if (uaNode is ObjectNode objectNode)
                    {
                        objectNode.EventNotifier |= (byte)EventNotifiers.SubscribeToEvents;
                    }
                }
            }
            else
            {
                notifierId = parentNotifierId;
            }

            return notifierId;
        }

        /// <summary>
        /// Resolves a model's node from its path relative to rootId. Each path name becomes one
        /// step along HierarchicalReferences including subtypes, so a two-name path yields a
        /// two-element relative path. A null or empty path means the root itself.
        /// </summary>
        private NodeId GetNodeIdFromModel(IModelDescriptor model, NodeId rootId)
        {
            NodeId nodeId;
            if (model.Path != null && model.Path.Length > 0)
            {
                var browsePath = AbsoluteName.ToQualifiedNames(model.Path, m_server.NamespaceUris);
                var relativePath = new RelativePath();

                foreach (var name in browsePath)
                {
                    relativePath.Elements.Add(new RelativePathElement()
                    {
                        ReferenceTypeId = ReferenceTypeIds.HierarchicalReferences,
                        IsInverse = false,
                        IncludeSubtypes = true,
                        TargetName = name
                    });
                }

                var result = new BrowsePathResult();

                // The checks short-circuit in order, so Targets[0] is only read once the count is
                // known to be positive. An absolute target, which cannot be cast to a local
                // NodeId, counts as not found and gives null.
                if (!StatusCode.IsGood(Translate(m_server.DefaultRequestContext, rootId, relativePath, 0, result)) ||
                    !StatusCode.IsGood(result.StatusCode) ||
                    !(result.Targets.Count > 0) ||
                    result.Targets[0].TargetId.IsAbsolute)
                {
                    nodeId = null;
                }
                else
                {
                    nodeId = (NodeId)result.Targets[0].TargetId;
                }
            }
            else
            {
                nodeId = rootId;
            }

            return nodeId;
        }

        /// <summary>
        /// Creates a read-only scalar String property browse-named NodeVersion, owned by the
        /// parent. UpdateReferences writes version GUIDs to properties with this browse name.
        /// </summary>
        private Node CreateNodeVersion(NodeId parentId)
        {
            var settings = new CreateVariableSettings
            {
                BrowseName = (QualifiedName)"NodeVersion",
                DisplayName = (LocalizedText)"NodeVersion",
                TypeDefinitionId = VariableTypeIds.PropertyType,
                ReferenceTypeId = ReferenceTypeIds.HasProperty,
                ParentNodeId = parentId,
                ParentAsOwner = true,
                DataType = DataTypeIds.String,
                ValueRank = ValueRanks.Scalar,
                AccessLevel = AccessLevels.CurrentRead
            };

            return CreateVariable(Server.DefaultRequestContext, settings);
        }

        /// <summary>
        /// Turns an event object into a GenericEvent. A GenericEvent is returned as is, and a type
        /// that is not a BaseEventModel gives null. For models, missing fields are filled in on the
        /// passed instance itself, in a fixed order: SourceNode before SourceName so its display
        /// name can be read, and EventType before Message so the type's browse name can be used.
        /// </summary>
        private GenericEvent CreateEvent(object e, NodeId eventId)
        {
            if (e is GenericEvent genericEvent)
            {
                return genericEvent;
            }

            if (!(e is BaseEventModel eventModel))
            {
                return null;
            }

            // The event source node
            if (eventModel.SourceNode == null)
            {
                // The supplied eventId serves as the default source node. If both are null, the
                // source name stays unset.
                eventModel.SourceNode = eventId;
            }

            // The event source name
            if (eventModel.SourceName == null && eventModel.SourceNode != null)
            {
                var displayName = Server.InternalClient.ReadAttribute<LocalizedText>(
                    Server.DefaultRequestContext,
                    eventModel.SourceNode,
                    Attributes.DisplayName);

                eventModel.SourceName = displayName?.Text;
            }

            // The event type
            if (eventModel.EventType == null)
            {
                var eventModelType = eventModel.GetType();

                // Only an attribute declared on the model's exact class counts, because inherited
                // attributes are not searched.
                var attribute = eventModelType.GetCustomAttributes<UaTypeDefinitionAttribute>(false).FirstOrDefault();

                if (attribute != null)
                {
                    if (attribute.ExpandedNodeId != null)
                    {
                        eventModel.EventType = attribute.ExpandedNodeId.ToNodeId(Server.NamespaceUris);
                    }
                }
            }
            
            // The event message
            if (eventModel.Message == null)
            {
                if (eventModel.EventType != null)
                {
                    var typeName = Server.InternalClient.ReadAttribute<QualifiedName>(
                        Server.DefaultRequestContext,
                        eventModel.EventType,
                        Attributes.BrowseName);

                    eventModel.Message = typeName?.Name;
                }
                else
                {
                    // determine a somewhat appropriate fallback name
                    string typeName = eventModel.GetType().Name;
                    // Example: a model class named PumpFaultEventModel yields the message
                    // PumpFaultEventType.
                    eventModel.Message = typeName.Replace("EventModel", "EventType");
                }
            }

            // value is clamped to the range 1-1000. 
            eventModel.Severity = Math.Min(Math.Max(eventModel.Severity, (ushort)1), (ushort)1000);

            if (e is ConditionModel conditionModel)
            {
                // The condition class id
                if (conditionModel.ConditionClassId == null)
                {
                    // The class id defaults first, so the class name lookup below always has a
                    // node to read.
                    conditionModel.ConditionClassId = ObjectTypeIds.BaseConditionClassType;
                }

                // The condition class name
                if (conditionModel.ConditionClassName == null)
                {
                    var className = Server.InternalClient.ReadAttribute<LocalizedText>(
                        Server.DefaultRequestContext,
                        conditionModel.ConditionClassId,
                        Attributes.DisplayName);

                    // The whole LocalizedText is kept here, whereas the source name and condition
                    // name take only its Text.
                    conditionModel.ConditionClassName = className;
                }

                // The condition name
                if (conditionModel.ConditionName == null)
                {
                    // The condition name defaults to the display name of the condition's own node.
                    var displayName = Server.InternalClient.ReadAttribute<LocalizedText>(
                        Server.DefaultRequestContext,
                        conditionModel.NodeId,
                        Attributes.DisplayName);

                    conditionModel.ConditionName = displayName?.Text;
                }
            }

            return eventModel.CreateEvent(Server.FilterManager, false);
        }

        /// <summary>
        /// Creates a node instance for an object model.
        /// </summary>
        private InstanceNode CreateInstanceNodeForModel(
            object instance,
            IObjectModelDescriptor desc,
            NodeId nodeId,
            NodeId typeDefinitionId,
            Func<object, CreateInstanceSettings> createInstanceSettings)
        {
            // The delegate's settings class decides which kind of node is created.
            CreateInstanceSettings settings = GetCreateInstanceSettings(instance, desc, nodeId, typeDefinitionId, createInstanceSettings);

            if (settings is CreateObjectSettings createObjectSettings)
            {
                return CreateObject(Server.DefaultRequestContext, createObjectSettings);
            }

            if (settings is CreateVariableSettings createVariableSettings)
            {
                return CreateVariable(Server.DefaultRequestContext, createVariableSettings);
            }

            // Only object and variable settings are supported. Any other subclass ends binding
            // with this exception.
            throw new InvalidOperationException($"{nameof(CreateInstanceSettings)} of the type {settings.GetType()} is not supported.");
        }

        /// <summary>
        /// Completes the settings returned by the delegate; a null return falls back to default
        /// object settings. Delegate exceptions are traced and rethrown. Parent and type definition
        /// are always overwritten with the given values, and a missing browse name is replaced by a
        /// GUID in the default namespace index, so sibling names do not collide.
        /// </summary>
        private CreateInstanceSettings GetCreateInstanceSettings(object instance, IObjectModelDescriptor desc, NodeId nodeId, NodeId typeDefinitionId, Func<object, CreateInstanceSettings> createInstanceSettings)
        {
            CreateInstanceSettings settings;
            try
            {
                settings = createInstanceSettings(instance) ?? new CreateObjectSettings();
            }
            catch (Exception ex)
            {
                Trace.Error(ex, "Unexpected error while calling the delegate createObjectSettings()");
                throw;
            }
            settings.ParentNodeId = nodeId;
            settings.TypeDefinitionId = typeDefinitionId;

            // use the default reference type if not override is provided. 
            if (settings.ReferenceTypeId == null)
            {
                settings.ReferenceTypeId = ReferenceTypeIds.HasComponent;
            }

            // create a name until the BrowseNameCreator callbacks moves into UaServerSdk
            if (settings.BrowseName == null)
            {
                settings.BrowseName = new QualifiedName(Guid.NewGuid().ToString(), DefaultNamespaceIndex);
            }

            // Nested object models contribute type overrides for the child paths they describe.
            var combinedSubtypeOverrides = GetSubtypeOverrides(desc);

            if (settings.SubtypeOverrides != null)
            {
                // their priority is lower than the supplied ones
                settings.SubtypeOverrides = settings.SubtypeOverrides.Concat(combinedSubtypeOverrides).ToList();
            }
            else
            {
                settings.SubtypeOverrides = combinedSubtypeOverrides;
            }

            // this version of CreateObject has no node manager owner parameter and checks NodeAccessInfo.IsOwner to determine the owner
            // so make this method always be the owner
            settings.ParentAsOwner = true;

            return settings;
        }

        private List<SubtypeOverride> GetSubtypeOverrides(IObjectModelDescriptor desc)
        {
            List<SubtypeOverride> subtypeOverrides = new List<SubtypeOverride>();
            CollectSubtypeOverrides(desc, "", subtypeOverrides, m_server.NamespaceUris);
            return subtypeOverrides;
        }

        /// <summary>
        /// Depth-first walk over nested object model descriptors. Each child's path name is
        /// appended to the parent's path, with "/" between levels, so child X holding Y yields
        /// entries for X and then X/Y. A child without a TypeDefinitionId still gets an entry with
        /// a null type, and descriptors of other kinds are skipped along with their subtrees.
        /// </summary>
        private static void CollectSubtypeOverrides(IObjectModelDescriptor desc, string path, List<SubtypeOverride> list, NamespaceTable namespaceUris)
        {
            foreach (IObjectModelDescriptor objectModel in desc.ModelDescriptors.OfType<IObjectModelDescriptor>())
            {
                var name = AbsoluteName.ToQualifiedNames(objectModel.Path, namespaceUris);
                var relativePath = path + AbsoluteName.ToString(name);
                var typeDefinitionIdFromModel = objectModel.TypeDefinitionId?.ToNodeId(namespaceUris);
                list.Add(new SubtypeOverride(relativePath, typeDefinitionIdFromModel));
                CollectSubtypeOverrides(objectModel, relativePath + "/", list, namespaceUris);
            }
        }

        /// <summary>
        /// Lists the attributes that a model value may push onto its node. Any attribute not named,
        /// such as BrowseName, NodeClass or DataType, returns false.
        /// </summary>
        private static bool IsFromModelToNodeAllowed(uint attributeId)
        {
            switch (attributeId)
            {
                case Attributes.DisplayName:
                case Attributes.Description:
                case Attributes.WriteMask:
                case Attributes.Value:
                case Attributes.AccessLevel:
                case Attributes.MinimumSamplingInterval:
                case Attributes.Historizing:
                case Attributes.Executable:
                    {
                        return true;
                    }
            }

            return false;
        }

        /// <summary>
        /// Retrieves the node access info from a nodeAccessInfo object.
        /// </summary>
        public virtual INodeAccessInfo NodeAccessInfoFromShema(UaSchema.NodeAccessInfo nodeAccessInfo)
        {
            // Groups and users are counted together.
            int count = 0;
            if (nodeAccessInfo.Group != null) count = nodeAccessInfo.Group.Length;

            if (nodeAccessInfo.User != null) count += nodeAccessInfo.User.Length;

            // Up to two entries in total are converted with the server's scope mapper. For
            // example, one group and one user are kept, while two groups and one user are dropped
            // with a warning, and the result is null.
            if (count <= 2)
            {
                return new UaBase.NodeAccessInfo(nodeAccessInfo, Server.ScopeMapper);
            }

            if (TraceInternal.IncludeWarning)
            {
                TraceInternal.Warning(
                    "NodeAccessInfo with {0} groups and {1} users ignored when importing NodeSet XML file.",
                    (nodeAccessInfo.Group != null) ? nodeAccessInfo.Group.Length : 0,
                    (nodeAccessInfo.User != null) ? nodeAccessInfo.User.Length : 0);
            }

            return null;
        }
    }
}
