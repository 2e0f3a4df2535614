/*
 * Holds a job's scheduling settings: whether it runs automatically, its period and period number,
 * its first due time, its last run time and NextOccurences.
 */
using System;
using Evritor.Reviewer.Services.Scheduler.Data;

namespace Evritor.Reviewer.Api.Models.Scheduler;

public class SchedulerModel
{
    public bool Automatic { get; set; }

    public JobPeriodEnum JobPeriod { get; set; }

    public int JobPeriodNum { get; set; }

    public DateTime FirstJobDueDate { get; set; }

    public DateTime? LastJobExecution { get; set; }

    public int NextOccurences { get; set; }
}
