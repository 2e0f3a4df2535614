/*
 * Part of GroupData that answers batch and group lookups by calling the Elasticsearch-backed
 * _elasticGroupData and _elasticChannelPropertiesData helpers and turning their records into
 * domain objects. The main path, GetBatchesForCustomGroup, stops early when the user has no group
 * records for the site. It then loads the custom group, queries batches across the custom group's
 * member groups and sorts them. It merges repeated batches of a single instrument and returns one
 * page. The other methods mostly pass calls through, or fetch and then convert;
 * GetGroupsByGroupIdsList attaches channel properties to each group before converting it.
 */
using Evritor.Reviewer.Data.ElasticSearch;
using Evritor.Reviewer.Data.ElasticSearch.Interfaces;
using Evritor.Reviewer.Data.Interfaces;
using Evritor.Reviewer.Domain;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System;
using Nest;
using Evritor.Reviewer.Domain.Queries;
using Evritor.Reviewer.Domain.Enumerations;
using Evritor.Reviewer.Data.ElasticSearch.DataModels;
using Batch = Evritor.Reviewer.Data.ElasticSearch.DataModels.Batch;

namespace Evritor.Reviewer.Data
{
    public partial class GroupData : IGroupData
    {
        public async Task<FilterResponse> GetBatchesForCustomGroup(ReviewerUser user, GroupDataRangeQuery query, bool usersCantSeeUnassignedViews)
        {
            // One shared empty response, with TotalCount 0 and an empty Groups list, is returned
            // from every early exit below.
            var emptyResponse = new FilterResponse { TotalCount = 0, Groups = new List<Group>() };
            
            // The records are only tested for emptiness here; a user with no visible group records
            // on the site gets an empty response before any batch query runs.
            var records = (await GetGroupRecordsNoPointProps(user, query.SiteId, usersCantSeeUnassignedViews).ConfigureAwait(false));

            if (!records.Any())
                return emptyResponse;

            var customGroup = await _elasticGroupData.GetCustomGroup(query.GroupId).ConfigureAwait(false);

            // A custom group that is missing or has no member instruments cannot have batches, so
            // the method returns empty.
            if (customGroup == null || !customGroup.CustomInstruments.Any())
                return emptyResponse;

            // The batch query covers the GroupId of every custom instrument, narrowed by the
            // query's time range, quick search, statuses, status user and full-text filter.
            var batches = (await _elasticGroupData
                .BatchQueryWithFilter(query.Start, query.End, query.QuickSearch, customGroup.CustomInstruments.Select(x=>x.GroupId), query.Statuses, query.StatusUser, query.FullTextFilter).ConfigureAwait(false));

            if (!batches.Any())
                return emptyResponse;
            
            // These are placeholders built with default DateTime arguments; only the six listed
            // sort cases replace them, so any other CardSortOrder leaves them in place for
            // EarliestBatch and LatestBatch.
            var earliestBatch = new Batch("", new DateTime(), new DateTime(), "", "", null, null, null, false);
            var latestBatch = new Batch("", new DateTime(), new DateTime(), "", "", null, null, null, false);

            //sort
            switch (query.CardSortOrder)
            {
                // In each case the earliest and latest batches are read from the two ends of the
                // sorted list; descending sorts take the earliest from the last element instead of
                // the first.
                case CardSortOrder.BatchtimeAscending:
                    batches = batches.OrderBy(b => b.StartTime).ToList();
                    earliestBatch = batches.FirstOrDefault();
                    latestBatch = batches.LastOrDefault();
                    break;
                case CardSortOrder.BatchtimeDescending:
                    batches = batches.OrderByDescending(b => b.StartTime).ToList();
                    earliestBatch = batches.LastOrDefault();
                    latestBatch = batches.FirstOrDefault();
                    break;
                case CardSortOrder.BatchEndtimeAscending:
                    batches = batches.OrderBy(b => b.EndTime).ToList();
                    earliestBatch = batches.FirstOrDefault();
                    latestBatch = batches.LastOrDefault();
                    break;
                case CardSortOrder.BatchEndtimeDescending:
                    batches = batches.OrderByDescending(b => b.EndTime).ToList();
                    earliestBatch = batches.LastOrDefault();
                    latestBatch = batches.FirstOrDefault();
                    break;
                // Name sorts first order by StartTime so that earliest and latest reflect start
                // times, then re-sort by name; LINQ OrderBy is stable, so batches with equal names
                // keep their start-time order.
                case CardSortOrder.BatchNameAscending:
                    batches = batches.OrderBy(b => b.StartTime).ToList();
                    earliestBatch = batches.FirstOrDefault();
                    latestBatch = batches.LastOrDefault();
                    batches = batches.OrderBy(b => b.BatchName).ToList();
                    break;
                case CardSortOrder.BatchNameDescending:
                    batches = batches.OrderBy(b => b.StartTime).ToList();
                    earliestBatch = batches.FirstOrDefault();
                    latestBatch = batches.LastOrDefault();
                    batches = batches.OrderByDescending(b => b.BatchName).ToList();
                    break;
            }

            //Work out how many different instruments there are (worry about source groups & links separately
            var batchesGroupByGroupId = batches.GroupBy(b => b.GroupId).ToList();
            // singleSourceGroup is true when every batch shares one GroupId; an instrument is
            // identified by InstrumentName together with MacAddr.
            var singleSourceGroup = batchesGroupByGroupId.Count == 1;
            var batchesGroupByInstrumentId = batches.GroupBy(b => new { b.InstrumentName, b.MacAddr }).ToList();
            var singleSourceInstrument = batchesGroupByInstrumentId.Count == 1;

            //Combine adjacent batches of a single instrument spread over several source groups:
            if (singleSourceInstrument && !singleSourceGroup)
            {
                // Merging only compares each batch with the one just before it, so duplicates are
                // joined only when the current sort order places them next to each other. For
                // example, A starting 10:00 and ending 11:00 in group G1, followed by A starting
                // 10:00 and ending 11:30 in G2, becomes one A ending 11:30 that carries both
                // status lists.
                var newBatches = new List<Batch>();
                Batch prevBatch = null;
                foreach (var r in batches)
                {
                    if (prevBatch == null || prevBatch.BatchName != r.BatchName || prevBatch.StartTime != r.StartTime)
                    {
                        newBatches.Add(r);
                    }
                    else
                    {
                        // The kept batch object is changed in place, so its BatchStatuses list
                        // grows with each merged duplicate.
                        newBatches[newBatches.Count - 1].BatchStatuses.AddRange(r.BatchStatuses);
                        if (r.EndTime > newBatches[newBatches.Count - 1].EndTime)
                        {
                            newBatches[newBatches.Count - 1].EndTime = r.EndTime;
                        }
                    }
                    // prevBatch is the raw previous entry, not the merged one, but both share the
                    // name and start time that the test compares.
                    prevBatch = r;
                }
                batches = newBatches;
            }

            if (!batches.Any())
                return emptyResponse;

            var currentPage = query.CurrentPage;

            int indexOfMatchingBatch = 0;

            // When a BatchId is given, the page is chosen so that it contains that batch. For
            // example, index 23 with page size 10 gives page 1 + 23/10 = 3. If the id is absent,
            // FindIndex returns -1, integer division gives 0, so the page is 1 and the reported
            // index is -1.
            if (query.BatchId != null && query.BatchId != string.Empty)
            {
                indexOfMatchingBatch = batches.ToList().FindIndex(r => r.Id == query.BatchId);
                currentPage = 1 + (indexOfMatchingBatch / query.PageSize);
            }

            // Pages are 1-based, so page 3 with size 10 skips 20 batches and takes the next 10.
            var batchesForThePage = batches.Skip(query.PageSize * (currentPage - 1)).Take(query.PageSize).ToList();

            // TotalCount counts batches after merging, so it can be lower than the number of hits
            // the query returned.
            var result = new FilterResponse
            {
                TotalCount = batches.Count()
            };            
            result.Batches = await ConvertBatchesForCustomGroup(batchesForThePage, customGroup).ConfigureAwait(false);
            result.EarliestBatch = new GroupBatch { BatchStart = earliestBatch.StartTime };
            result.LatestBatch = new GroupBatch { BatchEnd = latestBatch.EndTime };
            result.CurrentPage = currentPage;
            result.SelectedCGBatchIndex = indexOfMatchingBatch;
            // The flag is true when the batches span more than one instrument, or when one
            // instrument spans several source groups and the custom group's BatchScope is not
            // Overlapping.
            result.SelectedCGCannotPEOB = (!singleSourceInstrument || (!singleSourceGroup && customGroup.BatchScope != BatchScope.Overlapping));
            
            return result;

        }

