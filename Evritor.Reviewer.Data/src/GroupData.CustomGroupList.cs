/*
 * Builds domain Group objects for custom-group views and for a paged group list.
 * ConvertCustomGroupWithPointProperties merges a custom group record with the source group records
 * it draws channels from. The time span, timezone, daylight-saving rules and instrument identity
 * come from those sources. Each matched channel gets point properties, taken from its stored
 * overrides or filled from the channel's defaults. GetGroupsForCGList fetches date- and
 * instrument-filtered group records, returns one page of them converted, and returns the full
 * instrument list built by InstrumentsWithGroups, which buckets records by instrument name and MAC
 * address.
 */
using AspNetCore.Identity.ElasticSearch;
using Evritor.Reviewer.Data.ElasticSearch;
using Evritor.Reviewer.Data.ElasticSearch.DataModels;
using Evritor.Reviewer.Domain.Enumerations;
using Evritor.Reviewer.Domain.Queries;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Nest;
using QueryContainer = Nest.QueryContainer;
using Evritor.Reviewer.Domain;
using System.Text.RegularExpressions;
using Evritor.Reviewer.Data.Interfaces;
using Evritor.Reviewer.Domain.Channels;
using Serilog;
using Elasticsearch.Net;
using Humanizer;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.Logging;
using Evritor.Reviewer.Common;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;
using Evritor.Reviewer.OpcUa;
using Group = Evritor.Reviewer.Domain.Group;
using CustomInstrumentRecord = Evritor.Reviewer.Domain.CustomInstrumentRecord;

