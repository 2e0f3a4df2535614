/*
 * Turns a ChartExportDefinition into SVG strings for printable chart pages. A linear chart is cut
 * into a grid of pages, by time across and by height down. A circular chart is drawn as one page,
 * with time running clockwise from the top. GenerateChartPages stores the definition and makes the
 * instance its own Subordinate; SplitIntoPagesAndRender then works out the paper scale, the
 * segments around the single cursor, the Y-axis widths and milliseconds per millimetre, and lazily
 * yields one page string per RenderChartPage or RenderCircularChartPage call. The drawing helpers
 * read mutable fields set earlier in that sequence (millisecondsPerMillimeter,
 * currentCursorSegments, chart centre, radii, tickTimeScalingFunc), so they give meaningful output
 * only after those steps have run. Data values become vertical millimetres through span, zone and
 * the VerticalStart/VerticalEnd window, and message indicators drawn on linear pages are added to
 * the caller's list while pages are enumerated.
 */
using Evritor.Data;
using Evritor.Reviewer.Common;
using Evritor.Reviewer.Domain;
using Evritor.Reviewer.Domain.Channels;
using Evritor.Reviewer.Domain.Enumerations;
using Evritor.Reviewer.Domain.Exports;
using Evritor.Reviewer.Domain.GroupSamples;
using Evritor.Reviewer.Services.Enumerations;
using Evritor.Reviewer.Services.ExportFormatting.Html.Interfaces;
using Evritor.Reviewer.Services.ExportFormatting.Html.Models;
using Evritor.Reviewer.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;

namespace Evritor.Reviewer.Services.ExportFormatting.Html
{
    /// <summary>
    /// All geometry is written in SVG user units that equal millimetres, because each page's
    /// viewBox has the same numbers as its width and height in mm. An instance keeps per-export
    /// state in fields, so one instance should render one export at a time.
    /// </summary>
    public class SvgChartFormatter : ExportFormatter, ISvgChartFormatter
    {
        /// <summary>
        /// Height in mm of the strip under each page's plot that holds the X axis. The same value
        /// also serves as the count of circular grid steps, the 10-second tick candidate, the 10%
        /// ring step and the cap of ten circular scale channels.
        /// </summary>
        private const int _axisHeightX = 10;
        private const int _axisWidthScale = 5;
        private const int _axisWidthNames = 3;
        private const int _axisWidthpadding = 1;
        private const int _characterHeight = 2;
        private const int _yAxisDigitalPrecision = 2;
        private readonly ITranslations _translations;
        /// <summary>
        /// Set to 17 and 8 at the start of SplitIntoPagesAndRender. lowerRadialOffset becomes the
        /// inner radius of the circular plot, and upperRadialOffset is the gap kept between the
        /// outer radius and the top of the chart.
        /// </summary>
        private int lowerRadialOffset;
        private int upperRadialOffset;
        /// <summary>
        /// Circle centre in mm, assigned in RenderCircularChartPage. chartCenterX is shifted again
        /// after the circular Y axes are drawn, so helpers called later use the shifted value.
        /// </summary>
        private int chartCenterX;
        private int chartCenterY;
        private double lengthOfChartInMs;        // total duration of each graph
        private double scaleToFitTrueSize;  //is the scaling factor to get the length of chart to match desired mm scale at 100% print size.
        /// <summary>
        /// Horizontal time scale of linear pages. It is computed only in the linear branch of
        /// SplitIntoPagesAndRender and is read by CalculateAllocatedWidth, RenderChartPage and
        /// CreateChartXAxis.
        /// </summary>
        private double millisecondsPerMillimeter;
        /// <summary>
        /// Maps DateTime ticks between the sample start and sample end onto 0 to 2π radians, so the
        /// whole sample makes one turn of the circular chart. It is set in RenderCircularChartPage
        /// before any radial helper uses it.
        /// </summary>
        private Func<double, double> tickTimeScalingFunc;
        private Func<double, double> angleScaleFunc;
        private Func<double, double> radiusScaleFunc;
        /// <summary>
        /// Set to zero in RenderCircularChartPage. swirlRadians is added to label angles in
        /// CreateRadialYAxisMarkerText, scaled by how far out each ring lies, so with zero it has
        /// no effect.
        /// </summary>
        private float swirlDegrees;
        private double swirlRadians;
        /// <summary>
        /// Ring bounds of the circular plot: the inner radius equals lowerRadialOffset and the
        /// outer radius is the centre Y minus upperRadialOffset. Radial lines for cursor, segments
        /// and grid run between these two values.
        /// </summary>
        private float radialXAxisOuterRadius;
        private float radialXAxisInnerRadius;
        /// <summary>
        /// Upper bound on the summed width of the Y axes drawn on a circular page (the
        /// restrictNumYAxes path in CreateChartYAxis). RenderCircularChartPage overwrites it with a
        /// per-paper value before it is used.
        /// </summary>
        private int _maxWidthForCircularChartYAxes = 100;
        /// <summary>
        /// Holds Left, Right, Top and Bottom of the circular page in mm, as ints. Because it is
        /// dynamic, the arithmetic on these members is bound at run time; with int members, the
        /// division by 2 stays integer division.
        /// </summary>
        private dynamic innerFrame = new System.Dynamic.ExpandoObject();
        /// <summary>
        /// Segments of the sample that contain the single cursor, or every segment when none does.
        /// The Y-axis width, Y-axis drawing and circular scale labels all iterate this list, so it
        /// must be filled before they run.
        /// </summary>
        private List<GroupSampleSegment> currentCursorSegments;

        public SvgChartFormatter(ITranslations translations)
            : base(translations)
        {
            _translations = translations;
        }

        /// <summary>
        /// Every drawing step is called through this property rather than directly on this.
        /// Whatever instance it holds, set to this by GenerateChartPages, receives those internal
        /// virtual calls.
        /// </summary>
        internal SvgChartFormatter Subordinate { get; set; }

        internal ChartExportDefinition Definition { get; set; }

        /// <summary>
        /// Definition and Subordinate are assigned at once, but the returned sequence is lazy. No
        /// page is built, and messageIndicators is not filled, until the caller enumerates it. Each
        /// MoveNext renders the next page.
        /// </summary>
        public IEnumerable<string> GenerateChartPages(ChartExportDefinition exportDefinition, List<MessageIndicator> messageIndicators)
        {
            Subordinate = this;
            Definition = exportDefinition;
            return SplitIntoPagesAndRender(messageIndicators);
        }

        /// <summary>
        /// Iterator: every field set here is assigned on the first MoveNext. Pages come out column
        /// by column: all vertical pages of the first time slice, then those of the next.
        /// </summary>
        internal virtual IEnumerable<string> SplitIntoPagesAndRender(List<MessageIndicator> messageIndicators)
        {
            lowerRadialOffset=17;
            upperRadialOffset=8;
            // Factor applied to physical units (mm, inches, mm/hour) so that printed lengths match
            // at 100% print size. Portrait sizes get a factor below 1, landscape sizes get 1, and
            // any other paper size uses the A4 portrait factor.
            switch (Definition.PaperSize)
            {
                case PaperSize.A4:
                    scaleToFitTrueSize = 0.9353;
                    break;
                case PaperSize.A4Landscape:
                    scaleToFitTrueSize = 1;
                    break;
                case PaperSize.Letter:
                    scaleToFitTrueSize = 0.879;
                    break;
                case PaperSize.LetterLandscape:
                    scaleToFitTrueSize = 1;
                    break;
                default:
                    scaleToFitTrueSize = 0.9353;
                    break;
            }

            // A segment matches when it starts strictly before the cursor and ends at or after it.
            // A cursor placed exactly on a segment's start therefore matches only the segment that
            // ends there.
            currentCursorSegments = Definition.Sample.Segments.Where(s =>
                s.Start < Definition.SingleCursorPos &&
                s.End >= Definition.SingleCursorPos).ToList();

            // With no match, every segment is used, so the Y axes for all value ranges are still
            // drawn.
            if (!currentCursorSegments.Any())
            {
                currentCursorSegments = Definition.Sample.Segments;
            }

            // Plot height of one page: the smaller of chart and content height, minus the X-axis
            // strip. Example: ChartHeight 150 and ContentHeight 180 give 150 − 10 = 140.
            int allocatedContentHeight = (Definition.ChartHeight < Definition.ContentHeight ? Definition.ChartHeight : Definition.ContentHeight)-_axisHeightX;
            // Linear charts measure label room against the plot height. Circular charts use half
            // the page height, i.e. the radius. Both subtract 8 + 17. Example with 140: linear
            // gives 140 − 25 = 115; circular gives (140 + 10) / 2 − 25 = 50, using integer
            // division.
            int circularContentOffset = ((Definition.ChartType == "linear") ? allocatedContentHeight : ((allocatedContentHeight+_axisHeightX)/2))-upperRadialOffset-lowerRadialOffset;        // allocates space for the Y axes - linear has one line of space and cirular has 2                   
            // The value passed in limits how tall a column of channel names may grow before
            // GetAxisWidth starts another column. The result is a lazy sequence, re-evaluated each
            // time it is enumerated.
            IEnumerable<int> axisWidths = CalculateYAxisWidths(circularContentOffset);
            int axisWidthY = axisWidths.Sum();
            // Horizontal room per page left for the plot once all Y axes are placed on the left.
            int roomPerPageMm = Definition.ContentWidth - axisWidthY;

            lengthOfChartInMs = (Definition.End - Definition.Start).TotalMilliseconds;
            // Dry run of the vertical paging loop, to learn the total plotted height. Each page
            // after the first also loses one X-axis strip. Example: ChartHeight 300, ContentHeight
            // 180 → page 0 takes 170, page 1 is cut to 300 − 170 − 10 = 120, and the loop stops at
            // 290 + 20 ≥ 300, giving 290.
            double contentHeightProcessed = 0;
            int verticalPages = 0;

            // find the total amount of content
            while (contentHeightProcessed + _axisHeightX * verticalPages < Definition.ChartHeight)
            {
                contentHeightProcessed += CalculateAllocatedHeight(contentHeightProcessed, verticalPages);
                verticalPages++;
            }
            // Sum of plot heights over all vertical pages, without the X-axis strips. Value, grid
            // and axis positions are computed against this full height and then offset by each
            // page's startY, so the pages join up.
            double totalContentHeight = contentHeightProcessed;

            // Circular output is a single page. It overwrites Definition's vertical window to the
            // full 0–100 range, so any zoom is ignored and the Definition object is changed for
            // later readers.
            if (Definition.ChartType == "circular")
            {
                double heightAllocated = CalculateAllocatedHeight(0, 0);
                Definition.VerticalEnd = 100;
                Definition.VerticalStart = 0;
                yield return RenderCircularChartPage(0, 0, roomPerPageMm, heightAllocated, axisWidthY, axisWidths, totalContentHeight);
            }
            else
            {
                // Fixed scaling turns a user rate into ms per mm. Rates per hour are divided by
                // scaleToFitTrueSize-adjusted hours; example: 20 mm/hour on a landscape sheet
                // gives 3,600,000 / 20 = 180,000 ms per mm (3 minutes per mm). Per-page units
                // divide by roomPerPageMm instead and ignore the paper factor. Unknown units fall
                // to the mm/hour case.
                if (Definition.UseFixedScaling)
                {
                    switch (Definition.UseFixedScalingUnits)
                    {
                        case "mm/hour":
                        default:
                            millisecondsPerMillimeter = (scaleToFitTrueSize * 3600000.0) / Definition.UseFixedScalingValue;
                            break;
                        case "inches/hour":
                            millisecondsPerMillimeter = (scaleToFitTrueSize * 3600000.0) / (Definition.UseFixedScalingValue * 25.4);
                            break;
                        case "minutes/page":
                            millisecondsPerMillimeter = (Definition.UseFixedScalingValue * 60000) / roomPerPageMm;
                            break;
                        case "hours/page":
                            millisecondsPerMillimeter = (Definition.UseFixedScalingValue * 3600000) / roomPerPageMm;
                            break;
                        case "days/page":
                            millisecondsPerMillimeter = (Definition.UseFixedScalingValue * 3600000 * 24) / roomPerPageMm;
                            break;
                    }
                }
                else
                {
                    // Fit-to-size scaling. "pages" (also the default) spreads the whole span over
                    // FitToPagesLength pages; example: 24 h = 86,400,000 ms on 2 pages of 250 mm
                    // gives 172,800 ms per mm. "mm" and "inches" stretch the span over that
                    // physical length, adjusted by the paper factor.
                    switch (Definition.FitToPagesUnits)
                    {
                        case "pages":
                        default:
                            millisecondsPerMillimeter = lengthOfChartInMs / (Definition.FitToPagesLength * roomPerPageMm);
                            break;
                        case "mm":
                            millisecondsPerMillimeter = scaleToFitTrueSize * (lengthOfChartInMs / Definition.FitToPagesLength);
                            break;
                        case "inches":
                            millisecondsPerMillimeter = scaleToFitTrueSize * (lengthOfChartInMs / (Definition.FitToPagesLength * 25.4));
                            break;
                    }
                }

                double contentWidthProcessed = 0;

                // With FitToPages in "pages" units, the count is taken as given. Otherwise it is
                // the span in pages, truncated to three decimals before rounding up, so an
                // overflow under a thousandth of a page adds no page. Example: 2.0004 → 2, but 2.3
                // → 3.
                int maxNumPages = (Definition.FitToPages && Definition.FitToPagesUnits == "pages") ? Definition.FitToPagesLength : (int)Math.Ceiling((Math.Truncate((lengthOfChartInMs / millisecondsPerMillimeter / (roomPerPageMm) * 1000.0))) / 1000);
                // print the horizontal pages 
                for (int horizontalPage = 1; horizontalPage <= maxNumPages; horizontalPage++)
                {
                    // Only the last horizontal page is narrowed to the time that is left. Earlier
                    // pages use the full plot width.
                    double widthAllocated = horizontalPage == maxNumPages
                        ? CalculateAllocatedWidth(contentWidthProcessed, axisWidthY)
                        : roomPerPageMm;

                    // Same vertical paging as the dry run above, repeated for every time slice, so
                    // each page's height and startY match totalContentHeight.
                    contentHeightProcessed = 0;
                    verticalPages = 0;

                    // print the vertical pages
                    while (contentHeightProcessed + _axisHeightX * verticalPages < Definition.ChartHeight)
                    {
                        double heightAllocated = CalculateAllocatedHeight(contentHeightProcessed, verticalPages);

                        // startX and startY are the mm offsets of this page inside the full chart.
                        // RenderChartPage turns startX back into a time through
                        // millisecondsPerMillimeter.
                        yield return RenderChartPage(contentWidthProcessed, contentHeightProcessed, widthAllocated, heightAllocated, axisWidthY, messageIndicators, axisWidths, totalContentHeight);
                        contentHeightProcessed += heightAllocated;
                        verticalPages++;
                    }

                    contentWidthProcessed += widthAllocated;
                }
            }
        }

        /// <summary>
        /// Returns a straight-line map from [minX, maxX] onto [minY, maxY]. It extrapolates beyond
        /// the ends, and with minX equal to maxX it divides by zero in double arithmetic. Example:
        /// (0, 100, 0, 2π) maps 25 to π/2.
        /// </summary>
        public static Func<double, double> CalculateLinearScale(double minX, double maxX, double minY, double maxY)
        {
            return value => minY + (value - minX) * (maxY - minY) / (maxX - minX);
        }

