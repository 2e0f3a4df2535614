/*
 * Holds one display scale block of a channel: pen colour, span and zone limits, scale type and
 * major divisions.
 */
namespace Evritor.Data.Uhh.FileRecord;

public class AbBlock
{
  public UhhPenColor Color { get; set; }
  public double SpanLo { get; set; }
  public double SpanHi { get; set; }
  public float ZoneLo { get; set; }
  public float ZoneHi { get; set; }
  public AbScaleType ScaleType { get; set; }
  public byte ScaleDivsMajor { get; set; }
}
