/*
 * Wraps an SSH.NET SftpClient that Dispose disconnects, so Client must be set before disposal.
 */
using Renci.SshNet;
using Renci.SshNet.Common;


namespace ReviewerServices.FtpServices
{
    public class ReviewerSftpClient : IDisposable, IReviewerSftpClient
    {
        public SftpClient Client { get; set; }

        public void Dispose()
        {
            Client.Disconnect();
        }
    }
}
