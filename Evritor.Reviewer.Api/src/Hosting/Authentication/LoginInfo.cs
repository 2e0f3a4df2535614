/*
 * Plain sign-in request payload with credentials, a remember-me flag, external provider details
 * and a DontAddUserSession flag; it declares no validation.
 */
namespace Evritor.Reviewer.Api.Hosting.Authentication;

public class LoginInfo
{
	public string Uuid { get; set; }
	public string Login { get; set; }
	public string Password { get; set; }
	public bool RememberMe { get; set; }
	public string ProviderKey { get; set; }
	public string DisplayName { get; set; }
	public bool DontAddUserSession { get; set; }
}
