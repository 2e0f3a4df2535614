/*
 * Exception type carrying only a message, which is passed unchanged to the base Exception.
 */
using System;

namespace Evritor.Reviewer.Api.Controllers.Addons;

public class ExternalLoginException : Exception
{
    public ExternalLoginException(string message)
        : base(message) { }

}
