/*
 * Declares async operations over groups and custom groups: listing them overall or per user,
 * existence and visibility checks, and saving and deleting custom groups. It also offers filtered
 * listings that take a user and a GroupDataRangeQuery and return a FilterResponse. Several methods
 * take a flag for whether users can't see unassigned views.
 */
using Evritor.Reviewer.Data;
using Evritor.Reviewer.Domain;
using Evritor.Reviewer.Domain.Channels;
using Evritor.Reviewer.Domain.Queries;

namespace Evritor.Reviewer.Services.Interfaces
{
    public interface IGroups
    {
        Task<List<Group>> GetGroups();
        Task<List<Group>> GetGroups(string userId);
        /// <summary>
        /// Answers whether the given user may see the given group, both identified by string id.
        /// </summary>
        Task<bool> UserCanSeeGroup(string groupId, string userId);
        Task<bool> GroupExists(string groupId);
        Task<bool> CustomGroupExists(string customGroupName);
        Task<List<Group>> GetCustomGroups();
        Task<Group> GetCustomGroup(string groupId);
        Task<List<Group>> GetCustomGroupsReadyForPrintEndOfBatch(Batch batch);
        Task<List<Group>> GetCustomGroups(string userId, bool usersCantSeeUnassignedViews);
        Task<GroupBatch> GetBatch(string batchId);
        Task DeleteCustomGroup(string groupId);
        /// <summary>
        /// The flag tells the saver whether the custom group's name changed; the saved group is
        /// returned.
        /// </summary>
        Task<Group> SaveCustomGroup(Group group, bool customGroupNameChanged);
        Task<FilterResponse> GetGroupsWithFilters(ReviewerUser user, GroupDataRangeQuery groupDataRangeQuery, bool usersCantSeeUnassignedViews);
        Task<FilterResponse> GetGroupsForCGList(ReviewerUser user, GroupDataRangeQuery groupDataRangeQuery, bool UsersCantSeeUnassignedViews);
        Task<FilterResponse> GetCustomGroupsWithFilters(ReviewerUser user, GroupDataRangeQuery groupDataRangeQuery, bool usersCantSeeUnassignedViews);
        Task<FilterResponse> GetBatchesWithFilters(ReviewerUser user, GroupDataRangeQuery groupDataRangeQuery, bool usersCantSeeUnassignedViews);
        Task<FilterResponse> GetBatchesForGroup(ReviewerUser user, GroupDataRangeQuery groupDataRangeQuery, bool usersCantSeeUnassignedViews);
        Task MigrateAnnotationsToBatchDocumentIfNotYetDone();
        Task UpdateGroupSite(string groupId, string siteId);
        Task UpdateCustomGroupSite(string groupId, string siteId);
    }
}
