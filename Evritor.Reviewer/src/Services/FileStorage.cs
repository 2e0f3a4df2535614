using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using Evritor.Reviewer.Data.Exceptions;
using Evritor.Reviewer.Data.Interfaces;
using Evritor.Reviewer.Services.Interfaces;

namespace Evritor.Reviewer.Services
{
    /// <summary>
    /// Service to read and write to files
    /// </summary>
    public class FileStorage : IFileStorage
    {
        private readonly IDataConfiguration _dataConfiguration;

        /// <summary>
        /// Constructor, sets class values from provided arguments.
        /// </summary>
        /// <param name="dataConfiguration"></param>
        public FileStorage(IDataConfiguration dataConfiguration)
        {
            _dataConfiguration = dataConfiguration;
            // The data path may be written with either slash; both are turned into this system's
            // separator, as are the subfolders combined below.
            var basePath = _dataConfiguration.DataPath.Replace('/', Path.DirectorySeparatorChar).Replace('\\', Path.DirectorySeparatorChar);
            // The five folders are fixed below the data path and are worked out once, here in the
            // constructor.
            InBoxPath = Path.Combine(basePath, "Evritor", "Reviewer", "InBox");
            InBoxWorkPath = Path.Combine(basePath, "Evritor", "Reviewer", "InBoxWork");
            InBoxFastPath = Path.Combine(basePath, "Evritor", "Reviewer", "InBoxFast");
            InBoxFastWorkPath = Path.Combine(basePath, "Evritor", "Reviewer", "InBoxFastWork");
            RejectsPath = Path.Combine(basePath, "Evritor", "Reviewer", "Rejects");
        }

        /// <summary>
        /// Location of the reviewer InBox Folder
        /// </summary>
        public string InBoxPath { get; }

        /// <summary>
        /// Location of the reviewer incoming data move Folder
        /// </summary>
        public string InBoxWorkPath { get; }

        /// <summary>
        /// Location of the reviewer InBoxFast Folder
        /// </summary>
        public string InBoxFastPath { get; }
        
        /// <summary>
        /// Location of the reviewer InBoxFastWork Folder
        /// </summary>
        public string InBoxFastWorkPath { get; }

        /// <summary>
        /// Location of the reviewer Rejects  Folder
        /// </summary>
        public string RejectsPath { get; }

        /// <inheritdoc />
        public bool FileExists(string filePath)
        {
            if (File.Exists(filePath))
            {
                return true;
            }

            return false;
        }

        /// <inheritdoc />
        public void CreateDirectory(string path)
        {
            // Succeeds without error when the folder already exists, so callers can call it before
            // every write.
            Directory.CreateDirectory(path);
        }

        /// <inheritdoc />
        public void DeleteFile(string filePath)
        {
            // Deleting a file that is not there does nothing instead of throwing.
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
        }

        /// <inheritdoc />
        public async Task CreateFile(string filePath, Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            // The parent folder is created first, because File.Create fails on a missing
            // directory.
            CreateDirectory(Path.GetDirectoryName(filePath));
            using FileStream fileStream = File.Create(filePath);
            // Rewinds the stream, because streams filled by copying, such as those from
            // GetArchivedEntities, are left at their end.
            stream.Seek(0, SeekOrigin.Begin);
            await stream.CopyToAsync(fileStream).ConfigureAwait(false);
            fileStream.Close();
        }

        /// <inheritdoc />
        public void CreateFile(string filePath, byte[] bytes)
        {
            try
            {
                // Also creates the parent folder; any failure, including null bytes, is logged and
                // rethrown as FilePathNameException.
                CreateDirectory(Path.GetDirectoryName(filePath));
                File.WriteAllBytes(filePath, bytes);
            }
            catch (Exception exception)
            {
                // The byte count can only be logged when there are bytes to count.
                if (bytes == null)
                {
                    Serilog.Log.Logger.Error("Unable to create null file " + filePath + ": " + exception.Message);
                }
                else
                {
                    Serilog.Log.Logger.Error("Unable to create file " + filePath + " (" + bytes. Length + " bytes): " + exception.Message);
                }
                throw new FilePathNameException();
            }
        }

        /// <inheritdoc />
        public string GetCommonDataPath()
        {
            // Returns the path as configured, before the slash conversion done in the constructor.
            return _dataConfiguration.DataPath;
        }

        /// <inheritdoc />
        public async Task<byte[]> GetFileContent(string filePath)
        {
            // Opened in FileMode.Open, so a missing file throws instead of being created.
            using var reader = new FileStream(filePath, FileMode.Open);
            var data = new byte[reader.Length];
            await reader.ReadAsync(data, 0, data.Length).ConfigureAwait(false);
            return data;
        }

        /// <inheritdoc />
        public async Task<Dictionary<string, (string entityType, Stream stream)>> GetArchivedEntities(Stream fileStream)
        {
            var result = new Dictionary<string, (string entityType, Stream stream)>();
            // Each entry is copied into a MemoryStream so its contents outlive the archive, which
            // is disposed at the end of this block.
            using (var archive = new ZipArchive(fileStream, ZipArchiveMode.Read))
            {
                foreach (var entry in archive.Entries)
                {
                    using var archivedStream = entry.Open();
                    var stream = new MemoryStream();
                    // After the copy, the stream's position is at its end; readers must rewind it
                    // first.
                    await archivedStream.CopyToAsync(stream).ConfigureAwait(false);
                    // If the name contains .uhh or .pkd it is an archived file,
                    // otherwise it is an annotation file.
                    var entryFullNameLower = entry.FullName.ToLowerInvariant();
                    // The check is on the whole path in lower case, so any entry whose name
                    // contains .uhh or .pkd is treated as the recording.
                    if (entryFullNameLower.ToLowerInvariant().Contains(".uhh") ||
                        entryFullNameLower.ToLowerInvariant().Contains(".pkd"))
                    {
                        // The key names the kind of entry, and the tuple keeps the entry's own
                        // path inside the archive.
                        result.Add("archivedFile", (entry.FullName, stream));
                    }
                    else
                    {
                        result.Add("annotations", (entry.FullName, stream));
                    }
                }
            }
            return result;
        }
    }
}
