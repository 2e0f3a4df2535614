/*
 * One time-series row with its row type, recording time, message and channel-aware data points.
 */
using Evritor.Reviewer.Domain.Channels;
using Evritor.Reviewer.Domain.Enumerations;
using System;
using System.Collections.Generic;

namespace Evritor.Reviewer.Domain
{
    public class DataTableRowWithChannelInfo
    {
        public TimeSeriesRowType RowType { get; set; }
        public DateTime Recorded { get; set; }
        /// <summary>
        /// Ticks are integer-divided by 10,000 before widening to double, so 15,000 ticks gives 1;
        /// the count starts at DateTime's year-1 origin, not the Unix epoch.
        /// </summary>
        public double RecordedMilliseconds { get { return this.Recorded.Ticks / TimeSpan.TicksPerMillisecond; } }
        public Message Message { get; set; } = null!;
        public List<ChannelDataPointWihChannelInfo> DataPoints { get; set; } = null!;
    }
}
