/*
 * Carries global options with signature validation. Only CountryCode is marked as the payload
 * object; the other three settings are not.
 */
using Evritor.Reviewer.Api.Models.Validation;
using Evritor.Reviewer.Common.Signature;

namespace Evritor.Reviewer.Api.Models
{
    public class GlobalOptionsSigned : SignatureValidation
	{
        [PayloadObject]
        public string CountryCode { get; set; }
        public bool ShowTimeZone { get; set; }
        public string OutputLanguage { get; set; }
        public int NumSpreadsheetRows { get; set; }
    }
}
