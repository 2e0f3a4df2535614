/*
 * Describes a monitored item watching one node attribute, adding index range, data encoding,
 * deadband and data-change trigger settings to MonitoredItem. Every constructor except the copy
 * constructor resets these settings through Initialize before applying its own arguments. Save and
 * Load round-trip the settings. SaveAll and LoadAll also carry the last filter error, the Current
 * values and LastValue. Each reader must follow its writer's field order, after the base class has
 * handled its own fields.
 */
using System;
using NormeTra.UaBase;

namespace NormeTra.UaClient
{
    public class DataMonitoredItem : MonitoredItem
    {
        public DataMonitoredItem(NodeId nodeId)
        {
            Initialize();
            NodeId = nodeId;
            AttributeId = Attributes.Value;
        }

        public DataMonitoredItem(NodeId nodeId, uint attributeId)
        {
            Initialize();
            NodeId = nodeId;
            AttributeId = attributeId;
        }

        /// <summary>
        /// AttributeId stays at Value from Initialize, so this form always monitors the Value
        /// attribute with a sub-range or encoding.
        /// </summary>
        public DataMonitoredItem(NodeId nodeId, string indexRange, QualifiedName dataEncoding)
        {
            Initialize();
            NodeId = nodeId;
            IndexRange = indexRange;
            DataEncoding = dataEncoding;
        }

        /// <summary>
        /// A null request throws before any state is touched; otherwise all four addressing fields
        /// are copied from it.
        /// </summary>
        public DataMonitoredItem(ReadValueId nodeToRead)
        {
            if (nodeToRead == null)
                throw new ArgumentNullException("nodeToRead");

            Initialize();
            NodeId = nodeToRead.NodeId;
            AttributeId = nodeToRead.AttributeId;
            IndexRange = nodeToRead.IndexRange;
            DataEncoding = nodeToRead.DataEncoding;
        }

        public DataMonitoredItem(ReferenceDescription reference)
        {
            if (reference == null)
                throw new ArgumentNullException("reference");

            Initialize();
            // The node id is cast to NodeId, and the node class then picks the attribute to watch.
            NodeId = (NodeId)reference.NodeId;

            // Only variables and variable types map to the Value attribute. For example, a
            // Variable reference yields Value, while an Object or Method reference falls back to
            // the NodeId attribute.
            switch (reference.NodeClass)
            {
                case NodeClass.Variable:
                case NodeClass.VariableType:
                {
                    AttributeId = Attributes.Value;
                    break;
                }

                default:
                {
                    AttributeId = Attributes.NodeId;
                    break;
                }
            }
        }

        /// <summary>
        /// Copies configuration but not CurrentDeadbandType, CurrentDeadband,
        /// CurrentDataChangeTrigger or LastValue. Initialize is not called, so those keep their
        /// type defaults.
        /// </summary>
        public DataMonitoredItem(DataMonitoredItem template)
            :
            base(template)
        {
            IndexRange = template.IndexRange;
            DataEncoding = template.DataEncoding;
            QueueSize = template.QueueSize;
            DeadbandType = template.DeadbandType;
            Deadband = template.Deadband;
            DataChangeTrigger = template.DataChangeTrigger;
        }

        /// <summary>
        /// Defaults are no node, the Value attribute, no range or encoding, no deadband and the
        /// StatusValue trigger. QueueSize is left to the base class.
        /// </summary>
        private void Initialize()
        {
            NodeId = null;
            AttributeId = Attributes.Value;
            IndexRange = null;
            DataEncoding = null;
            DeadbandType = DeadbandType.None;
            Deadband = 0;
            DataChangeTrigger = DataChangeTrigger.StatusValue;
        }

        /// <summary>
        /// Set only by the constructors and the Load methods, so it stays fixed after creation
        /// unless state is reloaded.
        /// </summary>
        public string IndexRange { get; private set; }

        public QualifiedName DataEncoding { get; private set; }

        public DeadbandType DeadbandType { get; set; }

        public DeadbandType CurrentDeadbandType { get; internal set; }

        public double Deadband { get; set; }

