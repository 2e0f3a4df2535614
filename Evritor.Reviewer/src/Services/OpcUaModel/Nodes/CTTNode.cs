/*
 * Serves a fixed set of test variables for one OPC UA object, each selected by an offset string
 * and held in its own typed property, with the last timestamp and status code per offset kept in
 * two dictionaries. GetRealTimeValue and SetRealTimeValue read and store these values directly.
 * WriteValue checks the runtime type of the incoming object for each offset and returns a status
 * code, and for the two trigger offsets it raises a system event through the server manager.
 * GetHistoricalValue does not read stored data; it builds rows on request, either a one-second
 * FloatWithHA series computed from each time or a half-hour series without source timestamps. The
 * construction time is the earliest time for which history rows are produced.
 */
using Evritor.Reviewer.OpcUa.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using NormeTra.UaBase;
using NormeTra.UaServer;

namespace Evritor.Reviewer.Services.OpcUaModel.Nodes
{
    /// <summary>
    /// Unknown offsets fall through to default branches: reads return Bad as the value, history
    /// returns one BadNoData row, and writes return BadNotWritable.
    /// </summary>
    public class CTTNode : IOpcUaNode
    {
        private readonly IOpcUaServerManager _serverManager;
        /// <summary>
        /// Set once in the constructor; history requests that start earlier are moved up to this
        /// instant, and it is also reported as the start of both archives.
        /// </summary>
        private readonly DateTime _firstFloatHA;
        /// <summary>
        /// A public field rather than a property; it tells clients the archive is not stepped and
        /// starts at construction time.
        /// </summary>
        public HistoricalDataConfigurationModel HistoryConfiguration;

        public string UId { get; set; }
        public string UpdateId => this.UId;
        public NodeId ParentId { get; set; }
        public ObjectNode Node { get; set; }


        /// <summary>
        /// Null means no value is held; for these scalar offsets GetRealTimeValue then returns an
        /// empty Variant with the stored timestamp.
        /// </summary>
        private string StringValue { get; set; }
        private bool? BoolValue { get; set; }
        private DateTime? DateTimeValue { get; set; }
        private double? DoubleValue { get; set; }
        private float? FloatValue { get; set; }
        private int? IntValue { get; set; }
        /// <summary>
        /// The array and access-test values have no null check on read and are wrapped in a
        /// DataValue as stored, null included.
        /// </summary>
        private string[] StringArrayValue { get; set; }
        private int[] IntArrayValue { get; set; }
        private string CurrentWrite { get; set; }
        private string CurrentWriteAdmin { get; set; }
        private float FloatWithUA { get; set; }
        private bool TriggerNode01 { get; set; }
        private bool TriggerNode02 { get; set; }

        /// <summary>
        /// Last timestamp per offset; GetTimestamp turns a missing entry or DateTime.MinValue into
        /// the current time.
        /// </summary>
        Dictionary<string, DateTime> Timestamps;
        /// <summary>
        /// Status code per offset as last passed to WriteValue, stored whether or not that write
        /// was accepted.
        /// </summary>
        Dictionary<string, NormeTra.UaBase.StatusCode> CTTStatusCodes;
        /// <summary>
        /// Stores the identifiers and the server manager used for system events. It then seeds
        /// Float and Double with 0 and a timestamp, so both read as values before any write while
        /// the other scalars stay null.
        /// </summary>
        public CTTNode(ObjectNode node, string uId, NodeId parentId, IOpcUaServerManager serverManager)
        {
            this.UId = uId;
            this.ParentId = parentId;
            this.Node = node;
            _serverManager = serverManager;
            Timestamps = new Dictionary<string, DateTime>();
            CTTStatusCodes = new Dictionary<string, NormeTra.UaBase.StatusCode>();

            // Read once; GetHistoricalValue compares against this local time.
            _firstFloatHA = DateTime.Now;
            this.HistoryConfiguration = new HistoricalDataConfigurationModel()
            {
                Stepped = false,
                StartOfArchive = _firstFloatHA,
                StartOfOnlineArchive = _firstFloatHA
            };

            this.FloatValue = 0;
            this.SetTimestamp("Float", DateTime.Now);

            this.DoubleValue = 0;
            this.SetTimestamp("Double", DateTime.Now);
        }

        /// <summary>
        /// isHistorizing
        /// </summary>
        public bool Historizing(string offset)
        {
            return false;
        }

