/*
 * Holds an end record's tick count, timestamp, trailer time and recording statuses.
 */
using System;
using System.Collections.Generic;

namespace Evritor.Data.Uhh.FileRecord;

public class UhhEndRecord
{
  public const uint Id = 0x0101;

  public ulong Ticks { get; set; }

  public DateTimeOffset Timestamp { get; set; }

  public ulong TrailerTime { get; set; }

  /// <summary>
  /// A set, so each recording status appears at most once.
  /// </summary>
  public HashSet<RecordingStatus> RecStatus { get; set; } = null!;
}
