/*
 * Holds a segment's start, end and configuration in memory as OPC UA values. These are set through
 * SetRealTimeValue and read back through GetRealTimeValue, and client writes are refused.
 */
using System.Collections.Generic;
using NormeTra.UaBase;
using NormeTra.UaServer;
using Evritor.Reviewer.OpcUa.Interfaces;
using System;

namespace Evritor.Reviewer.Services.OpcUaModel.Nodes
{
    public class SegmentNode : IOpcUaNode
    {
        private DateTime Start { get; set; }
        private DateTime End { get; set; }
        private DataValue Config { get; set; }
        public SegmentNode(ObjectNode node, string uId, NodeId parentId)
        {
            UId = uId;
            ParentId = parentId;
            Node = node;
        }

        public bool Historizing(string offset)
        {
            return false;
        }

        public string UId {get; set; } 

        public string UpdateId => UId;

        public NodeId ParentId {get; set; } 

        public ObjectNode Node {get; set; } 

        public StatusCode ExecuteMethod(string method, RequestContext context, IList<Variant> inputArguments = null)
        {
            throw new NotImplementedException();
        }
        public List<HistoryDataRow> GetHistoricalValue(string offset, DateTime start, DateTime end, int maxValues, bool returnBound,
            TimestampsToReturn timestampsToReturn)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Start and End are wrapped in a new DataValue stamped with local now on each read. Config
        /// comes back as stored, so it is null until set. Unknown offsets get an empty DataValue.
        /// </summary>
        public DataValue GetRealTimeValue(string offset)
        {
            switch (offset)
            {
                case "Start":
                    return new DataValue(new Variant(Start), DateTime.Now);
                case "End":
                    return new DataValue(new Variant(End), DateTime.Now);
                case "Config":
                    return Config;
                default:
                    return new DataValue();
            }
        }

        /// <summary>
        /// The value is cast to DateTime for Start and End. Config keeps the whole DataValue, and
        /// unknown offsets are ignored.
        /// </summary>
        public void SetRealTimeValue(string offset, DataValue value)
        {
            switch (offset)
            {
                case "Start":
                    Start = (DateTime)value.Value;
                    break;
                case "End":
                    End = (DateTime)value.Value; ;
                    break;
                case "Config":
                    Config = value;
                    break;
            }
        }

        public StatusCode WriteValue(string offset, object value, StatusCode statusCode,
            DateTime sourceTimeStamp)
        {
            return StatusCodes.BadNotWritable;
        }
    }
}
