/*
 * Forgot-password request model in which only Email is validated, as required and well formed; the
 * other fields are accepted as sent.
 */
using System.ComponentModel.DataAnnotations;

namespace Evritor.Reviewer.Api.Hosting.Authentication;

public class ForgotPasswordAccount
{
	public string UserId { get; set; }

	public string Code { get; set; }

	public string OldPassword { get; set; }

	public string Password { get; set; }

	public string ConfirmPassword { get; set; }

	[Required]
	[EmailAddress]
	public string Email { get; set; }
}
