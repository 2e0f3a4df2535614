/*
 * Keeps Active Directory settings in an Elasticsearch document and uses them to reach an LDAP
 * server. It can test a configuration, list directory groups and organizational units, check a
 * user's password by binding as that user, and turn a directory account into a local Identity user
 * with groups and sites. Most entry points first load settings through GetConfigAsync, then open a
 * connection with the stored service account through GetLdapConnection. The caller of that method
 * owns the returned connection and disposes it. Every SendRequest call, and the TLS start plus
 * bind, runs while holding the shared Common.AppConstants.LdapLock, so LDAP traffic from
 * concurrent calls is serialized.
 */
using Evritor.Reviewer.Common.EsMigration;
using Microsoft.AspNetCore.Identity;
using Microsoft.Security.Application;
using System;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

namespace Evritor.Reviewer.Api.Controllers.Addons
{
    /// <summary>
    /// Implements ISecurityAddonService over the injected Elasticsearch client, Identity user
    /// manager, group and site stores, syslog writer and translations.
    /// </summary>
    public class SecurityAddonService : ISecurityAddonService
    {
        /// <summary>
        /// Reads and writes the configuration document in Common.SecurityAddonOptions.Index.
        /// </summary>
        readonly Nest.IElasticClient _nestClient;
        readonly UserManager<Data.ReviewerUser> _userManager;
        /// <summary>
        /// Its Groups are matched against a directory user's groups to choose local groups at
        /// login.
        /// </summary>
        readonly AspNetCore.Identity.ElasticSearch.ElasticRoleGroupStore<Data.ReviewerUser, Data.ReviewerRole> _groupManager;
        readonly Services.Interfaces.ISyslogService _syslogService;
        /// <summary>
        /// Its Sites are matched against a directory user's groups in the same way to grant
        /// inherited sites.
        /// </summary>
        readonly AspNetCore.Identity.ElasticSearch.ElasticSiteStore<Data.ReviewerUser, Data.ReviewerRole> _siteManager;
        readonly Services.Interfaces.ITranslations _translations;

        public SecurityAddonService(Nest.IElasticClient nestClient,
            UserManager<Data.ReviewerUser> userManager,
            AspNetCore.Identity.ElasticSearch.ElasticRoleGroupStore<Data.ReviewerUser, Data.ReviewerRole> groupManager,
            Services.Interfaces.ISyslogService syslogService,
            AspNetCore.Identity.ElasticSearch.ElasticSiteStore<Data.ReviewerUser, Data.ReviewerRole> siteManager,
            Services.Interfaces.ITranslations translations)
        {
            _nestClient = nestClient;
            _userManager = userManager;
            _groupManager = groupManager;
            _syslogService = syslogService;
            _siteManager = siteManager;
            _translations = translations;
        }

        /// <summary>
        /// Returns the stored configuration, or a default with Active Directory disabled when the
        /// search fails or finds nothing. Zero PageSize or TimeOut is replaced after loading, so
        /// callers always see usable values. For example, a stored document with PageSize 0 and
        /// TimeOut 0 comes back with 20 and 30.
        /// </summary>
        public async Task<SecurityAddonConfig> GetConfigAsync()
        {
            var config = new SecurityAddonConfig()
            {
                ActiveDirectoryConfig = new ActiveDirectoryConfig()
                {
                    Enable = false
                },
            };

            // Looks up the single document whose DocType term matches SecurityAddonConfig. Take(1)
            // means that if several exist, only the first hit is used.
            var response = await _nestClient.SearchAsync<SecurityAddonConfig>(r =>
              r.Index(Common.SecurityAddonOptions.Index)
              .Query(q => q.Term(t => t.DocType, Common.EsMigration.ESExtensions.GetDocType<SecurityAddonConfig>()))
              .Take(1)).ConfigureAwait(false);

            if (response.IsValid && response.Hits.Count > 0)
            {
                config = response.Hits.FirstOrDefault().Source;
                // Source does not carry the hit id, so it is copied over to let a later save
                // through SetConfigAsync target the same document.
                config.Id = response.Hits.FirstOrDefault().Id;
            }

            // Older or partial documents may lack the nested section. Creating it here keeps the
            // later PageSize and TimeOut checks from dereferencing null.
            if(config.ActiveDirectoryConfig == null)
            {
                config.ActiveDirectoryConfig = new ActiveDirectoryConfig();

            }

            if(config.ActiveDirectoryConfig.PageSize == 0)
            {
                config.ActiveDirectoryConfig.PageSize = 20;
            }

            if (config.ActiveDirectoryConfig.TimeOut == 0)
            {
                config.ActiveDirectoryConfig.TimeOut = 30;
            }
            return config;
        }

        /// <summary>
        /// Saves the configuration after resolving which password to keep. Refresh True makes the
        /// saved document visible to the very next GetConfigAsync search.
        /// </summary>
        public async Task SetConfigAsync(SecurityAddonConfig doc)
        {
            // UpdatedPassword replaces Password only when it is non-empty and differs from
            // EncryptedPassword. An empty or unchanged field keeps the password already held in
            // the document.
            if(!string.IsNullOrEmpty(doc.ActiveDirectoryConfig.UpdatedPassword)
                && doc.ActiveDirectoryConfig.UpdatedPassword != doc.ActiveDirectoryConfig.EncryptedPassword)
            {
                doc.ActiveDirectoryConfig.Password = doc.ActiveDirectoryConfig.UpdatedPassword;
            }
            // Cleared on every save, so the transient field is never stored.
            doc.ActiveDirectoryConfig.UpdatedPassword = string.Empty;
            var response = await _nestClient.IndexAsync(doc, r => r
                .Index(Common.SecurityAddonOptions.Index)
                .Refresh(Elasticsearch.Net.Refresh.True)
                ).ConfigureAwait(false);
        }

