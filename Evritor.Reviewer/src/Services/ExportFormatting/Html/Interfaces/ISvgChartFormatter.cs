/*
 * Turns a chart export definition and its message indicators into a sequence of chart page
 * strings.
 */
using Evritor.Reviewer.Domain.Exports;
using System.Collections.Generic;

namespace Evritor.Reviewer.Services.ExportFormatting.Html.Interfaces
{
    public interface ISvgChartFormatter
    {
        IEnumerable<string> GenerateChartPages(ChartExportDefinition exportDefinition, List<MessageIndicator> messageIndicators);
    }
}
