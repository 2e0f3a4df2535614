/*
 * Counter channel header with channel number, value format, descriptor, tag and units, filled by
 * PkdRecordReader.ParseCounterHeader.
 */
namespace Evritor.Data.Pkd.FileRecord;
public class PkdCounterHeader
{
	/// <summary>
	/// Record id that PkdFileImporter's switch uses to select counter header parsing. The other
	/// record ids there are literal numbers.
	/// </summary>
	public const int Id = 4;

	public PkdCounterHeader(int channelNumber = 0, PkdPvFormat pvFormat = PkdPvFormat.Format87, string descriptor = "", string tag = "", string units = "")
	{
		this.ChannelNumber = channelNumber;
		this.PvFormat = pvFormat;
		this.Descriptor = descriptor;
		this.Tag = tag;
		this.Units = units;
	}

	public int ChannelNumber { get; set; }

	public PkdPvFormat PvFormat { get; set; }

	public string Descriptor { get; set; }

	public string Tag { get; set; }

	public string Units { get; set; }
}
