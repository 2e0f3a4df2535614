/*
 * Presents one group as an OPC UA node. Start, End, GroupName and GroupNo live only in memory:
 * SetRealTimeValue stores them and GetRealTimeValue reads them back. The "Batches" and "Messages"
 * offsets are read from the Elasticsearch data services, keyed by UpdateId. A real-time read
 * returns the latest record, and a history read returns a capped list of records within a time
 * range. Historizing reports those two offsets as historized only while the instrument at MacAddr
 * is online, and every write from a client is refused.
 */
using Evritor.Reviewer.Common;
using Evritor.Reviewer.Data.ElasticSearch;
using Evritor.Reviewer.Data.ElasticSearch.DataModels;
using Evritor.Reviewer.Data.ElasticSearch.Interfaces;
using Evritor.Reviewer.Data.Interfaces;
using Evritor.Reviewer.OpcUa.Interfaces;
using Evritor.Reviewer.Services.Interfaces;
using NormeTra.UaBase;
using NormeTra.UaServer;

namespace Evritor.Reviewer.Services.OpcUaModel.Nodes
{
    public class GroupNode : IOpcUaNode
    {
        /// <summary>
        /// Start and End are served only as real-time values. They play no part in bounding the
        /// history queries, which take their range from the caller.
        /// </summary>
        private DateTime Start { get; set; }
        private DateTime End { get; set; }

        private string GroupName { get; set; }

        private int GroupNo { get; set; }
        /// <summary>
        /// Used only to ask the config service whether the instrument is online, in Historizing.
        /// </summary>
        private string MacAddr { get; set; }
        private readonly IElasticGroupData _elasticGroupData;
        private readonly IElasticMessageData _elasticMessageData;
        private readonly IDataConfiguration _dataConfiguration;

        private IInstrumentConfigService _instrumentConfigService { get; set; }

        /// <summary>
        /// updateId is the key passed to every Elasticsearch query this node makes. The group
        /// fields keep their defaults (DateTime.MinValue, null, 0) until SetRealTimeValue sets
        /// them.
        /// </summary>
        public GroupNode(ObjectNode node, string uId, NodeId parentId, string updateId, string macAddr, IElasticGroupData elasticGroupData, IElasticMessageData elasticMessageData, IDataConfiguration dataConfiguration, IInstrumentConfigService instrumentConfigService)
        {
            this.UId = uId;
            this.ParentId = parentId;
            this.Node = node;
            this.UpdateId = updateId;
            MacAddr = macAddr;
            _elasticGroupData = elasticGroupData;
            _elasticMessageData = elasticMessageData;
            _dataConfiguration = dataConfiguration;
            _instrumentConfigService = instrumentConfigService;
        }
        public bool Historizing(string offset)
        {
            switch (offset)
            {
                case "Batches":
                case "Messages":
                    var onlineTask = _instrumentConfigService.IsOnline(MacAddr);
                    // Waiting on the empty continuation lets the check finish without the wait
                    // itself rethrowing a fault, so a failed online check can be tested through
                    // IsFaulted.
                    onlineTask.ContinueWith(t => { }).Wait();
                    // A faulted online check counts as offline, so history is reported as
                    // unavailable rather than raising an error.
                    return !onlineTask.IsFaulted && onlineTask.Result ? true : false;
            }
            return false;
        }

        public string UId { get; set; }

        public string UpdateId { get; set; }

        public NodeId ParentId { get; set; }

        public ObjectNode Node { get; set; }

        public StatusCode ExecuteMethod(string method, RequestContext context, IList<Variant> inputArguments = null)
        {
            throw new NotImplementedException();
        }

        public List<HistoryDataRow> GetHistoricalValue(string offset, DateTime start, DateTime end, int maxValues, bool returnBound, TimestampsToReturn timestampsToReturn)
        {

            // Caps the row count at MaxElasticResults, and uses that cap when the caller gives no
            // limit. With a cap of 1000, a maxValues of 50 stays 50, 5000 becomes 1000, and 0 or a
            // negative value becomes 1000.
            int maxData = maxValues;
            DateTime endTime = end;
            if (maxData > 0)
            {
                maxData = Math.Min(maxData, _dataConfiguration.MaxElasticResults);
            }
            else
            {
                maxData = _dataConfiguration.MaxElasticResults;
            }
            switch (offset)
            {
                case "Batches":
                    return GetAllBatch(start, endTime, maxData);
                case "Messages":
                    return GetAllMessage(start, endTime, maxData);
                default:
                    // Only batches and messages have history, so any other offset throws.
                    throw new NotImplementedException(); 
            }
        }

