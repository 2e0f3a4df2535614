/*
 * High and low limits for the span and for the zone, plus a flag for logarithmic scaling.
 */
namespace Evritor.Reviewer.Domain.Channels;

public class ChannelValueRange
{
    public double SpanHigh { get; set; }
    public double SpanLow { get; set; }
    public double ZoneHigh { get; set; }
    public double ZoneLow { get; set; }
    public bool IsLogarithmic { get; set; }
}
