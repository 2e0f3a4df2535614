/*
 * A status text over a start-to-end time span, with a flag for whether it is normal.
 */
using System;

namespace Evritor.Reviewer.Domain.Channels;

public class ChannelDataPointStatus
{
    public DateTime Start { get; set; }
    public DateTime End { get; set; }
    public string Status { get; set; }
    public bool IsNormal { get; set; }
}
