using System;
using System.Collections.Generic;
using System.Linq;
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
    /// Identity user store over the shared identity index, where users are the documents of kind
    /// "users". Names, e-mail addresses and logins are matched on the loaded users, because user
    /// names and e-mail addresses are kept encrypted. A user's roles are the roles of its groups, as
    /// the group documents hold them now, less the roles listed in OffRolesId, plus the roles given
    /// to the user alone ("user_roles" documents).
    /// </summary>
    /// <typeparam name="TUser">User Class Type</typeparam>
    /// <typeparam name="TRole">Role Class Type</typeparam>
    public class ElasticUserStore<TUser, TRole> : ElasticBaseStore<TUser, TRole>,
        IQueryableUserStore<TUser>,
        IUserPasswordStore<TUser>,
        IUserSecurityStampStore<TUser>,
        IUserEmailStore<TUser>,
        IUserLockoutStore<TUser>,
        IUserRoleStore<TUser>,
        IUserLoginStore<TUser>
        where TUser : ElasticUser
        where TRole : ElasticRole
    {
        private static readonly string UserDocType = ESExtensions.GetDocType<TUser>();
        private static readonly string RoleDocType = ESExtensions.GetDocType<TRole>();
        private static readonly string UserRoleDocType = ESExtensions.GetDocType<ElasticUserRole>();

        /// <summary>
        /// Constructs a new instance of <see cref="ElasticUserStore{TUser, TRole}"/>.
        /// </summary>
        public ElasticUserStore(IElasticClient nestClient, IOptions<ElasticOptions> options)
            : base(nestClient, options)
        {
        }

        /// <summary>
        /// Constructs a new instance of <see cref="ElasticUserStore{TUser, TRole}"/>.
        /// </summary>
        public ElasticUserStore(IElasticClient nestClient, ElasticOptions options)
            : base(nestClient, options)
        {
        }

        #region Users

        /// <summary>
        /// All users, deleted and retired ones included, read in one request of at most
        /// DefaultQuerySize hits; queries on the result run in memory.
        /// </summary>
        public IQueryable<TUser> Users
        {
            get
            {
                // Users beyond DefaultQuerySize are never read, so name, e-mail and login lookups
                // and GetUsersInRoleAsync cannot see them.
                var response = NestClient.Search<TUser>(s => s
                    .Index(Options.Index)
                    .Query(q => q.Term(t => t.DocType.Suffix("keyword"), UserDocType))
                    .Take(ElasticOptions.DefaultQuerySize));

                if (!response.IsValid)
                {
                    throw new Exception($"ElasticSearch Error in {GetMethodName(nameof(Users))}", response.OriginalException);
                }

                // Every read of Users sends a new request. The result is an in-memory list.
                return response.Hits.Select(h => h.Source).AsQueryable();
            }
        }

        public async Task<IdentityResult> CreateAsync(TUser user, CancellationToken cancellationToken = default)
        {
            await IndexUserAsync(user, nameof(CreateAsync), cancellationToken).ConfigureAwait(false);
            return IdentityResult.Success;
        }

        /// <summary>
        /// Writes the whole user over the stored document with the same Id.
        /// </summary>
        public async Task<IdentityResult> UpdateAsync(TUser user, CancellationToken cancellationToken = default)
        {
            await IndexUserAsync(user, nameof(UpdateAsync), cancellationToken).ConfigureAwait(false);
            return IdentityResult.Success;
        }

        /// <summary>
        /// Removes the user's document and the roles given to it alone. Callers that keep the user
        /// mark it Deleted and update it instead.
        /// </summary>
        public async Task<IdentityResult> DeleteAsync(TUser user, CancellationToken cancellationToken = default)
        {
            if (user == null)
            {
                throw new ArgumentNullException(nameof(user));
            }

            var response = await NestClient.DeleteAsync<TUser>(user.Id,
                r => r.Index(Options.Index).Refresh(Refresh.True), cancellationToken).ConfigureAwait(false);

            if (!response.IsValid && response.Result != Result.NotFound)
            {
                throw new Exception($"ElasticSearch Error in {GetMethodName(nameof(DeleteAsync))}", response.OriginalException);
            }

            // The user document goes first and its user_roles follow. If one of those deletions
            // throws, the user is already gone. Calling again still completes, because both steps
            // treat NotFound as success.
            foreach (var userRole in await GetUserRoleRecordsAsync(user, cancellationToken).ConfigureAwait(false))
            {
                await DeleteUserRoleAsync(userRole, cancellationToken).ConfigureAwait(false);
            }

            return IdentityResult.Success;
        }

        public async Task<TUser> FindByIdAsync(string userId, CancellationToken cancellationToken = default)
        {
            if (string.IsNullOrEmpty(userId))
            {
                return null;
            }

            // Both clauses must match, so the id of a role or group document yields null.
            var response = await NestClient.SearchAsync<TUser>(s => s
                .Index(Options.Index)
                .Query(q => q.Term(t => t.DocType.Suffix("keyword"), UserDocType) && q.Ids(i => i.Values(userId)))
                .Take(1), cancellationToken).ConfigureAwait(false);

            if (!response.IsValid)
            {
                throw new Exception($"ElasticSearch Error in {GetMethodName(nameof(FindByIdAsync))}", response.OriginalException);
            }

            return response.Documents.FirstOrDefault();
        }

        /// <summary>
        /// The user whose name has the same slug as the given name, whatever its case.
        /// </summary>
        public Task<TUser> FindByNameAsync(string normalizedUserName, CancellationToken cancellationToken = default)
        {
            if (string.IsNullOrEmpty(normalizedUserName))
            {
                return Task.FromResult<TUser>(null);
            }

            var slug = normalizedUserName.GenerateSlug();
            // Every user's name is slugged on each call, and users without a name are skipped.
            // Cost grows with the number of users loaded.
            return Task.FromResult(Users.AsEnumerable().FirstOrDefault(u => u.UserName != null && u.UserName.GenerateSlug() == slug));
        }

        public Task<string> GetUserIdAsync(TUser user, CancellationToken cancellationToken = default)
        {
            return Task.FromResult(NotNull(user).Id);
        }

        public Task<string> GetUserNameAsync(TUser user, CancellationToken cancellationToken = default)
        {
            return Task.FromResult(NotNull(user).UserName);
        }

        public Task SetUserNameAsync(TUser user, string userName, CancellationToken cancellationToken = default)
        {
            NotNull(user).UserName = userName;
            return Task.CompletedTask;
        }

        public Task<string> GetNormalizedUserNameAsync(TUser user, CancellationToken cancellationToken = default)
        {
            return Task.FromResult(NotNull(user).Normalized);
        }

        /// <summary>
        /// Normalized always holds the slug, as reading UserName sets it.
        /// </summary>
        public Task SetNormalizedUserNameAsync(TUser user, string normalizedName, CancellationToken cancellationToken = default)
        {
            // FindByNameAsync compares slugs, so the stored value must be the slug. Null stays
            // null.
            NotNull(user).Normalized = normalizedName?.GenerateSlug();
            return Task.CompletedTask;
        }

        #endregion

        #region Password and security stamp

        public Task SetPasswordHashAsync(TUser user, string passwordHash, CancellationToken cancellationToken = default)
        {
            NotNull(user).PasswordHash = passwordHash;
            return Task.CompletedTask;
        }

        public Task<string> GetPasswordHashAsync(TUser user, CancellationToken cancellationToken = default)
        {
            return Task.FromResult(NotNull(user).PasswordHash);
        }

        public Task<bool> HasPasswordAsync(TUser user, CancellationToken cancellationToken = default)
        {
            // Only a null hash means no password. An empty string counts as one.
            return Task.FromResult(NotNull(user).PasswordHash != null);
        }

        public Task SetSecurityStampAsync(TUser user, string stamp, CancellationToken cancellationToken = default)
        {
            NotNull(user).SecurityStamp = stamp;
            return Task.CompletedTask;
        }

        public Task<string> GetSecurityStampAsync(TUser user, CancellationToken cancellationToken = default)
        {
            return Task.FromResult(NotNull(user).SecurityStamp);
        }

        #endregion

        #region Email

        /// <summary>
        /// A new address replaces the value of the user's Email and keeps its report setting; no
        /// address removes Email.
        /// </summary>
        public Task SetEmailAsync(TUser user, string email, CancellationToken cancellationToken = default)
        {
            NotNull(user);
            if (string.IsNullOrEmpty(email))
            {
                user.Email = null;
            }
            else if (user.Email == null)
            {
                user.Email = new ElasticConfirmation(email);
            }
            else
            {
                // The existing object is kept, so only the address changes.
                // UserManager.SetEmailAsync then calls SetEmailConfirmedAsync(false).
                user.Email.Value = email;
            }
            return Task.CompletedTask;
        }

        public Task<string> GetEmailAsync(TUser user, CancellationToken cancellationToken = default)
        {
            return Task.FromResult(NotNull(user).Email?.Value);
        }

        public Task<bool> GetEmailConfirmedAsync(TUser user, CancellationToken cancellationToken = default)
        {
            return Task.FromResult(NotNull(user).Email?.Confirmed ?? false);
        }

        /// <summary>
        /// Confirming records the time in ConfirmedOn; a user without an address has nothing to
        /// confirm.
        /// </summary>
        public Task SetEmailConfirmedAsync(TUser user, bool confirmed, CancellationToken cancellationToken = default)
        {
            var email = NotNull(user).Email;
            if (email != null)
            {
                email.Confirmed = confirmed;
                // The time is the local clock with its offset. Unconfirming clears it.
                email.ConfirmedOn = confirmed ? DateTimeOffset.Now : (DateTimeOffset?)null;
            }
            return Task.CompletedTask;
        }

        public Task<TUser> FindByEmailAsync(string normalizedEmail, CancellationToken cancellationToken = default)
        {
            if (string.IsNullOrEmpty(normalizedEmail))
            {
                return Task.FromResult<TUser>(null);
            }

            var email = normalizedEmail.ToLowerInvariant();
            return Task.FromResult(Users.AsEnumerable().FirstOrDefault(u => !string.IsNullOrEmpty(u.Email?.Value) && u.Email.Normalized == email));
        }

        public Task<string> GetNormalizedEmailAsync(TUser user, CancellationToken cancellationToken = default)
        {
            var email = NotNull(user).Email;
            // An empty address reports as null rather than its Normalized value.
            return Task.FromResult(string.IsNullOrEmpty(email?.Value) ? null : email.Normalized);
        }

        /// <summary>
        /// The normalized address is always worked out from the address itself.
        /// </summary>
        public Task SetNormalizedEmailAsync(TUser user, string normalizedEmail, CancellationToken cancellationToken = default)
        {
            // The argument is ignored, so nothing a caller passes here is stored.
            return Task.CompletedTask;
        }

        #endregion

        #region Lockout

        public Task<DateTimeOffset?> GetLockoutEndDateAsync(TUser user, CancellationToken cancellationToken = default)
        {
            return Task.FromResult(NotNull(user).LockoutEndDate);
        }

        public Task SetLockoutEndDateAsync(TUser user, DateTimeOffset? lockoutEnd, CancellationToken cancellationToken = default)
        {
            NotNull(user).LockoutEndDate = lockoutEnd;
            return Task.CompletedTask;
        }

        public Task<int> IncrementAccessFailedCountAsync(TUser user, CancellationToken cancellationToken = default)
        {
            // Only the in-memory user changes, and the new count is returned (2 becomes 3). It is
            // kept only when the user is updated.
            return Task.FromResult(++NotNull(user).AccessFailedCount);
        }

        public Task ResetAccessFailedCountAsync(TUser user, CancellationToken cancellationToken = default)
        {
            NotNull(user).AccessFailedCount = 0;
            return Task.CompletedTask;
        }

        public Task<int> GetAccessFailedCountAsync(TUser user, CancellationToken cancellationToken = default)
        {
            return Task.FromResult(NotNull(user).AccessFailedCount);
        }

        public Task<bool> GetLockoutEnabledAsync(TUser user, CancellationToken cancellationToken = default)
        {
            return Task.FromResult(NotNull(user).IsLockoutEnabled);
        }

        public Task SetLockoutEnabledAsync(TUser user, bool enabled, CancellationToken cancellationToken = default)
        {
            NotNull(user).IsLockoutEnabled = enabled;
            return Task.CompletedTask;
        }

        #endregion

        #region Roles

        /// <summary>
        /// A role of one of the user's groups is switched back on; any other role is given to the
        /// user alone. The role must exist.
        /// </summary>
        public async Task AddToRoleAsync(TUser user, string normalizedRoleName, CancellationToken cancellationToken = default)
        {
            NotNull(user);
            var slug = normalizedRoleName?.GenerateSlug();
            // All roles are loaded, up to DefaultQuerySize, and matched by slug. An unknown name,
            // or a null one, throws.
            var role = (await SearchAsync<TRole>(RoleDocType, nameof(AddToRoleAsync), cancellationToken).ConfigureAwait(false))
                .FirstOrDefault(r => r.Normalized == slug);
            if (role == null)
            {
                throw new InvalidOperationException($"Role {normalizedRoleName} does not exist.");
            }

            // This lives in the user document, so it takes effect only when the user is updated,
            // as UserManager.AddToRoleAsync does next.
            user.OffRolesId?.Remove(role.Id);

            var groupRoles = await GetGroupRolesAsync(user, cancellationToken).ConfigureAwait(false);
            var userRoles = await GetUserRoleRecordsAsync(user, cancellationToken).ConfigureAwait(false);
            // A user_role record is written only when no group and no existing record already
            // gives the slug, so records are never doubled. Unlike OffRolesId, it is stored at
            // once.
            if (!groupRoles.Any(r => r.Normalized == slug) && !userRoles.Any(r => r.NormalizedRoleName == slug))
            {
                var response = await NestClient.IndexAsync(new ElasticUserRole(slug, user.Id),
                    r => r.Index(Options.Index).Refresh(Refresh.True), cancellationToken).ConfigureAwait(false);
                if (!response.IsValid)
                {
                    throw new Exception($"ElasticSearch Error in {GetMethodName(nameof(AddToRoleAsync))}", response.OriginalException);
                }
            }
        }

        /// <summary>
        /// Takes back a role given to the user alone, and switches off the role where one of the
        /// user's groups grants it (its Id goes into OffRolesId).
        /// </summary>
        public async Task RemoveFromRoleAsync(TUser user, string normalizedRoleName, CancellationToken cancellationToken = default)
        {
            NotNull(user);
            var slug = normalizedRoleName?.GenerateSlug();

            // Both steps run. A role given alone and by a group is deleted as a record and also
            // switched off. The deletions are stored at once; OffRolesId waits for the user
            // update.
            foreach (var userRole in (await GetUserRoleRecordsAsync(user, cancellationToken).ConfigureAwait(false))
                         .Where(r => r.NormalizedRoleName == slug))
            {
                await DeleteUserRoleAsync(userRole, cancellationToken).ConfigureAwait(false);
            }

            foreach (var role in (await GetGroupRolesAsync(user, cancellationToken).ConfigureAwait(false))
                         .Where(r => r.Normalized == slug))
            {
                // The list is created on first use, and Contains keeps each Id in it once.
                user.OffRolesId ??= new List<string>();
                if (!user.OffRolesId.Contains(role.Id))
                {
                    user.OffRolesId.Add(role.Id);
                }
            }
        }

        /// <summary>
        /// The names of the user's roles. OnRolesId is set to their ids, so the user handed back to
        /// a caller shows which roles are on.
        /// </summary>
        public async Task<IList<string>> GetRolesAsync(TUser user, CancellationToken cancellationToken = default)
        {
            var roles = await GetUserRolesAsync(NotNull(user), cancellationToken).ConfigureAwait(false);
            // This changes the user passed in, although the method only reads.
            user.OnRolesId = roles.Select(r => r.Id).ToList();
            return roles.Select(r => r.Name).ToList();
        }

        public async Task<bool> IsInRoleAsync(TUser user, string normalizedRoleName, CancellationToken cancellationToken = default)
        {
            var slug = normalizedRoleName?.GenerateSlug();
            var roles = await GetUserRolesAsync(NotNull(user), cancellationToken).ConfigureAwait(false);
            return roles.Any(r => r.Normalized == slug);
        }

        public async Task<IList<TUser>> GetUsersInRoleAsync(string normalizedRoleName, CancellationToken cancellationToken = default)
        {
            var result = new List<TUser>();
            // Each user costs a group search, a user_role search and, if it has user_roles, a role
            // search. So N users take up to 3N + 1 requests.
            foreach (var user in Users.ToList())
            {
                if (await IsInRoleAsync(user, normalizedRoleName, cancellationToken).ConfigureAwait(false))
                {
                    result.Add(user);
                }
            }
            return result;
        }

        private async Task<List<ElasticRole>> GetUserRolesAsync(TUser user, CancellationToken cancellationToken = default)
        {
            // Group roles come first, so when a group and a user_role give the same slug, the
            // group's copy is kept. For example, group role "admin" (id r1) plus a user_role
            // "admin" gives one entry, r1.
            var roles = await GetGroupRolesAsync(user, cancellationToken).ConfigureAwait(false);

            var userRoles = await GetUserRoleRecordsAsync(user, cancellationToken).ConfigureAwait(false);
            // The full role search runs only when the user has roles given to it alone.
            if (userRoles.Count > 0)
            {
                var allRoles = await SearchAsync<TRole>(RoleDocType, nameof(GetRolesAsync), cancellationToken).ConfigureAwait(false);
                roles.AddRange(allRoles.Where(r => userRoles.Any(u => u.NormalizedRoleName == r.Normalized)));
            }

            // OffRolesId also hides a role given alone when its id is listed there.
            var off = user.OffRolesId ?? new List<string>();
            return roles
                .Where(r => !off.Contains(r.Id))
                .GroupBy(r => r.Normalized)
                .Select(g => g.First())
                .ToList();
        }

        /// <summary>
        /// The roles of the user's groups as the group documents hold them now; the copies of the
        /// groups kept in the user only name them.
        /// </summary>
        private async Task<List<ElasticRole>> GetGroupRolesAsync(TUser user, CancellationToken cancellationToken = default)
        {
            // A missing group list, or entries without an Id, mean no group roles and no request.
            var groupIds = user.Groups?.Where(g => g?.Id != null).Select(g => g.Id).ToList();
            if (groupIds == null || groupIds.Count == 0)
            {
                return new List<ElasticRole>();
            }

            var response = await NestClient.SearchAsync<ElasticUserRoleGroup>(s => s
                .Index(Options.Index)
                .Query(q => q.Term(t => t.DocType.Suffix("keyword"), ElasticOptions.Groups) && q.Ids(i => i.Values(groupIds)))
                .Take(ElasticOptions.DefaultQuerySize), cancellationToken).ConfigureAwait(false);

            if (!response.IsValid)
            {
                throw new Exception($"ElasticSearch Error in {GetMethodName(nameof(GetRolesAsync))}", response.OriginalException);
            }

            // Groups without roles are skipped. A role granted by two groups appears twice here,
            // and GetUserRolesAsync removes the duplicate.
            return response.Documents.Where(g => g.Roles != null).SelectMany(g => g.Roles).ToList();
        }

        private async Task<List<ElasticUserRole>> GetUserRoleRecordsAsync(TUser user, CancellationToken cancellationToken = default)
        {
            // Every user_role document is loaded, up to DefaultQuerySize, and filtered by UserId
            // in memory. Records beyond the cap are missed for every user.
            return (await SearchAsync<ElasticUserRole>(UserRoleDocType, nameof(GetRolesAsync), cancellationToken).ConfigureAwait(false))
                .Where(r => r.UserId == user.Id)
                .ToList();
        }

        private async Task DeleteUserRoleAsync(ElasticUserRole userRole, CancellationToken cancellationToken = default)
        {
            var response = await NestClient.DeleteAsync<ElasticUserRole>(userRole.Id,
                r => r.Index(Options.Index).Refresh(Refresh.True), cancellationToken).ConfigureAwait(false);
            // NotFound counts as success, so removing an already deleted record does not throw.
            if (!response.IsValid && response.Result != Result.NotFound)
            {
                throw new Exception($"ElasticSearch Error in {GetMethodName(nameof(RemoveFromRoleAsync))}", response.OriginalException);
            }
        }

        #endregion

        #region Logins

        public Task AddLoginAsync(TUser user, UserLoginInfo login, CancellationToken cancellationToken = default)
        {
            NotNull(user).Logins ??= new List<ElasticUserLogin>();
            if (!user.Logins.Any(x => x.Equals(login)))
            {
                user.Logins.Add(new ElasticUserLogin(login));
            }
            return Task.CompletedTask;
        }

        public Task RemoveLoginAsync(TUser user, string loginProvider, string providerKey, CancellationToken cancellationToken = default)
        {
            // Every login with this provider and key is removed. Nothing is stored until the user
            // is updated.
            NotNull(user).Logins?.RemoveAll(x => x.LoginProvider == loginProvider && x.ProviderKey == providerKey);
            return Task.CompletedTask;
        }

        public Task<IList<UserLoginInfo>> GetLoginsAsync(TUser user, CancellationToken cancellationToken = default)
        {
            IList<UserLoginInfo> logins = (NotNull(user).Logins ?? new List<ElasticUserLogin>())
                .Select(x => new UserLoginInfo(x.LoginProvider, x.ProviderKey, x.ProviderDisplayName))
                .ToList();
            return Task.FromResult(logins);
        }

        public Task<TUser> FindByLoginAsync(string loginProvider, string providerKey, CancellationToken cancellationToken = default)
        {
            // Users without logins are skipped. The match needs both provider and key.
            return Task.FromResult(Users.AsEnumerable().FirstOrDefault(u => u.Logins != null
                && u.Logins.Any(x => x.LoginProvider == loginProvider && x.ProviderKey == providerKey)));
        }

        #endregion

        /// <summary>
        /// Indexes the user with ForElastic set, so that only the encrypted forms of its name and
        /// addresses are meant for the document; Refresh makes it searchable at once.
        /// </summary>
        private async Task IndexUserAsync(TUser user, string methodName, CancellationToken cancellationToken = default)
        {
            if (user == null)
            {
                throw new ArgumentNullException(nameof(user));
            }

            IndexResponse response;
            // The finally block resets ForElastic even when IndexAsync throws, so the in-memory
            // user never stays in its document form.
            SetForElastic(user, true);
            try
            {
                response = await NestClient.IndexAsync(user,
                    r => r.Index(Options.Index).Refresh(Refresh.True), cancellationToken).ConfigureAwait(false);
            }
            finally
            {
                SetForElastic(user, false);
            }

            // Checked only after ForElastic is reset, so the user is restored before any error is
            // thrown.
            if (!response.IsValid)
            {
                throw new Exception($"ElasticSearch Error in {GetMethodName(methodName)}", response.OriginalException);
            }
        }

        private static void SetForElastic(TUser user, bool forElastic)
        {
            user.ForElastic = forElastic;
            // Email and PhoneNumber may be absent. Only the parts that exist are switched.
            if (user.Email != null)
            {
                user.Email.ForElastic = forElastic;
            }
            if (user.PhoneNumber != null)
            {
                user.PhoneNumber.ForElastic = forElastic;
            }
        }

        private async Task<List<T>> SearchAsync<T>(string docType, string methodName, CancellationToken cancellationToken = default)
            where T : BaseRecord
        {
            // Only the doc type filters. Documents beyond DefaultQuerySize are not returned.
            var response = await NestClient.SearchAsync<T>(s => s
                .Index(Options.Index)
                .Query(q => q.Term(t => t.DocType.Suffix("keyword"), docType))
                .Take(ElasticOptions.DefaultQuerySize), cancellationToken).ConfigureAwait(false);

            if (!response.IsValid)
            {
                throw new Exception($"ElasticSearch Error in {GetMethodName(methodName)}", response.OriginalException);
            }

            return response.Documents.ToList();
        }

        private static TUser NotNull(TUser user)
        {
            return user ?? throw new ArgumentNullException(nameof(user));
        }

        public void Dispose()
        {
        }
    }
}