        /// <summary>
        /// Width in mm needed for the remaining time. Example: 10 h = 36,000,000 ms at 144,000
        /// ms/mm with 100 mm per page: after 200 mm, 28,800,000 ms are used, 7,200,000 ms remain, a
        /// full page would hold 14,400,000, so the width becomes 50 mm.
        /// </summary>
        private double CalculateAllocatedWidth(double contentWidthProcessed, int axisWidthY)
        {
            double widthAllocated = Definition.ContentWidth - axisWidthY;
            double processedTicks = contentWidthProcessed * millisecondsPerMillimeter;            // to determine if it is the last page
            double amountLeft = lengthOfChartInMs - processedTicks;

            // reduce the width to only display what is needed
            if (widthAllocated * millisecondsPerMillimeter > amountLeft)
            {
                widthAllocated = amountLeft / millisecondsPerMillimeter;
            }

            return widthAllocated;
        }

        private double CalculateAllocatedHeight(double contentHeightProcessed, int verticalPages)
        {
            // Full page plot height by default. It is cut when the remaining chart height, after
            // one X-axis strip per page already placed, is smaller. The traced example at the top
            // of SplitIntoPagesAndRender shows both cases.
            double heightAllocated = Definition.ContentHeight - _axisHeightX;
            // reduce the height to only display what is needed - additionally the Y axis occupies the top row
            if (contentHeightProcessed + heightAllocated > Definition.ChartHeight - _axisHeightX * verticalPages)
            {
                heightAllocated = Definition.ChartHeight - contentHeightProcessed - (_axisHeightX * verticalPages);
            }
            return heightAllocated;
        }

        /// <summary>
        /// Iterator yielding one width per value range that has at least one visible channel,
        /// across all current cursor segments, in segment order. When nothing is yielded it yields
        /// a single 5 mm placeholder, which matches the grey line CreateChartYAxis draws at x = 5
        /// when no axis is drawn.
        /// </summary>
        internal virtual IEnumerable<int> CalculateYAxisWidths(double contentHeight)
        {
            // limit to reasonable X axes width
            int width = 0;
            foreach (var header in currentCursorSegments)
            {
                foreach (var valueRange in header.ValueRanges.Where(x => x.Channels.Any(y => !y.HiddenScale)))
                {
                    int axisWidth = GetAxisWidth(valueRange, contentHeight);
                    width += axisWidth;
                    yield return axisWidth;
                }
            }
            if (width == 0)
            {
                yield return 5;
            }
        }

        /// <summary>
        /// Starts from 8 mm for ticks and labels. It adds 3 mm for each extra column of channel
        /// names, begun when the names stacked so far (2 mm per character plus 1) already exceed
        /// contentHeight. Example with contentHeight 50 and three 20-character names: 41, then 82,
        /// then the third name opens a column, giving 11 mm.
        /// </summary>
        private int GetAxisWidth(GroupSampleValueRange valueRange, double contentHeight)
        {
            int offset = 8;
            int height = 0;
            foreach (var location in valueRange.Channels.Where(x => !x.HiddenScale))
            {
                if (height > contentHeight)
                {
                    height = 0;
                    offset += 3;
                }
                height += location.ChannelName.Length * 2 + 1;
            }
            return offset;
        }

        /// <summary>
        /// startX in mm becomes the page's start time, and width in mm becomes its span. The SVG is
        /// 10 mm taller than the plot for the X-axis strip. Drawing order matters because SVG
        /// paints in document order: the grid and series go first, the white Y- and X-axis
        /// backgrounds then cover series that run past the plot, and delimiters, cursors and
        /// messages stay on top.
        /// </summary>
        internal virtual string RenderChartPage(double startX, double startY, double width, double height, int axisWidthY, List<MessageIndicator> messageIndicators, IEnumerable<int> axisWidths, double totalContentHeight)
        {
            DateTime pageStart = Definition.Start.AddMilliseconds(startX * millisecondsPerMillimeter);

            // calculate the time based on the horizontal offset
            DateTime pageEnd = pageStart.AddMilliseconds(width * millisecondsPerMillimeter);

            var chartBuilder = new StringBuilder();
            chartBuilder.Append(FormattableString.Invariant($"<svg width=\"{width + axisWidthY}mm\" height=\"{height + 10}mm\" viewBox=\"0 0 {width + axisWidthY} {height + 10}\" style=\"overflow:hidden;\"><g>"));

            Subordinate.CreateGridLines(chartBuilder, startX, startY, height, width, axisWidthY, totalContentHeight);
            Subordinate.CreateChartSeries(chartBuilder, startX, width, height, startY, pageStart, pageEnd, axisWidthY, totalContentHeight);

            if (axisWidths.Any())
            {
                // Linear pages pass false, so every visible value range gets an axis, whatever its
                // total width.
                Subordinate.CreateChartYAxis(chartBuilder, height, startY, axisWidths.ToList(), totalContentHeight, false);
            }

            Subordinate.CreateChartXAxis(chartBuilder, height, startX, width, pageStart, pageEnd, axisWidthY);
            Subordinate.CreateSegmentDelimiters(chartBuilder, pageStart, pageEnd, height, width, axisWidthY, totalContentHeight);
            Subordinate.CreateCursorPositions(chartBuilder, pageStart, pageEnd, height, width, axisWidthY, totalContentHeight);
            Subordinate.CreateMessages(chartBuilder, startX, width, height, pageStart, pageEnd, axisWidthY, messageIndicators);

            chartBuilder.Append(FormattableString.Invariant($"</g></svg>"));

            return chartBuilder.ToString();
        }

        /// <summary>
        /// Uses the page's own ms per mm, derived from its time span and width. Example: a 1 h page
        /// 100 mm wide gives 36,000 ms/mm, so a segment starting 30 minutes in lands 50 mm right of
        /// the axes. Only segments starting after the page start are drawn, and only when the
        /// sample has more than one segment.
        /// </summary>
        internal virtual void CreateSegmentDelimiters(StringBuilder chartBuilder, DateTime start, DateTime end, double height, double width, double axisWidthY, double totalContentHeight)
        {
            double currentPageMsPerMm = (end - start).TotalMilliseconds / width;

            if (Definition.Sample.Segments.Count > 1)
            {
                foreach (var segment in Definition.Sample.Segments)
                {
                    DateTime segmentStart = segment.Start;

                    if (segment.Start > start)
                    {
                        // Segments starting after the page end give x values past the viewBox. The
                        // line runs to totalContentHeight, past this page's height;
                        // overflow:hidden on the svg clips both.
                        var offset = (segmentStart - start).TotalMilliseconds / currentPageMsPerMm + axisWidthY;

                        chartBuilder.Append(
                            FormattableString.Invariant($"<line x1=\"{offset}\" x2=\"{offset}\" y1=\"{0}\" y2=\"{totalContentHeight}\"") +
                            $" style=\"stroke-dasharray:2,0.5;stroke-width:.15;stroke:rgb(10,10,10);shape-rendering:geometricPrecision;\" />");
                    }
                }
            }
        }

        /// <summary>
        /// Circular counterpart of CreateSegmentDelimiters. The segment start is turned into an
        /// angle by tickTimeScalingFunc, and x = sin, y = −cos puts 0 rad at the top with angles
        /// growing clockwise in SVG's downward Y. The dashed line runs from the inner to the outer
        /// radius.
        /// </summary>
        internal virtual void CreateRadialSegmentDelimiters(StringBuilder chartBuilder)
        {
            if (Definition.Sample.Segments.Count > 1)
            {
                foreach (var segment in Definition.Sample.Segments)
                {
                    if (segment.Start > Definition.Start)
                    {
                        double radiansStart = tickTimeScalingFunc(segment.Start.Ticks);
                        float xStart1 = (float)Math.Sin(radiansStart) * radialXAxisInnerRadius + chartCenterX;
                        float yStart1 = (float)(-Math.Cos(radiansStart)) * radialXAxisInnerRadius + chartCenterY;
                        string xyStart = FormattableString.Invariant($"<path d=\"M{xStart1},{yStart1}");
                        float xStart2 = (float)Math.Sin(radiansStart) * radialXAxisOuterRadius + chartCenterX;
                        float yStart2 = (float)(-Math.Cos(radiansStart)) * radialXAxisOuterRadius + chartCenterY;
                        string xy = FormattableString.Invariant($"L{xStart2},{yStart2}");
                        string style = FormattableString.Invariant($"\" style=\"stroke-dasharray:2,0.5;stroke-width:.15;stroke:rgb(10,10,10);shape-rendering:geometricPrecision;\" />");
                        chartBuilder.Append(xyStart + xy + style);
                    }
                }
            }
        }

        /// <summary>
        /// Not drawn for spreadsheet charts, and only drawn when the ShowCursor detail setting is
        /// true. Each cursor inside the page's time span gets a blue vertical line and a label
        /// rotated −90°, so it reads upward, placed 0.75 mm left of the line at y = 15.
        /// </summary>
        internal virtual void CreateCursorPositions(StringBuilder chartBuilder, DateTime start, DateTime end, double height, double width, double axisWidthY, double totalContentHeight)
        {
            if (Definition.ChartType != "spreadsheet")
            {
                if (Definition.PrintDetailSettings.Any(x => x.Key == "ShowCursor" && x.Value))
                {
                    int textRotation = -90;
                    int cursorTextHeight = 16 - 1;
                    double currentPageMsPerMm = (end - start).TotalMilliseconds / width;

                    if ((Definition.SingleCursorPos >= start &&
                         Definition.SingleCursorPos <= end))
                    {
                        // The label says "Cursor 1" only when a distinct second cursor exists;
                        // otherwise it uses the plain cursor text.
                        string cursor1 = Definition.DualCursorPos != Definition.SingleCursorPos ? _translations.Translate(TranslationKey.Cursor1, Definition.Language) : _translations.Translate(TranslationKey.Cursor, Definition.Language);
                        double cursor1X = (Definition.SingleCursorPos - start).TotalMilliseconds / currentPageMsPerMm + axisWidthY;
                        double cursor1X_Adjusted = cursor1X - .75;
                        chartBuilder.Append(
                            FormattableString.Invariant($"<line x1=\"{cursor1X}\" x2=\"{cursor1X}\" y1=\"{0}\" y2=\"{totalContentHeight}\"") +
                            $" style=\"stroke-width:.25;stroke:rgb(80,80,200);shape-rendering:geometricPrecision;\" />");
                        chartBuilder.Append(
                            FormattableString.Invariant($"<text x=\"{cursor1X_Adjusted}\" y=\"{cursorTextHeight}\" transform=\"rotate({textRotation} {cursor1X_Adjusted} {cursorTextHeight})\"") +
                            FormattableString.Invariant($"font-family=\"Arial\" font-size=\"2.75\" fill-opacity=\"0.4\" style=\"fill:rgb(80,80,200);\">{cursor1}</text>"));
                    }

                    // The second cursor is drawn only when it differs from the first and falls
                    // within this page.
                    if (Definition.DualCursorPos != Definition.SingleCursorPos &&
                        (Definition.DualCursorPos >= start &&
                         Definition.DualCursorPos <= end))
                    {
                        string cursor2 = _translations.Translate(TranslationKey.Cursor2, Definition.Language);
                        double cursor2X = (Definition.DualCursorPos - start).TotalMilliseconds / currentPageMsPerMm + axisWidthY;
                        double cursor2_adjusted = cursor2X - .75;
                        chartBuilder.Append(
                            FormattableString.Invariant($"<line x1=\"{cursor2X}\" x2=\"{cursor2X}\" y1=\"{0}\" y2=\"{totalContentHeight}\"") +
                            $" style=\"stroke-width:.25;stroke:rgb(80,80,200);shape-rendering:geometricPrecision;\" />");
                        chartBuilder.Append(
                            FormattableString.Invariant($"<text x=\"{cursor2_adjusted}\" y=\"{cursorTextHeight}\" transform=\"rotate({textRotation} {cursor2_adjusted} {cursorTextHeight})\"") +
                            FormattableString.Invariant($"font-family=\"Arial\" font-size=\"2.75\" style=\"fill:rgb(80,80,200);\">{cursor2}</text>"));
                    }

                }
            }
        }

        /// <summary>
        /// Radial cursor line at the angle of SingleCursorPos, drawn when ShowCursor is on. It is
        /// drawn without checking that the cursor falls inside the sample.
        /// </summary>
        internal virtual void CreateCircularCursorPosition(StringBuilder chartBuilder)
        {
            if (Definition.PrintDetailSettings.Any(x => x.Key == "ShowCursor" && x.Value))
            {
                double x = 0;
                double y = 0;
                double rotation = 0;
                string cursorString = _translations.Translate(TranslationKey.Cursor, Definition.Language);
                double radians = tickTimeScalingFunc(Definition.SingleCursorPos.Ticks);
                float xStart1 = (float)Math.Sin(radians) * radialXAxisInnerRadius + chartCenterX;
                float yStart1 = (float)(-Math.Cos(radians)) * radialXAxisInnerRadius + chartCenterY;
                string xyStart = FormattableString.Invariant($"<path d=\"M{xStart1},{yStart1}");
                float xStart2 = (float)Math.Sin(radians) * radialXAxisOuterRadius + chartCenterX;
                float yStart2 = (float)(-Math.Cos(radians)) * radialXAxisOuterRadius + chartCenterY;
                string xy = FormattableString.Invariant($"L{xStart2},{yStart2}");
                string style = FormattableString.Invariant($"\" style=\"stroke:rgb(80,80,200)\" stroke-width=\"0.25\" fill=\"none\"/>");
                chartBuilder.Append(xyStart + xy + style);

                // The label is placed on the horizontal radius through the centre and then rotated
                // about the centre onto the cursor line. On the right half (0–180°) it sits near
                // the outer radius, moved left 1.5 mm per character, and rotates by angle − 90;
                // for example 90° (3 o'clock) gives no rotation. On the left half it starts 1 mm
                // inside the left edge and rotates by angle + 90.
                double angleDegrees = radians * 180 / Math.PI;
                if (angleDegrees >= 0 && angleDegrees <= 180) // half circle upper
                {
                    x = (chartCenterX + radialXAxisOuterRadius) - (cursorString.Length * 1.5);
                    y = chartCenterY;
                    rotation = angleDegrees - 90;
                }
                else
                {
                    x = (chartCenterX - radialXAxisOuterRadius) + 1;
                    y = chartCenterY;
                    rotation = angleDegrees + 90;
                }
                chartBuilder.Append(
                    FormattableString.Invariant($"<text x=\"{x}\" y=\"{y}\" transform=\"rotate({rotation} {chartCenterX} {chartCenterY})\"") +
                    FormattableString.Invariant($" font-family=\"Arial\" font-size=\"2.75\" fill-opacity=\"0.9\" style=\"fill:rgb(80,80,200);\">{cursorString}</text>"));
            }
        }

