/*
 * Serves a reporting client over HTTP: a raw Elasticsearch SQL passthrough, plus instruments with
 * their groups, group segments with channel settings, channel values, messages and batches from
 * the Reviewer data. Most data kinds have a plain route and a "1" route. The plain route builds a
 * "1" query with FetchSize 10000 and returns only the list. The "1" route passes the caller's
 * query through and returns the whole envelope with its Result code. Both routes call a private
 * Get...Data helper that resolves the group id or current user, queries the services, maps domain
 * objects onto the bridge types, and trims the list to FetchSize with MoreDataAvailable. A helper
 * marks any exception as Result Fail, and the routes answer Fail with 400.
 */
using Evritor.Reviewer.Data;
using Evritor.Reviewer.Api.Extensions;
using Evritor.Reviewer.Services.Interfaces;
using Evritor.Reviewer.Domain;
using Evritor.Reviewer.Domain.Channels;
using Evritor.Reviewer.Domain.Enumerations;
using Evritor.Reviewer.Domain.Queries;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Nest;
using Newtonsoft.Json.Linq;
using Nordemex.Bridge.Reviewer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Serilog;
using System.Security.Claims;
using Evritor.Reviewer.Data.ElasticSearch.Interfaces;
using Evritor.Reviewer.Domain.GroupSamples;
using Group = Nordemex.Bridge.Reviewer.Group;
using Instrument = Nordemex.Bridge.Reviewer.Instrument;
using Message = Nordemex.Bridge.Reviewer.Message;
using ChannelMode = Nordemex.Bridge.Reviewer.ChannelMode;
using DaylightSavings = Nordemex.Bridge.Reviewer.DaylightSavings;
using MessageType = Evritor.Reviewer.Domain.Enumerations.MessageType;
using Evritor.Reviewer.Data.Interfaces;


namespace Evritor.Reviewer.Api.Controllers
{
    [Authorize]
    public partial class DreamReportsController : ReviewerController
    {
        private class Span
        {
            public Span(DateTime start, DateTime end) { Start = start; End = end; }
            public DateTime Start { get; set; }
            public DateTime End { get; set; }
        }
        /// <summary>
        /// Used by GetSql to send the caller's SQL text to Elasticsearch.
        /// </summary>
        private readonly IElasticClient _elasticClient;
        private readonly IChannelData _channelData;
        private readonly IElasticBatchData _batchData;
        private readonly IChannelSamples _channelSamples;
        private readonly IElasticGroupData _elasticGroupData;
        private readonly IElasticGroupSampleData _elasticGroupSampleData;
        private readonly IGroupSamples _groupSamples;
        private readonly IGroups _groups;
        private readonly IHttpContextAccessor _httpContextAccessor;
        private readonly IGlobalOptionsService _globalOptionsService;

        /// <summary>
        /// The Elasticsearch client is resolved from a newly created service scope; every other
        /// dependency is stored exactly as injected.
        /// </summary>
        public DreamReportsController(IServiceProvider serviceProvider,
                            IElasticBatchData batchData,
                            IChannelData channelData,
                            IChannelSamples channelSamples,
                            IElasticImportData elasticImportData,
                            IElasticGroupData elasticGroupData,
                            IElasticGroupSampleData elasticGroupSampleData,
                            IGroups groups,
                            IGroupSamples groupSamples,
                            IDataConfiguration dataConfiguration,
                            IHttpContextAccessor httpContextAccessor,
                            IGlobalOptionsService globalOptionsService)
        {
            using (var scope = serviceProvider.CreateScope())
            {
                _elasticClient = scope.ServiceProvider.GetRequiredService<IElasticClient>();
            }
            _batchData = batchData;
            _channelData = channelData;
            _channelSamples = channelSamples;
            _elasticGroupData = elasticGroupData;
            _elasticGroupSampleData = elasticGroupSampleData;
            _groups = groups;
            _groupSamples = groupSamples;
            _httpContextAccessor = httpContextAccessor;
            _globalOptionsService = globalOptionsService;
        }

        /// <summary>
        /// Lets a client check that these routes exist before it authenticates; it answers 200 with
        /// the value true and does no other work.
        /// </summary>
        [HttpGet]
        [AllowAnonymous] // no token needed
        [Route("api/dreamreports/supported")]
        public async Task<ActionResult> DreamReportsSupported()
        {
            return new OkObjectResult(true);
        }