        /// <summary>
        /// Accepts only MethodNoInput and MethodWithInput, returning BadMethodInvalid for any other
        /// name. MethodNoInput returns Good at once. MethodWithInput must receive exactly two
        /// arguments, both holding DateTime values, before Good is returned.
        /// </summary>
        public StatusCode ExecuteMethod(string method, RequestContext context, IList<NormeTra.UaBase.Variant> inputArguments = null)
        {
            if (method != "MethodNoInput" && method != "MethodWithInput")
                return (StatusCode)StatusCodes.BadMethodInvalid;

            if (method == "MethodWithInput")
            {
                // Any count other than two, such as three arguments, yields BadArgumentsMissing;
                // callers of MethodWithInput must pass a list.
                if (inputArguments.Count != 2)
                    return (StatusCode)StatusCodes.BadArgumentsMissing;

                if (inputArguments[0].Value is not DateTime)
                    return (StatusCode)StatusCodes.BadInvalidArgument;

                if (inputArguments[1].Value is not DateTime)
                    return (StatusCode)StatusCodes.BadInvalidArgument;

                DateTime start = (DateTime)inputArguments[0].Value;
                DateTime end = (DateTime)inputArguments[1].Value;
            }

            return (StatusCode)StatusCodes.Good;
        }

        /// <summary>
        /// Clamps the range to construction time and now, then builds rows in memory; a maxValues
        /// of zero or less means no limit.
        /// </summary>
        public List<HistoryDataRow> GetHistoricalValue(string offset, DateTime start, DateTime end, int maxValues, bool returnBound, TimestampsToReturn timestampsToReturn)
        {
            List<HistoryDataRow> list = new List<HistoryDataRow>();

            
            // Ensures no row is produced for a time before this node existed.
            if (start < this._firstFloatHA)
            {
                start = _firstFloatHA;
            }

            // Open-ended (MaxValue) and future ends are both cut to now, which keeps the loops
            // finite. Example with whole-second times: a node built at 10:00:00 and a request from
            // 09:00:00 to MaxValue at 10:00:05 gives start 10:00:00, end 10:00:05 and six
            // FloatWithHA rows.
            if (end == DateTime.MaxValue || end > DateTime.Now)
            {
                end = DateTime.Now;
            }

            switch (offset)
            {
                case "FloatWithHA":
                    {   
                        // One row per second, including end; with maxValues 3 only the first three
                        // seconds are returned. Each value is recomputed from its time, so the
                        // same interval gives the same values on every call.
                        for (DateTime t = start; t <= end && (maxValues <= 0 || list.Count < maxValues); t = t.AddSeconds(1))
                        {
                            list.Add(new HistoryDataRow
                            {
                                SourceTimestamp = t,
                                Value = new DataValue(GetFloatWithHAValue(t), t),
                                StatusCode = StatusCodes.Good
                            });
                        }
                    }
                    break;
                case "DontSupportSourceTimestamp":
                    {
                        // With 0 the rows keep a good status; only a request for source timestamps
                        // switches every row to the code below.
                        uint c = 0;
                        if (timestampsToReturn == TimestampsToReturn.Source)
                        {
                            // Source timestamps are not supported, so requesting them marks the values bad.
                            c = 0x80A10000;
                        }
                        // Rows every 30 minutes, each with text built from the hour of t: a row at
                        // 14:30 carries "Value14".
                        for (DateTime t = start; t <= end && (maxValues <= 0 || list.Count < maxValues); t = t.AddMinutes(30))
                        {
                            list.Add(new HistoryDataRow
                            {
                                // When data doesn't support provides SourceTimestamps, 
                                // you need to set this value to be DateTime.MinValue when creating to pass in the time.
                                SourceTimestamp = DateTime.MinValue,
                                Value = new DataValue("Value" + t.Hour.ToString(), t),
                                StatusCode = c
                            });
                        }
                    }
                    break;
                default:
                    {
                        // An unknown offset gets one row with BadNoData, no value and the current
                        // time, rather than an empty list.
                        list.Add(new HistoryDataRow
                        {
                            StatusCode = StatusCodes.BadNoData,
                            SourceTimestamp = DateTime.Now
                        });
                    }
                    break;
            }
            return list;
        }
        /// <summary>
        /// Get real-time value
        /// </summary>
        public DataValue GetRealTimeValue(string offset)
        {
            switch (offset)
            {
                case "String":
                    if (this.StringValue != null)
                        return new DataValue(this.StringValue, this.GetTimestamp(offset));
                    return new DataValue(default(Variant), this.GetTimestamp(offset));
                case "Bool":
                    if (this.BoolValue != null && BoolValue.HasValue)
                        return new DataValue(this.BoolValue.Value, this.GetTimestamp(offset));
                    return new DataValue(default(Variant), this.GetTimestamp(offset));
                case "DateTime":
                    if (this.DateTimeValue != null && DateTimeValue.HasValue)
                        return new DataValue(this.DateTimeValue.Value, this.GetTimestamp(offset));
                    return new DataValue(default(Variant), this.GetTimestamp(offset));
                case "Int":
                    if (this.IntValue != null && IntValue.HasValue)
                        return new DataValue(this.IntValue.Value, this.GetTimestamp(offset));
                    return new DataValue(default(Variant), this.GetTimestamp(offset));
                case "Double":
                    if (this.DoubleValue != null && DoubleValue.HasValue)
                        return new DataValue(this.DoubleValue.Value, this.GetTimestamp(offset));
                    return new DataValue(default(Variant), this.GetTimestamp(offset));
                case "Float":                    
                    if (this.FloatValue != null && FloatValue.HasValue)
                        return new DataValue(this.FloatValue.Value, this.GetTimestamp(offset));
                    return new DataValue(default(Variant), this.GetTimestamp(offset));                
                case "StringArray":
                    return new DataValue(this.StringArrayValue, this.GetTimestamp(offset));
                case "IntArray":
                    return new DataValue(this.IntArrayValue, this.GetTimestamp(offset));
                case "FloatWithHA":
                    DateTime t = DateTime.Now;
                    return new DataValue(GetFloatWithHAValue(t), t);
                case "CurrentRead":
                    return new DataValue("Every user", this.GetTimestamp(offset));
                case "CurrentReadAdmin":
                    return new DataValue("Admin only", this.GetTimestamp(offset));
                case "CurrentWrite":
                    return new DataValue(this.CurrentWrite, this.GetTimestamp(offset));
                case "CurrentWriteAdmin":
                    return new DataValue(this.CurrentWriteAdmin, this.GetTimestamp(offset));
                case "TriggerNode01":
                    return new DataValue(this.TriggerNode01, this.GetTimestamp(offset));
                case "TriggerNode02":
                    return new DataValue(this.TriggerNode02, this.GetTimestamp(offset));
                default:                
                    return new DataValue((NormeTra.UaBase.Variant)StatusCodes.Bad, DateTime.Now);
            }
        }
        /// <summary>
        /// Casts value.Value straight to the field's type with no type check. Unlike WriteValue, it
        /// does not map NaN to null and does not convert a double for the Float offset.
        /// </summary>
        public void SetRealTimeValue(string offset, DataValue value)
        {
            switch (offset)
            {
                case "String":
                    {
                        this.StringValue = (string)value.Value;
                        break;
                    }
                case "Bool":
                    {
                        this.BoolValue = (bool)value.Value;
                        break;
                    }
                case "DateTime":
                    {
                        this.DateTimeValue = (DateTime?)value.Value;
                        break;
                    }
                case "Int":
                    {
                        this.IntValue = (int?)value.Value;
                        break;
                    }
                case "Double":
                    {
                        this.DoubleValue = (double?)value.Value;
                        break;
                    }
                case "Float":
                    {
                        this.FloatValue = (float?)value.Value;
                        break;
                    }
                case "StringArray":
                    {
                        this.StringArrayValue = (string[])value.Value;
                        break;
                    }
                case "IntArray":
                    {
                        this.IntArrayValue = (int[])value.Value;
                        break;
                    }
                case "CurrentWrite":
                    {
                        this.CurrentWrite = (string)value.Value;
                        break;
                    }
                case "CurrentWriteAdmin":
                    {
                        this.CurrentWriteAdmin = (string)value.Value;
                        break;
                    }
                case "TriggerNode01":
                    {
                        this.TriggerNode01 = (bool)value.Value;
                        break;
                    }
                case "TriggerNode02":
                    {
                        this.TriggerNode02 = (bool)value.Value;
                        break;
                    }
            }

            // Runs after the switch for every offset, so even an offset with no case gets a
            // timestamp entry set to now.
            this.SetTimestamp(offset, DateTime.Now);
        }

