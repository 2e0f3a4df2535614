/*
 * Keeps the live state of one instrument channel for its OPC UA object node: the latest value per
 * offset string and a rolling history for the "Samples" and "Values" offsets. UpdateChannel is the
 * feed: it stamps the channel with a derived unique ID, records the whole response and its PVData,
 * trims history older than the recording timespan, and passes matching alarm responses to the
 * child alarm nodes. Readers call GetRealTimeValue, GetHistoricalValue, GetLastTimestamp and
 * Historizing against this shared state, while SetRealTimeValue and WriteValue overwrite the
 * latest values.
 */
using Evritor.Reviewer.OpcUa.Interfaces;
using NormeTra.UaBase;
using NormeTra.UaServer;

namespace Evritor.Reviewer.Services.OpcUaModel.Nodes;

public class LiveInstrumentChannelNode : IOpcUaNode
{
    /// <summary>
    /// Keyed by offset; a list exists only once UpdateChannel has created it, and rows stay in the
    /// order they were appended.
    /// </summary>
    private Dictionary<string, List<HistoryDataRow>> _historicalValues;
    private Dictionary<string, DataValue> _lastValues;
    /// <summary>
    /// Treated as milliseconds by Historizing.
    /// </summary>
    private int _sampleRate;
    /// <summary>
    /// Treated as minutes when UpdateChannel trims history.
    /// </summary>
    private int _recordingTimespan;
    public string UId { get; set; }



    public int ChannelNo { get; set; }

    public int ChannelType { get; set; }
    public string UpdateId => UId;

    public NodeId ParentId { get; set; }
    public ObjectNode Node { get; set; }

    public ReviewerModbusChannelConfig Config { get; set; }

    private DateTime _lastUpdate { get; set; }

    public List<LiveInstrumentAlarmNode> Alarms { get; set; }

    private LiveInstrumentGroupNode _groupNode;
    public LiveInstrumentChannelNode(ObjectNode node, string uId, NodeId parentId, int sampleRate,
        int recordingTimespan, LiveInstrumentGroupNode groupNode, int channelNo, int channelType, ReviewerModbusChannelConfig config)
    {
        UId = uId;
        ParentId = parentId;
        Node = node;
        _historicalValues = new Dictionary<string, List<HistoryDataRow>>();
        _lastValues = new Dictionary<string, DataValue>();
        _sampleRate = sampleRate;
        _recordingTimespan = recordingTimespan;
        _groupNode = groupNode;
        ChannelNo = channelNo;
        Alarms = new List<LiveInstrumentAlarmNode>();
        Config = config;
        ChannelType = channelType;
    }
    
    /// <summary>
    /// Only the settings and alarms change; stored history and latest values are kept, and the new
    /// timespan takes effect at the next trim. Alarms is left empty, so UpdateChannel updates no
    /// alarm until entries are added again.
    /// </summary>
    public void LiveInstrumentChannelNodeUpdate(int sampleRate, int recordingTimespan, ReviewerModbusChannelConfig config)
    {
        _sampleRate = sampleRate;
        _recordingTimespan = recordingTimespan;
        Alarms = new List<LiveInstrumentAlarmNode>();
        Config = config;
    }

