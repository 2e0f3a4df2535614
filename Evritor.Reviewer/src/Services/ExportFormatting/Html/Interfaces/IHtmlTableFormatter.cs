/*
 * Declares builders of HTML table output for chart exports, scheduled-report summaries and message
 * tables, log reports, cursor statistics, audit logs and channel lists. Each builder returns its
 * output as a list of strings.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Evritor.Reviewer.Domain.Exports;

namespace Evritor.Reviewer.Services.ExportFormatting.Html.Interfaces
{
    public interface IHtmlTableFormatter
    {
        List<string> GenerateTablePages(ChartExportDefinition exportDefinition, List<MessageIndicator> messageIndicators);
        List<string> GenerateScheduledReportSummary(ScheduledReportDefinition exportDefinition);
        List<string> GenerateScheduledReportMessageTable(ScheduledReportDefinition exportDefinition);
        List<string> GenerateLogReportTablePages(LogReportDefinition exportDefinition, AspNetCore.Identity.ElasticSearch.ElasticUserHistoryResponse logs);
        /// <summary>
        /// Only the cursor statistics builder and the audit log builder are asynchronous; the
        /// others return their lists directly.
        /// </summary>
        Task<List<string>> CreateCursorStatsInfoTablePage(ChartExportDefinition exportDefinition);
        Task<List<string>> CreateAuditLogTablePages(ChartExportDefinition exportDefinition, List<AspNetCore.Identity.ElasticSearch.ElasticUserHistory> auditLogs);
        List<string> GenerateChannelListTablePages(ChannelListExportDefinition channelListExportDefinition);
    }
}
