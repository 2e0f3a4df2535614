/*
 * Declares printing and report generation for group samples: print options, preview, download,
 * print, log and scheduled reports, and print-entry queries by group, batch and time range.
 * Preview, download and print each come in a plain form and a WithAuditLogs form that also takes
 * the user. Each of these group-sample calls takes a second GroupSample named for the table of
 * values.
 */
using AspNetCore.Identity.ElasticSearch;
using Evritor.Reviewer.Domain;
using Evritor.Reviewer.Domain.Channels;
using Evritor.Reviewer.Domain.Exports;
using Evritor.Reviewer.Domain.GroupSamples;
using Evritor.Reviewer.Domain.Queries;
using SyslogNet.Client;

namespace Evritor.Reviewer.Services.Interfaces
{
    public interface IPrinting
    {
        Task<PrintOptions> GetPrintOptions(PrintOptionsQuery query, Data.ReviewerUser user);
        Task SetPrintHeaderImage(PrintHeaderImage userImage);
        Task<PrintPreview> PrintPreviewGroupSampleWithAuditLogs(GroupSample groupSample, GroupSample groupSampleForTableOfValues, GroupSamplePrintQuery query, Data.ReviewerUser user);
        Task<PrintPreview> PrintPreviewGroupSample(GroupSample groupSample, GroupSample groupSampleForTableOfValues, GroupSamplePrintQuery query);
        Task<GroupSampleExport> PrintDownloadGroupSampleWithAuditLogs(GroupSample groupSample, GroupSample groupSampleForTableOfValues, GroupSamplePrintQuery query, Data.ReviewerUser user);
        Task<GroupSampleExport> PrintDownloadGroupSample(GroupSample groupSample, GroupSample groupSampleForTableOfValues, GroupSamplePrintQuery query);
        Task<LogReportExport> GenerateLogReport(ElasticUserHistoryResponse logs, PageableQuery query);
        Task<LogReportExport> GenerateScheduledReport(ScheduledReport reportConfig, Data.ReviewerUser user);
        Task<bool> PrintGroupSampleWithAuditLogs(GroupSample groupSample, GroupSample groupSampleForTableOfValues, GroupSamplePrintQuery query, Data.ReviewerUser user);
        Task<bool> PrintGroupSample(GroupSample groupSample, GroupSample groupSampleForTableOfValues, GroupSamplePrintQuery query);
        Task PrintCompletedBatches(List<string> completedBatches);
        Task SetPrintOptions(PrintOptions printOptions);
        Task CreateOrUpdateExistingDefaultPrintOptionsIfOutOfDate();
        Task<List<PrintEntry>> GetPrintEntriesByGroupId(string groupId, DateTime start, DateTime end);
        Task<List<PrintEntry>> GetPrintEntriesByGroupIdAndBatchId(string groupId, List<string> batchIdList, DateTime start, DateTime end);
        /// <summary>
        /// Unlike the other two entry queries, this takes a group start time besides the start and
        /// end of the range.
        /// </summary>
        Task<List<PrintEntry>> GetPrintEntriesByBatchId(string groupId, DateTime groupStart, DateTime start, DateTime end);
        /// <summary>
        /// Reprint takes a stored file location together with the group id.
        /// </summary>
        Task Reprint(string fileLocation, string groupId);
        /// <summary>
        /// Returns the ElasticSearch data-model PrintEntry, fully qualified, rather than the
        /// unqualified PrintEntry used by the other queries.
        /// </summary>
        Task<IReadOnlyCollection<Evritor.Reviewer.Data.ElasticSearch.DataModels.PrintEntry>> GetPrintEntryById(string groupId, string batchId);
        Task<List<Printer>> GetPrinterList(string uId);
        Task UpdateInstrumentName(string macAddress, string instrumentName);

    }
}
