/*
 * Declares logging and mail operations: reading the syslog configuration, testing a configuration
 * with a message, and writing a log entry with a Severity, with or without explicitly passed
 * settings. It also records user actions, sends email with or without an attachment, and exposes a
 * persistent disk queue.
 */
using AspNetCore.Identity.ElasticSearch;
using Evritor.Reviewer.Services.Scheduler.Data;
using Microsoft.AspNetCore.Http;
using SyslogNet.Client;
using Task = System.Threading.Tasks.Task;
using Evritor.Reviewer.Domain.Exports;

namespace Evritor.Reviewer.Services.Interfaces
{
    public interface ISyslogService
    {
        Task<Evritor.Reviewer.Data.ElasticSearch.DataModels.SyslogConfig> GetConfig();
        Task<Evritor.Reviewer.Data.ElasticSearch.DataModels.SyslogConfig> Test(Evritor.Reviewer.Data.ElasticSearch.DataModels.SyslogConfig settings, string message);
        Task TestEmail(string email, string title);

        Task<bool> WriteLog(string message, Severity severity);

        Task<bool> WriteLog(Evritor.Reviewer.Data.ElasticSearch.DataModels.SyslogConfig settings, string message, Severity severity);

        /// <summary>
        /// Records a user action from the user, HTTP context, history type, result and description;
        /// reasonDiff is the only optional parameter.
        /// </summary>
        Task AddUserLog(Data.ReviewerUser user, HttpContext httpContext, ElasticUserHistoryType type, string result, string description, bool auditorAddonEnabled, string reasonDiff = "");

        Task SendEmailAsync(string email, string subject, string htmlMessage);
        Task SendEmailWithAttachmentAsync(ElasticIdentityOptions config, List<string> recipientEmails, string subject, string htmlMessage, Stream? fileContent, LogReportExport reportPreview);

        DiskQueue.IPersistentQueue GetQueue();
    }
}
