/*
 * Defines small Quartz jobs that set up the scheduler. Initialize, in demo or reviewer-optimized
 * mode, registers the clean-up and scheduled-report job types with ISchedulerService, each paired
 * with the Quartz job class that runs it. Clean and Test manage stored clean-up jobs directly.
 * EmptyJob finishes at once without doing any work.
 */
using Evritor.Reviewer.Data.ElasticSearch;
using Evritor.Reviewer.Services.Hubs;
using Evritor.Reviewer.Services.Interfaces;
using Evritor.Reviewer.Services.Scheduler.Data;
using Nest;
using NextGen.LicenseManager.Api.Services;
using Quartz;
using System;
using System.Linq;
using System.Threading.Tasks;
using Evritor.Reviewer.Common;

namespace Evritor.Reviewer.Services.Scheduler.Jobs

{
    public class WasIsTask
    {
        public string[] Task;

        public WasIsTask()
        {

        }
    }

    public class EmptyJob : IJob
    {
        public Task Execute(IJobExecutionContext context)
        {
            return Task.CompletedTask;
        }
    }


    public class Initialize : IJob
    {
        private readonly ISchedulerService _schedulerService;
        public Initialize(ISchedulerService schedulerService)
        {
            _schedulerService = schedulerService;
        }

        public async Task Execute(IJobExecutionContext context)
        {
            // Any other mode skips setup, so this job starts no clean-up or report jobs there.
            if (Brick.Mode == Brick.ReviewerMode.DemoMode || Brick.Mode == Brick.ReviewerMode.ReviewerOptimized)
            {
                // Each call pairs a stored job data type with the IJob that executes it: clean-up
                // data runs through CleanUpAll, and report data runs through RunScheduledReport.
                await _schedulerService.Initialize<CleanUpJob, CleanUpAll>().ConfigureAwait(false);
                await _schedulerService.Initialize<ScheduledReportJob, RunScheduledReport>().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Deletes each stored clean-up job one at a time through the scheduler service.
        /// </summary>
        public async Task Clean()
        {
            IQueryable<CleanUpJob> cleanUpjobs = await _schedulerService.GetQuartzJobs<CleanUpJob>().ConfigureAwait(false);
            foreach (CleanUpJob item in cleanUpjobs)
            {
                await _schedulerService.DeleteCleanUpJob(item).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Removes all stored clean-up jobs, then saves a single automatic AllBatch job that
        /// repeats every minute and deletes data older than one day.
        /// </summary>
        public async Task Test()
        {
            await Clean();
            CleanUpJob job = new()
            {
                CleanUpElementId = "2QLlZplEbWdjKB3qJQDxwZ9DJ9Gms3G1ZgBrPquy58Q=",
                CleanUpElementName = "Group 1",
                Automatic = true,
                CleanUpType = CleanUpTypeEnum.AllBatch,

                JobPeriod = JobPeriodEnum.Minute,
                JobPeriodNum = 1,
                FirstJobDueDate = new DateTime(2020, 1, 1, 1, 0, 0),
                LastJobExecution = new DateTime(2021, 3, 31, 1, 0, 0),

                CleanUpOlderThanType = JobPeriodEnum.Day,
                CleanUpOlderThanNum = 1
            };
            await _schedulerService.SaveQuartzJob(job, null).ConfigureAwait(false);
        }
    }

}
