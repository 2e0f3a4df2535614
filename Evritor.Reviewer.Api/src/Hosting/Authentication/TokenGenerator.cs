using System;
using System.Linq;
using System.Threading.Tasks;
using AspNetCore.Identity.ElasticSearch;
using AspNetCore.Identity.ElasticSearch.Token;
using Evritor.Reviewer.Data;
using Microsoft.AspNetCore.Identity;

namespace Evritor.Reviewer.Api.Hosting.Authentication
{
  /// <summary>
  /// Issues the access and refresh tokens of a signed-in user.
  /// </summary>
  public static class TokenGenerator
  {
    /// <summary>
    /// The access token lasts TokenExpiration minutes and the refresh token the session timeout;
    /// without refreshToken no new refresh token is handed out. The token also tells whether the
    /// user must change the password and in how many days it expires.
    /// </summary>
    public static async Task<JwtToken<ReviewerUser>> GenerateToken(ReviewerUser user,
      ElasticIdentityOptionsStore<ReviewerUser, ReviewerRole> elasticIdentityOptionsStore,
      UserManager<ReviewerUser> userManager, bool refreshToken)
    {
      var config = await elasticIdentityOptionsStore.GetAsync().ConfigureAwait(false);
      var roles = await userManager.GetRolesAsync(user).ConfigureAwait(false);

      var token = new JwtToken<ReviewerUser>(user, roles.ToList(), config.TokenExpiration, config.SessionTimeout)
      {
        Roles = roles,
        ChangePassword = user.MustChangePassword,
        LastLogin = user.LastLogin,
        ActiveUserManagement = config.ActiveUserManagement
      };

      if (!user.PasswordNeverExpires && config.Password != null && config.Password.PasswordExpirationInDays > 0 && user.SetPasswordDate.HasValue)
      {
        var expiry = user.SetPasswordDate.Value.AddDays(config.Password.PasswordExpirationInDays);
        token.ChangePasswordInDays = Math.Max(0, (int)Math.Ceiling((expiry - DateTimeOffset.Now).TotalDays));
      }

      if (!refreshToken)
      {
        token.RefreshToken = null;
      }

      return token;
    }
  }
}
