/*
 * Stores user role groups as documents in the configured Elasticsearch index and reads them back.
 * SetAsync and RemoveAsync write or delete one group with an immediate refresh, so a following
 * Groups read already sees the change. Groups runs a synchronous search for documents whose doc
 * type is the groups marker, then adjusts each hit in memory before returning them as a queryable
 * list. Any invalid Elasticsearch response is raised as an exception that carries the client's
 * original exception.
 */
using Elasticsearch.Net;
using Evritor.Reviewer.Common.EsMigration;
using Microsoft.Extensions.Options;
using Nest;
using System;
using System.Linq;
using System.Threading.Tasks;
using Evritor.Reviewer.Common;
using System.Collections.Generic;

#pragma warning disable CS1591

namespace AspNetCore.Identity.ElasticSearch
{
    public class ElasticRoleGroupStore<TUser, TRole> :
        ElasticBaseStore<TUser, TRole> where TUser : ElasticUser where TRole : ElasticRole
    {
        public ElasticRoleGroupStore(IElasticClient nestClient, IOptions<ElasticOptions> options) : base(
            nestClient, options)
        {

        }
        public ElasticRoleGroupStore(IElasticClient nestClient, ElasticOptions options) : base(
            nestClient, options)
        {

        }

        public async Task<bool> SetAsync(ElasticUserRoleGroup roleGroup)
        {

            if (roleGroup == null) throw new ArgumentNullException(nameof(roleGroup));

            // Refresh.True makes the written group searchable before the call returns, so Groups
            // can read it straight away.
            var response = await NestClient.IndexAsync(roleGroup, r => r.Index(Options.Index).Refresh(Refresh.True))
                .ConfigureAwait(false);

            if (!response.IsValid)
                throw new Exception($"ElasticSearch Error in {GetMethodName(nameof(SetAsync))}",
                      response.OriginalException);

            return true;

        }


        public async Task<bool> RemoveAsync(ElasticUserRoleGroup roleGroup)
        {

            if (roleGroup == null) throw new ArgumentNullException(nameof(roleGroup));

            // The cast turns the group into the document path that tells the client which document
            // to delete.
            var response = await NestClient.DeleteAsync((DocumentPath<ElasticUserRoleGroup>)roleGroup, r => r.Index(Options.Index).Refresh(Refresh.True))
               
                .ConfigureAwait(false);

            if (!response.IsValid)
                throw new Exception($"ElasticSearch Error in {GetMethodName(nameof(RemoveAsync))}",
                      response.OriginalException);

            return true;

        }

        public IQueryable<ElasticUserRoleGroup> Groups
        {
            get
            {

                // At most ElasticOptions.DefaultQuerySize hits are returned, so groups beyond that
                // count are absent from the result. The term query compares the exact keyword
                // subfield of DocType with the groups marker.
                var querySearch = NestClient.Search<ElasticUserRoleGroup>(s => s.MatchAll()
                    .Index(Indices.Index(Options.Index)).Take(ElasticOptions.DefaultQuerySize).Query(q => q.Term(t => t.DocType.Suffix("keyword"), ElasticOptions.Groups))
                );

                if (!querySearch.IsValid)
                    throw new Exception($"ElasticSearch Error in {GetMethodName(nameof(Groups))}",
                          querySearch.OriginalException);

                var items = querySearch.Hits.Select(h => h.Source);
                var retList = new List<ElasticUserRoleGroup>();
                foreach (var item in items)
                {
                    // One-time update for properties that did not exist in the initial version of groups in ES
                    var group = item;
                    // BuiltIn is recomputed on every read by matching the group name against the
                    // default built-in names, whatever value was stored. The change stays in
                    // memory unless the group is saved again with SetAsync.
                    group.BuiltIn = DefaultSecurityPolicy.DefaultBuiltInUserTypes.Any(x => x == item.Name);

                    if (item.Roles != null)
                    {
                        var roleList = item.Roles.Distinct().ToList();

                        // This moves canannotatefail to sit right after canrelease. For example,
                        // [canrelease, x, canannotatefail] loses index 2 and becomes [canrelease,
                        // x]. canrelease is then found at 0, so the capability is inserted at 1,
                        // giving [canrelease, canannotatefail, x].
                        var capabilityIndex = roleList.FindIndex(r => r.Normalized == "canannotatefail");
                        if (capabilityIndex >= 0)
                        {
                            var capability = roleList[capabilityIndex];
                            roleList.RemoveAt(capabilityIndex);
                            // The release index is looked up after the removal, so the insert
                            // position matches the shortened list.
                            var releaseIndex = roleList.FindIndex(r => r.Normalized == "canrelease");
                            // If canrelease is absent, FindIndex returns -1 and the capability is
                            // inserted at the front.
                            roleList.Insert(releaseIndex + 1, capability);
                        }

                        group.Roles = roleList;
                    }
                    retList.Add(group);
                }

                return retList.AsQueryable();

            }
        }
    }
}
