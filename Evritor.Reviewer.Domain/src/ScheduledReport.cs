/*
 * Configuration of one scheduled report: name, type, target group, job period, what to include,
 * PDF and CSV output flags, sampling, a message type filter, duration, per-channel limit settings,
 * authorising user and a custom start and end.
 */
using Evritor.Data.Uhh.FileRecord;
using Evritor.Reviewer.Domain.Enumerations;
using System;
using System.Collections.Generic;

namespace Evritor.Reviewer.Domain
{
    public class ScheduledReport
    {
        public string Name { get; set; } = null!;
        public ScheduledReportType Type { get; set; }
        public string GroupId { get; set; } = null!;
        public string GroupName { get; set; } = null!;
        public string ParentGroupId { get; set; } = null!;
        public int JobPeriodNum { get; set; }
        public int JobPeriod { get; set; }
        public bool IncludeLimits { get; set; }
        public bool IncludeMessages { get; set; }
        public bool OutputPDF { get; set; }
        public bool OutputCSV { get; set; }
        public bool IncludeHeaders { get; set; }
        public bool IncludeValues { get; set; }
        public bool ShowDateAsText { get; set; }
        public int SampleInterval { get; set; }
        public List<MessageType> MessageTypes { get; set; } = null!;
        public bool SeparateChannels { get; set; }
        /// <summary>
        /// Duration is a number paired with a free unit string.
        /// </summary>
        public int DurationValue { get; set; }
        public string DurationUnits { get; set; } = null!;
        /// <summary>
        /// Limit settings per channel, each entry carrying its own group and channel identity.
        /// </summary>
        public List<ScheduledReportChannelConfigSimpleLimits> ChannelConfigurations { get; set; } = null!;
        public string PrintAuthorisingUser { get; set; } = null!;
        public bool Automatic { get; set; }
        public bool UseBrowserLanguage { get; set; }
        /// <summary>
        /// Plain DateTime fields default to DateTime.MinValue when unset, so an unset custom range
        /// is never null.
        /// </summary>
        public DateTime CustomStart { get; set; }
        public DateTime CustomEnd { get; set; }
    }
}
