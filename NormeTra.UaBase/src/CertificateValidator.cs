/*
 * Builds the base validator's settings from one endpoint when one is given, and otherwise from the
 * application-wide stores. That way each endpoint validates against its own trusted and issuer
 * stores and uses its own certificate.
 */
namespace NormeTra.UaBase
{
    using NormeTra.UaSchema;

    public class CertificateValidator : DefaultCertificateValidator
    {
        /// <summary>
        /// The rejected store always comes from the application, even when an endpoint is given. A
        /// null settings argument leaves both check-setting fields null, and CacheAfterValidation
        /// is always set to true.
        /// </summary>
        public CertificateValidator(
            ISecurityProvider securityProvider,
            ApplicationInstanceBase application,
            UaSchema.EndpointConfiguration endpoint,
            CertificateCheckSettings settings)
            : base(securityProvider, new CertificateValidatorSettings
            {
                TrustedStore = endpoint != null
                    ? endpoint.TrustedStore
                    : application.TrustedStore,
                IssuersStore = endpoint != null
                    ? endpoint.IssuerStore
                    : application.IssuerStore,
                RejectedStore = application.RejectedStore,
                ApplicationCertificate = endpoint != null
                    ? endpoint.Certificate
                    : application.ApplicationCertificate,
                PerCertificateCheckSettings = settings?.PerCertificateSettings,
                DefaultCheckSettings = settings?.Default,
                CacheAfterValidation = true
            })
        {
        }
    }
}
