/*
 * Provides shared certificate logic for ICertificateFactory implementations and leaves creation
 * and CRL loading to subclasses. SetSuitableDefaults copies the caller's settings, fills in
 * missing values and rejects out-of-range ones before a subclass creates a certificate.
 * CreateCertificateRequest checks the requested subject, application URI and domain names against
 * an existing certificate and then builds a PKCS#10 request signed with that certificate's RSA
 * key. UpdateCertificate joins a newly issued public certificate with the old certificate's
 * private key. Entry and exit tracing goes through TraceBase when interface-call tracing is on.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A default implementation of the certificate factory interface.
    /// </summary>
    public abstract class DefaultCertificateFactory : ICertificateFactory
    {
        /// <summary>
        /// Set by the first Dispose call, so later calls find it set and do nothing more.
        /// </summary>
        private bool m_disposed;

        /// <summary>
        /// Initializes the object from the configuration interface.
        /// </summary>
        /// <param name="provider">The security provider that owns the manager.</param>
        public DefaultCertificateFactory(ISecurityProvider provider)
        {
            SecurityProvider = provider;
        }

        #region IDisposable Members

        /// <summary>
        /// An overrideable version of the Dispose.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!m_disposed)
            {
                m_disposed = true;
            }
        }

        /// <summary>
        /// An overrideable version of the Dispose.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        #endregion

        #region ICertificateFactory Members

        /// <summary>
        /// The security provider that owns the manager.
        /// </summary>
        public ISecurityProvider SecurityProvider { get; private set; }

        /// <summary>
        /// Checks the Create certificate arguments and supply defaults for missing values.
        /// Throws an exception if the parameters values are missing or outside allowed range.
        /// </summary>
        protected static CreateCertificateSettings SetSuitableDefaults(CreateCertificateSettings settings)
        {
            // Fills a new settings object so the caller's instance is not changed, though list
            // fields like DomainNames still share the caller's list reference.
            var result = new CreateCertificateSettings();

            result.ApplicationUri = settings.ApplicationUri;
            result.CommonName = settings.CommonName;
            result.DomainNames = settings.DomainNames;
            result.HashSizeInBits = settings.HashSizeInBits;
            result.IsCA = settings.IsCA;
            result.Issuer = settings.Issuer;
            result.KeySize = settings.KeySize;
            result.LifetimeInMonths = settings.LifetimeInMonths;
            result.PrivateKeyFormat = settings.PrivateKeyFormat;
            result.PrivateKeyPassword = settings.PrivateKeyPassword;
            result.StartTime = settings.StartTime;
            result.SubjectName = settings.SubjectName;

            // An unset start time becomes midnight UTC of the previous calendar day, whatever the
            // time of the call.
            if (result.StartTime == DateTime.MinValue)
            {
                DateTime timestamp = DateTime.UtcNow.AddDays(-1);
                result.StartTime = new DateTime(timestamp.Year, timestamp.Month, timestamp.Day, 0, 0, 0,DateTimeKind.Utc);
            }

            // Any size under 1024, including the default 0, becomes 2048; sizes of 1024 and above
            // must be exact multiples, e.g. 3072 passes but 1500 leaves 476 and throws.
            if (result.KeySize < 1024)
            {
                result.KeySize = 2048;
            }

            if (result.KeySize%1024 != 0)
            {
                throw new ArgumentException("KeySize must be a multiple of 1024.", "keySize");
            }

            // A hash size under 160 becomes 256; larger values must divide by 32, so 384 passes
            // and 200 throws.
            if (result.HashSizeInBits < 160)
            {
                result.HashSizeInBits = 256;
            }

            if (result.HashSizeInBits%32 != 0)
            {
                throw new ArgumentException("KeySize must be a multiple of 32.", "hashSizeInBits");
            }

            if (result.LifetimeInMonths < 1)
            {
                result.LifetimeInMonths = 1;
            }

            // The subject name is parsed only when present, and its components are used only to
            // recover a missing common name.
            List<string> components = null;

            if (!string.IsNullOrEmpty(result.SubjectName))
            {
                components = SecurityUtils.ParseDistinguishedName(result.SubjectName);
            }

            // A common name is required; without one, a subject name must supply it through its CN
            // component.
            if (string.IsNullOrEmpty(result.CommonName))
            {
                if (components == null)
                {
                    throw new ArgumentException("Must specify a applicationName or a subjectName.", "commonName");
                }

                string commonName = null;

                if (SecurityUtils.TryGetCommonName(components, out commonName))
                {
                    result.CommonName = commonName;
                }
            }
                
            StringBuilder buffer = new StringBuilder();

            // Characters that act as separators in distinguished names are turned into '+', so the
            // name stays one component in the generated subject; for example "My App/Server"
            // becomes "My App+Server".
            for (int ii = 0; ii < result.CommonName.Length; ii++)
            {
                char ch = result.CommonName[ii];

                if (Char.IsControl(ch) || ch == '/' || ch == ',' || ch == ';')
                {
                    ch = '+';
                }

                buffer.Append(ch);
            }

            result.CommonName = buffer.ToString();

            // A null or empty domain list is replaced by a new list holding only the local host
            // name in lower case.
            if (result.DomainNames == null || result.DomainNames.Count == 0)
            {
                result.DomainNames = new List<string>();
                result.DomainNames.Add(Dns.GetHostName().ToLower());
            }

            // The default URI is "urn:", the first domain, ":" and the common name with whitespace
            // turned into '_', e.g. host "host1" and "My App+Server" give
            // "urn:host1:My_App+Server".
            if (string.IsNullOrEmpty(result.ApplicationUri))
            {
                 var uri = new StringBuilder();
                 uri.Append("urn:");
                 uri.Append(result.DomainNames[0]);
                 uri.Append(":");

                 for (int ii = 0; ii < result.CommonName.Length; ii++)
                 {
                    char ch = result.CommonName[ii];

                    if (Char.IsWhiteSpace(ch))
                    {
                        ch = '_';
                    }

                    uri.Append(ch);
                 }

                 result.ApplicationUri = uri.ToString();
            }

            // Both a supplied URI and a generated one must pass as absolute URIs, which is why
            // whitespace was replaced above.
            if (!Uri.IsWellFormedUriString(result.ApplicationUri, UriKind.Absolute))
            {
                throw new ArgumentException("Must specify a valid URL.", "applicationUri");
            }

            // The default subject joins the cleaned common name and the first domain, e.g. "CN=My
            // App+Server/DC=host1".
            if (string.IsNullOrEmpty(result.SubjectName))
            {
                result.SubjectName = "CN=";
                result.SubjectName += result.CommonName;
                result.SubjectName += "/DC=";
                result.SubjectName += result.DomainNames[0];
            }

            return result;
        }

        /// <summary>
        /// Creates a certificate request for the certificate.
        /// </summary>
        /// <param name="requestor">The requestor of the certificate signing request.</param>
        /// <param name="settings">Settings for the request.</param>
        public virtual byte[] CreateCertificateRequest(CertificateKeyPair requestor, CreateRequestSettings settings)
        {
            // The finally block writes the exit trace whether the request is returned or an
            // exception is thrown.
            try
            {
                var certificate = requestor.Certificate;

                // The request is signed with the existing key, so a certificate without a private
                // key is rejected first.
                if (!certificate.HasPrivateKey)
                {
                    throw new StatusException(StatusCodes.BadInvalidArgument,
                        "Existing certificate must have a PrivateKey.");
                }

                // A different subject name is allowed and only logged, but it must still carry a
                // common name.
                if (!string.IsNullOrEmpty(settings.SubjectName) &&
                    !SecurityUtils.CompareDistinguishedName(certificate.SubjectName, settings.SubjectName))
                {
                    if (TraceBase<TraceStackModuleInfo>.IncludeInfo)
                    {
                        TraceBase<TraceStackModuleInfo>.Info(
                            $"CreateCertificateRequest: SubjectName does not match SubjectName of certificate. Old SubjectName: {requestor.Certificate.SubjectName}, new SubjectName: {settings.SubjectName}.");
                    }

                    string commonName;
                    if (!SecurityUtils.TryGetCommonName(SecurityUtils.ParseDistinguishedName(settings.SubjectName), out commonName))
                    {
                        throw new ArgumentException("SubjectName does not contain a CommonName", nameof(settings));
                    }
                }

                if (!string.IsNullOrEmpty(settings.ApplicationUri) &&
                    certificate.ApplicationUri != settings.ApplicationUri)
                {
                    throw new StatusException(StatusCodes.BadInvalidArgument,
                        "ApplicationUri does not match ApplicationUri of certificate");
                }

                // A non-null domain list must match the certificate's list in order and ignoring
                // case, so an empty list passes only when the certificate's list is also empty and
                // not null.
                if (settings.DomainNames != null && !CompareDomainNames(settings.DomainNames, certificate.DomainNames))
                {
                    throw new StatusException(StatusCodes.BadInvalidArgument,
                        "DomainNames do not match DomainNames of certificate");
                }

                var publicKey = certificate.InternalCertificate.GetRSAPublicKey();

                // Empty settings fall back to the certificate's own subject name and application
                // URI.
                var subjectName = string.IsNullOrEmpty(settings.SubjectName) ? certificate.SubjectName : settings.SubjectName;
                var applicationUri = string.IsNullOrEmpty(settings.ApplicationUri) ? certificate.ApplicationUri : settings.ApplicationUri;
                var domainNames = settings.DomainNames;
                if (domainNames == null || domainNames.Count == 0)
                {
                    // The certificate's domain names are copied into a new list, and a null list
                    // becomes an empty one.
                    domainNames = certificate.DomainNames != null ? new List<string>(certificate.DomainNames) : new List<string>();
                }

                // The subject is rewritten with ',' as its delimiter before CertificateRequest
                // parses it, and the hash algorithm is taken from the existing certificate.
                var request = new CertificateRequest(SecurityUtils.ChangeSubjectNameDelimiter(subjectName, ','), publicKey,
                    SecurityUtils.GetHashAlgorithmName(certificate), RSASignaturePadding.Pkcs1);

                // The application URI and domain names go into one subject-alternative-name
                // extension, added as non-critical.
                var uri = new X509SubjectAltNameExtension(applicationUri, domainNames);
                request.CertificateExtensions.Add(new X509Extension(uri, false));

                // The RSA private key object is disposed as soon as the signing request has been
                // produced.
                using (var privateKey = certificate.InternalCertificate.GetRSAPrivateKey())
                {
                    var generator = X509SignatureGenerator.CreateForRSA(privateKey, RSASignaturePadding.Pkcs1);
                    return request.CreateSigningRequest(generator);
                }
            }
            finally
            {
                if (TraceBase<TraceStackModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceStackModuleInfo>.InterfaceCall("<= DefaultCertificateFactory.CreateCertificateRequest");
                }
            }
        }

        /// <summary>
        /// Compares domain names from certificate and from settings.
        /// Comparison is case-insensitive and order-sensitive.
        /// </summary>
        /// <param name="domainsFromSettings">The domains names from settings.</param>
        /// <param name="domainsFromCertificate">The domains names from certificate.</param>
        /// <returns><c>true</c> if both lists are equal according to comparison conditions.</returns>
        private static bool CompareDomainNames(IList<string> domainsFromSettings, IEnumerable<string> domainsFromCertificate)
        {
            // Two null lists count as equal, and a null list never equals a non-null one.
            if (domainsFromSettings == null) return domainsFromCertificate == null;
            if (domainsFromCertificate == null) return false;

            IList<string> certificateList = new List<string>(domainsFromCertificate);

            // Lists of different lengths differ; otherwise entries are compared by position, so
            // ["A","b"] equals ["a","B"] but ["a","b"] does not equal ["b","a"].
            if (domainsFromSettings.Count != certificateList.Count) return false;

            for (int i = 0; i < domainsFromSettings.Count; i++)
            {
                if (string.Compare(domainsFromSettings[i], certificateList[i], true) != 0)
                {
                    return false;
                }
            }

            return true;
        }

        /// <inheritdoc cref="ICertificateFactory.CreateCertificate"/>
        public abstract ICertificate CreateCertificate(string storePath, CreateCertificateSettings settings);

        /// <inheritdoc cref="ICertificateFactory.LoadCRL"/>
        public abstract ICertificateRevocationList LoadCRL(byte[] derData);

        /// <summary>
        /// Updates certificate with given certificate.
        /// </summary>
        public virtual ICertificate UpdateCertificate(ICertificate certificateWithoutPrivateKey, ICertificate oldCertificate)
        {
            #region Trace

            if (TraceBase<TraceStackModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceStackModuleInfo>.InterfaceCall("=> DefaultCertificateFactory.UpdateCertificate");
            }

            #endregion

            try
            {
                var certificate = oldCertificate;

                // The new certificate carries no key of its own, so the old certificate has to
                // provide one.
                if (!certificate.HasPrivateKey)
                {
                    throw new StatusException(StatusCodes.BadInvalidArgument,
                        "Existing certificate must have a PrivateKey.");
                }

                var oldInternalCertificate = certificate.InternalCertificate;
                // The new certificate's public data is bound to the old certificate's RSA private
                // key.
                var certWithPrivateKey =
                    certificateWithoutPrivateKey.InternalCertificate.CopyWithPrivateKey(
                        oldInternalCertificate.GetRSAPrivateKey());
                // The combined certificate is exported as PFX and loaded again through
                // SecurityUtils with a null password, which returns it as an ICertificate.
                return
                    SecurityUtils.CreateCertificateFromPKCS12(certWithPrivateKey.Export(X509ContentType.Pfx), null);
            }
            finally
            {
                #region Trace

                if (TraceBase<TraceStackModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceStackModuleInfo>.InterfaceCall("<= DefaultCertificateFactory.UpdateCertificate");
                }

                #endregion
            }
        }

        #endregion
    }
}
