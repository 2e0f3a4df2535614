/*
 * Query parameters for one channel's values: instrument, MAC address, group, channel name or
 * number, time range and sample interval.
 */
using Evritor.Reviewer.Common;

namespace Nordemex.Bridge.Reviewer;

public class ValueQuery
{
	public String? InstrumentName { get; set; }
	public String? MacAddr { get; set; }
	public String? GroupName { get; set; }
	public String? ChannelName { get; set; }
	public String? ChannelNumber { get; set; }
	public DateTime Start { get; set; }
	public DateTime End { get; set; }
	public int SampleInterval { get; set; }
}
