/*
 * Keeps the live values of one Modbus data source as an OPC UA node, with an optional rolling
 * history per value and a push of each numeric historized write to the alerter hub. Values are
 * keyed by an offset string "live_s{service}_d{source}_dv{value}", built in the constructor and
 * parsed again in WriteValue. WriteValue stores the latest value and write time, trims and extends
 * the history buffer when history is on for that offset, and then broadcasts. GetHistoricalValue
 * and GetDatasamples read that buffer, and Historizing reads the write times. History is only
 * recorded after LiveNodeUpdate(offset, true) has switched it on for an offset.
 */
using System.Collections.Generic;
using NormeTra.UaBase;
using NormeTra.UaServer;
using Evritor.Reviewer.OpcUa.Interfaces;
using System;
using Evritor.Reviewer.Services.Hubs;
using System.Linq;
using ReviewerServices.Data.Models;
using Reviewer.Modbus.Templates;
using System.Text;
using System.Globalization;

namespace Evritor.Reviewer.Services.OpcUaModel.Nodes
{
    public class LiveNode : IOpcUaNode
    {
        /// <summary>
        /// One list per offset, oldest row first, because WriteValue appends. Rows older than the
        /// recording timespan are dropped on the next write to the same offset.
        /// </summary>
        private Dictionary<string, List<HistoryDataRow>> _historicalValues;
        private Dictionary<string, DataValue> _lastValues;
        /// <summary>
        /// Starts empty, so no offset keeps history until LiveNodeUpdate(offset, true) sets it.
        /// This flag is separate from DataSourceValue.WithHistory, which GetDatasamples uses to
        /// choose channels.
        /// </summary>
        private Dictionary<string, bool> _withHistory;
        /// <summary>
        /// UTC time of the last WriteValue per offset; Historizing compares it with the sample
        /// rate.
        /// </summary>
        private Dictionary<string, DateTime> _lastUpdate;

        private ModbusDataSource _dataSource;
        private int _sampleRate;
        private int _recordingTimespan;

        public LiveNode(ObjectNode node, ModbusDataSource dataSource, NodeId parentId)
        {
            _dataSource = dataSource;
            UId = $"LiveDatasource_{dataSource.Id}";
            ParentId = parentId;
            Node = node;

            _historicalValues = new Dictionary<string, List<HistoryDataRow>>();
            _lastValues = new Dictionary<string, DataValue>();
            _withHistory = new Dictionary<string, bool>();
            _lastUpdate = new Dictionary<string, DateTime>();

            _recordingTimespan = _dataSource.RecordingTimespan;
            _sampleRate = _dataSource.SampleRate;

            // For example, service 3 and source 7 give "live_s3_d7", and value 12 becomes the
            // offset "live_s3_d7_dv12". Dictionary.Add throws if two values share an Id.
            var commonPath = $"live_s{_dataSource.Service.Id}_d{_dataSource.Id}";

            foreach (var value in _dataSource.DataSourceValues)
            {
                _historicalValues.Add($"{commonPath}_dv{value.Id}", new List<HistoryDataRow>());
                // Each value reads as BadNoData until its first write.
                _lastValues.Add($"{commonPath}_dv{value.Id}", new DataValue(StatusCodes.BadNoData));
            }
        }

        /// <summary>
        /// Replaces the source and its timing settings but does not rebuild the dictionaries.
        /// Values that are new in the source get their entries on first write.
        /// </summary>
        public void LiveNodeUpdate(ModbusDataSource dataSource)
        {
            _dataSource = dataSource;
            _sampleRate = dataSource.SampleRate;
            _recordingTimespan = dataSource.RecordingTimespan;
        }

        public void LiveNodeUpdate(string offset, bool withHisktory)
        {
            _withHistory[offset] = withHisktory;
        }

        public string UId { get; set; }

        public string UpdateId => UId;

        public NodeId ParentId { get; set; }

        public ObjectNode Node { get; set; }

