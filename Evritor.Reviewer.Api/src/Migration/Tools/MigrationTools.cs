using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Evritor.Reviewer.Api.Hosting;
using Evritor.Reviewer.Api.Migration.Data;
using Nest;
using Newtonsoft.Json;
using Serilog;

namespace Evritor.Reviewer.Api.Migration.Tools
{
    /// <summary>
    /// Moves the indices of the previous database (Elasticsearch 5, kept running beside the new one)
    /// into the current one, and removes the previous database once that is done.
    /// </summary>
    public static class MigrationTools
    {
        /// <summary>
        /// Where the previous database answers.
        /// </summary>
        public static Uri ES5Location { get; set; } = new Uri("http://127.0.0.1:9201");

        /// <summary>
        /// The Windows service of the previous database.
        /// </summary>
        public const string ES5ServiceId = "elasticsearch-service-x64";

        private static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        public static async Task<bool> ES5Ping()
        {
            try
            {
                using (var response = await Http.GetAsync(ES5Location).ConfigureAwait(false))
                {
                    return response.IsSuccessStatusCode;
                }
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException)
            {
                return false;
            }
        }

        /// <summary>
        /// The migration status of this run; the previous database's indices are listed the first
        /// time it answers.
        /// </summary>
        public static MigrationData GetMigrationData(IElasticClient elasticClient)
        {
            var status = ReviewerWebHostBuilder.MigrationStatus;
            if (status.Indices.Count == 0)
            {
                try
                {
                    status.Indices.AddRange(GetES5Indices().GetAwaiter().GetResult());
                }
                catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException)
                {
                    Log.Logger.Information("Previous database not reachable: " + e.Message);
                }
            }
            return status;
        }

        public static async Task DeleteIndex(string indexName)
        {
            using (var response = await Http.DeleteAsync(new Uri(ES5Location, Uri.EscapeDataString(indexName))).ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();
            }
            ReviewerWebHostBuilder.MigrationStatus.Indices.RemoveAll(x => x.Index == indexName);
        }

        /// <summary>
        /// Stops and removes the previous database's service. Only Windows has it; elsewhere nothing
        /// is removed and the answer is false.
        /// </summary>
        public static async Task<bool> UninstallES5()
        {
            if (!OperatingSystem.IsWindows())
            {
                Log.Logger.Information("No service of the previous database on this system");
                return false;
            }

            foreach (var arguments in new[] { "stop " + ES5ServiceId, "delete " + ES5ServiceId })
            {
                using (var process = Process.Start(new ProcessStartInfo("sc.exe", arguments) { CreateNoWindow = true, UseShellExecute = false }))
                {
                    await process.WaitForExitAsync().ConfigureAwait(false);
                    if (arguments.StartsWith("delete") && process.ExitCode != 0)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Copies one index of the previous database into an index of the same name here (reindex
        /// from the remote database), and notes the task and its outcome in the migration status.
        /// </summary>
        public static async Task ManualMigration(string indexName, IElasticClient elasticClient)
        {
            var status = GetMigrationData(elasticClient);
            var task = new MigrationTask
            {
                Indice = status.Indices.FirstOrDefault(x => x.Index == indexName) ?? new IndicesResponse { Index = indexName },
                Running = true,
                Start = DateTime.Now
            };
            status.Tasks.Add(task);

            var response = await elasticClient.ReindexOnServerAsync(r => r
                .Source(s => s.Remote(rm => rm.Host(ES5Location)).Index(indexName))
                .Destination(d => d.Index(indexName))
                .WaitForCompletion()).ConfigureAwait(false);

            task.Running = false;
            task.End = DateTime.Now;
            task.Finished = true;
            task.IsValid = response.IsValid;
            task.RunningTaskDocumentCount = response.Created + response.Updated;
            if (!response.IsValid)
            {
                task.ErrorMessage = response.ServerError?.ToString() ?? response.OriginalException?.Message;
                Log.Logger.Error("Migration of {Index} failed: {Error}", indexName, task.ErrorMessage);
            }
        }

        private static async Task<List<IndicesResponse>> GetES5Indices()
        {
            var json = await Http.GetStringAsync(new Uri(ES5Location, "_cat/indices?format=json&bytes=b")).ConfigureAwait(false);
            return JsonConvert.DeserializeObject<List<IndicesResponse>>(json) ?? new List<IndicesResponse>();
        }
    }
}
