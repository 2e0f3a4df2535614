/*
 * Base for signed requests: adds a SignatureAuthorisationPair to ValidatedModel's state.
 */
namespace Evritor.Reviewer.Api.Models.Validation;

public abstract class SignatureValidation : ValidatedModel
{
    public SignatureAuthorisationPair Signatures { get; set; }
}
