/*
 * Handles a user's group selections behind authorization, and both actions work only when the
 * license reports OperatorLedGroupSelection mode. The POST loads the stored profile by user id, or
 * starts an empty one, adds or removes one group id, de-duplicates the list and writes the profile
 * back. The GET returns a profile view looked up by user name.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evritor.Reviewer.Api.Hosting.Authentication;
using Evritor.Reviewer.Api.Models;
using Evritor.Reviewer.Data;
using ReviewerMode = NextGen.LicenseManager.Api.Services.Brick.ReviewerMode;
using UserProfile = Evritor.Reviewer.Domain.UserProfile;
using Evritor.Reviewer.Data.Interfaces;
using Evritor.Reviewer.Domain;
using Evritor.Reviewer.Services.Interfaces;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace Evritor.Reviewer.Api.Controllers
{
    [Route("api/userprofile")]
    [Authorize]
    public class UserProfileController : ReviewerController
    {
        readonly IUserProfile _userProfile;
        readonly ILicense _license;
        IHttpContextAccessor _httpContextAccessor;
        IGroups _groups;
        public UserProfileController(IUserProfile userProfile, ILicense license, IHttpContextAccessor httpContextAccessor, IGroups groups)
        {
            _userProfile = userProfile;
            _license = license;
            _httpContextAccessor = httpContextAccessor;
            _groups = groups;
        }

        [HttpPost]
        [Removed]
        public async Task<IActionResult> UpdateUserProfile([FromBody] UserGroup userGroup)
        {
            // A null body gives 400 before any license or store call is made.
            if (userGroup == null)
            {
                return new BadRequestResult();
            }

            var mode = await _license.GetMode().ConfigureAwait(false);
            // Any other mode returns a forbid result and leaves the profile untouched.
            if (mode != ReviewerMode.OperatorLedGroupSelection)
            {
                return new ForbidResult();
            }

            //update user profile
            var profile = await _userProfile.GetUserProfile(userGroup.UserId).ConfigureAwait(false);
            // With no stored profile, a new one starts with an empty list, so deselecting for a
            // new user saves an empty GroupIds.
            if (profile == null)
                profile = new UserProfile { UserId = userGroup.UserId, GroupIds = new List<string>() };
            if (userGroup.Selected)
            {
                // Add does not check for an id already present; the Distinct step below collapses
                // repeats.
                profile.GroupIds.Add(userGroup.GroupId);
            }
            else
            {
                profile.GroupIds.Remove(userGroup.GroupId);
            }
            // Example: [g1, g2] plus g1 becomes [g1, g2, g1], then [g1, g2].
            profile.GroupIds = profile.GroupIds.Distinct().ToList();
            // The profile is written through CreateUserProfile whether it was loaded or newly
            // built, and the response is always true.
            await _userProfile.CreateUserProfile(profile).ConfigureAwait(false);
            return Ok(true);
        }
        [HttpGet]
        [Route("single")]
        [Removed]
        public async Task<IActionResult> GetUserProfile(ReviewerUser currentUser)
        {
            if (currentUser == null)
            {
                return new BadRequestResult();
            }

            var mode = await _license.GetMode().ConfigureAwait(false);
            if (mode != ReviewerMode.OperatorLedGroupSelection)
            {
                return new ForbidResult();
            }

            // This lookup uses the caller's UserName, while the POST keys on UserId, and the view
            // is passed to Ok unchanged.
            var profile = await _userProfile.GetUserProfileView(currentUser.UserName).ConfigureAwait(false);
            return Ok(profile);
        }
    }
}
