/*
 * Holds a reference data record: ticks, timestamp, interval, elapsed count, and the full data and
 * alarms of each channel.
 */
using System;
using System.Collections.Generic;

namespace Evritor.Data.Uhh.FileRecord;

public class UhhReferenceDataRecord
{
  public const uint Id = 274;

  public ulong Ticks { get; set; }

  public DateTimeOffset Timestamp { get; set; }

  public ulong Interval { get; set; }

  public ulong Elapsed { get; set; }

  public List<ChannelData> Data { get; set; } = null!;

  public List<ChannelAlarms> ChannelAlarms { get; set; } = null!;
}
