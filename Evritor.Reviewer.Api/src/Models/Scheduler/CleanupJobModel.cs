/*
 * Moves cleanup job data between the scheduler's CleanUpJob and the API. The CleanUpJob
 * constructor copies the job's fields one by one and starts an empty Childs list that callers can
 * fill to nest jobs. FromModel goes the other way, from a SchedulerModel, but copies only its
 * scheduling fields.
 */
using System;
using System.Collections.Generic;
using Evritor.Reviewer.Services.Scheduler.Data;
using Serilog;

namespace Evritor.Reviewer.Api.Models.Scheduler;

public class CleanupJobModel
{
    public CleanupJobModel()
    {
        Childs = new List<CleanupJobModel>();
    }

    /// <summary>
    /// A null job leaves every property at its default. That includes Childs, which stays null
    /// here, unlike after the parameterless constructor.
    /// </summary>
    public CleanupJobModel(CleanUpJob job)
    {
        if (job != null)
        {
            Automatic = job.Automatic;
            CleanUpElementId = job.CleanUpElementId;
            CleanUpElementName = job.CleanUpElementName;
            SelectedGroupViewId = job.SelectedGroupViewId;
            CleanUpType = job.CleanUpType;
            CreatedBy = job.CreatedBy;
            CreationDate = job.CreationDate;
            FirstJobDueDate = job.FirstJobDueDate;
            JobPeriod = job.JobPeriod;
            JobPeriodNum = job.JobPeriodNum;
            LastJobExecution = job.LastJobExecution;
            UId = job.UId;
            UpdatedBy = job.UpdatedBy;
            UpdatedDate = job.UpdatedDate;
            // Childs is not read from the job, so it starts empty here.
            Childs = new List<CleanupJobModel>();
        }
    }

    public string UId { get; set; }

    public DateTime CreationDate { get; set; }

    public string CreatedBy { get; set; }

    public DateTime? UpdatedDate { get; set; }

    public string UpdatedBy { get; set; }

    public JobPeriodEnum? JobPeriod { get; set; }

    public int? JobPeriodNum { get; set; }

    public CleanUpTypeEnum CleanUpType { get; set; }

    public bool Automatic { get; set; }

    public DateTime FirstJobDueDate { get; set; }

    public DateTime? LastJobExecution { get; set; }

    public string CleanUpElementId { get; set; }

    public string CleanUpElementName { get; set; }

    public string SelectedGroupViewId { get; set; }

    public List<CleanupJobModel> Childs { get; set; }

    /// <summary>
    /// Only Automatic, FirstJobDueDate, JobPeriod, JobPeriodNum and LastJobExecution are set. UId,
    /// the element ids, the cleanup type and the audit fields stay at their defaults, and
    /// SchedulerModel.NextOccurences is dropped. A null model returns null.
    /// </summary>
    public static CleanUpJob FromModel(SchedulerModel schedulerModel)
    {
        if (schedulerModel != null)
        {
            var job = new CleanUpJob
            {
                Automatic = schedulerModel.Automatic,
                FirstJobDueDate = schedulerModel.FirstJobDueDate,
                JobPeriod = schedulerModel.JobPeriod,
                JobPeriodNum = schedulerModel.JobPeriodNum,
                LastJobExecution = schedulerModel.LastJobExecution
            };

            return job;
        }
        return null;
    }
}
