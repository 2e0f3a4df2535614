/*
 * Runs one scheduled report when Quartz fires its trigger. Execute takes a shared lock, rebuilds
 * the job from the trigger's data map, checks that the job is still stored and allowed to start,
 * and then calls StartJob. StartJob records a Started history entry, saves it and generates the
 * report. Afterwards the hub is sent a trimmed update of the job.
 */
using Evritor.Reviewer.Data.ElasticSearch.Interfaces;
using Evritor.Reviewer.Services.Hubs;
using Evritor.Reviewer.Services.Interfaces;
using Evritor.Reviewer.Services.Scheduler.Data;
using Nest;
using NextGen.LicenseManager.Api.Models;
using NextGen.LicenseManager.Api.Services;
using Quartz;
using Serilog;
using System;
using System.Linq;
using System.Threading.Tasks;
using Evritor.Reviewer.Common;
using ReviewerServices.Data;

namespace Evritor.Reviewer.Services.Scheduler.Jobs
{
    /// <summary>
    /// Quartz will not run two instances of this job for the same job key at once.
    /// </summary>
    [DisallowConcurrentExecution]

    public class RunScheduledReport : IJob
    {
        private readonly IElasticIndexing _indexing;
        private readonly IElasticClient _elastic;

        private readonly ISchedulerService _schedulerService;
        private readonly IScheduledReportsService _scheduledReports;
        private readonly IPrinting _printing;
        private readonly ISyslogService _syslogService;
        private readonly ITranslations _translation;
        private IConfiguration _configuration;
        private IFileStorage _fileStorage;
        private bool _auditorAddonIsEnabled;
        /// <summary>
        /// Set in Execute from the start check and read by StartJob, so it must be assigned before
        /// StartJob runs.
        /// </summary>
        private string _jobDescription;


        public RunScheduledReport(IElasticIndexing indexing, IElasticClient elastic, ISchedulerService schedulerService, ISyslogService syslogService, ITranslations translation, IScheduledReportsService scheduledReports, IPrinting printing, IConfiguration configuration, IFileStorage fileStorage)
        {
            _indexing = indexing;
            _elastic = elastic;
            _schedulerService = schedulerService;
            _syslogService = syslogService;
            _translation = translation;
            _scheduledReports = scheduledReports;
            _printing = printing;
            _configuration = configuration;
            _fileStorage = fileStorage;
        }

        public async Task Execute(IJobExecutionContext context)
        {
            if (context is not null)
            {
                // Held across the whole run, including report generation, and released in the
                // finally block even when a step throws. Runs that take this lock therefore never
                // overlap.
                await AppConstants.ScheduledReportLock.WaitAsync().ConfigureAwait(false);
                try
                {
                    _auditorAddonIsEnabled = Brick.Features != null && Brick.Features.Any(x => x.Code == ReviewerFeatures.AuditorAddon);
                    JobDataMap jobMap = context.JobDetail.JobDataMap;
                    ScheduledReportJob job = _schedulerService.GetDataFromDataMap<ScheduledReportJob>(jobMap);
                    // A null result means the job is no longer stored, so nothing runs.
                    ScheduledReportJob jobFromQuartz = await _schedulerService.GetQuartzJob<ScheduledReportJob>(job.UId);
                    if (jobFromQuartz is not null)
                    {
                        // The stored record's pause state overrides the copy carried in the data
                        // map before the start check.
                        job.IsPaused = jobFromQuartz.IsPaused;

                        TaskCanStartResponse taskCanStartResponse = await _schedulerService.TaskCanStart(job, context);
                        _jobDescription = taskCanStartResponse.JobDescription;

                        // Manual jobs never start here, whatever the start check says.
                        if (job.Automatic && taskCanStartResponse.CanStart)
                        {
                            await StartJob(job, context, taskCanStartResponse.CurrentFire).ConfigureAwait(false);
                            // Only reached after a run; sends the UId, last execution and recent
                            // history.
                            AlerterHub.UpdateScheduledReportJob(new ScheduledReportJobUpdateModel(job));
                        }
                    }
                }
                finally
                {
                    AppConstants.ScheduledReportLock.Release();
                }
            }
        }

        private async Task StartJob(ScheduledReportJob job, IJobExecutionContext context, DateTimeOffset d)
        {
            // StartDate takes the fire time chosen by the start check, while StartAtRealDate keeps
            // Quartz's scheduled fire time; both are converted to local time.
            job.CurrentScheduledReport = new ScheduledReportJobHistory()
            {
                ScheduledReportJobStatus = QuartzJobStatusEnum.Started,
                StartDate = d.LocalDateTime,
                StartAtRealDate = context.ScheduledFireTimeUtc.Value.LocalDateTime
            };
            // Saving before generation persists the Started record while the report is being
            // produced.
            await _schedulerService.SaveQuartzJob(job).ConfigureAwait(false);
            await _scheduledReports.GenerateScheduledReport(job, d, _jobDescription, null).ConfigureAwait(false);
            //If the job will run next time
            if (context.NextFireTimeUtc.HasValue)
            {
                Log.Logger.Information("Next task execution scheduled at : " + context.NextFireTimeUtc.Value.LocalDateTime.ToString());
            }
            else
            {
                Log.Logger.Information("Next task execution is not scheduled");
            }
        }
    }
}
