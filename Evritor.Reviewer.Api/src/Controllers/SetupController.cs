/*
 * Serves the api/setup endpoints that run first-time installation and change site-wide settings.
 * The initAdmin GET and POST actions move through states held in the ActiveUserManagement flag of
 * the Elasticsearch identity options: null before setup, false for automatic login, and true for
 * managed accounts. The licence mode from ILicense chooses which branch runs in each state. Each
 * settings endpoint reads GlobalOptions through IGlobalOptionsService, changes one or more fields
 * and writes the whole object back. Several setup branches act only for requests from the local
 * machine, and tokens come from TokenGenerator through the private GenerateToken helper.
 */
using AspNetCore.Identity.ElasticSearch;
using Evritor.Reviewer.Api.Controllers.Addons;
using Evritor.Reviewer.Api.Extensions;
using Evritor.Reviewer.Api.Hosting.Authentication;
using Evritor.Reviewer.Api.Models;
using Evritor.Reviewer.Common;
using Evritor.Reviewer.Data;
using Evritor.Reviewer.Data.Events;
using Evritor.Reviewer.Data.Interfaces;
using Evritor.Reviewer.Domain;
using Evritor.Reviewer.Services;
using Evritor.Reviewer.Services.Interfaces;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using NextGen.LicenseManager.Api.Services;
using Brick = NextGen.LicenseManager.Api.Services.Brick;
using OpenSSL.Net;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using ReviewerMode = NextGen.LicenseManager.Api.Services.Brick.ReviewerMode;

namespace Evritor.Reviewer.Api.Controllers
{
    /// <summary>
    /// Every action needs an authenticated caller unless it is marked AllowAnonymous. InitIsFree,
    /// GetGlobalOptions and both initAdmin actions are marked that way, so they can run before any
    /// account exists.
    /// </summary>
    [Authorize]
    public class SetupController : ReviewerController
    {
        /// <summary>
        /// _sslConfig is used only by InitIsFree. Server configuration is otherwise read and
        /// written through static members of the SSLConfig class.
        /// </summary>
        private readonly ISSLConfig _sslConfig;
        /// <summary>
        /// Holds the ActiveUserManagement and FoundationRequiresPassword flags. The setup actions
        /// read these on every call and write them back with SetAsync when the state changes.
        /// </summary>
        private readonly AspNetCore.Identity.ElasticSearch.ElasticIdentityOptionsStore<ReviewerUser, ReviewerRole> _elasticIdentityOptionsStore;
        private readonly ILicense _license;
        private readonly UserManager<ReviewerUser> _userManager;
        private readonly AspNetCore.Identity.ElasticSearch.ElasticRoleGroupStore<ReviewerUser, ReviewerRole> _groupManager;
        /// <summary>
        /// The HTTP context is used for two things: checking IsLocalRequest and resolving the
        /// signed-in user through the CurrentUser extension.
        /// </summary>
        private readonly IHttpContextAccessor _httpContextAccessor;
        private IGlobalOptionsService _globalOptionsService;
        private AspNetCore.Identity.ElasticSearch.ElasticUserHistoryStore<ReviewerUser, ReviewerRole> _elasticUserHistoryStore;
        /// <summary>
        /// Raised once, after InitAdminPost has written an HTTPS configuration, to ask for a
        /// service restart.
        /// </summary>
        private IWebHostEvent _webHostEvent;

        /// <summary>
        /// Only stores the injected services. No store or licence call happens until an action
        /// runs.
        /// </summary>
        public SetupController(ISSLConfig sslConfig, AspNetCore.Identity.ElasticSearch.ElasticIdentityOptionsStore<ReviewerUser, ReviewerRole> elasticIdentityOptionsStore, ILicense license, UserManager<ReviewerUser> userManager, AspNetCore.Identity.ElasticSearch.ElasticRoleGroupStore<ReviewerUser, ReviewerRole> groupManager, IHttpContextAccessor httpContextAccessor, IGlobalOptionsService globalOptionsService, AspNetCore.Identity.ElasticSearch.ElasticUserHistoryStore<ReviewerUser, ReviewerRole> elasticUserHistoryStore, IWebHostEvent webHostEvent)
        {
            _sslConfig = sslConfig;
            _elasticIdentityOptionsStore = elasticIdentityOptionsStore;
            _license = license;
            _userManager = userManager;
            _groupManager = groupManager;
            _httpContextAccessor = httpContextAccessor;
            _globalOptionsService = globalOptionsService;
            _elasticUserHistoryStore = elasticUserHistoryStore;
            _webHostEvent = webHostEvent;
        }

