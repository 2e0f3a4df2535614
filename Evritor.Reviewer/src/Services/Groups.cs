/*
 * Service layer over IGroupData and IUserData for regular groups and custom groups. Most methods
 * pass straight through to the data layer. The logic that lives here covers existence checks that
 * fall back from regular to custom groups, and visibility by user profile and site. It also covers
 * the case-insensitive name check when saving a custom group, and which custom groups may print
 * when a batch ends. A user whose profile yields no group ids sees every group. Otherwise the user
 * sees the profile's groups plus every group with an empty SiteId. Query methods pick the group or
 * custom-group data call from flags on GroupDataRangeQuery.
 */
#region Using Directives

using Evritor.Reviewer.Common;
using Evritor.Reviewer.Data;
using Evritor.Reviewer.Data.ElasticSearch.DataModels;
using Evritor.Reviewer.Data.Interfaces;
using Evritor.Reviewer.Domain;
using Evritor.Reviewer.Domain.Queries;
using Evritor.Reviewer.Services.Interfaces;
using NextGen.LicenseManager.Api.Models;
using NextGen.LicenseManager.Api.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Batch = Evritor.Reviewer.Domain.Batch;

#endregion

namespace Evritor.Reviewer.Services
{
    public class Groups : IGroups
    {
        private readonly IGroupData _groupData;
        private readonly IUserData _userData;

        public Groups(IGroupData groupData, IUserData userData)
        {
            this._groupData = groupData;
            this._userData = userData;
        }

        /// <summary>
        /// Regular groups are checked first; custom groups are queried by id only when no regular
        /// group matches.
        /// </summary>
        public async Task<bool> GroupExists(string groupId)
        {
            bool exits = await this._groupData.GroupExists(groupId).ConfigureAwait(false);

            if (!exits)
                exits = await this._groupData.CustomGroupExists(groupId).ConfigureAwait(false);

            return exits;
        }

        /// <summary>
        /// Matches custom groups by name, unlike GroupExists, which matches by id.
        /// </summary>
        public async Task<bool> CustomGroupExists(string customGroupName)
        {
            return await this._groupData.CustomGroupExistsByName(customGroupName).ConfigureAwait(false);
        }

        public async Task<List<Group>> GetCustomGroups()
        {
            return await this._groupData.GetCustomGroups().ConfigureAwait(false);
        }

        public async Task<Group> GetCustomGroup(string groupId)
        {
            return await this._groupData.GetCustomGroup(groupId).ConfigureAwait(false);
        }

        /// <summary>
        /// Makes one GetCustomGroup call per custom group, plus one batch summary query per
        /// original group in the multi-group case. A custom group is returned when its only
        /// original group is the batch's group. A multi-group custom group with CurrentBatch scope
        /// qualifies when its instruments are one instrument, the batch's group is among its
        /// originals, and every original group's latest summary is Completed. Example: originals A
        /// and B, batch from A, A completed but no summary for B, so it is excluded.
        /// </summary>
        public async Task<List<Group>> GetCustomGroupsReadyForPrintEndOfBatch(Batch batch)
        {
            var results = new List<Group>();

            var customGroups = await this._groupData.GetCustomGroups().ConfigureAwait(false);

            foreach (var customGroup in customGroups)
            {
                var customGroupData = await this._groupData.GetCustomGroup(customGroup.GroupId).ConfigureAwait(false);

                // Single-group case: ready as soon as that one original group is the batch's
                // group.
                bool customGroupDataIsAllInAndIsReadyForPrintEndOfBatch = customGroupData.OriginalGroups.Count() == 1 && customGroupData.OriginalGroups[0] == batch.GroupId;

                // custom group can be Done only when all instruments are from the group

                if (customGroupData.OriginalGroups.Count() > 1 && customGroup.BatchScope == Domain.Enumerations.BatchScope.CurrentBatch)
                {
                    // Grouping by name and MAC address gives one group only when every original
                    // instrument is the same device.
                    if (customGroupData.OriginalInstruments.GroupBy(b => new { b.InstrumentName, b.MacAddr }).ToList().Count == 1 &&
                       customGroupData.OriginalGroups.Contains(batch.GroupId))
                    {
                        // custom group have all instrument of parent group
                        customGroupDataIsAllInAndIsReadyForPrintEndOfBatch = true;

                        foreach (var groupId in customGroupData.OriginalGroups)
                        {
                            // we need to ask all the groups to hold printing until the custom group is completed
                            var groupBatch = await this._groupData.GetLatestBatchSummaryInfoByGroup(groupId, batch.BatchName, batch.Start).ConfigureAwait(false);

                            // A missing summary counts as not completed. The loop keeps querying
                            // the remaining groups, but the flag stays false.
                            if (groupBatch == null || !groupBatch.Completed)
                            {
                                customGroupDataIsAllInAndIsReadyForPrintEndOfBatch = false;
                            }
                        }
                    }
                }

                if (customGroupDataIsAllInAndIsReadyForPrintEndOfBatch)
                {
                    results.Add(customGroup);
                }
            }

            return results;
        }

