/*
 * Holds a segment record: software version, instrument, group and batch names, and point types. It
 * also holds the A and B intervals, trend units, language, country and time zone rules. Grid
 * settings and the other instrument's addresses complete it.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Evritor.Data.Uhh.FileRecord;

public class UhhSegmentRecord
{
  public const uint Id = 0x0103;
  public string SwVersion { get; set; } = null!;
  public int NameProperties { get; set; }
  public string InstrumentName { get; set; } = null!;
  public string GroupName { get; set; } = null!;
  public string BatchName { get; set; } = null!;
  public int NumPts { get; set; }
  /// <summary>
  /// One entry per point, matching NumPts when read from a well-formed record.
  /// </summary>
  public List<PointType> SampleTypes { get; set; } = null!;
  public ulong IntervalA { get; set; }
  public ulong IntervalB { get; set; }
  /// <summary>
  /// Gets or sets the trend units.
  /// </summary>
  /// <value>
  /// The trend units.
  /// </value>
  public byte TrendUnits { get; set; }
  /// <summary>
  /// Unlike most string properties here, Language, Country, TzId, OtherMacAddr and OtherInstAddr
  /// have no initialiser and start as null.
  /// </summary>
  public string Language { get; set; }
  public string Country { get; set; }

  public string TzId { get; set; }
  public int TzOffset { get; set; }
  public string TzDstStart { get; set; } = null!;
  public string TzDstEnd { get; set; } = null!;
  public bool TzDstUse { get; set; }
  /// <summary>
  /// The grid fields describe the chart grid's type, divisions and scale. The B-suffixed span and
  /// zone values give a second set of limits alongside the unsuffixed ones.
  /// </summary>
  public GridType GridType { get; set; }
  public byte GridDivsOrDecades { get; set; }
  public byte GridMinorDivs { get; set; }
  public GridScaleType GridScaleType { get; set; }
  public double GridSpanLow { get; set; }
  public double GridSpanHigh { get; set; }
  public double GridZoneLow { get; set; }
  public double GridZoneHigh { get; set; }
  public double GridSpanLowB { get; set; }
  public double GridSpanHighB { get; set; }
  public double GridZoneLowB { get; set; }
  public double GridZoneHighB { get; set; }
  public string OtherMacAddr { get; set; }
  public string OtherInstAddr { get; set; }
}
