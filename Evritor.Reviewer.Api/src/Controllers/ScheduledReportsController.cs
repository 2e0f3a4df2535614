/*
 * Serves the HTTP endpoints under api/reports for scheduled reports. It lists reports by group,
 * creates or edits them, deletes, pauses and resumes their jobs, runs a report on demand as a file
 * download, pages through job history and clears missed-run records. Requests authenticate through
 * either the SharedSecret or Bearer scheme, and most actions also require a role. Report data
 * flows through IScheduledReportsService and job lifecycle through ISchedulerService. The current
 * user is resolved from the HTTP context wherever it is needed. ClearMissedReports also writes an
 * audit entry through AddUserLog.
 */
using AspNetCore.Identity.ElasticSearch;
using AspNetCore.Identity.ElasticSearch.Models;
using Evritor.Reviewer.Api.Constants;
using Evritor.Reviewer.Api.Controllers.Addons;
using Evritor.Reviewer.Api.Extensions;
using Evritor.Reviewer.Api.Hosting.Email;
using Evritor.Reviewer.Api.Models;
using Evritor.Reviewer.Api.Models.Binding;
using Evritor.Reviewer.Api.Models.Queries;
using Evritor.Reviewer.Common;
using Evritor.Reviewer.Data;
using Evritor.Reviewer.Data.ElasticSearch.DataModels;
using Evritor.Reviewer.Services;
using Evritor.Reviewer.Services.Enumerations;
using Evritor.Reviewer.Services.Interfaces;
using Evritor.Reviewer.Services.Scheduler.Data;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using NextGen.LicenseManager.Api.Services;
using Brick = NextGen.LicenseManager.Api.Services.Brick;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Threading.Tasks;
using Evritor.Reviewer.Domain.Exports;

namespace Evritor.Reviewer.Api.Controllers
{
    [Route("api/reports")]
    [Authorize(AuthenticationSchemes = "SharedSecret,Bearer")]
    public class ScheduledReportsController : ReviewerController
    {
        private UserManager<ReviewerUser> _userManager;

        private readonly IGroupSamples _groupSamples;
        private readonly ISchedulerService _schedulerService;
        private readonly IScheduledReportsService _scheduledReports;
        private readonly ISyslogService _syslogService;
        private readonly IHttpContextAccessor _httpContextAccessor;
        private readonly IPrinting _printing;
        private readonly ITranslations _translation;
        private ElasticIdentityOptionsStore<ReviewerUser, ReviewerRole> _elasticIdentityOptionsStore;
        private IReviewerMailSender _emailSender;
        private IRevisionService _revisionService;

        public ScheduledReportsController(IGroupSamples groupSamples, IScheduledReportsService scheduledReports, 
                                          ISchedulerService schedulerService, ISyslogService syslogService,
                                          IRevisionService revisionService,
                                          IHttpContextAccessor httpContextAccessor, IPrinting printing, ITranslations translations, UserManager<ReviewerUser> userManager,
                                          IReviewerMailSender emailSender, ElasticIdentityOptionsStore<ReviewerUser,ReviewerRole> elasticIdentityOptionsStore)
        {
            this._groupSamples = groupSamples;
            this._scheduledReports = scheduledReports;
            this._schedulerService = schedulerService;
            _revisionService = revisionService;
            this._syslogService = syslogService;
            this._httpContextAccessor = httpContextAccessor;
            this._printing = printing;
            this._translation = translations;
            this._userManager = userManager;
            _emailSender = emailSender;
            _elasticIdentityOptionsStore = elasticIdentityOptionsStore;
        }

        ///<summary> Gets a list of scheduled reports.</summary>
        ///<remarks>Requires cancreateeditscheduledreport permission</remarks>
        [Route("getScheduledReportsByGroupId")]
        [HttpGet]
        [Authorize(Roles = "cancreateeditscheduledreport")]
        public async Task<IActionResult> GetScheduledReportsByGroupId([FromComplexQuery]ScheduledReportsQuery query)
        {
            // Starts as an empty list, so an invalid query is answered with its validation state
            // and no reports.
            List<ScheduledReportsResponse> response = new List<ScheduledReportsResponse>();

            if (query != null && query.IsValid)
            {
                response = await _scheduledReports.GetScheduledReportsByGroupId(query.GroupId).ConfigureAwait(false);
            }

            return OkIfValid(query, response);
        }

