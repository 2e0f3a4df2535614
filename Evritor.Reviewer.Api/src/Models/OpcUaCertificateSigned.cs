/*
 * Signed request wrapper whose required payload object is an OpcUaCertificate.
 */
using Evritor.Reviewer.Api.Models.Validation;
using Evritor.Reviewer.Common.Signature;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;

namespace Evritor.Reviewer.Api.Models;

[ExcludeFromCodeCoverage]
public class OpcUaCertificateSigned : SignatureValidation
{
    [Required]
    [PayloadObject]
    public OpcUaCertificate Certificate { get; set; }
}
