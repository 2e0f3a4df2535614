using System;

namespace Evritor.Reviewer.Common.Signature
{
    /// <summary>
    /// Marks the property of a signed request that holds the object whose Payload properties the
    /// signature covers. The signature check walks each property so marked.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class PayloadObjectAttribute : Attribute
    {
    }
}
