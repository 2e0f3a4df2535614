/*
 * Wraps a list of per-channel statistics for a group sample.
 */
using System.Collections.Generic;
using Evritor.Reviewer.Domain.Channels;

namespace Evritor.Reviewer.Domain.GroupSamples
{
    public class GroupSampleStatistics
    {
        public List<ChannelStatistics> Statistics { get; set; }
    }
}
