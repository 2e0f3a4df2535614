/*
 * A channel description with first, last, max, min and mean values, plus flags for presence and
 * invalid data.
 */
namespace Evritor.Reviewer.Domain.Channels;

public class ChannelStatistics : ChannelDescription
{
    public double First { get; set; }
    public double Last { get; set; }
    public double Max { get; set; }
    public double Min { get; set; }
    public double Mean { get; set; }
    public bool HasValue { get; set; }
    public bool ContainsInvalidDataForStatistics { get; set; }
}