        /// <summary>
        /// Runs TestLdap only when the configuration is enabled and returns the same object, now
        /// filled with discovered values. A disabled configuration comes back untouched.
        /// </summary>
        public async Task<SecurityAddonConfig> TestActiveDirectory(SecurityAddonConfig config)
        {
            if (config.ActiveDirectoryConfig.Enable)
            {
                try
                {
                    return TestLdap(config);
                }
                catch (Exception e)
                {
                    // Any failure from connecting, binding or searching is turned into an
                    // invalid-config result with the exception message, instead of being thrown to
                    // the caller.
                    config.ActiveDirectoryConfig.ConfigIsValid = false;
                    config.ActiveDirectoryConfig.LastConfigError = e.Message;
                    config.ActiveDirectoryConfig.SecureConnectionDescription = string.Empty;

                    return config;
                }
            }
            
            return config;
        }

        /// <summary>
        /// Lists directory groups using the stored configuration and service account. Returns null
        /// when Active Directory is disabled.
        /// </summary>
        public async Task<GroupResult> ActiveDirectoryGetGroupsAsync(GroupResult request)
        {
            var config = await GetConfigAsync().ConfigureAwait(false);

            GroupResult groupResult = null;
            if (config.ActiveDirectoryConfig.Enable)
            {
                using (var ldap = GetLdapConnection(config))
                {
                    // Only SearchText is passed on from the request, so GetAllGroups starts at
                    // page 0 with no cookie.
                    groupResult = GetAllGroups(ldap, request.SearchText, config);
                }
            }
            return groupResult;
        }

        /// <summary>
        /// Looks up the directory account for a login through the service account, not the supplied
        /// password. Returns null when disabled or when the account is not found.
        /// </summary>
        async Task<LdapUser> ActiveDirectoryGetUserAsync(string login, string password, Hosting.Authentication.AuthenticationResult res)
        {
            var config = await GetConfigAsync().ConfigureAwait(false);

            if (config.ActiveDirectoryConfig.Enable)
            {
                try
                {
                    return GetUser(config, login, res);
                }
                catch (LdapException e)
                {
                    // A null server message, or one starting with "525", is treated as "no such
                    // user" and yields null. Any other LDAP error surfaces as
                    // ExternalLoginException.
                    if (e.ServerErrorMessage == null || e.ServerErrorMessage.StartsWith("525"))
                    {
                        return null;
                    }
                    else
                        throw new ExternalLoginException(e.Message);
                }
                catch (Exception e)
                {
                    throw new ExternalLoginException(e.Message);
                }
            }
            return null;
        }

        /// <summary>
        /// Looks up a directory account without the enabled check or exception mapping used by the
        /// private overload, so LDAP errors reach the caller.
        /// </summary>
        public async Task<LdapUser> ActiveDirectoryGetUserAsync(string login)
        {
            var config = await GetConfigAsync().ConfigureAwait(false);
            return GetUser(config, login, null);
        }

        /// <summary>
        /// Maps a directory account to a local user, creating it on first login and refreshing
        /// groups, sites, email and lock state on later ones. It throws ExternalLoginException when
        /// no local group matches the account's groups or when Identity create or add-login fails.
        /// </summary>
        private async Task<Data.ReviewerUser> GetReviewerUserAsync(LdapUser adUser)
        {
            if (adUser == null)
                return null;

            Data.ReviewerUser user = null;
            try
            {
                // Local users are keyed by the external login provider "LDAP" with key
                // NETBIOS\logon. For example, NetbiosName "CORP" and logon "jdoe" give
                // "CORP\jdoe". Any exception here is swallowed, and the account is treated as new.
                user = await _userManager.FindByLoginAsync("LDAP", $"{adUser.NetbiosName}\\{adUser.UserLogonName}").ConfigureAwait(false);
            }
            catch { }


            var adUserGroupsIds = adUser.Groups; // Object SIDs
            // Groups are ordered by role count descending, so the group with the most roles comes
            // first in the user's list.
            var groupResult = _groupManager.Groups
                .Where(x => x.ExternalGroups != null && x.ExternalGroups.Any(y => adUserGroupsIds.Contains(y.Id)))
                .OrderByDescending(x => x.Roles != null ? x.Roles.Count : 0)
                .ToList();

            // ToList never yields null, so this throws exactly when no local group is linked to
            // any of the account's groups.
            if (!groupResult?.Any() ?? true)
                throw new ExternalLoginException("No rigths to use Reviewer.");

            // Sites reached through the account's groups are marked Inherited. This flag is what
            // lets later logins tell them apart from sites assigned by hand.
            var sites = _siteManager.Sites.Where(x => x.ExternalGroups != null && x.ExternalGroups.Any(y => adUserGroupsIds.Contains(y.Id)))
                .Select(x => new AspNetCore.Identity.ElasticSearch.ElasticUserSiteOption(x) { Inherited = true })
                .ToList();


            if (user == null)
            {
                // The new user's Id is the account's ObjectSid, and UserName matches the login key
                // added below.
                user = new Data.ReviewerUser()
                {
                    Id = adUser.ObjectSid,
                    UserName = $"{adUser.NetbiosName}\\{adUser.UserLogonName}",
                    Groups = groupResult,
                    IsExternalLogin = true,
                    Sites = sites
                };
                if (!string.IsNullOrEmpty(adUser.EmailAddress))
                    user.Email = new AspNetCore.Identity.ElasticSearch.ElasticConfirmation()
                    {
                        Confirmed = true,
                        Value = adUser.EmailAddress,
                        CanReceiveEmailReports = false
                    };
                var result = await _userManager.CreateAsync(user).ConfigureAwait(false);
                if (!result.Succeeded)
                    throw new ExternalLoginException($"En error occured : {result.Errors.First().Description}");
                // The login is added after creation, because FindByLoginAsync at the next login
                // depends on it to find this user.
                result = await _userManager.AddLoginAsync(user, new Microsoft.AspNetCore.Identity.UserLoginInfo("LDAP", $"{adUser.NetbiosName}\\{adUser.UserLogonName}", adUser.UserLogonName)).ConfigureAwait(false);
                if(!result.Succeeded)
                    throw new ExternalLoginException($"En error occured : {result.Errors.First().Description}");
            }
            else
            {
                // Inherited sites are rebuilt from current group membership on each login. Only
                // manually assigned sites, those with Inherited false, are carried over from the
                // stored user.
                if (user.Sites != null && user.Sites.Count > 0)
                    sites.AddRange(user.Sites.Where(x => !x.Inherited));
                user.Groups = groupResult;
                user.Sites = sites;
                user.IsExternalLogin = true;
                if (!string.IsNullOrEmpty(adUser.EmailAddress))
                    user.Email = new AspNetCore.Identity.ElasticSearch.ElasticConfirmation()
                    {
                        Confirmed = true,
                        Value = adUser.EmailAddress,
                        CanReceiveEmailReports = false
                    };
            }

            if (user != null)
            {
                // The local lock flag follows the directory lockout state. A syslog entry is
                // written only when the flag actually changes.
                if (adUser.IsAccountLockedOut)
                {
                    if(!user.IsLocked)
                    {
                        user.IsLocked = true;
                        // The boolean argument is true when the license feature list contains the
                        // auditor add-on code.
                        await _syslogService.AddUserLog(null, null, AspNetCore.Identity.ElasticSearch.ElasticUserHistoryType.LoginChange, "OK", $"AD user {user.UserName} was locked", NextGen.LicenseManager.Api.Services.Brick.Features != null && NextGen.LicenseManager.Api.Services.Brick.Features.Any(x => x.Code == Common.ReviewerFeatures.AuditorAddon), "").ConfigureAwait(false);
                    }
                }
                else
                {
                    if (user.IsLocked)
                    {
                        user.IsLocked = false;
                        await _syslogService.AddUserLog(null, null, AspNetCore.Identity.ElasticSearch.ElasticUserHistoryType.LoginChange, "OK", $"AD user {user.UserName} was unlocked", NextGen.LicenseManager.Api.Services.Brick.Features != null && NextGen.LicenseManager.Api.Services.Brick.Features.Any(x => x.Code == Common.ReviewerFeatures.AuditorAddon), "").ConfigureAwait(false);
                    }
                }

                // Runs for both new and existing users, so lock state set above is persisted even
                // for a user created moments earlier. The update result is not checked.
                var result = await _userManager.UpdateAsync(user).ConfigureAwait(false);
                return user;
            }


            return null;
        }

