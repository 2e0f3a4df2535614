/*
 * Holds an interval-decrease record and the amount of its decrement.
 */
namespace Evritor.Data.Uhh.FileRecord;

public class UhhIntervalDecreaseRecord
{
  public const uint Id = 273;

  public ulong Decrement { get; set; }

}
