/*
 * Exposes the license manager's HTTP API under api/LM/license. Each action except getToken is a
 * thin pass-through to one ILicenseService call, and whatever the service returns is sent back as
 * JSON with status 200. The service is taken from the static Brick.licenseService when the
 * controller is built, so all requests share whatever state that service holds. Online activation
 * and return, offline certificate creation and import, registration data, an email request, an
 * internet check and token issuing are all routed here.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using NextGen.LicenseManager.Api.Extensions;
using NextGen.LicenseManager.Api.Models;
using NextGen.LicenseManager.Api.Services;
using NextGen.LicenseManager.Api.Services.Interfaces;

namespace NextGen.LicenseManager.Api.Controllers
{
    /// <summary>
    /// The class does not derive from ControllerBase, so results are built with new OkObjectResult
    /// instead of helper methods. It is found as a controller through its Controller suffix and the
    /// [ApiController] attribute.
    /// </summary>
    [ApiController]
    [Route("api/LM/license")]
    [AllowAnonymous]
    public class LicenseController
    {
        private readonly ILicenseService _licenseService;

        public LicenseController()
        {
            // The service comes from a static member rather than constructor injection, so the DI
            // container plays no part. That member must already be assigned before the first
            // request reaches this controller.
            _licenseService = Brick.licenseService;
        }

        /// <summary>
        /// Plain GET on the base route with no input, so the service alone decides what license
        /// data to report.
        /// </summary>
        [HttpGet]
        public IActionResult Get()
        {
            var licenseData = _licenseService.GetLicense();
            return new OkObjectResult(licenseData);
        }

        /// <summary>
        /// Bound to both GET and POST, and in either case the activation code is read from the JSON
        /// body.
        /// </summary>
        [HttpGet]
        [HttpPost]
        [Authorize]
        [Route("getFromServer")]
        public async Task<IActionResult> GetFromServer([FromBody] LicenseModel model)
        {
            // The awaited model is returned as is, so success or failure travels inside it (for
            // example Error and ErrorStatus) rather than in the HTTP status.
            var licenseData = await _licenseService.ActivateLicense(model.ActivationCode).ConfigureAwait(false);
            return new OkObjectResult(licenseData);
        }

        [HttpPost]
        [Authorize]
        [Route("returnToServer")]
        public async Task<IActionResult> ReturnLicense([FromBody] LicenseModel model)
        {
            var reply = await _licenseService.DeactivateLicense().ConfigureAwait(false);
            return new OkObjectResult(reply);
        }

        [HttpPost]
        [Authorize]
        [Route("validateUser")]
        public IActionResult ValidateUserData([FromBody] UserDataModel userData)
        {
            var result = _licenseService.ValidateUserData(userData);
            return new OkObjectResult(result);
        }

        [HttpGet]
        [Route("getRegistrationFile")]
        public IActionResult GetRegistrationFile()
        {
            var model = _licenseService.GetRegistrationData();
            return new OkObjectResult(model);
        }

        [HttpPost]
        [Authorize]
        [Route("saveRegistrationFile")]
        public IActionResult SaveRegistrationFile([FromBody] UserDataModel userData)
        {
            var result = _licenseService.SaveRegistrationFile(userData);
            return new OkObjectResult(result);
        }

        [HttpPost]
        [Authorize]
        [Route("emailrequest")]
        public IActionResult EmailRequest([FromBody] EmailRequestModel emailRequest)
        {
            var result = _licenseService.CreateEmailRequest(emailRequest);
            return new OkObjectResult(result);
        }

        /// <summary>
        /// The activation and refresh certificate actions pass only ActivationCode from the body,
        /// while the deactivation action below passes nothing.
        /// </summary>
        [HttpPost]
        [Authorize]
        [Route("createActivationCertificate")]
        public async Task<IActionResult> CreateActivationCertificate([FromBody] LicenseModel request)
        {
            var result = await _licenseService.CreateActivationCertificate(request.ActivationCode);
            return new OkObjectResult(result);
        }

        [HttpPost]
        [Authorize]
        [Route("createRefreshCertificate")]
        public async Task<IActionResult> CreateRefreshCertificate([FromBody] LicenseModel request)
        {
            var result = await _licenseService.CreateRefreshCertificate(request.ActivationCode);
            return new OkObjectResult(result);
        }

        [HttpPost]
        [Authorize]
        [Route("createDeactivationCertificate")]
        public async Task<IActionResult> CreateDeactivationCertificate([FromBody] LicenseModel request)
        {
            var result = await _licenseService.CreateDeactivationCertificate();
            return new OkObjectResult(result);
        }

        /// <summary>
        /// Both import actions hand the whole certificate model to the service and return the model
        /// it produces.
        /// </summary>
        [HttpPost]
        [Authorize]
        [Route("importActivationCertificate")]
        public async Task<IActionResult> ImportActivationCertificate([FromBody] CertificateModel request)
        {
            var result = await _licenseService.ImportActivationCertificate(request);
            return new OkObjectResult(result);
        }

        [HttpPost]
        [Authorize]
        [Route("importRefreshCertificate")]
        public async Task<IActionResult> ImportRefreshCertificate([FromBody] CertificateModel request)
        {
            var result = await _licenseService.ImportRefreshCertificate(request);
            return new OkObjectResult(result);
        }

        [HttpGet]
        [Route("internetTest")]
        public IActionResult TestInternetConnection()
        {
            var result = _licenseService.InternetIsAvailable();
            return new OkObjectResult(result);
        }

        [HttpPost]
        [AllowAnonymous]
        [Route("getToken")]
        public IActionResult GetToken([FromBody] GetTokenModel request)
        {
            // Sets Token on the incoming object and echoes it back, so the reply holds the
            // submitted Username alongside a freshly generated token.
            request.Token = ServiceExtensions.GenerateJwtToken(request.Username);
            return new OkObjectResult(request);
        }
    }
}
