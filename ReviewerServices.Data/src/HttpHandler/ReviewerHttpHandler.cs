using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Evritor.Reviewer.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;

namespace ReviewerServices.Data.HttpHandler
{
    /// <summary>
    /// Message handler for the calls the data-collection service makes to the web service: it
    /// accepts the web service's own (self-signed) certificate when the web service runs on this
    /// machine, and sends each request, unless noAuth is set, with the token that api/service/login
    /// hands the service, under the SharedSecret scheme.
    /// </summary>
    public class ReviewerHttpHandler : HttpClientHandler
    {
        private readonly Uri _baseUri;
        private readonly bool _errorExpected;
        private readonly bool _noAuth;

        /// <summary>
        /// errorExpected lowers a failed request to a debug entry (connection attempts while the
        /// web service is down); noAuth sends the requests without the token.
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
        /// The token of the last log-in and the web service that handed it out, one for the
        /// process. A request the web service refuses drops it, so the next one logs in again.
        /// </summary>
        private static string _token;
        private static Uri _tokenUri;
        private static readonly SemaphoreSlim _logInLock = new SemaphoreSlim(1, 1);

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            if (!_noAuth)
            {
                request.Headers.Authorization = new AuthenticationHeaderValue(AppConstants.AUTHENTICATION_TYPE, await LogInAsync(cancellationToken).ConfigureAwait(false));
            }

            try
            {
                var response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
                if (!_noAuth && response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    _token = null;
                }
                return response;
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

        /// <summary>
        /// Logs the service in through api/service/login while no token of this web service is held,
        /// under the service id stored in the registry or, where there is none, the machine's name.
        /// </summary>
        private async Task<string> LogInAsync(CancellationToken cancellationToken)
        {
            await _logInLock.WaitAsync(cancellationToken).ConfigureAwait(false);
            try
            {
                if (_token == null || _tokenUri != _baseUri)
                {
                    var login = JsonConvert.SerializeObject(new { UId = Evritor.Reviewer.Common.Utils.GetReviewerServiceClientIdFromRegistery() ?? Environment.MachineName });
                    using (var client = new HttpClient(new ReviewerHttpHandler(_baseUri, _errorExpected, true, ServerCertificateCustomValidationCallback != null)))
                    {
                        var answer = await client.GetStringAsync(new Uri(_baseUri, "api/service/login?login=" + Uri.EscapeDataString(login)), cancellationToken).ConfigureAwait(false);
                        _token = JObject.Parse(answer).Value<string>("token");
                        _tokenUri = _baseUri;
                    }
                }
                return _token;
            }
            finally
            {
                _logInLock.Release();
            }
        }
    }
}
