/*
 * Exposes a settable SSH.NET SftpClient alongside an explicit Dispose method.
 */
using Renci.SshNet;

namespace ReviewerServices.FtpServices;

public interface IReviewerSftpClient
{
    SftpClient Client { get; set; }
    void Dispose();
}
