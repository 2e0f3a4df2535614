/*
 * Represents one live instrument in the OPC UA model and passes each decoded instrument response
 * on to its group nodes. WriteValue decodes an ExtensionObject response, and each matching
 * LiveInstrumentGroupNode fills in group ids and channel data points. The amended response is then
 * stored and pushed through AlerterHub. Plain scalar writes go into the same latest-value, history
 * and last-update maps as in the group node. GetRealTimeValue also derives the instrument clock
 * from a stored tick offset.
 */
using System;
using System.Collections.Generic;
using Evritor.Reviewer.OpcUa.Interfaces;
using ReviewerServices.Data.Models.ViewModels;
using Evritor.Reviewer.Services.Hubs;
using NormeTra.UaBase;
using NormeTra.UaServer;
using System.Linq;
using ReviewerServices.Data.Models;
namespace Evritor.Reviewer.Services.OpcUaModel.Nodes
{
    public class LiveInstrumentNode: IOpcUaNode
    {
        /// <summary>
        /// Latest DataValue for each variable name. "AdjustedTicks" must hold a long here, or
        /// InstrumentDateTime cannot be derived.
        /// </summary>
        private Dictionary<string, DataValue> _lastValues;
        private Dictionary<string, bool> _withHistory;
        private Dictionary<string, List<HistoryDataRow>> _historicalValues;
        /// <summary>
        /// Server UTC time of each name's last stored write, read by Historizing.
        /// </summary>
        private Dictionary<string, DateTime> _lastUpdate;


        /// <summary>
        /// Historizing uses this as milliseconds; the value is a window of two sample periods.
        /// </summary>
        private int _sampleRate;
        /// <summary>
        /// Minutes of history kept per name.
        /// </summary>
        private int _recordingTimespan;
        /// <summary>
        /// Group nodes that WriteValue updates, matched to response groups by GroupNo.
        /// </summary>
        public List<LiveInstrumentGroupNode> Groups { get; set; }

        public LiveInstrumentNode(ObjectNode node, InstrumentCardViewModel dataSource, NodeId parentId)
        {
            // The id combines the server and instrument ids, e.g. ServerId 3 and Id 7 give
            // "LiveInstrument_s3_d7".
            UId = $"LiveInstrument_s{dataSource.ServerId}_d{dataSource.Id}";
            ParentId = parentId;
            Node = node;
            _lastValues = new Dictionary<string, DataValue>();
            _withHistory = new Dictionary<string, bool>();
            _historicalValues = new Dictionary<string, List<HistoryDataRow>>();
            _lastUpdate = new Dictionary<string, DateTime>();
            _recordingTimespan = dataSource.ModbusInfo.RecordingTimespan;
            _sampleRate = dataSource.ModbusInfo.SampleRate;
            Groups = new List<LiveInstrumentGroupNode>();
        }

        /// <summary>
        /// Replaces the timing settings and empties Groups, so group nodes must be added again.
        /// Stored values and history remain.
        /// </summary>
        public void LiveInstrumentNodeUpdate(int sampleRate, int recordingTimespan)
        {
            _sampleRate = sampleRate;
            _recordingTimespan = recordingTimespan;
            Groups = new List<LiveInstrumentGroupNode>();
        }

        /// <summary>
        /// Unlike the group node's matching overload, this only sets the history flag and leaves
        /// Groups intact.
        /// </summary>
        public void LiveInstrumentNodeUpdate(string offset, bool withHistory)
        {
            _withHistory[offset] = withHistory;
        }




        public string UId { get; set; }
        public string UpdateId { get { return UId; } }

        public NodeId ParentId { get; set; }

        public ObjectNode Node { get; set; }


        public StatusCode ExecuteMethod(string method, RequestContext context, IList<Variant> inputArguments = null)
        {
            throw new NotImplementedException();
        }

        public List<HistoryDataRow> GetHistoricalValue(string offset, DateTime start, DateTime end, int maxValues, bool returnBound, TimestampsToReturn timestampsToReturn)
        {
            // History must be enabled for the name. An enabled name with no rows yet throws
            // NotImplementedException here, where the group node returns an empty list.
            if (_withHistory.ContainsKey(offset) && _withHistory[offset])
            {
                if (!_historicalValues.ContainsKey(offset))
                    throw new NotImplementedException();

                // handle read raw where start = datetime.min and end = datetime.max
                if (start == DateTime.MinValue && end == DateTime.MaxValue)
                {
                    var list = new List<HistoryDataRow>();
                    list.AddRange(_historicalValues[offset]);
                    return list;
                }

                // handle read raw modified
                if (returnBound)
                {
                    // Same bounding rule as in the group node: the range widens to the nearest row
                    // outside each end, assuming rows are in ascending timestamp order.
                    var firstItem = _historicalValues[offset].LastOrDefault(x => x.SourceTimestamp < start);
                    var lastItem = _historicalValues[offset].FirstOrDefault(x => x.SourceTimestamp > end);
                    if (firstItem != null)
                        start = firstItem.SourceTimestamp; 
                    if (lastItem != null)
                        end = lastItem.SourceTimestamp;
                }

                return _historicalValues[offset].Where(x => x.SourceTimestamp >= start && x.SourceTimestamp <= end).ToList<HistoryDataRow>();
            }
            else
            {
                throw new NotImplementedException();
            }
        }


