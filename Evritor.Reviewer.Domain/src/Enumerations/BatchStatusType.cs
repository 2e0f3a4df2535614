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
    Review = 11,

    /// <summary>
    /// Names the web service's report queries use.
    /// </summary>
    Completed = 12,
    Stopped = 13,
    OutOfOrder = 14,
    DataOutOfOrder = 15,
    DataAborted = 16,
    Aborted = 17,
    Null = 18
}
