/*
 * Declares channel sample queries. GetSegmentScope returns a segment scope for a group or custom
 * group over a time range and sample interval. The two channel methods take that scope, a channel
 * list and requested and predicted point counts, and return channels with a sub-interval.
 */
using Evritor.Reviewer.Domain.Channels;
using Evritor.Reviewer.Domain.GroupSamples;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Evritor.Reviewer.Services.Interfaces
{
    public interface IChannelSamples
    {
        Task<SegmentScope> GetSegmentScope(string groupId, string customGroupId, DateTime start, DateTime end, int sampleInterval, bool applyPointProperties);
        Task<ChannelsWithSubInterval> GetChannels(Domain.GroupDescription group, SegmentScope segmentScope, List<Domain.Channels.ChannelDescription> channels, int requestedPoints, int predictedPoints, int sampleInterval, bool isPrintTableQuery);
        Task<ChannelsWithSubInterval> GetChannelsWithSubIntervalForScheduledReport(Domain.GroupDescription group, SegmentScope segmentScope, List<Domain.Channels.ChannelDescription> channels, int requestedPoints, int predictedPoints, int sampleInterval, bool isPrintTableQuery);
    }
}
