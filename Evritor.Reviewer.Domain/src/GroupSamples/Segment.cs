/*
 * Describes one time span of recorded data: normal and alternative intervals and ranges,
 * per-channel normal and alternative modes, time-zone offset, daylight-saving data and the
 * channels present. In SegmentScope, the mode dictionaries are looked up by
 * ChannelDescription.ToString() keys.
 */
using System;
using System.Collections.Generic;
using Evritor.Reviewer.Domain.Channels;
using Newtonsoft.Json;

namespace Evritor.Reviewer.Domain.GroupSamples
{
    public class Segment
    {
        public int NormalInterval { get; set; }
        public int AlternativeInterval { get; set; }
        public ChannelValueRange NormalRange { get; set; }
        public ChannelValueRange AlternativeRange { get; set; }
        public Dictionary<string, ChannelMode> NormalModes {get;set; }
        public Dictionary<string, ChannelMode> AlternativeModes { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public int TimezoneOffset { get; set; }
        public DaylightSavings DaylightSavings { get; set; }
        public List<ChannelDescription> Channels { get; set; }
    }
}
