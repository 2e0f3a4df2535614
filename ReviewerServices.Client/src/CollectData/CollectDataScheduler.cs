using Evritor.Reviewer.Common;
using Evritor.Reviewer.Services.Enumerations;
using Evritor.Reviewer.Services.Interfaces;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using ReviewerServices.Data;
using ReviewerServices.Data.HttpHandler;
using ReviewerServices.Data.Models;
using ReviewerServices.FtpServices;
using ReviewerServices.PushServices;
using Serilog;
using Serilog.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace ReviewerServices.Client.CollectData
{
    public class CollectDataScheduler : ICollectDataScheduler
    {
        private readonly IFtpPullGroups ftpPullGroups;
        private readonly ILogger logger;
        private PushOptions pushOptions;
        private readonly ServicesDbContext context;
        private readonly INetworkUtilities networkUtilities;
        private readonly IErrorStoreService errorStoreService;

        private readonly ITranslations translations;

        public static readonly TimeSpan TimerPeriod = TimeSpan.FromSeconds(30);

        public CollectDataScheduler(IFtpPullGroups ftpPullGroups,
                                    IOptions<PushOptions> pushOptions,
                                    ServicesDbContext context,
                                    INetworkUtilities networkUtilities,
                                    IErrorStoreService errorStoreService,
                                    ITranslations translations          )
        {
            logger = Log.Logger;
            this.ftpPullGroups = ftpPullGroups;
            this.pushOptions = pushOptions?.Value;
            this.context = context;
            this.networkUtilities = networkUtilities;
            this.errorStoreService = errorStoreService;
            this.translations = translations;
        }

        public static List<KeyValuePair<int, ThreadWaiter>> collectThreads;

        /// <summary>
        /// Running and Abort are 0 or 1 flags. Stop sets Abort with Interlocked.Exchange, and both
        /// timer callbacks stop rescheduling themselves once it is 1.
        /// </summary>
        private readonly FtpPullState ftpPullState = new FtpPullState { Running = 0, Abort = 0 };
        protected Timer Timer { get; set; }
        protected Timer ServerStatusTimer { get; set; }

        public bool IsAborting => ftpPullState.Abort == 1;
      /// <summary>
		/// Start the FTP Pull Timer service
		/// </summary>
		public void Start(TimeSpan startAfter, TimeSpan period)
        {
            logger.Information("Starting Reviewer FTP pull service");
            collectThreads = new List<KeyValuePair<int, ThreadWaiter>>();

            // Both timers get TimerPeriod for their due time and their period, so startAfter and
            // period are not used. The first tick comes 30 seconds after Start.
            Timer = new Timer(OnTimer, ftpPullState, TimerPeriod, TimerPeriod);
            ServerStatusTimer = new Timer(OnServerStatusTimer, ftpPullState, TimerPeriod, TimerPeriod);
        }

        private async void OnServerStatusTimer(object state)
        {
            if (state == null)
            {
                throw new ArgumentNullException(nameof(state));
            }
            FtpPullState pullState = state as FtpPullState;
            if (pullState == null)
            {
                // No state object to synchronise with!!
                logger.Information("FTP pull state is absent");
                // This branch turns Timer back on, not ServerStatusTimer. ServerStatusTimer is
                // only switched off further down, after this return.
                Timer.Change(TimerPeriod, TimerPeriod);
                return;
            }

            // Turn this timer off while the callback runs, so a slow status sweep can't overlap
            // the next tick. The finally block either turns it back on or disposes it.
            ServerStatusTimer.Change(-1, -1);

            try
            {
                List<FtpServer> testedServers = null;

                //collect the current testing server list
                await AppConstants.serviceEFLock.WaitAsync();
                try
                {
                    // If this query throws, testedServers stays null. The foreach below then
                    // throws, and the outer catch logs it.
                    testedServers = context.FtpServer.Where(x => x.Disabled == false).ToList();
                }
                //in case the ef context has been invalidated after a db restore from backup
                catch (Exception ex)
                {
                    Log.Logger.Error("Err in OnServerStatusTimer : " + ex.Message);
                    context.RefreshAll();
                }
                finally
                {
                    AppConstants.serviceEFLock.Release();
                }

                //Check all the servers
                foreach (FtpServer f in testedServers)
                {
                    //check for Abort
                    if (ftpPullState.Abort == 1)
                        break;

                    // Keep the old flag so that only a real change is pushed. InstrumentIsNotThere
                    // is called with false here and updates f.IsOnline.
                    bool wasOnline = f.IsOnline;
                    networkUtilities.InstrumentIsNotThere(f, false);

                    //if the value has changed, let's tell those listening
                    if (f.IsOnline != wasOnline)
                    {
                        // Only changes are pushed. A server that stays offline or stays online
                        // sends nothing on each sweep.
                        await ftpPullGroups.InstrumentStatus(f.Id, f.IsOnline);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Logger.Error("Err in OnServerStatusTimer : " + ex.Message);
            }
            finally
            {
                // After Abort the timer is disposed rather than turned back on, so this status
                // loop ends for good.
                if (pullState.Abort == 1)
                {
                    ServerStatusTimer.Dispose();
                }
                else
                {
                    ServerStatusTimer.Change(TimerPeriod, TimerPeriod);
                }

            }

        }


        private async void OnTimer(object state)
        {
            // Stop the timer before doing anything else, so a long run of this callback is never
            // entered again by the next 30-second tick. Every exit path turns it back on, or
            // disposes it after Abort.
            Timer.Change(-1, -1);

            try
            {


                if (state == null)
                {
                    throw new ArgumentNullException(nameof(state));
                }

                FtpPullState pullState = state as FtpPullState;
                if (pullState == null)
                {
                    // No state object to synchronise with!!
                    logger.Information("FTP pull state is absent");
                    Timer.Change(TimerPeriod, TimerPeriod);
                    return;
                }

                //first get the disk stats from elasticsearch and see if we can proceed with new collect
                bool isIndexingEnabled = Task.Run(async () => await IsIndexingEnabled()).Result;

                if (!isIndexingEnabled)
                {
                    Timer.Change(TimerPeriod, TimerPeriod);
                    return;
                }


                //clear completed ftp-pulls
                await AppConstants.serviceCollectThreadLock.WaitAsync();
                try
                {
                    for (int i = collectThreads.Count - 1; i >= 0; i--)
                    {
                        if (collectThreads[i].Value.IsComplete)
                        {
                            collectThreads.RemoveAt(i);
                        }
                    }
                }
                finally
                {
                    AppConstants.serviceCollectThreadLock.Release();
                }

                IEnumerable<FtpServerGroup> groupsToPull = await ftpPullGroups.GetFtpServerGroupsToPullAsync();

                // collectThreads is shared with the collect threads, which call
                // RemoveFromThreadList. Change it only while holding this lock.
                await AppConstants.serviceCollectThreadLock.WaitAsync();

                try
                {
                    //before processing, clean up any thread entries that are empty
                    collectThreads.RemoveAll(x => x.Value == null);

                    //clean up any completed collectThreads entries
                    collectThreads.RemoveAll(x => x.Value != null && x.Value.IsComplete);

                    foreach (FtpServerGroup f in groupsToPull)
                    {
                        // AddThreads starts at most one thread per group Id. A group whose earlier
                        // pull is still running is skipped on this tick.
                        AddThreads(f, pullState);
                    }
                }
                catch (Exception ex)
                {
                    Log.Logger.Error("Err in OnTimer 2 : " + ex.Message);
                }
                finally
                {
                    AppConstants.serviceCollectThreadLock.Release();
                }

            }
            catch (Exception ex)
            {
                Log.Logger.Error("Err in OnTimer 1 : " + ex.Message);
            }
            finally
            {

                //allow the timer to be garbage collected when Abort happens
                if (ftpPullState.Abort == 1)
                {
                    Timer.Dispose();
                }
                else
                {
                    Timer.Change(TimerPeriod, TimerPeriod);
                }
            }

        }


        private void AddThreads(FtpServerGroup groupToPull, FtpPullState pullState)
        {
            // The group Id is the key. Entries are removed when a thread reports done through
            // RemoveFromThreadList, or when it is found complete on a later tick.
            if (!collectThreads.Any(x => x.Key == groupToPull.Id))
            {
                ThreadWaiter t = ThreadManager.RunThread(delegate
                {
                    // ThreadManager.RunThread starts a delegate that is not async, so the async
                    // collect is run synchronously on the new thread.
                    AsyncUtil.RunSync(() => CollectThreadAsync(groupToPull, pullState));
                });

                collectThreads.Add(new KeyValuePair<int, ThreadWaiter>(groupToPull.Id, t));

            }

        }


        /// <summary>
        /// the actual thread that calls CollectFilesFromServerGroupsAsync 
        /// </summary>
        /// <param name="groupToPull"></param>
        /// <param name="pullState"></param>
        /// <returns></returns>
        private async Task CollectThreadAsync(FtpServerGroup groupToPull, FtpPullState pullState)
        {
            // Taken once, before the reachability check, so both the on and off notifications
            // carry the same attempt time.
            DateTime attemptCollectedTime = DateTime.UtcNow;

            //get the first in the list - hopefully, when this feature is fully
            //implemented, all servers in the group will be able to be accessed
            //with same credentials. At that point, the addressing will be changed
            //so that all servers in the group can give a single answer on
            //whether the instrument is "there"
            FtpServer f = groupToPull.FtpServers.First();
            // WasOnline is read here, while the status timer compares against IsOnline. The two
            // flags can differ at this point.
            bool wasOnline = f.WasOnline;


            //check if this instrument has gone missing
            networkUtilities.InstrumentIsNotThere(f, true);

            //the instrument is reachable
            if (f.IsOnline)
            {
                //if this instrument order has returned, say so
                if (!wasOnline)
                {
                    await AppConstants.serviceEFLock.WaitAsync();
                    try
                    {
                        string comment = translations.Translate(TranslationKey.INSTRUMENT_IS_ON, "none");
                        errorStoreService.AddErrorToDb(new ErrorNotification() {
                            AttemptCollectedTime = attemptCollectedTime,
                            Message = comment,
                            InstrumentName = f.NetAddress,
                            ServerAddresses = f.NetAddress
                        }, context);
                    }
                    //in case the ef context has been invalidated after a db restore from backup
                    catch (Exception ex)
                    {
                        Log.Logger.Error("Unable to switch instrument to on : " + ex.Message);
                        // Rebuild the EF context so the next use does not keep failing on the old
                        // one.
                        context.RefreshAll();
                    }
                    finally
                    {
                        AppConstants.serviceEFLock.Release();
                        // The status push sits in finally, so it is sent even if writing the
                        // notification to the database failed, and only after the EF lock is
                        // released.
                        await ftpPullGroups.InstrumentStatus(f.Id, true);
                    }

                }

                using (CommonFTPClient ftpClient = new CommonFTPClient(f.Protocol))
                {
                    logger.Information($"Starting Collect thread for {f.Protocol}://{f.NetAddress}:{f.NetPort}");
                    // RemoveFromThreadList is passed in so the group's entry can be removed as
                    // soon as collection ends, without waiting for the next tick.
                    await ftpPullGroups.CollectFilesFromServerGroupsAsync(ftpClient, groupToPull, pullState, RemoveFromThreadList);
                }


            }
            else //reviewer server is not reachable. 
            {
                // The status push is decided inside the lock but sent after it is released, so the
                // EF lock is not held during the network call.
                bool sendInstrumentStatus = false;

                await AppConstants.serviceEFLock.WaitAsync();
                try
                {
                    //only record if it has changed
                    if (wasOnline)
                    {
                        string comment = translations.Translate(TranslationKey.CAN_NOT_CONNECT_TO_INSTRUMENT, "none");
                        errorStoreService.AddErrorToDb(new ErrorNotification() {
                            AttemptCollectedTime = attemptCollectedTime,
                            Message = comment,
                            InstrumentName = f.NetAddress,
                            ServerAddresses = f.NetAddress
                        }, context);
                        sendInstrumentStatus = true;
                    }


                }
                //in case the ef context has been invalidated after a db restore from backup
                catch (Exception ex)
                {
                    Log.Logger.Error("Err in OnTimer collectThread : " + ex.Message);
                    context.RefreshAll();
                }
                finally
                {
                    AppConstants.serviceEFLock.Release();
                    // push instrument status out
                    if (sendInstrumentStatus)
                    {
                        await ftpPullGroups.InstrumentStatus(f.Id, false);
                    }
                }
            }


        }

        #region Public methods

        /// <summary>
        /// remove the thread handle from the List as soon as that thread has left the CollectWork method
        /// </summary>
        /// <param name="serverId">(its hash)</param>
        /// <returns>success</returns>
        public bool RemoveFromThreadList(int serverId)
        {
            AppConstants.serviceCollectThreadLock.Wait();
            try
            {
                // First() throws when the Id is missing. The catch turns that into false, so
                // removing an entry twice just returns false.
                collectThreads.Remove(collectThreads.First(x => x.Key == serverId));
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                AppConstants.serviceCollectThreadLock.Release();
            }
        }

        /// <summary>
        /// Stop the FTP Pull service nicely
        /// </summary>
        public void Stop()
        {
            logger.Information("Stopping Reviewer FTP pull service");

            // Try to set the instance status to 1 to say abort
            if (Interlocked.Exchange(ref ftpPullState.Abort, 1) == 1)
            {
                // We failed in setting the "Abort" state
                // this means that we are currently trying to Abort!
                logger.Information("Service is already being stopped");
            }
            else
            {
                // The loop ends only when Running is 0 or Abort goes back to 0. Neither is changed
                // by the code shown here.
                while (true)
                {
                    // The service has been idle from the start?
                    if (ftpPullState.Running == 0) //... or we have successfully Aborted
                        break;

                    // Check if we have Aborted
                    if (ftpPullState.Abort == 0)
                        break;

                    // Abort has been active, we need to wait for the process to complete
                    Thread.Sleep(100);
                }
            }

            // Stop/deactivate the timer
            if (Timer != null)
            {
                // Only Timer is stopped here. ServerStatusTimer stops itself on its next tick,
                // when it sees Abort.
                Timer.Change(Timeout.Infinite, 0);
            }

            //allow any threads spawned off to die
            //this is done by ftpPullState.Abort checks in CollectFilesFromServerGroupsAsync

            if (collectThreads != null)
            {
                // Wait at most 10 rounds of 2 seconds, about 20 seconds, for collect threads to
                // finish. After that, shutdown goes on anyway.
                int i = 10;
                while (collectThreads.Count() > 0 && i > 0)
                {
                    logger.Information($"Reviewer Collect Data Stop {i}, wait for " + collectThreads.Count().ToString() + " threads to stop..");
                    i--;
                    Thread.Sleep(2000);
                    AppConstants.serviceCollectThreadLock.Wait();
                    try
                    {
                        //clean up any empty collectThreads entries
                        collectThreads.RemoveAll(x => x.Value == null);
                        //clean up any completed collectThreads entries
                        collectThreads.RemoveAll(x => x.Value != null && x.Value.IsComplete);
                    }
                    finally
                    {
                        AppConstants.serviceCollectThreadLock.Release();
                    }
                }
            }

            logger.Information("Reviewer Collect Data service has stopped");
        }

        #endregion
        #region private methods
        /// <summary>
        /// Find out if we have enough disk space in the Nosql DB
        /// by interrogating Web server's instance of http://localhost:5000/api/es/status
        /// Note: if data index is full, we still continue to scheduled ftp collect as
        /// lost data is worse than more deletion of old data
        /// </summary>
        /// <returns></returns>
        private async Task<bool> IsIndexingEnabled()
        {
            try
            {
                (string elasticUri, string baseAddress) = GetpushOptionsFromConfiguration();

                using (ReviewerHttpClient httpClient = new ReviewerHttpClient(new Uri(baseAddress), true))
                {
                    HttpResponseMessage elasticSearchResponse = await httpClient.GetAsync(new Uri(elasticUri));

                    if (elasticSearchResponse.IsSuccessStatusCode)
                    {
                        ElasticStats elasticStats = JsonConvert.DeserializeObject<ElasticStats>(await elasticSearchResponse.Content.ReadAsStringAsync());
                        // Data loss is treated as worse than extra deletion, so only an explicit
                        // false from the server stops collection.
                        return elasticStats.IndexingEnable;
                    }
                    else
                    {
                        //when http status is not success, we have a connection issue to the web server
                        // in which case  we continue the FTP poll anyway (worst case we lose a bit of data that never gets seen)
                        logger.Information($"Failure in getting disk status during file collection");
                        return true;
                    }
                }
            }
            catch
            {
                //if any error (e.g. elasticsearch not running) continue the collect anyway
                //else instrument loses all its unpolled data
                logger.Information($"Failure in getting disk status during file collection");
                return true;
            }
        }

        /// <summary>
        /// helper to build the uri strings from configuration parameters
        /// </summary>
        /// <returns></returns>
        private (string elasticUri, string baseAddress) GetpushOptionsFromConfiguration()
        {
            //in case we are in the second of five re-polls of appsettings.json, make sure pushoptions are set correctly
            pushOptions.UpdateConfig();

            string elasticUri = $"{pushOptions.Protocol}://{pushOptions.Domain}:{pushOptions.Port}/" + "api/es/status";

            string baseAddress = $"{pushOptions.Protocol}://{pushOptions.Domain}:{pushOptions.Port}/";

            return (elasticUri, baseAddress);
        }

        #endregion
    }
}
