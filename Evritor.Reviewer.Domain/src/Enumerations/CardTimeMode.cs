namespace Evritor.Reviewer.Domain.Enumerations;

/// <summary>
/// How a group card shows its times; the group filter casts the group record's number to it.
/// </summary>
public enum CardTimeMode
{
}
