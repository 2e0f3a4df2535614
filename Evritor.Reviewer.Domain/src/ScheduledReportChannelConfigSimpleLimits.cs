/*
 * Limit settings for one channel in a scheduled report: identity by group, parent group, unique
 * id, number and header type, plus upper and lower limits each with its own use flag, a delay as
 * value and unit, and a job id.
 */
using Evritor.Data.Uhh.FileRecord;

namespace Evritor.Reviewer.Domain
{
    public class ScheduledReportChannelConfigSimpleLimits
    {
        public string GroupId { get; set; } = null!;
        public string ParentGroupId { get; set; } = null!;
        public string ChannelUniqueId { get; set; } = null!;
        public int ChanNo { get; set; }
        public bool ChannelIsUsed { get; set; }
        public ChannelHeaderType ChannelHeaderType { get; set; }
        public double LowerLimit { get; set; }
        public double UpperLimit { get; set; }
        public bool UseUpperLimit { get; set; }
        public bool UseLowerLimit { get; set; }
        public int DelayValue { get; set; }
        public string DelayUnits { get; set; } = null!;
        public string JobUId { get; set; } = null!;
    }
}
