/*
 * Plain data holder pairing an access token string with a refresh token string, plus a flag named
 * NoRefreshToken.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace AspNetCore.Identity.ElasticSearch.Models
{
    public class RefreshTokenQuery
    {
        public string Token { get; set; }

        public string RefreshToken { get; set; }

        public bool NoRefreshToken { get; set; }
    }
}
