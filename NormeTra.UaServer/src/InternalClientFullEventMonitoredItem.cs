/*
 * Groups the settings for an event monitored item: node, queue size, discard policy, event filter,
 * callback and an untyped value.
 */
using System;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    public class InternalClientFullEventMonitoredItem
    {
        #region Member Variables
        public NodeId NodeId { get; set; }
        public UInt32 QueueSize { get; set; }
        public bool DiscardOldest { get; set; }
        public EventFilter Filter { get; set; }
        public InternalClientEventEventHandler Callback { get; set; }
        public Object CallbackData { get; set; }
        #endregion
    }
}
