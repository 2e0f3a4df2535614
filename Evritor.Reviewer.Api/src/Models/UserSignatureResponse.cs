/*
 * Builds a response from a UserSignatureQuery by copying its signature fields and taking the
 * access token from its SignatureToken.
 */
using System;
using Evritor.Reviewer.Api.Models.Validation;
using Evritor.Reviewer.Data;

namespace Evritor.Reviewer.Api.Models;

public class UserSignatureResponse
{
    public UserSignatureResponse(UserSignatureQuery query)
    {
        // A null query throws at once instead of returning a half-filled response.
        if (query == null)
        {
            throw new ArgumentNullException("Missing argument");
        }
        this.Signature = query.Signature;
        this.Reason = query.Reason;
        this.CheckRole = query.CheckRole;
        this.UserName = query.UserName;
        this.SignedBy = query.SignedBy;
        this.IsSuperAdmin = query.IsSuperAdmin;
        this.SignatureDate = query.SignatureDate;
        // SignatureToken must be set on the query, or reading Access_token throws a
        // NullReferenceException.
        this.Access_Token = query.SignatureToken.Access_token;
    }

    #region Properties

    public string Signature { get; set; }
    public string Reason { get; set; }
    public string CheckRole { get; set; }
    public string UserName { get; set; }
    public string SignedBy { get; set; }
    public bool IsSuperAdmin { get; set; }
    public DateTime SignatureDate { get; set; }
    public string Access_Token { get; set; }
    #endregion
}
