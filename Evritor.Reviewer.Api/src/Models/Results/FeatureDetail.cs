/*
 * Wraps a license FeatureModel and resolves its Description on every read by finding the
 * ReviewerFeatures.FeatureList entry whose Key equals the feature's Code.
 */
using System.Linq;
using Evritor.Reviewer.Common;
using NextGen.LicenseManager.Api.Models;

namespace Evritor.Reviewer.Api.Models.Results;

public class FeatureDetail
{
    public FeatureDetail(FeatureModel featureInfo)
    {
        this.FeatureInfo = featureInfo;
    }

    public FeatureModel FeatureInfo { get; set; }

    public string Description { get
        {
            var value = string.Empty;
            value = ReviewerFeatures.FeatureList.FirstOrDefault(x => x.Key == FeatureInfo.Code).Value;
            return value;
        } }
}
