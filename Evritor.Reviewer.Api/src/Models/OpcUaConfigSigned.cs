/*
 * Signed request wrapper whose required payload object is the OPC UA server configuration.
 */
using Evritor.Reviewer.Api.Models.Validation;
using Evritor.Reviewer.Common.Signature;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;

namespace Evritor.Reviewer.Api.Models;

[ExcludeFromCodeCoverage]
public class OpcUaConfigSigned: SignatureValidation
{
    [Required]
    [PayloadObject]
    public OpcUaConfig Config { get; set; }
}
