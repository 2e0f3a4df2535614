using System;
using System.Collections.Generic;
using System.Threading;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{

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
        #region INodeManager Members
        /// <summary>
        /// Returns a handle to use when reading and writing events.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="nodeId">The node id that must be an Object or View.</param>
        /// <param name="handle">The node handle.</param>
        /// <exception cref="ArgumentNullException"><paramref name="context"/> is <see langword="null" />.</exception>
        public virtual StatusCode GetNotifierHandle(RequestContext context, NodeId nodeId, out NotifierHandle handle)
        {
            handle = null;

            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            if (IsNodeIdInvalid(nodeId))
            {
                return StatusCodes.BadNodeIdInvalid;
            }

            Node node = null;

            // The node table is only read under m_lock. The handle is built inside the lock so the
            // node cannot be removed between the lookup and the copy of its UserData.
            lock (m_lock)
            {
                node = null;

                if (m_nodes.TryGetValue(nodeId, out node))
                {
                    // Only Objects and Views carry an EventNotifier attribute. Any other node
                    // class cannot be a source for event subscriptions.
                    if (node.NodeClass != NodeClass.Object && node.NodeClass != NodeClass.View)
                    {
                        return StatusCodes.BadFilterNotAllowed;
                    }

                    byte eventNotifier = 0;

                    if (node.NodeClass == NodeClass.Object)
                    {
                        eventNotifier = ((ObjectNode)node).EventNotifier;
                    }
                    else
                    {
                        eventNotifier = ((ViewNode)node).EventNotifier;
                    }

                    // The SubscribeToEvents bit must be set. A node that only allows event history
                    // (HistoryRead or HistoryWrite) still rejects subscriptions.
                    if ((eventNotifier & EventNotifiers.SubscribeToEvents) == 0)
                    {
                        return StatusCodes.BadFilterNotAllowed;
                    }

                    // create a notifier.
                    handle = new NotifierHandle(this, this, this, nodeId)
                    {
                        // fill in values.
                        Type = HandleType.None,
                        UserData = node,
                        NodeData = node.UserData
                    };

                    return StatusCodes.Good;
                }
            }

            return StatusCodes.BadNodeIdUnknown;
        }

        /// <summary>
        /// Returns a handle to use when calling methods.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="objectId">The object id. If objectId doesn't reference an object, must reference a node that
        ///  is a subtype that is mentioned by the method. For example, if a method is, per their supported type,
        ///  attached to an objectType in addition to having the BaseObjectType, objectId could be of OfObjectType or
        ///  BaseObjectType.</param>
        /// <param name="methodId">The method id.</param>
        /// <param name="handle">The method handle.</param>
        /// <returns>
        ///  Returns a structure that describes the method.
        /// </returns>        
        /// <exception cref="ArgumentNullException"><paramref name="context"/> is <see langword="null" />.</exception>
        public virtual StatusCode GetMethodHandle(RequestContext context, NodeId objectId, NodeId methodId, out MethodHandle handle)
        {
            // Program flow tracing is checked before formatting so the message is only built when
            // that level is enabled. The matching exit trace is in the finally block so it is
            // written on every return path.
            if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceServerInternalModuleInfo>.ProgramFlow($"=> {nameof(BaseNodeManager)}.{nameof(GetMethodHandle)}(ObjectId={{0}}, MethodId={{1}})", objectId, methodId);
            }
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            handle = null;

            try
            {
                Node node = null;
                NodeId methodDeclarationId = null;
                IList<ReferenceNode> references = null;
                Node method = null;
                bool isMethodFound = false;

                if (IsNodeIdInvalid(objectId))
                {
                    return StatusCodes.BadNodeIdInvalid;
                }

                if (IsNodeIdInvalid(methodId))
                {
                    return StatusCodes.BadMethodInvalid;
                }

                lock (m_lock)
                {
                    if (!m_nodes.TryGetValue(objectId, out node))
                    {
                        return StatusCodes.BadNodeIdUnknown;
                    }

                    if (!isMethodFound)
                    {
                        references = node.FindReferences(ReferenceTypeIds.HasComponent, false, true, Server.TypeManager);

                        // check if the method is owned by the object.
                        foreach (ReferenceNode reference in references)
                        {
                            if (reference.TargetId == methodId)
                            {
                                if (m_nodes.TryGetValue(methodId, out method) && method is MethodNode)
                                {
                                    // The BrowseName is read and discarded; only the
                                    // TypeDefinitionId of the MethodNode matters here.
                                    _ = method.BrowseName;
                                    methodDeclarationId = ((MethodNode)method).TypeDefinitionId;
                                    isMethodFound = true;
                                    break;
                                }
                            }
                        }
                    }
                }

                // check owning types for the method.
                if (!isMethodFound)
                {
                    // The method is not a direct component, so methodId is taken as a declaration
                    // (for example a method on the object's type). The object's own HasComponent
                    // targets are searched for a method with the same BrowseName, and methodId is
                    // replaced by that instance method's id.
                    methodDeclarationId = methodId;

                    NodeMetadata metadata = Server.InternalClient.GetNodeMetadata(context, methodId, NodeMetadataMask.BrowseName, NodeClass.Method);

                    if (metadata != null)
                    {
                        lock (m_lock)
                        {
                            foreach (ReferenceNode reference in references)
                            {
                                // Absolute targets live in another server or namespace table and
                                // cannot be looked up in m_nodes, so they are skipped.
                                if (!reference.TargetId.IsAbsolute && m_nodes.TryGetValue((NodeId)reference.TargetId, out method))
                                {
                                    if (method.BrowseName == metadata.BrowseName)
                                    {
                                        isMethodFound = true;
                                        methodId = (NodeId)reference.TargetId;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }

                if (!isMethodFound)
                {
                    NodeMetadata metadata = Server.InternalClient.GetNodeMetadata(context, objectId, NodeMetadataMask.TypeDefinition, NodeClass.Object);

                    if (metadata?.TypeDefinitionId != null && Server.TypeManager.IsTypeOf(metadata.TypeDefinitionId, ObjectTypeIds.AlarmConditionType))
                    {
                        NodeId shelveStateId = null;

                        lock (m_lock)
                        {
                            foreach (ReferenceNode reference in references)
                            {
                                Node component;
                                if (!reference.TargetId.IsAbsolute && m_nodes.TryGetValue((NodeId)reference.TargetId, out component))
                                {
                                    if (component.BrowseName == (QualifiedName)"ShelvingState")
                                    {
                                        shelveStateId = component.NodeId;
                                        break;
                                    }
                                }
                            }
                        }

                        // When the object is an AlarmConditionType instance and the method is not
                        // found on it directly, the lookup is retried with its ShelvingState
                        // component as the object, so shelving methods called on the alarm resolve
                        // to the state machine. The recursion ends because the ShelvingState node
                        // is looked up as the new object.
                        if (shelveStateId != null)
                        {
                            return GetMethodHandle(context, shelveStateId, methodId, out handle);
                        }
                    }
                }

                if (!isMethodFound)
                {
                    return StatusCodes.BadMethodInvalid;
                }

                handle = new MethodHandle(this, this, this, node.NodeId, methodId)
                {
                    Type = HandleType.None,
                    MethodDeclarationId = !NodeId.IsNull(methodDeclarationId) ? methodDeclarationId : methodId,
                    UserData = node,
                    NodeData = node.UserData,
                    MethodData = method?.UserData,
                    BrowseHandle = new BrowseHandle(this, this, method.NodeId)
                    {
                        Type = HandleType.None,
                        UserData = method,
                        NodeData = method.UserData,
                    }
                };

                // Dispatcher precedence: a dispatcher registered for the method declaration wins,
                // then one registered for the object, then dispatchers exposed by the object's
                // UserData (async before sync), and finally the default from GetMethodDispatcher.
                if (m_methodDispatchers.TryGetValue(handle.MethodDeclarationId, out SynchronizableMethodDispatcher dispatcher) ||
                    m_methodDispatchers.TryGetValue(handle.NodeId, out dispatcher))
                {
                    handle.Dispatcher = dispatcher.Dispatcher?.GetMethodDispatcher(context, objectId, methodId);
                    handle.SynchronizationContext = dispatcher.SynchronizationContext;
                    handle.AsyncDispatcher = dispatcher.AsyncDispatcher?.GetAsyncMethodDispatcher(context, objectId, methodId);
                }
                else if (node.UserData is IAsyncMethodDispatcher asyncDispatcher)
                {
                    handle.AsyncDispatcher = asyncDispatcher.GetAsyncMethodDispatcher(context, objectId, methodId);
                }
                else if (node.UserData is IMethodDispatcher coreDispatcher)
                {
                    handle.Dispatcher = coreDispatcher.GetMethodDispatcher(context, objectId, methodId);
                }
                else
                {
                    handle.Dispatcher = GetMethodDispatcher(context, handle);
                }

                return StatusCodes.Good;
            }
            finally
            {
                if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceServerInternalModuleInfo>.ProgramFlow($"<= {nameof(BaseNodeManager)}.{nameof(GetMethodHandle)}()");
                }
            }
        }

        /// <summary>
        /// Returns a handle to use when reading and writing historical data.
        /// </summary>
        /// <param name="context">A context to use when making requests on server.</param>
        /// <param name="variableId">The variable id.</param>
        /// <param name="handle">The handle.</param>
        /// <exception cref="ArgumentNullException"><paramref name="context"/> is <see langword="null" />.</exception>
        public virtual StatusCode GetHistoryDataHandle(
            RequestContext context,
            NodeId variableId,
            out HistoryDataHandle handle)
        {
            handle = null;

            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            if (IsNodeIdInvalid(variableId))
            {
                return StatusCodes.BadNodeIdInvalid;
            }

            Node node = null;

            lock (m_lock)
            {
                if (!m_nodes.TryGetValue(variableId, out node))
                {
                    return StatusCodes.BadNodeIdUnknown;
                }
            }

            // check if the caller has the correct permissions to access the node.
            StatusCode permissionError;
            // The access check runs after the lock is released so it never holds m_lock while it
            // evaluates permissions.
            if (CannotPassNodeAccessChecks(context, node, false, out permissionError))
            {
                return permissionError;
            }

            // AccessLevel is read through the internal client with the server's default context,
            // not the caller's, so the caller's own read rights do not hide the attribute. The
            // caller's permissions were already checked above.
            byte accessLevel = Server.InternalClient.ReadAttribute<byte>(
                Server.DefaultRequestContext,
                variableId,
                Attributes.AccessLevel);

            IHistoryReadDataManager readMgr = null;
            IHistoryUpdateDataManager updateMgr = null;

            // Each history capability is granted separately. A variable with HistoryRead only gets
            // a handle whose update manager is null. For example, AccessLevel 0x04 gives read
            // only, 0x08 write only and 0x0C both.
            if ((accessLevel & AccessLevels.HistoryRead) != 0)
            {
                readMgr = this;
            }

            if ((accessLevel & AccessLevels.HistoryWrite) != 0)
            {
                updateMgr = this;
            }

            if (readMgr == null && updateMgr == null)
            {
                return StatusCodes.BadHistoryOperationUnsupported;
            }

            handle = new HistoryDataHandle(readMgr, updateMgr, this, this, variableId)
            {
                Type = HandleType.None,
                UserData = node,
                NodeData = node.UserData,
            };

            return StatusCodes.Good;
        }

        /// <summary>
        /// Returns a handle to use when reading and writing historical event.
        /// </summary>
        /// <param name="context">A context to use when making requests on server.</param>
        /// <param name="notifierId">The notifier id.</param>
        /// <param name="handle">The handle.</param>
        /// <exception cref="ArgumentNullException"><paramref name="context"/> is <see langword="null" />.</exception>
        public virtual StatusCode GetHistoryEventHandle(
            RequestContext context,
            NodeId notifierId,
            out HistoryEventHandle handle)
        {
            handle = null;

            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            if (IsNodeIdInvalid(notifierId))
            {
                return StatusCodes.BadNodeIdInvalid;
            }

            Node node = null;

            lock (m_lock)
            {
                if (!m_nodes.TryGetValue(notifierId, out node))
                {
                    return StatusCodes.BadNodeIdUnknown;
                }
            }

            // check if the caller has the correct permissions to access the node.
            StatusCode permissionError;
            if (CannotPassNodeAccessChecks(context, node, false, out permissionError))
            {
                return permissionError;
            }

            // Unlike the data handle, EventNotifier is read with the caller's context.
            byte eventNotifier = Server.InternalClient.ReadAttribute<byte>(
                context,
                notifierId,
                Attributes.EventNotifier);

            IHistoryReadEventManager readMgr = null;
            IHistoryUpdateEventManager updateMgr = null;

            if ((eventNotifier & EventNotifiers.HistoryRead) != 0)
            {
                readMgr = this;
            }

            if ((eventNotifier & EventNotifiers.HistoryWrite) != 0)
            {
                updateMgr = this;
            }

            if (readMgr == null && updateMgr == null)
            {
                return StatusCodes.BadHistoryOperationUnsupported;
            }

            handle = new HistoryEventHandle(readMgr, updateMgr, this, this, notifierId)
            {
                Type = HandleType.None,
                UserData = node,
                NodeData = node.UserData,
            };

            return StatusCodes.Good;
        }

        /// <summary>
        /// Browses the Address Space using the continuation point as a starting point.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="nodeToBrowse">The node to browse.</param>
        /// <param name="continuationPoint">The continuation point.</param>
        /// <param name="releaseContinuationPoint">If true the continuation point should be released.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="callbackData">The callback data.</param>
        /// <exception cref="ArgumentNullException"><paramref name="callback"/> is not a <see cref="BrowseCompletedEventHandler"/>.</exception>     
        public virtual StatusCode BeginBrowse(
            RequestContext context,
            BrowseOperationHandle nodeToBrowse,
            ContinuationPoint continuationPoint,
            bool releaseContinuationPoint,
            Delegate callback,
            object callbackData)
        {
            // Any callback of another delegate type is rejected, because the results are delivered
            // only through BrowseCompletedEventHandler.
            if (!(callback is BrowseCompletedEventHandler))
            {
                throw new ArgumentNullException(nameof(callback));
            }

            // check for a valid handle.
            if (nodeToBrowse.BrowseHandle == null)
            {
                return StatusCodes.BadNodeIdInvalid;
            }

            // Releasing a continuation point disposes it and reports an empty Good result through
            // the callback. No browse is done and no new continuation point is returned.
            if (releaseContinuationPoint)
            {
                continuationPoint.Dispose();
                ((BrowseCompletedEventHandler)callback).Invoke(
                    nodeToBrowse,
                    callbackData,
                    new BrowseResult(){StatusCode = StatusCodes.Good},
                    null,
                    false);
                return StatusCodes.Good;
            }

            // A null ReferenceTypeId means no reference type filter. A non-null one must be a
            // subtype of References, or the request is rejected.
            if (!NodeId.IsNull(continuationPoint.Settings.ReferenceTypeId))
            {
                // check if a valid abstract reference type.
                if (!Server.TypeManager.IsTypeOf(continuationPoint.Settings.ReferenceTypeId, ReferenceTypeIds.References))
                {
                    return StatusCodes.BadReferenceTypeIdInvalid;
                }
            }

            // check if the caller has the correct permissions to browse the node.
            if (nodeToBrowse.BrowseHandle.UserAccessManager != null)
            {
                if (!nodeToBrowse.BrowseHandle.UserAccessManager.HasAccess(context, nodeToBrowse.BrowseHandle))
                {
                    return StatusCodes.BadUserAccessDenied;
                }
            }

            // check if the caller has the correct permissions to access the node.
            Node node = nodeToBrowse.BrowseHandle.UserData as Node;

            if (node != null)
            {
                StatusCode permissionError;
                if (CannotPassNodeAccessChecks(context, node, true, out permissionError))
                {
                    return permissionError;
                }
            }

            // browse the node.
            ContinuationPoint next = null;
            BrowseResult results = new BrowseResult();

            // browse a cross reference.
            if (continuationPoint.NodeManager != this)
            {
                next = BrowseCrossReference(
                    context,
                    continuationPoint,
                    results.References);
            }
            // browse the local database
            else
            {
                next = Browse(context, continuationPoint, results.References);
            }

            // check if the continuation point changed.
            if (next != continuationPoint)
            {
                continuationPoint.Dispose();
            }

            // add it as a continuation point.
            if (next != null)
            {
                // The client receives the Guid bytes of the continuation point, which is the value
                // it sends back to resume the browse.
                results.ContinuationPoint = next.Id.ToByteArray();
            }

            ((BrowseCompletedEventHandler)callback).Invoke(nodeToBrowse, callbackData, results, next, false);

            return StatusCodes.Good;
        }

        /// <summary>
        /// Returns a node ID for a path that originates in the specified node.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="nodeToBrowse">The node to use as a browse origin.</param>
        /// <param name="relativePath">The path.</param>
        /// <param name="index">The index.</param>
        /// <param name="callback">The completion handler to call when the translation is complete.</param>
        /// <param name="callbackData">The callback data. (optional application data to be returned with the completion handler.</param>
        /// <exception cref="ArgumentNullException"><paramref name="context"/> or <paramref name="nodeToBrowse"/> is <see langword="null" />.</exception>
        public virtual StatusCode BeginTranslate(
            RequestContext context,
            BrowseOperationHandle nodeToBrowse,
            RelativePath relativePath,
            uint index,
            Delegate callback,
            object callbackData)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            if (nodeToBrowse == null)
            {
                throw new ArgumentNullException(nameof(nodeToBrowse));
            }

            if (!(callback is TranslateCompletedEventHandler))
            {
                throw new ArgumentNullException(nameof(callback));
            }

            var result = new BrowsePathResult();

            // An index at or past the end of the path means there is no element left to resolve
            // here. This is reported through the callback as BadNoMatch, while the call itself
            // returns Good.
            if (relativePath == null || relativePath.Elements.Count <= index)
            {
                result.StatusCode = StatusCodes.BadNoMatch;
                ((TranslateCompletedEventHandler)callback).Invoke(nodeToBrowse, callbackData, result, false);
                return StatusCodes.Good;
            }

            StatusCode error = Translate(context, nodeToBrowse.BrowseHandle, relativePath, index, result);

            // Translate errors are delivered in the result through the callback. The method's own
            // return value stays Good, so callers must check the result status.
            if (error.IsBad())
            {
                result.StatusCode = error;
                ((TranslateCompletedEventHandler)callback).Invoke(nodeToBrowse, callbackData, result, false);
                return StatusCodes.Good;
            }

            ((TranslateCompletedEventHandler)callback).Invoke(nodeToBrowse, callbackData, result, false);

            return StatusCodes.Good;
        }
        #endregion

        #region INodeManagerEx Members
        /// <summary>
        /// Registers a reference from another node manager.
        /// </summary>
        /// <param name="sourceNodeId">The source node id.</param>
        /// <param name="manager">The node manager containing the source.</param>
        public void AddCrossReference(NodeId sourceNodeId, INodeManager manager)
        {
            // guard against cross references to itself caused by incorrect URIs in the namespace file.
            if (ReferenceEquals(manager, this))
            {
                TraceBase<TraceServerModuleInfo>.Warning(
                    "NodeManager ignoring cross reference to itself (most likely an unresolved reference in a NodeSet). SourceNodeId={0}",
                    sourceNodeId);
                return;
            }

            m_crossReferences.AddCrossReference(sourceNodeId, manager);
        }

        /// <summary>
        /// Removes a reference from another node manager.
        /// </summary>
        /// <param name="sourceNodeId">The source node id.</param>
        /// <param name="manager">The node manager containing the source.</param>
        public void RemoveCrossReference(NodeId sourceNodeId, INodeManager manager)
        {
            if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("=> BaseNodeManager.RemoveCrossReference()");
            }
            try
            {
                // Removal ignores this manager for the same reason registration does: no self
                // entries are ever stored.
                if (!ReferenceEquals(manager, this))
                {
                    m_crossReferences.RemoveCrossReference(sourceNodeId, manager);
                }
            }
            finally
            {
                if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("<= BaseNodeManager.RemoveCrossReference()");
                }
            }
        }

        /// <summary>
        /// Browses the cross references.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="continuationPoint">The continuation point.</param>
        /// <param name="references">The references.</param>
        /// <returns>Null if no more cross references</returns>
        private ContinuationPoint BrowseCrossReference(
            RequestContext context,
            ContinuationPoint continuationPoint,
            List<ReferenceDescription> references)
        {
            // get all of the references to nodes managed by this manager to browse.
            List<ReferenceNode> unprocessedReferences = null;

            // test if this is a start of a browse.
            if (continuationPoint.UnprocessedReferences == null)
            {
                unprocessedReferences = m_crossReferences.GetIncomingReferences(continuationPoint.NodeToBrowse.NodeId);
            }
            else
            {
                unprocessedReferences = continuationPoint.UnprocessedReferences;
            }

            // test if the node has any cross references to this manager.
            if (unprocessedReferences == null)
            {
                return null;
            }

            // process as many references as possible.
            for (int ii = 0; ii < unprocessedReferences.Count; ii++)
            {
                ReferenceNode reference = unprocessedReferences[ii];

                // check if the reference fits the browse filter.
                if (!continuationPoint.IsReferenceSelected(context, reference.ReferenceTypeId, reference.IsInverse))
                {
                    continue;
                }

                // check if the max references per node have been reached.
                ContinuationPoint next = continuationPoint.CheckMaxReferences<ContinuationPoint>(references);
                if (next != null)
                {
                    // remove any references already processed.
                    if (ii > 0)
                    {
                        unprocessedReferences.RemoveRange(0, ii);
                    }

                    next.UnprocessedReferences = unprocessedReferences;
                    return next;
                }

                // create a reference description for the reference.
                ReferenceDescription description = GetReferenceDescription(context, continuationPoint.Settings, continuationPoint.TargetName, reference);

                if (description == null)
                {
                    continue;
                }

                references.Add(description);
            }

            return null;
        }

        /// <summary>
        /// Gets the reference description. Tests the reference fits the browse filter.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="targetName">Name of the target.</param>
        /// <param name="reference">The reference.</param>
        private ReferenceDescription GetReferenceDescription(
            RequestContext context,
            BrowseDescription settings,
            QualifiedName targetName,
            ReferenceNode reference)
        {
            ReferenceDescription description = new ReferenceDescription();

            // get the metadata for node the node referenced by the reference.
            NodeMetadata metadata = Server.InternalClient.GetNodeMetadata(
                context,
                (NodeId)reference.TargetId,
                (NodeMetadataMask)(int)settings.ResultMask,
                (NodeClass)(int)settings.NodeClassMask);

            // discard the reference if it doesn't meet the filter requirements.
            if (metadata == null)
            {
                return null;
            }

            // check of the target name was specified.
            if (!QualifiedName.IsNull(targetName) && targetName != metadata.BrowseName)
            {
                return null;
            }

            description.NodeId = reference.TargetId;
            description.BrowseName = metadata.BrowseName;
            description.DisplayName = metadata.DisplayName;
            description.NodeClass = metadata.NodeClass;
            // NodeId and names are filled in whatever the ResultMask says. Only ReferenceType and
            // IsForward are limited by the mask.
            description.TypeDefinition = (ExpandedNodeId)metadata.TypeDefinitionId;

            if ((settings.ResultMask & (uint)BrowseResultMask.ReferenceTypeId) != 0)
            {
                description.ReferenceTypeId = reference.ReferenceTypeId;
            }

            if ((settings.ResultMask & (uint)BrowseResultMask.IsForward) != 0)
            {
                description.IsForward = !reference.IsInverse;
            }

            return description;
        }

        /// <summary>
        /// Browses the node in an asynchronous way.
        /// </summary>
        private void DoBrowse(object request, StatusCode error)
        {
            try
            {
                BrowseAsyncData data = request as BrowseAsyncData;
                // An exception here, including a null or wrong request object, is only traced. The
                // callback is then never invoked.
                var callback = data.Callback as BrowseCompletedEventHandler;

                // create the results.
                BrowseResult results = new BrowseResult();

                // check for a browse error..
                if (StatusCode.IsBad(error))
                {
                    results.StatusCode = error;
                    callback.Invoke(data.NodeToBrowse, data.UserData, results, null, false);
                    return;
                }

                // browse the node.
                ContinuationPoint next = Browse(data.Context, data.ContinuationPoint, results.References);

                // add it as a continuation point.
                if (next != null)
                {
                    results.ContinuationPoint = next.Id.ToByteArray();
                }

                callback.Invoke(data.NodeToBrowse, data.UserData, results, next, false);
            }
            catch (Exception e)
            {
                TraceBase<TraceStackModuleInfo>.Error(e, "Unexpected error processing browse request.");
            }
        }

        /// <summary>
        /// Browses the address space.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="continuationPoint">The continuation point.</param>
        /// <param name="results">The results.</param>
        protected virtual ContinuationPoint Browse(
            RequestContext context,
            ContinuationPoint continuationPoint,
            List<ReferenceDescription> results)
        {
            // Browsing runs in two stages: stage 0 covers references this manager holds and stage
            // 1 covers nodes in other managers. The stage is written into the returned
            // continuation point so a later call resumes at the same stage, and a call that
            // finishes stage 0 goes on into stage 1 in the same page.
            int stage = continuationPoint.Stage;

            if (stage == 0)
            {
                var internalNext = BrowseInternal(context, continuationPoint, results);

                if (internalNext != null)
                {
                    internalNext.Stage = stage;
                    return internalNext;
                }

                stage++;
            }

            if (stage == 1)
            {
                ContinuationPoint externalNext = BrowseExternal(context, continuationPoint, results);

                if (externalNext != null)
                {
                    externalNext.Stage = stage;
                    return externalNext;
                }

                stage++;
            }

            return null;
        }

        /// <summary>
        /// Processes the references.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="continuationPoint">The continuation point.</param>
        /// <param name="references">The references.</param>
        /// <param name="results">The results.</param>
        protected ContinuationPoint ProcessReferences(
            RequestContext context,
            ContinuationPoint continuationPoint,
            List<ReferenceNode> references,
            List<ReferenceDescription> results)
        {
            for (int ii = 0; ii < references.Count; ii++)
            {
                // check if max references reached.
                ContinuationPoint next = continuationPoint.CheckMaxReferences<ContinuationPoint>(results);

                if (next != null)
                {
                    // remove any references already processed.
                    if (ii > 0)
                    {
                        references.RemoveRange(0, ii);
                    }

                    next.UnprocessedReferences = references;
                    return next;
                }

                // add the reference to the results.
                var result = new ReferenceDescription();

                // Absolute targets cannot be resolved locally. They are returned with only NodeId
                // and the mask-selected reference fields, skipping the name and class filters.
                if (!references[ii].TargetId.IsAbsolute)
                {
                    // lookup node metadata.
                    NodeMetadata metadata = Server.InternalClient.GetNodeMetadata(
                        context,
                        (NodeId)references[ii].TargetId,
                        (NodeMetadataMask)(int)continuationPoint.Settings.ResultMask,
                        (NodeClass)(int)continuationPoint.Settings.NodeClassMask);

                    if (metadata == null)
                    {
                        continue;
                    }

                    // check if filtering by target name.
                    if (!QualifiedName.IsNull(continuationPoint.TargetName))
                    {
                        // check if reference doesn't meet filter.
                        if (continuationPoint.TargetName != metadata.BrowseName)
                        {
                            continue;
                        }
                    }

                    result.BrowseName = metadata.BrowseName;
                    result.DisplayName = metadata.DisplayName;
                    result.NodeClass = metadata.NodeClass;
                    result.TypeDefinition = (ExpandedNodeId)metadata.TypeDefinitionId;
                }

                result.NodeId = references[ii].TargetId;

                if ((continuationPoint.Settings.ResultMask & (uint)BrowseResultMask.ReferenceTypeId) != 0)
                {
                    result.ReferenceTypeId = references[ii].ReferenceTypeId;
                }

                if ((continuationPoint.Settings.ResultMask & (uint)BrowseResultMask.IsForward) != 0)
                {
                    result.IsForward = !references[ii].IsInverse;
                }

                results.Add(result);
            }

            return null;
        }

        /// <summary>
        /// Browses the local address space from a continuation point.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="continuationPoint">The continuation point.</param>
        /// <param name="results">The results.</param>
        private ContinuationPoint BrowseInternal(
            RequestContext context,
            ContinuationPoint continuationPoint,
            List<ReferenceDescription> results)
        {
            List<ReferenceNode> references = null;

            // check for existing unprocessed references.
            if (continuationPoint.UnprocessedReferences != null)
            {
                references = continuationPoint.UnprocessedReferences;
            }
            // browse a cross reference.
            else if (this != continuationPoint.NodeToBrowse.NodeManager)
            {
                references = new List<ReferenceNode>();
                List<ReferenceNode> crossReferences = m_crossReferences.GetIncomingReferences(continuationPoint.NodeToBrowse.NodeId);

                if (crossReferences != null)
                {
                    foreach (ReferenceNode reference in crossReferences)
                    {
                        if (!continuationPoint.IsReferenceSelected(context, reference.ReferenceTypeId, reference.IsInverse))
                        {
                            continue;
                        }

                        references.Add(reference);
                    }
                }
            }
            // browse the local database.
            else
            {
                references = GetReferences(context, continuationPoint.NodeToBrowse, continuationPoint.Settings);
            }

            return ProcessReferences(context, continuationPoint, references, results);
        }

        /// <summary>
        /// Fetches the node ids referenced by the specified node from the external source
        /// of the node's data.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="continuationPoint">The continuation point.</param>
        /// <param name="results">The results.</param>
        private InternalContinuationPoint BrowseExternal(
            RequestContext context,
            ContinuationPoint continuationPoint,
            List<ReferenceDescription> results)
        {
            int startingCount = results.Count;
            BrowseHandle node = continuationPoint.NodeToBrowse;

            List<INodeManager> references = null;
            ContinuationPoint externalNext = continuationPoint;

            // An InternalContinuationPoint means an external browse is in progress. The first
            // entry in ReferencedNodeManagers is the manager whose paging is still open.
            if (continuationPoint is InternalContinuationPoint)
            {
                references = ((InternalContinuationPoint)continuationPoint).ReferencedNodeManagers;

                // continue external browse in progress.
                if (((InternalContinuationPoint)continuationPoint).ExternalContinuationPoint != null)
                {
                    StatusCode error = Server.InternalClient.BrowseNext(
                        context,
                        ((InternalContinuationPoint)continuationPoint).ExternalContinuationPoint,
                        results,
                        out externalNext);
                    // The other manager still has more pages. A new point wraps its continuation
                    // point together with the remaining manager list, so the browse resumes there.
                    if (error.IsGood() && externalNext != null)
                    {
                        // update with new continuation point.
                        var bncp = new InternalContinuationPoint();
                        bncp.Id = Guid.NewGuid();
                        bncp.NodeManager = this;
                        bncp.NodeToBrowse = continuationPoint.NodeToBrowse;
                        bncp.ViewToBrowse = continuationPoint.ViewToBrowse;
                        bncp.Settings = continuationPoint.Settings;
                        bncp.TargetName = continuationPoint.TargetName;
                        bncp.MaxReferencesPerNode = continuationPoint.MaxReferencesPerNode;
                        bncp.UnprocessedReferences = continuationPoint.UnprocessedReferences;
                        bncp.ReferencedNodeManagers = references;
                        bncp.ExternalContinuationPoint = externalNext;
                        return bncp;
                    }
                    // finished browsing this node manager.
                    if (references.Count <= 1)
                    {
                        return null;
                    }

                    // continue with next node manager on the list.
                    references.RemoveAt(0);
                }

                externalNext = continuationPoint;
            }
            else
            {
                references = m_crossReferences.GetOutgoingReferences(node.NodeId);
            }

            if (references != null)
            {
                for (int ii = 0; ii < references.Count; ii++)
                {
                    try
                    {
                        // The limit is only checked once this call has added results, so every
                        // page holds at least one reference when one is available. This keeps the
                        // browse from returning empty pages forever.
                        if (startingCount != results.Count)
                        {
                            externalNext = continuationPoint.CheckMaxReferences<InternalContinuationPoint>(results);

                            if (externalNext != null)
                            {
                                // The managers already browsed are removed, so the continuation
                                // starts at manager ii.
                                if (ii > 0)
                                {
                                    references.RemoveRange(0, ii);
                                }
                                ((InternalContinuationPoint)externalNext).ReferencedNodeManagers = references;
                                return (InternalContinuationPoint)externalNext;
                            }
                        }

                        // browse the automation component.
                        StatusCode error = Server.InternalClient.Browse(
                            context,
                            continuationPoint.ViewToBrowse,
                            continuationPoint.MaxReferencesPerNode,
                            continuationPoint.Settings,
                            references[ii],
                            results,
                            out externalNext);
                        // ignore errors. just continue.
                        if (error.IsBad())
                        {
                            continue;
                        }

                        if (externalNext != null)
                        {
                            if (ii > 0)
                            {
                                references.RemoveRange(0, ii);
                            }

                            // update with new continuation point.
                            var bncp = new InternalContinuationPoint();
                            bncp.Id = Guid.NewGuid();
                            bncp.NodeManager = this;
                            bncp.NodeToBrowse = externalNext.NodeToBrowse;
                            bncp.ViewToBrowse = externalNext.ViewToBrowse;
                            bncp.Settings = externalNext.Settings;
                            bncp.TargetName = externalNext.TargetName;
                            bncp.MaxReferencesPerNode = externalNext.MaxReferencesPerNode;
                            bncp.UnprocessedReferences = externalNext.UnprocessedReferences;
                            bncp.ReferencedNodeManagers = references;
                            bncp.ExternalContinuationPoint = externalNext;
                            return bncp;
                        }

                        externalNext = continuationPoint;
                    }
                    catch (Exception e)
                    {
                        // An exception for one manager is traced and the loop moves on to the next
                        // manager.
                        TraceBase<TraceStackModuleInfo>.Error(e, "Unexpected error fetching cross references.");
                    }
                }
            }

            return null;
        }
        #endregion
    }
}
