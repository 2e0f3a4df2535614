/*
 * Holds an instrument's descriptive values (Start, End, InstrName, InstrType, MacAddr) in memory
 * as an OPC UA node. SetRealTimeValue stores them by offset and GetRealTimeValue returns them, so
 * a read shows whatever was last set. The node has no history, refuses client writes and offers no
 * methods.
 */
using Evritor.Reviewer.OpcUa.Interfaces;
using NormeTra.UaBase;
using NormeTra.UaServer;

namespace Evritor.Reviewer.Services.OpcUaModel.Nodes
{
    public class InstrumentNode : IOpcUaNode
    {
        private DateTime Start { get; set; }
        private DateTime End { get; set; }

        private string InstrName { get; set; }

        private string InstrType { get; set; }

        private string MacAddr { get; set; }

       

        /// <summary>
        /// The constructor takes no instrument values, so each field keeps its default until
        /// SetRealTimeValue supplies it.
        /// </summary>
        public InstrumentNode(NormeTra.UaBase.ObjectNode node, string uId, NodeId parentId, string updateId)
        {
            this.UId = uId;
            this.ParentId = parentId;
            this.Node = node;
            this.UpdateId = updateId;
        }

        public bool Historizing(string offset)
        {
            // No offset of this node is historized.
            return false;
        }

        public string UId { get; set; }

        public string UpdateId { get; set; }

        public NormeTra.UaBase.NodeId ParentId { get; set; }

        public NormeTra.UaBase.ObjectNode Node { get; set; }

        public StatusCode ExecuteMethod(string method, RequestContext context, IList<Variant> inputArguments = null)
        {
            throw new NotImplementedException();
        }

        public List<HistoryDataRow> GetHistoricalValue(string offset, DateTime start, DateTime end, int maxValues, bool returnBound, TimestampsToReturn timestampsToReturn)
        {
            // Every history request throws, since the node keeps no past values.
            throw new NotImplementedException();
        }

        /// <summary>
        /// Values carry the local time of the read as their timestamp. Unknown offsets return an
        /// empty DataValue.
        /// </summary>
        public DataValue GetRealTimeValue(string offset)
        {
            switch (offset)
            {
                case "Start":
                    return new DataValue(Start, DateTime.Now);
                case "End":
                    return new DataValue(End, DateTime.Now);
                case "InstrName":
                    return new DataValue(InstrName, DateTime.Now);
                case "InstrType":
                    return new DataValue(InstrType, DateTime.Now);
                case "MacAddr":
                    return new DataValue(MacAddr, DateTime.Now);
                default:

                    return new DataValue();

            }
        }

        /// <summary>
        /// Uses the same offset names as GetRealTimeValue. A value of the wrong type, or a null
        /// DateTime, throws on the cast, and unknown offsets are ignored.
        /// </summary>
        public void SetRealTimeValue(string offset, DataValue value)
        {
            switch (offset)
            {
                case "Start":
                    Start = (DateTime)value.Value;
                    break;
                case "End":
                    End = (DateTime)value.Value;
                    break;
                case "InstrName":
                    InstrName = (string)value.Value;
                    break;
                case "InstrType":
                    InstrType = (string)value.Value;
                    break;
                case "MacAddr":
                    MacAddr = (string)value.Value;
                    break;
                default:
                    break;
            }
        }

        public StatusCode WriteValue(string offset, object value, StatusCode statusCode, DateTime sourceTimeStamp)
        {
            // Client writes are always refused; values enter only through SetRealTimeValue.
            return StatusCodes.BadNotWritable;
        }
    }
}
