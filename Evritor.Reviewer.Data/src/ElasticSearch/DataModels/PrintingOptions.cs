using Evritor.Reviewer.Common.EsMigration;
using Evritor.Reviewer.Domain.Enumerations;
using Nest;

namespace Evritor.Reviewer.Data.ElasticSearch.DataModels
{
    /// <summary>
    /// The print settings of one group ("Default" for the settings every other group starts from),
    /// as stored in the metadata index.
    /// </summary>
    public class PrintingOptions : BaseRecord
    {
        [Date(Name = "@timestamp")]
        public DateTime TimeStamp { get; set; }

        /// <summary>
        /// Keyword mapping, so a term query on the group id matches only the exact id.
        /// </summary>
        [Keyword]
        public string GroupId { get; set; }

        /// <summary>
        /// The group's own header image, base64-encoded; empty when it uses the shared one.
        /// </summary>
        public string PrintImage { get; set; }

        /// <summary>
        /// Which details a print shows, by feature name.
        /// </summary>
        public List<KeyValuePair<string, bool>> PrintDetailFeatures { get; set; }

        /// <summary>
        /// The remaining settings, as PrintOptions names them.
        /// </summary>
        public bool DefaultOption { get; set; }
        public string ChartTitle { get; set; }
        public bool BatchIdInTitle { get; set; }
        public bool InstrumentIdInTitle { get; set; }
        public bool GroupNameInTitle { get; set; }
        public bool PrintBatch { get; set; }
        public string UserFolder { get; set; }
        public bool IncludeChart { get; set; }
        public bool IncludeValues { get; set; }
        public int ValuesTableSampleInterval { get; set; }
        public bool IncludeChartCircular { get; set; }
        public bool IncludeValuesCircular { get; set; }
        public int ValuesTableSampleIntervalCircular { get; set; }
        public bool IncludeValuesSpreadsheet { get; set; }
        public int ValuesTableSampleIntervalSpreadsheet { get; set; }
        public int SampleIntervalForPrintEndOfBatch { get; set; }
        public int SampleIntervalForPrintEndOfBatchSpreadsheet { get; set; }
        public bool IncludeMessages { get; set; }
        public bool IncludeMessagesSpreadsheet { get; set; }
        public bool IncludeMessagesCircular { get; set; }
        public bool CircularChart { get; set; }
        /// <summary>
        /// The stored field name follows the property name, spelling included. Renaming it would
        /// leave this setting unread in documents already stored.
        /// </summary>
        public bool IncludeMessagesSeperately { get; set; }
        public bool IncludeCursorStats { get; set; }
        public bool IncludeCursorStatsCircular { get; set; }
        public List<MessageType> MessageTypes { get; set; }
        public List<string> SelectedChannels { get; set; }
        public List<string> HiddenScales { get; set; }
        public bool FitToPages { get; set; }
        /// <summary>
        /// Read with FitToPagesUnits. The same value-and-units pairing holds for fixed scaling,
        /// chart height and width, shift view and history view.
        /// </summary>
        public int FitToPagesLength { get; set; }
        public string FitToPagesUnits { get; set; }
        public bool UseFixedScaling { get; set; }
        public int UseFixedScalingValue { get; set; }
        public string UseFixedScalingUnits { get; set; }
        /// <summary>
        /// Nullable, so "no height set" stays apart from a height of zero; ChartWidth works the
        /// same way.
        /// </summary>
        public double? ChartHeight { get; set; }
        public string ChartHeightUnit { get; set; }
        public double? ChartWidth { get; set; }
        public string ChartWidthUnit { get; set; }
        public double NumMajorGridLines { get; set; }
        public double NumMinorGridLines { get; set; }
        public PaperSize PaperSize { get; set; }
        public string PrinterName { get; set; }
        public string Language { get; set; }
        public bool IncludeAuditLog { get; set; }
        public bool UseCustomChartHistory { get; set; }
        public bool SpreadsheetUseCustomChartHistory { get; set; }
        public bool SpreadsheetOpenWithSampleInterval { get; set; }
        public int SpreadsheetInitialSampleInterval { get; set; }
        public int ChartShiftViewSlowValue { get; set; }
        public string ChartShiftViewSlowUnits { get; set; }
        public int ChartShiftViewFastValue { get; set; }
        public string ChartShiftViewFastUnits { get; set; }
        public int ChartDefaultHistoryViewValue { get; set; }
        public string ChartDefaultHistoryViewUnits { get; set; }
        public int SpreadsheetDefaultHistoryViewValue { get; set; }
        public string SpreadsheetDefaultHistoryViewUnits { get; set; }
        public ChartShiftButtonFunction ChartShiftButtonFunction { get; set; }
        public string DefaultChartTypeForGroup { get; set; }
        public string DefaultChartTypeForBatch { get; set; }
        public string DefaultChartTypeForPEOB { get; set; }
        public int DefaultCircularChartHoursDuration { get; set; }
        public bool DefaultCircularChartStartsFromBeginning { get; set; }
    }
}
