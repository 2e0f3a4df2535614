/*
 * Before each action, answers with a bad request listing every model-state error message if
 * binding or validation failed. It then copies model-state validity into the IsValid flag of each
 * ValidatedModel argument.
 */
using System;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

namespace Evritor.Reviewer.Api.Models.Validation;

public class ValidationFilter : IActionFilter
{
    public void OnActionExecuted(ActionExecutedContext context)
    {
    }

    public void OnActionExecuting(ActionExecutingContext context)
    {
        if (context == null)
        {
            throw new ArgumentNullException("Missing argument");
        }

        if (!context.ModelState.IsValid)
        {
            // Setting Result short-circuits the action, so the action does not run for invalid
            // input.
            context.Result = new BadRequestObjectResult(context.ModelState.Values.SelectMany(e => e.Errors).Select(e => e.ErrorMessage));
        }

        var models = context.ActionArguments.Values.Where(x => x is ValidatedModel).OfType<ValidatedModel>();
        foreach (var model in models)
        {
            if (model != null)
            {
                model.IsValid = context.ModelState != null && context.ModelState.IsValid;
            }
        }
    }
}
