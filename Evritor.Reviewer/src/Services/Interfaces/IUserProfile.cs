/*
 * Declares the user-profile contract: creating a profile, reading a profile or its view by user
 * id, and reading or writing per-user data, either as a typed class object or by a string key.
 */
using Evritor.Reviewer.Data;
using Evritor.Reviewer.Domain;
using System.Threading.Tasks;

namespace Evritor.Reviewer.Services.Interfaces
{
    public interface IUserProfile
    {
        Task CreateUserProfile(Domain.UserProfile userProfile);
        Task<UserProfileView> GetUserProfileView(string userId);
        Task<Domain.UserProfile> GetUserProfile(string userId);
        T GetUserData<T>(ReviewerUser user) where T : class;
        object GetUserData(ReviewerUser user, string key);
        Task SetUserdata<T>(ReviewerUser user, T data) where T : class;
        Task SetUserData(ReviewerUser user, string key, object data);
    }
}
