using Evritor.Data.Uhh.FileRecord;
using Evritor.Reviewer.Data.ElasticSearch.DataModels;
using Evritor.Reviewer.Data.ElasticSearch.Interfaces;
using Evritor.Reviewer.Data.Interfaces;
using Evritor.Reviewer.Domain;
using Evritor.Reviewer.Domain.Channels;
using Evritor.Reviewer.Domain.Enumerations;
using Evritor.Reviewer.Domain.GroupSamples;
using ChannelType = Evritor.Reviewer.Domain.Enumerations.ChannelType;
using PointProperties = Evritor.Reviewer.Domain.PointProperties;
using Segment = Evritor.Reviewer.Domain.GroupSamples.Segment;

namespace Evritor.Reviewer.Data
{
    /// <summary>
    /// The values of channels for charts and tables, and the segments (recording settings over
    /// time) that describe them. Where a range holds more samples than points are wanted, the
    /// samples are gathered into sub-intervals, each drawn as its lowest, highest and mean value.
    /// </summary>
    public class ChannelData : IChannelData
    {
        private readonly IElasticGroupSampleData _groupSampleData;
        private readonly IElasticGroupData _groupData;
        private readonly IElasticChannelPropertiesData _channelPropertiesData;

        public ChannelData(IElasticGroupSampleData groupSampleData, IElasticGroupData groupData,
            IElasticChannelPropertiesData channelPropertiesData)
        {
            _groupSampleData = groupSampleData;
            _groupData = groupData;
            _channelPropertiesData = channelPropertiesData;
        }

        /// <summary>
        /// With a sample interval (in milliseconds) the values are gathered per interval; otherwise the
        /// recorded values are given as they are while they number no more than requestedPoints,
        /// and gathered into requestedPoints sub-intervals beyond that. Print tables always use the
        /// recorded values when no interval is given.
        /// </summary>
        public async Task<ChannelDataPointCollectionWithSubInterval> GetDataPoints(List<ChannelDescription> channels,
            Dictionary<string, List<ChannelMode>> defaultModes, SegmentScope segmentScope, int requestedPoints,
            int predictedPoints, int sampleInterval, bool isPrintTableQuery)
        {
            // Raw values are used only when no interval is given and either it is a print table or
            // the predicted count fits. Example: with 500 requested, 320 predicted is raw and 2000
            // is gathered. If requestedPoints is 0 the limit is 1.
            var raw = sampleInterval <= 0 && (isPrintTableQuery || predictedPoints <= Math.Max(requestedPoints, 1));
            return await ReadDataPoints(channels, defaultModes, segmentScope, requestedPoints, predictedPoints, sampleInterval, raw).ConfigureAwait(false);
        }

        /// <summary>
        /// Always gathers the values per sample interval, so a table gets one row per interval
        /// however many samples there are.
        /// </summary>
        public async Task<ChannelDataPointCollectionWithSubInterval> GetMaxDataPointsForGivenSampleInterval(List<ChannelDescription> channels,
            Dictionary<string, List<ChannelMode>> defaultModes, SegmentScope segmentScope, int requestedPoints,
            int predictedPoints, int sampleInterval, bool isPrintTableQuery)
        {
            // Never raw, even when few samples are predicted.
            return await ReadDataPoints(channels, defaultModes, segmentScope, requestedPoints, predictedPoints, sampleInterval, false).ConfigureAwait(false);
        }

        public Task<ChannelDataPointCollectionWithSubInterval> GetDataPointsForScheduledReport(List<ChannelDescription> channels,
            Dictionary<string, List<ChannelMode>> defaultModes, SegmentScope segmentScope, int requestedPoints,
            int predictedPoints, int sampleInterval, bool isPrintTableQuery)
        {
            // Same rules as GetDataPoints.
            return GetDataPoints(channels, defaultModes, segmentScope, requestedPoints, predictedPoints, sampleInterval, isPrintTableQuery);
        }

