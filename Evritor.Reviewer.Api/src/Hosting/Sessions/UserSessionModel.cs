using System;

namespace Evritor.Reviewer.Api.Hosting.Sessions
{
  /// <summary>
  /// One session as the session list shows it: a browser session or an OPC UA client session.
  /// </summary>
  public class UserSessionModel
  {
    public bool IsOpcUa { get; set; }
    public string UserAgent { get; set; }
    public string IpFrom { get; set; }
    public string LastAction { get; set; }
    public DateTime StartedAt { get; set; }
    public DateTime LastActionAt { get; set; }
  }
}
