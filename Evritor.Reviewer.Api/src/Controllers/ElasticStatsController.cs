/*
 * Exposes Elasticsearch size and node statistics, per-year index lists and index management
 * (close, open, backup, group removal, full initialization) over HTTP, handing each request to the
 * IElasticIndexing service and returning its result as 200 OK. Callers must authenticate with the
 * SharedSecret or Bearer scheme, and some actions also require a role. Database initialization has
 * two entry points: Initialize checks a user signature inside the action and writes an audit entry
 * through AddUserLog before acting or refusing. InitializeSigned performs no checks in its body
 * and relies on the attributes on the action.
 */
using AspNetCore.Identity.ElasticSearch;
using AspNetCore.Identity.ElasticSearch.Models;
using Evritor.Reviewer.Api.Controllers.Addons;
using Evritor.Reviewer.Api.Extensions;
using Evritor.Reviewer.Api.Models;
using Evritor.Reviewer.Api.Models.Queries;
using Evritor.Reviewer.Common;
using Evritor.Reviewer.Data;
using Evritor.Reviewer.Data.ElasticSearch.DataModels;
using Evritor.Reviewer.Data.ElasticSearch.Interfaces;
using Evritor.Reviewer.Domain;
using Evritor.Reviewer.Services.Enumerations;
using Evritor.Reviewer.Services.Interfaces;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Nest;
using NextGen.LicenseManager.Api.Services;
using Brick = NextGen.LicenseManager.Api.Services.Brick;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace Evritor.Reviewer.Api.Controllers
{
    /// <summary>
    /// ElasticSearch status
    /// </summary>
    [Authorize(AuthenticationSchemes = "SharedSecret,Bearer")]
    public class ElasticStatsController : ReviewerController
    {
        private readonly IElasticIndexing _indexing;
        private readonly UserManager<ReviewerUser> _userManager;
        private readonly IHttpContextAccessor _httpContextAccessor;
        private readonly SignInManager<ReviewerUser> _signInManager;
        private readonly ElasticIdentityOptionsStore<ReviewerUser, ReviewerRole> _elasticIdentityOptionsStore;
        private readonly ISyslogService _syslogService;
        private readonly ITranslations _translations;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="indexing"></param>
        /// <param name="userManager"></param>
        /// <param name="httpContextAccessor"></param>
        /// <param name="signInManager"></param>
        /// <param name="elasticIdentityOptionsStore"></param>
        /// <param name="syslogService"></param>
        /// <param name="translations"></param>
        public ElasticStatsController(IElasticIndexing indexing, UserManager<ReviewerUser> userManager, IHttpContextAccessor httpContextAccessor,
            SignInManager<ReviewerUser> signInManager, ElasticIdentityOptionsStore<Data.ReviewerUser, Data.ReviewerRole> elasticIdentityOptionsStore,
            ISyslogService syslogService, ITranslations translations)
        {
            this._indexing = indexing;
            this._userManager = userManager;
            this._httpContextAccessor = httpContextAccessor;
            this._signInManager = signInManager;
            this._elasticIdentityOptionsStore = elasticIdentityOptionsStore;
            this._syslogService = syslogService;
            this._translations = translations;
        }

        /// <summary>
        /// Database status
        /// </summary>
        /// <returns></returns>
        [Route("api/es/status")]
        [HttpGet]
        public async Task<IActionResult> Status()
        {
            ElasticStats stats = this._indexing.GetElasticSizeStats(false);

            return Ok(stats);
        }

        /// <summary>
        /// Database instant stats
        /// </summary>
        /// <returns></returns>
        [Route("api/es/stats")]
        [HttpGet]
        public async Task<IActionResult> Stats()
        {
            // Returns the NEST node stats response object as the client gives it, so the JSON
            // shape follows the Elasticsearch client's model.
            Nest.NodesStatsResponse services = await this._indexing.NodeStats();

            return Ok(services);
        }

        /// <summary>
        /// Database history stats
        /// </summary>
        /// <returns></returns>
        [Route("api/es/statsHistory")]
        [HttpPost]
        public async Task<IActionResult> StatsHistory([FromBody] PageableQuery query)
        {
            // Start and End are nullable, so reading Value requires the posted query to carry
            // both; if either is missing, Value throws InvalidOperationException before the
            // service is called.
            List<ElasticsearchStats> services = this._indexing.NodeStatsHistory(query.Start.Value, query.End.Value);

            return Ok(services);
        }

        /// <summary>
        /// Database indices
        /// </summary>
        /// <returns></returns>
        [Route("api/es/indicesYears")]
        [Authorize(Roles = "canaccessdatabaseviewdetails")]
        [HttpGet]
        public async Task<IActionResult> IndexYearList()
        {
            // Only users with the canaccessdatabaseviewdetails role reach this. The returned years
            // can be passed to IndexList as its route segment.
            List<int> services = await this._indexing.IndexYearList().ConfigureAwait(false);

            return Ok(services);
        }

        /// <summary>
        /// Database indices
        /// </summary>
        /// <returns></returns>
        [Route("api/es/indices/{year}")]
        [Authorize(Roles = "canaccessdatabaseviewdetails")]
        [HttpGet]
        public async Task<IActionResult> IndexList(int year)
        {
            // The year comes from the route, for example api/es/indices/2021, and is passed on as
            // a named argument.
            List<ElasticIndice> services = await this._indexing.IndexList(year: year).ConfigureAwait(false);

            return Ok(services);
        }



        /// <summary>
        /// Database close index
        /// </summary>
        /// <param name="id">index</param>
        /// <returns></returns>
        [Route("api/es/indices/close/{id}")]
        [Authorize(Roles = "canmanagedatabase")]
        [HttpGet]
        public async Task<IActionResult> IndexClose(string id)
        {
            // The id is the index name from the route, passed through unchanged. The boolean the
            // service reports is returned as the response body.
            bool services = await this._indexing.IndexClose(id).ConfigureAwait(false);

            return Ok(services);
        }

        /// <summary>
        /// Database open index
        /// </summary>
        /// <param name="id">index</param>
        /// <returns></returns>
        [Route("api/es/indices/open/{id}")]
        [Authorize(Roles = "canmanagedatabase")]
        [HttpGet]
        public async Task<IActionResult> IndexOpen(string id)
        {
            bool services = await this._indexing.IndexOpen(id).ConfigureAwait(false);

            return Ok(services);
        }

        /// <summary>
        /// Database backup index
        /// </summary>
        /// <param name="id">index</param>
        /// <returns></returns>
        [Route("api/es/indices/backup/{id}")]
        [Authorize(Roles = "canmanagedatabase")]
        [HttpGet]
        public async Task<IActionResult> IndexBackup(string id)
        {
            // The backup runs inside the request, and the response returns only after the
            // service's task completes.
            bool services = await this._indexing.IndexBackup(id).ConfigureAwait(false);

            return Ok(services);
        }

        /// <summary>
        /// Initialize Database
        /// </summary>
        /// <returns></returns>
        [Route("api/es/initialize")]
        [Authorize(Roles = "canmanagedatabase")]
        [HttpPost]
        public async Task<IActionResult> Initialize([FromBody] UserSignatureRequest signature)
        {
            // The current user is resolved before the signature is checked, so every branch below
            // can attribute its audit entry to the caller.
            ReviewerUser requestUser = await this._httpContextAccessor.CurrentUser().ConfigureAwait(false);

            // A signature that fails IsValid skips the role comparison entirely and goes to the
            // final branch.
            if (signature.IsValid())
            {
                // Both sides are lowercased with the invariant culture, so the comparison ignores
                // case. For example, "CanManageDatabase" and "canmanagedatabase" match.
                if (signature.CheckRole.ToLowerInvariant() == "canmanagedatabase".ToLowerInvariant())
                {
                    // The audit entry is written before DatabaseInit runs, so the attempt is
                    // recorded even if initialization later throws.
                    await AddUserLog(requestUser, ElasticUserHistoryType.DatabaseManagepment, AuthenticationErrorType.Success.ToString(), this._translations.Translate(TranslationKey.Database_Init, "none")).ConfigureAwait(false);

                    bool results = await this._indexing.DatabaseInit().ConfigureAwait(false);

                    return Ok(results);
                }
                else
                {
                    // A valid signature that names a different role is logged with the
                    // InvalidUserOrPassword result string, the same as an invalid signature.
                    await AddUserLog(requestUser, ElasticUserHistoryType.DatabaseManagepment, AuthenticationErrorType.InvalidUserOrPassword.ToString(), this._translations.Translate(TranslationKey.Database_Init, "none")).ConfigureAwait(false);

                    // The refusal is sent with status 200, so callers must read the body to tell
                    // it apart from a successful boolean result.
                    return new OkObjectResult("No right to do this.");
                }
            }
            else
            {
                await AddUserLog(requestUser, ElasticUserHistoryType.DatabaseManagepment, AuthenticationErrorType.InvalidUserOrPassword.ToString(), this._translations.Translate(TranslationKey.Database_Init, "none")).ConfigureAwait(false);

                // Here the refusal goes through the base controller's NotOk helper, unlike the
                // role mismatch above.
                return NotOk("Invalid signature.");
            }
        }

        /// <summary>
        /// Initialize Database with a signed request
        /// </summary>
        /// <returns></returns>
        [Route("api/es/initializeSigned")]
        [Authorize(Roles = "canmanagedatabase")]
        [MustFeature("canmanagedatabase", ElasticUserHistoryType.DatabaseManagepment, "Delete Database", true, false)]
        [HttpPost]
        public async Task<IActionResult> InitializeSigned([FromBody] UserSignatureRequestSigned signature)
        {
            // The action body performs no signature or role check of its own. Any such check comes
            // from the Authorize and MustFeature attributes applied to this action.
            bool results = await this._indexing.DatabaseInit().ConfigureAwait(false);

            return Ok(results);
        }
        /// <summary>
        /// Remove group by id
        /// </summary>
        /// <param name="groupId"></param>
        /// <returns></returns>
        [Route("api/es/removeGroup")]
        [Authorize(Roles = "canmanagedatabase")]
        [HttpDelete]
        public async Task<IActionResult> RemoveGroup(string groupId)
        {
            // No route template or body attribute covers groupId, so it binds from the query
            // string, as in DELETE api/es/removeGroup?groupId=abc.
            bool results = await this._indexing.DeleteGroup(groupId).ConfigureAwait(false);

            return Ok(results);
        }

        #region private

        /// <summary>
        /// Writes a user history entry through the syslog service, using the live HTTP context and
        /// a flag telling whether the auditor addon is licensed.
        /// </summary>
        async Task AddUserLog(ReviewerUser user, ElasticUserHistoryType type, string result, string description)
        {
            // This is evaluated on each call. If Features is null, it counts as the addon being
            // absent, so the flag is false rather than throwing.
            bool syslogFeature = (Brick.Features != null && Brick.Features.Any(x => x.Code == ReviewerFeatures.AuditorAddon));

            await this._syslogService.AddUserLog(user, this._httpContextAccessor.HttpContext, type, result, description, syslogFeature).ConfigureAwait(false);
        }

        #endregion
    }
}
