using System.Net.Http;

namespace ReviewerServices.Data.HttpHandler
{
    /// <summary>
    /// HttpClient for the web service at baseUri, sending the shared secret with each request.
    /// With insecure set, the web service's own certificate on this machine is accepted although
    /// no trusted root signs it; otherwise only certificates the platform trusts are.
    /// </summary>
    public class ReviewerHttpClient : HttpClient
    {
        public ReviewerHttpClient(Uri baseUri, bool insecure)
            : base(new ReviewerHttpHandler(baseUri, errorExpected: false, noAuth: false, acceptLocalCertificate: insecure), disposeHandler: true)
        {
            BaseAddress = baseUri;
        }
    }
}
