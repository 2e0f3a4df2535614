/*
 * Channel flags as read from the stream. StatusByte is not carried into PkdBoolData.
 */
namespace Evritor.Data.Pkd.FileRecord;
public class PkdChannelBoolData
{
	public bool PenColourB { get; set; }

	public bool ZoneB { get; set; }

	public bool TraceEnabled { get; set; }

	public bool StatusByte { get; set; }
}
