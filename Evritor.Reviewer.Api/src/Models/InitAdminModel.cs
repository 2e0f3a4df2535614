/*
 * Holds the initial admin setup values; as a ushort, HttpsPort can only take values from 0 to
 * 65535.
 */
namespace Evritor.Reviewer.Api.Models
{
    public class InitAdminModel
    {
        public string SelectedCert { get; set; }
        public ushort HttpsPort { get; set; }
        public string AdminLogin { get; set; }
        public string AdminEmail { get; set; }
    }
}
