/*
 * Declares PDF exports. Chart exports, with or without audit logs, and a failure document built
 * from given HTML yield a group sample export. Audit log reports, scheduled reports and channel
 * lists yield a log report export.
 */
using Evritor.Reviewer.Domain.GroupSamples;
using Evritor.Reviewer.Domain.Exports;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Evritor.Reviewer.Services.ExportFormatting.Interfaces
{
    public interface IPdfFormatter
    {
        Task<GroupSampleExport> CreateExport(ChartExportDefinition exportDefinition);
        Task<GroupSampleExport> CreateExport(ChartExportDefinition exportDefinition, List<AspNetCore.Identity.ElasticSearch.ElasticUserHistory> auditLogs);
        /// <summary>
        /// Takes ready-made HTML rather than a definition.
        /// </summary>
        Task<GroupSampleExport> CreateFailedPdfExport(string failureHTML);
        Task<LogReportExport> CreateAuditLogExport(LogReportDefinition logReportDefinition, AspNetCore.Identity.ElasticSearch.ElasticUserHistoryResponse logs);
        Task<LogReportExport> CreateScheduledReportExport(ScheduledReportDefinition scheduledReportDefinition);
        Task<LogReportExport> CreateExportChannelsList(ChannelListExportDefinition channelListExportDefinition);
    }
}