        /// <summary>
        /// The data layer is asked for the user's custom group records, with an empty string as the
        /// second argument.
        /// </summary>
        public async Task<System.Collections.Generic.List<Group>> GetCustomGroups(string userId, bool usersCantSeeUnassignedViews)
        {
            // check what groups user has access to 
            var temp = await this._groupData.GetCustomGroupRecords(userId, string.Empty, usersCantSeeUnassignedViews).ConfigureAwait(false);
            // No records, or null, falls back to every custom group. A user without assignments
            // therefore sees them all, which mirrors GetGroups(userId).
            if (temp == null || !temp.Any())
            {
                return await this.GetCustomGroups().ConfigureAwait(false);
            }

            var groupIds = temp.Select(x => x.Id).ToList();
            
            return await this._groupData.GetCustomGroups(groupIds).ConfigureAwait(false);
        }

        public async Task DeleteCustomGroup(string groupId)
        {
            await this._groupData.DeleteCustomGroup(groupId).ConfigureAwait(false);
        }

        public async Task UpdateGroupSite(string groupId, string siteId)
        {
            await this._groupData.UpdateGroupSite(groupId, siteId).ConfigureAwait(false);
        }

        public async Task UpdateCustomGroupSite(string groupId, string siteId)
        {
            await this._groupData.UpdateCustomGroupSite(groupId, siteId).ConfigureAwait(false);
        }

        public async Task<Group> SaveCustomGroup(Group group, bool customGroupNameChanged)
        {
            var groups = await GetCustomGroups().ConfigureAwait(false);
            
            if (customGroupNameChanged || string.IsNullOrEmpty(group.GroupId))
            {
                if (groups.Any(x => x.GroupName.ToLowerInvariant() == group.GroupName.ToLowerInvariant()))
                    return null;
            }

            var groupId = group.GroupId;

            // An id that is present but not found in the store leads to creation. The id returned
            // by CreateCustomGroup is then used for the final read.
            if (!string.IsNullOrEmpty(group.GroupId) && await this._groupData.CustomGroupExists(group.GroupId).ConfigureAwait(false))
            {
                await this._groupData.UpdateCustomGroup(group).ConfigureAwait(false);
            }
            else
            {
                
                groupId = await this._groupData.CreateCustomGroup(group).ConfigureAwait(false);
            }

            // The saved group is re-read from the store, so the caller gets the persisted state
            // rather than the input object.
            return await this._groupData.GetCustomGroup(groupId).ConfigureAwait(false);
        }

        public async Task<List<Group>> GetGroups()
        {
            return await this._groupData.GetGroups().ConfigureAwait(false);
        }

        public async Task<List<Group>> GetGroups(string userId)
        {
            // GetGroupIdsOfUserProfile does NOT return 'IsNullOrSiteId' groups
            var allGroups = await GetGroups().ConfigureAwait(false);
            // This list is extended in place below with the site-less group ids.
            var groupIdsUserAccessTo = await this._userData.GetGroupIdsOfUserProfile(userId).ConfigureAwait(false);

            // if UserProfile is null, treat as global/SA, return all groups irrespective of Site
            if (!groupIdsUserAccessTo.Any())
                return allGroups;

            // Site-less group ids are appended to the profile's ids, so the final lookup returns
            // both kinds.
            groupIdsUserAccessTo.AddRange(allGroups.Where(x => string.IsNullOrEmpty(x.SiteId)).Select(x => x.GroupId));

            return await _groupData.GetGroupsByGroupIdsList(groupIdsUserAccessTo).ConfigureAwait(false);
        }

