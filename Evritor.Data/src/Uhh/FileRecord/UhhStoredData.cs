/*
 * Holds the stored-data description of every channel in a record.
 */
using System.Collections.Generic;

namespace Evritor.Data.Uhh.FileRecord;

public class UhhStoredData
{
  public List<UhhChannelStoredData> ChannelStoredData { get; set; } = null!;
}
