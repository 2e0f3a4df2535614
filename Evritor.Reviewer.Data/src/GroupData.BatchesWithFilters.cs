using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evritor.Reviewer.Data.ElasticSearch.DataModels;
using Evritor.Reviewer.Data.ElasticSearch.Interfaces;
using Evritor.Reviewer.Data.Interfaces;
using Evritor.Reviewer.Domain;
using Evritor.Reviewer.Domain.Enumerations;
using Evritor.Reviewer.Domain.Queries;
using Batch = Evritor.Reviewer.Data.ElasticSearch.DataModels.Batch;

namespace Evritor.Reviewer.Data
{
    public partial class GroupData : IGroupData
    {
        public async Task<FilterResponse> GetBatchesWithFilters(ReviewerUser user, GroupDataRangeQuery query, bool usersCantSeeUnassignedViews)
        {
            // The same empty response is reused for every early return. It carries no batches and
            // no instrument list.
            var emptyResponse = new FilterResponse
            {
                TotalCount = 0,
                Groups = new List<Group>(),
                Instruments = new List<InstrumentResponse>(),
            };

            // Only groups this user may see at the site are returned, so every later filter can
            // only narrow that set.
            var groups = await GetGroupRecordsNoPointProps(user, query.SiteId, usersCantSeeUnassignedViews).ConfigureAwait(false);

            // Handle filters in Groups. All filters get done in ES except for the .groupname

            if (!groups.Any())
            {
                // No results so return zero values.
                return emptyResponse;
            }

            if (!string.IsNullOrEmpty(query.GroupId))
            {
                groups = groups.Where(x => x.Id == query.GroupId);
            }

            // get unique list of instruments pluse the groups associated with that and package up into a struct
            var instrumentList = groups.GroupBy(gr => new { gr.InstrumentName, gr.MacAddr }).Select(g =>
            {
                return new InstrumentResponse
                {
                    Name = g.Key.InstrumentName,
                    MacAddr = g.Key.MacAddr,
                    Groups = g.Select(x => new GroupResponse
                    {
                        GroupName = x.GroupName,
                    }).ToList(),
                   
                    GroupsWithChannels = g.Select(x => ConvertGroupBASIC(x)).ToList(),
                };
            }).ToList();

            // Controller will update the selected Instruments on first foray, and this will mesh in with
            // any new ones.
            if (query.Instruments != null)
            {
                if (query.Instruments.Any(x => x.Selected == true))
                {
                    var instrumentsSelected = query.Instruments.Where(x => x.Selected).Select(x => x.MacAddr);
                    // instrumentsSelected is lazy and is evaluated again for every group being
                    // tested.
                    groups = groups.Where(x => instrumentsSelected.Contains(x.MacAddr));
                }
            }

            // Need to filter down on groups. If we don't do this, we end up with all the groups of one instrument against all the
            // batches of another.
            if (query.Instruments != null)
            {
                // Group selection narrows further after instrument selection, and it applies only
                // when at least one group is ticked anywhere.
                if (query.Instruments.Any(x => x.Groups.Any(y => y.Selected == true)))
                {
                    // Selected group names are paired with their own instrument's MAC address, so
                    // a name shared by two instruments only matches the one it was ticked under.
                    var groupsSelected = query.Instruments.SelectMany(x => x.Groups.Where(y => y.Selected).Select(z => new
                    {
                        MacAddr = x.MacAddr,
                        GroupName = z.GroupName
                    }));

                    groups = groups.Where(x => groupsSelected.Any(y => y.MacAddr == x.MacAddr && y.GroupName == x.GroupName));
                } 
            }

            // Simple check.
            if (!groups.Any())
            {
                return emptyResponse;
            }

            // Only the IDs of the groups left after the filters above are sent, so batches from
            // groups that were filtered out are never fetched.
            var batches = await _elasticGroupData.BatchQueryWithFilter(query.Start, query.End, query.QuickSearch, groups.Select(x => x.Id), query.Statuses, query.StatusUser, query.FullTextFilter).ConfigureAwait(false);

            // Returning here also keeps the earliest and latest placeholders from reaching the
            // response.
            if (!batches.Any())
            {
                return emptyResponse;
            }

            Batch earliestBatch = new Batch("", DateTime.MinValue, DateTime.MinValue, "", "");
            Batch latestBatch = new Batch("", DateTime.MinValue, DateTime.MinValue, "", "");

            // Any sort order not listed here leaves the batch list in its returned order and
            // earliest and latest at the DateTime.MinValue placeholders.
            List<Batch> pageBatches;
            switch (query.CardSortOrder)
            {
                case CardSortOrder.StartBatchAsc:
                    batches = batches.OrderBy(b => b.StartTime).ToList();
                    earliestBatch = batches.FirstOrDefault();
                    latestBatch = batches.LastOrDefault();
                    break;

                case CardSortOrder.StartBatchDsc:
                    batches = batches.OrderByDescending(b => b.StartTime).ToList();
                    earliestBatch = batches.LastOrDefault();
                    latestBatch = batches.FirstOrDefault();
                    break;

                case CardSortOrder.EndBatchAsc:
                    batches = batches.OrderBy(b => b.EndTime).ToList();
                    earliestBatch = batches.FirstOrDefault();
                    latestBatch = batches.LastOrDefault();
                    break;

                case CardSortOrder.EndBatchDsc:
                    batches = batches.OrderByDescending(b => b.EndTime).ToList();
                    earliestBatch = batches.LastOrDefault();
                    latestBatch = batches.FirstOrDefault();
                    break;

                // Earliest and latest always come from start-time order, even when the page itself
                // is sorted by name, so the date range does not depend on the name sort.
                case CardSortOrder.BatchName:
                    batches = batches.OrderBy(b => b.StartTime).ToList();
                    earliestBatch = batches.FirstOrDefault();
                    latestBatch = batches.LastOrDefault();

                    batches = batches.OrderBy(b => b.BatchName).ToList();
                    break;
                case CardSortOrder.BatchNameDsc:
                    batches = batches.OrderBy(b => b.StartTime).ToList();
                    earliestBatch = batches.FirstOrDefault();
                    latestBatch = batches.LastOrDefault();

                    batches = batches.OrderByDescending(b => b.BatchName).ToList();
                    break;
            }

            // Default to the current page
            var page = query.CurrentPage;

            // findIndex returns -1 if not found.
            var indexOfMatchingBatch = 0;
            // A named batch overrides CurrentPage with the page that holds it, so the caller lands
            // where that batch is shown.
            if (query.BatchId != null && query.BatchId != string.Empty)
            {
                indexOfMatchingBatch = batches.ToList().FindIndex(r => r.Id == query.BatchId);

                //  Page 1 has items 0–99
                //  Page 2 has items 100-199
                //  Page 3 has items 200-299

                // Index 0–99 = Page 1 : the index divided by the pagesize is always 0 for that range of values
                // However we want page 1, so we add 1 to that.

                // Then for page 2
                // Index 100-199 = Page 2 : Divide by 100 (pagesize) we get 1 for the range of values (100-199)
                // and then add 1 to get page 2.

                page = (1 + indexOfMatchingBatch / query.PageSize);
            }

            // Pages are 1-based. Page 2 with PageSize 100 skips 100 and takes the next 100.
            pageBatches = batches
                .Skip(query.PageSize * (page - 1))
                .Take(query.PageSize)
                .ToList();

            return new FilterResponse
            {
                TotalCount = batches.Count(),
                Batches = await ConvertBatchesWithAnnotations(pageBatches).ConfigureAwait(false),
                Instruments = instrumentList,
                EarliestBatch = new GroupBatch
                {
                    BatchStart = earliestBatch.StartTime
                },
                LatestBatch = new GroupBatch
                {
                    BatchEnd = latestBatch.EndTime
                },
                CurrentPage = page,
                SelectedCGBatchIndex = indexOfMatchingBatch,
            };
        }
    }
}
