/*
 * Exposes the HTTP endpoints for signing in and out, re-checking a password for electronic
 * signatures and authorisations, and setting, resetting and changing passwords, mostly by
 * delegating to ASP.NET Core Identity's UserManager and an ILoginService. Passwords arrive
 * AES-encrypted: the client first calls api/login/getNonce to store a nonce under its Uuid in the
 * static ReviewerWebHostBuilder.CurrentSignAuthSessions map, and the later request removes that
 * nonce and uses it to decrypt, so each nonce serves one request. Session and revocation state is
 * shared through the static ReviewerWebHostBuilder.Sessions list and RevokedTokens map, which the
 * logout endpoints trim. Password policy (expiry, history, SMTP, forgot-password throttling) is
 * read from the ElasticIdentityOptionsStore, and audit entries go to the syslog service through
 * AddUserLog. Failures are mostly reported as 200 responses whose body carries an error object,
 * not as HTTP error codes.
 */
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json;
using AspNetCore.Identity.ElasticSearch;
using AspNetCore.Identity.ElasticSearch.Models;
using Evritor.Reviewer.Api.Controllers.Addons;
using Evritor.Reviewer.Api.Extensions;
using Evritor.Reviewer.Api.Hosting;
using Microsoft.Extensions.Logging;
using Evritor.Reviewer.Api.Hosting.Authentication;
using Evritor.Reviewer.Api.Hosting.Email;
using Evritor.Reviewer.Api.Models;
using Evritor.Reviewer.Api.Controllers.Request;

using Evritor.Reviewer.Services.Interfaces;
using Evritor.Reviewer.Common;
using NextGen.LicenseManager.Api.Services;
using Brick = NextGen.LicenseManager.Api.Services.Brick;
using Evritor.Reviewer.Data.Interfaces;
using Evritor.Reviewer.Data;
using Evritor.Reviewer.Services.Enumerations;

namespace Evritor.Reviewer.Api.Controllers
{
    /// <summary>
    /// Class-level [Authorize] makes every action require an authenticated caller; the login,
    /// nonce, ping, beacon, email confirmation and password-recovery actions opt out with
    /// [AllowAnonymous] because their callers have no valid token yet or are leaving.
    /// </summary>
    [Authorize]
    public class LoginController : ReviewerController
    {
        private readonly UserManager<ReviewerUser> _userManager;        
        private readonly IHttpContextAccessor _httpContextAccessor;
        private readonly SignInManager<ReviewerUser> _signInManager;
        private readonly IReviewerMailSender _emailSender;
        /// <summary>
        /// Supplies the licensed ReviewerMode, which decides how the auto-login account is treated
        /// in WhoAmI and whether ChangeFundationPassword does anything.
        /// </summary>
        private ILicense _licence;
        /// <summary>
        /// Reads the identity options used by the password endpoints: expiry days, history size,
        /// SMTP settings, email templates and the forgot-password period.
        /// </summary>
        private readonly ElasticIdentityOptionsStore<ReviewerUser, ReviewerRole> _elasticIdentityOptionsStore;
        private readonly ISyslogService _syslogService;
        private readonly ElasticRoleGroupStore<ReviewerUser, ReviewerRole> _groupManager;
        /// <summary>
        /// Provides the security add-on configuration handed to both the LDAP and the local
        /// credential checks in CheckLogin.
        /// </summary>
        private readonly ISecurityAddonService _securityAddonService;
        private readonly ITranslations _translations;
        /// <summary>
        /// Performs the credential checks and token creation for LoginAsync, LoginFoundationAsync
        /// and CheckLogin; this controller only maps its results to responses and log entries.
        /// </summary>
        private readonly ILoginService _loginService;
        private readonly IUserProfile _userProfile;

        public LoginController(UserManager<ReviewerUser> userManager, SignInManager<ReviewerUser> signInManager, IHttpContextAccessor httpContextAccessor,
            ElasticIdentityOptionsStore<ReviewerUser, ReviewerRole> elasticIdentityOptionsStore, ISyslogService syslogService, ElasticRoleGroupStore<ReviewerUser, ReviewerRole> groupManager,
            ISecurityAddonService securityAddonService, IReviewerMailSender emailSender, ILicense licence, ITranslations translations, ILoginService loginService, 
            IUserProfile userProfile)
        {
            _userManager = userManager;
            _signInManager = signInManager;
            _httpContextAccessor = httpContextAccessor;
            _elasticIdentityOptionsStore = elasticIdentityOptionsStore;
            _syslogService = syslogService;
            _groupManager = groupManager;
            _securityAddonService = securityAddonService;
            this._emailSender = emailSender;
            this._licence = licence;
            this._translations = translations;
            this._loginService = loginService;
            this._userProfile = userProfile;
        }

        
        [HttpGet]
        [Route("api/login/whoAmI")]
        public async Task<ActionResult> WhoAmI()
        {
            // Any exception while resolving the current user or reading the licence mode yields
            // 401 instead of a server error.
            try
            {
                var userName = (await _httpContextAccessor.CurrentUser().ConfigureAwait(false));
                // In CDA mode the auto-login account gets 401, so the client treats that account
                // as not signed in even though its token was accepted.
                if (await _licence.GetMode().ConfigureAwait(false) == Brick.ReviewerMode.CDA && userName.IsAutologin)
                    return new StatusCodeResult(401);
                return new OkObjectResult(userName.UserName);
            }
            catch(Exception)
            {
                return new StatusCodeResult(401);
            }
        }
        
