/*
 * Manages service-user records by passing each call on to an Elasticsearch-backed data store.
 * Every await uses ConfigureAwait(false), so continuations do not return to the caller's context.
 * Two methods add logic of their own. One finds a user from a hub connection id through PrintHub.
 * The other binds a service id to a user and removes the other users that hold that service id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evritor.Reviewer.Data.ElasticSearch.Interfaces;
using Evritor.Reviewer.Services.Hubs;
using Evritor.Reviewer.Services.Interfaces;

namespace Evritor.Reviewer.Services
{
    public class ServiceUser : IServiceUser
    {
        readonly IElasticServiceUserData _serviceUserData;
        public ServiceUser(IElasticServiceUserData serviceUserData)
        {
            _serviceUserData = serviceUserData;
        }
        public async Task<bool> ServiceUserExists(string uId) =>
            await _serviceUserData.ServiceUserExists(uId).ConfigureAwait(false);

        public async Task CreateServiceUser(Data.ElasticSearch.DataModels.ServiceUser serviceUser) =>
            await _serviceUserData.CreateServiceUser(serviceUser).ConfigureAwait(false);

        public async Task DeleteServiceUser(Data.ElasticSearch.DataModels.ServiceUser serviceUser) =>
            await _serviceUserData.DeleteServiceUser(serviceUser).ConfigureAwait(false);

        public async Task<IReadOnlyCollection<Data.ElasticSearch.DataModels.ServiceUser>> GetServiceUsers() =>
            await _serviceUserData.GetServiceUsers().ConfigureAwait(false);

        public async Task UpdateServiceUser(Data.ElasticSearch.DataModels.ServiceUser serviceUser) =>
            await _serviceUserData.UpdateServiceUser(serviceUser).ConfigureAwait(false);

        public async Task<Data.ElasticSearch.DataModels.ServiceUser> GetServiceUserByUid(string uId)=>
             await _serviceUserData.GetServiceUserByUid(uId).ConfigureAwait(false);

        public async Task<Data.ElasticSearch.DataModels.ServiceUser> GetServiceUserByToken(string token)=>
            await _serviceUserData.GetServiceUsersByToken(token).ConfigureAwait(false);

        /// <summary>
        /// Maps the connection id to a uid through PrintHub, then looks up the user by that uid.
        /// </summary>
        public async Task<Data.ElasticSearch.DataModels.ServiceUser> GetServiceUserByConnectionId(string connexionId)
        {
            var uId = PrintHub.GetUId(connexionId);

            return await _serviceUserData.GetServiceUserByUid(uId).ConfigureAwait(false);
        }

        public async Task<Data.ElasticSearch.DataModels.ServiceUser> SetServiceUserServiceId(string uId, string serviceId)
        {
            // The user is loaded, changed and saved before the scan, so the stored record already
            // carries the new service id.
            var serviceUser = await GetServiceUserByUid(uId).ConfigureAwait(false);
            serviceUser.ServicesId = serviceId;
            await UpdateServiceUser(serviceUser).ConfigureAwait(false);

            // Every user is fetched and filtered in memory. The updated user is left out by its
            // uid, so it survives the deletions even though it now matches the service id.
            var users = await GetServiceUsers().ConfigureAwait(false);


            // ToList builds the list of matches before any deletion starts. For example, with
            // A(s1), B(s1) and C(s2), binding C to s1 deletes A and B.
            foreach (var user in users.Where(x => x.UId != uId && x.ServicesId == serviceId).ToList())
            {
                await DeleteServiceUser(user).ConfigureAwait(false);
            }

            // Returns the updated in-memory object rather than reloading it from the store.
            return serviceUser;
        }
    }
}
