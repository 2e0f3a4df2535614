/*
 * Declares the asynchronous store contract for group and custom-group records. It covers create,
 * update, existence checks, lookups by id, site, name or device identity, and deletion. It also
 * covers batch queries scoped to groups and paged, filtered group searches that take ElasticQuery
 * objects. Two members are synchronous and build NEST QueryContainer filters from instrument
 * drop-down selections, for use inside those searches. Group records and custom-group records have
 * separate methods throughout, so callers must choose the matching one.
 */
using System;
using Evritor.Reviewer.Data.ElasticSearch.DataModels;
using Evritor.Reviewer.Domain;
using Nest;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static Evritor.Reviewer.Data.ElasticSearch.ElasticSearchExtentions;
using Evritor.Reviewer.Common;
using Evritor.Reviewer.Domain.Enumerations;
using Batch = Evritor.Reviewer.Data.ElasticSearch.DataModels.Batch;

namespace Evritor.Reviewer.Data.ElasticSearch.Interfaces
{
    public interface IElasticGroupData
    {
        Task AddGroup(GroupRecord group);

        Task UpdateGroup(GroupRecord group);

        Task UpdateGroupSite(string groupId, string siteId);

        Task UpdateCustomGroupSite(string groupId, string siteId);

        Task<GroupRecord> GetGroup(string groupId);

        Task<string> CreateCustomGroup(CustomGroupRecord customGroup);

        Task<bool> CustomGroupExists(string groupId);

        Task<bool> CustomGroupExistsByName(string name);

        Task<CustomGroupRecord> GetCustomGroup(string groupId);

        Task UpdateCustomGroup(CustomGroupRecord customGroup);

        Task<IReadOnlyCollection<GroupRecord>> GetGroups(List<string> groupIds);

        Task<IReadOnlyCollection<GroupRecord>> GetGroupsInSite(string siteId);

        Task<IReadOnlyCollection<CustomGroupRecord>> GetCustomGroups();

        Task<IReadOnlyCollection<CustomGroupRecord>> GetCustomGroups(List<string> groupIds);

        /// <summary>
        /// Restricts results to the given parent group ids; the overload below applies no parent
        /// restriction.
        /// </summary>
        Task<IReadOnlyCollection<GroupRecord>> GetGroupsWithDataInRange(IEnumerable<string> parentGroupIds, DateTime start, DateTime end);

        Task<IReadOnlyCollection<GroupRecord>> GetGroupsWithDataInRange(DateTime start, DateTime end);

        Task<IReadOnlyCollection<GroupRecord>> GetGroupsWithData();

        /// <summary>
        /// Returns an IQueryable wrapped in a Task, so callers compose further LINQ on the awaited
        /// result.
        /// </summary>
        Task<IQueryable<GroupRecord>> GetGroups();

        Task<bool> GroupExists(string groupId);

        /// <summary>
        /// Takes a list of ids and returns one bool for the whole list.
        /// </summary>
        Task<bool> GroupsExist(List<string> groupId);

        /// <summary>
        /// Writes the time range, daylight-savings setting, timezone offset and channel list
        /// together in one call.
        /// </summary>
        Task UpdateGroupRangeAndChannels(string groupId, DateTime start, DateTime end,
            DaylightSavings daylightSavings, int timezoneOffset, List<GroupChannel> channels);

        Task UpdateGroupChannelsPointProperties(GroupRecord updatedGroup);

        Task UpdateGroupStartDate(GroupRecord group);

        Task UpdateGroupEndDate(string groupId, DateTime endTime);

        Task DeleteGroup(GroupRecord group);

        Task DeleteDataFile(GroupRecord group, DateTime d);
        Task DeleteCustomGroup(CustomGroupRecord group);

        /// <summary>
        /// Looks up one id from group name, instrument name and MAC address together.
        /// </summary>
        Task<string> GetGroupId(string groupName, string instrumentName, string macAddress);

        /// <summary>
        /// Without the MAC address the lookup returns a list, because several groups can match.
        /// </summary>
        Task<List<string>> GetGroupIdsWithoutMacAddr(string groupName, string instrumentName);

        /// <summary>
        /// Combines date range, quick-search text, group ids, status types, status user and a
        /// full-text filter in one query.
        /// </summary>
        Task<IEnumerable<Batch>> BatchQueryWithFilter(DateTime start, DateTime end, string quickSearch,
            IEnumerable<string> groupIds, List<BatchStatusType> statuses, string statusUser,
            FullTextFilter fullTextFilter);

        Task<ISearchResponse<Batch>> BatchQueryForGroup(string groupId);

        Task<bool> BatchExistForGroup(string groupId);

        Task DeleteBatch(string id, Batch batch);

        Task UpdatePartialyRemovedBatch(string id, Batch batch);

         /// <summary>
         /// currentPage and pageSize select which page of matching groups the search response
         /// holds.
         /// </summary>
         Task<ISearchResponse<GroupRecord>> GroupQueryWithFilter(int currentPage, int pageSize, ElasticQuery<GroupRecord> query);

        Task<IEnumerable<CustomGroupRecord>> CustomGroups();

        Task<ISearchResponse<GroupRecord>> GetGroupIdsFromFilters(ElasticQuery<GroupRecord> query);

        /// <summary>
        /// Synchronous: it builds a QueryContainer from the drop-down entries and reports through
        /// the out flag whether any instrument was checked.
        /// </summary>
        QueryContainer InstrumentQueryFromDropDown(List<InstrumentResponse> instruments,
            out bool somethingCheckedInInstrumentDropdown);

        /// <summary>
        /// Custom-group counterpart of InstrumentQueryFromDropDown, with the same out flag.
        /// </summary>
        QueryContainer CustomInstrumentQueryFromDropDown(List<InstrumentResponse> instruments,
            out bool somethingCheckedInInstrumentDropdown);

        Task<IReadOnlyCollection<Batch>> LastBatchForGroup(string groupId);

        /// <summary>
        /// maxBatches caps how many batches in the range are returned.
        /// </summary>
        Task<IReadOnlyCollection<Batch>> AllBatchForGroup(string groupId, DateTime start, DateTime end, int maxBatches);

        Task CreateScheduledReportMisfiresByGroup(string groupId, List<MisfiredReport> misfires);

        /// <summary>
        /// Synchronous and returns nothing.
        /// </summary>
        void UpdateOpcTree();
    }
}
