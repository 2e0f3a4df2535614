/*
 * Declares the contract for FTP server groups: creating one from a pull interval, reading and
 * saving groups, listing groups relative to a base time, and collecting instruments from files
 * through a caller-supplied client.
 */
using ReviewerServices.Data;
using ReviewerServices.Data.Models;

namespace ReviewerServices.FtpServices;

public interface IFtpServerGroupService
{
    Task<FtpServerGroup> CreateAsync(TimeSpan pullInterval);
    Task<IEnumerable<FtpServerGroup>> GetAllAsync();
    Task<FtpServerGroup> GetAsync(int id);
    Task SaveChangesAsync();
    Task<IEnumerable<FtpServerGroup>> GetFtpPullListAsync(DateTime baseTime);
    TimeSpan PullDueIn(FtpServerGroup ftpServerGroup);
    Task<IReadOnlyCollection<FtpInstrument>> GetInstrumentListFromFilesOnServersAsync(CommonFTPClient client, FtpServerGroup ftpServerGroup, string rootDirectory);
}
