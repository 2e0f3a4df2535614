/*
 * Signed request wrapper whose required payload object is an UpdatedPointProperties instance.
 */
using Evritor.Reviewer.Api.Models.Validation;
using Evritor.Reviewer.Common.Signature;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;

namespace Evritor.Reviewer.Api.Models;

[ExcludeFromCodeCoverage]
public class PointPropertiesSigned : SignatureValidation
{
    [Required]
    [PayloadObject]
    public UpdatedPointProperties PointProperties { get; set; }
}
