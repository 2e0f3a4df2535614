namespace Evritor.Reviewer.Domain.Enumerations;

/// <summary>
/// Values are implicit, so reordering changes their integers.
/// </summary>
public enum ChannelType
{
    RealChannel,
    DerivedChannel,
    TotaliserChannel,
    CounterChannel,

    /// <summary>
    /// Other names for the four kinds: the export tables' and the Modbus channels' (suffixes r, d, t, c).
    /// </summary>
    Real = RealChannel, Derived = DerivedChannel, Totaliser = TotaliserChannel, Counter = CounterChannel,
    Reading = RealChannel, Digital = DerivedChannel, Text = TotaliserChannel, Computed = CounterChannel
}
