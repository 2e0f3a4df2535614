/*
 * A data-point list that also holds a sub-interval value and a collection of points for each
 * channel, keyed by channel description.
 */
using System.Collections.Generic;

namespace Evritor.Reviewer.Domain.Channels;

public class ChannelDataPointCollectionWithSubInterval : List<ChannelDataPoint>
{
    public Dictionary<ChannelDescription, ChannelDataPointCollection> DataPoints;
    public double SubInterval;
}
