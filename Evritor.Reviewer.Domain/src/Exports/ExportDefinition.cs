/*
 * Holds the settings that ChartExportDefinition, LogReportDefinition and ScheduledReportDefinition
 * inherit: the sample, the start and end of the time window, header and message flags, language,
 * delimiter, sample interval and two cursor positions.
 */
using Evritor.Reviewer.Domain.GroupSamples;
using System;

namespace Evritor.Reviewer.Domain.Exports
{
    public class ExportDefinition
    {
       
        public GroupSample Sample { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public bool IncludeHeaders { get; set; }
        public bool IncludeMessages { get; set; }
        public string Language { get; set; }
        public bool UseDateTimeStringFormat { get; set; }
        public string Delimiter { get; set; }
        public int SampleInterval { get; set; }
        public DateTime SingleCursorPos { get; set; }
        public DateTime DualCursorPos { get; set; }
    }
}
