/*
 * Pairs one recorded channel value with its status.
 */
namespace Evritor.Data.Uhh.FileRecord;

public class ChannelValue
{
  public double Value { get; set; }

  public StatusType Status { get; set; }
}
