/*
 * Exposes HTTP endpoints for the OPC UA configuration and for the certificates held by the OPC UA
 * service, and keeps the Thumbprint field of ReviewerUser records in step with those certificates.
 * A configuration change is stored through IOpcUaConfigData and then the service is stopped and,
 * if enabled, started again. Certificate listings come from IOpcUaService, are mapped to the API
 * model by ToApiCertificate, given a status and labelled with the user whose thumbprint matches.
 * Trust, reject and delete calls pass only the posted thumbprint to the service. Assign and
 * unassign change only the user store.
 */
using AspNetCore.Identity.ElasticSearch;
using Evritor.Reviewer.Data.Interfaces;
using Evritor.Reviewer.Api.Controllers.Addons;
using Evritor.Reviewer.Common;
using Evritor.Reviewer.Data.ElasticSearch.DataModels;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Nordemex.Bridge.Reviewer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using OpcUaCertificate = Evritor.Reviewer.Api.Models.OpcUaCertificate;

namespace Evritor.Reviewer.Api.Controllers
{
    using Evritor.Data;
    using Evritor.Reviewer.OpcUa.Interfaces;
    using Evritor.Reviewer.Api.Models;
    using Evritor.Reviewer.Data;
    using Evritor.Reviewer.Services.Interfaces;

    /// <summary>
    /// Beyond the class-level requirement that the caller be authenticated, every action also
    /// demands the canmanageopcua role.
    /// </summary>
    [Authorize]
    public class OpcUaConfigController : ReviewerController
    {
        /// <summary>
        /// Stored OPC UA settings, read by GetOpcUaConfig and replaced by SetOpcUaConfig.
        /// </summary>
        private readonly IOpcUaConfigData _opcUaConfigData;
        /// <summary>
        /// Supplies the application, trusted and rejected certificates and is stopped and started
        /// when settings change.
        /// </summary>
        private readonly IOpcUaService _opcUaService;
        /// <summary>
        /// User store whose Thumbprint field links a user to a certificate; the code here treats an
        /// empty string as no link.
        /// </summary>
        private readonly UserManager<ReviewerUser> _userManager;
        /// <summary>
        /// Called only from SetOpcUaConfig, and only when AppConstants.LiveViewEnabled is true.
        /// </summary>
        private readonly IInstrumentConfigService _instrumentConfig;

        public OpcUaConfigController(IOpcUaConfigData opcUaConfigData,
                                     IOpcUaService opcUaService,
                                     UserManager<ReviewerUser> userManager,
                                     IInstrumentConfigService instrumentConfig)
        {
            _opcUaConfigData = opcUaConfigData;
            _opcUaService = opcUaService;
            _userManager = userManager;
            _instrumentConfig = instrumentConfig;
        }

        [Route("api/OpcUaConfig/GetOpcUaConfig")]
        [Authorize(Roles = "canmanageopcua")]
        [HttpGet]
        public async Task<IActionResult> GetOpcUaConfig()
        {
            // Returns the stored settings as the data layer gives them.
            return Ok(await _opcUaConfigData.GetOpcUaConfig().ConfigureAwait(false));
        }

        [Route("api/OpcUaConfig/SetOpcUaConfig")]
        [Authorize(Roles = "canmanageopcua")]
        [MustFeature("canmanageopcua", ElasticUserHistoryType.Management, "Change OPC UA settings")]
        [HttpPost]
        public async Task<IActionResult> SetOpcUaConfig([FromBody] OpcUaConfigSigned opcUaConfigSigned)
        {
            // The settings are saved before the restart. StopAsync runs on every call, so changing
            // any field restarts an enabled service, and a disabled setting leaves it stopped.
            await _opcUaConfigData.SetOpcUaConfig(opcUaConfigSigned.Config.ToOpcUaModel());
            await _opcUaService.StopAsync(CancellationToken.None);
            if (opcUaConfigSigned.Config.Enable)
            {
                _opcUaService.Start();
            }
            // Only with live view enabled is the instrument configuration service asked to update.
            if (AppConstants.LiveViewEnabled)
            {
                await _instrumentConfig.UpdateModbusopcua(string.Empty);
            }
            // Echoes the posted configuration rather than a value read back from storage.
            return Ok(opcUaConfigSigned.Config);
        }        


