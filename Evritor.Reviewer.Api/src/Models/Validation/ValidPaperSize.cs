/*
 * Property attribute that accepts a value whose ToString text parses to an integer defined in
 * PaperSize.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Evritor.Reviewer.Domain.Enumerations;

namespace Evritor.Reviewer.Api.Models.Validation;

[AttributeUsage(AttributeTargets.Property)]
public sealed class ValidPaperSize : ValidationAttribute
{

    protected override ValidationResult IsValid(object obj, ValidationContext validationContext)
    {
        // Null fails. An int 3 and a string "3" are treated the same way, and either passes only
        // when 3 is a defined PaperSize value.
        if (obj != null && Int32.TryParse(obj.ToString(), out int value))
        {
            if (Enum.IsDefined(typeof(PaperSize), value))
            {
                return ValidationResult.Success;
            }
        }

        return new ValidationResult("Invalid paper size");
    }
}
