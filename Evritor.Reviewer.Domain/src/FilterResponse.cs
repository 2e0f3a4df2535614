/*
 * Result of a filter query: a total count, the current page, matching groups, batches and
 * instruments, the earliest and latest batch, and selection state for one batch.
 */
using System.Collections.Generic;

namespace Evritor.Reviewer.Domain
{
    public class FilterResponse
    {
        public long TotalCount { get; set; }
        public List<Group> Groups { get; set; } = null!;
        public List<GroupBatch> Batches { get; set; } = null!;
        public List<InstrumentResponse> Instruments { get; set; } = null!;
        public GroupBatch EarliestBatch { get; set; } = null!;
        public GroupBatch LatestBatch { get; set; } = null!;
        public int CurrentPage { get; set; }
        public int SelectedCGBatchIndex { get; set; }
        public bool SelectedCGCannotPEOB { get; set; }
    }
}
