/*
 * Finds, creates and matches application instance certificates against certificate stores,
 * endpoint settings and installation settings. Loading goes either by thumbprint or by subject
 * name. Both paths run candidates through CheckCertificateConfiguration, where a configured hash
 * or key size of zero means no constraint. The subject-name path then ranks the survivors by
 * validity window and, after that, by CompareConfig. CreateCertificate merges built-in defaults,
 * installation settings (via GetCertificateConfigurationFromInstallSettings) and endpoint
 * settings, from lowest to highest precedence, before handing them to the security provider's
 * certificate factory. PrepareDomains and ReplaceLocalhostInSubjectName put a real host name in
 * place of localhost, while AreEqual checks a loaded certificate against an endpoint or identifier
 * and treats empty fields as wildcards.
 */
namespace NormeTra.UaBase
{
    using System;
    using System.Collections.Generic;
    using NormeTra.UaSchema;

    internal static class CertificateHelper
    {
        #region ApplicationInstance Certificate
        /// <summary>
        /// Returns null only when no certificate with the thumbprint is found by either lookup. A
        /// configuration mismatch, or a certificate found only by the second lookup, throws
        /// StatusException instead. certificateStore and subjectName are used only in the exception
        /// message.
        /// </summary>
        public static ICertificate LoadCertificateByThumbprint(
            string certificateStore,
            string subjectName,
            string thumbprint,
            CertificateConfiguration configuration,
            ICertificateStore store)
        {
            //TRACE Comment
            if (TraceBase<TraceStackModuleInfo>.IncludeInfo)
            {
                TraceBase<TraceStackModuleInfo>.Info($"Load Certificate by Thumbprint: {thumbprint} from Store: {store}");
            }

            // The first lookup passes true as the third argument, and a hit here is the only path
            // that returns a certificate.
            ICertificate certificate = store.Find(null, thumbprint, true);

            if (certificate != null)
            {
                StatusCode serviceResult = CheckCertificateConfiguration(
                    certificate,
                    configuration);
                // A size mismatch against the configuration is fatal here, unlike in
                // LoadBestCertificateBySubjectName, where such certificates are just skipped.
                if (StatusCode.IsBad(serviceResult))
                {
                    throw new StatusException(serviceResult);
                }

                if (TraceBase<TraceStackModuleInfo>.IncludeInfo)
                {
                    TraceBase<TraceStackModuleInfo>.Info($"Load Certificate successful. StorePath={certificate.StorePath}, SubjectName={certificate.SubjectName}, ThumbPrint={certificate.Thumbprint}");
                }

                // Expired or not-yet-valid certificates are still returned, because
                // CheckCertificateLifetime only writes warnings.
                CheckCertificateLifetime(certificate);

                return certificate;
            }

            // The search is repeated with false: a hit here after the first lookup missed means
            // the thumbprint exists, and it is reported as lacking a private key rather than
            // returned.
            certificate = store.Find(null, thumbprint, false);

            if (certificate != null)
            {
                throw new StatusException(StatusCodes.BadCertificateInvalid, "Load failed. No private key available for certificate override. Store={0}, Subject={1}, Thumbprint={2}.",
                    certificateStore,
                    subjectName,
                    thumbprint);
            }

            if (TraceBase<TraceStackModuleInfo>.IncludeWarning)
            {
                TraceBase<TraceStackModuleInfo>.Warning($"Load failed. No Certificate found by Thumbprint: {thumbprint} in Store: {store}");
            }

            // Reached only when neither lookup found the thumbprint.
            return null;
        }

        // This function matches the certificate subject name with the given subject name. If a certificate is found, however
        // it is a bad certificate the next possible one will be determined.

