/*
 * Drains a persistent disk queue of syslog messages in the background and forwards each one
 * through the syslog service. A timer runs DoWork, which pauses the timer, dequeues messages in
 * one session, writes them and commits each delivered message with Flush. The interval field also
 * records connection state: two seconds while writes succeed and ten after one fails. Each switch
 * between them is logged to the user history store, queued as a syslog message and optionally
 * emailed. A second timer disposes the service once Startup.Abort is set.
 */
using DiskQueue;
using Evritor.Reviewer.Common;
using Evritor.Reviewer.Data;
using Evritor.Reviewer.Data.ElasticSearch.DataModels;
using Evritor.Reviewer.Services.Interfaces;
using NextGen.LicenseManager.Api.Services;
using Brick = NextGen.LicenseManager.Api.Services.Brick;
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AspNetCore.Identity.ElasticSearch;
using Newtonsoft.Json;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Serilog;
using SyslogNet.Client;

namespace Evritor.Reviewer.Api.Hosting.ScheduledTasks
{
    public class SyslogQueueService : IHostedService, IDisposable
    {
        private Timer _timer;
        private Timer _shutdownTimer;
        private readonly ISyslogService _syslogService;
        private readonly ElasticUserHistoryStore<ReviewerUser, ReviewerRole> _elasticUserHistoryStore;
        /// <summary>
        /// Obtained once from the syslog service; every tick opens its own session on it.
        /// </summary>
        private IPersistentQueue _syslogQueue;

        /// <summary>
        /// Set by Dispose; StopAsync and the failure path check it before touching the work timer.
        /// </summary>
        private bool IsDead;

        public SyslogQueueService(IServiceProvider _serviceProvider)
        {
            // Both services are resolved inside a scope that is disposed right away, and the
            // instances are kept for the life of this service.
            using (var scope = _serviceProvider.CreateScope())
            {
                _syslogService = scope.ServiceProvider.GetService<ISyslogService>();
                _elasticUserHistoryStore = scope.ServiceProvider.GetService<ElasticUserHistoryStore<ReviewerUser, ReviewerRole>>();
            }
            _syslogQueue = _syslogService.GetQueue();
        }

        public void Dispose()
        {
            // Marked dead before the timer is disposed, so the later checks in StopAsync and the
            // catch block skip the timer.
            IsDead = true;
            _timer?.Dispose();
        }

        private void CheckShutdown(object state)
        {
            // Polled every five seconds by _shutdownTimer; the IsDead check makes the disposal run
            // once.
            if (Startup.Abort && !IsDead)
            {
                Dispose();
            }
        }

        /// <summary>
        /// Doubles as a connection state flag: 2 seconds means the last write succeeded and 10
        /// seconds means it failed. DoWork compares against these exact values.
        /// </summary>
        private TimeSpan syslogTimer;
        private SyslogConfig _syslogConfig;

        public async Task StartAsync(CancellationToken cancellationToken)
        {
            Log.Logger.Information("Starting Syslog Queue service");
            // Loaded once and reused by every tick, so it must be ready before the timers start.
            _syslogConfig = await _syslogService.GetConfig();

            syslogTimer = TimeSpan.FromSeconds(2);
            // A due time of zero runs the first drain immediately.
            _timer = new Timer(DoWork, null, TimeSpan.Zero, syslogTimer);
            _shutdownTimer = new Timer(CheckShutdown, null, TimeSpan.Zero, TimeSpan.FromSeconds(5));
        }

        public Task StopAsync(CancellationToken cancellationToken)
        {
            Log.Logger.Information("Stoping Syslog Queue service");
            try
            {
                // Stops further ticks without disposing the timer; errors from a timer that is
                // already disposed are swallowed.
                if (!IsDead)
                    _timer?.Change(Timeout.Infinite, 0);
            }
            catch
            {
            }

            return Task.CompletedTask;
        }

