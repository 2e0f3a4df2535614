/*
 * Signed request wrapping a StartStopServerModel, with no Required or PayloadObject attribute on
 * it.
 */
using System.ComponentModel.DataAnnotations;
using Evritor.Reviewer.Api.Models.Validation;

namespace Evritor.Reviewer.Api.Models;

public class StartStopServerModelSigned : SignatureValidation
{
    public StartStopServerModel startStopServerModel { get; set; }
}
