/*
 * Holds a channel's pen colour, zone and trace flags, plus a list of status bits.
 */
using System.Collections.Generic;

namespace Evritor.Data.Uhh.FileRecord;

public class UhhBoolDataSample
{
  public bool PenColourAb { get; set; }

  public bool ZoneAb { get; set; }

  public bool TraceEnabled { get; set; }

  public List<bool> StatusBit { get; set; } = null!;
}
