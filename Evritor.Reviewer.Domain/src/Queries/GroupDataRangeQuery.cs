/*
 * Carries the filters and paging for a date-range query over a group's data. These cover the
 * window, group and site, search text and full-text filter, page size and number, statuses, sort
 * order, and flags for including instruments. IsCustomGroup decides whether GroupId has the form
 * of a Guid.
 */
using System;
using System.Collections.Generic;
using Evritor.Reviewer.Domain.Enumerations;
using System.Text.RegularExpressions;

namespace Evritor.Reviewer.Domain.Queries
{
    public class GroupDataRangeQuery
    {
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public string GroupId { get; set; }
        public string QuickSearch { get; set; }
        public string SiteId { get; set; }
        public int PageSize { get; set; }
        public int CurrentPage { get; set; }
        public bool GetInstruments { get; set; }
        public bool GetInstrumentsWithChannels { get; set; }
        public List<InstrumentResponse> Instruments { get; set; }
        public List<BatchStatusType> Statuses { get; set; }
        public FullTextFilter FullTextFilter { get; set; }
        public CardSortOrder CardSortOrder { get; set; }
        public string StatusUser { get; set; }
        public bool CustomGroupBatchesView { get; set; } = false;
        public string BatchId { get; set; }

        public bool IsCustomGroup()
        {
            // Matches hex digits grouped 8-4-4-4-12, with optional braces checked independently of
            // each other. A null GroupId makes IsMatch throw.
            Regex guidRegex = new Regex("^[{]?[0-9a-fA-F]{8}-([0-9a-fA-F]{4}-){3}[0-9a-fA-F]{12}[}]?$");
            return guidRegex.IsMatch(GroupId);
        }
    }
}
