/*
 * Pairs a numeric site Id with a Selected flag.
 */
namespace Evritor.Reviewer.Api.Models;

public class DatasourceSite
{
    public int Id { get; set; }

    public bool Selected { get; set; }
}
