/*
 * Reads and writes the OPC UA configuration as a document in the organisation's metadata index,
 * whose name is resolved once in the constructor from the configured organisation id.
 * GetOpcUaConfig fetches it with a match-all query. SetOpcUaConfig works as an upsert: it looks up
 * the id of an existing config document, then inserts or updates.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Evritor.Reviewer.Common.EsMigration;
using Evritor.Reviewer.Data.ElasticSearch.DataModels;
using Evritor.Reviewer.Data.ElasticSearch.Interfaces;
using Evritor.Reviewer.Data.Interfaces;

using Nest;
using static Evritor.Reviewer.Data.ElasticSearch.ElasticSearchExtentions;

namespace Evritor.Reviewer.Data.ElasticSearch;

public class ElasticOpcUaConfigData : IElasticOpcUaConfigData
{
    private readonly int _maxElasticResults;

    private IElasticClient _elastic;

    private string _metadataIndex;

    public ElasticOpcUaConfigData(IElasticClient elastic, IElasticIndexing indexing, IDataConfiguration dataConfiguration)
    {
        if (indexing == null)
            throw new ArgumentNullException(nameof(indexing));

        if (dataConfiguration == null)
            throw new ArgumentNullException("Missing argument");

        _elastic = elastic;

        _metadataIndex = indexing.GetMetadataIndex(dataConfiguration.OrganisationId);

        _maxElasticResults = dataConfiguration.MaxElasticResults;
    }

    public async Task<OpcUaConfig> GetOpcUaConfig()
    {
        ElasticQuery<OpcUaConfig> opcUaConfigQuery = query => query.MatchAll();

        return await _elastic.RetrieveDocument(_metadataIndex, opcUaConfigQuery)
            .ConfigureAwait(false);
    }

    public async Task SetOpcUaConfig(OpcUaConfig opcUaConfig)
    {
        if (opcUaConfig == null)
            throw new ArgumentNullException("Missing argument");

        ElasticQuery<OpcUaConfig> opcUaConfigQuery = query => query.MatchAll();

        // Asks for at most one hit whose DocType term equals OpcUaConfig's doc type, and keeps
        // only that hit's document id; indexName ends up null when there is no hit.
        var indexName = (await _elastic
            .SearchAsync<OpcUaConfig>(s =>
                s.Index(_metadataIndex).Query(x => x.Term(t => t.DocType, ESExtensions.GetDocType<OpcUaConfig>()) && opcUaConfigQuery(x)).Size(1))
            .ConfigureAwait(false)).Hits.FirstOrDefault()?.Id;

        // With no existing document a new one is inserted; otherwise the first hit found is
        // updated by its id with the whole config.
        if (string.IsNullOrEmpty(indexName))
            await _elastic.InsertDocument(_metadataIndex, opcUaConfig).ConfigureAwait(false);
        else
            await _elastic.UpdateDocument<OpcUaConfig>(indexName, _metadataIndex, opcUaConfig).ConfigureAwait(false);
    }
}
