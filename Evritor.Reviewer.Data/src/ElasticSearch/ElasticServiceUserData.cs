using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Elasticsearch.Net;
using Evritor.Reviewer.Common.EsMigration;
using Evritor.Reviewer.Data.ElasticSearch.DataModels;
using Evritor.Reviewer.Data.ElasticSearch.Interfaces;
using Evritor.Reviewer.Data.Interfaces;
using Nest;

namespace Evritor.Reviewer.Data.ElasticSearch
{
    /// <summary>
    /// Sort and filter service user information data in the elastic index
    /// </summary>
    public class ElasticServiceUserData : IElasticServiceUserData
    {
        private readonly int _maxElasticResults;
        private readonly string _metadataIndex;
        private readonly IElasticClient _elastic;
        private IDataConfiguration _dataConfiguration;

        /// <summary>
        /// Initializes a new instance of the <see cref="ElasticServiceUserData"/> class
        /// </summary>
        /// <param name="elastic">
        /// Elastic client for the GAMP5 Index
        /// </param>
        /// <param name="indexing">
        /// Elastic indexing information management
        /// </param>
        /// <param name="dataConfiguration">
        /// Data configuration for this organisation
        /// </param>
        public ElasticServiceUserData(IElasticClient elastic, IElasticIndexing indexing, IDataConfiguration dataConfiguration)
        {
            if (indexing == null)
            {
                throw new ArgumentNullException(nameof(indexing));
            }

            if (dataConfiguration == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            // The metadata index is fixed per organisation when the instance is built, so every
            // query in this class only sees that organisation's documents.
            _metadataIndex = indexing.GetMetadataIndex(dataConfiguration.OrganisationId);
            _elastic = elastic;
            _dataConfiguration = dataConfiguration;
            // Caps how many service users GetServiceUsers can return; any beyond this limit are
            // not listed.
            _maxElasticResults = dataConfiguration.MaxElasticResults;
        }

        /// <summary>
        /// Checks to see if the service user exists
        /// </summary>
        /// <param name="uId">
        /// The service username
        /// </param>
        /// <returns>
        /// True if the uid is found
        /// </returns>
        public async Task<bool> ServiceUserExists(string uId)
        {
            var serviceUserQuery = new ElasticSearchExtentions.ElasticQuery<ServiceUser>(query =>
            {
                return query.Term(serviceUser => serviceUser.UId, uId);
            });

            // Matches on the UId field, whereas GetServiceUserByUid matches on the document _id,
            // so the two agree only when a document's id equals its UId.
            return await _elastic.DocumentExists(_metadataIndex, serviceUserQuery).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets a service user by their uid
        /// </summary>
        /// <param name="uId">
        /// The service uid
        /// </param>
        /// <returns>
        /// A service user
        /// </returns>
        public async Task<ServiceUser> GetServiceUserByUid(string uId)
        {
            var serviceUserQuery = new ElasticSearchExtentions.ElasticQuery<ServiceUser>(query =>
            {
                // Looks up by the document _id rather than the UId field; CreateServiceUser and
                // UpdateServiceUser pass UId as the document id, which keeps the two lookups
                // aligned.
                return query.Term(t => t.Field("_id").Value(uId));
            });

            return (await _elastic.SearchAsync<ServiceUser>(searchDescriptor =>
                searchDescriptor.Index(_metadataIndex)
                .Query(x => x.Term(t => t.DocType, ESExtensions.GetDocType<ServiceUser>()) && serviceUserQuery(x))
                .Size(1))
            .ConfigureAwait(false))
            .Documents
            .FirstOrDefault();
        }

        /// <summary>
        /// Create the specified user in the service user collection
        /// </summary>
        /// <param name="serviceUser">
        /// The service user to create
        /// </param>
        public async Task CreateServiceUser(ServiceUser serviceUser)
        {
            if (serviceUser == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            // If a document with this id already exists it is updated in place, so calling create
            // twice leaves one document rather than two.
            if (await GetServiceUserByUid(serviceUser.UId).ConfigureAwait(false) != null)
            {
                await _elastic.UpdateDocument<ServiceUser>(serviceUser.UId, _metadataIndex, serviceUser).ConfigureAwait(false);
            }
            else
            {
                await _elastic.InsertDocument(_metadataIndex, serviceUser).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Delete a service user
        /// </summary>
        /// <param name="serviceUser">
        /// Service user to delete
        /// </param>
        public async Task DeleteServiceUser(ServiceUser serviceUser)
        {
            if (serviceUser == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            // Deleting a service user that is not found does nothing and does not throw.
            if (await GetServiceUserByUid(serviceUser.UId).ConfigureAwait(false) != null)
            {
                await _elastic.DeleteDocument(_metadataIndex, serviceUser).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Update a service user
        /// </summary>
        /// <param name="serviceUser">
        /// Service user to update
        /// </param>
        public async Task UpdateServiceUser(ServiceUser serviceUser)
        {
            if (serviceUser == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            // Unlike CreateServiceUser, this does not check that the document exists first.
            await _elastic.UpdateDocument<ServiceUser>(serviceUser.UId, _metadataIndex, serviceUser).ConfigureAwait(false);
        }

        /// <summary>
        /// Get a collection of service users
        /// </summary>
        /// <returns>
        /// An <see cref="IReadOnlyCollection{ServiceUser}"/>
        /// </returns>
        public async Task<IReadOnlyCollection<ServiceUser>> GetServiceUsers()
        {
            var serviceUserQuery = new ElasticSearchExtentions.ElasticQuery<ServiceUser>(query =>
            {
                // A "*" query string matches every document of this type, limited to
                // _maxElasticResults.
                return query.QueryString(qs => qs.Query("*"));
            });

            return await _elastic.SearchDocuments(_metadataIndex, serviceUserQuery, _maxElasticResults).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets the service users associated with the token
        /// </summary>
        /// <param name="token">
        /// The token query value
        /// </param>
        /// <returns>
        /// A <see cref="ServiceUser"/>
        /// </returns>
        public async Task<ServiceUser> GetServiceUsersByToken(string token)
        {
            var serviceUserQuery = new ElasticSearchExtentions.ElasticQuery<ServiceUser>(query =>
            {
                // A term query matches the token exactly, with no analysis; if several users share
                // a token, only the first hit is returned.
                return query.Term(p => p.Token, token);
            });

            return (await _elastic.SearchAsync<ServiceUser>(searchDescriptor =>
                searchDescriptor.Index(_metadataIndex)
                .Query(x => x.Term(t => t.DocType, ESExtensions.GetDocType<ServiceUser>()) && serviceUserQuery(x))
                .Size(1))
            .ConfigureAwait(false))
            .Documents
            .FirstOrDefault();
        }
    }
}
