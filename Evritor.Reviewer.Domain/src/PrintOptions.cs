using Evritor.Reviewer.Domain.Enumerations;
using System.Collections.Generic;

namespace Evritor.Reviewer.Domain
{
    /// <summary>
    /// Holds one set of print and view settings, tied to a group id or flagged as the default. It
    /// covers what a print includes for the normal, circular and spreadsheet outputs, title parts,
    /// a message type filter, selected channels and hidden scales, page fitting and fixed scaling,
    /// chart size and grid lines, paper and printer, language, shift and history views, and default
    /// chart types. It is only data; no member checks that values agree.
    /// </summary>
    public class PrintOptions
    {
        public bool DefaultOption { get; set; }
        public string GroupId { get; set; } = null!;
        public string ChartTitle { get; set; } = null!;
        public bool BatchIdInTitle { get; set; }
        public bool InstrumentIdInTitle { get; set; }
        public bool GroupNameInTitle { get; set; }
        public bool PrintBatch { get; set; }
        public string UserFolder { get; set; } = null!;
        public bool IncludeChart { get; set; }
        public bool IncludeValues { get; set; }
        /// <summary>
        /// Each output has its own include flags and sample interval, so changing the normal one
        /// leaves the circular and spreadsheet ones untouched.
        /// </summary>
        public int ValuesTableSampleInterval { get; set; } 
        public bool IncludeChartCircular { get; set; }
        public bool IncludeValuesCircular { get; set; }
        public int ValuesTableSampleIntervalCircular { get; set; } 
        public bool IncludeValuesSpreadsheet { get; set; }
        public int ValuesTableSampleIntervalSpreadsheet { get; set; } 
        /// <summary>
        /// End-of-batch printing has its own sample intervals, separate from the values table
        /// intervals above.
        /// </summary>
        public int SampleIntervalForPrintEndOfBatch { get; set; }
        public int SampleIntervalForPrintEndOfBatchSpreadsheet { get; set; }
        public bool IncludeMessages { get; set; }
        public bool IncludeMessagesSpreadsheet { get; set; }
        public bool IncludeMessagesCircular { get; set; }
        public bool CircularChart { get; set; }
        public bool IncludeMessagesSeperately { get; set; }
        public bool IncludeCursorStats { get; set; }
        public bool IncludeCursorStatsCircular { get; set; }
        public List<MessageType> MessageTypes { get; set; } = null!;
        public List<string> SelectedChannels { get; set; } = null!;
        public List<string> HiddenScales { get; set; } = null!;
        public bool FitToPages { get; set; }
        /// <summary>
        /// Length and units travel as a pair; the units are a free string, not an enum.
        /// </summary>
        public int FitToPagesLength { get; set; }
        public string FitToPagesUnits { get; set; } = null!;
        public bool UseFixedScaling { get; set; }
        public int UseFixedScalingValue { get; set; }
        public string UseFixedScalingUnits { get; set; } = null!;
        /// <summary>
        /// Nullable, so an unset height or width is distinct from zero; each has its own unit
        /// string.
        /// </summary>
        public double? ChartHeight { get; set; }
        public string ChartHeightUnit { get; set; } = null!;
        public double? ChartWidth { get; set; }
        public string ChartWidthUnit { get; set; } = null!;
        /// <summary>
        /// Grid line counts are doubles, so fractional values are accepted as they stand.
        /// </summary>
        public double NumMajorGridLines { get; set; }
        public double NumMinorGridLines { get; set; }
        public PaperSize PaperSize { get; set; }
        public string PrinterName { get; set; } = null!;
        public string Language { get; set; } = null!;
        public bool IncludeAuditLog { get; set; }
        public bool UseCustomChartHistory { get; set; }
        public bool SpreadsheetUseCustomChartHistory { get; set; }
        public bool SpreadsheetOpenWithSampleInterval { get; set; }
        public int SpreadsheetInitialSampleInterval { get; set; }
        /// <summary>
        /// Each shift and history span is a value paired with a unit string.
        /// </summary>
        public int ChartShiftViewSlowValue { get; set; }
        public string ChartShiftViewSlowUnits { get; set; } = null!;
        public int ChartShiftViewFastValue { get; set; }
        public string ChartShiftViewFastUnits { get; set; } = null!;
        public int ChartDefaultHistoryViewValue { get; set; }
        public string ChartDefaultHistoryViewUnits { get; set; } = null!;
        public int SpreadsheetDefaultHistoryViewValue { get; set; }
        public string SpreadsheetDefaultHistoryViewUnits { get; set; } = null!;
        public ChartShiftButtonFunction ChartShiftButtonFunction { get; set; }

        /// <summary>
        /// A list of name and flag pairs rather than a dictionary, so duplicate names are allowed
        /// and order is kept.
        /// </summary>
        public List<KeyValuePair<string, bool>> PrintDetailSettings { get; set; } = null!;
        public string PrintImage { get; set; } = null!;
        public string DefaultChartTypeForGroup { get; set; } = null!;
        public string DefaultChartTypeForBatch { get; set; } = null!;
        public string DefaultChartTypeForPEOB { get; set; } = null!;
        /// <summary>
        /// Default circular chart length in whole hours.
        /// </summary>
        public int DefaultCircularChartHoursDuration { get; set; } 
        public bool DefaultCircularChartStartsFromBeginning { get; set; }


    }
}
