/*
 * Signed request wrapper whose payload object is a list of named on/off print-detail flags.
 */
using Evritor.Reviewer.Api.Models.Validation;
using Evritor.Reviewer.Common.Signature;

namespace Evritor.Reviewer.Api.Models
{
    public class PrintDetailFeaturesSigned: SignatureValidation
    {
        [PayloadObject]
        public List<KeyValuePair<string, bool>> PrintDetailFeatures { get; set; }
    }
}
