/*
 * Exposes HTTP endpoints to read, save and test syslog settings. Every endpoint needs the
 * canmanagesyslog role, on top of the controller-wide authorization and enterprise requirement.
 * Reads and saves go through the global options service, and test sends go through the syslog
 * service. Saving stops the syslog queue service, stores the new config and then starts the queue
 * service again, so it never runs while the config is being replaced.
 */
using System.Threading;
using System.Threading.Tasks;
using Evritor.Reviewer.Api.Hosting.ScheduledTasks;
using Evritor.Reviewer.Services.Interfaces;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Evritor.Reviewer.Api.Hosting.Authentication;
using Evritor.Reviewer.Api.Models;
using AspNetCore.Identity.ElasticSearch;
using Evritor.Reviewer.Api.Controllers.Addons;
using Evritor.Reviewer.Services.Enumerations;

namespace Evritor.Reviewer.Api.Controllers
{
    [Authorize]
    [EnterpriseRequirement]
    public class SyslogSettingsController : ReviewerController
    {
        private readonly IGlobalOptionsService _globalOptionsService;
        private readonly ISyslogService _syslogService;
        private readonly SyslogQueueService _syslogQueueService;
        private readonly ITranslations _translations;

        public SyslogSettingsController(
            IGlobalOptionsService globalOptionsService,
            ISyslogService syslogService,
            SyslogQueueService syslogQueueService,
            ITranslations translations)
        {
            _globalOptionsService = globalOptionsService;
            _syslogService = syslogService;
            _syslogQueueService = syslogQueueService;
            _translations = translations;
        }

        [Route("api/syslog"), HttpGet]
        [Authorize(Roles = "canmanagesyslog")]
        public async Task<IActionResult> GetConfig()
        {
            var c = await _globalOptionsService.GetSyslogConfig();
            return this.Ok(c);
        }

        [Route("api/syslog"), HttpPost]
        [MustFeature("canmanagesyslog", ElasticUserHistoryType.ChangeSyslogSettings, "Change syslog settings", override_allowed: true)]
        [Authorize(Roles = "canmanagesyslog")]
        public async Task<IActionResult> SetConfig([FromBody] SyslogConfigSigned configSigned)
        {
            // A newly constructed token can never be cancelled, so neither stop nor start is cut
            // short by this token.
            CancellationToken cancellationToken = new();
            await _syslogQueueService.StopAsync(cancellationToken);
            // Only the inner Config is stored; the signed wrapper is not passed on.
            await _globalOptionsService.SetSyslogConfig(configSigned.Config);
            // If SetSyslogConfig throws, this start is never reached and the queue service stays
            // stopped.
            await _syslogQueueService.StartAsync(cancellationToken);

            return this.Ok(configSigned.Config);
        }
        [Route("api/syslogTest"), HttpPost]
        [Authorize(Roles = "canmanagesyslog")]
        public async Task<IActionResult> TestConfig([FromBody] Evritor.Reviewer.Data.ElasticSearch.DataModels.SyslogConfig config)
        {
            // A disabled config is echoed back as-is, and Test is never called.
            if (config.Enable)
            {
                var c = await _syslogService.Test(config, "Test");
                return this.Ok(c);
            }
            else
            { return this.Ok(config); }
        }
        [Route("api/syslogEmailTest"), HttpPost]
        [Authorize(Roles = "canmanagesyslog")]
        public async Task<IActionResult> TestEmailConfig([FromBody] Evritor.Reviewer.Data.ElasticSearch.DataModels.SyslogConfig config)
        {
            // The email body is the translated text for the syslog email test key, with "none"
            // passed as the second argument.
            var c = _translations.Translate(TranslationKey.SyslogEmailTestingText, "none");
            await _syslogService.TestEmail(config.SendWarningEmail, c);
            // The response is true whenever TestEmail completes without throwing.
            return this.Ok(true);
        }
    }
}
