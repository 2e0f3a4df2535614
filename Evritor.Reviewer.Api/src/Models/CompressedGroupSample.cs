/*
 * Flattens a GroupSample into a tree of anonymous objects in which repeated group and mode objects
 * are replaced by small integer indices. The constructor projects channels, messages and segments
 * in that order. Along the way GetGroupIndex and GetModeId append each first-seen group and mode
 * to the shared Groups and Modes lists, and the output stores positions in those lists. Each
 * channel data point is packed into one comma-joined string instead of an object. GroupSample has
 * to travel with Groups and Modes, because its indices only make sense against those two lists.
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
    public class CompressedGroupSample
    {
        public CompressedGroupSample(GroupSample groupSample)
        {            
            // Both lookup lists must exist before any Compress call, because the helpers append to
            // them while the anonymous object is being built.
            Groups = [];
            Modes = [];
            // A null sample gives a null GroupSample with empty Groups and Modes lists instead of
            // an exception.
            if (groupSample == null)
            {
                GroupSample = null;
                return;
            }
            // Member initializers run top to bottom, so groups used by channels take the lowest
            // indices and new groups first seen in messages follow; segments add no groups.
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
        /// <summary>
        /// The GroupIndex values in channels and messages point into this list; its entries are
        /// unique by GroupId.
        /// </summary>
        public List<GroupDescription> Groups { get; set; }
        /// <summary>
        /// The second field of each packed data point string points into this list.
        /// </summary>
        public List<ChannelMode> Modes { get; set; }

        private List<dynamic> CompressChannels(GroupSample groupSample)
        {
            // Sorting by group name and then channel number fixes the output order, and with it
            // which group gets index 0. Unset marker style, width and colours fall back to "1,1",
            // "1" or the channel's own normal and alternative colours.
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
                PointProperties = new
                {                                     
                    GroupId = groupSample.GroupId,
                    CustomGroupId = groupSample.IsCustomGroup ? x.Group.GroupId : string.Empty, // Only show CustomGroupId for non-static groups
                    x.PointProperties.EnablePointPropsDeviationMarkers,
                    x.PointProperties.PointPropsDeviationMarker1,                               
                    x.PointProperties.PointPropsDeviationMarker2,                              
                    PointPropsDeviationMarkerStyle = x.PointProperties.PointPropsDeviationMarkerStyle ?? "1,1",
                    PointPropsDeviationMarkerWidth = x.PointProperties.PointPropsDeviationMarkerWidth  ?? "1",
                    PointPropsDeviationMarkerColor = x.PointProperties.PointPropsDeviationMarkerColor ?? x.NormalColor,
                    x.PointProperties.EnablePointPropsDeviationMarkerColor,
                    x.PointProperties.EnablePointPropsChangeSpan,
                    x.PointProperties.PointPropsSpanHigh,
                    x.PointProperties.PointPropsSpanLow,
                    x.PointProperties.PointPropsSpanHighDefault,
                    x.PointProperties.PointPropsSpanLowDefault,
                    x.PointProperties.EnablePointPropsChangeZone,
                    x.PointProperties.PointPropsZoneHigh,
                    x.PointProperties.PointPropsZoneLow,
                    x.PointProperties.PointPropsZoneHighDefault,
                    x.PointProperties.PointPropsZoneLowDefault,
                    x.PointProperties.EnablePointPropsChangeColor,
                    PointPropsColorA = x.PointProperties.PointPropsColorA ?? x.NormalColor,
                    PointPropsColorB = x.PointProperties.PointPropsColorB ?? x.AlternativeColor,
                    x.PointProperties.EnablePointPropsChangeScaleType,
                    x.PointProperties.PointPropsIsLogarithmic,
                    x.PointProperties.PointPropsIsLogarithmicDefault,
                },
                GroupIndex = GetGroupIndex(x.Group),
                DataPoints = CompressDataPoints(x.DataPoints),
                x.ColoursUsed
            }).ToList<dynamic>();
        }

        private List<string> CompressDataPoints(List<ChannelDataPoint> dataPoints)
        {
            // Fields are milliseconds, mode index, value in invariant culture or empty when there
            // is none, IsAggregated as True or False, and ValueText; for example 1500 ms, first
            // mode, 2.5, not aggregated, text OK gives 1500,0,2.5,False,OK.
            return dataPoints.Select(x => string.Join(",", x.RecordedMilliseconds.ToString(), GetModeId(x.Mode).ToString(),
                x.Value.HasValue ? x.Value.PointValue.ToString(System.Globalization.CultureInfo.InvariantCulture) : string.Empty,
                x.Value.IsAggregated.ToString(), x.ValueText)).ToList();
        }

        private int GetModeId(ChannelMode mode)
        {
            // Modes are matched by equality, so the first distinct mode gets 0 and the next gets
            // 1; a repeat reuses the index it got when first seen.
            var i = Modes.IndexOf(mode);
            if (i == -1)
            {
                Modes.Add(mode);
                i = Modes.IndexOf(mode);
            }
            return i;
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
            // InUnused is true only when the segment has no value ranges.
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
            // Color repeats NormalColor under a second name.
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
            // Groups are matched by GroupId, not by reference, so a later GroupDescription with
            // the same id reuses the index of the instance stored first.
            var g = Groups.FirstOrDefault(x => x.GroupId == group.GroupId);
            if (g == null)
            {
                Groups.Add(group);
                // The new entry is last in the list, so this equals the count before the add.
                return Groups.IndexOf(group);
            }
            return Groups.IndexOf(g);
        }
    }
}
