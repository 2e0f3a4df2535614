/*
 * Reads imported sample-file records for a group and turns them into SampleFile objects. It can
 * also point one file record at a new archive path. The file to update is found by group and by
 * the file name taken from that path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Evritor.Reviewer.Data.ElasticSearch.Interfaces;
using Evritor.Reviewer.Domain;

using Evritor.Reviewer.Data.Interfaces;

namespace Evritor.Reviewer.Data
{
    public class ImportData : IImportData
    {
        private readonly IElasticImportData _elasticImportData;

        public ImportData(IElasticImportData elasticImportData)
        {
            _elasticImportData = elasticImportData;
        }


        public async Task<SampleFile> GetSampleFile(string groupId, DateTime created)
        {
            var importFile = await _elasticImportData.GetSampleFile(groupId, created).ConfigureAwait(false);

            return new SampleFile
            {
                FileLocation = importFile.FilePath
            };
        }

        /// <summary>
        /// The store query always gets true for its last argument. The caller's includeFileLocation
        /// flag only decides whether the full path is exposed.
        /// </summary>
        public async Task<List<SampleFile>> GetSampleFiles(string groupId, DateTime start, DateTime end, bool includeFileLocation = false)
        {
            var files = await _elasticImportData.GetSampleFiles(groupId, start, end, true).ConfigureAwait(false);
            return files.Select(x => new SampleFile
            {
                GroupId = groupId,
                Start = x.StartTime,
                End = x.EndTime,
                FileLocation = includeFileLocation ? x.FilePath : null,
                FileName = Path.GetFileName(x.FilePath)

            }).ToList();
        }

        public async Task SetSampleFileLocation(string groupId, DateTimeOffset startTime, string archivePath)
        {
            if (archivePath == null) throw new ArgumentNullException("Missing argument");

            // Takes the text after the last backslash: "a\b\file.dat" gives "file.dat". With no
            // backslash, LastIndexOf gives -1, so the whole string is used.
            string archiveFileName = archivePath.Substring(archivePath.LastIndexOf(@"\") + 1);

            var file = await _elasticImportData.GetSampleFileByGroupById(groupId, archiveFileName).ConfigureAwait(false);
            // If no record matches the name, the call does nothing and reports nothing.
            if (file != null)
            {
                await _elasticImportData.UpdateSampleFilePath(file.Id, archivePath).ConfigureAwait(false);
            }
        }
    }
}
