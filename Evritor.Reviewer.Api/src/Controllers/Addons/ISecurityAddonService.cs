/*
 * Declares the security addon contract: reading and saving the SecurityAddonConfig, testing an
 * Active Directory setup, and looking up directory groups, users and organisation units. It also
 * covers password sign-in, and a login step that turns an AuthenticationResult into a
 * ReviewerUser.
 */
using System.Threading.Tasks;
using AspNetCore.Identity.ElasticSearch;
using Microsoft.AspNetCore.Http;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;
using Evritor.Reviewer.Api.Hosting.Authentication;
using System.Security.Claims;
using System.Runtime.Versioning;
using Evritor.Reviewer.Data;

namespace Evritor.Reviewer.Api.Controllers.Addons
{
    public interface ISecurityAddonService
    {
        Task<SecurityAddonConfig> GetConfigAsync();
        Task SetConfigAsync(SecurityAddonConfig doc);
        Task<SecurityAddonConfig> TestActiveDirectory(SecurityAddonConfig config);
        Task<GroupResult> ActiveDirectoryGetGroupsAsync(GroupResult request);
        Task<LdapUser> ActiveDirectoryGetUserAsync(string login);
        /// <summary>
        /// Takes the result of an earlier sign-in, of the type CheckPasswordSignInAsync returns,
        /// along with the login details.
        /// </summary>
        Task<ReviewerUser> LoginAsync(LoginInfo model, AuthenticationResult res);
        Task<AuthenticationResult> CheckPasswordSignInAsync(string login, string password, bool rememberMe);
        Task<List<OrganizationUnit>> GetOrganisationUnits(SecurityAddonConfig config, string ou);
    }
}
