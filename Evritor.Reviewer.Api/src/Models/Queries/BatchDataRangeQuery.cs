/*
 * Extends the group data range query with a batch start time that must be supplied.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Evritor.Reviewer.Domain.Queries;

namespace Evritor.Reviewer.Api.Models.Queries
{
    public class BatchDataRangeQuery : GroupDataRangeQuery
    {
        [Required(ErrorMessage = "Start time is required")]
        public DateTime? BatchStart { get; set; }

        /// <summary>
        /// Because this hides the base method with new, a call through a GroupDataRangeQuery
        /// reference returns the base model. Each .Value throws when its time is null, so
        /// validation must pass first.
        /// </summary>
        public new Domain.Queries.BatchDataRangeQuery ToDomainModel()
        {
            return new Domain.Queries.BatchDataRangeQuery()
            {
                GroupId = GroupId,
                End = End.Value,
                Start = Start.Value,
                BatchStart = BatchStart.Value
            };
        }
    }
}
