/*
 * Holds the inputs for key and certificate generation and turns them into openssl -subj strings
 * and the path of the output folder. RootCertificate reads these properties, and each subject
 * field passes through Sanitize before it goes into a subject string.
 */
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Text;

namespace OpenSSL.Net
{
    public class CSRModel
    {
        public string AppPath { get; set; }
        /// <summary>
        /// This is the folder for every generated key, request and certificate: the Certificates
        /// subfolder of AppPath. AppPath must be set first, because Path.Combine throws on null.
        /// </summary>
        public string CertPath { get { return Path.Combine(AppPath, "Certificates"); } }
        public string RootName { get; set; }
        /// <summary>
        /// Limits Country to two characters, but only where DataAnnotations validation is run on
        /// the model.
        /// </summary>
        [StringLength(2)]
        public string Country { get; set; }
        public string State { get; set; }
        public string Locality { get; set; }
        public string Organization { get; set; }
        public string Organizational { get; set; }
        [Required]
        public string CommonName { get; set; }
        /// <summary>
        /// Validity in days; when this is null, RootCertificate passes 1825.
        /// </summary>
        public int? Days { get; set; }
        /// <summary>
        /// Passphrase for the generated private keys. It is sanitized at every use, so a value such
        /// as pa$$w0rd is applied as paw0rd everywhere.
        /// </summary>
        public string ChallangePassword { get; set; }
        /// <summary>
        /// Subject for the self-signed root, built like Subject but with the CN value taken from
        /// RootName.
        /// </summary>
        public string RootSubject
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                if (!string.IsNullOrEmpty(Country))
                {
                    sb.Append($"/C={Country.Sanitize()}");
                }
                if (!string.IsNullOrEmpty(State))
                {
                    sb.Append($"/ST={State.Sanitize()}");
                }
                if (!string.IsNullOrEmpty(Locality))
                {
                    sb.Append($"/L={Locality.Sanitize()}");
                }
                if (!string.IsNullOrEmpty(Organization))
                {
                    sb.Append($"/O={Organization.Sanitize()}");
                }
                if (!string.IsNullOrEmpty(Organizational))
                {
                    sb.Append($"/OU={Organizational.Sanitize()}");
                }
                if (!string.IsNullOrEmpty(CommonName))
                {
                    sb.Append($"/CN={RootName.Sanitize()}");
                }
                return sb.ToString();
            }
        }
        /// <summary>
        /// Builds an openssl -subj value in the fixed order C, ST, L, O, OU, CN and skips null or
        /// empty fields. For example, Country US, Organization Org and CommonName web01 give
        /// /C=US/O=Org/CN=web01.
        /// </summary>
        public string Subject
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                if (!string.IsNullOrEmpty(Country))
                {
                    sb.Append($"/C={Country.Sanitize()}");
                }
                if (!string.IsNullOrEmpty(State))
                {
                    sb.Append($"/ST={State.Sanitize()}");
                }
                if (!string.IsNullOrEmpty(Locality))
                {
                    sb.Append($"/L={Locality.Sanitize()}");
                }
                if (!string.IsNullOrEmpty(Organization))
                {
                    sb.Append($"/O={Organization.Sanitize()}");
                }
                if (!string.IsNullOrEmpty(Organizational))
                {
                    sb.Append($"/OU={Organizational.Sanitize()}");
                }
                if (!string.IsNullOrEmpty(CommonName))
                {
                    sb.Append($"/CN={CommonName.Sanitize()}");
                }
                return sb.ToString();
            }
        }
    }
}
