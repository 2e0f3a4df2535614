/*
 * Start to End time range used to query instruments.
 */
using Evritor.Reviewer.Common;

namespace Nordemex.Bridge.Reviewer;

public class InstrumentQuery
{
    public DateTime Start { get; set; }
    public DateTime End { get; set; }
}
