/*
 * Marks a property or parameter for the "ComplexQuery" binding source, the id that
 * ComplexQueryBinding.BinderProvider checks before supplying its binder.
 */
using Microsoft.AspNetCore.Mvc.ModelBinding;
using System;
namespace Evritor.Reviewer.Api.Models.Binding
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter, AllowMultiple=false, Inherited=true)]
    public class FromComplexQueryAttribute : Attribute, IBindingSourceMetadata
    {
        public BindingSource BindingSource => new BindingSource("ComplexQuery", "Complex Query", true, true);
    }
}
