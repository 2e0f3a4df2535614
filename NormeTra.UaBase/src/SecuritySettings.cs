using System;
using System.Collections.Generic;
using NormeTra.UaSchema;

namespace NormeTra.UaBase
{
    #region Enumerations
    /// <summary>
    /// The hash algorithm of a certificate type.
    /// </summary>
    public enum HashAlgorithm
    {
        /// <summary>Not set.</summary>
        None = 0,

        /// <summary>SHA1 (160 bits).</summary>
        SHA1 = 1,

        /// <summary>SHA256.</summary>
        SHA256 = 2,

        /// <summary>SHA384.</summary>
        SHA384 = 3,

        /// <summary>SHA512.</summary>
        SHA512 = 4
    }

    /// <summary>
    /// The public key algorithm (and key size) of a certificate type.
    /// </summary>
    public enum PublicKeyAlgorithm
    {
        /// <summary>Not set.</summary>
        None = 0,

        /// <summary>RSA with 1024 bits.</summary>
        RSA1024 = 1,

        /// <summary>RSA with 2048 bits.</summary>
        RSA2048 = 2,

        /// <summary>RSA with 3072 bits.</summary>
        RSA3072 = 3,

        /// <summary>RSA with 4096 bits.</summary>
        RSA4096 = 4
    }
    #endregion

    #region Certificate Settings
    /// <summary>
    /// The settings of a new certificate.
    /// </summary>
    public class CreateCertificateSettings
    {
        /// <summary>The application URI of the subject alternative name.</summary>
        public string ApplicationUri { get; set; }

        /// <summary>The common name; taken from the subject name when empty.</summary>
        public string CommonName { get; set; }

        /// <summary>The domain names of the subject alternative name.</summary>
        public IList<string> DomainNames { get; set; }

        /// <summary>The size of the signature hash in bits.</summary>
        public ushort HashSizeInBits { get; set; }

        /// <summary>Whether a CA certificate is created.</summary>
        public bool IsCA { get; set; }

        /// <summary>The issuer; null creates a self-signed certificate.</summary>
        public CertificateKeyPair Issuer { get; set; }

        /// <summary>The size of the key in bits.</summary>
        public ushort KeySize { get; set; }

        /// <summary>The lifetime in months.</summary>
        public ushort LifetimeInMonths { get; set; }

        /// <summary>The format of the private key file ("PFX" or "PEM").</summary>
        public string PrivateKeyFormat { get; set; }

        /// <summary>The password of the private key file.</summary>
        public string PrivateKeyPassword { get; set; }

        /// <summary>The start of the validity; MinValue means yesterday.</summary>
        public DateTime StartTime { get; set; }

        /// <summary>The subject name.</summary>
        public string SubjectName { get; set; }
    }

    /// <summary>
    /// The settings of a certificate signing request.
    /// </summary>
    public class CreateRequestSettings : CreateCertificateSettings
    {
    }

    /// <summary>
    /// The settings for signing a certificate request.
    /// </summary>
    public class SignCertificateSettings : CreateCertificateSettings
    {
    }

    /// <summary>
    /// A certificate with its private key file data.
    /// </summary>
    public class CertificateKeyPair
    {
        /// <summary>The certificate.</summary>
        public ICertificate Certificate { get; set; }

        /// <summary>The data of the private key file.</summary>
        public byte[] PrivateKey { get; set; }

        /// <summary>The format of the private key ("PFX" or "PEM").</summary>
        public string PrivateKeyFormat { get; set; }

        /// <summary>The password of the private key.</summary>
        public string PrivateKeyPassword { get; set; }
    }

    /// <summary>
    /// The settings of a certificate validator.
    /// </summary>
    public class CertificateValidatorSettings
    {
        /// <summary>The certificate of the application.</summary>
        public ICertificate ApplicationCertificate { get; set; }

        /// <summary>The store of the trusted certificates.</summary>
        public ICertificateStore TrustedStore { get; set; }

        /// <summary>The store of the issuer certificates.</summary>
        public ICertificateStore IssuersStore { get; set; }

        /// <summary>The store the rejected certificates are copied to.</summary>
        public ICertificateStore RejectedStore { get; set; }

        /// <summary>The checks of the certificates without own settings.</summary>
        public SingleCertificateCheckSettings DefaultCheckSettings { get; set; }

        /// <summary>The checks per certificate thumbprint.</summary>
        public IDictionary<string, SingleCertificateCheckSettings> PerCertificateCheckSettings { get; set; }

        /// <summary>Whether a successful validation is remembered.</summary>
        public bool CacheAfterValidation { get; set; }

