/*
 * Stores and reads user profile documents, each a user id plus a list of group ids, in the
 * organisation's metadata index, which the constructor resolves once from the organisation id.
 * GetUserProfile combines ASP.NET Core Identity data with Elasticsearch. A user in the
 * "canmanageuserviews" role gets the id of every group record. Any other user gets the stored
 * profile's groups merged with groups that match one of their sites or have no site.
 * UpdateUserProfile needs the Elasticsearch document id, which GetUserProfileDocumentId obtains
 * from the first hit of a term query on the user id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AspNetCore.Identity.ElasticSearch;
using Elasticsearch.Net;
using Evritor.Reviewer.Common.EsMigration;
using Evritor.Reviewer.Data.ElasticSearch.DataModels;
using Evritor.Reviewer.Data.ElasticSearch.Interfaces;
using Evritor.Reviewer.Data.Interfaces;
using Evritor.Reviewer.Domain;
using Newtonsoft.Json;
using Nest;

namespace Evritor.Reviewer.Data.ElasticSearch
{
    /// <summary>
    /// Sort and filter user profile data in the elastic index
    /// </summary>
    public class ElasticUserData : IElasticUserData
    {

        private readonly int _maxElasticResults;
        private readonly string _metadataIndex;
        private readonly IElasticClient _elastic;
        private readonly IDataConfiguration _dataConfiguration;
        private readonly Microsoft.AspNetCore.Identity.UserManager<ReviewerUser> _userManager;

        public ElasticUserData(IElasticClient elastic, IElasticIndexing indexing, IDataConfiguration dataConfiguration, Microsoft.AspNetCore.Identity.UserManager<ReviewerUser> userManager)
        {
            if (indexing == null)
            {
                throw new ArgumentNullException(nameof(indexing));
            }

            if (dataConfiguration == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            // The index is fixed for the lifetime of the instance, so every query and write below
            // targets this one organisation's metadata index.
            _metadataIndex = indexing.GetMetadataIndex(dataConfiguration.OrganisationId);
            _elastic = elastic;
            _dataConfiguration = dataConfiguration;
            _maxElasticResults = dataConfiguration.MaxElasticResults;
            _userManager = userManager;
        }

        public async Task<bool> UserProfileExists(string userId)
        {
            var userProfileQuery = new ElasticSearchExtentions.ElasticQuery<UserProfileData>(query =>
            {
                // An exact term match on UserId, so the stored value must equal the argument
                // exactly.
                return query.Term(userProfileData => userProfileData.UserId, userId);
            });

            return await _elastic.DocumentExists(_metadataIndex, userProfileQuery).ConfigureAwait(false);
        }

        // create a new user profile based on the info presented
        public async Task CreateUserProfile(UserProfileData userProfileData)
        {
            await _elastic.InsertDocument(_metadataIndex, userProfileData).ConfigureAwait(false);
        }

        /// <summary>
        /// Get the id of the elastic document within the search index with the specified userId
        /// </summary>
        /// <param name="userId">
        /// User id of target user profile data to update
        /// </param>
        /// <returns>
        /// Userprofile document id
        /// </returns>
        public async Task<string> GetUserProfileDocumentId(string userId)
        {
            var userProfileQuery = new ElasticSearchExtentions.ElasticQuery<UserProfileData>(query =>
            {
                return query.Term(userProfileData => userProfileData.UserId, userId);
            });

            var hit = await _elastic.RetrieveHit(_metadataIndex, userProfileQuery).ConfigureAwait(false);

            // An empty string means no profile document matched. This value is what
            // UpdateUserProfile takes as its document id.
            return hit == null ? string.Empty : hit.Id;
        }

        public async Task UpdateUserProfile(string userProfileDocumentId, UserProfile userProfile)
        {
            if (userProfile == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            // Only UserId and GroupIds are carried from the domain UserProfile into the stored
            // data model.
            var userProfileData = new UserProfileData
            {
                UserId = userProfile.UserId,
                GroupIds = userProfile.GroupIds
            };

            await _elastic.UpdateDocument<UserProfileData>(userProfileDocumentId, _metadataIndex, userProfileData).ConfigureAwait(false);
        }

        /// <summary>
        /// Get the details of the user profile with the specified user id
        /// </summary>
        /// <param name="userId">
        /// Id of user whose profile data is to be retrieved
        /// </param>
        public async Task<UserProfileData> GetUserProfile(string userId)
        {
            // An unknown user id returns null before any Elasticsearch query runs.
            var user = await _userManager.FindByIdAsync(userId).ConfigureAwait(false);

            if (user == null)
            {
                return null;
            }

            // The role check runs only when the user store supports roles. Otherwise every user
            // takes the site-based path below.
            if (_userManager.SupportsUserRole)
            {
                bool hasRole = await _userManager.IsInRoleAsync(user, "canmanageuserviews").ConfigureAwait(false);

                if (hasRole)
                {
                    // At most ElasticOptions.DefaultQuerySize group records come back, so any
                    // groups beyond that size are not in the list.
                    var groupSearch = await _elastic.SearchAsync<GroupRecord>(s =>
                    {
                        s.Query(q => q.Term(t => t.DocType, ESExtensions.GetDocType<GroupRecord>()));
                        s.Index(_metadataIndex);
                        s.Size(ElasticOptions.DefaultQuerySize);

                        return s;
                    }).ConfigureAwait(false);

                    // An invalid search response gives an empty group list for the role holder. It
                    // does not fall back to the stored profile.
                    if (groupSearch.IsValid)
                    {
                        var groupIds = groupSearch.Documents.Select(x => x.Id).ToList();

                        return new UserProfileData
                        {
                            UserId = userId,
                            GroupIds = groupIds
                        };
                    }

                    return new UserProfileData
                    {
                        UserId = userId,
                        GroupIds = new List<string>()
                    };
                }
            }

            var getProfileQuery = new ElasticSearchExtentions.ElasticQuery<UserProfileData>(query =>
            {
                return query.Term(userProfileData => userProfileData.UserId, userId);
            });

            // This may be null when no profile document exists. The site-based block below creates
            // one if needed.
            UserProfileData result = await _elastic.RetrieveDocument(_metadataIndex, getProfileQuery).ConfigureAwait(false);


            // Without sites, the stored profile, or the fallback at the end, is returned
            // unchanged.
            if (user.Sites != null)
            {
                var searchResult = await _elastic.SearchAsync<GroupRecord>(s =>
                {
                    s.Index(_metadataIndex);
                    s.Query(x => x.Term(t => t.DocType, ESExtensions.GetDocType<GroupRecord>()));
                    s.Size(ElasticOptions.DefaultQuerySize);

                    return s;
                }).ConfigureAwait(false);

                if (searchResult.IsValid)
                {
                    // A group is kept when its SiteId matches one of the user's sites or is null
                    // or empty. For example, with user sites {A} and groups G1 (site A), G2 (site
                    // B) and G3 (no site), G1 and G3 are added.
                    var groups = searchResult.Documents.Where(x => (user.Sites.Any(s => s.Id == x.SiteId) || string.IsNullOrEmpty(x.SiteId)));

                    if (result == null)
                    {
                        result = new UserProfileData
                        {
                            UserId = userId,
                            GroupIds = new List<string>()
                        };
                    }

                    foreach (var group in groups)
                    {
                        result.GroupIds.Add(group.Id);
                    }

                    // Distinct removes ids that were already stored in the profile and were added
                    // again from the site match.
                    result.GroupIds = result.GroupIds.Distinct().ToList();
                }
            }

            // When no profile is stored and the site merge did not run, the result holds only the
            // user id.
            return result ?? new UserProfileData { UserId = userId };
        }
    }
}
