/*
 * Declares the asynchronous contract for groups, custom groups and their batches: existence
 * checks, lookups by id or id list, custom group create, update and delete, site reassignment, and
 * filtered queries. Each filtered query takes the requesting ReviewerUser, a GroupDataRangeQuery
 * and a usersCantSeeUnassignedViews flag and returns a FilterResponse, so the caller's visibility
 * settings travel with every call. The contract also records scheduled report misfires and exposes
 * an annotation migration step whose name says it runs only when not yet done.
 */
using Evritor.Reviewer.Data.ElasticSearch.DataModels;
using Evritor.Reviewer.Domain;
using Evritor.Reviewer.Domain.Queries;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Evritor.Reviewer.Data.Interfaces
{
    public interface IGroupData
    {
        Task<bool> GroupExists(string groupId);
        Task<bool> CustomGroupExistsByName(string name);

        Task<List<Group>> GetCustomGroups();
        Task<CustomGroupRecord> GetCustomGroupRecordByGroupId(string groupId);
        Task<List<Group>> GetCustomGroups(List<string> groupIds);

        Task<Group> GetCustomGroup(string groupId);
        Task<Group> GetCustomGroupWithPointPropertiesForChannelsList(string groupId);
        /// <summary>
        /// The two overloads differ only in identifying the user by id or by a ReviewerUser, and
        /// both also take a site id and the unassigned-views flag.
        /// </summary>
        Task<List<CustomGroupRecord>> GetCustomGroupRecords(string userId, string siteId, bool usersCantSeeUnassignedViews);
        Task<List<CustomGroupRecord>> GetCustomGroupRecords(ReviewerUser user, string siteId, bool usersCantSeeUnassignedViews);
        Task<List<CustomGroupRecord>> GetCustomGroupRecordsUsingASpecificGroup(string groupId);

        Task<GroupBatch> GetBatch(string batchId);
        Task UpdateCustomGroup(Group group);
        /// <summary>
        /// Creation returns a string, unlike update and delete, which return no value.
        /// </summary>
        Task<string> CreateCustomGroup(Group group);
        Task DeleteCustomGroup(string groupId);
        Task<List<Group>> GetGroups();
        Task<List<Group>> GetGroupsByGroupIdsList(List<string> groupIds);

        Task<Group> GetGroup(string groupId);
        Task<FilterResponse> GetGroupsWithFilters(ReviewerUser user, GroupDataRangeQuery query, bool usersCantSeeUnassignedViews);

        Task<FilterResponse> GetBatchesWithFilters(ReviewerUser user, GroupDataRangeQuery query, bool usersCantSeeUnassignedViews);
        Task<FilterResponse> GetBatchesWithFiltersForCustomGroup(ReviewerUser user, GroupDataRangeQuery query, bool usersCantSeeUnassignedViews);
        Task<FilterResponse> GetBatchesForGroup(ReviewerUser user, GroupDataRangeQuery query, bool usersCantSeeUnassignedViews);
        Task<FilterResponse> GetBatchesForCustomGroup(ReviewerUser user, GroupDataRangeQuery query, bool usersCantSeeUnassignedViews);
        Task<FilterResponse> GetGroupsForCGList(ReviewerUser user, GroupDataRangeQuery query, bool UsersCantSeeUnassignedViews);
        /// <summary>
        /// This overload takes only a group id and returns a plain list of batches rather than a
        /// FilterResponse.
        /// </summary>
        Task< List<GroupBatch>> GetBatchesForGroup(string groupId);
        /// <summary>
        /// Looks up one batch summary by group id, batch name and batch start time together.
        /// </summary>
        Task<GroupBatch> GetLatestBatchSummaryInfoByGroup(string groupId, string batchName, System.DateTime batchStart);
        Task<bool> BatchesExistForGroup(string groupId);
        Task<FilterResponse> GetCustomGroupsWithFilters(ReviewerUser user, GroupDataRangeQuery query, bool usersCantSeeUnassignedViews);
        Task<bool> CustomGroupExists(string groupId);

        /// <summary>
        /// The three overloads narrow by group id, optionally a channel list, and optionally a
        /// callback that is handed a string.
        /// </summary>
        Task<List<Group>> GetSourceGroups(string groupId, List<string> channels, System.Action<string> groupNameResolved);
        Task<List<Group>> GetSourceGroups(string groupId, List<string> channels);
        Task<List<Group>> GetSourceGroups(string groupId);

        /// <summary>
        /// Sites are set separately for groups and for custom groups, each by id.
        /// </summary>
        Task UpdateGroupSite(string groupId, string siteId);
        Task UpdateCustomGroupSite(string groupId, string siteId);

        Task AddScheduledReportMisfires(List<Evritor.Reviewer.Data.ElasticSearch.DataModels.MisfiredReport> misfires);
        Task<GroupRecord> GetGroupRecord(string groupId);
        Task MigrateAnnotationsToBatchDocumentIfNotYetDone();
    }
}