        /// <summary>
        /// Returns true; because of the class-level [Authorize] a caller only receives this 200
        /// while its token is still accepted.
        /// </summary>
        [HttpPost]
        [Route("api/login/alive")]
        public async Task<IActionResult> Alive()
        {
            return Ok(true);
        }
 
        /// <summary>
        /// Anonymous counterpart of Alive: answers true to anyone, showing only that the API is
        /// reachable.
        /// </summary>
        [AllowAnonymous]
        [HttpGet]
        [Route("api/ping")]
        public async Task<IActionResult> Ping()
        {
            return Ok(true);
        }

        [HttpPost]
        [AllowAnonymous]
        [Route("api/login")]
        public async Task<ActionResult> LoginAsync([FromBody] LoginInfo model)
        {
            // A request flagged DontAddUserSession is refused with Login_not_exists before any
            // credential check, so no session or token is created for it.
            if(model.DontAddUserSession)
            {
                return new OkObjectResult(new AuthenticationError() { Error = AuthenticationErrorType.Login_not_exists });
            }

            // The result carries either a token or an AuthenticationError.
            var r = await _loginService.LoginAsync(model);

            // An error object whose Error is NoError counts as success, so only a real error type
            // replaces the token in the reply.
            if (r.AuthenticationError != null && r.AuthenticationError.Error != AuthenticationErrorType.NoError)
            {
                return new OkObjectResult(r.AuthenticationError);
            }

            return new OkObjectResult(r.Token);
        }

        [HttpPost]
        [AllowAnonymous]
        [Route("api/loginFoundation")]
        public async Task<ActionResult> LoginFoundationAsync([FromBody] LoginInfo model)
        {
            // The Login sent by the client is ignored and replaced by the name of the first user
            // flagged IsAutologin, so only the submitted password decides the outcome.
            var user = _userManager.Users.FirstOrDefault(x => x.IsAutologin);
            model.Login = user.UserName;
            var r = await _loginService.LoginAsync(model);
            if (r.AuthenticationError != null && r.AuthenticationError.Error != AuthenticationErrorType.NoError)
            {
                return new OkObjectResult(r.AuthenticationError);
            }
            return new OkObjectResult(r.Token);
        }

        /// <summary>
        /// Returns true without touching sessions or tokens; Logout and QuitBeacon are the
        /// endpoints that remove sessions.
        /// </summary>
        [HttpPost]
        [Route("api/quit")]
        public async Task<IActionResult> Quit(LogoutInfo model)
        {
            return Ok(true);
        }

        [HttpPost]
        [Route("api/quitBeacon")]
        [AllowAnonymous]
        public async Task<IActionResult> QuitBeacon()
        {
            // The body is read and deserialised by hand instead of model-bound; the action is
            // anonymous, so the JWT to revoke travels in the body rather than in an Authorization
            // header.
            HttpRequest currentRequest = _httpContextAccessor.HttpContext.Request;
            using (StreamReader reader = new StreamReader(currentRequest.Body, Encoding.UTF8))
            {
                LogoutInfo model = JsonConvert.DeserializeObject<LogoutInfo>(await reader.ReadToEndAsync().ConfigureAwait(false));
                var tokenStr = model.Token;
                // ReadToken only parses the JWT; it does not validate signature or lifetime before
                // the token is revoked.
                var token = new JwtSecurityTokenHandler().ReadToken(tokenStr) as JwtSecurityToken;

                if (token != null)
                {
                    // The token's id (its jti claim) keys the shared RevokedTokens map together
                    // with the UTC time of revocation; TryAdd leaves an existing entry for the
                    // same id untouched.
                    ReviewerWebHostBuilder.RevokedTokens.TryAdd(token.Id, new Revoked()
                    {
                        Token = token,
                        Date = DateTime.UtcNow
                    });
                    // Every shared session whose access token equals the posted string is dropped,
                    // so a second beacon for the same token removes nothing more.
                    ReviewerWebHostBuilder.Sessions.RemoveAll(x => x.Token.Access_token == tokenStr);
                }
            }
            // 204 No Content is returned whether or not a token was found in the body.
            return new StatusCodeResult(204);
        }