        /// <summary>
        /// All hits for the group go through ConvertBatches in query order, with no paging or
        /// sorting here.
        /// </summary>
        public async Task<List<GroupBatch>> GetBatchesForGroup(string groupId)
        {
            var response = await _elasticGroupData.BatchQueryForGroup(groupId).ConfigureAwait(false);
            
            return await ConvertBatches(response.Hits).ConfigureAwait(false);

        }

        /// <summary>
        /// Fetches every batch for the group and keeps the first one whose name and exact start
        /// time match. The result sets only Completed and BatchName. It returns null when there are
        /// no hits or no match.
        /// </summary>
        public async Task<GroupBatch> GetLatestBatchSummaryInfoByGroup(string groupId, string batchName, DateTime batchStart)
        {            
            var response = await _elasticGroupData.BatchQueryForGroup(groupId).ConfigureAwait(false);
            if (response.Hits == null || response.Hits.Count == 0)
            {
                return null;
            }

            return response.Hits
                .Select((IHit<Batch> hit) =>
                {
                    var batch = hit.Source;
                    if (batch.BatchName == batchName && batch.StartTime == batchStart)
                    {
                        return new GroupBatch
                        {
                            Completed = batch.Completed,
                            BatchName = batch.BatchName,
                        };
                    }
                    return null;
                })
                .Where(x => x != null)
                .ToList().FirstOrDefault();
        }

