/*
 * Authenticates sign-in requests and turns each outcome into an AuthenticationResult. A user can
 * be checked against a directory through the security add-on, against the local identity store, or
 * matched by a certificate thumbprint. LoginAsync is the entry point. It handles the certificate
 * path, can decrypt the password with a one-time key taken from a shared map, and enforces the
 * single-session rule against web and OPC UA sessions. It then hands off to LoginAD or
 * LoginReviewer and maps their error codes, mostly into InvalidCredentials. A successful sign-in
 * issues a JWT, saves the last-login time, replaces the request principal and adds an entry to the
 * static session list. LoginFailed and UserIsLocked record failures, and LoginFailed can close
 * live sessions and send lockout emails.
 */
using AspNetCore.Identity.ElasticSearch;
using AspNetCore.Identity.ElasticSearch.Models;
using AspNetCore.Identity.ElasticSearch.Token;
using Evritor.Reviewer.Api.Controllers.Addons;
using Evritor.Reviewer.Api.Hosting.Email;
using Evritor.Reviewer.Api.Hosting.Sessions;
using Evritor.Reviewer.Common;
using Evritor.Reviewer.OpcUa.Interfaces;
using Evritor.Reviewer.Services;
using Evritor.Reviewer.Services.Enumerations;
using Evritor.Reviewer.Services.Hubs;
using Evritor.Reviewer.Services.Interfaces;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.Net.Http.Headers;
using NextGen.LicenseManager.Api.Services;
using System;
using System.Linq;
using System.Threading.Tasks;
using UAParser;
using ILicense = Evritor.Reviewer.Data.Interfaces.ILicense;

namespace Evritor.Reviewer.Api.Hosting.Authentication
{
    /// <summary>
    /// Holds no per-request state of its own: all data lives in the injected stores and services,
    /// in ReviewerWebHostBuilder's static session collections and in the current HttpContext.
    /// </summary>
    public class LoginService : ILoginService
    {
        private readonly UserManager<Data.ReviewerUser> _userManager;
        private readonly SignInManager<Data.ReviewerUser> _signInManager;
        private readonly IHttpContextAccessor _httpContextAccessor;
        private readonly IReviewerMailSender _emailSender;
        private readonly ILicense _licence;
        /// <summary>
        /// Identity options store. LoginAsync reads it on every call, and it is passed to
        /// TokenGenerator when a token is built.
        /// </summary>
        private readonly ElasticIdentityOptionsStore<Data.ReviewerUser, Data.ReviewerRole> _elasticIdentityOptionsStore;
        private readonly ISyslogService _syslogService;
        private readonly ElasticRoleGroupStore<Data.ReviewerUser, Data.ReviewerRole> _groupManager;
        /// <summary>
        /// Security add-on service. It supplies the add-on configuration and performs the directory
        /// password check and the mapping from a directory response to a local user.
        /// </summary>
        private readonly ISecurityAddonService _securityAddonService;
        private readonly ITranslations _translations;
        /// <summary>
        /// OPC UA service. It is queried only for its open sessions when the single-session rule
        /// applies.
        /// </summary>
        private readonly IOpcUaService _opcUaService;

        public LoginService(UserManager<Data.ReviewerUser> userManager, SignInManager<Data.ReviewerUser> signInManager,
            IHttpContextAccessor httpContextAccessor, ElasticIdentityOptionsStore<Data.ReviewerUser, Data.ReviewerRole> elasticIdentityOptionsStore,
            ISyslogService syslogService, ElasticRoleGroupStore<Data.ReviewerUser, Data.ReviewerRole> groupManager, ISecurityAddonService securityAddonService,
            IReviewerMailSender emailSender, ILicense licence, ITranslations translations, IOpcUaService opcUaService)
        {
            _userManager = userManager;
            _signInManager = signInManager;
            _httpContextAccessor = httpContextAccessor;
            _elasticIdentityOptionsStore = elasticIdentityOptionsStore;
            _syslogService = syslogService;
            _groupManager = groupManager;
            _securityAddonService = securityAddonService;
            _emailSender = emailSender;
            _licence = licence;
            _translations = translations;
            _opcUaService = opcUaService;
        }

