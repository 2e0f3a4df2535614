/*
 * Wraps an InstrumentCardViewModel, marked as the payload object, in a SignatureValidation model,
 * without a Required check.
 */
using Evritor.Reviewer.Api.Models.Validation;
using Evritor.Reviewer.Common.Signature;
using ReviewerServices.Data.Models.ViewModels;

namespace Evritor.Reviewer.Api.Models
{
    public class InstrumentCardViewModelSigned : SignatureValidation
	{
        [PayloadObject]
        public InstrumentCardViewModel InstrumentCardViewModel { get; set; }
	}
}
