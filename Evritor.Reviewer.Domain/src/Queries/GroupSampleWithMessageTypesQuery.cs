/*
 * Parameters for a group sample request that filters messages by type names given as strings. It
 * also holds a point count, a channel list and include flags for values, chart, messages and extra
 * points.
 */
using System;
using System.Collections.Generic;

namespace Evritor.Reviewer.Domain.Queries
{
    public class GroupSampleWithMessageTypesQuery
    {
        public string GroupId { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public int NumberOfPoints { get; set; }
        public bool IncludeExtraPoints { get; set; }
        public bool IncludeValues { get; set; }
        public bool IncludeChart { get; set; }
        public bool IncludeMessages { get; set; }
        public List<string> IncludedChannels { get; set; }
        public List<string> MessageTypes { get; set; }
        public int SampleInterval { get; set; } // values will be sample interval, chart will be specific
    }
}