        [HttpPost]
        [Route("api/logout")]
        public async Task<IActionResult> Logout([FromBody] LogoutInfo model)
        {
            await _elasticIdentityOptionsStore.GetAsync().ConfigureAwait(false);
            var currentUser = await _httpContextAccessor.CurrentUser().ConfigureAwait(false);

            // Nothing is removed or logged when the caller cannot be resolved or the body is
            // missing; the response is 200 in every case.
            if (currentUser != null && model != null)
            {
                // Only sessions matching the posted token are removed; unlike QuitBeacon, the JWT
                // itself is not added to RevokedTokens.
                ReviewerWebHostBuilder.Sessions.RemoveAll(x => x.Token.Access_token == model.Token);
                // Timeout marks a logout caused by session timeout; it only changes the logged
                // description by appending the translated timeout text.
                if(model.Timeout)
                {
                    await AddUserLog(currentUser, ElasticUserHistoryType.Logout, "Ok", _translations.Translate(TranslationKey.Log_Login) + " " + _translations.Translate(TranslationKey.Log_Timeout)).ConfigureAwait(false);
                }
                else
                {
                    await AddUserLog(currentUser, ElasticUserHistoryType.Logout, "Ok", _translations.Translate(TranslationKey.Log_Login)).ConfigureAwait(false);
                }                
            }                
            return Ok();
        }
        
        [HttpPost]
        [Route("api/login/checkPassword")]
        public async Task<IActionResult> CheckPassword([FromBody] UserSignatureQuery signature)
        {
            var user = await _httpContextAccessor.CurrentUser().ConfigureAwait(false);
            if (signature != null)
            {
                // The login to verify is forced to be the caller's own: for an external-login
                // account with at least one linked login it is the first login's
                // ProviderDisplayName, otherwise the user name, so this route cannot check another
                // account's password.
                signature.Login = user.IsExternalLogin && user.Logins?.Any() == true ? user.Logins.First().ProviderDisplayName : user.UserName;
            }

            // CheckLogin consumes the nonce and decrypts the password; a null body reaches it
            // unchanged and ends in Login_not_exists.
            return await CheckLogin(signature).ConfigureAwait(false);
        }
        
