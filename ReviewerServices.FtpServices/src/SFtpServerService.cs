/*
 * Lists, downloads and identifies .uhh data files on SFTP servers through SSH.NET. The live
 * connection is kept in the SftpClient of the CommonFTPClient that each caller passes in.
 * LoginToInstrumentFtp builds that connection from an FtpServer record, choosing the primary or
 * redundant address and credentials and checking the host key against an MD5 fingerprint.
 * GetFileAsync and GetFileListAsync call it whenever the client is missing or disconnected.
 * GetFileListAsync walks the directory tree into FtpDirectoryListing entries,
 * GetInstrumentListFromFilesOnServerAsync turns those entries into one FtpInstrument per
 * instrument id by downloading and parsing files, and CopyFileAsync saves one file to local disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using CoreFtp.Infrastructure;
using Evritor.Data.Uhh.FileRecord;
using Evritor.Reviewer.Common.ClientToApiService;
using Renci.SshNet;
using Renci.SshNet.Common;
using ReviewerServices.Data;
using ReviewerServices.Data.Models;
using ReviewerServices.Logging;

namespace ReviewerServices.FtpServices
{
    /// <summary>
    /// Each public method takes the connection holder as an argument instead of storing it, so one
    /// service can drive several clients. Besides the client, the only state this class writes is
    /// FtpDirectory, which is cleared on an unexpected download failure.
    /// </summary>
    public class SFtpServerService(IInstrumentService instrumentService, ServicesDbContext context, INetworkUtilities networkUtilities, IUhhFilename uhhFilename) : CommonServerService(instrumentService, context, networkUtilities, uhhFilename), IFtpServerService
    {
        /// <summary>
        /// Turns key text into the MD5 hash of its Base64 body. The text is split on the host
        /// newline sequence. Each line that decodes as Base64 is appended and every other line is
        /// dropped, so a key spread over several lines becomes one Base64 string that is decoded
        /// and hashed. The result is compared byte by byte with the server's reported fingerprint
        /// in LoginToInstrumentFtp.
        /// </summary>
        public static byte[] GetFingerPrint(string key)
        {
            if (key == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            var transformedKey = string.Empty;
            foreach (var part in key.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries))
            {
                try
                {
                    // The decoded bytes are discarded: the call only tests whether the line is
                    // valid Base64, and a line that throws is skipped by the empty catch.
                    _ = Convert.FromBase64String(part);
                    transformedKey += part;
                }
                catch
                {
                }
            }

            var binaryHostKey = Convert.FromBase64String(transformedKey);
            // Uses the MD5 class bundled with SSH.NET; the host key fingerprint that SSH.NET
            // reports is also an MD5 hash, so the two can be compared directly.
            using var md5 = new SshNet.Security.Cryptography.MD5();
            return md5.ComputeHash(binaryHostKey);
        }

        /// <summary>
        /// Renders bytes as lowercase two-digit hex with a colon after each byte, including the
        /// last. For example, {0x0A, 0xFF} gives "0a:ff:".
        /// </summary>
        public static string ByteArrayToString(byte[] ba)
        {
            if (ba == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            var hex = new StringBuilder(ba.Length * 2);
            foreach (var b in ba)
            {
                hex.AppendFormat("{0:x2}:", b);
            }

            return hex.ToString();
        }

        /// <summary>
        /// Downloads one remote file through GetFileAsync, using the listing's own DirectoryName as
        /// the remote folder. It writes the file to destinationFilename, replacing any existing
        /// file, and then stamps the local copy with the remote DateModified.
        /// </summary>
        public async Task CopyFileAsync(CommonFTPClient client, FtpServer ftpServer, string rootDirectory, FtpDirectoryListing sourceFile, string destinationFilename, bool redundantInstrument)
        {
            if (sourceFile == null || ftpServer == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            // The flag only changes which address is logged here; it is passed on to GetFileAsync,
            // and the server is chosen in LoginToInstrumentFtp.
            if (redundantInstrument == false)
            {
                logger.Information($"{nameof(CopyFileAsync)} file {sourceFile.Name} for sftp server {ftpServer.NetAddress}");
            }
            else
            {
                logger.Information($"{nameof(CopyFileAsync)} file {sourceFile.Name} for redundant sftp server {ftpServer.R_NetAddress}");
            }

            // Disposing the reader closes its temporary file, which was opened with DeleteOnClose,
            // so the temp copy is removed once the copy finishes.
            using (var stream = await this.GetFileAsync(client, ftpServer, sourceFile.DirectoryName, sourceFile.Name, redundantInstrument).ConfigureAwait(false))
            {
                using (var uhhFile = new FileStream(destinationFilename, FileMode.Create, FileAccess.Write))
                using (var writer = new StreamWriter(uhhFile))
                {
                    // Copies raw bytes between the underlying streams; nothing is written through
                    // the StreamWriter itself, so no text encoding is applied.
                    await stream.BaseStream.CopyToAsync(writer.BaseStream).ConfigureAwait(false);
                }
            }

            // Runs after both using blocks have closed the file, so no later write follows that
            // could change the timestamp.
            File.SetLastWriteTimeUtc(destinationFilename, sourceFile.DateModified);
        }

        /// <summary>
        /// Returns a BinaryReader positioned at the start of a local temporary copy of
        /// rootDirectory/filename. The caller owns the reader and must dispose it to close and
        /// delete the temp file. The whole file is first downloaded into memory and then copied to
        /// the temp file, so memory use peaks at the file size.
        /// </summary>
        public async Task<BinaryReader> GetFileAsync(CommonFTPClient client, FtpServer ftpServer, string rootDirectory, string filename, bool redundantInstrument)
        {
            if(client == null)
            {
                throw new ArgumentNullException("Missing argument");
            }
            logger.Information("Get file " + rootDirectory + "/" + filename);
            try
            {
                // The loop body runs MaximumTranferRetries times. With a value of 3, tryCount goes
                // 3→2, 2→1 and 1→0, and the fourth check sees 0 and stops. A value of zero or less
                // means no attempt and an immediate "Too many retries".
                var tryCount = MaximumTranferRetries;
                Exception lastException = null;
                while (tryCount-- > 0)
                {
                    try
                    {
                        // Connects on the first pass and again after any failure that left the
                        // client disconnected; login errors land in the catch blocks below and
                        // count as a try.
                        if (client.SftpClient == null || client.SftpClient.IsConnected == false)
                        {
                            await LoginToInstrumentFtp(client, ftpServer, redundantInstrument).ConfigureAwait(false);
                        }

                        using (var ftpReadStream = new MemoryStream()) 
                        {
                            // LoginToInstrumentFtp can return without throwing after five failed
                            // connects, so the connection is checked again before downloading.
                            if (client.SftpClient != null && client.SftpClient.IsConnected)
                            {
                                client.SftpClient.DownloadFile($"{rootDirectory}/{filename}", ftpReadStream);

                                // DeleteOnClose removes the file from disk when the stream closes.
                                // GetTempFileName has already created the file, and
                                // FileMode.Create truncates it.
                                var tempStream = new FileStream(Path.GetTempFileName(), FileMode.Create, FileAccess.ReadWrite, FileShare.None, 4096, FileOptions.DeleteOnClose);
                                // Both streams are rewound: the download leaves the memory stream
                                // at its end, and the returned reader must start at byte 0.
                                ftpReadStream.Position = 0;
                                await ftpReadStream.CopyToAsync(tempStream).ConfigureAwait(false);
                                tempStream.Position = 0;
                                logger.Information($"File {rootDirectory}/{filename} transferred");
                                return new BinaryReader(tempStream);
                            }
                            else
                            {
                                // Nothing is thrown here: the loop moves on to the next try, and
                                // this becomes the inner exception if every try fails.
                                lastException = new Exception("Unable to start sftp client.");
                                logger.Warning("Unable to start sftp client.");
                            }
                        }
                    }
                    catch (AggregateException ex)
                    {
                        //Problem is directly related to the FTP process, so we should retry after re-connecting to the FTP server
                        lastException = ex;
                        // These three cases keep the current session; the next pass logs in again
                        // only if the client reports that it is no longer connected.
                        logger.Warning("Aggregate exception: " + ex.Describe(includeStackTrace: false));
                    }
                    catch (IOException ex)
                    {
                        //Problem is directly related to the FTP process, so we should retry after re-connecting to the FTP server
                        lastException = ex;
                        logger.Warning("Exception: " + ex.Describe(includeStackTrace: false));
                    }
                    catch (SocketException ex)
                    {
                        //Problem is directly related to the FTP process, so we should retry after re-connecting to the FTP server
                        lastException = ex;
                        logger.Warning("Exception: " + ex.Describe(includeStackTrace: false));
                    }
                    catch (Exception ex)
                    {
                        // Any other failure lands here, including an FtpException thrown by
                        // LoginToInstrumentFtp.
                        lastException = ex;
                        this.FtpDirectory = string.Empty;

                        // Log out and force new login attempt at top of loop.
                        try
                        {
                            await LogoutAsync(client).ConfigureAwait(false);
                        }
                        catch
                        {
                        }
                    }
                }

                // Reached only when every try failed; the last recorded exception is kept as the
                // inner exception.
                throw new FtpException("Too many retries", lastException);
            }
            catch (Exception ex)
            {
                // Logs and rethrows unchanged. Because the loop catches every inner failure, this
                // mostly sees the "Too many retries" exception. The failure counts are only read
                // here, not updated.
                logger.Error($"Unable to transfer {rootDirectory}/{filename}: {ex.Message}; " +
                    $"Consecutive failure count is {ftpServer.ConsecutiveFailureCount}; " +
                    $"Total failure count is {ftpServer.TotalFailureCount}");
                logger.Error("Exception: " + ex.Describe(false));
                throw;
            }
        }

        /// <summary>
        /// Returns every non-empty .uhh file under rootDirectory, each tagged with ftpServer. A
        /// failed login propagates as an exception because it happens before the try. Any failure
        /// after that is passed to UpdateFailureCounts and turned into an empty list, so callers
        /// cannot tell a failed listing from a tree with no matching files.
        /// </summary>
        public async Task<IReadOnlyCollection<FtpDirectoryListing>> GetFileListAsync(CommonFTPClient client, FtpServer ftpServer,  string rootDirectory, IClientToApiConnection hubConnection, string queryId, bool redundantInstrument)
        {
            if (client == null)
            {
                throw new ArgumentNullException("Missing argument");
            }
            if(ftpServer == null)
            {
                throw new ArgumentNullException(nameof(ftpServer));
            }

            logger.Information("SFtpServerService - Start GetFileListAsync");

            if (client.SftpClient == null || client.SftpClient.IsConnected == false)
            {
                await LoginToInstrumentFtp(client, ftpServer, redundantInstrument).ConfigureAwait(false);
            }

            try
            {
                // Null or empty means the server root.
                if (String.IsNullOrEmpty(rootDirectory))
                    rootDirectory = "/";

                var fileList = new List<FtpDirectoryListing>();

                // Login can finish without a connection after five failed attempts; this check
                // turns that case into an exception that the catch below records.
                if (client.SftpClient == null || client.SftpClient.IsConnected == false)
                {
                    throw new FtpException("Unable to start sftp client.");
                }

                // Starts at depth 0. Errors inside the walk are logged and skipped per directory
                // rather than thrown, so a dropped session shows up only in the check that
                // follows.
                await this.GetFileTreeListAsync(client, fileList, rootDirectory, 0, hubConnection, ftpServer, queryId).ConfigureAwait(false);

                if (client.SftpClient == null || client.SftpClient.IsConnected == false)
                {
                    throw new FtpException("Sftp session lost while listing " + rootDirectory);
                }

                fileList.ForEach(f => f.FtpServer = ftpServer);

                return fileList.AsReadOnly();
            }
            catch (Exception ex)
            {
                // The exception is recorded against the server and is not rethrown.
                await UpdateFailureCounts(ftpServer, ex).ConfigureAwait(false);
                return new List<FtpDirectoryListing>();
            }
        }

        /// <summary>
        /// Depth-first walk that appends matching files to the shared list. A directory that cannot
        /// be listed is logged and skipped without stopping its siblings. The method returns at
        /// once when queryId equals Constants.CanceledQueryId, and every deeper call receives the
        /// same queryId.
        /// </summary>
        private async Task GetFileTreeListAsync(CommonFTPClient client, List<FtpDirectoryListing> list, string directory, int depth, IClientToApiConnection hubConnection, FtpServer server, string queryId)
        {
            if (!string.IsNullOrEmpty(queryId) && Constants.CanceledQueryId == queryId)
            {
                return;
            }
            logger.Information($"Listing {directory} depth {depth}");

            // Progress messages are best effort: any error from the hub is swallowed so that
            // listing continues.
            if (hubConnection != null)
            {
                try
                {
                    await hubConnection.InvokeAsync("ParsingServerFeedback", server.Id, queryId, "Listing : " + directory).ConfigureAwait(false);
                }
                catch
                {
                }
            }

            IEnumerable<Renci.SshNet.Sftp.ISftpFile> files;
            try
            {
                // Any listing error ends this branch only; GetFileListAsync checks the session
                // after the walk.
                files = client.SftpClient.ListDirectory(directory);
            }
            catch (Exception ex)
            {
                logger.Error(ex.Message);
                return;
            }
            if (files == null)
            {
                logger.Debug("Unable to get a listing for the node at " + directory);
                return;
            }


            // Grows the list once for all of this directory's entries, counting "." and ".." and
            // subfolders too. Count() enumerates the listing an extra time.
            list.Capacity = list.Capacity + files.Count();

            // Recursion is bounded by DirectoryRecursionLimit: the root is listed at depth 0 and
            // subfolders are entered while depth is below the limit. A limit of 2 therefore lists
            // the root, its children and its grandchildren.
            foreach (var node in files)
            {
                // Skipping the self and parent entries keeps the walk from looping back on itself.
                if (node.Name != "." && node.Name != "..")
                {
                    // Builds the child path without a doubled slash. At "/", the name "data" gives
                    // "/data"; under "/data", "run.uhh" gives "/data/run.uhh". A name that already
                    // starts with "/" is appended as is.
                    string name = directory == "/" ? string.Empty : directory;
                    var dir = name + (node.Name.StartsWith("/") ? node.Name : "/" + node.Name);

                    // Skip Windows folders or program files for performance reasons on windows instruments
                    if ((System.Environment.GetFolderPath(System.Environment.SpecialFolder.Windows).Length < 3 || dir.ToUpperInvariant() != "/" + System.Environment.GetFolderPath(System.Environment.SpecialFolder.Windows).Substring(3, System.Environment.GetFolderPath(System.Environment.SpecialFolder.Windows).Length - 3).ToUpperInvariant()) &&
                        (System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles).Length < 3 || dir.ToUpperInvariant() != "/" + System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles).Substring(3, System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles).Length - 3).ToUpperInvariant()) &&
                        (System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFilesX86).Length < 3 || dir.ToUpperInvariant() != "/" + System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFilesX86).Substring(3, System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFilesX86).Length - 3).ToUpperInvariant()) &&
                        (System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData).Length < 3 || dir.ToUpperInvariant() != "/" + System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData).Substring(3, System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData).Length - 3).ToUpperInvariant()) &&
                        node.IsDirectory && depth < DirectoryRecursionLimit)
                    {
                        // The excluded names come from this host's special folders minus the first
                        // three characters. For example, "C:\Windows" becomes "/WINDOWS", which is
                        // matched case-insensitively against the full remote path; a folder this host
                        // has no path for is not compared. An excluded or too-deep folder fails the
                        // next test as well, so it is dropped.
                        await GetFileTreeListAsync(client, list, dir, depth + 1, hubConnection, server, queryId).ConfigureAwait(false);
                    }
                    else if (node.IsRegularFile && node.Name.EndsWith(".uhh", StringComparison.OrdinalIgnoreCase) && node.Attributes.Size > 0L)
                    {
                        // Found UHH file
                        list.Add(new FtpDirectoryListing() { FtpServer = server, DirectoryName = directory, Name = node.Name, Size=node.Attributes.Size, DateModified = node.Attributes.LastWriteTime });
                    }
                }
            }
        }

        /// <summary>
        /// Groups the listed files by instrument id and returns one FtpInstrument per id, with ids
        /// compared case-insensitively. The id comes from the file name when uhhFilename yields
        /// one, otherwise from the parsed file contents. Each selected file is downloaded and
        /// parsed through instrumentService, so a file whose id had to be read from its contents is
        /// downloaded twice. Download or parse errors propagate and end the whole call.
        /// </summary>
        public async Task<IReadOnlyCollection<FtpInstrument>> GetInstrumentListFromFilesOnServerAsync(bool redundantInstrument, CommonFTPClient client, IEnumerable<FtpDirectoryListing> fileList, bool fromNewInstrument, IClientToApiConnection hubConnection,  int serverId, string queryId, bool invokeHub = true, bool forceAllFiles = false)
        {
            if (fileList == null)
            {
                throw new ArgumentNullException(nameof(fileList));
            }

            var fileNameDictionary = new Dictionary<string,FtpInstrument>(StringComparer.OrdinalIgnoreCase);
            foreach (var ftpFile in fileList)
            {
                // Empty files and names that UhhFilename rejects are skipped without any download.
                if (ftpFile.Size == 0L || UhhFilename.DefinitelyNotADataFile(ftpFile.Name))
                {
                    continue;
                }

                string instId = uhhFilename.InstrumentId(ftpFile.Name);    // from file name
                // Keeps at most DefaultInstrumentIdLengthInFileName leading characters; with a
                // limit of 6, "00A1B2C3" becomes "00A1B2".
                instId = instId.Length > DefaultInstrumentIdLengthInFileName ? instId.Substring(0, DefaultInstrumentIdLengthInFileName) : instId;

                BinaryReader fileContents;
                // Fallback: reads the id from the file itself and formats it as at least six
                // uppercase hex digits; for example, 41394 gives "00A1B2".
                if (string.IsNullOrWhiteSpace(instId))
                {
                    fileContents = await this.GetFileAsync(client, ftpFile.FtpServer, ftpFile.DirectoryName, ftpFile.Name, redundantInstrument).ConfigureAwait(false);
                    try
                    {
                        // read contents if above fails to get the instId
                        InstrumentInfo info = await instrumentService.GetInstrumentInfo(fileContents, ftpFile.Name, fromNewInstrument).ConfigureAwait(false);
                        instId = info.InstrumentId.ToString("X6");
                    }
                    finally
                    {
                        fileContents?.Dispose();
                    }
                }

                // Files with no id from either source are left out.
                if (string.IsNullOrWhiteSpace(instId))
                {
                    continue;
                }

                // ShouldBeAddedToList decides for each file; forceAllFiles bypasses it so every
                // identified file is parsed.
                if (forceAllFiles || ShouldBeAddedToList(fileNameDictionary, ftpFile, instId))
                {
                    logger.Information($"{nameof(GetInstrumentListFromFilesOnServerAsync)} sftp file {ftpFile.Name}");
                    fileContents = await this.GetFileAsync(client, ftpFile.FtpServer, ftpFile.DirectoryName, ftpFile.Name, redundantInstrument).ConfigureAwait(false);
                    try
                    {
                        InstrumentInfo info = await instrumentService.GetInstrumentInfo(fileContents, ftpFile.Name, fromNewInstrument).ConfigureAwait(false);

                        // When a later file for a known instrument carries batch header records
                        // and the stored entry has none, those records and their RecStatus are
                        // copied in. All other fields keep the values from the first file.
                        if (info.UhhBatchHeaderRecords != null &&
                            info.UhhBatchHeaderRecords.Any() &&
                            fileNameDictionary.ContainsKey(instId))
                        {
                            if (fileNameDictionary[instId].UhhBatchHeaderRecords == null ||
                                fileNameDictionary[instId].UhhBatchHeaderRecords.Count() == 0)
                            {
                                fileNameDictionary[instId].UhhBatchHeaderRecords = info.UhhBatchHeaderRecords;
                                fileNameDictionary[instId].RecStatus = info.RecStatus;
                            }
                        }

                        // The first parsed file for an id creates the entry, storing
                        // info.InstrumentId rather than the key string.
                        if (!fileNameDictionary.ContainsKey(instId))
                        {
                            fileNameDictionary.Add(instId, new FtpInstrument()
                            {
                                Directory = ftpFile.DirectoryName,
                                InstId = info.InstrumentId,
                                InstrumentName = info.Name,
                                Model = info.Model,
                                MacAddr = info.MacAddr,
                                UhhBatchHeaderRecords = info.UhhBatchHeaderRecords,
                                RecStatus = info.RecStatus
                            });
                        }

                        // Feedback is sent for each parsed file when invokeHub is set, and hub
                        // errors are ignored.
                        if (hubConnection != null && invokeHub)
                        {
                            try
                            {
                                await hubConnection.InvokeAsync("ParsingServerFeedback", serverId, queryId, $"Checking instrument {info.Name} ({info.Model})").ConfigureAwait(false);
                            }
                            catch
                            {
                            }
                        }
                    }
                    finally
                    {
                        fileContents?.Dispose();
                    }
                }

            }

            // Builds fresh FtpInstrument objects with the same seven fields as the stored entries.
            // The order follows dictionary enumeration, which is not guaranteed to match file
            // order.
            return fileNameDictionary.Select(f => new FtpInstrument()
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
        /// Replaces client.SftpClient with a new SSH.NET client built from ftpServer and connects
        /// it, trying up to five times. It throws FtpException on a bad key or passphrase, on a
        /// key-exchange failure, or on any other error inside the connect block. If all five
        /// attempts fail with other errors, it returns normally and leaves a disconnected client
        /// that callers detect through IsConnected.
        /// </summary>
        public async Task LoginToInstrumentFtp(CommonFTPClient client, FtpServer ftpServer, bool redundantInstrument)
        {
            if (ftpServer == null || client == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            Renci.SshNet.PrivateKeyFile keyFile = null;
            string trueKey = string.Empty;
            string passPhrase = string.Empty;
            // Private-key login is set up only for the primary address; on the redundant path
            // trueKey stays empty, so a password is always used.
            if (redundantInstrument == false)
            {
                trueKey = ftpServer.ProtocolKey;
                passPhrase = ftpServer.ProtocolKeyPassPhrase;
            }
            if (!String.IsNullOrEmpty(trueKey))
            {
                string[] parts = trueKey.Split(',');
                // Expects exactly two comma-separated parts, with Base64 key text in the second;
                // any other shape falls back to password login. The decoded text is re-encoded as
                // UTF-8 for PrivateKeyFile.
                if (parts.Length == 2)
                {//RSA_PRIVATE_KEY_FORMAT
                    var key = Convert.FromBase64String(parts[1]);
                    var desciptLongSftpKey = Encoding.UTF8.GetString(key);
                    var privateLongKey = new MemoryStream(Encoding.UTF8.GetBytes(desciptLongSftpKey));

                    try
                    {
                        keyFile = new PrivateKeyFile(privateLongKey, passPhrase);
                    }
                    catch (Exception ex)
                    {
                        logger.Error($"Login unsuccessful on {ftpServer.NetAddress} : Invalid key/passphrase", ex);
                        // Thrown before any connection exists, so client.SftpClient is left as it
                        // was.
                        throw new FtpException("Invalid key / passphrase", ex);
                    }
                }
            }

            byte[] expectedFingerPrint = null; 

            // The presence test always reads the primary PublicKey, even when the redundant
            // R_PublicKey is the one split below.
            if (!String.IsNullOrEmpty(ftpServer.PublicKey))
            {
                string[] parts;
                if(!redundantInstrument)
                {
                    parts = ftpServer.PublicKey.Split(',');
                }
                else
                {
                    parts = ftpServer.R_PublicKey.Split(',');
                }

                // Uses the same two-part shape as the private key; the decoded text of the second
                // part goes to GetFingerPrint.
                if (parts.Length == 2)
                {//RSA_PUBLIC_KEY_FORMAT
                    var key = Convert.FromBase64String(parts[1]);
                    var desciptLongSftpKey = Encoding.UTF8.GetString(key);
                    expectedFingerPrint = SFtpServerService.GetFingerPrint(desciptLongSftpKey);
                }
            }

            Renci.SshNet.ConnectionInfo connectionInfo;

            // Key authentication always targets the primary address and port, because keyFile is
            // only set when redundantInstrument is false. NetPort and R_NetPort are read with
            // .Value, which throws InvalidOperationException when they are null.
            if (keyFile != null)
            {
                connectionInfo = new Renci.SshNet.ConnectionInfo(ftpServer.NetAddress, ftpServer.NetPort.Value, ftpServer.FtpUser, new PrivateKeyAuthenticationMethod(ftpServer.FtpUser, keyFile));
            }
            else
            {
                if (redundantInstrument == false)
                {
                    connectionInfo = new Renci.SshNet.ConnectionInfo(ftpServer.NetAddress, ftpServer.NetPort.Value, ftpServer.FtpUser,
                        new PasswordAuthenticationMethod(ftpServer.FtpUser, ftpServer.Password));
                }
                else
                {
                    // A redundant instrument reuses the primary user and password at the redundant
                    // address; a redundant non-instrument server has its own R_ credentials.
                    if (ftpServer.IsInstrument)
                    {
                        connectionInfo = new Renci.SshNet.ConnectionInfo(ftpServer.R_NetAddress, ftpServer.R_NetPort.Value, ftpServer.FtpUser,
                            new PasswordAuthenticationMethod(ftpServer.FtpUser, ftpServer.Password));
                    }
                    else
                    {
                        connectionInfo = new Renci.SshNet.ConnectionInfo(ftpServer.R_NetAddress, ftpServer.R_NetPort.Value, ftpServer.R_FtpUser,
                            new PasswordAuthenticationMethod(ftpServer.R_FtpUser, ftpServer.R_Password));
                    }
                }
            }

            // An existing connection is closed before the client object is replaced.
            if (client.SftpClient != null && client.SftpClient.IsConnected == true)
            {
                logger.Information("SFtpServerService - LoginToInstrumentFtp already connected");
                await LogoutAsync(client).ConfigureAwait(false);
            }

            connectionInfo.Encoding = Encoding.GetEncoding("ISO-8859-1"); // It is the same as Latin-1  and partly matches the Windows-1252 code page
            client.SftpClient = new Renci.SshNet.SftpClient(connectionInfo);
            // Trusts the host only when expectedFingerPrint is set, has the same length as the
            // reported fingerprint and matches it byte for byte; in that case CanTrust keeps the
            // value SSH.NET gave it. With no stored public key, or one not in the two-part format,
            // expectedFingerPrint stays null and every host key is refused.
            client.SftpClient.HostKeyReceived += (object sender, Renci.SshNet.Common.HostKeyEventArgs e) =>
            {
                if (expectedFingerPrint != null && expectedFingerPrint.Length == e.FingerPrint.Length)
                {
                    for (int i = 0; i < expectedFingerPrint.Length; ++i)
                    {
                        if (expectedFingerPrint[i] != e.FingerPrint[i])
                        {
                            e.CanTrust = false;
                            return;
                        }
                    }
                }
                else
                {
                    e.CanTrust = false;
                }
            };
            // The timeout is read in milliseconds and defaults to 30000 (30 seconds) when unset.
            client.SftpClient.ConnectionInfo.Timeout = TimeSpan.FromMilliseconds(ftpServer.Timeout != null? ftpServer.Timeout.Value : 30000);
            try
            {
                // failedAttempts counts the failures. The loop ends after 5 failures or the first successful
                // Connect.
                int failedAttempts = 0;
                do
                {
                    try
                    {
                        client.SftpClient.Connect();
                    }
                    catch (SshConnectionException ex)
                    {
                        // A key-exchange failure is not retried: it throws at once, and the outer
                        // catch wraps it in a "Login unsuccessful" FtpException.
                        if (ex.DisconnectReason == Renci.SshNet.Messages.Transport.DisconnectReason.KeyExchangeFailed)
                        {
                            string s = string.Empty;
                            if (!redundantInstrument)
                            {
                                s = $"Connection error KeyExchangeFailed to sftp {ftpServer.NetAddress} as {ftpServer.FtpUser} : " + ex.Message;
                            }
                            else
                            {
                                if (ftpServer.IsInstrument)
                                {
                                    s = $"Connection error KeyExchangeFailed to redundant sftp {ftpServer.R_NetAddress} as {ftpServer.FtpUser} : " + ex.Message;
                                }
                                else
                                {
                                    s = $"Connection error KeyExchangeFailed to redundant sftp {ftpServer.R_NetAddress} as {ftpServer.R_FtpUser} : " + ex.Message;
                                }
                            }
                            logger.Error(s);
                            throw new FtpException(s);
                        }
                        else
                        {
                            // failedAttempts is logged before it is incremented, so attempts are
                            // numbered from 0.
                            if (!redundantInstrument)
                            {
                                logger.Warning($"Connection {failedAttempts} SshConnectionException to sftp {ftpServer.NetAddress} as {ftpServer.FtpUser} : " + ex.Message);
                            }
                            else
                            {
                                if (ftpServer.IsInstrument)
                                {
                                    logger.Warning($"Connection {failedAttempts} SshConnectionException to redundant sftp {ftpServer.R_NetAddress} as {ftpServer.FtpUser} : " + ex.Message);
                                }
                                else
                                {
                                    logger.Warning($"Connection {failedAttempts} SshConnectionException to redundant sftp {ftpServer.R_NetAddress} as {ftpServer.R_FtpUser} : " + ex.Message);
                                }
                            }
                        }
                        ++failedAttempts;
                    }
                    catch (Exception ex)
                    {
                        if (!redundantInstrument)
                        {
                            logger.Warning($"Connection {failedAttempts} error to sftp {ftpServer.NetAddress} as {ftpServer.FtpUser} : " + ex.Message);
                        }
                        else
                        {
                            if (ftpServer.IsInstrument)
                            {
                                logger.Warning($"Connection {failedAttempts} error to redundant sftp {ftpServer.R_NetAddress} as {ftpServer.FtpUser} : " + ex.Message);
                            }
                            else
                            {
                                logger.Warning($"Connection {failedAttempts} error to redundant sftp {ftpServer.R_NetAddress} as {ftpServer.R_FtpUser} : " + ex.Message);
                            }
                        }
                        ++failedAttempts;
                    }
                }  while(failedAttempts < 5 && !client.SftpClient.IsConnected);

                // When all five attempts have failed, nothing is logged or thrown here; the caller
                // sees IsConnected as false.
                if (client.SftpClient.IsConnected)
                {
                    if (redundantInstrument == false)
                    {
                        logger.Information("Logged in to " + ftpServer.NetAddress + " as " + ftpServer.FtpUser);
                    }
                    else
                    {
                        if (ftpServer.IsInstrument)
                        {
                            logger.Information("Logged in to redundant " + ftpServer.R_NetAddress + " as " + ftpServer.FtpUser);
                        }
                        else
                        {
                            logger.Information("Logged in to redundant " + ftpServer.R_NetAddress + " as " + ftpServer.R_FtpUser);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Every exception from the connect block, including the KeyExchangeFailed
                // FtpException, is rethrown as a new FtpException. Its message carries the
                // original text, but it has no inner exception.
                string s = string.Empty;
                if (!redundantInstrument)
                {
                    s = "Login unsuccessful on " + ftpServer.NetAddress + " : " + ex.Message;
                }
                else
                {
                    s = "Login unsuccessful on redundant " + ftpServer.R_NetAddress + " : " + ex.Message;
                }
                logger.Error(s);
                throw new FtpException(s);
            }
        }

        /// <summary>
        /// Disconnects only a connected client and logs any error instead of throwing, so it can be
        /// called from catch blocks. The work is synchronous and a completed task is returned; the
        /// SftpClient object stays assigned to client.
        /// </summary>
        public Task LogoutAsync(CommonFTPClient client)
        {
            if (client == null)
            {
                throw new ArgumentNullException("Missing argument");
            }
            if (client.SftpClient != null && client.SftpClient.IsConnected)
            {
                try
                {
                    client.SftpClient.Disconnect();
                }
                catch (Exception ex)
                {
                    logger.Error("Exception: " + ex.Describe(true));
                }
            }

            return Task.CompletedTask;
        }
    }
}
