/*
 * Drives two recurring jobs, both fired every 30 seconds: collecting files from the configured
 * server groups, and checking whether their servers answer a ping. Each timer callback suspends
 * its own timer on entry and re-arms it in its finally block, so a slow pass does not overlap the
 * next one. Once Abort is 1, the callback disposes the timer instead of re-arming it. The collect
 * pass starts one background job per group due for pulling and tracks it in the static
 * collectThreads list, guarded by collectThreadsLock, so a group gets no second job while one is
 * listed. Stop sets Abort and then waits a bounded time for listed jobs to finish.
 */
namespace ReviewerServices.Client.CollectData
{
    using System;
    using System.Linq;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;
    using Evritor.Reviewer.Common;
    using Evritor.Reviewer.Services.Enumerations;
    using Evritor.Reviewer.Services.Interfaces;
    using global::ReviewerServices.Data;
    using global::ReviewerServices.Data.HttpHandler;
    using global::ReviewerServices.Data.Models;
    using global::ReviewerServices.FtpServices;
    using global::ReviewerServices.PushServices;
    using Microsoft.EntityFrameworkCore;
    using Microsoft.Extensions.Options;
    using Newtonsoft.Json;
    using Serilog;

    /// <summary>
    /// Provides services for scheduling FTP pull operations.
    /// </summary>
    public class CollectDataScheduler : ICollectDataScheduler
    {
        /// <summary>
        /// Specifies the timer period.
        /// </summary>
        public static readonly TimeSpan TimerPeriod = TimeSpan.FromSeconds(30);

        /// <summary>
        /// The same object is the state of both timers and is handed to every collect run. Stop
        /// sets Abort to 1 through Interlocked.Exchange, and its wait loop reads Running.
        /// </summary>
        private readonly FtpPullState ftpPullState = new FtpPullState
        {
            Running = 0,
            Abort = 0,
        };

        private readonly IFtpPullGroups ftpPullGroups;
        private readonly ILogger logger;
        private PushOptions pushOptions;
        /// <summary>
        /// A single context is shared by the timer callbacks and all collect jobs. Every access to
        /// it in this class happens while holding AppConstants.serviceEFLock.
        /// </summary>
        private readonly ServicesDbContext context;
        private readonly INetworkUtilities networkUtilities;
        private readonly IErrorStoreService errorStoreService;
        private readonly ITranslations translations;

        /// <summary>
        /// A static list holds one entry per group, keyed by group Id. It is read and changed from
        /// the timer callbacks, from the collect threads through RemoveFromThreadList and from
        /// Stop, under collectThreadsLock.
        /// </summary>
        public static System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<int, ThreadWaiter>> collectThreads;

        /// <summary>
        /// This is static like collectThreads, so all instances of the scheduler serialize on the
        /// same lock.
        /// </summary>
        private static readonly object collectThreadsLock = new object();

        /// <summary>
        /// Initializes a new instance of the <see cref="CollectDataScheduler"/> class.
        /// </summary>
        /// <param name="ftpPullGroups">Implementation to use for ftp pulls.</param>
        /// <param name="pushOptions">configuration data from .json file.</param>
        /// <param name="context">Database context pointing to central database.</param>
        /// <param name="networkUtilities">ping functions.</param>
        /// <param name="errorStoreService">Error reporting service.</param>
        /// <param name="translations">Translates the text to the preferred language.</param>
        public CollectDataScheduler(IFtpPullGroups ftpPullGroups, IOptions<PushOptions> pushOptions, ServicesDbContext context, INetworkUtilities networkUtilities, IErrorStoreService errorStoreService, ITranslations translations)
        {
            this.logger = Log.Logger;
            this.ftpPullGroups = ftpPullGroups;
            // A null IOptions leaves pushOptions null. GetpushOptionsFromConfiguration then
            // throws, and IsIndexingEnabled catches that and answers true.
            this.pushOptions = pushOptions?.Value;
            this.context = context;
            this.networkUtilities = networkUtilities;
            this.errorStoreService = errorStoreService;
            this.translations = translations;
        }