        [HttpGet]
        [AllowAnonymous]
        [Route("api/setup/isFree")]
        public async Task<ActionResult> InitIsFree(int port)
        {
            // The port check is answered only while setup has not happened (flag still null) and
            // the licence is in Reviewer mode. In every other case the action returns 404. For
            // example, port 8443 on a fresh Reviewer install gets 200 with true or false; the same
            // call after setup gets 404.
            AspNetCore.Identity.ElasticSearch.ElasticIdentityOptions config = await _elasticIdentityOptionsStore.GetAsync().ConfigureAwait(false);
            if (config.ActiveUserManagement == null)
            {
                NextGen.LicenseManager.Api.Services.Brick.ReviewerMode mode = await _license.GetMode().ConfigureAwait(false);
                if (mode == NextGen.LicenseManager.Api.Services.Brick.ReviewerMode.Reviewer)
                    return new OkObjectResult(_sslConfig.IsTcpIpPortFree(port));
            }
            return new StatusCodeResult(404);
        }

        [HttpGet]
        [Route("api/setup/setLanguage")]
        public async Task<ActionResult> SetLanguage(string language)
        {
            // The browser language is always assigned. The stored OutputLanguage is filled only
            // when it is still null, so the first language sent becomes the default and later
            // calls don't overwrite it. The action returns true even when nothing was stored.
            BrowserLanguage.CurrentBrowserLanguage = language;
            GlobalOptions options = await _globalOptionsService.GetGlobalOptions().ConfigureAwait(false);
            if (options != null && options.OutputLanguage == null)
            {
                options.OutputLanguage = language;
                await _globalOptionsService.SetGlobalOptions(options).ConfigureAwait(false);
            }
            return new OkObjectResult(true);
        }

        [HttpGet]
        [AllowAnonymous]
        [Route("api/setup/getGlobalOptions")]
        public async Task<ActionResult> GetGlobalOptions()
        {
            // Anonymous, so the client can read options before anyone signs in. The stored object
            // is returned exactly as the service gives it.
            return new OkObjectResult(await _globalOptionsService.GetGlobalOptions().ConfigureAwait(false));
        }

        [HttpPost]
        [Authorize(Roles = "canmanagesettings")]
        [MustFeature("canmanagesettings", type: ElasticUserHistoryType.Signing, description: "Update global options")]
        [Route("api/setup/setGlobalOptions")]
        public async Task<IActionResult> SetGlobalOptions([FromBody] GlobalOptionsSigned GlobalOptionsSigned)
        {
            // A missing or unreadable body binds to null and gets 400 before any store access.
            if (GlobalOptionsSigned == null)
            {
                return new BadRequestResult();
            }

            // CountryCode works as the gate for this update. A request without it returns false
            // and changes nothing. When it is present, all four fields are copied, including null
            // values, onto the stored options.
            if (GlobalOptionsSigned.CountryCode != null)
            {
                try
                {
                    GlobalOptions options = await _globalOptionsService.GetGlobalOptions().ConfigureAwait(false);
                    options.CountryCode = GlobalOptionsSigned.CountryCode;
                    options.ShowTimeZone = GlobalOptionsSigned.ShowTimeZone;
                    options.OutputLanguage = GlobalOptionsSigned.OutputLanguage;
                    options.NumSpreadsheetRows = GlobalOptionsSigned.NumSpreadsheetRows;
                    await _globalOptionsService.SetGlobalOptions(options).ConfigureAwait(false);
                    return new OkObjectResult(true);
                }
                catch
                {
                    // Any exception from reading or writing the options becomes a 200 response
                    // with false rather than an error status. The client has to check the boolean.
                    return new OkObjectResult(false);
                }
            }
            return new OkObjectResult(false);
        }

