/*
 * Turns stored recording data into chart-ready channel objects for a recording group.
 * GetSegmentScope asks the channel data layer for the recording segments covering a time range. It
 * wraps them in a SegmentScope together with an estimate of how many samples the range holds, and
 * that scope is then passed to GetChannels or its scheduled-report twin. Those methods fetch the
 * data points for every requested channel in one call to the data layer. For each channel they
 * trim the points to the channel's own start and end, apply segment metadata, and copy the
 * channel's description onto a new Channel. The only state kept is the injected data layer.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Evritor.Reviewer.Data.Interfaces;
using Evritor.Reviewer.Domain.Channels;
using Evritor.Reviewer.Domain.GroupSamples;
using Evritor.Reviewer.Services.Interfaces;

namespace Evritor.Reviewer.Services
{
    /// <summary>
    /// Service to get channels from recording groups.
    /// </summary>
    public class ChannelSamples : IChannelSamples
    {
        /// <summary>
        /// Data layer used both for segment lookup and for data point queries; it is set once in
        /// the constructor.
        /// </summary>
        private IChannelData _channelData;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="channelData"></param>
        public ChannelSamples(IChannelData channelData)
        {
            _channelData = channelData;
        }

        /// <inheritdoc />
        public async Task<ChannelsWithSubInterval> GetChannels(Domain.GroupDescription group, SegmentScope segmentScope,
            List<ChannelDescription> channels, int requestedPoints, int predictedPoints, int sampleInterval,
            bool isPrintTableQuery)
        {
            // If any of the three reference arguments is null, the call stops before the data
            // layer is queried.
            if (segmentScope == null || channels == null || group == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            // A requested count of zero means no explicit count was asked for, so the estimate is
            // used instead; for example, requestedPoints 0 with predictedPoints 360 queries for
            // 360 points.
            if (requestedPoints == 0)
            {
                requestedPoints = predictedPoints;
            }

            var results = new List<Channel>();
            // One query covers all channels at once, using the scope's default modes; the result
            // holds a per-channel lookup of points and the sub-interval chosen by the data layer.
            var result = await _channelData.GetDataPoints(channels, segmentScope.GetDefaultModes(), segmentScope,
                    requestedPoints, predictedPoints, sampleInterval, isPrintTableQuery)
                .ConfigureAwait(false);

            // When there is no result or no points at all, the caller gets null rather than an
            // empty channel list.
            if (result == null || result.DataPoints == null)
            {
                return null;
            }

            var dataPoints = result.DataPoints;

            foreach (var channel in channels)
            {
                // Points are looked up by the channel description object itself, so the key must
                // be one of the descriptions passed in.
                var channelDataPoints = dataPoints[channel];
                // Keeps only the points recorded inside the channel's own span, with both ends
                // included; ToList materialises this before ApplySegmentMetadata runs on the same
                // collection.
                var points = channelDataPoints
                    .Where(x => x.Recorded >= channel.ChannelStart && x.Recorded <= channel.ChannelEnd).ToList();

                // This runs before the Channel is built, so Modes and ColoursUsed below read the
                // collection after segment metadata has been applied.
                channelDataPoints.ApplySegmentMetadata(channel, segmentScope);

                // Descriptive fields are copied across unchanged. The point properties are copied
                // field by field into a new object stamped with this group's id. ColoursUsed lists
                // each distinct non-null mode colour once; for example, mode colours Red, null,
                // Red, Blue give Red, Blue.
                var reviewerChannel = new Channel()
                {
                    Modes = channelDataPoints.Modes,
                    DataPoints = points,
                    ChannelName = channel.ChannelName,
                    ChannelType = channel.ChannelType,
                    ChannelSubType = channel.ChannelSubType,
                    ActiveText = channel.ActiveText,
                    InactiveText = channel.InactiveText,
                    ChannelNumber = channel.ChannelNumber,
                    NormalColor = channel.NormalColor,
                    AlternativeColor = channel.AlternativeColor,
                    Units = channel.Units,
                    Active = channel.Active,
                    Group = group,
                    PointProperties = new Domain.PointProperties()
                    {
                        GroupId = group.GroupId,
                        EnablePointPropsDeviationMarkers = channel.PointProperties.EnablePointPropsDeviationMarkers,
                        PointPropsDeviationMarker1 = channel.PointProperties.PointPropsDeviationMarker1,
                        PointPropsDeviationMarker2 = channel.PointProperties.PointPropsDeviationMarker2,
                        PointPropsDeviationMarkerStyle = channel.PointProperties.PointPropsDeviationMarkerStyle,
                        PointPropsDeviationMarkerWidth = channel.PointProperties.PointPropsDeviationMarkerWidth,
                        EnablePointPropsDeviationMarkerColor =
                            channel.PointProperties.EnablePointPropsDeviationMarkerColor,
                        PointPropsDeviationMarkerColor = channel.PointProperties.PointPropsDeviationMarkerColor,
                        EnablePointPropsChangeSpan = channel.PointProperties.EnablePointPropsChangeSpan,
                        PointPropsSpanLow = channel.PointProperties.PointPropsSpanLow,
                        PointPropsSpanHigh = channel.PointProperties.PointPropsSpanHigh,
                        PointPropsSpanLowDefault = channel.PointProperties.PointPropsSpanLowDefault,
                        PointPropsSpanHighDefault = channel.PointProperties.PointPropsSpanHighDefault,
                        EnablePointPropsChangeZone = channel.PointProperties.EnablePointPropsChangeZone,
                        PointPropsZoneLow = channel.PointProperties.PointPropsZoneLow,
                        PointPropsZoneHigh = channel.PointProperties.PointPropsZoneHigh,
                        PointPropsZoneLowDefault = channel.PointProperties.PointPropsZoneLowDefault,
                        PointPropsZoneHighDefault = channel.PointProperties.PointPropsZoneHighDefault,
                        EnablePointPropsChangeColor = channel.PointProperties.EnablePointPropsChangeColor,
                        PointPropsColorA = channel.PointProperties.PointPropsColorA,
                        PointPropsColorB = channel.PointProperties.PointPropsColorB,
                        EnablePointPropsChangeScaleType = channel.PointProperties.EnablePointPropsChangeScaleType,
                        PointPropsIsLogarithmic = channel.PointProperties.PointPropsIsLogarithmic,
                        PointPropsIsLogarithmicDefault = channel.PointProperties.PointPropsIsLogarithmicDefault
                    },
                    ColoursUsed = channelDataPoints.Modes.Select(m => m.Color).Distinct().Where(item => item != null)
                        .ToList()
                };

                results.Add(reviewerChannel);
            }

            // SubInterval is passed through unchanged from the data layer's result.
            return new ChannelsWithSubInterval()
            {
                Channels = results,
                SubInterval = result.SubInterval
            };
        }

        /// <inheritdoc />
        public async Task<ChannelsWithSubInterval> GetChannelsWithSubIntervalForScheduledReport(Domain.GroupDescription group,
            SegmentScope segmentScope,
            List<ChannelDescription> channels, int requestedPoints, int predictedPoints, int sampleInterval,
            bool isPrintTableQuery)
        {
            // Same argument check as GetChannels.
            if (segmentScope == null || channels == null || group == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            if (requestedPoints == 0)
            {
                requestedPoints = predictedPoints;
            }

            var results = new List<Channel>();
            // Same single query as GetChannels, but it goes through the data layer's
            // scheduled-report path.
            var result = await _channelData.GetDataPointsForScheduledReport(channels, segmentScope.GetDefaultModes(), segmentScope,
                    requestedPoints, predictedPoints, sampleInterval, isPrintTableQuery)
                .ConfigureAwait(false);

            var dataPoints = result.DataPoints;

            // Unlike GetChannels, missing points return a wrapper whose Channels is null but which
            // still carries the sub-interval from the result.
            if (dataPoints == null)
            {
                return new ChannelsWithSubInterval()
                {
                    Channels = null,
                    SubInterval = result.SubInterval
                };
            }

            foreach (var channel in channels)
            {
                var channelDataPoints = dataPoints[channel];
                var points = channelDataPoints
                    .Where(x => x.Recorded >= channel.ChannelStart && x.Recorded <= channel.ChannelEnd).ToList();

                channelDataPoints.ApplySegmentMetadata(channel, segmentScope);

                // Built as in GetChannels, except that PointProperties is not set here.
                var reviewerChannel = new Channel()
                {
                    Modes = channelDataPoints.Modes,
                    DataPoints = points,
                    ChannelName = channel.ChannelName,
                    ChannelType = channel.ChannelType,
                    ChannelSubType = channel.ChannelSubType,
                    ActiveText = channel.ActiveText,
                    InactiveText = channel.InactiveText,
                    ChannelNumber = channel.ChannelNumber,
                    NormalColor = channel.NormalColor,
                    AlternativeColor = channel.AlternativeColor,
                    Units = channel.Units,
                    Active = channel.Active,
                    Group = group,
                    ColoursUsed = channelDataPoints.Modes.Select(m => m.Color).Distinct().Where(item => item != null)
                        .ToList()
                };

                results.Add(reviewerChannel);
            }

            return new ChannelsWithSubInterval()
            {
                Channels = results,
                SubInterval = result.SubInterval
            };
        }

        /// <inheritdoc />
        public async Task<SegmentScope> GetSegmentScope(string groupId, string customGroupId, DateTime start,
            DateTime end,
            int sampleInterval, bool applyPointProperties = true)
        {
            // applyPointProperties is forwarded unchanged to the segment query.
            var segments = await _channelData.GetSegments(groupId, customGroupId, start, end, applyPointProperties)
                .ConfigureAwait(false);

            // With no segments, the scope carries only the empty list and the requested range.
            // Timezone, daylight savings and PredictedPoints keep their defaults, and no estimate
            // is computed.
            if (segments.Count == 0)
            {
                return new SegmentScope()
                {
                    Segments = segments,
                    Start = start,
                    End = end
                };
            }

            // Calculate the estimated amount of datapoints
            var predictedPoints = CalculatePredictedPoints(segments, start, end, sampleInterval);

            var startTime = start;

            var endTime = end;

            // Timezone and daylight-savings values come from the last segment in the order the
            // data layer returned them, while start and end are the requested range unchanged.
            var segmentScope = new SegmentScope()
            {
                Segments = segments,
                TimezoneOffset = segments.Last().TimezoneOffset,
                DaylightSavings = segments.Last().DaylightSavings,
                End = endTime,
                Start = startTime,
                PredictedPoints = predictedPoints
            };

            return segmentScope;
        }

        /// <summary>
        /// Calculates the estimated amount of datapoints based on start time, end time, sample type and segments
        /// Sample type is decided by arg sampleInterval -
        /// 0 for Only Normal or Alternative Samples, Prioritizing higher sample rates The higher sample rate between Normal and Alternative is used for every query
        /// If arg sampleInterval is set to any number greater than 0, the estimation will be calculated on the arg sampleInterval value like 10 secs
        /// </summary>
        /// <param name="segments"></param>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <param name="sampleInterval"></param>
        /// <returns></returns>
        private int CalculatePredictedPoints(List<Segment> segments, DateTime start, DateTime end, int sampleInterval)
        {
            // Falls back to one point per 10 seconds of range; for example, a one-hour range gives
            // 3600 / 10 = 360.
            if (segments.Count == 0)
            {
                return (int)((end - start).TotalSeconds / 10); // Default normal sample 10 seconds
            }

            // Sorting by start time is used only to pick the earliest-starting and latest-starting
            // segments for the gap calculations.
            var orderedSegments = segments.OrderBy(x => x.Start);
            var firstSegment = orderedSegments.First();
            var lastSegment = orderedSegments.Last();

            // The estimate sums three parts: the gap before the first segment, each segment
            // clipped to the range, and the gap after the last segment. Each part is its length in
            // milliseconds divided by an interval, rounded up.
            var pointCount = 0;
            // compute points before first segment
            if (start < firstSegment.Start)
            {
                // With no fixed interval, the leading gap uses the first segment's rate. That is
                // whichever of Normal and Alternative interval is non-zero, or the smaller of the
                // two when both are set. Example: the range starts 60 s before the segment, with
                // NormalInterval 10000 and AlternativeInterval 0, giving 60000 / 10000 = 6 points.
                if (sampleInterval == 0)
                {
                    var beforeFirstSegmentInterval = 0;
                    if (firstSegment.NormalInterval != 0 && firstSegment.AlternativeInterval == 0)
                    {
                        beforeFirstSegmentInterval = firstSegment.NormalInterval;
                    }
                    else if (firstSegment.NormalInterval == 0 && firstSegment.AlternativeInterval != 0)
                    {
                        beforeFirstSegmentInterval = firstSegment.AlternativeInterval;
                    }
                    else
                    {
                        beforeFirstSegmentInterval = Math.Min(firstSegment.NormalInterval, firstSegment.AlternativeInterval);
                    }

                    pointCount += (int)Math.Ceiling((firstSegment.Start - start).TotalMilliseconds /
                                                   beforeFirstSegmentInterval);
                }
                else
                {
                    // A positive sampleInterval is divided into milliseconds, so it acts as an
                    // interval in milliseconds; for example, 5000 over a 12-second gap gives
                    // ceiling(2.4) = 3.
                    pointCount += (int)Math.Ceiling((firstSegment.Start - start).TotalMilliseconds / (sampleInterval));
                }
            }

            // Iterates the list in its original, unsorted order, which does not affect the sum.
            foreach (var s in segments)
            {
                // Each segment is clipped to the requested range, so a segment running 09:00–11:00
                // in a 10:00–10:30 query counts only 30 minutes.
                var segmentStart = s.Start < start ? start : s.Start;
                var segmentEnd = s.End > end ? end : s.End;
                if (sampleInterval == 0)
                {
                    var segmentInterval = 0;
                    if (s.NormalInterval != 0 && s.AlternativeInterval == 0)
                    {
                        segmentInterval = s.NormalInterval;
                    }
                    else if (s.NormalInterval == 0 && s.AlternativeInterval != 0)
                    {
                        segmentInterval = s.AlternativeInterval;
                    }
                    else
                    {
                        // Both intervals are set, so the faster rate wins; for example, 10000 and
                        // 1000 give 1000, and a 30-minute clip then counts 1800000 / 1000 = 1800
                        // points.
                        segmentInterval = Math.Min(s.NormalInterval, s.AlternativeInterval);
                    }

                    pointCount += (int)Math.Ceiling((segmentEnd - segmentStart).TotalMilliseconds / segmentInterval);
                }
                else
                {

                    pointCount += (int)Math.Ceiling((segmentEnd - segmentStart).TotalMilliseconds / (sampleInterval));
                }
            }

            // compute points after last segment
            if (end > lastSegment.End)
            {
                // The trailing gap uses the rate of the latest-starting segment, chosen the same
                // way as for the leading gap.
                if (sampleInterval == 0)
                {
                    var afterLastSegmentInterval = 0;
                    if (lastSegment.NormalInterval != 0 && lastSegment.AlternativeInterval == 0)
                    {
                        afterLastSegmentInterval = lastSegment.NormalInterval;
                    }
                    else if (lastSegment.NormalInterval == 0 && lastSegment.AlternativeInterval != 0)
                    {
                        afterLastSegmentInterval = lastSegment.AlternativeInterval;
                    }
                    else
                    {
                        afterLastSegmentInterval = Math.Min(lastSegment.NormalInterval, lastSegment.AlternativeInterval);
                    }

                    pointCount += (int)Math.Ceiling((end - lastSegment.End).TotalMilliseconds / afterLastSegmentInterval);
                }
                else
                {
                    pointCount += (int)Math.Ceiling((end - lastSegment.End).TotalMilliseconds / (sampleInterval));
                }
            }

            // Each part is rounded up on its own, so the total can exceed the exact ratio by up to
            // one point per part.
            return pointCount;
        }
    }
}