        /// <summary>
        /// Draws one vertical axis per visible value range of the current segments; each axis line
        /// sits at the running sum of widths, e.g. widths [8, 11] put lines at x = 8 and x = 19. It
        /// returns 12 per axis drawn. The offsets start at zero, so modified heights equal the
        /// inputs. Linear charts use NumMajorGridLines divisions, circular charts use 10.
        /// </summary>
        internal virtual int CreateChartYAxis(StringBuilder chartBuilder, double height, double startY, List<int> axisWidths, double totalContentHeight, bool restrictNumYAxes)
        {
            int upperOffset = 0;
            int lowerOffset = 0;

            double modifiedHeightGrid = height - upperOffset - lowerOffset;
            double modifiedHeightContent = totalContentHeight - upperOffset - lowerOffset;
            int allocatedContentHeight = (Definition.ChartHeight < Definition.ContentHeight ? Definition.ChartHeight : Definition.ContentHeight) - _axisHeightX;
            double gridHeight = modifiedHeightContent / (Definition.ChartType == "linear" ? Definition.NumMajorGridLines : 10);
            // scroll down - start at zero and then calculate up the axis
            double startOffset = 0 - startY % gridHeight;

            if (Definition.ChartType == "linear")
            {
                // White background under the axes hides series points plotted left of the axis
                // edge. It extends 20 mm below the plot, into the X-axis strip.
                chartBuilder.Append(FormattableString.Invariant($"<rect x=\"0\" y=\"0\" width=\"{axisWidths.Sum()}\" height=\"{modifiedHeightGrid + 20}\"  fill=\"white\" />"));
            }
            int i = 0;
            int offset = 0;
            int numYAxes = 0;
            foreach (var segment in currentCursorSegments)
            {
                // The index into axisWidths restarts at 0 for each segment and is held at the last
                // entry once it runs past the end of the list.
                int axisWidthIndex = 0;
                for (int j = 0; j < segment.ValueRanges.Count; j++)
                {

                    GroupSampleValueRange sampleValueRange = segment.ValueRanges[j];
                    if (sampleValueRange.Channels.Any(x => !x.HiddenScale))
                    {
                        // When restrictNumYAxes is true (circular pages), a range is skipped if
                        // its axis would bring the total to _maxWidthForCircularChartYAxes or
                        // more. A later, narrower range can still be drawn.
                        if (offset + axisWidths[axisWidthIndex] < _maxWidthForCircularChartYAxes || !restrictNumYAxes)
                        {
                            i += 12;
                            offset += axisWidths[axisWidthIndex];
                            MakeAxesWithMarkerValues(sampleValueRange, chartBuilder, modifiedHeightGrid, modifiedHeightContent, offset, startOffset, upperOffset, startY, gridHeight, height, allocatedContentHeight);
                            numYAxes++;
                            axisWidthIndex++;
                            if (axisWidthIndex >= axisWidths.Count)
                            {
                                axisWidthIndex = axisWidths.Count - 1;
                            }
                        }
                    }
                }
            }

            // With no axis drawn, a grey line at x = 5 marks the plot edge, matching the 5 mm
            // placeholder width.
            if (numYAxes == 0)
                chartBuilder.Append(FormattableString.Invariant($"<line x1=\"5\" x2=\"5\" y1=\"0\" y2=\"{modifiedHeightGrid + 20}\" style=\"stroke-width:.25;stroke:rgb(185,185,185);shape-rendering:geometricPrecision;\" />"));

            return i;
        }

        /// <summary>
        /// Draws one axis at x = offset: a label made of rotated channel-name tspans coloured by
        /// the range's normal or alternative colour, tick marks with values, a light full-height
        /// line, and a black line spanning only the outermost ticks. The label font shrinks in
        /// proportion to this page's height over the first page's height; e.g. 120 / 140 gives
        /// about 2.36 instead of 2.75.
        /// </summary>
        private void MakeAxesWithMarkerValues(GroupSampleValueRange valueRange, StringBuilder chartBuilder, double modifiedHeight, double modifiedHeightContent, double offset, double startOffset, int upperOffset, double startY, double gridHeight, double height, double firstPageContentHeight)
        {
            int height_counter = int.MaxValue;
            int offsetMultiplier = 3;

            var locations = valueRange.Channels.Where(x => !x.HiddenScale);
            foreach (var location in locations)
            {
                // height_counter starts at int.MaxValue, so the first channel always opens a
                // <text>. Each later overflow past modifiedHeightContent closes the current text
                // and opens a new column 3 mm further left: the first column is at offset − 5, the
                // next at offset − 8.
                if (height_counter > modifiedHeightContent)
                {
                    if (height_counter != int.MaxValue)
                    {
                        chartBuilder.Append(FormattableString.Invariant($"</text>"));
                    }

                    chartBuilder.Append(FormattableString.Invariant($"<text x=\"{offset - offsetMultiplier - 2}\" y=\"{modifiedHeight / 2}\" transform=\"rotate(-90 {offset - offsetMultiplier - 2} {modifiedHeight / 2})\" text-anchor=\"middle\" font-family=\"Arial\" font-size=\"{2.75 * height / firstPageContentHeight}\">"));
                    height_counter = 0;
                    offsetMultiplier += 3;
                }

                // Same length estimate as GetAxisWidth (2 per character plus 1), so the columns
                // drawn here match the width reserved there.
                height_counter += location.ChannelName.Length * 2 + 1;

                chartBuilder.Append(FormattableString.Invariant($"<tspan style=\"fill:{WebUtility.HtmlEncode(valueRange.IsNormal ? location.NormalColor : location.AlternativeColor)}\">&nbsp;&nbsp;{WebUtility.HtmlEncode(location.ChannelName)}&nbsp;&nbsp;</tspan>"));
            }

            // Units come from the first channel of the range, even if that channel's scale is
            // hidden. They are omitted when empty or a single space.
            if (!string.IsNullOrEmpty(valueRange.Channels[0].Units) && valueRange.Channels[0].Units != " ")
            {
                chartBuilder.Append(FormattableString.Invariant($"<tspan style=\"fill:#000\">&nbsp;&nbsp;({WebUtility.HtmlEncode(valueRange.Channels[0].Units)})&nbsp;&nbsp;</tspan>"));
            }

            chartBuilder.Append(FormattableString.Invariant($"</text>"));

            List<AxisTextAndPosition> markers = GenerateAxisValues(modifiedHeight, startOffset, upperOffset, startY, gridHeight, valueRange, modifiedHeightContent);

            // minAxisPosition starts at the page height and maxAxisPosition at 0, so the black
            // axis line covers exactly the span between the outermost ticks.
            double minAxisPosition = height;
            double maxAxisPosition = 0;

            foreach (var marker in markers)
            {
                var tickPosition = marker.AxisPosition;

                minAxisPosition = Math.Min(tickPosition, minAxisPosition);
                maxAxisPosition = Math.Max(tickPosition, maxAxisPosition);

                int rotationVal = -90;
                // Labelled ticks are drawn longer and thicker (1.5 mm, .2) than unlabelled ones
                // (1.2 mm, .15).
                double strokeWidth = marker.AxisText != string.Empty ? .2 : .15;
                double textXPosition = marker.AxisText != string.Empty ? 1.5 : 1.2;
                // Labels are rotated −90°, so the anchor works vertically. A label pushed below
                // its tick (the tick at y = 0) gets "end" and extends downward into the plot. A
                // label pushed above (the tick at the page height) gets "start" and extends
                // upward. Unmoved labels are centred on the tick.
                string anchor = marker.AxisTextPosition == marker.AxisPosition ? "middle" : (marker.AxisTextPosition > marker.AxisPosition ? "end" : "start");
                chartBuilder.Append(FormattableString.Invariant($"<line x1=\"{offset - textXPosition}\" x2=\"{offset}\" y1=\"{tickPosition}\" y2=\"{tickPosition}\"") +
                                                    FormattableString.Invariant($" style=\"stroke-width:{strokeWidth};stroke:rgb(0,0,0);shape-rendering:geometricPrecision;\" />"));

                chartBuilder.Append(FormattableString.Invariant($"<text x=\"{offset - 2.5}\" y=\"{marker.AxisTextPosition}\" transform=\"rotate({rotationVal} {offset - 2.5} {marker.AxisTextPosition})\"") +
                                                    FormattableString.Invariant($" text-anchor={anchor} font-family=\"Arial\" font-size=\"2.75\" style=\"fill:rgb(80,80,80);\">{marker.AxisText}</text>"));
            }

            chartBuilder.Append(FormattableString.Invariant($"<line x1=\"{offset}\" x2=\"{offset}\" y1=\"{upperOffset}\" y2=\"{modifiedHeight}\"") +
                                                      $" style=\"stroke-width:0.15;stroke:rgb(240,240,240);shape-rendering:geometricPrecision;\" />");

            chartBuilder.Append(FormattableString.Invariant($"<line x1=\"{offset}\" x2=\"{offset}\" y1=\"{minAxisPosition}\" y2=\"{maxAxisPosition}\"") +
                                                      $" style=\"stroke-width:0.15;stroke:rgb(0,0,0);shape-rendering:geometricPrecision;\" />");
        }

        /// <summary>
        /// Finds how many decimals the tick values need, capped at 2; values with no fraction count
        /// as 0. Example without scientific notation: 0, 12.5, 25, 37.75 give 2. In scientific mode
        /// each value is first formatted with modeMaxNumberOfDecimalPlaces mantissa digits, and the
        /// mantissa before "E" is measured.
        /// </summary>
        private int GetMaxDecimalPlaces(List<AxisTextAndPosition> listOfNumbers, int modeMaxNumberOfDecimalPlaces, bool useScientific)
        {
            string decimalString = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            int maxNumberOfDecimalPlaces = 0;
            if (useScientific)
            {
                foreach (var number in listOfNumbers)
                {
                    string numberString = number.AxisValue.ToString("E" + modeMaxNumberOfDecimalPlaces.ToString());
                    double.TryParse(numberString.Substring(0, numberString.IndexOf("E")), out var numberValue);
                    if ((numberValue % 1.0) != 0)
                    {
                        var currentDecimalPlaces = numberValue.ToString().Substring(numberValue.ToString(CultureInfo.CurrentCulture).IndexOf(decimalString) + 1).Length;
                        maxNumberOfDecimalPlaces = Math.Max(maxNumberOfDecimalPlaces, currentDecimalPlaces);
                    }
                }
            }
            else
            {
                foreach (var number in listOfNumbers)
                {
                    if ((number.AxisValue % 1.0) != 0)
                    {
                        string numberString = number.AxisValue.ToString(CultureInfo.CurrentCulture);
                        var currentDecimalPlaces = numberString.Substring(numberString.IndexOf(decimalString) + 1).Length;
                        maxNumberOfDecimalPlaces = Math.Max(maxNumberOfDecimalPlaces, currentDecimalPlaces);
                    }
                }
            }
            return Math.Min(maxNumberOfDecimalPlaces, 2);
        }

        /// <summary>
        /// Passing zero for height puts every tick at position 0, so only AxisText, read by
        /// CreateRadialYAxisMarkerText, carries meaning.
        /// </summary>
        private List<AxisTextAndPosition> GenerateCircularAxisValues(GroupSampleValueRange sampleValueRange)
        {
            return GenerateAxisValues(0, 0, 0, 0, 0, sampleValueRange, 0);
        }

        private string convertMsToHoursCount(double duration)
        {
            // minutes within the hour (Math.floor)
            double minutes = Math.Floor(duration / (1000 * 60) % 60);

            // whole hours
            double hours = Math.Floor(duration / (1000 * 60 * 60));

            // Hours are not wrapped at 24. Example: 5,400,000 ms gives "01:30", and 90,000,000 ms
            // gives "25:00".
            return ((hours < 10) ? "0" + hours.ToString() : hours.ToString()) + ":" + ((minutes < 10) ? "0" + minutes.ToString() : minutes.ToString());
        }