        /// <summary>
        /// Write value.
        /// </summary>
        public NormeTra.UaBase.StatusCode WriteValue(string offset, object value, NormeTra.UaBase.StatusCode statusCode, DateTime sourceTimeStamp)
        {
            StatusCode definedStatusCode = (StatusCode)StatusCodes.Uncertain;      // Replaced by BadInternalError below if no case sets a result.

            switch (offset)
            {
                case "String":
                    {
                        if (value == null)
                        {
                            this.StringValue = null;
                            definedStatusCode = (StatusCode)StatusCodes.Good;
                            break;
                        }

                        // No conversion is done; an equal string leaves the field untouched but
                        // still returns Good.
                        if (value is string)
                        {
                            if (this.StringValue != (string)value)
                            {
                                this.StringValue = (string)value;
                            }
                            definedStatusCode = (StatusCode)StatusCodes.Good;
                            break;
                        }

                        definedStatusCode = (StatusCode)StatusCodes.BadTypeMismatch;
                        break;
                    }
                case "Bool":
                    {
                        if (value == null)
                        {
                            this.BoolValue = null;
                            definedStatusCode = (StatusCode)StatusCodes.Good;
                            break;
                        }

                        if (value is bool)
                        {
                            this.BoolValue = (bool)value;
                            definedStatusCode = (StatusCode)StatusCodes.Good;
                            break;
                        }

                        definedStatusCode = (StatusCode)StatusCodes.BadTypeMismatch;
                        break;
                    }
                case "DateTime":
                    {
                        if (value == null)
                        {
                            this.DateTimeValue = null;
                            definedStatusCode = (StatusCode)StatusCodes.Good;
                            break;
                        }

                        if (value is DateTime)
                        {
                            this.DateTimeValue = (DateTime)value;
                            definedStatusCode = (StatusCode)StatusCodes.Good;
                            break;
                        }

                        definedStatusCode = (StatusCode)StatusCodes.BadTypeMismatch;
                        break;
                    }
                case "Int":
                    {
                        if (value == null)
                        {
                            this.IntValue = null;
                            definedStatusCode = (StatusCode)StatusCodes.Good;
                            break;
                        }

                        // The checks match the exact boxed type, so a boxed long or short is a
                        // mismatch for Int, and a float is a mismatch for Double.
                        if (value is int)
                        {
                            this.IntValue = (int)value;
                            definedStatusCode = (StatusCode)StatusCodes.Good;
                            break;
                        }

                        definedStatusCode = (StatusCode)StatusCodes.BadTypeMismatch;
                        break;
                    }
                case "Double":
                    {
                        if (value == null)
                        {
                            this.DoubleValue = null;
                            definedStatusCode = (StatusCode)StatusCodes.Good;
                            break;
                        }

                        if (value is double)
                        {
                            this.DoubleValue = (double)value;
                            definedStatusCode = (StatusCode)StatusCodes.Good;
                            break;
                        }

                        definedStatusCode = (StatusCode)StatusCodes.BadTypeMismatch;
                        break;
                    }
                case "Float":
                    {
                        if (value == null)
                        {
                            this.FloatValue = null;
                            definedStatusCode = (StatusCode)StatusCodes.Good;
                            break;
                        }
                        else if (value is double && double.IsNaN((double)value))
                        {
                            this.FloatValue = null;
                            definedStatusCode = (StatusCode)StatusCodes.Good;
                            break;
                        }

                        else if (value is float && float.IsNaN((float)value))
                        {
                            this.FloatValue = null;
                            definedStatusCode = (StatusCode)StatusCodes.Good;
                            break;
                        }
                        else if (value is float)
                        {
                            this.FloatValue = (float)value;
                            definedStatusCode = (StatusCode)StatusCodes.Good;
                            break;
                        }
                        else if (value is double)
                        {
                            // A double is narrowed to float: 0.1 becomes 0.1f, and a double beyond
                            // the float range becomes infinity.
                            this.FloatValue = (float)(double)value;
                            definedStatusCode = (StatusCode)StatusCodes.Good;
                            break;
                        }
                        definedStatusCode = (StatusCode)StatusCodes.BadTypeMismatch;

                        break;
                    }
                case "StringArray":
                    {
                        if (value is string[])
                        {
                            this.StringArrayValue = (string[])value;
                            definedStatusCode = (StatusCode)StatusCodes.Good;
                            break;
                        }

                        definedStatusCode = (StatusCode)StatusCodes.BadTypeMismatch;
                        break;
                    }
                case "IntArray":
                    {
                        if (value is int[])
                        {
                            this.IntArrayValue = (int[])value;
                            definedStatusCode = (StatusCode)StatusCodes.Good;
                            break;
                        }

                        definedStatusCode = (StatusCode)StatusCodes.BadTypeMismatch;
                        break;
                    }
                case "CurrentWrite":
                    {
                        if (value is string)
                        {
                            this.CurrentWrite = (string)value;
                            definedStatusCode = (StatusCode)StatusCodes.Good;
                            break;
                        }

                        definedStatusCode = (StatusCode)StatusCodes.BadTypeMismatch;
                        break;
                    }

                case "CurrentWriteAdmin":
                    {
                        if (value is string)
                        {
                            this.CurrentWriteAdmin = (string)value;
                            definedStatusCode = (StatusCode)StatusCodes.Good;
                            break;
                        }

                        definedStatusCode = (StatusCode)StatusCodes.BadTypeMismatch;
                        break;
                    }
                case "TriggerNode01":
                    {
                        // On a type mismatch the trigger keeps its value and no event is raised.
                        if (value is bool)
                        {
                            this.TriggerNode01 = (bool)value;

                            //We are raising the OPC UA System Event on successful update only.
                            this.RaiseSystemEvent("OPC UA Write Event raised from TriggerNode01, value is: " + this.TriggerNode01.ToString());
                            definedStatusCode = (StatusCode)StatusCodes.Good;
                            break;
                        }
                        definedStatusCode = (StatusCode)StatusCodes.BadTypeMismatch;
                        break;
                    }
                case "TriggerNode02":
                    {
                        if (value is bool)
                        {
                            this.TriggerNode02 = (bool)value;

                            //We are raising the OPC UA System Event on successful update only.
                            this.RaiseSystemEvent("OPC UA Write Event raised from TriggerNode02, value is: " + this.TriggerNode02.ToString());
                            definedStatusCode = (StatusCode)StatusCodes.Good;
                            break;
                        }
                        definedStatusCode = (StatusCode)StatusCodes.BadTypeMismatch;
                        break;
                    }
                default:
                    {
                        // Offsets with no case here, including CurrentRead, CurrentReadAdmin and
                        // FloatWithHA, are read-only.
                        definedStatusCode = (StatusCode)StatusCodes.BadNotWritable;
                        break;
                    }
            }

            if (definedStatusCode == (StatusCode)StatusCodes.Uncertain)
            {
                definedStatusCode = (StatusCode)StatusCodes.BadInternalError;
            }

            
            // Runs for rejected writes and unknown offsets too, so a failed write still changes
            // the timestamp and status that reads see. A DateTime.MinValue source timestamp makes
            // later reads report the current time.
            this.SetTimestamp(offset, sourceTimeStamp);
            this.SetStatusCode(offset, statusCode);

            return definedStatusCode;
        }

