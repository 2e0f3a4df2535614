/*
 * Holds a signature sent back by a client and checks it. IsValid recomputes the HMAC over Payload,
 * requires the token's identity name to equal SignedBy, and rejects tokens that expired more than
 * five minutes ago. CalculatedReasonDif compares the original and new Reason JSON. Payload and the
 * HMAC must stay identical to UserSignatureQuery so that a signature produced there verifies here.
 */
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Cryptography;
using System.Text;
using AspNetCore.Identity.ElasticSearch;
using Evritor.Reviewer.Data;
using JsonDiffPatchDotNet;
using Newtonsoft.Json.Linq;

namespace Evritor.Reviewer.Api.Models;

public class UserSignatureRequest
{
    public string Reason { get; set; }
    public string ReasonOrigin { get; set; }
    public string ReasonDiff { get; set; }
    public string Description { get; set; }
    public string SignExplanation { get; set; }
    public string CheckRole { get; set; }
    public string UserName { get; set; }
    public string SignedBy { get; set; }
    public DateTime SignatureDate { get; set; }
    public string IndexName { get; set; }
    public string Payload => "User : " + UserName
                          + " - Description : " + Description
                          + " - Reason : " + Reason
                          + " - Role : " + CheckRole
                          + " - SignedBy : " + SignedBy
                          + " - Date : " + SignatureDate.ToShortDateString() + ":" + SignatureDate.ToShortTimeString();
    public string Signature { get; set; }
    public string Token { get; set; }

    /// <summary>
    /// The checks run in order and stop at the first mismatch: signature, then signer, then token
    /// age. Each mismatch returns false.
    /// </summary>
    public bool IsValid()
    {
        if (Signature != Sha256_hash(Payload))
        {
            return false;
        }

        var user = Token.GetPrincipalFromExpiredToken();
        string userToSign = user.Identity.Name;
        // This check stops a request from naming a signer other than the user the token
        // identifies.
        if (SignedBy != userToSign)
        {
            return false;
        }
        var jwt = (new JwtSecurityTokenHandler()).ReadToken(Token);
        // This allows five minutes of grace. A token with ValidTo at 10:00 UTC passes at 10:04 but
        // fails at 10:06.
        if (jwt.ValidTo.AddMinutes(5) < System.DateTime.UtcNow)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Returns the JSON text of the diff between ReasonOrigin and Reason. Any exception, such as
    /// invalid JSON, yields an empty string.
    /// </summary>
    public string CalculatedReasonDif()
    {
        try
        {
            // Setting MinEfficientTextDiffLength to int.MaxValue reports changed strings whole, as
            // old/new pairs. Changes under "descriptionForAudit" are left out of the diff.
            var jdp = new JsonDiffPatch(
                new Options
                {
                    TextDiff = TextDiffMode.Simple,
                    MinEfficientTextDiffLength = int.MaxValue,
                    ArrayDiff = ArrayDiffMode.Efficient,
                    ExcludePaths = new System.Collections.Generic.List<string> { "descriptionForAudit" }
                });

            var originalDescription = JToken.Parse(ReasonOrigin);
            var newDescription = JToken.Parse(Reason);
            var diff = jdp.Diff(originalDescription, newDescription);

            return diff.ToString();
        }
        catch { }

        return string.Empty;
    }

    /// <summary>
    /// Any change here must be mirrored in UserSignatureQuery, or valid signatures will fail the
    /// check in IsValid.
    /// </summary>
    private static string Sha256_hash(string value)
    {
        StringBuilder Sb = new StringBuilder();

        using (var hash = new HMACSHA256(Encoding.ASCII.GetBytes(AspNetCore.Identity.ElasticSearch.Token.JwtConstants.GetSK())))
        {
            Encoding enc = Encoding.UTF8;
            byte[] result = hash.ComputeHash(enc.GetBytes(value));

            foreach (byte b in result)
                Sb.Append(b.ToString("x2"));
        }

        return Sb.ToString();
    }
}
