/*
 * Holds the live OPC UA state of one instrument group: the latest value for each variable name,
 * optional rolling histories, and when each name was last written. A parent node passes each
 * decoded instrument response through UpdateGroup. UpdateGroup stores changed batch state and
 * messages, lets each child channel node update itself, and adds one compressed data point per
 * matched channel to the response object. GetDatasamples later reads the channel and message
 * histories back as strings. Both LiveInstrumentGroupNodeUpdate overloads empty Channels, so the
 * caller must add channel nodes again afterwards.
 */
using System;
using System.Collections.Generic;
using Evritor.Reviewer.OpcUa.Interfaces;
using ReviewerServices.Data.Models.ViewModels;
using Evritor.Reviewer.Services.Interfaces;
using Evritor.Reviewer.Data.ElasticSearch.Interfaces;
using NormeTra.UaBase;
using NormeTra.UaServer;
using System.Linq;
using ReviewerServices.Data.Models;
using System.Threading.Tasks;
namespace Evritor.Reviewer.Services.OpcUaModel.Nodes
{
    public class LiveInstrumentGroupNode: IOpcUaNode
    {
        /// <summary>
        /// Latest DataValue for each variable name, such as "BatchRunning", "Message", "GroupNo" or
        /// "{UId}_Field_{n}". GetRealTimeValue reads it, and UpdateGroup's change checks compare
        /// against it.
        /// </summary>
        private Dictionary<string, DataValue> _lastValues;
        /// <summary>
        /// Names whose writes are kept as history. A name missing from this map counts as false,
        /// and GetHistoricalValue then throws.
        /// </summary>
        private Dictionary<string, bool> _withHistory;
        /// <summary>
        /// History rows for each name, appended in write order by WriteValue and pruned there to
        /// the recording timespan.
        /// </summary>
        private Dictionary<string, List<HistoryDataRow>> _historicalValues;
        /// <summary>
        /// Server UTC time of the last successful WriteValue for each name, read by Historizing.
        /// </summary>
        private Dictionary<string, DateTime> _lastUpdate;

        private string _groupName;
        private string _instrumentName;
        private string _macAddr;

        /// <summary>
        /// Historizing uses this as milliseconds.
        /// </summary>
        private int _sampleRate;
        /// <summary>
        /// Minutes of history kept per name; WriteValue prunes with AddMinutes.
        /// </summary>
        private int _recordingTimespan;
        public int GroupNo { get; set; }

        public List<LiveInstrumentChannelNode> Channels { get; set; }


        /// <summary>
        /// Cached result of the GroupId lookup. It stays null or empty until a lookup returns a
        /// value.
        /// </summary>
        private string _groupId;
        private readonly ModbusInstrumentInfo _datasource;
        private readonly IInstrumentConfigService _instrumentConfigService;
        private readonly IElasticGroupData _elasticGroupData;

        /// <summary>
        /// Copies the sample rate and recording timespan from dataSource.ModbusInfo, which must not
        /// be null. Channels starts empty and is filled by the caller.
        /// </summary>
        public LiveInstrumentGroupNode(ObjectNode node, string uId, NodeId parentId, InstrumentCardViewModel dataSource, string groupName, string instrumentName, string macAddr, int groupNo, IInstrumentConfigService instrumentConfigService,IElasticGroupData elasticGroupData)
        {
            UId = uId;
            ParentId = parentId;
            Node = node;
            _lastValues = new Dictionary<string, DataValue>();
            _withHistory = new Dictionary<string, bool>();
            _historicalValues = new Dictionary<string, List<HistoryDataRow>>();
            _lastUpdate = new Dictionary<string, DateTime>();
            _recordingTimespan = dataSource.ModbusInfo.RecordingTimespan;
            _sampleRate = dataSource.ModbusInfo.SampleRate;
            _datasource = dataSource.ModbusInfo;
            _groupName = groupName;
            _instrumentName = instrumentName;
            _macAddr = macAddr;
            GroupNo = groupNo;
            _instrumentConfigService = instrumentConfigService;
            _elasticGroupData = elasticGroupData;
            Channels = new List<LiveInstrumentChannelNode>();
        }

