/*
 * Groups the settings for a data monitored item: node and attribute, index range, sampling
 * interval, queue and discard policy, filter, and a callback.
 */
using System;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    public class InternalClientFullDataMonitoredItem
    {
        #region Member Variables
        public NodeId NodeId { get; set; }
        public UInt32 AttributeId { get; set; }
        public String IndexRange { get; set; }
        public double SamplingInterval { get; set; }
        public UInt32 QueueSize { get; set; }
        public bool DiscardOldest { get; set; }
        public MonitoringFilter Filter { get; set; }
        public InternalClientDataChangeEventHandler Callback { get; set; }
        /// <summary>
        /// May hold any object, including null.
        /// </summary>
        public Object CallbackData { get; set; }
        #endregion
    }
}
