/*
 * Holds a batch stop record: tick count, stop time and who actioned it.
 */
using System;

namespace Evritor.Data.Uhh.FileRecord;

public class UhhBatchStopRecord
{
  public const uint Id = 283;

  public ulong Ticks { get; set; }

  public DateTimeOffset StopTime { get; set; }

  public string ActionedBy { get; set; } = null!;

}
