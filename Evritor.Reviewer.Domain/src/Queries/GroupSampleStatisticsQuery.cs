/*
 * Names a group, a time window and a sample interval for a statistics request, with no behaviour.
 */
using System;

namespace Evritor.Reviewer.Domain.Queries
{
    public class GroupSampleStatisticsQuery
    {
        public string GroupId { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public int SampleInterval { get; set; }
    }
}
