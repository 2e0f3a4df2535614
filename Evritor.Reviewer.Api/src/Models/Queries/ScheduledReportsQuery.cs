/*
 * Filters scheduled reports by an optional, pattern-checked group id and an unchecked report id.
 */
using System.ComponentModel.DataAnnotations;
using Evritor.Reviewer.Api.Models.Validation;

namespace Evritor.Reviewer.Api.Models.Queries
{
    public class ScheduledReportsQuery : ValidatedModel
    {
        [RegularExpression("^[0-9A-Za-z+/=-]+$", ErrorMessage = "Group ID must be in a valid format")]
        public string GroupId { get; set; }

        public string ReportId { get; set; }
    }
}
