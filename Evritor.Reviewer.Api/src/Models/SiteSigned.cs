/*
 * Signed request carrying a Site that is marked with PayloadObject and is Required, so a null Site
 * fails validation.
 */
using System.ComponentModel.DataAnnotations;
using Evritor.Reviewer.Api.Models.Validation;
using Evritor.Reviewer.Common.Signature;

namespace Evritor.Reviewer.Api.Models;

public class SiteSigned : SignatureValidation
{
    [Required]
    [PayloadObject]
    public Site Site { get; set; }
}
