/*
 * Serves a single endpoint, api/licensing/features. It builds a LicensedFeaturesResult from the
 * license service and, outside Kiosk mode, records whether the autologin user's stored password
 * hash still equals a fixed value. It then runs an alerter status check against Elasticsearch size
 * statistics before returning the result wrapped in a LicensingFeaturesModel.
 */
using Evritor.Reviewer.Api.Hosting;
using Evritor.Reviewer.Api.Models;
using Evritor.Reviewer.Api.Models.Results;
using Evritor.Reviewer.Data;
using Microsoft.AspNetCore.Mvc;
using Evritor.Reviewer.Services.Hubs;
using AspNetCore.Identity.ElasticSearch;
using Microsoft.AspNetCore.Identity;
using Evritor.Reviewer.Data.Interfaces;
using Evritor.Reviewer.Data.ElasticSearch.Interfaces;

namespace Evritor.Reviewer.Api.Controllers
{
    [Route("api/licensing")]
    public class LicensingController : ReviewerController
    {
        private readonly ILicense _license;
        private readonly UserManager<ReviewerUser> _userManager;
        private readonly IElasticIndexing _indexing;


        public LicensingController(ILicense license, UserManager<ReviewerUser> userManager, IElasticIndexing indexing)
        {
            _license = license;
            _userManager = userManager;
            _indexing = indexing;
        }


        [Route("features")]
        [HttpGet]
        public async Task<IActionResult> GetLicensedFeatures()
        {
            var result = new LicensedFeaturesResult(_license);

            // In Kiosk mode the flag is left as LicensedFeaturesResult sets it.
            if (NextGen.LicenseManager.Api.Services.Brick.Mode != NextGen.LicenseManager.Api.Services.Brick.ReviewerMode.Kiosk)
            {
                // Takes the first user marked for autologin. When there is none, the flag ends up
                // false.
                ReviewerUser user =  _userManager.Users.FirstOrDefault(x => x.IsAutologin)!;
                // Compares the stored hash string directly instead of verifying a password against
                // it.
                if (user is not null && user.PasswordHash == "<default-autologin-password-hash>")
                {
                    result.AutoLoginDefaultPassword = true;
                }
                else 
                {
                    result.AutoLoginDefaultPassword = false;
                }
            }

            // Runs on every request to this endpoint, before the response is built, passing true
            // to GetElasticSizeStats.
            AlerterHub.CheckStatus(_indexing.GetElasticSizeStats(true));
            return Ok(new LicensingFeaturesModel(result));

        }
    }
}
