/*
 * Result of the certificate operations: Certificate holds the JSON text, while Error and
 * ErrorMessage report failure codes.
 */
namespace NextGen.LicenseManager.Api.Models
{
    public class CertificateModel
    {
        public string Code { get; set; }

        public bool Error { get; set; }

        public string ErrorMessage { get; set; }

        public string Url { get; set; }

        public string Certificate { get; set; }
    }
}
