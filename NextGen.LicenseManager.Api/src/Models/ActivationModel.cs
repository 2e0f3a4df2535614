/*
 * Registration details plus a licensing token, serialized to JSON by LicenseService as the text of
 * offline certificates.
 */
namespace NextGen.LicenseManager.Api.Models
{
    public class ActivationModel
    {
        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Email { get; set; }

        public string Company { get; set; }

        public string Comments { get; set; }

        public string Token { get; set; }
    }
}
