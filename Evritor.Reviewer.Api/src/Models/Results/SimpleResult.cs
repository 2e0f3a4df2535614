namespace Evritor.Reviewer.Api.Models
{
  /// <summary>
  /// A single value answered as an object, so the browser reads it from the same field whatever
  /// its type.
  /// </summary>
  public class SimpleResult<T>
  {
    public SimpleResult(T result)
    {
      Result = result;
    }

    public T Result { get; set; }
  }
}
