/*
 * Sends email through SMTP settings kept in the Elasticsearch identity options. The synchronous
 * Send overloads split messages into one call per To address and block on SendEmailAsync.
 * SendEmailAsync loads the options and passes them to the overload that builds and sends an HTML
 * message, and the attachment method sends one report to a list of recipients. If SMTP is
 * disabled, both sending methods return without sending. SMTP failures are logged to the syslog
 * service and rethrown as a plain Exception.
 */
using AspNetCore.Identity.ElasticSearch;
using Castle.Core.Smtp;
using Evritor.Reviewer.Common;
using Evritor.Reviewer.Data;
using Evritor.Reviewer.Domain.Exports;
using Evritor.Reviewer.Services.Interfaces;
using NextGen.LicenseManager.Api.Services;
using Brick = NextGen.LicenseManager.Api.Services.Brick;
using System.Net.Mail;

namespace Evritor.Reviewer.Api.Hosting.Email;
public class EmailSender : IReviewerMailSender, IEmailSender
{
    private readonly ElasticIdentityOptionsStore<ReviewerUser, ReviewerRole> _elasticIdentityOptionsStore;
    private readonly ISyslogService _syslogService;


    public EmailSender(
        ElasticIdentityOptionsStore<ReviewerUser, ReviewerRole> elasticIdentityOptionsStore,
        ISyslogService syslogService)
    {
        _elasticIdentityOptionsStore = elasticIdentityOptionsStore;
        _syslogService = syslogService;
    }

    public void Send(string from, string to, string subject, string messageText)
    {
        // The from argument is ignored, because the sender comes from the configured FromAddress;
        // RunSync blocks the caller until the async send finishes.
        AsyncUtil.RunSync(async () => await SendEmailAsync(to, subject, messageText).ConfigureAwait(false));
    }

    public void Send(MailMessage message)
    {
        if (message != null)
        {
            // Each To address gets its own send with the same subject and body; CC, BCC and
            // attachments are not carried over, and From must be set.
            foreach (var recepient in message.To)
            {
                Send(message.From.Address, recepient.Address, message.Subject, message.Body);
            }
        }
    }

    public void Send(IEnumerable<MailMessage> messages)
    {
        // A null sequence sends nothing; messages go out in order, and the first failure stops the
        // rest.
        if (messages != null)
        {
            foreach (var message in messages)
            {
                Send(message);
            }
        }
    }

    public async Task SendEmailAsync(string email, string subject, string htmlMessage)
    {
        var config = await _elasticIdentityOptionsStore.GetAsync().ConfigureAwait(false);

        await SendEmailAsync(config, email, subject, htmlMessage).ConfigureAwait(false);
    }

    public async Task SendEmailAsync(AspNetCore.Identity.ElasticSearch.ElasticIdentityOptions config, string email, string subject, string htmlMessage)
    {
        // Missing options throw, while options with SMTP disabled fall through so that nothing is
        // sent.
        if (config == null || config.Smtp == null)
        {
            throw new Exception("Missing argument");
        }

        if (config.Smtp.Enable)
        {
            var client = new SmtpClient(config.Smtp.Host, config.Smtp.Port)
            {
                EnableSsl = config.Smtp.SecureConnection,
                UseDefaultCredentials = config.Smtp.Authentication,
            };

            // Credentials are necessary if the server requires the client
            // to authenticate before it will send email on the client's behalf.
            if (config.Smtp.Authentication)
            {
                // Credentials are assigned after the initializer so the configured login replaces
                // the defaults installed by UseDefaultCredentials; the stored password is first
                // decrypted with a key built by the Utils helpers.
                client.Credentials = new System.Net.NetworkCredential(config.Smtp.Login, Utils.Decrypt(config.Smtp.Password, Utils.EncryptDecrypt(Utils.GetConst("kjhgkj"))));
            }

            var message = new MailMessage
            {
                From = new MailAddress(config.Smtp.FromAddress)
            };

            message.IsBodyHtml = true;

            message.To.Add(email);

            message.Subject = subject;
            message.Body = htmlMessage;

            try
            {
                client.Send(message);
            }
            catch (SmtpException ex)
            {
                // The null-conditional makes a missing feature list count as false, so canLog is
                // true only when the auditor add-on is present.
                var canLog = Brick.Features?.Any(x => x.Code == ReviewerFeatures.AuditorAddon) == true;
                await _syslogService.AddUserLog(null, null, ElasticUserHistoryType.Diagnostics, "ERROR", $"Email to {email}: {ex.Message}", auditorAddonEnabled: canLog);

                // Callers receive a plain Exception holding just the SMTP message, after the
                // failure has been logged with the recipient address.
                throw new Exception(ex.Message);
            }
        }
    }

    public async Task SendEmailWithAttachmentAsync(AspNetCore.Identity.ElasticSearch.ElasticIdentityOptions config, List<string> recipientEmails, string subject, string htmlMessage, Stream fileContent, LogReportExport reportPreview)
    {
        if (config == null || config.Smtp == null)
        {
            throw new Exception("Missing argument");
        }

        if (config.Smtp.Enable)
        {
            var client = new SmtpClient(config.Smtp.Host, config.Smtp.Port)
            {
                EnableSsl = config.Smtp.SecureConnection,
                UseDefaultCredentials = config.Smtp.Authentication,
            };

            // Credentials are necessary if the server requires the client
            // to authenticate before it will send email on the client's behalf.
            if (config.Smtp.Authentication)
            {
                client.Credentials = new System.Net.NetworkCredential(config.Smtp.Login, Utils.Decrypt(config.Smtp.Password, Utils.EncryptDecrypt(Utils.GetConst("kjhgkj"))));
            }

            var message = new MailMessage
            {
                From = new MailAddress(config.Smtp.FromAddress)
            };

            message.IsBodyHtml = true;

            // Every #reportName# placeholder in the subject and body is replaced with the report's
            // file name.
            message.Subject = subject.Replace("#reportName#", reportPreview.FileName);
            message.Body = htmlMessage.Replace("#reportName#", reportPreview.FileName);

            var att = new Attachment(fileContent, reportPreview.ContentType);
            att.Name = reportPreview.FileName;
            var fileName = att.ContentDisposition;

            message.Attachments.Add(att);

            foreach (var recipientEmail in recipientEmails)
            {
                try
                {
                    // The same message object is reused, and clearing To before each send keeps
                    // every copy addressed to one recipient. A failure throws after logging, so
                    // later recipients are skipped while earlier ones have already been sent.
                    message.To.Clear();
                    message.To.Add(recipientEmail);
                    client.Send(message);
                }
                catch (SmtpException ex)
                {
                    var canLog = Brick.Features?.Any(x => x.Code == ReviewerFeatures.AuditorAddon) == true;
                    await _syslogService.AddUserLog(null, null, ElasticUserHistoryType.Diagnostics, "ERROR", $"Email to {recipientEmail}: {ex.Message}", auditorAddonEnabled: canLog);

                    throw new Exception(ex.Message);
                }
            }
        }
    }
}
