using System;
using System.IdentityModel.Tokens.Jwt;

namespace Evritor.Reviewer.Api.Hosting.Authentication
{
  /// <summary>
  /// A token given up before its expiry (the browser closed), refused from then on.
  /// </summary>
  public class Revoked
  {
    public JwtSecurityToken Token { get; set; }

    /// <summary>
    /// When the token was given up, in UTC.
    /// </summary>
    public DateTime Date { get; set; }
  }
}
