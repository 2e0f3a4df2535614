/*
 * Request models for confirming an account. ConfirmAccount only checks the format of Email, which
 * lets a null Email pass, and ConfirmAccountSigned wraps it as the marked payload of a
 * SignatureValidation request.
 */
using Evritor.Reviewer.Api.Models.Validation;
using Evritor.Reviewer.Common.Signature;
using System.ComponentModel.DataAnnotations;

namespace Evritor.Reviewer.Api.Hosting.Authentication;

public class ConfirmAccount
{

	public string Uuid { get; set; }

	public string UserId { get; set; }

	public string Code { get; set; }

    public string OldPassword { get; set; }

    public string Password { get; set; }

    public string ConfirmPassword { get; set; }

    [EmailAddress]
	public string Email { get; set; }

}

public class ConfirmAccountSigned : SignatureValidation
{
	[PayloadObject]
	public ConfirmAccount ConfirmAccount { get; set; }
}