        /// <summary>
        /// Runs the caller's SQL against Elasticsearch and returns a column-oriented result: one
        /// SqlCol per response column, each holding that column's values in row order, plus a
        /// Result code.
        /// </summary>
        [HttpPost]
        [Authorize]
        [Route("api/dreamreports/sql1")]
        public async Task<IActionResult> GetSql([FromBody] SqlQuery1 sqlQuery)
        {
            SqlData sqlData = new SqlData();

            try
            {
                // FetchSize goes to Elasticsearch as the page size and also caps, in the row loop
                // below, how many rows are copied into the result.
                var response = _elasticClient.Sql.Query(q => q.Query(sqlQuery.Sql).FetchSize(sqlQuery.FetchSize));
                if (response.ApiCall.Success)
                {
                    if (response.Columns.Count > 0)
                    {
                        sqlData.columns = new List<SqlCol>();
                        foreach (var column in response.Columns)
                        {
                            SqlCol sqlColumn = new SqlCol();
                            sqlColumn.name = column.Name;
                            // Maps the Elasticsearch SQL type name onto a SqlCol type: half_float
                            // widens to float, scaled_float to double, and any name not listed
                            // here is treated as a string.
                            switch (column.Type)
                            {
                                case "boolean":
                                    sqlColumn.type = SqlCol.Type.sqlBool;
                                    break;
                                case "byte":
                                    sqlColumn.type = SqlCol.Type.sqlByte;
                                    break;
                                case "short":
                                    sqlColumn.type = SqlCol.Type.sqlShort;
                                    break;
                                case "integer":
                                    sqlColumn.type = SqlCol.Type.sqlInt;
                                    break;
                                case "long":
                                    sqlColumn.type = SqlCol.Type.sqlLong;
                                    break;
                                case "double":
                                    sqlColumn.type = SqlCol.Type.sqlDouble;
                                    break;
                                case "float":
                                    sqlColumn.type = SqlCol.Type.sqlFloat;
                                    break;
                                case "half_float":
                                    sqlColumn.type = SqlCol.Type.sqlFloat;
                                    break;
                                case "scaled_float":
                                    sqlColumn.type = SqlCol.Type.sqlDouble;
                                    break;
                                case "datetime":
                                    sqlColumn.type = SqlCol.Type.sqlDateTime;
                                    break;
                                default:
                                    sqlColumn.type = SqlCol.Type.sqlString;
                                    break;
                            }
                            sqlData.columns.Add(sqlColumn);
                        }
                        // Row cells are read by position, so row[c] must line up with
                        // sqlData.columns[c], which holds as long as columns are added in response
                        // order above.
                        foreach (var row in response.Rows)
                        {
                            for (int c = 0; c < sqlData.columns.Count; c++)
                            {
                                // A null cell becomes the type's default (false, 0, 0L, 0d, 0f,
                                // DateTime.MinValue or an empty string), so every column keeps the
                                // same record count. Byte and short columns have no case here, so
                                // their values go through the default string branch.
                                switch (sqlData.columns[c].type)
                                {
                                    case SqlCol.Type.sqlBool:
                                        if (row[c] == null) { sqlData.columns[c].AddValue(false); }
                                        else { sqlData.columns[c].AddValue(row[c].As<bool>()); }
                                        break;
                                    case SqlCol.Type.sqlInt:
                                        if (row[c] == null) { sqlData.columns[c].AddValue(0); }
                                        else { sqlData.columns[c].AddValue(row[c].As<Int32>()); }
                                        break;
                                    case SqlCol.Type.sqlLong:
                                        if (row[c] == null) { sqlData.columns[c].AddValue(0L); }
                                        else { sqlData.columns[c].AddValue(row[c].As<Int64>()); }
                                        break;
                                    case SqlCol.Type.sqlDouble:
                                        if (row[c] == null) { sqlData.columns[c].AddValue(0d); }
                                        else { sqlData.columns[c].AddValue(row[c].As<Double>()); }
                                        break;
                                    case SqlCol.Type.sqlFloat:
                                        if (row[c] == null) { sqlData.columns[c].AddValue(0f); }
                                        else { sqlData.columns[c].AddValue(row[c].As<float>()); }
                                        break;
                                    case SqlCol.Type.sqlDateTime:
                                        if (row[c] == null) { sqlData.columns[c].AddValue(DateTime.MinValue); }
                                        else { sqlData.columns[c].AddValue(row[c].As<DateTime>()); }
                                        break;
                                    default:
                                        if (row[c] == null) { sqlData.columns[c].AddValue(String.Empty); }
                                        else { sqlData.columns[c].AddValue(row[c].As<string>()); }
                                        break;
                                }
                            }
                            // Stops copying once the first column holds FetchSize records; with
                            // FetchSize 100 and 250 rows returned, copying ends after the 100th
                            // row. A FetchSize of 0 or less copies every returned row.
                            if (sqlQuery.FetchSize > 0 && sqlData.columns[0].recordCount >= sqlQuery.FetchSize)
                            {
                                break;
                            }
                        }
                    }
                    sqlData.Result = Status.ResultCode.Success;
                    // Reaching FetchSize reports MoreDataAvailable even when the data ends exactly
                    // there: FetchSize 100 with exactly 100 rows still gives MoreDataAvailable.
                    if (sqlQuery.FetchSize > 0 && sqlData.columns.Count > 0 && sqlData.columns[0].recordCount >= sqlQuery.FetchSize)
                    {
                        sqlData.Result = Status.ResultCode.MoreDataAvailable;
                    }
                }
                else
                {
                    // An unsuccessful Elasticsearch call passes its own HTTP status code back to
                    // the caller with no body.
                    return new StatusCodeResult((int)response.ApiCall.HttpStatusCode);
                }
            }
            catch 
            {
                // Any exception, including one from the type conversions in the row loop, ends as
                // a bare 400.
                return new StatusCodeResult(400);
            }

            return Ok(sqlData);
        }

