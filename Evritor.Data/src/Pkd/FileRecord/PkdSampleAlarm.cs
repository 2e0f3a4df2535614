/*
 * Alarm state of one sample: its acknowledged and active flags.
 */
namespace Evritor.Data.Pkd.FileRecord
{
	public class PkdSampleAlarm
	{
		public bool Ack { get; set; }
		public bool Active { get; set; }
	}
}