        [HttpGet]
        [Route("api/setup/customGroupsSettings")]
        public async Task<ActionResult> GetCustomGroupsSettings()
        {
            // Returns only the CustomGroupsEnabled flag, not the whole options object.
            return new OkObjectResult((await _globalOptionsService.GetGlobalOptions().ConfigureAwait(false)).CustomGroupsEnabled);
        }

        [HttpPost]
        [Authorize(Roles = "canenabledisablecustomgroups")]
        [MustFeature("canenabledisablecustomgroups", type: ElasticUserHistoryType.Signing, description: "Enable/Disable custom group feature")]
        [Route("api/setup/customGroupsSettings")]
        public async Task<IActionResult> SetCustomGroupsSettings([FromBody] CustomGroupsOptionsSigned CustomGroupslOptionsSigned)
        {
            // Setters in this controller follow one pattern: a null body gives 400, and stored
            // options that are missing are replaced by a new GlobalOptions with default values.
            // This lets the first write create the record. Only the store write sits in the try,
            // so a failed write reports false.
            if (CustomGroupslOptionsSigned == null)
            {
                return new BadRequestResult();
            }
            GlobalOptions options = await _globalOptionsService.GetGlobalOptions().ConfigureAwait(false);
            if (options == null)
            {
                options = new GlobalOptions();
            }
            // Only this one flag changes. All other stored options are written back unchanged.
            options.CustomGroupsEnabled = CustomGroupslOptionsSigned.CustomGroupsEnabled;
            try
            {
                await _globalOptionsService.SetGlobalOptions(options).ConfigureAwait(false);
                return new OkObjectResult(true);
            }
            catch
            {
                return new OkObjectResult(false);
            }
        }

        [HttpGet]
        [Route("api/setup/viewsSettings")]
        public async Task<ActionResult> GetViewsSettings()
        {
            // Returns only UsersCantSeeUnassignedViews.
            return new OkObjectResult((await _globalOptionsService.GetGlobalOptions().ConfigureAwait(false)).UsersCantSeeUnassignedViews);
        }

        [HttpPost]
        [Authorize(Roles = "canmanageuserviews")]
        [MustFeature("canmanageuserviews", type: ElasticUserHistoryType.Signing, description: "Views settings")]
        [Route("api/setup/viewsSettings")]
        public async Task<IActionResult> SetViewsSettings([FromBody] ViewsSettingsSigned viewsSettingsSigned)
        {
            if (viewsSettingsSigned == null)
            {
                return new BadRequestResult();
            }
            GlobalOptions options = await _globalOptionsService.GetGlobalOptions().ConfigureAwait(false);
            if (options == null)
            {
                options = new GlobalOptions();
            }
            // Same read-modify-write pattern as the custom groups setter, applied to the views
            // flag alone.
            options.UsersCantSeeUnassignedViews = viewsSettingsSigned.UsersCantSeeUnassignedViews;
            try
            {
                await _globalOptionsService.SetGlobalOptions(options).ConfigureAwait(false);
                return new OkObjectResult(true);
            }
            catch
            {
                return new OkObjectResult(false);
            }
        }

        [HttpGet]
        [Route("api/setup/batchSettings")]
        public async Task<ActionResult> GetBatchSettings()
        {
            // Reads the persisted flag. AppConstants.DisableAllBatches is not consulted here.
            return new OkObjectResult((await _globalOptionsService.GetGlobalOptions().ConfigureAwait(false)).DisableAllBatches);
        }

