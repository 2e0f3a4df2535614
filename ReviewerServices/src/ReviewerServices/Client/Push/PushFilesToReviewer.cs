/*
 * Runs the push service on a thread of its own. Start creates the thread, which calls the push
 * service's Start once and, if that succeeds, calls PushFiles again and again until Stop raises
 * the abort flag. Errors from a pass are logged and the loop goes on.
 */
using ReviewerServices.Logging;
using ReviewerServices.PushServices;
using Serilog;
using System;
using System.Threading;

namespace ReviewerServices.Client.Push
{
    public class PushFilesToReviewer : IPushFilesToReviewer
    {
        private readonly IPushService pushService;
        private readonly ILogger logger;
        private Thread pushThread;
        /// <summary>
        /// Set to 1 by Stop and read by the push thread before each pass; 0 means keep running.
        /// </summary>
        public int abort;

        public PushFilesToReviewer(IPushService pushService)
        {
            logger = Log.Logger;
            this.pushService = pushService;
            abort = 0;
        }

        public void Start()
        {
            logger.Information("Starting Push Files to Reviewer");
            pushThread = new Thread(PushFiles);
            pushThread.Start();
        }

        public void Stop()
        {
            logger.Information("Stopping Push Files to Reviewer");
            // Exchange returns the old value, so only the first Stop call sees 0 and stops the
            // push service; later calls only log.
            if (Interlocked.Exchange(ref abort, 1) == 1)
            {
                logger.Information("Push thread is already being stopped");
            }
            else
            {
                pushService.Stop();
            }
        }

        /// <summary>
        /// Reads the thread created by Start, so Start must have run first.
        /// </summary>
        public bool HasStopped() => !pushThread.IsAlive;

        void PushFiles()
        {
            logger.Information("Started Push Files to Reviewer");
            if (pushService.Start())
            {
                while (true)
                {
                    try
                    {
                        if (abort == 1)
                        {
                            // The push service's static Abort flag is raised too before the loop
                            // ends; a PushFiles pass already running finishes first, since abort
                            // is read only between passes.
                            PushService.Abort = true;
                            break;
                        }

                        pushService.PushFiles();
                    }
                    catch (AggregateException ex)
                    {
                        logger.Error("Aggregate exception: " + ex.Describe(true));
                        // Returning true marks each inner exception as handled, so Handle rethrows
                        // nothing and the loop goes on.
                        ex.Handle((ex) =>
                        {
                            return true;
                        });
                    }
                    catch (Exception ex)
                    {
                        logger.Error("Exception: " + ex.Describe(true));
                    }
                }

                logger.Information("Push Files to Reviewer has stopped");
            }
        }
    }

}
