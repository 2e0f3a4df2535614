/*
 * Holds a channel's sample values together with its pen colour, zone and trace flags.
 */
using System.Collections.Generic;

namespace Evritor.Data.Uhh.FileRecord;

public class ChannelData
{
  public List<ChannelValue> Values { get; set; } = null!;

  public bool PenColourAb { get; set; }

  public bool ZoneAb { get; set; }

  public bool TraceEnabled { get; set; }
}
