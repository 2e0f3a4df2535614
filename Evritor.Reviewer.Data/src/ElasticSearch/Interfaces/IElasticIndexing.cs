/*
 * Declares the Elasticsearch index management contract: existence, creation, deletion, and open,
 * close and backup by uuid. It also derives per-organization index names and reports node and size
 * statistics. Synchronous and awaitable methods are mixed, so callers must check each signature.
 */
using Evritor.Reviewer.Data.ElasticSearch.DataModels;
using Evritor.Reviewer.Domain;
using Nest;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Evritor.Reviewer.Data.ElasticSearch.Interfaces
{
    public interface IElasticIndexing
    {
        bool IndexExists(string indexName);

        void DeleteIndex(string indexName);

        Task DeleteIndexAsync(string indexName);

        void InitializeIndex(string indexName);

        string GetMetadataIndex(int organizationId);

        string GetTimeSeriesReadIndex(int organizationId);

        /// <summary>
        /// Unlike the read index, the write index name also depends on a timestamp, so writes for
        /// different times can target different indices.
        /// </summary>
        string GetTimeSeriesWriteIndex(int organizationId, DateTimeOffset timestamp);

        /// <summary>
        /// forceUpdate requests fresh size statistics instead of any held values.
        /// </summary>
        ElasticStats GetElasticSizeStats(bool forceUpdate);

        Task<bool> DatabaseInit();

        Task<bool> DeleteGroup(string groupId);

        Task<List<int>> IndexYearList();
        /// <summary>
        /// A null year, the default, applies no year filter.
        /// </summary>
        Task<List<ElasticIndice>> IndexList(int? year = null);
        Task<bool> IndexClose(string uuid);
        Task<bool> IndexOpen(string uuid);
        Task<bool> IndexBackup(string uuid);

        Task<NodesStatsResponse> NodeStats();

        List<ElasticsearchStats> NodeStatsHistory(DateTime start, DateTime end);
    }
}
