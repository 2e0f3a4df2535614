/*
 * Signed request carrying a UserModel, with no validation attributes.
 */
using System.ComponentModel.DataAnnotations;
using Evritor.Reviewer.Api.Models.Validation;

namespace Evritor.Reviewer.Api.Models;

public class UserChangeRequestSigned : SignatureValidation
{
    public UserModel User { get; set; }
}
