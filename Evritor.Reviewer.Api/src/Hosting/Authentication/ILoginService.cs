/*
 * Declares the login contract: Active Directory login and Reviewer login, both with refresh-token,
 * user-history, login-type and signature-description arguments. It also declares failed-login and
 * locked-user handling, which yield an AuthenticationError, plus a plain login and a logout by
 * user name.
 */
using System.Threading.Tasks;
using AspNetCore.Identity.ElasticSearch;
using AspNetCore.Identity.ElasticSearch.Models;
using Evritor.Reviewer.Api.Controllers.Addons;
using Evritor.Reviewer.Data;

namespace Evritor.Reviewer.Api.Hosting.Authentication
{
    public interface ILoginService
    {
        /// <summary>
        /// Logs in an AD user
        /// </summary>
        Task<AuthenticationResult> LoginAD(LoginInfo model, SecurityAddonConfig securityAddonConfig, bool updateRefreshToken, ElasticUserHistoryType elasticUserHistoryType, LoginService.LoginType loginType, string signatureDescription);
        Task<AuthenticationResult> LoginAsync(LoginInfo model);
        Task<AuthenticationError> LoginFailed(ReviewerUser user, ElasticIdentityOptions config, ElasticUserHistoryType elasticUserHistoryType);
        /// <summary>
        /// Unlike LoginAD, this also needs ElasticIdentityOptions in addition to the security addon
        /// configuration.
        /// </summary>
        Task<AuthenticationResult> LoginReviewer(LoginInfo model, ElasticIdentityOptions config, SecurityAddonConfig securityAddonConfig, bool updateRefreshToken, ElasticUserHistoryType elasticUserHistoryType, LoginService.LoginType loginType, string signatureDescription);
        Task<AuthenticationError> UserIsLocked(ReviewerUser user, ElasticIdentityOptions config, ElasticUserHistoryType elasticUserHistoryType);
        Task Logout(string userName);
    }
}
