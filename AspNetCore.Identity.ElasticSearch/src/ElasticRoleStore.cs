using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using Elasticsearch.Net;
using Evritor.Reviewer.Common.EsMigration;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.Options;
using Nest;

namespace AspNetCore.Identity.ElasticSearch
{
    /// <summary>
    /// Identity role store over the shared identity index, where roles (the permissions groups are
    /// made of) are the documents of kind "roles", each with its claims.
    /// </summary>
    /// <typeparam name="TUser">User Class Type</typeparam>
    /// <typeparam name="TRole">Role Class Type</typeparam>
    public class ElasticRoleStore<TUser, TRole> : ElasticBaseStore<TUser, TRole>,
        IQueryableRoleStore<TRole>,
        IRoleClaimStore<TRole>
        where TUser : ElasticUser
        where TRole : ElasticRole
    {
        /// <summary>
        /// Held once for each TRole type. Every query filters on it because roles share the index
        /// with other kinds of documents.
        /// </summary>
        private static readonly string RoleDocType = ESExtensions.GetDocType<TRole>();

        /// <summary>
        /// Constructs a new instance of <see cref="ElasticRoleStore{TUser, TRole}"/>.
        /// </summary>
        public ElasticRoleStore(IElasticClient nestClient, IOptions<ElasticOptions> options)
            : base(nestClient, options)
        {
        }

        /// <summary>
        /// Constructs a new instance of <see cref="ElasticRoleStore{TUser, TRole}"/>.
        /// </summary>
        public ElasticRoleStore(IElasticClient nestClient, ElasticOptions options)
            : base(nestClient, options)
        {
        }

        /// <summary>
        /// All roles, read in one request of at most DefaultQuerySize hits; queries on the result
        /// run in memory.
        /// </summary>
        public IQueryable<TRole> Roles
        {
            get
            {
                // The term query runs on the keyword subfield, so the doc type must match exactly.
                // Roles beyond DefaultQuerySize are never returned, so FindByNameAsync cannot find
                // them.
                var response = NestClient.Search<TRole>(s => s
                    .Index(Options.Index)
                    .Query(q => q.Term(t => t.DocType.Suffix("keyword"), RoleDocType))
                    .Take(ElasticOptions.DefaultQuerySize));

                if (!response.IsValid)
                {
                    throw new Exception($"ElasticSearch Error in {GetMethodName(nameof(Roles))}", response.OriginalException);
                }

                // Every read of Roles sends a new request. The queryable wraps the list already
                // loaded, so LINQ on it runs in memory.
                return response.Hits.Select(h => h.Source).AsQueryable();
            }
        }

        public async Task<IdentityResult> CreateAsync(TRole role, CancellationToken cancellationToken = default)
        {
            await IndexRoleAsync(role, nameof(CreateAsync), cancellationToken).ConfigureAwait(false);
            return IdentityResult.Success;
        }

        public async Task<IdentityResult> UpdateAsync(TRole role, CancellationToken cancellationToken = default)
        {
            await IndexRoleAsync(role, nameof(UpdateAsync), cancellationToken).ConfigureAwait(false);
            return IdentityResult.Success;
        }

        public async Task<IdentityResult> DeleteAsync(TRole role, CancellationToken cancellationToken = default)
        {
            if (role == null)
            {
                throw new ArgumentNullException(nameof(role));
            }

            // Refresh.True makes the removal visible to the next search. NotFound counts as
            // success, so deleting a role twice, or one never stored, still succeeds.
            var response = await NestClient.DeleteAsync<TRole>(role.Id,
                r => r.Index(Options.Index).Refresh(Refresh.True), cancellationToken).ConfigureAwait(false);

            if (!response.IsValid && response.Result != Result.NotFound)
            {
                throw new Exception($"ElasticSearch Error in {GetMethodName(nameof(DeleteAsync))}", response.OriginalException);
            }

            return IdentityResult.Success;
        }

        public Task<string> GetRoleIdAsync(TRole role, CancellationToken cancellationToken = default)
        {
            return Task.FromResult(NotNull(role).Id);
        }

        public Task<string> GetRoleNameAsync(TRole role, CancellationToken cancellationToken = default)
        {
            return Task.FromResult(NotNull(role).Name);
        }

        /// <summary>
        /// Setting the name also sets Normalized to its slug.
        /// </summary>
        public Task SetRoleNameAsync(TRole role, string roleName, CancellationToken cancellationToken = default)
        {
            NotNull(role).Name = roleName;
            return Task.CompletedTask;
        }

        public Task<string> GetNormalizedRoleNameAsync(TRole role, CancellationToken cancellationToken = default)
        {
            return Task.FromResult(NotNull(role).Normalized);
        }

        public Task SetNormalizedRoleNameAsync(TRole role, string normalizedName, CancellationToken cancellationToken = default)
        {
            // Normalized holds the slug, and FindByNameAsync compares slugs, so both sides must
            // pass through GenerateSlug. A null name leaves Normalized null.
            NotNull(role).Normalized = normalizedName?.GenerateSlug();
            return Task.CompletedTask;
        }

        public async Task<TRole> FindByIdAsync(string roleId, CancellationToken cancellationToken = default)
        {
            if (string.IsNullOrEmpty(roleId))
            {
                return null;
            }

            var response = await NestClient.SearchAsync<TRole>(s => s
                .Index(Options.Index)
                .Query(q => q.Term(t => t.DocType.Suffix("keyword"), RoleDocType) && q.Ids(i => i.Values(roleId)))
                .Take(1), cancellationToken).ConfigureAwait(false);

            if (!response.IsValid)
            {
                throw new Exception($"ElasticSearch Error in {GetMethodName(nameof(FindByIdAsync))}", response.OriginalException);
            }

            return response.Documents.FirstOrDefault();
        }

        /// <summary>
        /// The role whose Normalized is the slug of the given name, whatever its case.
        /// </summary>
        public Task<TRole> FindByNameAsync(string normalizedRoleName, CancellationToken cancellationToken = default)
        {
            if (string.IsNullOrEmpty(normalizedRoleName))
            {
                return Task.FromResult<TRole>(null);
            }

            // The input is slugged again, so a plain name and its slug find the same role. Each
            // call loads all roles and scans them.
            var slug = normalizedRoleName.GenerateSlug();
            return Task.FromResult(Roles.AsEnumerable().FirstOrDefault(r => r.Normalized == slug));
        }

        public Task<IList<Claim>> GetClaimsAsync(TRole role, CancellationToken cancellationToken = default)
        {
            // A role without a claim list gives an empty list. The list returned is new, so
            // changing it does not change the role.
            IList<Claim> claims = (NotNull(role).Claims ?? new List<ElasticClaim>()).Select(c => c.AsClaim()).ToList();
            return Task.FromResult(claims);
        }

        /// <summary>
        /// A claim the role already holds (same type and value) is not added twice. RoleManager
        /// saves the role afterwards.
        /// </summary>
        public Task AddClaimAsync(TRole role, Claim claim, CancellationToken cancellationToken = default)
        {
            NotNull(role).Claims ??= new List<ElasticClaim>();
            if (claim == null)
            {
                throw new ArgumentNullException(nameof(claim));
            }

            if (!role.Claims.Any(c => c.Equals(claim)))
            {
                role.Claims.Add(new ElasticClaim(claim));
            }
            return Task.CompletedTask;
        }

        public Task RemoveClaimAsync(TRole role, Claim claim, CancellationToken cancellationToken = default)
        {
            // Every matching claim is removed. A role with no list is left unchanged. Nothing is
            // stored until the role is updated.
            NotNull(role).Claims?.RemoveAll(c => c.Equals(claim));
            return Task.CompletedTask;
        }

        private async Task IndexRoleAsync(TRole role, string methodName, CancellationToken cancellationToken = default)
        {
            if (role == null)
            {
                throw new ArgumentNullException(nameof(role));
            }

            // The whole role is written under its Id. Create and Update both come here, so
            // creating with an existing Id replaces that document.
            var response = await NestClient.IndexAsync(role,
                r => r.Index(Options.Index).Refresh(Refresh.True), cancellationToken).ConfigureAwait(false);

            if (!response.IsValid)
            {
                throw new Exception($"ElasticSearch Error in {GetMethodName(methodName)}", response.OriginalException);
            }
        }

        /// <summary>
        /// Returns the role so that calls can chain, as in NotNull(role).Id.
        /// </summary>
        private static TRole NotNull(TRole role)
        {
            return role ?? throw new ArgumentNullException(nameof(role));
        }

        public void Dispose()
        {
        }
    }
}