        /// <summary>
        /// Gets or sets the item for the down time timer.
        /// </summary>
        protected System.Threading.Timer Timer { get; set; }

        /// <summary>
        /// Gets or sets the item for the server status timer.
        /// </summary>
        protected System.Threading.Timer ServerStatusTimer { get; set; }

        /// <summary>
        /// Gets a value indicating whether a service abort has been requested.
        /// </summary>
        public bool IsAborting => this.ftpPullState.Abort == 1;

        /// <summary>
        /// Starts the service.
        /// </summary>
        /// <param name="startAfter">Not used; the timers start after <see cref="TimerPeriod"/>.</param>
        /// <param name="period">Not used; the timers run every <see cref="TimerPeriod"/>.</param>
        public void Start(TimeSpan startAfter, TimeSpan period)
        {
            this.logger.Information("Starting Reviewer FTP pull service");
            // The static list is replaced, so entries from any earlier Start are dropped.
            collectThreads = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<int, ThreadWaiter>>();
            // Both timers first fire after TimerPeriod and then every TimerPeriod, whatever
            // startAfter and period say.
            this.Timer = new System.Threading.Timer(this.OnTimer, this.ftpPullState, TimerPeriod, TimerPeriod);
            this.ServerStatusTimer = new Timer(this.OnServerStatusTimer, this.ftpPullState, TimerPeriod, TimerPeriod);
        }

