/*
 * Parameters for exporting a group's data between Start and End, with options for headers, locale
 * and date-time text.
 */
using System;

namespace Evritor.Reviewer.Domain.Queries
{
    public class GroupSampleExportQuery
    {
        public string GroupId { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public bool IncludeHeaders { get; set; }
        public string Locale { get; set; }
        public bool UseDateTimeStringFormat { get; set; }
    }
}