        public StatusCode ExecuteMethod(string method, RequestContext context, IList<Variant> inputArguments = null)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// For offsets with history on, it filters the buffer by source timestamp, both ends
        /// inclusive.
        /// </summary>
        public List<HistoryDataRow> GetHistoricalValue(string offset, DateTime start, DateTime end, int maxValues, bool returnBound,
            TimestampsToReturn timestampsToReturn)
        {
            if (_withHistory.ContainsKey(offset) && _withHistory[offset])
            {
                if (!_historicalValues.ContainsKey(offset))
                {
                    throw new NotImplementedException();
                }

                // An unbounded request (MinValue to MaxValue) returns the whole buffer.
                if (start == DateTime.MinValue && end == DateTime.MaxValue)
                {
                    var returnValuesList = new List<HistoryDataRow>();
                    // The rows are copied into a new list, so callers cannot change the internal
                    // buffer.
                    returnValuesList.AddRange(_historicalValues[offset]);
                    return returnValuesList;
                }

                // Rows are stored oldest first, so these searches find the nearest row before start
                // and the first row after end, and the window is widened to include them.
                if (returnBound)
                {
                    // For example, with rows at 10:00, 10:05, 10:10 and 10:15 and a window from
                    // 10:06 to 10:12, the widened window runs from 10:05 to 10:15 and returns
                    // three rows. If no row lies outside a side, that side stays unchanged.
                    var start2 = _historicalValues[offset].LastOrDefault(x => x.SourceTimestamp < start);
                    var end2 = _historicalValues[offset].FirstOrDefault(x => x.SourceTimestamp > end);
                    if (start2 != null)
                    {
                        start = start2.SourceTimestamp;
                    }
                    if (end2 != null)
                    {
                        end = end2.SourceTimestamp;
                    }
                }

                return _historicalValues[offset].Where(x => x.SourceTimestamp >= start && x.SourceTimestamp <= end).ToList();
            }

            throw new NotImplementedException();
        }

        /// <summary>
        /// Takes a window that ends at the newest row of the first channel marked WithHistory and
        /// reaches back the given number of seconds. For example, a newest row at 12:00:30 with
        /// seconds = 30 starts the window at 12:00:00. It returns an empty map when there is no
        /// source, no such channel or no rows.
        /// </summary>
        public Dictionary<string, List<string>>
            GetDatasamples(double seconds)
        {
            if (_dataSource == null || _dataSource.DataSourceValues == null)
            {
                return new Dictionary<string, List<string>>();
            }

            var channel = _dataSource.DataSourceValues.FirstOrDefault(x => x.WithHistory);
            if (channel == null)
            {
                return new Dictionary<string, List<string>>();
            }

            var channelUniqueId = $"live_s{_dataSource.Service.Id}_d{_dataSource.Id}_dv{channel.Id}";
            if (_historicalValues.ContainsKey(channelUniqueId) && _historicalValues[channelUniqueId].Count > 0)
            {
                DateTime begin = _historicalValues[channelUniqueId].Last().SourceTimestamp;
                DateTime start = begin.AddSeconds(-seconds);

                return GetDatasamples(start);
            }
            return new Dictionary<string, List<string>>();
        }