        /// <summary>
        /// Copies the library certificate into the API model field by field; Status and UserName
        /// are left for the caller to fill in.
        /// </summary>
        private OpcUaCertificate ToApiCertificate(Evritor.Reviewer.OpcUa.Models.OpcUaCertificate certificate)
        {
            return new OpcUaCertificate
            {
                ApplicationUri = certificate.ApplicationUri,
                CommonName = certificate.CommonName,
                DomainName = certificate.DomainName,
                IssuerName = certificate.IssuerName,
                IsSelfSigned = certificate.IsSelfSigned,
                ValidTo = certificate.ValidTo,
                Thumbprint = certificate.Thumbprint
            };
        }


        [Route("api/OpcUaConfig/GetOpcUaCertificates")]
        [Authorize(Roles = "canmanageopcua")]
        [HttpGet]
        public async Task<IActionResult> GetOpcUaCertificates()
        {
            // Any exception from the service or the user store becomes a NotOk result carrying the
            // exception message instead of propagating.
            try
            {
                // The list has a fixed order: the application certificate first if there is one,
                // then rejected, then trusted certificates.
                List<OpcUaCertificate> certificates = new List<OpcUaCertificate>();
                var certificate = _opcUaService.GetApplicationCertificate();
                // With no application certificate the list begins with the rejected certificates.
                if (null != certificate)
                {
                    var apiCertificate = ToApiCertificate(certificate);
                    apiCertificate.Status = OpcUaCertificate.StatusType.ApplicationCertificate;
                    certificates.Add(apiCertificate);
                }
                
                foreach (var descriptior in _opcUaService.GetRejectedCertificates())
                {
                    var apiCertificate = ToApiCertificate(descriptior);
                    apiCertificate.Status = OpcUaCertificate.StatusType.UnTrusted;
                    certificates.Add(apiCertificate);
                }
                foreach (var descriptior in _opcUaService.GetTrustedCertificates())
                {
                    var apiCertificate = ToApiCertificate(descriptior);
                    apiCertificate.Status = OpcUaCertificate.StatusType.Trusted;
                    certificates.Add(apiCertificate);
                }

                // Users without a thumbprint are skipped, so an empty thumbprint is never matched
                // to a certificate.
                var certificateUsers = _userManager.Users.Where(x => !string.IsNullOrEmpty(x.Thumbprint));
                foreach (var user in certificateUsers)
                {
                    // Only the first certificate with a matching thumbprint is labelled. If users
                    // A and B both hold thumbprint T, the entry for T ends up with whichever of
                    // them is enumerated last.
                    var obj = certificates.FirstOrDefault(x => x.Thumbprint == user.Thumbprint);
                    if (obj != null)
                    {
                        obj.UserName = user.UserName;
                    }
                }

                return Ok(certificates);
            }
            catch (Exception ex)
            {
                return NotOk(new { error = ex.Message });
            }
        }

