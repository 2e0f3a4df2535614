using Evritor.Reviewer.Api.Models.Validation;
using Evritor.Reviewer.Common.Signature;
using Evritor.Reviewer.Domain.Enumerations;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;

namespace Evritor.Reviewer.Api.Models;

[ExcludeFromCodeCoverage]
public class PrintOptions : ValidatedModel
{
    /// <summary>
    /// This is tagged with Payload under the name "groupId". A null value is allowed.
    /// </summary>
    [Payload("groupId")]
    public string? GroupId { get; set; }
    /// <summary>
    /// MaxLength accepts a null title, so this check only rejects non-null titles longer than 79
    /// characters.
    /// </summary>
    [MaxLength(79, ErrorMessage = "Chart title limit is 79 characters")]
    public string ChartTitle { get; set; }

    /// <summary>
    /// These three flags choose which identifiers are added to the chart title.
    /// </summary>
    public bool BatchIdInTitle { get; set; }

    public bool InstrumentIdInTitle { get; set; }

    public bool GroupNameInTitle { get; set; }

    public bool PrintBatch { get; set; }

    public string? UserFolder { get; set; }
    public bool IncludeChart { get; set; }

    public bool IncludeChartCircular { get; set; }
    public bool IncludeValues { get; set; }

    public int ValuesTableSampleInterval { get; set; }

    public bool IncludeValuesCircular { get; set; }
    public int ValuesTableSampleIntervalCircular { get; set; }

    public bool IncludeValuesSpreadsheet { get; set; }
    public int ValuesTableSampleIntervalSpreadsheet { get; set; }
    
    public int SampleIntervalForPrintEndOfBatch { get; set; }
    
    public int SampleIntervalForPrintEndOfBatchSpreadsheet { get; set; }

    public bool IncludeMessages { get; set; }

    public bool IncludeMessagesSpreadsheet { get; set; }

    public bool IncludeMessagesCircular { get; set; }
    public bool IncludeCursorStats { get; set; }

    public bool IncludeCursorStatsCircular { get; set; }

    public bool CircularChart { get; set; }
    public bool IncludeMessagesSeperately { get; set; }

    [ValidMessageTypes]
    public List<string> MessageTypes { get; set; }

    /// <summary>
    /// Null is allowed. The same list instance is handed to the domain model, not a copy.
    /// </summary>
    public List<string>? SelectedChannels { get; set; }
    public List<string>? HiddenScales { get; set; }

    /// <summary>
    /// Unlike the width, the height has no range check here.
    /// </summary>
    public double? ChartHeight { get; set; }
   
    /// <summary>
    /// Range lets a null width through, so only supplied values must fall between 0 and 9999.
    /// </summary>
    [Range(0, 9999, ErrorMessage = "Chart width must be between 0 and 9999")]
    public double? ChartWidth { get; set; }

    /// <summary>
    /// The length and units of fit-to-pages, like the fixed-scaling value and units below, are not
    /// validated here and are copied unchanged.
    /// </summary>
    public bool FitToPages { get; set; }
    public int FitToPagesLength { get; set; }
    public string FitToPagesUnits { get; set; }

    public bool UseFixedScaling { get; set; }
    public int UseFixedScalingValue { get; set; }
    public string UseFixedScalingUnits { get; set; }

    public string ChartHeightUnit { get; set; }
    public string ChartWidthUnit { get; set; }
    
    /// <summary>
    /// The type is double, so a fractional value such as 2.5 passes. The default of 0 fails, so
    /// clients must send a value.
    /// </summary>
    [Range(1,100, ErrorMessage = "Number of major divisions must be between 1 and 100")]
    public double NumMajorGridLines { get; set; }
    
    /// <summary>
    /// A value from 1 to 1000 is accepted, and as above fractions pass while an unsent 0 fails.
    /// </summary>
    [Range(1,1000, ErrorMessage = "Number of minor divisions must be between 1 and 1000")]
    public double NumMinorGridLines { get; set; }

    public string PrinterName { get; set; }

    public string? Language { get; set; }

    public bool IncludeAuditLog { get; set; }

    public bool UseCustomChartHistory { get; set; }

    public bool SpreadsheetUseCustomChartHistory { get; set; }
    public bool SpreadsheetOpenWithSampleInterval { get; set; }
    public int SpreadsheetInitialSampleInterval { get; set; }

    /// <summary>
    /// Each shift and history-view amount is a plain int paired with a free-text units string, and
    /// neither has a range check here.
    /// </summary>
    public int ChartShiftViewSlowValue { get; set; }
    public string ChartShiftViewSlowUnits { get; set; }
    public int ChartShiftViewFastValue { get; set; }
    public string ChartShiftViewFastUnits { get; set; }
    
    public int ChartDefaultHistoryViewValue { get; set; }
    public string ChartDefaultHistoryViewUnits { get; set; }
    public int SpreadsheetDefaultHistoryViewValue { get; set; }
    public string SpreadsheetDefaultHistoryViewUnits { get; set; }

    /// <summary>
    /// This enum value passes to the domain model unchanged.
    /// </summary>
    public ChartShiftButtonFunction ChartShiftButtonFunction { get; set; }

    //PaperSizes : nameof enum PaperSize
    [Required(ErrorMessage = "Papersize is a required field")]
    [ValidPaperSize]
    public string PaperSize { get; set; }

