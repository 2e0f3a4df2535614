/*
 * Record id 6: a timestamped text entry with an alarm type, acknowledge and active flags, and a
 * channel id.
 */
using System;

namespace Evritor.Data.Pkd.FileRecord
{
	public class PkdTextDataRecord
	{
		public const int Id = 6;

		public DateTimeOffset Timestamp { get; set; }
		public String Text { get; set; }
		public PkdAlarmType PkdAlarmType { get; set; }
		public bool AlarmAcknowledge { get; set; }
		public int ChannelId { get; set; }
		public bool AlarmActive { get; set; }
	}
}