        ///<summary> Creates a new scheduled report or edits an existing one.</summary>
        ///<remarks>Requires cancreateeditscheduledreport permission</remarks>
        [Route("createEditScheduledReport")]
        [HttpPost]
        [Authorize(Roles = "cancreateeditscheduledreport")]
        [MustFeature("cancreateeditscheduledreport", AuthenticationType.SCHEDULED_REPORT_ADD, "Create scheduled report", false, true)]
        public async Task<IActionResult> CreateEditScheduledReport([FromBody] ScheduledReportSigned scheduledReportSigned)
        {
            // A missing body throws rather than producing a validation response.
            if (scheduledReportSigned == null)
            {
                throw new System.ArgumentNullException(nameof(scheduledReportSigned));
            }


            ScheduledReportItem scheduledReportItem = scheduledReportSigned.ScheduledReportItem;
            string newReportId = string.Empty;
            string uId = scheduledReportSigned.ScheduledReportItem.Job.UId;

            // All returns true for an empty ChannelConfigurations collection, so a job with no
            // configurations is rejected just like one whose channels are all unused. Example: two
            // configurations, both with ChannelIsUsed false, gives the error; one true lets the
            // request continue. This check runs before IsValid is consulted.
            var allChannelsEmpty = scheduledReportItem.Job.ChannelConfigurations.All(conf => !conf.ChannelIsUsed);
            if (allChannelsEmpty)
            {
                return NotOk(new SimpleResult<string>(_translation.Translate(TranslationKey.CannotSaveScheduledReportWithNoChannel, "none")));
            }

            // Resolved even for an invalid model; it is passed to SaveScheduledReport when saving
            // goes ahead.
            ReviewerUser currentUser = await IHttpContextAccessorExtension.CurrentUser(_httpContextAccessor).ConfigureAwait(false);

            if (scheduledReportSigned.IsValid)
            {
                newReportId = await _scheduledReports.SaveScheduledReport(scheduledReportItem, currentUser).ConfigureAwait(false);
            }

            // An empty id covers two cases: the model was invalid and saving was skipped, or the
            // service returned no id. Both get the same translated message with %name% replaced by
            // the job's ReportName, and the model's own validation errors are not returned here.
            if (string.IsNullOrEmpty(newReportId))
            {
                var errorMessage = _translation.Translate(TranslationKey.FailedToViewDocument, "none").Replace("%name%", scheduledReportItem.Job.ReportName);
                var errRes = new SimpleResult<string>(errorMessage);

                return NotOk(errRes);
            }

            // On success the body is the id returned by SaveScheduledReport.
            return Ok(newReportId);
        }

        ///<summary> Deletes a scheduled report.</summary>
        ///<remarks>Requires cancreateeditscheduledreport permission</remarks>
        [Route("deleteScheduledReport")]
        [HttpPost]
        [Authorize(Roles = "cancreateeditscheduledreport")]
        [MustFeature("cancreateeditscheduledreport", AuthenticationType.SCHEDULED_REPORT_ADD, "Delete scheduled report", false, true)]
        public async Task<IActionResult> DeleteScheduledReport([FromBody] ScheduledReportSigned scheduledReportSigned)
        {
            if (scheduledReportSigned == null)
            {
                throw new System.ArgumentNullException(nameof(scheduledReportSigned));
            }

            ScheduledReportItem scheduledReportItem = scheduledReportSigned.ScheduledReportItem;

            // The scheduler job is deleted first, then missed-run records for this group and
            // report id are resolved with false. An invalid model skips both steps but still
            // returns 200 OK.
            if (scheduledReportSigned.IsValid)
            {
                await _schedulerService.DeleteScheduledReportJob(scheduledReportItem.Job);
                await _scheduledReports.ResolveMisfiredReports(scheduledReportItem.GroupId, scheduledReportItem.Id, false).ConfigureAwait(false);
            }

            return Ok();
        }

