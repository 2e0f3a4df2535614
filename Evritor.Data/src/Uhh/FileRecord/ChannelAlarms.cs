/*
 * Holds a channel's list of alarm states as active and unacknowledged flags.
 */
using System.Collections.Generic;

namespace Evritor.Data.Uhh.FileRecord;

public class ChannelAlarms
{
  public List<UhhAlarmData> Alarms { get; set; } = null!;
}
