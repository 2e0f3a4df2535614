/*
 * Keeps a security revision number and a configuration revision number as a series of timestamped
 * documents in an Elasticsearch index, where the newest document holds the current pair.
 * GetRevisionsAsync reads that newest document and seeds a first one when the search finds none,
 * and its overload lists the documents between two times. Each increment method takes the shared
 * revisionNumberLock, reads the latest pair, and writes a new document that raises one number by
 * one and carries the other over. It then raises an OPC UA event and sets the realtime value on
 * the revision node. The lock keeps callers sharing it from both reading the same latest number.
 */
using Elasticsearch.Net;
using Nest;
using Evritor.Reviewer.Common;
using Evritor.Reviewer.Common.EsMigration;
using Evritor.Reviewer.Data.ElasticSearch;
using Evritor.Reviewer.OpcUa.Interfaces;
using Evritor.Reviewer.Services.Interfaces;
using Evritor.Reviewer.Services.OpcUaModel.Nodes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NormeTra.UaBase;
using NormeTra.UaServer;

namespace Evritor.Reviewer.Services
{
    public class RevisionService : IRevisionService
    {
        private readonly IElasticClient _nestClient;
        private readonly IOpcUaService _opcUaService;

        public RevisionService(IElasticClient nestClient, IOpcUaService opcUaService)
        {
            _nestClient = nestClient;
            _opcUaService = opcUaService;
        }
        public async Task<SecurityAddonRevisions> GetRevisionsAsync()
        {
            SecurityAddonRevisions revisions = new SecurityAddonRevisions();

            // The DocType term filter keeps only revision documents, and sorting by TimeStamp
            // descending with size 1 returns just the newest one.
            var revs = await _nestClient.SearchAsync<SecurityAddonRevisions>(r =>
           r.Query(q => q.Term(t => t.DocType, ESExtensions.GetDocType<SecurityAddonRevisions>()))
          .Index(SecurityAddonOptions.Index).Sort(x => x.Descending(y => y.TimeStamp)).Size(1)
          ).ConfigureAwait(false);

            if (revs.IsValid && revs.Hits.Count > 0)
            {
                // With the descending sort, the first hit is the current revision pair.
                revisions = revs.Hits.FirstOrDefault().Source;
            }
            else if (revs.IsValid || revs.ApiCall?.HttpStatusCode is 400 or 404)
            {
                // An empty index, a missing one (404) or one with no "@timestamp" to sort on (400)
                // seeds both numbers from random values in 0..999998, zero-padded to six digits,
                // and stores them so later calls read them back. Any other failed search stores
                // nothing and returns revisions without numbers.
                var rnd = new Random();
                revisions.SecurityRevisionNumber = rnd.Next(999999).ToString("D6");
                revisions.ConfigRevisionNumber = rnd.Next(999999).ToString("D6");
                revisions.TimeStamp = DateTime.UtcNow;
                // Refresh.True makes the seeded document searchable at once, so the next read
                // finds it instead of seeding again.
                var indexResponse = await _nestClient.IndexAsync(revisions,
                                      r => r.Index(SecurityAddonOptions.Index).
                                      Refresh(Refresh.True)
                                  ).ConfigureAwait(false);
            }

            return revisions;
        }
        public async Task<List<SecurityAddonRevisions>> GetRevisionsAsync(DateTime start, DateTime end)
        {
            List<SecurityAddonRevisions> revisions = new List<SecurityAddonRevisions>();

            var revs = await _nestClient.SearchAsync<SecurityAddonRevisions>(r =>
           r.Index(SecurityAddonOptions.Index)
              .Query(q => q.Term(t => t.DocType, ESExtensions.GetDocType<SecurityAddonRevisions>()) & q
                      .DateRange(d => d
                      .Field("@timestamp")
                      .LessThanOrEquals((DateMath)end))
                      &
                      q.DateRange(d => d
                      .Field("@timestamp")
                      .GreaterThanOrEquals((DateMath)start)))
              .Sort(x => x.Descending(y => y.TimeStamp)).Size(ElasticOptions.DefaultQuerySize)
          ).ConfigureAwait(false);

            if (revs.IsValid && revs.Hits.Count > 0)
            {
                revisions = revs.Documents.ToList();
            }

            return revisions;
        }

