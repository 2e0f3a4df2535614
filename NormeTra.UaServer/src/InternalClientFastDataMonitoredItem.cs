/*
 * Holds the node, attribute id and data change callback for a data monitored item, with no checks.
 */
using System;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    public class InternalClientFastDataMonitoredItem
    {
        #region Member Variables
        public NodeId NodeId { get; set; }
        public UInt32 AttributeId { get; set; }
        public DataChangeEventHandler Callback { get; set; }
        #endregion
    }
}
