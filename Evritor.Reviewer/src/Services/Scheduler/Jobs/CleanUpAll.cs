/*
 * Runs as a Quartz job that deletes old Elasticsearch documents for a chosen set of groups and
 * then tidies the groups, batches, indices and job history that depend on them. Execute takes the
 * shared database-management lock, rebuilds the job from its data map with its stored paused flag,
 * and asks the scheduler service whether the run may start. StartJob then marks the run as started
 * and calls All. All resolves group ids through GetGrouplist, deletes matching documents index by
 * index, and hands the final cutoff to UpdateBatches, UpdateGroups and UpdateJobHistory. The
 * fields _auditorAddonIsEnabled and _jobDescription are set in Execute and read later in the same
 * run by UpdateJobHistory and AddUserLog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AspNetCore.Identity.ElasticSearch;
using Evritor.Reviewer.Common;
using Evritor.Reviewer.Data.ElasticSearch.Interfaces;
using Evritor.Reviewer.Data.Interfaces;
using Evritor.Reviewer.Data;
using Evritor.Reviewer.OpcUa.Interfaces;
using Evritor.Reviewer.Services.Hubs;
using Evritor.Reviewer.Services.Interfaces;
using Evritor.Reviewer.Services.Scheduler.Data;
using Microsoft.AspNetCore.Identity;
using Nest;
using Newtonsoft.Json;
using Quartz;
using NormeTra.UaBase;
using Evritor.Reviewer.Services.Enumerations;
using DataModels = Evritor.Reviewer.Data.ElasticSearch.DataModels;

namespace Evritor.Reviewer.Services.Scheduler.Jobs
{
	/// <summary>
	/// Quartz will not run two instances of this job detail at once, and the semaphore in Execute
	/// also serializes the run with any other code that waits on
	/// AppConstants.DatabaseManagementLock.
	/// </summary>
	[DisallowConcurrentExecution]
	public class CleanUpAll : IJob
	{
		private readonly IElasticIndexing _indexing;
		private readonly IElasticClient _elastic;
		private readonly ISchedulerService _schedulerService;
		private readonly IGroups _groups;
		private readonly IGroupData _groupsData;
		private readonly IElasticGroupData _elasticGroupData;
		private readonly IElasticGroupSampleData _elasticGroupSampleData;
		private readonly ISyslogService _syslogService;
		private readonly ITranslations _translation;
		private readonly IOpcUaService _opcUaService;
		private readonly UserManager<ReviewerUser> _userManager;
		/// <summary>
		/// Set at the start of each run from the licensed feature list and passed through to the
		/// syslog entry.
		/// </summary>
		private bool _auditorAddonIsEnabled;
		/// <summary>
		/// Taken from TaskCanStart in Execute and copied into the job history and the syslog text.
		/// </summary>
		private string _jobDescription;

		public CleanUpAll(
								IElasticIndexing indexing, 
								IElasticClient elastic,
								ISchedulerService schedulerService, 
								IGroups groups, 
								IGroupData groupsData, 
								IElasticGroupData elasticGroupData, 
								IElasticGroupSampleData elasticGroupSampleData, 
								ISyslogService syslogService, 
								ITranslations translation, 
								IOpcUaService opcUaService, 
								UserManager<ReviewerUser> userManager)
		{
			_indexing = indexing;
			_elastic = elastic;
			_schedulerService = schedulerService;
			_groups = groups;
			_groupsData = groupsData;
			_elasticGroupData = elasticGroupData;
			_elasticGroupSampleData = elasticGroupSampleData;
			_syslogService = syslogService;
			_translation = translation;
			_opcUaService = opcUaService;
			_userManager = userManager;
		}
		
		public async Task Execute(IJobExecutionContext context)
		{
			// A null context does nothing, and the lock is not taken.
			if (context != null)
			{
				// The lock is released in the finally block, so an exception during the clean-up
				// cannot leave it held.
				await AppConstants.DatabaseManagementLock.WaitAsync().ConfigureAwait(false);
				try
				{
					// for log comment purpose
					_auditorAddonIsEnabled = NextGen.LicenseManager.Api.Services.Brick.Features != null && NextGen.LicenseManager.Api.Services.Brick.Features.Any(x => x.Code == ReviewerFeatures.AuditorAddon);
					JobDataMap dataMap = context.JobDetail.JobDataMap;
					CleanUpJob job = _schedulerService.GetDataFromDataMap<CleanUpJob>(dataMap);
					CleanUpJob currentJobState = await _schedulerService.GetQuartzJob<CleanUpJob>(job.UId);
					// IsPaused comes from the job as stored by the scheduler service rather than
					// from the data map, so TaskCanStart decides on the stored paused state.
					job.IsPaused = currentJobState.IsPaused;
					TaskCanStartResponse acceptToRun = await _schedulerService.TaskCanStart(job, context);
					_jobDescription = acceptToRun.JobDescription;
					if (acceptToRun.CanStart)
					{
						// CurrentFire becomes both the recorded start date and the base from which
						// the cutoff date is computed in All.
						await StartJob(job, context, acceptToRun.CurrentFire).ConfigureAwait(false);
						// Clients are notified only after a run that was allowed to start has
						// finished.
						AlerterHub.UpdateCleanupJob(new CleanUpJobUpdateModel(job));
					}
				}
				finally
				{
					AppConstants.DatabaseManagementLock.Release();
				}
			}
		}

	
		public async Task All(CleanUpJob job, DateTimeOffset startDate)
		{
			if (job == null)
			{
				return;
			}

			// Value throws if CleanUpOlderThan returns no date.
			DateTimeOffset removeBefore = job.CleanUpOlderThan(startDate).Value;
			List<DataModels.ElasticIndice> indexList = await _indexing.IndexList().ConfigureAwait(false);
			long removedItem = 0;
			string log = string.Empty;
			List<string> groupList = await GetGrouplist(job).ConfigureAwait(false);
			if (groupList == null || groupList.Count == 0)
			{
				log += _translation.Translate(TranslationKey.NothingToRemove);
			}
			else
			{
				foreach (DataModels.ElasticIndice index in indexList)
				{
					// Only years are compared, so with a cutoff of 2023-03-15 every 2023 index and
					// every earlier one is searched; the date range in the query then keeps later
					// documents in those indices.
					if (index.Year <= removeBefore.Year)
					{
						bool nothingToDo = false;
						QueryContainer query = null;
						if (job.CleanUpType != CleanUpTypeEnum.AllBatch)
						{
							query = new DateRangeQuery
							{
								Field = "@timestamp",
								LessThanOrEqualTo = removeBefore.UtcDateTime
							};
						}
						else
						{
							// AllBatch moves the cutoff back to the end of the latest batch that
							// ended by it. With a cutoff of 10:00 and batches ending at 08:00 and
							// 11:00, removeBefore becomes 08:00. The new value persists for later
							// indices and for UpdateBatches and UpdateGroups.
							IEnumerable<Domain.GroupBatch> batches = (await _groupsData.GetBatchesForGroup(job.GroupId).ConfigureAwait(false)).Where(x => x.BatchEnd <= removeBefore.UtcDateTime);
							if (batches != null && batches.Count() > 0)
							{
								Domain.GroupBatch lastBatch = batches.OrderByDescending(x => x.BatchEnd).FirstOrDefault();
								if (lastBatch != null)
								{
									// set last date to last batch to remove
									removeBefore = DateTime.SpecifyKind(lastBatch.BatchEnd.ToLocalTime(), DateTimeKind.Local);

									query = new DateRangeQuery
									{
										Field = "@timestamp",
										LessThanOrEqualTo = removeBefore.UtcDateTime
									};
								}
								else
								{
									// The index is skipped with no delete and no merge.
									nothingToDo = true;
								}
							}
							else
							{
								nothingToDo = true;
							}
						}

						if (!nothingToDo)
						{
							// to not remove device setup sample
							QueryContainer queryGroupId = new BoolQuery();

							foreach (string grp in groupList)
							{
								// Each selected group id is OR-ed into one clause, so samples
								// (GroupId) and other records (groupId) of none of the selected
								// groups (such as device setup samples) are left untouched.
								queryGroupId = queryGroupId | new TermQuery { Field = "GroupId", Value = grp } | new TermQuery { Field = "groupId", Value = grp };
							}

							// Documents must match both the date range and one of the selected
							// group ids.
							query = query & queryGroupId;

							// Proceed keeps version conflicts from aborting the delete, and the
							// refresh makes the deletions visible to later searches in this run
							// such as FirstGroupSample.
							var response = _elastic.DeleteByQuery<object>(d => d
																.Index(index.Index)
																.Conflicts(Elasticsearch.Net.Conflicts.Proceed)
																.Refresh(true)
																.Query(x => query));
							if (response.Deleted > 0)
							{
								// A space separates this entry from entries written for earlier
								// indices.
								if (removedItem > 0)
								{
									log += " ";
								}

								log += _translation.Translate(TranslationKey.DocumentsRemovedLog)
																.Replace("%indexName%", index.Index)
																.Replace("%count%", $"{response.Deleted}");

								// The accumulated log text is written each time, not only the
								// entry just added.
								Serilog.Log.Logger.Information(log);

								removedItem += response.Deleted;
							}

							// The force merge runs on every index that was queried, whether or not
							// documents were deleted from it.
							var responseMerge = _elastic.Indices.ForceMerge(new ForceMergeRequest(index.Index));
						}
					}
				}
			}

			// Empty indices are dropped and batches trimmed only when some document was deleted;
			// groups and the job history are updated in every case.
			if (removedItem > 0)
			{
				string removedIndex = await Clearindexes().ConfigureAwait(false);
				await UpdateBatches(groupList, removeBefore.UtcDateTime).ConfigureAwait(false);
				log += removedIndex;
			}

			await UpdateGroups(groupList, removeBefore.UtcDateTime).ConfigureAwait(false);
			await UpdateJobHistory(job, log, removedItem).ConfigureAwait(false);
		}

		/// <summary>
		/// Each listed group that ended by d is deleted together with its scheduled reports.
		/// Otherwise its start time moves forward and older segments are removed. Data files are
		/// removed for every listed group.
		/// </summary>
		private async Task UpdateGroups(List<string> groupList, DateTime d)
		{
			IQueryable<DataModels.GroupRecord> groups = await _elasticGroupData.GetGroups().ConfigureAwait(false);
			bool aGroupWasDeleted = false;
			foreach(DataModels.GroupRecord group in groups.Where(x => groupList.Contains(x.Id)))
			{
				await _groupsData.GetGroup(group.Id);
				if (group.EndTime <= d)
				{
					//  remove all scheduled report file
					List<ScheduledReportJob> jobs = await _schedulerService.GetQuartzJobsByGroupId(group.Id);
					if (jobs != null && jobs.Count > 0)
					{
						foreach (var job in jobs)
						{
							await _schedulerService.DeleteScheduledReportJob(job).ConfigureAwait(false);
						}
					}

					// Caches ids already found missing, so a group shared by several custom groups
					// is checked against the store only once.
					List<string> listOfDeletedParentGroupIds = new List<string>();
					List<DataModels.CustomGroupRecord> listOfGroupsContainingThisGroup = await _groupsData.GetCustomGroupRecordsUsingASpecificGroup(group.Id).ConfigureAwait(false);
					foreach (DataModels.CustomGroupRecord customGroup in listOfGroupsContainingThisGroup)
					{
						bool customGroupNowOnlyContainsDeletedGroups = true;
						// A custom group with one instrument or none keeps the flag true, so its
						// reports are removed. With several instruments, any other member that
						// still exists keeps them.
						if (customGroup.CustomInstruments.Count > 1)
						{
							foreach (DataModels.CustomInstrumentRecord parentGroup in customGroup.CustomInstruments)
							{
								if (parentGroup.GroupId != group.Id)
								{
									// Has it already been deleted or does it actually still exist
									bool parentGroupHasBeenDeleted = listOfDeletedParentGroupIds.Contains(parentGroup.GroupId);
									if (!parentGroupHasBeenDeleted)
									{
										parentGroupHasBeenDeleted = !await _groupsData.GroupExists(parentGroup.GroupId);
										// If it has been deleted add it to the list so that we don't try to recheck if it exists again with the next parent group of the same custom group
										if (parentGroupHasBeenDeleted)
										{
											listOfDeletedParentGroupIds.Add(parentGroup.GroupId);
										}
									}

									if (!parentGroupHasBeenDeleted)
									{
										customGroupNowOnlyContainsDeletedGroups = false;
										break;
									}
								}
							}
						}

						// Only the scheduled reports of the custom group are deleted here; the
						// custom group record itself is left.
						if (customGroupNowOnlyContainsDeletedGroups)
						{
							List<ScheduledReportJob> scheduledReportsOfCustomGroup = await _schedulerService.GetQuartzJobsByGroupId(customGroup.Id);
							if (scheduledReportsOfCustomGroup != null && scheduledReportsOfCustomGroup.Count > 0)
							{
								foreach (var job in scheduledReportsOfCustomGroup)
								{
									await _schedulerService.DeleteScheduledReportJob(job).ConfigureAwait(false);
								}
							}
						}
					}

					// The group and its segments are removed after the reports that reference it.
					await _elasticGroupData.DeleteGroup(group).ConfigureAwait(false);
					await _elasticGroupSampleData.DeleteSegments(group.Id);
					aGroupWasDeleted = true;
				}
				else
				{
					// get first group batch, continue if not found
					DateTime? firstSample = await FirstGroupSample(group.Id, d).ConfigureAwait(false);
					// The new start is the earliest remaining sample from the cutoff month on, or
					// d itself when no sample is found.
					if (firstSample.HasValue)
					{
						group.StartTime = firstSample.Value;
					}
					else
					{
						group.StartTime = d;
					}

					// Set group start search to d
					await _elasticGroupData.UpdateGroupStartDate(group).ConfigureAwait(false);

					// delete the segments
					await _elasticGroupSampleData.DeleteSegmentsBefore(group.Id, group.StartTime);

					// update the opc start variable value if it exist
					_opcUaService.SetRealtimeValue<Services.OpcUaModel.Nodes.InstrumentNode>(group.MacAddr, "Start", new Variant(group.StartTime));
				}

				// The flag is never reset, so once a group is deleted the OPC tree is refreshed
				// again on each later iteration.
				if (aGroupWasDeleted)
				{
					_opcUaService.UpdateOpcTree("DataAccess");
				}

				// Runs for every listed group, whether it was deleted or only had its start moved.
				await _elasticGroupData.DeleteDataFile(group, d).ConfigureAwait(false);
			}
		}
		
		/// <summary>
		/// Batches that start before d are trimmed. With d at 12:00, a batch from 10:00 to 14:00 is
		/// marked partially removed before 12:00, one from 08:00 to 11:00 is deleted, and one
		/// starting at 13:00 is untouched. A batch ending exactly at d is deleted.
		/// </summary>
		private async Task UpdateBatches(List<string> groupList, DateTime d)
		{
			foreach (string groupId in groupList)
			{
				// get batches
				ISearchResponse<DataModels.Batch> batches = await _elasticGroupData.BatchQueryForGroup(groupId).ConfigureAwait(false);
				if (batches.Hits.Count > 0)
				{
					foreach (IHit<DataModels.Batch> batch in batches.Hits)
					{
						DataModels.Batch batchUpd = batch.Source;
						if (batchUpd.StartTime < d)
						{
							if(batchUpd.EndTime > d)
							{
								// batch traverse the date keep the batch but first remove samples between batch start and d
								batchUpd.DataPartialyRemoved = true;
								batchUpd.DataPartialyRemovedBefore = d;
								await _elasticGroupData.UpdatePartialyRemovedBatch(batch.Id, batchUpd).ConfigureAwait(false);
							}
							else
							{
								// batch is before d, remove batch
								await _elasticGroupData.DeleteBatch(batch.Id, batchUpd).ConfigureAwait(false);
							}
						}
					}
				}
			}
		}

		private async Task<DateTime?> FirstGroupSample(string groupId, DateTime d)
		{
			List<DataModels.ElasticIndice> indexList = await _indexing.IndexList().ConfigureAwait(false);

			foreach (var index in indexList.Where(x => new DateTime(x.Year, x.Month, 1) >= new DateTime(d.Year, d.Month, 1)).OrderBy(x => new DateTime(x.Year, x.Month, 1)))
			{
				ISearchResponse<dynamic> response = await _elastic.SearchAsync<dynamic>(x => x
													.Index(index.Index)
													.Query(q => q
													.Bool(b => b
														.Must(must => must
															.Term(t => t.Field("groupId").Value(groupId)))))
													.Sort(s => s.Ascending("@timestamp"))
													.Take(1)).ConfigureAwait(false);

				if (response.Documents.Count >= 1)
				{
					dynamic jsonDynamic = JsonConvert.DeserializeObject<dynamic>(response.Documents.First().ToString());

					// dynamic field can not contains ".", so we need to do this
					return (DateTime)jsonDynamic["@timestamp"];
				}
			}

			return null;
		}

		/// <summary>
		/// Groups are filtered in two stages, first by user or view scope and then by the clean-up
		/// type's target. Any unlisted type yields an empty list, which All reports as nothing to
		/// remove.
		/// </summary>
		private async Task<List<string>> GetGrouplist(CleanUpJob job)
		{
			var groups = await _groups.GetGroups().ConfigureAwait(false);

			if (job.CleanUpType == CleanUpTypeEnum.AllData)
			{
				ReviewerUser user = await _userManager.FindByNameAsync(job.CreatedBy);
				// Users without the canmanageuserviews role are limited to groups with no site and
				// groups of their own sites.
				if (!await _userManager.IsInRoleAsync(user, "canmanageuserviews"))
				{
					// we need to filter group to avoid to remove data from other user base
					List<string> viewList = new List<string>();
					if (user.Sites != null)
					{
						viewList = user.Sites.Select(x => x.Id).ToList();
					}

					groups = groups.Where(x => String.IsNullOrEmpty(x.SiteId) || viewList.Contains(x.SiteId)).ToList();
				}
			}
			else
			if (job.CleanUpType == CleanUpTypeEnum.GroupView)
			{
				// remove data that belong to group linked to sitegroup
				groups = groups.Where(x => x.SiteId == job.CleanUpElementId).ToList();
			}
			else
			if (!String.IsNullOrEmpty(job.SelectedGroupViewId))
			{
				// remove only group in a specific group view
				groups = groups.Where(x => x.SiteId == job.SelectedGroupViewId).ToList();
			}
			else
			{
				// remove only in global view
				groups = groups.Where(x => String.IsNullOrEmpty(x.SiteId)).ToList();
			}

			List<string> groupList = new List<string>();
			// The target filter runs on the already scoped list, so a target outside the scope
			// gives an empty result.
			switch (job.CleanUpType)
			{
				case CleanUpTypeEnum.AllData:
					groupList = groups.Select(x => x.GroupId).ToList();
					break;
				case CleanUpTypeEnum.Group:
				case CleanUpTypeEnum.AllBatch:
					groupList = groups.Where(x => x.GroupId == job.GroupId).Select(x => x.GroupId).ToList();
					break;
				case CleanUpTypeEnum.Instrument:
					foreach (var grp in groups.Where(x => x.Instrument.MacAddress == job.InstrumentMAC))
						groupList.Add(grp.GroupId);
					break;
				case CleanUpTypeEnum.GroupView:
					foreach (var grp in groups.Where(x => x.SiteId == job.GroupViewId))
					{
						groupList.Add(grp.GroupId);
					}
					break;
				default:
					break;
			}

			return groupList;
		}

		private async Task StartJob(CleanUpJob job, IJobExecutionContext context, DateTimeOffset d)
		{
			// The job is saved with a Started entry before the clean-up, and UpdateJobHistory
			// later reads that entry for its dates.
			job.CurrentCleanUp = new CleanUpJobHistory
			{
				CleanUpJobStatus = QuartzJobStatusEnum.Started,
				StartDate = d.LocalDateTime,
				StartAtRealDate = context.ScheduledFireTimeUtc.Value.LocalDateTime
			};

			await _schedulerService.SaveQuartzJob(job).ConfigureAwait(false);
			// call the real clean up
			await All(job, d).ConfigureAwait(false);

			if (context.NextFireTimeUtc.HasValue)
			{
				Serilog.Log.Logger.Information("Next task execution scheduled at : " + context.NextFireTimeUtc.Value.LocalDateTime.ToString());
			}
			else
			{
				Serilog.Log.Logger.Information("Next task execution is not scheduled");
			}
		}

		private async Task UpdateJobHistory(CleanUpJob job, string log, long removedItem)
		{
			if (removedItem == 0)
			{
				// A run with no deletions and no log text is recorded as nothing to remove.
				log = string.IsNullOrEmpty(log) ?  _translation. Translate(TranslationKey.NothingToRemove): log;
			}

			CleanUpJobHistory jobHistory = new CleanUpJobHistory
			{
				JobUid = job.UId,
				Description = _jobDescription,

				StartDate = job.CurrentCleanUp.StartDate,
				StartAtRealDate = job.CurrentCleanUp.StartAtRealDate,
				EndDate = DateTime.Now,
				CleanUpJobStatus = QuartzJobStatusEnum.Finished,
				DeletedSamplecount = removedItem,
				Log = log
			};

			// This relies on CurrentCleanUp having been set by StartJob; it is cleared once the
			// run is recorded.
			job.LastJobExecution = job.CurrentCleanUp.StartDate;
			job.CurrentCleanUp = null;
			// The newest four entries are kept and this run is put first, so the history holds at
			// most five entries, newest first.
			job.LastFiveCleanUp = job.LastFiveCleanUp.OrderByDescending(x => x.StartDate).Take(4).ToList();
			job.LastFiveCleanUp.Insert(0, jobHistory);
			await _schedulerService.SaveQuartzJob(job).ConfigureAwait(false);

			// save task history
			await _schedulerService.SaveCleanUpJobHistory(jobHistory);

			// Add systemLog
			string sysLogText = _jobDescription + " : " + log;
			// The syslog entry always carries the result Success, followed by the job description
			// and log text.
			await AddUserLog(ElasticUserHistoryType.ExportApiRequest, "Success", sysLogText).ConfigureAwait(false);
		}

		/// <summary>
		/// Deletes every index that IndexList reports with no documents and returns one translated
		/// entry per index, naming it by year and month.
		/// </summary>
		public async Task<string> Clearindexes()
		{
			int result = 0;
			string log = string.Empty;

			List<DataModels.ElasticIndice> indices = await _indexing.IndexList().ConfigureAwait(false);
			foreach (DataModels.ElasticIndice indice in indices)
			{
				if (indice.DocCount == 0)
				{
					result++;
					_elastic.Indices.Delete(indice.Index);
					// The counter is incremented first, so this always holds and each entry, the
					// first included, starts with a space that separates it from the log text it
					// is appended to in All.
					if (result > 0)
					{
						log += " ";
					}

					log += _translation.Translate(TranslationKey.IndexRemoved)
											.Replace("%indexName%", $"{indice.Year}/{indice.Month}");
				}
			}

			return log;
		}

		public async Task AddUserLog(ElasticUserHistoryType type, string result, string description)
		{

			// Without a syslog service the entry is skipped and nothing is recorded.
			if (_syslogService != null)
			{
				await _syslogService
					.AddUserLog(null, null, type, result, description, _auditorAddonIsEnabled)
					.ConfigureAwait(false);
			}
		}
	}
}
