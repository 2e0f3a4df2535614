using Evritor.Reviewer.Api.Models.Validation;
using Evritor.Reviewer.Common.Signature;

namespace Evritor.Reviewer.Api.Models
{
    /// <summary>
    /// Signed request switching the batches of every group off or on.
    /// </summary>
    public class BatchSettingsSigned : SignatureValidation
    {
        [Payload("disableAllBatches")]
        public bool DisableAllBatches { get; set; }
    }
}
