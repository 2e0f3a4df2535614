/*
 * Describes one stretch of a group's data: its start and end, its value ranges, normal and
 * alternative intervals, and segment and group ids.
 */
using System;
using System.Collections.Generic;
using Evritor.Reviewer.Domain.Channels;
using Newtonsoft.Json;

namespace Evritor.Reviewer.Domain.GroupSamples
{
    public class GroupSampleSegment
    {
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public List<GroupSampleValueRange> ValueRanges { get; set; }
        public int NormalInterval { get; set; }
        public int AlternativeInterval { get; set; }
        public string SegmentId { get; set; }
        public string GroupId { get; set; }
    }
}
