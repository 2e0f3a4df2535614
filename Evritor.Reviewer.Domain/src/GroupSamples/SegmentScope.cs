/*
 * Holds a time window split into segments and derives per-channel display modes from them.
 * GetDefaultModes collects every channel's normal modes across all segments and appends one
 * all-time default mode per channel. ApplyMetadataToMode fills a given mode's range, colour and
 * number format from the segment that overlaps it. Both methods treat the keys of a segment's mode
 * dictionaries as channel keys, the same strings that ChannelDescription.ToString produces. Both
 * need Segments to be non-null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evritor.Reviewer.Domain.Channels;

namespace Evritor.Reviewer.Domain.GroupSamples
{
    public class SegmentScope
    {
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public int TimezoneOffset { get; set; }
        public DaylightSavings DaylightSavings { get; set; }
        public List<Segment> Segments { get; set; }
        public int PredictedPoints { get; set; }

        /// <summary>
        /// Each channel's list holds its normal modes in segment order, with the default appended
        /// last. For example, if segments A and B both hold key k, the list for k is A's mode, then
        /// B's mode, then a default copied from B. Every NormalModes dictionary must be non-null.
        /// </summary>
        public Dictionary<string, List<ChannelMode>> GetDefaultModes()
        {
            // stack the normal modes of all segments, then add one default mode per channel taken from the latest segment holding it.
            var segmentModes = Segments
                                .SelectMany(x => x.NormalModes)
                                .GroupBy( x => x.Key)
                                .ToDictionary( x => x.Key, y => y.Select(z => z.Value).ToList());
            // Walking the segments backwards while recording each seen key means the latest
            // segment holding a channel supplies its default, and no channel gets two defaults.
            var added = new HashSet<string>();
            for (var i = Segments.Count - 1; i >= 0; i--)
            {
                Segments[i].NormalModes.ToList().ForEach(x =>
                {
                    if (!added.Contains(x.Key))
                    {
                        added.Add(x.Key);
                        // The key is always present, because every key in any NormalModes was
                        // grouped into segmentModes above.
                        segmentModes[x.Key]
                            .Add(new ChannelMode            // adding the default single mode here
                            {
                                Start = DateTime.MinValue, 
                                End = DateTime.MaxValue, 
                                Color = x.Value.Color, 
                                Units = x.Value.Units,
                                UseAParsRange = true,
                                UseAParsColour = true,
                                NumberOfDecimalPlaces = x.Value.NumberOfDecimalPlaces,
                                Range = x.Value.Range,
                                Status = null,
                                UseScientificNotation = x.Value.UseScientificNotation,
                                Interval = 0,
                            });
                    }
                });
            }
            return segmentModes;
        }

        /// <summary>
        /// Picks the first segment that overlaps the mode's window (segment start at or before the
        /// mode's end, and segment end after the mode's start) and holds the channel. An all-time
        /// default mode overlaps every segment. If none matches, the first segment is tried, and
        /// nothing changes when that one lacks the channel too.
        /// </summary>
        public void ApplyMetadataToMode(ChannelDescription channel, ChannelMode mode)
        {
            var segment = Segments.Where(x => x.Start <= mode.End && x.End > mode.Start && x.NormalModes.ContainsKey(channel.ToString()))
                .FirstOrDefault();
            if(segment == null && Segments.Count > 0)
            {
                segment = Segments.FirstOrDefault();
            }
            if (segment != null && segment.NormalModes.ContainsKey(channel.ToString()))
            {
                var modeSegment = segment.NormalModes;
                var modeCurrent = modeSegment[channel.ToString()];
                // When UseAParsRange or UseAParsColour is false, the values come from
                // AlternativeModes, so that dictionary must hold the channel key or the indexer
                // throws.
                mode.Range = mode.UseAParsRange ? segment.NormalModes[channel.ToString()].Range : segment.AlternativeModes[channel.ToString()].Range;
                mode.Color = mode.UseAParsColour ? segment.NormalModes[channel.ToString()].Color : segment.AlternativeModes[channel.ToString()].Color;
                // Scientific notation and decimal places always come from the normal mode,
                // whatever the two flags say.
                mode.UseScientificNotation = modeCurrent.UseScientificNotation;
                mode.NumberOfDecimalPlaces = modeCurrent.NumberOfDecimalPlaces;
            }
        }
    }
}
