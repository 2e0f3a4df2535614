/*
 * Filters group and custom group records from _elasticGroupData down to the ones a user may see
 * for a requested site. Each user-taking method loads the full set, checks whether the user is in
 * the "canmanageuserviews" role, then picks one branch on siteId. For role holders, "all" or empty
 * returns everything. "none" returns records without a site. Empty returns the user's sites, plus
 * unassigned records unless the flag hides them. Any other value returns that one site after an
 * access check.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Evritor.Reviewer.Data;
using Evritor.Reviewer.Data.ElasticSearch.DataModels;
using Evritor.Reviewer.Data.ElasticSearch.Interfaces;
using Evritor.Reviewer.Data.Interfaces;
using Evritor.Reviewer.Domain;
using Evritor.Reviewer.Domain.Queries;
using Microsoft.AspNetCore.Identity;
using System.Linq;
using AspNetCore.Identity.ElasticSearch;

namespace Evritor.Reviewer.Data
{
    public partial class GroupData : IGroupData
    {
        public async Task<IEnumerable<GroupRecord>> GetGroupRecordsFilteredByDateAndInstrument(ReviewerUser user, GroupDataRangeQuery query, bool usersCantSeeUnassignedViews)
        {
            // Kept in a local so the branch tests below read the same value as the other methods,
            // which take siteId directly.
            string siteId = query.SiteId;
            if (user == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            List<GroupRecord> groupRecords = new List<GroupRecord>();
            // Only groups with data between query.Start and query.End are loaded; all site and
            // search filtering happens in memory afterwards.
            var groups = await _elasticGroupData.GetGroupsWithDataInRange(query.Start, query.End).ConfigureAwait(false);
            // Holding this role lifts both the site membership check and the restriction on
            // unassigned records.
            bool isUserSystemAdmin = await _userManager.IsInRoleAsync(user, "canmanageuserviews").ConfigureAwait(false);
            // An empty siteId means "everything" only for role holders; for other users it falls
            // to the empty-siteId branch below and means "my sites".
            if ((siteId == "all" || string.IsNullOrEmpty(siteId)) && isUserSystemAdmin)
            {
                groupRecords = groups.ToList();
            }

            else if (siteId == "none" && (isUserSystemAdmin || !usersCantSeeUnassignedViews))
            {
                // If a user without the role asks for "none" while the flag is true, this branch
                // is skipped. "none" then reaches the last branch as an ordinary site id and
                // throws unless the user has a site with that id.
                groupRecords = groups.Where(x => string.IsNullOrEmpty(x.SiteId)).ToList();
            }

            else if (string.IsNullOrEmpty(siteId))
            {
                // With no sites on the user this list stays empty, so a true flag yields no
                // records and a false flag yields only the unassigned ones.
                List<string> sitesIds = new List<string>();
                if (user.Sites != null)
                    sitesIds = user.Sites.Select(x => x.Id).ToList();

                if (usersCantSeeUnassignedViews)
                {
                    groupRecords = groups.Where(x => sitesIds.Contains(x.SiteId)).ToList();
                }
                else
                {
                    // Unassigned records, with a null or empty SiteId, are included alongside the
                    // user's own sites.
                    groupRecords = groups.Where(x => string.IsNullOrEmpty(x.SiteId) || sitesIds.Contains(x.SiteId)).ToList();

                }
            }
            else
            {
                // Users without the role may only ask for a site listed in user.Sites; role
                // holders may ask for any site id.
                if (!isUserSystemAdmin && user.Sites.Any(x => x.Id == siteId) == false)
                {
                    throw new Exception("Invalid");
                }

                groupRecords = groups.Where(x => x.SiteId == siteId).ToList();
            }

            if (!string.IsNullOrEmpty(query.QuickSearch))
            {
                // The upper-cased text is written back into the caller's query object, so the
                // caller sees the changed value after this returns.
                query.QuickSearch = query.QuickSearch.ToUpperInvariant();
                // Matching is by substring on upper-cased values: "abc" becomes "ABC" and matches
                // a group named "Tabc1" through "TABC1". A null InstrumentName counts as no match
                // rather than being compared.
                groupRecords = groupRecords.Where(x =>
                                                x.GroupName.ToUpperInvariant().Contains(query.QuickSearch) ||
                                                x.InstrType.ToString().ToUpperInvariant().Contains(query.QuickSearch) ||
                                                (x.InstrumentName != null ? x.InstrumentName.ToUpperInvariant().Contains(query.QuickSearch) : false)

                ).ToList();
            }
            return groupRecords.ToList();
        }


        /// <summary>
        /// Uses the same site rules as the range method, but works on every group from GetGroups,
        /// with no date range and no quick search.
        /// </summary>
        public async Task<IEnumerable<GroupRecord>> GetGroupRecordsNoPointProps(ReviewerUser user, string siteId, bool usersCantSeeUnassignedViews)
        {
            if (user == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            List<GroupRecord> groupRecords = new List<GroupRecord>();
          var groups = await  _elasticGroupData.GetGroups().ConfigureAwait(false);
          bool isUserSystemAdmin = await _userManager.IsInRoleAsync(user, "canmanageuserviews").ConfigureAwait(false);
            if ((siteId == "all" || string.IsNullOrEmpty(siteId)) && isUserSystemAdmin)
            {
                groupRecords = groups.ToList();
            }

            else
            {
                // "none" is checked before the empty test, so a role holder asking for "none" gets
                // only the unassigned groups, not all of them.
                if (siteId == "none" && (isUserSystemAdmin || !usersCantSeeUnassignedViews))
                {
                    groupRecords = groups.Where(x => string.IsNullOrEmpty(x.SiteId)).ToList();
                }
                else if (string.IsNullOrEmpty(siteId))
                {
                   List<string> sitesIds = new List<string>();
                    if (user.Sites != null)
                        sitesIds = user.Sites.Select(x => x.Id).ToList();
                    if (usersCantSeeUnassignedViews)
                    {
                        groupRecords = groups.Where(x => sitesIds.Contains(x.SiteId)).ToList();
                    }
                    else
                    {
                        groupRecords = groups.Where(x => string.IsNullOrEmpty(x.SiteId) || sitesIds.Contains(x.SiteId)).ToList();
                    }
                }
                else
                {
                    if (!isUserSystemAdmin && user.Sites.Any(x => x.Id == siteId) == false)
                    {
                        throw new Exception("Invalid");
                    }

                    groupRecords = groups.Where(x => x.SiteId == siteId).ToList();
                }
            }

            return groupRecords;
        }

        /// <summary>
        /// The unassigned-views flag is read from user.UsersCantSeeUnassignedViews instead of a
        /// parameter. These awaits have no ConfigureAwait(false), so they resume on any captured
        /// context.
        /// </summary>
        public async Task<List<GroupRecord>> GetGroupRecords(ReviewerUser user, string siteId)
        {
            if (user == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            List<GroupRecord> groupRecords = new List<GroupRecord>();
            // The source here is GetGroupsWithData, without a date range.
            var groups = await _elasticGroupData.GetGroupsWithData();
            bool isUserSystemAdmin = await _userManager.IsInRoleAsync(user, "canmanageuserviews");
            if ((siteId == "all" || string.IsNullOrEmpty(siteId)) && isUserSystemAdmin)
            {
                groupRecords = groups.ToList();
            }

            else
            {
                if (siteId == "none" && (isUserSystemAdmin || !user.UsersCantSeeUnassignedViews))
                {
                    groupRecords = groups.Where(x => string.IsNullOrEmpty(x.SiteId)).ToList();
                }
                else if (string.IsNullOrEmpty(siteId))
                {
                    List<string> sitesIds = new List<string>();
                    if (user.Sites != null)
                        sitesIds = user.Sites.Select(x => x.Id).ToList();
                    if (user.UsersCantSeeUnassignedViews)
                    {
                        groupRecords = groups.Where(x => sitesIds.Contains(x.SiteId)).ToList();
                    }
                    else
                    {
                        groupRecords = groups.Where(x => string.IsNullOrEmpty(x.SiteId) || sitesIds.Contains(x.SiteId)).ToList();
                    }
                }
                else   
                {
                    if (!isUserSystemAdmin && user.Sites.Any(x => x.Id == siteId) == false)
                    {
                        throw new Exception("Invalid");
                    }

                    groupRecords = groups.Where(x => x.SiteId == siteId).ToList();
                }
            }

            return groupRecords;
        }


        /// <summary>
        /// Resolves the user by id and then applies the ReviewerUser overload; an id with no user
        /// gives null from FindByIdAsync, so the overload throws ArgumentNullException.
        /// </summary>
        public async Task<List<CustomGroupRecord>> GetCustomGroupRecords(string userId, string siteId, bool usersCantSeeUnassignedViews)
        {
            var user = await _userManager.FindByIdAsync(userId);
            return await GetCustomGroupRecords(user, siteId, usersCantSeeUnassignedViews);
        }

        public async Task<List<CustomGroupRecord>> GetCustomGroupRecords(ReviewerUser user, string siteId, bool usersCantSeeUnassignedViews)
        {
            if (user == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            List<CustomGroupRecord> cgroupRecords = new List<CustomGroupRecord>();
            // Custom groups follow the same four site branches as plain groups.
            var cgroups = await _elasticGroupData.GetCustomGroups().ConfigureAwait(false);
            bool isUserSystemAdmin = await _userManager.IsInRoleAsync(user, "canmanageuserviews").ConfigureAwait(false);
            if ((siteId == "all" || string.IsNullOrEmpty(siteId)) && isUserSystemAdmin)
            {
                cgroupRecords = cgroups.ToList();
            }

            else if (siteId == "none" && (isUserSystemAdmin || !usersCantSeeUnassignedViews))
            {
                cgroupRecords = cgroups.Where(x => string.IsNullOrEmpty(x.SiteId)).ToList();
            }
            else if (string.IsNullOrEmpty(siteId))
            {
                // Falls back to an empty list when the user has no sites, matching the sitesIds
                // handling in the group methods.
                List<string> siteList = user.Sites != null ? user.Sites.Select(x => x.Id).ToList() : new List<string>();
                if (usersCantSeeUnassignedViews)
                {
                    cgroupRecords = cgroups.Where(x => siteList.Contains(x.SiteId)).ToList();
                }
                else
                {
                    cgroupRecords = cgroups.Where(x => string.IsNullOrEmpty(x.SiteId) || siteList.Contains(x.SiteId)).ToList();

                }
            }
            else
            {
                // As with plain groups, a user without the role gets an exception for a site not
                // on their list instead of an empty result.
                if (!isUserSystemAdmin && user.Sites.Any(x => x.Id == siteId) == false)
                {
                    throw new Exception("Invalid");
                }
                cgroupRecords = cgroups.Where(x => x.SiteId == siteId).ToList();

            }

            return cgroupRecords;
        }


        /// <summary>
        /// Does no user or site filtering. It returns every custom group with at least one custom
        /// instrument whose GroupId equals groupId, for example to find which custom groups depend
        /// on a group.
        /// </summary>
        public async Task<List<CustomGroupRecord>> GetCustomGroupRecordsUsingASpecificGroup(string groupId)
        {
            var customgroups = await _elasticGroupData.GetCustomGroups().ConfigureAwait(false);
            return customgroups.Where(cg => cg.CustomInstruments.Any(i => i.GroupId == groupId)).ToList();
        }
    }
}
