/*
 * Stores and reads printing data in one Elasticsearch metadata index per organisation, using NEST.
 * The data covers user images, per-group printing options, global options and print entries. The
 * constructor resolves the index name and a result cap once, and every method then works against
 * that index. Some methods go through extension helpers such as RetrieveDocument, SearchDocuments,
 * InsertDocument and UpdateDocument. Others call SearchAsync directly and add a docType term
 * themselves, so different document kinds sharing the index are told apart by that field. The Id
 * lookups return Elasticsearch hit ids, which callers pass back to the matching Update methods.
 */
using Evritor.Reviewer.Common.EsMigration;
using Evritor.Reviewer.Data.ElasticSearch;
using Evritor.Reviewer.Data.ElasticSearch.DataModels;
using Evritor.Reviewer.Data.ElasticSearch.Interfaces;
using Evritor.Reviewer.Data.Interfaces;
using Nest;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Evritor.Reviewer.Data.ElasticSearch
{
    using static ElasticSearchExtentions;
    using GlobalOptions = Evritor.Reviewer.Data.ElasticSearch.DataModels.GlobalOptions;

    public class ElasticPrintingData : IElasticPrintingData
    {
        /// <summary>
        /// NEST client used for every read and write; the constructor stores it without checking
        /// it.
        /// </summary>
        private IElasticClient _elastic;
        /// <summary>
        /// Consulted only by GetPrintEntriesByBatchId, to turn a group and start time into a batch
        /// id.
        /// </summary>
        private IElasticBatchData _batchData;
        /// <summary>
        /// Name of the organisation's metadata index, fixed for the lifetime of the instance.
        /// </summary>
        private string _metadataIndex;
        /// <summary>
        /// Upper bound on hits for the SearchDocuments calls in the two group-based print entry
        /// queries.
        /// </summary>
        private int _maxElasticResults;

        public ElasticPrintingData(IElasticClient elastic, IElasticIndexing indexing,
            IDataConfiguration dataConfiguration, IElasticBatchData elasticBatchData)
        {
            // Both indexing and dataConfiguration are read inside this constructor, so they are
            // checked before use.
            if (indexing == null)
            {
                throw new ArgumentNullException(nameof(indexing));
            }

            if (dataConfiguration == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            _elastic = elastic;

            _batchData = elasticBatchData;

            // The index name comes from the organisation id, so one instance serves exactly one
            // organisation.
            _metadataIndex = indexing.GetMetadataIndex(dataConfiguration.OrganisationId); //index string
            _maxElasticResults = dataConfiguration.MaxElasticResults;
        }

        /// <summary>
        /// Prefers the print image stored on the group's printing options and falls back to a
        /// UserImage document from the index.
        /// </summary>
        public async Task<UserImage> GetUserImage(string groupId)
        {
            // Null, empty and "Default" group ids all skip the group lookup and take the match-all
            // path at the end.
            if (!string.IsNullOrEmpty(groupId) && groupId != "Default")
            {
                ElasticQuery<PrintingOptions> groupQuery = query =>
                {
                    return query
                        .Term(term => term.Field("groupId").Value(groupId));
                };

                PrintingOptions groupResult = await _elastic.RetrieveDocument<PrintingOptions>(_metadataIndex, groupQuery).ConfigureAwait(false);
                // A group with no options document, or with an empty PrintImage, falls through to
                // the stored UserImage.
                if (groupResult != null && !string.IsNullOrEmpty(groupResult.PrintImage))
                {
                    // The wrapper is built on the fly: Timestamp is the local current time rather
                    // than a stored value, and UserName is left unset.
                    return new UserImage() { Data = groupResult.PrintImage, Timestamp = DateTime.Now };
                }
                // Match-all, so which UserImage comes back is decided by RetrieveDocument, not by
                // the group.
                ElasticQuery<UserImage> imageQuery = query =>
                {
                    return query
                        .MatchAll();
                };

                return await _elastic.RetrieveDocument<UserImage>(_metadataIndex, imageQuery).ConfigureAwait(false);
            }

            ElasticQuery<UserImage> userImageQuery = query =>
            {
                return query
                    .MatchAll();
            };
            return await _elastic.RetrieveDocument<UserImage>(_metadataIndex, userImageQuery).ConfigureAwait(false);
        }

        /// <summary>
        /// Key is the id of the first UserImage hit, or null if there is none. Value is true when
        /// the search returned a document.
        /// </summary>
        public async Task<KeyValuePair<string, bool>> UserImageExists()
        {
            ElasticQuery<UserImage> imageQuery = query =>
            {
                return query
                    .MatchAll();
            };

            // The docType term is ANDed with the match-all query, so only UserImage documents
            // count. Size(1) caps the result at one hit.
            ISearchResponse<UserImage> response = await _elastic.SearchAsync<UserImage>(s => s
                      .Index(_metadataIndex)
                      .Query(x => x.Term(t => t.DocType, ESExtensions.GetDocType<UserImage>()) && imageQuery(x))
                      .Size(1)
                  ).ConfigureAwait(false);

            // Because of Size(1), Documents.Count is 0 or 1, so the comparison with 1 amounts to
            // "at least one exists".
            return new KeyValuePair<string, bool>(response.Hits.FirstOrDefault()?.Id, response.Documents.Count == 1);
        }

        public async Task AddUserImage(UserImage userImage)
        {
            await _elastic.InsertDocument<UserImage>(_metadataIndex, userImage).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends only the user name and image data for the given document id; the id normally comes
        /// from UserImageExists.
        /// </summary>
        public async Task UpdateUserImage(UserImage userImage, string userImageId)
        {
            if (userImage == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            var updateStruct = new { userName = userImage.UserName, data = userImage.Data };
            await _elastic.UpdateDocument<UserImage>(userImageId, _metadataIndex, updateStruct).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns at most ElasticOptions.DefaultQuerySize printing options documents; any beyond
        /// that count are not returned.
        /// </summary>
        public async Task<List<PrintingOptions>> GetAllPrintingOptions()
        {
            return (await _elastic.SearchAsync<PrintingOptions>(s => s
                       .Query(x => x.Term(t => t.DocType, ESExtensions.GetDocType<PrintingOptions>()))
                       .Index(_metadataIndex)
                       .Take(ElasticOptions.DefaultQuerySize))
                       .ConfigureAwait(false)).Hits.Select(h => h.Source).AsQueryable().ToList();
        }

        /// <summary>
        /// Looks up the options document for one group by exact GroupId term match.
        /// </summary>
        public async Task<PrintingOptions> GetPrintingOptions(string groupId)
        {
            ElasticQuery<PrintingOptions> printingQuery = query =>
            {
                return query
                .Term(term => term.Field(printerConfig => printerConfig.GroupId).Value(groupId));
            };

            PrintingOptions result = await _elastic.RetrieveDocument<PrintingOptions>(_metadataIndex, printingQuery).ConfigureAwait(false);

            // Only the "Default" group is enriched, and only when its own document exists. Other
            // groups keep their stored PrintDetailFeatures.
            if (result != null && groupId == "Default")
            {
                ElasticQuery<GlobalOptions> query = user =>
                {
                    return user.MatchAll();
                };
                // Sorting by TimeStamp descending makes RetrieveDocument pick the newest
                // GlobalOptions document.
                ElasticSort<GlobalOptions> sort = sort =>
                {
                    return sort.Descending(i => i.TimeStamp);
                };

                GlobalOptions globalOptions = await _elastic.RetrieveDocument(_metadataIndex, query, sort).ConfigureAwait(false);
                {
                    // The global features replace the group's own value only when they are
                    // present, so a missing or null global setting leaves the stored one in place.
                    if (globalOptions != null && globalOptions.PrintDetailFeatures != null)
                    {
                        result.PrintDetailFeatures = globalOptions.PrintDetailFeatures;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the hit id of the first options document for the group, or null, for use with
        /// UpdatePrintingOptions.
        /// </summary>
        public async Task<string> GetPrintingOptionsId(string groupId)
        {
            ElasticQuery<PrintingOptions> printingQuery = query =>
            {
                return query
                .Term(term => term.Field(printerConfig => printerConfig.GroupId).Value(groupId));
            };

            return (await _elastic.SearchAsync<PrintingOptions>(s => s
                      .Index(_metadataIndex)
                      .Query(x => x.Term(t => t.DocType, ESExtensions.GetDocType<PrintingOptions>()) && printingQuery(x))
                      .Size(1)
                  ).ConfigureAwait(false)).Hits.FirstOrDefault()?.Id;
        }

        /// <summary>
        /// printingOptionId is the document id, typically obtained from GetPrintingOptionsId.
        /// </summary>
        public async Task UpdatePrintingOptions(PrintingOptions printingOptions, string printingOptionId)
        {
            await _elastic.UpdateDocument<PrintingOptions>(printingOptionId, _metadataIndex, printingOptions).ConfigureAwait(false);
        }

        public async Task CreatePrintingOptions(PrintingOptions printingOptions)
        {
            await _elastic.InsertDocument<PrintingOptions>(_metadataIndex, printingOptions).ConfigureAwait(false);
        }

        public async Task DeletePrintingOptions(PrintingOptions options)
        {
            // Removes every printing options document in the index whose groupId matches, and
            // refreshes so later reads see the deletion.
            var response = await _elastic.DeleteByQueryAsync<object>(d => d
                .Index(_metadataIndex)
                .Refresh()
                .Query(q => q
                   .Term(t => t.Field("docType").Value(ESExtensions.GetDocType<PrintingOptions>())) && q
                   .Term(t => t.Field("groupId").Value(options.GroupId))),
           default(CancellationToken));
        }

        /// <summary>
        /// Matches the group's entries whose Created lies between start and end, both bounds
        /// inclusive. If start is after end, nothing can match. Results are capped at
        /// _maxElasticResults.
        /// </summary>
        public Task<IReadOnlyCollection<PrintEntry>> GetPrintEntriesByGroupId(string groupId, DateTime start, DateTime end)
        {
            ElasticQuery<PrintEntry> printingQuery = query =>
            {
                return query
                    .Term(term => term
                        .Field(printEntry => printEntry.GroupId)
                        .Value(groupId))
                    && query.DateRange(printEntry => printEntry.Field(printEntry => printEntry.Created).LessThanOrEquals(end))
                    && query.DateRange(printEntry => printEntry.Field(printEntry => printEntry.Created).GreaterThanOrEquals(start));
            };

            return _elastic.SearchDocuments(_metadataIndex, printingQuery, _maxElasticResults);
        }

        /// <summary>
        /// Same as the group query, narrowed further by an exact BatchId match.
        /// </summary>
        public Task<IReadOnlyCollection<PrintEntry>> GetPrintEntriesByGroupIdAndBatchId(string groupId, string batchId, DateTime start, DateTime end)
        {
            ElasticQuery<PrintEntry> printingQuery = query =>
            {
                return query
                    .Term(term => term.Field(printEntry => printEntry.GroupId).Value(groupId))
                    && query.Term(term => term.Field(printEntry => printEntry.BatchId).Value(batchId))
                    && query.DateRange(printEntry => printEntry.Field(printEntry => printEntry.Created).LessThanOrEquals(end))
                    && query.DateRange(printEntry => printEntry.Field(printEntry => printEntry.Created).GreaterThanOrEquals(start));
            };

            return _elastic.SearchDocuments(_metadataIndex, printingQuery, _maxElasticResults);
        }

        /// <summary>
        /// Resolves the batch id from groupId and groupStart through the batch data service, then
        /// searches that batch's entries inside the inclusive Created window.
        /// </summary>
        public async Task<IReadOnlyCollection<PrintEntry>> GetPrintEntriesByBatchId(string groupId, DateTime groupStart, DateTime start, DateTime end)
        {
            string batchId = await _batchData.GetBatchId(groupId, groupStart).ConfigureAwait(false);

            // Newest BatchEnd comes first. No Size is set, so Elasticsearch returns its default
            // page of ten hits.
            return (await _elastic.SearchAsync<PrintEntry>(s => s
                      .Index(_metadataIndex)
                      .Sort(s => s.Descending(f => f.BatchEnd))
                      .Query(q => q.Term(t => t.DocType, ESExtensions.GetDocType<PrintEntry>())
                          && q.Term(term => term.Field(printEntry => printEntry.BatchId).Value(batchId))
                    && q.Term(term => term.Field(printEntry => printEntry.GroupId).Value(groupId))
                          && q.DateRange(printEntry => printEntry.Field(printEntry => printEntry.Created).LessThanOrEquals(end))
                    && q.DateRange(printEntry => printEntry.Field(printEntry => printEntry.Created).GreaterThanOrEquals(start)))
                  ).ConfigureAwait(false)).Documents;
        }

        /// <summary>
        /// Returns the hit id of the first entry for the group and batch, or null, for use with
        /// UpdatePrintEntry.
        /// </summary>
        public async Task<string> GetPrintEntryId(string groupId, string batchId)
        {
            ElasticQuery<PrintEntry> printingQuery = query =>
            {
                return query
                    .Term(term => term.Field(printEntry => printEntry.BatchId).Value(batchId))
                    && query.Term(term => term.Field(printEntry => printEntry.GroupId).Value(groupId));
            };

            return (await _elastic.SearchAsync<PrintEntry>(s => s
                      .Index(_metadataIndex)
                      .Query(x => x.Term(t => t.DocType, ESExtensions.GetDocType<PrintEntry>()) && printingQuery(x))
                      .Size(1)
                  ).ConfigureAwait(false)).Hits.FirstOrDefault()?.Id;
        }

        /// <summary>
        /// TimeStamp records insertion time in UTC, while Created and BatchEnd are stored exactly
        /// as the caller passes them.
        /// </summary>
        public async Task CreatePrintEntry(string groupId, string batchId, string batchName, DateTime batchEnd, string filePath, DateTime created)
        {
            await _elastic.InsertDocument<PrintEntry>(_metadataIndex, new PrintEntry
            {
                TimeStamp = DateTime.Now.ToUniversalTime(),
                BatchId = batchId,
                BatchName = batchName,
                BatchEnd = batchEnd,
                GroupId = groupId,
                FilePath = filePath,
                Created = created
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Builds the same fields as CreatePrintEntry except TimeStamp, which is not assigned here.
        /// </summary>
        public async Task UpdatePrintEntry(string printEntryId, string groupId, string batchId, string batchName, DateTime batchEnd, string filePath, DateTime created)
        {
            await _elastic.UpdateDocument<PrintEntry>(printEntryId, _metadataIndex, new PrintEntry
            {
                BatchId = batchId,
                BatchName = batchName,
                BatchEnd = batchEnd,
                GroupId = groupId,
                FilePath = filePath,
                Created = created,
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Despite the name, this returns a collection holding at most one entry because of
        /// Size(1). It throws if either id is null.
        /// </summary>
        public async Task<IReadOnlyCollection<PrintEntry>> GetPrintEntryById(string groupId, string batchId)
        {
            if (groupId == null || batchId == null)
            {
                throw new ArgumentNullException();
            }

            return (await _elastic.SearchAsync<PrintEntry>(s => s
                      .Index(_metadataIndex)
                      .Query(query => query.Term(t => t.DocType, ESExtensions.GetDocType<PrintEntry>())
                          && query.Term(term => term.Field(printEntry => printEntry.BatchId).Value(batchId))
                          && query.Term(term => term.Field(printEntry => printEntry.GroupId).Value(groupId)))
                      .Size(1))
                  .ConfigureAwait(false)).Documents;
        }
    }
}