        [HttpPost]
        [Route("api/login/checkLogin")]
        public async Task<IActionResult> CheckLogin([FromBody] UserSignatureQuery signature)
        {
            if (signature != null)
            {
                // The nonce stored by GetNonce under this Uuid is removed before use, so it can
                // decrypt one request only; the removed value is the AES key for the password.
                ReviewerWebHostBuilder.CurrentSignAuthSessions.TryRemove(signature.Uuid, out string clientNonce);

                var decryptedPassword = Common.Utils.DecryptStringAES(signature.Password, clientNonce);
                LoginInfo model = new LoginInfo()
                {
                    Login = signature.Login,
                    Password = decryptedPassword,
                    ProviderKey = signature.ProviderKey,
                    DisplayName = signature.DisplayName,
                    RememberMe = false
                };

                string approvalComment;
                var config = await _elasticIdentityOptionsStore.GetAsync().ConfigureAwait(false);
                var securityAddonConfig = await _securityAddonService.GetConfigAsync().ConfigureAwait(false);
                
                // Only canauthorise selects the Authorization type; every other CheckRole, cansign
                // included, is treated as a Signature.
                var signOrAuth = signature.CheckRole == "canauthorise" ? LoginService.LoginType.Authorization : LoginService.LoginType.Signature;

                ReviewerUser signingUser;
                if (model.ProviderKey == "LDAP")
                {
                    signingUser = await _userManager.FindByLoginAsync("LDAP", signature.DisplayName + "\\" + signature.Login).ConfigureAwait(false);
                }
                else
                {
                    signingUser = await _userManager.FindByNameAsync(signature.Login).ConfigureAwait(false);
                }
                // No approval comment is kept when the signer is the signed-in user; when someone
                // else signs, it is Description for cansign or canauthorise and Reason for any
                // other role. A null signingUser never matches the current user's Id, so it takes
                // the second branch.
                approvalComment = ((await _httpContextAccessor.CurrentUser().ConfigureAwait(false)).Id == signingUser?.Id)
                    ? null
                    : signature.CheckRole == "cansign" || signature.CheckRole == "canauthorise"
                        ? signature.Description
                        : signature.Reason;

                if (model.ProviderKey == "LDAP")
                {
                    var adResponse = await _loginService.LoginAD(model, securityAddonConfig, false, ElasticUserHistoryType.CheckPassword, signOrAuth, approvalComment).ConfigureAwait(false);

                    var user = adResponse.User;
                    var x = adResponse.AuthenticationError;
                    // Each directory failure is logged or counted here and then collapsed into
                    // Login_not_exists, so the client learns only that the check failed, not why.
                    if (x.Error == AuthenticationErrorType.LDAPWrongPassword)
                    {
                        // A wrong directory password goes through LoginFailed with the identity
                        // options, the same path a wrong local password takes below.
                        await _loginService.LoginFailed(user, config, ElasticUserHistoryType.CheckPassword).ConfigureAwait(false);
                        return new OkObjectResult(new AuthenticationError() { Error = AuthenticationErrorType.Login_not_exists });
                    }
                    else if (x.Error == AuthenticationErrorType.IsLocked)
                    {
                        await _loginService.UserIsLocked(user, config, ElasticUserHistoryType.CheckPassword).ConfigureAwait(false);
                        return new OkObjectResult(new AuthenticationError() { Error = AuthenticationErrorType.Login_not_exists });
                    }
                    else if (x.Error == AuthenticationErrorType.No_permission)
                    {
                        await AddUserLog(user, ElasticUserHistoryType.CheckPassword, AuthenticationErrorType.Access_denied.ToString(), _translations.Translate(TranslationKey.Log_No_permission)).ConfigureAwait(false);
                        return new OkObjectResult(new AuthenticationError() { Error = AuthenticationErrorType.Login_not_exists });
                    }
                    else if (x.Error == AuthenticationErrorType.Certificate_expired)
                    {
                        await AddUserLog(user, ElasticUserHistoryType.CheckPassword, AuthenticationErrorType.Certificate_expired.ToString(), _translations.Translate(TranslationKey.Log_Certificate_expired)).ConfigureAwait(false);
                        return new OkObjectResult(new AuthenticationError() { Error = AuthenticationErrorType.Login_not_exists });
                    }
                    else if (x.Error == AuthenticationErrorType.ActiveDirectory_unavailable)
                    {
                        await AddUserLog(user, ElasticUserHistoryType.CheckPassword, AuthenticationErrorType.ActiveDirectory_unavailable.ToString(), _translations.Translate(TranslationKey.Log_ActiveDirectory_unavailable)).ConfigureAwait(false);
                        return new OkObjectResult(new AuthenticationError() { Error = AuthenticationErrorType.Login_not_exists });
                    }
                    else if (x.Error != AuthenticationErrorType.NoError)
                    {
                        // Any other non-NoError result is refused without a log entry.
                        return new OkObjectResult(new AuthenticationError() { Error = AuthenticationErrorType.Login_not_exists });
                    }

                    // Valid credentials are not enough: the account must also hold the role named
                    // in CheckRole, e.g. cansign, before the signature is filled in.
                    if (await _userManager.IsInRoleAsync(user, signature.CheckRole).ConfigureAwait(false))
                    {
                        // The signature echoes the signer's token and user name and is stamped
                        // with local server time; LDAP signers are always reported as not super
                        // admin.
                        signature.SignatureToken = adResponse.Token;
                        signature.UserName = user.UserName;
                        signature.SignedBy = user.UserName;
                        signature.SignatureDate = DateTime.Now;
                        signature.IsSuperAdmin = false;

                        return Ok(new UserSignatureResponse(signature));
                    }

                    return new OkObjectResult(new AuthenticationError() { Error = AuthenticationErrorType.Login_not_exists });
                }
                else
                {
                    // Local accounts are checked by LoginReviewer, which, unlike LoginAD, also
                    // receives the identity options.
                    var adResponse = 
                        await _loginService.LoginReviewer(model, config, securityAddonConfig, false, ElasticUserHistoryType.CheckPassword, signOrAuth, approvalComment).ConfigureAwait(false);

                    var user = adResponse.User;

                    var error = adResponse.AuthenticationError;
                    if (error.Error == AuthenticationErrorType.InvalidCredentials)
                    {
                        await _loginService.LoginFailed(user, config, ElasticUserHistoryType.CheckPassword).ConfigureAwait(false);
                        return new OkObjectResult(new AuthenticationError() { Error = AuthenticationErrorType.Login_not_exists });
                    }
                    else if (error.Error == AuthenticationErrorType.IsLocked)
                    {
                        await _loginService.UserIsLocked(user, config, ElasticUserHistoryType.CheckPassword).ConfigureAwait(false);
                        return new OkObjectResult(new AuthenticationError() { Error = AuthenticationErrorType.Login_not_exists });
                    }

                    // A local check that succeeds but whose token asks for a password change is
                    // still refused, so no signature is made until the password has been changed.
                    if (error.Error != AuthenticationErrorType.NoError || adResponse.Token.ChangePassword)
                    {
                        return new OkObjectResult(new AuthenticationError() { Error = AuthenticationErrorType.Login_not_exists });
                    }

                    if (await _userManager.IsInRoleAsync(user, signature.CheckRole).ConfigureAwait(false))
                    {
                        signature.SignatureToken = adResponse.Token;
                        signature.UserName = user.UserName;
                        signature.SignedBy = user.UserName;
                        signature.SignatureDate = DateTime.Now;
                        // Unlike the LDAP branch, IsSuperAdmin is copied from the local account.
                        signature.IsSuperAdmin = user.IsSuperAdmin;

                        return Ok(new UserSignatureResponse(signature));
                    }

                    return new OkObjectResult(new AuthenticationError() { Error = AuthenticationErrorType.Login_not_exists });
                }
            }

            // A null body falls through to the same Login_not_exists answer as a failed check.
            return new OkObjectResult(new AuthenticationError() { Error = AuthenticationErrorType.Login_not_exists });
        }
        
