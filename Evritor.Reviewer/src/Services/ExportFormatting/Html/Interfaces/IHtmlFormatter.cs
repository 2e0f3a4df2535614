/*
 * Declares asynchronous builders that each return an HTML document as a string. They cover chart
 * exports with audit history, log reports, scheduled reports, a too-many-data-points failure page
 * and channel lists.
 */
using Evritor.Reviewer.Domain.Exports;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Evritor.Reviewer.Services.ExportFormatting.Html.Interfaces
{
    public interface IHtmlFormatter
    {
        /// <summary>
        /// Takes the audit history as a list of entries, whereas CreateLogReportHtml takes a whole
        /// history response.
        /// </summary>
        Task<string> CreateHtml(ChartExportDefinition exportDefinition, List<AspNetCore.Identity.ElasticSearch.ElasticUserHistory> auditLogs);
        Task<string> CreateLogReportHtml(LogReportDefinition logReportDefinition, AspNetCore.Identity.ElasticSearch.ElasticUserHistoryResponse logs);
        Task<string> CreateScheduledReportHtml(ScheduledReportDefinition scheduledReportDefinition);
        Task<string> GenerateScheduledReportTooManyDataPointsFailurePdf(ScheduledReportDefinition scheduledReportDefinition);
        Task<string> CreateExportChannelsList(ChannelListExportDefinition channelListExportDefinition);
    }
}
