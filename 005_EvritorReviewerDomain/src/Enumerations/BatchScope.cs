namespace Evritor.Reviewer.Domain.Enumerations;

/// <summary>
/// Values are explicit, so keep them stable.
/// </summary>
public enum BatchScope
{
    Group = 0,
    Instrument = 1
}
