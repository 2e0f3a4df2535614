namespace Evritor.Reviewer.Api.Controllers.Request
{
  /// <summary>
  /// Sent when the user logs out or the browser closes: the token given up, and whether the
  /// session ended by time-out.
  /// </summary>
  public class LogoutInfo
  {
    public string Token { get; set; }
    public bool Timeout { get; set; }
  }
}
