/*
 * Stores and looks up DataFile metadata records in one Elasticsearch index, chosen per
 * organisation when the object is built. Each method builds a query from exact Term clauses and
 * inclusive DateRange clauses, sometimes adds a sort on StartTime, and passes them with the index
 * to a helper called on the client: DocumentExists, RetrieveDocument, SearchDocuments,
 * InsertDocument or UpdateDocument. The update methods send an anonymous object naming a single
 * field. Fields are set only in the constructor and no state changes between calls.
 */
using Evritor.Reviewer.Data.ElasticSearch.DataModels;
using Evritor.Reviewer.Data.ElasticSearch.Interfaces;
using Evritor.Reviewer.Data.Interfaces;
using Nest;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

#nullable disable
namespace Evritor.Reviewer.Data.ElasticSearch
{
  public class ElasticImportData : IElasticImportData
  {
    /// <summary>
    /// Passed to every SearchDocuments call as its result limit.
    /// </summary>
    private readonly int _maxElasticResults;
    private IElasticClient _elastic;
    /// <summary>
    /// Every read and write in this class targets this one index, so an instance serves a single
    /// organisation.
    /// </summary>
    private string _metadataIndex;

    public ElasticImportData(
      IElasticClient elastic,
      IElasticIndexing indexing,
      IDataConfiguration dataConfiguration)
    {
      if (indexing == null)
        throw new ArgumentNullException(nameof (indexing));
      if (dataConfiguration == null)
        throw new ArgumentNullException("Missing argument");
      this._elastic = elastic;
      // The index name is resolved once here rather than on each call.
      this._metadataIndex = indexing.GetMetadataIndex(dataConfiguration.OrganisationId);
      this._maxElasticResults = dataConfiguration.MaxElasticResults;
    }

    public async Task<bool> SampleFileExists(DataFile sampleFile)
    {
      // The && joins both Term clauses, so a document matches only when GroupId and Id are both
      // equal.
      ElasticSearchExtentions.ElasticQuery<DataFile> query = new ElasticSearchExtentions.ElasticQuery<DataFile>(query => query.Term(file => file.GroupId, sampleFile.GroupId) && query.Term(file => file.Id, sampleFile.Id));
      return await this._elastic.DocumentExists<DataFile>(this._metadataIndex, query).ConfigureAwait(false);
    }

    public async Task<bool> DataAlreadyPresent(string groupId, int fileSeqNo, int timeSeg)
    {
      // Matches on the combination of group, sequence number and time segment; the segment value
      // is the one UpdateSampleFileTimeSegment writes.
      ElasticSearchExtentions.ElasticQuery<DataFile> query = new ElasticSearchExtentions.ElasticQuery<DataFile>(query => query.Term(file => file.GroupId, groupId) && query.Term(file => file.Seqno, fileSeqNo) && query.Term(file => file.TimeSeg, timeSeg));
      return await this._elastic.DocumentExists<DataFile>(this._metadataIndex, query).ConfigureAwait(false);
    }

    public async Task<DataFile> GetSampleFile(string groupId, DateTime created)
    {
      // Finds a file whose interval contains created, inclusive at both ends. With files
      // 10:00–10:05 and 10:05–10:10 and created at 10:05, both match, and the ascending sort puts
      // the 10:00 file first.
      ElasticSearchExtentions.ElasticQuery<DataFile> query = new ElasticSearchExtentions.ElasticQuery<DataFile>(query => query.Term(importFile => importFile.GroupId, groupId) && query.DateRange(rangeFilterDescriptor => rangeFilterDescriptor.Field(importFile => importFile.StartTime).LessThanOrEquals(created)) && query.DateRange(rangeFilterDescriptor => rangeFilterDescriptor.Field(importFile => importFile.EndTime).GreaterThanOrEquals(created)));
      ElasticSearchExtentions.ElasticSort<DataFile> sort = new ElasticSearchExtentions.ElasticSort<DataFile>(sort => sort.Ascending(importFile => importFile.StartTime));
      return await this._elastic.RetrieveDocument<DataFile>(this._metadataIndex, query, sort).ConfigureAwait(false);
    }

    public async Task<IReadOnlyCollection<DataFile>> GetSampleFiles(
      string groupId,
      DateTime start,
      DateTime end,
      bool sortDecending)
    {
      // Overlap test: a file matches when it starts no later than end and ends no earlier than
      // start. For start 10:00 and end 11:00, a file 09:50–10:02 matches, one 11:00–11:05 matches
      // because the bounds are inclusive, and one 09:00–09:59 does not.
      ElasticSearchExtentions.ElasticQuery<DataFile> query = new ElasticSearchExtentions.ElasticQuery<DataFile>(query => query.Term(importFile => importFile.GroupId, groupId) && query.DateRange(rangeFilterDescriptor => rangeFilterDescriptor.Field(importFile => importFile.StartTime).LessThanOrEquals(end)) && query.DateRange(rangeFilterDescriptor => rangeFilterDescriptor.Field(importFile => importFile.EndTime).GreaterThanOrEquals(start)));
      ElasticSearchExtentions.ElasticSort<DataFile> sort = sortDecending ? new ElasticSearchExtentions.ElasticSort<DataFile>(sort => sort.Descending(importFile => importFile.StartTime)) : new ElasticSearchExtentions.ElasticSort<DataFile>(sort => sort.Ascending(importFile => importFile.StartTime));
      return await this._elastic.SearchDocuments<DataFile>(this._metadataIndex, query, sort, this._maxElasticResults).ConfigureAwait(false);
    }

