/*
 * Action filter that answers 404 Not Found for decorated actions whenever the live view constant
 * is off, and otherwise lets them run.
 */
using System.Threading.Tasks;
using Evritor.Reviewer.Common;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Filters;

namespace Evritor.Reviewer.Api.Controllers.Filters
{
    public class LiveViewEnabledFilter : ActionFilterAttribute
    {
        public override async Task OnActionExecutionAsync(ActionExecutingContext actionContext, ActionExecutionDelegate next)
        {
            if (!AppConstants.LiveViewEnabled) {

                // Setting Result without calling next stops the action from running.
                actionContext.Result = new Microsoft.AspNetCore.Mvc.StatusCodeResult(StatusCodes.Status404NotFound);
            }
            else { 
                await next().ConfigureAwait(false);
            }
        }
    }
}
