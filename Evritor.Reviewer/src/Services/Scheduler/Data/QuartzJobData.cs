/*
 * Holds the scheduling and audit fields that CleanUpJob and ScheduledReportJob share: identity,
 * repeat period, the automatic flag with its first due date, last run, creation and update stamps,
 * and pause state.
 */
using Evritor.Reviewer.Common.EsMigration;
using Nest;
using System;

namespace Evritor.Reviewer.Services.Scheduler.Data
{
    public class QuartzJobData : BaseRecord, IQuartzJobData
    {
        // The job Uid
        public string UId { get; set; }

        public JobPeriodEnum? JobPeriod { get; set; }
        public int? JobPeriodNum { get; set; }

        public bool Automatic { get; set; }
        // If Automatic is true, the first Scheduled is on FirstScheduledReport date.
        public DateTime FirstJobDueDate { get; set; }
        public DateTime? LastJobExecution { get; set; }

        public DateTime CreationDate { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? UpdatedDate { get; set; }
        public string UpdatedBy { get; set; }
        public bool IsPaused { get; set; }
    }
}
