using System.Collections.Generic;
using System.Dynamic;

namespace Evritor.Data.Uhh
{
  /// <summary>
  /// A data model for the previous channel samples and the current UHH sample data record.
  /// </summary>
  public class UhhSampleDataRecordPair
  {
    /// <summary>
    /// Gets or sets the previous.
    /// </summary>
    /// <value>
    /// The previous.
    /// </value>
    public List<FileRecord.ChannelData> PreviousSamples { get; set; }

    /// <summary>
    /// The sample record being decoded, kept alongside the preceding channel samples it is read
    /// against.
    /// </summary>
    public FileRecord.UhhSampleDataRecord Current { get; set; }
  }
}
