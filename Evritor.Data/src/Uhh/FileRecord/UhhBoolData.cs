/*
 * Holds a channel's pen colour, zone, trace-enabled and unused flags.
 */
namespace Evritor.Data.Uhh.FileRecord;

public class UhhBoolData
{
  public bool PenColourAb { get; set; }

  public bool ZoneAb { get; set; }

  public bool TraceEnabled { get; set; }

  public bool Unused { get; set; }
}
