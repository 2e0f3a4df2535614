using System.Collections.Generic;

namespace Evritor.Reviewer.Api.Controllers.Addons
{
    /// <summary>
    /// Top-level listing of compliance features, grouped for display.
    /// </summary>
    public class CfrFeatureListModel
    {
        /// <summary>
        /// Allow user to browse the detail supported CFR features list.
        /// </summary>
        public bool EnableFeatureDetail { get; set; }

        /// <summary>
        /// CFR Features Group List
        /// </summary>
        public List<CfrFeatureGroupModel> CfrFeatureGroups { get; set; }
    }

    /// <summary>
    /// One group of compliance features, with the name, description and icon shown in the group
    /// header.
    /// </summary>
    public class CfrFeatureGroupModel
    {
        /// <summary>
        /// CFR Group Name
        /// </summary>
        public string GroupName { get; set; }

        /// <summary>
        /// CFR Group Description
        /// </summary>
        public string GroupDescription { get; set; }

        /// <summary>
        /// SVG string of group icon
        /// </summary>
        public string GroupIcon { get; set; }

        /// <summary>
        /// List of CFR features under the group
        /// </summary>
        public List<CfrFeatureModel> CfrFeatures { get; set; }
    }

    /// <summary>
    /// A single feature entry. The property names are kept as spelled because they form the
    /// serialised field names.
    /// </summary>
    public class CfrFeatureModel
    {
        /// <summary>
        /// CFR Feature Name
        /// </summary>
        public string FeartureName { get; set; }

        /// <summary>
        /// CFR Feature Description
        /// </summary>
        public string FeartureDescription { get; set; }
    }
}
