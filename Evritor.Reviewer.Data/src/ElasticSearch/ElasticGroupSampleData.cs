using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Evritor.Reviewer.Common.EsMigration;
using Evritor.Reviewer.Data.ElasticSearch.DataModels;
using Evritor.Reviewer.Data.ElasticSearch.Interfaces;
using Evritor.Reviewer.Data.Interfaces;
using Evritor.Reviewer.Domain.Channels;
using Evritor.Reviewer.Domain.Enumerations;
using Evritor.Reviewer.Domain.GroupSamples;
using Nest;
using Nordemex.Bridge.Reviewer;
using static Evritor.Reviewer.Data.ElasticSearch.ElasticSearchExtentions;
using Refresh = Elasticsearch.Net.Refresh;
using ChannelType = Evritor.Reviewer.Domain.Enumerations.ChannelType;

namespace Evritor.Reviewer.Data.ElasticSearch
{
    /// <summary>
    /// The samples of the groups and what describes them. A sample document (docType
    /// "sampleData", in the time-series index of its month) holds "@timestamp", "GroupId",
    /// "FileId" and one field per channel named by GetChannelKey ("ch_007_r"), or "_min" and
    /// "_max" fields for a min/max channel, plus "_status" when the value was not good. Segments
    /// (the recording settings of a stretch of data) and sample statuses are kept in the metadata
    /// index.
    /// </summary>
    public class ElasticGroupSampleData : IElasticGroupSampleData
    {
        private const string SampleDocType = "sampleData";
        private const string TimestampField = "@timestamp";
        private const string GroupIdField = "GroupId";
        private const string MinSuffix = "_min";
        private const string MaxSuffix = "_max";
        private const string StatusSuffix = "_status";

        private readonly IElasticClient _elastic;
        private readonly IElasticIndexing _indexing;
        private readonly IDataConfiguration _dataConfiguration;
        private readonly string _metadataIndex;
        private readonly string _timeSeriesIndex;
        private readonly int _maxElasticResults;

        public ElasticGroupSampleData(IElasticClient elastic, IElasticIndexing indexing, IDataConfiguration dataConfiguration)
        {
            if (indexing == null)
            {
                throw new ArgumentNullException(nameof(indexing));
            }

            _elastic = elastic;
            _indexing = indexing;
            _dataConfiguration = dataConfiguration ?? throw new ArgumentNullException("Missing argument");
            // The index names are resolved once for this organisation.
            _metadataIndex = indexing.GetMetadataIndex(dataConfiguration.OrganisationId);
            _timeSeriesIndex = indexing.GetTimeSeriesReadIndex(dataConfiguration.OrganisationId);
            _maxElasticResults = dataConfiguration.MaxElasticResults;
        }

        #region Segments

        public async Task<SegmentRecord> GetSegment(string groupId, string segmentId)
        {
            return await _elastic.RetrieveDocument(_metadataIndex, new ElasticQuery<SegmentRecord>(query =>
                query.Term(segment => segment.Id, segmentId) && query.Term(segment => segment.GroupId, groupId))).ConfigureAwait(false);
        }

        public async Task<bool> SegmentExists(SegmentRecord segmentRecord)
        {
            return await _elastic.DocumentExists(_metadataIndex, new ElasticQuery<SegmentRecord>(query =>
                query.Term(segment => segment.Id, segmentRecord.Id) && query.Term(segment => segment.GroupId, segmentRecord.GroupId))).ConfigureAwait(false);
        }

        public async Task AddSegment(SegmentRecord segmentRecord)
        {
            // Any time the caller set is overwritten with the insert time in UTC.
            segmentRecord.TimeStamp = DateTime.Now.ToUniversalTime();
            await _elastic.InsertDocument(_metadataIndex, segmentRecord).ConfigureAwait(false);
        }

