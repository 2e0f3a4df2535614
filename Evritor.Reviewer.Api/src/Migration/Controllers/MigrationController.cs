/*
 * Serves HTTP endpoints for watching and driving a database migration. Anonymous callers can read
 * the global migration flag and the inbox health. Callers with the canmanagedatabase role can read
 * the ES5 ping result and the migration record. The destructive actions, deleting an index and
 * uninstalling ES5, come in two forms. The unsigned form checks the posted signature and its role
 * in the method body and writes an audit entry for every outcome. The signed form goes straight to
 * MigrationTools behind attribute checks. All actual work lives in static MigrationTools and
 * ReviewerWebHostBuilder members; the controller gates requests, logs them and wraps the results.
 */
using Evritor.Reviewer.Api.Controllers;
using Evritor.Reviewer.Api.Controllers.Addons;
using Evritor.Reviewer.Api.Extensions;
using Evritor.Reviewer.Api.Models;
using Evritor.Reviewer.Common;
using Evritor.Reviewer.Services;
using Evritor.Reviewer.Services.Enumerations;
using Evritor.Reviewer.Services.Interfaces;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Threading.Tasks;
using Nest;
using AspNetCore.Identity.ElasticSearch;
using AspNetCore.Identity.ElasticSearch.Models;
using Evritor.Reviewer.Data;
using Evritor.Reviewer.Api.Migration.Data;
using Evritor.Reviewer.Api.Migration.Tools;
using Evritor.Reviewer.Api.Hosting;
using NextGen.LicenseManager.Api.Services;
using Brick = NextGen.LicenseManager.Api.Services.Brick;

namespace Evritor.Reviewer.Api.Migration.Controllers
{
    /// <summary>
    /// The class-level Authorize requires an authenticated user for every action, except where an
    /// action overrides it with AllowAnonymous, as the two status endpoints do.
    /// </summary>
    [Authorize]
    public class MigrationController : ReviewerController
    {
        /// <summary>
        /// Only GetMigrationStatus and ManualMigration pass this client to MigrationTools; the
        /// ping, delete and uninstall calls do not use it.
        /// </summary>
        private readonly IElasticClient _elasticClient;
        private readonly IHttpContextAccessor _httpContextAccessor;
        private readonly ISyslogService _syslogService;
        private readonly ITranslations _translations;
        private readonly IInBoxService _inboxService;

        public MigrationController(IElasticClient elasticClient, IHttpContextAccessor httpContextAccessor, ISyslogService syslogService, ITranslations translations, IInBoxService inboxService)
        {
            _elasticClient = elasticClient;
            _httpContextAccessor = httpContextAccessor;
            _syslogService = syslogService;
            _translations = translations;
            _inboxService = inboxService;
        }

        [Route("api/migration")]
        [AllowAnonymous]
        public IActionResult GetGlobalStatus()
        {
            // Returns the static status held on ReviewerWebHostBuilder, and callers who are not
            // signed in can also read it.
            return Ok(ReviewerWebHostBuilder.MigrationStatus);
        }

        [Route("api/migration/inboxStatus")]
        [AllowAnonymous]
        public async Task<IActionResult> GetInboxStatusStatus()
        {
            // The method awaits nothing and completes synchronously.
            var _inboxStatus = _inboxService.GetStatus();

            // Only InboxIdle and Running count as healthy; every other status reports false.
            var isOk = (_inboxStatus == InBoxService.InboxServiceStatus.InboxIdle) || (_inboxStatus == InBoxService.InboxServiceStatus.Running);

            return Ok(isOk);
        }

        [Route("api/migration/es5Status")]
        [Authorize(Roles = "canmanagedatabase")]
        public async Task<IActionResult> GetES5Status()
        {
            var isOk = await MigrationTools.ES5Ping().ConfigureAwait(false);

            return Ok(isOk);
        }

        [Route("api/migration/status")]
        [Authorize(Roles = "canmanagedatabase")]
        public IActionResult GetMigrationStatus()
        {
            return Ok(MigrationTools.GetMigrationData(_elasticClient));
        }

