using CoreFtp;
using CoreFtp.Enum;
using CoreFtp.Infrastructure;
using CoreFtp.Infrastructure.Extensions;

using Evritor.Data.Uhh;
using Evritor.Reviewer.Common.ClientToApiService;

using Microsoft.Extensions.Logging.Abstractions;

using ReviewerServices.Data;
using ReviewerServices.Data.Models;
using ReviewerServices.Logging;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace ReviewerServices.FtpServices
{
    /// <summary>
    /// Walks instrument FTP servers for .uhh data files, downloads them with retries and groups
    /// them by instrument, sending progress text to the client hub.
    /// </summary>
    public class FtpServerService : CommonServerService, IFtpServerService
    {
        /// <summary>
        /// Base service for all instrument servers
        /// </summary>
        /// <param name="instrumentService">Instrument Service</param>
        /// <param name="context">Data context</param>
        /// <param name="networkUtilities"></param>
        /// <param name="uhhFilename"></param>
        public FtpServerService(IInstrumentService instrumentService, ServicesDbContext context, INetworkUtilities networkUtilities, IUhhFilename uhhFilename)
            : base(instrumentService, context, networkUtilities, uhhFilename)
        {
        }

        #region Public Methods


        /// <summary>
        /// Get File List
        /// </summary>
        /// <param name="client">FTPClient</param>
        /// <param name="ftpServer">FTP Item</param>
        /// <param name="rootDirectory">The root directory for the search</param>
        /// <param name="hubConnection">hub connection to report feedback</param>
        /// <param name="queryId">token for feedback</param>
        /// <param name="redundantInstrument"></param>
        /// <returns></returns>
        public async Task<IReadOnlyCollection<FtpDirectoryListing>> GetFileListAsync(CommonFTPClient client, FtpServer ftpServer, string rootDirectory, IClientToApiConnection hubConnection, string queryId, bool redundantInstrument)
        {
            if (client == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            if (ftpServer == null)
            {
                throw new ArgumentNullException(nameof(ftpServer));
            }

            logger.Information("FtpServerService - Start GetFileListAsync");

            // Reconnects only when there is no client or it is not connected. An existing session
            // and its working directory are reused.
            if ((client.FtpClient == null) || (!client.FtpClient.IsConnected))
            {
                await LoginToInstrumentFtp(client, ftpServer, redundantInstrument).ConfigureAwait(false);
            }

            try
            {
                #region Root Directory

                // An empty or null root means the server root. The walk goes at most five levels
                // below whatever root it starts from.
                if (string.IsNullOrEmpty(rootDirectory))
                {
                    rootDirectory = "/";
                }

                #endregion Root Directory     

                List<FtpDirectoryListing> fileList = new List<FtpDirectoryListing>();

                await GetFileTreeListAsync(client, fileList, rootDirectory, 0, hubConnection, ftpServer, queryId).ConfigureAwait(false);

                // Every entry is stamped with this server, because later downloads use
                // file.FtpServer to know where to fetch from.
                fileList.ForEach(f =>
                {
                    f.FtpServer = ftpServer;
                });

                // A complete walk clears the consecutive failure count. On any error the caller
                // gets an empty list, never an exception, so a failure shows only through the
                // counts updated below.
                ftpServer.ConsecutiveFailureCount = 0;
                return fileList.AsReadOnly();
            }
            catch (Exception e)
            {
                logger.Error($"Err in GetFileListAsync : {e.Message}");

                await UpdateFailureCounts(ftpServer, e).ConfigureAwait(false);

                return new List<FtpDirectoryListing>();
            }
        }

        /// <summary>
        /// Given the specified parent structure this function will recursively query the FTP server
        /// and return a full structure of the directory contents with files.
        /// </summary>
        /// <param name="client">FTPClient</param>
        /// <param name="list">The structure that will built given the specified parent.</param>
        /// <param name="directory">The directory we will be querying</param>
        /// <param name="depth">a depth counter</param>
        /// <param name="hubConnection">hub connection to report feedback</param>
        /// <param name="server">the server</param>
        /// <param name="queryId">token for feedback</param>
        private async Task GetFileTreeListAsync(CommonFTPClient client, List<FtpDirectoryListing> list, string directory, int depth, IClientToApiConnection hubConnection, FtpServer server, string queryId)
        {
            // A cancelled query stops the walk at the next directory. Entries already collected
            // stay in the list.
            if (!string.IsNullOrEmpty(queryId) && Constants.CanceledQueryId == queryId)
            {
                return;
            }

            logger.Information($"Listing {directory} depth {depth}");

            if (hubConnection != null)
            {
                try
                {
                    // Feedback is best effort. Hub errors are swallowed so they never abort the
                    // walk.
                    await hubConnection.InvokeAsync("ParsingServerFeedback", server.Id, queryId, $"Listing : {directory}").ConfigureAwait(false);
                }
                catch
                {
                }
            }

            IReadOnlyCollection<CoreFtp.Infrastructure.FtpNodeInformation> nodeList;

            try
            {
                // "." and ".." are listed in place without changing directory.
                if ((directory != ".") && (directory != ".."))
                {
                    // The client's working directory moves with the walk, so each directory passed
                    // in is resolved from wherever the previous change left it unless it starts
                    // with "/".
                    await client.FtpClient.ChangeWorkingDirectoryAsync(directory).ConfigureAwait(false);

                    logger.Debug($"Changed to directory {directory}");
                }


                nodeList = await client.FtpClient.ListAllAsync().ConfigureAwait(false);
            }
            catch (FtpException e)
            {
                // Only this exact server message (ordinal match) counts as a missing directory and
                // is skipped. Any other FTP error ends the whole walk through GetFileListAsync's
                // catch.
                if (!e.Message.Equals("Directory non existent or syntax error", StringComparison.Ordinal))
                {
                    logger.Error(ExceptionHandling.Describe(e));

                    throw;
                }

                return;
            }

            if (nodeList == default)
            {
                logger.Debug($"Unable to get a listing for the node at {directory}");
                //This directory is inside another directory, and for some reason
                //cannot be listed (could also be that we have no permissions for such a directory)
                return;
            }

            await AddNodesToList(nodeList, client, list, directory, depth, hubConnection, server, queryId).ConfigureAwait(false);
        }

        /// <summary>
        /// Adds the nodes from the directory to our structure (recursive function)
        /// </summary>
        /// <param name="nodeList">The list of directories and files to start off with</param>
        /// <param name="client">FTPClient</param>
        /// <param name="list">The structure we are adding to.</param>
        /// <param name="directory">The directory we are searching</param>
        /// <param name="depth"></param>
        /// <param name="hubConnection">hub connection to report feedback</param>
        /// <param name="server">the server</param>
        /// <param name="queryId">token for feedback</param>
        private async Task AddNodesToList(IReadOnlyCollection<CoreFtp.Infrastructure.FtpNodeInformation> nodeList, CommonFTPClient client, List<FtpDirectoryListing> list, string directory, int depth, IClientToApiConnection hubConnection, FtpServer server, string queryId)
        {
            // Capacity grows by the raw node count, which includes "." entries and directories, so
            // it can be larger than what is actually added.
            list.Capacity += nodeList.Count();
            foreach (CoreFtp.Infrastructure.FtpNodeInformation node in nodeList)
            {
                if (node.Name == "." || node.Name == "..")
                {
                    continue;
                }

                // Builds the child path. "/" + "data" gives "/data", and "/data" + "a.uhh" gives
                // "/data/a.uhh". A name already starting with "/" is appended as is.
                string nextDirectory = (directory == "/" ? string.Empty : directory) + (node.Name.StartsWith("/") ? node.Name : "/" + node.Name);

                // Recurses into directories only below depth 5 and only when they do not match
                // this machine's Windows, Program Files, Program Files (x86) or ProgramData
                // folder. The match drops the three-character drive prefix and ignores case, e.g.
                // "C:\Windows" becomes "/WINDOWS"; a folder this machine has no path for is not
                // compared. Directories that are skipped or too deep fall to the else branch and
                // are dropped.
                if ((!(false
                    || Environment.GetFolderPath(Environment.SpecialFolder.Windows).Length >= 3 && ("/" + Environment.GetFolderPath(Environment.SpecialFolder.Windows).Substring(3, Environment.GetFolderPath(Environment.SpecialFolder.Windows).Length - 3).ToUpperInvariant()) == nextDirectory.ToUpperInvariant() ||
                        // this is outside the node structure that we need, it is also slow to walk
                        Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles).Length >= 3 && ("/" + Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles).Substring(3, Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles).Length - 3).ToUpperInvariant()) == nextDirectory.ToUpperInvariant() ||       // this is outside the node structure that we need, it is also slow to walk
                        Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86).Length >= 3 && ("/" + Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86).Substring(3, Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86).Length - 3).ToUpperInvariant()) == nextDirectory.ToUpperInvariant() || // this is outside the node structure that we need, it is also slow to walk
                        Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData).Length >= 3 && ("/" + Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData).Substring(3, Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData).Length - 3).ToUpperInvariant()) == nextDirectory.ToUpperInvariant()))    // this is outside the node structure that we need, it is also slow to walk
                    && (node.NodeType == FtpNodeType.Directory) && depth < DirectoryRecursionLimit)
                {
                    await GetFileTreeListAsync(client, list, nextDirectory, depth + 1, hubConnection, server, queryId).ConfigureAwait(false);
                }
                else
                {
                    // Keeps only non-empty files ending in ".uhh" in any case. DirectoryName is
                    // the listed parent directory, not the full file path.
                    if (node.NodeType == FtpNodeType.File && node.Name.EndsWith(".uhh", StringComparison.OrdinalIgnoreCase) && node.Size > 0)
                    {
                        list.Add(new FtpDirectoryListing
                        {
                            FtpServer = server,
                            DirectoryName = directory,
                            Name = node.Name,
                            Size = node.Size,
                            DateModified = node.DateModified,
                        });
                    }
                }
            }
        }


        /// <summary>
        /// Login to an instrument or instrument server
        /// </summary>
        /// <param name="client"></param>
        /// <param name="ftpServer">The instrument to be logged into</param>
        /// <param name="redundantInstrument"></param>
        public async Task LoginToInstrumentFtp(CommonFTPClient client, FtpServer ftpServer, bool redundantInstrument)
        {
            if (client == null || ftpServer == null)
            {
                throw new ArgumentNullException("Missing argument");
            }
            // An existing client object is reconfigured, not replaced.
            if (client.FtpClient == null)
            {
                client.FtpClient = new FtpClient();
            }

            // Primary login uses NetAddress, NetPort and FtpUser. NetPort.Value throws
            // InvalidOperationException when the port is null, and the same holds for R_NetPort
            // below.
            if (!redundantInstrument)
            {
                // Timeout is stored in milliseconds and integer-divided: 2500 gives 2 seconds,
                // anything under 1000 gives 0, and no timeout gives 10 seconds.
                client.FtpClient.Configure(new CoreFtp.FtpClientConfiguration
                {
                    Host = ftpServer.NetAddress,
                    Port = ftpServer.NetPort.Value,
                    Username = ftpServer.FtpUser,
                    Password = ftpServer.Password,
                    Mode = FtpTransferMode.Binary,
                    TimeoutSeconds = ftpServer.Timeout.HasValue ? ftpServer.Timeout.Value / 1000 : 10
                });
            }
            else
            {
                // A redundant instrument keeps the primary credentials on the redundant address. A
                // redundant non-instrument server uses its own R_ credentials.
                if (ftpServer.IsInstrument)
                {
                    client.FtpClient.Configure(new CoreFtp.FtpClientConfiguration
                    {
                        Host = ftpServer.R_NetAddress,
                        Port = ftpServer.R_NetPort.Value,
                        Username = ftpServer.FtpUser,
                        Password = ftpServer.Password,
                        Mode = FtpTransferMode.Binary,
                        TimeoutSeconds = ftpServer.Timeout.HasValue ? ftpServer.Timeout.Value / 1000 : 10
                    });
                }
                else
                {
                    client.FtpClient.Configure(new CoreFtp.FtpClientConfiguration
                    {
                        Host = ftpServer.R_NetAddress,
                        Port = ftpServer.R_NetPort.Value,
                        Username = ftpServer.R_FtpUser,
                        Password = ftpServer.R_Password,
                        Mode = FtpTransferMode.Binary,
                        TimeoutSeconds = ftpServer.Timeout.HasValue ? ftpServer.Timeout.Value / 1000 : 10
                    });
                }
            }

            try
            {
                await AttemptToLogingThreeTimesAsync(client).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                // Unwraps at most two levels of inner exception so the message shows the innermost
                // reason. The caught exception is kept as the inner exception of the FtpException
                // thrown.
                if (e.InnerException != null)
                {
                    if (e.InnerException.InnerException != null)
                    {
                        logger.Error($"Unable to connect to instrument at ftp address {ftpServer.NetAddress}:{ftpServer.NetPort} : {e.InnerException.InnerException.Message}", e);

                        throw new FtpException($"Unable to connect to instrument at ftp address {ftpServer.NetAddress}:{ftpServer.NetPort} : {e.InnerException.InnerException.Message}", e);
                    }
                    else
                    {
                        logger.Error($"Unable to connect to instrument at ftp address {ftpServer.NetAddress}:{ftpServer.NetPort} : {e.InnerException.Message}", e);

                        throw new FtpException($"Unable to connect to instrument at ftp address {ftpServer.NetAddress}:{ftpServer.NetPort} : {e.InnerException.Message}", e);
                    }
                }
                else
                {
                    logger.Error($"Unable to connect to instrument at ftp address {ftpServer.NetAddress}:{ftpServer.NetPort} : {e.Message}", e);

                    throw new FtpException($"Unable to connect to instrument at ftp address {ftpServer.NetAddress}:{ftpServer.NetPort} : {e.Message}", e);
                }
            }

            // The log names the address and user that match the configuration branch chosen above.
            if (!redundantInstrument)
            {
                logger.Information($"Logged in to {ftpServer.NetAddress} as {ftpServer.FtpUser}");
            }
            else
            {
                if (ftpServer.IsInstrument)
                {
                    logger.Information($"Logged in to redundant {ftpServer.R_NetAddress} as {ftpServer.FtpUser}");
                }
                else
                {
                    logger.Information($"Logged in to redundant {ftpServer.R_NetAddress} as {ftpServer.R_FtpUser}");
                }
            }
        }

        /// <summary>
        /// Attempt to log in to the ftp server three times.
        /// </summary>
        /// <param name="client">The ftp client to attempt to log in to.</param>
        /// <returns></returns>
        private async Task AttemptToLogingThreeTimesAsync(CommonFTPClient client)
        {
            logger.Information($"FtpServerService - Start AttemptToLogingThreeTimesAsync");

            // An authenticated, connected session skips login entirely.
            if (client.FtpClient.IsAuthenticated && client.FtpClient.IsConnected)
            {
                return;
            }

            // The first two attempts swallow exceptions. They also fall through to another attempt
            // when LoginAsync returns without leaving the session authenticated and connected.
            try
            {
                await client.FtpClient.LoginAsync().ConfigureAwait(false);

                if (client.FtpClient.IsAuthenticated && client.FtpClient.IsConnected)
                {
                    return;
                }
            }
            catch
            {
                logger.Information($"FtpServerService - AttemptToLogingThreeTimesAsync First attempt fails");
            }
            try
            {
                await client.FtpClient.LoginAsync().ConfigureAwait(false);

                if (client.FtpClient.IsAuthenticated && client.FtpClient.IsConnected)
                {
                    return;
                }
            }
            catch
            {
                logger.Information($"FtpServerService - AttemptToLogingThreeTimesAsync Second attempt fails");
            }

            // Only the third attempt's exception reaches the caller. Its outcome is not checked
            // here.
            await client.FtpClient.LoginAsync().ConfigureAwait(false);
        }


        /// <summary>
        /// Login and get file
        /// </summary>
        /// <param name="client"></param>
        /// <param name="ftpServer">The instrument to be logged into</param>
        /// <param name="rootDirectory"></param>
        /// <param name="filename"></param>
        /// <param name="redundantInstrument"></param>
        /// <returns></returns>
        private async Task<BinaryReader> LogInAndGetFile(CommonFTPClient client, FtpServer ftpServer, string rootDirectory, string filename, bool redundantInstrument)
        {
            // Only the connection state is checked here. A connected session is used as is.
            if (!client.FtpClient.IsConnected)
            {
                await LoginToInstrumentFtp(client, ftpServer, redundantInstrument).ConfigureAwait(false);
            }

            // "." keeps the current directory. Any other root is made absolute, e.g. "data/in"
            // becomes "/data/in".
            if (rootDirectory != ".")
            {
                if (rootDirectory.StartsWith("/"))
                {
                    await client.FtpClient.ChangeWorkingDirectoryAsync(rootDirectory ?? "").ConfigureAwait(false);
                }
                else
                {
                    await client.FtpClient.ChangeWorkingDirectoryAsync($"/{rootDirectory}").ConfigureAwait(false);
                }
                // Records the directory last changed to. GetFileAsync clears it after an FTP
                // error.
                FtpDirectory = rootDirectory;
                logger.Information($"Changed to directory {rootDirectory}");
            }

            using (Stream ftpReadStream = await client.FtpClient.OpenFileReadStreamAsync(filename).ConfigureAwait(false))
            {
                if (ftpReadStream.CanRead)
                {
                    // The whole file is copied into a temp file that is deleted on close, so the
                    // FTP stream can be closed before returning. The caller owns the returned
                    // reader, and disposing it removes the temp file.
                    FileStream tempStream = new FileStream(Path.GetTempFileName(), FileMode.Create, FileAccess.ReadWrite, FileShare.None, 4096, FileOptions.DeleteOnClose);

                    await ftpReadStream.CopyToAsync(tempStream).ConfigureAwait(false);
                    // Rewinds so the reader starts at the first byte.
                    tempStream.Position = 0;
                    logger.Information($"File {rootDirectory}/{filename} transferred");

                    return new BinaryReader(tempStream);
                }


                // The "ActionNotTakenFileUnavailable-" prefix is what GetFileAsync matches to stop
                // retrying.
                throw new FtpException($"{ FtpStatusCode.ActionNotTakenFileUnavailable}-File {rootDirectory}/{filename} can't be transferred");
            }
        }


        /// <summary>
        /// Get File
        /// </summary>
        /// <param name="client"></param>
        /// <param name="ftpServer">The instrument to be logged into</param>
        /// <param name="rootDirectory"></param>
        /// <param name="filename"></param>
        /// <param name="redundantInstrument"></param>
        /// <returns></returns>
        public async Task<BinaryReader> GetFileAsync(CommonFTPClient client, FtpServer ftpServer, string rootDirectory, string filename, bool redundantInstrument)
        {
            if (client == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            logger.Information($"Get file {rootDirectory}/{filename}");

            try
            {
                // Six attempts: the post-decrement runs the body for the values 6 down to 1.
                int tryCount = MaximumTranferRetries;
                Exception lastException = null;
                while (tryCount-- > 0)
                {
                    try
                    {
                        return await LogInAndGetFile(client, ftpServer, rootDirectory, filename, redundantInstrument);
                    }
                    catch (AggregateException e)
                    {
                        lastException = e;
                        logger.Warning("Aggregate exception: " + ExceptionHandling.Describe(e));
                        // Handle rethrows a new AggregateException holding any inner exception not
                        // of these three types. That exception escapes both the loop and the
                        // FtpException catch below.
                        e.Handle((ex) => ex is SocketException || ex is IOException || ex is FtpException);
                    }
                    catch (IOException e)
                    {
                        // I/O and socket errors retry on the same connection without logging out.
                        lastException = e;
                        logger.Warning("Exception: " + ExceptionHandling.Describe(e));
                    }
                    catch (SocketException e)
                    {
                        lastException = e;
                        logger.Warning("Exception: " + ExceptionHandling.Describe(e));
                    }
                    catch (FtpException e)
                    {
                        // A file-unavailable failure is final and is not retried.
                        if (e.Message.StartsWith($"{FtpStatusCode.ActionNotTakenFileUnavailable}-"))
                        {
                            logger.Error($"Unable to get {filename} from ftp server: {e.Message}");
                            throw new FtpException($"FTP 550 - Unable to get {filename} from ftp server: {e.Message}", e);
                        }
                        // Other FTP errors clear the remembered directory and log out before the
                        // next attempt. Logout errors are ignored.
                        lastException = e;
                        FtpDirectory = string.Empty;
                        try
                        {
                            await LogoutAsync(client).ConfigureAwait(false);
                        }
                        catch { }
                    }
                }
                // After six failed attempts, the last error is kept as the inner exception.
                throw new FtpException("Too many retries", lastException);
            }
            catch (FtpException e)
            {
                // Catches both the file-unavailable and the too-many-retries cases, logs the
                // current counts and rethrows unchanged.
                logger.Error($"Unable to transfer {rootDirectory}/{filename}: {e.Message}; Consecutive failure count is {ftpServer.ConsecutiveFailureCount}; Total failure count is {ftpServer.TotalFailureCount}");
                logger.Error("Exception: " + ExceptionHandling.Describe(e));

                // process it in the next layer up ( update failure counts ),
                // We don't know which server may work this time round, so we won't update the failure count

                throw;
            }
        }


        /// <summary>
        /// Copy a file to the specified destination
        /// </summary>
        /// <param name="client"></param>
        /// <param name="ftpServer"></param>
        /// <param name="rootDirectory">The ftp server being queried</param>
        /// <param name="sourceFile">The existing file</param>
        /// <param name="destinationFilename">The new file destination and filename</param>
        /// <param name="redundantInstrument"></param>
        public async Task CopyFileAsync(CommonFTPClient client, FtpServer ftpServer, string rootDirectory, FtpDirectoryListing sourceFile, string destinationFilename, bool redundantInstrument)
        {
            if ((ftpServer == null) || (sourceFile == null))
            {
                throw new ArgumentNullException("Missing argument");
            }

            if (!redundantInstrument)
            {
                logger.Information($"CopyFileAsync file {sourceFile.Name} for server {ftpServer.NetAddress}");
            }
            else
            {
                logger.Information($"CopyFileAsync file {sourceFile.Name} for redundant server {ftpServer.R_NetAddress}");
            }

            using (BinaryReader stream = await GetFileAsync(client, ftpServer, sourceFile.DirectoryName, sourceFile.Name, redundantInstrument).ConfigureAwait(false))
            {
                // FileMode.Create overwrites an existing destination.
                using (FileStream uhhFile = new FileStream(destinationFilename, FileMode.Create, System.IO.FileAccess.Write))
                using (StreamWriter writer = new StreamWriter(uhhFile))
                {
                    // Bytes go straight to the underlying file stream, so the StreamWriter applies
                    // no text encoding.
                    await stream.BaseStream.CopyToAsync(writer.BaseStream).ConfigureAwait(false);
                }
            }
            // Runs after both streams are closed, so no later write replaces the timestamp. The
            // local copy gets the server's modification time.
            File.SetLastWriteTimeUtc(destinationFilename, sourceFile.DateModified);
        }

        /// <summary>
        /// Logout of an instrument server
        /// </summary>
        /// <param name="client"></param>
        public async Task LogoutAsync(CommonFTPClient client)
        {
            if (client == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            // Only a connected client is logged out and disposed. Only I/O and socket errors are
            // swallowed here; others reach the caller.
            if (client.FtpClient.IsConnected)
            {
                try
                {
                    await client.FtpClient.LogOutAsync().ConfigureAwait(false);
                    client.FtpClient.Dispose();
                    client.FtpClient = new FtpClient();
                }
                catch (IOException e)
                {
                    logger.Error("Exception: " + ExceptionHandling.Describe(e, true));
                }
                catch (SocketException e)
                {
                    logger.Error("Exception: " + ExceptionHandling.Describe(e, true));
                }
            }
        }

        /// <summary>
        /// Create a list of FtpInstrument
        /// </summary>
        /// <param name="redundantInstrument"></param>
        /// <param name="client"></param>
        /// <param name="fileList">The FTP file list</param>
        /// <param name="fromNewInstrument"></param>
        /// <param name="hubConnection">hub connection to report feedback</param>
        /// <param name="serverId">server id for feedback reporting</param>
        /// <param name="queryId">token for feedback</param>
        /// <param name="invokeHub"></param>
        /// <param name="forceAllFiles">flag to set cacluate and include ALL ids, instead of using the heuristics comparison at the end</param>
        /// <returns>a list of FTP instruments</returns>
        public async Task<IReadOnlyCollection<FtpInstrument>> GetInstrumentListFromFilesOnServerAsync(bool redundantInstrument, CommonFTPClient client, IEnumerable<FtpDirectoryListing> fileList, bool fromNewInstrument, IClientToApiConnection hubConnection, int serverId, string queryId, bool invokeHub = true, bool forceAllFiles = false)
        {
            if (fileList == null)
            {
                throw new ArgumentNullException(nameof(fileList));
            }

            // Keyed by instrument id, ignoring case, so each instrument appears once however many
            // files it has.
            Dictionary<string, FtpInstrument> fileNameDictionary = new Dictionary<string, FtpInstrument>(StringComparer.OrdinalIgnoreCase);


            //There could be hundreds of files to be processed ( incoming UHH, Local temp, back up, error folders and more )
            //Every file takes a bit of time to process, and the list is large
            //The number of instruments is probably less than 100 ( Often <10) so it is more efficent to build a list based upon the instrument.
            //We build the list, and check back as we go to confirm that we have not been over aggresive


            foreach (FtpDirectoryListing file in fileList)
            {
                // Zero-size files and names ruled out as data files are skipped without a
                // download.
                if (file.Size != 0 && !UhhFilename.DefinitelyNotADataFile(file.Name))
                {
                    string instId = uhhFilename.InstrumentId(file.Name);
                    // Ids longer than six characters are cut to the first six, e.g. "ABCDEF12"
                    // becomes "ABCDEF".
                    instId = instId.Length > DefaultInstrumentIdLengthInFileName ? instId.Substring(0, DefaultInstrumentIdLengthInFileName) : instId;

                    // When the name gives no id, the file is downloaded and the id is read from
                    // its contents as six uppercase hex digits, e.g. 255 gives "0000FF". Download
                    // errors here are not caught.
                    if (string.IsNullOrWhiteSpace(instId))
                    {
                        using (var fileContents = await GetFileAsync(client, file.FtpServer, file.DirectoryName, file.Name, redundantInstrument).ConfigureAwait(false))
                        {
                            var info = await instrumentService.GetInstrumentInfo(fileContents, file.Name, fromNewInstrument).ConfigureAwait(false);
                            instId = info.InstrumentId.ToString("X6");
                        }
                    }

                    // forceAllFiles processes every data file and bypasses the ShouldBeAddedToList
                    // check.
                    if (forceAllFiles || (!string.IsNullOrWhiteSpace(instId) && ShouldBeAddedToList(fileNameDictionary, file, instId)))
                    {
                        logger.Information($"GetInstrumentListFromFilesOnServerAsync file {file.Name}");

                        BinaryReader fileContents = null;

                        // A failed download here skips the file instead of failing the whole list.
                        try
                        {
                            fileContents = await GetFileAsync(client, file.FtpServer, file.DirectoryName, file.Name, redundantInstrument).ConfigureAwait(false);
                        }
                        catch { }

                        if (fileContents != null)
                        using (fileContents)
                        {
                            InstrumentInfo info = await instrumentService.GetInstrumentInfo(fileContents, file.Name, fromNewInstrument).ConfigureAwait(false);

                            //If the UHH batch is equal( records are in the same order and are identical) and the new instrument status can trump the existing instrument status then set the fileNameDictionary
                            //Otherwise, create a new instrument.

                            if (info.UhhBatchHeaderRecords != null && info.UhhBatchHeaderRecords.Any() && fileNameDictionary.ContainsKey(instId) && (fileNameDictionary[instId].UhhBatchHeaderRecords == null || fileNameDictionary[instId].UhhBatchHeaderRecords.Count() == 0))
                            {
                                // A later file for a known id never replaces its name, model or
                                // directory. It only fills in missing batch headers and the
                                // status.
                                fileNameDictionary[instId].UhhBatchHeaderRecords = info.UhhBatchHeaderRecords;
                                fileNameDictionary[instId].RecStatus = info.RecStatus;
                            }
                            else
                            {
                                if (!fileNameDictionary.ContainsKey(instId))
                                {
                                    // The key is the id taken from the name or the contents, while
                                    // InstId always comes from the file contents.
                                    fileNameDictionary.Add(instId, new FtpInstrument
                                    {
                                        Directory = file.DirectoryName,
                                        InstId = info.InstrumentId,
                                        InstrumentName = info.Name,
                                        Model = info.Model,
                                        MacAddr = info.MacAddr,
                                        UhhBatchHeaderRecords = info.UhhBatchHeaderRecords,
                                        RecStatus = info.RecStatus
                                    });
                                }
                            }
                            // Feedback is sent for every processed file, including files whose id
                            // is already in the dictionary.
                            if (hubConnection != null && invokeHub)
                            {
                                await CheckInstrument(serverId, queryId, info, hubConnection).ConfigureAwait(false);
                            }
                        }
                    }
                }
            }
            // Callers get new FtpInstrument objects. The header record collections are the same
            // instances held in the dictionary.
            return fileNameDictionary.Select(f => new FtpInstrument
            {
                Directory = f.Value.Directory,
                InstId = f.Value.InstId,
                InstrumentName = f.Value.InstrumentName,
                Model = f.Value.Model,
                MacAddr = f.Value.MacAddr,
                UhhBatchHeaderRecords = f.Value.UhhBatchHeaderRecords,
                RecStatus = f.Value.RecStatus
            }).ToList().AsReadOnly();
        }

        /// <summary>
        /// Best-effort hub feedback. Any error is swallowed.
        /// </summary>
        private async Task CheckInstrument(int serverId, string queryId, InstrumentInfo info, IClientToApiConnection hubConnection)
        {
            try
            {
                await hubConnection.InvokeAsync("ParsingServerFeedback", serverId, queryId, $"Checking instrument {info.Name} ({info.Model})").ConfigureAwait(false);
            }
            catch
            {
            }
        }
        #endregion Public Methods
    }
}
