/*
 * Declares a service that keeps FtpServer records, each tied to an FtpServerGroup and a network
 * address, and that prepares FTP directory listings. The record members are asynchronous, and
 * SaveChangesAsync is a separate member. The listing members take a list of entries and either
 * return nothing, return a reordered collection, or return a TimeSpan worked out from the listing.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CoreFtp.Infrastructure;
using Microsoft.EntityFrameworkCore;
using ReviewerServices.Data;
using ReviewerServices.Data.Models;
using Evritor.Reviewer.Common;
using Serilog;


namespace ReviewerServices.FtpServices
{
    public interface ICommonServerService
    {
        void CancelParse(string queryId);
        Task<FtpServer> CreateAsync(FtpServerGroup group, string netAddress, string userName, string password);
        Task DeleteAsync(FtpServer ftpServer);
        Task<IEnumerable<FtpServer>> GetAllAsync();
        TimeSpan GetFileFrequency(IReadOnlyCollection<FtpDirectoryListing> directoryListing);
        /// <summary>
        /// Three lookups are offered: by group and address together, by numeric id, or by address
        /// alone.
        /// </summary>
        Task<FtpServer> ReadAsync(FtpServerGroup serverGroup, string netAddress);
        Task<FtpServer> ReadAsync(int id);
        Task<FtpServer> ReadAsync(string netAddress);
        void RemoveSmallerDuplicatedFiles(List<FtpDirectoryListing> fileList);
        List<FtpDirectoryListing> ReverseSortFileListByTime(List<FtpDirectoryListing> fileList);
        TimeSpan RoundTimeSpanToMinutes(TimeSpan timeSpan);
        Task SaveChangesAsync();
        Task RemoveDeletedFilesOnInstrument(List<FtpDirectoryListing> fileList, bool redundantInstrument);
        void SortDirectoryNameDescendingSize(List<FtpDirectoryListing> fileList);
        IReadOnlyCollection<FtpNodeInformation> SortFileListByName(IReadOnlyCollection<FtpNodeInformation> fileList);
        Task WriteAsync(FtpServer ftpServer);
    }
}
