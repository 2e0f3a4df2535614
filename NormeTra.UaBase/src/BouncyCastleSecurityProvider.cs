namespace NormeTra.UaBase
{
    /// <summary>
    /// The security provider that the applications name; its certificates, stores and crypto
    /// providers are those of <see cref="DefaultSecurityProvider"/>, on .NET's own cryptography.
    /// </summary>
    public class BouncyCastleSecurityProvider : DefaultSecurityProvider
    {
    }
}
