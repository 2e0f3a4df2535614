/*
 * Builds one page of group cards for a user, with the total count of matching groups and an
 * instrument list. GetGroupsWithFilters first loads the groups visible to the user in the query's
 * date range. It narrows them by group id, by recorded-by value and by (group name, recorded-by)
 * pairs, then sorts them and cuts out the requested page. For each group on that page it fills in
 * the sampling interval, the channel point properties and the stored channel properties from the
 * channel and Elasticsearch stores. It then maps each record to a Group with its
 * ChannelDescription list.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Reflection.PortableExecutable;
using Evritor.Reviewer.Common;
using Evritor.Reviewer.Domain;
using Evritor.Reviewer.Domain.Queries;
using Evritor.Reviewer.Data.Interfaces;
using Evritor.Reviewer.Domain.Channels;
using Evritor.Reviewer.Domain.GroupSamples;
using Evritor.Reviewer.Data.ElasticSearch.Interfaces;
using Evritor.Reviewer.OpcUa;
using Evritor.Reviewer.Data.ElasticSearch.DataModels;
using System.Linq;
using Microsoft.Extensions.Configuration;
using Evritor.Reviewer.Domain.Enumerations;
using Microsoft.Extensions.Options;
using Group = Evritor.Reviewer.Domain.Group;
using System.Drawing;
using Nest;
using System.Net.Sockets;
using Nordemex.Bridge.Reviewer;
using Microsoft.AspNetCore.Hosting;
using Evritor.Reviewer.Data.Interfaces;
using Evritor.Reviewer.Domain.Queries;
using Evritor.Reviewer.Domain;
using Evritor.Reviewer.Domain.Enumerations;
using Evritor.Reviewer.Data.ElasticSearch.DataModels;
using Evritor.Reviewer.Domain.Channels;
using Evritor.Reviewer.Data.ElasticSearch.Interfaces;
using Nest;
using Evritor.Reviewer.Domain.GroupSamples;
using Microsoft.Extensions.Options;
using Segment = Evritor.Reviewer.Domain.GroupSamples.Segment;
using PointProperties = Evritor.Reviewer.Domain.PointProperties;

//---------------Group Data Request Starts----------------//

namespace Evritor.Reviewer.Data
{
    public partial class GroupData : IGroupData
    {
        /// <summary>
        /// Filters are applied in order: group id, recorded-by values, then (group name,
        /// recorded-by) pairs, so a group must pass every supplied filter. Instruments are listed
        /// from the unfiltered set unless GetInstrumentsWithChannels is set. Only the groups on the
        /// requested page are enriched with segment and channel-property data.
        /// </summary>
        public async Task<FilterResponse> GetGroupsWithFilters(ReviewerUser user, GroupDataRangeQuery query, bool usersCantSeeUnassignedViews)
        {
            // Retrieve groups filtered by date and instrument
            var allGroups = await GetGroupRecordsFilteredByDateAndInstrument(user, query, usersCantSeeUnassignedViews).ConfigureAwait(false);
            // allGroups keeps the full date and instrument result, because the instrument list is
            // built from it and not from the narrowed groups.
            var groups = allGroups;

            // With nothing in range, the method returns here before any filtering or sorting.
            // Instruments is then an empty list even when GetInstrumentsWithChannels is set.
            if (!groups.Any())
            {
                // No groups found, return empty response
                return new FilterResponse
                {
                    TotalCount = 0,
                    Groups = new List<Group>(),
                    Instruments = new List<InstrumentResponse>()
                };
            }

            // Filter for Group ID
            if (!string.IsNullOrEmpty(query.GroupId))
            {
                // Only an exact, case-sensitive id match survives. A null or empty GroupId leaves
                // the set as it is.
                groups = groups.Where(group => group.Id == query.GroupId);
            }

            // Apply additional filters if Instruments are provided
            if (query.Instruments != null)
            {
                // Entries whose RecordedBy is null are ignored. If every entry has a null
                // RecordedBy, this filter is not applied at all.
                if (query.Instruments.Any(instrument => instrument.RecordedBy != null))
                {
                    List<string> instrumentsSelected = query.Instruments
                        .Where(instrument => instrument.RecordedBy != null)
                        .Select(instrument => instrument.RecordedBy)
                        .ToList();
                    // RecordedBy values are matched against the instrument name, or the uploader
                    // without one, which is the value the instrument list places in RecordedBy.
                    groups = groups.Where(group => instrumentsSelected.Contains(group.InstrumentName ?? group.UploadedBy));
                }
            }

            // This second Instruments check narrows the set that the recorded-by filter above may
            // already have narrowed, so a group has to satisfy both.
            if (query.Instruments != null)
            {
                // The filter applies only when at least one instrument entry carries a
                // GroupNameInstrument dictionary.
                if (query.Instruments.Any(instrument => instrument.GroupNameInstrument != null))
                {
                    // The key/value pairs from all instruments' dictionaries are merged into one
                    // list. A group passes if any single pair matches both its name and its
                    // recorded-by value.
                    var groupsSelected = query.Instruments.SelectMany(instrument => instrument.GroupNameInstrument)
                        .ToList();
                    // The recorded-by value falls back to UploadedBy when the instrument name is
                    // null, as in the instrument list. For example, a group named "Run1" with no
                    // instrument and UploadedBy "lab" matches only the pair ("Run1", "lab").
                    groups = groups.Where(group => groupsSelected.Any(groupName =>
                        groupName.Key == group.GroupName && groupName.Value == (group.InstrumentName ?? group.UploadedBy)));
                }
            }

            // Generate instrument list from all retrieved groups; with GetInstrumentsWithChannels
            // (the report bridge) it is the list GetGroupsForCGList builds, by instrument name and
            // MAC address with each group converted, built below from the sorted groups.
            List<InstrumentResponse> instrumentList = query.GetInstrumentsWithChannels
                ? null
                : allGroups
                .GroupBy(group => new
                {
                    RecordedBy = group.InstrumentName ?? group.UploadedBy,
                    UserName = group.Username ?? group.OriginalUsername
                })
                .Select(groupings => new InstrumentResponse
                {
                    RecordedBy = groupings.Key.RecordedBy,
                    UserName = groupings.Key.UserName,
                    GroupNameInstrument = groupings
                        .Select(group => group.GroupName)
                        .Distinct()
                        .ToDictionary(groupName => groupName, groupName => groupings.Key.RecordedBy)
                })
                .ToList();

            // Each case materialises the sorted result with ToList, so the paging and counting
            // below work on a fixed list. An order value not listed here leaves the groups in the
            // order the filters produced.
            switch (query.CardSortOrder)
            {
                case CardSortOrder.StartTimeAscending:
                    // The six cases sort by start time, end time or group name, each in ascending
                    // or descending order.
                    groups = groups.OrderBy(group => group.StartTime).ToList();
                    break;

                case CardSortOrder.StartTimeDescending:
                    groups = groups.OrderByDescending(group => group.StartTime).ToList();
                    break;

                case CardSortOrder.EndTimeAscending:
                    groups = groups.OrderBy(group => group.EndTime).ToList();
                    break;

                case CardSortOrder.EndTimeDescending:
                    groups = groups.OrderByDescending(group => group.EndTime).ToList();
                    break;

                case CardSortOrder.CardNameAscending:
                    groups = groups.OrderBy(group => group.GroupName).ToList();
                    break;

                case CardSortOrder.CardNameDescending:
                    groups = groups.OrderByDescending(group => group.GroupName).ToList();
                    break;
            }
            // This list is built here, after sorting, only when the list above was skipped because
            // GetInstrumentsWithChannels is set, so it follows the filtered groups and their sort
            // order.
            instrumentList ??= InstrumentsWithGroups(groups);

            // Apply pagination
            IEnumerable<GroupRecord> paginatedGroups = groups
                .Skip(query.PageSize * (query.CurrentPage - 1))
                .Take(query.PageSize);
            // CurrentPage counts from 1. For example, PageSize 20 and CurrentPage 3 skip 40 groups
            // and take the next 20. A CurrentPage of 1 or less skips nothing, because Skip treats
            // a count of zero or below as zero.
            foreach (var group in paginatedGroups)
            {
                // The segment lookup uses the group's own id and time range and is awaited once
                // for each group on the page, one after another.
                List<Segment> segments =
                    await _channelData.GetSegments(group.Id, null, group.StartTime, group.EndTime, true)
                        .ConfigureAwait(false);
                // Groups with no segments keep the interval, point properties and channel-property
                // info they were loaded with, since all enrichment sits inside this check.
                if (segments != null && segments.Count > 0)
                {
                    // Order by segment start-time
                    var ordered = segments.OrderBy(v => v.Start);

                    // The raw-sampling-interval shown in the status bar is the 'fastest', or smallest sampling-interval recorded. 
                    // This may not be that of the first/existing channel. 
                    // Calculate the smallest sampling-interval, regardless of the channel it belongs to.
                    int normalInterval = ordered.Last().NormalInterval;
                    // Only the segment with the latest start is used. For example, a
                    // NormalInterval of 1000 and an AlternativeInterval of 100 give 100.
                    int alterInterval = ordered.Last().AlternativeInterval;
                    group.EstimatedRawDataSampleInterval = Math.Min(normalInterval, alterInterval);

                    // A channel is matched by its number against the channels of segments[0], the
                    // first segment in the returned list, which may differ from the first one in
                    // the start-time order above.
                    foreach (var chan in group.Channels)
                    {
                        ChannelDescription chanDescriptionFirst =
                            segments[0].Channels.FirstOrDefault(channel => channel.ChannelNumber == chan.ChanNo);
                        // Channels with no match in that segment keep their existing
                        // point-property values.
                        if (chanDescriptionFirst != null)
                        {
                            // Both the current span, zone and logarithmic settings and their
                            // default counterparts are copied, because the response mapping below
                            // reads all ten fields from the channel.
                            chan.PointPropsSpanLow = chanDescriptionFirst.PointProperties.PointPropsSpanLow;
                            chan.PointPropsSpanHigh = chanDescriptionFirst.PointProperties.PointPropsSpanHigh;
                            chan.PointPropsZoneLow = chanDescriptionFirst.PointProperties.PointPropsZoneLow;
                            chan.PointPropsZoneHigh = chanDescriptionFirst.PointProperties.PointPropsZoneHigh;
                            chan.PointPropsIsLogarithmic =
                                chanDescriptionFirst.PointProperties.PointPropsIsLogarithmic;
                            chan.PointPropsSpanLowDefault =
                                chanDescriptionFirst.PointProperties.PointPropsSpanLowDefault;
                            chan.PointPropsSpanHighDefault =
                                chanDescriptionFirst.PointProperties.PointPropsSpanHighDefault;
                            chan.PointPropsZoneLowDefault =
                                chanDescriptionFirst.PointProperties.PointPropsZoneLowDefault;
                            chan.PointPropsZoneHighDefault =
                                chanDescriptionFirst.PointProperties.PointPropsZoneHighDefault;
                            chan.PointPropsIsLogarithmicDefault =
                                chanDescriptionFirst.PointProperties.PointPropsIsLogarithmicDefault;
                        }
                    }

                    // The stored channel properties for the group are fetched in one call per
                    // group and attached to channels by channel number.
                    foreach (var channelProperty in await _elasticChannelPropertiesData
                                 .GetAllChannelPropertiesByGroupId(group.Id, null)
                                 .ConfigureAwait(false))
                    {
                        // If two stored properties share a channel number, the later one in the
                        // returned sequence overwrites the earlier one on that channel.
                        var foundChan =
                            group.Channels.FirstOrDefault(x => x.ChanNo == channelProperty.ChanNo);
                        // Stored properties for channel numbers the group does not have are
                        // dropped.
                        if (foundChan is not null)
                        {
                            foundChan.GroupChannelPropertyInfo = channelProperty;
                        }
                    }
                }
            }


            // TotalCount counts every group left after filtering, not only the current page, so
            // callers can work out the number of pages. Groups re-enumerates the page selected
            // above to map each record into the response shape.
            return new FilterResponse
            {
                TotalCount = groups.Count(),
                Groups = paginatedGroups.Select(group => new Group
                {
                    GroupId = group.Id,
                    OriginalName = group.OriginalName,
                    OriginalUsername = group.OriginalUsername,
                    Username = group.Username,
                    Title = group.Title,
                    GroupName = group.GroupName,
                    UploadedBy = group.UploadedBy,
                    DataStart = group.StartTime,
                    DataEnd = group.EndTime,
                    Description = group.Description,
                    EcgExists = group.EcgExists,
                    EcgThumbnail = group.EcgThumbnail,
                    EndTimeDefined = group.EndTimeDefined,
                    EquationDescription = group.EquationDescription,
                    EventsConfigId = group.EventsConfigId ?? 0,
                    EventsExist = group.EventsExist,
                    ExternalIdentifier = group.ExternalIdentifier,
                    ExternalReference = group.ExternalReference,
                    GroupHasAlarms = group.GroupHasAlarms,
                    IsRealtime = group.IsRealtime,
                    LiveEndTime = group.LiveEndTime,
                    Notes = group.Notes,
                    OpCompleteEvents = group.OpCompleteEvents,
                    OpCompleteRecipes = group.OpCompleteRecipes,
                    OpCompleteCustomEvents = group.OpCompleteCustomEvents,
                    OpCompleteTotalizers = group.OpCompleteTotalizers,
                    OpCompleteAlarms = group.OpCompleteAlarms,
                    NeTables = new List<Evritor.Reviewer.Domain.NeTable>(),
                    GroupSoftwareVersion = group.UhhVersion != null
                        ? group.UhhVersion
                        : group.DateFormat,
                    RawExists = group.RawExists,
                    Thumbnail = group.Thumbnail,
                    TimeMode =
                        (Evritor.Reviewer.Domain.Enumerations.CardTimeMode)group.TimeMode,
                    NumberOfPages = group.NumberOfPages,
                    EstimatedRawDataSampleInterval = group.EstimatedRawDataSampleInterval,
                    ReviewerGroupType = group.ReviewerGroupType,
                    ChannelViewData = group.ChannelViewData,
                    Channels = group.Channels.Select(channel => new ChannelDescription
                    {
                        Group = new Evritor.Reviewer.Domain.Group { GroupId = group.Id },
                        ChannelNumber = channel.ChanNo,
                        ChannelName = channel.Descriptor,
                        Units = channel.Units,
                        ResolutionMode = channel.ResolutionMode,
                        HardMin = channel.HardMin,
                        HardMax = channel.HardMax,
                        ScaleMax = channel.UpperDisplayScale,
                        ScaleMin = channel.LowerDisplayScale,
                        PointProperties = new PointProperties
                        {
                            PointPropsSpanLow = channel.PointPropsSpanLow,
                            PointPropsSpanHigh = channel.PointPropsSpanHigh,
                            PointPropsZoneLow = channel.PointPropsZoneLow,
                            PointPropsZoneHigh = channel.PointPropsZoneHigh,
                            PointPropsIsLogarithmic = channel.PointPropsIsLogarithmic,
                            PointPropsSpanLowDefault = channel.PointPropsSpanLowDefault,
                            PointPropsSpanHighDefault = channel.PointPropsSpanHighDefault,
                            PointPropsZoneLowDefault = channel.PointPropsZoneLowDefault,
                            PointPropsZoneHighDefault = channel.PointPropsZoneHighDefault,
                            PointPropsIsLogarithmicDefault = channel.PointPropsIsLogarithmicDefault
                        },
                        GroupChannelPropertyInfo = channel.GroupChannelPropertyInfo == null
                            ? null
                            : new Evritor.Reviewer.Domain.GroupChannelProperty
                            {
                                GroupId = channel.GroupChannelPropertyInfo.GroupId,
                                ChannelId = channel.GroupChannelPropertyInfo.ChanNo,
                                StartChannelDate = channel.GroupChannelPropertyInfo.StartChannelDate,
                                EndChannelDate = channel.GroupChannelPropertyInfo.EndChannelDate,
                                LowerDisplayScale = channel.GroupChannelPropertyInfo.LowerDisplayScale,
                                UpperDisplayScale = channel.GroupChannelPropertyInfo.UpperDisplayScale,
                                HardMin = channel.GroupChannelPropertyInfo.HardMin,
                                HardMax = channel.GroupChannelPropertyInfo.HardMax,
                                Units = channel.GroupChannelPropertyInfo.Units,
                                Color = channel.GroupChannelPropertyInfo.PointPropsColorA,
                                IsLogarithmic = channel.GroupChannelPropertyInfo.PointPropsIsLogarithmic,
                                ZoneLow = channel.GroupChannelPropertyInfo.PointPropsZoneLow,
                                ZoneHigh = channel.GroupChannelPropertyInfo.PointPropsZoneHigh,
                                SpanLow = channel.GroupChannelPropertyInfo.PointPropsSpanLow,
                                SpanHigh = channel.GroupChannelPropertyInfo.PointPropsSpanHigh,
                                ResolutionMode = channel.GroupChannelPropertyInfo.ResolutionMode,
                                EquationStatus = channel.GroupChannelPropertyInfo.EquationStatus,
                                IsRealtime = channel.GroupChannelPropertyInfo.IsRealtime
                            }
                    }).ToList()
                }).ToList(),
                Instruments = instrumentList
            };
        }
    }
}
