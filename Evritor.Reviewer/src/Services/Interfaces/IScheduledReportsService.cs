/*
 * Declares scheduled-report operations: looking up parent group details and reports for a group,
 * listing all reports, and resolving misfired reports. It also builds the report tree, saves a
 * report for a user, and generates reports.
 */
using Evritor.Reviewer.Domain.Channels;
using Evritor.Reviewer.Domain.Exports;
using Evritor.Reviewer.Services.Scheduler.Data;

namespace Evritor.Reviewer.Services.Interfaces
{
    public interface IScheduledReportsService
    {
       
        public Task<List<ChannelDescription>> GetParentGroupDetailsByGroupId(string groupId);
        public Task<List<ScheduledReportsResponse>> GetScheduledReportsByGroupId(string groupId);
        public Task<List<ScheduledReportsResponse>> GetScheduledReports();
        public Task ResolveMisfiredReports(string groupId, string reportId, bool removeAll);
        public Task<CleanUpItem> GetTree();
        public Task<bool> ReportExistInTree(CleanUpItem tree);
        public Task<string> SaveScheduledReport(ScheduledReportItem scheduledReport, Data.ReviewerUser user);
        public Task<LogReportExport> GenerateManualScheduledReportSummary(ScheduledReportJob job, Data.ReviewerUser user);
        /// <summary>
        /// customStart and customEnd are optional and default to null, while startDate is a
        /// required DateTimeOffset and the job description is passed as text.
        /// </summary>
        public Task GenerateScheduledReport(ScheduledReportJob job, DateTimeOffset startDate, string jobDescription, Data.ReviewerUser currentUser, DateTime? customStart = null, DateTime? customEnd = null);
    }
}
