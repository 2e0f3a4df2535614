#region

using System;
using System.Collections.Generic;
using System.Linq;
using Evritor.Data.Uhh.FileRecord;
using Evritor.Reviewer.Common;
using Evritor.Reviewer.Data.ElasticSearch.DataModels;
using Evritor.Reviewer.Data.ElasticSearch.Interfaces;
using Evritor.Reviewer.Data.Interfaces;
using Evritor.Reviewer.OpcUa.Interfaces;
using Evritor.Reviewer.Services.Interfaces;
using NormeTra.UaBase;
using NormeTra.UaServer;
using StatusType = Evritor.Data.StatusType;
using ChannelHeader = Evritor.Reviewer.Data.ElasticSearch.DataModels.ChannelHeader;

#endregion

namespace Evritor.Reviewer.Services.OpcUaModel.Nodes;
public class ChannelNode : IOpcUaNode
{
    private DataValue Sample;
    private DataValue Config;
    private string MacAddr;
    private string GroupId;
    private int ChannelNo;
    private ChannelHeaderType ChannelHeaderType;
    private DataValue Value;

    private readonly IElasticGroupSampleData _elasticGroupSampleData;
    private readonly IElasticImportData _elasticImportData;
    private readonly IDataConfiguration _dataConfiguration;
    private IInstrumentConfigService _instrumentConfigService;

    public HistoricalDataConfigurationModel HistoryConfiguration;

    /// <summary>
    /// Channel add-in
    /// </summary>
    /// <param name="node"></param>
    /// <param name="uId"></param>
    /// <param name="parentId"> uuid of parent</param>
    /// <param name="macAddr"></param>
    /// <param name="groupId"></param>
    /// <param name="channel"></param>
    /// <param name="start"></param>
    /// <param name="elasticGroupSampleData"></param>
    /// <param name="elasticImportData"></param>
    /// <param name="dataConfiguration"></param>
    /// <param name="instrumentConfigService"></param>
    public ChannelNode(ObjectNode node, string uId, NodeId parentId, string macAddr, string groupId, ChannelHeader channel, DateTime start, IElasticGroupSampleData elasticGroupSampleData, IElasticImportData elasticImportData, IDataConfiguration dataConfiguration, IInstrumentConfigService instrumentConfigService)
    {
        UId = uId;
        ParentId = parentId;
        Node = node;
        MacAddr = macAddr;
        GroupId = groupId;
        ChannelNo = channel.ChanNo;
        _elasticGroupSampleData = elasticGroupSampleData;
        _elasticImportData = elasticImportData;
        _dataConfiguration = dataConfiguration;
        _instrumentConfigService = instrumentConfigService;
        ChannelHeaderType = channel.ChannelHeaderType;
        // The update id combines group and channel number, e.g. group "g1" and channel 3 give
        // "g1_3".
        UpdateId = groupId + "_" + channel.ChanNo;

        HistoryConfiguration = new HistoricalDataConfigurationModel();
        // Both archive starts are set to the same moment, the start passed in.
        HistoryConfiguration.StartOfArchive = HistoryConfiguration.StartOfOnlineArchive = start;
        this.HistoryConfiguration.Stepped = false;
    }

    /// <summary>
    /// Historizing reflects whether the instrument at MacAddr is online. It blocks on the check,
    /// and a faulted check reads as false. The offset is ignored.
    /// </summary>
    public bool Historizing(string offset)
    {
        var onlineMonitor = _instrumentConfigService.IsOnline(MacAddr);
        // Waits synchronously. An exception from the task is caught here and reads as false.
        try
        {
            onlineMonitor.Wait();
        }
        catch (AggregateException)
        {
            return false;
        }

        if (onlineMonitor.IsFaulted)
        {
            return false;
        }

        return onlineMonitor.Result;
    }
    #region IOpcUaNode Members
    public string UId { get; set; }
    public string UpdateId { get; set; }
    public NodeId ParentId { get; set; }
    public ObjectNode Node { get; set; }

