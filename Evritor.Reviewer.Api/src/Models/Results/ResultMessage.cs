namespace Evritor.Reviewer.Api.Models
{
  /// <summary>
  /// A message answered as an object, such as the reason a request was refused.
  /// </summary>
  public class ResultMessage<T>
  {
    public ResultMessage(T message)
    {
      Message = message;
    }

    public T Message { get; set; }
  }
}
