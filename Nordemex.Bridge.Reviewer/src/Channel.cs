/*
 * Display settings for one recording channel: name, number, units, type, active texts and number
 * formatting, plus two ChannelMode settings, normal and alternative.
 */
using Evritor.Reviewer.Common;

namespace Nordemex.Bridge.Reviewer;

public class Channel
{
	public String? ChannelNumber { get; set; }
	public String? ChannelName { get; set; }
	public String? Units { get; set; }
	/// <summary>
	/// Both modes are nullable, so a channel may carry neither, one or both.
	/// </summary>
	public ChannelMode? NormalMode { get; set; }
	public ChannelMode? AlternativeMode { get; set; }
	public bool Active { get; set; }
	public ChannelType ChannelType { get; set; }
	public ChannelSubType ChannelSubType { get; set; }
	public String? ActiveText { get; set; }
	public String? InactiveText { get; set; }
	public bool UseScientificNotation { get; set; }
	public int NumberOfDecimalPlaces { get; set; }
	public int PvDisplayFormat { get; set; }
}

/// <summary>
/// Colour, span and zone limits and a log-scale flag for one channel mode; the limits are plain
/// doubles with no range checks.
/// </summary>
public class ChannelMode
{
	public string? Color { get; set; }
	public double SpanHigh { get; set; }
	public double SpanLow { get; set; }
	public double ZoneHigh { get; set; }
	public double ZoneLow { get; set; }

	public bool IsLogarithmic { get; set; }
}
