/*
 * Extends the shared export settings with everything a chart export needs. This covers the chart
 * and its title, the values table and how it is sampled, messages, the audit log, cursor
 * statistics, page fitting, fixed scaling, grid lines and the vertical range. Only ContentWidth
 * and ContentHeight compute anything. They map PaperSize to fixed numbers that differ from those
 * in ChannelListExportDefinition, so the two sets must not be swapped. Any paper size not listed
 * in the switches falls back to the A4 values.
 */
using Evritor.Reviewer.Domain.Channels;
using Evritor.Reviewer.Domain.Enumerations;
using Evritor.Reviewer.Domain.GroupSamples;
using System.Collections.Generic;

namespace Evritor.Reviewer.Domain.Exports
{
    public class ChartExportDefinition : ExportDefinition
    {
       
        /// <summary>
        /// This sample is separate from the inherited Sample property, so the values table can come
        /// from different data than the chart.
        /// </summary>
        public GroupSample SampleForTableOfValues { get; set; }
        public string HeaderImage { get; set; }
        public bool IncludeChart { get; set; }
        public bool CircularChart { get; set; }
        public string ChartType { get; set; }
        public bool IncludeMessagesInTable { get; set; }
        public bool IncludeValuesInTable {get; set; }
        public int ValuesTableSampleInterval { get; set; }
        public int SampleIntervalForPrintEndOfBatch { get; set; }
        public int SampleIntervalForPrintEndOfBatchSpreadsheet { get; set; }
        public bool CanRenderValuesTableAtRequestedSampleInterval { get; set; }
        public bool IncludeAuditLog { get; set; }
        public bool IncludeCursorStats { get; set; }
        public bool IncludeCursorStatsCircular { get; set; }
        public PaperSize PaperSize { get; set; }
        public string ChartTitle { get; set; }
        public string ChartSubTitle { get; set; }
        public Group Group { get; set; }
        public int MaxDataColumnsPerPage { get; set; }
        public int AverageMessageCharactersPerLine { get; set; }
        public double MaximumRowsPerPage { get; set; }
        public int ChartWidth { get; set; }
        public int ChartHeight { get; set; }
        public bool FitToPages { get; set; }
        public int FitToPagesLength { get; set; }
        public string FitToPagesUnits { get; set; }
        public bool UseFixedScaling { get; set; }
        public int UseFixedScalingValue { get; set; }
        public string UseFixedScalingUnits { get; set; }
        public double NumMajorGridLines { get; set; }
        public double NumMinorGridLines { get; set; }
        public double VerticalStart { get; set; }
        public double VerticalEnd { get; set; }
        /// <summary>
        /// Nullable, so "no value" stays distinct from an interval of zero.
        /// </summary>
        public int? OriginalRequestedSampleInterval { get; set; }
        public string PrintAuthorisingUser { get; set; }
        public string BatchName { get; set; }
        /// <summary>
        /// An ordered list of name-and-flag pairs rather than a dictionary, so duplicate names and
        /// their order are kept.
        /// </summary>
        public List<KeyValuePair<string, bool>> PrintDetailSettings { get; set; }
        public GroupSampleStatistics Statistics { get; set; }

        /// <summary>
        /// For example, A3 gives 415, Letter gives 279, and Tabloid gives the same 310 as A4.
        /// </summary>
        public int ContentWidth
        {
            get
            {
                return PaperSize switch
                {
                    PaperSize.A4 => 310,
                    PaperSize.A3 => 415,
                    PaperSize.Letter => 279,
                    PaperSize.Tabloid => 310,
                    PaperSize.Ledger => 400,
                    _ => 310,
                };
            }
        }

        /// <summary>
        /// For example, Ledger gives 221, and Tabloid or any unlisted size gives 190.
        /// </summary>
        public int ContentHeight
        {
            get
            {
                return PaperSize switch
                {
                    PaperSize.A4 => 190,
                    PaperSize.A3 => 239,
                    PaperSize.Letter => 195,
                    PaperSize.Tabloid => 190,
                    PaperSize.Ledger => 221,
                    _ => 190,
                };
            }
        }
    }
}
