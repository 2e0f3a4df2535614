/*
 * Holds the requested and the current settings of one monitored item, and writes them to an
 * encoder or reads them from a decoder. The protected constructors start from either defaults or a
 * copy of another item's identity and requested settings. Save and Load handle only the requested
 * settings. SaveAll and LoadAll call those first and then add the handles, the Current values and
 * the last error. Each read method reads fields in the same order and namespace as its matching
 * write method.
 */
using NormeTra.UaBase;

namespace NormeTra.UaClient
{
    public class MonitoredItem
    {
        protected MonitoredItem()
        {
            // Under OPC UA rules, a sampling interval of -1 asks the server to sample at the
            // subscription's publishing interval.
            SamplingInterval = -1;
            // With a queue of one and DiscardOldest true, a newer sample replaces the one still
            // waiting.
            QueueSize = 1;
            DiscardOldest = true;
            MonitoringMode = MonitoringMode.Reporting;
            TimestampsToReturn = TimestampsToReturn.Neither;
        }

        /// <summary>
        /// Copies identity, UserData, ClientHandle and the requested settings. Subscription,
        /// ServerHandle, the Current values, the errors and TimestampsToReturn are not copied and
        /// keep their type defaults, because this constructor does not chain to the default one.
        /// </summary>
        protected MonitoredItem(MonitoredItem template)
        {
            NodeId = template.NodeId;
            AttributeId = template.AttributeId;
            UserData = template.UserData;
            ClientHandle = template.ClientHandle;
            SamplingInterval = template.SamplingInterval;
            QueueSize = template.QueueSize;
            DiscardOldest = template.DiscardOldest;
            MonitoringMode = template.MonitoringMode;
        }

        public NodeId NodeId { get; internal set; }
        public uint AttributeId { get; protected set; }
        public Subscription Subscription { get; internal set; }
        public object UserData { get; set; }
        public uint ServerHandle { get; internal set; }
        public uint ClientHandle { get; internal set; }
        public double SamplingInterval { get; set; }
        /// <summary>
        /// The Current values can only be set inside the assembly, apart from the requested values
        /// that callers set.
        /// </summary>
        public double CurrentSamplingInterval { get; internal set; }
        public uint QueueSize { get; set; }
        public uint CurrentQueueSize { get; internal set; }
        public bool DiscardOldest { get; set; }
        public bool CurrentDiscardOldest { get; internal set; }
        public MonitoringMode MonitoringMode { get; set; }
        public MonitoringMode CurrentMonitoringMode { get; internal set; }
        public StatusCode LastError { get; internal set; }
        public MonitoringFilterResult LastFilterError { get; internal set; }
        internal TimestampsToReturn TimestampsToReturn { get; set; }

        public virtual void Save(IEncoder encoder)
        {
            // The namespace is pushed before the writes and popped after them, so the field names
            // resolve in the same namespace that Load pushes.
            encoder.PushNamespace("http://opcfoundation.org/UA/");
            encoder.WriteNodeId("NodeId", NodeId);
            encoder.WriteUInt32("AttributeId", AttributeId);
            encoder.WriteDouble("SamplingInterval", SamplingInterval);
            encoder.WriteUInt32("QueueSize", QueueSize);
            encoder.WriteBoolean("DiscardOldest", DiscardOldest);
            // The mode is written as its integer value and cast back in Load.
            encoder.WriteInt32("MonitoringMode", (int)MonitoringMode);
            encoder.PopNamespace();
        }

        public virtual void SaveAll(IEncoder encoder)
        {
            // Save's fields are written first so that LoadAll can reuse Load for the same leading
            // fields.
            Save(encoder);
            encoder.PushNamespace("http://opcfoundation.org/UA/");
            encoder.WriteUInt32("ServerHandle", ServerHandle);
            encoder.WriteUInt32("ClientHandle", ClientHandle);
            encoder.WriteDouble("CurrentSamplingInterval", CurrentSamplingInterval);
            encoder.WriteUInt32("CurrentQueueSize", CurrentQueueSize);
            encoder.WriteBoolean("CurrentDiscardOldest", CurrentDiscardOldest);
            encoder.WriteInt32("CurrentMonitoringMode", (int)CurrentMonitoringMode);
            // LastFilterError, UserData and TimestampsToReturn are not written, so LoadAll leaves
            // them as they were.
            encoder.WriteStatusCode("LastError", LastError);
            encoder.PopNamespace();
        }

        public virtual void Load(IDecoder decoder)
        {
            decoder.PushNamespace("http://opcfoundation.org/UA/");
            NodeId = decoder.ReadNodeId("NodeId");
            AttributeId = decoder.ReadUInt32("AttributeId");
            SamplingInterval = decoder.ReadDouble("SamplingInterval");
            QueueSize = decoder.ReadUInt32("QueueSize");
            DiscardOldest = decoder.ReadBoolean("DiscardOldest");
            MonitoringMode = (MonitoringMode)decoder.ReadInt32("MonitoringMode");
            decoder.PopNamespace();
        }

        public virtual void LoadAll(IDecoder decoder)
        {
            Load(decoder);
            decoder.PushNamespace("http://opcfoundation.org/UA/");
            ServerHandle = decoder.ReadUInt32("ServerHandle");
            ClientHandle = decoder.ReadUInt32("ClientHandle");
            CurrentSamplingInterval = decoder.ReadDouble("CurrentSamplingInterval");
            CurrentQueueSize= decoder.ReadUInt32("CurrentQueueSize");
            CurrentDiscardOldest = decoder.ReadBoolean("CurrentDiscardOldest");
            CurrentMonitoringMode = (MonitoringMode)decoder.ReadInt32("CurrentMonitoringMode");
            LastError = decoder.ReadStatusCode("LastError");
            decoder.PopNamespace();
        }
    }
}
