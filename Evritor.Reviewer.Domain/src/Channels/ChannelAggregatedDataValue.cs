/*
 * A data value that always reports itself as aggregated and stores its own minimum, maximum and
 * point value.
 */
namespace Evritor.Reviewer.Domain.Channels;

public class ChannelAggregatedDataValue : IChannelDataValue
{
    public bool IsAggregated => true;
    public bool HasValue { get; set; }
    public double Max { get; set; } 
    public double Min { get; set; }
    public double PointValue { get; set; }
}
