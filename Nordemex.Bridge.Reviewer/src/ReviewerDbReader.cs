/*
 * Defines channel subtype and channel type enums; Unknown is pinned to Int32.MaxValue, apart from
 * subtypes numbered 0 to 5.
 */
using System;

namespace Nordemex.Bridge.Reviewer
{
    public enum ChannelSubType
    {
        AnalogueIn,
        DigitalIn,
        NetworkAnalogueIn,
        NetworkDigitalIn,
        AnalogueOut,
        DigitalOut,
        Unknown = Int32.MaxValue
    }

    public enum ChannelType
    {
        RealChannel,
        DerivedChannel,
        TotaliserChannel,
        CounterChannel
    }
}
