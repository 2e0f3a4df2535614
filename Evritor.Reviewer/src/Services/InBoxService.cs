using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Evritor.Reviewer.Data.ElasticSearch.Interfaces;
using Evritor.Reviewer.Services.Interfaces;
using Microsoft.Extensions.DependencyInjection;
using Serilog;

namespace Evritor.Reviewer.Services
{
    /// <summary>
    /// Imports the files that the data-collection service drops into the inbox folders of the data
    /// path: InBoxFast first, then InBox and InBox1 to InBox4 (one per FTP server group), oldest
    /// file first. Each file is moved to its work folder (InBoxFastWork or InBoxWork) and imported
    /// from there; the import archives or rejects it, and the work copy is then removed. Files left
    /// in the work folders by an earlier run are imported first. The service lives for the whole
    /// process, so each import takes its services from a scope of its own.
    /// </summary>
    public class InBoxService : IInBoxService, IDisposable
    {
        public enum InboxServiceStatus
        {
            Stopped,
            InboxIdle,
            Running
        }

        /// <summary>
        /// The data-collection service spreads its FTP servers over InBox, InBox1 ... InBox4.
        /// </summary>
        private const int InboxFolderCount = 5;
        private static readonly TimeSpan PollingPeriod = TimeSpan.FromSeconds(5);

        private readonly IFileStorage _fileStorage;
        private readonly IServiceProvider _serviceProvider;
        private readonly IElasticIndexing _elasticIndexing;
        private readonly object _lock = new object();

        private CancellationTokenSource _cancellation;
        private Task _worker;
        private volatile InboxServiceStatus _status = InboxServiceStatus.Stopped;

        public InBoxService(IFileStorage fileStorage, IServiceProvider serviceProvider, IElasticIndexing elasticIndexing)
        {
            _fileStorage = fileStorage;
            _serviceProvider = serviceProvider;
            _elasticIndexing = elasticIndexing;
        }

        public void Start()
        {
            lock (_lock)
            {
                if (_worker != null)
                {
                    return;
                }

                foreach (var folder in InboxFolders().Concat(new[] { _fileStorage.InBoxWorkPath, _fileStorage.InBoxFastWorkPath }))
                {
                    _fileStorage.CreateDirectory(folder);
                }

                _cancellation = new CancellationTokenSource();
                _status = InboxServiceStatus.InboxIdle;
                var token = _cancellation.Token;
                _worker = Task.Run(() => Run(token));
                Log.Logger.Information("Inbox service started on " + _fileStorage.InBoxPath);
            }
        }

        /// <summary>
        /// Waits for the file being imported, if any, to finish.
        /// </summary>
        public void Stop()
        {
            Task worker;
            lock (_lock)
            {
                worker = _worker;
                _cancellation?.Cancel();
                _worker = null;
            }

            try
            {
                worker?.Wait();
            }
            catch (AggregateException)
            {
            }

            _status = InboxServiceStatus.Stopped;
            Log.Logger.Information("Inbox service stopped");
        }

        public int GetFileCount()
        {
            return InboxFolders().Sum(CountFiles);
        }

        public int GetWorkFileCount()
        {
            return CountFiles(_fileStorage.InBoxWorkPath) + CountFiles(_fileStorage.InBoxFastWorkPath);
        }

        public InboxServiceStatus GetStatus()
        {
            return _status;
        }

        public void Dispose()
        {
            Stop();
        }

        private async Task Run(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                try
                {
                    // While the database refuses imports (disk or database full), the files wait
                    // in the inbox instead of being taken and refused one by one.
                    var stats = _elasticIndexing.GetElasticSizeStats(false);
                    if (stats == null || stats.IndexingEnable)
                    {
                        string workFile;
                        while (!token.IsCancellationRequested && (workFile = NextWorkFile()) != null)
                        {
                            _status = InboxServiceStatus.Running;
                            await ImportWorkFile(workFile).ConfigureAwait(false);
                        }
                    }
                }
                catch (Exception e)
                {
                    Log.Logger.Error("Inbox service: " + e.Message);
                }

                _status = InboxServiceStatus.InboxIdle;

                try
                {
                    await Task.Delay(PollingPeriod, token).ConfigureAwait(false);
                }
                catch (TaskCanceledException)
                {
                }
            }
        }

        /// <summary>
        /// The next file to import, already in a work folder: one left there earlier, or else the
        /// oldest inbox file, moved there now. Null when there is nothing to do. A file that cannot
        /// be moved yet (still being written) is left for the next round.
        /// </summary>
        private string NextWorkFile()
        {
            var leftOver = OldestFile(new[] { _fileStorage.InBoxFastWorkPath, _fileStorage.InBoxWorkPath });
            if (leftOver != null)
            {
                return leftOver;
            }

            var fastFile = OldestFile(new[] { _fileStorage.InBoxFastPath });
            var file = fastFile ?? OldestFile(InboxFolders().Skip(1));
            if (file == null)
            {
                return null;
            }

            var workFile = Path.Combine(fastFile != null ? _fileStorage.InBoxFastWorkPath : _fileStorage.InBoxWorkPath, Path.GetFileName(file));
            try
            {
                File.Move(file, workFile, true);
                return workFile;
            }
            catch (IOException e)
            {
                Log.Logger.Warning($"Inbox file {file} not taken yet: {e.Message}");
                return null;
            }
        }

        private async Task ImportWorkFile(string workFile)
        {
            var fileName = Path.GetFileName(workFile);
            try
            {
                bool imported;
                using (var scope = _serviceProvider.CreateScope())
                using (var stream = new FileStream(workFile, FileMode.Open, FileAccess.Read))
                {
                    var imports = scope.ServiceProvider.GetRequiredService<IImports>();
                    imported = await imports.ImportSampleFile(stream, fileName, "application/octet-stream", stream.Length, null).ConfigureAwait(false);
                }

                // The import has archived the file or put a copy among the rejects.
                Log.Logger.Information($"Inbox import {(imported ? "done" : "refused")}: {fileName}");
                _fileStorage.DeleteFile(workFile);
            }
            catch (Exception e)
            {
                Log.Logger.Error($"Inbox import of {fileName} failed: {e.Message}");
                _fileStorage.CreateDirectory(_fileStorage.RejectsPath);
                File.Move(workFile, Path.Combine(_fileStorage.RejectsPath, fileName), true);
            }
        }

        /// <summary>
        /// The fast inbox first, then InBox, InBox1 ... InBox4.
        /// </summary>
        private IEnumerable<string> InboxFolders()
        {
            yield return _fileStorage.InBoxFastPath;
            yield return _fileStorage.InBoxPath;
            for (int i = 1; i < InboxFolderCount; i++)
            {
                yield return _fileStorage.InBoxPath + i;
            }
        }

        private static string OldestFile(IEnumerable<string> folders)
        {
            return folders.Where(Directory.Exists)
                .SelectMany(folder => new DirectoryInfo(folder).EnumerateFiles())
                .OrderBy(file => file.LastWriteTimeUtc)
                .ThenBy(file => file.Name, StringComparer.Ordinal)
                .FirstOrDefault()?.FullName;
        }

        private static int CountFiles(string folder)
        {
            return Directory.Exists(folder) ? Directory.EnumerateFiles(folder).Count() : 0;
        }
    }
}
