/*
 * Creates a root CA, and certificates signed by it, by building openssl command lines and running
 * them as PowerShell scripts. Names, subjects, lifetime and passphrase all come from one shared
 * CSRModel. The root flow writes RootName.key and then a self-signed RootName.pem.
 * GenerateCertificate writes CommonName.key, .csr, .ext, .crt and .pfx in CertPath and signs with
 * the root files, so those must exist first. Generation steps catch exceptions inside their try
 * blocks, log them through Serilog and return false.
 */
using Evritor.Reviewer.Common;
using Serilog;
using System;
using System.IO;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace OpenSSL.Net
{
    public class RootCertificate
    {
        /// <summary>
        /// Shared model. SetSSLCertValidity writes Days into it, so later generation calls, and any
        /// other holder of the same model, see the change.
        /// </summary>
        private readonly CSRModel _CSRRequest;
        public RootCertificate(CSRModel CSRRequest)
        {
            _CSRRequest = CSRRequest;
        }

        /// <summary>
        /// Puts a backtick, PowerShell's escape character, before the backtick, the dollar sign and
        /// the plain and typographic double quotes. This lets a value sit inside a double-quoted
        /// script string without ending it or being expanded: C:\My$Dir becomes C:\My`$Dir, and
        /// null becomes empty. Sanitize strips all six of these characters.
        /// </summary>
        private static string EscapeScriptString(string value)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in value ?? string.Empty)
            {
                if (c == '`' || c == '$' || c == '"' || c == '\u201C' || c == '\u201D' || c == '\u201E')
                {
                    sb.Append('`');
                }
                sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// The openssl.cnf shipped beside openssl in binPath on Windows; elsewhere the system's
        /// openssl (binPath /usr/bin) reads its own configuration file.
        /// </summary>
        private static string OpenSslConf(string binPath)
        {
            // With the Windows binPath this yields .\openSsl\openssl.cnf, which resolves only
            // after the script has changed to AppPath.
            return OperatingSystem.IsWindows() ? binPath + "\\openssl.cnf" : "/usr/lib/ssl/openssl.cnf";
        }

        /// <summary>
        /// Writes a 2048-bit RSA key, encrypted with triple DES under the sanitized
        /// ChallangePassword, to CertPath/RootName.key. GenerateRootCertificat and the signing step
        /// in GenerateCertificate both depend on this file.
        /// </summary>
        public bool GenerateRootKey()
        {
            Log.Logger.Information("Generate root key " + _CSRRequest.RootName.Sanitize() + ".key");
            // Creating CertPath here lets the first run write its key without a prepared folder.
            // GenerateRootCertificat does not create the folder; it relies on the key file already
            // being there.
            if (!Directory.Exists(_CSRRequest.CertPath))
            {
                Directory.CreateDirectory(_CSRRequest.CertPath);
            }

            // On Windows a relative path, valid only after the script's cd into AppPath; elsewhere
            // the system's openssl.
            string binPath = OperatingSystem.IsWindows() ? @".\openSsl" : "/usr/bin";
            try
            {
                using (Runspace runspace = RunspaceFactory.CreateRunspace(InitialSessionState.CreateDefault()))
                {
                    runspace.Open();
                    using (PowerShell powerShellInstance = PowerShell.Create())
                    {
                        powerShellInstance.AddScript("cd \"" + EscapeScriptString(_CSRRequest.AppPath) + "\"").Invoke();
                        // $env sets OPENSSL_CONF in the process environment, which the openssl
                        // process started next inherits.
                        powerShellInstance.AddScript("$env:OPENSSL_CONF = \"" + OpenSslConf(binPath) + "\"").Invoke();
                        // Only the path parts are escaped. The name and password are only
                        // sanitized, which already removes every character EscapeScriptString
                        // would escape.
                        powerShellInstance.AddScript(binPath + $"\\openssl genrsa -des3 -out \"{EscapeScriptString(_CSRRequest.CertPath)}/{_CSRRequest.RootName.Sanitize()}.key\" -passout \"pass:{_CSRRequest.ChallangePassword.Sanitize()}\" 2048");
                        var results = powerShellInstance.Invoke();

                        // dump powershell returns
                        foreach (PSObject result in results)
                        {
                            Log.Logger.Information(result.ToString());
                        }

                        // dump powershell errors
                        if (powerShellInstance.HadErrors)
                        {
                            foreach (ErrorRecord error in powerShellInstance.Streams.Error)
                            {
                                Log.Logger.Error(error.Exception.Message);
                            }
                            return false;
                        }
                    }
                    runspace.Close();
                }

                return true;
            }
            catch (Exception e)
            {
                Log.Logger.Error("Unable to generate root key: " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Self-signs RootName.pem with the existing RootName.key, using RootSubject and Days (or
        /// 1825 when Days is null). The key is opened with the sanitized ChallangePassword.
        /// </summary>
        public bool GenerateRootCertificat()
        {
            Log.Logger.Information("Generate root certificate " + _CSRRequest.RootName.Sanitize() + ".pem");
            // This key path is built the same way as in GenerateRootKey, so both methods must see
            // the same CertPath and RootName.
            if (!File.Exists(_CSRRequest.CertPath + "/" + _CSRRequest.RootName.Sanitize() + ".key"))
            {
                Log.Logger.Error("Unable to find root key");
                return false;
            }

            string binPath = OperatingSystem.IsWindows() ? @".\openSsl" : "/usr/bin";
            try
            {
                InitialSessionState iss = InitialSessionState.CreateDefault();
                using (Runspace runspace = RunspaceFactory.CreateRunspace(iss))
                {
                    runspace.Open();
                    using (PowerShell powerShellInstance = PowerShell.Create())
                    {
                        // Days.ToString on the nullable gives the plain number, such as 730.
                        string days = _CSRRequest.Days.HasValue ? _CSRRequest.Days.ToString() : "1825";

                        powerShellInstance.AddScript("cd \"" + EscapeScriptString(_CSRRequest.AppPath) + "\"").Invoke();
                        powerShellInstance.AddScript("$env:OPENSSL_CONF = \"" + OpenSslConf(binPath) + "\"").Invoke();
                        StringBuilder command = new StringBuilder();
                        command.Append(binPath + "\\openssl");
                        command.Append(" req -new -nodes -x509");
                        // The basicConstraints extension, which marks the root as a CA with
                        // pathlen:0, is added only when GetOsBuild returns 14393 or more.
                        if (Utils.GetOsBuild() >= 14393)
                        {
                            command.Append(" -addext basicConstraints=critical,CA:TRUE,pathlen:0"); // not working on windows before 10 LTSB 1607
                        }
                        command.Append($" -subj \"{EscapeScriptString(_CSRRequest.RootSubject)}\"");
                        command.Append($" -key \"{EscapeScriptString(_CSRRequest.CertPath)}/{_CSRRequest.RootName.Sanitize()}.key\"");
                        command.Append(" -sha256");
                        command.Append($" -days {days}");
                        command.Append($" -out \"{EscapeScriptString(_CSRRequest.CertPath)}/{_CSRRequest.RootName.Sanitize()}.pem\"");
                        // -passin opens the encrypted root key with the same sanitized
                        // ChallangePassword that GenerateRootKey used as -passout.
                        command.Append($" -passin \"pass:{_CSRRequest.ChallangePassword.Sanitize()}\"");
                        powerShellInstance.AddScript(command.ToString());
                        var results = powerShellInstance.Invoke();

                        // dump powershell returns
                        foreach (PSObject result in results)
                        {
                            Log.Logger.Information(result.ToString());
                        }

                        // dump powershell errors
                        if (powerShellInstance.HadErrors)
                        {
                            foreach (ErrorRecord error in powerShellInstance.Streams.Error)
                            {
                                Log.Logger.Error(error.Exception.Message);
                            }
                            return false;
                        }
                    }
                    runspace.Close();
                }

                return true;
            }
            catch (Exception e)
            {
                Log.Logger.Error("unable to generate root certificate: " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Runs the two root steps in order and stops after the key step if it fails, so no
        /// certificate is attempted without a key.
        /// </summary>
        public bool GenerateRootKeyAndCertificat()
        {
            return GenerateRootKey() && GenerateRootCertificat();
        }

        /// <summary>
        /// Reads RootName.pem from CertPath. This method does not catch, so a missing or unreadable
        /// file throws to the caller.
        /// </summary>
        public DateTime GetCertificateExpiration()
        {
            return DateTime.Parse(X509Certificate.CreateFromCertFile(_CSRRequest.CertPath + "/" + _CSRRequest.RootName.Sanitize() + ".pem").GetExpirationDateString());
        }

        /// <summary>
        /// Trusts the generated root by adding RootName.pem to the Root store through
        /// CertificateTools.InstallCert, and returns its result.
        /// </summary>
        public bool InstallRootCertificat()
        {
            Log.Logger.Information("Installing root CA " + _CSRRequest.RootName.Sanitize() + ".pem as a trusted authority");
            return CertificateTools.InstallCert(_CSRRequest.CertPath + "/" + _CSRRequest.RootName.Sanitize() + ".pem");
        }

        /// <summary>
        /// Stores the number of days in the given number of years from now: two years give 731 when
        /// they include a leap day and 730 otherwise. The second DateTime.Now is read slightly
        /// later, leaving a difference such as 729.9999 days, which Math.Round brings back to 730.
        /// </summary>
        public void SetSSLCertValidity(int years)
        {
            _CSRRequest.Days = Convert.ToInt32(Math.Round((DateTime.Now.AddYears(years) - DateTime.Now).TotalDays));
        }

        /// <summary>
        /// Issues a server certificate for CommonName signed by the root. The steps are a new
        /// encrypted key, a CSR with Subject, an extension file, the signed .crt, and a .pfx
        /// bundling key and certificate, with each openssl step in its own PowerShell instance. It
        /// needs RootName.pem and RootName.key in CertPath, and the same ChallangePassword that
        /// protects the root key, because that one password opens both the new key and the root
        /// key.
        /// </summary>
        public bool GenerateCertificate()
        {
            // Creates CertPath if it is missing, though the signing step still needs the root
            // files already in it.
            if (!Directory.Exists(_CSRRequest.CertPath))
            {
                Directory.CreateDirectory(_CSRRequest.CertPath);
            }

            string binPath = OperatingSystem.IsWindows() ? @".\openSsl" : "/usr/bin";
            try
            {
                InitialSessionState iss = InitialSessionState.CreateDefault();
                Log.Logger.Information("Generate CA key " + _CSRRequest.CommonName.Sanitize() + ".key");
                using (Runspace runspace = RunspaceFactory.CreateRunspace(iss))
                {
                    runspace.Open();
                    using (PowerShell powerShellInstance = PowerShell.Create())
                    {
                        // Each new PowerShell instance has its own current location, so the cd is
                        // repeated before every openssl command.
                        powerShellInstance.AddScript("cd \"" + EscapeScriptString(_CSRRequest.AppPath) + "\"").Invoke();
                        powerShellInstance.AddScript("$env:OPENSSL_CONF = \"" + OpenSslConf(binPath) + "\"").Invoke();
                        // The new key is encrypted with the same sanitized ChallangePassword as
                        // the root key, which the later -passin arguments rely on.
                        powerShellInstance.AddScript(binPath + $"\\openssl genrsa -des3 -out \"{EscapeScriptString(_CSRRequest.CertPath)}/{_CSRRequest.CommonName.Sanitize()}.key\" -passout \"pass:{_CSRRequest.ChallangePassword.Sanitize()}\" 2048");
                        var results = powerShellInstance.Invoke();

                        // dump powershell returns
                        foreach (PSObject result in results)
                        {
                            Log.Logger.Information(result.ToString());
                        }

                        // dump powershell errors
                        if (powerShellInstance.HadErrors)
                        {
                            foreach (ErrorRecord error in powerShellInstance.Streams.Error)
                            {
                                Log.Logger.Error(error.Exception.Message);
                            }
                            return false;
                        }
                    }
                    runspace.Close();
                }




                Log.Logger.Information("Generate CA csr " + _CSRRequest.CommonName.Sanitize() + ".csr");
                using (Runspace runspace = RunspaceFactory.CreateRunspace(iss))
                {
                    runspace.Open();
                    using (PowerShell powerShellInstance = PowerShell.Create())
                    {
                        powerShellInstance.AddScript("cd \"" + EscapeScriptString(_CSRRequest.AppPath) + "\"").Invoke();
                        powerShellInstance.AddScript("$env:OPENSSL_CONF = \"" + OpenSslConf(binPath) + "\"").Invoke();
                        StringBuilder command = new StringBuilder();
                        command.Append(binPath + "\\openssl");
                        // Without -x509 this writes a certificate request rather than a
                        // certificate, using the key just generated for CommonName.
                        command.Append(" req -new ");
                        command.Append($" -subj \"{EscapeScriptString(_CSRRequest.Subject)}\"");
                        command.Append($" -key \"{EscapeScriptString(_CSRRequest.CertPath)}/{_CSRRequest.CommonName.Sanitize()}.key\"");
                        command.Append($" -out \"{EscapeScriptString(_CSRRequest.CertPath)}/{_CSRRequest.CommonName.Sanitize()}.csr\"");
                        command.Append($" -passin \"pass:{_CSRRequest.ChallangePassword.Sanitize()}\"");
                        powerShellInstance.AddScript(command.ToString());
                        var results = powerShellInstance.Invoke();

                        // dump powershell returns
                        foreach (PSObject result in results)
                        {
                            Log.Logger.Information(result.ToString());
                        }

                        // dump powershell errors
                        if (powerShellInstance.HadErrors)
                        {
                            foreach (ErrorRecord error in powerShellInstance.Streams.Error)
                            {
                                Log.Logger.Error(error.Exception.Message);
                            }
                            return false;
                        }
                    }
                    runspace.Close();
                }

                // The extension file is rewritten on every run, so its alt_names always match the
                // current CommonName.
                var extFilePath = Path.Combine(_CSRRequest.CertPath, _CSRRequest.CommonName.Sanitize()) + ".ext";
                Log.Logger.Information("Generate EXT file " + _CSRRequest.CommonName.Sanitize() + ".ext");
                if (File.Exists(extFilePath))
                {
                    File.Delete(extFilePath);
                }
                using (StreamWriter writer = new StreamWriter(extFilePath))
                {
                    // These lines use OpenSSL's extension configuration syntax; subjectAltName
                    // points to the [alt_names] section written after the blank line.
                    writer.WriteLine("authorityKeyIdentifier = keyid,issuer");
                    writer.WriteLine("basicConstraints=critical, CA:TRUE, pathlen:0");
                    writer.WriteLine("keyUsage = critical, digitalSignature, nonRepudiation, keyEncipherment, dataEncipherment");
                    writer.WriteLine("extendedKeyUsage = serverAuth");
                    writer.WriteLine("subjectAltName = critical, @alt_names");
                    writer.WriteLine();
                    writer.WriteLine("[alt_names]");
                    writer.WriteLine("DNS.1 = " + _CSRRequest.CommonName.Sanitize());
                    // Adds localhost as a second DNS name unless CommonName already is localhost
                    // in any letter case. For example, web01 gives DNS.1 = web01 and DNS.2 =
                    // localhost, while LocalHost gives only DNS.1.
                    if (_CSRRequest.CommonName.Sanitize().ToLower() != "localhost")
                    {
                        writer.WriteLine("DNS.2 = localhost");
                    }
                }

                Log.Logger.Information("Generate and sign CA " + _CSRRequest.CommonName.Sanitize() + ".crt");
                using (Runspace runspace = RunspaceFactory.CreateRunspace(iss))
                {
                    runspace.Open();
                    using (PowerShell powerShellInstance = PowerShell.Create())
                    {
                        powerShellInstance.AddScript("cd \"" + EscapeScriptString(_CSRRequest.AppPath) + "\"").Invoke();
                        powerShellInstance.AddScript("$env:OPENSSL_CONF = \"" + OpenSslConf(binPath) + "\"").Invoke();
                        // Uses the same 1825-day default as the root when Days is null.
                        string days = _CSRRequest.Days.HasValue ? _CSRRequest.Days.ToString() : "1825";
                        StringBuilder command = new StringBuilder();
                        command.Append(binPath + "\\openssl");
                        command.Append(" x509 -req");
                        command.Append($" -in \"{EscapeScriptString(_CSRRequest.CertPath)}/{_CSRRequest.CommonName.Sanitize()}.csr\"");
                        command.Append($" -CA \"{EscapeScriptString(_CSRRequest.CertPath)}/{_CSRRequest.RootName.Sanitize()}.pem\"");
                        command.Append($" -CAkey \"{EscapeScriptString(_CSRRequest.CertPath)}/{_CSRRequest.RootName.Sanitize()}.key\"");
                        // -CAcreateserial creates the CA serial number file if it does not exist
                        // yet, so the first signing works without one prepared.
                        command.Append(" -CAcreateserial");
                        command.Append($" -out \"{EscapeScriptString(_CSRRequest.CertPath)}/{_CSRRequest.CommonName.Sanitize()}.crt\"");
                        command.Append($" -days {days}");
                        command.Append(" -sha256");
                        // -extfile applies the constraints, key usages and alt_names written above
                        // to the signed certificate.
                        command.Append($" -extfile \"{EscapeScriptString(extFilePath)}\"");
                        // Here the password opens the root key given by -CAkey.
                        command.Append($" -passin \"pass:{_CSRRequest.ChallangePassword.Sanitize()}\"");
                        powerShellInstance.AddScript(command.ToString());
                        var results = powerShellInstance.Invoke();

                        // dump powershell returns
                        foreach (PSObject result in results)
                        {
                            Log.Logger.Information(result.ToString());
                        }

                        // dump powershell errors
                        if (powerShellInstance.HadErrors)
                        {
                            foreach (ErrorRecord error in powerShellInstance.Streams.Error)
                            {
                                Log.Logger.Error(error.Exception.Message);
                            }
                        }
                    }
                    runspace.Close();
                }

                Log.Logger.Information("Export " + _CSRRequest.CommonName.Sanitize() + ".crt to pfx");
                // The pfx export reads the .crt produced by the signing step and the key from the
                // first step.
                using (Runspace runspace = RunspaceFactory.CreateRunspace(iss))
                {
                    runspace.Open();
                    using (PowerShell powerShellInstance = PowerShell.Create())
                    {
                        powerShellInstance.AddScript("cd \"" + EscapeScriptString(_CSRRequest.AppPath) + "\"").Invoke();
                        powerShellInstance.AddScript("$env:OPENSSL_CONF = \"" + OpenSslConf(binPath) + "\"").Invoke();
                        StringBuilder command = new StringBuilder();
                        command.Append(binPath + "\\openssl");
                        command.Append(" pkcs12");
                        // For builds up to 14393 the pfx uses SHA1 with 3DES and no MAC. At
                        // exactly 14393, both this branch and the root's basicConstraints branch
                        // apply.
                        if (Utils.GetOsBuild() <= 14393)
                        {
                            string ver = Utils.GetOsVer();
                            Log.Logger.Information("Downgrading pfx export crypto algorithm, OS is Windows " + ver);
                            command.Append(" -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -nomac");
                        }
                        command.Append($" -inkey \"{EscapeScriptString(_CSRRequest.CertPath)}/{_CSRRequest.CommonName.Sanitize()}.key\"");
                        command.Append($" -in \"{EscapeScriptString(_CSRRequest.CertPath)}/{_CSRRequest.CommonName.Sanitize()}.crt\"");
                        command.Append(" -export");
                        // -name sets the friendly name stored in the pfx; the sanitized CommonName
                        // needs no escaping inside the quotes.
                        command.Append($" -name \"{_CSRRequest.CommonName.Sanitize()}\"");
                        command.Append($" -out \"{EscapeScriptString(_CSRRequest.CertPath)}/{_CSRRequest.CommonName.Sanitize()}.pfx\"");
                        // -passin opens CommonName.key with the same sanitized ChallangePassword
                        // used when the key was generated.
                        command.Append($" -passin \"pass:{_CSRRequest.ChallangePassword.Sanitize()}\"");
                        command.Append(" -passout pass:");
                        powerShellInstance.AddScript(command.ToString());
                        var results = powerShellInstance.Invoke();

                        // dump powershell returns
                        foreach (PSObject result in results)
                        {
                            Log.Logger.Information(result.ToString());
                        }

                        // dump powershell errors
                        if (powerShellInstance.HadErrors)
                        {
                            foreach (ErrorRecord error in powerShellInstance.Streams.Error)
                            {
                                Log.Logger.Error(error.Exception.Message);
                            }
                            return false;
                        }
                    }
                    runspace.Close();
                }

                return true;
            }
            catch (Exception e)
            {
                Log.Logger.Error("unable to generate root key: " + e.Message);
                return false;
            }
        }
    }
}
