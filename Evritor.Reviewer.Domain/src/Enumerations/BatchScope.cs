namespace Evritor.Reviewer.Domain.Enumerations;

/// <summary>
/// Values are explicit, so keep them stable.
/// </summary>
public enum BatchScope
{
    Group = 0,
    Instrument = 1,

    /// <summary>
    /// Names the Reviewer data layer uses.
    /// </summary>
    BATCH = 2,
    Overlapping = 3,
    CurrentBatch = BATCH
}
