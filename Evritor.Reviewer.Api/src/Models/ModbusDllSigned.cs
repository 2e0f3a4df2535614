/*
 * Signed request wrapper around a ModbusDll, which is both required and marked as the payload
 * object.
 */
using System.ComponentModel.DataAnnotations;
using Evritor.Reviewer.Api.Models.Validation;
using Evritor.Reviewer.Common.Signature;

namespace Evritor.Reviewer.Api.Models
{
    public class ModbusDllSigned : SignatureValidation
    {
        [Required]
        [PayloadObject]
        public ModbusDll ModbusDll { get; set; }
    }
}
