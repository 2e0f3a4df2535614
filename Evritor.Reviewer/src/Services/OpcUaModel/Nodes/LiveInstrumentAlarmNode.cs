/*
 * Tracks the live state of one Modbus alarm in memory. UpdateAlarm is called directly, or through
 * WriteValue with an alarm response. It records the latest Status, Active and Unacknoledged
 * values, and it adds rows to the Active and Unacknoledged histories only when the value changes.
 * Each call first drops rows older than the recording timespan. GetHistoricalValue filters those
 * in-memory lists, and Historizing reports Active as historized while updates keep arriving within
 * twice the sample rate. The "Acknoledge" method sends the stored Status back through the config
 * service.
 */
using Evritor.Reviewer.OpcUa.Interfaces;
using Evritor.Reviewer.Services.Interfaces;
using ReviewerServices.Data.Models;
using NormeTra.UaBase;
using NormeTra.UaServer;

namespace Evritor.Reviewer.Services.OpcUaModel.Nodes
{
    public class LiveInstrumentAlarmNode : IOpcUaNode
    {
        /// <summary>
        /// Latest value per offset. UpdateAlarm fills "Status", "Active" and "Unacknoledged", and
        /// WriteValue and SetRealTimeValue can add any offset.
        /// </summary>
        private Dictionary<string, DataValue> _lastValues;
        /// <summary>
        /// Rows per offset, kept in insertion order. Only UpdateAlarm creates these lists, so
        /// GetHistoricalValue throws for any offset UpdateAlarm has not touched.
        /// </summary>
        private Dictionary<string, List<HistoryDataRow>> _historicalValues;
        private readonly IInstrumentConfigService _instrumentConfigService;
        private readonly ModbusInstrumentInfo _datasource;

        /// <summary>
        /// Sample rate is read as milliseconds, in Historizing. Recording timespan is read as
        /// minutes, in the history trimming.
        /// </summary>
        private int _sampleRate { get; set; }
        private int _recordingTimespan { get; set; }
        /// <summary>
        /// UTC arrival time of the last UpdateAlarm call.
        /// </summary>
        private DateTime _lastUpdate { get; set; }

        public string UId { get; set; }
        public int AlarmNo { get; set; }

        /// <summary>
        /// Always equal to UId.
        /// </summary>
        public string UpdateId { get => UId; }


        public NodeId ParentId { get; set; }

        public ObjectNode Node { get; set; }

        public LiveInstrumentAlarmNode(ObjectNode node, string uId, NodeId parentId, ModbusInstrumentInfo datasource, 
            int alarmNo, IInstrumentConfigService instrumentConfigService)
        {
            this.UId = uId;
            this._instrumentConfigService = instrumentConfigService;
            this._datasource = datasource;
            this.ParentId = parentId;
            this.Node = node;
            this._lastValues = new Dictionary<string, DataValue>();
            this._historicalValues = new Dictionary<string, List<HistoryDataRow>>();

            // Both values are copied from the data source once; later changes must go through
            // LiveInstrumentAlarmNodeUpdate.
            this._sampleRate = datasource.SampleRate;
            this._recordingTimespan = datasource.RecordingTimespan;
            this.AlarmNo = alarmNo;
        }

        /// <summary>
        /// New values take effect at the next UpdateAlarm trim or Historizing check; existing rows
        /// are not trimmed straight away.
        /// </summary>
        public void LiveInstrumentAlarmNodeUpdate(int sampleRate, int recordingTimespan)
        {
            this._sampleRate = sampleRate;
            this._recordingTimespan = recordingTimespan;
        }
        public void UpdateAlarm(ReviewerModbusAlarmResponse alarm, DateTime timeStamp)
        {
            // A null alarm changes nothing, not even _lastUpdate.
            if (alarm != null)
            {
                // Builds a key from UId and the alarm's number; for example, UId "n" with AlarmNo
                // 3 gives "n_a3".
                var hidingName = $"{this.UId}_a{alarm.AlarmNo}";

                if (!this._historicalValues.ContainsKey(hidingName))
                    this._historicalValues[hidingName] = new List<HistoryDataRow>();
                else
                {
                    // The cutoff is taken from DateTime.UtcNow, so row timestamps are compared as
                    // UTC. With a 60-minute timespan at 12:00 UTC, rows before 11:00 are removed.
                    this._historicalValues[hidingName].RemoveAll(x => x.SourceTimestamp < DateTime.UtcNow.AddMinutes(-this._recordingTimespan));
                }

                if (!this._historicalValues.ContainsKey("Active"))
                    this._historicalValues["Active"] = new List<HistoryDataRow>();
                else
                {
                    this._historicalValues["Active"].RemoveAll(x => x.SourceTimestamp < DateTime.UtcNow.AddMinutes(-this._recordingTimespan));
                }

                // A row is added only on the first update or when the value differs from the
                // stored last value. For example, Active true, true, false adds two rows. The
                // comparison relies on the stored "Active" value being a bool.
                if (!this._lastValues.ContainsKey("Active") || (bool)this._lastValues["Active"].Value != alarm.Active)
                    this._historicalValues["Active"].Add(new HistoryDataRow { SourceTimestamp = timeStamp, StatusCode = StatusCodes.Good, Value = new DataValue(alarm.Active, timeStamp) });

                if (!this._historicalValues.ContainsKey("Unacknoledged"))
                    this._historicalValues["Unacknoledged"] = new List<HistoryDataRow>();
                else
                {
                    this._historicalValues["Unacknoledged"].RemoveAll(x => x.SourceTimestamp < DateTime.UtcNow.AddMinutes(-this._recordingTimespan));
                }

                if (!this._lastValues.ContainsKey("Unacknoledged") || (bool)this._lastValues["Unacknoledged"].Value != alarm.Unacknoledged)
                    this._historicalValues["Unacknoledged"].Add(new HistoryDataRow { SourceTimestamp = timeStamp, StatusCode = StatusCodes.Good, Value = new DataValue(alarm.Unacknoledged, timeStamp) });


                // The last values are overwritten only after both change checks, because those
                // checks compare against the previous values.
                this._lastValues["Status"] = new DataValue(new Variant(alarm), timeStamp);
                this._lastValues["Active"] = new DataValue(alarm.Active, timeStamp);
                this._lastValues["Unacknoledged"] = new DataValue(alarm.Unacknoledged, timeStamp);
                // Uses the arrival time rather than the alarm's timeStamp, so Historizing measures
                // how recently updates came in.
                this._lastUpdate = DateTime.UtcNow;
            }
        }

