using System;

namespace Evritor.Reviewer.Domain
{
    /// <summary>
    /// The saved properties of one channel of a group, as the group filter returns them with the
    /// group's channels.
    /// </summary>
    public class GroupChannelProperty
    {
        public string GroupId { get; set; } = null!;
        public int ChannelId { get; set; }
        public DateTime StartChannelDate { get; set; }
        public DateTime EndChannelDate { get; set; }
        public double LowerDisplayScale { get; set; }
        public double UpperDisplayScale { get; set; }
        public double HardMin { get; set; }
        public double HardMax { get; set; }
        public string Units { get; set; } = null!;
        public string Color { get; set; } = null!;
        public bool IsLogarithmic { get; set; }
        public double ZoneLow { get; set; }
        public double ZoneHigh { get; set; }
        public double SpanLow { get; set; }
        public double SpanHigh { get; set; }
        public int ResolutionMode { get; set; }
        public int EquationStatus { get; set; }
        public bool IsRealtime { get; set; }
    }
}
