/*
 * Describes a certificate by friendly name, store, thumbprint and expiration date, all carried as
 * strings.
 */
namespace ReviewerServices.Data.Models
{
    public class SSLConfigModel
    {
        public string FriendlyName { get; set; }
        public string StoreName { get; set; }
        public string Thumbprint { get; set; }
        public string ExpirationDate { get; set; }
    }
}