        /// <summary>
        /// The group's segments that overlap start to end, oldest first.
        /// </summary>
        public async Task<IReadOnlyCollection<SegmentRecord>> GetSegments(string groupId, DateTime start, DateTime end)
        {
            return await _elastic.SearchDocuments(_metadataIndex, new ElasticQuery<SegmentRecord>(query =>
                    query.Term(segment => segment.GroupId, groupId)
                    && query.DateRange(r => r.Field(segment => segment.StartTime).LessThanOrEquals(end))
                    && query.DateRange(r => r.Field(segment => segment.EndTime).GreaterThanOrEquals(start))),
                new ElasticSort<SegmentRecord>(sort => sort.Ascending(segment => segment.StartTime)),
                _maxElasticResults).ConfigureAwait(false);
        }

        public async Task UpdateSegmentRange(string segmentId, DateTime start, DateTime end)
        {
            // A partial update: only StartTime and EndTime change, and the other fields are kept.
            await _elastic.UpdateDocument<SegmentRecord>(segmentId, _metadataIndex, new { StartTime = start, EndTime = end }).ConfigureAwait(false);
        }

        /// <summary>
        /// Removes the group's segments that ended before end.
        /// </summary>
        public async Task DeleteSegmentsBefore(string groupId, DateTime end)
        {
            // The metadata index holds several kinds of documents, so the DocType term restricts
            // the delete to segments. LessThan is strict, so a segment ending exactly at end is
            // kept.
            await _elastic.DeleteByQueryAsync<SegmentRecord>(d => d
                .Index(_metadataIndex)
                .Refresh()
                .Query(query => query.Term(t => t.DocType, ESExtensions.GetDocType<SegmentRecord>())
                    && query.Term(segment => segment.GroupId, groupId)
                    && query.DateRange(r => r.Field(segment => segment.EndTime).LessThan(end)))).ConfigureAwait(false);
        }

        public async Task DeleteSegments(string groupId)
        {
            await _elastic.DeleteByQueryAsync<SegmentRecord>(d => d
                .Index(_metadataIndex)
                .Refresh()
                .Query(query => query.Term(t => t.DocType, ESExtensions.GetDocType<SegmentRecord>())
                    && query.Term(segment => segment.GroupId, groupId))).ConfigureAwait(false);
        }

        #endregion

        #region Sample statuses

        public async Task<bool> DataStatusExists(SampleStatus sampleStatus)
        {
            return await _elastic.DocumentExists(_metadataIndex, StatusQuery(sampleStatus)).ConfigureAwait(false);
        }

        public async Task AddDataStatus(SampleStatus sampleStatus)
        {
            await _elastic.InsertDocument(_metadataIndex, sampleStatus).ConfigureAwait(false);
        }

        public async Task UpdateDataStatus(SampleStatus sampleStatus, string dataStatusId)
        {
            await _elastic.UpdateDocument<SampleStatus>(dataStatusId, _metadataIndex, sampleStatus).ConfigureAwait(false);
        }

        /// <summary>
        /// The stored status of the same group, channel and start, with its document id; both are
        /// null when there is none.
        /// </summary>
        public async Task<KeyValuePair<string, SampleStatus>> GetDataStatus(SampleStatus sampleStatus)
        {
            var hit = await _elastic.RetrieveHit(_metadataIndex, StatusQuery(sampleStatus)).ConfigureAwait(false);
            // When nothing matches, the hit is null, so both the id and the status come back null
            // rather than throwing.
            return new KeyValuePair<string, SampleStatus>(hit?.Id, hit?.Source);
        }

        /// <summary>
        /// The group's status periods that overlap start to end (an open period has no end time),
        /// oldest first, at most maxSamples.
        /// </summary>
        public async Task<IReadOnlyCollection<SampleStatus>> GetAllDataStatuses(string groupId, DateTime start, DateTime end,
            int maxSamples)
        {
            return await _elastic.SearchDocuments(_metadataIndex, new ElasticQuery<SampleStatus>(query =>
                    query.Term(status => status.GroupId, groupId)
                    && query.DateRange(r => r.Field(status => status.StartTime).LessThanOrEquals(end))
                    && (query.DateRange(r => r.Field(status => status.EndTime).GreaterThanOrEquals(start))
                        || query.DateRange(r => r.Field(status => status.EndTime).LessThanOrEquals(DateTime.MinValue)))),
                new ElasticSort<SampleStatus>(sort => sort.Ascending(status => status.StartTime)),
                maxSamples).ConfigureAwait(false);
        }

