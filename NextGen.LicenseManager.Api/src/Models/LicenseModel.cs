/*
 * License state returned by the license endpoints, holding activation identifiers, status flags,
 * trial timing and the feature list.
 */
using System;
using System.Collections.Generic;

namespace NextGen.LicenseManager.Api.Models
{
    public class LicenseModel
    {
        /// <summary>
        /// Features starts as an empty list, so callers can add to it or enumerate it without a
        /// null check.
        /// </summary>
        public LicenseModel()
        {
            Error = false;
            Features = new List<FeatureModel>();
        }

        public string ComputerId { get; set; }

        public string Code { get; set; }

        public string ActivationCode { get; set; }

        public bool LicenseLoaded { get; set; }

        public bool LicenseActive { get; set; }

        public bool LicenseWasActivatedOnline { get; set; }

        public int LicenseStatus { get; set; }

        public string LicenseStatusDescription { get; set; }

        public bool Error { get; set; }

        public string ErrorStatus { get; set; }

        public bool Trial { get; set; }

        public int TrialExpiresinSecs { get; set; }

        public DateTime TrialExpiryDate { get; set; }

        public List<FeatureModel> Features { get; set; }
    }
}