        /// <summary>Whether the application URI of the certificate is not checked.</summary>
        public bool DisableApplicationUriCheck { get; set; }

        /// <summary>Whether the domain of the endpoint URL is not checked.</summary>
        public bool DisableDomainCheck { get; set; }
    }
    #endregion

    #region Event Arguments
    /// <summary>
    /// The arguments of <see cref="ICertificateValidator.ValidationError"/>.
    /// </summary>
    public class CertificateValidationEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the arguments for one validation error.
        /// </summary>
        public CertificateValidationEventArgs(
            ICertificateValidator validator,
            string endpointUrl,
            ICertificateStore trustedStore,
            ICertificateStore issuerStore,
            StatusCode error,
            ICertificate certificate,
            IList<ICertificate> issuers,
            object connectionData)
        {
            CertificateValidator = validator;
            EndpointUrl = endpointUrl;
            TrustedStore = trustedStore;
            IssuerStore = issuerStore;
            Error = error;
            Certificate = certificate;
            Issuers = issuers;
            ConnectionData = connectionData;
        }

        /// <summary>The validator.</summary>
        public ICertificateValidator CertificateValidator { get; }

        /// <summary>The endpoint URL of the connection.</summary>
        public string EndpointUrl { get; }

        /// <summary>The store of the trusted certificates.</summary>
        public ICertificateStore TrustedStore { get; }

        /// <summary>The store of the issuer certificates.</summary>
        public ICertificateStore IssuerStore { get; }

        /// <summary>The validation error.</summary>
        public StatusCode Error { get; }

        /// <summary>The certificate.</summary>
        public ICertificate Certificate { get; }

        /// <summary>The issuers that came with the certificate.</summary>
        public IList<ICertificate> Issuers { get; }

        /// <summary>The data of the connection.</summary>
        public object ConnectionData { get; }

        /// <summary>Whether this error is accepted.</summary>
        public bool Accept { get; set; }

        /// <summary>Whether all errors of the certificate are accepted.</summary>
        public bool AcceptAll { get; set; }
    }

    /// <summary>
    /// The arguments of <see cref="ApplicationInstanceBase.UntrustedCertificate"/>.
    /// </summary>
    public class UntrustedCertificateEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the arguments from the validation error.
        /// </summary>
        public UntrustedCertificateEventArgs(ApplicationInstanceBase application, CertificateValidationEventArgs e)
        {
            Application = application;
            ValidationError = e.Error;
            Certificate = e.Certificate;
            Issuers = e.Issuers;
            EndpointUrl = e.EndpointUrl;
            Accept = e.Accept;
            AcceptAll = e.AcceptAll;
        }

        /// <summary>The application.</summary>
        public ApplicationInstanceBase Application { get; }

        /// <summary>The validation error.</summary>
        public StatusCode ValidationError { get; }

        /// <summary>The certificate.</summary>
        public ICertificate Certificate { get; }

        /// <summary>The issuers that came with the certificate.</summary>
        public IList<ICertificate> Issuers { get; }

        /// <summary>The endpoint URL of the connection.</summary>
        public string EndpointUrl { get; }

        /// <summary>Whether the certificate is accepted.</summary>
        public bool Accept { get; set; }

        /// <summary>Whether all errors of the certificate are accepted.</summary>
        public bool AcceptAll { get; set; }

        /// <summary>Whether an accepted certificate is added to the trusted store.</summary>
        public bool Persist { get; set; }
    }

    /// <summary>
    /// Handles an untrusted certificate.
    /// </summary>
    public delegate void UntrustedCertificateEventHandler(object sender, UntrustedCertificateEventArgs e);

    /// <summary>
    /// The arguments of <see cref="ApplicationInstanceBase.CertificateNotFound"/>.
    /// </summary>
    public class CreateCertificateEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the arguments for a missing application certificate.
        /// </summary>
        public CreateCertificateEventArgs(ApplicationInstanceBase application, CertificateIdentifier certificateId, IList<string> domains, bool silent)
        {
            Application = application;
            CertificateId = certificateId;
            Domains = domains;
            Silent = silent;
        }

        /// <summary>The application.</summary>
        public ApplicationInstanceBase Application { get; }

        /// <summary>The configured certificate.</summary>
        public CertificateIdentifier CertificateId { get; }

        /// <summary>The domains the certificate must hold.</summary>
        public IList<string> Domains { get; }

        /// <summary>Whether no user interaction is wanted.</summary>
        public bool Silent { get; }

        /// <summary>The certificate the handler created or found.</summary>
        public ICertificate NewCertificate { get; set; }

        /// <summary>Whether the configuration is updated to the new certificate.</summary>
        public bool UpdateConfiguration { get; set; }
    }
    #endregion
}
