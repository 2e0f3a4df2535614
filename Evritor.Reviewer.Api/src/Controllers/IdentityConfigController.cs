/*
 * Exposes role-gated HTTP endpoints for administering identity settings, user accounts, sites with
 * their group and external-group links, user history logs and live sessions. Security settings
 * live in one options document, which handlers read from and write to the options store, and many
 * account actions consult it at run time for SMTP, password and lockout rules. Most user changes
 * go through the ASP.NET Core Identity user manager as load, mutate, update, and many handlers
 * then reload the user to return the stored state. Changes to user sites or group memberships, or
 * to sites and their groups, end with a rebuild of the OPC UA data access tree. Handlers marked
 * MustFeature take signed request wrappers, and GetUserId pulls the target user id from the
 * signature reason or from the body.
 */
using AspNetCore.Identity.ElasticSearch;
using AspNetCore.Identity.ElasticSearch.Models;
using Evritor.Reviewer.Api.Controllers.Addons;
using Evritor.Reviewer.Api.Extensions;
using Evritor.Reviewer.Api.Hosting;
using Evritor.Reviewer.Api.Hosting.Authentication;
using Evritor.Reviewer.Api.Hosting.Email;
using Evritor.Reviewer.Api.Hosting.Sessions;
using Evritor.Reviewer.Api.Models;
using Evritor.Reviewer.Api.Models.Queries;
using Evritor.Reviewer.Api.Models.Results;
using Evritor.Reviewer.Common;
using Evritor.Reviewer.Data;
using Evritor.Reviewer.Data.Events;
using Evritor.Reviewer.Domain;
using Evritor.Reviewer.OpcUa.Interfaces;
using Evritor.Reviewer.Services;
using Evritor.Reviewer.Services.Hubs;
using Evritor.Reviewer.Services.Interfaces;
using Newtonsoft.Json;
using NextGen.LicenseManager.Api.Services;
using Brick = NextGen.LicenseManager.Api.Services.Brick;
using Quartz;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using NormeTra.UaServer;
using Microsoft.AspNetCore.Http;
using Evritor.Reviewer.Services.Enumerations;
using System.ServiceProcess;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Primitives;
using CardSites = Evritor.Reviewer.Api.Models.CardSites;
using Group = Evritor.Reviewer.Domain.Group;
using System.ComponentModel.Design;
using Microsoft.AspNetCore.Antiforgery;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Options;

namespace Evritor.Reviewer.Api.Controllers
{
    /// <summary>
    /// Every action requires an authenticated caller unless it carries AllowAnonymous; an
    /// action-level Authorize with a comma-separated role list admits any one of those roles, while
    /// two separate Authorize attributes on one action must both be satisfied.
    /// </summary>
    [Authorize]
    public class IdentityConfigController : ReviewerController
    {
        private readonly IUserProfile _userProfile;
        private IWebHostEvent _webHostEvent;
        private IConfiguration _configuration;
        private IHttpContextAccessor _httpContextAccessor;
        private IAntiforgery _antiforgery;
        private UserManager<ReviewerUser> _userManager;
        private RoleManager<ReviewerRole> _roleManager;
        /// <summary>
        /// Role group store; its Groups collection is the list used to resolve posted group ids
        /// into stored groups when creating users and to answer GetRoles.
        /// </summary>
        private readonly ElasticRoleGroupStore<ReviewerUser, ReviewerRole> _groupManager;
        /// <summary>
        /// Store for the single identity options document, read by most handlers for SMTP,
        /// password, lockout and email template settings.
        /// </summary>
        private ElasticIdentityOptionsStore<ReviewerUser, ReviewerRole> _elasticIdentityOptionsStore;
        private readonly ElasticUserHistoryStore<ReviewerUser, ReviewerRole> _elasticUserHistoryStore;
        private readonly ISyslogService _syslogService;
        /// <summary>
        /// Site store behind the site endpoints; each site also carries its list of linked external
        /// groups.
        /// </summary>
        private readonly ElasticSiteStore<ReviewerUser, ReviewerRole> _siteManager;
        private readonly ISecurityAddonService _securityAddonService;

        private IReviewerMailSender _emailSender;

        private IGroups _groups;
        private readonly ITranslations _translations;
        private readonly IPrinting _printing;
        /// <summary>
        /// Used to rebuild the OPC UA data access tree after site or group changes and to list or
        /// close OPC UA sessions.
        /// </summary>
        private readonly IOpcUaService _opcUaService;
        private readonly IInstrumentConfigService _instrumentConfigService;

        /// <summary>
        /// Receives every collaborator from dependency injection and only stores it; no store is
        /// queried while the controller is built.
        /// </summary>
        public IdentityConfigController(IUserProfile userProfile, IWebHostEvent webHostEvent,
            IConfiguration configuration, IHttpContextAccessor httpContextAccessor, IAntiforgery antiforgery,
            UserManager<ReviewerUser> userManager, RoleManager<ReviewerRole> roleManager, 
            ElasticRoleGroupStore<ReviewerUser, ReviewerRole> groupManager,
            IReviewerMailSender emailSender, ElasticIdentityOptionsStore<ReviewerUser, ReviewerRole> elasticIdentityOptionsStore
            , ElasticUserHistoryStore<ReviewerUser, ReviewerRole> elasticUserHistoryStore
            , ISyslogService syslogService
,            ElasticSiteStore<ReviewerUser, ReviewerRole> siteManager
            , ISecurityAddonService securityAddonService
            , IGroups groups
            , ITranslations translations
            , IPrinting printing
            , IOpcUaService opcUaService
            , IInstrumentConfigService instrumentConfigService)
        {
            _userProfile = userProfile;
            _webHostEvent = webHostEvent;
            _configuration = configuration;
            _httpContextAccessor = httpContextAccessor;
            _antiforgery = antiforgery;
            _userManager = userManager;
            _roleManager = roleManager;
            _groupManager = groupManager;
            _emailSender = emailSender;
            _elasticIdentityOptionsStore = elasticIdentityOptionsStore;
            _elasticUserHistoryStore = elasticUserHistoryStore;
            _syslogService = syslogService;
            _siteManager = siteManager;
            _groups = groups;
            _securityAddonService = securityAddonService;
            _translations = translations;
            _printing = printing;
            _opcUaService = opcUaService;
            _instrumentConfigService = instrumentConfigService;
        }

        /// <summary>
        /// Returns the whole stored options document, SMTP section and email templates included, to
        /// callers holding either listed role.
        /// </summary>
        [HttpGet] //need, should not be deleted even if unused
        [Authorize(Roles = "caneditaccessmanagement,canmanageuseraccounts")]
        [Route("api/identityConfig")]
        public async Task<IActionResult> Get()
        {
             var config = await _elasticIdentityOptionsStore.GetAsync().ConfigureAwait(false);

            return Ok(config);
        }

        /// <summary>
        /// Copies only FoundationRequiresPassword into a fresh options object, so this response,
        /// open to any signed-in user, carries no other stored setting beyond the defaults of a new
        /// instance.
        /// </summary>
        [HttpGet]
        [Route("api/identityFoundationConfig")]
        public async Task<IActionResult> GetFoundation()
        {
            var config = await _elasticIdentityOptionsStore.GetAsync().ConfigureAwait(false);

            var foundationConfig = new ElasticIdentityOptions();
            foundationConfig.FoundationRequiresPassword = config.FoundationRequiresPassword;

            return Ok(foundationConfig);
        }


        /// <summary>
        /// Read-modify-write of one flag: the stored document is loaded, or a new one made when
        /// none exists, only FoundationRequiresPassword is replaced, and the full document is
        /// written back so every other setting survives.
        /// </summary>
        [HttpPost]
        [Authorize(Roles = "caneditaccessmanagement")]
        [Route("api/identityFoundationConfig")]
        public async Task<IActionResult> SetFoundation([FromBody]ElasticIdentityOptions doc)
        {
            var oldConfig = await _elasticIdentityOptionsStore.GetAsync().ConfigureAwait(false);
            if (oldConfig == null)
            {
                oldConfig = new ElasticIdentityOptions();
            }
            oldConfig.FoundationRequiresPassword = doc.FoundationRequiresPassword;
            await _elasticIdentityOptionsStore.SetAsync(oldConfig).ConfigureAwait(false);
            return Ok(true);
        }

        /// <summary>
        /// Same narrowing as GetFoundation, but the only stored value copied out is SignAuthConfig.
        /// </summary>
        [HttpGet]
        [Route("api/identity21CfrConfig")]
        public async Task<IActionResult> Get21Cfr()
        {
            var config = await _elasticIdentityOptionsStore.GetAsync().ConfigureAwait(false);

            var foundationConfig = new ElasticIdentityOptions();
            foundationConfig.SignAuthConfig = config.SignAuthConfig;

            return Ok(foundationConfig);
        }

        /// <summary>
        /// Reachable without signing in; only the password section of the stored document is
        /// returned.
        /// </summary>
        [HttpGet] //need, should not be deleted even if unused
        [AllowAnonymous]
        [Route("api/identityConfig/pwPolicy")]
        public async Task<IActionResult> GetPwPolicy()
        {
            var config = await _elasticIdentityOptionsStore.GetAsync().ConfigureAwait(false);

            return Ok(config.Password);
        }

        /// <summary>
        /// Also anonymous; only the system use notification section is copied into an otherwise new
        /// options object.
        /// </summary>
        [HttpGet] //need, should not be deleted even if unused
        [AllowAnonymous]
        [Route("api/identityConfig/getUseNotification")]
        public async Task<IActionResult> GetUseNotification()
        {
            var config = await _elasticIdentityOptionsStore.GetAsync().ConfigureAwait(false);
            var noticeConfig = new ElasticIdentityOptions();
            noticeConfig.SystemUseNotificationConfig = config.SystemUseNotificationConfig;
            return Ok(noticeConfig);
        }

