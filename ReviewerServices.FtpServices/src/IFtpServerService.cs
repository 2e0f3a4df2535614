/*
 * Declares server-level operations that extend ICommonServerService and take a CommonFTPClient
 * from the caller: logging in and out, listing files under a root directory, turning listings into
 * instruments, and reading or copying single files.
 */
using System.Diagnostics.CodeAnalysis;
using Evritor.Reviewer.Common.ClientToApiService;
using ReviewerServices.Data;
using ReviewerServices.Data.Models;

namespace ReviewerServices.FtpServices;

public interface IFtpServerService : ICommonServerService
{
    Task<IReadOnlyCollection<FtpDirectoryListing>> GetFileListAsync(
        CommonFTPClient client,
        FtpServer ftpServer,
        string rootDirectory,
        IClientToApiConnection hubConnection,
        string queryId,
        bool redundantInstrument
    );

    /// <summary>
    /// invokeHub defaults to true and forceAllFiles to false for callers that omit them. The file
    /// list is an IEnumerable of FtpDirectoryListing, the element type that GetFileListAsync
    /// returns.
    /// </summary>
    Task<IReadOnlyCollection<FtpInstrument>> GetInstrumentListFromFilesOnServerAsync(
        bool redundantInstrument,
        CommonFTPClient client,
        IEnumerable<FtpDirectoryListing> fileList,
        bool fromNewInstrument,
        IClientToApiConnection hubConnection,
        int serverId,
        string queryId,
        bool invokeHub = true,
        bool forceAllFiles = false
    );
    Task<System.IO.BinaryReader> GetFileAsync(CommonFTPClient client, FtpServer ftpServer, string rootDirectory, string filename, bool redundantInstrument);
    Task CopyFileAsync(
        CommonFTPClient client,
        FtpServer ftpServer,
        string rootDirectory,
        FtpDirectoryListing sourceFile,
        string destinationFilename,
        bool redundantInstrument
    );

    Task LogoutAsync(CommonFTPClient client);
    Task LoginToInstrumentFtp(CommonFTPClient client, FtpServer ftpServer, bool redundantInstrument);
}