        [HttpPost]
        [AllowAnonymous]
        [Route("api/login/getNonce")]
        public async Task<IActionResult> GetNonce([FromBody] NonceQueryModel nonceQuery)
        {
            // No nonce if no session
            if (nonceQuery == null)
                return new BadRequestResult();

            // A fresh value from GetUniqueString(16) is stored under the client's Uuid, replacing
            // any unused nonce for that Uuid, and returned so the client can encrypt its next
            // password with it.
            var nonce = Common.Utils.GetUniqueString(16);
            ReviewerWebHostBuilder.CurrentSignAuthSessions[nonceQuery.Uuid] = nonce;
            return Ok(nonce);
        }
        
        [HttpPost]
        [AllowAnonymous]
        [Route("api/login/confirmEmail")]
        public async Task<ActionResult> ConfirmEmail([FromBody] ConfirmAccount model)
        {
            if (model == null || string.IsNullOrEmpty(model.UserId) || string.IsNullOrEmpty(model.Code))
            {
                // Bad request
                return new OkObjectResult(new AuthenticationError() { Error = AuthenticationErrorType.Login_not_exists });
            }

            var user = await _userManager.FindByNameAsync(model.UserId).ConfigureAwait(false);

            // ConfirmEmailAsync checks Code as an email-confirmation token for the user found by
            // name.
            var confirmResult = await _userManager.ConfirmEmailAsync(user, model.Code).ConfigureAwait(false);
            if (confirmResult.Succeeded)
            {
                // On success a new password-reset token replaces Code and the request is handed to
                // ResetPassword, so confirming the account and setting its password happen in one
                // call; the body must therefore also carry Uuid, Password and ConfirmPassword.
                var code = await _userManager.GeneratePasswordResetTokenAsync(user).ConfigureAwait(false);
                model.Code = code;

                await AddUserLog(user, ElasticUserHistoryType.ConfirmEmail, AuthenticationErrorType.NoError.ToString(), _translations.Translate(TranslationKey.Log_Email_Confirmed)).ConfigureAwait(false);

                return await ResetPassword(model).ConfigureAwait(false);
            }
            return new OkObjectResult(new AuthenticationError() { Error = AuthenticationErrorType.Login_not_exists });
        }
        