        public Task<IReadOnlyCollection<SampleStatus>> GetDataStatuses(string groupId, DateTime start, DateTime end)
        {
            return GetAllDataStatuses(groupId, start, end, _maxElasticResults);
        }

        private static ElasticQuery<SampleStatus> StatusQuery(SampleStatus sampleStatus)
        {
            return new ElasticQuery<SampleStatus>(query =>
                query.Term(status => status.GroupId, sampleStatus.GroupId)
                && query.Term(status => status.ChannelNumber, sampleStatus.ChannelNumber)
                && query.DateRange(r => r.Field(status => status.StartTime)
                    .GreaterThanOrEquals(sampleStatus.StartTime).LessThanOrEquals(sampleStatus.StartTime)));
        }

        #endregion

        #region Samples

        /// <summary>
        /// Writes the sample documents, each into the index of its own month. True when the bulk
        /// request reported errors.
        /// </summary>
        public async Task<bool> RefreshDataRecords(List<Dictionary<string, object>> dataRecords)
        {
            // Null or empty input sends no request and counts as no errors.
            if (dataRecords == null || dataRecords.Count == 0)
            {
                return false;
            }

            var bulk = new BulkDescriptor();
            foreach (var record in dataRecords)
            {
                // The stored time is taken as UTC as it stands, not converted, and picks the write
                // index of that month. A record without "@timestamp" throws from the indexer
                // before anything is sent.
                var timestamp = new DateTimeOffset(DateTime.SpecifyKind(Convert.ToDateTime(record[TimestampField], CultureInfo.InvariantCulture), DateTimeKind.Utc));
                var index = _indexing.GetTimeSeriesWriteIndex(_dataConfiguration.OrganisationId, timestamp);
                bulk.Index<Dictionary<string, object>>(i => i.Index(index).Document(record));
            }
            // Wait for a refresh so the written samples are visible to the next search as soon as
            // the bulk call returns.
            bulk.Refresh(Refresh.True);

            var response = await _elastic.BulkAsync(bulk).ConfigureAwait(false);
            // True means failure: either some items were rejected or the request itself was not
            // valid.
            return response.Errors || !response.IsValid;
        }

        /// <summary>
        /// Removes every sample of the group from start to end, both included.
        /// </summary>
        public async Task RemoveAllSamples(string groupId, DateTime start, DateTime end)
        {
            await _elastic.DeleteByQueryAsync<object>(d => d
                .Index(_timeSeriesIndex)
                .Refresh()
                .Query(query => SampleQuery(query, groupId)
                    && query.DateRange(r => r.Field(TimestampField).GreaterThanOrEquals(start).LessThanOrEquals(end)))).ConfigureAwait(false);
        }

        /// <summary>
        /// The field name of the channel's values in the sample documents: "ch_", the channel
        /// number in three digits, and a letter for the kind of channel (r real, d derived,
        /// t totaliser, c counter), for example "ch_007_r".
        /// </summary>
        public string GetChannelKey(ChannelDescription description)
        {
            string suffix;
            switch (description.ChannelType)
            {
                case ChannelType.DerivedChannel:
                    suffix = "_d";
                    break;
                case ChannelType.TotaliserChannel:
                    suffix = "_t";
                    break;
                case ChannelType.CounterChannel:
                    suffix = "_c";
                    break;
                // Every other type, including a real channel, uses "_r".
                default:
                    suffix = "_r";
                    break;
            }
            // D3 is a minimum width: channel 7 gives "007", and 1234 stays "1234".
            return FormattableString.Invariant($"ch_{description.ChannelNumber:D3}{suffix}");
        }

