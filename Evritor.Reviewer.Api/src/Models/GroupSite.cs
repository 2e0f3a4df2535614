/*
 * A group identifier paired with a flag saying whether that group is selected.
 */
using System.Diagnostics.CodeAnalysis;

namespace Evritor.Reviewer.Api.Models;

[ExcludeFromCodeCoverage]
public class GroupSite
{
    public string GroupId { get; set; }
    public bool Selected { get; set; }
}