        /// <summary>
        /// Validates a full options document and saves it only when every check passes. Failed
        /// checks return 200 with success false and a message, except an invalid callback address,
        /// which returns NotOk. Checks run in order and stop at the first failure, so a document
        /// with both an HTML title and a short password reports only the HTML problem. Before
        /// saving, per-user password change dates are recomputed when the expiry period changes or
        /// Dfmea_15_1 is off.
        /// </summary>
        [HttpPost]
        [Authorize(Roles = "caneditaccessmanagement")]
        [MustFeature("caneditaccessmanagement", ElasticUserHistoryType.Other, "Update security policy", isForceQuestionKey: true)]
        [Route("api/identityConfig")]
        public async Task<IActionResult> Set([FromBody] ElasticIdentityOptionsSigned docSigned)
        {
            var doc = docSigned.Config;
            // The notification text is returned by the anonymous notification endpoint, so tags
            // are refused here; HasHTML decides what counts as a tag.
            if (HasHTML(doc.SystemUseNotificationConfig.Title) || HasHTML(doc.SystemUseNotificationConfig.Message))
            {
                return Ok(new { success = false, message = _translations.Translate(TranslationKey.No_HTML_Tags_In_Forms) });
            }

            var currentUser = await _httpContextAccessor.CurrentUser().ConfigureAwait(false);

            // A callback address, when given, must parse as an absolute http or https URI; it
            // becomes the prefix of the links built in AddUser, ConfirmEmail and ResetPassword. A
            // relative path or any other scheme is rejected with the translated hostname error.
            if (doc.Smtp != null && !string.IsNullOrEmpty(doc.Smtp.CallbackAddress))
            {
                if (!(Uri.TryCreate(doc.Smtp.CallbackAddress, UriKind.Absolute, out var uriResult) &&
                    (uriResult.Scheme == Uri.UriSchemeHttp || uriResult.Scheme == Uri.UriSchemeHttps)))
                {
                    return NotOk(_translations.Translate(TranslationKey.Invalid_hostname));
                }
            }

            // Each email template that is present is checked for tags in both title and message;
            // templates that are absent are skipped by this block.
            if (doc.Emails != null)
            {
                if (doc.Emails.AccountConfirmation != null)
                {
                    if (HasHTML(doc.Emails.AccountConfirmation.Title) || HasHTML(doc.Emails.AccountConfirmation.Message))
                        return Ok(new { success = false, message = _translations.Translate(TranslationKey.No_HTML_Tags_In_Forms) });
                }

                if (doc.Emails.ResetPassword != null)
                {
                    if (HasHTML(doc.Emails.ResetPassword.Title) || HasHTML(doc.Emails.ResetPassword.Message))
                        return Ok(new { success = false, message = _translations.Translate(TranslationKey.No_HTML_Tags_In_Forms) });
                }

                if (doc.Emails.ScheduledReport != null)
                {
                    if (HasHTML(doc.Emails.ScheduledReport.Title) || HasHTML(doc.Emails.ScheduledReport.Message))
                        return Ok(new { success = false, message = _translations.Translate(TranslationKey.No_HTML_Tags_In_Forms) });
                }
            }

            // Numeric policy bounds: required length at least 6, session timeout 5 to 30
            // inclusive, forgot-password period 10 to 1440 inclusive, and each required character
            // count not negative. A timeout of 30 passes and 31 fails; a period of 1440 passes and
            // 1441 fails.
            if (doc.Password.RequiredLength < 6)
            {
                return Ok(new { success = false, message = "Password : minimum length is 6 characters" });
            }

            if (doc.SessionTimeout < 5)
            {
                return Ok(new { success = false, message = "Session Timeout : minimum is 5 mn" });
            }
            if (doc.SessionTimeout > 30)
            {
                return Ok(new { success = false, message = "Session Timeout : maximum is 30 mn" });
            }

            if (doc.ForgotPasswordPeriod < 10 || doc.ForgotPasswordPeriod > 1440)
            {
                return Ok(new { success = false, message = "Forgot Password Period : minimum is 10 mn, max is 1440 mn (24h)" });
            }

            if (doc.Password.RequireDigit < 0)
            {
                return Ok(new { success = false, message = "Password : minimum is 0 numeric digit" });
            }

            if (doc.Password.RequireLowercase < 0)
            {
                return Ok(new { success = false, message = "Password : minimum is 0 lowercase character" });
            }

            if (doc.Password.RequireNonAlphanumeric < 0)
            {
                return Ok(new { success = false, message = "Password : minimum is 0 non-alphanumeric character" });
            }

            if (doc.Password.RequireUppercase < 0)
            {
                return Ok(new { success = false, message = "Password : minimum is 0 uppercase character" });
            }

            // Both templates must contain the #callbackUrl# placeholder, because AddUser,
            // ConfirmEmail and ResetPassword replace it with the generated link; each failure is
            // also written to the user log under the calling administrator.
            if (!doc.Emails.AccountConfirmation.Message.Contains("#callbackUrl#"))
            {
                await AddUserLog(currentUser, ElasticUserHistoryType.Other, AuthenticationErrorType.Error.ToString(), _translations.Translate(TranslationKey.This_mail_must_contain_callback_url)).ConfigureAwait(false);
                return Ok(new { success = false, message = _translations.Translate(TranslationKey.This_mail_must_contain_callback_url) });
            }

            if (!doc.Emails.ResetPassword.Message.Contains("#callbackUrl#"))
            {
                await AddUserLog(currentUser, ElasticUserHistoryType.Other, AuthenticationErrorType.Error.ToString(), _translations.Translate(TranslationKey.This_reset_mail_must_contain_callback_url)).ConfigureAwait(false);
                return Ok(new { success = false, message = _translations.Translate(TranslationKey.This_reset_mail_must_contain_callback_url) });
            }



            // The stored document is read only after validation, to compare the SMTP password and
            // the expiry period against the incoming values.
            var elasticIdentityOptions = await _elasticIdentityOptionsStore.GetAsync().ConfigureAwait(false);

            // A password equal to the stored value is left as is, so a client echoing back the
            // stored value does not get it encrypted again; a changed one is encrypted with a key
            // obtained through Utils and flagged with PasswordCryptoUpdated.
            if (doc.Smtp != null && !string.IsNullOrEmpty(doc.Smtp.Password) && doc.Smtp.Password != elasticIdentityOptions.Smtp.Password)
            {
                doc.Smtp.Password = Utils.Encrypt(doc.Smtp.Password, Utils.EncryptDecrypt(Utils.GetConst("kjhgkj")));
                doc.Smtp.PasswordCryptoUpdated = true;
            }

            // When the expiry period changes, each user with a password hash gets a new change
            // date: none when the period is 0 or the user never expires, otherwise the set date
            // plus the period, or now plus the period when no set date exists. Example: a password
            // set 10 days ago under a new 90-day period gets a change date 80 days from now. Each
            // user is saved separately.
            if (elasticIdentityOptions.Password.PasswordExpirationInDays != doc.Password.PasswordExpirationInDays)
            {
                var users = _userManager.Users.Where(x => !string.IsNullOrEmpty(x.PasswordHash));
                foreach (var u in users)
                {
                    if (doc.Password.PasswordExpirationInDays == 0 || u.PasswordNeverExpires)
                    {
                        u.ChangePasswordDate = null;
                    }
                    else
                    {
                        if (u.SetPasswordDate == null)
                        {
                            u.ChangePasswordDate = DateTime.Now.AddDays(doc.Password.PasswordExpirationInDays);
                        }
                        else
                        {
                            u.ChangePasswordDate = u.SetPasswordDate.Value.AddDays(doc.Password.PasswordExpirationInDays);
                        }
                    }

                    await _userManager.UpdateAsync(u).ConfigureAwait(false);
                }
            }

            // With Dfmea_15_1 off, the never-expires exemption is withdrawn from each user holding
            // it and the change date is recomputed by the same rule. This runs after the previous
            // loop, so a flagged user given no date there receives a real date here whenever the
            // period is above 0.
            if (!doc.Dfmea_15_1)
            {
                var users1 = _userManager.Users.Where(x => x.PasswordNeverExpires == true);
                foreach (var u in users1)
                {
                    u.PasswordNeverExpires = false;
                    if (doc.Password.PasswordExpirationInDays > 0)
                    {
                        if (u.SetPasswordDate == null)
                        {
                            u.ChangePasswordDate = DateTime.Now.AddDays(doc.Password.PasswordExpirationInDays);
                        }
                        else
                        {
                            u.ChangePasswordDate = u.SetPasswordDate.Value.AddDays(doc.Password.PasswordExpirationInDays);
                        }
                    }
                    else
                    {
                        u.ChangePasswordDate = null;
                    }
                    await _userManager.UpdateAsync(u).ConfigureAwait(false);
                }
            }

            // The document is saved only after the user updates, so if a user update throws, the
            // new settings are not stored. With the auditor addon licensed, AlerterHub is then
            // told to re-evaluate through CheckMustSignMustAuthStatus.
            await _elasticIdentityOptionsStore.SetAsync(doc).ConfigureAwait(false);
            if (Brick.Features.Any(x => x.Code == ReviewerFeatures.AuditorAddon))
            {
                AlerterHub.CheckMustSignMustAuthStatus();
            }
            return Ok(new { success = true });
        }


