/*
 * Adds the settings a log report needs on top of the shared export settings: paging limits, the
 * requesting and target users, a search term, the chosen log types and time-zone display.
 */
using Evritor.Reviewer.Domain.Enumerations;
using System.Collections.Generic;

namespace Evritor.Reviewer.Domain.Exports
{
    public class LogReportDefinition : ExportDefinition
    {
       
        public PaperSize PaperSize { get; set; }
        public int MaxDataColumnsPerPage { get; set; }
        public int AverageMessageCharactersPerLine { get; set; }
        public double MaximumRowsPerPage { get; set; }
        public string PrintAuthorisingUser { get; set; }
        public string LogTargetUser { get; set; }
        /// <summary>
        /// Unlike in ChartExportDefinition, the content size here is stored rather than derived
        /// from PaperSize, so the caller must set both values.
        /// </summary>
        public int ContentWidth { get; set; }
        public int ContentHeight { get; set; }
        public string LogSearchTerm { get; set; }
        public List<string> SelectedLogTypes { get; set; }
        public bool AllLogTypesSelected { get; set; }
        public bool ShowTimeZone { get; set; }
    }
}