    public async Task<IReadOnlyCollection<DataFile>> GetOrderedSampleFilesBySegmentIds(
      List<string> segmentIds,
      DateTime start,
      DateTime end)
    {
      // Results are appended per segment in the order of segmentIds, one awaited search per id, so
      // each segment's files are in StartTime order but the combined list is not sorted across
      // segments. An empty list returns an empty collection without querying.
      List<DataFile> result = new List<DataFile>();
      foreach (string id in segmentIds)
      {
        string segmentId = id;
        // Filters on SegmentId instead of GroupId, with the same inclusive overlap test as
        // GetSampleFiles.
        ElasticSearchExtentions.ElasticQuery<DataFile> query = new ElasticSearchExtentions.ElasticQuery<DataFile>(query => query.Term(importFile => importFile.SegmentId, segmentId) && query.DateRange(rangeFilterDescriptor => rangeFilterDescriptor.Field(importFile => importFile.StartTime).LessThanOrEquals(end)) && query.DateRange(rangeFilterDescriptor => rangeFilterDescriptor.Field(importFile => importFile.EndTime).GreaterThanOrEquals(start)));
        ElasticSearchExtentions.ElasticSort<DataFile> sort = new ElasticSearchExtentions.ElasticSort<DataFile>(sort => sort.Ascending(importFile => importFile.StartTime));
        IReadOnlyCollection<DataFile> segmentFiles = await this._elastic.SearchDocuments<DataFile>(this._metadataIndex, query, sort, this._maxElasticResults).ConfigureAwait(false);
        result.AddRange(segmentFiles);
      }
      return result;
    }

    public async Task<DataFile> GetSampleFile(string sampleFileId)
    {
      // Looks up by Id alone, with no group filter, unlike GetSampleFileByGroupById.
      ElasticSearchExtentions.ElasticQuery<DataFile> query = new ElasticSearchExtentions.ElasticQuery<DataFile>(query => query.Term(importFile => importFile.Id, sampleFileId));
      return await this._elastic.RetrieveDocument<DataFile>(this._metadataIndex, query).ConfigureAwait(false);
    }

    public async Task<DataFile> GetLatestSampleFile(string groupId)
    {
      ElasticSearchExtentions.ElasticQuery<DataFile> query = new ElasticSearchExtentions.ElasticQuery<DataFile>(query => query.Term(importFile => importFile.GroupId, groupId));
      // Sorting by StartTime descending makes the newest-starting file of the group the first
      // candidate.
      ElasticSearchExtentions.ElasticSort<DataFile> sort = new ElasticSearchExtentions.ElasticSort<DataFile>(sort => sort.Descending(importFile => importFile.StartTime));
      return await this._elastic.RetrieveDocument<DataFile>(this._metadataIndex, query, sort).ConfigureAwait(false);
    }

    public async Task<DataFile> GetSampleFileByStartTime(
      string groupId,
      DateTimeOffset startTime)
    {
      // DateTimeOffset.DateTime keeps the clock time and drops the offset, so 10:00+02:00 is
      // compared as 10:00, not as 08:00 UTC; an exact Term match needs the stored StartTime to
      // equal that clock time.
      ElasticSearchExtentions.ElasticQuery<DataFile> query = new ElasticSearchExtentions.ElasticQuery<DataFile>(query => query.Term(impFile => impFile.GroupId, groupId) && query.Term(impFile => impFile.StartTime, startTime.DateTime));
      return await this._elastic.RetrieveDocument<DataFile>(this._metadataIndex, query).ConfigureAwait(false);
    }

    public async Task<DataFile> GetSampleFileByGroupById(string groupId, string id)
    {
      ElasticSearchExtentions.ElasticQuery<DataFile> query = new ElasticSearchExtentions.ElasticQuery<DataFile>(query => query.Term(impFile => impFile.GroupId, groupId) && query.Term(impFile => impFile.Id, id));
      return await this._elastic.RetrieveDocument<DataFile>(this._metadataIndex, query).ConfigureAwait(false);
    }

    public async Task<DataFile> GetSampleFileByEndTime(string groupId, DateTimeOffset endTime)
    {
      // Same offset-dropping exact match as the start-time lookup, applied to EndTime.
      ElasticSearchExtentions.ElasticQuery<DataFile> query = new ElasticSearchExtentions.ElasticQuery<DataFile>(query => query.Term(impFile => impFile.GroupId, groupId) && query.Term(impFile => impFile.EndTime, endTime.DateTime));
      return await this._elastic.RetrieveDocument<DataFile>(this._metadataIndex, query).ConfigureAwait(false);
    }

    public async Task AddSampleFile(DataFile sampleFile)
    {
      await this._elastic.InsertDocument<DataFile>(this._metadataIndex, sampleFile).ConfigureAwait(false);
    }

    public async Task UpdateSampleFilePath(string sampleFileId, string filePath)
    {
      // The anonymous object carries only Path, so the update names no other field of the record.
      await this._elastic.UpdateDocument<DataFile>(sampleFileId, this._metadataIndex, new
      {
        Path = filePath
      }).ConfigureAwait(false);
    }

    public async Task UpdateSampleFileEndTime(string importFileId, DateTime endTime)
    {
      // Takes a DateTime here, while GetSampleFileByEndTime takes a DateTimeOffset and compares
      // only its clock time.
      await this._elastic.UpdateDocument<DataFile>(importFileId, this._metadataIndex, new
      {
        EndTime = endTime
      }).ConfigureAwait(false);
    }

    public async Task UpdateSampleFileTimeSegment(string importFileId, int timeSeg)
    {
      // Writes the TimeSeg value that DataAlreadyPresent matches against.
      await this._elastic.UpdateDocument<DataFile>(importFileId, this._metadataIndex, new
      {
        TimeSeg = timeSeg
      }).ConfigureAwait(false);
    }
  }
}
