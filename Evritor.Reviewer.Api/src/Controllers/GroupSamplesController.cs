/*
 * Serves a REST API for group samples: fetching them for charts and spreadsheet views, statistics,
 * print, print preview, PDF download, CSV export and live OPC UA samples. Most endpoints call
 * GetGroupSampleIfValid, which checks the time range, the point and page limits and the user's
 * access to the group, records errors on the query, and fetches the sample only if the query is
 * still valid. Print, preview and PDF download first pass PrintQueryIsValid, then may fetch a
 * second, differently sampled "table of values" through GetGroupSampleForTableOfValues. That
 * method briefly changes SampleInterval and IsPrintTableQuery on the shared query object, so call
 * order matters. GetSampleCountForAllPages turns paper size and scaling options into a page count
 * and a sample budget for printing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Authorization;
using AspNetCore.Identity.ElasticSearch;
using Evritor.Reviewer.Api.Controllers.Addons;
using Evritor.Reviewer.Api.Models;
using Evritor.Reviewer.Api.Models.Queries;
using Evritor.Reviewer.Api.Models.Binding;
using Evritor.Reviewer.Api.Models.Validation;
using Evritor.Reviewer.Common;
using Evritor.Reviewer.Domain;
using Evritor.Reviewer.Domain.GroupSamples;
using Evritor.Reviewer.Services.Interfaces;
using System.Globalization;
using Evritor.Reviewer.Api.Extensions;
using Evritor.Reviewer.OpcUa.Interfaces;
using Evritor.Reviewer.Services.OpcUaModel.Nodes;
using Evritor.Reviewer.Data;
using Evritor.Reviewer.Domain.Queries;
using Microsoft.AspNetCore.Identity;
using Serilog;
using GroupSampleQuery = Evritor.Reviewer.Api.Models.Queries.GroupSampleQuery;
using GroupSamplePrintQuery = Evritor.Reviewer.Api.Models.Queries.GroupSamplePrintQuery;
using GroupSampleStatisticsQuery = Evritor.Reviewer.Api.Models.Queries.GroupSampleStatisticsQuery;
using GroupSampleWithMessageTypesQuery = Evritor.Reviewer.Api.Models.Queries.GroupSampleWithMessageTypesQuery;
using PrintOptions = Evritor.Reviewer.Api.Models.PrintOptions;

namespace Evritor.Reviewer.Api.Controllers
{
    /// <summary>
    /// Every action needs an authenticated user; print, downloadpdf and export also need a role and
    /// a licensed feature, declared by their own attributes.
    /// </summary>
    [Route("api/groupsamples")]
    [Authorize]
    public class GroupSamplesController : ReviewerController
    {
        private readonly IGroupSamples _groupSamples;
        private readonly IPrinting _printing;
        private readonly IExports _exports;
        private readonly IConfiguration _configuration;
        private readonly IGroups _groups;
        private readonly IHttpContextAccessor _httpContextAccessor;
        /// <summary>
        /// Unlike the other injected services this field is not readonly, though it is only
        /// assigned in the constructor.
        /// </summary>
        private IGlobalOptionsService _globalOptionsService;
        private readonly UserManager<ReviewerUser> _userManager;
        private readonly IOpcUaServerConfigService _opcUaServerConfigService;

        /// <summary>
        /// All dependencies come from dependency injection; the constructor only stores them.
        /// </summary>
        public GroupSamplesController(IGroupSamples groupSamples, IPrinting printing, IExports exports, IConfiguration configuration, IGroups groups,
            IHttpContextAccessor httpContextAccessor, IGlobalOptionsService globalOptionsService,
             UserManager<ReviewerUser> userManager, IOpcUaServerConfigService opcUaServerConfigService)
        {
            _groupSamples = groupSamples;
            _printing = printing;
            _exports = exports;
            _configuration = configuration;
            _groups = groups;
            _httpContextAccessor = httpContextAccessor;
            _globalOptionsService = globalOptionsService;
            _userManager = userManager;
            _opcUaServerConfigService = opcUaServerConfigService;
        }

        [HttpPost]
        public async Task<IActionResult> GetGroupSample([FromBody] GroupSampleWithMessageTypesQuery query)
        {
            // The user is resolved from the current HTTP context so that group visibility can be
            // checked against the user's Id.
            var user = await _httpContextAccessor.CurrentUser().ConfigureAwait(false);
            // No print options are passed, so no page-based sample count is worked out and the
            // point limit applies with a page count of 1.
            var groupSample = await GetGroupSampleIfValid(user, query?.GroupSampleQuery, query, null).ConfigureAwait(false);

            // The returned sample is stamped with the outer query's GroupId before it is
            // compressed for the response.
            if (groupSample != null && query != null)
                groupSample.GroupId = query.GroupId;

            return this.OkIfValid(query, new CompressedGroupSample(groupSample));
        }

        [Route("spreadsheetview")]
        [HttpPost]
        public async Task<IActionResult> GetGroupSampleForSpreadsheetView([FromBody] GroupSampleWithMessageTypesQuery query)
        {
            var user = await _httpContextAccessor.CurrentUser().ConfigureAwait(false);
            var groupSample = await GetGroupSampleIfValid(user, query?.GroupSampleQuery, query, null).ConfigureAwait(false);

            if (groupSample != null && query != null)
            {
                // The number of spreadsheet rows comes from the global options, not from the
                // request, so every client gets the same page size.
                var globalOptions = await _globalOptionsService.GetGlobalOptions().ConfigureAwait(false);
                // Reshapes the sample in place into rows starting at FromRow, positioned around
                // FocusTime, before it is wrapped as a compressed spreadsheet sample.
                groupSample.ConvertGroupSampleToSpreadsheetView(query.FromRow, query.FocusTime, globalOptions.NumSpreadsheetRows);
                groupSample.GroupId = query.GroupId;
                return this.OkIfValid(query, new CompressedSpreadsheetGroupSample(groupSample));
            }

            // Reached when the query is missing or validation left no sample.
            return this.NotOk("Bad Request");
        }

        [Route("statistics")]
        [HttpGet]
        public async Task<IActionResult> GetGroupSampleStatistics([FromComplexQuery] GroupSampleStatisticsQuery query)
        {
            GroupSampleStatistics statistics = null;

            if (query != null && query.IsValid)
            {
                // This endpoint checks only that the group exists; it does not run the per-user
                // visibility check used by GetGroupSampleIfValid.
                if (!await _groups.GroupExists(query.GroupId).ConfigureAwait(false))
                {
                    // An unknown group becomes a validation error, so OkIfValid sees an invalid
                    // query and statistics stays null.
                    query.AddValidationError(nameof(query.GroupId), query.GroupId, "The Group ID was not found");
                }
                else
                {
                    statistics = await _groupSamples.GetGroupSampleStatistics(query.ToDomainModel()).ConfigureAwait(false);
                }
            }

            return this.OkIfValid(query, statistics);
        }

        [Route("print")]
        [Authorize(Roles = "canprint")]
        [MustFeature("canprint", ElasticUserHistoryType.Print, "Print")]
        [HttpPost]

        public async Task<IActionResult> PrintGroupSample([FromBody] GroupSamplePrintQuerySigned querySigned)
        {
            // The signed wrapper carries the actual print query; a missing wrapper or inner query
            // is rejected before any user lookup.
            var query = querySigned?.GroupSamplePrintQuery;
            if (query == null)
            {
                return this.NotOk("Bad Request");
            }

            var currentUser = await _httpContextAccessor.CurrentUser().ConfigureAwait(false);
            // Rejects requests that turn on print details the global options disable, unless the
            // user holds the role that may override them.
            if (!await PrintQueryIsValid(query, currentUser).ConfigureAwait(false))
            {
                return this.NotOk("Bad Request");
            }

            try
            {

                // Building a CultureInfo makes an unknown or null language name throw before any
                // data is fetched, and the catch below turns that into Bad Request.
                var dummy = new CultureInfo(query.Language);
                // Passing the print options lets GetGroupSampleIfValid size the sample by pages
                // when the requested interval is 0.
                var groupSample = await GetGroupSampleIfValid(currentUser, query.GroupSampleQuery, query, query.Options).ConfigureAwait(false);
                // The interval actually produced by the data service is written back to the query,
                // so the later table-of-values call can compare it with the table's own interval.
                query.SampleInterval = (int)groupSample.SampleIntervalOutput;
                if (groupSample == null)
                {
                    return this.NotOk("Bad Request");
                }
                // May return null when the chart's interval already matches the table interval;
                // the printing service receives that null as is.
                var tableOfValues = await GetGroupSampleForTableOfValues(currentUser, query).ConfigureAwait(false);
                var printQuery = query.ToDomainModel(currentUser);

                // Audit logs are added only when the request asks for them and the license lists
                // the auditor add-on feature.
                bool auditorAddonAvailable = NextGen.LicenseManager.Api.Services.Brick.Features.Any(x => x.Code == ReviewerFeatures.AuditorAddon);
                if (query.Options.IncludeAuditLog && auditorAddonAvailable)
                {
                    await _printing.PrintGroupSampleWithAuditLogs(groupSample, tableOfValues, printQuery, currentUser).ConfigureAwait(false);
                }
                else
                {
                    await _printing.PrintGroupSample(groupSample, tableOfValues, printQuery).ConfigureAwait(false);
                }
            }
            catch
            {
                // Every failure in fetching or printing, including an invalid culture name,
                // becomes the same Bad Request.
                return this.NotOk("Bad Request");
            }

            return this.OkIfValid(query);
        }

        [Route("preview")]        
        [HttpPost]
        public async Task<IActionResult> PreviewGroupSample([FromBody] GroupSamplePrintQuery query)
        {
            if (query == null)
            {
                return this.NotOk("Bad Request");
            }

            var currentUser = await _httpContextAccessor.CurrentUser().ConfigureAwait(false);
            if (!await PrintQueryIsValid(query, currentUser).ConfigureAwait(false))
            {
                return this.NotOk("Bad Request");
            }

            PrintPreview previewResult = null;
            dynamic result = null;
            try
            {
                var dummy = new CultureInfo(query.Language);

                // Kept before the fetch because the line below overwrites SampleInterval with the
                // interval the data service produced.
                int originalRequestedSampleInterval = query.SampleInterval;

                if (query.IsValid)
                {
                    var groupSample = new GroupSample();
                    var tableOfValues = new GroupSample();

                    // For chart types other than spreadsheet the chart sample is fetched first and
                    // a values table is added only when IncludeValues is set.
                    if (query.ChartType != "spreadsheet")
                    {
                        groupSample = await GetGroupSampleIfValid(currentUser, query.GroupSampleQuery, query, query.Options).ConfigureAwait(false);
                        query.SampleInterval = (int)groupSample.SampleIntervalOutput;
                        if (groupSample == null)
                        {
                            return this.NotOk("Bad Request");
                        }

                        tableOfValues = query.GroupSampleQuery.IncludeValues ? await GetGroupSampleForTableOfValues(currentUser, query).ConfigureAwait(false) : null;
                    }
                    else
                    {
                        // For a spreadsheet the values table is the only data, and it also serves
                        // as the chart sample below.
                        tableOfValues = await GetGroupSampleForTableOfValues(currentUser, query).ConfigureAwait(false);
                        if (tableOfValues == null)
                        {
                            return this.NotOk("Bad Request");
                        }
                        groupSample = tableOfValues;
                    }
                    var printQuery = query.ToDomainModel(currentUser);
                    // A requested interval of 0 means the interval was derived from the page
                    // layout; only then is that 0 copied onto the domain print query.
                    if (originalRequestedSampleInterval == 0)
                    {
                        printQuery.OriginalRequestedSampleInterval = originalRequestedSampleInterval;
                    }
                    bool auditorAddonAvailable = NextGen.LicenseManager.Api.Services.Brick.Features.Any(x => x.Code == ReviewerFeatures.AuditorAddon);
                    // Unlike print and PDF download, preview leaves out audit logs for custom
                    // groups even when they are requested and licensed.
                    if (query.Options.IncludeAuditLog && auditorAddonAvailable && !groupSample.IsCustomGroup)
                    {
                        previewResult = await _printing.PrintPreviewGroupSampleWithAuditLogs(groupSample, tableOfValues, printQuery, currentUser).ConfigureAwait(false);
                    }
                    else
                    {
                        previewResult = await _printing.PrintPreviewGroupSample(groupSample, tableOfValues, printQuery).ConfigureAwait(false);

                        }
                        
                    // Only the preview content is sent back, wrapped in an anonymous object.
                    result = new
                    {
                        content = previewResult.Content,

                    };
                }
                else
                {
                    return this.NotOk("Bad Request");
                }
            }
            catch (Exception e)
            {
                // Any exception, including an invalid culture name, is reported as Bad Request
                // without details.
                return this.NotOk("Bad Request");
            }

            return this.OkIfValid(query, result);
        }

        [Route("downloadpdf")]
        [Authorize(Roles = "canprint")]
        [MustFeature("canprint", ElasticUserHistoryType.Print, "Print")]
        [HttpPost]
        public async Task<IActionResult> DownloadPdfGroupSample([FromBody] GroupSamplePrintQuerySigned querySigned)
        {
            var query = querySigned?.GroupSamplePrintQuery;
            if (query == null)
            {
                return this.NotOk("Bad Request");
            }

            var currentUser = await _httpContextAccessor.CurrentUser().ConfigureAwait(false);
            if (!await PrintQueryIsValid(query, currentUser).ConfigureAwait(false))
            {
                return this.NotOk("Bad Request");
            }

            // Starts as an empty export so the variable is set even though every failure path
            // returns early.
            GroupSampleExport export = new GroupSampleExport();

            try
            {
                var dummy = new CultureInfo(query.Language);


                var groupSample = new GroupSample();
                var tableOfValues = new GroupSample();

                // Same chart versus spreadsheet branching as in preview, but the result is a
                // downloadable file instead of preview content.
                if (query.ChartType != "spreadsheet")
                {
                    groupSample = await GetGroupSampleIfValid(currentUser, query.GroupSampleQuery, query, query.Options).ConfigureAwait(false);
                    query.SampleInterval = (int)groupSample.SampleIntervalOutput;
                    if (groupSample == null)
                    {
                        return this.NotOk("Bad Request");
                    }
                    tableOfValues = query.GroupSampleQuery.IncludeValues ? await GetGroupSampleForTableOfValues(currentUser, query).ConfigureAwait(false) : null;
                }
                else
                {
                    tableOfValues = await GetGroupSampleForTableOfValues(currentUser, query).ConfigureAwait(false);                    
                    if (tableOfValues == null)
                    {
                        return this.NotOk("Bad Request");
                    }
                    groupSample = tableOfValues;
                }

                var printQuery = query.ToDomainModel(currentUser);

                bool auditorAddonAvailable = NextGen.LicenseManager.Api.Services.Brick.Features.Any(x => x.Code == ReviewerFeatures.AuditorAddon);
                if (query.Options.IncludeAuditLog && auditorAddonAvailable)
                {
                    export = await _printing.PrintDownloadGroupSampleWithAuditLogs(groupSample, tableOfValues, printQuery, currentUser).ConfigureAwait(false);
                }
                else
                {
                    export = await _printing.PrintDownloadGroupSample(groupSample, tableOfValues, printQuery).ConfigureAwait(false);
                }
            }
            catch
            {
                return this.NotOk("Bad Request");
            }

            // The file name and content type come from the printing service's export result.
            return this.FileIfValid(query, export.Content, export.FileName, export.ContentType);
        }

        [Route(("pageCheck"))]
        [HttpPost]
        public async Task<IActionResult> PageCheck([FromBody] GroupSamplePrintQuery query)
        {
            // The start value is overwritten by the out parameter; the sample count and interval
            // are worked out but only the page count is returned.
            int pageCheck = 1;
            int calculatedSampleInterval;
            // Start and End are read with .Value, so both must be present in the body.
            var sampleMaximum = GetSampleCountForAllPages(query.Start.Value, query.End.Value, query.Options, out pageCheck, out calculatedSampleInterval);

            return Ok(pageCheck);
        }



        /// <summary>
        /// Returns false as soon as any requested detail is refused, and also when anything throws.
        /// </summary>
        private async Task<bool> PrintQueryIsValid(GroupSamplePrintQuery query, ReviewerUser user)
        {
            try
            {
                // Any exception in this block, such as a missing options object or a key with no
                // matching global feature, is caught below and counts as invalid.
                var settings = await _globalOptionsService.GetGlobalOptions().ConfigureAwait(false);

                foreach (var option in query.Options.PrintDetailSettings)
                {
                    // A detail is a candidate for refusal when the request turns it on and the
                    // global feature with the same key is off; First throws if no such key exists.
                    var enabled = option.Value && !settings.PrintDetailFeatures
                        .First(x => x.Key == option.Key).Value;

                    if (enabled)
                    {
                        // Users in the canenabledisableprintdetail role may turn on globally
                        // disabled details, so the role clears the refusal.
                        enabled = !await _userManager.IsInRoleAsync(user, "canenabledisableprintdetail").ConfigureAwait(false);
                    }

                    if (enabled)
                    {
                        return false;
                    }
                }
            }
            catch {
                return false; 
            }

            return true;
        }

        [Route("export")]
        [HttpPost]
        [Authorize(Roles = "canexporttocsv")]
        [MustFeature("canexporttocsv", ElasticUserHistoryType.ExportCsv, "Export CSV")]
        public async Task<IActionResult> ExportGroupSample([FromBody] GroupSampleExportQuerySigned querySigned)
        {
            // The user is looked up before the body is checked; the user is needed for the group
            // access checks in GetGroupSampleIfValid.
            var user = await _httpContextAccessor.CurrentUser().ConfigureAwait(false);
            if (querySigned == null || querySigned.GroupSampleExportQuery == null)
            {
                return this.NotOk("Bad Request");
            }

            var query = querySigned.GroupSampleExportQuery;
            GroupSampleExport export = new GroupSampleExport();
            // isExport set to true skips the point and page limits, and null options mean no
            // page-based sizing, so an export can ask for any number of points.
            var groupSample = await GetGroupSampleIfValid(user, query.DataExtractQuery, query, null, true).ConfigureAwait(false);

            // IsValid here reflects the checks just run by GetGroupSampleIfValid on this query.
            if (query.IsValid)
            {
                try
                {
                    // The export definition is built from the query and the fetched sample, then
                    // rendered as CSV by the export service.
                    export = await _exports.ExportGroupSampleToCsv(query.CreateExportDefinition(groupSample)).ConfigureAwait(false);
                }
                catch
                {
                    return this.NotOk("Bad Request");
                }
                return this.FileIfValid(query, export.Content, export.FileName, export.ContentType);
            }
            else
            {
                return this.NotOk("Bad Request");
            }
        }

        [Route("liveSamples")]
        [HttpPost]
        public async Task<IActionResult> GetLiveSamples([FromBody] GroupSampleQuery query)
        {
            LiveNode node;

            // Ids with the LiveDatasource_ prefix are matched against LiveNode UIds; any other id
            // is matched against the GroupId of a LiveInstrumentGroupNode.
            if (query.GroupId.StartsWith("LiveDatasource_"))
            {
                // Nodes come from the static OPC UA server configuration, not from the injected
                // config service.
                var nodes = OpcUaServerConfigBase.GetNodes();
                var dummy = nodes.FirstOrDefault(x => x is LiveNode && x.UId == query.GroupId);
                node = dummy as LiveNode;
                if (node != null)
                {
                    // Samples are fetched from the node starting at the query's Start time, which
                    // must be present.
                    return new OkObjectResult(node.GetDatasamples(query.Start.Value));
                }
                else
                {
                    return this.NotOk("Live node not found");
                }
            }
            else
            {
                //checking for Livetrends: instead of any LiveNode we check for any LiveInstrumentGroupNode
                var nodes = OpcUaServerConfigBase.GetNodes();
                var dummy1 = nodes.FirstOrDefault(x => x is LiveInstrumentGroupNode && ((LiveInstrumentGroupNode)x).GroupId == query.GroupId);
                LiveInstrumentGroupNode node1;
                node1 = dummy1 as LiveInstrumentGroupNode;
                if (node1 != null)
                {
                    // Same lookup result as above, but for an instrument group node matched by
                    // GroupId.
                    return new OkObjectResult(node1.GetDatasamples(query.Start.Value));
                }
                else
                {
                    return this.NotOk("GroupId not found");
                }
            }
        }

        [Route("liveSamplesinsec")]
        [HttpPost]
        public async Task<IActionResult> GetLiveSamplesInSec([FromBody] GroupSampleQuery query)
        {
            // The window length is passed to the nodes as a number of seconds rather than as a
            // start time, so both Start and End must be present.
            var diff = query.End.Value - query.Start.Value;
            var seconds = diff.TotalSeconds;
            LiveNode node;
            if (query.GroupId.StartsWith("LiveDatasource_"))
            {
                var nodes = OpcUaServerConfigBase.GetNodes();
                var dummy = nodes.FirstOrDefault(x => x is LiveNode && x.UId == query.GroupId);
                node = dummy as LiveNode;
                if (node != null)
                {
                    // Uses the seconds-based overload, for example 300 for a five-minute window.
                    return new OkObjectResult(node.GetDatasamples(seconds));
                }
                else
                {
                    return this.NotOk("Live node not found");
                }
            }
            else
            {
                //checking for Livetrends: instead of any LiveNode we check for any LiveInstrumentGroupNode
                var nodes = OpcUaServerConfigBase.GetNodes();
                var dummy1 = nodes.FirstOrDefault(x => x is LiveInstrumentGroupNode && ((LiveInstrumentGroupNode)x).GroupId == query.GroupId);
                LiveInstrumentGroupNode node1;
                node1 = dummy1 as LiveInstrumentGroupNode;
                if (node1 != null)
                {
                    return new OkObjectResult(node1.GetDatasamples(seconds));
                }
                else
                {
                    return this.NotOk("GroupId not found");
                }
            }
        }

        /// <summary>
        /// Runs the checks in order and records each failure on validationContainer, so several
        /// errors can be reported together; the data service is called only when none were added.
        /// </summary>
        private async Task<GroupSample> GetGroupSampleIfValid(ReviewerUser user, GroupSampleQuery query, ValidatedModel validationContainer, PrintOptions options, bool isExport = false)
        {
            // Resets validity first; the table-of-values path calls this again on the same print
            // query, and each call's result depends only on its own checks.
            validationContainer.IsValid = true;

            GroupSample groupSample = null;



            // Start equal to End is rejected as well as Start after End.
            if (query.Start >= query.End)
            {
                validationContainer.AddValidationError("StartTime", $"{query.Start}", "Start time must be before End time");
            }

            int pageCount = 1;
            int calculatedSampleInterval = 0;
            // Only print requests with an interval of 0 are sized from the page layout;
            // NumberOfPoints is then overwritten with the computed sample budget.
            if (options != null && query.SampleInterval == 0)
            {
                var sampleMaximum = GetSampleCountForAllPages((DateTime)query.Start, (DateTime)query.End, options, out pageCount, out calculatedSampleInterval);
                query.NumberOfPoints = sampleMaximum;
            }


            if (!isExport)
            {
                // The limit grows with the page count, for example MaxPoints 10000 over 3 pages
                // allows 30000 points.
                if (query.NumberOfPoints > _configuration.MaxPoints * pageCount)
                {
                    validationContainer.AddValidationError(nameof(query.NumberOfPoints), $"{query.NumberOfPoints}", $"Too many samples requested, there is a limit of {_configuration.MaxPoints * pageCount}");
                }
            }

            // Print runs over 50 pages are refused; exports skip this check.
            if (!isExport && pageCount > 50)
            {
                validationContainer.AddValidationError(nameof(query.NumberOfPoints), $"{query.NumberOfPoints}", "Too many pages requested, there is a limit of 50 pages");
            }

            // Custom groups are checked against the list of custom groups the user may see, which
            // depends on the global UsersCantSeeUnassignedViews setting; other groups use the
            // per-user visibility check.
            if ((await _groups.GetCustomGroup(query.GroupId).ConfigureAwait(false)) != null)
            {
                var globalOptions = await _globalOptionsService.GetGlobalOptions().ConfigureAwait(false);
                var usersCantSeeUnassignedViews = globalOptions.UsersCantSeeUnassignedViews;
                if (!(await _groups.GetCustomGroups(user.Id, usersCantSeeUnassignedViews)).Any(x => x.GroupId == query.GroupId))
                {
                    validationContainer.AddValidationError("CustomGroup", query.GroupId, "The Custom Group ID was not found");
                }
            }
            else if (!await _groups.UserCanSeeGroup(query.GroupId, user.Id).ConfigureAwait(false))
            {
                validationContainer.AddValidationError(nameof(query.GroupId), query.GroupId, "The Group ID was not found");
            }

            if (validationContainer.IsValid)
            {
                // The API query is mapped to the domain model only after it passed validation;
                // otherwise null is returned.
                groupSample = await _groupSamples.GetGroupSample(query.ToDomainModel()).ConfigureAwait(false);
            }

            return groupSample;
        }

        /// <summary>
        /// Builds a second sample for the printed table of values, using the table's own interval
        /// for the chart type, and restores the query afterwards.
        /// </summary>
        private async Task<GroupSample> GetGroupSampleForTableOfValues(ReviewerUser currentUser, GroupSamplePrintQuery query)
        {


            // If the chart sample already uses the linear table interval and that interval is not
            // 0, no extra fetch is made and null tells the caller to use no separate table.
            if (query.ChartType != "spreadsheet" && query.SampleInterval == query.Options.ValuesTableSampleInterval && query.SampleInterval != 0)
            {
                return null;
            }

            // SampleInterval is borrowed on the shared query object and must be put back on every
            // exit, since callers read the query again afterwards.
            int previousSI = query.SampleInterval;
            // Linear charts use ValuesTableSampleInterval, circular charts use
            // ValuesTableSampleIntervalCircular, and anything else, spreadsheet included, uses
            // ValuesTableSampleIntervalSpreadsheet.
            query.SampleInterval = query.ChartType == "linear" ? query.Options.ValuesTableSampleInterval
                : query.ChartType == "circular" ? query.Options.ValuesTableSampleIntervalCircular
                : query.Options.ValuesTableSampleIntervalSpreadsheet;


            // Marks the query as a table-of-values query while it is fetched, and it is cleared
            // again below.
            query.IsPrintTableQuery = true;
            var tableOfValues = await GetGroupSampleIfValid(currentUser, query.GroupSampleQuery, query, query.Options).ConfigureAwait(false);
            if (tableOfValues == null)
            {
                query.SampleInterval = previousSI;
                return null;
            }

            // Counts the channels that came back with no points; for example 2 empty out of 5
            // channels.
            var notAllChannelsEmpty = tableOfValues.Channels.Where(c => c.DataPoints.Count == 0).Count();
            // When some but not all channels are empty, every channel's points are cleared so the
            // table is not printed with a partial set of columns; all empty or none empty leave
            // the data as is.
            if (notAllChannelsEmpty > 0 && notAllChannelsEmpty != tableOfValues.Channels.Count)
            {
                tableOfValues.Channels.ForEach(c => c.DataPoints = new List<Domain.Channels.ChannelDataPoint>());
            }

            query.SampleInterval = previousSI;
            query.IsPrintTableQuery = false;

            return tableOfValues;
        }

        /// <summary>
        /// Returns the total sample budget for the printout, sets pages to the expected page count
        /// and sets sampleInterval to the implied interval in milliseconds.
        /// </summary>
        private int GetSampleCountForAllPages(DateTime start, DateTime end, PrintOptions options, out int pages, out int sampleInterval)
        {
            // Without print options the budget stays at 800 samples on a single page.
            int maxDefaultSampleMaximum = 800;
            pages = 1;
            var totalHours = (end - start).TotalHours;

            if (options != null)
            {
                int scalFactor = 2;
                int pointsPerPage = 0;
                // Paper sizes are codes held as strings; unknown codes fall back to the same width
                // as "0".
                switch (options.PaperSize)
                {
                    case "0":
                        pointsPerPage = 277;
                        break;
                    case "1":
                        pointsPerPage = 385;
                        break;
                    case "2":
                        pointsPerPage = 270;
                        break;
                    case "4":
                        pointsPerPage = 397;
                        break;
                    default:
                        pointsPerPage = 277;
                        break;
                }

                // Fixed scaling derives pages from the time span, for example 24 hours at 6
                // hours/page gives 4, plus the extra page added below gives 5.
                if (options.UseFixedScaling)
                {
                    switch (options.UseFixedScalingUnits)
                    {
                        case "mm/hour":
                            pages = (int)Math.Ceiling(totalHours * options.UseFixedScalingValue / pointsPerPage);
                            break;
                        case "inches/hour":
                            // Inches are turned into millimetres with 25.4 before dividing by the
                            // page width.
                            pages = (int)Math.Ceiling(totalHours * options.UseFixedScalingValue * 25.4 / pointsPerPage);
                            break;
                        case "minutes/page":
                            pages = (int)Math.Ceiling((totalHours * 60) / options.UseFixedScalingValue);
                            break;
                        case "hours/page":
                            pages = (int)Math.Ceiling(totalHours / options.UseFixedScalingValue);
                            break;
                        case "days/pages":
                            pages = (int)Math.Ceiling(totalHours / 24 / options.UseFixedScalingValue);
                            break;
                        default:
                            break;
                    }

                    // Fixed scaling always adds one page to the computed count.
                    pages = pages + 1;

                }
                else if (options.FitToPages)
                {

                    switch (options.FitToPagesUnits)
                    {
                        case "pages":
                            pages = options.FitToPagesLength;
                            break;
                        case "mm":
                            pages = (int)Math.Ceiling((double)options.FitToPagesLength / pointsPerPage);
                            break;
                        case "inches":
                            pages = (int)Math.Ceiling((options.FitToPagesLength * 25.4) / pointsPerPage);
                            break;
                        default:
                            break;
                    }
                }

                // Short printouts get a larger scale factor: 3 pages gives 2 × 7 = 14, while 10 or
                // more pages keep the factor at 2.
                int PutOutPages = 10 - (int)pages;
                if (PutOutPages > 0)
                {
                    scalFactor = scalFactor * PutOutPages;
                }


                // For example paper "0", 3 pages and factor 14 give 3 × 277 × 14 = 11634 samples;
                // 12 pages give 12 × 277 × 2 = 6648.
                maxDefaultSampleMaximum = pages * pointsPerPage * scalFactor;
            }
            // The time span in milliseconds is divided by the budget, for example 24 hours over
            // 800 samples gives 108000 ms.
            sampleInterval = (int)((totalHours * 60 * 60 * 1000) / maxDefaultSampleMaximum);
            // Dividing by 1000 in integers drops the fractional seconds before rounding, so 4500
            // ms becomes 4000 ms and the interval is always whole seconds.
            sampleInterval = (int)(Math.Round((decimal)(sampleInterval / 1000), 2) * 1000);

            return maxDefaultSampleMaximum;
        }
    }
}
