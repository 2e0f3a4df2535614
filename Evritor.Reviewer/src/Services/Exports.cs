/*
 * Produces exports by handing export definitions to one of three injected formatters: CSV, PDF or
 * HTML. Most methods simply await a formatter and return its result unchanged.
 * ExportScheduledReportToCsv repackages the CSV result as a LogReportExport. ExportChannelsList
 * builds its own definition from a group id and user before calling the PDF formatter. The three
 * formatters are the only state held.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using AspNetCore.Identity.ElasticSearch;
using Evritor.Reviewer.Data;
using Evritor.Reviewer.Domain.Enumerations;
using Evritor.Reviewer.Domain.Exports;
using Evritor.Reviewer.Domain.GroupSamples;
using Evritor.Reviewer.Services.ExportFormatting.Html.Interfaces;
using Evritor.Reviewer.Services.ExportFormatting.Interfaces;
using Evritor.Reviewer.Services.Interfaces;
using Serilog;

namespace Evritor.Reviewer.Services
{
    /// <summary>
    /// Service to Export data.
    /// </summary>
    public class Exports : IExports
    {
        /// <summary>
        /// Formatters are set once in the constructor and shared by every export method.
        /// </summary>
        private readonly ICsvFormatter _csvFormatter;
        private readonly IPdfFormatter _pdfFormatter;
        private readonly IHtmlFormatter _htmlFormatter;

        public Exports(ICsvFormatter csvFormatter, IPdfFormatter pdfFormatter, IHtmlFormatter htmlFormatter)
        {
            _csvFormatter = csvFormatter;
            _pdfFormatter = pdfFormatter;
            _htmlFormatter = htmlFormatter;
        }

        /// <inheritdoc />
        public async Task<GroupSampleExport> ExportGroupSampleToCsv(ExportDefinition exportDefinition)
        {
            var results = await _csvFormatter.CreateExport(exportDefinition).ConfigureAwait(false);
            return results;
        }

        /// <inheritdoc />
        public async Task<LogReportExport> ExportScheduledReportToCsv(ScheduledReportDefinition scheduledReportDefinition)
        {
            var results = await _csvFormatter.CreateScheduledReportAsCsv(scheduledReportDefinition)
                .ConfigureAwait(false);

            // Copies the file name, content type and content from the CSV result into the
            // LogReportExport type this method returns.
            var response = new LogReportExport()
            {
                FileName = results.FileName,
                ContentType = results.ContentType,
                Content = results.Content
            };

            return response;
        }

        /// <inheritdoc />
        public async Task<GroupSampleExport> ExportGroupSample(ChartExportDefinition exportDefinition,
            List<ElasticUserHistory> auditLogs)
        {
            // The audit logs are handed to the PDF formatter along with the chart definition.
            var results = await _pdfFormatter.CreateExport(exportDefinition, auditLogs).ConfigureAwait(false);
            return results;
        }

        /// <inheritdoc />
        public async Task<GroupSampleExport> ExportFaildPEOBGroupSample(string failureHTML)
        {
            // The failure HTML is passed straight to the PDF formatter's failed-export path.
            var results = await _pdfFormatter.CreateFailedPdfExport(failureHTML).ConfigureAwait(false);
            return results;
        }

        /// <inheritdoc />
        public async Task<LogReportExport> ExportChannelsList(string groupId, bool usePointProperties,
            ReviewerUser user)
        {
            // Channel list settings are fixed here: A4 paper, no header image, the user's name as
            // the authorising user, and the current browser language, or "en" when that is null. A
            // null user throws before anything is formatted.
            var exportDefinition = new ChannelListExportDefinition()
            {
                GroupId = groupId,
                UsePointProperties = usePointProperties,
                PrintAuthorisingUser = user.UserName,
                PaperSize = PaperSize.A4,
                HeaderImage = null,
                Language = BrowserLanguage.CurrentBrowserLanguage ?? "en"
            };

            var results = await _pdfFormatter.CreateExportChannelsList(exportDefinition).ConfigureAwait(false);
            return results;
        }

        /// <inheritdoc />
        public async Task<string> ExportGroupSampleAsHtml(ChartExportDefinition exportDefinition)
        {
            // This overload passes null for the audit logs, so the HTML is created without them.
            var results = await _htmlFormatter.CreateHtml(exportDefinition, null).ConfigureAwait(false);
            return results;
        }

        /// <inheritdoc />
        public async Task<string> ExportGroupSampleAsHtml(ChartExportDefinition exportDefinition,
            List<ElasticUserHistory> auditLogs)
        {
            var results = await _htmlFormatter.CreateHtml(exportDefinition, auditLogs).ConfigureAwait(false);
            return results;
        }

        /// <inheritdoc />
        public async Task<LogReportExport> ExportAuditLogAsHtml(LogReportDefinition logReportDefinition,
            ElasticUserHistoryResponse logs)
        {
            // Produced by the PDF formatter from the report definition and the fetched logs.
            var results = await _pdfFormatter.CreateAuditLogExport(logReportDefinition, logs).ConfigureAwait(false);
            return results;
        }

        /// <inheritdoc />
        public async Task<LogReportExport> ExportScheduledReportAsHtml(
            ScheduledReportDefinition scheduledReportDefinition)
        {
            // Also goes through the PDF formatter, using the scheduled report definition alone.
            var results = await _pdfFormatter.CreateScheduledReportExport(scheduledReportDefinition).ConfigureAwait(false);
            return results;
        }
    }
}
