using System.Collections.Generic;

namespace Evritor.Data.Uhh.FileRecord;

/// <summary>
/// Channel configuration; the four Id constants select real, derived, totaliser or counter channel
/// header records.
/// </summary>
public class ChannelHeader
{
  public const uint RealChannelId = 0x0104;
  public const uint DerivedChannelId = 0x0105;
  public const uint TotaliserChannelId = 0x0106;
  public const uint CounterChannelId = 0x0107;

  /// <summary>
  /// Channel number as stored in the file.
  /// </summary>
  public uint ChanNo { get; set; }
  /// <summary>
  /// Gets or sets the type of the uhh.
  /// </summary>
  /// <value>
  /// The type of the uhh.
  /// </value>
  public ChannelType ChanType { get; set; }
  /// <summary>
  /// Gets or sets the ab pars.
  /// </summary>
  /// <value>
  /// The ab pars.
  /// </value>
  public List<AbBlock> AbPars { get; set; } = null!;

  /// <summary>
  /// How the channel's process values are encoded in sample records.
  /// </summary>
  public PvRepresentation PvRep { get; set; } = null!;
  public double PvOffset { get; set; }
  public PvDisplayFormat PvFmt { get; set; }
  public byte PvDecPl { get; set; }
  public string Descriptor { get; set; } = null!;
  public string Units { get; set; } = null!;
  public string Active { get; set; } = null!;
  public string Inactive { get; set; } = null!;
  /// <summary>
  /// Number of alarms configured for the channel; AlarmTypes holds one type per alarm.
  /// </summary>
  public byte NumAlms { get; set; }
  public List<UhhAlarmType> AlarmTypes { get; set; } = null!;
  public byte ScaleDivsMinorA { get; set; }
  public byte ScaleDivsMinorB { get; set; }
  public string Block { get; set; } = null!;
  public string Field { get; set; } = null!;
  public string Subfield { get; set; } = null!;
}
