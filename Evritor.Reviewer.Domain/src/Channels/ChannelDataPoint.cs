/*
 * One recorded sample: its time, the mode in force, its value text and its value.
 */
using System;

namespace Evritor.Reviewer.Domain.Channels;

public class ChannelDataPoint
{
    public DateTime Recorded { get; set; }
    /// <summary>
    /// Long ticks are divided as integers before conversion to double, so sub-millisecond parts are
    /// dropped: 25,000 ticks give 2.
    /// </summary>
    public double RecordedMilliseconds => Recorded.Ticks / TimeSpan.TicksPerMillisecond;
    public ChannelMode Mode { get; set; }
    public string ValueText { get; set; }
    public IChannelDataValue Value { get; set; }
}
