/*
 * Renders a scheduled report's chart as a sequence of SVG strings, one per page, in millimetre
 * units. GenerateScheduledReportChartPages stores the definition and sets Subordinate.
 * SplitIntoPagesAndRender then lazily works out the Y axis widths, the time scale and the vertical
 * page breaks, and yields one page per break. RenderChartPage builds each page from grid lines,
 * series, Y axes, X axis and segment delimiters. Fields set during that setup are read by the
 * drawing methods, which rely on it having run. Vertical positions map span to zone percent, then
 * to the VerticalStart–VerticalEnd window over the total content height, less each page's startY.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using Evritor.Data;
using Evritor.Reviewer.Common;
using Evritor.Reviewer.Domain;
using Evritor.Reviewer.Domain.Channels;
using Evritor.Reviewer.Domain.Exports;
using Evritor.Reviewer.Domain.Enumerations;
using Evritor.Reviewer.Domain.GroupSamples;
using Evritor.Reviewer.Services.Enumerations;
using Evritor.Reviewer.Services.ExportFormatting.Html.Interfaces;
using Evritor.Reviewer.Services.Interfaces;
using static System.FormattableString;

namespace Evritor.Reviewer.Services.ExportFormatting.Html;

/// <summary>
/// A class to render the charts of scheduled reports as svg and paginate them.
/// </summary>
public class SvgReportChartFormatter : ExportFormatter, ISvgReportChartFormatter
{
    /// <summary>
    /// Height in mm of the band at the foot of each page that holds the X axis labels; it is
    /// subtracted from every page's content height and counted once per vertical page against
    /// ChartHeight.
    /// </summary>
    private const int _axisHeightX = 10;
    /// <summary>
    /// GetAxisWidth starts each Y axis at _axisWidthScale + _axisWidthpadding + 1 = 11 mm and adds
    /// _axisWidthNames for every extra column of channel names; _characterHeight is the mm estimate
    /// per name character when names are stacked along an axis.
    /// </summary>
    private const int _axisWidthScale = 6;
    private const int _axisWidthNames = 5;
    private const int _axisWidthpadding = 4;
    private const int _characterHeight = 2;

    private readonly ITranslations _translations;
    /// <summary>
    /// Whole chart duration (Definition.End minus Definition.Start) in ms, set in
    /// SplitIntoPagesAndRender and read by CalculateAllocatedWidth.
    /// </summary>
    private double lengthOfChartInMs;
    private double scaleToFitTrueSize;
    /// <summary>
    /// Time scale shared by every page: chart duration divided by the plotting width of one page,
    /// so the whole time range fits one page width; it sets page start and end times and the X axis
    /// tick spacing.
    /// </summary>
    private double millisecondsPerMillimeter;
    /// <summary>
    /// Segments whose value ranges produce Y axes; CalculateYAxisWidths and CreateChartYAxis both
    /// walk it in the same order, so widths and axes line up by position.
    /// </summary>
    private List<GroupSampleSegment> currentCursorSegments;

    /// <summary>
    /// Constructs the formatter with a reference to the translations service.
    /// </summary>
    /// <param name="translations">translations service</param>
    public SvgReportChartFormatter(ITranslations translations) : base(translations)
    {
        // Kept for CreateMessages, which translates the too-many-messages notice.
        _translations = translations;
    }

    /// <summary>
    /// RenderChartPage dispatches its five drawing steps through this instance, so it must be set
    /// before any page is rendered; GenerateScheduledReportChartPages sets it to the formatter
    /// itself.
    /// </summary>
    internal SvgReportChartFormatter Subordinate { get; set; }
    /// <summary>
    /// Report being rendered; read by almost every method, so it must be assigned before any
    /// rendering starts.
    /// </summary>
    internal ScheduledReportDefinition Definition { get; set; }

    /// <summary>
    /// Generates the pages to be used in the scheduled report.
    /// </summary>
    /// <param name="exportDefinition">The report to render</param>
    /// <returns>An IEnumerable containing all rendered svg charts in the report</returns>
    public IEnumerable<string> GenerateScheduledReportChartPages(ScheduledReportDefinition exportDefinition)
    {
        Subordinate = this; // may be overridden in unit tests
        Definition = exportDefinition;
        // SplitIntoPagesAndRender is an iterator, so none of its setup runs until the caller
        // enumerates the result; a second call to this method before then replaces Definition for
        // both sequences.
        return SplitIntoPagesAndRender(null);
    }

    /// <summary>
    /// Lays the chart out as one column of vertical pages. Each page gets the content height minus
    /// the X axis band until ChartHeight, less one band per page, is used up. Every page spans the
    /// whole time range at the width left after the Y axes.
    /// </summary>
    internal virtual IEnumerable<string> SplitIntoPagesAndRender(List<MessageIndicator> messageIndicators)
    {
        switch (Definition.PaperSize)
        {
            case PaperSize.A3:
                scaleToFitTrueSize = 1;
                break;
            case PaperSize.Letter:
                scaleToFitTrueSize = 0.879;
                break;
            case PaperSize.Tabloid:
                scaleToFitTrueSize = 1;
                break;
            default:
                scaleToFitTrueSize = 0.9353;
                break;
        }

        currentCursorSegments = new List<GroupSampleSegment>();
        // With zero or one segment the sample's own list is used directly. Otherwise one entry is
        // kept per distinct GroupId, in order of first appearance: the last segment in list order
        // with that id. For example, A1, B1, A2 gives A2, B1.
        if (Definition.Sample.Segments.Count <= 1)
        {
            currentCursorSegments = Definition.Sample.Segments;
        }
        else
        {
            // use the last segment of each group
            foreach (var groupId in Definition.Sample.Segments.Select(s => s.GroupId).Distinct())
            {
                currentCursorSegments.Add(Definition.Sample.Segments.Where(seg => seg.GroupId == groupId).LastOrDefault());
            }
        }

        // The page content height less the X axis band is the length along which channel names may
        // stack before GetAxisWidth opens a new column.
        int contentHeight = Definition.ContentHeight - _axisHeightX;
        // axisWidths is a lazy iterator over currentCursorSegments; Sum here and ToList in each
        // RenderChartPage call each enumerate it afresh.
        IEnumerable<int> axisWidths = CalculateYAxisWidths(contentHeight);
        int axisWidthY = axisWidths.Sum();
        // Plotting width per page in mm after all Y axes, side by side, are taken off.
        int roomPerPageMm = Definition.ContentWidth - axisWidthY;
        lengthOfChartInMs = (Definition.End - Definition.Start).TotalMilliseconds;

        // total height of the chart over all vertical pages
        double contentHeightProcessed = 0;
        int verticalPages = 0;
        // Worked case with ContentHeight 200, ChartHeight 450 and the 10 mm band: pages get 190,
        // 190 and then 450 − 380 − 20 = 50. The loop stops at 430 + 30 ≥ 450, and
        // totalContentHeight is 430, i.e. ChartHeight less one band per page.
        while (contentHeightProcessed + _axisHeightX * verticalPages < Definition.ChartHeight)
        {
            contentHeightProcessed += CalculateAllocatedHeight(contentHeightProcessed, verticalPages);
            verticalPages++;
        }
        double totalContentHeight = contentHeightProcessed;
        // Maps the whole duration onto one page's plotting width, e.g. 3 hours over 180 mm gives
        // 60,000 ms per mm.
        millisecondsPerMillimeter = lengthOfChartInMs / roomPerPageMm;

        double contentWidthProcessed = 0;
        // maxNumPages is 1 and never changes, so the loop runs once. That single column takes its
        // width from CalculateAllocatedWidth, which with nothing processed returns the full
        // roomPerPageMm.
        int maxNumPages = 1;
        for (int page = 1; page <= maxNumPages; page++)
        {
            double widthAllocated = page != maxNumPages ? roomPerPageMm : CalculateAllocatedWidth(contentWidthProcessed, axisWidthY);
            // Replays the same height allocation as the counting loop above, so the yielded page
            // heights add up to totalContentHeight.
            contentHeightProcessed = 0;
            verticalPages = 0;
            while (contentHeightProcessed + _axisHeightX * verticalPages < Definition.ChartHeight)
            {
                double heightAllocated = CalculateAllocatedHeight(contentHeightProcessed, verticalPages);
                // Each yield renders one page lazily; startY grows by the previous pages' content
                // heights, not including their axis bands.
                yield return RenderChartPage(contentWidthProcessed, contentHeightProcessed, widthAllocated, heightAllocated, axisWidthY,
                    messageIndicators, axisWidths, totalContentHeight);
                contentHeightProcessed += heightAllocated;
                verticalPages++;
            }
            contentWidthProcessed += widthAllocated;
        }
    }

    /// <summary>
    /// Calculate linear scaling for a given range
    /// </summary>
    /// <param name="minX">Low range of X</param>
    /// <param name="maxX">High range of X</param>
    /// <param name="minY">Low range of Y</param>
    /// <param name="maxY">High range of Y</param>
    public static Func<double, double> CalculateLinearScale(double minX, double maxX, double minY, double maxY)
    {
        // Returns a straight-line map sending minX to minY and maxX to maxY, e.g. (0, 100, 0, 50)
        // maps 20 to 10. Values outside the range extrapolate, and equal minX and maxX give a zero
        // divisor.
        return (value) => minY + (value - minX) * (maxY - minY) / (maxX - minX);
    }

    /// <summary>
    /// Gives a full page of width unless the time left after contentWidthProcessed mm is shorter,
    /// in which case it gives that time converted back to mm; e.g. 10,800,000 ms at 60,000 ms/mm
    /// with 120 mm done leaves 60 mm.
    /// </summary>
    private double CalculateAllocatedWidth(double contentWidthProcessed, int axisWidthY)
    {
        double widthAllocated = Definition.ContentWidth - axisWidthY;

        // Check to see if the remainder of the content will fit on this page
        var currentLengthInMs = (contentWidthProcessed * millisecondsPerMillimeter);
        var lengthRemaining = lengthOfChartInMs - currentLengthInMs;
        if (widthAllocated * millisecondsPerMillimeter > lengthRemaining)
        {
            widthAllocated = lengthRemaining / millisecondsPerMillimeter;
        }
        return widthAllocated;
    }

    /// <summary>
    /// Gives a full page content height (ContentHeight less the X axis band) unless less chart
    /// height remains, counting one band for each page already laid out. The callers' loop
    /// condition keeps the result above zero.
    /// </summary>
    private double CalculateAllocatedHeight(double contentHeightProcessed, int verticalPages)
    {
        double heightAllocated = Definition.ContentHeight - _axisHeightX;

        // Check to see if the remainder of the content will fit on this page
        if (contentHeightProcessed + heightAllocated > Definition.ChartHeight - _axisHeightX * verticalPages)
        {
            heightAllocated = Definition.ChartHeight - contentHeightProcessed - _axisHeightX * verticalPages;
        }
        return heightAllocated;
    }

    /// <summary>
    /// Yields one width per value range, segment by segment; CreateChartYAxis indexes the list in
    /// this same order, so neither order can change on its own.
    /// </summary>
    internal virtual IEnumerable<int> CalculateYAxisWidths(double contentHeight)
    {
        foreach (var segment in currentCursorSegments)
        {
            foreach (var valueRange in segment.ValueRanges)
            {
                var axisWidth = GetAxisWidth(valueRange, contentHeight);
                yield return axisWidth;
            }
        }
    }

    /// <summary>
    /// Estimates how many columns the rotated channel names need. Each name counts
    /// ChannelName.Length × 2 + 4, and a new 5 mm column opens before a name once the running total
    /// exceeds contentHeight. For example, with contentHeight 190 and six 20-character names (44
    /// each), the sixth starts a column, giving 16 mm.
    /// </summary>
    private int GetAxisWidth(GroupSampleValueRange valueRange, double contentHeight)
    {
        const int baseAxisWidth = _axisWidthScale + _axisWidthpadding;
        int charactersInLine = 0;
        int axisWidth = baseAxisWidth + 1; //  =11, +1 character on the line for other stuff below

        foreach (ChannelDescription channelDescription in valueRange.Channels)
        {
            // Checked before adding the name, so a name that overruns stays in the current column
            // and only the next one moves.
            if (charactersInLine > contentHeight) // if already past page
            {
                charactersInLine = 0; // new "line"
                axisWidth += _axisWidthNames; // moving from previous page
            }
            charactersInLine += channelDescription.ChannelName.Length * _characterHeight + _axisWidthpadding; // there will be spaces around it so add 2 characters
        }
        return axisWidth;
    }

    /// <summary>
    /// Builds one page as a standalone SVG whose viewBox units equal millimetres: width covers the
    /// Y axes plus the plotted width, and height covers the content plus the X axis band. startX
    /// and startY are mm offsets into the whole chart and set the page's time window and vertical
    /// shift.
    /// </summary>
    internal virtual string RenderChartPage(double startX, double startY, double width, double height, int axisWidthY,
        List<MessageIndicator> messageIndicators, IEnumerable<int> axisWidths, double totalContentHeight)
    { 
        // Page times come from the shared scale, so end minus start over width gives back
        // millisecondsPerMillimeter inside the drawing steps.
        var start = Definition.Start.AddMilliseconds(startX * millisecondsPerMillimeter);
        var end = start.AddMilliseconds(width * millisecondsPerMillimeter);
        var chartBuilder = new StringBuilder();
        chartBuilder.Append(Invariant($"<svg width=\"{width + axisWidthY}mm\" height=\"{height + _axisHeightX}mm\" viewBox=\"0 0 {width + axisWidthY} {height + _axisHeightX}\" style=\"overflow:hidden;\"><g>"));

        // Order matters because later elements paint over earlier ones. The Y and X axis steps
        // each begin with a white rectangle that hides series lines running into the axis areas,
        // and segment delimiters go last, on top.
        Subordinate.CreateGridLines(chartBuilder, startX, startY, height, width, axisWidthY, totalContentHeight);
        Subordinate.CreateChartSeries(chartBuilder, startX, width, height, startY, start, end, axisWidthY, totalContentHeight);
        Subordinate.CreateChartYAxis(chartBuilder, height, startY, axisWidths.ToList(), totalContentHeight);
        Subordinate.CreateChartXAxis(chartBuilder, height, startX, width, start, end, axisWidthY);
        Subordinate.CreateSegmentDelimiters(chartBuilder, start, end, height, width, axisWidthY, totalContentHeight);
        chartBuilder.Append(Invariant($"</g></svg>"));
        return chartBuilder.ToString();
    }

    /// <summary>
    /// Draws a dashed vertical line at the start of each segment that begins after the page start,
    /// and only when the sample has more than one segment; e.g. a segment starting 30 minutes in at
    /// 60,000 ms/mm sits 30 mm right of the Y axes.
    /// </summary>
    internal virtual void CreateSegmentDelimiters(StringBuilder chartBuilder, DateTime start, DateTime end, double height, double width, double axisWidthY, double totalContentHeight)
    {
        double pageMillisecondsPerMillimeter = (end - start).TotalMilliseconds / width;

        if (Definition.Sample.Segments.Count > 1)
        {
            foreach (var segment in Definition.Sample.Segments)
            {
                var segmentStart = segment.Start;

                if (segment.Start > start)
                {
                    double xPosition = ((segmentStart - start).TotalMilliseconds / pageMillisecondsPerMillimeter) + axisWidthY;
                    chartBuilder.Append(Invariant($"<line x1=\"{xPosition}\" x2=\"{xPosition}\" y1=\"{0}\" y2=\"{totalContentHeight}\" style=\"stroke-dasharray:2,0.5;stroke-width:.15;stroke:rgb(10,10,10);shape-rendering:geometricPrecision;\" />"));
                }
            }
        }
    }

    /// <summary>
    /// Masks the axis area with a white rectangle tall enough to cover the X axis band too. It then
    /// draws one axis per value range of the cursor segments, each at the running total of
    /// axisWidths so it sits at the right edge of its own width. Returns 12 for each axis drawn.
    /// </summary>
    internal virtual int CreateChartYAxis(StringBuilder chartBuilder, double height, double startY,
        List<int> axisWidths, double totalContentHeight)
    {
        // Both are zero, so the two derived heights equal height and totalContentHeight.
        int modifiedHeight = 0;
        int modifiedHeightContent = 0;
        double contentHeightProcessed = height - modifiedHeight - modifiedHeightContent;
        double totalContentHeightProcessed = totalContentHeight - modifiedHeight - modifiedHeightContent;

        // Reference height for the channel name font: a full page gets size 2.75 and a shorter
        // page proportionally less, e.g. a 50 mm last page against 190 mm gives about 0.72.
        var firstPageContentHeight = Definition.ChartHeight < Definition.ContentHeight ? Definition.ChartHeight : Definition.ContentHeight;
        firstPageContentHeight = firstPageContentHeight - _axisHeightX;
        // Major grid spacing across the whole chart and the page's phase within it, computed the
        // same way as in CreateGridLines.
        var perMajorGridLine = totalContentHeightProcessed / Definition.NumMajorGridLines;
        var startOffset = (0 - (startY % perMajorGridLine));
        chartBuilder.Append(Invariant($"<rect x=\"0\" y=\"0\" width=\"{axisWidths.Sum()}\" height=\"{contentHeightProcessed + 20}\"  fill=\"white\" />"));

        int offset = 0, upperOffset = 0, axisIndex = 0;
        foreach (var segment in currentCursorSegments)
        {
            for (int i = 0; i < segment.ValueRanges.Count; i++)
            {
                GroupSampleValueRange valueRange = segment.ValueRanges[i];
                upperOffset += 12;
                // axisWidths is indexed by the range's position across all segments. Axes are
                // placed right-aligned at the running total of those widths.
                offset += axisWidths[axisIndex++];
                AddAxisMarkers(valueRange, chartBuilder, contentHeightProcessed, totalContentHeightProcessed, 
                    offset, startOffset, modifiedHeight, startY, perMajorGridLine, height, firstPageContentHeight);
            }
        }
        
        return upperOffset;
    }

    /// <summary>
    /// Writes the rotated channel names and units beside the axis at offset, then a tick and label
    /// for each value from GenerateAxisValues. The caller passes the page height as modifiedHeight,
    /// the total content height as modifiedHeightContent and zero as upperOffset, so the faint
    /// guide line starts at the page top.
    /// </summary>
    private void AddAxisMarkers(GroupSampleValueRange valueRange, StringBuilder chartBuilder, double modifiedHeight, double modifiedHeightContent, double offset,
        double startOffset, int upperOffset, double startY, double gridHeight, double height, double firstPageContentHeight)
    {
        // int.MaxValue forces the first name to open a text element without closing one that does
        // not exist.
        int totalTextWidth = int.MaxValue;   // value to force new line
        // Each text column sits charactersInLine + 2 mm left of the axis: the first at offset − 7,
        // then each further column 5 mm further left.
        int charactersInLine = 5;
        foreach (var channelDescription in valueRange.Channels)
        {
            // Names wrap into a new column once their estimated stacked length exceeds the total
            // content height.
            if (totalTextWidth > modifiedHeightContent) // if already past page height 
            {
                //close previous text element
                if (totalTextWidth != int.MaxValue)
                    chartBuilder.Append(Invariant($"</text>"));

                // Centred at half the page height and rotated −90 about its own anchor, so the
                // names read upward along the axis.
                chartBuilder.Append(Invariant($"<text x=\"{offset - charactersInLine - 2}\" y=\"{modifiedHeight / 2}\" transform=\"rotate(-90 {offset - charactersInLine - 2} {modifiedHeight / 2})\" text-anchor=\"middle\" font-family=\"Arial\" font-size=\"{2.75 * height / firstPageContentHeight}\">"));
                totalTextWidth = 0;
                charactersInLine += 5;
            }

            totalTextWidth += channelDescription.ChannelName.Length * _characterHeight + 4;      // will need to be shifted if overflow
            // Colour comes from the range's IsNormal flag; colours and names are HTML-encoded
            // before insertion.
            chartBuilder.Append(Invariant($"<tspan style=\"fill:{WebUtility.HtmlEncode(valueRange.IsNormal ? channelDescription.NormalColor : channelDescription.AlternativeColor)}\">") +
                                Invariant($"&nbsp;&nbsp;{WebUtility.HtmlEncode(channelDescription.ChannelName)}&nbsp;&nbsp;</tspan>"));
        }

        // Units are taken from the first channel only and appended to the last open column. Empty
        // or single-space units are omitted, and an empty channel list fails at this index.
        if (!string.IsNullOrEmpty(valueRange.Channels[0].Units) && valueRange.Channels[0].Units != " ")
        {
            chartBuilder.Append(Invariant($"<tspan style=\"fill:#000\">&nbsp;&nbsp;({WebUtility.HtmlEncode(valueRange.Channels[0].Units)})&nbsp;&nbsp;</tspan>"));
        }
        
        chartBuilder.Append(Invariant($"</text>"));

        List<AxisTextAndPosition> axisMarkers = GenerateAxisValues(modifiedHeight, startOffset, upperOffset, startY, gridHeight, valueRange,
            modifiedHeightContent);

        // Bounds of the tick positions, used for the black spine; with no ticks they stay at
        // height and 0, so the spine spans the page.
        double minPos = height;
        double maxPos = 0;
        foreach (AxisTextAndPosition axisTextAndPosition in axisMarkers)
        {
            double axisPosition = axisTextAndPosition.AxisPosition;
            minPos = Math.Min(axisPosition, minPos);
            maxPos = Math.Max(axisPosition, maxPos);

            int rotationDegrees = -90;
            // Labelled ticks are drawn thicker and longer than unlabelled ones. A label moved
            // below its tick uses anchor end, and one moved above uses start; with the −90
            // rotation this keeps the top and bottom labels inside the page.
            var strokeWidth = axisTextAndPosition.AxisText != string.Empty ? 0.2 : 0.15;
            var tickLength = axisTextAndPosition.AxisText != string.Empty ? 1.5 : 1.2;
            var textAnchor = axisTextAndPosition.AxisTextPosition == axisTextAndPosition.AxisPosition ? "middle" : axisTextAndPosition.AxisTextPosition > axisTextAndPosition.AxisPosition ? "end" : "start";
            chartBuilder.Append(Invariant($"<line x1=\"{offset - tickLength}\" x2=\"{offset}\" y1=\"{axisPosition}\"") +
                                Invariant($" y2=\"{axisPosition}\" style=\"stroke-width:{strokeWidth};stroke:rgb(0,0,0);shape-rendering:geometricPrecision;\" />"));
            chartBuilder.Append(Invariant($"<text x=\"{offset - 2.5}\" y=\"{axisTextAndPosition.AxisTextPosition}\" transform=\"rotate({rotationDegrees} {offset - 2.5} {axisTextAndPosition.AxisTextPosition})\" text-anchor={textAnchor} ") +
                                Invariant($"font-family=\"Arial\" font-size=\"2.75\" style=\"fill:rgb(80,80,80);\">") +
                                Invariant($"{axisTextAndPosition.AxisText}</text>"));
        }

        // A faint full-height guide along the axis, then the black spine only between the
        // outermost ticks.
        chartBuilder.Append(Invariant($"<line x1=\"{offset}\" x2=\"{offset}\" y1=\"{upperOffset}\" y2=\"{modifiedHeight}\" style=\"stroke-width:0.15;stroke:rgb(240,240,240);shape-rendering:geometricPrecision;\" />"));
        chartBuilder.Append(Invariant($"<line x1=\"{offset}\" x2=\"{offset}\" y1=\"{minPos}\" y2=\"{maxPos}\" style=\"stroke-width:0.15;stroke:rgb(0,0,0);shape-rendering:geometricPrecision;\" />"));
    }
    
    /// <summary>
    /// Finds how many decimals the labels need: the longest fractional part among the values,
    /// measured in the current culture's text and capped at 2. In plain mode 0.5 and 1.25 give 2.
    /// Scientific mode first rounds each mantissa to modeMaxNumberOfDecimalPlaces, so only digits
    /// surviving that rounding count, and whole-number mantissas add nothing.
    /// </summary>
    private int GetMaxDecimalPlaces(List<AxisTextAndPosition> listOfNumbers, int modeMaxNumberOfDecimalPlaces, bool useScientific)
    {
        string decimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
        int maxDecimalPlaces = 0;

        if (useScientific)
        {
            // Round to number of decimal places for "significant" ones we are checking in first part of scientific
            foreach (var axis in listOfNumbers)
            {
                // The mantissa is the text before E; e.g. with 2 places 1234.5 becomes 1.23E+003
                // and 1.23 is parsed back in the current culture.
                string scientificNotation = axis.AxisValue.ToString("E" + modeMaxNumberOfDecimalPlaces);
                double.TryParse(scientificNotation.Substring(0, scientificNotation.IndexOf("E")), out var result); // take first part only
                // if theres decimal point but wasnt round to 0 after first part proceed  
                if (result % 1 != 0)
                {
                    int numberOfDecimalPlaces = result.ToString()[(result.ToString(CultureInfo.CurrentCulture).IndexOf(decimalSeparator) + 1)..].Length;
                    maxDecimalPlaces = Math.Max(maxDecimalPlaces, numberOfDecimalPlaces);
                }
            }
        }
        else
        {
            foreach (var axis in listOfNumbers)
            {
                // if theres decimal point proceed
                if (axis.AxisValue % 1 != 0)
                {
                    string temp = axis.AxisValue.ToString(CultureInfo.CurrentCulture);
                    int numberOfDecimalPlaces = temp[(temp.IndexOf(decimalSeparator) + 1)..].Length;
                    maxDecimalPlaces = Math.Max(maxDecimalPlaces, numberOfDecimalPlaces);
                }
            }
        }
        return Math.Min(maxDecimalPlaces, 2); // 2 is max
    }
    
    /// <summary>
    /// Formats a millisecond count as two fields: the floored total hours, then the floored minute
    /// count modulo 60, each padded to two digits below 10. For example, 5,400,000 ms gives 01:30
    /// and 40 hours gives 40:00.
    /// </summary>
    private string convertMsToHoursCount(double duration)
    {
        var seconds = Math.Floor((duration / (1000 * 60)) % 60);
        var totalHours = Math.Floor((duration / (1000 * 60 * 60)));
        // '0' is a char, so adding a string concatenates rather than adds numerically, giving e.g.
        // "01".
        return $"{(totalHours < 10 ? '0' + totalHours.ToString() : totalHours.ToString())}:{(seconds < 10 ? '0' + seconds.ToString() : seconds.ToString())}";
    }

    /// <summary>
    /// Produces the ticks for one axis, with AxisPosition in mm from the page top. Linear ranges
    /// get one candidate per major grid line inside the visible zone, which are formatted, thinned
    /// to about 11 labels and adjusted at the ends. Logarithmic ranges get the span ends plus every
    /// power of ten between them. height is the page height and totalContentHeight the whole
    /// chart's.
    /// </summary>
    private List<AxisTextAndPosition> GenerateAxisValues(double height, double startOffset, double upperOffset, double startY, 
        double gridHeight, GroupSampleValueRange sampleValueRange, double totalContentHeight)
    {
        var firstUniqueChanId = sampleValueRange.Channels.First().ChannelUniqueId;
        // Only the first mode of the sample channel matching the range's first channel is used,
        // for its decimal-place count and scientific-notation flag; if no channel matches, this
        // dereference fails.
        var mode = Definition.Sample.Channels.FirstOrDefault(c => c.ChannelUniqueId == firstUniqueChanId)!.Modes.FirstOrDefault(); // always first, but need it
        // VerticalStart and VerticalEnd count from the top and zones from the bottom, so the
        // visible window in zone percent runs from 100 − VerticalEnd to 100 − VerticalStart; e.g.
        // 0 and 80 give 20 to 100.
        double minInnerViewPercentage = 100 - Definition.VerticalEnd;
        double maxInnerViewPercentage = 100 - Definition.VerticalStart;

        var axisTextAndPositions = new List<AxisTextAndPosition>();

        if (!sampleValueRange.IsLogarithmic)
        {
            // In this branch the range is linear, so these are SpanLow and SpanHigh.
            var newStartVal = sampleValueRange.IsLogarithmic ? Math.Log(sampleValueRange.SpanLow) : sampleValueRange.SpanLow;
            var newEndVal = sampleValueRange.IsLogarithmic ? Math.Log(sampleValueRange.SpanHigh) : sampleValueRange.SpanHigh;
            // Maps zone percent to value, with ZoneLow going to the low span end and ZoneHigh to
            // the high; e.g. zone 20–80 with span 0–300 turns 50 % into 150.
            Func<double, double> calculateAxisValue = CalculateLinearScale(sampleValueRange.ZoneLow,
                sampleValueRange.ZoneHigh, (double)newStartVal!, (double)newEndVal!);
            // Rounded to five places so they compare reliably with the grid positions, which are
            // rounded the same way.
            var top = Math.Round(Math.Min(sampleValueRange.ZoneHigh, maxInnerViewPercentage),5); // clip to inner view if zone is too wide
            var bottom = Math.Round(Math.Max(sampleValueRange.ZoneLow, minInnerViewPercentage), 5); // clip to inner view if zone is too wide

            double gridLines = Definition.NumMajorGridLines; // to avoid re-doing all the fractions
            // Walks gridLines + 1 positions from the top of the window down and keeps those inside
            // the clipped zone. For example, 10 grid lines, window 0–100 and zone 20–80 keep 80,
            // 70, …, 20: seven ticks at 0.2 to 0.8 of the page height, in top-to-bottom order.
            for (double ypos = gridLines; ypos >= 0; ypos--)
            {
                var position = Math.Round(maxInnerViewPercentage - ((maxInnerViewPercentage - minInnerViewPercentage) * (gridLines - ypos) / gridLines),5);
                if (position >= bottom && position <= top)
                {
                    var axisValue = sampleValueRange.IsLogarithmic ? Math.Exp(calculateAxisValue(position)) : calculateAxisValue(position);
                    var axisPosition = (gridLines - ypos) * height / gridLines;

                    axisTextAndPositions.Add(new AxisTextAndPosition
                            {
                                AxisValue = axisValue, 
                                AxisPosition = axisPosition,
                                AxisTextPosition = axisPosition
                            });
                }
            }
            string numberFormat;
            // With a linear range the else branch runs, giving F or E followed by the decimals
            // from GetMaxDecimalPlaces, e.g. F2.
            if (sampleValueRange.IsLogarithmic)
            {
                numberFormat = $"0.{new string('0', 3)}E+0";
            }
            else
            {
                int maxDecimalPlaces = GetMaxDecimalPlaces(axisTextAndPositions, mode.NumberOfDecimalPlaces, mode.UseScientificNotation);
                numberFormat = (mode.UseScientificNotation ? "E" : "F") + maxDecimalPlaces;
            }
            foreach (var axis in axisTextAndPositions)
            {
                // Ranges with units "HMS" show the value as a millisecond duration in hours and
                // minutes instead.
                if (sampleValueRange.UnitsUsed == "HMS")
                {
                    axis.AxisText = convertMsToHoursCount(axis.AxisValue);
                }
                else
                {
                    axis.AxisText = axis.AxisValue.ToString(numberFormat);
                }
            }
            var axisValuesToDisplay = 11;
            // Step between labelled ticks so that about 11 remain: floor((gridLines − 1) / 11) +
            // 1, e.g. 20 grid lines give 2 and 10 give 1.
            var minRequestedAxisPositions = Math.Floor((double)(gridLines - 1) / axisValuesToDisplay) + 1; // +1 is to account for floor loss, as we end up behind if it doesnt match closely

            // Walks from the last entry upward. The entry at index Count−1−i keeps its text when i
            // is a multiple of the step and it lies outside the first step entries; index 0 always
            // keeps it. With 21 ticks and step 2, labels stay on indices 0, 2, …, 20, eleven in
            // all. The copy is built last-first and reversed, so order is unchanged.
            if (gridLines > axisValuesToDisplay)  // need to ensure all gridLines get processed if equally divisible so we dont get divide by zero
            {
                List<AxisTextAndPosition> tempAxisTextAndPositions = [];
                for (var i = 0; i < axisTextAndPositions.Count; i++)
                {
                    // Dont remove bottom 
                    if (i != axisTextAndPositions.Count - 1)
                    {
                        // Dont remove tops but make sure tops are excluded from calcs
                        if (i % minRequestedAxisPositions != 0 || i >= axisTextAndPositions.Count - minRequestedAxisPositions)
                        {
                            axisTextAndPositions[axisTextAndPositions.Count - 1 - i].AxisText = string.Empty;
                        }
                    }
                    // Exclude tops from calcs
                    tempAxisTextAndPositions.Add(axisTextAndPositions[axisTextAndPositions.Count - 1 - i]);
                }

                axisTextAndPositions = tempAxisTextAndPositions;
                axisTextAndPositions.Reverse();
            }

            // Set position and value for first and last item
            if (axisTextAndPositions.Count > 0)
            {
                // A tick exactly at the page top or bottom has its text moved 0.1 mm inwards;
                // AddAxisMarkers then anchors that text so it stays on the page.
                double maxScaleLineLength = 0.10; // max length of position offset
                bool positionFixAtTop = false;
                bool positionFixAtBottom = false;
                if (axisTextAndPositions[0].AxisPosition == 0)
                {
                    axisTextAndPositions[0].AxisTextPosition = maxScaleLineLength;
                    positionFixAtTop = true;
                }

                if (axisTextAndPositions[axisTextAndPositions.Count - 1].AxisTextPosition == height)
                {
                    axisTextAndPositions[axisTextAndPositions.Count - 1].AxisTextPosition = axisTextAndPositions[axisTextAndPositions.Count - 1].AxisPosition - maxScaleLineLength;
                    positionFixAtBottom = true;
                }

                // If an edge label was moved, the labelled tick one step in may be cleared. This
                // happens when it lies within height/9 mm of that edge and the two texts together
                // exceed 14 characters, so the labels do not overlap.
                int numCharsWeNeedSpaceForDateStr = 8;
                int numCharsWeNeedSpaceForScalingValue = 6;
                int totalCharsTogether = numCharsWeNeedSpaceForDateStr + numCharsWeNeedSpaceForScalingValue;
                double gridLineDistance = height / 9;
                if (axisTextAndPositions.Count > minRequestedAxisPositions)
                {
                    var indexRelatedItem = axisTextAndPositions[(int)minRequestedAxisPositions];
                    if (positionFixAtTop 
                        && indexRelatedItem.AxisText != string.Empty 
                        && axisTextAndPositions[0].AxisText.Length + indexRelatedItem.AxisText.Length > totalCharsTogether 
                        && Math.Floor(indexRelatedItem.AxisPosition - axisTextAndPositions[0].AxisPosition) <= gridLineDistance)
                    {
                        indexRelatedItem.AxisText = string.Empty;
                    }

                    var invertedIndexRelatedItem = axisTextAndPositions[axisTextAndPositions.Count - 1 - (int)minRequestedAxisPositions];
                    if (positionFixAtBottom 
                        && invertedIndexRelatedItem.AxisText != string.Empty 
                        && axisTextAndPositions[axisTextAndPositions.Count - 1].AxisText.Length + invertedIndexRelatedItem.AxisText.Length > totalCharsTogether
                        && Math.Floor(axisTextAndPositions[axisTextAndPositions.Count - 1].AxisPosition - invertedIndexRelatedItem.AxisPosition) <= gridLineDistance)
                    {
                        invertedIndexRelatedItem.AxisText = string.Empty;
                    }
                } 

                // With fewer than 11 ticks, unlabelled ticks are added at the zone's lower and
                // upper edges when the window did not clip them; e.g. zone low 20, window 0–100
                // and height 190 give 152 mm. They are appended last, so the list leaves position
                // order, but AddAxisMarkers only needs each tick and the min and max.
                if (axisTextAndPositions.Count < axisValuesToDisplay && bottom == sampleValueRange.ZoneLow)
                {
                    double newAddY = height - (sampleValueRange.ZoneLow - minInnerViewPercentage) * height / (maxInnerViewPercentage - minInnerViewPercentage); 
                    axisTextAndPositions.Add(new AxisTextAndPosition
                            {
                                AxisText = string.Empty,
                                AxisPosition = newAddY,
                                AxisTextPosition = newAddY
                            });
                }

                if (axisTextAndPositions.Count < axisValuesToDisplay && top == sampleValueRange.ZoneHigh)
                {
                    double newAddX = height - (sampleValueRange.ZoneHigh - minInnerViewPercentage) * height / (maxInnerViewPercentage - minInnerViewPercentage);
                    axisTextAndPositions.Add(new AxisTextAndPosition
                            {
                                AxisText = string.Empty,
                                AxisPosition = newAddX,
                                AxisTextPosition = newAddX
                            });
                }
            }
            
            return axisTextAndPositions;
        }
        else // logarithmic
        {
            // Define min and max y (%) and span values on the chart
            var maxInnerViewPerc = 100 - Definition.VerticalStart;
            var minInnerViewPerc = 100 - Definition.VerticalEnd;
            var innerZoneLow = sampleValueRange.ZoneLow;
            var innerZoneHigh = sampleValueRange.ZoneHigh;
            var valueLower = sampleValueRange.SpanLow;
            var valueHigher = sampleValueRange.SpanHigh;
            // The span ends are ordered whatever the span direction; maxYAreInverted records that
            // SpanHigh is below SpanLow.
            var orderedSpanLow = Math.Min(valueLower, valueHigher);
            var orderedSpanHigh = Math.Max(valueLower, valueHigher);
            var maxYAreInverted = sampleValueRange.SpanHigh < sampleValueRange.SpanLow;

            List<TickPosition> orderedYValues = [];
            // The low end goes first with Normalized 1 (bottom), or 0 when the span is inverted.
            orderedYValues.Add(new()
            {
                Value = orderedSpanLow,
                ValueText = GetReadableLogValue(orderedSpanLow),
                Normalized = maxYAreInverted ? 0 : 1
            });

            //                                               _  _
            //   maxYinner   _________________________       |  |
            //                                               |  |
            //                                               .  .
            //                                               .  .
            // y100dec -->  |    |    |    |    |    |       |  |
            // y99dec  -->  |    |    |    |    |    |       |  |
            // y98dec  -->  |    |    |    |    |    |       |  |
            // y90dec  -->  +----+----+----+----+----+       |  |  y100
            // y10dec  -->  |    |    |    |    |    |       |  |
            // y0dec   -->  |    |    |    |    |    |       |  |
            // y-1dec  -->  |    |    |    |    |    |       |  |
            // y-2dec  -->  +----+----+----+----+----+       |  |  y10
            // ydec       |    |    |    |    |    |         |  |
            // minYinner   _________________________        _|  |_
            //                                               _

            double exponent = 1;

            // exponent becomes the largest power of ten not above orderedSpanLow, e.g. 250 gives
            // 100 and 0.03 gives 0.01.
            while (exponent < orderedSpanLow)
                exponent *= 10;

            while (exponent > orderedSpanLow)
                exponent /= 10;

            // Now find the max powers of ten in/out of range
            bool ydecOutOfRange = false;
            // Adds every power of ten strictly between the ends; e.g. 0.03 to 500 adds 0.1, 1, 10
            // and 100.
            double ydec = exponent * 10;
            for (; orderedSpanHigh > ydec; ydec *= 10)
            {
                if (ydecOutOfRange || ydec > orderedSpanLow)
                {
                    ydecOutOfRange = true;
                    orderedYValues.Add(new()
                    {
                        Value = ydec,
                        ValueText = GetReadableLogValue(ydec),
                        Normalized = Normalize(maxYAreInverted, ydec, orderedSpanLow, orderedSpanHigh)
                    });
                }
            }

            // The high end gets Normalized 0 (top), or 1 when inverted.
            orderedYValues.Add(new()
            {
                Value = orderedSpanHigh,
                ValueText = GetReadableLogValue(orderedSpanHigh),
                Normalized = Normalize(maxYAreInverted, orderedSpanHigh, orderedSpanLow, orderedSpanHigh)
            });

            // Reversing makes Normalized run from 0 to 1 along the list in both cases, i.e. from
            // top to bottom.
            if (!maxYAreInverted)
                orderedYValues.Reverse();

            // Starts at the zone's top edge in mm, e.g. window 0–100, ZoneHigh 80 and height 190
            // give 38.
            double yPosPerNum = (innerZoneHigh - minInnerViewPerc) / (maxInnerViewPerc - minInnerViewPerc);
            double yPos = (1.0 - yPosPerNum) * height;

            if (orderedYValues.Count > 0)
            {
                TickPosition lastPos = orderedYValues[0];
                for (var ypIdxIt = 0; ypIdxIt < orderedYValues.Count; ypIdxIt++)
                {
                    TickPosition currentPos = orderedYValues[ypIdxIt];
                    // Each step moves down by the change in Normalized, times the zone's share of
                    // the window, times height. With zone 20–80 the share is 0.6, so a full 0→1
                    // run adds 114 mm and ends at 152, the zone's lower edge.
                    var sampleDistanceAvailable = (innerZoneHigh - innerZoneLow) / 100;
                    var proportionalPosOfSampleValue = 100 * sampleDistanceAvailable / (maxInnerViewPerc - minInnerViewPerc); // eg 10% span and max is 80, (100/(100-80))

                    yPos += (currentPos.Normalized - lastPos.Normalized) * proportionalPosOfSampleValue * height; // normalised times some scale will provide us with % we need in hieght
                    axisTextAndPositions.Add(new()
                    {
                        AxisText = currentPos.ValueText,
                        AxisPosition = yPos,
                        AxisTextPosition = yPos
                    });

                    lastPos = currentPos;
                }
            }
            return axisTextAndPositions;
        }
    }

    /// <summary>
    /// Scientific text with two decimals in the current culture, e.g. 150 becomes 1.50E+2.
    /// </summary>
    private string GetReadableLogValue(double val)
    {
        string readableLogValueFormat = $"0.{new string('0', 2)}E+0";
        return val.ToString(readableLogValueFormat);
    }

    /// <summary>
    /// Fraction of the log10 distance from min to max, flipped unless reversed so that max maps to
    /// 0 (top); e.g. 10 between 1 and 100 gives 0.5.
    /// </summary>
    private double Normalize(bool reversedYAxis, double val, double min, double max)
    {
        var normalized = (Math.Log10(val) - Math.Log10(min)) / (Math.Log10(max) - Math.Log10(min));
        if (!reversedYAxis)
            return 1.0 - normalized;
        else
            return normalized;
    }

    /// <summary>
    /// AxisPosition is where the tick is drawn, in mm from the page top. AxisTextPosition is where
    /// its label is anchored, which differs only at the page edges. AxisValue is the raw value, and
    /// AxisText the label, which is empty for an unlabelled tick.
    /// </summary>
    private class AxisTextAndPosition
    {
        public double AxisValue { get; set; }
        public string AxisText { get; set; }
        public double AxisPosition { get; set; }
        public double AxisTextPosition { get; set; }
    }

    /// <summary>
    /// One log tick before placement, where Normalized is its 0–1 distance from the top of the
    /// span.
    /// </summary>
    private class TickPosition
    {
        public string ValueText { get; set; }
        public double Value { get; set; }
        public double Normalized { get; set; }
    }

    /// <summary>
    /// Chooses a tick step so labels are roughly 30 mm apart. It computes the seconds per 30 mm and
    /// takes the first listed step strictly larger, otherwise whole days. For example, 3600 s over
    /// 180 mm gives 600 s per slot, so 1800 s is chosen and ticks fall every 90 mm.
    /// </summary>
    internal virtual void CreateChartXAxis(StringBuilder chartBuilder, double height, double startX, double width, DateTime start, DateTime end, int axisWidthY)
    {
        // informal time style axis marks
        int[] temporalGraduations = [1, 2, 5, 10, 30, 60, 2 * 60, 5 * 60, 10 * 60, 30 * 60, 60 * 60, 2 * 60 * 60, 3 * 60 * 60, 6 * 60 * 60, 12 * 60 * 60];   // sec

        var duration = (end-start).TotalSeconds;
        double axisIncrement = duration / (width / 30);
        // Rounding is done in local time, using the configured zone and daylight rules, so ticks
        // land on round local times; the first mark is then shifted back into the chart's own time
        // base.
        var offsetMilliseconds = Common.TimeZoneAndDst.OffsetFromUtc(Definition.Sample.TimezoneOffset, Definition.Sample.DaylightSavings.Use, Definition.Sample.DaylightSavings.StartRules, Definition.Sample.DaylightSavings.EndRules, start);
        var startDateTime = start.AddMilliseconds(offsetMilliseconds);
        DateTime beginAxisMark = DateTime.MinValue;
        //Find the axis divisions that most closely matches the width of the graph's X-axis.
        for (int testTime = 0; testTime < temporalGraduations.Length; testTime++)
        {
            if (temporalGraduations[testTime] > axisIncrement)
            {
                axisIncrement = temporalGraduations[testTime];
                beginAxisMark = RoundDateTime(startDateTime, temporalGraduations[testTime]);
                break;
            }
        }
        // DateTime.MinValue shows that no listed step was larger; the step then becomes the
        // ceiling of days per 30 mm, in days, aligned to the next midnight.
        if (beginAxisMark == DateTime.MinValue)      // still not found use day increments 
        {
            axisIncrement = Math.Ceiling((end - start).TotalSeconds / 86400 / (width / 30)) * 86400;
            beginAxisMark = RoundDateTime(startDateTime,86400);
        }

        var endAxisMark = beginAxisMark.AddMilliseconds(-offsetMilliseconds);
        // Distance in mm from the plot's left edge to the first tick, and then the mm between
        // ticks.
        var startPosition = (beginAxisMark - startDateTime).TotalMilliseconds / millisecondsPerMillimeter;
        var tickWidth = axisIncrement * 1000 / millisecondsPerMillimeter;

        // erase the area where X axis numbers will be printed
        chartBuilder.Append(Invariant($"<rect x=\"0\" y=\"{height}\" width=\"{width + axisWidthY}\" height=\"20\"  fill=\"white\" />"));

        // draw the X axis bottom line, top line and right edge
        chartBuilder.Append(Invariant($"<line x1=\"{axisWidthY}\" x2=\"{axisWidthY + width}\" y1=\"{height}\" y2=\"{height}\" style=\"stroke-width:0.15;stroke:rgb(0,0,0);\" />"));
        chartBuilder.Append(Invariant($"<line x1=\"{axisWidthY}\" x2=\"{axisWidthY + width}\" y1=\"0\" y2=\"0\" style=\"stroke-width:0.15;stroke:rgb(0,0,0);shape-rendering:geometricPrecision;\" />"));
        chartBuilder.Append(Invariant($"<line x1=\"{axisWidthY + width - 0.1}\" x2=\"{axisWidthY + width - 0.1}\" y1=\"0\" y2=\"{height}\" style=\"stroke-width:0.15;stroke:rgb(0,0,0);shape-rendering:geometricPrecision;\" />"));

        var previousSymbolDate = startDateTime.Date;
        // floor(duration / step) + 1 ticks are drawn; because the first mark is rounded up, the
        // last may fall to the right of the plot.
        for (var i = 0; i < Math.Floor((end - start).TotalSeconds / axisIncrement) + 1; i++)
        {
            var testTime = endAxisMark.AddSeconds(i * axisIncrement);

            // The offset is fetched per tick, so a daylight-saving change inside the page shifts
            // later labels. The second argument to GetXaxisTickDisplayDate is true when the local
            // date differs from the previous tick's, or from the page start's for the first tick.
            offsetMilliseconds = Common.TimeZoneAndDst.OffsetFromUtc(Definition.Sample.TimezoneOffset, Definition.Sample.DaylightSavings.Use, Definition.Sample.DaylightSavings.StartRules, Definition.Sample.DaylightSavings.EndRules, testTime);
            var symbolTime = testTime.AddMilliseconds(offsetMilliseconds);
            var symbolTimeStr = GetXaxisTickDisplayDate(symbolTime, previousSymbolDate != symbolTime.Date);

            // small tick down from the main horizontal line
            chartBuilder.Append(Invariant($"<line x1=\"{axisWidthY + i * tickWidth + startPosition}\" x2=\"{axisWidthY + i * tickWidth + startPosition}\" y1=\"{height}\" y2=\"{height + 1.5}\" style=\"stroke-width:0.15;stroke:rgb(0,0,0);shape-rendering:geometricPrecision;\" />"));
            chartBuilder.Append(Invariant($"<text x=\"{axisWidthY + i * tickWidth + startPosition}\" y=\"{height + 5}\" text-anchor=\"middle\" font-family=\"Arial\" font-size=\"2.75\" style=\"fill:rgb(80,80,80);\">{symbolTimeStr}</text>"));
            previousSymbolDate = symbolTime.Date;
        }
    }

    /// <summary>
    /// Lines are spaced over the whole chart's content height and phased by startY, so they
    /// continue across page breaks. For example, total 430 mm with 10 majors gives 43 mm spacing; a
    /// page starting at 190 has offset −18 and draws majors at 25, 68, 111 and 154 mm. No line is
    /// drawn at the page top itself.
    /// </summary>
    internal virtual void CreateGridLines(StringBuilder chartBuilder, double startX, double startY, double height, double width, double axisWidthY, double totalContentHeight)
    {
        double gridHeight = totalContentHeight / Definition.NumMajorGridLines;   // distance between major axis values
        double minorGridHeight = totalContentHeight / Definition.NumMinorGridLines;

        var startOffset = (0 - (startY % gridHeight));

        // minor grid lines - evenly spread and without heavy majors on top
        for (var i = 0; i < Math.Floor((height - startOffset) / minorGridHeight); i++)
        {
            chartBuilder.Append(Invariant($"<line id=\"testAuto_MinorGridLines\" x1=\"{axisWidthY}\" x2=\"{axisWidthY + width}\" y1=\"{minorGridHeight*(i + 1) + startOffset}\" y2=\"{minorGridHeight*(i + 1) + startOffset}\" style=\"stroke-width:0.10;stroke:rgb(220,220,220);shape-rendering:geometricPrecision;\" />"));
        }

        // heavy grid lines  - major
        for (var i = 0; i < Math.Floor((height - startOffset) / gridHeight); i++)
        {
            chartBuilder.Append(Invariant($"<line id=\"testAuto_MajorGridLines\" x1=\"{axisWidthY}\" x2=\"{axisWidthY + width}\" y1=\"{gridHeight * (i + 1) + startOffset}\" y2=\"{gridHeight * (i + 1) + startOffset}\" style=\"stroke-width:0.15;stroke:rgb(185,185,185);shape-rendering:geometricPrecision;\" />"));
        }
    }
    /// <summary>
    /// Draws limit lines first so the series lie on top of them, then one path per channel and
    /// colour.
    /// </summary>
    internal virtual void CreateChartSeries(StringBuilder chartBuilder, double startX, double width, double height, double startY, DateTime start, DateTime end, int axisWidthY, double totalContentHeight)
    {
        // Draw high and low limit lines
        double pageMillisecondsPerMillimeter = (end - start).TotalMilliseconds / width;

        if (Definition.ReportConfig.IncludeLimits)
        {
            foreach (var segment in Definition.Sample.Segments)
            {
                AddHighLowMarkers(segment, chartBuilder, axisWidthY, pageMillisecondsPerMillimeter, startY, totalContentHeight);
            }
        }

        foreach (Channel channel in Definition.Sample.Channels)
        {
            Action<string> renderChannelAndColor = (color) =>
            {
                if (channel.DataPoints.Count > 0)
                {
                    // The path always opens with a move to the first data point, whatever its
                    // colour; RenderChannel continues it from the second point on.
                    double x = (channel.DataPoints[0].Recorded - start).TotalMilliseconds / pageMillisecondsPerMillimeter + axisWidthY;
                    double y = GetValueOffset(channel.DataPoints[0], startY, totalContentHeight);
                    chartBuilder.Append(Invariant($"<path d=\"M{x} {y}"));
                    // RenderChannel writes its commands into chartBuilder directly; its returned
                    // string is always empty, so this append adds nothing.
                    chartBuilder.Append(RenderChannel(chartBuilder, channel, start, pageMillisecondsPerMillimeter, axisWidthY, color, startY,
                        totalContentHeight));
                    chartBuilder.Append(Invariant($"\" style=\"stroke-width:0.2;stroke-linejoin:round;\" stroke=\"{WebUtility.HtmlEncode(color)}\" fill=\"none\" />"));
                }
            };
            foreach (string seriesColor in channel.ColoursUsed)
            {
                renderChannelAndColor(seriesColor);
            }
        }
    }

    /// <summary>
    /// Checks every channel of every value range in every segment, not only the cursor segments.
    /// Limits are drawn only for channels found in the sample by number and type, with at least one
    /// data point and a used configuration of the same unique id.
    /// </summary>
    private void AddHighLowMarkers(GroupSampleSegment seg, StringBuilder chartBuilder, int axisWidthY, double pageMillisecondsPerMillimeter, double startY, double totalContentHeight)
    {
        foreach (GroupSampleValueRange valueRange in seg.ValueRanges)
        {
            foreach (var segChannel in valueRange.Channels)
            {
                Channel channel = Definition.Sample.Channels.FirstOrDefault(ch => ch.ChannelNumber == segChannel.ChannelNumber && ch.ChannelType == segChannel.ChannelType);

                var channelConfiguration = Definition.ReportConfig.ChannelConfigurations.Where(rc => rc.ChannelIsUsed)
                                                                 .FirstOrDefault(rc => rc.ChannelUniqueId == segChannel.ChannelUniqueId);
                if (channel != null
                    && channel.DataPoints.Any()
                    && channelConfiguration != null)
                {
                    AddHighLowMarkersForChannel(chartBuilder, channelConfiguration, valueRange, pageMillisecondsPerMillimeter, axisWidthY, startY, totalContentHeight);
                }
            }
        }
    }

    /// <summary>
    /// Upper limits are red and lower limits blue, both dashed. Each line starts at the Y axis
    /// edge, is as long as the sample's duration at the page scale, and takes its height from
    /// GetLimitValueOffset on this value range.
    /// </summary>
    private void AddHighLowMarkersForChannel(StringBuilder chartBuilder, ScheduledReportChannelConfigSimpleLimits channelConfiguration, GroupSampleValueRange valueRange, double pageMillisecondsPerMillimeter, int axisWidthY, double startY, double totalContentHeight)
    {
        if (channelConfiguration.UseUpperLimit)
        {
            int startLimit = axisWidthY;
            var endLimit = (Definition.Sample.End - Definition.Sample.Start).TotalMilliseconds / pageMillisecondsPerMillimeter + axisWidthY;
            double yUpperLimit = GetLimitValueOffset(startY, totalContentHeight, valueRange, channelConfiguration.UpperLimit);
            string colorHig = "rgb(255,0,0)";
            string patternHig = "3,0.25";
            string sizeHig = ".2";
            chartBuilder.Append(Invariant($"<line x1=\"{startLimit}\" x2=\"{endLimit}\" y1=\"{yUpperLimit}\" y2=\"{yUpperLimit}\" style=\"stroke-dasharray:{patternHig};stroke-width:{sizeHig};stroke:{colorHig};\" />"));
        }

        if (channelConfiguration.UseLowerLimit)
        {
            int startLimit = axisWidthY;
            var endLimit = (Definition.Sample.End - Definition.Sample.Start).TotalMilliseconds / pageMillisecondsPerMillimeter + axisWidthY;
            double yLowerLimit = GetLimitValueOffset(startY, totalContentHeight, valueRange, channelConfiguration.LowerLimit);
            string color = "rgb(0,0,255)";
            string pattern = "3,0.25";
            string size = "0.2";
            chartBuilder.Append(Invariant($"<line x1=\"{startLimit}\" x2=\"{endLimit}\" y1=\"{yLowerLimit}\" y2=\"{yLowerLimit}\" style=\"stroke-dasharray:{pattern};stroke-width:{size};stroke:{color};\" />"));
        }
    }

    string getMarkerDashPattern(string pointPropsDeviationMarkerStyle)
    {
        if (pointPropsDeviationMarkerStyle == string.Empty)
        {
            return $"1.5,1.5";
        }
        else
        {
            switch (pointPropsDeviationMarkerStyle)
            {
            case "none":
                return "";
            case "1,1":
                return "0.5,0.5";
            case "3,3":
            default:
                return "1.5,1.5";
            }
        }
    }

    string getMarkerWidth(string pointPropsDeviationMarkerWidth)
    {
        if (pointPropsDeviationMarkerWidth != null && pointPropsDeviationMarkerWidth != string.Empty)
        {
            switch (pointPropsDeviationMarkerWidth)
            {
            case "1":
            default:
                return ".15";
            case "2":
                return ".3";
            case "3":
                return ".45";
            }
        }
        else
            return ".15";
    }

    /// <summary>
    /// Starts a new subpath at the current point's time, but at the height its value has on the
    /// previous point's scale; when the colour changes, this picks up where the other colour's line
    /// ended.
    /// </summary>
    private void MoveToNextPoint(StringBuilder chartBuilder, DateTime start, ChannelDataPoint currentPoint, ChannelDataPoint lastPoint,
                double pageMillisecondsPerMillimeter, int axisWidthY, double startY, double totalContentHeight)
    {
        ChannelDataPoint tmpPoint = new ChannelDataPoint { Value = currentPoint.Value, Recorded = lastPoint.Recorded, Mode = lastPoint.Mode };
        double x = (currentPoint.Recorded - start).TotalMilliseconds / pageMillisecondsPerMillimeter + axisWidthY;
        double y = GetValueOffset(tmpPoint, startY, totalContentHeight);
        chartBuilder.Append(Invariant($" M{x} {y}"));
    }

    /// <summary>
    /// When the next point has another colour, extends the line to that point's time and value,
    /// scaled by the current point's mode, so each coloured path reaches the boundary where the
    /// other begins.
    /// </summary>
    private void RenderLineToNextPoint(StringBuilder chartBuilder, int i, DateTime start, Channel channel, 
                double pageMillisecondsPerMillimeter, int axisWidthY, double startY, double totalContentHeight)
    {
        ChannelDataPoint nextChannelDataPoint = channel.DataPoints[i + 1];
        double xNext = (nextChannelDataPoint.Recorded - start).TotalMilliseconds / pageMillisecondsPerMillimeter + axisWidthY;
        var channelDataPoint = new ChannelDataPoint
        {
            Value = nextChannelDataPoint.Value,
            Recorded = channel.DataPoints[i].Recorded,
            Mode = channel.DataPoints[i].Mode
        };
        double yNext = GetValueOffset(channelDataPoint, startY, totalContentHeight);
        chartBuilder.Append(Invariant($" L{xNext} {yNext}"));
    }

    /// <summary>
    /// Appends line and move commands for the points of one colour. A point is drawn when it has a
    /// value, matches the colour, is not NoData and is not the first. It is joined with L when the
    /// point before it had a value and was not NoData, and otherwise started with M, so gaps break
    /// the line.
    /// </summary>
    private string RenderChannel(StringBuilder chartBuilder, Channel channel, DateTime start, 
        double pageMillisecondsPerMillimeter, int axisWidthY, string color, double startY, double totalContentHeight)
    {
        // A null status counts as present data.
        Func<string, bool> isNotMissingData = status => status == null || !status.Equals(StatusTypeNameMap.Map[StatusType.NoData]);
        string status = string.Empty;
        if (channel.DataPoints.Count == 0)
        {
            return status;
        }

        LastPoint lastPoint = new LastPoint
        {
            Index = 0,
            Data = channel.DataPoints[0],
        };

        for (int i = 0; i < channel.DataPoints.Count; i++)
        {
            if (channel.DataPoints[i].Value.HasValue && channel.DataPoints[i].Mode.Color == color && isNotMissingData(channel.DataPoints[i].Mode.Status) && i > 0)
            {
                double x = (channel.DataPoints[i].Recorded - start).TotalMilliseconds / pageMillisecondsPerMillimeter + axisWidthY;
                bool trgMove = !isNotMissingData(lastPoint.Data.Mode.Status) || !(i == lastPoint.Index + 1);
                char lineType = lastPoint.Data.Value.HasValue && !trgMove ? 'L' : 'M';
                if (lastPoint.Data.Mode.Color != color)
                {
                    MoveToNextPoint(chartBuilder, start, channel.DataPoints[i], lastPoint.Data, pageMillisecondsPerMillimeter,
                        axisWidthY, startY, totalContentHeight);
                }
                double y = GetValueOffset(channel.DataPoints[i], startY, totalContentHeight);
                chartBuilder.Append(Invariant($" {lineType}{x} {y}"));

                // Always at least draw to the next point that about to be processed
                if (i + 1 < channel.DataPoints.Count && channel.DataPoints[i + 1].Mode.Color != color && channel.DataPoints[i + 1].Value.HasValue)
                {
                    RenderLineToNextPoint(chartBuilder, i, start, channel, pageMillisecondsPerMillimeter, axisWidthY, startY, totalContentHeight);
                }

            }
            // Updated on every pass, whatever the point's colour or value, so the next iteration
            // compares against its direct predecessor.
            lastPoint.Index = i;
            lastPoint.Data = channel.DataPoints[i];
        }
        return status;
    }

    private class LastPoint
    {
        public int Index { get; set; }
        public ChannelDataPoint Data { get; set; }
    }

    /// <summary>
    /// Converts a data point to mm from the page top: clamp to the span, override for clip
    /// statuses, and take the fraction down from SpanHigh (log10 or linear). That fraction is
    /// placed in the zone, the VerticalStart–VerticalEnd window is stretched to full height, and
    /// startY is subtracted. For example, span 0–100, value 25, zone 20–80 and a full window give
    /// fraction 0.75, zone 35 %, so 0.65 × 430 = 279.5 mm, or 89.5 on a page starting at 190.
    /// </summary>
    private double GetValueOffset(ChannelDataPoint dataPoint, double startY, double totalContentHeight)
    {
        // yPosition (multiplied by totalContentHeight to get canvas space) is referred to mm early on but ultimately we output in percent so percent has to used throughout content
        double computerPosPercent = 0;
        double maxSpan = Math.Max(dataPoint.Mode.Range.SpanHigh, dataPoint.Mode.Range.SpanLow);
        double minSpan = Math.Min(dataPoint.Mode.Range.SpanHigh, dataPoint.Mode.Range.SpanLow);
        double valueWithinSpan = Math.Max(Math.Min(dataPoint.Value.PointValue, maxSpan), minSpan);
        string getStatus = dataPoint.Mode.Status;

        // Every status accepted by ClipToHighValueStatus is drawn at SpanHigh, and NaN status and
        // every status accepted by ClipToLowValueStatus are drawn at SpanLow.
        if (getStatus != null && ClipToHighValueStatus(getStatus))
        {
            valueWithinSpan = dataPoint.Mode.Range.SpanHigh;
        }

        if (getStatus != null && (getStatus == StatusTypeNameMap.Map[StatusType.NotANumber] || ClipToLowValueStatus(getStatus)))
        {
            valueWithinSpan = dataPoint.Mode.Range.SpanLow;
        }

        if (dataPoint.Mode.Range.IsLogarithmic)
        {
            // Non-positive values and span ends are treated as log 0, i.e. as if they were 1.
            double maxYLog10Value = dataPoint.Mode.Range.SpanHigh <= 0 ? 0 : Math.Log10(dataPoint.Mode.Range.SpanHigh);
            double minYLog10Value = dataPoint.Mode.Range.SpanLow <= 0 ? 0 : Math.Log10(dataPoint.Mode.Range.SpanLow);
            double log10Value = valueWithinSpan <= 0 ? 0 : Math.Log10(valueWithinSpan);
            var log10Spanning = maxYLog10Value - minYLog10Value + 0;
            var log10ConvertedPercent = maxYLog10Value - log10Value;
            computerPosPercent = log10ConvertedPercent / log10Spanning;
        }
        else
        {
            var maxYLogValue = dataPoint.Mode.Range.SpanHigh;
            computerPosPercent = (maxYLogValue - valueWithinSpan) / (dataPoint.Mode.Range.SpanHigh - dataPoint.Mode.Range.SpanLow);
        }

        // Flips zone percent, which counts from the bottom, into a fraction measured from the top.
        computerPosPercent = (100.0 - ((dataPoint.Mode.Range.ZoneHigh - dataPoint.Mode.Range.ZoneLow) * (1 - computerPosPercent) + dataPoint.Mode.Range.ZoneLow)) / 100.0;
        // computer wrong way round for export
        var zeroOrigin = 100.0 / (Definition.VerticalEnd - Definition.VerticalStart);
        var zeroOriginOffset = Definition.VerticalStart / 100.0 * zeroOrigin;
        return ((zeroOrigin * computerPosPercent) - zeroOriginOffset) * totalContentHeight - startY;
    }

    private bool ClipToHighValueStatus(string status)
    {
        bool statusIsClippedToHigh = status == StatusTypeNameMap.Map[StatusType.ABOVE_VALUES_RANGE] || status == StatusTypeNameMap.Map[StatusType.PositivePast9s] || status == StatusTypeNameMap.Map[StatusType.PositiveInfinity];
        return statusIsClippedToHigh;
    }

    private bool ClipToLowValueStatus(string status)
    {
        bool statusIsClippedToLow = status == StatusTypeNameMap.Map[StatusType.NegInfinity] || status == StatusTypeNameMap.Map[StatusType.NegativeBeyond9s] || status == StatusTypeNameMap.Map[StatusType.BELOW_SENSOR_RANGE];
        return statusIsClippedToLow;
    }


    /// <summary>
    /// Same placement as GetValueOffset, but for a fixed limit value on the given range and without
    /// status handling; in log ranges a value within 1e-7 of zero is treated as log 0.
    /// </summary>
    private double GetLimitValueOffset(double startY, double totalContentHeight, ChannelValueRange range, double forcedValue)
    {
        double spanHigh = range.SpanHigh;
        double spanLow = range.SpanLow;
        double zoneHigh = range.ZoneHigh;
        double zoneLow = range.ZoneLow;

        // yPosition (multiplied by totalContentHeight to get canvas space) is referred to mm early on but ultimately we output in percent so percent has to used throughout content
        double currentFullViewPercent = 0;
        double maxSpan = Math.Max(spanHigh, spanLow);
        double minSpan = Math.Min(spanHigh, spanLow);
        double valueWithinSpan = Math.Max(Math.Min(forcedValue, maxSpan), minSpan);

        if (range.IsLogarithmic)
        {
            // set to log value to work out percent
            double maxYLogValue = Math.Log10(range.SpanHigh);
            double minYLogValue = Math.Log10(range.SpanLow);
            double chanValLogVal = Math.Abs(valueWithinSpan) < 1e-7 ? 0 : Math.Log10(valueWithinSpan);
            currentFullViewPercent = (maxYLogValue - chanValLogVal) / (maxYLogValue - minYLogValue);
        }
        else
        {
            var maxYLogValue = range.SpanHigh;
            currentFullViewPercent = (maxYLogValue - valueWithinSpan) / (range.SpanHigh - range.SpanLow);
        }

        currentFullViewPercent = (100.0 - ((zoneHigh - zoneLow) * (1 - currentFullViewPercent) + zoneLow)) / 100.0;
        // we compute values wrong round for exporting (start at bottom instead of top)
        var zeroOrigin = 100.0 / (Definition.VerticalEnd - Definition.VerticalStart);
        var zeroOriginOffset = Definition.VerticalStart / 100.0 * zeroOrigin;
        return ((zeroOrigin * currentFullViewPercent) - zeroOriginOffset) * totalContentHeight - startY;
    }

    /// <summary>
    /// Adds messages to a page, depending on the definition's flags, either as rotated text or as
    /// numbered indicators. Indicator numbers continue from the highest number already in
    /// messageIndicators, or start at 1. messageIndicators is both read and extended, so it is the
    /// running list across pages.
    /// </summary>
    internal virtual void CreateMessages(StringBuilder chartBuilder, double startX, double width, double height, DateTime start, DateTime end, int axisWidthY,
        List<MessageIndicator> messageIndicators)
    {
        if (Definition.IncludeMessages)
        {
            if (Definition.IncludeMessagesInTable)
            {
                // CreateMessageIndicators is lazy, so AddRange is what actually draws the
                // indicators into chartBuilder.
                messageIndicators.AddRange(CreateMessageIndicators(chartBuilder, start, end, width, axisWidthY,
                    messageIndicators.Any() ? messageIndicators.Max(x => x.Number) + 1 : 1));
            }
            else
            {
                CreateMessages(chartBuilder, start, end, width, height, axisWidthY);
            }
        }
    }

    internal virtual bool IsAlarm(MessageType messageType)
    {
        // Builds a throwaway Message only to reuse its classification of the type.
        return new Message { MessageType = messageType }.IsAlarmOrFail;
    }

    internal virtual bool IsAnnotation(MessageType messageType)
    {
        return new Message { MessageType = messageType }.IsAnnotation;
    }

    /// <summary>
    /// Writes each message in the page's time window as vertical text in its own 2.75 mm column
    /// along the bottom, coloured red for alarms, blue for annotations and grey otherwise.
    /// </summary>
    internal virtual void CreateMessages(StringBuilder chartBuilder, DateTime start, DateTime end, double width, double height, int axisWidthY)
    {
        if (Definition.Sample.Messages != null)
        {
            double textWidth = 2.75;
            Action<Message, double, bool> renderMessage = (message, offset, showType) =>
            {
                bool isAlarm = IsAlarm(message.MessageType);
                bool isAnnotation = IsAnnotation(message.MessageType);
                string colour = isAlarm ? "rgb(170,0,0)" : isAnnotation ? "rgb(0,0,170)" : "rgb(85,85,85)";
                string content = WebUtility.HtmlEncode(message.Content);
                if (isAnnotation)
                {
                    // Annotations are prefixed with their creation time converted to local time.
                    content = GetShortDisplayDate(message.Created, Definition.Sample.DaylightSavings, Definition.Sample.TimezoneOffset, GlobalDateFormats.LongFormat) + " " + content;
                }
                chartBuilder.Append(Invariant($"<text x=\"{0.2 + textWidth + axisWidthY + offset}\" y=\"{height - 1.2}\" transform=\"rotate(-90 {0.2 + textWidth + axisWidthY + offset} {height - 0.5})\" text-anchor=\"left\" font-family=\"Arial\" font-size=\"2.5\" style=\"fill:{colour};\">{content} </text>"));
            };
            var allMessages = Definition.Sample.Messages.Where(x => x.Created >= start && x.Created <= end).ToList();
            // When the columns cannot all fit, the first floor(width / 2.75) − 1 messages go in
            // consecutive columns. The last column gets a translated notice as an alarm, padded
            // with stars on both sides toward 144 characters. For example, 180 mm holds 64
            // messages and the notice at 176 mm.
            if (width - (allMessages.Count * textWidth) < 0)    // not enough space for all the messages to print
            {
                double offset = 0;
                allMessages.Take((int)Math.Floor(width / textWidth) - 1).ToList()
                    .ForEach(x =>
                    {
                        renderMessage(x, offset, true);
                        offset += textWidth;
                    });
                var tooManyMsgsMsg = _translations.Translate(TranslationKey.TooManyMessages, Definition.Language);
                var starsLength = (72 * 2 - tooManyMsgsMsg.Length) / 2;
                var stars = new string('*', starsLength);
                var message = $"{stars}{tooManyMsgsMsg}{stars}";
                renderMessage(new Message() { MessageType = MessageType.Alarm, Content = message }, offset, false);
            }
            else // plenty of space so message position is adjusted by time
            {
                // Otherwise each message goes at its time position. A forward pass pushes overlaps
                // right to at least 2.75 mm apart, and a backward pass from width pulls them left
                // so the last fits. For example, width 100 with times at 10, 11 and 99 mm ends at
                // 10, 12.75 and 97.25.
                List<Tuple<double, Message>> positions = new List<Tuple<double, Message>>(); // x-position, message
                Func<double, double> calculateMessagePosition = CalculateLinearScale(0, (end - start).TotalMilliseconds, 0, width);
                double lastTextPosition = 0;
                foreach (var message in allMessages)
                {
                    var xPosition = calculateMessagePosition((message.Created - start).TotalMilliseconds);
                    xPosition = xPosition < lastTextPosition + textWidth ? lastTextPosition + textWidth : xPosition;
                    lastTextPosition = xPosition;
                    positions.Add(new Tuple<double, Message>(xPosition, message));
                }
                lastTextPosition = width;
                foreach (var tuple in positions.ToArray().Reverse())
                {
                    var modifiedPosition = tuple.Item1 > lastTextPosition - textWidth ? lastTextPosition - textWidth : tuple.Item1;
                    lastTextPosition = modifiedPosition;
                    renderMessage(tuple.Item2, modifiedPosition, true);
                }
            }
        }
    }

    /// <summary>
    /// Splits the page time into buckets 6 mm wide, each covering [t, t + width) in time. For every
    /// bucket with messages it draws a numbered ellipse centred on the bucket and yields an
    /// indicator numbered consecutively from nextMessageNumber; red wins over blue, which wins over
    /// grey. The loop runs while the bucket start is not past end, so a bucket starting exactly at
    /// end is checked too.
    /// </summary>
    internal virtual IEnumerable<MessageIndicator> CreateMessageIndicators(StringBuilder chartBuilder, DateTime start, DateTime end,
        double width, int axisWidthY, int nextMessageNumber)
    {
        double indicatorWidth = 6;
        double indicatorWidthInTime = (end - start).TotalMilliseconds / width * indicatorWidth;
        DateTime currentTime = start;
        int indicatorNumber = nextMessageNumber;

        if (Definition.Sample.Messages != null)
        {
            while (currentTime <= end)
            {
                var pictureMessages = Definition.Sample.Messages.Where(x => x.Created >= currentTime && x.Created < (currentTime.AddMilliseconds(indicatorWidthInTime))).ToList();
                if (pictureMessages.Count > 0)
                {
                    string colour = pictureMessages.Any(x => IsAlarm(x.MessageType))
                        ? "rgb(170,0,0)"
                        : pictureMessages.Any(x => IsAnnotation(x.MessageType))
                            ? "rgb(0,0,170)"
                            : "rgb(85,85,85)";
                    chartBuilder.Append(Invariant($"<ellipse") +
                                        Invariant($" cx=\"{0.2 + axisWidthY + (((currentTime - start).TotalMilliseconds / indicatorWidthInTime) * indicatorWidth) + (indicatorWidth / 2.0)}\"") +
                                        Invariant($" cy=\"3\"") +
                                        Invariant($" rx=\"{(indicatorWidth / 2.0) - 0.4}\"") +
                                        Invariant($" ry=\"{indicatorWidth / 3.0}\"") +
                                        Invariant($" fill=\"{colour}\" />"));
                    chartBuilder.Append(Invariant($"<text y=\"4\" x=\"{0.1 + axisWidthY + (((currentTime - start).TotalMilliseconds / indicatorWidthInTime) * indicatorWidth) + (indicatorWidth / 2.0)}\" text-anchor=\"middle\" font-family=\"Arial\" font-size=\"2.5\" fill=\"rgb(255,255,255)\">{indicatorNumber}</text>"));
                    yield return new MessageIndicator { Messages = pictureMessages, StartPosition = currentTime, Number = indicatorNumber++ };
                }
                currentTime = currentTime.AddMilliseconds(indicatorWidthInTime);
            }
        }
    }

    /// <summary>
    /// Treats dateTime as UTC and converts it with the configured offset and daylight rules before
    /// formatting it in the invariant culture.
    /// </summary>
    private string GetShortDisplayDate(DateTime dateTime, DaylightSavings daylightSavings, int timezoneOffset, string format)
    {
        var offsetDateTime = new DateTimeOffset(dateTime, TimeSpan.Zero);
        var localTime = TimeZoneAndDst.ConvertToLocalTime(offsetDateTime, timezoneOffset, daylightSavings.Use, daylightSavings.StartRules, daylightSavings.EndRules);
        return localTime.ToString(format, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Rounds up to the next multiple of the given seconds counted from DateTime tick zero, leaving
    /// exact multiples unchanged; e.g. 10:07:12 with 300 gives 10:10:00, and 86400 gives the next
    /// midnight. The result's Kind is Unspecified.
    /// </summary>
    private DateTime RoundDateTime(DateTime dateTime, int seconds)
    {
        long ticks = TimeSpan.TicksPerSecond * seconds;
        return new DateTime(((dateTime.Ticks + ticks - 1) / ticks) * ticks);
    }
}