    /// <summary>
    /// Named on/off print details. The same list reference passes to the domain model.
    /// </summary>
    public List<KeyValuePair<string, bool>> PrintDetailSettings { get; set; }

    public string PrintImage { get; set; }
    public string? OutputLanguage { get; set; }
    public string DefaultChartTypeForGroup { get; set; }
    public string DefaultChartTypeForBatch { get; set; }
    public string DefaultChartTypeForPEOB { get; set; }
    /// <summary>
    /// The duration has no range check here.
    /// </summary>
    public int DefaultCircularChartHoursDuration { get; set; }
    public bool DefaultCircularChartStartsFromBeginning { get; set; }

    /// <summary>
    /// Copies every property except Language, and maps OutputLanguage to the domain Language.
    /// MessageTypes and PaperSize go through Enum.Parse, which matches names case-sensitively and
    /// also accepts numeric strings. An unknown name throws ArgumentException, and a null
    /// MessageTypes list makes Select throw, so run validation before this call.
    /// </summary>
    internal Domain.PrintOptions ToDomainModel()
    {
        return new Domain.PrintOptions
        {
            ChartHeight = ChartHeight,
            ChartTitle = ChartTitle,
            BatchIdInTitle = BatchIdInTitle,
            GroupNameInTitle = GroupNameInTitle,
            InstrumentIdInTitle = InstrumentIdInTitle,
            ChartWidth = ChartWidth,
            GroupId = GroupId,
            IncludeChart = IncludeChart,
            IncludeChartCircular = IncludeChartCircular,
            CircularChart = CircularChart,
            IncludeMessages = IncludeMessages,
            IncludeMessagesSpreadsheet = IncludeMessagesSpreadsheet,
            IncludeMessagesCircular = IncludeMessagesCircular,
            IncludeMessagesSeperately = IncludeMessagesSeperately,
            IncludeCursorStats = IncludeCursorStats,
            IncludeCursorStatsCircular = IncludeCursorStatsCircular,
            IncludeValues = IncludeValues,
            ValuesTableSampleInterval = ValuesTableSampleInterval,
            IncludeValuesCircular = IncludeValuesCircular,
            ValuesTableSampleIntervalCircular = ValuesTableSampleIntervalCircular,
            IncludeValuesSpreadsheet = IncludeValuesSpreadsheet,
            ValuesTableSampleIntervalSpreadsheet = ValuesTableSampleIntervalSpreadsheet,
            SampleIntervalForPrintEndOfBatch = SampleIntervalForPrintEndOfBatch,
            SampleIntervalForPrintEndOfBatchSpreadsheet = SampleIntervalForPrintEndOfBatchSpreadsheet,
            MessageTypes = MessageTypes.Select(x => (MessageType)Enum.Parse(typeof(MessageType), x)).ToList(),
            PaperSize = (PaperSize) Enum.Parse(typeof(PaperSize), PaperSize),
            PrintBatch = PrintBatch,
            UserFolder = UserFolder,
            SelectedChannels = SelectedChannels,
            HiddenScales = HiddenScales,
            PrinterName = PrinterName,

            ChartHeightUnit = ChartHeightUnit,
            ChartWidthUnit = ChartWidthUnit,

            FitToPages = FitToPages,
            FitToPagesLength = FitToPagesLength,
            FitToPagesUnits = FitToPagesUnits,

            UseFixedScaling = UseFixedScaling,
            UseFixedScalingValue = UseFixedScalingValue,
            UseFixedScalingUnits = UseFixedScalingUnits,

            Language = OutputLanguage,

            NumMajorGridLines =NumMajorGridLines,
            NumMinorGridLines =NumMinorGridLines,
            
            IncludeAuditLog = IncludeAuditLog,

            UseCustomChartHistory = UseCustomChartHistory,

            SpreadsheetUseCustomChartHistory = SpreadsheetUseCustomChartHistory,
            SpreadsheetOpenWithSampleInterval = SpreadsheetOpenWithSampleInterval,
            SpreadsheetInitialSampleInterval = SpreadsheetInitialSampleInterval,

            ChartShiftViewSlowValue = ChartShiftViewSlowValue,
            ChartShiftViewSlowUnits = ChartShiftViewSlowUnits,
            ChartShiftViewFastValue = ChartShiftViewFastValue,
            ChartShiftViewFastUnits = ChartShiftViewFastUnits,

            ChartDefaultHistoryViewValue = ChartDefaultHistoryViewValue,
            ChartDefaultHistoryViewUnits = ChartDefaultHistoryViewUnits,

            SpreadsheetDefaultHistoryViewValue = SpreadsheetDefaultHistoryViewValue,
            SpreadsheetDefaultHistoryViewUnits = SpreadsheetDefaultHistoryViewUnits,

            ChartShiftButtonFunction = ChartShiftButtonFunction,
            PrintDetailSettings = PrintDetailSettings,
            PrintImage = PrintImage,
            DefaultChartTypeForGroup = DefaultChartTypeForGroup,
            DefaultChartTypeForBatch = DefaultChartTypeForBatch,
            DefaultChartTypeForPEOB = DefaultChartTypeForPEOB,
            DefaultCircularChartHoursDuration = DefaultCircularChartHoursDuration,
            DefaultCircularChartStartsFromBeginning = DefaultCircularChartStartsFromBeginning,
        };
    }
}
