/*
 * Signed request naming an IndexName, with no validation attributes.
 */
using Evritor.Reviewer.Api.Models.Validation;

namespace Evritor.Reviewer.Api.Models;

public class UserSignatureRequestSigned : SignatureValidation
{
    public string IndexName { get; set; }
}