        [HttpPost]
        [Authorize]
        [Route("api/dreamreports/instruments")]
        public async Task<IActionResult> GetInstruments([FromBody] InstrumentQuery instrumentQuery)
        {
            // Asks for up to 10000 instruments from index 0. Only Fail is checked below, so a
            // MoreDataAvailable result still returns the trimmed list with no sign that more
            // exist.
            InstrumentQuery1 instrumentQuery1 = new InstrumentQuery1() { Start = instrumentQuery.Start,
                End = instrumentQuery.End, StartIndex = 0, FetchSize = 10000 };
            InstrumentData instrumentData = await GetInstrumentData(instrumentQuery1).ConfigureAwait(false);  
            if (instrumentData.Result == Status.ResultCode.Fail)
            {
                return new StatusCodeResult(400);
            }
            List<Instrument> instruments = new List<Instrument>();
            // Copies into the older Instrument and Group shapes, which keep the name, MAC address
            // and data range but drop the group Id that Group1 carries.
            foreach (Instrument1 instrument1 in instrumentData.instruments)
            {
                Instrument instrument = new Instrument();
                instrument.Name = instrument1.Name;
                instrument.MacAddr = instrument1.MacAddr;
                instrument.Groups = new List<Group>();
                foreach (Group1 group1 in instrument1.Groups)
                {
                    Group group = new Group();
                    group.Name = group1.Name;
                    group.Start = group1.Start;
                    group.End = group1.End;
                    instrument.Groups.Add(group);
                }
                instruments.Add(instrument);
            }
            return Ok(instruments);
        }

        /// <summary>
        /// Paged form: the caller's Start, End, StartIndex and FetchSize are used as sent, and the
        /// reply carries the Result so the caller can tell when to ask for the next page.
        /// </summary>
        [HttpPost]
        [Authorize]
        [Route("api/dreamreports/instruments1")]
        public async Task<IActionResult> GetInstruments([FromBody] InstrumentQuery1 instrumentQuery1)
        {
            InstrumentData instrumentData = await GetInstrumentData(instrumentQuery1).ConfigureAwait(false);
            if (instrumentData.Result == Status.ResultCode.Fail)
            {
                return new StatusCodeResult(400);
            }

            return Ok(instrumentData);
        }
        /// <summary>
        /// Builds the instrument list for the current user over the query's time range, skipping
        /// StartIndex entries and trimming to FetchSize.
        /// </summary>
        private async Task<InstrumentData> GetInstrumentData(InstrumentQuery1 instrumentQuery)
        {
            InstrumentData instrumentData = new InstrumentData();
            // A null query, or a Start not before End, skips all work and returns the new
            // InstrumentData unchanged.
            if (instrumentQuery != null && instrumentQuery.Start < instrumentQuery.End)
            {
                try
                {
                    // With no current user the group query is skipped, yet the Result below is
                    // still set to Success with an empty list.
                    ReviewerUser user = await _httpContextAccessor.CurrentUser().ConfigureAwait(false);

                    FilterResponse results = new FilterResponse { TotalCount = 0 }; 

                    if (user != null)
                    {
                        // A single page of up to 10000 entries is requested.
                        // GetInstrumentsWithChannels is set so that each instrument's
                        // GroupsWithChannels can be read in the loop below.
                        var groupDataRangeQuery = new GroupDataRangeQuery
                        {
                            CurrentPage = 1,
                            PageSize = 10000,
                            Start = instrumentQuery.Start,
                            End = instrumentQuery.End,
                            GetInstrumentsWithChannels = true
                        };

                        // The UsersCantSeeUnassignedViews global option is read on every call and
                        // passed to the group filter with the user.
                        bool usersCantSeeUnassignedViews = (await _globalOptionsService.GetGlobalOptions().ConfigureAwait(false)).UsersCantSeeUnassignedViews;
                        results = await _groups.GetGroupsWithFilters(user, groupDataRangeQuery, usersCantSeeUnassignedViews).ConfigureAwait(false);
                        if (results != null)
                        {
                            int index = 0;
                            foreach (InstrumentResponse instrument in results.Instruments)
                            {
                                // The index is pre-incremented, so with StartIndex 2 the first two
                                // instruments are skipped and copying starts at the third;
                                // StartIndex 0 keeps them all.
                                if (++index > instrumentQuery.StartIndex)
                                {
                                    Instrument1 instrument1 = new Instrument1();
                                    instrument1.Name = instrument.Name;
                                    instrument1.MacAddr = instrument.MacAddr;
                                    instrument1.Groups = new List<Group1>();
                                    foreach (Domain.Group group in instrument.GroupsWithChannels)
                                    {
                                        Group1 group1 = new Group1();
                                        group1.Id = group.GroupId;
                                        group1.Name = group.GroupName;
                                        group1.Start = group.DataStart;
                                        group1.End = group.DataEnd;
                                        instrument1.Groups.Add(group1);
                                    }
                                    instrumentData.instruments.Add(instrument1);
                                }
                            }
                        }
                    }
                    instrumentData.Result = Status.ResultCode.Success;
                    // Trimming happens after skipping. With 25 instruments, StartIndex 5 and
                    // FetchSize 10, 20 are copied, then RemoveRange(10, 10) keeps the 6th to 15th
                    // and sets MoreDataAvailable. A follow-up with StartIndex 15 continues from
                    // there.
                    if (instrumentQuery.FetchSize > 0 && instrumentData.instruments.Count > instrumentQuery.FetchSize)
                    {
                        instrumentData.instruments.RemoveRange(instrumentQuery.FetchSize, instrumentData.instruments.Count - instrumentQuery.FetchSize);
                        instrumentData.Result = Status.ResultCode.MoreDataAvailable;
                    }
                }
                catch
                {
                    // An exception from the user lookup, the options read, the group query or the
                    // mapping turns the whole result into Fail, and the route answers 400.
                    instrumentData.Result = Status.ResultCode.Fail;
                }
            }
            return instrumentData;
        }
        /// <summary>
        /// Maps the domain daylight-savings settings onto the bridge type field by field; a null
        /// input gives null.
        /// </summary>
        private DaylightSavings CopyDaylightSavings(Domain.DaylightSavings daylightSavings)
        {
            if (daylightSavings != null)
            {
                return new DaylightSavings()
                {
                    Use = daylightSavings.Use,
                    StartRules = daylightSavings.StartRules,
                    EndRules = daylightSavings.EndRules,
                };
            }
            return null;
        }