        /// <summary>
        /// Create value to position/text.
        /// </summary>
        private List<AxisTextAndPosition> GenerateAxisValues(double height, double startOffset, double upperOffset, double startY, double gridHeight, GroupSampleValueRange sampleValueRange, double totalContentHeight)
        {
            List<AxisTextAndPosition> tickPositions = new();

            if (sampleValueRange.Channels.Any(x => !x.HiddenScale))
            {
                string firstUniqueChanId = sampleValueRange.Channels.First().ChannelUniqueId;
                // The channel mode supplying decimal places and notation is the first mode of the
                // sample channel whose id matches the range's first channel.
                ChannelMode sampleChannelMode = Definition.Sample.Channels.FirstOrDefault(c => c.ChannelUniqueId == firstUniqueChanId).Modes.FirstOrDefault();
                // Converts the vertical window into percentages measured from the top. Example:
                // VerticalStart 20 and VerticalEnd 80 give top 20 and bottom 80.
                double modifiedTop = 100 - Definition.VerticalEnd;
                double modifiedBottom = 100 - Definition.VerticalStart;
                var rangeV = Math.Abs(sampleValueRange.SpanHigh - sampleValueRange.SpanLow);
                var rangeH = Math.Abs(sampleValueRange.ZoneHigh - sampleValueRange.ZoneLow);

                // If we have a linear channel then outward we go
                if (!sampleValueRange.IsLogarithmic)
                {
                    double conversionfactor = rangeV / rangeH;

                    // Maps a zone percentage to a span value. Example: zone 0–100 with span 0–50
                    // maps 90 to 45.
                    Func<double, double> scale = sampleValueRange.IsLogarithmic
                        ? CalculateLinearScale(sampleValueRange.ZoneLow, sampleValueRange.ZoneHigh, Math.Log(sampleValueRange.SpanLow), Math.Log(sampleValueRange.SpanHigh))
                        : CalculateLinearScale(sampleValueRange.ZoneLow, sampleValueRange.ZoneHigh, sampleValueRange.SpanLow, sampleValueRange.SpanHigh);

                    // Ticks are kept only inside the part of the zone that is visible in the
                    // vertical window. Rounding to 5 places lets the equality tests at the zone
                    // ends succeed.
                    double zoneHigh = Math.Round(Math.Min(sampleValueRange.ZoneHigh, modifiedBottom), 5);
                    double zoneLow = Math.Round(Math.Max(sampleValueRange.ZoneLow, modifiedTop), 5);

                    double gridLineCount = Definition.ChartType == "linear" ? Definition.NumMajorGridLines : 10.0;

                    // Walks from y = 0 down to y = height. The tick at y = 0 takes modifiedBottom
                    // and the one at height takes modifiedTop, so the list is ordered by
                    // increasing y. Example: full window, zone 0–100, span 0–50, 10 lines → values
                    // 50, 45 … 0 at 0, h/10 … h.
                    for (double i = gridLineCount; i >= 0; i--)
                    {
                        var tickValue = Math.Round(modifiedBottom - (modifiedBottom - modifiedTop) * (gridLineCount - i) / gridLineCount, 5);
                        if (tickValue >= zoneLow && tickValue <= zoneHigh)
                        {
                            var axisTickValue = sampleValueRange.IsLogarithmic
                                ? Math.Exp(scale(tickValue))
                                : scale(tickValue);

                            var position = (gridLineCount - i) * height / gridLineCount;
                            tickPositions.Add(new AxisTextAndPosition() { AxisValue = axisTickValue, AxisPosition = position, AxisTextPosition = position });
                        }
                    }

                    string formatString;
                    if (sampleValueRange.IsLogarithmic)
                    {
                        formatString = "0." + new string('0', 3) + "E+0";
                    }
                    else
                    {
                        int maxNumberOfDecimalPlaces = GetMaxDecimalPlaces(tickPositions, sampleChannelMode.NumberOfDecimalPlaces, sampleChannelMode.UseScientificNotation);
                        formatString = (sampleChannelMode.UseScientificNotation ? "E" : "F") + maxNumberOfDecimalPlaces.ToString();
                    }

                    foreach (var tick in tickPositions)
                    {
                        // Ranges with units "HMS" show the value as hours:minutes through
                        // convertMsToHoursCount. All others use the fixed or scientific format
                        // chosen above.
                        tick.AxisText = sampleValueRange.UnitsUsed == "HMS" ? convertMsToHoursCount(tick.AxisValue) : tick.AxisValue.ToString(formatString);
                    }

                    int skippingValue = 11;
                    // With more than 11 grid lines, only every n-th label is kept, where n =
                    // floor((lines − 1) / 11) + 1. Example: 20 lines → n = 2.
                    int numberOfTextSkips = (int)(Math.Floor((gridLineCount - 1) / skippingValue)) + 1;
                    if (gridLineCount > skippingValue)
                    {
                        List<AxisTextAndPosition> newList = new List<AxisTextAndPosition>();
                        for (int i = 0; i < tickPositions.Count; i++)
                        {
                            // We want to get rid of all but every numberToSkip highest numbers but never do it for the first number (index 0)
                            if (i != tickPositions.Count - 1)
                            {
                                // Walking from the last tick backward, a label is blanked when its
                                // step count is not a multiple of n or lies within the last n
                                // steps, except for the first tick, which keeps its text. With 20
                                // lines this leaves 11 of 21 labels. The reversed copy is reversed
                                // back, so the order is unchanged.
                                if (i % numberOfTextSkips != 0 || i >= tickPositions.Count - numberOfTextSkips)
                                {
                                    tickPositions[tickPositions.Count - 1 - i].AxisText = string.Empty;
                                }
                            }
                            // reverse the order of our odered number list so we get them in ascending order to be able to weigh them.
                            newList.Add(tickPositions[tickPositions.Count - 1 - i]);
                        }
                        tickPositions = newList;
                        tickPositions.Reverse();
                    }

                    
                    
                    // move text positions :
                    if (tickPositions.Count > 0)
                    {
                        // Labels exactly at the page top or bottom are moved 0.1 mm inward, and
                        // the anchor logic in MakeAxesWithMarkerValues keeps their text inside the
                        // plot.
                        double moveAmount = .1;
                        // check if the first value will fit in the text box with the second - if not move it to the center.
                        bool removeZero = false;
                        if (tickPositions[0].AxisPosition == 0)
                        {
                            tickPositions[0].AxisTextPosition = moveAmount;
                            removeZero = true;
                         
                        }
                        // move the last value down. Since we want to be able to point out top and bottom of the alarms we can not place it exactly on the limit.
                        bool removeMax = false;
                        if (tickPositions[tickPositions.Count-1].AxisTextPosition == height)
                        {
                            tickPositions[tickPositions.Count - 1].AxisTextPosition = tickPositions[tickPositions.Count - 1].AxisPosition - moveAmount;
                            removeMax = true;

                        }
                        // if two numbers are that close and both are low, this will remove the first resulting
                        if (tickPositions.Count > numberOfTextSkips)
                        {
                            // When an end label was moved, the label n steps from that end is
                            // cleared if the two texts together exceed 14 characters and lie
                            // within height / 9. Example: height 135 → 15 mm; ticks 13.5 mm apart
                            // with "10000.00" and "9000.00" (15 characters) clear the inner label.
                            var first = tickPositions[numberOfTextSkips];
                            var second = tickPositions[tickPositions.Count - 1 - numberOfTextSkips];
                            var heightSizeThrehold = height / 9;
                            int totalNumberOfCharactersThreshold = 14;
                            if (removeZero && first.AxisText != string.Empty && tickPositions[0].AxisText.Length + first.AxisText.Length > totalNumberOfCharactersThreshold && Math.Floor(first.AxisPosition - tickPositions[0].AxisPosition) <= heightSizeThrehold)
                            { 
                                first.AxisText = string.Empty;
                            }
                            if (removeMax && second.AxisText != string.Empty && tickPositions[tickPositions.Count - 1].AxisText.Length + second.AxisText.Length > totalNumberOfCharactersThreshold && Math.Floor(tickPositions[tickPositions.Count - 1].AxisPosition - second.AxisPosition) <= heightSizeThrehold)
                            {
                                second.AxisText = string.Empty;
                            }
                        }
                        // add alarm high and low if they exist in our list - between each section will cause confusion and often they are placed close together revealing a silly grid
                        //low alarm
                        if (tickPositions.Count < skippingValue && zoneLow == sampleValueRange.ZoneLow)
                        {
                            var tickValue = height - ((sampleValueRange.ZoneLow - modifiedTop) * height / (modifiedBottom - modifiedTop));
                            tickPositions.Add(new AxisTextAndPosition() { AxisText = string.Empty, AxisPosition = tickValue, AxisTextPosition = tickValue });
                        }
                        // high alarms
                        if (tickPositions.Count < skippingValue && zoneHigh == sampleValueRange.ZoneHigh)
                        {
                            var tickValue = height - ((sampleValueRange.ZoneHigh - modifiedTop) * height / (modifiedBottom - modifiedTop));
                            tickPositions.Add(new AxisTextAndPosition() { AxisText = string.Empty, AxisPosition = tickValue, AxisTextPosition = tickValue });
                        }
                    }
                    return tickPositions;
                }
                // we have a logarithmic channel else isLogarithmic
                var modifiedBottomLog = 100 - Definition.VerticalStart;
                // Logarithmic ranges: ticks are the span minimum, every power of ten strictly
                // between the span ends, and the maximum. The zone bounds are stored with swapped
                // names (zoneLowLog holds ZoneHigh), and the formulas below rely on that.
                var modifiedTopLog = 100 - Definition.VerticalEnd;
                var zoneHighLog = sampleValueRange.ZoneLow;
                var zoneLowLog = sampleValueRange.ZoneHigh;
                var spanLowLog = sampleValueRange.SpanLow;
                var spanHighLog = sampleValueRange.SpanHigh;
                // convert from % to actual if exceeding
                var minY = Math.Min(spanLowLog, spanHighLog);
                var maxY = Math.Max(spanLowLog, spanHighLog);
                // A span given high-to-low flips the axis, and Normalize returns the plain
                // fraction for it instead of 1 minus the fraction.
                bool invertLogChannel = sampleValueRange.SpanHigh < sampleValueRange.SpanLow;
                List<TickPosition> logTickPoints = new List<TickPosition>();
                logTickPoints.Add(new TickPosition() { Value = minY, ValueText = GetReadableLogValue(minY), Normalized = invertLogChannel ? 0 : 1 });
                // Finds the largest power of ten not above minY, so the loop below starts at the
                // first decade boundary above it. Example: minY 0.05 → 0.01, so the first added
                // tick is 0.1.
                double startValue = 1;
                while (startValue < minY) startValue *= 10;
                while (startValue > minY) startValue /= 10;
                // we want to keep this condition to avoid endless loops later in the process if only data about one point is included - if exceeding alarm limits we will still get logpoints out.
                bool haveOneAddedBefore = false;
                for (double currVal = startValue * 10; maxY > currVal; currVal *= 10)
                {
                    if (haveOneAddedBefore || currVal > minY) // avoid leading zeros
                    {
                        haveOneAddedBefore = true; //prevent sparsity
                        logTickPoints.Add(new TickPosition() { Value = currVal, ValueText = GetReadableLogValue(currVal), Normalized = Normalize(invertLogChannel, currVal, minY, maxY) });
                    }
                }
                // last fixed value
                logTickPoints.Add(new TickPosition() { Value = maxY, ValueText = GetReadableLogValue(maxY), Normalized = Normalize(invertLogChannel, maxY, minY, maxY) });

                // Non-inverted ranges are reversed, so the list starts at the maximum, whose
                // normalized value is 0.
                if (!invertLogChannel) // why? maybe legacy or more correct - is it ever used? We at least want the first value to be case1.
                {
                    logTickPoints.Reverse();
                }


                var firstLogTick = logTickPoints[0];


                // y of the first tick: the zone's high edge as a fraction of the window from the
                // top. Example: full window with ZoneHigh 100 gives fraction 1, so the first tick
                // is at y = 0.
                double zoneFractionToSpan = (zoneLowLog - modifiedTopLog) / (modifiedBottomLog - modifiedTopLog);

                double zoneLowYPosition = (1 - zoneFractionToSpan) * height;
                double yPosition = zoneLowYPosition;
                if (logTickPoints.Count > 0)
                {
                    var last = logTickPoints[0];
                    for (int i = 0; i < logTickPoints.Count; i++)
                    {

                        TickPosition tickPoint = logTickPoints[i];
                        // Each tick moves down by its change in normalized value times the zone's
                        // share of the window times height. The first step adds 0 because last
                        // starts as the first tick. Example: span 1–10000, zone 0–100, full
                        // window: 10000, 1000, 100, 10, 1 at 0, 0.25h, 0.5h, 0.75h, h.
                        double totalConversionFactorVerticalPercentage = (zoneLowLog - zoneHighLog) / 100;

                        double scaledDiffOfNumber = (100 * totalConversionFactorVerticalPercentage) / (modifiedBottomLog - modifiedTopLog);
                        double diffOnChart = (tickPoint.Normalized - last.Normalized) * scaledDiffOfNumber * height;
                        yPosition += diffOnChart;

                        tickPositions.Add(new AxisTextAndPosition() { AxisText = tickPoint.ValueText, AxisPosition = yPosition, AxisTextPosition = yPosition });

                        last = tickPoint;
                    }
                }
            }

            return tickPositions;
        }

        /// <summary>
        /// Two-decimal mantissa with signed exponent; e.g. 2500 → "2.50E+3".
        /// </summary>
        private string GetReadableLogValue(double val)
        {
            string logformatString = "0." + new string('0', 2) + "E+0";
            return val.ToString(logformatString);
        }

        /// <summary>
        /// Position of val between min and max on a log10 scale. Example: min 1, max 10000, val 100
        /// → 0.5; val 10 → 0.25, returned as 0.75 unless reversedYAxis.
        /// </summary>
        private double Normalize(bool reversedYAxis, double val, double min, double max)
        {
            double normalized = (Math.Log10(val) - Math.Log10(min)) / (Math.Log10(max) - Math.Log10(min));
            if (!reversedYAxis)
            {
                return 1 - normalized;
            }
            else
            {
                return normalized;
            }

        }

        /// <summary>
        /// Picks a tick step so labels fall roughly every 30 mm, aligns the first tick to that step
        /// in local time, and draws the axis strip, plot borders, tick marks, vertical grid lines
        /// and labels.
        /// </summary>
        internal virtual void CreateChartXAxis(StringBuilder chartBuilder, double height, double startX, double width, DateTime start, DateTime end, int axisWidthY)
        {
            /// generate a list of candidate tick times (in seconds)
            int[] validTimes = { 1, 2, 5, _axisHeightX, 30, 60, 120, 300, 600, 1800, 3600, 7200, 10800, 21600, 43200 };
            // Seconds per 30 mm of page. Example: a 2 h page 240 mm wide gives 7200 / 8 = 900 s,
            // and the first candidate above that is 1800, so ticks fall every 30 minutes. The
            // candidate list runs from 1 s to 12 h.
            double interval = (end - start).TotalSeconds / (width / 30);

            // The time-zone and DST offset at the page start is added so the first tick lands on a
            // round local time.
            int utcOffset = Common.TimeZoneAndDst.OffsetFromUtc(Definition.Sample.TimezoneOffset, Definition.Sample.DaylightSavings.Use, Definition.Sample.DaylightSavings.StartRules, Definition.Sample.DaylightSavings.EndRules, start);
            DateTime localStart = start.AddMilliseconds(utcOffset);

            DateTime firstTick = DateTime.MinValue;

            // find the next biggest standard size for grids
            for (int i = 0; i < validTimes.Length; i++)
            {
                if (validTimes[i] > interval)
                {
                    interval = validTimes[i];
                    firstTick = RoundDateTime(localStart, validTimes[i]);
                    break;
                }
            }

            // if we still didn't find a time, snap to the nearest day
            if (firstTick == DateTime.MinValue)
            {
                // Spans needing more than 12 h per step use whole days, rounded up. Example: 20
                // days over 240 mm → ceil(20 / 8) = 3 days.
                interval = Math.Ceiling((end - start).TotalSeconds / 86400 / (width / 30)) * 86400;
                firstTick = RoundDateTime(localStart, 86400);
            }

            // The rounded local tick is turned back into the sample's time base. tickWidth is the
            // mm gap from the page start to the first tick, and intervalWidth is the mm per step,
            // both at the chart-wide scale.
            DateTime adjustedFirstTick = firstTick.AddMilliseconds(-utcOffset);
            double tickMs = (firstTick - localStart).TotalMilliseconds;
            double tickWidth = tickMs / millisecondsPerMillimeter;
            double intervalWidth = interval * 1000 / millisecondsPerMillimeter;

            // White strip under the plot hides series that run below it. The lines that follow
            // draw the bottom axis, the top border and the right border, set 0.1 mm inside the
            // edge.
            chartBuilder.Append(FormattableString.Invariant($"<rect x=\"0\" y=\"{height}\" width=\"{width + axisWidthY}\" height=\"20\"  fill=\"white\" />"));

            chartBuilder.Append(FormattableString.Invariant($"<line x1=\"{axisWidthY}\" x2=\"{axisWidthY + width}\" y1=\"{height}\" y2=\"{height}\"") +
              $" style=\"stroke-width:0.15;stroke:rgb(0,0,0);\" />");

            chartBuilder.Append(FormattableString.Invariant($"<line x1=\"{axisWidthY}\" x2=\"{axisWidthY + width}\" y1=\"0\" y2=\"0\"") +
                                  $" style=\"stroke-width:0.15;stroke:rgb(0,0,0);shape-rendering:geometricPrecision;\" />");
            chartBuilder.Append(FormattableString.Invariant($"<line x1=\"{axisWidthY + width - .1}\" x2=\"{axisWidthY + width - .1}\" y1=\"0\" y2=\"{height}\"") +
                                                      $" style=\"stroke-width:0.15;stroke:rgb(0,0,0);shape-rendering:geometricPrecision;\" />");

            DateTime prevDate = localStart.Date;
            // Ticks: floor(page seconds / step) + 1. The offset is looked up again for each tick
            // so labels follow DST changes, while x positions stay evenly spaced. The date-change
            // flag compares the local date with the previous tick's, and for the first tick with
            // the page start's local date.
            for (int i = 0; i < Math.Floor((end - start).TotalSeconds / interval) + 1; i++)
            {
                // the date-time for this tick
                DateTime currTime = adjustedFirstTick.AddSeconds(i * interval);

                // need to find the daylight savings time, if applicable to format the string
                utcOffset = Common.TimeZoneAndDst.OffsetFromUtc(Definition.Sample.TimezoneOffset, Definition.Sample.DaylightSavings.Use, Definition.Sample.DaylightSavings.StartRules, Definition.Sample.DaylightSavings.EndRules, currTime);
                DateTime tickTime = currTime.AddMilliseconds(utcOffset);

                // generate the string to be displayed
                string tickText = GetXaxisTickDisplayDate(tickTime, (prevDate != tickTime.Date));

                // Each tick draws a 1.5 mm mark below the axis, a light grey grid line up to y =
                // 0, and a centred label 5 mm below the axis.
                chartBuilder.Append(FormattableString.Invariant($"<line x1=\"{axisWidthY + i * intervalWidth + tickWidth}\" x2=\"{axisWidthY + i * intervalWidth + tickWidth}\" y1=\"{height}\" y2=\"{height + 1.5}\"") +
                                                          $" style=\"stroke-width:0.15;stroke:rgb(0,0,0);shape-rendering:geometricPrecision;\" />");

                chartBuilder.Append(FormattableString.Invariant($"<line x1=\"{axisWidthY + i * intervalWidth + tickWidth}\" x2=\"{axisWidthY + i * intervalWidth + tickWidth}\" y1=\"{height}\" y2=\"0\"") +
                                                          $" style=\"stroke-width:0.15;stroke:rgb(200,200,200);shape-rendering:geometricPrecision;\" />");

                chartBuilder.Append(FormattableString.Invariant($"<text x=\"{axisWidthY + i * intervalWidth + tickWidth}\" y=\"{height + 5}\" text-anchor=\"middle\" font-family=\"Arial\"") +
                                                          FormattableString.Invariant($" font-size=\"2.75\" style=\"fill:rgb(80,80,80);\">{tickText}</text>"));

                prevDate = tickTime.Date;
            }
        }