        /// <summary>
        /// Pings every server that is not disabled, and also its redundant address when R_Enable is
        /// set. It forwards changes of online state to the pull-groups service. The null check
        /// throws before the try block, so that exception is not logged here.
        /// </summary>
        private async void OnServerStatusTimer(object state)
        {
            if (state == null)
            {
                throw new ArgumentNullException(nameof(state));
            }

            var pullState = state as FtpPullState;
            if (pullState == null)
            {
                this.logger.Information("FTP pull state is absent");
                Timer.Change(TimerPeriod, TimerPeriod);
                return;
            }

            // Suspends this timer for the whole pass, so a pass longer than 30 seconds is not
            // started again while still running.
            this.ServerStatusTimer.Change(-1, -1);

            try
            {
                System.Collections.Generic.List<FtpServer> testedServers = null;
                await AppConstants.serviceEFLock.WaitAsync();
                try
                {
                    testedServers = this.context.FtpServer.Where(x => !x.Disabled).ToList();
                }
                catch (System.Exception e)
                {
                    Log.Logger.Error("Err in OnServerStatusTimer 1 : " + e.Message);
                    // On a failed read, the context is refreshed and testedServers stays null, so
                    // this pass checks no servers.
                    context.RefreshAll();
                }
                finally
                {
                    AppConstants.serviceEFLock.Release();
                }

                if (testedServers != null)
                {
                    foreach (var testedServer in testedServers)
                    {
                        // Checked before each server, so Stop can end a long pass early.
                        if (this.ftpPullState.Abort == 1)
                        {
                            break;
                        }
                        var wasOnline = testedServer.IsOnline;

                        // Because IsInstrumentThere is false ==> serverIsOnline is true when ping is successed
                        this.networkUtilities.InstrumentIsNotThere(testedServer, false);

                        // Only a change compared with the value before the ping is forwarded.
                        if (testedServer.IsOnline != wasOnline)
                        {
                            await this.ftpPullGroups.InstrumentStatus(testedServer.Id, testedServer.IsOnline);
                        }

                        if (testedServer.R_Enable)
                        {
                            var wasOnlineRedundant = testedServer.R_IsOnline;
                            // R_NetPort and Timeout are read with .Value, so a redundant-enabled
                            // server needs both set. A null throws and ends the whole pass in the
                            // outer catch.
                            testedServer.R_IsOnline = !this.networkUtilities.InstrumentIsNotThere(testedServer.R_NetAddress, testedServer.R_NetPort.Value, testedServer.Timeout.Value);
                            if (wasOnlineRedundant != testedServer.R_IsOnline)
                            {
                                await AppConstants.serviceEFLock.WaitAsync();
                                try
                                {
                                    // This saves every pending change tracked by the shared
                                    // context, including the IsOnline values updated by earlier
                                    // pings, not only R_IsOnline.
                                    await this.context.SaveChangesAsync();
                                }
                                finally
                                {
                                    AppConstants.serviceEFLock.Release();
                                }
                                await this.ftpPullGroups.RedundantInstrumentStatus(testedServer.Id, testedServer.R_IsOnline);
                            }
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                Log.Logger.Error("Err in OnServerStatusTimer 2 : " + e.Message);
            }
            finally
            {
                // On abort the timer is disposed, so no further status passes run.
                if (pullState.Abort == 1)
                {
                    this.ServerStatusTimer.Dispose();
                }
                else
                {
                    // enable the timer at the end always
                    this.ServerStatusTimer.Change(TimerPeriod, TimerPeriod);
                }
            }
        }

        /// <summary>
        /// One collect pass: suspend the timer, skip the pass if indexing is reported off, prune
        /// finished entries, then start a job for each due group that has no listed entry.
        /// </summary>
        private async void OnTimer(object state)
        {
            Timer.Change(-1, -1); // stops the timer
            try
            {
                if (state == null)
                {
                    throw new ArgumentNullException(nameof(state));
                }

                var pullState = state as FtpPullState;
                if (pullState == null)
                {
                    this.logger.Information("FTP pull state is absent");
                    Timer.Change(TimerPeriod, TimerPeriod);
                    return;
                }

                // if indexing is not enabled then skip collect data .
                if (!Task.Run(async () => { return await IsIndexingEnabled(); }).Result)
                {
                    // Only a successful status response with IndexingEnable false gets here,
                    // because IsIndexingEnabled answers true on any failure.
                    Timer.Change(TimerPeriod, TimerPeriod);
                    return;
                }
                lock (collectThreadsLock)
                {
                    for (int i = 0; i < collectThreads.Count; i++)
                    {
                        if (collectThreads[i].Value.IsComplete)
                        {
                            collectThreads.Remove(collectThreads[i]);
                        }
                    }
                }

                // Awaited outside the lock, because a lock block cannot contain an await.
                var groupToPull = await this.ftpPullGroups.GetFtpServerGroupsToPullAsync();

                try
                {
                    lock (collectThreadsLock)
                    {
                        // Remove entries from running list with null values/objects
                        // This is such that a null object (broken) never prevents running/restarting of the thread.
                        collectThreads.RemoveAll(x => x.Value == null);

                        // Cleanup all the completed threads
                        collectThreads.RemoveAll(x => (x.Value != null) && x.Value.IsComplete);

                        // AddThreads runs under the same lock, so its check for an existing entry
                        // and its add are atomic with respect to RemoveFromThreadList and Stop.
                        foreach (var wFtpServerGroup in groupToPull)
                        {
                            this.AddThreads(wFtpServerGroup, pullState);
                        }
                    }

                }
                catch (Exception ex)
                {
                    Log.Logger.Error("Err in OnTimer 2 : " + ex.Message);
                }


            }
            catch (Exception ex)
            {
                Log.Logger.Error("Err in OnTimer 1 : " + ex.Message);
            }
            finally
            {
                if (ftpPullState.Abort == 1)
                {
                    Timer.Dispose();
                }
                else
                {
                    // enable the timer at the end always
                    Timer.Change(TimerPeriod, TimerPeriod);
                }
            }
        }

        /// <summary>
        /// Starts work for a group only when no entry has its Id. The work goes to
        /// ThreadManager.RunThread, and the returned ThreadWaiter is kept under the group Id. The
        /// lambda captures groupToPull and pullState and wraps the async collect in
        /// AsyncUtil.RunSync.
        /// </summary>
        private void AddThreads(FtpServerGroup groupToPull, FtpPullState pullState)
        {
            if (!collectThreads.Any(x => x.Key == groupToPull.Id))
            {
                // Spawn a new thread
                var waiter = ThreadManager.RunThread(() =>
                {
                    AsyncUtil.RunSync(() => this.CollectThreadAsync(groupToPull, pullState));
                });

                collectThreads.Add(new System.Collections.Generic.KeyValuePair<int, ThreadWaiter>(groupToPull.Id, waiter));
            }
        }

        /// <summary>
        /// Runs the primary collect and then the redundant collect, when enabled, one after the
        /// other in the same job. It also records an online or offline notification when the ping
        /// result differs from WasOnline.
        /// </summary>
        private async Task CollectThreadAsync(FtpServerGroup groupToPull, FtpPullState pullState)
        {
            System.DateTime attemptCollectedTime = System.DateTime.UtcNow;

            // Only the group's first server is used. A group with an empty FtpServers throws
            // InvalidOperationException here.
            var server = groupToPull.FtpServers.First();
            var wasOnline = server.WasOnline;

            // Because IsInstrumentThere is false ==> serverIsOnline is true when ping is successed
            this.networkUtilities.InstrumentIsNotThere(server, true);
            if (server.IsOnline)
            {
                if (!wasOnline)
                {
                    // InstrumentStatus(true) is called in the finally block after the lock is
                    // released, so it is sent even if writing the notification failed.
                    await AppConstants.serviceEFLock.WaitAsync();
                    try
                    {
                        var message = this.translations.Translate(TranslationKey.instrument_online, "none");
                        this.errorStoreService.AddErrorToDb(new ErrorNotification
                        {
                            AttemptCollectedTime = attemptCollectedTime,
                            Message = message,
                            InstrumentName = groupToPull.Name,
                            ServerAddresses = server.NetAddress,
                        }, this.context);
                    }
                    catch (System.Exception e)
                    {
                        Log.Logger.Error("Unable to switch instrument to on : " + e.Message);
                        context.RefreshAll();
                    }
                    finally
                    {
                        AppConstants.serviceEFLock.Release();
                        await this.ftpPullGroups.InstrumentStatus(server.Id, true);
                    }
                }

                // The client is disposed when the collect returns. RemoveFromThreadList is passed
                // in so the collect code can drop this group's entry.
                using (var client = new CommonFTPClient(server.Protocol))
                {
                    this.logger.Information($"Starting Collect thread for {server.Protocol}://{server.NetAddress}:{server.NetPort}");
                    await this.ftpPullGroups.CollectFilesFromServerGroupsAsync(client, groupToPull, pullState, this.RemoveFromThreadList);
                };
            }
            else
            {
                // The flag carries the decision out of the locked section. It is set only after
                // AddErrorToDb succeeds, so InstrumentStatus(false) is sent only when the offline
                // notification was written.
                bool sendIstrumentStatus = false;
                await AppConstants.serviceEFLock.WaitAsync();
                try
                {
                    if (wasOnline)
                    {
                        var message = this.translations.Translate(TranslationKey.instrument_offline, "none");
                        this.errorStoreService.AddErrorToDb(new ErrorNotification
                        {
                            AttemptCollectedTime = attemptCollectedTime,
                            Message = message,
                            InstrumentName = groupToPull.Name,
                            ServerAddresses = server.NetAddress,
                        }, this.context);
                        sendIstrumentStatus = true;
                    }
                }
                catch (System.Exception e)
                {
                    Log.Logger.Error("Err in OnTimer collectThread : " + e.Message);
                    context.RefreshAll();
                }
                finally
                {
                    AppConstants.serviceEFLock.Release();
                    if (sendIstrumentStatus)
                    {
                        await this.ftpPullGroups.InstrumentStatus(server.Id, false);
                    }
                }
            }

            // Now collect redundant file first
            if (server.R_Enable)
            {
                // Runs whether or not the primary was online, using a new client of the same
                // protocol and redundantInstrument set to true.
                using (var client = new CommonFTPClient(server.Protocol))
                {
                    this.logger.Information($"Starting Collect thread for redundant {server.Protocol}://{server.R_NetAddress}:{server.R_NetPort}");
                    await this.ftpPullGroups.CollectFilesFromServerGroupsAsync(client, groupToPull, pullState, this.RemoveFromThreadList, redundantInstrument: true);
                }
            }
        }

        /// <summary>
        /// Removes a collect thread from the internal list.
        /// </summary>
        /// <param name="serverId">Server ID of the thread.</param>
        /// <returns>true if thread was successfully removed otherwise false.</returns>
        public bool RemoveFromThreadList(int serverId)
        {
            // Entries are keyed by group Id, as set in AddThreads. First throws when no entry has
            // the key, or when the list is null, and the catch turns that into false. With
            // duplicate keys only the first entry is removed.
            try
            {
                lock (collectThreadsLock)
                {
                    collectThreads.Remove(collectThreads.First(x => x.Key == serverId));
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Stops the service.
        /// </summary>
        public void Stop()
        {
            this.logger.Information("Stopping Reviewer FTP pull service");

            // Only the first Stop call takes the wait path; a repeated call logs and goes on to
            // the cleanup below.
            if (Interlocked.Exchange(ref this.ftpPullState.Abort, 1) == 1)
            {
                this.logger.Information("Service is already being stopped");
            }
            else
            {
                // Wait for current timer service to complete
                while (true)
                {
                    // The loop ends once Running is 0 or Abort has been put back to 0, polling
                    // every 100 ms.
                    if (this.ftpPullState.Running == 0)
                    {
                        break;
                    }

                    if (this.ftpPullState.Abort == 0)
                    {
                        break;
                    }

                    Thread.Sleep(100);
                }
            }

            if (this.Timer != null)
            {
                try
                {
                    // ObjectDisposedException is ignored because OnTimer disposes the timer itself
                    // when it sees Abort set.
                    this.Timer.Change(-1, 0);
                }
                catch (ObjectDisposedException)
                {
                }
            }

            if (collectThreads != null)
            {
                // Waits at most 10 rounds of 2 seconds, about 20 seconds in all, pruning null and
                // completed entries each round. Entries still running after that stay in the list.
                int eventsLeft = 10;
                while (collectThreads.Count() > 0 && eventsLeft > 0)
                {
                    logger.Information($"Reviewer Collect Data Stop {eventsLeft}, wait for " + collectThreads.Count() + " threads to stop..");
                    eventsLeft--;
                    Thread.Sleep(2000);

                    lock (collectThreadsLock)
                    {
                        // Remove entries from running list with null values/objects
                        // This is such that a null object (broken) never prevents running/restarting of the thread.
                        collectThreads.RemoveAll(x => x.Value == null);

                        // Cleanup all the completed threads
                        collectThreads.RemoveAll(x => (x.Value != null) && x.Value.IsComplete);
                    }
                }
            }

            this.logger.Information("Reviewer Collect Data service has stopped");
        }

        /// <summary>
        /// A non-success status, or any exception, answers true so that collection continues.
        /// Exceptions include bad configuration, a failed request, or JSON that deserializes to
        /// null.
        /// </summary>
        private async Task<bool> IsIndexingEnabled()
        {
            try
            {
                var hostDetail = GetpushOptionsFromConfiguration();
                using (var httpClient = new ReviewerHttpClient(new Uri(hostDetail.hostUri), insecure: false))
                {
                    var response = await httpClient.GetAsync(new Uri(hostDetail.Uri));
                    if (response.IsSuccessStatusCode)
                    {
                        return JsonConvert.DeserializeObject<ElasticStats>(await response.Content.ReadAsStringAsync()).IndexingEnable;
                    }
                    else
                    {
                        this.logger.Information("Failure in getting disk status during file collection");
                        return true;
                    }
                }
            }
            catch
            {
                this.logger.Information("Failure in getting disk status during file collection");
                return true;
            }
        }

        private (string Uri, string hostUri) GetpushOptionsFromConfiguration()
        {
            pushOptions.UpdateConfig();
            string hostUri = $"{pushOptions.Protocol}://{pushOptions.Domain}:{pushOptions.Port}/";
            return ($"{hostUri}{"api/es/status"}", hostUri);
        }
    }
}
