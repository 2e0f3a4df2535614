/*
 * Exposes HTTP endpoints for managing scheduled database cleanup jobs and a list of user folders.
 * The cleanup endpoints read schedule descriptions, preview fire times, and compare a stored job
 * with an edited one. Save, delete, resume and pause each come in two forms: one checks a
 * signature request and role carried in the body, increments the configuration revision and writes
 * an audit entry, and a "Signed" form, guarded by the MustFeature attribute, calls the scheduler
 * service directly. Both save forms unschedule, store and then reschedule the job, in that order.
 * The folder endpoints validate and add folders, remove them, and list a tree behind a shared
 * semaphore; audit entries pass through AddUserLog.
 */
using AspNetCore.Identity.ElasticSearch;
using AspNetCore.Identity.ElasticSearch.Models;
using Evritor.Reviewer.Api.Controllers.Addons;
using Evritor.Reviewer.Api.Extensions;
using Evritor.Reviewer.Api.Hosting.Authentication;
using Evritor.Reviewer.Api.Models;
using Evritor.Reviewer.Api.Models.Queries;
using Evritor.Reviewer.Common;
using Evritor.Reviewer.Data;
using Evritor.Reviewer.Domain;
using Evritor.Reviewer.Services;
using Evritor.Reviewer.Services.Enumerations;
using Evritor.Reviewer.Services.Interfaces;
using Evritor.Reviewer.Services.Scheduler.Data;
using Evritor.Reviewer.Services.Scheduler.Jobs;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using NextGen.LicenseManager.Api.Services;
using Brick = NextGen.LicenseManager.Api.Services.Brick;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Evritor.Reviewer.Api.Controllers
{
    /// <summary>
    /// Every action needs an authenticated user and the enterprise requirement. Some actions add
    /// their own role or feature check on top of these.
    /// </summary>
    [Authorize]
    [EnterpriseRequirement]
    public class DatabaseManagementController : ReviewerController
    {
        /// <summary>
        /// Handles job persistence, scheduling, pausing and resuming, human-readable job
        /// descriptions and run history for every cleanup endpoint.
        /// </summary>
        private readonly ISchedulerService _schedulerService;
        private readonly IHttpContextAccessor _httpContextAccessor;
        private readonly ISyslogService _syslogService;
        private readonly ITranslations _translation;
        /// <summary>
        /// Each successful signature-checked mutation increments the configuration revision. The
        /// new number is written at the start of that action's audit message.
        /// </summary>
        private readonly IRevisionService _revisionService;
        /// <summary>
        /// Backs AddFolder, DelFolder and GetFolderTree.
        /// </summary>
        private readonly IUsersFoldersService _usersFoldersService;
        private Evritor.Reviewer.Api.Controllers.Addons.ISecurityAddonService _securityAddonService;

        /// <summary>
        /// This constructor is the constructor for the DatabaseManagementController class.
        /// </summary>
        public DatabaseManagementController(ISchedulerService schedulerService, IHttpContextAccessor httpContextAccessor, ISyslogService syslogService, ITranslations translations, Evritor.Reviewer.Api.Controllers.Addons.ISecurityAddonService securityAddonService, IRevisionService revisionService, IUsersFoldersService usersFoldersService)
        {
            // The dependencies are stored as they arrive from the container, with no further
            // setup.
            _schedulerService = schedulerService;
            _httpContextAccessor = httpContextAccessor;
            _syslogService = syslogService;
            _translation = translations;
            _securityAddonService = securityAddonService;
            _revisionService = revisionService;
            _usersFoldersService = usersFoldersService;
        }

        /// <summary>
        /// This method is the method to Get Schedule Description.
        /// </summary>
        /// <returns>
        /// The method returns a class of type IActionResult.
        /// </returns>
        [HttpGet]
        [Route("api/database/scheduleDescription")]
        [Authorize(Roles = "canmanagedatabase")]
        public IActionResult GetScheduleDescription()
        {
            // Adds one entry per JobPeriodEnum value, in the order Enum.GetValues returns them,
            // which is ascending underlying value. Order holds the zero-based position, so the
            // third value gets Order 2 and a client can sort by it.
            var lstScheduleDescription = new List<Api.Models.Scheduler.SchedulerDescription>();
            int j = 0;
            foreach (var i in Enum.GetValues(typeof(JobPeriodEnum)).Cast<JobPeriodEnum>().ToList())
            {
                var s = new Api.Models.Scheduler.SchedulerDescription() { Order = j, JobPeriodEnum = i, Description = _schedulerService.ScheduleDescription(i) };
                lstScheduleDescription.Add(s);
                j++;
            }

            return Ok(lstScheduleDescription);
        }

        /// <summary>
        /// This method is the method to Get Next Executions.
        /// </summary>
        /// <param name="schedulerModel">
        /// The method takes an input of type Scheduler Model.
        /// </param>
        /// <returns>
        /// The method returns a class of type Task IActionResult.
        /// </returns>
        [HttpPost]
        [Route("api/database/nextExecutions")]
        public async Task<IActionResult> GetNextExecutions([FromBody] Models.Scheduler.SchedulerModel schedulerModel)
        {
            // Only automatic schedules have fire times to preview. A null body or a manual
            // schedule returns NotOk before the scheduler is called.
            if (schedulerModel == null || !schedulerModel.Automatic)
            {
                return NotOk();
            }

            var cleanupJob = Models.Scheduler.CleanupJobModel.FromModel(schedulerModel);

            // The preview is evaluated as if the job had no previous run. Any LastJobExecution
            // value that FromModel set is discarded here.
            cleanupJob.LastJobExecution = null;

            // Asks for NextOccurences upcoming fire times and converts each one to UTC. Select is
            // lazy, so the conversion runs when the response is serialized.
            var cronExpressions = (await _schedulerService.EvaluateNextFireTime(cleanupJob, schedulerModel.NextOccurences)).Select(x => x.ToUniversalTime());

            return Ok(cronExpressions);
        }

        /// <summary>
        /// This method is the method to Get Cleanup Job.
        /// </summary>
        /// <param name="id">
        /// The method takes an input of type string.
        /// </param>
        /// <returns>
        /// The method returns a class of type Task IActionResult.
        /// </returns>
        [HttpGet]
        [Route("api/database/cleanupJob/{id}")]
        public async Task<IActionResult> GetCleanupJob(string id)
        {
            // Loads the stored job by its id and wraps it in the API model for the client.
            var cleanupJob = await _schedulerService.GetQuartzJob<CleanUpJob>(id);
            return Ok(new Api.Models.Scheduler.CleanupJobModel(cleanupJob));
        }

        /// <summary>
        /// This method is the method to Get Tree.
        /// </summary>
        /// <returns>
        /// The method returns a class of type Task IActionResult.
        /// </returns>
        [HttpGet]
        [Route("api/database/getTree")]
        public async Task<IActionResult> GetTree()
        {
            var item = await _schedulerService.GetTree();
            return Ok(item);
        }

        /// <summary>
        /// Returns the scheduler's cleanup items unchanged.
        /// </summary>
        [HttpGet]
        [Route("api/database/getJobs")]
        public async Task<IActionResult> GetJobs()
        {
            var item = await _schedulerService.GetCleanUpItems();
            return Ok(item);
        }

        /// <summary>
        /// This method is the method to Get Job.
        /// </summary>
        /// <param name="item">
        /// The method takes an input of type Cleanup Item.
        /// </param>
        /// <returns>
        /// The method returns a class of type Task IActionResult.
        /// </returns>
        [HttpPost]
        [Route("api/database/getJob")]
        public async Task<IActionResult> GetJob([FromBody] CleanUpItem item)
        {
            if (item != null)
            {
                // The incoming item is always turned into a job, so its description can be shown
                // as the "new" side of the comparison.
                var newjob = new CleanUpJob(item);

                // An empty UId means the job has never been stored, so no lookup is made. Item1 of
                // the result is an empty string and Item2 describes the new job.
                if (string.IsNullOrEmpty(item.Job.UId))
                { 
                    return Ok(new Tuple<string, string>("", _schedulerService.GetCleanUpJobFullDescription(newjob)));
                }

                // If a UId is given but no stored job matches it, the result has the same shape as
                // for a new job. Otherwise Item1 holds the old description and Item2 the new one.
                var OldJob = await _schedulerService.GetQuartzJob<CleanUpJob>(item.Job.UId);
                if (OldJob == null)
                {
                    return Ok(new Tuple<string, string>("", _schedulerService.GetCleanUpJobFullDescription(newjob)));
                }

                return Ok(new Tuple<string, string>(_schedulerService.GetCleanUpJobFullDescription(OldJob), _schedulerService.GetCleanUpJobFullDescription(newjob)));
            }

            return NotOk("Invalid cleanup item.");
        }

        /// <summary>
        /// Stores cleanup task
        /// </summary>
        /// <param name="cleanUpItemconfirmed">The confirmed cleanup item</param>
        /// <returns>The stored cleanup item</returns>
        [HttpPost]
        [Route("api/database/saveTree")]
        public async Task<IActionResult> SaveCleanUpJob([FromBody] CleanUpItemConfirmed cleanUpItemconfirmed)
        {
            if (cleanUpItemconfirmed != null)
            {
                // The current user is resolved before any check, because every branch below,
                // failures included, writes an audit entry for them.
                var user = await _httpContextAccessor.CurrentUser().ConfigureAwait(false);
                if (cleanUpItemconfirmed.SignatureRequest.IsValid())
                {
                    // The role named in the signature request must equal canmanagedatabase,
                    // compared after lower-casing both sides. A valid signature for a different
                    // role falls through to the GenericError branch.
                    if (cleanUpItemconfirmed.SignatureRequest.CheckRole.ToLowerInvariant() == "canmanagedatabase".ToLowerInvariant())
                    {
                        var OldJob = await _schedulerService.GetQuartzJob<CleanUpJob>(cleanUpItemconfirmed.CleanUpItem.Job.UId);

                        // Task[0] holds the stored job's description, or null when no job is
                        // stored. Task[1] holds the new description, prefixed with the translated
                        // Labels text.
                        var wasistask = new WasIsTask();
                        if (OldJob != null)
                        {

                            wasistask.Task = new List<string>() { _schedulerService.GetCleanUpJobFullDescription(OldJob), _translation.Translate(TranslationKey.Labels, "none") + " " + _schedulerService.GetCleanUpJobFullDescription(cleanUpItemconfirmed.CleanUpItem.Job) }.ToArray();
                        }
                        else
                        {
                            wasistask.Task = new List<string>() { null, _translation.Translate(TranslationKey.Labels, "none") + " " + _schedulerService.GetCleanUpJobFullDescription(cleanUpItemconfirmed.CleanUpItem.Job) }.ToArray();
                        }
                        // The before/after pair is serialized to JSON. Then every occurrence of
                        // the text "Task" in that JSON is replaced with the translated Task label:
                        // the property name, and also any occurrence inside the descriptions
                        // themselves.
                        var diff = JsonConvert.SerializeObject(wasistask);

                        diff = diff.Replace("Task", _translation.Translate(TranslationKey.Task, "none"));

                        // This runs after the diff is built but before the audit description and
                        // the save. ToLocalTime treats an Unspecified-kind value as UTC and leaves
                        // a Local-kind value unchanged.
                        cleanUpItemconfirmed.CleanUpItem.Job.FirstJobDueDate = cleanUpItemconfirmed.CleanUpItem.Job.FirstJobDueDate.ToLocalTime();

                        // The revision is incremented before the audit entry and before any
                        // scheduler call. It therefore advances even if a later scheduling step
                        // throws.
                        var revision = await _revisionService.IncrementConfigurationRevisionAsync().ConfigureAwait(false);
                        var rev = $"Configuration Revision: {revision} ";

                        // This is the only audit call in the controller that passes a diff.
                        // AddUserLog forwards it only when the auditor add-on is licensed.
                        await AddUserLog(user, ElasticUserHistoryType.ServerConfiguration, AuthenticationErrorType.Sucess.ToString(), rev + " " + _translation.Translate(TranslationKey.Saved, "none") + " " + _schedulerService.GetCleanUpJobFullDescription(cleanUpItemconfirmed.CleanUpItem.Job), diff).ConfigureAwait(false);

                        // The existing trigger is removed first. The job is then stored under the
                        // caller's user name and scheduled again with CleanUpAll.
                        await _schedulerService.UnScheduleJob(cleanUpItemconfirmed.CleanUpItem.Job);

                        await _schedulerService.SaveQuartzJob<CleanUpJob>(cleanUpItemconfirmed.CleanUpItem.Job, user.UserName);
                        await _schedulerService.ScheduleJob<CleanUpJob, CleanUpAll>(cleanUpItemconfirmed.CleanUpItem.Job);
                        return Ok(cleanUpItemconfirmed.CleanUpItem);
                    }
                    // A role mismatch is logged as GenericError, but the response is 200 OK
                    // carrying a text message rather than NotOk.
                    await AddUserLog(user, ElasticUserHistoryType.ServerConfiguration, AuthenticationErrorType.GenericError.ToString(), _translation.Translate(TranslationKey.Saved, "none"), "").ConfigureAwait(false);
                    return new OkObjectResult("No right to do this.");
                }
                // An invalid signature is logged as GenericError and answered with NotOk. No
                // scheduler call is made.
                await AddUserLog(user, ElasticUserHistoryType.ServerConfiguration, AuthenticationErrorType.GenericError.ToString(), _translation.Translate(TranslationKey.Saved, "none"), "").ConfigureAwait(false);
                return NotOk("Invalid signature.");
            }

            return NotOk("Invalid CleanUpItem.");
        }

        /// <summary>
        /// The feature check happens in the MustFeature attribute. This variant bumps no revision
        /// and writes no audit entry itself, but runs the same unschedule, save, schedule sequence.
        /// </summary>
        [HttpPost]
        [Route("api/database/saveTreeSigned")]
        [MustFeature("canmanagedatabase", ElasticUserHistoryType.ServerConfiguration, "Save task")]
        public async Task<IActionResult> SaveCleanupJob([FromBody] CleanUpItemSigned cleanUpItemSigned)
        {
            if (cleanUpItemSigned != null)
            {
                var user = await _httpContextAccessor.CurrentUser().ConfigureAwait(false);

                var cleanUpItem = cleanUpItemSigned.CleanUpItem;
                // FirstJobDueDate is converted to local time the same way as in SaveCleanUpJob,
                // before the job is saved and scheduled.
                cleanUpItem.Job.FirstJobDueDate = cleanUpItem.Job.FirstJobDueDate.ToLocalTime();
                await _schedulerService.UnScheduleJob(cleanUpItem.Job);

                await _schedulerService.SaveQuartzJob<CleanUpJob>(cleanUpItem.Job, user.UserName);
                await _schedulerService.ScheduleJob<CleanUpJob, CleanUpAll>(cleanUpItem.Job);
                return Ok(cleanUpItem);
            }

            return NotOk("Invalid CleanUpItem.");
        }

        /// <summary>
        /// Deletes a cleanup task if signature is valid
        /// </summary>
        /// <param name="cleanUpItemconfirmed">The confirmed cleanup item</param>
        [HttpPost]
        [Route("api/database/delTree")]
        public async Task<IActionResult> DelCleanUpJob([FromBody] CleanUpItemConfirmed cleanUpItemconfirmed)
        {
            if (cleanUpItemconfirmed != null)
            {
                var user = await _httpContextAccessor.CurrentUser().ConfigureAwait(false);

                if (cleanUpItemconfirmed.SignatureRequest.IsValid())
                {
                    if (cleanUpItemconfirmed.SignatureRequest.CheckRole.ToLowerInvariant() == "canmanagedatabase".ToLowerInvariant())
                    {
                        // The revision is incremented and the audit entry written before
                        // DeleteCleanUpJob runs, so both are recorded even if the delete then
                        // fails.
                        var revision = await _revisionService.IncrementConfigurationRevisionAsync().ConfigureAwait(false);
                        var rev = $"Configuration Revision: {revision} ";

                        // No diff argument is passed, so AddUserLog receives its default empty
                        // string.
                        await AddUserLog(user, ElasticUserHistoryType.ServerConfiguration, AuthenticationErrorType.Sucess.ToString(), rev + " " + _translation.Translate(TranslationKey.Deleted, "none") + " " + _schedulerService.GetCleanUpJobFullDescription(cleanUpItemconfirmed.CleanUpItem.Job)).ConfigureAwait(false);
                        await _schedulerService.DeleteCleanUpJob(cleanUpItemconfirmed.CleanUpItem.Job);
                        return Ok(cleanUpItemconfirmed.CleanUpItem);
                    }
                    // The failure branches follow the same pattern as SaveCleanUpJob: a role
                    // mismatch returns 200 with a message, and an invalid signature returns NotOk.
                    await AddUserLog(user, ElasticUserHistoryType.ServerConfiguration, AuthenticationErrorType.GenericError.ToString(), _translation.Translate(TranslationKey.Deleted, "none")).ConfigureAwait(false);
                    return new OkObjectResult("No right to do this.");
                }
                await AddUserLog(user, ElasticUserHistoryType.ServerConfiguration, AuthenticationErrorType.GenericError.ToString(), _translation.Translate(TranslationKey.Deleted, "none")).ConfigureAwait(false);
                return NotOk("Invalid signature.");
            }

            return NotOk("Invalid CleanUpItem.");
        }

        [HttpPost]
        [Route("api/database/delTreeSigned")]
        [MustFeature("canmanagedatabase", ElasticUserHistoryType.ServerConfiguration, "Save cleanup job")]
        public async Task<IActionResult> DelCleanupJob([FromBody] CleanUpItemSigned cleanUpItemSigned)
        {
            // The Signed delete form does not resolve the current user, because it neither logs
            // nor passes a user name to the scheduler.
            if (cleanUpItemSigned != null)
            {
                var cleanUpItem = cleanUpItemSigned.CleanUpItem;
                await _schedulerService.DeleteCleanUpJob(cleanUpItem.Job);

                return Ok(cleanUpItem);
            }

            return NotOk("Invalid CleanUpItem.");
        }

        /// <summary>
        /// Starts Cleanup task if signature valid
        /// </summary>
        /// <param name="cleanUpItemconfirmed">The confirmed cleanup item</param>
        [HttpPost]
        [Route("api/database/startJob")]
        public async Task<IActionResult> StartJob([FromBody] CleanUpItemConfirmed cleanUpItemconfirmed)
        {
            if (cleanUpItemconfirmed != null)
            {
                var user = await _httpContextAccessor.CurrentUser().ConfigureAwait(false);

                if (cleanUpItemconfirmed.SignatureRequest.IsValid())
                {
                    // Same checks as SaveCleanUpJob. On success the job is resumed under the
                    // caller's user name after the revision bump and the Started audit entry.
                    if (cleanUpItemconfirmed.SignatureRequest.CheckRole.ToLowerInvariant() == "canmanagedatabase".ToLowerInvariant())
                    {
                        var revision = await _revisionService.IncrementConfigurationRevisionAsync().ConfigureAwait(false);
                        var rev = $"Configuration Revision: {revision} ";

                        await AddUserLog(user, ElasticUserHistoryType.ServerConfiguration, AuthenticationErrorType.Sucess.ToString(), rev + " " + _translation.Translate(TranslationKey.Started, "none") + " " + _schedulerService.GetCleanUpJobFullDescription(cleanUpItemconfirmed.CleanUpItem.Job)).ConfigureAwait(false);
                        await _schedulerService.ResumeJob(cleanUpItemconfirmed.CleanUpItem.Job, user.UserName);
                        return Ok(cleanUpItemconfirmed.CleanUpItem);
                    }
                    await AddUserLog(user, ElasticUserHistoryType.ServerConfiguration, AuthenticationErrorType.GenericError.ToString(), _translation.Translate(TranslationKey.Started, "none")).ConfigureAwait(false);
                    return new OkObjectResult("No right to do this.");
                }
                await AddUserLog(user, ElasticUserHistoryType.ServerConfiguration, AuthenticationErrorType.GenericError.ToString(), _translation.Translate(TranslationKey.Started, "none")).ConfigureAwait(false);
                return NotOk("Invalid signature.");
            }

            return NotOk("Invalid CleanUpItem.");
        }

        [HttpPost]
        [Route("api/database/startJobSigned")]
        [MustFeature("canmanagedatabase", ElasticUserHistoryType.ServerConfiguration, "Save cleanup job")]
        public async Task<IActionResult> StartJobSigned([FromBody] CleanUpItemSigned cleanUpItemSigned)
        {
            if (cleanUpItemSigned != null)
            {
                // The user is resolved only to pass the user name to ResumeJob. No audit entry is
                // written here.
                var user = await _httpContextAccessor.CurrentUser().ConfigureAwait(false);

                var cleanUpItem = cleanUpItemSigned.CleanUpItem;

                await _schedulerService.ResumeJob(cleanUpItem.Job, user.UserName);
                return Ok(cleanUpItem);
            }

            return NotOk("Invalid CleanUpItem.");
        }

        /// <summary>
        /// Stops cleanup task if signature is valid
        /// </summary>
        /// <param name="cleanUpItemconfirmed">The confirmed cleanup item</param>
        [HttpPost]
        [Route("api/database/stopJob")]
        public async Task<IActionResult> StopJob([FromBody] CleanUpItemConfirmed cleanUpItemconfirmed)
        {
            if (cleanUpItemconfirmed != null)
            {
                var user = await _httpContextAccessor.CurrentUser().ConfigureAwait(false);
                if (cleanUpItemconfirmed.SignatureRequest.IsValid())
                {
                    // Same checks again. On success the job is paused under the caller's user name
                    // after the revision bump and the Stopped audit entry.
                    if (cleanUpItemconfirmed.SignatureRequest.CheckRole.ToLowerInvariant() == "canmanagedatabase".ToLowerInvariant())
                    {
                        var revision = await _revisionService.IncrementConfigurationRevisionAsync().ConfigureAwait(false);
                        var rev = $"Configuration Revision: {revision} ";

                        await AddUserLog(user, ElasticUserHistoryType.ServerConfiguration, AuthenticationErrorType.Sucess.ToString(), rev + " " + _translation.Translate(TranslationKey.Stopped, "none") + " " + _schedulerService.GetCleanUpJobFullDescription(cleanUpItemconfirmed.CleanUpItem.Job)).ConfigureAwait(false);
                        await _schedulerService.PauseJob(cleanUpItemconfirmed.CleanUpItem.Job, user.UserName);
                        return Ok(cleanUpItemconfirmed.CleanUpItem);
                    }
                    await AddUserLog(user, ElasticUserHistoryType.ServerConfiguration, AuthenticationErrorType.GenericError.ToString(), _translation.Translate(TranslationKey.Stopped, "none")).ConfigureAwait(false);
                    return new OkObjectResult("No right to do this.");
                }
                await AddUserLog(user, ElasticUserHistoryType.ServerConfiguration, AuthenticationErrorType.GenericError.ToString(), _translation.Translate(TranslationKey.Stopped, "none")).ConfigureAwait(false);
                return NotOk("Invalid signature.");
            }

            return NotOk("Invalid CleanUpItem.");
        }

        [HttpPost]
        [Route("api/database/stopJobSigned")]
        [MustFeature("canmanagedatabase", ElasticUserHistoryType.ServerConfiguration, "Save cleanup job")]
        public async Task<IActionResult> StopJobSigned([FromBody] CleanUpItemSigned cleanUpItemSigned)
        {
            if (cleanUpItemSigned != null)
            {
                // The user is resolved only for PauseJob's user-name argument.
                var user = await _httpContextAccessor.CurrentUser().ConfigureAwait(false);

                var cleanUpItem = cleanUpItemSigned.CleanUpItem;

                await _schedulerService.PauseJob(cleanUpItem.Job, user.UserName);
                return Ok(cleanUpItem);
            }

            return NotOk("Invalid CleanUpItem.");
        }

        [HttpPost]
        [Route("api/database/getLogs")]
        public async Task<IActionResult> GetLogs([FromBody] PageableQuery query)
        {
            if (query != null)
            {
                // A missing Start defaults to the current local time, including its time of day,
                // not midnight.
                DateTime start = query.Start.HasValue ? query.Start.Value : DateTime.Now;
                // A missing End defaults to one day after start.
                DateTime end = query.End.HasValue ? query.End.Value : start.AddDays(1);
                // The upper bound is end plus one day minus one second, so End is treated as a
                // whole day. If Start is midnight of day D and End is missing, end is D+1 00:00
                // and logs are read up to D+1 23:59:59. That is a two-day window.
                var logs = await _schedulerService.GetCleanUpJobHistory(query.UId, query.CurrentPage, query.PageSize, start, end.AddDays(1).AddSeconds(-1));
                return Ok(logs);
            }

            return NotOk("Invalid query.");
        }
    
        [HttpPost]
        [Route("api/database/addFolder")]
        [MustFeature("canmanageserverconfiguration", ElasticUserHistoryType.ServerConfiguration, "Add user folder")]
        public async Task<IActionResult> AddFolder([FromBody] UserFolderSigned userFolderSigned)
        {
            if (userFolderSigned != null)
            {
                try
                {
                    // Relative input is resolved against the process's current directory. An
                    // invalid path throws and ends in the catch below.
                    var directoryFullPath = new DirectoryInfo(userFolderSigned.Folder).FullName;
                    // Any resolved path that contains the SystemRoot value anywhere, compared
                    // case-insensitively through ToUpper, is rejected. When the variable is not
                    // set, this check is skipped.
                    if (Environment.GetEnvironmentVariable("SystemRoot") is string systemRoot && directoryFullPath.ToUpper().Contains(systemRoot.ToUpper()))
                    {
                        return NotOk(_translation.Translate(TranslationKey.AddingFolderError, "none"));
                    }

                    var dir = new DirectoryInfo(directoryFullPath);
                    // A null Parent means the path is a root, such as a drive root, and roots are
                    // refused.
                    if (dir.Parent == null)
                    {
                        return NotOk(_translation.Translate(TranslationKey.AddingFolderError, "none"));
                    }

                    // The length and leading-dot checks apply to the raw input, not to the
                    // resolved path. A two-character input is refused even if it resolves to a
                    // long path.
                    if(userFolderSigned.Folder.Length < 3)
                    {
                        return NotOk(_translation.Translate(TranslationKey.AddingFolderError, "none"));
                    }

                    if (userFolderSigned.Folder.StartsWith("."))
                    {
                        return NotOk(_translation.Translate(TranslationKey.AddingFolderError, "none"));
                    }

                    // The service reports refusal by returning false, which maps to the same
                    // translated error as every other rejection.
                    if (!_usersFoldersService.AddUsersFolder(directoryFullPath))
                    {
                        return NotOk(_translation.Translate(TranslationKey.AddingFolderError, "none"));
                    }

                    return Ok(true);
                }
                catch
                {
                    // Any exception during validation or adding is reported with the same
                    // translated error. Callers cannot tell the causes apart from the response.
                    return NotOk(_translation.Translate(TranslationKey.AddingFolderError, "none"));
                }
            }
            return NotOk(_translation.Translate(TranslationKey.AddingFolderError, "none"));
        }

        [HttpPost]
        [Route("api/database/delFolder")]
        [MustFeature("canmanageserverconfiguration", ElasticUserHistoryType.ServerConfiguration, "Del user folder")]
        public async Task<IActionResult> DelFolder([FromBody] UserFolderSigned userFolderSigned)
        {
            if (userFolderSigned != null)
            {
                // Unlike AddFolder, removal passes the current user to the service. The folder
                // string goes through as given, with no path checks here.
                var user = await _httpContextAccessor.CurrentUser().ConfigureAwait(false);
                await _usersFoldersService.DelUsersFolder(userFolderSigned.Folder, user);

                return Ok(true);
            }

            return NotOk("Invalid user folder.");
        }

        [HttpPost]
        [Route("api/database/getFolderTree")]
        [Authorize(Roles = "canmanagedatabase,canmanageserverconfiguration")]
        public async Task<IActionResult> GetFolderTree([FromBody] UserFolderSigned userFolderSigned)
        {

                // WaitAsync with TimeSpan.Zero tries to take the shared static semaphore without
                // waiting. If another request holds it, the call returns false at once and the
                // client receives 503 rather than being queued.
                if (await AppConstants.GetUserFolderLock.WaitAsync(TimeSpan.Zero).ConfigureAwait(false))
                {
                    try
                    {
                        // Only the Folder field of the body is used. The tree is built
                        // synchronously while the semaphore is held.
                        var directories = _usersFoldersService.GetTree(userFolderSigned.Folder);
                        return Ok(directories);
                    }
                    finally
                    {
                     // The release sits in finally, so an exception from GetTree still frees the
                     // semaphore for later requests.
                     AppConstants.GetUserFolderLock.Release();
                    }
                }

                return new StatusCodeResult(503);
        }

        /// <summary>
        /// The auditor flag is true only when the license Features list exists and contains the
        /// AuditorAddon code. The flag is passed to the syslog service, and the diff is forwarded
        /// only when it is true; otherwise an empty string replaces it.
        /// </summary>
        private async Task AddUserLog(global::Evritor.Reviewer.Data.ReviewerUser user, ElasticUserHistoryType type, string result, string description, string diff = "")
        {
            var auditor = (NextGen.LicenseManager.Api.Services.Brick.Features != null && NextGen.LicenseManager.Api.Services.Brick.Features.Any(x => x.Code == ReviewerFeatures.AuditorAddon));
            if (auditor)
            {
                await _syslogService.AddUserLog(user, _httpContextAccessor.HttpContext, type, result, description, auditor, diff).ConfigureAwait(false);
            }
            else
            {
                await _syslogService.AddUserLog(user, _httpContextAccessor.HttpContext, type, result, description, auditor, "").ConfigureAwait(false);
            }
        }
    }
}
