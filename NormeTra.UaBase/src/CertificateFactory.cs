using System;
using System.IO;
using System.Text;
using System.Globalization;
using System.Diagnostics;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Collections.Generic;
using System.Runtime.Versioning;
using NormeTra.UaSchema;
using TraceBase = NormeTra.UaBase.TraceBase<NormeTra.UaBase.TraceStackModuleInfo>;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Certificate Factory class.
    /// </summary>
#if NET
    [SupportedOSPlatform("windows")]
#endif
    public class CertificateFactory
    {
        public ISecurityProvider SecurityProvider { get; private set; }

        /// <summary>
        /// Initializes an instance of the class
        /// </summary>
        /// <param name="provider">The provider.</param>
        public CertificateFactory(ISecurityProvider provider)
        {
            SecurityProvider = provider;
        }

        /// <summary>
        /// Gets/Sets the Path tho the CertificateGenerator executable, if it is not installed in the application folder.
        /// </summary>
        public static string CertificateGeneratorPath { get; set; }

        /// <summary>
        /// Sets the folder where the temporary files for command line will be generated. If not set, the system temp folder will be used.
        /// </summary>
        public static string TempFileFolder { get; set; }

        #region IDisposable

        private bool m_disposed;

        /// <summary>
        /// An overrideable version of the Dispose.
        /// </summary>
#pragma warning disable IDE0060 // Remove unused parameter
        protected virtual void Dispose(bool disposing)
        {
            // Only records disposal. The class holds no unmanaged resources of its own.
            if (!m_disposed)
            {
                m_disposed = true;
            }
        }
#pragma warning restore IDE0060 // Remove unused parameter

        /// <summary>
        /// Frees any unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Creates a new X509 certificate using the directory store for and issuer and private key.
        /// </summary>
        /// <param name="storePath">The path to the directory (or a string that WindowsStore.GetStore expects for a Windows Store) to store the certificate in.</param>
        /// <param name="settings"> settings used for the creation of the certificate</param>        
        /// <returns>The new certificate with the private key.</returns>
        public ICertificate CreateCertificate(string storePath, CreateCertificateSettings settings)
        {
            if (TraceBase.IncludeInterfaceCall) { TraceBase.InterfaceCall("=> CertificateFactory.CreateCertificate"); }

            try
            {
                // check if private key directory is not a full path
                if (!SecurityUtils.IsWindowStorePath(storePath))
                {
                    // Relative directory paths are resolved and created. With exceptions
                    // suppressed, a path that cannot be resolved comes back empty and is reported
                    // as a configuration error.
                    var fileStoreFilePath = FilePathUtils.GetAbsoluteDirectoryPath(storePath, new FilePathSettings() { CreateAlways = true, SuppressExceptions = true });
                    //Create the path if it is doesn't exist
                    if (string.IsNullOrEmpty(fileStoreFilePath))
                    {
                        throw new StatusException(StatusCodes.BadConfigurationError, "The specified certificate store does not exist. StorePath='" + storePath + "'");
                    }
                    storePath = fileStoreFilePath;
                }

                if (TraceBase.IncludeData)
                {
                    TraceBlock trace = TraceBase.StartDataBlock();
                    TraceBase.Data(trace, "CreateCertificate {");
                    TraceBase.Data(trace, "   StorePath={0}", storePath);
                    TraceBase.Data(trace, "   ApplicationName={0}", settings.CommonName);
                    TraceBase.Data(trace, "   SubjectName={0}", settings.SubjectName);
                    TraceBase.Data(trace, "   ApplicationUri={0}", settings.ApplicationUri);
                    TraceBase.Data(trace, "   DomainNames={0}", new Variant((IEnumerable<string>)settings.DomainNames));
                    TraceBase.Data(trace, "   PublicKeyAlgorithm={0}", settings.KeySize);
                    TraceBase.Data(trace, "   StartTime={0}", settings.StartTime);
                    TraceBase.Data(trace, "   LifetimeInMonths={0}", settings.LifetimeInMonths);
                    TraceBase.Data(trace, "   HashSizeInBits={0}", settings.HashSizeInBits);
                    TraceBase.Data(trace, "   IsCA={0}", settings.IsCA);
                    TraceBase.Data(trace, "   PrivateKeyFormat={0}", settings.PrivateKeyFormat);
                    TraceBase.Data(trace, "}");
                    TraceBase.EndDataBlock(trace);
                }

                FileInfo executablePath = GetCertificateGeneratorPath();

                // sanitize the settings
                SetSuitableDefaults(settings);

                // The tool expects '/' between subject name fields, so the delimiter is converted
                // after the defaults are applied.
                settings.SubjectName = SecurityUtils.ChangeSubjectNameDelimiter(settings.SubjectName, '/');

                // GetTempFile honours TempFileFolder and restricts access to the current user.
                string tempFile = GetTempFile();

                try
                {
                    WriteCertificateSettingsToFile(settings, storePath, tempFile);

                    // create proceess to spawn the certificategenerator
                    Process executable = CreateProcess(executablePath, tempFile);

                    if (TraceBase.IncludeData)
                    {
                        TraceCertificateGeneratorfile(executablePath, tempFile);
                    }

                    executable.Start();
                    executable.WaitForExit();

                    // The tool gets one more run only on a non-zero exit code. The second exit
                    // code is not checked. The outcome is judged only from what the tool wrote
                    // back into the parameter file.
                    if (executable.ExitCode != 0)
                    {
                        executable.Start();
                        executable.WaitForExit();
                    }

                    string thumbprint = null;

                    try
                    {
                        // The tool overwrites the parameter file with its results. If the file
                        // still starts with "-cmd", the tool never processed it.
                        thumbprint = EvaluateResultOfCertificateGeneratorExe(tempFile);
                    }
                    catch (StatusException)
                    {
                        //if we could not evaluate the result, try to run it again
                        WriteCertificateSettingsToFile(settings, storePath, tempFile);

                        // create proceess to spawn the certificategenerator
                        executable.Start();
                        executable.WaitForExit();

                        thumbprint = EvaluateResultOfCertificateGeneratorExe(tempFile);
                    }

                    if (TraceBase.IncludeData)
                    {
                        TraceBase.Data("Thumbprint={0}", thumbprint);
                    }
                    ICertificate certificate = null;

                    // fetch the certificate from the store.
                    using (ICertificateStore store = SecurityProvider.CreateCertificateStore(storePath, false, false))
                    {
                        // A PEM key is looked up without asking the store for the private key.
                        // Otherwise the private key is loaded, with the password only when the
                        // store is a DirectoryCertificateStore.
                        if (settings.PrivateKeyFormat == "PEM")
                        {
                            certificate = store.Find(thumbprint, false);
                        }
                        else if (!string.IsNullOrEmpty(settings.PrivateKeyPassword) && store is DirectoryCertificateStore directoryCertificateStore)
                        {
                            //get certificate and private key from store
                            certificate = directoryCertificateStore.Find(null, thumbprint, true, settings.PrivateKeyPassword);
                        }
                        else
                        {
                            //get certificate and private key from store
                            certificate = store.Find(null, thumbprint, true, null);
                        }
                    }

                    return certificate;
                }
                catch (Exception e)
                {
                    TraceBase.Error(e, "Could not create a certificate via a proxy.");
                    // Every failure, including a StatusException from the tool, is rethrown as
                    // BadUnexpectedError with the original exception as its inner exception.
                    throw new StatusException(e, StatusCodes.BadUnexpectedError, "Could not create a certificate via a proxy.");
                }
                finally
                {
                    // The parameter file holds key material and passwords, so it is deleted on
                    // every path. A delete failure is swallowed so it cannot hide the real result
                    // or exception.
                    if (tempFile != null)
                    {
                        try
                        {
                            File.Delete(tempFile);
                        }
                        catch
                        {
                        }
                    }
                }
            }
            finally
            {
                if (TraceBase.IncludeInterfaceCall) { TraceBase.InterfaceCall("<= CertificateFactory.CreateCertificate"); }
            }
        }

        /// <summary>
        /// Creates a new X509 and adds it to the directory store for an application instance or user.
        /// </summary>
        /// <param name="provider">The security provider used to create the certificate store.</param>
        /// <param name="storePath">The path to the directory (or a string that WindowsStore.GetStore expects for a Windows Store) to store the certificate in.</param>
        /// <param name="settings"> settings used for the creation of the certificate</param>        
        /// <returns>The new certificate with the private key.</returns>
        public static ICertificate Create(ISecurityProvider provider, string storePath, CreateCertificateSettings settings)
        {
            if (TraceBase.IncludeInterfaceCall) { TraceBase.InterfaceCall("=> CertificateFactory.CreateCertificate"); }

            try
            {
                if (settings == null)
                {
                    throw new ArgumentNullException(nameof(settings));
                }

                FileInfo executablePath = GetCertificateGeneratorPath();

                if (!executablePath.Exists)
                {
                    throw new StatusException(StatusCodes.BadConfigurationError, "Cannot find the Opc.Ua.CertificateGenerator utility: {0}", executablePath);
                }

                // check if private key directory is not a full path
                if (!SecurityUtils.IsWindowStorePath(storePath))
                {
                    // Unlike CreateCertificate, exceptions are not suppressed here, so a bad path
                    // throws from FilePathUtils itself.
                    storePath = FilePathUtils.GetAbsoluteDirectoryPath(storePath, new FilePathSettings() { CreateAlways = true });
                }

                // sanitize the settings
                SetSuitableDefaults(settings);

                settings.SubjectName = SecurityUtils.ChangeSubjectNameDelimiter(settings.SubjectName, '/');

                string tempFile = GetTempFile();

                try
                {
                    WriteCertificateSettingsToFile(settings, storePath, tempFile);

                    // create proceess to spawn the certificategenerator
                    Process executable = CreateProcess(executablePath, tempFile);

                    if (TraceBase.IncludeData)
                    {
                        TraceCertificateGeneratorfile(executablePath, tempFile);
                    }

                    executable.Start();
                    executable.WaitForExit();

                    // One extra run on a non-zero exit code, as in CreateCertificate. The second
                    // exit code is not checked.
                    if (executable.ExitCode != 0)
                    {
                        executable.Start();
                        executable.WaitForExit();
                    }

                    string thumbprint = null;

                    try
                    {
                        thumbprint = EvaluateResultOfCertificateGeneratorExe(tempFile);
                    }
                    catch (StatusException)
                    {
                        //if we could not evaluate the result, try to run it again
                        WriteCertificateSettingsToFile(settings, storePath, tempFile);

                        // create proceess to spawn the certificategenerator
                        executable.Start();
                        executable.WaitForExit();

                        thumbprint = EvaluateResultOfCertificateGeneratorExe(tempFile);
                    }

                    // fetch the certificate from the store.
                    using (ICertificateStore store = provider.CreateCertificateStore(storePath, false, false))
                    {
                        // First tries to load the certificate with its private key. If that fails,
                        // the public certificate alone is returned. Only when both fail is this an
                        // error.
                        ICertificate certificate = store.Find(null, thumbprint, true, settings.PrivateKeyPassword);

                        if (certificate == null)
                        {
                            certificate = store.Find(thumbprint, false);
                        }

                        if (certificate == null)
                        {
                            throw new StatusException(StatusCodes.BadUnexpectedError, "Could not find newly created certificate in the store: " + storePath);
                        }
                        return certificate;
                    }
                }
                finally
                {
                    if (tempFile != null)
                    {
                        try
                        {
                            File.Delete(tempFile);
                        }
                        catch
                        {
                        }
                    }
                }
            }
            finally
            {
                if (TraceBase.IncludeInterfaceCall) { TraceBase.InterfaceCall("<= CertificateFactory.CreateCertificate"); }
            }
        }

        /// <summary>
        /// Revokes a certificate using the issuer certificate and private key held in a directory store.
        /// </summary>
        /// <param name="securityProvider">Provide the ICertificateStore for the certificate</param>
        /// <param name="storePath">The path to the directory (or a string that WindowsStore.GetStore expects for a Windows Store) to store the certificate in.</param>
        /// <param name="thumbprint">Thumbprint of the issuer certificate</param>
        /// <param name="password">password of the issuer private key</param>
        /// <param name="certificate">Certificate used for revocation</param>
        public static void Revoke(ISecurityProvider securityProvider, string storePath, string thumbprint, string password, ICertificate certificate)
        {
            if (storePath == null)
            {
                throw new ArgumentNullException(nameof(storePath));
            }

            if (thumbprint == null)
            {
                throw new ArgumentNullException(nameof(thumbprint));
            }

            if (certificate == null)
            {
                throw new ArgumentNullException(nameof(certificate));
            }

            // get path to CertificateGenerator exe.
            FileInfo executablePath = GetCertificateGeneratorPath();

            if (!executablePath.Exists)
            {
                throw new StatusException(StatusCodes.BadConfigurationError, "Cannot find the Opc.Ua.CertificateGenerator utility: {0}", executablePath);
            }

            // check if private key directory is not a full path
            if (SecurityUtils.IsWindowStorePath(storePath))
            {
                // Revocation needs the issuer's key file on disk, so Windows stores are refused.
                throw new StatusException(StatusCodes.BadInvalidArgument, "Can only revoke certificates for issuers in a directory store.");
            }

            byte[] privateKey = null;

            // fetch public key from the directory.
            using (ICertificateStore store = securityProvider.CreateCertificateStore(new CertificateStoreSettings() { StorePath = storePath, NoPrivateKeys = false }))
            {
                // The store's own resolved path replaces the caller's path, so the tool receives
                // the path the store actually uses.
                storePath = store.StorePath;

                ICertificate issuer = store.Find(thumbprint, false);

                if (issuer == null)
                {
                    throw new StatusException(StatusCodes.BadInvalidArgument, "Cannot find issuer certificate.");
                }

                // The issuer's private key file is read whole and passed to the tool as bytes.
                // Revocation cannot continue without it.
                string privateKeyFile = store.GetPrivateKeyFilePath(thumbprint);

                if (privateKeyFile == null)
                {
                    throw new StatusException(StatusCodes.BadInvalidArgument, "Cannot find issuer private key.");
                }

                privateKey = File.ReadAllBytes(privateKeyFile);
            }

            string tempFile = GetTempFile();

            try
            {
                WriteRevokeSettingsToFile(storePath, password, certificate, privateKey, tempFile);

                // create proceess to spawn the certificategenerator
                Process executable = CreateProcess(executablePath, tempFile);

                if (TraceBase.IncludeData)
                {
                    TraceCertificateGeneratorfile(executablePath, tempFile);
                }

                executable.Start();
                executable.WaitForExit();

                if (executable.ExitCode != 0)
                {
                    executable.Start();
                    executable.WaitForExit();
                }

                try
                {
                    EvaluateResultOfCertificateGeneratorExeForRevoke(tempFile);
                }
                catch (StatusException)
                {
                    //if we could not evaluate the result, try to run it again
                    WriteRevokeSettingsToFile(storePath, password, certificate, privateKey, tempFile);

                    // create proceess to spawn the certificategenerator
                    executable.Start();
                    executable.WaitForExit();

                    EvaluateResultOfCertificateGeneratorExeForRevoke(tempFile);
                }
            }
            finally
            {
                if (tempFile != null)
                {
                    try
                    {
                        File.Delete(tempFile);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Converts a certificate key pair to a new format/password.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <param name="newPassword">The new password.</param>
        /// <param name="newKeyFormat">The new key format.</param>
        /// <returns></returns>
        public static CertificateKeyPair Convert(
            CertificateKeyPair input,
            string newPassword,
            string newKeyFormat)
        {
            if (input == null)
            {
                throw new ArgumentNullException(nameof(input));
            }

            FileInfo executablePath = GetCertificateGeneratorPath();

            if (!executablePath.Exists)
            {
                throw new StatusException(StatusCodes.BadConfigurationError, "Cannot find the Opc.Ua.CertificateGenerator utility: {0}", executablePath);
            }

            string tempFile = GetTempFile();

            try
            {
                StreamWriter ostrm = new StreamWriter(tempFile);

                ostrm.WriteLine("-cmd convert");
                // Certificate and key go to the tool as encoded bytes under the file path option
                // names, not as file paths.
                ostrm.WriteLine("-publicKeyFilePath {0}", new ByteString(input.Certificate.GetRawData(false)));
                ostrm.WriteLine("-privateKeyFilePath {0}", new ByteString(input.PrivateKey));

                if (!string.IsNullOrEmpty(input.PrivateKeyPassword))
                {
                    ostrm.WriteLine("-privateKeyPassword {0}", input.PrivateKeyPassword);
                }

                // A bool formats as "True" or "False". This tells the tool whether the input key
                // is PEM.
                ostrm.WriteLine("-pemInput {0}", (input.PrivateKeyFormat == "PEM") ? true : false);

                if (newKeyFormat == "PEM")
                {
                    ostrm.WriteLine("-pem true");
                }

                if (!string.IsNullOrEmpty(newPassword))
                {
                    ostrm.WriteLine("-password " + newPassword);
                }

                ostrm.WriteLine("");
                ostrm.Close();

                // create proceess to spawn the certificategenerator
                Process executable = CreateProcess(executablePath, tempFile);

                if (TraceBase.IncludeData)
                {
                    TraceCertificateGeneratorfile(executablePath, tempFile);
                }

                executable.Start();
                executable.WaitForExit();

                if (executable.ExitCode != 0)
                {
                    executable.Start();
                    executable.WaitForExit();
                }

                string line = null;

                using (StreamReader istrm = new StreamReader(tempFile))
                {
                    // Password and format are set from the arguments, because the tool's reply
                    // carries only the certificate and the key.
                    CertificateKeyPair result = new CertificateKeyPair();
                    result.PrivateKeyPassword = newPassword;
                    result.PrivateKeyFormat = newKeyFormat;

                    while ((line = istrm.ReadLine()) != null)
                    {
                        if (!string.IsNullOrEmpty(line))
                        {
                            // Any "-cmd" line means the tool did not rewrite the file. A reply
                            // with no key lines returns a pair whose certificate or key stays
                            // unset.
                            if (line.StartsWith("-cmd"))
                            {
                                throw new StatusException(StatusCodes.BadUnexpectedError, "Input file was not processed properly.");
                            }

                            if (line.StartsWith("-error"))
                            {
                                throw new StatusException(StatusCodes.BadUnexpectedError, line);
                            }

                            if (line.StartsWith("-publicKeyFilePath"))
                            {
                                ByteString file = ByteString.Parse(line.Substring("-publicKeyFilePath".Length).Trim());
                                result.Certificate = SecurityUtils.LoadCertificate((byte[])file, false);
                            }

                            if (line.StartsWith("-privateKeyFilePath"))
                            {
                                result.PrivateKey = (byte[])ByteString.Parse(line.Substring("-privateKeyFilePath".Length).Trim());
                            }
                        }
                    }

                    return result;
                }
            }
            finally
            {
                if (tempFile != null)
                {
                    try
                    {
                        File.Delete(tempFile);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the existing certificate while preserving the private key.
        /// </summary>
        /// <param name="newCertificate">The new certificate.</param>
        /// <param name="existingCertificate">The existing certificate.</param>
        /// <returns>
        /// A new certificate containing both the new public key and the existing private key.
        /// </returns>
        public static ICertificate Replace(
            ICertificate newCertificate,
            ICertificate existingCertificate)
        {
            if (newCertificate == null)
            {
                throw new ArgumentNullException(nameof(newCertificate));
            }

            if (existingCertificate == null)
            {
                throw new ArgumentNullException(nameof(existingCertificate));
            }

            FileInfo executablePath = GetCertificateGeneratorPath();

            if (!executablePath.Exists)
            {
                throw new StatusException(StatusCodes.BadConfigurationError, "Cannot find the Opc.Ua.CertificateGenerator utility: {0}", executablePath);
            }

            // The existing private key is exported as PFX, so the certificate must hold one.
            if (!existingCertificate.HasPrivateKey)
            {
                throw new StatusException(StatusCodes.BadInvalidArgument, "Existing certificate must have a PrivateKey.");
            }

            string tempFile = GetTempFile();

            try
            {
                StreamWriter ostrm = new StreamWriter(tempFile);

                ostrm.WriteLine("-cmd replace");
                ostrm.WriteLine("-publicKeyFilePath {0}", new ByteString(newCertificate.GetRawData(false)));
                ostrm.WriteLine("-privateKeyFilePath {0}", new ByteString(existingCertificate.InternalCertificate.Export(X509ContentType.Pfx)));
                ostrm.WriteLine("");
                ostrm.Close();

                // create proceess to spawn the certificategenerator
                Process executable = CreateProcess(executablePath, tempFile);

                if (TraceBase.IncludeData)
                {
                    TraceCertificateGeneratorfile(executablePath, tempFile);
                }

                executable.Start();
                executable.WaitForExit();

                if (executable.ExitCode != 0)
                {
                    executable.Start();
                    executable.WaitForExit();
                }

                string line = null;

                using (StreamReader istrm = new StreamReader(tempFile))
                {
                    while ((line = istrm.ReadLine()) != null)
                    {
                        if (!string.IsNullOrEmpty(line))
                        {
                            if (line.StartsWith("-cmd"))
                            {
                                throw new StatusException(StatusCodes.BadUnexpectedError, "Input file was not processed properly.");
                            }

                            if (line.StartsWith("-error"))
                            {
                                throw new StatusException(StatusCodes.BadUnexpectedError, line);
                            }

                            // The first "-privateKeyFilePath" line carries a PFX combining the new
                            // certificate with the existing key. It is loaded with an empty
                            // password.
                            if (line.StartsWith("-privateKeyFilePath"))
                            {
                                return new Certificate((byte[])ByteString.Parse(line.Substring("-privateKeyFilePath".Length).Trim()), string.Empty);
                            }
                        }
                    }
                }

                // Reached when the reply has no key line at all.
                throw new StatusException(StatusCodes.BadUnexpectedError, "Input file was not processed properly.");
            }
            finally
            {
                if (tempFile != null)
                {
                    try
                    {
                        File.Delete(tempFile);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Signs the certificate request and returns the result.
        /// </summary>
        /// <param name="certificateRequest">The certificate request.</param>
        /// <param name="issuer">The issuer.</param>
        /// <param name="settings">The settings.</param>
        /// <returns></returns>
        public static ICertificate Sign(
            byte[] certificateRequest,
            CertificateKeyPair issuer,
            SignCertificateSettings settings)
        {
            if (certificateRequest == null)
            {
                throw new ArgumentNullException(nameof(certificateRequest));
            }

            if (issuer == null)
            {
                throw new ArgumentNullException(nameof(issuer));
            }

            // A missing settings object means defaults: no extra names, a 0 lifetime as written,
            // and a hash size of 256.
            if (settings == null)
            {
                settings = new SignCertificateSettings();
            }

            FileInfo executablePath = GetCertificateGeneratorPath();

            if (!executablePath.Exists)
            {
                throw new StatusException(StatusCodes.BadConfigurationError, "Cannot find the Opc.Ua.CertificateGenerator utility: {0}", executablePath);
            }

            settings.SubjectName = SecurityUtils.ChangeSubjectNameDelimiter(settings.SubjectName, '/');

            string tempFile = GetTempFile();

            try
            {
                StreamWriter ostrm = new StreamWriter(tempFile);

                ostrm.WriteLine("-cmd process");
                ostrm.WriteLine("-requestFilePath {0}", new ByteString(certificateRequest));
                ostrm.WriteLine("-issuerKeyFilePath {0}", new ByteString(issuer.PrivateKey));

                if (!string.IsNullOrEmpty(issuer.PrivateKeyPassword))
                {
                    ostrm.WriteLine("-issuerKeyPassword {0}", issuer.PrivateKeyPassword);
                }

                if (!string.IsNullOrEmpty(settings.SubjectName))
                {
                    ostrm.WriteLine("-subjectName {0}", settings.SubjectName);
                }

                if (!string.IsNullOrEmpty(settings.ApplicationUri))
                {
                    ostrm.WriteLine("-applicationUri {0}", settings.ApplicationUri);
                }

                if (settings.DomainNames != null && settings.DomainNames.Count > 0)
                {
                    StringBuilder buffer = new StringBuilder();

                    for (int ii = 0; ii < settings.DomainNames.Count; ii++)
                    {
                        if (buffer.Length > 0)
                        {
                            buffer.Append(",");
                        }

                        buffer.Append(settings.DomainNames[ii]);
                    }

                    ostrm.WriteLine("-domainNames {0}", buffer.ToString());
                }

                if (settings.StartTime > DateTime.MinValue)
                {
                    // Same encoding as the issue command: ticks since 1601-01-01, so one day after
                    // that epoch is 864000000000.
                    ostrm.WriteLine("-startTime {0}", settings.StartTime.Ticks - new DateTime(1601, 1, 1).Ticks);
                }

                ostrm.WriteLine("-lifetimeInMonths {0}", settings.LifetimeInMonths);
                // A hash size of 0 is sent as 256.
                ostrm.WriteLine("-hashSize {0}", (settings.HashSizeInBits == 0) ? (ushort)256 : settings.HashSizeInBits);
                ostrm.WriteLine("");
                ostrm.Close();

                Process executable = CreateProcess(executablePath, tempFile);

                if (TraceBase.IncludeData)
                {
                    TraceCertificateGeneratorfile(executablePath, tempFile);
                }

                // create proceess to spawn the certificategenerator
                executable.Start();
                executable.WaitForExit();

                if (executable.ExitCode != 0)
                {
                    executable.Start();
                    executable.WaitForExit();
                }

                string line = null;

                using (StreamReader istrm = new StreamReader(tempFile))
                {
                    while ((line = istrm.ReadLine()) != null)
                    {
                        if (!string.IsNullOrEmpty(line))
                        {
                            if (line.StartsWith("-cmd"))
                            {
                                throw new StatusException(StatusCodes.BadUnexpectedError, "Input file was not processed properly.");
                            }

                            if (line.StartsWith("-error"))
                            {
                                throw new StatusException(StatusCodes.BadUnexpectedError, line);
                            }

                            if (line.StartsWith("-publicKeyFilePath"))
                            {
                                // The signed certificate comes back under "-publicKeyFilePath".
                                // The first such line is the result.
                                return new Certificate((byte[])ByteString.Parse(line.Substring("-publicKeyFilePath".Length).Trim()), true);
                            }
                        }
                    }

                    throw new StatusException(StatusCodes.BadUnexpectedError, "Invalid response produced by the CertificateGenerator.");
                }
            }
            finally
            {
                if (tempFile != null)
                {
                    try
                    {
                        File.Delete(tempFile);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Creates the certificate request.
        /// </summary>
        /// <param name="requestor">The requestor.</param>
        /// <param name="settings">The settings.</param>
        public byte[] CreateCertificateRequest(CertificateKeyPair requestor, CreateRequestSettings settings)
        {
            // Instance wrapper over the static CreateRequest.
            return CreateRequest(requestor, settings);
        }

        /// <summary>
        /// Creates the certificate request.
        /// </summary>
        /// <param name="requestor">The requestor.</param>
        /// <param name="settings">The settings.</param>
        public static byte[] CreateRequest(CertificateKeyPair requestor, CreateRequestSettings settings)
        {
            if (requestor == null)
            {
                throw new ArgumentNullException(nameof(requestor));
            }

            if (settings == null)
            {
                settings = new CreateRequestSettings();
            }

            // A request must keep the certificate's application URI and domain names. Domain names
            // must match in the same order. A null setting skips that check.
            if (!string.IsNullOrEmpty(settings.ApplicationUri) && requestor.Certificate != null
                && requestor.Certificate.ApplicationUri != settings.ApplicationUri)
            {
                throw new StatusException(StatusCodes.BadInvalidArgument, "ApplicationUri different from certificates ApplicationUri");
            }

            if (settings.DomainNames != null && !requestor.Certificate.DomainNames.SequenceEqual(settings.DomainNames))
            {
                throw new StatusException(StatusCodes.BadInvalidArgument, "DomainNames different from certificates DomainNames");
            }

            FileInfo executablePath = GetCertificateGeneratorPath();
            
            if (!executablePath.Exists)
            {
                throw new StatusException(StatusCodes.BadConfigurationError, "Cannot find the Opc.Ua.CertificateGenerator utility: {0}", executablePath);
            }
            
            // With no key bytes given, the key is exported from the certificate as PFX. An export
            // failure is reported the same way as a missing key.
            if (requestor.PrivateKey == null || requestor.PrivateKey.Length == 0)
            {
                if (requestor.Certificate.HasPrivateKey)
                {
                    try
                    {
                        requestor.PrivateKey = requestor.Certificate.InternalCertificate.Export(X509ContentType.Pfx);
                        // The key bytes are now PFX, so "-pemInput" must not be written for them.
                        requestor.PrivateKeyFormat = "PFX";
                    }
                    catch (Exception)
                    {
                        throw new StatusException(StatusCodes.BadInvalidArgument, "A private key is required to create a signing request.");
                    }
                }
                else
                {
                    throw new StatusException(StatusCodes.BadInvalidArgument, "A private key is required to create a signing request.");
                }
            }
            
            settings.SubjectName = SecurityUtils.ChangeSubjectNameDelimiter(settings.SubjectName, '/');
            
            string tempFile = GetTempFile();
            
            try
            {
                WriteCreateRequestSettingsToFile(requestor, settings, tempFile);

                // create proceess to spawn the certificategenerator
                Process executable = CreateProcess(executablePath, tempFile);
                
                if (TraceBase.IncludeData)
                {
                    TraceCertificateGeneratorfile(executablePath, tempFile);
                }
                
                executable.Start();
                executable.WaitForExit();
                
                if (executable.ExitCode != 0)
                {
                    executable.Start();
                    executable.WaitForExit();
                }
                
                try
                {
                    // parse output and get the csr.
                    return EvaluateCertificateGeneratorExeOutputForCreateRequest(tempFile);
                }
                catch (StatusException)
                {
                    //if we could not evaluate the result, try to run it again
                    WriteCreateRequestSettingsToFile(requestor, settings, tempFile);

                    // create proceess to spawn the certificategenerator
                    executable.Start();
                    executable.WaitForExit();

                    return EvaluateCertificateGeneratorExeOutputForCreateRequest(tempFile);
                }
            }
            finally
            {
                if (tempFile != null)
                {
                    try
                    {
                        File.Delete(tempFile);
                    }
                    catch
                    {
                    }
                }
            }
        }

        private static string GetTempFile()
        {
            string tempFile = null;

            // With no TempFileFolder configured, the file goes in the system temp folder.
            // Path.GetTempFileName creates it there.
            if (string.IsNullOrEmpty(TempFileFolder))
            {
                tempFile = Path.GetTempFileName();
            }
            else
            {
                // Joins TempFileFolder with a backslash and a random name. The file is created
                // empty at once so its access rules can be set before any secret is written.
                tempFile = TempFileFolder + "\\" + Path.GetRandomFileName();
                File.Create(tempFile).Dispose();
            }

            try
            {
                FileInfo fileInfo = new FileInfo(tempFile);
                FileSecurity fileSecurity = fileInfo.GetAccessControl();
                // Turns off inheritance and drops inherited entries, so folder permissions cannot
                // widen access to the file.
                fileSecurity.SetAccessRuleProtection(true, false);

                // Explicit entries are removed too. After this, the only entry left is the
                // full-control grant to the current Windows user added below.
                foreach (FileSystemAccessRule ace in fileSecurity.GetAccessRules(true, true, typeof(NTAccount)))
                {
                    fileSecurity.RemoveAccessRule(ace);
                }

                FileSystemAccessRule accessRule = new FileSystemAccessRule(
                    WindowsIdentity.GetCurrent().Name,
                    FileSystemRights.FullControl,
                    AccessControlType.Allow);

                fileSecurity.AddAccessRule(accessRule);

                fileInfo.SetAccessControl(fileSecurity);
            }
            catch
            {
                // If the permissions cannot be restricted, the file is removed rather than left
                // readable by others, and the original exception is rethrown.
                File.Delete(tempFile);
                throw;
            }

            return tempFile;
        }

        /// <summary>
        /// Returns the full path to the CertificateGenerator.exe.
        /// </summary>
        private static FileInfo GetCertificateGeneratorPath()
        {
            // Search order: the configured folder, or the folder of the assembly holding NodeId.
            // First the tool itself is looked for directly in that folder. Then a Bin subfolder of
            // that folder is tried, then of each parent in turn up to the root. Last, the
            // configured path is returned as a file, even if it does not exist.
            string application = CertificateGeneratorPath;

            if (string.IsNullOrEmpty(application))
            {
                FileInfo executableFile = new FileInfo(typeof(NodeId).Assembly.Location);
                application = executableFile.Directory.FullName;
            }

            DirectoryInfo folder = new DirectoryInfo(application);

            // A configured folder that does not exist fails here, before any search is made.
            if (!folder.Exists)
            {
                throw new StatusException(StatusCodes.BadConfigurationError, "Cannot find the path to the CertificateGenerator utility. Please check your configuration. CertificateGeneratorPath={0}", CertificateGeneratorPath);
            }

            // check as direct path.
            application = folder.FullName;
            application += "\\" + "Opc.Ua.CertificateGenerator.exe";

            application = FilePathUtils.GetAbsoluteFilePath(application, new FilePathSettings() { SuppressExceptions = true });

            if (application != null)
            {
                return new FileInfo(application);
            }

            // check as bin subdirectory.
            while (folder != null)
            {
                application = folder.FullName;
                application += "\\" + "Bin\\Opc.Ua.CertificateGenerator.exe";

                application = FilePathUtils.GetAbsoluteFilePath(application, new FilePathSettings() { SuppressExceptions = true });

                if (application != null)
                {
                    return new FileInfo(application);
                }

                folder = folder.Parent;
            }

            // default to configured path.
            application = CertificateGeneratorPath;

            // Returned without an existence check. Callers that test Exists report a missing tool
            // themselves.
            if (!string.IsNullOrEmpty(application))
            {
                return new FileInfo(application);
            }

            FileInfo thisLir = new FileInfo(typeof(NodeId).Assembly.Location);
            // Reached only when nothing was configured and no Bin folder up the tree holds the
            // tool.
            throw new StatusException(StatusCodes.BadConfigurationError, "Cannot find the CertificateGenerator utility in {0}. Please check your configuration.", thisLir.Directory.FullName);
        }

        /// <summary>
        /// Normalises creation settings in place, so the caller's object is changed. Key sizes
        /// below 1024 are raised to 1024. Other sizes must be multiples of 1024: 2048 passes, 1536
        /// throws. Lifetime is at least one month.
        /// </summary>
        private static void SetSuitableDefaults(CreateCertificateSettings settings)
        {
            // sanitize the inputs.
            if (settings.KeySize < 1024)
            {
                settings.KeySize = 1024;
            }

            if (settings.KeySize % 1024 != 0)
            {
                throw new ArgumentNullException("keySize", "PublicKeyAlgorithm must be a multiple of 1024.");
            }

            if (settings.LifetimeInMonths < 1)
            {
                settings.LifetimeInMonths = 1;
            }

            // parse a subject name if specified.
            List<string> fields = null;

            if (!string.IsNullOrEmpty(settings.SubjectName))
            {
                fields = SecurityUtils.ParseDistinguishedName(settings.SubjectName);
            }

            // determine the common name.
            if (string.IsNullOrEmpty(settings.CommonName))
            {
                // Without a common name, the subject name must supply one. An empty or missing
                // subject name is rejected.
                if (fields == null || fields.Count == 0)
                {
                    throw new ArgumentNullException("applicationName", "Must specify a applicationName or a subjectName.");
                }

                if (SecurityUtils.TryGetCommonName(fields, out string commonName))
                {
                    settings.CommonName = commonName;
                }
            }

            // Control characters and '/', ',' and ';' in the common name become '+'. This keeps
            // them from being read as delimiters in the '/'-separated subject handed to the tool.
            // For example, "A/B;C" becomes "A+B+C".
            StringBuilder buffer = new StringBuilder();
            for (int ii = 0; ii < settings.CommonName.Length; ii++)
            {
                char ch = settings.CommonName[ii];

                if (Char.IsControl(ch) || ch == '/' || ch == ',' || ch == ';')
                {
                    ch = '+';
                }

                buffer.Append(ch);
            }

            settings.CommonName = buffer.ToString();

            // check for certificate.
            if (!settings.IsCA)
            {
                // Non-CA certificates need an application URI. When none is given, it is built as
                // "urn:" + first domain name (or "localhost") + ":" + common name, with whitespace
                // and '+' turned into '_'. For example, "My App" with domains ["host1"] gives
                // "urn:host1:My_App".
                if (string.IsNullOrEmpty(settings.ApplicationUri))
                {
                    StringBuilder uribuffer = new StringBuilder();
                    uribuffer.Append("urn:");

                    if (settings.DomainNames != null && settings.DomainNames.Count > 0)
                    {
                        uribuffer.Append(settings.DomainNames[0]);
                    }
                    else
                    {
                        uribuffer.Append("localhost");
                    }

                    uribuffer.Append(":");

                    for (int ii = 0; ii < settings.CommonName.Length; ii++)
                    {
                        char ch = settings.CommonName[ii];

                        if (Char.IsWhiteSpace(ch) || ch == '+')
                        {
                            ch = '_';
                        }

                        uribuffer.Append(ch);
                    }

                    settings.ApplicationUri = uribuffer.ToString();
                }

                // Given or generated, the URI must be absolute and well formed, or creation stops
                // here. CA certificates skip this check.
                if (!Uri.IsWellFormedUriString(settings.ApplicationUri, UriKind.Absolute))
                {
                    throw new ArgumentNullException("applicationUri", "Must specify a valid URL.");
                }
            }

            if (string.IsNullOrEmpty(settings.SubjectName))
            {
                // A default subject is built only when none was given: "CN=My App", plus
                // "/DC=host1" when there is at least one domain name. Only the first domain is
                // used.
                settings.SubjectName = String.Format(CultureInfo.InvariantCulture, "CN={0}", settings.CommonName);

                // append domain to subject.
                if (settings.DomainNames != null && settings.DomainNames.Count > 0)
                {
                    settings.SubjectName = String.Format(CultureInfo.InvariantCulture, "{0}/DC={1}", settings.SubjectName, settings.DomainNames[0]);
                }
            }
        }

        private static void TraceCertificateGeneratorfile(FileInfo executablePath, string tempFile)
        {
            TraceBlock trace = TraceBase.StartDataBlock();

            TraceBase.Data(trace, "calling " + executablePath.FullName + " with {");
            using (StreamReader sr = new StreamReader(tempFile))
            {
                string line = null;

                while ((line = sr.ReadLine()) != null)
                {
                    // Passwords and private key lines are masked before tracing. Only the option
                    // name is kept, followed by "***", so "-password secret" is traced as
                    // "-password ***".
                    if (line.StartsWith("-password") || line.StartsWith("-privateKeyPassword") || line.StartsWith("-issuerKeyPassword")
                        || line.StartsWith("-privateKeyFilePath") || line.StartsWith("-issuerKeyFilePath"))
                    {
                        int separator = line.IndexOf(' ');
                        line = (separator > 0 ? line.Substring(0, separator) : line) + " ***";
                    }

                    TraceBase.Data(trace, "   {0}", line);
                }
                sr.Close();
            }

            TraceBase.Data(trace, "}");
            TraceBase.EndDataBlock(trace);
        }

        /// <summary>
        /// The tool runs without a shell, window or redirected streams. All input and output goes
        /// through the file named after -f. The path is quoted so spaces in it survive. The working
        /// directory is the tool's own folder.
        /// </summary>
        private static Process CreateProcess(FileInfo executablePath, string tempFile)
        {
            return new Process()
            {
                StartInfo =
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = false,
                    RedirectStandardError = false,
                    RedirectStandardInput = false,
                    CreateNoWindow = true,
                    FileName = executablePath.FullName,
                    Arguments = "-f \"" + tempFile + "\"",
                    WorkingDirectory = executablePath.DirectoryName
                }
            };
        }

        /// <summary>
        /// Reads the tool's reply. The first non-empty line decides the outcome: "-cmd" means the
        /// input was left untouched, "-thumbprint" carries the result, and "-error" carries the
        /// tool's message. A reply with none of these throws.
        /// </summary>
        private static string EvaluateResultOfCertificateGeneratorExe(string tempFile)
        {
            //read output parameters from the file
            string line = null;

            using (StreamReader istrm = new StreamReader(tempFile))
            {
                while ((line = istrm.ReadLine()) != null)
                {
                    if (!string.IsNullOrEmpty(line))
                    {
                        if (line.StartsWith("-cmd"))
                        {
                            throw new StatusException(StatusCodes.BadUnexpectedError, "Input file was not processed properly.");
                        }

                        if (line.StartsWith("-thumbprint"))
                        {
                            return line.Substring("-thumbprint".Length).Trim();
                        }

                        if (line.StartsWith("-error"))
                        {
                            throw new StatusException(StatusCodes.BadUnexpectedError, line);
                        }
                    }
                }
            }

            throw new StatusException(StatusCodes.BadUnexpectedError, "Input file was not processed properly. Thumbprint missing.");
        }

        /// <summary>
        /// Revocation returns no value. Success means the file was rewritten with no "-cmd" or
        /// "-error" line, and an empty file also counts as success.
        /// </summary>
        private static void EvaluateResultOfCertificateGeneratorExeForRevoke(string tempFile)
        {
            //read output parameters from the file
            string line = null;

            using (StreamReader istrm = new StreamReader(tempFile))
            {
                while ((line = istrm.ReadLine()) != null)
                {
                    if (!string.IsNullOrEmpty(line))
                    {
                        if (line.StartsWith("-cmd"))
                        {
                            throw new StatusException(StatusCodes.BadUnexpectedError, "Input file was not processed properly.");
                        }

                        if (line.StartsWith("-error"))
                        {
                            throw new StatusException(StatusCodes.BadUnexpectedError, line);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes the issue command, one "-option value" per line, ending with an empty line.
        /// Application URI and domain names are sent only for non-CA certificates.
        /// </summary>
        private static void WriteCertificateSettingsToFile(
            CreateCertificateSettings settings,
            string storePath,
            string tempFile)
        {
            StreamWriter ostrm = new StreamWriter(tempFile);

            ostrm.WriteLine("-cmd issue");
            ostrm.WriteLine("-storePath {0}", storePath);

            if (!string.IsNullOrEmpty(settings.CommonName))
            {
                ostrm.WriteLine("-applicationName {0}", settings.CommonName);
            }

            if (!string.IsNullOrEmpty(settings.SubjectName))
            {
                ostrm.WriteLine("-subjectName {0}", settings.SubjectName);
            }

            if (!settings.IsCA)
            {
                if (!string.IsNullOrEmpty(settings.ApplicationUri))
                {
                    ostrm.WriteLine("-applicationUri {0}", settings.ApplicationUri);
                }

                // Domain names are joined with commas, so ["a", "b"] is sent as "-domainNames
                // a,b".
                if (settings.DomainNames != null && settings.DomainNames.Count > 0)
                {
                    StringBuilder buffer = new StringBuilder();

                    for (int ii = 0; ii < settings.DomainNames.Count; ii++)
                    {
                        if (buffer.Length > 0)
                        {
                            buffer.Append(",");
                        }

                        buffer.Append(settings.DomainNames[ii]);
                    }

                    ostrm.WriteLine("-domainNames {0}", buffer.ToString());
                }
            }

            if (settings.StartTime > DateTime.MinValue)
            {
                // Start time is sent as 100-nanosecond ticks counted from 1601-01-01, the Windows
                // file time epoch. For example, 1601-01-02 00:00 is sent as 864000000000. The
                // DateTime is used as given, with no conversion between local time and UTC.
                // DateTime.MinValue means "not set" and leaves the option out.
                ostrm.WriteLine("-startTime {0}", settings.StartTime.Ticks - new DateTime(1601, 1, 1).Ticks);
            }

            ostrm.WriteLine("-lifetimeInMonths {0}", settings.LifetimeInMonths);

            ushort hashSizeInBits = settings.HashSizeInBits;

            // A hash size of 0 means unset and is sent as 256.
            if (hashSizeInBits == 0)
            {
                hashSizeInBits = 256;
            }

            ostrm.WriteLine("-hashSize {0}", hashSizeInBits);
            ostrm.WriteLine("-keySize {0}", settings.KeySize);

            if (!String.IsNullOrEmpty(settings.PrivateKeyPassword))
            {
                ostrm.WriteLine("-password {0}", settings.PrivateKeyPassword);
            }

            if (settings.IsCA)
            {
                ostrm.WriteLine("-ca true");
            }

            if (settings.PrivateKeyFormat == "PEM")
            {
                ostrm.WriteLine("-pem true");
            }

            // With an issuer, the new certificate is signed by that key pair rather than
            // self-signed. The issuer certificate and its key go in as encoded bytes.
            if (settings.Issuer != null)
            {
                ostrm.WriteLine("-issuerCertificate {0}", new ByteString(settings.Issuer.Certificate.GetRawData(false)));
                ostrm.WriteLine("-issuerKeyFilePath {0}", new ByteString(settings.Issuer.PrivateKey));

                if (!string.IsNullOrEmpty(settings.Issuer.PrivateKeyPassword))
                {
                    ostrm.WriteLine("-issuerKeyPassword {0}", settings.Issuer.PrivateKeyPassword);
                }

                if (settings.Issuer.PrivateKeyFormat == "PEM")
                {
                    ostrm.WriteLine("-pemInput true");
                }
            }

            ostrm.WriteLine("");
            ostrm.Close();
        }

        private static void WriteRevokeSettingsToFile(
            string storePath,
            string password,
            ICertificate certificate,
            byte[] privateKey,
            string tempFile)
        {
            // The using block closes the writer as well, so the explicit Close inside it only
            // makes that earlier.
            using (StreamWriter ostrm = new StreamWriter(tempFile))
            {
                ostrm.WriteLine("-cmd revoke");
                ostrm.WriteLine("-storePath {0}", storePath);
                ostrm.WriteLine("-publicKeyFilePath {0}", new ByteString(certificate.GetRawData(false)));
                ostrm.WriteLine("-issuerKeyFilePath {0}", new ByteString(privateKey));

                if (!String.IsNullOrEmpty(password))
                {
                    ostrm.WriteLine("-issuerKeyPassword {0}", password);
                }

                ostrm.WriteLine("");
                ostrm.Close();
            }
        }

        /// <summary>
        /// Returns the signing request bytes from the first "-requestFilePath" line. A "-cmd" or
        /// "-error" line met before it throws.
        /// </summary>
        private static byte[] EvaluateCertificateGeneratorExeOutputForCreateRequest(string tempFile)
        {
            string line = null;

            using (StreamReader istrm = new StreamReader(tempFile))
            {
                while ((line = istrm.ReadLine()) != null)
                {
                    if (!string.IsNullOrEmpty(line))
                    {
                        if (line.StartsWith("-cmd"))
                        {
                            throw new StatusException(StatusCodes.BadUnexpectedError, "Input file was not processed properly.");
                        }

                        if (line.StartsWith("-error"))
                        {
                            throw new StatusException(StatusCodes.BadUnexpectedError, line);
                        }

                        if (line.StartsWith("-requestFilePath"))
                        {
                            return (byte[])ByteString.Parse(line.Substring("-requestFilePath".Length).Trim());
                        }
                    }
                }

                throw new StatusException(StatusCodes.BadUnexpectedError, "Invalid response produced by the CertificateGenerator.");
            }
        }

        /// <summary>
        /// The requestor's certificate and private key are both sent. "-pemInput" tells the tool to
        /// read the key as PEM.
        /// </summary>
        private static void WriteCreateRequestSettingsToFile(CertificateKeyPair requestor, CreateRequestSettings settings, string tempFile)
        {
            StreamWriter ostrm = new StreamWriter(tempFile);

            ostrm.WriteLine("-cmd request");
            ostrm.WriteLine("-publicKeyFilePath {0}", new ByteString(requestor.Certificate.GetRawData(false)));
            ostrm.WriteLine("-privateKeyFilePath {0}", new ByteString(requestor.PrivateKey));

            if (requestor.PrivateKeyFormat == "PEM")
            {
                ostrm.WriteLine("-pemInput true");
            }

            if (!String.IsNullOrEmpty(requestor.PrivateKeyPassword))
            {
                ostrm.WriteLine("-privateKeyPassword {0}", requestor.PrivateKeyPassword);
            }

            #region Optional

            if (!string.IsNullOrEmpty(settings.SubjectName))
            {
                ostrm.WriteLine("-subjectName {0}", settings.SubjectName);
            }

            if (!string.IsNullOrEmpty(settings.ApplicationUri))
            {
                ostrm.WriteLine("-applicationUri {0}", settings.ApplicationUri);
            }

            if (settings.DomainNames != null && settings.DomainNames.Count > 0)
            {
                StringBuilder buffer = new StringBuilder();

                for (int ii = 0; ii < settings.DomainNames.Count; ii++)
                {
                    if (buffer.Length > 0)
                    {
                        buffer.Append(",");
                    }

                    buffer.Append(settings.DomainNames[ii]);
                }

                ostrm.WriteLine("-domainNames {0}", buffer.ToString());
            }

            #endregion

            // A hash size of 0 is sent as 256, as for the other commands.
            ostrm.WriteLine("-hashSize {0}", (settings.HashSizeInBits == 0) ? (ushort)256 : settings.HashSizeInBits);
            ostrm.WriteLine("");
            ostrm.Close();
        }
        #endregion
    }
}
