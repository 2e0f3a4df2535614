/*
 * Base for the API controllers, turning a validated model into an HTTP result: 200 (empty, with a
 * body, or as a file download) when the model exists and IsValid is true, otherwise a
 * ValidationFailedResult built by ReturnError. It also offers thin shortcuts for plain 200, 400
 * and 404 results.
 */
using Evritor.Reviewer.Api.Models.Validation;
using Microsoft.AspNetCore.Mvc;

namespace Evritor.Reviewer.Api.Controllers
{
    public abstract class ReviewerController
    {
        /// <summary>
        /// A null model is treated as invalid and yields a ValidationFailedResult with no model and
        /// no errors.
        /// </summary>
        protected IActionResult OkIfValid(ValidatedModel validatedModel)
        {
            if (validatedModel != null && validatedModel.IsValid)
            {
                //Return standard 200 ok response
                return new OkResult();
            }
            return ReturnError(validatedModel);
        }
        protected IActionResult OkIfValid(ValidatedModel validatedModel, object model)
        {
            if (validatedModel != null && validatedModel.IsValid)
            {
                //Return standard 200 ok response
                return new OkObjectResult(model);
            }
            return ReturnError(validatedModel);
        }

        /// <summary>
        /// The file bytes are sent only for a valid model; FileDownloadName makes the response a
        /// download named fileName.
        /// </summary>
        protected IActionResult FileIfValid(ValidatedModel validatedModel, byte[] fileContent, string fileName, string contentType)
        {
            if (validatedModel != null && validatedModel.IsValid)
            {
                //Return standard 200 ok response
                return new FileContentResult(fileContent, contentType) { FileDownloadName = fileName };
            }
            return ReturnError(validatedModel);
        }

        protected IActionResult File(byte[] fileContent, string fileName, string contentType)
        {
            return new FileContentResult(fileContent, contentType) { FileDownloadName = fileName };
        }

        protected IActionResult Ok()
        {
            return new OkResult();
        }
        protected IActionResult Ok(object model)
        {
            return new OkObjectResult(model);
        }
        protected IActionResult NotOk(object model)
        {
            return new BadRequestObjectResult(model);
        }
        /// <summary>
        /// NotOk() and BadRequest() give the same 400 result with no body.
        /// </summary>
        protected IActionResult NotOk()
        {
            return new BadRequestResult();
        }
        protected IActionResult BadRequest()
        {
            return new BadRequestResult();
        }
        protected IActionResult NotFound()
        {
            return new NotFoundResult();
        }
        

        /// <summary>
        /// Picks one of three shapes: model with its errors, model with null errors when it has
        /// none, or null for both when there is no model.
        /// </summary>
        private ValidationFailedResult ReturnError(ValidatedModel validatedModel)
        {
            if (validatedModel != null && validatedModel.ValidationErrors != null)
            {
                return new ValidationFailedResult(validatedModel, validatedModel.ValidationErrors);

            }
            if (validatedModel != null)
            {
                return new ValidationFailedResult(validatedModel, null);
            }
            return new ValidationFailedResult(null, null);
        }
    }
}
