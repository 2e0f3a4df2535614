using System;

namespace NormeTra.UaBase
{
    /// <summary>
    /// The result of a licence check.
    /// </summary>
    public enum LicenseActivationStatus
    {
        /// <summary>A valid licence for the product was found (Good).</summary>
        Activated = 0,

        /// <summary>No valid licence: the application runs in demo (evaluation) mode.</summary>
        Demo = 1,

        /// <summary>The licence has expired.</summary>
        Expired = 2
    }

    /// <summary>
    /// Checks the licence of an application against the licences loaded with
    /// <see cref="ApplicationLicenseManager.AddProcessLicenses"/>.
    /// </summary>
    public static class LicenceManager
    {
        /// <summary>
        /// Checks the licence of the product.
        /// </summary>
        /// <param name="productKey">The product key the licence must be issued for; null for the built-in key.</param>
        /// <param name="isServer">Whether the application runs a server (else a client).</param>
        /// <param name="productUri">The product URI of the application.</param>
        /// <param name="license">The licence found, null when there is none.</param>
        /// <returns>Activated when a licence for the product and role is valid now.</returns>
        public static LicenseActivationStatus CheckLicense(string productKey, bool isServer, string productUri, out ApplicationLicense license)
        {
            license = null;

            try
            {
                license = ApplicationLicenseManager.FindLicense(productKey);
            }
            catch (Exception e)
            {
                // A key or licence that cannot be read counts as no licence.
                TraceBase<TraceStackModuleInfo>.Warning(e, "Licence check failed.");
                license = null;
            }

            if (license == null)
            {
                return LicenseActivationStatus.Demo;
            }

            if (license.ExpiryDate != DateTime.MinValue && license.ExpiryDate < DateTime.UtcNow)
            {
                return LicenseActivationStatus.Expired;
            }

            // A trial licence, or one for the other role or another product, runs in demo mode.
            if (license.IsTrial || (isServer ? !license.ServerSDK : !license.ClientSDK))
            {
                return LicenseActivationStatus.Demo;
            }

            var licensedProductUri = isServer ? license.ProductUriServer : license.ProductUriClient;

            if (!string.IsNullOrEmpty(licensedProductUri) && licensedProductUri != productUri)
            {
                TraceBase<TraceStackModuleInfo>.Warning("The licence is issued for the product {0}, not {1}.", licensedProductUri, productUri);
                return LicenseActivationStatus.Demo;
            }

            return LicenseActivationStatus.Activated;
        }
    }
}