        [Route("api/OpcUaConfig/GetOpcUaUserCertificates")]
        [Authorize(Roles = "canmanageopcua")]
        [HttpGet]
        public async Task<IActionResult> GetOpcUserUaCertificates()
        {
            try
            {
                // Works like GetOpcUaCertificates but over the user certificate lists, with no
                // application certificate entry; rejected entries come before trusted ones.
                List<OpcUaCertificate> certificates = new List<OpcUaCertificate>();
  
                foreach (var descriptior in _opcUaService.GetRejectedUserCertificates())
                {
                    var apiCertificate = ToApiCertificate(descriptior);
                    apiCertificate.Status = OpcUaCertificate.StatusType.UnTrusted;
                    certificates.Add(apiCertificate);
                }
                foreach (var descriptior in _opcUaService.GetTrustedUserCertificates())
                {
                    var apiCertificate = ToApiCertificate(descriptior);
                    apiCertificate.Status = OpcUaCertificate.StatusType.Trusted;
                    certificates.Add(apiCertificate);
                }

                var certificateUsers = _userManager.Users.Where(x => !string.IsNullOrEmpty(x.Thumbprint));
                foreach(var user in certificateUsers)
                {
                    var obj = certificates.FirstOrDefault(x => x.Thumbprint == user.Thumbprint);
                    if (obj != null)
                    {
                        obj.UserName = user.UserName;
                    }
                }

                return Ok(certificates);
            }
            catch (Exception ex)
            {
                return NotOk(new { error = ex.Message });
            }
        }

        [Route("api/OpcUaConfig/TrustUserCertificate")]
        [Authorize(Roles = "canmanageopcua")]
        [MustFeature("canmanageopcua", ElasticUserHistoryType.Management, "Trust user certificate")]
        [HttpPost]
        public async Task<IActionResult> TrustUserCertificate([FromBody] OpcUaCertificateSigned opcUaCertificateSigned)
        {
            // Only the thumbprint of the posted certificate is used, and the service's return
            // value is sent back unchanged.
            return Ok(_opcUaService.TrustUserCertificate(opcUaCertificateSigned.Certificate.Thumbprint));
        }

        [Route("api/OpcUaConfig/RejectUserCertificate")]
        [Authorize(Roles = "canmanageopcua")]
        [MustFeature("canmanageopcua", ElasticUserHistoryType.Management, "Reject user certificate")]
        [HttpPost]
        public async Task<IActionResult> RejectUserCertificate([FromBody] OpcUaCertificateSigned opcUaCertificateSigned)
        {
            return Ok(_opcUaService.RejectUserCertificate(opcUaCertificateSigned.Certificate.Thumbprint));
        }

        [Route("api/OpcUaConfig/DeleteUserCertificate")]
        [Authorize(Roles = "canmanageopcua")]
        [MustFeature("canmanageopcua", ElasticUserHistoryType.Management, "Delete user certificate")]
        [HttpPost]
        public async Task<IActionResult> DeleteUserCertificate([FromBody] OpcUaCertificateSigned opcUaCertificateSigned)
        {
            // Every user linked to this thumbprint is unlinked and saved with its own UpdateAsync
            // call before the certificate is deleted through the service.
            var users = _userManager.Users.Where(x => x.Thumbprint == opcUaCertificateSigned.Certificate.Thumbprint);
            foreach (var user in users)
            {
                user.Thumbprint = string.Empty;
                await _userManager.UpdateAsync(user);
            }
            return Ok(_opcUaService.DeleteUserCertificate(opcUaCertificateSigned.Certificate.Thumbprint));
        }

        [Route("api/OpcUaConfig/NewServerCertificate")]
        [Authorize(Roles = "canmanageopcua")]
        [MustFeature("canmanageopcua", ElasticUserHistoryType.Management, "New server certificate")]
        [HttpPost]
        public async Task<IActionResult> NewServerCertificate([FromBody] OpcUaCertificateSigned opcUaCertificateSigned)
        {
            // The posted body is not read; the service creates a new application certificate and
            // its result is returned.
            var result = await _opcUaService.NewApplicationCertificate();
            return Ok(result);
        }

        [Route("api/OpcUaConfig/TrustCertificate")]
        [Authorize(Roles = "canmanageopcua")]
        [MustFeature("canmanageopcua", ElasticUserHistoryType.Management, "Trust certificate")]
        [HttpPost]
        public async Task<IActionResult> TrustCertificate([FromBody] OpcUaCertificateSigned opcUaCertificateSigned)
        {
            return Ok(_opcUaService.TrustCertificate(opcUaCertificateSigned.Certificate.Thumbprint));
        }

