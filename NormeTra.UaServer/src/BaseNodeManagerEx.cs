using System;
using System.Collections.Generic;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    /// <summary>
    /// Offers extended implementation of <see cref="BaseNodeManager"/> with automatic monitoring management.
    /// </summary>
    public class BaseNodeManagerEx : BaseNodeManager
    {
        # region Private classes

        /// <summary>
        /// Handle for nodes supporting monitoring.
        /// </summary>
        class NodeAttributeHandleEx : NodeAttributeHandle
        {
            /// <summary>
            /// Copies the identity of an existing handle so the wrapper can stand in for it in
            /// every base class call.
            /// </summary>
            public NodeAttributeHandleEx(NodeAttributeHandle handle) :
                base(handle.IOManager, handle.NodeManager, handle.UserAccessManager, handle.NodeId, handle.AttributeId)
            {
                // Node data, type and user data are not constructor parameters, so they are copied
                // separately; without this the wrapper would lose them.
                NodeData = handle.NodeData;
                Type = handle.Type;
                UserData = handle.UserData;
            }
            /// <summary>
            /// Associated external data source.
            /// </summary>
            public ExternalDataSource DataSource { get; set; }
        }

        #endregion

        /// <summary>
        /// One data source per node and attribute pair, shared by every handle made for that pair
        /// so cached value and monitored items stay in one place; guarded by locking the
        /// dictionary.
        /// </summary>
        private readonly Dictionary<NodeAttributeId, ExternalDataSource> m_datasources;
        
        /// <summary>
        /// Initializes an node manager with the namespaces that it supports.
        /// </summary>
        /// <param name="namespaceUris">The namespace URIs that the node manager manages.</param>
        /// <param name="server">The <see cref="ServerManager"/> serving the node manager.</param>
        public BaseNodeManagerEx(ServerManager server, params string[] namespaceUris) : base(server, namespaceUris)
        {
            m_datasources = new Dictionary<NodeAttributeId, ExternalDataSource>();
        }

        #region Protected Methods

        /// <summary>
        /// Called when the sampling interval of a node attribute changes (start or subscription changed sampling interval).
        /// </summary>
        /// <param name="context">The request context.</param>
        /// <param name="nodeHandle">The node attribute handle.</param>
        /// <param name="oldSamplingInterval">The old sampling interval.</param>
        /// <param name="newSamplingInterval">The new sampling interval.</param>
        protected virtual void OnMonitoringChanged(RequestContext context, NodeAttributeHandle nodeHandle, double oldSamplingInterval, double newSamplingInterval) { }

        #endregion

        #region Public Methods

        /// <summary>
        /// Notifies the NodeManager that the value of a node attribute has changed.
        /// </summary>
        /// <param name="context">The request context.</param>
        /// <param name="nodeHandle">The node attribute handle.</param>
        /// <param name="dv">The new value.</param>
        protected virtual void ReportChange(RequestContext context, NodeAttributeHandle nodeHandle, DataValue dv)
        {
            // Only handles wrapped by GetNodeHandle carry a data source; other handles are ignored
            // and the change is dropped.
            var datasourcedh = nodeHandle as NodeAttributeHandleEx;
            if (datasourcedh == null || datasourcedh.DataSource == null) return;
            // Locking the source keeps the cached value and the monitored item array consistent
            // with concurrent start, modify, stop and mode changes.
            lock (datasourcedh.DataSource)
            {
                datasourcedh.DataSource.CachedValue = dv;
                ReportChange(context, datasourcedh, datasourcedh.DataSource.MonitoredItems, dv);
            }
        }

        /// <summary>
        /// Notifies the NodeManager that the status of a node attribute has changed.
        /// </summary>
        /// <param name="context">The request context.</param>
        /// <param name="nodeHandle">The node attribute handle.</param>
        /// <param name="status">The new status.</param>
        protected virtual void ReportStatusChange(RequestContext context, NodeAttributeHandle nodeHandle, StatusCode status)
        {
            var datasourcedh = nodeHandle as NodeAttributeHandleEx;
            if (datasourcedh == null || datasourcedh.DataSource == null) return;
            lock (datasourcedh.DataSource)
            {
                // A status-only change gets a fresh server timestamp and no value unless the
                // cached value is kept below.
                var dv = new DataValue() { StatusCode = status, ServerTimestamp = DateTime.UtcNow };
                // The last value and its source timestamp survive a good or uncertain status, but
                // a bad status drops the value.
                if (datasourcedh.DataSource.CachedValue != null && !status.IsBad())
                {
                    dv.WrappedValue = datasourcedh.DataSource.CachedValue.WrappedValue;
                    dv.SourceTimestamp = datasourcedh.DataSource.CachedValue.SourceTimestamp;
                }
                datasourcedh.DataSource.CachedValue = dv;
                ReportChange(context, datasourcedh, datasourcedh.DataSource.MonitoredItems, dv);
            }
        }

        /// <summary>
        /// Called with the source lock held, so the items array cannot be replaced while
        /// notifications go out.
        /// </summary>
        private void ReportChange(RequestContext context, NodeAttributeHandleEx nodeHandle, ExternalDataSourceMonitoredItem[] monitoredItems, DataValue dv)
        {
            if (monitoredItems == null) return;
            for (int i = 0; i < monitoredItems.Length; i++)
            {
                var monitoredItem = monitoredItems[i];
                // Disabled items stay registered but get no notifications.
                if (monitoredItem.MonitoringMode == MonitoringMode.Disabled) continue;
                var dv2 = dv;
                // Each item may ask for a different index range or encoding, so conversion is done
                // per item from the original value.
                if (!string.IsNullOrEmpty(monitoredItem.IndexRange) || !QualifiedName.IsNull(monitoredItem.DataEncoding))
                {
                    dv2 = ApplyIndexRangeAndEncoding(nodeHandle, dv2, monitoredItem.IndexRange, monitoredItem.DataEncoding);
                }
                monitoredItem.Callback(context, monitoredItem.ItemHandle, dv2, true);
            }
        }

        #endregion

        #region BaseNodeManager Members

        /// <summary>
        /// Checks whether a NodeAttributeHandle can be constructed for a node attribute and constructs the handle.
        /// If a NodeAttributeHandle can be constructed, the method returns a good status code and the NodeAttributeHandle.
        /// <para>
        /// If a NodeAttributeHandle cannot be constructed, the method returns a bad status code with one of the following values:
        /// Bad_UserAccessDenied, Bad_NodeIdUnknown, Bad_AttributeIdInvalid, Bad_IndexRangeInvalid.</para>
        /// </summary>
        /// <param name="context">The request context.</param>
        /// <param name="nodeId">The node id.</param>
        /// <param name="attributeId">The attribute id.</param>
        /// <param name="handle">The NodeAttributeHandle if a handle could be constructed.</param>
        public override StatusCode GetNodeHandle(RequestContext context, NodeId nodeId, uint attributeId, out NodeAttributeHandle handle)
        {
            var result = base.GetNodeHandle(context, nodeId, attributeId, out handle);
            // Only handles of type 4 get a data source; failures and other types are returned
            // unchanged. A null handle with a good status still falls through and gets a source.
            if (result.IsBad() || handle != null && handle.Type != 4u) return result;
            // Create the source if needed
            ExternalDataSource source = null;
            // Two callers asking for the same node and attribute at once must share one source, so
            // lookup and insert happen under one lock.
            lock (this.m_datasources)
            {
                var id = new NodeAttributeId(nodeId, attributeId);
                if (!this.m_datasources.TryGetValue(id, out source))
                {
                    this.m_datasources[id] = source = new ExternalDataSource();
                }
            }
            if (handle != null)
            {
                // Replaces the caller's handle with the wrapper that carries the shared source.
                handle = new NodeAttributeHandleEx(handle) { DataSource = source };
            }
            else
            {
                TraceBase<TraceServerModuleInfo>.Warning("NodeAttributeHandle is null");
            }

            return result;
        }

        /// <summary>
        /// Reads the current value, remaining time or status code from a data node.
        /// The attribute ids are described in the NodeAttributeId enumeration. Other attributes are not handled by
        /// this method.
        /// <para>Bad_UserAccessDenied, Bad_IndexRangeInvalid, Bad_IndexRangeNoData, Bad_DataEncodingUnsupported,</para>
        /// <para>Bad_DataEncodingInvalid and Bad_OutOfMemory should be caught by the NodeManager.</para>
        /// </summary>
        /// <param name="context">The request context.</param>
        /// <param name="nodeHandle">The node attribute handle.</param>
        /// <param name="indexRange">The index range of values to read.</param>
        /// <param name="dataEncoding">The encoding of the returned data.</param>
        protected override DataValue Read(RequestContext context, NodeAttributeHandle nodeHandle, string indexRange, QualifiedName dataEncoding)
        {
            var datasourcedh = nodeHandle as NodeAttributeHandleEx;
            if (datasourcedh == null || datasourcedh.DataSource == null) return base.Read(context, nodeHandle, indexRange, dataEncoding);
            var value = datasourcedh.DataSource.CachedValue;
            // Until a value has been reported, reads return BadWaitingForInitialData rather than
            // null.
            if (value == null) value = new DataValue() { StatusCode = StatusCodes.BadWaitingForInitialData, ServerTimestamp = DateTime.UtcNow };
            if (!string.IsNullOrEmpty(indexRange) || !QualifiedName.IsNull(dataEncoding))
            {
                value = ApplyIndexRangeAndEncoding(nodeHandle, value, indexRange, dataEncoding);
            }
            return value;
        }

        /// <summary>
        /// Starts monitoring a node attribute and requests notifications about data changes.
        /// The monitored items supported for each attribute id are described in the class description.
        /// </summary>
        /// <param name="context">The request context.</param>
        /// <param name="itemHandle">The monitored item handle.</param>
        /// <param name="settings">The settings of monitored item to create.</param>
        /// <param name="callback">The delegate for callbacks when monitored items produce notifications.</param>
        protected override DataMonitoringResult StartDataMonitoring(RequestContext context, MonitoredItemHandle itemHandle, MonitoredItemCreateRequest settings, DataChangeEventHandler callback)
        {
            var datasourcedh = itemHandle.NodeHandle as NodeAttributeHandleEx;
            if (datasourcedh == null) return base.StartDataMonitoring(context, itemHandle, settings, callback);
            // The read access check happens before validation so a denied user never adds a
            // monitored item.
            if (!HasAccess(context, datasourcedh, UserAccessMask.Read)) return new DataMonitoringResult() { StatusCode = StatusCodes.BadUserAccessDenied };
            // Validate values
            var result = Server.ValidateDataMonitoringRequest(context, itemHandle.NodeHandle, settings.ItemToMonitor, settings.RequestedParameters, null);
            if (result.StatusCode.IsBad()) return result;
            // Start monitoring
            var source = datasourcedh.DataSource;
            double minTime = 0;
            double oldMinTime = 0;
            lock (source)
            {
                // The old minimum is taken in the same lock as the change so the comparison below
                // sees a consistent pair.
                oldMinTime = source.GetMinSamplingInterval();
                minTime = source.StartMonitoring(itemHandle, settings.ItemToMonitor.IndexRange, settings.ItemToMonitor.DataEncoding, settings.RequestedParameters.SamplingInterval, settings.MonitoringMode, callback);
            }
            // Send first callback if mode is enabled
            if (settings.MonitoringMode != MonitoringMode.Disabled)
            {
                // The first notification is sent outside the lock, so a value reported meanwhile
                // may arrive before or after it.
                var dv = source.CachedValue;
                if (dv == null) dv = new DataValue() { StatusCode = StatusCodes.BadWaitingForInitialData, ServerTimestamp = DateTime.UtcNow };
                if (!string.IsNullOrEmpty(settings.ItemToMonitor.IndexRange) || !QualifiedName.IsNull(settings.ItemToMonitor.DataEncoding))
                {
                    dv = ApplyIndexRangeAndEncoding(datasourcedh, dv, settings.ItemToMonitor.IndexRange, settings.ItemToMonitor.DataEncoding);
                }
                callback(context, itemHandle, dv, true);
            }
            // Subclasses hear only of changes to the fastest requested interval; -1 means no
            // enabled item.
            if (oldMinTime != minTime) OnMonitoringChanged(context, datasourcedh, oldMinTime, minTime);
            return result;
        }

        /// <summary>
        /// Modifies the parameters used to monitor a node attribute.
        /// </summary>
        /// <param name="context">The request context.</param>
        /// <param name="itemHandle">The monitored item.</param>
        /// <param name="settings">The new requested parameters for the monitored item.</param>
        protected override DataMonitoringResult ModifyDataMonitoring(RequestContext context, MonitoredItemHandle itemHandle, MonitoredItemModifyRequest settings)
        {
            var datasourcedh = itemHandle.NodeHandle as NodeAttributeHandleEx;
            if (datasourcedh == null) return base.ModifyDataMonitoring(context, itemHandle, settings);
            // Validate values
            var result = Server.ValidateDataMonitoringRequest(context, itemHandle.NodeHandle, null, settings.RequestedParameters, null);
            if (result.StatusCode.IsBad()) return result;
            // Modify monitoring
            double minTime = 0;
            double oldMinTime = 0;
            lock (datasourcedh.DataSource)
            {
                oldMinTime = datasourcedh.DataSource.GetMinSamplingInterval();
                minTime = datasourcedh.DataSource.ModifyMonitoring(itemHandle.MonitoredItemId, settings.RequestedParameters.SamplingInterval);
            }
            // Modifying an item that is not the fastest leaves the minimum unchanged and raises no
            // notice.
            if (oldMinTime != minTime) OnMonitoringChanged(context, datasourcedh, oldMinTime, minTime);
            return result;
        }

        /// <summary>
        /// Ends notification of node data changes.
        /// Can also be used to cleanup node manager specific data structures belonging to the monitored item that
        /// are no longer needed after the monitored item changes to the disabled state.
        /// This method is always called when the monitored item is deleted.
        /// </summary>
        /// <param name="context">The request context.</param>
        /// <param name="itemHandle">The monitored item.</param>
        protected override StatusCode? StopDataMonitoring(RequestContext context, MonitoredItemHandle itemHandle)
        {
            var datasourcedh = itemHandle.NodeHandle as NodeAttributeHandleEx;
            if (datasourcedh == null) return base.StopDataMonitoring(context, itemHandle);
            double minTime = 0;
            double oldMinTime = 0;
            lock (datasourcedh.DataSource)
            {
                oldMinTime = datasourcedh.DataSource.GetMinSamplingInterval();
                minTime = datasourcedh.DataSource.StopMonitoring(itemHandle.MonitoredItemId);
            }
            if (oldMinTime != minTime) OnMonitoringChanged(context, datasourcedh, oldMinTime, minTime);
            // Returns Good even when the item id was not found in the source.
            return StatusCodes.Good;
        }

        /// <summary>
        /// Changes the monitoring mode for the specified monitored item.
        /// </summary>
        /// <param name="context">The request context.</param>
        /// <param name="itemHandle">The monitored item.</param>
        /// <param name="monitoringMode">The new monitoring mode for the monitored item.</param>
        /// <param name="parameters">The monitoring parameters.</param>
        protected override StatusCode? SetDataMonitoringMode(RequestContext context, MonitoredItemHandle itemHandle, MonitoringMode monitoringMode, MonitoringParameters parameters)
        {
            var datasourcedh = itemHandle.NodeHandle as NodeAttributeHandleEx;
            if (datasourcedh == null) return base.SetDataMonitoringMode(context, itemHandle, monitoringMode, parameters);
            double minTime = 0;
            double oldMinTime = 0;
            lock (datasourcedh.DataSource)
            {
                oldMinTime = datasourcedh.DataSource.GetMinSamplingInterval();
                minTime = datasourcedh.DataSource.SetMonitoringMode(itemHandle.MonitoredItemId, monitoringMode);
            }
            // As in the other paths, any change of the fastest enabled interval is reported,
            // including disabling the last item.
            if (oldMinTime != minTime) OnMonitoringChanged(context, datasourcedh, oldMinTime, minTime);
            return StatusCodes.Good;
        }
        #endregion
    }
}