        /// <summary>
        /// Collects, for every WithHistory channel that has a buffer, its rows at or after start.
        /// Each map key is the encoded channel id from ChannelUniqueId, not the offset.
        /// </summary>
        public Dictionary<string, List<string>>
            GetDatasamples(DateTime start)
        {
            var datasamples = new Dictionary<string, List<string>>();
            var channels = _dataSource.DataSourceValues.Where(x => x.WithHistory);

            foreach (var channel in channels)
            {
                var channelUniqueId = $"live_s{_dataSource.Service.Id}_d{_dataSource.Id}_dv{channel.Id}";
                if (_historicalValues.ContainsKey(channelUniqueId))
                {
                    List<string> payload = new List<string>();
                    foreach (var item in _historicalValues[channelUniqueId].Where(x => x.SourceTimestamp >= start))
                    {
                        float value;
                        // Only the listed value types are converted; for any other type the sample
                        // value is 0.
                        switch (channel.DataSourceValueType)
                        {
                            case ModbusDataSourceValueType.ANALOGUECURRENTLOOPLIST:
                            case ModbusDataSourceValueType.ANALOGUECURRENTLOOPLISTDBASE:
                            case ModbusDataSourceValueType.ANALOGUECURRENTLOOPLISTSEXT:
                            case ModbusDataSourceValueType.ANALOGUECURRENTLOOPLISTSINTERVAL:
                            case ModbusDataSourceValueType.ANALOGUECURRENTLOOPLISTPERCENT:
                            case ModbusDataSourceValueType.DIGITALENTITYDIGITALINPUTS:
                            case ModbusDataSourceValueType.ENTITYDIGITALINPUTSNOTTIMED:
                                value = (float)Convert.ToDouble(item.Value.Value);
                                break;
                            default:
                                value = 0;
                                break;
                        }
                        // The formatted value uses the current culture, so a decimal comma is
                        // replaced with a dot. For example, 3.14159 with a precision of 2 gives
                        // "3.14".
                        var data = value.ToString($"F{channel.DigitalPrecision}").Replace(",", ".");
                        // Each sample is "ticks,0,raw,False,formatted". The raw value uses the
                        // invariant culture, and the bool is written as "False".
                        var dataToAdd = string.Join(",", item.SourceTimestamp.Ticks, 0, value.ToString(CultureInfo.InvariantCulture), false, data);
                        payload.Add(dataToAdd);
                    }

                    datasamples[ChannelUniqueId(channel)] = payload;
                }
            }
            return datasamples;
        }

        /// <summary>
        /// Builds a Base64 id from these bytes, in order: the first 4 bytes of the channel Id, 4
        /// zero bytes, the ASCII channel name followed by "!#!", and the ASCII UId. The integer
        /// bytes follow machine byte order.
        /// </summary>
        private string ChannelUniqueId(ModbusDataSourceValue channelResponse)
        {
            byte[] GroupIdEncode = Encoding.ASCII.GetBytes(UId);
            byte[] ChannelIdEncode = BitConverter.GetBytes(channelResponse.Id);
            byte[] ReviewerChannelIdEncode = BitConverter.GetBytes(0);
            byte[] ChannelNameEncode = Encoding.ASCII.GetBytes(channelResponse.Name + "!#!");

            byte[] uniqueChannelId = new byte[GroupIdEncode.Length + ChannelNameEncode.Length + 8];
            Array.Copy(ChannelIdEncode, 0, uniqueChannelId, 0, 4);
            Array.Copy(ReviewerChannelIdEncode, 0, uniqueChannelId, 4, 4);
            Array.Copy(ChannelNameEncode, 0, uniqueChannelId, 8, ChannelNameEncode.Length);
            Array.Copy(GroupIdEncode, 0, uniqueChannelId, 8 + ChannelNameEncode.Length, GroupIdEncode.Length);

            return Convert.ToBase64String(uniqueChannelId);
        }

        public DataValue GetRealTimeValue(string offset)
        {
            return _lastValues.ContainsKey(offset) ? _lastValues[offset] : new DataValue(StatusCodes.BadNoData);
        }

        /// <summary>
        /// True only while the last write is younger than two sample periods. For example, with a
        /// sample rate of 1000 ms, a write within the last 2 seconds counts.
        /// </summary>
        public bool Historizing(string offset)
        {
            if (!_lastUpdate.ContainsKey(offset))
            {
                return false;
            }

            return _lastUpdate[offset] > DateTime.UtcNow.AddMilliseconds(-_sampleRate * 2);
        }

        /// <summary>
        /// Sets only the latest value; it does not touch the write time or history and does not
        /// broadcast.
        /// </summary>
        public void SetRealTimeValue(string offset, DataValue value)
        {
            _lastValues[offset] = value;
        }