        /// <summary>
        /// Sends a test mail with the posted, unsaved SMTP settings and reports the outcome in the
        /// returned document's ConfigIsValid and LastConfigError fields rather than through the
        /// status code; nothing is written to the options store. Success and failure are both
        /// recorded in the user log.
        /// </summary>
        [HttpPost]
        [Authorize(Roles = "caneditaccessmanagement")]
        [Route("api/identityConfig/testSmtp")]
        public async Task<IActionResult> TestSmtp([FromBody]ElasticIdentityOptions doc)
        {
            var currentUser = await _httpContextAccessor.CurrentUser().ConfigureAwait(false);
            doc.Smtp.ConfigIsValid = true;
            // A bad callback address ends the test before any mail is attempted, returning the
            // document with the translated hostname error.
            if (doc.Smtp != null && !string.IsNullOrEmpty(doc.Smtp.CallbackAddress))
            {
                if (!(Uri.TryCreate(doc.Smtp.CallbackAddress, UriKind.Absolute, out var uriResult) &&
                  (uriResult.Scheme == Uri.UriSchemeHttp || uriResult.Scheme == Uri.UriSchemeHttps)))
                {
                    doc.Smtp.ConfigIsValid = false;
                    doc.Smtp.LastConfigError = _translations.Translate(TranslationKey.Invalid_hostname);
                    await AddUserLog(currentUser, ElasticUserHistoryType.Other, AuthenticationErrorType.Error.ToString(), _translations.Translate(TranslationKey.Invalid_hostname)).ConfigureAwait(false);
                    return NotOk(doc);
                }

            }


            var elasticIdentityOptions = await _elasticIdentityOptionsStore.GetAsync().ConfigureAwait(false);
            // The typed value is kept so the response can carry it back after the mail sender has
            // been given the encrypted form; encryption uses the same stored-value comparison as
            // in Set, but only when SMTP authentication is on.
            var typedPassword = doc.Smtp.Password;
            if (doc.Smtp != null && doc.Smtp.Authentication && !string.IsNullOrEmpty(doc.Smtp.Password) && doc.Smtp.Password != elasticIdentityOptions.Smtp.Password)
            {
                doc.Smtp.Password = Utils.Encrypt(doc.Smtp.Password, Utils.EncryptDecrypt(Utils.GetConst("kjhgkj")));
                doc.Smtp.PasswordCryptoUpdated = true;
            }

            // When the failure has an inner exception, its message replaces the outer one, so the
            // client sees the more specific cause of a wrapped failure.
            try
            {
                await _emailSender.SendEmailAsync(doc, doc.Smtp.ToTestAddress, "Reviewer", _translations.Translate(TranslationKey.This_is_the_content_of_your_mail)).ConfigureAwait(false);
                doc.Smtp.LastConfigError = string.Empty;
                doc.Smtp.ConfigIsValid = true;
                await AddUserLog(currentUser, ElasticUserHistoryType.Other, AuthenticationErrorType.Success.ToString(), _translations.Translate(TranslationKey.SMTP_test_succeed)).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                doc.Smtp.ConfigIsValid = false;
                var error = e.Message;
                if (e.InnerException != null)
                {
                    error = e.InnerException.Message;
                }
                doc.Smtp.LastConfigError = error;
                await AddUserLog(currentUser, ElasticUserHistoryType.Other, AuthenticationErrorType.Error.ToString(),
                    _translations.Translate(TranslationKey.SMTP_test_failed) + " : " + error).ConfigureAwait(false);
            }

            // Restores the value the client sent, so the response carries it instead of the
            // encrypted form produced above.
            doc.Smtp.Password = typedPassword;

            return Ok(doc);
        }

        /// <summary>
        /// Loads every non-autologin user, ordered by name, into memory and filters and pages
        /// there. Steps run as quick search, deleted state, role filter and paging last; TotalCount
        /// is the filtered count before paging, so the grid can show the number of pages.
        /// </summary>
        [HttpPost]
        [Authorize(Roles = "caneditaccessmanagement,canmanageuseraccounts")]
        [Route("api/identityConfig/users")]
        public async Task<IActionResult> GetUsers([FromBody] PageableQuery query)
        {
            var usersEnumerable = _userManager.Users.Where(x => !x.IsAutologin).OrderBy(x => x.UserName).ToList();
            // The search text is lowercased once here because QuickSearchInNameGroupOrSite
            // compares against it as is; a user matches on name, group names, site names or email
            // address.
            if (!string.IsNullOrEmpty(query.QuickSearch))
            {
                query.QuickSearch = query.QuickSearch.ToLowerInvariant();
                usersEnumerable = usersEnumerable.Where(x => QuickSearchInNameGroupOrSite(x, query) || x.Email?.Value.ToLowerInvariant().Contains(query.QuickSearch) == true).ToList();
            }

            // Deleted and active users are separate views: ShowDeleted returns only deleted users,
            // otherwise only those not marked deleted.
            if (query.ShowDeleted)
            {
                usersEnumerable = usersEnumerable.Where(x => x.Deleted == true).ToList();
            }
            else
            {
                usersEnumerable = usersEnumerable.Where(x => x.Deleted != true).ToList();
            }

            switch (query.SelectedRole)
            {
                case null:
                case "0": //Do nothing, case were get all roles
                    break;
                case "-1": //design no roles
                    usersEnumerable = usersEnumerable.Where(x => x.Groups == null || x.Groups.Any() == false).ToList();
                    break;
                default://get same roles only have received string value is the role Id
                    usersEnumerable = usersEnumerable.Where(x => x.Groups != null && x.Groups.Any(g => g.Id == query.SelectedRole)).ToList();
                    break;

            }

            // CurrentPage is one-based: page 3 with a page size of 20 skips 40 users and takes the
            // next 20; a page below 1 gives a negative skip, which Skip treats as zero.
            var users = usersEnumerable
                .Skip((query.CurrentPage - 1) * query.PageSize)
                    .Take(query.PageSize)
                .Select(x => new UserModel(x))
                .ToList();

            var res = new ElasticUsersResponse<UserModel> { TotalCount = usersEnumerable.Count, Users = users };
          
            return Ok(res);
        }

        /// <summary>
        /// Guarded by the OPC UA management role and limited to users with an empty Thumbprint.
        /// Matching is a case-insensitive substring of the user name; at most 20 names come back in
        /// alphabetical order. Example: 25 matches give 20 names, TotalCount 25 and LoadMore true.
        /// </summary>
        [HttpGet]
        [Authorize(Roles = "canmanageopcua")]
        [Route("api/identityConfig/users")]
        public async Task<IActionResult> GetUsersSearch(string search)
        {
            var users = _userManager.Users.Where(x => string.IsNullOrEmpty(x.Thumbprint));
            if (!string.IsNullOrEmpty(search))
            {
                // The query is rebuilt from the full user set rather than narrowed further, which
                // is why the Thumbprint condition is repeated.
                users = _userManager.Users.Where(x => string.IsNullOrEmpty(x.Thumbprint) && x.UserName.ToLower().Contains(search.ToLower()));
            }

            int maxResults = 20;

            var result = new UserSearchResult()
            {
                SearchText = search,
                TotalCount = users.Count(),
                LoadMore = users.Count() > maxResults,
                UserNames = users.Select(x => x.UserName).OrderBy(x => x).Take(maxResults).ToList()
            };

            return Ok(result);
        }

        /// <summary>
        /// Lists report recipients as id and name pairs ordered by name, capped at 9999, optionally
        /// narrowed by a case-insensitive user-name substring.
        /// </summary>
        [HttpPost]
        [Authorize(Roles = "cancreateeditscheduledreport")]
        [Route("api/identityConfig/usersWithEmail")]
        public async Task<IActionResult> GetUsersWithEmailSearch([FromBody] UserSearchQuery query)
        {
            var users = _userManager.Users.ToList();

            if (!string.IsNullOrEmpty(query.QuickSearch))
            {
                users = _userManager.Users.Where(x => x.UserName.ToLower().Contains(query.QuickSearch.ToLower())).ToList();
            }

            var maxResults = 9999;

            // A recipient must be neither deleted nor retired and must have an email that is both
            // confirmed and flagged to receive email reports.
            var uresults = users.Where(z => !z.Deleted && !z.Retired && z.Email != null && z.Email.Confirmed == true && z.Email.CanReceiveEmailReports == true);
            var result = new UsersWithIdsSearchResult()
            {
                Users = uresults.Select(x => new UserWithId() { UserId = x.Id, UserName = x.UserName }).OrderBy(x => x.UserName).Take(maxResults).ToList()
            };

            return Ok(result);
        }

        /// <summary>
        /// Returns the stored user, or null inside a 200 response when the id is unknown or belongs
        /// to an autologin account.
        /// </summary>
        [HttpGet]
        [Authorize(Roles = "canmanageuseraccounts")]
        [Route("api/identityConfig/user/{id}")]
        public async Task<IActionResult> GetUser(string id)
        {
            var user = _userManager.Users.FirstOrDefault(x => !x.IsAutologin && x.Id == id);

            return Ok(user);
        }

        /// <summary>
        /// True when the user manager resolves the address to any user, external-login accounts
        /// included.
        /// </summary>
        [HttpGet]
        [Authorize(Roles = "canmanageuseraccounts")]
        [Route("api/identityConfig/emailExists")]
        public async Task<IActionResult> EmailExists(string email)
        {
            var user = await _userManager.FindByEmailAsync(email).ConfigureAwait(false);
            return Ok(user != null);
        }

        /// <summary>
        /// True when the user manager resolves the name to any user, external-login accounts
        /// included.
        /// </summary>
        [HttpGet]
        [Authorize(Roles = "canmanageuseraccounts")]
        [Route("api/identityConfig/userExists")]
        public async Task<IActionResult> UserExists(string userName)
        {
            var user = await _userManager.FindByNameAsync(userName).ConfigureAwait(false);
            return Ok(user != null);
        }

        /// <summary>
        /// Applies an edited user model onto the stored user. The target id comes from GetUserId
        /// and the edit is merged by UserModel.ToReviewerUser; the method then refuses retired
        /// users and email or user name clashes, handles an email change, logs group changes,
        /// saves, mails a confirmation when needed, and rebuilds the OPC UA tree when site or group
        /// membership changed. It returns the reloaded user.
        /// </summary>
        [HttpPost]
        [Authorize(Roles = "canmanageuseraccounts")]
        [MustFeature("canmanageuseraccounts", ElasticUserHistoryType.Other, "Update user", isForceQuestionKey: true)]