    public void UpdateChannel(ReviewerModbusChannelResponse channel, string groupId)
    {
        if (channel != null)
        {
            channel.ChannelUniqueId = ChannelUniqueId(channel,groupId);
            _lastValues["ChannelUniqueId"] = new DataValue(channel.ChannelUniqueId, channel.TimeStamp);
            if (!_historicalValues.ContainsKey("Samples"))
            {
                _historicalValues.Add("Samples", new List<HistoryDataRow>());
            }
            else
            {
                // Trimming happens only on updates after the first, and compares each sample's own
                // timestamp with the current UTC time. With a 60-minute timespan at 12:00, a row
                // stamped 10:59 is removed and one stamped 11:01 is kept.
                _historicalValues["Samples"].RemoveAll(x => x != null && x.SourceTimestamp < DateTime.UtcNow.AddMinutes(-_recordingTimespan));
            }

            var sampleData = new DataValue(new Variant(channel), channel.TimeStamp);
            _lastValues["Samples"] = sampleData;
            _historicalValues["Samples"].Add(new HistoryDataRow()
                    { SourceTimestamp = channel.TimeStamp, StatusCode = StatusCodes.Good, Value = sampleData});
            if (!_historicalValues.ContainsKey("Values"))
            {
                _historicalValues.Add("Values", new List<HistoryDataRow>());
            }
            else
            {
                _historicalValues["Values"].RemoveAll(x => x != null && x.SourceTimestamp!=null && x.SourceTimestamp < DateTime.UtcNow.AddMinutes(-_recordingTimespan));
            }
            _lastValues["Values"] = new DataValue(new Variant(channel.PVData), channel.TimeStamp);
            _historicalValues["Values"].Add(new HistoryDataRow() {SourceTimestamp = channel.TimeStamp, StatusCode = StatusCodes.Good, Value =new DataValue(new Variant(channel.PVData), channel.TimeStamp) });
            // Historizing compares against the time this update arrived, not against the sample's
            // TimeStamp.
            _lastUpdate = DateTime.UtcNow;
        }

        if (channel == null)
        {
            return;
        }

        // Each alarm node receives the response entry with its AlarmNo; nodes without a matching
        // entry keep their previous state.
        foreach (var alarm in Alarms)
        {
            ReviewerModbusAlarmResponse alarmValue = channel.Alarms.FirstOrDefault(x => x.AlarmNo == alarm.AlarmNo);
            if(alarmValue!=null)
            alarm.UpdateAlarm(alarmValue,channel.TimeStamp);
        }
    }



    public StatusCode ExecuteMethod(string method, RequestContext context, IList<Variant>? inputArguments = null)
    {
        throw new NotImplementedException();
    }

    public DateTime GetLastTimestamp()
    {
        if (_historicalValues.ContainsKey("Samples"))
        {
            // Returns the most recently appended row, which UpdateChannel always adds right after
            // creating the list.
            return _historicalValues["Samples"].Last().SourceTimestamp;
        }

        return DateTime.MinValue;
    }

    public List<HistoryDataRow> GetHistoricalValue(string offset, DateTime start, DateTime end, int maxValues,
        bool returnBound, TimestampsToReturn timestampsToReturn)
    {
        if (!_historicalValues.ContainsKey(offset))
        {
            throw new NotImplementedException();
        }

        // A request for the whole range returns every stored row.
        if (start == DateTime.MinValue && end == DateTime.MaxValue)
        {
            var retList = new List<HistoryDataRow>();
            retList.AddRange(_historicalValues[offset]);

            return retList;
        }

        // Widens the range to the timestamp of the last stored row before start and the first
        // after end, so rows just outside the request are returned as bounds.
        if (returnBound)
        {
            // Example: with rows at 10:00, 10:05, 10:10 and 10:15 and a request for 10:06 to
            // 10:09, start becomes 10:05 and end 10:10, so both neighbouring rows are returned.
            var prev = _historicalValues[offset].LastOrDefault(x => x.SourceTimestamp < start);
            var nxt = _historicalValues[offset].FirstOrDefault(x => x.SourceTimestamp > end);
            if (prev != null)
            {
                start = prev.SourceTimestamp;
            }

            if (nxt != null)
            {
                end = nxt.SourceTimestamp;
            }
        }

        return _historicalValues[offset]
            .Where(x => x != null && x.SourceTimestamp != null && x.SourceTimestamp >= start && x.SourceTimestamp <= end).ToList();
    }