        [Route("api/OpcUaConfig/RejectCertificate")]
        [Authorize(Roles = "canmanageopcua")]
        [MustFeature("canmanageopcua", ElasticUserHistoryType.Management, "Reject certificate")]
        [HttpPost]
        public async Task<IActionResult> RejectCertificate([FromBody] OpcUaCertificateSigned opcUaCertificateSigned)
        {
            return Ok(_opcUaService.RejectCertificate(opcUaCertificateSigned.Certificate.Thumbprint));
        }

        [Route("api/OpcUaConfig/DeleteCertificate")]
        [Authorize(Roles = "canmanageopcua")]
        [MustFeature("canmanageopcua", ElasticUserHistoryType.Management, "Delete certificate")]
        [HttpPost]
        public async Task<IActionResult> deleteCertificate([FromBody] OpcUaCertificateSigned opcUaCertificateSigned)
        {
            // Same unlinking as DeleteUserCertificate, done before the service deletes the
            // certificate from its own lists.
            var users = _userManager.Users.Where(x => x.Thumbprint == opcUaCertificateSigned.Certificate.Thumbprint);
            foreach (var user in users)
            {
                user.Thumbprint = string.Empty;
                await _userManager.UpdateAsync(user);
            }
            return Ok(_opcUaService.DeleteCertificate(opcUaCertificateSigned.Certificate.Thumbprint));
        }

        [Route("api/OpcUaConfig/AssignUserCertificate")]
        [Authorize(Roles = "canmanageopcua")]
        [MustFeature("canmanageopcua", ElasticUserHistoryType.Management, "Assign user to certificate")]
        [HttpPost]
        public async Task<IActionResult> AssignUserCertificate([FromBody] OpcUaCertificateSigned opcUaCertificateSigned)
        {
            // A request without a user name is refused before any lookup.
            if(string.IsNullOrEmpty(opcUaCertificateSigned.Certificate.UserName))
            {
                return NotOk();
            }

            // A thumbprint already linked to any user cannot be assigned again until it is
            // unassigned.
            var assignedUser = _userManager.Users.FirstOrDefault(x => x.Thumbprint == opcUaCertificateSigned.Certificate.Thumbprint);
            if (assignedUser != null)
            {
                return NotOk();
            }

            // The user is found by exact user name match; an unknown name is refused.
            var user = _userManager.Users.FirstOrDefault(x => x.UserName == opcUaCertificateSigned.Certificate.UserName);
            if (user == null)
            {
                return NotOk();
            }

            // Overwrites any thumbprint the user already had, so a user holds one link at a time.
            // A user with T1 who is assigned T2 ends with T2, and T1 is free for another user.
            user.Thumbprint = opcUaCertificateSigned.Certificate.Thumbprint;
            await _userManager.UpdateAsync(user);

            return Ok("ok");
        }

        [Route("api/OpcUaConfig/UnAssignUserCertificate")]
        [Authorize(Roles = "canmanageopcua")]
        [MustFeature("canmanageopcua", ElasticUserHistoryType.Management, "Unassign user to certificate")]
        [HttpPost]
        public async Task<IActionResult> UnAssignUserCertificate([FromBody] OpcUaCertificateSigned opcUaCertificateSigned)
        {
            // Only the first user holding the thumbprint is unlinked; a thumbprint with no user
            // gives NotOk.
            var assignedUser = _userManager.Users.FirstOrDefault(x => x.Thumbprint == opcUaCertificateSigned.Certificate.Thumbprint);
            if (assignedUser == null)
            {
                return NotOk();
            }


            // The empty string clears the link, the same way the delete endpoints do.
            assignedUser.Thumbprint = string.Empty;
            await _userManager.UpdateAsync(assignedUser);
            return Ok("ok");
        }

    }
}
