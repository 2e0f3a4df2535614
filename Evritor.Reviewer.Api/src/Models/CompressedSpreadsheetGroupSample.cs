/*
 * Builds the same indexed anonymous projection of a GroupSample as CompressedGroupSample, but each
 * channel keeps only its naming, type, unit and colour fields plus a group index, with no point
 * properties or data points. Channels and then messages are projected in that order, and Groups
 * collects each distinct group the first time it is seen. Modes is created empty and nothing in
 * this class adds to it, so it stays empty.
 */
using Evritor.Reviewer.Domain;
using Evritor.Reviewer.Domain.Channels;
using Evritor.Reviewer.Domain.Enumerations;
using Evritor.Reviewer.Domain.GroupSamples;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Evritor.Reviewer.Api.Models
{
    public class CompressedSpreadsheetGroupSample
    {
        public CompressedSpreadsheetGroupSample(GroupSample groupSample)
        {
            // For a null sample both lists are still created, so callers get empty lists instead
            // of null.
            Groups = [];
            Modes = [];
            if (groupSample == null)
            {
                GroupSample = null;
                return;
            }
            // Channels are projected before messages, so the groups referenced by channels take
            // the lowest indices.
            GroupSample = new
            {
                groupSample?.DaylightSavings,
                groupSample.End,
                groupSample.Start,
                groupSample.TimezoneOffset,
                groupSample.GroupName,
                groupSample.GroupId,
                groupSample.GroupSampleUniqueId,
                Channels = CompressChannels(groupSample),
                Messages = CompressMessages(groupSample),
                Segments = CompressSegments(groupSample),
                groupSample.SampleIntervalOutput,
                groupSample.TimeSeriesBasedData
            };
        }

        public object GroupSample { get; set; }
        public List<GroupDescription> Groups { get; set; }
        /// <summary>
        /// Nothing in this class fills this list, so it stays empty after construction.
        /// </summary>
        public List<ChannelMode> Modes { get; set; }

        private List<dynamic> CompressChannels(GroupSample groupSample)
        {
            // Ordering by group name and then channel number makes the group indices follow the
            // sorted group names of the channels.
            return groupSample.Channels.OrderBy(g => g.Group.GroupName).ThenBy(c => c.ChannelNumber).Select(x => new
            {
                x.ChannelName,
                x.ChannelNumber,
                x.ChannelType,
                x.ChannelSubType,
                x.ActiveText,
                x.InactiveText,
                x.ChannelUniqueId,
                x.Units,
                GroupIndex = GetGroupIndex(x.Group),
                x.ColoursUsed
            }).ToList<dynamic>();
        }

        private List<dynamic> CompressMessages(GroupSample groupSample)
        {
            return groupSample.Messages.Select(x => new
            {
                x.Content,
                x.Created,
                x.CreatedMilliseconds,
                x.MessageType,
                GroupIndex = GetGroupIndex(x.Group),
            }).ToList<dynamic>();
        }

        private List<dynamic> CompressSegments(GroupSample groupSample)
        {
            // InUnused marks segments whose ValueRanges list is empty.
            return groupSample.Segments.Select(x => new
            {
                x.SegmentId,
                x.GroupId,
                x.Start,
                x.End,
                ValueRanges = CompressValueRanges(x.ValueRanges),
                x.NormalInterval,
                x.AlternativeInterval,
                InUnused = x.ValueRanges.Count == 0
            }).ToList<dynamic>();
        }

        private List<dynamic> CompressValueRanges(List<GroupSampleValueRange> valueRanges)
        {
            return valueRanges.Select(x => new
            {
                x.IsLogarithmic,
                x.IsNormal,
                x.RangeUniqueId,
                x.SpanHigh,
                x.SpanLow,
                x.ZoneHigh,
                x.ZoneLow,
                x.UnitsUsed,
                Channels = CompressSegmentChannels(x.Channels)
            }).ToList<dynamic>();
        }

        private List<dynamic> CompressSegmentChannels(List<ChannelDescription> channels)
        {
            return channels.Select(x => new
            {
                x.NormalColor,
                x.AlternativeColor,
                Color = x.NormalColor,
                x.ChannelName,
                x.ChannelNumber,
                x.ChannelType,
                x.ChannelUniqueId,
                x.Units
            }).ToList<dynamic>();
        }

        private int GetGroupIndex(GroupDescription group)
        {
            // The lookup is by GroupId, so separate GroupDescription objects that share an id map
            // to one index.
            var g = Groups.FirstOrDefault(x => x.GroupId == group.GroupId);
            if (g == null)
            {
                Groups.Add(group);
                // The new group is appended, so its index equals the count before the add.
                return Groups.IndexOf(group);
            }
            return Groups.IndexOf(g);
        }
    }
}
