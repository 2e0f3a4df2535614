using ReviewerServices.FtpServices;
using ReviewerServices.Logging;
using Microsoft.Extensions.Options;
using Serilog;
using System;
using System.IO;
using System.Net;
using System.Threading;

namespace ReviewerServices.PushServices
{
    /// <summary>
    /// Uploads the files waiting in the inbox to the web service, newest first, and deletes each
    /// one the web service took. A file the web service refuses goes to the rejects folder; when
    /// the web service cannot be reached the pass ends and the files wait for the next one.
    /// </summary>
    public class PushService : IPushService
    {
        /// <summary>
        /// Wait after a pass that found the inbox empty.
        /// </summary>
        private static readonly TimeSpan IdleDelay = TimeSpan.FromSeconds(5);

        /// <summary>
        /// Wait after a pass that the web service ended by not taking uploads.
        /// </summary>
        private static readonly TimeSpan RetryDelay = TimeSpan.FromSeconds(30);

        /// <summary>
        /// Set to end the current pass between two files; Start clears it.
        /// </summary>
        public static bool Abort;

        private readonly IHttpUploadService httpUploadService;
        private readonly IFileStorageService fileStorageService;
        private readonly PushOptions pushOptions;
        private readonly ILogger logger;
        private readonly ManualResetEventSlim stopped = new ManualResetEventSlim(false);

        public PushService(IHttpUploadService httpUploadService, IFileStorageService fileStorageService, IOptions<PushOptions> pushOptions)
        {
            if (pushOptions is null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            this.httpUploadService = httpUploadService;
            this.fileStorageService = fileStorageService;
            this.pushOptions = pushOptions.Value;
            this.logger = Log.Logger;
        }

        public bool Start()
        {
            Abort = false;
            stopped.Reset();
            try
            {
                // The collection may not have made the inbox yet; listing a missing folder throws.
                Directory.CreateDirectory(fileStorageService.InboxPath);
                logger.Information("Pushing files from " + fileStorageService.InboxPath);
                return true;
            }
            catch (Exception e)
            {
                logger.Error("Unable to start pushing files: " + e.Describe());
                return false;
            }
        }

        public void Stop()
        {
            Abort = true;
            stopped.Set();
        }

        public void PushFiles()
        {
            var items = fileStorageService.ListInboxItems();
            if (items.Count == 0)
            {
                stopped.Wait(IdleDelay);
                return;
            }

            foreach (var item in items)
            {
                if (Abort)
                {
                    return;
                }

                try
                {
                    httpUploadService.UploadAsync(item.FilePath, null).GetAwaiter().GetResult();
                    File.Delete(item.FilePath);
                    logger.Information("Pushed " + Path.GetFileName(item.FilePath));
                }
                catch (PushServicesException e)
                {
                    logger.Error("Rejecting " + Path.GetFileName(item.FilePath) + ": " + e.Message);
                    fileStorageService.MoveFileToRejects(item.FilePath);
                }
                catch (Exception e)
                {
                    // ReviewerNotRunningException, or no answer at all: the file stays queued.
                    logger.Warning("Push paused: " + e.Describe());
                    stopped.Wait(RetryDelay);
                    return;
                }
            }
        }

        public bool ApiSpaServiceIsLocal()
        {
            pushOptions.UpdateConfig();
            string domain = pushOptions.Domain;
            if (IPAddress.TryParse(domain, out IPAddress address))
            {
                return IPAddress.IsLoopback(address);
            }

            return string.Equals(domain, "localhost", StringComparison.OrdinalIgnoreCase)
                || string.Equals(domain, Environment.MachineName, StringComparison.OrdinalIgnoreCase);
        }
    }
}
