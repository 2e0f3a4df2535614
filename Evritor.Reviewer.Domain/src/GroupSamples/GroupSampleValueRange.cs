/*
 * Extends a channel value range with the channels it covers, a normal flag, an A/B-change flag and
 * the units used.
 */
using System;
using System.Collections.Generic;
using Evritor.Reviewer.Domain.Channels;

namespace Evritor.Reviewer.Domain.GroupSamples
{
    public class GroupSampleValueRange : ChannelValueRange
    {
        public List<ChannelDescription> Channels { get; set; }
        public bool IsNormal { get; set; }
        public bool ContainsABChanges { get; set; }
        public string UnitsUsed { get; set; }

        /// <summary>
        /// A new Guid is made on every read and never stored, so two reads of this property never
        /// return the same value.
        /// </summary>
        public Guid RangeUniqueId { get { return Guid.NewGuid(); } }
    }
}
