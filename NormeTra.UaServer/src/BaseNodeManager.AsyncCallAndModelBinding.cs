/*
 * Handles method calls on nodes and binds model objects to address-space nodes. CallMethodAsync
 * checks user and node access, then has ValidateMethodCall check the method's Executable attribute
 * and its InputArguments definitions before handing off to an async or a synchronous dispatcher,
 * and CreateCallMethodResult builds the response. The public BindModel posts the binding work to a
 * caller-supplied SynchronizationContext and returns at once with a disposable that is filled in
 * when the posted work runs. The private BindModel walks the model descriptor tree recursively and
 * sends each descriptor kind to a Bind* helper; most helpers add their subscriptions to one shared
 * CompositeDisposable, so disposing it tears the binding down. Shared tables (m_configuredNodes,
 * m_modelWriteInterceptor, m_conditions) and node additions and removals are changed under m_lock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading;
using System.Threading.Tasks;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    /// <summary>
    /// A class that provides a basic node manager implementation.
    /// This is used for specifying additional nodes to extend
    /// server provided functionality by a user provided implementation
    /// </summary>
    public partial class BaseNodeManager : IDisposable, IObjectMappingManager, IUserAccessManager, IAdvancedNodeManager,
        IEventManager, IEventManagerEx, INotifierManagerCallback, IConditionMethods, IAlarmConditionMethods,
        IAcknowledgeableConditionMethods, IShelvedStateMachineMethods, IHistoryReadDataManager, IHistoryUpdateDataManager,
        IHistoryReadEventManager, IHistoryUpdateEventManager, IIOManager, IMethodManager, IModelManager,
        INodeAccessInfoFactory, INodeManagementManager, IDefinitionHelper, INodeManagerEx, INodeManager
    {
        #region Public Methods
        /// <summary>
        /// Handles a Method call: checks the access rights and the input arguments
        /// and then invokes the dispatcher of the method.
        /// </summary>
        /// <param name="context">The request context. It can be used to identify the user executing the operation.</param>
        /// <param name="methodHandle">The method to invoke.</param>
        /// <param name="inputArguments">The collection of input arguments to pass to the method.</param>
        protected async Task<CallMethodResult> CallMethodAsync(RequestContext context, MethodHandle methodHandle, IList<Variant> inputArguments)
        {
            // The checks run in a fixed order: user access, then the object node, then the method
            // node, then the arguments. A caller who is denied access therefore never gets
            // argument errors. When the handle has no UserAccessManager, this first check is
            // skipped.
            if (methodHandle.UserAccessManager != null && !methodHandle.UserAccessManager.HasAccess(context, methodHandle))
            {
                return new CallMethodResult { StatusCode = StatusCodes.BadUserAccessDenied };
            }

            // The browse handle's user data is taken as the object the method is called on; node
            // access checks apply only when it is a Node.
            Node objectNode = methodHandle.BrowseHandle.UserData as Node;
            if (objectNode != null && CannotPassNodeAccessChecks(context, objectNode, false, out StatusCode statusCode))
            {
                return new CallMethodResult { StatusCode = statusCode };
            }

            Node methodNode = methodHandle.UserData as Node;
            if (methodNode != null && CannotPassNodeAccessChecks(context, methodNode, false, out StatusCode methodStatusCode))
            {
                return new CallMethodResult { StatusCode = methodStatusCode };
            }

            // ValidateMethodCall returns null when the call may go ahead; a non-null status ends
            // the call here.
            var callMethodStatus = ValidateMethodCall(context, methodHandle, inputArguments, out var inputArgumentResults);
            if (callMethodStatus != null)
            {
                // Per-argument results are sent back only for BadInvalidArgument; after count
                // errors inputArgumentResults is still null.
                return CreateCallMethodResult(callMethodStatus.Value, inputArgumentResults);
            }

            // An async dispatcher takes precedence, and its result is returned unchanged, without
            // the default output-argument fill done below.
            if (methodHandle.AsyncDispatcher != null)
            {
                return await methodHandle.AsyncDispatcher.Invoke(context, methodHandle, inputArguments).ConfigureAwait(false);
            }
            // Synchronous path: the output argument list is filled in advance with one default
            // value per OutputArguments definition, in order, and the dispatcher fills these slots
            // by position. If the method has no OutputArguments property, the list stays null.
            if (methodHandle.Dispatcher != null)
            {
                // get the output arguments.
                Argument[] outputArguments = Server.InternalClient.ReadValue<Argument[]>(Server.DefaultRequestContext, methodHandle.MethodId, new QualifiedName("OutputArguments"));
                List<Variant> argumentVariants = null;

                if (outputArguments != null)
                {
                    argumentVariants = new List<Variant>(outputArguments.Length);

                    for (int ii = 0; ii < outputArguments.Length; ii++)
                    {
                        // The default depends on both DataType and ValueRank, so an array output
                        // starts with an array default and not a scalar one.
                        object defaultValue = TypeUtils.GetDefaultValue(outputArguments[ii].DataType, outputArguments[ii].ValueRank, Server.TypeManager);
                        argumentVariants.Add(new Variant(defaultValue));
                    }
                }
                // After validation has passed, every entry in inputArgumentResults is Good, and
                // there is one per supplied argument.
                var callResult = methodHandle.Dispatcher.Invoke(context, methodHandle, inputArguments, inputArgumentResults, argumentVariants);
                // Output values are attached only when callResult is not Bad (see
                // CreateCallMethodResult).
                return CreateCallMethodResult(callResult, inputArgumentResults, argumentVariants);
            }
            // Reached only when the handle has neither dispatcher.
            return CreateCallMethodResult(StatusCodes.BadNotImplemented, null);
        }

        /// <summary>
        /// Returns null on success, otherwise the failing status. The out list is null when the
        /// call fails before the per-argument loop and has one entry per supplied argument
        /// otherwise.
        /// </summary>
        private StatusCode? ValidateMethodCall(RequestContext context, MethodHandle methodHandle, IList<Variant> inputArguments, out List<StatusCode> inputArgumentResults) 
        {
            // Set first so the early returns leave it null, and CreateCallMethodResult then omits
            // per-argument results.
            inputArgumentResults = null;
            // verify that the method is executable.
            bool executable = Server.InternalClient.ReadAttribute<bool>(Server.DefaultRequestContext, methodHandle.MethodId, Attributes.Executable, true);

            // A method that is not executable is rejected before any argument is looked at.
            if (!executable)
            {
                return new StatusCode(StatusCodes.BadNotExecutable, "Executable attribute of method {0} is false", methodHandle.MethodId);
            }

            // get the input arguments.
            Argument[] inputArgDefinitions = Server.InternalClient.ReadValue<Argument[]>(Server.DefaultRequestContext, methodHandle.MethodId, new QualifiedName("InputArguments"));

            // tolerate missing input argument definitions; the argument checks are performed if they exist.
            if (inputArgDefinitions != null)
            {
                // verify the number of arguments.
                if (inputArgDefinitions.Length > inputArguments.Count)
                {
                    // The count must match exactly. With 3 definitions and 2 arguments the result
                    // is BadArgumentsMissing; with 2 definitions and 3 arguments it is
                    // BadTooManyArguments. The numbers are formatted into the status text.
                    return new StatusCode(StatusCodes.BadArgumentsMissing, "BadArgumentsMissing. Expected {0} arguments; got {1}.", inputArgDefinitions.Length, inputArguments.Count);
                }

                if (inputArgDefinitions.Length < inputArguments.Count)
                {
                    return new StatusCode(StatusCodes.BadTooManyArguments, "BadTooManyArguments. Expected {0} arguments; got {1}.", inputArgDefinitions.Length, inputArguments.Count);
                }
            }
            // Each supplied argument gets exactly one result entry, so the list lines up index by
            // index with inputArguments.
            bool methodFailed = false;
            inputArgumentResults = new List<StatusCode>();
            // verify provided arguments.
            System.Text.StringBuilder message = new System.Text.StringBuilder();
            for (int ii = 0; ii < inputArguments.Count; ii++)
            {
                // When the method has no InputArguments definitions, every supplied argument is
                // marked BadInvalidArgument, so such a method passes validation only with an empty
                // argument list.
                if (inputArgDefinitions == null || ii >= inputArgDefinitions.Length)
                {
                    inputArgumentResults.Add(StatusCodes.BadInvalidArgument);
                    methodFailed = true;
                    continue;
                }
                else if (TypeUtils.IsInstanceOfDataType(inputArguments[ii].Value, inputArgDefinitions[ii].DataType, inputArgDefinitions[ii].ValueRank, Server.NamespaceUris, Server.TypeManager) == null)
                {
                    // IsInstanceOfDataType returns null when the value matches neither the
                    // declared data type nor the declared value rank; the loop goes on so that all
                    // arguments are checked.
                    inputArgumentResults.Add(StatusCodes.BadTypeMismatch);
                    methodFailed = true;

                    // The type name in the message is the browse name of the DataType node when
                    // metadata is found, and otherwise the name of its built-in type.
                    string argType = null;
                    NodeMetadata metadata = Server.InternalClient.GetNodeMetadata(Server.DefaultRequestContext, inputArgDefinitions[ii].DataType, NodeMetadataMask.BrowseName, NodeClass.DataType);
                    if (metadata != null)
                    {
                        argType = metadata.BrowseName.Name;
                    }
                    else
                    {
                        argType = TypeUtils.GetBuiltInType(inputArgDefinitions[ii].DataType, Server.TypeManager).ToString();
                    }
                    // One sentence is added per mismatched argument; "[]" follows the expected
                    // type when the definition is not scalar, and follows the actual type when the
                    // value's ArrayLength is not -1. A scalar definition given an array value
                    // therefore reads "expects a X got a Y[]".
                    message.AppendFormat("BadInvalidArgument: '{0}' expects a {1}{2} got a {3}{4}. ",
                        inputArgDefinitions[ii].Name, argType, inputArgDefinitions[ii].ValueRank == ValueRanks.Scalar ? "" : "[]",
                        inputArguments[ii].DataType, inputArguments[ii].ArrayLength == -1 ? "" : "[]");
                }
                else
                {
                    inputArgumentResults.Add(StatusCodes.Good);
                }
            }

            // Every mismatch goes into one message under the overall BadInvalidArgument status,
            // while the per-argument list tells BadTypeMismatch entries apart from
            // BadInvalidArgument ones.
            if (methodFailed)
            {
                return new StatusCode(StatusCodes.BadInvalidArgument, message.ToString());
            }

            return null;
        }

        /// <summary>
        /// Builds the CallMethodResult from a status and the optional per-argument results and
        /// output arguments, attaching each list only in the cases checked below.
        /// </summary>
        private CallMethodResult CreateCallMethodResult(StatusCode statusCode, IList<StatusCode> inputArgumentResults = null, IList<Variant> outputArguments = null)
        {
            CallMethodResult result = new CallMethodResult() { StatusCode = statusCode };
            // Per-argument results are returned only with BadInvalidArgument and are dropped for
            // any other status.
            if (statusCode == StatusCodes.BadInvalidArgument && inputArgumentResults != null)
            {
                result.InputArgumentResults = new StatusCodeCollection(inputArgumentResults);
            }
            // Output arguments are returned for Good and Uncertain statuses, but not for Bad ones.
            if (!statusCode.IsBad() && outputArguments != null)
            {
                result.OutputArguments = new VariantCollection(outputArguments);
            }

            return result;
        }
        #endregion

        #region IModelManager
        /// <summary>
        /// Setup the node manager with an UA model. The passed NodeId (rootId) is the entry point to the 
        /// model.
        /// </summary>
        /// <param name="rootId">The NodeId of the device root node.</param>
        /// <param name="instance">The entry point for the model nodes.</param>
        /// <param name="createInstanceSettings">Returns the settings used when instance nodes are created for model objects.</param>
        /// <param name="context">The synchronization context the binding is done on.</param>
        /// <param name="parentNotifierId">The notifier of the bound model; the Server object if not given.</param>
        public IDisposable BindModel(NodeId rootId, object instance, Func<object, CreateInstanceSettings> createInstanceSettings, SynchronizationContext context, NodeId parentNotifierId = null)
        {
            // Returned right away and filled in only when the posted work has run, so the binding
            // is not complete when BindModel returns.
            var attachReference = new SingleAssignmentDisposable();

            // With no notifier given, events from the bound model are reported on the Server
            // object.
            parentNotifierId = parentNotifierId ?? ObjectIds.Server;
            // The model description is built on the calling thread; only the node binding runs on
            // the given context.
            var model = ModelDescriptor.GetModelDescription(instance);

            // Post queues the work, so all binding, including node writes and subscriptions, runs
            // on the context's thread.
            context.Post(_ => {
                var innerSubscription = new CompositeDisposable();
                // The wrapper lets a null createInstanceSettings delegate give null settings
                // instead of throwing.
                BindModel(model, rootId, parentNotifierId, m => createInstanceSettings?.Invoke(m), innerSubscription, context);

                attachReference.Disposable = innerSubscription;
            }, null);

            return attachReference;
        }

        /// <summary>
        /// Binds the Model of the given object instance (rootObject) to the node manager. The binding 
        /// depends on the content of the model description class. Each entry will be checked and bound to the nodes.
        /// </summary>
        private void BindModel(IModelDescriptor model, NodeId rootId, NodeId parentNotifierId, Func<object, CreateInstanceSettings> createInstanceSettings, CompositeDisposable disposables, SynchronizationContext context)
        {
            if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("=> BaseNodeManager.BindModel(NodeId={0})", rootId);
            }

            try
            {
                // When the descriptor resolves to no NodeId, it is skipped together with all of
                // its children.
                NodeId nodeId = GetNodeIdFromModel(model, rootId);
                if (nodeId == null) { return; }
                Node uaNode = FindInMemoryNode(nodeId);
                // The notifier found here is passed down to child descriptors and used by event
                // bindings for reporting.
                NodeId notifierId = GetNotifierIdFromModel(model, parentNotifierId, nodeId, uaNode);

                // The first matching case wins. A collection descriptor is also passed to
                // BindObjectDescriptor, so it is an object descriptor too, and its case must stay
                // above the object case. A descriptor that is both async and sync methods gets the
                // async binding. Descriptors that match no case are ignored.
                switch (model)
                {
                    case IAttributeModelDescriptor attributeDescriptor:
                        BindAttributeDescriptor(attributeDescriptor, nodeId, uaNode, disposables, context);
                        break;
                    case ICollectionModelDescriptor collectionDescriptor:
                        BindCollectionDescriptor(collectionDescriptor, nodeId, notifierId, createInstanceSettings, disposables, context);
                        // A collection binds both its items and its own child descriptors. It
                        // skips CreateNodeVersionIfNeeded because BindCollectionDescriptor handles
                        // NodeVersion itself.
                        BindObjectDescriptor(collectionDescriptor, nodeId, notifierId, createInstanceSettings, disposables, context);
                        break;
                    case IObjectModelDescriptor objectDescriptor:
                        CreateNodeVersionIfNeeded(objectDescriptor, nodeId);
                        BindObjectDescriptor(objectDescriptor, nodeId, notifierId, createInstanceSettings, disposables, context);
                        break;
                    case IOptionalObjectModelDescriptor optObjectDescriptor:
                        BindOptionalObjectDescriptor(optObjectDescriptor, nodeId, notifierId, createInstanceSettings, disposables, context);
                        break;
                    case IEventModelDescriptor eventDescriptor:
                        BindEventDescriptor(eventDescriptor, notifierId, disposables);
                        break;
                    case IConditionModelDescriptor conditionDescriptor:
                        BindConditionDescriptor(conditionDescriptor, nodeId, context);
                        break;
                    case IReferenceModelDescriptor referenceDescriptor:
                        BindReferenceDescriptor(referenceDescriptor, nodeId, disposables);
                        break;
                    case IAsyncMethodsModelDescriptor methodsDescriptor:
                        BindAsyncMethodsDescriptor(methodsDescriptor, nodeId, disposables, context);
                        break;
                    case IMethodsModelDescriptor methodsDescriptor:
                        BindMethodsDescriptor(methodsDescriptor, nodeId, disposables, context);
                        break;
                }
            }
            finally
            {
                // Placed in finally so the exit trace is written even when a binder throws.
                if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("<= BaseNodeManager.BindModel()");
                }
            }
        }

        private void BindAttributeDescriptor(IAttributeModelDescriptor attributeDescriptor, NodeId nodeId, Node uaNode, CompositeDisposable disposables, SynchronizationContext context)
        {
            uint attributeId = attributeDescriptor.AttributeId;

            // Check if in model data could be read from UaNode.
            StatusCode initStatus = StatusCodes.Uncertain;

            // Read the attribute.
            if (attributeDescriptor.InitMode == InitMode.FromNodeToModel)
            {
                // initStatus starts as Uncertain, so in any mode other than FromNodeToModel the
                // model-to-node write below always runs. Here the node's current value is read
                // with a null context.
                initStatus = uaNode.Read(null, attributeId, RequestEncoding.Default, out var indexedValue);

                // A null node value counts as Bad. A model setter that rejects the value with a
                // StatusException gives its own code instead.
                if (!indexedValue.IsNull)
                {
                    try
                    {
                        attributeDescriptor.Value = new DataValue(indexedValue);
                    }
                    catch (StatusException ex)
                    {
                        initStatus = ex.StatusCode;
                    }

                }
                else
                {
                    initStatus = StatusCodes.Bad;
                }
            }

            // The model's value is written to the node when the mode is FromModelToNode or when
            // the node-to-model read did not end Good. For example, FromNodeToModel with a null
            // node value leaves Bad, so the model value is pushed into the node instead.
            if (IsFromModelToNodeAllowed(attributeId))
            {
                if (attributeDescriptor.InitMode == InitMode.FromModelToNode || initStatus.Code != StatusCodes.Good)
                {
                    object value = attributeDescriptor.Value.Value;

                    // This writes straight to the node, not through Write, so no data change is
                    // reported for the initial value.
                    uaNode.Write(attributeId, value);
                }
            }

            // ModelToNode and TwoWay binding is not allowed for IndexRange attribute and AttributeJobs. 
            // This attributes are not modeled in UaNode.
            BindMode bindMode = IsFromModelToNodeAllowed(attributeId) ? attributeDescriptor.BindMode : BindMode.FromNodeToModel;
            // Attributes that may not be written from the model are forced to FromNodeToModel, so
            // neither subscription branch runs for them. If GetNodeHandle fails, the attribute is
            // left unbound without an error.
            if (bindMode == BindMode.FromModelToNode)
            {
                RequestContext rc = m_server.DefaultRequestContext;

                NodeAttributeHandle nodeHandle = null;
                StatusCode sc = GetNodeHandle(rc, nodeId, attributeId, out nodeHandle);
                if (sc.IsGood())
                {
                    // Each model change goes through Write with the default request context; the
                    // subscription is stored so that disposing the binding stops it.
                    IDisposable subscription = attributeDescriptor.SubscribeValueChanged(v => Write(rc, nodeHandle, null, v));

                    disposables.Add(subscription);
                }
            }
            else if (bindMode == BindMode.TwoWay)
            {
                RequestContext rc = m_server.DefaultRequestContext;

                // NodeHandle must not be obtained by InternalClient. Therefore some node manager internal work must be managed
                // in Write method. 
                NodeAttributeHandle nodeHandle = null;
                // The handle is taken from this node manager directly so that model changes go
                // through its own write checks.
                StatusCode sc = GetNodeHandle(rc, nodeId, attributeId, out nodeHandle);

                if (sc.IsGood())
                {
                    // Add NodeAttributeConfig. This is used if the attribute is written external.
                    NodeAttributeId naId = new NodeAttributeId(nodeId, attributeId);

                    // The configuration and interceptor are keyed by node and attribute, so
                    // external writes to this attribute can be routed to the model on its context.
                    // Binding the same node and attribute again overwrites the earlier entry.
                    lock (m_lock)
                    {
                        NodeAttributeConfiguration config = new NodeAttributeConfiguration { Node = uaNode, HandleType = 2u, HandleData = uaNode };

                        Node readableNode = null;
                        // A node registered in m_nodes takes precedence over the in-memory node
                        // found earlier.
                        if (m_nodes.TryGetValue(nodeId, out readableNode))
                        {
                            config.Node = readableNode;
                        }

                        m_configuredNodes[naId] = config;
                        m_modelWriteInterceptor[naId] = new ModelWriteInterceptor { Descriptor = attributeDescriptor, SynchronizationContext = context };
                    }

                    // On dispose, both table entries are removed under the same lock, so external
                    // writes stop reaching the model.
                    IDisposable externalWriteInterceptorDisposable = new AnonymousDisposable(() => {
                        lock (m_lock) {
                            m_configuredNodes.Remove(naId);
                            m_modelWriteInterceptor.Remove(naId);
                        }
                    });
                    disposables.Add(externalWriteInterceptorDisposable);

                    // Binding from Model to UaNode requires Write as the node writes must be checked.
                    IDisposable subscription = attributeDescriptor.SubscribeValueChanged(v => {
                        StatusCode result;

                        // The write runs under m_lock. The Value attribute goes through
                        // WriteValue; other attributes go through WriteNonValue with only the
                        // wrapped value and status copied into a new DataValue.
                        lock (m_lock)
                        {
                            if (nodeHandle.AttributeId == Attributes.Value)
                            {
                                result = WriteValue(rc, nodeHandle, v, null);
                            }
                            else
                            {
                                var dataValue = new DataValue { WrappedValue = v.WrappedValue, StatusCode = v.StatusCode };
                                result = WriteNonValue(rc, nodeHandle, nodeHandle.AttributeId, dataValue, null);
                            }
                        }

                        // A data change is reported only after a successful write, outside the
                        // lock.
                        if (StatusCode.IsGood(result))
                        {
                            ReportDataChanges(rc, nodeHandle);
                        }
                    });

                    disposables.Add(subscription);
                }
            }
        }

        private void BindCollectionDescriptor(ICollectionModelDescriptor collectionDescriptor, NodeId nodeId,
            NodeId notifierId, Func<object, CreateInstanceSettings> createInstanceSettings, CompositeDisposable disposables, SynchronizationContext context)
        {
            var autoNodeVersion = collectionDescriptor.AutoNodeVersion;
            var createNodeVersion = collectionDescriptor.CreateNodeVersion;
            // An existing NodeVersion child is reused; one is created only when CreateNodeVersion
            // is set and none exists.
            var nodeVersionNode = FindInMemoryNode(nodeId, ReferenceTypeIds.HasChild, false, new QualifiedName("NodeVersion"));

            if (createNodeVersion && nodeVersionNode == null)
            {
                nodeVersionNode = CreateNodeVersion(nodeId);
            }

            bool hasNodeVersion;
            // NodeVersion is reset to "0" at bind time and the counter below starts at 0, so the
            // first handled collection change writes "1".
            if (nodeVersionNode is VariableNode nodeVersionHandleNode)
            {
                hasNodeVersion = true;
                nodeVersionHandleNode.Value = new Variant("0");
            }
            else
            {
                hasNodeVersion = false;
            }

            // collectionMap holds each item's binding disposable and is itself owned by the parent
            // disposables. idMap caches each item's NodeId for later removal.
            var collectionMap = new DictionaryDisposable<object>();
            var idMap = new Dictionary<object, NodeId>();
            
            disposables.Add(collectionMap);

            foreach (var item in collectionDescriptor.Items)
            {

                var childModelDescriptor = collectionDescriptor.GetModelDescriptor(item);

                var typeDefinitionId = childModelDescriptor.TypeDefinitionId.ToNodeId(Server.NamespaceUris);
                // Initial items are created and bound without the AddPredefinedNode call that the
                // Add branch below makes under m_lock.
                InstanceNode node = CreateInstanceNodeForModel(item, childModelDescriptor, nodeId, typeDefinitionId, createInstanceSettings);

                var itemDisposable = new CompositeDisposable();
                BindModel(childModelDescriptor, node.NodeId, notifierId, createInstanceSettings, itemDisposable, context);

                collectionMap.Set(item, itemDisposable);

                idMap[item] = node.NodeId;
            }

            NodeAttributeHandle nodeVersionHandle = null;
            // The NodeVersion handle is fetched only when auto-versioning is on and a NodeVersion
            // variable exists.
            if (autoNodeVersion && hasNodeVersion)
            {
                GetNodeHandle(Server.DefaultRequestContext, nodeVersionNode.NodeId, Attributes.Value, out nodeVersionHandle);
            }

            // Captured by the handler and raised by one per handled Add or Remove event, whatever
            // the item count. Two Add events write "1" and then "2".
            uint version = 0u;

            IDisposable collectionChangedDisposable = collectionDescriptor.SubscribeCollectionChanged(eventArgs => {
                switch (eventArgs.Action)
                {
                    case NotifyCollectionChangedAction.Add: {
                            foreach (object newItem in eventArgs.NewItems)
                            {
                                var childModelDescriptor = collectionDescriptor.GetModelDescriptor(newItem);

                                var typeDefinitionId = childModelDescriptor.TypeDefinitionId.ToNodeId(Server.NamespaceUris);
                                InstanceNode newItemNode = CreateInstanceNodeForModel(newItem, childModelDescriptor, nodeId, typeDefinitionId, createInstanceSettings);

                                lock (m_lock)
                                {
                                    // New nodes are registered under m_lock before their children
                                    // are bound.
                                    AddPredefinedNode(Server.DefaultRequestContext, newItemNode);
                                }

                                var itemDisposable = new CompositeDisposable();
                                BindModel(childModelDescriptor, newItemNode.NodeId, notifierId, createInstanceSettings, itemDisposable, context);

                                collectionMap.Set(newItem, itemDisposable);
                                idMap[newItem] = newItemNode.NodeId;
                            }
                            break;
                        }
                    case NotifyCollectionChangedAction.Remove: {
                            lock (m_lock)
                            {
                                // The whole removal batch runs under m_lock and uses the NodeId
                                // cached in idMap.
                                foreach (object oldItem in eventArgs.OldItems)
                                {
                                    var oldModelDescriptor = collectionDescriptor.GetModelDescriptor(oldItem);
                                    if (oldModelDescriptor != null)
                                    {
                                        // use the cached instanceId because the model object is no longer available
                                        NodeId instanceId = idMap[oldItem];
                                        RemoveNodeById(Server.DefaultRequestContext, instanceId);
                                    }
                                    // The item is dropped from both maps even when no descriptor
                                    // is found for it.
                                    collectionMap.Remove(oldItem);
                                    idMap.Remove(oldItem);
                                }
                            }
                            break;
                        }
                    case NotifyCollectionChangedAction.Replace: {
                            // Replace and Reset throw from the handler, so the NodeVersion update
                            // below does not run for them.
                            throw new NotSupportedException();
                        }
                    case NotifyCollectionChangedAction.Reset: {
                            throw new NotSupportedException();
                        }
                }

                // The new version is written as a string and a data change is reported only when
                // the write is Good.
                if (autoNodeVersion && hasNodeVersion)
                {
                    StatusCode sc = WriteValue(Server.DefaultRequestContext, nodeVersionHandle, new DataValue(new Variant((++version).ToString())), null);
                    if (sc.IsGood())
                    {
                        ReportDataChanges(Server.DefaultRequestContext, nodeVersionHandle);
                    }
                }
            });

            disposables.Add(collectionChangedDisposable);
        }

        /// <summary>
        /// Makes sure a NodeVersion child exists and resets it to "0". Unlike collections and
        /// references, no automatic increment is set up here.
        /// </summary>
        private void CreateNodeVersionIfNeeded(IObjectModelDescriptor objectDescriptor, NodeId nodeId)
        {
            if (objectDescriptor.CreateNodeVersion)
            {
                Node nodeVersionNode = FindInMemoryNode(nodeId, ReferenceTypeIds.HasChild, false, new QualifiedName("NodeVersion"));

                if (nodeVersionNode == null)
                {
                    nodeVersionNode = CreateNodeVersion(nodeId);
                }

                if (nodeVersionNode is VariableNode nodeVersionHandleNode)
                {
                    nodeVersionHandleNode.Value = new Variant("0");
                }
            }
        }

        private void BindObjectDescriptor(IObjectModelDescriptor objectDescriptor, NodeId nodeId,
            NodeId notifierId, Func<object, CreateInstanceSettings> createInstanceSettings, 
            CompositeDisposable disposables, SynchronizationContext context)
        {
            // Children are bound against the same parent NodeId, and Activate runs only after all
            // of them are bound. A null activation disposable is allowed and not stored.
            foreach (var child in objectDescriptor.ModelDescriptors)
            {
                BindModel(child, nodeId, notifierId, createInstanceSettings, disposables, context);
            }

            var objectDescriptorDisposable = objectDescriptor.Activate(Server.DefaultRequestContext);
            if (objectDescriptorDisposable != null) 
            {
                disposables.Add(objectDescriptorDisposable);
            }
        }

        private void BindOptionalObjectDescriptor(IOptionalObjectModelDescriptor optObjectDescriptor, NodeId nodeId,
            NodeId notifierId, Func<object, CreateInstanceSettings> createInstanceSettings, CompositeDisposable disposables,
            SynchronizationContext context)
        {
            // Create produces the concrete descriptor, which is bound with the same parent node,
            // notifier and disposables.
            var childModelDescriptor = optObjectDescriptor.Create();
            
            BindModel(childModelDescriptor, nodeId, notifierId, createInstanceSettings, disposables, context);
        }

        private void BindEventDescriptor(IEventModelDescriptor eventDescriptor, NodeId notifierId, CompositeDisposable disposables)
        {
            // Each raised event is turned into a GenericEvent and reported on the notifier
            // resolved in BindModel, which is the Server object by default.
            IDisposable eventDisposable = eventDescriptor.SubscribeEventRaised(e => {
                GenericEvent uaEvent = CreateEvent(e, notifierId);
                Server.ReportEvent(notifierId, uaEvent);
            });
            disposables.Add(eventDisposable);
        }

        private void BindConditionDescriptor(IConditionModelDescriptor conditionDescriptor, NodeId nodeId, SynchronizationContext context)
        {
            var condition = conditionDescriptor.Condition;
            // This node manager becomes the condition's method handler only if none is set yet, so
            // a handler assigned earlier is kept.
            if (condition is ConditionModel conditionModel && conditionModel.ConditionMethods == null)
            {
                conditionModel.ConditionMethods = this;
            }

            if (condition is AlarmConditionModel alarmConditionModel && alarmConditionModel.ShelvingState != null &&
                alarmConditionModel.ShelvingState.ShelvedStateMachineMethods == null)
            {
                // The alarm model is stored as the shelving state's user data next to this node
                // manager as its method handler.
                alarmConditionModel.ShelvingState.ShelvedStateMachineMethods = this;
                alarmConditionModel.ShelvingState.UserData = alarmConditionModel;
            }

            lock (m_lock)
            {
                // The table is created lazily. Binding the same nodeId again replaces the entry,
                // and the context is stored with the condition.
                m_conditions ??= new Dictionary<NodeId, SynchronizableCondition>();
                m_conditions[nodeId] = new SynchronizableCondition { SyncObject = context, Condition = condition };
            }
        }

        private void BindReferenceDescriptor(IReferenceModelDescriptor referenceDescriptor, NodeId nodeId, CompositeDisposable disposables)
        {
            var autoNodeVersion = referenceDescriptor.AutoNodeVersion;
            var nodeVersionNode = FindInMemoryNode(nodeId, ReferenceTypeIds.HasChild, false, new QualifiedName("NodeVersion"));
            var hasNodeVersion = nodeVersionNode is VariableNode;

            // syncRoot and oldTargets belong to this one binding and are shared by the initial
            // call, the change handler and the dispose action; oldTargets keeps the last applied
            // targets between calls.
            var syncRoot = new object();
            var oldTargets = new ExpandedNodeId[0];
            NodeAttributeHandle nodeVersionHandle = null;

            if (autoNodeVersion && hasNodeVersion)
            {
                GetNodeHandle(Server.DefaultRequestContext, nodeVersionNode.NodeId, Attributes.Value, out nodeVersionHandle);
            }

            // The targets are applied once at bind time, before any change subscription exists.
            UpdateReferences(referenceDescriptor, nodeId, hasNodeVersion, ref oldTargets, ConvertToTargetNodeIds(referenceDescriptor.Targets, Server.NamespaceUris), syncRoot, nodeVersionHandle, true);

            IDisposable targetsChangedDisposable = referenceDescriptor.SubscribeTargetsChanged(t => {
                UpdateReferences(referenceDescriptor, nodeId, hasNodeVersion, ref oldTargets, ConvertToTargetNodeIds(t, Server.NamespaceUris), syncRoot, nodeVersionHandle, false);
            });
            disposables.Add(targetsChangedDisposable);

            // On dispose, UpdateReferences is called with an empty target array.
            IDisposable referenceDisposable = new AnonymousDisposable(() => {
                UpdateReferences(referenceDescriptor, nodeId, hasNodeVersion, ref oldTargets, new ExpandedNodeId[0], syncRoot, nodeVersionHandle, true);
            });
            disposables.Add(referenceDisposable);
        }

        #endregion
    }
}