        [HttpPost]
        [Authorize(Roles = "canmanagesettings")]
        [MustFeature("canmanagesettings", type: ElasticUserHistoryType.Signing, description: "Disable all batches")]
        [Route("api/setup/batchSettings")]
        public async Task<IActionResult> SetBatchSettings([FromBody] BatchSettingsSigned batchSettingsSigned)
        {
            if (batchSettingsSigned == null)
            {
                return new BadRequestResult();
            }
            GlobalOptions options = await _globalOptionsService.GetGlobalOptions().ConfigureAwait(false);
            if (options == null)
            {
                options = new GlobalOptions();
            }
            options.DisableAllBatches = batchSettingsSigned.DisableAllBatches;
            try
            {
                await _globalOptionsService.SetGlobalOptions(options).ConfigureAwait(false);
                // The process-level AppConstants flag is updated only after the store write
                // succeeds. If SetGlobalOptions throws, the in-memory value and the stored value
                // stay as they were and the caller receives false.
                AppConstants.DisableAllBatches = batchSettingsSigned.DisableAllBatches;
                return new OkObjectResult(true);
            }
            catch
            {
                return new OkObjectResult(false);
            }
        }

        [HttpGet]
        [Route("api/setup/printDetailSettings")]
        public async Task<ActionResult> GetPrintDetailSettings()
        {
            // Returns the stored PrintDetailFeatures value only.
            return new OkObjectResult((await _globalOptionsService.GetGlobalOptions().ConfigureAwait(false)).PrintDetailFeatures);
        }

        [HttpPost]
        [Authorize(Roles = "canenabledisableprintdetail")]
        [MustFeature("canenabledisableprintdetail", type: ElasticUserHistoryType.EnableDisablePrintDetail, description: "Enable/Disable print detail feature")]
        [Route("api/setup/printDetailSettings")]
        public async Task<IActionResult> SetPrintDetailSettings([FromBody] PrintDetailFeaturesSigned PrintDetailFeaturesSigned)
        {
            // The licence mode is checked before the body. In any mode other than Reviewer the
            // call goes to NotOk(true), so a null body there never produces 400.
            if (await _license.GetMode().ConfigureAwait(false) == ReviewerMode.Reviewer)
            {
                if (PrintDetailFeaturesSigned == null)
                {
                    return new BadRequestResult();
                }
                GlobalOptions options = await _globalOptionsService.GetGlobalOptions().ConfigureAwait(false);
                if (options == null)
                {
                    options = new GlobalOptions();
                }
                options.PrintDetailFeatures = PrintDetailFeaturesSigned.PrintDetailFeatures;
                try
                {
                    await _globalOptionsService.SetGlobalOptions(options).ConfigureAwait(false);
                    return new OkObjectResult(true);
                }
                catch
                {
                    return new OkObjectResult(false);
                }
            }
            // Reached only outside Reviewer mode. The options are not read or written.
            return NotOk(true);
        }