        /// <summary>
        /// Truncates the time to whole seconds and returns the sine of its tick count. Every
        /// instant within the same second therefore yields the same value, which always lies
        /// between -1 and 1.
        /// </summary>
        private float GetFloatWithHAValue(DateTime d)
        {
            DateTime now = new DateTime(d.Year, d.Month, d.Day, d.Hour, d.Minute, d.Second);
            return (float)Math.Sin(Convert.ToDouble(now.Ticks));
        }

        /// <summary>
        /// Forwards to the server manager with this node's NodeId and its ParentId, so Node must be
        /// set before a trigger write.
        /// </summary>
        private void RaiseSystemEvent(string message)
        {
            this._serverManager.RaiseSystemEvent(Node.NodeId, ParentId, message);
        }

        /// <summary>
        /// Set timestamp of the offset or add timestmap if not exist
        /// </summary>
        private void SetTimestamp(string offset, DateTime timeStamp)
        {
            if (this.Timestamps.Any(x => x.Key == offset))
            {
                Timestamps[offset] = timeStamp;
                return;
            }
            Timestamps.Add(offset, timeStamp);
        }

        /// <summary>
        /// Get timestamp of the offset if exist.
        /// If timestamp is set to be DateTime.MinValue, return as DateTime.Now
        /// </summary>
        private DateTime GetTimestamp(string offset)
        {
            if (this.Timestamps.Any(x => x.Key == offset))
            {
                if (Timestamps[offset] == DateTime.MinValue)
                    return DateTime.Now;

                return Timestamps[offset];
            }
            return DateTime.Now;
        }

        /// <summary>
        /// Set statusCode of the offset or add statusCode if not exist
        /// </summary>
        private void SetStatusCode(string offset, NormeTra.UaBase.StatusCode statusCode)
        {
            if (this.CTTStatusCodes.Any(x => x.Key == offset))
            {
                this.CTTStatusCodes[offset] = statusCode;
                return;
            }
            this.CTTStatusCodes.Add(offset, statusCode);
        }

        /// <summary>
        /// Get StatusCode of the offset if exist.
        /// </summary>
        private NormeTra.UaBase.StatusCode GetStatuscode(string offset)
        {
            if (CTTStatusCodes.Any(x => x.Key == offset))
            {
                return CTTStatusCodes[offset];
            }
            return (StatusCode)StatusCodes.Good;
        }
    }
}
