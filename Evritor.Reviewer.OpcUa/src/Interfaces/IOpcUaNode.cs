/*
 * OpcUaOffset ties an IOpcUaNode to an offset string and keeps the subscriptions made on it in the
 * MonitoredItems array. StartMonitoring appends an entry by building a new array one longer.
 * StopMonitoring drops the first entry whose offset and monitored item id both match by building a
 * shorter array. SetMonitoringMode edits the mode of that entry in place. The array is replaced,
 * never resized, so code still holding the old reference keeps seeing the old set. IOpcUaNode
 * declares what a node offers per offset: real-time read and write, history reads, method
 * execution and a historizing flag.
 */
using System.Collections.Generic;
using NormeTra.UaBase;
using NormeTra.UaServer;

namespace Evritor.Reviewer.OpcUa.Interfaces
{
    public class OpcUaOffset
    {
        private readonly IOpcUaNode _node;
        private readonly string _offset;
        /// <summary>
        /// Null until the first StartMonitoring call, and null again once the last entry is
        /// removed, so readers must check for null before iterating.
        /// </summary>
        public DataSourceMonitoredItem[] MonitoredItems;

        public OpcUaOffset(IOpcUaNode node, string offset)
        {
            _node = node;
            _offset = offset;
        }

        public IOpcUaNode Node => _node;

        public string Offset => _offset;

        /// <summary>
        /// The offset argument is stored on the new entry; it is not checked against this object's
        /// Offset property.
        /// </summary>
        public virtual void StartMonitoring(string offset, MonitoredItemHandle itemHandle, string indexRange, QualifiedName dataEncoding, MonitoringMode monitoringMode, DataChangeTrigger dataChangeTrigger, DataChangeEventHandler callback)
        {
            var tmpMonitoredItem = new DataSourceMonitoredItem()
            {
                Offset = offset,
                ItemHandle = itemHandle,
                IndexRange = indexRange,
                DataEncoding = dataEncoding,
                MonitoringMode = monitoringMode,
                DataChangeTrigger = dataChangeTrigger,
                Callback = callback,
            };

            DataSourceMonitoredItem[] newList = null;
            // The copy for a non-empty array keeps the existing order, so entries stay in the
            // order they were added.
            if (MonitoredItems == null) newList = new DataSourceMonitoredItem[1];
            else
            {
                newList = new DataSourceMonitoredItem[MonitoredItems.Length + 1];
                MonitoredItems.CopyTo(newList, 0); 

            }
            newList[newList.Length-1] = tmpMonitoredItem;

            MonitoredItems = newList;
        }

        public virtual void StopMonitoring(string offset, uint monitoredItemId)
        {
            if (MonitoredItems != null)
            {
                for (int i = 0; i < MonitoredItems.Length; i++)
                {
                    // Both the offset and the monitored item id must match; only the first such
                    // entry is removed.
                    if (MonitoredItems[i].Offset == offset && MonitoredItems[i].ItemHandle.MonitoredItemId == monitoredItemId)
                    {
                        DataSourceMonitoredItem[] newList = null;
                        // With a single entry, newList stays null, so removing that entry sets
                        // MonitoredItems back to null rather than to an empty array.
                        if (MonitoredItems.Length > 1)
                        {
                            newList = new DataSourceMonitoredItem[MonitoredItems.Length - 1];
                            if (i > 0)
                            {
                                System.Array.Copy(MonitoredItems, 0, newList, 0, i);
                            }

                            if (i < (MonitoredItems.Length - 1))
                            {
                                // Shifts the tail left by one. For example, with Length 4 and i =
                                // 1, the new array has length 3, and the copy moves items 2 and 3
                                // into slots 1 and 2 (3 - 1 = 2 items).
                                System.Array.Copy(MonitoredItems, i + 1, newList, i, newList.Length - i);
                            }
                        }

                        MonitoredItems = newList;
                        break;
                    }
                }
            }
        }

        public virtual void SetMonitoringMode(string offset, uint monitoredItemId, MonitoringMode monitoringMode)
        {
            if (MonitoredItems != null)
            {
                for (int i = 0; i < MonitoredItems.Length; i++)
                {
                    if (MonitoredItems[i].Offset == offset && MonitoredItems[i].ItemHandle.MonitoredItemId == monitoredItemId)
                    {
                        // DataSourceMonitoredItem is a class, so this change is seen by anyone
                        // holding the current array.
                        MonitoredItems[i].MonitoringMode = monitoringMode;
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// One subscription entry: the offset and handle used for matching, plus the parameters and
    /// callback that StartMonitoring received.
    /// </summary>
    public class DataSourceMonitoredItem
    {
        public string Offset;
        public MonitoredItemHandle ItemHandle;
        public string IndexRange;
        public QualifiedName DataEncoding;
        public MonitoringMode MonitoringMode;
        public DataChangeTrigger DataChangeTrigger;
        public DataChangeEventHandler Callback;
    }


    /// <summary>
    /// Defines the interface for any object that has a live value and can then be represented in the opc tree
    /// </summary>
    public interface IOpcUaNode
    {
        ObjectNode Node { get; set; }
        string UId { get; }
        string UpdateId { get; }
        DataValue GetRealTimeValue(string offset);
        void SetRealTimeValue(string offset, DataValue value);
        StatusCode WriteValue(string offset, object value, StatusCode statusCode, System.DateTime sourceTimeStamp);
        List<HistoryDataRow> GetHistoricalValue(string offset, System.DateTime start, System.DateTime end, int maxValues, bool returnBound, TimestampsToReturn timestampsToReturn);
        StatusCode ExecuteMethod(string method, RequestContext context, IList<Variant> inputArguments = null);
        bool Historizing(string offset);
    }
}
