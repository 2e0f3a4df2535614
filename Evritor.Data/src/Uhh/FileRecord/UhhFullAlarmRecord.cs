/*
 * Holds a full alarm record: a timestamp and the alarm states of each channel.
 */
using System;
using System.Collections.Generic;

namespace Evritor.Data.Uhh.FileRecord;

public class UhhFullAlarmRecord
{
  public const uint Id = 275;

  public DateTimeOffset Timestamp { get; set; }

  public List<ChannelAlarms> Alarms { get; set; } = null!;

}
