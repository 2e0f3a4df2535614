/*
 * Pairs a list of channels with one sub-interval value.
 */
using System.Collections.Generic;

namespace Evritor.Reviewer.Domain.Channels
{
    public class ChannelsWithSubInterval 
    {
        public List<Channel> Channels { get; set; }
        
        public double SubInterval { get; set; }
    }
}
