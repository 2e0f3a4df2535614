using System;

namespace Evritor.Reviewer.Common.Signature
{
    /// <summary>
    /// Marks a property whose value must equal the signed value stored under Reason in the
    /// signature's JSON, for example [Payload("groupId")] for the "groupId" entry.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class PayloadAttribute : Attribute
    {
        public PayloadAttribute(string reason)
        {
            Reason = reason;
        }

        /// <summary>
        /// The key of the signed value in the signature's JSON.
        /// </summary>
        public string Reason { get; }
    }
}
