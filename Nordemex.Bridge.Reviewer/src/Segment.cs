/*
 * Recording time span with normal and alternative intervals, timezone offset, daylight saving
 * rules and its channel list.
 */
using Evritor.Reviewer.Common;

namespace Nordemex.Bridge.Reviewer;

public class Segment
{
	public DateTime Start { get; set; }
	public DateTime End { get; set; }
	public int NormalInterval { get; set; }
	public int AlternativeInterval { get; set; }
	public int TimezoneOffset { get; set; }
	public DaylightSavings? DaylightSavings { get; set; }
	public List<Channel>? Channels { get; set; }
}
