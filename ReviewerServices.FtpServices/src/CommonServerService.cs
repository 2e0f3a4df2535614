/*
 * Keeps FTP server records in an Entity Framework Core context and offers helpers that sort,
 * deduplicate and time remote directory listings. Create, failure-count and stale-file writes wait
 * on the shared semaphore AppConstants.serviceEFLock and release it in finally; on failure, create
 * and stale-file removal log the error and refresh the context rather than throw. Reads load a
 * server with its group and that group's instruments, and return null when nothing matches.
 * RemoveSmallerDuplicatedFiles relies on the list already being ordered by
 * SortDirectoryNameDescendingSize, which puts duplicate entries next to each other.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using CoreFtp.Infrastructure;
using Evritor.Reviewer.Common;
using Microsoft.EntityFrameworkCore;
using Renci.SshNet;
using ReviewerServices.Data;
using ReviewerServices.Data.Extensions;
using ReviewerServices.Data.Models;
using ReviewerServices.Logging;
using Serilog;

namespace ReviewerServices.FtpServices
{
    public class CommonServerService : ICommonServerService
    {
        protected const int MaximumTranferRetries = 6;
        protected const int DirectoryRecursionLimit = 5;
        protected const int DefaultInstrumentIdLengthInFileName = 6;

        protected string FtpDirectory { get; set; } = string.Empty;

        protected readonly IInstrumentService instrumentService;
        protected readonly ServicesDbContext context;
        protected readonly ILogger logger;
        protected readonly IUhhFilename uhhFilename;
        protected readonly INetworkUtilities networkUtilities;
        
        
        
        public CommonServerService(IInstrumentService instrumentService, ServicesDbContext context, INetworkUtilities networkUtilities, IUhhFilename uhhFilename)
        {
            // The logger is taken from Serilog's global Log.Logger when the service is built, so
            // it must be configured before construction.
            logger = Log.Logger;
            this.instrumentService = instrumentService;
            this.context = context;
            this.uhhFilename = uhhFilename;
            this.networkUtilities = networkUtilities;
        }
        
        /// <summary>
        /// Only one cancelled id is held in a static shared by every instance, so each call
        /// replaces the id set by the one before.
        /// </summary>
        public void CancelParse(string queryId)
        {
            Constants.CanceledQueryId = queryId;
        }
        
        public async Task<IEnumerable<FtpServer>> GetAllAsync()
        {
            // Loads the whole FtpServer table with each server's group and that group's
            // instruments.
            return await context.FtpServer.Include(r => r.FtpServerGroup)
                .ThenInclude(r => r.Instruments)
                .ToListAsync().ConfigureAwait(false);
        }
        public virtual async Task<FtpServer> CreateAsync(FtpServerGroup group, string netAddress, string userName, string password)
        {
            FtpServer result = null;
            // The semaphore is held across the add, the save and the reload, so other code waiting
            // on it cannot use the context in between.
            await AppConstants.serviceEFLock.WaitAsync().ConfigureAwait(false);

            try
            {
                var data = new FtpServer
                {
                    NetAddress = netAddress, FtpUser = userName, Password = password, FtpServerGroup = group
                };
                context.FtpServer.Add(data);
                await context.SaveChangesAsync().ConfigureAwait(false);

                // Reloads the new row by its generated Id so the returned entity carries its group
                // and the group's servers; if anything fails, the method logs, refreshes the
                // context and returns null.
                result = await context.FtpServer.Include(x => x.FtpServerGroup).ThenInclude(x => x.FtpServers)
                    .FirstAsync(f => f.Id == data.Id)
                    .ConfigureAwait(false);
            }
            catch (Exception ae)
            {
                Log.Logger.Error("Err in CreateAsync : " + ae.Message);
                context.RefreshAll();
            }
            finally
            {
                AppConstants.serviceEFLock.Release();
            }

            return result;
        }

        public virtual async Task<FtpServer> ReadAsync(FtpServerGroup serverGroup, string netAddress)
        {
            try
            {
                // FirstAsync throws InvalidOperationException when no row matches, and the catch
                // turns that into null; both the group Id and the address must match.
                return await context.FtpServer.Include(r => r.FtpServerGroup).ThenInclude(r => r.Instruments)
                    .FirstAsync(f => f.FtpServerGroup.Id == serverGroup.Id && f.NetAddress == netAddress)
                    .ConfigureAwait(false);
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }

        public virtual async Task<FtpServer> ReadAsync(string netAddress)
        {
            try
            {
                // Matches on address alone, so if several groups hold the same address, whichever
                // row the database returns first is used.
                return await context.FtpServer.Include(r => r.FtpServerGroup).ThenInclude(r => r.Instruments)
                    .FirstAsync(f => f.NetAddress == netAddress)
                    .ConfigureAwait(false);
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }

        public virtual async Task<FtpServer> ReadAsync(int id)
        {
            try
            {
                return await context.FtpServer.Include(r => r.FtpServerGroup).ThenInclude(r => r.Instruments)
                    .FirstAsync(f => f.Id == id)
                    .ConfigureAwait(false);
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }

        public virtual async Task WriteAsync(FtpServer ftpServer)
        {
            // Update marks the entity as modified and saves at once, without waiting on
            // serviceEFLock, unlike CreateAsync.
            context.FtpServer.Update(ftpServer);
            await context.SaveChangesAsync().ConfigureAwait(false);
        }

        public async Task DeleteAsync(FtpServer ftpServer)
        {
            if (ftpServer == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            // Re-reads by Id so the entity passed to Remove is the one this context tracks;
            // nothing is saved here, so callers must call SaveChangesAsync afterwards.
            var data = await ReadAsync(ftpServer.Id).ConfigureAwait(false);
            context.FtpServer.Remove(data);
        }

        public async Task SaveChangesAsync()
        {
            await context.SaveChangesAsync().ConfigureAwait(false);
        }
        
        protected bool ShouldBeAddedToList(Dictionary<string, FtpInstrument> dictionary, FtpDirectoryListing file,
            string instId)
        {
            if (dictionary == null || file == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            // Returns true only the first time an instrument id is seen; any later file for that
            // id returns false, whether or not it is in the same directory.
            var retVal = true;
            if (dictionary.ContainsKey(instId))
            {
                var instrument = dictionary[instId];
                // A mismatch counts only when the directories differ and the stored directory does
                // not start with the file directory's parent; it is logged, and the result is
                // still false.
                if (instrument.Directory != file.DirectoryName &&
                    !instrument.Directory.StartsWith(file.DirectoryName.GetParent()))
                {
                    logger.Error(
                        $"All files for an instrument must be in the same directory, instrument {instId} has files in {instrument.Directory} and {file.DirectoryName}");
                }

                retVal = false;
            }

            return retVal;
        }

        protected async Task UpdateFailureCounts(FtpServer ftpServer, Exception ae)
        {
            if (ftpServer == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            await AppConstants.serviceEFLock.WaitAsync().ConfigureAwait(false);

            try
            {
                // Both counters change on the tracked entity and are saved together; a failed save
                // is logged and swallowed, so callers never see it.
                ftpServer.ConsecutiveFailureCount++;
                ftpServer.TotalFailureCount++;
                logger.Error("Unable to list directory: " + ae.Describe(false));
                logger.Information(
                    $"Consecutive failure count is {ftpServer.ConsecutiveFailureCount}; Total failure count is {ftpServer.TotalFailureCount}");
                await SaveChangesAsync().ConfigureAwait(false);

                return;
            }
            catch (Exception ae1)
            {
                Log.Logger.Error("Err in UpdateFailureCount : " + ae1.Message);
                return;
            }
            finally
            {
                AppConstants.serviceEFLock.Release();
            }
        }
        
        public IReadOnlyCollection<FtpNodeInformation> SortFileListByName(IReadOnlyCollection<FtpNodeInformation> fileList)
        {
            if (fileList == null)
            {
                throw new ArgumentNullException("Missing argument");
            }
            // Sorts a copy, so the caller's collection is left unchanged.
            var sortedList = fileList.ToList();
            sortedList.Sort(CompareNames);
            return sortedList.AsReadOnly();
        }

        private static int CompareNames(FtpNodeInformation x, FtpNodeInformation y)
        {
            // Null entries sort before any named entry, and names compare by ordinal character
            // codes, so uppercase letters come before lowercase ones.
            if (x == null && y == null)
            {
                return 0;
            }

            if (x == null)
            {
                return -1;
            }
            if (y == null)
            {
                return 1;
            }

            return string.CompareOrdinal(x.Name, y.Name);
        }
        
        public List<FtpDirectoryListing> ReverseSortFileListByTime(List<FtpDirectoryListing> fileList)
        {
            if (fileList == null)
            {
                throw new ArgumentNullException("Missing argument");
            }
            
            // Lists under 10000 entries are ordered by the date and sequence number parsed from
            // each name; larger lists fall back to the cheaper comparison of modified times.
            if (fileList.Count < 10000)
            {
                fileList.Sort(ReverseCompareFileTimesFromFilename);
            }
            else
            {
                fileList.Sort(ReverseCompareFileTimesFromFtpTime);
            }
            return fileList;
        }
        
        private static int ReverseCompareFileTimesFromFtpTime(FtpDirectoryListing x, FtpDirectoryListing y)
        {
            if (CompareForNull(x, y, out var compareNamesReverse))
            {
                // A null y gives 1 from CompareForNull and -1 after negation, so here null entries
                // sort after non-null ones.
                return compareNamesReverse * -1;
            }

            // y is compared with x and the result is negated, so the net order is ascending by
            // DateModified: oldest first.
            compareNamesReverse = y.DateModified.CompareTo(x.DateModified); // y and x are reversed
            return compareNamesReverse * -1;
        }
        
        public async Task RemoveDeletedFilesOnInstrument(List<FtpDirectoryListing> fileList, bool redundantInstrument)
        {
            if (fileList == null || fileList.Count == 0)
            {
                return;
            }

            await AppConstants.serviceEFLock.WaitAsync();

            try
            {
                // The instrument is taken from the first listing's server group, using that
                // group's first instrument, so every entry is assumed to belong to the same group.
                var instrumentId = fileList.First().FtpServer.FtpServerGroup.Instruments.First().Id;
                var filenames = fileList.Select(x => x.Name);
                // Deletes this instrument's UhhFile rows with the given redundancy flag whose
                // names no longer appear in the listing; EF Core translates the Contains on the
                // name list into the SQL query.
                var selectedUhhFileList = context.UhhFile.Where(x =>
                    x.InstrumentId == instrumentId && x.RedundantInstrument == redundantInstrument &&
                    !filenames.Contains(x.Name));
                if (selectedUhhFileList != null && selectedUhhFileList.Count() > 0)
                {
                    context.UhhFile.RemoveRange(selectedUhhFileList);
                    await context.SaveChangesAsync().ConfigureAwait(false);
                }
            }
            catch (Exception ae)
            {
                logger.Error("RemoveDeletedFilesOnInstrument : Error while removing db files : " + ae.Message);
                // On any error, including a server group with no instruments, the error is logged
                // and the context refreshed so later calls do not save half-applied changes.
                context.RefreshAll();
            }
            finally
            {
                AppConstants.serviceEFLock.Release();
            }
        }
        
        public void SortDirectoryNameDescendingSize(List<FtpDirectoryListing> fileList)
        {
            if (fileList == null)
            {
                throw new ArgumentNullException("Missing argument");
            }
            
            fileList.Sort(CompareDirectoryNameDescendingSize);
        }
        
        private static int CompareDirectoryNameDescendingSize(FtpDirectoryListing x, FtpDirectoryListing y)
        {
            if (CompareForNull(x, y, out var compareNamesReverse))
            {
                return compareNamesReverse;
            }

            // Orders by directory, then by name, both ordinal, then by size largest first; so for
            // two copies of one file sized 500 and 300, the 500 entry comes first.
            compareNamesReverse = string.CompareOrdinal(x.DirectoryName, y.DirectoryName);
            if (compareNamesReverse == 0)
            {
                compareNamesReverse = string.CompareOrdinal(x.Name, y.Name);
                if (compareNamesReverse == 0)
                {
                    compareNamesReverse = y.Size < x.Size ? -1 : y.Size > x.Size ? 1 : 0; 
                }
            }

            return compareNamesReverse;
        }
        
        public void RemoveSmallerDuplicatedFiles(List<FtpDirectoryListing> fileList)
        {
            if (fileList == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            var duplicates = new List<FtpDirectoryListing>();
            FtpDirectoryListing previous = null;
            foreach (var file in fileList)
            {
                // Only neighbouring entries are compared, so duplicates are found only when the
                // list is sorted by directory and name; the first entry of each run is kept and
                // the rest are gathered.
                if (previous?.DirectoryName == file.DirectoryName && previous?.Name == file.Name)
                {
                    duplicates.Add(file);
                }
                else
                {
                    previous = file;
                }
            }

            // List.Contains uses the type's Equals, so entries are matched as the listing type
            // defines equality.
            fileList.RemoveAll(x => duplicates.Contains(x));
        }
        
        /// <summary>
        /// Returns true and sets the result when either side is null: 0 for two nulls, -1 when only
        /// x is null, 1 when only y is null; when both are present it returns false and callers
        /// compare them themselves.
        /// </summary>
        private static bool CompareForNull(FtpDirectoryListing x, FtpDirectoryListing y, out int compareNamesReverse)
        {
            if (x == null)
            {
                if (y == null)
                {
                    compareNamesReverse = 0;
                    return true;
                }

                compareNamesReverse = -1;
                return true;
            }

            if (y == null)
            {
                compareNamesReverse = 1;
                return true;
            }

            compareNamesReverse = 0;
            return false;
        }

        private int ReverseCompareFileTimesFromFilename(FtpDirectoryListing x, FtpDirectoryListing y)
        {
            if (CompareForNull(x, y, out var compareNamesReverse))
            {
                // Unlike the modified-time comparer, this result is not negated, so null entries
                // sort first here.
                return compareNamesReverse;
            }

            // Each part is parsed from the other side's name, and the final result is negated,
            // which makes the net order ascending: oldest name first.
            var yParts = uhhFilename.Parse(x.Name);
            var xParts = uhhFilename.Parse(y.Name);

            if (yParts == null || xParts == null)
            {
                // If either name cannot be parsed, modified times decide, again ascending after
                // the negation.
                compareNamesReverse = y.DateModified.CompareTo(x.DateModified); // y and x are reversed
            }
            else
            {
                // The year, month and day parts are joined into one string and parsed as a single
                // integer; if either parse fails, the sequence number decides instead.
                var xDateResult = int.TryParse(yParts.Year + yParts.Month + yParts.Day, out var xDate);
                var yDateResult = int.TryParse(xParts.Year + xParts.Month + xParts.Day, out var yDate);
                if (xDateResult != false && yDateResult != false && yDate < xDate)
                {
                    compareNamesReverse = -1;
                }
                else if (xDateResult != false && yDateResult != false && yDate > xDate)
                {
                    compareNamesReverse = 1;
                }
                else
                {
                    // Sequence numbers are read as hexadecimal, so "0A" is 10 and "1F" is 31;
                    // int.Parse throws if one is not valid hex.
                    var xSeqNo = int.Parse(yParts.SeqNo, NumberStyles.HexNumber);
                    var ySeqNo = int.Parse(xParts.SeqNo, NumberStyles.HexNumber);
                    if (ySeqNo < xSeqNo)
                    {
                        compareNamesReverse = -1;
                    }
                    else if (ySeqNo > xSeqNo)
                    {
                        compareNamesReverse = 1;
                    }
                    else
                    {
                        compareNamesReverse = 0;
                    }
                }
            }

            return compareNamesReverse * -1; // y and x are reversed
        }
        
        public TimeSpan GetFileFrequency(IReadOnlyCollection<FtpDirectoryListing> directoryListing)
        {
            var aggregate = new TimeSpan(0);
            var priorDate = DateTime.MinValue;
            // Only the first 20 entries in the given order are used, and they are then sorted
            // oldest first so every gap is zero or positive.
            var filtered = directoryListing.Take(20).ToList();
            filtered.Sort(ReverseCompareFileTimesFromFtpTime);
            foreach (var file in filtered)
            {
                // Equal timestamps add no gap but still count in the divisor; times at 0, 10 and
                // 20 minutes sum to 20 minutes, and 20 / 2 gives 10.
                if (priorDate != DateTime.MinValue && priorDate != file.DateModified)
                {
                    aggregate += file.DateModified - priorDate;
                }

                priorDate = file.DateModified;
            }

            // With fewer than two entries the sum stays zero, so zero is returned.
            var avg = filtered.Count < 2 ? aggregate : new TimeSpan(aggregate.Ticks / (filtered.Count - 1));
            return RoundTimeSpanToMinutes(avg);
        }

        public TimeSpan RoundTimeSpanToMinutes(TimeSpan timeSpan)
        {
            var minute = new TimeSpan(0, 0, 1, 0);
            // Subtracting the remainder truncates toward zero, so 90 seconds becomes 1 minute and
            // -90 seconds becomes -1 minute.
            var roundMinDown = new TimeSpan(timeSpan.Ticks - (timeSpan.Ticks % minute.Ticks));
            // Anything over one day is capped at 23 hours 59 minutes, so 25 hours returns 23:59;
            // exactly one day is returned unchanged.
            if (roundMinDown > new TimeSpan(1, 0, 0, 0))
            {
                roundMinDown = new TimeSpan(0, 23, 59, 0);
            }

            return roundMinDown;
        }        
    }
}
