/*
 * Implements two parts of the node manager: event monitoring on notifier nodes, and reads of raw
 * and processed history data. For history, BeginHistoryReadDataTransaction creates the handle that
 * carries the context, details, timestamps choice and callback. BeginHistoryReadRaw or
 * BeginHistoryReadProcessed then checks each node and tries an immediate per-node read. A non-null
 * result goes straight to the callback; a null result queues the node for
 * FinishHistoryReadDataTransaction, which hands the queued lists to the batch overload for that
 * transaction type. Continuation points are loaded from the client's bytes, passed by ref through
 * the per-node reads and saved back into the result. The per-item event methods update the shared
 * m_notifiers registry, while the batch event overloads shown only report failure statuses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    public partial class BaseNodeManager : IDisposable, IObjectMappingManager, IUserAccessManager, IAdvancedNodeManager, IEventManagerEx, IEventManager, INotifierManagerCallback, IConditionMethods, IAlarmConditionMethods, IAcknowledgeableConditionMethods, IShelvedStateMachineMethods, IHistoryReadDataManager, IHistoryUpdateDataManager, IHistoryReadEventManager, IHistoryUpdateEventManager, IIOManager, IMethodManager, IModelManager, INodeAccessInfoFactory, INodeManagementManager, IDefinitionHelper, INodeManagerEx, INodeManager
    {
        /// <summary>
        /// Default batch handler for new event monitored items: it ignores the settings and reports
        /// BadNodeIdUnknown for every notifier handle through the transaction's
        /// StartEventMonitoringCompleteEventHandler callback.
        /// </summary>
        protected virtual void StartEventMonitoring(
            RequestContext context,
            TransactionHandle transaction,
            IList<NotifierOperationHandle> notifierHandles,
            IList<uint> monitoredItemIds,
            IList<MonitoredItemCreateRequest> settings,
            IList<EventNotificationEventHandler> callbacks)
        {
            // The handle for each index is read from the transaction's NotifierHandles list, not
            // from the notifierHandles argument. So that list and monitoredItemIds must have at
            // least as many entries as notifierHandles.
            EventTransactionHandle newTransaction = (EventTransactionHandle)transaction;

            for (int ii = 0; ii < notifierHandles.Count; ii++)
            {
                // validate request.
                EventMonitoringResult result = new EventMonitoringResult();

                // The callback receives a MonitoredItemHandle built from the notifier's handle
                // plus the item id at the same index.
                result.StatusCode = StatusCodes.BadNodeIdUnknown;

                // call back to client.
                ((StartEventMonitoringCompleteEventHandler)transaction.Callback)(
                    newTransaction.NotifierHandles[ii],
                    transaction.CallbackData,
                    new MonitoredItemHandle(newTransaction.NotifierHandles[ii].NotifierHandle, monitoredItemIds[ii]),
                    result,
                    false);
            }
        }

        /// <summary>
        /// Builds the result for an event monitored item from the client's parameters. The filter
        /// must be an EventFilter that the server's FilterManager accepts; otherwise a bad status
        /// is returned and the item should not be created or changed.
        /// </summary>
        protected EventMonitoringResult ValidateEventMonitoringRequest(
            RequestContext context,
            NotifierHandle notifierHandle,
            ReadValueId itemToMonitor,
            MonitoringParameters parameters
        )
        {
            EventMonitoringResult result = new EventMonitoringResult();
            // The queue size and DiscardOldest are echoed back unrevised, and the sampling
            // interval is revised to 0.
            result.ClientHandle = parameters.ClientHandle;
            result.RevisedQueueSize = parameters.QueueSize;
            result.DiscardOldest = parameters.DiscardOldest;
            result.RevisedSamplingInterval = 0;

            // check if filter provided.
            EventFilter filter = ExtensionObject.GetObject<EventFilter>(parameters.Filter);

            // A missing filter, or an ExtensionObject holding another type, gives null here and is
            // rejected as BadEventFilterInvalid.
            if (filter == null)
            {
                result.StatusCode = StatusCodes.BadEventFilterInvalid;
                return result;
            }

            // validate the filter.
            EventFilterResult filterResult = null;

            // The context is cast to ServerContext, so callers must pass a server context.
            // filterResult carries per-element diagnostics and is returned on both the error and
            // the success path.
            StatusCode error = Server.FilterManager.ValidateFilter((ServerContext)context, filter, out filterResult);

            if (StatusCode.IsBad(error))
            {
                result.StatusCode = error;
                result.FilterResult = filterResult;
                return result;
            }

            // because this class does not manage the event history it will not apply the filter to events.
            result.Filter = filter;
            // Marks the filter as one the caller applies to events, since this method only checks
            // the filter and keeps no event history.
            result.SdkMustApplyFilter = true;
            result.FilterResult = filterResult;

            return result;
        }


        /// <summary>
        /// Replays a queued modify request. The item handles and MonitoredItemModifyRequest entries
        /// stored on the transaction are passed in the same order to the batch
        /// ModifyEventMonitoring overload.
        /// </summary>
        protected virtual void FinishModifyEventMonitoringTransaction(TransactionHandle transaction)
        {
            EventTransactionHandle newTransaction = (EventTransactionHandle)transaction;

            ModifyEventMonitoring(
                transaction.Context,
                transaction,
                newTransaction.ItemHandles,
                newTransaction.GetList<MonitoredItemModifyRequest>());
        }

        /// <summary>
        /// Per-item modify: it validates the new parameters first, passing null for the item to
        /// monitor. Only when validation succeeds does it update the item in m_notifiers under
        /// itemHandle.NodeId. A bad result leaves the registered item untouched.
        /// </summary>
        protected virtual EventMonitoringResult ModifyEventMonitoring(
            RequestContext context,
            MonitoredItemOperationHandle itemHandle,
            MonitoredItemModifyRequest settings
        )
        {
            EventMonitoringResult result = ValidateEventMonitoringRequest(context, itemHandle.NotifierHandle, null, settings.RequestedParameters);

            // On a bad status the result already carries the code and any filter diagnostics from
            // validation.
            if (StatusCode.IsBad(result.StatusCode))
            {
                return result;
            }

            // update settings.
            m_notifiers.ModifyMonitoredItem(context, itemHandle.NodeId, itemHandle.ItemHandle, settings.RequestedParameters);

            return result;
        }

        /// <summary>
        /// Modifies a set of monitored items.
        /// </summary>
        protected virtual void ModifyEventMonitoring(
            RequestContext context,
            TransactionHandle transaction,
            IList<MonitoredItemOperationHandle> itemHandles,
            IList<MonitoredItemModifyRequest> settings)
        {
            // The cast result is unused here. The loop reports BadMonitoredItemIdInvalid for each
            // handle and does not call the per-item overload above.
            EventTransactionHandle newTransaction = (EventTransactionHandle)transaction;

            for (int ii = 0; ii < itemHandles.Count; ii++)
            {
                // validate request.
                EventMonitoringResult result = new EventMonitoringResult();

                result.StatusCode = StatusCodes.BadMonitoredItemIdInvalid;

                // call back to client.
                ((ModifyEventMonitoringCompleteEventHandler)transaction.Callback)(
                    itemHandles[ii],
                    transaction.CallbackData,
                    result,
                    false);
            }
        }

        /// <summary>
        /// Finishes a stop monitoring event monitoring.
        /// </summary>
        protected virtual void FinishStopEventMonitoringTransaction(TransactionHandle transaction)
        {
            // Hands the stored item handles to the batch StopEventMonitoring overload. The
            // settings list it passes is ignored there.
            EventTransactionHandle newTransaction = (EventTransactionHandle)transaction;

            StopEventMonitoring(
                transaction.Context,
                transaction,
                newTransaction.ItemHandles,
                newTransaction.GetList<MonitoredItemModifyRequest>());
        }

        /// <summary>
        /// Stops monitoring of an event notifier.
        /// </summary>
        protected virtual StatusCode? StopEventMonitoring(
            RequestContext context,
            MonitoredItemOperationHandle itemHandle)
        {
            // remove the item.
            m_notifiers.RemoveMonitoredItem(context, itemHandle.ItemHandle.NodeId, itemHandle.ItemHandle);
            // Always reports Good once RemoveMonitoredItem returns. Here the item is looked up by
            // ItemHandle.NodeId, unlike the modify path, which uses the operation handle's NodeId.
            return StatusCodes.Good;
        }

        /// <summary>
        /// Stops monitoring for a set of events.
        /// </summary>
        protected virtual void StopEventMonitoring(
            RequestContext context,
            TransactionHandle transaction,
            IList<MonitoredItemOperationHandle> itemHandles,
            IList<MonitoredItemModifyRequest> settings)
        {
            EventTransactionHandle newTransaction = (EventTransactionHandle)transaction;

            // Reports BadMonitoredItemIdInvalid for every item, one callback per handle, without
            // touching m_notifiers.
            for (int ii = 0; ii < itemHandles.Count; ii++)
            {
                ((StopMonitoringCompleteEventHandler)transaction.Callback)(
                    itemHandles[ii],
                    transaction.CallbackData,
                    StatusCodes.BadMonitoredItemIdInvalid,
                    false);
            }
        }

        /// <summary>
        /// Finishes a set monitoring mode event monitoring.
        /// </summary>
        protected virtual void FinishSetEventMonitoringModeTransaction(TransactionHandle transaction)
        {
            // Replays a queued monitoring-mode change with the MonitoringMode values stored on the
            // transaction in item order.
            EventTransactionHandle newTransaction = (EventTransactionHandle)transaction;

            SetEventMonitoringMode(
                transaction.Context,
                transaction,
                newTransaction.ItemHandles,
                newTransaction.GetList<MonitoringMode>());
        }

        /// <summary>
        /// Sets the monitoring mode for an event notifier.
        /// </summary>
        protected virtual StatusCode? SetEventMonitoringMode(
            RequestContext context,
            MonitoredItemOperationHandle itemHandle,
            MonitoringMode monitoringMode)
        {
            // change the monitoring mode for the item.
            m_notifiers.SetMonitoringMode(context, itemHandle.ItemHandle.NotifierHandle.NodeId, itemHandle.ItemHandle, monitoringMode);
            // The per-item overload keys the change by the notifier's NodeId taken from the item
            // handle, and reports Good after m_notifiers returns.
            return StatusCodes.Good;
        }

        /// <summary>
        /// Sets the monitoring mode for a set of event notifiers.
        /// </summary>
        protected virtual void SetEventMonitoringMode(
            RequestContext context,
            TransactionHandle transaction,
            IList<MonitoredItemOperationHandle> itemHandles,
            IList<MonitoringMode> monitoringModes)
        {
            EventTransactionHandle newTransaction = (EventTransactionHandle)transaction;

            // The batch overload ignores monitoringModes and reports BadMonitoredItemIdInvalid for
            // each item handle.
            for (int ii = 0; ii < itemHandles.Count; ii++)
            {
                ((SetMonitoringModeCompleteEventHandler)transaction.Callback)(
                    itemHandles[ii],
                    transaction.CallbackData,
                    StatusCodes.BadMonitoredItemIdInvalid,
                    false);
            }
        }

        /// <summary>
        /// Registers notifierId in m_notifiers under the given parents. The array may be null or
        /// empty, and then only the notifier itself is added.
        /// </summary>
        protected void AddNotifier(NodeId notifierId, params NodeId[] parents)
        {
            m_notifiers.AddNotifier(notifierId, parents);

            if (parents != null)
            {
                foreach (NodeId parent in parents)
                {
                    // A parent whose namespace index is outside this manager's NamespaceIndexes
                    // belongs to another manager. It is registered with the root node manager,
                    // which links that foreign parent to this node manager.
                    if (!NamespaceIndexes.Contains(parent.NamespaceIndex))
                    {
                        Server.RootNodeManager.AddNotifier(parent, this);
                    }
                }
            }
        }

        /// <summary>
        /// Delegates to m_notifiers to tell whether sourceId lies under the given notifier.
        /// </summary>
        protected bool IsNotifierForSource(NotifierHandle notifierHandle, NodeId sourceId)
        {
            return m_notifiers.IsNotifierForSource(notifierHandle, sourceId);
        }

        /// <summary>
        /// Checks if the operation is valid and returns a transaction handle.
        /// </summary>
        public StatusCode BeginHistoryReadDataTransaction(
            RequestContext context,
            uint totalItemCountHint,
            TimestampsToReturn timestampsToReturn,
            TransactionType transactionType,
            HistoryReadDetails details,
            Delegate callback,
            object callbackData,
            out HistoryDataTransactionHandle handle
        )
        {
            // Entry and exit traces sit in try/finally, so the exit line is written even when the
            // body returns early or throws.
            if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("=> BaseNodeManager.BeginHistoryReadDataTransaction()");
            }

            // Always returns Good. The handle collects the per-node operations that
            // BeginHistoryReadRaw or BeginHistoryReadProcessed cannot answer at once.
            try
            {
                // create transaction handle.
                handle = new HistoryDataTransactionHandle(context, transactionType, callback, callbackData);
                // totalItemCountHint is stored only as an expectation; nothing in these methods
                // checks it against the number of operations actually added.
                handle.ExpectedItemCount = totalItemCountHint;
                handle.Details = details;
                handle.TimestampsToReturn = timestampsToReturn;
                return StatusCodes.Good;
            }
            finally
            {
                if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("<= BaseNodeManager.BeginHistoryReadDataTransaction()");
                }
            }
        }

        /// <summary>
        /// Completes the operations that the Begin* methods queued because their per-node read
        /// returned null. If none were queued, nothing is called.
        /// </summary>
        public void FinishHistoryReadDataTransaction(HistoryDataTransactionHandle transaction)
        {
            if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("=> BaseNodeManager.FinishHistoryReadDataTransaction()");
            }

            try
            {
                if (transaction.HistoryDataHandles.Count > 0)
                {
                    // The transaction type picks the batch overload, and Details is cast to the
                    // matching details type. A transaction of any other type, including
                    // HistoryReadAtTime when no queued handles exist, does nothing here.
                    if (transaction.TransactionType == TransactionType.HistoryReadRaw)
                    {
                        HistoryReadRaw(
                            transaction.Context,
                            transaction,
                            (ReadRawModifiedDetails)transaction.Details,
                            transaction.HistoryDataHandles,
                            transaction.GetList<HistoryReadValueId>(),
                            transaction.GetList<HistoryContinuationPoint>()
                        );

                        // Each branch returns after its batch call, so exactly one overload runs
                        // per transaction.
                        return;
                    }

                    if (transaction.TransactionType == TransactionType.HistoryReadProcessed)
                    {
                        HistoryReadProcessed(
                            transaction.Context,
                            transaction,
                            (ReadProcessedDetails)transaction.Details,
                            transaction.HistoryDataHandles,
                            transaction.GetList<HistoryReadValueId>(),
                            transaction.GetList<HistoryContinuationPoint>()
                        );

                        return;
                    }

                    // HistoryReadAtTime is dispatched to an overload that is declared outside this
                    // part of the class.
                    if (transaction.TransactionType == TransactionType.HistoryReadAtTime)
                    {
                        HistoryReadAtTime(
                            transaction.Context,
                            transaction,
                            (ReadAtTimeDetails)transaction.Details,
                            transaction.HistoryDataHandles,
                            transaction.GetList<HistoryReadValueId>(),
                            transaction.GetList<HistoryContinuationPoint>()
                        );
                    }
                }
            }
            finally
            {
                if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("<= BaseNodeManager.FinishHistoryReadDataTransaction()");
                }
            }
        }

        /// <summary>
        /// Validates the request and begins and operation to return history data.
        /// </summary>
        public StatusCode BeginHistoryReadRaw(HistoryDataOperationHandle operationHandle, HistoryReadValueId valueToRead)
        {
            // Per-node entry point for a raw or modified history read. Invalid arguments throw,
            // while node-level failures are returned as a status code. The first matching of these
            // decides the status: access denied, then an unloadable continuation point, then
            // otherwise Good.
            if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("=> BaseNodeManager.BeginHistoryReadData(NodeId={0})", (operationHandle != null) ? operationHandle.NodeId : NodeId.Null);
            }

            try
            {
                // The thrown parameter name for a null valueToRead is "parameters", as written
                // below.
                if (operationHandle == null)
                {
                    throw new ArgumentNullException("operationHandle");
                }

                if (valueToRead == null)
                {
                    throw new ArgumentNullException("parameters");
                }

                // The operation handle must have been produced for this very manager instance;
                // reference equality is required, not just the same type.
                if (!Object.ReferenceEquals(operationHandle.ReadManager, this))
                {
                    throw new ArgumentException("HistoryDataOperationHandle passed to wrong IHistoryReadDataManager", "operationHandle");
                }

                HistoryDataTransactionHandle transaction = operationHandle.Transaction as HistoryDataTransactionHandle;

                // Rejects transactions already marked Done or created for another read type, so a
                // processed-read transaction cannot be fed into a raw read.
                if (transaction == null || transaction.Done || transaction.TransactionType != TransactionType.HistoryReadRaw)
                {
                    throw new ArgumentException("Transaction for HistoryDataOperationHandle is not valid.", "operationHandle");
                }


                // check if calling user has permission to history read the node.
                if (operationHandle.NodeHandle.UserAccessManager != null)
                {
                    // Access is checked only when the node supplies a UserAccessManager; without
                    // one the read proceeds.
                    if (!operationHandle.NodeHandle.UserAccessManager.HasAccess(
                        transaction.Context,
                        operationHandle.NodeHandle,
                        UserAccessMask.ReadDataHistory))
                    {
                        return StatusCodes.BadUserAccessDenied;
                    }
                }

                // check if continuation point being resumed.
                HistoryContinuationPoint continuationPoint = null;

                // A null ByteString means a fresh read. Any other value must resolve to a stored
                // point, or the node fails with BadContinuationPointInvalid without reading.
                if (!ByteString.IsNull(valueToRead.ContinuationPoint))
                {
                    continuationPoint = LoadContinuationPoint(transaction.Context, valueToRead.ContinuationPoint);

                    if (continuationPoint == null)
                    {
                        return StatusCodes.BadContinuationPointInvalid;
                    }
                }

                // do immediate read.
                HistoryReadResult result = HistoryReadRaw(
                    transaction.Context,
                    transaction.Details as ReadRawModifiedDetails,
                    operationHandle.NodeHandle,
                    transaction.TimestampsToReturn,
                    valueToRead.IndexRange,
                    valueToRead.DataEncoding,
                    ref continuationPoint);

                // A null result means the per-node read deferred the work. The handle, the request
                // and the continuation point are queued in that order, so
                // FinishHistoryReadDataTransaction finds them at matching indexes.
                if (result == null)
                {
                    // prepare for async completion if result was not returned.
                    transaction.HistoryDataHandles.Add(operationHandle);
                    transaction.Add(valueToRead);
                    transaction.Add(continuationPoint);
                    return StatusCodes.Good;
                }

                // save an updated continuation point.
                if (continuationPoint != null)
                {
                    // The per-node read leaves continuationPoint non-null only when more data
                    // remains. It is stored and its handle is returned to the client in the
                    // result.
                    result.ContinuationPoint = SaveContinuationPoint(transaction.Context, continuationPoint);
                }

                // return immediate result.
                ((HistoryReadDataCompleteEventHandler)transaction.Callback)(operationHandle, transaction.CallbackData, result, false);
                // Good here means only that the node was handled; the read's own status travels in
                // the result passed to the callback.
                return StatusCodes.Good;
            }
            finally
            {
                if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("<= BaseNodeManager.BeginHistoryReadData()");
                }
            }
        }

        /// <summary>
        /// Begins an asynchronous operation to read history data.
        /// </summary>
        protected virtual HistoryReadResult HistoryReadRaw(
            RequestContext context,
            ReadRawModifiedDetails details,
            HistoryDataHandle nodeHandle,
            TimestampsToReturn timestampsToReturn,
            string indexRange,
            QualifiedName dataEncoding,
            ref HistoryContinuationPoint continuationPoint)
        {
            // Reads up to one page of raw or modified values for a node. The read advances a
            // reader held in a HistoryDataReadRawContinuationPoint. It sets the ref
            // continuationPoint only when the page filled before the reader ran out. Any exception
            // becomes a bad status in the result instead of propagating.
            if (TraceBase<TraceServerInternalModuleInfo>.IncludeData)
            {
                TraceBase<TraceServerInternalModuleInfo>.Data("=> BaseNodeManager.HistoryDataReadRaw(NodeId={0})", nodeHandle.NodeId);
            }

            try
            {
                HistoryData historyData = null;
                HistoryModifiedData historyUpdateData = null;

                HistoryReadResult result = new HistoryReadResult();

                HistoryDataReadRawContinuationPoint continuationPoint2 = null;

                // A resumed read must carry the raw-read continuation point type; any other type
                // fails with BadContinuationPointInvalid.
                if (continuationPoint != null)
                {
                    continuationPoint2 = continuationPoint as HistoryDataReadRawContinuationPoint;

                    if (continuationPoint2 == null)
                    {
                        return new HistoryReadResult { StatusCode = StatusCodes.BadContinuationPointInvalid };
                    }

                    // The ref is cleared so that, on return, a non-null continuationPoint always
                    // means a point created by this call that still has data left.
                    continuationPoint = null;
                }

                else
                {
                    // The overload below returns null, so unless a derived class supplies a point,
                    // a fresh read ends with BadHistoryOperationUnsupported.
                    continuationPoint2 = CreateHistoryContinuationPoint(
                        context,
                        details,
                        nodeHandle,
                        timestampsToReturn,
                        indexRange,
                        dataEncoding
                    );

                    if (continuationPoint2 == null)
                    {
                        return new HistoryReadResult { StatusCode = StatusCodes.BadHistoryOperationUnsupported };
                    }

                    // Whether modified values are read is fixed when the point is created. Resumed
                    // pages keep that mode even if the details change.
                    continuationPoint2.IsReadModified = details.IsReadModified;
                }

                // In modified mode historyData and historyUpdateData are the same
                // HistoryModifiedData object, so each value is paired with a ModificationInfo at
                // the same index.
                if (continuationPoint2.IsReadModified)
                {
                    historyData = historyUpdateData = new HistoryModifiedData();
                }

                else
                {
                    historyData = new HistoryData();
                }

                DataValue rawValue = null;

                // check if the last value from the previous continuation point was saved.
                if (continuationPoint2.SavedValue != null)
                {
                    // The value that overflowed the previous page goes first, so no value is lost
                    // between pages. Its modification info is taken from the reader's current
                    // position, which still points at that value.
                    historyData.DataValues.Add(continuationPoint2.SavedValue);

                    // update modification info
                    if (historyUpdateData != null)
                    {
                        ModificationInfo modificationInfo = continuationPoint2.Reader.GetModificationInfo();
                        historyUpdateData.ModificationInfos.Add(modificationInfo);
                    }

                    // Cleared so the value is not emitted twice if this page also ends early.
                    continuationPoint2.SavedValue = null;
                }

                // Reads until the reader has no more entries, returns a null value, or the page
                // limit is reached.
                while (continuationPoint2.Reader.Next())
                {
                    // get the value.
                    rawValue = continuationPoint2.Reader.GetValue();

                    // check if at the end of the history.
                    if (rawValue == null)
                    {
                        // A null value from the reader marks the end of history. The loop ends
                        // without setting a continuation point.
                        break;
                    }

                    // apply the index range and encoding.
                    if (rawValue.StatusCode.IsGood() && continuationPoint2.ApplyIndexRangeAndEncoding)
                    {
                        // The index range and encoding are applied only to values with a Good
                        // status; bad values pass through unchanged.
                        rawValue = ApplyIndexRangeAndEncoding(rawValue, continuationPoint2.IndexRange, continuationPoint2.DataEncoding);
                    }

                    // check if the node or the server has reach the point in the set of results where the client requested
                    // a continuation point.
                    if ((continuationPoint2.NumValuesPerNode > 0) && (historyData.DataValues.Count >= continuationPoint2.NumValuesPerNode) ||
                        (historyData.DataValues.Count >= Server.SessionManager.SessionLimits.MaxHistoryDataValuesPerRead))
                    {
                        // The value that would exceed the limit is held back instead of added.
                        // Example: with NumValuesPerNode 3, values a, b and c are added; d is read
                        // when the count is 3, saved, and returned first on the next call. The
                        // server-wide MaxHistoryDataValuesPerRead cap applies even when
                        // NumValuesPerNode is 0.
                        continuationPoint2.SavedValue = rawValue;
                        continuationPoint = continuationPoint2;
                        break;
                    }

                    // save history value.
                    rawValue = RemoveTimestampsIfRequired(rawValue, timestampsToReturn);
                    // Timestamps are removed only after the limit check, so a held-back value is
                    // stored with its timestamps intact.
                    historyData.DataValues.Add(rawValue);

                    // update modification info
                    if (historyUpdateData != null)
                    {
                        ModificationInfo modificationInfo = continuationPoint2.Reader.GetModificationInfo();
                        historyUpdateData.ModificationInfos.Add(modificationInfo);
                    }
                }

                // An empty page reports GoodNoData but still carries an empty HistoryData object.
                if (historyData.DataValues.Count == 0)
                {
                    result.StatusCode = StatusCodes.GoodNoData;
                }

                result.HistoryData = new ExtensionObject(historyData);

                return result;
            }
            catch (Exception e)
            {
                // The exception is turned into a bad status in the result, so the caller still
                // gets a result to pass to the client.
                return new HistoryReadResult { StatusCode = new StatusCode(e) };
            }
            finally
            {
                if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("<= BaseNodeManager.HistoryDataReadRaw()");
                }
            }
        }

        /// <summary>
        /// Creates a history continuation point used to track the progress of a HistoryRead operation.
        /// </summary>
        protected virtual HistoryDataReadRawContinuationPoint CreateHistoryContinuationPoint(
            RequestContext context,
            ReadRawModifiedDetails details,
            HistoryDataHandle nodeHandle,
            TimestampsToReturn timestampsToReturn,
            string indexRange,
            QualifiedName dataEncoding)
        {
            // Returns null, which HistoryReadRaw reports as BadHistoryOperationUnsupported. An
            // override must return a point with a Reader positioned at the start of the requested
            // range.
            return null;
        }

        /// <summary>
        /// Returns the history data.
        /// </summary>
        protected virtual void HistoryReadRaw(
            RequestContext context,
            HistoryDataTransactionHandle transaction,
            ReadRawModifiedDetails details,
            IList<HistoryDataOperationHandle> operationHandles,
            IList<HistoryReadValueId> valuesToRead,
            IList<HistoryContinuationPoint> continuationPoints)
        {
            // Default completion for deferred raw reads: each queued handle is answered with
            // BadNotSupported. Handles are taken from the transaction's HistoryDataHandles, which
            // Finish passes as operationHandles.
            for (int ii = 0; ii < operationHandles.Count; ii++)
            {
                // call back to client.
                ((HistoryReadDataCompleteEventHandler)transaction.Callback)(
                    transaction.HistoryDataHandles[ii],
                    transaction.CallbackData,
                    new HistoryReadResult { StatusCode = StatusCodes.BadNotSupported },
                    false);
            }
        }

        /// <summary>
        /// Validates the request and begins and operation to return history data.
        /// </summary>
        public StatusCode BeginHistoryReadProcessed(HistoryDataOperationHandle operationHandle, HistoryReadValueId valueToRead)
        {
            // Per-node entry point for a processed history read. It checks the same handle and
            // transaction rules as BeginHistoryReadRaw, but the continuation point and timestamps
            // checks run before the access check.
            if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("=> BaseNodeManager.BeginHistoryReadData(NodeId={0})", (operationHandle != null) ? operationHandle.NodeId : NodeId.Null);
            }

            try
            {
                if (operationHandle == null)
                {
                    throw new ArgumentNullException("operationHandle");
                }

                if (valueToRead == null)
                {
                    throw new ArgumentNullException("parameters");
                }

                if (!Object.ReferenceEquals(operationHandle.ReadManager, this))
                {
                    throw new ArgumentException("HistoryDataOperationHandle passed to wrong IHistoryReadDataManager", "operationHandle");
                }

                HistoryDataTransactionHandle transaction = operationHandle.Transaction as HistoryDataTransactionHandle;

                // The transaction must have been created with
                // TransactionType.HistoryReadProcessed.
                if (transaction == null || transaction.Done || transaction.TransactionType != TransactionType.HistoryReadProcessed)
                {
                    throw new ArgumentException("Transaction for HistoryDataOperationHandle is not valid.", "operationHandle");
                }

                // check if continuation point being resumed.
                HistoryContinuationPoint continuationPoint = null;

                // A resumed read skips the timestamps check below; only a fresh read is refused
                // when no timestamps are requested.
                if (!ByteString.IsNull(valueToRead.ContinuationPoint))
                {
                    continuationPoint = LoadContinuationPoint(transaction.Context, valueToRead.ContinuationPoint);

                    if (continuationPoint == null)
                    {
                        return StatusCodes.BadContinuationPointInvalid;
                    }
                }
                else
                {
                    // A fresh processed read asking for neither timestamp fails with
                    // BadTimestampNotSupported.
                    if (transaction.TimestampsToReturn == TimestampsToReturn.Neither)
                    {
                        return StatusCodes.BadTimestampNotSupported;
                    }
                }

                // check if calling user has permission to history read the node.
                if (operationHandle.NodeHandle.UserAccessManager != null)
                {
                    if (!operationHandle.NodeHandle.UserAccessManager.HasAccess(
                        transaction.Context,
                        operationHandle.NodeHandle,
                        UserAccessMask.ReadDataHistory))
                    {
                        return StatusCodes.BadUserAccessDenied;
                    }
                }

                // details is used without a null check, so the transaction's Details must be a
                // ReadProcessedDetails.
                ReadProcessedDetails details = transaction.Details as ReadProcessedDetails;

                // A zero-length time range is rejected with BadInvalidArgument before any read is
                // attempted.
                if (details.StartTime == details.EndTime)
                {
                    return StatusCodes.BadInvalidArgument;
                }

                // do immediate read.
                HistoryReadResult result = HistoryReadProcessed(
                    transaction.Context,
                    transaction.Details as ReadProcessedDetails,
                    operationHandle.NodeHandle,
                    transaction.TimestampsToReturn,
                    details.AggregateType[operationHandle.Index],
                    valueToRead.IndexRange,
                    valueToRead.DataEncoding,
                    ref continuationPoint);

                // A deferred result is queued as in BeginHistoryReadRaw. The aggregate id is not
                // queued, so the batch overload must read it again from the details.
                if (result == null)
                {
                    // prepare for async completion if result was not returned.
                    transaction.HistoryDataHandles.Add(operationHandle);
                    transaction.Add(valueToRead);
                    transaction.Add(continuationPoint);
                    return StatusCodes.Good;
                }

                // save an updated continuation point.
                if (continuationPoint != null)
                {
                    result.ContinuationPoint = SaveContinuationPoint(transaction.Context, continuationPoint);
                }

                // return immediate result.
                ((HistoryReadDataCompleteEventHandler)transaction.Callback)(operationHandle, transaction.CallbackData, result, false);
                return StatusCodes.Good;
            }
            finally
            {
                if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("<= BaseNodeManager.BeginHistoryReadData()");
                }
            }
        }

        /// <summary>
        /// Returns the processed history data.
        /// </summary>

        protected virtual HistoryReadResult HistoryReadProcessed(
            RequestContext context,
            ReadProcessedDetails details,
            HistoryDataHandle nodeHandle,
            TimestampsToReturn timestampsToReturn,
            NodeId aggregateId,
            string indexRange,
            QualifiedName dataEncoding,
            ref HistoryContinuationPoint continuationPoint)
        {
            if (TraceBase<TraceServerInternalModuleInfo>.IncludeData)
            {
                TraceBase<TraceServerInternalModuleInfo>.Data("=> BaseNodeManager.HistoryDataReadProcessed(NodeId={0})", nodeHandle.NodeId);
            }

            try
            {
                HistoryReadResult result = new HistoryReadResult();

                // The same time-range rule is enforced here, so a call that does not come through
                // BeginHistoryReadProcessed also gets BadInvalidArgument.
                if (details.StartTime == details.EndTime)
                {
                    result.StatusCode = StatusCodes.BadInvalidArgument;
                    return result;
                }

                HistoryDataReadProcessedContinuationPoint continuationPoint2 = null;

                // A resumed read must carry a HistoryDataReadProcessedContinuationPoint, whose
                // Reader and Calculator keep their state from the last page.
                if (continuationPoint != null)
                {
                    continuationPoint2 = continuationPoint as HistoryDataReadProcessedContinuationPoint;

                    if (continuationPoint2 == null)
                    {
                        return new HistoryReadResult { StatusCode = StatusCodes.BadContinuationPointInvalid };
                    }

                    // Cleared so a non-null value after the loops means only that this call filled
                    // a page.
                    continuationPoint = null;
                }
                else
                {
                    continuationPoint2 = CreateHistoryContinuationPoint(
                       context,
                       details,
                       nodeHandle,
                       timestampsToReturn,
                       indexRange,
                       dataEncoding,
                       aggregateId
                   );

                    if (continuationPoint2 == null)
                    {
                        return new HistoryReadResult { StatusCode = StatusCodes.BadHistoryOperationUnsupported };
                    }
                }

                // Processed reads always return plain HistoryData; there is no modified mode here.
                HistoryData historyData = new HistoryData();

                DataValue rawValue = null;
                DataValue processedData = null;

                // start retrieving the raw data
                while (continuationPoint2.Reader.Next())
                {
                    // get the value.
                    rawValue = continuationPoint2.Reader.GetValue();

                    // check if at the end of the history.
                    if (rawValue == null)
                    {
                        // End of raw history: leaving the loop lets the final-value pass below
                        // flush the intervals still open in the calculator.
                        break;
                    }

                    // a bound the reader did not find is no raw data for the aggregate.
                    if (rawValue.StatusCode == StatusCodes.BadBoundNotFound)
                    {
                        // Raw values carrying BadBoundNotFound are skipped and never reach the
                        // calculator.
                        continue;
                    }

                    // apply the raw data to the aggregate
                    continuationPoint2.Calculator.QueueRawValue(rawValue);

                    // calculate processed data
                    processedData = continuationPoint2.Calculator.GetProcessedValue(false);

                    // if processedData != null, this is a processed result for the aggregate
                    while (processedData != null)
                    {
                        // apply the index range and encoding.
                        if (processedData.StatusCode.IsGood() && continuationPoint2.ApplyIndexRangeAndEncoding)
                        {
                            // GetProcessedValue(false) returns results only for intervals the
                            // queued raw data has completed. One raw value can close several
                            // intervals, hence the inner loop.
                            processedData = ApplyIndexRangeAndEncoding(processedData, continuationPoint2.IndexRange, continuationPoint2.DataEncoding);
                        }

                        // save history value.
                        historyData.DataValues.Add(processedData);

                        // check if the server has reached the point in the set of results where the client requested
                        // a continuation point.
                        if (historyData.DataValues.Count >= Server.SessionManager.SessionLimits.MaxHistoryDataValuesPerRead)
                        {
                            // At the page limit the calculator still holds its pending state. The
                            // outer loop is also left, so the final-value pass is skipped and the
                            // next call resumes from the same reader and calculator.
                            continuationPoint = continuationPoint2;
                            break;
                        }

                        processedData = continuationPoint2.Calculator.GetProcessedValue(false);
                    }

                    // This break lets the inner loop's limit end the outer raw-value loop as well.
                    if (continuationPoint != null)
                    {
                        break;
                    }
                }

                // calculate final value
                processedData = (continuationPoint == null) ? continuationPoint2.Calculator.GetProcessedValue(true) : null;

                // The final pass runs only when the raw data ran out without filling a page.
                // GetProcessedValue(true) then also returns intervals that have only partial data.
                while (processedData != null)
                {
                    // apply the index range and encoding.
                    if (processedData.StatusCode.IsGood() && continuationPoint2.ApplyIndexRangeAndEncoding)
                    {
                        processedData = ApplyIndexRangeAndEncoding(processedData, continuationPoint2.IndexRange, continuationPoint2.DataEncoding);
                    }

                    // remove timestamps if required.
                    processedData = RemoveTimestampsIfRequired(processedData, timestampsToReturn);

                    // save final history value.
                    historyData.DataValues.Add(processedData);

                    // check if the server has reached the point in the set of results where
                    // the client requested a continuation point.
                    if (historyData.DataValues.Count >= Server.SessionManager.SessionLimits.MaxHistoryDataValuesPerRead)
                    {
                        // If the flush itself fills the page, the point is returned. The next call
                        // finds the reader exhausted and continues flushing the remaining
                        // intervals.
                        continuationPoint = continuationPoint2;
                        break;
                    }

                    // Loops until the calculator has no more results, so every interval up to the
                    // end time is emitted across one or more pages.
                    processedData = continuationPoint2.Calculator.GetProcessedValue(true);
                }

                // encode and return data.
                result.HistoryData = new ExtensionObject(historyData);
                return result;
            }
            catch (Exception e)
            {
                // As in the raw read, an exception is turned into a bad status in the result and
                // is not rethrown.
                return new HistoryReadResult { StatusCode = new StatusCode(e) };
            }
            finally
            {
                if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("<= BaseNodeManager.HistoryDataReadProcessed()");
                }
            }
        }
    }
}
