/*
 * Settable parameters for printing a group's data: the time window, chart type, vertical range,
 * user, language, sample interval and print options. It also holds cursor positions and a point
 * count for table printing.
 */
using System;

namespace Evritor.Reviewer.Domain.Queries
{
    public class GroupSamplePrintQuery
    {
        public string GroupId { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public string ChartType { get; set; }
        public double VerticalStart { get; set; }
        public double VerticalEnd { get; set; }
        public string UserName { get; set; }
        public string Language { get; set; }
        public int SampleInterval { get; set; }
        /// <summary>
        /// Nullable, so a request can leave it unset, unlike SampleInterval, which defaults to
        /// zero.
        /// </summary>
        public int? OriginalRequestedSampleInterval { get; set; }

        public PrintOptions Options { get; set; }

        // For Print Table
        public DateTime SingleCursorPos { get; set; }
        public DateTime DualCursorPos { get; set; }
        public int NumberOfPoints { get; set; }
        public bool IsPrintTableQuery { get; set; }
    }
}
