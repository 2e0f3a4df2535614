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
    Validated,

    /// <summary>
    /// Names the Reviewer data layer uses.
    /// </summary>
    Downloaded = 7,
    Open = 8,
    Raised = 9,
    RejectOpen = 10,
    Review = 11
}