        ///<summary> Pause a scheduled report.</summary>
        ///<remarks>Requires cancreateeditscheduledreport permission</remarks>
        [HttpPost]
        [Route("pauseJob")]
        [Authorize(Roles = "cancreateeditscheduledreport")]
        [MustFeature("cancreateeditscheduledreport", AuthenticationType.SCHEDULED_REPORT_ADD, "pause scheduled report", false, true)]
        public async Task<IActionResult> PauseJob([FromBody] ScheduledReportSigned scheduledReportSigned)
        {
            // Only null is checked; IsValid is not consulted. The current user's name is passed to
            // the scheduler along with the job, and the item is echoed back as submitted.
            if (scheduledReportSigned != null)
            {
                ReviewerUser currentUser = await IHttpContextAccessorExtension.CurrentUser(_httpContextAccessor).ConfigureAwait(false);
                await _schedulerService.PauseJob<ScheduledReportJob>(scheduledReportSigned.ScheduledReportItem.Job, currentUser.UserName);

                return Ok(scheduledReportSigned.ScheduledReportItem);
            }

            return NotOk("Invalid ScheduledReportItem.");
        }

        ///<summary> Restart a scheduled report.</summary>
        ///<remarks>Requires cancreateeditscheduledreport permission</remarks>
        [HttpPost]
        [Route("restartJob")]
        [Authorize(Roles = "cancreateeditscheduledreport")]
        [MustFeature("cancreateeditscheduledreport", AuthenticationType.SCHEDULED_REPORT_ADD, "restart scheduled report", false, true)]
        public async Task<IActionResult> RestartJob([FromBody] ScheduledReportSigned scheduledReportSigned)
        {
            // Mirrors PauseJob, but calls ResumeJob; the same null-only check applies.
            if (scheduledReportSigned != null)
            {
                ReviewerUser currentUser = await IHttpContextAccessorExtension.CurrentUser(_httpContextAccessor).ConfigureAwait(false);
                await _schedulerService.ResumeJob<ScheduledReportJob>(scheduledReportSigned.ScheduledReportItem.Job, currentUser.UserName);

                return Ok(scheduledReportSigned.ScheduledReportItem);
            }

            return NotOk("Invalid ScheduledReportItem.");
        }

        ///<summary> Runs a scheduled report on demand and returns the generated file.</summary>
        ///<remarks>Requires canruncustomreport permission</remarks>
        [HttpPost]
        [Route("runScheduledReport")]
        [Authorize(Roles = "canruncustomreport")]
        [MustFeature("canruncustomreport", AuthenticationType.SCHEDULED_REPORT_ADD, "Run custom report", false, false)]
        public async Task<IActionResult> RunScheduledReport([FromBody] ScheduledReportSigned scheduledReportSigned)
        {
            if (scheduledReportSigned == null)
            {
                throw new System.ArgumentNullException(nameof(scheduledReportSigned));
            }

            ReviewerUser currentUser = await IHttpContextAccessorExtension.CurrentUser(_httpContextAccessor).ConfigureAwait(false);
            var reportData = scheduledReportSigned.ScheduledReportItem;
            LogReportExport csvRows = new LogReportExport();
            try
            {
                if (reportData != null)
                {
                    // This overwrites the submitted job's ReportName with CustomReportName before
                    // generation, so the report is produced under the custom name.
                    reportData.Job.ReportName = reportData.Job.CustomReportName;
                    try
                    {
                        // FileIfValid is given the generated content, file name and content type,
                        // together with the signed wrapper that holds the validation state.
                        csvRows = await _scheduledReports.GenerateManualScheduledReportSummary(reportData.Job, currentUser);
                        return FileIfValid(scheduledReportSigned, csvRows.Content, csvRows.FileName, csvRows.ContentType);
                    }
                    catch (OverflowException oe)
                    {
                        
                        // The OverflowException is caught here, before the outer catch, and the
                        // value it carries under the Data key TooManyDataPoints is returned as a
                        // 409 Conflict body.
                        return new ConflictObjectResult(oe.Data["TooManyDataPoints"]);
                    }
                   
                     
                }
                else
                {
                    // A wrapper without a ScheduledReportItem is answered as a bad request.
                    return NotOk("Bad Request");
                }
            }
            catch
            {
                // Any other exception from generation or from building the file result ends up
                // here with the same Bad Request message.
                return NotOk("Bad Request");
            }

        }