        /// <summary>
        /// Horizontal grid lines spaced by dividing the whole chart height, not one page, by the
        /// line counts, so the lines continue across vertical pages.
        /// </summary>
        internal virtual void CreateGridLines(StringBuilder chartBuilder, double startX, double startY, double height, double width, double axisWidthY, double totalContentHeight)
        {
            // v Grid lines v
            double majorGridHeight = totalContentHeight / Definition.NumMajorGridLines;
            // The shift −(startY mod major spacing) keeps the lines aligned with the full chart.
            // Example: 290 mm with 10 major lines gives 29 mm spacing; a page at startY 170 shifts
            // by −25, so its first major line is at 4 mm (174 overall). Minor lines use the same
            // shift, which lines them up whenever the major spacing is a whole multiple of the
            // minor spacing.
            double minorGridHeight = totalContentHeight / Definition.NumMinorGridLines;
            // scroll down - start at zero and then calculate up the axis
            double startOffset = 0 - startY % majorGridHeight;

            // Lines are drawn at (i + 1) × spacing + shift, so none is drawn at y = 0. Example: a
            // 170 mm first page with 29 mm spacing gets 5 major lines, from 29 to 145.
            for (int i = 0; i < Math.Floor((height - startOffset) / minorGridHeight); i++)
            {
                chartBuilder.Append(FormattableString.Invariant($"<line id=\"testAuto_MinorGridLines\" x1=\"{axisWidthY}\" x2=\"{axisWidthY + width}\"") +
                                                          FormattableString.Invariant($" y1=\"{minorGridHeight * (i + 1) + startOffset}\" y2=\"{minorGridHeight * (i + 1) + startOffset}\"") +
                                                          $" style=\"stroke-width:0.10;stroke:rgb(220,220,220);shape-rendering:geometricPrecision;\" />");
            }

            for (int i = 0; i < Math.Floor((height - startOffset) / majorGridHeight); i++)
            {
                chartBuilder.Append(FormattableString.Invariant($"<line id=\"testAuto_MajorGridLines\" x1=\"{axisWidthY}\" x2=\"{axisWidthY + width}\"") +
                                                          FormattableString.Invariant($" y1=\"{majorGridHeight * (i + 1) + startOffset}\" y2=\"{majorGridHeight * (i + 1) + startOffset}\"") +
                                                          $" style=\"stroke-width:0.15;stroke:rgb(185,185,185);shape-rendering:geometricPrecision;\" />");
            }
        }

        internal virtual void CreateChartSeries(StringBuilder chartBuilder, double startX, double width, double height, double startY, DateTime start, DateTime end, int axisWidthY, double totalContentHeight)
        {
            // Maps a linear page position onto the circle. x across the width becomes an angle
            // starting at the top and turning clockwise, so x at a quarter of the width lands at 3
            // o'clock. Height above the bottom becomes a radius from lowerRadialOffset (bottom) to
            // the outer radius (top). Radii outside the ring are pinned 0.3 mm beyond its edge.
            Func<double, double, Point> cartezianToPolar = (double x, double y) =>
            {
                var xx = (x - axisWidthY);
                var yy = totalContentHeight - startY - y;

                var theta = Math.PI / 2.0 - (xx / width) * 2 * Math.PI;

                double radius = lowerRadialOffset + (yy / (totalContentHeight - startY)) * (radialXAxisOuterRadius - lowerRadialOffset);
                double extra = 3 * .1;
                // don't allow it to draw outside the graph
                if (radius > radialXAxisOuterRadius)
                {
                    radius = radialXAxisOuterRadius + extra;
                }
                if (radius < radialXAxisInnerRadius)
                {
                    radius = radialXAxisInnerRadius - extra;
                }
                return new Point
                {
                    X = chartCenterX + radius * Math.Cos(theta),
                    Y = chartCenterY - radius * Math.Sin(theta)
                };
            };


            // v Chart contents v
            double currentPageMsPerMm = (end - start).TotalMilliseconds / width;

            // Linear charts draw deviation markers for each segment whose start and end enclose
            // the cursor, both ends included.
            if (Definition.ChartType == "linear")
            {
                foreach (var segment in Definition.Sample.Segments)
                {
                    if (Definition.SingleCursorPos >= segment.Start && Definition.SingleCursorPos <= segment.End)
                    {
                        AddChartSeries(segment, chartBuilder, axisWidthY, currentPageMsPerMm, startY, totalContentHeight);
                    }
                }
            }

            foreach (var channel in Definition.Sample.Channels)
            {
                // Each channel gets one <path> per colour it uses. RenderChannel adds only the
                // points of that colour, so a colour change splits the trace into separate paths.
                var addChannelPath = (string color) =>
                {
                    if (channel.DataPoints.Count > 0)
                    {
                        // calculate the milliseconds from the start time, then divide by the number of ms per px to get the px from the left
                        var xStartingPos = (channel.DataPoints[0].Recorded - start).TotalMilliseconds / currentPageMsPerMm + axisWidthY;
                        // The path starts with a move to the first data point, whatever its
                        // colour, because RenderChannel never draws index 0 itself.
                        var yStartingPos = GetValueOffset(channel.DataPoints[0], startY, totalContentHeight);
                        if (Definition.ChartType == "circular")
                        {
                            var startingPos = cartezianToPolar(xStartingPos, yStartingPos);
                            xStartingPos = startingPos.X;
                            yStartingPos = startingPos.Y;
                        }

                        chartBuilder.Append(FormattableString.Invariant($"<path d=\"M{xStartingPos} {yStartingPos}"));
                        // RenderChannel appends its path commands straight to chartBuilder. Its
                        // return value is appended here as well.
                        chartBuilder.Append(RenderChannel(chartBuilder, channel, start, currentPageMsPerMm, axisWidthY, color, startY, totalContentHeight, cartezianToPolar));
                        chartBuilder.Append(FormattableString.Invariant($"\" style=\"stroke-width:0.2;stroke-linejoin:round;\" stroke=\"{WebUtility.HtmlEncode(color)}\" fill=\"none\" />"));
                    }
                };

                foreach (var color in channel.ColoursUsed)
                {
                    addChannelPath(color);
                }
            }
        }

        /// <summary>
        /// Looks up each channel of each value range by number and type, and draws deviation
        /// markers only for channels that have data and have markers enabled.
        /// </summary>
        private void AddChartSeries(GroupSampleSegment seg, StringBuilder chartBuilder, int axisWidthY, double pageMillisecondsPerMillimeter, double startY, double totalContentHeight)
        {
            foreach (var valueRange in seg.ValueRanges)
            {
                foreach (var segChannel in valueRange.Channels)
                {
                    var channel = Definition.Sample.Channels.FirstOrDefault(ch => ch.ChannelNumber == segChannel.ChannelNumber && ch.ChannelType == segChannel.ChannelType);
                    if (channel != null && channel.DataPoints.Any() && channel.PointProperties.EnablePointPropsDeviationMarkers)
                    {
                        AddDeviationMarkersForChannel(chartBuilder, channel, valueRange, pageMillisecondsPerMillimeter, axisWidthY, startY, totalContentHeight);
                    }
                }
            }
        }

        /// <summary>
        /// Draws the two deviation marker values as horizontal lines starting at the axis edge,
        /// with a length equal to the whole sample's duration at this page's scale. Because
        /// &amp;&amp; binds tighter than ||, the lines are drawn when the mode at the cursor uses
        /// the A-pars colour exactly when the range is the normal one, or, with no point at or
        /// before the cursor, only for the normal range.
        /// </summary>
        private void AddDeviationMarkersForChannel(StringBuilder chartBuilder, Channel channel, GroupSampleValueRange valueRange, double pageMillisecondsPerMillimeter, int axisWidthY, double startY, double totalContentHeight)
        {
            double sampleEnd = 0;
            ChannelDataPoint lastPoint;

            lastPoint = FindClosestDataPointToCursor(channel.DataPoints);
            if (lastPoint != null && lastPoint.Mode.UseAParsColour == valueRange.IsNormal || lastPoint == null && valueRange.IsNormal)
            {
                var offSet = axisWidthY;

                sampleEnd = (Definition.Sample.End - Definition.Sample.Start).TotalMilliseconds / pageMillisecondsPerMillimeter + axisWidthY;
                var deviationMarker1YPosition = GetLimitValueOffset(startY, totalContentHeight, valueRange, channel.PointProperties.PointPropsDeviationMarker1);
                var deviationMarker2YPosition = GetLimitValueOffset(startY, totalContentHeight, valueRange, channel.PointProperties.PointPropsDeviationMarker2);
                // Colour order: the configured marker colour when enabled, else the colour of the
                // mode at the cursor, else the channel's normal colour.
                var deviationMarkerColor = WebUtility.HtmlEncode(channel.PointProperties.EnablePointPropsDeviationMarkers && channel.PointProperties.EnablePointPropsDeviationMarkerColor
                        ? channel.PointProperties.PointPropsDeviationMarkerColor
                        : lastPoint != null ? lastPoint.Mode.Color : channel.NormalColor);
                var deviationMarkerDashString = getMarkerDashPattern(channel.PointProperties.PointPropsDeviationMarkerStyle);
                var deviationMarkerWidthString = getMarkerWidth(channel.PointProperties.PointPropsDeviationMarkerWidth);
                chartBuilder.Append(FormattableString.Invariant($"<line x1=\"{offSet}\" x2=\"{sampleEnd}\" y1=\"{deviationMarker1YPosition}\" y2=\"{deviationMarker1YPosition}\" style=\"stroke-dasharray:{deviationMarkerDashString};stroke-width:{deviationMarkerWidthString};stroke:{deviationMarkerColor};\" />"));
                chartBuilder.Append(FormattableString.Invariant($"<line x1=\"{offSet}\" x2=\"{sampleEnd}\" y1=\"{deviationMarker2YPosition}\" y2=\"{deviationMarker2YPosition}\" style=\"stroke-dasharray:{deviationMarkerDashString};stroke-width:{deviationMarkerWidthString};stroke:{deviationMarkerColor};\" />"));
            }
        }
        /// <summary>
        /// Maps the stored style to an SVG dash pattern at half scale: "1,1" gives 0.5,0.5; "none"
        /// gives an empty pattern; "", "3,3" and anything unknown give 1.5,1.5.
        /// </summary>
        private string getMarkerDashPattern(string pointPropsDeviationMarkerStyle)
        {
            switch (pointPropsDeviationMarkerStyle)
            {
                case "":
                    return "1.5,1.5";
                case "none":
                    return "";
                case "1,1":
                    return "0.5,0.5";
                case "3,3":
                default: return "1.5,1.5";
            }
        }

        /// <summary>
        /// Width codes 1, 2 and 3 map to .15, .3 and .45 mm; an empty or unknown code gives .15.
        /// </summary>
        private string getMarkerWidth(string pointPropsDeviationMarkerWidth)
        {
            switch (pointPropsDeviationMarkerWidth)
            {
                default:
                case "":
                case "1": return ".15";
                case "2": return ".3";
                case "3": return ".45";
            }
        }

        /// <summary>
        /// Used at a colour change. It moves the pen to the current point's time, at the height the
        /// current value would have in the previous point's mode. The constructed point borrows
        /// that mode, so its span and zone set the y. RenderChannel then draws onward from here.
        /// </summary>
        private void MoveToNextPoint(StringBuilder chartBuilder, DateTime start, ChannelDataPoint currentPoint, ChannelDataPoint lastPoint, double pageMillisecondsPerMillimeter, int axisWidthY, double startY, double totalContentHeight, Func<double, double, Point> cartezianToPolar)
        {
            // move to the next point
            var dpoint = new ChannelDataPoint { Value = currentPoint.Value, Recorded = lastPoint.Recorded, Mode = lastPoint.Mode };

            // calculate the milliseconds from the start time, then divide by the number of ms per px to get the px from the left
            double xCoord = (currentPoint.Recorded - start).TotalMilliseconds / pageMillisecondsPerMillimeter + axisWidthY;

            var yCoord = GetValueOffset(dpoint, startY, totalContentHeight);
            if (Definition.ChartType == "circular")
            {
                var coord = cartezianToPolar(xCoord, yCoord);
                xCoord = coord.X;
                yCoord = coord.Y;
            }

            chartBuilder.Append(FormattableString.Invariant($" M{xCoord} {yCoord}"));
        }

        /// <summary>
        /// Counterpart at the end of a colour run. It draws a line to the next point's time, at the
        /// height the next value would have in the current point's mode, so this colour's path
        /// reaches the moment of the change. Coordinates are rounded to hundredths of a millimetre.
        /// </summary>
        private void RenderLineToNextPoint(StringBuilder chartBuilder, int i, DateTime start, Channel channel, double pageMillisecondsPerMillimeter, int axisWidthY, double startY, double totalContentHeight, Func<double, double, Point> cartezianToPolar)
        {
            ChannelDataPoint nextpoint = channel.DataPoints[i + 1];
            double xEnd = (nextpoint.Recorded - start).TotalMilliseconds / pageMillisecondsPerMillimeter + axisWidthY;
            ChannelDataPoint adjustedDataPoint = new ChannelDataPoint { Value = nextpoint.Value, Recorded = channel.DataPoints[i].Recorded, Mode = channel.DataPoints[i].Mode };
            var yEnd = GetValueOffset(adjustedDataPoint, startY, totalContentHeight);
            if (Definition.ChartType == "circular")
            {
                var coord = cartezianToPolar(xEnd, yEnd);
                xEnd = coord.X;
                yEnd = coord.Y;
            }
            xEnd = Math.Round(xEnd, 2);
            yEnd = Math.Round(yEnd, 2);
            chartBuilder.Append(FormattableString.Invariant($" L{xEnd} {yEnd}"));
        }

        /// <summary>
        /// State of the previous loop step in RenderChannel. It is updated for every point, whether
        /// or not that point was drawn.
        /// </summary>
        private class LastPoint
        {
            public int Index { get; set; }
            public ChannelDataPoint Data { get; set; }
        }

        private class Point
        {
            public double X { get; set; }
            public double Y { get; set; }
        }

        /// <summary>
        /// Emits path commands for the points of one colour. A point is drawn when it has a value,
        /// matches the colour, has a good status (a null status counts as good) and is not the
        /// first. It draws a line when the previous point had a value and good status, and
        /// otherwise starts a new subpath with M, which leaves gaps around missing or bad readings.
        /// </summary>
        private string RenderChannel(StringBuilder chartBuilder, Channel channel, DateTime start, double pageMillisecondsPerMillimeter, int axisWidthY, string color, double startY, double totalContentHeight, Func<double, double, Point> cartezianToPolar)
        {
            bool IsBadStatus(string status)
            {
                return status != null && !status.Equals(StatusTypeNameMap.Map[StatusType.Ok]);
            }
            // The following problems are caused by the split method

            // 1. Continuous red data, originally continuous discrete points, display with lines
            // 2. If you connect to the starting point red data, it should also be displayed blank
            // 3. Off-screen data, should not display

            // Need to break the plan to break up the draw again
            // Determine if all are off-screen, this section data does not display -> there is an abstract point of the upper and lower limit, can be drawn in the off-screen boundary, can be determined off-screen
            // Determine if there is a connection to the starting point, if there is no separation
            // Determine the current point and the previous point color, processed differently (Red, Blue)

            string path = string.Empty;
            if (channel.DataPoints.Count == 0)
            {
                return path;
            }

            // Index 0 is only recorded here. Its position was already emitted as the M that
            // CreateChartSeries writes before calling this method.
            LastPoint lastPoint = new LastPoint { Index = 0, Data = channel.DataPoints[0] };

            for (int i = 0; i < channel.DataPoints.Count; i++)
            {
                if (
                    channel.DataPoints[i].Value.HasValue && // No value, no display
                    channel.DataPoints[i].Mode.Color == color &&
                    !IsBadStatus(channel.DataPoints[i].Mode.Status) && // bad status - No value, no display
                    i > 0  // can't move anywhere if we haven't already seen a point
                    )
                {
                    double currentX = (channel.DataPoints[i].Recorded - start).TotalMilliseconds / pageMillisecondsPerMillimeter + axisWidthY;
                    bool IsContinue = IsBadStatus(lastPoint.Data.Mode.Status) // The next point is required to be a good status - otherwise the point is not output
                                      || i != lastPoint.Index + 1; // Piecewiseness - the next one to judge the previous directly from the current column of points

                    // The value of the current point is not NaN
                    char action = lastPoint.Data.Value.HasValue && !IsContinue ? 'L' : 'M';

                    // if color has changed, move instead of drawing to new point.
                    if (lastPoint.Data.Mode.Color != color)
                    {
                        // The previous point has another colour, so the pen is first moved to the
                        // bridging position computed by MoveToNextPoint.
                        MoveToNextPoint(chartBuilder, start, channel.DataPoints[i], lastPoint.Data, pageMillisecondsPerMillimeter, axisWidthY, startY, totalContentHeight, cartezianToPolar);
                    }

                    // calculate the vertical position
                    var yStart = GetValueOffset(channel.DataPoints[i], startY, totalContentHeight);

                    if (Definition.ChartType == "circular")
                    {
                        var startingPos = cartezianToPolar(currentX, yStart);
                        currentX = startingPos.X;
                        yStart = startingPos.Y;
                    }

                    currentX = Math.Round(currentX, 2);
                    yStart = Math.Round(yStart, 2);


                    chartBuilder.Append(FormattableString.Invariant($" {action}{currentX} {yStart}"));

                    // If this is the last point of the data measured, end drawing here(Discontinued next direction---Broken due to color difference)
                    if (i + 1 < channel.DataPoints.Count)
                    {
                        // When the next point has a value and another colour, this path is
                        // extended to that point's time so the trace has no hole at the change.
                        if (channel.DataPoints[i + 1].Mode.Color != color && channel.DataPoints[i + 1].Value.HasValue)
                        {
                            RenderLineToNextPoint(chartBuilder, i, start, channel, pageMillisecondsPerMillimeter, axisWidthY, startY, totalContentHeight, cartezianToPolar);
                        }
                    }
                }

                lastPoint.Index = i;
                lastPoint.Data = channel.DataPoints[i];
            }
            return path;
        }

