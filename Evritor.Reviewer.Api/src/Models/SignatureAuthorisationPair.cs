/*
 * Pairs two user signature requests: one for the signature itself and one for its authorisation.
 */
using System.Diagnostics.CodeAnalysis;

namespace Evritor.Reviewer.Api.Models;
[ExcludeFromCodeCoverage]
public class SignatureAuthorisationPair
{
    public UserSignatureRequest Signature { get; set; }
    public UserSignatureRequest Authorisation { get; set; }
}