        [Route("api/identityConfig/user")]
        public async Task<IActionResult> SetUser([FromBody] UserChangeRequestSigned userChangeRequestSigned)
        {
            var auditorAddon = Brick.Features.Any(x => x.Code == ReviewerFeatures.AuditorAddon);
            bool sendConfirmation = false;
            var oldUser = await _userManager.FindByIdAsync(GetUserId(userChangeRequestSigned));

            // The old address is captured before merging so a change can be detected below; a user
            // without an email object compares as the empty string.
            var oldEmail = string.Empty;
            if(oldUser.Email != null)
            {
                oldEmail = oldUser.Email.Value;
            }

            var user = UserModel.ToReviewerUser(oldUser, userChangeRequestSigned.User);
            
            var users = _userManager.Users;

            // Retired accounts are frozen: any edit is refused with the UserRetired code before
            // anything is stored.
            if(oldUser.Retired == true)
            {
                return NotOk("UserRetired");
            }

            // Email clashes are checked only when the new email has a value and some stored user
            // shares this user's external-login flag; the check then looks for another user whose
            // normalized email equals the new value, ignoring case.
            if (user.Email != null && !string.IsNullOrEmpty(user.Email.Value) && users.Any(x => x.IsExternalLogin == user.IsExternalLogin) ?
                users.Any(x => x.Id != user.Id && x.Email != null && (x.Email.Normalized.ToUpperInvariant() == user.Email.Value.ToUpperInvariant())) : false)
            {
                return NotOk("EmailExists");
            }
            // A missing user name is refused, as is a name held by another user with the same
            // external-login flag, compared without case; a local and an external account may
            // therefore share a name.
            if(user.UserName==null|| users.Any(x => x.Id != user.Id && x.IsExternalLogin == user.IsExternalLogin && x.UserName.ToLowerInvariant()==user.UserName.ToLowerInvariant()))
            {
                return NotOk("UserNameExist");
            }
            
            var currentUser = await _httpContextAccessor.CurrentUser().ConfigureAwait(false);
            
            // A new or changed address is marked unconfirmed and triggers a confirmation mail
            // after saving. Otherwise, when the old user had an email object, an empty submitted
            // email is stored as null rather than an empty object.
            if (user.Email != null && user.Email.Value != oldEmail)
            {
                sendConfirmation = true;
                user.Email.Confirmed = false;
                user.Email.ConfirmedOn = null;
            }
            else if (oldUser.Email!=null)
            {
                if (user.Email == null || string.IsNullOrEmpty(user.Email.Value))
                {
                    user.Email = null;
                }
            }

            // Group-change log entries are written before the update, so they exist even if the
            // save below fails.
            await SendUserEmails(user, oldUser, currentUser, auditorAddon).ConfigureAwait(false);

            await _userManager.UpdateAsync(user).ConfigureAwait(false);

            // ConfirmEmail runs after UpdateAsync because it reloads the user from the store and
            // must see the new address; it resolves the id from the same signed request. Its
            // result, SMTP error included, is discarded here.
            if (sendConfirmation)
            {
                await ConfirmEmail(userChangeRequestSigned).ConfigureAwait(false);
            }

            // Membership is compared as sorted id lists, so reordering sites or groups does not
            // count as a change; only an added or removed id triggers the OPC UA data access
            // rebuild.
            var updatedUser = await _userManager.FindByIdAsync(user.Id).ConfigureAwait(false);
            if(!(oldUser.Sites.Select(x=>x.Id).OrderBy(x=>x).ToList().SequenceEqual(
                updatedUser.Sites.Select(x => x.Id).OrderBy(x => x).ToList()) 
                && 
                oldUser.Groups.Select(x => x.Id).OrderBy(x => x).ToList().SequenceEqual(
                updatedUser.Groups.Select(x => x.Id).OrderBy(x => x).ToList())))
            {
                _opcUaService.UpdateOpcTree("DataAccess");
            }

            await _userManager.GetRolesAsync(updatedUser).ConfigureAwait(false);
            return Ok(updatedUser);
        }



        /// <summary>
        /// Creates a local account. The password arrives AES-encrypted with a one-time server
        /// secret tied to the request Uuid. With SMTP enabled and an email given, the account gets
        /// no password and a confirmation mail is sent; otherwise the decrypted password is set
        /// through a reset token. The response holds the reloaded user and a mailSent flag.
        /// </summary>
        [HttpPut]
        [Authorize(Roles = "canmanageuseraccounts")]
        [MustFeature("canmanageuseraccounts", ElasticUserHistoryType.CreateUser, "Create new account", isForceQuestionKey: true)]
        [Route("api/identityConfig/user")]
        public async Task<IActionResult> AddUser([FromBody] ReviewerUserModelSigned userModelSigned)
        {
            if (userModelSigned == null || userModelSigned.User == null)
            {
                return new BadRequestResult();
            }

            string serverSecret = string.Empty;
            // TryRemove makes the secret single-use: a second request with the same Uuid finds
            // nothing, leaving serverSecret null for the decryption call.
            ReviewerWebHostBuilder.CurrentSignAuthSessions.TryRemove(userModelSigned.User.Uuid, out serverSecret);
            var decryptedPassword = Utils.DecryptStringAES(userModelSigned.User.Password, serverSecret);
            var userId = userModelSigned.User.UserName;
            var email = userModelSigned.User.Email;
            var groups = userModelSigned.User.Groups;

            // Existing external-login accounts are tolerated for both email and user name; only a
            // local account with the same email or name blocks creation.
            if (!string.IsNullOrEmpty(email))
            {
                var existingEmail = await _userManager.FindByEmailAsync(email).ConfigureAwait(false); 
                if (existingEmail!=null && !existingEmail.IsExternalLogin)
                {
                    return NotOk(new { message = $"Email '{email}' already exists" });
                }
            }
            var existingUser = await _userManager.FindByNameAsync(userId).ConfigureAwait(false);
            if (existingUser!=null && !existingUser.IsExternalLogin)
            {
                return NotOk(new { message = $"UserName '{userId}' already exists" });
            }

            var currentUser = await _httpContextAccessor.CurrentUser().ConfigureAwait(false);
            var allGroups = _groupManager.Groups;
            // Posted groups are resolved by id against the stored group list, so only each posted
            // group's id is used; the new user gets a fresh GUID as its id.
            var user = new ReviewerUser
            {
                Id = Guid.NewGuid().ToString(),
                Email = string.IsNullOrEmpty(email) ? null : new ElasticConfirmation
                {
                    Value = email
                },
                UserName = userId,
                PasswordNeverExpires = userModelSigned.User.PasswordNeverExpires,
                Groups = groups.Select(x => allGroups.FirstOrDefault(y => y.Id == x.Id)).ToList()
            };

            var config = await _elasticIdentityOptionsStore.GetAsync().ConfigureAwait(false);

            // Without the confirmation-mail path a password is mandatory, and ChangePasswordDate
            // is set to DateTimeOffset.MinValue, the same marker ForceChangePassword writes,
            // putting the first change date in the past.
            if (!config.Smtp.Enable || string.IsNullOrEmpty(email))
            {
                if (string.IsNullOrEmpty(decryptedPassword))
                {
                    throw new ArgumentException("A password is required");
                }

                user.ChangePasswordDate = DateTimeOffset.MinValue;
            }

            // CreateAsync runs without a password; when one is used it is applied afterwards
            // through a reset token, so Identity password validation still runs on it.
            var userResult = await _userManager.CreateAsync(user).ConfigureAwait(false);
            if (userResult.Succeeded)
            {
                if (config.Smtp.Enable && !string.IsNullOrEmpty(email))
                {
                    var token = await _userManager.GenerateEmailConfirmationTokenAsync(user).ConfigureAwait(false);
                    // The link is the callback address, then /#/confirmAccount with the
                    // URL-encoded user name and token; a user name 'j doe' is sent as id=j+doe. It
                    // replaces #callbackUrl# in the stored template, which Set requires to be
                    // present.
                    var callbackUrl = config.Smtp.CallbackAddress + "/#/confirmAccount?id=" + WebUtility.UrlEncode(user.UserName) + "&code=" + WebUtility.UrlEncode(token);
                    var contentUrl = "<a href = '" + callbackUrl + "'>" + _translations.Translate(TranslationKey.ConfirmEmailHere) + "</a>";
                    // A mail failure does not undo the account: the user is returned with mailSent
                    // false, and ConfirmEmail can send a new link later.
                    try
                    {
                        await _emailSender.SendEmailAsync(email, config.Emails.AccountConfirmation.Title, config.Emails.AccountConfirmation.Message.Replace("#callbackUrl#", contentUrl)).ConfigureAwait(false);
                    }
                    catch
                    {
                        return Ok(new { user = await _userManager.FindByIdAsync(user.Id).ConfigureAwait(false), mailSent = false });
                    }
                }
                else
                {
                    var token = await _userManager.GeneratePasswordResetTokenAsync(user).ConfigureAwait(false);
                    var resetResult = await _userManager.ResetPasswordAsync(user, token, decryptedPassword).ConfigureAwait(false);

                    // When the password is rejected, the newly created account is deleted again
                    // and the rejection surfaces as an ArgumentException.
                    if (!resetResult.Succeeded)
                    {
                        await _userManager.DeleteAsync(user).ConfigureAwait(false);
                        throw new ArgumentException("Invalid password");
                    }
                    // History is kept only when the policy stores at least one previous password;
                    // the first entry is the hash just set, dated now.
                    if (config.Password.PasswordHistoryStore > 0)
                    {
                        user.Passwords.Add(new ElasticPasswordHistory
                        {
                            Date = DateTime.Now,
                            PasswordHash = user.PasswordHash
                        });
                        await _userManager.UpdateAsync(user).ConfigureAwait(false);
                    }
                }

                return Ok(new { user = await _userManager.FindByIdAsync(user.Id).ConfigureAwait(false), mailSent = config.Smtp.Enable });
            }

            // On creation failure only the first Identity error is returned.
            var error = userResult.Errors.FirstOrDefault();
            return NotOk(error);
        }

        /// <summary>
        /// Soft-deactivates: the user stays stored with Deleted set and a timestamp. Super admins,
        /// retired users and unknown ids are left untouched and yield false.
        /// </summary>
        [HttpPost]
        [Authorize(Roles = "canmanageuseraccounts")]
        [MustFeature("canmanageuseraccounts", ElasticUserHistoryType.Other, "Deactivate user", isForceQuestionKey: true)]
        [Route("api/identityConfig/delUser")]
        public async Task<IActionResult> DeleteUser([FromBody] UserChangeRequestSigned userChangeRequestSigned)
        {
            await _httpContextAccessor.CurrentUser().ConfigureAwait(false);
            var user = await _userManager.FindByIdAsync(GetUserId(userChangeRequestSigned)).ConfigureAwait(false);

            if (user != null && !user.IsSuperAdmin && !user.Retired)
            {
                user.Deleted = true;
                user.DeletedOn = DateTime.Now;

                await _userManager.UpdateAsync(user).ConfigureAwait(false);
                var u = await _userManager.FindByIdAsync(user.Id).ConfigureAwait(false);
                return Ok(u);
            }

            return Ok(false);
        }