        /// <summary>
        /// Returns null when the directory has no matching account or Active Directory is disabled.
        /// Otherwise it returns the created or updated local user.
        /// </summary>
        public async Task<Data.ReviewerUser> LoginAsync(Hosting.Authentication.LoginInfo model, Hosting.Authentication.AuthenticationResult res)
        {
            Data.ReviewerUser user = null;

            var adUser = await ActiveDirectoryGetUserAsync(model.Login, model.Password, res).ConfigureAwait(false);
            if (adUser != null)
                user = await GetReviewerUserAsync(adUser).ConfigureAwait(false);


            return user;
        }

        /// <summary>
        /// Searches the whole subtree under LdapDomain for a user with the given sAMAccountName and
        /// builds an LdapUser from the first entry. It then adds the names of groups found for its
        /// primary group SID. Connection failures propagate to the caller.
        /// </summary>
        private LdapUser GetUser(SecurityAddonConfig config, string userName, Hosting.Authentication.AuthenticationResult res)
        {
            // Escapes LDAP filter special characters, so the login cannot change the structure of
            // the filter built below.
            userName = Encoder.LdapFilterEncode(userName);
            if (config != null)
            {
                using (var ldap = GetLdapConnection(config))
                {
                    if (ldap != null)
                    {
                        var filter = "(&(objectClass=user)(|(sAMAccountName=" + userName + ")))";
                        var request = new SearchRequest(config.ActiveDirectoryConfig.LdapDomain, filter, SearchScope.Subtree, null);
                        SearchResponse response = null;

                        Common.AppConstants.LdapLock.Wait();
                        try
                        {
                            response = (SearchResponse)ldap.SendRequest(request);
                        }
                        finally
                        {
                            Common.AppConstants.LdapLock.Release();
                        }

                        // A missing or empty result means the account does not exist. Only
                        // Entries[0] is used when several match.
                        if (response == null || response.Entries == null || response.Entries.Count == 0)
                            return null;
                            
                        var attribs = response.Entries[0].Attributes;
                        var user = new LdapUser(response.Entries[0], config, res);

                        // get primary groups for user.
                        var primaryGroups = GetGroupBySid(ldap, config, user.PrimaryGroupSid);
                        // The primary group is looked up separately by SID. Its names are added
                        // only when absent, so duplicates are avoided.
                        if (primaryGroups != null && primaryGroups.Any())
                        {
                            foreach (var group in primaryGroups)
                            {
                                if (!user.Groups.Any(x => x == group.Name))
                                {
                                    user.Groups.Add(group.Name);
                                }
                            }
                        }

                        return user;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Checks a password by binding as the user and immediately disposing the connection. LDAP
        /// failures are classified by the code GetLdapError extracts from the server message, and
        /// each known code maps to its AuthenticationErrorType. For example, "52e" maps to
        /// LDAPWrongPassword, and "532" or "773" map to PasswordExpired.
        /// </summary>
        public async Task<Hosting.Authentication.AuthenticationResult> CheckPasswordSignInAsync(string login, string password, bool rememberMe)
        {
            try
            {
                var config = await GetConfigAsync().ConfigureAwait(false);
                // A successful bind leaves the try block and reaches the last return, whose error
                // type is UnknownError.
                GetLdapConnectionForUser(config, login, password).Dispose();
            }
            catch (LdapException lex)
            {
                var ldapError = GetLdapError(lex);
                if (ldapError == "525")
                {
                    return new Hosting.Authentication.AuthenticationResult()
                    {
                        AuthenticationError = new AspNetCore.Identity.ElasticSearch.Models.AuthenticationError()
                        {
                            Error = AspNetCore.Identity.ElasticSearch.Models.AuthenticationErrorType.UnknownUserLogin
                        }
                    };
                }
                else
                    if (ldapError == "52e")
                {
                    return new Hosting.Authentication.AuthenticationResult()
                    {
                        AuthenticationError = new AspNetCore.Identity.ElasticSearch.Models.AuthenticationError()
                        {
                            Error = AspNetCore.Identity.ElasticSearch.Models.AuthenticationErrorType.LDAPWrongPassword
                        }
                    };
                }
                else
                    if (ldapError == "532" || ldapError == "773")
                {
                    return new Hosting.Authentication.AuthenticationResult()
                    {
                        AuthenticationError = new AspNetCore.Identity.ElasticSearch.Models.AuthenticationError()
                        {
                            Error = AspNetCore.Identity.ElasticSearch.Models.AuthenticationErrorType.PasswordExpired
                        }
                    };
                }
                else
                    if (ldapError == "701")
                {
                    return new Hosting.Authentication.AuthenticationResult()
                    {
                        AuthenticationError = new AspNetCore.Identity.ElasticSearch.Models.AuthenticationError()
                        {
                            Error = AspNetCore.Identity.ElasticSearch.Models.AuthenticationErrorType.UserExpired
                        }
                    };
                }
                else
                    if (ldapError == "775")
                {
                    return new Hosting.Authentication.AuthenticationResult()
                    {
                        AuthenticationError = new AspNetCore.Identity.ElasticSearch.Models.AuthenticationError()
                        {
                            Error = AspNetCore.Identity.ElasticSearch.Models.AuthenticationErrorType.UserLockedOut
                        }
                    };
                }
                // Any LDAP code not listed above is reported as LDAPWrongPassword with the
                // exception message attached.
                return new Hosting.Authentication.AuthenticationResult()
                {
                    AuthenticationError = new AspNetCore.Identity.ElasticSearch.Models.AuthenticationError()
                    {
                        Error = AspNetCore.Identity.ElasticSearch.Models.AuthenticationErrorType.LDAPWrongPassword,
                        ErrorMessage = lex.Message
                    }
                };
            }
            catch (Exception ex)
            {
                // Non-LDAP failures, such as a configuration that cannot be loaded or a server
                // that cannot be reached, are reported as UnknownUserLogin with the message
                // attached.
                return new Hosting.Authentication.AuthenticationResult()
                {
                    AuthenticationError = new AspNetCore.Identity.ElasticSearch.Models.AuthenticationError()
                    {
                        Error = AspNetCore.Identity.ElasticSearch.Models.AuthenticationErrorType.UnknownUserLogin,
                        ErrorMessage = ex.Message
                    }
                };
            }

            return new Hosting.Authentication.AuthenticationResult()
            {
                AuthenticationError = new AspNetCore.Identity.ElasticSearch.Models.AuthenticationError()
                {
                    Error = AspNetCore.Identity.ElasticSearch.Models.AuthenticationErrorType.UnknownError,
                }
            };
        }

        /// <summary>
        /// Lists the organizational units directly below the given OU path, or below the domain
        /// root when the path is empty. The path is filter-encoded before use and connects with the
        /// service account.
        /// </summary>
        public async Task<List<OrganizationUnit>> GetOrganisationUnits(SecurityAddonConfig config, string ou)
        {
            ou = Encoder.LdapFilterEncode(ou);

            using (var ldap = GetLdapConnection(config))
            {
                return await GetOrganisationUnitsTree(ldap, config, new OrganizationUnit() { Ou = ou });
            }
        }

        /// <summary>
        /// Runs a one-level search for organizationalUnit objects under the OU path joined to
        /// LdapDomain, and returns them sorted by title. Each result carries a path relative to the
        /// domain, so it can be passed back in to browse one level deeper.
        /// </summary>
        private async Task<List<OrganizationUnit>> GetOrganisationUnitsTree(LdapConnection ldap, SecurityAddonConfig config, OrganizationUnit organisationUnit)
        {
            var organisationUnits = new List<OrganizationUnit>();

            string query = "((objectClass=organizationalUnit))";
            var distinguishedName = config.ActiveDirectoryConfig.LdapDomain;
            if(!string.IsNullOrEmpty(organisationUnit.Ou))
            {
                // Builds the search base. For example, Ou "OU=Sales" with LdapDomain
                // "DC=corp,DC=local" gives "OU=Sales,DC=corp,DC=local".
                distinguishedName = organisationUnit.Ou + "," + distinguishedName;
            }

            foreach (SearchResponse response in PagedSearch(ldap, distinguishedName, query, SearchScope.OneLevel))
            {
                for (var i = 0; i < response.Entries.Count; i++)
                {
                    // Entries flagged as critical system objects are left out of the list.
                    if (LdapTools.GetStringAttribute(response.Entries[i].Attributes, "iscriticalsystemobject") == "TRUE")
                    {
                        continue;
                    }

                    // The child's path puts its own OU first, then the parent path. For example,
                    // child "East" under "OU=Sales" gives "OU=East,OU=Sales", and at the root it
                    // is just "OU=East".
                    var ou = new OrganizationUnit()
                    {
                        Title = LdapTools.GetStringAttribute(response.Entries[i].Attributes, "ou"),
                        Ou = string.IsNullOrEmpty(organisationUnit.Ou) ? $"OU={LdapTools.GetStringAttribute(response.Entries[i].Attributes, "ou")}" : $"OU={LdapTools.GetStringAttribute(response.Entries[i].Attributes, "ou")}," + organisationUnit.Ou
                    };
                    organisationUnits.Add(ou);
                }
            }

            return organisationUnits.OrderBy(x => x.Title).ToList();
        }

        /// <summary>
        /// Reads the NetBIOS domain name from crossRef objects under CN=Configuration below
        /// LdapDomain. Returns null for a null connection. If the search throws, it falls back to
        /// the first label of Domain in upper case.
        /// </summary>
        private string GetNetbiosName(LdapConnection ldap, SecurityAddonConfig config)
        {
            string result = string.Empty;
            if (ldap == null)
            {
                return null;
            }

            try
            {
                string query = "(&(objectcategory=Crossref)(netBIOSName=*))";

                
                var distinguishedName = config.ActiveDirectoryConfig.LdapDomain;
                var attributeRequested = new string[] { "nETBIOSName" };

                // When several pages come back, the first entry of the last page wins. A page
                // without that attribute is skipped and leaves the earlier value in place.
                foreach (SearchResponse response in PagedSearch(ldap, "CN=Configuration," + distinguishedName, query, SearchScope.Subtree, attributeRequested))
                {
                    try
                    {
                        result = response.Entries[0].Attributes["nETBIOSName"][0].ToString();
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
                // TestLdap fills Domain before calling this method, so the fallback uses the
                // freshly discovered name. For example, "corp.example.com" gives "CORP".
                string[] domainNameArray = config.ActiveDirectoryConfig.Domain.Split('.');
                if (domainNameArray.Length > 0)
                {
                    result = domainNameArray[0].ToUpperInvariant();
                }
            }

            return result;
        }

        /// <summary>
        /// Fetches one page of groups whose cn contains searchText. The search base is the domain,
        /// optionally narrowed by OrganisationUnit and then by LdapFilter. The result carries the
        /// server cookie, total count, the incremented page number and a LoadMore flag for
        /// continuing.
        /// </summary>
        private GroupResult GetAllGroups(LdapConnection ldap, string searchText, SecurityAddonConfig config, int pageNumber = 0, byte[] cookie = null)
        {
            searchText = Encoder.LdapFilterEncode(searchText);
            var groupResult = new GroupResult()
            {
                Cookie = cookie,
                PageNumber = pageNumber,
                Response = new List<LdapGroup>()
            };

            if (ldap != null)
            {
                // http://ldaplookup.com/examples/listallobjectsinactivedirectory.htm

                // Get groups
                var query = "(&(objectClass=group)";
                // An empty search text yields "(&(objectClass=group))", which matches every group.
                // Otherwise "sales" gives "(&(objectClass=group)(cn=*sales*))".
                if (!String.IsNullOrEmpty(searchText))
                {
                    query += String.Format("(cn=*{0}*)", searchText);
                }
                query += ")";

                // The base is built inner to outer. For example, LdapFilter "CN=Groups",
                // OrganisationUnit "OU=Staff" and LdapDomain "DC=corp,DC=local" give
                // "CN=Groups,OU=Staff,DC=corp,DC=local".
                var distinguishedName = string.IsNullOrEmpty(config.ActiveDirectoryConfig.OrganisationUnit) ? config.ActiveDirectoryConfig.LdapDomain : config.ActiveDirectoryConfig.OrganisationUnit + "," + config.ActiveDirectoryConfig.LdapDomain;
                if (!string.IsNullOrEmpty(config.ActiveDirectoryConfig.LdapFilter))
                {
                    distinguishedName = config.ActiveDirectoryConfig.LdapFilter + "," + distinguishedName;
                }

                var attributeRequested = new string[] { };

                // PagedResult swallows search errors, so a failed search returns a result with no
                // groups instead of throwing.
                var pagedResult = this.PagedResult(ldap, pageNumber, config.ActiveDirectoryConfig.PageSize, distinguishedName, query, SearchScope.Subtree, cookie, attributeRequested);


                foreach (SearchResponse response in pagedResult.SearchResponses)
                {
                    for (var i = 0; i < response.Entries.Count; i++)
                    {
                        groupResult.Response.Add(new LdapGroup(response.Entries[i]));
                    }
                }

                // Copied from the paged result, so on a failed search these fields keep whatever
                // the empty PagedResult holds.
                groupResult.TotalCount = pagedResult.TotalCount;
                groupResult.PageNumber = pagedResult.PageNumber;
                groupResult.LoadMore = pagedResult.LoadMore;
                
            }
            return groupResult;
        }

        /// <summary>
        /// Finds groups whose objectsid equals the given SID anywhere under LdapDomain. Returns an
        /// empty list for a null connection.
        /// </summary>
        private List<LdapGroup> GetGroupBySid(LdapConnection ldap, SecurityAddonConfig config, string sid)
        {
            var groups = new List<LdapGroup>();
            if (ldap != null)
            {
                sid = Encoder.LdapFilterEncode(sid);

                string query = String.Format("(&(objectsid={0})(objectClass=group))", sid);
                var distinguishedName = config.ActiveDirectoryConfig.LdapDomain;
                var attributeRequested = new string[] { };

                foreach (SearchResponse response in PagedSearch(ldap, distinguishedName, query, SearchScope.Subtree, attributeRequested))
                {
                    for (var i = 0; i < response.Entries.Count; i++)
                    {
                        groups.Add(new LdapGroup(response.Entries[i]));
                    }
                }
            }
            return groups;
        }

        /// <summary>
        /// Runs a paged, cn-sorted search until the accumulated entries reach pageSize or the
        /// server returns an empty cookie. The loop variable moreResults is set to true as the
        /// signal to stop. The last cookie is kept both in the result and on the request control,
        /// so a later call can resume the server's paging.
        /// </summary>
        private PagedResult GetLdapResponse(LdapConnection ldap, int pageSize, string distinguishedName, string searchFilter, SearchScope searchScope, byte[] cookie, params string[] attributeList)
        {
            var pagedResult = new PagedResult();
            var pageResultRequestControl = new PageResultRequestControl(pageSize);

            SearchResponse searchResponse = null;
            var searchCount = 0;
            PageResultResponseControl pageResultResponseControl;

            SearchRequest searchRequest = new SearchRequest(
                distinguishedName,
                searchFilter,
                searchScope,
                attributeList
            );

            searchRequest.Controls.Add(pageResultRequestControl);
            searchRequest.Controls.Add(new SortRequestControl("cn", false));

            // A cookie from an earlier page resumes the server-side paging where it stopped.
            // Without one, the search starts from the beginning.
            if (cookie != null)
            {
                pageResultRequestControl.Cookie = cookie;
            }


            bool moreResults;
            do
            {
                Common.AppConstants.LdapLock.Wait();
                try
                {
                    searchResponse = (SearchResponse)ldap.SendRequest(searchRequest);

                    // Errors reported in the response are only logged, and the loop goes on
                    // reading controls and entries.
                    if (searchResponse.ErrorMessage != string.Empty)
                    {
                        Serilog.Log.Logger.Error("Err in Active Directory paged result search : " + searchResponse.ErrorMessage);
                    }
                }
                finally
                {
                    Common.AppConstants.LdapLock.Release();
                }

                moreResults = false;
               

                foreach (DirectoryControl control in searchResponse.Controls)
                {
                    if (control is PageResultResponseControl)
                    {
                        pageResultResponseControl = (PageResultResponseControl)control;

                        pagedResult.Cookie = pageResultResponseControl.Cookie;
                        pageResultRequestControl.Cookie = pageResultResponseControl.Cookie;
                        pagedResult.TotalCount = pageResultResponseControl.TotalCount;

                        // An empty cookie means the server has no further pages, so LoadMore is
                        // cleared and the loop ends.
                        if (pageResultResponseControl.Cookie.Length == 0)
                        {
                            pagedResult.LoadMore = false;
                            moreResults = true;
                        }
                    }
                }

                pagedResult.SearchResponses.Add(searchResponse);
                searchCount += searchResponse.Entries.Count;
                // Reaching the page size sets LoadMore even when the cookie was empty. For
                // example, with pageSize 20, a response of 20 entries ends the loop with LoadMore
                // true, while 7 entries with an empty cookie end it with LoadMore false.
                if (searchCount >= pageSize)
                {
                    pagedResult.LoadMore = true;
                    moreResults = true;
                }

            } while (!moreResults);

           

            return pagedResult;
        }

        /// <summary>
        /// Wraps GetLdapResponse so any exception yields the empty result built here instead of
        /// failing. The page number is always advanced by one, so page 0 in gives PageNumber 1.
        /// </summary>
        private PagedResult PagedResult(LdapConnection ldap, int pageNumber, int pageSize, string distinguishedName, string searchFilter, SearchScope searchScope, byte[] cookie, params string[] attributeList)
        {
            var pagedResult = new PagedResult();

            try
            {
                pagedResult = GetLdapResponse(ldap, pageSize, distinguishedName, searchFilter, searchScope, cookie, attributeList);
            }
            catch
            {
            }

            pagedResult.PageNumber = pageNumber + 1;
            return pagedResult;
        }



        /// <summary>
        /// Reads every page of a search, 100 entries per request and sorted by cn, until the server
        /// returns an empty cookie. It returns all responses in order. Any exception is logged and
        /// rethrown.
        /// </summary>
        private List<SearchResponse> PagedSearch(LdapConnection ldap, string distinguishedName, string searchFilter, SearchScope searchScope, params string[] attributeList)
        {
            var responses = new List<SearchResponse>();

            SearchResponse searchResponse = null;
            int pageSize = 100;
            try
            {
                var pageResultRequestControl = new PageResultRequestControl(pageSize);
                PageResultResponseControl pageResultResponseControl;
                SearchRequest searchRequest = new SearchRequest(
                    distinguishedName,
                    searchFilter,
                    searchScope,
                    attributeList
                );

                searchRequest.Controls.Add(pageResultRequestControl);
                searchRequest.Controls.Add(new SortRequestControl("cn", false));

                bool moreResults;
                do
                {
                    moreResults = false;
                    Common.AppConstants.LdapLock.Wait();
                    try
                    {
                        searchResponse = (SearchResponse)ldap.SendRequest(searchRequest);

                        responses.Add(searchResponse);
                        foreach (DirectoryControl control in searchResponse.Controls)
                        {
                            if (control is PageResultResponseControl)
                            {
                                pageResultResponseControl = (PageResultResponseControl)control;
                                // Feeding the returned cookie back onto the same request control
                                // is what makes the next SendRequest fetch the following page.
                                pageResultRequestControl.Cookie = pageResultResponseControl.Cookie;
                                if (pageResultResponseControl.Cookie.Length == 0)
                                {
                                    moreResults = true;
                                }
                            }
                        }
                    }
                    finally
                    {
                        Common.AppConstants.LdapLock.Release();
                    }
                } while (!moreResults);
            }
            catch (Exception ex)
            {
                Serilog.Log.Logger.Error("Err in Active Directory paged search : " + ex.Message);
                throw ex;
            }

            return responses;
        }

        /// <summary>
        /// Opens and binds a connection with the given credentials and returns it bound. The caller
        /// must dispose it. LDAP failures are written to syslog with the auditor flag and rethrown,
        /// so callers can classify them.
        /// </summary>
        private LdapConnection GetLdapConnectionForUser(SecurityAddonConfig config, string userName, string password)
        {
            var serverName = config.ActiveDirectoryConfig.Address;
            if (config.ActiveDirectoryConfig.SecureConnection)
            {
                // With SecureConnection the server is reached on port 636, and SecureSocketLayer
                // is enabled below to match.
                serverName += ":636";
            }

            try
            {
                var newConnection = new LdapConnection(serverName);
                // A zero or negative TimeOut leaves the library's default timeout in place.
                // GetConfigAsync already replaces 0 with 30.
                if (config.ActiveDirectoryConfig.TimeOut > 0)
                {
                    newConnection.Timeout = TimeSpan.FromSeconds(config.ActiveDirectoryConfig.TimeOut);
                }

                NetworkCredential networkCredentials = new NetworkCredential(userName, password, serverName);
                if (config.ActiveDirectoryConfig.IgnoreUnvalidCertificate)
                {
                    newConnection.SessionOptions.VerifyServerCertificate = new VerifyServerCertificateCallback((con, cer) => { return true; });
                }

                newConnection.SessionOptions.SecureSocketLayer = config.ActiveDirectoryConfig.SecureConnection;
                newConnection.SessionOptions.ReferralChasing = ReferralChasingOptions.None;
                newConnection.SessionOptions.ProtocolVersion = 3;
                newConnection.AuthType = AuthType.Negotiate;

                // With UseTLS, StartTLS and the bind run together under the shared lock. Failures
                // are logged here and again by the outer catch, because the rethrown LdapException
                // reaches it too.
                if (config.ActiveDirectoryConfig.UseTLS)
                {
                    Common.AppConstants.LdapLock.Wait();
                    try
                    {
                        try
                        {
                            newConnection.SessionOptions.StartTransportLayerSecurity(null);
                            newConnection.Bind(networkCredentials);
                        }
                        catch (LdapException lex)
                        {
                            var isAuditor = NextGen.LicenseManager.Api.Services.Brick.Features != null && NextGen.LicenseManager.Api.Services.Brick.Features.Any(x => x.Code == Common.ReviewerFeatures.AuditorAddon);
                            _syslogService.AddUserLog(null, null, AspNetCore.Identity.ElasticSearch.ElasticUserHistoryType.LoginChange, "ERROR", "ACTIVE DIRECTORY: " + lex.Message, isAuditor, "");
                            throw lex;
                        }
                        catch (Exception ex)
                        {
                            var isAuditor = NextGen.LicenseManager.Api.Services.Brick.Features != null && NextGen.LicenseManager.Api.Services.Brick.Features.Any(x => x.Code == Common.ReviewerFeatures.AuditorAddon);
                            _syslogService.AddUserLog(null, null, AspNetCore.Identity.ElasticSearch.ElasticUserHistoryType.LoginChange, "ERROR", "ACTIVE DIRECTORY: " + ex.Message, isAuditor, "");
                            throw ex;
                        }
                    }
                    finally
                    {
                        Common.AppConstants.LdapLock.Release();
                    }
                }
                else
                {
                    // Without UseTLS, the bind runs outside the shared lock.
                    newConnection.Bind(networkCredentials);
                }

                return newConnection;
            }
            catch (LdapException lex)
            {
                var isAuditor = NextGen.LicenseManager.Api.Services.Brick.Features != null && NextGen.LicenseManager.Api.Services.Brick.Features.Any(x => x.Code == Common.ReviewerFeatures.AuditorAddon);
                _syslogService.AddUserLog(null, null, AspNetCore.Identity.ElasticSearch.ElasticUserHistoryType.LoginChange, "ERROR", "ACTIVE DIRECTORY: " + lex.Message, isAuditor, "");
                throw lex;
            }
        }

        /// <summary>
        /// Returns the major number from operatingSystemVersion of a computer under OU=Domain
        /// Controllers, or 0 on any failure. For example, "10.0 (17763)" splits on '.' to "10" and
        /// gives 10. When there are several pages, the first entry of the last page is used.
        /// </summary>
        private int GetOSVersion(LdapConnection ldap, SecurityAddonConfig config)
        {
            int serverMajorVersion = 0;
            string serverMajorVersionText = string.Empty;

            try
            {
                
                if (ldap == null)
                {
                    return serverMajorVersion;
                }

                string query = "(&(ObjectCategory=computer))";

                var distinguishedName = "OU=Domain Controllers," + config.ActiveDirectoryConfig.LdapDomain;
                var attributeRequested = new string[] { "operatingSystem", "operatingSystemVersion" };


                foreach (SearchResponse response in PagedSearch(ldap, distinguishedName, query, SearchScope.Subtree, attributeRequested))
                {
                    try
                    {
                        serverMajorVersionText = response.Entries[0].Attributes["operatingSystemVersion"][0].ToString();
                    }
                    catch
                    {
                    }
                }

                // An empty or non-numeric text makes the conversion throw, and the catch below
                // leaves the result at 0.
                serverMajorVersion = Convert.ToInt16(serverMajorVersionText.Split('.')[0]);
            }
            catch
            {

            }

            return serverMajorVersion;
        }

        /// <summary>
        /// Returns operatingSystem of a domain controller, read the same way as GetOSVersion.
        /// Returns null for a null connection and an empty string on failure.
        /// </summary>
        private string GetOSVersionText(LdapConnection ldap, SecurityAddonConfig config)
        {
            string result = string.Empty;
            if (ldap == null)
            {
                return null;
            }

            try
            {
                string query = "(&(ObjectCategory=computer))";

                var distinguishedName = "OU=Domain Controllers," + config.ActiveDirectoryConfig.LdapDomain;
                var attributeRequested = new string[] { "operatingSystem", "operatingSystemVersion" };


                foreach (SearchResponse response in PagedSearch(ldap, distinguishedName, query, SearchScope.Subtree, attributeRequested))
                {
                    try
                    {
                        result = response.Entries[0].Attributes["operatingSystem"][0].ToString();
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }

            return result;
        }

        /// <summary>
        /// Pulls the sub-code from an LDAP server message. The message is split on commas, spaces
        /// are removed, and the text after "data" is returned from the first part that begins with
        /// it. For example, a part " data 52e" becomes "data52e" and then "52e". Returns empty for
        /// a null message and the whole message when no such part exists.
        /// </summary>
        private string GetLdapError(LdapException lexc)
        {
            if (lexc.ServerErrorMessage == null)
                return string.Empty;
            var arrLdapError = lexc.ServerErrorMessage.Split(',');
            foreach (var ldapError in arrLdapError)
            {
                string errString = ldapError.Replace(" ", String.Empty); ;
                if (errString.StartsWith("data"))
                {
                    return errString.Replace("data", String.Empty);
                }
            }
            return lexc.ServerErrorMessage;
        }

        /// <summary>
        /// Binds with the service account stored in the configuration. GetConfigAsync and
        /// SetConfigAsync are where that password is loaded and kept.
        /// </summary>
        private LdapConnection GetLdapConnection(SecurityAddonConfig config)
        {
            return GetLdapConnectionForUser(config, config.ActiveDirectoryConfig.Login, config.ActiveDirectoryConfig.Password);
        }

        /// <summary>
        /// Builds a translated heading, in bold markup, that tells secured from unsecured
        /// connections, followed by tab-indented SSL details. The protocol line lists the names of
        /// every SecurityProtocol flag set on the session, joined with no separator, and is omitted
        /// when none match.
        /// </summary>
        private string GetSecureConnectionDescription(LdapConnection ldap, SecurityAddonConfig config)
        {
            string secureConnectionDescription;
            SecurityProtocol securityProtocol = ldap.SessionOptions.SslInformation.Protocol;
            string protocolText = string.Empty;
            foreach (var sec in Enum.GetValues(typeof(SecurityProtocol)))
            {
                if (securityProtocol.HasFlag((SecurityProtocol)sec))
                {
                    protocolText += sec.ToString();
                }
            }


            if (!config.ActiveDirectoryConfig.SecureConnection)
            {
                secureConnectionDescription = "<b>" + _translations.Translate(Services.Enumerations.TranslationKey.SecurityValue_UnsecuredConnection, "none") + "</b>\n";
            }
            else
            {
                secureConnectionDescription = "<b>" + _translations.Translate(Services.Enumerations.TranslationKey.SecurityValue_SecuredConnection, "none") + "</b>\n";
            }

            secureConnectionDescription += $"\n\tcipher strength: {ldap.SessionOptions.SslInformation.CipherStrength}\n" +
                $"\texchange strength: {ldap.SessionOptions.SslInformation.ExchangeStrength}\n" +
                (string.IsNullOrEmpty(protocolText) ? string.Empty : ("\tprotocol: " + protocolText + "\n")) +
                $"\thash strength: {ldap.SessionOptions.SslInformation.HashStrength}\n" +
                $"\talgorithm: {ldap.SessionOptions.SslInformation.AlgorithmIdentifier}\n";





            return secureConnectionDescription;
        }

        /// <summary>
        /// Tests a configuration and fills its discovered fields. It binds with the service
        /// account, reads defaultnamingcontext from the root entry, derives Domain, runs a group
        /// search, then records the connection description, NetBIOS name and server version. Any
        /// failure is logged and rethrown, so TestActiveDirectory can mark the configuration
        /// invalid.
        /// </summary>
        private SecurityAddonConfig TestLdap(SecurityAddonConfig config)
        {
            try
            {
                using (var ldap = GetLdapConnection(config))
                {
                    // Cleared first, because the loop below appends to it.
                    config.ActiveDirectoryConfig.Domain = string.Empty;

                    string query = "(&(objectClass=*))";
                    var attributeRequested = new string[] { "defaultnamingcontext" };
                    // An empty base with Base scope addresses the server's root entry, which holds
                    // defaultnamingcontext.
                    var request = new SearchRequest(string.Empty, query, SearchScope.Base, attributeRequested);

                    SearchResponse response = null;

                    Common.AppConstants.LdapLock.Wait();
                    try
                    {
                        response = ldap.SendRequest(request) as SearchResponse;
                    }
                    finally
                    {
                        Common.AppConstants.LdapLock.Release();
                    }
                    if (response != null && response.Entries != null)
                    {
                        // An empty Entries collection makes this index throw, and the outer catch
                        // reports it like any other failure.
                        var ss = response.Entries[0].Attributes["defaultnamingcontext"][0].ToString().Split(',');
                        foreach (var item in ss)
                        {
                            if (!string.IsNullOrEmpty(config.ActiveDirectoryConfig.Domain))
                                config.ActiveDirectoryConfig.Domain += ".";

                            // Joins the DC values with dots. For example,
                            // "DC=corp,DC=example,DC=com" gives "corp.example.com".
                            config.ActiveDirectoryConfig.Domain += item.Replace("DC=", string.Empty);
                        }

                        // try to get all group to validate PageSize
                        GetAllGroups(ldap, string.Empty, config);

                        try
                        {
                            // Any failure while reading SSL details falls back to the translated
                            // unmanageable-value text, so it does not fail the whole test.
                            if (ldap.SessionOptions.SslInformation != null)
                                config.ActiveDirectoryConfig.SecureConnectionDescription = GetSecureConnectionDescription(ldap, config);
                            else
                                config.ActiveDirectoryConfig.SecureConnectionDescription = _translations.Translate(Services.Enumerations.TranslationKey.SecurityValue_UnmanageableValue, "none");
                        }
                        catch
                        {
                            config.ActiveDirectoryConfig.SecureConnectionDescription = _translations.Translate(Services.Enumerations.TranslationKey.SecurityValue_UnmanageableValue, "none");
                        }

                        // Runs after Domain is set, since GetNetbiosName falls back to Domain when
                        // its search fails.
                        config.ActiveDirectoryConfig.NetbiosName = GetNetbiosName(ldap, config);
                        config.ActiveDirectoryConfig.ServerMajorVersion = GetOSVersion(ldap, config);
                        config.ActiveDirectoryConfig.ServerMajorVersionText = GetOSVersionText(ldap, config);
                        config.ActiveDirectoryConfig.ConfigIsValid = true;

                        return config;
                    }
                    Serilog.Log.Logger.Error("Error when setting AD config. Error was null response from server.");
                    // Reached when SendRequest returns no SearchResponse or no entry collection.
                    throw new Exception("Null response from server");
                }
            }
            
            catch (Exception e)
            {
                Serilog.Log.Logger.Error("Error when setting AD config. Error was '" + e.Message + "'");
                throw e;
            }
        }
    }
}
