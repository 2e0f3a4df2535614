/*
 * Holds a single alarm record: timestamp, alarm number and its active and unacknowledged flags.
 */
using System;

namespace Evritor.Data.Uhh.FileRecord;

public class UhhSingleAlarmRecord
{
  /// <summary>
  /// The four id constants let one type stand for four record kinds, one per alarm state change.
  /// </summary>
  public const uint NoChangeId = 276;
  public const uint ActiveUnackedId = 277;
  public const uint InactiveAckedId = 278;
  public const uint ActiveAckedId = 279;

  public DateTimeOffset Timestamp { get; set; }

  public int Alarm { get; set; }

  public UhhAlarmData Data { get; set; } = null!;
}
