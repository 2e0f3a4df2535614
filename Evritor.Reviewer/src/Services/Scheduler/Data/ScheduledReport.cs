/*
 * Models scheduled report jobs and their run history as Elasticsearch documents.
 * ScheduledReportItem wraps a ScheduledReportJob for display, and the
 * ScheduledReportJob(ScheduledReportItem) constructor copies the persisted settings back out of
 * item.Job. RunScheduledReport attaches a ScheduledReportJobHistory as CurrentScheduledReport when
 * a run starts. It then pushes a ScheduledReportJobUpdateModel to the hub once the run returns.
 */
using Evritor.Reviewer.Common.EsMigration;
using Evritor.Reviewer.Data.ElasticSearch.DataModels;
using Evritor.Reviewer.Domain.Enumerations;
using Nest;
using System;
using System.Collections.Generic;

namespace Evritor.Reviewer.Services.Scheduler.Data
{
    public class ScheduledReportItem
    {
        public string Id { get; set; } // useful for RtHub GroupAlerterModel
        public string GroupId { get; set; } // const
        public ScheduledReportJob Job { get; set; }
        public string JobDetailDescription { get; set; }
        public string TriggerDescription { get; set; }
        //used in Group mode
        public int NumberOfMissedReports { get; set; }
    }

    /// <summary>
    /// NEST uses UId as the document id, yet the parameterless constructor below never assigns it.
    /// </summary>
    [ElasticsearchType(RelationName = "scheduledReportJob", IdProperty = "UId")]
    public class ScheduledReportJob : QuartzJobData
    {
        /// <summary>
        /// Stamps CreationDate with local time and starts an empty history list, leaving UId null.
        /// </summary>
        public ScheduledReportJob()
        {
            CreationDate = DateTime.Now;
            LastFiveScheduledReport = new List<ScheduledReportJobHistory>();
        }

        /// <summary>
        /// Copies the settings from item.Job, which must be non-null whenever item is. A null item
        /// leaves all properties at their defaults. The lists (message types, channel
        /// configurations, email users, recent history) are assigned by reference, so the new job
        /// shares them with item.Job. IsPaused and CurrentScheduledReport are not copied.
        /// </summary>
        public ScheduledReportJob(ScheduledReportItem item)
        {
            if (item is not null)
            {
                Automatic = item.Job.Automatic;
                ReportName = item.Job.ReportName;
                CustomReportName = item.Job.CustomReportName;
                UserFolder = item.Job.UserFolder;
                ReportType = item.Job.ReportType;
                GroupId = item.Job.GroupId;
                GroupName = item.Job.GroupName;
                ParentGroupId = item.Job.ParentGroupId;
                IncludeLimits = item.Job.IncludeLimits;
                OutputPDF = item.Job.OutputPDF;
                OutputCSV = item.Job.OutputCSV;
                IncludeMessages = item.Job.IncludeMessages;
                IncludeHeaders = item.Job.IncludeHeaders;
                IncludeValues = item.Job.IncludeValues;
                ShowDateAsText = item.Job.ShowDateAsText;
                SampleInterval = item.Job.SampleInterval;
                MessageTypes = item.Job.MessageTypes;
                SeparateChannels = item.Job.SeparateChannels;
                DurationValue = item.Job.DurationValue;
                DurationUnits = item.Job.DurationUnits;
                CustomStart = item.Job.CustomStart;
                CustomEnd = item.Job.CustomEnd;
                ChannelConfigurations = item.Job.ChannelConfigurations;
                CreatedBy = item.Job.CreatedBy;
                CreationDate = item.Job.CreationDate;
                FirstJobDueDate = item.Job.FirstJobDueDate;
                LastJobExecution = item.Job.LastJobExecution;
                JobPeriod = item.Job.JobPeriod;
                JobPeriodNum = item.Job.JobPeriodNum;
                UId = item.Job.UId;
                UpdatedBy = item.Job.UpdatedBy;
                UpdatedDate = item.Job.UpdatedDate;
                LastFiveScheduledReport = item.Job.LastFiveScheduledReport;
                EmailUsers = item.Job.EmailUsers;
                SendEmailToEmailUsers = item.Job.SendEmailToEmailUsers;
            }
        }

        public string ReportName { get; set; }
        public string CustomReportName { get; set; }
        public string UserFolder { get; set; }
        public Domain.Enumerations.ScheduledReportType ReportType { get; set; }
        public string GroupId { get; set; }
        public string GroupName { get; set; }
        public string ParentGroupId { get; set; }
        public bool IncludeLimits { get; set; }
        public bool IncludeMessages { get; set; }
        public bool OutputPDF { get; set; }
        public bool OutputCSV { get; set; }
        public bool IncludeHeaders { get; set; }
        public bool IncludeValues { get; set; }
        public bool ShowDateAsText { get; set; }
        public int SampleInterval { get; set; }
        public List<MessageType> MessageTypes { get; set; }
        public bool SeparateChannels { get; set; }
        /// <summary>
        /// Maps DurationValue as an integer field in the Elasticsearch index mapping.
        /// </summary>
        [Number(NumberType.Integer)]
        public int DurationValue { get; set; }
        public string DurationUnits { get; set; }
        public DateTime CustomStart { get; set; }
        public DateTime CustomEnd { get; set; }
        public List<ScheduledReportChannelConfigSimpleLimits> ChannelConfigurations { get; set; }

        /// <summary>
        /// Set to a Started record by RunScheduledReport.StartJob just before the job is saved and
        /// the report is generated.
        /// </summary>
        public ScheduledReportJobHistory CurrentScheduledReport { get; set; }
        public List<ScheduledReportJobHistory> LastFiveScheduledReport { get; set; }
        public List<string> EmailUsers { get; set; }
        public bool SendEmailToEmailUsers { get; set; }
    }

    [ElasticsearchType(RelationName = "scheduledReportJobHistory")]
    public class ScheduledReportJobHistory : BaseRecord
    {
        public string JobUid { get; set; }
        public string Description { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime StartAtRealDate { get; set; }
        public DateTime? EndDate { get; set; }
        public QuartzJobStatusEnum ScheduledReportJobStatus { get; set; }
        /// <summary>
        /// Milliseconds from StartDate to EndDate, or null while the run has no end. An end two
        /// seconds after the start gives 2000.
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
        public string Log { get; set; }
        public string ErrorMessage { get; set; }
    }

    public class ScheduledReportJobHistoryResponse
    {
        public long TotalCount { get; set; }
        public List<ScheduledReportJobHistory> ScheduledReportJobHistories { get; set; }
    }

    /// <summary>
    /// Trimmed job snapshot sent to AlerterHub after a run. LastFiveScheduledReport is the job's
    /// own list, not a copy, and a null job leaves the id, the time and the list unset.
    /// </summary>
    public class ScheduledReportJobUpdateModel
    {
        public ScheduledReportJobUpdateModel(ScheduledReportJob job)
        {
            if (job is not null)
            {
                this.UId = job.UId;
                this.LastJobExecution = job.LastJobExecution;
                this.LastFiveScheduledReport = job.LastFiveScheduledReport;
            }
        }
        // The job Uid
        public string UId { get; set; }

        public List<ScheduledReportJobHistory> LastFiveScheduledReport { get; set; }

        public DateTime? LastJobExecution { get; set; }
    }
}
