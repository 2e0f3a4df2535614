/*
 * Maps domain user profiles onto calls to the injected IElasticUserData store, which does all of
 * the reading and writing. Creating a profile copies only UserId and GroupIds into a new
 * UserProfileData document. Updating first looks up the stored document id, then passes the whole
 * domain profile.
 */
using Evritor.Reviewer.Data.ElasticSearch.DataModels;
using Evritor.Reviewer.Data.ElasticSearch.Interfaces;
using Evritor.Reviewer.Data.Interfaces;
using Evritor.Reviewer.Domain;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Evritor.Reviewer.Data
{
    public class UserData : IUserData
    {
        private readonly IElasticUserData _elasticUserData;

        public UserData(IElasticUserData elasticUserData)
        {
            _elasticUserData = elasticUserData;
        }
        #region User profile
        public async Task<bool> UserProfileExists(string userId)
        {
            return await _elasticUserData.UserProfileExists(userId).ConfigureAwait(false);
        }

        public async Task CreateUserProfile(UserProfile userProfile)
        {
            if (userProfile == null)
            {
                throw new ArgumentNullException("Missing argument");
            }
            var doc = new UserProfileData
            {
                UserId = userProfile.UserId,
                GroupIds = userProfile.GroupIds
            };
            await _elasticUserData.CreateUserProfile(doc).ConfigureAwait(false);
        }

        public async Task UpdateUserProfile(UserProfile userProfile)
        {
            if (userProfile == null)
            {
                throw new ArgumentNullException("Missing argument");
            }
            // The update is addressed by document id, not user id, so this lookup must come first;
            // what happens when no profile exists is left to the store.
            var documentId = await _elasticUserData.GetUserProfileDocumentId(userProfile.UserId).ConfigureAwait(false);
            await _elasticUserData.UpdateUserProfile(documentId, userProfile).ConfigureAwait(false);
        }

        public async Task<List<string>> GetGroupIdsOfUserProfile(string userId)
        {
            var userProfile = await _elasticUserData.GetUserProfile(userId).ConfigureAwait(false);
            // A user without a stored profile gets an empty list rather than null, so callers can
            // iterate the result without checking it.
            if (userProfile != null)
            {
                return userProfile.GroupIds;
            }
            else
            {
                return new List<string>();
            }
        }
        #endregion
    }
}
