using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    /// <summary>
    /// Lets the server and its node managers read, write, browse and translate in the server's own
    /// address space, through the node managers that own the nodes, without a session.
    /// </summary>
    public class ServerInternalClient
    {
        #region Constructors
        /// <summary>
        /// Initializes the object.
        /// </summary>
        public ServerInternalClient(ServerManager server)
        {
            // The server is required because every lookup goes through its RootNodeManager.
            if (server == null) throw new ArgumentNullException(nameof(server));
            m_server = server;
        }
        #endregion

        #region Metadata
        /// <summary>
        /// Returns the requested metadata of a node; null if the node is unknown, not of the node
        /// classes in the filter, or not accessible.
        /// </summary>
        public NodeMetadata GetNodeMetadata(RequestContext context, NodeId nodeId, NodeMetadataMask fieldsToReturn, NodeClass nodeClassFilter)
        {
            BrowseHandle handle = GetBrowseHandle(context, nodeId);

            if (handle == null)
            {
                return null;
            }

            return GetNodeMetadata(context, handle, fieldsToReturn, nodeClassFilter);
        }

        /// <summary>
        /// Returns the requested metadata of the node a handle refers to.
        /// </summary>
        public NodeMetadata GetNodeMetadata(RequestContext context, HandleBase handle, NodeMetadataMask fieldsToReturn)
        {
            if (handle == null)
            {
                return null;
            }

            BrowseHandle browseHandle = handle as BrowseHandle;

            // An attribute handle carries the browse handle of its node. Other handles fall back
            // to a lookup by NodeId.
            if (browseHandle == null && handle is NodeAttributeHandle)
            {
                browseHandle = ((NodeAttributeHandle)handle).BrowseHandle;
            }

            if (browseHandle == null)
            {
                browseHandle = GetBrowseHandle(context, handle.NodeId);
            }

            if (browseHandle == null)
            {
                return null;
            }

            // NodeClass.Unspecified is passed as the class filter.
            return GetNodeMetadata(context, browseHandle, fieldsToReturn, NodeClass.Unspecified);
        }

        /// <summary>
        /// Returns a copy of a node with its attributes; null if it is unknown or not of the expected class.
        /// </summary>
        public Node GetNodeAttributes(RequestContext context, NodeId nodeId, NodeClass expectedNodeClass)
        {
            BrowseHandle handle = GetBrowseHandle(context, nodeId);
            // Managers that are not IAdvancedNodeManager give null, the same as an unknown node.
            IAdvancedNodeManager manager = (handle != null) ? handle.NodeManager as IAdvancedNodeManager : null;

            if (manager == null)
            {
                return null;
            }

            return manager.GetNodeAttributes(context, handle, expectedNodeClass);
        }

        private NodeMetadata GetNodeMetadata(RequestContext context, BrowseHandle handle, NodeMetadataMask fieldsToReturn, NodeClass nodeClassFilter)
        {
            // handle must not be null here; the public overloads check it first.
            IAdvancedNodeManager manager = handle.NodeManager as IAdvancedNodeManager;

            if (manager == null)
            {
                return null;
            }

            return manager.GetNodeMetadata(context, handle, fieldsToReturn, nodeClassFilter);
        }
        #endregion

        #region Read
        /// <summary>
        /// Reads an attribute; the default value if the node is unknown, the read fails or the value has another type.
        /// </summary>
        public T ReadAttribute<T>(RequestContext context, NodeId nodeId, uint attributeId, T defaultValue = default(T))
        {
            DataValue value = ReadAttribute(context, nodeId, attributeId);

            // Only Bad statuses fall back to the default; Uncertain values are still converted.
            if (value == null || StatusCode.IsBad(value.StatusCode))
            {
                return defaultValue;
            }

            return ConvertValue(value.Value, defaultValue);
        }

        /// <summary>
        /// Reads the value of a component (child with the browse name) of a node.
        /// </summary>
        public T ReadValue<T>(RequestContext context, NodeId nodeId, QualifiedName componentName, T defaultValue = default(T))
        {
            NodeAttributeHandle handle = GetNodeHandle(context, nodeId, Attributes.Value);
            IAdvancedNodeManager manager = (handle != null) ? handle.NodeManager as IAdvancedNodeManager : null;

            if (manager == null)
            {
                return defaultValue;
            }

            return manager.ReadValue(context, handle, componentName, defaultValue);
        }

        /// <summary>
        /// Reads the value of the node at the end of a browse path starting at a node.
        /// </summary>
        public T ReadValue<T>(RequestContext context, NodeId nodeId, QualifiedName[] browsePath, T defaultValue = default(T))
        {
            NodeAttributeHandle handle = GetNodeHandle(context, nodeId, Attributes.Value);
            IAdvancedNodeManager manager = (handle != null) ? handle.NodeManager as IAdvancedNodeManager : null;

            if (manager == null)
            {
                return defaultValue;
            }

            return manager.ReadValue(context, handle, browsePath, defaultValue);
        }

        /// <summary>
        /// Reads a list of attributes.
        /// </summary>
        public DataValueCollection Read(RequestContext context, TimestampsToReturn timestampsToReturn, ReadValueIdCollection nodesToRead)
        {
            DataValueCollection results = new DataValueCollection();

            if (nodesToRead == null)
            {
                return results;
            }

            foreach (ReadValueId nodeToRead in nodesToRead)
            {
                // A null from ReadAttribute becomes BadNodeIdUnknown, so every entry gets a
                // result, in input order.
                DataValue value = ReadAttribute(context, nodeToRead.NodeId, nodeToRead.AttributeId) ?? new DataValue(StatusCodes.BadNodeIdUnknown);

                // With Both, values keep both timestamps and no filter is applied.
                if (timestampsToReturn != TimestampsToReturn.Both)
                {
                    value.ApplyTimestampFilter(timestampsToReturn);
                }

                results.Add(value);
            }

            return results;
        }

        /// <summary>
        /// A failed lookup is returned as a DataValue carrying its status, never as null.
        /// </summary>
        private DataValue ReadAttribute(RequestContext context, NodeId nodeId, uint attributeId)
        {
            NodeAttributeHandle handle = null;
            StatusCode error = m_server.RootNodeManager.GetNodeHandle(context, nodeId, attributeId, out handle);

            if (StatusCode.IsBad(error))
            {
                return new DataValue(error);
            }

            IAdvancedNodeManager manager = handle.NodeManager as IAdvancedNodeManager;

            if (manager == null)
            {
                return new DataValue(StatusCodes.BadNotSupported);
            }

            return manager.ReadAttribute(context, handle);
        }
        #endregion

        #region Write
        /// <summary>
        /// Writes an attribute.
        /// </summary>
        public StatusCode WriteAttribute(RequestContext context, NodeId nodeId, uint attributeId, Variant value)
        {
            NodeAttributeHandle handle = null;
            StatusCode error = m_server.RootNodeManager.GetNodeHandle(context, nodeId, attributeId, out handle);

            if (StatusCode.IsBad(error))
            {
                return error;
            }

            IAdvancedNodeManager manager = handle.NodeManager as IAdvancedNodeManager;
            // A null result from WriteAttribute means the node manager leaves the write to the
            // transaction below. Managers that are not IAdvancedNodeManager always take that path.
            StatusCode? result = (manager != null) ? manager.WriteAttribute(context, handle, value) : null;

            if (result != null)
            {
                return result.Value;
            }

            // the node manager writes this node in a write transaction.
            return WriteInTransaction(context, handle, new WriteValue() { NodeId = nodeId, AttributeId = attributeId, Value = new DataValue() { WrappedValue = value } });
        }

        /// <summary>
        /// Writes a value through a write transaction of the node's I/O manager and waits for the result.
        /// </summary>
        private StatusCode WriteInTransaction(RequestContext context, NodeAttributeHandle handle, WriteValue nodeToWrite)
        {
            WriteCompletion completion = new WriteCompletion();
            TransactionHandle transaction = null;

            // A transaction of a single operation at index 0; a write needs no timestamps.
            StatusCode error = handle.IOManager.BeginDataTransaction(context, 1, 0, TimestampsToReturn.Neither, TransactionType.Write, new WriteCompleteEventHandler(OnWriteComplete), completion, out transaction);

            if (StatusCode.IsBad(error))
            {
                return error;
            }

            error = handle.IOManager.BeginWrite(new NodeAttributeOperationHandle(handle) { Index = 0, Transaction = transaction }, nodeToWrite);

            if (StatusCode.IsBad(error))
            {
                // The transaction is finished even when the write could not be queued, so it is
                // not left open.
                handle.IOManager.FinishDataTransaction(transaction);
                return error;
            }

            handle.IOManager.FinishDataTransaction(transaction);

            // The wait comes after FinishDataTransaction, once the write has been handed to the
            // manager with its transaction.
            if (!completion.Wait(context))
            {
                return StatusCodes.BadTimeout;
            }

            return completion.Result;
        }

        private static void OnWriteComplete(NodeAttributeOperationHandle operationHandle, object callbackData, StatusCode result, bool doNotBlockThread)
        {
            WriteCompletion completion = (WriteCompletion)callbackData;
            completion.Result = result;
            completion.Set();
        }

        /// <summary>
        /// Writes the value of a component (child with the browse name) of a node.
        /// </summary>
        public StatusCode WriteValue(RequestContext context, NodeId nodeId, QualifiedName componentName, Variant value)
        {
            NodeAttributeHandle handle = null;
            StatusCode error = m_server.RootNodeManager.GetNodeHandle(context, nodeId, Attributes.Value, out handle);

            if (StatusCode.IsBad(error))
            {
                return error;
            }

            IAdvancedNodeManager manager = handle.NodeManager as IAdvancedNodeManager;

            if (manager == null)
            {
                return StatusCodes.BadNotSupported;
            }

            return manager.WriteValue(context, handle, componentName, value);
        }

        /// <summary>
        /// Writes a list of values; one result per value.
        /// </summary>
        public StatusCodeCollection Write(RequestContext context, IList<WriteValue> nodesToWrite)
        {
            StatusCodeCollection results = new StatusCodeCollection();

            if (nodesToWrite == null)
            {
                return results;
            }

            foreach (WriteValue nodeToWrite in nodesToWrite)
            {
                // A WriteValue without a Value writes Variant.Null. Results come back one per
                // entry, in input order.
                Variant value = (nodeToWrite.Value != null) ? nodeToWrite.Value.WrappedValue : Variant.Null;
                results.Add(WriteAttribute(context, nodeToWrite.NodeId, nodeToWrite.AttributeId, value));
            }

            return results;
        }
        #endregion

        #region Browse
        /// <summary>
        /// Returns all references of a node that match the description (all pages).
        /// </summary>
        public ReferenceDescriptionCollection Browse(RequestContext context, ViewHandle view, BrowseDescription nodeToBrowse)
        {
            ReferenceDescriptionCollection results = new ReferenceDescriptionCollection();
            ViewHandle viewHandle = view;
            BrowseHandle handle = null;

            // nodeToBrowse must not be null. An unknown node gives an empty collection.
            if (StatusCode.IsBad(m_server.RootNodeManager.GetBrowseHandle(context, viewHandle, nodeToBrowse.NodeId, out handle)))
            {
                return results;
            }

            // MaxReferencesPerNode 0 sets no per-page limit. The loop still follows continuation
            // points until none is returned.
            ContinuationPoint continuationPoint = new ContinuationPoint()
            {
                NodeManager = handle.NodeManager,
                NodeToBrowse = handle,
                ViewToBrowse = viewHandle,
                Settings = nodeToBrowse,
                MaxReferencesPerNode = 0
            };

            while (continuationPoint != null)
            {
                ContinuationPoint next = null;
                StatusCode error = BeginBrowse(context, new BrowseOperationHandle(handle, viewHandle), continuationPoint, results, out next);

                // On error, references from earlier pages stay in results and the error itself is
                // not reported.
                if (StatusCode.IsBad(error))
                {
                    break;
                }

                continuationPoint = next;
            }

            return results;
        }

        /// <summary>
        /// Browses the references that another node manager holds for a node (cross references);
        /// without a node manager, the manager that owns the node browses it (one page).
        /// </summary>
        public StatusCode Browse(
            RequestContext context,
            ViewHandle view,
            uint maxReferencesPerNode,
            BrowseDescription nodeToBrowse,
            INodeManager nodeManager,
            List<ReferenceDescription> results,
            out ContinuationPoint continuationPoint)
        {
            continuationPoint = null;

            BrowseHandle handle = null;

            if (nodeManager == null)
            {
                // no manager given: the manager that owns the node browses it.
                StatusCode status = m_server.RootNodeManager.GetBrowseHandle(context, view, nodeToBrowse.NodeId, out handle);

                if (StatusCode.IsBad(status))
                {
                    return status;
                }

                nodeManager = handle.NodeManager;
            }
            else
            {
                // the handle is owned by the caller's manager, so the other manager browses its cross references.
                handle = new BrowseHandle(nodeManager, null, nodeToBrowse.NodeId);
            }

            // NodeManager stays null because the manager to call is passed to BeginBrowse. For
            // cross references that is the caller's manager, not the node's owner.
            // StartingReferenceCount records how many references results held before this call.
            ContinuationPoint start = new ContinuationPoint()
            {
                NodeManager = null,
                NodeToBrowse = handle,
                ViewToBrowse = view,
                Settings = nodeToBrowse,
                MaxReferencesPerNode = maxReferencesPerNode,
                StartingReferenceCount = (uint)results.Count
            };

            ContinuationPoint next = null;
            StatusCode error = BeginBrowse(context, new BrowseOperationHandle(handle, view), start, results, out next, nodeManager);

            // A continuation point is handed out only when the browse returned Good.
            if (StatusCode.IsGood(error))
            {
                continuationPoint = next;
            }

            return error;
        }

        /// <summary>
        /// Continues a browse started by <see cref="Browse(RequestContext, ViewHandle, uint, BrowseDescription, INodeManager, List{ReferenceDescription}, out ContinuationPoint)"/>.
        /// </summary>
        public StatusCode BrowseNext(
            RequestContext context,
            ContinuationPoint continuationPoint,
            List<ReferenceDescription> results,
            out ContinuationPoint nextContinuationPoint)
        {
            nextContinuationPoint = null;

            if (continuationPoint == null || continuationPoint.NodeToBrowse == null)
            {
                return StatusCodes.BadContinuationPointInvalid;
            }

            // The count is reset because results may have grown since the previous page.
            continuationPoint.StartingReferenceCount = (uint)results.Count;

            // This calls the manager stored in the handle; for cross references that is the
            // manager given to Browse.
            return BeginBrowse(
                context,
                new BrowseOperationHandle(continuationPoint.NodeToBrowse, continuationPoint.ViewToBrowse),
                continuationPoint,
                results,
                out nextContinuationPoint,
                continuationPoint.NodeToBrowse.NodeManager);
        }

        /// <summary>
        /// Runs one browse call on a node manager and waits for its result.
        /// </summary>
        private StatusCode BeginBrowse(
            RequestContext context,
            BrowseOperationHandle operation,
            ContinuationPoint continuationPoint,
            List<ReferenceDescription> results,
            out ContinuationPoint next,
            INodeManager nodeManager = null)
        {
            next = null;

            // Without an explicit manager, the manager that owns the node browses it.
            if (nodeManager == null)
            {
                nodeManager = operation.BrowseHandle.NodeManager;
            }

            BrowseCompletion completion = new BrowseCompletion();

            StatusCode error = nodeManager.BeginBrowse(context, operation, continuationPoint, false, new BrowseCompletedEventHandler(OnBrowseComplete), completion);

            if (StatusCode.IsBad(error))
            {
                return error;
            }

            if (!completion.Wait(context))
            {
                return StatusCodes.BadTimeout;
            }

            // A null result counts as success with no references.
            if (completion.Result != null)
            {
                if (StatusCode.IsBad(completion.Result.StatusCode))
                {
                    return completion.Result.StatusCode;
                }

                if (completion.Result.References != null)
                {
                    results.AddRange(completion.Result.References);
                }
            }

            next = completion.ContinuationPoint;
            return StatusCodes.Good;
        }

        private static void OnBrowseComplete(BrowseOperationHandle operationHandle, object callbackData, BrowseResult browseResult, ContinuationPoint continuationPoint, bool doNotBlockThread)
        {
            BrowseCompletion completion = (BrowseCompletion)callbackData;
            completion.Result = browseResult;
            completion.ContinuationPoint = continuationPoint;
            completion.Set();
        }
        #endregion

        #region Translate
        /// <summary>
        /// Follows a relative path from a node, starting at the element with the given index, and
        /// adds the targets found to the result.
        /// </summary>
        public StatusCode Translate(RequestContext context, NodeId startingNode, RelativePath relativePath, uint index, BrowsePathResult result)
        {
            if (result == null) throw new ArgumentNullException(nameof(result));

            BrowseHandle handle = null;
            StatusCode error = m_server.RootNodeManager.GetBrowseHandle(context, null, startingNode, out handle);

            if (StatusCode.IsBad(error))
            {
                // A failed lookup does not overwrite the status of a result that already holds
                // targets.
                if (result.Targets.Count == 0)
                {
                    result.StatusCode = error;
                }

                return error;
            }

            TranslateCompletion completion = new TranslateCompletion();

            error = handle.NodeManager.BeginTranslate(
                context,
                new BrowseOperationHandle(handle, null),
                relativePath,
                index,
                new TranslateCompletedEventHandler(OnTranslateComplete),
                completion);

            if (StatusCode.IsBad(error))
            {
                return error;
            }

            if (!completion.Wait(context))
            {
                return StatusCodes.BadTimeout;
            }

            BrowsePathResult found = completion.Result;

            if (found != null)
            {
                if (found.Targets != null)
                {
                    result.Targets.AddRange(found.Targets);
                }

                // While the result has no targets, the status of this step becomes its status.
                // Once targets exist, a bad status is reset to Good, so a partial match counts as
                // found. Example: 2 targets from an earlier call plus BadNoMatch here leaves 2
                // targets and a Good status.
                if (result.Targets.Count == 0)
                {
                    result.StatusCode = found.StatusCode;
                }
                else if (StatusCode.IsBad(result.StatusCode))
                {
                    result.StatusCode = StatusCodes.Good;
                }
            }

            // Good only means the translate ran; the outcome of the match is in result.StatusCode.
            return StatusCodes.Good;
        }

        private static void OnTranslateComplete(BrowseOperationHandle operationHandle, object callbackData, BrowsePathResult browseResult, bool doNotBlockThread)
        {
            TranslateCompletion completion = (TranslateCompletion)callbackData;
            completion.Result = browseResult;
            completion.Set();
        }
        #endregion

        #region Monitored Items
        /// <summary>
        /// Starts monitoring attributes; each value change goes to the item's callback. The results
        /// carry the id used to stop the monitoring.
        /// </summary>
        public List<MonitoredItemCreateResult> CreateDataMonitoredItems(RequestContext context, IList<InternalClientFullDataMonitoredItem> itemsToCreate)
        {
            // itemsToCreate must not be null. An empty list returns an empty list without waiting.
            List<MonitoredItemCreateResult> results = new List<MonitoredItemCreateResult>();
            Dictionary<IIOManager, TransactionHandle> transactions = new Dictionary<IIOManager, TransactionHandle>();
            MonitoringCompletion completion = new MonitoringCompletion(itemsToCreate.Count);

            for (int ii = 0; ii < itemsToCreate.Count; ii++)
            {
                InternalClientFullDataMonitoredItem item = itemsToCreate[ii];
                uint monitoredItemId = m_server.NextUniqueId;
                // Each id from NextUniqueId is both the returned MonitoredItemId and the
                // ClientHandle carried in every notification.
                results.Add(new MonitoredItemCreateResult() { MonitoredItemId = monitoredItemId, StatusCode = StatusCodes.BadNodeIdUnknown });

                NodeAttributeHandle handle = null;
                StatusCode error = m_server.RootNodeManager.GetNodeHandle(context, item.NodeId, item.AttributeId, out handle);
                TransactionHandle transaction = null;

                // One transaction per I/O manager, shared by every item that manager owns. It is
                // sized to the whole list because any number of the items may land on it.
                if (StatusCode.IsGood(error) && !transactions.TryGetValue(handle.IOManager, out transaction))
                {
                    error = handle.IOManager.BeginDataTransaction(context, (uint)itemsToCreate.Count, 0, TimestampsToReturn.Both, TransactionType.CreateMonitoredItems, new StartDataMonitoringCompleteEventHandler(OnStartDataMonitoringComplete), completion, out transaction);

                    if (StatusCode.IsGood(error))
                    {
                        transactions.Add(handle.IOManager, transaction);
                    }
                }

                if (StatusCode.IsGood(error))
                {
                    MonitoredItemCreateRequest request = new MonitoredItemCreateRequest()
                    {
                        ItemToMonitor = new ReadValueId() { NodeId = item.NodeId, AttributeId = item.AttributeId, IndexRange = item.IndexRange },
                        MonitoringMode = MonitoringMode.Reporting,
                        RequestedParameters = new MonitoringParameters()
                        {
                            ClientHandle = monitoredItemId,
                            SamplingInterval = item.SamplingInterval,
                            QueueSize = item.QueueSize,
                            DiscardOldest = item.DiscardOldest,
                            Filter = (item.Filter != null) ? new ExtensionObject(item.Filter) : null
                        }
                    };

                    // item and monitoredItemId are declared inside the loop, so each callback
                    // captures the values of its own item.
                    DataChangeEventHandler callback = (RequestContext ctx, MonitoredItemHandle itemHandle, DataValue value, bool doNotBlockThread) =>
                    {
                        item.Callback?.Invoke(ctx, itemHandle, new MonitoredItemNotification() { ClientHandle = monitoredItemId, Value = value }, item.CallbackData);
                    };

                    // Index ties the manager's callback to this item's slot in the completion and
                    // in results.
                    error = handle.IOManager.BeginStartDataMonitoring(new NodeAttributeOperationHandle(handle) { Index = ii, Transaction = transaction }, monitoredItemId, request, callback);
                }

                if (StatusCode.IsBad(error))
                {
                    results[ii].StatusCode = error;
                    completion.Done(ii, null, error);
                }
            }

            // Transactions are finished only after every item is queued, so each manager receives
            // all of its items in one transaction.
            foreach (KeyValuePair<IIOManager, TransactionHandle> entry in transactions)
            {
                entry.Key.FinishDataTransaction(entry.Value);
            }

            // The results are read afterwards whether or not every item has reported.
            completion.Wait(context);

            // Only items that started with a handle and a good status are registered, under the id
            // that DeleteDataMonitoredItems and DeleteEventMonitoredItems take.
            lock (m_monitoredItems)
            {
                for (int ii = 0; ii < results.Count; ii++)
                {
                    if (completion.Handles[ii] != null && StatusCode.IsGood(completion.Results[ii]))
                    {
                        m_monitoredItems[results[ii].MonitoredItemId] = completion.Handles[ii];
                    }

                    // The final status comes from the completion and replaces the BadNodeIdUnknown
                    // set when the entry was created.
                    results[ii].StatusCode = completion.Results[ii];
                }
            }

            return results;
        }

        /// <summary>
        /// Starts monitoring the events of notifiers; the selected fields of each event that passes
        /// the filter go to the item's callback.
        /// </summary>
        public List<MonitoredItemCreateResult> CreateEventMonitoredItems(RequestContext context, IList<InternalClientFullEventMonitoredItem> itemsToCreate)
        {
            // itemsToCreate must not be null. An empty list returns an empty list without waiting.
            List<MonitoredItemCreateResult> results = new List<MonitoredItemCreateResult>();
            Dictionary<IEventManager, TransactionHandle> transactions = new Dictionary<IEventManager, TransactionHandle>();
            MonitoringCompletion completion = new MonitoringCompletion(itemsToCreate.Count);

            for (int ii = 0; ii < itemsToCreate.Count; ii++)
            {
                InternalClientFullEventMonitoredItem item = itemsToCreate[ii];
                uint monitoredItemId = m_server.NextUniqueId;
                results.Add(new MonitoredItemCreateResult() { MonitoredItemId = monitoredItemId, StatusCode = StatusCodes.BadNodeIdUnknown });

                // A null filter becomes an empty EventFilter, which is then validated like any
                // other filter.
                EventFilter filter = item.Filter ?? new EventFilter();
                EventFilterResult filterResult = null;
                // The filter is validated before the notifier is looked up, so a bad filter fails
                // the item without touching any event manager.
                StatusCode error = m_server.FilterManager.ValidateFilter(context, filter, out filterResult);

                NotifierHandle handle = null;
                TransactionHandle transaction = null;

                if (StatusCode.IsGood(error))
                {
                    error = m_server.RootNodeManager.GetNotifierHandle(context, item.NodeId, out handle);
                }

                if (StatusCode.IsGood(error) && !transactions.TryGetValue(handle.EventManager, out transaction))
                {
                    error = handle.EventManager.BeginEventTransaction(context, (uint)itemsToCreate.Count, TransactionType.CreateMonitoredItems, new StartEventMonitoringCompleteEventHandler(OnStartEventMonitoringComplete), completion, out transaction);

                    if (StatusCode.IsGood(error))
                    {
                        transactions.Add(handle.EventManager, transaction);
                    }
                }

                if (StatusCode.IsGood(error))
                {
                    MonitoredItemCreateRequest request = new MonitoredItemCreateRequest()
                    {
                        ItemToMonitor = new ReadValueId() { NodeId = item.NodeId, AttributeId = Attributes.EventNotifier },
                        MonitoringMode = MonitoringMode.Reporting,
                        RequestedParameters = new MonitoringParameters()
                        {
                            ClientHandle = monitoredItemId,
                            QueueSize = item.QueueSize,
                            DiscardOldest = item.DiscardOldest,
                            Filter = new ExtensionObject(filter)
                        }
                    };

                    EventNotificationEventHandler callback = (RequestContext ctx, MonitoredItemHandle itemHandle, GenericEvent e, bool doNotBlockThread) =>
                    {
                        // The where clause is evaluated here for every event delivered. Events
                        // that fail it, and items without a callback, produce nothing.
                        if (item.Callback == null || !FilterManager.Evaluate(ctx, filter.WhereClause, e))
                        {
                            return;
                        }

                        EventFieldList fields = new EventFieldList() { ClientHandle = monitoredItemId };

                        // The event fields follow the order of SelectClauses, one entry per
                        // clause.
                        foreach (SimpleAttributeOperand clause in filter.SelectClauses)
                        {
                            fields.EventFields.Add(e.Get(clause));
                        }

                        item.Callback(ctx, itemHandle, fields, item.CallbackData);
                    };

                    error = handle.EventManager.BeginStartEventMonitoring(new NotifierOperationHandle(handle) { Index = ii, Transaction = transaction }, request, monitoredItemId, callback);
                }

                if (StatusCode.IsBad(error))
                {
                    completion.Done(ii, null, error);
                }
            }

            foreach (KeyValuePair<IEventManager, TransactionHandle> entry in transactions)
            {
                entry.Key.FinishEventTransaction(entry.Value);
            }

            completion.Wait(context);

            lock (m_monitoredItems)
            {
                for (int ii = 0; ii < results.Count; ii++)
                {
                    if (completion.Handles[ii] != null && StatusCode.IsGood(completion.Results[ii]))
                    {
                        m_monitoredItems[results[ii].MonitoredItemId] = completion.Handles[ii];
                    }

                    results[ii].StatusCode = completion.Results[ii];
                }
            }

            return results;
        }

        /// <summary>
        /// Stops monitoring attributes started with CreateDataMonitoredItems.
        /// </summary>
        public StatusCodeCollection DeleteDataMonitoredItems(RequestContext context, IList<uint> monitoredItemIds)
        {
            StatusCodeCollection results = new StatusCodeCollection();

            foreach (MonitoredItemHandle itemHandle in TakeMonitoredItems(monitoredItemIds, results))
            {
                IIOManager manager = (itemHandle != null && itemHandle.NodeHandle != null) ? itemHandle.NodeHandle.IOManager : null;

                // A handle without a manager has already been removed from the map and is simply
                // skipped.
                if (manager == null)
                {
                    continue;
                }

                MonitoringCompletion completion = new MonitoringCompletion(1);
                TransactionHandle transaction = null;

                if (StatusCode.IsGood(manager.BeginDataTransaction(context, 1, 0, TimestampsToReturn.Neither, TransactionType.DeleteMonitoredItems, new StopMonitoringCompleteEventHandler(OnStopMonitoringComplete), completion, out transaction)))
                {
                    manager.BeginStopDataMonitoring(new MonitoredItemOperationHandle(itemHandle) { Index = 0, Transaction = transaction });
                    manager.FinishDataTransaction(transaction);
                    // Stops run one at a time, each waiting for its own callback. The result of
                    // the wait is not reported.
                    completion.Wait(context);
                }
            }

            return results;
        }

        /// <summary>
        /// Stops monitoring events started with CreateEventMonitoredItems.
        /// </summary>
        public StatusCodeCollection DeleteEventMonitoredItems(RequestContext context, IList<uint> monitoredItemIds)
        {
            StatusCodeCollection results = new StatusCodeCollection();

            foreach (MonitoredItemHandle itemHandle in TakeMonitoredItems(monitoredItemIds, results))
            {
                IEventManager manager = (itemHandle != null && itemHandle.NotifierHandle != null) ? itemHandle.NotifierHandle.EventManager : null;

                if (manager == null)
                {
                    continue;
                }

                MonitoringCompletion completion = new MonitoringCompletion(1);
                TransactionHandle transaction = null;

                if (StatusCode.IsGood(manager.BeginEventTransaction(context, 1, TransactionType.DeleteMonitoredItems, new StopMonitoringCompleteEventHandler(OnStopMonitoringComplete), completion, out transaction)))
                {
                    manager.BeginStopEventMonitoring(new MonitoredItemOperationHandle(itemHandle) { Index = 0, Transaction = transaction });
                    manager.FinishEventTransaction(transaction);
                    completion.Wait(context);
                }
            }

            return results;
        }

        /// <summary>
        /// Results get one entry per id, in input order. The returned list holds only the handles
        /// that were found.
        /// </summary>
        private List<MonitoredItemHandle> TakeMonitoredItems(IList<uint> monitoredItemIds, StatusCodeCollection results)
        {
            List<MonitoredItemHandle> handles = new List<MonitoredItemHandle>();

            lock (m_monitoredItems)
            {
                foreach (uint id in monitoredItemIds)
                {
                    MonitoredItemHandle handle = null;

                    // The id is removed before monitoring is stopped. A second delete, or a repeat
                    // of the id within the same list, therefore gets BadMonitoredItemIdInvalid.
                    // Good here only means the id was known; the outcome of the stop is not
                    // reported.
                    if (m_monitoredItems.TryGetValue(id, out handle))
                    {
                        m_monitoredItems.Remove(id);
                        handles.Add(handle);
                        results.Add(StatusCodes.Good);
                    }
                    else
                    {
                        results.Add(StatusCodes.BadMonitoredItemIdInvalid);
                    }
                }
            }

            return handles;
        }

        /// <summary>
        /// A null result is reported as BadInternalError so that the slot still counts toward
        /// completion.
        /// </summary>
        private static void OnStartDataMonitoringComplete(NodeAttributeOperationHandle operationHandle, object callbackData, MonitoredItemHandle itemHandle, DataMonitoringResult result, bool doNotBlockThread)
        {
            ((MonitoringCompletion)callbackData).Done(operationHandle.Index, itemHandle, (result != null) ? result.StatusCode : new StatusCode(StatusCodes.BadInternalError));
        }

        private static void OnStartEventMonitoringComplete(NotifierOperationHandle operationHandle, object callbackData, MonitoredItemHandle itemHandle, EventMonitoringResult result, bool doNotBlockThread)
        {
            ((MonitoringCompletion)callbackData).Done(operationHandle.Index, itemHandle, (result != null) ? result.StatusCode : new StatusCode(StatusCodes.BadInternalError));
        }

        /// <summary>
        /// Stopping uses a completion of one, so the index is always 0.
        /// </summary>
        private static void OnStopMonitoringComplete(MonitoredItemOperationHandle operationHandle, object callbackData, StatusCode result, bool doNotBlockThread)
        {
            ((MonitoringCompletion)callbackData).Done(0, null, result);
        }
        #endregion

        #region Value Conversion
        /// <summary>
        /// Converts a value read from a node to the type a caller asks for: the value itself, the body
        /// of an extension object, arrays of extension object bodies, enumerations from integers and
        /// numbers between numeric types; otherwise the default.
        /// </summary>
        internal static T ConvertValue<T>(object value, T defaultValue)
        {
            if (value == null)
            {
                return defaultValue;
            }

            // The exact type is checked first, so a value that already fits is never converted.
            if (value is T)
            {
                return (T)value;
            }

            ExtensionObject extension = value as ExtensionObject;

            if (extension != null)
            {
                // An extension object yields only its body, and only when the body already has
                // type T; no numeric conversion is tried on it.
                return (extension.Body is T) ? (T)extension.Body : defaultValue;
            }

            Type targetType = typeof(T);

            if (targetType.IsArray && value is Array)
            {
                Type elementType = targetType.GetElementType();
                Array source = (Array)value;
                Array target = Array.CreateInstance(elementType, source.Length);

                for (int ii = 0; ii < source.Length; ii++)
                {
                    object element = source.GetValue(ii);

                    // Elements wrapped in extension objects are unwrapped and null elements are
                    // kept. Any other element of the wrong type rejects the whole array.
                    if (element is ExtensionObject)
                    {
                        element = ((ExtensionObject)element).Body;
                    }

                    if (element != null && !elementType.IsInstanceOfType(element))
                    {
                        return defaultValue;
                    }

                    target.SetValue(element, ii);
                }

                return (T)(object)target;
            }

            // Nullable targets convert to their underlying type. Example: int 5 with T = double?
            // gives 5.0.
            Type underlying = Nullable.GetUnderlyingType(targetType) ?? targetType;

            try
            {
                if (underlying.IsEnum)
                {
                    // Enum.ToObject takes integral values, so 2 gives the member with value 2. A
                    // string throws ArgumentException and yields the default.
                    return (T)Enum.ToObject(underlying, value);
                }

                if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(underlying))
                {
                    // The invariant culture keeps string parsing independent of the thread
                    // culture, so "1.5" becomes 1.5 as a double everywhere. An overflow, such as
                    // 300 to byte, yields the default.
                    return (T)Convert.ChangeType(value, underlying, System.Globalization.CultureInfo.InvariantCulture);
                }
            }
            catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException || e is ArgumentException)
            {
                return defaultValue;
            }

            return defaultValue;
        }
        #endregion

        #region Private Methods
        private BrowseHandle GetBrowseHandle(RequestContext context, NodeId nodeId)
        {
            BrowseHandle handle = null;

            // A null NodeId is rejected before any node manager is asked. The lookup uses no view.
            if (NodeId.IsNull(nodeId) || StatusCode.IsBad(m_server.RootNodeManager.GetBrowseHandle(context, null, nodeId, out handle)))
            {
                return null;
            }

            return handle;
        }

        private NodeAttributeHandle GetNodeHandle(RequestContext context, NodeId nodeId, uint attributeId)
        {
            NodeAttributeHandle handle = null;

            if (NodeId.IsNull(nodeId) || StatusCode.IsBad(m_server.RootNodeManager.GetNodeHandle(context, nodeId, attributeId, out handle)))
            {
                return null;
            }

            return handle;
        }
        #endregion

        #region Private Classes
        /// <summary>
        /// Waits for the callback of an operation a node manager may complete on another thread.
        /// </summary>
        private class Completion
        {
            public void Set()
            {
                m_done.Set();
            }

            /// <summary>
            /// Waits until the callback came or the request's deadline passed (a request without a
            /// deadline waits at most DefaultTimeout).
            /// </summary>
            public bool Wait(RequestContext context)
            {
                // A callback that ran synchronously inside the Begin call has already set the
                // event, so this returns true even when the deadline has passed.
                if (m_done.IsSet)
                {
                    return true;
                }

                long remaining = (context == null || context.OperationDeadline == Int64.MaxValue) ? DefaultTimeout : context.OperationDeadline - Utils.GetTickCount();

                // A deadline that has already passed gives remaining <= 0, so the call returns
                // false at once without waiting. Example: a deadline 400 ms ahead waits at most
                // 400 ms. A request with no context, or with the deadline Int64.MaxValue, waits at
                // most 60000 ms.
                return remaining > 0 && m_done.Wait(TimeSpan.FromMilliseconds(remaining));
            }

            /// <summary>
            /// How long (milliseconds) a request without a deadline waits for a node manager.
            /// </summary>
            private const long DefaultTimeout = 60000;

            private readonly ManualResetEventSlim m_done = new ManualResetEventSlim(false);
        }

        private class BrowseCompletion : Completion
        {
            public BrowseResult Result;
            public ContinuationPoint ContinuationPoint;
        }

        private class TranslateCompletion : Completion
        {
            public BrowsePathResult Result;
        }

        private class WriteCompletion : Completion
        {
            public StatusCode Result;
        }

        /// <summary>
        /// Collects the results of the monitored item operations of one call.
        /// </summary>
        private class MonitoringCompletion : Completion
        {
            public MonitoringCompletion(int count)
            {
                m_pending = count;
                Handles = new MonitoredItemHandle[count];
                Results = new StatusCode[count];

                // With no items no callback ever comes, so the event is set here and Wait returns
                // at once.
                if (count == 0)
                {
                    Set();
                }
            }

            public MonitoredItemHandle[] Handles { get; }
            public StatusCode[] Results { get; }

            public void Done(int index, MonitoredItemHandle handle, StatusCode result)
            {
                // Callbacks from several managers may report at the same time; the lock keeps the
                // counter and both arrays consistent.
                lock (Handles)
                {
                    if (index >= 0 && index < Handles.Length)
                    {
                        Handles[index] = handle;
                        Results[index] = result;
                    }

                    // Every index must be reported exactly once: by the caller when the item fails
                    // before it is queued, or by the manager's callback otherwise. A missing
                    // report leaves Wait to run until the deadline, and a second report releases
                    // it early. Indexes out of range still count toward the total.
                    if (--m_pending <= 0)
                    {
                        Set();
                    }
                }
            }

            private int m_pending;
        }
        #endregion

        #region Private Fields
        private readonly ServerManager m_server;
        /// <summary>
        /// Shared by data and event items and guarded by locking on itself.
        /// </summary>
        private readonly Dictionary<uint, MonitoredItemHandle> m_monitoredItems = new Dictionary<uint, MonitoredItemHandle>();
        #endregion
    }
}
