/*
 * Registration details posted to validateUser and saveRegistrationFile. The first four fields are
 * required, and Email must pass address validation when data annotations are checked.
 */
using System.ComponentModel.DataAnnotations;
using System.Text;

namespace NextGen.LicenseManager.Api.Models
{
    public class UserDataModel
    {
        [Required]
        public string FirstName { get; set; }

        [Required]
        public string LastName { get; set; }

        [Required]
        public string Company { get; set; }

        [Required]
        [EmailAddress]
        public string Email { get; set; }

        public string Comments { get; set; }

        public string OrderCode { get; set; }

        /// <summary>
        /// Builds a plain-text block with one labelled line per field, each ending in the platform
        /// newline. A null field leaves only its label on the line.
        /// </summary>
        public string EmailRequest()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("FirstName:      " + FirstName + System.Environment.NewLine);
            sb.Append("LastName:      " + LastName + System.Environment.NewLine);
            sb.Append("Company:   " + Company + System.Environment.NewLine);
            sb.Append("Email:     " + Email + System.Environment.NewLine);
            sb.Append("Comments:     " + Comments + System.Environment.NewLine);
            sb.Append("OrderCode: " + OrderCode + System.Environment.NewLine);
            return sb.ToString();
        }
    }
}
