/*
 * Carries only the identifiers and the ObjectNode of an OPC UA object that offers no values of its
 * own. Reads, history and method calls throw NotSupportedException, while writes return
 * BadNotWritable instead of throwing.
 */
using Evritor.Reviewer.OpcUa.Interfaces;
using System;
using System.Collections.Generic;
using NormeTra.UaBase;
using NormeTra.UaServer;

namespace Evritor.Reviewer.Services.OpcUaModel.Nodes
{
    public class DataAccessNode : IOpcUaNode
    {
        public string UId { get; set; }
        public string UpdateId => this.UId;
        public NodeId ParentId { get; set; }
        public ObjectNode Node { get; set; }

        public DataAccessNode(ObjectNode node, string uId, NodeId parentId)
        {
            this.UId = uId;
            this.ParentId = parentId;
            this.Node = node;
        }

        /// <summary>
        /// isHistorizing
        /// </summary>
        public bool Historizing(string offset)
        {
            return false;
        }

        public StatusCode ExecuteMethod(string method, RequestContext context, IList<NormeTra.UaBase.Variant> inputArguments = null)
        {
            throw new NotSupportedException();
        }

        public List<HistoryDataRow> GetHistoricalValue(string offset, DateTime start, DateTime end, int maxValues, bool returnBound, TimestampsToReturn timestampsToReturn)
        {
            throw new NotSupportedException();
        }

        public DataValue GetRealTimeValue(string offset)
        {
            throw new NotSupportedException();
        }

        public void SetRealTimeValue(string offset, DataValue value)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// A write is refused with a status code rather than an exception, so a client gets
        /// BadNotWritable.
        /// </summary>
        public NormeTra.UaBase.StatusCode WriteValue(string offset, object value, NormeTra.UaBase.StatusCode statusCode, DateTime sourceTimeStamp)
        {
            return (StatusCode)StatusCodes.BadNotWritable;
        }
    }
}
