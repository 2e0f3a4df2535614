/*
 * Answers paged batch-list requests for the batch selector, either for a custom group whose
 * instruments point at ordinary groups, or for one ordinary group. Both paths load the group
 * records for the user and site and narrow them. They then query the batch store with the
 * request's time range, search text, statuses and full-text filter, sort in memory, record the
 * earliest and latest batch, and cut out one page. When a batch id is given, the page is
 * recomputed so that it contains that batch. The custom-group path also folds together same-named
 * batches from one instrument that arrive through several groups.
 */
namespace Evritor.Reviewer.Data;

using Evritor.Reviewer.Common;
using Evritor.Reviewer.Domain;
using Evritor.Reviewer.Domain.Enumerations;
using Evritor.Reviewer.Domain.Queries;
using ElasticSearch;
using ElasticSearchModels = ElasticSearch.DataModels;
using NextGen.LicenseManager.Api;
using Nest;
using System.Security;
using Interfaces;
using Microsoft.Extensions.Configuration;
public partial class GroupData : IGroupData
{
    /// <summary>
    /// Builds the page from the groups named by the custom group's instruments; the custom group
    /// also supplies BatchScope for SelectedCGCannotPEOB and is passed on to
    /// ConvertBatchesForCustomGroup.
    /// </summary>
    public async Task<FilterResponse> GetBatchesWithFiltersForCustomGroup(
        ReviewerUser user,
        GroupDataRangeQuery query,
        bool usersCantSeeUnassignedViews)
    {
        var emptyResponse = new FilterResponse
        {
            TotalCount = 0,
            Groups = new List<Group>(),
            Instruments = new List<InstrumentResponse>()
        };

        var groups =
            await this.GetGroupRecordsNoPointProps(user, query.SiteId, usersCantSeeUnassignedViews).ConfigureAwait(false);

        if (!groups.Any())
        {
            return emptyResponse;
        }

        var customGroup = await this._elasticGroupData.GetCustomGroup(query.GroupId).ConfigureAwait(false);

        // A missing custom group, or one with no instruments, ends the request before any batch
        // query runs.
        if (customGroup is null || !customGroup.CustomInstruments.Any())
        {
            return emptyResponse;
        }

        // Duplicate group ids here are harmless, since the list is only used through Contains.
        var customInstrumentGroupIdsList = customGroup.CustomInstruments.Select(ci => ci.GroupId).ToList();

        // The narrowing runs only when a GroupId is sent; with an empty GroupId, all groups loaded
        // above stay in play.
        if (!string.IsNullOrEmpty(query.GroupId))
        {
            groups = groups.Where(g => customInstrumentGroupIdsList.Contains(g.Id));
        }

        if (!groups.Any())
        {
            return emptyResponse;
        }

        // The store is asked once, with every remaining group id; the result is reassigned below
        // as it is sorted and merged.
        var batches = await this._elasticGroupData.BatchQueryWithFilter(
            query.Start,
            query.End,
            query.QuickSearch,
            groups.Select(x => x.Id),
            query.Statuses,
            query.StatusUser,
            query.FullTextFilter).ConfigureAwait(false);

        if (!batches.Any())
        {
            return emptyResponse;
        }

        // Looked up by Id before sorting and merging, so it still names the original record even
        // if merging later folds it into an earlier entry.
        var selectedBatch = batches.Where(r => r.Id == query.BatchId).FirstOrDefault();

        // Placeholders with default DateTime values: if CardSortOrder matches no case below, they
        // stay, the response reports DateTime.MinValue as both earliest start and latest end, and
        // batches keep the store's order.
        var earliestBatch = new ElasticSearchModels.Batch("", new DateTime(), new DateTime(), "", "");
        var latestBatch = new ElasticSearchModels.Batch("", new DateTime(), new DateTime(), "", "");

        // Earliest and latest follow the sort key: for descending orders they are the last and
        // first items. For end-time orders, earliestBatch is the one with the earliest end, yet
        // its StartTime is what gets reported.
        switch (query.CardSortOrder)
        {
            case CardSortOrder.StartTimeAscending:
                batches = batches.OrderBy(b => b.StartTime).ToList();
                earliestBatch = batches.FirstOrDefault();
                latestBatch = batches.LastOrDefault();
                break;
            case CardSortOrder.StartTimeDescending:
                batches = batches.OrderByDescending(b => b.StartTime).ToList();
                earliestBatch = batches.LastOrDefault();
                latestBatch = batches.FirstOrDefault();
                break;
            case CardSortOrder.EndTimeAscending:
                batches = batches.OrderBy(b => b.EndTime).ToList();
                earliestBatch = batches.FirstOrDefault();
                latestBatch = batches.LastOrDefault();
                break;
            case CardSortOrder.EndTimeDescending:
                batches = batches.OrderByDescending(b => b.EndTime).ToList();
                earliestBatch = batches.LastOrDefault();
                latestBatch = batches.FirstOrDefault();
                break;
            // The start-time pass fixes earliest and latest. The name sort that follows is stable,
            // so batches sharing a name stay in start-time order, and copies with equal name and
            // start end up next to each other for the merge below.
            case CardSortOrder.BatchStartAndName:
                batches = batches.OrderBy(b => b.StartTime).ToList();
                earliestBatch = batches.FirstOrDefault();
                latestBatch = batches.LastOrDefault();
                batches = batches.OrderBy(b => b.BatchName).ToList();
                break;
            case CardSortOrder.BatchStartAndNameDescending:
                batches = batches.OrderBy(b => b.StartTime).ToList();
                earliestBatch = batches.FirstOrDefault();
                latestBatch = batches.LastOrDefault();
                batches = batches.OrderByDescending(b => b.BatchName).ToList();
                break;
        }

        // Counts distinct group ids among the returned batches.
        var groupsInBatchSet = batches.GroupBy(b => b.GroupId).ToList();
        var singleSourceGroup = groupsInBatchSet.Count == 1;

        // Check there is only one source for this set of batches.
        var instrumentsInBatchSet = batches.GroupBy(b => new { b.InstrumentName, b.MacAddr }).ToList();
        // Instrument identity is the pair of InstrumentName and MacAddr, so one name on two MAC
        // addresses counts as two sources.
        var singleSourceInstrument = instrumentsInBatchSet.Count == 1;

        // One instrument reached through several groups yields a copy of each batch per group;
        // consecutive copies with the same name and start time are folded into one entry.
        if (singleSourceInstrument && !singleSourceGroup)
        {
            var mergedBatches = new List<ElasticSearchModels.Batch>();
            ElasticSearchModels.Batch previousBatch = null;
            foreach (var batch in batches)
            {
                // Only neighbours are compared, so copies separated by another batch in the
                // current sort order stay separate.
                if (previousBatch is null ||
                    previousBatch.BatchName != batch.BatchName ||
                    previousBatch.StartTime != batch.StartTime)
                {
                    mergedBatches.Add(batch);
                }
                else
                {
                    // Mutates the kept batch: the copy's statuses are appended to it and its
                    // EndTime grows to the later end. For example, copies 08:00–09:00 and
                    // 08:00–09:30 become one 08:00–09:30 entry carrying both status lists.
                    mergedBatches[mergedBatches.Count - 1].BatchStatuses.AddRange(batch.BatchStatuses);

                    if (batch.EndTime > mergedBatches[mergedBatches.Count - 1].EndTime)
                    {
                        mergedBatches[mergedBatches.Count - 1].EndTime = batch.EndTime;
                    }
                }

                previousBatch = batch;
            }

            batches = mergedBatches;
        }

        if (!batches.Any())
        {
            return emptyResponse;
        }

        int currentPage = query.CurrentPage;
        int indexOfMatchingBatch = 0;
        // if plotting batches on the batch selector is required,
        // find if the matched batch is within the currentPage,
        // if not, get the batch set and find the page number
        if (query.BatchId != null && query.BatchId != string.Empty)
        {
            // A found selected batch is located by name and times rather than by Id, since the
            // entry that stands for it after merging may be another record with the same name and
            // start.
            if (selectedBatch is not null)
            {
                // FindIndex returns -1 when no entry matches all three values.
                indexOfMatchingBatch =
                batches.ToList().Select(batch => batch.BatchName == selectedBatch.BatchName &&
                batch.StartTime == selectedBatch.StartTime && batch.EndTime == selectedBatch.EndTime).ToList().FindIndex(r => r.Equals(true));
            }
            else
            {
                // A null selectedBatch means the Id was absent before merging, so this yields -1.
                indexOfMatchingBatch = batches.ToList().FindIndex(r => r.Id == query.BatchId);
            }
            // Converts the zero-based index to a one-based page: index 23 with PageSize 10 gives
            // page 3, and -1 gives page 1 because integer division truncates toward zero. A
            // PageSize of 0 throws DivideByZeroException.
            currentPage = 1 + (indexOfMatchingBatch / query.PageSize);
        }

        // Page 1 skips nothing; a page past the end yields an empty list while TotalCount still
        // reports the full post-merge count.
        var paginatedResult = batches.Skip(query.PageSize * (currentPage - 1)).Take(query.PageSize).ToList();

        // SelectedCGCannotPEOB is true when the batches come from more than one instrument, or
        // from several groups while the custom group's BatchScope is not BATCH.
        var response = new FilterResponse
        {
            TotalCount = batches.Count(),
            Batches = await this.ConvertBatchesForCustomGroup(paginatedResult.ToList(), customGroup).ConfigureAwait(false),
            Instruments = new List<InstrumentResponse>(),
            EarliestBatch = new GroupBatch { BatchStart = earliestBatch.StartTime },
            LatestBatch = new GroupBatch { BatchEnd = latestBatch.EndTime },
            CurrentPage = currentPage,
            SelectedCGCannotPEOB = !singleSourceInstrument || (!singleSourceGroup && !(customGroup.BatchScope == BatchScope.BATCH)),
        };

        if (selectedBatch is not null)
        {
            // Gives the position within the current page, matched by Id; it is -1 when the
            // selected record was folded into another entry or sits on another page, and stays
            // unset when no selected batch was found.
            response.SelectedCGBatchIndex = paginatedResult.FindIndex(r => r.Id == selectedBatch.Id);
        }

        return response;
    }

