/*
 * Exposes product and add-on feature names as static read-only strings, each set to the Key of
 * what Utils.GetConst returns for that field's own name. FeatureList pairs every public field name
 * with its value by reflection. FeatureList is a property, not a field, so it does not list
 * itself, and a field added below appears in it automatically.
 */
using System.Collections.Generic;
using System.Linq;

namespace Evritor.Reviewer.Common
{
    public static class ReviewerFeatures
    {
        public static List<KeyValuePair<string, string>> FeatureList
        {
            get
            {
                List<KeyValuePair<string, string>> features = [];
                // For each name, the field is looked up again by name and read with
                // GetValue(null), which works because the fields are static. ToString supplies the
                // second element of each pair.
                foreach (string s in typeof(ReviewerFeatures).GetFields().Select(x => x.Name).ToList())
                {
                    string value = typeof(ReviewerFeatures).GetFields().Where(x => x.Name == s).First().GetValue(null).ToString();
                    features.Add(new KeyValuePair<string, string>(s, value));
                }
                return features;
            }
        }
        public static readonly string ProductName = Utils.GetConst(nameof(ProductName)).Key;
        public static readonly string ProductVersion = Utils.GetConst(nameof(ProductVersion)).Key;
        public static readonly string EvritorDataReviewerTrial = Utils.GetConst(nameof(EvritorDataReviewerTrial)).Key;
        public static readonly string EvritorDataReviewerEnterprise = Utils.GetConst(nameof(EvritorDataReviewerEnterprise)).Key;
        public static readonly string EvritorDataReviewerFundation = Utils.GetConst(nameof(EvritorDataReviewerFundation)).Key;
        public static readonly string TUSAddOn = Utils.GetConst(nameof(TUSAddOn)).Key;
        public static readonly string AuditorAddon = Utils.GetConst(nameof(AuditorAddon)).Key;
        public static readonly string OPCUAAddOn = Utils.GetConst(nameof(OPCUAAddOn)).Key;
        public static readonly string ReportingAddOn = Utils.GetConst(nameof(ReportingAddOn)).Key;
        public static readonly string AnalyticsAddOn = Utils.GetConst(nameof(AnalyticsAddOn)).Key;
        public static readonly string LiveDataAddOn = Utils.GetConst(nameof(LiveDataAddOn)).Key;
    }
}
