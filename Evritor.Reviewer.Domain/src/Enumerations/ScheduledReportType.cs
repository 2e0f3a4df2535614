/*
 * Scheduled report kinds; SimpleLimits, value 0, is the only member.
 */
namespace Evritor.Reviewer.Domain.Enumerations;

public enum ScheduledReportType
{
    SimpleLimits,
}
