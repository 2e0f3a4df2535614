/*
 * Stores, looks up and deletes message records for a group in Elasticsearch time-series indices
 * through the NEST client. Reads go to one read index resolved for the organisation at
 * construction, writes go to a write index chosen per record timestamp, and RemoveMessage deletes
 * across every index matching "*_ts_*". RefreshMessageRecords is the write path: it reconciles
 * incoming records with stored ones that differ only by a "² " prefix, sets each record's message
 * type from GetMessageType, can update the matching batch's status for imported annotations, then
 * sends all records in one bulk request. CreateMessage sends a single record down that path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evritor.Data;
using Evritor.Data.Uhh;
using Evritor.Reviewer.Common.EsMigration;
using Evritor.Reviewer.Data.ElasticSearch.DataModels;
using Evritor.Reviewer.Data.ElasticSearch.Interfaces;
using Evritor.Reviewer.Data.Interfaces;
using Evritor.Reviewer.Domain.Enumerations;
using Nest;
using static Evritor.Reviewer.Data.ElasticSearch.ElasticSearchExtentions;
using BatchStatus = Evritor.Reviewer.Domain.BatchStatus;
using MessageCategories = Evritor.Data.Uhh.FileRecord.MessageCategories;
using Refresh = Elasticsearch.Net.Refresh;

namespace Evritor.Reviewer.Data.ElasticSearch
{
    public class ElasticMessageData : IElasticMessageData
    {
        private readonly IElasticBatchData _batchData;
        /// <summary>
        /// Upper bound on results for each search, read from configuration once; GetMessages,
        /// GetAllMessages and the duplicate check in RefreshMessageRecords all pass it to
        /// SearchAllDocuments.
        /// </summary>
        private readonly int _maxElasticResults;
        private IElasticClient _elastic;
        private IDataConfiguration _dataConfiguration;
        /// <summary>
        /// Read index name for the organisation, resolved once in the constructor, so every query
        /// from this instance reads the same index for its whole lifetime.
        /// </summary>
        private string _timeSeriesIndex;
        private IElasticIndexing _indexing;

        public ElasticMessageData(IElasticClient elastic, IElasticIndexing indexing,
            IDataConfiguration dataConfiguration, IElasticBatchData batchData)
        {
            if (indexing == null) throw new ArgumentNullException(nameof(indexing));
            if (dataConfiguration == null) throw new ArgumentNullException("Missing argument");

            _elastic = elastic;
            _indexing = indexing;
            _batchData = batchData;
            _dataConfiguration = dataConfiguration;
            _timeSeriesIndex = indexing.GetTimeSeriesReadIndex(dataConfiguration.OrganisationId);
            _maxElasticResults = dataConfiguration.MaxElasticResults;
        }

        /// <summary>
        /// Automatically Updates the batch status as approporaite based on the annotation type.
        /// </summary>
        /// <returns>Name of batch that was updated or empty string if not matching batch was found.</returns>
        private async Task<string> UpdateBatchStatusBasedOnAnnotationTypeAndReturnBatchName(
            MessageRecord annotation)
        {
            // find potentially matching batch
            Batch matchingBatch = null;

            // Only the first batch returned for the group and the date around the annotation's
            // timestamp is used; any further matches are ignored.
            var matchingBatches = await _batchData.GetBatchByGroupIdAndSurroundingDate(annotation.GroupId, annotation.Timestamp)
                .ConfigureAwait(false);
            matchingBatch = matchingBatches.FirstOrDefault();
            // Numeric cast, so each AnnotationType maps to the BatchStatusType with the same
            // underlying value.
            var annotationStatus = (BatchStatusType)annotation.AnnotationType;


            if (matchingBatch != null)
            {
                // A batch without a status list gets a new list holding only the status for this
                // annotation, dated with the annotation's timestamp.
                if (matchingBatch.BatchStatuses == null)
                {
                    
                    matchingBatch.BatchStatuses = new List<BatchStatus>(){new()
                    {
                        Date = annotation.Timestamp,
                        User = "Unknown",
                        SignedBy = null,
                        AuthorizedBy = null,
                        StatusDetailText = string.Empty,
                        BatchStatusType = annotationStatus
                    }};
                }
                else
                {
                    // At most one status per type is kept: an existing entry of the same type is
                    // overwritten in place instead of a second entry being added.
                    var batchStatus =
                        matchingBatch.BatchStatuses.FirstOrDefault(d => d.BatchStatusType == annotationStatus);
                    if (batchStatus == null)
                    {
                        matchingBatch.BatchStatuses.Add(new BatchStatus()
                        {
                            Date = annotation.Timestamp,
                            User = "Unknown",
                            SignedBy = null,
                            AuthorizedBy = null,
                            StatusDetailText = string.Empty,
                            BatchStatusType = annotationStatus
                        });
                    }
                    else
                    {
                        // An existing status is re-dated with the current UTC time, not with the
                        // annotation's timestamp as in the two branches that add a status.
                        batchStatus.Date = DateTime.UtcNow;
                        batchStatus.User = "Unknown";
                        batchStatus.SignedBy = null;
                        batchStatus.AuthorizedBy = null;
                        batchStatus.StatusDetailText = string.Empty;
                    }
                }

                // The whole batch, with its edited status list, is written back under its own id;
                // the returned name is not used by RefreshMessageRecords.
                await _batchData.UpdateBatch(matchingBatch, matchingBatch.Id);
                return matchingBatch.BatchName;
            }

            return string.Empty;
        }
        public async Task<long> RemoveMessage(string groupId, DateTime timestamp, string message)
        {
            // Matches on group, exact message text and a range whose both ends are the same
            // timestamp, so only records at that exact instant are deleted; the "*_ts_*" pattern
            // reaches every matching time-series index, not only the read index.
            var deleteResponse = await _elastic.DeleteByQueryAsync<MessageRecord>(q => q
                .Query(query => query
                    .Bool(b => b
                        .Must(m => m.Term(t => t.GroupId, groupId),
                            m => m.Term(t => t.Message, message),
                            m => m.DateRange(i => i.Field(messageRecord => messageRecord.Timestamp)
                                .GreaterThanOrEquals(timestamp).LessThanOrEquals(timestamp)))))
                .Index("*_ts_*"));
            // Number of documents the delete-by-query removed; zero when nothing matched.
            return deleteResponse.Deleted;
        }

        public async Task<bool> RefreshMessageRecords(List<MessageRecord> messages, bool isImportedUhhAnnotation)
        {
            // A null list throws; an empty list skips the duplicate check and sends an empty bulk
            // request.
            if (messages == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            //import any annotations and events required
            var bulkDescriptor = new BulkDescriptor();

            //First of all, remove any existing duplicated messages for each message that is going to be imported.
            if (messages.Any(x => x.RecStatus == "S" || x.RecStatus == "P"))
            {
                // The lookup uses the first message's group for the whole list and spans the
                // earliest to latest incoming timestamp, so the list is expected to belong to one
                // group.
                var first = messages.First();
                var start = messages.Min(x => x.Timestamp);
                var end = messages.Max(x => x.Timestamp);
                var existings =
                    await GetAllMessages(first.GroupId, start, end, _maxElasticResults);

                // GetAllMessages returns null both when nothing is stored in the range and when
                // the search fails, so in either case no reconciliation happens.
                if (existings != null)
                {
                    foreach (var existing in existings)
                    {
                        // Drops incoming records that are a prefixed copy of one already stored:
                        // stored "A" at time t and incoming "² A" at t removes the incoming one,
                        // so it is never indexed.
                        messages.RemoveAll(x => x.Timestamp == existing.Timestamp && x.Message == "² " + existing.Message);
                    }

                    // remove the existing records that hold a prefixed copy of a message being imported
                    foreach (var toImport in messages)
                    {
                        // The opposite case: stored "² B" at t and incoming "B" at t deletes the
                        // stored record, and the incoming "B" is indexed below in its place.
                        var found = existings.FirstOrDefault(x => x.Timestamp == toImport.Timestamp && x.Message == "² " + toImport.Message);
                        if (found != null)
                        {
                            await RemoveMessage(found.GroupId, found.Timestamp, found.Message);
                        }

                    }
                }
            }

            foreach (var message in messages)
            {
                // The type is computed here on every write, overwriting any MessageTypeId the
                // caller set.
                message.MessageTypeId = (int) GetMessageType(message);

                // The timestamp is taken as UTC with a zero offset; constructing the offset throws
                // ArgumentException if the DateTime is of Local kind and the local offset is not
                // zero.
                var timestamp = new DateTimeOffset(message.Timestamp, TimeSpan.Zero);
                var index = _indexing.GetTimeSeriesWriteIndex(_dataConfiguration.OrganisationId, timestamp);
                // Each record is queued for its timestamp's write index; Refresh.True sets the
                // refresh flag on the whole bulk request, so the records are searchable as soon as
                // it returns.
                bulkDescriptor.Index<MessageRecord>(record => record.Index(index)
                    .Document(message)).Refresh(Refresh.True);
                
                // Batch statuses are updated while records are still only queued, so a batch can
                // be changed even if the bulk request sent afterwards fails.
                if (isImportedUhhAnnotation && message.AnnotationType != AnnotationType.NoType)
                {
                    // The status update is awaited before the next message, so updates to the
                    // same batch run one after another and any exception reaches the caller.
                    await UpdateBatchStatusBasedOnAnnotationTypeAndReturnBatchName(message).ConfigureAwait(false);
                }
            }

            var response =
                await _elastic.BulkAsync(bulkDescriptor).ConfigureAwait(false);

           // Returns true when Elasticsearch reports an error on at least one item, so true means
           // failure, not success.
           return response.Errors;
        }

        public async Task CreateMessage(MessageRecord message)
        {
            // Ignores the error flag from RefreshMessageRecords, so a failed index of the single
            // record does not reach the caller.
            await RefreshMessageRecords(new List<MessageRecord>() {message}, false).ConfigureAwait(false);
        }

        public async Task<bool> AnnotationExists(string groupId, DateTime created, string content, AnnotationType annotationType)
        {
            // All four conditions must hold; the message text goes through a match query while
            // group, annotation type and timestamp go through term queries.
            var query = new ElasticQuery<MessageRecord>(query => query.Term(message => message.GroupId, groupId)
                    && query.Match(m => m.Field(f => f.Message).Query(content))
                    && query.Term(message => ((int)message.AnnotationType).ToString(), annotationType)
                    && query.Term(message => message.Timestamp, created)
            );

            return await _elastic.DocumentExists<MessageRecord>(_timeSeriesIndex, query).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns records of the listed message types in the group whose timestamps fall in the
        /// inclusive start to end range, ordered by timestamp and then sequence, and capped by the
        /// configured maximum; a null type list throws inside Select.
        /// </summary>
        public async Task<IReadOnlyCollection<MessageRecord>> GetMessages(string groupId, DateTime start, DateTime end,
            List<MessageType> messageTypeIds)
        {
            var query = new ElasticQuery<MessageRecord>(query => query
                .Terms(q => q.Field(t => t.MessageTypeId).Terms(messageTypeIds.Select(x => (int) x)))
                && query.Term(messageRecord => messageRecord.GroupId, groupId)
                && query.DateRange(i => i.Field(messageRecord => messageRecord.Timestamp).GreaterThanOrEquals(start)
                    .LessThanOrEquals(end)));

            // Sorting
            var sortTime = new ElasticSort<MessageRecord>(sort => sort
                .Ascending(message => message.Timestamp).Ascending(message => message.Sequence));

            return await _elastic.SearchAllDocuments(_timeSeriesIndex, query, sortTime, _maxElasticResults).ConfigureAwait(false);
        }

        public async Task<IReadOnlyCollection<MessageRecord>> GetLastMessages(string groupId)
        {
            ElasticQuery<MessageRecord> messageQuery = null;

            // Term filter on the group, combined inside the search below with a term on the
            // message record document type.
            messageQuery = new ElasticQuery<MessageRecord>(q => q
                .Term(t => t
                    .Field(f => f.GroupId)
                    .Value(groupId)

                )
            );

            // Sorting by timestamp descending and taking one returns at most the newest record for
            // the group, or an empty collection when the group has none.
            var response = await _elastic.SearchAsync<MessageRecord>(s =>
                    {
                        s.Index(_timeSeriesIndex);
                        s.Query(q => q.Term(t => t.DocType, ESExtensions.GetDocType<MessageRecord>()) && messageQuery.Invoke(q));
                        s.Sort(x => x.Descending(z => z.Timestamp));
                        s.Take(1);
                        return s;
                    }, default)
                .ConfigureAwait(false);

            return response.Documents;
        }

        public async Task<IReadOnlyCollection<MessageRecord>> GetAllMessages(string groupId, DateTime start,
            DateTime end, int maxMessages)
        {
            // Inclusive range: records exactly at start or end are included.
            var query = new ElasticQuery<MessageRecord>(query => query.Term(messageRecord => messageRecord.GroupId, groupId)
                && query.DateRange(i => i.Field(messageRecord => messageRecord.Timestamp)
                        .GreaterThanOrEquals(start)
                        .LessThanOrEquals(end))
            );

            var sort = new ElasticSort<MessageRecord>(sort => sort
                .Ascending(message => message.Timestamp).Ascending(message => message.Sequence));
            try
            {
                var collection = new List<MessageRecord>();
                // The search is capped by the configured maximum, not by maxMessages; the loop
                // below then trims the results to maxMessages.
                var response =
                    await _elastic
                        .SearchAllDocuments(_timeSeriesIndex,
                                query, sort, _maxElasticResults)
                        .ConfigureAwait(false);

                foreach (var messageRecord in response)
                {
                    if (collection.Count >= maxMessages)
                    {
                        break;
                    }

                    collection.Add(messageRecord);
                }

                // Returns null rather than an empty list when nothing matched, and also when
                // maxMessages is zero or negative, because the loop adds nothing.
                return collection.Count > 0 ? collection : null;
            }
            catch
            {
                // Any exception from the search is swallowed and reported as null, the same result
                // as no matches.
                return null;
            }
        }

        public async Task<List<MessageType>> GetMessagesUsed(string groupId)
        {
            var messageQuery = new ElasticQuery<MessageRecord>(query => query
                .Bool(b => b
                    .Filter(f => f.Term(messageRecord => messageRecord.GroupId, groupId)))
            );

            var response = await _elastic.SearchAsync<MessageRecord>(s =>
                {
                    s.Index(_timeSeriesIndex);
                    // Size zero returns no documents, only the aggregation buckets.
                    s.Size(0);
                    s.Query(x => x.Term(t => t.DocType, ESExtensions.GetDocType<MessageRecord>()) && messageQuery.Invoke(x));
                    // Collects the distinct messageTypeId values stored for the group, up to 9999
                    // buckets.
                    s.Aggregations(a => a
                        .Terms("message_ids_used", t => t
                            .Field("messageTypeId").Size(9999)
                        )
                    );
                    return s;
                }, default).ConfigureAwait(false);


            var buckets = response.Aggregations.Terms("message_ids_used").Buckets;

            var messagesUsed = new List<MessageType>();

            foreach (var bucket in buckets)
            {
                // Each bucket key is parsed into MessageType; a numeric key gives the enum value
                // with that number even when no named member has it.
                messagesUsed.Add((MessageType) Enum.Parse(typeof(MessageType), bucket.Key));
            }

            return messagesUsed;
        }

        private MessageType GetMessageType(MessageRecord message)
        {
            // Annotation type wins over categories. Each annotation type gives its own annotation
            // kind; Annotate and any unlisted kind give AnnotationAnnotate.
            if (message.AnnotationType != AnnotationType.NoType)
            {
                switch (message.AnnotationType)
                {
                    case AnnotationType.Approved:
                        return MessageType.AnnotationApproved;
                    case AnnotationType.Reviewed:
                        return MessageType.AnnotationReviewed;
                    case AnnotationType.Released:
                        return MessageType.AnnotationReleased;
                    case AnnotationType.Fail:
                        return MessageType.AnnotationFail;
                    default:
                        return MessageType.AnnotationAnnotate;
                }
            }

            // Only the first category decides the message type. An alarm with an unlisted alarm
            // type maps to Alarm.
            if (message.CatList.Count > 0 && message.CatList.First() == (int) MessageCategories.Alarms)
            {
                // Alarm records are classed by their alarm type rather than by the category.
                switch (message.AlarmType)
                {
                    case XxxAlarmType.AbsoluteLow:
                        return MessageType.AlarmAbsoluteLow;
                    case XxxAlarmType.AbsoluteHigh:
                        return MessageType.AlarmAbsoluteHigh;
                    case XxxAlarmType.DeviationIn:
                        return MessageType.AlarmDeviationIn;
                    case XxxAlarmType.DeviationOut:
                        return MessageType.AlarmDeviationOut;
                    case XxxAlarmType.RateOfChangeRise:
                        return MessageType.AlarmRateOfChangeRise;
                    case XxxAlarmType.RateOfChangeFall:
                        return MessageType.AlarmRateOfChangeFall;
                    case XxxAlarmType.DeviationLow:
                        return MessageType.AlarmDeviationLow;
                    case XxxAlarmType.DeviationHigh:
                        return MessageType.AlarmDeviationHigh;
                    case XxxAlarmType.Digital:
                        return MessageType.AlarmDigital;
                    default:
                        return MessageType.Alarm;
                }
            }

            // Non-alarm first categories map to the message type of that name. Unlisted categories
            // map to Unknown.
            if (message.CatList.Any() && message.CatList[0] != (int) MessageCategories.Alarms)
            {
                switch ((MessageCategories)message.CatList[0])
                {
                    case MessageCategories.System:
                        return MessageType.System;
                    case MessageCategories.Power:
                        return MessageType.Power;
                    case MessageCategories.General:
                        return MessageType.General;
                    case MessageCategories.Batch:
                        return MessageType.Batch;
                    case MessageCategories.Login:
                        return MessageType.Login;
                    case MessageCategories.Signing:
                        return MessageType.Signing;
                    case MessageCategories.Audit:
                        return MessageType.Audit;
                    case MessageCategories.Report:
                        return MessageType.Report;
                    case MessageCategories.Ams2750D:
                        return MessageType.Ams2750;
                    default:
                        return MessageType.Unknown;
                }
            }

            // Reached only with no annotation type and an empty category list.
            return MessageType.Unknown;
        }
    }
}