        /// <summary>
        /// Reverses DeleteUser by clearing Deleted and DeletedOn, with the same exclusions, so a
        /// retired user cannot be reactivated here.
        /// </summary>
        [HttpPost]
        [Authorize(Roles = "canmanageuseraccounts")]
        [MustFeature("canmanageuseraccounts", ElasticUserHistoryType.Other, "Activate user", isForceQuestionKey: true)]
        [Route("api/identityConfig/activateUser")]
        public async Task<IActionResult> ActivateUser([FromBody] UserChangeRequestSigned userChangeRequestSigned)
        {
            await _httpContextAccessor.CurrentUser().ConfigureAwait(false);
            var user = _userManager.Users.FirstOrDefault(x => x.Id == GetUserId(userChangeRequestSigned));

            if (user != null && !user.IsSuperAdmin && !user.Retired)
            {
                user.Deleted = false;
                user.DeletedOn = null;

                await _userManager.UpdateAsync(user).ConfigureAwait(false);
                var u = await _userManager.FindByIdAsync(user.Id).ConfigureAwait(false);
                return Ok(u);
            }

            return Ok(false);
        }

        /// <summary>
        /// Sets Retired with a date and, when the user is not yet deactivated, deactivates them
        /// with the same timestamp, so retired users drop out of the active list. Afterwards
        /// SetUser refuses them and DeleteUser and ActivateUser skip them; super admins are
        /// excluded.
        /// </summary>
        [HttpPost]
        [Authorize(Roles = "canmanageuseraccounts")]
        [MustFeature("canmanageuseraccounts", ElasticUserHistoryType.Other, "Retire user", isForceQuestionKey: true)]
        [Route("api/identityConfig/retireUser")]
        public async Task<IActionResult> RetireUser([FromBody] UserChangeRequestSigned userChangeRequestSigned)
        {
            await _httpContextAccessor.CurrentUser().ConfigureAwait(false);
            var user = await _userManager.FindByIdAsync(GetUserId(userChangeRequestSigned)).ConfigureAwait(false);

            if (user != null && !user.IsSuperAdmin)
            {
                var date = DateTime.Now;
                user.Retired = true;
                user.RetirementDate = date;
                if(user.Deleted == false)
                {
                    user.Deleted = true;
                    user.DeletedOn = date;
                }
                await _userManager.UpdateAsync(user).ConfigureAwait(false);
                var u = await _userManager.FindByIdAsync(user.Id).ConfigureAwait(false);
                return Ok(u);
            }

            return Ok(false);
        }

        /// <summary>
        /// Mails a fresh confirmation link to the user's current address. Returns true after
        /// sending, false when the user or address is missing, and NotOk when SMTP is disabled; a
        /// send failure propagates as an exception. SetUser also calls it after an address change.
        /// </summary>
        [HttpPost]
        [Authorize(Roles = "canmanageuseraccounts")]
        [MustFeature("canmanageuseraccounts", ElasticUserHistoryType.Other, "Send confirm account email", isForceQuestionKey: true)]
        [Route("api/identityConfig/user/confirmEmail")]
        public async Task<IActionResult> ConfirmEmail([FromBody] UserChangeRequestSigned userChangeRequestSigned)
        {
            var user = await _userManager.FindByIdAsync(GetUserId(userChangeRequestSigned)).ConfigureAwait(false);
            if (user != null && user.Email is not null && !string.IsNullOrEmpty(user.Email.Value))
            {
                var config = await _elasticIdentityOptionsStore.GetAsync().ConfigureAwait(false);
                if (config.Smtp.Enable)
                {
                    var token = await _userManager.GenerateEmailConfirmationTokenAsync(user).ConfigureAwait(false);
                    var callbackUrl = config.Smtp.CallbackAddress + "/#/confirmAccount?id=" + WebUtility.UrlEncode(user.UserName) + "&code=" + WebUtility.UrlEncode(token);
                    var contentUrl = "<a href = '" + callbackUrl + "'>" + _translations.Translate(TranslationKey.ConfirmEmailHere) + "</a>";

                    await _emailSender.SendEmailAsync(user.Email.Value, config.Emails.AccountConfirmation.Title, config.Emails.AccountConfirmation.Message.Replace("#callbackUrl#", contentUrl)).ConfigureAwait(false);
                }
                else
                {
                    return NotOk("SMTP configuration issue");
                }
                return Ok(true);
            }
            return Ok(false);
        }

        /// <summary>
        /// Same flow as ConfirmEmail, with a password reset token, the /#/resetPassword route and
        /// the reset template.
        /// </summary>
        [HttpPost]
        [Authorize(Roles = "canmanageuseraccounts")]
        [MustFeature("canmanageuseraccounts", ElasticUserHistoryType.Other, "Send reset password email", isForceQuestionKey: true)]
        [Route("api/identityConfig/user/resetPassword")]
        public async Task<IActionResult> ResetPassword([FromBody] UserChangeRequestSigned userChangeRequestSigned)
        {
            var user = await _userManager.FindByIdAsync(GetUserId(userChangeRequestSigned)).ConfigureAwait(false);
            if (user != null && user.Email is not null && !string.IsNullOrEmpty(user.Email.Value))
            {
                var config = await _elasticIdentityOptionsStore.GetAsync().ConfigureAwait(false);
                if (config.Smtp.Enable)
                {
                    var token = await _userManager.GeneratePasswordResetTokenAsync(user).ConfigureAwait(false);
                    var callbackUrl = config.Smtp.CallbackAddress + "/#/resetPassword?id=" + WebUtility.UrlEncode(user.UserName) + "&code=" + WebUtility.UrlEncode(token);
                    var contentUrl = "<a href = '" + callbackUrl + "'>" + _translations.Translate(TranslationKey.ResetPasswordHere) + "</a>";

                    await _emailSender.SendEmailAsync(user.Email.Value, config.Emails.ResetPassword.Title, config.Emails.ResetPassword.Message.Replace("#callbackUrl#", contentUrl)).ConfigureAwait(false);
                    return Ok(true);
                }
                else
                {
                    return NotOk("SMTP configuration is not valid.");
                }
            }

            return Ok(false);
        }

        /// <summary>
        /// Sets ChangePasswordDate to DateTimeOffset.MinValue, the earliest representable value, so
        /// the stored change date is in the past; nothing else on the user changes.
        /// </summary>
        [HttpPost]
        [Authorize(Roles = "canmanageuseraccounts")]
       [MustFeature("canmanageuseraccounts", ElasticUserHistoryType.Other, "Force user to change his password", isForceQuestionKey: true)]
        [Route("api/identityConfig/user/forceChangePassword")]
        public async Task<IActionResult> ForceChangePassword([FromBody] UserChangeRequestSigned userChangeRequestSigned)
        {
            var user = await _userManager.FindByIdAsync(GetUserId(userChangeRequestSigned)).ConfigureAwait(false);
            if (user != null)
            {
                user.ChangePasswordDate = DateTimeOffset.MinValue;
                await _userManager.UpdateAsync(user).ConfigureAwait(false);

                return Ok(true);
            }

            return Ok(false);
        }

        /// <summary>
        /// Sets a password chosen by an administrator, decrypted with the single-use session secret
        /// as in AddUser, and records it in the password history when the policy keeps one.
        /// </summary>
        [HttpPost]
        [Authorize(Roles = "canmanageuseraccounts")]
        [MustFeature("canmanageuseraccounts", ElasticUserHistoryType.Other, "Update user's password", isForceQuestionKey: true)]
        [Route("api/identityConfig/user/updatePassword")]
        public async Task<IActionResult> UpdatePassword([FromBody] ConfirmAccountSigned confirmAccountSigned)
        {
            if (confirmAccountSigned == null || confirmAccountSigned.ConfirmAccount == null)
            {
                return new BadRequestResult();
            }

            string serverSecret = string.Empty;
            ReviewerWebHostBuilder.CurrentSignAuthSessions.TryRemove(confirmAccountSigned.ConfirmAccount.Uuid, out serverSecret);
            var decryptedPassword = Utils.DecryptStringAES(confirmAccountSigned.ConfirmAccount.Password, serverSecret);

            var user = await _userManager.FindByIdAsync(confirmAccountSigned.ConfirmAccount.UserId).ConfigureAwait(false);

            if (user != null)
            {
                user.ChangePasswordDate = DateTimeOffset.MinValue;

                var config = await _elasticIdentityOptionsStore.GetAsync().ConfigureAwait(false);

                // With SMTP enabled and an email on record, the call returns true before any
                // password or date is stored.
                if(config.Smtp.Enable && user.Email is not null && user.Email.Value != null)
                {
                    return Ok(true);
                }

                // History entries whose hash matches the new password are dropped first, so after
                // the add below the history holds that password once; verification uses a
                // PasswordHasher with default options.
                var passwordHasher = new PasswordHasher<ReviewerUser>();
                user.Passwords.RemoveAll(x => passwordHasher.VerifyHashedPassword(user, x.PasswordHash, decryptedPassword) == PasswordVerificationResult.Success);

                // The password is applied through a reset token, as in AddUser; a rejected
                // password surfaces as an ArgumentException before the update below.
                var token = await _userManager.GeneratePasswordResetTokenAsync(user).ConfigureAwait(false);
                var updatePasswordResult = await _userManager.ResetPasswordAsync(user, token, decryptedPassword).ConfigureAwait(false);
                if (!updatePasswordResult.Succeeded)
                {
                    throw new ArgumentException("Invalid password");
                }

                if (config.Password.PasswordHistoryStore > 0)
                {
                    user.Passwords.Add(new ElasticPasswordHistory
                    {
                        Date = DateTime.Now,
                        PasswordHash = user.PasswordHash
                    });
                }
                await _userManager.UpdateAsync(user).ConfigureAwait(false);

                return Ok(true);
            }

            return Ok(false);
        }

