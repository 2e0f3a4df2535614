using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evritor.Reviewer.Common.EsMigration;
using Evritor.Reviewer.Data.ElasticSearch.DataModels;
using Evritor.Reviewer.Data.ElasticSearch.Interfaces;
using Evritor.Reviewer.Data.Interfaces;
using Evritor.Reviewer.Domain;
using Evritor.Reviewer.Domain.Enumerations;
using Evritor.Reviewer.OpcUa.Interfaces;
using Microsoft.Extensions.DependencyInjection;
using Nest;
using static Evritor.Reviewer.Data.ElasticSearch.ElasticSearchExtentions;
using Batch = Evritor.Reviewer.Data.ElasticSearch.DataModels.Batch;
using Refresh = Elasticsearch.Net.Refresh;

namespace Evritor.Reviewer.Data.ElasticSearch
{
    /// <summary>
    /// Groups (document type "group"), custom groups and the batch queries that cross groups, all
    /// in the organisation's metadata index. A group's id is kept in its Id field and is also the
    /// document id.
    /// </summary>
    public class ElasticGroupData : IElasticGroupData
    {
        /// <summary>
        /// The OPC UA subtree that lists instruments and groups.
        /// </summary>
        private const string DataAccessTree = "DataAccess";

        private readonly IElasticClient _elastic;
        private readonly IServiceProvider _serviceProvider;
        /// <summary>
        /// Resolved once from the organisation id, so one instance only ever reads and writes that
        /// organisation's index.
        /// </summary>
        private readonly string _metadataIndex;
        /// <summary>
        /// Caps every list query here. Matches beyond it are cut off, not paged.
        /// </summary>
        private readonly int _maxElasticResults;

