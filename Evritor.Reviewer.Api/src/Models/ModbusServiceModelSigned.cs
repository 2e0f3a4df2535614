/*
 * Signed request wrapper that carries a ModbusServiceModel marked as the payload object.
 */
using Evritor.Reviewer.Api.Models.Validation;
using Evritor.Reviewer.Common.Signature;
using ReviewerServices.Data.Models.ViewModels;

namespace Evritor.Reviewer.Api.Models
{
    public class ModbusServiceModelSigned: SignatureValidation
    {
        [PayloadObject]
        public ModbusServiceModel Service { get; set; }
    }
}