        /// <summary>
        /// GroupExists also accepts custom group ids. Visibility is then judged against the
        /// profile's ids and against the site-less groups returned by GetGroups.
        /// </summary>
        public async Task<bool> UserCanSeeGroup(string groupId, string userId)
        {
            if (!await this.GroupExists(groupId).ConfigureAwait(false))
                return false;

            var audits = await this._userData.GetGroupIdsOfUserProfile(userId).ConfigureAwait(false);

            // As in GetGroups(userId), site-less groups are visible to every user, and a user with
            // an empty profile list sees all groups.
            if (!audits.Any() || audits.Any(id => id == groupId))
                return true;

            var allGroups = await GetGroups().ConfigureAwait(false);
            // Example: for a user with profile groups, an id that is neither in the profile nor a
            // site-less regular group returns false.
            return allGroups.Any(x => x.GroupId == groupId && string.IsNullOrEmpty(x.SiteId));
        }

        public async Task<GroupBatch> GetBatch(string batchId)
        {
            return await this._groupData.GetBatch(batchId).ConfigureAwait(false);
        }

        public async Task<FilterResponse> GetGroupsWithFilters(ReviewerUser user, 
            GroupDataRangeQuery groupDataRangeQuery,
            bool usersCantSeeUnassignedViews)
        {
            return await this._groupData.GetGroupsWithFilters(user, 
                groupDataRangeQuery,
                usersCantSeeUnassignedViews).ConfigureAwait(false);            
        }

        public async Task<FilterResponse> GetGroupsForCGList(ReviewerUser user,
            GroupDataRangeQuery groupDataRangeQuery,
            bool UsersCantSeeUnassignedViews)
        {           
            return await this._groupData.GetGroupsForCGList(user, 
                groupDataRangeQuery,
                UsersCantSeeUnassignedViews).ConfigureAwait(false);
        }

        public async Task<FilterResponse> GetBatchesWithFilters(ReviewerUser user, 
            GroupDataRangeQuery groupDataRangeQuery,
            bool usersCantSeeUnassignedViews)
        {
            // CustomGroupBatchesView selects the custom-group batch query instead of the regular
            // one.
            if (!groupDataRangeQuery.CustomGroupBatchesView)
            {
                return await this._groupData.GetBatchesWithFilters(user, 
                    groupDataRangeQuery, 
                    usersCantSeeUnassignedViews).ConfigureAwait(false);
            }
            else
            {
                return await this._groupData.GetBatchesWithFiltersForCustomGroup(user, 
                    groupDataRangeQuery,
                    usersCantSeeUnassignedViews).ConfigureAwait(false);
            }
        }

        public async Task<FilterResponse> GetBatchesForGroup(ReviewerUser user, 
            GroupDataRangeQuery groupDataRangeQuery,
            bool usersCantSeeUnassignedViews)
        {
            // IsCustomGroup on the query routes to the custom-group batch lookup; otherwise the
            // regular group lookup is used.
            if (!groupDataRangeQuery.IsCustomGroup())
            {
                return await this._groupData.GetBatchesForGroup(user, 
                    groupDataRangeQuery,
                    usersCantSeeUnassignedViews).ConfigureAwait(false);
            }
            else
            {
                var res = await this._groupData.GetBatchesForCustomGroup(user,
                    groupDataRangeQuery,
                    usersCantSeeUnassignedViews).ConfigureAwait(false);

                return res;
            }
        }

        public async Task<FilterResponse> GetCustomGroupsWithFilters(ReviewerUser user, 
            GroupDataRangeQuery groupDataRangeQuery,
            bool usersCantSeeUnassignedViews)
        {
            return await this._groupData.GetCustomGroupsWithFilters(user, 
                groupDataRangeQuery,
                usersCantSeeUnassignedViews).ConfigureAwait(false);
        }

        /// <summary>
        /// The whole migration, including any check of whether it already ran, is delegated to the
        /// data layer.
        /// </summary>
        public async Task MigrateAnnotationsToBatchDocumentIfNotYetDone()
        {
            await this._groupData.MigrateAnnotationsToBatchDocumentIfNotYetDone().ConfigureAwait(false);
        }
    }
}