        /// <summary>
        /// Color is always carried over. Span, zone and logarithmic settings are copied only when a
        /// Range exists, otherwise they keep the bridge type's defaults. A null mode gives null.
        /// </summary>
        private ChannelMode CopyChannelMode(Domain.Channels.ChannelMode channelMode)
        {
            if (channelMode != null)
            {
                ChannelMode cm = new ChannelMode()
                {
                    Color = channelMode.Color,
                };
                if (channelMode.Range != null)
                {
                    cm.SpanHigh = channelMode.Range.SpanHigh;
                    cm.SpanLow = channelMode.Range.SpanLow;
                    cm.ZoneHigh = channelMode.Range.ZoneHigh;
                    cm.ZoneLow = channelMode.Range.ZoneLow;
                    cm.IsLogarithmic = channelMode.Range.IsLogarithmic;
                }
                return cm;
                
            }
            return null;
        }

        [HttpPost]
        [Authorize]
        [Route("api/dreamreports/segments")]
        public async Task<IActionResult> GetGroupSegments([FromBody] SegmentQuery segmentQuery)
        {
            // The plain route fixes StartIndex 0 and FetchSize 10000 and returns only the segment
            // list, so a MoreDataAvailable result is not visible to the caller.
            SegmentQuery1 segmentQuery1 = new SegmentQuery1()
            {
                InstrumentName = segmentQuery.InstrumentName,
                MacAddr = segmentQuery.MacAddr,
                GroupName = segmentQuery.GroupName,
                Start = segmentQuery.Start,
                End = segmentQuery.End,
                StartIndex = 0,
                FetchSize = 10000
            };
            SegmentData group = await GetSegmentData(segmentQuery1).ConfigureAwait(false);
            if (group.Result == Status.ResultCode.Fail)
            {
                return new StatusCodeResult(400);
            }
            return Ok(group.segments);
        }

        [HttpPost]
        [Authorize]
        [Route("api/dreamreports/segments1")]
        public async Task<IActionResult> GetGroupSegments([FromBody] SegmentQuery1 segmentQuery1)
        {
            SegmentData group = await GetSegmentData(segmentQuery1).ConfigureAwait(false);
            if (group.Result == Status.ResultCode.Fail)
            {
                return new StatusCodeResult(400);
            }
            return Ok(group);
        }

