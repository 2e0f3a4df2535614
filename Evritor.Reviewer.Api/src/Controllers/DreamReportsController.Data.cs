using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evritor.Reviewer.Domain.Channels;
using GroupSample = Evritor.Reviewer.Domain.GroupSamples.GroupSample;
using Nordemex.Bridge.Reviewer;
using GroupSampleQuery = Evritor.Reviewer.Domain.Queries.GroupSampleQuery;

namespace Evritor.Reviewer.Api.Controllers
{
    /// <summary>
    /// The paged ("1") form of the report bridge's queries: each answer carries its rows and whether
    /// more rows are left past FetchSize, so the bridge asks again from where the answer stopped.
    /// </summary>
    public partial class DreamReportsController
    {
        /// <summary>
        /// Every paged answer carries one of these. A new answer starts at Success, the first
        /// member, so an answer whose Result is never set still reads as a success.
        /// </summary>
        public class Status
        {
            public enum ResultCode
            {
                Success,
                MoreDataAvailable,
                Fail
            }
        }

        public class SqlQuery1
        {
            public string Sql { get; set; }
            public int FetchSize { get; set; }
        }

        public class SqlData
        {
            public List<SqlCol> columns { get; set; } = new List<SqlCol>();
            public Status.ResultCode Result { get; set; }
        }

        /// <summary>
        /// StartIndex counts rows to skip from the start of the full result, so 0 returns from the
        /// first row. A FetchSize of 0 or less turns the trim off and returns every row.
        /// </summary>
        public class InstrumentQuery1
        {
            public DateTime Start { get; set; }
            public DateTime End { get; set; }
            public int StartIndex { get; set; }
            public int FetchSize { get; set; }
        }

        public class Group1
        {
            public string Id { get; set; }
            public string Name { get; set; }
            public DateTime Start { get; set; }
            public DateTime End { get; set; }
        }

        public class Instrument1
        {
            public string Name { get; set; }
            public string MacAddr { get; set; }
            public List<Group1> Groups { get; set; }
        }

        public class InstrumentData
        {
            public List<Instrument1> instruments { get; set; } = new List<Instrument1>();
            public Status.ResultCode Result { get; set; }
        }

        public class SegmentQuery1
        {
            public string InstrumentName { get; set; }
            public string MacAddr { get; set; }
            public string GroupName { get; set; }
            public DateTime Start { get; set; }
            public DateTime End { get; set; }
            public int StartIndex { get; set; }
            public int FetchSize { get; set; }
        }

        public class SegmentData
        {
            public List<Segment> segments { get; set; } = new List<Segment>();
            public Status.ResultCode Result { get; set; }
        }

        /// <summary>
        /// There is no StartIndex here. A caller pages by moving Start up to the Recorded time of
        /// the last value it received, so the next answer can begin with that same value again.
        /// </summary>
        public class ValueQuery1
        {
            public string InstrumentName { get; set; }
            public string MacAddr { get; set; }
            public string GroupName { get; set; }
            public string ChannelName { get; set; }
            public string ChannelNumber { get; set; }
            public DateTime Start { get; set; }
            public DateTime End { get; set; }
            public int SampleInterval { get; set; }
            public int FetchSize { get; set; }
        }

        public class ValueData
        {
            public List<Value> values { get; set; } = new List<Value>();
            public Status.ResultCode Result { get; set; }
        }

        public class MessageQuery1
        {
            public string InstrumentName { get; set; }
            public string MacAddr { get; set; }
            public string GroupName { get; set; }
            public List<Nordemex.Bridge.Reviewer.MessageType> MessageTypes { get; set; }
            public DateTime Start { get; set; }
            public DateTime End { get; set; }
            public int FetchSize { get; set; }
        }

        public class MessageData
        {
            public List<Message> messages { get; set; } = new List<Message>();
            public Status.ResultCode Result { get; set; }
        }

        public class BatchQuery1
        {
            public string InstrumentName { get; set; }
            public string MacAddr { get; set; }
            public string GroupName { get; set; }
            public DateTime Start { get; set; }
            public DateTime End { get; set; }
            public int FetchSize { get; set; }
        }

