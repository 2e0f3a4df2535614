/*
 * Creates session tokens of 32 hex characters taken from a GUID without hyphens, stamped with the
 * UTC creation time in ticks; isDefaultPassword starts false.
 */
namespace Evritor.Reviewer.Api.Hosting.Authentication;

public class AuthToken
{
	public static AuthToken GenerateToken()
	{
		var authToken = new AuthToken()
		{
			token = Guid.NewGuid().ToString().Replace("-", string.Empty),
			createdAt = DateTime.UtcNow.Ticks
		};
		return authToken;
	}

	public string token { get; set; }

	public long createdAt { get; set; }

	public bool isDefaultPassword { get; set; } = false;
}
