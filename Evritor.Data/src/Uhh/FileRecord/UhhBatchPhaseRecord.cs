/*
 * Holds a batch phase record: timestamp, phase number and name, who actioned it, and an offset.
 */
using System;

namespace Evritor.Data.Uhh.FileRecord;

public class UhhBatchPhaseRecord
{
  public const uint Id = 286;

  public DateTimeOffset Timestamp { get; set; }

  public int PhaseNo { get; set; }

  public string PhaseName { get; set; } = null!;

  public string ActionedBy { get; set; } = null!;

  public ulong Offset { get; set; }
}