namespace Evritor.Reviewer.Data
{
    /// <summary>
    /// Represents an GroupData class that implements the <see cref="IGroupData" /> interface.
    /// This section of code related to Instrument data is split across the following classes...
    /// - GroupData, GroupQueryData, InstrumentData, AllowedInstrumentData, AlarmData, ArchiveRetrievalData
    /// </summary>
    /// <seealso cref="GroupData" />
    /// <seealso cref="IGroupData" />
    public partial class GroupData : IGroupData
    {
        /// <summary>
        /// Needs at least one entry in sourceGroups whose Id is referenced by the custom group's
        /// instruments; with none, First, Min, Max and the [0] index below throw.
        /// </summary>
        private Group ConvertCustomGroupWithPointProperties(CustomGroupRecord customGroupRecord, List<GroupRecord> sourceGroups)
        {
            // Keeps only the source groups referenced by some custom instrument's GroupId, in
            // sourceGroups order; duplicate records with the same Id are kept.
            var customSourceGroups = sourceGroups.Where(x => customGroupRecord.CustomInstruments.Select(y => y.GroupId).Contains(x.Id)).ToList();
            // The projection is lazy: it runs when the Channels list is built below, and each
            // custom channel yields its matching source channel or null.
            var groupChannels = customGroupRecord.Channels.Select(x =>
            {
                // The custom channel's ParentGroupId names the source group it was taken from; the
                // first source with that Id is used.
                var sourceGroup = customSourceGroups.FirstOrDefault(y => y.Id == x.ParentGroupId);
                if (sourceGroup != null)
                {
                    // A source channel matches on channel number and on type, comparing the stored
                    // type string with the enum name given by ChannelHeaderType.ToString().
                    return sourceGroup.Channels.FirstOrDefault(z => x.ChannelId == z.ChanNo && x.ChannelType == z.ChannelHeaderType.ToString());
                }
                // A channel whose parent group is not among the referenced sources yields null,
                // and the Where below drops it.
                return null;
            });

            // The source with the latest EndTime supplies the daylight-saving rules and timezone
            // offset for the whole custom group.
            var lastGroupRecord = customSourceGroups.OrderByDescending(x => x.EndTime).First();
            // True only when the sources come from more than one distinct instrument name and MAC
            // pair. For example, two groups from one instrument form one key, so the value is
            // false, and the real instrument name is shown even though there are two sources.
            var showVirtualData = customSourceGroups.GroupBy(b => new { b.InstrumentName, b.MacAddr }).Count() > 1;

            // Copies each custom instrument entry into a domain record, keeping group id, group
            // name, instrument name and MAC address, for OriginalInstruments.
            var customInstrumentRecords = new List<CustomInstrumentRecord>();
            customGroupRecord.CustomInstruments.ForEach(ci => customInstrumentRecords.Add(new CustomInstrumentRecord
            {
                GroupId = ci.GroupId,
                GroupName = ci.GroupName,
                InstrumentName = ci.InstrumentName,
                MacAddr = ci.MacAddr
            }));

            // DataStart and DataEnd span the earliest start and latest end across all sources. The
            // instrument is named "Virtual Instrument" with MAC "Virtual" only when there are
            // several sources from several instruments; otherwise the first source's name and MAC
            // are used.
            var group = new Domain.Group
            {
                GroupId = customGroupRecord.Id,
                GroupName = customGroupRecord.Name,
                Deleted = false,
                IsCustomGroup = true,
                DataStart = customSourceGroups.Min(x => x.StartTime),
                DataEnd = customSourceGroups.Max(x => x.EndTime),
                DaylightSavings = new DaylightSavings { StartRules = lastGroupRecord.DaylightSavingsStart, EndRules = lastGroupRecord.DaylightSavingsEnd, Use = lastGroupRecord.DaylightSavingsUse },
                TimezoneOffset = lastGroupRecord.TimezoneOffset,
                Instrument = new Instrument { InstrumentName = customSourceGroups.Count > 1 && showVirtualData ? "Virtual Instrument" : customSourceGroups[0].InstrumentName, MacAddress = customSourceGroups.Count > 1 && showVirtualData ? "Virtual" : customSourceGroups[0].MacAddr },
                MissedScheduledReports = customGroupRecord.MisfiredReports != null && customGroupRecord.MisfiredReports.Count > 0,
                EstimatedRawDataSampleInterval = customGroupRecord.EstimatedRawDataSampleInterval,
                Channels = groupChannels != null && groupChannels.Any() ?
                                           groupChannels.Where(x => x != null).Select(x =>
                                           {
                                               // Every channel built for a custom group is marked
                                               // active.
                                               var channelDescription = new ChannelDescription
                                               {
                                                   Active = true,
                                               };
                                               // Parses the header type's name into ChannelType; a
                                               // name with no matching ChannelType member makes
                                               // Enum.Parse throw.
                                               channelDescription.ChannelType = (ChannelType)Enum.Parse(typeof(ChannelType), x.ChannelHeaderType.ToString());
                                               channelDescription.ChannelNumber = x.ChanNo;
                                               channelDescription.NormalColor = ConvertColor(x.NormalColor);
                                               channelDescription.AlternativeColor = ConvertColor(x.AlternativeColor);
                                               channelDescription.ChannelName = x.Descriptor;
                                               // Without stored property info, every enable flag is
                                               // off, markers are 0 with style "1,1" and width "1",
                                               // and the current span, zone and scale come from the
                                               // channel's defaults, with GroupId set to the custom
                                               // group. With stored info, the current values come
                                               // from it while the defaults still come from the
                                               // channel, and ParentGroupId is set only in that
                                               // branch.
                                               channelDescription.PointProperties = x.GroupChannelPropertyInfo == null ? new PointProperties
                                               {
                                                   GroupId = customGroupRecord.Id,
                                                   GroupName = customGroupRecord.Name,
                                                   ChannelName = x.Descriptor,
                                                   ChanNo = x.ChanNo,
                                                   ChannelType = x.ChannelHeaderType,
                                                   EnablePointPropsDeviationMarkers = false,
                                                   PointPropsDeviationMarker1 = 0,
                                                   PointPropsDeviationMarker2 = 0,
                                                   PointPropsDeviationMarkerStyle = "1,1",
                                                   PointPropsDeviationMarkerWidth = "1",
                                                   EnablePointPropsDeviationMarkerColor = false,
                                                   PointPropsDeviationMarkerColor = null,
                                                   EnablePointPropsChangeSpan = false,
                                                   PointPropsSpanHigh = x.PointPropsSpanHighDefault,
                                                   PointPropsSpanLow = x.PointPropsSpanLowDefault,
                                                   PointPropsSpanHighDefault = x.PointPropsSpanHighDefault,
                                                   PointPropsSpanLowDefault = x.PointPropsSpanLowDefault,
                                                   EnablePointPropsChangeZone = false,
                                                   PointPropsZoneHigh = x.PointPropsZoneHighDefault,
                                                   PointPropsZoneLow = x.PointPropsZoneLowDefault,
                                                   PointPropsZoneHighDefault = x.PointPropsZoneHighDefault,
                                                   PointPropsZoneLowDefault = x.PointPropsZoneLowDefault,
                                                   EnablePointPropsChangeColor = false,
                                                   PointPropsColorA = null,
                                                   PointPropsColorB = null,
                                                   EnablePointPropsChangeScaleType = false,
                                                   PointPropsIsLogarithmic = x.PointPropsIsLogarithmicDefault,
                                                   PointPropsIsLogarithmicDefault = x.PointPropsIsLogarithmicDefault,

                                               } : new PointProperties
                                               {
                                                   GroupId = x.GroupChannelPropertyInfo.GroupId,
                                                   ParentGroupId = x.GroupChannelPropertyInfo.ParentGroupId,
                                                   ChannelName = x.Descriptor,
                                                   ChanNo = x.ChanNo,
                                                   ChannelType = x.ChannelHeaderType,
                                                   EnablePointPropsDeviationMarkers = x.GroupChannelPropertyInfo.ShowDeviationMarkers,
                                                   PointPropsDeviationMarker1 = x.GroupChannelPropertyInfo.DeviationMarker1,
                                                   PointPropsDeviationMarker2 = x.GroupChannelPropertyInfo.DeviationMarker2,
                                                   PointPropsDeviationMarkerStyle = x.GroupChannelPropertyInfo.DeviationMarkerStyle,
                                                   PointPropsDeviationMarkerWidth = x.GroupChannelPropertyInfo.DeviationMarkerWidth,
                                                   EnablePointPropsDeviationMarkerColor = x.GroupChannelPropertyInfo.EnablePointPropsDeviationMarkerColor,
                                                   PointPropsDeviationMarkerColor = x.GroupChannelPropertyInfo.DeviationMarkerColor,
                                                   EnablePointPropsChangeSpan = x.GroupChannelPropertyInfo.EnablePointPropsChangeSpan,
                                                   PointPropsSpanHigh = x.GroupChannelPropertyInfo.PointPropsSpanHigh,
                                                   PointPropsSpanLow = x.GroupChannelPropertyInfo.PointPropsSpanLow,
                                                   PointPropsSpanHighDefault = x.PointPropsSpanHighDefault,
                                                   PointPropsSpanLowDefault = x.PointPropsSpanLowDefault,
                                                   EnablePointPropsChangeZone = x.GroupChannelPropertyInfo.EnablePointPropsChangeZone,
                                                   PointPropsZoneHigh = x.GroupChannelPropertyInfo.PointPropsZoneHigh,
                                                   PointPropsZoneLow = x.GroupChannelPropertyInfo.PointPropsZoneLow,
                                                   PointPropsZoneHighDefault = x.PointPropsZoneHighDefault,
                                                   PointPropsZoneLowDefault = x.PointPropsZoneLowDefault,
                                                   EnablePointPropsChangeColor = x.GroupChannelPropertyInfo.EnablePointPropsChangeColor,
                                                   PointPropsColorA = x.GroupChannelPropertyInfo.PointPropsColorA,
                                                   PointPropsColorB = x.GroupChannelPropertyInfo.PointPropsColorB,
                                                   EnablePointPropsChangeScaleType = x.GroupChannelPropertyInfo.EnablePointPropsChangeScaleType,
                                                   PointPropsIsLogarithmic = x.GroupChannelPropertyInfo.PointPropsIsLogarithmic,
                                                   PointPropsIsLogarithmicDefault = x.PointPropsIsLogarithmicDefault,

                                               };
                                               // Units are copied unchanged from the source
                                               // channel.
                                               channelDescription.Units = x.Units;
                                               // Finds the source group whose Channels list
                                               // contains this exact channel through the list's
                                               // equality check. Find returns null when no source
                                               // holds it, and that result is passed to
                                               // ConvertGroup as it is.
                                               channelDescription.Group = ConvertGroup(customSourceGroups.Find(y => y.Channels.Contains(x)));
                                               return channelDescription;
                                           }).ToList() : null,
                MessageTypes = customGroupRecord.MessagesTypes,
                SiteId = customGroupRecord.SiteId,
                OriginalGroups = customGroupRecord.CustomInstruments.Select(x => x.GroupId).ToList(),
                OriginalInstruments = customInstrumentRecords,
                BatchScope = customGroupRecord.BatchScope,
            };
            // Returns the merged group; Deleted is always false and IsCustomGroup always true.
            return group;
        }

