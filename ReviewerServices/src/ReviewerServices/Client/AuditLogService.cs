/*
 * Forwards error notifications held in an on-disk queue, under
 * DataPath/Evritor/Reviewer/notificationQueue, to the hub connection, one item per loop pass.
 * Start launches a background loop that sleeps, checks the queue's data.0 file, dequeues one JSON
 * ErrorNotification in a session and sends it as NotificationFeedBack. Stop clears the flag that
 * this loop polls.
 */
using Evritor.Reviewer.Common.ClientToApiService;
using Evritor.Reviewer.Common.ClientToApiService.ServicesAddon;
using Microsoft.Extensions.Options;
using Serilog;
using System;
using System.IO;
using System.Text;
using System.Threading;

namespace ReviewerServices.Client
{
    public class AuditLogService : ClientToApiServiceBase, IAuditLogService
    {
        private string _notificationQueuePath;
        private string _dataFilePath;
        private bool _run;

        public AuditLogService(IOptions<Data.AppConfiguration> configuration)
        {
            _notificationQueuePath = System.IO.Path.Combine(configuration.Value.DataPath, "Evritor", "Reviewer", "notificationQueue");
            _dataFilePath = System.IO.Path.Combine(_notificationQueuePath, "data.0");
        }

        public void Start()
        {
            _run = true;
            // The loop captures loopSleepTime. It drops to 1 second after a send or a discarded
            // item and rises to 15 seconds after a failed send, so an unreachable hub is retried
            // every 15 seconds.
            TimeSpan loopSleepTime = TimeSpan.FromSeconds(1);

            // Because the delegate is async, code after the first await that does not complete at
            // once resumes wherever that await continues, not necessarily on this thread.
            Thread notificationThread = new Thread(async () =>
            {
                while (_run)
                {
                    Thread.Sleep(loopSleepTime);

                    FileInfo file = new FileInfo(_dataFilePath);

                    // The queue is opened only when data.0 exists and has bytes; otherwise the
                    // pass ends after the sleep.
                    if (file.Exists && file.Length > 0)
                    {
                        try
                        {
                            // WaitFor allows up to 30 seconds to obtain the queue. If it fails,
                            // that exception, like any other escaping this block, is swallowed by
                            // the empty catch below, and the loop continues with the same sleep
                            // time.
                            using (var queue = DiskQueue.PersistentQueue.WaitFor(_notificationQueuePath, TimeSpan.FromSeconds(30)))
                            {
                                using (var session = queue.OpenSession())
                                {
                                    var dequeueBytes = session.Dequeue();

                                    if (dequeueBytes == null)
                                    {
                                        continue;
                                    }

                                    try
                                    {
                                        var errorNotification = Newtonsoft.Json.JsonConvert.DeserializeObject<ReviewerServices.Data.Models.ErrorNotification>(System.Text.Encoding.Default.GetString(dequeueBytes));

                                        try
                                        {
                                            await ClientToApiExtensions.InvokeAsync(_hubConnection, "NotificationFeedBack", errorNotification, default(CancellationToken));

                                            // Flush commits the dequeue only after a successful
                                            // send. After a failed send the session is disposed
                                            // unflushed, so DiskQueue keeps the item for the next
                                            // attempt.
                                            session.Flush();
                                            loopSleepTime = TimeSpan.FromSeconds(1);
                                        }
                                        catch
                                        {
                                            loopSleepTime = TimeSpan.FromSeconds(15);
                                            continue;
                                        }
                                    }
                                    catch
                                    {
                                        // An item that cannot be decoded or deserialized is
                                        // flushed anyway, which removes it so it does not block
                                        // the items behind it.
                                        session.Flush();
                                        loopSleepTime = TimeSpan.FromSeconds(1);
                                        continue;
                                    }
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            });

            notificationThread.Start();
        }

        public void Stop()
        {
            // The loop sees the cleared flag only at its next check, after the current sleep and
            // any send in progress; the thread is not joined.
            _run = false;
        }
    }
}
