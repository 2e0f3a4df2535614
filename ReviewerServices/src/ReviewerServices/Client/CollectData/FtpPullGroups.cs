/*
 * Pulls data files from the FTP servers of each server group into a local inbox and records each
 * pulled file's size, so a file is fetched again only when it is new or has grown. A scheduler
 * asks GetFtpServerGroupsToPullAsync which groups are due and then runs
 * CollectFilesFromServerGroupsAsync for each one. That run checks that servers are reachable and
 * that instruments have directories, then lists files per instrument and keeps those whose id,
 * taken from the name or the contents, matches the instrument. The common server service prunes
 * and reorders the list, and CollectFilesInListAsync copies each new or grown file. Every direct
 * use of the database context or the error store in these methods goes through the static
 * serviceEFLock, and file copies go through serviceFtpLock. Failures become translated error
 * notifications instead of exceptions, and status is pushed over the hub connection with send
 * errors ignored.
 */
using CoreFtp.Infrastructure;
using Evritor.Reviewer.Common;
using Evritor.Reviewer.Common.ClientToApiService;
using Evritor.Reviewer.Common.ClientToApiService.ServicesAddon;
using Evritor.Reviewer.Services.Enumerations;
using Evritor.Reviewer.Services.Interfaces;
using Microsoft.EntityFrameworkCore;
using ReviewerServices.Data;
using ReviewerServices.Data.Extensions;
using ReviewerServices.Data.Models;
using ReviewerServices.Data.Models.ViewModels;
using ReviewerServices.FtpServices;
using ReviewerServices.Logging;
using ReviewerServices.PushServices;
using Serilog;
using System.Globalization;
using System.Net.Sockets;

namespace ReviewerServices.Client.CollectData
{
    /// <summary>
    /// The locks used below are static members of AppConstants, so they serialise the locked work
    /// across every instance in the process, not just within this one.
    /// </summary>
    public class FtpPullGroups : ClientToApiServiceBase, IFtpPullGroups
    {
        /// <summary>
        /// Floor, in seconds, for the wait that TimeToNextPollAsync returns; it is also the wait
        /// used when no group exists.
        /// </summary>
        private const int MinimumNextPollWait = 30;
        private readonly ILogger logger;
        private readonly IErrorStoreService errorStoreService;
        private readonly IFtpServerGroupService serverGroupService;
        private readonly ICommonServerService commonServerService;
        /// <summary>
        /// Maps a server's Protocol string to the matching FTP service. GetFileList calls it once
        /// per server and CollectFilesInListAsync once per group.
        /// </summary>
        private readonly Func<string, IFtpServerService> serviceAccessor;
        private readonly IUhhFilename uhhFilename;
        private readonly IFileStorageService fileStorageService;
        private readonly ServicesDbContext context;
        private readonly INetworkUtilities networkUtilities;
        private readonly IInstrumentService instrumentService;
        private readonly IPushService pushService;
        private readonly ITranslations translations;
        /// <summary>
        /// Set once in the constructor and stays false when no push service is supplied. When true,
        /// batches of fewer than three files go to the fast inbox.
        /// </summary>
        private bool apiSpaServiceIsLocal = false;
        public FtpPullGroups(IFtpServerGroupService serverGroupService,
            ICommonServerService commonServerService,
            Func<string, IFtpServerService> serviceAccessor,
            IUhhFilename uhhFilename,
            IFileStorageService fileStorageService,
            ServicesDbContext context,
            IErrorStoreService errorStoreService,
            INetworkUtilities networkUtilities,
            IInstrumentService instrumentService,
            IPushService pushService,
            ITranslations translations
            )
        {
            this.serverGroupService = serverGroupService;
            this.commonServerService = commonServerService;
            this.serviceAccessor = serviceAccessor;
            this.uhhFilename = uhhFilename;
            this.fileStorageService = fileStorageService;
            // The global Serilog logger is captured here, so whatever Log.Logger holds at
            // construction time is the logger this instance uses.
            logger = Serilog.Log.Logger;
            this.errorStoreService = errorStoreService;
            this.context = context;
            this.networkUtilities = networkUtilities;
            this.instrumentService = instrumentService;
            this.pushService = pushService;
            this.translations = translations;
            if (pushService != null)
            {
                apiSpaServiceIsLocal = pushService.ApiSpaServiceIsLocal();
            }
        }

        public async Task<IEnumerable<FtpServerGroup>> GetFtpServerGroupsToPullAsync()
        {
            // Asks the group service which groups are due at the current UTC time.
            IEnumerable<FtpServerGroup> serverGroups = await this.serverGroupService.GetFtpPullListAsync(DateTime.UtcNow);
            IList<FtpServerGroup> list = serverGroups as IList<FtpServerGroup> ?? serverGroups.ToList();
            // The keys of the scheduler's collectThreads are the ids of groups still being
            // collected; those groups are dropped so that a running group is not handed out a
            // second time.
            List<int> currenThreads = CollectDataScheduler.collectThreads.Select(x => x.Key).ToList();
            if (CollectDataScheduler.collectThreads != null && CollectDataScheduler.collectThreads.Any())
            {
                list = list.Where(x => !currenThreads.Contains(x.Id)).ToList();
            }
            if (list.Count == 0)
            {
                this.logger.Debug("No groups are due for FTP pull");
            }
            else
            {
                this.logger.Information("FTP pull due for groups " + string.Join(", ", list.Select(s => s.Id)));
            }
            return list;
        }