        /// <summary>
        /// Locks for the configured default duration: with DefaultLockoutInMinute at 15 the lockout
        /// ends 15 minutes from now, and with 0 or less the end date is cleared. Lockout is then
        /// enabled and the reloaded user returned; super admins and unknown ids yield false.
        /// </summary>
        [HttpPost]
        [Authorize(Roles = "canmanageuseraccounts")]
        [MustFeature("canmanageuseraccounts", ElasticUserHistoryType.Other, "Lock user", isForceQuestionKey: true)]
        [Route("api/identityConfig/user/lockUser")]
        public async Task<IActionResult> LockUser([FromBody] UserChangeRequestSigned userChangeRequestSigned)
        {
            var config = await _elasticIdentityOptionsStore.GetAsync().ConfigureAwait(false);
            var user = await _userManager.FindByIdAsync(GetUserId(userChangeRequestSigned)).ConfigureAwait(false);
            if (user != null && !user.IsSuperAdmin)
            {
                if (config.Lockout.DefaultLockoutInMinute > 0)
                {
                    await _userManager.SetLockoutEndDateAsync(user, new DateTimeOffset(DateTime.Now.AddMinutes(config.Lockout.DefaultLockoutInMinute))).ConfigureAwait(false);
                }
                else if (config.Lockout.DefaultLockoutInMinute == 0 && user.IsSuperAdmin)
                {
                    await _userManager.SetLockoutEndDateAsync(user, new DateTimeOffset(DateTime.Now.AddMinutes(5))).ConfigureAwait(false);
                }
                else
                {
                    await _userManager.SetLockoutEndDateAsync(user, null).ConfigureAwait(false);
                }
                await _userManager.SetLockoutEnabledAsync(user, true).ConfigureAwait(false);
                var u = await _userManager.FindByIdAsync(user.Id).ConfigureAwait(false);
                return Ok(u);
            }

            return Ok(false);
        }

        /// <summary>
        /// Clears the lockout end, the locked flag and the failed-attempt counter directly on the
        /// user and saves once, so the next login starts from a zero failure count. Unlike
        /// LockUser, super admins are not excluded.
        /// </summary>
        [HttpPost]
        [Authorize(Roles = "canmanageuseraccounts")]
        [MustFeature("canmanageuseraccounts", ElasticUserHistoryType.Other, "Unlock user", isForceQuestionKey: true)]
        [Route("api/identityConfig/user/unlockUser")]
        public async Task<IActionResult> UnlockUser([FromBody] UserChangeRequestSigned userChangeRequestSigned)
        {
            var user = await _userManager.FindByIdAsync(GetUserId(userChangeRequestSigned)).ConfigureAwait(false);

            if (user != null)
            {
                user.LockoutEndDate = null;
                user.IsLocked = false;
                user.AccessFailedCount = 0;
                await _userManager.UpdateAsync(user).ConfigureAwait(false);
                var u = await _userManager.FindByIdAsync(user.Id).ConfigureAwait(false);
                return Ok(u);
            }

            return Ok(false);
        }


        /// <summary>
        /// Returns one page of user history. UId is matched against user names, not ids, and a name
        /// matching nobody passes a null user to the store. At least one log type must be selected,
        /// otherwise the answer is 404.
        /// </summary>
        [HttpPost]
        [Authorize(Roles = "canviewandprinteventlog")]
        [Route("api/identityConfig/user/userLogs")]
        public async Task<IActionResult> GetLogs([FromBody] PageableQuery query)
        {
            // Search text containing tags is refused before any lookup.
            if (HasHTML(query.QuickSearch))
            {
                return NotOk(_translations.Translate(TranslationKey.No_HTML_Tags_In_Request));
            }

            var user = query.UId != null ?
                _userManager.Users.FirstOrDefault(x => x.UserName == query.UId) :
                null;
            if (query.SelectedLogTypes == null || query.SelectedLogTypes.Count < 1)
            {
                return new StatusCodeResult(404);
            }
            return new OkObjectResult(await _elasticUserHistoryStore.GetLogsAsync(query.CurrentPage, query.PageSize, user, query.Start, query.End, query.SelectedLogTypes, query.QuickSearch).ConfigureAwait(false));
        }

        /// <summary>
        /// Builds a downloadable log report from the same filters as GetLogs, fetched with page
        /// size 0, then rendered by the printing service and returned through FileIfValid. Any
        /// exception while rendering yields NotOk instead of propagating.
        /// </summary>
        [HttpPost]
        [Authorize(Roles = "canviewandprinteventlog")]
        [Route("api/identityConfig/user/logReport")]
        public async Task<IActionResult> GenerateLogReport(
            [FromBody] PageableQuery query)
        {
            if (query.SelectedLogTypes == null || query.SelectedLogTypes.Count < 1)
            {
                return NotOk("Bad Request");
            }
            var user = query.UId != null ?
                _userManager.Users.FirstOrDefault(x => x.UserName == query.UId) :
                null;

            // Declared dynamic so Content, FileName and ContentType are bound at run time from
            // whatever GenerateLogReport returns.
            dynamic fileResult = null;
            var allLogs = query == null
                ? null
                : await _elasticUserHistoryStore.GetLogsAsync(query.CurrentPage, 0, user, query.Start, query.End, query.SelectedLogTypes, query.QuickSearch)
                    .ConfigureAwait(false);
            if (allLogs == null || allLogs.Logs == null)
            {
                return new StatusCodeResult(404);
            }

            try
            {
                var currentUser = await _httpContextAccessor.CurrentUser().ConfigureAwait(false);
                fileResult = await _printing.GenerateLogReport(allLogs, query.ToDomainModel(currentUser));

                return FileIfValid(query,
                    fileResult.Content,
                    fileResult.FileName,
                    fileResult.ContentType);
            }
            catch
            {
                return NotOk("Bad Request");
            }
        }

        /// <summary>
        /// Returns the member names, not numeric values, of ElasticUserHistoryType, ordered by
        /// their underlying values.
        /// </summary>
        [HttpGet]
        [Authorize(Roles = "canviewandprinteventlog")]
        [Route("api/identityConfig/user/logTypes")]
        public IActionResult GetLogTypes()
        {
            return new OkObjectResult(Enum.GetNames(typeof(ElasticUserHistoryType)));
        }

        /// <summary>
        /// Roles here are the role groups from the group store, sorted by name.
        /// </summary>
        [HttpGet]
        [Authorize(Roles = "canmanageuseraccounts,caneditaccessmanagement")]
        [Route("api/identityConfig/roles")]
        public async Task<IActionResult> GetRoles()
        {
            var roles = _groupManager.Groups.OrderBy(x => x.Name).ToList();

            return Ok(roles);
        }

        /// <summary>
        /// Every site, sorted by name.
        /// </summary>
        [HttpGet]
        [Authorize(Roles = "canmanageuserviews,canmanageuseraccounts")]
        [Route("api/identityConfig/sites")]
        public async Task<IActionResult> GetSites()
        {
            var sites = _siteManager.Sites.OrderBy(x => x.Name).ToList();

            return Ok(sites);
        }

        /// <summary>
        /// Returns null inside a 200 response for an unknown id.
        /// </summary>
        [HttpGet]
        [Authorize(Roles = "canmanageuserviews")]
        [Route("api/identityConfig/site")]
        public async Task<IActionResult> GetSite(string id)
        {
            var site = _siteManager.Sites.FirstOrDefault(x => x.Id == id);

            return Ok(site);
        }

        /// <summary>
        /// Creates or renames a site and rewrites which users belong to it. Names over 64
        /// characters, names equal to another site's ignoring case, and unknown ids are refused
        /// with NotOk; an empty id creates a new site.
        /// </summary>
        [HttpPost]
        [Authorize(Roles = "canmanageuserviews")]
        [MustFeature("canmanageuserviews", ElasticUserHistoryType.Other, "Edit group view", isForceQuestionKey: true)]
        [Route("api/identityConfig/site")]
        public async Task<IActionResult> SetSite([FromBody] SiteSigned siteSigned)
        {

            if (siteSigned == null)
            {
                return new StatusCodeResult(404);
            }
            var site = siteSigned.Site;
            if (site.Name.Length > 64) return NotOk(null);

            if (_siteManager.Sites.Any(x => x.Name.ToLowerInvariant() == site.Name.ToLowerInvariant() && x.Id != site.Id))
            {
                return NotOk(_translations.Translate(TranslationKey.NAME_ALREADY_EXISTS).Replace("%Name%", site.Name));
            }

            ElasticUserSite updatedSite = null;
            if (string.IsNullOrEmpty(site.Id))
            {
                updatedSite = new ElasticUserSite();
            }
            else
            {
                updatedSite = _siteManager.Sites.FirstOrDefault(x => x.Id == site.Id);
            }
            if (updatedSite == null) return NotOk(null);

            updatedSite.Name = site.Name;

            await _siteManager.SetAsync(updatedSite).ConfigureAwait(false);

            var users = _userManager.Users;
            // For each posted user entry, any existing link to this site is removed before an
            // optional re-add, so a user holds at most one link from this pass and unselecting
            // removes it; users missing from the list keep their current link.
            foreach (var userSite in site.Users)
            {
                var user = users.FirstOrDefault(x => x.Id == userSite.UserId);
                if (user != null)
                {
                    user.Sites.RemoveAll(x => x.Id == updatedSite.Id);

                    if (userSite.Selected)
                    {
                        user.Sites.Add(new ElasticUserSiteOption(updatedSite));
                    }


                    await _userManager.UpdateAsync(user).ConfigureAwait(false);
                }
            }
            // Then each user linked to the posted site id gets the new name in their own site
            // option objects, which hold a copy of the name.
            foreach (var usr in _userManager.Users.Where(x => x.Sites.Any(y => y.Id == site.Id)))
            {
                foreach (var s in usr.Sites.Where(x => x.Id == site.Id))
                {
                    s.Name = site.Name;
                }

                await _userManager.UpdateAsync(usr).ConfigureAwait(false);
            }

            // The OPC UA data access tree is rebuilt last, after all user records are stored.
            _opcUaService.UpdateOpcTree("DataAccess");
            return Ok(updatedSite);
        }