        public async Task<bool> BatchesExistForGroup(string groupId)
        {
            return await _elasticGroupData.BatchExistForGroup(groupId).ConfigureAwait(false);
        }

        public async Task UpdateGroupSite(string groupId, string siteId)
        {
            await _elasticGroupData
                .UpdateGroupSite(groupId, siteId).ConfigureAwait(false);
        }

        public async Task UpdateCustomGroupSite(string groupId, string siteId)
        {
            await _elasticGroupData
                .UpdateCustomGroupSite(groupId, siteId).ConfigureAwait(false);
        }        

        /// <summary>
        /// The element selector returns each misfire unchanged, so each inner list holds one
        /// group's misfires and is never empty, which makes misfire[0] valid. Writes run one after
        /// another, one call per distinct GroupId.
        /// </summary>
        public async Task AddScheduledReportMisfires(List<MisfiredReport> misfires)
        {
            //Group misfires by GroupId, so that the misfires of the same group can be handled together.
            var groupIdToMisfires = misfires.GroupBy(
                                x => x.GroupId,
                                (misfire) => misfire)
                                .Select((misfire) => misfire.ToList()).ToList();

            foreach (var misfire in groupIdToMisfires)
            {
                await _elasticGroupData
                    .CreateScheduledReportMisfiresByGroup(misfire[0].GroupId, misfire);
            }
        }

        public async Task<List<Group>> GetGroups()
        {
            return (await _elasticGroupData.GetGroups().ConfigureAwait(false))
                    .Select(x => ConvertGroup(x)).ToList();            
        }

        /// <summary>
        /// Runs one channel-properties query per group and copies each property onto the channel
        /// with the same ChannelHeaderType and ChanNo. Properties with no matching channel are
        /// dropped. The records are changed before ConvertGroup, so the converted groups carry the
        /// attached info.
        /// </summary>
        public async Task<List<Group>> GetGroupsByGroupIdsList(List<string> groupIds)
        {           
            var groups = await _elasticGroupData.GetGroups(groupIds).ConfigureAwait(false);

            foreach (var group in groups)
            {
                var groupChannelProperties = await _elasticChannelPropertiesData.GetAllChannelPropertiesByGroupId(group.Id).ConfigureAwait(false);
                foreach (var channelProperty in groupChannelProperties)
                {
                    var groupProperty = group.Channels.FirstOrDefault(c => c.ChannelHeaderType == channelProperty.ChannelHeaderType && c.ChanNo == channelProperty.ChanNo);
                    if (groupProperty != null)
                    {
                        groupProperty.GroupChannelPropertyInfo = channelProperty;
                    }
                }              
            }

            return groups.Select(x =>
            {
                return ConvertGroup(x);
            }).ToList();
            
        }

        public async Task<Group> GetGroup(string groupId)
        {
            var group = await _elasticGroupData.GetGroup(groupId).ConfigureAwait(false);
            return ConvertGroup(group);
        }

        /// <summary>
        /// Unlike GetGroup, this returns the stored record without conversion.
        /// </summary>
        public async Task<GroupRecord> GetGroupRecord(string groupId)
        {
            return await _elasticGroupData.GetGroup(groupId).ConfigureAwait(false);            
        }

        public async Task<List<Group>> GetSourceGroups(string groupId, List<string> channels)
        {
            // Passes a callback that does nothing, for callers that do not need the names it is
            // given.
            return await GetSourceGroups(groupId, channels, name => { }).ConfigureAwait(false);
        }
    }
}
