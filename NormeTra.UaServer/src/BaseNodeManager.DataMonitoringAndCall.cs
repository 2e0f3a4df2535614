/*
 * Tracks data monitoring and runs method calls for a node manager. Each monitored item is routed
 * by its node handle type. Memory nodes are kept in m_dataMonitoredItems, and the
 * InMemoryNodeMonitoring hooks receive the smallest sampling interval among the item's peers.
 * Sampled nodes go through a lazily created DataSamplingManager and are also recorded in
 * m_sampledDataMonitoredItems, with m_lock guarding both dictionaries. Method calls follow a fixed
 * order: BeginCallTransaction creates a CallTransactionHandle, BeginCall queues each method with
 * its inputs, and FinishCallTransaction dispatches every queued call on a synchronization context
 * or the thread pool, with each result reported through the transaction callback.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;

using NormeTra.UaBase;
#endregion Using Directives

namespace NormeTra.UaServer
{
    /// <summary>
    /// A base class for server specific node managers.
    /// </summary>
    public partial class BaseNodeManager : IDisposable, IObjectMappingManager, IUserAccessManager, IAdvancedNodeManager, IEventManagerEx, IEventManager, INotifierManagerCallback, IConditionMethods, IAlarmConditionMethods, IAcknowledgeableConditionMethods, IShelvedStateMachineMethods, IHistoryReadDataManager, IHistoryUpdateDataManager, IHistoryReadEventManager, IHistoryUpdateEventManager, IIOManager, IMethodManager, IModelManager, INodeAccessInfoFactory, INodeManagementManager, IDefinitionHelper, INodeManagerEx, INodeManager
    {
        #region Data Monitoring
        /// <summary>
        /// Starts monitoring the value or attribute specified in the request.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="itemHandle">The item handle.</param>
        /// <param name="request">The request,</param>
        /// <param name="callback">The object to notify if data changes are received.</param>
        /// <param name="result">The created data monitoring result. Can be modified if necessary.</param>
        protected DataMonitoringResult StartDataMonitoringSampledNode(
            RequestContext context,
            MonitoredItemHandle itemHandle,
            MonitoredItemCreateRequest request,
            DataChangeEventHandler callback,
            DataMonitoringResult result)
        {
            // The sampling manager is created on first use. Every sampled-node path repeats this
            // check, so whichever path runs first creates the one shared instance in
            // m_samplingManager.
            if (m_samplingManager == null)
            {
                m_samplingManager = new DataSamplingManager(m_server);
            }

            NodeAttributeHandle nodeHandle = null;

            // Looks up a handle for the node's MinimumSamplingInterval attribute. If the lookup is
            // not Good, the requested interval is left unchanged and no clamp is applied.
            StatusCode error = GetNodeHandle(context, itemHandle.NodeId, Attributes.MinimumSamplingInterval, out nodeHandle);

            if (error.IsGood())
            {
                // Reads that attribute with no index range or encoding and takes its value as a
                // double.
                double minimumSamplingInterval = Read(context, nodeHandle, (string)null, (QualifiedName)null).GetValue<double>(0);

                // A minimum of zero or less imposes no limit. For example, a request of 100
                // against a minimum of 500 is raised to 500, while a request of 1000 is kept as it
                // is.
                if (minimumSamplingInterval > 0 && request.RequestedParameters.SamplingInterval < minimumSamplingInterval)
                {
                    // The clamp is written back into the request as well as the result, so the
                    // sampling manager called below already sees the raised interval.
                    result.RevisedSamplingInterval = request.RequestedParameters.SamplingInterval = minimumSamplingInterval;
                }
            }

            // Records the item in the sampled registry before sampling starts, so
            // RemoveSampledDataMonitoredItem can find it later.
            CreateSampledDataMonitoredItem(context, itemHandle, request, callback);

            // The initial value is read before sampling begins but is delivered to the callback
            // only after StartMonitoring has returned.
            DataValue initialValue = Read(context, itemHandle.NodeHandle, request.ItemToMonitor.IndexRange, request.ItemToMonitor.DataEncoding);

            // The sampling manager may revise the interval again, for example by aligning it to an
            // interval it already samples at.
            double revisedSamplingInterval = m_samplingManager.StartMonitoring(
                context,
                itemHandle,
                request,
                callback);

            // The manager's value is adopted only if it is not lower than the (possibly clamped)
            // request. A request of 500 with a returned 1000 becomes 1000; a returned 250 leaves
            // the result unchanged.
            if (revisedSamplingInterval >= request.RequestedParameters.SamplingInterval)
            {
                result.RevisedSamplingInterval = revisedSamplingInterval;
            }

            // A null initial value means no initial notification is sent; the item stays
            // registered and sampling continues.
            if (initialValue != null)
            {
                // A throwing callback is logged and swallowed, so the item remains monitored and
                // the result is still returned to the caller.
                try
                {
                    callback(context, itemHandle, initialValue, false);
                }
                catch (Exception e) { TraceBase<TraceServerInternalModuleInfo>.Error(e, "Unexpected error reporting initial value."); }
            }

            return result;
        }

        /// <summary>
        /// Finishes data monitoring within a transaction.
        /// </summary>
        /// <param name="transaction">The transaction.</param>
        protected virtual void FinishModifyDataMonitoringTransaction(TransactionHandle transaction)
        {
            // Takes the item handles and the modify requests stored in the data transaction and
            // passes them to the transactional overload.
            DataTransactionHandle dataTransaction = transaction as DataTransactionHandle;

            ModifyDataMonitoring(
                transaction.Context,
                transaction,
                dataTransaction.ItemHandles,
                dataTransaction.GetList<MonitoredItemModifyRequest>());
        }

        /// <summary>
        /// Modifies the data monitoring.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="itemHandle">The item handle.</param>
        /// <param name="settings">The settings.</param>
        protected virtual DataMonitoringResult ModifyDataMonitoring(
            RequestContext context,
            MonitoredItemHandle itemHandle,
            MonitoredItemModifyRequest settings)
        {
            // The requested parameters are validated against the node first. A Bad status returns
            // at once, and no item is changed.
            DataMonitoringResult result = Server.ValidateDataMonitoringRequest(
                context,
                itemHandle.NodeHandle,
                null,
                settings.RequestedParameters,
                null);

            if (result.StatusCode.IsBad()) return result;

            // Items are dispatched by node handle type: memory handles go to the in-memory
            // registry and sampled handles to the sampling manager.
            if (itemHandle.NodeHandle.Type == HandleType.MemoryAttribute || itemHandle.NodeHandle.Type == HandleType.MemoryNode)
            {
                return ModifyDataMonitoringInMemoryNode(context, itemHandle, settings, result);
            }

            if (itemHandle.NodeHandle.Type == HandleType.SampledAttribute || itemHandle.NodeHandle.Type == HandleType.SampledNode)
            {
                return ModifyDataMonitoringSampledNode(context, itemHandle, settings, result);
            }

            // Any other handle type gets null instead of a result.
            return null;
        }

        /// <summary>
        /// Modifies the data monitoring as part of a transaction.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="transaction">The transaction.</param>
        /// <param name="operationHandles">The operation handles.</param>
        /// <param name="settings">The settings.</param>
        protected virtual void ModifyDataMonitoring(
            RequestContext context,
            TransactionHandle transaction,
            IList<MonitoredItemOperationHandle> operationHandles,
            IList<MonitoredItemModifyRequest> settings)
        {
            // This base version modifies nothing and reports BadNodeIdUnknown for each node
            // handle. operationHandles is read at the same index, so it must have at least as many
            // entries as NodeHandles.
            DataTransactionHandle dataTransaction = (DataTransactionHandle)transaction;

            for (int ii = 0; ii < dataTransaction.NodeHandles.Count; ii++)
            {
                ((ModifyDataMonitoringCompleteEventHandler)transaction.Callback)(
                    operationHandles[ii],
                    dataTransaction.CallbackData,
                    new DataMonitoringResult() { StatusCode = StatusCodes.BadNodeIdUnknown },
                    false);
            }
        }

        private DataMonitoringResult ModifyDataMonitoringInMemoryNode(
            RequestContext context,
            MonitoredItemHandle itemHandle,
            MonitoredItemModifyRequest settings,
            DataMonitoringResult result)
        {
            // Passes null as the mode so the mode is left unchanged. Only the sampling interval is
            // applied, and it is clamped to the node minimum inside ModifyDataMonitoredItem.
            DataMonitoredItem monitoredItem = ModifyDataMonitoredItem(
                context,
                itemHandle,
                null,
                settings.RequestedParameters.SamplingInterval);

            // Reports the interval actually stored on the item after clamping, not the requested
            // value.
            result.RevisedSamplingInterval = monitoredItem.SamplingInterval;

            return result;
        }

        private DataMonitoringResult ModifyDataMonitoringSampledNode(
            RequestContext context,
            MonitoredItemHandle itemHandle,
            MonitoredItemModifyRequest settings,
            DataMonitoringResult result)
        {
            if (m_samplingManager == null)
            {
                m_samplingManager = new DataSamplingManager(m_server);
            }

            // Unlike the in-memory path, the variable node is taken from the browse handle's
            // UserData.
            NodeAttributeHandle nodeHandle = itemHandle.NodeHandle;

            // Only the Value attribute has a minimum sampling interval to respect; other
            // attributes pass through unchanged.
            if (nodeHandle.AttributeId == Attributes.Value)
            {
                NormeTra.UaBase.VariableNode node = nodeHandle.BrowseHandle.UserData as NormeTra.UaBase.VariableNode;

                if (node != null)
                {
                    double minimumSamplingInterval = node.MinimumSamplingInterval;

                    // The requested interval is raised to the node minimum in place, so the
                    // sampling manager sees it. For example, 50 requested against a minimum of 200
                    // becomes 200.
                    settings.RequestedParameters.SamplingInterval = Math.Max(
                        settings.RequestedParameters.SamplingInterval,
                        minimumSamplingInterval);
                }
            }

            // The revised interval comes only from the sampling manager, with no further check
            // against the request.
            result.RevisedSamplingInterval = m_samplingManager.ModifyMonitoring(context, itemHandle, settings);

            return result;
        }

        /// <summary>
        /// Finishes data monitoring within a transaction.
        /// </summary>
        /// <param name="transaction">The transaction.</param>
        protected virtual void FinishStopDataMonitoringTransaction(TransactionHandle transaction)
        {
            // Takes the item handles from the data transaction and passes them to the
            // transactional stop overload.
            DataTransactionHandle dataTransaction = transaction as DataTransactionHandle;

            StopDataMonitoring(
                transaction.Context,
                transaction,
                dataTransaction.ItemHandles);
        }

        /// <summary>
        /// Stops monitoring the specified item.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="itemHandle">The item handle.</param>
        protected virtual StatusCode? StopDataMonitoring(
            RequestContext context,
            MonitoredItemHandle itemHandle)
        {
            // Uses the same handle-type dispatch as modify. Memory and sampled items return Good,
            // and any other handle type returns null.
            if (itemHandle.NodeHandle.Type == HandleType.MemoryAttribute || itemHandle.NodeHandle.Type == HandleType.MemoryNode)
            {
                return StopDataMonitoringInMemoryNode(context, itemHandle);
            }

            if (itemHandle.NodeHandle.Type == HandleType.SampledAttribute || itemHandle.NodeHandle.Type == HandleType.SampledNode)
            {
                return StopDataMonitoringSampledNode(context, itemHandle);
            }

            return null;
        }

        /// <summary>
        /// Stops monitoring the specified items as part of a transaction.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="transaction">The transaction.</param>
        /// <param name="operationHandles">The operation handles.</param>
        protected virtual void StopDataMonitoring(
            RequestContext context,
            TransactionHandle transaction,
            IList<MonitoredItemOperationHandle> operationHandles)
        {
            // This base version stops nothing and reports BadMonitoredItemIdInvalid for every node
            // handle, with operationHandles read at the same index.
            DataTransactionHandle dataTransaction = (DataTransactionHandle)transaction;

            for (int ii = 0; ii < dataTransaction.NodeHandles.Count; ii++)
            {
                ((StopMonitoringCompleteEventHandler)transaction.Callback)(
                    operationHandles[ii],
                    dataTransaction.CallbackData,
                    StatusCodes.BadMonitoredItemIdInvalid,
                    false);
            }
        }

        private StatusCode StopDataMonitoringInMemoryNode(
            RequestContext context,
            MonitoredItemHandle itemHandle)
        {
            // Removal also fires InMemoryNodeMonitoringModified or InMemoryNodeMonitoringStopped.
            // Good is returned even when no matching item was registered.
            RemoveDataMonitoredItem(context, itemHandle);
            return StatusCode.Good;
        }

        private StatusCode StopDataMonitoringSampledNode(
            RequestContext context,
            MonitoredItemHandle itemHandle)
        {
            if (m_samplingManager == null)
            {
                m_samplingManager = new DataSamplingManager(m_server);
            }

            // Sampling is stopped before the item leaves the sampled registry.
            m_samplingManager.StopMonitoring(itemHandle);

            RemoveSampledDataMonitoredItem(context, itemHandle);

            return StatusCode.Good;
        }

        /// <summary>
        /// Finishes data monitoring within a transaction.
        /// </summary>
        /// <param name="transaction">The transaction.</param>
        protected virtual void FinishSetDataMonitoringModeTransaction(TransactionHandle transaction)
        {
            // The mode and parameter lists are read from the transaction and passed on in the same
            // order as the item handles.
            DataTransactionHandle dataTransaction = transaction as DataTransactionHandle;

            SetDataMonitoringMode(
                transaction.Context,
                transaction,
                dataTransaction.ItemHandles,
                dataTransaction.GetList<MonitoringMode>(),
                dataTransaction.GetList<MonitoringParameters>());
        }

        /// <summary>
        /// Sets the monitoring mode for the specified item.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="itemHandle">The item handle.</param>
        /// <param name="monitoringMode">The monitoring mode.</param>
        /// <param name="parameters">The monitoring parameters.</param>
        protected virtual StatusCode? SetDataMonitoringMode(
            RequestContext context,
            MonitoredItemHandle itemHandle,
            MonitoringMode monitoringMode,
            MonitoringParameters parameters)
        {
            // Uses the same handle-type dispatch as modify and stop; any other handle type yields
            // null.
            if (itemHandle.NodeHandle.Type == HandleType.MemoryAttribute || itemHandle.NodeHandle.Type == HandleType.MemoryNode)
            {
                return SetDataMonitoringModeInMemoryNode(context, itemHandle, monitoringMode, parameters);
            }

            if (itemHandle.NodeHandle.Type == HandleType.SampledAttribute || itemHandle.NodeHandle.Type == HandleType.SampledNode)
            {
                return SetDataMonitoringModeSampledNode(context, itemHandle, monitoringMode, parameters);
            }

            return null;
        }

        /// <summary>
        /// Sets the monitoring mode for the specified items as part of a transaction.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="transaction">The transaction.</param>
        /// <param name="operationHandles">The operation handles.</param>
        /// <param name="monitoringModes">The monitoring modes.</param>
        /// <param name="parameters">The parameters.</param>
        protected virtual void SetDataMonitoringMode(
            RequestContext context,
            TransactionHandle transaction,
            IList<MonitoredItemOperationHandle> operationHandles,
            IList<MonitoringMode> monitoringModes,
            IList<MonitoringParameters> parameters)
        {
            // This base version reports BadMonitoredItemIdInvalid for each operation handle. Here
            // the loop is bounded by operationHandles.Count rather than by NodeHandles.
            DataTransactionHandle dataTransaction = (DataTransactionHandle)transaction;

            for (int ii = 0; ii < operationHandles.Count; ii++)
            {
                ((SetMonitoringModeCompleteEventHandler)transaction.Callback)(
                    operationHandles[ii],
                    dataTransaction.CallbackData,
                    StatusCodes.BadMonitoredItemIdInvalid,
                    false);
            }
        }

        private StatusCode SetDataMonitoringModeInMemoryNode(
            RequestContext context,
            MonitoredItemHandle itemHandle,
            MonitoringMode monitoringMode,
            MonitoringParameters parameters)
        {
            // An interval of -1 keeps the item's current interval, because ModifyDataMonitoredItem
            // applies only values of zero or more; only the mode changes.
            ModifyDataMonitoredItem(context, itemHandle, monitoringMode, -1);
            return StatusCode.Good;
        }

        private StatusCode SetDataMonitoringModeSampledNode(
            RequestContext context,
            MonitoredItemHandle itemHandle,
            MonitoringMode monitoringMode,
            MonitoringParameters parameters)
        {
            if (m_samplingManager == null)
            {
                m_samplingManager = new DataSamplingManager(m_server);
            }

            // The mode change goes straight to the sampling manager, and the sampled registry is
            // not touched.
            m_samplingManager.SetMonitoringMode(itemHandle, monitoringMode);

            return StatusCode.Good;
        }

        /// <summary>
        /// Called when monitoring for an in-memory node has started.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="nodeHandle">The node handle.</param>
        /// <param name="node">The node.</param>
        protected virtual void InMemoryNodeReadStarted(
            RequestContext context,
            NodeAttributeHandle nodeHandle,
            NormeTra.UaBase.Node node)
        {
        }

        /// <summary>
        /// Called to notify that the value of an in-memory node has changed.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="nodeHandle">The node handle.</param>
        /// <param name="node">The node.</param>
        protected virtual void InMemoryNodeWriteCompleted(
            RequestContext context,
            NodeAttributeHandle nodeHandle,
            NormeTra.UaBase.Node node)
        {
        }

        /// <summary>
        /// Called when monitoring for an in-memory node has started.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="nodeHandle">The node handle.</param>
        /// <param name="samplingInterval">The sampling interval.</param>
        protected virtual void InMemoryNodeMonitoringStarted(RequestContext context, NodeAttributeHandle nodeHandle, double samplingInterval)
        {
        }

        /// <summary>
        /// Called when monitoring for an in-memory node has been modified.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="nodeHandle">The node handle.</param>
        /// <param name="samplingInterval">The sampling interval.</param>
        protected virtual void InMemoryNodeMonitoringModified(RequestContext context, NodeAttributeHandle nodeHandle, double samplingInterval)
        {
        }

        /// <summary>
        /// Called when monitoring for an in-memory node has stopped.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="nodeHandle">The node handle.</param>
        protected virtual void InMemoryNodeMonitoringStopped(RequestContext context, NodeAttributeHandle nodeHandle)
        {
        }

        /// <summary>
        /// Registers an in-memory item under its node and attribute. Under the lock it recomputes
        /// the smallest sampling interval across all items for that key and checks whether any item
        /// is not Disabled. Existing items at 1000 plus a new one at 250 report 250 to the started
        /// hook.
        /// </summary>
        private DataMonitoredItem CreateDataMonitoredItem(
            RequestContext context,
            MonitoredItemHandle itemHandle,
            MonitoredItemCreateRequest request,
            DataChangeEventHandler callback)
        {
            DataMonitoredItem item = new DataMonitoredItem(itemHandle, request, callback);

            NodeAttributeId key = new NodeAttributeId(itemHandle.NodeId, itemHandle.AttributeId);
            bool sampling = false;
            // Starting from double.MaxValue makes the first Math.Min take the first item's
            // interval.
            double samplingInterval = double.MaxValue;
            // m_lock guards both item dictionaries, which the create, modify and remove helpers
            // all share.
            lock (m_lock)
            {
                List<DataMonitoredItem> items = null;

                if (!m_dataMonitoredItems.TryGetValue(key, out items))
                {
                    // The first item for a key creates its list; later items are appended to the
                    // same list.
                    m_dataMonitoredItems[key] = items = new List<DataMonitoredItem>();
                }

                items.Add(item);
                for (int ii = 0; ii < items.Count; ii++)
                {
                    samplingInterval = Math.Min(samplingInterval, items[ii].SamplingInterval);
                    if (items[ii].MonitoringMode != MonitoringMode.Disabled)
                    {
                        sampling = true;
                    }
                }
            }

            // The hook is called after the lock is released. If every item for the key is
            // Disabled, the hook is not called at all.
            if (sampling)
            {
                InMemoryNodeMonitoringStarted(context, itemHandle.NodeHandle, samplingInterval);
            }

            return item;
        }

        /// <summary>
        /// Registers a sampled item without computing an interval or firing hooks; interval
        /// handling for sampled items belongs to the sampling manager.
        /// </summary>
        private DataMonitoredItem CreateSampledDataMonitoredItem(
            RequestContext context,
            MonitoredItemHandle itemHandle,
            MonitoredItemCreateRequest request,
            DataChangeEventHandler callback)
        {
            DataMonitoredItem item = new DataMonitoredItem(itemHandle, request, callback);

            NodeAttributeId key = new NodeAttributeId(itemHandle.NodeId, itemHandle.AttributeId);

            lock (m_lock)
            {
                List<DataMonitoredItem> items = null;

                if (!m_sampledDataMonitoredItems.TryGetValue(key, out items))
                {
                    m_sampledDataMonitoredItems[key] = items = new List<DataMonitoredItem>();
                }

                items.Add(item);
            }

            return item;
        }

        private DataMonitoredItem ModifyDataMonitoredItem(
            RequestContext context,
            MonitoredItemHandle itemHandle,
            MonitoringMode? monitoringMode,
            double requestedSamplingInterval)
        {
            DataMonitoredItem monitoredItem = null;

            // The key is built from the node handle's attribute id, so the lookup finds the list
            // the item was registered under.
            NodeAttributeId key = new NodeAttributeId(itemHandle.NodeId, itemHandle.NodeHandle.AttributeId);
            bool sampling = false;
            double samplingInterval = double.MaxValue;

            double minimumSamplingInterval = 0;

            NodeAttributeHandle nodeHandle = itemHandle.NodeHandle;

            // Only the Value attribute carries a minimum sampling interval, read here from the
            // node handle's own UserData. For other attributes the minimum stays 0, so no clamp
            // applies.
            if (nodeHandle.AttributeId == Attributes.Value)
            {
                NormeTra.UaBase.VariableNode node = nodeHandle.UserData as NormeTra.UaBase.VariableNode;

                if (node != null)
                {
                    minimumSamplingInterval = node.MinimumSamplingInterval;
                }
            }

            lock (m_lock)
            {
                List<DataMonitoredItem> items = null;

                // If no list exists for the key, the returned item is null and no hook fires.
                if (m_dataMonitoredItems.TryGetValue(key, out items))
                {
                    for (int ii = 0; ii < items.Count; ii++)
                    {
                        if (items[ii].ItemHandle.MonitoredItemId == itemHandle.MonitoredItemId)
                        {
                            monitoredItem = items[ii];

                            // A null mode leaves the current mode unchanged;
                            // SetDataMonitoringModeInMemoryNode passes a mode, while
                            // ModifyDataMonitoringInMemoryNode passes null.
                            if (monitoringMode != null)
                            {
                                monitoredItem.MonitoringMode = (MonitoringMode)monitoringMode;
                            }

                            // A negative request keeps the current interval. Otherwise the
                            // interval is clamped to the minimum: 100 requested against a minimum
                            // of 300 stores 300.
                            if (requestedSamplingInterval >= 0)
                            {
                                monitoredItem.SamplingInterval = Math.Max(requestedSamplingInterval, minimumSamplingInterval);
                            }
                        }

                        // The aggregate includes the matched item's new values, because the update
                        // happens earlier in the same iteration.
                        samplingInterval = Math.Min(samplingInterval, items[ii].SamplingInterval);

                        if (items[ii].MonitoringMode != MonitoringMode.Disabled)
                        {
                            sampling = true;
                        }
                    }
                }
            }

            // When at least one item is active, current values are reported again through
            // ReportDataChanges, and the hook receives the new minimum interval. If all items are
            // Disabled, neither call is made.
            if (sampling)
            {
                ReportDataChanges(context, itemHandle.NodeHandle);
                InMemoryNodeMonitoringModified(context, itemHandle.NodeHandle, samplingInterval);
            }

            return monitoredItem;
        }

        private DataMonitoredItem RemoveDataMonitoredItem(
            RequestContext context,
            MonitoredItemHandle itemHandle)
        {
            DataMonitoredItem monitoredItem = null;

            // The key is built the same way as in ModifyDataMonitoredItem, so it targets the same
            // list.
            NodeAttributeId key = new NodeAttributeId(itemHandle.NodeId, itemHandle.NodeHandle.AttributeId);
            bool sampling = false;
            double samplingInterval = double.MaxValue;

            lock (m_lock)
            {
                List<DataMonitoredItem> items = null;

                if (m_dataMonitoredItems.TryGetValue(key, out items))
                {
                    for (int ii = 0; ii < items.Count; ii++)
                    {
                        // After a matching item is removed, ii is decremented so that the element
                        // shifted into its place is still examined.
                        if (itemHandle.MonitoredItemId == items[ii].ItemHandle.MonitoredItemId)
                        {
                            monitoredItem = items[ii];
                            items.RemoveAt(ii);
                            ii--;

                            // An emptied list is dropped from the dictionary, so later lookups for
                            // the key fail instead of finding an empty list.
                            if (items.Count == 0)
                            {
                                m_dataMonitoredItems.Remove(key);
                            }

                            // Skipping the rest of the loop keeps the removed item out of the
                            // interval and activity aggregate.
                            continue;
                        }

                        samplingInterval = Math.Min(samplingInterval, items[ii].SamplingInterval);

                        if (items[ii].MonitoringMode != MonitoringMode.Disabled)
                        {
                            sampling = true;
                        }
                    }
                }
            }

            // If active items remain, the hook gets their new minimum interval. If none remain,
            // all are Disabled, or the key was not found, the stopped hook fires.
            if (sampling)
            {
                InMemoryNodeMonitoringModified(context, itemHandle.NodeHandle, samplingInterval);
            }
            else
            {
                InMemoryNodeMonitoringStopped(context, itemHandle.NodeHandle);
            }

            return monitoredItem;
        }

        /// <summary>
        /// Removes a sampled item from its registry list without firing hooks; sampling itself was
        /// already stopped by the caller.
        /// </summary>
        private DataMonitoredItem RemoveSampledDataMonitoredItem(
            RequestContext context,
            MonitoredItemHandle itemHandle)
        {
            DataMonitoredItem monitoredItem = null;

            NodeAttributeId key = new NodeAttributeId(itemHandle.NodeId, itemHandle.NodeHandle.AttributeId);

            lock (m_lock)
            {
                List<DataMonitoredItem> items = null;

                if (m_sampledDataMonitoredItems.TryGetValue(key, out items))
                {
                    for (int ii = 0; ii < items.Count; ii++)
                    {
                        if (itemHandle.MonitoredItemId == items[ii].ItemHandle.MonitoredItemId)
                        {
                            monitoredItem = items[ii];

                            items.RemoveAt(ii);

                            // An emptied list is removed so the key disappears from the sampled
                            // registry.
                            if (items.Count == 0)
                            {
                                m_sampledDataMonitoredItems.Remove(key);
                            }
                        }
                    }
                }
            }

            return monitoredItem;
        }
        #endregion

        #region Methods
        #region IMethodManager Members
        /// <summary>
        /// Provides the method manager an opportunity to start a method call transaction.  
        /// </summary>
        /// <param name="context">The context for the call.</param>
        /// <param name="totalItemCountHint">A hint about the total number of methods to call in the transaction.</param>
        /// <param name="callback">The callback to use to provide results to the caller.</param>
        /// <param name="callbackData">The callback data to return when calling the callback.</param>
        /// <param name="handle">The transaction handle to return to the caller.</param>
        /// <returns>Good if the method manager wants to participate in the transaction. Otherwise BadNotSupported.</returns>
        public virtual StatusCode BeginCallTransaction(
            RequestContext context,
            uint totalItemCountHint,
            CallCompleteEventHandler callback,
            object callbackData,
            out TransactionHandle handle)
        {
            // Entry and exit tracing run only when program-flow tracing is switched on; the
            // finally block logs the exit even if an exception is thrown.
            if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow) TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("=> BaseNodeManager.BeginCallTransaction()");

            try
            {
                // The handle stores the callback and callback data that every queued call will
                // later report through. Returning Good means this manager joins every call
                // transaction.
                handle = new CallTransactionHandle(context, callback, callbackData);
                return StatusCode.Good;
            }
            finally
            {
                if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow) TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("<= BaseNodeManager.BeginCallTransaction()");
            }
        }

        /// <summary>
        /// Initiates a call to the specified method. 
        /// </summary>
        /// <param name="methodHandle">The method operation handle returned from CreateMethodHandle.</param>
        /// <param name="inputArguments">The input arguments.</param>
        /// <returns>Good if the call was queued.</returns>
        /// <exception cref="ArgumentNullException">Thrown if the methodHandle is null.</exception>
        /// <exception cref="ArgumentException">Thrown if the methodHandle passed the wrong IMethodManager or the transaction for the methodHandle is invalid or done.</exception>
        public virtual StatusCode BeginCall(
                MethodOperationHandle methodHandle,
                System.Collections.Generic.IList<Variant> inputArguments)
        {
            if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow) TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("=> BaseNodeManager.BeginCall()");

            try
            {
                // Invalid input is thrown as an exception rather than returned as a status code.
                if (methodHandle == null)
                {
                    throw new ArgumentNullException(nameof(methodHandle));
                }

                // A handle created for another method manager is rejected, because its transaction
                // would not be a CallTransactionHandle owned by this manager.
                if (methodHandle.MethodManager != this)
                {
                    throw new ArgumentException("MethodOperationHandle passed to wrong IMethodManager", nameof(methodHandle));
                }

                CallTransactionHandle transaction = methodHandle.Transaction as CallTransactionHandle;

                // A transaction of the wrong type, or one already marked Done, cannot accept more
                // calls.
                if (transaction == null || transaction.Done)
                {
                    throw new ArgumentException("Transaction for MethodOperationHandle is not valid.", nameof(methodHandle));
                }

                // MethodHandles and InputArguments are parallel lists: the same index pairs a
                // method with its inputs, and FinishCallTransaction reads both lists at that
                // index.
                transaction.MethodHandles.Add(methodHandle);
                transaction.InputArguments.Add(inputArguments);

                // Good only means the call was queued; nothing runs until FinishCallTransaction.
                return StatusCode.Good;
            }
            finally
            {
                if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow) TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("<= BaseNodeManager.BeginCall()");
            }
        }

        /// <summary>
        /// Completes a method call transaction. 
        /// </summary>
        /// <param name="transaction">The transaction which has been completed..</param>
        public virtual void FinishCallTransaction(TransactionHandle transaction)
        {
            // Each queued call is dispatched on its own, so completions can arrive in any order;
            // each one reports through the callback with its own operation handle.
            CallTransactionHandle transactionHandle = transaction as CallTransactionHandle;

            for (int ii = 0; ii < transactionHandle.MethodHandles.Count; ii++)
            {
                CallMethodArguments arguments = new CallMethodArguments()
                {
                    Transaction = transactionHandle,
                    Method = transactionHandle.MethodHandles[ii],
                    InputArguments = transactionHandle.InputArguments[ii]
                };

                // There are four routes: an async or a synchronous dispatcher, each run either on
                // the method's synchronization context or in the server thread pool.
                if (arguments.Method.AsyncDispatcher != null)
                {
                    var syncContext = arguments.Method.SynchronizationContext;

                    if (syncContext != null)
                    {
                        // DoNotBlockThread is set only for the synchronization-context routes and
                        // is passed to the completion callback as its last argument.
                        arguments.DoNotBlockThread = true;
                        syncContext.Post(CallAsyncMethodOnSynchronizationContext, arguments);
                    }
                    else
                    {
                        // Thread-pool callbacks receive a StatusCode as well as the data, unlike
                        // the synchronization-context callbacks.
                        Server.RunInThreadPool(CallAsyncMethodInThreadPool, arguments);
                    }
                }
                else
                {
                    var syncContext = arguments.Method.SynchronizationContext;

                    if (syncContext != null)
                    {
                        arguments.DoNotBlockThread = true;
                        syncContext.Post(CallMethodOnSynchronizationContext, arguments);
                    }
                    else
                    {
                        // The synchronous thread-pool route goes through CallMethodInThreadPool,
                        // which checks the pool's status before running the method.
                        Server.RunInThreadPool(CallMethodInThreadPool, arguments);
                    }
                }
            }
        }

        #region Private Methods

        private void CallMethodInThreadPool(object data, StatusCode error)
        {
            var arguments = (CallMethodArguments)data;

            // A Bad status from the thread pool completes the operation with that status, and the
            // method is never invoked.
            if (error.IsBad())
            {
                var transaction = arguments.Transaction;
                var operation = arguments.Method;

                ((CallCompleteEventHandler)transaction.Callback)(
                    operation,
                    transaction.CallbackData,
                    new CallMethodResult() { StatusCode = error },
                    false);

                return;
            }

            CallMethod(arguments);
        }

        private void CallMethodOnSynchronizationContext(object data)
        {
            // The synchronization-context route has no pool status to check and goes straight to
            // the shared synchronous path.
            CallMethod((CallMethodArguments)data);
        }

        private void CallMethod(CallMethodArguments args)
        {
            CallTransactionHandle transaction = args.Transaction;
            MethodOperationHandle operation = args.Method;
            IList<Variant> inputArguments = args.InputArguments;
            // The flag is copied out of the arguments so that both the success and the failure
            // callbacks pass the same value.
            bool doNotBlockThread = args.DoNotBlockThread;

            // check whether the operation deadline has passed.
            if (transaction.Context.OperationDeadline != 0 && transaction.Context.OperationDeadline < Utils.GetTickCount())
            {
                ((CallCompleteEventHandler)transaction.Callback)(
                    operation,
                    transaction.CallbackData,
                    new CallMethodResult() { StatusCode = StatusCodes.BadTimeout },
                    false);

                // A timed-out call passes false as the last callback argument whatever
                // DoNotBlockThread says, and the method is not invoked. A deadline of 0 means
                // there is none.
                return;
            }

            try
            {
                // Access checks, validation and dispatch all happen inside this overload; its
                // result is passed to the callback unchanged.
                CallMethodResult result = CallMethod(transaction.Context, operation.MethodHandle, inputArguments);

                ((CallCompleteEventHandler)transaction.Callback)(
                    operation,
                    transaction.CallbackData,
                    result,
                    doNotBlockThread);
            }
            catch (Exception e)
            {
                // Any exception from the call becomes BadUnexpectedError carrying the exception
                // and its message, reported to the same callback.
                CallMethodResult result = new CallMethodResult()
                {
                    StatusCode = new StatusCode(e, StatusCodes.BadUnexpectedError, e.Message)
                };

                ((CallCompleteEventHandler)transaction.Callback)(
                    operation,
                    transaction.CallbackData,
                    result,
                    doNotBlockThread);
            }
        }


        private void CallAsyncMethodInThreadPool(object data, StatusCode error)
        {
            // The async thread-pool entry forwards straight to CallAsyncMethod, whose try block
            // turns failures into callback results.
            CallAsyncMethod((CallMethodArguments)data);
        }

        private void CallAsyncMethodOnSynchronizationContext(object data)
        {
            // Forwards the synchronization-context route of an async dispatcher to
            // CallAsyncMethod.
            CallAsyncMethod((CallMethodArguments)data);
        }

        private async void CallAsyncMethod(CallMethodArguments args)
        {
            CallTransactionHandle transaction = args.Transaction;
            MethodOperationHandle operation = args.Method;
            IList<Variant> inputArguments = args.InputArguments;
            bool doNotBlockThread = args.DoNotBlockThread;

            try
            {
                // ConfigureAwait(false) means the callback after the await is not marshalled back
                // to a captured context and may run on a thread-pool thread.
                CallMethodResult result = await CallMethodAsync(transaction.Context, operation.MethodHandle, inputArguments).ConfigureAwait(false);

                ((CallCompleteEventHandler)transaction.Callback)(
                    operation,
                    transaction.CallbackData,
                    result,
                    doNotBlockThread);
            }
            catch (Exception e)
            {
                // Failures of the awaited call are reported as BadUnexpectedError, exactly as in
                // the synchronous path.
                CallMethodResult result = new CallMethodResult()
                {
                    StatusCode = new StatusCode(e, StatusCodes.BadUnexpectedError, e.Message)
                };

                ((CallCompleteEventHandler)transaction.Callback)(
                    operation,
                    transaction.CallbackData,
                    result,
                    doNotBlockThread);
            }
        }
        #endregion

        /// <summary>
        /// Returns a method dispatcher for the specified method.
        /// </summary>
        /// <param name="context">The request context.</param>
        /// <param name="methodHandle">The method handle for specified method.</param>
        /// <returns>The dispatcher for the specified method.</returns>
        protected virtual CallMethodEventHandler GetMethodDispatcher(RequestContext context, MethodHandle methodHandle)
        {
            // The base implementation supplies no dispatcher; derived classes may override it to
            // return one.
            return null;
        }
        #endregion

        #region CallMethod
        /// <summary>
        /// Calls the method on the source.
        /// </summary>
        /// <param name="context">The request context.</param>
        /// <param name="methodHandle">The description of the method call.</param>
        /// <param name="inputArguments">The input arguments.</param>
        /// <returns>The call result.</returns>
        protected CallMethodResult CallMethod(
            RequestContext context,
            MethodHandle methodHandle,
            IList<Variant> inputArguments)
        {
            // access check for method.
            if (methodHandle.UserAccessManager != null)
            {
                // The method's own access manager is consulted first. A refusal returns
                // BadUserAccessDenied before any node checks run.
                if (!methodHandle.UserAccessManager.HasAccess(context, methodHandle))
                {
                    return new CallMethodResult() { StatusCode = StatusCodes.BadUserAccessDenied };
                }
            }

            // access check for owning object.
            NormeTra.UaBase.Node objectNode = methodHandle.BrowseHandle.UserData as NormeTra.UaBase.Node;
            // error is filled by CannotPassNodeAccessChecks and returned whenever a node check
            // fails.
            StatusCode error;

            if (objectNode != null)
            {
                // The object check applies only when the browse handle's UserData is a Node;
                // otherwise it is skipped.
                if (CannotPassNodeAccessChecks(context, objectNode, false, out error))
                {
                    return new CallMethodResult() { StatusCode = error };
                }
            }

            // access check for method.
            NormeTra.UaBase.Node methodNode = methodHandle.UserData as NormeTra.UaBase.Node;

            if (methodNode != null)
            {
                // The method node is checked only when the handle's UserData is a Node.
                if (CannotPassNodeAccessChecks(context, methodNode, false, out error))
                {
                    return new CallMethodResult() { StatusCode = error };
                }
            }

            // invoke the call.
            List<StatusCode> inputArgumentResults = null;
            List<Variant> outputArguments = null;

            // The detailed overload returns the status and fills both lists, which
            // CreateCallMethodResult combines into a single result.
            StatusCode methodError = CallMethod(
                context,
                methodHandle,
                inputArguments,
                out inputArgumentResults,
                out outputArguments);

            // return result.
            return CreateCallMethodResult(methodError, inputArgumentResults, outputArguments);
        }

        /// <summary>
        /// Calls the method on the source.
        /// </summary>
        /// <param name="context">The request context.</param>
        /// <param name="methodHandle">The description of the method call.</param>
        /// <param name="inputArguments">The input arguments.</param>
        /// <param name="inputArgumentResults">The results of validation for each input argument.</param>
        /// <param name="outputArguments">The output arguments.</param>
        /// <returns>The call result.</returns>
        protected virtual StatusCode CallMethod(
            RequestContext context,
            MethodHandle methodHandle,
            IList<Variant> inputArguments,
            out List<StatusCode> inputArgumentResults,
            out List<Variant> outputArguments)
        {
            // initialize output arguments.
            outputArguments = null;

            // validate the call.
            StatusCode? error = ValidateMethodCall(context, methodHandle, inputArguments, out inputArgumentResults);

            // A non-null status from ValidateMethodCall ends the call before the dispatcher runs.
            // inputArgumentResults has already been set by the validation.
            if (error != null)
            {
                return (StatusCode)error;
            }

            // read output arguments.
            Argument[] outputArgumentDefinitions = Server.InternalClient.ReadValue<Argument[]>(
                Server.DefaultRequestContext,
                methodHandle.MethodId,
                NormeTra.UaBase.BrowseNames.OutputArguments,
                null);

            // If the method defines no OutputArguments, outputArguments stays null and the
            // dispatcher receives null.
            if (outputArgumentDefinitions != null)
            {
                // The list is pre-filled with one default-valued Variant per definition, in
                // definition order, based on each DataType and ValueRank. A dispatcher can
                // therefore overwrite entries by index; two definitions yield two entries.
                outputArguments = new List<Variant>(outputArgumentDefinitions.Length);

                for (int ii = 0; ii < outputArgumentDefinitions.Length; ii++)
                {
                    object value = TypeUtils.GetDefaultValue(outputArgumentDefinitions[ii].DataType, outputArgumentDefinitions[ii].ValueRank, Server.TypeManager);
                    outputArguments.Add(new Variant(value, null));
                }
            }

            // look up the callback.
            if (methodHandle.Dispatcher == null)
            {
                // The dispatcher is checked only after validation. An invalid call therefore
                // reports its validation error, not BadNotImplemented.
                return StatusCodes.BadNotImplemented;
            }

            // invoke the method.
            try
            {
                // The dispatcher writes per-argument statuses into inputArgumentResults and
                // results into outputArguments, and its status is returned directly.
                return methodHandle.Dispatcher(context, methodHandle, inputArguments, inputArgumentResults, outputArguments);
            }
            catch (MethodCallArgumentException e)
            {
                // read input parameters.
                Argument[] inputArgumentDefinitions = Server.InternalClient.ReadValue<Argument[]>(
                    Server.DefaultRequestContext,
                    methodHandle.MethodId,
                    NormeTra.UaBase.BrowseNames.InputArguments,
                    null);

                // The exception is matched to an input by name. With definitions [a, b] and
                // ParamName "b", slot 1 of inputArgumentResults receives e.Error. This relies on
                // the list having a slot per definition.
                if (inputArgumentDefinitions != null)
                {
                    for (int ii = 0; ii < inputArgumentDefinitions.Length; ii++)
                    {
                        if (inputArgumentDefinitions[ii].Name == e.ParamName)
                        {
                            inputArgumentResults[ii] = e.Error;
                        }
                    }
                }

                // The overall status is BadInvalidArgument with the error's message. Other
                // exceptions propagate up to CallMethod(CallMethodArguments), which reports them
                // as BadUnexpectedError.
                return new StatusCode(StatusCodes.BadInvalidArgument, e.Error.Message);
            }
        }
        #endregion
        #endregion Methods
    }
}