        /// <summary>
        /// Directory sign-in. It runs only when the add-on config enables Active Directory with a
        /// valid configuration and the feature list contains the auditor add-on. Otherwise it
        /// returns UserNotFound without contacting anything. The add-on's password check runs
        /// first, and its response is then passed to the add-on's LoginAsync to obtain the local
        /// user record. The local retired, deleted and locked flags are checked before the
        /// directory response decides the result.
        /// </summary>
        public async Task<AuthenticationResult> LoginAD(LoginInfo model, Controllers.Addons.SecurityAddonConfig securityAddonConfig, bool updateRefreshToken,
            ElasticUserHistoryType elasticUserHistoryType, LoginType loginType, string signatureDescription)
        {
            Data.ReviewerUser user = null;
            // Both flags must hold. Enabling Active Directory with an invalid configuration skips
            // the directory entirely.
            bool conditionToAuthenticate = securityAddonConfig.ActiveDirectoryConfig.Enable && securityAddonConfig.ActiveDirectoryConfig.ConfigIsValid;
            bool portableFeature = Brick.Features != null && Brick.Features.Any(x => x.Code == ReviewerFeatures.AuditorAddon);
            if (portableFeature && conditionToAuthenticate)
            {
                // The raw response is kept because it is both the input to the user mapping and,
                // on most outcomes, the value this method returns.
                var adAuthenticationResponse = await _securityAddonService.CheckPasswordSignInAsync(model.Login, model.Password, false).ConfigureAwait(false);
                try
                {
                    user = await _securityAddonService.LoginAsync(model, adAuthenticationResponse).ConfigureAwait(false);
                }
                catch (ExternalLoginException ex)
                {
                    // A mapping failure becomes CreateUserFailed carrying the exception text. The
                    // audit entry is written with user still null, because the assignment never
                    // completed.
                    var error = new AuthenticationError
                    {
                        Error = AuthenticationErrorType.CreateUserFailed,
                        ErrorMessage = ex.Message
                    };
                    await AddUserLog(user, elasticUserHistoryType, AuthenticationErrorType.UserNotFound.ToString(), _translations.Translate(TranslationKey.UserCouldNotBeCreatedOrUpdatedWith, "none")).ConfigureAwait(false);
                    return new AuthenticationResult
                    {
                        AuthenticationError = error,
                        User = user
                    };
                }
                catch { }

                // A null user can come from the add-on returning nothing or from any other
                // exception swallowed by the bare catch. Either case is reported as UserNotFound
                // with no audit entry.
                if (user == null)
                {
                    return new AuthenticationResult
                    {
                        AuthenticationError = new AuthenticationError { Error = AuthenticationErrorType.UserNotFound }
                    };
                }

                if (user.Retired)
                {
                    var error = new AuthenticationError { Error = AuthenticationErrorType.UserRetired };
                    await AddUserLog(user, elasticUserHistoryType, AuthenticationErrorType.UserNotFound.ToString(), _translations.Translate(TranslationKey.UserRetiredLogin, "none").Replace("%UserName%", user.UserName)).ConfigureAwait(false);
                    return new AuthenticationResult
                    {
                        AuthenticationError = error,
                        User = user
                    };
                }

                if (user.Deleted)
                {
                    var error = new AuthenticationError { Error = AuthenticationErrorType.UserDeleted };
                    await AddUserLog(user, elasticUserHistoryType, AuthenticationErrorType.UserNotFound.ToString(), _translations.Translate(TranslationKey.UserDeletedLogin, "none")).ConfigureAwait(false);
                    return new AuthenticationResult
                    {
                        AuthenticationError = error,
                        User = user
                    };
                }

                // A locked directory user is returned without an audit entry here; LoginAsync
                // writes the lock entry when it sees IsLocked.
                if (user.IsLocked)
                {
                    var error = new AuthenticationError { Error = AuthenticationErrorType.IsLocked };
                    return new AuthenticationResult
                    {
                        AuthenticationError = error,
                        User = user
                    };
                }


                // On this path the failed-attempt count is read before GenerateUserLog resets it
                // to zero. That way the token reports the count as it stood before this sign-in.
                if (adAuthenticationResponse.AuthenticationError.Error == AuthenticationErrorType.UnknownError)
                {
                    int lastFailedAttempts = user.AccessFailedCount;


                    var token = await GenerateToken(user, updateRefreshToken).ConfigureAwait(false);
                    token.LastFailedAttempts = lastFailedAttempts;
                    await GenerateUserLog(user, updateRefreshToken, lastFailedAttempts, loginType, elasticUserHistoryType, signatureDescription).ConfigureAwait(false);

                    return new AuthenticationResult
                    {
                        AuthenticationError = new AuthenticationError { Error = AuthenticationErrorType.NoError },
                        User = user,
                        Token = token
                    };
                }

                if (user != null)
                {
                    // User is never null at this point because of the earlier check. The local
                    // record is attached so LoginAsync can log against it and register a session.
                    adAuthenticationResponse.User = user;
                }

                return adAuthenticationResponse;
            }

            // Reached when the add-on or feature conditions are not met, so LoginAsync reports the
            // attempt as invalid credentials.
            return new AuthenticationResult
            {
                AuthenticationError = new AuthenticationError { Error = AuthenticationErrorType.UserNotFound }
            };
        }

