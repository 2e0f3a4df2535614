/*
 * Turns group samples, audit logs and scheduled reports into printable or downloadable exports,
 * and prints completed batches automatically. Most group-sample entry points follow the same path.
 * They build a ChartExportDefinition in CreateExportDefinition and hand it to IExports to render.
 * For a physical print they then resolve a printing-service connection by printer name and push
 * the rendered bytes through IApiToClientConnection in SendToPrinter. The audit-log variants first
 * compute print-configuration-change entries in GenerateConfigChangeAuditLogsForPrintout.
 * End-of-batch printing runs one batch at a time under a shared semaphore, then archives the PDF,
 * optionally copies it to a user folder, and records a print entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Claims;
using System.Threading.Tasks;
using AspNetCore.Identity.ElasticSearch;
using Evritor.Reviewer.Common;
using Evritor.Reviewer.Common.ApiToClientService;
using Evritor.Reviewer.Data;
using Evritor.Reviewer.Data.ElasticSearch.DataModels;
using Evritor.Reviewer.Data.ElasticSearch.Interfaces;
using Evritor.Reviewer.Data.Interfaces;
using Evritor.Reviewer.Domain;
using Evritor.Reviewer.Domain.Channels;
using Evritor.Reviewer.Domain.Enumerations;
using Evritor.Reviewer.Domain.Exports;
using Evritor.Reviewer.Domain.GroupSamples;
using Evritor.Reviewer.Domain.Queries;
using Evritor.Reviewer.Services.Enumerations;
using Evritor.Reviewer.Services.ExportFormatting.Html.Models;
using Evritor.Reviewer.Services.Hubs;
using Evritor.Reviewer.Services.Interfaces;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NextGen.LicenseManager.Api.Services;
using Serilog;
using Printer = Evritor.Reviewer.Domain.Printer;
using PrintEntry = Evritor.Reviewer.Domain.PrintEntry;
using Batch = Evritor.Reviewer.Domain.Batch;

namespace Evritor.Reviewer.Services
{
    /// <summary>
    /// Implements IPrinting over injected data stores, exporters and the client connection. It
    /// keeps no per-call state of its own. The only state it touches is what it sets on the
    /// injected connection through SetConnectionId, just before a send.
    /// </summary>
    public class Printing : IPrinting
    {
        /// <summary>
        /// Logger tagged with this class as its context. It is written to only when SendToPrinter
        /// fails.
        /// </summary>
        private readonly ILogger _logger = Log.ForContext<Printing>();
        private IPrintingData _printingData;
        private IExports _exports;
        private IPrinters _printers;
        private readonly IElasticPrintingData _elasticPrintingData;
        private readonly IMessageData _messageData;
        private IGroups _groups;
        private IGroupSamples _groupSamples;
        private readonly IGroupData _groupData;
        private IElasticGroupData _elasticGroupData;
        private IConfiguration _configuration;
        private readonly ITranslations _translations;
        private readonly IElasticBatchData _batchData;
        private readonly IElasticGlobalOptionsData _elasticGlobalOptionsData;
        private readonly ISyslogService _syslogService;
        /// <summary>
        /// Used only by GenerateLogReport, which has it format each history entry into a JSON
        /// string holding a "Changes" property.
        /// </summary>
        private ElasticUserHistoryStore<ReviewerUser, ReviewerRole> _elasticUserHistoryStore;
        private IFileStorage _fileStorage;
        private readonly UserManager<ReviewerUser> _userManager;
        private IGlobalOptionsService _globalOptionsService;
        private IServiceUser _serviceUser;
        /// <summary>
        /// Outbound channel to connected client services. Sends that target one client call
        /// SetConnectionId first and then SendAsync, and that order matters because the id is set
        /// on this shared object rather than passed to SendAsync.
        /// </summary>
        private readonly IApiToClientConnection _apiToClientConnection;
        /// <summary>
        /// Read for the signed-in user's claims, which go into printer requests. Background batch
        /// printing has no HTTP context, so SendToPrinter checks each level for null.
        /// </summary>
        private IHttpContextAccessor _httpContextAccessor;

        /// <summary>
        /// Only stores the injected dependencies. Nothing is checked here, so a missing dependency
        /// shows up on first use.
        /// </summary>
        public Printing(IPrintingData printingData, IExports exports, IPrinters printers, IGroups groups,
            IGroupSamples groupSamples, IElasticGroupData elasticGroupData, IConfiguration configuration, IFileStorage fileStorage,
            IServiceUser serviceUser, IHttpContextAccessor httpContextAccessor, IElasticPrintingData elasticPrintingData,
            IMessageData messageData, IGroupData groupData, ElasticUserHistoryStore<ReviewerUser, ReviewerRole> elasticUserHistoryStore,
            ITranslations translations, IElasticBatchData batchData, IGlobalOptionsService globalOptionsService,
            UserManager<ReviewerUser> userManager, IElasticGlobalOptionsData elasticGlobalOptionsData, ISyslogService syslogService,
            IApiToClientConnection apiToClientConnection)
        {
            _exports = exports;
            _printingData = printingData;
            _printers = printers;
            _groups = groups;
            _groupSamples = groupSamples;
            _elasticGroupData = elasticGroupData;
            _configuration = configuration;
            _fileStorage = fileStorage;
            _serviceUser = serviceUser;
            _httpContextAccessor = httpContextAccessor;
            _elasticPrintingData = elasticPrintingData;
            _messageData = messageData;
            _groupData = groupData;
            _elasticUserHistoryStore = elasticUserHistoryStore;
            _translations = translations;
            _batchData = batchData;
            _globalOptionsService = globalOptionsService;
            _userManager = userManager;
            _elasticGlobalOptionsData = elasticGlobalOptionsData;
            _syslogService = syslogService;
            _apiToClientConnection = apiToClientConnection;
        }

        /// <summary>
        /// Loads the group's print options, falling back to the "Default" record, and then
        /// normalises them. Message types come from Default, detail settings are reconciled with
        /// the global feature list and the licence, and an unusable layout is replaced. The
        /// normalised options are saved back only when detail settings were removed, forced off or
        /// added for PrintDeviation. The returned object always carries the query's GroupId.
        /// Reprint and end-of-batch printing pass a null user, which skips the role-based
        /// filtering.
        /// </summary>
        public async Task<PrintOptions> GetPrintOptions(PrintOptionsQuery query, ReviewerUser user)
        {
            // Only the query must be non-null. The code also assumes that at least one of the
            // group record and the Default record exists, because the result is dereferenced right
            // after the fallback.
            if (query == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            // A group without options of its own starts from the "Default" ones.
            var printOptions = await _printingData.GetPrintingOptions(query.GroupId).ConfigureAwait(false)
                ?? await _printingData.GetPrintingOptions("Default").ConfigureAwait(false);

            // For any specific group, the group's own message type list is replaced by the Default
            // record's list. If Default is missing, every message type known to the data layer is
            // used instead.
            if (!string.IsNullOrEmpty(query.GroupId) && query.GroupId != "Default")
            {
                var globalOptions = await _printingData.GetPrintingOptions("Default").ConfigureAwait(false);
                printOptions.MessageTypes = globalOptions != null ? globalOptions.MessageTypes : _printingData.GetAllMessageTypes();
            }

            // Gives the reconciliation below a list to work on, so RemoveAll, Any and Add never
            // meet null.
            if (printOptions.PrintDetailSettings == null)
            {
                printOptions.PrintDetailSettings = new List<KeyValuePair<string, bool>>();
            }

            var globalOptionsSettings = await _globalOptionsService.GetGlobalOptions().ConfigureAwait(false);

            var baseFeatures = typeof(PrintDetailFeatures)
                .GetFields()
                .ToDictionary(x => x.Name, x => x.Name);

            // Set when a setting had to be forced off for a user lacking the role, so that change
            // gets saved.
            bool updated = false;

            // A user without the enable/disable role cannot keep a detail enabled that global
            // options disable. Each globally false feature that is true here is removed and
            // re-added as false. For example, global {X:false} with group {X:true} becomes
            // {X:false} and sets updated. A setting already false is left alone.
            if (user != null && !await _userManager.IsInRoleAsync(user, Consts.CAN_ENABLE_DISABLE_PRINTDETAIL).ConfigureAwait(false))
            {
                foreach (var item in globalOptionsSettings.PrintDetailFeatures.Where(x => !x.Value))
                {
                    if (printOptions.PrintDetailSettings.RemoveAll(x => x.Key == item.Key && x.Value) > 0)
                    {
                        printOptions.PrintDetailSettings.Add(new KeyValuePair<string, bool>(item.Key, false));
                        updated = true;
                    }
                }
            }

            // Drops every setting whose key is no longer in the global feature list. The count of
            // removed settings decides, together with updated, whether the result is saved.
            int toUpdateCounts = printOptions.PrintDetailSettings.RemoveAll(x => !globalOptionsSettings.PrintDetailFeatures.Any(y => y.Key == x.Key));

            // Adds each global feature the group lacks, using the global default value. These
            // additions do not increase toUpdateCounts, so they are returned but stored only if
            // some other change triggers the save.
            foreach (var item in globalOptionsSettings.PrintDetailFeatures)
            {
                if (!printOptions.PrintDetailSettings.Any(x => x.Key == item.Key))
                {
                    printOptions.PrintDetailSettings.Add(item);
                }
            }

            // PrintDeviation exists only while the licence features include the auditor add-on.
            // Without it the key is removed. With it the key is added as true if absent, and
            // either change counts toward saving.
            if (!NextGen.LicenseManager.Api.Services.Brick.Features.Any(x => x.Code == ReviewerFeatures.AuditorAddon))
            {
                toUpdateCounts += printOptions.PrintDetailSettings.RemoveAll(x => x.Key == "PrintDeviation");
            }
            else
            {
                if (!printOptions.PrintDetailSettings.Any(x => x.Key == "PrintDeviation"))
                {
                    printOptions.PrintDetailSettings.Add(new KeyValuePair<string, bool>("PrintDeviation", true));
                    toUpdateCounts++;
                }
            }

            // Sorts by key so the stored and returned order is the same however the list was
            // assembled above.
            printOptions.PrintDetailSettings = printOptions.PrintDetailSettings.OrderBy(x => x.Key).ToList();

            // Set before saving, so a record that was loaded from Default is stored and returned
            // under the requesting group's id, not "Default".
            printOptions.GroupId = query.GroupId;

            // Saves only when the reconciliation changed something. An unchanged record is not
            // rewritten on every read.
            if (toUpdateCounts > 0 || updated)
            {
                await SetPrintOptions(printOptions).ConfigureAwait(false);
            }

            // Runs after the save, so this layout correction is returned but never stored. When
            // none of circular, fit-to-pages and fixed scaling is set, the options switch to
            // fitting onto one page. The fixed-scaling fields are reset to 10 mm/hour so they hold
            // consistent values.
            if (!printOptions.CircularChart && !printOptions.FitToPages && !printOptions.UseFixedScaling)
            {
                // bad options were selected, override with what we know to be supported.
                printOptions.FitToPages = true;
                printOptions.FitToPagesLength = 1;
                printOptions.FitToPagesUnits = "pages";
                printOptions.UseFixedScaling = false;
                printOptions.UseFixedScalingValue = 10;
                printOptions.UseFixedScalingUnits = "mm/hour";
            }

            return printOptions;
        }

        /// <summary>
        /// Stores the options through the data layer as given, with no reconciliation.
        /// GetPrintOptions relies on this when saving.
        /// </summary>
        public async Task SetPrintOptions(PrintOptions printOptions)
        {
            await _printingData.SetPrintingOptions(printOptions).ConfigureAwait(false);
        }

        /// <summary>
        /// Delegates entirely to the data layer, which decides whether the Default record needs
        /// creating or updating.
        /// </summary>
        public async Task CreateOrUpdateExistingDefaultPrintOptionsIfOutOfDate()
        {
            await _printingData.CreateOrUpdateExistingDefaultPrintOptionsIfOutOfDate().ConfigureAwait(false);
        }

        /// <summary>
        /// Builds the audit entries, renders them into the export, finds the connection serving the
        /// chosen printer and sends the bytes. It returns true whenever no exception was thrown.
        /// The send itself is started without being awaited, so delivery failures are not reflected
        /// in the result.
        /// </summary>
        public async Task<bool> PrintGroupSampleWithAuditLogs(GroupSample groupSample, GroupSample groupSampleForTableOfValues, GroupSamplePrintQuery query, ReviewerUser user)
        {
            if (query == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            // Computed before rendering because the entries are embedded in the export. A non-null
            // user is needed whenever any entry is produced.
            var auditLogs = await GenerateConfigChangeAuditLogsForPrintout(groupSample, query, user).ConfigureAwait(false);
            var export = await _exports.ExportGroupSample(await CreateExportDefinition(query, groupSample, groupSampleForTableOfValues).ConfigureAwait(false), auditLogs).ConfigureAwait(false);
            // The connection is looked up by printer name. An empty id is still passed on, and
            // SendToPrinter then sends without selecting a connection.
            var connectionId = await _printers.GetPrintingServiceConnection(query.Options.PrinterName).ConfigureAwait(false);
            await SendToPrinter(connectionId, query.Options.PrinterName, export.Content, query.Options.PaperSize.ToString()).ConfigureAwait(false);

            return true;
        }

        /// <summary>
        /// Same as the audit-log variant, but passes null for the audit entries, so nothing about
        /// configuration changes is rendered.
        /// </summary>
        public async Task<bool> PrintGroupSample(GroupSample groupSample, GroupSample groupSampleForTableOfValues, GroupSamplePrintQuery query)
        {
            if (query == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            var export = await _exports.ExportGroupSample(await CreateExportDefinition(query, groupSample, groupSampleForTableOfValues).ConfigureAwait(false), null).ConfigureAwait(false);
            var connectionId = await _printers.GetPrintingServiceConnection(query.Options.PrinterName).ConfigureAwait(false);
            await SendToPrinter(connectionId, query.Options.PrinterName, export.Content, query.Options.PaperSize.ToString()).ConfigureAwait(false);

            return true;
        }

        /// <summary>
        /// Download counterpart of PrintGroupSampleWithAuditLogs. It returns the rendered export
        /// instead of resolving a printer and sending it.
        /// </summary>
        public async Task<GroupSampleExport> PrintDownloadGroupSampleWithAuditLogs(GroupSample groupSample, GroupSample groupSampleForTableOfValues, GroupSamplePrintQuery query, ReviewerUser user)
        {
            var auditLogs = await GenerateConfigChangeAuditLogsForPrintout(groupSample, query, user).ConfigureAwait(false);

            return await _exports.ExportGroupSample(await CreateExportDefinition(query, groupSample, groupSampleForTableOfValues).ConfigureAwait(false), auditLogs).ConfigureAwait(false);
        }

        /// <summary>
        /// Renders without audit entries and returns the export to the caller. Nothing is sent to a
        /// printer.
        /// </summary>
        public async Task<GroupSampleExport> PrintDownloadGroupSample(GroupSample groupSample, GroupSample groupSampleForTableOfValues, GroupSamplePrintQuery query)
        {
            return await _exports.ExportGroupSample(await CreateExportDefinition(query, groupSample, groupSampleForTableOfValues).ConfigureAwait(false), null).ConfigureAwait(false);
        }

        /// <summary>
        /// Builds the log report definition and enriches each log entry before rendering it as
        /// HTML. The entries are changed in place, so the caller's response object also gains the
        /// ReasonDiff values.
        /// </summary>
        public async Task<LogReportExport> GenerateLogReport(ElasticUserHistoryResponse logs, PageableQuery query)
        {
            var definition = await CreateLogReportDefinition(query).ConfigureAwait(false);

            if (logs != null)
            {
                // Each entry is formatted into a JSON string using the translated "value was" and
                // "value is" labels. Its "Changes" property is copied into ReasonDiff. An entry
                // without that property gets an empty string rather than null.
                logs.Logs.ForEach(log =>
                {
                    var formatted = JObject.Parse(_elasticUserHistoryStore.FormatMessageForUhhLog(log,
                        _translations.Translate(TranslationKey.ValueWas, Consts.NONE),
                        _translations.Translate(TranslationKey.ValueIs, Consts.NONE)));
                    log.ReasonDiff = formatted["Changes"] != null ? formatted["Changes"].ToString() : string.Empty;
                });
            }

            var export = await _exports.ExportAuditLogAsHtml(definition, logs).ConfigureAwait(false);

            return export;
        }

        /// <summary>
        /// OutputPDF selects HTML rendering (for PDF output) or CSV. Both paths use the same
        /// definition from CreateScheduledReportDefinition, so only the exporter differs.
        /// </summary>
        public async Task<LogReportExport> GenerateScheduledReport(ScheduledReport reportConfig, ReviewerUser user)
        {
            if (reportConfig.OutputPDF)
            {
                return await _exports.ExportScheduledReportAsHtml(await CreateScheduledReportDefinition(reportConfig).ConfigureAwait(false)).ConfigureAwait(false);
            }
            else
            {
                return await _exports.ExportScheduledReportToCsv(await CreateScheduledReportDefinition(reportConfig).ConfigureAwait(false)).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// A null sample throws here. A sample whose DaylightSavings is null yields an empty
        /// preview instead of rendered HTML. Hidden scales are applied inside
        /// CreateExportDefinition.
        /// </summary>
        public async Task<PrintPreview> PrintPreviewGroupSampleWithAuditLogs(GroupSample groupSample, GroupSample groupSampleForTableOfValues, GroupSamplePrintQuery query, ReviewerUser user)
        {
            if (groupSample == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            var auditLogs = await GenerateConfigChangeAuditLogsForPrintout(groupSample, query, user).ConfigureAwait(false);

            // A DaylightSavings value is required before anything is rendered. Otherwise the
            // caller gets Content set to an empty string, not null.
            if (groupSample.DaylightSavings != null)
            {
                var html = await _exports.ExportGroupSampleAsHtml(await CreateExportDefinition(query, groupSample, groupSampleForTableOfValues).ConfigureAwait(false), auditLogs).ConfigureAwait(false);

                return new PrintPreview
                {
                    Content = html
                };
            }

            return new PrintPreview
            {
                Content = string.Empty
            };
        }

        /// <summary>
        /// Preview without audit entries. It follows the same DaylightSavings rule as the audit-log
        /// variant.
        /// </summary>
        public async Task<PrintPreview> PrintPreviewGroupSample(GroupSample groupSample, GroupSample groupSampleForTableOfValues, GroupSamplePrintQuery query)
        {
            if (groupSample == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            if (groupSample.DaylightSavings != null)
            {
                //hide channels from scales specified in printoptions before outputting content later.
                if (query.Options != null && query.Options.HiddenScales != null)
                {
                    foreach (var channelId in query.Options.HiddenScales)
                    {
                        var channel = groupSample.Channels.FirstOrDefault(x => x.ChannelUniqueId == channelId);
                        if (channel != null)
                        {
                            channel.HiddenScale = true;
                        }
                    }
                }

                var html = await _exports.ExportGroupSampleAsHtml(await CreateExportDefinition(query, groupSample, groupSampleForTableOfValues).ConfigureAwait(false)).ConfigureAwait(false);

                return new PrintPreview
                {
                    Content = html
                };
            }

            return new PrintPreview
            {
                Content = string.Empty
            };
        }

        /// <summary>
        /// Stores the header image through the data layer without any checks.
        /// </summary>
        public async Task SetPrintHeaderImage(PrintHeaderImage printHeaderImage)
        {
            await _printingData.SetPrintHeaderImage(printHeaderImage).ConfigureAwait(false);
        }

        //IMPORTANT - Make sure to updatE GetPrintEntriesByGroupIdAndBatchId() if any changes are made to it!
        public async Task<List<PrintEntry>> GetPrintEntriesByGroupId(string groupId, DateTime start, DateTime end)
        {
            // Delegates to the data layer, filtering by group and the start/end window.
            return await _printingData.GetPrintEntriesByGroupId(groupId, start, end).ConfigureAwait(false);
        }

        //NOTE - Make sure to update GetPrintEntriesByGroupId() if any changes are made to it!
        public async Task<List<PrintEntry>> GetPrintEntriesByGroupIdAndBatchId(string groupId, List<string> batchIdList, DateTime start, DateTime end)
        {
            // Same window query as GetPrintEntriesByGroupId, narrowed to the listed batch ids.
            return await _printingData.GetPrintEntriesByGroupIdAndBatchId(groupId, batchIdList, start, end).ConfigureAwait(false);
        }

        public async Task<List<PrintEntry>> GetPrintEntriesByBatchId(string groupId, DateTime groupStart, DateTime start, DateTime end)
        {
            // Passes both the group start time and the query window through to the data layer.
            return await _printingData.GetPrintEntriesByBatchId(groupId, groupStart, start, end).ConfigureAwait(false);
        }

        /// <summary>
        /// Resends a stored file to the printer configured for the group. Blank arguments throw
        /// before any lookup. The options are read as the system user with a null user, so
        /// GetPrintOptions may save reconciled detail settings as a side effect.
        /// </summary>
        public async Task Reprint(string fileLocation, string groupId)
        {
            if (string.IsNullOrWhiteSpace(fileLocation) || string.IsNullOrWhiteSpace(groupId))
            {
                throw new ArgumentNullException();
            }

            var printingOptions = await GetPrintOptions(new PrintOptionsQuery() { GroupId = groupId, UserName = Consts.SystemUser }, null).ConfigureAwait(false);
            var connectionId = await _printers.GetPrintingServiceConnection(printingOptions.PrinterName).ConfigureAwait(false);
            var content = await _fileStorage.GetFileContent(fileLocation).ConfigureAwait(false);

            // A missing connection throws, so Reprint never reaches the SendToPrinter branch that
            // sends without selecting a connection.
            if (string.IsNullOrWhiteSpace(connectionId) || string.IsNullOrWhiteSpace(connectionId))
            {
                throw new ArgumentNullException();
            }

            await SendToPrinter(connectionId, printingOptions.PrinterName, content, printingOptions.PaperSize.ToString()).ConfigureAwait(false);
        }

        /// <summary>
        /// Joins up to three translated parts with ", ". These are the instrument (when enabled and
        /// the name is not empty), the group name, and the batch (when enabled and a batch name
        /// exists). Each translation contains a placeholder (%I%, %G% or %S0%) that is replaced.
        /// With instrument and batch on, group off and batch "B7", the result is "&lt;instrument
        /// text&gt;, &lt;batch text with B7&gt;". With nothing enabled it is an empty string.
        /// </summary>
        private async Task<string> GenerateChartSubTitle(PrintOptions printingOptions, Group group, string batchName, string language)
        {
            var subTitle = string.Empty;

            // The batch part requires both the option and a non-empty name. The comma logic below
            // uses this combined flag, so no trailing comma appears when the batch name is
            // missing.
            bool printBatch = printingOptions.BatchIdInTitle && !string.IsNullOrEmpty(batchName);

            if (printingOptions.InstrumentIdInTitle)

            {
                if (group.Instrument != null && group.Instrument.InstrumentName != string.Empty)
                {
                    subTitle += _translations.Translate(TranslationKey.PrintInstrument, language)
                       .Replace("%I%", group.Instrument.InstrumentName);

                    if (printingOptions.GroupNameInTitle || printBatch)
                    {
                        subTitle += ", ";
                    }
                }
            }

            if (printingOptions.GroupNameInTitle)
            {
                subTitle += _translations.Translate(TranslationKey.PrintGroup, language)
                   .Replace("%G%", group.GroupName);
                if (printBatch)
                {
                    subTitle += ", ";
                }
            }

            if (printBatch)
            {
                subTitle += _translations.Translate(TranslationKey.PrintBatchFull, language)
                    .Replace("%S0%", batchName);
            }

            return subTitle;
        }

        /// <summary>
        /// Assembles everything the exporter needs. It loads optional cursor statistics, derives a
        /// display group, looks up the batch name, marks hidden scales, and maps the
        /// chart-type-specific options. It then converts the chart height and rescales the
        /// page-capacity numbers to the content size. The sample passed in is changed in place,
        /// because hidden channels get HiddenScale set.
        /// </summary>
        private async Task<ChartExportDefinition> CreateExportDefinition(GroupSamplePrintQuery query, GroupSample sample, GroupSample sampleForTableOfValues)
        {
            GroupSampleStatistics statistics = null;

            // Statistics are loaded only when the active chart type's cursor-stats option is on.
            // The range is taken from the two cursor positions. Spreadsheet and any other chart
            // type never load statistics here.
            if ((query.ChartType == "linear" && query.Options.IncludeCursorStats) ||
                (query.ChartType == "circular" && query.Options.IncludeCursorStatsCircular))
            {
                var statsQuery = new GroupSampleStatisticsQuery()
                {
                    GroupId = query.GroupId,
                    Start = query.SingleCursorPos,
                    End = query.DualCursorPos
                };

                statistics = await _groupSamples.GetGroupSampleStatistics(statsQuery).ConfigureAwait(false);

                // For boolean-like channels (Boolean, Mono, BooleanFloat) the channel's active and
                // inactive labels are copied onto the statistic so the output can show text
                // instead of raw states. Statistics with no matching channel are left unchanged.
                foreach (var stat in statistics.Statistics)
                {
                    var channel = sample.Channels.FirstOrDefault(c => c.ChannelUniqueId == stat.ChannelUniqueId);
                    if (channel is { ChannelSubType: ChannelSubType.Boolean or ChannelSubType.Mono or ChannelSubType.BooleanFloat })
                    {
                        stat.ActiveText = channel.ActiveText;
                        stat.InactiveText = channel.InactiveText;
                    }
                }
            }

            // A values table at the requested interval can be rendered only when the caller
            // supplied a separate sample for it.
            bool canRenderValuesTable = sampleForTableOfValues is not null;

            // The distinct source group ids behind the channels. For a custom group these are the
            // original groups and become the synthetic group's OriginalGroups.
            var originalGroupIds = sample.Channels.Select(y => y.Group.GroupId).Distinct().ToList();

            var originalGroups = sample.Channels.Select(y => y.Group).Distinct().ToList();

            var groups = await _elasticGroupData.GetGroups(new List<string> { query.GroupId }).ConfigureAwait(false);

            // A standard group takes its name from the stored record for query.GroupId, which is
            // assumed to exist. A custom group keeps the name carried by the sample.
            var groupName = !sample.IsCustomGroup ? groups.FirstOrDefault().GroupName : sample.GroupName;
            // A custom group whose channels span more than one group and more than one distinct
            // instrument name/MAC pair is shown as the translated "virtual instrument" with an
            // empty MAC. For example, channels from groups A and B, both on one instrument with
            // the same MAC, group to a count of 1, so that instrument is used. If A and B sit on
            // different instruments, the count is 2, giving the virtual name. Other custom groups
            // use the first original group's instrument, and standard groups use the stored
            // record.
            var instrumentName = (sample.IsCustomGroup && (originalGroups.Count != 1 && originalGroups.GroupBy(b => new { b.Instrument.InstrumentName, b.Instrument.MacAddress }).Count() != 1)) ? _translations.Translate(TranslationKey.VirtualInstrument, Consts.NONE) : (sample.IsCustomGroup ? originalGroups.FirstOrDefault().Instrument.InstrumentName : groups.FirstOrDefault().InstrumentName);
            var instrumentMac = (sample.IsCustomGroup && (originalGroups.Count != 1 && originalGroups.GroupBy(b => new { b.Instrument.InstrumentName, b.Instrument.MacAddress }).Count() != 1)) ? string.Empty : (sample.IsCustomGroup ? originalGroups.FirstOrDefault().Instrument.MacAddress : groups.FirstOrDefault().MacAddr);

            // A synthetic group used only for the subtitle and the export. It combines the query's
            // id with the name and instrument resolved above.
            var group = new Group()
            {
                GroupId = query.GroupId,
                GroupName = groupName,
                Instrument = new Instrument
                {
                    InstrumentName = instrumentName,
                    MacAddress = instrumentMac
                },
                IsCustomGroup = sample.IsCustomGroup,
                OriginalGroups = originalGroupIds
            };

            // Batches belong to standard groups, so a custom group looks up its batch name through
            // its first original group. The lookup covers the requested start and end times.
            var batchparentGroup = !sample.IsCustomGroup ? query.GroupId : originalGroupIds.FirstOrDefault();
            var batchName = await _batchData.GetBatchName(batchparentGroup, query.StartTime, query.EndTime).ConfigureAwait(false);

            if (query.Options.HiddenScales == null)
            {
                query.Options.HiddenScales = new List<string>(); // safety measure to ensure scales from Global Settings are included
            }

            // Each hidden id is marked on the top-level channel and on the matching channel inside
            // every value range of every segment. Both levels are set because the exporter can
            // read either. Ids that match nothing are ignored.
            foreach (var channelUniqueId in query.Options.HiddenScales)
            {
                var channel1 = sample.Channels.FirstOrDefault(x => x.ChannelUniqueId == channelUniqueId);
                if (channel1 != null)
                {
                    channel1.HiddenScale = true;
                }

                foreach (var segment in sample.Segments)
                {
                    foreach (var range in segment.ValueRanges)
                    {
                        var legacyChannel = range.Channels.FirstOrDefault(x => x.ChannelUniqueId == channelUniqueId);
                        if (legacyChannel != null)
                        {
                            legacyChannel.HiddenScale = true;
                        }
                    }
                }
            }

            // Options are selected per chart type. "linear" uses the base options, "spreadsheet"
            // its own fields, and any other value the circular fields. Spreadsheet output never
            // includes the chart or cursor statistics. A linear message table needs both
            // IncludeMessages and IncludeMessagesSeperately. Spreadsheet values also need at least
            // one channel. The chart title is HTML-encoded because it is rendered into HTML. The
            // capacity values 175, 10 and 28 are baseline figures that are rescaled after
            // construction.
            ChartExportDefinition export = new ChartExportDefinition()
            {
                HeaderImage = query.Options.PrintImage,
                Sample = sample,
                SampleForTableOfValues = sampleForTableOfValues,
                AverageMessageCharactersPerLine = 175,
                MaxDataColumnsPerPage = 10,
                MaximumRowsPerPage = 28,
                UseDateTimeStringFormat = true,
                Language = query.Language,
                ChartTitle = WebUtility.HtmlEncode(query.Options.ChartTitle),
                ChartSubTitle = await GenerateChartSubTitle(query.Options, group, batchName, query.Language),

                End = query.EndTime,
                Start = query.StartTime,
                IncludeAuditLog = query.Options.IncludeAuditLog,
                IncludeMessagesInTable = (query.ChartType == "linear" ? (query.Options.IncludeMessages && query.Options.IncludeMessagesSeperately) :
                                         (query.ChartType == "spreadsheet" ? query.Options.IncludeMessagesSpreadsheet : query.Options.IncludeMessagesCircular)),
                IncludeValuesInTable = (query.ChartType == "linear" ? query.Options.IncludeValues :
                                       (query.ChartType == "spreadsheet" ? (sample.Channels.Count > 0 && query.Options.IncludeValuesSpreadsheet) : query.Options.IncludeValuesCircular)),
                CanRenderValuesTableAtRequestedSampleInterval = canRenderValuesTable,
                ValuesTableSampleInterval = (query.ChartType == "linear" ? query.Options.ValuesTableSampleInterval :
                                            (query.ChartType == "spreadsheet" ? query.Options.ValuesTableSampleIntervalSpreadsheet : query.Options.ValuesTableSampleIntervalCircular)),
                IncludeMessages = (query.ChartType == "linear" ? query.Options.IncludeMessages : query.ChartType == "spreadsheet" ? query.Options.IncludeMessagesSpreadsheet : query.Options.IncludeMessagesCircular),
                IncludeChart = (query.ChartType == "linear" ? query.Options.IncludeChart : query.ChartType == "spreadsheet" ? false : query.Options.IncludeChartCircular),
                IncludeCursorStats = (query.ChartType == "linear" ? query.Options.IncludeCursorStats : query.ChartType == "spreadsheet" ? false : query.Options.IncludeCursorStatsCircular),
                ChartType = query.ChartType,
                Delimiter = ",",
                IncludeHeaders = true,
                PaperSize = query.Options.PaperSize,
                ChartHeight = query.Options.ChartHeight.HasValue ? (int)query.Options.ChartHeight.Value : 0,
                ChartWidth = query.Options.ChartWidth.HasValue ? (int)query.Options.ChartWidth.Value : 0,
                FitToPages = query.Options.FitToPages,
                FitToPagesLength = query.Options.FitToPagesLength,
                FitToPagesUnits = query.Options.FitToPagesUnits,
                UseFixedScaling = query.Options.UseFixedScaling,
                UseFixedScalingValue = query.Options.UseFixedScalingValue,
                UseFixedScalingUnits = query.Options.UseFixedScalingUnits,
                VerticalStart = query.VerticalStart,
                VerticalEnd = query.VerticalEnd,
                SingleCursorPos = query.SingleCursorPos,
                DualCursorPos = query.DualCursorPos,
                NumMajorGridLines = query.Options.NumMajorGridLines,
                NumMinorGridLines = query.Options.NumMinorGridLines,
                SampleInterval = query.SampleInterval,
                OriginalRequestedSampleInterval = query.OriginalRequestedSampleInterval,
                PrintAuthorisingUser = query.UserName,
                Group = group,
                Statistics = statistics,
                PrintDetailSettings = query.Options.PrintDetailSettings
            };

            // A chart height of 0, meaning unset, falls back to the definition's ContentHeight.
            // Any unit other than "mm" is converted to millimetres by multiplying by 25.4 and
            // truncating, so a height of 4 becomes 101.
            if (export.ChartHeight == 0)
            {
                export.ChartHeight = export.ContentHeight;
            }
            else if (query.Options.ChartHeightUnit.ToLowerInvariant() != "mm")
            {
                export.ChartHeight = (int)(export.ChartHeight * 25.4f);
            }

            //Scale fonts etc. if we're using page sizes not currently supported
            export.AverageMessageCharactersPerLine = (int)Math.Floor((export.AverageMessageCharactersPerLine / 302d) * export.ContentWidth);
            // This and the preceding line scale each capacity linearly from its baseline to the
            // actual content size, rounding down. With the same baseline, a content width of 151
            // gives 10/302*151 = 5 data columns per page. Rows scale with ContentHeight against
            // 185 in the same way.
            export.MaxDataColumnsPerPage = (int)Math.Floor((export.MaxDataColumnsPerPage / 302d) * export.ContentWidth);
            export.MaximumRowsPerPage = (int)Math.Floor((export.MaximumRowsPerPage / 185d) * export.ContentHeight);
            // Set separately from the subtitle, which includes the batch name only when
            // BatchIdInTitle is on. The definition therefore always carries the name for the
            // exporter.
            export.BatchName = batchName;

            return export;
        }

        /// <summary>
        /// Builds a fixed A4 definition with a 270 by 175 content area for the audit log report.
        /// ShowTimeZone defaults to true when no global options are stored. AllLogTypesSelected
        /// compares only counts: it is true when the number of selected types equals the number of
        /// names in ElasticUserHistoryType. SelectedLogTypes must therefore be non-null.
        /// </summary>
        private async Task<LogReportDefinition> CreateLogReportDefinition(PageableQuery query)
        {
            var globalOptions = await _elasticGlobalOptionsData.GetGlobalOptions().ConfigureAwait(false);

            var export = new LogReportDefinition
            {
                AverageMessageCharactersPerLine = 175,
                MaxDataColumnsPerPage = 10,
                MaximumRowsPerPage = 28,
                PaperSize = PaperSize.A4,
                Start = query.StartTime,
                End = query.EndTime,
                PrintAuthorisingUser = query.PrintAuthorisingUserName,
                LogTargetUser = query.UserName,
                LogSearchTerm = query.SearchTerm,
                SelectedLogTypes = query.SelectedLogTypes,
                AllLogTypesSelected = Enum.GetNames(typeof(ElasticUserHistoryType)).Length == query.SelectedLogTypes.Count,
                ContentWidth = 270,
                ContentHeight = 175,
                ShowTimeZone = globalOptions != null ? globalOptions.ShowTimeZone : true,
            };

            //Scale fonts etc. if we're using page sizes not currently supported
            export.AverageMessageCharactersPerLine = (int)Math.Floor((export.AverageMessageCharactersPerLine / 302d) * export.ContentWidth);
            // Together with the line above, and with the fixed 270 by 175 area, this gives
            // 175/302*270 = 156.46, so 156 characters per line, and 10/302*270 = 8.94, so 8
            // columns. Rows come out as 28/185*175 = 26.49, so 26.
            export.MaxDataColumnsPerPage = (int)Math.Floor((export.MaxDataColumnsPerPage / 302d) * export.ContentWidth);
            export.MaximumRowsPerPage = (int)Math.Floor((export.MaximumRowsPerPage / 185d) * export.ContentHeight);

            return export;
        }

        /// <summary>
        /// Reads the group's options straight from the data layer, falling back to Default. It does
        /// not call GetPrintOptions, so neither the detail-setting reconciliation nor the layout
        /// override applies here. The language is the global OutputLanguage unless the report asks
        /// for the browser language or no global options exist. In those cases it is the current
        /// browser language, or EN when that is null. Headers are always on for PDF output, and the
        /// row baseline is 32.
        /// </summary>
        private async Task<ScheduledReportDefinition> CreateScheduledReportDefinition(ScheduledReport reportConfig)
        {
            var globalOptionsSettings = await _globalOptionsService.GetGlobalOptions().ConfigureAwait(false);
            var printOptions = await _printingData.GetPrintingOptions(reportConfig.GroupId).ConfigureAwait(false);

            if (printOptions == null)
            {
                printOptions = await _printingData.GetPrintingOptions("Default").ConfigureAwait(false);
            }

            var export = new ScheduledReportDefinition
            {
                ReportConfig = reportConfig,
                AverageMessageCharactersPerLine = 175,
                MaxDataColumnsPerPage = 10,
                MaximumRowsPerPage = 32,
                PaperSize = PaperSize.A4,
                ContentWidth = 270,
                ContentHeight = 175,
                ChartWidth = 270,
                ChartHeight = 175,
                SplitChannels = true,
                Start = reportConfig.CustomStart,
                End = reportConfig.CustomEnd,
                Language = !reportConfig.UseBrowserLanguage && globalOptionsSettings != null ? globalOptionsSettings.OutputLanguage : BrowserLanguage.CurrentBrowserLanguage ?? Consts.EN,
                HeaderImage = printOptions.PrintImage,
                PrintAuthorisingUser = reportConfig.PrintAuthorisingUser,
                FitToPages = printOptions.FitToPages,
                FitToPagesLength = printOptions.FitToPagesLength,
                FitToPagesUnits = printOptions.FitToPagesUnits,
                UseFixedScaling = printOptions.UseFixedScaling,
                UseFixedScalingValue = printOptions.UseFixedScalingValue,
                UseDateTimeStringFormat = true,
                VerticalStart = 0,
                VerticalEnd = 100,
                NumMajorGridLines = printOptions.NumMajorGridLines,
                NumMinorGridLines = printOptions.NumMinorGridLines,
                SampleInterval = reportConfig.SampleInterval,
                IncludeHeaders = reportConfig.OutputPDF || reportConfig.IncludeHeaders,
                IncludeMessages = reportConfig.IncludeMessages,
                IncludeValues = reportConfig.IncludeValues,
                ShowDateAsText = reportConfig.ShowDateAsText,
            };

            //Scale fonts etc. if we're using page sizes not currently supported
            export.AverageMessageCharactersPerLine = (int)Math.Floor((export.AverageMessageCharactersPerLine / 302d) * export.ContentWidth);
            // With the fixed 270 by 175 area the results are 156 characters per line and 8
            // columns. Rows come from the higher baseline, 32/185*175 = 30.27, so 30.
            export.MaxDataColumnsPerPage = (int)Math.Floor((export.MaxDataColumnsPerPage / 302d) * export.ContentWidth);
            export.MaximumRowsPerPage = (int)Math.Floor((export.MaximumRowsPerPage / 185d) * export.ContentHeight);

            return export;
        }

        /// <summary>
        /// Asks a connected printing service for its printers and merges them with the stored
        /// selection. A fresh query id is sent with the request, and the reply is awaited from
        /// PrintHub under the query id followed by the connection id. The current HTTP user must
        /// have the name-identifier claim, because First throws otherwise. The method returns null
        /// when PrintHub yields no list.
        /// </summary>
        public async Task<List<Printer>> GetPrinterList(string uId)
        {
            var queryId = Guid.NewGuid().ToString();

            var selectedPrinters = await _printers.GetAllPrinters().ConfigureAwait(false);

            var serviceConnection = await _serviceUser.GetServiceUserByUid(uId).ConfigureAwait(false);

            var connectionId = PrintHub.GetConnectionId(serviceConnection.UId);
            _apiToClientConnection.SetConnectionId(connectionId);
            var user = _httpContextAccessor.HttpContext.User;

            await _apiToClientConnection.SendAsync("GetPrinterList",
                queryId,
                (user.Claims.First(x => x.Type == Consts.ClaimsPrincipalNameIdentifierType)).Value, _translations.Translate(TranslationKey.RequestedBy, Consts.NONE) + " " + user.Identity.Name
            ).ConfigureAwait(false);

            var printerList = await PrintHub.GetPrinterListResult(queryId + connectionId).ConfigureAwait(false);

            if (printerList != null)
            {
                var result = new List<Printer>();
                // A reported printer counts as Selected only if a stored record with the same name
                // is selected. Every entry is tagged with the service user's ServicesId.
                foreach (var printer in printerList)
                {
                    result.Add(new Printer
                    {
                        PrinterName = printer.PrinterName,
                        Selected = selectedPrinters.Any(x => x.PrinterName == printer.PrinterName && x.Selected),
                        ServerId = serviceConnection.ServicesId
                    });
                }

                // Stored printers the service no longer reports are kept in the result, flagged
                // Removed. UpdatePrinters is called with the growing result each time one is
                // appended. When every stored printer was reported, nothing is saved.
                foreach (var p in selectedPrinters)
                {
                    if (!result.Any(x => x.PrinterName == p.PrinterName))
                    {
                        p.Removed = true;
                        result.Add(p);

                        await _printers.UpdatePrinters(result).ConfigureAwait(false);
                    }
                }

                return result;
            }

            return null;
        }

        /// <summary>
        /// Picks up the HTTP user when there is one. Background batch printing runs without one and
        /// sends empty requester fields. An empty printer name means nothing is sent. The overload
        /// below starts the sends without awaiting them, so this method returns a completed task.
        /// The catch logs and rethrows only what is thrown before a send is started, such as a
        /// missing name-identifier claim.
        /// </summary>
        private Task SendToPrinter(string connectionId, string printerName, byte[] content, string paperSize)
        {
            ClaimsPrincipal user = null;

            if (_httpContextAccessor != null &&
                _httpContextAccessor.HttpContext != null &&
                _httpContextAccessor.HttpContext.User != null)
            {
                user = _httpContextAccessor.HttpContext.User;
               
            }

            try
            {
                if (!string.IsNullOrEmpty(printerName))
                {
                    SendToPrinter(connectionId, printerName, content, paperSize, user);
                }

                return Task.CompletedTask;
            }
            catch(Exception ex)
            {
                _logger.Error(ex, "Error while sending to Printer");
                throw;
            }
        }

        /// <summary>
        /// Chooses among four sends according to whether a user and a connection id are present.
        /// With a user, the request carries the user's name-identifier claim and "Requested by
        /// &lt;name&gt;"; without one, both are empty strings. SetConnectionId is called only for a
        /// non-empty id. The argument order (query id, requester id, requester text, bytes,
        /// printer, paper size) is the same in every branch.
        /// </summary>
        private void SendToPrinter(string connectionId, string printerName, byte[] content, string paperSize, ClaimsPrincipal user)
        {
            var queryId = Guid.NewGuid().ToString();

            if (user != null)
            {
                if (!string.IsNullOrEmpty(connectionId))
                {
                    _apiToClientConnection.SetConnectionId(connectionId);
                    _ = _apiToClientConnection.SendAsync("PrintDocument",
                        queryId,
                        (user.Claims.First(x => x.Type == Consts.ClaimsPrincipalNameIdentifierType)).Value, "Requested by " + user.Identity.Name,
                        content,
                        printerName,
                        paperSize
                    );
                }
                else
                {
                    _ = _apiToClientConnection.SendAsync("PrintDocument",
                        queryId,
                        (user.Claims.First(x => x.Type == Consts.ClaimsPrincipalNameIdentifierType)).Value, "Requested by " + user.Identity.Name,
                        content,
                        printerName,
                        paperSize
                    );
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(connectionId))
                {
                    _apiToClientConnection.SetConnectionId(connectionId);
                    _ = _apiToClientConnection.SendAsync("PrintDocument",
                         queryId,
                        string.Empty, string.Empty,
                        content,
                        printerName,
                        paperSize
                    );
                }
                else
                {
                    _ = _apiToClientConnection.SendAsync("PrintDocument",
                        queryId,
                        string.Empty, string.Empty,
                        content,
                        printerName,
                        paperSize
                    );
                }
            }
        }

        /// <summary>
        /// Returns at once when batches are disabled globally, even for a null list. Otherwise a
        /// null list throws. Each id whose batch exists and has no Printed value is generated while
        /// holding the shared EndOfBatchLock, so only one batch is produced at a time. The release
        /// in finally keeps one failing batch from blocking the others.
        /// </summary>
        public async Task PrintCompletedBatches(List<string> completedBatches)
        {
            if (AppConstants.DisableAllBatches)
            {
                return;
            }

            if (completedBatches == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            foreach (var completedBatch in completedBatches)
            {
                var batch = await _groupSamples.GetBatch(completedBatch).ConfigureAwait(false);
                if (batch != null && !batch.Printed.HasValue)
                {
                    await AppConstants.EndOfBatchLock.WaitAsync().ConfigureAwait(false); // don't do this if other batches are being done
                    try
                    {
                        await GenerateAndPrintCompletedBatchContent(batch, completedBatch).ConfigureAwait(false);
                    }
                    finally
                    {
                        AppConstants.EndOfBatchLock.Release();
                    }
                }
            }
        }

        /// <summary>
        /// Prints a finished batch for its standard group and for every custom group that
        /// GetCustomGroupsReadyForPrintEndOfBatch returns. For each group with PrintBatch enabled
        /// it fetches the sample, renders and sends it, or renders an error page when fetching
        /// fails. It then archives the result, optionally copies it to the user folder, and records
        /// the print entry. Groups with PrintBatch off produce nothing.
        /// </summary>
        private async Task GenerateAndPrintCompletedBatchContent(Batch batch, string completedBatch)
        {
            List<Group> standardGroupAndAssociatedCustomGroups = new List<Group>();
            var standardGroup = await _groupData.GetGroup(batch.GroupId).ConfigureAwait(false);
            if (standardGroup != null)
            {
                standardGroupAndAssociatedCustomGroups.Add(standardGroup);
            }
            var customGroups = await _groups.GetCustomGroupsReadyForPrintEndOfBatch(batch);
            standardGroupAndAssociatedCustomGroups.AddRange(customGroups);

            var globalOptionsSettings = await _globalOptionsService.GetGlobalOptions().ConfigureAwait(false);

            foreach (var _group in standardGroupAndAssociatedCustomGroups)
            {
                // Read as the system user with a null user, so no role filtering applies.
                // Reconciled detail settings may be saved as a side effect.
                var printingOptions = await GetPrintOptions(new PrintOptionsQuery() { GroupId = _group.GroupId, UserName = Consts.SystemUser }, null).ConfigureAwait(false);

                if (_group.IsCustomGroup)
                {
                    //for custom groups, we can't rely on arbitrary subsets of message types from the standard groups to have have the same ids - because not all messages from one are in the other.
                    //Instead we need to keep the names, and use the names when the custom group is the parent group.
                    var msgTypes = _group.MessageTypes;
                    // Each stored name is parsed into MessageType. A name that is not a member
                    // throws and aborts this batch, and the caller's finally still releases the
                    // lock.
                    printingOptions.MessageTypes = msgTypes.Select(mt => (MessageType)Enum.Parse(typeof(MessageType), mt)).ToList();
                }

                if (printingOptions != null && printingOptions.PrintBatch)
                {
                    // "linear" selects the linear settings. Any other value uses the spreadsheet
                    // settings, with the chart turned off.
                    var chartTypeForPEOB = printingOptions.DefaultChartTypeForPEOB;

                    // Every channel of the group is requested, identified by its string form.
                    var includedChannels = _group.Channels.Select(x => x.ToString()).ToList();

                    var query = new GroupSampleQuery
                    {
                        ChartType = chartTypeForPEOB,
                        Start = batch.Start,
                        End = batch.End,
                        GroupId = _group.GroupId,
                        IncludedChannels = includedChannels,
                        IncludedMessageTypeIds = printingOptions.MessageTypes,
                        IncludeMessages = chartTypeForPEOB == "linear" ? printingOptions.IncludeMessages : printingOptions.IncludeMessagesSpreadsheet,
                        IncludeValues = chartTypeForPEOB == "linear" ? printingOptions.IncludeValues : printingOptions.IncludeValuesSpreadsheet,
                        IncludeChart = chartTypeForPEOB == "linear" ? printingOptions.IncludeChart : false,

                        ApplyPointProperties = true,
                        SampleInterval = chartTypeForPEOB == "linear" ? printingOptions.SampleIntervalForPrintEndOfBatch : printingOptions.SampleIntervalForPrintEndOfBatchSpreadsheet,
                        ValuesTableSampleInterval = chartTypeForPEOB == "linear" ? printingOptions.ValuesTableSampleInterval : printingOptions.SampleIntervalForPrintEndOfBatchSpreadsheet,
                    };

                    // Any exception while fetching a sample is treated as too many data points.
                    // The batch then gets the error page instead of a chart.
                    var TOO_MANY_DPS = false;

                    GroupSample batchSample = null;
                    try
                    {
                        batchSample = await _groupSamples.GetGroupSampleForScheduledReport(query).ConfigureAwait(false);
                    }
                    catch
                    {
                        TOO_MANY_DPS = true;
                    }

                    GroupSample batchSampleForTableOfValues = null;
                    if (!TOO_MANY_DPS && query.IncludeValues)
                    {
                        // When the chart and table intervals match, the chart sample is reused and
                        // no second fetch is made.
                        if (query.SampleInterval == query.ValuesTableSampleInterval)
                        {
                            batchSampleForTableOfValues = batchSample;
                        }
                        else
                        {
                            // The query is switched to the table interval and flagged as a table
                            // query for one fetch, then restored. The export definition below
                            // reads query.SampleInterval and must get the chart interval.
                            var previousSi = query.SampleInterval;

                            query.SampleInterval = query.ValuesTableSampleInterval;
                            query.IsPrintTableQuery = true;
                            try
                            {
                                batchSampleForTableOfValues = await _groupSamples.GetGroupSampleForScheduledReport(query).ConfigureAwait(false);
                            }
                            catch
                            {
                                TOO_MANY_DPS = true;
                            }

                            if (batchSampleForTableOfValues != null)
                            {
                                // If some but not all channels came back empty, the points of
                                // every channel are cleared. For example, 3 empty out of 5 clears
                                // all 5, while 0 or 5 empty out of 5 leaves the data unchanged.
                                var emptyChannels = batchSampleForTableOfValues.Channels.Where(c => c.DataPoints.Count == 0).Count();
                                if (emptyChannels > 0 && emptyChannels != batchSampleForTableOfValues.Channels.Count)
                                {
                                    batchSampleForTableOfValues.Channels.ForEach(c => c.DataPoints = new List<ChannelDataPoint>()); // don't crash the exporter like this!
                                }
                            }

                            //revert any changes made
                            query.SampleInterval = previousSi;
                            query.IsPrintTableQuery = false;
                        }
                    }

                    // Uses the global output language, then the current browser language, then EN.
                    var language = globalOptionsSettings.OutputLanguage ?? BrowserLanguage.CurrentBrowserLanguage ?? Consts.EN;

                    GroupSampleExport export;
                    if (!TOO_MANY_DPS)
                    {
                        // The definition is built as "Automatic Print" over the batch's start and
                        // end, with the full vertical range 0 to 100 and the chart sample
                        // interval. The print is sent before the file is archived below.
                        var exportDefinition = await CreateExportDefinition(new GroupSamplePrintQuery()
                        {
                            ChartType = chartTypeForPEOB,
                            Language = language,
                            GroupId = _group.GroupId,
                            Options = printingOptions,
                            UserName = "Automatic Print",
                            StartTime = batch.Start,
                            EndTime = batch.End,
                            VerticalStart = 0,
                            VerticalEnd = 100,
                            SampleInterval = query.SampleInterval
                        }, batchSample, batchSampleForTableOfValues).ConfigureAwait(false);

                        export = await _exports.ExportGroupSample(exportDefinition, null).ConfigureAwait(false);

                        var connectionId = await _printers.GetPrintingServiceConnection(printingOptions.PrinterName).ConfigureAwait(false);
                        await SendToPrinter(connectionId, printingOptions.PrinterName, export.Content, printingOptions.PaperSize.ToString()).ConfigureAwait(false);
                    }
                    else
                    {
                        // The error page names the instrument with its MAC, the group and the
                        // batch under a translated heading, so the archived file still identifies
                        // the batch.
                        var errorMsg =
                            $"<h1> {_translations.Translate(TranslationKey.CannotProduceReportAtRequestedSampleInterval, language).ToString()} </h1>" +
                            $"<p1> {_translations.Translate(TranslationKey.Instrument, language).ToString()}: {_group.Instrument.InstrumentName} ({_group.Instrument.MacAddress}) </p1>" +
                            $"<p1> {_translations.Translate(TranslationKey.Group, language).ToString()}: {_group.GroupName} </p1>" +
                            $"<p1> {_translations.Translate(TranslationKey.Batch, language).ToString()}: {batch.BatchName}";
                        export = await _exports.ExportFaildPEOBGroupSample(errorMsg).ConfigureAwait(false);
                    }

                    // a PDF of the batch has been generated, now stash it on disk somewhere.

                    var printArchivePath = Path.Combine(_fileStorage.GetCommonDataPath(), _configuration.ArchivePath, "batchprints",
                        Utils.NormalizePath($"{ _group.Instrument.InstrumentName}_{_group.Instrument.MacAddress}"),
                        Utils.NormalizePath($"{_group.GroupName}_{_group.GroupId}"),
                        Utils.NormalizePath($"{batch.BatchName}_{batch.End.ToString("yyyyMMddHHmmss")}.pdf"));

                    _fileStorage.CreateFile(printArchivePath, export.Content);

                    //User folder export?
                    if (printingOptions != null && !string.IsNullOrEmpty(printingOptions.UserFolder))
                    {
                        try
                        {
                            if (Directory.Exists(printingOptions.UserFolder))
                            {
                                var filename = batch.BatchName + "_" + batch.End.ToString("yyyyMMddHHmmss") + ".pdf";

                                char[] invalids = System.IO.Path.GetInvalidFileNameChars();
                                foreach (char invalid in invalids)
                                {
                                    filename = filename.Replace(invalid, '_');
                                }

                                printArchivePath = Path.Combine(printingOptions.UserFolder, filename);
                                _fileStorage.CreateFile(printArchivePath, export.Content);
                            }
                            else
                            {
                                // With the folder missing, printArchivePath keeps the archive
                                // location, and that location is recorded.
                                await _syslogService.AddUserLog(null, null, ElasticUserHistoryType.ErrorMessage, "error", _translations.Translate(TranslationKey.InvalidUserFolderWhenPrintingBatch, Consts.NONE).Replace("%1", printingOptions.UserFolder).Replace("%2", export.FileName), NextGen.LicenseManager.Api.Services.Brick.Features != null && NextGen.LicenseManager.Api.Services.Brick.Features.Any(x => x.Code == ReviewerFeatures.AuditorAddon), string.Empty).ConfigureAwait(false);
                            }
                        }
                        catch
                        {
                            await _syslogService.AddUserLog(null, null, ElasticUserHistoryType.ErrorMessage, "error", _translations.Translate(TranslationKey.InvalidUserFolderWhenPrintingBatchUnableToWrite, Consts.NONE).Replace("%1", printingOptions.UserFolder).Replace("%2", export.FileName), NextGen.LicenseManager.Api.Services.Brick.Features != null && NextGen.LicenseManager.Api.Services.Brick.Features.Any(x => x.Code == ReviewerFeatures.AuditorAddon), string.Empty).ConfigureAwait(false);
                        }
                    }

                    //The file has been written, now save it in the print db.
                    await _printingData.CreatePrintEntry(_group.GroupId, completedBatch, batch.BatchName, batch.End, printArchivePath).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Both ids must be non-blank. The entries come from the Elasticsearch store's own
        /// PrintEntry model, not the domain one.
        /// </summary>
        public async Task<IReadOnlyCollection<Evritor.Reviewer.Data.ElasticSearch.DataModels.PrintEntry>> GetPrintEntryById(string groupId, string batchId)
        {
            if (string.IsNullOrWhiteSpace(groupId) || string.IsNullOrWhiteSpace(batchId))
            {
                throw new ArgumentNullException();
            }

            return await _elasticPrintingData.GetPrintEntryById(groupId, batchId).ConfigureAwait(false);
        }

        /// <summary>
        /// Broadcasts the new instrument name with a fresh query id. No connection id is selected
        /// here.
        /// </summary>
        public async Task UpdateInstrumentName(string macAddress, string instrumentName)
        {
            var queryId = Guid.NewGuid().ToString();

            await _apiToClientConnection.SendAsync(
                "UpdateInstrumentName",
                queryId,
                macAddress,
                instrumentName
            ).ConfigureAwait(false);
        }

        /// <summary>
        /// Maps a unit word to its translation, distinguishing singular from plural. For example,
        /// "minutes" gives the Minutes translation. An unrecognised value, including null, gives
        /// the Hour translation.
        /// </summary>
        private string GetSampleUnits(string interval)
        {
            switch (interval)
            {
                case "milliseconds":
                    return _translations.Translate(TranslationKey.Milliseconds, Consts.NONE);
                case "second":
                    return _translations.Translate(TranslationKey.Second, Consts.NONE);
                case "seconds":
                    return _translations.Translate(TranslationKey.Seconds, Consts.NONE);
                case "minute":
                    return _translations.Translate(TranslationKey.Minute, Consts.NONE);
                case "minutes":
                    return _translations.Translate(TranslationKey.Minutes, Consts.NONE);
                case "hour":
                    return _translations.Translate(TranslationKey.Hour, Consts.NONE);
                case "hours":
                    return _translations.Translate(TranslationKey.Hours, Consts.NONE);
                case "day":
                    return _translations.Translate(TranslationKey.Day, Consts.NONE);
                case "days":
                    return _translations.Translate(TranslationKey.Days, Consts.NONE);
                case "week":
                    return _translations.Translate(TranslationKey.Week, Consts.NONE);
                case "weeks":
                    return _translations.Translate(TranslationKey.Weeks, Consts.NONE);
                default:
                    return _translations.Translate(TranslationKey.Hour, Consts.NONE);
            }
        }

        /// <summary>
        /// Produces audit entries describing how the printout differs from the recorded
        /// configuration. There can be one entry for a sample-interval change, one per channel left
        /// out, and entries for messages left out. Each entry is stamped with the current user's
        /// name, the current UTC time, PrintConfigChange and a dash as its result. The list is
        /// empty when nothing differs.
        /// </summary>
        private async Task<List<ElasticUserHistory>> GenerateConfigChangeAuditLogsForPrintout(GroupSample groupSample, GroupSamplePrintQuery query, ReviewerUser currentUser)
        {
            List<ElasticUserHistory> result = new List<ElasticUserHistory>();

            // The new interval is the sample's output interval for linear charts, and the
            // values-table interval of the spreadsheet or circular options otherwise. The old
            // interval is the NormalInterval of the segment that ends last. Having no segments, or
            // a new interval of 0, skips the comparison.
            var newSI = query.ChartType == "linear" ? Convert.ToInt32(groupSample.SampleIntervalOutput) : (query.ChartType == "spreadsheet" ? query.Options.ValuesTableSampleIntervalSpreadsheet : query.Options.ValuesTableSampleIntervalCircular);
            var oldSI = groupSample.Segments.OrderBy(s => s.End).LastOrDefault()?.NormalInterval;

            if (oldSI != null && newSI != 0)
            {
                if (newSI != oldSI)
                {
                    // GetSampleInterval gives an amount and a unit word, rendered as "amount
                    // unit". The old value gets "/ alternative" appended when the first segment's
                    // alternative interval differs from it. For example, new {5, minutes} against
                    // old {1, minute} with an equal alternative fills %b% with "1 <minute>" and
                    // %a% with "5 <minutes>".
                    var interval1 = SampleInterval.GetSampleInterval(newSI);
                    var value1s = interval1[0] + " " + GetSampleUnits(interval1[1]);

                    var interval2 = SampleInterval.GetSampleInterval((int)oldSI);

                    var alt = SampleInterval.GetSampleInterval(groupSample.Segments.FirstOrDefault().AlternativeInterval);

                    var value2s = interval2[0] + " " + GetSampleUnits(interval2[1]);
                    if (interval2[0] != alt[0] || interval2[1] != alt[1])
                    {
                        value2s += $" / {alt[0]} {GetSampleUnits(alt[1])}";
                    }

                    result.Add(new ElasticUserHistory
                    {
                        UserId = currentUser.UserName,
                        Date = DateTimeOffset.UtcNow,
                        LogType = UserHistoryLogTypes.PrintConfigChange,
                        Result = Consts.DASH,
                        Description = _translations.Translate(TranslationKey.SampleIntModified, Consts.NONE).Replace("%b%", value2s).Replace("%a%", value1s)
                    });
                }
            }

            // The first source group's channels are taken as the full set, which assumes at least
            // one source group exists. Each of those channels whose id is not among the selected
            // channels gets an entry with its number and name.
            var groups = await _groupData.GetSourceGroups(query.GroupId).ConfigureAwait(false);
            var sourceChannels = groups.FirstOrDefault().Channels;

            var channelsRequested = query.Options.SelectedChannels;

            List<ChannelDescription> channelsRemoved = sourceChannels
                .Where(p => channelsRequested.All(p2 => p2 != p.ChannelUniqueId))
                .ToList();

            if (channelsRemoved.Any())
            {
                foreach (var cr in channelsRemoved)
                {
                    result.Add(new ElasticUserHistory
                    {
                        UserId = currentUser.UserName,
                        Date = DateTimeOffset.UtcNow,
                        LogType = UserHistoryLogTypes.PrintConfigChange,
                        Result = Consts.DASH,
                        Description = _translations.Translate(TranslationKey.ChanRemoved, Consts.NONE).Replace("%c%", cr.ChannelNumber.ToString()).Replace("%n%", cr.ChannelName)
                    });
                }
            }

            // When the active chart type excludes messages entirely, a single "all messages" entry
            // is written instead of one per type. Chart types other than these three fall through
            // to the per-type branch.
            if ((query.ChartType == "linear" && !query.Options.IncludeMessages) ||
                (query.ChartType == "spreadsheet" && !query.Options.IncludeMessagesSpreadsheet) ||
                (query.ChartType == "circular" && !query.Options.IncludeMessagesCircular))
            {
                result.Add(new ElasticUserHistory
                {
                    UserId = currentUser.UserName,
                    Date = DateTimeOffset.UtcNow,
                    LogType = UserHistoryLogTypes.PrintConfigChange,
                    Result = Consts.DASH,
                    Description = _translations.Translate(TranslationKey.MsgRemoved, Consts.NONE).Replace("%t%", _translations.Translate(TranslationKey.AllMessages, Consts.NONE))
                });
            }
            else
            {
                // Lists the message types used in the group that the print options did not select.
                // Of those, only types that also appear in the Default options' MessageTypes are
                // logged, one entry per type using its enum name.
                var used = await _messageData.GetMessagesUsed(query.GroupId).ConfigureAwait(false);

                IEnumerable<MessageType> removed = used
                    .Where(p => query.Options.MessageTypes.All(p2 => p2 != p));

                var globalPrintOptions = await _printingData.GetPrintingOptions(Consts.DEFAULT).ConfigureAwait(false);
                removed = removed
                    .Where(m => !globalPrintOptions.MessageTypes.All(p2 => p2 != m))
                        .ToList();

                if (removed.Any())
                {
                    foreach (var r in removed)
                    {
                        result.Add(new ElasticUserHistory
                        {
                            UserId = currentUser.UserName,
                            Date = DateTimeOffset.UtcNow,
                            LogType = UserHistoryLogTypes.PrintConfigChange,
                            Result = Consts.DASH,
                            Description = _translations.Translate(TranslationKey.MsgRemoved, Consts.NONE).Replace("%t%", r.ToString())
                        });
                    }
                }
            }


            // The entries are passed unchanged into the export by the audit-log print, download
            // and preview methods.
            return result;
        }
    }
}