        /// <summary>
        /// Replaces the timing settings and empties Channels. Stored history rows are kept and get
        /// pruned with the new timespan on their next write.
        /// </summary>
        public void LiveInstrumentGroupNodeUpdate(int sampleRate, int recordingTimespan)
        {
            _sampleRate = sampleRate;
            _recordingTimespan = recordingTimespan;

            Channels = new List<LiveInstrumentChannelNode>();
        }

        /// <summary>
        /// Turns history on or off for one name and also empties Channels. Turning it off keeps the
        /// stored rows, but GetHistoricalValue then throws for that name.
        /// </summary>
        public void LiveInstrumentGroupNodeUpdate(string offset, bool historizing)
        {
            _withHistory[offset] = historizing;
            Channels = new List<LiveInstrumentChannelNode>();
        }

        public void UpdateGroup(ReviewerModbusGroupResponse group, StatusCode status, DateTime timesStamp)
        {
            // The response object itself is stamped with the group id. If the lookup fails,
            // GroupId is null, and WriteValue returns BadTypeMismatch without storing anything
            // because null matches none of its types.
            group.Id = GroupId;
            WriteValue("GroupId", GroupId, status, timesStamp);
           
            // BatchRunning is written only the first time or when it changes, so its source
            // timestamp marks the last transition. The cast expects the stored value to be a bool,
            // which is how WriteValue stores it.
            if (!_lastValues.ContainsKey("BatchRunning") || (bool)_lastValues["BatchRunning"].Value != group.BatchRunning)
            {
                WriteValue("BatchRunning", group.BatchRunning, status, timesStamp);
            }
            foreach(var field in group.BatchFields)
            {
                // Batch fields are keyed by this node's UId and the field number, e.g.
                // "{UId}_Field_2". A field is rewritten only when its text differs from the stored
                // one.
                if (_lastValues.ContainsKey(UId + $"_Field_{field.FieldNo}") && (string)_lastValues[UId + $"_Field_{field.FieldNo}"].Value == field.Value)
                    continue;
                WriteValue(UId + $"_Field_{field.FieldNo}", field.Value, status, timesStamp);
            }
         
            // Iterates this node's channel nodes, not the response's channels. A match needs both
            // ChannelNo and ChannelType to agree, and response channels with no matching node are
            // ignored.
            foreach(var channel in Channels)
            {
                var comChannel = group.Channels.FirstOrDefault(x => x.ChannelNo == channel.ChannelNo && x.ChannelType == channel.ChannelType);
                if (comChannel == null)
                    continue;
                // GroupId is passed to the channel node before the data point is compressed with
                // channel.Config.
                channel.UpdateChannel(comChannel, GroupId);
                var offset = comChannel.GetChannelSuffix();
                var channelName = $"ch_{comChannel.ReviewerChannelNo:D3}{offset}";
                // The collection is created only when missing and then appended to, so each
                // matched channel adds one entry holding a single compressed data point.
                if (group.DataValues == null)
                    group.DataValues = new ReviewerModbusDataValueCollection();
                List<string> Datapoints = new List<string> { comChannel.CompressDataPoint(channel.Config) };
                group.DataValues.Add(new ReviewerModbusDataValue
                {
                    ChannelUniqueId = comChannel.ChannelUniqueId,
                    DataPoints = new StringCollection(Datapoints)
                });



            }
            foreach(var message in group.Messages)
            {
                // A message is stored only when its timestamp differs from the stored message's.
                // Each write replaces the stored one, so a message whose timestamp repeats the one
                // just before it is skipped, while differing ones are all written in order.
                if (!_lastValues.ContainsKey("Message") || _lastValues["Message"].SourceTimestamp != message.Timestamp)
                {
                    WriteValue($"Message", message.Message, status, message.Timestamp);
                }
            }
        }
        public Dictionary<string, List<string>> GetDatasamples(double seconds)
        {

            // Anchors the window on the first channel's last timestamp. First throws
            // InvalidOperationException when Channels is empty. E.g. a last sample at 12:00:30
            // with seconds = 30 asks for everything from 12:00:00 on.
            var last = Channels.First().GetLastTimestamp();
               
            return GetDatasamples(last.AddSeconds(-seconds));
        }
        public Dictionary<string, List<string>> GetDatasamples(DateTime start)
        {
            var ret = new Dictionary<string, List<string>>();

            foreach (var channel in Channels)
            {
                var datapoints = new List<string>();
                string uniqueId = string.Empty;
                var samples = channel.GetHistoricalValue("Samples", start, DateTime.MaxValue.AddSeconds(-1), int.MaxValue, false, 0);
                foreach (var sample in samples)
                {
                    // Each sample's value must hold an ExtensionObject, or the cast throws.
                    // Samples that do not decode into a channel response are skipped.
                    var comSample = ExtensionObject.GetObject<ReviewerModbusChannelResponse>((ExtensionObject)sample.Value.Value);
                    if (comSample != null)
                    {
                        uniqueId = comSample.ChannelUniqueId;
                        datapoints.Add(comSample.CompressDataPoint(channel.Config));
                    }
                }
                // Each channel is keyed by the unique id of its last decoded sample. If no sample
                // decodes, the key stays string.Empty.
                ret[uniqueId] = datapoints;
            }
            // Needs history enabled for "Message", otherwise GetHistoricalValue throws
            // NotImplementedException. With returnBound false it returns the stored messages
            // stamped at or after start.
            var messages = GetHistoricalValue("Message", start, DateTime.MaxValue.AddSeconds(-1), int.MaxValue, false, 0);
            ret["messages"] = new List<string>();
            foreach(var message in messages)
            {
                // Each entry is the source ticks and the message text joined by a comma, e.g.
                // ticks 100 and "Stop" give "100,Stop".
                ret["messages"].Add(string.Join(",", new object[] { message.Value.SourceTimestamp.Ticks, message.Value.Value }));
            }
            return ret;
        }
        public string GroupId
        {
            get
            {
                // The id is looked up once and cached. A null or empty result is not cached, so
                // the next access queries again.
                if (!String.IsNullOrEmpty(_groupId))
                    return _groupId;
                Task<string> task = _elasticGroupData.GetGroupId(_groupName, _instrumentName, _macAddr);
                // Blocks the caller until the lookup finishes. A fault is swallowed and leaves
                // _groupId unchanged, so the getter returns whatever value was already there.
                try { task.Wait(); } catch (AggregateException) { }
                if(!task.IsFaulted)
                    _groupId = task.Result;
                return _groupId;
            }
        }

