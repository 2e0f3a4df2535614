/*
 * Reads a site's group records through groupDescriptionData and shapes them into the reviewer's
 * responses: filtered group lists and counts, per-site exports, batch lists, paged and popup
 * sample data, chart configurations, channel and point-property descriptions, unit views and event
 * lookups. Most lookups read the site's groups and then pick one by Id in memory, answering with
 * an empty object, an empty list or null when none matches. Sample data comes either through
 * GetGroupData, which can reuse a recent group's samples from the shared cachedGroupSamples store
 * keyed by site and group id, or straight from samplesData. Times move between stored group time,
 * site time and UTC through the ReviewerTimezone conversion helpers, and each method picks its own
 * conversion.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using Evritor.Reviewer.Data.ElasticSearch.DataModels;
using Evritor.Reviewer.Data.Helpers;
using Evritor.Reviewer.Domain;
using Evritor.Reviewer.Domain.Analytics;
using Evritor.Reviewer.Domain.Channels;
using Evritor.Reviewer.Domain.Enumerations;
using Evritor.Reviewer.Domain.GroupSamples;
using Evritor.Reviewer.Domain.Infrastructure;
using Evritor.Reviewer.Domain.Queries;
using Evritor.Reviewer.Data.Interfaces;
using Evritor.Reviewer.Domain.Utilities;
using Evritor.Reviewer.Data.ElasticSearch.Helper;
using Evritor.Reviewer.Domain.Core.Services;
using Evritor.Reviewer.Domain.Report;
using Evritor.Reviewer.Domain.Identity;

namespace Evritor.Reviewer.Data
{
    public partial class GroupData : IGroupData
    {
        /// <summary>
        /// Builds the site's group list as seen by this user. It starts from every group the site
        /// returns and removes those that fail each enabled filter in turn: published, recently
        /// active, non-empty and inside the chosen date range. Each filter only removes entries, so
        /// the order of the filters does not change the result. A user with no settings for the
        /// site gets a default GroupSettings, and the filters then act on that object's default
        /// flag values.
        /// </summary>
        public async Task<List<GroupRecord>> GenerateGroupList(string siteId, ReviewerUser user)
        {
            // Get Current Group Filter Settings for this site and user
            GroupSettings currentFilterSettings = user.GroupSettings.FirstOrDefault(x => x.SiteId.Equals(siteId, StringComparison.OrdinalIgnoreCase)) ?? new();

            // Read once here so that the active and date-range filters below convert group times
            // with the same timezone.
            ReviewerTimezone reviewerTimezone = await reviewerTimezoneData.ReadReviewerTimezone();

            // The queryable is copied into a list just below, so every filter works on
            // materialised records in memory.
            IQueryable<GroupRecord> records = await groupDescriptionData.ReadGroups(siteId).ConfigureAwait(false);

            // Start from All Groups and Remove the Ones that are not Wanted
            List<GroupRecord> filteredGroups = [.. records];

            // Lets do the Filtering of the Group List Here, As Visible, Active or Show Empty Groups and Def and Date Range

            if (currentFilterSettings.ShowVisible)
            {
                // With ShowVisible set, only published groups stay.
                filteredGroups.RemoveAll(x => !x.IsPublished);
            }

            // The active filter keeps only groups whose end time falls inside a recent window
            // measured back from the current UTC time.
            if (currentFilterSettings.ShowActive)
            {
                // The configured minutes are parsed as Int16, so values above 32767 throw
                // OverflowException. The largest value times 60000 still fits in an int. Example:
                // "30" gives 30 * 60 * 1000 = 1,800,000, negated to -1,800,000 ms, so the cutoff
                // is now minus 30 minutes. With the default "0", the cutoff is the current
                // instant.
                int minutesActiveThreshold = Convert.ToInt16(appConfig.GetConfigParam("Reviewer", "Reviewer", "Analytics", "MinutesActive", "0")) * 60 * 1000 * -1; // Negative Utils Offset
                // Group end times are converted to UTC before they are compared with UtcNow.
                // Example: with a 30-minute window at 12:00 UTC, a group ending at 11:20 UTC is
                // removed and one ending at 11:45 UTC stays.
                filteredGroups.RemoveAll(x => x.EndTime.ConvertToUtcTimezone(reviewerTimezone) < DateTime.UtcNow.AddMilliseconds(minutesActiveThreshold));
            }

            // Empty groups are dropped unless the user asked to see them; the test is ContainsData
            // on the record.
            if (!currentFilterSettings.ShowEmpty)
            {
                filteredGroups.RemoveAll(x => !x.ContainsData);
            }

            // The date filter applies only when date filtering is on and the default range is not
            // in use; otherwise the selected range is ignored.
            if (currentFilterSettings.FilterByDate && !currentFilterSettings.ShowDefaultDateRange)
            {
                // Keeps only groups lying wholly inside the selected range. Example: with a range
                // of 1 to 10 March, a group running 2 to 5 March stays, while one starting 28
                // February or ending 11 March is removed.
                filteredGroups.RemoveAll(x => currentFilterSettings.ShowSelectedDateRange.Start > x.StartTime.ConvertToUtcTimezone(reviewerTimezone) || currentFilterSettings.ShowSelectedDateRange.End < x.EndTime.ConvertToUtcTimezone(reviewerTimezone));
            }

            // The returned list is a new list, so callers may change it without touching the
            // source records.
            return filteredGroups;
        }

        /// <summary>
        /// Runs the same user-specific filtering as GenerateGroupList and returns only how many
        /// groups survived it.
        /// </summary>
        public async Task<GroupsListResponse> ReadGroupsList(ReviewerUser user, GroupsQuery query)
        {
            // First get all visible batches
            List<GroupRecord> filteredGroups = await GenerateGroupList(query.SiteId, user);

            // Only TotalRecords is filled; the groups themselves are not returned.
            return new GroupsListResponse() { TotalRecords = filteredGroups.Count() };
        }

        /// <summary>
        /// Lists the names of all the site's groups, without the user filters and without removing
        /// duplicate names.
        /// </summary>
        public async Task<List<GroupResponse>> ReadAllSiteGroups(string siteId)
        {
            return (await groupDescriptionData.ReadGroups(siteId)).Select(x => new GroupResponse() { GroupName = x.GroupName }).ToList();
        }

        /// <summary>
        /// Finds one group of the site by Id and maps it with ConvertGroup.
        /// </summary>
        public async Task<GroupDescription> ReadGroupDescription(string siteId, string groupId)
        {
            // Read the selected Group
            GroupRecord group = (await groupDescriptionData.ReadGroups(siteId)).AsEnumerable().FirstOrDefault(x => x.Id == groupId);

            // A missing id yields an empty GroupDescription rather than null, so callers can read
            // its properties but get default values.
            if (group is null)
            {
                return new GroupDescription();
            }

            return ConvertGroup(group);
        }

        /// <summary>
        /// Builds an export overview for the sites the query names. Groups are read across all
        /// sites and then narrowed to the requested sites the user is assigned to. They are further
        /// narrowed to the chosen instruments and groups, then grouped per instrument with both
        /// group names and full descriptions.
        /// </summary>
        public async Task<GroupExportResponse> ReadGroupsExport(ReviewerUser user, GroupsExportQuery query)
        {
            // First get a list of Sites that are assigned to the user
            IEnumerable<ReviewerSite> availableSites = await reviewerSiteData.ReadReviewerSitesForUser(user);

            // With no sites requested, an empty response is returned before any groups are read.
            if (!query.SiteIds.Any())
            {
                return new GroupExportResponse();
            }

            // This read is not limited by site or user; the Where clauses below are what restrict
            // the result to this user's sites.
            IEnumerable<GroupRecord> records = await groupDescriptionData.ReadAllGroupsAsSuperUser();

            // Site names are taken from the user's assigned sites that were also requested, and
            // are sorted alphabetically. A requested site the user does not hold therefore gets no
            // name here.
            GroupExportResponse groupExportResponse = new()
            {
                Sites = availableSites.Where(x => query.SiteIds.Contains(x.LocationId)).Select(x => x.LocationName).OrderBy(x => x).ToList()
            };

            // Filter by selected sites that are assigned to the user
            var availableSiteIds = availableSites.Select(x => x.LocationId).ToHashSet();
            // A group passes only if its location was requested and is assigned to the user, so
            // requesting a foreign site id yields no groups for it.
            records = records.Where(x => query.SiteIds.Contains(x.LocationId) && availableSiteIds.Contains(x.LocationId));

            // An empty instrument selection means no instrument filter; otherwise groups are
            // matched by MAC address.
            if (query.InstrumentsSelected.Any())
            {
                // The filters stay deferred until the GroupBy is turned into a list, so the
                // records are enumerated once, at that point.
                records = records.Where(x => query.InstrumentsSelected.Contains(x.MacAddr));
            }

            // An empty group selection keeps every group; otherwise a group must match both the
            // MAC address and the group name of one selected pair.
            if (query.GroupsSelected.Any())
            {
                // Yep we need to do this. Linq To Entity Does not support Contains with two params
                records = records.Where(x => query.GroupsSelected.Any(y => y.MacAddr == x.MacAddr && y.GroupName == x.GroupName));
            }

            // Grouping on name and MAC together means one instrument name with two MAC addresses
            // forms two separate entries.
            var groupsByInstrument = records.GroupBy(x => new { x.InstrumentName, x.MacAddr }).ToList();

            // Each instrument entry carries its group names plus a ConvertGroup description per
            // group. ConvertGroup fills the instrument MacAddress from InstrumentAddress, not
            // MacAddr. The entries are ordered by instrument name.
            groupExportResponse.Instruments = groupsByInstrument.Select(g => new InstrumentResponse
            {
                Name = g.Key.InstrumentName,
                MacAddr = g.Key.MacAddr,
                Groups = g.Select(x => new GroupResponse { GroupName = x.GroupName }).ToList(),
                GroupsWithChannels = g.Select(x => ConvertGroup(x)).ToList<Group>()
            }).OrderBy(x => x.Name).ToList();

            return groupExportResponse;
        }

        /// <summary>
        /// Collects batch rows for the given groups. For each group the uncached samples are
        /// loaded, and the first sample flagged BatchNamer supplies the batches. aggregationData is
        /// told the group's data status, and the batches are turned into responses with UTC times.
        /// The site, date range and selected groups are used only for the site id and timezone
        /// here.
        /// </summary>
        public async Task<List<BatchResponse>> ReadBatches(ReviewerSite site, DateRange dateRange, List<GroupResponse> selectedGroups, IList<GroupRecord> groupRecords)
        {
            List<BatchResponse> batchResponses = new();
            foreach (GroupRecord group in groupRecords)
            {
                // A failure on one group is logged and skipped, so the remaining groups still
                // produce rows and the method returns whatever was gathered.
                try
                {
                    // The cache is bypassed here (false), so every call rereads samples for each
                    // group.
                    List<GroupSampleBase> dataRecords = await GetGroupData(site.LocationId, group, false);

                    List<Batch> batches = new();
                    GroupSampleBase batchNamerDataRecord = dataRecords.FirstOrDefault(x => x.BatchNamer);
                    // For this reference type, default is null, so this block runs only when some
                    // sample has BatchNamer set.
                    if (batchNamerDataRecord != default)
                    {
                        // If the flagged sample is not a GroupSamples, the as cast gives null and
                        // batches becomes null instead of an empty list.
                        batches = (batchNamerDataRecord as GroupSamples)?.Select(x => new Batch
                        {
                            EndTime = x.EndTime,
                            Id = x.Name,
                            Printed = x.Printed,
                            StartTime = x.StartTime,
                            GroupId = group.Id
                        })?.ToList();
                    }

                    // Called before the responses are built, with batches that may be empty or
                    // null. Any change it makes to the batch objects therefore appears in the
                    // Status values read below.
                    await aggregationData.SetGroupsDataStatus(site, group, batches, dataRecords.ToList());

                    // Skips groups whose namer sample was of another type; groups with no namer
                    // sample reach here with an empty list and add nothing.
                    if (batches != default)
                    {
                        // Batch times are converted to UTC using the site timezone. The instrument
                        // name comes from the group, and Status is the numeric BatchStatus cast to
                        // BatchStatusType.
                        batchResponses.AddRange(batches.Select(x => new BatchResponse()
                        {
                            BatchEnd = x.EndTime.ConvertToUtcTimezone(site.ReviewerTimezone),
                            BatchStart = x.StartTime.ConvertToUtcTimezone(site.ReviewerTimezone),
                            BatchId = x.Id,
                            InstrumentName = group.InstrumentName,
                            Printed = x.Printed,
                            GroupId = x.GroupId,
                            Status = (BatchStatusType)x.BatchStatus,
                        }));
                    }
                }
                catch (Exception e)
                {
                    logWriter.LogError($"Failed to Read Group Record. {e.Message}", e);
                }
            }
            return batchResponses;
        }

        /// <summary>
        /// Returns one page of a group's samples as responses. The samples are sorted, one batch is
        /// matched from the first sample's creation time, and Count items of the 1-based Page are
        /// converted with the user's locale and the site timezone.
        /// </summary>
        public async Task<IEnumerable<GroupSampleResponse>> GetGroupDataByPage(ReviewerSite site, ReviewerUser user, GroupDataRangeQuery query)
        {
            // The group is looked up by query.SiteId, while samples below are fetched with
            // site.LocationId; both are expected to name the same site.
            GroupRecord group = (await groupDescriptionData.ReadGroups(query.SiteId)).AsEnumerable().FirstOrDefault(x => x.Id == query.GroupId);

            List<GroupSampleBase> groupSampleBases = await GetGroupData(site.LocationId, group, false);
            // No samples means an empty page, which also keeps First() below from throwing.
            if (groupSampleBases == null || !groupSampleBases.Any()) return new List<GroupSampleResponse>();

            // The sort is chosen by the runtime type of the sample list: CreatedTime for
            // GroupChartJsSamples, EndTime otherwise.
            var orderedData = (groupSampleBases is GroupChartJsSamples ? groupSampleBases.OrderBy(x => x.CreatedTime) : groupSampleBases.OrderBy(x => x.EndTime)).ToList();


            // A single batch lookup is made from the first sample in sorted order, and that batch
            // is passed to every response on the page.
            var matchedBatch = await GetBatchForTime(query.SiteId, query.GroupId, orderedData.First().CreatedTime);
            // Paging example: Count 50, Page 3 skips 100 and takes items 101 to 150. Page 1 starts
            // at the first item. A page past the end gives an empty list, and a Page of 0 gives a
            // negative skip, which LINQ treats as skipping nothing.
            return orderedData
                .Skip(query.Count * (query.Page - 1)).Take(query.Count)
                .Select(x => GetGroupSampleResponse((user.Locale ?? Domain.Constants.DefaultLocale), site.ReviewerTimezone, x, matchedBatch))
                .ToList();
        }

        /// <summary>
        /// Gathers sample responses for the instruments and groups named in the query, using
        /// groupsForInstrument as the source of group records. Each chosen group is handed to
        /// SetRecordTimezone together with the shared result list, the time window and
        /// onlyEarliestGroup.
        /// </summary>
        public async Task<List<GroupSampleResponse>> ReadGroupData(ReviewerSite site, ReviewerUser user, GroupDataQuery query, IDictionary<string, IList<GroupRecord>> groupsForInstrument, bool onlyEarliestGroup = false)
        {
            List<GroupSampleResponse> groupSampleResponses = new();
            // The query range is converted to site time once; it is the window used for every
            // group of an instrument marked SelectAll.
            DateTime siteTimezoneStart = query.DateRange.Start.ConvertToSiteTimezone(site.ReviewerTimezone);
            DateTime siteTimezoneEnd = query.DateRange.End.ConvertToSiteTimezone(site.ReviewerTimezone);

            foreach (var instrumentAndGroup in query.GroupsByInstrument)
            {
                // Instruments the query names but the dictionary lacks are skipped.
                var groupsForOneInstrument = groupsForInstrument.ContainsKey(instrumentAndGroup.Key) ? groupsForInstrument[instrumentAndGroup.Key] : null;

                if (groupsForOneInstrument is null)
                {
                    continue;
                }
                // SelectAll is a nullable bool read with .Value, so it must be set for every
                // instrument in the query or this throws InvalidOperationException.
                if (instrumentAndGroup.Value.SelectAll.Value)
                {
                    foreach (GroupRecord group in groupsForOneInstrument)
                    {
                        // Each of the instrument's groups uses the whole query range.
                        // Convert.ToDateTime on a DateTime returns the same value.
                        await SetRecordTimezone(groupSampleResponses, site, user, Convert.ToDateTime(siteTimezoneStart), siteTimezoneEnd, group, groupsForInstrument, onlyEarliestGroup);
                    }
                }
                else
                {
                    // Without SelectAll, only the listed groups are used, each matched by name and
                    // given its own date range.
                    foreach (GroupResponse gr in instrumentAndGroup.Value.Groups)
                    {
                        // The first group with that name is taken; later groups sharing the name
                        // are ignored.
                        GroupRecord matchedGroup = groupsForOneInstrument.Where(x => x.GroupName == gr.GroupName).FirstOrDefault();
                        // GroupsDateRange must hold an entry for every listed group name, since a
                        // missing entry makes FirstOrDefault return null and reading DateRange
                        // then throws. The lookup runs even when no group matched.
                        DateRange dr = query.GroupsDateRange.FirstOrDefault(x => x.GroupName == gr.GroupName).DateRange;

                        if (matchedGroup is not null)
                        {
                            DateTime grStartTime = dr.Start.ConvertToSiteTimezone(site.ReviewerTimezone);
                            DateTime grEndTime = dr.End.ConvertToSiteTimezone(site.ReviewerTimezone);

                            // Unlike the SelectAll path, the window here is this group's own date
                            // range from the query, in site time.
                            await SetRecordTimezone(groupSampleResponses, site, user, grStartTime, grEndTime, matchedGroup, groupsForInstrument, onlyEarliestGroup);
                        }
                    }
                }
            }
            return groupSampleResponses;
        }

        /// <summary>
        /// Builds one chart configuration per group record that has samples, in query order. Group
        /// records are read per name and date range. A record whose name already has a
        /// configuration is skipped when CalculateGapInMinutes between the two ranges is under 1440
        /// minutes (one day).
        /// </summary>
        public async Task<List<GroupChartConfiguration>> ReadGroupChartConfiguration(string siteId, ReviewerUser user, GroupConfigurationQuery query)
        {
            List<GroupChartConfiguration> groupChartConfigurations = new();


            // Allow access to superuser
            ReviewerSite site = await reviewerSiteData.ReadReviewerSite(siteId);

            // Writes the default locale into the passed user object when none is set, so the
            // caller's user keeps that value after the call.
            user.Locale ??= Domain.Constants.DefaultLocale;
            foreach (var instrument in query.GroupsByInstrument)
            {
                foreach (GroupResponse gr in instrument.Value.Groups)
                {
                    // Each group name needs an entry in GroupsDateRange; otherwise the null result
                    // makes the DateRange read throw.
                    DateRange dr = query.GroupsDateRange.FirstOrDefault(x => x.GroupName == gr.GroupName).DateRange;

                    // Group records come from the range-limited read and are then narrowed to the
                    // current name, so several records can share a name.
                    foreach (GroupRecord group in (await groupDescriptionData.ReadGroups(siteId, dr)).Where(x => x.GroupName == gr.GroupName))
                    {
                        DateTime grStartTime = dr.Start.ConvertToSiteTimezone(site.ReviewerTimezone);
                        DateTime grEndTime = dr.End.ConvertToSiteTimezone(site.ReviewerTimezone);

                        // Only configurations already built in this call are checked, matched by
                        // group name.
                        GroupChartConfiguration existingGroup = groupChartConfigurations.FirstOrDefault(x => x.GroupDescription.GroupName == group.GroupName);
                        if (existingGroup != null)
                        {
                            // Example: an existing configuration and a new range whose computed
                            // gap is 600 minutes is skipped as a duplicate; a gap of 1440 or more
                            // adds a second configuration for the same name.
                            if (TimeData.CalculateGapInMinutes(existingGroup.DataStart, existingGroup.DataEnd, grStartTime, grEndTime) < 1440)
                            {
                                continue;
                            }
                        }

                        // Uses the cached path (cache on by default), so a recent group whose
                        // DataEnd has not moved reuses stored samples.
                        List<GroupSampleBase> groupSamples = await GetGroupData(siteId, group);
                        // Groups without samples get no configuration, which also keeps First()
                        // below from throwing.
                        if (!groupSamples.Any()) continue;

                        // The description is fetched again by id, which rereads the site's groups.
                        // The channel list is the active channels of the first sample only.
                        groupChartConfigurations.Add(new GroupChartConfiguration()
                        {
                            GroupDescription = (await ReadGroupDescription(siteId, group.Id)),
                            DataStart = grStartTime,
                            DataEnd = grEndTime,
                            Channels = groupSamples.First().Channels.Where(x => x.Active).ToList(),
                            DataGapMinutes = group.DataGapInMinutes
                        });
                    }
                }
            }
            return groupChartConfigurations;
        }

        /// <summary>
        /// Copies a group record into a GroupDescription with no time conversion, so DataStart and
        /// DataEnd stay as the record stores them.
        /// </summary>
        public GroupDescription ConvertGroup(GroupRecord group)
        {
            return new GroupDescription()
            {
                GroupName = group.GroupName,
                GroupId = group.Id,
                DataStart = group.StartTime,
                DataEnd = group.EndTime,
                Instrument = new Instrument()
                {
                    InstrumentName = group.InstrumentName,
                    MacAddress = group.InstrumentAddress,
                },
                TimezoneOffset = group.TimezoneOffset,
                DaylightSavings = new DaylightSavings()
                {
                    EndRules = group.DaylightSavingsEnd,
                    StartRules = group.DaylightSavingsStart,
                    Use = group.DaylightSavingsUse
                }
            };
        }

        /// <summary>
        /// Returns a group's samples, reusing the cachedGroupSamples entry only when cache is true,
        /// the group is recent and its DataEnd has not moved since the entry was stored. Otherwise
        /// the samples are read from samplesData. When cache is true, the store is refreshed on
        /// every read, even for groups too old to be served from it.
        /// </summary>
        private async Task<List<GroupSampleBase>> GetGroupData(string siteId, GroupRecord group, bool cache = true)
        {
            if (cache)
            {
                // The key combines site and group id, so the same group id under two sites gets
                // separate entries.
                string cacheKey = $"{siteId}-group-records-{group.Id}";

                // Recency rule: ProductionTime plus twice the data gap must not be earlier than
                // now. Example: production at 10:00 UTC with a 15-minute gap keeps the cache
                // usable until 10:30 UTC; after that every call rereads.
                if (group.ProductionTime.AddMinutes(group.DataGapInMinutes * 2) >= DateTime.UtcNow)
                {
                    if (cachedGroupSamples.TryGetValue(cacheKey, out var groupSamples))
                    {
                        // A changed DataEnd means newer data exists, so the stored samples are not
                        // used and the read below replaces them.
                        if (group.DataEnd == groupSamples.EndTime)
                        {
                            return groupSamples.RecordSamples;
                        }
                    }
                }
            }


            // Fetched with the cache check either skipped or failed; the result is materialised to
            // a list before it is stored or returned.
            List<GroupSampleBase> dataRecordSamples = (await samplesData.GetGroupSamples(siteId, group)).ToList();

            if (cache)
            {
                string cacheKey = $"{siteId}-group-records-{group.Id}";
                // Both the add and the update branches store the same new entry, so any existing
                // value is replaced. Concurrent calls for one group may each read samples; the
                // last write stays.
                cachedGroupSamples.AddOrUpdate(cacheKey, new GroupRecordSample()
                {
                    GroupId = group.Id,
                    EndTime = group.DataEnd,
                    RecordSamples = dataRecordSamples
                }, (key, oldValue) => new GroupRecordSample()
                {
                    GroupId = group.Id,
                    EndTime = group.DataEnd,
                    RecordSamples = dataRecordSamples
                });
            }

            return dataRecordSamples;
        }

        /// <summary>
        /// Returns the samples of one group that lie wholly inside the query range, read directly
        /// from samplesData with false as the third argument and not through cachedGroupSamples.
        /// </summary>
        public async Task<List<GroupSampleResponse>> ReadPopupGroupData(ReviewerSite site, ReviewerUser user, GroupDataPopupQuery query)
        {
            GroupRecord group = (await groupDescriptionData.ReadGroups(query.SiteId)).AsEnumerable().FirstOrDefault(x => x.Id == query.GroupId);

            // Sample start and end are moved from group time to UTC and then to site time, and the
            // range bounds are converted to site time too, so both sides are compared in the same
            // zone. Example: a sample ending one minute past the range end is excluded.
            List<GroupSampleBase> groupSampleBases = (await samplesData.GetGroupSamples(query.SiteId, group, false))
                .Where(x => UtcFromGroupTime(x.StartTime).ConvertToSiteTimezone(site.ReviewerTimezone) >= query.DateRange.Start.ConvertToSiteTimezone(site.ReviewerTimezone) &&
                UtcFromGroupTime(x.EndTime).ConvertToSiteTimezone(site.ReviewerTimezone) <= query.DateRange.End.ConvertToSiteTimezone(site.ReviewerTimezone))
                .ToList();

            // No batch is passed here, unlike the paged and units reads.
            return groupSampleBases.Select(x => GetGroupSampleResponse((user.Locale ?? Domain.Constants.DefaultLocale), site.ReviewerTimezone, x)).ToList();
        }

        /// <summary>
        /// Lists one group's channels of the given header type as ChannelDescription items, each
        /// pointing back to the group by id, name, instrument name and MacAddr.
        /// </summary>
        public async Task<List<ChannelDescription>> ReadGroupChannels(string siteId, string groupId, ChannelHeaderType channelHeaderType, bool currentProfile = true)
        {
            IEnumerable<GroupRecord> records = await groupDescriptionData.ReadGroups(siteId);

            // Read the selected Group
            GroupRecord group = records.FirstOrDefault(x => x.Id == groupId);

            if (group is null)
            {
                // An unknown group id gives an empty list rather than null.
                return new List<ChannelDescription>();
            }

            // Only channels whose ChannelHeaderType equals the requested type are kept, in their
            // stored order. Colors pass through ConvertColor.
            return group.Channels.Where(x => x.ChannelHeaderType == channelHeaderType).Select(x =>
            new ChannelDescription
            {
                Active = x.Active,
                ChannelType = x.ChannelHeaderType,
                ChannelNumber = x.ChanNo,
                ChannelName = x.Descriptor,
                Units = x.Units,
                NormalColor = ConvertColor(x.NormalColor),
                AlternativeColor = ConvertColor(x.AlternativeColor),
                Group = new GroupDescription()
                {
                    GroupId = group.Id,
                    GroupName = group.GroupName,
                    Instrument = new Instrument()
                    {
                        InstrumentName = group.InstrumentName,
                        MacAddress = group.MacAddr,
                    }
                }
            }).ToList();
        }

        /// <summary>
        /// Same channel listing as ReadGroupChannels but with PointProperties for the properties
        /// dialog. The properties are built from the channel's own values when it has no
        /// GroupChannelPropertyInfo, and from that info when it does. Unlike ReadGroupChannels, it
        /// sets no Group on each description.
        /// </summary>
        public async Task<List<ChannelDescription>> ReadGroupChannelsForPropertiesDialog(string siteId, string groupId, ChannelHeaderType channelHeaderType)
        {
            IEnumerable<GroupRecord> records = await groupDescriptionData.ReadGroups(siteId);

            // Read the selected Group
            GroupRecord group = records.FirstOrDefault(x => x.Id == groupId);

            if (group is null)
            {
                // An unknown group id gives an empty list rather than null.
                return new List<ChannelDescription>();
            }

            // Without property info, markers, span, zone, color and scale changes are disabled,
            // with style "1,1", width "1" and null colors. Span, zone and log values come from the
            // channel. With property info, the Default span and zone values still come from the
            // channel, while PointPropsIsLogarithmicDefault comes from the info.
            return group.Channels.Where(x => x.ChannelHeaderType == channelHeaderType).Select(x =>
            new ChannelDescription
            {
                Active = x.Active,
                ChannelType = x.ChannelHeaderType,
                ChannelNumber = x.ChanNo,
                ChannelName = x.Descriptor,
                Units = x.Units,
                NormalColor = ConvertColor(x.NormalColor),
                AlternativeColor = ConvertColor(x.AlternativeColor),
                PointProperties = (x.GroupChannelPropertyInfo == null) ?
                    new PointProperties()
                    {
                        GroupId = group.Id,
                        GroupName = group.GroupName,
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
                        PointPropsSpanHigh = x.PointPropsSpanHigh,
                        PointPropsSpanLow = x.PointPropsSpanLow,
                        PointPropsSpanHighDefault = x.PointPropsSpanHighDefault,
                        PointPropsSpanLowDefault = x.PointPropsSpanLowDefault,
                        EnablePointPropsChangeZone = false,
                        PointPropsZoneHigh = x.PointPropsZoneHigh,
                        PointPropsZoneLow = x.PointPropsZoneLow,
                        PointPropsZoneHighDefault = x.PointPropsZoneHighDefault,
                        PointPropsZoneLowDefault = x.PointPropsZoneLowDefault,
                        EnablePointPropsChangeColor = false,
                        PointPropsColorA = null,
                        PointPropsColorB = null,
                        EnablePointPropsChangeScaleType = false,
                        PointPropsIsLogarithmic = x.PointPropsIsLogarithmic,
                        PointPropsIsLogarithmicDefault = x.PointPropsIsLogarithmicDefault,
                    }
                    : new PointProperties()
                    {
                        GroupId = x.GroupChannelPropertyInfo.GroupId,
                        ParentGroupId = x.GroupChannelPropertyInfo.ParentGroupId,
                        GroupName = group.GroupName,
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
                        PointPropsIsLogarithmicDefault = x.GroupChannelPropertyInfo.PointPropsIsLogarithmicDefault,
                    }
            }).ToList();
        }

        /// <summary>
        /// Returns all of one group's samples as responses, sorted by CreatedTime and tied to one
        /// matched batch, together with the query range in UTC and the group timezone's daylight
        /// and offset settings. The response list is then passed through the unit setup and the
        /// conversion with outlier removal. Null means an unknown group or no samples.
        /// </summary>
        public async Task<GroupUnitsResponse> ReadAllUnits(string siteId, ReviewerUser user, GroupDataUnitsQuery query)
        {
            IEnumerable<GroupRecord> records = await groupDescriptionData.ReadGroups(siteId);

            // Read the selected Group
            GroupRecord group = records.FirstOrDefault(x => x.Id == query.GroupId);

            if (group == null)
            {
                // Callers must handle null here; other readers in this file return empty objects
                // instead.
                return null;
            }

            // Uses the cached path, so recent groups with unchanged DataEnd reuse stored samples.
            List<GroupSampleBase> dataRecords = await GetGroupData(siteId, group);

            if (dataRecords == null || !dataRecords.Any())
            {
                // Returning before sorting also keeps First() below from running on an empty list.
                return null;
            }

            var orderByStartTime = true;                // let's change all graph data sorted based on start time
            // With the flag set to true, the samples are ordered by CreatedTime.
            var orderedData = (orderByStartTime ? dataRecords.OrderBy(x => x.CreatedTime) : dataRecords.OrderBy(x => x.EndTime)).ToList();

            // The batch is matched from the earliest created sample and reused for every record in
            // the response.
            var matchedBatch = await GetBatchForTime(query.SiteId, query.GroupId, orderedData.First().CreatedTime);

            // Timezone work here uses the group's ReviewerTimezone rather than a site object: the
            // query range is turned to UTC and each record is converted with it.
            var response = new GroupUnitsResponse()
            {
                StartTime = query.DateRange.Start.ConvertToUtcTimezone(group.ReviewerTimezone),
                EndTime = query.DateRange.End.ConvertToUtcTimezone(group.ReviewerTimezone),
                DataRecords = orderedData
                .Select(
                    x => GetGroupSampleResponse(
                        (user.Locale ?? Domain.Constants.DefaultLocale),
                        group.ReviewerTimezone, x, matchedBatch)
                ).ToList(),
                SiteDaylightSavings = group.ReviewerTimezone.Daylight,
               SiteOffsetFromUtc = group.ReviewerTimezone.OffsetFromUtcWithInversion
            };

            // Both calls get the response's own list after it is built; the one-unit setup runs
            // before the conversion and outlier removal.
            SetSampleResponseOneUnits(response.DataRecords);
            ConvertGroupResponseUnitsAndRemoveOutliers(response.DataRecords);
            return response;
        }

        /// <summary>
        /// Describes one group for the screen: data start and end in UTC, sample rate, timezone and
        /// daylight-saving rules, and its channels of the requested type with point properties.
        /// Groups are read for query.SiteId. Null means the group id was not found.
        /// </summary>
        public async Task<GroupScreenElementsResponse> ReadAllScreenElements(string siteId, GroupScreenElementsQuery query)
        {
            IEnumerable<GroupRecord> records = await groupDescriptionData.ReadGroups(query.SiteId);

            GroupRecord group = records.FirstOrDefault(x => x.Id == query.GroupId);

            if (group is null)
            {
                return null;
            }

            // Data start and end are converted to UTC with the group's own timezone, unlike
            // ConvertGroup, which leaves them as stored.
            return new GroupScreenElementsResponse()
            {
                DataStart = group.StartTime.ConvertToUtcTimezone(group.ReviewerTimezone),
                DataEnd = group.EndTime.ConvertToUtcTimezone(group.ReviewerTimezone),
                SampleRateInMilliseconds = group.SampleRateInMinutesInMilliseconds,
                TimezoneOffset = group.TimezoneOffset,
                DaylightSavings = new DaylightSavings()
                {
                    StartRules = group.DaylightSavingsStart,
                    EndRules = group.DaylightSavingsEnd,
                    Use = group.DaylightSavingsUse
                },
                Channels = records
                    .FirstOrDefault(x => x.Id == query.GroupId).Channels
                    .Where(x => x.ChannelHeaderType == query.ChannelType)
                    .Select(x => new ChannelDescription()
                    {
                        Active = x.Active,
                        ChannelType = x.ChannelHeaderType,
                        ChannelNumber = x.ChanNo,
                        ChannelName = x.Descriptor,
                        Units = x.Units,
                        NormalColor = ConvertColor(x.NormalColor),
                        AlternativeColor = ConvertColor(x.AlternativeColor),
                        Group = ConvertGroup(
                            records
                                .FirstOrDefault(x => x.Id == query.GroupId)
                        ),
                        PointProperties = (x.GroupChannelPropertyInfo == null) ?
                            new PointProperties()
                            {
                                GroupId = group.Id,
                                GroupName = group.GroupName,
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
                                PointPropsSpanHigh = x.PointPropsSpanHigh,
                                PointPropsSpanLow = x.PointPropsSpanLow,
                                PointPropsSpanHighDefault = x.PointPropsSpanHighDefault,
                                PointPropsSpanLowDefault = x.PointPropsSpanLowDefault,
                                EnablePointPropsChangeZone = false,
                                PointPropsZoneHigh = x.PointPropsZoneHigh,
                                PointPropsZoneLow = x.PointPropsZoneLow,
                                PointPropsZoneHighDefault = x.PointPropsZoneHighDefault,
                                PointPropsZoneLowDefault = x.PointPropsZoneLowDefault,
                                EnablePointPropsChangeColor = false,
                                PointPropsColorA = null,
                                PointPropsColorB = null,
                                EnablePointPropsChangeScaleType = false,
                                PointPropsIsLogarithmic = x.PointPropsIsLogarithmic,
                                PointPropsIsLogarithmicDefault = x.PointPropsIsLogarithmicDefault,
                            }
                            : new PointProperties()
                            {
                                GroupId = x.GroupChannelPropertyInfo.GroupId,
                                ParentGroupId = x.GroupChannelPropertyInfo.ParentGroupId,
                                GroupName = group.GroupName,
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
                            }
                    }).ToList(),
            };
        }

        /// <summary>
        /// Returns the ids of the groups at the event's location whose instrument name equals the
        /// event's, compared with case-sensitive string equality; no match gives an empty list.
        /// </summary>
        public async Task<List<string>> ReadEventInstrumentGroups(EventInfo eventInfo)
        {
            IEnumerable<GroupRecord> records = await groupDescriptionData.ReadGroups(eventInfo.LocationId);

            // Read the selected Instrument Groups
            return records.Where(x => x.InstrumentName == eventInfo.InstrumentName).Select(x => x.Id).ToList();
        }
    }
}