    public DataValue GetRealTimeValue(string offset)
    {
        if (!_lastValues.ContainsKey(offset))
        {
            // Until the first update or write for this offset, readers get a BadNoData value.
            return new DataValue(StatusCodes.BadNoData);
        }

        return _lastValues[offset];
    }

    public bool Historizing(string offset)
    {
        // Gives the same answer for every offset. With a 1000 ms sample rate, this is true only if
        // an update arrived in the last 2000 ms.
        return _lastUpdate > DateTime.UtcNow.AddMilliseconds(-_sampleRate * 2);
    }

    public void SetRealTimeValue(string offset, DataValue value)
    {
        _lastValues[offset] = value;
        // History grows only for offsets that UpdateChannel has already started; rows added here
        // are not trimmed until the next UpdateChannel call.
        if (_historicalValues.ContainsKey(offset))
        {
            _historicalValues[offset].Add(new HistoryDataRow()
            {
                Value = value,
                StatusCode = value.StatusCode,
                SourceTimestamp = value.SourceTimestamp
            });
        }
    }

    public StatusCode WriteValue(string offset, object? value, StatusCode statusCode, DateTime sourceTimeStamp)
    {
        // An ExtensionObject that decodes to an alarm config is stored without a source timestamp;
        // if decoding gives null, it matches none of the types below and gets BadTypeMismatch.
        if (value is ExtensionObject)
        {
            ReviewerModbusAlarmConfig v = ExtensionObject.GetObject<ReviewerModbusAlarmConfig>((ExtensionObject)value);
            if (v != null)
            {
                _lastValues[offset] = new DataValue(new Variant(v));

                return StatusCodes.Good;
            }
        }
        DataValue dataValue = null;
        if (value is float)
        {
            dataValue = new DataValue((float)value, sourceTimeStamp);
        }
        else if (value is double)
        {
            dataValue = new DataValue((double)value, sourceTimeStamp);
        }
        else if (value is string)
        {
            dataValue = new DataValue((string)value, sourceTimeStamp);
        }
        else if (value is bool)
        {
            dataValue = new DataValue((bool)value, sourceTimeStamp);
        }
        else if (value is DateTime)
        {
            dataValue = new DataValue((DateTime)value, sourceTimeStamp);
        }
        else if (value is int)
        {
            dataValue = new DataValue((int)value, sourceTimeStamp);
        }
        else
        {
            return StatusCodes.BadTypeMismatch;
        }

        // Writes change only the latest value and never the history.
        _lastValues[offset] = dataValue;
        return StatusCodes.Good;
    }

    /// <summary>
    /// Builds a Base64 ID from 4 bytes of channel number, 4 bytes of channel type, the ASCII
    /// channel name followed by "!#!", and then the ASCII group ID. The numbers come from the
    /// response, not from this node's properties. BitConverter uses the machine's byte order, so on
    /// a little-endian host channel 3 becomes 03 00 00 00.
    /// </summary>
    private string ChannelUniqueId(ReviewerModbusChannelResponse channelResponse, string groupId)
    {
        byte[] groupBytes = System.Text.Encoding.ASCII.GetBytes(groupId);
        byte[] channelNoBytes = BitConverter.GetBytes(channelResponse.ReviewerChannelNo);
        byte[] channelTypeBytes = BitConverter.GetBytes(channelResponse.ReviewerChannelType);
        byte[] nameBytes = System.Text.Encoding.ASCII.GetBytes(channelResponse.ChannelName+"!#!");
        // The 8 extra bytes hold the two numbers placed in front of the name.
        byte[] combined = new byte[groupBytes.Length + nameBytes.Length + 8];

        Array.Copy(channelNoBytes, 0, combined, 0, 4);
        Array.Copy(channelTypeBytes, 0, combined, 4, 4);
        Array.Copy(nameBytes, 0, combined, 8, nameBytes.Length);
        Array.Copy(groupBytes, 0, combined, 8+nameBytes.Length, groupBytes.Length);
        return Convert.ToBase64String(combined);
    }
}
