/*
 * Issues HS256-signed JWTs that carry a unique id, the given name and the roles user and
 * canmanagelicense. Each token is valid for one month from the current local time.
 */
using System;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using Microsoft.IdentityModel.Tokens;
using System.IdentityModel.Tokens.Jwt;
using System.Collections.Generic;

namespace NextGen.LicenseManager.Api.Extensions
{
    public static class ServiceExtensions
    {
        public static string GenerateJwtToken(string userName)
        {
            //create claims details based on the user information
            var claims = new List<Claim>
                {
                    new Claim(JwtRegisteredClaimNames.Jti, Guid.NewGuid().ToString()),
                    new Claim(ClaimTypes.Name, userName),
                    new Claim(ClaimTypes.Role, "user"),
                    new Claim(ClaimTypes.Role, "canmanagelicense"),
                };

            var validTo = DateTime.Now.AddMonths(1);
            // The 32 random bytes become a 44-character Base64 string, and its 44 UTF-8 bytes form
            // the HMAC key. A new key is created on each call and is not stored anywhere else.
            var byteArray = new byte[32];
            RandomNumberGenerator.Create().GetBytes(byteArray);
            var secretKey = Convert.ToBase64String(byteArray);
            var key = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(secretKey));
            var creds = new SigningCredentials(key, "HS256");
            var expires = validTo;

            var token = new JwtSecurityToken(
                claims: claims,
                expires: expires,
                signingCredentials: creds
            );

            // Serializes the header, payload and signature into the compact dot-separated form.
            return new JwtSecurityTokenHandler().WriteToken(token);
        }
    }
}
