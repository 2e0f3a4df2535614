namespace Evritor.Reviewer.Api.Hosting
{
  /// <summary>
  /// The source context under which the request pipeline's errors are logged.
  /// </summary>
  public class SerilogMiddleware
  {
  }
}
