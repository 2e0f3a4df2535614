using System;
using AspNetCore.Identity.ElasticSearch.Token;
using Evritor.Reviewer.Data;

namespace Evritor.Reviewer.Api.Hosting.Sessions
{
  /// <summary>
  /// A signed-in browser session, kept in memory from the login until the user is logged off.
  /// </summary>
  public class UserSession
  {
    public string UserName { get; set; }
    public JwtToken<ReviewerUser> Token { get; set; }
    public string UserAgent { get; set; }
    public string IpFrom { get; set; }
    public DateTime StartedAt { get; set; }

    /// <summary>
    /// The last request of the session (method and path) and when it came.
    /// </summary>
    public string LastAction { get; set; }
    public DateTime LastActionAt { get; set; }
  }
}
