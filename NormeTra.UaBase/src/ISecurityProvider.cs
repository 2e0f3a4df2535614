using NormeTra.UaSchema;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Creates the security objects of the stack: crypto providers, certificate stores,
    /// validators, factories and secure channels.
    /// </summary>
    public interface ISecurityProvider
    {
        /// <summary>Creates the crypto provider of a security policy.</summary>
        ICryptoProvider CreateCryptoProvider(CryptoProviderSettings settings);

        /// <summary>Creates a certificate factory.</summary>
        ICertificateFactory CreateCertificateFactory();

        /// <summary>Opens a certificate store.</summary>
        ICertificateStore CreateCertificateStore(string storePath, bool noPrivateKeys, bool readOnly = false);

        /// <summary>Opens a certificate store.</summary>
        ICertificateStore CreateCertificateStore(CertificateStoreSettings settings);

        /// <summary>Creates a certificate validator.</summary>
        ICertificateValidator CreateCertificateValidator(CertificateValidatorSettings settings);

        /// <summary>Creates the security layer of a connection.</summary>
        ISecureChannel CreateSecureChannel(SecureChannelSettings settings);

        /// <summary>Sets the security level of an endpoint from its security mode and policy.</summary>
        void SetSecurityLevel(ApplicationInstanceBase application, EndpointDescription description);
    }
}
