/*
 * Declares creating, updating, deleting and listing service users, plus an existence check by uId.
 * It also looks up a single service user by uId, token or connection id. SetServiceUserServiceId
 * assigns a service id to the user with the given uId and returns a ServiceUser.
 */
using Evritor.Reviewer.Data.ElasticSearch.DataModels;
using ReviewerServices.Data.Models.ViewModels;

namespace Evritor.Reviewer.Services.Interfaces
{
    using ServiceUser = Evritor.Reviewer.Data.ElasticSearch.DataModels.ServiceUser;

    public interface IServiceUser
    {
        public Task CreateServiceUser(ServiceUser serviceUser);
        public Task DeleteServiceUser(ServiceUser serviceUser);
        public Task<IReadOnlyCollection<ServiceUser>> GetServiceUsers();
        public Task<bool> ServiceUserExists(string uId);
        public Task UpdateServiceUser(ServiceUser serviceUser);
        public Task<ServiceUser> GetServiceUserByUid(string uId);
        public Task<ServiceUser> GetServiceUserByToken(string token);
        public Task<ServiceUser> GetServiceUserByConnectionId(string connexionId);
        public Task<ServiceUser> SetServiceUserServiceId(string uId, string serviceId);
    }
}