        /// <summary>
        /// Gets Custom Groups for Groups List
        /// </summary>
        /// <param name="user"></param>
        /// <param name="query"></param>
        /// <param name="UsersCantSeeUnassignedViews"></param>
        /// <returns>FilterResponse</returns>
        public async Task<FilterResponse> GetGroupsForCGList(ReviewerUser user, GroupDataRangeQuery query,bool UsersCantSeeUnassignedViews)
        {
            // Receives the user's group records already filtered by the query's date range and
            // instruments, along with the unassigned-views setting.
            var recordsFilteredByDate = await GetGroupRecordsFilteredByDateAndInstrument(user, query, UsersCantSeeUnassignedViews).ConfigureAwait(false);
            // Materialises the sequence once, reusing it when it is already an array, so the
            // count, paging and emptiness check do not re-run the query.
            var recordsFilteredByDateEnumerable = recordsFilteredByDate as GroupRecord[] ?? recordsFilteredByDate.ToArray();
            // An empty result returns a zero count with empty group and instrument lists instead
            // of null.
            if (!recordsFilteredByDateEnumerable.Any())
            {
                return new FilterResponse
                {
                    TotalCount = 0,
                    Groups = new List<Domain.Group>(),
                    Instruments = new List<InstrumentResponse>()
                };
            }

            //Get all instruments
            List<InstrumentResponse> instruments = null;

            // The instruments are built from all filtered records, not just the current page, so
            // the instrument list covers the whole result set.
            instruments = InstrumentsWithGroups(recordsFilteredByDate);

            // CurrentPage is 1-based. For example, with PageSize 20 and CurrentPage 3, the first
            // 40 records are skipped and the next 20 are returned.
            var paginatedRecords = recordsFilteredByDateEnumerable.Skip(query.PageSize * (query.CurrentPage - 1)).Take(query.PageSize);
            // TotalCount is the number of records before paging, so callers can work out how many
            // pages there are.
            var filterResponse = new FilterResponse
            {
                TotalCount = recordsFilteredByDateEnumerable.Count(),
                Groups = paginatedRecords.Select(x => ConvertGroup(x)).ToList(),
                Instruments = instruments.ToList()
            };

            // Returns the response with its paged groups and its unpaged instruments.
            return filterResponse;
        }

        /// <summary>
        /// Buckets records by instrument name and MAC address, in order of first appearance. For
        /// each instrument it lists the group names and the fully converted groups, so two records
        /// sharing both values become one instrument with two groups.
        /// </summary>
        private List<InstrumentResponse> InstrumentsWithGroups(IEnumerable<GroupRecord> recordsFilteredByDate)
        {
            return recordsFilteredByDate.GroupBy(gr => new { gr.InstrumentName, gr.MacAddr }).Select(g => new InstrumentResponse()
            {
                Name = g.Key.InstrumentName,
                MacAddr = g.Key.MacAddr,
                Groups = g.Select(x => new GroupResponse()
                {
                    GroupName = x.GroupName,
                }).ToList(),
                GroupsWithChannels = g.Select(x => ConvertGroup(x)).ToList()
            }).ToList();
        }
    }
}
