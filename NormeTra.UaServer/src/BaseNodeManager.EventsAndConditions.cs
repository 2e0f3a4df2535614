/*
 * Serves browse metadata, attribute copies and single-attribute reads and writes for nodes this
 * manager owns, and implements the event side of the node manager: monitored-item transactions,
 * event reporting, condition refresh and the default condition method handlers. Each
 * Begin*EventMonitoring call first tries to finish its item at once, and invokes the transaction's
 * completion callback when a result comes back. Otherwise it queues the item on the
 * EventTransactionHandle created by BeginEventTransaction, and FinishEventTransaction later hands
 * the queued items to the Finish* method for that transaction type. Monitored items, notifier
 * registrations and event delivery are all delegated to the shared m_notifiers manager, while
 * m_lock guards node reads and the m_conditions table. Condition refresh collects retained
 * conditions under m_lock and then builds their events outside it, either under each condition's
 * own lock or posted to its SynchronizationContext.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using NormeTra.UaBase;
using TraceInit = NormeTra.UaBase.TraceBase<NormeTra.UaServer.TraceServerInternalModuleInfo>;

namespace NormeTra.UaServer
{
    public partial class BaseNodeManager : IDisposable, IObjectMappingManager, IUserAccessManager, IAdvancedNodeManager, IEventManagerEx, IEventManager, INotifierManagerCallback, IConditionMethods, IAlarmConditionMethods, IAcknowledgeableConditionMethods, IShelvedStateMachineMethods, IHistoryReadDataManager, IHistoryUpdateDataManager, IHistoryReadEventManager, IHistoryUpdateEventManager, IIOManager, IMethodManager, IModelManager, INodeAccessInfoFactory, INodeManagementManager, IDefinitionHelper, INodeManagerEx, INodeManager
    {
        #region Public members

        #region IBrowseDataManager Members
        /// <inheritdoc/>
        public virtual NodeMetadata GetNodeMetadata(
            RequestContext context,
            BrowseHandle browseHandle,
            NodeMetadataMask fieldsToReturn,
            NodeClass nodeClassFilter)
        {
            // Null context or handle is a caller error and throws; the other early exits below
            // return null, so the caller can tell "not visible" apart from misuse.
            if (context == null) throw new ArgumentNullException(nameof(context));
            if (browseHandle == null) throw new ArgumentNullException(nameof(browseHandle));

            // A handle belonging to another node manager is not an error here; null means this
            // manager has nothing to report for it.
            if (!ReferenceEquals(browseHandle.NodeManager, this))
            {
                return null;
            }

            // Browse handles created by this manager carry the Node itself in UserData; anything
            // else yields no metadata.
            var node = browseHandle.UserData as Node;

            if (node == null)
            {
                return null;
            }

            // Because && binds tighter than ||, this reads as: internal server context, or a
            // non-null identity that is an administrator. A null UserIdentity with a non-default
            // context is therefore never admin.
            bool isAdmin = context.IsDefaultServerContext || 
                context.UserIdentity != null && context.UserIdentity.IsAdministrator;

            // Administrators and the server itself skip the per-handle user access check; everyone
            // else must pass HasAccess or the node is hidden.
            if (browseHandle.UserAccessManager != null && !isAdmin)
            {
                if (!browseHandle.UserAccessManager.HasAccess(context, browseHandle))
                {
                    return null;
                }
            }

            // access restrictions are not evaluated for internal calls from the server process.
            if (!context.IsDefaultServerContext)
            {
                // Nodes without access restrictions skip this block entirely, so browsing is only
                // filtered when TryGetAccessRestriction finds a value.
                if (TryGetAccessRestriction(node, out AccessRestrictionType accessRestrictions))
                {
                    // Restrictions only affect browsing when the ApplyRestrictionsToBrowse bit is
                    // set; restrictions without that bit still allow the node to be listed, and
                    // EvaluateAccessRestriction decides against the request context when it is
                    // set.
                    if ((accessRestrictions & AccessRestrictionType.ApplyRestrictionsToBrowse) != 0 &&
                        !EvaluateAccessRestriction(accessRestrictions, context))
                    {
                        return null;
                    }
                }
            }

            // Node fields are read under m_lock so the metadata is built from one consistent view
            // of the node.
            lock (m_lock)
            {
                // check if this node should be returned.
                if (nodeClassFilter != NodeClass.Unspecified)
                {
                    // The filter is a bit mask of node classes. For example, with a filter of
                    // Object|Variable and a Method node, the AND has no bits set and the node is
                    // dropped; with Unspecified as the filter every class passes.
                    if ((nodeClassFilter & node.NodeClass) == NodeClass.Unspecified)
                    {
                        return null;
                    }
                }

                // These four fields are always filled, whatever fieldsToReturn says; the mask only
                // adds translation and the optional type and data type fields below.
                var metadata = new NodeMetadata()
                {
                    NodeId = node.NodeId,
                    NodeClass = node.NodeClass,
                    BrowseName = node.BrowseName,
                    DisplayName = node.DisplayName
                };

                if ((fieldsToReturn & NodeMetadataMask.DisplayName) != NodeMetadataMask.None)
                {
                    // Only when DisplayName is requested is the name run through the translation
                    // manager for the client's preferred locales; otherwise the node's stored
                    // DisplayName is returned as is.
                    metadata.DisplayName = Server.TranslationManager.Translate(context.PreferredLocales, metadata.DisplayName);
                }

                if ((fieldsToReturn & NodeMetadataMask.TypeDefinition) != NodeMetadataMask.None)
                {
                    // Only instance nodes carry a type definition, so objects and views like types
                    // get nothing here.
                    var instance = node as InstanceNode;

                    // Methods are excluded even though they are instance nodes, so their
                    // TypeDefinitionId stays unset.
                    if (instance != null && instance.NodeClass != NodeClass.Method)
                    {
                        metadata.TypeDefinitionId = instance.TypeDefinitionId;
                    }
                }

                if ((fieldsToReturn & NodeMetadataMask.DataType) != NodeMetadataMask.None)
                {
                    // DataType, ValueRank and ArrayDimensions are only meaningful for variables;
                    // for any other class these metadata fields keep their defaults.
                    var variable = node as VariableNode;

                    if (variable != null)
                    {
                        metadata.DataTypeId = variable.DataType;
                        metadata.ValueRank = variable.ValueRank;
                        metadata.ArrayDimensions = variable.ArrayDimensions;
                    }
                }

                // Returned from inside the lock, so every field above was set before m_lock is
                // released.
                return metadata;
            }
        }
        #endregion

        #region IAdvancedViewDataManager Members
        /// <inheritdoc/>
        public virtual Node GetNodeAttributes(
            RequestContext context,
            BrowseHandle browseHandle,
            NodeClass expectedNodeClass)
        {
            // Same contract as GetNodeMetadata: null arguments throw, while a handle owned by a
            // different manager gives null.
            if (context == null) throw new ArgumentNullException(nameof(context));
            if (browseHandle == null) throw new ArgumentNullException(nameof(browseHandle));
            if (!ReferenceEquals(browseHandle.NodeManager, this)) return null;

            // A handle whose UserData is not a Node also gives null instead of an exception.
            var node = browseHandle.UserData as Node;

            if (node == null)
            {
                return null;
            }

            lock (m_lock)
            {
                // A mismatch against a specific expected class returns null; Unspecified accepts
                // any class.
                if (expectedNodeClass != NodeClass.Unspecified && expectedNodeClass != node.NodeClass)
                {
                    return null;
                }

                // The node is handed out through CopyNode with copyValue false, taken under
                // m_lock, so the caller gets the result of Copy rather than the stored node and
                // the value is not requested.
                return CopyNode(node, false);
            }
        }
        #endregion

        #region IReadWriteManager Members
        /// <inheritdoc/>
        public virtual DataValue ReadAttribute(
            RequestContext context,
            NodeAttributeHandle nodeHandle)
        {
            // Delegates to the general Read with the two trailing arguments left null.
            return Read(context, nodeHandle, null, null);
        }

        /// <inheritdoc/>
        public virtual StatusCode? WriteAttribute(
            RequestContext context,
            NodeAttributeHandle nodeHandle,
            Variant valueToWrite)
        {
            // The variant is wrapped in a DataValue with only WrappedValue set, so no status code
            // or timestamps are supplied by this path.
            return Write(
                context,
                nodeHandle,
                null,
                new DataValue() { WrappedValue = valueToWrite });
        }
        #endregion

        #region Private Members

        /// <summary>
        /// Copies a node.
        /// </summary>
        /// <param name="source">The source object.</param>
        /// <param name="copyValue">if set to <c>true</c> the value is copied as well.</param>
        /// <returns>The cloned object.</returns>
        protected Node CopyNode(Node source, bool copyValue)
        {
            // Single place where node copies are made, used by GetNodeAttributes; derived classes
            // can call it too since it is protected.
            return source.Copy(copyValue);
        }

        /// <summary>
        /// Invokes the callback to refresh events for all conditions in the node manager.
        /// </summary>
        /// <param name="notifierId"><see cref="NodeId"/> that identifies the notifier.</param>
        /// <param name="itemHandle">The handle of the refreshing monitored item.</param>
        /// <param name="callback">Method to call when the StartEventMonitoring operation completes.</param>
        private void ProcessConditionRefresh(NodeId notifierId, MonitoredItemHandle itemHandle, EventNotificationEventHandler callback)
        {
            // create events for conditions retained by this manager.
            CreateRefreshEvents(notifierId, itemHandle, callback);

            // provide extension point for derived classes.
            OnConditionRefresh(notifierId, itemHandle, callback);
        }

        /// <inheritdoc/>
        public virtual StatusCode BeginEventTransaction(
            RequestContext context,
            uint totalItemCountHint,
            TransactionType transactionType,
            Delegate callback,
            object callbackData,
            out TransactionHandle handle)
        {
            // Entry and exit trace lines are only written when program flow tracing is enabled,
            // and the finally block ensures the exit line is written even if the body throws.
            if (TraceInit.IncludeProgramFlow)
            {
                TraceInit.ProgramFlow("=> BaseNodeManager.BeginEventTransaction()");
            }

            try
            {
                // No validation happens here and Good is always returned; the handle just carries
                // the context, transaction type, completion callback and its data for the Begin*
                // calls and FinishEventTransaction that follow.
                handle = new EventTransactionHandle(context, transactionType, callback, callbackData);
                return StatusCodes.Good;
            }
            finally
            {
                if (TraceInit.IncludeProgramFlow)
                {
                    TraceInit.ProgramFlow("<= BaseNodeManager.BeginEventTransaction()");
                }
            }
        }

        /// <inheritdoc/>
        public virtual void FinishEventTransaction(TransactionHandle transaction)
        {
            if (TraceInit.IncludeProgramFlow)
            {
                TraceInit.ProgramFlow("=> BaseNodeManager.FinishEventTransaction()");
            }

            try
            {
                // Dispatches on the type recorded when the transaction began; any other
                // transaction type falls through and does nothing.
                switch (transaction.TransactionType)
                {
                    case TransactionType.CreateMonitoredItems:
                        {
                            // Queued create requests are finished here; items handled immediately
                            // in BeginStartEventMonitoring were never queued and are not seen
                            // again.
                            FinishStartEventMonitoringTransaction(transaction);
                            break;
                        }

                    case TransactionType.ModifyMonitoredItems:
                        {
                            FinishModifyEventMonitoringTransaction(transaction);
                            break;
                        }

                    case TransactionType.DeleteMonitoredItems:
                        {
                            FinishStopEventMonitoringTransaction(transaction);
                            break;
                        }

                    case TransactionType.SetMonitoringMode:
                        {
                            FinishSetEventMonitoringModeTransaction(transaction);
                            break;
                        }
                }
            }
            finally
            {
                if (TraceInit.IncludeProgramFlow)
                {
                    TraceInit.ProgramFlow("<= BaseNodeManager.FinishEventTransaction()");
                }
            }
        }

        /// <inheritdoc/>
        public StatusCode BeginStartEventMonitoring(
            NotifierOperationHandle operationHandle,
            MonitoredItemCreateRequest settings,
            uint monitoredItemId,
            EventNotificationEventHandler callback)
        {
            if (TraceInit.IncludeProgramFlow)
            {
                TraceInit.ProgramFlow("=> BaseNodeManager.BeginStartEventMonitoring(NodeId={0})",
                    operationHandle?.NodeId ?? NodeId.Null);
            }

            try
            {
                // Argument checks run inside the try so the exit trace line is still written when
                // they throw.
                if (operationHandle == null)
                {
                    throw new ArgumentNullException(nameof(operationHandle));
                }

                if (settings == null)
                {
                    throw new ArgumentNullException(nameof(settings));
                }

                // The operation handle must have been routed to this event manager; a handle for
                // another manager is a caller error and throws.
                if (!ReferenceEquals(operationHandle.EventManager, this))
                {
                    throw new ArgumentException("NotifierOperationHandle passed to wrong IEventManager", nameof(operationHandle));
                }

                var handle = operationHandle.Transaction as EventTransactionHandle;

                // The transaction must be one made by BeginEventTransaction and not yet finished;
                // Done marks a transaction that can no longer accept items.
                if (handle == null || handle.Done)
                {
                    throw new ArgumentException("Transaction for NotifierOperationHandle is not valid.", nameof(operationHandle));
                }

                // validate params
                if (settings.ItemToMonitor.AttributeId != Attributes.EventNotifier)
                {
                    return StatusCodes.BadFilterNotAllowed;
                }

                // Index ranges and data encodings have no meaning for event items, so any
                // non-empty value is refused with its own status code.
                if (!String.IsNullOrEmpty(settings.ItemToMonitor.IndexRange))
                {
                    return StatusCodes.BadIndexRangeInvalid;
                }

                if (!QualifiedName.IsNull(settings.ItemToMonitor.DataEncoding))
                {
                    return StatusCodes.BadDataEncodingInvalid;
                }

                // attempt immediate processing.
                EventMonitoringResult result = StartEventMonitoring(handle.Context, operationHandle.NotifierHandle, monitoredItemId, settings, callback);

                // The transaction callback is stored as a plain Delegate, so it must have been
                // created as a StartEventMonitoringCompleteEventHandler for a CreateMonitoredItems
                // transaction, or this cast throws InvalidCastException.
                if (result != null)
                {
                    ((StartEventMonitoringCompleteEventHandler)handle.Callback).Invoke(operationHandle, handle.CallbackData, new MonitoredItemHandle(operationHandle.NotifierHandle, monitoredItemId), result, false);
                    return StatusCodes.Good;
                }

                // add to list for handling during end transaction.
                handle.NotifierHandles.Add(operationHandle);
                // Each deferred item appends one notifier handle, one item id, one settings object
                // and one callback, so entry i of each list belongs to the same item when
                // FinishStartEventMonitoringTransaction reads them back by type.
                handle.Add(monitoredItemId);
                handle.Add(settings);
                handle.Add(callback);
                return StatusCodes.Good;
            }
            finally
            {
                if (TraceInit.IncludeProgramFlow)
                {
                    TraceInit.ProgramFlow("<= BaseNodeManager.BeginStartEventMonitoring()");
                }
            }
        }

        /// <inheritdoc/>
        public StatusCode BeginModifyEventMonitoring(
            MonitoredItemOperationHandle operationHandle,
            MonitoredItemModifyRequest settings)
        {
            if (TraceInit.IncludeProgramFlow)
            {
                TraceInit.ProgramFlow("=> BaseNodeManager.BeginModifyEventMonitoring(NodeId={0})", 
                    operationHandle?.NodeId ?? NodeId.Null);
            }

            try
            {
                if (operationHandle == null)
                {
                    throw new ArgumentNullException(nameof(operationHandle));
                }

                if (settings == null)
                {
                    throw new ArgumentNullException(nameof(settings));
                }

                // As with start, the handle must point at this manager and carry a live
                // EventTransactionHandle.
                if (!ReferenceEquals(operationHandle.EventManager, this))
                {
                    throw new ArgumentException("MonitoredItemOperationHandle passed to wrong EventManager", nameof(operationHandle));
                }

                var handle = operationHandle.Transaction as EventTransactionHandle;

                if (handle == null || handle.Done)
                {
                    throw new ArgumentException("Transaction for NotifierOperationHandle is not valid.", nameof(operationHandle));
                }

                // A non-null result means the modify finished here and the completion callback is
                // invoked right away; null defers it.
                var result = ModifyEventMonitoring(
                    handle.Context,
                    operationHandle,
                    settings);

                if (result != null)
                {
                    ((ModifyEventMonitoringCompleteEventHandler)handle.Callback).Invoke(operationHandle, handle.CallbackData, result, false);
                    return StatusCodes.Good;
                }

                // The item handle and its settings are appended together so their positions line
                // up when the modify transaction is finished.
                handle.ItemHandles.Add(operationHandle);
                handle.Add(settings);
                return StatusCodes.Good;
            }
            finally
            {
                if (TraceInit.IncludeProgramFlow)
                {
                    TraceInit.ProgramFlow("<= BaseNodeManager.BeginModifyEventMonitoring()");
                }
            }
        }

        /// <inheritdoc/>
        public StatusCode BeginStopEventMonitoring(
            MonitoredItemOperationHandle operationHandle)
        {
            if (TraceInit.IncludeProgramFlow)
            {
                TraceInit.ProgramFlow("=> BaseNodeManager.BeginStopEventMonitoring(NodeId={0})",
                    operationHandle?.NodeId ?? NodeId.Null);
            }


            try
            {
                if (operationHandle == null)
                {
                    throw new ArgumentNullException(nameof(operationHandle));
                }

                if (!ReferenceEquals(operationHandle.EventManager, this))
                {
                    throw new ArgumentException("NodeAttributeOperationHandle passed to wrong IOManager", nameof(operationHandle));
                }

                var handle = operationHandle.Transaction as EventTransactionHandle;

                if (handle == null || handle.Done)
                {
                    throw new ArgumentException("Transaction for MonitoredItemOperationHandle is not valid.", nameof(operationHandle));
                }

                // The result is a nullable status; having a value means the stop completed now and
                // its status is passed to the callback.
                var result = StopEventMonitoring(handle.Context, operationHandle);

                if (result != null)
                {
                    ((StopMonitoringCompleteEventHandler)handle.Callback).Invoke(operationHandle, handle.CallbackData, result.Value, false);
                    return StatusCodes.Good;
                }

                // Only the item handle is queued for a deferred stop, since no other data is
                // needed to remove the item.
                handle.ItemHandles.Add(operationHandle);
                return StatusCodes.Good;
            }
            finally
            {
                if (TraceInit.IncludeProgramFlow)
                {
                    TraceInit.ProgramFlow("<= BaseNodeManager.BeginStopEventMonitoring()");
                }
            }
        }

        /// <inheritdoc/>
        public StatusCode BeginSetEventMonitoringMode(
            MonitoredItemOperationHandle operationHandle,
            MonitoringMode monitoringMode,
            MonitoringParameters parameters)
        {
            if (TraceInit.IncludeProgramFlow)
            {
                TraceInit.ProgramFlow("=> BaseNodeManager.BeginSetEventMonitoringMode(NodeId={0})", 
                    operationHandle?.NodeId ?? NodeId.Null);
            }

            try
            {
                if (operationHandle == null)
                {
                    throw new ArgumentNullException(nameof(operationHandle));
                }

                // Modes outside the Disabled..Reporting range are refused before any other check.
                if (monitoringMode < MonitoringMode.Disabled || monitoringMode > MonitoringMode.Reporting)
                {
                    throw new ArgumentNullException(nameof(monitoringMode));
                }

                if (!ReferenceEquals(operationHandle.EventManager, this))
                {
                    throw new ArgumentException("MonitoredItemOperationHandle passed to wrong IEventManager", nameof(operationHandle));
                }

                var handle = operationHandle.Transaction as EventTransactionHandle;

                if (handle == null || handle.Done)
                {
                    throw new ArgumentException("Transaction for MonitoredItemOperationHandle is not valid.", nameof(operationHandle));
                }

                // A value from SetEventMonitoringMode means the mode change is complete and the
                // callback receives its status; null means it waits for FinishEventTransaction.
                var result = SetEventMonitoringMode(handle.Context, operationHandle, monitoringMode);

                if (result != null)
                {
                    ((SetMonitoringModeCompleteEventHandler)handle.Callback).Invoke(operationHandle, handle.CallbackData, result.Value, false);
                    return StatusCodes.Good;
                }

                // The parameters are queued along with the mode even though the immediate call
                // above does not take them, so the finishing step has both available.
                handle.ItemHandles.Add(operationHandle);
                handle.Add(monitoringMode);
                handle.Add(parameters);
                return StatusCodes.Good;
            }
            finally
            {
                if (TraceInit.IncludeProgramFlow)
                {
                    TraceInit.ProgramFlow("<= BaseNodeManager.BeginSetEventMonitoringMode()");
                }
            }
        }

        /// <inheritdoc/>
        public virtual void EventMonitoringStarted(
            RequestContext context,
            NodeId notifierId,
            MonitoredItemHandle itemHandle,
            MonitoringParameters parameters,
            EventNotificationEventHandler callback)
        {
            // Registers the item with the notifier manager; the mode is always Reporting here,
            // unlike StartEventMonitoring, which passes the mode from the create request.
            m_notifiers.AddMonitoredItem(
                context,
                notifierId,
                itemHandle,
                MonitoringMode.Reporting,
                parameters,
                callback);
        }

        /// <inheritdoc/>
        public virtual void EventMonitoringModified(
            RequestContext context,
            NodeId notifierId,
            MonitoredItemHandle itemHandle,
            MonitoringParameters parameters)
        {
            // Changes to an existing item's parameters go to the notifier manager, which keeps the
            // monitored item state.
            m_notifiers.ModifyMonitoredItem(
                context,
                notifierId,
                itemHandle,
                parameters);
        }

        /// <inheritdoc/>
        public virtual void EventMonitoringStopped(
            RequestContext context,
            NodeId notifierId,
            MonitoredItemHandle itemHandle)
        {
            // Removal is delegated the same way; the notifier manager decides what happens if the
            // item is not registered.
            m_notifiers.RemoveMonitoredItem(
                context,
                notifierId,
                itemHandle);
        }

        /// <inheritdoc/>
        public virtual void ConditionRefresh(
            RequestContext context,
            NodeId notifierId,
            MonitoredItemHandle itemHandle,
            EventNotificationEventHandler callback)
        {
            // let the notifier manager process the refresh.
            m_notifiers.ConditionRefresh(context, notifierId, itemHandle, callback);

            // create events for conditions retained by this manager.
            CreateRefreshEvents(notifierId, itemHandle, callback);
        }

        /// <summary>
        /// Creates the refresh events for all conditions in the node manager.
        /// </summary>
        /// <param name="notifierId"><see cref="NodeId"/> that identifies the notifier.</param>
        /// <param name="itemHandle">The handle of the refreshing monitored item.</param>
        /// <param name="callback">Method to call when the StartEventMonitoring operation completes.</param>
        private void CreateRefreshEvents(NodeId notifierId, MonitoredItemHandle itemHandle, EventNotificationEventHandler callback)
        {
            // Both collections are created only when a matching condition is found, so when
            // nothing matches they stay null and the loops after the lock are skipped.
            List<SynchronizableCondition> normalConditions = null;
            Dictionary<SynchronizationContext, List<ICondition>> contextConditions = null;

            // Only the selection of conditions happens under m_lock; events are built after it is
            // released, so callbacks never run while m_lock is held.
            lock (m_lock)
            {
                if (m_conditions != null && m_conditions.Count > 0)
                {
                    foreach (var condition in m_conditions.Values)
                    {
                        // check if the condition needs to post a refresh event.
                        if (condition.Condition.Retain && notifierId == condition.Condition.SourceNode)
                        {
                            // A condition whose SyncObject is a SynchronizationContext must build
                            // its event on that context, so it is grouped by context instead of
                            // being locked directly.
                            SynchronizationContext context = condition.SyncObject as SynchronizationContext;

                            if (context != null)
                            {
                                if (contextConditions == null)
                                {
                                    contextConditions = new Dictionary<SynchronizationContext, List<ICondition>>();
                                }

                                // Conditions that share a context are gathered into one list so
                                // each context receives a single posted callback.
                                if (!contextConditions.TryGetValue(context, out var contextCondition))
                                {
                                    contextCondition = new List<ICondition>();
                                    contextConditions[context] = contextCondition;
                                }

                                contextCondition.Add(condition.Condition);

                                continue;
                            }

                            if (normalConditions == null)
                            {
                                normalConditions = new List<SynchronizableCondition>();
                            }

                            normalConditions.Add(condition);
                        }
                    }
                }
            }

            // Each plain condition is handled on the calling thread, in the order the conditions
            // were collected.
            if (normalConditions != null)
            {
                foreach (var condition in normalConditions)
                {
                    GenericEvent e = null;

                    // The condition's own SyncObject is used as the lock while its state is read
                    // to build the event; the callback is invoked after that lock is released.
                    lock (condition.SyncObject)
                    {
                        // create the refresh event.
                        e = condition.Condition.CreateEvent(Server.FilterManager, false);
                    }

                    // A condition that produces no event is skipped, so the callback only ever
                    // receives real events on this path.
                    if (e != null)
                    {
                        // Refresh events are delivered with the server's default request context,
                        // not the context of the client that asked for the refresh.
                        callback(
                            Server.DefaultRequestContext,
                            itemHandle,
                            e,
                            false);
                    }
                }
            }

            if (contextConditions != null)
            {
                foreach (var kvp in contextConditions)
                {
                    var context = kvp.Key;
                    var conditions = kvp.Value;

                    // Post queues the work on the condition's context and returns without waiting,
                    // so these events may reach the callback after CreateRefreshEvents has
                    // returned; the lambda keeps the list, item handle and callback until it runs.
                    context.Post((object _) =>
                    {
                        foreach (var condition in conditions)
                        {
                            // Inside the posted work each condition's event is built and delivered
                            // in list order on the context's thread.
                            var e = condition.CreateEvent(Server.FilterManager, false);
                            callback(Server.DefaultRequestContext, itemHandle, e, false);
                        }

                    }, null);
                }
            }
        }

        #region IEventManager Members
        /// <inheritdoc/>
        public void AddNotifier(NodeId notifierId, IEventManager manager)
        {
            // Notifier registrations are kept only by the notifier manager; this method only
            // forwards them.
            m_notifiers.AddNotifier(notifierId, manager);
        }

        /// <inheritdoc/>
        public void RemoveNotifier(NodeId notifierId, IEventManager manager)
        {
            // Removal is forwarded unchanged; the manager argument identifies which registration
            // for the notifier to drop.
            m_notifiers.RemoveNotifier(notifierId, manager);
        }

        /// <inheritdoc/>
        public virtual void ReportEvent(NodeId notifierId, GenericEvent e)
        {
            // check if the event has been initialized correctly
            if (e.EventId == null || e.EventId.Length == 0)
            {
                // An event must carry a non-empty EventId; both null and zero-length ids are
                // rejected before anything is sent.
                throw new ArgumentNullException(nameof(e), "An event must have a unique identifier assigned before it can be reported.");
            }

            // check if the event has been initialized correctly
            if (e.Time == DateTime.MinValue)
            {
                // DateTime.MinValue is taken as "no time set", so every reported event needs an
                // explicit Time.
                throw new ArgumentNullException(nameof(e), "An event must have a time assigned before it can be reported.");
            }

            // pass to the notifier manager.
            m_notifiers.ReportEvent(notifierId, e);
        }

        /// <inheritdoc/>
        public virtual void OnMonitoringStarted(NodeId notifierId, EventMonitoredItem monitoredItem)
        {
        }

        /// <inheritdoc/>
        public virtual void OnMonitoringModified(NodeId notifierId, EventMonitoredItem monitoredItem)
        {
        }

        /// <inheritdoc/>
        public virtual void OnMonitoringStopped(NodeId notifierId, EventMonitoredItem monitoredItem)
        {
        }

        /// <inheritdoc/>
        public virtual void OnConditionRefresh(NodeId notifierId, MonitoredItemHandle itemHandle, EventNotificationEventHandler callback)
        {
        }
        #endregion
        #endregion

        #region IConditionMethods Members
        /// <inheritdoc/>
        public virtual StatusCode Enable(
            RequestContext context,
            ConditionModel model)
        {
            // The model is changed first and the event built afterwards, so the reported event
            // shows the new enabled state; it is reported on the condition's SourceNode through
            // the server.
            model.Enable();
            var e = model.CreateEvent(context.Server.FilterManager, true);
            context.Server.ReportEvent(model.SourceNode, e);

            return StatusCodes.Good;
        }
        /// <inheritdoc/>
        public virtual StatusCode Disable(
            RequestContext context,
            ConditionModel model)
        {
            // Same order as Enable: state change, then event, then report on the source node.
            model.Disable();
            var e = model.CreateEvent(context.Server.FilterManager, true);
            context.Server.ReportEvent(model.SourceNode, e);

            return StatusCodes.Good;
        }
        /// <inheritdoc/>
        public virtual StatusCode AddComment(
            RequestContext context,
            ConditionModel model,
            byte[] eventId,
            LocalizedText comment)
        {
            // The comment is recorded with the caller's user name, so this path needs a non-null
            // UserIdentity on the request context; otherwise the access throws
            // NullReferenceException.
            model.AddComment(eventId, comment, context.UserIdentity.UserName);
            var e = model.CreateEvent(context.Server.FilterManager, true);
            context.Server.ReportEvent(model.SourceNode, e);
            return StatusCodes.Good;
        }
        #endregion

        #region IAcknowledgeableConditionMethods Members
        /// <inheritdoc/>
        public virtual StatusCode Acknowledge(
            RequestContext context,
            AcknowledgeableConditionModel model,
            byte[] eventId,
            LocalizedText comment)
        {
            // By default acknowledging is refused; a derived manager overrides this to allow it
            // and to report the resulting event.
            return StatusCodes.BadUserAccessDenied;
        }

        /// <inheritdoc/>
        public virtual StatusCode Confirm(
            RequestContext context,
            AcknowledgeableConditionModel model,
            byte[] eventId,
            LocalizedText comment)
        {
            // Confirm is refused the same way unless a derived class overrides it.
            return StatusCodes.BadUserAccessDenied;
        }
        #endregion

        #region IAlarmConditionMethods Members
        /// <inheritdoc/>
        public virtual StatusCode PlaceInService(
            RequestContext context,
            AlarmConditionModel model)
        {
            // The alarm service methods in this region all return BadUserAccessDenied by default,
            // so a plain BaseNodeManager never changes alarm state through them.
            return StatusCodes.BadUserAccessDenied;
        }

        /// <inheritdoc/>
        public virtual StatusCode RemoveFromService(
            RequestContext context,
            AlarmConditionModel model)
        {
            return StatusCodes.BadUserAccessDenied;
        }

        /// <inheritdoc/>
        public virtual StatusCode Reset(
            RequestContext context,
            AlarmConditionModel model)
        {
            return StatusCodes.BadUserAccessDenied;
        }

        /// <inheritdoc/>
        public virtual StatusCode Silence(
            RequestContext context,
            AlarmConditionModel model)
        {
            return StatusCodes.BadUserAccessDenied;
        }

        /// <inheritdoc/>
        public virtual StatusCode Suppress(
            RequestContext context,
            AlarmConditionModel model)
        {
            return StatusCodes.BadUserAccessDenied;
        }

        /// <inheritdoc/>
        public virtual StatusCode Unsuppress(
            RequestContext context,
            AlarmConditionModel model)
        {
            return StatusCodes.BadUserAccessDenied;
        }

        /// <inheritdoc/>
        public virtual StatusCode GetGroupMemberships(
            RequestContext context,
            AlarmConditionModel model,
            out NodeId[] Groups)
        {
            // The out parameter must be assigned before returning, so it is set to null along with
            // the not-implemented status.
            Groups = null;

            return StatusCodes.BadNotImplemented;
        }

        /// <inheritdoc/>
        public virtual StatusCode PlaceInService2(
            RequestContext context,
            AlarmConditionModel model,
            LocalizedText Comment)
        {
            // The variants with a comment argument report BadNotImplemented rather than access
            // denied, so a client can tell them apart from the refused base methods.
            return StatusCodes.BadNotImplemented;
        }

        /// <inheritdoc/>
        public virtual StatusCode RemoveFromService2(
            RequestContext context,
            AlarmConditionModel model,
            LocalizedText Comment)
        {
            return StatusCodes.BadNotImplemented;
        }

        /// <inheritdoc/>
        public virtual StatusCode Reset2(
            RequestContext context,
            AlarmConditionModel model,
            LocalizedText Comment)
        {
            return StatusCodes.BadNotImplemented;
        }

        /// <inheritdoc/>
        public virtual StatusCode Suppress2(
            RequestContext context,
            AlarmConditionModel model,
            LocalizedText Comment)
        {
            return StatusCodes.BadNotImplemented;
        }

        /// <inheritdoc/>
        public virtual StatusCode Unsuppress2(
            RequestContext context,
            AlarmConditionModel model,
            LocalizedText Comment)
        {
            return StatusCodes.BadNotImplemented;
        }
        #endregion

        #region IShelvedStateMachineMethods Members
        /// <inheritdoc/>
        public virtual StatusCode OneShotShelve(
            RequestContext context,
            ShelvedStateMachineModel model)
        {
            // Shelving requests are refused by default; shelving behaviour comes only from
            // overrides.
            return StatusCodes.BadUserAccessDenied;
        }

        /// <inheritdoc/>
        public virtual StatusCode TimedShelve(
            RequestContext context,
            ShelvedStateMachineModel model,
            double shelvingTime)
        {
            return StatusCodes.BadUserAccessDenied;
        }

        /// <inheritdoc/>
        public virtual StatusCode Unshelve(
            RequestContext context,
            ShelvedStateMachineModel model)
        {
            return StatusCodes.BadUserAccessDenied;
        }

        /// <inheritdoc/>
        public virtual StatusCode OneShotShelve2(
            RequestContext context,
            ShelvedStateMachineModel model,
            LocalizedText Comment)
        {
            // As with the alarm methods, the comment-taking shelving variants default to
            // BadNotImplemented.
            return StatusCodes.BadNotImplemented;
        }

        /// <inheritdoc/>
        public virtual StatusCode TimedShelve2(
            RequestContext context,
            ShelvedStateMachineModel model,
            double ShelvingTime,
            LocalizedText Comment)
        {
            return StatusCodes.BadNotImplemented;
        }

        /// <inheritdoc/>
        public virtual StatusCode Unshelve2(
            RequestContext context,
            ShelvedStateMachineModel model,
            LocalizedText Comment)
        {
            return StatusCodes.BadNotImplemented;
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Wraps the first phase of a StartEventMonitoring operation.
        /// </summary>
        /// <param name="transaction">The handle for the start monitoring transaction.</param>
        protected virtual void FinishStartEventMonitoringTransaction(TransactionHandle transaction)
        {
            // The transaction is expected to be the EventTransactionHandle made by
            // BeginEventTransaction; any other TransactionHandle type makes this cast throw
            // InvalidCastException.
            EventTransactionHandle handle = (EventTransactionHandle)transaction;

            // continue with processing.
            StartEventMonitoring(
                transaction.Context,
                transaction,
                handle.NotifierHandles,
                handle.GetList<uint>(),
                handle.GetList<MonitoredItemCreateRequest>(),
                handle.GetList<EventNotificationEventHandler>());
        }

        /// <summary>
        /// Starts the event monitoring for the specified notifier.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="notifierHandle">The notifier handle.</param>
        /// <param name="monitoredItemId">The monitored item identifier.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="callback">Method to call when the StartEventMonitoring operation completes.</param>
        protected virtual EventMonitoringResult StartEventMonitoring(
           RequestContext context,
           NotifierHandle notifierHandle,
           uint monitoredItemId,
           MonitoredItemCreateRequest settings,
           EventNotificationEventHandler callback)
        {
            // validate params against the node.
            EventMonitoringResult result = ValidateEventMonitoringRequest(context, notifierHandle, settings.ItemToMonitor, settings.RequestedParameters);

            // A bad validation result is returned as is and nothing is registered, so a failed
            // item never reaches the notifier manager.
            if (StatusCode.IsBad(result.StatusCode))
            {
                return result;
            }

            // On success the item is registered with the mode and parameters from the create
            // request, keyed by a MonitoredItemHandle built from the notifier handle and item id;
            // the validation result is then returned, which the immediate path in
            // BeginStartEventMonitoring passes to the completion callback.
            m_notifiers.AddMonitoredItem(
                context,
                notifierHandle.NodeId,
                new MonitoredItemHandle(notifierHandle, monitoredItemId),
                settings.MonitoringMode,
                settings.RequestedParameters,
                callback);

            return result;
        }
        #endregion
    }
        #endregion
}
