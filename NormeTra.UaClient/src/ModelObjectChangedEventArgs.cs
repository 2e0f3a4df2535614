/*
 * Event data pairing a model handle with its monitored items; the constructor keeps the caller's
 * list reference rather than copying it.
 */
using System;
using System.Collections.Generic;
using NormeTra.UaBase;

namespace NormeTra.UaClient
{
    public class ModelObjectChangedEventArgs : EventArgs
    {
        public ModelObjectChangedEventArgs(ModelHandle handle, IList<MonitoredItem> monitoredItems)
        {
            ModelHandle = handle;
            MonitoredItems = monitoredItems;
        }
        public ModelHandle ModelHandle { get; private set; }
        public IList<MonitoredItem> MonitoredItems { get; private set; }
    }
}
