/*
 * Declares asynchronous reads of channel data points and group segments, plus one write of point
 * properties. The three point queries share an identical parameter list and differ only by name.
 * Each takes the channels, default modes per string key, a segment scope, requested and predicted
 * point counts, a sample interval and a print-table flag.
 */
using Evritor.Reviewer.Domain.Channels;
using Evritor.Reviewer.Domain.GroupSamples;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Evritor.Reviewer.Data.Interfaces
{
    public interface IChannelData
    {
        Task<ChannelDataPointCollectionWithSubInterval> GetDataPoints(List<ChannelDescription> channels, Dictionary<string, List<ChannelMode>> defaultModes, SegmentScope segmentScope, int requestedPoints, int predictedPoints, int sampleInterval, bool isPrintTableQuery);
        Task<ChannelDataPointCollectionWithSubInterval> GetMaxDataPointsForGivenSampleInterval(List<ChannelDescription> channels, Dictionary<string, List<ChannelMode>> defaultModes, SegmentScope segmentScope, int requestedPoints, int predictedPoints, int sampleInterval, bool isPrintTableQuery);
        Task<ChannelDataPointCollectionWithSubInterval> GetDataPointsForScheduledReport(List<ChannelDescription> channels, Dictionary<string, List<ChannelMode>> defaultModes, SegmentScope segmentScope, int requestedPoints, int predictedPoints, int sampleInterval, bool isPrintTableQuery);
        /// <summary>
        /// Takes both a group id and a custom group id, plus a start and end time.
        /// </summary>
        Task<List<Domain.GroupSamples.Segment>> GetSegments(string groupId, string customGroupId, DateTime start, DateTime end, bool applyPointProperties);
        Task UpdateGroupChannelsPointProperties(Domain.PointProperties pointProperties);
    }
}
