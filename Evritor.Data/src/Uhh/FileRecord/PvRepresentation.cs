/*
 * Describes how a process value is stored: byte count, float type and value configuration.
 */
namespace Evritor.Data.Uhh.FileRecord;

public class PvRepresentation
{
  public byte NoOfBytes { get; set; }
  public FloatType FloatType { get; set; }
  public ChannelValueConfiguration ChannelValueConfiguration { get; set; }
}
