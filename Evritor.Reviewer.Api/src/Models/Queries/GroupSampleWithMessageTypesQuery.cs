/*
 * Accepts a sample request whose message types arrive as names and turns it into a
 * GroupSampleQuery through the GroupSampleQuery property. Unlike the print query, names that fail
 * to parse are dropped, not thrown on. GroupId, Start, End, NumberOfPoints and MessageTypes are
 * required.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Evritor.Reviewer.Api.Models.Validation;
using Evritor.Reviewer.Domain.Enumerations;

namespace Evritor.Reviewer.Api.Models.Queries
{
    public class GroupSampleWithMessageTypesQuery : ValidatedModel
    {
        [Required(ErrorMessage = "Group ID is required")]
        [RegularExpression("^[0-9A-Za-z+/=-]+$", ErrorMessage = "Group ID must be in a valid format")]
        public string GroupId { get; set; }


        [Required(ErrorMessage = "Start time is required")]
        public DateTime? Start { get; set; }

        [Required(ErrorMessage = "End time is required")]
        public DateTime? End { get; set; }

        public DateTime? FocusTime { get; set; }

        [Required(ErrorMessage = "Number of points is required")]
        [Range(0, double.MaxValue, ErrorMessage = "Number of points must be greater than zero")]
        public double? NumberOfPoints { get; set; }

        public bool IncludeExtraPoints { get; set; }

        public bool IncludeValues { get; set; }

        public bool IncludeChart { get; set; }

        public bool IncludeMessages { get; set; }

        /// <summary>
        /// Required only rejects a null list; an empty list passes and yields no type ids.
        /// </summary>
        [Required(ErrorMessage = "Message types are required")]
        public List<string> MessageTypes { get; set; }

        public List<string> IncludedChannels { get; set; }
        public int SampleInterval { get; set; }

        public bool IsPrintTableQuery { get; set; }

        public int FromRow { get; set; }

        /// <summary>
        /// Builds a new query on each access; a null MessageTypes list gives null type ids, and any name
        /// that is not a MessageType member is skipped.
        /// </summary>
        public GroupSampleQuery GroupSampleQuery
        {
            get
            {
                // HiddenScales is not set, so it keeps the empty list from the constructor.
                // IncludedChannels replaces its default, even with null. Enum.TryParse is
                // case-sensitive here and accepts any numeric string, such as "999", even when no
                // member has that value.
                return new GroupSampleQuery()
                {
                    GroupId = GroupId,
                    Start = Start,
                    End = End,
                    NumberOfPoints = NumberOfPoints,
                    IncludeMessages = IncludeMessages,
                    IncludeValues = IncludeValues,
                    IncludeChart = IncludeChart,
                    IncludedMessageTypeIds = MessageTypes?.Where(x => Enum.TryParse(x, out MessageType _)).Select(x => (MessageType)Enum.Parse(typeof(MessageType), x)).ToList(),
                    IncludedChannels = IncludedChannels,
                    SampleInterval = SampleInterval,
                    IncludeExtraPoints = IncludeExtraPoints,
                    IsPrintTableQuery = IsPrintTableQuery,
                    FromRow = FromRow,
                    FocusTime = FocusTime
                };
            }
        }
    }
}
