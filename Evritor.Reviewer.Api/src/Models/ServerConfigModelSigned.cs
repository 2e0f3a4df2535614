/*
 * Signed request wrapper whose payload object is a domain ServerConfigModel.
 */
using Evritor.Reviewer.Api.Models.Validation;
using Evritor.Reviewer.Common.Signature;
using Evritor.Reviewer.Domain;

namespace Evritor.Reviewer.Api.Models
{
    public class ServerConfigModelSigned: SignatureValidation
    {
        [PayloadObject]
        public ServerConfigModel Config { get; set; }
    }
}
