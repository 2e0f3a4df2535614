/*
 * Holds a message record: timestamp, text, categories, alarm active and acknowledge flags, channel
 * ids and an alarm type.
 */
using System;
using System.Collections.Generic;

namespace Evritor.Data.Uhh.FileRecord;

public class UhhMessageRecord
{
  public const uint Id = 280;

  public DateTimeOffset Timestamp { get; set; }
  public string Message { get; set; } = null!;
  public List<MessageCategories> CategoryList { get; set; } = null!;
  public bool AlarmActive { get; set; }
  public bool AlarmAcknowledge { get; set; }
  public List<int> ChannelIds { get; set; } = null!;

  /// <summary>
  /// Starts as UhhAlarmType.Unknown, so a message with no alarm type set still has a defined value.
  /// </summary>
  public UhhAlarmType UhhAlarmType1 { get; set; } = UhhAlarmType.Unknown;
}
