/*
 * A value for one exact reading: its minimum and maximum both return the point value.
 */
namespace Evritor.Reviewer.Domain.Channels;

public class ChannelExactDataValue : IChannelDataValue
{
    public bool IsAggregated => false;
    public double PointValue { get; set; }
    public bool HasValue { get; set; }
    public double Min => PointValue;
    public double Max => PointValue;
}
