/*
 * Query parameters naming an instrument, its MAC address and group, plus a Start to End time
 * range.
 */
using Evritor.Reviewer.Common;

namespace Nordemex.Bridge.Reviewer;

public class BatchQuery
{
	public String? InstrumentName { get; set; }
	public String? MacAddr { get; set; }
	public String? GroupName { get; set; }
	public DateTime Start { get; set; }
	public DateTime End { get; set; }
}
