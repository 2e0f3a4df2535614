/*
 * Enforces configurable signing and authorisation rules around MVC actions and records each
 * outcome in an audit log. When the licence feature list holds the auditor add-on,
 * OnActionExecutionAsync hands over to ExecuteAsync; otherwise the action just runs. ExecuteAsync
 * reads the SignatureValidation model from the last action argument and looks up whether the
 * policy needs a signature, an authorisation or an email. It checks signers, roles and the signed
 * payload before the action is invoked. Afterwards it builds an audit description from the result,
 * revision numbers and signature details, writes it through the syslog service and may send
 * notification emails without waiting for them.
 */
using AspNetCore.Identity.ElasticSearch;
using AspNetCore.Identity.ElasticSearch.Models;
using Evritor.Reviewer.Api.Hosting.Email;
using Evritor.Reviewer.Api.Models;
using Evritor.Reviewer.Api.Models.Validation;
using Evritor.Reviewer.Common;
using Evritor.Reviewer.Common.Signature;
using Evritor.Reviewer.Data;
using Evritor.Reviewer.Services.Enumerations;
using Evritor.Reviewer.Services.Interfaces;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NextGen.LicenseManager.Api.Services;
using Brick = NextGen.LicenseManager.Api.Services.Brick;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Claims;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace Evritor.Reviewer.Api.Controllers.Addons
{
    /// <summary>
    /// Each instance carries the policy name, the audit type, a fallback audit message and two
    /// revision flags that steer ExecuteAsync.
    /// </summary>
    public class MustFeatureAttribute : ActionFilterAttribute, IAsyncActionFilter
    {
        /// <summary>
        /// Used both to pick the SignAuthConfig entry, ignoring case, and as the role name the
        /// acting user must hold when signing or authorisation is required.
        /// </summary>
        private readonly string _policy;
        private readonly ElasticUserHistoryType _auditType;
        /// <summary>
        /// Fallback text for the audit header when the signature carries no Description of its own.
        /// </summary>
        private readonly string _auditlogMessage;
        /// <summary>
        /// When set, a successful action increments the security revision and its number is
        /// prefixed to the audit text; the next flag does the same for the configuration revision.
        /// </summary>
        private readonly bool _changeSecurityRevision;
        private readonly bool _changeConfigurationRevision;

        /// <summary>
        /// The controllers name the audit type and message as type and description, and some pass
        /// isForceQuestionKey or override_allowed instead of the two revision flags.
        /// </summary>
        public MustFeatureAttribute(string policy, ElasticUserHistoryType type, string description, bool changeSecurityRevision = false, bool changeConfigurationRevision = false, bool isForceQuestionKey = false, bool override_allowed = false)
        {
            _policy = policy;
            _auditlogMessage = description;
            _changeSecurityRevision = changeSecurityRevision;
            _changeConfigurationRevision = changeConfigurationRevision;
            _auditType = type;
        }
        public override async Task OnActionExecutionAsync(ActionExecutingContext actionContext, ActionExecutionDelegate next)
        {
            if (actionContext != null && actionContext.HttpContext != null)
            {
                // The whole sign, check and audit flow runs only when the auditor add-on code
                // appears in Brick.Features, so without that licence the action runs with no
                // checks and no audit entry.
                if (NextGen.LicenseManager.Api.Services.Brick.Features.Any(x => x.Code == ReviewerFeatures.AuditorAddon))
                {
                    await ExecuteAsync(actionContext, next).ConfigureAwait(false);
                }
                else
                {
                    await next.Invoke().ConfigureAwait(false);

                }
            }


        }

        private async Task ExecuteAsync(ActionExecutingContext actionContext, ActionExecutionDelegate next)
        {
            // These defaults mean no signing, no authorisation and no email unless a
            // SignAuthConfig entry for the policy says otherwise, and signedBy and authBy stay
            // null when those steps are not required.
            bool mustSign = false;
            bool mustAuth = false;
            bool sendEmail = false;
            string payloadInAudit = string.Empty;
            string payloadDiffInAudit = string.Empty;
            ReviewerUser signedBy = null;
            ReviewerUser authBy = null;

            // When no syslog service is registered, the action still runs but no audit entry is
            // written.
            ISyslogService _syslogService = actionContext.HttpContext.RequestServices.GetService(typeof(ISyslogService)) as ISyslogService;
            // Get the last argument of the action call .i.e. the model which should contain the signature and confirm the signature has been provided
            var model = actionContext.ActionArguments.LastOrDefault().Value;
            // Only actions whose last argument implements SignatureValidation are supported; any
            // other action fails before it runs. With no arguments at all, LastOrDefault yields a
            // default pair with a null Value, which also fails here.
            if (!(model is SignatureValidation))
            {
                // If the signature has not been provided then throw an exception 
                throw new Exception("Argument does not implement signature");
            }
            var signature = (SignatureValidation)model;

            // It will be null if we did not hit the validation filter due because the Signature class isn't automatically bound in the same way the Model Is
            if (signature.Signatures == null)
            {
                // Falls back to the raw form, whose signatures field holds JSON for a
                // SignatureAuthorisationPair. ReadFormAsync throws when the request has no form
                // content type.
                var form = await actionContext.HttpContext.Request.ReadFormAsync(CancellationToken.None);
                if (form.Keys.Any(x => x == "signatures"))
                {
                    var signatures = JsonConvert.DeserializeObject<SignatureAuthorisationPair>(form["signatures"]);
                    signature.Signatures = signatures;
                }
            }


            // We need to see if this action requires specific fields of the request to be signed/auth'd. 
            var optionStore = actionContext.HttpContext.RequestServices.GetService(typeof(ElasticIdentityOptionsStore<ReviewerUser, ReviewerRole>)) as ElasticIdentityOptionsStore<ReviewerUser, ReviewerRole>;
            if (optionStore == null)
            {
                throw new Exception("OptionStore not injected");
            }

            var configOptions = await optionStore.GetAsync().ConfigureAwait(false);

            if (configOptions.SignAuthConfig != null)
            {
                // Matches BuiltInPermission ignoring case, so the policy EditUser matches an entry
                // named editUser; the first match wins, and with no match all three flags stay
                // false.
                var selectedconfigOption = configOptions.SignAuthConfig.FirstOrDefault(x => x.BuiltInPermission.ToLowerInvariant() == _policy.ToLowerInvariant());
                if (selectedconfigOption != null)
                {
                    mustSign = selectedconfigOption.MustSign;
                    mustAuth = selectedconfigOption.MustAuth;
                    sendEmail = selectedconfigOption.SendEmail;
                }
            }
            var userManager = actionContext.HttpContext.RequestServices.GetService(typeof(UserManager<ReviewerUser>)) as UserManager<ReviewerUser>;
            if (userManager == null)
            {
                throw new Exception("UserManager not injected");
            }

            // The request must carry a Name claim, because FindFirst returns null without one and
            // its Value is read directly.
            var user = await userManager.FindByNameAsync(actionContext.HttpContext.User.FindFirst(ClaimTypes.Name).Value).ConfigureAwait(false);

            if (mustSign || mustAuth)
            {
                if (actionContext.ActionArguments == null || actionContext.ActionArguments.Count == 0)
                {
                    throw new Exception("Missing argument");
                }

                // Get the model Type to extract the payload fields
                Type classType = model.GetType();
                // Every model property that holds a ValidatedModel gets IsValid copied from
                // ModelState, so validation results reach the payload objects before the checks
                // below.
                PropertyInfo[] classProperties = classType.GetProperties();
                foreach (var p in classProperties)
                {
                    var v = p.GetValue(model);
                    if (v is ValidatedModel)
                    {
                        var model2 = v as ValidatedModel;
                        if (model2 != null)
                        {
                            model2.IsValid = (actionContext.ModelState != null) && actionContext.ModelState.IsValid;
                        }
                    }
                }

                if (signature.Signatures == null)
                {
                    throw new Exception("No signature found");
                }
                if (signature.Signatures.Signature == null || !signature.Signatures.Signature.IsValid())
                {
                    throw new Exception("Signature is not valid");
                }

                // The acting user must hold the policy as a role, while the named signer must hold
                // cansign; the signer and the acting user may be different accounts.
                if (!await userManager.IsInRoleAsync(user, _policy).ConfigureAwait(false))
                {
                    throw new Exception("No right to do this");
                }

                signedBy = await userManager.FindByNameAsync(signature.Signatures.Signature.SignedBy).ConfigureAwait(false);

                if (!await userManager.IsInRoleAsync(signedBy, "cansign").ConfigureAwait(false))
                {
                    throw new Exception("No right to sign this");
                }

                if (mustAuth)
                {
                    if (signature.Signatures.Authorisation == null || !signature.Signatures.Authorisation.IsValid())
                    {
                        throw new Exception("Authorization is not valid");
                    }
                    // A super-admin signer may also be the authoriser; for anyone else the two
                    // SignedBy names must differ.
                    if (!signedBy.IsSuperAdmin)
                    {
                        if (signature.Signatures.Signature.SignedBy == signature.Signatures.Authorisation.SignedBy)
                        {
                            throw new Exception("Same user cannot both sign and authorize");
                        }
                    }
                }


                if (mustAuth)
                {
                    authBy = await userManager.FindByNameAsync(signature.Signatures.Authorisation.SignedBy).ConfigureAwait(false);

                    if (!await userManager.IsInRoleAsync(authBy, "canauthorise").ConfigureAwait(false))
                    {
                        throw new Exception("No right to authorize this");
                    }
                    // Both parties must have signed the same Reason text, compared as exact
                    // strings, so they approved the same payload.
                    if (signature.Signatures.Signature.Reason != signature.Signatures.Authorisation.Reason)
                    {
                        throw new Exception("Invalid authorization");
                    }
                }

                // Testing the Individual parts of the payload. to do this we know which class we passed.
                object reason;
                // Reason is JSON text, and DeserializeObject<object> yields a JObject for a JSON
                // object, which ValidatePayloadProperties indexes dynamically. With no Reason an
                // empty anonymous object is used; it has no indexer, so any Payload property then
                // fails the check.
                if (signature.Signatures.Signature.Reason != null)
                {
                    reason = JsonConvert.DeserializeObject<object>(signature.Signatures.Signature.Reason);
                }
                else
                {
                    reason = new { };
                }

                var reasonProperties = classProperties.Where(pi => pi.IsDefined(typeof(PayloadObjectAttribute)));

                foreach (var classProperty in reasonProperties)
                {
                    var objectMain = classProperty.GetValue(model);
                    var att = (PayloadObjectAttribute)classProperty.GetCustomAttributes(typeof(PayloadObjectAttribute), false)[0];

                    // Each pass replaces payloadInAudit, so with several PayloadObject properties
                    // only the last one's text reaches the audit.
                    var propertyList = objectMain.GetType().GetProperties().Where(pi => pi.IsDefined(typeof(PayloadAttribute)));
                    ValidatePayloadProperties(propertyList, objectMain, reason);

                    var payloadInAuditList = objectMain.GetType().GetProperties().Where(pi => pi.IsDefined(typeof(PayloadInAuditAttribute)));
                    payloadInAudit = GetPayloadInAudit(payloadInAuditList, objectMain);

                }


            }

            // The diff comes from the signature alone, before the action runs, and has tags
            // removed because it goes into the audit log and the email body.
            payloadDiffInAudit = AddPayloadDiff(signature);
            // Remove any html from the description
            payloadDiffInAudit = StripHTML(payloadDiffInAudit);
            // Every check above throws before this call, so a rejected request never reaches the
            // action and gets no audit entry from this filter.
            var result = await next.Invoke().ConfigureAwait(false);

            AuthenticationErrorType success = AuthenticationErrorType.Successful;
            string errorMessage = GetAnyErrorMessage(result);

            // Any error text, whether from an exception or a BadRequest value, marks the entry
            // InvalidPassword instead of Successful, which also blocks the revision increment and
            // the sign/auth header.
            if (errorMessage != string.Empty)
            {
                success = AuthenticationErrorType.InvalidPassword;
            }

            // Remove any html from the description
            errorMessage = StripHTML(errorMessage);

            var updatedRevisionNumber = await GetUpdatedRevisionNumber(actionContext, success).ConfigureAwait(false);
            var description = errorMessage;

            // On success errorMessage is empty, so the description starts with the header; a
            // signature described as Edit user, signed by u1 with explanation typo, gives "Edit
            // user, Signed:u1, Reason:typo".
            if (signature != null && signature.Signatures != null && success == AuthenticationErrorType.Successful)
            {
                description += GenerateDescriptionSignAuthHeader(signature.Signatures, mustSign, mustAuth);
            }
            // The audited payload values follow after a comma, as in "Edit user, Signed:u1,
            // Reason:typo, Name:A; Count:3".
            if (payloadInAudit != string.Empty)
            {
                description = description + ", " + payloadInAudit;
            }

            // Remove any html from the description
            description = StripHTML(description);

            if (_syslogService != null)
            {
                // The revision text is prefixed, so a successful security change that reaches
                // revision 7 logs the translated label, then "7 ", then the description.
                await _syslogService.AddUserLog(user, actionContext.HttpContext, _auditType, success.ToString(), updatedRevisionNumber + description, true, payloadDiffInAudit).ConfigureAwait(false);
            }

            //Send emails (if configured)
            if (sendEmail)
            {
#pragma warning disable 4014
                sendEmailAsync(actionContext, mustSign, mustAuth, user, signedBy, authBy, description, payloadDiffInAudit);
#pragma warning restore 4014
            }
        }

        private static string StripHTML(string input)
        {
            // Removes anything from a < to the nearest >, so "<b>Name</b>" becomes "Name"; since .
            // does not match a newline, a tag split over lines is left in place.
            return Regex.Replace(input, "<.*?>", string.Empty);
        }

        private string GetPayloadInAudit(IEnumerable<PropertyInfo> propertyList, object objectMain)
        {
            // Builds Description:value pairs from PayloadInAuditAttribute properties, joined with
            // "; " and skipping null values; Name "A" and Count 3 give "Name:A; Count:3", with
            // labels taken from each attribute's Description.
            string payloadInAudit = string.Empty;
            foreach (var classProperty in propertyList)
            {
                var att = (PayloadInAuditAttribute)classProperty.GetCustomAttributes(typeof(PayloadInAuditAttribute), false)[0];
                object reqValue = classProperty.GetValue(objectMain);
                if (reqValue != null)
                {
                    if (payloadInAudit != string.Empty) { payloadInAudit += "; "; };
                    payloadInAudit += att.Description + ":" + reqValue;
                }
            }

            return payloadInAudit;
        }

        private void ValidatePayloadProperties(IEnumerable<PropertyInfo> propertyList, object objectMain, object reason)
        {
            // Checks that each Payload property holds the value that was signed, using att.Reason
            // as the key into the signed reason JSON. Any mismatch or any exception along the way,
            // such as a missing key, ends in the same "Invalid payload check." exception.
            foreach (var propertyList2 in propertyList)
            {
                var att = (PayloadAttribute)propertyList2.GetCustomAttributes(typeof(PayloadAttribute), false)[0];

                object signedValue = propertyList2.GetValue(objectMain);

                try
                {
                    // A List<string> must match a JSON array of the same length element by
                    // element, in order, compared as strings; ["a","b"] against ["a","b"] passes,
                    // while ["b","a"] fails.
                    if (signedValue is List<string>)
                    {
                        if ((reason as dynamic)[att.Reason].GetType().Name == "JArray")
                        {
                            string[] strings = (signedValue as List<string>).ToArray();
                            if (!typeof(IList).IsAssignableFrom(signedValue.GetType()))
                                throw new Exception("Invalid payload check.");
                            var array = (reason as dynamic)[att.Reason] as JArray;
                            if (array == null || array.Count != strings.Length)
                                throw new Exception("Invalid payload check.");
                            for (int i = 0; i < array.Count; i++)
                            {
                                if (array[i].ToString() != strings[i])
                                {
                                    throw new Exception("Invalid payload check.");
                                }
                            }
                            continue;
                        }
                        else
                        {
                            throw new Exception("Invalid payload check.");
                        }
                    }
                    else
                    {
                        // Value takes the plain CLR value out of the JValue; Json.NET reads JSON
                        // integers as long and JSON text as string.
                        dynamic invokedValue = (reason as dynamic)[att.Reason].Value;

                        // A null property passes only when the signed value is null or empty; with
                        // a non-string signed value the dynamic call to IsNullOrEmpty cannot bind,
                        // and the catch below rejects it.
                        if (signedValue == null && !string.IsNullOrEmpty(invokedValue))
                        {
                            throw new Exception("Invalid payload check.");
                        }
                        // Unequal values are rejected unless the signed value is a long, because a
                        // boxed int never equals a boxed long; an int 5 against JSON 5, read as
                        // 5L, goes on to the numeric comparison below.
                        if (signedValue != null && !signedValue.Equals(invokedValue) && !(invokedValue is long))
                        {
                            throw new Exception("Invalid payload check.");
                        }
                        if (signedValue != null && !signedValue.Equals(invokedValue))
                        {
                            TestModelPropperty(signedValue, invokedValue);
                        }
                    }
                }
                catch
                {
                    throw new Exception("Invalid payload check.");
                }
            }
        }

        /// <summary>
        /// Converts the first argument to Int64 and compares it numerically with the second, so int
        /// 5 and 5L pass while 5 and 6L throw; a value Convert.ToInt64 cannot handle ends in the
        /// same exception.
        /// </summary>
        private void TestModelPropperty(object requestedReason, object signedReason)
        {
            try
            {
                if ((long)(System.Convert.ToInt64(requestedReason)) != (dynamic)signedReason)
                {
                    throw new Exception("Invalid payload check.");
                }

            }
            catch
            {
                throw new Exception("Invalid payload check.");
            }
        }

        private string AddPayloadDiff(SignatureValidation signature)
        {
            // A ReasonDiff supplied with the signature takes precedence; otherwise a diff is
            // calculated when Reason is present and ReasonOrigin is not the text "null". Without
            // signatures the result is empty.
            string payloadDiffInAudit = string.Empty;
            if (signature.Signatures != null && signature.Signatures.Signature != null && !string.IsNullOrEmpty(signature.Signatures.Signature.ReasonDiff))
            {
                payloadDiffInAudit = signature.Signatures.Signature.ReasonDiff;
                return payloadDiffInAudit;
            }

            if (signature.Signatures != null && signature.Signatures.Signature != null && signature.Signatures.Signature.Reason != null && signature.Signatures.Signature.ReasonOrigin != "null")
            {
                payloadDiffInAudit = signature.Signatures.Signature.CalculatedReasonDif();
            }

            return payloadDiffInAudit;
        }

        private async Task sendEmailAsync(ActionExecutingContext actionContext, bool mustSign, bool mustAuth, ReviewerUser user, ReviewerUser signedBy, ReviewerUser authBy, string description, string payloadDiffInAudit)
        {
            // Sends nothing unless a mail sender is registered. The signer and the authoriser each
            // get a message only when they are not the acting user and have an email address, as
            // IsSigned and IsAuthed decide; the body carries HTML line breaks and the diff.
            var emailSender = actionContext.HttpContext.RequestServices.GetService(typeof(IReviewerMailSender)) as IReviewerMailSender;
            if (emailSender != null)
            {
                if (mustSign && IsSigned(user, signedBy))
                {
                    await emailSender.SendEmailAsync(signedBy.Email.Value, $"You have signed {description}", $"You have signed {description}<br/>Please, note changes :<br/>{payloadDiffInAudit}<br/><b>If you didn't perform this action, please change your password and contact your administrator.").ConfigureAwait(false);
                }
                if (mustAuth && IsAuthed(user, authBy))
                {
                    await emailSender.SendEmailAsync(authBy.Email.Value, $"You have authorized {description}", $"You have authorized {description}<br/>Please, note changes :<br/>{payloadDiffInAudit}<br/><b>If you didn't perform this action, please change your password and contact your administrator.").ConfigureAwait(false);
                }
            }
        }

        private string GetAnyErrorMessage(ActionExecutedContext result)
        {
            // An exception message or a BadRequest value becomes the error text, with a trailing
            // space except for IdentityError descriptions; any other result, such as Ok, yields an
            // empty string, which ExecuteAsync treats as success.
            string errorMessage = string.Empty;

            // && binds tighter than ||, so the block is entered when there is an exception or when
            // a Result is set.
            if (result != null && result.Exception != null || result.Result != null)
            {
                if (result.Exception != null)
                {
                    errorMessage = result.Exception.Message + " ";
                }
                else if (result.Result is BadRequestObjectResult)
                {
                    if (result.Result is BadRequestObjectResult a && a.Value is IdentityError)
                    {
                        errorMessage = ((IdentityError)(result.Result as BadRequestObjectResult).Value).Description;
                    }
                    else if ((result.Result as BadRequestObjectResult).Value != null)
                    {
                        errorMessage = (result.Result as BadRequestObjectResult).Value.ToString() + " ";
                    }
                }
            }
            return errorMessage;
        }

        private async Task<string> GetUpdatedRevisionNumber(ActionExecutingContext actionContext, AuthenticationErrorType success)
        {
            IRevisionService revisionService = actionContext.HttpContext.RequestServices.GetService(typeof(IRevisionService)) as IRevisionService;
            // Increments only on success. If both flags are set, both revisions rise but the
            // configuration text replaces the security text. The security label is followed
            // directly by the number, the configuration label by ": ".
            var updatedRevisionNumber = string.Empty;
            if (revisionService != null)
            {
                // Translations are required only when a revision service is registered.
                var translations = actionContext.HttpContext.RequestServices.GetService(typeof(ITranslations)) as ITranslations;
                if (translations == null)
                {
                    throw new Exception("translations not injected");
                }


                if (_changeSecurityRevision && success == AuthenticationErrorType.Successful)
                {
                    // and then we increment the revision
                    var newNumber = await revisionService.IncrementSecurityRevisionAsync().ConfigureAwait(false);
                    updatedRevisionNumber = translations.Translate(TranslationKey.SecurityRevision, "none") + newNumber + " ";
                }

                if (_changeConfigurationRevision && success == AuthenticationErrorType.Successful)
                {
                    // and then we increment the revision
                    var newNumber = await revisionService.IncrementConfigurationRevisionAsync().ConfigureAwait(false);
                    updatedRevisionNumber = translations.Translate(TranslationKey.StoredConfigurationRevisionNumber, "none") + ": " + newNumber + " ";
                }
            }

            return updatedRevisionNumber;
        }

        private bool IsSigned(ReviewerUser user, ReviewerUser signedBy)
        {
            // True only for a loaded signer who is not the acting user and has a non-empty email
            // address; IsAuthed applies the same rule to the authoriser.
            return signedBy != null && user.Id != signedBy.Id && signedBy.Email != null && !string.IsNullOrEmpty(signedBy.Email.Value);
        }

        private bool IsAuthed(ReviewerUser user, ReviewerUser authBy)
        {
            return authBy != null && user.Id != authBy.Id && authBy.Email != null && !string.IsNullOrEmpty(authBy.Email.Value);
        }

        private string GenerateDescriptionSignAuthHeader(SignatureAuthorisationPair signatures, bool signatureRequired, bool authorisationRequired)
        {
            // Starts with the signature's own Description, or the attribute's audit message when
            // that is empty, then appends Signed, Authorized and Reason parts for the required
            // steps.
            string signauthheader = string.Empty;

            if (signatures == null)
            {
                return signauthheader;
            }
            if (signatures.Signature == null || string.IsNullOrEmpty(signatures.Signature.Description))
            {
                signauthheader += _auditlogMessage;
            }
            else
            {
                signauthheader += signatures.Signature.Description;
            }

            if (signatureRequired)
            {
                signauthheader += ", Signed:" + signatures.Signature.SignedBy;
            }
            if (authorisationRequired)
            {
                signauthheader += ", Authorized:" + signatures.Authorisation.SignedBy;
            }
            // The Reason part comes last even when both steps were required, and it uses
            // SignExplanation rather than the signed JSON Reason.
            if (signatureRequired)
            {
                signauthheader += ", Reason:" + signatures.Signature.SignExplanation;
            }
            return signauthheader;
        }
    }
}
