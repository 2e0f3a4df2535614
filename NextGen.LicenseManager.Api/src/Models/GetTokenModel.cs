/*
 * Body of the getToken call: Username goes in, and the same object comes back with Token set.
 */
namespace NextGen.LicenseManager.Api.Models
{
    public class GetTokenModel
    {
        public string Username { get; set; }

        public string Token { get; set; }
    }
}
