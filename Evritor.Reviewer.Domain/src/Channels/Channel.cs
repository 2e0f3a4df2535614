/*
 * Extends a channel description with its display modes and recorded data points.
 */
using System.Collections.Generic;

namespace Evritor.Reviewer.Domain.Channels;

public class Channel : ChannelDescription
{
    public List<ChannelMode> Modes { get; set; }
    public List<ChannelDataPoint> DataPoints { get; set; }
}