        /// <summary>
        /// Resolves the group from its name, instrument name and MAC address, fetches its segments
        /// in the time range, and maps each segment with its channels onto the bridge types.
        /// </summary>
        private async Task<SegmentData> GetSegmentData(SegmentQuery1 segmentQuery)
        {
            SegmentData segmentData = new SegmentData();
            // A null query, or a Start not before End, returns the new SegmentData unchanged.
            if (segmentQuery != null && segmentQuery.Start < segmentQuery.End)
            {
                try
                {
                    // The group id found here is the only link between the caller's names and the
                    // segment data; GetSegments is then called with null as its second argument
                    // and true as its last.
                    string groupId = await _elasticGroupData.GetGroupId(segmentQuery.GroupName, segmentQuery.InstrumentName, segmentQuery.MacAddr).ConfigureAwait(false);
                    List<Domain.GroupSamples.Segment> segments = await _channelData.GetSegments(groupId, null, segmentQuery.Start, segmentQuery.End, true).ConfigureAwait(false);
                    if (segments != null) { 
                        int index = 0;
                        foreach (Domain.GroupSamples.Segment segment in segments)
                        {
                            // StartIndex skips segments the same way as for instruments: the count
                            // is pre-incremented, so StartIndex 3 starts copying at the fourth
                            // segment.
                            if (++index > segmentQuery.StartIndex)
                            {
                                Nordemex.Bridge.Reviewer.Segment segment1 = new Nordemex.Bridge.Reviewer.Segment
                                {
                                    NormalInterval = segment.NormalInterval,
                                    AlternativeInterval = segment.AlternativeInterval,
                                    Start = segment.Start,
                                    End = segment.End,
                                    TimezoneOffset = segment.TimezoneOffset,
                                    DaylightSavings = CopyDaylightSavings(segment.DaylightSavings),
                                    Channels = new List<Nordemex.Bridge.Reviewer.Channel>()
                                };
                                // A segment with null Channels is still added, with an empty
                                // channel list.
                                if (segment.Channels != null)
                                {
                                    foreach (ChannelDescription channelDescription in segment.Channels)
                                    {
                                        //normal mode
                                        ChannelMode normalMode = null;
                                        // Mode lookups are keyed by ChannelUniqueId; a channel
                                        // without an entry gets a null NormalMode or
                                        // AlternativeMode.
                                        if (segment.NormalModes.ContainsKey(channelDescription.ChannelUniqueId))
                                        {
                                            normalMode = CopyChannelMode(segment.NormalModes[channelDescription.ChannelUniqueId]);
                                        }

                                        //alternative mode
                                        ChannelMode alternativeMode = null; 
                                        if (segment.AlternativeModes.ContainsKey(channelDescription.ChannelUniqueId))
                                        {
                                            alternativeMode = CopyChannelMode(segment.AlternativeModes[channelDescription.ChannelUniqueId]);
                                        }

                                        // ChannelNumber comes from the group-sample data's key for
                                        // this channel description. ChannelType and ChannelSubType
                                        // are cast by numeric value, so the domain and bridge
                                        // enums must keep matching values.
                                        Nordemex.Bridge.Reviewer.Channel channel = new Nordemex.Bridge.Reviewer.Channel()
                                        {
                                            ChannelNumber = _elasticGroupSampleData.GetChannelKey(channelDescription),
                                            ChannelName = channelDescription.ChannelName,
                                            Units = channelDescription.Units,
                                            NormalMode = normalMode, 
                                            AlternativeMode = alternativeMode,
                                            Active = channelDescription.Active,
                                            ChannelType = (Nordemex.Bridge.Reviewer.ChannelType)channelDescription.ChannelType,
                                            ChannelSubType = (Nordemex.Bridge.Reviewer.ChannelSubType)channelDescription.ChannelSubType,
                                            ActiveText = channelDescription.ActiveText,
                                            InactiveText = channelDescription.InactiveText,
                                            UseScientificNotation = segment.NormalModes[channelDescription.ChannelUniqueId].UseScientificNotation,
                                            NumberOfDecimalPlaces = segment.NormalModes[channelDescription.ChannelUniqueId].NumberOfDecimalPlaces,
                                            PvDisplayFormat = segment.NormalModes[channelDescription.ChannelUniqueId].PvDisplayFormat,                                        
                                        };

                                        segment1.Channels.Add(channel);
                                    }
                                }

                                segmentData.segments.Add(segment1);
                            }
                        }
                    }
                    segmentData.Result = Status.ResultCode.Success;
                    // Same FetchSize trimming as for instruments: surplus segments are dropped
                    // from the end and MoreDataAvailable is set.
                    if (segmentQuery.FetchSize > 0 && segmentData.segments.Count > segmentQuery.FetchSize)
                    {
                        segmentData.segments.RemoveRange(segmentQuery.FetchSize, segmentData.segments.Count - segmentQuery.FetchSize);
                        segmentData.Result = Status.ResultCode.MoreDataAvailable;
                    }
                }
                catch
                {
                    segmentData.Result = Status.ResultCode.Fail;
                }
            }
            return segmentData;
        }