        public DataValue GetRealTimeValue(string offset)
        {
            // "InstrumentDateTime" is computed on every read as current UTC plus the stored tick
            // offset, so it keeps advancing between writes. E.g. an offset of 10,000,000 ticks
            // puts it one second ahead of the server clock. Its source timestamp is that of
            // "AdjustedTicks", and without that value the read returns BadNoData.
            if(offset == "InstrumentDateTime")
            {
                if (!_lastValues.ContainsKey("AdjustedTicks"))
                    return new DataValue(StatusCodes.BadNoData);
                return new DataValue(DateTime.UtcNow.AddTicks((long)_lastValues["AdjustedTicks"].Value), _lastValues["AdjustedTicks"].SourceTimestamp);

            }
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

            return _lastUpdate[offset] > DateTime.UtcNow.AddMilliseconds(-(_sampleRate * 2));
        }

        /// <summary>
        /// Bypasses _lastUpdate and history, so Historizing does not see values set here.
        /// </summary>
        public void SetRealTimeValue(string offset, DataValue value)
        {
            _lastValues[offset] = value;
        }

        public StatusCode WriteValue(string offset, object value, StatusCode statusCode, DateTime sourceTimeStamp)
        {
            DataValue newValue = null;
            // The response path stores no history rows, and it stamps the stored value with the
            // response's TimeStamp rather than with sourceTimeStamp.
            if (value is ExtensionObject)
            {
                var val = ExtensionObject.GetObject<ReviewerModbusInstrumentResponse>((ExtensionObject)value);
                if(val != null)
                {
                    // Response groups without a node are ignored. Each matched group node writes
                    // into the response object, so this loop must run before the response is
                    // stored and broadcast.
                    foreach(var group in Groups)
                    {
                        var gr = val.Groups.FirstOrDefault(x => x.GroupNo == group.GroupNo);
                        if (gr != null)
                            group.UpdateGroup(gr, statusCode, sourceTimeStamp);
                    }
                    // The stored value wraps the same response object that the group nodes just
                    // amended.
                    _lastValues[offset] = new DataValue(new Variant((IEncodeable)val),val.TimeStamp);
                    _lastUpdate[offset] = DateTime.UtcNow;
                }
                // The broadcast runs after the group updates, so listeners receive the amended
                // response.
                AlerterHub.LiveUpdate(val);
                if (val != null)
                    return StatusCodes.Good;
            }
            // A decoded ExtensionObject returns above; anything else not in this type chain
            // reaches BadTypeMismatch.
            if (value is float)
            {
                newValue = new DataValue((float)value, sourceTimeStamp);
            }
            else if (value is long)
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
            else if (value is DateTime)
            {
                newValue = new DataValue((DateTime)value, sourceTimeStamp);
            }
            else if (value is int)
            {
                newValue = new DataValue((int)value, sourceTimeStamp);
            }
            else
            {
                return StatusCodes.BadTypeMismatch;
            }

            // Scalar writes replace the latest value and record the update time before history is
            // considered.
            _lastValues[offset] = newValue;
            _lastUpdate[offset] = DateTime.UtcNow;

            // Only names flagged through LiveInstrumentNodeUpdate(offset, true) get history rows.
            if (_withHistory.ContainsKey(offset) && _withHistory[offset])
            {
                if (!_historicalValues.ContainsKey(offset))
                    _historicalValues[offset] = new List<HistoryDataRow>();

                // As in the group node, rows older than the recording timespan in minutes are
                // dropped before each append, so each history holds a rolling window.
                _historicalValues[offset].RemoveAll(x => x.SourceTimestamp < DateTime.UtcNow.AddMinutes(-_recordingTimespan));
                _historicalValues[offset].Add(new HistoryDataRow() { Value = newValue, StatusCode = newValue.StatusCode, SourceTimestamp = newValue.SourceTimestamp });
            }

            return StatusCodes.Good;
        }
    }

}
