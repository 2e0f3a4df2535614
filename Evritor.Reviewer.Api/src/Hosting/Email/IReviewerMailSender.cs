/*
 * Extends Castle's IEmailSender with async HTML mail. Mail can be sent with or without explicit
 * ElasticIdentityOptions, or to several recipients with a stream attachment and a LogReportExport.
 */
using AspNetCore.Identity.ElasticSearch;
using Castle.Core.Smtp;
using Evritor.Reviewer.Domain.Exports;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Evritor.Reviewer.Api.Hosting.Email
{
    public interface IReviewerMailSender :IEmailSender
    {
        Task SendEmailAsync(ElasticIdentityOptions config, string email, string subject, string htmlMessage);

        Task SendEmailWithAttachmentAsync(ElasticIdentityOptions config, List<string> recipientEmails, string subject,
            string htmlMessage, Stream fileContent, LogReportExport reportPreview);

        Task SendEmailAsync(string email, string subject, string htmlMessage);
    }
}
