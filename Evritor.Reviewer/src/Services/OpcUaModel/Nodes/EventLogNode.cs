/*
 * Exposes user history logs from an ElasticUserHistoryStore as OPC UA values holding ReviewerEvent
 * objects, keyed by log type name or "All". The constructor blocks on the store to load one log
 * overall and one per ElasticUserHistoryType from the past year into an in-memory dictionary.
 * GetRealTimeValue reads that dictionary and SetRealTimeValue updates it. GetHistoricalValue
 * queries the store again for the requested range and turns each log into a row. Writes return
 * BadNotWritable and method calls throw.
 */
using AspNetCore.Identity.ElasticSearch;
using Evritor.Reviewer.Common;
using Evritor.Reviewer.Data;
using Evritor.Reviewer.OpcUa.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using NormeTra.UaBase;
using NormeTra.UaServer;

namespace Evritor.Reviewer.Services.OpcUaModel.Nodes
{
    public class EventLogNode:IOpcUaNode
    {
        
        private readonly ElasticUserHistoryStore<ReviewerUser, ReviewerRole> _elasticUserHistoryStore;
        /// <summary>
        /// One DataValue per offset; an offset with no log is absent, and GetRealTimeValue returns
        /// null for it.
        /// </summary>
        private Dictionary<string, DataValue> _realtimeValue;
        public EventLogNode(ElasticUserHistoryStore<ReviewerUser,ReviewerRole> elasticUserHistoryStore,ObjectNode node)
        {
            this._elasticUserHistoryStore = elasticUserHistoryStore;
            this.Node = node;
            _realtimeValue = new Dictionary<string, DataValue>();
            // Blocks the constructor on the store; the first returned log seeds the "All" entry,
            // stamped with its date converted to UTC.
            List<ElasticUserHistory> logs= _elasticUserHistoryStore.GetLogsAsync(1, 1).GetAwaiter().GetResult();
            if (logs != null && logs.Any())
            {
                ReviewerEvent evnt = new ReviewerEvent(logs.First());
                _realtimeValue.Add("All", new DataValue(new Variant(evnt), logs.First().Date.DateTime.ToUniversalTime()));
            }
            // One query per enum name, each limited to the past year; Add cannot collide here
            // because enum names are distinct.
            foreach (string logType in Enum.GetNames(typeof(ElasticUserHistoryType)))
            {
                List<string> earlyEventFilter = new List<string> { logType };
                var response = _elasticUserHistoryStore.GetLogsAsync(1, 1, user: null, DateTime.UtcNow.AddYears(-1), DateTime.UtcNow, earlyEventFilter, string.Empty).GetAwaiter().GetResult();
                if (response != null && response.Logs != null && response.Logs.Any())
                {
                    ReviewerEvent evnt = new ReviewerEvent(response.Logs.First());
                    _realtimeValue.Add(logType, new DataValue(new Variant(evnt), response.Logs.First().Date.DateTime.ToUniversalTime()));
                }
            }

        }
        /// <summary>
        /// Reports every offset as historizing.
        /// </summary>
        public bool Historizing(string offset)
        {
            return true;            
        }

        /// <summary>
        /// Fixed, so every instance has the id "Events".
        /// </summary>
        public string UId => "Events";

        public string UpdateId => this.UId;

        public DataValue GetRealTimeValue(string offset)
        {
            if (this._realtimeValue.ContainsKey(offset))
            {
                return this._realtimeValue[offset];
            }
            // An unknown offset returns null rather than a DataValue with a bad status.
            return null;
        }

        public void SetRealTimeValue(string offset, DataValue value)
        {
            if (this._realtimeValue.ContainsKey(offset))
            {
                this._realtimeValue[offset] = value;
            }
            else
            {
                this._realtimeValue.Add(offset, value);
            }
        }
        public StatusCode WriteValue(string offset, object value, StatusCode statusCode, DateTime sourceTimeStamp)
        {
            return (StatusCode)StatusCodes.BadNotWritable;
        }


        public ObjectNode Node { get; set; }

        public StatusCode ExecuteMethod(string method, RequestContext context, IList<NormeTra.UaBase.Variant> inputArguments = null)
        {
            throw new NotSupportedException();
        }

        public List<HistoryDataRow> GetHistoricalValue(string offset, DateTime start, DateTime end, int maxValues, bool returnBound, TimestampsToReturn timestampsToReturn)
        {
            List<HistoryDataRow> histories = new List<HistoryDataRow>();
            List<string> logTypes =  new List<string>();
            // "All" passes the filter "0"; any other offset passes its own name as the log-type
            // filter.
            if (offset != "All")
            {
                logTypes.Add(offset);
            }
            else
            {
                logTypes.Add("0");
            }
            // AsyncUtil.RunSync blocks until the store answers; at most 9999 logs are requested in
            // one call.
            ElasticUserHistoryResponse elasticLog = AsyncUtil.RunSync(() => _elasticUserHistoryStore.GetLogsAsync(1, 9999, null, start, end, logTypes, string.Empty));

            if (elasticLog != null && elasticLog.Logs != null && elasticLog.Logs.Any())
            {
                // Each log becomes one Good row whose value timestamp and SourceTimestamp are both
                // the log date in UTC, in the order the store returns them.
                foreach (ElasticUserHistory history in elasticLog.Logs)
                {
                    ReviewerEvent evnt = new ReviewerEvent(history);
                    histories.Add(
                   new HistoryDataRow
                   {
                       Value = new DataValue(new Variant(evnt), history.Date.DateTime.ToUniversalTime()),
                       StatusCode = StatusCodes.Good,
                       SourceTimestamp = history.Date.DateTime.ToUniversalTime()
                   });
                }
            }            
            return histories;
        }
    }
}
