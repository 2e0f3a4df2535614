/*
 * Declares the export operations callers use: CSV exports of group samples and scheduled reports,
 * and group sample exports with audit logs. It also covers a failure export built from HTML, HTML
 * renderings of group samples, audit logs and scheduled reports, and a channel list export.
 */
using Evritor.Reviewer.Domain.GroupSamples;
using Evritor.Reviewer.Domain.Exports;
using System.Threading.Tasks;

namespace Evritor.Reviewer.Services.Interfaces
{
    public interface IExports
    {
        Task<GroupSampleExport> ExportGroupSampleToCsv(ExportDefinition exportDefinition);
        Task<LogReportExport> ExportScheduledReportToCsv(ScheduledReportDefinition scheduledReportDefinition);
        Task<GroupSampleExport> ExportGroupSample(ChartExportDefinition exportDefinition, System.Collections.Generic.List<AspNetCore.Identity.ElasticSearch.ElasticUserHistory> auditLogs);
        Task<GroupSampleExport> ExportFaildPEOBGroupSample(string failureHTML);
        Task<string> ExportGroupSampleAsHtml(ChartExportDefinition exportDefinition);
        Task<string> ExportGroupSampleAsHtml(ChartExportDefinition exportDefinition, System.Collections.Generic.List<AspNetCore.Identity.ElasticSearch.ElasticUserHistory> auditLogs);
        Task<LogReportExport> ExportAuditLogAsHtml(LogReportDefinition exportDefinition, AspNetCore.Identity.ElasticSearch.ElasticUserHistoryResponse logs);
        Task<LogReportExport> ExportScheduledReportAsHtml(ScheduledReportDefinition scheduledReportDefinition);
        /// <summary>
        /// Unlike the other operations, this takes a group id, a point-properties flag and a user
        /// instead of a prepared definition.
        /// </summary>
        Task<LogReportExport> ExportChannelsList(string groupId, bool usePointProperties, Data.ReviewerUser user);
    }
}
