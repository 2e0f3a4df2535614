/*
 * Shared static signing key, issuer and audience used when JwtToken signs its tokens.
 */
using System;

namespace AspNetCore.Identity.ElasticSearch.Token
{
    public static class JwtConstants
    {
        private static string SK = "";
        public static string Issuer = "ReviewerServer";
        public static readonly string Audience = "api";

        /// <summary>
        /// Each call also stamps the issuer with the current tick count, so tokens made before a
        /// later call carry a different issuer.
        /// </summary>
        public static void SetSK(string value) { SK = value; Issuer = "ReviewerServer_" + DateTime.Now.Ticks.ToString(); }
        public static string GetSK() { return SK; }
    }
}