        [HttpPost]
        [AllowAnonymous]
        [Route("api/login/resetPassword")]
        public async Task<ActionResult> ResetPassword([FromBody] ConfirmAccount model)
        {
            if (model != null)
            {
                // The nonce is consumed before any validation, so a rejected request still spends
                // it and the client needs a new one from GetNonce.
                ReviewerWebHostBuilder.CurrentSignAuthSessions.TryRemove(model.Uuid, out string clientNonce);

                var decryptedPassword = Common.Utils.DecryptStringAES(model.Password, clientNonce);

                var config = await _elasticIdentityOptionsStore.GetAsync().ConfigureAwait(false);
                if (string.IsNullOrEmpty(model.UserId) || string.IsNullOrEmpty(model.Code))
                {
                    // Bad request
                    return new OkObjectResult(new AuthenticationError() { Error = AuthenticationErrorType.Login_picture_legacy });
                }

                // The two fields are compared as received, before decryption.
                if (model.Password != model.ConfirmPassword)
                {
                    return new OkObjectResult(new AuthenticationError() { Error = AuthenticationErrorType.Change_password_error });
                }

                // UserId is looked up as a user name, not as an id.
                var user = await _userManager.FindByNameAsync(model.UserId).ConfigureAwait(false);
                // ResetPasswordAsync checks Code as a reset token and applies the password rules
                // to the decrypted password.
                var result = await _userManager.ResetPasswordAsync(user, model.Code, decryptedPassword).ConfigureAwait(false);
                if (result.Succeeded)
                {
                    await AddUserLog(user, ElasticUserHistoryType.ResetPwd, AuthenticationErrorType.NoError.ToString(), _translations.Translate(TranslationKey.Log_PwdReset)).ConfigureAwait(false);

                    // This date and the fields set below are written to the store by the
                    // UpdateAsync call at the end of this branch.
                    user.SetPasswordDate = DateTime.Now;
                    // Generating and at once applying a confirmation token marks the email as
                    // confirmed after a successful reset.
                    await _userManager.ConfirmEmailAsync(user, await _userManager.GenerateEmailConfirmationTokenAsync(user).ConfigureAwait(false)).ConfigureAwait(false);

                    // Expiry example: PasswordExpirationInDays 90 sets ChangePasswordDate to now
                    // plus 90 days; a value of 0, or an account with PasswordNeverExpires, clears
                    // the date.
                    if (config.Password.PasswordExpirationInDays > 0 && !user.PasswordNeverExpires)
                    {
                        user.ChangePasswordDate = DateTime.Now.AddDays(config.Password.PasswordExpirationInDays);
                    }
                    else
                    {
                        user.ChangePasswordDate = null;
                    }
                    // When history is enabled the hash set by ResetPasswordAsync is appended; no
                    // trimming to PasswordHistoryStore entries happens here.
                    if (config.Password.PasswordHistoryStore > 0)
                    {
                        user.Passwords.Add(new ElasticPasswordHistory()
                        {
                            Date = DateTime.Now,
                            PasswordHash = user.PasswordHash
                        });
                    }
                    await _userManager.UpdateAsync(user).ConfigureAwait(false);
                    return new OkObjectResult(true);
                }
                // On failure the first IdentityError is returned so the client sees its code and
                // description; with no error listed, a translated generic message is sent instead.
                var err = result.Errors.FirstOrDefault();
                if (err != null)
                {
                    await AddUserLog(user, ElasticUserHistoryType.ResetPwd, AuthenticationErrorType.Change_password_error.ToString(), _translations.Translate(TranslationKey.Log_Change_password_error) + " : " + err.Description).ConfigureAwait(false);
                    return new OkObjectResult(err);
                }
                await AddUserLog(user, ElasticUserHistoryType.ResetPwd, AuthenticationErrorType.Change_password_error.ToString(), _translations.Translate(TranslationKey.Log_Change_password_error)).ConfigureAwait(false);
                return new OkObjectResult(new { Error = _translations.Translate(TranslationKey.Change_password_error) });
            }

            return new OkObjectResult(new { Error = _translations.Translate(TranslationKey.Change_password_error) });
        }
        
