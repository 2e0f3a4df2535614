/*
 * Declares the asynchronous store contract for user profiles. Creation takes UserProfileData,
 * while updates take a UserProfile plus the document id from GetUserProfileDocumentId.
 */
using Evritor.Reviewer.Data.ElasticSearch.DataModels;
using System.Threading.Tasks;
using Evritor.Reviewer.Domain;

namespace Evritor.Reviewer.Data.ElasticSearch.Interfaces
{
    public interface IElasticUserData
    {
        Task<bool> UserProfileExists(string userId);

        Task CreateUserProfile(UserProfileData userProfileData);

        Task<string> GetUserProfileDocumentId(string userId);

        Task UpdateUserProfile(string userProfileDocumentId, UserProfile userProfile);

        Task<UserProfileData> GetUserProfile(string userId);
    }
}
