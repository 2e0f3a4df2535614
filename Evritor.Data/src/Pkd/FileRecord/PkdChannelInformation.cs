/*
 * Pairs a channel's value type with its value format, defaulting to a real channel in Format87.
 */
namespace Evritor.Data.Pkd.FileRecord;

public class PkdChannelInformation
{
	public PkdChannelInformation(PkdPvType pvType = PkdPvType.RealChannel, PkdPvFormat pvFormat = PkdPvFormat.Format87)
	{
		this.PvType = pvType;
		this.PvFormat = pvFormat;
	}

	public PkdPvType PvType { get; set; }

	public PkdPvFormat PvFormat { get; set; }
}