        /// <summary>
        /// Accepts only float, long, double, string, bool, DateTime and int. Any other type returns
        /// BadTypeMismatch and stores nothing.
        /// </summary>
        public StatusCode WriteValue(string offset, object value, StatusCode statusCode,
            DateTime sourceTimeStamp)
        {
            DataValue toSave = null;

            if (value is float)
            {
                toSave = new DataValue(new Variant((float)value), sourceTimeStamp);
            }
            else if (value is long)
            {
                toSave = new DataValue(new Variant((long)value), sourceTimeStamp);
            }
            else if (value is double)
            {
                toSave = new DataValue(new Variant((double)value), sourceTimeStamp);
            }
            else if (value is string)
            {
                toSave = new DataValue(new Variant((string)value), sourceTimeStamp);
            }
            else if (value is bool)
            {
                toSave = new DataValue(new Variant((bool)value), sourceTimeStamp);
            }
            else if (value is DateTime)
            {
                toSave = new DataValue(new Variant((DateTime)value), sourceTimeStamp);
            }
            else if (value is int)
            {
                toSave = new DataValue(new Variant((int)value), sourceTimeStamp);
            }
            else
            {
                return StatusCodes.BadTypeMismatch;
            }

            _lastValues[offset] = toSave;
            // Historizing reads this write time.
            _lastUpdate[offset] = DateTime.UtcNow;

            if (_withHistory.ContainsKey(offset) && _withHistory[offset])
            {
                if (!_historicalValues.ContainsKey(offset))
                {
                    _historicalValues[offset] = new List<HistoryDataRow>();
                }
                else
                {
                    // Trimming happens only on writes to this offset, by SourceTimestamp against
                    // UTC now minus the timespan in minutes.
                    _historicalValues[offset].RemoveAll(x => x != null && x.SourceTimestamp < DateTime.UtcNow.AddMinutes(-_recordingTimespan));
                }

                _historicalValues[offset].Add(new HistoryDataRow
                {
                    Value = toSave,
                    StatusCode = toSave.StatusCode,
                    SourceTimestamp = toSave.SourceTimestamp
                });

                double val;
                // Values whose text does not parse as a double, such as bools, are stored and
                // historized but not broadcast.
                if (double.TryParse(toSave.Value.ToString(), out val))
                {
                    // The channel number is the text after the last "_dv", for example 12 from
                    // "live_s3_d7_dv12". If no value in the source has that Id, nothing is sent.
                    int channelNo = Convert.ToInt32(offset.Substring(offset.LastIndexOf("_dv") + 3));
                    var channel = _dataSource.DataSourceValues.FirstOrDefault(x => x.Id == channelNo);
                    if (channel != null)
                    {
                        // The broadcast holds one group, named after UId, with one channel
                        // carrying the new value.
                        var response = new ReviewerModbusInstrumentResponse
                        {
                            RecordingTimeSpan = _recordingTimespan,
                            SampleRate = _sampleRate,
                            TimeStamp = toSave.SourceTimestamp,
                            Groups = new ReviewerModbusGroupResponseCollection()
                        };

                        var group = new ReviewerModbusGroupResponse
                        {
                            Id = UId,
                            GroupName = UId,
                            Channels = new ReviewerModbusChannelResponseCollection()
                        };

                        var channelResponse = new ReviewerModbusChannelResponse
                        {
                            ChannelNo = channelNo,
                            ReviewerChannelNo = channelNo,
                            ChannelName = offset,
                            PVData = val,
                            TimeStamp = toSave.SourceTimestamp,
                            ChannelUniqueId = this.ChannelUniqueId(channel)
                        };

                        group.Channels.Add(channelResponse);
                        response.Groups.Add(group);

                        AlerterHub.LiveUpdate(response);
                    }
                }

            }

            return StatusCodes.Good;
        }
    }
}
