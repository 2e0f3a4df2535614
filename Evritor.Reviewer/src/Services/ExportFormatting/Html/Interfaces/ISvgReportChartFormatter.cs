/*
 * Turns a scheduled report definition into a sequence of chart page strings, with no message
 * indicators.
 */
using System.Collections.Generic;
using Evritor.Reviewer.Domain.Exports;

namespace Evritor.Reviewer.Services.ExportFormatting.Html.Interfaces
{
    public interface ISvgReportChartFormatter
    {
        IEnumerable<string> GenerateScheduledReportChartPages(ScheduledReportDefinition exportDefinition);
    }
}
