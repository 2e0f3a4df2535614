using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Text;
using System.Threading.Tasks;
using AspNetCore.Identity.ElasticSearch;
using DiskQueue;
using Evritor.Reviewer.Common;
using Evritor.Reviewer.Data;
using Evritor.Reviewer.Data.ElasticSearch.DataModels;
using Evritor.Reviewer.Data.Interfaces;
using Evritor.Reviewer.Domain.Exports;
using Evritor.Reviewer.Services.Interfaces;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Serilog;
using SyslogNet.Client;

namespace Evritor.Reviewer.Services
{
    /// <summary>
    /// Writes the user audit trail, hands its entries to the syslog server through a queue kept on
    /// disk, sends syslog messages and sends e-mail through the SMTP settings of the identity
    /// options. It is a singleton: the disk queue locks its folder while open, so the one queue this
    /// service opens is the one every caller gets from GetQueue, and it is closed with the host.
    /// </summary>
    public class SyslogService : ISyslogService, IDisposable
    {
        private readonly IGlobalOptionsService _globalOptionsService;
        private readonly ElasticUserHistoryStore<ReviewerUser, ReviewerRole> _elasticUserHistoryStore;
        private readonly ElasticIdentityOptionsStore<ReviewerUser, ReviewerRole> _elasticIdentityOptionsStore;
        private readonly IDataConfiguration _dataConfiguration;

        /// <summary>
        /// Guards _queue, so that concurrent first calls open the folder only once and Dispose
        /// cannot close the queue while another caller is getting it.
        /// </summary>
        private readonly object _queueLock = new object();
        private IPersistentQueue _queue;

        public SyslogService(IGlobalOptionsService globalOptionsService,
            ElasticUserHistoryStore<ReviewerUser, ReviewerRole> elasticUserHistoryStore,
            ElasticIdentityOptionsStore<ReviewerUser, ReviewerRole> elasticIdentityOptionsStore,
            IDataConfiguration dataConfiguration)
        {
            _globalOptionsService = globalOptionsService;
            _elasticUserHistoryStore = elasticUserHistoryStore;
            _elasticIdentityOptionsStore = elasticIdentityOptionsStore;
            _dataConfiguration = dataConfiguration;
        }

        public async Task<SyslogConfig> GetConfig()
        {
            return await _globalOptionsService.GetSyslogConfig().ConfigureAwait(false);
        }

        public async Task<SyslogConfig> Test(SyslogConfig settings, string message)
        {
            if (settings == null)
            {
                throw new ArgumentNullException(nameof(settings));
            }

            // Writes the result into the given settings object and returns that same object. A
            // failed send shows as ConfigIsValid false, not as an exception.
            settings.ConfigIsValid = await WriteLog(settings, message, Severity.Informational).ConfigureAwait(false);
            return settings;
        }

        public async Task TestEmail(string email, string title)
        {
            // The title serves as both the subject and the body.
            await SendEmailAsync(email, title, title).ConfigureAwait(false);
        }