        /// <summary>
        /// Turns a reading into y mm inside the full chart, minus startY. Example: span 0–200,
        /// value 50 → 0.75 from the bottom edge; zone 20–80 → (100 − (60 × 0.25 + 20)) / 100 =
        /// 0.65; full window → 0.65 × 290 = 188.5 mm on the first page. A window of 20–70 gives 2 ×
        /// 0.65 − 0.4 = 0.9 instead.
        /// </summary>
        private double GetValueOffset(ChannelDataPoint dataPoint, double startY, double totalContentHeight)
        {
            double y;
            // convert the value to 0-100
            var valueHigh = Math.Max(dataPoint.Mode.Range.SpanHigh, dataPoint.Mode.Range.SpanLow);
            // The value is first clamped into the span. A span given high-to-low still works,
            // because the fraction below uses the raw SpanHigh and SpanLow and so flips direction.
            var valueLow = Math.Min(dataPoint.Mode.Range.SpanHigh, dataPoint.Mode.Range.SpanLow);
            var minimized = Math.Min(dataPoint.Value.PointValue, valueHigh);
            var clippedPointValue = Math.Max(minimized, valueLow);
            string status = dataPoint.Mode.Status;
            // Status overrides the value: the six statuses listed in ClipToHighValueStatus put the
            // point at SpanHigh, and OverRange puts it at SpanLow.
            if (status != null && ClipToHighValueStatus(status))
            {
                clippedPointValue = dataPoint.Mode.Range.SpanHigh;
            }

            if (status != null && status == StatusTypeNameMap.Map[StatusType.OverRange])
            {
                clippedPointValue = dataPoint.Mode.Range.SpanLow;
            }

            double convertedY;

            // Logarithmic modes compare log10 values, and any non-positive span end or value is
            // treated as log 0.
            if (dataPoint.Mode.Range.IsLogarithmic)
            {
                var spanHigh = dataPoint.Mode.Range.SpanHigh <= 0 ? 0 : Math.Log10(dataPoint.Mode.Range.SpanHigh);
                var spanLow = dataPoint.Mode.Range.SpanLow <= 0 ? 0 : Math.Log10(dataPoint.Mode.Range.SpanLow);
                var pointVal = clippedPointValue <= 0 ? 0 : Math.Log10(clippedPointValue);
                convertedY = ((spanHigh - pointVal) / (spanHigh - spanLow));
            }
            else
            {
                convertedY = ((dataPoint.Mode.Range.SpanHigh - clippedPointValue) / (dataPoint.Mode.Range.SpanHigh - dataPoint.Mode.Range.SpanLow));
            }

            // place it within the correct zone
            convertedY = (100 - ((dataPoint.Mode.Range.ZoneHigh - dataPoint.Mode.Range.ZoneLow) * (1 - convertedY) + dataPoint.Mode.Range.ZoneLow)) / 100;

            double adjustedValueScale = 100 / (Definition.VerticalEnd - Definition.VerticalStart);
            double adjustedValueOffset = (Definition.VerticalStart / 100) * adjustedValueScale;

            y = ((adjustedValueScale * convertedY) - adjustedValueOffset) * totalContentHeight - startY;
            return y;
        }

        /// <summary>
        /// True for LowAlarm, LowFail, Signed, HighAlarm, HighFail and UnderRange. GetValueOffset
        /// places every one of these at SpanHigh.
        /// </summary>
        private bool ClipToHighValueStatus(string status)
        {
            var negativeClippedStatus = status == StatusTypeNameMap.Map[StatusType.LowAlarm]
                || status == StatusTypeNameMap.Map[StatusType.LowFail]
                || status == StatusTypeNameMap.Map[StatusType.Signed];
            var positiveClippedStatus = status == StatusTypeNameMap.Map[StatusType.HighAlarm]
                || status == StatusTypeNameMap.Map[StatusType.HighFail]
                || status == StatusTypeNameMap.Map[StatusType.UnderRange];
            return negativeClippedStatus || positiveClippedStatus;
        }

        /// <summary>
        /// Same mapping as GetValueOffset, applied to a fixed value such as a deviation marker,
        /// using the given range and no status. In logarithmic ranges a value within 1e-7 of zero
        /// is placed at log 0.
        /// </summary>
        private double GetLimitValueOffset(double startY, double totalContentHeight, ChannelValueRange range, double forcedValue)
        {
            var valueHigh = range.SpanHigh;
            var valueLow = range.SpanLow;
            var zoneHigh = range.ZoneHigh;
            var zoneLow = range.ZoneLow;

            var limitMax = Math.Max(valueHigh, valueLow);
            var limitMin = Math.Min(valueHigh, valueLow);
            var clippedChannelValueLimit = Math.Max(Math.Min(forcedValue, limitMax), limitMin);
            double convertedY = 0;
            if (range.IsLogarithmic)
            {
                var spanHigh = Math.Log10(range.SpanHigh);
                var spanLow = Math.Log10(range.SpanLow);
                var limitVal = Math.Abs(clippedChannelValueLimit) < 0.0000001 ? 0 : Math.Log10(clippedChannelValueLimit);
                convertedY = ((spanHigh - limitVal) / (spanHigh - spanLow));
            }
            else
            {
                convertedY = ((range.SpanHigh - clippedChannelValueLimit) / (range.SpanHigh - range.SpanLow));
            }

            convertedY = (100 - ((zoneHigh - zoneLow) * (1 - convertedY) + zoneLow)) / 100;

            double adjustedValueScale = 100 / (Definition.VerticalEnd - Definition.VerticalStart);
            double adjustedValueOffset = (Definition.VerticalStart / 100) * adjustedValueScale;

            double y = ((adjustedValueScale * convertedY) - adjustedValueOffset) * totalContentHeight - startY;
            return y;
        }

        internal virtual void CreateMessages(StringBuilder chartBuilder, double startX, double width, double height, DateTime start, DateTime end, int axisWidthY, List<MessageIndicator> messageIndicators)
        {
            if (Definition.IncludeMessages)
            {
                // In table mode, indicators are numbered after the highest number already in the
                // list, so numbering continues across pages. AddRange enumerates the lazy
                // indicator sequence at once, which draws the blobs into this page.
                if (Definition.IncludeMessagesInTable)
                {
                    messageIndicators.AddRange(CreateMessageIndicators(chartBuilder, start, end, width, axisWidthY, messageIndicators.Any() ? messageIndicators.Max(x => x.Number) + 1 : 1));
                }
                else
                {
                    CreateMessages(chartBuilder, start, end, width, height, axisWidthY);
                }
            }
        }

        /// <summary>
        /// Each check builds a throwaway Message only to read its classification property.
        /// </summary>
        internal virtual bool IsAlarmOrFail(MessageType messageType)
            => new Message { MessageType = messageType }.IsAlarmOrFail;

        internal virtual bool IsAnnotation(MessageType messageType)
            => new Message { MessageType = messageType }.IsAnnotation;

        /// <summary>
        /// Writes each message in the page's time span as vertical red (alarm or fail), blue
        /// (annotation) or grey text near its time. Positions are spaced at least 2.75 mm apart and
        /// kept inside the page width.
        /// </summary>
        internal virtual void CreateMessages(StringBuilder chartBuilder, DateTime start, DateTime end, double width, double height, int axisWidthY)
        {
            if (Definition.Sample.Messages != null)
            {
                bool showMilliseconds = Definition.PrintDetailSettings.Any(x => x.Key == "ShowMilliseconds" && x.Value);
                double textWidth = 2.75;

                Action<Message, double, bool> renderMessage = (message, offset, showType) =>
                {
                    bool IsAlarmOrFail = this.IsAlarmOrFail(message.MessageType);
                    bool IsAnnotation = this.IsAnnotation(message.MessageType);

                    string color = IsAlarmOrFail ? "rgb(170,0,0)" : (IsAnnotation ? "rgb(0,0,170)" : "rgb(85,85,85)");

                    string textContent = WebUtility.HtmlEncode(message.Content);

                    // Annotations are prefixed with translated text and their creation time, shown
                    // with or without milliseconds according to the ShowMilliseconds setting.
                    if (IsAnnotation)
                    {
                        // user generated annotation content - wrap it up with note info information
                        string dateCreatedString = showMilliseconds ? GetDisplayDate(message.Created, Definition.Sample.DaylightSavings, Definition.Sample.TimezoneOffset, Definition.UseDateTimeStringFormat) : GetDisplayDateNoMilliseconds(message.Created, Definition.Sample.DaylightSavings, Definition.Sample.TimezoneOffset);
                        textContent = $"{_translations.Translate(TranslationKey.InsertedAt, Definition.Language)} {dateCreatedString}, {_translations.Translate(TranslationKey.CreatedOn, Definition.Language)} {textContent}";
                    }

                    // Implement multi-lines:

                    string[] wrappedText = WrapText(textContent);  

                    for(int i=0;i<wrappedText.Length;i++)
                    {
                        var newoffset = height + (i * textWidth);
                        // Every line is rotated −90° about the same point, so each extra wrapped
                        // line, shifted 2.75 mm down before rotation, ends up 2.75 mm to the
                        // right.
                        chartBuilder.Append(FormattableString.Invariant($"<text x=\"{.2 + textWidth + axisWidthY + offset}\" y=\"{newoffset - 1.2}\" transform=\"rotate(-90 {.2 + textWidth + axisWidthY + offset} {height - .5})\"") + FormattableString.Invariant($" text-anchor=\"left\" font-family=\"Arial\" font-size=\"2.5\" style=\"fill:{color};\">{wrappedText[i]} </text>"));
                    }
                   
                };

                // all message without a single point
                List<Message> messagesToBeIncluded = Definition.Sample.Messages.Where(x => x.Created >= start && x.Created <= end).ToList();

                // When the messages cannot all fit at 2.75 mm each, only the first floor(width /
                // 2.75) − 1 are shown side by side from the left, followed by a red notice.
                // Example: 100 mm → 35 messages, with the notice at 96.25 mm.
                if (width - messagesToBeIncluded.Count * textWidth < 0)
                {
                    double offset = 0;
                    // take the first N that can be added
                    messagesToBeIncluded.Take(((int)Math.Floor(width / textWidth)) - 1).ToList().ForEach(x =>
                    {
                        renderMessage(x, offset, true);
                        offset += textWidth;
                    });

                    // display error about limit on number to show
                    var errorMessage = _translations.Translate(TranslationKey.TooManyMessages, Definition.Language);
                    // The notice is padded on both sides with (144 − length) / 2 asterisks.
                    var numberOfDashes = new string('*', (144 - errorMessage.Length) / 2);
                    var word = $"{numberOfDashes}{errorMessage}{numberOfDashes}";
                    // render but don't include a symbol
                    renderMessage(new Message { MessageType = MessageType.Alarm, Content = word }, offset, false);
                }
                else
                {
                    var messages = new List<Tuple<double, Message>>();
                    Func<double, double> scale = CalculateLinearScale(0, (end - start).TotalMilliseconds, 0, width);

                    // First pass: each message goes at its true time but at least 2.75 mm after
                    // the previous one. Second pass, from the right: each is pulled left to stay
                    // at least 2.75 mm before the next and the page edge. Example: width 100,
                    // times at 10, 11 and 99 mm → 10, 12.75, 99 → 10, 12.75, 97.25.
                    double position = 0; // find the position for each message - we start from the left and only apply textWidth as need, else it is at the real location:
                    foreach (var message in messagesToBeIncluded)
                    {
                        var time = scale((message.Created - start).TotalMilliseconds);
                        time = time < position + textWidth ? position + textWidth : time;
                        position = time;
                        messages.Add(new Tuple<double, Message>(time, message));
                    }

                    // if we exceed page resize as we are reverse computing from the right:
                    position = width;
                    foreach (var message in messages.ToArray().Reverse())
                    {
                        var time = message.Item1 > position - textWidth ? position - textWidth : message.Item1;
                        position = time;
                        renderMessage(message.Item2, time, true);
                    }
                }
            }
        }

        /// <summary>
        /// Greedy word wrap on spaces with a 155-character limit. Words appended to the current
        /// line get a leading space, so the first line starts with one, while a word that opens a
        /// new line does not.
        /// </summary>
        private string[] WrapText(string originalText)
        {
            int maxLineLength = 155;
            List<string> strList = new List<string>();
            int textLnthCount;
            string strTempStore = string.Empty;

            string[] tempWords = originalText.Split(' ');

            foreach (string text in tempWords)
            {
                textLnthCount = strTempStore.Length + text.Length;
                if (textLnthCount > maxLineLength)
                {
                    strList.Add(strTempStore);
                    strTempStore = text;
                }
                else
                {
                    strTempStore += " " + text;
                }
            }
            strList.Add(strTempStore);
            return strList.ToArray();
        }

