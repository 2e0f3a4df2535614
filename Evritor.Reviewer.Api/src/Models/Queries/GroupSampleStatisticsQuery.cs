using System;
using System.ComponentModel.DataAnnotations;
using Evritor.Reviewer.Api.Models.Validation;

namespace Evritor.Reviewer.Api.Models.Queries;

/// <summary>
/// Statistics request over a required time range for one group.
/// </summary>
public class GroupSampleStatisticsQuery : ValidatedModel
{
    [Required(ErrorMessage = "Group ID is required")]
    [RegularExpression("^[0-9A-Za-z+/=-]+$", ErrorMessage = "Group ID must be in a valid format")]
    public string GroupId { get; set; }
    [Required(ErrorMessage = "Start time is required")]
    public DateTime? Start { get; set; }

    [Required(ErrorMessage = "End time is required")]
    public DateTime? End { get; set; }

    /// <summary>
    /// The nullable times are unwrapped with .Value, so validation must succeed before conversion.
    /// </summary>
    public Domain.Queries.GroupSampleStatisticsQuery ToDomainModel()
    {
        return new Domain.Queries.GroupSampleStatisticsQuery()
        {
            GroupId = this.GroupId,
            Start = this.Start.Value,
            End = this.End.Value
        };
    }
}
