/*
 * Channel flags kept with each decoded sample: pen colour B, zone B, trace enabled.
 */
namespace Evritor.Data.Pkd.FileRecord;
public class PkdBoolData
{
	public bool PenColourB { get; set; }

	public bool ZoneB { get; set; }

	public bool TraceEnabled { get; set; }
}