        /// <summary>
        /// Returns all values of one channel over the whole range in a single reply, by fetching
        /// pages of 10000 until no more data is reported.
        /// </summary>
        [HttpPost]
        [Authorize]
        [Route("api/dreamreports/values")]
        public async Task<IActionResult> GetValues([FromBody] ValueQuery valueQuery)
        {
            DateTime start = DateTime.Now;
            Log.Logger.Information("Dreamreport values query started at " + start.ToLongTimeString());
            Log.Logger.Information($"Query {valueQuery.GroupName} - Channel {valueQuery.ChannelName} from {valueQuery.Start} to {valueQuery.End} with sampleInterval {valueQuery.SampleInterval}");
            // Rejects oversize requests before any query by estimating the sample count as range
            // milliseconds divided by SampleInterval. One hour at 1000 gives 3,600,000 / 1000 =
            // 3600 samples; ten days at 1000 gives 864,000 and is refused with 413. A
            // SampleInterval of 0 or less skips this estimate.
            if (valueQuery.SampleInterval > 0)
            {
                double samples = (valueQuery.End - valueQuery.Start).TotalMilliseconds / valueQuery.SampleInterval;
                if (samples > 500000)
                {
                    return new StatusCodeResult(413); //Request Entity Too Large
                }
            }

            // Each pass of the loop below asks for at most 10000 values, starting from
            // valueQuery1.Start.
            ValueQuery1 valueQuery1 = new ValueQuery1()
            { 
                InstrumentName = valueQuery.InstrumentName,
                MacAddr = valueQuery.MacAddr,
                GroupName = valueQuery.GroupName,
                ChannelName = valueQuery.ChannelName,
                ChannelNumber = valueQuery.ChannelNumber,
                Start = valueQuery.Start,
                End = valueQuery.End,
                SampleInterval = valueQuery.SampleInterval,
                FetchSize = 10000
            };

            List<Value> values = new List<Value>();
            bool done = false;
            // When a page reports MoreDataAvailable, the next page starts at the last recorded
            // time already gathered. Its first value can therefore repeat the previous page's last
            // one, which the check below drops.
            while (!done)
            {
                ValueData value = await GetValueData(valueQuery1).ConfigureAwait(false);
                if (value.Result == Status.ResultCode.Fail)
                {
                    return new StatusCodeResult(400);
                }
                //Remove duplicated sample
                if (value.values.Count > 0 && values.Count > 0)
                {
                    // Only the first value of the new page is compared, by its Recorded time,
                    // against the last value already collected.
                    if (values[values.Count - 1].Recorded == value.values[0].Recorded)
                    {
                        value.values.RemoveAt(0);
                    }
                }

                values.AddRange(value.values); 

                // A second cap on what was actually gathered. It catches large results that the
                // estimate above did not, such as when SampleInterval is 0. Collected data is
                // discarded and 413 is returned.
                if (values.Count > 500000)
                {
                    Log.Logger.Information($"Dreamreport leaving after {(DateTime.Now - start).TotalSeconds} s - {values.Count} samples");
                    return new StatusCodeResult(413); //Request Entity Too Large
                }

                if (value.Result == Status.ResultCode.MoreDataAvailable)
                {
                    // Moves the window start to the last collected timestamp, so each page
                    // continues where the previous one ended.
                    valueQuery1.Start = values[values.Count - 1].Recorded;
                }
                else 
                {
                    done = true;
                }
            }
            Log.Logger.Information($"Dreamreport value returning after {(DateTime.Now - start).TotalSeconds} s - {values.Count} samples");
            return Ok(values);
        }

        /// <summary>
        /// Single-page form: one call of up to the caller's FetchSize. The caller pages by sending
        /// the last Recorded time as the next Start while Result is MoreDataAvailable.
        /// </summary>
        [HttpPost]
        [Authorize]
        [Route("api/dreamreports/values1")]
        public async Task<IActionResult> GetValues([FromBody] ValueQuery1 valueQuery1)
        {
            DateTime start = DateTime.Now;
            Log.Logger.Information("Dreamreport api/dreamreports/value1 query started at " + start.ToLongTimeString());
            Log.Logger.Information($"Query {valueQuery1.GroupName} - Channel {valueQuery1.ChannelName} from {valueQuery1.Start} to {valueQuery1.End} with sampleInterval {valueQuery1.SampleInterval}");
            ValueData valueData = await GetValueData(valueQuery1).ConfigureAwait(false);
            if (valueData.Result == Status.ResultCode.Fail)
            {
                return new StatusCodeResult(400);
            }
            Log.Logger.Information($"Dreamreport value1 returning after {(DateTime.Now - start).TotalSeconds} s - {valueData.values.Count} samples");
            return Ok(valueData);
        }

        [HttpPost]
        [Authorize]
        [Route("api/dreamreports/messages")]
        public async Task<IActionResult> GetMessages([FromBody] MessageQuery messageQuery)
        {
            // Message types are passed through unchanged, so a null list still means every message
            // type in GetMessageData.
            MessageQuery1 messageQuery1 = new MessageQuery1()
            {
                InstrumentName = messageQuery.InstrumentName,
                MacAddr = messageQuery.MacAddr,
                GroupName = messageQuery.GroupName,
                MessageTypes = messageQuery.MessageTypes,
                Start = messageQuery.Start,
                End = messageQuery.End,
                FetchSize = 10000
            };
            MessageData group = await GetMessageData(messageQuery1).ConfigureAwait(false);
            if (group.Result == Status.ResultCode.Fail)
            {
                return new StatusCodeResult(400);
            }
 
            // Only the message list is returned; a MoreDataAvailable result after trimming to
            // 10000 is not visible to the caller.
            return Ok(group.messages);
        }

