using System.Threading.Tasks;
using Evritor.Reviewer.Common;
using Evritor.Reviewer.Data;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.DependencyInjection;

namespace Evritor.Reviewer.Api.Extensions
{
  public static class IHttpContextAccessorExtension
  {
    /// <summary>
    /// The signed-in user of the current request, looked up by the name of its identity; null
    /// when the request has no signed-in user or the name is no user's.
    /// </summary>
    public static async Task<ReviewerUser> CurrentUser(this IHttpContextAccessor httpContextAccessor)
    {
      var context = httpContextAccessor?.HttpContext;
      var name = context?.User?.Identity?.Name;
      if (string.IsNullOrEmpty(name))
      {
        return null;
      }

      var userManager = context.RequestServices.GetRequiredService<UserManager<ReviewerUser>>();
      return await userManager.FindByNameAsync(name).ConfigureAwait(false);
    }
  }

  public static class HttpContextExtension
  {
    /// <summary>
    /// True when the request comes from this machine.
    /// </summary>
    public static bool IsLocalRequest(this HttpContext context)
    {
      var remote = context?.Connection?.RemoteIpAddress;
      return remote != null && Utils.IsLocalhost(remote.ToString());
    }
  }
}
