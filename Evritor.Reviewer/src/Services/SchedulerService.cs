/*
 * Schedules recurring and one-off Quartz jobs whose definitions are stored as documents in an
 * Elasticsearch metadata index, and builds the views of those jobs: their run histories,
 * descriptions and a site, instrument and group tree for clean-up. A job record's UId is both its
 * document id and the name of its Quartz job key in group "Quartz jobs", with its trigger under
 * the same name in group "Trigger". That shared UId is how the index side and the scheduler side
 * of schedule, pause, resume and delete find each other. GetTrigger turns a record's period fields
 * into a Quartz schedule and, for an active scheduled report that has run before, records every
 * due point missed since that run. At run time TaskCanStart recovers the current fire from the
 * trigger and compares it with the record's last execution to decide whether the run goes ahead.
 */
using Elasticsearch.Net;
using Nest;
using AspNetCore.Identity.ElasticSearch;
using Quartz;
using Quartz.Impl;
using Quartz.Spi;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Globalization;
using Evritor.Reviewer.Common.EsMigration;
using Evritor.Reviewer.Data;
using Evritor.Reviewer.Data.ElasticSearch;
using Evritor.Reviewer.Data.ElasticSearch.DataModels;
using Evritor.Reviewer.Data.ElasticSearch.Interfaces;
using Evritor.Reviewer.Data.Interfaces;
using Evritor.Reviewer.Domain;
using Evritor.Reviewer.OpcUa.Interfaces;
using Evritor.Reviewer.Services.Enumerations;
using Evritor.Reviewer.Services.Interfaces;
using Evritor.Reviewer.Services.Scheduler.Data;
using Evritor.Reviewer.Services.Scheduler.Jobs;
using ITrigger = Quartz.ITrigger;

namespace Evritor.Reviewer.Services
{
    /// <summary>
    /// Holds no job state of its own apart from the cached scheduler. Job definitions and histories
    /// live in the metadata index, and live jobs and triggers live in the scheduler; the methods
    /// join the two through each record's UId.
    /// </summary>
    public class SchedulerService : ISchedulerService
    {
        private readonly IElasticClient _elastic;
        /// <summary>
        /// Resolved once from the organisation id at construction. Every search, insert, update and
        /// delete in this class goes to this one index, where job records and history documents sit
        /// side by side and the record and history searches tell them apart by DocType.
        /// </summary>
        private readonly string _metadataIndex;
        private readonly ITranslations _translation;
        private readonly IGroupData _groupsData;
        private readonly IChannelData _channelData;

        /// <summary>
        /// Its Sites serve both as the site nodes of the clean-up tree and as the lookup for the
        /// site name shown in a clean-up job description.
        /// </summary>
        private ElasticSiteStore<ReviewerUser, ReviewerRole> _siteManager;
        private readonly IOpcUaService _opcUaService;
        private readonly IElasticGroupSampleData _groupSampleData;
        private readonly ISchedulerFactory _schedulerFactory;