        [HttpPost]
        [Route("api/login/changePassword")]
        public async Task<ActionResult> ChangePassword([FromBody] ConfirmAccount model)
        {
            if (model != null)
            {
                // Old and new passwords are both decrypted with the one nonce taken for this
                // request, so the client must encrypt both with it.
                ReviewerWebHostBuilder.CurrentSignAuthSessions.TryRemove(model.Uuid, out string clientNonce);

                var decryptedPassword = Common.Utils.DecryptStringAES(model.Password, clientNonce);
                var decryptedOldPassword = Common.Utils.DecryptStringAES(model.OldPassword, clientNonce);

                var config = await _elasticIdentityOptionsStore.GetAsync().ConfigureAwait(false);
                // No reset code is needed here; ChangePasswordAsync proves identity by checking
                // the old password.
                if (string.IsNullOrEmpty(model.UserId))
                {
                    // Bad request
                    return new OkObjectResult(new AuthenticationError() { Error = AuthenticationErrorType.Login_picture_legacy });
                }

                if (model.Password != model.ConfirmPassword)
                {
                    return new OkObjectResult(new AuthenticationError() { Error = AuthenticationErrorType.Change_password_error });
                }

                var user = await _userManager.FindByNameAsync(model.UserId).ConfigureAwait(false);
                // ChangePasswordAsync verifies the decrypted old password before storing the new
                // one and applies the password rules to it.
                var result = await _userManager.ChangePasswordAsync(user, decryptedOldPassword, decryptedPassword).ConfigureAwait(false);

                if (result.Succeeded)
                {
                    await AddUserLog(user, ElasticUserHistoryType.UpdatePwd, AuthenticationErrorType.NoError.ToString(), _translations.Translate(TranslationKey.Log_UpdatePwd)).ConfigureAwait(false);
                    user.SetPasswordDate = DateTime.Now;

                    // Email confirmation is only renewed when the account has a non-empty address.
                    if (user.Email != null && !string.IsNullOrEmpty(user.Email.Value))
                    {
                        await _userManager.ConfirmEmailAsync(user, await _userManager.GenerateEmailConfirmationTokenAsync(user).ConfigureAwait(false)).ConfigureAwait(false);
                    }

                    // Same expiry rule as in ResetPassword: a positive day count sets a new due
                    // date unless the password never expires.
                    if (config.Password.PasswordExpirationInDays > 0 && !user.PasswordNeverExpires)
                    {
                        user.ChangePasswordDate = DateTime.Now.AddDays(config.Password.PasswordExpirationInDays);
                    }
                    else
                    {
                        user.ChangePasswordDate = null;
                    }
                    if (config.Password.PasswordHistoryStore > 0)
                    {
                        user.Passwords.Add(new ElasticPasswordHistory()
                        {
                            Date = DateTime.Now,
                            PasswordHash = user.PasswordHash
                        });
                    }
                    await _userManager.UpdateAsync(user).ConfigureAwait(false);
                    return new OkObjectResult(true);
                }
                // Error handling mirrors ResetPassword, but entries are logged under UpdatePwd
                // with the update-password text.
                var err = result.Errors.FirstOrDefault();
                if (err != null)
                {
                    await AddUserLog(user, ElasticUserHistoryType.UpdatePwd, AuthenticationErrorType.Change_password_error.ToString(), _translations.Translate(TranslationKey.Log_Update_password_error) + " : " + err.Description).ConfigureAwait(false);
                    return new OkObjectResult(err);
                }
                await AddUserLog(user, ElasticUserHistoryType.UpdatePwd, AuthenticationErrorType.Change_password_error.ToString(), _translations.Translate(TranslationKey.Log_Update_password_error)).ConfigureAwait(false);
                return new OkObjectResult(new { Error = _translations.Translate(TranslationKey.Change_password_error) });
            }

            return new OkObjectResult(new { Error = _translations.Translate(TranslationKey.Change_password_error) });
        }
        
        [HttpPost]
        [AllowAnonymous]
        [Route("api/login/changeFundationPassword")]
        public async Task<ActionResult> ChangeFundationPassword([FromBody] ConfirmAccount model)
        {
            // Only in the modes where api/setup/initAdmin sends the first run to this step; in the
            // others nobody sets the auto-login account's password, so it keeps its default.
            var mode = await _licence.GetMode().ConfigureAwait(false);
            if (model != null && mode != Brick.ReviewerMode.Reviewer && mode != Brick.ReviewerMode.LicenseError)
            {
                // The nonce is taken from the fixed key autologin instead of a client Uuid, so the
                // client must have requested its nonce with that Uuid.
                ReviewerWebHostBuilder.CurrentSignAuthSessions.TryRemove("autologin", out string clientNonce);
                var decryptedPassword = Common.Utils.DecryptStringAES(model.Password, clientNonce);

                await _elasticIdentityOptionsStore.GetAsync().ConfigureAwait(false);
                if (model.Password != model.ConfirmPassword)
                {
                    return new OkObjectResult(new AuthenticationError() { Error = AuthenticationErrorType.Change_password_error });
                }

                // Acts on the first account flagged IsAutologin.
                var user = _userManager.Users.FirstOrDefault(x => x.IsAutologin);
                // ChangePasswordAsync needs the current password, so the call succeeds only while
                // the account still has the default passed here; once it has been changed, later
                // calls fail and reach the generic error reply.
                var result = await _userManager.ChangePasswordAsync(user, "evritor", decryptedPassword).ConfigureAwait(false);

                // Failures are neither logged nor detailed; they end in the translated error
                // below.
                if (result.Succeeded)
                {
                    await _userManager.UpdateAsync(user).ConfigureAwait(false);
                    return new OkObjectResult(true);
                }
            }

            return new OkObjectResult(new { Error = _translations.Translate(TranslationKey.Change_password_error) });
        }
        
