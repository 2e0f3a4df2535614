/*
 * One channel's decoded value, status, alarm states and flags within a standard data record.
 */
namespace Evritor.Data.Pkd.FileRecord;
public class PkdChannelData
{
	public double  Value { get; set; }

	public StatusType Status { get; set; }

	public PkdChannelAlarms ChannelAlarms { get; set; }

	public PkdBoolData BoolData { get; set; }
}
