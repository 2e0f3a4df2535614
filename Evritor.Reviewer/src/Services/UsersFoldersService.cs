using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Evritor.Reviewer.Data;
using Evritor.Reviewer.Data.ElasticSearch.Interfaces;
using Evritor.Reviewer.Domain;
using Evritor.Reviewer.Services.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Reviewer.Services.Data;
using Serilog;

namespace Evritor.Reviewer.Services
{
    /// <summary>
    /// The folders on the server where prints and scheduled reports may be written. The list is
    /// kept in the server configuration file beside the program (ServerConfig.json, and the pending
    /// ServerConfig.tmp when there is one), under "UsersFolders", so it travels with the rest of the
    /// server settings; a change is written to both files at once.
    /// </summary>
    public class UsersFoldersService : IUsersFoldersService
    {
        private const string ConfigFileName = "ServerConfig";
        private static readonly object _configLock = new object();

        private readonly IElasticPrintingData _elasticPrintingData;
        private readonly IScheduledReportsService _scheduledReportsService;

        public UsersFoldersService(IElasticPrintingData elasticPrintingData, IScheduledReportsService scheduledReportsService)
        {
            _elasticPrintingData = elasticPrintingData;
            _scheduledReportsService = scheduledReportsService;
        }

        /// <summary>
        /// The roots of the server's file system where folders can be kept: its fixed, network and
        /// removable drives (on Linux, the mounted disks, so "/" and not /proc or /sys).
        /// </summary>
        public List<string> GetRoots()
        {
            return DriveInfo.GetDrives()
                .Where(x => x.DriveType == DriveType.Fixed || x.DriveType == DriveType.Network || x.DriveType == DriveType.Removable)
                .Select(x => x.Name)
                .Distinct()
                .ToList();
        }

        /// <summary>
        /// Adds an existing folder to the list. False when the folder does not exist or no server
        /// configuration has been written yet; a folder already listed is kept once.
        /// </summary>
        public bool AddUsersFolder(string path)
        {
            if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
            {
                return false;
            }

            return UpdateUsersFolders(folders =>
            {
                if (!folders.Any(x => string.Equals(x.Folder, path, StringComparison.OrdinalIgnoreCase)))
                {
                    folders.Add(new UsersFolder { Folder = path, status = true, UserFolderItems = new List<UserFolderItem>() });
                }
            });
        }

        /// <summary>
        /// Removes the folder from the list, and takes it off the printing options and scheduled
        /// reports that write into it, so that nothing is written there any more. The reports are
        /// saved as changed by currentUser.
        /// </summary>
        public async Task DelUsersFolder(string path, ReviewerUser currentUser)
        {
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            UpdateUsersFolders(folders => folders.RemoveAll(x => string.Equals(x.Folder, path, StringComparison.OrdinalIgnoreCase)));

            var printingOptions = await _elasticPrintingData.GetAllPrintingOptions().ConfigureAwait(false);
            foreach (var option in (printingOptions ?? new()).Where(x => IsInFolder(x.UserFolder, path)))
            {
                option.UserFolder = null;
                var id = await _elasticPrintingData.GetPrintingOptionsId(option.GroupId).ConfigureAwait(false);
                await _elasticPrintingData.UpdatePrintingOptions(option, id).ConfigureAwait(false);
            }

            var scheduledReports = await _scheduledReportsService.GetScheduledReports().ConfigureAwait(false);
            foreach (var report in (scheduledReports ?? new()).Where(x => x.Reports != null).SelectMany(x => x.Reports)
                         .Where(x => x.Job != null && IsInFolder(x.Job.UserFolder, path)))
            {
                report.Job.UserFolder = null;
                await _scheduledReportsService.SaveScheduledReport(report, currentUser).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// The folder at path with the folders directly inside it; folders that cannot be read are
        /// left out. An empty path gives the roots.
        /// </summary>
        public UsersFoldersTree GetTree(string path = "")
        {
            if (string.IsNullOrEmpty(path))
            {
                return new UsersFoldersTree
                {
                    Name = string.Empty,
                    Path = string.Empty,
                    Folders = GetRoots().Select(x => new UsersFoldersTree { Name = x, Path = x }).ToList()
                };
            }

            var directory = new DirectoryInfo(path);
            var tree = new UsersFoldersTree { Name = directory.Name, Path = directory.FullName };

            try
            {
                foreach (var child in directory.EnumerateDirectories().OrderBy(x => x.Name, StringComparer.OrdinalIgnoreCase))
                {
                    if ((child.Attributes & (FileAttributes.Hidden | FileAttributes.System)) == 0)
                    {
                        tree.Folders.Add(new UsersFoldersTree { Name = child.Name, Path = child.FullName });
                    }
                }
            }
            catch (Exception e) when (e is UnauthorizedAccessException || e is IOException || e is System.Security.SecurityException)
            {
                Log.Logger.Warning($"User folder tree: {path} cannot be read: {e.Message}");
            }

            return tree;
        }

        private static bool IsInFolder(string folder, string path)
        {
            return folder != null && folder.StartsWith(path, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Applies the change to the user folders of each server configuration file there is,
        /// leaving its other settings as they are. False when there is none.
        /// </summary>
        private static bool UpdateUsersFolders(Action<List<UsersFolder>> change)
        {
            var basePath = AppDomain.CurrentDomain.BaseDirectory + ConfigFileName;
            var files = new[] { basePath + ".json", basePath + ".tmp" }.Where(File.Exists).ToList();
            if (files.Count == 0)
            {
                return false;
            }

            lock (_configLock)
            {
                foreach (var file in files)
                {
                    var config = JObject.Parse(File.ReadAllText(file));
                    var folders = config["UsersFolders"]?.ToObject<List<UsersFolder>>() ?? new List<UsersFolder>();
                    change(folders);
                    config["UsersFolders"] = JArray.FromObject(folders);
                    File.WriteAllText(file, config.ToString(Formatting.None));
                }
            }

            return true;
        }
    }
}