        private async void DoWork(object state)
        {
            try
            {
                // Pausing the timer keeps ticks from overlapping while this async method awaits
                // writes; it is restarted at the end with the current interval.
                _timer?.Change(Timeout.Infinite, 0);
                // When syslog is disabled or invalid, nothing is dequeued, but the timer is still
                // rescheduled below.
                if (_syslogConfig.Enable && _syslogConfig.ConfigIsValid)
                {
                    using (var session = _syslogQueue.OpenSession())
                    {
                        byte[] data = null;
                        while ((data = session.Dequeue()) != null)
                        {
                            // Decoded with the same Encoding.Default that AddMessageToQueue uses
                            // to encode.
                            var reg = JsonConvert.DeserializeObject<SyslogMessageData>(Encoding.Default.GetString(data));

                            if (await _syslogService.WriteLog(_syslogConfig, reg.Message, reg.Severity))
                            {
                                // A 10 second interval means the previous attempt failed, so this
                                // success is a recovery. It is logged, queued as its own syslog
                                // message and optionally emailed.
                                if (syslogTimer == TimeSpan.FromSeconds(10))
                                {
                                    var esFeature = NextGen.LicenseManager.Api.Services.Brick.Features?.Any(
                                        feature => feature.Code == ReviewerFeatures.AuditorAddon) ?? false;

                                    var elasticUserHistory = await _elasticUserHistoryStore
                                        .AddUserLogElastic(null, null,
                                            ElasticUserHistoryType.Info, "Success",
                                            "Connection to syslog server is now working",
                                            esFeature);

                                    AddMessageToQueue("Connection to syslog server is now working",
                                        ElasticUserHistoryType.Info, session, Severity.Informational);

                                    if (_syslogConfig.SendWarning
                                        && !string.IsNullOrEmpty(_syslogConfig
                                            .SendWarningEmail))
                                    {
                                        try
                                        {
                                            _syslogService.SendEmailAsync(_syslogConfig.SendWarningEmail,
                                                "Reviewer syslog warning",
                                                "Connection to syslog server is now working");
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }


                                // Commits the dequeue of this message together with any recovery
                                // message enqueued above, so each delivered message is committed
                                // on its own.
                                session.Flush();
                                syslogTimer = TimeSpan.FromSeconds(2);
                            }
                            else
                            {
                                // Only the first failure after a healthy period is reported.
                                // Example: a write fails at 2 s, the loss is logged and the
                                // interval becomes 10 s. A second failure skips this block and
                                // breaks without Flush, so that dequeue is not committed.
                                if (syslogTimer == TimeSpan.FromSeconds(2))
                                {
                                    var esFeature = NextGen.LicenseManager.Api.Services.Brick.Features?.Any(
                                        feature => feature.Code == ReviewerFeatures.AuditorAddon) ?? false;

                                    var elasticUserHistory = await _elasticUserHistoryStore
                                        .AddUserLogElastic(null, null,
                                            ElasticUserHistoryType.Info, "ERROR",
                                            "Connection to syslog server lost",
                                            esFeature);

                                    // The failed message goes back at the tail with the loss
                                    // notice after it. Flush commits both together with the
                                    // dequeue.
                                    session.Enqueue(data);
                                    AddMessageToQueue(
                                        $"Connection to syslog server lost at {DateTime.Now.ToString()}",
                                        ElasticUserHistoryType.Info, session, Severity.Error);
                                    session.Flush();

                                    if (_syslogConfig.SendWarning
                                        && !string.IsNullOrEmpty(_syslogConfig.SendWarningEmail))
                                    {
                                        try
                                        {
                                            _syslogService.SendEmailAsync(_syslogConfig.SendWarningEmail,
                                                "Reviewer syslog warning", "Connection to syslog server lost");
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }

                                syslogTimer = TimeSpan.FromSeconds(10);
                                // Stops draining on the first failed write; the next attempt comes
                                // after ten seconds.
                                break;
                            }
                        }
                    }
                }

                // Sets both the due time and the period to the interval chosen above.
                _timer?.Change(syslogTimer, syslogTimer);
            }
            catch (Exception ex)
            {
                // When an exception leaves the using block, the session is disposed without Flush,
                // so the message in progress is not committed.
                Log.Logger.Error(ex, "Syslog Queue processing failed");
                try
                {
                    // Keeps polling after a failure; a disposed timer throws here and is ignored.
                    if (!IsDead)
                        _timer?.Change(syslogTimer, syslogTimer);
                }
                catch
                {
                }
            }
        }


        private void AddMessageToQueue(string description, ElasticUserHistoryType type, IPersistentQueueSession session,
            Severity severity)
        {
            // Prefixes the type; for example, Info gives "(Info) Connection to syslog server lost
            // at …". The entry stays pending in the caller's session until the caller flushes.
            var message = $"({type}) ";

            message += description;

            session.Enqueue(Encoding.Default.GetBytes(JsonConvert.SerializeObject(new SyslogMessageData()
            {
                Message = message,
                Severity = severity
            })));
        }
    }
}