        /// <summary>
        /// Scalar values are stamped with the local time of the read, not the time they were set.
        /// An unknown offset returns an empty DataValue.
        /// </summary>
        public DataValue GetRealTimeValue(string offset)
        {
            switch (offset)
            {
                case "Start":
                    return new DataValue(Start, DateTime.Now);
                case "End":
                    return new DataValue(End, DateTime.Now);
                case "GroupName":
                    return new DataValue(GroupName, DateTime.Now);
                case "GroupNo":
                    return new DataValue(GroupNo, DateTime.Now);
                case "Batches":
                   return GetLastBatch();
                case "Messages":
                    return GetLastMessage();


                default:

                    return new DataValue();

            }
        }

        /// <summary>
        /// Each value is cast directly, so a value of another type, or a null for the DateTime and
        /// int fields, throws. Unknown offsets are ignored.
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
                case "GroupName":
                    GroupName = (string)value.Value;
                    break;
                case "GroupNo":
                    GroupNo = (int)value.Value;
                    break;
                default:
                    break;
            }
        }

        public StatusCode WriteValue(string offset, object value, StatusCode statusCode, DateTime sourceTimeStamp)
        {
            // Clients can never write here; the scalar values change only through
            // SetRealTimeValue.
            return StatusCodes.BadNotWritable;
        }

        /// <summary>
        /// Treats the first returned record as the latest and uses the batch's StartTime as the
        /// source timestamp. A null or empty result gives an empty DataValue.
        /// </summary>
        private DataValue GetLastBatch()
        {
            var dataTask = AsyncUtil.RunSync(() => _elasticGroupData.LastBatchForGroup(UpdateId));
            
            if (dataTask != null && dataTask.Any())
            {
                return new DataValue(new Variant(new ReviewerBatch(dataTask.First())), dataTask.First().StartTime);
            }
            else
            {
                return new DataValue();
            }
        }
        private List<HistoryDataRow> GetAllBatch(DateTime start, DateTime end, int maxBatches)
        {
            
            var results = new List<HistoryDataRow>();
            // maxBatches has already been capped by GetHistoricalValue. Each batch becomes a Good
            // row stamped with its StartTime, in the order the query returned them.
            var dataTask = AsyncUtil.RunSync(() => _elasticGroupData.AllBatchForGroup(UpdateId, start, end, maxBatches));
            if (dataTask != null && dataTask.Any())
            {
                foreach (var batch in dataTask)
                {
                    results.Add(new HistoryDataRow { Value = new DataValue(new Variant(new ReviewerBatch(batch)), batch.StartTime), StatusCode = StatusCodes.Good, SourceTimestamp = batch.StartTime });
                }
                
            }
            // An empty list, not null, is returned when nothing matches.
            return results;
        }

        private DataValue GetLastMessage()
        {
            // Waits the same way as Historizing, so a failed query is treated as having no message
            // rather than as an error.
            var dataTask = _elasticMessageData.GetLastMessages(UpdateId);
            dataTask.ContinueWith(t => { }).Wait();
            if (!dataTask.IsFaulted && dataTask.Result != null && dataTask.Result.Any())
            {
                return new DataValue(new Variant(new ReviewerMessage(dataTask.Result.First())), dataTask.Result.First().Timestamp);
            }
            else
            {
                return new DataValue();
            }
        }

        private List<HistoryDataRow> GetAllMessage(DateTime start, DateTime end, int maxMessages)
        {
            var results = new List<HistoryDataRow>();
            // Each message becomes a Good row stamped with its own Timestamp, and the count is
            // already capped by the caller.
            var dataTask = AsyncUtil.RunSync(() => _elasticMessageData.GetAllMessages(UpdateId, start, end, maxMessages));
            if (dataTask != null && dataTask.Any())
            {
                foreach (var messageRecord in dataTask)
                {
                    results.Add(new HistoryDataRow { Value = new DataValue(new Variant(new ReviewerMessage(messageRecord)), messageRecord.Timestamp), StatusCode = StatusCodes.Good, SourceTimestamp = messageRecord.Timestamp });
                }

            }
            return results;
        }

    }
}
