/*
 * Moves incoming files into inbox or rejects folders under the configured data path, and lists
 * what is waiting in the main inbox. The constructor fixes every folder path once and lets callers
 * override only the inbox and rejects locations. The move methods create their target folder on
 * demand. ListInboxItems and InboxItemSize read only InboxPath. They do not read the fast, work or
 * numbered inbox folders that MoveFileToInbox can also fill.
 */
using ReviewerServices.Data;

namespace ReviewerServices.FtpServices
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    using Microsoft.Extensions.Logging;
    using Microsoft.Extensions.Options;

    public class FileStorageService : IFileStorageService
    {
        private readonly ILogger logger;

        /// <summary>
        /// Throws ArgumentNullException when config is null. A null or empty inboxPath or
        /// rejectsPath falls back to the folder under DataPath, while the fast and work paths are
        /// always derived from DataPath.
        /// </summary>
        public FileStorageService(ILogger<FileStorageService> logger, IOptions<AppConfiguration> config, string inboxPath = null, string rejectsPath = null)
        {
            if (config is null)
            {
                throw new ArgumentNullException("Missing argument");
            }
            if (string.IsNullOrEmpty(inboxPath))
            {
                this.InboxPath = Path.Combine(config.Value.DataPath, "Evritor", "Reviewer", "InBox");
            }
            else
            {
                this.InboxPath = inboxPath;
            }
            this.InboxFastPath = Path.Combine(config.Value.DataPath, "Evritor", "Reviewer", "InBoxFast");
            this.InBoxWorkPath = Path.Combine(config.Value.DataPath, "Evritor", "Reviewer", "InBoxWork");

            if (string.IsNullOrEmpty(rejectsPath))
            {
                this.RejectsPath = Path.Combine(config.Value.DataPath, "Evritor", "Reviewer", "Rejects");
            }
            else
            {
                this.RejectsPath = rejectsPath;
            }
            this.logger = logger;
            this.logger.LogInformation("Inbox path is " + this.InboxPath + ", fast Inbox is " + this.InboxFastPath);
        }

        public string InboxPath { get; }
        public string InboxFastPath { get; }
        public string InBoxWorkPath { get; }

        public string RejectsPath { get; }

        public string MoveFileToInbox(string filePath, bool fastInbox, int? ftpServerId = null)
        {
            // Spreads files across inbox folders by server id modulo 5. The digit is appended to
            // InboxPath as text, not as a subfolder: id 7 goes to InBox2, while ids 5 and 10 give
            // "0", which is cleared so the file uses the plain InBox.
            string serverSubFolder = ftpServerId is null ? string.Empty : (ftpServerId % 5).ToString();
            if (serverSubFolder == "0") { serverSubFolder = string.Empty; }
            // The fast inbox ignores the server id and is always a single folder.
            string inboxFolder = fastInbox ? this.InboxFastPath : this.InboxPath + serverSubFolder;

            if( string.IsNullOrWhiteSpace(filePath) )
            {
                throw new ArgumentException("Value cannot be null or whitespace", nameof(filePath));
            }

            string filename = Path.GetFileName(filePath);

            if( string.IsNullOrWhiteSpace(filename) )
            {
                throw new ArgumentException("filePath contains no filename");
            }

            if( !Directory.Exists(inboxFolder))
            {
                Directory.CreateDirectory(inboxFolder);
            }

            string newPath = Path.Combine(inboxFolder, filename); 
            // File.Move does not replace an existing target, so a file with the same name already
            // in the inbox is deleted first and the incoming file wins.
            if( File.Exists(newPath))
            {
                this.logger.LogInformation("Overwriting " + newPath);
                File.Delete(newPath);
            }

            File.Move(filePath, newPath);
            return newPath;
        }

        public string MoveFileToRejects(string filePath)
        {
            if (string.IsNullOrWhiteSpace(filePath))
            {
                throw new ArgumentException("Value cannot be null or whitespace", nameof(filePath));
            }

            string filename = Path.GetFileName(filePath);

            if (string.IsNullOrWhiteSpace(filename))
            {
                throw new ArgumentException("filePath contains no filename");
            }

            if (!Directory.Exists(this.RejectsPath))
            {
                Directory.CreateDirectory(this.RejectsPath);
            }

            string newPath = Path.Combine(this.RejectsPath, filename);
            // The old reject is removed only when there is a source file to replace it, so a
            // missing source leaves any earlier reject in place.
            if (File.Exists(filePath) && File.Exists(newPath))
            {
                this.logger.LogInformation("Overwriting " + newPath);
                File.Delete(newPath);
            }

            if (File.Exists(filePath))
            {
                File.Move(filePath, newPath);
            }

            // Returns the rejects path even when nothing was moved because the source did not
            // exist.
            return newPath;
        }

        public string GetTemporaryFilePath(string fileName)
        {
            // Only builds a path in the system temp folder; no file is created.
            return Path.Combine(Path.GetTempPath(), fileName);
        }

        public IReadOnlyCollection<InboxItem> ListInboxItems()
        {
            this.logger.LogInformation("ListInboxItems");
            List<InboxItem> files = new List<InboxItem>();
            {
                // Each extension is enumerated in its own pass, so the list holds only these two
                // types, taken from the top level of InboxPath.
                string[] extensions = { ".pkd", ".uhh" };
                foreach (var extension in extensions)
                {
                    this.logger.LogInformation($"Enumerate files in the inbox ({this.InboxPath}) for {extension} files");
                    foreach (var file in Directory.EnumerateFiles(this.InboxPath, "*" + extension))
                    {
                        string filePath = Path.Combine(this.InboxPath, file);
                        var fileInfo = new FileInfo(filePath);
                        this.logger.LogInformation($"Adding {filePath} size {fileInfo.Length} time {fileInfo.CreationTimeUtc:s}");
                        // NumberOfAttempts starts at zero for every listed file.
                        files.Add(new InboxItem
                        {
                            FilePath = filePath, 
                            FileSize = (int) fileInfo.Length, 
                            FileExtension = fileInfo.Extension.ToLowerInvariant(),
                            CreationTimeUtc = fileInfo.CreationTimeUtc,
                            NumberOfAttempts = 0
                        });
                    }
                }
            }
            // Sorting after both passes merges the two extensions into a single order by creation
            // time.
            files.Sort((InboxItem a, InboxItem b) => DateTime.Compare(b.CreationTimeUtc, a.CreationTimeUtc)); // newest first

            return files;
        }

        public long InboxItemSize()
        {
            // Sums the byte lengths of every top-level file in InboxPath, whatever its extension,
            // unlike ListInboxItems.
            return Directory.EnumerateFiles(this.InboxPath).Sum(t => new FileInfo(t).Length);
        }
    }
}
