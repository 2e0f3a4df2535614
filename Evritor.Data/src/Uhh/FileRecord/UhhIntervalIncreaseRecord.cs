/*
 * Holds an interval-increase record and the amount of its increment.
 */
namespace Evritor.Data.Uhh.FileRecord;

public class UhhIntervalIncreaseRecord
{
  public const uint Id = 272;

  public ulong Increment { get; set; }

}