        // * use all that are not expired
        // * use all that are not bad
        // * if at least one is valid then filter out ones that are not yet valid.
        // * if a certificate can be found then prefer by certificate config
        public static ICertificate LoadBestCertificateBySubjectName(
            string subjectName,
            CertificateConfiguration configuration,
            ICertificateStore store)
        {
            //TRACE Comment
            if (TraceBase<TraceStackModuleInfo>.IncludeInfo)
            {
                TraceBase<TraceStackModuleInfo>.Info($"Load Certificate by SubjectName: {subjectName} from Store: {store}");
            }

            // Holds the best candidate so far and stays null if no certificate passes all four
            // filters below, which makes the method return null.
            ICertificate certificate = null;

            // Among currently valid certificates of equal key and hash size, CompareConfig keeps
            // the earlier one, so the store's enumeration order decides between them.
            foreach (ICertificate c in store)
            {
                // Subject names are matched with SecurityUtils.CompareDistinguishedName rather
                // than by exact string equality, unlike the AreEqual overloads below.
                if (!SecurityUtils.CompareDistinguishedName(c.SubjectName, subjectName))
                {
                    continue;
                }

                // skip certificate if there is no private key.
                if (!c.HasPrivateKey)
                {
                    // A certificate without a private key is skipped, with a warning if warnings
                    // are traced.
                    if (TraceBase<TraceStackModuleInfo>.IncludeWarning)
                    {
                        TraceBase<TraceStackModuleInfo>.Warning("Certificate with SubjectName " + c.SubjectName + " does not have a private key.");
                    }

                    continue;
                }

                // skip certificates that have expired.
                if (IsExpired(c))
                {
                    if (TraceBase<TraceStackModuleInfo>.IncludeInfo)
                    {
                        TraceBase<TraceStackModuleInfo>.Info($"Found expired Certificate with SubjectName: {c.SubjectName} in configured Store: {store} with Thumbprint: {c.Thumbprint}");
                    }

                    continue;
                }

                // skip certificates that do not pass the configuration settings
                if (StatusCode.IsBad(CheckCertificateConfiguration(c, configuration)))
                {
                    // A certificate whose hash or key size differs from a non-zero configured size
                    // is dropped without any trace output.
                    continue;
                }

                // The first certificate that passes every filter becomes the best candidate with
                // no comparison; each later one must match one of the rules below to replace it.
                if (certificate == null)
                {
                    certificate = c;
                    continue;
                }

                // new found cert is not yet valid and cert is not valid
                if (IsNotValidYet(c) && !IsValid(certificate))
                {
                    // A not-yet-valid candidate replaces a best that is not currently valid,
                    // without comparing key or hash sizes.
                    certificate = c;
                    continue;
                }

                // new found cert is valid and cert is not yet valid
                if (IsValid(c) && IsNotValidYet(certificate))
                {
                    // In either order of enumeration, a currently valid certificate beats one
                    // whose validity starts in the future, even if its key is smaller.
                    certificate = c;
                    continue;
                }

                // new found cert is valid and cert is not valid
                if (IsValid(c) && !IsValid(certificate))
                {
                    certificate = c;
                    continue;
                }

                if (IsValid(c) && IsValid(certificate))
                {
                    // Example with both valid: a kept 2048-bit key with a 256-bit hash and a new
                    // 2048-bit key with a 384-bit hash tie on key size, so CompareConfig returns
                    // the new one for its larger hash.
                    certificate = CompareConfig(certificate, c);
                    continue;
                }

                // cert is not valid and new found one is also not valid
                if (!IsValid(c) && !IsValid(certificate))
                {
                    certificate = CompareConfig(certificate, c);
                    continue;
                }

                // cert is not yet valid and also new found one..
                if (IsNotValidYet(c) && IsNotValidYet(certificate))
                {
                    certificate = CompareConfig(certificate, c);
                    continue;
                }
            }

            if (certificate == null)
            {
                if (TraceBase<TraceStackModuleInfo>.IncludeWarning)
                {
                    TraceBase<TraceStackModuleInfo>.Warning($"Load failed. No matching Certificate found with SubjectName: {subjectName} in Store: {store}");
                }

                return null;
            }

            if (TraceBase<TraceStackModuleInfo>.IncludeInfo)
            {
                TraceBase<TraceStackModuleInfo>.Info($"Load Certificate successful. StorePath={certificate.StorePath}, SubjectName={certificate.SubjectName}, ThumbPrint={certificate.Thumbprint}");
            }

            return certificate;
        }

