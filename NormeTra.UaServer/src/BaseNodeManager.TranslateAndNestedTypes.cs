using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    /// <summary>
    /// A node manager that can be used as a base class for implementing a node manager.
    /// </summary>
    /// <remarks>
    /// <para>
    /// BaseNodeManager provides a default implementation for all abstract methods of the INodeManager interface.
    /// It also takes care caching nodes and several other background service functions.
    /// </para>
    /// <para>
    /// Backend specific node managers can be derived from this class.
    /// </para>
    /// </remarks>
    public partial class BaseNodeManager : IDisposable, IObjectMappingManager, IUserAccessManager, IAdvancedNodeManager, IEventManagerEx, IEventManager, INotifierManagerCallback, IConditionMethods, IAlarmConditionMethods, IAcknowledgeableConditionMethods, IShelvedStateMachineMethods, IHistoryReadDataManager, IHistoryUpdateDataManager, IHistoryReadEventManager, IHistoryUpdateEventManager, IIOManager, IMethodManager, IModelManager, INodeAccessInfoFactory, INodeManagementManager, IDefinitionHelper, INodeManagerEx, INodeManager
    {
        #region Private Methods

        /// <summary>
        /// Gets the references to the specified node. 
        /// </summary>
        private List<ReferenceNode> GetReferences(RequestContext context, BrowseHandle handle, BrowseDescription settings)
        {
            // create array to hold results.
            List<ReferenceNode> references = new List<ReferenceNode>();

            // check the target.
            Node source = handle.UserData as Node;

            // A handle whose user data is not a Node yields an empty list rather than an error, so
            // browsing such a handle simply returns no references.
            if (source == null)
            {
                return references;
            }

            // Both the stored references and the generated ones are read under m_lock, so the list
            // reflects one consistent snapshot of the node.
            lock (m_lock)
            {
                // check for forward references.
                if (settings.BrowseDirection == BrowseDirection.Forward || settings.BrowseDirection == BrowseDirection.Both)
                {
                    // find any forward references to nodes in the cache.
                    foreach (ReferenceNode reference in source.FindReferences(settings.ReferenceTypeId, false, settings.IncludeSubtypes, context.TypeTable))
                    {
                        references.Add(reference);
                    }
                }

                // check for inverse references.
                if (settings.BrowseDirection == BrowseDirection.Inverse || settings.BrowseDirection == BrowseDirection.Both)
                {
                    // find any inverse references to nodes in the cache.
                    foreach (ReferenceNode reference in source.FindReferences(settings.ReferenceTypeId, true, settings.IncludeSubtypes, context.TypeTable))
                    {
                        references.Add(reference);
                    }
                }

                // check for references that will be generated based on the node properties.
                if (settings.BrowseDirection != BrowseDirection.Inverse)
                {
                    // HasTypeDefinition and HasModellingRule are not stored as references; they
                    // are built from the instance's properties and only appear on forward or
                    // both-direction browses.
                    if (source is InstanceNode instance)
                    {
                        // add type definition reference.
                        if (!NodeId.IsNull(instance.TypeDefinitionId))
                        {
                            // only add to list if the browse would return it.
                            if (instance.NodeClass != NodeClass.Method && BrowseHandle.IsReferenceSelected(context, ReferenceTypeIds.HasTypeDefinition, false, settings))
                            {
                                // Methods are excluded even when they carry a type definition id,
                                // so a Method node never reports a HasTypeDefinition reference.
                                references.Add(new ReferenceNode()
                                {
                                    ReferenceTypeId = ReferenceTypeIds.HasTypeDefinition,
                                    IsInverse = false,
                                    TargetId = instance.TypeDefinitionId
                                });
                            }
                        }

                        // add modelling rule reference.
                        if (!NodeId.IsNull(instance.ModellingRuleId))
                        {
                            // only add to list if the browse would return it.
                            if (BrowseHandle.IsReferenceSelected(context, ReferenceTypeIds.HasModellingRule, false, settings))
                            {
                                references.Add(new ReferenceNode()
                                {
                                    ReferenceTypeId = ReferenceTypeIds.HasModellingRule,
                                    IsInverse = false,
                                    TargetId = instance.ModellingRuleId
                                });
                            }
                        }
                    }
                }

                // check for references that will be generated based on the node properties.
                if (settings.BrowseDirection != BrowseDirection.Forward)
                {
                    // The supertype link is reported as an inverse HasSubtype reference, so it
                    // only appears when the browse direction is Inverse or Both.
                    if (source is TypeNode type)
                    {
                        // add supertype reference.
                        if (!NodeId.IsNull(type.SuperTypeId))
                        {
                            // only add to list if the browse would return it.
                            if (BrowseHandle.IsReferenceSelected(context, ReferenceTypeIds.HasSubtype, true, settings))
                            {
                                // IsInverse is true here so that a forward HasSubtype browse from
                                // the supertype and this inverse entry describe the same link.
                                references.Add(new ReferenceNode()
                                {
                                    ReferenceTypeId = ReferenceTypeIds.HasSubtype,
                                    IsInverse = true,
                                    TargetId = type.SuperTypeId
                                });
                            }
                        }
                    }
                }
            }

            return references;
        }

        /// <summary>
        /// Only the bad-status path is handled: a bad error is reported through the callback with
        /// an empty result and completed set to false.
        /// </summary>
        private void DoTranslate(object request, StatusCode error)
        {
            try
            {
                TranslateAsyncData data = request as TranslateAsyncData;
                // The request must be a TranslateAsyncData whose callback is a
                // TranslateCompletedEventHandler; anything else throws and is logged below.
                TranslateCompletedEventHandler callback = data.Callback as TranslateCompletedEventHandler;

                // check for error.
                BrowsePathResult result = new BrowsePathResult();

                if (StatusCode.IsBad(error))
                {
                    result.StatusCode = error;
                    callback(data.NodeToBrowse, data.UserData, result, false);
                    return;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, so a failure here never reaches the
                // caller's thread.
                TraceBase<TraceStackModuleInfo>.Error(ex, "Unexpected error processing translate request.");
            }
        }

        /// <summary>
        /// A null starting node, or one this manager cannot resolve to a browse handle, adds no
        /// targets but still returns Good, so one dead branch does not fail the whole path.
        /// </summary>
        private StatusCode Translate(RequestContext context, NodeId startingNodeId, RelativePath path, uint index, BrowsePathResult result)
        {
            // check for empty starting point.
            if (NodeId.IsNull(startingNodeId))
            {
                return StatusCodes.Good;
            }

            BrowseHandle browseHandle = null;

            if (StatusCode.IsBad(GetBrowseHandle(context, null, startingNodeId, out browseHandle)))
            {
                return StatusCodes.Good;
            }

            return Translate(context, browseHandle, path, index, result);
        }

        private StatusCode Translate(RequestContext context, BrowseHandle browseHandle, RelativePath path, uint index, BrowsePathResult result)
        {
            // Paths longer than 30 elements are rejected before any browsing, which bounds the
            // recursion depth below, since each element adds one nested Translate call.
            if (path.Elements.Count > 30)
            {
                return StatusCodes.BadQueryTooComplex;
            }

            // get the next element in the path.
            RelativePathElement element = path.Elements[(int)index];

            // check if it is the last element.
            index = (path.Elements.Count - 1 <= index) ? UInt32.MaxValue : index;

            // The user access manager check and the node permission check below are skipped for
            // the default server context, so internal lookups such as FindPropertyId bypass them.
            if (browseHandle.UserAccessManager != null && !context.IsDefaultServerContext && !browseHandle.UserAccessManager.HasAccess(context, browseHandle))
            {
                return StatusCodes.BadUserAccessDenied;
            }

            if (!context.IsDefaultServerContext)
            {
                // check permissions.
                if (browseHandle.UserData is Node source && CannotPassNodeAccessChecks(context, source, true, out StatusCode error))
                {
                    return error;
                }
            }

            // create a new browse description.
            BrowseDescription browse = new BrowseDescription();
            // Only browse names are requested and the node class mask is Unspecified, because
            // matching needs just the target name and any node class may match.
            browse.NodeId = browseHandle.NodeId;
            browse.ReferenceTypeId = element.ReferenceTypeId;
            browse.BrowseDirection = (element.IsInverse) ? BrowseDirection.Inverse : BrowseDirection.Forward;
            browse.IncludeSubtypes = element.IncludeSubtypes;
            browse.ResultMask = (UInt32)(BrowseResultMask.BrowseName);
            browse.NodeClassMask = (UInt32)NodeClass.Unspecified;

            // continuation point to hold the browse state.
            ContinuationPoint continuationPoint = new ContinuationPoint();
            // The continuation point carries the target name so Browse can filter on it; the loop
            // below still compares names itself.
            continuationPoint.NodeManager = browseHandle.NodeManager;
            continuationPoint.NodeToBrowse = browseHandle;
            continuationPoint.Settings = browse;
            continuationPoint.TargetName = element.TargetName;

            // keep fetching references until there are no more.
            HashSet<NodeId> internalTargetIds = new HashSet<NodeId>();

            // The deadline is checked before every batch, so a long result set ends with
            // BadTimeout instead of running past the request deadline.
            do
            {
                if (!context.IsDefaultServerContext && context.OperationDeadline < Utils.GetTickCount())
                {
                    return StatusCodes.BadTimeout;
                }
                // fetch reference.
                List<ReferenceDescription> references = new List<ReferenceDescription>();
                ContinuationPoint continuationPoint2 = Browse(context, continuationPoint, references);

                // Browse may hand back a different continuation point; the old one is disposed
                // only when it was replaced, so the one still in use is never disposed.
                if (!ReferenceEquals(continuationPoint2, continuationPoint))
                {
                    continuationPoint.Dispose();
                    continuationPoint = continuationPoint2;
                }

                // process results.
                foreach (ReferenceDescription reference in references)
                {
                    // add any target if the browse name matches.
                    if (reference.BrowseName != element.TargetName)
                    {
                        continue;
                    }

                    // check if this is the last element in the path.
                    if (index == UInt32.MaxValue || reference.NodeId.IsAbsolute)
                    {
                        bool found = false;

                        // do not allow duplicates.
                        foreach (BrowsePathTarget target in result.Targets)
                        {
                            if (target.TargetId == reference.NodeId)
                            {
                                // When the same target is reached along more than one route, the
                                // larger remaining index is kept. UInt32.MaxValue, meaning fully
                                // resolved, wins over any partial index.
                                if (index > target.RemainingPathIndex)
                                {
                                    target.RemainingPathIndex = index;
                                }

                                found = true;
                                break;
                            }
                        }

                        if (!found)
                        {
                            result.Targets.Add(new BrowsePathTarget()
                            {
                                TargetId = reference.NodeId,
                                RemainingPathIndex = index
                            });
                        }

                        continue;
                    }

                    // assume targets will not be external until the server tells us otherwise.
                    NodeId internalTargetId = (NodeId)reference.NodeId;

                    // The set holds each intermediate node once, so a node reached by several
                    // references is followed only once per element.
                    if (!internalTargetIds.Contains(internalTargetId))
                    {
                        internalTargetIds.Add(internalTargetId);
                    }
                }
            }
            while (continuationPoint != null);

            // now follow the internal targets.
            foreach (NodeId nodeId in internalTargetIds)
            {
                // The deadline is checked again before each recursive step, since following each
                // target can run a whole sub-translation.
                if (!context.IsDefaultServerContext && context.OperationDeadline < Utils.GetTickCount())
                {
                    return StatusCodes.BadTimeout;
                }

                StatusCode stackError = StatusCodes.Good;

                // handle internal targets.
                try
                {
                    // A namespace this manager does not own is passed to the server's internal
                    // client, so the path can continue through other node managers. Owned
                    // namespaces recurse locally.
                    if (!Enumerable.Contains(NamespaceIndexes, nodeId.NamespaceIndex))
                    {
                        // Example: with a 3-element path and the current index 0, the next call
                        // resolves element 1.
                        stackError = m_server.InternalClient.Translate(context, nodeId, path, index + 1, result);
                    }
                    else
                    {
                        stackError = Translate(context, nodeId, path, index + 1, result);
                    }

                    // Only BadTimeout stops the loop. Any other failure on one branch is ignored
                    // so that the sibling targets are still followed.
                    if (stackError == StatusCodes.BadTimeout)
                    {
                        return stackError;
                    }
                }
                catch (Exception ex)
                {
                    StatusException serviceResultException = ex as StatusException;

                    if (serviceResultException != null)
                    {
                        // A timeout thrown as a StatusException is turned back into a returned
                        // BadTimeout; other exceptions are logged and the loop goes on.
                        if (serviceResultException.StatusCode == StatusCodes.BadTimeout)
                        {
                            return StatusCodes.BadTimeout;
                        }
                    }

                    TraceBase<TraceServerInternalModuleInfo>.Error(ex, "Unexpected error following browse path: " + element.TargetName);
                }
            }

            return StatusCodes.Good;
        }

        /// <summary>
        /// Returns null unless exactly one HasProperty target with that browse name is found, so
        /// both a missing property and duplicate names give null.
        /// </summary>
        private NodeId FindPropertyId(NodeId parentId, string browseName)
        {
            BrowsePathResult result = new BrowsePathResult();

            // The default request context is used, so the access and deadline checks in Translate
            // are skipped for this lookup.
            StatusCode error = Server.InternalClient.Translate(Server.DefaultRequestContext, parentId, new RelativePath()
            {
                Elements = new RelativePathElementCollection()
                {
                    new RelativePathElement()
                    {
                        IsInverse = false,
                        ReferenceTypeId = ReferenceTypeIds.HasProperty,
                        TargetName = browseName
                    }
                }

            }, 0, result);

            if (StatusCode.IsGood(error))
            {
                if (StatusCode.IsGood(result.StatusCode) && result.Targets.Count == 1)
                {
                    return (NodeId)result.Targets[0].TargetId;
                }
            }

            return null;
        }
        #endregion // Private Methods.

        /// <summary>
        /// A class that stores information about a node that is created during the bind phase.
        /// </summary>
        protected class MappedNode
        {
            /// <summary>
            /// Gets or sets the lock.
            /// </summary>
            public object Lock { get; set; }

            /// <summary>
            /// Gets or sets the mapper.
            /// </summary>
            public IModelMapper Mapper { get; set; }

            /// <summary>
            /// Gets or sets the mapping.
            /// </summary>
            public ModelMapping Mapping { get; set; }
        }

        /// <summary>
        /// Stores an object that synchronizes writes to nodes backed by models. 
        /// </summary>
        private class ModelWriteInterceptor
        {
            /// <summary>
            /// Gets or sets the synchronization context where the callback is invoked.
            /// </summary>
            public SynchronizationContext SynchronizationContext { get; set; }

            /// <summary>
            /// Gets or sets the attribute descriptor.
            /// </summary>
            public IAttributeModelDescriptor Descriptor { get; set; }
        }

        /// <summary>
        /// Stores a condition together with the object used to synchronize access to it.
        /// </summary>
        private class SynchronizableCondition
        {
            /// <summary>
            /// Gets or sets the synchronization object.
            /// </summary>
            public object SyncObject { get; set; }

            /// <summary>
            /// Gets or sets the condition.
            /// </summary>
            public ICondition Condition { get; set; }
        }

        /// <summary>
        /// Stores a method dispatcher together with the synchronization context where it is invoked.
        /// </summary>
        private class SynchronizableMethodDispatcher
        {
            /// <summary>
            /// Only one of Dispatcher and AsyncDispatcher is set, depending on which constructor
            /// was used; the other stays null.
            /// </summary>
            public SynchronizableMethodDispatcher(IMethodDispatcher dispatcher, SynchronizationContext synchronizationObject)
            {
                SynchronizationContext = synchronizationObject;
                Dispatcher = dispatcher;
            }

            public SynchronizableMethodDispatcher(IAsyncMethodDispatcher dispatcher, SynchronizationContext synchronizationObject)
            {
                SynchronizationContext = synchronizationObject;
                AsyncDispatcher = dispatcher;
            }

            /// <summary>
            /// Gets the synchronization context.
            /// </summary>
            public SynchronizationContext SynchronizationContext { get; }

            /// <summary>
            /// Gets the synchronous dispatcher.
            /// </summary>
            public IMethodDispatcher Dispatcher { get; }

            /// <summary>
            /// Gets the asynchronous dispatcher.
            /// </summary>
            public IAsyncMethodDispatcher AsyncDispatcher { get; }
        }

        /// <summary>
        /// Returns a comparer for RolePermissionTypeCollections that can be used in an Dictionary.
        /// </summary>
        private class RolePermissionTypeCollectionComparer : IEqualityComparer<RolePermissionTypeCollection>
        {
            /// <summary>
            /// Two collections are equal only when they hold the same entries in the same order;
            /// the same roles in another order count as different.
            /// </summary>
            public bool Equals(RolePermissionTypeCollection x, RolePermissionTypeCollection y)
            {
                // exactly equal if both null.
                if (x == null && y == null)
                {
                    return true;
                }

                // check for nulls.
                if (x == null || y == null)
                {
                    return false;
                }

                // do collection count comparison.
                if (x.Count != y.Count)
                {
                    return false;
                }

                // check if all values in collection are equal.
                for (int ii = 0; ii < x.Count; ii++)
                {
                    if (!x[ii].IsEqual(y[ii]))
                    {
                        return false;
                    }
                }

                return true;
            }

            /// <summary>
            /// The count is used as the hash, which agrees with Equals because equal collections
            /// always have equal counts. It does mean that collections of the same size all share
            /// one bucket.
            /// </summary>
            public int GetHashCode(RolePermissionTypeCollection obj)
            {
                return obj == null ? 0 : obj.Count;
            }
        }

        /// <summary>
        /// A handler that receives callbacks from the NotifierManager.
        /// </summary>
        private class NotifierCallback : INotifierManagerCallback
        {
            private readonly BaseNodeManager m_nodeManager;

            public NotifierCallback(BaseNodeManager nodeManager)
            {
                m_nodeManager = nodeManager;
            }

            /// <summary>
            /// Called when a monitored item is added to a subscription.
            /// </summary>
            /// <param name="notifierId">The notifier whose monitoring state is changing.</param>
            /// <param name="monitoredItem">The monitored item being added to the subscription.</param>
            public void OnMonitoringStarted(NodeId notifierId, EventMonitoredItem monitoredItem)
            {
                m_nodeManager.OnMonitoringStarted(notifierId, monitoredItem);
            }

            /// <summary>
            /// Called when a subscription is modified.
            /// </summary>
            /// <param name="notifierId">The notifier whose monitoring state is changing.</param>
            /// <param name="monitoredItem">The monitored item being modified.</param>
            public void OnMonitoringModified(NodeId notifierId, EventMonitoredItem monitoredItem)
            {
                m_nodeManager.OnMonitoringModified(notifierId, monitoredItem);
            }

            /// <summary>
            /// Called when a monitored item is removed from a subscription.
            /// </summary>
            /// <param name="notifierId">The notifier whose monitoring state is changing.</param>
            /// <param name="monitoredItem">The monitored item being removed from the subscription.</param>
            public void OnMonitoringStopped(NodeId notifierId, EventMonitoredItem monitoredItem)
            {
                m_nodeManager.OnMonitoringStopped(notifierId, monitoredItem);
            }

            /// <summary>
            /// Called when a refresh is requested. 
            /// </summary>
            /// <param name="notifierId">The notifier where the event occurred.</param>
            /// <param name="itemHandle">The handle for the monitored item.</param>
            /// <param name="callback">The callback.</param>
            public void OnConditionRefresh(NodeId notifierId, MonitoredItemHandle itemHandle, EventNotificationEventHandler callback)
            {
                m_nodeManager.ProcessConditionRefresh(notifierId, itemHandle, callback);
            }
        }

        #region DataMonitoredItem Class

        /// <summary>
        /// Stores the callback, timers etc. set up on a monitored item.
        /// </summary>
        private class DataMonitoredItem
        {
            /// <summary>
            /// The index range, encoding and callback are copied once here and cannot change later;
            /// only the sampling interval and monitoring mode may be modified afterwards.
            /// </summary>
            public DataMonitoredItem(MonitoredItemHandle itemHandle, MonitoredItemCreateRequest settings, DataChangeEventHandler callback)
            {
                ItemHandle = itemHandle;
                IndexRange = settings.ItemToMonitor.IndexRange;
                DataEncoding = settings.ItemToMonitor.DataEncoding;
                Callback = callback;
                SamplingInterval = settings.RequestedParameters.SamplingInterval;
                MonitoringMode = settings.MonitoringMode;
            }

            /// <summary>
            /// Gets the item handle.
            /// </summary>
            public MonitoredItemHandle ItemHandle { get; private set; }

            /// <summary>
            /// Gets the index range.
            /// </summary>
            public string IndexRange { get; private set; }

            /// <summary>
            /// Gets the data encoding name.
            /// </summary>
            public QualifiedName DataEncoding { get; private set; }

            /// <summary>
            /// Gets the callback.
            /// </summary>
            public DataChangeEventHandler Callback { get; private set; }
            
            /// <summary>
            /// Gets or sets the sampling interval.
            /// </summary>
            public double SamplingInterval { get; set; }

            /// <summary>
            /// Gets or sets the monitoring mode. 
            /// </summary>
            public MonitoringMode MonitoringMode { get; set; }
        }
        #endregion

        /// <summary>
        /// A object used to wrap arguments passed to an CallIOManager asynchronous operation.
        /// </summary>
        private class CallMethodArguments
        {
            /// <summary>
            /// Gets or sets the method call transaction.
            /// </summary>
            public CallTransactionHandle Transaction { get; set; }

            /// <summary>
            /// Gets or sets the method invocation local handle.
            /// </summary>
            public MethodOperationHandle Method { get; set; }

            /// <summary>
            /// Gets or sets the input arguments.
            /// </summary>
            public IList<Variant> InputArguments { get; set; }

            /// <summary>
            /// Gets or sets whether a method that blocks the calling thread is supposed to be executed in the main thread, or should be offloaded to another thread for execution.
            /// </summary>
            /// <value>
            /// True if synchronous method calls should not block the calling thread ; False otherwise.
            /// </value>
            public bool DoNotBlockThread { get; set; }
        }

        #region BrowseAsyncData Class

        /// <summary>
        /// A object used to wrap arguments passed to an IViewManager asynchronous operation.
        /// </summary>
        private class BrowseAsyncData
        {
            /// <summary>
            /// Gets or sets the context.
            /// </summary>
            public RequestContext Context { get; set; }

            /// <summary>
            /// Gets or sets the node to browse.
            /// </summary>
            public BrowseOperationHandle NodeToBrowse { get; set; }

            /// <summary>
            /// Gets or sets the continuation point.
            /// </summary>
            public ContinuationPoint ContinuationPoint { get; set; }

            /// <summary>
            /// Gets or sets the callback.
            /// </summary>
            public Delegate Callback { get; set; }

            /// <summary>
            /// Gets or sets the user data.
            /// </summary>
            public object UserData { get; set; }
        }

        #endregion

        #region TranslateAsyncData Class

        /// <summary>
        /// A object used to wrap arguments passed to an ITranslateManager asynchronous operation.
        /// </summary>
        private class TranslateAsyncData
        {
            /// <summary>
            /// Gets or sets the context.
            /// </summary>
            public RequestContext Context { get; set; }

            /// <summary>
            /// Gets or sets the node to browse.
            /// </summary>
            public BrowseOperationHandle NodeToBrowse { get; set; }

            /// <summary>
            /// Gets or sets the relative path to translate.
            /// </summary>
            public RelativePath RelativePath { get; set; }

            /// <summary>
            /// Gets or sets the index of the next path element to translate.
            /// </summary>
            public UInt32 Index { get; set; }

            /// <summary>
            /// Gets or sets the callback.
            /// </summary>
            public Delegate Callback { get; set; }

            /// <summary>
            /// Gets or sets the user data.
            /// </summary>
            public object UserData { get; set; }
        }

        #endregion

        /// <summary>
        /// A continuation point for results of a browse operation.
        /// </summary>
        private class InternalContinuationPoint : ContinuationPoint
        {
            /// <summary>
            /// Gets or sets the list of a managers referenced in a view.
            /// </summary>
            public List<INodeManager> ReferencedNodeManagers { get; set; }

            /// <summary>
            /// Gets or sets the external browse continuation point.
            /// </summary>
            public ContinuationPoint ExternalContinuationPoint { get; set; }
        }

        /// <summary>
        /// The built-in stages of a browse operation.
        /// </summary>
        protected static class BuiltInBrowseStage
        {
            /// <summary>
            /// The references held by this node manager.
            /// </summary>
            public const int Internal = 0;

            /// <summary>
            /// The references held by other node managers.
            /// </summary>
            public const int External = 1;

            /// <summary>
            /// The first stage available for vendor defined browsing.
            /// </summary>
            public const int VendorDefined = 2;
        }
    }
}
