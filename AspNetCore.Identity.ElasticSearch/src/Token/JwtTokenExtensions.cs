using System;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Text;
using Microsoft.IdentityModel.Tokens;

namespace AspNetCore.Identity.ElasticSearch
{
    /// <summary>
    /// Reads the tokens that JwtToken signs with the server key.
    /// </summary>
    public static class JwtTokenExtensions
    {
        /// <summary>
        /// The principal of a token signed with the server key, also when the token has expired, so
        /// the caller decides on expiry from the exp claim. A token that is empty, malformed or
        /// signed with another key gives null.
        /// </summary>
        public static ClaimsPrincipal GetPrincipalFromExpiredToken(this string token)
        {
            if (string.IsNullOrEmpty(token))
            {
                return null;
            }

            var parameters = new TokenValidationParameters
            {
                ValidateAudience = false,
                ValidateIssuer = false,
                ValidateIssuerSigningKey = true,
                IssuerSigningKey = new SymmetricSecurityKey(Encoding.ASCII.GetBytes(Token.JwtConstants.GetSK())),
                ValidateLifetime = false
            };

            try
            {
                var handler = new JwtSecurityTokenHandler();
                var principal = handler.ValidateToken(token, parameters, out SecurityToken securityToken);
                if (securityToken is not JwtSecurityToken jwt
                    || !jwt.Header.Alg.Equals(SecurityAlgorithms.HmacSha256, StringComparison.InvariantCultureIgnoreCase))
                {
                    return null;
                }

                return principal;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