        #region Private Methods

        /// <summary>
        /// Prefers the certificate with the larger public key size, then the one with the larger hash size.
        /// </summary>
        /// <param name="certificate1"></param>
        /// <param name="certificate2"></param>
        /// <returns></returns>
        private static ICertificate CompareConfig(ICertificate certificate1, ICertificate certificate2)
        {
            // Key size decides first, and hash size is consulted only when the key sizes are
            // equal. A full tie returns certificate1, which callers pass as the current best, so
            // the kept certificate wins.
            if (certificate1.PublicKeySize > certificate2.PublicKeySize)
            {
                return certificate1;
            }

            if (certificate1.PublicKeySize < certificate2.PublicKeySize)
            {
                return certificate2;
            }

            if (certificate1.HashSize < certificate2.HashSize)
            {
                return certificate2;
            }

            return certificate1;
        }

        /// <summary>
        /// Checks if the certificate is valid to date.
        /// </summary>
        /// <param name="certificate"></param>
        /// <returns></returns>
        private static bool IsValid(ICertificate certificate)
        {
            // ValidFrom is inclusive and ValidTo exclusive against the current UTC time.
            return certificate.ValidTo > DateTime.UtcNow && certificate.ValidFrom <= DateTime.UtcNow;
        }

        /// <summary>
        /// Checks if the certificate is not yet valid.
        /// </summary>
        /// <param name="certificate"></param>
        /// <returns></returns>
        private static bool IsNotValidYet(ICertificate certificate)
        {
            // Both ends lie in the future, so the certificate becomes valid later but has not
            // expired.
            return certificate.ValidTo > DateTime.UtcNow && certificate.ValidFrom > DateTime.UtcNow;
        }

        /// <summary>
        /// Checks if the certificate is expired.
        /// </summary>
        /// <param name="certificate"></param>
        /// <returns></returns>
        private static bool IsExpired(ICertificate certificate)
        {
            // Strictly before now: a certificate whose ValidTo is now or later does not count as
            // expired here.
            return certificate.ValidTo < DateTime.UtcNow;
        }

        /// <summary>
        /// Checks if a certificate satisfies the user defined settings in the application settings and the
        /// endpoint configuration
        /// </summary>
        /// <param name="certificate">Certificate to be checked</param>
        /// <param name="configuration">User Defined settings for this certificate</param>
        /// <returns>Status Good if requirements are met, else BadConfigError</returns>
        private static StatusCode CheckCertificateConfiguration(
            ICertificate certificate,
            CertificateConfiguration configuration)
        {
            // A null configuration, or a size of zero in it, imposes no constraint. Example: a
            // configured HashSize of 256 against a certificate with HashSize 384 gives
            // BadConfigurationError. The hash check runs first, so when both sizes differ only the
            // hash mismatch is reported.
            if (configuration != null)
            {
                if (configuration.HashSize > 0 && certificate.HashSize != configuration.HashSize)
                {
                    return new StatusCode(
                        StatusCodes.BadConfigurationError,
                        $"The configured hash size does not match the Certificates hash size. Configured: {configuration.HashSize} Certificate: {certificate.HashSize}");
                }

                if (configuration.KeySize > 0 && certificate.PublicKeySize != configuration.KeySize)
                {
                    return new StatusCode(
                        StatusCodes.BadConfigurationError,
                        $"The configured public key size does not match the Certificates public key size. Configured: {configuration.KeySize} Certificate: {certificate.PublicKeySize}");
                }
            }

            return StatusCodes.Good;
        }