        /// <summary>
        /// Assigns or unassigns groups for an existing site: a selected group moves to this site,
        /// an unselected one gets an empty site id, which GetSiteGroups treats as unassigned and
        /// offers to every site.
        /// </summary>
        [HttpPost]
        [Authorize(Roles = "canmanageuserviews")]
        [MustFeature("canmanageuserviews", ElasticUserHistoryType.Other, "Edit group view", isForceQuestionKey: true)]
        [Route("api/identityConfig/siteGroups")]
        public async Task<IActionResult> SetSiteGroups([FromBody] SiteSigned siteSigned)
        {
            if (siteSigned == null)
            {
                return new StatusCodeResult(404);
            }
            var site = siteSigned.Site;
            // Only an existing site can take groups; an unknown id returns NotOk before any group
            // changes.
            var updatedSite = _siteManager.Sites.FirstOrDefault(x => x.Id == site.Id);
            if (updatedSite == null) return NotOk(null);
            foreach (var groupSite in site.Groups)
            {
                if (groupSite.Selected)
                {
                    await _groups.UpdateGroupSite(groupSite.GroupId, site.Id).ConfigureAwait(false);
                }
                else
                {
                    await _groups.UpdateGroupSite(groupSite.GroupId, string.Empty).ConfigureAwait(false);
                }
            }

            _opcUaService.UpdateOpcTree("DataAccess");
            return Ok(updatedSite);
        }

        /// <summary>
        /// Same as SetSiteGroups for custom groups. The two Authorize attributes are combined, so
        /// the caller needs both the user view role and the custom group role.
        /// </summary>
        [HttpPost]
        [Authorize(Roles = "canmanageuserviews")]
        [MustFeature("canmanageuserviews", ElasticUserHistoryType.Other, "Edit custom group view", isForceQuestionKey: true)]
        [Route("api/identityConfig/siteCustomGroups")]
        [Authorize(Roles = "canmanagecustomgroups")]
        public async Task<IActionResult> SetSiteCustomGroups([FromBody] SiteSigned siteSigned)
        {
            if (siteSigned == null)
            {
                return new StatusCodeResult(404);
            }
            var site = siteSigned.Site;
            var updatedSite = _siteManager.Sites.FirstOrDefault(x => x.Id == site.Id);
            if (updatedSite == null) return NotOk(null);
            foreach (var groupSite in site.Groups)
            {
                if (groupSite.Selected)
                {
                    await _groups.UpdateCustomGroupSite(groupSite.GroupId, site.Id).ConfigureAwait(false);
                }
                else
                {
                    await _groups.UpdateCustomGroupSite(groupSite.GroupId, string.Empty).ConfigureAwait(false);
                }
            }

            _opcUaService.UpdateOpcTree("DataAccess");
            return Ok(updatedSite);
        }

        /// <summary>
        /// Deletes a site and detaches what points at it: groups and custom groups on it get an
        /// empty site id, the instrument configuration drops it, and each user loses the link. The
        /// response carries the store's delete result, although the cleanup runs afterwards.
        /// </summary>
        [HttpPost]
        [Authorize(Roles = "canmanageuserviews")]
        [MustFeature("canmanageuserviews", ElasticUserHistoryType.Other, "Delete group view", isForceQuestionKey: true)]
        [Route("api/identityConfig/delSites")]
        public async Task<IActionResult> DelSites([FromBody] ElasticUserSiteSigned site)
        {
            // delete site

            var res = await _siteManager.DelAsync(site.Site).ConfigureAwait(false);
            var groups = await _groups.GetGroups().ConfigureAwait(false);
            // All groups are scanned and only those pointing at the deleted site are rewritten.
            foreach (var g in groups)
            {
                if (g.SiteId == site.Site.Id)
                {
                    await _groups.UpdateGroupSite(g.GroupId, string.Empty).ConfigureAwait(false);
                }
            }

            var customGroups = await _groups.GetCustomGroups().ConfigureAwait(false);
            foreach (var cg in customGroups)
            {
                if (cg.SiteId == site.Site.Id)
                {
                    await _groups.UpdateCustomGroupSite(cg.GroupId, string.Empty).ConfigureAwait(false);
                }
            }

            await _instrumentConfigService.DelSite(site.Site.Id);

            //update matching users
            var users = _userManager.Users.Where(x => x.Sites.Any(y => y.Id == site.Site.Id));

            foreach (var user in users)
            {
                user.Sites.RemoveAll(x => x.Id == site.Site.Id);
                await _userManager.UpdateAsync(user).ConfigureAwait(false);
            }

            _opcUaService.UpdateOpcTree("DataAccess");
            return Ok(res);
        }

        /// <summary>
        /// Offers non-custom groups already on the site or on none, sorted by the concatenation of
        /// instrument name, MAC address and group name.
        /// </summary>
        [Route("api/identityConfig/siteGroups")]
        [Authorize(Roles = "canmanageuserviews")]
        [HttpGet]
        public async Task<IActionResult> GetSiteGroups(string siteId)
        {
            var groups = (await _groups.GetGroups().ConfigureAwait(false))
                .Where(x => !x.IsCustomGroup && (x.SiteId == siteId || string.IsNullOrEmpty(x.SiteId)))
                .OrderBy(x => x.Instrument.InstrumentName + x.Instrument.MacAddress + x.GroupName);

            return Ok(groups);
        }

        /// <summary>
        /// Custom-group counterpart of GetSiteGroups; both Authorize attributes apply, so both
        /// roles are needed.
        /// </summary>
        [Route("api/identityConfig/siteCustomGroups")]
        [Authorize(Roles = "canmanageuserviews")]
        [Authorize(Roles = "canmanagecustomgroups")]
        [HttpGet]
        public async Task<IActionResult> GetSiteCustomGroups(string siteId)
        {
            var groups = (await _groups.GetCustomGroups().ConfigureAwait(false))
                .Where(x => x.IsCustomGroup && (x.SiteId == siteId || string.IsNullOrEmpty(x.SiteId)))
                .OrderBy(x => x.Instrument.InstrumentName + x.Instrument.MacAddress + x.GroupName);

            return Ok(groups);
        }

        /// <summary>
        /// The posted group only gates the answer: when present every site is returned, and when
        /// the body is null an empty model comes back.
        /// </summary>
        [HttpPost]
        [Authorize(Roles = "canmanageuserviews")]
        [Route("api/identityConfig/cardSites")]
        public async Task<IActionResult> GetCardSites([FromBody] Group group)
        {
            var model = new CardSites();
            if (group != null)
            {
                var sites = _siteManager.Sites;
                model.Sites = sites.ToList();
            }

            return Ok(model);
        }

        /// <summary>
        /// Custom groups are saved first and then moved to the group's SiteId; plain groups only
        /// change site. An empty SiteId unassigns the group.
        /// </summary>
        [HttpPost]
        [Authorize(Roles = "canmanageuserviews")]
        [MustFeature("canmanageuserviews", ElasticUserHistoryType.Other, "Assign view to group", isForceQuestionKey: true)]
        [Route("api/identityConfig/groupSite")]
        public async Task<IActionResult> SetGroupSite([FromBody] GroupSigned groupSigned)
        {
            var group = groupSigned.Group;
            if (group.IsCustomGroup)
            {
                await _groups.SaveCustomGroup(group, false).ConfigureAwait(false);
                await _groups.UpdateCustomGroupSite(group.GroupId, group.SiteId).ConfigureAwait(false);
            }
            else
            {
                await _groups.UpdateGroupSite(group.GroupId, group.SiteId).ConfigureAwait(false);
            }
            _opcUaService.UpdateOpcTree("DataAccess");
            return Ok(true);
        }

        /// <summary>
        /// Toggles one site on one user; an unknown site leaves the list unchanged but the user is
        /// still saved, and the call answers true in every case that completes.
        /// </summary>
        [HttpPost]
        [Authorize(Roles = "canmanageuserviews")]
        [Route("api/identityConfig/userSite")]
        [Removed]
        public async Task<IActionResult> SetUserSite([FromBody] UserSite userSite)
        {
            var user = await _userManager.FindByIdAsync(userSite.UserId).ConfigureAwait(false);

            if (user != null)
            {
                if (user.Sites == null)
                {
                    user.Sites = new List<ElasticUserSiteOption>();
                }
                var site = _siteManager.Sites.FirstOrDefault(x => x.Id == userSite.SiteId);
                if (site != null)
                {
                    if (userSite.Selected)
                    {
                        user.Sites.Add(new ElasticUserSiteOption(site));
                    }
                    else
                    {
                        user.Sites.RemoveAll(x => x.Id == site.Id);
                    }
                }

                user.Sites = user.Sites.Distinct().ToList();
                await _userManager.UpdateAsync(user).ConfigureAwait(false);
            }

            return Ok(true);
        }

        /// <summary>
        /// Appends the posted external group to its site's list, creating the list when missing,
        /// and saves the site; an unknown site id is ignored and true is still returned.
        /// </summary>
        [HttpPost]
        [Authorize(Roles = "canmanageuserviews")]
        [Route("api/identityConfig/addSiteExternalGroup")]
        [MustFeature("canmanageuserviews", ElasticUserHistoryType.ExternalGroup, "Link external group", isForceQuestionKey: true)]
        public async Task<IActionResult> AddExternalGroups([FromBody] ElasticExternalGroupSigned externalGroup)
        {
            var site = _siteManager.Sites.FirstOrDefault(x => x.Id == externalGroup.ExternalGroup.SiteId);
            if (site != null)
            {
                if (site.ExternalGroups == null)
                {
                    site.ExternalGroups = new List<ElasticExternalGroup>();
                }
                site.ExternalGroups.Add(externalGroup.ExternalGroup);
                await _siteManager.SetAsync(site).ConfigureAwait(false);
            }

            return Ok(true);
        }

        /// <summary>
        /// Removes every entry matching both ExternalType and Id, so the same Id under another type
        /// stays linked; the answer is true whether or not anything matched.
        /// </summary>
        [HttpPost]
        [Authorize(Roles = "canmanageuserviews")]
        [Route("api/identityConfig/delSiteExternalGroup")]
        [MustFeature("canmanageuserviews", ElasticUserHistoryType.ExternalGroup, "Unlink external group", isForceQuestionKey: true)]
        public async Task<IActionResult> DelExternalGroups([FromBody] ElasticExternalGroupSigned externalGroup)
        {
            var site = _siteManager.Sites.FirstOrDefault(x => x.Id == externalGroup.ExternalGroup.SiteId);
            if (site != null)
            {
                if (site.ExternalGroups == null)
                {
                    site.ExternalGroups = new List<ElasticExternalGroup>();
                }
                site.ExternalGroups.RemoveAll(x => x.ExternalType == externalGroup.ExternalGroup.ExternalType && x.Id == externalGroup.ExternalGroup.Id);
                await _siteManager.SetAsync(site).ConfigureAwait(false);
            }

            return Ok(true);
        }