        /// <summary>
        /// The segments of the group, or of the source groups of a custom group (keeping only the
        /// custom group's channels), that overlap start to end, oldest first.
        /// </summary>
        public async Task<List<Segment>> GetSegments(string groupId, string customGroupId, DateTime start, DateTime end, bool applyPointProperties)
        {
            List<CustomChannelRecord> customChannels = null;
            var groupIds = new List<string> { groupId };
            // For a custom group, the groupId argument is replaced by the distinct source groups.
            // An unknown custom group gives an empty list.
            if (!string.IsNullOrEmpty(customGroupId))
            {
                var customGroup = await _groupData.GetCustomGroup(customGroupId).ConfigureAwait(false);
                if (customGroup == null)
                {
                    return new List<Segment>();
                }
                customChannels = customGroup.Channels ?? new List<CustomChannelRecord>();
                groupIds = customGroup.CustomInstruments?.Select(x => x.GroupId).Distinct().ToList() ?? new List<string>();
            }

            var result = new List<Segment>();
            // Empty ids and groups that no longer exist are skipped.
            foreach (var sourceGroupId in groupIds.Where(x => !string.IsNullOrEmpty(x)))
            {
                var group = await _groupData.GetGroup(sourceGroupId).ConfigureAwait(false);
                if (group == null)
                {
                    continue;
                }

                // Properties are read with customGroupId, so a custom group's own saved properties
                // apply.
                var properties = applyPointProperties
                    ? await _channelPropertiesData.GetAllChannelPropertiesByGroupId(sourceGroupId, customGroupId).ConfigureAwait(false)
                    : new List<ChannelPropertiesRecord>();
                foreach (var record in await _groupSampleData.GetSegments(sourceGroupId, start, end).ConfigureAwait(false))
                {
                    var segment = ToSegment(record, group, properties, applyPointProperties);
                    if (customChannels != null)
                    {
                        // A channel is kept only if the custom group lists it under this source
                        // group with the same number and type name. ChannelType is compared as its
                        // enum name.
                        segment.Channels = segment.Channels
                            .Where(c => customChannels.Any(cc => cc.ParentGroupId == sourceGroupId && cc.ChannelId == c.ChannelNumber && cc.ChannelType == c.ChannelType.ToString()))
                            .ToList();
                    }
                    result.Add(segment);
                }
            }

            // Sorting is needed because segments arrive per source group, not in time order across
            // groups.
            return result.OrderBy(x => x.Start).ToList();
        }

