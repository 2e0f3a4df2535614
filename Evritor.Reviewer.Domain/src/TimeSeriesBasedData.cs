/*
 * One page of time-series results: rows with channel info, channel modes, the data point row
 * count, and the result's page and row number.
 */
using Evritor.Reviewer.Domain.Channels;
using System.Collections.Generic;

namespace Evritor.Reviewer.Domain
{
    public class TimeSeriesBasedData
    {
        public List<DataTableRowWithChannelInfo> TimeSeriesDataRows { get; set; } = null!;
        public List<ChannelMode> Modes { get; set; } = null!;
        public int NumDataPointRows { get; set; }
        public int ResultPageNumber { get; set; }
        public int ResultRowNumber { get; set; }
    }
}