        /// <summary>
        /// Merges web sessions and OPC UA sessions into one entry per user name. OPC UA sessions
        /// without a user name or from the Reviewer Client Service identity are left out, and
        /// Distinct keeps one entry per name even when a user has both kinds.
        /// </summary>
        [HttpGet]
        [Authorize(Roles = "canmanageusersessions")]
        [Route("api/identityConfig/sessions")]
        public async Task<IActionResult> GetSessions()
        {
            var res = new List<UserNameSessionModel>();
            var opcUaSessions = _opcUaService == null ? null : _opcUaService.GetSessions();
            var sessions = ReviewerWebHostBuilder.Sessions.OrderBy(x => x.UserName).ToList();

            var userNames = sessions.Select(x => x.UserName).ToList();
            if (opcUaSessions != null)
            {
                userNames.AddRange(opcUaSessions.Where(x => x.Identity.UserName != null && x.Identity.UserName != "Reviewer Client Service").Select(x => x.Identity.UserName).ToList());

            }

            foreach (var userName in userNames.Distinct())
            {
                var session = new UserNameSessionModel
                {
                    UserName = userName,
                    Sessions = sessions.Where(x => x.UserName == userName)
                       .Select(x => new UserSessionModel
                       {
                           IpFrom = x.IpFrom,
                           LastAction = x.LastAction,
                           LastActionAt = x.LastActionAt,
                           StartedAt = x.StartedAt,
                           UserAgent = x.UserAgent
                       }).ToList()
                };

                // OPC UA entries take the client application name, falling back to OpcUa Client
                // when empty, plus connection and last contact times from the session diagnostics.
                if (opcUaSessions != null)
                {
                    foreach (var ii in opcUaSessions.Where(x => x.Identity.UserName == userName))
                    {
                        session.Sessions.Add(
                           new UserSessionModel
                           {
                               IsOpcUa = true,
                               UserAgent = string.IsNullOrEmpty(ii.SessionDiagnostics.SessionDiagnostics.ClientDescription.ApplicationName.Text) ? "OpcUa Client" : ii.SessionDiagnostics.SessionDiagnostics.ClientDescription.ApplicationName.Text,
                               StartedAt = ii.SessionDiagnostics.SessionDiagnostics.ClientConnectionTime,
                               LastActionAt = ii.SessionDiagnostics.SessionDiagnostics.ClientLastContactTime
                           });
                    }
                }

                // CanSendMessage is set only when at least one session is a web session: two web
                // and one OPC UA session give 1 against 3, so true; only OPC UA sessions give
                // equal counts, so false.
                if (session.Sessions.Where(x => x.IsOpcUa).Count() != session.Sessions.Count())
                {
                    session.CanSendMessage = true;
                }

                res.Add(session);
            }

            return Ok(res);
        }

        /// <summary>
        /// Pushes a message from the calling administrator to the named user through AlerterHub and
        /// returns the hub's result; content containing tags is refused.
        /// </summary>
        [HttpPost]
        [Authorize(Roles = "canmanageusersessions")]
        [MustFeature("canmanageusersessions", ElasticUserHistoryType.Login, "Send admin message tu user session", isForceQuestionKey: false)]
        [Route("api/identityConfig/adminMessage")]
        public async Task<IActionResult> AdminMessage([FromBody] AdminMessageSigned messageSigned)
        {
            var message = messageSigned.Message;

            if (HasHTML(message.Content))
            {
                return NotOk(_translations.Translate(TranslationKey.No_HTML_Tags_In_Request));
            }

            var user = await _httpContextAccessor.CurrentUser();
            var res = await AlerterHub.SendMessage(message.UserName, user.UserName, message.Content, DateTime.Now);
            return Ok(res);
        }

        /// <summary>
        /// Closes a user's sessions with a translated notice naming the administrator in place of
        /// %1 and the current time in place of %2. OPC UA sessions are closed regardless of the hub
        /// result.
        /// </summary>
        [HttpPost]
        [Authorize(Roles = "canmanageusersessions")]
        [MustFeature("canmanageusersessions", ElasticUserHistoryType.Login, "Send admin message tu user session", isForceQuestionKey: false)]
        [Route("api/identityConfig/closeSession")]
        public async Task<IActionResult> CloseSession([FromBody] CloseSessionSigned closeSessionSigned)
        {
            var user = await _httpContextAccessor.CurrentUser();
            string message = _translations.Translate(TranslationKey.CLOSE_SESSION_MESSAGE)
                    .Replace("%1", user.UserName)
                    .Replace("%2", DateTime.Now.ToString());

                string userName = closeSessionSigned.UserName;

                var res = await AlerterHub.CloseSession(userName, user.UserName, message);
                if (res)
                {
                    // Web sessions are dropped from the shared session list only when the hub
                    // reports success, and removal is by user name, so every web session of that
                    // user goes at once.
                    ReviewerWebHostBuilder.Sessions.RemoveAll(x => x.UserName == userName);
                }
                if (_opcUaService != null)
                {
                    var sessions = _opcUaService.GetSessions();
                    if (sessions != null)
                    {
                        // With no user name given, OPC UA sessions of every other named user are
                        // selected, sparing the caller's own; otherwise only sessions of the named
                        // user.
                        var opcUaSession = sessions.Where(x => x.Identity.UserName != null && string.IsNullOrEmpty(userName) ? x.Identity.UserName != user.UserName : x.Identity.UserName == userName);
                        if (opcUaSession != null)
                        {
                            foreach (var os in opcUaSession)
                            {
                                _opcUaService.CloseSession(os.Id);
                            }
                        }
                    }
                }
                return Ok(res);
        }

        /// <summary>
        /// Routes log writes in this controller through the syslog service, passing the current
        /// HTTP context and whether the auditor addon is licensed, checked anew on each call.
        /// </summary>
        private async Task AddUserLog(ReviewerUser user, ElasticUserHistoryType type, string result, string description)
        {
            var auditorAddon = Brick.Features.Any(x => x.Code == ReviewerFeatures.AuditorAddon);
            await _syslogService.AddUserLog(user, _httpContextAccessor.HttpContext, type, result, description, auditorAddon, "").ConfigureAwait(false);
        }

        /// <summary>
        /// Signed requests carry the target id inside the signature reason, a JSON object with an
        /// id property; a reason of {"id":"42"} yields "42". Unsigned requests fall back to
        /// User.Id. Each single-user action taking UserChangeRequestSigned resolves its target this
        /// way.
        /// </summary>
        private string GetUserId(UserChangeRequestSigned userChangeRequestSigned)
        {
            if (userChangeRequestSigned.Signatures != null)
            {
                var reasonObject = JsonConvert.DeserializeObject<dynamic>(userChangeRequestSigned.Signatures.Signature.Reason);
                string userId = reasonObject["id"].Value;

                return userId;
            }
            else
            {
                return userChangeRequestSigned.User.Id;
            }
        }

        /// <summary>
        /// Treats any opening angle bracket followed later on the same line by a closing one as a
        /// tag; 'a&lt;b&gt;' and '1 &lt; 2 &gt; 0' both count, while 'a&lt;b' and brackets split by
        /// a newline do not. Null and empty input count as free of tags.
        /// </summary>
        private static bool HasHTML(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return false;
            }

            Regex tagRegex = new Regex(@"<.*?>");
            return tagRegex.IsMatch(input);
        }

        /// <summary>
        /// Expects QuickSearch already lowercased, as GetUsers does; only the user name, group
        /// names and site names are lowercased here.
        /// </summary>
        private static bool QuickSearchInNameGroupOrSite(ReviewerUser x, PageableQuery query)
        {
            return x.UserName.ToLowerInvariant().Contains(query.QuickSearch) ||
                   x.Groups.Any(g => g.Name.ToLowerInvariant().Contains(query.QuickSearch)) ||
                   x.Sites.Any(s => s.Name.ToLowerInvariant().Contains(query.QuickSearch));
        }

        /// <summary>
        /// Writes paired log entries for each group change, not mails: one under the acting
        /// administrator and one under the edited user. Groups are compared by id, and the
        /// administrator's entry is skipped when the auditor addon is licensed. Removing one group
        /// and adding another writes four entries without the addon and two with it.
        /// </summary>
        private async Task SendUserEmails(ReviewerUser user, ReviewerUser oldUser, ReviewerUser currentUser, bool auditorAddon)
        {
            foreach (var group in oldUser.Groups)
            {
                if (!user.Groups.Any(g => g.Id == group.Id))
                {
                    if (!auditorAddon)
                    {
                        await AddUserLog(currentUser, ElasticUserHistoryType.Other, AuthenticationErrorType.Success.ToString(), _translations.Translate(TranslationKey.GROUP_SELF_REMOVE_USER_SELF_ADD).Replace("%u%", user.UserName).Replace("%g%", group.Name)).ConfigureAwait(false);
                    }
                    await AddUserLog(user, ElasticUserHistoryType.Other, AuthenticationErrorType.Success.ToString(), _translations.Translate(TranslationKey.USER_SELF_REMOVE_GROUP_SELF_ADD).Replace("%u%", currentUser.UserName).Replace("%g%", group.Name)).ConfigureAwait(false);
                }
            }

            foreach (var group in user.Groups)
            {
                if (!oldUser.Groups.Any(g => g.Id == group.Id))
                {
                    if (!auditorAddon)
                    {
                        await AddUserLog(currentUser, ElasticUserHistoryType.Other, AuthenticationErrorType.Success.ToString(), _translations.Translate(TranslationKey.GROUP_SELF_ADD_USER_SELF_REMOVE).Replace("%u%", user.UserName).Replace("%g%", group.Name)).ConfigureAwait(false);
                    }
                    await AddUserLog(user, ElasticUserHistoryType.Other, AuthenticationErrorType.Success.ToString(), _translations.Translate(TranslationKey.USER_SELF_ADD_GROUP_SELF_REMOVE).Replace("%u%", currentUser.UserName).Replace("%g%", group.Name)).ConfigureAwait(false);
                }
            }
        }
    }
}