        public string UId { get; set; }
        public string UpdateId { get { return UId; } }

        public NodeId ParentId { get; set; }

        public ObjectNode Node { get; set; }


        public StatusCode ExecuteMethod(string method, RequestContext context, IList<Variant> inputArguments = null)
        {
            // Method names are scoped by UId, e.g. "{UId}_Start". Any other name returns
            // BadMethodInvalid.
            if(method == $"{UId}_Start")
            {
                string[] batchfields;
                // Non-string arguments become empty strings, so argument positions are kept.
                // inputArguments must not be null here, because Select throws on null.
                batchfields = inputArguments.Select(x => x.Value is string ? (string)x.Value : string.Empty).ToArray();
                // The group number comes from the stored "GroupNo" value, not the GroupNo
                // property. An int must have been stored under that name first, or the lookup
                // throws KeyNotFoundException. The call blocks until the service returns its
                // status.
                var task = _instrumentConfigService.StartBatch(_datasource, (int)_lastValues["GroupNo"].Value, batchfields);
                task.Wait();
                return task.Result;
            }
            else if(method == $"{UId}_Stop")
            {
                string[] batchfields;
                batchfields = inputArguments.Select(x => x.Value is string ? (string)x.Value : string.Empty).ToArray();
                var task = _instrumentConfigService.StopBatch(_datasource, (int)_lastValues["GroupNo"].Value, batchfields);
                task.Wait();
                return task.Result;
                
            }
            return StatusCodes.BadMethodInvalid;
        }

