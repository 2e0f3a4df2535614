/*
 * Pairs a JobPeriodEnum value with a description text and an Order number.
 */
using Evritor.Reviewer.Services.Scheduler.Data;

namespace Evritor.Reviewer.Api.Models.Scheduler;

public class SchedulerDescription
{
    public int Order { get; set; }
    public JobPeriodEnum JobPeriodEnum { get; set; }
    public string Description { get; set; }
}
