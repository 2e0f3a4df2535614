/*
 * Adds no members and carries only SignatureValidation's signature pair and validity state.
 */
using Evritor.Reviewer.Api.Models.Validation;
using System.ComponentModel.DataAnnotations;

namespace Evritor.Reviewer.Api.Models;

public class SSLConfigObject : SignatureValidation
{
}
