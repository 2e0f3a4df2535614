/*
 * Declares the asynchronous store contract for batch records. Batches are looked up by id, by
 * group plus start time, or by group and time ranges. They can be added, updated whole or in part,
 * and have statuses or stop data attached. Every member returns a Task, so callers await each
 * lookup or write. Results come back as a single Batch, a read-only collection, or a raw NEST
 * search response.
 */
using Evritor.Reviewer.Common;
using Evritor.Reviewer.Data.ElasticSearch.DataModels;
using Evritor.Reviewer.Domain;
using Nest;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Nordemex.Bridge.Reviewer;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Batch = Evritor.Reviewer.Data.ElasticSearch.DataModels.Batch;
using BatchPhase = Evritor.Reviewer.Data.ElasticSearch.DataModels.BatchPhase;

namespace Evritor.Reviewer.Data.ElasticSearch.Interfaces
{
    public interface IElasticBatchData
    {
        /// <summary>
        /// Overloaded with the id-only GetBatch below; pass both group and start time to select
        /// this lookup.
        /// </summary>
        Task<Batch> GetBatch(string groupId, DateTime startTime);

        Task<List<Batch>> GetBatchByGroupIdAndSurroundingDate(string groupId, DateTime date);

        Task<Batch> GetSingleBatchByGroupIdAndStartDate(string groupId, DateTime startTime);

        Task<Batch> GetBatch(string batchId);

        /// <summary>
        /// Returns the raw NEST ISearchResponse, not a collection, so callers read documents and
        /// hit metadata from it themselves.
        /// </summary>
        Task<ISearchResponse<Batch>> GetAllBatches();

        /// <summary>
        /// Takes DateTimeOffset while GetBatch takes DateTime; C# converts DateTime to
        /// DateTimeOffset implicitly, using its Kind to choose the offset.
        /// </summary>
        Task<string> GetBatchId(string groupId, DateTimeOffset startTime);

        Task<string> GetBatchName(string groupId, DateTimeOffset startTime, DateTimeOffset endTime);

        Task UpdateBatchStop(string batchId, PartialBatchStop partialBatchStop);

        Task<IReadOnlyCollection<Batch>> GetLatestIncompleteBatches(string groupId, DateTimeOffset startTime);

        /// <summary>
        /// maxResults caps how many batches come back.
        /// </summary>
        Task<IReadOnlyCollection<Batch>> GetNextBatchesInSequence(string groupId, DateTimeOffset startTime,
            int maxResults);

        Task AddBatch(Batch batch);

        Task<IReadOnlyCollection<Batch>> GetBatches(string groupId, DateTimeOffset startTime);

        Task<IReadOnlyCollection<Batch>> GetBatchesByGroupId(string groupId);

        /// <summary>
        /// The three UpdateBatch overloads differ only by argument: a phase list, a printed
        /// timestamp, or a whole Batch.
        /// </summary>
        Task UpdateBatch(string batchId, List<BatchPhase> batchPhases);

        Task UpdateBatch(string batchId, DateTime printed);

        /// <summary>
        /// The argument order is reversed here: the batch first and the id second, unlike the other
        /// two overloads.
        /// </summary>
        Task UpdateBatch(Batch batch, string batchId);

        Task AddStatusesToBatch(string batchId, Batch batchRecord);

        /// <summary>
        /// The overload without groupId covers all groups in the range.
        /// </summary>
        Task<IReadOnlyCollection<Batch>> GetBatches(DateTimeOffset startTime, DateTimeOffset endTime);

        Task<IReadOnlyCollection<Batch>> GetBatches(string groupId, DateTimeOffset startTime, DateTimeOffset endTime);
    }
}
