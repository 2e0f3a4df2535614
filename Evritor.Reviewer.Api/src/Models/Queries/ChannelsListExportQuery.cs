/*
 * Holds channel list export input: an optional group id limited to letters, digits and + / = -,
 * plus a point-properties flag.
 */
using System.ComponentModel.DataAnnotations;
using Evritor.Reviewer.Api.Models.Validation;

namespace Evritor.Reviewer.Api.Models.Queries
{
    public class ChannelsListExportQuery : ValidatedModel
    {
        [RegularExpression("^[0-9A-Za-z+/=-]+$", ErrorMessage = "Group ID must be in a valid format")]
        public string GroupId { get; set; }

        public bool UsePointProperties { get; set; }
    }
}
