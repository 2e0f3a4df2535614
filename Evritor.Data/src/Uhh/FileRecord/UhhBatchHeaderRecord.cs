using System;
using System.Collections.Generic;

namespace Evritor.Data.Uhh.FileRecord;

/// <summary>
/// Holds a batch header record: group and time segment, start flag and time, who actioned it, and
/// its batch fields. It also carries the current phase number, time, name and actioner.
/// </summary>
public class UhhBatchHeaderRecord
{
  public const uint Id = 284;

  public int GroupNo { get; set; }

  public bool Start { get; set; }

  public DateTimeOffset StartTime { get; set; }

  public int TimeSeg { get; set; }

  public string ActionedBy { get; set; } = null!;

  /// <summary>
  /// Kept as its own value alongside Fields rather than taken from the list's length.
  /// </summary>
  public ulong BatchFieldCount { get; set; }

  public List<BatchField> Fields { get; set; } = null!;

  public int PhaseNo { get; set; }

  public DateTimeOffset PhaseTime { get; set; }

  public string PhaseName { get; set; } = null!;

  public string PhaseActBy { get; set; } = null!;

}
