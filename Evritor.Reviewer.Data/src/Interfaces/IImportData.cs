/*
 * Declares asynchronous access to sample files by group: one file by creation time, a list over a
 * time range, and recording an archive path against a file start time.
 */
using Evritor.Reviewer.Domain;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Evritor.Reviewer.Data.Interfaces
{
    public interface IImportData
    {
        Task<SampleFile> GetSampleFile(string groupId, DateTime created);
        Task SetSampleFileLocation(string groupId, DateTimeOffset startTime, string archivePath);
        /// <summary>
        /// includeFileLocation defaults to false.
        /// </summary>
        Task<List<SampleFile>> GetSampleFiles(string groupId, DateTime start, DateTime end, bool includeFileLocation = false);
    }
}
