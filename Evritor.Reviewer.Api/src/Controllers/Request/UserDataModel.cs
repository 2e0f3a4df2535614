namespace Evritor.Reviewer.Api.Controllers.Request
{
  /// <summary>
  /// A value the browser keeps in the user's profile under a key.
  /// </summary>
  public class UserDataModel
  {
    public string Key { get; set; }
    public object Data { get; set; }
  }
}