        [HttpPost]
        [Authorize]
        [Route("api/dreamreports/messages1")]
        public async Task<IActionResult> GetMessages([FromBody] MessageQuery1 messageQuery1)
        {
            MessageData messageData = await GetMessageData(messageQuery1).ConfigureAwait(false);
            if (messageData.Result == Status.ResultCode.Fail)
            {
                return new StatusCodeResult(400);
            }
            return Ok(messageData);
        }
        /// <summary>
        /// Resolves the group, loads its group sample with messages for the time range and
        /// message-type filter, and maps each message onto the bridge Message.
        /// </summary>
        private async Task<MessageData> GetMessageData(MessageQuery1 messageQuery)
        {
            MessageData messageData = new MessageData();
            // A null query, or a Start not before End, returns the new MessageData unchanged.
            if (messageQuery != null && messageQuery.Start < messageQuery.End)
            {
                try
                {
                    string groupId = await _elasticGroupData.GetGroupId(messageQuery.GroupName, messageQuery.InstrumentName, messageQuery.MacAddr).ConfigureAwait(false);

                    var groupSampleQuery = new GroupSampleQuery
                    {
                        GroupId = groupId,
                        Start = messageQuery.Start,
                        End = messageQuery.End,
                        IncludedMessageTypeIds = new List<MessageType>(),
                        IncludeMessages = true,
                    };
                    // A null MessageTypes includes every value of the domain MessageType enum. A
                    // non-null list is cast item by item, so an empty list adds no types at all.
                    if (messageQuery.MessageTypes == null)
                    {
                        foreach (var Type in Enum.GetValues(typeof(MessageType)))
                        {
                            groupSampleQuery.IncludedMessageTypeIds.Add((MessageType)Type);
                        }
                    }
                    else
                    {
                        foreach (var Type in messageQuery.MessageTypes)
                        {
                            groupSampleQuery.IncludedMessageTypeIds.Add((MessageType)Type);
                        }
                    }
                  
                    // A null group sample leaves the message list empty, but the Result is still
                    // set to Success.
                    GroupSample groupSample = await _groupSamples.GetGroupSample(groupSampleQuery).ConfigureAwait(false);

                    if (groupSample != null)
                    {
                        foreach (Domain.Message message in groupSample.Messages)
                        {
                            // The message type is cast back to the bridge enum by numeric value,
                            // so both enums must keep matching values.
                            Message message1 = new Message
                            {
                                Content = message.Content,
                                Created = message.Created,
                                MessageType = (Nordemex.Bridge.Reviewer.MessageType)message.MessageType,
                                IsAnnotation = message.IsAnnotation
                            };
                            messageData.messages.Add(message1);
                        }
                    }
                    messageData.Result = Status.ResultCode.Success;
                    // There is no StartIndex for messages, so trimming keeps the first FetchSize
                    // messages in the order the group sample lists them.
                    if (messageQuery.FetchSize > 0 && messageData.messages.Count > messageQuery.FetchSize)
                    {
                        messageData.messages.RemoveRange(messageQuery.FetchSize, messageData.messages.Count - messageQuery.FetchSize);
                        messageData.Result = Status.ResultCode.MoreDataAvailable;
                    }
                }
                catch
                {
                    messageData.Result = Status.ResultCode.Fail;
                }
            }
            return messageData;
        }

        [HttpPost]
        [Authorize]
        [Route("api/dreamreports/batches")]
        public async Task<IActionResult> GetBatches([FromBody] BatchQuery batchQuery)
        {
            // Fixes FetchSize at 10000 and returns only the batch list.
            BatchQuery1 batchQuery1 = new BatchQuery1()
            {
                InstrumentName = batchQuery.InstrumentName,
                MacAddr = batchQuery.MacAddr,
                GroupName = batchQuery.GroupName,
                Start = batchQuery.Start,
                End = batchQuery.End,
                FetchSize = 10000
            };
            BatchData batches = await GetBatchData(batchQuery1).ConfigureAwait(false);
            if (batches.Result == Status.ResultCode.Fail)
            {
                return new StatusCodeResult(400);
            }
            return Ok(batches.batches);
        }

