/*
 * Builds complete HTML documents for exports: chart exports, audit-log reports, scheduled reports,
 * channel lists, and a single-heading page for reports that cannot be produced at the requested
 * sample interval. The chart, log-report and scheduled-report entry points first store their
 * definition on the instance and point Subordinate at this instance. They then run the generation
 * steps, which read that stored definition and call each other through Subordinate. Page bodies
 * come from the injected chart and table formatters. Each body is wrapped in a page template with
 * translated header and footer text and an "n/total" counter, and the joined pages go into the
 * outer document template together with generated print styles. Footer pieces are translated
 * through ITranslations and switched on or off by PrintDetailSettings flags, with "&nbsp;" filling
 * hidden cells.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using AspNetCore.Identity.ElasticSearch;
using Evritor.Reviewer.Common;
using Evritor.Reviewer.Data.Interfaces;
using Evritor.Reviewer.Domain;
using Evritor.Reviewer.Domain.Exports;
using Evritor.Reviewer.Domain.GroupSamples;
using Evritor.Reviewer.Domain.Queries;
using Evritor.Reviewer.Services.Enumerations;
using Evritor.Reviewer.Services.ExportFormatting.Html.Interfaces;
using Evritor.Reviewer.Services.ExportFormatting.Html.Models;
using Evritor.Reviewer.Services.ExportFormatting.Html.Templates;
using Evritor.Reviewer.Services.Interfaces;
using NextGen.LicenseManager.Api.Services;
using IConfiguration = Evritor.Reviewer.Services.Interfaces.IConfiguration;

namespace Evritor.Reviewer.Services.ExportFormatting.Html
{
    /// <summary>
    /// Holds per-run state in the definition properties below. A generation method only sees what
    /// the most recent entry point stored, so the Generate and GetFooter methods must run after the
    /// matching Create call has set its definition.
    /// </summary>
    public class HtmlFormatter : ExportFormatter, IHtmlFormatter
    {
        /// <summary>
        /// Fetches the sample data for scheduled reports, one query per run or one per channel.
        /// </summary>
        private IGroupSamples _groupSamples;
        /// <summary>
        /// Looks up groups by id for the channel list. It also has a second call that returns a
        /// custom group with its point properties.
        /// </summary>
        private IGroupData _groupData;
        private readonly ISvgChartFormatter _chartFormatter;
        private readonly ISvgReportChartFormatter _reportChartFormatter;
        private readonly IHtmlTableFormatter _tableFormatter;
        private readonly ITranslations _translations;
        private IConfiguration _configuration;

        /// <summary>
        /// The translations service is handed to the base ExportFormatter as well as kept here, so
        /// both layers translate through the same instance.
        /// </summary>
        public HtmlFormatter(IConfiguration configuration, ISvgChartFormatter chartFormatter, ISvgReportChartFormatter reportChartFormatter,
            IHtmlTableFormatter tableFormatter, ITranslations translations, IGroupSamples  groupSamples, IGroupData groupData) : base(translations)
        {
            _configuration = configuration;
            _chartFormatter = chartFormatter;
            _reportChartFormatter = reportChartFormatter;
            _tableFormatter = tableFormatter;
            _translations = translations;
            _groupSamples = groupSamples;
            _groupData = groupData;
        }

        /// <summary>
        /// Every generation step calls its helpers through this property rather than directly. The
        /// chart, log-report, scheduled-report and failure-page entry points set it to this
        /// instance before generating, and the internal virtual methods reached through it can be
        /// overridden.
        /// </summary>
        internal HtmlFormatter Subordinate { get; set; }

        /// <summary>
        /// Definition read by the chart-export path and by every footer helper (GetFooterStart,
        /// GetChartSpeed, GetFooterSampleInterval and the rest).
        /// </summary>
        internal ChartExportDefinition Definition { get; set; }

        /// <summary>
        /// Definition read by the log-report path, including the title and the log-type list.
        /// </summary>
        internal LogReportDefinition LogReportDefinition { get; set; }

        /// <summary>
        /// Definition read by the scheduled-report path. It also receives the fetched Sample, which
        /// the chart and table formatters then read.
        /// </summary>
        internal ScheduledReportDefinition ScheduledReportDefinition { get; set; }

        /// <summary>
        /// Only assigned from outside. CreateExportChannelsList passes its definition as a
        /// parameter instead of reading this property.
        /// </summary>
        internal ChannelListExportDefinition ChannelListExportDefinition { get; set; }

        /// <summary>
        /// Runs the chart export on the thread pool. Task.Run unwraps the inner Task&lt;string&gt;,
        /// so the caller awaits the finished HTML. Subordinate and Definition must be set before
        /// GenerateHtmlContent runs, because every step below reads them.
        /// </summary>
        public async Task<string> CreateHtml(ChartExportDefinition exportDefinition, List<ElasticUserHistory> auditLogs)
        {
            return await Task.Run(() =>
            {
                Subordinate = this;
                Definition = exportDefinition;
                return Subordinate.GenerateHtmlContent(auditLogs);
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Same pattern as CreateHtml for the log report: store LogReportDefinition, then generate
        /// from the supplied log response.
        /// </summary>
        public async Task<string> CreateLogReportHtml(LogReportDefinition logReportDefinition, ElasticUserHistoryResponse logs)
        {
            return await Task.Run(() =>
            {
                Subordinate = this;
                LogReportDefinition = logReportDefinition;
                return Subordinate.GenerateLogReportHtmlContent(logs);
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Stores the scheduled report definition and generates its pages. The sample data is
        /// fetched inside the generation, not passed in.
        /// </summary>
        public async Task<string> CreateScheduledReportHtml(ScheduledReportDefinition reportDefinition)
        {
            return await Task.Run(() =>
            {
                Subordinate = this;
                ScheduledReportDefinition = reportDefinition;
                return Subordinate.GenerateScheduledReportHtmlContent();
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Produces a one-page document holding only a translated heading. The heading says the
        /// report cannot be made at the requested sample interval. It is wrapped with the same
        /// outer template and the report's page size.
        /// </summary>
        public async Task<string> GenerateScheduledReportTooManyDataPointsFailurePdf(ScheduledReportDefinition reportDefinition)
        {
            return await Task.Run(() =>
            {
                Subordinate = this;
                // The translated text is inserted without HTML encoding, inside an h1 element.
                var content = "<h1> " +
                              _translations.Translate(TranslationKey.CannotProduceReportAtRequestedSampleInterval, reportDefinition.Language) + " </h1>";
                return string.Format(HtmlTemplates.HTMLOuterDocumentTemplate, Subordinate.GenerateStyles(reportDefinition.ContentHeight, reportDefinition.ContentWidth), content);
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Resolves the group first, because the channel table and the title both read
        /// channelListExportDefinition.Group. A null result from the lookup aborts with a generic
        /// exception.
        /// </summary>
        public async Task<string> CreateExportChannelsList(ChannelListExportDefinition channelListExportDefinition)
        {
            var groups = await _groupData.GetGroupsByGroupIdsList(new List<string>() { channelListExportDefinition.GroupId }).ConfigureAwait(false);
            if (groups == null)
            {
                throw new Exception("!!!FAILED!!!");
            }
            if (groups.Count == 0) // Indicates that the group is a custom group
            {
                //We need to re-run the request with extra point properties applied this time as the first request will have stripped out the point properties
                var customGroup = await _groupData.GetCustomGroupWithPointPropertiesForChannelsList(channelListExportDefinition.GroupId).ConfigureAwait(false);
                groups = new List<Group>() { customGroup };
            }
            // Takes the first group found, or the custom group fetched above. The table and title
            // code below dereference this group.
            channelListExportDefinition.Group = groups.FirstOrDefault();

            var content = await GenerateChannelListExportContentPages(channelListExportDefinition).ConfigureAwait(false);
            var width = 280; //Default for pdf export

            // Only the width is fixed. The height still comes from the definition, so a height of
            // 190 gives a page of 190mm by 280mm.
            var styles = GenerateStyles(channelListExportDefinition.ContentHeight, width);

            return string.Format(HtmlTemplates.HTMLOuterDocumentTemplate, styles, content);
        }

        /// <summary>
        /// Assembles the chart export: styles from the definition's page size, then all content
        /// pages, inserted into the outer template's two slots.
        /// </summary>
        internal virtual async Task<string> GenerateHtmlContent(List<ElasticUserHistory> auditLogs)
        {
            var template = HtmlTemplates.HTMLOuterDocumentTemplate;
            var styles = Subordinate.GenerateStyles(Definition.ContentHeight, Definition.ContentWidth);
            var content = await Subordinate.GenerateContentPages(auditLogs).ConfigureAwait(false);

            return string.Format(template, styles, content);
        }

        /// <summary>
        /// Builds the log report pages first and then inserts them, with styles sized from
        /// LogReportDefinition, into the outer template.
        /// </summary>
        internal virtual async Task<string> GenerateLogReportHtmlContent(ElasticUserHistoryResponse logs)
        {
            var content = await Subordinate.GenerateLogReportContentPages(logs).ConfigureAwait(false);
            return string.Format(HtmlTemplates.HTMLOuterDocumentTemplate, Subordinate.GenerateStyles(LogReportDefinition.ContentHeight, LogReportDefinition.ContentWidth), content);
        }

        internal virtual async Task<string> GenerateScheduledReportHtmlContent()
        {
            var content = await Subordinate.GenerateScheduledReportContentPages().ConfigureAwait(false);
            return string.Format(HtmlTemplates.HTMLOuterDocumentTemplate, Subordinate.GenerateStyles(ScheduledReportDefinition.ContentHeight, ScheduledReportDefinition.ContentWidth),
                content);
        }

        /// <summary>
        /// Rewrites each message's Content in place, so the change is visible to every formatter
        /// that later reads the same sample. The literal "User:" becomes the translated word for
        /// user. "Annotation:" becomes the translation of the message's own type followed by a
        /// colon.
        /// </summary>
        internal void TranslateAnnotationMessageTitles(GroupSample sample, string language)
        {
            var userText = _translations.Translate(TranslationKey.User, language);
            foreach (var message in sample.Messages)
            {
                // The message type's name must also be a member name of TranslationKey. Enum.Parse
                // throws ArgumentException for a name it cannot match.
                var messageType = (TranslationKey)Enum.Parse(typeof(TranslationKey), message.MessageType.ToString());
                var messageText = _translations.Translate(messageType, language);
                message.Content = message.Content.Replace("User:", userText).Replace("Annotation:", messageText + ":");
            }
        }

        /// <summary>
        /// Collects pages in a fixed order: chart, cursor statistics, audit log, then the
        /// messages/values table. The same footer is stamped on each page together with its
        /// position, for example "2/5".
        /// </summary>
        internal virtual async Task<string> GenerateContentPages(List<ElasticUserHistory> auditLogs)
        {
            // True when the licensed feature list contains the auditor add-on code. This gates the
            // audit log and two footer notes below.
            var auditorAddon = NextGen.LicenseManager.Api.Services.Brick.Features.Any(x => x.Code ==ReviewerFeatures.AuditorAddon);
            var messageIndicators = new List<MessageIndicator>();
       
            // Translates the main sample's message titles before any page is rendered. The
            // table-of-values sample is translated too, but only when it and its message list
            // exist.
            TranslateAnnotationMessageTitles(Definition.Sample, Definition.Language);
            if (Definition.SampleForTableOfValues != null && Definition.SampleForTableOfValues.Messages != null)
            {
                TranslateAnnotationMessageTitles(Definition.SampleForTableOfValues, Definition.Language);
            }
            var pages = new List<string>();
            if (Definition.IncludeChart)
            {
                // The chart formatter may add entries to messageIndicators. The same list is
                // handed to the table formatter later, so the chart pages must be generated before
                // the table pages.
                pages.AddRange(_chartFormatter.GenerateChartPages(Definition, messageIndicators));
            }
            if (Definition.IncludeCursorStats)
            {
                pages.AddRange(await _tableFormatter.CreateCursorStatsInfoTablePage(Definition).ConfigureAwait(false));
            }

            // Overrides whatever IncludeAuditLog was set by the caller. It becomes true only when
            // the add-on is licensed and the "PrintDeviation" print setting is present and true.
            if (auditorAddon)
            {
                Definition.IncludeAuditLog = Definition.PrintDetailSettings.Any(x => x.Key == "PrintDeviation" && x.Value);
            }
            else
            {
                Definition.IncludeAuditLog = false;
            }

            // Audit log pages also need a non-null log list. When the flag is set but no logs were
            // passed, the section is left out without an error.
            if (Definition.IncludeAuditLog && auditLogs != null)
            {
                pages.AddRange(await _tableFormatter.CreateAuditLogTablePages(Definition, auditLogs).ConfigureAwait(false));
            }
            if (Definition.IncludeMessagesInTable || Definition.IncludeValuesInTable)
            {
                var pagesList = _tableFormatter.GenerateTablePages(Definition, messageIndicators);
                // The table formatter signals "no table" with an empty first page. In that case
                // nothing is added, so no blank page gets a footer or page number.
                if (pagesList.Count > 0 && pagesList[0] != string.Empty)
                {
                    pages.AddRange(pagesList);
                }
            }
            
            // Titles are HTML-encoded because they are inserted straight into the page markup.
            string instrumentInfo = WebUtility.HtmlEncode(Definition.ChartSubTitle);
            var title = WebUtility.HtmlEncode(Definition.ChartTitle);
            var start = Subordinate.GetFooterStart();
            var timeOfPrint = Subordinate.GetFooterTimeOfPrint();
            var printedByUserAndMacAddress = Subordinate.GetPrintedByUserAndMacAddress();
            // The sample interval footer applies only when a chart or a values table is printed.
            // Otherwise the slot receives an empty string.
            var sampleInterval = string.Empty;
            if (Definition.IncludeChart || Definition.IncludeValuesInTable)
            {
                sampleInterval = Subordinate.GetFooterSampleInterval();
            }

            var end = Subordinate.GetFooterEnd();
            // Determine the HTML template 
            var template = HtmlTemplates.ChartPageTemplate;
            // The deviation-log note appears only for a licensed add-on, a non-custom group and an
            // included audit log. Otherwise it is an empty string.
            var deviationLogExcludedMsg = auditorAddon && !Definition.Group.IsCustomGroup && Definition.IncludeAuditLog ? _translations.Translate(TranslationKey.DeviationLogIncluded, Definition.Language) : string.Empty;
            // "&nbsp;" keeps the footer cell from collapsing when the text is left out.
            var excludeMessagesMsg = auditorAddon && Definition.IncludeAuditLog ? _translations.Translate(TranslationKey.IncludeMessages, Definition.Language) + ": " + (Definition.IncludeMessages ? _translations.Translate(TranslationKey.ValueTrue, Definition.Language) : _translations.Translate(TranslationKey.ValueFalse, Definition.Language)) : "&nbsp;";
            // Footer values are computed once here and then repeated on every page.
            var chartSpeed = Subordinate.GetChartSpeed();
            // The page counter is computed per page from the page's index. For three pages it
            // yields "1/3", "2/3" and "3/3". The arguments are positional and must match the
            // placeholder order of ChartPageTemplate.
            return string.Concat(pages.Select((x, index) => string.Format(template, Definition.HeaderImage, instrumentInfo, title, x, start, timeOfPrint, end, excludeMessagesMsg, printedByUserAndMacAddress, deviationLogExcludedMsg, sampleInterval, chartSpeed,
                $"{index + 1}/{pages.Count}")));
        }

        /// <summary>
        /// Builds the sample query for a scheduled report from ScheduledReportDefinition, so that
        /// property must be set first. Values are requested whenever PDF output is on, even if
        /// IncludeValues is false. The point count is fixed at 1000, and point properties are not
        /// applied.
        /// </summary>
        internal virtual GroupSampleQuery CreateGroupSampleQuery(List<string> channelsToUse)
        {
            return new GroupSampleQuery
            {
                GroupId = ScheduledReportDefinition.ReportConfig.GroupId,
                Start = ScheduledReportDefinition.Start,
                End = ScheduledReportDefinition.End,
                IncludeExtraPoints = true,
                NumberOfPoints = 1000,
                IncludedChannels = channelsToUse,
                IncludedMessageTypeIds = ScheduledReportDefinition.ReportConfig.MessageTypes,
                IncludeMessages = ScheduledReportDefinition.ReportConfig.IncludeMessages,
                IncludeValues = ScheduledReportDefinition.ReportConfig.OutputPDF || ScheduledReportDefinition.ReportConfig.IncludeValues,
                SampleInterval = ScheduledReportDefinition.ReportConfig.SampleInterval,
                IsPrintTableQuery = true,
                IncludeChart = true,
                ApplyPointProperties = false
            };
        }
        
        /// <summary>
        /// Fetches the sample data and builds the scheduled report pages. With SeparateChannels,
        /// each used channel gets its own query, chart pages and summary. Because the Sample
        /// property is overwritten each time, the formatters always read the channel just fetched.
        /// The single message table after the loop reads whatever Sample was stored last.
        /// </summary>
        internal virtual async Task<string> GenerateScheduledReportContentPages()
        {
            var pages = new List<string>();
            bool noData = false;
            if (ScheduledReportDefinition.ReportConfig.SeparateChannels)
            {
                foreach (var chanConfig in ScheduledReportDefinition.ReportConfig.ChannelConfigurations)
                {
                    if (chanConfig.ChannelIsUsed)
                    {
                        var query = CreateGroupSampleQuery(new List<string>() { chanConfig.ChannelUniqueId });
                        
                        // A null sample aborts the whole report with a generic exception,
                        // whichever channel it came from.
                        ScheduledReportDefinition.Sample = await _groupSamples.GetGroupSampleForScheduledReport(query);

                        if (ScheduledReportDefinition.Sample == null)
                        {
                            throw new Exception("!!!FAILED!!!");
                        }

                        // A channel with no data gets a translated "no data" heading page in place
                        // of its charts and summary. The loop then moves on to the next channel.
                        if (!ScheduledReportDefinition.Sample.Channels.Any())
                        {
                            noData = true;
                            pages.Add("<h1> " + _translations.Translate(TranslationKey.NoData, ScheduledReportDefinition.Language) + " </h1>");
                            continue;
                        }
                        pages.AddRange(_reportChartFormatter.GenerateScheduledReportChartPages(ScheduledReportDefinition));
                        pages.AddRange(_tableFormatter.GenerateScheduledReportSummary(ScheduledReportDefinition));
                    }
                }
                // Added once after all channels, not per channel.
                pages.AddRange(_tableFormatter.GenerateScheduledReportMessageTable(ScheduledReportDefinition));
            }

            else
            {
                // Without separate channels, every used channel id goes into one query. That
                // yields one combined chart, summary and message table.
                var channelsToUse = ScheduledReportDefinition.ReportConfig.ChannelConfigurations.Where(chanConfig => chanConfig.ChannelIsUsed).Select(c => c.ChannelUniqueId).ToList();
                
                var query = CreateGroupSampleQuery(channelsToUse);
                
                ScheduledReportDefinition.Sample = await _groupSamples.GetGroupSampleForScheduledReport(query);

                if (ScheduledReportDefinition.Sample == null)
                {
                    throw new Exception("!!!FAILED!!!");
                }

                // When the combined sample has no channels, the report holds only the "no data"
                // page. The footer below still gets a "1/1" counter.
                if (!ScheduledReportDefinition.Sample.Channels.Any())
                {
                    noData = true;
                    pages.Add("<h1> " + _translations.Translate(TranslationKey.NoData, ScheduledReportDefinition.Language) + " </h1>");
                }
                else
                {
                    pages.AddRange(_reportChartFormatter.GenerateScheduledReportChartPages(ScheduledReportDefinition));
                     pages.AddRange(_tableFormatter.GenerateScheduledReportSummary(ScheduledReportDefinition));
                     pages.AddRange(_tableFormatter.GenerateScheduledReportMessageTable(ScheduledReportDefinition));
                }
            }

            var footerT = HtmlTemplates.ScheduledReportStatsTemplate;
            // The report name and group name are HTML-encoded, while the translated "scheduled
            // report" prefix is inserted as it is.
            var title = $"{_translations.Translate(TranslationKey.ScheduledReport, ScheduledReportDefinition.Language)} {WebUtility.HtmlEncode(ScheduledReportDefinition.ReportConfig.Name)} (Group {WebUtility.HtmlEncode(ScheduledReportDefinition.ReportConfig.GroupName)})";
            
            if (!noData)
            {
                GetDisplayDateNoMilliseconds(ScheduledReportDefinition.Start, ScheduledReportDefinition.Sample.DaylightSavings, ScheduledReportDefinition.Sample.TimezoneOffset);
            }

            if (!noData)
            {
                GetDisplayDateNoMilliseconds(ScheduledReportDefinition.End, ScheduledReportDefinition.Sample.DaylightSavings, ScheduledReportDefinition.Sample.TimezoneOffset);
            }
            // Automatic reports show a "last updated by" line with the %user% token replaced.
            // Manual reports show "printed by" with the %D2% token replaced. Both use the encoded
            // authorising user.
            var printedBy = ScheduledReportDefinition.ReportConfig.Automatic ? _translations.Translate(TranslationKey.LastUpdatedBy, ScheduledReportDefinition.Language).Replace("%user%", WebUtility.HtmlEncode(ScheduledReportDefinition.PrintAuthorisingUser)) : _translations.Translate(TranslationKey.PrintedByUser, ScheduledReportDefinition.Language).Replace("%D2%", WebUtility.HtmlEncode(ScheduledReportDefinition.PrintAuthorisingUser));
            // The print time is the server's local clock, formatted with the invariant culture so
            // the digits and separators do not vary by locale.
            var timeOfPrint = _translations.Translate(TranslationKey.PrintTimeOfPrint, ScheduledReportDefinition.Language).Replace("%D2%", DateTime.Now.ToString(GlobalDateFormats.LongFormatNoMs, CultureInfo.InvariantCulture));
            string instrumentInfo = "";
         
            // Every page is wrapped in ScheduledReportStatsTemplate with the header image, an
            // empty instrument info slot, the title, the page body, the print lines and its
            // "n/total" counter.
            return string.Concat(pages.Select((x, index) => string.Format(footerT, ScheduledReportDefinition.HeaderImage, instrumentInfo,
                title, x, printedBy, timeOfPrint,
                $"{index + 1}/{pages.Count}")));
        }
        
        private string GetTranslatedSubInterval(double subInterval)
        {
            //If provided, convert the sub interval to a friendly string
            var lang = ScheduledReportDefinition.Language;
            if (subInterval == 0)
            {
                return string.Empty;
            }

            var subIntervalDictionary = new Dictionary<double, string>
            {
                { 1000, "1 " + _translations.Translate(TranslationKey.Second, lang) },
                { 2000, "2 " + _translations.Translate(TranslationKey.Seconds, lang) },
                { 3000, "3 " + _translations.Translate(TranslationKey.Seconds, lang) },
                { 4000, "4 " + _translations.Translate(TranslationKey.Seconds, lang) },
                { 5000, "5 " + _translations.Translate(TranslationKey.Seconds, lang) },
                { 6000, "6 " + _translations.Translate(TranslationKey.Seconds, lang) },
                { 10000, "10 " + _translations.Translate(TranslationKey.Seconds, lang) },
                { 12000, "12 " + _translations.Translate(TranslationKey.Seconds, lang) },
                { 15000, "15  " + _translations.Translate(TranslationKey.Seconds, lang) },
                { 20000, "20 " + _translations.Translate(TranslationKey.Seconds, lang) },
                { 30000, "30 " + _translations.Translate(TranslationKey.Seconds, lang) },
                // Minutes
                { 60000, "1 " + _translations.Translate(TranslationKey.Minute, lang) },
                { 120000, "2 " + _translations.Translate(TranslationKey.Minutes, lang) },
                { 180000, "3 " + _translations.Translate(TranslationKey.Minutes, lang) },
                { 240000, "4 " + _translations.Translate(TranslationKey.Minutes, lang) },
                { 300000, "5 " + _translations.Translate(TranslationKey.Minutes, lang) },
                { 600000, "10 " + _translations.Translate(TranslationKey.Minutes, lang) },
                { 900000, "15 " + _translations.Translate(TranslationKey.Minutes, lang) },
                { 1200000, "20 " + _translations.Translate(TranslationKey.Minutes, lang) },
                { 1800000, "30 " + _translations.Translate(TranslationKey.Minutes, lang) },
                // Hours
                { 3600000, "1 " + _translations.Translate(TranslationKey.Hour, lang) },
                { 7200000, "2 " + _translations.Translate(TranslationKey.Hours, lang) },
                { 10800000, "3 " + _translations.Translate(TranslationKey.Hours, lang) },
                { 14400000, "4 " + _translations.Translate(TranslationKey.Hours, lang) },
                { 21600000, "6 " + _translations.Translate(TranslationKey.Hours, lang) },
                { 28800000, "8 " + _translations.Translate(TranslationKey.Hours, lang) },
                { 43200000, "12 " + _translations.Translate(TranslationKey.Hours, lang) },
                // Days
                { 86400000, "1 " + _translations.Translate(TranslationKey.Day, lang) },
                { 172800000, "2 " + _translations.Translate(TranslationKey.Days, lang) },
                { 345600000, "4 " + _translations.Translate(TranslationKey.Days, lang) },
                { 691200000, "8 " + _translations.Translate(TranslationKey.Days, lang) },
                { 1382400000, "16 " + _translations.Translate(TranslationKey.Days, lang) },
                { 2764800000, "32 " + _translations.Translate(TranslationKey.Days, lang) },
            };

            return _translations.Translate(TranslationKey.SampleIntervalWasChanged, "none").Replace("%interval%", subIntervalDictionary[subInterval]);
        }

        /// <summary>
        /// Builds the channel list pages from the table formatter. The title replaces %g% with the
        /// group name and %i% with the instrument name, both HTML-encoded. Custom groups use a
        /// template with two extra header columns, group and instrument.
        /// </summary>
        internal virtual async Task<string> GenerateChannelListExportContentPages(ChannelListExportDefinition channelListExportDefinition)
        {
            var pages = new List<string>();
            pages.AddRange(_tableFormatter.GenerateChannelListTablePages(channelListExportDefinition));

            var title = _translations.Translate(TranslationKey.ChannelDetailsHeader, channelListExportDefinition.Language).Replace("%g%", WebUtility.HtmlEncode(channelListExportDefinition.Group.GroupName)).Replace("%i%", WebUtility.HtmlEncode(channelListExportDefinition.Group.Instrument.InstrumentName));

            if (channelListExportDefinition.Group.IsCustomGroup)
            {
                // Translate table header text
                var cnumber = _translations.Translate(TranslationKey.ChannelNumber, channelListExportDefinition.Language);
                var cname = _translations.Translate(TranslationKey.ChannelName, channelListExportDefinition.Language);
                var colors = _translations.Translate(TranslationKey.Colors, channelListExportDefinition.Language);
                var units = _translations.Translate(TranslationKey.Units, channelListExportDefinition.Language);
                var type = _translations.Translate(TranslationKey.Type, channelListExportDefinition.Language);
                var group = _translations.Translate(TranslationKey.Group, channelListExportDefinition.Language);
                var instrument = _translations.Translate(TranslationKey.Instrument, channelListExportDefinition.Language);

                var printedBy = _translations.Translate(TranslationKey.PrintedByUser, channelListExportDefinition.Language).Replace("%D2%", WebUtility.HtmlEncode(channelListExportDefinition.PrintAuthorisingUser));
                var timeOfPrint = _translations.Translate(TranslationKey.PrintTimeOfPrint, channelListExportDefinition.Language).Replace("%D2%", DateTime.Now.ToString(GlobalDateFormats.LongFormatNoMs, CultureInfo.InvariantCulture));
                // The two empty strings fill template slots that the channel list does not use.
                // The page counter is the last argument.
                return string.Concat(pages.Select((x, index) => string.Format(HtmlTemplates.CustomGroupChannelListTemplate, title, cnumber, cname, colors, units, type, group, instrument, x, printedBy, timeOfPrint, string.Empty, string.Empty, $"{index + 1}/{pages.Count}")));
            }

            else
            {
                var cnumber = _translations.Translate(TranslationKey.ChannelNumber, channelListExportDefinition.Language);
                var cname = _translations.Translate(TranslationKey.ChannelName, channelListExportDefinition.Language);
                var colors = _translations.Translate(TranslationKey.Colors, channelListExportDefinition.Language);
                var units = _translations.Translate(TranslationKey.Units, channelListExportDefinition.Language);
                var type = _translations.Translate(TranslationKey.Type, channelListExportDefinition.Language);
           
                var printedBy = _translations.Translate(TranslationKey.PrintedByUser, channelListExportDefinition.Language).Replace("%D2%", WebUtility.HtmlEncode(channelListExportDefinition.PrintAuthorisingUser));
                var timeOfPrint = _translations.Translate(TranslationKey.PrintTimeOfPrint, channelListExportDefinition.Language).Replace("%D2%", DateTime.Now.ToString(GlobalDateFormats.LongFormatNoMs, CultureInfo.InvariantCulture));
                // Same layout as the custom-group branch but without the group and instrument
                // columns. The argument positions therefore shift to match ChannelListTemplate.
                return string.Concat(pages.Select((x, index) => string.Format(HtmlTemplates.ChannelListTemplate, title, cnumber, cname, colors, units, type, x, printedBy, timeOfPrint, string.Empty, string.Empty, $"{index + 1}/{pages.Count}")));
            }
        }

        /// <summary>
        /// Builds the log report pages and stamps the same title, header labels and footer lines on
        /// each one. The search-term line is added only when a search term was given, and its value
        /// is HTML-encoded.
        /// </summary>
        internal virtual async Task<string> GenerateLogReportContentPages(ElasticUserHistoryResponse logs)
        {
            var template = HtmlTemplates.LogExportTemplate;
            var pages = new List<string>();
            pages.AddRange(_tableFormatter.GenerateLogReportTablePages(LogReportDefinition, logs));
            var title = Subordinate.GetAuditLogTitle();
            var printedBy = _translations.Translate(TranslationKey.PrintedByUser, "none").Replace("%D2%", WebUtility.HtmlEncode(LogReportDefinition.PrintAuthorisingUser));
            var timeOfPrint = _translations.Translate(TranslationKey.PrintTimeOfPrint, "none").Replace("%D2%", DateTime.Now.ToString(GlobalDateFormats.LongFormatNoMs, CultureInfo.InvariantCulture));
            var searchTerm = LogReportDefinition.LogSearchTerm != null ? _translations.Translate(TranslationKey.LogSearchTerm, "none").Replace("%ST%", WebUtility.HtmlEncode(LogReportDefinition.LogSearchTerm)) : string.Empty;
            // If every log type was selected, a single "all log types" text replaces the list.
            // Otherwise the list is built and trimmed by GetLogTypesList.
            var logTypes = _translations.Translate(TranslationKey.LogTypes, "none").Replace("%LT%", LogReportDefinition.AllLogTypesSelected ? _translations.Translate(TranslationKey.AllLogTypes, "none") : GetLogTypesList());
            // Translate table header text
            var user = _translations.Translate(TranslationKey.User, "none");
            var datetime = _translations.Translate(TranslationKey.DateTime, "none");
            var type = _translations.Translate(TranslationKey.LogType, "none");
            var description = _translations.Translate(TranslationKey.Description, "none");
            var changes = _translations.Translate(TranslationKey.Changes, "none");
            var ipAddress = _translations.Translate(TranslationKey.IPAddress, "none");
            return string.Concat(pages.Select((x, index) => string.Format(template, title, user, datetime, type, description, ipAddress, changes, x, printedBy, timeOfPrint,
                logTypes, searchTerm, $"{index + 1}/{pages.Count}")));
        }

        /// <summary>
        /// Joins the translated names of the selected log types with ", ". Each selected value must
        /// be a TranslationKey member name, otherwise Enum.Parse throws. An empty selection returns
        /// an empty string.
        /// </summary>
        internal virtual string GetLogTypesList()
        {
            var logTypes = "";
            foreach (var type in LogReportDefinition.SelectedLogTypes)
            {
                var logType = (TranslationKey)Enum.Parse(typeof(TranslationKey), type);
                var text = _translations.Translate(logType, "none");
                logTypes += text + ", ";
            }
            // remove the last ", "
            if (logTypes.Length > 0)
            {
                // Drops the trailing separator, so "A, B, " becomes "A, B". The length check keeps
                // an empty list from calling Remove with a negative index.
                logTypes = logTypes.Remove(logTypes.Length - 2, 2);
            }

            // As items can be many in length, we need to chop this off to make it fit on the page with a "..." at the end
            var siLabel =_translations.Translate(TranslationKey.LogTypes, "none");

            // Trims the list so the footer line fits one page: once the text is longer than 195
            // characters less the label, it is cut to at most 184 characters and an ellipsis is appended.
            // Example: a 10-character label allows 185 characters, so a 190-character list becomes
            // 184 characters plus "…".
            if (logTypes.Length > 195 - siLabel.Length)
            {
                logTypes = logTypes.Substring(0, Math.Min(184, logTypes.Length)) + "…";
            }

            return logTypes;
        }

        internal virtual string GetAuditLogTitle()
        {
            // Shows one date when Start equals End and "start - end" otherwise. The comparison
            // uses the full DateTime value, so two times on the same day still produce a range
            // with the same date twice.
            string tPeriod = LogReportDefinition.Start == LogReportDefinition.End ? LogReportDefinition.Start.ToString(GlobalDateFormats.ShortDateFormat) : LogReportDefinition.Start.ToString(GlobalDateFormats.ShortDateFormat) + " - " + LogReportDefinition.End.ToString(GlobalDateFormats.ShortDateFormat);
            // %U% becomes the translated word for user plus the encoded target user's name when
            // one is set, and disappears when it is not.
            return _translations.Translate(TranslationKey.LogReportTitle, LogReportDefinition.Language).Replace("%TS%", tPeriod).Replace("%U%", LogReportDefinition.LogTargetUser != null ? _translations.Translate(TranslationKey.User, LogReportDefinition.Language) + " " + WebUtility.HtmlEncode(LogReportDefinition.LogTargetUser) : "");
        }

        /// <summary>
        /// Returns the start time only when the "StartEnd_Time" setting is true. It includes
        /// milliseconds when "ShowMilliseconds" is also true. The shift uses the sample's
        /// daylight-saving and timezone data, so Definition.Sample must be set.
        /// </summary>
        internal virtual string GetFooterStart()
        {
            if (Definition.PrintDetailSettings.Any(x => x.Key == "StartEnd_Time" && x.Value))
            {
                if (Definition.PrintDetailSettings.Any(x => x.Key == "ShowMilliseconds" && x.Value))
                {
                    return GetDisplayDate(Definition.Start,Definition.Sample.DaylightSavings,Definition.Sample.TimezoneOffset, true);
                }

                return GetDisplayDateNoMilliseconds(Definition.Start,Definition.Sample.DaylightSavings,Definition.Sample.TimezoneOffset);
            }

            return "&nbsp;";
        }

        /// <summary>
        /// Fills the chart speed footer only for linear charts with the "ChartSpeed" setting on.
        /// Every other case returns "&amp;nbsp;".
        /// </summary>
        internal virtual string GetChartSpeed()
        {
            if (Definition.PrintDetailSettings.Any(x => x.Key == "ChartSpeed" && x.Value))
            {
                if (Definition.ChartType != "linear")
                {
                    return "&nbsp;";
                }

                string chartSpeedUnits;
                if (Definition.UseFixedScaling)
                {
                    // Chart units
                    switch (Definition.UseFixedScalingUnits)
                    {
                        case "minutes/page":
                            chartSpeedUnits = _translations.Translate(TranslationKey.MinutesPerPage, Definition.Language);
                            break;
                        case "hours/page":
                            chartSpeedUnits = _translations.Translate(TranslationKey.HoursPerPage, Definition.Language);
                            break;
                        case "days/page":
                            chartSpeedUnits = _translations.Translate(TranslationKey.DaysPerPage, Definition.Language);
                            break;
                        case "inches/hour":
                            chartSpeedUnits = _translations.Translate(TranslationKey.InchesPerHour, Definition.Language);
                            break;
                        // Any unit string not matched above is shown as millimetres per hour.
                        default:
                            chartSpeedUnits = _translations.Translate(TranslationKey.MmPerHour, Definition.Language);
                            break;
                    }

                    // Fixed scaling reports value and units directly. For example, value 20 with
                    // "minutes/page" yields the PrintChartSpeed text with 20 and the translated
                    // minutes-per-page units.
                    return _translations.Translate(TranslationKey.PrintChartSpeed, Definition.Language).Replace("%value%", Definition.UseFixedScalingValue.ToString()).Replace("%units%", chartSpeedUnits);
                }
                else
                {
                    // Translate units
                    switch (Definition.FitToPagesUnits)
                    {
                        case "pages":
                            chartSpeedUnits = _translations.Translate(TranslationKey.Pages, Definition.Language);
                            break;
                        case "mm":
                            chartSpeedUnits = _translations.Translate(TranslationKey.Millimeters, Definition.Language);
                            break;
                        case "inches":
                            chartSpeedUnits = _translations.Translate(TranslationKey.Inches, Definition.Language);
                            break;
                        default:
                            // An unrecognised fit-to-pages unit is shown as the literal "unknown",
                            // untranslated.
                            chartSpeedUnits = "unknown";
                            break;
                    }

                    // For fit-to-pages, %value% becomes the FitToNUnits text with %N% set to the
                    // length, %units% is cleared, and %chartspeedunits% takes the unit. A length
                    // of 3 in "pages" becomes the "fit to 3" wording followed by the translated
                    // pages unit.
                    return _translations.Translate(TranslationKey.PrintChartSpeed, Definition.Language).Replace("%value%", _translations.Translate(TranslationKey.FitToNUnits, Definition.Language).Replace("%N%", Definition.FitToPagesLength.ToString())).Replace("%units%", string.Empty).Replace("%chartspeedunits%", chartSpeedUnits);
                }
            }

            return "&nbsp;";
        }

        /// <summary>
        /// Builds the sample interval footer text when the "SampleInterval" setting is on. Because
        /// &amp;&amp; binds tighter than ||, the first branch is taken for spreadsheet charts, or
        /// when the chart and table intervals are equal and a values table is printed. In that
        /// branch a single interval value describes the output.
        /// </summary>
        internal virtual string GetFooterSampleInterval()
        {
            if (Definition.PrintDetailSettings.Any(x => x.Key == "SampleInterval" && x.Value))
            {
                if (Definition.ChartType == "spreadsheet" || Definition.SampleInterval == Definition.ValuesTableSampleInterval && Definition.IncludeValuesInTable)
                {
                    // Special case: no intentional downsampling to apply hence chart can use intervals as low as raw data without risk of degradation
                    if (Definition.SampleInterval == 0)
                    {
                        //This is the special case whereby we need the human text of "Raw Data" for the Chart Sample interval and hide the Table Sample Interval value
                        if (Definition.ChartType == "spreadsheet" || !Definition.IncludeValuesInTable)
                        {
                            return _translations.Translate(TranslationKey.SampleInterval, Definition.Language).Replace("%SIV%", _translations.Translate(TranslationKey.TableSampleIntervalRawData, Definition.Language)).Replace("%SIT%", string.Empty);
                        }

                        // Here both chart and table are raw data. The chart text reads "automatic
                        // (raw data)", " %SIT%" inside it is replaced by ", " to separate it from
                        // the table text, and the table's own tokens are filled with the raw-data
                        // text and nothing.
                        return _translations.Translate(TranslationKey.SampleInterval, Definition.Language).Replace("%SIV%",
                            _translations.Translate(TranslationKey.ChartSampleInterval, Definition.Language).Replace("%SIV%",
                                    _translations.Translate(TranslationKey.SampleIntervalAutomatic, Definition.Language) + " (" +
                                    _translations.Translate(TranslationKey.TableSampleIntervalRawData, Definition.Language) + ")")
                                .Replace(" %SIT%", ", ")).Replace("%SIT%",
                            _translations.Translate(TranslationKey.TableSampleInterval, Definition.Language).Replace("%SIV%",
                                _translations.Translate(TranslationKey.TableSampleIntervalRawData, Definition.Language)).Replace("%SIT%", string.Empty));
                    }

                    // GetSampleInterval returns a pair that is indexed dynamically: element 0 is
                    // the display value and element 1 is the unit key passed for translation.
                    dynamic returnValues = SampleInterval.GetSampleInterval(Definition.SampleInterval);
                    var siValue = returnValues[0];
                    var siUnits = GetSampleUnitsTranslated(returnValues[1], Definition.Language);
                    return _translations.Translate(TranslationKey.SampleInterval, Definition.Language).Replace("%SIV%", siValue).Replace("%SIT%", siUnits);
                }

                var printText = _translations.Translate(TranslationKey.SampleInterval, Definition.Language);
                var chartSampleInterval = _translations.Translate(TranslationKey.ChartSampleInterval, Definition.Language);
                // A zero chart interval on an automatic print is labelled only as automatic, with
                // no duration.
                if (Definition.SampleInterval == 0 && Definition.PrintAuthorisingUser == "Automatic Print")
                {
                    chartSampleInterval = chartSampleInterval.Replace("%SIV%", _translations.Translate(TranslationKey.SampleIntervalAutomatic, Definition.Language)).Replace(" %SIT%", "");
                }
                else
                {
                    var originalRequestedSampleIntervalDurationFormat = GetSampleIntervalDurationFormat(Definition.SampleInterval);
                    // When the originally requested interval was 0, the chart shows "automatic"
                    // followed by the effective duration in brackets. For example, 60000 ms gives
                    // "automatic (1 minute)". Otherwise only the duration is shown.
                    var valueSu = Definition.OriginalRequestedSampleInterval is 0 ? _translations.Translate(TranslationKey.SampleIntervalAutomatic, Definition.Language) + " (" + originalRequestedSampleIntervalDurationFormat + ")" : originalRequestedSampleIntervalDurationFormat;
                    chartSampleInterval = chartSampleInterval.Replace("%SIV%", valueSu).Replace("%SIT%", "");
                }

                // Removes the single trailing space left by clearing %SIT% so that the comma
                // appended next sits directly after the text.
                if (chartSampleInterval.EndsWith(" "))
                {
                    chartSampleInterval = chartSampleInterval.Substring(0, chartSampleInterval.Length - 1);
                }

                var tableSampleInterval = string.Empty;
                // Only a printed values table adds a table interval. A table interval of 0 reads
                // as raw data, and any other value is split into value and units as in the
                // single-interval branch.
                if (Definition.IncludeValuesInTable)
                {
                    chartSampleInterval += ",";
                    tableSampleInterval = _translations.Translate(TranslationKey.TableSampleInterval, Definition.Language);
                    if (Definition.ValuesTableSampleInterval == 0)
                    {
                        tableSampleInterval = tableSampleInterval.Replace("%SIV%", _translations.Translate(TranslationKey.TableSampleIntervalRawData, Definition.Language)).Replace("%SIT%", string.Empty);
                    }
                    else
                    {
                        var returnValues = SampleInterval.GetSampleInterval(Definition.ValuesTableSampleInterval);
                        var siValues = returnValues[0];
                        var siUnitsu = GetSampleUnitsTranslated(returnValues[1], Definition.Language);
                        tableSampleInterval = tableSampleInterval.Replace("%SIV%", siValues).Replace("%SIT%", siUnitsu);
                    }
                }

                // The chart text fills %SIV% and the table text fills %SIT%. When no values table
                // is printed, %SIT% is simply removed.
                return printText.Replace("%SIV%", chartSampleInterval).Replace("%SIT%", tableSampleInterval);
            }

            return "&nbsp;";
        }

        /// <summary>
        /// Shows the current server time when the "TimeOfPrint" setting is on. Otherwise it returns
        /// "&amp;nbsp;".
        /// </summary>
        internal virtual string GetFooterTimeOfPrint()
        {
            if (Definition.PrintDetailSettings.Any(x => x.Key == "TimeOfPrint" && x.Value))
            {
                return _translations.Translate(TranslationKey.PrintTimeOfPrint, Definition.Language).Replace("%D2%", DateTime.Now.ToString(GlobalDateFormats.LongFormatNoMs, CultureInfo.InvariantCulture));
            }

            return "&nbsp;";
        }

        /// <summary>
        /// Combines the instrument id and the "printed by" text for the footer. The literal user
        /// name "Automatic Print" switches to the translated automatic-print text instead of naming
        /// a user.
        /// </summary>
        internal virtual string GetPrintedByUserAndMacAddress()
        {
            var printedByUser = Definition.PrintAuthorisingUser == "Automatic Print" ?
                _translations.Translate(TranslationKey.AutomaticPrint, Definition.Language) :
                _translations.Translate(TranslationKey.PrintedByUser, Definition.Language).Replace("%D2%", WebUtility.HtmlEncode(Definition.PrintAuthorisingUser));

            string hexVal;
            // Custom groups have no physical instrument, so a translated "virtual instrument"
            // label stands in for the id.
            if (Definition.Group.IsCustomGroup)
            {
                hexVal = _translations.Translate(TranslationKey.VirtualInstrument, Definition.Language);
            }
            else
            {
                var macAddress = Definition.Group.Instrument.MacAddress;
                // The last six characters of the MAC address are read as hexadecimal and printed
                // in decimal. An ending of "00A1B2" becomes "41394". Addresses starting with
                // "FFFFFF_" print "FFFFFF" instead. Non-hex characters make long.Parse throw
                // FormatException.
                if (!macAddress.StartsWith("FFFFFF_"))
                {                
                    hexVal = long.Parse(macAddress.Substring(macAddress.Length - 6), NumberStyles.HexNumber).ToString();
                }
                else
                {
                    hexVal = "FFFFFF";
                }
            }

            var instrumentIdValue = string.Empty;
            if (Definition.PrintDetailSettings.Any(x => x.Key == "InstrumentId" && x.Value))
            {
                instrumentIdValue = _translations.Translate(TranslationKey.InstrumentId, Definition.Language).Replace("%MA%", hexVal);
            }
            
            // The " | " separator is used only when both parts are non-empty. Otherwise the two
            // are concatenated, so a lone part prints without a stray separator.
            return string.IsNullOrEmpty(instrumentIdValue) || string.IsNullOrEmpty(printedByUser) ? instrumentIdValue + printedByUser : instrumentIdValue + " | " + printedByUser;
        }

        internal virtual string GetFooterEnd()
        {
            if (Definition.PrintDetailSettings.Any(x => x.Key == "StartEnd_Time" && x.Value))
            {
                if (Definition.PrintDetailSettings.Any(x => x.Key == "ShowMilliseconds" && x.Value))
                {
                    return GetDisplayDate(Definition.End,Definition.Sample.DaylightSavings,Definition.Sample.TimezoneOffset, true);
                }
                return GetDisplayDateNoMilliseconds(Definition.End,Definition.Sample.DaylightSavings,Definition.Sample.TimezoneOffset);
            }

            return "&nbsp;";
        }

        /// <summary>
        /// Swaps the $height and $width tokens in the print style for millimetre values. Height 190
        /// and width 280 give "190mm" and "280mm".
        /// </summary>
        internal virtual string GenerateStyles(int height, int width)
        {
            return HtmlTemplates.PrintStyle.Replace("$height", $"{height}mm").Replace("$width", $"{width}mm");
        }

        /// <summary>
        /// Turns a millisecond interval into translated words, from days down to seconds.
        /// Milliseconds are shown only when every larger unit is zero. A value of 0 returns the
        /// raw-data text.
        /// </summary>
        private string GetSampleIntervalDurationFormat(int value)
        {
            // 0 is a special value intended to mean 'raw data sampling/no downsampling'
            if (value == 0)
            {
                return _translations.Translate(TranslationKey.TableSampleIntervalRawData, Definition.Language);
            }

            // Each unit word carries a space on both sides, so the number and unit texts can be
            // joined directly. The final trailing space is trimmed at the end.
            var durationDay = " " + _translations.Translate(TranslationKey.Day, Definition.Language) + " ";
            var durationDays = " " + _translations.Translate(TranslationKey.Days, Definition.Language) + " ";
            var durationHr = " " + _translations.Translate(TranslationKey.Hour, Definition.Language) + " ";
            var durationHrs = " " + _translations.Translate(TranslationKey.Hours, Definition.Language) + " ";
            var durationMin = " " + _translations.Translate(TranslationKey.Minute, Definition.Language) + " ";
            var durationMins = " " + _translations.Translate(TranslationKey.Minutes, Definition.Language) + " ";
            var durationSec = " " + _translations.Translate(TranslationKey.Second, Definition.Language) + " ";
            var durationSecs = " " + _translations.Translate(TranslationKey.Seconds, Definition.Language) + " ";
            var durationMillis = " " + _translations.Translate(TranslationKey.Milliseconds, Definition.Language) + " ";

            // Each step takes the whole units and keeps the remainder for the next. For 90061000
            // ms that is 1 day, then 3661000 left gives 1 hour, 61000 left gives 1 minute, and
            // 1000 left gives 1 second.
            double days = Math.Floor((double)value / 86400000);
            value %= 86400000;
            double hours = Math.Floor((double)value / 3600000);
            value %= 3600000;
            double minutes = Math.Floor((double)value / 60000);
            value %= 60000;
            double seconds = Math.Floor((double)value / 1000);
            value %= 1000;
            double milliseconds = Math.Floor((double)value);

            // A count of exactly 1 takes the singular word, and any other non-zero count takes the
            // plural. Zero counts are skipped, so 7200000 yields only "2" and the plural of hour.
            var durationVal = (days != 0 ? days + (days == 1 ? durationDay : durationDays) : "") +
                              (hours != 0 ? hours + (hours == 1 ? durationHr : durationHrs) : "") +
                              (minutes != 0 ? minutes + (minutes == 1 ? durationMin : durationMins) : "") +
                              (seconds != 0 ? seconds + (seconds == 1 ? durationSec : durationSecs) : "");
            // Leftover milliseconds appear only for intervals under one second. A value of 250
            // gives "250" with the milliseconds word, while 1500 gives just "1" second and drops
            // the 500.
            if (days == 0 && hours == 0 && minutes == 0 && seconds == 0)
            {
                durationVal += (milliseconds != 0 ? milliseconds + durationMillis : "");
            }

            if (durationVal.EndsWith(" "))
            {
                durationVal = durationVal.Substring(0, durationVal.Length - 1);
            }
            return durationVal;
        }
    }
}
