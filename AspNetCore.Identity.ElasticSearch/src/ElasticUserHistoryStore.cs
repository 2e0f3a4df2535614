/*
 * Records user activity as documents in an Elasticsearch index and reads them back as filtered,
 * newest-first pages or report batches. AddUserLogElastic is the write path. It first purges
 * entries older than the configured retention, then builds the record, optionally writes a JSON
 * rendering of it to a separate Serilog file sink, and finally indexes it through SetAsync. The
 * read paths search for matching user-log entries and then fetch the full documents by id.
 * FormatMessageForUhhLog, ComposeChangesString and GetChangeText together turn a record and its
 * JSON change list into the text written to the file sink.
 */
using Elasticsearch.Net;
using Evritor.Reviewer.Common.EsMigration;
using Evritor.Reviewer.UhhLogger;
using LibraryAuthentication.Security;
using LibraryAuthentication.Security.Models;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Options;
using Nest;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;
using Serilog.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace AspNetCore.Identity.ElasticSearch
{
    /// <summary>
    /// Stores user history logs in Elasticsearch
    /// </summary>
    /// <typeparam name="TUser">User Class Type</typeparam>
    /// <typeparam name="TRole">Role Class Type</typeparam>
    public class ElasticUserHistoryStore<TUser, TRole> :
        ElasticBaseStore<TUser, TRole>
        where TUser : ElasticUser
        where TRole : ElasticRole
    {
        /// <summary>
        /// Static, so one logger exists per closed TUser/TRole pairing and every instance of that
        /// pairing shares it. Only the IOptions constructor creates it; the other constructor
        /// leaves it as it is.
        /// </summary>
        private static Logger _UhhLogger;

        /// <summary>
        /// Source of the retention setting, which is read on every write.
        /// </summary>
        private ElasticIdentityOptionsStore<TUser, TRole> IdentityOptions { get; }

        public ElasticUserHistoryStore(IElasticClient nestClient, IOptions<ElasticOptions> options, ElasticIdentityOptionsStore<TUser, TRole> identityOptions) : base(nestClient, options)
        {
            IdentityOptions = identityOptions;

            // create the _UhhLogger
            if (_UhhLogger == null)
            {
                // Created on the first construction only, and later instances reuse it. The sink
                // writes under the configured data path joined with the Evritor, Reviewer and
                // UhhLog folders.
                _UhhLogger = new LoggerConfiguration().MinimumLevel.Information().WriteTo.UhhLogger(System.IO.Path.Combine(options.Value.DataPath, "Evritor", "Reviewer", "UhhLog")).CreateLogger();
            }
        }

        /// <summary>
        /// Builds the store without touching the shared file logger.
        /// </summary>
        public ElasticUserHistoryStore(IElasticClient nestClient, ElasticOptions options, ElasticIdentityOptionsStore<TUser, TRole> identityOptions) : base(nestClient, options)
        {
            IdentityOptions = identityOptions;
        }

        public async Task SetAsync(ElasticUserHistory doc)
        {
            // Refresh.True makes the new document searchable as soon as the call returns, so a
            // read right after a write sees it.
            await NestClient.IndexAsync(doc, r => r.Index(Options.Index).Refresh(Refresh.True)).ConfigureAwait(false);
        }
        
        /// <summary>
        /// Get logs, depending on the user, log type filter and date
        /// </summary>
        /// <param name="currentPage">当前页</param>
        /// <param name="pageSize">分页大小</param>
        /// <param name="fromDate">查询时间从,默认是当前时间,大于此时间</param>
        /// <returns></returns>
        public async Task<ElasticUserHistoryResponse> GetLogsAsync(int currentPage, int pageSize, TUser user, DateTime? fromDate, DateTime? toDate, List<string> logTypes, string fullTextSearch)
        {
            // Fills a missing start with the current time, so with no dates the window runs from
            // now to the end of today.
            if (fromDate == null)
            {
                fromDate = DateTime.Now;
            }

            // A missing end, or one before the start, is replaced by the last tick of the start's
            // day. For example, a start at 10:30 with no end searches from 10:30 through
            // 23:59:59.9999999 of that same day.
            if (toDate is null || toDate < fromDate)
            {
                // Add one day, do not include anything beyond the next day.
                toDate = fromDate.Value.Date.AddDays(1).AddTicks(-1);
            }
            else
            {
                // A valid end is widened to the last tick of its own day, so the whole end day is
                // included whatever time was passed.
                toDate = toDate.Value.Date.AddDays(1).AddTicks(-1);
            }

            // A positive pageSize gives one page. Zero or a negative value takes the unpaged
            // report path, which is capped at 9999 hits.
            var esUserIds = pageSize > 0
                            ? await GetESUserIds(toDate, fromDate, user, logTypes, fullTextSearch, currentPage, pageSize).ConfigureAwait(false)
                            : await GetLogReport(toDate, fromDate, user, logTypes, fullTextSearch).ConfigureAwait(false);
            // An empty result skips the multi-get and returns a zero count with Logs left unset.
            if (esUserIds.Documents.Count > 0)
            {
                // Fetches the full documents for the hit ids. The multi-get answers in the order
                // of the ids given, so the newest-first sort is kept.
                var response = await NestClient.GetManyAsync<ElasticUserHistory>(esUserIds.Documents.Select(x => x.Id), Options.Index).ConfigureAwait(false);
                // TotalCount is the hit count of the whole query, not the size of this page, so
                // callers can derive the number of pages from it.
                return new ElasticUserHistoryResponse { TotalCount = esUserIds.Total, Logs = response.Select(x => x.Source).ToList() };
            }

            return new ElasticUserHistoryResponse { TotalCount = 0 };
        }

        /// <summary>
        /// 返回日志记录
        /// </summary>
        public async Task<List<ElasticUserHistory>> GetLogsAsync(int currentPage, int pageSize, DateTime? fromDate = default(DateTime?))
        {
            // Defaults the cut-off to now, so by default every user log up to the present is
            // eligible.
            if (fromDate == null)
            {
                fromDate = DateTime.Now;
            }

            // Returns user logs dated at or before fromDate, newest first. Take sets the same size
            // parameter as Size, so pageSize, not the default query size, decides the page length.
            // Pages are 1-based: page 3 with a size of 20 skips 40 hits.
            var esUserIds = await NestClient.SearchAsync<ElasticUserHistory>(r => r.Index(Options.Index)
                            .Size(ElasticOptions.DefaultQuerySize)
                            .Sort(s => s.Descending(f => f.Date))
                            .Query(q => q.Term(t => t.DocType.Suffix("keyword"), ElasticOptions.UserLogs) && q.DateRange(d => d.Field(f => f.Date).LessThanOrEquals(fromDate)))
                            .Skip((currentPage - 1) * pageSize)
                            .Take(pageSize)).ConfigureAwait(false);

            // Refetches the hits by id, keeping the search order.
            var response = await NestClient.GetManyAsync<ElasticUserHistory>(esUserIds.Documents.Select(x => x.Id), Options.Index).ConfigureAwait(false);
            return response.Select(x => x.Source).ToList();
        }

        /// <summary>
        /// Returns the stored record, or null when any step fails. Every exception ends in the
        /// catch below, including one raised by the audit copy, and a failure before SetAsync means
        /// the record is not indexed.
        /// </summary>
        public async Task<ElasticUserHistory> AddUserLogElastic(TUser user, HttpContext httpContext, ElasticUserHistoryType type, string result, string description, bool auditorAddonEnabled, string reasonDiff = "")
        {
            try
            {
                /** the new log insertion will be followed by the cleaning of logs older than the configured retention period,
				*  if the configured retention period is less or equal than 0 day, no cleaning will be performed
                */
                var config = await IdentityOptions.GetAsync().ConfigureAwait(false);
                // A retention of 30 deletes every user log dated earlier than now minus 30 days;
                // zero or a negative value keeps everything.
                if (config.LogRetentionInDays > 0)
                {
                    await NestClient.DeleteByQueryAsync<ElasticUserHistory>(r => r.Index(Options.Index)
                        .Query(q => q.Term(t => t.DocType.Suffix("keyword"), ElasticOptions.UserLogs) && q.DateRange(d => d.Field(f => f.Date).LessThan(DateTime.Now.AddDays(-config.LogRetentionInDays))))).ConfigureAwait(false);
                }
                // Stays empty when there is no request context or no remote address.
                var ipaddress = string.Empty;
                if (httpContext != null && httpContext.Connection != null && httpContext.Connection.RemoteIpAddress != null)
                    ipaddress = httpContext.Connection.RemoteIpAddress.ToString();
                // A null user is recorded as "system". The date is local time, which matches the
                // local-time defaults used when querying.
                var doc = new ElasticUserHistory
                {
                    UserId = user == null ? "system" : user.UserName,
                    Date = DateTime.Now,
                    IpFrom = ipaddress,
                    LogType = type.ToString(),
                    Result = result,
                    Description = description,
                    ReasonDiff = reasonDiff
                };
                if (auditorAddonEnabled)
                {
                    // Save a copy to ULOG
                    try {
                        // The audit copy carries LogType and MsgCat context properties and a JSON
                        // body built with the fixed labels "Was" and "Is".
                        _UhhLogger
                            .ForContext("LogType", "Audit")
                            .ForContext("MsgCat", (int)Category.Unsigned)
                            .Information(FormatMessageForUhhLog(doc, "Was", "Is"));
                    }
                    catch(Exception ex) {
                        throw (new Exception("Error generating uhh log file: ", ex.InnerException));
                    }
                }
                // Indexed only after the optional audit copy has succeeded.
                await SetAsync(doc).ConfigureAwait(false);
                return doc;
            }
            catch
            {
                // do nothing and return null
            }
            return null;
        }

        /// <summary>
        /// Returns one page of user-log hits between fromDate and toDate inclusive, newest first,
        /// narrowed by user, log types and free text. logTypes must be non-null and hold at least
        /// one entry, because its first element is read.
        /// </summary>
        private async Task<ISearchResponse<ElasticUserHistory>> GetESUserIds(DateTime? toDate, DateTime? fromDate, TUser user, List<string> logTypes, string fullTextSearch, int currentPage, int pageSize)
        {
            return await NestClient.SearchAsync<ElasticUserHistory>(r =>
                     r.Index(Options.Index)
                    .Size(ElasticOptions.DefaultQuerySize)
                    .Sort(s => s.Descending(f => f.Date))
                    .Query(q =>
                    {
                        var query = q.Term(t => t.DocType.Suffix("keyword"), ElasticOptions.UserLogs)
                                    & q.DateRange(d => d.Field(f => f.Date).LessThanOrEquals(toDate))
                                    & q.DateRange(d => d.Field(f => f.Date).GreaterThanOrEquals(fromDate));

                        // The user name is split on backslashes, and every part must match UserId
                        // as a lowercase term. For example, CORP\Ann requires both "corp" and
                        // "ann".
                        if (user != null)
                        {
                            foreach (var username in user.UserName.Split("\\"))
                                query &= q.Term(t => t.UserId, username.ToLowerInvariant());
                        }

                        // A list holding only "0" means any type. Any other list filters on the
                        // listed type keywords; for example, ["Login","Logout"] keeps those two
                        // types.
                        if (logTypes.Count > 1 || logTypes[0] != "0")
                        {
                            query &= q.Terms(t => t.Field(f => f.LogType.Suffix("keyword")).Terms(logTypes));
                        }

                        if (!string.IsNullOrEmpty(fullTextSearch))
                        {
                            // The result is query AND (any of three wildcard matches): the text
                            // inside UserId, the text inside Description, or the text right after
                            // a backslash in UserId. The doubled backslash is query_string
                            // escaping for one literal backslash.
                            query &= q.QueryString(queryDescriptor => queryDescriptor
                                    .Query($"*{fullTextSearch}*")
                                    .Fields(f => f.Fields(field => field.UserId)))
                                  | q.QueryString(queryDescriptor => queryDescriptor
                                    .Query($"*{fullTextSearch}*")
                                    .Fields(f => f.Fields(field => field.Description)))
                                  | q.QueryString(queryDescriptor => queryDescriptor
                                    .Query($"*\\\\{fullTextSearch}*")
                                    .Fields(f => f.Fields(field => field.UserId)));
                        }

                        return query;
                    }).Skip((currentPage - 1) * pageSize).Take(pageSize)).ConfigureAwait(false);
        }

        /// <summary>
        /// Obtain a maximum of 9999 logs for log reports
        /// </summary>
        private async Task<ISearchResponse<ElasticUserHistory>> GetLogReport(DateTime? toDate, DateTime? fromDate, TUser user, List<string> logTypes, string fullTextSearch)
        {
            // Applies the same filter as GetESUserIds but without paging. It returns the 9999
            // newest matches in one response for reports.
            return await NestClient.SearchAsync<ElasticUserHistory>(r =>
                     r.Index(Options.Index)
                    .Size(9999)
                    .Sort(s => s.Descending(f => f.Date))
                    .Query(q =>
                    {
                        var query = q.Term(t => t.DocType.Suffix("keyword"), ElasticOptions.UserLogs)
                                    & q.DateRange(d => d.Field(f => f.Date).LessThanOrEquals(toDate))
                                    & q.DateRange(d => d.Field(f => f.Date).GreaterThanOrEquals(fromDate));

                        if (user != null)
                        {
                            foreach (var username in user.UserName.Split("\\"))
                                query &= q.Term(t => t.UserId, username.ToLowerInvariant());
                        }

                        if (logTypes.Count > 1 || logTypes[0] != "0")
                        {
                            query &= q.Terms(t => t.Field(f => f.LogType.Suffix("keyword")).Terms(logTypes));
                        }

                        if (!string.IsNullOrEmpty(fullTextSearch))
                        {
                            query &= q.QueryString(queryDescriptor => queryDescriptor
                                    .Query($"*{fullTextSearch}*")
                                    .Fields(f => f.Fields(field => field.UserId)))
                                  | q.QueryString(queryDescriptor => queryDescriptor
                                    .Query($"*{fullTextSearch}*")
                                    .Fields(f => f.Fields(field => field.Description)))
                                  | q.QueryString(queryDescriptor => queryDescriptor
                                    .Query($"*\\\\{fullTextSearch}*")
                                    .Fields(f => f.Fields(field => field.UserId)));
                        }

                        return query;
                    })).ConfigureAwait(false);
        }

        /// <summary>
        /// Composes a JSON based change string for any edit to auditor title
        /// </summary>
        /// <param name="firstValueFound">true if string type "was value" has been located</param>
        /// <param name="secondValueFound">true if string type "is value" has been located</param>
        /// <param name="wasIsOrNewValue">String buffer which type "was value" has been inserted into</param>
        /// <param name="was">multi language text</param>
        /// <returns>pre-composed text change string</returns>
        private string GetChangeText(bool firstValueFound, bool secondValueFound, StringBuilder wasIsOrNewValue, string was)
        {
            // When both values were found the result is "Was: old; Is: new]", and with one value
            // only it is "old]". The opening bracket was already written by ComposeChangesString
            // at the start of the array.
            var changesText = new StringBuilder();
            if (firstValueFound && secondValueFound)
                changesText.Append($"{was}: ");

            changesText.Append(wasIsOrNewValue.ToString() + "]");

            return changesText.ToString();
        }

        public string FormatMessageForUhhLog(ElasticUserHistory record, string wasTranslated, string isTranslated)
        {
            // formats auditor log message
            dynamic jsonOthers = new JObject();

            // A null record serializes as an empty JSON object.
            if (record != null)
            {
                jsonOthers["User"] = record.UserId;
                jsonOthers["Type"] = record.LogType;
                jsonOthers["Description"] = record.Description;
                // The literal text "null" is treated the same as having no change list.
                if (!string.IsNullOrEmpty(record.ReasonDiff) && record.ReasonDiff != "null")
                {
                    StringBuilder sb = new StringBuilder();

                    // ReasonDiff is read as JSON whose properties each hold an array of the old
                    // and new values.
                    using (JsonTextReader reader = new JsonTextReader(new StringReader(record.ReasonDiff)))
                    {
                        sb = ComposeChangesString(reader, wasTranslated, isTranslated);
                    }

                    try
                    {
                        jsonOthers["Changes"] = sb.ToString();
                    }
                    catch
                    {
                        // do nothing
                    }
                }
            }

            // Serializes the dynamic JObject; the cast below only fixes the static type of the
            // dynamic result.
            var jsonOthersTxt = JsonConvert.SerializeObject(jsonOthers);

            return (string)jsonOthersTxt;

        }

        /// <summary>
        /// Walks the tokens once. For {"Title":["old","new"],"Size":["","3"]} it yields "Title:
        /// [Was: old; Is: new], Size: [3]". The empty first value of Size is passed over, so "3"
        /// becomes its only value and no label is added.
        /// </summary>
        private StringBuilder ComposeChangesString(JsonTextReader reader, string wasTranslated, string isTranslated)
        {
            // partial strings for compost
            StringBuilder changesTotalStringBuf = new StringBuilder();
            StringBuilder changesSingleValueStringBuf = new StringBuilder();
            StringBuilder wavValueStringBuf = new StringBuilder();

            // Read once, before the first Read. On a freshly created reader the token type is
            // None, so skip stays false for the whole walk.
            bool skip = reader.TokenType == JsonToken.StartObject || reader.TokenType == JsonToken.EndObject;
            bool firstValueFound = false;
            bool secondValueFound = false;

            while (reader.Read())
            {
                // token name
                if (reader.TokenType == JsonToken.PropertyName)
                {
                    // The comma prefix depends on whether an earlier property has already been
                    // flushed to the total.
                    changesSingleValueStringBuf.Append(changesTotalStringBuf.Length > 0 ? ", " + reader.Value : reader.Value);
                }
                // token seperator
                else if (reader.TokenType == JsonToken.StartArray)
                {
                    changesSingleValueStringBuf.Append(": [");
                }
                // token end
                else if (reader.TokenType == JsonToken.EndArray)
                {
                    // The end of the array flushes the finished entry and resets all per-property
                    // state for the next property.
                    changesSingleValueStringBuf.Append(GetChangeText(firstValueFound, secondValueFound, wavValueStringBuf, wasTranslated));
                    changesTotalStringBuf.Append(changesSingleValueStringBuf);
                    changesSingleValueStringBuf = new StringBuilder();
                    wavValueStringBuf = new StringBuilder();
                    firstValueFound = false;
                    secondValueFound = false;
                }
                // all others
                else if (skip == false)
                {
                    // StartObject and EndObject tokens also land here with a null value and are
                    // ignored. The first non-empty value becomes the old value.
                    if (firstValueFound == false && reader.Value != null && !string.IsNullOrEmpty(reader.Value.ToString()))
                    {
                        wavValueStringBuf = new StringBuilder(reader.Value.ToString());
                        firstValueFound = true;
                    }
                    else if (firstValueFound == true)
                    {
                        // Every later value is appended with the "is" label, so a three-element
                        // array gives "Was: a; Is: b; Is: c]".
                        wavValueStringBuf.Append("; " + isTranslated + ": " + reader.Value);
                        secondValueFound = true;
                    }
                }
            }

            return changesTotalStringBuf;
        }
    }
}
