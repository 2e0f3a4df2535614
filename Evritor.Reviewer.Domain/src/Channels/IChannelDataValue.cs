/*
 * The common shape of exact and aggregated values: min, max, point and a presence flag.
 */
namespace Evritor.Reviewer.Domain.Channels;

public interface IChannelDataValue
{
    bool IsAggregated { get; }
    bool HasValue { get; set; }
    double Min { get; }
    double Max { get; }
    double PointValue { get; }
}