        [HttpGet]
        [AllowAnonymous]
        [Route("api/setup/initAdmin")]
        public async Task<ActionResult> InitAdminGet()
        {
            // Both the identity options and the licence mode are loaded up front. LicenseError is
            // checked first, so it wins over every ActiveUserManagement state.
            AspNetCore.Identity.ElasticSearch.ElasticIdentityOptions config = await _elasticIdentityOptionsStore.GetAsync().ConfigureAwait(false);
            ReviewerMode mode = await _license.GetMode().ConfigureAwait(false);
            if (mode == ReviewerMode.LicenseError)
            {
                // Returns the literal marker string "licenseManager" instead of a token or
                // configuration.
                return new OkObjectResult("licenseManager");
            }
            else if (config.ActiveUserManagement == null)
            {
                // This is the not-yet-set-up state (flag null). The branch taken depends only on
                // the licence mode.
                switch (mode)
                {
                    case ReviewerMode.Reviewer:
                        {
                            // In Reviewer mode before setup, a local caller receives the server
                            // configuration from SSLConfig.GetServerConfig(true). A remote caller
                            // receives 403.
                            if (_httpContextAccessor.HttpContext.IsLocalRequest())
                                return new OkObjectResult(SSLConfig.GetServerConfig(true));
                            else
                                return new StatusCodeResult(403);

                        }
                    case ReviewerMode.LicenseError:
                        {
                            return new OkObjectResult("licenseManager");
                        }
                    default:
                    // The default label shares this block, so any mode other than Reviewer or
                    // LicenseError is handled as Foundation.
                    case ReviewerMode.Foundation:
                        {
                            // The first user marked IsAutologin is the account that tokens are
                            // issued for in this mode.
                            ReviewerUser autoLogin = _userManager.Users.FirstOrDefault(x => x.IsAutologin);

                            // The stored hash is compared with a fixed hash value. On a match, the
                            // marker string "foundationSetup" is returned and no token is issued.
                            if (autoLogin != null && autoLogin.PasswordHash == "AQAATFYUSIzcFCGTCHWfFgIP4DBKAYce3Pa5CbfFnAOE8VEhuaJrva/set2lq1LJni1cduEIGnKfG27ALL==")
                            {
                                return new OkObjectResult("foundationSetup");
                            }
                            
                            //Check if foundation requires password and user is not logged in
                            ReviewerUser user = null;
                            // CurrentUser may throw for an anonymous caller. The exception is
                            // swallowed so that user stays null and the password check below can
                            // run.
                            try
                            {
                                user = await _httpContextAccessor.CurrentUser().ConfigureAwait(false);
                            }
                            catch
                            {
                                //ignore authorization error
                            }

                            // When the options require a password and nobody is signed in, the
                            // response holds the auto-login user name and flag = true instead of a
                            // token.
                            if (config.FoundationRequiresPassword && user == null)
                            {
                                return new OkObjectResult(new { userName = autoLogin.UserName, flag = true });
                            }
                            // Otherwise a token with a refresh token is issued for the auto-login
                            // user, without any credentials from the caller.
                            var token = await GenerateToken(autoLogin, true).ConfigureAwait(false);
                            return new OkObjectResult(token);
                        }
                }

            }
            else if (config.ActiveUserManagement.Value == false)
            {
                // This is the automatic-login state (flag false) with the licence now in Reviewer
                // mode. The flag is switched to true and persisted before any locality check. A
                // remote caller therefore still changes the state, even though it then gets 403.
                if (mode == ReviewerMode.Reviewer)
                {
                    config.ActiveUserManagement = true;
                    await _elasticIdentityOptionsStore.SetAsync(config).ConfigureAwait(false);
                    ReviewerUser superAdmin = _userManager.Users.FirstOrDefault(x => x.IsSuperAdmin);
                    // A local caller with no super admin yet gets the server configuration so
                    // setup can continue. A local caller with an existing super admin gets 204.
                    // Any remote caller gets 403.
                    if (superAdmin == null && _httpContextAccessor.HttpContext.IsLocalRequest())
                    {
                        return new OkObjectResult(SSLConfig.GetServerConfig(true));
                    }
                    else
                    {
                        if (_httpContextAccessor.HttpContext.IsLocalRequest())
                            return new StatusCodeResult(204);
                        else
                            return new StatusCodeResult(403);
                    }
                }
                else
                {
                    // Outside Reviewer mode, the automatic-login state follows the same Foundation
                    // steps as the not-set-up branch above: fixed-hash check, optional password
                    // prompt, then a token.
                    ReviewerUser autoLogin = _userManager.Users.FirstOrDefault(x => x.IsAutologin);

                    if (autoLogin != null && autoLogin.PasswordHash == "AQAATFYUSIzcFCGTCHWfFgIP4DBKAYce3Pa5CbfFnAOE8VEhuaJrva/set2lq1LJni1cduEIGnKfG27ALL==")
                    {
                        return new OkObjectResult("foundationSetup");
                    }

                    //Check if foundation requires password and user is not logged in
                    ReviewerUser user = null;
                    try
                    {
                        user = await _httpContextAccessor.CurrentUser().ConfigureAwait(false);
                    }
                    catch
                    {
                        //ignore authorization error
                    }

                    if (config.FoundationRequiresPassword && user == null)
                    {
                        return new OkObjectResult(new { userName = autoLogin.UserName, flag = true });
                    }
                    var token = await GenerateToken(autoLogin, true).ConfigureAwait(false);
                    return new OkObjectResult(token);
                }
            }
            else if (config.ActiveUserManagement.Value)
            {
                // get the current mode of operation, if changed from Reviewer then revert back to automatic 
                if (mode != ReviewerMode.Reviewer)
                {
                    // Managed accounts are on, but the licence is no longer in Reviewer mode. The
                    // flag is set back to false and persisted, and an auto-login token is
                    // returned. Later GET calls then take the automatic-login branch.
                    config.ActiveUserManagement = false;
                    await _elasticIdentityOptionsStore.SetAsync(config).ConfigureAwait(false);
                    var autoLogin = _userManager.Users.FirstOrDefault(x => x.IsAutologin);
                    var token = GenerateToken(autoLogin, true);
                    return new OkObjectResult(await token.ConfigureAwait(false));
                }
                else
                {
                    // In Reviewer mode with managed accounts, only a local caller can receive the
                    // admin password-reset details. A remote caller always gets 204.
                    if (_httpContextAccessor.HttpContext.IsLocalRequest())
                    {
                        //check if Admin user needs a password reset token.
                        var adminUser = _userManager.Users.FirstOrDefault(x => x.IsSuperAdmin);
                        if (adminUser == null)
                        {
                            // A missing super admin here is thrown as an exception rather than
                            // returned as a status code.
                            throw new Exception("Fatal error. Admin user not found.");
                        }
                        // An empty hash means the admin was created by InitAdminPost without a
                        // password. The local caller gets a reset token and the login name so it
                        // can set the first password. After that, this branch returns 204.
                        if (string.IsNullOrEmpty(adminUser.PasswordHash))
                        {
                            //generate password reset token
                            string passwordResetToken = await _userManager.GeneratePasswordResetTokenAsync(adminUser).ConfigureAwait(false);
                            return new OkObjectResult(new { token = passwordResetToken, login = adminUser.UserName });
                        }
                    }
                    return new StatusCodeResult(204);
                }
            }
            return new StatusCodeResult(404);
        }

