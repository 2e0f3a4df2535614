/*
 * Holds a history record: version, instrument model, MAC and instrument addresses, group number,
 * base year and ticks per second.
 */
namespace Evritor.Data.Uhh.FileRecord;

public class UhhHistoryRecord
{
  public const uint Id = 0x0102;
  public string UhhVersion { get; set; } = null!;
  public InstrumentModel InstrumentModel { get; set; }
  public string MacAddr { get; set; } = null!;
  public int GroupNo { get; set; }
  public int BaseYear { get; set; }
  /// <summary>
  /// Tick counts in other records can be turned into seconds by dividing by this rate.
  /// </summary>
  public int TicksPerSec { get; set; }
  public string InstrumentAddress { get; set; } = null!;
}
