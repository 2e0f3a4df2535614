/*
 * One recorded reading: a point value or min and max, with status and display flags.
 */
using Evritor.Reviewer.Common;

namespace Nordemex.Bridge.Reviewer;

public class Value
{
	/// <summary>
	/// Defaults to DateTime.MinValue until set.
	/// </summary>
	public DateTime Recorded { get; set; } = DateTime.MinValue;
	public bool IsAggregated { get; set; }
	public bool HasValue { get; set; }
	public double Min { get; set; }
	public double Max { get; set; }
	public double PointValue { get; set; }
	public StatusType Status { get; set; }
	/// <summary>
	/// Defaults to true, while the other bools here default to false.
	/// </summary>
	public bool TraceEnabled { get; set; } = true;
	public bool AlternativeColour { get; set; }
	public bool AlternativeSpanZoneScale { get; set; }
}
