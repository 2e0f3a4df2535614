/*
 * One data table row: when it was recorded, a display row height, a message, an indicator number,
 * and channel names alongside their data points.
 */
using Evritor.Reviewer.Domain.Channels;
using System;
using System.Collections.Generic;

namespace Evritor.Reviewer.Domain
{
    public class DataTableRow
    {
        public DateTime Recorded { get; set; }
        public double RowHeight { get; set; }
        public Message Message { get; set; } = null!;
        public string IndicatorNumber { get; set; } = null!;
        public List<string> ChannelNames { get; set; } = null!;
        public List<ChannelDataPoint> DataPoints { get; set; } = null!;
    }
}
