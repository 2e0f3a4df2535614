/*
 * Polls FTP server groups for UHH data files and copies each new or grown file into a local inbox.
 * GetFtpServerGroupsToPullAsync picks the due groups that are not already being collected.
 * CollectFilesFromServerGroupsAsync checks that the group can be collected, and CollectFiles then
 * lists and orders the matching files. CollectFilesInListAsync pulls the files one by one and
 * keeps UhhFile size records so that unchanged files are skipped on the next run. Every direct use
 * of the shared ServicesDbContext happens while AppConstants.serviceEFLock is held. Failures are
 * stored through errorStoreService and logged, and progress is pushed over the SignalR hub.
 */
using CoreFtp.Infrastructure;
using Evritor.Reviewer.Common;
using Evritor.Reviewer.Services.Enumerations;
using Evritor.Reviewer.Services.Interfaces;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;
using ReviewerServices.Data;
using ReviewerServices.Data.Extensions;
using ReviewerServices.Data.Models;
using ReviewerServices.Data.Models.ViewModels;
using ReviewerServices.FtpServices;
using ReviewerServices.FtpServices.Client;
using ReviewerServices.Logging;
using ReviewerServices.PushServices;
using Serilog;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace ReviewerServices.Client.CollectData
{
    /// <summary>
    /// Derives from SignalrServiceBase, which supplies the _hubConnection used to push file and
    /// instrument-status feedback. Each instance holds one ServicesDbContext that all of its
    /// methods share.
    /// </summary>
    public class FtpPullGroups : SignalrServiceBase, IFtpPullGroups
    {
        private readonly Serilog.ILogger logger;
        private readonly IErrorStoreService errorStoreService;
        private readonly IFtpServerGroupService serverGroupService;
        private readonly ICommonServerService commonServerService;
        /// <summary>
        /// Resolves the FTP service implementation from a server's Protocol string. GetFileList
        /// calls it once per server, and CollectFilesInListAsync calls it once for the whole list
        /// using the first server's protocol.
        /// </summary>
        private readonly Func<string, IFtpServerService> serviceAccessor;
        private readonly IUhhFilename uhhFilename;
        private readonly IFileStorageService fileStorageService;
        /// <summary>
        /// Other collections reach this context only through AppConstants.serviceEFLock. After a
        /// failed query or save, the code calls RefreshAll before releasing the lock to discard the
        /// pending state.
        /// </summary>
        private readonly ServicesDbContext context;
        private readonly INetworkUtilities networkUtilities;
        private readonly IInstrumentService instrumentService;
        private readonly ReviewerServices.PushServices.IPushService pushService;
        /// <summary>
        /// Set once in the constructor. It stays false when no push service is injected, and then
        /// CollectFilesInListAsync never uses the fast inbox.
        /// </summary>
        private bool apiSpaServiceIsLocal = false;
        private readonly ITranslations translations;

        /// <summary>
        /// Lower bound applied by TimeToNextPollAsync, both when no groups exist and when a group
        /// is due sooner or is already overdue.
        /// </summary>
        private const int MinimumNextPollWait = 30;// we wait at least 30 seconds before checking which groups have a pull that is due

        public FtpPullGroups(IFtpServerGroupService serverGroupService, 
                                ICommonServerService commonServerService,
                                Func<string, IFtpServerService> serviceAccessor, 
                                IUhhFilename uhhFilename, 
                                IFileStorageService fileStorageService,
                                ServicesDbContext context,                                
                                IErrorStoreService errorStoreService,
                                INetworkUtilities networkUtilities,
                                IInstrumentService instrumentService,
                                ReviewerServices.PushServices.IPushService pushService,
                                ITranslations translations)
        {
            this.serverGroupService = serverGroupService;
            this.commonServerService = commonServerService;
            this.serviceAccessor = serviceAccessor;
            this.uhhFilename = uhhFilename;
            this.fileStorageService = fileStorageService;
            // Uses the global Serilog logger instead of an injected one, so the logger is whatever
            // Log.Logger holds at construction time.
            this.logger = Log.Logger;
            this.errorStoreService = errorStoreService;
            this.context = context;            
            this.networkUtilities = networkUtilities;
            this.instrumentService = instrumentService;
            this.pushService = pushService;
            this.translations = translations;

            if(pushService != null)
                apiSpaServiceIsLocal = pushService.ApiSpaServiceIsLocal();
        }

        /// <summary>
        /// Returns the groups that the server group service reports as due at the current UTC time.
        /// Any group whose Id is already a key of CollectDataScheduler.collectThreads is removed,
        /// so a group still being collected is not started a second time.
        /// </summary>
        public async Task<IEnumerable<FtpServerGroup>> GetFtpServerGroupsToPullAsync()
        {
            var list = await serverGroupService.GetFtpPullListAsync(DateTime.UtcNow);
            // Reuses the result when it is already a list; otherwise it is materialised once, so
            // the filtering and logging below do not enumerate the query again.
            IList<FtpServerGroup> toPull = list as IList<FtpServerGroup> ?? list.ToList();
            var currenThreads = CollectDataScheduler.collectThreads.Select(x=> x.Key).ToList();

            // Example: if groups 3, 5 and 8 are due and group 5 is still running, groups 3 and 8
            // are returned.
            if (CollectDataScheduler.collectThreads != null && CollectDataScheduler.collectThreads.Any())
                toPull = toPull.Where(x => !currenThreads.Contains(x.Id)).ToList();

            if (toPull.Count == 0)
                logger.Debug("No groups are due for FTP pull");
            else
                logger.Information("FTP pull due for groups " + string.Join(", ", toPull.Select(s => s.Id)));

            return toPull;
        }

        /// <summary>
        /// Entry point for one group's pull. After the null check, releaseThread is called with the
        /// group id on every exit: on abort, after success and after a caught exception. Exceptions
        /// raised during collection are logged here and not rethrown.
        /// </summary>
        public async Task CollectFilesFromServerGroupsAsync(CommonFTPClient client, FtpServerGroup ftpServerGroup, FtpPullState ftpPullState, Func<int, bool> releaseThread)
        {
            if (ftpServerGroup == null)
                throw new ArgumentNullException("Missing argument");

            // A null pull state never aborts; only Abort == 1 does.
            if (ftpPullState?.Abort == 1)
            {
                logger.Information("Aborting FTP pull");
                releaseThread.Invoke(ftpServerGroup.Id);
                return;
            }

            List<FtpServer> ftpServers = ftpServerGroup.FtpServers;
            List<Instrument> instruments = ftpServerGroup.Instruments;

            try
            {
                // Files are collected only when the group has usable servers and instruments and
                // at least one server passes the network check.
                if (await CanAndShouldCollectFiles(ftpServerGroup, ftpServers, instruments))
                    await CollectFiles(ftpServerGroup, ftpServers, instruments, client, ftpPullState);
            }
            catch(Exception e)
            {
                Log.Logger.Error("Err in CollectFilesFromServerGroupsAsync : " + e.Message);
            }
            finally
            {
                releaseThread.Invoke(ftpServerGroup.Id);
            }
        }

        /// <summary>
        /// Keeps the files that belong to the given instrument and stamps each one with InstId. On
        /// an instrument server every file counts as the instrument's own. On a shared server the
        /// id is read from the file name first, and from the file contents only if that fails,
        /// which costs a download.
        /// </summary>
        private async Task<List<FtpDirectoryListing>> GetValidFiles(FtpServer ftpServer, 
                                                                    IFtpServerService ftpServerService, 
                                                                    CommonFTPClient client, 
                                                                    List<FtpDirectoryListing> allValidFiles, 
                                                                    Instrument instrument)
        {
            List<FtpDirectoryListing> validFiles = new List<FtpDirectoryListing>();
            foreach (var file in allValidFiles)
            {
                if (!ftpServer.IsInstrument)
                {
                    long? instId = null;
                    string instIdStr = uhhFilename.InstrumentId(file.Name);
                    // Only the first six characters are parsed, as hexadecimal. For example, a
                    // name id of 1A2B3C4D is cut to 1A2B3C, which parses to 1715004.
                    instIdStr = instIdStr.Length > 6 ? instIdStr.Substring(0, 6) : instIdStr;
                    if (!String.IsNullOrWhiteSpace(instIdStr))
                    {
                        try
                        {
                            instId = long.Parse(instIdStr, NumberStyles.HexNumber);
                        }
                        catch
                        {
                            // A name id that is not valid hex leaves instId null, so the file
                            // contents are read instead.
                            logger.Information("Unable to read instrument id " + file.Name);
                        }
                    }

                    if (instId == null)
                    {
                        // Fallback: downloads the file and asks the instrument service for the id.
                        // The reader is disposed before the next file is handled.
                        using (BinaryReader fileContents = await ftpServerService.GetFileAsync(client, ftpServer, file.DirectoryName, file.Name))
                        {
                            InstrumentInfo fileInstrumentInfo = await instrumentService.GetInstrumentInfo(fileContents, file.Name, true);
                            instId = fileInstrumentInfo.InstrumentId;
                        }
                    }

                    // Files whose id cannot be found, or that belong to another instrument, are
                    // dropped.
                    if (instId == null || instId.Value != instrument.InstrumentId)
                        continue;
                    file.InstId = instId.Value;
                    validFiles.Add(file);
                }
                else
                {
                    file.InstId = instrument.InstrumentId;
                    validFiles.Add(file);
                }
            }

            return validFiles;
        }

        /// <summary>
        /// Appends to fileList the .uhh/.uhhz files that each instrument owns on this server.
        /// CollectFiles shares that list across all of the group's servers. The directories
        /// argument is used only in the log message.
        /// </summary>
        private async Task GetFileList(FtpServer ftpServer,
                                   List<Instrument> instruments,
                                   CommonFTPClient client,
                                    string directories,
                                    List<FtpDirectoryListing> fileList)
        {
            IFtpServerService ftpServerService = serviceAccessor(ftpServer.Protocol);


            foreach (Instrument instrument in instruments)
            {
                string instrumentName = instrument.Name;
                string path = string.Empty;
                // Without a server root, the listing path is the instrument directory with its
                // last segment removed: 'data/inst1/uhh' lists 'data/inst1', while a single
                // segment such as 'inst1' is used whole. With a root, every instrument lists the
                // root.
                if (string.IsNullOrEmpty(ftpServer.RootDirectory))
                {
                    path = instrument.Directory;
                    if (instrument.Directory.Split('/').Length > 1)
                        path = String.Join('/', instrument.Directory.Split('/').Take(instrument.Directory.Split('/').Length - 1));
                }
                else
                {
                    path = ftpServer.RootDirectory;
                }

                logger.Information("Get file list from " + ftpServer.NetAddress + " in " + directories);
                // The name's ending is compared without regard to case, so 'A.UHH' and 'b.uhhz'
                // both qualify.
                List<FtpDirectoryListing> allValidFiles = (await ftpServerService.GetFileListAsync(client, ftpServer, path)).Where(f => (f.Name.ToLowerInvariant().EndsWith("uhh") || f.Name.ToLowerInvariant().EndsWith("uhhz"))).ToList();
                List<FtpDirectoryListing> validFiles = await GetValidFiles(ftpServer, ftpServerService, client, allValidFiles, instrument);

                logger.Information($"({validFiles.Count}) Valid files found for instrument {instrumentName}");
                if (validFiles != null && validFiles.Any())
                {
                    fileList.AddRange(validFiles);
                }
            }
        }

        /// <summary>
        /// Gathers the files from all servers, then either records a 'no files' error or pulls the
        /// list. On a run that is not aborted, it stamps the group's last and last-successful pull
        /// times in the database. When listing or pulling fails, an error notification is stored,
        /// both pull times are set on the in-memory group object, and DailyWasSet is cleared.
        /// </summary>
        private async Task CollectFiles(FtpServerGroup ftpServerGroup, List<FtpServer> ftpServers, List<Instrument> instruments, CommonFTPClient client, FtpPullState ftpPullState)
        {
            string instrumentName = string.Empty;
            // Captured before any work starts, so every timestamp and error record of this attempt
            // shares the same start time.
            var attemptCollectedTime = DateTime.UtcNow;
            var serverAddresses = string.Join(", ", ftpServers.Select(f => f == null ? "null" : f.NetAddress));
            var directories = string.Join(", ", instruments.Select(i => i.Directory));
            try
            {
                var fileList = new List<FtpDirectoryListing>();
                foreach (FtpServer ftpServer in ftpServers)
                {
                    // Null servers and servers without an address are skipped.
                    if (!String.IsNullOrEmpty(ftpServer?.NetAddress))
                        await GetFileList(ftpServer,instruments, client, directories, fileList);
                }

                // An empty result is reported as an error record, not thrown, and the pull-time
                // update below still runs.
                if (!fileList.Any())
                {
                    await AppConstants.serviceEFLock.WaitAsync();
                    try
                    {
                        var message = translations.Translate(TranslationKey.Ftp_Collected_CollectFiles_LogNoFilesCollected).Replace("%serverAddresses%", serverAddresses).Replace("%directories%", directories);
                        this.errorStoreService.AddErrorToDb(new ErrorNotification()
                        {
                            AttemptCollectedTime = attemptCollectedTime,
                            Message = message,
                            InstrumentName = instrumentName,
                            ServerAddresses = serverAddresses
                        }, context);
                        logger.Warning(message);
                    }
                    catch (Exception e)
                    {
                        Log.Logger.Error("Err in FtpPullGroup no file : " + e.Message);
                    }
                    finally
                    {
                        AppConstants.serviceEFLock.Release();
                    }
                 }
                else
                {
                    // Before pulling, the list is cleaned and ordered in this sequence. Files
                    // deleted on the instrument are removed, the list is sorted by directory name
                    // and descending size, and smaller duplicates are dropped. It is then
                    // reordered by time for CollectFilesInListAsync.
                    await commonServerService.RemoveDeletedFilesOnInstrument(fileList);
                    commonServerService.SortDirectoryNameDescendingSize(fileList);
                    commonServerService.RemoveSmallerDuplicatedFiles(fileList);
                    commonServerService.ReverseSortFileListByTime(fileList);
                    await CollectFilesInListAsync(client, ftpServerGroup, ftpPullState, fileList, instruments);
                    logger.Information("Finished pulling files from " + serverAddresses + " in " + directories);
                }
                // With a null pull state this comparison is false, so the database times are not
                // updated. An aborted run (Abort == 1) is not stamped either.
                if (ftpPullState?.Abort == 0)
                {
                    await AppConstants.serviceEFLock.WaitAsync();
                    try
                    {
                        if (context.FtpServerGroup != null && context.FtpServerGroup.Any())
                        {
                            // First throws when no row has this group's id; the catch logs that
                            // and refreshes the context.
                            var toUpdate = context.FtpServerGroup.First(x => x.Id == ftpServerGroup.Id);
                            if (toUpdate != null)
                            {
                                toUpdate.FtpLastPullTime = attemptCollectedTime;
                                toUpdate.FtpLastSuccessPullTime = attemptCollectedTime;
                                toUpdate.DailyWasSet = false;
                                await context.SaveChangesAsync();
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        logger.Error("COLLECT : Error while changing pull last import time : " + e.Message);
                        context.RefreshAll();
                    }
                    finally
                    {
                        AppConstants.serviceEFLock.Release();
                    }
                }
            }
            catch (AggregateException ae)
            {
                // Aggregated failures are first stored as an error record and only then filtered
                // by Handle below.
                var error = translations.Translate(TranslationKey.Ftp_Collected_CollectFiles_LogFailCollectFromFileList).Replace("%serverAddresses%", serverAddresses).Replace("%directories%", directories).Replace("%e%", ae.Describe());
                logger.Warning(error);
                await AppConstants.serviceEFLock.WaitAsync();
                try
                {
                    ftpServerGroup.FtpLastPullTime = attemptCollectedTime;
                    ftpServerGroup.FtpLastSuccessPullTime = attemptCollectedTime;
                    ftpServerGroup.DailyWasSet = false;
                    this.errorStoreService.AddErrorToDb(new ErrorNotification()
                    {
                        AttemptCollectedTime = attemptCollectedTime,
                        Message = error,
                        InstrumentName = instrumentName,
                        ServerAddresses = serverAddresses
                    }, context);
                }
                catch (Exception e)
                {
                    Log.Logger.Error("Err in FtpPullGroup AggregateException : " + e.Message);
                }
                finally
                {
                    AppConstants.serviceEFLock.Release();
                }

                // Handle throws a new AggregateException holding every inner exception that is not
                // a socket, IO or FTP error. That exception leaves CollectFiles and is logged by
                // CollectFilesFromServerGroupsAsync.
                ae.Handle((ex) => ex is SocketException || ex is IOException || ex is FtpException);
            }
            catch (FtpException e)
            {
                // Reached when CollectFilesInListAsync rethrows an FTP error, which ends the whole
                // list for this group.
                var error = translations.Translate(TranslationKey.Ftp_Collected_CollectFiles_LogFailFtpRetrievingFileList).Replace("%serverAddresses%", serverAddresses).Replace("%directories%", directories).Replace("%e%", e.Message);
                await AppConstants.serviceEFLock.WaitAsync();
                try
                {
                    ftpServerGroup.FtpLastPullTime = attemptCollectedTime;
                    ftpServerGroup.FtpLastSuccessPullTime = attemptCollectedTime;
                    ftpServerGroup.DailyWasSet = false;
                    this.errorStoreService.AddErrorToDb(new ErrorNotification()
                    {
                        AttemptCollectedTime = attemptCollectedTime,
                        Message = error,
                        InstrumentName = instrumentName,
                        ServerAddresses = serverAddresses
                    }, context);
                }
                catch (Exception ex)
                {
                    Log.Logger.Error("Err in FtpPullGroup FtpException : " + ex.Message);
                }
                finally
                {
                    AppConstants.serviceEFLock.Release();
                }
                logger.Error(error);
            }
            catch (Exception e)
            {
                // Any other error gets the same record and timestamps as an FTP failure, but a
                // separate log text.
                var error = translations.Translate(TranslationKey.Ftp_Collected_CollectFiles_LogFailFtpRetrievingFileList).Replace("%serverAddresses%", serverAddresses).Replace("%directories%", directories).Replace("%e%", e.Message);
                await AppConstants.serviceEFLock.WaitAsync();
                try
                {
                    ftpServerGroup.FtpLastPullTime = attemptCollectedTime;
                    ftpServerGroup.FtpLastSuccessPullTime = attemptCollectedTime;
                    ftpServerGroup.DailyWasSet = false;
                    this.errorStoreService.AddErrorToDb(new ErrorNotification()
                    {
                        AttemptCollectedTime = attemptCollectedTime,
                        Message = error,
                        InstrumentName = instrumentName,
                        ServerAddresses = serverAddresses
                    }, context);
                }
                catch (Exception ex)
                {
                    Log.Logger.Error("Err in FtpPullGroup Other exception : " + ex.Message);
                }
                finally
                {
                    AppConstants.serviceEFLock.Release();
                }
                logger.Error(error);
            }
        }

        /// <summary>
        /// Returns true only when the group has at least one non-null server, at least one
        /// instrument with a directory, at least one non-deleted instrument, and at least one
        /// addressed server that the network check does not report as missing. The case where every
        /// directory is missing is stored as an error; the other refusals are only logged.
        /// </summary>
        private async Task<bool> CanAndShouldCollectFiles(FtpServerGroup ftpServerGroup, IReadOnlyCollection<FtpServer> ftpServers, IReadOnlyCollection<Instrument> instruments)
        {
            bool result = false;
            if (ftpServers == null || ftpServers.Count == 0 || AllFtpServersAreNull(ftpServers))
            {
                logger.Information($"No FTP server for server group {ftpServerGroup.Id}");
            }
            else if (instruments == null || instruments.Count == 0)
            {
                logger.Information($"No instrument for server group {ftpServerGroup.Id}");
            }
            else if (instruments.All(i => string.IsNullOrEmpty(i.Directory)))
            {
                var missingDirectoryInstruments = instruments.Where(instrument => string.IsNullOrEmpty(instrument.Directory));
                Instrument[] missingDirectoryInstrumentsArray = missingDirectoryInstruments as Instrument[] ?? missingDirectoryInstruments.ToArray();
                var names = String.Join(", ", missingDirectoryInstrumentsArray.Select(u => u.Name));
                // The addresses come from each instrument's own FtpServerGroup navigation rather
                // than the ftpServerGroup argument, and each instrument contributes one joined
                // list.
                var serverAddresses = String.Join(", ", missingDirectoryInstrumentsArray.Select(u => String.Join(", ", u.FtpServerGroup.FtpServers.Select(f => f.NetAddress))));
                var error = translations.Translate(TranslationKey.Ftp_Collected_CanAndShouldCollectFiles_LogFailMissingDirectory).Replace("%serverAddresses%", serverAddresses).Replace("%names%",  names);
                logger.Error(error);
                await AppConstants.serviceEFLock.WaitAsync();
                try
                {
                    this.errorStoreService.AddErrorToDb(new ErrorNotification()
                    {
                        AttemptCollectedTime = DateTime.UtcNow,
                        Message = error,
                        InstrumentName = names,
                        ServerAddresses = serverAddresses
                    }, context);
                }
                catch(Exception e)
                {
                    Log.Logger.Error("Err in CanAndShouldCollectFiles : " + e.Message);
                }
                finally
                {
                    AppConstants.serviceEFLock.Release();
                }
            }
            else if (instruments.Any(i => !i.Deleted))
            {
                // The loop does not stop at the first reachable server, so every unreachable
                // server still goes through CheckWasOnline.
                foreach (var ftpServer in ftpServers)
                {
                    // A null server in the list counts as not online and is skipped by the check
                    // below.
                    var wasOnline = ftpServer != null && ftpServer.IsOnline;
                    if (!String.IsNullOrEmpty(ftpServer?.NetAddress))
                    {
                        // wasOnline was read before this check, so CheckWasOnline sees the flag as
                        // it stood before the server was probed.
                        if (this.networkUtilities.InstrumentIsNotThere(ftpServer, true))
                        {
                            await CheckWasOnline(ftpServer, instruments, wasOnline);
                        }
                        else
                        {
                            result = true; // found at least one instrument connected on one ftp server
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Stores and logs a communication error for the server's non-deleted instruments only when
        /// the server was flagged online. A server already flagged offline produces nothing.
        /// </summary>
        private async Task CheckWasOnline(FtpServer ftpServer, IReadOnlyCollection<Instrument> instruments, bool wasOnline)
        {
            if (wasOnline)
            {
                var activeNames = instruments.Where(instrument => !instrument.Deleted).Select(instrument => instrument.Name);
                var names = string.Join(", ", activeNames);
                // Exactly one active instrument selects the singular message. Any other count,
                // including zero, selects the plural message, which also fills in %protocol%.
                var error = activeNames.Count() == 1 ? translations.Translate(TranslationKey.Ftp_Collected_CheckWasOnline_LogFailInstCommunication).Replace("%serverAddresses%", ftpServer.NetAddress).Replace("%names%", names)
                                                     : translations.Translate(TranslationKey.Ftp_Collected_CheckWasOnline_LogFailInstsCommunication).Replace("%serverAddresses%", ftpServer.NetAddress).Replace("%names%",names).Replace("%protocol%",ftpServer.Protocol);
                await AppConstants.serviceEFLock.WaitAsync();
                try
                {
                    this.errorStoreService.AddErrorToDb(new ErrorNotification()
                    {
                        AttemptCollectedTime = DateTime.UtcNow,
                        Message = error,
                        InstrumentName = names,
                        ServerAddresses = ftpServer.NetAddress
                    }, context);
                }
                catch (Exception e)
                {
                    Log.Logger.Error("Err in CanAndShouldCollectFiles instrument is not there: " + e.Message);
                }
                finally
                {
                    AppConstants.serviceEFLock.Release();
                }
                logger.Warning(error);
            }
        }

        /// <summary>
        /// Pulls the given files in order. It stops early on abort, on the group's stop flag, or
        /// when the group is manual, unless forceContinue is set. An FtpException from any file
        /// ends the loop and is rethrown; other per-file errors are logged and the next file is
        /// tried. The service is chosen from the first server's protocol, so all of the group's
        /// servers are handled with that one protocol.
        /// </summary>
        public async Task CollectFilesInListAsync(CommonFTPClient client, FtpServerGroup ftpServerGroup, FtpPullState ftpPullState, IEnumerable<FtpDirectoryListing> sortedFileList, IReadOnlyCollection<Instrument> instruments, bool forceContinue = false)
        {
            if (ftpServerGroup == null)
                throw new ArgumentNullException("Missing argument");            
            IFtpServerService ftpServerService = serviceAccessor(ftpServerGroup.FtpServers.First().Protocol);

            // Small batches go to the fast inbox when the API service is local: a list of 2 files
            // gives true, a list of 3 gives false.
            bool moveToFastInbox = apiSpaServiceIsLocal && sortedFileList.Count() < 3;
            IEnumerable<int> instrumentIds = instruments.Select(x => x.Id);
            List<UhhFile> uhhFiles = null;
            await AppConstants.serviceEFLock.WaitAsync();
            try
            {
                // The prior pull records for all of the group's instruments are loaded once and
                // then searched in memory for each file. If this query fails, uhhFiles stays null.
                uhhFiles = context.UhhFile.Where(f => instrumentIds.Contains(f.InstrumentId)).ToList();
            }
            catch (Exception e)
            {
                logger.Error("COLLECT : Error while searching filelist " + e.Message);
                context.RefreshAll();
            }
            finally
            {
                AppConstants.serviceEFLock.Release();
            }

            if (sortedFileList != null)
            {
                foreach (var file in sortedFileList)
                {
                    // Each file starts from the in-memory flag; ProcessFileCollection replaces it
                    // with the stored value when it pulls the file.
                    bool stopCollect = ftpServerGroup.StopCollect;

                    if (ftpPullState?.Abort == 1)
                    {
                        logger.Information("Aborting FTP pull");
                        break;
                    }

                    try
                    {
                        stopCollect = await ProcessFileCollection(uhhFiles, instruments, ftpServerGroup, file, ftpServerService, client, moveToFastInbox, stopCollect);
                    }
                    catch (FtpException e)
                    {
                        throw e;
                    }
                    catch (Exception e)
                    {
                        logger.Information("File " + file.DirectoryName + "/" + file.Name + " Raise an error  " + e.Message);
                    }

                    // forceContinue makes the loop ignore both the stop flag and manual mode; an
                    // abort still ends the loop.
                    if (!forceContinue)
                    {
                        if (stopCollect || ftpServerGroup.Manual)
                        {
                            ProvideCollectionStatus(ftpServerGroup);
                            break;
                        }
                    }

                    // Abort is checked again after each file, so a request raised during a long
                    // copy takes effect before the next file starts.
                    if (ftpPullState?.Abort == 1)
                    {
                        logger.Information("Aborting FTP pull");
                        break;
                    }
                }
            }

            // Logout runs after a normal finish or a break, but not when an FtpException leaves
            // the loop.
            await ftpServerService.LogoutAsync(client);
        }

        /// <summary>
        /// Pulls one file when it belongs to an instrument of this group and is new or larger than
        /// at its last pull. It then saves the file's record, moves the file into the inbox and
        /// sends feedback. Returns the stop flag, which is unchanged when the file is skipped.
        /// </summary>
        private async Task<bool> ProcessFileCollection(List<UhhFile> uhhFiles, 
                                                IReadOnlyCollection<Instrument> instruments,
                                                FtpServerGroup ftpServerGroup,
                                                FtpDirectoryListing file,
                                                IFtpServerService ftpServerService,
                                                CommonFTPClient client,
                                                bool moveToFastInbox,
                                                bool stopCollect)
        {

            // InstId was set by GetValidFiles. A file with no matching instrument in this group is
            // skipped.
            Instrument instrument = instruments.FirstOrDefault(i => i.FtpServerGroupId == ftpServerGroup.Id && i.InstrumentId == file.InstId);
            if (instrument != null)
            {
                // A prior record matches on instrument, on name, and on a directory that starts
                // with the listing's parent directory, compared both with and without a leading
                // slash.
                UhhFile uhhFile = uhhFiles.FirstOrDefault(f => (f.InstrumentId == instrument.Id && (f.Directory.StartsWith(file.DirectoryName.GetParent())
                                                          || ("/" + f.Directory).StartsWith(file.DirectoryName.GetParent())) && f.Name == file.Name));

                logger.Debug(uhhFile == null
                    ? $"Checking {file.Name}: new file; size now {file.Size} "
                    : $"Checking {file.Name}: Previously pulled at {uhhFile.LastFtpPull} size {uhhFile.LastFtpPullSize}; size now {file.Size}");
                // Size decides the pull. If 1000 is stored and the file is now 1500, it is pulled
                // again; at 1000 or less it is skipped, so a file that shrinks is not pulled
                // again.
                if (uhhFile == null || uhhFile.LastFtpPullSize < file.Size)
                {
                    await AppConstants.serviceEFLock.WaitAsync();
                    try
                    {
                        // Reads the current stop flag from the database while the lock is held.
                        FtpServerGroup ftpGroup = context.FtpServerGroup.FirstOrDefault(x => x.Id == ftpServerGroup.Id);
                        if (ftpGroup != null)
                        {
                            stopCollect = ftpGroup.StopCollect;
                        }
                    }
                    catch (Exception e)
                    {
                        logger.Error("COLLECT : File " + file.DirectoryName + "/" + file.Name + " Raised an error  " + e.Message);
                    }
                    finally
                    {
                        AppConstants.serviceEFLock.Release();
                    }

                    var tempPath = fileStorageService.GetTemporaryFilePath(file.Name);
                    // The FTP lock serialises copies across every concurrent collection, not only
                    // this group.
                    await AppConstants.serviceFtpLock.WaitAsync();
                    try
                    {
                        await ftpServerService.CopyFileAsync(client, file.FtpServer, instrument.Directory, file,
                            tempPath);
                    }
                    finally
                    {
                        AppConstants.serviceFtpLock.Release();
                    }


                    // The flag returned here replaces the value read above. The file is still
                    // moved to the inbox even when this call returns true.
                    stopCollect = await SaveDataFileInformation(ftpServerGroup, uhhFile, instrument, file);
                    var savedToPath = fileStorageService.MoveFileToInbox(tempPath, moveToFastInbox, ftpServerGroup.FtpServers.First().Id);

                    logger.Information($"File {instrument.Directory}/{file.Name} from {instrument.Name} modified at {file.DateModified:u} transfered to {savedToPath}");

                    string groupName = String.Empty;
                    // The group name is the text before the first '~': 'grpA~run1.uhh' gives
                    // 'grpA', and a name without '~' gets an empty group.
                    if (file.Name.Contains('~'))
                        groupName = file.Name.Split('~')[0];
                    InstrumentFileModel feedBack = new InstrumentFileModel()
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
                    try
                    {
                        // Feedback is best-effort: a hub failure is ignored, so it cannot
                        // interrupt the pull.
                        await _hubConnection.InvokeAsync("CollectFilesFeedBack", feedBack);
                    }
                    catch { }
                }
            }

            return stopCollect;
        }

        /// <summary>
        /// Logs, for the group's first server, why collection halted. Manual mode is reported in
        /// preference to the stop flag.
        /// </summary>
        private void ProvideCollectionStatus(FtpServerGroup ftpServerGroup)
        {
            FtpServer ftpServer = ftpServerGroup.FtpServers.FirstOrDefault();
            if (ftpServer != null)
            {
                if (ftpServerGroup.Manual)
                    logger.Warning($"Collect was set to manual for server {ftpServer.Protocol}://{ftpServer.NetAddress}:{ftpServer.NetPort}");
                else
                    logger.Warning($"Collect was stopped for server {ftpServer.Protocol}://{ftpServer.NetAddress}:{ftpServer.NetPort}");
            }
        }

        /// <summary>
        /// Under the EF lock, re-reads the group's stop flag, and a missing group row counts as
        /// stopped. Otherwise it creates or updates the file's pull record with the current UTC
        /// time and size, stamps the group's last pull time, and saves. Any failure refreshes the
        /// context and returns true, which ends the caller's list unless forceContinue is set.
        /// </summary>
        private async Task<bool> SaveDataFileInformation(FtpServerGroup ftpServerGroup, UhhFile uhhFile, Instrument instrument, FtpDirectoryListing file)
        {
            await AppConstants.serviceEFLock.WaitAsync();
            try
            {
                FtpServerGroup ftpGroup = context.FtpServerGroup.FirstOrDefault(x => x.Id == ftpServerGroup.Id);
                bool stopCollect = false;
                if (ftpGroup == null)
                {
                    stopCollect = true;
                }
                else
                {
                    stopCollect = ftpGroup.StopCollect;
                }
                if (!stopCollect)
                {
                    DateTime date = DateTime.UtcNow;
                    if (uhhFile == null)
                    {
                        logger.Information("Creating UhhFile " + file.Name);

                        uhhFile = new UhhFile
                        {
                            InstrumentId = instrument.Id,
                            Name = file.Name,
                            Directory = file.DirectoryName,
                            LastFtpPull = date,
                            LastFtpPullSize = (int)file.Size
                        };
                        // The new record is only added to the context here; SaveChangesAsync below
                        // writes it.
                        context.UhhFile.Add(uhhFile);
                    }
                    else
                    {
                        uhhFile.LastFtpPull = date;
                        uhhFile.LastFtpPullSize = (int)file.Size;
                    }

                    // This sets the caller's group object, not the ftpGroup row read above.
                    ftpServerGroup.FtpLastPullTime = date;
                    await context.SaveChangesAsync();
                }

                return stopCollect;
            }
            catch (Exception e)
            {
                logger.Error("COLLECT Save details for " + (uhhFile?.Name ?? file.Name) + " Error : " + e.Message);
                context.RefreshAll();
                return true;
            }
            finally
            {
                AppConstants.serviceEFLock.Release();
            }
        }

        /// <summary>
        /// Returns the shortest wait until any group's pull is due, but never less than
        /// MinimumNextPollWait. Waits of 10 s and 2 min give 30 s, a single wait of 5 min gives 5
        /// min, and an overdue group or no groups at all give 30 s.
        /// </summary>
        public async Task<TimeSpan> TimeToNextPollAsync()
        {
            IEnumerable<FtpServerGroup> all = await serverGroupService.GetAllAsync();
            IEnumerable<TimeSpan> waitPeriods = all.Select(g => serverGroupService.PullDueIn(g));
            var waits = waitPeriods as TimeSpan[] ?? waitPeriods.ToArray();
            if (waits.Count() == 0)
                return TimeSpan.FromSeconds(FtpPullGroups.MinimumNextPollWait);

            return new[] { waits.Min(), TimeSpan.FromSeconds(FtpPullGroups.MinimumNextPollWait) }.Max();
        }

        /// <summary>
        /// Pushes a server's online state to the hub. Failures are swallowed, so callers are not
        /// affected.
        /// </summary>
        public async Task InstrumentStatus(int serverId , bool online)
        {
            try
            {
                await _hubConnection.InvokeAsync("InstrumentStatusFeedBack", serverId , online);
            }
            catch
            {

            }
        }

        /// <summary>
        /// True when every entry is null, and also for an empty collection, because the fold starts
        /// at true. For example, [null, null] gives true and [null, server] gives false.
        /// </summary>
        private static bool AllFtpServersAreNull(IReadOnlyCollection<FtpServer> ftpServers)
        {
            return ftpServers.Aggregate(true, (current, item) => item == null && current);
        }

    }
}