        /// <summary>
        /// Groups messages into 6 mm wide windows across the page and draws a numbered blob for
        /// each non-empty window. Lazy: blobs are drawn and numbers assigned only while the caller
        /// enumerates.
        /// </summary>
        internal virtual IEnumerable<MessageIndicator> CreateMessageIndicators(StringBuilder chartBuilder, DateTime start, DateTime end, double width, int axisWidthY, int nextMessageNumber)
        {
            // if the number of messages exceeds the alloted space, draw an indicator
            if (Definition.Sample.Messages != null)
            {
                // the width of the message blob in mm
                double indicatorWidth = 6;    // the width of the blob in mm
                // the width of the message blob in time
                double indicatorWidthInTime = (end - start).TotalMilliseconds / width * indicatorWidth;

                // All messages in the final blob.
                List<Message> messagesToBeIncluded;

                // The start time of the final blob.
                DateTime lastMessageBlobStartTime = end.AddMilliseconds(-2 * indicatorWidthInTime);

                // Windows are half-open [t, t + w). Once t reaches end − 2w, one final window
                // takes everything up to and including the end, and t jumps to end. Example: 1 h
                // over 120 mm gives w = 3 min, so the last blob covers 54–60 min.
                DateTime currentTime = start;

                int indicatorNumber = nextMessageNumber;
                while (currentTime < end)
                {
                    bool isLastMessageBlob = currentTime >= lastMessageBlobStartTime;

                    if (!isLastMessageBlob)
                    {
                        messagesToBeIncluded = Definition.Sample.Messages
                            .Where(x => x.Created >= currentTime &&
                                        x.Created < currentTime.AddMilliseconds(indicatorWidthInTime))
                            .ToList();
                    }
                    else
                    {
                        messagesToBeIncluded = Definition.Sample.Messages
                            .Where(x => x.Created >= currentTime &&
                                        x.Created <= end)
                            .ToList();
                    }

                    if (messagesToBeIncluded.Count > 0)
                    {
                        string color = messagesToBeIncluded.Any(x => IsAlarmOrFail(x.MessageType)) ? "rgb(170,0,0)"
                            : (messagesToBeIncluded.Any(x => IsAnnotation(x.MessageType)) ? "rgb(0,0,170)" : "rgb(85,85,85)");

                        // The blob's centre is its window index times 6 mm, plus 3 mm, right of
                        // the axes, with the white number on top of it. The number increases only
                        // for windows that contain messages.
                        chartBuilder.Append(FormattableString.Invariant($"<ellipse cx=\"{.2 + axisWidthY + ((currentTime - start).TotalMilliseconds / indicatorWidthInTime * indicatorWidth) + indicatorWidth / 2}\"") +
                                                                  FormattableString.Invariant($" cy=\"3\" rx=\"{indicatorWidth / 2 - .4}\" ry=\"{indicatorWidth / 3}\" fill=\"{color}\" />"));

                        chartBuilder.Append(FormattableString.Invariant($"<text y=\"4\" x=\"{.1 + axisWidthY + ((currentTime - start).TotalMilliseconds / indicatorWidthInTime * indicatorWidth) + indicatorWidth / 2}\" text-anchor=\"middle\" font-family=\"Arial\" font-size=\"2.5\"") +
                            FormattableString.Invariant($" fill=\"rgb(255,255,255)\">{indicatorNumber}</text>"));

                        yield return new MessageIndicator
                        {
                            Number = indicatorNumber++,
                            Messages = messagesToBeIncluded,
                            StartPosition = currentTime
                        };
                    }

                    currentTime = isLastMessageBlob ? end : currentTime.AddMilliseconds(indicatorWidthInTime);
                }
            }
        }

        #region Circular graphs

        internal virtual string RenderCircularChartPage(double startX, double startY, double width, double height, int axisWidthY, IEnumerable<int> axisWidths, double totalContentHeight)
        {
            // The frame spans the page width including the axes, and the page height including the
            // 10 mm strip. The centre Y is half that height and the outer radius is 8 mm less.
            // Example: height 140 → centre Y 75, outer radius 67.
            innerFrame.Left = 0;
            innerFrame.Right = (int)width + axisWidthY;
            innerFrame.Top = (int)height + _axisHeightX;
            innerFrame.Bottom = 0;

            // Each paper size sets its own limit for Y-axis width and its own leftward shift of
            // the centre.
            switch (Definition.PaperSize)
            {
                case Domain.Enumerations.PaperSize.A4: _maxWidthForCircularChartYAxes = 100; this.chartCenterX = (innerFrame.Left + innerFrame.Right) / 2 - 15; break;
                case Domain.Enumerations.PaperSize.A4Landscape: _maxWidthForCircularChartYAxes = 120; this.chartCenterX = (innerFrame.Left + innerFrame.Right) / 2 - 20; break;
                case Domain.Enumerations.PaperSize.Letter: _maxWidthForCircularChartYAxes = 75; this.chartCenterX = (innerFrame.Left + innerFrame.Right) / 2 - 5; break;
                case Domain.Enumerations.PaperSize.LetterLandscape: _maxWidthForCircularChartYAxes = 120; this.chartCenterX = (innerFrame.Left + innerFrame.Right) / 2 - 25; break;
                default: _maxWidthForCircularChartYAxes = 100; this.chartCenterX = (innerFrame.Left + innerFrame.Right) / 2 - 15; break;
            }
            this.chartCenterY = (innerFrame.Top + innerFrame.Bottom) / 2;
            this.swirlDegrees = 0;
            this.swirlRadians = (swirlDegrees / 180) * Math.PI;
            this.radialXAxisOuterRadius = chartCenterY - upperRadialOffset;
            this.radialXAxisInnerRadius = lowerRadialOffset;

            // The turn covers the sample's own start and end. The series below is drawn with
            // Definition.Start and End across the page width.
            this.tickTimeScalingFunc = CalculateLinearScale(
                Definition.Sample.Start.Ticks,
                Definition.Sample.End.Ticks,
                0,
                2 * Math.PI);

            this.angleScaleFunc = CalculateLinearScale(innerFrame.Left, innerFrame.Right, 0, 2 * Math.PI);
            this.radiusScaleFunc = CalculateLinearScale(innerFrame.Bottom, innerFrame.Top, radialXAxisInnerRadius, radialXAxisOuterRadius);

            var chartBuilder = new StringBuilder();
            chartBuilder.Append(FormattableString.Invariant($"<svg width=\"{1.0 * (width + axisWidthY)}mm\" height=\"{1.0 * (height + 10)}mm\""));
            chartBuilder.Append(FormattableString.Invariant($" viewBox=\"0 0 {width + axisWidthY} {height + 10}\" style=\"overflow:hidden;\"><g>"));

            // this creates the arc yAxis - linear axis already rendered in linear chart
            Subordinate.CreateChartYAxis(chartBuilder, height, startY, axisWidths.ToList(), totalContentHeight, true);

            // The Y axes are drawn first against the unshifted centre. The centre then moves left
            // by 30 minus the axis width (capped), so 20 mm of axes moves it 10 mm left and 40 mm
            // moves it 10 mm right.
            chartCenterX -= (30 - Math.Min(axisWidthY, _maxWidthForCircularChartYAxes));

            // Order sets the layering: time band and radial grid, scale labels, percentage rings,
            // then segment delimiters below the data, then the small hub circle, the series and
            // the cursor on top.
            Subordinate.CreateRadialXAxisAndGridLines(chartBuilder);                 // these are the x axis gridlines and ticks
            Subordinate.CreateRadialYAxisMarkerText(chartBuilder);
            Subordinate.CreateCircularPercentageGridLines(chartBuilder, startX, startY, height, width, axisWidthY, totalContentHeight);
            Subordinate.CreateRadialSegmentDelimiters(chartBuilder);                                    // this has to come before data to always show

            chartBuilder.Append(FormattableString.Invariant($"<circle cx=\"{chartCenterX}\" cy=\"{chartCenterY}\" r=\"5.5\" stroke=\"#e4e4e4\" fill=\"none\" stroke-width=\"0.08\"/>"));
            Subordinate.CreateChartSeries(chartBuilder, startX, width, height, startY, Definition.Start, Definition.End, axisWidthY, totalContentHeight);

            Subordinate.CreateCircularCursorPosition(chartBuilder);
            chartBuilder.Append(FormattableString.Invariant($"</g></svg>"));
            return chartBuilder.ToString();
        }

        /// <summary>
        /// Draws 101 concentric rings for 0–100%. Every tenth ring is darker and thicker, and the
        /// 0% and 100% rings use the darkest colour.
        /// </summary>
        internal virtual void CreateCircularPercentageGridLines(StringBuilder chartBuilder, double startX, double startY, double height, double width, double axisWidthY, double totalContentHeight)
        {
            var frameHeight = innerFrame.Top - innerFrame.Bottom;

            // generate a raider gauge - color by percent
            // small inner circle, inner to outer never changes 
            // outer circle smattering of gauges
            string color = "#777";
            string editColor = "#CCC";
            string baseColor = "#222";

            // After the +17 − 8 correction, 0% sits at the outer radius and 100% at the inner
            // radius. Example: frame height 150 → 0% at 67, 100% at 17, 50% at 42.
            Func<double, double> radiusScale = CalculateLinearScale(0, 100, frameHeight / 2 - lowerRadialOffset, upperRadialOffset);
            var gridHeight = _axisHeightX;
            for (int i = 0; i <= 100; i++)
            {
                string appliedColor = i % gridHeight == 0 ? color : editColor;
                if (i == 0 || i == 100)
                {
                    appliedColor = baseColor;
                }
                double radius = radiusScale(i) + lowerRadialOffset - upperRadialOffset;
                double lineWidth = i % gridHeight == 0 ? .1 : .07;
                chartBuilder.Append(FormattableString.Invariant($"<circle cx=\"{chartCenterX}\" cy=\"{chartCenterY}\" r=\"{radius}\" stroke=\"{appliedColor}\" fill=\"none\" stroke-width=\"{lineWidth}\"/>"));
            }
        }

        /// <summary>
        /// Draws the time band just outside the plot ring: alternating shaded sectors between
        /// consecutive ticks, a separator and an arc-following time label at each tick, a bold date
        /// where it changes, the start and end captions, and radial grid lines subdividing each
        /// tick interval.
        /// </summary>
        internal virtual void CreateRadialXAxisAndGridLines(StringBuilder chartBuilder)
        {
            var radialXAxisTextInnerRadius = this.radialXAxisOuterRadius + 5;

            var xAxisTicks = new DateTime(Definition.Sample.Start.Ticks);
            var xAxisTicksEnd = new DateTime(Definition.Sample.End.Ticks);

            var xAxisTimes = GetCircularChartXAxisTicks(xAxisTicks, xAxisTicksEnd);

            // The tick list stores DateTime ticks in TickMilliseconds, and tickTimeScalingFunc
            // expects exactly those. The step is taken from the first two entries, so the list
            // needs at least two.
            long startMilliseconds = xAxisTimes[0].TickMilliseconds;
            long tickInterval = xAxisTimes[1].TickMilliseconds - startMilliseconds;
            long firstTexttickDifferenceWithZero = startMilliseconds - Definition.Sample.Start.Ticks;

            float upperLimitX = radialXAxisTextInnerRadius;
            // The band is 4.5 mm deep, from 5 mm down to 0.5 mm outside the outer radius.
            double lowerLimitX = radialXAxisTextInnerRadius - 4.5; // so the width of the bar does not touch
            long lowerTimeLimit = startMilliseconds;
            var i = 0;
            for (long currentTime = startMilliseconds + tickInterval; currentTime < xAxisTicksEnd.Ticks + tickInterval; currentTime += tickInterval)
            {
                var firstRadians = tickTimeScalingFunc(lowerTimeLimit);
                var secondRadians = tickTimeScalingFunc(currentTime);
                bool haveDate = xAxisTimes[i].TickDate != string.Empty ? true : false;

                var xTopIn = (float)Math.Sin(firstRadians) * upperLimitX + chartCenterX;
                var yTopIn = (float)(-Math.Cos(firstRadians)) * upperLimitX + chartCenterY;

                var xTopOut = (float)Math.Sin(secondRadians) * upperLimitX + chartCenterX;
                var yTopOut = (float)(-Math.Cos(secondRadians)) * upperLimitX + chartCenterY;

                var xBottomInner = (float)Math.Sin(firstRadians) * lowerLimitX + chartCenterX;
                var yBottomInner = (float)(-Math.Cos(firstRadians)) * lowerLimitX + chartCenterY;

                var xBottomOuter = (float)Math.Sin(secondRadians) * lowerLimitX + chartCenterX;
                var yBottomOuter = (float)(-Math.Cos(secondRadians)) * lowerLimitX + chartCenterY;

                string fillColour = i % 2 == 0 ? "#e0e0ed" : "#f0f0fd";
                double width = haveDate ? .2 : .12;
                // Closed sector: the outer arc runs clockwise (sweep 1) from this tick to the
                // next, the inner arc runs back counter-clockwise. Even and odd sectors alternate
                // shades, and sectors starting at a date change get a thicker outline.
                chartBuilder.Append(FormattableString.Invariant($"<path d=\"M{xTopIn},{yTopIn} A{upperLimitX},{upperLimitX} 0 0,1 {xTopOut},{yTopOut} L{xBottomOuter},{yBottomOuter} A{lowerLimitX},{lowerLimitX} 0 0,0 {xBottomInner},{yBottomInner} L{xTopIn},{yTopIn}\"") +
                                                                     FormattableString.Invariant($" fill=\"{fillColour}\" fill-rule=\"evenodd\" stroke=\"{fillColour}\" stroke-width=\"{width}\" /></path>"));

                chartBuilder.Append(FormattableString.Invariant($"<path d=\"M{xTopIn},{yTopIn} L{xBottomInner},{yBottomInner}\" fill=\"#000\" stroke=\"#000\" stroke-width=\"{width}\" /></path>"));
                chartBuilder.Append(Subordinate.GenerateXAxisArcPath(tickTimeScalingFunc(lowerTimeLimit), radius: radialXAxisTextInnerRadius - (float)3.8, textString: "&nbsp" + xAxisTimes[i].TickTime, id: "xaxistimearcId" + i.ToString(), isBold: false).SvgTag());
                if (haveDate)
                {
                    chartBuilder.Append(Subordinate.GenerateXAxisArcPath(tickTimeScalingFunc(lowerTimeLimit), radius: radialXAxisTextInnerRadius - (float)1.7, textString: "&nbsp" + xAxisTimes[i].TickDate, id: "xaxisdatearcId" + i.ToString(), isBold: true).SvgTag());
                    chartBuilder.Append(FormattableString.Invariant($"<path d=\"M{xTopIn},{yTopIn} L{xBottomInner},{yBottomInner}\" fill=\"#000\" stroke=\"#000\" stroke-width=\"{width}\" /></path>"));
                }
                lowerTimeLimit = currentTime;
                i++;
            }
            // An extra separator at the first tick, a dark line from the band to the page top, and
            // a light line from the band to the plot's outer edge mark where the turn begins.
            var firstHorText = tickTimeScalingFunc(startMilliseconds);
            float x1 = (float)Math.Sin(firstHorText) * upperLimitX + chartCenterX;
            float y1 = (float)(-Math.Cos(firstHorText)) * upperLimitX + chartCenterY;
            double x2 = (float)Math.Sin(firstHorText) * lowerLimitX + chartCenterX;
            double y2 = (float)(-Math.Cos(firstHorText)) * lowerLimitX + chartCenterY;
            chartBuilder.Append(FormattableString.Invariant($"<path d=\"M{x1},{y1} L{x2},{y2}\" fill=\"#000\" stroke=\"#000\" stroke-width=\"{.2}\" /></path>"));

            chartBuilder.Append(FormattableString.Invariant($"<path d=\"M{chartCenterX},{chartCenterY - upperLimitX} L{chartCenterX},{0}\" stroke=\"#444\" stroke-width=\"0.1\" /></path>"));
            chartBuilder.Append(FormattableString.Invariant($"<path d=\"M{chartCenterX},{chartCenterY - upperLimitX} L{chartCenterX},{chartCenterY - radialXAxisOuterRadius}\" stroke=\"#AAA\" stroke-width=\"0.1\" /></path>"));

            // this will show the start time
            var sweptString = FormattableString.Invariant($"{_translations.Translate(TranslationKey.Start, Definition.Language)}: {GetDisplayDate(Definition.Start, Definition.Sample.DaylightSavings, Definition.Sample.TimezoneOffset, true)}");
            var endTimeString = FormattableString.Invariant($"{_translations.Translate(TranslationKey.End, Definition.Language)}: {GetDisplayDate(Definition.End, Definition.Sample.DaylightSavings, Definition.Sample.TimezoneOffset, true)}");
            var textPercentLineS = FormattableString.Invariant($"{_translations.Translate(TranslationKey.Percent, Definition.Language)}");
            // With time running clockwise from the top, the start caption goes 22 mm right of the
            // centre and the end caption 22 mm left.
            chartBuilder.Append(FormattableString.Invariant($"<text x=\"{chartCenterX + 22}\" y=\"2\"") + FormattableString.Invariant($" text-anchor=\"middle\" font-family=\"Arial\" font-size=\"2\" fill=\"rgb(0,0,0)\">{sweptString}</text>"));
            chartBuilder.Append(FormattableString.Invariant($"<text x=\"{chartCenterX - 22}\" y=\"2\"") + FormattableString.Invariant($" text-anchor=\"middle\" font-family=\"Arial\" font-size=\"2\" fill=\"rgb(0,0,0)\">{endTimeString}</text>"));

            // Gridlines for sections in circle
            var gridSegmentNumber = CalculateNumberOfXGridSegments((Definition.Sample.End.Ticks - Definition.Sample.Start.Ticks) / TimeSpan.TicksPerHour);
            string color = "#BBB";
            string editColor = "#DDD";
            i = 0;
            // Radial grid lines at tickInterval / gridSegmentNumber steps, starting one tick after
            // the first. Every gridSegmentNumber-th line is darker; example: 1 h ticks with 6
            // segments give a line every 10 minutes.
            for (long i2 = Definition.Sample.Start.Ticks + firstTexttickDifferenceWithZero + tickInterval; i2 < Definition.Sample.End.Ticks + tickInterval + firstTexttickDifferenceWithZero; i2 += (tickInterval / gridSegmentNumber))
            {
                // creates one line per tick
                double radians = tickTimeScalingFunc(i2);
                float xStart1 = (float)Math.Sin(radians) * radialXAxisInnerRadius + chartCenterX;
                float yStart1 = (float)(-Math.Cos(radians)) * radialXAxisInnerRadius + chartCenterY;
                string xyStart = FormattableString.Invariant($"<path d=\"M{xStart1},{yStart1}");
                float xEnd = (float)Math.Sin(radians) * radialXAxisOuterRadius + chartCenterX;
                float yEnd = (float)(-Math.Cos(radians)) * radialXAxisOuterRadius + chartCenterY;
                string xyEnd = FormattableString.Invariant($"L{xEnd},{yEnd}");
                string style = FormattableString.Invariant($"\" style=\"stroke: {(i % gridSegmentNumber == 0 ? color : editColor)}\" stroke-width=\"{(i % gridSegmentNumber == 0 ? .1 : .07)}\" fill=\"none\"/>");
                chartBuilder.Append(xyStart + xyEnd + style);
                i++;
            }
        }

