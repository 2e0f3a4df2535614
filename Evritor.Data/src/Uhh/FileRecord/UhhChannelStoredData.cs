/*
 * Holds how a channel's value is stored: byte count, boolean-data flag and value configuration.
 */
namespace Evritor.Data.Uhh.FileRecord;

public class UhhChannelStoredData
{
  public int NoOfBytes { get; set; }

  public bool BooleanData { get; set; }

  public ChannelValueConfiguration ValueConfiguration { get; set; }
}
