using System.ComponentModel.DataAnnotations;
using Evritor.Reviewer.Api.Models.Validation;
using Evritor.Reviewer.Common.Signature;
using System.Diagnostics.CodeAnalysis;

namespace Evritor.Reviewer.Api.Models;

/// <summary>
/// Signed request wrapper for a print header image; the image is required.
/// </summary>
[ExcludeFromCodeCoverage]
public class PrintHeaderImageSigned: SignatureValidation
{
    [Required]
    [PayloadObject]
    public PrintHeaderImage PrintHeaderImage { get; set; }
}
