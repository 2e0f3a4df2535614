/*
 * Pairs a batch field's descriptor with its recorded data text.
 */
namespace Evritor.Data.Uhh.FileRecord;

public class BatchField
{
  public string Descriptor { get; set; } = null!;

  public string Data { get; set; } = null!;
}