        [Route("api/migration/deleteIndex")]
        [Authorize(Roles = "canmanagedatabase")]
        public async Task<IActionResult> Deleteindex([FromBody] UserSignatureRequest signature)
        {
            // The user is resolved before validation, so that rejected requests are also audited
            // against the caller.
            var currentUser = await _httpContextAccessor.CurrentUser().ConfigureAwait(false);

            // A null body, for example from missing or unreadable JSON, counts as an invalid
            // signature. It gets an Error audit entry and a NotOk answer.
            if (signature != null && signature.IsValid())
            {
                // The requested role is compared without regard to case, so "CanManageDatabase"
                // passes.
                if (signature.CheckRole.ToLowerInvariant() == "canmanagedatabase".ToLowerInvariant())
                {
                    // The OK audit entry is written before the deletion, so it is recorded even if
                    // DeleteIndex then throws.
                    await AddUserLog(currentUser, ElasticUserHistoryType.ChangesToDatabase, AuthenticationErrorType.OK.ToString(), _translations.Translate(TranslationKey.DescDeleteIndexMigration, "none")).ConfigureAwait(false);

                    await MigrationTools.DeleteIndex(signature.IndexName).ConfigureAwait(false);

                    return Ok(true);
                }
                else
                {
                    await AddUserLog(currentUser, ElasticUserHistoryType.ChangesToDatabase, AuthenticationErrorType.Error.ToString(), _translations.Translate(TranslationKey.DescDeleteIndexMigration, "none")).ConfigureAwait(false);

                    // A role mismatch still answers with status 200 and this message as the body,
                    // so callers must inspect the body, not the status code. Only a bad signature
                    // gets NotOk.
                    return Ok("No right to do this.");
                }
            }
            else
            {
                await AddUserLog(currentUser, ElasticUserHistoryType.ChangesToDatabase, AuthenticationErrorType.Error.ToString(), _translations.Translate(TranslationKey.DescDeleteIndexMigration, "none")).ConfigureAwait(false);

                return NotOk("Invalid signature.");
            }
        }

        [Route("api/migration/deleteIndexSigned")]
        [Authorize(Roles = "canmanagedatabase")]
        [MustFeature("canmanagedatabase", ElasticUserHistoryType.ChangesToDatabase, "Delete Index", true, false)]
        [HttpPost]
        public async Task<IActionResult> DeleteIndexSigned([FromBody] UserSignatureRequestSigned signature)
        {
            // The body makes no signature or role check; only the Authorize role and the
            // MustFeature attribute stand before the deletion.
            await MigrationTools.DeleteIndex(signature.IndexName).ConfigureAwait(false);

            return Ok(true);
        }

        [Route("api/migration/uninstallES5")]
        [Authorize(Roles = "canmanagedatabase")]
        public async Task<IActionResult> UninstallES5([FromBody] UserSignatureRequest signature)
        {
            // Same gate as Deleteindex: invalid or null signatures get NotOk, a wrong role gets a
            // 200 answer with a message, and every outcome is audited.
            var currentUser = await _httpContextAccessor.CurrentUser().ConfigureAwait(false);

            if (signature != null && signature.IsValid())
            {
                if (signature.CheckRole.ToLowerInvariant() == "canmanagedatabase".ToLowerInvariant())
                {
                    // The audit entry is written before the uninstall runs, as with deletion.
                    await AddUserLog(currentUser, ElasticUserHistoryType.ChangesToDatabase, AuthenticationErrorType.OK.ToString(), _translations.Translate(TranslationKey.DescUninstallES5, "none")).ConfigureAwait(false);

                    var result = await MigrationTools.UninstallES5().ConfigureAwait(false);

                    return Ok(result);
                }
                else
                {
                    await AddUserLog(currentUser, ElasticUserHistoryType.ChangesToDatabase, AuthenticationErrorType.Error.ToString(), _translations.Translate(TranslationKey.DescUninstallES5, "none")).ConfigureAwait(false);

                    return Ok("No right to do this.");
                }
            }
            else
            {
                await AddUserLog(currentUser, ElasticUserHistoryType.ChangesToDatabase, AuthenticationErrorType.Error.ToString(), _translations.Translate(TranslationKey.DescUninstallES5, "none")).ConfigureAwait(false);

                return NotOk("Invalid signature.");
            }
        }

        [Route("api/migration/uninstallES5Signed")]
        [Authorize(Roles = "canmanagedatabase")]
        [MustFeature("canmanagedatabase", ElasticUserHistoryType.ChangesToDatabase, "Uninstall ES5", true, false)]
        [HttpPost]
        public async Task<IActionResult> UninstallES5Signed([FromBody] UserSignatureRequestSigned signature)
        {
            var result = await MigrationTools.UninstallES5().ConfigureAwait(false);

            return Ok(result);
        }


        /// <summary>
        /// With no HTTP verb attribute, any method reaches this action. The route has no
        /// placeholder for indexName, so it binds from the query string, and nothing in the body
        /// rejects a missing value before ManualMigration.
        /// </summary>
        [Route("api/migration/manualMigration")]
        [Authorize(Roles = "canmanagedatabase")]
        public async Task<IActionResult> ManualMigration(string indexName)
        {
            await MigrationTools.ManualMigration(indexName, _elasticClient).ConfigureAwait(false);

            return Ok(true);
        }

        private async Task AddUserLog(ReviewerUser user, ElasticUserHistoryType type, string result, string description)
        {
            // The auditor flag is true only when Brick.Features is loaded and contains the
            // AuditorAddon code; a null feature list counts as inactive.
            var auditorIsActive = Brick.Features != null && Brick.Features.Any(x => x.Code == ReviewerFeatures.AuditorAddon);

            // Passes the current HttpContext and the auditor flag through, with an empty string as
            // the final argument.
            await _syslogService.AddUserLog(user, _httpContextAccessor.HttpContext, type, result, description, auditorIsActive, "").ConfigureAwait(false);
        }
    }
}
