/*
 * Stores site documents in the configured Elasticsearch index and keeps users' site lists in step
 * with them. SetAsync indexes a site. DelAsync deletes a site, then removes its id from each user
 * in the user store that lists it. Sites reads sites back by document type. Writes refresh the
 * index at once, and any invalid response is raised as an exception that wraps the client's
 * original one.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Elasticsearch.Net;
using Evritor.Reviewer.Common.EsMigration;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.Options;
using Nest;

namespace AspNetCore.Identity.ElasticSearch
{
    public class ElasticSiteStore<TUser, TRole> : ElasticBaseStore<TUser, TRole>
        where TUser : ElasticUser
        where TRole : ElasticRole
    {
        /// <summary>
        /// Used only by DelAsync, to find and rewrite users that still reference a deleted site.
        /// </summary>
        private readonly ElasticUserStore<TUser, TRole> _userStore;

        public ElasticSiteStore() : base(null, (ElasticOptions)null)
        {
        }

        /// <summary>
        /// Constructs a new instance of <see cref="ElasticSiteStore{TUser, TRole}"/>.
        /// </summary>
        public ElasticSiteStore(IElasticClient nestClient,
            IOptions<ElasticOptions> options, ElasticUserStore<TUser,TRole> userStore)
            : base(nestClient, options)
        {
            _userStore = userStore;
        }

        /// <summary>
        /// Constructs a new instance of <see cref="ElasticSiteStore{TUser, TRole}"/>.
        /// </summary>
        public ElasticSiteStore(IElasticClient nestClient,
            ElasticOptions options, ElasticUserStore<TUser,TRole> userStore)
            : base(nestClient, options)
        {
            _userStore = userStore;
        }

        /// <summary>
        /// Create or update a site.
        /// </summary>
        /// <param name="site">The site to create.</param>
        public async Task<bool> SetAsync(ElasticUserSite site)
        {
            if (site == null)
            {
                throw new ArgumentNullException(nameof(site));
            }

            // Refresh.True makes the indexed site visible to the next search, so Sites returns it
            // straight away.
            var response = await NestClient.IndexAsync(site,
                r => r.Index(Options.Index).Refresh(Refresh.True))
                .ConfigureAwait(false);

            if (!response.IsValid)
            {
                throw new Exception($"ElasticSearch Error in {GetMethodName("SetAsync")}", response.OriginalException);
            }

            return true;
        }

        /// <summary>
        /// Delete a site.
        /// </summary>
        /// <param name="site">The site to Delete.</param>
        public async Task<bool> DelAsync(ElasticUserSite site)
        {
            if (site == null)
            {
                throw new ArgumentNullException(nameof(site));
            }

            var response = await NestClient.DeleteAsync<ElasticUserSite>(site,
                r => r.Index(Options.Index).Refresh(Refresh.True))
                .ConfigureAwait(false);

            if (!response.IsValid)
            {
                throw new Exception($"ElasticSearch Error in {GetMethodName("DelAsync")}", response.OriginalException);
            }

            // Users are cleaned only after the delete succeeds, so a failed delete leaves user
            // site lists untouched.
            var allUsers = _userStore.Users;
            // Matches by Id alone: a user with two entries for the same site loses both, and users
            // whose Sites is null are skipped.
            foreach (var user in allUsers.Where(x => x.Sites != null && x.Sites.Any(y => y.Id == site.Id)))
            {
                 user.Sites.RemoveAll(x => x.Id == site.Id);
                 // Each user is saved separately. If one update throws, users before it are
                 // already changed and the rest are not.
                 await _userStore.UpdateAsync(user).ConfigureAwait(false);
            }

            return true;
        }

        /// <summary>
        /// Returns an IQueryable of sites
        /// </summary>
        public IQueryable<ElasticUserSite> Sites
        {
            get
            {
                // Returns at most ElasticOptions.DefaultQuerySize hits, selected by an exact match
                // of the DocType keyword sub-field against ElasticOptions.Sites.
                var response = NestClient.Search<ElasticUserSite>(s =>
             s.MatchAll()
             .Index(Options.Index).Take(ElasticOptions.DefaultQuerySize)
            .Query(q => q.Term(t => t.DocType.Suffix("keyword"), ElasticOptions.Sites)));

                if (!response.IsValid)
                {
                    throw new Exception($"ElasticSearch Error in {GetMethodName("Sites")}", response.OriginalException);
                }
                // The hits are wrapped in memory, so further LINQ on the result runs locally and
                // does not query Elasticsearch.
                return response.Hits.Select(h => h.Source).AsQueryable();
            }
        }
    }
}
