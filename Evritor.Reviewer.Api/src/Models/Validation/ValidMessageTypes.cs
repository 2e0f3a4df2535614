/*
 * Property attribute that accepts a list of strings only when each entry parses to an integer
 * defined in MessageType.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Evritor.Reviewer.Domain.Enumerations;

namespace Evritor.Reviewer.Api.Models.Validation;

[AttributeUsage(AttributeTargets.Property)]
public sealed class ValidMessageTypes : ValidationAttribute
{

    protected override ValidationResult IsValid(object obj, ValidationContext validationContext)
    {
        // A null value is not IEnumerable, so it fails, while an empty list passes. Any enumerable
        // that is not a List<string>, a string included, throws InvalidCastException at the cast.
        if (obj is IEnumerable)
        {
            var messageTypes = (List<string>)obj;
            bool valid = true;
            foreach (var messageType in messageTypes)
            {
                // The loop stops at the first bad entry; for example, ["1", "x"] fails on "x"
                // because it does not parse.
                if (!Int32.TryParse(messageType, out int value)
                    || !Enum.IsDefined(typeof(MessageType), value))
                {
                    valid = false;
                    break;
                }
            }

            if (valid)
            {
                return ValidationResult.Success;
            }
        }

        return new ValidationResult("Invalid message types");
    }
}
