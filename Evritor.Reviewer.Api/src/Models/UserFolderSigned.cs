/*
 * Signed request whose Folder string is marked with PayloadObject but not Required.
 */
using System.ComponentModel.DataAnnotations;
using Evritor.Reviewer.Api.Models.Validation;
using Evritor.Reviewer.Common.Signature;

namespace Evritor.Reviewer.Api.Models;

public class UserFolderSigned : SignatureValidation
{
    [PayloadObject]
    public string Folder { get; set; }
}