    /// <summary>
    /// Runs the same pipeline for one ordinary group, without the merge step.
    /// </summary>
    public async Task<FilterResponse> GetBatchesForGroup(
        ReviewerUser user,
        GroupDataRangeQuery query,
        bool usersCantSeeUnassignedViews)
    {
        // Unlike the custom-group variant, Instruments stays unset here and in the full response.
        var emptyResponse = new FilterResponse
        {
            TotalCount = 0,
            Groups = new List<Group>()
        };

        var groups = await this.GetGroupRecordsNoPointProps(user, query.SiteId, usersCantSeeUnassignedViews).ConfigureAwait(false);

        if (!groups.Any())
        {
            return emptyResponse;
        }

        // Without a GroupId, batches from all groups returned for the user and site are queried.
        if (!string.IsNullOrEmpty(query.GroupId))
        {
            groups = groups.Where(x => x.Id == query.GroupId);
        }

        if (!groups.Any())
        {
            return emptyResponse;
        }

        var batches = await this._elasticGroupData.BatchQueryWithFilter(
            query.Start,
            query.End,
            query.QuickSearch,
            groups.Select(x => x.Id),
            query.Statuses,
            query.StatusUser,
            query.FullTextFilter).ConfigureAwait(false);

        if (!batches.Any())
        {
            return emptyResponse;
        }

        // Uses the same placeholders and sort cases as the custom-group method, with the same
        // fallback for an unmatched order.
        var earliestBatch = new ElasticSearchModels.Batch("", new DateTime(), new DateTime(), "", "");
        var latestBatch = new ElasticSearchModels.Batch("", new DateTime(), new DateTime(), "", "");

        switch (query.CardSortOrder)
        {
            case CardSortOrder.StartTimeAscending:
                batches = batches.OrderBy(b => b.StartTime).ToList();
                earliestBatch = batches.FirstOrDefault();
                latestBatch = batches.LastOrDefault();
                break;
            case CardSortOrder.StartTimeDescending:
                batches = batches.OrderByDescending(b => b.StartTime).ToList();
                earliestBatch = batches.LastOrDefault();
                latestBatch = batches.FirstOrDefault();
                break;
            case CardSortOrder.EndTimeAscending:
                batches = batches.OrderBy(b => b.EndTime).ToList();
                earliestBatch = batches.FirstOrDefault();
                latestBatch = batches.LastOrDefault();
                break;
            case CardSortOrder.EndTimeDescending:
                batches = batches.OrderByDescending(b => b.EndTime).ToList();
                earliestBatch = batches.LastOrDefault();
                latestBatch = batches.FirstOrDefault();
                break;
            case CardSortOrder.BatchStartAndName:
                batches = batches.OrderBy(b => b.StartTime).ToList();
                earliestBatch = batches.FirstOrDefault();
                latestBatch = batches.LastOrDefault();
                batches = batches.OrderBy(b => b.BatchName).ToList();
                break;
            case CardSortOrder.BatchStartAndNameDescending:
                batches = batches.OrderBy(b => b.StartTime).ToList();
                earliestBatch = batches.FirstOrDefault();
                latestBatch = batches.LastOrDefault();
                batches = batches.OrderByDescending(b => b.BatchName).ToList();
                break;
        }

        int currentPage = query.CurrentPage;
        int indexOfMatchingBatch = 0;
        // if plotting batches on the batch selector is required,
        // find if the matched batch is within the currentPage,
        // if not, get the batch set and find the page number
        if (query.BatchId != null && query.BatchId != string.Empty)
        {
            // Gives the index into the full sorted list; it is -1 when the Id is not among the
            // batches, which leads to page 1 below.
            indexOfMatchingBatch = batches.ToList().FindIndex(r => r.Id == query.BatchId);
            currentPage = 1 + (indexOfMatchingBatch / query.PageSize);
        }

        var paginatedResult = batches.Skip(query.PageSize * (currentPage - 1)).Take(query.PageSize).ToList();

        // SelectedCGBatchIndex here carries the full-list index, not a position within the page,
        // and is 0 when no BatchId was sent.
        var response = new FilterResponse
        {
            TotalCount = batches.Count(),
            Batches = await this.ConvertBatchesWithAnnotations(paginatedResult.ToList()).ConfigureAwait(false),
            EarliestBatch = new GroupBatch { BatchStart = earliestBatch.StartTime },
            LatestBatch = new GroupBatch { BatchEnd = latestBatch.EndTime },
            CurrentPage = currentPage,
            SelectedCGBatchIndex = indexOfMatchingBatch,
        };

        return response;
    }
}
