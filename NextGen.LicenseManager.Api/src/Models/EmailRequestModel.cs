/*
 * Request for an emailed order: the caller supplies Features and LicenseCode, and
 * LicenseService.CreateEmailRequest fills the contact fields and OrderCode from saved registration
 * data, or sets Error and ErrorMessage.
 */
using System.Collections.Generic;

namespace NextGen.LicenseManager.Api.Models
{
    public class EmailRequestModel
    {
        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Company { get; set; }

        public string Email { get; set; }

        public string Comments { get; set; }

        public string OrderCode { get; set; }

        public string LicenseCode { get; set; }

        public List<FeatureModel> Features { get; set; }

        public bool Error { get; set; }

        public string ErrorMessage { get; set; }
    }
}
