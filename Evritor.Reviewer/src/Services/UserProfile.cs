using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evritor.Reviewer.Data;
using Evritor.Reviewer.Data.Interfaces;
using Evritor.Reviewer.Domain;
using Evritor.Reviewer.Services.Interfaces;
using Microsoft.AspNetCore.Identity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Evritor.Reviewer.Services
{
    /// <summary>
    /// A user's profile: the groups the user has picked, kept in the profile document, and the
    /// user's own data (view settings and the like), kept by key in the user's record.
    /// </summary>
    public class UserProfile : IUserProfile
    {
        private readonly IUserData _userData;
        private readonly IGroups _groups;
        private readonly UserManager<ReviewerUser> _userManager;

        public UserProfile(IUserData userData, IGroups groups, UserManager<ReviewerUser> userManager)
        {
            _userData = userData;
            _groups = groups;
            _userManager = userManager;
        }

        /// <summary>
        /// Saves the profile: a user who has one already gets it replaced, so callers use this for
        /// changes as well.
        /// </summary>
        public async Task CreateUserProfile(Domain.UserProfile userProfile)
        {
            if (userProfile == null)
            {
                throw new ArgumentNullException(nameof(userProfile));
            }

            if (await _userData.UserProfileExists(userProfile.UserId).ConfigureAwait(false))
            {
                await _userData.UpdateUserProfile(userProfile).ConfigureAwait(false);
            }
            else
            {
                await _userData.CreateUserProfile(userProfile).ConfigureAwait(false);
            }
        }

        public async Task<Domain.UserProfile> GetUserProfile(string userId)
        {
            var groupIds = await _userData.GetGroupIdsOfUserProfile(userId).ConfigureAwait(false);
            return new Domain.UserProfile
            {
                UserId = userId,
                GroupIds = groupIds ?? new List<string>()
            };
        }

        /// <summary>
        /// Lists every group, each marked as selected when the user's profile holds it.
        /// </summary>
        public async Task<UserProfileView> GetUserProfileView(string userId)
        {
            var groupIds = await _userData.GetGroupIdsOfUserProfile(userId).ConfigureAwait(false) ?? new List<string>();
            var groups = await _groups.GetGroups().ConfigureAwait(false) ?? new List<Group>();

            var view = new UserProfileView { UserId = userId };
            view.GroupsProfileView.AddRange(groups.Select(group => new GroupUserProfileView
            {
                GroupId = group.GroupId,
                GroupName = group.GroupName,
                InstrumentName = group.Instrument?.InstrumentName,
                Selected = groupIds.Contains(group.GroupId)
            }));

            return view;
        }

        /// <summary>
        /// The entry stored under the full name of T. A value read back from the store is no
        /// longer a T, so it is converted through its JSON form.
        /// </summary>
        public T GetUserData<T>(ReviewerUser user) where T : class
        {
            var data = GetUserData(user, typeof(T).FullName);
            if (data == null || data is T)
            {
                return (T)data;
            }

            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(data));
        }

        /// <summary>
        /// Null when the user has no entry under the key.
        /// </summary>
        public object GetUserData(ReviewerUser user, string key)
        {
            if (user?.UserData == null || key == null)
            {
                return null;
            }

            return user.UserData.TryGetValue(key, out var data) ? data : null;
        }

        public async Task SetUserdata<T>(ReviewerUser user, T data) where T : class
        {
            await SetUserData(user, typeof(T).FullName, data).ConfigureAwait(false);
        }

        /// <summary>
        /// Stores the entry in the user's record, replacing any entry under the same key.
        /// </summary>
        public async Task SetUserData(ReviewerUser user, string key, object data)
        {
            if (user == null || key == null)
            {
                throw new ArgumentNullException(user == null ? nameof(user) : nameof(key));
            }

            user.UserData ??= new Dictionary<string, object>();
            user.UserData[key] = ToStored(data);
            await _userManager.UpdateAsync(user).ConfigureAwait(false);
        }

        /// <summary>
        /// JSON from a request (JObject, JArray, JValue) as the dictionaries, lists and values the
        /// store writes as JSON; the store's serializer does not know the JSON.NET types.
        /// </summary>
        private static object ToStored(object data)
        {
            return data switch
            {
                JObject o => o.Properties().ToDictionary(p => p.Name, p => ToStored(p.Value)),
                JArray a => a.Select(ToStored).ToList(),
                JValue v => v.Value,
                _ => data
            };
        }
    }
}
