/*
 * Stores and queries channel property records in one organisation's metadata index through the
 * Elasticsearch client. Each query builds a term or match filter and hands it to the shared
 * search, retrieve, insert, update and delete extensions, always against the same index.
 * Group-wide reads go through a de-duplication pass that keeps one record per channel type and
 * number, prefers records that carry a ParentGroupId, and deletes the parentless one it replaces
 * from the index.
 */
using Nest;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evritor.Data.Uhh;
using Evritor.Reviewer.Data.ElasticSearch.DataModels;
using Evritor.Reviewer.Data.ElasticSearch.Interfaces;
using Evritor.Reviewer.Data.Interfaces;
using Evritor.Reviewer.Domain;
using static Evritor.Reviewer.Data.ElasticSearch.ElasticSearchExtentions;

namespace Evritor.Reviewer.Data.ElasticSearch
{
    /// <summary>
    /// Read and write access to ChannelPropertiesRecord documents, with the index name and result
    /// cap fixed at construction.
    /// </summary>
    public class ElasticChannelPropertiesData : IElasticChannelPropertiesData
    {
        private readonly IElasticClient _elastic;
        /// <summary>
        /// Resolved once from the configured OrganisationId, so every operation of this instance
        /// targets that organisation's metadata index.
        /// </summary>
        private readonly string _metadataIndex;
        /// <summary>
        /// Passed as the result limit to every multi-document search here.
        /// </summary>
        private readonly int _maxElasticResults;

        public ElasticChannelPropertiesData(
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
            // GetMetadataIndex is called only after both checks pass, because dataConfiguration is
            // dereferenced here.
            _metadataIndex = indexing.GetMetadataIndex(dataConfiguration.OrganisationId);
            _maxElasticResults = dataConfiguration.MaxElasticResults;
        }

        public async Task<List<ChannelPropertiesRecord>> GetAllChannelPropertiesByGroupId(string groupId, string customGroupId)
        {
            // A null customGroupId reads records by GroupId alone; otherwise records are matched
            // whose GroupId is the custom group and whose ParentGroupId matches groupId.
            if (customGroupId == null)
            {
                var response =  await _elastic.SearchDocuments<ChannelPropertiesRecord>(_metadataIndex,
                new ElasticQuery<ChannelPropertiesRecord>(query => query
                    .Term(pointPropertiesRecord => pointPropertiesRecord.GroupId, groupId)), _maxElasticResults).ConfigureAwait(false);
                return CleanUpChannelPropertiesFromOldType(response);
            }

            var elasticQuery = new ElasticQuery<ChannelPropertiesRecord>(query =>
                    query.Term(pointPropertiesRecord => pointPropertiesRecord.GroupId, customGroupId) && query.Match(m => m.Field(f => f.ParentGroupId).Query(groupId)));
            var channelsAndCustomChannels = await _elastic.SearchDocuments<ChannelPropertiesRecord>(_metadataIndex, elasticQuery, _maxElasticResults).ConfigureAwait(false);
            return CleanUpChannelPropertiesFromOldType(channelsAndCustomChannels);
        }

        /// <summary>
        /// pointProperties must not be null, since its ParentGroupId is read straight away.
        /// </summary>
        public async Task<ChannelPropertiesRecord> GetSingleChannelPropertiesByChannelId(PointProperties pointProperties)
        {
            // Null or empty ParentGroupId means a plain channel, matched on GroupId, channel type
            // and ChanNo; otherwise ParentGroupId must also match.
            if (string.IsNullOrEmpty(pointProperties.ParentGroupId))
            {
                var query = new ElasticQuery<ChannelPropertiesRecord>(querys =>
                    querys.Term(pointPropertiesRecord => pointPropertiesRecord.GroupId, pointProperties.GroupId) && querys.Term(pointPropertiesRecord => pointPropertiesRecord.ChannelHeaderType, pointProperties.ChannelType) && querys.Term(pointPropertiesRecord => pointPropertiesRecord.ChanNo, pointProperties.ChanNo));
                return await _elastic.RetrieveDocument<ChannelPropertiesRecord>(_metadataIndex, query).ConfigureAwait(false);
            }
            else
            {
                var query = new ElasticQuery<ChannelPropertiesRecord>(querys =>
                    querys.Term(pointPropertiesRecord => pointPropertiesRecord.GroupId, pointProperties.GroupId) && querys.Match(m => m.Field(f => f.ParentGroupId).Query(pointProperties.ParentGroupId)) && querys.Term(pointPropertiesRecord => pointPropertiesRecord.ChannelHeaderType, pointProperties.ChannelType) && querys.Term(pointPropertiesRecord => pointPropertiesRecord.ChanNo, pointProperties.ChanNo));
                return await _elastic.RetrieveDocument<ChannelPropertiesRecord>(_metadataIndex, query).ConfigureAwait(false);
            }
        }

        public async Task CreateChannelProperties(ChannelPropertiesRecord channelProperties)
        {
            await _elastic.InsertDocument(_metadataIndex, channelProperties).ConfigureAwait(false);
        }

        public async Task UpdateChannelProperties(ChannelPropertiesRecord channelProperties)
        {
            if (channelProperties == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            // The record's own Id selects the document to overwrite.
            await _elastic.UpdateDocument<ChannelPropertiesRecord>(channelProperties.Id, _metadataIndex, channelProperties).ConfigureAwait(false);
        }

        public async Task DeleteChannelProperties(ChannelPropertiesRecord channelProperties)
        {
            if (channelProperties == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            await _elastic.DeleteDocument(_metadataIndex, channelProperties).ConfigureAwait(false);
        }

        /// <summary>
        /// Keeps the first record for each pair of ChannelHeaderType and ChanNo. A later duplicate
        /// only replaces it when the duplicate has a ParentGroupId and the kept one has none.
        /// Example: A(type X, chan 1, no parent) then B(X, 1, parent "g") gives [B], and A is
        /// deleted from the index. If both have parents, or the later one has none, the first
        /// stays. An empty response gives an empty list.
        /// </summary>
        private List<ChannelPropertiesRecord> CleanUpChannelPropertiesFromOldType(IReadOnlyCollection<ChannelPropertiesRecord> response)
        {
            List<ChannelPropertiesRecord> cleanedupChannelPropertiesRecords = new List<ChannelPropertiesRecord>();

            foreach (var cpr in response)
            {
                if (!cleanedupChannelPropertiesRecords.Any(p => p.ChannelHeaderType == cpr.ChannelHeaderType && p.ChanNo == cpr.ChanNo))
                {
                    cleanedupChannelPropertiesRecords.Add(cpr);
                }
                else if (cpr.ParentGroupId != null)
                {
                    // The list never holds two records with the same key, because adds happen only
                    // when none exists or right after removing it. SingleOrDefault therefore finds
                    // at most one.
                    var recordThatExist = cleanedupChannelPropertiesRecords.SingleOrDefault(p => p.ChannelHeaderType == cpr.ChannelHeaderType && p.ChanNo == cpr.ChanNo);

                    if (recordThatExist != null && recordThatExist.ParentGroupId == null)
                    {
                        cleanedupChannelPropertiesRecords.Remove(recordThatExist);
                        // Also removes the superseded parentless record from the index, not only
                        // from the returned list.
                        DeleteChannelProperties(recordThatExist);
                        cleanedupChannelPropertiesRecords.Add(cpr);
                    }
                }
            }

            return cleanedupChannelPropertiesRecords;
        }
    }
}
