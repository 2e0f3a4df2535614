/*
 * Models periodic clean-up jobs and their run history as Elasticsearch documents. CleanUpItem
 * wraps a CleanUpJob with display fields and can form a tree through Parent and Children, and the
 * CleanUpJob(CleanUpItem) constructor pulls the persisted settings back out of item.Job.
 * CleanUpElementId is read through GroupViewId, InstrumentMAC or GroupId depending on CleanUpType,
 * and CleanUpOlderThan turns the age settings into a cutoff instant. Each run is kept as a
 * CleanUpJobHistory, and CleanUpJobUpdateModel carries only the identity, last execution and
 * recent history of a job.
 */
using Evritor.Reviewer.Common.EsMigration;
using Evritor.Reviewer.Data.ElasticSearch.DataModels;
using Nest;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Evritor.Reviewer.Services.Scheduler.Data
{
    /// <summary>
    /// Item shaped for display and editing. Most fields apply only to some kinds of element, as
    /// their trailing notes say, and Job holds the persisted settings.
    /// </summary>
    public class CleanUpItem
    {
        public string Id { get; set; } // useful for RtHub GroupAlerterModel
        public string CleanUpElementId { get; set; } // const
        public string SelectedGroupViewId { get; set; } // const
        public CleanUpTypeEnum CleanUpType { get; set; }
        public CleanUpJob Job { get; set; }
        /// <summary>
        /// Keeps the Parent back-reference out of JSON, so a tree whose children point back to
        /// their parent serializes without looping.
        /// </summary>
        [JsonIgnore]
        public CleanUpItem Parent { get; set; } // For node only
        public List<CleanUpItem> Children { get; set; } // For node only

        public string Title { get; set; } // GroupAlerterModel only
        public string InstrumentType { get; set; } // InstrumentModelAlerter only
        public string InstrumentName { get; set; } // InstrumentModelAlerter only
        public string InstrumentMacAddr { get; set; } // InstrumentModelAlerter only

        public string JobDetailDescription { get; set; }
        public string TriggerDescription { get; set; }
        public bool IsPaused { get; set; }
        public bool ItemDeleted { get; set; }
        public bool HasBatch { get; set; } // InstrumentModelAlerter only

        public DateTime DataStart { get; set; }
        public DateTime DataEnd { get; set; }

        public string GroupName { get; set; } // InstrumentModelAlerter only
        public int GroupNo { get; set; } // InstrumentModelAlerter only
        public List<ScheduledReportsResponse> Reports { get; set; }
        public List<SegmentRecord> Segments { get; set; }
    }

    /// <summary>
    /// NEST stores this type under the cleanupjob relation name and uses UId as the document id.
    /// </summary>
    [ElasticsearchType(RelationName = "cleanupjob", IdProperty = "UId")]
    public class CleanUpJob : QuartzJobData
    {
        /// <summary>
        /// Gives each new job a fresh GUID as its UId, stamps CreationDate with local time and
        /// starts an empty history list.
        /// </summary>
        public CleanUpJob()
        {
            UId = Guid.NewGuid().ToString();
            CreationDate = DateTime.Now;
            LastFiveCleanUp = new List<CleanUpJobHistory>();
        }

        /// <summary>
        /// Rebuilds a job from the settings in item.Job. item.Job must be non-null whenever item
        /// is. A null item leaves every property at its default, including a null UId and an empty
        /// CreationDate, because this constructor does not chain to the parameterless one.
        /// LastFiveCleanUp, CurrentCleanUp, LastJobExecution and IsPaused are not copied, so they
        /// stay unset.
        /// </summary>
        public CleanUpJob(CleanUpItem item)
        {
            if (item is not null)
            {
                Automatic = item.Job.Automatic;
                CleanUpElementId = item.Job.CleanUpElementId;
                CleanUpElementName = item.Job.CleanUpElementName;
                CleanUpOlderThanNum = item.Job.CleanUpOlderThanNum;
                CleanUpOlderThanType = item.Job.CleanUpOlderThanType;
                CleanUpType = item.Job.CleanUpType;
                CreatedBy = item.Job.CreatedBy;
                CreationDate = item.Job.CreationDate;
                FirstJobDueDate = item.Job.FirstJobDueDate;
                JobPeriod = item.Job.JobPeriod;
                JobPeriodNum = item.Job.JobPeriodNum;
                UId = item.Job.UId;
                UpdatedBy = item.Job.UpdatedBy;
                UpdatedDate = item.Job.UpdatedDate;
                SelectedGroupViewId = item.Job.SelectedGroupViewId;
            }
        }

        public CleanUpTypeEnum CleanUpType { get; set; }
        public string CleanUpElementId { get; set; }
        public string SelectedGroupViewId { get; set; }
        public string CleanUpElementName { get; set; }

        /// <summary>
        /// Unit of the age limit; CleanUpOlderThanNum gives the count of these units.
        /// </summary>
        public JobPeriodEnum CleanUpOlderThanType { get; set; }
        // Only data older than this part are cleaned up
        public int CleanUpOlderThanNum { get; set; }

        /// <summary>
        /// Moves d back CleanUpOlderThanNum units of CleanUpOlderThanType and returns that cutoff,
        /// or null for any other unit. For example, Week with a count of 2 subtracts 14 days. Month
        /// with a count of 1, starting from the 31st, lands on the last day of a shorter previous
        /// month because AddMonths clamps the day. A negative count moves the cutoff forward.
        /// </summary>
        public DateTimeOffset? CleanUpOlderThan(DateTimeOffset d)
        {
            DateTimeOffset retour = d;
            switch (this.CleanUpOlderThanType)
            {
                case JobPeriodEnum.Minute:
                    return retour.AddMinutes(-this.CleanUpOlderThanNum);
                case JobPeriodEnum.Hour:
                    return retour.AddHours(-this.CleanUpOlderThanNum);
                case JobPeriodEnum.Day:
                    return retour.AddDays(-this.CleanUpOlderThanNum);
                case JobPeriodEnum.Week:
                    return retour.AddDays(-this.CleanUpOlderThanNum * 7);
                case JobPeriodEnum.Month:
                    return retour.AddMonths(-this.CleanUpOlderThanNum);
                case JobPeriodEnum.Year:
                    return retour.AddYears(-this.CleanUpOlderThanNum);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Exposes CleanUpElementId only when the job targets a group view, otherwise an empty
        /// string. InstrumentMAC and GroupId follow the same pattern for their types.
        /// </summary>
        public string GroupViewId
        {
            get
            {
                if (CleanUpType == CleanUpTypeEnum.GroupView)
                    return this.CleanUpElementId;
                else
                    return string.Empty;
            }
        }

        public string InstrumentMAC
        {
            get
            {
                if (CleanUpType == CleanUpTypeEnum.Instrument)
                    return this.CleanUpElementId;
                else
                    return string.Empty;
            }
        }

        public string GroupId
        {
            get
            {
                // AllBatch jobs also keep a group id in CleanUpElementId, so both types expose it
                // here.
                if (CleanUpType == CleanUpTypeEnum.Group || CleanUpType == CleanUpTypeEnum.AllBatch)
                    return this.CleanUpElementId;
                else
                    return string.Empty;
            }
        }
        public CleanUpJobHistory CurrentCleanUp { get; set; }
        public List<CleanUpJobHistory> LastFiveCleanUp { get; set; }
    }

    [ElasticsearchType(RelationName = "cleanupjobHistory")]
    public class CleanUpJobHistory : BaseRecord
    {
        public string JobUid { get; set; }
        public string Description { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime StartAtRealDate { get; set; }
        public DateTime? EndDate { get; set; }
        public QuartzJobStatusEnum CleanUpJobStatus { get; set; }
        /// <summary>
        /// Run time in milliseconds, null until EndDate is set. For example, a start at 10:00:00
        /// and an end at 10:00:02.5 gives 2500.
        /// </summary>
        public double? Duration
        {
            get
            {
                if (this.EndDate.HasValue)
                    return (EndDate.Value - StartDate).TotalMilliseconds;
                else
                    return null;
            }
        }
        public double DeletedSamplecount { get; set; }
        public string Log { get; set; }
        public string ErrorMessage { get; set; }
    }

    public class CleanUpJobHistoryResponse
    {
        public long TotalCount { get; set; }
        public List<CleanUpJobHistory> CleanUpJobHistories { get; set; }
    }
    /// <summary>
    /// Slim view of a job carrying only its UId, last execution time and recent history. The
    /// history list is the job's own instance, not a copy, and a null job leaves all three unset.
    /// </summary>
    public class CleanUpJobUpdateModel
    {
        public CleanUpJobUpdateModel(CleanUpJob job)
        {
            if (job is not null)
            {
                this.UId = job.UId;
                this.LastJobExecution = job.LastJobExecution;
                this.LastFiveCleanUp = job.LastFiveCleanUp;
            }
        }
        // The job Uid
        public string UId { get; set; }

        public List<CleanUpJobHistory> LastFiveCleanUp { get; set; }

        public DateTime? LastJobExecution { get; set; }
    }
}
