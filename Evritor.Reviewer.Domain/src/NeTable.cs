namespace Evritor.Reviewer.Domain
{
    /// <summary>
    /// A table of a group card; the group filter returns each card with an empty list of them.
    /// </summary>
    public class NeTable
    {
    }
}
