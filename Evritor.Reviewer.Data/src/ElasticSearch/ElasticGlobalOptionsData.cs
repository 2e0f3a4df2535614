/*
 * Keeps one global options document in the organisation's metadata index. The getter searches for
 * documents of the global options type and returns the one with the highest Elasticsearch version.
 * The setter timestamps the options, uses the getter to find the stored document, and updates it
 * by Id or inserts a new one when none exists.
 */
using Evritor.Reviewer.Common.EsMigration;
using Evritor.Reviewer.Data.ElasticSearch.DataModels;
using Evritor.Reviewer.Data.ElasticSearch.Interfaces;
using Evritor.Reviewer.Data.Interfaces;
using Nest;
using System;
using System.Linq;
using System.Threading.Tasks;

using AspNetCore.Identity.ElasticSearch;

namespace Evritor.Reviewer.Data.ElasticSearch
{
    using GlobalOptions = Evritor.Reviewer.Data.ElasticSearch.DataModels.GlobalOptions;

    public class ElasticGlobalOptionsData : IElasticGlobalOptionsData
    {
        private readonly int _maxElasticResults;
        private readonly IElasticClient _elastic;
        private string _metadataIndex;

        public ElasticGlobalOptionsData(
            IElasticClient elastic,
            IElasticIndexing indexing,
            IDataConfiguration dataConfiguration)
        {
            if (indexing == null)
            {
                throw new ArgumentNullException(nameof(indexing));
            }

            if (dataConfiguration == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            _elastic = elastic;
            // The index is fixed per organisation when the instance is built.
            _metadataIndex = indexing.GetMetadataIndex(dataConfiguration.OrganisationId);
            _maxElasticResults = dataConfiguration.MaxElasticResults;
        }

        public async Task<GlobalOptions> GetGlobalOptions()
        {
            // The query asks for document versions and sorts by TimeStamp, newest first, capped at
            // DefaultQuerySize hits.
            var response = await _elastic.SearchAsync<GlobalOptions>(r => r.Index(_metadataIndex).Query(q => q.Term(t => t.DocType, ElasticOptions.GlobalOptions)).Version(true)
                .Sort(sort => sort.Descending(i => i.TimeStamp))
                .Take(ElasticOptions.DefaultQuerySize)).ConfigureAwait(false);

            if (response.IsValid && response.Hits.Count > 0)
            {
                // The final pick is by Version, not TimeStamp. OrderByDescending is stable, so
                // hits with equal versions keep their newest-first order.
                var hit = response.Hits.OrderByDescending(x => x.Version).First();
                // The document Id from the hit is copied onto the source, which SetGlobalOptions
                // relies on to update the right document.
                hit.Source.Id = hit.Id;
                return hit.Source;
            }

            // Null covers both an invalid response and no stored options.
            return null;
        }

        public async Task SetGlobalOptions(GlobalOptions globalOptions)
        {
            if (globalOptions == null)
            {
                throw new ArgumentNullException("Missing argument");
            }
            // The stamp is set before saving so later reads sort this copy as the newest.
            globalOptions.TimeStamp = DateTime.Now.ToUniversalTime();
            var response = await GetGlobalOptions();

            if (response == null)
            {
                await _elastic.InsertDocument(_metadataIndex, globalOptions).ConfigureAwait(false);
            }
            else
            {
                // Overwrites the existing document by its Id, so repeated saves keep a single
                // global options document.
                await _elastic.UpdateDocument<GlobalOptions>(response.Id, _metadataIndex, globalOptions).ConfigureAwait(false);
            }
        }
    }
}
