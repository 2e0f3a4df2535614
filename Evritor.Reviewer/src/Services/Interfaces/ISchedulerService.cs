/*
 * Declares a Quartz-based scheduler for job records that derive from BaseRecord and implement
 * IQuartzJobData, paired with a Quartz IJob type. Callers can initialize, schedule, unschedule,
 * pause, resume, save and delete jobs, and read triggers and upcoming fire times. It also stores
 * history for clean-up and scheduled-report jobs. It also builds the clean-up item tree and
 * readable schedule descriptions.
 */
using Evritor.Reviewer.Common.EsMigration;
using Evritor.Reviewer.Domain;
using Evritor.Reviewer.Domain.Channels;
using Evritor.Reviewer.Services.Scheduler.Data;
using Quartz;

namespace Evritor.Reviewer.Services.Interfaces
{
    public interface ISchedulerService
    {
        /// <summary>
        /// T is the stored job record type and U the Quartz IJob type; ScheduleJob uses the same
        /// pair.
        /// </summary>
        public Task Initialize<T, U>() where T : BaseRecord, IQuartzJobData where U : IJob;

        public Task<ITrigger?> GetTrigger(IQuartzJobData job);
        /// <summary>
        /// The job and trigger overloads ask for five fire times unless n is given; the jobId
        /// overload has no count parameter.
        /// </summary>
        public Task<List<DateTime>> GetNextFireTime(IQuartzJobData job, int n = 5);
        public Task<List<DateTime>> GetNextFireTime(ITrigger trigger, int n = 5);
        public Task<List<DateTime>> GetNextFireTime(string jobId);
        public Task<List<DateTime>> EvaluateNextFireTime(IQuartzJobData job, int n = 5);
        public Task<DateTimeOffset> GetCurrentFire(DateTimeOffset next, IQuartzJobData job);
        public Task<IQueryable<T>> GetQuartzJobs<T>() where T : BaseRecord, IQuartzJobData;
        public Task<List<ScheduledReportJob>> GetQuartzJobsByGroupId(string groupId);
        public Task<List<ScheduledReportItem>> GetScheduledReportsByGroupId(string groupId);
        public Task<ScheduledReportItem> GetScheduledReportsById(string id);
        public Task<List<CleanUpItem>> GetCleanUpItems();
        public Task<T?> GetQuartzJob<T>(string id) where T : BaseRecord, IQuartzJobData;
        public Task<bool> DeleteQuartzJob<T>(T job) where T : BaseRecord, IQuartzJobData;
        public string GetJobDescription(IQuartzJobData job);
        public string GetCleanUpJobFullDescription(CleanUpJob job);
        public Task SaveQuartzJob<T>(T job, string? userName = null) where T : BaseRecord, IQuartzJobData;
        public Task SaveCleanUpJobHistory(CleanUpJobHistory jobHistory);
        public Task SaveScheduledReport(ScheduledReport scheduledReport);
        public Task SaveScheduledReportJobHistory(ScheduledReportJobHistory jobHistory);
        /// <summary>
        /// isPaused is optional and false by default.
        /// </summary>
        public Task ScheduleJob<T, U>(IQuartzJobData job, bool isPaused = false) where T : BaseRecord, IQuartzJobData where U : IJob; 
        public Task UnScheduleJob(IQuartzJobData job);
        public Task DeleteCleanUpJob(CleanUpJob job);
        public Task DeleteScheduledReportJob(ScheduledReportJob job);
        public Task DeleteAllLogs();
        public Task<CleanUpJobHistoryResponse> GetCleanUpJobHistory(string jobUid, int currentPage, int pageSize, DateTime start, DateTime end);
        public Task<ScheduledReportJobHistoryResponse> GetScheduledReportJobHistory(string jobUid, int currentPage, int pageSize, DateTime start, DateTime end);
        /// <summary>
        /// ResumeJob and PauseJob constrain T to QuartzJobData rather than BaseRecord, unlike the
        /// other generic members; userName is optional.
        /// </summary>
        public Task ResumeJob<T>(T job, string? userName = null) where T : QuartzJobData, IQuartzJobData;
        public Task PauseJob<T>(T job, string? userName = null) where T : QuartzJobData, IQuartzJobData;
        public string ScheduleDescription(JobPeriodEnum value, int num);
        public string ScheduleDescription(JobPeriodEnum value);
        /// <summary>
        /// All four parameters are optional, so it can be called with no arguments.
        /// </summary>
        public Task<CleanUpItem> GetTree(CleanUpItem? item = null, string siteId = "", IQueryable<CleanUpJob>? jobs = null, List<Domain.Group> groups = null);
        public Task<bool> ExistInTree(string id, CleanUpItem tree);
        public Task<CleanUpItem> RemoveTreeWithoutReports(CleanUpItem tree);
        /// <summary>
        /// Extracts a T from a Quartz JobDataMap; the nullable return lets callers receive null.
        /// </summary>
        public T? GetDataFromDataMap<T>(JobDataMap dataMap) where T : class, IQuartzJobData;
        /// <summary>
        /// Takes both the job and the Quartz execution context and answers with a
        /// TaskCanStartResponse.
        /// </summary>
        public Task<TaskCanStartResponse> TaskCanStart(IQuartzJobData job, IJobExecutionContext context);
    }
}
