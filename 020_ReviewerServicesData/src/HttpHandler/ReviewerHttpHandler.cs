using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Evritor.Reviewer.Common;
using Microsoft.Win32;
using Serilog;

namespace ReviewerServices.Data.HttpHandler
{
    /// <summary>
    /// Message handler for the calls the data-collection service makes to the web service: it
    /// accepts the web service's own (self-signed) certificate when the web service runs on this
    /// machine, and signs each request with the machine's shared secret unless noAuth is set.
    /// </summary>
    public class ReviewerHttpHandler : HttpClientHandler
    {
        private readonly Uri _baseUri;
        private readonly bool _errorExpected;
        private readonly bool _noAuth;

        /// <summary>
        /// errorExpected lowers a failed request to a debug entry (connection attempts while the
        /// web service is down); noAuth sends the requests without the shared secret.
        /// </summary>
        public ReviewerHttpHandler(Uri baseUri, bool errorExpected, bool noAuth)
            : this(baseUri, errorExpected, noAuth, true)
        {
        }

        internal ReviewerHttpHandler(Uri baseUri, bool errorExpected, bool noAuth, bool acceptLocalCertificate)
        {
            _baseUri = baseUri ?? throw new ArgumentNullException(nameof(baseUri));
            _errorExpected = errorExpected;
            _noAuth = noAuth;
            if (acceptLocalCertificate)
            {
                ServerCertificateCustomValidationCallback = ValidateCertificate;
            }
        }

        /// <summary>
        /// The secret both services on one machine know: the SHA-256 of the machine id (the
        /// Windows MachineGuid, elsewhere /etc/machine-id), in lower-case hex.
        /// </summary>
        public static string SharedSecret { get; } = ComputeSharedSecret();

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            if (!_noAuth)
            {
                request.Headers.Authorization = new AuthenticationHeaderValue(AppConstants.AUTHENTICATION_TYPE, SharedSecret);
            }

            try
            {
                return await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
            }
            catch (HttpRequestException e)
            {
                if (_errorExpected)
                {
                    Log.Logger.Debug("Request to {Uri} failed: {Message}", request.RequestUri, e.Message);
                }
                else
                {
                    Log.Logger.Error("Request to {Uri} failed: {Message}", request.RequestUri, e.Message);
                }
                throw;
            }
        }

        /// <summary>
        /// A certificate the platform trusts is accepted for any host; an untrusted one only for
        /// the web service's own host when that host is this machine.
        /// </summary>
        private bool ValidateCertificate(HttpRequestMessage request, X509Certificate2 certificate, X509Chain chain, SslPolicyErrors errors)
        {
            if (errors == SslPolicyErrors.None)
            {
                return true;
            }

            Uri target = request.RequestUri;
            return target != null
                && string.Equals(target.Host, _baseUri.Host, StringComparison.OrdinalIgnoreCase)
                && (target.IsLoopback || string.Equals(target.Host, Environment.MachineName, StringComparison.OrdinalIgnoreCase));
        }

        private static string ComputeSharedSecret()
        {
            string machineId = null;
            try
            {
                if (OperatingSystem.IsWindows())
                {
                    using (RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64).OpenSubKey(@"SOFTWARE\Microsoft\Cryptography"))
                    {
                        machineId = key?.GetValue("MachineGuid") as string;
                    }
                }
                else if (File.Exists("/etc/machine-id"))
                {
                    machineId = File.ReadAllText("/etc/machine-id").Trim();
                }
            }
            catch (Exception e)
            {
                Log.Logger.Warning("Unable to read the machine id: " + e.Message);
            }

            // Without a machine id the machine name stands in, on both sides alike.
            if (string.IsNullOrEmpty(machineId))
            {
                machineId = Environment.MachineName;
            }

            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(machineId))).ToLowerInvariant();
        }
    }
}
