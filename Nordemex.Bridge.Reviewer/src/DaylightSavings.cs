/*
 * Daylight saving flag, with start and end rules kept as raw strings.
 */
namespace Nordemex.Bridge.Reviewer;

public class DaylightSavings
{
	public bool Use { get; set; }
	public String? StartRules { get; set; }
	public String? EndRules { get; set; }
}
