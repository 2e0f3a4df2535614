using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Evritor.Reviewer.Api.Models.Validation;
using Evritor.Reviewer.Domain.Enumerations;
using Evritor.Reviewer.Domain.Queries;

namespace Evritor.Reviewer.Api.Models.Queries
{
    public class GroupSampleQuery : ValidatedModel
    {
        /// <summary>
        /// Unless an initializer or the request sets them, all three content flags start true and
        /// the three lists start empty, not null.
        /// </summary>
        public GroupSampleQuery()
        {
            IncludeValues = true;
            IncludeChart = true;
            IncludeMessages = true;
            IncludedMessageTypeIds = new List<MessageType>();
            IncludedChannels = new List<string>();
            HiddenScales = new List<string>();
        }

        [Required(ErrorMessage = "Group ID is required")]
        public string GroupId { get; set; }

        [Required(ErrorMessage = "Start time is required")]
        public DateTime? Start { get; set; }

        [Required(ErrorMessage = "End time is required")]
        public DateTime? End { get; set; }

        public DateTime? FocusTime { get; set; }

        public string ChartType { get; set; }

        /// <summary>
        /// Kept as a double? so that Required can reject a missing count; fractional values are
        /// accepted and floored later.
        /// </summary>
        [Required(ErrorMessage = "Number of points is required")]

        public double? NumberOfPoints { get; set; }

        public bool IncludeExtraPoints { get; set; }

        public bool IncludeValues { get; set; }

        public bool IncludeChart { get; set; }

        public bool IncludeMessages { get; set; }

        public List<MessageType> IncludedMessageTypeIds { get; set; }

        public List<string> IncludedChannels { get; set; }

        public List<string> HiddenScales { get; set; }

        public int FromRow { get; set; }
        public int SampleInterval { get; set; }

        public DateTime? SingleCursorPos { get; set; }

        public DateTime? DualCursorPos { get; set; }

        public bool IsPrintTableQuery { get; set; }

        /// <summary>
        /// Start.Value, End.Value and NumberOfPoints.Value throw when null. NumberOfPoints is
        /// floored: 250.9 gives 250 and -0.5 gives -1, while anything above int.MaxValue makes
        /// Convert.ToInt32 throw OverflowException. ApplyPointProperties is always set true.
        /// </summary>
        public new Domain.Queries.GroupSampleQuery ToDomainModel()
        {
            return new Domain.Queries.GroupSampleQuery()
            {
                ChartType = ChartType,
                GroupId = GroupId,
                Start = Start.Value,
                End = End.Value,
                IncludeExtraPoints = IncludeExtraPoints,
                NumberOfPoints = Convert.ToInt32(Math.Floor(NumberOfPoints.Value)),
                IncludedChannels = IncludedChannels,
                HiddenScales = HiddenScales,
                IncludedMessageTypeIds = IncludedMessageTypeIds,
                IncludeMessages = IncludeMessages,
                IncludeValues = IncludeValues,
                IncludeChart = IncludeChart,
                FromRow = FromRow,
                SampleInterval = SampleInterval,
                IsPrintTableQuery = IsPrintTableQuery,
                ApplyPointProperties = true
            };
        }
    }
}