        /// <summary>
        /// Checks if a certificate has expired or is not valid yet
        /// </summary>
        /// <param name="certificate">Certificate to be checked</param>
        private static void CheckCertificateLifetime(ICertificate certificate)
        {
            // Both checks only trace warnings; nothing is thrown, and the caller carries on with
            // the certificate.
            if (certificate.ValidTo < DateTime.UtcNow)
            {
                if (TraceBase<TraceStackModuleInfo>.IncludeWarning)
                {
                    TraceBase<TraceStackModuleInfo>.Warning("Certificate expired on {0:yyyy-MM-dd}", certificate.ValidTo);
                }
            }

            if (certificate.ValidFrom > DateTime.UtcNow)
            {
                if (TraceBase<TraceStackModuleInfo>.IncludeWarning)
                {
                    TraceBase<TraceStackModuleInfo>.Warning("Certificate is not yet valid on {0:yyyy-MM-dd}", certificate.ValidFrom);
                }
            }
        }
        #endregion Private Methods
        #endregion ApplicationInstance Certificate

        #region CreateCertificate
        /// <summary>
        /// Returns null rather than throwing when the factory is missing or creation fails, because
        /// every exception inside the try is caught and traced. Settings precedence from low to
        /// high: the built-in defaults below, then installation settings, then the endpoint
        /// CertificateConfiguration.
        /// </summary>
        public static ICertificate CreateCertificate(
            CertificateIdentifier cid,
            List<string> domains,
            UaSchema.EndpointConfiguration endpoint,
            IConfiguration applicationSettings,
            ISecurityProvider securityProvider)
        {
            //TRACE Comment
            if (TraceBase<TraceStackModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceStackModuleInfo>.InterfaceCall("=> Application.CreateCertificate");
            }

            //Variables
            ICertificate certificate = null;

            // Default Values
            ushort keySize = 2048;
            ushort hashSize = 256;
            // The default lifetime of 120 months is kept when InstallationSettings is null or its
            // CertificateLifetimeInMonths is 0.
            ushort lifetimeInMonths = 120;

            //Read values from configuration
            if (applicationSettings.InstallationSettings != null)
            {
                //read values from InstallationSettings
                CertificateConfiguration config = GetCertificateConfigurationFromInstallSettings(applicationSettings);
                if (config != null)
                {
                    // Only the listed sizes are kept; anything else falls back to 256, including
                    // the 0 that GetHashSizeFromApplicationSettings returns for an unknown
                    // algorithm. For example, "sha1" arrives as 160 and stays 160.
                    switch (config.HashSize)
                    {
                        case 160:
                            hashSize = 160;
                            break;
                        case 384:
                            hashSize = 384;
                            break;
                        case 512:
                            hashSize = 512;
                            break;
                        case 256:
                        default:
                            hashSize = 256;
                            break;
                    }

                    // Key sizes other than 1024, 2048, 3072 and 4096 fall back to 2048, so a
                    // configured 8192 or 0 becomes 2048.
                    switch (config.KeySize)
                    {
                        case 1024:
                            keySize = 1024;
                            break;
                        case 3072:
                            keySize = 3072;
                            break;
                        case 4096:
                            keySize = 4096;
                            break;
                        case 2048:
                        default:
                            keySize = 2048;
                            break;
                    }
                }

                //CertificateLifetimeInMonths
                if (applicationSettings.InstallationSettings.CertificateLifetimeInMonths != 0)
                {
                    // Zero means not set, so only a non-zero value replaces the default.
                    lifetimeInMonths = applicationSettings.InstallationSettings.CertificateLifetimeInMonths;
                }
            }

            //The creation parameter
            var createCertificateSettings = new CreateCertificateSettings
            {
                CommonName = applicationSettings.ApplicationName,
                ApplicationUri = applicationSettings.ApplicationUri,
                SubjectName = cid.SubjectName,
                DomainNames = domains,
                LifetimeInMonths = lifetimeInMonths,
                HashSizeInBits = hashSize,
                KeySize = keySize
            };

            //Overwrite values with endpoint values
            if (endpoint != null && endpoint.CertificateConfiguration != null)
            {
                // When an endpoint CertificateConfiguration exists, both sizes are overwritten
                // even if a field there is zero: an endpoint HashSize of 0 turns an installation
                // value of 384 back into 256.
                switch (endpoint.CertificateConfiguration.HashSize)
                {
                    case 160:
                        createCertificateSettings.HashSizeInBits = 160;
                        break;
                    case 384:
                        createCertificateSettings.HashSizeInBits = 384;
                        break;
                    case 512:
                        createCertificateSettings.HashSizeInBits = 512;
                        break;
                    case 256:
                    default:
                        createCertificateSettings.HashSizeInBits = 256;
                        break;
                }

                switch (endpoint.CertificateConfiguration.KeySize)
                {
                    case 1024:
                        createCertificateSettings.KeySize = 1024;
                        break;
                    case 3072:
                        createCertificateSettings.KeySize = 3072;
                        break;
                    case 4096:
                        createCertificateSettings.KeySize = 4096;
                        break;
                    case 2048:
                    default:
                        createCertificateSettings.KeySize = 2048;
                        break;
                }
            }

            //TRACE Comment
            if (TraceBase<TraceStackModuleInfo>.IncludeInfo)
            {
                TraceBase<TraceStackModuleInfo>.Info($"Creating Certificate: "
                                   + $"LifetimeInMonths = {createCertificateSettings.LifetimeInMonths}, "
                                   + $"HashSize = {createCertificateSettings.HashSizeInBits}, "
                                   + $"KeySize = {createCertificateSettings.KeySize}, "
                                   + $"Store = {cid.StorePath}");
            }

            //TRACE Comment
            if (TraceBase<TraceStackModuleInfo>.IncludeData)
            {
                TraceBlock block = TraceBase<TraceStackModuleInfo>.StartDataBlock();
                TraceBase<TraceStackModuleInfo>.Data(block, "Creating Certificate: ");
                TraceBase<TraceStackModuleInfo>.Data(block, $"LifetimeInMonths = {createCertificateSettings.LifetimeInMonths}, ");
                TraceBase<TraceStackModuleInfo>.Data(block, $"HashSize = {createCertificateSettings.HashSizeInBits}, ");
                TraceBase<TraceStackModuleInfo>.Data(block, "Store = " + cid.StorePath);
                TraceBase<TraceStackModuleInfo>.EndDataBlock(block);
            }

            try
            {
                // The exception for a null factory is caught by the catch below, so the caller
                // receives null, not the exception.
                ICertificateFactory certificateFactory = securityProvider.CreateCertificateFactory();
                if (certificateFactory == null)
                {
                    throw new Exception("SecurityProvider does not return a CertificateFactory. Use WindowsSecurityProvider or BouncyCastleSecurityProvider.");
                }

                // The certificate is created in cid.StorePath; cid.SubjectName has already been
                // copied into the settings above.
                certificate = certificateFactory
                    .CreateCertificate(cid.StorePath, createCertificateSettings);

                //TRACE Comment
                if (TraceBase<TraceStackModuleInfo>.IncludeInfo &&
                    certificate != null)
                {
                    TraceBase<TraceStackModuleInfo>.Info($"Created Certificate: SubjectName='{certificate.SubjectName}', Thumbprint='{certificate.Thumbprint}'");
                }
            }
            //TRACE Comment
            catch (Exception e)
            {
                // The exception is traced and not rethrown, so a failed creation makes the method
                // return null.
                TraceBase<TraceStackModuleInfo>.Error(e, "Create Certificate failed! Creation parameter: "
                                       + $"LifetimeInMonths = {createCertificateSettings.LifetimeInMonths}, "
                                       + $"HashSize = {createCertificateSettings.HashSizeInBits}, "
                                       + $"KeySize = {createCertificateSettings.KeySize}, "
                                       + $"Store = {cid.StorePath}");
            }
            finally
            {
                //TRACE Comment
                if (TraceBase<TraceStackModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceStackModuleInfo>.InterfaceCall("<= Application.CreateCertificate");
                }
            }

            //Return Certificate
            return certificate;
        }
        #endregion CreateCertificate

