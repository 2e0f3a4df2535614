/*
 * Binds a class-typed model from the request's query string. BinderProvider hands out a Binder
 * only for parameters whose binding source id is "ComplexQuery", which FromComplexQueryAttribute
 * supplies. The Binder flattens the query into a key-to-string dictionary, turns that into JSON,
 * and deserializes the JSON into the target type, so Json.NET's conversion rules decide how each
 * string becomes a typed property. Model types that are not classes get no result.
 */
using System;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Newtonsoft.Json;
using System.Linq;
using System.Threading.Tasks;

namespace Evritor.Reviewer.Api.Models.Binding
{
    public class ComplexQueryBinding
    {
        public ComplexQueryBinding()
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

                if (bindingContext.ModelType.IsClass)
                {
                    // Repeated keys are joined with commas, so ?tag=a&tag=b becomes "a,b".
                    var queryDictionary = bindingContext.ActionContext.HttpContext.Request.Query.ToDictionary(x=> x.Key , y => String.Join(",",y.Value.ToArray()));  

                    // The JSON round trip lets Json.NET match the keys to properties.
                    var model = JsonConvert.DeserializeObject(JsonConvert.SerializeObject(queryDictionary), bindingContext.ModelType);
                    bindingContext.Result = ModelBindingResult.Success(model);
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

                if (context.BindingInfo.BindingSource != null &&
                    context.BindingInfo.BindingSource.Id == "ComplexQuery")
                {
                    return new Binder();
                }

                return null;
            }
        }
    }
}
