/*
 * Builds two HMAC-SHA256-signed JWTs for a user with the key and issuer from JwtConstants, which
 * SetSK must have set first. The access token expires after tokenExpiration minutes and the
 * refresh token after sessionTimeout minutes. Both carry the same claims except UserData, which
 * holds an uppercase hex SHA-256 of an expiry time's text. The constructor also copies display
 * fields from the user, and the other properties are left for callers to fill.
 */
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using Microsoft.IdentityModel.Tokens;

namespace AspNetCore.Identity.ElasticSearch.Token
{
    public class JwtToken<TUser> where TUser : ElasticUser
    {
        public JwtToken(TUser user, List<string> roles, int tokenExpiration, int sessionTimeout)
        {
            // With a null user every property keeps its default, so Access_token and RefreshToken
            // stay null.
            if (user != null)
            {
                // NameIdentifier gets a fresh GUID, as Jti does, rather than any field of the
                // user.
                var claims = new List<Claim>()
                {
                    new Claim(JwtRegisteredClaimNames.Jti, Guid.NewGuid().ToString() ),
                    new Claim(ClaimTypes.NameIdentifier, Guid.NewGuid().ToString() ),
                    new Claim(ClaimTypes.Name,user.UserName)
                };
                if (user.Email != null)
                {
                    claims.Add(new Claim(ClaimTypes.Email, user.Email.Value));
                    Email = user.Email.Value;
                }

                if (roles != null)
                {
                    foreach (var role in roles)
                    {
                        claims.Add(new Claim(ClaimTypes.Role, role));
                    }
                }

                var key = new SymmetricSecurityKey(Encoding.ASCII.GetBytes(JwtConstants.GetSK()));
                // Both times are local. For example, tokenExpiration 15 and sessionTimeout 60 give
                // an access token ending 15 minutes from now and a refresh token ending 60 minutes
                // from now.
                DateTime expirationToken = DateTime.Now.AddMinutes(tokenExpiration);
                DateTime sessionExpiration = DateTime.Now.AddMinutes(sessionTimeout);
                using (SHA256Managed sha256 = new SHA256Managed())
                {
                    // The hashed text is the culture-dependent ToString of the expiry, so the same
                    // instant can hash differently under another culture.
                    byte[] textData = System.Text.Encoding.UTF8.GetBytes(expirationToken.ToString());
                    byte[] hash = sha256.ComputeHash(textData);
                    string sha256String = BitConverter.ToString(hash).Replace("-", String.Empty);
                    claims.Add(new Claim(ClaimTypes.UserData, sha256String));
                }
                var jwtd = new JwtSecurityToken(JwtConstants.Issuer,
                       JwtConstants.Audience,
                       claims,
                       expires: expirationToken,
                       signingCredentials: new SigningCredentials(key,
                            SecurityAlgorithms.HmacSha256)); //generate token token

                Access_token = new JwtSecurityTokenHandler().WriteToken(jwtd); //convert to string

                // The claims list is reused for the refresh token, so the access hash must be
                // removed first or it would carry two UserData claims.
                claims.RemoveAll(x => x.Type == ClaimTypes.UserData);


                using (SHA256Managed sha256 = new SHA256Managed())
                {
                    // Hashing the session expiry minus one second means that, with equal timeouts,
                    // the two hashed texts still name different instants.
                    byte[] textData = System.Text.Encoding.UTF8.GetBytes(sessionExpiration.AddSeconds(-1).ToString());
                    byte[] hash = sha256.ComputeHash(textData);
                    string sha256String = BitConverter.ToString(hash).Replace("-", String.Empty);
                    claims.Add(new Claim(ClaimTypes.UserData, sha256String));
                }
                var jwtRefresh = new JwtSecurityToken(JwtConstants.Issuer,
                    JwtConstants.Audience,
                    claims,
                    expires: sessionExpiration,
                    signingCredentials: new SigningCredentials(key,
                        SecurityAlgorithms.HmacSha256)); //generate token token

                RefreshToken = new JwtSecurityTokenHandler().WriteToken(jwtRefresh); //convert to string

                Name = user.UserName;

                // For an external login with at least one login entry, UserName shows the first
                // provider's display name while Name keeps the account's user name.
                if (user.IsExternalLogin && user.Logins != null && user.Logins.Any())
                    UserName = user.Logins.First().ProviderDisplayName;
                else
                    UserName = user.UserName;

                Groups = user.Groups;
                IsExternalLogin = user.IsExternalLogin;
            }
        }

        private JwtToken()
        {

        }

        public string Access_token { get; private set; }

        public string Email { get; set; }

        public string Name { get; set; }

        public string UserName { get; set; }

        public List<ElasticUserRoleGroup> Groups { get; set; }

        /// <summary>
        /// The constructor never fills Roles, even though the roles list goes into the tokens'
        /// claims.
        /// </summary>
        public IList<string> Roles { get; set; }

        public bool ChangePassword { get; set; }

        public int ChangePasswordInDays { get; set; }

        public DateTimeOffset? LastLogin { get; set; }

        public int? LastFailedAttempts { get; set; }

        public bool? ActiveUserManagement { get; set; }

        public bool IsExternalLogin { get; set; }

        public string RefreshToken { get; set; }
        public bool FoundationRequiresPassword { get; set; }
    }

    public class JwtTokenError
    {
        public int Error { get; set; }

        public string Message { get; set; }
    }
}
