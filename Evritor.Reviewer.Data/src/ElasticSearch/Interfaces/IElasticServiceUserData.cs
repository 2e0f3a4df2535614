/*
 * Declares the asynchronous store contract for service-user records: existence check, create,
 * update, delete, list, and lookup by uid or by token.
 */
using Evritor.Reviewer.Data.ElasticSearch.DataModels;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Evritor.Reviewer.Data.ElasticSearch.Interfaces
{
    public interface IElasticServiceUserData
    {
        Task<bool> ServiceUserExists(string uId);

        Task CreateServiceUser(ServiceUser serviceUser);

        Task DeleteServiceUser(ServiceUser serviceUser);

        Task UpdateServiceUser(ServiceUser serviceUser);

        Task<IReadOnlyCollection<ServiceUser>> GetServiceUsers();

        Task<ServiceUser> GetServiceUserByUid(string uId);

        Task<ServiceUser> GetServiceUsersByToken(string token);
    }
}