        /// <summary>
        /// Entry point for one group's run. releaseThread gets the group id on the abort path and
        /// in the finally block, so the scheduler regains the slot whether the run completes, is
        /// skipped or throws. Only the null-group check throws before the slot is released.
        /// </summary>
        public async Task CollectFilesFromServerGroupsAsync(CommonFTPClient client, FtpServerGroup ftpServerGroup, FtpPullState? ftpPullState, Func<int, bool> releaseThread, bool redundantInstrument)
        {
            if (ftpServerGroup == null)
            {
                throw new ArgumentNullException("Missing argument");
            }
            // An Abort value of 1 means stop; a null state never aborts at this point.
            if (ftpPullState?.Abort == 1)
            {
                this.logger.Information("Aborting FTP pull");
                releaseThread.Invoke(ftpServerGroup.Id);
                return;
            }
            // The servers and instruments are used as loaded on the group;
            // CanAndShouldCollectFiles deals with null or empty collections before CollectFiles
            // touches them.
            var ftpServers = ftpServerGroup.FtpServers;
            var instruments = ftpServerGroup.Instruments;
            try
            {
                bool collect = await CanAndShouldCollectFiles(ftpServerGroup, ftpServers, instruments, redundantInstrument);
                if (collect)
                {
                    await CollectFiles(ftpServerGroup, ftpServers, instruments, client, ftpPullState, redundantInstrument);
                }
            }
            catch (Exception ex)
            {
                // Anything that escapes CollectFiles ends here and is only logged. That includes
                // an AggregateException that Handle rethrows for unexpected inner exceptions.
                Log.Logger.Error("Err in CollectFilesFromServerGroupsAsync : " + ex.Message);
            }
            finally
            {
                releaseThread.Invoke(ftpServerGroup.Id);
            }
        }

