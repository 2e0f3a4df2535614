/*
 * Declares sample-file operations: listing a group's files in a time range, importing an uploaded
 * stream, fetching or exporting one file, and reading annotations from a JSON stream.
 */
using Evritor.Reviewer.Domain;
using Evritor.Reviewer.Domain.GroupSamples;

namespace Evritor.Reviewer.Services.Interfaces
{
    public interface IImports
    {
        Task<List<SampleFile>> GetSampleFiles(string groupId, DateTime start, DateTime end, bool includeFileLocation = false);
        Task<bool> ImportSampleFile(Stream fileStream, string fileName, string contentType, long length, string userId);

        /// <summary>
        /// Overload that also takes a progress callback receiving an int, three strings and a bool.
        /// </summary>
        Task<bool> ImportSampleFile(Stream fileStream, string fileName, string contentType, long length,
            Func<int, string, string, string, bool, Task> reportProgress, string userId);

        Task<SampleFile> GetSampleFile(string groupId, DateTime created);
        Task<SampleFileExport> ExportSampleFile(string fileLocation);
        Task<List<Annotation>> GetAnnotationsFromJsonFile(Stream stream, string groupId);
    }
}
