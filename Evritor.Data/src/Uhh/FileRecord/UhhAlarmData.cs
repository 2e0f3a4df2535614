/*
 * Holds one alarm's active and unacknowledged flags.
 */
namespace Evritor.Data.Uhh.FileRecord;

public class UhhAlarmData
{
  public bool Active { get; set; }
  public bool Unacknowledge { get; set; }
}
