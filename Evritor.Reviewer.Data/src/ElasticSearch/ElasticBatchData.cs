/*
 * Reads and writes batch records in one organisation's Elasticsearch metadata index through the
 * NEST client and the shared query and sort helpers. The constructor works out the index name and
 * a result cap once, and every method then builds a term or date-range query over fields such as
 * GroupId, StartTime, EndTime and Completed. Lookups return a single batch, its id or name, or a
 * collection. Update methods send either a small body holding only the fields being changed or a
 * whole Batch for a given document id.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Evritor.Reviewer.Common.EsMigration;
using Evritor.Reviewer.Data.ElasticSearch.DataModels;
using Evritor.Reviewer.Data.ElasticSearch.Interfaces;
using Evritor.Reviewer.Data.Interfaces;
using Nest;
using static Evritor.Reviewer.Data.ElasticSearch.ElasticSearchExtentions;

namespace Evritor.Reviewer.Data.ElasticSearch
{
    public class ElasticBatchData : IElasticBatchData
    {
        /// <summary>
        /// Client used by every method; only indexing and dataConfiguration are checked for null.
        /// </summary>
        private readonly IElasticClient _elastic;
        /// <summary>
        /// Index name resolved once from the organisation id, so one instance always reads and
        /// writes the same organisation's index.
        /// </summary>
        private readonly string _metadataIndex;
        /// <summary>
        /// Size cap passed to GetAllBatches and to both time-window GetBatches overloads.
        /// </summary>
        private readonly int _maxElasticResults;

        public ElasticBatchData(IElasticClient elastic, IElasticIndexing indexing, IDataConfiguration dataConfiguration)
        {
            if (indexing == null)
                throw new ArgumentNullException(nameof(indexing));

            if (dataConfiguration == null)
                throw new ArgumentNullException("Missing argument");

            _elastic = elastic;
            _metadataIndex = indexing.GetMetadataIndex(dataConfiguration.OrganisationId);
            _maxElasticResults = dataConfiguration.MaxElasticResults;
        }

        /// <summary>
        /// Matches on exact GroupId and StartTime terms; unlike
        /// GetSingleBatchByGroupIdAndStartDate, it does not copy the hit id onto the returned
        /// batch.
        /// </summary>
        public async Task<Batch> GetBatch(string groupId, DateTime startTime)
        {
            var query = new ElasticQuery<Batch>(query => 
               query.Term(batchRecord => batchRecord.GroupId, groupId) &&
               query.Term(batchRecord => batchRecord.StartTime, startTime)
            );
            
            return await _elastic.RetrieveDocument(_metadataIndex, query).ConfigureAwait(false);
        }

        /// <summary>
        /// Finds batches whose run covers the date, with inclusive bounds: StartTime &lt;= date
        /// &lt;= EndTime. For example, 11:00 matches a 10:00–12:00 batch and also a batch that ends
        /// at exactly 11:00.
        /// </summary>
        public async Task<List<Batch>> GetBatchByGroupIdAndSurroundingDate(string groupId, DateTime date)
        {
            var query = new ElasticQuery<Batch>(query =>
                query.Term(batchRecord => batchRecord.GroupId, groupId) &&
                query.DateRange(i => i.Field(a => a.StartTime).LessThanOrEquals(date)) &&
                query.DateRange(i => i.Field(a => a.EndTime).GreaterThanOrEquals(date))
            );

            var hits = await _elastic.RetrieveHits(_metadataIndex, query).ConfigureAwait(false);

            var batches = new List<Batch>();
            foreach (var hit in hits)
            {
                // Source is the stored document body, so the Elasticsearch _id is copied onto it
                // to give callers the id of each batch.
                hit.Source.Id = hit.Id;
                batches.Add(hit.Source);
            }

            return batches;
        }

        /// <summary>
        /// Same exact-match query as GetBatch(groupId, startTime), but it sets Id on each hit and
        /// returns the first one, or null when there are no hits.
        /// </summary>
        public async Task<Batch> GetSingleBatchByGroupIdAndStartDate(string groupId, DateTime startTime)
        {
            var query = new ElasticQuery<Batch>( query =>
                query.Term(batchRecord => batchRecord.GroupId, groupId) &&
                query.Term(batchRecord => batchRecord.StartTime, startTime)
            );

            var hits = await _elastic.RetrieveHits(_metadataIndex, query).ConfigureAwait(false);

            var batches = new List<Batch>();
            foreach (var hit in hits)
            {
                hit.Source.Id = hit.Id;
                batches.Add(hit.Source);
            }

            return batches.FirstOrDefault();
        }

        public async Task<Batch> GetBatch(string batchId)
        {
            // Matches the document id through the "_id" metadata field, given by name rather than
            // by a Batch property.
            var query = new ElasticQuery<Batch>(query => query.Term(t => t.Field("_id").Value(batchId)));
            return await _elastic.RetrieveDocument(_metadataIndex, query).ConfigureAwait(false);
        }

        public async Task<ISearchResponse<Batch>> GetAllBatches()
        {
            return await _elastic.SearchAsync<Batch>(s =>
            {
                // Keeps only documents whose DocType term equals the doc type reported for Batch.
                s.Query(q => q.Term(t => t.DocType, ESExtensions.GetDocType<Batch>()));
                s.Index(_metadataIndex);
                // Sorts oldest first and returns at most _maxElasticResults hits; the raw search
                // response is returned to the caller as it is.
                s.Sort(x => x.Ascending(z => z.StartTime));
                s.Size(_maxElasticResults);
                return s;
            }).ConfigureAwait(false);
        }

        public async Task<string> GetBatchId(string groupId, DateTimeOffset startTime)
        {
            var query = new ElasticQuery<Batch>(query => 
                query.Term(batchRecord => batchRecord.GroupId, groupId) &&
                query.Term(batchRecord => batchRecord.StartTime, startTime.DateTime)
            );

            var hit = await _elastic.RetrieveHit(_metadataIndex, query).ConfigureAwait(false);

            // Returns an empty string rather than null when no batch matches.
            return hit == null ? string.Empty : hit.Id;
        }

        public async Task<string> GetBatchName(string groupId, DateTimeOffset startTime, DateTimeOffset endTime)
        {
            // All three terms must match exactly, so the batch name is only found when both start
            // and end equal the stored values.
            var query = new ElasticQuery<Batch>(query =>
                query.Term(batchRecord => batchRecord.GroupId, groupId) &&
                query.Term(batchRecord => batchRecord.StartTime, startTime.DateTime) &&
                query.Term(batchRecord => batchRecord.EndTime, endTime.DateTime)
            );

            var hit = await _elastic.RetrieveHit(_metadataIndex, query).ConfigureAwait(false);

            return hit == null ? string.Empty : hit.Source.BatchName;
        }


        public async Task UpdateBatchStop(string batchId, PartialBatchStop partialBatchStop)
        {
            if (partialBatchStop == null)
                throw new ArgumentNullException("Missing argument");
        
            // Only these stop-related fields go into the update body; other Batch fields are not
            // part of it.
            var update = new
            {
                partialBatchStop.EndTime,
                partialBatchStop.LocalEndTime,
                partialBatchStop.EndTimeOffset,
                partialBatchStop.StopActionBy,
                partialBatchStop.Completed,
                partialBatchStop.DaylightSavingsEnd,
                partialBatchStop.DaylightSavingsStart,
                partialBatchStop.DaylightSavingsUse,
                partialBatchStop.TimezoneOffset
            };

            await _elastic.UpdateDocument<Batch>(batchId, _metadataIndex, update).ConfigureAwait(false);
        }

        public async Task<IReadOnlyCollection<Batch>> GetLatestIncompleteBatches(string groupId, DateTimeOffset startTime)
        {
            // Incomplete batches of the group that started strictly before startTime; a batch
            // starting exactly at startTime is excluded.
            var query = new ElasticQuery<Batch>(query =>
                query.Term(batchRecord => batchRecord.GroupId, groupId) &&
                query.Term(batchRecord => batchRecord.Completed, false) &&
                query.DateRange(a => a.Field(batchRecord => batchRecord.StartTime).LessThan(startTime.UtcDateTime))
            );

            // Newest start first, so the one document retrieved is the latest incomplete batch
            // before startTime.
            var sort = new ElasticSort<Batch>(sort => sort
                .Descending(batchRecord => batchRecord.StartTime));

            var document = await _elastic.RetrieveDocument(_metadataIndex, query, sort).ConfigureAwait(false);

            // The result is always a collection of zero or one batch, never null.
            if (document == null)
            {
                return new ReadOnlyCollection<Batch>(new List<Batch>());
            }

            return new ReadOnlyCollection<Batch>(new List<Batch> { document });
        }

        public async Task<IReadOnlyCollection<Batch>> GetNextBatchesInSequence(string groupId, DateTimeOffset startTime, int maxResults)
        {
            var query = new ElasticQuery<Batch>(query =>
                query.Term(t => t.GroupId, groupId) &&
                query.DateRange(i => i.Field(a => a.StartTime).GreaterThanOrEquals(startTime.UtcDateTime))
            );

            var sort = new ElasticSort<Batch>(sort => sort
                .Ascending(batchRecord => batchRecord.StartTime));

            var documents = await _elastic.SearchDocuments(_metadataIndex, query, sort, maxResults).ConfigureAwait(false);

            if (documents == null)
            {
                return new ReadOnlyCollection<Batch>(new List<Batch>());
            }

            // Take trims the list to maxResults again on this side before it is wrapped read-only.
            return new ReadOnlyCollection<Batch>(documents.Take(maxResults).ToList()); 
        }

       public async Task AddBatch(Batch batch)
        {
            await _elastic.InsertDocument(_metadataIndex, batch).ConfigureAwait(false);
        }

        public async Task<IReadOnlyCollection<Batch>> GetBatches(string groupId, DateTimeOffset startTime)
        {
            // The DateTimeOffset is passed to the term as it is, whereas GetBatchId converts it
            // with .DateTime.
            var query = new ElasticQuery<Batch>(query =>
                query.Term(batchRecord => batchRecord.GroupId, groupId) &&
                query.Term(batchRecord => batchRecord.StartTime, startTime)
            );

            return await _elastic.SearchDocuments(_metadataIndex, query).ConfigureAwait(false);
        }

        public async Task<IReadOnlyCollection<Batch>> GetBatchesByGroupId(string groupId)
        {
            // No size is passed here, unlike the time-window GetBatches overloads, which pass
            // _maxElasticResults.
            var query = new ElasticQuery<Batch>(query => query.Term(batchRecord => batchRecord.GroupId, groupId));

            return await _elastic.SearchDocuments(_metadataIndex, query).ConfigureAwait(false);
        }

        public async Task UpdateBatch(string batchId, List<BatchPhase> batchPhases)
        {
            // The anonymous property name Phases must match the Batch field being updated; new
            // List copies the caller's list, and a null batchPhases throws ArgumentNullException
            // from the List constructor.
            var partialBatch = new
            {
                Phases = new List<BatchPhase>(batchPhases)
            };

            await _elastic.UpdateDocument<Batch, object>(batchId, _metadataIndex, partialBatch).ConfigureAwait(false);
        }

        public async Task UpdateBatch(string batchId, DateTime printed)
        {
            // Update body holding only ReportPrintedDate.
            var partialBatch = new
            {
                ReportPrintedDate = printed
            };

            await _elastic.UpdateDocument<Batch, object>(batchId, _metadataIndex, partialBatch).ConfigureAwait(false);
        }

        /// <summary>
        /// The argument order is (batch, batchId), the reverse of the other UpdateBatch overloads;
        /// the whole Batch is sent as the update body.
        /// </summary>
        public async Task UpdateBatch(Batch batch, string batchId)
        {
            await _elastic.UpdateDocument<Batch>(batchId, _metadataIndex, batch).ConfigureAwait(false);
        }

        public async Task AddStatusesToBatch(string batchId, Batch batchRecord)
        {
            // Sends the whole batchRecord as the update body, the same call as UpdateBatch(batch,
            // batchId).
            await _elastic.UpdateDocument<Batch>(batchId, _metadataIndex, batchRecord).ConfigureAwait(false);
        }

        public async Task<IReadOnlyCollection<Batch>> GetBatches(string groupId, DateTimeOffset startTime, DateTimeOffset endTime)
        {
            // C# && binds tighter than ||, so the query is group AND (starts in window OR ends in
            // window OR (starts before AND ends after)). With a 10:00–12:00 window, 11:00–14:00
            // and 09:00–13:00 both match, but 08:00–09:30 does not.
            var query = new ElasticQuery<Batch>(query =>
                query.Term(batch => batch.GroupId, groupId) &&
                (
                    query.DateRange(rangeFilterDescriptor =>
                        rangeFilterDescriptor.Field(batch => batch.StartTime).GreaterThanOrEquals(startTime.UtcDateTime).LessThanOrEquals(endTime.UtcDateTime)
                    ) ||
                    query.DateRange(rangeFilterDescriptor =>
                        rangeFilterDescriptor.Field(batch => batch.EndTime).GreaterThanOrEquals(startTime.UtcDateTime).LessThanOrEquals(endTime.UtcDateTime)
                    ) ||
                    query.DateRange(rangeFilterDescriptor =>
                        rangeFilterDescriptor.Field(batch => batch.StartTime).LessThan(startTime.UtcDateTime)
                    ) && query.DateRange(rangeFilterDescriptor =>
                        rangeFilterDescriptor.Field(batch => batch.EndTime).GreaterThan(endTime.UtcDateTime)
                    )
                )
            );

            // Latest-ending batches come first, and at most _maxElasticResults are returned.
            var sort = new ElasticSort<Batch>(sort => sort
                .Descending(batchRecord => batchRecord.EndTime));

            return await _elastic.SearchDocuments(_metadataIndex, query, sort, _maxElasticResults).ConfigureAwait(false);
        }

        public async Task<IReadOnlyCollection<Batch>> GetBatches(DateTimeOffset startTime, DateTimeOffset endTime)
        {
            // Uses the same overlap rule as the group overload, but with no GroupId term, so
            // batches from every group in the index can match; window bounds are inclusive and
            // compared in UTC.
            var query = new ElasticQuery<Batch>(query =>
                query.DateRange(rangeFilterDescriptor =>
                    rangeFilterDescriptor.Field(batch => batch.StartTime).GreaterThanOrEquals(startTime.UtcDateTime).LessThanOrEquals(endTime.UtcDateTime)
                ) ||
                query.DateRange(rangeFilterDescriptor =>
                    rangeFilterDescriptor.Field(batch => batch.EndTime).GreaterThanOrEquals(startTime.UtcDateTime).LessThanOrEquals(endTime.UtcDateTime)
                ) ||
                query.DateRange(rangeFilterDescriptor =>
                    rangeFilterDescriptor.Field(batch => batch.StartTime).LessThan(startTime.UtcDateTime)
                ) && query.DateRange(rangeFilterDescriptor =>
                    rangeFilterDescriptor.Field(batch => batch.EndTime).GreaterThan(endTime.UtcDateTime)
                )
                );

            // Sorted by EndTime descending and capped at _maxElasticResults, as in the group
            // overload.
            var sort = new ElasticSort<Batch>(sort => sort
                .Descending(batchRecord => batchRecord.EndTime));

            return await _elastic.SearchDocuments(_metadataIndex, query, sort, _maxElasticResults).ConfigureAwait(false);
        }
    }
}