        /// <summary>
        /// The newest value of the channel, keyed by its time; empty when the group has none.
        /// </summary>
        public async Task<Dictionary<DateTime, double>> GetLastSample(string groupId, string channelName)
        {
            // The Exists filter skips samples lacking the exact field name. The descending sort
            // with size 1 then gives the newest sample that has this channel.
            var response = await _elastic.SearchAsync<Dictionary<string, object>>(s => s
                .Index(_timeSeriesIndex)
                .Query(query => SampleQuery(query, groupId) && query.Exists(e => e.Field(channelName)))
                .Sort(sort => sort.Descending(TimestampField))
                .Size(1)).ConfigureAwait(false);

            return ToValues(response, channelName);
        }

        /// <summary>
        /// The channel's values from start to end, oldest first, at most maxResults.
        /// </summary>
        public async Task<Dictionary<DateTime, double>> GetAllSamples(string groupId, string channelName, DateTime start,
            DateTime end, int maxResults)
        {
            var response = await _elastic.SearchAsync<Dictionary<string, object>>(s => s
                .Index(_timeSeriesIndex)
                .Query(query => SampleQuery(query, groupId) && query.Exists(e => e.Field(channelName))
                    && query.DateRange(r => r.Field(TimestampField).GreaterThanOrEquals(start).LessThanOrEquals(end)))
                .Sort(sort => sort.Ascending(TimestampField))
                .Size(maxResults)).ConfigureAwait(false);

            return ToValues(response, channelName);
        }

        public async Task<DateTime?> GetMinSamples(string groupId, DateTime start)
        {
            // The time of the first sample at or after start, or null when there is none or the
            // search fails.
            return await SampleTime(groupId, query => query.DateRange(r => r.Field(TimestampField).GreaterThanOrEquals(start)), true).ConfigureAwait(false);
        }

        public async Task<DateTime?> GetMaxSamples(string groupId, DateTime end)
        {
            return await SampleTime(groupId, query => query.DateRange(r => r.Field(TimestampField).LessThanOrEquals(end)), false).ConfigureAwait(false);
        }

        /// <summary>
        /// Per channel, the recorded values from start to end in time order, at most fetchSize
        /// samples and no more than the store's result limit: the time, the value (null where the
        /// sample holds none for the channel) and the status name where the value was not good.
        /// </summary>
        public async Task<Dictionary<ChannelDescription, List<Tuple<DateTime, double?, string>>>> GetRawDataPoints(
            string groupId, List<ChannelDescription> channels, DateTime start, DateTime end, int fetchSize)
        {
            // The caller's fetchSize never exceeds the store's result limit. For example,
            // fetchSize 50000 with a limit of 10000 reads 10000.
            var samples = await Samples(groupId, start, end, Math.Min(fetchSize, _maxElasticResults)).ConfigureAwait(false);
            var result = new Dictionary<ChannelDescription, List<Tuple<DateTime, double?, string>>>();
            // A null channel list gives an empty result, but the samples are still read first.
            foreach (var channel in channels ?? new List<ChannelDescription>())
            {
                var key = GetChannelKey(channel);
                result[channel] = samples
                    .Select(sample => Tuple.Create(SampleTimeOf(sample), Number(sample, key) ?? Number(sample, key + MaxSuffix), StatusName(sample, key)))
                    .ToList();
            }
            return result;
        }

        /// <summary>
        /// Every recorded value of one channel from start to end, in time order. A min/max channel
        /// gives its minimum and maximum, with the maximum as the point value.
        /// </summary>
        public async Task<List<Value>> GetAllRawDataPoints(string groupId, DateTime start, DateTime end, string channelName)
        {
            // With all set, every sample is read through a scroll in pages of the result limit,
            // however many there are.
            var samples = await Samples(groupId, start, end, _maxElasticResults, true).ConfigureAwait(false);
            var result = new List<Value>();
            foreach (var sample in samples)
            {
                var single = Number(sample, channelName);
                var min = Number(sample, channelName + MinSuffix);
                var max = Number(sample, channelName + MaxSuffix);
                // Skipping samples with none of the three fields guarantees that each ".Value"
                // below has a value. If single and max are null, min must be set, and likewise for
                // the other two lines.
                if (single == null && min == null && max == null)
                {
                    continue;
                }

                var status = StatusOf(sample, channelName);
                result.Add(new Value
                {
                    Recorded = SampleTimeOf(sample),
                    HasValue = true,
                    IsAggregated = false,
                    PointValue = single ?? max ?? min.Value,
                    Min = min ?? single ?? max.Value,
                    Max = max ?? single ?? min.Value,
                    Status = status
                });
            }
            return result;
        }

