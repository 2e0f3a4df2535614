/*
 * Carries the details of a failed sign-in: the error type, the failed-attempt count, lockout
 * settings, a message and whether a session exists. The error type is written to JSON as the enum
 * member's name rather than its number.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace AspNetCore.Identity.ElasticSearch.Models
{
    public class AuthenticationError
    {
        [JsonConverter(typeof(StringEnumConverter))]
        public AuthenticationErrorType Error { get; set; }

        public bool IsLockoutEnabled { get; set; }

        public int AccessFailedCount { get; set; }

        public int MaxFailedAccessAttempts { get; set; }

        public int DefaultLockoutInMinute { get; set; }

        public string ErrorMessage { get; set; }

        public bool SessionExists { get; set; }
    }
}
