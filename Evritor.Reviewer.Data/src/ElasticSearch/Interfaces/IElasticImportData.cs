/*
 * Declares the asynchronous store contract for imported sample-file records of a group. It
 * supports lookup by id, start or end time, creation time or latest, and existence checks,
 * including one by file sequence and time segment. It also supports range listings and
 * single-field updates by file id.
 */
using Evritor.Reviewer.Data.ElasticSearch.DataModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Evritor.Reviewer.Data.ElasticSearch.Interfaces
{
    public interface IElasticImportData
    {
        Task<DataFile> GetLatestSampleFile(string groupId);

        Task<DataFile> GetSampleFile(string sampleFileId);

        Task<bool> SampleFileExists(DataFile sampleFile);

        /// <summary>
        /// Checks by group, file sequence number and time segment, not by a DataFile instance.
        /// </summary>
        Task<bool> DataAlreadyPresent(string groupId, int fileSeqNo, int timeSeg);

        Task AddSampleFile(DataFile sampleFile);

        Task<DataFile> GetSampleFileByStartTime(string groupId, DateTimeOffset startTime);

        Task<DataFile> GetSampleFileByEndTime(string groupId, DateTimeOffset endTime);

        Task<DataFile> GetSampleFileByGroupById(string groupId, string id);

        Task<DataFile> GetSampleFile(string groupId, DateTime created);

        /// <summary>
        /// sortDecending flips the order of the returned files.
        /// </summary>
        Task<IReadOnlyCollection<DataFile>> GetSampleFiles(string groupId, DateTime start, DateTime end,
            bool sortDecending);

        /// <summary>
        /// Selects by segment ids rather than group id and returns the files in order.
        /// </summary>
        Task<IReadOnlyCollection<DataFile>> GetOrderedSampleFilesBySegmentIds(List<string> segmentIds, DateTime start,
            DateTime end);

        /// <summary>
        /// Each update method sets one field of the file record named by importFileId.
        /// </summary>
        Task UpdateSampleFilePath(string importFileId, string filePath);

        Task UpdateSampleFileEndTime(string importFileId, DateTime endTime);

        Task UpdateSampleFileTimeSegment(string importFileId, int timeSeg);
    }
}
