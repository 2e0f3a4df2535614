/*
 * A plain data holder that pairs an optional feature name with an optional product name.
 */
namespace Evritor.Reviewer.Api.Models;

public class FeatureInfoModel
{
    public string? FeatureName { get; set; }
    public string? ProductName { get; set; }
}
