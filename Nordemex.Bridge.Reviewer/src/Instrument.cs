/*
 * Instrument identified by name and MAC address, with its groups.
 */
using Evritor.Reviewer.Common;

namespace Nordemex.Bridge.Reviewer;

public class Instrument
{
	public String? Name { get; set; }
	public String? MacAddr { get; set; }
	public List<Group>? Groups { get; set; }
}