        public class BatchData
        {
            public List<Batch> batches { get; set; } = new List<Batch>();
            public Status.ResultCode Result { get; set; }
        }

        /// <summary>
        /// The samples of one channel of the group from Start to End, at the sample interval (0 for
        /// every recorded sample). The channel is the one whose key is ChannelNumber, or else the one
        /// named ChannelName; a group or channel that is not found gives Fail.
        /// </summary>
        private async Task<ValueData> GetValueData(ValueQuery1 valueQuery)
        {
            ValueData valueData = new ValueData();
            // A null query, or Start not before End, returns no rows with Result left at Success
            // rather than Fail.
            if (valueQuery != null && valueQuery.Start < valueQuery.End)
            {
                try
                {
                    string groupId = await _elasticGroupData.GetGroupId(valueQuery.GroupName, valueQuery.InstrumentName, valueQuery.MacAddr).ConfigureAwait(false);
                    var groupSampleQuery = new GroupSampleQuery
                    {
                        GroupId = groupId,
                        Start = valueQuery.Start,
                        End = valueQuery.End,
                        IncludeValues = true,
                        SampleInterval = valueQuery.SampleInterval,
                        ApplyPointProperties = true
                    };
                    GroupSample groupSample = await _groupSamples.GetGroupSample(groupSampleQuery).ConfigureAwait(false);
                    // A non-empty ChannelNumber decides alone, and ChannelName is then ignored
                    // even when it would match another channel.
                    var channel = groupSample?.Channels?.FirstOrDefault(x => !string.IsNullOrEmpty(valueQuery.ChannelNumber)
                        ? _elasticGroupSampleData.GetChannelKey(x) == valueQuery.ChannelNumber
                        : x.ChannelName == valueQuery.ChannelName);
                    if (channel == null)
                    {
                        valueData.Result = Status.ResultCode.Fail;
                        return valueData;
                    }

                    // A channel with no data points answers Success with no rows.
                    foreach (ChannelDataPoint point in channel.DataPoints ?? new List<ChannelDataPoint>())
                    {
                        var hasValue = point.Value != null && point.Value.HasValue;
                        // A point without a Value reads HasValue false, with Min, Max and
                        // PointValue all 0. For Status, the mode's status text is first looked up
                        // among the map's values, and the key name of that entry is parsed. If
                        // there is no such entry, the text itself is parsed, ignoring case. When
                        // parsing fails, a point with a value gets GoodPv and one without gets
                        // NoData.
                        valueData.values.Add(new Value
                        {
                            Recorded = point.Recorded,
                            IsAggregated = point.Value != null && point.Value.IsAggregated,
                            HasValue = hasValue,
                            Min = point.Value?.Min ?? 0,
                            Max = point.Value?.Max ?? 0,
                            PointValue = point.Value?.PointValue ?? 0,
                            Status = point.Mode != null && Enum.TryParse(Domain.StatusTypeNameMap.Map.Where(x => x.Value == point.Mode.Status).Select(x => x.Key.ToString()).FirstOrDefault() ?? point.Mode.Status, true, out StatusType status)
                                ? status
                                : (hasValue ? StatusType.GoodPv : StatusType.NoData),
                            AlternativeColour = point.Mode != null && !point.Mode.UseAParsColour,
                            AlternativeSpanZoneScale = point.Mode != null && !point.Mode.UseAParsRange
                        });
                    }

                    valueData.Result = Status.ResultCode.Success;
                    // Every point is read and converted before the trim, so a small FetchSize does
                    // not shorten the fetch. With 25,000 points and FetchSize 10,000, the first
                    // 10,000 are kept and MoreDataAvailable is set.
                    if (valueQuery.FetchSize > 0 && valueData.values.Count > valueQuery.FetchSize)
                    {
                        valueData.values.RemoveRange(valueQuery.FetchSize, valueData.values.Count - valueQuery.FetchSize);
                        valueData.Result = Status.ResultCode.MoreDataAvailable;
                    }
                }
                catch
                {
                    // Any exception from the group lookup onward becomes Fail. Rows already added
                    // stay in the answer, but every endpoint turns Fail into a 400.
                    valueData.Result = Status.ResultCode.Fail;
                }
            }
            return valueData;
        }
    }
}