        public ElasticGroupData(IElasticClient elastic, IElasticIndexing indexing, IDataConfiguration dataConfiguration,
            IServiceProvider serviceProvider)
        {
            if (indexing == null)
            {
                throw new ArgumentNullException(nameof(indexing));
            }

            if (dataConfiguration == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            _elastic = elastic;
            _serviceProvider = serviceProvider;
            _metadataIndex = indexing.GetMetadataIndex(dataConfiguration.OrganisationId);
            _maxElasticResults = dataConfiguration.MaxElasticResults;
        }

        #region Groups

        public async Task AddGroup(GroupRecord group)
        {
            if (group == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            await _elastic.InsertDocument(_metadataIndex, group).ConfigureAwait(false);
        }

        /// <summary>
        /// Writes what identifies and names the group; its range, channels and site stay as
        /// stored.
        /// </summary>
        public async Task UpdateGroup(GroupRecord group)
        {
            if (group == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            // Partial update: only the properties of this anonymous object are written. Their
            // names must match GroupRecord's field names, or a new field is written instead.
            await _elastic.UpdateDocument<GroupRecord>(group.Id, _metadataIndex, new
            {
                group.TimeStamp,
                group.GroupName,
                group.InstrumentName,
                group.MacAddr,
                group.GroupNo,
                group.InstrType,
                group.InstrumentAddress,
                group.UhhVersion,
                group.MisfiredReports
            }).ConfigureAwait(false);
        }

        public async Task UpdateGroupSite(string groupId, string siteId)
        {
            await _elastic.UpdateDocument<GroupRecord>(groupId, _metadataIndex, new { SiteId = siteId }).ConfigureAwait(false);
        }

        public async Task<GroupRecord> GetGroup(string groupId)
        {
            return await _elastic.RetrieveDocument(_metadataIndex,
                new ElasticQuery<GroupRecord>(query => query.Term(group => group.Id, groupId))).ConfigureAwait(false);
        }

        public async Task<IReadOnlyCollection<GroupRecord>> GetGroups(List<string> groupIds)
        {
            // No ids means no search; an empty list comes back.
            if (groupIds == null || groupIds.Count == 0)
            {
                return new List<GroupRecord>();
            }

            // At most _maxElasticResults groups come back, even when more ids are given.
            return await _elastic.SearchDocuments(_metadataIndex,
                new ElasticQuery<GroupRecord>(query => query.Terms(t => t.Field(group => group.Id).Terms(groupIds))),
                _maxElasticResults).ConfigureAwait(false);
        }

        public async Task<IReadOnlyCollection<GroupRecord>> GetGroupsInSite(string siteId)
        {
            return await _elastic.SearchDocuments(_metadataIndex,
                new ElasticQuery<GroupRecord>(query => query.Term(group => group.SiteId, siteId)),
                _maxElasticResults).ConfigureAwait(false);
        }

        /// <summary>
        /// Groups whose recorded range overlaps start to end; with parent group ids, only those
        /// groups.
        /// </summary>
        public async Task<IReadOnlyCollection<GroupRecord>> GetGroupsWithDataInRange(IEnumerable<string> parentGroupIds, DateTime start, DateTime end)
        {
            // Null means no id filter at all (match all), not "no groups".
            var ids = parentGroupIds?.ToList();
            // Overlap test with both bounds inclusive. A group recorded 10:00–12:00 matches
            // 11:00–13:00, because 10:00 ≤ 13:00 and 12:00 ≥ 11:00. It also matches 12:00–13:00,
            // where the two only touch.
            return await _elastic.SearchDocuments(_metadataIndex, new ElasticQuery<GroupRecord>(query =>
                    query.DateRange(r => r.Field(group => group.StartTime).LessThanOrEquals(end))
                    && query.DateRange(r => r.Field(group => group.EndTime).GreaterThanOrEquals(start))
                    && (ids == null ? query.MatchAll() : query.Terms(t => t.Field(group => group.Id).Terms(ids)))),
                _maxElasticResults).ConfigureAwait(false);
        }

        public Task<IReadOnlyCollection<GroupRecord>> GetGroupsWithDataInRange(DateTime start, DateTime end)
        {
            return GetGroupsWithDataInRange(null, start, end);
        }

        /// <summary>
        /// Groups with any data imported, that is with an end time set.
        /// </summary>
        public async Task<IReadOnlyCollection<GroupRecord>> GetGroupsWithData()
        {
            // Strictly greater, so an end time left at DateTime.MinValue does not count. A
            // document without EndTime fails the range query as well.
            return await _elastic.SearchDocuments(_metadataIndex, new ElasticQuery<GroupRecord>(query =>
                    query.DateRange(r => r.Field(group => group.EndTime).GreaterThan(DateTime.MinValue))),
                _maxElasticResults).ConfigureAwait(false);
        }

        /// <summary>
        /// Every group, read at once; queries on the result run in memory.
        /// </summary>
        public async Task<IQueryable<GroupRecord>> GetGroups()
        {
            // At most _maxElasticResults groups are loaded. LINQ on the result filters only those,
            // in memory.
            return (await _elastic.SearchDocuments(_metadataIndex,
                new ElasticQuery<GroupRecord>(query => query.MatchAll()), _maxElasticResults).ConfigureAwait(false)).AsQueryable();
        }

        public async Task<bool> GroupExists(string groupId)
        {
            return await _elastic.DocumentExists(_metadataIndex,
                new ElasticQuery<GroupRecord>(query => query.Term(group => group.Id, groupId))).ConfigureAwait(false);
        }

        /// <summary>
        /// True when every one of the ids names a stored group.
        /// </summary>
        public async Task<bool> GroupsExist(List<string> groupId)
        {
            // Duplicates in the input don't change the answer. An empty list gives true, since All
            // on nothing holds. A null list throws.
            var wanted = groupId.Distinct().ToList();
            var found = await GetGroups(wanted).ConfigureAwait(false);
            // Ids are compared exactly and case-sensitively.
            return wanted.All(id => found.Any(group => group.Id == id));
        }

        public async Task UpdateGroupRangeAndChannels(string groupId, DateTime start, DateTime end,
            DaylightSavings daylightSavings, int timezoneOffset, List<GroupChannel> channels)
        {
            // With no daylight savings given, both rules are written as null and Use as false.
            await _elastic.UpdateDocument<GroupRecord>(groupId, _metadataIndex, new
            {
                StartTime = start,
                EndTime = end,
                DaylightSavingsStart = daylightSavings?.StartRules,
                DaylightSavingsEnd = daylightSavings?.EndRules,
                DaylightSavingsUse = daylightSavings?.Use ?? false,
                TimezoneOffset = timezoneOffset,
                Channels = channels
            }).ConfigureAwait(false);
        }

        public async Task UpdateGroupChannelsPointProperties(GroupRecord updatedGroup)
        {
            await _elastic.UpdateDocument<GroupRecord>(updatedGroup.Id, _metadataIndex,
                new { updatedGroup.Channels }).ConfigureAwait(false);
        }

        public async Task UpdateGroupStartDate(GroupRecord group)
        {
            await _elastic.UpdateDocument<GroupRecord>(group.Id, _metadataIndex, new { group.StartTime }).ConfigureAwait(false);
        }

        public async Task UpdateGroupEndDate(string groupId, DateTime endTime)
        {
            await _elastic.UpdateDocument<GroupRecord>(groupId, _metadataIndex, new { EndTime = endTime }).ConfigureAwait(false);
        }

        /// <summary>
        /// The group's document becomes a "deletedGroup" document with the same id and fields, so
        /// group searches no longer find it.
        /// </summary>
        public async Task DeleteGroup(GroupRecord group)
        {
            // Only the fields copied here survive the delete. A field added to GroupRecord must
            // also be copied here to be kept. TimeStamp becomes the time of deletion, in UTC.
            var deleted = new DeletedGroupRecord
            {
                Id = group.Id,
                TimeStamp = DateTime.Now.ToUniversalTime(),
                GroupName = group.GroupName,
                InstrumentName = group.InstrumentName,
                MacAddr = group.MacAddr,
                GroupNo = group.GroupNo,
                InstrType = group.InstrType,
                InstrumentAddress = group.InstrumentAddress,
                UhhVersion = group.UhhVersion,
                StartTime = group.StartTime,
                EndTime = group.EndTime,
                TimezoneOffset = group.TimezoneOffset,
                DaylightSavingsStart = group.DaylightSavingsStart,
                DaylightSavingsEnd = group.DaylightSavingsEnd,
                DaylightSavingsUse = group.DaylightSavingsUse,
                SiteId = group.SiteId,
                Channels = group.Channels,
                MisfiredReports = group.MisfiredReports,
                EstimatedRawDataSampleInterval = group.EstimatedRawDataSampleInterval
            };
            await _elastic.InsertDocument(_metadataIndex, deleted).ConfigureAwait(false);
        }

        /// <summary>
        /// Forgets the imported files of the group that ended before d, so they count as not
        /// imported.
        /// </summary>
        public async Task DeleteDataFile(GroupRecord group, DateTime d)
        {
            // The doc type term is needed because the metadata index holds many document types;
            // without it, any type with a matching GroupId and EndTime would be deleted too.
            // Refresh makes the deletion visible to the next search. A file ending exactly at d is
            // kept.
            await _elastic.DeleteByQueryAsync<DataFile>(q => q
                .Index(_metadataIndex)
                .Refresh()
                .Query(query => query.Term(t => t.DocType, ESExtensions.GetDocType<DataFile>())
                    && query.Term(t => t.GroupId, group.Id)
                    && query.DateRange(r => r.Field(f => f.EndTime).LessThan(d)))).ConfigureAwait(false);
        }

        /// <summary>
        /// The id of the group with this name, instrument and MAC address, or null when there is
        /// none.
        /// </summary>
        public async Task<string> GetGroupId(string groupName, string instrumentName, string macAddress)
        {
            // All three must match exactly, since term queries compare whole values.
            var group = await _elastic.RetrieveDocument(_metadataIndex, new ElasticQuery<GroupRecord>(query =>
                query.Term(g => g.GroupName, groupName)
                && query.Term(g => g.InstrumentName, instrumentName)
                && query.Term(g => g.MacAddr, macAddress))).ConfigureAwait(false);
            return group?.Id;
        }

        public async Task<List<string>> GetGroupIdsWithoutMacAddr(string groupName, string instrumentName)
        {
            var groups = await _elastic.SearchDocuments(_metadataIndex, new ElasticQuery<GroupRecord>(query =>
                query.Term(g => g.GroupName, groupName)
                && query.Term(g => g.InstrumentName, instrumentName)), _maxElasticResults).ConfigureAwait(false);
            // MAC address is ignored, so several ids may come back, up to _maxElasticResults.
            return groups.Select(g => g.Id).ToList();
        }

        public async Task<ISearchResponse<GroupRecord>> GroupQueryWithFilter(int currentPage, int pageSize, ElasticQuery<GroupRecord> query)
        {
            // The doc type term keeps other document types out, whatever the caller's query
            // matches. Pages count from 1, and 0 or below is read as page 1. Page 3 of size 20
            // starts at 40.
            return await _elastic.SearchAsync<GroupRecord>(s => s
                .Index(_metadataIndex)
                .Query(q => q.Term(t => t.DocType, ESExtensions.GetDocType<GroupRecord>()) && query(q))
                .From(Math.Max(currentPage - 1, 0) * pageSize)
                .Size(pageSize)).ConfigureAwait(false);
        }

        public async Task<ISearchResponse<GroupRecord>> GetGroupIdsFromFilters(ElasticQuery<GroupRecord> query)
        {
            // One search of at most _maxElasticResults hits; there is no paging.
            return await _elastic.SearchAsync<GroupRecord>(s => s
                .Index(_metadataIndex)
                .Query(q => q.Term(t => t.DocType, ESExtensions.GetDocType<GroupRecord>()) && query(q))
                .Size(_maxElasticResults)).ConfigureAwait(false);
        }

        /// <summary>
        /// Each checked instrument (by MAC address) matches with its checked groups, or with any
        /// group when none of them is checked.
        /// </summary>
        public QueryContainer InstrumentQueryFromDropDown(List<InstrumentResponse> instruments,
            out bool somethingCheckedInInstrumentDropdown)
        {
            var query = new QueryContainerDescriptor<GroupRecord>();
            // Stays null when nothing is checked, and callers then get null back. NEST's |= and &=
            // treat a null container as absent, so the first instrument's query becomes the whole
            // query.
            QueryContainer result = null;
            somethingCheckedInInstrumentDropdown = false;
            foreach (var instrument in instruments ?? new List<InstrumentResponse>())
            {
                var groups = (instrument.Groups ?? new List<GroupResponse>()).Where(g => g.Selected).Select(g => g.GroupName).ToList();
                // An instrument that is neither checked nor has a checked group adds nothing to
                // the query.
                if (!instrument.Selected && groups.Count == 0)
                {
                    continue;
                }

                somethingCheckedInInstrumentDropdown = true;
                var instrumentQuery = query.Term(g => g.MacAddr, instrument.MacAddr);
                // Checked groups narrow the instrument to those group names. With none checked,
                // every group with that MAC matches.
                if (groups.Count > 0)
                {
                    instrumentQuery &= query.Terms(t => t.Field(g => g.GroupName).Terms(groups));
                }
                // Instruments are ORed, so a group matching any one of them qualifies.
                result |= instrumentQuery;
            }
            return result;
        }

        /// <summary>
        /// As InstrumentQueryFromDropDown, for custom groups: one of a custom group's source
        /// instruments must match.
        /// </summary>
        public QueryContainer CustomInstrumentQueryFromDropDown(List<InstrumentResponse> instruments,
            out bool somethingCheckedInInstrumentDropdown)
        {
            var query = new QueryContainerDescriptor<CustomGroupRecord>();
            QueryContainer result = null;
            somethingCheckedInInstrumentDropdown = false;
            foreach (var instrument in instruments ?? new List<InstrumentResponse>())
            {
                var groups = (instrument.Groups ?? new List<GroupResponse>()).Where(g => g.Selected).Select(g => g.GroupName).ToList();
                if (!instrument.Selected && groups.Count == 0)
                {
                    continue;
                }

                somethingCheckedInInstrumentDropdown = true;
                // Nested, so MAC and group name must match within the same source instrument
                // entry, not across two entries. CustomInstruments[0] only names the field path
                // for NEST; it does not pick the first element.
                result |= query.Nested(n => n
                    .Path(cg => cg.CustomInstruments)
                    .Query(nq => nq.Term(t => t.Field(cg => cg.CustomInstruments[0].MacAddr).Value(instrument.MacAddr))
                        && (groups.Count == 0
                            ? nq.MatchAll()
                            : nq.Terms(t => t.Field(cg => cg.CustomInstruments[0].GroupName).Terms(groups)))));
            }
            return result;
        }

        /// <summary>
        /// Adds the misfires to those the group or custom group document already holds.
        /// </summary>
        public async Task CreateScheduledReportMisfiresByGroup(string groupId, List<MisfiredReport> misfires)
        {
            // Nothing to add means no read and no write.
            if (misfires == null || misfires.Count == 0)
            {
                return;
            }

            // Custom groups are looked up first, so the plain group is only tried when no custom
            // group has this id. When neither exists, the misfires are dropped.
            var customGroup = await GetCustomGroup(groupId).ConfigureAwait(false);
            if (customGroup != null)
            {
                // The stored list is read, extended and written back whole; existing misfires are
                // kept and the new ones follow them.
                var all = (customGroup.MisfiredReports ?? new List<MisfiredReport>()).Concat(misfires).ToList();
                await _elastic.UpdateDocument<CustomGroupRecord>(groupId, _metadataIndex, new { MisfiredReports = all }).ConfigureAwait(false);
                return;
            }

            var group = await GetGroup(groupId).ConfigureAwait(false);
            if (group != null)
            {
                var all = (group.MisfiredReports ?? new List<MisfiredReport>()).Concat(misfires).ToList();
                await _elastic.UpdateDocument<GroupRecord>(groupId, _metadataIndex, new { MisfiredReports = all }).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Has the OPC UA server rebuild its instrument and group subtree, where the server runs.
        /// </summary>
        public void UpdateOpcTree()
        {
            // With no provider, or no OPC UA service registered, this does nothing.
            _serviceProvider?.GetService<IOpcUaService>()?.UpdateOpcTree(DataAccessTree);
        }

        #endregion

        #region Custom groups

        /// <summary>
        /// A custom group without an id gets a new one; the id is returned.
        /// </summary>
        public async Task<string> CreateCustomGroup(CustomGroupRecord customGroup)
        {
            if (customGroup == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            // An id the caller supplies is kept as given.
            if (string.IsNullOrEmpty(customGroup.Id))
            {
                customGroup.Id = Guid.NewGuid().ToString();
            }
            // Always overwritten with the current time, whatever the caller set.
            customGroup.TimeStamp = DateTime.Now.ToUniversalTime();
            await _elastic.InsertDocument(_metadataIndex, customGroup).ConfigureAwait(false);
            return customGroup.Id;
        }

        public async Task<bool> CustomGroupExists(string groupId)
        {
            return await _elastic.DocumentExists(_metadataIndex,
                new ElasticQuery<CustomGroupRecord>(query => query.Term(group => group.Id, groupId))).ConfigureAwait(false);
        }

        public async Task<bool> CustomGroupExistsByName(string name)
        {
            return await _elastic.DocumentExists(_metadataIndex,
                new ElasticQuery<CustomGroupRecord>(query => query.Term(group => group.Name, name))).ConfigureAwait(false);
        }

        public async Task<CustomGroupRecord> GetCustomGroup(string groupId)
        {
            return await _elastic.RetrieveDocument(_metadataIndex,
                new ElasticQuery<CustomGroupRecord>(query => query.Term(group => group.Id, groupId))).ConfigureAwait(false);
        }

        /// <summary>
        /// Writes the fields the custom group carries over the stored ones.
        /// </summary>
        public async Task UpdateCustomGroup(CustomGroupRecord customGroup)
        {
            if (customGroup == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            await _elastic.UpdateDocument<CustomGroupRecord>(customGroup.Id, _metadataIndex, customGroup).ConfigureAwait(false);
        }

        public async Task UpdateCustomGroupSite(string groupId, string siteId)
        {
            await _elastic.UpdateDocument<CustomGroupRecord>(groupId, _metadataIndex, new { SiteId = siteId }).ConfigureAwait(false);
        }

        public async Task<IReadOnlyCollection<CustomGroupRecord>> GetCustomGroups()
        {
            return await _elastic.SearchDocuments(_metadataIndex,
                new ElasticQuery<CustomGroupRecord>(query => query.MatchAll()), _maxElasticResults).ConfigureAwait(false);
        }

        public async Task<IReadOnlyCollection<CustomGroupRecord>> GetCustomGroups(List<string> groupIds)
        {
            // No ids means no search; an empty list comes back.
            if (groupIds == null || groupIds.Count == 0)
            {
                return new List<CustomGroupRecord>();
            }

            return await _elastic.SearchDocuments(_metadataIndex,
                new ElasticQuery<CustomGroupRecord>(query => query.Terms(t => t.Field(group => group.Id).Terms(groupIds))),
                _maxElasticResults).ConfigureAwait(false);
        }

        public async Task<IEnumerable<CustomGroupRecord>> CustomGroups()
        {
            return await GetCustomGroups().ConfigureAwait(false);
        }

        public async Task DeleteCustomGroup(CustomGroupRecord group)
        {
            await _elastic.DeleteDocument(_metadataIndex, group).ConfigureAwait(false);
        }

        #endregion

        #region Batches

        /// <summary>
        /// Batches of the groups that overlap start to end. A quick search must appear in the
        /// batch, instrument or group name; with statuses, the batch must hold one of them (set by
        /// statusUser when given) or be in the state one names (Completed, or Null for a batch not
        /// completed). With a full-text filter, the quick search is looked for in the
        /// batch field names and/or values as the filter says.
        /// </summary>
        public async Task<IEnumerable<Batch>> BatchQueryWithFilter(DateTime start, DateTime end, string quickSearch,
            IEnumerable<string> groupIds, List<BatchStatusType> statuses, string statusUser,
            FullTextFilter fullTextFilter)
        {
            // Null or empty group ids give an empty result without querying.
            var ids = groupIds?.ToList() ?? new List<string>();
            if (ids.Count == 0)
            {
                return new List<Batch>();
            }

            // A batch not completed is kept whatever its end time, so running batches show. The
            // newest start times come first, and the cap is applied before the filters below. The
            // quick search and status filters therefore see only the newest _maxElasticResults
            // batches.
            var batches = await _elastic.SearchDocuments(_metadataIndex, new ElasticQuery<Batch>(query =>
                    query.Terms(t => t.Field(batch => batch.GroupId).Terms(ids))
                    && query.DateRange(r => r.Field(batch => batch.StartTime).LessThanOrEquals(end))
                    && (query.DateRange(r => r.Field(batch => batch.EndTime).GreaterThanOrEquals(start))
                        || query.Term(t => t.Field(batch => batch.Completed).Value(false)))),
                new ElasticSort<Batch>(sort => sort.Descending(batch => batch.StartTime)),
                _maxElasticResults).ConfigureAwait(false);

            IEnumerable<Batch> result = batches;
            if (!string.IsNullOrWhiteSpace(quickSearch))
            {
                // Trimmed; the search matches case-insensitively anywhere in the text.
                var search = quickSearch.Trim();
                result = result.Where(batch =>
                    Contains(batch.BatchName, search) || Contains(batch.InstrumentName, search) || Contains(batch.GroupName, search)
                    || (fullTextFilter != null && fullTextFilter.BatchField && batch.FieldDescriptors != null && batch.FieldDescriptors.Any(f => Contains(f, search)))
                    || (fullTextFilter != null && fullTextFilter.BatchValue && batch.FieldData != null && batch.FieldData.Any(f => Contains(f, search))));
            }

            if (statuses != null && statuses.Count > 0)
            {
                // && binds tighter than ||, so statusUser restricts only the recorded statuses,
                // not the Completed/Null state. A completed batch matches Completed whoever set
                // any status.
                result = result.Where(batch => statuses.Contains(batch.Completed ? BatchStatusType.Completed : BatchStatusType.Null)
                    || batch.BatchStatuses != null && batch.BatchStatuses.Any(status =>
                    statuses.Contains(status.BatchStatusType)
                    && (string.IsNullOrEmpty(statusUser) || string.Equals(status.User, statusUser, StringComparison.OrdinalIgnoreCase))));
            }

            // Materialised here, so the deferred filters run once.
            return result.ToList();
        }

        public async Task<ISearchResponse<Batch>> BatchQueryForGroup(string groupId)
        {
            return await _elastic.SearchAsync<Batch>(s => s
                .Index(_metadataIndex)
                .Query(q => q.Term(t => t.DocType, ESExtensions.GetDocType<Batch>()) && q.Term(t => t.GroupId, groupId))
                .Size(_maxElasticResults)).ConfigureAwait(false);
        }

        public async Task<bool> BatchExistForGroup(string groupId)
        {
            return await _elastic.DocumentExists(_metadataIndex,
                new ElasticQuery<Batch>(query => query.Term(batch => batch.GroupId, groupId))).ConfigureAwait(false);
        }

        public async Task DeleteBatch(string id, Batch batch)
        {
            // Refresh.True makes the deleted batch absent from the very next search.
            await _elastic.DeleteAsync<Batch>(id, d => d.Index(_metadataIndex).Refresh(Refresh.True)).ConfigureAwait(false);
        }

        public async Task UpdatePartialyRemovedBatch(string id, Batch batch)
        {
            await _elastic.UpdateDocument<Batch>(id, _metadataIndex, new
            {
                batch.DataPartialyRemoved,
                batch.DataPartialyRemovedBefore
            }).ConfigureAwait(false);
        }

        public async Task<IReadOnlyCollection<Batch>> LastBatchForGroup(string groupId)
        {
            // Size 1, so at most the batch with the latest start; empty when the group has none.
            return await _elastic.SearchDocuments(_metadataIndex,
                new ElasticQuery<Batch>(query => query.Term(batch => batch.GroupId, groupId)),
                new ElasticSort<Batch>(sort => sort.Descending(batch => batch.StartTime)), 1).ConfigureAwait(false);
        }

        /// <summary>
        /// The group's batches that overlap start to end, oldest first, at most maxBatches.
        /// </summary>
        public async Task<IReadOnlyCollection<Batch>> AllBatchForGroup(string groupId, DateTime start, DateTime end, int maxBatches)
        {
            // Sorted oldest first before the cap, so with more matches than maxBatches, the newest
            // are the ones left out.
            return await _elastic.SearchDocuments(_metadataIndex, new ElasticQuery<Batch>(query =>
                    query.Term(batch => batch.GroupId, groupId)
                    && query.DateRange(r => r.Field(batch => batch.StartTime).LessThanOrEquals(end))
                    && (query.DateRange(r => r.Field(batch => batch.EndTime).GreaterThanOrEquals(start))
                        || query.Term(t => t.Field(batch => batch.Completed).Value(false)))),
                new ElasticSort<Batch>(sort => sort.Ascending(batch => batch.StartTime)), maxBatches).ConfigureAwait(false);
        }

        private static bool Contains(string value, string search)
        {
            // A null or empty value never matches.
            return !string.IsNullOrEmpty(value) && value.IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        #endregion
    }
}