        /// <summary>
        /// Only the data configuration and the indexing service are checked, since both are needed
        /// right away to resolve the index name; every other dependency is stored as passed.
        /// </summary>
        public SchedulerService(IElasticClient elasticClient,
            IDataConfiguration dataConfiguration,
            IElasticIndexing indexing,
            ITranslations translation,
            IGroupData groupsData,
            IChannelData channelData,
            ElasticSiteStore<ReviewerUser, ReviewerRole> siteManager,
            IOpcUaService opcUaService,
            IElasticGroupSampleData groupSampleData,
            ISchedulerFactory schedulerFactory)
        {
            if (dataConfiguration == null || indexing == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

              _elastic  = elasticClient;
              _metadataIndex = indexing.GetMetadataIndex(dataConfiguration.OrganisationId);
              _translation = translation;
              _groupsData  = groupsData;
              _channelData = channelData;

              _siteManager = siteManager;
              _opcUaService = opcUaService;
              _groupSampleData = groupSampleData;
              _schedulerFactory = schedulerFactory;
        }

        //----- Manage the scheduler -------------------------
        private IScheduler? _Storedscheduler;

        /// <summary>
        /// Fetches the scheduler from the injected factory the first time it is read, blocking on
        /// the returned task, and keeps it in _Storedscheduler. Scheduling, pausing, lookups and
        /// previews in this instance therefore all work against that same scheduler.
        /// </summary>
        private IScheduler _scheduler
        {
            get
            {
                if (_Storedscheduler == null)
                {
                    var schedFact = new StdSchedulerFactory();
                    _Storedscheduler = _schedulerFactory.GetScheduler().Result;
                }
                return _Storedscheduler;
            }
        }

        // Return scheduler is started
        public async Task<bool> IsStarted()
        {
            // Returns the scheduler's started flag as it is at the moment of the call; reading
            // _scheduler may fetch the scheduler first. No asynchronous work happens, so the
            // returned task is already complete.
            return _scheduler.IsStarted;
        }
        // Shedule all jobs at initialisation
        public async Task Initialize<T, U>() where T : BaseRecord, IQuartzJobData where U : IJob
        {
            // Loads the stored records of type T, up to the default query size, and schedules each
            // one flagged Automatic as job class U. Its saved paused flag is passed along, so a
            // record saved paused is added and then paused at once. Records that are not Automatic
            // are not scheduled here, and an exception on one record ends the loop, leaving the
            // later records unscheduled.
            var jobList = await GetQuartzJobs<T>().ConfigureAwait(false);

            // Get jobs marked as Automatic
            foreach (var item in jobList.Where(x => x.Automatic))
            {
                await this.ScheduleJob<T,U>(item, item.IsPaused);
            }
        }

        //---- Manage jobs ------------

        public async Task ScheduleJob<T, U>(IQuartzJobData job, bool isPaused = false) where T : BaseRecord, IQuartzJobData where U : IJob
        {
            if (job == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            // A record without UId is ignored without logging: with no key to give the job,
            // nothing is added to the scheduler.
            if (job.UId != null)
            {
                // Every other lookup in this class builds this same key from the UId, so a record
                // can be found in the scheduler without storing anything else. Adding a job under
                // a key that is already stored makes the scheduler throw, so rescheduling the same
                // UId needs UnScheduleJob first.
                var jobKey = new JobKey(job.UId, "Quartz jobs");
                // A jobDetail define what job to run plus optional contextual data
                var dataMap = new JobDataMap();
                // The record goes into the data map under the simple name of T, and
                // GetDataFromDataMap reads it back with the same key. The T used here must
                // therefore match the one the running job asks for.
                dataMap.Put(typeof(T).Name, job);

                // The stored description comes from QuartDescription, which for a clean-up job
                // also carries its age limit. GetJobDetail later copies this description onto tree
                // and list entries. If isPaused is set, the job is paused by key right after being
                // added, which pauses its trigger as well.
                var quartzJob = JobBuilder.Create<U>()
                    .WithIdentity(jobKey)
                    .StoreDurably() // Do not delete if no trigger linked to this job
                    .UsingJobData(dataMap)
                    .WithDescription(QuartDescription(job))
                    .Build();
                // Evaluate next run
                var trigger = await GetTrigger(job).ConfigureAwait(false);

                // A jobDetail define the job and a trigger define a time to run it
                await _scheduler.ScheduleJob(quartzJob, trigger).ConfigureAwait(false);
                // Pause job job if it is flagged
                if (isPaused) await _scheduler.PauseJob(jobKey);
                // for your informations
                var nextfire = await GetNextFireTime(job.UId).ConfigureAwait(false);
                // The fire times are read back from the scheduler by job key, up to five, and are
                // used only for the log message. An empty list means the stored trigger has no
                // further fire, and it is logged as a warning instead.
                if (nextfire.Count > 0)
                {
                    var message = "Task '" + GetJobDescription(job) + "' scheduled '" + trigger.Description + "' will fire at";
                    foreach (var item in nextfire)
                    {
                        // Each fire time is appended after a space, in local time and in the
                        // default DateTime format.
                        message += " " + item.ToString();
                    }
                    Log.Logger.Information(message);
                }
                else Log.Logger.Warning("Task '" + GetJobDescription(job) + "' scheduled '" + trigger.Description + "' no next fire.");

            }
        }

        // Un schedule job
        public async Task UnScheduleJob(IQuartzJobData job)
        {
            if (job == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            // DeleteJob removes the job together with every trigger bound to it. Its result is
            // false when no such job exists and is not acted on, so unscheduling an unknown UId
            // passes quietly. A null UId still reaches the JobKey constructor.
            var jobKey = new JobKey(job.UId, "Quartz jobs");

            var unscheduled = await _scheduler.DeleteJob(jobKey);
        }

        //-----------  Trigger management  ------------

        public async Task<ITrigger> GetTrigger(IQuartzJobData job)
        {
            // Only builds the trigger; nothing is added to the scheduler here. Automatic jobs need
            // both JobPeriod and JobPeriodNum set, because their values are read directly here and
            // again for the schedule. An automatic job's description shows the count and unit,
            // such as "2 " followed by the week text; manual jobs get the fixed start-now text.
            string scheduleDescription = string.Empty;

            // Periodic trigger
            if (job.Automatic) scheduleDescription = ScheduleDescription(job.JobPeriod.Value, job.JobPeriodNum.Value);
            else scheduleDescription = "Start now";

            TriggerBuilder? triggerBuilder = null;
            // With a UId, the trigger is named after it in group "Trigger" and bound to the job
            // key that ScheduleJob uses. Without one, the builder generates a trigger key and
            // binds the trigger to no job.
            if (!string.IsNullOrEmpty(job.UId))
            {
                var jobKey = new JobKey(job.UId, "Quartz jobs");
                triggerBuilder = TriggerBuilder.Create()
                    .WithIdentity(job.UId, "Trigger")
                    .ForJob(jobKey)
                    .WithDescription(scheduleDescription);
            }
            else triggerBuilder = TriggerBuilder.Create().WithDescription(scheduleDescription);


            if (job.Automatic)
            {
                // An automatic job starts from its last execution when it has one, otherwise from
                // its first due date. This way the schedule keeps the phase it already had rather
                // than restarting from the current time.
                if (job.LastJobExecution.HasValue)
                {
                    // An active scheduled report first records as misfired every due point that
                    // passed since its last run. This happens on every call for such a report, so
                    // GetNextFireTime(job) and EvaluateNextFireTime also pass misfires to the
                    // group data for it.
                    if (job is ScheduledReportJob item)
                    {
                        if (!item.IsPaused) // Don't add misfire reports if it's paused
                        {
                            // Check misfired reports
                            var newStart = job.LastJobExecution ?? DateTime.Now;
                            // The first due point after the last run is one period later, the
                            // period being matched by the name of its enum value; an unrecognised
                            // name steps one hour. The same stepping is repeated inside the loop
                            // below, so a unit added to the enum needs a case in both switches.
                            switch (item.JobPeriod.Value.ToString())
                            {
                                case "Year":
                                    newStart = newStart.AddYears(item.JobPeriodNum.Value);
                                    break;
                                case "Month":
                                    newStart = newStart.AddMonths(item.JobPeriodNum.Value);
                                    break;
                                case "Week":
                                    newStart = newStart.AddDays(item.JobPeriodNum.Value * 7);
                                    break;
                                case "Day":
                                    newStart = newStart.AddDays(item.JobPeriodNum.Value);
                                    break;
                                case "Hour":
                                    newStart = newStart.AddHours(item.JobPeriodNum.Value);
                                    break;
                                case "Minute":
                                    newStart = newStart.AddMinutes(item.JobPeriodNum.Value);
                                    break;
                                default:
                                    newStart = newStart.AddHours(1);
                                    break;
                            }
                            var misfires = new List<MisfiredReport>();
                            // Each pass records the window that ends at the missed due point, then
                            // steps one period. E.g. last run 01:00, period 1 Hour, duration 30
                            // Minute, now 03:40: the due points 02:00 and 03:00 lie before now,
                            // giving windows 01:30–02:00 and 02:30–03:00. The next due point,
                            // 04:00, ends the loop.
                            while (newStart < DateTime.Now)
                            {
                                var misfireEnd = newStart;
                                var misfireStart = newStart;
                                switch (item.JobPeriod.Value.ToString())
                                {
                                    case "Year":
                                        newStart = newStart.AddYears(item.JobPeriodNum.Value);
                                        break;
                                    case "Month":
                                        newStart = newStart.AddMonths(item.JobPeriodNum.Value);
                                        break;
                                    case "Week":
                                        newStart = newStart.AddDays(item.JobPeriodNum.Value * 7);
                                        break;
                                    case "Day":
                                        newStart = newStart.AddDays(item.JobPeriodNum.Value);
                                        break;
                                    case "Hour":
                                        newStart = newStart.AddHours(item.JobPeriodNum.Value);
                                        break;
                                    case "Minute":
                                        newStart = newStart.AddMinutes(item.JobPeriodNum.Value);
                                        break;
                                    default:
                                        newStart = newStart.AddHours(1);
                                        break;
                                }
                                // The window length comes from DurationUnits, a string compared
                                // with the same unit names, counting DurationValue units back from
                                // the due point. An unrecognised unit gives a one-hour window.
                                switch (item.DurationUnits)
                                {
                                    case "Year":
                                        misfireStart = misfireEnd.AddYears(-item.DurationValue);
                                        break;
                                    case "Month":
                                        misfireStart = misfireEnd.AddMonths(-item.DurationValue);
                                        break;
                                    case "Week":
                                        misfireStart = misfireEnd.AddDays(-item.DurationValue * 7);
                                        break;
                                    case "Day":
                                        misfireStart = misfireEnd.AddDays(-item.DurationValue);
                                        break;
                                    case "Hour":
                                        misfireStart = misfireEnd.AddHours(-item.DurationValue);
                                        break;
                                    case "Minute":
                                        misfireStart = misfireEnd.AddMinutes(-item.DurationValue);
                                        break;
                                    default:
                                        misfireStart = misfireEnd.AddHours(-1);
                                        break;
                                }
                                // Each misfire carries the report's group and UId, which is how
                                // GetScheduledReportsByGroupId later counts misfires per report.
                                misfires.Add(new MisfiredReport() { GroupId = item.GroupId, ReportId = item.UId, Start = misfireStart, End = misfireEnd });
                            }
                            // The list is handed over even when it is empty, that is, when the
                            // first due point after the last run still lies in the future.
                            await _groupsData.AddScheduledReportMisfires(misfires);
                        }
                    }
                    // The start instant is the last execution converted to UTC, so it lies in the
                    // past. The interval schedules below count whole periods from it and apply
                    // their misfire instruction to any fire already missed.
                    triggerBuilder.StartAt(new DateTimeOffset(job.LastJobExecution.Value.ToUniversalTime()));
                }
                else
                {
                    // A job that has never run starts at its first due date, which may lie in the
                    // future or the past.
                    triggerBuilder.StartAt(new DateTimeOffset(job.FirstJobDueDate.ToUniversalTime()));
                }

                // Only the monthly cron expression uses this local copy of the first due date. The
                // other periods take their time of day from the start instant set above.
                var local = job.FirstJobDueDate.ToLocalTime();

                switch (job.JobPeriod.Value)
                {
                    case JobPeriodEnum.Minute:
                        // Calendar-interval schedules add whole calendar units to the start
                        // instant. Fire-and-proceed makes a fire missed while the scheduler could
                        // not run it happen once as soon as possible, after which the schedule
                        // carries on.
                        triggerBuilder.WithCalendarIntervalSchedule(x => x.WithIntervalInMinutes(job.JobPeriodNum.Value).WithMisfireHandlingInstructionFireAndProceed()
                            ); // Fast like debug
                        break;

                    case JobPeriodEnum.Hour:
                        triggerBuilder.WithCalendarIntervalSchedule(x =>
                                x.WithIntervalInHours(job.JobPeriodNum.Value)
                                    .WithMisfireHandlingInstructionFireAndProceed());
                        break;

                    case JobPeriodEnum.Day:
                        // For day, week and year periods, keeping the hour of day across
                        // daylight-saving changes holds the job at the same wall-clock hour when
                        // the clock shifts, instead of letting it move by an hour.
                        triggerBuilder.WithCalendarIntervalSchedule(x =>
                                x.WithIntervalInDays(job.JobPeriodNum.Value)
                                    .PreserveHourOfDayAcrossDaylightSavings(true)
                                    .WithMisfireHandlingInstructionFireAndProceed());
                        break;

                    case JobPeriodEnum.Week:
                        triggerBuilder.WithCalendarIntervalSchedule(x =>
                                x.WithIntervalInWeeks(job.JobPeriodNum.Value).PreserveHourOfDayAcrossDaylightSavings(true)
                                    .WithMisfireHandlingInstructionFireAndProceed());  
                        break;

                    case JobPeriodEnum.Month:
                        triggerBuilder.WithCronSchedule($"{local.Second} {local.Minute} {local.Hour} {local.Day} */{job.JobPeriodNum.Value} ? *");
                        break;

                    case JobPeriodEnum.Year:
                        triggerBuilder.WithCalendarIntervalSchedule(x =>
                            x.WithIntervalInYears(job.JobPeriodNum.Value).PreserveHourOfDayAcrossDaylightSavings(true)
                                .WithMisfireHandlingInstructionFireAndProceed());
                        break;
                }
            }
            else // Request by user many times
            {
                // With no schedule attached, start-now gives a one-shot trigger that fires once,
                // as soon as it is scheduled.
                triggerBuilder.StartNow();
            }
            var trigger = triggerBuilder.Build();
            return trigger;
        }


        // ------ Misc functions from quartz ----
        public async Task<List<DateTime>> GetNextFireTime(IQuartzJobData job, int n = 5)
        {
            // Previews a record's fire times without touching the scheduler. A fresh trigger is
            // built and its first fire time is computed directly, because an unscheduled trigger
            // has no next fire time until then. For an active scheduled report, GetTrigger still
            // records misfires along the way.
            var trigger = await GetTrigger(job).ConfigureAwait(false);
            ((IOperableTrigger)trigger).ComputeFirstFireTimeUtc(null);
            return await GetNextFireTime(trigger, n).ConfigureAwait(false);
        }

        /// <summary>
        /// Walks forward from the trigger's next fire time, asking each time for the fire after the
        /// last one. It stops after n entries or when the trigger has no more, and returns the
        /// times in local time. A trigger with no next fire, or an n of zero or less, gives an
        /// empty list.
        /// </summary>
        public async Task<List<DateTime>> GetNextFireTime(ITrigger trigger, int n = 5)
        {
            if (trigger == null) throw new ArgumentNullException("Missing argument");

            var result = new List<DateTime>();

            var next = trigger.GetNextFireTimeUtc();
            for (var i = 0; i < n; i++)
            {
                if (!next.HasValue) break;

                result.Add(next.Value.LocalDateTime);
                next = trigger.GetFireTimeAfter(next);
            }
            return result;
        }

        public async Task<List<DateTime>> EvaluateNextFireTime(IQuartzJobData job, int n = 5)
        {
            if (job == null) throw new ArgumentNullException("Missing argument");

            // The caller's UId is overwritten with a new GUID, so the record passed in should not
            // be one that is saved or scheduled under its own id. The fresh key keeps the
            // temporary job from colliding with a real one.
            job.UId = Guid.NewGuid().ToString();

            var jobKey = new JobKey(job.UId, "Quartz jobs");

            // The placeholder job gives the trigger something to be scheduled against. It is
            // removed explicitly once the fire times have been read.
            var mockJob = JobBuilder.Create<EmptyJob>()
                .WithIdentity(jobKey)
                .StoreDurably(false) // Destroy job if not used
                .WithDescription("Evaluate trigger")
                .Build();

            // This is the same trigger a real scheduling of the record would get, bound to the
            // placeholder key through the new UId.
            var trigger = await GetTrigger(job);

            var result = new List<DateTime>();

            // Use only to get access to trigger to get next fires
            await _scheduler.ScheduleJob(mockJob, trigger);

            var count = 0;
            var next = trigger.GetNextFireTimeUtc();
            // Scheduling has computed the first fire time on this trigger object, and for a start
            // in the past the first fires lie before now. Those fires are skipped without being
            // counted. E.g. an hourly job whose last run was three hours ago yields three past
            // fires before the first future one is counted. If the trigger ends before n future
            // fires, fewer are returned.
            while (next.HasValue && count < n)
            {
                if (next.Value.LocalDateTime > DateTime.Now)
                {
                    result.Add(next.Value.LocalDateTime);
                    count++;
                }
                next = trigger.GetFireTimeAfter(next);
            }

            // The trigger is unscheduled and the placeholder job deleted before returning, so the
            // preview does not stay in the scheduler.
            await _scheduler.UnscheduleJob(trigger.Key);
            await _scheduler.DeleteJob(jobKey);
            return result;
        }


        // Get Current this time job apply to
        public async Task<DateTimeOffset> GetCurrentFire(DateTimeOffset next, IQuartzJobData job)
        {
            if (job == null) throw new ArgumentNullException("Missing argument");

            // Steps one period back from the next fire time to recover the fire that is running
            // now. E.g. a job every 2 Day whose next fire is day 10 at 06:00 UTC gives day 8 at
            // 06:00 UTC. An unknown period returns next unchanged, and a missing JobPeriod or
            // JobPeriodNum makes the Value read throw.
            switch (job.JobPeriod.Value)
            {
                case JobPeriodEnum.Minute:
                    return next.AddMinutes(-job.JobPeriodNum.Value); // Fast like debug

                case JobPeriodEnum.Hour:
                    return next.AddHours(-job.JobPeriodNum.Value);

                case JobPeriodEnum.Day:
                    return next.AddDays(-job.JobPeriodNum.Value);

                case JobPeriodEnum.Week:
                    return next.AddDays(-job.JobPeriodNum.Value * 7);

                case JobPeriodEnum.Month:
                    return next.AddMonths(-job.JobPeriodNum.Value);

                case JobPeriodEnum.Year:
                    return next.AddYears(-job.JobPeriodNum.Value);
            }
            return next;
        }

        /// <summary>
        /// Looks up the triggers stored for the job key of this UId and lists the fire times of the
        /// first one only. An unknown id, or a job without triggers, gives an empty list.
        /// </summary>
        public async Task<List<DateTime>> GetNextFireTime(string jobId)
        {
            var result = new List<DateTime>();
            var jobKey = new JobKey(jobId, "Quartz jobs");
            var triggerJob = await _scheduler.GetTriggersOfJob(jobKey).ConfigureAwait(false);
            if (triggerJob.Count > 0)
            {
                return await GetNextFireTime(triggerJob.First()).ConfigureAwait(false);
            }
            return result;
        }

        //---- ES management

        public async Task<IQueryable<T>> GetQuartzJobs<T>() where T : BaseRecord, IQuartzJobData
        {
            // Keeps only documents whose DocType matches T, capped at the default query size.
            // Records beyond that cap are not seen here, nor by Initialize, GetQuartzJob,
            // SaveQuartzJob or the clean-up tree, which all build on this method. The result is an
            // in-memory queryable over the hits, so later filters run locally, not in
            // Elasticsearch.
            var results = await _elastic.SearchAsync<T>(s => s
               .Query(q => q.Term(t => t.DocType, ESExtensions.GetDocType<T>()))
               .Index(_metadataIndex)
               .Take(ElasticOptions.DefaultQuerySize)
            ).ConfigureAwait(false);

            return results.Hits.Select(h => h.Source).AsQueryable();
        }

        // Get group report settings
        // NB: work only with quartz jobs's id
        public async Task<List<ScheduledReportJob>> GetQuartzJobsByGroupId(string groupId)
        {
            // Matches GroupId by exact term, asking for up to 1000 documents.
            ElasticSearchExtentions.ElasticQuery<ScheduledReportJob> query = r => r.Term(t => t.GroupId, groupId);
            return (await ElasticSearchExtentions.SearchDocuments(_elastic, _metadataIndex, query, 1000).ConfigureAwait(false)).ToList();
        }

        // Get a quartz job by id
        public async Task<T> GetQuartzJob<T>(string id) where T : BaseRecord, IQuartzJobData
        {
            // Loads every record of type T and picks the first one with a matching UId in memory.
            // A null or unknown id gives null.
            var jobs = await GetQuartzJobs<T>().ConfigureAwait(false);
            return jobs.FirstOrDefault(x => x.UId == id);
        }

        // Save a quartz job in elastic
        public async Task SaveQuartzJob<T>(T job, string userName = null) where T : BaseRecord, IQuartzJobData
        {
            // Chooses between update and insert by whether a record with this UId is already
            // stored. A job whose UId is null or unknown is inserted, and the id Elasticsearch
            // assigns is then written back to job.UId, so a caller saving a new job reads its key
            // from job.UId afterwards.
            if (job == null) throw new ArgumentNullException("Missing argument");

            // Get existing
            var existing = await GetQuartzJob<T>(job.UId).ConfigureAwait(false);
            if (existing != null)
            {
                // The audit fields are set only when a user name is given, and the updated date is
                // in local time.
                if (!string.IsNullOrEmpty(userName))
                {
                    job.UpdatedBy = userName;
                    job.UpdatedDate = DateTime.Now;
                }

                // Moving the first due date clears the last execution. The next GetTrigger then
                // anchors the schedule on the new date without recording misfires, and
                // TaskCanStart treats the next run as a first run.
                if (existing.FirstJobDueDate != job.FirstJobDueDate) job.LastJobExecution = null;

                // Saving changes only the document. A live Quartz job keeps its old trigger until
                // it is unscheduled and scheduled again.
                await _elastic.UpdateDocument<T>(job.UId, _metadataIndex, job).ConfigureAwait(false);
            }
            else
            {
                if (!string.IsNullOrEmpty(userName))
                {
                    job.CreatedBy = userName;
                    job.CreationDate = DateTime.Now;
                }

                var response = await _elastic.InsertDocument(_metadataIndex, job).ConfigureAwait(false);
                job.UId = response.Id;
            }
        }

        //Delete a quartz job in elastic
        public async Task<bool> DeleteQuartzJob<T>(T job) where T : BaseRecord, IQuartzJobData
        {
            // Acts only on a record found in the index. Its Quartz job is deleted first, then its
            // document, and the call waits for the index refresh so that a search right after no
            // longer returns it. Returns false without touching the scheduler when no record has
            // this UId; the two typed delete methods below use that result to decide whether to
            // remove histories.
            if (job == null)  throw new ArgumentNullException("Missing argument");

            // Get existing
            var existing = await GetQuartzJob<T>(job.UId).ConfigureAwait(false);
            if (existing != null)
            {
                await UnScheduleJob(job);
                await _elastic.DeleteAsync((DocumentPath<T>)job, x => x
                    .Index(_metadataIndex).Refresh(Refresh.WaitFor)
                ).ConfigureAwait(false);
                return true;
            }
            return false;
        }

        // Function to resume a job and update job info
        public async Task ResumeJob<T>(T job, string userName = null) where T : QuartzJobData, IQuartzJobData
        {
            // The cleared flag is saved before the scheduler is told, and a record saved for the
            // first time gets its new UId before the key is built from it.
            job.IsPaused = false;
            await SaveQuartzJob(job, userName);
            var jobKey = new JobKey(job.UId, "Quartz jobs");
            await _scheduler.ResumeJob(jobKey);
        }

        // Function to pause a job and update job info
        public async Task PauseJob<T>(T job, string userName = null) where T : QuartzJobData, IQuartzJobData
        {
            // Besides pausing the trigger in the scheduler, the saved flag makes TaskCanStart
            // refuse runs of a job that has run before, and stops GetTrigger from recording
            // misfires for a scheduled report.
            job.IsPaused = true;
            await SaveQuartzJob(job, userName);
            var jobKey = new JobKey(job.UId, "Quartz jobs");
            await _scheduler.PauseJob(jobKey);
        }

        //------------
        // Shared function between clean up and scheduled reports
        public string GetJobDescription(IQuartzJobData quartzJob)
        {
            // Builds a translated label. Clean-up jobs get a scope text, scheduled reports get the
            // run-report text plus the report name, and any other job type gives an empty string.
            if (quartzJob == null)  throw new ArgumentNullException("Missing argument");

            var result = string.Empty;

            if (quartzJob is CleanUpJob)
            {
                var job = (CleanUpJob)quartzJob;

                // The all-data text is the fallback, kept for AllData and for any clean-up type
                // not listed below. The four listed types replace it with their own scope text
                // followed by the element name.
                result = _translation.Translate(TranslationKey.CleanupScopeAll);
                switch (job.CleanUpType)
                {
                    case CleanUpTypeEnum.GroupView:
                        result = _translation.Translate(TranslationKey.CleanupScopeGroupView) + " " + job.CleanUpElementName;
                        break;

                    case CleanUpTypeEnum.Instrument:
                        result = _translation.Translate(TranslationKey.CleanupScopeInstrument) + " " + job.CleanUpElementName;
                        break;

                    case CleanUpTypeEnum.Group:
                        result = _translation.Translate(TranslationKey.CleanupScopeGroup) + " " + job.CleanUpElementName;
                        break;

                    case CleanUpTypeEnum.AllBatch:
                        result = _translation.Translate(TranslationKey.CleanupScopeBatches) + " " + job.CleanUpElementName;
                        break;
                }
                if (!string.IsNullOrEmpty(job.SelectedGroupViewId))
                {
                    // Appends the name of the site the clean up is limited to. A site id missing
                    // from the site store gives an empty name.
                    result += " " + _translation.Translate(TranslationKey.InView) + " " + _siteManager.Sites.FirstOrDefault(x => x.Id == job.SelectedGroupViewId)?.Name;
                }
            }
            else if (quartzJob is ScheduledReportJob)
            {
                var job = (ScheduledReportJob)quartzJob;

                result = _translation.Translate(TranslationKey.RunScheduledReport);
                result = result + " " + job.ReportName;
            }

            return result;
        }
        /// <summary>
        /// This is the description stored on the Quartz job detail. For a clean-up job it also
        /// states the age limit, e.g. the label, the older-than text, then "30 " and the day text
        /// for a limit of 30 days.
        /// </summary>
        private string QuartDescription(IQuartzJobData quartzJob)
        {
            if (quartzJob is CleanUpJob)
            {
                var job = (CleanUpJob)quartzJob;
                return GetJobDescription(job) + " " + _translation.Translate(TranslationKey.OlderThan) + " " + ScheduleDescription(job.CleanUpOlderThanType, job.CleanUpOlderThanNum);
            }
            else return GetJobDescription(quartzJob);
        }


        // Getter of job periods
        public string ScheduleDescription(JobPeriodEnum value, int num)
        {
            // Gives the count, a space, then the translated singular unit name. E.g. (Week, 2)
            // gives "2 " followed by the week text. An unknown period gives an empty string.
            switch (value)
            {
                case JobPeriodEnum.Minute:
                    return num.ToString() + " " + _translation.Translate(TranslationKey.Minute);
                case JobPeriodEnum.Hour:
                    return num.ToString() + " " + _translation.Translate(TranslationKey.Hour);
                case JobPeriodEnum.Day:
                    return num.ToString() + " " + _translation.Translate(TranslationKey.Day);
                case JobPeriodEnum.Week:
                    return num.ToString() + " " + _translation.Translate(TranslationKey.Week);
                case JobPeriodEnum.Month:
                    return num.ToString() + " " + _translation.Translate(TranslationKey.Month);
                case JobPeriodEnum.Year:
                    return num.ToString() + " " + _translation.Translate(TranslationKey.Year);
            }
            return string.Empty;
        }

        /// <summary>
        /// Same unit lookup without the count, also empty for an unknown period.
        /// </summary>
        public string ScheduleDescription(JobPeriodEnum value)
        {
            switch (value)
            {
                case JobPeriodEnum.Minute:
                    return _translation.Translate(TranslationKey.Minute);
                case JobPeriodEnum.Hour:
                    return _translation.Translate(TranslationKey.Hour);
                case JobPeriodEnum.Day:
                    return _translation.Translate(TranslationKey.Day);
                case JobPeriodEnum.Week:
                    return _translation.Translate(TranslationKey.Week);
                case JobPeriodEnum.Month:
                    return _translation.Translate(TranslationKey.Month);
                case JobPeriodEnum.Year:
                    return _translation.Translate(TranslationKey.Year);
            }
            return string.Empty;
        }

        // Return job from quartz datamap
        // T : Each child of quartzjobdata
        public T GetDataFromDataMap<T>(JobDataMap dataMap) where T : class, IQuartzJobData
        {
            // Reads the entry ScheduleJob stored under T's simple name; the as-cast gives null
            // when the stored object is not a T.
            return dataMap[typeof(T).Name] as T;
        }

        // Check last job execution
        public async Task<TaskCanStartResponse> TaskCanStart(IQuartzJobData job, IJobExecutionContext context)
        {
            // Builds the verdict in three steps: work out which fire is running, label it, then
            // compare it with the last execution. A job with no recorded last execution always may
            // start, whatever its paused flag. Otherwise a paused job is refused, and any other
            // job runs only when its fire is later than the last execution.
            var response = new TaskCanStartResponse();
            DateTimeOffset currentFire = new DateTimeOffset(DateTime.Now); // use this if not automatic; doesn't matter
            // Work only if trigger --> automatic task --> 
            if(job.Automatic)
            {
                // Calcul current fire
                var next = context.Trigger.GetNextFireTimeUtc().Value;
                // While a job runs, its trigger's next fire time already points past the running
                // fire, so stepping back one period gives the fire being run. E.g. an hourly job
                // firing at 14:00 sees a next fire of 15:00, which gives 14:00.
                currentFire = await GetCurrentFire(next, job).ConfigureAwait(false);
            }
            // The label is the stored job description followed by the fire time in the long
            // format. The fire time itself is also returned, so the caller has the slot the run
            // belongs to.
            response.JobDescription = context.JobDetail.Description + " (" + currentFire.ToLocalTime().ToString(GlobalDateFormats.LongFormat) + ")";
            response.CurrentFire = currentFire;

            if (!job.LastJobExecution.HasValue)
            {
                response.CanStart = true;
            }
            else
            {
                // Job paused? don't run
                if (job.IsPaused)
                {
                    Log.Logger.Information(response.JobDescription + " Not run : Job is paused");
                    response.CanStart = false;
                }
                // Mandatory to determine if the task have to run.
                // Compare the time of current job trigger (current fire) and the time of last job execution
                // Take care, a run can take more time than needed to avoid next fire and lead to a misfire
                else if (currentFire > job.LastJobExecution.Value)
                {
                    Log.Logger.Information(response.JobDescription);
                    response.CanStart = true;
                }
                else
                {
                    // E.g. an hourly job last run at 14:00:05 whose current fire works out to
                    // 14:00 is refused here, because that slot is already covered. When its 15:00
                    // fire comes, that fire is later and runs.
                    Log.Logger.Warning("Misfire for task " + currentFire.ToString() + ", cancelling task...");
                    response.CanStart = false;
                }
            }
            return response;
        }

        // Delete clean up job
        public async Task DeleteCleanUpJob(CleanUpJob job)
        {
            if (job == null)  throw new ArgumentNullException("Missing argument");

            // History documents are removed only when a job record was actually deleted. They are
            // found by a query-string search on JobUid with the UId as its text.
            if (await DeleteQuartzJob(job))
            {
                // Clean also logs
                await _elastic.DeleteByQueryAsync<CleanUpJobHistory>(d => d
                        .Index(_metadataIndex)
                        .Conflicts(Conflicts.Proceed)  //overwrite instead of abort
                        .Refresh(true)  //refresh index onece operation complete
                        .Query(q => q
                            .QueryString(qs => qs
                                .Fields(f => f.Field(x => x.JobUid))
                                .Query(job.UId)) // JobUid;
                            ));
            }
        }

        // Delete scheduledreport job
        public async Task DeleteScheduledReportJob(ScheduledReportJob job)
        {
            if (job == null)  throw new ArgumentNullException("Missing argument");

            if (await DeleteQuartzJob(job))
            {
                // Clean also logs
                await _elastic.DeleteByQueryAsync<ScheduledReportJobHistory>(d => d
                        .Index(_metadataIndex)
                        .Conflicts(Conflicts.Proceed)  //overwrite instead of abort
                        .Refresh(true)  //refresh index onece operation complete
                        .Query(q => q
                            .QueryString(qs => qs
                                .Fields(f => f.Field(x => x.JobUid))
                                .Query(job.UId)) // JobUid;
                            ));
                // Reached only after a report record was deleted, so removing an unknown report
                // leaves the OPC UA tree untouched.
                _opcUaService.UpdateOpcTree("DataAccess");
            }
        }

        /// <summary>
        /// Returns a flat list of every clean-up record, each with its scheduler details. One
        /// groups fetch is shared by all entries, so GetJobDetail can flag records whose instrument
        /// or group is no longer present.
        /// </summary>
        public async Task<List<CleanUpItem>> GetCleanUpItems()
        {
            var jobs = await GetQuartzJobs<CleanUpJob>();
            var groups = await _groupsData.GetGroups();

            var result = new List<CleanUpItem>();

            foreach (var item in jobs)
            {
                var entry = new CleanUpItem()
                {
                    CleanUpType = item.CleanUpType,
                    Id = item.UId,
                    CleanUpElementId = item.CleanUpElementId,
                    Job = item
                };

                await GetJobDetail(entry, groups);
                result.Add(entry);
            }

            return result;
        }

        public async Task<List<ScheduledReportItem>> GetScheduledReportsByGroupId(string groupId)
        {
            var result = new List<ScheduledReportItem>();

            // For each report in the group, its missed count is the number of misfires stored on
            // the group that carry its UId. The group record is tried first, and the custom group
            // record is used when none exists.
            foreach (var item in await GetQuartzJobsByGroupId(groupId))
            {
                int missedReportCount = 0;
                GroupRecord existingReport = await _groupsData.GetGroupRecord(item.GroupId);
                if (existingReport != null)
                {
                    if (existingReport.MisfiredReports != null && existingReport.MisfiredReports.Count > 0)
                    {
                        // E.g. a group holding three misfires for this report and one for another
                        // report gives a count of 3.
                        var reportMisfires = existingReport.MisfiredReports.Where(r => r.ReportId == item.UId)?.ToList();
                        missedReportCount = reportMisfires != null ? reportMisfires.Count : 0;
                    }

                    // Only this branch replaces a missing email list with an empty one; entries
                    // from the custom-record branch keep a null list.
                    if (item.EmailUsers == null) item.EmailUsers = new List<string>();

                    var entry = new ScheduledReportItem()
                    {
                        Id = item.UId,
                        Job = item,
                        GroupId = item.GroupId,
                        NumberOfMissedReports = missedReportCount
                    };

                    await GetJobDetail(entry);
                    result.Add(entry);
                }
                else
                {
                    // In this branch the custom group record has to exist, since its
                    // MisfiredReports is read directly.
                    var existingCustomReport = await _groupsData.GetCustomGroupRecordByGroupId(item.GroupId);
                    if (existingCustomReport.MisfiredReports != null)
                    {
                        var reportMisfires = existingCustomReport.MisfiredReports.Where(r => r.ReportId == item.UId)?.ToList();
                        missedReportCount = reportMisfires != null ? reportMisfires.Count : 0;
                    }

                    var entry = new ScheduledReportItem()
                    {
                        Id = item.UId,
                        Job = item,
                        GroupId = item.GroupId,
                        NumberOfMissedReports = missedReportCount
                    };

                    await GetJobDetail(entry);
                    result.Add(entry);
                }
            }

            // Filters again on exact GroupId equality, dropping any hit whose GroupId differs from
            // the one asked for.
            return result.Where(j => j.GroupId == groupId).ToList();
        }

        /// <summary>
        /// Returns null for an unknown id. NumberOfMissedReports is not filled here, unlike in the
        /// by-group lookup.
        /// </summary>
        public async Task<ScheduledReportItem> GetScheduledReportsById(string id)
        {
            var scheduledReports = new ScheduledReportItem();
            var item = (await GetQuartzJobs<ScheduledReportJob>()).FirstOrDefault(x => x.UId == id);
            if (item == null) return null;
            var entry = new ScheduledReportItem()
            {
                Id = item.UId,
                Job = item,
                GroupId = item.GroupId
            };

            await GetJobDetail(entry);
            return entry;
        }

        // Delete all logs from ES
        public async Task DeleteAllLogs()
        {
            // No query or doc-type filter is given here, unlike in the per-job history deletes
            // above, and scheduled report histories are not named.
            await _elastic.DeleteByQueryAsync<CleanUpJobHistory>(d => d
                .Index(_metadataIndex)
                .Conflicts(Conflicts.Proceed)  //overwrite instead of abort
                .Refresh(true)  //refresh index onece operation complete
            );
        }
        // Save the execution data
        public async Task SaveCleanUpJobHistory(CleanUpJobHistory jobHistory)
        {
            // Histories go into the same metadata index as the job records; the history reads
            // below find them by DocType and JobUid.
            await _elastic.InsertDocument(_metadataIndex, jobHistory);
        }

        // Save scheduled report job execution data
        public async Task SaveScheduledReportJobHistory(ScheduledReportJobHistory jobHistory)
        {
            await _elastic.InsertDocument(_metadataIndex, jobHistory);
        }

        // Future function to save scheduled report
        public async Task SaveScheduledReport(ScheduledReport scheduledReport)
        {
        }

        // Database access to get logs
        public async Task<CleanUpJobHistoryResponse> GetCleanUpJobHistory(string jobUid, int currentPage, int pageSize, DateTime start, DateTime end)
        {
            // Page numbers start at 1: page 3 with a size of 20 skips 40 documents and takes 20.
            // Only documents with the history DocType, a StartDate in [start, end) and a
            // query-string match on JobUid are returned, newest first. TotalCount is the hit total
            // across all pages.
            var searchResult = await _elastic.SearchAsync<CleanUpJobHistory>(s => s
                 .Query(q => q.Term(t => t.DocType, ESExtensions.GetDocType<CleanUpJobHistory>()) && q
                    .DateRange(dr => dr
                        .Field(f => f.StartDate)
                        .GreaterThanOrEquals(start)
                        .LessThan(end)
                    )
                    &&
                    q.QueryString(qs => qs
                        .Fields(f => f.Field(x => x.JobUid))
                        .Query(jobUid)) // jobUid;
                    )
                .Sort(sort => sort
                    .Descending(f => f.StartDate)
                )
                .Index(_metadataIndex)
                .Take(pageSize)
                .Skip((currentPage - 1) * pageSize)
            );

            // A failed search returns null rather than throwing, so callers check for null before
            // reading the page.
            if (searchResult.IsValid)
            {
                return new CleanUpJobHistoryResponse() { TotalCount = searchResult.Total, CleanUpJobHistories = searchResult.Documents.ToList() };
            }
            else return null; // Important
        }

        // Database access to get logs
        public async Task<ScheduledReportJobHistoryResponse> GetScheduledReportJobHistory(string jobUid, int currentPage, int pageSize, DateTime start, DateTime end)
        {
            // Same paging, filtering and ordering as the clean-up history read, applied to
            // scheduled report histories.
            var searchResult = await _elastic.SearchAsync<ScheduledReportJobHistory>(s => s
                 .Query(q => q.Term(t => t.DocType, ESExtensions.GetDocType<ScheduledReportJobHistory>()) && q
                    .DateRange(dr => dr
                        .Field(f => f.StartDate)
                        .GreaterThanOrEquals(start)
                        .LessThan(end)
                    )
                    &&
                    q.QueryString(qs => qs
                        .Fields(f => f.Field(x => x.JobUid))
                        .Query(jobUid)) // jobUid;
                    )
                .Sort(sort => sort
                    .Descending(f => f.StartDate)
                )
                .Index(_metadataIndex)
                .Take(pageSize)
                .Skip((currentPage - 1) * pageSize)
            );

            if (searchResult.IsValid)
            {
                return new ScheduledReportJobHistoryResponse() { TotalCount = searchResult.Total, ScheduledReportJobHistories = searchResult.Documents.ToList() };
            }
            else return null; // Important
        }

        //---------
        // Return a CleanUp job detailled description

        public string GetCleanUpJobFullDescription(CleanUpJob job)
        {
            if (job == null) throw new ArgumentNullException("Missing argument");

            // A periodic job, with both period fields set, gets the label, the age limit, the
            // every-period text and the first-start text. Otherwise the now text takes the place
            // of the period and the age limit is left out. In the first-start text, %d% becomes
            // the due date formatted as stored and %h% becomes its time converted to local time.
            if (job.JobPeriod != null && job.JobPeriodNum != null)
            {
                var result = GetJobDescription(job);
                result += " " + _translation.Translate(TranslationKey.OlderThan) + " " + ScheduleDescription(job.CleanUpOlderThanType, job.CleanUpOlderThanNum);
                result += " (" + _translation.Translate(TranslationKey.Every) + " " + ScheduleDescription(job.JobPeriod.Value, job.JobPeriodNum.Value) + ")";
                result += " " + _translation.Translate(TranslationKey.FirstStartAt).Replace("%d%", job.FirstJobDueDate.ToString(GlobalDateFormats.ShortDateFormat)).Replace("%h%", job.FirstJobDueDate.ToLocalTime().ToString(GlobalDateFormats.TimesFormatShortWithAMPM));
                return result;
            }
            else
            {
                var result = GetJobDescription(job) + " (" + _translation.Translate(TranslationKey.Now) + ")";
                result += " " + _translation.Translate(TranslationKey.FirstStartAt).Replace("%d%", job.FirstJobDueDate.ToString(GlobalDateFormats.ShortDateFormat)).Replace("%h%", job.FirstJobDueDate.ToLocalTime().ToString(GlobalDateFormats.TimesFormatShortWithAMPM));
                return result;
            }
        }

        //---------------
        // Schedule Report Jobs data structure 
        //---------------
        //
        // The clean up jobs are for data access management
        //
        // <AllData>
        //   <GroupView(1)>
        //       <Instrument (1)>
        //           <Group(1)>
        //           <Group(n)>
        //       <Instrument (n)>
        //   <GroupView(n)>
        //   <Instruments (1)>
        //       <Groups(1)>
        //       <Group (n)>
        //   <Instruments (n)>
        // </AllData>

        // Main tree function
        public async Task<CleanUpItem> GetTree(CleanUpItem item = null, string siteId = "", IQueryable<CleanUpJob> jobs = null, List<Group> groups = null)
        {
            // Called with no item, it builds the root AllData node and recurses from it. Jobs and
            // groups are fetched once at the root and passed down, so every level is matched
            // against the same snapshot. AllData expands into instruments and sites, a site into
            // instruments or groups, and an instrument into groups; Group nodes have no case and
            // come back with no children.
            var result = new CleanUpItem();

            if (jobs == null)
            {
                jobs = await GetQuartzJobs<CleanUpJob>().ConfigureAwait(false);
            }

            if (groups == null)
            {
                groups = await _groupsData.GetGroups().ConfigureAwait(false);
            }

            if (item == null)
            {
                result.CleanUpType = CleanUpTypeEnum.AllData;
                // The root takes the first AllData clean-up record, if any, and is then recursed
                // with an empty site id.
                result.Job = jobs.FirstOrDefault(x => x.CleanUpType == CleanUpTypeEnum.AllData);
                result.Title = "All";
                result.Children = new List<CleanUpItem>();
                
                await GetJobDetail(result, groups).ConfigureAwait(false);

                result = await GetTree(result, "", jobs, groups).ConfigureAwait(false);
            }
            else
            {
                result = item;

                switch (result.CleanUpType)
                {
                    case CleanUpTypeEnum.AllData:  //[1] AllData
                        var groupViews = _siteManager.Sites.ToList();

                        if (groupViews.Any())  // [2] group view
                        {
                            // With sites present, the root's own instrument children come from
                            // groups whose SiteId equals the empty string passed from the root, so
                            // groups whose SiteId is null are not picked up by this comparison.
                            // Distinct works on MAC and type pairs, so one MAC seen with two
                            // instrument types gives two nodes with the same Id.
                            var instrumentsWithVisitors = groups.Where(x => x.SiteId == siteId).Select(x => new { x.Instrument.MacAddress, x.Instrument.InstrumentType }).Distinct();
                            foreach (var instrumentMAC in instrumentsWithVisitors)
                            {
                                // The shown name comes from the group with the latest DataEnd for
                                // that MAC across all groups, followed by the decimal form of the
                                // MAC's last six hex digits.
                                var newInstrument = new CleanUpItem()
                                {
                                    CleanUpType = CleanUpTypeEnum.Instrument,
                                    Id = instrumentMAC.MacAddress,
                                    CleanUpElementId = instrumentMAC.MacAddress,
                                    Title = groups.Where(x => x.Instrument.MacAddress == instrumentMAC.MacAddress).OrderByDescending(x => x.DataEnd).FirstOrDefault().Instrument.InstrumentName + " (" + MacToDecimal(instrumentMAC.MacAddress) + ")",
                                    Job = jobs.FirstOrDefault(x => x.CleanUpType == CleanUpTypeEnum.Instrument && x.CleanUpElementId == instrumentMAC.MacAddress),
                                    Children = new List<CleanUpItem>(),
                                    Parent = result,
                                    InstrumentType = instrumentMAC.InstrumentType,
                                    InstrumentMacAddr = instrumentMAC.MacAddress,
                                    InstrumentName =  groups.Where(x => x.Instrument.MacAddress == instrumentMAC.MacAddress).OrderByDescending(x => x.DataEnd).FirstOrDefault().Instrument.InstrumentName
                                };

                                await GetJobDetail(newInstrument, groups).ConfigureAwait(false);

                                result.Children.Add(await GetTree(newInstrument, "", jobs, groups).ConfigureAwait(false));
                            }

                            // Every site becomes a site node under the root, even one with no
                            // groups, and is then filled through the GroupView case with its own
                            // id as siteId.
                            foreach (var site in groupViews)
                            {
                                var newGroupView = new CleanUpItem()
                                {
                                    CleanUpType = CleanUpTypeEnum.GroupView,
                                    Id = site.Id,
                                    CleanUpElementId = site.Id,
                                    Title = site.Name,
                                    Job = jobs.FirstOrDefault(x => x.CleanUpType == CleanUpTypeEnum.GroupView && x.CleanUpElementId == site.Id),
                                    Children = new List<CleanUpItem>(),
                                    Parent = result
                                };

                                await GetJobDetail(newGroupView, groups).ConfigureAwait(false);

                                result.Children.Add(await GetTree(newGroupView, site.Id, jobs, groups).ConfigureAwait(false));
                            }
                        }
                        else if (string.IsNullOrEmpty(result.Id))  // [3] No group view
                        {
                            // Without sites, only a root with no Id lists instruments, and the
                            // root built above never has one; here the instruments come from
                            // groups whose SiteId is null or empty.
                            var instrumentsWithVisitors = groups.Where(x => string.IsNullOrEmpty(x.SiteId)).Select(x => new { x.Instrument.MacAddress, x.Instrument.InstrumentType }).Distinct();
                            foreach (var instrumentMAC in instrumentsWithVisitors)
                            {
                                var newInstrument = new CleanUpItem()
                                {
                                    CleanUpType = CleanUpTypeEnum.Instrument,
                                    Id = instrumentMAC.MacAddress,
                                    CleanUpElementId = instrumentMAC.MacAddress,
                                    Title = groups.Where(x => x.Instrument.MacAddress == instrumentMAC.MacAddress).OrderByDescending(x => x.DataEnd).FirstOrDefault().Instrument.InstrumentName + " (" + MacToDecimal(instrumentMAC.MacAddress) + ")",
                                    Job = jobs.FirstOrDefault(x => x.CleanUpType == CleanUpTypeEnum.Instrument && x.CleanUpElementId == instrumentMAC.MacAddress),
                                    Children = new List<CleanUpItem>(),
                                    Parent = result,
                                    InstrumentType = instrumentMAC.InstrumentType,
                                    InstrumentMacAddr = instrumentMAC.MacAddress,
                                    InstrumentName = groups.Where(x => x.Instrument.MacAddress == instrumentMAC.MacAddress).OrderByDescending(x => x.DataEnd).FirstOrDefault().Instrument.InstrumentName
                                };

                                await GetJobDetail(newInstrument, groups).ConfigureAwait(false);

                                result.Children.Add(await GetTree(newInstrument, "", jobs, groups).ConfigureAwait(false));
                            }
                        }

                        break;
                    // [4] GroupView
                    case CleanUpTypeEnum.GroupView:
                        // Site nodes built from the root always carry the site id, so this branch
                        // is taken only for a GroupView item passed in without an Id. Its
                        // instrument children carry SelectedGroupViewId for the clean-up scope.
                        if (string.IsNullOrEmpty(result.Id))
                        {
                            var instrumentsWithVisitors = groups.Where(x => string.IsNullOrEmpty(x.SiteId)).Select(x => new { x.Instrument.MacAddress, x.Instrument.InstrumentType }).Distinct();
                            foreach (var instrumentMAC in instrumentsWithVisitors)
                            {
                                var newInstrument = new CleanUpItem()
                                {
                                    CleanUpType = CleanUpTypeEnum.Instrument,
                                    Id = instrumentMAC.MacAddress,
                                    CleanUpElementId = instrumentMAC.MacAddress,
                                    Title = groups.Where(x => x.Instrument.MacAddress == instrumentMAC.MacAddress).OrderByDescending(x => x.DataEnd).FirstOrDefault().Instrument.InstrumentName + " (" + MacToDecimal(instrumentMAC.MacAddress) + ")",
                                    Job = jobs.FirstOrDefault(x => x.CleanUpType == CleanUpTypeEnum.Instrument && x.CleanUpElementId == instrumentMAC.MacAddress),
                                    Children = new List<CleanUpItem>(),
                                    Parent = result,
                                    // For cleaning
                                    SelectedGroupViewId = result.Id,
                                    InstrumentType = instrumentMAC.InstrumentType,
                                    InstrumentMacAddr = instrumentMAC.MacAddress,
                                    InstrumentName = groups.Where(x => x.Instrument.MacAddress == instrumentMAC.MacAddress).OrderByDescending(x => x.DataEnd).FirstOrDefault().Instrument.InstrumentName
                                };

                                await GetJobDetail(newInstrument, groups).ConfigureAwait(false);

                                result.Children.Add(await GetTree(newInstrument, siteId, jobs, groups).ConfigureAwait(false));
                            }
                        }
                        else
                        {
                            // Groups under a site node are those whose site id matches the
                            // node's id.
                            foreach (var instrument in groups.Where(x => x.SiteId == result.Id))
                            {
                                // Each group node costs two awaited calls, one for whether batches
                                // exist and one for the segments between DataStart and DataEnd.
                                // Building the tree therefore makes round trips in proportion to
                                // the number of groups.
                                var newInstrument = new CleanUpItem()
                                {
                                    CleanUpType = CleanUpTypeEnum.Group,
                                    Id = instrument.GroupId,
                                    CleanUpElementId = instrument.GroupId,
                                    Title = instrument.GroupName + " (" + instrument.Instrument.InstrumentName + ")",
                                    Job = jobs.FirstOrDefault(x => x.CleanUpType == CleanUpTypeEnum.Group && x.CleanUpElementId == instrument.GroupId),
                                    Children = new List<CleanUpItem>(),
                                    Parent = result,
                                    InstrumentType = instrument.Instrument.InstrumentType,
                                    InstrumentMacAddr = instrument.Instrument.MacAddress,
                                    HasBatch = await _groupsData.BatchesExistForGroup(instrument.GroupId),
                                    DataEnd = instrument.DataEnd,
                                    DataStart = instrument.DataStart,
                                    Segments = (await _groupSampleData.GetSegments(instrument.GroupId, instrument.DataStart, instrument.DataEnd).ConfigureAwait(false)).ToList(),
                                    GroupName = instrument.GroupName,
                                    GroupNo = instrument.GroupNo
                                };

                                await GetJobDetail(newInstrument, groups).ConfigureAwait(false);

                                // Recursing on a Group node returns it unchanged, as Group has no
                                // case in the switch.
                                result.Children.Add(await GetTree(newInstrument, result.Parent.Id, jobs, groups).ConfigureAwait(false));
                            }
                        }
                        break;
                    case CleanUpTypeEnum.Instrument:
                        // An instrument node without an Id takes every group that has no site.
                        // Otherwise it takes only site-less groups on its own MAC, which matches
                        // the site-less selection that produced the node.
                        if (string.IsNullOrEmpty(result.Id))
                        {
                            foreach (var instrument in groups.Where(x => string.IsNullOrEmpty(x.SiteId)))
                            {
                                var newInstrument = new CleanUpItem()
                                {
                                    CleanUpType = CleanUpTypeEnum.Group,
                                    Id = instrument.GroupId,
                                    CleanUpElementId = instrument.GroupId,
                                    Title = instrument.GroupName + " (" + instrument.Instrument.InstrumentName + ")",
                                    Job = jobs.FirstOrDefault(x => x.CleanUpType == CleanUpTypeEnum.Group && x.CleanUpElementId == instrument.GroupId),
                                    Children = new List<CleanUpItem>(),
                                    Parent = result,
                                    InstrumentType = instrument.Instrument.InstrumentType,
                                    InstrumentMacAddr = instrument.Instrument.MacAddress,
                                    HasBatch = await _groupsData.BatchesExistForGroup(instrument.GroupId),
                                    DataEnd = instrument.DataEnd,
                                    DataStart = instrument.DataStart,
                                    Segments = (await _groupSampleData.GetSegments(instrument.GroupId, instrument.DataStart, instrument.DataEnd)).ToList(),
                                    GroupName = instrument.GroupName,
                                    GroupNo = instrument.GroupNo
                                };

                                await GetJobDetail(newInstrument, groups).ConfigureAwait(false);

                                result.Children.Add(await GetTree(newInstrument, result.Parent.Id, jobs, groups).ConfigureAwait(false));
                            }
                        }
                        else
                        {
                            foreach (var instrument in groups.Where(x => string.IsNullOrEmpty(x.SiteId) && x.Instrument.MacAddress == result.CleanUpElementId))
                            {
                                var newInstrument = new CleanUpItem()
                                {
                                    CleanUpType = CleanUpTypeEnum.Group,
                                    Id = instrument.GroupId,
                                    CleanUpElementId = instrument.GroupId,
                                    Title = instrument.GroupName + " (" + instrument.Instrument.InstrumentName + ")",
                                    Job = jobs.FirstOrDefault(x => x.CleanUpType == CleanUpTypeEnum.Group && x.CleanUpElementId == instrument.GroupId),
                                    Children = new List<CleanUpItem>(),
                                    Parent = result,
                                    InstrumentType = instrument.Instrument.InstrumentType,
                                    InstrumentMacAddr = instrument.Instrument.MacAddress,
                                    HasBatch = await _groupsData.BatchesExistForGroup(instrument.GroupId),
                                    DataEnd = instrument.DataEnd,
                                    DataStart = instrument.DataStart,
                                    Segments = (await _groupSampleData.GetSegments(instrument.GroupId, instrument.DataStart, instrument.DataEnd)).ToList(),
                                    GroupName = instrument.GroupName,
                                    GroupNo = instrument.GroupNo
                                };

                                await GetJobDetail(newInstrument, groups).ConfigureAwait(false);

                                result.Children.Add(await GetTree(newInstrument, siteId, jobs, groups).ConfigureAwait(false));
                            }
                        }
                        break;
                }
            }
            return result;
        }

        // remove tree node without report
        public async Task<CleanUpItem> RemoveTreeWithoutReports(CleanUpItem tree)
        {
            // Prunes the tree in place. A node with children is kept only if some child survives,
            // and its Children list is replaced by the survivors; a node without children is kept
            // when its report categories hold at least one report. A node's own Reports count only
            // when it has no children, and null is returned, even for the root, when nothing
            // survives.
            CleanUpItem result = null;

            if (tree.Children != null && tree.Children.Any())
            {
                foreach (var item in tree.Children)
                {
                    var node = await RemoveTreeWithoutReports(item);
                    if (node != null)
                    {
                        // Create new result only if we have a result to add
                        if (result == null)
                        {
                            // The foreach keeps running over the original list, because Children
                            // now points to a new list object.
                            result = tree;
                            result.Children = new List<CleanUpItem>();
                        }
                        result.Children.Add(node);
                    }
                }
            }
            else if (await ReportExistInTree(tree))
            {
                result = tree;
            }
            return result;
        }
        //-------------------------
        // Check if ids exists in tree
        public async Task<bool> ExistInTree(string id, CleanUpItem tree)
        {
            // Depth-first search that matches the node's Id, then the Ids of the reports inside
            // each of its report categories, then the children, stopping at the first match. The
            // Ids of the categories themselves are not compared.
            if (tree.Id == id) return true;

            if (tree.Reports != null && tree.Reports.Any())
            {
                foreach (var item in tree.Reports)
                {
                    if (item.Reports != null)
                    {
                        if (item.Reports.Any(x => x.Id == id)) return true;
                    }
                }
            }

            if (tree.Children != null && tree.Children.Any())
            {
                foreach (var item in tree.Children)
                {
                    if (await ExistInTree(id, item)) return true;
                }
            }
            return false;
        }
        // Check if any report exist in tree
        public async Task<bool> ReportExistInTree(CleanUpItem tree)
        {
            // Reports can be null because empty category
            if (tree.Reports != null && tree.Reports.Any())
            {
                foreach (var item in tree.Reports)
                {
                    // Empty category are null
                    if (item.Reports != null && item.Reports.Any()) return true;
                }
            }

            // The node's own categories are checked first, then each child in turn, returning true
            // at the first non-empty category anywhere below.
            if (tree.Children != null && tree.Children.Any())
            {
                foreach (var item in tree.Children)
                {
                    if (await ReportExistInTree(item)) return true;
                }
            }
            return false;
        }

        // Get more detail about a clean up job located in quartz nosql db
        private async Task GetJobDetail(CleanUpItem entry, List<Group> groups)
        {
            // Copies the Quartz job description, the first trigger's description and whether that
            // trigger is paused onto the entry, so the shown paused state comes from the
            // scheduler, not from the record. Entries without a job record keep these fields
            // empty.
            if (entry != null && entry.Job != null && entry.Job.UId != null)
            {
                var jobKey = new JobKey(entry.Job.UId, "Quartz jobs");
                var jobDetail = await _scheduler.GetJobDetail(jobKey);
                if (jobDetail != null) entry.JobDetailDescription = jobDetail.Description;

                var trigger = (await _scheduler.GetTriggersOfJob(jobKey)).FirstOrDefault();
                if (trigger != null)
                {
                    entry.TriggerDescription = trigger.Description;
                    entry.IsPaused = (await _scheduler.GetTriggerState(trigger.Key)) == TriggerState.Paused;
                }
            }
            // Mark item to delete
            if (entry != null && entry.Job != null && entry.Job.UId != null)
            {
                // A record whose instrument MAC or group is absent from the loaded groups is
                // flagged as deleted; other scope types are never flagged. For these two types the
                // groups list must be non-null.
                switch (entry.CleanUpType)
                {
                    case CleanUpTypeEnum.Instrument:
                        if (!groups.Any(x => x.Instrument.MacAddress == entry.Job.InstrumentMAC))
                            // Mark item to delete
                            entry.ItemDeleted = true;
                        break;
                    case CleanUpTypeEnum.Group:
                        if (!groups.Any(x => x.GroupId == entry.Job.GroupId))
                            // Mark item to delete
                            entry.ItemDeleted = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Same scheduler lookup for a report entry, filling both descriptions. Unlike the clean-up
        /// overload, it sets no paused flag, makes no deletion check and reads entry.Job without a
        /// null check on the entry.
        /// </summary>
        private async Task GetJobDetail(ScheduledReportItem entry)
        {
            if (entry.Job != null && entry.Job.UId != null)
            {
                var jobKey = new JobKey(entry.Job.UId, "Quartz jobs");
                var jobDetail = await _scheduler.GetJobDetail(jobKey);
                if (jobDetail != null) entry.JobDetailDescription = jobDetail.Description;
                var trigger = (await _scheduler.GetTriggersOfJob(jobKey)).FirstOrDefault();
                if (trigger != null)
                {
                    entry.TriggerDescription = trigger.Description;
                    var state = await _scheduler.GetTriggerState(trigger.Key);
                }
            }
        }

        // Convert Mac address to a readable decimal string
        private string MacToDecimal(string macAddress)
        {
            // Takes the last six characters, so a string shorter than six makes Substring throw
            // before the prefix check below runs.
            string hexString = macAddress.Substring(macAddress.Length - 6);

            // A MAC starting with this literal prefix is shown with the fixed text, and so is any
            // tail that fails to parse as hex.
            if (macAddress.StartsWith("FFFFFF_")) return "FFFFFF";

            try
            {
                // Six hex digits always fit in a long. E.g. a MAC ending in 00A1B2 gives 41394,
                // with the leading zeros dropped.
                long decimalValue = long.Parse(hexString, NumberStyles.HexNumber);
                return decimalValue.ToString();
            }
            catch
            {
                return "FFFFFF"; // If invalid hexidecimal, assume that the MAC address is out of range by using ALL Fs
            }
        }
    }
}