        /// <summary>
        /// Paged form returning the full BatchData envelope, including its Result code.
        /// </summary>
        [HttpPost]
        [Authorize]
        [Route("api/dreamreports/batches1")]
        public async Task<IActionResult> GetBatches([FromBody] BatchQuery1 batchQuery1)
        {
            BatchData batchData = await GetBatchData(batchQuery1).ConfigureAwait(false);
            if (batchData.Result == Status.ResultCode.Fail)
            {
                return new StatusCodeResult(400);
            }
            return Ok(batchData);
        }
        /// <summary>
        /// Lists a group's batches in the time range for the current user. Each batch is enriched
        /// with details read by id, and the list is trimmed to FetchSize.
        /// </summary>
        private async Task<BatchData> GetBatchData(BatchQuery1 batchQuery)
        {
            BatchData batchData = new BatchData();
            // A null query, or a Start not before End, returns the new BatchData unchanged.
            if (batchQuery != null && batchQuery.Start < batchQuery.End)
            {
                try
                {
                    // Unlike the instrument lookup, a null user is not checked here and is passed
                    // on to the batch filter as it is.
                    ReviewerUser user = await _httpContextAccessor.CurrentUser().ConfigureAwait(false);

                    string groupId = await _elasticGroupData.GetGroupId(batchQuery.GroupName, batchQuery.InstrumentName, batchQuery.MacAddr).ConfigureAwait(false);

                    FilterResponse results = new FilterResponse { TotalCount = 0 };

                    // The filter receives the group, the time range, a single page of 10000, empty
                    // QuickSearch and StatusUser strings, and this fixed list of seven statuses,
                    // including Null.
                    var groupDataRangeQuery = new GroupDataRangeQuery
                    {
                        GroupId = groupId,
                        Start = batchQuery.Start,
                        End = batchQuery.End,
                        CurrentPage = 1,
                        PageSize = 10000,
                        QuickSearch = "",
                        StatusUser = "",
                        Statuses = new List<BatchStatusType>()
                        {
                            BatchStatusType.Completed,
                            BatchStatusType.Stopped,
                            BatchStatusType.OutOfOrder,
                            BatchStatusType.DataOutOfOrder,
                            BatchStatusType.DataAborted,
                            BatchStatusType.Aborted,
                            BatchStatusType.Null
                        }
                    };
                    // The UsersCantSeeUnassignedViews global option is read on every call and
                    // passed to the batch filter with the user.
                    bool usersCantSeeUnassignedViews = (await _globalOptionsService.GetGlobalOptions().ConfigureAwait(false)).UsersCantSeeUnassignedViews;
                    results = await _groups.GetBatchesWithFilters(user, groupDataRangeQuery, usersCantSeeUnassignedViews).ConfigureAwait(false);
                    if (results != null && results.Batches != null)
                    {
                        foreach (var eachBatch in results.Batches)
                        {
                            // One extra lookup per batch, by BatchId, supplies the action users,
                            // field data, completion flag and phases that the filter result does
                            // not carry.
                            Data.ElasticSearch.DataModels.Batch apiBatch = await _batchData.GetBatch(eachBatch.BatchId).ConfigureAwait(false);
                            Nordemex.Bridge.Reviewer.Batch batch = new Nordemex.Bridge.Reviewer.Batch()
                            {
                                BatchName = eachBatch.BatchName,
                                BatchStart = eachBatch.BatchStart,
                                BatchEnd = eachBatch.BatchEnd,
                                StartActionBy = apiBatch.StartActionBy,
                                StopActionBy = apiBatch.StopActionBy,
                                FieldData = apiBatch.FieldData,
                                FieldDescriptors = apiBatch.FieldDescriptors,
                                BatchPhases = null,
                                Completed = apiBatch.Completed,

                            };
                            // When the looked-up batch has no phases, BatchPhases stays null
                            // rather than becoming an empty list.
                            if (apiBatch.BatchPhases != null)
                            {
                                batch.BatchPhases = new List<Nordemex.Bridge.Reviewer.BatchPhase>();
                                foreach (var apiPhase in apiBatch.BatchPhases)
                                {
                                    Nordemex.Bridge.Reviewer.BatchPhase phase = new Nordemex.Bridge.Reviewer.BatchPhase()
                                    {
                                        PhaseStartTime = apiPhase.PhaseStartTime,
                                        ActionBy = apiPhase.ActionBy,
                                        PhaseName = apiPhase.PhaseName,
                                        PhaseNo = apiPhase.PhaseNo
                                    };
                                    batch.BatchPhases.Add(phase);
                                }
                            }
                            // Inserting at index 0 reverses the filter's order: if the filter
                            // returns A, B, C, the list becomes C, B, A.
                            batchData.batches.Insert(0, batch);
                        }
                    }

                    batchData.Result = Status.ResultCode.Success;
                    // Trimming runs on the reversed list. With filter order A to E and FetchSize
                    // 2, the list is E, D, C, B, A, so E and D are kept and MoreDataAvailable is
                    // set.
                    if (batchQuery.FetchSize > 0 && batchData.batches.Count > batchQuery.FetchSize)
                    {
                        batchData.batches.RemoveRange(batchQuery.FetchSize, batchData.batches.Count - batchQuery.FetchSize);
                        batchData.Result = Status.ResultCode.MoreDataAvailable;
                    }
                }
                catch
                {
                    // An exception from the user, group, options or batch lookups, or from the
                    // mapping, marks the whole result Fail, and the routes answer 400.
                    batchData.Result = Status.ResultCode.Fail;
                }
            }
            return batchData;
        }
    }
}
