/*
 * Forwards error notifications from the on-disk queue "notificationQueue" to the hub, one item per
 * loop pass. Start runs a background thread that, until Stop clears _run, sleeps for the current
 * back-off, dequeues one item, reads it as JSON ErrorNotification and invokes
 * "NotificationFeedBack". Flushing the session commits the dequeue, so sent items and items that
 * cannot be read are removed. Items whose send failed stay queued and are retried after 15
 * seconds.
 */
using DiskQueue;
using Microsoft.AspNetCore.SignalR.Client;
using Newtonsoft.Json;
using ReviewerServices.Data.Models;
using System;
using System.Text;
using System.Threading;
using System.Timers;

namespace ReviewerServices.Client
{
    public class AuditLogService : SignalrServiceBase, IAuditLogService
    {
        /// <summary>
        /// Checked before each pass; Stop clears it, and the thread ends after the pass it is in.
        /// </summary>
        bool _run;

        public void Start()
        {
            _run = true;
            var t = new Thread(async () =>
            {
                TimeSpan wait = TimeSpan.FromSeconds(1);
                while (_run)
                {
                    Thread.Sleep(wait);
                    try
                    {
                    using(var queue = PersistentQueue.WaitFor("notificationQueue", TimeSpan.FromSeconds(30)))
                    using(var session = queue.OpenSession())
                    {
                        var data = session.Dequeue();
                        // An empty queue skips the pass and tries again after the current wait.
                        if (data == null) continue;
                        try
                        {
                            var error =
                                JsonConvert.DeserializeObject<ErrorNotification>(Encoding.Default.GetString(data));
                            try
                            {
                                await _hubConnection.InvokeAsync("NotificationFeedBack", error);
                                session.Flush();
                                wait = TimeSpan.FromSeconds(1);
                            }
                            catch
                            {
                                // There is no flush, so disposing the session puts the item back
                                // in the queue.
                                wait = TimeSpan.FromSeconds(15);
                                continue;
                            }
                        }
                        catch
                        {
                            session.Flush();
                            wait = TimeSpan.FromSeconds(1);
                            continue;
                        }
                    }
                    }
                    catch
                    {
                        // The queue could not be opened or read; retry after the back-off.
                        wait = TimeSpan.FromSeconds(15);
                    }
                }
            });
            t.Start();
        }

        public void Stop()
        {
            _run = false;
        }
    }
}