        /// <summary>
        /// Filters one instrument's listed files down to those that belong to it and stamps each
        /// kept file with InstId, which ProcessFileCollection later uses to find the instrument.
        /// </summary>
        private async Task<List<FtpDirectoryListing>> GetValidFiles(FtpServer ftpServer, IFtpServerService ftpServerService, CommonFTPClient client, List<FtpDirectoryListing> allValidFiles, Instrument instrument, bool redundantInstrument)
        {
            var validFiles = new List<FtpDirectoryListing>();
            foreach (var validFile in allValidFiles)
            {
                // Only open the file if the Instrument ID can't be parsed from the filename.
                //
                if (!ftpServer.IsInstrument && !redundantInstrument)
                {
                    long? instrumentId = null;
                    // Only the first six characters of the id text are used, and they are read as
                    // hexadecimal; for example, "00A1F3" parses to 41459. A value that cannot be
                    // parsed is logged and leaves instrumentId null.
                    string textValue = uhhFilename.InstrumentId(validFile.Name);
                    textValue = (textValue.Length > 6) ? textValue.Substring(0, 6) : textValue;
                    if (!string.IsNullOrWhiteSpace(textValue))
                    {
                        try
                        {
                            instrumentId = long.Parse(textValue, NumberStyles.HexNumber);
                        }
                        catch
                        {
                            this.logger.Information("Unable to read instrument id " + validFile.Name);
                        }
                    }
                    // This is the fallback path: the whole file is downloaded and its contents are
                    // parsed for the instrument id, which costs one full transfer per file.
                    if (instrumentId == null)
                    {
                        using var fileContents = await ftpServerService.GetFileAsync(client, ftpServer, validFile.DirectoryName, validFile.Name, redundantInstrument);
                        InstrumentInfo exstractIinstrumentInformation = await this.instrumentService.GetInstrumentInfo(fileContents, validFile.Name, true);
                        instrumentId = exstractIinstrumentInformation.InstrumentId;
                    }
                    // A file whose id belongs to another instrument is dropped. This is how files
                    // in a directory shared by several instruments are split among them.
                    if (instrumentId != null && instrumentId == instrument.InstrumentId)
                    {
                        validFile.InstId = instrumentId.Value;
                        validFiles.Add(validFile);
                    }
                }
                else
                {
                    // On instrument servers and in redundant runs no id check is made, and every
                    // listed file is assigned to the current instrument.
                    validFile.InstId = instrument.InstrumentId;
                    validFiles.Add(validFile);
                }
            }
            return validFiles;
        }
        /// <summary>
        /// Appends each instrument's matching files to the caller's fileList. The directories
        /// argument appears only in the log line.
        /// </summary>
        private async Task GetFileList(FtpServer ftpServer, List<Instrument> instruments, CommonFTPClient client, string directories, List<FtpDirectoryListing> fileList, bool redundantInstrument)
        {
            string instrumentName;
            var ftpServerService = this.serviceAccessor.Invoke(ftpServer.Protocol);

            foreach (var instrument in instruments)
            {
                instrumentName = instrument.Name;
                string directory = string.Empty;
                // Without a server root directory, the instrument's own Directory minus its last
                // segment is listed; for example, "data/unit1/out" becomes "data/unit1". A
                // Directory without '/' is used whole, and an instrument whose Directory is null
                // is skipped. With a root directory, every instrument lists that same directory.
                if(string.IsNullOrEmpty(ftpServer.RootDirectory))
                {
                    if (instrument.Directory == null)
                    {
                        continue;
                    }
                    directory = instrument.Directory;
                    if (instrument.Directory.Split('/').Length > 1)
                    {
                        directory = string.Join('/', instrument.Directory.Split('/').Take(instrument.Directory.Split('/').Length - 1));
                    }
                }
                else
                {
                    directory = ftpServer.RootDirectory;
                }
                if (!redundantInstrument)
                {
                    this.logger.Information("Get file list from " + ftpServer.NetAddress + " in " + directories);
                }
                else
                {
                    this.logger.Information("Get file list from redundant " + ftpServer.R_NetAddress + " in " + directories);
                }
                // Only names ending in uhh or uhhz, in any letter case, are kept. The check
                // includes no dot, so any name with that ending passes.
                List<FtpDirectoryListing> file = (await ftpServerService.GetFileListAsync(client, ftpServer, directory, null, string.Empty, redundantInstrument: redundantInstrument)).Where(f => f.Name.ToLowerInvariant().EndsWith("uhh") || f.Name.ToLowerInvariant().EndsWith("uhhz")).ToList();
                var allFileList = await this.GetValidFiles(ftpServer, ftpServerService, client, file, instrument, redundantInstrument);

                this.logger.Information($"({ allFileList.Count }) Valid files found for instrument {instrumentName}");

                if (allFileList != null && allFileList.Any())
                {
                    fileList.AddRange(allFileList);
                }
            }
        }
        /// <summary>
        /// Runs one group's pull: it lists the files, records an error when there are none, pulls
        /// the list otherwise, and saves the group's pull times. Every failure is turned into a
        /// stored notification.
        /// </summary>
        private async Task CollectFiles(FtpServerGroup ftpServerGroup, List<FtpServer> ftpServers, List<Instrument> instruments, CommonFTPClient client, FtpPullState? ftpPullState, bool redundantInstrument)
        {
            string instrumentName = string.Empty;
            // Time of attempting to collect all files in this group.
            //
            DateTime attemptCollectedTime = DateTime.UtcNow;

            // The joined addresses and directories are used only in messages. Redundant runs
            // report R_NetAddress in place of NetAddress.
            string serverAddresses = string.Empty;
            if (!redundantInstrument)
            {
                serverAddresses = string.Join(", ", ftpServers.Select(f => f == null ? "null" : f.NetAddress));
            }
            else
            {
                serverAddresses = string.Join(", ", ftpServers.Select(f => f == null ? "null" : f.R_NetAddress));
            }
            string directories = string.Join(", ", instruments.Select(i => i.Directory)); ;
            string error;
            try
            {
                // Find all user files that have .uhh or .uhhz extension
                List<FtpDirectoryListing> fileList = new();
                // Each server's files are added to one combined list. Null servers and servers
                // with no NetAddress are skipped, and this check looks at NetAddress even in
                // redundant runs.
                foreach (var ftpServer in ftpServers)
                {
                    if (!string.IsNullOrEmpty(ftpServer?.NetAddress))
                    {
                        await GetFileList(ftpServer, instruments, client, directories, fileList, redundantInstrument);
                    }
                }

                // An empty list does not end the run: it is stored as a NoUhhFilesFound
                // notification, and the group's pull times are still updated below.
                if (!fileList.Any())
                {                    
                    await AppConstants.serviceEFLock.WaitAsync();
                    try
                    {
                        string message = this.translations.Translate(TranslationKey.NoUhhFilesFound).Replace("%serverAddresses%", serverAddresses).Replace("%directories%", directories);
                        this.errorStoreService.AddErrorToDb(new ErrorNotification
                        {
                            AttemptCollectedTime = attemptCollectedTime,
                            Message = message,
                            InstrumentName = instrumentName,
                            ServerAddresses = serverAddresses
                        }, this.context);
                        this.logger.Warning(message);
                    }
                    catch (Exception ex)
                    {
                        Log.Logger.Error("Err in FtpPullGroup no file : " + ex.Message);
                    }
                    finally
                    {
                        AppConstants.serviceEFLock.Release();
                    }
                }
                else
                {
                    // The common server service prunes and reorders fileList in place.
                    // CollectFilesInListAsync then pulls the files in that order and may stop
                    // partway, so files earlier in the list are pulled first.
                    await this.commonServerService.RemoveDeletedFilesOnInstrument(fileList, redundantInstrument);
                    this.commonServerService.SortDirectoryNameDescendingSize(fileList);
                    this.commonServerService.RemoveSmallerDuplicatedFiles(fileList);
                    this.commonServerService.ReverseSortFileListByTime(fileList);

                    await this.CollectFilesInListAsync(redundantInstrument, client, ftpServerGroup, ftpPullState, fileList, instruments);
                    this.logger.Information("Finished pulling files from " + serverAddresses + " in " + directories);
                }

               
                // Pull times are saved only when a state object exists and is not aborting. With a
                // null ftpPullState the lifted comparison is false, so nothing is saved. The
                // last-pull and last-success times both get the attempt time, and DailyWasSet is
                // cleared.
                if(ftpPullState?.Abort == 0)
                {
                    await AppConstants.serviceEFLock.WaitAsync();
                    try
                    {
                        if (context.FtpServerGroup != null && this.context.FtpServerGroup.Any())
                        {
                            // The group is read back from the context so that the tracked entity
                            // is the one saved. First throws when the id is missing; that lands in
                            // the catch, which logs the error and refreshes the context.
                            var fsg = context.FtpServerGroup.First(x => x.Id == ftpServerGroup.Id);

                            if (fsg != null)
                            {
                                fsg.FtpLastPullTime = attemptCollectedTime;
                                fsg.FtpLastSuccessPullTime = attemptCollectedTime;
                                fsg.DailyWasSet = false;
                                await context.SaveChangesAsync();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        logger.Error("COLLECT : Error while changing pull last import time : "+ex.Message);
                        this.context.RefreshAll();
                    }
                    finally
                    {
                        AppConstants.serviceEFLock.Release();
                    }
                }
            }
            catch (AggregateException ae)
            {
                error = translations.Translate(TranslationKey.GenericCommunicationError)
                .Replace("%serverAddresses%", serverAddresses)
                .Replace("%directories%", directories)
                .Replace("%e%", ExceptionHandling.Describe(ae, false));
                this.logger.Warning(error);
                await AppConstants.serviceEFLock.WaitAsync();
                try
                {
                    ftpServerGroup.FtpLastPullTime = attemptCollectedTime;
                    ftpServerGroup.FtpLastSuccessPullTime = attemptCollectedTime;
                    ftpServerGroup.DailyWasSet = false;
                    this.errorStoreService.AddErrorToDb(new ErrorNotification
                    {
                        AttemptCollectedTime = attemptCollectedTime,
                        Message = error,
                        InstrumentName = instrumentName,
                        ServerAddresses = serverAddresses
                    }, this.context);
                }
                catch (Exception ex)
                {
                    Log.Logger.Error("Err in FtpPullGroup AggregateException : " + ex.Message);
                }
                finally
                {
                    AppConstants.serviceEFLock.Release();
                }
                // Handle treats socket, I/O and CoreFtp FTP inner exceptions as handled. If any
                // other inner exception is present, Handle throws a new AggregateException
                // containing those, which CollectFilesFromServerGroupsAsync then logs.
                ae.Handle(ex => ex is SocketException || ex is IOException || ex is CoreFtp.Infrastructure.FtpException);
            }
            catch (FtpException ftpEx)
            {
                error = translations.Translate(TranslationKey.FtpServerError)
                    .Replace("%serverAddresses%", serverAddresses)
                    .Replace("%directories%", directories)
                    .Replace("%e%", ftpEx.Message);
                await AppConstants.serviceEFLock.WaitAsync();
                try
                {
                    ftpServerGroup.FtpLastPullTime = attemptCollectedTime;
                    ftpServerGroup.FtpLastSuccessPullTime = attemptCollectedTime;
                    ftpServerGroup.DailyWasSet = false;
                    this.errorStoreService.AddErrorToDb(new ErrorNotification
                    {
                        AttemptCollectedTime = attemptCollectedTime,
                        Message = error,
                        InstrumentName = instrumentName,
                        ServerAddresses = serverAddresses
                    }, this.context);
                }
                catch (Exception ex)
                {
                    Log.Logger.Error("Err in FtpPullGroup FtpException : " + ex.Message);
                }
                finally
                {
                    AppConstants.serviceEFLock.Release();
                }
                this.logger.Error(error);
            }
            catch (Exception e)
            {
                error = translations.Translate(TranslationKey.FtpServerError)
                    .Replace("%serverAddresses%", serverAddresses)
                    .Replace("%directories%", directories)
                    .Replace("%e%", e.Message);
                await AppConstants.serviceEFLock.WaitAsync();
                try
                {
                    ftpServerGroup.FtpLastPullTime = attemptCollectedTime;
                    ftpServerGroup.FtpLastSuccessPullTime = attemptCollectedTime;
                    ftpServerGroup.DailyWasSet = false;
                    this.errorStoreService.AddErrorToDb(new ErrorNotification
                    {
                        AttemptCollectedTime = attemptCollectedTime,
                        Message = error,
                        InstrumentName = instrumentName,
                        ServerAddresses = serverAddresses
                    }, this.context);
                }
                catch (Exception ex)
                {
                    Log.Logger.Error("Err in FtpPullGroup Other exception : " + ex.Message);
                }
                finally
                {
                    AppConstants.serviceEFLock.Release();
                }

                this.logger.Error(error);
            }
        }

        /// <summary>
        /// Returns true only when at least one server answers. Every other outcome returns false,
        /// and some of them first store an error.
        /// </summary>
        private async Task<bool> CanAndShouldCollectFiles(FtpServerGroup ftpServerGroup, IReadOnlyCollection<FtpServer> ftpServers, IReadOnlyCollection<Instrument> instruments, bool redundantInstrument)
        {
            bool result = false;

            if (ftpServers == null || ftpServers.Count == 0 || AllFtpServersAreNull(ftpServers))
            {
                this.logger.Information($"No FTP server for server group {ftpServerGroup.Id}");

            }
            else if (instruments == null || instruments.Count == 0)
            {
                this.logger.Information($"No instrument for server group {ftpServerGroup.Id}");
            }
            else 
            {
                // NoDirectory is raised only when every instrument lacks a directory, so bad holds
                // all of the instruments at this point. If even one instrument has a directory,
                // the group goes ahead. The address list needs each instrument's FtpServerGroup
                // and its FtpServers to be loaded.
                if (instruments.All(i => string.IsNullOrEmpty(i.Directory)))
                {
                    var bad = instruments.Where(instrument => string.IsNullOrEmpty(instrument.Directory)).ToArray();
                    string names = string.Join(", ", bad.Select(u => u.Name));
                    string serverAddresses = string.Join(", ", bad.Select(u => string.Join(", ", u.FtpServerGroup.FtpServers.Select(f => f.NetAddress))));
                    string error = this.translations.Translate(TranslationKey.NoDirectory).Replace("%serverAddresses%", serverAddresses).Replace("%names%", names);
                    this.logger.Error(error);
                    await AppConstants.serviceEFLock.WaitAsync();
                    try
                    {
                        this.errorStoreService.AddErrorToDb(new ErrorNotification
                        {
                            AttemptCollectedTime = DateTime.UtcNow,
                            Message = error,
                            InstrumentName = names,
                            ServerAddresses = serverAddresses
                        }, this.context);
                    }
                    catch (Exception ex)
                    {
                        Log.Logger.Error("Err in CanAndShouldCollectFiles : " + ex.Message);
                    }
                    finally
                    {
                        AppConstants.serviceEFLock.Release();
                    }
                }
                else
                {
                    // A group whose instruments are all deleted returns false and logs nothing.
                    if (instruments.Any(i => i.Deleted == false))
                    {
                        int serverNumber = 1;
                        foreach (var ftpServer in ftpServers)
                        {
                            if (!redundantInstrument)
                            {
                                // wasOnline is read from the stored flag before the probe, so an
                                // outage is reported only while that flag still says the server is
                                // online.
                                bool wasOnline = ftpServer != null && ftpServer.IsOnline;
                                if (!string.IsNullOrEmpty(ftpServer?.NetAddress))
                                {
                                    if (this.networkUtilities.InstrumentIsNotThere(ftpServer))
                                    {
                                        await CheckWasOnline(ftpServer, instruments, wasOnline);
                                    }
                                    else
                                    {
                                        // In normal runs, result stays true once any server
                                        // answers. Servers that do not answer are reported but do
                                        // not reset it.
                                        result = true;
                                    }
                                }
                            }
                            else
                            {
                                // In redundant runs each server overwrites result, so with several
                                // servers the probe of the last server's R_NetAddress decides. The
                                // casts require R_NetPort and Timeout to have values.
                                result = !this.networkUtilities.InstrumentIsNotThere(ftpServer.R_NetAddress, (int)ftpServer.R_NetPort, (int)ftpServer.Timeout);
                            }
                            serverNumber++;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Stores a notification for a server that does not answer, but only when wasOnline is
        /// true; while the server's IsOnline flag is false, nothing is recorded.
        /// </summary>
        private async Task CheckWasOnline(FtpServer ftpServer, IReadOnlyCollection<Instrument> instruments, bool wasOnline)
        {
            if (wasOnline)
            {
                string names = string.Join(", ", instruments.Where(instrument => instrument.Deleted == false).Select(instrument => instrument.Name));
                int instrumentsCount = instruments.Where(instrument => instrument.Deleted == false).Select(instrument => instrument.Name).Count();
                // Exactly one non-deleted instrument selects the plain message. Zero or several
                // select the variant that also names the protocol.
                string error = instrumentsCount == 1 ? this.translations.Translate(TranslationKey.ServerOfInstrumentsNotRespondingOnline).Replace("%serverAddresses%", ftpServer.NetAddress).Replace("%names%", names) :
                   this.translations.Translate(TranslationKey.ServerOfInstrumentsNotRespondingOnlineWithProtocol).Replace("%serverAddresses%", ftpServer.NetAddress).Replace("%names%", names).Replace("%protocol%", ftpServer.Protocol);
                await AppConstants.serviceEFLock.WaitAsync();
                try
                {
                    this.errorStoreService.AddErrorToDb(new ErrorNotification
                    {
                        AttemptCollectedTime = DateTime.UtcNow,
                        Message = error,
                        InstrumentName = names,
                        ServerAddresses = ftpServer.NetAddress
                    }, this.context);
                }
                catch (Exception ex)
                {
                    Log.Logger.Error("Err in CanAndShouldCollectFiles instrument is not there: " + ex.Message);
                }
                finally
                {
                    AppConstants.serviceEFLock.Release();
                }
                this.logger.Warning(error);
            }
        }

        /// <summary>
        /// Pulls the listed files in the given order. For example, 2 files with a local API service
        /// set moveToFastInbox to true, and 3 files set it to false. The group must have at least
        /// one server, because its first server's protocol picks the service and that server's id
        /// is passed to every inbox move.
        /// </summary>
        public async Task CollectFilesInListAsync(bool redundantInstrument, CommonFTPClient client, FtpServerGroup ftpServerGroup, FtpPullState? ftpPullState, IEnumerable<FtpDirectoryListing> sortedFileList, IReadOnlyCollection<Instrument> instruments, bool forceContinue = false)
        {
            if (ftpServerGroup == null)
            {
                throw new ArgumentNullException("Missing argument");
            }
            var ftpServerService = this.serviceAccessor(ftpServerGroup.FtpServers.First().Protocol);
            bool moveToFastInbox = this.apiSpaServiceIsLocal && sortedFileList.Count() < 3;
            var instrumentIds = instruments.Select(x => x.Id);
            List<UhhFile> uhhFiles = null;
            await AppConstants.serviceEFLock.WaitAsync();
            try
            {
                // Known file records are loaded once, by the instruments' database Ids rather than
                // their InstrumentId, and are matched in memory for each file. If the query fails,
                // uhhFiles stays null and the context is refreshed.
                uhhFiles = this.context.UhhFile.Where(f => instrumentIds.Contains(f.InstrumentId)).ToList();
            }
            catch (Exception ex)
            {
                logger.Error("COLLECT : Error while searching filelist " + ex.Message);
                this.context.RefreshAll();
            }
            finally
            {
                AppConstants.serviceEFLock.Release();
            }
            if (sortedFileList != null)
            {
                // Abort is checked before and after each file, so a requested abort takes effect
                // once the file in progress is finished.
                foreach (var file in sortedFileList)
                {
                    bool stopCollect = ftpServerGroup.StopCollect;
                    if (ftpPullState?.Abort == 1)
                    {
                        this.logger.Information("Aborting FTP pull");
                        break;
                    }

                    try
                    {
                        stopCollect = await ProcessFileCollection(uhhFiles, instruments, ftpServerGroup, file, ftpServerService, client, moveToFastInbox, stopCollect, redundantInstrument);
                    }
                    catch (FtpException ex)
                    {
                        throw ex;
                    }
                    catch (Exception ex)
                    {
                        this.logger.Information($"File {file.DirectoryName}/{file.Name} Raise an error  {ex.Message}");
                    }
                    // With forceContinue, the stop flag and Manual are ignored. Otherwise the loop
                    // ends after the first file once either is set, even when that file was
                    // skipped, because stopCollect then keeps the group's in-memory value; a
                    // Manual group therefore handles one file per call.
                    if (!forceContinue)
                    {
                        if (stopCollect || ftpServerGroup.Manual)
                        {
                            ProvideCollectionStatus(ftpServerGroup);
                            break;
                        }
                    }

                    if (ftpPullState?.Abort == 1)
                    {
                        this.logger.Information("Aborting FTP pull");
                        break;
                    }
                }
            }
            // Logout runs after the loop, both when the loop completes and when it breaks off.
            await ftpServerService.LogoutAsync(client);
        }

        /// <summary>
        /// Pulls one listed file if it is new or has grown, delivers it to the inbox, records it
        /// and reports it. The return value is the stop flag read by SaveDataFileInformation when a
        /// pull happened, or the value passed in when nothing was pulled.
        /// </summary>
        private async Task<bool> ProcessFileCollection(List<UhhFile> uhhFiles, IReadOnlyCollection<Instrument> instruments, FtpServerGroup ftpServerGroup, FtpDirectoryListing file, IFtpServerService ftpServerService, CommonFTPClient client, bool moveToFastInbox, bool stopCollect, bool redundantInstrument)
        {
            // A file whose InstId matches no instrument of this group is ignored.
            var instrument = instruments.FirstOrDefault(i => i.FtpServerGroupId == ftpServerGroup.Id && i.InstrumentId == file.InstId);
            if (instrument != null)
            {
                // A record matches when it has the instrument's database Id, the same Name, and a
                // Directory that starts with the parent of the listed directory, with or without a
                // leading '/'.
                var uhhFile = uhhFiles.FirstOrDefault(f =>
                {
                    if (f.InstrumentId == instrument.Id)
                    {
                        if (f.Directory.StartsWith(file.DirectoryName.GetParent()) || $@"/{f.Directory}".StartsWith(file.DirectoryName.GetParent()))
                        {
                            return f.Name == file.Name;
                        }
                    }
                    return false;
                });


                this.logger.Debug(uhhFile == null
                    ? $"Checking {file.Name}: new file; size now {file.Size} "
                    : $"Checking {file.Name}: Previously pulled at {uhhFile.LastFtpPull} size {uhhFile.LastFtpPullSize}; size now {file.Size}");

                // The file is pulled when it is new or has grown since the last pull. For example,
                // a recorded size of 2048 and a current size of 4096 pull it again, while an equal
                // or smaller size skips it.
                if (uhhFile == null || uhhFile.LastFtpPullSize < file.Size)
                {
                    await AppConstants.serviceEFLock.WaitAsync();
                    try
                    {
                        // StopCollect is read fresh from the database here.
                        // SaveDataFileInformation reads it again, and that later value is what
                        // this method returns after a pull.
                        var group = this.context.FtpServerGroup.FirstOrDefault(x => x.Id == ftpServerGroup.Id);
                        if (group != null)
                        {
                            stopCollect = group.StopCollect;
                        }
                    }
                    catch (Exception ex)
                    {
                        logger.Error($"COLLECT : File {file.DirectoryName}/{file.Name} Raised an error  {ex.Message}");
                    }
                    finally
                    {
                        AppConstants.serviceEFLock.Release();
                    }
                    string tempPath = fileStorageService.GetTemporaryFilePath(file.Name);
                    //pull the uhhfile into a local temporary location
                    await AppConstants.serviceFtpLock.WaitAsync();
                    try
                    {
                        // Copy failures propagate, so the file is neither delivered nor saved as
                        // pulled.
                        await ftpServerService.CopyFileAsync(client, file.FtpServer, instrument.Directory, file, tempPath, redundantInstrument);
                    }
                    finally
                    {
                        AppConstants.serviceFtpLock.Release();
                    }

                    // When R_Enable is set, a name with exactly one '_' shows whether the file is
                    // primary: the part after it containing "rp" or "ls" marks it, as in
                    // "a_rp1.uhh". A name like "a_b_rp.uhh" has three parts and is not checked. A
                    // change is saved to the server's R_IsPrimary, and the hub is told the current
                    // value either way.
                    if (file.FtpServer.R_Enable)
                    {
                        bool isPrimary = file.FtpServer.R_IsPrimary;
                        string[] splitFileName = file.Name.Split('_');
                        if (splitFileName.Length == 2)
                        {
                            bool isPrimaryFile = splitFileName[1].Contains("rp") || splitFileName[1].Contains("ls");
                            if (isPrimaryFile != isPrimary)
                            {
                                await AppConstants.serviceEFLock.WaitAsync();
                                try
                                {
                                    // The tracked server row is loaded by id so that only
                                    // R_IsPrimary changes. This block has no catch, so a database
                                    // error leaves the method once the lock is released, and the
                                    // loop logs it and moves on.
                                    var ftpServer = context.FtpServer.FirstOrDefault(x => x.Id == file.FtpServer.Id);
                                    ftpServer.R_IsPrimary = isPrimaryFile;
                                    await context.SaveChangesAsync();
                                }
                                finally
                                {
                                    AppConstants.serviceEFLock.Release();
                                }
                            }
                            await this.RedundantIsPrimaryStatus(file.FtpServer.Id, isPrimaryFile);
                        }
                    }

                    string tempPathReplica = string.Empty;
                    string fileNameReplica = string.Empty;
                    if (file.FtpServer.R_Enable)
                    {
                        fileNameReplica = Path.GetFileNameWithoutExtension(file.Name) + "@FFFFFF" + Path.GetExtension(file.Name);
                        tempPathReplica = fileStorageService.GetTemporaryFilePath(fileNameReplica);
                        // A temp file of the same name left over from an earlier run is
                        // overwritten.
                        File.Copy(tempPath, tempPathReplica, true);
                        if (file.FtpServer.R_EnableIndividualCards)
                        {
                            // Now transfer the local copy to the inbox
                            string destinationFilename = fileStorageService.MoveFileToInbox(tempPath, moveToFastInbox, ftpServerGroup.FtpServers.First().Id);
                            this.logger.Information($"File {instrument.Directory}/{file.Name} from {instrument.Name} modified at {file.DateModified:u} transfered to {destinationFilename}");
                        }
                        else
                        {
                            File.Delete(tempPath);
                        }
                    }
                    else
                    {
                        // Now transfer the local copy to the inbox
                        string destinationFilename = fileStorageService.MoveFileToInbox(tempPath, moveToFastInbox, ftpServerGroup.FtpServers.First().Id);
                        this.logger.Information($"File {instrument.Directory}/{file.Name} from {instrument.Name} modified at {file.DateModified:u} transfered to {destinationFilename}");
                    }

                    // tempPathReplica is filled only when R_Enable is set, and this check mirrors
                    // that condition.
                    if (file.FtpServer.R_Enable)
                    {
                        // Now transfer the local copy to the inbox
                        string destinationFilename = fileStorageService.MoveFileToInbox(tempPathReplica, moveToFastInbox, ftpServerGroup.FtpServers.First().Id);
                        this.logger.Information($"File {instrument.Directory}/{fileNameReplica} from {instrument.Name} modified at {file.DateModified:u} transfered to {destinationFilename}");
                    }

                    // Update UhhFile timestamp
                    stopCollect = await SaveDataFileInformation(ftpServerGroup, uhhFile, instrument, file, redundantInstrument);
                    // The group name is the text before the first '~'; for example,
                    // "line3~abc.uhh" gives "line3". A name without '~' sends an empty group name.
                    string groupName = string.Empty;
                    if (file.Name.Contains('~'))
                    {
                        groupName = file.Name.Split('~')[0];
                    }
                    //Send fileInformation to feed back
                    InstrumentFileModel fileResult = new InstrumentFileModel()
                    {
                        Name = file.Name,
                        CurrentSize = file.Size,
                        DateModified = file.DateModified,
                        DirectoryName = file.DirectoryName,
                        LastSize = file.Size,
                        LastUpload = DateTime.Now,
                        InstrumentMacAddr = instrument.MacAddr,
                        GroupName = groupName,
                        FtpServerGroupId = ftpServerGroup.Id,
                        ServerId = file.FtpServer.Id
                    };
                    // Feedback is best effort: the record has already been saved, so a hub failure
                    // is ignored. LastUpload holds local time, unlike the UTC times written by
                    // SaveDataFileInformation.
                    try
                    {
                        await this._hubConnection.InvokeAsync("CollectFilesFeedBack", fileResult);
                    }
                    catch
                    {

                    }
                }
            }
            return stopCollect;
        }

        private void ProvideCollectionStatus(FtpServerGroup ftpServerGroup)
        {
            var firstFtp = ftpServerGroup.FtpServers.FirstOrDefault();
            if (firstFtp != null)
            {
                if (ftpServerGroup.Manual)
                {
                    this.logger.Warning($"Collect was set to manual for server {firstFtp.Protocol}://{firstFtp.NetAddress}:{firstFtp.NetPort}");
                }
                else
                {
                    this.logger.Warning($"Collect was stopped for server {firstFtp.Protocol}://{firstFtp.NetAddress}:{firstFtp.NetPort}");
                }

            }
        }

        /// <summary>
        /// Records a pull under serviceEFLock and returns whether collecting should stop. A group
        /// that is no longer in the database counts as stopped, and a stopped group gets no record
        /// written. Any exception refreshes the context and returns true, which ends the caller's
        /// loop unless forceContinue is set.
        /// </summary>
        private async Task<bool> SaveDataFileInformation(FtpServerGroup ftpServerGroup, UhhFile uhhFile, Instrument instrument, FtpDirectoryListing file, bool redundantInstrument)
        {
            await AppConstants.serviceEFLock.WaitAsync();
            try
            {
                var ftpGroup = this.context.FtpServerGroup.FirstOrDefault(x => x.Id == ftpServerGroup.Id);
                bool stopCollectTemp = false;
                if (ftpGroup == null)
                {
                    stopCollectTemp = true;
                }
                else
                {
                    stopCollectTemp = ftpGroup.StopCollect;
                }
                if (!stopCollectTemp)
                {
                    // One UTC timestamp is shared by the file record and the group's
                    // FtpLastPullTime; the size is stored as an int.
                    DateTime att = DateTime.UtcNow;
                    if (uhhFile == null)
                    {
                        this.logger.Information($"Creating UhhFile {file.Name}");
                        uhhFile = new UhhFile()
                        {
                            InstrumentId = instrument.Id,
                            RedundantInstrument = redundantInstrument,
                            Name = file.Name,
                            Directory = file.DirectoryName,
                            LastFtpPull = att,
                            LastFtpPullSize = (int)file.Size
                        };
                        this.context.UhhFile.Add(uhhFile);
                    }
                    else
                    {
                        uhhFile.LastFtpPull = att;
                        uhhFile.LastFtpPullSize = (int)file.Size;
                    }
                    // This stamps the group object passed in by the caller, not the ftpGroup that
                    // was just queried.
                    ftpServerGroup.FtpLastPullTime = att;
                    await this.context.SaveChangesAsync();
                }

                return stopCollectTemp;
            }
            catch (Exception ex)
            {
                this.logger.Error($"COLLECT Save details for " + (uhhFile?.Name ?? file.Name) + " Error : " + ex.Message);
                this.context.RefreshAll();
                return true;
            }
            finally
            {
                AppConstants.serviceEFLock.Release();
            }
        }

        /// <summary>
        /// Returns the smallest due-in time across all groups, but never less than 30 seconds, and
        /// 30 seconds when no group exists. For example, 12 s and 90 s give 30 s, 45 s and 120 s
        /// give 45 s, and a negative wait for an overdue group also gives 30 s.
        /// </summary>
        public async Task<TimeSpan> TimeToNextPollAsync()
        {
            IEnumerable<TimeSpan> pullDues = (await this.serverGroupService.GetAllAsync()).Select(
                (FtpServerGroup g) => this.serverGroupService.PullDueIn(g));
            TimeSpan[] waits = pullDues as TimeSpan[] ?? pullDues.ToArray();
            if (!waits.Any())
            {
                return TimeSpan.FromSeconds(MinimumNextPollWait);
            }
            return new[] { waits.Min(), TimeSpan.FromSeconds(MinimumNextPollWait) }.Max();
        }

        /// <summary>
        /// Pushes a server's online state to the hub; errors are swallowed so that a status push
        /// cannot fail the caller.
        /// </summary>
        public async Task InstrumentStatus(int serverId, bool online)
        {
            try
            {
                await _hubConnection.InvokeAsync("InstrumentStatusFeedBack", serverId, online);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Same as InstrumentStatus, but for the redundant side of a server, sent under its own hub
        /// method name.
        /// </summary>
        public async Task RedundantInstrumentStatus(int serverId, bool online)
        {
            try
            {
                await _hubConnection.InvokeAsync("RedundantInstrumentStatusFeedBack", serverId, online);
            }
            catch
            {

            }
        }
        /// <summary>
        /// Called after each pulled file on R_Enable servers, even when the primary flag did not
        /// change; hub errors are ignored.
        /// </summary>
        public async Task RedundantIsPrimaryStatus(int serverId, bool isPrimary)
        {
            try
            {
                await _hubConnection.InvokeAsync("RedundantIsPrimaryFeedBack", serverId, isPrimary);
            }
            catch
            { 
            
            }
        }

        /// <summary>
        /// True when every entry is null, and also for an empty collection because the seed is
        /// true. For example, [null, server] gives false.
        /// </summary>
        private static bool AllFtpServersAreNull(IReadOnlyCollection<FtpServer> ftpServers)
        {
            return ftpServers.Aggregate(true, (current, item) => item == null && current);
        }
    }
}
