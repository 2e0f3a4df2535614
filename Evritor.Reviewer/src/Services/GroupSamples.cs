/*
 * Builds a group sample for a queried group. It resolves the source groups, builds a segment scope
 * for each one, and collects each source's distinct channels across its segments through
 * AddUniqueChannels. It then optionally fetches messages and channel values and merges everything
 * into one GroupSample. The interactive and scheduled-report entry points follow the same path;
 * when no channel data can be produced, the first returns null and the second throws an
 * OverflowException. Statistics use only source groups whose data range overlaps the query window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evritor.Reviewer.Data.ElasticSearch.Interfaces;
using Evritor.Reviewer.Data.Interfaces;
using Evritor.Reviewer.Domain;
using Evritor.Reviewer.Domain.Channels;
using Evritor.Reviewer.Domain.GroupSamples;
using Evritor.Reviewer.Domain.Queries;
using Evritor.Reviewer.Services.Interfaces;

namespace Evritor.Reviewer.Services;

public class GroupSamples : IGroupSamples
{
    private readonly IGroupSampleData _groupSampleData;
    private readonly IMessageData _messageData;
    private readonly IGroupData _groupData;
    private readonly IChannelSamples _channels;
    private readonly IElasticGroupData _elasticGroupData;

    public GroupSamples(IChannelSamples channels, IGroupSampleData groupSampleData, IMessageData messageData,
        IGroupData groupData, IElasticGroupData elasticGroupData)
    {
        _groupSampleData = groupSampleData;
        _messageData = messageData;
        _groupData = groupData;
        _channels = channels;
        _elasticGroupData = elasticGroupData;
    }

    public async Task<GroupSample?> GetGroupSample(GroupSampleQuery query)
    {
        if (query == null)
        {
            throw new ArgumentNullException("Missing argument");
        }

        var result = new GroupSample { Start = query.Start, End = query.End };

        // The callback passed to GetSourceGroups fills result.GroupName.
        var sourceGroups = await _groupData
            .GetSourceGroups(query.GroupId, query.IncludedChannels, groupName => { result.GroupName = groupName; })
            .ConfigureAwait(false);

        var segmentScopes = new List<SegmentScope>();
        // The custom-group flag controls two things: whether query.GroupId is passed on to
        // GetSegmentScope, and whether AddUniqueChannels filters channels by the source group's
        // own channel list.
        result.IsCustomGroup = await _elasticGroupData.CustomGroupExists(query.GroupId).ConfigureAwait(false);

        result.Messages = new List<Message>();
        result.Channels = new List<Domain.Channels.Channel>();
        foreach (var sourceGroup in sourceGroups)
        {
            var segmentScope = await _channels.GetSegmentScope(sourceGroup.GroupId,
                result.IsCustomGroup ? query.GroupId : null, query.Start, query.End,
                query.SampleInterval, query.ApplyPointProperties).ConfigureAwait(false);


            // The list is rebuilt for each source group, so a channel is deduplicated only within
            // its own source group, not across source groups.
            var uniqueChannels = new List<ChannelDescription>();
            // Segments and their channels are visited in list order, and AddUniqueChannels relies
            // on that order to stretch each channel's end.
            segmentScope.Segments.ForEach(x =>
                x.Channels.ForEach(y =>
                { AddUniqueChannels(x,y, result, query, uniqueChannels, sourceGroup); }
                ));


            // ------- Messages ------
            if (query.IncludeMessages)
            {
                result.Messages.AddRange(await _messageData.GetMessages(sourceGroup, query.Start, query.End,
                    query.IncludedMessageTypeIds).ConfigureAwait(false));
            }

            // ------- Group Samples ------
            if (query.IncludeValues || query.IncludeChart)
            {
                var channelsWithSubInterval = await _channels.GetChannels(sourceGroup, segmentScope, uniqueChannels,
                    query.NumberOfPoints, segmentScope.PredictedPoints,
                    query.SampleInterval, query.IsPrintTableQuery).ConfigureAwait(false);

                // Returning null here discards the messages and channels already gathered for
                // earlier source groups.
                if (channelsWithSubInterval == null)
                {
                    return null;
                }

                result.Channels.AddRange(channelsWithSubInterval.Channels);
                // This value is overwritten for each source group, so the last source group that
                // returns values sets it.
                result.SampleIntervalOutput = channelsWithSubInterval.SubInterval;
                // Scopes are kept only when values or a chart were requested; otherwise
                // AddValueRanges receives an empty list.
                segmentScopes.Add(segmentScope);
            }

            // Time settings are also applied on every iteration, so the last source group's
            // daylight-saving and offset values are the ones that remain.
            result.SetTimeSettings(segmentScope.DaylightSavings, segmentScope.TimezoneOffset);
        }

        if (query.IncludeMessages)
        {
            // Messages from several source groups are appended one after another, so they are
            // sorted once after the loop.
            result.SortMessages();
        }

        result.AddValueRanges(segmentScopes);
        
        return result;
    }

    //          Separate method used for scheduled reports only,
    //          to avoid any side impact on existing functionality.
    //          If the number of values is above the allowed level the report fails.
    public async Task<GroupSample?> GetGroupSampleForScheduledReport(GroupSampleQuery query)
    {
        if (query == null)
        {
            throw new ArgumentNullException("Missing argument");
        }

        var result = new GroupSample { Start = query.Start, End = query.End };

        var sourceGroups = await _groupData
            .GetSourceGroups(query.GroupId, query.IncludedChannels, groupName => { result.GroupName = groupName; })
            .ConfigureAwait(false);

        var segmentScopes = new List<SegmentScope>();
        result.IsCustomGroup = await _elasticGroupData.CustomGroupExists(query.GroupId).ConfigureAwait(false);

        result.Messages = new List<Message>();
        result.Channels = new List<Domain.Channels.Channel>();
        foreach (Group sourceGroup in sourceGroups)
        {
            var segmentScope = await _channels.GetSegmentScope(sourceGroup.GroupId,
                result.IsCustomGroup ? query.GroupId : null, query.Start, query.End, query.SampleInterval,
                query.ApplyPointProperties).ConfigureAwait(false);


            var uniqueChannels = new List<ChannelDescription>();
            segmentScope.Segments.ForEach(x =>
                x.Channels.ForEach(y =>
                {
                    AddUniqueChannels(x, y, result, query, uniqueChannels, sourceGroup);
                }));


            // ------- Messages ------
            if (query.IncludeMessages)
            {
                result.Messages.AddRange(await _messageData.GetMessages(sourceGroup, query.Start, query.End,
                    query.IncludedMessageTypeIds).ConfigureAwait(false));
            }

            // ------- Group Samples ------
            if (query.IncludeValues || query.IncludeChart)
            {
                // Runs the same loop as GetGroupSample but uses the scheduled-report channel
                // fetch.
                var channelsWithSubInterval =
                    await _channels.GetChannelsWithSubIntervalForScheduledReport(sourceGroup, segmentScope,
                        uniqueChannels, query.NumberOfPoints, segmentScope.PredictedPoints, query.SampleInterval,
                        query.IsPrintTableQuery).ConfigureAwait(false);
                // A null channel list signals too many values; the returned SubInterval is
                // attached to the exception data under "TooManyDataPoints".
                if (channelsWithSubInterval.Channels == null)
                {
                    var exp = new OverflowException();
                    exp.Data.Add("TooManyDataPoints", channelsWithSubInterval.SubInterval);
                    throw exp;
                }

                // Unlike GetGroupSample, this path never sets SampleIntervalOutput.
                result.Channels.AddRange(channelsWithSubInterval.Channels);
                segmentScopes.Add(segmentScope);
            }

            result.SetTimeSettings(segmentScope.DaylightSavings, segmentScope.TimezoneOffset);
        }

        if (query.IncludeMessages)
        {
            result.SortMessages();
        }

        result.AddValueRanges(segmentScopes);

        return result;
    }

    public async Task<GroupSampleStatistics> GetGroupSampleStatistics(
        GroupSampleStatisticsQuery query)
    {
        if (query == null)
        {
            throw new ArgumentNullException("Missing argument");
        }

        // A group is kept when its data range touches the window, bounds included. For example,
        // data from 10 to 20 is kept for a query from 20 to 30 but dropped for a query from 21 to
        // 30.
        var groups = (await _groupData.GetSourceGroups(query.GroupId).ConfigureAwait(false)).Where(g => g.DataEnd >= query.Start && g.DataStart <= query.End).ToList();

        return new GroupSampleStatistics
        {
            Statistics = await _groupSampleData.GetGroupSampleStatistics(groups, query.Start, query.End,
                    query.SampleInterval)
                .ConfigureAwait(false)
        };
    }

    public async Task<Batch> GetBatch(string batchId)
    {
        return await _groupSampleData.GetBatch(batchId).ConfigureAwait(false);
    }

    /// <summary>
    /// Called for every channel of every segment. The first time a channel id appears, the
    /// segment's start and end are stamped on that channel object itself and it is stored. Each
    /// later sighting moves the stored end to the current segment's end. For example, a channel in
    /// segments 0–10 and 10–20 ends up spanning 0 to 20.
    /// </summary>
    public void AddUniqueChannels(Segment seg, ChannelDescription y, GroupSample groupSample, GroupSampleQuery query, List<ChannelDescription> uniqueChannels, Group sourceGroup)
    {
        // Missing inputs make the call a silent no-op rather than an error.
        if (seg == null || groupSample == null || query == null || uniqueChannels == null || sourceGroup == null)
        {
            return;
        }

        // For custom groups, the number-and-type pairs of the source group's channels are
        // collected; otherwise the value is null and unused.
        var channelGroupKeys = !groupSample.IsCustomGroup ? null : sourceGroup.Channels.Select(c => new { c.ChannelNumber, c.ChannelType }).ToList();
        // since only OPCUA channels support a single source group we are ok to do this filtering in the this section
        var isIncluded = query.IncludedChannels == null || query.IncludedChannels.Contains(y.ChannelUniqueId);
        // In a custom group, a channel whose number and type are not in the source group's list is
        // skipped entirely, so its span is neither started nor extended.
        if (groupSample.IsCustomGroup && !channelGroupKeys.Any(sgc => sgc.ChannelNumber == y.ChannelNumber && sgc.ChannelType == y.ChannelType))
        {
            return;
        }

        var channel = uniqueChannels.FirstOrDefault(c => c.ChannelUniqueId == y.ChannelUniqueId);
        // A channel that is excluded and not yet stored matches neither branch, so nothing happens
        // to it.
        if (!uniqueChannels.Any(z => z.ChannelUniqueId == y.ChannelUniqueId) && isIncluded)
        {
            y.ChannelStart = seg.Start;
            y.ChannelEnd = seg.End;
            uniqueChannels.Add(y);
        }
        else if(channel != null)
        {
            channel.ChannelEnd = seg.End;
        }
    }
    
}
