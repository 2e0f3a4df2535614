/*
 * Turns export definitions into PDF files. Each public method asks the injected HTML formatter for
 * markup, passes it to the private converter with the definition's paper size, and wraps the bytes
 * in an export object with a PDF content type. File names come from the definition, the current
 * local time, or both. Each conversion builds a new HiQPdf Chromium converter licensed from
 * configuration, so no converter state is shared between calls. Pages are landscape unless a
 * caller asks otherwise; only the channel list asks for portrait.
 */
using Evritor.Reviewer.Domain.Exports;
using Evritor.Reviewer.Domain;
using Evritor.Reviewer.Services.Interfaces;
using Evritor.Reviewer.Services.ExportFormatting.Html.Interfaces;
using Evritor.Reviewer.Services.ExportFormatting.Interfaces;
using Evritor.Reviewer.Common;
using Evritor.Reviewer.Domain.Enumerations;
using HiQPdf.Chromium;
using Serilog;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace Evritor.Reviewer.Services.ExportFormatting
{
	/// <summary>
	/// Translations go to the base constructor only; no method in this class reads them.
	/// </summary>
	public class PdfFormatter : ExportFormatter, IPdfFormatter
	{
		private readonly IHtmlFormatter _htmlFormatter;
		private readonly IConfiguration _configuration;

		public PdfFormatter(IHtmlFormatter htmlFormatter, IConfiguration configuration, ITranslations translations) : base(translations)
		{
			_htmlFormatter = htmlFormatter;
			_configuration = configuration;
		}

		public async Task<Domain.GroupSamples.GroupSampleExport> CreateExport(ChartExportDefinition exportDefinition)
		{
			if (exportDefinition is null)
			{
				throw new ArgumentNullException("Missing argument");
			}

			// Null stands in for the audit logs that the overload below supplies, and the file
			// name here is fixed rather than derived.
			var html = await _htmlFormatter.CreateHtml(exportDefinition, null).ConfigureAwait(false);

			var fileBytes = await ConvertHtmlToPdf(html, exportDefinition.PaperSize);

			var export = new Domain.GroupSamples.GroupSampleExport();
			export.Content = fileBytes;
			export.ContentType = "application/pdf";
			export.FileName = "group-sample.pdf";
			return export;
		}

		public async Task<Domain.GroupSamples.GroupSampleExport> CreateExport(ChartExportDefinition exportDefinition, List<AspNetCore.Identity.ElasticSearch.ElasticUserHistory> auditLogs)
		{
			if (exportDefinition is null)
			{
				throw new ArgumentNullException("Missing argument");
			}

			var html = await _htmlFormatter.CreateHtml(exportDefinition, auditLogs).ConfigureAwait(false);
			var fileBytes = await ConvertHtmlToPdf(html, exportDefinition.PaperSize);
			var export = new Domain.GroupSamples.GroupSampleExport();
			export.Content = fileBytes;
			export.ContentType = "application/pdf";
			// Start is written as a 14-digit year-to-second stamp. Group and Group.Instrument must
			// be non-null, or these reads throw before any name is built.
			export.FileName = Utils.NormalizePath($"{exportDefinition.Group.Instrument.InstrumentName}_{exportDefinition.Group.Instrument.MacAddress}_{exportDefinition.Group.GroupName}_{exportDefinition.Start.ToString("yyyyMMddHHmmss")}.pdf");
			return export;
		}

		public async Task<LogReportExport> CreateAuditLogExport(LogReportDefinition logReportDefinition, AspNetCore.Identity.ElasticSearch.ElasticUserHistoryResponse logs)
		{
			if (logReportDefinition is null)
			{
				throw new ArgumentNullException("Missing argument");
			}

			var html = await _htmlFormatter.CreateLogReportHtml(logReportDefinition, logs).ConfigureAwait(false);

			var fileBytes = await ConvertHtmlToPdf(html, logReportDefinition.PaperSize);

			var export = new LogReportExport();
			export.Content = fileBytes;
			export.ContentType = "application/pdf";
			// Uses local time with the invariant culture, so the thread culture cannot change the
			// date text in the name.
			export.FileName = Utils.NormalizePath("audit_log_export_" + DateTime.Now.ToString(GlobalDateFormats.ShortDateFormat, CultureInfo.InvariantCulture) + ".pdf");
			return export;
		}

		public async Task<LogReportExport> CreateScheduledReportExport(ScheduledReportDefinition scheduledReportDefinition)
		{
			if (scheduledReportDefinition is null)
			{
				throw new ArgumentNullException("Missing argument");
			}
			
			string html;

			// Both stamps are taken before the try block, so the success and failure paths produce
			// the same file name.
			var shortDate = DateTime.Now.ToString(GlobalDateFormats.ShortDateFormat, CultureInfo.InvariantCulture);
			var timeStamp = DateTime.Now.ToString(GlobalDateFormats.TimesFormatShortWithAMPM, CultureInfo.InvariantCulture);
			try
			{
				html = await _htmlFormatter.CreateScheduledReportHtml(scheduledReportDefinition).ConfigureAwait(false);

				var fileBytes = await ConvertHtmlToPdf(html, scheduledReportDefinition.PaperSize);

				var export = new LogReportExport();
				export.Content = fileBytes;
				export.ContentType = "application/pdf";
				export.FileName = Utils.NormalizePath($"{scheduledReportDefinition.ReportConfig.GroupName}_{scheduledReportDefinition.ReportConfig.Name}_{shortDate}_{timeStamp}.pdf");

				return export;
			}
			catch (Exception)
			{
				// Any exception from building or converting the report lands here, whatever its
				// cause, and the caller gets a failure PDF instead. If this second conversion also
				// throws, that exception propagates.
				var failureHTML = await _htmlFormatter.GenerateScheduledReportTooManyDataPointsFailurePdf(scheduledReportDefinition).ConfigureAwait(false);

				var fileBytes = await ConvertHtmlToPdf(failureHTML, scheduledReportDefinition.PaperSize);

				var export = new LogReportExport();
				export.Content = fileBytes;
				export.ContentType = "application/pdf";
				export.FileName = Utils.NormalizePath($"{scheduledReportDefinition.ReportConfig.GroupName}_{scheduledReportDefinition.ReportConfig.Name}_{shortDate}_{timeStamp}.pdf");

				return export;
			}
		}

		public async Task<Domain.GroupSamples.GroupSampleExport> CreateFailedPdfExport(string failureHTML)
		{
			// Always A4 and landscape. Only Content is set, so ContentType and FileName keep their
			// default values.
			var fileBytes = await ConvertHtmlToPdf(failureHTML, PaperSize.A4);
			return new Domain.GroupSamples.GroupSampleExport
			{
				Content = fileBytes,
			};
		}


		public async Task<LogReportExport> CreateExportChannelsList(ChannelListExportDefinition channelListExportDefinition)
		{
			// Unlike the other public methods, this one has no null guard. A null definition fails
			// no later than the PaperSize read below.
			var html = await _htmlFormatter.CreateExportChannelsList(channelListExportDefinition).ConfigureAwait(false);

			var fileBytes = await ConvertHtmlToPdf(html, channelListExportDefinition.PaperSize, PdfPageOrientation.Portrait);

			var export = new LogReportExport();
			export.Content = fileBytes;
			export.ContentType = "application/pdf";
			export.FileName = Utils.NormalizePath(channelListExportDefinition.Group.GroupName + "_channel_list_export_" + DateTime.Now.ToString(GlobalDateFormats.ShortDateFormat, CultureInfo.InvariantCulture) + ".pdf");
			return export;
		}

		private async Task<byte[]> ConvertHtmlToPdf(string html, PaperSize paperSize, PdfPageOrientation pdfPageOrientation = PdfPageOrientation.Landscape)
		{
			// Define a dictionary to map paper sizes to their corresponding HiQPdf page size
			var paperSizes = new Dictionary<PaperSize, PdfPageSize>()
			{
				{ PaperSize.A4, PdfPageSize.A4 },
				{ PaperSize.A3, PdfPageSize.A3 },
				{ PaperSize.Letter, PdfPageSize.Letter },
				{ PaperSize.Ledger, PdfPageSize.Ledger },
			};

			var htmlToPdfConverter = new HtmlToPdf();
			htmlToPdfConverter.SerialNumber = _configuration.PdfConverterLicenseKey;
			// Any PaperSize outside the four mapped values throws KeyNotFoundException here,
			// before any conversion is attempted.
			htmlToPdfConverter.Document.PageSize = paperSizes[paperSize];
			// The left margin is twice the width of the other three.
			htmlToPdfConverter.Document.Margins.Left = 10;
			htmlToPdfConverter.Document.Margins.Right = 5;
			htmlToPdfConverter.Document.Margins.Top = 5;
			htmlToPdfConverter.Document.Margins.Bottom = 5;
			htmlToPdfConverter.Document.PageOrientation = pdfPageOrientation;
			// Keeps the page at the size chosen above instead of letting the converter widen it to
			// fit the content.
			htmlToPdfConverter.Document.AutoResizePdfPageWidth = false;

			byte[] fileBytes = null;
			// Conversion failures are logged and then rethrown to the caller.
			try
			{
				// This call is synchronous. The method contains no await, so the whole conversion
				// runs on the caller's thread before the task completes.
				fileBytes = htmlToPdfConverter.ConvertHtmlToMemory(html, null);
			}
			catch (Exception ex)
			{
				// Only the message is logged. The bare throw then rethrows with the original stack
				// trace, so callers such as the scheduled report fallback still see the failure.
				Log.Logger.Error("Generating pdf fails: " + ex.Message);
				throw;
			}

			return fileBytes;
		}
	}
}
