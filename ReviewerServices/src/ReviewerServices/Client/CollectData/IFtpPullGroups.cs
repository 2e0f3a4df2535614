/*
 * Describes FTP pulling by server group. Callers get the groups to pull, then collect each group's
 * files through a CommonFTPClient, passing an FtpPullState object to each call. A group's files
 * can also be collected from a sorted listing that the caller supplies, together with the
 * instruments.
 */
using Evritor.Reviewer.Common.ClientToApiService.ServicesAddon;
using ReviewerServices.Data;
using ReviewerServices.Data.Models;
using ReviewerServices.FtpServices;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ReviewerServices.Client.CollectData
{
	public interface IFtpPullGroups : IClientToApiServiceBase
	{
		Task<IEnumerable<FtpServerGroup>> GetFtpServerGroupsToPullAsync();

		/// <summary>
		/// releaseThread maps an int to a bool, and redundantInstrument defaults to false.
		/// </summary>
		Task CollectFilesFromServerGroupsAsync(CommonFTPClient client, FtpServerGroup ftpServerGroup, FtpPullState ftpPullState, Func<int, bool> releaseThread, bool redundantInstrument = false);

		Task<TimeSpan> TimeToNextPollAsync();

		Task CollectFilesInListAsync(bool redundantInstrument, CommonFTPClient client, FtpServerGroup ftpServerGroup, FtpPullState ftpPullState, IEnumerable<FtpDirectoryListing> sortedFileList, IReadOnlyCollection<Instrument> instruments, bool forceContinue = false);

		Task InstrumentStatus(int serverId, bool online);

		Task RedundantInstrumentStatus(int serverId, bool online);
	}
}
