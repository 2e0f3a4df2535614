/*
 * Holds one sample data record: its tick count, timestamp and the data of each channel.
 */
using System;
using System.Collections.Generic;

namespace Evritor.Data.Uhh.FileRecord;

/// <summary>
/// Uhh data
/// </summary>
public class UhhSampleDataRecord
{
  public const uint Id = 0x01FC;

  public ulong Ticks { get; set; }
  public DateTimeOffset Timestamp { get; set; }
  public List<ChannelData> SampleData { get; set; } = null!;

}
