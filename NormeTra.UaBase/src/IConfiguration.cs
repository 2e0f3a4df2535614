using System;
using System.Xml;
using NormeTra.UaSchema;

namespace NormeTra.UaBase
{
    /// <summary>
    /// The configuration of an application: the SecuredApplication part (identity, certificate
    /// stores, addresses) and the settings extensions of the stack.
    /// </summary>
    /// <remarks>
    /// Implemented by the configuration file (<see cref="SecuredApplicationEx"/> and its
    /// subclasses) and by <see cref="ConfigurationInMemory"/>.
    /// </remarks>
    public interface IConfiguration
    {
        #region SecuredApplication
        /// <summary>The application certificate.</summary>
        CertificateIdentifier ApplicationCertificate { get; set; }

        /// <summary>The application name.</summary>
        string ApplicationName { get; set; }

        /// <summary>The application type.</summary>
        UaSchema.ApplicationType ApplicationType { get; set; }

        /// <summary>The application URI.</summary>
        string ApplicationUri { get; set; }

        /// <summary>The base addresses of the endpoints.</summary>
        ListOfBaseAddresses BaseAddresses { get; set; }

        /// <summary>The path of the configuration file.</summary>
        string ConfigurationFile { get; set; }

        /// <summary>The path of the executable.</summary>
        string ExecutableFile { get; set; }

        /// <summary>The store of the issuer certificates.</summary>
        CertificateStoreIdentifier IssuerCertificateStore { get; set; }

        /// <summary>When the configuration was last exported.</summary>
        DateTime LastExportTime { get; set; }

        /// <summary>The product name.</summary>
        string ProductName { get; set; }

        /// <summary>The store of the rejected certificates.</summary>
        CertificateStoreIdentifier RejectedCertificatesStore { get; set; }

        /// <summary>The security profiles of the endpoints.</summary>
        ListOfSecurityProfiles SecurityProfiles { get; set; }

        /// <summary>The store of the trusted certificates.</summary>
        CertificateStoreIdentifier TrustedCertificateStore { get; set; }
        #endregion

        #region Settings Extensions
        /// <summary>The certificate check settings.</summary>
        CertificateCheckSettings CertificateCheckSettings { get; }

        /// <summary>The client settings.</summary>
        ClientSettings ClientSettings { get; }

        /// <summary>The endpoint settings.</summary>
        EndpointSettings EndpointSettings { get; set; }

        /// <summary>The installation settings.</summary>
        InstallationSettings InstallationSettings { get; }

        /// <summary>The certificate store settings.</summary>
        CertificateStoreSettings CertificateStoreSettings { get; }

        /// <summary>The session settings.</summary>
        SessionSettings SessionSettings { get; }

        /// <summary>The subscription settings.</summary>
        SubscriptionSettings SubscriptionSettings { get; }

        /// <summary>The server settings.</summary>
        ServerSettings ServerSettings { get; }

        /// <summary>The thread pool settings.</summary>
        ThreadPoolSettings ThreadPoolSettings { get; }

        /// <summary>The trace settings.</summary>
        TraceSettings TraceSettings { get; set; }

        /// <summary>The GDS settings.</summary>
        GdsSettings GdsSettings { get; set; }

        /// <summary>The transport settings.</summary>
        TransportSettings TransportSettings { get; }
        #endregion

        #region Methods
        /// <summary>
        /// Returns a configuration extension; null when it is missing.
        /// </summary>
        /// <param name="silent">Whether a decoding error gives null instead of an exception.</param>
        /// <param name="name">The element name; the XML name of T when null.</param>
        T Get<T>(bool silent = false, XmlQualifiedName name = null) where T : class, new();

        /// <summary>
        /// Adds or replaces a configuration extension (null removes it).
        /// </summary>
        void Set<T>(T value, XmlQualifiedName name = null) where T : class;

        /// <summary>
        /// Saves the configuration where it was loaded from.
        /// </summary>
        void Save();
        #endregion
    }
}
