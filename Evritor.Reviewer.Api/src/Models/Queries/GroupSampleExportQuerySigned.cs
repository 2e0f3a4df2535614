/*
 * Wraps a GroupSampleExportQuery as the required, PayloadObject-marked payload of a
 * SignatureValidation request.
 */
using Evritor.Reviewer.Api.Models.Validation;
using Evritor.Reviewer.Common.Signature;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace Evritor.Reviewer.Api.Models.Queries
{
    public class GroupSampleExportQuerySigned : SignatureValidation
    {
        [Required]
        [PayloadObject]
        public GroupSampleExportQuery GroupSampleExportQuery { get; set; }
    }
}