        /// <summary>
        /// Only the class-level authentication applies; no role is required.
        /// </summary>
        [HttpPost]
        [Route("getLogs")]
        public async Task<IActionResult> GetLogs([FromBody] PageableQuery query)
        {
            if (query != null)
            {
                // Start defaults to now and End defaults to one day after Start. The upper bound
                // sent to the service is one day past End, minus one second. Example: Start at
                // 00:00 on day D with no End gives an end at 00:00 on D+1 and an upper bound of
                // 23:59:59 on D+1.
                DateTime start = query.Start.HasValue ? query.Start.Value : DateTime.Now;
                DateTime end = query.End.HasValue ? query.End.Value : start.AddDays(1);
                var response = await _schedulerService.GetScheduledReportJobHistory(query.UId, query.CurrentPage, query.PageSize, start, end.AddDays(1).AddSeconds(-1));
                return Ok(response);
            }

            return NotOk("Invalid query.");
        }

        ///<summary> Clear missed report logs of a scheduled report.</summary>
        ///<remarks>Requires cancreateeditscheduledreport permission</remarks>
        [Route("clearMissedReports")]
        [HttpGet]
        [Authorize(Roles = "cancreateeditscheduledreport")]
        public async Task<IActionResult> ClearMissedReports([FromComplexQuery] ScheduledReportsQuery query)
        {
            List<ScheduledReportsResponse> response = new List<ScheduledReportsResponse>();

            if (query != null && query.IsValid)
            {
                // The first group entry of the response is searched for the report before its
                // misfires are resolved, so the report and group names are at hand for the log
                // message.
                response = await _scheduledReports.GetScheduledReportsByGroupId(query.GroupId);

                var thisReport = response[0].Reports.FirstOrDefault(r => r.Id == query.ReportId);

                await _scheduledReports.ResolveMisfiredReports(query.GroupId, query.ReportId, false).ConfigureAwait(false);

                ReviewerUser currentUser = await IHttpContextAccessorExtension.CurrentUser(_httpContextAccessor).ConfigureAwait(false);
                
                // The translated template has %u%, %r% and %g% replaced by the current user name,
                // the report name and the group name.
                var detail = _translation.Translate(TranslationKey.CannotViewScheduledReport, "none")
                    .Replace("%u%", currentUser.UserName)
                    .Replace("%r%", thisReport.Job.ReportName)
                    .Replace("%g%", thisReport.Job.GroupName);

                // Logged under SCHEDULED_REPORT_ADD with a NotApplicable result and an empty diff.
                await this.AddUserLog(currentUser, AuthenticationType.SCHEDULED_REPORT_ADD, AuthenticationErrorType.NotApplicable.ToString(), detail, "").ConfigureAwait(false);
            }
            // Returns no body on success, only the query's validation state.
            return OkIfValid(query);
        }

        private async Task AddUserLog(ReviewerUser user, ElasticUserHistoryType type, string result, string description, string diff = "")
        {
            
                // True only when the licensed feature list exists and contains the auditor addon
                // code. In that case the diff is forwarded; otherwise an empty diff is sent. The
                // flag itself is passed on to the syslog service in both branches.
                var addonResult = NextGen.LicenseManager.Api.Services.Brick.Features != null
                    ? NextGen.LicenseManager.Api.Services.Brick.Features.Any(x => x.Code == ReviewerFeatures.AuditorAddon) 
                    : false;

                if (addonResult)
            {
                await _syslogService.AddUserLog(user, _httpContextAccessor.HttpContext, type, result, description, addonResult, diff).ConfigureAwait(false);
            }
            else
            {
                await _syslogService.AddUserLog(user, _httpContextAccessor.HttpContext, type, result, description, addonResult, "").ConfigureAwait(false);
            }
        }
    }
}
