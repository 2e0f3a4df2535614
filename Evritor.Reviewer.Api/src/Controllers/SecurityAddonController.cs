/*
 * Exposes HTTP endpoints for external directory login settings, revision and permission listings,
 * and the management of role groups held in an ElasticRoleGroupStore. Role endpoints check the
 * name with HasInvalidChars, then check case-insensitive uniqueness, then require at least one
 * permission before saving through SetAsync. Renaming or deleting a group also rewrites each user
 * record that carries a copy of that group, matched by Id, so user data stays in step with the
 * store. Directory settings are read and tested through ISecurityAddonService, which loads the
 * stored config on every call rather than caching it here. Failures return NotOk with translated
 * messages whose placeholders are filled by plain string replacement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Evritor.Reviewer.Api.Controllers.Addons;
using Evritor.Reviewer.Data;
using Evritor.Reviewer.Api.Hosting.Authentication;
using Evritor.Reviewer.Api.Hosting.Email;
using Evritor.Reviewer.Api.Models;
using Evritor.Reviewer.Services.Enumerations;
using Evritor.Reviewer.Services.Interfaces;

namespace Evritor.Reviewer.Api.Controllers
{
    /// <summary>
    /// Every action needs an authenticated user unless it is marked AllowAnonymous, and most
    /// actions also demand a named role.
    /// </summary>
    [Authorize]
    [AuditorAddonRequirement]
    public class SecurityAddonController : ReviewerController
    {
        private IHttpContextAccessor _httpContextAccessor;
        private UserManager<ReviewerUser> _userManager;
        /// <summary>
        /// The RoleManager's Roles are the individual permissions, while the group store below
        /// holds the bundles of permissions that this API calls roles.
        /// </summary>
        private RoleManager<ReviewerRole> _permissionsManager;
        private readonly AspNetCore.Identity.ElasticSearch.ElasticRoleGroupStore<ReviewerUser, ReviewerRole> _roleManager;
        private IReviewerMailSender _emailSender;
        private IGroups _groups;
        private readonly ISecurityAddonService _securityAddonService;
        private readonly ITranslations _translations;
        private readonly IRevisionService _revisionService;

        public SecurityAddonController(IHttpContextAccessor httpContextAccessor, UserManager<ReviewerUser> userManager,
        RoleManager<ReviewerRole> permissionsManager, AspNetCore.Identity.ElasticSearch.ElasticRoleGroupStore<ReviewerUser, ReviewerRole> roleManager, IReviewerMailSender emailSender, IGroups groups, ISecurityAddonService securityAddonService, ITranslations translations, IRevisionService revisionService)
        {
            _httpContextAccessor = httpContextAccessor;
            _userManager = userManager;
            _permissionsManager = permissionsManager;
            _roleManager = roleManager;
            _emailSender = emailSender;
            _groups = groups;
            _securityAddonService = securityAddonService;
            _translations = translations;
            _revisionService = revisionService;
        }

        /// <summary>
        /// Anonymous so a login page can ask which providers to offer. The list is empty unless a
        /// directory config exists, is valid and is enabled, in which case it holds one LDAP entry
        /// named by its NetbiosName.
        /// </summary>
        [HttpGet]
        [AllowAnonymous]
        [Route("api/securityAddon/externalAuth")]
        public async Task<IActionResult> GetExternalAuth()
        {
            var result = new List<ExternalAuthModel>();
            var c = await _securityAddonService.GetConfigAsync().ConfigureAwait(false);
            if (c.ActiveDirectoryConfig != null && c.ActiveDirectoryConfig.ConfigIsValid && c.ActiveDirectoryConfig.Enable)
            {
                result.Add(new ExternalAuthModel { ProviderKey = "LDAP", DisplayName = c.ActiveDirectoryConfig.NetbiosName });
            }
            return Ok(result);
        }
        
        [HttpGet]
        [Authorize(Roles = "canmanageactivedirectory")]
        [Route("api/securityAddon/config")]
        public async Task<IActionResult> GetConfig()
        {
            var c = await _securityAddonService.GetConfigAsync().ConfigureAwait(false);
            return Ok(c);
        }

        /// <summary>
        /// Loads the stored config on each request and passes it, together with the requested ou,
        /// to the service that performs the lookup.
        /// </summary>
        [HttpGet]
        [Authorize(Roles = "canmanageactivedirectory")]
        [Route("api/securityAddon/organisationUnits")]
        public async Task<IActionResult> GetOrganisationUnits(string ou) 
        {
            var c = await _securityAddonService.GetConfigAsync().ConfigureAwait(false);
            var a = await _securityAddonService.GetOrganisationUnits(c, ou).ConfigureAwait(false);
            return Ok(a);
        }
       

        /// <summary>
        /// Only the inner SecurityAddonConfig of the signed body is handed to the service for
        /// saving.
        /// </summary>
        [HttpPost]
        [Authorize(Roles = "canmanageactivedirectory")]
        [Route("api/securityAddon/config")]
        [MustFeature("canmanageactivedirectory", AspNetCore.Identity.ElasticSearch.ElasticUserHistoryType.SecurityAdonConfigChanges, "Update AD config", false, true)]
        public async Task<IActionResult> SetConfig([FromBody]SecurityAddonConfigSigned config)
        {
            await _securityAddonService.SetConfigAsync(config.SecurityAddonConfig).ConfigureAwait(false);
            return Ok(new { Result = true });
        }

        /// <summary>
        /// Carries no role requirement of its own, so the class-level checks are the only ones
        /// applied.
        /// </summary>
        [HttpGet]
        [Route("api/securityAddon/revisions")]
        public async Task<IActionResult> GetRevisions()
        {
            var result = await _revisionService.GetRevisionsAsync().ConfigureAwait(false);
            return Ok(result);
        }

        [HttpGet]
        [Authorize(Roles = "canmanageuseraccounts,canmanageroles")]
        [Route("api/securityAddon/permissions")]
        public async Task<IActionResult> GetPermissions()
        {
            // Permissions are sorted by name and materialized before they are returned.
            var Roles = _permissionsManager.Roles.OrderBy(x => x.Name).ToList();
            return Ok(Roles);
        }
        
        [HttpGet]
        [Authorize(Roles="canmanageroles")]
        [Route("api/securityAddon/roles")]
        public async Task<IActionResult> GetRoles()
        {
            var Roles = _roleManager.Groups.OrderBy(x=>x.Name).ToList();    
            return Ok(Roles);
        }

        [HttpGet]
        [Authorize(Roles = "canmanageroles")]
        [Route("api/securityAddon/group")]
        public async Task<IActionResult> GetGroup(string Id)
        {
            // An unknown Id is not an error; the response is Ok with a null body.
            var group = _roleManager.Groups.FirstOrDefault(x=>x.Id == Id);
            if(group != null && group.ExternalGroups != null)
            {
                // External links are reordered by name on the returned object so clients receive
                // them alphabetically.
                group.ExternalGroups = group.ExternalGroups.OrderBy(x=>x.Name).ToList();
            }
            return Ok(group);
        }

     
        
        [HttpPost]
        [Authorize(Roles = "canmanageroles")]
        [Route("api/securityAddon/addRole")]
        [MustFeature("canmanageroles", AspNetCore.Identity.ElasticSearch.ElasticUserHistoryType.Roles, "Add new Role", true, false)]
        public async Task<IActionResult> AddRole([FromBody]ElasticUserRoleSigned rolePermissions)
        {
            var role = rolePermissions.ElasticUserRoleGroup;
            // Checks run in a fixed order: invalid characters, then a taken name, then an empty
            // permission list. Only a name that passes all three is saved.
            if (!HasInvalidChars(role.Name))
            {
                // Names are compared in lower case, so "Admins" is rejected when "admins" already
                // exists. ToList loads every group into memory before the comparison.
                if (_roleManager.Groups.ToList().Any(x => x.Name.ToLowerInvariant() == role.Name.ToLowerInvariant()))
                {
                    return NotOk(new { Error = _translations.Translate(TranslationKey.errRoleNameTaken, "none").Replace("%g%",role.Name) });
                }

                // A role group must contain at least one permission.
                if(!rolePermissions.ElasticUserRoleGroup.Roles.Any())
                {
                    return NotOk(new { Error = _translations.Translate(TranslationKey.errRoleHasAtLeastOne, "none").Replace("%g%", role.Name) });
                }

                await _roleManager.SetAsync(role).ConfigureAwait(false);
                return Ok(true);
            }
            return NotOk(new { Error = _translations.Translate(TranslationKey.errRoleInvalidChars, "none").Replace("%g%", role.Name) });
        }

        [HttpPost]
        [Authorize(Roles = "canmanageroles")]
        [Route("api/securityAddon/role")]
        [MustFeature("canmanageroles", AspNetCore.Identity.ElasticSearch.ElasticUserHistoryType.Roles, "Update Role", true, false)]
        public async Task<IActionResult> SetRole([FromBody]ElasticUserRoleSigned rolePermissions)
        {
            var role = rolePermissions.ElasticUserRoleGroup;
            if (!HasInvalidChars(role.Name))
            {
                // The group's own Id is excluded, so saving a group without changing its name does
                // not count as a clash with itself.
                if (_roleManager.Groups.ToList().Any(x => x.Name.ToLowerInvariant() == role.Name.ToLowerInvariant() && x.Id != role.Id))
                {
                    return NotOk(new { Error = _translations.Translate(TranslationKey.errRoleNameTaken, "none").Replace("%g%", role.Name) });
                }
                
                if (!rolePermissions.ElasticUserRoleGroup.Roles.Any())
                {
                    return NotOk(new { Error = _translations.Translate(TranslationKey.errRoleHasAtLeastOne, "none").Replace("%g%", role.Name) });
                }

                await _roleManager.SetAsync(role).ConfigureAwait(false);
                // Users keep their own copy of each group's name, so every user linked to this Id
                // is updated and saved one at a time after the group itself is stored.
                var users = _userManager.Users.Where(x => x.Groups.Any(y => y.Id == role.Id));
                foreach (var u in users)
                {
                    // First cannot come up empty here, because the query above selected users
                    // whose Groups contain this same Id.
                    u.Groups.First(x=>x.Id == role.Id).Name = role.Name;
                    await _userManager.UpdateAsync(u).ConfigureAwait(false);
                }
                return Ok(true);
            }
            return NotOk(new { Error = _translations.Translate(TranslationKey.errRoleInvalidChars, "none").Replace("%g%", role.Name) });
        }

        [HttpPost]
        [Authorize(Roles = "canmanageroles")]
        [Route("api/securityAddon/delRole")]
        [MustFeature("canmanageroles", AspNetCore.Identity.ElasticSearch.ElasticUserHistoryType.Roles, "Remove Role", true, false)]
        public async Task<IActionResult> DelRole([FromBody]ElasticUserRoleSigned groupSigned)
        {
            var role = groupSigned.ElasticUserRoleGroup;
            var roleToRemove = _roleManager.Groups.FirstOrDefault(x => x.Id == role.Id);
            // A group that is missing or marked BuiltIn cannot be deleted.
            if (roleToRemove == null || roleToRemove.BuiltIn)
            {
                return NotOk(new { Error = _translations.Translate(TranslationKey.errRoleDelete, "none").Replace("%g%", role.Name) });
            }
            var users = _userManager.Users.Where(x => x.Groups.Any(g => g.Id == roleToRemove.Id));

            // Counts local users who would be left with no group at all. A local user whose only
            // group is Editors blocks deletion of Editors, while a user in both Editors and
            // Viewers, or any external-login user, does not.
            var usersWithThisRole = users.Where(u => u.Groups.Count <= 1 && !u.IsExternalLogin).ToList();
            if (usersWithThisRole.Count > 0)
            {
                // This error is passed to NotOk as a bare string rather than as an object with an
                // Error property. %R% becomes the role name and %n% the number of affected users.
                return NotOk(_translations.Translate(TranslationKey.errRoleCantDelete_UsersAffected, "none")
                    .Replace("%R%", role.Name).Replace("%n%", usersWithThisRole.Count.ToString()));
            }

            // The group is unlinked from every remaining user before the group itself is removed
            // from the store.
            foreach (var u in users)
            {
                u.Groups.RemoveAll(g => g.Id == role.Id);
                await _userManager.UpdateAsync(u).ConfigureAwait(false);
            }
            await _roleManager.RemoveAsync(role).ConfigureAwait(false);
            return Ok(true);
        }


        [HttpPost]
        [Authorize(Roles = "canmanageuseraccounts")]
        [Route("api/securityAddon/externalGroups")]
        public async Task<IActionResult> GetExternalGroups([FromBody]GroupResult request)
        {
            try
            {
                var c = await _securityAddonService.ActiveDirectoryGetGroupsAsync(request).ConfigureAwait(false);
                return Ok(c);
            }
            catch (Exception ex)
            {
                // The inner message is wrapped in parentheses. When there is no inner exception
                // the parentheses stay empty, for example "Timeout ()".
                return NotOk(new { Message = ex.Message + " (" + ex.InnerException?.Message + ")" });
            }
        }

        [HttpPost]
        [Authorize(Roles = "canmanageroles")]
        [Route("api/securityAddon/addExternalGroup")]
        [MustFeature("canmanageroles", AspNetCore.Identity.ElasticSearch.ElasticUserHistoryType.Roles, "Link external group", true, false)]
        public async Task<IActionResult> AddExternalGroups([FromBody]ElasticExternalGroupSigned externalGroup)
        {
            // The target group is found through the GroupId carried inside the external group. An
            // unknown GroupId changes nothing but still returns true.
            var group = _roleManager.Groups.FirstOrDefault(x => x.Id == externalGroup.ExternalGroup.GroupId);
            if (group != null)
            {
                if (group.ExternalGroups == null)
                {
                    group.ExternalGroups = new List<AspNetCore.Identity.ElasticSearch.ElasticExternalGroup>();
                }
                // No duplicate check is made, so linking the same external group twice stores it
                // twice.
                group.ExternalGroups.Add(externalGroup.ExternalGroup);
                await _roleManager.SetAsync(group).ConfigureAwait(false);
            }
            return Ok(true);
        }

        [HttpPost]
        [Authorize(Roles = "canmanageroles")]
        [Route("api/securityAddon/delExternalGroup")]
        [MustFeature("canmanageroles", AspNetCore.Identity.ElasticSearch.ElasticUserHistoryType.Roles, "Unlink external group", true, false)]
        public async Task<IActionResult> DelExternalGroups([FromBody]ElasticExternalGroupSigned externalGroup)
        {
            var group = _roleManager.Groups.FirstOrDefault(x => x.Id == externalGroup.ExternalGroup.GroupId);
            if (group != null)
            {
                if(group.ExternalGroups == null)
                {
                    group.ExternalGroups = new List<AspNetCore.Identity.ElasticSearch.ElasticExternalGroup>();
                }
                // A link is removed only when both ExternalType and Id match, and every matching
                // entry goes, duplicates included.
                group.ExternalGroups.RemoveAll(x => x.ExternalType == externalGroup.ExternalGroup.ExternalType && x.Id == externalGroup.ExternalGroup.Id);
                await _roleManager.SetAsync(group).ConfigureAwait(false);
            }
            return Ok(true);
        }

        [HttpGet]
        [Authorize(Roles = "canmanageroles")]
        [Route("api/securityAddon/usersUsingOnlyThisRole")]
        public async Task<IActionResult> UsersUsingOnlyThisRole(string id)
        {
            // Counts users whose only group is this one. Unlike the check in DelRole,
            // external-login users are included in the count.
            var group = _userManager.Users.Where(x => x.Groups != null && x.Groups.Count == 1 && x.Groups.Any(g => g.Id == id));
            return Ok(group.Count());
        }

        [HttpPost]
        [Authorize(Roles = "canmanageactivedirectory")]
        [Route("api/securityAddon/testAd")]
        public async Task<IActionResult> TestAd([FromBody] SecurityAddonConfig config)
        {
            try
            {
                // The password is replaced for this test only when the client typed a new one,
                // meaning UpdatedPassword is non-empty and differs from the stored encrypted
                // value.
                if (!String.IsNullOrEmpty(config.ActiveDirectoryConfig.UpdatedPassword) && config.ActiveDirectoryConfig.UpdatedPassword != config.ActiveDirectoryConfig.EncryptedPassword)
                {
                    config.ActiveDirectoryConfig.Password = config.ActiveDirectoryConfig.UpdatedPassword;
                }
                // Any exception from the test is turned into NotOk carrying just the exception
                // message.
                var result = await _securityAddonService.TestActiveDirectory(config).ConfigureAwait(false);
                // UpdatedPassword is cleared on the returned config so the typed password is not
                // sent back to the client.
                result.ActiveDirectoryConfig.UpdatedPassword = string.Empty;
                return Ok(result);
            }
            catch (Exception ex)
            {
                return NotOk(new { Message = ex.Message });
            }
        }

        /// <summary>
        /// Returns true as soon as any listed character appears in the input. Space is in the list,
        /// so "Sales Team" is rejected while "Sales_Team" and "Sales-Team" pass. A null input
        /// throws at the Contains call.
        /// </summary>
        public static bool HasInvalidChars(string input)
        {
            string invalidChars = "`¬|!\\£€$%^&*()=+[]{};:'@#~,<>/? ";
            foreach (var c in invalidChars)
            {
                if (input.Contains(c))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
