using AspNetCore.Identity.ElasticSearch;

namespace Evritor.Reviewer.Api.Constants
{
    /// <summary>
    /// The user history types that the scheduled report and print option routes audit under.
    /// </summary>
    public static class AuthenticationType
    {
        public const ElasticUserHistoryType SCHEDULED_REPORT_ADD = ElasticUserHistoryType.ScheduledReport;
        public const ElasticUserHistoryType MANAGE_PRINT_OPTIONS = ElasticUserHistoryType.PrintConfigChange;
    }
}
