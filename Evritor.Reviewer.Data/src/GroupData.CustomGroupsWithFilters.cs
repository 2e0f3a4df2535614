/*
 * Builds one page of custom views (records whose CustomInstruments point at source groups) for a
 * site and date range, with the instrument list for the filter panel. Views are narrowed in
 * stages: by whether their source groups overlap the query range, by quick search text, then by
 * selected instruments and groups. Each surviving view has its source groups' channels tagged with
 * the properties stored for that view, and gets an estimated raw sample interval taken from
 * segment data, before it is converted, sorted and paged. Group channels are changed in place
 * along the way, and segment lookups are cached per group for the length of one call.
 */
using Evritor.Reviewer.Data.ElasticSearch.DataModels;
using Evritor.Reviewer.Data.ElasticSearch.Interfaces;
using Evritor.Reviewer.Data.Exceptions;
using Evritor.Reviewer.Data.Interfaces;
using Evritor.Reviewer.Domain;
using Evritor.Reviewer.Domain.Channels;
using Evritor.Reviewer.Domain.Enumerations;
using Evritor.Reviewer.Domain.Queries;
using NextGen.LicenseManager.Api;
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Group = Evritor.Reviewer.Domain.Group;

namespace Evritor.Reviewer.Data
{
    public partial class GroupData : IGroupData
    {
        public async Task<FilterResponse> GetCustomGroupsWithFilters(ReviewerUser user, GroupDataRangeQuery query, bool usersCantSeeUnassignedViews)
        {
            IEnumerable<CustomGroupRecord> customGroups = await GetCustomGroupRecords(user, query.SiteId, usersCantSeeUnassignedViews);
            if (!customGroups.Any())
            {
                return new FilterResponse { TotalCount = 0, Groups = new List<Group>(), Instruments = new List<InstrumentResponse>() };
            }
            // The full group list serves three checks: whether a view's sources still exist, the
            // range check, and later which channels can be edited.
            var allGroups = await _elasticGroupData.GetGroups().ConfigureAwait(false);
            var allGroupsIds = allGroups.Select(x => x.Id);
            var validCustomGroupIds = new List<string>();

            foreach (var cg in customGroups)
            {
                // The view's source groups are the groups whose Id appears among its instruments'
                // GroupId values; ids with no matching group are ignored.
                var customSourceGroups = allGroups.Where(x => cg.CustomInstruments.Select(y => y.GroupId).Contains(x.Id)).ToList();

                if (customSourceGroups.Any())
                {
                    // lastEndingGroup is the source with the latest EndTime and firstStartingGroup the one
                    // with the earliest StartTime, so together they bound the view's whole span.
                    var lastEndingGroup = customSourceGroups.OrderByDescending(x => x.EndTime).First();
                    var firstStartingGroup = customSourceGroups.OrderBy(x => x.StartTime).First();

                    // This is an overlap test, not containment. For example, with Start 10 and End
                    // 20, a view running from 15 to 30 is kept, while one running from 21 to 30 is
                    // dropped.
                    if (firstStartingGroup.StartTime <= query.End && lastEndingGroup.EndTime >= query.Start)
                    {
                        validCustomGroupIds.Add(cg.Id);
                    }
                }
            }

            // This keeps only views that passed the range check, which also requires at least one
            // existing source group.
            customGroups = customGroups.Where(x => x.CustomInstruments.Any(y => allGroupsIds.Contains(y.GroupId)) && validCustomGroupIds.Contains(x.Id));

            if (!customGroups.Any())
            {
                return new FilterResponse { TotalCount = 0, Groups = new List<Group>(), Instruments = new List<InstrumentResponse>() };
            }

            var customGroupIdList = customGroups.SelectMany(x => x.CustomInstruments.Select(y => y.GroupId)).Distinct();
            // Source groups of all views still in the list feed the instrument list, so it is
            // built before quick search and selection narrow the views.
            var grChannelsToCustomGroup = allGroups.Where(x => customGroupIdList.Contains(x.Id)).Distinct();

            // Apply upper invariant to both operands so the quick search is not case sensitive.
            query.QuickSearch = query.QuickSearch.ToUpperInvariant();

            // A view matches if the search text is in its own name or in any instrument's group
            // name, MAC address or instrument name.
            customGroups = customGroups.Where(x =>
             {
                 return x.Name.ToUpperInvariant().Contains(query.QuickSearch)
                 || x.CustomInstruments.Any(y => y.GroupName.ToUpperInvariant().Contains(query.QuickSearch))
                 || x.CustomInstruments.Any(y => y.MacAddr.ToUpperInvariant().Contains(query.QuickSearch))
                 || x.CustomInstruments.Any(y => y.InstrumentName.ToUpperInvariant().Contains(query.QuickSearch));
             });

            // Source groups are bucketed by instrument name and MAC address pair, so an instrument
            // appears once, with every group that belongs to it.
            var instrumentList = grChannelsToCustomGroup.GroupBy(gr => new { gr.InstrumentName, gr.MacAddr })
                .Select(g => new InstrumentResponse
                {
                    Name = g.Key.InstrumentName,
                    MacAddr = g.Key.MacAddr,
                    Groups = g.Select(x => new GroupResponse
                    {
                        GroupName = x.GroupName
                    })
                        .ToList(),
                    GroupsWithChannels = g.Select(x => ConvertGroup(x))
                        .ToList(),
                }).ToList();

            if (query.Instruments != null)
            {
                if (query.Instruments.Any(x => x.Selected))
                {
                    // Selected instruments are matched by MAC address alone; the view stays if any
                    // of its instruments is selected.
                    IEnumerable<string> instrumentsSelected = query.Instruments.Where(x => x.Selected).Select(x => x.MacAddr);
                    customGroups = customGroups.Where(x => x.CustomInstruments.Any(y => instrumentsSelected.Contains(y.MacAddr)));
                }
            }

            if (query.Instruments != null)
            {
                if (query.Instruments.Any(x => x.Groups.Any(y => y.Selected)))
                {
                    // A selected group counts only together with its instrument's MAC address, so
                    // two instruments with the same group name stay apart.
                    var groupsSelected = query.Instruments.SelectMany(x => x.Groups.Where(y => y.Selected).Select(z => new { z.GroupName, x.MacAddr }));
                    customGroups = customGroups.Where(x => x.CustomInstruments.Any(y => groupsSelected.Any(z => z.MacAddr == y.MacAddr && z.GroupName == y.GroupName)));
                }
            }

            var customGroupsResult = new List<Group>();
            // Group id mapped to its estimated interval, so a group shared by several views
            // queries its segments only once per call.
            var cachedGroupInfo = new Dictionary<string, int>();

            foreach (var cgr in customGroups)
            {
                var groupsUsedByThisCG = allGroups.Where(x => cgr.CustomInstruments.Select(y => y.GroupId).Contains(x.Id)).ToList();
                foreach (var group in groupsUsedByThisCG)
                {
                    // Properties are fetched per pair of group and view, so the same group can
                    // carry different channel properties in different views.
                    var channelProperties = await _elasticChannelPropertiesData.GetAllChannelPropertiesByGroupId(group.Id, cgr.Id).ConfigureAwait(false);
                    foreach (var packedChannel in group.Channels)
                    {
                        if (!channelProperties.Any())
                        {
                            packedChannel.GroupChannelPropertyInfo = null;
                            continue;
                        }
                        // The property is cleared first so a channel with no match in this view
                        // does not keep one set earlier; if several properties match, the last one
                        // wins.
                        packedChannel.GroupChannelPropertyInfo = null;
                        foreach (var channelProp in channelProperties)
                        {
                            if (packedChannel.ChannelHeaderType == channelProp.ChannelHeaderType && packedChannel.ChanNo == channelProp.ChanNo)
                            {
                                packedChannel.GroupChannelPropertyInfo = channelProp;
                            }
                        }
                    }

                    int estimatedInterval;
                    if (cachedGroupInfo.ContainsKey(group.Id))
                    {
                        estimatedInterval = cachedGroupInfo[group.Id];
                    }
                    else
                    {
                        IEnumerable<SegmentRecord> segmentRecords = await _groupSampleData.GetSegments(group.Id, group.StartTime, group.EndTime).ConfigureAwait(false);
                        // The estimate comes from the segment with the latest EndTime, as the
                        // smaller of its IntervalA and IntervalB.
                        estimatedInterval = segmentRecords.OrderBy(g => g.EndTime).Last().IntervalA;
                        estimatedInterval = Math.Min(estimatedInterval, segmentRecords.OrderBy(g => g.EndTime).Last().IntervalB);
                        cachedGroupInfo.Add(group.Id, estimatedInterval);
                    }

                    // Zero is taken as not yet set; otherwise the view keeps the smallest interval
                    // of all its sources. For example, sources with 100 and 40 give 40.
                    if (cgr.EstimatedRawDataSampleInterval == 0)
                    {
                        cgr.EstimatedRawDataSampleInterval = estimatedInterval;
                    }
                    else
                    {
                        cgr.EstimatedRawDataSampleInterval = Math.Min(cgr.EstimatedRawDataSampleInterval, estimatedInterval);
                    }
                }
                var customGroup = ConvertCustomGroupWithPointProperties(cgr, groupsUsedByThisCG.ToList());
                customGroupsResult.Add(customGroup);
            }
            // Any other sort order leaves the views in the order they were produced.
            switch (query.CardSortOrder)
            {
                case CardSortOrder.Asc_DataStart:
                    customGroupsResult = customGroupsResult.OrderBy(g => g.DataStart).ToList();
                    break;
                case CardSortOrder.Desc_DataStart: customGroupsResult = customGroupsResult.OrderByDescending(g => g.DataStart).ToList();
                    break;
                case CardSortOrder.Asc_DataEnd: customGroupsResult = customGroupsResult.OrderBy(g => g.DataEnd).ToList();
                    break;
                case CardSortOrder.Desc_DataEnd: customGroupsResult = customGroupsResult.OrderByDescending(g => g.DataEnd).ToList();
                    break;
                case CardSortOrder.Asc_AlphabeticalOrder: customGroupsResult = customGroupsResult.OrderBy(g => g.GroupName).ToList();
                    break;
                case CardSortOrder.Desc_AlphabeticalOrder: customGroupsResult = customGroupsResult.OrderByDescending(g => g.GroupName).ToList();
                    break;
                default:
                    break;
            }

            // Pages start at 1. For example, PageSize 10 and CurrentPage 3 skip 20 views and take
            // the next 10.
            var groupResult = customGroupsResult.Skip(query.PageSize * (query.CurrentPage - 1)).Take(query.PageSize);

            foreach (var group in groupResult)
            {
                foreach (var channel in group.Channels)
                {
                    // A channel can be edited only when its group is still among the existing
                    // groups.
                    if (allGroupsIds.Contains(channel.Group.GroupId))
                    {
                        channel.CanBeEdited = true;
                    }
                }
            }

            // TotalCount counts every view that passed all filters, not just the ones on this
            // page.
            return new FilterResponse { TotalCount = customGroups.Count(), Groups = groupResult.ToList(), Instruments = instrumentList.ToList() };
        }
    }
}
