/*
 * One timestamped message with text, a MessageType and an annotation flag.
 */
using Evritor.Reviewer.Common;

namespace Nordemex.Bridge.Reviewer;

public class Message
{
	public DateTime Created { get; set; }
	public String? Content { get; set; }
	public MessageType MessageType { get; set; }
	public Boolean IsAnnotation { get; set; }
}
