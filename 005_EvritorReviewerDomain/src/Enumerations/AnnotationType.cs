namespace Evritor.Reviewer.Domain.Enumerations;

/// <summary>
/// Values are implicit, so reordering changes their integers.
/// </summary>
public enum AnnotationType
{
    None, Annotate, Approved, Reviewed, Released, Fail,

    /// <summary>
    /// A message that is no annotation; a user's note counts as an annotation.
    /// </summary>
    NoType = None,
    ManageUserActions = None,
    UsrDefined = Annotate,

    /// <summary>
    /// Comment kinds: by an operator, by the recorder on an error, by the automatic audit, by a
    /// reviewer, and a deleted one. They come after BatchStatusType's values, so casting one to a
    /// batch status gives no status.
    /// </summary>
    Manual = 7, AutomaticError, AutomaticAudit, Reviewer, Deleted,

    /// <summary>
    /// Names the Reviewer data layer uses.
    /// </summary>
    Annotation = 12,
    BatchAbort = 13,
    BatchComplete = 14,
    EventAddEdit = 15,
    EventDelete = 16
}
