/*
 * Holds one field's validation failure: its name, its attempted value and its messages.
 */
using System.Collections.Generic;

namespace Evritor.Reviewer.Api.Models.Validation;

public class ValidationError
{
    public string Name { get; set; }

    public string AttemptedValue { get; set; }

    public List<string> Messages { get; set; }
}
