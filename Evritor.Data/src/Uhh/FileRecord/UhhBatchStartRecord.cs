/*
 * Holds a batch start record: start time, who actioned it, and the batch field count and fields.
 */
using System;
using System.Collections.Generic;

namespace Evritor.Data.Uhh.FileRecord;

public class UhhBatchStartRecord
{
  public const uint Id = 282;
  public DateTimeOffset StartTime { get; set; }

  public string ActionedBy { get; set; } = null!;

  public ulong BatchFieldCount { get; set; }

  public List<BatchField> Fields { get; set; } = null!;
}
