/*
 * Signed request wrapper that adds SignatureValidation's members to a ModbusDataSourceModel, which
 * is marked as the payload object.
 */
using Evritor.Reviewer.Api.Models.Validation;
using Evritor.Reviewer.Common.Signature;
using ReviewerServices.Data.Models.ViewModels;

namespace Evritor.Reviewer.Api.Models
{
    public class ModbusDataSourceModelSigned: SignatureValidation
    {
        [PayloadObject]
        public ModbusDataSourceModel DataSource { get; set; }
    }
}
