using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Evritor.Reviewer.Common;
using NextGen.LicenseManager.Api.Models;
using Zentitle.Licensing.Client;

namespace NextGen.LicenseManager.Api.Services
{
    public static class Brick
    {
        private const int ThreadJoinWaitTime = 30000;
        /// <summary>
        /// Pads the shared product version with a zero on each side, so "5" becomes "050".
        /// </summary>
        private static string ProductVersion = string.Concat("0", ReviewerFeatures.ProductVersion, "0");

        private static readonly Mutex Mutex = new ();

        public enum ReviewerMode
        {
            Foundation = 0,
            Enterprise = 1,
            Trial = 2,
            Disabled = 3,
            Reviewer = Enterprise,
            LicenseError = Disabled,
            Simple = Enterprise,
            CDA = 7,
            Kiosk = 8,
            OperatorLedGroupSelection = 9,
            BASE = 10,
            Advanced = Enterprise,
            STANDALONE_FULL = 12,
            DemoMode = Trial,
            ReviewerOptimized = Enterprise,
        }

        private static LicenseService?_licenseService;
        public static LicenseService licenseService
        {
            get
            {
                if (_licenseService == null)
                {
                    _licenseService = new LicenseService();
                }

                return _licenseService;
            }
        }

        public static List<FeatureModel> Features
        {
            get
            {
                var isValid = Softwares.Instance.Activation.State == ActivationState.Valid;
                // A non-Valid activation yields an empty list; otherwise only features whose
                // Status is true are returned.
                return isValid ? (
                    Softwares.Instance.Activation.Features.Count() == 0
                        ? new List<FeatureModel>()
                        : licenseService.Zentitle2ToFeatureModel(
                            Softwares.Instance.Activation.Info.Features, isValid)
                ).Where(x => x.Status).ToList() : new List<FeatureModel>();
            }
        }

        public static ReviewerMode Mode
        {
            get
            {
                var isValid = Softwares.Instance.Activation.State == ActivationState.Valid;
                // Features are mapped even when the activation is not Valid, but the result is
                // only consulted under a Valid state.
                var items = Softwares.Instance.Activation.Features.Count() == 0
                        ? new List<FeatureModel>()
                        : licenseService.Zentitle2ToFeatureModel(
                            Softwares.Instance.Activation.Info.Features, isValid);
                if (isValid)
                {
                    // Enterprise is tested before Foundation, so an activation enabling both
                    // reports Enterprise.
                    if (items.Any(x => (x.Code == ReviewerFeatures.EvritorDataReviewerEnterprise) && x.Status))
                    {
                        return ReviewerMode.Enterprise;
                    }
                }
                if (isValid)
                {
                    if (items.Any(x => (x.Code == ReviewerFeatures.EvritorDataReviewerFundation) && x.Status))
                    {
                        return ReviewerMode.Foundation;
                    }
                }
                // Trial is never produced here; a non-Valid state or no enabled edition feature
                // gives Disabled.
                return ReviewerMode.Disabled;
            }
        }

        public static async Task<ReviewerMode> GetMode()
        {
            return Mode;
        }

        public class FeatureStatus
        {
            public string Name { get; set; }
            public string Version { get; set; }
            public bool IsEnabled { get; set; }
            public bool IsTrial { get; set; }
            public int ExpirationInDays { get; set; }
        }
    }
}
