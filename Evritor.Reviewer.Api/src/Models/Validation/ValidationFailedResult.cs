/*
 * Bad-request result that sends the given errors as its body. On both the synchronous and the
 * asynchronous path, it first logs the model's own ValidationErrors rather than the list passed to
 * the base, and only then does the base write the response.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Serilog;

namespace Evritor.Reviewer.Api.Models.Validation;

public class ValidationFailedResult : BadRequestObjectResult
{
    private readonly ValidatedModel _model;

    public ValidationFailedResult(ValidatedModel model, List<ValidationError> validationErrors) : base(validationErrors)
    {
        this._model = model;
    }

    public override Task ExecuteResultAsync(ActionContext context)
    {
        LogValidationErrors(context);

        return base.ExecuteResultAsync(context);
    }

    public override void ExecuteResult(ActionContext context)
    {
        LogValidationErrors(context);

        base.ExecuteResult(context);
    }

    /// <summary>
    /// Any exception while logging, such as a null model or a null error list, is swallowed so that
    /// the response is still written. Each error is logged in the form "Email &gt;&gt; (abc):
    /// Required, Invalid".
    /// </summary>
    private void LogValidationErrors(ActionContext context)
    {
        try
        {
            Log.Logger.Information("Validation failed");

            foreach (var validationError in this._model.ValidationErrors)
            {
                Log.Logger.Information($"{validationError.Name} >> ({validationError.AttemptedValue}): {string.Join(", ", validationError.Messages)}");
            }
        }
        catch { }
    }
}
