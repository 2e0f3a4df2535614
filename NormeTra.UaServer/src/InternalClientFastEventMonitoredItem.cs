/*
 * Groups the settings for an event monitored item: the node, the fields to select, a queue size, a
 * discard policy and a callback.
 */
using System;
using System.Collections.Generic;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    public class InternalClientFastEventMonitoredItem
    {
        #region Member Variables
        public NodeId NodeId { get; set; }
        /// <summary>
        /// Nothing here checks this list, so it may be null or empty.
        /// </summary>
        public List<SimpleAttributeOperand> SelectClause { get; set; }
        public UInt32 QueueSize { get; set; }
        public bool DiscardOldest { get; set; }
        public EventNotificationEventHandler Callback { get; set; }
        #endregion
    }
}
