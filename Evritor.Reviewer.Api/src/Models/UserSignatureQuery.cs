/*
 * Joins user, description, reason, role, signer and date into a text payload and signs it with
 * HMAC-SHA256 keyed by JwtConstants.GetSK(), giving a lowercase hex string. The other properties,
 * such as Login, Password and SignatureToken, do not enter the signature.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using AspNetCore.Identity.ElasticSearch.Token;
using Evritor.Reviewer.Data;

namespace Evritor.Reviewer.Api.Models;

public class UserSignatureQuery
{
    public string Uuid { get; set; }
    public string Login { get; set; }
    public string Password { get; set; }
    public bool IsSuperAdmin { get; set; }
    public string ProviderKey { get; set; }
    public string DisplayName { get; set; }
    public string Description { get; set; }
    public string Reason { get; set; }
    public string CheckRole { get; set; }
    public string UserName { get; set; }
    public string SignedBy { get; set; }
    public DateTime SignatureDate { get; set; }
    public JwtToken<ReviewerUser> SignatureToken { get; set; }

    public string Signature => Sha256_hash(Payload);

    /// <summary>
    /// Must match UserSignatureRequest.Payload exactly for verification to succeed. Date and time
    /// use the current culture's short formats.
    /// </summary>
    public string Payload => "User : " + UserName
                           + " - Description : " + Description
                           + " - Reason : " + Reason
                           + " - Role : " + CheckRole
                           + " - SignedBy : " + SignedBy
                           + " - Date : " + SignatureDate.ToShortDateString() + ":" + SignatureDate.ToShortTimeString();

    /// <summary>
    /// This is a keyed HMAC-SHA256, not a plain hash. The 32 result bytes become 64 hex characters,
    /// e.g. byte 0x0A becomes "0a".
    /// </summary>
    private static string Sha256_hash(string value)
    {
        StringBuilder Sb = new StringBuilder();

        using (var hash = new HMACSHA256(Encoding.ASCII.GetBytes(JwtConstants.GetSK())))
        {
            Encoding enc = Encoding.UTF8;
            byte[] result = hash.ComputeHash(enc.GetBytes(value));

            foreach (byte b in result)
                Sb.Append(b.ToString("x2"));
        }

        return Sb.ToString();
    }
}
