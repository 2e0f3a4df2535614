/*
 * Builds the licensing view returned to clients from a LicensedFeaturesResult, copying its mode,
 * version, auto-login flag and feature list. A null result is accepted and leaves every member at
 * its default: null strings, a null list and false. GetFeatureList can translate license feature
 * codes into the names of the matching ReviewerFeatures fields.
 */
using System.Reflection;
using Evritor.Reviewer.Api.Models.Results;
using Evritor.Reviewer.Common;
using NextGen.LicenseManager.Api.Models;

namespace Evritor.Reviewer.Api.Models;

public class LicensingFeaturesModel
{
    public LicensingFeaturesModel(LicensedFeaturesResult licenseResult)
    {
        if (licenseResult != null)
        {
            Mode = licenseResult.Mode;
            ReviewerVersion = licenseResult.ReviewerVersion;
            AutoLoginDefaultPassword = licenseResult.AutoLoginDefaultPassword;
            var dicReviewerFeatures =
                typeof(ReviewerFeatures).GetFields().ToDictionary(x => x.Name, x => x.GetValue(null));
            Features = licenseResult.Features;
        }
    }

    public string Mode { get; set; }
    public string ReviewerVersion { get; set; }

    public List<FeatureModel> Features { get; set; }

    public bool AutoLoginDefaultPassword;

    /// <summary>
    /// For each licensed feature it looks for the ReviewerFeatures entry whose value, as a string,
    /// equals the feature's Code regardless of case, and emits a new FeatureModel whose Code is
    /// that entry's key. For example, a key "X" with the value "abc" matches the code "ABC" and
    /// yields Code "X". Codes with no match are dropped, and a null or empty feature list gives an
    /// empty list.
    /// </summary>
    private List<FeatureModel> GetFeatureList(LicensedFeaturesResult licenseResult,
        Dictionary<string, object> reviewerFeatures)
    {
        List<FeatureModel> result = new List<FeatureModel>();
        if (licenseResult.Features != null && licenseResult.Features.Any())
        {
            foreach (FeatureModel featureModel in licenseResult.Features)
            {
                var featureName = reviewerFeatures.FirstOrDefault(x =>
                    x.Value.ToString()!.ToLowerInvariant() == featureModel.Code.ToLowerInvariant()).Key;
                if (featureName != null && featureName != string.Empty)
                {
                    result.Add(new FeatureModel()
                    {
                        Code = featureName
                    });
                }
            }
        }

        return result;
    }
}
