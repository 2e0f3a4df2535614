using Evritor.Data.Uhh.FileRecord;

namespace Evritor.Reviewer.Services.Scheduler.Data
{
    /// <summary>
    /// The limits of one channel of a scheduled report as the job stores them; ToDomainModel gives
    /// the same settings to the report definition.
    /// </summary>
    public class ScheduledReportChannelConfigSimpleLimits
    {
        public string GroupId { get; set; }
        public string ParentGroupId { get; set; }
        public string ChannelUniqueId { get; set; }
        public int ChanNo { get; set; }
        public bool ChannelIsUsed { get; set; }
        public ChannelHeaderType ChannelHeaderType { get; set; }
        public double LowerLimit { get; set; }
        public double UpperLimit { get; set; }
        public bool UseUpperLimit { get; set; }
        public bool UseLowerLimit { get; set; }
        public int DelayValue { get; set; }
        public string DelayUnits { get; set; }
        public string JobUId { get; set; }

        /// <summary>
        /// Copies every field one for one. A field added to this class also needs a line here, or
        /// the domain model keeps its default value for it.
        /// </summary>
        public Domain.ScheduledReportChannelConfigSimpleLimits ToDomainModel()
        {
            // Builds a new object on each call, so setting a property on the returned model does
            // not change this record.
            return new Domain.ScheduledReportChannelConfigSimpleLimits
            {
                GroupId = GroupId,
                ParentGroupId = ParentGroupId,
                ChannelUniqueId = ChannelUniqueId,
                ChanNo = ChanNo,
                ChannelIsUsed = ChannelIsUsed,
                ChannelHeaderType = ChannelHeaderType,
                LowerLimit = LowerLimit,
                UpperLimit = UpperLimit,
                UseUpperLimit = UseUpperLimit,
                UseLowerLimit = UseLowerLimit,
                DelayValue = DelayValue,
                DelayUnits = DelayUnits,
                JobUId = JobUId
            };
        }
    }
}