    public StatusCode ExecuteMethod(string method, RequestContext context, IList<Variant> inputArguments = null)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Return the list of Samples/Onfig records between the specified dates
    /// </summary>
    /// <param name="offset"></param>
    /// <param name="start"></param>
    /// <param name="end"></param>
    /// <param name="maxValues"></param>
    /// <param name="returnBound"></param>
    /// <param name="timestampsToReturn"></param>
    /// <returns></returns>
    public List<HistoryDataRow> GetHistoricalValue(string offset, DateTime start, DateTime end, int maxValues, bool returnBound, TimestampsToReturn timestampsToReturn)
    {
        // Get sample data for start-end
        int maxValuesToBeReturned = maxValues;
        DateTime endCopy = end;

        // Zero or negative means no client limit. In that case, and when the client asks for more,
        // the cap is the configured store maximum.
        if (maxValuesToBeReturned > 0)
        {
            if (maxValuesToBeReturned > _dataConfiguration.MaxElasticResults)
                maxValuesToBeReturned = _dataConfiguration.MaxElasticResults;
        }
        else
        {
            maxValuesToBeReturned = _dataConfiguration.MaxElasticResults;
        }

        switch (offset)
        {
            // Config history is not served. It throws as an unknown offset does.
            case "Config":
                throw new NotImplementedException();

            case "Samples":
                return GetSampleHistory(start, endCopy, maxValuesToBeReturned, returnBound, timestampsToReturn);

            case "Values":
                return GetValueHistory(start, endCopy, maxValuesToBeReturned, returnBound, timestampsToReturn);

            default:
                throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Return the last POST or Real-time value for Config, Samples/Values
    /// </summary>
    /// <param name="offset"></param>
    /// <returns></returns>
    public DataValue GetRealTimeValue(string offset)
    {
        switch (offset)
        {
            case "Config":
                // Config is only what SetRealTimeValue stored last, and may be null. Samples and
                // Values are always read fresh from the store.
                return Config;

            case "Samples":
                return GetLastSample();

            case "Values":
                return GetLastValue();

            default:
                // Unknown offsets return an empty DataValue instead of throwing.
                return new DataValue();
        }
    }

    /// <summary>
    /// Set the last Real-time value for Config, Samples/Values
    /// </summary>
    /// <param name="offset"></param>
    /// <param name="value"></param>

    public void SetRealTimeValue(string offset, DataValue value)
    {
        // Unknown offsets are ignored without error.
        switch (offset)
        {
            case "Config":
                Config = value;
                return;

            case "Samples":
                Sample = value;
                return;

            case "Values":
                Value = value;
                return;
        }
    }

    #endregion

    /// <summary>
    /// Generate channel name from channel no and channel type
    /// </summary>
    private string ChannelName()
    {
        // Builds the channel field name, e.g. channel 7 as a normal input gives "ch_007_r".
        // Numbers of four or more digits are not truncated.
        return string.Format("ch_{0,3:D3}{1}", ChannelNo, GetChannelSuffix(ChannelHeaderType));
    }

    /// <summary>
    /// Return the most recent Value
    /// </summary>
    /// <returns></returns>
    private DataValue GetLastValue()
    {
        var channelSample = GetLastReviewerChannelSample();

        if (null != channelSample)
        {
            return new DataValue(new Variant(channelSample.PVData), channelSample.Time);

        }

        return new DataValue(StatusCodes.GoodNoData);
    }

    /// <summary>
    /// Returns Value history records
    /// </summary>
    /// <param name="start"></param>
    /// <param name="end"></param>
    /// <returns></returns>
    private List<HistoryDataRow> GetValueHistory(DateTime start, DateTime end, int maxValues, bool returnBound, TimestampsToReturn timestampsToReturn)
    {
        var historyDataRows = new List<HistoryDataRow>();

        var samples = GetReviewerChannelSamples(start, end, maxValues, returnBound);

        for (var index = 0; index < samples.Count; index++)
        {
            // Provide OPC UA DataObject
            var sampleDate = samples[index].Time;
            uint Quality = OpcUaStatus(samples[index].Status);

            // When server timestamps are asked for, the quality mapped from the sample status is
            // replaced by a fixed code for every row.
            if (timestampsToReturn == TimestampsToReturn.Server || timestampsToReturn == TimestampsToReturn.Both)
                Quality = 2158034944;

            historyDataRows.Add(new HistoryDataRow
            {
                Value = new DataValue(samples[index].PVData, sampleDate),
                StatusCode = Quality,
                SourceTimestamp = sampleDate
            });
        }

        return historyDataRows;
    }

    /// <summary>
    /// Return the most recent Sample
    /// </summary>
    /// <returns></returns>
    private DataValue GetLastSample()
    {
        // Get last sample for the channel
        var channelSample = GetLastReviewerChannelSample();

        if (null != channelSample)
        {

            // Provide OPC UA Object
            return new DataValue(new Variant(channelSample), channelSample.Time);

        }

        return new DataValue(StatusCodes.GoodNoData);
    }

    /// <summary>
    /// Returns Sample history records
    /// </summary>
    /// <param name="start"></param>
    /// <param name="end"></param>
    private List<HistoryDataRow> GetSampleHistory(DateTime start, DateTime end, int maxValues, bool returnBound, TimestampsToReturn timestampsToReturn)
    {
        var historyDataRows = new List<HistoryDataRow>();

        // Start and end are passed as in GetValueHistory. The loop below walks the
        // result backwards.
        var samples = GetReviewerChannelSamples(start, end, maxValues, returnBound);

        // Walks from the last element to the first, so rows come out in the reverse of the store's
        // order.
        for (int index = samples.Count - 1; index >= 0; --index)
        {
            // Provide OPC UA DataObject
            var sampleDate = samples[index].Time;
            uint Quality = OpcUaStatus(samples[index].Status);

            // Same as in GetValueHistory: requests for server or both timestamps override the
            // per-sample quality with a fixed code.
            if (timestampsToReturn == TimestampsToReturn.Server || timestampsToReturn == TimestampsToReturn.Both)
                Quality = 2158034944;

            historyDataRows.Add(new HistoryDataRow
            {
                Value = new DataValue(new Variant(samples[index]), sampleDate),
                StatusCode = Quality,
                SourceTimestamp = sampleDate
            });
        }

        return historyDataRows;
    }

    /// <summary>
    /// Get the most recent Sample from elastic
    /// </summary>
    private ReviewerChannelSample GetLastReviewerChannelSample()
    {
        var channelSample = new ReviewerChannelSample();

        var nameCh = ChannelName();

        var sampleResult = AsyncUtil.RunSync(() => this._elasticGroupSampleData.GetLastSample(GroupId, nameCh));

        // Only an answer holding exactly one entry counts as a last sample. Null, empty or
        // multiple entries all yield null, which the callers report as GoodNoData.
        if (sampleResult != null && sampleResult.Count == 1)
        {
            channelSample.Time = sampleResult.First().Key;
            channelSample.PVData = sampleResult.First().Value;

            // Attach quality status
            channelSample.Status = (int)StatusType.Ok;
            channelSample.StatusText = StatusType.Ok.ToString();

            // Queries statuses over a zero-length range at the sample's own time. The first record
            // returned wins.
            var statusResult = AsyncUtil.RunSync(() => this._elasticGroupSampleData.GetDataStatuses(GroupId, sampleResult.First().Key, sampleResult.First().Key));

            if (null != statusResult && statusResult.Count() >= 1)
            {
                channelSample.Status = (int)statusResult.First().Status;
                channelSample.StatusText = statusResult.First().Status.ToString();
                channelSample.ColorB = statusResult.First().ColourB;
                channelSample.SpanZoneScaleB = statusResult.First().SpanZoneScaleB;
            }
            // Return for OPC UA
            return channelSample;

        }

        return null;
    }

    /// <summary>
    /// Generate a list of ReviewerChannelSample for the date range
    /// </summary>
    /// <param name="start"></param>
    /// <param name="end"></param>
    /// <returns></returns>
    private List<ReviewerChannelSample> GetReviewerChannelSamples(
        DateTime start, DateTime end, int maxSamples, bool returnBound)
    {
        var result = new List<ReviewerChannelSample>();

        var nameCh = ChannelName();

        var segmentResult = AsyncUtil.RunSync(() => this._elasticGroupSampleData.GetSegments(GroupId, start, end));

        if (null != segmentResult && segmentResult.Any())
        {
            // Build a start end time that falls outside the return set so we can return a boundary
            // return one sample time before the start or after the end of intervals
            // Larger the interval, the greater the start/end time range
            if (returnBound == true)
            {
                // Make sure we adjust the start time by the largest interval
                int IntervalEpoc = Math.Max(segmentResult.First().IntervalA, segmentResult.First().IntervalB);

                // Move start time by interval
                if (start != DateTime.MinValue)
                    start = start.AddMilliseconds(-IntervalEpoc);

                // Make sure we adjust the end time by the largest interval
                IntervalEpoc = Math.Max(segmentResult.Last().IntervalA, segmentResult.Last().IntervalB);

                // Move end time by interval
                if (end != DateTime.MaxValue)
                    end = end.AddMilliseconds(IntervalEpoc);
            }
        }


        // Load all status
        var statusResults = AsyncUtil.RunSync(() => this._elasticGroupSampleData.GetAllDataStatuses(GroupId, start, end, maxSamples));

        // Load all samples
        var sampleResults = AsyncUtil.RunSync(() => this._elasticGroupSampleData.GetAllSamples(GroupId, nameCh, start, end, maxSamples));

        // Load all DataFiles so that we can determin if we have gaps.  Seq no should be used.
        var dataFiles = AsyncUtil.RunSync(() => this._elasticImportData.GetSampleFiles(GroupId, start, end, false)).Cast<DataFile>().OrderBy(o => o.StartTime).ToList();

        var gaps = new List<DateTime>();

        // Adjust Gap Time 
        if (null != dataFiles && dataFiles.Count > 1)
        {
            // Loop from 1 since we only want to investigate teh gs between files
            for (int i = 1; i < dataFiles.Count; i++)
            {
                // A gap is recorded only when consecutive files are not contiguous: either a
                // sequence number was skipped or the time segment changed. Overlapping or touching
                // files add nothing.
                if (dataFiles[i].Seqno > dataFiles[i - 1].Seqno + 1 || dataFiles[i].TimeSeg != dataFiles[i - 1].TimeSeg)
                {
                    if (dataFiles[i].StartTime > dataFiles[i - 1].TrailerTime)
                    {
                        // The gap marker is placed at the trailer time of the earlier file, so it
                        // falls before the first sample of the later file.
                        gaps.Add(dataFiles[i - 1].TrailerTime);
                    }
                }
            }
        }

        // Combine all to generate history
        if (sampleResults != null && sampleResults.Count > 0)
        {
            var index = 0;

            foreach (var sampleResult in sampleResults)
            {
                // Inserts at most one gap marker per sample, and only while gaps remain. Gaps must
                // be ascending, which the file ordering by start time provides, and samples are
                // assumed to come back in ascending time order.
                if (index < gaps.Count && sampleResult.Key > gaps[index])
                {
                    var sample = new ReviewerChannelSample();
                    sample.Time = gaps[index];
                    // A gap row carries NaN and a power-fail status, which OpcUaStatus maps to a
                    // non-good code.
                    sample.PVData = Double.NaN;
                    sample.Status = (int)StatusType.PowerFail;
                    sample.StatusText = StatusType.PowerFail.ToString();

                    result.Add(sample);
                    index++;
                }

                var channelSample = new ReviewerChannelSample();
                channelSample.Time = sampleResult.Key;
                channelSample.PVData = sampleResult.Value;

                // Attach quality status
                channelSample.Status = (int)StatusType.Ok;
                channelSample.StatusText = StatusType.Ok.ToString();

                if (null != statusResults && statusResults.Any())
                {
                    // Picks the status record, newest end time first, whose window matches the
                    // sample time. With no match the sample keeps the Okay default.
                    var record = statusResults.Where(x => x.ChannelNumber == nameCh && x.StartTime <= sampleResult.Key && x.EndTime >= sampleResult.Key)
                        .OrderByDescending(x => x.EndTime).FirstOrDefault();

                    if (null != record)
                    {
                        channelSample.Status = (int)record.Status;
                        channelSample.StatusText = record.Status.ToString();
                        channelSample.ColorB = record.ColourB;
                        channelSample.SpanZoneScaleB = record.SpanZoneScaleB;
                    }
                }

                result.Add(channelSample);
            }
        }

        return result;
    }

    /// <summary>
    /// Translate our StatVal to OPC UA Status Code
    /// </summary>
    /// <param name="statusVamue"></param>
    /// <returns></returns>
    private uint OpcUaStatus(int statusVamue)
    {
        // Maps recorder statuses to OPC UA codes: warnings and repairs share one uncertain-style
        // code, power fail and stale samples share another, and hard errors are Bad. Unlisted
        // statuses count as Good.
        switch ((StatusType)statusVamue)
        {
            case StatusType.Ok:
                return StatusCodes.Good;

            case StatusType.PowerFail:
            case StatusType.NotFreshSample:
                return 2159083520;

            case StatusType.OutOfRange:
            case StatusType.OverspanWarning:
            case StatusType.Repaired:
                return 2151415808;

            case StatusType.OutOfRangeRed:
            case StatusType.BadPv:
            case StatusType.HwError:
            case StatusType.ChannelOff:
            case StatusType.NoData:
            case StatusType.Unknown:
                return StatusCodes.Bad;

            default:
                return StatusCodes.Good;
        }
    }

        protected static string GetChannelSuffix(ChannelHeaderType channelHeaderType)
        {
            switch (channelHeaderType)
            {
                case ChannelHeaderType.RealChannel:
                    return "_r";
                case ChannelHeaderType.DerivedChannel:
                    return "_d";
                case ChannelHeaderType.TotaliserChannel:
                    return "_t";
                case ChannelHeaderType.CounterChannel:
                    return "_c";
                default:
                    // Unknown header types get no suffix, so the name is just "ch_NNN".
                    return string.Empty;
            }
        }

    public StatusCode WriteValue(string offset, object value, StatusCode statusCode, DateTime sourceTimeStamp)
    {
        // Writing is always refused, whatever the offset or value.
        return StatusCodes.BadNotWritable;
    }
}
