/*
 * Carries the outcome of an authentication attempt: an error value, the signed-in ReviewerUser and
 * the JWT issued for that user.
 */
using AspNetCore.Identity.ElasticSearch.Models;
using AspNetCore.Identity.ElasticSearch.Token;
using Evritor.Reviewer.Data;

namespace Evritor.Reviewer.Api.Hosting.Authentication;

public class AuthenticationResult
{
	public AuthenticationError AuthenticationError { get; set; }

	public ReviewerUser User { get; set; }
	public JwtToken<ReviewerUser> Token { get; set; }
}
