namespace Evritor.Reviewer.Domain.Enumerations;

/// <summary>
/// Values are implicit, so append new members at the end.
/// </summary>
public enum BatchStatusType
{
    None,
    Annotated,
    Approved,
    Reviewed,
    Released,
    Failed,
    Validated
}
