/*
 * Groups a model handle with its monitored items; both public fields start null.
 */
using System.Collections.Generic;
using NormeTra.UaBase;

namespace NormeTra.UaClient
{
    public class ModelSubscription
    {
        public ModelHandle ModelHandle;
        public List<MonitoredItem> MonitoredItems;
    }
}