        #region AreEqual Functions

        /// <summary>
        /// Checks if the certificate is the same as the endpoint
        /// </summary>
        /// <param name="certificate"></param>
        /// <param name="endpoint"></param>
        /// <returns></returns>
        public static bool AreEqual(
            ICertificate certificate,
            UaSchema.EndpointConfiguration endpoint)
        {
            // Each check is skipped when its endpoint field is null or empty, so an endpoint with
            // no store, thumbprint, subject or configuration matches any certificate. The string
            // comparisons are ordinal, so subject names that differ only in spacing or case do not
            // match.
            if (!string.IsNullOrEmpty(endpoint.ApplicationCertificateStore)
                && endpoint.ApplicationCertificateStore != certificate.StorePath)
            {
                return false;
            }

            if (!string.IsNullOrEmpty(endpoint.ApplicationCertificateThumbprint)
                && endpoint.ApplicationCertificateThumbprint != certificate.Thumbprint)
            {
                return false;
            }

            if (!string.IsNullOrEmpty(endpoint.ApplicationCertificateSubjectName)
                && endpoint.ApplicationCertificateSubjectName != certificate.SubjectName)
            {
                return false;
            }

            // The same size rules as loading apply here, and a null configuration skips this
            // check.
            if (endpoint.CertificateConfiguration != null)
            {
                if (StatusCode.IsBad(CheckCertificateConfiguration(
                    certificate,
                    endpoint.CertificateConfiguration)))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Checks if the certificate is the same as the cid
        /// </summary>
        /// <param name="certificate"></param>
        /// <param name="cid"></param>
        /// <returns></returns>
        public static bool AreEqual(ICertificate certificate, CertificateIdentifier cid)
        {
            // Uses the same wildcard rule as the endpoint overload but has no size check, so an
            // identifier with all three fields empty matches every certificate.
            if (!string.IsNullOrEmpty(cid.StorePath)
                && cid.StorePath != certificate.StorePath)
            {
                return false;
            }

            if (!string.IsNullOrEmpty(cid.Thumbprint)
                && cid.Thumbprint != certificate.Thumbprint)
            {
                return false;
            }

            if (!string.IsNullOrEmpty(cid.SubjectName)
                && cid.SubjectName != certificate.SubjectName)
            {
                return false;
            }

            return true;
        }
        #endregion

        #region PrepareDomains
        public static void PrepareDomains(List<string> urls, string hostName, List<string> domains)
        {
            foreach (string url in urls)
            {
                // Relative or malformed entries are skipped without any trace.
                if (Uri.IsWellFormedUriString(url, UriKind.Absolute))
                {
                    var builder = new UriBuilder(url);

                    // Hosts are compared through SecurityUtils.AreDomainsEqual rather than plain
                    // string equality.
                    if (SecurityUtils.AreDomainsEqual(builder.Host, "localhost"))
                    {
                        builder.Host = hostName;
                    }

                    if (!domains.Contains(builder.Host))
                    {
                        domains.Add(builder.Host);
                    }
                }
            }
        }

        #endregion

        #region LocalhostReplacements

        /// <summary>
        /// Gets the KeySize from ApplicationConfiguration.
        /// </summary>
        /// <param name="applicationSettings">The Application InstallationSettings.</param>
        /// <returns></returns>
        private static ushort GetKeySizeFromApplicationSettings(IConfiguration applicationSettings)
        {
            // 0 is returned when InstallationSettings is null. CheckCertificateConfiguration
            // treats 0 as no key-size constraint, and CreateCertificate turns it into 2048.
            ushort keySize = 0;

            if (applicationSettings.InstallationSettings?.CertificateKeyLength != null)
            {
                keySize = applicationSettings.InstallationSettings.CertificateKeyLength;
            }

            return keySize;
        }

        /// <summary>
        /// Gets the HashSize from ApplicationConfiguration.
        /// </summary>
        /// <param name="applicationSettings">The Application InstallationSettings.</param>
        /// <returns></returns>
        private static ushort GetHashSizeFromApplicationSettings(IConfiguration applicationSettings)
        {
            ushort hashSize = 0;

            // The switch is case-sensitive and knows only two names, so "SHA256" or "sha384" give
            // 0 after a warning.
            if (!string.IsNullOrEmpty(applicationSettings.InstallationSettings?.CertificateHashAlgorithm))
            {
                switch (applicationSettings.InstallationSettings.CertificateHashAlgorithm)
                {
                    case "sha1":
                        hashSize = 160;
                        break;

                    case "sha256":
                        hashSize = 256;
                        break;

                    default:
                        if (TraceBase<TraceStackModuleInfo>.IncludeWarning)
                        {
                            TraceBase<TraceStackModuleInfo>.Warning("The configured InstallationSettings.CertificateHashAlgorithm is not supported! HashAlgorithm: " + applicationSettings.InstallationSettings.CertificateHashAlgorithm);
                        }

                        break;
                }
            }

            return hashSize;
        }

        /// <summary>
        /// Gets the CertificateConfiguration from the InstallationSettings.
        /// </summary>
        /// <param name="applicationSettings">The Application InstallationSettings.</param>
        /// <returns></returns>
        public static CertificateConfiguration GetCertificateConfigurationFromInstallSettings(IConfiguration applicationSettings)
        {
            if (applicationSettings.InstallationSettings == null)
            {
                return null;
            }

            // With neither a hash algorithm nor a key length set, null is returned, and
            // CreateCertificate then keeps its defaults.
            if (string.IsNullOrEmpty(applicationSettings.InstallationSettings.CertificateHashAlgorithm)
                && (applicationSettings.InstallationSettings.CertificateKeyLength == 0))
            {
                return null;
            }

            // A field can still be 0 here: a configured key length of 2048 with no hash algorithm
            // gives KeySize 2048 and HashSize 0, which CheckCertificateConfiguration treats as no
            // hash constraint.
            return new CertificateConfiguration
            {
                KeySize = GetKeySizeFromApplicationSettings(applicationSettings),
                HashSize = GetHashSizeFromApplicationSettings(applicationSettings)
            };
        }

        /// <summary>
        /// Replaces localhost in the subject name.
        /// </summary>
        /// <param name="hostName">The hostname.</param>
        /// <param name="cid">The certificate identifier.</param>
        public static void ReplaceLocalhostInSubjectName(string hostName, CertificateIdentifier cid)
        {
            string subjectName = cid.SubjectName;
            // A null SubjectName is left untouched; otherwise the identifier is changed in place.
            if (subjectName != null)
            {
                cid.SubjectName = ReplaceLocalhostInSubjectName(hostName, subjectName);
            }
        }

        /// <summary>
        /// Replaces localhost in the subject name.
        /// </summary>
        /// <param name="hostName">The hostname.</param>
        /// <param name="subjectName">The subject name.</param>
        /// <returns></returns>
        public static string ReplaceLocalhostInSubjectName(string hostName, string subjectName)
        {
            //NOTE: the specified subject name has to have a valid common name.
            // So we can't replace 'CN='.
            if (subjectName != null)
            {
                // This is only a warning: a subject name without "CN=" still goes through the
                // replacements below.
                if (!subjectName.Contains("CN=") && TraceBase<TraceStackModuleInfo>.IncludeWarning)
                {
                    TraceBase<TraceStackModuleInfo>.Warning($"SubjectName does not specify a CommonName. SubjectName: {subjectName}");
                }

                // Replacement is case-sensitive and covers every occurrence. For example, "CN=App,
                // DC=localhost" with hostName "srv1" becomes "CN=App, DC=srv1".
                if (subjectName.Contains("DC=localhost"))
                {
                    subjectName = subjectName.Replace("DC=localhost", $"DC={hostName}");
                }

                if (subjectName.Contains("@localhost"))
                {
                    // For example, "user@localhost" becomes "user@srv1" with hostName "srv1".
                    subjectName = subjectName.Replace("@localhost", $"@{hostName}");
                }
            }

            return subjectName;
        }
        #endregion LocalhostReplacements
    }
}
