/*
 * Supplies a CurrentUser action parameter from the authenticated principal rather than from
 * request data. The provider returns a Binder for any parameter whose type is CurrentUser, so no
 * attribute is needed. The binder then copies the identity's name into a new instance.
 */
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;

namespace Evritor.Reviewer.Api.Models.Binding
{
    public class CurrentUserBinding
    {
        public CurrentUserBinding()
        {
        }

        public class Binder : IModelBinder
        {
            public Task BindModelAsync(ModelBindingContext bindingContext)
            {
                if (bindingContext == null)
                {
                    throw new ArgumentNullException("no context");
                }

                if (bindingContext.ModelType == typeof(CurrentUser))
                {
                    // Binding succeeds even for anonymous requests: when User or Identity is null,
                    // Name is left null rather than failing.
                    bindingContext.Result = ModelBindingResult.Success(new CurrentUser()
                    {
                        Name = bindingContext.HttpContext.User?.Identity?.Name,
                    });
                }

                return Task.CompletedTask;
            }
        }

        public class BinderProvider : IModelBinderProvider
        {
            public IModelBinder GetBinder(ModelBinderProviderContext context)
            {
                if (context == null)
                {
                    throw new ArgumentNullException("no context");
                }

                // Matches by exact type only, so a subclass of CurrentUser falls through to the
                // other providers.
                if (context.Metadata.ModelType == typeof(CurrentUser))
                {

                    return new Binder();
                }

                return null;
            }
        }
    }
}
