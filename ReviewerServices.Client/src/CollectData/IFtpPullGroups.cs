/*
 * Describes FTP pulling by server group: it yields the groups to pull and collects each group's
 * files through a CommonFTPClient with an FtpPullState, or collects a given sorted listing against
 * known instruments. It also reports the delay to the next poll and records a server's online
 * status.
 */
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.EntityFrameworkCore.Metadata.Internal;
using ReviewerServices.Data;
using ReviewerServices.Data.Models;
using ReviewerServices.FtpServices;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ReviewerServices.Client.CollectData
{
    public interface IFtpPullGroups
    {
        void SetHubConnection(HubConnection hub);
        Task<IEnumerable<FtpServerGroup>> GetFtpServerGroupsToPullAsync();

        Task CollectFilesFromServerGroupsAsync(CommonFTPClient client, FtpServerGroup ftpServerGroup, FtpPullState ftpPullState, System.Func<int, bool> releaseThread);

        Task<System.TimeSpan> TimeToNextPollAsync();

        Task CollectFilesInListAsync(CommonFTPClient client, FtpServerGroup ftpServerGroup, FtpPullState ftpPullState, IEnumerable<FtpDirectoryListing> sortedFileList, IReadOnlyCollection<Instrument> instruments, bool forceContinue = false);


        Task InstrumentStatus(int serverId, bool online);
        

    }
}
