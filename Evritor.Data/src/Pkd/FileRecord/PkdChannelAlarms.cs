/*
 * Alarm states for one channel, with four entries for real and math channels.
 */
using System.Collections.Generic;

namespace Evritor.Data.Pkd.FileRecord;
public class PkdChannelAlarms
{
	public List<PkdSampleAlarm> Alarms { get; set; }
}