        /// <summary>
        /// Success bookkeeping for the directory and certificate paths. It clears
        /// AccessFailedCount, stamps LastLogin and saves the user, then swaps the request principal
        /// and writes an audit entry chosen by loginType. Signature and Authorization entries are
        /// written only when signatureDescription is non-null. For example, Signature with "Batch
        /// release" logs the translated prefix followed by ": Batch release". An empty description
        /// still produces the prefix and ": ".
        /// </summary>
        private async Task GenerateUserLog(Data.ReviewerUser user, bool updateRefreshToken, int lastFailedAttempts, LoginType loginType, ElasticUserHistoryType elasticUserHistoryType, string signatureDescription)
        {
            user.AccessFailedCount = 0;
            user.LastLogin = DateTime.Now;
            await _userManager.UpdateAsync(user).ConfigureAwait(false);

            // There is no HttpContext when the call does not come from an HTTP request. In that
            // case the user is saved but no principal is set.
            if (_httpContextAccessor.HttpContext != null)
            {
                _httpContextAccessor.HttpContext.User = await _signInManager.CreateUserPrincipalAsync(user).ConfigureAwait(false);
            }
            if (loginType == LoginType.StandardLogin)
            {
                await AddUserLog(user, elasticUserHistoryType, AuthenticationErrorType.NoError.ToString(), _translations.Translate(TranslationKey.UserSuccessfulyLogged, "none")).ConfigureAwait(false);
            }
            else if (signatureDescription != null)
            {
                if (loginType == LoginType.Signature)
                {
                    await AddUserLog(user, elasticUserHistoryType, AuthenticationErrorType.NoError.ToString(), _translations.Translate(TranslationKey.USR_AplicadaAssinatura, "none") + ": " + signatureDescription).ConfigureAwait(false);
                }
                if (loginType == LoginType.Authorization)
                {
                    await AddUserLog(user, elasticUserHistoryType, AuthenticationErrorType.NoError.ToString(), _translations.Translate(TranslationKey.USR_AplicadaAutorização, "none") + ": " + signatureDescription).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Local-store sign-in. It looks the user up by email or by name depending on
        /// SignIn.LoginIsEmail. The checks then run in this order: not found, retired, deleted,
        /// external account, lock (with expiry), password, email confirmation, and finally success.
        /// Each early exit returns the user so the caller can log or count the failure against it,
        /// except the not-found case, where the user is null.
        /// </summary>
        public async Task<AuthenticationResult> LoginReviewer(LoginInfo model, ElasticIdentityOptions config, SecurityAddonConfig securityAddonConfig,
            bool updateRefreshToken, ElasticUserHistoryType elasticUserHistoryType, LoginType loginType, string signatureDescription)
        {
            Data.ReviewerUser user;
            if (config.SignIn.LoginIsEmail)
            {
                user = await _userManager.FindByEmailAsync(model.Login).ConfigureAwait(false);
            }
            else
            {
                user = await _userManager.FindByNameAsync(model.Login).ConfigureAwait(false);
            }

            if (user == null)
            {
                // Blocks the calling thread for 130 ms before answering. The not-found outcome
                // writes no audit entry because there is no user to attach it to.
                System.Threading.Thread.Sleep(130);

                return new AuthenticationResult
                {
                    AuthenticationError = new AuthenticationError { Error = AuthenticationErrorType.UserNotFound },
                    User = user
                };
            }

            if (user.Retired)
            {


                await AddUserLog(user, elasticUserHistoryType, AuthenticationErrorType.UserRetired.ToString(), _translations.Translate(TranslationKey.UserRetiredLogin, "none").Replace("%UserName%", user.UserName)).ConfigureAwait(false);

                return new AuthenticationResult
                {
                    AuthenticationError = new AuthenticationError { Error = AuthenticationErrorType.UserRetired },
                    User = user
                };
            }
            if (user.Deleted)
            {
                await AddUserLog(user, elasticUserHistoryType, AuthenticationErrorType.UserDeleted.ToString(), _translations.Translate(TranslationKey.UserDeletedLogin, "none")).ConfigureAwait(false);

                return new AuthenticationResult
                {
                    AuthenticationError = new AuthenticationError { Error = AuthenticationErrorType.UserDeleted },
                    User = user
                };
            }
            // Accounts flagged IsExternalLogin are refused on the local path and reported as
            // CreateUserFailed, with no audit entry.
            if (user.IsExternalLogin)
            {
                return new AuthenticationResult
                {
                    AuthenticationError = new AuthenticationError { Error = AuthenticationErrorType.CreateUserFailed },
                    User = user
                };
            }

            if (user.IsLocked)
            {

                // An expired lock is cleared on the in-memory user, and the password check then
                // proceeds. These changes reach the store only through a later update, such as the
                // one after a successful sign-in. If IsLocked is set but LockoutEndDate is null,
                // the lifted comparison is false, so the user stays locked.
                if (DateTime.Now > user.LockoutEndDate)
                {
                    user.LockoutEndDate = null;
                    user.IsLocked = false;
                    user.AccessFailedCount = 0;
                }
                else
                {
                    var error = new AuthenticationError { Error = AuthenticationErrorType.IsLocked };
                    await AddUserLog(user, elasticUserHistoryType, AuthenticationErrorType.UserNotFound.ToString(), _translations.Translate(TranslationKey.UserLockedWait, "none")).ConfigureAwait(false);
                    return new AuthenticationResult
                    {
                        AuthenticationError = error,
                        User = user
                    };
                }

            }

            // Captured before the password check so the issued token reports the count from before
            // this attempt.
            int lastFailedAttempts = user.AccessFailedCount;
            // lockoutOnFailure is false, so a wrong password does not increment the failure
            // counter here. LoginAsync counts it afterwards through LoginFailed.
            var result = await _signInManager.CheckPasswordSignInAsync(user, model.Password, false).ConfigureAwait(false);

            if (result.IsLockedOut)
            {
                var error = new AuthenticationError { Error = AuthenticationErrorType.IsLocked };
                await AddUserLog(user, elasticUserHistoryType, AuthenticationErrorType.UserNotFound.ToString(), _translations.Translate(TranslationKey.UserLockedWait, "none")).ConfigureAwait(false);
                return new AuthenticationResult
                {
                    AuthenticationError = error,
                    User = user
                };
            }

            // An account the sign-in manager refuses is reported as UserNotFound, and the audit
            // entry says the user is not registered.
            if (result.IsNotAllowed)
            {
                var error = new AuthenticationError { Error = AuthenticationErrorType.UserNotFound };
                await AddUserLog(user, elasticUserHistoryType, AuthenticationErrorType.UserNotFound.ToString(), _translations.Translate(TranslationKey.UserNotRegisteredSysAdmin, "none")).ConfigureAwait(false);
                return new AuthenticationResult
                {
                    AuthenticationError = error,
                    User = user
                };
            }


            // IsValidConfirmedEmail is true when the user has a non-empty email that is not
            // confirmed. This branch therefore blocks such users when SMTP is enabled and
            // confirmation is required, except super admins. It runs before Succeeded is tested,
            // so it applies whatever the password result was.
            if (config.Smtp.Enable && config.SignIn.RequireConfirmedEmail && IsValidConfirmedEmail(user) && !user.IsSuperAdmin)
            {
                var error = new AuthenticationError { Error = AuthenticationErrorType.Unconfirmed };
                await AddUserLog(user, elasticUserHistoryType, AuthenticationErrorType.Unconfirmed.ToString(), _translations.Translate(TranslationKey.UserEmailUnconfirmed, "none")).ConfigureAwait(false);
                return new AuthenticationResult
                {
                    AuthenticationError = error,
                    User = user
                };
            }


            if (result.Succeeded)
            {
                var error = new AuthenticationError { Error = AuthenticationErrorType.NoError };

                var token = await GenerateToken(user, updateRefreshToken).ConfigureAwait(false);
                token.LastFailedAttempts = lastFailedAttempts;
                // An expired password is only logged here. The sign-in still succeeds with a token
                // whose ChangePassword flag tells the client.
                if (token.ChangePassword)
                {
                    await AddUserLog(user, elasticUserHistoryType, AuthenticationErrorType.UserPasswordExpired.ToString(), _translations.Translate(TranslationKey.UserPasswordExpired, "none")).ConfigureAwait(false);

                }

                if (loginType == LoginType.StandardLogin)
                {
                    await AddUserLog(user, elasticUserHistoryType, AuthenticationErrorType.NoError.ToString(), _translations.Translate(TranslationKey.UserSuccessfulyLogged, "none")).ConfigureAwait(false);
                }
                else if (signatureDescription != null)
                {
                    if (loginType == LoginType.Signature)
                    {
                        await AddUserLog(user, elasticUserHistoryType, AuthenticationErrorType.NoError.ToString(), _translations.Translate(TranslationKey.USR_AplicadaAssinatura, "none") + ": " + signatureDescription).ConfigureAwait(false);
                    }
                    if (loginType == LoginType.Authorization)
                    {
                        await AddUserLog(user, elasticUserHistoryType, AuthenticationErrorType.NoError.ToString(), _translations.Translate(TranslationKey.USR_AplicadaAutorização, "none") + ": " + signatureDescription).ConfigureAwait(false);
                    }

                }

                // Unlike GenerateUserLog, this path does not reset AccessFailedCount itself. It
                // only stamps and saves LastLogin.
                user.LastLogin = DateTime.Now;
                await _userManager.UpdateAsync(user).ConfigureAwait(false);

                if (_httpContextAccessor.HttpContext != null)
                {
                    _httpContextAccessor.HttpContext.User = await _signInManager.CreateUserPrincipalAsync(user).ConfigureAwait(false);
                }
                return new AuthenticationResult
                {
                    AuthenticationError = error,
                    User = user,
                    Token = token
                };
            }

            // Only a wrong password for an existing, allowed user reaches this point, so the
            // returned user is never null. LoginAsync relies on this when it calls LoginFailed.
            return new AuthenticationResult
            {
                AuthenticationError = new AuthenticationError { Error = AuthenticationErrorType.InvalidCredentials },
                User = user
            };
        }

        /// <summary>
        /// Entry point for interactive sign-in. After the certificate shortcut and the
        /// single-session check, the LDAP provider key routes to LoginAD and anything else to
        /// LoginReviewer. Most specific failure reasons go to the audit log, while the caller
        /// receives InvalidCredentials. A session is registered unless DontAddUserSession is set.
        /// </summary>
        public async Task<AuthenticationResult> LoginAsync(LoginInfo model)
        {
            if (model == null)
            {
                throw new ArgumentNullException("Argument missing");
            }

            // Certificate sign-in. Login carries the thumbprint, and the first user whose
            // Thumbprint equals it is used.
            if (model.ProviderKey == "X509")
            {
                var x509User = _userManager.Users.FirstOrDefault(x => x.Thumbprint == model.Login);

                if (x509User == null)
                {
                    // There is no matching user, so the audit entry is written with a null user.
                    await AddUserLog(null, ElasticUserHistoryType.Login, AuthenticationErrorType.InvalidCredentials.ToString(), _translations.Translate(TranslationKey.UserNotRegisteredSysAdmin, "none"));

                    return new AuthenticationResult
                    {
                        AuthenticationError = new AuthenticationError { Error = AuthenticationErrorType.InvalidCredentials },
                    };
                }

                int lastFailedAttempts = x509User.AccessFailedCount;

                var token = await GenerateToken(x509User, true).ConfigureAwait(false);
                token.LastFailedAttempts = lastFailedAttempts;
                // "x509 certificate" is passed as the description, but StandardLogin entries do
                // not use it.
                await GenerateUserLog(x509User, true, lastFailedAttempts, LoginType.StandardLogin, ElasticUserHistoryType.Login, "x509 certificate").ConfigureAwait(false);

                if (!model.DontAddUserSession)
                {
                    await AddUserSession(x509User, token).ConfigureAwait(false);
                }

                return new AuthenticationResult
                {
                    AuthenticationError = new AuthenticationError { Error = AuthenticationErrorType.NoError },
                    User = x509User,
                    Token = token
                };
            }

            var uuid = String.Empty;

            // TryRemove consumes the key stored under model.Uuid, so each key can decrypt at most
            // one password. When no entry exists, uuid is left null and the password is used as
            // sent.
            ReviewerWebHostBuilder.CurrentSignAuthSessions.TryRemove(model.Uuid, out uuid);
            if (!String.IsNullOrEmpty(uuid))
            {
                var decryptedPassword = Utils.DecryptStringAES(model.Password, uuid);
                model.Password = decryptedPassword;
            }

            // Both configurations are read fresh on each call, so changes take effect on the next
            // sign-in.
            var config = await _elasticIdentityOptionsStore.GetAsync().ConfigureAwait(false);
            var securityAddonConfig = await _securityAddonService.GetConfigAsync().ConfigureAwait(false);

            // The single-session rule applies only when multiple sessions are disallowed, and
            // never to the login "Reviewer Client Service".
            if (!config.AllowMultipleUserSessions && model.Login != "Reviewer Client Service")
            {
                var loginName = model.Login;
                if (model.ProviderKey == "LDAP")
                {
                    // LDAP sessions are matched on DisplayName and Login joined by a backslash.
                    // For example, "CORP" and "jdoe" give "CORP\jdoe", which is compared
                    // case-insensitively.
                    loginName = model.DisplayName + "\\" + model.Login;
                }
                // Only the web-session match sets SessionExists. The OPC UA match below returns
                // the same error without that flag.
                if (ReviewerWebHostBuilder.Sessions.Any(x => x.UserName.ToLower() == loginName.ToLower()))
                {

                    await AddUserLog(null, ElasticUserHistoryType.Login, AuthenticationErrorType.MultipleUserSessionSignInNotAllowed.ToString(), _translations.Translate(TranslationKey.UserAlreadyLoggedIn, "none"));
                    return new AuthenticationResult
                    {
                        AuthenticationError = new AuthenticationError { Error = AuthenticationErrorType.InvalidCredentials, SessionExists = true }
                    };
                }

                var opcSessions = _opcUaService.GetSessions();
                // OPC UA sessions with an empty identity name are skipped, so anonymous sessions
                // never block a sign-in.
                if (opcSessions != null && opcSessions.Any(x => !String.IsNullOrEmpty(x.Identity.UserName) && (x.Identity.UserName.ToLower() == loginName.ToLower())))
                {
                    await AddUserLog(null, ElasticUserHistoryType.Login, AuthenticationErrorType.MultipleUserSessionSignInNotAllowed.ToString(), _translations.Translate(TranslationKey.UserAlreadyLoggedIn, "none"));
                    return new AuthenticationResult
                    {
                        AuthenticationError = new AuthenticationError { Error = AuthenticationErrorType.InvalidCredentials }
                    };
                }
            }
            Data.ReviewerUser user = null;

            if (model?.ProviderKey == "LDAP")
            {
                // The refresh token is updated and no signature description is passed for a
                // standard directory sign-in.
                var adResponse = await LoginAD(model, securityAddonConfig, true, ElasticUserHistoryType.Login, LoginType.StandardLogin, string.Empty).ConfigureAwait(false);
                user = adResponse.User;
                var authenticationError = adResponse.AuthenticationError;
                // From here every non-success code is turned into InvalidCredentials for the
                // caller. The branches differ only in the audit entry they write and, for
                // InvalidCredentials, in counting the failure.
                if (authenticationError.Error == AuthenticationErrorType.UserNotFound)
                {
                    return new AuthenticationResult
                    {
                        AuthenticationError = new AuthenticationError { Error = AuthenticationErrorType.InvalidCredentials }
                    };
                }
                if (authenticationError.Error == AuthenticationErrorType.InvalidCredentials)
                {
                    var result = new AuthenticationResult();
                    // The directory rejected the password, so the attempt is counted against the
                    // mapped local user and may lock it.
                    result.AuthenticationError = await LoginFailed(user, config, ElasticUserHistoryType.Login).ConfigureAwait(false);
                    return result;
                }
                if (authenticationError.Error == AuthenticationErrorType.IsLocked)
                {
                    await AddUserLog(user, ElasticUserHistoryType.Login, AuthenticationErrorType.UserDisabled.ToString(), _translations.Translate(TranslationKey.UserLockedWait, "none"));
                    return new AuthenticationResult
                    {
                        AuthenticationError = new AuthenticationError { Error = AuthenticationErrorType.InvalidCredentials }
                    };
                }
                if (authenticationError.Error == AuthenticationErrorType.UserDisabled)
                {
                    await AddUserLog(user, ElasticUserHistoryType.Login, AuthenticationErrorType.UserDeleted.ToString(), _translations.Translate(TranslationKey.UserDeletedLogin, "none"));
                    return new AuthenticationResult
                    {
                        AuthenticationError = new AuthenticationError { Error = AuthenticationErrorType.InvalidCredentials }
                    };
                }
                if (authenticationError.Error == AuthenticationErrorType.UserAccountExpired)
                {
                    await AddUserLog(user, ElasticUserHistoryType.Login, AuthenticationErrorType.UserAccountExpired.ToString(), _translations.Translate(TranslationKey.UserAccountExpired, "none"));
                    return new AuthenticationResult
                    {
                        AuthenticationError = new AuthenticationError { Error = AuthenticationErrorType.InvalidCredentials }
                    };
                }
                if (authenticationError.Error == AuthenticationErrorType.PasswordExpired)
                {
                    await AddUserLog(user, ElasticUserHistoryType.Login, AuthenticationErrorType.PasswordExpired.ToString(), _translations.Translate(TranslationKey.UserPasswordExpired, "none"));
                    return new AuthenticationResult
                    {
                        AuthenticationError = new AuthenticationError { Error = AuthenticationErrorType.InvalidCredentials }
                    };
                }
                // Any remaining failure, such as CreateUserFailed, UserRetired or UserDeleted from
                // LoginAD, returns without another entry here, because LoginAD already logged
                // those it handles.
                if (authenticationError.Error != AuthenticationErrorType.NoError)
                {
                    return new AuthenticationResult
                    {
                        AuthenticationError = new AuthenticationError { Error = AuthenticationErrorType.InvalidCredentials }
                    };
                }

                // The session is registered with the token LoginAD issued, which the
                // single-session rule later finds by user name.
                if (!model.DontAddUserSession)
                {
                    await AddUserSession(user, adResponse.Token);
                }

                return adResponse;
            }
            else
            {
                // Local-store path, with the same refresh and description arguments as the
                // directory path.
                var adResponse = await LoginReviewer(model, config, securityAddonConfig, true, ElasticUserHistoryType.Login, LoginType.StandardLogin, string.Empty).ConfigureAwait(false);
                user = adResponse.User;

                // Wrong password: LoginFailed increments the failure count, may lock the account
                // and returns InvalidCredentials.
                if (adResponse.AuthenticationError.Error == AuthenticationErrorType.InvalidCredentials)
                {
                    var result = new AuthenticationResult();
                    result.AuthenticationError = await LoginFailed(user, config, ElasticUserHistoryType.Login).ConfigureAwait(false);
                    return result;
                }
                // The account is still locked, so UserIsLocked logs when the lock ends and the
                // caller gets InvalidCredentials.
                if (adResponse.AuthenticationError.Error == AuthenticationErrorType.IsLocked)
                {
                    var result = new AuthenticationResult();
                    result.AuthenticationError = await UserIsLocked(user, config, ElasticUserHistoryType.Login).ConfigureAwait(false);
                    return result;
                }
                // Retired, deleted, external, not-allowed, unconfirmed and not-found outcomes all
                // reach the caller as InvalidCredentials.
                if (adResponse.AuthenticationError.Error != AuthenticationErrorType.NoError)
                {
                    return new AuthenticationResult
                    {
                        AuthenticationError = new AuthenticationError { Error = AuthenticationErrorType.InvalidCredentials }
                    };
                }

                if (!model.DontAddUserSession)
                {
                    await AddUserSession(user, adResponse.Token);
                }

                return adResponse;
            }
        }

        /// <summary>
        /// Only writes a logout audit entry; it does not touch the session list. An unknown user
        /// name is logged with a null user.
        /// </summary>
        public async Task Logout(string userName)
        {
            await AddUserLog(await _userManager.FindByNameAsync(userName), ElasticUserHistoryType.Logout, "Ok", _translations.Translate(TranslationKey.UserSuccessfulyLoggedOff, "none")).ConfigureAwait(false);
        }

        /// <summary>
        /// Registers a web session in the shared static list that the single-session check and
        /// LoginFailed use. Users flagged IsAutologin are never added, and nothing is added outside
        /// an HTTP request.
        /// </summary>
        private async Task AddUserSession(Data.ReviewerUser user, JwtToken<Data.ReviewerUser> token)
        {
            if (!user.IsAutologin)
            {
                var userAgentInfo = string.Empty;
                if (_httpContextAccessor.HttpContext != null)
                {
                    if (_httpContextAccessor.HttpContext.Request.Headers.ContainsKey(HeaderNames.UserAgent))
                    {
                        var uaa = _httpContextAccessor.HttpContext.Request.Headers[HeaderNames.UserAgent];
                        var uaParser = Parser.GetDefault();
                        var cInfo = uaParser.Parse(uaa);
                        // The UAParser result is reduced to family and version, for example
                        // "Chrome 120.0". The value stays empty when the header is absent.
                        userAgentInfo = $"{cInfo.UA.Family} {cInfo.UA.Major}.{cInfo.UA.Minor}";
                    }
                    ReviewerWebHostBuilder.Sessions.Add(new UserSession() { UserName = user.UserName, LastActionAt = DateTime.Now, StartedAt = DateTime.Now, Token = token, UserAgent = userAgentInfo, IpFrom = _httpContextAccessor.HttpContext.Connection.RemoteIpAddress.ToString() });
                }
            }
        }

        /// <summary>
        /// Records a failed password attempt. The lock state is captured first, so a lock caused by
        /// this attempt can be told apart from one that already existed. External, retired and
        /// deleted users are not counted. Whatever the path, the caller always gets
        /// InvalidCredentials.
        /// </summary>
        public async Task<AuthenticationError> LoginFailed(Data.ReviewerUser user, ElasticIdentityOptions config, ElasticUserHistoryType elasticUserHistoryType)
        {
            bool userWasAlreadylocked = user.IsLocked;
            if (!user.IsExternalLogin && !user.Retired && !user.Deleted)
            {
                // The identity manager increments the failure count and, once the configured
                // maximum is reached, locks the account. That is what the IsLocked check below
                // observes.
                await _userManager.AccessFailedAsync(user).ConfigureAwait(false);
            }

            if (user.IsLocked)
            {
                // %1 becomes "system" and %2 the current local time in the message shown to the
                // user's open clients.
                var msg = _translations.Translate(TranslationKey.UserKickedOffDueToLock, "none").Replace("%1", "system").Replace("%2", DateTime.Now.ToString());
                await AlerterHub.CloseSession(user.UserName, "system", msg);
                // Every web session with this exact user name is dropped, including sessions on
                // other clients.
                ReviewerWebHostBuilder.Sessions.RemoveAll(x => x.UserName == user.UserName);
                if (config.Lockout.DefaultLockoutInMinute > 0 && !user.IsExternalLogin)
                {
                    // %m% is the lockout length and %a% the attempt limit. For example, 15 and 5
                    // produce a message about a 15-minute lock after 5 attempts.
                    await AddUserLog(user, elasticUserHistoryType, AuthenticationErrorType.IsLocked.ToString(), _translations.Translate(TranslationKey.UserHasBeenLocked, "none").Replace("%m%", config.Lockout.DefaultLockoutInMinute.ToString()).Replace("%a%", config.Lockout.MaxFailedAccessAttempts.ToString())).ConfigureAwait(false);
                }
                else
                {
                    await AddUserLog(user, elasticUserHistoryType, AuthenticationErrorType.IsLocked.ToString(), _translations.Translate(TranslationKey.UserLockedWait, "none")).ConfigureAwait(false);
                }
                // Emails go out only when this attempt caused the lock, the lockout length is zero
                // and SMTP is enabled. The locked user is notified, and so is every user with an
                // email in a group named "Admin".
                if (!userWasAlreadylocked && config.Lockout.DefaultLockoutInMinute == 0 && config.Smtp.Enable)
                {
                    if (user.Email != null && !string.IsNullOrEmpty(user.Email.Value))
                    {
                        _emailSender.SendEmailAsync(user.Email.Value, _translations.Translate(TranslationKey.UserLockedWait, "none"),
                                                _translations.Translate(TranslationKey.UserLockedLockoutDisabled, "none").Replace("%u%", user.UserName));
                    }
                    var users = _userManager.Users.Where(x => x.Email != null && !string.IsNullOrEmpty(x.Email.Value) && x.Groups != null && x.Groups.Any(y => y.Name == "Admin"));
                    foreach (var admin in users)
                    {
                        _emailSender.SendEmailAsync(admin.Email.Value, _translations.Translate(TranslationKey.UserLockedWait, "none"),
                        _translations.Translate(TranslationKey.UserLockedLockoutDisabledAdmin, "none").Replace("%u%", user.UserName));
                    }
                }
            }
            else
            {
                // The account is not locked yet, so only the failed attempt is logged.
                await AddUserLog(user, elasticUserHistoryType, AuthenticationErrorType.UserNotFound.ToString(), _translations.Translate(TranslationKey.UserIsLockedOutAttemptsSignIn, "none")).ConfigureAwait(false);
            }

            return new AuthenticationError { Error = AuthenticationErrorType.InvalidCredentials };
        }

        /// <summary>
        /// Logs a sign-in refused because of a lock. When a lock end is stored, the message
        /// includes its date and time; otherwise a generic wait message is used. The result is
        /// always InvalidCredentials.
        /// </summary>
        public async Task<AuthenticationError> UserIsLocked(Data.ReviewerUser user, ElasticIdentityOptions config, ElasticUserHistoryType elasticUserHistoryType)
        {
            if (user.LockoutEndDate.HasValue)
            {
                await AddUserLog(user, elasticUserHistoryType, AuthenticationErrorType.IsLocked.ToString(), _translations.Translate(TranslationKey.UserIsLockedOutUntil, "none").Replace("%d%", user.LockoutEndDate.Value.DateTime.ToShortDateString()).Replace("%t%", user.LockoutEndDate.Value.DateTime.ToShortTimeString())).ConfigureAwait(false);
            }
            else
            {
                await AddUserLog(user, ElasticUserHistoryType.Login, AuthenticationErrorType.IsLocked.ToString(), _translations.Translate(TranslationKey.UserLockedWait, "none")).ConfigureAwait(false);
            }

            return new AuthenticationError { Error = AuthenticationErrorType.InvalidCredentials };
        }

        /// <summary>
        /// Delegates to TokenGenerator. The refreshToken flag decides whether a refresh token is
        /// updated along with the access token.
        /// </summary>
        private async Task<JwtToken<Data.ReviewerUser>> GenerateToken(Data.ReviewerUser user, bool refreshToken)
        {
            return await TokenGenerator.GenerateToken(user, _elasticIdentityOptionsStore, _userManager, refreshToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Single route for every audit entry in this class. It passes the current HttpContext,
        /// which may be null, and the same auditor add-on feature flag LoginAD checks.
        /// </summary>
        private async Task AddUserLog(Data.ReviewerUser user, ElasticUserHistoryType type, string result, string description)
        {
            var portable = Brick.Features != null && Brick.Features.Any(x => x.Code == ReviewerFeatures.AuditorAddon);
            await _syslogService.AddUserLog(user, _httpContextAccessor.HttpContext, type, result, description, portable, "").ConfigureAwait(false);
        }

        /// <summary>
        /// True only for a user with a non-empty email address that is not yet confirmed. Null
        /// users and users without an email give false.
        /// </summary>
        private bool IsValidConfirmedEmail(ElasticUser user)
        {
            return user != null && user.Email != null && !string.IsNullOrEmpty(user.Email.Value) && !user.Email.Confirmed;
        }

        /// <summary>
        /// Selects which success entry is written. Signature and Authorization entries need a
        /// non-null description.
        /// </summary>
        public enum LoginType
        {
            StandardLogin = 0,
            Signature = 1,
            Authorization = 2
        }
    }
}
