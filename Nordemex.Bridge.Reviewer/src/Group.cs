/*
 * Named group with the start and end of its time span.
 */
using Evritor.Reviewer.Common;

namespace Nordemex.Bridge.Reviewer;

public class Group
{
	public String? Name { get; set; }
	public DateTime Start { get; set; }
	public DateTime End { get; set; }
}