        public List<HistoryDataRow> GetHistoricalValue(string offset, DateTime start, DateTime end, int maxValues, bool returnBound, TimestampsToReturn timestampsToReturn)
        {
            // Names without history enabled throw NotImplementedException. Enabled names with no
            // rows yet return an empty list.
            if (_withHistory.ContainsKey(offset) && _withHistory[offset])
            {
                if (!_historicalValues.ContainsKey(offset))
                    return new List<HistoryDataRow>();

                // handle read raw where start = datetime.min and end = datetime.max
                if (start == DateTime.MinValue && end == DateTime.MaxValue)
                {
                    // A copy is returned, so changes to the result do not alter the stored
                    // history.
                    var list = new List<HistoryDataRow>();
                    list.AddRange(_historicalValues[offset]);
                    return list;
                }

                // handle read raw modified
                if (returnBound)
                {
                    // Widens the range to the nearest row before start and the nearest row after
                    // end, so bounding values are included; this relies on rows being in ascending
                    // timestamp order. E.g. rows at 10, 20, 30 and 40 with start 25 and end 35
                    // give a range of 20 to 40 and return 20, 30 and 40; without bounds only 30 is
                    // returned.
                    var firstItem = _historicalValues[offset].LastOrDefault(x => x.SourceTimestamp < start);
                    var lastItem = _historicalValues[offset].FirstOrDefault(x => x.SourceTimestamp > end);
                    if (firstItem != null)
                        start = firstItem.SourceTimestamp;
                    if (lastItem != null)
                        end = lastItem.SourceTimestamp;
                }

                // Both ends of the range are inclusive.
                return _historicalValues[offset].Where(x => x.SourceTimestamp >= start && x.SourceTimestamp <= end).ToList<HistoryDataRow>();
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        public DataValue GetRealTimeValue(string offset)
        {
            if (_lastValues.ContainsKey(offset))
                return _lastValues[offset];
            return new DataValue(StatusCodes.BadNoData);
        }

        public bool Historizing(string offset)
        {
            if (!_lastUpdate.ContainsKey(offset))
            {
                return false;
            }

            // True while the name was written within the last two sample periods, e.g. a
            // _sampleRate of 500 gives a 1000 ms window.
            return _lastUpdate[offset] > DateTime.UtcNow.AddMilliseconds(-(_sampleRate * 2));
        }

        public void SetRealTimeValue(string offset, DataValue value)
        {
            // Stores the value as given without touching _lastUpdate or history, so Historizing
            // does not see it.
            _lastValues[offset] = value;
        }

        public StatusCode WriteValue(string offset, object value, StatusCode statusCode, DateTime sourceTimeStamp)
        {
            DataValue newValue = null;
            // Only these seven CLR types are accepted. Anything else, including null, returns
            // BadTypeMismatch and leaves all state unchanged.
            if(value is float)
            {
                newValue = new DataValue((float)value, sourceTimeStamp);
            } else if (value is long)
            {
                newValue = new DataValue((long)value, sourceTimeStamp);
            }
            else if (value is double)
            {
                newValue = new DataValue((double)value, sourceTimeStamp);
            }
            else if (value is string)
            {
                newValue = new DataValue((string)value, sourceTimeStamp);
            }
            else if(value is bool)
            {
                newValue = new DataValue((bool)value, sourceTimeStamp);
            }
            else if(value is DateTime)
            {
                newValue = new DataValue((DateTime)value, sourceTimeStamp);
            }
            else if(value is int)
            {
                newValue = new DataValue((int)value, sourceTimeStamp);
            }
            else
            {
                return StatusCodes.BadTypeMismatch;
            }

            newValue.StatusCode = statusCode;
            _lastValues[offset] = newValue;
            // _lastUpdate uses server UTC time, and history pruning compares source timestamps
            // against UtcNow, so source timestamps should also be UTC.
            _lastUpdate[offset] = DateTime.UtcNow;

            if (_withHistory.ContainsKey(offset) && _withHistory[offset])
            {
                if (!_historicalValues.ContainsKey(offset))
                    _historicalValues[offset] = new List<HistoryDataRow>();
                // Before appending, prunes rows stamped more than _recordingTimespan minutes
                // before now. E.g. with 10 minutes and now at 12:10, rows stamped before 12:00 are
                // removed.
                _historicalValues[offset].RemoveAll(x => x.SourceTimestamp < DateTime.UtcNow.AddMinutes(-_recordingTimespan));
                _historicalValues[offset].Add(new HistoryDataRow() { Value = newValue, StatusCode = newValue.StatusCode, SourceTimestamp = newValue.SourceTimestamp });
            }

            return StatusCodes.Good;
        }
    }

}