        /// <summary>
        /// Writes the channel's span, zone and scale into the group's document.
        /// </summary>
        public async Task UpdateGroupChannelsPointProperties(PointProperties pointProperties)
        {
            if (pointProperties == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            var group = await _groupData.GetGroup(pointProperties.GroupId).ConfigureAwait(false);
            // Matched by channel number and header type. A missing group or channel returns
            // without writing.
            var channel = group?.Channels?.FirstOrDefault(x => x.ChanNo == pointProperties.ChanNo && x.ChannelHeaderType == pointProperties.ChannelType);
            if (channel == null)
            {
                return;
            }

            channel.PointPropsSpanLow = pointProperties.PointPropsSpanLow;
            channel.PointPropsSpanHigh = pointProperties.PointPropsSpanHigh;
            channel.PointPropsZoneLow = pointProperties.PointPropsZoneLow;
            channel.PointPropsZoneHigh = pointProperties.PointPropsZoneHigh;
            channel.PointPropsIsLogarithmic = pointProperties.PointPropsIsLogarithmic;
            // The whole group document is written back.
            await _groupData.UpdateGroupChannelsPointProperties(group).ConfigureAwait(false);
        }

        private async Task<ChannelDataPointCollectionWithSubInterval> ReadDataPoints(List<ChannelDescription> channels,
            Dictionary<string, List<ChannelMode>> defaultModes, SegmentScope segmentScope, int requestedPoints,
            int predictedPoints, int sampleInterval, bool raw)
        {
            if (channels == null || segmentScope == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            var start = segmentScope.Start;
            var end = segmentScope.End;
            // requestedPoints when positive, otherwise predictedPoints, and never less than 1.
            var points = Math.Max(requestedPoints > 0 ? requestedPoints : predictedPoints, 1);
            // Example: a one-hour range is 3,600,000 ms, and with 500 points that gives 7,200 ms.
            // The floor of 1 ms keeps very short ranges from giving zero.
            var subInterval = sampleInterval > 0
                ? sampleInterval
                : Math.Max((end - start).TotalMilliseconds / points, 1);

            // SubInterval 0 tells the caller the values are raw.
            var result = new ChannelDataPointCollectionWithSubInterval
            {
                DataPoints = new Dictionary<ChannelDescription, ChannelDataPointCollection>(),
                SubInterval = raw ? 0 : subInterval
            };

            // Channels without a group share the null key.
            foreach (var groupChannels in channels.GroupBy(x => x.Group?.GroupId))
            {
                var groupId = groupChannels.Key;
                var list = groupChannels.ToList();
                var statuses = await _groupSampleData.GetDataStatuses(groupId, start, end).ConfigureAwait(false);

                if (raw)
                {
                    // Reads at most the larger of points and predictedPoints, plus one. The sum is
                    // done as a long and capped at int.MaxValue so it cannot overflow.
                    var values = await _groupSampleData.GetRawDataPoints(groupId, list, start, end, (int)Math.Min(Math.Max(points, predictedPoints) + 1L, int.MaxValue)).ConfigureAwait(false);
                    foreach (var channel in list)
                    {
                        var collection = NewCollection(channel, defaultModes, statuses);
                        foreach (var (recorded, value, status) in values[channel])
                        {
                            // A missing value is stored as 0 with HasValue false.
                            collection.Add(new ChannelDataPoint
                            {
                                Recorded = recorded,
                                Mode = ModeAt(collection.Modes, recorded),
                                ValueText = status,
                                Value = new ChannelExactDataValue { PointValue = value ?? 0, HasValue = value.HasValue }
                            });
                        }
                        result.DataPoints[channel] = collection;
                    }
                }
                else
                {
                    // The offset is start's milliseconds since the Unix epoch modulo the
                    // sub-interval. Example: 250 ms past a whole second with a 1000 ms
                    // sub-interval gives 250.
                    var buckets = await _groupSampleData.GetSampleIntervalAggregatedDataPoints(groupId, list, start, end,
                        subInterval, (start - DateTime.UnixEpoch).TotalMilliseconds % subInterval, sampleInterval > 0, segmentScope).ConfigureAwait(false);
                    foreach (var channel in list)
                    {
                        var collection = NewCollection(channel, defaultModes, statuses);
                        foreach (var (recorded, min, max, mean) in buckets[channel])
                        {
                            // Min and max fall back to the mean, then to 0. An empty bucket has
                            // HasValue false.
                            collection.Add(new ChannelDataPoint
                            {
                                Recorded = recorded,
                                Mode = ModeAt(collection.Modes, recorded),
                                Value = new ChannelAggregatedDataValue
                                {
                                    HasValue = mean.HasValue,
                                    Min = min ?? mean ?? 0,
                                    Max = max ?? mean ?? 0,
                                    PointValue = mean ?? 0
                                }
                            });
                        }
                        result.DataPoints[channel] = collection;
                    }
                }
            }

            // Every channel's points also go into the flat list of the result.
            foreach (var collection in result.DataPoints.Values)
            {
                result.AddRange(collection);
            }
            return result;
        }

        /// <summary>
        /// The channel's modes: a mode for each period its samples were drawn in the alternative
        /// colour or span, or were not good, before the segment modes that cover the rest.
        /// </summary>
        private ChannelDataPointCollection NewCollection(ChannelDescription channel, Dictionary<string, List<ChannelMode>> defaultModes,
            IReadOnlyCollection<SampleStatus> statuses)
        {
            var key = _groupSampleData.GetChannelKey(channel);
            // An open status (EndTime left at default) runs to DateTime.MaxValue. The B flags are
            // inverted into the A flags, and an Ok status gives no text.
            var modes = (statuses ?? new List<SampleStatus>())
                .Where(x => x.ChannelNumber == key)
                .Select(x => new ChannelMode
                {
                    Start = x.StartTime,
                    End = x.EndTime == default ? DateTime.MaxValue : x.EndTime,
                    Units = channel.Units,
                    UseAParsColour = !x.ColourB,
                    UseAParsRange = !x.SpanZoneScaleB,
                    Status = x.Status == Evritor.Data.StatusType.Ok ? null : StatusTypeNameMap.Map.GetValueOrDefault(x.Status, x.Status.ToString())
                })
                .ToList();

            // Segment modes are appended after the status modes, so ModeAt picks a status mode
            // wherever both cover a time.
            if (defaultModes != null && defaultModes.TryGetValue(channel.ToString(), out var segmentModes))
            {
                modes.AddRange(segmentModes);
            }

            return new ChannelDataPointCollection { Modes = modes };
        }

        private static ChannelMode ModeAt(List<ChannelMode> modes, DateTime time)
        {
            // Both ends are inclusive. Returns null when no mode covers the time.
            return modes.FirstOrDefault(x => x.Start <= time && time <= x.End);
        }

        private static Segment ToSegment(SegmentRecord record, GroupRecord group, List<ChannelPropertiesRecord> properties, bool applyPointProperties)
        {
            var groupDescription = new GroupDescription
            {
                GroupId = group.Id,
                GroupName = group.GroupName,
                GroupNo = group.GroupNo,
                DataStart = group.StartTime,
                DataEnd = group.EndTime,
                TimezoneOffset = record.TzOffset,
                DaylightSavings = new DaylightSavings { StartRules = record.TzDstStart, EndRules = record.TzDstEnd, Use = record.TzDstUse },
                Instrument = new Instrument { InstrumentName = group.InstrumentName, MacAddress = group.MacAddr }
            };

            var segment = new Segment
            {
                NormalInterval = record.IntervalA,
                AlternativeInterval = record.IntervalB,
                NormalRange = new ChannelValueRange
                {
                    SpanLow = record.GridSpanLow, SpanHigh = record.GridSpanHigh,
                    ZoneLow = record.GridZoneLow, ZoneHigh = record.GridZoneHigh,
                    IsLogarithmic = record.GridScaleType == GridScaleType.Log
                },
                AlternativeRange = new ChannelValueRange
                {
                    SpanLow = record.GridSpanLowB, SpanHigh = record.GridSpanHighB,
                    ZoneLow = record.GridZoneLowB, ZoneHigh = record.GridZoneHighB,
                    IsLogarithmic = record.GridScaleType == GridScaleType.Log
                },
                NormalModes = new Dictionary<string, ChannelMode>(),
                AlternativeModes = new Dictionary<string, ChannelMode>(),
                Start = record.StartTime,
                End = record.EndTime,
                TimezoneOffset = record.TzOffset,
                DaylightSavings = groupDescription.DaylightSavings,
                Channels = new List<ChannelDescription>()
            };

            foreach (var header in record.ChannelHeaders ?? new List<ElasticSearch.DataModels.ChannelHeader>())
            {
                // AbPars entry 0 holds the normal settings and entry 1 the alternative. A missing
                // alternative falls back to normal, and a missing normal gets default settings.
                var normal = header.AbPars?.ElementAtOrDefault(0) ?? new AbDisplaySettings();
                var alternative = header.AbPars?.ElementAtOrDefault(1) ?? normal;
                // A header type that does not parse as ChannelType is treated as RealChannel.
                var channel = new ChannelDescription
                {
                    ChannelNumber = header.ChanNo,
                    ChannelName = header.Descriptor,
                    Units = header.Units,
                    ChannelType = Enum.TryParse(header.ChannelHeaderType.ToString(), out ChannelType type) ? type : ChannelType.RealChannel,
                    ChannelSubType = (ChannelSubType)header.ChanType,
                    NormalColor = RgbText(normal.Colour),
                    AlternativeColor = RgbText(alternative.Colour),
                    ActiveText = header.Active,
                    InactiveText = header.Inactive,
                    Active = true,
                    Group = groupDescription,
                    ChannelStart = record.StartTime,
                    ChannelEnd = record.EndTime,
                    ScaleMin = normal.SpanLo,
                    ScaleMax = normal.SpanHi
                };

                if (applyPointProperties)
                {
                    // Saved properties are matched by channel number and header type.
                    var saved = properties.FirstOrDefault(x => x.ChanNo == header.ChanNo && x.ChannelHeaderType == header.ChannelHeaderType);
                    channel.PointProperties = PointPropertiesOf(group, header, normal, saved);
                }

                segment.Channels.Add(channel);
                // The modes are keyed by channel.ToString(), which is the key NewCollection looks
                // up in defaultModes.
                segment.NormalModes[channel.ToString()] = ModeOf(header, normal, channel.NormalColor, record, true);
                segment.AlternativeModes[channel.ToString()] = ModeOf(header, alternative, channel.AlternativeColor, record, false);
            }

            return segment;
        }

        private static ChannelMode ModeOf(ElasticSearch.DataModels.ChannelHeader header, AbDisplaySettings settings, string color, SegmentRecord record, bool normal)
        {
            return new ChannelMode
            {
                Color = color,
                Units = header.Units,
                UseAParsColour = normal,
                UseAParsRange = normal,
                Start = record.StartTime,
                End = record.EndTime,
                Range = RangeOf(settings),
                UseScientificNotation = header.PvFmt == PvDisplayFormat.Scientific,
                NumberOfDecimalPlaces = header.PvDecPl,
                PvDisplayFormat = (int)header.PvFmt,
                DigitalDisplayText0 = header.Inactive,
                DigitalDisplayText1 = header.Active,
                Interval = normal ? record.IntervalA : record.IntervalB
            };
        }

        private static ChannelValueRange RangeOf(AbDisplaySettings settings)
        {
            // Logarithmic for both AbLog and AbLogLinear.
            return new ChannelValueRange
            {
                SpanLow = settings.SpanLo,
                SpanHigh = settings.SpanHi,
                ZoneLow = settings.ZoneLo,
                ZoneHigh = settings.ZoneHi,
                IsLogarithmic = settings.ScaleType == AbScaleType.AbLog || settings.ScaleType == AbScaleType.AbLogLinear
            };
        }

        /// <summary>
        /// The channel's saved point properties, or its recorded span, zone and scale with every
        /// override off.
        /// </summary>
        private static PointProperties PointPropertiesOf(GroupRecord group, ElasticSearch.DataModels.ChannelHeader header, AbDisplaySettings normal, ChannelPropertiesRecord saved)
        {
            var range = RangeOf(normal);
            // Each override takes the saved value only while its enable flag is true; otherwise
            // the recorded value is used. The defaults always hold the recorded values.
            return new PointProperties
            {
                GroupId = saved?.GroupId ?? group.Id,
                ParentGroupId = saved?.ParentGroupId,
                GroupName = group.GroupName,
                ChannelName = header.Descriptor,
                ChanNo = header.ChanNo,
                ChannelType = header.ChannelHeaderType,
                EnablePointPropsDeviationMarkers = saved?.ShowDeviationMarkers ?? false,
                PointPropsDeviationMarker1 = saved?.DeviationMarker1 ?? 0,
                PointPropsDeviationMarker2 = saved?.DeviationMarker2 ?? 0,
                PointPropsDeviationMarkerStyle = saved?.DeviationMarkerStyle ?? "1,1",
                PointPropsDeviationMarkerWidth = saved?.DeviationMarkerWidth ?? "1",
                EnablePointPropsDeviationMarkerColor = saved?.EnablePointPropsDeviationMarkerColor ?? false,
                PointPropsDeviationMarkerColor = saved?.DeviationMarkerColor,
                EnablePointPropsChangeSpan = saved?.EnablePointPropsChangeSpan ?? false,
                PointPropsSpanLow = saved?.EnablePointPropsChangeSpan == true ? saved.PointPropsSpanLow : range.SpanLow,
                PointPropsSpanHigh = saved?.EnablePointPropsChangeSpan == true ? saved.PointPropsSpanHigh : range.SpanHigh,
                PointPropsSpanLowDefault = range.SpanLow,
                PointPropsSpanHighDefault = range.SpanHigh,
                EnablePointPropsChangeZone = saved?.EnablePointPropsChangeZone ?? false,
                PointPropsZoneLow = saved?.EnablePointPropsChangeZone == true ? saved.PointPropsZoneLow : range.ZoneLow,
                PointPropsZoneHigh = saved?.EnablePointPropsChangeZone == true ? saved.PointPropsZoneHigh : range.ZoneHigh,
                PointPropsZoneLowDefault = range.ZoneLow,
                PointPropsZoneHighDefault = range.ZoneHigh,
                EnablePointPropsChangeColor = saved?.EnablePointPropsChangeColor ?? false,
                PointPropsColorA = saved?.PointPropsColorA,
                PointPropsColorB = saved?.PointPropsColorB,
                EnablePointPropsChangeScaleType = saved?.EnablePointPropsChangeScaleType ?? false,
                PointPropsIsLogarithmic = saved?.EnablePointPropsChangeScaleType == true ? saved.PointPropsIsLogarithmic : range.IsLogarithmic,
                PointPropsIsLogarithmicDefault = range.IsLogarithmic
            };
        }

        /// <summary>
        /// A pen colour number as "rgb(r,g,b)".
        /// </summary>
        private static string RgbText(int color)
        {
            var rgb = ChannelColorData.GetRgbColor(color);
            // Example: 0x336699 gives "rgb(51,102,153)". Invariant formatting keeps the digits
            // independent of culture.
            return FormattableString.Invariant($"rgb({(rgb >> 16) & 0xFF},{(rgb >> 8) & 0xFF},{rgb & 0xFF})");
        }
    }
}
