/*
 * Declares file storage built around inbox, fast inbox, work and rejects folders. Files are moved
 * into the inbox or rejects by path, and the inbox can be listed and sized.
 */
using System.Collections.Generic;

namespace ReviewerServices.FtpServices
{
    public interface IFileStorageService
    {
        string InboxPath { get; }

        string InboxFastPath { get; }

        string InBoxWorkPath { get; }

        string RejectsPath { get; }

        string GetTemporaryFilePath(string fileName);

        string MoveFileToInbox(string filePath, bool fastInbox, int? ftpServerId);

        string MoveFileToRejects(string filePath);

        IReadOnlyCollection<InboxItem> ListInboxItems();

        long InboxItemSize();
    }
}
