/*
 * Holds a start record: sequence numbers, ticks, timestamp, leader time, time segment and
 * recording statuses.
 */
using System;
using System.Collections.Generic;

namespace Evritor.Data.Uhh.FileRecord;

public class UhhStartRecord
{
  public const uint Id = 0x0100;

  public uint UhhSeq { get; set; }

  public ulong Ticks { get; set; }

  public DateTimeOffset Timestamp { get; set; }

  public ulong LeaderTime { get; set; }

  public int TimeSeg { get; set; }

  public int SeqNo { get; set; }

  public HashSet<RecordingStatus> RecStatus { get; set; } = null!;
}
