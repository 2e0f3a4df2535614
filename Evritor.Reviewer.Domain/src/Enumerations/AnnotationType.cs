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
    UsrDefined = Annotate
}
