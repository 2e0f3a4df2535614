/*
 * Wraps either a CoreFtp FtpClient or an SSH.NET SftpClient in one disposable object, chosen by a
 * protocol string. CurrentProtocol is inferred from whether FtpClient is set, and Dispose closes
 * and disposes whichever client exists.
 */
using CoreFtp;
using Evritor.Reviewer.Common;
using Renci.SshNet;
using System;

namespace ReviewerServices.Data
{
    public class CommonFTPClient : IDisposable
    {
        public CommonFTPClient(string protocol)
        {
            // Only the exact, case-sensitive "FTP" creates an FtpClient; every other value, null
            // included, falls to the default branch.
            switch (protocol)
            {
                case "FTP":
                    FtpClient = new FtpClient();
                    break;
                case "SFTP":
                default:
                    SftpClient = null;
                    break;
            }
        }

        private bool disposedValue;

        public FtpClient FtpClient { get; set; }
        public SftpClient SftpClient { get; set;}

        public string CurrentProtocol
        {
            // Any instance without an FtpClient reports "SFTP", so assigning FtpClient later
            // changes the reported protocol.
            get {
                if (FtpClient is null)
                    return "SFTP";
                else
                    return "FTP";
            }
        }
        protected virtual void Dispose(bool disposing)
        {
            // The flag makes a second Dispose call do nothing.
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (FtpClient is not null)
                    {
                        // The async logout is blocked on synchronously because Dispose cannot
                        // await.
                        if (FtpClient.IsConnected)
                            AsyncUtil.RunSync(() => FtpClient.LogOutAsync());
                        FtpClient.Dispose();
                    }

                    if (SftpClient is not null)
                    {
                        if (SftpClient.IsConnected)
                            SftpClient.Disconnect();

                        SftpClient.Dispose();
                    }
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