        public async Task<string> IncrementSecurityRevisionAsync()
        {
            await AppConstants.revisionNumberLock.WaitAsync().ConfigureAwait(false);
            try
            {
                var latestRevision = await GetRevisionsAsync().ConfigureAwait(false);
                // If the number cannot be parsed, for example when a failed search left it unset,
                // nothing is written and an empty string is returned. A stored "000041" parses to
                // 41 and becomes "42", since ToString() here adds no padding.
                if (Int32.TryParse(latestRevision.SecurityRevisionNumber, out int latestNumber))
                {
                    SecurityAddonRevisions newRevision = new SecurityAddonRevisions();
                    newRevision.SecurityRevisionNumber = (latestNumber + 1).ToString();
                    // The configuration number is copied unchanged, so the new document still
                    // holds the full current pair.
                    newRevision.ConfigRevisionNumber = latestRevision.ConfigRevisionNumber;
                    newRevision.TimeStamp = DateTime.UtcNow;

                    // Refresh.True lets the next increment's GetRevisionsAsync see this document
                    // as the newest.
                    var indexResponse = await _nestClient.IndexAsync(newRevision,
                                      r => r.Index(SecurityAddonOptions.Index).
                                      Refresh(Refresh.True)
                                  ).ConfigureAwait(false);

                    // When the write fails, no event is raised and the realtime value is left
                    // alone, so OPC UA clients keep the old number.
                    if (!indexResponse.IsValid)
                    {
                        return string.Empty;
                    }

                    // The event carries the old and new numbers as Was and Is.
                    _opcUaService.RaiseEvent<RevisionNode>("Revision", "SecurityRevision", $"Revision number was changed.", new WasIs { Was = latestRevision.SecurityRevisionNumber, Is = newRevision.SecurityRevisionNumber }, EventSeverity.Medium);

                    // The event goes out before the realtime value is set.
                    _opcUaService.SetRealtimeValue<RevisionNode>("Revision", "SecurityRevision", new Variant(newRevision.SecurityRevisionNumber));

                    return newRevision.SecurityRevisionNumber;
                }
            }
            finally
            {
                // Runs on every path, including returns and exceptions, so the lock is never left
                // held.
                AppConstants.revisionNumberLock.Release();
            }

            return string.Empty;
        }
        public async Task<string> IncrementConfigurationRevisionAsync()
        {
            await AppConstants.revisionNumberLock.WaitAsync().ConfigureAwait(false);
            try
            {
                var latestRevision = await GetRevisionsAsync().ConfigureAwait(false);
                // Same sequence as the security increment, applied to the configuration number,
                // with the security number carried over.
                if (Int32.TryParse(latestRevision.ConfigRevisionNumber, out int latestNumber))
                {
                    SecurityAddonRevisions newRevision = new SecurityAddonRevisions();
                    newRevision.ConfigRevisionNumber = (latestNumber + 1).ToString();
                    newRevision.SecurityRevisionNumber = latestRevision.SecurityRevisionNumber;
                    newRevision.TimeStamp = DateTime.UtcNow;

                    var indexResponse = await _nestClient.IndexAsync(newRevision,
                                      r => r.Index(SecurityAddonOptions.Index).
                                      Refresh(Refresh.True)
                                  ).ConfigureAwait(false);

                    if (!indexResponse.IsValid)
                    {
                        return string.Empty;
                    }

                    _opcUaService.RaiseEvent<RevisionNode>("Revision", "ConfigurationRevision", $"Revision number was changed.", new WasIs { Was = latestRevision.ConfigRevisionNumber, Is = newRevision.ConfigRevisionNumber }, EventSeverity.Medium);
                    _opcUaService.SetRealtimeValue<RevisionNode>("Revision", "ConfigurationRevision", new Variant(newRevision.ConfigRevisionNumber));

                    return newRevision.ConfigRevisionNumber;
                }
                // An unparsable configuration number writes nothing and returns an empty string.
                // The lock is still released by the finally block.
                return string.Empty;
            }
            finally
            {
                AppConstants.revisionNumberLock.Release();

            }

        }

    }
}
