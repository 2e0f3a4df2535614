/*
 * Manages FTP server groups held in an Entity Framework context: it creates groups with a pull
 * interval, loads them with their servers and instruments, selects groups due for collection,
 * computes time until the next pull, and lists instruments found in files on a group's server.
 * Protocol-specific work is handed to an IFtpServerService, chosen by serviceAccessor from each
 * server's Protocol string. GetFtpPullListAsync holds a lock shared through AppConstants while it
 * queries, whereas the other queries use the context directly. PullDueIn relies on
 * NeverPulledBefore and RoundSeconds to produce its clamped, rounded result.
 */
using CoreFtp.Infrastructure;
using Evritor.Reviewer.Common;
using Microsoft.EntityFrameworkCore;
using ReviewerServices.Data;
using ReviewerServices.Data.Models;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ReviewerServices.FtpServices
{
    public class FtpServerGroupService : IFtpServerGroupService
    {
        private readonly ServicesDbContext context;
        /// <summary>
        /// Maps a protocol string to the service that handles it; called once per server in
        /// GetInstrumentListFromFilesOnServersAsync.
        /// </summary>
        private readonly Func<string, IFtpServerService> serviceAccessor;
        private readonly ICommonServerService commonServerService;

        /// <summary>
        /// Initialises a FTP server group manager
        /// </summary>
        /// <param name="context"></param>
        public FtpServerGroupService(ServicesDbContext context, Func<string, IFtpServerService> serviceAccessor, ICommonServerService commonServerService)
        {
            this.context = context;
            this.serviceAccessor = serviceAccessor;
            this.commonServerService = commonServerService;
        }

        /// <summary>
        /// Creates a server group.
        /// </summary>
        public async Task<FtpServerGroup> CreateAsync(TimeSpan pullInterval)
        {
            FtpServerGroup dbServerGroup = new FtpServerGroup
            {
                FtpPullInterval = pullInterval
            };

            context.FtpServerGroup.Add(dbServerGroup);
            // Saving assigns the generated key, so dbServerGroup.Id is set before the re-query
            // below uses it.
            await context.SaveChangesAsync().ConfigureAwait(false);

            // Get the object back from the DB to ensure any DB generated columns are loaded.
            return await context.FtpServerGroup.FirstAsync(f => f.Id == dbServerGroup.Id).ConfigureAwait(false);
        }

        /// <summary>
        /// Simple save type of function
        /// </summary>
        public async Task SaveChangesAsync()
        {
            await context.SaveChangesAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Returns all server groups.
        /// </summary>
        public async Task<IEnumerable<FtpServerGroup>> GetAllAsync()
        {
            return await context.FtpServerGroup.Include(r => r.FtpServers).Include(r => r.Instruments).ToListAsync().ConfigureAwait(false);
        }

        public async Task<FtpServerGroup> GetAsync(int id)
        {
            // FirstAsync throws InvalidOperationException when no group has this id, rather than
            // returning null.
            return await context.FtpServerGroup.Where(g => g.Id == id).Include(r => r.FtpServers).Include(r => r.Instruments).FirstAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Returns all enabled, non-manual server groups that need pulling: collection is not stopped and the pull 
        /// time interval has been exceeded. 
        /// </summary>
        /// <param name="baseTime"></param>
        /// <returns></returns>
        public async Task<IEnumerable<FtpServerGroup>> GetFtpPullListAsync(DateTime baseTime)
        {
            List<FtpServerGroup> servers = null;
            // The semaphore is static and shared; releasing it in finally keeps a failed query
            // from leaving it held.
            await AppConstants.serviceEFLock.WaitAsync().ConfigureAwait(false);
            try
            {
                // Disabled and Manual are filtered in the database query, and ToList materialises
                // the result with servers and instruments loaded.
                servers = context.FtpServerGroup.Include(r => r.FtpServers).Include(r => r.Instruments).Where(w => !w.Disabled && !w.Manual).ToList();
                // StopCollect and CollectIsRequired are applied in memory to the materialised
                // list, since CollectIsRequired is an entity method.
                servers = servers.FindAll(w => !w.StopCollect && w.CollectIsRequired(baseTime));
            }
            catch (Exception ex)
            {
                Log.Logger.Error("Err in GetFtpPullListAsync : " + ex.Message);
                // After logging, the context is refreshed. If the database query threw, servers is
                // still null and null is returned. If the in-memory filter threw, the unfiltered
                // list from the query is returned.
                context.RefreshAll();
            }
            finally
            {
                AppConstants.serviceEFLock.Release();
            }

            return servers;
        }

        /// <summary>
        /// Returns the amount of time the ftpServerGroup is due to pull
        /// </summary>
        /// <param name="ftpServerGroup"></param>
        /// <returns></returns>
        public TimeSpan PullDueIn(FtpServerGroup ftpServerGroup)
        {
            if (ftpServerGroup == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            // A group that was never pulled is due now. Example: last pull 10:00:00, interval 15
            // minutes, now 10:10:29.6 gives 4:30.4, which is rounded to 4:30.
            TimeSpan dueIn = NeverPulledBefore(ftpServerGroup)
                ? TimeSpan.Zero
                : ftpServerGroup.FtpLastPullTime + ftpServerGroup.FtpPullInterval - DateTime.UtcNow;

            // An overdue group yields a negative span, which is clamped to zero.
            if (dueIn < TimeSpan.Zero)
            {
                dueIn = TimeSpan.Zero;
            }

            return RoundSeconds(dueIn);
        }

        public async Task<IReadOnlyCollection<FtpInstrument>> GetInstrumentListFromFilesOnServersAsync(CommonFTPClient client, FtpServerGroup ftpServerGroup, string rootDirectory)
        {
            if (ftpServerGroup == null)
            {
                throw new ArgumentNullException("ftpServerGroup");
            }

            // Only zero or one server is accepted; with zero servers the loop does not run and an
            // empty list is returned.
            if (ftpServerGroup.FtpServers.Count > 1)
            {
                throw new FtpException("Only one FTP server is supported");
            }

            var fullList = new List<FtpInstrument>();

            foreach (FtpServer ftpServer in ftpServerGroup.FtpServers)
            {
                IFtpServerService ftpServerService = serviceAccessor(ftpServer.Protocol);

                // When the group has instruments, each instrument's Directory is listed separately
                // and the results are appended in order. Otherwise the server's RootDirectory is
                // listed once.
                if (ftpServerGroup.Instruments != null && ftpServerGroup.Instruments.Any())
                {
                    foreach (var instrument in ftpServerGroup.Instruments)
                    {
                        var files = await ftpServerService.GetFileListAsync(client, ftpServer, instrument.Directory, null, string.Empty, false).ConfigureAwait(false);

                        var instrumentList = await ftpServerService.GetInstrumentListFromFilesOnServerAsync(
                            false, client,
                            files, true, null, ftpServer.Id, string.Empty, false, false).ConfigureAwait(false);

                        fullList.AddRange(instrumentList);
                    }
                }
                else
                {
                    var files = await ftpServerService.GetFileListAsync(client, ftpServer, ftpServer.RootDirectory, null, string.Empty, false).ConfigureAwait(false);

                    var instrumentList = await ftpServerService.GetInstrumentListFromFilesOnServerAsync(
                        false, client,
                        files, true, null, ftpServer.Id, string.Empty, false, false).ConfigureAwait(false);

                    fullList.AddRange(instrumentList);
                }

            }

            return fullList.AsReadOnly();
        }

        /// <summary>
        /// Check if ftp server pulled before
        /// </summary>
        /// <param name="ftpServerGroup"></param>
        /// <returns></returns>
        private static bool NeverPulledBefore(FtpServerGroup ftpServerGroup)
        {
            // DateTime.MinValue, the default for an unset DateTime, marks a group that has never
            // been pulled.
            return (ftpServerGroup.FtpLastPullTime == DateTime.MinValue);
        }

        /// <summary>
        /// Rounds a timespan to nDigits seconds
        /// </summary>
        private static TimeSpan RoundSeconds(TimeSpan span, int nDigits = 0)
        {
            // Math.Round defaults to rounding half to even, so 2.5 seconds becomes 2 and 3.5
            // seconds becomes 4.
            return TimeSpan.FromSeconds(Math.Round(span.TotalSeconds, nDigits));
        }

    }
}