        [HttpPost]
        [AllowAnonymous]
        [Route("api/setup/initAdmin")]
        public async Task<ActionResult> InitAdminPost([FromBody] InitAdminModel model)
        {
            // A null body gets 400 before any state is read.
            if (model == null)
            {
                return new BadRequestResult();
            }
            // This POST works only while ActiveUserManagement is null. After any earlier call has
            // set the flag, it answers 404, so the setup cannot be run again.
            AspNetCore.Identity.ElasticSearch.ElasticIdentityOptions config = await _elasticIdentityOptionsStore.GetAsync().ConfigureAwait(false);
            //If State is set to something before this call cannot be reused. must be a new Elastic Backend setup.
            if (config.ActiveUserManagement != null)
            {
                return new StatusCodeResult(404);
            }

            ReviewerMode mode = await _license.GetMode().ConfigureAwait(false);
            // Only Reviewer mode goes further, and only for local requests. Other modes get 404 at
            // the end.
            if (mode == ReviewerMode.Reviewer)
            {
                if (!_httpContextAccessor.HttpContext.IsLocalRequest())
                {
                    return new StatusCodeResult(403);
                }

                // If a user with the requested login already exists, it is reused as it is. Its
                // groups and super-admin flag are not changed.
                ReviewerUser user = await _userManager.FindByNameAsync(model.AdminLogin).ConfigureAwait(false);
                // The new admin gets no password hash. InitAdminGet later sees the empty hash and
                // hands out a password-reset token.
                if (user == null)
                {
                    //create dummy admin user, with no password. Need that to enable group manager to add it to the admin group.
                    user = new ReviewerUser()
                    {
                        Id = Guid.NewGuid().ToString(),
                        UserName = model.AdminLogin,
                        IsSuperAdmin = true,
                        Email = new AspNetCore.Identity.ElasticSearch.ElasticConfirmation() { Confirmed = true, ConfirmedOn = DateTimeOffset.Now, Value = model.AdminEmail, CanReceiveEmailReports = true }
                    };

                    // The group named "Admin" is looked up and attached before CreateAsync, so the
                    // user is stored with that membership.
                    AspNetCore.Identity.ElasticSearch.ElasticUserRoleGroup group = _groupManager.Groups.FirstOrDefault(x => x.Name == "Admin");
                    if (user.Groups == null)
                    {
                        user.Groups = new System.Collections.Generic.List<AspNetCore.Identity.ElasticSearch.ElasticUserRoleGroup>();
                    }
                    user.Groups.Add(group);

                    // If creation fails, the identity errors are returned as 400 and the flag
                    // stays null, so the POST can be sent again.
                    IdentityResult createResult = await _userManager.CreateAsync(user).ConfigureAwait(false);
                    if (!createResult.Succeeded)
                    {
                        return new BadRequestObjectResult(createResult.Errors);
                    }
                }

                // An HttpsPort of 0 means no HTTPS binding is wanted. The flag is set to true and
                // true is returned, with no configuration change and no restart event.
                if (model.HttpsPort == 0)
                {
                    config.ActiveUserManagement = true;
                    await _elasticIdentityOptionsStore.SetAsync(config).ConfigureAwait(false);
                    return new OkObjectResult(true);
                }

                X509Certificate2 cert;
                bool hstsEnabled = false;
                string certName = string.Empty;
                // With no certificate selected, a self-signed certificate named ReviewerCert is
                // generated and its thumbprint is stored into the model. HSTS stays off in that
                // case. For a chosen thumbprint, HSTS follows CertificateTools.CheckCertificate,
                // and the name is taken from the subject's CN.
                if (string.IsNullOrEmpty(model.SelectedCert))
                {
                    cert = Evritor.Reviewer.Services.SSLConfig.GenSelfSignedCert("ReviewerCert");
                    model.SelectedCert = cert.Thumbprint;
                    certName = "ReviewerCert";
                }
                else
                {
                    cert = Evritor.Reviewer.Services.SSLConfig.GetCertificatByThumb(model.SelectedCert);
                    hstsEnabled = CertificateTools.CheckCertificate(cert);
                    certName = CertificateTools.GetCNFromSubject(cert.Subject);
                }

                // A single HTTPS binding on every address ("*") at the requested port, marked as
                // the service default.
                ServerBindingModel bind = new()
                {
                    CertificateThumbprint = model.SelectedCert,
                    CertificateName = certName,
                    IpBinding = "*",
                    Port = model.HttpsPort,
                    Protocol = UrlProtocol.Https,
                    IsReviewerServiceDefault = true,
                    ForceHstsHeader = hstsEnabled
                };

                // The configuration is written with the ".tmp" argument, HTTPS turned on and the
                // HTTP binding list empty.
                Evritor.Reviewer.Services.SSLConfig.SetServerConfig(new ServerConfigModel()
                {
                    UseHttps = true,
                    HttpsBindings = new System.Collections.Generic.List<ServerBindingModel>() { bind },
                    HttpBindings = new System.Collections.Generic.List<ServerBindingModel>()
                }, ".tmp");

                //enable active user management.
                config.ActiveUserManagement = true;
                // The flag is saved only after the certificate and configuration steps. If either
                // of them throws, the flag is still null, and a repeated POST finds the already
                // created admin by name at the lookup above.
                await _elasticIdentityOptionsStore.SetAsync(config).ConfigureAwait(false);

                // make a notification than an external process will restart the Reviewer Service.
                _webHostEvent.OnWebHostEvent(new WebHostEventArgs() { Type = WebHostEventEnum.ServiceRestart });
                // True is returned right after the restart event is raised. The response does not
                // wait for the restart.
                return new OkObjectResult(true);
            }
            return new StatusCodeResult(404);
        }

        /// <summary>
        /// Passes this controller's identity options store and user manager to TokenGenerator. The
        /// refreshToken argument is forwarded unchanged, and every caller in this controller passes
        /// true.
        /// </summary>
        private async Task<AspNetCore.Identity.ElasticSearch.Token.JwtToken<Evritor.Reviewer.Data.ReviewerUser>> GenerateToken(
         Evritor.Reviewer.Data.ReviewerUser user, bool refreshToken)
        {
            return await TokenGenerator.GenerateToken(user, _elasticIdentityOptionsStore,
                _userManager, refreshToken).ConfigureAwait(false);
        }
    }
}
