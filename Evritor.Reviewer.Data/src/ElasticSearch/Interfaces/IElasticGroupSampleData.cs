/*
 * Declares the asynchronous store contract for sampled time-series data of a group. It covers
 * segment records, per-sample status records, raw and interval-aggregated channel values, and
 * channel statistics. It also covers first, last and range sample queries and bulk removal by time
 * range. Reads are keyed by group id and a DateTime range. Channels are identified by
 * ChannelDescription, which GetChannelKey turns into a string key.
 */
using Evritor.Reviewer.Data.ElasticSearch.DataModels;
using Evritor.Reviewer.Domain.Channels;
using Evritor.Reviewer.Domain.GroupSamples;
using Nest;
using Nordemex.Bridge.Reviewer;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Evritor.Reviewer.Data.ElasticSearch.Interfaces
{
    public interface IElasticGroupSampleData
    {
        Task<SegmentRecord> GetSegment(string groupId, string segmentId);

        Task<bool> SegmentExists(SegmentRecord segmentRecord);

        Task AddSegment(SegmentRecord segmentRecord);

        /// <summary>
        /// Takes records as loose string-to-object dictionaries and reports the result as a bool.
        /// </summary>
        Task<bool> RefreshDataRecords(List<Dictionary<string, object>> dataRecords);

        Task<bool> DataStatusExists(SampleStatus sampleStatus);

        Task AddDataStatus(SampleStatus sampleStatus);

        /// <summary>
        /// Needs the status document id, which GetDataStatus returns as the key of its pair.
        /// </summary>
        Task UpdateDataStatus(SampleStatus sampleStatus, string dataStatusId);

        Task<List<ChannelStatistics>> GetGroupSampleStatistics(string groupId,
            List<ChannelDescription> channels,
            List<SampleStatus> sampleStatuses, DateTime start, DateTime end, int sampleInterval);

        /// <summary>
        /// Pairs the stored document id with its SampleStatus, for use by UpdateDataStatus.
        /// </summary>
        Task<KeyValuePair<string, SampleStatus>> GetDataStatus(SampleStatus sampleStatus);

        /// <summary>
        /// maxSamples caps how many statuses are returned.
        /// </summary>
        Task<IReadOnlyCollection<SampleStatus>> GetAllDataStatuses(string groupId, DateTime start, DateTime end,
            int maxSamples);

        Task<IReadOnlyCollection<SegmentRecord>> GetSegments(string groupId, DateTime start, DateTime end);

        /// <summary>
        /// Returns per channel a time-ordered list of tuples: a timestamp and three nullable
        /// doubles. subInterval, offset and sampleIntervalWasSpeficied shape the buckets, and
        /// segmentScope limits which segments are read.
        /// </summary>
        Task<Dictionary<ChannelDescription, List<Tuple<DateTime, double?, double?, double?>>>>
            GetSampleIntervalAggregatedDataPoints(string groupid, List<ChannelDescription> channels, DateTime start,
                DateTime end, double subInterval, double offset, bool sampleIntervalWasSpeficied,
                SegmentScope segmentScope);

        Task<IReadOnlyCollection<SampleStatus>> GetDataStatuses(string groupId, DateTime start, DateTime end);

        /// <summary>
        /// Each tuple holds a timestamp, a nullable value and a string; fetchSize bounds the fetch.
        /// </summary>
        Task<Dictionary<ChannelDescription, List<Tuple<DateTime, double?, string>>>> GetRawDataPoints(
            string groupId, List<ChannelDescription> channels, DateTime start, DateTime end, int fetchSize);

        Task<List<Value>> GetAllRawDataPoints(string groupId, DateTime start, DateTime end, string channelName);

        Task UpdateSegmentRange(string segmentId, DateTime start, DateTime end);

        /// <summary>
        /// Removes segments of the group that lie before end; DeleteSegments below removes all of
        /// them.
        /// </summary>
        Task DeleteSegmentsBefore(string groupId, DateTime end);

        Task DeleteSegments(string groupId);

        /// <summary>
        /// Synchronous, with no store access in its signature.
        /// </summary>
        string GetChannelKey(ChannelDescription description);

        Task<Dictionary<DateTime, double>> GetLastSample(string groupId, string channelName);

        Task<Dictionary<DateTime, double>> GetAllSamples(string groupId, string channelName, DateTime start,
            DateTime end, int maxResults);

        Task RemoveAllSamples(string groupId, DateTime start, DateTime end);

        /// <summary>
        /// Returns a nullable DateTime, so callers must handle the case where no value comes back.
        /// </summary>
        Task<DateTime?> GetMinSamples(string groupId, DateTime start);

        Task<DateTime?> GetMaxSamples(string groupId, DateTime end);
    }
}
