/*
 * Query parameters for messages: instrument name, MAC address, group, a time range and a list of
 * MessageType values.
 */
using Evritor.Reviewer.Common;

namespace Nordemex.Bridge.Reviewer;

public class MessageQuery
{
	public String? InstrumentName { get; set; }
	public String? MacAddr { get; set; }
	public String? GroupName { get; set; }
	public List<MessageType>? MessageTypes { get; set; }
	public DateTime Start { get; set; }
	public DateTime End { get; set; }
}
