/*
 * Declares CSV export for a general export definition and for a scheduled report, both returning a
 * group sample export asynchronously.
 */
using Evritor.Reviewer.Domain.GroupSamples;
using Evritor.Reviewer.Domain.Exports;
using System.Threading.Tasks;

namespace Evritor.Reviewer.Services.ExportFormatting.Interfaces
{
    public interface ICsvFormatter
    {
        Task<GroupSampleExport> CreateExport(ExportDefinition exportDefinition);

        Task<GroupSampleExport> CreateScheduledReportAsCsv(ScheduledReportDefinition ScheduledReportDefinition);

    }
}