        public StatusCode ExecuteMethod(string method, RequestContext context, IList<Variant> inputArguments = null)
        {
            // "Acknoledge" is the only method recognised; anything else returns BadMethodInvalid.
            if (method == "Acknoledge")
            {                
                if (this._lastValues.ContainsKey("Status"))
                {
                    // The stored Status is a Variant wrapping the alarm response, so it is turned
                    // back into that type through its ExtensionObject.
                    var vObj = this._lastValues["Status"].WrappedValue;
                    
                    var alarm = ExtensionObject.GetObject<ReviewerModbusAlarmResponse>(vObj.ToExtensionObject());
                    if(alarm!= null)
                    {
                        // Blocks until the service answers and returns its uint result as the
                        // status code. A faulted task rethrows from Wait as an AggregateException.
                        Task<uint> task =this._instrumentConfigService.AckAlarm(this._datasource, alarm);
                        task.Wait();
                        return task.Result;
                    }
                    
                }
                // Also returned when no Status has been stored yet, meaning no UpdateAlarm call
                // has run.
                return StatusCodes.BadMethodInvalid;
                

            }
            return StatusCodes.BadMethodInvalid;
        }

        public List<HistoryDataRow> GetHistoricalValue(string offset, DateTime start, DateTime end, int maxValues, bool returnBound, TimestampsToReturn timestampsToReturn)
        {
            // Offsets with no stored history throw, even those that have a last value.
            if (!this._historicalValues.ContainsKey(offset))
            {
                throw new NotImplementedException();
            }


            // An unbounded request returns every stored row.
            if (start == DateTime.MinValue && end == DateTime.MaxValue)
            {
                var result = new List<HistoryDataRow>();
                result.AddRange(this._historicalValues[offset]);

                return result;


            }

            // Bounds widen the range to the first row before start and the first row after end.
            // Rows are in insertion order, so the start bound is the last row before start,
            // which is the nearest one.
            if (returnBound)
            {
                var startValue = this._historicalValues[offset].LastOrDefault(x => x.SourceTimestamp < start);
                var endValue = this._historicalValues[offset].FirstOrDefault(x => x.SourceTimestamp > end);

                if (startValue != null)
                {
                    start = startValue.SourceTimestamp;
                }
                if (endValue != null)
                {
                    end = endValue.SourceTimestamp;
                }
            }

            // Both ends are inclusive. With rows at 10:00, 10:05 and 10:10 and a range of 10:03 to
            // 10:07, the result is only 10:05. With bounds, the range widens to 10:00 through
            // 10:10, so all three rows are returned.
            return this._historicalValues[offset].Where(x => x.SourceTimestamp >= start && x.SourceTimestamp <= end).ToList();
        }

        public DataValue GetRealTimeValue(string offset)
        {
            // A missing offset gives a DataValue carrying BadNoDataAvailable rather than an empty
            // value.
            if (!this._lastValues.ContainsKey(offset))
            {
                return new DataValue(StatusCodes.BadNoDataAvailable);
            }
            return this._lastValues[offset];
        }       

        public bool Historizing(string offset)
        {
            // With a sample rate of 1000, Active counts as historized only if an update arrived in
            // the last 2 seconds.
            if (offset == "Active")
                return this._lastUpdate > DateTime.UtcNow.AddMilliseconds(-(this._sampleRate*2));
            return false;
        }

        public void SetRealTimeValue(string offset, DataValue value)
        {
             // Overwrites any offset without checks. This includes "Active" and "Unacknoledged",
             // which UpdateAlarm later reads as bools.
             this._lastValues[offset] = value;

            
        }

        public StatusCode WriteValue(string offset, object value, StatusCode statusCode, DateTime sourceTimeStamp)
        {
            // A config object is stored under the offset, and an alarm response is applied through
            // UpdateAlarm. Either way the method returns Good; any other ExtensionObject ends in
            // BadTypeMismatch below, because ExtensionObject is not one of the scalar types.
            if(value is ExtensionObject)
            {
                var config = ExtensionObject.GetObject<ReviewerModbusAlarmConfig>(value as ExtensionObject);
                if (config != null)
                {
                    // The config is stored as the last value under the offset being written; it is
                    // not kept in any history.
                    this._lastValues[offset] = new DataValue(new Variant(config), sourceTimeStamp);
                }
                
                var alarm = ExtensionObject.GetObject<ReviewerModbusAlarmResponse>(value as ExtensionObject);
                if (alarm != null)
                {
                    this.UpdateAlarm(alarm, sourceTimeStamp);
                }
                if (config != null || alarm != null)
                    return StatusCodes.Good;
                
            }



            // Scalar values are stored as the offset's last value with the caller's timestamp, and
            // they are never added to the history. A null value, or a type such as long or short,
            // is refused with BadTypeMismatch.
            DataValue dataValue= null;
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

            this._lastValues[offset] = dataValue;
            
            return StatusCodes.Good;
        }
    }
}
