/*
 * Lists scheduled reports per group, saves and schedules report jobs, and produces report files on
 * demand or when a job fires. Group listings combine the source-group channels from _groupData,
 * the jobs from _schedulerService, and a custom-group name from _elasticGroupData. GetTree reuses
 * the single-group listing to attach reports to the group nodes of the scheduler's clean-up tree,
 * and ReportExistInTree then walks that tree. SaveScheduledReport rejects duplicate names within a
 * group, stores the job, schedules it only when Automatic is set, and then refreshes the
 * "DataAccess" OPC UA tree. GenerateScheduledReport works out a UTC window, renders and stores the
 * report, may email it, and then records the run in the job's history, which keeps the five most
 * recent runs.
 */
using AspNetCore.Identity.ElasticSearch;
using Evritor.Reviewer.Common;
using Evritor.Reviewer.Data;
using Evritor.Reviewer.Data.ElasticSearch.Interfaces;
using Evritor.Reviewer.Data.Interfaces;
using Evritor.Reviewer.Domain;
using Evritor.Reviewer.Domain.Channels;
using Evritor.Reviewer.Domain.Exports;
using Evritor.Reviewer.Services.Enumerations;
using Evritor.Reviewer.Services.Interfaces;
using Evritor.Reviewer.Services.Scheduler.Data;
using Evritor.Reviewer.Services.Scheduler.Jobs;
using Microsoft.AspNetCore.Identity;
using NextGen.LicenseManager.Api.Services;
using Serilog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Evritor.Reviewer.Services
{
    /// <summary>
    /// Holds only the injected services and keeps no per-request state of its own.
    /// </summary>
    public class ScheduledReportsService : IScheduledReportsService
    {
        private IGroupData _groupData;
        private IConfiguration _configuration;
        private IFileStorage _fileStorage;
        /// <summary>
        /// Read on every generated report for the SMTP settings and the scheduled-report email
        /// title and message.
        /// </summary>
        private ElasticIdentityOptionsStore<ReviewerUser, ReviewerRole> _elasticIdentityOptionsStore;
        private readonly ISchedulerService _schedulerService;
        private readonly IElasticGroupData _elasticGroupData;
        private readonly IPrinting _printing;
        private readonly ITranslations _translation;
        private readonly ISyslogService _syslogService;
        /// <summary>
        /// Called with "DataAccess" after each successful save, for both new and edited jobs.
        /// </summary>
        private readonly Evritor.Reviewer.OpcUa.Interfaces.IOpcUaService _opcUaService;
        private UserManager<ReviewerUser> _userManager;
        public ScheduledReportsService(IGroupData groupData, IConfiguration configuration, IFileStorage fileStorage,
            IElasticGroupData elasticGroupData, ISchedulerService schedulerService, IPrinting printing, ITranslations translation, ISyslogService syslogService,
            Evritor.Reviewer.OpcUa.Interfaces.IOpcUaService opcUaService,
            UserManager<ReviewerUser> userManager, ElasticIdentityOptionsStore<ReviewerUser, ReviewerRole> elasticIdentityOptionsStore)
        {
            _groupData = groupData;
            _configuration = configuration;
            _fileStorage = fileStorage;
            _elasticGroupData = elasticGroupData;
            _schedulerService = schedulerService;
            _printing = printing;
            _translation = translation;
            _syslogService = syslogService;
            _opcUaService = opcUaService;
            _userManager = userManager;
            _elasticIdentityOptionsStore = elasticIdentityOptionsStore;

        }
        /// <summary>
        /// Returns the channels of every source group of groupId as one list, in the order the
        /// groups and their channels come back. It returns null when the source-group lookup gives
        /// null, and an empty list when that lookup gives no groups.
        /// </summary>
        public async Task<List<ChannelDescription>> GetParentGroupDetailsByGroupId(string groupId)
        {
            var parentGroups = await _groupData.GetSourceGroups(groupId).ConfigureAwait(false);
            if (parentGroups == null) return null;

            var parentGroupChannels = new List<ChannelDescription>();
            foreach (var x in parentGroups)
            {
                parentGroupChannels.AddRange(x.Channels);
            }

            return parentGroupChannels;
        }
        /// <summary>
        /// Builds one response per ordinary group and then one per custom group, each with its
        /// reports sorted by ReportName. Unlike GetScheduledReportsByGroupId, a group with no
        /// source channels is still listed, with ParentGroupChannels possibly null.
        /// </summary>
        public async Task<List<ScheduledReportsResponse>> GetScheduledReports()
        {
            var reportResponse = new List<ScheduledReportsResponse>();

            foreach (var group in await _groupData.GetGroups())
            {
                var parentGroupChannels = await GetParentGroupDetailsByGroupId(group.GroupId).ConfigureAwait(false);
                var reportsByGroupId = await _schedulerService.GetScheduledReportsByGroupId(group.GroupId).ConfigureAwait(false);

                var newScheduledReportsResponseByGroupId = new ScheduledReportsResponse
                {
                    GroupId = group.GroupId,
                    GroupName = group.GroupName,
                    ParentGroupChannels = parentGroupChannels,
                    Reports = reportsByGroupId.OrderBy(r => r.Job.ReportName).ToList()
                };
                // When a custom-group record exists for this id, its Name replaces the group's own
                // name in the response.
                var customGroupRecord = await _elasticGroupData.GetCustomGroup(group.GroupId).ConfigureAwait(false);
                if (customGroupRecord is not null)
                {
                    newScheduledReportsResponseByGroupId.GroupName = customGroupRecord.Name;
                }
                reportResponse.Add(newScheduledReportsResponseByGroupId);
            }

            // Same steps as the loop above, applied to custom groups, so their entries always
            // follow the ordinary groups in the result.
            foreach (var group in await _groupData.GetCustomGroups())
            {
                var parentGroupChannels = await GetParentGroupDetailsByGroupId(group.GroupId).ConfigureAwait(false);
                var reportsByGroupId = await _schedulerService.GetScheduledReportsByGroupId(group.GroupId).ConfigureAwait(false);

                var newScheduledReportsResponseByGroupId = new ScheduledReportsResponse
                {
                    GroupId = group.GroupId,
                    GroupName = group.GroupName,
                    ParentGroupChannels = parentGroupChannels,
                    Reports = reportsByGroupId.OrderBy(r => r.Job.ReportName).ToList()
                };
                var customGroupRecord = await _elasticGroupData.GetCustomGroup(group.GroupId).ConfigureAwait(false);
                if (customGroupRecord is not null)
                {
                    newScheduledReportsResponseByGroupId.GroupName = customGroupRecord.Name;
                }
                reportResponse.Add(newScheduledReportsResponseByGroupId);
            }
            return reportResponse;
        }

        /// <summary>
        /// Returns a one-element list for the group, or null when the group has no source-group
        /// channels. AddReportToTree stores that null as-is, and ReportExistInTree skips it.
        /// </summary>
        public async Task<List<ScheduledReportsResponse>> GetScheduledReportsByGroupId(string groupId)
        {
            var reportResponse = new List<ScheduledReportsResponse>();


            var parentGroupChannels = await GetParentGroupDetailsByGroupId(groupId).ConfigureAwait(false);
            if (parentGroupChannels == null || parentGroupChannels.Count == 0)

                return null;



            var reportsByGroupId = await _schedulerService.GetScheduledReportsByGroupId(groupId).ConfigureAwait(false);

            // No group record is loaded here, so the name comes from the first channel's group;
            // the count check above guarantees index 0 exists. A custom-group name then overrides
            // it.
            var newScheduledReportsResponseByGroupId = new ScheduledReportsResponse
            {
                GroupId = groupId,
                GroupName = parentGroupChannels[0].Group.GroupName,
                ParentGroupChannels = parentGroupChannels,
                Reports = reportsByGroupId.OrderBy(r => r.Job.ReportName).ToList()
            };
            var customGroupRecord = await _elasticGroupData.GetCustomGroup(groupId).ConfigureAwait(false);
            if (customGroupRecord is not null)
            {
                newScheduledReportsResponseByGroupId.GroupName = customGroupRecord.Name;
            }
            reportResponse.Add(newScheduledReportsResponseByGroupId);

            
            return reportResponse;
        }

        /// <summary>
        /// With removeAll the misfired list becomes null; otherwise only entries with other report
        /// ids are kept, so [A, B, A] with reportId A leaves [B]. When no ordinary group record
        /// exists, the same is done on the custom group. The record is written back even when its
        /// list was already null.
        /// </summary>
        public async Task ResolveMisfiredReports(string groupId, string reportId, bool removeAll)
        {
            var groupRecord = await _groupData.GetGroupRecord(groupId);
            if (groupRecord != null)
            {
                if (groupRecord.MisfiredReports != null)
                {
                    groupRecord.MisfiredReports = removeAll ? null : groupRecord.MisfiredReports.Where(r => r.ReportId != reportId).ToList();
                }
                await _elasticGroupData.UpdateGroup(groupRecord).ConfigureAwait(false);
            }
            else
            {
                var customGroup = await _groupData.GetCustomGroupRecordByGroupId(groupId);
                if (customGroup.MisfiredReports != null)
                {
                    customGroup.MisfiredReports = removeAll ? null : customGroup.MisfiredReports.Where(r => r.ReportId != reportId).ToList();
                }

                await _elasticGroupData.UpdateCustomGroup(customGroup).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Fills report data into the tree in place before returning it.
        /// </summary>
        public async Task<CleanUpItem> GetTree()
        {
            var result = await _schedulerService.GetTree();
            await AddReportToTree(result);
            return result;
        }

        /// <summary>
        /// A group node gets its reports and its children are not visited. Any other node type is
        /// left unchanged and its children are handled recursively.
        /// </summary>
        private async Task AddReportToTree(CleanUpItem item)
        {
            if(item.CleanUpType == CleanUpTypeEnum.Group)
            {
                var groupReport = await GetScheduledReportsByGroupId(item.CleanUpElementId);
                item.Reports = groupReport;
            }
            else if (item.Children != null &&  item.Children.Any())
            {
                foreach (var child in item.Children)
                {
                    await AddReportToTree(child);
                }
            }
        }

        /// <summary>
        /// Depth-first search that returns true at the first group node holding a response with at
        /// least one report. Unlike AddReportToTree, it also checks the children of group nodes.
        /// </summary>
        public async Task<bool> ReportExistInTree(CleanUpItem tree)
        {
            if (tree.CleanUpType == CleanUpTypeEnum.Group &&  tree.Reports != null)
            {
                foreach(var r in tree.Reports)
                {
                    if(r.Reports != null && r.Reports.Any())
                        return true;
                }               
            }

            if (tree.Children != null && tree.Children.Any())
            {
                foreach (var child in tree.Children)
                {
                  if(await ReportExistInTree(child))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the job's UId, or null when another job in the same group already has the same
        /// name ignoring case. A null UId marks a new job. For example, with "Daily" already saved,
        /// a new "daily" returns null, while editing "Daily" under its own UId goes through.
        /// </summary>
        public async Task<string> SaveScheduledReport(ScheduledReportItem scheduledReportItem, ReviewerUser currentUser)
        {
            var reports = await _schedulerService.GetScheduledReportsByGroupId(scheduledReportItem.Job.GroupId).ConfigureAwait(false);
            if (scheduledReportItem.Job.UId == null)
            {
                // Check duplicate name
                if (reports != null && reports.Any(r => r.Job.ReportName.ToLower() == scheduledReportItem.Job.ReportName.ToLower()))
                {
                    return null;
                }
                // The UId is set before the job object is built so that the job carries it.
                scheduledReportItem.Job.UId = Guid.NewGuid().ToString();

                var newScheduledReportJob = new ScheduledReportJob(scheduledReportItem);

                var result = await CreateNewScheduledReport(newScheduledReportJob, currentUser);
                _opcUaService.UpdateOpcTree("DataAccess");
                return result;
            }
            else
            {

                // On update, the job being edited is left out of the duplicate check by comparing
                // UIds.
                if (reports != null && reports.Any(r => r.Job.ReportName.ToLower() == scheduledReportItem.Job.ReportName.ToLower() && r.Job.UId != scheduledReportItem.Job.UId))
                {
                    return null;
                }
               
                // The old schedule is removed before saving, and a new one is added below only
                // when Automatic is set. Turning Automatic off therefore leaves the job saved but
                // not scheduled.
                await _schedulerService.UnScheduleJob(scheduledReportItem.Job);
                await _schedulerService.SaveQuartzJob(scheduledReportItem.Job, currentUser.UserName);

                // As with new jobs, the job is scheduled only when Automatic is set.
                if (scheduledReportItem.Job.Automatic)
                    await _schedulerService.ScheduleJob<ScheduledReportJob, RunScheduledReport>(scheduledReportItem.Job, false);
                _opcUaService.UpdateOpcTree("DataAccess");
                return scheduledReportItem.Job.UId;
            }

        }
        /// <summary>
        /// Renders a report on request from the job's stored settings, using the job's own
        /// CustomStart and CustomEnd, the requesting user as authoriser, and the browser language.
        /// It returns null for a null job or for any failure except OverflowException, which is
        /// rethrown to the caller.
        /// </summary>
        public async Task<LogReportExport> GenerateManualScheduledReportSummary(ScheduledReportJob job, ReviewerUser user)
        {
            if (job == null)
                return null;


            LogReportExport logReportExport;

            // Stored channel configurations are turned into domain models before they go into the
            // report definition.
            var channelConfigurations = job.ChannelConfigurations.Select(c => c.ToDomainModel()).ToList();

            // JobPeriod and JobPeriodNum must have values, because .Value throws when either is
            // null.
            var scheduledReport = new ScheduledReport()
            {
                Name = job.ReportName,
                Type = job.ReportType,
                GroupId = job.GroupId,
                GroupName = job.GroupName,
                ParentGroupId = job.ParentGroupId,
                SampleInterval = job.SampleInterval,
                IncludeLimits = job.IncludeLimits,
                IncludeMessages = job.IncludeMessages,
                OutputPDF = job.OutputPDF,
                OutputCSV = job.OutputCSV,
                IncludeHeaders = job.IncludeHeaders,
                IncludeValues = job.IncludeValues,
                ShowDateAsText = job.ShowDateAsText,
                MessageTypes = job.MessageTypes,
                SeparateChannels = job.SeparateChannels,
                DurationValue = job.DurationValue,
                DurationUnits = job.DurationUnits,
                CustomStart = job.CustomStart,
                CustomEnd = job.CustomEnd,
                ChannelConfigurations = channelConfigurations,
                JobPeriod = (int)job.JobPeriod.Value,
                JobPeriodNum = job.JobPeriodNum.Value,
                PrintAuthorisingUser = user.UserName,
                Automatic = job.Automatic,
                UseBrowserLanguage = true

            };

            // Apart from OverflowException, every exception is logged without detail and turned
            // into a null result.
            try
            {
                logReportExport = await _printing.GenerateScheduledReport(scheduledReport, null);
            }
            catch (OverflowException)
            {
                throw;
            }
            catch (Exception)
            {
                Log.Logger.Error($"SCHEDULED REPORT GENERATION FAILURE");
                logReportExport = null;
            }
            return logReportExport;
        }
        /// <summary>
        /// Saves the job under the current user's name and schedules it only when Automatic is set.
        /// Returns the UId the caller assigned.
        /// </summary>
        private async Task<string> CreateNewScheduledReport(ScheduledReportJob scheduledReportJob, ReviewerUser currentUser)
        {
            await _schedulerService.SaveQuartzJob(scheduledReportJob, currentUser.UserName);
            if (scheduledReportJob.Automatic)
            {
                await _schedulerService.ScheduleJob<ScheduledReportJob, RunScheduledReport>(scheduledReportJob, false);
            }

            return scheduledReportJob.UId;

        }

        /// <summary>
        /// When both custom dates are given, they become the window, converted to UTC. With only
        /// customStart, the window ends at customStart and reaches back one duration. With neither,
        /// it ends now and reaches back one duration. A customEnd given alone is ignored. For
        /// example, "Week" with DurationValue 2 and no custom dates, run at 10 Mar 12:00 UTC, gives
        /// 24 Feb 12:00 to 10 Mar 12:00.
        /// </summary>
        public async Task GenerateScheduledReport(ScheduledReportJob job, DateTimeOffset startDate, string jobDescription, ReviewerUser currentUser, DateTime? customStart = null, DateTime? customEnd = null)
        {
            if (job == null)
                return;

            var channelConfigurations = job.ChannelConfigurations.Select(c => c.ToDomainModel()).ToList();
            var start = DateTime.UtcNow;
            var end = DateTime.UtcNow;

            if (customStart.HasValue && customEnd.HasValue)
            {
                start = customStart.Value.ToUniversalTime();
                end = customEnd.Value.ToUniversalTime();
            }
            else
            {
                if (customStart.HasValue)
                {
                    end = customStart.Value.ToUniversalTime();
                    start = customStart.Value.ToUniversalTime();
                }
                switch (job.DurationUnits)
                {
                    case "Year":
                        start = start.AddYears(-job.DurationValue);
                        break;
                    case "Month":
                        start = start.AddMonths(-job.DurationValue);
                        break;
                    case "Week":
                        // A week is counted as exactly seven days.
                        start = start.AddDays(-7 * job.DurationValue);
                        break;
                    case "Day":
                        start = start.AddDays(-job.DurationValue);
                        break;
                    case "Hour":
                        start = start.AddHours(-job.DurationValue);
                        break;
                    case "Minute":
                        start = start.AddMinutes(-job.DurationValue);
                        break;
                    default:
                        // An unknown or empty unit falls back to a one-hour window.
                        start = start.AddHours(-1);
                        break;
                }
            }
            


            // Unlike the manual path, CustomStart and CustomEnd hold the computed window, the
            // authoriser is the last updater or else the creator, and the browser language is not
            // used.
            var reportConfig = new ScheduledReport()
            {
                Name = job.ReportName,
                Type = job.ReportType,
                GroupId = job.GroupId,
                GroupName = job.GroupName,
                ParentGroupId = job.ParentGroupId,
                SampleInterval = job.SampleInterval,
                IncludeLimits = job.IncludeLimits,
                OutputPDF = job.OutputPDF,
                OutputCSV = job.OutputCSV,
                IncludeHeaders = job.IncludeHeaders,
                IncludeValues = job.IncludeValues,
                ShowDateAsText = job.ShowDateAsText,
                IncludeMessages = job.IncludeMessages,
                MessageTypes = job.MessageTypes,
                SeparateChannels = job.SeparateChannels,
                DurationValue = job.DurationValue,
                DurationUnits = job.DurationUnits,
                CustomStart = start,
                CustomEnd = end,
                ChannelConfigurations = channelConfigurations,
                JobPeriod = (int)job.JobPeriod.Value,
                JobPeriodNum = job.JobPeriodNum.Value,
                PrintAuthorisingUser = job.UpdatedBy ?? job.CreatedBy,
                Automatic = job.Automatic,
                UseBrowserLanguage = false

            };

            // Any failure in rendering, archive writing or the history update is logged once and
            // swallowed. History is recorded only when every step before it succeeds; email
            // failures are caught on their own.
            try
            {
                var scheduledReportExport = await _printing.GenerateScheduledReport(reportConfig, currentUser);
                // Archive location is the common data path, then the configured ArchivePath, then
                // "scheduledreports", then the report's file name.
                string reportFilenameWithCommonPath = Path.Combine(_fileStorage.GetCommonDataPath(), _configuration.ArchivePath, "scheduledreports", scheduledReportExport.FileName);
                _fileStorage.CreateFile(reportFilenameWithCommonPath, scheduledReportExport.Content);

                // Fills the %reportName% and %path% placeholders of the translated message. This
                // text, or its user-folder version below, is what goes into the job history.
                var log = _translation.Translate(TranslationKey.ScheduledReportGenerated, "none").Replace("%reportName%", reportConfig.Name).Replace("%path%", reportFilenameWithCommonPath ?? "");
                Log.Logger.Information(log);

                // An optional second copy goes to the job's user folder. A missing folder and a
                // failed write are each logged to syslog under their own translation key, and
                // neither stops the run.
                if (!string.IsNullOrEmpty(job.UserFolder))
                {
                    reportFilenameWithCommonPath = Path.Combine(job.UserFolder, scheduledReportExport.FileName);

                    if (Directory.Exists(job.UserFolder))
                    {
                        try
                        {
                            _fileStorage.CreateFile(reportFilenameWithCommonPath, scheduledReportExport.Content);
                            // On success the log text is replaced so that the history records the
                            // user-folder path.
                            log = _translation.Translate(TranslationKey.ScheduledReportGenerated, "none").Replace("%reportName%", reportConfig.Name).Replace("%path%", reportFilenameWithCommonPath ?? "");
                            Log.Logger.Information(log);
                        }
                        catch
                        {
                            // The auditor flag is true only when the Brick feature list exists and
                            // contains the AuditorAddon code.
                            var isAuditor = NextGen.LicenseManager.Api.Services.Brick.Features != null
                            && NextGen.LicenseManager.Api.Services.Brick.Features.Any(x => x.Code == ReviewerFeatures.AuditorAddon);
                            await _syslogService.AddUserLog(null, null, ElasticUserHistoryType.LogReport, "error", _translation.Translate(TranslationKey.InvalidUserFolderWhenPrintingReportUnableToWrite, "none").Replace("%1", job.UserFolder).Replace("%2", scheduledReportExport.FileName), isAuditor, "").ConfigureAwait(false);
                        }
                    }
                    else
                    {
                        var isAuditor = NextGen.LicenseManager.Api.Services.Brick.Features != null
                        && NextGen.LicenseManager.Api.Services.Brick.Features.Any(x => x.Code == ReviewerFeatures.AuditorAddon);
                        await _syslogService.AddUserLog(null, null, ElasticUserHistoryType.LogReport, "error", _translation.Translate(TranslationKey.InvalidUserFolderWhenPrintingReport, "none").Replace("%1", job.UserFolder).Replace("%2", scheduledReportExport.FileName), isAuditor, "").ConfigureAwait(false);
                    }
                }
                // Email is sent only when SMTP is enabled, report content exists, the job asks for
                // email, and it names at least one recipient.
                var elasticIdentityOptions = await _elasticIdentityOptionsStore.GetAsync().ConfigureAwait(false);
                if (elasticIdentityOptions.Smtp.Enable && scheduledReportExport != null && scheduledReportExport.Content != null && job.SendEmailToEmailUsers && job.EmailUsers != null && job.EmailUsers.Count() > 0)
                {
                    try
                    {
                        Stream streamAttachment = new MemoryStream(scheduledReportExport.Content);
                        var emailAddresses = new List<string>();
                        foreach (var userId in job.EmailUsers)
                        {
                            // Each user id is looked up through the user manager. Deleted, retired
                            // or unconfirmed users are skipped, and the normalized address is
                            // used.
                            var user = _userManager.Users.Where(u => u.Id == userId).FirstOrDefault();
                            if (user != null && !user.Deleted && !user.Retired && user.Email.Confirmed == true)
                            {
                                emailAddresses.Add(user.Email.Normalized);
                            }
                        }
                        // One email with the report attached goes to all remaining addresses, and
                        // nothing is sent when none remain.
                        if (emailAddresses.Count > 0)
                            await _syslogService.SendEmailWithAttachmentAsync(elasticIdentityOptions, emailAddresses.ToList(), elasticIdentityOptions.Emails.ScheduledReport.Title, elasticIdentityOptions.Emails.ScheduledReport.Message, streamAttachment, scheduledReportExport);
                    }
                    catch (Exception exception)
                    {
                        // Email errors are only logged, so the history update below still runs.
                        Log.Logger.Error("UNABLE TO SEND REPORT AS EMAIL: " + exception.Message);
                    }
                }

                // Records the run with the last log message produced above.
                await UpdateJobHistory(job, log, jobDescription).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                Log.Logger.Error($"SCHEDULED REPORT GENERATION FAILURE: {e.Message}");
            }
        }

        /// <summary>
        /// Closes the current run into a history entry. When no run was recorded as started, one is
        /// made starting now, so its start and end both fall at local now.
        /// </summary>
        private async Task UpdateJobHistory(ScheduledReportJob job, string log, string jobDescription)
        {
            if (job.CurrentScheduledReport == null)
            {
                job.CurrentScheduledReport = new ScheduledReportJobHistory
                {
                    ScheduledReportJobStatus = QuartzJobStatusEnum.Started,
                    StartDate = DateTime.Now,
                    StartAtRealDate = DateTime.Now,
                };
            }

            var jobHistory = new ScheduledReportJobHistory
            {
                JobUid = job.UId,
                Description = jobDescription,
                StartDate = job.CurrentScheduledReport.StartDate,
                StartAtRealDate = job.CurrentScheduledReport.StartAtRealDate,
                EndDate = DateTime.Now,
                ScheduledReportJobStatus = QuartzJobStatusEnum.Finished,
                Log = log
            };
            // The last execution time is the run's start, not its end.
            job.LastJobExecution = job.CurrentScheduledReport.StartDate;
            job.CurrentScheduledReport = null;


            // The four newest entries are kept and the new one is put first, so five existing
            // entries become the four newest plus this run, newest first.
            job.LastFiveScheduledReport = job.LastFiveScheduledReport.OrderByDescending(x => x.StartDate).Take(4).ToList();
            job.LastFiveScheduledReport.Insert(0, jobHistory);


            // The job is saved before its history record, both through the scheduler service.
            await _schedulerService.SaveQuartzJob(job).ConfigureAwait(false);
            await _schedulerService.SaveScheduledReportJobHistory(jobHistory);

            var combinedLog = jobDescription + " : " + log;
            // The user-history entry combines the description and the log as "description : log".
            await AddUserLog(ElasticUserHistoryType.ScheduledReport, "Success", combinedLog).ConfigureAwait(false);
        }

        /// <summary>
        /// Writes a user-history entry with no user attached, marked with the auditor flag. Nothing
        /// is written when no syslog service was injected.
        /// </summary>
        public async Task AddUserLog(ElasticUserHistoryType type, string result, string description)
        {
            if (_syslogService != null)
            {
                var isAuditor = NextGen.LicenseManager.Api.Services.Brick.Features != null
                && NextGen.LicenseManager.Api.Services.Brick.Features.Any(x => x.Code == ReviewerFeatures.AuditorAddon);
                await _syslogService.AddUserLog(null, null, type, result, description, isAuditor, "").ConfigureAwait(false);
            }

        }
    }
}
