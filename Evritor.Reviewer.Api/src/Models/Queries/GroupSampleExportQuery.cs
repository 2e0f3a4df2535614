/*
 * Describes an export of one group's samples over a time range. DataExtractQuery turns it into a
 * GroupSampleQuery for fetching the data. CreateExportDefinition then pairs a GroupSample it is
 * given with the formatting choices: headers, messages, language and date format. GroupId, Start
 * and End are required, and the group id is restricted to letters, digits and + / = -.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Evritor.Reviewer.Api.Models.Validation;
using Evritor.Reviewer.Domain.Exports;
using Evritor.Reviewer.Domain.GroupSamples;

namespace Evritor.Reviewer.Api.Models.Queries
{
    public class GroupSampleExportQuery : ValidatedModel
    {
        [Required(ErrorMessage = "Group ID is required")]
        [RegularExpression("^[0-9A-Za-z+/=-]+$", ErrorMessage = "Group ID must be in a valid format")]
        public string GroupId { get; set; }

        [Required(ErrorMessage = "Start time is required")]
        public DateTime? Start { get; set; }

        [Required(ErrorMessage = "End time is required")]
        public DateTime? End { get; set; }

        public bool IncludeValues { get; set; }

        public bool ValuesTableSampleInterval { get; set; }

        public bool IncludeMessages { get; set; }

        public bool IncludeHeaders { get; set; }

        public string Language { get; set; }

        public bool UseDateTimeStringFormat { get; set; }

        public bool IsPrintTableQuery { get; set; }

        public int SampleInterval { get; set; }
        public List<string> IncludedChannels { get; set; }

        public GroupSampleQuery DataExtractQuery => new()
        {
            End = End,
            GroupId = GroupId,
            Start = Start,
            IncludeMessages = IncludeMessages,
            IncludeValues = IncludeValues,
            IncludeChart = false,
            NumberOfPoints = int.MaxValue,
            SampleInterval = SampleInterval,
            IsPrintTableQuery = IsPrintTableQuery,
            IncludedChannels = IncludedChannels
        };


        /// <summary>
        /// Start.Value and End.Value throw when either is null. A null or empty Language becomes
        /// "en".
        /// </summary>
        public ExportDefinition CreateExportDefinition(GroupSample sample)
        {
            return new ExportDefinition()
            {
                End = End.Value,
                Start = Start.Value,
                IncludeHeaders = IncludeHeaders,
                IncludeMessages = IncludeMessages,
                Language = string.IsNullOrEmpty(Language) ? "en" : Language,
                UseDateTimeStringFormat = UseDateTimeStringFormat,
                Sample = sample,
                SampleInterval = SampleInterval
            };
        }
    }
}
