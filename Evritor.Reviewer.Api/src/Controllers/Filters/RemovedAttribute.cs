using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

namespace Evritor.Reviewer.Api.Controllers
{
    /// <summary>
    /// Marks a route that is no longer offered: the action never runs and the request answers 404,
    /// as if it did not exist.
    /// </summary>
    public class RemovedAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuting(ActionExecutingContext context)
        {
            context.Result = new StatusCodeResult(StatusCodes.Status404NotFound);
        }
    }
}
