using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Evritor.Reviewer.Api.Models.Validation;
using Evritor.Reviewer.Data;
using Evritor.Reviewer.Domain.Enumerations;
using Evritor.Reviewer.Domain.Queries;

namespace Evritor.Reviewer.Api.Models.Queries
{
    public class GroupSamplePrintQuery : ValidatedModel
    {
        [Required(ErrorMessage = "Group ID is required")]
        [RegularExpression("^[0-9A-Za-z+/=-]+$", ErrorMessage = "Group ID must be in a valid format")]
        public string GroupId { get; set; }

        [Required(ErrorMessage = "Start time is required")]
        public DateTime? Start { get; set; }

        [Required(ErrorMessage = "End time is required")]
        public DateTime? End { get; set; }

        /// <summary>
        /// No range check applies. The value is widened to the double? NumberOfPoints of
        /// GroupSampleQuery.
        /// </summary>
        public int NumberOfPoints { get; set; }
        public bool IsPrintTableQuery { get; set; }
        public string Language { get; set; }

        public string ChartType { get; set; }
        public double VerticalStart { get; set; }
        public double VerticalEnd { get; set; }
        [Required]
        public PrintOptions Options { get; set; }

        public int FromRow { get; set; }

        public int SampleInterval { get; set; }

        /// <summary>
        /// This is a non-nullable DateTime, so an omitted value arrives as DateTime.MinValue
        /// instead of null, including in the nullable cursor fields of GroupSampleQuery.
        /// </summary>
        public DateTime SingleCursorPos { get; set; }

        public DateTime DualCursorPos { get; set; }

        /// <summary>
        /// The comparisons are case-sensitive. "linear" uses the plain flags. "spreadsheet" uses
        /// the Spreadsheet flags and never includes a chart. Any other value, "Linear" and null
        /// included, uses the Circular flags. Enum.Parse throws ArgumentException for a name that
        /// is not a MessageType member, and Select throws when MessageTypes is null.
        /// </summary>
        public GroupSampleQuery GroupSampleQuery => new()
        {
            ChartType = ChartType,
            GroupId = GroupId,
            Start = Start,
            End = End,
            NumberOfPoints = NumberOfPoints,
            IsPrintTableQuery = IsPrintTableQuery,
            IncludeMessages = ChartType == "linear" ? Options.IncludeMessages :
                              ChartType == "spreadsheet" ? Options.IncludeMessagesSpreadsheet :
                                                           Options.IncludeMessagesCircular,

            IncludeValues = ChartType == "linear" ? Options.IncludeValues :
                            ChartType == "spreadsheet" ? Options.IncludeValuesSpreadsheet :
                                                         Options.IncludeValuesCircular,

            IncludeChart = ChartType == "linear" ? Options.IncludeChart :
                           ChartType == "spreadsheet" ? false :
                                                        Options.IncludeChartCircular,

            IncludedMessageTypeIds = Options.MessageTypes.Select(x => (MessageType)Enum.Parse(typeof(MessageType), x)).ToList(),
            IncludedChannels = Options.SelectedChannels,
            HiddenScales = Options.HiddenScales,
            FromRow = FromRow,
            SampleInterval = SampleInterval,
            SingleCursorPos = SingleCursorPos,
            DualCursorPos = DualCursorPos

        };

        public Domain.Queries.GroupSamplePrintQuery ToDomainModel(ReviewerUser currentUser)
        {
            if (currentUser == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            // A null or empty Language is sent as "notset", where the export query uses "en".
            var language = string.IsNullOrEmpty(Language) ? "notset" : Language;
            var query = new Domain.Queries.GroupSamplePrintQuery()
            {
                ChartType = ChartType,
                UserName = currentUser.UserName,
                EndTime = End.Value,
                StartTime = Start.Value,
                GroupId = GroupId,
                Language = language,
                VerticalStart = VerticalStart,
                VerticalEnd = VerticalEnd,
                SampleInterval = SampleInterval,
                Options = Options.ToDomainModel(),
                SingleCursorPos = SingleCursorPos,
                DualCursorPos = DualCursorPos,
                NumberOfPoints = NumberOfPoints,
                IsPrintTableQuery = IsPrintTableQuery,

            };

            return query;
        }
    }
}
