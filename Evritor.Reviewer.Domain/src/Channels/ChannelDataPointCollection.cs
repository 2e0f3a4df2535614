/*
 * A list of data points that also holds the channel's modes and can pass each mode to a segment
 * scope to receive segment metadata.
 */
using System;
using Evritor.Reviewer.Domain.GroupSamples;
using System.Collections.Generic;

namespace Evritor.Reviewer.Domain.Channels;

public class ChannelDataPointCollection : List<ChannelDataPoint>
{
    public List<ChannelMode> Modes { get; set; }

    public void ApplySegmentMetadata(ChannelDescription channel, SegmentScope segmentScope)
    {
        // A null scope throws before any mode is touched; Modes must also be set, since the loop
        // iterates it.
        if(segmentScope == null)
        {
              throw new ArgumentNullException("Missing argument");
        }

        foreach (var channelMode in Modes)
        {
            segmentScope.ApplyMetadataToMode(channel, channelMode);
        }
    }
}
