/*
 * Declares a file-storage contract with five read-only folder paths: two inbox pairs and a rejects
 * folder. It also offers calls to test, read, create and delete files and directories.
 */
namespace Evritor.Reviewer.Services.Interfaces
{
    public interface IFileStorage
    {
        public string InBoxPath { get; }
        public string InBoxWorkPath { get; }
        public string InBoxFastPath { get; }
        public string InBoxFastWorkPath { get; }
        public string RejectsPath { get; }
        public bool FileExists(string filePath);
        public Task<byte[]> GetFileContent(string filePath);
        public void CreateDirectory(string path);
        public void DeleteFile(string filePath);
        public Task CreateFile(string filePath, System.IO.Stream stream);
        public void CreateFile(string filePath, byte[] bytes);
        public string GetCommonDataPath();
        /// <summary>
        /// Takes a stream and returns entries keyed by string, each pairing an entity-type string
        /// with a stream.
        /// </summary>
        public Task<Dictionary<string, (string entityType, System.IO.Stream stream)>> GetArchivedEntities(System.IO.Stream fileStream);
    }
}