        /// <summary>
        /// numHours arrives truncated by integer division of ticks, so a 2 h 59 min sample counts
        /// as 2 and gets 4 subdivisions; 6 or 8 hours get 5, and anything else gets 6.
        /// </summary>
        internal virtual int CalculateNumberOfXGridSegments(long numHours)
        {
            //When the time range is more than two hours, the gridlines are drawn "on the hour", that is each hour corresponds to a major(dark grey) gridline.
            //When the time range is less than two hours, the gridlines are drawn "on the half hour".
            //When the range is as low as 15 minutes, the gridlines should be drawn at the 5 minute marks.

            if (numHours == 2)
                return 4;
            else if ((numHours == 6) || (numHours == 8)) // top and bottom is distraction
                return 5;
            else
                return 6;

        }

        /// <summary>
        /// Builds about 72 ticks around the circle. The step is the first candidate above span /
        /// 72, or else whole days rounded up. Example: 24 h → 1200 s → 1800 s, i.e. 49 ticks every
        /// 30 minutes.
        /// </summary>
        internal virtual List<CircularXAxisTick> GetCircularChartXAxisTicks(DateTime start, DateTime end)
        {
            List<CircularXAxisTick> ticksToReturn = new List<CircularXAxisTick>();

            /// generate a list of candidate tick times (in seconds)
            int[] validTimes = { 1, 2, 5, _axisHeightX, 30, 60, 120, 300, 600, 1800, 3600, 7200, 10800, 21600, 43200 };
            double interval = (end - start).TotalSeconds / 72.0;

            // find the next biggest standard size for grids
            DateTime firstTick = DateTime.MinValue;

            int i;
            for (i = 0; i < validTimes.Length; i++)
            {
                if (validTimes[i] > interval)
                {
                    interval = validTimes[i];
                    // Here the first tick is rounded in the sample's own time base, with no local
                    // offset, unlike the linear X axis.
                    firstTick = RoundDateTime(start, validTimes[i]);
                    break;
                }
            }

            if (firstTick == DateTime.MinValue)
            {
                // if we still didn't find a time, snap to the nearest day
                // Input interval up to 365 days
                interval = Math.Ceiling((end - start).TotalSeconds / 86400 / 72.0) * 86400;
                firstTick = RoundDateTime(start, 86400);
            }

            var time = new DateTimeOffset(start, TimeSpan.Zero);
            var adjustedTimeLocal = TimeZoneAndDst.ConvertToLocalTime(time, Definition.Sample.TimezoneOffset, Definition.Sample.DaylightSavings.Use, Definition.Sample.DaylightSavings.StartRules, Definition.Sample.DaylightSavings.EndRules);
            // Dates are compared as local short-date strings. A date is shown on the first tick
            // and wherever the local date changes.
            string prevDateTimeDate = adjustedTimeLocal.ToString(GlobalDateFormats.ShortDateFormat);
            for (int j = 0; j < Math.Floor((end - start).TotalSeconds / interval) + 1; j++)
            {
                DateTime currTime = firstTick.AddSeconds(j * interval);
                long currentTicks = currTime.Ticks;

                // generate the string to be displayed
                string tickDisplayDateTime = GetShortDisplayDate(currTime, Definition.Sample.DaylightSavings, Definition.Sample.TimezoneOffset, $"{GlobalDateFormats.TimesFormat}, {GlobalDateFormats.ShortDateFormat}");
                // Time and date are split at the first comma of the combined format, so the time
                // format must not contain a comma.
                string time1 = tickDisplayDateTime.Split(',')[0];
                string date1 = tickDisplayDateTime.Split(',')[1];


                ticksToReturn.Add(new CircularXAxisTick()
                {
                    TickTime = time1,
                    TickDate = (j == 0 || date1 != prevDateTimeDate) ? date1 : string.Empty,
                    TickMilliseconds = currentTicks
                });
                // add time and data here as string:
                prevDateTimeDate = date1;
            }

            return ticksToReturn;
        }

        /// <summary>
        /// Treats dateTime as UTC, converts it with the sample's zone and DST rules, and formats it
        /// with the invariant culture.
        /// </summary>
        private string GetShortDisplayDate(DateTime dateTime, DaylightSavings daylightSavings, int timezoneOffset, string format)
        {
            return TimeZoneAndDst.ConvertToLocalTime(new DateTimeOffset(dateTime, TimeSpan.Zero), timezoneOffset, daylightSavings.Use, daylightSavings.StartRules, daylightSavings.EndRules).ToString(format, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Rounds up to the next multiple of the given seconds, counted from DateTime tick 0. A
        /// time already on a boundary stays unchanged. Example: 10:07:12 with 300 s → 10:10:00;
        /// with 86400 → next midnight.
        /// </summary>
        private DateTime RoundDateTime(DateTime dateTime, int seconds)
        {
            long tickRoundAmount = (long)TimeSpan.TicksPerSecond * seconds;
            return new DateTime(((dateTime.Ticks + tickRoundAmount - 1) / tickRoundAmount) * tickRoundAmount);
        }

        /// <summary>
        /// Writes scale values along the rings for up to ten channels. Only linear value ranges
        /// whose zone is exactly 0–100 qualify, taken from the current cursor segments. Each
        /// channel gets labels on 11 rings from the inner radius outward, repeated around the
        /// circle and staggered so channels don't overlap.
        /// </summary>
        internal virtual void CreateRadialYAxisMarkerText(StringBuilder chartBuilder)
        {
            var lines = new List<string>();

            var bandWidth = (radialXAxisOuterRadius - radialXAxisInnerRadius) / 10;
            int i = 0;
            var diffWithRadius = radialXAxisInnerRadius;

            // needs to get the channels that exists in the first range of the segment
            var channelsWithValRanges = new List<ChannelWithValueRange>();
            var gridHeight = _axisHeightX;
            foreach (var segment in currentCursorSegments)
            {
                foreach (var valueRange in segment.ValueRanges)
                {
                    if (!valueRange.IsLogarithmic && valueRange.ZoneLow == 0 && valueRange.ZoneHigh == 100)
                    {
                        foreach (var channel in valueRange.Channels)
                        {
                            channelsWithValRanges.Add(new ChannelWithValueRange { ChannelValueRange = valueRange, Channel = channel });
                            if (channelsWithValRanges.Count >= gridHeight) // breaks the loop when we exceed the number that give us 100 arc lengths
                            {
                                break;
                            }
                        }
                    }
                    if (channelsWithValRanges.Count >= gridHeight) // breaks the loop when we exceed the number that give us 100 arc lengths
                    {
                        break;
                    }
                }
                if (channelsWithValRanges.Count >= gridHeight) // breaks the loop when we exceed the number that give us 100 arc lengths
                {
                    break;
                }
            }
            // The number of channels decides how often labels repeat per ring and how far channels
            // are offset. One channel repeats 10 times with no offset; 2 repeat 5 times, 36°
            // apart; 3 repeat 3 times, 40° apart; 4 and 5 repeat twice; 6 or more appear once,
            // spread 360° / n apart.
            channelsWithValRanges = channelsWithValRanges.Take(gridHeight).ToList();
            int multiplicator;
            double totalDistance;
            switch (channelsWithValRanges.Count)
            {
                case 1:
                    multiplicator = _axisHeightX;
                    totalDistance = 0;
                    break;
                case 2:
                    multiplicator = 5;
                    totalDistance = (2 * Math.PI / multiplicator) / channelsWithValRanges.Count;
                    break;
                case 3:
                    multiplicator = 3;
                    totalDistance = (2 * Math.PI / multiplicator) / channelsWithValRanges.Count;
                    break;
                case 4:
                    multiplicator = 2;
                    totalDistance = (2 * Math.PI / multiplicator) / channelsWithValRanges.Count;
                    break;
                case 5:
                    multiplicator = 2;
                    totalDistance = (2 * Math.PI / multiplicator) / channelsWithValRanges.Count;
                    break;
                default:
                    multiplicator = 1;
                    totalDistance = 2 * Math.PI / channelsWithValRanges.Count;
                    break;
            }
            int percentage = 0;
            int offset = 0;

            foreach (var sampleChannelVal in channelsWithValRanges)
            {
                var axisTicks = GenerateCircularAxisValues(sampleChannelVal.ChannelValueRange);
                var offsetDistanceBand = offset * totalDistance;
                // Full-zone ranges give 11 ticks ordered from SpanHigh at index 0 to SpanLow at
                // index 10. Counting down from index 10 puts SpanLow on the inner ring and
                // SpanHigh on the outer one, matching how the series maps high values outward.
                int axisTicksIndex = _axisHeightX;
                while (percentage <= 100)
                {
                    for (double j = 0; j < (2 * Math.PI); j += (2 * Math.PI) / multiplicator)
                    {
                        double theta = j + (((double)diffWithRadius / this.radialXAxisOuterRadius) * this.swirlRadians);
                        var color = sampleChannelVal.Channel.NormalColor;

                        // generate the string to be displayed)
                        string textString = axisTicks[axisTicksIndex].AxisText;
                        ArcText gridText = Subordinate.GenerateGridArcPath(theta: theta + offsetDistanceBand, radius: diffWithRadius, textString, id: "ScaleArcId" + i.ToString(), percentage: percentage, color);
                        lines.Add(gridText.SvgTag());
                        i++;
                    }
                    // Each ring steps out by a tenth of the ring width and 10 percentage points,
                    // until 100% is written.
                    diffWithRadius += bandWidth;
                    percentage += _axisHeightX;
                    axisTicksIndex--;
                }
                percentage = 0;
                diffWithRadius = radialXAxisInnerRadius;
                offset = offset + 1;

                foreach (var text in lines)
                {
                    chartBuilder.Append(text);
                }
            }
        }

        /// <summary>
        /// Moves the label path inward so text sits inside its ring: by 0.8 × font size on the 100%
        /// ring, not at all for a label reading "0", and by 0.4 × font size otherwise (1.76 or 0.88
        /// mm at size 2.2).
        /// </summary>
        internal virtual ArcText GenerateGridArcPath(double theta, float radius, string textString, string id, int percentage, string colour)
        {            
            var text = new Text()
            {
                Value = textString,
                Colour = colour,
                FontSize = 2.2f,
                IsBold = false,
            };

            // create the arc path for the grid marker text:
            float newRadius = percentage == 100
                ? radius - text.FontSize * .8f
                : textString == "0"
                    ? radius + text.FontSize * .0f
                    : radius - text.FontSize * .40f;
            return GenerateArcPath(theta, newRadius, text, id);
        }

        internal virtual ArcText GenerateXAxisArcPath(double theta, float radius, string textString, string id, bool isBold)
        {
            var text = new Text()
            {
                Value = textString,
                Colour = "#333",
                FontSize = 1.5f,
                FontFamily = "arial",
                IsBold = isBold
            };
            return GenerateArcPath(theta, radius, text, id);
        }

        internal virtual ArcText GenerateChartTitleArcPath(double theta, float radius, string textString, string id)
        {
            var text = new Text()
            {
                Value = textString,
                Colour = "#000",
                FontSize = 2.5f
            };
            return GenerateArcPath(theta, radius, text, id);
        }

        /// <summary>
        /// The start point is on the circle at theta (0 at the top, clockwise), and the end point
        /// is diametrically opposite. Because radii of 1 are too small for that chord, SVG's arc
        /// rules scale them up to the chord's half-length, giving a half circle of the given radius
        /// drawn clockwise, which the label follows.
        /// </summary>
        internal virtual ArcText GenerateArcPath(double theta, float radius, Text text, string id)
        {
            float deltaX = (float)Math.Sin(theta) * radius;
            float deltaY = (float)(-Math.Cos(theta)) * radius;

            float xStart = deltaX + chartCenterX;
            float yStart = deltaY + chartCenterY;

            float xEnd = chartCenterX - deltaX;
            float yEnd = chartCenterY - deltaY;

            int rx = 1;
            int ry = 1;
            int largeArcFlag = 1;
            int sweepFlag = 1;
            int xAxisRotation = 0;

            return new ArcText()
            {
                PathId = id,
                XStart = xStart,
                YStart = yStart,
                RadiusX = rx,
                RadiusY = ry,
                LargeArcFlag = largeArcFlag,
                SweepFlag = sweepFlag,
                XAxisRotation = xAxisRotation,
                XEnd = xEnd,
                YEnd = yEnd,
                Text = text
            };
        }

        #endregion

        /// <summary>
        /// Returns the last point in list order whose time is at or before the cursor, or null when
        /// none is. For a time-ordered list this is the latest reading up to the cursor.
        /// </summary>
        internal virtual ChannelDataPoint FindClosestDataPointToCursor(List<ChannelDataPoint> dataPoints)
        {
            return dataPoints.LastOrDefault(dp => dp.Recorded.Ticks <= Definition.SingleCursorPos.Ticks);
        }

        /// <summary>
        /// AxisPosition is where the tick line is drawn, AxisTextPosition is where its label is
        /// anchored; they differ only for the end ticks moved 0.1 mm inward.
        /// </summary>
        private class AxisTextAndPosition
        {
            public double AxisValue { get; set; }
            public string AxisText { get; set; }
            public double AxisPosition { get; set; }
            public double AxisTextPosition { get; set; }
        }

        /// <summary>
        /// Normalized is the tick's 0–1 position on the log scale, already flipped for non-inverted
        /// spans.
        /// </summary>
        private class TickPosition
        {
            public string ValueText { get; set; }
            public double Value { get; set; }
            public double Normalized { get; set; }
        }

        private class ChannelWithValueRange
        {
            public GroupSampleValueRange ChannelValueRange;
            public ChannelDescription Channel;
        }       
    }
}
