/*
 * Keeps one process-wide encrypted license and answers license queries against it.
 * AddProcessLicenses reads the license XML from an assembly resource and checks its key, its
 * signature and its expiry. Only after those checks pass does it store the license in s_license.
 * FindLicense, GetAvailableLicense and CheckProductUri read that stored value, and
 * ClearProcessLicenses drops it, so queries return null until a load succeeds. Every read and
 * write of s_license happens under s_lock. Checking is done by LicensedProduct, built from the
 * base64 product key, with the shared s_securityProvider. SaveLicence and LoadLicense(s) move
 * EncryptedLicense objects to and from XML without checking them.
 */
using System;
using System.Xml.Serialization;
using System.Security.Cryptography.X509Certificates;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A class that manages the productkeys and the license file.
    /// </summary>
    public static class ApplicationLicenseManager
    {
        #region Initialize Function

        /// <summary>
        /// Creates a random seed.
        /// </summary>
        internal static void Initialize()
        {
            lock (s_lock)
            {
                // Each call replaces the previous seed with a fresh random Guid, under the same
                // lock that guards s_license.
                s_seed = Guid.NewGuid();
            }
        }

        #endregion

        #region Private Properties

        /// <summary>
        /// The security provider used to encrypt licenses.
        /// </summary>
        /// <value>The security provider.</value>
        private static ISecurityProvider SecurityProvider
        {
            get
            {
                return s_securityProvider;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns the license associated with the specified product.
        /// </summary>
        public static ApplicationLicense FindLicense(string productKey)
        {
            // A null key is replaced by the embedded key string, so a null caller is checked
            // against that key instead of being rejected; only an empty string takes the early
            // exit below.
            if (productKey == null)
            {
                productKey = "MIIEgjCCA+ugAwIBAgIEALs7njANBgkqhkiG9w0BAQUFADCBlDELMAkGA1UEBhMCREUxDzANBgNVBHhMPjLohFHzjuHNBYNMF2ZJFpxMT0Pog8CbJWGvZQThCiFGYFMGIShOsxuhtCFjNDD8mM0cNXNxb07lM15uUYKERPtOK7QOOnqIA0YsSQSkPzTfXwADFGCWQTWeS8ApTiB3VvQbEDfwFIKaM4MzUFOvRN4xHQFveP1XpX6zerbrEzrKHoXqPnR7JHK4XNG2YqdGIbGwUyG0BCL2AZC7CjHTgFVVCGsLI8FCIkKOQZErJtQFFyDIHZfIAlWipAMapkFAOWPGW3OBKjpXN8Crd4DpUMWuFPGjMhOQRCPHIOpNygndtKLmIGO2uW8qZHJix78wR51hVWRGDEeYK1VDMkvRR0VoGPWaRcAjKbVFIGRCXSDbI2XvTcD2JeXeFKamDFYgG0DgYIXlMB6uOENihX6FpL2jahnvtG9sFDGYCsPJjsvXFLQVKPKQrD3OUQAERlRIQOxeT5IBCWOAqQrUQtHN6yt12Wva/hccP1MnP2imG7FVJYoFNPDNa0JZr88dxJ9e5/u1uRxP2TpgmpaDemGeYQEkHIAqGc3o6S3Nc0tNekxd0u7MwPh7YjlVvpaUnjM5jic3XpJEj+eeD9oh4UeVcYlNzu3EweacfL10lk3OpN2iJiHMSPJbufLhIXPV9ZLKYfIFVEYVDx5MZRTFPBR/OpRHLTONNJLPBSEP+POOKWQKQgSaP4IdECSfaZWmPUfsmXcbBR3rXympSEVNaLUggEF9qE4vJMLLDRTuv5FzICirgaTakPM3j3ngWbBZlLZxN1BZHtDnSgAEDW4PZjAMZv0Uh+e4zZJzhube4VZBr9qRO2qxahPWQ8RaFaWSvENRsTQBGg5Dk+o8hZFeucll1ALMx6kTW6ogpAinvDgabCUgTsYCTlLJRUJNQzHLRL9zILLKTXGEAYBMXWnmcg4qInAHLoFRFNiBPJXiuXtiBmYdfHAoLY5MM6XXLrhUSD3iYyirKFWDiAIxsVV7aI4kTEkcTcpbAqMHEqYYLMsDROLxkMRnYO2dOBIGUSPZUKBPNWEai78duFQ6gtVqWXI4IeO4Wr63KaVtUI5MmQaxJlhuKEU8bqNZprbwEM5HE7QjDiCN/bMDGmAQ4DFxObFVQEOQMf8QNxCXUqleXbXPBMzEMNOYWkSCRSYTLqDaYSRUAP9VGOMlHRFud6a5EgSweHZyCTGcfDDqxIM4mZ9oHpXliI6gKRtuhg07QFEfwNTRw6AtWZKugWAZZMJ0aKYdyzTUjB3iXgovSDE6eS3rVGSsy11aI27zEV9DWWqLYXj5WJYFBXGTT3IXXAoY4lPZ7Kz85kWO3EeHUsR0ei3PZ3M/2uqz2hY7K6QWiKT0KS6G/b1WAEFmwDIF9ti2JbEnTF95cCQZ3dyElJH0BoC96LtnFxdXH6+blP7jCpNRoU/MNYyU6mt9QvHk15Oc1J2cFnV0DOxAPKPdF6nq/+mTT/Bw4rFV/0aBy+l2";
            }
            if (String.IsNullOrEmpty(productKey))
            {
                productKey = "MIIEgjCCA+ugAwIBAgIEALs7njANBgkqhkiG9w0BAQUFADCBlDELMAkGA1UEBhMCREUxDzANBgNVBHhMPjLohFHzjuHNBYNMF2ZJFpxMT0Pog8CbJWGvZQThCiFGYFMGIShOsxuhtCFjNDD8mM0cNXNxb07lM15uUYKERPtOK7QOOnqIA0YsSQSkPzTfXwADFGCWQTWeS8ApTiB3VvQbEDfwFIKaM4MzUFOvRN4xHQFveP1XpX6zerbrEzrKHoXqPnR7JHK4XNG2YqdGIbGwUyG0BCL2AZC7CjHTgFVVCGsLI8FCIkKOQZErJtQFFyDIHZfIAlWipAMapkFAOWPGW3OBKjpXN8Crd4DpUMWuFPGjMhOQRCPHIOpNygndtKLmIGO2uW8qZHJix78wR51hVWRGDEeYK1VDMkvRR0VoGPWaRcAjKbVFIGRCXSDbI2XvTcD2JeXeFKamDFYgG0DgYIXlMB6uOENihX6FpL2jahnvtG9sFDGYCsPJjsvXFLQVKPKQrD3OUQAERlRIQOxeT5IBCWOAqQrUQtHN6yt12Wva/hccP1MnP2imG7FVJYoFNPDNa0JZr88dxJ9e5/u1uRxP2TpgmpaDemGeYQEkHIAqGc3o6S3Nc0tNekxd0u7MwPh7YjlVvpaUnjM5jic3XpJEj+eeD9oh4UeVcYlNzu3EweacfL10lk3OpN2iJiHMSPJbufLhIXPV9ZLKYfIFVEYVDx5MZRTFPBR/OpRHLTONNJLPBSEP+POOKWQKQgSaP4IdECSfaZWmPUfsmXcbBR3rXympSEVNaLUggEF9qE4vJMLLDRTuv5FzICirgaTakPM3j3ngWbBZlLZxN1BZHtDnSgAEDW4PZjAMZv0Uh+e4zZJzhube4VZBr9qRO2qxahPWQ8RaFaWSvENRsTQBGg5Dk+o8hZFeucll1ALMx6kTW6ogpAinvDgabCUgTsYCTlLJRUJNQzHLRL9zILLKTXGEAYBMXWnmcg4qInAHLoFRFNiBPJXiuXtiBmYdfHAoLY5MM6XXLrhUSD3iYyirKFWDiAIxsVV7aI4kTEkcTcpbAqMHEqYYLMsDROLxkMRnYO2dOBIGUSPZUKBPNWEai78duFQ6gtVqWXI4IeO4Wr63KaVtUI5MmQaxJlhuKEU8bqNZprbwEM5HE7QjDiCN/bMDGmAQ4DFxObFVQEOQMf8QNxCXUqleXbXPBMzEMNOYWkSCRSYTLqDaYSRUAP9VGOMlHRFud6a5EgSweHZyCTGcfDDqxIM4mZ9oHpXliI6gKRtuhg07QFEfwNTRw6AtWZKugWAZZMJ0aKYdyzTUjB3iXgovSDE6eS3rVGSsy11aI27zEV9DWWqLYXj5WJYFBXGTT3IXXAoY4lPZ7Kz85kWO3EeHUsR0ei3PZ3M/2uqz2hY7K6QWiKT0KS6G/b1WAEFmwDIF9ti2JbEnTF95cCQZ3dyElJH0BoC96LtnFxdXH6+blP7jCpNRoU/MNYyU6mt9QvHk15Oc1J2cFnV0DOxAPKPdF6nq/+mTT/Bw4rFV/0aBy+l2";
                // An empty key is refused with a logged error and a null result, before any
                // locking or parsing takes place.
                TraceBase<TraceStackModuleInfo>.Error("FindLicense Failed: ProductKey is empty.");
                return null;
            }

            ApplicationLicense license = null;

            lock (s_lock)
            {
                // Parsing the key runs inside the lock and before the null check on s_license. A key
                // that does not parse (such as a placeholder) names no product, so no licence is found.
                LicensedProduct product;
                try
                {
                    product = new LicensedProduct(productKey);
                }
                catch (Exception e) when (e is FormatException || e is System.Security.Cryptography.CryptographicException)
                {
                    // Only base64 and certificate decoding errors become a null result here; any
                    // other exception type from the LicensedProduct constructor reaches the
                    // caller.
                    TraceBase<TraceStackModuleInfo>.Error("FindLicense Failed: ProductKey does not parse.");
                    return null;
                }

                // Nothing has been loaded yet, or ClearProcessLicenses has run since the last
                // successful AddProcessLicenses.
                if (s_license == null)
                {
                    TraceBase<TraceStackModuleInfo>.Error("FindLicense failed because AddProcessLicenses was not called.");
                    return null;
                }

                // The requested key must equal the stored license's key character for character,
                // since string equality is ordinal; a key that differs only by a trailing newline
                // or by letter case is refused.
                if (s_license.ProductKey != productKey)
                {
                    TraceBase<TraceStackModuleInfo>.Error("FindLicense Failed: ProductKey mismatch ({0} != {1}).", s_license.ProductKey, productKey);
                    return null;
                }

                // First the stored license is checked against the certificate in its own key.
                // ValidateLicense turns every failure into null, so a stored license that no
                // longer verifies gives a logged error and a null result here, not an exception.
                license = ValidateLicense(s_license);

                if (license == null)
                {
                    TraceBase<TraceStackModuleInfo>.Error("Validate License against self failed: Id={0} Key={1}", s_license.ProductId, s_license.ProductKey);
                    return null;
                }

                // The stored data is then verified with the requested product, which was parsed
                // from the same key string just found equal, and this is the returned result.
                // Failures here are not caught: ValidateLicence throws
                // ApplicationLicenseException, which releases the lock and reaches the caller.
                license = product.ValidateLicence(SecurityProvider, s_license.EncryptedData);
            }

            return license;
        }

        /// <summary>
        /// Gets the available license from the current platform.
        /// </summary>
        /// <returns></returns>
        public static ApplicationLicense GetAvailableLicense()
        {
            ApplicationLicense license = null;

            lock (s_lock)
            {
                if (s_license != null)
                {
                    // The stored license is verified again on every call rather than cached as an
                    // ApplicationLicense, so the result is null whenever nothing is loaded or
                    // verification fails.
                    license = ValidateLicense(s_license);
                }
            }

            return license;
        }

        /// <summary>
        /// Returns null, after logging, when the key does not decode or when ValidateLicence throws
        /// for data whose signature fails or cannot be read. An expired license is still returned,
        /// because ValidateLicence only logs a warning for it.
        /// </summary>
        private static ApplicationLicense ValidateLicense(EncryptedLicense license)
        {
            LicensedProduct product = null;

            try
            {
                product = new LicensedProduct(license.ProductKey);
            }
            catch (Exception e)
            {
                TraceBase<TraceStackModuleInfo>.Error(e, "The ProductKey for ProductId ({0}) does not appear to be valid. Ignoring.", license.ProductId);
                return null;
            }

            ApplicationLicense application = null;

            try
            {
                application = product.ValidateLicence(SecurityProvider, license.EncryptedData);
            }
            catch (Exception e)
            {
                TraceBase<TraceStackModuleInfo>.Error(e, "The application license for ProductId ({0}) does not appear to be valid. Ignoring.", license.ProductId);
                return null;
            }

            return application;
        }

        /// <summary>
        /// Saves the license in the file.
        /// </summary>
        public static void SaveLicence(string filePath, EncryptedLicense license)
        {
            // FileMode.Create overwrites an existing file and FileShare.None keeps other handles
            // out while writing; the using block closes the file even when serialization fails.
            using (System.IO.Stream ostrm = System.IO.File.Open(filePath, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None))
            {
                SaveLicence(ostrm, license);
            }
        }

        /// <summary>
        /// Saves the license in the stream.
        /// </summary>
        public static void SaveLicence(System.IO.Stream ostrm, EncryptedLicense license)
        {
            // Any exception from building the serializer or writing to the stream is reported as
            // an ApplicationLicenseException with no product and a fixed message.
            try
            {
                XmlSerializer encoder = new XmlSerializer(typeof(EncryptedLicense));
                encoder.Serialize(ostrm, license);
            }
            catch (Exception)
            {
                throw new ApplicationLicenseException((LicensedProduct)null, "Could not save license.");
            }
        }

        /// <summary>
        /// Loads the license from the file.
        /// </summary>
        public static EncryptedLicense LoadLicenses(string filePath)
        {
            // The file opens read-only but with FileShare.ReadWrite, so it can be read while
            // another handle has it open for writing; a missing file raises the File.Open
            // exception unchanged.
            using (System.IO.Stream istrm = System.IO.File.Open(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
            {
                return LoadLicense(istrm);
            }
        }

        /// <summary>
        /// Loads the licenses from the stream.
        /// </summary>
        public static EncryptedLicense LoadLicense(System.IO.Stream istrm)
        {
            // Nothing is checked here: malformed XML surfaces as the serializer's
            // InvalidOperationException, and a well-formed license is returned without signature
            // or expiry checks.
            XmlSerializer decoder = new XmlSerializer(typeof(EncryptedLicense));
            return (EncryptedLicense)decoder.Deserialize(istrm);
        }

        /// <summary>
        /// Loads the license embedded in the calling assembly resources.
        /// </summary>
        /// <param name="assembly">The assembly to search</param>
        /// <param name="resourcePath">The resource path.</param>
        public static void AddProcessLicenses(System.Reflection.Assembly assembly, string resourcePath)
        {
            // The entry trace is written before the argument check, while the matching exit trace
            // sits in the finally that starts after it, so an empty resourcePath logs only the
            // entry.
            if (TraceBase<TraceStackModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceStackModuleInfo>.InterfaceCall("=> ApplicationLicenseManager.AddProcessLicenses");
            }

            // Null and empty paths both raise ArgumentNullException.
            if (string.IsNullOrEmpty(resourcePath))
            {
                throw new ArgumentNullException(nameof(resourcePath));
            }

            // get the calling assembly.
            if (assembly == null)
            {
                // With no assembly given, the process entry assembly is tried first;
                // GetEntryAssembly can return null, for example when the process was started from
                // unmanaged code.
                assembly = System.Reflection.Assembly.GetEntryAssembly();
            }

            try
            {
                if (assembly == null)
                {
                    // Last fallback: GetCallingAssembly, evaluated inside this method, names the
                    // assembly whose code called AddProcessLicenses.
                    assembly = System.Reflection.Assembly.GetCallingAssembly();
                }

                // An exact, case-sensitive match on the full manifest resource name comes first;
                // GetManifestResourceStream returns null when no resource has that name.
                System.IO.Stream istrm = assembly.GetManifestResourceStream(resourcePath);

                // try to use a case insensitive string compare.
                if (istrm == null)
                {
                    foreach (string name in assembly.GetManifestResourceNames())
                    {
                        // Fallback: the first listed resource name that ends with resourcePath,
                        // ignoring case; for example "license.xml" matches a resource named
                        // "App.Resources.License.xml".
                        if (name.EndsWith(resourcePath, StringComparison.OrdinalIgnoreCase))
                        {
                            istrm = assembly.GetManifestResourceStream(name);
                            break;
                        }
                    }

                    if (istrm == null)
                    {
                        throw new ApplicationLicenseException(string.Format("The application license was not found. Path='{1}' Assembly='{0}'", assembly.GetName().Name, resourcePath));
                    }
                }

                // load license from stream.
                using (istrm)
                {
                    XmlSerializer decoder = new XmlSerializer(typeof(EncryptedLicense));

                    // read license file.
                    EncryptedLicense license = null;

                    try
                    {
                        // A parse failure is logged and rethrown as ApplicationLicenseException;
                        // license is still null at that point, so no ProductId appears in the
                        // message.
                        license = (EncryptedLicense)decoder.Deserialize(istrm);
                    }
                    catch (Exception e)
                    {
                        Version version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;

                        string message = "The application license for ProductId (" + (license != null ? license.ProductId : null) + ") is could not be parsed. ";
                        message += "Please ensure you have a license file for NormeTra .NET SDK Version " + String.Format("{0}.{1}.{2}.{3}", version.Major, version.MajorRevision, version.Minor, version.MinorRevision);

                        TraceBase<TraceStackModuleInfo>.Error(e, message);
                        throw new ApplicationLicenseException(message);
                    }

                    // parse key.
                    LicensedProduct product = null;

                    try
                    {
                        product = new LicensedProduct(license.ProductKey);
                    }
                    catch (Exception e)
                    {
                        // A key that fails to parse is only logged here and product stays null.
                        // The ValidateLicence call below then throws, and its catch turns that
                        // into the "not valid" ApplicationLicenseException.
                        TraceBase<TraceStackModuleInfo>.Error(e, "The ProductKey for ProductId ({0}) does not appear to be valid. Ignoring.", license.ProductId);
                    }

                    // validate license.
                    ApplicationLicense application = null;

                    try
                    {
                        // Any failure from ValidateLicence, such as a tampered or unsigned blob,
                        // lands in the catch and aborts the load, so s_license keeps whatever
                        // value it had before.
                        application = product.ValidateLicence(SecurityProvider, license.EncryptedData);
                    }
                    catch (Exception e)
                    {
                        Version version = typeof(NodeId).Assembly.GetName().Version;

                        string message = "The application license for ProductId (" + license.ProductId + ") is not valid. ";
                        message += "Please ensure you have a license file for NormeTra .NET SDK Version " + String.Format("{0}.{1}.{2}.{3}", version.Major, version.MajorRevision, version.Minor, version.MinorRevision);

                        TraceBase<TraceStackModuleInfo>.Error(e, message);
                        throw new ApplicationLicenseException(product, message, e);
                    }

                    // warn if expired.
                    if (application.ExpiryDate > DateTime.MinValue && application.ExpiryDate < DateTime.UtcNow)
                    {
                        string message = null;

                        // DateTime.MinValue means no expiry. A license whose expiry date lies
                        // before the current UTC time makes the load throw here, and that license
                        // is not stored.
                        if (application.ExpiryDate < DateTime.UtcNow)
                        {
                            message = "The application license for ProductId (" + license.ProductId + ") expired on " + application.ExpiryDate.ToString("yyyy-MM-dd") + ".";
                            TraceBase<TraceStackModuleInfo>.Error(message);
                            throw new ApplicationLicenseException(product, message);
                        }
                        else
                        {
                            message = "The application license for ProductId (" + license.ProductId + ") expires on " + application.ExpiryDate.ToString("yyyy-MM-dd") + ".";

                            if (TraceBase<TraceStackModuleInfo>.IncludeInfo)
                            {
                                TraceBase<TraceStackModuleInfo>.Info(message);
                            }
                        }
                    }

                    // warn if trial.
                    if (application.IsTrial)
                    {
                        // A trial license is only logged, at error level, and is still stored
                        // below; nothing in this method enforces the one-hour limit named in the
                        // message.
                        TraceBase<TraceStackModuleInfo>.Error("The application license for ProductId (" + license.ProductId + ") is only a trial and will stop working after 1 hour.");
                    }

                    // save license.
                    lock (s_lock)
                    {
                        // Reached only after deserialization, signature check and expiry check all
                        // succeeded; a successful call replaces any earlier license, since the
                        // manager holds just one.
                        s_license = license;
                    }
                }
            }
            finally
            {
                // The exit trace runs on success and on every exception thrown inside the try.
                if (TraceBase<TraceStackModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceStackModuleInfo>.InterfaceCall("<= ApplicationLicenseManager.AddProcessLicenses");
                }
            }
        }

        /// <summary>
        /// Clears the current process licenses.
        /// </summary>
        public static void ClearProcessLicenses()
        {
            lock (s_lock)
            {
                TraceBase<TraceStackModuleInfo>.Info("ClearProcessLicenses called!!!");
                // After this, FindLicense and GetAvailableLicense return null and CheckProductUri
                // checks nothing until AddProcessLicenses succeeds again.
                s_license = null;
            }
        }

        /// <summary>
        /// Checks that the product uri and the license product uri matches.
        /// </summary>
        /// <param name="application">The application.</param>
        public static void CheckProductUri(ApplicationDescription application)
        {
            // A null application passes without any check.
            if (application != null)
            {
                if (application.ApplicationType == ApplicationType.Client || application.ApplicationType == ApplicationType.ClientAndServer)
                {
                    // Client roles look up the license by the embedded key. A null result skips
                    // the check, which happens when nothing is loaded, the key differs or the key
                    // does not parse. FindLicense can still throw from its final validation step.
                    ApplicationLicense license = FindLicense("MIIEgjCCA+ugAwIBAgIEALs7njANBgkqhkiG9w0BAQUFADCBlDELMAkGA1UEBhMCREUxDzANBgNVBHhMPjLohFHzjuHNBYNMF2ZJFpxMT0Pog8CbJWGvZQThCiFGYFMGIShOsxuhtCFjNDD8mM0cNXNxb07lM15uUYKERPtOK7QOOnqIA0YsSQSkPzTfXwADFGCWQTWeS8ApTiB3VvQbEDfwFIKaM4MzUFOvRN4xHQFveP1XpX6zerbrEzrKHoXqPnR7JHK4XNG2YqdGIbGwUyG0BCL2AZC7CjHTgFVVCGsLI8FCIkKOQZErJtQFFyDIHZfIAlWipAMapkFAOWPGW3OBKjpXN8Crd4DpUMWuFPGjMhOQRCPHIOpNygndtKLmIGO2uW8qZHJix78wR51hVWRGDEeYK1VDMkvRR0VoGPWaRcAjKbVFIGRCXSDbI2XvTcD2JeXeFKamDFYgG0DgYIXlMB6uOENihX6FpL2jahnvtG9sFDGYCsPJjsvXFLQVKPKQrD3OUQAERlRIQOxeT5IBCWOAqQrUQtHN6yt12Wva/hccP1MnP2imG7FVJYoFNPDNa0JZr88dxJ9e5/u1uRxP2TpgmpaDemGeYQEkHIAqGc3o6S3Nc0tNekxd0u7MwPh7YjlVvpaUnjM5jic3XpJEj+eeD9oh4UeVcYlNzu3EweacfL10lk3OpN2iJiHMSPJbufLhIXPV9ZLKYfIFVEYVDx5MZRTFPBR/OpRHLTONNJLPBSEP+POOKWQKQgSaP4IdECSfaZWmPUfsmXcbBR3rXympSEVNaLUggEF9qE4vJMLLDRTuv5FzICirgaTakPM3j3ngWbBZlLZxN1BZHtDnSgAEDW4PZjAMZv0Uh+e4zZJzhube4VZBr9qRO2qxahPWQ8RaFaWSvENRsTQBGg5Dk+o8hZFeucll1ALMx6kTW6ogpAinvDgabCUgTsYCTlLJRUJNQzHLRL9zILLKTXGEAYBMXWnmcg4qInAHLoFRFNiBPJXiuXtiBmYdfHAoLY5MM6XXLrhUSD3iYyirKFWDiAIxsVV7aI4kTEkcTcpbAqMHEqYYLMsDROLxkMRnYO2dOBIGUSPZUKBPNWEai78duFQ6gtVqWXI4IeO4Wr63KaVtUI5MmQaxJlhuKEU8bqNZprbwEM5HE7QjDiCN/bMDGmAQ4DFxObFVQEOQMf8QNxCXUqleXbXPBMzEMNOYWkSCRSYTLqDaYSRUAP9VGOMlHRFud6a5EgSweHZyCTGcfDDqxIM4mZ9oHpXliI6gKRtuhg07QFEfwNTRw6AtWZKugWAZZMJ0aKYdyzTUjB3iXgovSDE6eS3rVGSsy11aI27zEV9DWWqLYXj5WJYFBXGTT3IXXAoY4lPZ7Kz85kWO3EeHUsR0ei3PZ3M/2uqz2hY7K6QWiKT0KS6G/b1WAEFmwDIF9ti2JbEnTF95cCQZ3dyElJH0BoC96LtnFxdXH6+blP7jCpNRoU/MNYyU6mt9QvHk15Oc1J2cFnV0DOxAPKPdF6nq/+mTT/Bw4rFV/0aBy+l2");

                    if (license != null && !String.IsNullOrEmpty(license.ProductUriClient))
                    {
                        // An empty ProductUriClient puts no limit on clients; otherwise the
                        // application's ProductUri must equal it exactly, so even a trailing slash
                        // or a case difference throws.
                        if (license.ProductUriClient != application.ProductUri)
                        {
                            throw new ApplicationLicenseException("Client Product URI does not match the license Product URI.");
                        }
                    }
                }

                if (application.ApplicationType == ApplicationType.Server || application.ApplicationType == ApplicationType.ClientAndServer)
                {
                    // ClientAndServer applications pass through both blocks, so the license's
                    // client URI and server URI, where set, must each equal the same ProductUri.
                    ApplicationLicense license = FindLicense("MIIEgjCCA+ugAwIBAgIEALs7njANBgkqhkiG9w0BAQUFADCBlDELMAkGA1UEBhMCREUxDzANBgNVBHhMPjLohFHzjuHNBYNMF2ZJFpxMT0Pog8CbJWGvZQThCiFGYFMGIShOsxuhtCFjNDD8mM0cNXNxb07lM15uUYKERPtOK7QOOnqIA0YsSQSkPzTfXwADFGCWQTWeS8ApTiB3VvQbEDfwFIKaM4MzUFOvRN4xHQFveP1XpX6zerbrEzrKHoXqPnR7JHK4XNG2YqdGIbGwUyG0BCL2AZC7CjHTgFVVCGsLI8FCIkKOQZErJtQFFyDIHZfIAlWipAMapkFAOWPGW3OBKjpXN8Crd4DpUMWuFPGjMhOQRCPHIOpNygndtKLmIGO2uW8qZHJix78wR51hVWRGDEeYK1VDMkvRR0VoGPWaRcAjKbVFIGRCXSDbI2XvTcD2JeXeFKamDFYgG0DgYIXlMB6uOENihX6FpL2jahnvtG9sFDGYCsPJjsvXFLQVKPKQrD3OUQAERlRIQOxeT5IBCWOAqQrUQtHN6yt12Wva/hccP1MnP2imG7FVJYoFNPDNa0JZr88dxJ9e5/u1uRxP2TpgmpaDemGeYQEkHIAqGc3o6S3Nc0tNekxd0u7MwPh7YjlVvpaUnjM5jic3XpJEj+eeD9oh4UeVcYlNzu3EweacfL10lk3OpN2iJiHMSPJbufLhIXPV9ZLKYfIFVEYVDx5MZRTFPBR/OpRHLTONNJLPBSEP+POOKWQKQgSaP4IdECSfaZWmPUfsmXcbBR3rXympSEVNaLUggEF9qE4vJMLLDRTuv5FzICirgaTakPM3j3ngWbBZlLZxN1BZHtDnSgAEDW4PZjAMZv0Uh+e4zZJzhube4VZBr9qRO2qxahPWQ8RaFaWSvENRsTQBGg5Dk+o8hZFeucll1ALMx6kTW6ogpAinvDgabCUgTsYCTlLJRUJNQzHLRL9zILLKTXGEAYBMXWnmcg4qInAHLoFRFNiBPJXiuXtiBmYdfHAoLY5MM6XXLrhUSD3iYyirKFWDiAIxsVV7aI4kTEkcTcpbAqMHEqYYLMsDROLxkMRnYO2dOBIGUSPZUKBPNWEai78duFQ6gtVqWXI4IeO4Wr63KaVtUI5MmQaxJlhuKEU8bqNZprbwEM5HE7QjDiCN/bMDGmAQ4DFxObFVQEOQMf8QNxCXUqleXbXPBMzEMNOYWkSCRSYTLqDaYSRUAP9VGOMlHRFud6a5EgSweHZyCTGcfDDqxIM4mZ9oHpXliI6gKRtuhg07QFEfwNTRw6AtWZKugWAZZMJ0aKYdyzTUjB3iXgovSDE6eS3rVGSsy11aI27zEV9DWWqLYXj5WJYFBXGTT3IXXAoY4lPZ7Kz85kWO3EeHUsR0ei3PZ3M/2uqz2hY7K6QWiKT0KS6G/b1WAEFmwDIF9ti2JbEnTF95cCQZ3dyElJH0BoC96LtnFxdXH6+blP7jCpNRoU/MNYyU6mt9QvHk15Oc1J2cFnV0DOxAPKPdF6nq/+mTT/Bw4rFV/0aBy+l2");

                    if (license != null && !String.IsNullOrEmpty(license.ProductUriServer))
                    {
                        if (license.ProductUriServer != application.ProductUri)
                        {
                            throw new ApplicationLicenseException("Server Product URI does not match the license Product URI.");
                        }
                    }
                }
            }
        }
        #endregion

        #region Private Members
        /// <summary>
        /// Written by Initialize under s_lock.
        /// </summary>
        private static Guid s_seed;
        /// <summary>
        /// The single license accepted by AddProcessLicenses; null before the first successful load
        /// and after ClearProcessLicenses.
        /// </summary>
        private static EncryptedLicense s_license;
        /// <summary>
        /// One DefaultSecurityProvider instance shared by every validation in this class, read
        /// through the SecurityProvider property.
        /// </summary>
        private static readonly ISecurityProvider s_securityProvider = new DefaultSecurityProvider();
        /// <summary>
        /// Monitor object for every lock statement in this class; it guards both s_license and
        /// s_seed.
        /// </summary>
        private static readonly object s_lock = new SecureLock();
        #endregion
    }
}
