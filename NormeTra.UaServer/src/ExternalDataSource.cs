using System;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    /// <summary>
    /// Represents a data object monitored by <see cref="BaseNodeManagerEx"/> allowing reporting singe value changes to the server.
    /// No check of IndexRange and DataEncoding is done when reporting changes. The changes are reported to all items that
    /// are currently monitored.
    /// </summary>
    public class ExternalDataSource
    {
        /// <summary>
        /// The cached value.
        /// </summary>
        public DataValue CachedValue { get; set; }
        /// <summary>
        /// The monitored items.
        /// </summary>
        public ExternalDataSourceMonitoredItem[] MonitoredItems { get; set; }

        /// <summary>
        /// Starts monitoring the data source.
        /// </summary>
        /// <param name="itemHandle">The monitored item handle.</param>
        /// <param name="indexRange">The IndexRange of the monitored item.</param>
        /// <param name="dataEncoding">The data encoding of the monitored item.</param>
        /// <param name="samplingInterval">The sampling interval of the monitored item.</param>
        /// <param name="monitoringMode">The monitoring mode of the monitored item.</param>
        /// <param name="callback">The callback to be called with new data.</param>
        /// <returns>Returns the minimum sampling interval.</returns>
        public virtual double StartMonitoring(MonitoredItemHandle itemHandle, string indexRange, QualifiedName dataEncoding, double samplingInterval, MonitoringMode monitoringMode, DataChangeEventHandler callback)
        {
            // Items are appended in call order; ids are not checked for duplicates, so a repeated
            // id adds a second entry.
            var item = new ExternalDataSourceMonitoredItem()
            {
                ItemHandle = itemHandle,
                IndexRange = indexRange,
                DataEncoding = dataEncoding,
                SamplingInterval = samplingInterval,
                MonitoringMode = monitoringMode,
                Callback = callback
            };

            ExternalDataSourceMonitoredItem[] monitoredItems = null;

            if (MonitoredItems == null)
            {
                monitoredItems = new ExternalDataSourceMonitoredItem[1];
            }
            else
            {
                // A new array is built instead of changing the old one, so a caller still holding
                // the previous array keeps a stable snapshot.
                monitoredItems = new ExternalDataSourceMonitoredItem[MonitoredItems.Length + 1];
                MonitoredItems.CopyTo(monitoredItems, 0);
            }

            monitoredItems[monitoredItems.Length - 1] = item;
            MonitoredItems = monitoredItems;

            return GetMinSamplingInterval();
        }

        /// <summary>
        /// Modifies monitoring for the given monitored item.
        /// </summary>
        /// <param name="monitoredItemId">The monitored item id</param>
        /// <param name="samplingInterval">The new sampling interval.</param>
        /// <returns>Returns the minimum sampling interval.</returns>
        public virtual double ModifyMonitoring(uint monitoredItemId, double samplingInterval)
        {
            if (MonitoredItems != null)
            {
                for (int i = 0; i < MonitoredItems.Length; i++)
                {
                    // Only the first item with a matching id is changed; an unknown id leaves
                    // everything as is.
                    if (MonitoredItems[i].ItemHandle.MonitoredItemId == monitoredItemId)
                    {
                        MonitoredItems[i].SamplingInterval = samplingInterval;
                        break;
                    }
                }
            }

            return GetMinSamplingInterval();
        }

        /// <summary>
        /// Sets the monitoring mode for the given monitored item.
        /// </summary>
        /// <param name="monitoredItemId">The monitored item id</param>
        /// <param name="monitoringMode">The new monitoring mode.</param>
        /// <returns>Returns the minimum sampling interval.</returns>
        public virtual double SetMonitoringMode(uint monitoredItemId, MonitoringMode monitoringMode)
        {
            if (MonitoredItems != null)
            {
                for (int i = 0; i < MonitoredItems.Length; i++)
                {
                    if (MonitoredItems[i].ItemHandle.MonitoredItemId == monitoredItemId)
                    {
                        MonitoredItems[i].MonitoringMode = monitoringMode;
                        break;
                    }
                }
            }

            return GetMinSamplingInterval();
        }

        /// <summary>
        /// Stops monitoring the given monitored item.
        /// </summary>
        /// <param name="monitoredItemId">The monitored item id</param>
        /// <returns>Returns the minimum sampling interval.</returns>
        public virtual double StopMonitoring(uint monitoredItemId)
        {
            if (MonitoredItems != null)
            {
                for (int i = 0; i < MonitoredItems.Length; i++)
                {
                    if (MonitoredItems[i].ItemHandle.MonitoredItemId == monitoredItemId)
                    {
                        ExternalDataSourceMonitoredItem[] monitoredItems = null;

                        // Removing the last item sets the array to null, not empty; readers must
                        // treat null as no items.
                        if (MonitoredItems.Length > 1)
                        {
                            monitoredItems = new ExternalDataSourceMonitoredItem[MonitoredItems.Length - 1];
                            if (i > 0) Array.Copy(MonitoredItems, 0, monitoredItems, 0, i);
                            // Copies the tail past index i down one place; for 4 items and i = 1,
                            // items 2 and 3 move to 1 and 2.
                            if (i < MonitoredItems.Length - 1) Array.Copy(MonitoredItems, i + 1, monitoredItems, i, monitoredItems.Length - i);
                        }

                        MonitoredItems = monitoredItems;

                        break;
                    }
                }
            }

            return GetMinSamplingInterval();
        }

        /// <summary>
        /// Gets the minimum sampling interval of all monitored items.
        /// </summary>
        /// <returns>The minimum sampling interval, or -1 if no item is enabled.</returns>
        public double GetMinSamplingInterval()
        {
            // -1 stands for no enabled item, so a real interval of -1 could not be told apart from
            // none.
            double minTime = -1;

            if (MonitoredItems != null)
            {
                for (int i = 0; i < MonitoredItems.Length; i++)
                {
                    // Disabled items do not count toward the fastest interval.
                    if (MonitoredItems[i].MonitoringMode != MonitoringMode.Disabled)
                    {
                        // The first enabled item seeds the minimum because -1 would otherwise
                        // always win Math.Min; intervals 500 and 100 give 100.
                        if (minTime == -1)
                        {
                            minTime = MonitoredItems[i].SamplingInterval;
                        }
                        else
                        {
                            minTime = Math.Min(MonitoredItems[i].SamplingInterval, minTime);
                        }
                    }
                }
            }

            return minTime;
        }
    }

    /// <summary>
    /// Represents a monitored item.
    /// </summary>
    public class ExternalDataSourceMonitoredItem
    {
        /// <summary>
        /// The handle to the monitored item.
        /// </summary>
        public MonitoredItemHandle ItemHandle;
        /// <summary>
        /// The IndexRange of the monitored item.
        /// </summary>
        public string IndexRange;
        /// <summary>
        /// The data encoding of the monitored item.
        /// </summary>
        public QualifiedName DataEncoding;
        /// <summary>
        /// The sampling interval of the monitored item.
        /// </summary>
        public double SamplingInterval;
        /// <summary>
        /// The monitoring mode of the monitored item.
        /// </summary>
        public MonitoringMode MonitoringMode;
        /// <summary>
        /// The callback used by the SDK internally to report notifications/changes.
        /// </summary>
        public DataChangeEventHandler Callback;
    }
}
