/*
 * Adds the settings a scheduled report needs on top of the shared export settings. These are the
 * report configuration, a header image, paging and chart sizes, grid and vertical range, channel
 * splitting, page fitting and fixed scaling, and an aggregation override. No property here
 * computes a value.
 */
using Evritor.Reviewer.Domain.Enumerations;

namespace Evritor.Reviewer.Domain.Exports
{
    public class ScheduledReportDefinition : ExportDefinition
    {
        public ScheduledReport ReportConfig { get; set; }
        public string HeaderImage {get; set;}

       
        public PaperSize PaperSize { get; set; }
        public int MaxDataColumnsPerPage { get; set; }
        public int AverageMessageCharactersPerLine { get; set; }
        public bool IncludeMessagesInTable { get; set; }
        public double MaximumRowsPerPage { get; set; }
        public string PrintAuthorisingUser { get; set; }
        /// <summary>
        /// Content size is stored here, not computed from PaperSize, so the caller must fill in
        /// ContentWidth, ContentHeight, ChartWidth and ChartHeight.
        /// </summary>
        public int ContentWidth { get; set; }
        public int ContentHeight { get; set; }
        public int ChartWidth { get; set; }
        public int ChartHeight { get; set; }
        public double NumMajorGridLines { get; set; }
        public double NumMinorGridLines { get; set; }
        public double VerticalStart { get; set; }
        public double VerticalEnd { get; set; }
        public bool SplitChannels { get; set; }
        public bool FitToPages { get; set; }
        public int FitToPagesLength { get; set; }
        public string FitToPagesUnits { get; set; }
        public bool UseFixedScaling { get; set; }
        public int UseFixedScalingValue { get; set; }
        public string SampleIntervalAggregationOverRide { get; set; }
        public bool IncludeValues { get; set; }
        public bool ShowDateAsText { get; set; }
    }
}
