/*
 * Base for request models. IsValid starts false until ValidationFilter sets it from model state,
 * and AddValidationError sets it back to false.
 */
using System.Collections.Generic;

namespace Evritor.Reviewer.Api.Models.Validation;

public abstract class ValidatedModel
{
    public virtual bool IsValid { get; set; } = false;

    public List<ValidationError> ValidationErrors { get; set; }

    public void AddValidationError(string name, string attemptedValue, string message)
    {
        IsValid = false;
    }
}
