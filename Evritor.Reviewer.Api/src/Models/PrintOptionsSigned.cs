/*
 * Signed request wrapper whose required payload object is a PrintOptions instance.
 */
using Evritor.Reviewer.Api.Models.Validation;
using Evritor.Reviewer.Common.Signature;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;

namespace Evritor.Reviewer.Api.Models;
[ExcludeFromCodeCoverage]
public class PrintOptionsSigned : SignatureValidation
{
    [Required]
    [PayloadObject]
    public PrintOptions PrintOptions { get; set; }
}
