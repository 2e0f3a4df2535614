/*
 * Wraps a GroupSamplePrintQuery as a SignatureValidation payload. Unlike the export wrapper, the
 * payload carries no Required attribute.
 */
using Evritor.Reviewer.Api.Models.Validation;
using Evritor.Reviewer.Common.Signature;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace Evritor.Reviewer.Api.Models.Queries
{
    public class GroupSamplePrintQuerySigned : SignatureValidation
    {
        [PayloadObject]
        public GroupSamplePrintQuery GroupSamplePrintQuery { get; set; }
    }
}
