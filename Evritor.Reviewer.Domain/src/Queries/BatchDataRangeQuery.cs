/*
 * A group data range query extended with a batch start time.
 */
using Evritor.Reviewer.Domain.Enumerations;
using System;

namespace Evritor.Reviewer.Domain.Queries
{
    public class BatchDataRangeQuery : GroupDataRangeQuery
    {
        public DateTime BatchStart { get; set; }
    }
}
