/*
 * Plain result holder: device and group identity, instrument name, an offset-aware time range,
 * status flags, the affected segment and issue text.
 */
using System;

namespace Evritor.Data
{
    public class Response
    {
        public string MacAddr { get; set; }
        public string GroupId { get; set; }
        public string GroupName { get; set; }
        public string InstrumentName { get; set; }
        public DateTimeOffset StartTime { get; set; }
        public DateTimeOffset EndTime { get; set; }
        public bool InstrumentNameChanged { get; set; }
        public bool FutureTime { get; set; }
        public bool Success { get; set; }

        public bool SegmentWasUpdated { get; set; }

        public string SegmentId { get; set; }
        /// <summary>
        /// Segment bounds are plain DateTime values, so unlike StartTime and EndTime they carry no
        /// offset.
        /// </summary>
        public DateTime SegmentStart { get; set; }
        public DateTime SegmentEnd { get; set; }

        public string IssueInfo { get; set; }
    }
}
