/*
 * Declares asynchronous user profile operations: an existence check, create and update, and a
 * lookup of the group ids tied to a profile by user id.
 */
using Evritor.Reviewer.Domain;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Evritor.Reviewer.Data.Interfaces
{
    public interface IUserData
    {
        Task<bool> UserProfileExists(string userId);
        Task CreateUserProfile(UserProfile userProfile);
        Task UpdateUserProfile(UserProfile userProfile);
        Task<List<string>> GetGroupIdsOfUserProfile(string userId);
    }
}
