namespace NormeTra.UaBase
{
    /// <summary>
    /// The URIs of the security policies, under the names of the specification's policies.
    /// </summary>
    /// <remarks>
    /// The values are those of <see cref="SecurityProfiles"/>; the names here carry the
    /// underscores of the policy URIs.
    /// </remarks>
    public static class SecurityPolicies
    {
        /// <summary>No security.</summary>
        public const string None = SecurityProfiles.None;

        /// <summary>Basic128Rsa15.</summary>
        public const string Basic128Rsa15 = SecurityProfiles.Basic128Rsa15;

        /// <summary>Basic256.</summary>
        public const string Basic256 = SecurityProfiles.Basic256;

        /// <summary>Basic256Sha256.</summary>
        public const string Basic256Sha256 = SecurityProfiles.Basic256Sha256;

        /// <summary>Aes128_Sha256_RsaOaep.</summary>
        public const string Aes128_Sha256_RsaOaep = SecurityProfiles.Aes128Sha256RsaOaep;

        /// <summary>Aes256_Sha256_RsaPss.</summary>
        public const string Aes256_Sha256_RsaPss = SecurityProfiles.Aes256Sha256RsaPss;
    }
}