        /// <summary>
        /// Per channel, one point per subInterval (in milliseconds, buckets shifted by offset
        /// milliseconds) from start to end: the bucket time and the minimum, maximum and mean of
        /// the channel's values in it. Buckets without values are left out.
        /// </summary>
        public async Task<Dictionary<ChannelDescription, List<Tuple<DateTime, double?, double?, double?>>>>
            GetSampleIntervalAggregatedDataPoints(string groupid, List<ChannelDescription> channels, DateTime start,
                DateTime end, double subInterval, double offset, bool sampleIntervalWasSpeficied,
                SegmentScope segmentScope)
        {
            var result = new Dictionary<ChannelDescription, List<Tuple<DateTime, double?, double?, double?>>>();
            channels ??= new List<ChannelDescription>();
            // The histogram needs a positive whole number of milliseconds. For example, 1500.4
            // gives 1500 and 0.2 gives 1 rather than 0.
            var interval = Math.Max(1L, (long)Math.Round(subInterval));
            // For example, an offset of 250.6 becomes "251ms".
            var shift = (long)Math.Round(offset);

            var response = await _elastic.SearchAsync<Dictionary<string, object>>(s => s
                .Index(_timeSeriesIndex)
                .Size(0)
                .Query(query => SampleQuery(query, groupid)
                    && query.DateRange(r => r.Field(TimestampField).GreaterThanOrEquals(start).LessThanOrEquals(end)))
                .Aggregations(a => a.DateHistogram("points", h =>
                {
                    h.Field(TimestampField)
                        .FixedInterval(new Time(interval))
                        .Offset(FormattableString.Invariant($"{shift}ms"))
                        .MinimumDocumentCount(1);
                    return h.Aggregations(ca =>
                    {
                        AggregationContainerDescriptor<Dictionary<string, object>> descriptor = ca;
                        foreach (var channel in channels)
                        {
                            var key = GetChannelKey(channel);
                            // Five sub-aggregations per channel. min/max/avg read the plain field,
                            // while minmin/maxmax read the "_min" and "_max" fields of a min/max
                            // channel. The names must match the ones read back below.
                            descriptor = descriptor
                                .Min(key + "|min", m => m.Field(key))
                                .Max(key + "|max", m => m.Field(key))
                                .Average(key + "|avg", m => m.Field(key))
                                .Min(key + "|minmin", m => m.Field(key + MinSuffix))
                                .Max(key + "|maxmax", m => m.Field(key + MaxSuffix));
                        }
                        return descriptor;
                    });
                }))).ConfigureAwait(false);

            foreach (var channel in channels)
            {
                // Every requested channel is in the result, with an empty list when it has no
                // data.
                result[channel] = new List<Tuple<DateTime, double?, double?, double?>>();
            }

            // An invalid response, or one without the histogram, yields the empty lists rather
            // than an error.
            var buckets = response.IsValid ? response.Aggregations.DateHistogram("points")?.Buckets : null;
            if (buckets == null)
            {
                return result;
            }

            foreach (var bucket in buckets)
            {
                foreach (var channel in channels)
                {
                    var key = GetChannelKey(channel);
                    // A Min over a field absent from the bucket has a null value, so a min/max
                    // channel falls through to its "_min" aggregation. The same applies to max.
                    var min = bucket.Min(key + "|min")?.Value ?? bucket.Min(key + "|minmin")?.Value;
                    var max = bucket.Max(key + "|max")?.Value ?? bucket.Max(key + "|maxmax")?.Value;
                    var avg = bucket.Average(key + "|avg")?.Value
                              ?? (min.HasValue && max.HasValue ? (min + max) / 2 : null);
                    if (min.HasValue || max.HasValue || avg.HasValue)
                    {
                        result[channel].Add(Tuple.Create(bucket.Date, min, max, avg));
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Per channel of the group, the first, last, lowest, highest and mean value from start to
        /// end. A channel with a not-good status period in that time is marked as holding values
        /// unfit for statistics.
        /// </summary>
        public async Task<List<ChannelStatistics>> GetGroupSampleStatistics(string groupId,
            List<ChannelDescription> channels,
            List<SampleStatus> sampleStatuses, DateTime start, DateTime end, int sampleInterval)
        {
            var result = new List<ChannelStatistics>();
            foreach (var channel in channels ?? new List<ChannelDescription>())
            {
                var key = GetChannelKey(channel);
                // One full scroll of the time range per channel.
                var values = await GetAllRawDataPoints(groupId, start, end, key).ConfigureAwait(false);
                var statistics = new ChannelStatistics
                {
                    ChannelNumber = channel.ChannelNumber,
                    ChannelName = channel.ChannelName,
                    Units = channel.Units,
                    NormalColor = channel.NormalColor,
                    AlternativeColor = channel.AlternativeColor,
                    ColoursUsed = channel.ColoursUsed,
                    Active = channel.Active,
                    HiddenScale = channel.HiddenScale,
                    Group = channel.Group,
                    ChannelType = channel.ChannelType,
                    ChannelSubType = channel.ChannelSubType,
                    ActiveText = channel.ActiveText,
                    InactiveText = channel.InactiveText,
                    ChannelStart = channel.ChannelStart,
                    ChannelEnd = channel.ChannelEnd,
                    PointProperties = channel.PointProperties,
                    CanBeEdited = channel.CanBeEdited,
                    ScaleMin = channel.ScaleMin,
                    ScaleMax = channel.ScaleMax,
                    HasValue = values.Count > 0,
                    ContainsInvalidDataForStatistics = sampleStatuses != null && sampleStatuses.Any(status =>
                        status.ChannelNumber == key
                        && status.StartTime <= end
                        && (status.EndTime == default || status.EndTime >= start)
                        && status.Status != Evritor.Data.StatusType.Ok)
                };

                if (values.Count > 0)
                {
                    statistics.First = values[0].PointValue;
                    statistics.Last = values[values.Count - 1].PointValue;
                    // Min and Max use the extremes of min/max channels, while First, Last and Mean
                    // use the point value, which is the maximum for such a channel. For example,
                    // point values 2 and 4 give Mean 3.
                    statistics.Min = values.Min(v => v.Min);
                    statistics.Max = values.Max(v => v.Max);
                    statistics.Mean = values.Average(v => v.PointValue);
                }
                result.Add(statistics);
            }
            return result;
        }

        /// <summary>
        /// Two overloads, because delete-by-query builds its query over object and the searches
        /// build theirs over the dictionary. The "docType" term keeps the query to sample
        /// documents.
        /// </summary>
        private static QueryContainer SampleQuery(QueryContainerDescriptor<object> query, string groupId)
        {
            return query.Term(t => t.Field("docType").Value(SampleDocType)) && query.Term(t => t.Field(GroupIdField).Value(groupId));
        }

        private static QueryContainer SampleQuery(QueryContainerDescriptor<Dictionary<string, object>> query, string groupId)
        {
            return query.Term(t => t.Field("docType").Value(SampleDocType)) && query.Term(t => t.Field(GroupIdField).Value(groupId));
        }

        /// <summary>
        /// The group's samples from start to end, oldest first: at most size, or with all every one,
        /// read by a scroll of pages of size.
        /// </summary>
        private async Task<List<Dictionary<string, object>>> Samples(string groupId, DateTime start, DateTime end, int size, bool all = false)
        {
            var response = await _elastic.SearchAsync<Dictionary<string, object>>(s => s
                .Index(_timeSeriesIndex)
                .Query(query => SampleQuery(query, groupId)
                    && query.DateRange(r => r.Field(TimestampField).GreaterThanOrEquals(start).LessThanOrEquals(end)))
                .Sort(sort => sort.Ascending(TimestampField))
                .Size(size)
                .Scroll(all ? "2m" : (Time)null)).ConfigureAwait(false);
            var samples = response.IsValid ? response.Documents.ToList() : new List<Dictionary<string, object>>();
            // Scroll until a page comes back empty. An invalid page also stops the loop, and the
            // samples gathered so far are returned.
            while (all && response.IsValid && response.Documents.Count > 0)
            {
                // Each page keeps the scroll context alive for another two minutes.
                response = await _elastic.ScrollAsync<Dictionary<string, object>>("2m", response.ScrollId).ConfigureAwait(false);
                samples.AddRange(response.Documents);
            }
            // Releases the server's scroll context. A plain search has no scroll id, so nothing is
            // cleared.
            if (!string.IsNullOrEmpty(response.ScrollId))
            {
                await _elastic.ClearScrollAsync(c => c.ScrollId(response.ScrollId)).ConfigureAwait(false);
            }
            return samples;
        }

        private async Task<DateTime?> SampleTime(string groupId, Func<QueryContainerDescriptor<Dictionary<string, object>>, QueryContainer> range, bool earliest)
        {
            var response = await _elastic.SearchAsync<Dictionary<string, object>>(s => s
                .Index(_timeSeriesIndex)
                .Query(query => SampleQuery(query, groupId) && range(query))
                .Sort(sort => earliest ? sort.Ascending(TimestampField) : sort.Descending(TimestampField))
                .Size(1)).ConfigureAwait(false);
            // A failed search is treated like an empty one.
            var sample = response.IsValid ? response.Documents.FirstOrDefault() : null;
            return sample == null ? null : SampleTimeOf(sample);
        }

        private static Dictionary<DateTime, double> ToValues(ISearchResponse<Dictionary<string, object>> response, string channelName)
        {
            var result = new Dictionary<DateTime, double>();
            if (!response.IsValid)
            {
                return result;
            }

            foreach (var sample in response.Documents)
            {
                var value = Number(sample, channelName);
                if (value.HasValue)
                {
                    // If two samples share a timestamp, the later one overwrites the earlier.
                    result[SampleTimeOf(sample)] = value.Value;
                }
            }
            return result;
        }

        private static DateTime SampleTimeOf(Dictionary<string, object> sample)
        {
            // A sample without a timestamp reads as DateTime.MinValue.
            var value = sample.TryGetValue(TimestampField, out var raw) ? raw : null;
            return value switch
            {
                DateTime time => time.ToUniversalTime(),
                string text => DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal),
                _ => DateTime.MinValue
            };
        }

        private static double? Number(Dictionary<string, object> sample, string field)
        {
            if (!sample.TryGetValue(field, out var raw) || raw == null)
            {
                return null;
            }

            // Falls back to parsing the text with the invariant culture, so "2.5" reads as 2.5
            // whatever the thread culture. Text that is not a number gives null.
            return raw.NumericValue() ?? (double.TryParse(Convert.ToString(raw, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out var parsed) ? parsed : null);
        }

        private static Nordemex.Bridge.Reviewer.StatusType StatusOf(Dictionary<string, object> sample, string channelName)
        {
            var status = Number(sample, channelName + StatusSuffix);
            // A sample without a status field counts as GoodPv. A stored 3.0 casts to status 3.
            return status.HasValue ? (Nordemex.Bridge.Reviewer.StatusType)(int)status.Value : Nordemex.Bridge.Reviewer.StatusType.GoodPv;
        }

        private static string StatusName(Dictionary<string, object> sample, string channelName)
        {
            var status = Number(sample, channelName + StatusSuffix);
            // Null where no status was stored, so raw points carry a name only for a not-good
            // value.
            return status.HasValue ? ((Evritor.Data.StatusType)(int)status.Value).ToString() : null;
        }

        #endregion
    }
}
