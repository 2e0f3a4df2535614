/*
 * Static helpers for inspecting certificate files and for adding a certificate to, or removing it
 * from, the Windows Root store. The expiration and chain methods load a file into an X509
 * certificate and read dates from it or from a chain built over it. The subject helpers pull the
 * CN out of a comma-separated subject string and strip characters that file names do not allow.
 * InstallCert and UninstallCert run certutil through PowerShell, log its output and errors through
 * Serilog, and return a bool instead of throwing.
 */
using Serilog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Security.Cryptography.X509Certificates;

namespace OpenSSL.Net
{
    public static class CertificateTools
    {
        public static DateTime GetCertificateExpiration(string certName)
        {
            // Converts the expiration to its string form and back through DateTime.Parse, so the
            // result is in local time.
            return DateTime.Parse(X509Certificate.CreateFromCertFile(certName).GetExpirationDateString());
        }

        public static List<ExpirationResponse> GetCertificateChainExpiration(string certName)
        {
            return GetCertificateChainExpiration(new X509Certificate2(certName));
        }

        /// <summary>
        /// Lists the CN and NotAfter of every element the built chain holds, starting with cert
        /// itself; the bool returned by Build does not affect the list.
        /// </summary>
        public static List<ExpirationResponse> GetCertificateChainExpiration(X509Certificate2 cert)
        {
            List<ExpirationResponse> expResponse = new List<ExpirationResponse>();

            X509Chain chain = new X509Chain();
            chain.Build(cert);
            foreach (X509ChainElement element in chain.ChainElements)
            {
                expResponse.Add(new ExpirationResponse() { CertName = element.Certificate.Subject.GetCNFromSubject(), Expiration = element.Certificate.NotAfter });
            }
            return expResponse;
        }

        /// <summary>
        /// Splits the subject on commas, then splits each part on the equals sign, and keeps the
        /// value of the last part whose trimmed key is CN. For O=Org, CN=host, the second part
        /// yields host. Returns an empty string for null, empty or CN-less input.
        /// </summary>
        public static string GetCNFromSubject(this string subject)
        {
            string cn = string.Empty;
            if (string.IsNullOrEmpty(subject))
            {
                return string.Empty;
            }
            List<string>? items = subject.Split(',').ToList();
            if (items == null || items.Count == 0)
            {
                return string.Empty;
            }
            foreach (string item in items)
            {
                string[] val = item.Split('=');
                if (val[0].Trim() == "CN")
                {
                    cn = val[1];
                }
            }
            return cn;
        }

        public static string GetFileNameFromSubject(this string subject)
        {
            return subject.GetCNFromSubject().SanitizeFileName();
        }

        /// <summary>
        /// Removes every character the current platform forbids in file names or paths, so a/b
        /// becomes ab. A character listed in both sets is simply not found the second time.
        /// </summary>
        public static string SanitizeFileName(this string fileName)
        {
            string invalidChars = new string(Path.GetInvalidFileNameChars()) + new string(Path.GetInvalidPathChars());
            for (int i = 0; i < invalidChars.Length; i++)
            {
                char c = invalidChars[i];
                fileName = fileName.Replace(c.ToString(), "");
            }
            return fileName;
        }

        /// <summary>
        /// Returns the full subject string, not just the CN; pass it through GetCNFromSubject to
        /// get the name alone.
        /// </summary>
        public static string GetCertificateCommonName(string certName)
        {
            X509Certificate certificate = X509Certificate.CreateFromCertFile(certName);
            return certificate.Subject;
        }

        public static bool CheckCertificate(string certName)
        {
            return CheckCertificate(new X509Certificate2(certName));
        }

        /// <summary>
        /// Returns whether the chain validates under the default policy, except that revocation is
        /// not checked.
        /// </summary>
        public static bool CheckCertificate(X509Certificate2 cert)
        {
            X509Chain chain = new X509Chain();
            chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;

            bool res = chain.Build(cert);
            return res;
        }

        /// <summary>
        /// Adds the certificate file to the Root store with certutil -addstore. Returns false when
        /// PowerShell reports any error record or an exception is thrown, and logs each message.
        /// </summary>
        public static bool InstallCert(string certName)
        {
            try
            {
                InitialSessionState iss = InitialSessionState.CreateDefault();
                using (Runspace runspace = RunspaceFactory.CreateRunspace(iss))
                {
                    runspace.Open();
                    using (PowerShell powerShellInstance = PowerShell.Create())
                    {
                        powerShellInstance.AddCommand("certutil").AddArgument("-addstore").AddArgument("Root").AddArgument(certName);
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
                Log.Logger.Error("unable to install cert: " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Counterpart of InstallCert that uses certutil -delstore, with the same logging and the
        /// same false result on errors or exceptions.
        /// </summary>
        public static bool UninstallCert(string certName)
        {
            try
            {
                InitialSessionState iss = InitialSessionState.CreateDefault();
                using (Runspace runspace = RunspaceFactory.CreateRunspace(iss))
                {
                    runspace.Open();
                    using (PowerShell powerShellInstance = PowerShell.Create())
                    {
                        powerShellInstance.AddCommand("certutil").AddArgument("-delstore").AddArgument("Root").AddArgument(certName);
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
                Log.Logger.Error("unable to uninstall cert: " + e.Message);
                return false;
            }
        }
    }

    /// <summary>
    /// One chain element as reported by GetCertificateChainExpiration: its CN and its NotAfter
    /// time.
    /// </summary>
    public class ExpirationResponse
    {
        public string CertName { get; set; }
        public DateTime Expiration { get; set; }
    }
}