        public async Task<bool> WriteLog(string message, Severity severity)
        {
            // A null config makes the inner call throw inside its try, so the result is false.
            var settings = await GetConfig().ConfigureAwait(false);
            return await WriteLog(settings, message, severity).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends one message to the server the settings name. Over UDP a datagram that nobody
        /// receives still counts as written; over TCP a refused or broken connection gives false.
        /// </summary>
        public Task<bool> WriteLog(SyslogConfig settings, string message, Severity severity)
        {
            try
            {
                // Encodings other than ASCII and Default use UTF-8 without a byte order mark, so
                // no BOM bytes come before the message.
                Encoding encoding = settings.Encoding switch
                {
                    SyslogEncoding.ASCII => Encoding.ASCII,
                    SyslogEncoding.Default => Encoding.Default,
                    _ => new UTF8Encoding(false)
                };

                // Every format other than RFC3164 is sent as RFC5424.
                ISyslogMessageSerializer serializer = settings.Formatter == SyslogFormat.RFC3164
                    ? new SyslogRfc3164MessageSerializer(encoding)
                    : new SyslogRfc5424MessageSerializer(encoding);

                var syslogMessage = new SyslogMessage(DateTimeOffset.Now, settings.Facility, severity,
                    Dns.GetHostName(), settings.ApplicationName, message);

                using ISyslogMessageSender sender = settings.Protocol == SyslogProtocols.Tcp
                    ? new SyslogTcpSender(settings.ServerAddress, settings.Port,
                        settings.FramingType == FramingType.OCTET_COUNTING ? MessageTransfer.OctetCounting : MessageTransfer.NonTransparentFraming)
                    : new SyslogUdpSender(settings.ServerAddress, settings.Port);

                // The sender is disposed after this one message, so over TCP each call opens its
                // own connection.
                sender.Send(syslogMessage, serializer);
                return Task.FromResult(true);
            }
            catch (Exception e)
            {
                // Any failure here, including one while building the message, is logged and
                // reported as false.
                Log.Logger.Warning($"Syslog message not sent: {e.Message}");
                return Task.FromResult(false);
            }
        }

        /// <summary>
        /// Stores the entry in the user history and, while syslog is enabled, queues it for the
        /// syslog server; SyslogQueueService sends the queue.
        /// </summary>
        public async Task AddUserLog(ReviewerUser user, HttpContext httpContext, ElasticUserHistoryType type, string result, string description, bool auditorAddonEnabled, string reasonDiff = "")
        {
            // This runs outside the try. If storing the history fails, the exception reaches the
            // caller and nothing is queued.
            await _elasticUserHistoryStore.AddUserLogElastic(user, httpContext, type, result, description, auditorAddonEnabled, reasonDiff).ConfigureAwait(false);

            try
            {
                var settings = await GetConfig().ConfigureAwait(false);
                if (settings != null && settings.Enable)
                {
                    // Only "error" in any case, such as "ERROR" from the mail methods, maps to
                    // Error. Every other result is Informational.
                    var severity = string.Equals(result, "error", StringComparison.OrdinalIgnoreCase)
                        ? Severity.Error
                        : Severity.Informational;

                    // A null user shows as "system", e.g. "(Diagnostics) system: Email to x:
                    // timeout (ERROR)".
                    var message = $"({type}) {(user == null ? "system" : user.UserName)}: {description} ({result})";
                    // Whatever dequeues these bytes has to decode them with Encoding.Default to
                    // get the JSON back.
                    var data = Encoding.Default.GetBytes(JsonConvert.SerializeObject(new SyslogMessageData { Message = message, Severity = severity }));

                    using var session = GetQueue().OpenSession();
                    session.Enqueue(data);
                    // The entry is committed only by Flush, which has to happen before the session
                    // is disposed.
                    session.Flush();
                }
            }
            catch (Exception e)
            {
                Log.Logger.Warning($"User log not queued for syslog: {e.Message}");
            }
        }

        public async Task SendEmailAsync(string email, string subject, string htmlMessage)
        {
            var config = await _elasticIdentityOptionsStore.GetAsync().ConfigureAwait(false);
            // Missing options or SMTP settings throw. SMTP being disabled returns quietly without
            // sending.
            if (config == null || config.Smtp == null)
            {
                throw new Exception("Missing argument");
            }

            if (!config.Smtp.Enable)
            {
                return;
            }

            using var client = CreateSmtpClient(config);
            using var message = new MailMessage
            {
                From = new MailAddress(config.Smtp.FromAddress),
                IsBodyHtml = true,
                Subject = subject,
                Body = htmlMessage
            };
            message.To.Add(email);

            try
            {
                await client.SendMailAsync(message).ConfigureAwait(false);
            }
            catch (SmtpException ex)
            {
                // Logged with a null user and then rethrown as a plain Exception that keeps only
                // the message. Failures other than SmtpException pass through unlogged.
                await AddUserLog(null, null, ElasticUserHistoryType.Diagnostics, "ERROR", $"Email to {email}: {ex.Message}", AuditorAddonEnabled()).ConfigureAwait(false);
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Sends the same message to each recipient in turn; "#reportName#" in the subject and body
        /// becomes the report's file name. The first failure is logged and ends the sending.
        /// </summary>
        public async Task SendEmailWithAttachmentAsync(ElasticIdentityOptions config, List<string> recipientEmails, string subject, string htmlMessage, Stream? fileContent, LogReportExport reportPreview)
        {
            if (config == null || config.Smtp == null)
            {
                throw new Exception("Missing argument");
            }

            if (!config.Smtp.Enable)
            {
                return;
            }

            using var client = CreateSmtpClient(config);
            using var message = new MailMessage
            {
                From = new MailAddress(config.Smtp.FromAddress),
                IsBodyHtml = true,
                Subject = subject.Replace("#reportName#", reportPreview.FileName),
                Body = htmlMessage.Replace("#reportName#", reportPreview.FileName)
            };

            // One attachment is shared by every recipient's send.
            if (fileContent != null)
            {
                message.Attachments.Add(new Attachment(fileContent, reportPreview.ContentType) { Name = reportPreview.FileName });
            }

            foreach (var recipientEmail in recipientEmails)
            {
                try
                {
                    // The same message is reused, so clearing To makes each send go to exactly one
                    // recipient.
                    message.To.Clear();
                    message.To.Add(recipientEmail);
                    // Each send reads the stream to its end, so it is rewound first. A stream that
                    // cannot seek throws here.
                    fileContent?.Seek(0, SeekOrigin.Begin);
                    await client.SendMailAsync(message).ConfigureAwait(false);
                }
                catch (SmtpException ex)
                {
                    // Recipients before the failing one have already received the mail. Those
                    // after it receive nothing.
                    await AddUserLog(null, null, ElasticUserHistoryType.Diagnostics, "ERROR", $"Email to {recipientEmail}: {ex.Message}", AuditorAddonEnabled()).ConfigureAwait(false);
                    throw new Exception(ex.Message);
                }
            }
        }

        /// <summary>
        /// Opens the queue on first use, in the data folder, and keeps it open for the life of the
        /// service.
        /// </summary>
        public IPersistentQueue GetQueue()
        {
            lock (_queueLock)
            {
                if (_queue == null)
                {
                    // For example, DataPath "D:\data" gives
                    // "D:\data\Evritor\Reviewer\SyslogQueue".
                    var path = Path.Combine(_dataConfiguration.DataPath, "Evritor", "Reviewer", "SyslogQueue");
                    // Waits up to 30 seconds for the folder lock to be free, and throws if it is
                    // still held.
                    _queue = PersistentQueue.WaitFor(path, TimeSpan.FromSeconds(30));
                }

                return _queue;
            }
        }

        public void Dispose()
        {
            lock (_queueLock)
            {
                _queue?.Dispose();
                // Clearing the field lets a later GetQueue call open the queue again.
                _queue = null;
            }
        }

        private static SmtpClient CreateSmtpClient(ElasticIdentityOptions config)
        {
            var client = new SmtpClient(config.Smtp.Host, config.Smtp.Port)
            {
                EnableSsl = config.Smtp.SecureConnection,
                UseDefaultCredentials = config.Smtp.Authentication,
            };

            // Credentials are set after UseDefaultCredentials. Setting UseDefaultCredentials later
            // would replace them.
            if (config.Smtp.Authentication)
            {
                client.Credentials = new NetworkCredential(config.Smtp.Login, Utils.Decrypt(config.Smtp.Password, Utils.EncryptDecrypt(Utils.GetConst("kjhgkj"))));
            }

            return client;
        }

        private static bool AuditorAddonEnabled()
        {
            // Null features or no matching code give false.
            return NextGen.LicenseManager.Api.Services.Brick.Features?.Any(x => x.Code == ReviewerFeatures.AuditorAddon) == true;
        }
    }
}
