using System;
using System.Threading.Tasks;
using NextGen.LicenseManager.Api.Settings;
using Zentitle.Licensing.Client;

namespace NextGen.LicenseManager.Api.Services
{
    /// <summary>
    /// The one licensing activation of this product, shared by Brick and LicenseService. It is
    /// made on first use from the product, tenant and licence server named in ZentitleOptions.
    /// </summary>
    public class Softwares
    {
        private static readonly Lazy<Softwares> _instance = new Lazy<Softwares>(() => new Softwares());

        public static Softwares Instance => _instance.Value;

        /// <summary>
        /// The activation as last loaded; Refresh replaces it.
        /// </summary>
        public IActivation Activation { get; private set; }

        private Softwares()
        {
            Activation = CreateActivation();
        }

        /// <summary>
        /// Loads the activation again, so that a state changed by Deactivate or an offline import
        /// is what State, Info and Features report afterwards.
        /// </summary>
        public Task Refresh()
        {
            Activation = CreateActivation();
            return Task.CompletedTask;
        }

        private static IActivation CreateActivation()
        {
            return new Activation(new ActivationOptions
            {
                ProductId = ZentitleOptions.ProductId,
                TenantId = ZentitleOptions.TenantId,
                LicensingApiUrl = ZentitleOptions.ZentitleUrl,
                TenantRsaKeyModulus = ZentitleOptions.TenantRsaKeyModulus,
            });
        }
    }
}
