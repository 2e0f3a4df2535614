/*
 * Display settings for a channel between Start and End. They cover colour, units, status, value
 * range and number formatting, plus texts for digital 0 and 1, an interval, and the UseAParsColour
 * and UseAParsRange flags.
 */
using System;

namespace Evritor.Reviewer.Domain.Channels;

public class ChannelMode
{
    public string Color { get; set; }
    public string Units { get; set; }
    public string Status { get; set; }
    public bool UseAParsColour { get; set; }
    public bool UseAParsRange { get; set; }
    public DateTime Start { get; set; }
    public DateTime End { get; set; }
    public ChannelValueRange Range { get; set; }
    public bool UseScientificNotation { get; set; }
    public int NumberOfDecimalPlaces { get; set; }
    public int PvDisplayFormat { get; set; }
    public string DigitalDisplayText0 { get; set; }
    public string DigitalDisplayText1 { get; set; }
    public int Interval { get; set; }
}