        [HttpPost]
        [AllowAnonymous]
        [Route("api/login/forgetPassword")]
        public async Task<IActionResult> ForgetPassword([FromBody] ForgotPasswordAccount userModel)
        {
            // Unknown, deleted and SMTP-disabled cases all get the same reset-email-sent reply as
            // a real send, so the answer does not show whether the address belongs to an account.
            var user = await _userManager.FindByEmailAsync(userModel?.Email).ConfigureAwait(false);
            if (user != null && !user.Deleted)
            {
                var config = await _elasticIdentityOptionsStore.GetAsync().ConfigureAwait(false);
                if (config.Smtp.Enable)
                {
                    // Once ForgetPasswordCount reaches 3, requests are answered without sending
                    // anything until ForgotPasswordPeriod minutes have passed since
                    // ForgetPasswordDate; e.g. period 30 and date 10:00, a request at 10:20 is
                    // ignored and one at 10:31 proceeds.
                    if (user.ForgetPasswordDate != null && user.ForgetPasswordCount >= 3 && DateTime.Now <= user.ForgetPasswordDate.Value.AddMinutes(config.ForgotPasswordPeriod))
                    {
                        // too many forget password request
                        return new OkObjectResult(new { Ok = _translations.Translate(TranslationKey.reset_email_sent) });
                    }
                    // Date and count are saved before the email is built, so the request counts
                    // toward the limit even if sending later throws.
                    user.ForgetPasswordDate = DateTime.Now;
                    user.ForgetPasswordCount = UpdatePasswordForgetCount(user, config);
                    await _userManager.UpdateAsync(user).ConfigureAwait(false);

                    var code = await _userManager.GeneratePasswordResetTokenAsync(user).ConfigureAwait(false);

                    // User name and token are URL-encoded because reset tokens can contain
                    // characters that are reserved in a query string.
                    var callbackUrl = $"{config.Smtp.CallbackAddress}/#/resetPassword?id={WebUtility.UrlEncode(user.UserName)}&code={WebUtility.UrlEncode(code)}";
                    var finalCallbackUrl = $"<a href = '{callbackUrl}'>{_translations.Translate(TranslationKey.here)}</a>";

                    // The template's #callbackUrl# placeholder is replaced by an HTML link whose
                    // text is the translated here.
                    await _emailSender.SendEmailAsync(userModel?.Email,
                        config.Emails.ResetPassword.Title,
                        config.Emails.ResetPassword.Message.Replace("#callbackUrl#", finalCallbackUrl)).ConfigureAwait(false);

                    await AddUserLog(user, ElasticUserHistoryType.PwdRequest, AuthenticationErrorType.NoError.ToString(), _translations.Translate(TranslationKey.Log_Request_pwd)).ConfigureAwait(false);
                }
            }
            return new OkObjectResult(new { Ok = _translations.Translate(TranslationKey.reset_email_sent) });
        }
        
        [HttpGet]
        [Route("api/login/userData")]
        public async Task<IActionResult> GetUserData(string key)
        {
            var user = await _httpContextAccessor.CurrentUser().ConfigureAwait(false);
            // Values are kept per user under a key the client chooses, through IUserProfile;
            // SetUserData below writes what this reads.
            return new OkObjectResult(_userProfile.GetUserData(user, key));
        }
        
        [HttpPost]
        [Route("api/login/userData")]
        public async Task<IActionResult> SetUserData([FromBody] UserDataModel data)
        {
            var user = await _httpContextAccessor.CurrentUser().ConfigureAwait(false);
            await _userProfile.SetUserData(user, data.Key, data.Data);
            return new OkObjectResult(true);
        }
        
        /// <summary>
        /// Returns 1 when ForgetPasswordDate is set and more than ForgotPasswordPeriod minutes old,
        /// starting a new count, and otherwise the previous count plus one; e.g. period 30 and date
        /// 10:00 give 1 at 10:45 and count plus one at 10:15.
        /// </summary>
        private int UpdatePasswordForgetCount(ReviewerUser user, ElasticIdentityOptions config)
        {
            return (user.ForgetPasswordDate != null && DateTime.Now > user.ForgetPasswordDate.Value.AddMinutes(config.ForgotPasswordPeriod))
                ? 1
                : user.ForgetPasswordCount + 1;
        }

        private async Task AddUserLog(ReviewerUser user, ElasticUserHistoryType type, string result, string description)
        {
            // Entries are flagged for the auditor add-on only when the licensed feature list
            // contains AuditorAddon; a null feature list counts as not licensed.
            var bAuditor = Brick.Features != null && Brick.Features.Any(x => x.Code == ReviewerFeatures.AuditorAddon);
            // The current HttpContext goes along with each entry, and the last argument is always
            // an empty string.
            await _syslogService.AddUserLog(user, _httpContextAccessor.HttpContext, type, result, description, bAuditor, "").ConfigureAwait(false);
        }
    }
}
