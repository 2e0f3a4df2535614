/*
 * Manages one organisation's Elasticsearch indices. Index names are built from the configured
 * organisation id, and the first time a name is requested the index is created on the server with
 * shard and replica settings and one shared mapping. Names known to exist are kept in a static
 * dictionary shared by every instance in the process. Administrative methods delete an index or
 * all of one group's documents, list the monthly time-series indices (parsed from the _cat API)
 * together with their zip files on disk, and open, close or back up an index found by its uuid.
 * Statistics combine drive space, index store size, node figures and GC memory into a cached
 * ElasticStats, and node samples go into a static queue trimmed to one day.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Evritor.Reviewer.Data.ElasticSearch.DataModels;
using Evritor.Reviewer.Data.ElasticSearch.Interfaces;
using Evritor.Reviewer.Data.Interfaces;
using ElasticsearchStats = Evritor.Reviewer.Domain.ElasticsearchStats;
using Nest;
using Newtonsoft.Json;
using Serilog;

namespace Evritor.Reviewer.Data.ElasticSearch
{
    /// <summary>
    /// The organisation's indices: one metadata index ("{organisation}_metadata") for groups,
    /// batches, settings and imported files, and one time-series index per month
    /// ("{organisation}_ts_{yyyy}_{MM}") for samples, statuses and messages, read together through
    /// "{organisation}_ts_*". Indices are created with every string field a keyword (exact
    /// matching, as the term queries need) except the free-text QueryField.
    /// </summary>
    public class ElasticIndexing : IElasticIndexing
    {
        private const string MetadataSuffix = "metadata";
        private const string TimeSeriesInfix = "ts";
        /// <summary>
        /// Folder names under the data path, or under the application directory when DataPath is
        /// null. Zip files are listed from both folders, but IndexBackup writes only into Backup.
        /// </summary>
        private const string BackupFolder = "Backup";
        private const string SnapshotFolder = "Snapshot";

        /// <summary>
        /// Disk space, in percent of the drive, below which imports stop (DiskStatus
        /// ErrorDiskFull), and below which a warning is shown.
        /// </summary>
        private const int MinFreeDiskSpacePercent = 5;
        private const int MinFreeDiskSpaceWarningPercent = 15;

        /// <summary>
        /// Size statistics are read from the server at most this often unless forced.
        /// </summary>
        private static readonly TimeSpan StatsLifetime = TimeSpan.FromMinutes(1);

        /// <summary>
        /// Shared by every instance: samples from any ElasticIndexing go into this one queue, and
        /// ReadNodeStats trims it from the oldest end.
        /// </summary>
        private static readonly ConcurrentQueue<ElasticsearchStats> NodeStatsSamples = new ConcurrentQueue<ElasticsearchStats>();
        /// <summary>
        /// Index names already confirmed or created, shared across instances so the server is asked
        /// again only for unknown names. The values are always true; only the keys matter, and the
        /// delete methods remove them.
        /// </summary>
        private static readonly ConcurrentDictionary<string, bool> InitializedIndices = new ConcurrentDictionary<string, bool>();

        private readonly IElasticClient _elastic;
        private readonly IDataConfiguration _dataConfiguration;
        /// <summary>
        /// Guards _stats and _statsTime, which hold the cached result of GetElasticSizeStats and
        /// the UTC time it was built.
        /// </summary>
        private readonly object _statsLock = new object();
        private ElasticStats _stats;
        private DateTime _statsTime;

        public ElasticIndexing(IElasticClient elastic, IDataConfiguration dataConfiguration)
        {
            _elastic = elastic;
            // The configuration is read on every call (organisation id, data path, shard counts)
            // rather than copied here.
            _dataConfiguration = dataConfiguration ?? throw new ArgumentNullException(nameof(dataConfiguration));
        }

        #region Names

        /// <summary>
        /// The organisation's metadata index, created with its mapping on first use.
        /// </summary>
        public string GetMetadataIndex(int organizationId)
        {
            // Invariant formatting keeps culture-specific digits out of the name; for example,
            // organisation 12 gives "12_metadata".
            var index = FormattableString.Invariant($"{organizationId}_{MetadataSuffix}");
            // Only the local cache is checked here. Until InitializeIndex succeeds, every call
            // asks the server again.
            if (!InitializedIndices.ContainsKey(index))
            {
                InitializeIndex(index);
            }
            return index;
        }

        public string GetTimeSeriesReadIndex(int organizationId)
        {
            // A wildcard pattern used for reading and for the _cat listings. It is never created
            // itself, so it matches nothing until a monthly index exists.
            return FormattableString.Invariant($"{organizationId}_{TimeSeriesInfix}_*");
        }

        /// <summary>
        /// The month's index of the timestamp (in UTC), created on first use.
        /// </summary>
        public string GetTimeSeriesWriteIndex(int organizationId, DateTimeOffset timestamp)
        {
            // Converting to UTC first means a timestamp with an offset is filed under its UTC
            // month, even when its local month differs.
            var utc = timestamp.UtcDateTime;
            // D4 and D2 pad the numbers, so month 3 becomes "03" and the names sort in time order.
            var index = FormattableString.Invariant($"{organizationId}_{TimeSeriesInfix}_{utc.Year:D4}_{utc.Month:D2}");
            if (!InitializedIndices.ContainsKey(index))
            {
                InitializeIndex(index);
            }
            return index;
        }

        #endregion

        #region Index administration

        public bool IndexExists(string indexName)
        {
            return _elastic.Indices.Exists(indexName).Exists;
        }

        public void DeleteIndex(string indexName)
        {
            // The cache entry is removed whatever the delete returned, so the next Get…Index call
            // asks the server again and recreates the index if it is gone.
            _elastic.Indices.Delete(indexName);
            InitializedIndices.TryRemove(indexName, out _);
        }

        public async Task DeleteIndexAsync(string indexName)
        {
            await _elastic.Indices.DeleteAsync(indexName).ConfigureAwait(false);
            InitializedIndices.TryRemove(indexName, out _);
        }

        /// <summary>
        /// Creates the index with the configured shards and replicas when it does not exist yet.
        /// </summary>
        public void InitializeIndex(string indexName)
        {
            if (!IndexExists(indexName))
            {
                // Shard count is raised to at least 1 and replicas to at least 0, so a zero or
                // negative setting still gives a valid request; for example, NumberOfShards 0
                // becomes 1.
                var response = _elastic.Indices.Create(indexName, c => c
                    .Settings(s => s
                        .NumberOfShards(Math.Max(_dataConfiguration.NumberOfShards, 1))
                        .NumberOfReplicas(Math.Max(_dataConfiguration.NumberOfReplicas, 0)))
                    .Map(m => MapDocuments(m)));

                // Another caller may have created it meanwhile; only a failure that leaves no index
                // is reported.
                if (!response.IsValid && !IndexExists(indexName))
                {
                    // The server's error is preferred; the transport exception message is used
                    // when no server answer arrived.
                    Log.Logger.Error("Index {Index} could not be created: {Error}", indexName, response.ServerError?.ToString() ?? response.OriginalException?.Message);
                    // Returning before the cache line leaves the name unregistered, so the next
                    // Get…Index call tries again.
                    return;
                }
            }
            // Reached when the index already existed or now exists, whether this call or another
            // caller created it.
            InitializedIndices[indexName] = true;
        }

        /// <summary>
        /// The fields of every kind of document the indices hold, as their classes declare them,
        /// and the fields of the sample documents; other string fields are keywords.
        /// </summary>
        private static ITypeMapping MapDocuments(TypeMappingDescriptor<object> mapping)
        {
            // All these classes share one mapping per index, so each property name is mapped once
            // for every kind of document. The dynamic template turns any other string field into a
            // keyword.
            return mapping
                .DynamicTemplates(d => d
                    .DynamicTemplate("strings_as_keywords", t => t
                        .MatchMappingType("string")
                        .Mapping(k => k.Keyword(kw => kw))))
                .Properties(p => p
                    .Keyword(k => k.Name("docType"))
                    .Date(dt => dt.Name("@timestamp"))
                    .Keyword(k => k.Name("GroupId"))
                    .Keyword(k => k.Name("FileId"))
                    .Keyword(k => k.Name("Simplex"))
                    .Keyword(k => k.Name("RecStatus")))
                .AutoMap<GroupRecord>()
                .AutoMap<CustomGroupRecord>()
                .AutoMap<Batch>()
                .AutoMap<DataFile>()
                .AutoMap<SegmentRecord>()
                .AutoMap<SampleStatus>()
                .AutoMap<MessageRecord>()
                .AutoMap<ChannelPropertiesRecord>()
                .AutoMap<PrintingOptions>()
                .AutoMap<PrintEntry>()
                .AutoMap<Printer>()
                .AutoMap<PrintingService>()
                .AutoMap<UserImage>()
                .AutoMap<DataModels.GlobalOptions>()
                .AutoMap<OpcUaConfig>()
                .AutoMap<ServiceUser>()
                .AutoMap<UserProfileData>();
        }

        /// <summary>
        /// Creates the metadata index and the current month's time-series index; false when the
        /// server cannot be reached or either is missing afterwards.
        /// </summary>
        public Task<bool> DatabaseInit()
        {
            try
            {
                var metadataIndex = GetMetadataIndex(_dataConfiguration.OrganisationId);
                // If GetMetadataIndex just created the index, this only repeats the exists check;
                // after a failed first attempt it is a second try.
                InitializeIndex(metadataIndex);
                // Only the current UTC month's index is created here; later months are created
                // when writes reach them.
                var timeSeriesIndex = GetTimeSeriesWriteIndex(_dataConfiguration.OrganisationId, DateTimeOffset.UtcNow);
                // Both indices are checked on the server rather than in the cache, so a failed
                // creation gives false.
                return Task.FromResult(IndexExists(metadataIndex) && IndexExists(timeSeriesIndex));
            }
            catch (Exception e)
            {
                Log.Logger.Error(e, "Database initialisation failed");
                return Task.FromResult(false);
            }
        }

        /// <summary>
        /// Removes everything stored for the group: its samples, statuses and messages in the
        /// time-series indices and its documents (group, segments, batches, files, settings) in
        /// the metadata index.
        /// </summary>
        public async Task<bool> DeleteGroup(string groupId)
        {
            var organisationId = _dataConfiguration.OrganisationId;
            // Time-series documents are matched on GroupId in either spelling. Refresh makes the
            // deletions visible to searches once the call returns.
            var timeSeries = await _elastic.DeleteByQueryAsync<object>(d => d
                .Index(GetTimeSeriesReadIndex(organisationId))
                .Refresh()
                .Query(q => q.Term(t => t.Field("GroupId").Value(groupId)) || q.Term(t => t.Field("groupId").Value(groupId))))
                .ConfigureAwait(false);
            // In the metadata index, the group's own document matches by id and its other
            // documents match by groupId.
            var metadata = await _elastic.DeleteByQueryAsync<object>(d => d
                .Index(GetMetadataIndex(organisationId))
                .Refresh()
                .Query(q => q.Term(t => t.Field("groupId").Value(groupId)) || q.Term(t => t.Field("id").Value(groupId))))
                .ConfigureAwait(false);
            // Both deletes always run. True only when both requests were valid; deletions made by
            // the first are kept even when the second fails.
            return timeSeries.IsValid && metadata.IsValid;
        }

        /// <summary>
        /// The years that have a time-series index, newest first.
        /// </summary>
        public async Task<List<int>> IndexYearList()
        {
            // Several months of one year collapse into a single entry, so twelve monthly indices
            // of one year give that year once.
            return (await IndexList().ConfigureAwait(false)).Select(x => x.Year).Distinct().OrderByDescending(x => x).ToList();
        }

        /// <summary>
        /// The organisation's time-series indices (of one year when given), oldest first, with
        /// the backup and snapshot files kept for each.
        /// </summary>
        public async Task<List<ElasticIndice>> IndexList(int? year = null)
        {
            var organisationId = _dataConfiguration.OrganisationId;
            // A null answer from the _cat listing becomes an empty list, so an unreachable listing
            // yields an empty result rather than an exception.
            var indices = await _elastic.LowGetQuery<List<ElasticIndice>>(
                "_cat/indices/" + GetTimeSeriesReadIndex(organisationId) + "?format=json").ConfigureAwait(false)
                ?? new List<ElasticIndice>();

            var result = new List<ElasticIndice>();
            foreach (var indice in indices)
            {
                var parts = (indice.Index ?? string.Empty).Split('_');
                // Only names of exactly four underscore-separated parts whose third and fourth
                // parts are plain digits are kept. NumberStyles.None rejects signs and spaces, so
                // a part such as "+3" skips the index.
                if (parts.Length != 4
                    || !int.TryParse(parts[2], NumberStyles.None, CultureInfo.InvariantCulture, out int indexYear)
                    || !int.TryParse(parts[3], NumberStyles.None, CultureInfo.InvariantCulture, out int indexMonth))
                {
                    continue;
                }

                if (year.HasValue && year.Value != indexYear)
                {
                    continue;
                }

                // The organisation id is kept as the text of the first part, not parsed.
                indice.OrganisationId = parts[0];
                indice.Year = indexYear;
                indice.Month = indexMonth;
                indice.Backups = ZipFiles(BackupFolder, indice.Index);
                indice.Snapshots = ZipFiles(SnapshotFolder, indice.Index);
                // IsBackuped counts backup files only, not snapshots.
                indice.IsBackuped = indice.Backups.Count > 0;
                // The size of the earliest-created zip among backups and snapshots together, or
                // null when there are none.
                indice.BackupFileSize = indice.Backups.Concat(indice.Snapshots).OrderBy(x => x.CreatedAt).FirstOrDefault()?.Size;
                result.Add(indice);
            }

            // Sorted by the parsed numbers, because the _cat listing returns indices in no set
            // order.
            return result.OrderBy(x => x.Year).ThenBy(x => x.Month).ToList();
        }

        public async Task<bool> IndexClose(string uuid)
        {
            // Only this organisation's time-series indices are searched. An unknown uuid gives
            // false without any close request.
            var index = await IndexNameOf(uuid).ConfigureAwait(false);
            return index != null && (await _elastic.Indices.CloseAsync(index).ConfigureAwait(false)).IsValid;
        }

        public async Task<bool> IndexOpen(string uuid)
        {
            var index = await IndexNameOf(uuid).ConfigureAwait(false);
            return index != null && (await _elastic.Indices.OpenAsync(index).ConfigureAwait(false)).IsValid;
        }

        /// <summary>
        /// Writes every document of the index as one JSON line ({"_id":…,"_source":…}) into
        /// "{index}_{yyyyMMddHHmmss}.zip" in the Backup folder of the data path.
        /// </summary>
        public async Task<bool> IndexBackup(string uuid)
        {
            var index = await IndexNameOf(uuid).ConfigureAwait(false);
            if (index == null)
            {
                return false;
            }

            // The same fallback as ZipFiles, so a backup written here appears in IndexList.
            var folder = Path.Combine(_dataConfiguration.DataPath ?? AppContext.BaseDirectory, BackupFolder);
            Directory.CreateDirectory(folder);
            // The name matches the "{index}_*.zip" pattern that ZipFiles searches.
            var fileName = Path.Combine(folder, FormattableString.Invariant($"{index}_{DateTime.UtcNow:yyyyMMddHHmmss}.zip"));

            try
            {
                // The writer uses UTF-8 without a byte-order mark, so each line is plain JSON.
                using (var zip = ZipFile.Open(fileName, ZipArchiveMode.Create))
                using (var writer = new StreamWriter(zip.CreateEntry(index + ".jsonl").Open(), new UTF8Encoding(false)))
                {
                    // Reads the index 1000 hits per page, keeping the scroll context alive for two
                    // minutes between pages.
                    var page = await _elastic.SearchAsync<object>(s => s.Index(index).MatchAll().Size(1000).Scroll("2m")).ConfigureAwait(false);
                    // An empty page ends the loop, and so does an invalid response, which is then
                    // reported below.
                    while (page.IsValid && page.Hits.Count > 0)
                    {
                        foreach (var hit in page.Hits)
                        {
                            await writer.WriteLineAsync(JsonConvert.SerializeObject(new { _id = hit.Id, _source = hit.Source })).ConfigureAwait(false);
                        }
                        page = await _elastic.ScrollAsync<object>("2m", page.ScrollId).ConfigureAwait(false);
                    }
                    // The server-side scroll context is released before validity is checked, so it
                    // is freed on the failure path as well.
                    if (!string.IsNullOrEmpty(page.ScrollId))
                    {
                        await _elastic.ClearScrollAsync(c => c.ScrollId(page.ScrollId)).ConfigureAwait(false);
                    }
                    if (!page.IsValid)
                    {
                        // The using blocks close the zip before the catch runs, so the catch can
                        // delete the incomplete file and return false.
                        throw new IOException("Reading index " + index + " failed");
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                Log.Logger.Error(e, "Backup of index {Index} failed", index);
                if (File.Exists(fileName))
                {
                    File.Delete(fileName);
                }
                return false;
            }
        }

        #endregion

        #region Statistics

        /// <summary>
        /// Disk, database and memory figures; read anew at most once a minute unless forceUpdate.
        /// Indexing stops when the drive of the data path has less free space than
        /// MinFreeDiskSpacePercent.
        /// </summary>
        public ElasticStats GetElasticSizeStats(bool forceUpdate)
        {
            lock (_statsLock)
            {
                // The cached result is returned while it is under a minute old. Holding the lock
                // makes concurrent callers wait for one refresh instead of each querying the
                // server.
                if (!forceUpdate && _stats != null && DateTime.UtcNow - _statsTime < StatsLifetime)
                {
                    return _stats;
                }

                // Both warning settings use the same 15 percent. Status fields start as Unknown
                // and change only when their reading succeeds.
                var stats = new ElasticStats
                {
                    Settings_MinFreeDiskSpace = MinFreeDiskSpacePercent,
                    Setting_MinFreeDiskSpaceWarning = MinFreeDiskSpaceWarningPercent,
                    Setting_MinFreeElasticSpaceWarning = MinFreeDiskSpaceWarningPercent,
                    DiskStatus = ElasticStatStatusEnum.Unknown,
                    ElasticStatus = ElasticStatStatusEnum.Unknown,
                };

                try
                {
                    // Free space is measured on the root drive of the data path, not on the
                    // Elasticsearch server's own disk.
                    var drive = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(_dataConfiguration.DataPath ?? AppContext.BaseDirectory)));
                    stats.TotalDiskSize = drive.TotalSize;
                    stats.FreeDiskSize = drive.AvailableFreeSpace;
                    // For example, 1000 GB total with 40 GB free gives 4 %, which is
                    // ErrorDiskFull; 100 GB free gives 10 %, Warning; 200 GB free gives Ok. A zero
                    // total size counts as 0 % free.
                    var freePercent = drive.TotalSize > 0 ? 100.0 * drive.AvailableFreeSpace / drive.TotalSize : 0;
                    stats.DiskStatus = freePercent < MinFreeDiskSpacePercent ? ElasticStatStatusEnum.ErrorDiskFull
                        : freePercent < MinFreeDiskSpaceWarningPercent ? ElasticStatStatusEnum.Warning
                        : ElasticStatStatusEnum.Ok;
                    stats.ElasticsearchMaxSize = drive.TotalSize;
                }
                catch (Exception e) when (e is IOException || e is ArgumentException || e is UnauthorizedAccessException)
                {
                    Log.Logger.Warning("Disk figures not available: {Message}", e.Message);
                }

                // Store size is summed over all indices on the server, not only this
                // organisation's. On failure the size stays 0 and ElasticStatus stays Unknown.
                var indexStats = _elastic.Indices.Stats(Indices.All);
                if (indexStats.IsValid)
                {
                    stats.ElasticsearchSize = indexStats.Stats?.Total?.Store?.SizeInBytes ?? 0;
                    stats.ElasticStatus = ElasticStatStatusEnum.Ok;
                }

                // This also records a history sample, so every refresh of these figures adds one.
                var node = ReadNodeStats(_elastic.Nodes.Stats());
                if (node != null)
                {
                    stats.CpuPercent = node.Cpu_percent;
                }

                var memory = GC.GetGCMemoryInfo();
                stats.TotalMemory = memory.TotalAvailableMemoryBytes;
                // GC figures describe memory as the runtime sees it; for example, 16 GB available
                // and a 12 GB load give 4 GB free and 25 percent.
                stats.FreeMemory = Math.Max(memory.TotalAvailableMemoryBytes - memory.MemoryLoadBytes, 0);
                stats.FreeMemoryInPercent = memory.TotalAvailableMemoryBytes > 0
                    ? (int)(100 * stats.FreeMemory / memory.TotalAvailableMemoryBytes)
                    : 0;
                // Only a full disk stops indexing; a failed disk reading leaves DiskStatus Unknown
                // and indexing enabled.
                stats.IndexingEnable = stats.DiskStatus != ElasticStatStatusEnum.ErrorDiskFull;

                // Stored even when some figures are missing, so failed readings are not retried
                // until the minute has passed.
                _stats = stats;
                _statsTime = DateTime.UtcNow;
                return stats;
            }
        }

        /// <summary>
        /// The server's node statistics; each call also adds a sample to the history.
        /// </summary>
        public async Task<NodesStatsResponse> NodeStats()
        {
            var response = await _elastic.Nodes.StatsAsync().ConfigureAwait(false);
            // The sample is discarded here; the call is made only so that the history gains an
            // entry.
            ReadNodeStats(response);
            return response;
        }

        /// <summary>
        /// The node samples taken between start and end, oldest first.
        /// </summary>
        public List<ElasticsearchStats> NodeStatsHistory(DateTime start, DateTime end)
        {
            // Samples carry local time (DateTime.Now), so start and end are compared as local
            // times.
            return NodeStatsSamples.Where(x => x.Timastamp >= start && x.Timastamp <= end).OrderBy(x => x.Timastamp).ToList();
        }

        /// <summary>
        /// Takes the first node's CPU and heap figures as a history sample; a day of samples is
        /// kept.
        /// </summary>
        private static ElasticsearchStats ReadNodeStats(NodesStatsResponse response)
        {
            // A null or invalid response gives null and records no sample. With several nodes,
            // only the first one returned is sampled.
            var node = response != null && response.IsValid ? response.Nodes?.Values.FirstOrDefault() : null;
            if (node == null)
            {
                return null;
            }

            var sample = new ElasticsearchStats
            {
                Timastamp = DateTime.Now,
                Cpu_percent = (int)(node.Process?.CPU?.Percent ?? 0),
                Os_Cpu_Percent = (int)(node.OperatingSystem?.Cpu?.Percent ?? 0),
                Heap_used_in_bytes = node.Jvm?.Memory?.HeapUsedInBytes ?? 0,
                Heap_max_in_bytes = node.Jvm?.Memory?.HeapMaxInBytes ?? 0,
            };
            NodeStatsSamples.Enqueue(sample);
            // Trimming starts at the front: entries are dropped while the oldest is more than a
            // day old, and the loop stops at the first younger sample.
            while (NodeStatsSamples.TryPeek(out var oldest) && oldest.Timastamp < DateTime.Now.AddDays(-1))
            {
                NodeStatsSamples.TryDequeue(out _);
            }
            return sample;
        }

        #endregion

        /// <summary>
        /// Lists the time-series indices anew on each call and gives null when the listing fails or
        /// no index has the uuid.
        /// </summary>
        private async Task<string> IndexNameOf(string uuid)
        {
            var indices = await _elastic.LowGetQuery<List<ElasticIndice>>(
                "_cat/indices/" + GetTimeSeriesReadIndex(_dataConfiguration.OrganisationId) + "?format=json").ConfigureAwait(false);
            return indices?.FirstOrDefault(x => x.Uuid == uuid)?.Index;
        }

        private List<ElasticIndiceZipFile> ZipFiles(string folderName, string index)
        {
            var folder = Path.Combine(_dataConfiguration.DataPath ?? AppContext.BaseDirectory, folderName);
            if (!Directory.Exists(folder))
            {
                return new List<ElasticIndiceZipFile>();
            }

            // Files are matched by index-name prefix and ordered by UTC creation time. CreatedAt
            // holds local time, and Size holds the byte count as invariant text.
            return new DirectoryInfo(folder).GetFiles(index + "_*.zip")
                .OrderBy(f => f.CreationTimeUtc)
                .Select(f => new ElasticIndiceZipFile
                {
                    CreatedAt = f.CreationTime,
                    FileName = f.Name,
                    Size = f.Length.ToString(CultureInfo.InvariantCulture)
                })
                .ToList();
        }
    }
}
