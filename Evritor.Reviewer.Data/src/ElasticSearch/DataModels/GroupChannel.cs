using Evritor.Data.Uhh.FileRecord;
using Nest;

namespace Evritor.Reviewer.Data.ElasticSearch.DataModels
{
    /// <summary>
    /// A channel of a group as kept in the group document: the description and pen colours from the
    /// newest file that holds it.
    /// </summary>
    public class GroupChannel
    {
        [Number(NumberType.Integer)]
        public int ChanNo { get; set; }

        public ChannelHeaderType ChannelHeaderType { get; set; }

        [Keyword]
        public string Descriptor { get; set; }

        [Keyword]
        public string Units { get; set; }

        /// <summary>
        /// True when the latest imported file records this channel.
        /// </summary>
        [Boolean]
        public bool Active { get; set; }

        /// <summary>
        /// Pen colour numbers for the normal and the alternative display.
        /// </summary>
        [Number(NumberType.Integer)]
        public int NormalColor { get; set; }

        [Number(NumberType.Integer)]
        public int AlternativeColor { get; set; }

        /// <summary>
        /// Span, zone and scale of the channel's chart as the first segment of the group's range
        /// shows them, and the defaults they can be set back to.
        /// </summary>
        public double PointPropsSpanLow { get; set; }
        public double PointPropsSpanHigh { get; set; }
        public double PointPropsZoneLow { get; set; }
        public double PointPropsZoneHigh { get; set; }
        public bool PointPropsIsLogarithmic { get; set; }
        public double PointPropsSpanLowDefault { get; set; }
        public double PointPropsSpanHighDefault { get; set; }
        public double PointPropsZoneLowDefault { get; set; }
        public double PointPropsZoneHighDefault { get; set; }
        public bool PointPropsIsLogarithmicDefault { get; set; }

        /// <summary>
        /// Display scale, hard limits and resolution of the channel as the group filter returns them.
        /// </summary>
        public double UpperDisplayScale { get; set; }
        public double LowerDisplayScale { get; set; }
        public double HardMin { get; set; }
        public double HardMax { get; set; }
        public int ResolutionMode { get; set; }

        /// <summary>
        /// The channel's saved point properties, looked up when the group is read; not stored.
        /// </summary>
        [Ignore]
        public ChannelPropertiesRecord GroupChannelPropertyInfo { get; set; }
    }
}
