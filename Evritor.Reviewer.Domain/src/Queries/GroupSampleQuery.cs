/*
 * Parameters for fetching a group sample: the time window, chart type, point count and include
 * flags for values, messages, chart and extra points. It also lists channel, scale and
 * message-type filters, the starting row, the sample intervals and the cursor positions. It holds
 * no logic, and unset properties keep C# defaults.
 */
using System;
using System.Collections.Generic;
using Evritor.Reviewer.Domain.Enumerations;

namespace Evritor.Reviewer.Domain.Queries
{
    public class GroupSampleQuery
    {
        public string GroupId { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public string ChartType { get; set; }
        public int NumberOfPoints { get; set; }
        public bool IncludeExtraPoints { get; set; }
        public bool IncludeValues { get; set; }
        public bool IncludeMessages { get; set; }
        public bool IncludeChart { get; set; }
        /// <summary>
        /// Null unless the caller assigns a list, because nothing here initialises it.
        /// </summary>
        public List<string> IncludedChannels { get; set; }
        public List<string> HiddenScales { get; set; }
        public List<MessageType> IncludedMessageTypeIds { get; set; }
        public int FromRow { get; set; }
        public int SampleInterval { get; set; } // values will be sample interval, chart will be specific
        public int ValuesTableSampleInterval { get; set; }
        public DateTime SingleCursorPos { get; set; }
        public DateTime DualCursorPos { get; set; }
        public bool IsPrintTableQuery { get; set; }
        public bool ApplyPointProperties { get; set; }
    }
}