        public double CurrentDeadband { get; set; }

        public DataChangeTrigger DataChangeTrigger { get; set; }

        public DataChangeTrigger CurrentDataChangeTrigger { get; set; }

        public DataValue LastValue { get; internal set; }

        public override void Save(IEncoder encoder)
        {
            // Base fields are written first, and Load reads them back in the same order.
            base.Save(encoder);

            // Fields are written under the OPC UA namespace, which is popped afterwards so later
            // writers keep the enclosing namespace.
            encoder.PushNamespace("http://opcfoundation.org/UA/");
            encoder.WriteString("IndexRange", IndexRange);
            encoder.WriteQualifiedName("DataEncoding", DataEncoding);
            encoder.WriteInt32("DeadbandType", (Int32)DeadbandType);
            encoder.WriteDouble("Deadband", Deadband);
            encoder.WriteInt32("DataChangeTrigger", (Int32)DataChangeTrigger);
            encoder.PopNamespace();
        }

        public override void SaveAll(IEncoder encoder)
        {
            base.SaveAll(encoder);

            encoder.PushNamespace("http://opcfoundation.org/UA/");
            // LastFilterError is written with AggregateFilterResult as its declared type, and
            // LoadAll decodes it with that same type.
            encoder.WriteEncodeable("LastFilterError", (IEncodeable)LastFilterError, typeof(AggregateFilterResult));
            encoder.WriteString("IndexRange", IndexRange);
            encoder.WriteQualifiedName("DataEncoding", DataEncoding);
            encoder.WriteInt32("DeadbandType", (Int32)DeadbandType);
            encoder.WriteDouble("Deadband", Deadband);
            encoder.WriteInt32("DataChangeTrigger", (Int32)DataChangeTrigger);
            encoder.WriteInt32("CurrentDeadbandType", (Int32)CurrentDeadbandType);
            encoder.WriteDouble("CurrentDeadband", CurrentDeadband);
            encoder.WriteInt32("CurrentDataChangeTrigger", (Int32)CurrentDataChangeTrigger);
            encoder.WriteDataValue("LastValue", LastValue);
            encoder.PopNamespace();
        }

        /// <summary>
        /// Reads only what Save wrote, in the same order. LastFilterError, the Current values and
        /// LastValue keep whatever they held.
        /// </summary>
        public override void Load(IDecoder decoder)
        {
            base.Load(decoder);

            decoder.PushNamespace("http://opcfoundation.org/UA/");
            IndexRange = decoder.ReadString("IndexRange");
            DataEncoding = decoder.ReadQualifiedName("DataEncoding");
            DeadbandType = (DeadbandType)decoder.ReadInt32("DeadbandType");
            Deadband = decoder.ReadDouble("Deadband");
            DataChangeTrigger = (DataChangeTrigger)decoder.ReadInt32("DataChangeTrigger");
            decoder.PopNamespace();
        }

        public override void LoadAll(IDecoder decoder)
        {
            base.LoadAll(decoder);

            decoder.PushNamespace("http://opcfoundation.org/UA/");
            // The decoded encodeable is cast through object to MonitoringFilterResult before being
            // stored.
            LastFilterError = (MonitoringFilterResult)(object)decoder.ReadEncodeable("LastFilterError", typeof(AggregateFilterResult));
            IndexRange = decoder.ReadString("IndexRange");
            DataEncoding = decoder.ReadQualifiedName("DataEncoding");
            DeadbandType = (DeadbandType)decoder.ReadInt32("DeadbandType");
            Deadband = decoder.ReadDouble("Deadband");
            DataChangeTrigger = (DataChangeTrigger)decoder.ReadInt32("DataChangeTrigger");
            CurrentDeadbandType = (DeadbandType)decoder.ReadInt32("CurrentDeadbandType");
            CurrentDeadband = decoder.ReadDouble("CurrentDeadband");
            CurrentDataChangeTrigger = (DataChangeTrigger)decoder.ReadInt32("CurrentDataChangeTrigger");
            LastValue = decoder.ReadDataValue("LastValue");
            decoder.PopNamespace();
        }
    }
}
