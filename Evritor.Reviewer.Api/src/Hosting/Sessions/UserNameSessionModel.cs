using System.Collections.Generic;

namespace Evritor.Reviewer.Api.Hosting.Sessions
{
  /// <summary>
  /// A user's open sessions; a message can be sent only to a user with a browser session.
  /// </summary>
  public class UserNameSessionModel
  {
    public string UserName { get; set; }
    public List<UserSessionModel> Sessions { get; set; }
    public bool CanSendMessage { get; set; }
  }
}
